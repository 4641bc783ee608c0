/*
 * Lets the device layer read and change a driver's per-endpoint property block through the
 * RtkApoApiLib interfaces. CnxtDriverSingleton keeps one cached CnxtFentetiaProps per device id.
 * It refreshes that entry from the driver before reads and pushes it back after writes, picking
 * the old or new driver call by a version checked once. AodevCnxt hands out the IDSpruseApiCnxt
 * and IDDLiveApiCnxt wrappers, which both work on that cache. When the driver posts its property
 * key, AodevCnxt compares current values with a static snapshot and raises an event for each
 * difference on every AodevCnxt in Aodev.AllDevices.
 */
namespace VistaHwWrapper
{
	using System;
	using System.Collections.Generic;
    using CoreAudDefs;
    using CnxtSprc;

    /// <summary>
    /// Process-wide static state shared by every AodevCnxt and every wrapper, keyed by device id
    /// string.
    /// </summary>
    internal class CnxtDriverSingleton
    {
        // Each device has Fentetia settings.
        public static Dictionary<string, CnxtFentetiaProps> Props {
            get { return props; }
        }

        /// <summary>
        /// The driver is queried on the first read only; later reads return the cached flag.
        /// </summary>
        public static bool OldDriverVersion {
            get
            {
                if (!driverVersionInitialized)
                {
                    oldDriverVersion = (_api.GetDriverVersion() == EnumCnxtDriverVersion.VERSION_OLD);
                    driverVersionInitialized = true;
                }
                return oldDriverVersion;
            }
        }

        /// <summary>
        /// Fills the cached entry for id from the driver, creating the entry first if needed. The
        /// old-driver call takes no id and fills the shared object.
        /// </summary>
        public static void GetProps(string id) {
            // Locking on the dictionary keeps a read and a write for any id from interleaving with
            // each other or with entry creation.
            lock (props) {
                CnxtFentetiaProps p = EnsurePropsForId(id);

                if (OldDriverVersion)
                    _api.GetFentetiaProps(p);
                else
                    _api.GetFentetiaProps2(id, p);
            }
        }

        /// <summary>
        /// Callers set fields on Props[id] first and then call this, so the whole block, including
        /// fields not just changed, is sent as currently cached.
        /// </summary>
        public static void SetProps(string id) {
            lock (props) {
                CnxtFentetiaProps p = EnsurePropsForId(id);

                if (OldDriverVersion)
                    _api.SetFentetiaProps(p);
                else
                    _api.SetFentetiaProps2(id, p);
            }

            // Runs after the lock is released.
            Aodev.PlaySilence();	// forces NOTE_PROPS
        }

        /// <summary>
        /// Called only while the lock on props is held. Props and props are the same dictionary.
        /// </summary>
        private static CnxtFentetiaProps EnsurePropsForId(string id) {
            if (!Props.ContainsKey(id)) {
                if (OldDriverVersion) {
                    // Old driver API takes a single CnxtFentetiaProps object rather than array.
                    props[id] = propsSingle;
                } else {
                    props[id] = new CnxtFentetiaProps();
                }
            }
            return props[id];
        }

        /// <summary>
        /// Unlike OldDriverVersion, this asks the driver on every call.
        /// </summary>
        public static EnumCnxtDriverVersion GetDriverVersion() {
            return _api.GetDriverVersion();
        }

        /// <summary>
        /// A single API object serves all calls from all devices.
        /// </summary>
        private static CnxtSpruceApi _api = new CnxtSpruceApi();
        private static CnxtFentetiaProps propsSingle = new CnxtFentetiaProps();
        private static Dictionary<string, CnxtFentetiaProps> props = new Dictionary<string, CnxtFentetiaProps>();
        private static bool driverVersionInitialized = false;
        private static bool oldDriverVersion;
    }

    /// <summary>
    /// Device whose settings come from the shared cached props rather than from the base class's
    /// own API objects.
    /// </summary>
    class AodevCnxt : AodevRtk
    {
        #region methods
        /// <summary>
        /// Together with CnxtPropId, this is the only property key that
        /// FentetiaPropChangeHandledInDerivedClass acts on; any other key returns false.
        /// </summary>
        Guid guidCnxtPropertyKey = new Guid("D4EF3098-C967-4a4e-B219-ACB6DA1DC373");
        uint CnxtPropId = 4;

