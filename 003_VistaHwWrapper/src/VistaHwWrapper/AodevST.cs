/*
 * Each setter follows the same steps: compare with a fresh driver read, store the value in the
 * matching Note_ field, write it, then raise PropertyChanged. When the driver reports a change by
 * pid, FentetiaPropChangeHandledInDerivedClass compares that Note_ field with a fresh read and
 * raises the event only on a real difference. As a result, a change made through a setter is not
 * announced twice. The Support properties derive from speaker and output flags inherited from the
 * base class.
 */
using System;

using CoreAudDefs;
using RtkApoApiLib;

using STACAPILib;

namespace VistaHwWrapper
{
    /// <summary>
    /// Device wrapper that reads and writes each Fentetia setting through ApiWrapST, using this
    /// endpoint's driver handle. It turns driver property notifications into PropertyChanged
    /// events.
    /// </summary>
    public class AodevST : AodevRtk
    {
        #region Private Member Variables

        /// <summary>
        /// Passed as the mode-flag argument of every BassMgrHDA2 call in this class, for both
        /// bypass and boost.
        /// </summary>
        const int BASSMGMT_MODEFLAG_FENTETIA = 2;

        /// <summary>
        /// -1 means the handle has not been looked up yet; the Handle getter replaces it on first
        /// read.
        /// </summary>
        int handle = -1;
        #endregion Private Member Variables

        #region Constructors

        public AodevST(string id) : base(id) { }

        #endregion Constructors

        #region Private Static Data

        /// <summary>
        /// The numbers match prop.Pid values in driver notifications. Only these seven pids are
        /// handled here, and every member has an explicit value, so declaration order does not
        /// matter.
        /// </summary>
        enum EnumRtkPid 
        {   
            EnablePl2x = 8,

            EnableFentetiaSoundSpaceExpander = 15,

            EnableFentetiaNaturalBass = 16,
            
            EnableFentetiaHeadphone = 12,

            NaturalBassBoost = 17,

            CenterWidth = 5,

            Dimension = 4
        }     


        

        #endregion Private Static Data

        #region Public Properties

        /// <summary>
        /// The first read asks ApiWrapST for the handle of this.Id and caches it; setting -1 makes
        /// the next read look it up again. Every driver call in this class passes this handle.
        /// </summary>
        public int Handle
        {
            get
            {
                if (-1 == this.handle)
                {
                    this.handle = VistaHwWrapper.ApiWrapST.GetDeviceHandleFromId(this.Id);
                }
                return this.handle;
            }
            set
            {
                this.handle = value;
            }
        }

        /// <summary>
        /// True for an S/PDIF device, or for an audio device whose speaker configuration is
        /// headphones; any other device type gives false. Each read can query the device type from
        /// the driver twice.
        /// </summary>
        protected override bool HpMode
        {
            get
            {
                return
                    VistaHwWrapper.ApiWrapST.GetDeviceType(Handle) == STACAPILib.DeviceType.SpdifDevice ||   
                    (
                        VistaHwWrapper.ApiWrapST.GetDeviceType(Handle) == STACAPILib.DeviceType.AudioDevice &&
                        VistaHwWrapper.ApiWrapST.GetSpeakerConfiguration(Handle) == FentetiaSpeakerConfig.DSPKRCONFIG_HEADPHONE 
                    );
            }
        }

		#region PLIIx Virtual Function Overrides

		/// <summary>
		/// Converts between the library's enum and this project's enum by numeric value, so both
		/// enums must use the same number for each setting; CenterWidth below works the same way.
		/// </summary>
		public override EnumFentetiaPLIIxDimension Dimension
        {
            get
            {
                return (EnumFentetiaPLIIxDimension)VistaHwWrapper.ApiWrapST.GetDimension(Handle);
            }
            set
            {
                VistaHwWrapper.ApiWrapST.SetDimension(Handle, (FentetiaPLIIxDimension)value);
            }
        }

