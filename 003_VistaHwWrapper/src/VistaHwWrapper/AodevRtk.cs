/*
 * Adapts one audio endpoint, identified by Id, to a vendor audio-processing API. It overrides
 * base-class feature properties so that reads and writes go to two API objects, which are created
 * and initialized on first use. Each setter first reads the live value and does nothing if it
 * already matches. Otherwise it stores the new value in the matching Note_ field, writes it to the
 * hardware and raises a property change. When handed a property key,
 * FentetiaPropChangeHandledInDerivedClass re-reads the affected property and raises a change only
 * where it differs from the stored note. Capability and platform-tier properties combine the
 * endpoint classification with hardware SKU queries.
 */
using System;
using System.Threading;
using System.Windows;

using RtkApoApiLib;


namespace VistaHwWrapper
{
    public class AodevRtk : AodevCoreBase
    {
        #region members
        /// <summary>
        /// Tier codes take the implicit values 0 to 4 in declaration order. GetPceeSku results are
        /// cast to this enum, and SpruceEndpoint compares against it.
        /// </summary>
        public enum FENTETIA_PCEE_TYPE : int
        {
            FENTETIA_NOT_SUPPORTED = 0,
            FENTETIA_MASTER_STUDIO,
            FENTETIA_HOME_THEATER,
            FENTETIA_SOUND_ROOM,
            FENTETIA_SPRUSE
        };
        /// <summary>
        /// Property ids within the guidRtkPropertyKey set that the change handler maps to
        /// properties. The declaration order differs from numeric order, but only the assigned
        /// values matter. Ids not listed here fall to the default case and are reported as not
        /// handled.
        /// </summary>
        private enum EnumRtkPid 
        {
            EnablePl2x = 8,
            EnableFentetiaSoundSpaceExpander = 15,
            EnableFentetiaNaturalBass = 16,
            EnableFentetiaHeadphone = 12,
            NaturalBassBoost = 17,
            CenterWidth = 5,
            Dimension = 4
        };
        /// <summary>
        /// Null until the SpruceApi getter first runs, then reused for every later call on this
        /// endpoint.
        /// </summary>
        protected IDSpruseApi spruceApi = null;
        /// <summary>
        /// Null until the DdLive getter first runs, then reused.
        /// </summary>
        protected IDDLiveApi ddLive = null;
        /// <summary>
        /// Holds the thread that last ran the NaturalBassBoost setter.
        /// </summary>
        private Thread thrCall;
        /// <summary>
        /// Compared with prop.Fmtid so that the handler only interprets pids belonging to this
        /// property set.
        /// </summary>
        Guid guidRtkPropertyKey = new Guid("b6af177a-f166-475a-86a6-e7a85186321d");
        #endregion members

        public AodevRtk(String id) : base(id) {}

        /// <summary>
        /// Offset between hardware and enum values. A hardware dimension in 4..10 maps to enum
        /// values 0..6; for example, hardware 7 becomes enum 3. Center width has offset 0, so 0..7
        /// pass through unchanged. These are virtual so a subclass can shift the mapping.
        /// </summary>
        public virtual int MIN_DPL_DIMENSION { get { return 4; } }
        public virtual int MAX_DPL_DIMENSION { get { return 10; } }
        public virtual int MIN_DPL_CENTERWIDTH { get { return 0; } }
        public virtual int MAX_DPL_CENTERWIDTH { get { return 7; } }

        #region fentetiaApi
        /// <summary>
        /// Headphone mode is queried through ApiWrapRtk by endpoint Id, not through the SpruceApi
        /// object.
        /// </summary>
        protected override bool HpMode { get { return ApiWrapRtk.GetHeadphoneMode(Id); } }

        //Used to init and access the methods for spruce settings
        protected virtual IDSpruseApi SpruceApi 
        { 
            get 
            {
                // Initialize runs right after construction, so it happens once per cached instance
                // and before any other call on it.
                if (spruceApi == null)
                {
                    spruceApi = new DSpruseApiClass();
                    spruceApi.Initialize(Id);
                }
                return spruceApi;
            } 
        }