        public AodevCnxt(string id)
            : base(id) {
        }

        #endregion methods

        /// <summary>
        /// Props are refreshed first so uFentetiaPlatform is current. With the old driver the
        /// platform field is not consulted and the answer rests on a substring of FriendlyName.
        /// </summary>
        protected override bool SpruceEndpoint {
            get {
                GetProps();
                bool bIsSpruceEndpoind = false;
                if (CnxtDriverSingleton.OldDriverVersion) {
                    bIsSpruceEndpoind = FriendlyName.Contains("Conexant");
                } else {
                    // With the new driver, only the two named platform values count; any other
                    // value gives false.
                    bIsSpruceEndpoind = 
                        CnxtDriverSingleton.Props[id].uFentetiaPlatform == EnumFentetiaPlus_FentetiaPlatform.HP_DEVICE
                     || CnxtDriverSingleton.Props[id].uFentetiaPlatform == EnumFentetiaPlus_FentetiaPlatform.DESKTOP_OR_LAPTOP_DEVICE;
                }
                return bIsSpruceEndpoind;
            }
        }

        /// <summary>
        /// Reads bIsHPMode after a fresh driver read, so each get costs a driver call.
        /// </summary>
        protected override bool HpMode {
            get {
                GetProps();
                return CnxtDriverSingleton.Props[id].bIsHPMode;
            }
        }

        /// <summary>
        /// Created on first use and bound to this endpoint's Id; later calls return the same
        /// wrapper.
        /// </summary>
        protected override RtkApoApiLib.IDSpruseApi SpruceApi {
            get {
                if (spruceApi == null) {
                    spruceApi = new IDSpruseApiCnxt();
                    spruceApi.Initialize(this.Id);
                }

                return spruceApi;
            }
        }

        /// <summary>
        /// Same lazy pattern as SpruceApi, for the digital live wrapper.
        /// </summary>
        protected override RtkApoApiLib.IDDLiveApi DdLive {
            get {
                if (ddLive == null) {
                    ddLive = new IDDLiveApiCnxt();
                    ddLive.Initialize(this.Id);
                }

                return ddLive;
            }
        }

        /// <summary>
        /// Both helpers just forward this device's id to the singleton.
        /// </summary>
        private void GetProps() {
            CnxtDriverSingleton.GetProps(id);
        }
        private void SetProps() {
            CnxtDriverSingleton.SetProps(id);
        }

        private static bool hwSimForceStereoToBeHeadphones = false;      //!< Test Helper.
        public static bool HwSimForceStereoToBeHeadphones { get { return hwSimForceStereoToBeHeadphones; } set { hwSimForceStereoToBeHeadphones = value; } }

