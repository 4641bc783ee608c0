namespace DhtWmc.Code
{
    using DhtWmcRes;
    using Microsoft.MediaCenter.UI;
    using System;
    using System.Collections.Generic;
    using CoreAudDefs;
    using System.ComponentModel;

    /// <summary>
    /// The main class that wraps either speakers or headphones.
    /// </summary>
    public class FentetiaDevice : FentetiaDeviceBase
    {
        private Image endpointImageHP = new Image("resx://DhtWmc/DhtWmc.Resources/EndpointImageHP");
        private Image endpointImageStereo = new Image("resx://DhtWmc/DhtWmc.Resources/EndpointImageStereo");
        private Image endpointImage4_0 = new Image("resx://DhtWmc/DhtWmc.Resources/EndpointImage4_0");
        private Image endpointImage5_1 = new Image("resx://DhtWmc/DhtWmc.Resources/EndpointImage5_1");
        private Image endpointImage7_1 = new Image("resx://DhtWmc/DhtWmc.Resources/EndpointImage7_1");
        private Image endpointImageSpdif = new Image("resx://DhtWmc/DhtWmc.Resources/EndpointImageSpdif");
        private Image endpointImageHdmi = new Image("resx://DhtWmc/DhtWmc.Resources/EndpointImageHdmi");

        private DeviceState parent;

        /// <summary>
        /// Compared with parent.SelectedIndex by IsSelected. The constructor always starts it at 0,
        /// so the owner must set Index for each device after creating it.
        /// </summary>
        private int index;		//!< The index within DeviceState
        private bool dimensionFocused;
        private bool centerWidthFocused;
        private bool naturalBassBoostFocused;
        /// <summary>
        /// Set only when a slider gains focus and never cleared when it loses it. This lets the
        /// *FocusedLast properties name the most recent slider once all three are unfocused.
        /// </summary>
        private EnumSliderCodeProperty lastSliderWithFocus;

        private bool enablePl2xFocused;
        private bool enableFentetiaSoundSpaceExpanderFocused;
        private bool enableFentetiaNaturalBassFocused;
        private bool enableFentetiaHeadphoneFocused;
        private bool enableFentetiaDigitalLiveFocused;

        private ArrayListDataSet technologies;

        //! constructor
        public FentetiaDevice(IAodevCore core, DeviceState devState)
            : base(core)
        {
            this.parent = devState;
            this.index = 0;
            // Must exist before InitTech runs, because InitTech clears and refills it.
            this.technologies = new ArrayListDataSet(this);
            this.InitTech();
            // Driver-side changes reach the UI through this handler. It rebuilds the technology
            // list and forwards change notifications.
            core.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(core_PropertyChanged);

            // Set default slider focus
            if (core.SupportsPl2x)
            {
                // Assigned to the field directly, so lastSliderWithFocus stays unchanged and no
                // change is raised. When Pl2x is unsupported, no slider starts focused.
                dimensionFocused = true;
            }

        }

        // Sliders
        #region properties
        //! flag that is set when this slider has focus.
        public override bool DimensionFocused
        {
            get { return this.dimensionFocused; }
            set
            {
                // Raise only on a real change, so bindings are not refreshed for no reason.
                if (this.dimensionFocused != value)
                {
                    if (value)
                    {
                        this.lastSliderWithFocus = EnumSliderCodeProperty.Dimension;
                    }
                    this.dimensionFocused = value;
                    this.RaisePropertyChanged("DimensionFocused");
                }
            }
        }
        /// <summary>
        /// flag that is set when this slider has focus.
        /// </summary>
        public override bool CenterWidthFocused
        {
            get { return this.centerWidthFocused; }
            set
            {
                if (value != this.centerWidthFocused)
                {
                    if (value)
                    {
                        this.lastSliderWithFocus = EnumSliderCodeProperty.CenterWidth;
                    }
                    this.centerWidthFocused = value;
                    this.RaisePropertyChanged("CenterWidthFocused");
                }
            }
        }
        /// <summary>
        /// flag that is set when this slider has focus.
        /// </summary>
        public override bool NaturalBassBoostFocused
        {
            get { return this.naturalBassBoostFocused; }
            set
            {
                if (value != this.naturalBassBoostFocused)
                {
                    if (value)
                    {
                        this.lastSliderWithFocus = EnumSliderCodeProperty.NaturalBassBoost;
                    }
                    this.naturalBassBoostFocused = value;
                    this.RaisePropertyChanged("NaturalBassBoostFocused");
                }
            }
        }

        /// <summary>
        /// True, when this instance contains the dimension control and it was the last control 
        /// with focus
        /// </summary>
        public override bool DimensionFocusedLast
        {
            get
            {
                // True only when no slider has focus at all. While any slider is focused, this
                // returns false even if Dimension was the last one focused.
                return this.NothingFocused && this.lastSliderWithFocus == EnumSliderCodeProperty.Dimension;
            }
        }
        /// <summary>
        /// True, when this instance contains the center width control and it was the last control 
        /// with focus
        /// </summary>
        public override bool CenterWidthFocusedLast
        {
            get
            {
                return this.NothingFocused && this.lastSliderWithFocus == EnumSliderCodeProperty.CenterWidth;
            }
        }
        /// <summary>
        /// True, when this instance contains the natural bass boost control and it was the last control 
        /// with focus
        /// </summary>
        public override bool NaturalBassBoostFocusedLast
        {
            get
            {
                return this.NothingFocused && this.lastSliderWithFocus == EnumSliderCodeProperty.NaturalBassBoost;
            }
        }
        /// <summary>
        /// True, when nothing has focus on this instance
        /// </summary>
        public bool NothingFocused
        {
            get
            {
                return !this.DimensionFocused
                    && !this.CenterWidthFocused
                    && !this.NaturalBassBoostFocused;
            }
        }
        /// <summary>
        /// flag that is set when this checkbox has focus
        /// </summary>
        public bool EnablePl2xFocused
        {
            // Unlike the slider flags, these checkbox flags raise no change notification.
            get { return this.enablePl2xFocused; }
            set { this.enablePl2xFocused = value; }
        }
        /// <summary>
        /// flag that is set when this checkbox has focus
        /// </summary>
        public bool EnableFentetiaSoundSpaceExpanderFocused
        {
            get { return this.enableFentetiaSoundSpaceExpanderFocused; }
            set { this.enableFentetiaSoundSpaceExpanderFocused = value; }
        }
        /// <summary>
        /// flag that is set when this checkbox has focus
        /// </summary>
        public bool EnableFentetiaNaturalBassFocused
        {
            get { return this.enableFentetiaNaturalBassFocused; }
            set { this.enableFentetiaNaturalBassFocused = value; }
        }
        /// <summary>
        /// flag that is set when this checkbox has focus
        /// </summary>
        public bool EnableFentetiaHeadphoneFocused
        {
            get { return this.enableFentetiaHeadphoneFocused; }
            set { this.enableFentetiaHeadphoneFocused = value; }
        }
        /// <summary>
        /// flag that is set when this checkbox has focus
        /// </summary>
        public bool EnableFentetiaDigitalLiveFocused
        {
            get { return this.enableFentetiaDigitalLiveFocused; }
            set { this.enableFentetiaDigitalLiveFocused = value; }
        }
        #endregion properties

        private void core_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A different device type can support a different set of features. The list, the title
            // and the image are therefore all rebuilt.
            if (e.PropertyName == "DeviceType")
            {
                this.InitTech();
                this.RaisePropertyChanged("Title");
                this.RaisePropertyChanged("EndpointImage");
            }
            else
            {
                // Matched by substring. Both "EnableFentetiaNaturalBass" and "SupportsPl2x", for
                // example, trigger a refresh of the three slider Enabled properties.
                if (e.PropertyName.Contains("Enable")
                    || e.PropertyName.Contains("Supports"))
                {
                    RaiseSliderEnabledEvents();
                }
            }
            // Always forwarded, including for DeviceType, so bindings to the same name on this
            // object also refresh.
            this.RaisePropertyChanged(e.PropertyName);
        }

        //! Notify that the enabled state of the sliders may have changed
        private void RaiseSliderEnabledEvents()
        {
            this.RaisePropertyChanged("DimensionEnabled");
            this.RaisePropertyChanged("CenterWidthEnabled");
            this.RaisePropertyChanged("NaturalBassBoostEnabled");
        }
        //! Add technologies
        private void InitTech()
        {
            // The order added here is the display order: headphone, sound space, then DDL or Pl2x,
            // then natural bass. Pl2x appears only when Fentetia Digital Live is unsupported, so the
            // two are never listed together.
            List<FentetiaTech> tech = new List<FentetiaTech>();
            if (this.Core.SupportsFentetiaHeadphone)
            {
                tech.Add(new FentetiaTech(this, EnumFentetiaTech.EnableFentetiaHeadphone, SH.TechFentetiaHP));
            }
            if (this.Core.SupportsFentetiaSoundSpaceExpander)
            {
                tech.Add(new FentetiaTech(this, EnumFentetiaTech.EnableFentetiaSoundSpaceExpander, SH.TechFentetiaSoundSpace));
            }
            if (this.Core.SupportsFentetiaDigitalLive)
            {
                tech.Add(new FentetiaTech(this, EnumFentetiaTech.EnableFentetiaDigitalLive, SH.TechDDL));
            }
            else if (this.Core.SupportsPl2x)
            {
                tech.Add(new FentetiaTech(this, EnumFentetiaTech.EnablePl2x, SH.TechPl2x));
            }
            if (this.Core.SupportsFentetiaNaturalBass)
            {
                tech.Add(new FentetiaTech(this, EnumFentetiaTech.EnableFentetiaNaturalBass, SH.TechFentetiaNatBass));
            }

            // The existing set is cleared and refilled rather than replaced, so anything bound to
            // this ArrayListDataSet keeps working.
            this.Technologies.Clear();
            foreach (FentetiaTech t in tech)
            {
                this.Technologies.Add(t);
            }
            this.RaisePropertyChanged("Technologies");

        }

        /// <summary>
        /// The various  technology elements
        /// </summary>
        public ArrayListDataSet Technologies
        {
            get { return this.technologies; }
        }

        /// <summary>
        /// Indicates whether or not to display the nat bass parameters
        /// </summary>
        public bool ShowNaturalBass
        {
            get { return this.Core.SupportsFentetiaNaturalBass; }
        }
        /// <summary>
        /// Indicates whether or not to display the nat bass parameters enabled or not
        /// </summary>
        public bool NaturalBassBoostEnabled
        {
            // False when the feature is unsupported, even if the enable flag is set.
            get { return this.Core.SupportsFentetiaNaturalBass && this.Core.EnableFentetiaNaturalBass; }
        }

        //! Get or set the index of the devicestate that is selected
        public int SelectedIndex
        {
            get { return this.parent.SelectedIndex; }
            set
            {
                if (value != this.SelectedIndex)
                {
                    this.parent.SelectedIndex = value;
                }
            }
        }

        //! same as selectedIndex.
        public int KeyFocusIndex
        {
            // Reads and writes the same parent.SelectedIndex as SelectedIndex.
            get { return this.parent.SelectedIndex; }
            set
            {
                if (value != this.parent.SelectedIndex)
                {
                    this.parent.SelectedIndex = value;
                }
            }
        }
        //! Return True, when this instance is selected.
        public bool IsSelected
        {
            get { return this.parent.SelectedIndex == this.index; }
        }
        //! Get or set the index
        public int Index
        {
            get { return this.index; }
            set { this.index = value; }
        }
        //! Get or set IsExpanded from DeviceState
        public bool IsExpanded
        {
            get { return this.parent.IsExpanded; }
            set
            {
                if (value != this.parent.IsExpanded)
                {
                    this.parent.IsExpanded = value;
                }
            }
        }
        //! return an image that depicts the endpoint this represents
        public Image EndpointImage
        {
            get
            {
                // The first matching flag wins, so headphones take precedence over any speaker
                // layout. Returns null when no flag matches.
                if (this.Core.IsHeadphones) return this.endpointImageHP;
                if (this.Core.IsSpeakersStereo) return this.endpointImageStereo;
                if (this.Core.IsSpeakers4) return this.endpointImage4_0;
                if (this.Core.IsSpeakers5_1) return this.endpointImage5_1;
                if (this.Core.IsSpeakers7_1) return this.endpointImage7_1;
                if (this.Core.IsSpdifOut) return this.endpointImageSpdif;
                if (this.Core.IsHdmiOut) return this.endpointImageHdmi;
                return null;
            }
        }

    }
}
