/*
 * Builds the entries for an info panel: a list of items, each pairing a label with RTF content,
 * and a list of link labels, with all text taken from resource strings. The InfoItems getter
 * rebuilds its list on every read. The list holds a fixed intro item, then one InfoItemDynamic per
 * device in Aodev.AllDevices, then a fixed Other Features item. Dynamic items pick their label and
 * body by checking their device's speaker flags at read time, and they relay the device's
 * PropertyChanged so bindings re-read them. DhtMode chooses between a seven-entry and a four-entry
 * link list, and the index helpers must agree with that choice.
 */
using System;
using System.Collections.Generic;
using CoreAudDefs;
using VistaHwWrapper;
using BindableObjectDemo;
using System.ComponentModel;
using DhtWmcRes.Properties;

#region Documentation
//================================================================================================
//
// InfoTextHelper class
//------------------------------------------------------------------------------------------------
//
// This class is used to supply and track a list of info items. There's an item for each one that 
// could ever apply to the current PC, regardless of whether it applies to the currently-selected 
// device.
//
//================================================================================================
#endregion For Engineering Use

namespace MelmeNex
{
    /// <summary>
    /// Copies each resource string into a field once, when the object is created. The nested item
    /// classes read these private fields directly, which C# allows a nested class to do with its
    /// enclosing class.
    /// </summary>
    public class InfoTextHelper
    {
        #region Private Member Variables

        /// <summary>
        /// Starts from the platform check but can be overwritten through DhtMode. The list choice,
        /// the index mapping and the RTF lookup follow it.
        /// </summary>
        private bool dhtMode = Aodev.PlatformAtLeastFentetiaHomeTheater;

        /// <summary>
        /// These two strings are exposed only through settable properties, and nothing else in the
        /// class reads them.
        /// </summary>
        private string infoIndexVersion = Resources.infoIndexVersion;

        private string infoIndexIndex = Resources.infoIndexIndex;

        /// <summary>
        /// InitRtfStrings builds these once. linksDHT holds all seven labels in index order 0 to 6.
        /// linksDSR holds labels 0, 1, 2 and 6, so position 3 in the short list is Other Features.
        /// </summary>
        private List<string> linksDHT;
        private List<string> linksDSR;

        /// <summary>
        /// One label per info index; the number in each name is that label's position in linksDHT.
        /// </summary>
        private string infoIndex0_UsingDcc = Resources.infoIndex0_UsingDcc;
        private string infoIndex1_HP = Resources.infoIndex1_HP;
        private string infoIndex2_Stereo = Resources.infoIndex2_Stereo;
        private string infoIndex3_5_1 = Resources.infoIndex3_5_1;
        private string infoIndex4_7_1 = Resources.infoIndex4_7_1;
        private string infoIndex5_Digital = Resources.infoIndex5_Digital;
        private string infoIndex6_OtherFeatures = Resources.infoIndex6_OtherFeatures;

        private string infoBack = Resources.infoBack;

        /// <summary>
        /// RTF bodies for the same indexes. The _10ft variants replace the intro and Other Features
        /// bodies when tenFootUi is set, and infoRtf0_UsingDccDsr is the intro used outside
        /// DhtMode.
        /// </summary>
        private string infoRtf0_UsingDcc = Resources.infoRtf0_UsingDcc;
        private string infoRtf0_UsingDcc_10ft = Resources.infoRtf0_UsingDcc_10ft;
        private string infoRtf0_UsingDccDsr = Resources.infoRtf0_UsingDccDsr;
        private string infoRtf1_HP = Resources.infoRtf1_HP;
        private string infoRtf2_Stereo = Resources.infoRtf2_Stereo;
        private string infoRtf3_5_1 = Resources.infoRtf3_5_1;
        private string infoRtf4_7_1 = Resources.infoRtf4_7_1;
        private string infoRtf5_Digital = Resources.infoRtf5_Digital;
        private string infoRtf6_OtherFeatures = Resources.infoRtf6_OtherFeatures;
        private string infoRtf6_OtherFeatures_10ft = Resources.infoRtf6_OtherFeatures_10ft;
                
