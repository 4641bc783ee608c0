/*
 * Supplies the labels and RTF bodies for the info pages, all read from DhtWmcRes resources into
 * fields when the helper is created. Two link lists exist: seven entries for DhtMode and four for
 * the other mode. GetDsrSafeIndex lets callers keep the seven-slot numbering in both modes.
 * GetLinkContentRtf picks the body by mode and index, using 10ft variants for the ends when built
 * for the ten-foot UI. InfoItems builds a separate list whose middle entries follow each audio
 * device's current speaker configuration on every read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace MelmeNex
{
    public class InfoTextHelper
    {
        /// <summary>
        /// Holds a fixed label and RTF body captured at construction; neither changes afterwards.
        /// </summary>
        public class InfoItemStatic : MelmeNex.IInfoItem
        {

            private string infoIndexString;
            public string InfoIndexString
            {
                get { return infoIndexString; }
            }

            private string infoRtf;

            public string InfoRtf
            {
                get { return infoRtf; }
            }


            public InfoItemStatic(string infoIndexString, string infoRtf)
            {
                this.infoIndexString = infoIndexString;
                this.infoRtf = infoRtf;
            }
        }

        /// <summary>
        /// Holds no text of its own. Each read asks the device and returns one of the owning
        /// helper's strings, so the result matches the device state at that moment.
        /// </summary>
        public class InfoItemDynamic : MelmeNex.IInfoItem
        {
            InfoTextHelper ith;
            private CoreAudDefs.IAodevCore dev;

            public InfoItemDynamic(InfoTextHelper ith, CoreAudDefs.IAodevCore dev)
            {
                this.ith = ith;
                this.dev = dev;

                SubscribeEvents();
            }


            public string InfoIndexString
            {
                get
                {
                    // Checks run in this order and the first match wins, so a device reporting
                    // both IsHeadphones and IsSpeakersStereo gets the headphone entry. IsSpeakers4
                    // shares the 5.1 entry. If no flag matches, the read throws
                    // ApplicationException with the internal-error message.
                    if (dev.IsHeadphones) return ith.infoIndex1_HP;
                    if (dev.IsSpeakersStereo) return ith.infoIndex2_Stereo;
                    if (dev.IsSpeakers4 || dev.IsSpeakers5_1) return ith.infoIndex3_5_1;
                    if (dev.IsSpeakers7_1) return ith.infoIndex4_7_1;
                    if (dev.SupportsFentetiaDigitalLive) return ith.infoIndex5_Digital;

                    throw new System.ApplicationException(DhtWmcRes.Properties.Resources.MsgInternalError);
                }

            }

            public string InfoRtf
            {
                get
                {
                    // Uses the same order as InfoIndexString, so for an unchanged device state the
                    // label and body come from the same case.
                    if (dev.IsHeadphones) return ith.infoRtf1_HP;
                    if (dev.IsSpeakersStereo) return ith.infoRtf2_Stereo;
                    if (dev.IsSpeakers4 || dev.IsSpeakers5_1) return ith.infoRtf3_5_1;
                    if (dev.IsSpeakers7_1) return ith.infoRtf4_7_1;
                    if (dev.SupportsFentetiaDigitalLive) return ith.infoRtf5_Digital;

                    throw new System.ApplicationException(DhtWmcRes.Properties.Resources.MsgInternalError);
                }
            }

            private void SubscribeEvents()
            {
                // With a null device no handler is attached; ReleaseEvents makes the same check
                // before detaching.
                if (dev != null)
                {
                    dev.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(dev_PropertyChanged);
                }
            }
            void dev_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                switch (e.PropertyName)
                {
                    case "IsHeadphones":
                    case "IsSpdifOut":
                    case "IsHdmiOut":
                    case "IsSpeakers4":
                    case "IsSpeakers5_1":
                    case "IsSpeakers7_1":
                    case "IsSpeakersStereo":
                        break;
                }
            }

            public void ReleaseEvents()
            {
                if (dev != null)
                {
                    // A newly created delegate still removes the earlier handler, because
                    // delegates for the same method and target compare equal.
                    dev.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(dev_PropertyChanged);
                }
            }

        }





        /// <summary>
        /// Label lists indexed by link number, built once in InitRtfStrings from the fields below.
        /// </summary>
        List<string> linksDHT;
        List<string> linksDSR;

        /// <summary>
        /// Set by the constructor; when true, links 0 and 6 use the _10ft RTF variants.
        /// </summary>
        bool tenFootUi;

        /// <summary>
        /// Starts from the platform tier but can be overridden through DhtMode; GetDsrSafeIndex
        /// follows it too.
        /// </summary>
        private bool dhtMode = VistaHwWrapper.Aodev.PlatformAtLeastFentetiaHomeTheater;

        /// <summary>
        /// Rebuilt in place on every InfoItems read, and the same list instance is returned each
        /// time.
        /// </summary>
        List<IInfoItem> infoItems;

        /// <summary>
        /// Every string field is loaded from resources when the helper is constructed, before the
        /// constructor body runs.
        /// </summary>
        string infoIndexVersion = DhtWmcRes.Properties.Resources.infoIndexVersion;
        string infoIndexIndex = DhtWmcRes.Properties.Resources.infoIndexIndex;
        string infoIndex0_UsingDcc = DhtWmcRes.Properties.Resources.infoIndex0_UsingDcc;
        string infoIndex1_HP = DhtWmcRes.Properties.Resources.infoIndex1_HP;
        string infoIndex2_Stereo = DhtWmcRes.Properties.Resources.infoIndex2_Stereo; 
        string infoIndex3_5_1 = DhtWmcRes.Properties.Resources.infoIndex3_5_1;
        string infoIndex4_7_1 = DhtWmcRes.Properties.Resources.infoIndex4_7_1;
        string infoIndex5_Digital = DhtWmcRes.Properties.Resources.infoIndex5_Digital;
        string infoIndex6_OtherFeatures = DhtWmcRes.Properties.Resources.infoIndex6_OtherFeatures;
        string infoBack = DhtWmcRes.Properties.Resources.infoBack;

        string infoRtf0_UsingDcc = DhtWmcRes.Properties.Resources.infoRtf0_UsingDcc;
        string infoRtf0_UsingDcc_10ft = DhtWmcRes.Properties.Resources.infoRtf0_UsingDcc_10ft;
        string infoRtf0_UsingDccDsr = DhtWmcRes.Properties.Resources.infoRtf0_UsingDccDsr;
        string infoRtf1_HP = DhtWmcRes.Properties.Resources.infoRtf1_HP;
        string infoRtf2_Stereo = DhtWmcRes.Properties.Resources.infoRtf2_Stereo; 
        string infoRtf3_5_1 = DhtWmcRes.Properties.Resources.infoRtf3_5_1;
        string infoRtf4_7_1 = DhtWmcRes.Properties.Resources.infoRtf4_7_1;
        string infoRtf5_Digital = DhtWmcRes.Properties.Resources.infoRtf5_Digital;
        string infoRtf6_OtherFeatures = DhtWmcRes.Properties.Resources.infoRtf6_OtherFeatures;
        string infoRtf6_OtherFeatures_10ft = DhtWmcRes.Properties.Resources.infoRtf6_OtherFeatures_10ft;

        public InfoTextHelper(bool tenFootUi)
        {
            this.tenFootUi = tenFootUi;

            this.InitRtfStrings();
        }

        private void InitRtfStrings()
        {
            // Holds seven entries, so DhtMode indexes 0 to 6 map straight to labels.
            this.linksDHT = new List<string>(new[]{
                this.infoIndex0_UsingDcc,
                this.infoIndex1_HP,
                this.infoIndex2_Stereo,
                this.infoIndex3_5_1,
                this.infoIndex4_7_1,
                this.infoIndex5_Digital,
                this.infoIndex6_OtherFeatures
            });

            // These four entries keep positions 0 to 2 of the DHT list and put other features at
            // 3.
            this.linksDSR = new List<string>(new[]{
                this.infoIndex0_UsingDcc,
                this.infoIndex1_HP,
                this.infoIndex2_Stereo,
                this.infoIndex6_OtherFeatures
            });
        }

        /// <summary>
        /// Gets or sets a value indicating whether "Fentetia Hometheater" mode is enabled.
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
                // The first read allocates the list. Later reads first detach every
                // InfoItemDynamic from its device, so stale items stop listening before the list
                // is cleared.
                if (this.infoItems == null)
                {
                    this.infoItems = new List<IInfoItem>();
                }
                else
                {
                    foreach (var item in this.infoItems)
                    {
                        var infoItemDynamic = item as InfoItemDynamic;
                        if (infoItemDynamic != null)
                            infoItemDynamic.ReleaseEvents();
                    }
                }

                this.infoItems.Clear();

                {
                    // The ten-foot flag takes precedence over the mode: with tenFootUi true the
                    // 10ft text is used whether DhtMode is on or off. Otherwise DhtMode picks the
                    // full or the Dsr variant.
                    var s = this.tenFootUi ? this.infoRtf0_UsingDcc_10ft : (this.DhtMode ? this.infoRtf0_UsingDcc : this.infoRtf0_UsingDccDsr);
                    this.infoItems.Add(new InfoItemStatic(this.infoIndex0_UsingDcc, s));
                }

                // Adds one dynamic entry per device in VistaHwWrapper.Aodev.AllDevices, in that
                // order. With three devices the list holds five items, and with none it holds only
                // the two static entries.
                foreach (var dev in VistaHwWrapper.Aodev.AllDevices)
                {
                    this.infoItems.Add(new InfoItemDynamic(this, dev));
                }
                
                {
                    // The other-features entry always ends the list; it has no Dsr variant, only
                    // the 10ft switch.
                    var s = this.tenFootUi ? this.infoRtf6_OtherFeatures_10ft : this.infoRtf6_OtherFeatures;
                    this.infoItems.Add(new InfoItemStatic(this.infoIndex6_OtherFeatures, s));
                }

                return this.infoItems;
            }
        }
        public List<string> Links
        {
            get
            {
                return this.DhtMode ? this.linksDHT : this.linksDSR;
            }
        }

        public string GetLinkLabel(int linkIndex)
        {
            var safeIndex = GetDsrSafeIndex(linkIndex);
            // The index is mapped before lookup. An index outside the chosen list, for example 7
            // in DhtMode or -1 in either mode, throws ArgumentOutOfRangeException.
            return this.DhtMode ? this.linksDHT[safeIndex] : this.linksDSR[safeIndex];
        }

        /// <summary>
        /// Shifts indexes above 2 down by three when DhtMode is off. For example, 6 becomes 3, the
        /// last entry of the four-item list.
        /// </summary>
        public int GetDsrSafeIndex(int i)
        {
            // Negative indexes pass through unchanged in both modes.
            if (i > 2 && !this.DhtMode)
            {
                return i - 3;
            }
            else
            {
                return i;
            }
        }

        public string GetLinkContentRtf(int linkIndex)
        {
            // DhtMode decides which switch runs. Only links 0 and 6 in DhtMode, and 0 and 3
            // otherwise, depend on tenFootUi.
            if (this.DhtMode)
            {
                switch (linkIndex)
                {
                    case 0:
                        return tenFootUi ? this.infoRtf0_UsingDcc_10ft : this.infoRtf0_UsingDcc;
                    case 1:
                        return this.infoRtf1_HP;
                    case 2:
                        return this.infoRtf2_Stereo;
                    case 3:
                        return this.infoRtf3_5_1;
                    case 4:
                        return this.infoRtf4_7_1;
                    case 5:
                        return this.infoRtf5_Digital;
                    case 6:
                        return tenFootUi ? this.infoRtf6_OtherFeatures_10ft : this.infoRtf6_OtherFeatures;

                }
            }
            else
            {
                switch (linkIndex)
                {
                    case 0:
                        // When not ten-foot, link 0 uses the Dsr body here; the 10ft body is
                        // shared by both modes.
                        return tenFootUi ? this.infoRtf0_UsingDcc_10ft : this.infoRtf0_UsingDccDsr;
                    case 1:
                        return this.infoRtf1_HP;
                    case 2:
                        return this.infoRtf2_Stereo;
                    case 3:
                        return tenFootUi ? this.infoRtf6_OtherFeatures_10ft : this.infoRtf6_OtherFeatures;
                }
            }

            // Any index without a case, including negatives and 4 to 6 outside DhtMode, returns
            // String.Empty rather than throwing.
            return String.Empty;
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

    }
}