        public override EnumFentetiaPLIIxCenterWidth CenterWidth
        {
            get
            {
                return (EnumFentetiaPLIIxCenterWidth)VistaHwWrapper.ApiWrapST.GetCenterWidth(Handle);
            }
            set
            {
                VistaHwWrapper.ApiWrapST.SetCenterWidth(Handle, (FentetiaPLIIxCenterWidth)value);
            }
        }


        /// <summary>
        /// Return an EnumAodevSpeakerMode value indicated by the specified WAVEFORMATEXTENSIBLE_STRUCT 
        /// when interpreted during an initial hardware interrogation only.
        /// </summary>
        /// <param name="ff">Endpoint's Form Factor</param>
        /// <param name="waveFormat">Endpoint's waveFormat</param>
        /// <returns>EnumAodevSpeakerMode, unknown if not detectable.</returns>
        public override EnumAodevSpeakerMode DetermineSpeakerMode(
            EnumEndpointFormFactor ff, WAVEFORMATEXTENSIBLE_STRUCT waveFormat
        )
        {
            // Examine HW config; set speakerMode accordingly
            EnumAodevSpeakerMode speakerMode = EnumAodevSpeakerMode.UNKNOWN;

            // Only the speakers form factor is classified; any other form factor returns UNKNOWN
            // whatever its channel count. For example, a speakers endpoint gives Surround51 with 6
            // channels and Surround71 with 8. With 2 it falls to the default branch, where HpMode
            // chooses Headphones or StereoSpeakers.
            if (EnumEndpointFormFactor.Speakers == ff)
            {
                switch (waveFormat.Format.nChannels)
                {
                    case 7:
                    case 8:
                        speakerMode = EnumAodevSpeakerMode.Surround71;
                        break;

                    case 5:
                    case 6:
                        speakerMode = EnumAodevSpeakerMode.Surround51;
                        break;

                    case 4:
                        speakerMode = EnumAodevSpeakerMode.Surround40;
                        break;

                    default:
                        // The default also covers 1 and 3 channels, so any unlisted count goes
                        // through the HpMode test.
                        if (HpMode)
                        {
                            speakerMode = EnumAodevSpeakerMode.Headphones;
                        }
                        else
                        {
                            speakerMode = EnumAodevSpeakerMode.StereoSpeakers;
                        }
                        break;
                }
            }
            return speakerMode;
        }
        #endregion PLIIx Virtual Function Overrides
		/// <summary>
		/// Return true if the audio endpoint (device) has headphone speaker configuration.
		/// </summary>
        /// <returns>
        /// Headphone status.
        /// </returns>
		public override bool IsHeadphones
		{
            get
            {
                // A headphone device type settles the answer with no driver call. Otherwise only a
                // two-channel speakers endpoint is checked against the headphone speaker
                // configuration, and every other endpoint is false.
                bool retVal = EnumAodevType.HeadphoneDevice == this.DeviceType;

                if (!retVal && EnumEndpointFormFactor.Speakers == this.FormFactor && this.Format.Format.nChannels == 2)
                {
                    // Looks the handle up again on each call and leaves the cached handle field
                    // untouched.
                    int handle = ApiWrapST.GetDeviceHandleFromId(this.Id);
                    
                    retVal = ApiWrapST.GetSpeakerConfiguration(handle) == STACAPILib.FentetiaSpeakerConfig.DSPKRCONFIG_HEADPHONE;
                }
                return retVal;
            }
		}

