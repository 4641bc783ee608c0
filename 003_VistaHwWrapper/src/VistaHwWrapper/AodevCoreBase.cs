/*
 * Wraps one render endpoint for binding. The constructor reads the name, description, form factor
 * and format once from the shared Aodev.ca, and only then subscribes to the static
 * CoreAudEvents.OnDevicePropertyChanged. Volume, mute and default status are not cached: each get
 * goes back to Aodev.ca. Because the static event holds the handler, the device stays reachable
 * and keeps reacting until ReleaseEvents is called, so it must be called when a device is
 * discarded. A notification for this id is moved to the synchronizer's thread when one is needed.
 * The derived class then handles it, or the base class compares every driver setting with its
 * note.
 */
namespace VistaHwWrapper
{
    using System;
    using System.ComponentModel;
    using CoreAudDefs;
    using CoreAudLib;

    /// <summary>
    /// Base of the driver-specific device classes. It reads the endpoint itself (names, form factor,
    /// format, volume, mute) through the endpoint API, and turns the endpoint API's property change
    /// notifications for this endpoint into PropertyChanged events. The driver classes supply the
    /// Fentetia settings. The Note_ values hold the last value seen or sent of each setting, so a
    /// notification raises an event only for what really changed.
    /// </summary>
    public abstract class AodevCoreBase : BindableObjectDemo.BindableObject, IAodevCore
    {
        /// <summary>
        /// Changing Id through its setter does not reread the cached fields below. Later
        /// notifications are then matched against the new id.
        /// </summary>
        protected string id;
        /// <summary>
        /// These four are snapshots taken at construction. Their setters change only this object,
        /// not the endpoint.
        /// </summary>
        private string friendlyName;
        private string deviceDescription;
        private EnumEndpointFormFactor formFactor;
        private WAVEFORMATEXTENSIBLE_STRUCT format;

        /// <summary>
        /// Throws when the endpoint API does not know the id.
        /// </summary>
        public AodevCoreBase(string id)
        {
            this.id = id;
            friendlyName = Aodev.ca.GetDeviceFriendlyName(id);
            deviceDescription = Aodev.ca.GetDeviceDescription(id);
            formFactor = Aodev.ca.GetDeviceFormFactor(id);
            format = Aodev.ca.GetDeviceFormat(id);
            // The subscription is the last step, so a lookup that throws above leaves no handler
            // registered.
            CoreAudEvents.OnDevicePropertyChanged += CoreAudEvents_OnDevicePropertyChanged;
        }

        public void ReleaseEvents()
        {
            // Removing a handler that is not subscribed does nothing, so calling this twice is
            // harmless.
            CoreAudEvents.OnDevicePropertyChanged -= CoreAudEvents_OnDevicePropertyChanged;
        }

        #region endpoint
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        public string FriendlyName
        {
            get { return friendlyName; }
            set { friendlyName = value; }
        }

        public string DeviceDescription
        {
            get { return deviceDescription; }
            set { deviceDescription = value; }
        }

        public EnumEndpointFormFactor FormFactor
        {
            get { return formFactor; }
            set { formFactor = value; }
        }

        public WAVEFORMATEXTENSIBLE_STRUCT Format
        {
            get { return format; }
            set { format = value; }
        }

        /// <summary>
        /// These three are read from Aodev.ca on every get and written straight to it on set. This
        /// class raises no PropertyChanged for them.
        /// </summary>
        public bool IsDefaultRenderDevice
        {
            get { return Aodev.ca.IsDefaultRenderDevice(id); }
        }

        public float Volume
        {
            get { return Aodev.ca.GetVolume(id); }
            set { Aodev.ca.SetVolume(id, value); }
        }

        public bool Mute
        {
            get { return Aodev.ca.GetMute(id); }
            set { Aodev.ca.SetMute(id, value); }
        }

        public EnumAodevType DeviceType
        {
            get
            {
                // Any form factor other than the three listed maps to Speakers. That includes
                // EndpointFormFactor_Speakers (1) and any value without a name.
                switch (FormFactor)
                {
                    case EnumEndpointFormFactor.Headphones: return EnumAodevType.Headphones;
                    case EnumEndpointFormFactor.Spdif: return EnumAodevType.Spdif;
                    case EnumEndpointFormFactor.Hdmi: return EnumAodevType.Hdmi;
                    default: return EnumAodevType.Speakers;
                }
            }
        }

