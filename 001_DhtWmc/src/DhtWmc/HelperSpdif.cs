/*
 * Adapts the Spdif output to HelperBase as one shared instance, exposing logo images, its info
 * text and the Digital Live switch on the hardware wrapper. MyHardware looks up the wrapper
 * lazily, with stubs used only when real devices are not required. Writing the switch does
 * something only while localChange is set. When the sound control panel already has Spdif enabled,
 * a message is shown instead of writing, and every second message is skipped. Hardware errors are
 * logged and flagged rather than thrown.
 */
namespace DhtWmc
{
    using System;
	using Microsoft.MediaCenter.UI;

    public class HelperSpdif : HelperBase
    {
        private static HelperSpdif instance = new HelperSpdif();
        private Image imageTechnologyEnabled;
        private Image imageTechnologyDisabled;
        private Image logo = new Image("resx://DhtWmc/DhtWmc.Resources/LogoDLive");
        private Image logoDisabled = new Image("resx://DhtWmc/DhtWmc.Resources/LogoDLive_gray");
        private Image logoColored = new Image("resx://DhtWmc/DhtWmc.Resources/LogoDLive_color");
		/// <summary>
		/// Starts false and flips on each blocked write, so of two blocked writes in a row the
		/// first shows the message and the second is skipped.
		/// </summary>
		private bool mSkipThisDoubleMessage;
        private VistaHwWrapper.Aodev myHw;

        // One can't instantiate this object outside the class
        protected HelperSpdif() { }

        public static HelperSpdif Instance
        {	// This is the only way to access this singleton object.
            get { return HelperSpdif.instance; }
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
			get { return HwHelper.MoreInfoDigitalLive; }
		}
		public override bool EnableFentetiaTechnology
		{
			get 
			{
				// A failed read reports true and sets the communication flag.
				try { return MyHwTyped.FentetiaDigitalLiveEnabled; }
				catch(Exception ex) {
					ErrorHadwareCommunication = true;
					LogLine(ex);
					return true;
				}
			}
			set 
			{
				try 
				{
                    // localChange is cleared before anything else, so only the first set after it
                    // is raised is handled and any other set is ignored.
                    if( localChange)
                    {
                        localChange = false;

                        // While the control panel setting is on, the hardware is not written at
                        // all and the user gets a message instead.
                        if( VistaHwWrapper.Aodev.SpdifEnabledOnSoundCtlPanel)
                        {
                            // Example: three blocked writes in a row show the message, skip it,
                            // then show it again.
                            if( mSkipThisDoubleMessage == false)
                            {
                                LogLine("Displaying Spdif message");
                                mSkipThisDoubleMessage = !mSkipThisDoubleMessage;
                                DisplayMessageBox(DhtWmcRes.SH.MsgEnableDDLCtlPanel);
                            }
                            else
                            {
                                mSkipThisDoubleMessage = !mSkipThisDoubleMessage;
                                LogLine("Skip Spdif message");
                            }
                        }
                        else
                        {
                            // The only path in this setter that changes the hardware.
                            MyHwTyped.FentetiaDigitalLiveEnabled = value; 
                        }
                    }
				}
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
                        // Spdif.Instance may throw; the catch turns that into null so the stub
                        // fallback below can still apply.
                        this.myHw = VistaHwWrapper.Spdif.Instance;
                    }
                    catch (Exception ex)
                    {
                        LogLine(ex);
                        this.myHw = null;
                    }
                    // Stubs are used only when real devices are not required; otherwise a missing
                    // device leaves this null and the next get retries.
                    if (!VistaHwWrapper.Aodev.UseRealDevices && this.myHw == null)
                    {
                        this.myHw = new VistaHwWrapper.SpdifStubs();
                    }
                }
                return this.myHw;
            }
        }

        /// <summary>
        /// Null when MyHardware is null or holds another type, which the Fentetia accessors catch
        /// as an error.
        /// </summary>
        public VistaHwWrapper.Spdif MyHwTyped { get { return MyHardware as VistaHwWrapper.Spdif; } }
    }
}