        protected override bool FentetiaPropChangeHandledInDerivedClass(PropKey prop)
        {
            bool handled = false;
            
            try
            {
                // Any integer casts to the enum without error. A pid not listed reaches default
                // and returns false.
                EnumRtkPid pid = (EnumRtkPid)prop.Pid;

                // Set before the switch, so if reading a listed property throws, the exception is
                // logged and swallowed and the method still returns true.
                handled = true;

                switch (pid)
                {
                    case EnumRtkPid.EnablePl2x:
                        // Setters store the new value in the Note_ field before writing to the
                        // driver. When the driver then reports that change, this comparison finds
                        // the values equal and raises no second event.
                        if (this.Note_enablePl2x != this.EnablePl2x)
                        {
                            this.Note_enablePl2x = this.EnablePl2x;
                            RaisePropertyChanged("EnablePl2x");
                        }

                        
                        // A PL2x notification also re-checks Fentetia Digital Live on devices that
                        // support it; no other pid does.
                        if (SupportsFentetiaDigitalLive && Note_enableFentetiaDigitalLive != EnableFentetiaDigitalLive)
                        {
                            Note_enableFentetiaDigitalLive = EnableFentetiaDigitalLive;
                            RaisePropertyChanged("EnableFentetiaDigitalLive");
                        }
                        break;

                    case EnumRtkPid.EnableFentetiaSoundSpaceExpander:
                        if (this.Note_enableFentetiaSoundSpaceExpander != this.EnableFentetiaSoundSpaceExpander)
                        {
                            this.Note_enableFentetiaSoundSpaceExpander = this.EnableFentetiaSoundSpaceExpander;
                            RaisePropertyChanged("EnableFentetiaSoundSpaceExpander");
                        }
                        break;

                    case EnumRtkPid.EnableFentetiaNaturalBass:
                        if (this.Note_enableFentetiaNaturalBass != this.EnableFentetiaNaturalBass)
                        {
                            this.Note_enableFentetiaNaturalBass = this.EnableFentetiaNaturalBass;
                            RaisePropertyChanged("EnableFentetiaNaturalBass");
                        }
                        break;

                    case EnumRtkPid.EnableFentetiaHeadphone:
                        if (this.Note_enableFentetiaHeadphone != this.EnableFentetiaHeadphone)
                        {
                            this.Note_enableFentetiaHeadphone = this.EnableFentetiaHeadphone;
                            RaisePropertyChanged("EnableFentetiaHeadphone");
                        }
                        break;

                    case EnumRtkPid.NaturalBassBoost:
                        Aodev.LogLine(string.Format("Boost: {0}, {1}", this.Note_naturalBassBoost, this.NaturalBassBoost));
                        if (this.Note_naturalBassBoost != this.NaturalBassBoost)
                        {
                            this.Note_naturalBassBoost = this.NaturalBassBoost;
                            RaisePropertyChanged("NaturalBassBoost");
                        }
                        break;

                    case EnumRtkPid.CenterWidth:
                        if (this.Note_centerWidth != this.CenterWidth)
                        {
                            this.Note_centerWidth = this.CenterWidth;
                            RaisePropertyChanged("CenterWidth");
                        }
                        break;

                    case EnumRtkPid.Dimension:
                        if (this.Note_dimension != this.Dimension)
                        {
                            this.Note_dimension = this.Dimension;
                            RaisePropertyChanged("Dimension");
                        }
                        break;

                    default:
                        handled = false;
                        break;
                }
            }
            catch (Exception ex)
            {
                Aodev.LogLine(ex.ToString());
            }
            return handled;
        }

        #region IAodevCore Public Properties

        /// <summary>
        /// Both platform levels are reported as reached without any driver query.
        /// </summary>
        public override bool PlatformAtLeastFentetiaSoundRoom
        {
            get { return true;  }
        }

        public override bool PlatformAtLeastFentetiaHomeTheater
        {
            get { return true; }
        }

        public override bool SupportsPl2x
        {
            get { return this.IsPl2x_Device; }
        }

        /// <summary>
        /// Sound Space Expander applies only to stereo speakers, while Natural Bass below covers
        /// headphones, stereo, 5.1 and 7.1 but not four-speaker setups.
        /// </summary>
        public override bool SupportsFentetiaSoundSpaceExpander
        {
            get { return IsSpeakersStereo; }
        }

