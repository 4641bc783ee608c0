/*
 * Holds the audio endpoint selection for the Media Center UI and exposes the selected device's
 * settings as bindable properties. The constructor registers the object as Instance, points
 * Aodev's ExternalEventSynchronizer at a shared DeferredInvokeHelper, subscribes to configuration
 * and volume events, then builds the endpoint list. Each endpoint becomes a FentetiaDevice whose
 * PropertyChanged is forwarded through dd_PropertyChanged, but only while that device is the
 * selected one. Most pass-through properties read or write through CurrentDevice, which indexes
 * Endpoints by SelectedIndex. Changing the selection refills Technologies and re-raises every
 * device-dependent property name, so bound controls move to the new device.
 */
using System;
using System.Collections.Generic;
using Microsoft.MediaCenter.UI;
using CoreAudDefs;
using CoreAudLib;
using VistaHwWrapper;

namespace DhtWmc.Code
{
	public class DeviceState : BindableObject
	{
		/// <summary>
		/// Lets RaisePropertyChanged be posted with its property name through
		/// DeferredInvokeHelper.BeginInvoke.
		/// </summary>
		public delegate void dlgtRaiseProp( String prop );

        /// <summary>
        /// Raw cores from the last Aodev.AllDevices read; InitEndpointList wraps them in
        /// FentetiaDevice objects in the same order.
        /// </summary>
        private IAodevCore[] pCores;
        /// <summary>
        /// FentetiaDevice objects; each one's Index equals its position here.
        /// </summary>
        private ArrayListDataSet endpoints = new ArrayListDataSet();
        /// <summary>
        /// A copy of the selected device's Technologies, rebuilt by RefreshTechnologies on each
        /// selection or device-type change.
        /// </summary>
        private ArrayListDataSet technologies = new ArrayListDataSet();

        /// <summary>
        /// -1 means nothing is selected, and CurrentDevice then returns null.
        /// </summary>
        private int selectedIndex = -1;

        /// <summary>
        /// Static, so every DeviceState and Aodev's ExternalEventSynchronizer share this one
        /// helper.
        /// </summary>
        private static DeferredInvokeHelper myDeferredInvokeHelper = new DeferredInvokeHelper();
        
        public static DeferredInvokeHelper MyDeferredInvokeHelper
        {
            get { return myDeferredInvokeHelper; }
        }

        public DeviceState()
        {
            // Set first, so Instance already refers to this object while the rest of construction
            // runs.
            Instance = this;
            Aodev.EnsureLangInit();

            // Done before the event subscriptions, so cross-thread callbacks can be marshalled
            // through the shared helper.
            EnsureExternalEventSynchInit();

            InitHardwareChangeEvent();

            InitVolumeEvent();

            // Can rethrow HwDetectFailureException out of the constructor, after Instance has
            // already been set.
            InitEndpointList();

            // Picks the image for whatever endpoint InitEndpointList just selected.
            UpdateTechImage();
        }

        private IAodevCore core
        {
            get
            {
                return CurrentDevice.Core;
            }
        }

        private IAodevCore Core
        {
            get
            {
                return CurrentDevice.Core;
            }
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

        /// <summary>
        /// These setters write straight to the core and raise nothing here; a notification reaches
        /// the UI only if the device raises one, which dd_PropertyChanged forwards.
        /// </summary>
        public bool EnablePl2x
        {
            get { return core.EnablePl2x; }
            set { core.EnablePl2x = value; }
        }

        public bool EnableFentetiaSoundSpaceExpander
        {
            get { return core.EnableFentetiaSoundSpaceExpander; }
            set { core.EnableFentetiaSoundSpaceExpander = value; }
        }

        public bool EnableFentetiaNaturalBass
        {
            get { return core.EnableFentetiaNaturalBass; }
            set { core.EnableFentetiaNaturalBass = value; }
        }

        public bool EnableFentetiaHeadphone
        {
            get { return core.EnableFentetiaHeadphone; }
            set { core.EnableFentetiaHeadphone = value; }
        }

        public bool EnableFentetiaDigitalLive
        {
            get { return core.EnableFentetiaDigitalLive; }
            set { core.EnableFentetiaDigitalLive = value; }
        }

        public EnumAodevSpeakerMode SpeakerMode
        {
            get { return core.SpeakerMode; }
        }

        /// <summary>
        /// Raw core volume; VolumePercent is the bound form of the same value.
        /// </summary>
        public float Volume
        {
            get { return Core.Volume; }
            set { Core.Volume = value; }
        }

        public Boolean Mute
        {
            get { return Core.Mute; }
            set { Core.Mute = value; }
        }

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

        /// <summary>
        /// The int is cast straight to and from the enum, so the UI works with the enum's
        /// underlying numbers.
        /// </summary>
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
            // Returns the selected device's Title.
            return Title;
        }