        /// <summary>
        /// The same list object is cleared and refilled on each read of InfoItems, so a caller
        /// holding an earlier result sees its contents change.
        /// </summary>
        private List<IInfoItem> infoItems;
        /// <summary>
        /// Fixed at construction; in every mode it selects the _10ft RTF for the intro and Other
        /// Features entries.
        /// </summary>
        private bool tenFootUi;
        #endregion Private Member Variables

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="tenFootUi">True if we're using ten foot interface.</param>
        public InfoTextHelper(bool tenFootUi)
        {
            this.tenFootUi = tenFootUi;
            // The link lists must exist before Links or GetLinkLabel is used, since both return or
            // index them without a null check.
            InitRtfStrings();
        }
        #region Private Functions

        /// <summary>
        /// Build RTF strings for each item, for the info panel.
        /// </summary>
        private void InitRtfStrings()
        {
            linksDHT = new List<string>() 
                {infoIndex0_UsingDcc, infoIndex1_HP, infoIndex2_Stereo, infoIndex3_5_1,
                    infoIndex4_7_1, infoIndex5_Digital, infoIndex6_OtherFeatures};

            linksDSR = new List<string>() 
                {infoIndex0_UsingDcc, infoIndex1_HP, infoIndex2_Stereo, infoIndex6_OtherFeatures};
        }

        #endregion Private Functions






        #region Public Properties

        /// <summary>
        /// Every member that depends on this reads it on each call, so a change takes effect on the
        /// next call; items already built keep the intro body they were given.
        /// </summary>
        public bool DhtMode
        {
            get { return this.dhtMode; }
            set { this.dhtMode = value; }
        }

        public List<IInfoItem> InfoItems
        {
            get 
            {
                // The first read creates the list. Later reads detach the previous dynamic items
                // from their devices before clearing, because otherwise each device's event would
                // keep an old item alive and still raising notifications.
                if (this.infoItems == null)
                {
                    this.infoItems = new List<IInfoItem>();
                }
                else
                {
                    // unsubscribe to prior list's InfoItemDynamics
                    foreach (IInfoItem item in this.infoItems)
                    {
                        InfoTextHelper.InfoItemDynamic iid = item as InfoTextHelper.InfoItemDynamic;

                        if (iid != null)
                        {
                            iid.ReleaseEvents();
                        }
                    }
                }

                this.infoItems.Clear();

                // Always include intro item.
                string introRtf = this.tenFootUi ? this.infoRtf0_UsingDcc_10ft : 
                    (DhtMode ? this.infoRtf0_UsingDcc : this.infoRtf0_UsingDccDsr);

                this.infoItems.Add(
                    new InfoTextHelper.InfoItemStatic(this.infoIndex0_UsingDcc, introRtf)
                );

                // Adds one item per device, in AllDevices order. For example, three devices give
                // five items: intro, three device items, Other Features. Two devices of the same
                // kind give two items with the same label.
                foreach (IAodevCore core in Aodev.AllDevices)
                {
                    this.infoItems.Add(new InfoTextHelper.InfoItemDynamic(this, core));
                }
                // Always include "Other Features" item.
                string otherFeatsRtf = this.tenFootUi ? this.infoRtf6_OtherFeatures_10ft : 
                    this.infoRtf6_OtherFeatures;

                this.infoItems.Add(
                    new InfoTextHelper.InfoItemStatic(this.infoIndex6_OtherFeatures, otherFeatsRtf)
                );

                return infoItems; 
            }
        }
        /// <summary>
        /// Returns the stored list itself, not a copy.
        /// </summary>
        public List<string> Links
        {
            get { return DhtMode ? this.linksDHT : this.linksDSR; }
        }


        /// <summary>
        /// Only to be called by UI.
        /// </summary>
        /// <param name="linkIndex"></param>
        /// <returns></returns>
        public string GetLinkLabel(int linkIndex)
        {
            // The UI passes a full-list index. Outside DhtMode, 6 becomes 3 and reads linksDSR[3],
            // the Other Features label, and 4 becomes 1 and reads infoIndex1_HP. An index past the
            // end of the chosen list, such as 7 in DhtMode, makes the List indexer throw
            // ArgumentOutOfRangeException.
            int dsrSafeIndex = GetDsrSafeIndex(linkIndex);

            return this.DhtMode
                ? linksDHT[dsrSafeIndex]
                : linksDSR[dsrSafeIndex];
        }