        /// <summary>
        /// For each setting, compares the snapshot with the current value; on a difference it
        /// copies the current value into the snapshot, raises the event and marks the result true.
        /// Example: snapshot bNaturalBass false, current true: snapshot becomes true,
        /// "EnableFentetiaNaturalBass" is raised, true is returned. A repeat notification with no
        /// new change returns false.
        /// </summary>
        protected override bool FentetiaPropChangeHandledInDerivedClass(PropKey prop) {
            bool retVal = false;
            if (prop.Fmtid == guidCnxtPropertyKey && prop.Pid == CnxtPropId) {
                Aodev.LogLine("FentetiaPropChangeHandledInDerivedClass: matches Cnxt++++++");
                try {
                    if (Note_enablePl2x != this.EnablePl2x) {
                        Note_enablePl2x = this.EnablePl2x;
                        RaisePropertyChanged("EnablePl2x");
                        retVal = true;
                    }
                    // Here the digital live flag is compared only when the device supports it.
                    if (SupportsFentetiaDigitalLive && Note_enableFentetiaDigitalLive != this.EnableFentetiaDigitalLive) {
                        Note_enableFentetiaDigitalLive = this.EnableFentetiaDigitalLive;
                        RaisePropertyChanged("EnableFentetiaDigitalLive");
                        retVal = true;
                    }
                    if (Note_enableFentetiaSoundSpaceExpander != this.EnableFentetiaSoundSpaceExpander) {
                        Note_enableFentetiaSoundSpaceExpander = this.EnableFentetiaSoundSpaceExpander;
                        RaisePropertyChanged("EnableFentetiaSoundSpaceExpander");
                        retVal = true;
                    }
                    if (Note_enableFentetiaNaturalBass != this.EnableFentetiaNaturalBass) {
                        Note_enableFentetiaNaturalBass = this.EnableFentetiaNaturalBass;
                        RaisePropertyChanged("EnableFentetiaNaturalBass");
                        retVal = true;
                    }
                    if (Note_enableFentetiaHeadphone != this.EnableFentetiaHeadphone) {
                        Note_enableFentetiaHeadphone = this.EnableFentetiaHeadphone;
                        RaisePropertyChanged("EnableFentetiaHeadphone");
                        retVal = true;
                    }
                    if (Note_enableFentetiaDigitalLive != this.EnableFentetiaDigitalLive) {
                        Note_enableFentetiaDigitalLive = this.EnableFentetiaDigitalLive;
                        RaisePropertyChanged("EnableFentetiaDigitalLive");
                        retVal = true;
                    }

                    Aodev.LogLine(String.Format("Boost: {0}, {1}", Note_naturalBassBoost, this.NaturalBassBoost));
                    if (Note_naturalBassBoost != this.NaturalBassBoost) {
                        Note_naturalBassBoost = this.NaturalBassBoost;
                        RaisePropertyChanged("NaturalBassBoost");
                        retVal = true;
                    }
                    if (Note_centerWidth != this.CenterWidth) {
                        Note_centerWidth = this.CenterWidth;
                        RaisePropertyChanged("CenterWidth");
                        retVal = true;
                    }
                    if (Note_dimension != this.Dimension) {
                        Note_dimension = this.Dimension;
                        RaisePropertyChanged("Dimension");
                        retVal = true;
                    }
                }
                catch (System.Exception e) {
                    Aodev.LogLine(e.ToString());
                }
            }
            return retVal;
        }

        #region props snapshot

        /// <summary>
        /// One static snapshot for all AodevCnxt instances, so a change noticed through one device
        /// moves the baseline for every device. It starts at the default field values of a new
        /// CnxtFentetiaProps.
        /// </summary>
        static CnxtFentetiaProps propsNoted = new CnxtFentetiaProps();

        /// <summary>
        /// The snapshot properties convert between the base class enums and the driver enums by
        /// numeric value, so both enum types must keep matching numbers.
        /// </summary>
        protected override EnumNatBassBoost Note_naturalBassBoost {
            get {
                return (EnumNatBassBoost)propsNoted.ulNBBoost;
            }
            set {
                propsNoted.ulNBBoost = (EnumFentetiaPlus_Boost)value;
            }
        }
        protected override EnumFentetiaPLIIxDimension Note_dimension {
            get {
                return (EnumFentetiaPLIIxDimension)propsNoted.ulProLogicIIDimControl;
            }
            set {
                propsNoted.ulProLogicIIDimControl = (EnumFentetiaPlus_Dimension_Control)value;
            }
        }
        protected override EnumFentetiaPLIIxCenterWidth Note_centerWidth {
            get {
                return (EnumFentetiaPLIIxCenterWidth)propsNoted.ulProLogicIICenterWidth;
            }
            set {
                propsNoted.ulProLogicIICenterWidth = (EnumFentetiaPlus_Prologic_Center_Width)value;
            }
        }
        protected override bool Note_enableFentetiaDigitalLive {
            get {
                return propsNoted.bDigitalLiveOn;
            }
            set {
                propsNoted.bDigitalLiveOn = value;
            }
        }
        protected override bool Note_enableFentetiaHeadphone {
            get {
                return propsNoted.bHPOn;
            }
            set {
                propsNoted.bHPOn = value;
            }
        }
        protected override bool Note_enableFentetiaNaturalBass {
            get {
                return propsNoted.bNaturalBass;
            }
            set {
                propsNoted.bNaturalBass = value;
            }
        }
        protected override bool Note_enableFentetiaSoundSpaceExpander {
            get {
                return propsNoted.bSoundSpace;
            }
            set {
                propsNoted.bSoundSpace = value;
            }
        }
        protected override bool Note_enablePl2x {
            get {
                return propsNoted.bProLogicIIOn;
            }
            set {
                propsNoted.bProLogicIIOn = value;
            }
        }
        #endregion props

