/*
 * Bindable view state for an audio endpoint panel, built over the devices that Aodev reports. The
 * constructor installs a deferred-invoke helper as Aodev's event synchronizer. It subscribes to
 * volume, configuration and default-device events, then builds the endpoint list and picks a
 * selection. SelectedIndex decides CurrentDevice, and nearly every property forwards to that
 * device or its core. Changing the selection refreshes the technology list and re-raises every
 * device-dependent property name. Hardware events arriving off the synchronizer's thread are
 * posted back through it before the list or selection is touched.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CoreAudDefs;
using CoreAudLib;
using DccWpf;
using DhtWmc.Code;
using VistaHwWrapper;
using System.Windows.Documents;
using System.Collections.ObjectModel;


namespace DhtWmc.Code
{
    /// <summary>
    /// The most recently constructed instance is published through Instance.
    /// </summary>
    public class DeviceState: BindableObjectDemo.BindableObject
    {
        /// <summary>
        /// Replaced on every rebuild of the endpoint list with the array Aodev returns after a
        /// reset.
        /// </summary>
        IAodevCore[] pCores;

        public WAVEFORMATEXTENSIBLE_STRUCT Format
        {
            get { return core.Format; }
            set { core.Format = value; }
        }
        public EnumEndpointFormFactor FormFactor
        {
            get { return core.FormFactor; }
            set { core.FormFactor = value; }
        }
        public string DeviceDescription 
        {
            get { return core.DeviceDescription; }
            set { core.DeviceDescription = value; }
        }
        /// <summary>
        /// Starts empty, so when DetermineTechImageName also returns empty the setter sees no
        /// change, and TechImage stays null.
        /// </summary>
        string techImageString= string.Empty;

        /// <summary>
        /// One helper is shared by every instance and handed to Aodev as its synchronizer.
        /// </summary>
        public static DeferredInvokeHelper MyDeferredInvokeHelper
        {
            get { return myDeferredInvokeHelper; }
        }

        /// <summary>
        /// The extended collection lets a selection change raise a Reset, so views bound to
        /// Endpoints re-read every item.
        /// </summary>
        ExtendedObservableCollection<FentetiaDevice> endpoints = new ExtendedObservableCollection<FentetiaDevice>();
        ObservableCollection<FentetiaTech> technologies = new ObservableCollection<FentetiaTech>();
       
        ImageSource techImage;
        /// <summary>
        /// Instance and images are set before InitEndpointList runs. Selecting an endpoint there
        /// raises notifications and calls UpdateTechImage, which reads images. The synchronizer is
        /// installed before the event handlers are attached, because those handlers ask it whether
        /// to re-post themselves.
        /// </summary>
        public DeviceState(ResourceDictionary myResources)
        {
            Instance = this;
            images = new ImageProviderWpf();
            Aodev.EnsureLangInit();
            EnsureExternalEventSynchInit();
            InitHardwareChangeEvent();
            InitVolumeEvent();
            InitEndpointList();
            UpdateTechImage();
        }

        /// <summary>
        /// Both accessors go through CurrentDevice, which is null while SelectedIndex is -1, for
        /// example while there are no endpoints, so they throw NullReferenceException then.
        /// </summary>
        IAodevCore core
        {
            get { return CurrentDevice.Core; }
        }

        IAodevCore Core
        {
            get { return CurrentDevice.Core; }
        }

        public bool IsDefaultRenderDevice
        {
            get { return core.IsDefaultRenderDevice; }
        }

        public EnumAodevType DeviceType
        {
            get { return core.DeviceType; }
        }
        public bool PlatformAtLeastFentetiaSoundRoom
        {
            get { return core.PlatformAtLeastFentetiaSoundRoom; }
        }
        public bool PlatformAtLeastFentetiaHomeTheater
        {
            get { return core.PlatformAtLeastFentetiaHomeTheater; }
        }
        public bool SupportsPl2x
        {
            get { return core.SupportsPl2x; }
        }
        public bool SupportsFentetiaSoundSpaceExpander
        {
            get { return core.SupportsFentetiaSoundSpaceExpander; }
        }
        public bool SupportsFentetiaNaturalBass
        {
            get { return core.SupportsFentetiaNaturalBass; }
        }
        public bool SupportsFentetiaHeadphone
        {
            get { return core.SupportsFentetiaHeadphone; }
        }
        public bool SupportsFentetiaDigitalLive
        {
            get { return core.SupportsFentetiaDigitalLive; }
        }
        public bool SupportsPl2xCenterWidth
        {
            get { return core.SupportsPl2xCenterWidth; }
        }
        public bool EnablePl2x
        {
            get { return core.EnablePl2x; }
            set { core.EnablePl2x = value;  }
        }
        public bool EnableFentetiaSoundSpaceExpander
        {
            get { return core.EnableFentetiaSoundSpaceExpander; }
            set { core.EnableFentetiaSoundSpaceExpander = value;  }
        }
        public bool EnableFentetiaNaturalBass
        {
            get { return core.EnableFentetiaNaturalBass; }
            set { core.EnableFentetiaNaturalBass = value;  }
        }
        public bool EnableFentetiaHeadphone
        {
            get { return core.EnableFentetiaHeadphone; }
            set { core.EnableFentetiaHeadphone = value;  }
        }
        public bool EnableFentetiaDigitalLive
        {
            get { return core.EnableFentetiaDigitalLive; }
            set { core.EnableFentetiaDigitalLive = value;  }
        }

        public EnumAodevSpeakerMode SpeakerMode
        {
            get { return core.SpeakerMode; }
        }
        /// <summary>
        /// Volume, Mute and the three int settings below go through the same selected core as core.
        /// The ints are the numeric values of the core's enums, so a binding can use plain numbers.
        /// </summary>
        public float Volume
        {
            get { return Core.Volume; }
            set { Core.Volume = value; }
        }
        public bool Mute
        {
            get { return Core.Mute; }
            set { Core.Mute = value; }
        }
        public string FriendlyName
        {
            get { return core.FriendlyName; }
            set { core.FriendlyName = value; }
        }
        public string Id
        {
            get { return core.Id; }
            set { core.Id = value; }
        }
        public bool IsHeadphones
        {
            get { return core.IsHeadphones; }
        }
        public bool IsSpdifOut
        {
            get { return core.IsSpdifOut; }
        }
        public bool IsHdmiOut
        {
            get { return core.IsHdmiOut; }
        }
        public bool IsSpeakers4
        {
            get { return core.IsSpeakers4; }
        }
        public bool IsSpeakers5_1
        {
            get { return core.IsSpeakers5_1; }
        }
        public bool IsSpeakers7_1
        {
            get { return core.IsSpeakers7_1; }
        }
        public bool IsSpeakersStereo
        {
            get { return core.IsSpeakersStereo; }
        }
        public int CenterWidth
        {
            get { return (int)Core.CenterWidth; }
            set { Core.CenterWidth = (EnumFentetiaPLIIxCenterWidth)value; }
        }
        public int NaturalBassBoost
        {
            get { return (int)Core.NaturalBassBoost; }
            set { Core.NaturalBassBoost = (EnumNatBassBoost)value; }
        }
        public int Dimension
        {
            get { return (int)Core.Dimension; }
            set { Core.Dimension = (EnumFentetiaPLIIxDimension)value; }
        }
        public override string ToString()
        {
            return Title;
        }
        public string Title
        {
            get { return CurrentDevice.Title; }
        }
        /// <summary>
        /// Aodev.ExternalEventSynchronizer must be set before any hardware event reaches the
        /// handlers below, since they dereference it.
        /// </summary>
        public static void EnsureExternalEventSynchInit()
        {
            Aodev.LogLine("Initializing ExternalEventSynchronizer to: " + MyDeferredInvokeHelper);
            Aodev.ExternalEventSynchronizer = MyDeferredInvokeHelper;
        }

        public delegate void dlgtRaiseProp(string prop);
        static DeferredInvokeHelper myDeferredInvokeHelper = new DeferredInvokeHelper();
        private void InitVolumeEvent()
        {
            CoreAudEvents.OnDeviceVolumeOrMuteChanged += new DeviceVolumeChanged(CoreAudEvents_OnDeviceVolumeOrMuteChanged);
        }

        /// <summary>
        /// Only events for the selected endpoint's Id produce notifications; events for other
        /// devices are ignored. The handler returns true in both cases.
        /// </summary>
        bool CoreAudEvents_OnDeviceVolumeOrMuteChanged(string deviceId)
        {
            if (deviceId == CurrentDevice.Core.Id)
            {
                RaiseVolumeEventsSafely();
            }
            return true;
        }

        /// <summary>
        /// The flag is set and cleared within one call, so it only turns away a call that enters
        /// while another call is queuing.
        /// </summary>
        volatile bool mAlreadyQueuedVolumeAdjustment = false;
        private void RaiseVolumeEventsSafely()
        {
            if (mAlreadyQueuedVolumeAdjustment)
                return;

            mAlreadyQueuedVolumeAdjustment = true;
            // The notifications are queued on the deferred helper instead of being raised inside the
            // audio event callback. Volume is what the volume brush, which also shows mute, reads.
            myDeferredInvokeHelper.BeginInvoke(new dlgtRaiseProp(RaisePropertyChanged), new object[] { "VolumePercent" });
            myDeferredInvokeHelper.BeginInvoke(new dlgtRaiseProp(RaisePropertyChanged), new object[] { "Volume" });
            myDeferredInvokeHelper.BeginInvoke(new dlgtRaiseProp(RaisePropertyChanged), new object[] { "Mute" });
            mAlreadyQueuedVolumeAdjustment = false;
        }

        /// <summary>
        /// Rounds half up from the float volume. For example, 0.456 gives 45.6 + 0.5 = 46.1, which
        /// truncates to 46. The setter writes 46 / 100.0, which is 0.46.
        /// </summary>
        public int VolumePercent
        {
            get { return (int)((Volume * 100) + 0.5f); }
            set
            {
                // Comparing with the rounded getter means a percentage equal to the current
                // rounding leaves the core's volume untouched.
                if (value != VolumePercent)
                {
                    CurrentDevice.Core.Volume = (float)(value / 100.0);
                    RaisePropertyChanged("VolumePercent");
                }
            }
        }

        public bool VolumePercentEnabled
        {
            get { return true; }
        }

        bool volumePercentFocused = false;
        public bool VolumePercentFocused
        {
            get { return volumePercentFocused; }
            set { volumePercentFocused = value; }
        }

        private void UpdateTechImage()
        {
            TechImageString = DetermineTechImageName();
        }

        /// <summary>
        /// A collapsed panel shows StateImageString; an expanded one shows StateImageOffString.
        /// </summary>
        string DetermineTechImageName()
        {
            // No picture while no endpoint is selected.
            if (CurrentDevice == null)
                return string.Empty;
            if (IsExpanded)
            {
                return CurrentDevice.StateImageOffString;
            }
            else
            {
                return CurrentDevice.StateImageString;
            }
        }

        bool isExpanded = false;
        /// <summary>
        /// The three Show names are raised too, because each of them reads IsCollapsed.
        /// </summary>
        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                if (value != IsExpanded)
                {
                    isExpanded = value;
                    RaisePropertyChanged("IsExpanded");
                    RaisePropertyChanged("IsCollapsed");
                    RaisePropertyChanged("ShowDimension");
                    RaisePropertyChanged("ShowCenterWidth");
                    RaisePropertyChanged("ShowNaturalBass");
                    UpdateTechImage();
                }
            }
        }
        public bool IsCollapsed
        {
            get { return !isExpanded; }
        }

        /// <summary>
        /// Goes through the shared image cache, so a missing logo shows the placeholder.
        /// </summary>
        public ImageSource LogoImage
        {
            get { return images.GetImage(CurrentDevice.LogoImageString); }
        }

        ImageProviderWpf images = null;

        /// <summary>
        /// Setting a finder re-runs the tech image lookup, so a name that fell back to the
        /// placeholder before can now resolve from resources.
        /// </summary>
        public FrameworkElement MyResourceFinder
        {
            get
            {
                return images.MyResourceFinder;
            }
            set
            {
                images.MyResourceFinder = value;
                RefreshTechImage();
            }
        }

        private void InitHardwareChangeEvent()
        {
            CoreAudEvents.OnDeviceConfigChanged += new DeviceConfigChanged(CoreAudEvents_OnDeviceConfigChanged);
            CoreAudEvents.OnDefaultDeviceChanged += new DefaultDeviceChanged(CoreAudEvents_OnDefaultDeviceChanged);
        }

        /// <summary>
        /// Off the synchronizer's thread, the handler posts itself back with the same argument and
        /// returns. On that thread, DetermineSelectedIndex moves only a selection that is out of
        /// range, so a valid current choice is kept.
        /// </summary>
        void CoreAudEvents_OnDefaultDeviceChanged(string deviceId)
        {
            if (Aodev.ExternalEventSynchronizer.InvokeRequired)
            {
                Aodev.ExternalEventSynchronizer.BeginInvoke(new DefaultDeviceChanged(CoreAudEvents_OnDefaultDeviceChanged), new object[] { deviceId });
            }
            else
            {
                DetermineSelectedIndex();
            }
        }

        /// <summary>
        /// Any added or removed device rebuilds the whole list. The deviceAdded flag and Id are
        /// only passed along when re-posting.
        /// </summary>
        bool CoreAudEvents_OnDeviceConfigChanged(bool deviceAdded, string deviceId)
        {
            if (Aodev.ExternalEventSynchronizer.InvokeRequired)
            {
                Aodev.ExternalEventSynchronizer.BeginInvoke(new DeviceConfigChanged(CoreAudEvents_OnDeviceConfigChanged), new object[] { deviceAdded, deviceId });
            }
            else
            {
                InitEndpointList();
            }
            return true;
        }

        /// <summary>
        /// -1 means nothing is selected; CurrentDevice is then null.
        /// </summary>
        int selectedIndex = -1;
        /// <summary>
        /// Assigning the current value does nothing. Technologies are refilled before the property
        /// notifications, so bindings that react to them see the new device's list.
        /// </summary>
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (selectedIndex != value)
                {
                    selectedIndex = value;
                    RefreshTechnologies();
                    RaisePropertyChanged("SelectedIndex");
                    RaiseDeviceChangedProperties();
                    endpoints.FireCollectionChangedEvent();
                }
            }
        }

        /// <summary>
        /// Covers every name whose value comes from the current device, then recomputes the tech
        /// image name.
        /// </summary>
        void RaiseDeviceChangedProperties()
        {
            RaisePropertyChanged("Title");
            RaisePropertyChanged("TechImageString");
            RaisePropertyChanged("TechImage");
            RaisePropertyChanged("CenterWidth");
            RaisePropertyChanged("Dimension");
            RaisePropertyChanged("NaturalBassBoost");
            RaisePropertyChanged("ShowDimension");
            RaisePropertyChanged("DimensionEnabled");
            RaisePropertyChanged("ShowCenterWidth");
            RaisePropertyChanged("CenterWidthEnabled");
            RaisePropertyChanged("ShowNaturalBass");
            RaisePropertyChanged("NaturalBassBoostEnabled");
            RaisePropertyChanged("DimensionFocused");
            RaisePropertyChanged("CenterWidthFocused");
            RaisePropertyChanged("NaturalBassBoostFocused");
            RaisePropertyChanged("Volume");
            RaisePropertyChanged("Mute");
            RaisePropertyChanged("VolumePercent");
            UpdateTechImage();
        }

        internal FentetiaDevice CurrentDevice
        {
            // Null while no endpoint is selected, as when there are none.
            get { return SelectedIndex < 0 ? null : Endpoints[SelectedIndex]; }
        }
        /// <summary>
        /// Old devices are unhooked before Aodev.Reset and the new cores are read. Each new device
        /// gets its position in Index. With no devices, selection stays at -1 and none of the
        /// device properties are raised.
        /// </summary>
        private void InitEndpointList()
        {
            ClearEndpointPropChangeEvents();
            Aodev.Reset();
            pCores = Aodev.AllDevices;
            var newDeviceList = new System.Collections.Generic.List<FentetiaDevice>(pCores.Length);
            foreach (var core in pCores)
            {
                var dd = new FentetiaDevice(core, this);
                newDeviceList.Add(dd);
                dd.PropertyChanged += new PropertyChangedEventHandler(dd_PropertyChanged);
            }
            endpoints.Clear();
            // The new device objects are selected afresh, so that every control moves to them.
            selectedIndex = -1;
            int i=0;
            foreach (var dd in newDeviceList)
            {
                endpoints.Add(dd);
                dd.Index = i++;
            }
            DetermineSelectedIndex();
        }
        /// <summary>
        /// Returns true only when the system default render device was chosen. For example, with 3
        /// endpoints, index -1 and the default at position 2, it selects 2. With no default it
        /// falls back to 0 and returns false. An index of 1 with 3 endpoints is left alone.
        /// </summary>
        private bool DetermineSelectedIndex()
        {
            // when the index is not in range
            if (selectedIndex < 0 || selectedIndex >= endpoints.Count)  
            {
                for (int i=0; i < endpoints.Count; i++)
                {
                    FentetiaDevice dev = endpoints[i];
                    // first we look for the system's default
                    if (dev.Core.IsDefaultRenderDevice) 
                    {
                        SelectedIndex = i;  // changing our index will update devspecific properties like volume%
                        return true;
                    }
                }
            }
            // by default we select the first device, unless a device in range is already selected
            if (endpoints.Count > 0 && (selectedIndex < 0 || selectedIndex >= endpoints.Count)) 
            {
                SelectedIndex = 0;
            }
            return false;
        }

        /// <summary>
        /// Removal with a new delegate works because delegates compare equal when they have the
        /// same target and method.
        /// </summary>
        private void ClearEndpointPropChangeEvents()
        {
            if (endpoints != null)
            {
                foreach (FentetiaDevice dd in endpoints)
                {
                    dd.PropertyChanged -= new PropertyChangedEventHandler(dd_PropertyChanged);
                }
            }
        }

        void dd_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var prop = e.PropertyName;
            CheckIfCurrentDeviceTypeChanged(sender, prop);
            CheckIfCurrentDeviceMuteChanged(sender, prop);
        }

        /// <summary>
        /// On a mute change, Volume is written up by 0.01 and back down, which sends two volume
        /// writes through the core and leaves it at about its earlier level. A Volume change only
        /// writes a console line.
        /// </summary>
        private void CheckIfCurrentDeviceMuteChanged(object sender, string property)
        {
            if (Object.ReferenceEquals(CurrentDevice, sender))
            {
                if (property == "Mute" && Aodev.ExternalEventSynchronizer != null)
                {
                    Volume += .01f;
                    Volume -= .01f;
                }
                if (property == "Volume")
                {
                    Console.WriteLine("DeviceState prop changed: = {0}", property);
                }
            }
        }

        /// <summary>
        /// Only changes from the selected device matter. A DeviceType change can alter the
        /// technologies and controls, so everything is refreshed. Any other name is re-raised as
        /// is, since DeviceState exposes matching property names.
        /// </summary>
        private void CheckIfCurrentDeviceTypeChanged(object sender, string property)
        {
            if (Object.ReferenceEquals(CurrentDevice, sender))
            {
                if (property == "DeviceType")
                {
                    RefreshTechnologies();
                    RaiseDeviceChangedProperties();
                }
                else // they're renderers of the current device, so update them.
                {
                    RaisePropertyChanged(property);
                    UpdateTechImage();
                }
            }
        }

        bool techsVisible = true;
        public bool TechsVisible
        {
            get { return techsVisible; }
            set
            {
                if (value != techsVisible)
                {
                    techsVisible = value;
                    RaisePropertyChanged("TechsVisible");
                }
            }
        }

        /// <summary>
        /// Requires a selected device, because it reads CurrentDevice.Technologies. TechsVisible
        /// goes false while the list is rebuilt and true again afterwards.
        /// </summary>
        void RefreshTechnologies()
        {
            TechsVisible = false;

            technologies.Clear();
            foreach (FentetiaTech tech in CurrentDevice.Technologies)
            {
                technologies.Add(tech);
            }
            TechsVisible = true;
        }

        public ObservableCollection<FentetiaDevice> Endpoints
        {
            get { return endpoints; }
        }
        public ObservableCollection<FentetiaTech> Technologies
        {
            get { return technologies; }
        }

        /// <summary>
        /// A new name is looked up through the image cache right away, so TechImage follows the
        /// name.
        /// </summary>
        public string TechImageString
        {
            get
            {
                return techImageString;
            }
            set
            {
                if (techImageString != value)
                {
                    techImageString = value;
                    RaisePropertyChanged("TechImageString");
                    TechImage = images.GetImage(techImageString);
                }
            }
        }

        public ImageSource TechImage
        {
            get { return techImage; }
            set
            {
                if (value != techImage)
                {
                    techImage = value;
                    RaisePropertyChanged("TechImage");
                }
            }
       }

        public bool Debugging
        {
            get { return false; }
        }

        /// <summary>
        /// Each slider is shown only when the device allows it and the panel is collapsed.
        /// </summary>
        public bool ShowDimension
        {
            get { return CurrentDevice.ShowDimension && IsCollapsed; }
        }

        public bool DimensionEnabled
        {
            get { return CurrentDevice.DimensionEnabled; }
        }

        public bool ShowCenterWidth
        {
            get { return CurrentDevice.ShowCenterWidth && IsCollapsed; }
        }

        public bool CenterWidthEnabled
        {
            get { return CurrentDevice.CenterWidthEnabled; }
        }

        public bool ShowNaturalBass
        {
            get { return CurrentDevice.ShowNaturalBass && IsCollapsed; }
        }

        public bool NaturalBassBoostEnabled
        {
            get { return CurrentDevice.NaturalBassBoostEnabled; }
        }

        /// <summary>
        /// Focus flags are stored on the device, so each endpoint keeps its own.
        /// </summary>
        public bool DimensionFocused
        {
            get { return CurrentDevice.DimensionFocused; }
            set
            {
                if (DimensionFocused != value)
                {
                    CurrentDevice.DimensionFocused = value;
                }
            }
        }

        public bool CenterWidthFocused
        {
            get
            {
                return CurrentDevice.CenterWidthFocused;
            }
            set
            {
                if (value != CenterWidthFocused)
                {
                    CurrentDevice.CenterWidthFocused = value;
                }
            }
        }

        public bool NaturalBassBoostFocused
        {
            get { return CurrentDevice.NaturalBassBoostFocused; }
            set
            {
                if (value != NaturalBassBoostFocused)
                {
                    CurrentDevice.NaturalBassBoostFocused = value;
                }
            }
        }

        static DeviceState instance;
        public static DeviceState Instance
        {
            get { return instance; }
            private set { instance = value; }
        }


        /// <summary>
        /// Returns false when no endpoint is selected; otherwise it returns the device's own
        /// result.
        /// </summary>
        public bool PlaySound()
        {
            if (CurrentDevice != null)
            {
                return CurrentDevice.PlayAudioFile();
            }
            return false;
        }

        /// <summary>
        /// Unlike UpdateTechImage, this looks the image up again even when the name is unchanged.
        /// For example, name X resolved to the placeholder, and now a finder is set: the setter
        /// sees no change, so the explicit lookup here finds X.
        /// </summary>
        void RefreshTechImage()
        {
            TechImageString = DetermineTechImageName(); // which will look up TechImage for a ResourceName
            TechImage = images.GetImage(TechImageString);
        }

    }
}