        public string Title
        {
            get { return CurrentDevice.Title; }
        }
        
        public static void EnsureExternalEventSynchInit()
        {
            Aodev.LogLine("Initializing ExternalEventSynchronizer to: " + DeviceState.MyDeferredInvokeHelper);
            // Volume change notifications are posted through this same helper.
            Aodev.ExternalEventSynchronizer = DeviceState.MyDeferredInvokeHelper;
        }

        private void InitVolumeEvent()
        {
            CoreAudEvents.OnDeviceVolumeOrMuteChanged += new DeviceVolumeChanged(CoreAudEvents_OnDeviceVolumeOrMuteChanged);
        }

        /// <summary>
        /// Changes on other devices are ignored. The handler returns true on both paths.
        /// </summary>
        bool CoreAudEvents_OnDeviceVolumeOrMuteChanged(string deviceId)
        {
            if (deviceId == CurrentDevice.Core.Id)
            {
                RaiseVolumeEventsSafely();
            }
            return true;
        }

        private volatile bool mAlreadyQueuedVolumeAdjustment;

        /// <summary>
        /// Queues the VolumePercent change through the shared helper instead of raising it on the
        /// calling thread.
        /// </summary>
        private void RaiseVolumeEventsSafely()
        {
            if (mAlreadyQueuedVolumeAdjustment)
            {
                return;
            }

            mAlreadyQueuedVolumeAdjustment = true;

            DeviceState.MyDeferredInvokeHelper.BeginInvoke(
                new dlgtRaiseProp(RaisePropertyChanged), new object[] { "VolumePercent" });

            mAlreadyQueuedVolumeAdjustment = false;
        }

        public int VolumePercent
        {
            get
            {
                // Rounds to the nearest whole percent: a volume of 0.456 gives 45.6 + 0.5 = 46.1,
                // truncated to 46.
                return (int)((Volume * 100) + 0.5f);
            }
            set
            {
                // Compares against the rounded value, so setting 46 while the volume is 0.456
                // leaves the volume at 0.456 and raises nothing. Otherwise 46 is written as 0.46.
                if (value != VolumePercent)
                {
                    CurrentDevice.Core.Volume = (float)(value / 100.0);
                    RaisePropertyChanged("VolumePercent");
                }
            }
        }

        public bool VolumePercentEnabled
        {
            get
            {
                return true;
            }
        }

        private bool volumePercentFocused;

        public bool VolumePercentFocused
        {
            get { return volumePercentFocused; }
            set
            {
                volumePercentFocused = value;
            }
        }

        private string techImageString = String.Empty;
        
        private void UpdateTechImage()
        {
            // Setting TechImageString also reloads TechImage when the name changes.
            TechImageString = DetermineTechImageName();
        }

        private string DetermineTechImageName()
        {
            // No picture while no endpoint is selected.
            if (CurrentDevice == null)
            {
                return String.Empty;
            }

            // An expanded view shows the device's "Off" state image, and a collapsed view shows
            // the normal one.
            if (IsExpanded)
            {
                return CurrentDevice.StateImageOffString;
            }
            else
            {
                return CurrentDevice.StateImageString;
            }
        }

        private readonly ImageProvider images = new ImageProvider();

        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                // ShowDimension, ShowCenterWidth and ShowNaturalBass are ANDed with IsCollapsed,
                // so they are raised together with IsExpanded and IsCollapsed.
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

        bool isExpanded;

        public bool IsCollapsed
        {
            get { return !isExpanded; }
        }

        public Image LogoImage
        {
            get
            {
                // Looked up through the ImageProvider on each read; no change is raised for it
                // here.
                return images.GetImage(CurrentDevice.LogoImageString);
            }
        }

        /// <summary>
        /// Hook the CoreAudEvents hardware change notifications
        /// </summary>
        private void InitHardwareChangeEvent()
        {
            // The handler is called on the event's thread and re-posts itself when InvokeRequired.
            CoreAudEvents.OnDeviceConfigChanged += new DeviceConfigChanged(CoreAudEvents_OnDeviceConfigChanged);
        }

        /// <summary>
        /// Handle a change of the default device
        /// </summary>
        /// <param name="deviceId">What is the DeviceId of the new default device</param>
        void CoreAudEvents_OnDefaultDeviceChanged(String deviceId)
        {
            // If the callback didn't come from the main thread, re-issue the request
            if ( Aodev.ExternalEventSynchronizer.InvokeRequired )
            {
                Aodev.ExternalEventSynchronizer.BeginInvoke( new DefaultDeviceChanged( CoreAudEvents_OnDefaultDeviceChanged ), new object[] {deviceId} );
                return;
            }

            DetermineSelectedIndex();
        }