        /// <summary>
        /// Broadcasts each change to every AodevCnxt in Aodev.AllDevices through
        /// RaisePropertyChangedSingle. Cores of other types are skipped.
        /// </summary>
        protected override void RaisePropertyChanged(string propertyName) {
            foreach (IAodevCore core in Aodev.AllDevices) {
                AodevCnxt dev = core as AodevCnxt;
                if (dev != null) {
                    dev.RaisePropertyChangedSingle(propertyName);
                }
            }
        }
    }

    /// <summary>
    /// Getters refresh the cached entry from the driver and then read one field. Setters write one
    /// field into the cached entry and then push the whole entry.
    /// </summary>
    class IDSpruseApiCnxt : RtkApoApiLib.IDSpruseApi
    {
        private string id;

        private void GetProps() {
            CnxtDriverSingleton.GetProps(id);
        }
        private void SetProps() {
            CnxtDriverSingleton.SetProps(id);
        }

        #region IDSpruseApi Members

        /// <summary>
        /// Must run before any other member, since every member uses id as the cache key.
        /// </summary>
        public void Initialize(string  pwszDeviceId) {
            id = pwszDeviceId;
        }

        /// <summary>
        /// The old driver yields 2 without reading props. With the new driver, HP_DEVICE yields 3,
        /// DESKTOP_OR_LAPTOP_DEVICE yields 2, and any other platform yields 0.
        /// </summary>
        public uint GetPceeSku() {
            uint uResult = 0;
            if (CnxtDriverSingleton.OldDriverVersion) {
                uResult = 2;
            } else {
                GetProps();
                switch(CnxtDriverSingleton.Props[id].uFentetiaPlatform) {
                    case CnxtSprc.EnumFentetiaPlus_FentetiaPlatform.HP_DEVICE: uResult = 3; break;
                    case CnxtSprc.EnumFentetiaPlus_FentetiaPlatform.DESKTOP_OR_LAPTOP_DEVICE: uResult = 2; break;
                    default: break;
                }
            }
            return uResult;
        }