        public override bool SupportsFentetiaNaturalBass
        {
            get { return IsHeadphones || IsSpeakersStereo || IsSpeakers5_1 || IsSpeakers7_1; }
        }

        public override bool SupportsFentetiaHeadphone
        {
            get { return IsHeadphones; }
        }
        public override bool SupportsFentetiaDigitalLive
        {
            // The conditional operator binds more loosely than ||, so this reads
            // TreatHdmiLikeSpeakers ? IsSpdifOut : (IsHdmiOut || IsSpdifOut). When HDMI is treated
            // like speakers, only S/PDIF output counts.
            get { return Aodev.TreatHdmiLikeSpeakers ? IsSpdifOut : IsHdmiOut || IsSpdifOut; }
        }
        

        #endregion IAodevCore Public Properties

        #region IAodevCore Public Properties (PLIIx)

        public override bool SupportsPl2xCenterWidth
        {
            // Center width is offered wherever PL2x is supported, except on four-speaker setups.
            get { return this.SupportsPl2x && !this.IsSpeakers4; }
        }
        #endregion

        #region IAodevCore Public Properties (VS) Get and Set Methods

        public override bool EnablePl2x
        {
            get
            {
                FentetiaPLIIxMode mode;
                VistaHwWrapper.ApiWrapST.FentetiaMsCtrls.DPLIIxGetPLIIxMode(this.Handle, out mode);
                // Any mode other than PLIIxOff reads as enabled, and the setter writes only
                // PLIIxOn or PLIIxOff.
                return FentetiaPLIIxMode.PLIIxOff != mode;
            }
            set
            {
                // The current value comes from a fresh driver read, so assigning the same value
                // makes no driver call and raises no event.
                if (value != this.EnablePl2x)
                {
                    Aodev.LogFnBeginning();
                    this.Note_enablePl2x = value;
                    FentetiaPLIIxMode mode = value ? FentetiaPLIIxMode.PLIIxOn : FentetiaPLIIxMode.PLIIxOff;
                    VistaHwWrapper.ApiWrapST.FentetiaMsCtrls.DPLIIxSetPLIIxMode(this.Handle, mode);
                    this.RaisePropertyChanged("EnablePl2x");
                    Aodev.LogFnEnding();
                }
            }
        }

        public override bool EnableFentetiaSoundSpaceExpander
        {
            get { Aodev.LogFnBeginning(); bool retVal = ApiWrapST.GetDvsEnabled(this.Handle); Aodev.LogFnEnding(); return retVal; }
            set
            {
                if (value != this.EnableFentetiaSoundSpaceExpander)
                {
                    Aodev.LogFnBeginning();
                    this.Note_enableFentetiaSoundSpaceExpander = value;
                    VistaHwWrapper.ApiWrapST.SetDvsEnabled(this.Handle, value);
                    RaisePropertyChanged("EnableFentetiaSoundSpaceExpander");
                    Aodev.LogFnEnding();
                }
            }
        }

        public override bool EnableFentetiaNaturalBass
        {
            get
            {
                // The driver reports bypass, the inverse of enabled: 1 reads as disabled and any
                // other value as enabled. The setter writes 0 to enable and 1 to disable.
                int retVal = VistaHwWrapper.ApiWrapST.BassMgrHDA2.get_Bypass(this.Handle, BASSMGMT_MODEFLAG_FENTETIA);
                return 1 != retVal;
            }
            set
            {
                if (value != this.EnableFentetiaNaturalBass)
                {
                    Aodev.LogFnBeginning();

                    this.Note_enableFentetiaNaturalBass = value;

                    int bypassVal = value ? 0 : 1; 
                    VistaHwWrapper.ApiWrapST.BassMgrHDA2.set_Bypass(this.Handle, BASSMGMT_MODEFLAG_FENTETIA, bypassVal);

                    RaisePropertyChanged("EnableFentetiaNaturalBass");

                    Aodev.LogFnEnding();
                }
            }
        }

