/*
 * Wraps one on/off audio technology of a FentetiaDevice as a bindable object for the UI. The enum
 * value's name selects, by reflection, a bool property of the same name on the device's
 * IAodevCore. It also selects a bool property with "Focused" appended on the FentetiaDevice
 * itself. Changes from the core are forwarded as Enabled and EnabledText notifications. Setting
 * Enabled writes through to the core and marks the technology focused.
 */
using BindableObjectDemo;
using CoreAudDefs;
using System.Reflection;
using System.ComponentModel;

namespace DhtWmc.Code
{
    public enum EnumFentetiaTech
    {
        EnablePl2x,
        EnableFentetiaSoundSpaceExpander,
        EnableFentetiaNaturalBass,
        EnableFentetiaHeadphone,
        EnableFentetiaDigitalLive,
    }

    public class FentetiaTech : BindableObject
    {
        public FentetiaTech(FentetiaDevice dev, EnumFentetiaTech tech, string title)
        {
            this.fentetiaDevice = dev;
            this.iAodevCore = dev.Core;
            this.tech = tech;
            this.title = title;

            // For example, EnablePl2x looks up IAodevCore.EnablePl2x. If the core has no such
            // property, GetProperty returns null and later reads of Enabled throw
            // NullReferenceException.
            this.propertyInfo = this.iAodevCore.GetType().GetProperty(this.tech.ToString());

            this.iAodevCore.PropertyChanged += new PropertyChangedEventHandler(this.baseCore_PropertyChanged);

            string techName = this.tech.ToString();
            string focusedName = techName + "Focused";
            // EnablePl2x becomes EnablePl2xFocused, looked up on the FentetiaDevice type rather
            // than on the core.
            this.propertyInfoFocused = dev.GetType().GetProperty(focusedName);
        }

        void baseCore_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to this technology's own core property are relayed. EnabledText is
            // raised too because it is derived from Enabled.
            if (e.PropertyName == this.propertyInfo.Name)
            {
                this.RaisePropertyChanged("Enabled");
                this.RaisePropertyChanged("EnabledText");
            }
        }

        private FentetiaDevice fentetiaDevice;
        private CoreAudDefs.IAodevCore iAodevCore;
        private EnumFentetiaTech tech;

        PropertyInfo propertyInfo;
        PropertyInfo propertyInfoFocused;

        string title;

        public EnumFentetiaTech Tech
        {
            get
            {
                return this.tech;
            }
        }

        public bool Enabled
        {
            get
            {
                return (bool)this.propertyInfo.GetValue(this.iAodevCore, null);
            }
            set
            {
                // Writing an unchanged value does nothing, so no notifications fire and focus is
                // not moved.
                if (value != this.Enabled)
                {
                    this.propertyInfo.SetValue(this.iAodevCore, value, null);
                    this.RaisePropertyChanged("Enabled");
                    this.RaisePropertyChanged("EnabledText");

                    // A real change also sets this technology's Focused flag on the device.
                    this.IsFocused = true;
                }
            }
        }

        public bool? EnabledNullable
        {
            get { return this.Enabled; }
            // A null from the UI is treated as off.
            set { this.Enabled = value ?? false; }
        }

        public bool IsFocused
        {
            get
            {
                return (bool)this.propertyInfoFocused.GetValue(this.fentetiaDevice, null);
            }
            set
            {
                if (value != this.IsFocused)
                {
                    this.propertyInfoFocused.SetValue(this.fentetiaDevice, value, null);
                }
            }
        }

        public string EnabledText
        {
            get
            {
                // Chooses between the resource labels for on and off from the current core value.
                return this.Enabled ? DhtWmcRes.Properties.Resources.LabelTechStateOn : DhtWmcRes.Properties.Resources.LabelTechStateOff;
            }
        }


        public string Title
        {
            get { return title; }
        }

        public override string ToString()
        {
            return this.Title;
        }
    }
}
