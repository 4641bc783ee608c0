/*
 * Specializes the Rtk device wrapper for endpoints whose settings come from CnxtDriverSingleton.
 * It reads the driver properties for this endpoint id before answering whether the endpoint
 * qualifies and whether it is in headphone mode. The two API objects are created lazily and bound
 * to the endpoint Id. When the driver reports a change on its own property key, each setting is
 * compared with a static noted copy, the copy is updated and a change event is raised for each
 * difference. Events go to every AodevCnxt in the device list, matching the noted copy that all
 * instances share.
 */
using System;
using System.Linq;
using RtkApoApiLib;
using CnxtSprc;
using DhtWmcRes;
using CoreAudDefs;

namespace VistaHwWrapper
{
    class AodevCnxt : AodevRtk
    {
        public AodevCnxt(string id) : base(id) { }
        /// <summary>
        /// Together with CnxtPropId, picks out the driver property whose change notifications
        /// FentetiaPropChangeHandledInDerivedClass handles; any other key returns false.
        /// </summary>
        private Guid guidCnxtPropertyKey = new Guid("D4EF3098-C967-4a4e-B219-ACB6DA1DC373");
        private uint CnxtPropId = 4;

        private void GetProps()
        {
            // Refreshes CnxtDriverSingleton.Props[id] for this endpoint; the getters below call it
            // first so they read current driver values.
            CnxtDriverSingleton.GetProps(id);
        }
        private void SetProps()
        {
            CnxtDriverSingleton.SetProps(id);
        }
        protected override bool SpruceEndpoint
        {
            get 
            {
                GetProps();
                bool ret;
                // For an old driver the endpoint is judged only by its friendly name; otherwise
                // only the Mia64 and Cinema4 platforms count.
                if (CnxtDriverSingleton.OldDriverVersion)
                {
                    ret = this.FriendlyName.Contains("Conexant");
                }
                else
                {
                    // use driver-determined platform type
                    ret = ((CnxtDriverSingleton.Props[id].uFentetiaPlatform == EnumFentetiaPlus_FentetiaPlatform.EnumFentetiaPlus_FentetiaPlatform_Mia64) ||
                        (CnxtDriverSingleton.Props[id].uFentetiaPlatform == EnumFentetiaPlus_FentetiaPlatform.EnumFentetiaPlus_FentetiaPlatform_Cinema4));
                }
                return ret;
            }
        }
        protected override bool HpMode
        {
            get
            {
                GetProps();
                return CnxtDriverSingleton.Props[id].bIsHPMode;
            }
        }
        protected override IDSpruseApi SpruceApi
        {
            get
            {
                // Created and initialized with this endpoint's Id on first use only; later reads
                // return the same instance.
                if (spruceApi == null)
                {
                    spruceApi = new IDSpruseApiCnxt();
                    spruceApi.Initialize(this.Id);
                }

                return spruceApi;
            }
        }
        protected override IDDLiveApi DdLive
        {
            get
            {
                // Same lazy pattern as SpruceApi, giving one DdLive object per instance.
                if (ddLive == null)
                {
                    ddLive = new IDDLiveApiCnxt();
                    ddLive.Initialize(this.Id);
                }

                return ddLive;
            }
        }
        /// <summary>
        /// Static, so the setting is shared by every instance rather than held per endpoint.
        /// </summary>
        static private bool hwSimForceStereoToBeHeadphones = false;
        static public bool HwSimForceStereoToBeHeadphones { get { return hwSimForceStereoToBeHeadphones; } set { hwSimForceStereoToBeHeadphones = value; } }
        protected override bool FentetiaPropChangeHandledInDerivedClass(PropKey prop)
        {
            // Stays false unless some noted value differed from the current one; an exception part
            // way through still returns whatever was set before it.
            bool ret = false;
            if ((prop.Fmtid == guidCnxtPropertyKey) && (prop.Pid == CnxtPropId))
            {
                Aodev.LogLine("FentetiaPropChangeHandledInDerivedClass: matches Cnxt++++++");
                try
                {
                    // Each block follows one pattern: the noted copy is updated before the event
                    // is raised, so the next notification compares against the new value and a
                    // repeat with no change raises nothing.
                    if (Note_enablePl2x != EnablePl2x)
                    {
                        Note_enablePl2x = EnablePl2x;
                        RaisePropertyChanged("EnablePl2x");
                        ret = true;
                    }
                    // When digital live is supported, this updates the noted value first, so the
                    // later check sees no difference.
                    if (SupportsFentetiaDigitalLive && (Note_enableFentetiaDigitalLive != EnableFentetiaDigitalLive))
                    {
                        Note_enableFentetiaDigitalLive = EnableFentetiaDigitalLive;
                        RaisePropertyChanged("EnableFentetiaDigitalLive");
                        ret = true;
                    }
                    if (Note_enableFentetiaSoundSpaceExpander != EnableFentetiaSoundSpaceExpander)
                    {
                        Note_enableFentetiaSoundSpaceExpander = EnableFentetiaSoundSpaceExpander;
                        RaisePropertyChanged("EnableFentetiaSoundSpaceExpander");
                        ret = true;
                    }
                    if (Note_enableFentetiaNaturalBass != EnableFentetiaNaturalBass)
                    {
                        Note_enableFentetiaNaturalBass = EnableFentetiaNaturalBass;
                        RaisePropertyChanged("EnableFentetiaNaturalBass");
                        ret = true;
                    }
                    if (Note_enableFentetiaHeadphone != EnableFentetiaHeadphone)
                    {
                        Note_enableFentetiaHeadphone = EnableFentetiaHeadphone;
                        RaisePropertyChanged("EnableFentetiaHeadphone");
                        ret = true;
                    }
                    // Reached with a difference only when digital live is unsupported, because the
                    // earlier check has already noted the value otherwise.
                    if (Note_enableFentetiaDigitalLive != EnableFentetiaDigitalLive)
                    {
                        Note_enableFentetiaDigitalLive = EnableFentetiaDigitalLive;
                        RaisePropertyChanged("EnableFentetiaDigitalLive");
                        ret = true;
                    }
                    // Logs the noted and current boost values before comparing them.
                    Aodev.LogLine(String.Format("Boost: {0}, {1}", Note_naturalBassBoost, NaturalBassBoost));
                    if (Note_naturalBassBoost != NaturalBassBoost)
                    {
                        Note_naturalBassBoost = NaturalBassBoost;
                        RaisePropertyChanged("NaturalBassBoost");
                        ret = true;
                    }
                    if (Note_centerWidth != CenterWidth)
                    {
                        Note_centerWidth = CenterWidth;
                        RaisePropertyChanged("CenterWidth");
                        ret = true;
                    }
                    if (Note_dimension != Dimension)
                    {
                        Note_dimension = Dimension;
                        RaisePropertyChanged("Dimension");
                        ret = true;
                    }
                }
                catch (Exception e)
                {
                    // The exception is logged and not rethrown, so a failing read skips the
                    // remaining comparisons for this notification without reaching the caller.
                    Aodev.LogLine(e.ToString());
                }
            }
            return ret;
        }
        /// <summary>
        /// Static, so all AodevCnxt instances share one noted copy; a change noted through one
        /// endpoint counts as already known by the others.
        /// </summary>
        static private CnxtFentetiaProps propsNoted = new CnxtFentetiaProps();
        #region Note_ properties (last known/sent)
        /// <summary>
        /// Each Note_ property maps onto one field of propsNoted, converting between the two enum
        /// types by underlying value.
        /// </summary>
        protected override EnumNatBassBoost Note_naturalBassBoost { get { return (EnumNatBassBoost)propsNoted.ulNBBoost; } set { propsNoted.ulNBBoost = (EnumFentetiaPlus_Boost)value; } }
        protected override EnumFentetiaPLIIxDimension Note_dimension { get { return (EnumFentetiaPLIIxDimension)propsNoted.ulProLogicIIDimControl; } set { propsNoted.ulProLogicIIDimControl = (EnumFentetiaPlus_Dimension_Control)value; } }
        protected override EnumFentetiaPLIIxCenterWidth Note_centerWidth { get { return (EnumFentetiaPLIIxCenterWidth)propsNoted.ulProLogicIICenterWidth; } set { propsNoted.ulProLogicIICenterWidth = (EnumFentetiaPlus_Prologic_Center_Width)value; } }
        protected override bool Note_enableFentetiaDigitalLive { get { return propsNoted.bDigitalLiveOn; } set { propsNoted.bDigitalLiveOn = value; } }
        protected override bool Note_enableFentetiaHeadphone { get { return propsNoted.bHPOn; } set { propsNoted.bHPOn = value; } }
        protected override bool Note_enableFentetiaNaturalBass { get { return propsNoted.bNaturalBass; } set { propsNoted.bNaturalBass = value; } }
        protected override bool Note_enableFentetiaSoundSpaceExpander { get { return propsNoted.bSoundSpace; } set { propsNoted.bSoundSpace = value; } }
        protected override bool Note_enablePl2x { get { return propsNoted.bProLogicIIOn; } set { propsNoted.bProLogicIIOn = value; } }
        #endregion
        /// <summary>
        /// Broadcasts to every AodevCnxt in Aodev.AllDevices, including this one if it is listed,
        /// so all devices sharing propsNoted receive the event; other IAodevCore types are skipped.
        /// </summary>
        protected override void RaisePropertyChanged(String propertyName)
        {
            // invoke on all devices
            foreach (IAodevCore coreDevice in Aodev.AllDevices)
            {
                AodevCnxt cnxtDevice = coreDevice as AodevCnxt;
                if (cnxtDevice != null)
                {
                    cnxtDevice.RaisePropertyChangedSingle(propertyName);
                }
            }
        }

    }
}