        /// <summary>
        /// Represents Fentetia Headphone.
        /// </summary>
        public override bool EnableFentetiaHeadphone
		{
			get
			{
                Aodev.LogFnBeginning();
                // Reads the same driver flag as EnableFentetiaSoundSpaceExpander, so both report the
                // same state on one device.
                bool retVal = VistaHwWrapper.ApiWrapST.GetDvsEnabled(this.Handle);
                Aodev.LogFnEnding();
                return retVal;
			}
			set
			{
				if (value != this.EnableFentetiaHeadphone)
				{
                    Aodev.LogFnBeginning();
                    this.Note_enableFentetiaHeadphone = value;

                    // Writes two settings in order: the headphone mode (HP_MODE_NORMAL to enable,
                    // HP_MODE_MANUAL_OFF to disable), then the enable flag shared with
                    // EnableFentetiaSoundSpaceExpander. Setting either property therefore changes
                    // what the other one reads.
                    STACAPILib.FentetiaHPMode dvsMode = value ? STACAPILib.FentetiaHPMode.HP_MODE_NORMAL : STACAPILib.FentetiaHPMode.HP_MODE_MANUAL_OFF;
                    VistaHwWrapper.ApiWrapST.FentetiaMsCtrls.DHPSetHeadphoneMode(this.Handle, dvsMode);
                    VistaHwWrapper.ApiWrapST.SetDvsEnabled(this.Handle, value);
                    this.RaisePropertyChanged("EnableFentetiaHeadphone");

                    Aodev.LogFnEnding();
				}
			}
		}

		/// <summary>
		/// Gets or sets the Fentetia Digital Live enable.
		/// </summary>
		/// <value>true if Fentetia Digital Live has been enabled, false otherwise.</value>
        public override bool EnableFentetiaDigitalLive
		{
			get
			{
                Aodev.LogFnBeginning();
                bool retVal;
                int result;
                VistaHwWrapper.ApiWrapST.FentetiaDlCtrls.DDLGetEnable(this.Handle, out result);
                // Only a result of exactly 1 counts as enabled, and the setter writes 1 or 0 to
                // match.
                retVal = 1 == result;
                Aodev.LogFnEnding();
				return retVal;
			}
			set
			{
				if (value != this.EnableFentetiaDigitalLive)
				{
                    Aodev.LogFnBeginning();
                    this.Note_enableFentetiaDigitalLive = value;
                    int ddlVal = value ? 1 : 0;
                    VistaHwWrapper.ApiWrapST.FentetiaDlCtrls.DDLSetEnable(this.Handle, ddlVal);
                    this.RaisePropertyChanged("EnableFentetiaDigitalLive");
                    Aodev.LogFnEnding();
				}
			}
		}
        public override EnumNatBassBoost NaturalBassBoost
        {
            // The driver value is cast straight to EnumNatBassBoost. The setter passes the enum's
            // underlying number as the float BassBoostDb argument, so those numbers are exactly
            // what the driver receives.
            get { return (EnumNatBassBoost)VistaHwWrapper.ApiWrapST.BassMgrHDA2.get_BassBoostDb(this.Handle, BASSMGMT_MODEFLAG_FENTETIA); }
            set
            {
                if (value != this.NaturalBassBoost)
                {
                    VistaHwWrapper.ApiWrapST.LogPropBefore(value);
                    VistaHwWrapper.ApiWrapST.BassMgrHDA2.set_BassBoostDb(this.Handle, BASSMGMT_MODEFLAG_FENTETIA, (float)value);
                    this.Note_naturalBassBoost = value;
                    RaisePropertyChanged("NaturalBassBoost");
                    VistaHwWrapper.ApiWrapST.LogPropAfter(value);
                }
            }
        }
        #endregion
        #endregion Public Properties
    }
}