        /// <summary>
        /// Maps a full-list index onto the short list when DhtMode is off. Any index above 2 drops
        /// by 3, so 6 (Other Features) becomes 3, the last short-list entry, and 3 to 5 become 0 to
        /// 2. Indexes 0 to 2 pass through unchanged, and in DhtMode every index is returned as
        /// given.
        /// </summary>
        public int GetDsrSafeIndex(int i)
        {
            if (2 < i)
            {
                // DhtMode also picks the list, so the shift matches the list it indexes.
                if (this.DhtMode == false)
                {
                    i -= 3;
                }
            }
            return i;
        }
        /// <summary>
        /// Unlike GetLinkLabel, this uses the index without remapping. In DhtMode it expects 0 to
        /// 6; otherwise it expects short-list positions 0 to 3. So 3 returns the 5_1 body in
        /// DhtMode but the Other Features body outside it, and any other index, including a
        /// negative one, returns String.Empty.
        /// </summary>
        public string GetLinkContentRtf(int linkIndex)
        {
            string retVal = String.Empty;

            if (this.DhtMode)
            {
                switch (linkIndex)
                {
                    case 0:
                        retVal = this.tenFootUi ? 
                            this.infoRtf0_UsingDcc_10ft : 
                            this.infoRtf0_UsingDcc;
                        break;

                    case 1:
                        retVal = this.infoRtf1_HP;
                        break;

                    case 2:
                        retVal = this.infoRtf2_Stereo;
                        break;

                    case 3:
                        retVal = this.infoRtf3_5_1;
                        break;

                    case 4:
                        retVal = this.infoRtf4_7_1;
                        break;

                    case 5:
                        retVal = this.infoRtf5_Digital;
                        break;

                    case 6:
                        retVal = this.tenFootUi ? 
                            this.infoRtf6_OtherFeatures_10ft : 
                            this.infoRtf6_OtherFeatures;
                        break;

                }
            }
            else
            {
                switch (linkIndex)
                {
                    case 0:
                        retVal = this.tenFootUi ? 
                            this.infoRtf0_UsingDcc_10ft : 
                            this.infoRtf0_UsingDccDsr;
                        break;

                    case 1:
                        retVal = this.infoRtf1_HP;
                        break;

                    case 2:
                        retVal = this.infoRtf2_Stereo;
                        break;

                    case 3:
                        retVal = this.tenFootUi ? 
                            this.infoRtf6_OtherFeatures_10ft : 
                            this.infoRtf6_OtherFeatures;
                        break;
                }
            }
            return retVal;
        }

        public string InfoBack
        {
            get { return this.infoBack; }
        }

        public string InfoIndexVersion
        {
            get { return this.infoIndexVersion; }
            set { this.infoIndexVersion = value; }
        }

        public string InfoIndexIndex
        {
            get { return this.infoIndexIndex; }
            set { this.infoIndexIndex = value; }
        }

        #endregion Public Properties

        #region Public Classes

        /// <summary>
        /// A fixed label and RTF pair captured at construction, used for the intro and Other
        /// Features entries, which depend on no device.
        /// </summary>
        public class InfoItemStatic : IInfoItem
        {
            private string infoIndexString;

            private string infoRtf;

            public InfoItemStatic(string infoIndexString, string infoRtf)
            {
                this.infoIndexString = infoIndexString;
                this.infoRtf = infoRtf;
            }

            public string InfoIndexString
            {
                get { return this.infoIndexString; }
            }

            public string InfoRtf
            {
                get { return this.infoRtf; }
            }
        }

        /// <summary>
        /// Label and body are computed from the device on every read instead of stored, so they
        /// follow the device's current speaker setup. RaisePropertyChanged, inherited from
        /// BindableObject, tells bindings to read them again.
        /// </summary>
        public class InfoItemDynamic : BindableObject, IInfoItem
        {
            #region Private Members