        //Used to init and access the methods for DD live settings
        protected virtual IDDLiveApi DdLive
        {
            get
            {
                // Same lazy pattern as SpruceApi: create once, initialize with the endpoint Id,
                // then cache.
                if (ddLive == null)
                {
                    ddLive = new DDLiveApiClass();
                    ddLive.Initialize(Id);
                }
                return ddLive;
            }
        }
        #endregion fentetiaApi

        #region fentetiaProperty
        public override CoreAudDefs.EnumFentetiaPLIIxDimension Dimension
        {
            get 
            {
                Aodev.LogFnBeginning();
                UInt32 rtkValue = SpruceApi.GetDimension();
                // UInt32 minus int is evaluated as long, so the subtraction cannot wrap before the
                // cast. For example, hardware 6 minus 4 gives enum value 2.
                CoreAudDefs.EnumFentetiaPLIIxDimension tmp = (CoreAudDefs.EnumFentetiaPLIIxDimension)(rtkValue - MIN_DPL_DIMENSION);
                Aodev.LogFnEnding();
                return tmp;
            }
            set
            {
                // Comparing through the getter costs a hardware read but avoids redundant writes
                // and events. The note is stored before the write so that a later change
                // notification finds note and hardware equal and does not raise a second event.
                if (value != this.Dimension)
                {
                    Aodev.LogPropBefore(value);
                    Note_dimension = value;
                    // Reverses the getter's mapping: enum 3 plus 4 is sent as hardware value 7.
                    UInt32 rtkValue = (UInt32)((int)value + MIN_DPL_DIMENSION);
                    SpruceApi.SetDimension(rtkValue);
                    RaisePropertyChanged("Dimension");
                    Aodev.LogPropAfter(value);
                }
            }
        }

        public override CoreAudDefs.EnumFentetiaPLIIxCenterWidth CenterWidth
        {
            get
            {
                Aodev.LogFnBeginning();
                UInt32 rtkValue = SpruceApi.GetCenterWidth();
                // With MIN_DPL_CENTERWIDTH at 0, the hardware value is used as the enum value
                // directly.
                CoreAudDefs.EnumFentetiaPLIIxCenterWidth tmp = (CoreAudDefs.EnumFentetiaPLIIxCenterWidth)(rtkValue - MIN_DPL_CENTERWIDTH);
                Aodev.LogFnEnding();
                return tmp;
            }
            set
            {
                if (value != this.CenterWidth)
                {
                    Aodev.LogPropBefore(value);
                    Note_centerWidth = value;
                    UInt32 rtkValue = (UInt32)((int)value + MIN_DPL_CENTERWIDTH);
                    SpruceApi.SetCenterWidth(rtkValue);
                    RaisePropertyChanged("CenterWidth");
                    Aodev.LogPropAfter(value);
                }
            }
        }
        #endregion fentetiaProperty

