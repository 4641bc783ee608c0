/*
 * Adapts the headphone output to the shared HelperBase interface as one shared instance. It hands
 * out fixed logo and state images and the headphone info text, and reads or writes the
 * virtual-headphone switch on the hardware wrapper. MyHardware finds the wrapper on first use and
 * caches it, and MyHwTyped casts it so the switch can be reached. Hardware errors set
 * ErrorHadwareCommunication and are logged rather than thrown.
 */
namespace DhtWmc
{
    using System;
	using Microsoft.MediaCenter.UI;

    public class HelperHeadPhone : HelperBase
    {
        /// <summary>
        /// Created when the class is first used, so every caller shares this one instance and its
        /// cached hardware.
        /// </summary>
        private static HelperHeadPhone instance = new HelperHeadPhone();
        private Image logo = new Image("resx://DhtWmc/DhtWmc.Resources/LogoHeadPhones");
        private Image logoDisabled = new Image("resx://DhtWmc/DhtWmc.Resources/LogoHeadPhones_gray");
        private Image logoColored = new Image("resx://DhtWmc/DhtWmc.Resources/LogoHeadPhones_color");
        private Image imageTechnologyEnabled = new Image("resx://DhtWmc/DhtWmc.Resources/HeadphoneOn");
        private Image imageTechnologyDisabled = new Image("resx://DhtWmc/DhtWmc.Resources/HeadphoneOff");
        /// <summary>
        /// Null until MyHardware finds a device. It stays null when none is found and real devices
        /// are required, so later gets retry the lookup.
        /// </summary>
        private VistaHwWrapper.Aodev myHw;

        // One can't instantiate this object outside the class
        protected HelperHeadPhone() { }

        public static HelperHeadPhone Instance
        {	// This is the only way to access this singleton object.
            get { return HelperHeadPhone.instance; }
        }

		public override Image Logo {
			get { return logo; }
		}

		public override Image LogoDisabled {
			get { return logoDisabled; }
		}

		public override Image LogoColored {
			get { return logoColored; }
		}

		public override Image ImageTechnologyEnabled {
			get { return imageTechnologyEnabled; }
		}

		public override Image ImageTechnologyDisabled {
			get { return imageTechnologyDisabled; }
		}

		public override string MoreInfo {
			get { return HwHelper.MoreInfoHeadphone; }
		}

		public override bool EnableFentetiaTechnology {
			get 
			{ 
				// Any failure here reports true and sets the communication flag. This includes a
				// null MyHwTyped, which throws on member access.
				try { return MyHwTyped.EnableFentetiaVirtualHeadphone; }
				catch(Exception ex) {
					ErrorHadwareCommunication = true;
					LogLine(ex);
					return true;
				}
			}
			set 
			{
				// Write failures are flagged and logged but not rethrown, so the caller gets no
				// exception.
				try { MyHwTyped.EnableFentetiaVirtualHeadphone = value; }
				catch(Exception ex) {
					ErrorHadwareCommunication = true;
					LogLine(ex);
				}
			}
		}
        
        public override VistaHwWrapper.Aodev MyHardware
        {
            set { this.myHw = value; }
            get
            {
                if (this.myHw == null)
                {
                    try
                    {
                        // Headphones.Instance may throw; the catch turns that into null so the
                        // stub fallback below can still apply.
                        this.myHw = VistaHwWrapper.Headphones.Instance;
                    }
                    catch (Exception ex)
                    {
                        LogLine(ex);
                        this.myHw = null;
                    }
                    // Stubs stand in only when real devices are not required; with UseRealDevices
                    // set, a missing device leaves this null.
                    if (!VistaHwWrapper.Aodev.UseRealDevices && this.myHw == null)
                    {
                        this.myHw = new VistaHwWrapper.HeadphonesStubs();
                    }
                }
                return this.myHw;
            }
        }

        /// <summary>
        /// The as cast gives null when MyHardware is null or holds another type, and the Fentetia
        /// accessors then catch that as an error.
        /// </summary>
        public VistaHwWrapper.Headphones MyHwTyped { get { return MyHardware as VistaHwWrapper.Headphones; } }
    }
}