        /// <summary>
        /// Setters need Props[id] to exist already, made by an earlier GetProps or SetProps for
        /// this id; otherwise the dictionary indexer throws KeyNotFoundException. Any nonzero int
        /// counts as enabled, and getters return only 1 or 0.
        /// </summary>
        public void EnableSoundSpaceExpander(/* [in] */ int bEnabled) {
            CnxtDriverSingleton.Props[id].bSoundSpace = bEnabled != 0;
            SetProps();
        }
        public int GetSoundSpaceExpander() {
            GetProps();
            return CnxtDriverSingleton.Props[id].bSoundSpace ? 1 : 0;
        }
        public void EnableNatureBass(/* [in] */ int bEnabled) {
            CnxtDriverSingleton.Props[id].bNaturalBass = bEnabled != 0;
            SetProps();
        }
        public int GetNatureBass() {
            GetProps();
            return CnxtDriverSingleton.Props[id].bNaturalBass ? 1 : 0;
        }
        public void EnableFentetiaHeadphone(/* [in] */ int bEnabled) {
            CnxtDriverSingleton.Props[id].bHPOn = bEnabled != 0;
            SetProps();
        }
        public int GetFentetiaHeadphone() {
            GetProps();
            return CnxtDriverSingleton.Props[id].bHPOn ? 1 : 0;
        }
        public void EnablePrologicIIx(/* [in] */ int bEnabled) {
            CnxtDriverSingleton.Props[id].bProLogicIIOn = bEnabled != 0;
            SetProps();
        }
        public int GetPrologicIIx() {
            GetProps();
            return CnxtDriverSingleton.Props[id].bProLogicIIOn ? 1 : 0;
        }
        /// <summary>
        /// The uint is cast to the driver enum unchecked, so a value outside the named members is
        /// stored and sent as is.
        /// </summary>
        public void SetCenterWidth(/* [in] */ UInt32   dwCenterWidth) {
            CnxtDriverSingleton.Props[id].ulProLogicIICenterWidth = (EnumFentetiaPlus_Prologic_Center_Width)dwCenterWidth;
            SetProps();
        }
        public UInt32 GetCenterWidth() {
            GetProps();
            return (uint)CnxtDriverSingleton.Props[id].ulProLogicIICenterWidth;
        }
        public void SetDimension(/* [in] */ UInt32   dwDimension) {
            CnxtDriverSingleton.Props[id].ulProLogicIIDimControl = (EnumFentetiaPlus_Dimension_Control)dwDimension;
            SetProps();
        }
        public uint GetDimension() {
            GetProps();
            return (uint)CnxtDriverSingleton.Props[id].ulProLogicIIDimControl;
        }
        public void SetNatureBassBoost(/* [in] */ UInt32 nBoost) {
            CnxtDriverSingleton.Props[id].ulNBBoost = (EnumFentetiaPlus_Boost)nBoost;
            SetProps();
        }
        public uint GetNatureBassBoost() {
            GetProps();
            return (uint)CnxtDriverSingleton.Props[id].ulNBBoost;
        }
        /// <summary>
        /// The change-query members all throw NotSupportedException. Change detection goes through
        /// AodevCnxt's snapshot comparison instead.
        /// </summary>
        public void IsEnableSoundSpaceExpanderChanged(/* [in] */ RtkApoApiLib._tagpropertykey key, out int pbEnabled) {
            throw new System.NotSupportedException();
        }
        public void IsEnableNatureBassChanged(/* [in] */ RtkApoApiLib._tagpropertykey key, out int pbEnabled) {
            throw new System.NotSupportedException();
        }
        public void IsEnableFentetiaHeadphoneChanged(/* [in] */ RtkApoApiLib._tagpropertykey key, out int pbEnabled) {
            throw new System.NotSupportedException();
        }
        public void IsEnablePrologicIIxChanged(/* [in] */ RtkApoApiLib._tagpropertykey key, out int pbEnabled) {
            throw new System.NotSupportedException();
        }
        public void IsCenterWidthChanged(/* [in] */ RtkApoApiLib._tagpropertykey key, out uint pdwCenterWidth) {
            throw new System.NotSupportedException();
        }
        public void IsDimensionChanged(/* [in] */ RtkApoApiLib._tagpropertykey key, out uint pdwDimension) {
            throw new System.NotSupportedException();
        }
        public void IsNatureBassBoostChanged(/* [in] */ RtkApoApiLib._tagpropertykey key, ref uint pnBoost) {
            throw new System.NotSupportedException();
        }
        #endregion
    }

    /// <summary>
    /// Same cache-then-push pattern as IDSpruseApiCnxt, for the digital live flag only.
    /// </summary>
    class IDDLiveApiCnxt : RtkApoApiLib.IDDLiveApi
    {
        #region IDDLiveApi Members
        private string id;

        public void Initialize(string  pwszDeviceId) {
            id = pwszDeviceId;
        }
        /// <summary>
        /// Needs the cached entry for id to exist, as with the IDSpruseApiCnxt setters. Any nonzero
        /// fEnable turns the flag on.
        /// </summary>
        public void EnableFentetiaDigitalLive(/* [in] */ int fEnable) {
            CnxtDriverSingleton.Props[id].bDigitalLiveOn = fEnable != 0;
            SetProps();
        }
        /// <summary>
        /// Refreshes from the driver first, then reports the flag as 1 or 0.
        /// </summary>
        public void GetFentetiaDigitalLive(out int pfEnable) {
            GetProps();
            pfEnable = CnxtDriverSingleton.Props[id].bDigitalLiveOn ? 1 : 0;
        }

        private void GetProps() {
            CnxtDriverSingleton.GetProps(id);
        }
        private void SetProps() {
            CnxtDriverSingleton.SetProps(id);
        }
        #endregion
    }
}