        #region fentetiaMethod
        /// <summary>
        /// Only speaker form factors are classified; any other form factor returns UNKNOWN. Channel
        /// count chooses the mode: 7 or 8 gives 7.1.4, 5 or 6 gives 5.1.2, and 4 gives Quad. Every
        /// other count, such as 2, falls to default, which picks the headphone mode when HpMode is
        /// set and Stereo otherwise.
        /// </summary>
        public override CoreAudDefs.EnumAodevSpeakerMode DetermineSpeakerMode(CoreAudDefs.EnumEndpointFormFactor ff, CoreAudDefs.WAVEFORMATEXTENSIBLE_STRUCT waveFormat)
        {
            CoreAudDefs.EnumAodevSpeakerMode speakerMode = CoreAudDefs.EnumAodevSpeakerMode.UNKNOWN;
            if (CoreAudDefs.EnumEndpointFormFactor.EndpointFormFactor_Speakers == ff)
            {
                switch (waveFormat.Format.nChannels)
                {
                    case 7: case 8:
                        speakerMode = CoreAudDefs.EnumAodevSpeakerMode.Atmos_7_1_4; break;
                    case 5: case 6:
                        speakerMode = CoreAudDefs.EnumAodevSpeakerMode.Atmos_5_1_2; break;
                    case 4:
                        speakerMode = CoreAudDefs.EnumAodevSpeakerMode.Quad; break;
                    default:
                        if (this.HpMode)
                        {
                            speakerMode = CoreAudDefs.EnumAodevSpeakerMode.Atmos_Headphone;
                        }
                        else
                        {
                            speakerMode = CoreAudDefs.EnumAodevSpeakerMode.Stereo;
                        }
                        break;
                }
            }
            return speakerMode;
        }
        /// <summary>
        /// A device typed as headphones always counts. A 2-channel speaker endpoint also counts
        /// when HpMode reports headphone mode, so the same jack can switch classification.
        /// </summary>
        public override bool IsHeadphones
        {
            get
            {
                bool tmp = (CoreAudDefs.EnumAodevType.Headphones == this.DeviceType);
                if ((!tmp) && (CoreAudDefs.EnumEndpointFormFactor.EndpointFormFactor_Speakers == this.FormFactor) && (2 == this.Format.Format.nChannels))
                {
                    tmp = this.HpMode;
                }
                return tmp;
            }
        }
        public override bool SupportsPl2x { get { return IsPl2x_Device; } }
        public override bool SupportsFentetiaSoundSpaceExpander { get { return IsSpeakersStereo; } }
        /// <summary>
        /// Natural bass is offered on headphones and on stereo, 5.1 and 7.1 speaker layouts, but
        /// not on 4-speaker layouts.
        /// </summary>
        public override bool SupportsFentetiaNaturalBass { get { return (this.IsHeadphones || this.IsSpeakersStereo || this.IsSpeakers5_1 || this.IsSpeakers7_1); } }
        public override bool SupportsFentetiaHeadphone { get { return this.IsHeadphones; } }

        public override bool SupportsFentetiaDigitalLive
        {
            get
            {
                bool supports = false;
                // With the HDMI-as-speakers option on, HDMI outputs are excluded and only S/PDIF
                // outputs qualify.
                if (Aodev.TreatHdmiLikeSpeakers)
                {
                    supports = this.IsSpdifOut;
                }
                else
                {
                    supports = (this.IsHdmiOut || this.IsSpdifOut);
                }

                return supports;
            }
        }
        /// <summary>
        /// Center width needs Pro Logic IIx support and is withheld on 4-speaker layouts.
        /// </summary>
        public override bool SupportsPl2xCenterWidth { get { return this.SupportsPl2x && (!this.IsSpeakers4); } }