            /// <summary>
            /// The parent helper, whose private strings supply every label and body this item
            /// returns.
            /// </summary>
            private InfoTextHelper ith;

            private IAodevCore dev;

            #endregion Private 
        
            #region Constructor
            public InfoItemDynamic(InfoTextHelper ith, IAodevCore dev)
            {
                this.ith = ith;
                this.dev = dev;
                // Subscribes immediately, so each item must later be detached with ReleaseEvents;
                // InfoItems does this when it rebuilds its list.
                SubscribeEvents();
            }
            #endregion Constructor

            #region Public Properties

            public string InfoIndexString
            {
                get 
                {
                    // Checks run in this order and the first match wins. A device reporting both
                    // IsHeadphones and IsSpeakersStereo gets the infoIndex1_HP label, and
                    // four-speaker and 5.1 devices share infoIndex3_5_1. A device matching none of
                    // the checks throws ApplicationException with the internal-error message.
                    if (this.dev.IsHeadphones)
                    {
                        return ith.infoIndex1_HP;
                    }
                    else if (this.dev.IsSpeakersStereo)
                    {
                        return ith.infoIndex2_Stereo;
                    }
                    else if (this.dev.IsSpeakers4 || this.dev.IsSpeakers5_1)
                    {
                        return ith.infoIndex3_5_1;
                    }
                    else if (this.dev.IsSpeakers7_1)
                    {
                        return ith.infoIndex4_7_1;
                    }
                    else if (this.dev.SupportsFentetiaDigitalLive)
                    {
                        return ith.infoIndex5_Digital;
                    }
                    else
                    {
                        throw new ApplicationException(Resources.MsgInternalError);
                    }
                }
            }

            public string InfoRtf
            {
                get 
                {
                    // Keeps the same branch order as InfoIndexString, so a device's label and body
                    // always come from the same case.
                    if (this.dev.IsHeadphones)
                    {
                        return ith.infoRtf1_HP;
                    }
                    else if (this.dev.IsSpeakersStereo)
                    {
                        return ith.infoRtf2_Stereo;
                    }
                    else if (this.dev.IsSpeakers4 || this.dev.IsSpeakers5_1)
                    {
                        return ith.infoRtf3_5_1;
                    }
                    else if (this.dev.IsSpeakers7_1)
                    {
                        return ith.infoRtf4_7_1;
                    }
                    else if (this.dev.SupportsFentetiaDigitalLive)
                    {
                        return ith.infoRtf5_Digital;
                    }
                    else
                    {
                        throw new ApplicationException(Resources.MsgInternalError);
                    }
                }
            }
            #endregion Public Properties
            #region Private Functions

            private void SubscribeEvents()
            {
                if (this.dev != null)
                {
                    this.dev.PropertyChanged += dev_PropertyChanged;
                }
            }
            #endregion Private Fuctions
            #region Event Handlers

            private void dev_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                // These names are string literals and must match the device's property names
                // exactly. S/PDIF and HDMI are listed because SupportsFentetiaDigitalLive, the last
                // branch above, depends on them. Every other notification is ignored.
                switch (e.PropertyName)
                {
                    case "IsHeadphones":
                    case "IsSpdifOut":
                    case "IsHdmiOut":
                    case "IsSpeakers4":
                    case "IsSpeakers5_1":
                    case "IsSpeakers7_1":
                    case "IsSpeakersStereo":
                        // Both properties are raised because both getters branch on the same
                        // device flags.
                        RaisePropertyChanged("InfoIndexString");
                        RaisePropertyChanged("InfoRtf");
                        break;
                }
            }
            #endregion Event Handlers

            #region Public Functions

            /// <summary>
            /// A null device was never subscribed, so there is nothing to remove.
            /// </summary>
            public void ReleaseEvents()
            { 
                if (this.dev != null)
                {
                    this.dev.PropertyChanged -= dev_PropertyChanged;
                }
            }

            #endregion Public Functions
        }
        #endregion Public Classes
    }
}