        public EnumAodevSpeakerMode SpeakerMode
        {
            // Recomputed on each get from the cached form factor and format through the derived
            // class's mapping. The IsSpeakers… flags below follow whatever that mapping returns.
            get { return DetermineSpeakerMode(FormFactor, Format); }
        }

        public virtual bool IsHeadphones
        {
            get { return EnumAodevType.Headphones == DeviceType; }
        }

        public bool IsSpdifOut { get { return EnumAodevType.Spdif == DeviceType; } }
        public bool IsHdmiOut { get { return EnumAodevType.Hdmi == DeviceType; } }
        public bool IsSpeakers4 { get { return EnumAodevSpeakerMode.Quad == SpeakerMode; } }
        public bool IsSpeakers5_1 { get { return EnumAodevSpeakerMode.Surround5_1 == SpeakerMode; } }
        public bool IsSpeakers7_1 { get { return EnumAodevSpeakerMode.Surround7_1 == SpeakerMode; } }
        public bool IsSpeakersStereo { get { return EnumAodevSpeakerMode.Stereo == SpeakerMode; } }

        /// <summary>
        /// Pro Logic IIx upmixes to surround speakers.
        /// </summary>
        protected bool IsPl2x_Device
        {
            // Stereo, Headphones and UNKNOWN give false.
            get { return IsSpeakers4 || IsSpeakers5_1 || IsSpeakers7_1; }
        }
        #endregion

        #region driver
        /// <summary>
        /// True when the driver reports the endpoint's jack as headphones.
        /// </summary>
        protected abstract bool HpMode { get; }

        public abstract EnumAodevSpeakerMode DetermineSpeakerMode(EnumEndpointFormFactor ff, WAVEFORMATEXTENSIBLE_STRUCT waveFormat);

        public abstract bool PlatformAtLeastFentetiaSoundRoom { get; }
        public abstract bool PlatformAtLeastFentetiaHomeTheater { get; }
        public abstract bool SupportsPl2x { get; }
        public abstract bool SupportsFentetiaSoundSpaceExpander { get; }
        public abstract bool SupportsFentetiaNaturalBass { get; }
        public abstract bool SupportsFentetiaHeadphone { get; }
        public abstract bool SupportsFentetiaDigitalLive { get; }
        public abstract bool SupportsPl2xCenterWidth { get; }
        public abstract bool EnablePl2x { get; set; }
        public abstract bool EnableFentetiaSoundSpaceExpander { get; set; }
        public abstract bool EnableFentetiaNaturalBass { get; set; }
        public abstract bool EnableFentetiaHeadphone { get; set; }
        public abstract bool EnableFentetiaDigitalLive { get; set; }
        public abstract EnumNatBassBoost NaturalBassBoost { get; set; }
        public abstract EnumFentetiaPLIIxCenterWidth CenterWidth { get; set; }
        public abstract EnumFentetiaPLIIxDimension Dimension { get; set; }

        /// <summary>
        /// Unless a derived class overrides them, the notes start at each type's default: false,
        /// BOOST_0DB, DIMENSION_MINUS_3 and CWIDTH_0. For example, if Dimension is DIMENSION_ZERO
        /// at the first unhandled notification, the note differs, so "Dimension" is raised once and
        /// the note becomes DIMENSION_ZERO.
        /// </summary>
        protected virtual EnumNatBassBoost Note_naturalBassBoost { get; set; }
        protected virtual EnumFentetiaPLIIxDimension Note_dimension { get; set; }
        protected virtual EnumFentetiaPLIIxCenterWidth Note_centerWidth { get; set; }
        protected virtual bool Note_enableFentetiaDigitalLive { get; set; }
        protected virtual bool Note_enableFentetiaHeadphone { get; set; }
        protected virtual bool Note_enableFentetiaNaturalBass { get; set; }
        protected virtual bool Note_enableFentetiaSoundSpaceExpander { get; set; }
        protected virtual bool Note_enablePl2x { get; set; }
        #endregion

