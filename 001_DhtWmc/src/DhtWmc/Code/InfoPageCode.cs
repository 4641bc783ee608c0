/*
 * Serves as the model behind a Media Center info page, exposing labels, RTF bodies, visibility
 * flags and images for up to seven info links. All of these come from one InfoTextHelper built for
 * the ten-foot UI. Selecting a link goes through an InfoIndexN setter, which maps the index with
 * GetDsrSafeIndex, loads that RTF into InfoText and raises a change for it. Audio device property
 * events are re-posted through DeviceState.MyDeferredInvokeHelper, so the TOC refill and
 * CoreAudPropertyChanged both run on the application thread.
 */
using System;
using Microsoft.MediaCenter.Extensibility;
using Microsoft.MediaCenter.UI;
using Microsoft.MediaCenter.Hosting;
using Microsoft.MediaCenter;
using CoreAudLib;
using CoreAudDefs;
using MelmeNex;

namespace DhtWmc.Code
{
    public class InfoPageCode : ModelItem
    {
        /// <summary>
        /// Created once in the constructor with tenFootUi true, so links 0 and 6 always yield the
        /// 10ft RTF variants.
        /// </summary>
        MelmeNex.InfoTextHelper helper;

        public MelmeNex.InfoTextHelper Helper
        {
            get { return this.helper; }
        }

        public InfoPageCode()
        {
            // These run before InfoTextHelper is created, whose field initialisers already read
            // VistaHwWrapper.Aodev and the DhtWmcRes resources.
            DeviceState.EnsureExternalEventSynchInit();
            VistaHwWrapper.Aodev.EnsureLangInit();

            this.helper = new MelmeNex.InfoTextHelper(true);

            // Seeds InfoText with link 0, so the page opens on the first entry.
            this.infoText = this.helper.GetLinkContentRtf(0);

            // From here on, every device property change, for any device and key, leads to a
            // deferred TOC refill and event.
            CoreAudEvents.OnDevicePropertyChanged += CoreAudEvents_OnDevicePropertyChanged;
        }

        bool CoreAudEvents_OnDevicePropertyChanged(string deviceId, PropKey prop)
        {
            // The arguments match EventHandler's sender and e pair, because DeferredCallWrapper
            // passes them to DynamicInvoke unchanged. The deviceId and prop values are not
            // forwarded.
            DeviceState.MyDeferredInvokeHelper.BeginInvoke(new EventHandler(this.FireCoreAudPropertyChanged), new object[] { null, EventArgs.Empty });
            return true;
        }

        public void FireCoreAudPropertyChanged(object sender, EventArgs e)
        {
            // Before the TOC getter is first read there is no list yet; that read fills it.
            if (this.toc != null)
            {
                InitToc();
            }

            // Raised after the TOC is refilled, so listeners see the new entries.
            if (CoreAudPropertyChanged != null) CoreAudPropertyChanged(this, EventArgs.Empty);
        }

        public event EventHandler CoreAudPropertyChanged;

        

        public Image ItemFocusedHelp
        {
            get { return CommonImages.ItemFocusedHelp; }
        }

        public Image BackgroundImage
        {
            get
            {
                return CommonImages.BackgroundImage;
            }
        }

        private ArrayListDataSet toc;

        public ArrayListDataSet TOC
        {
            get
            {
                // The first read creates the list and fills it. Later reads return the same
                // instance, which FireCoreAudPropertyChanged refills in place so the same object
                // stays bound.
                if (this.toc == null)
                {
                    this.toc = new ArrayListDataSet();
                    this.InitToc();
                }

                return this.toc;
            }
        }

        private void InitToc()
        {
            // Each call reads helper.InfoItems, which rebuilds the helper's list and detaches the
            // previous dynamic items from their devices. The TOC then copies that fresh list.
            this.toc.Clear();
            foreach (var item in this.helper.InfoItems)
            {
                this.toc.Add(item);
            }
        }


        private string infoText;
        public string InfoText
        {
            get 
            {
                // An empty value, such as the String.Empty that GetLinkContentRtf returns for an
                // index it has no case for, falls back to link 0's text on the next read.
                if (string.IsNullOrEmpty(this.infoText))
                {
                    this.infoText = this.helper.GetLinkContentRtf(0);
                }
                return this.infoText; }
            set
            {
                this.infoText = value;
                // The UI is notified only here; the InfoIndexN setters raise nothing themselves.
                this.FirePropertyChanged("InfoText");
            }
        }

        private bool infoIndex0;
        public bool InfoIndex0
        {
            get { return this.infoIndex0; }
            set
            {
                // Storing true loads link 0; storing false only records the flag and leaves
                // InfoText unchanged. The other InfoIndexN flags are not cleared, so several can
                // be true at once.
                this.infoIndex0 = value;
                if (value)
                {
                    UpdateInfoText(0);
                }
            }
        }