        public override bool EnablePl2x
        {
            get
            {
                // Any nonzero hardware value reads as enabled.
                int rtkValue = this.SpruceApi.GetPrologicIIx();
                return (0 != rtkValue);
            }

            set
            {
                if (value != this.EnablePl2x)
                {
                    Aodev.LogFnBeginning();
                    Note_enablePl2x = value;
                    // Booleans are passed to the API as 1 or 0; the same encoding is used by every
                    // enable setter below.
                    int rtkValue = value ? 1 : 0;
                    SpruceApi.EnablePrologicIIx(rtkValue);
                    RaisePropertyChanged("EnablePl2x");
                    Aodev.LogFnEnding();
                }
            }
        }
        public override bool EnableFentetiaSoundSpaceExpander
        {
            get
            {
                Aodev.LogFnBeginning();
                int rtkValue = SpruceApi.GetSoundSpaceExpander();
                Aodev.LogFnEnding();
                return (0 != rtkValue);
            }
            set
            {
                if (value != this.EnableFentetiaSoundSpaceExpander)
                {
                    Aodev.LogFnBeginning();
                    Note_enableFentetiaSoundSpaceExpander = value;
                    int rtkValue = value ? 1 : 0;
                    SpruceApi.EnableSoundSpaceExpander(rtkValue);
                    RaisePropertyChanged("EnableFentetiaSoundSpaceExpander");
                    Aodev.LogFnEnding();
                }
            }
        }
        public override bool EnableFentetiaNaturalBass
        {
            get
            {
                int rtkValue = SpruceApi.GetNatureBass();
                return (0 != rtkValue);
            }
            set
            {
                if (value != this.EnableFentetiaNaturalBass)
                {
                    Aodev.LogFnBeginning();
                    Note_enableFentetiaNaturalBass = value;
                    int rtkValue = value ? 1 : 0;
                    SpruceApi.EnableNatureBass(rtkValue);
                    RaisePropertyChanged("EnableFentetiaNaturalBass");
                    Aodev.LogFnEnding();
                }
            }
        }
        public override bool EnableFentetiaHeadphone
        {
            get
            {
                Aodev.LogFnBeginning();
                int rtkValue = SpruceApi.GetFentetiaHeadphone();
                Aodev.LogFnEnding();
                return (0 != rtkValue);
            }
            set
            {
                if (value != this.EnableFentetiaHeadphone)
                {
                    Aodev.LogFnBeginning();
                    Note_enableFentetiaHeadphone = value;
                    int rtkValue = value ? 1 : 0;
                    // The hardware is written only when the endpoint is headphones. On other
                    // endpoints the note is still updated and the change event is still raised.
                    if (this.IsHeadphones)
                    {
                        SpruceApi.EnableFentetiaHeadphone(rtkValue);
                    }
                    RaisePropertyChanged("EnableFentetiaHeadphone");
                    Aodev.LogFnEnding();
                }
            }
        }
        public override bool EnableFentetiaDigitalLive
        {
            get
            {
                // Initialized because it is passed as an out argument; any nonzero result reads as
                // enabled.
                int rtkValue = 0;
                Aodev.LogFnBeginning();
                DdLive.GetFentetiaDigitalLive(out rtkValue);
                Aodev.LogFnEnding();
                return (0 != rtkValue);
            }
            set
            {
                if (value != this.EnableFentetiaDigitalLive)
                {
                    Aodev.LogFnBeginning();
                    Note_enableFentetiaDigitalLive = value;
                    int rtkValue = value ? 1 : 0;
                    DdLive.EnableFentetiaDigitalLive(rtkValue);
                    // Enabling or disabling Digital Live also switches Pro Logic IIx to the same
                    // state. This is why the handler's EnablePl2x case also re-checks Digital
                    // Live.
                    SpruceApi.EnablePrologicIIx(rtkValue);
                    RaisePropertyChanged("EnableFentetiaDigitalLive");
                    Aodev.LogFnEnding();
                }
            }
        }
        public override CoreAudDefs.EnumNatBassBoost NaturalBassBoost
        {
            get
            {
                // The raw hardware value is cast straight to the enum with no range check or
                // offset.
                return (CoreAudDefs.EnumNatBassBoost)this.SpruceApi.GetNatureBassBoost();
            }
            set
            {
                if (value != this.NaturalBassBoost)
                {
                    Aodev.LogPropBefore(value);
                    // Records the calling thread before the write.
                    thrCall = Thread.CurrentThread;
                    this.Note_naturalBassBoost = value;
                    this.SpruceApi.SetNatureBassBoost((UInt32)value);
                    RaisePropertyChanged("NaturalBassBoost");
                    Aodev.LogPropAfter(value);
                }
            }
        }
        protected virtual bool SpruceEndpoint 
        { 
            get 
            {
			    // Filled by GetFentetiaPCEE through its out parameter.
			    UInt32 val;
                // The tier is read through ApiWrapRtk rather than SpruceApi. The endpoint
                // qualifies only when the returned value equals FENTETIA_SPRUSE (4).
                ApiWrapRtk.FentetiaApi.GetFentetiaPCEE(this.Id, out val);
                return ((UInt32)FENTETIA_PCEE_TYPE.FENTETIA_SPRUSE == val);
            } 
        }
        public override bool PlatformAtLeastFentetiaSoundRoom
        {
            get
            {
                // The raw SKU is cast to FENTETIA_PCEE_TYPE, so values 0 to 4 map to the named
                // tiers.
                FENTETIA_PCEE_TYPE sku = (FENTETIA_PCEE_TYPE)this.SpruceApi.GetPceeSku();
                // True requires all three conditions: a Spruse endpoint, the Aodev override flag,
                // and a SKU of Sound Room or higher.
                bool atLeast = (this.SpruceEndpoint && Aodev.PlatformAtLeastFentetiaSoundRoomOverride &&
                    ((FENTETIA_PCEE_TYPE.FENTETIA_SOUND_ROOM == sku) || (FENTETIA_PCEE_TYPE.FENTETIA_HOME_THEATER == sku)
                    || (FENTETIA_PCEE_TYPE.FENTETIA_MASTER_STUDIO == sku)));
                // Platform to support us has a minimum PCEE SKU of Sound Room
                if (FENTETIA_PCEE_TYPE.FENTETIA_MASTER_STUDIO == sku)
                {
                    throw(new ApplicationException("Discovered Fentetia Master Studio hardware: This software is meant for Fentetia Home Theater or Fentetia Sound Room"));
                }
                return atLeast;
            }
        }