        #region events
        /// <summary>
        /// Raises PropertyChanged on this device only, whatever RaisePropertyChanged is made to do.
        /// </summary>
        protected void RaisePropertyChangedSingle(string propertyName)
        {
            base.RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// Returns true when the derived class knows the property and has raised what changed.
        /// </summary>
        protected abstract bool FentetiaPropChangeHandledInDerivedClass(PropKey prop);

        /// <summary>
        /// Notifications can come on any thread; they are handled on the ExternalEventSynchronizer's
        /// thread where one is set.
        /// </summary>
        private bool CoreAudEvents_OnDevicePropertyChanged(string deviceId, PropKey prop)
        {
            // Every device instance receives every notification through the static event. Only an
            // exact, case-sensitive id match goes on.
            if (deviceId == id)
            {
                ISynchronizeInvoke synchronizer = Aodev.ExternalEventSynchronizer;
                if (null != synchronizer && synchronizer.InvokeRequired)
                {
                    // BeginInvoke only queues the call, so this handler returns before the
                    // comparisons run. Without a synchronizer, or when already on its thread, they
                    // run here on the notifying thread.
                    synchronizer.BeginInvoke(new Action<PropKey>(OnPropertyValueChanged), new object[] { prop });
                }
                else
                {
                    OnPropertyValueChanged(prop);
                }
            }
            // Returns true whatever the outcome. When several handlers are subscribed, the caller
            // that invokes the event sees only the last handler's result.
            return true;
        }

        /// <summary>
        /// A property that the driver class does not know may be any setting, so each one is
        /// compared with its note.
        /// </summary>
        private void OnPropertyValueChanged(PropKey prop)
        {
            try
            {
                // When the derived class returns true, none of the comparisons below run, and
                // their notes are left as they were.
                if (FentetiaPropChangeHandledInDerivedClass(prop))
                {
                    return;
                }
                // The checks do not depend on each other, so one notification can raise several
                // events, in this fixed order. Each getter is called again to store the note, and
                // RaisePropertyChanged goes through any override.
                if (Note_enablePl2x != EnablePl2x)
                {
                    Note_enablePl2x = EnablePl2x;
                    RaisePropertyChanged("EnablePl2x");
                }
                if (Note_enableFentetiaSoundSpaceExpander != EnableFentetiaSoundSpaceExpander)
                {
                    Note_enableFentetiaSoundSpaceExpander = EnableFentetiaSoundSpaceExpander;
                    RaisePropertyChanged("EnableFentetiaSoundSpaceExpander");
                }
                if (Note_enableFentetiaNaturalBass != EnableFentetiaNaturalBass)
                {
                    Note_enableFentetiaNaturalBass = EnableFentetiaNaturalBass;
                    RaisePropertyChanged("EnableFentetiaNaturalBass");
                }
                if (Note_enableFentetiaHeadphone != EnableFentetiaHeadphone)
                {
                    Note_enableFentetiaHeadphone = EnableFentetiaHeadphone;
                    RaisePropertyChanged("EnableFentetiaHeadphone");
                }
                if (Note_enableFentetiaDigitalLive != EnableFentetiaDigitalLive)
                {
                    Note_enableFentetiaDigitalLive = EnableFentetiaDigitalLive;
                    RaisePropertyChanged("EnableFentetiaDigitalLive");
                }
                if (Note_naturalBassBoost != NaturalBassBoost)
                {
                    Note_naturalBassBoost = NaturalBassBoost;
                    RaisePropertyChanged("NaturalBassBoost");
                }
                if (Note_centerWidth != CenterWidth)
                {
                    Note_centerWidth = CenterWidth;
                    RaisePropertyChanged("CenterWidth");
                }
                if (Note_dimension != Dimension)
                {
                    Note_dimension = Dimension;
                    RaisePropertyChanged("Dimension");
                }
            }
            catch (Exception e)
            {
                // An exception from the derived handler, a setting getter or a PropertyChanged
                // subscriber stops the remaining checks. It is logged instead of reaching the
                // notifier or the synchronizer's thread. Notes already updated keep their new
                // values.
                Aodev.LogLine(e.ToString());
            }
        }
        #endregion
    }
}