        private bool infoIndex1;
        public bool InfoIndex1
        {
            get { return this.infoIndex1; }
            set
            {
                this.infoIndex1 = value;
                if (value)
                {
                    UpdateInfoText(1);
                }
            }
        }

        private bool infoIndex2;
        public bool InfoIndex2
        {
            get { return this.infoIndex2; }
            set
            {
                this.infoIndex2 = value;
                if (value)
                {
                    UpdateInfoText(2);
                }
            }
        }

        private bool infoIndex3;
        public bool InfoIndex3
        {
            get { return this.infoIndex3; }
            set
            {
                this.infoIndex3 = value;
                if (value)
                {
                    UpdateInfoText(3);
                }
            }
        }

        private bool infoIndex4;
        public bool InfoIndex4
        {
            get { return this.infoIndex4; }
            set
            {
                this.infoIndex4 = value;
                if (value)
                {
                    UpdateInfoText(4);
                }
            }
        }

        private bool infoIndex5;
        public bool InfoIndex5
        {
            get { return this.infoIndex5; }
            set
            {
                this.infoIndex5 = value;
                if (value)
                {
                    UpdateInfoText(5);
                }
            }
        }

        private bool infoIndex6;
        public bool InfoIndex6
        {
            get { return this.infoIndex6; }
            set
            {
                this.infoIndex6 = value;
                if (value)
                {
                    UpdateInfoText(6);
                }
            }
        }

        private void UpdateInfoText(int i)
        {
            // With DhtMode off, index 6 maps to 3, which the short switch in GetLinkContentRtf
            // serves as the other-features text. With DhtMode on, the index passes unchanged.
            int safeIndex = this.helper.GetDsrSafeIndex(i);
            this.InfoText = this.helper.GetLinkContentRtf(safeIndex);
        }

        public string LabelBackButton
        {
            get
            {
                return DhtWmcRes.Properties.Resources.infoBack;
            }
        }


        public string InfoLabel0
        {
            get
            {
                // GetLinkLabel maps the index the same way UpdateInfoText does before it reads the
                // label list.
                return this.helper.GetLinkLabel(0);
            }
        }
        public string InfoLabel1
        {
            get
            {
                return this.helper.GetLinkLabel(1);
            }
        }
        public string InfoLabel2
        {
            get
            {
                return this.helper.GetLinkLabel(2);
            }
        }
        public string InfoLabel3
        {
            get
            {
                return this.helper.GetLinkLabel(3);
            }
        }
        public string InfoLabel4
        {
            get
            {
                return this.helper.GetLinkLabel(4);
            }
        }
        public string InfoLabel5
        {
            get
            {
                return this.helper.GetLinkLabel(5);
            }
        }
        public string InfoLabel6
        {
            get
            {
                return this.helper.GetLinkLabel(6);
            }
        }


        /// <summary>
        /// InfoText0 to InfoText6 pass their index straight to GetLinkContentRtf without
        /// GetDsrSafeIndex. With DhtMode off, 3 gives the other-features text and 4 to 6 give
        /// String.Empty.
        /// </summary>
        public string InfoText0
        {
            get
            {
                return this.helper.GetLinkContentRtf(0);
            }
        }
        public string InfoText1
        {
            get
            {
                return this.helper.GetLinkContentRtf(1);
            }
        }
        public string InfoText2
        {
            get
            {
                return this.helper.GetLinkContentRtf(2);
            }
        }
        public string InfoText3
        {
            get
            {
                return this.helper.GetLinkContentRtf(3);
            }
        }
        public string InfoText4
        {
            get
            {
                return this.helper.GetLinkContentRtf(4);
            }
        }
        public string InfoText5
        {
            get
            {
                return this.helper.GetLinkContentRtf(5);
            }
        }
        public string InfoText6
        {
            get
            {
                return this.helper.GetLinkContentRtf(6);
            }
        }

        /// <summary>
        /// Links 0, 1, 2 and 6 are always shown.
        /// </summary>
        public bool InfoTextVisible0
        {
            get
            {
                return true;
            }
        }
        public bool InfoTextVisible1
        {
            get
            {
                return true;
            }
        }
        public bool InfoTextVisible2
        {
            get
            {
                return true;
            }
        }

        public bool InfoTextVisible3
        {
            get
            {
                // Links 3 to 5 are shown only on the higher platform tier. This follows the
                // platform check, not the helper's DhtMode.
                return this.PlatformAtLeastFentetiaHomeTheater;
            }
        }
        public bool InfoTextVisible4
        {
            get
            {
                return this.PlatformAtLeastFentetiaHomeTheater;
            }
        }
        public bool InfoTextVisible5
        {
            get
            {
                return this.PlatformAtLeastFentetiaHomeTheater;
            }
        }
        public bool InfoTextVisible6
        {
            get
            {
                return true;
            }
        }

        public bool PlatformAtLeastFentetiaHomeTheater
        {
            get { return VistaHwWrapper.Aodev.PlatformAtLeastFentetiaHomeTheater; }
        }
    }
}
