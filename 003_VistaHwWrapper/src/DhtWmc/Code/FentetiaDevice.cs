/*
 * Adapts one audio device core for display: it forwards the core's property change notifications,
 * builds the list of effect technologies the core supports, and tracks which slider has focus so
 * an icon can show the current or last focused slider. Selection and expansion are not stored here
 * but delegated to the parent DeviceState, so every device sharing that parent reads the same
 * selected index and expansion flag. The constructor builds the technology list first and then
 * subscribes to the core. After that, a DeviceType change rebuilds the list, and every change is
 * passed on under its own property name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using CoreAudDefs;
using DhtWmcRes;

namespace DhtWmc.Code
{
    public class FentetiaDevice : FentetiaDeviceBase
    {
        /// <summary>
        /// Holds the shared selection and expansion state; SelectedIndex, KeyFocusIndex and
        /// IsExpanded all read and write through it.
        /// </summary>
        private DeviceState parent;
        /// <summary>
        /// Position of this device, compared with parent.SelectedIndex by IsSelected; starts at 0
        /// and changes only through Index.
        /// </summary>
        private int index;

        #region slider has focus
        private bool dimensionFocused;
        private bool centerWidthFocused;
        private bool naturalBassBoostFocused;
        /// <summary>
        /// Set only when a slider gains focus and never cleared when it loses focus, so it
        /// remembers the most recent slider for the FocusedLast properties.
        /// </summary>
        private EnumSliderCodeProperty lastSliderWithFocus;
        #endregion
        #region technology has focus
        /// <summary>
        /// These five flags are plain storage; their setters raise no change notification.
        /// </summary>
        private bool enablePl2xFocused;
        private bool enableFentetiaSoundSpaceExpanderFocused;
        private bool enableFentetiaNaturalBassFocused;
        private bool enableFentetiaHeadphoneFocused;
        private bool enableFentetiaDigitalLiveFocused;
        #endregion
        #region constructors

        public FentetiaDevice(IAodevCore core, DeviceState devState)
            : base(core)
        {
            this.parent = devState;
            this.index = 0;
            // Technologies is built before the core subscription, so the list exists before any
            // DeviceType change can rebuild it.
            InitTech();
            core.PropertyChanged += core_PropertyChanged;

            if (core.SupportsPl2x)
            {
                // Writes the field directly, so no event is raised and lastSliderWithFocus keeps
                // its default rather than becoming Dimension.
                dimensionFocused = true;
            }
        }

        #endregion
        #region sliders have focus (for icon display)
        public override bool DimensionFocused
        {
            get { return dimensionFocused; }
            set
            {
                // Writing the current value again is ignored, so no duplicate notification is
                // raised; only a gain of focus records this slider as the last one.
                if (dimensionFocused != value)
                {
                    if (value)
                    {
                        lastSliderWithFocus = EnumSliderCodeProperty.Dimension;
                    }
                    dimensionFocused = value;
                    // Only DimensionFocused is raised here; NothingFocused and the FocusedLast
                    // properties are not announced by this setter.
                    RaisePropertyChanged("DimensionFocused");
                }
            }
        }
        public override bool CenterWidthFocused
        {
            get { return centerWidthFocused; }
            set
            {
                if (value != centerWidthFocused)
                {
                    if (value)
                    {
                        lastSliderWithFocus = EnumSliderCodeProperty.CenterWidth;
                    }
                    centerWidthFocused = value;
                    RaisePropertyChanged("CenterWidthFocused");
                }
            }
        }

        public override bool NaturalBassBoostFocused
        {
            get { return naturalBassBoostFocused; }
            set
            {
                if (value != naturalBassBoostFocused)
                {
                    if (value)
                    {
                        lastSliderWithFocus = EnumSliderCodeProperty.NaturalBassBoost;
                    }
                    naturalBassBoostFocused = value;
                    RaisePropertyChanged("NaturalBassBoostFocused");
                }
            }
        }
        /// <summary>
        /// Example: DimensionFocused goes true and then false while no other slider has focus;
        /// NothingFocused is then true and lastSliderWithFocus is Dimension, so this returns true
        /// and the other two FocusedLast properties return false.
        /// </summary>
        public override bool DimensionFocusedLast { get { return NothingFocused && (lastSliderWithFocus == EnumSliderCodeProperty.Dimension); } }
        public override bool CenterWidthFocusedLast { get { return NothingFocused && (lastSliderWithFocus == EnumSliderCodeProperty.CenterWidth); } }
        public override bool NaturalBassBoostFocusedLast { get { return NothingFocused && (lastSliderWithFocus == EnumSliderCodeProperty.NaturalBassBoost); } }
        public bool NothingFocused { get { return !DimensionFocused && !CenterWidthFocused && !NaturalBassBoostFocused; } }
        #endregion
        #region technologies have focus (for icon display)
        public bool EnablePl2xFocused
        {
            get { return enablePl2xFocused; }
            set { enablePl2xFocused = value; }
        }
        public bool EnableFentetiaSoundSpaceExpanderFocused
        {
            get { return enableFentetiaSoundSpaceExpanderFocused; }
            set { enableFentetiaSoundSpaceExpanderFocused = value; }
        }
        public bool EnableFentetiaNaturalBassFocused
        {
            get { return enableFentetiaNaturalBassFocused; }
            set { enableFentetiaNaturalBassFocused = value; }
        }
        public bool EnableFentetiaHeadphoneFocused
        {
            get { return enableFentetiaHeadphoneFocused; }
            set { enableFentetiaHeadphoneFocused = value; }
        }
        public bool EnableFentetiaDigitalLiveFocused
        {
            get { return enableFentetiaDigitalLiveFocused; }
            set { enableFentetiaDigitalLiveFocused = value; }
        }
        #endregion

        /// <summary>
        /// A DeviceType change rebuilds the technology list and the title. Any name containing
        /// Enable or Supports, such as EnableFentetiaNaturalBass, refreshes all three slider-enabled
        /// states. The original name is always forwarded last. PropertyName must be non-null,
        /// because Contains is called on it.
        /// </summary>
        private void core_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "DeviceType")
            {
                InitTech();
                RaisePropertyChanged("Title");
            }
            else
            {
                if (e.PropertyName.Contains("Enable") || e.PropertyName.Contains("Supports"))
                {
                    RaiseSliderEnabledEvents();
                }
            }
            RaisePropertyChanged(e.PropertyName);
        }
        private void RaiseSliderEnabledEvents()
        {
            RaisePropertyChanged("DimensionEnabled");
            RaisePropertyChanged("CenterWidthEnabled");
            RaisePropertyChanged("NaturalBassBoostEnabled");
        }

        #region technologies
        /// <summary>
        /// Entries are added in a fixed order: headphone, sound space expander, then digital live
        /// or, only when digital live is unsupported, Pl2x, then natural bass. Example: a core
        /// supporting all five yields four entries with Pl2x left out; one supporting none yields
        /// an empty array, not null.
        /// </summary>
        private void InitTech()
        {
            List<FentetiaTech> tmpTech = new List<FentetiaTech>();

            if (Core.SupportsFentetiaHeadphone)
            {
                tmpTech.Add(new FentetiaTech(this, EnumFentetiaTech.EnableFentetiaHeadphone, SH.TechFentetiaHP));
            }
            if (Core.SupportsFentetiaSoundSpaceExpander)
            {
                tmpTech.Add(new FentetiaTech(this, EnumFentetiaTech.EnableFentetiaSoundSpaceExpander, SH.TechFentetiaSoundSpace));
            }
            if (Core.SupportsFentetiaDigitalLive)
            {
                tmpTech.Add(new FentetiaTech(this, EnumFentetiaTech.EnableFentetiaDigitalLive, SH.TechDDL));
            }
            else if (Core.SupportsPl2x)
            {
                tmpTech.Add(new FentetiaTech(this, EnumFentetiaTech.EnablePl2x, SH.TechPl2x));
            }
            if (Core.SupportsFentetiaNaturalBass)
            {
                tmpTech.Add(new FentetiaTech(this, EnumFentetiaTech.EnableFentetiaNaturalBass, SH.TechFentetiaNatBass));
            }
            // Replacing the whole array through the private setter always raises Technologies,
            // even when the content is unchanged.
            Technologies = tmpTech.ToArray();
        }
        private FentetiaTech[] technologies;
        public FentetiaTech[] Technologies
        {
            get { return technologies; }
            private set
            {
                technologies = value;
                RaisePropertyChanged("Technologies");
            }
        }
        #endregion
        #region Natural bass
        public bool ShowNaturalBass { get { return Core.SupportsFentetiaNaturalBass; } }
        /// <summary>
        /// True only when the core both supports and has enabled natural bass; core_PropertyChanged
        /// raises this name again for any Enable or Supports change.
        /// </summary>
        public bool NaturalBassBoostEnabled { get { return Core.SupportsFentetiaNaturalBass && Core.EnableFentetiaNaturalBass; } }
        #endregion

        public int SelectedIndex
        {
            get
            {
                return parent.SelectedIndex;
            }
            set
            {
                // parent is written only on a real change, so setting the current index does
                // nothing.
                if (value != SelectedIndex)
                {
                    parent.SelectedIndex = value;
                }
            }
        }
        /// <summary>
        /// Reads and writes the same parent.SelectedIndex as SelectedIndex, so keyboard focus and
        /// selection are always one value.
        /// </summary>
        public int KeyFocusIndex
        {
            get
            {
                return parent.SelectedIndex;
            }

            set
            {
                if (value != parent.SelectedIndex)
                {
                    parent.SelectedIndex = value;
                }
            }
        }
        public bool IsSelected
        {
            get
            {
                // Example: with Index 2 and parent.SelectedIndex 2 this returns true; the property
                // raises no notification of its own.
                return parent.SelectedIndex == index;
            }
        }
        public int Index
        {
            get
            {
                return index;
            }

            set
            {
                // No check or notification; IsSelected uses the new value on its next read.
                index = value;
            }
        }
        public bool IsExpanded
        {
            get
            {
                return parent.IsExpanded;
            }

            set
            {
                // Same pattern as SelectedIndex: the parent's flag is written only when it
                // differs, and all devices sharing the parent see it.
                if (value != parent.IsExpanded)
                {
                    parent.IsExpanded = value;
                }
            }
        }
    }
}