        public override bool PlatformAtLeastFentetiaHomeTheater
        {
            get
            {
                FENTETIA_PCEE_TYPE sku = (FENTETIA_PCEE_TYPE)this.SpruceApi.GetPceeSku();
                // Same pattern as the Sound Room check, but only Home Theater and Master Studio
                // SKUs are accepted. Master Studio again ends in the exception below.
                bool atLeast = (this.SpruceEndpoint && Aodev.PlatformAtLeastFentetiaHomeTheaterOverride &&
                    ((FENTETIA_PCEE_TYPE.FENTETIA_HOME_THEATER == sku) || (FENTETIA_PCEE_TYPE.FENTETIA_MASTER_STUDIO == sku)));
                // Platform to support us has a minimum PCEE SKU of DHT
                if (FENTETIA_PCEE_TYPE.FENTETIA_MASTER_STUDIO == sku)
                {
                    throw(new ApplicationException("Discovered Fentetia Master Studio hardware: This software is meant for Fentetia Home Theater or Fentetia Sound Room"));
                }
                return atLeast;
            }
        }
        #endregion fentetiaMethod

        /// <summary>
        /// Returns true when the key belongs to the vendor property set and its pid is one of
        /// EnumRtkPid. For each known pid, it re-reads the live value through the property getter,
        /// compares it with the stored note, and only on a difference updates the note and raises
        /// PropertyChanged.
        /// </summary>
        protected override bool FentetiaPropChangeHandledInDerivedClass(CoreAudDefs.PropKey prop)
        {
            bool handled = false;
            if (this.guidRtkPropertyKey == prop.Fmtid)
            {
                try
                {
                    // Casting an int to an enum never throws, so unknown pids reach the default
                    // case instead of the catch.
                    EnumRtkPid pid = (EnumRtkPid)prop.Pid;
                    // Set before the switch so that only the default case clears it. If a hardware
                    // read throws inside a known case, the result is still true.
                    handled = true;
                    switch (pid)
                    {
                        case EnumRtkPid.EnablePl2x:
                            // When the change came from this object's own setter, the note already
                            // equals the hardware value and no duplicate event is raised.
                            if (this.Note_enablePl2x != this.EnablePl2x)
                            {
                                this.Note_enablePl2x = this.EnablePl2x;
                                RaisePropertyChanged("EnablePl2x");
                            }
                            // Checked only when Digital Live is supported, because its setter also
                            // drives Pro Logic IIx. A pid 8 change may therefore reflect a Digital
                            // Live change.
                            if ((this.SupportsFentetiaDigitalLive && (this.Note_enableFentetiaDigitalLive != this.EnableFentetiaDigitalLive)))
                            {
                                this.Note_enableFentetiaDigitalLive = this.EnableFentetiaDigitalLive;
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
                            // Logs the stored note beside the live value before comparing them.
                            Aodev.LogLine(String.Format("Boost: {0}, {1}", this.Note_naturalBassBoost, this.NaturalBassBoost));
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
                catch (Exception e)
                {
                    // Exceptions from hardware reads are logged and not rethrown, so one failing
                    // query cannot escape the notification path.
                    Aodev.LogLine(e.ToString());
                }
            }
            // False for any key outside guidRtkPropertyKey, and for unknown pids within it.
            return handled;
        }
    }
}