        /// <summary>
        /// Handle hardware changes
        /// </summary>
        /// <param name="deviceAdded">Did a device get added?</param>
        /// <param name="deviceId">What is the DeviceId of the device that changed</param>
        /// <returns>Processed message (TRUE)</returns>
        bool CoreAudEvents_OnDeviceConfigChanged(bool deviceAdded, String deviceId)
        {
            // If the callback didn't come from the main thread, re-issue the request
            if ( Aodev.ExternalEventSynchronizer.InvokeRequired )
            {
                Aodev.ExternalEventSynchronizer.BeginInvoke( new DeviceConfigChanged( CoreAudEvents_OnDeviceConfigChanged ), new object[] {deviceAdded, deviceId} );
                return true;
            }

            // deviceAdded is not used: an addition and a removal both rebuild the whole endpoint
            // list.
            InitEndpointList();

            return true;
        }

        /// <summary>
        /// The selected Endpoint
        /// </summary>
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (selectedIndex != value)
                {
                    selectedIndex = value;

                    // Technologies is refilled before SelectedIndex is raised, so bindings that
                    // react to the new index already see the new device's list.
                    RefreshTechnologies();
                    RaisePropertyChanged("SelectedIndex");
                    RaiseDeviceChangedProperties();
                }
            }
        }

        /// <summary>
        /// Names each property that reads through CurrentDevice, so a selection or device-type
        /// change refreshes all of them at once.
        /// </summary>
        private void RaiseDeviceChangedProperties()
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
            RaisePropertyChanged("VolumePercent");
            UpdateTechImage();
        }

        internal FentetiaDevice CurrentDevice
        {
            get
            {
                // Null while no endpoint is selected, as when there are none.
                return SelectedIndex < 0 ? null : (FentetiaDevice)Endpoints[SelectedIndex];
            }
        }

        /// <summary>
        /// Learn about all playback endpoints
        /// </summary>
        private void InitEndpointList()
        {
            // Detaches the old device objects before they are replaced, so they no longer call
            // back into this instance.
            ClearEndpointPropChangeEvents();

            // Called before AllDevices is read.
            Aodev.Reset();

            try
            {
                pCores = Aodev.AllDevices;
            }
            catch (HwDetectFailureException)
            {
                // No driver family answered: the user is told once, and the page fails as before.
                Class1.ShowAudioDriverError();
                throw;
            }

            // Every core gets a wrapper that holds this DeviceState.
            List<FentetiaDevice> fentetiaDevices = new List<FentetiaDevice>(pCores.Length);

            foreach (IAodevCore pCore in pCores)
            {
                FentetiaDevice dd = new FentetiaDevice(pCore, this);
                fentetiaDevices.Add(dd);

                // Forwarded changes pass through CheckIfCurrentDeviceTypeChanged, which keeps only
                // those from the selected device.
                dd.PropertyChanged += new PropertyChangedEventHandler(dd_PropertyChanged);
            }

            // The field is reset directly rather than through SelectedIndex, so nothing is raised
            // yet. With no endpoints it stays -1, and CurrentDevice stays null.
            endpoints.Clear();
            // The new device objects are selected afresh, so that every control moves to them.
            selectedIndex = -1;

            int ii = 0;
            foreach (FentetiaDevice dd in fentetiaDevices)
            {
                endpoints.Add(dd);
                // Indexes follow list order: three cores give 0, 1, 2.
                dd.Index = ii++;
            }

            // Since the index is now -1, this always searches for the default device. Setting
            // SelectedIndex from -1 raises the full device refresh.
            DetermineSelectedIndex();
        }

        /// <summary>
        /// Returns true only when the default render device was selected. If the current index is
        /// still in range, it is kept; if no endpoint is the default, the first endpoint is selected
        /// instead. With no endpoints, the index is left unchanged.
        /// </summary>
        private bool DetermineSelectedIndex()
        {
            // Example: with endpoints A, B, C where B is the default render device, index 1 is
            // chosen and true is returned.
            if (selectedIndex < 0 || selectedIndex >= endpoints.Count)
            {
                for (int i = 0; i < endpoints.Count; ++i)
                {
                    FentetiaDevice dd = (FentetiaDevice)endpoints[i];

                    if (dd.Core.IsDefaultRenderDevice)
                    {
                        SelectedIndex = i;

                        return true;
                    }
                }
            }

            // Reached when no endpoint is the default, or when the index was already valid. With
            // A, B, C and no default, index 0 is chosen and false is returned.
            if (endpoints.Count > 0 && (selectedIndex < 0 || selectedIndex >= endpoints.Count))
            {
                SelectedIndex = 0;
            }
            return false;
        }

        private void ClearEndpointPropChangeEvents()
        {
            if (endpoints != null)
            {
                foreach (FentetiaDevice dd in endpoints)
                {
                    // A new delegate for the same method and target matches the one added earlier,
                    // so this removes it.
                    dd.PropertyChanged -= new PropertyChangedEventHandler(dd_PropertyChanged);
                }
            }
        }

        void dd_PropertyChanged(IPropertyObject sender, string property)
        {
            CheckIfCurrentDeviceTypeChanged(sender, property);
        }

        private void CheckIfCurrentDeviceTypeChanged(object sender, string property)
        {
            // Only the selected device's changes reach the UI.
            if (ReferenceEquals(CurrentDevice, sender))
            {
                if (property == "DeviceType")
                {
                    // A device-type change can alter the available technologies, so the list and
                    // every device-dependent property are refreshed.
                    RefreshTechnologies();
                    RaiseDeviceChangedProperties();
                }
                else
                {
                    // Other changes are re-raised under the same name on this object, so bindings
                    // to DeviceState see them.
                    RaisePropertyChanged(property);
                    UpdateTechImage();
                }
            }
        }

        private bool techsVisible = true;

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

        private void RefreshTechnologies()
        {
            // Toggled off while the list is refilled and back on afterwards; each toggle raises
            // TechsVisible only when the value changes.
            TechsVisible = false;

            technologies.Clear();

            foreach (FentetiaTech tech in (ListDataSet)CurrentDevice.Technologies)
            {
                technologies.Add(tech);
            }

            TechsVisible = true;
        }

        public Vector3 OpenOffset
        {
            get
            {
                // Moves up 20 units per endpoint: three endpoints give (0, -60, 0).
                return new Vector3(0, -20 * endpoints.Count, 0);
            }
        }

        public ArrayListDataSet Endpoints
        {
            get { return endpoints; }
        }

        public ArrayListDataSet Technologies
        {
            get { return technologies; }
        }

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
                    // TechImage follows every change of the name.
                    TechImage = images.GetImage(techImageString);
                }
            }
        }

        private Image techImage;

        public Image TechImage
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
            get
            {
                return false;
            }
        }

        public bool ShowDimension
        {
            get
            {
                // Shown only when the device offers the control and the view is collapsed.
                return CurrentDevice.ShowDimension && IsCollapsed;
            }
        }

        public bool DimensionEnabled
        {
            get
            {
                return CurrentDevice.DimensionEnabled;
            }
        }

        public bool ShowCenterWidth
        {
            get
            {
                return CurrentDevice.ShowCenterWidth && IsCollapsed;
            }
        }

        public bool CenterWidthEnabled
        {
            get
            {
                return CurrentDevice.CenterWidthEnabled;
            }
        }

        public bool ShowNaturalBass
        {
            get
            {
                return CurrentDevice.ShowNaturalBass && IsCollapsed;
            }
        }

        public bool NaturalBassBoostEnabled
        {
            get
            {
                return CurrentDevice.NaturalBassBoostEnabled;
            }
        }

        public bool DimensionFocused
        {
            get
            {
                return CurrentDevice.DimensionFocused;
            }
            set
            {
                // Only forwarded when the value differs. Any change event comes from the device,
                // through dd_PropertyChanged.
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
            get
            {
                return CurrentDevice.NaturalBassBoostFocused;
            }
            set
            {
                if (value != NaturalBassBoostFocused)
                {
                    CurrentDevice.NaturalBassBoostFocused = value;
                }
            }
        }

        private static DeviceState instance;

        /// <summary>
        /// The most recently constructed DeviceState; the setter is private, so only the
        /// constructor assigns it.
        /// </summary>
        public static DeviceState Instance
        {
            get
            {
                return instance;
            }
            private set
            {
                instance = value;
            }
        }

        public bool PlaySound()
        {
            // Returns false when no endpoint is selected; otherwise returns the device's
            // PlayAudioFile result.
            if (CurrentDevice != null)
            {
                return CurrentDevice.PlayAudioFile();
            }
            return false;
        }

        public void NavigateToInfoPage()
        {
            Class1.NavigateToInfoPage();
        }

        void RefreshTechImage()
        {
            TechImageString = DetermineTechImageName();
            // Also reloads the image when TechImageString kept the same name and its setter did
            // nothing.
            TechImage = images.GetImage(TechImageString);
        }
    }
}
