/*
 * Wraps an IAodevCore device so a bound user interface can read and change its audio enhancement
 * settings, and derives from the core's state the image names and title the interface shows.
 * Nearly every property forwards straight to the core, so the core holds the settings and this
 * class adds only derived values. The abstract focus flags, supplied by subclasses, tell the image
 * code which control the user is working with, so the chosen image follows the focused setting.
 * Image names are built from switches, speaker mode and enum values, and StateImageString logs
 * each result through Aodev. One static sound player is shared by all instances.
 */
using System;
using BindableObjectDemo;
using CoreAudDefs;
using DhtWmcRes;
using DhtWmc;
using VistaHwWrapper;
using SH = DhtWmcRes.SH;

namespace DhtWmc.Code
{
    public abstract class FentetiaDeviceBase : BindableObject, IAodevCore
    {
        /// <summary>
        /// The six focus flags are read only by the image code. Each current/last pair is tested
        /// with OR, so either flag being true selects that setting's image over the dimension
        /// image.
        /// </summary>
        public abstract bool DimensionFocusedLast { get; }
        public abstract bool CenterWidthFocusedLast { get; }
        public abstract bool NaturalBassBoostFocusedLast { get; }
        public abstract bool DimensionFocused { get; set; }
        public abstract bool CenterWidthFocused { get; set; }
        public abstract bool NaturalBassBoostFocused { get; set; }


        #region ~ IAodevCore 
        
        /// <summary>
        /// The wrapped device. All settings are read from and written to it, and this class keeps
        /// no copy of them.
        /// </summary>
        private IAodevCore core;

        /// <summary>
        /// Protected, so only subclasses create instances; each supplies the core and the six focus
        /// flags.
        /// </summary>
        protected FentetiaDeviceBase(IAodevCore core) : base()
        {
            this.core = core;
        }

        /// <summary>
        /// Core and the core field are the same object, so members use either one interchangeably.
        /// </summary>
        public IAodevCore Core
        {
            get { return core; }
        }

        /// <summary>
        /// As an IAodevCore this device raises its core's changes; the PropertyChanged of its base
        /// is the user interface's.
        /// </summary>
        event System.ComponentModel.PropertyChangedEventHandler IAodevCore.PropertyChanged
        {
            // A handler added through an IAodevCore reference goes onto the core's event, not this
            // object's own PropertyChanged. It must be removed through the interface as well to
            // reach the same handler list.
            add { core.PropertyChanged += value; }
            remove { core.PropertyChanged -= value; }
        }
        
        public string LogoImageString
        {
            get
            {
                // This reads the static Aodev flag rather than the core's
                // PlatformAtLeastFentetiaHomeTheater, so the logo is the same for every device.
                if (Aodev.PlatformAtLeastFentetiaHomeTheater)
                    return "LogoTheatre";
                else
                    return "LogoSoundRoom";
            }
        }
        
        public bool IsDefaultRenderDevice
        {
            get { return core.IsDefaultRenderDevice; }
        }
        public EnumAodevType DeviceType { get { return Core.DeviceType; } }
        
        public bool PlatformAtLeastFentetiaSoundRoom
        {
            get { return core.PlatformAtLeastFentetiaSoundRoom; }
        }
        public bool PlatformAtLeastFentetiaHomeTheater
        {
            get { return core.PlatformAtLeastFentetiaHomeTheater; }
        }
        public bool SupportsPl2x
        {
            get { return core.SupportsPl2x; }
        }
        public bool SupportsFentetiaSoundSpaceExpander
        {
            get { return core.SupportsFentetiaSoundSpaceExpander; }
        }
        public bool SupportsFentetiaNaturalBass
        {
            get { return core.SupportsFentetiaNaturalBass; }
        }
        public bool SupportsFentetiaHeadphone
        {
            get { return core.SupportsFentetiaHeadphone; }
        }
        public bool SupportsFentetiaDigitalLive
        {
            get { return core.SupportsFentetiaDigitalLive; }
        }
        public bool SupportsPl2xCenterWidth
        {
            get { return core.SupportsPl2xCenterWidth; }
        }
        public bool EnablePl2x
        {
            // The setter only writes through to the core. No change notice for DimensionEnabled or
            // the image names is raised here, so any such notice must come from elsewhere.
            get { return core.EnablePl2x; }
            set { core.EnablePl2x = value; }
        }
        public bool EnableFentetiaSoundSpaceExpander
        {
            get { return core.EnableFentetiaSoundSpaceExpander; }
            set { core.EnableFentetiaSoundSpaceExpander = value; }
        }
        public bool EnableFentetiaNaturalBass
        {
            get { return core.EnableFentetiaNaturalBass; }
            set { core.EnableFentetiaNaturalBass = value; }
        }
        public bool EnableFentetiaHeadphone
        {
            get { return core.EnableFentetiaHeadphone; }
            set { core.EnableFentetiaHeadphone = value; }
        }
        public bool EnableFentetiaDigitalLive
        {
            get { return core.EnableFentetiaDigitalLive; }
            set { core.EnableFentetiaDigitalLive = value; }
        }
        public EnumAodevSpeakerMode SpeakerMode
        {
            get { return core.SpeakerMode; }
        }
        public float Volume
        {
            get { return Core.Volume; }
            set { Core.Volume = value; }
        }
        public bool Mute
        {
            get { return Core.Mute; }
            set { Core.Mute = value; }
        }

        public WAVEFORMATEXTENSIBLE_STRUCT Format
        {
            get { return core.Format; }
            set { core.Format = value; }
        }

        public EnumEndpointFormFactor FormFactor
        {
            get { return core.FormFactor; }
            set { core.FormFactor = value; }
        }

        public string DeviceDescription
        {
            get { return core.DeviceDescription; }
            set { core.DeviceDescription = value; }
        }

        public string FriendlyName
        {
            get { return core.FriendlyName; }
            set { core.FriendlyName = value; }
        }

        public string Id
        {
            get { return core.Id; }
            set { core.Id = value; }
        }

        public EnumFentetiaPLIIxDimension Dimension
        {
            get { return Core.Dimension; }
            set { Core.Dimension = value; }
        }

        public bool IsHeadphones
        {
            get { return core.IsHeadphones; }
        }

        public bool IsSpdifOut
        {
            get { return core.IsSpdifOut; }
        }

        public bool IsHdmiOut
        {
            get { return core.IsHdmiOut; }
        }

        public bool IsSpeakers4
        {
            get { return core.IsSpeakers4; }
        }

        public bool IsSpeakers5_1
        {
            get { return core.IsSpeakers5_1; }
        }

        public bool IsSpeakers7_1
        {
            get { return core.IsSpeakers7_1; }
        }

        public bool IsSpeakersStereo
        {
            get { return core.IsSpeakersStereo; }
        }

        #endregion

        #region ~ My Additions

        public EnumFentetiaPLIIxCenterWidth CenterWidth
        {
            get { return Core.CenterWidth; }
            set { Core.CenterWidth = value; }
        }

        public EnumNatBassBoost NaturalBassBoost
        {
            get { return Core.NaturalBassBoost; }
            set { Core.NaturalBassBoost = value; }
        }


        #region ~ UI-specific convenience stuff:
        
        public bool ShowDimension
        {
            // Visibility depends only on support, while DimensionEnabled also needs a switch
            // turned on. A control can therefore be shown yet disabled, for example when PL2x is
            // supported but off and Digital Live is off.
            get { return Core.SupportsPl2x; }
        }

        /// <summary>
        /// Both the dimension and center-width controls are active when either PL2x or Fentetia
        /// Digital Live is both supported and switched on.
        /// </summary>
        public bool DimensionEnabled
        {
            get
            {
                // Example: PL2x unsupported, but Digital Live supported and enabled, gives true
                // through the second operand.
                return ((Core.SupportsPl2x && Core.EnablePl2x)
                || (Core.SupportsFentetiaDigitalLive && Core.EnableFentetiaDigitalLive));
            }
        }

        public bool ShowCenterWidth
        {
            // Visibility uses its own center-width support flag. The enabled state, however,
            // reuses the dimension rule.
            get { return Core.SupportsPl2xCenterWidth; }
        }

        public bool CenterWidthEnabled
        {
            // Because this returns DimensionEnabled, the center-width and dimension controls
            // always turn on and off together.
            get { return DimensionEnabled; }
        }
        
        #region ~ Images!

        /// <summary>
        /// Main image string
        /// </summary>
        public string StateImageString
        {
            // The checks run in order: headphones first, then speakers (or HDMI when Aodev treats it
            // like speakers), then Fentetia Digital Live. If none match, the empty string is logged
            // and returned.
            get
            {
                // IsHeadphones is tested before DeviceType, so a headphone device gets headphone
                // images even when its type is Speakers.
                string img = "";
                // Headphones
                if (Core.IsHeadphones)
                    img = GetHeadphoneImage();

                // Speakers, or HDMI treated like speakers
                else if (EnumAodevType.Speakers == Core.DeviceType
                    || (EnumAodevType.Hdmi == Core.DeviceType && Aodev.TreatHdmiLikeSpeakers))
                    img = GetSpeakerImage();

                else if (Core.SupportsFentetiaDigitalLive)
                {
                    bool liveOn = Core.EnableFentetiaDigitalLive;
                    if (liveOn)
                    {
                        // The image suffix is the enum's integer value plus one, so a value of 0
                        // gives "Fentetia5_1Dimension1". On this path the 5_1 names are used whatever
                        // the speaker mode.
                        img = string.Format("Fentetia5_1Dimension{0}", (int)Core.Dimension + 1);
                        // Only center-width focus switches away from the dimension image on this
                        // path; the bass boost focus flags are not consulted here.
                        if (CenterWidthFocused || CenterWidthFocusedLast)
                            img = string.Format("Fentetia5_1Center{0}", (int)Core.CenterWidth + 1);
                    }
                    else img = @"Fentetia5_1Pl2Off";
                }
                // The name is logged on every read, which happens each time a binding queries this
                // property.
                Aodev.LogPropAfter(img);
                return img;
            }
        }

        /// <summary>
        /// Fentetia5_1Dimension1 thru Fentetia5_1Dimension3
        /// Fentetia5_1Center1 thru Fentetia5_1Center5
        /// Fentetia5_1Pl2Off
        /// Fentetia5_1NatBass1 thru Fentetia5_1NatBass3
        /// (7.1 uses the same names with 7_1 in place of 5_1)
        /// </summary>
        /// <returns></returns>
        public string GetSpeakerImage()
        {
            // The placeholder is what comes back when no branch below assigns a name. Example:
            // Surround5_1 mode on a core without PL2x support returns "Unknown speaker image".
            string img = "Unknown speaker image";

            // A speakers device whose mode reports Headphones uses the headphone images instead of
            // speaker images.
            if (Core.SpeakerMode == EnumAodevSpeakerMode.Headphones)
            {
                return GetHeadphoneImage();
            }

            if (Core.SpeakerMode == EnumAodevSpeakerMode.Stereo)
            {
                // Stereo
                if (Core.EnableFentetiaSoundSpaceExpander)
                {
                    // Example: SSE on, natural bass on and a boost enum value of 2 give
                    // "FentetiaStereoSseOnNatBass3".
                    if (Core.EnableFentetiaNaturalBass)
                        img = string.Format("FentetiaStereoSseOnNatBass{0}", (int)Core.NaturalBassBoost + 1);
                    else
                        img = @"FentetiaStereoSseOnNatBassOff";
                }
                else
                {
                    if (Core.EnableFentetiaNaturalBass)
                        img = string.Format("FentetiaStereoSseOffNatBass{0}", (int)Core.NaturalBassBoost + 1);
                    else
                        img = @"FentetiaStereoSseOffNatBassOff";
                }
            }
            else if (Core.SupportsPl2x)  // Quad & 5.1 & 7.1
            {

                // Quad ignores the focus flags and natural bass entirely. Only the PL2x switch and
                // the dimension value pick its image.
                if (Core.SpeakerMode == EnumAodevSpeakerMode.Quad)
                {
                    if (Core.EnablePl2x)
                        img = string.Format("Fentetia4_0Dimension{0}", (int)Core.Dimension + 1);
                    else
                        img = @"Fentetia4_0Pl2Off";
                }
                else if (Core.SpeakerMode == EnumAodevSpeakerMode.Surround5_1)
                    img = GetImageString5_1_or_7_1(false);

                else if (Core.SpeakerMode == EnumAodevSpeakerMode.Surround7_1)
                    img = GetImageString5_1_or_7_1(true);

            }
            return img ;
        }

        private string GetImageString5_1_or_7_1(bool b7_1)
        {
            string d;
            // With PL2x on, the order of priority is dimension focus, then center-width focus,
            // then bass boost focus. If nothing is focused, the dimension name set first is kept.
            // Example: PL2x on, center width focused, CenterWidth value 3 give
            // "Fentetia5_1Center4".
            if (Core.EnablePl2x)
            {
                d = string.Format("Fentetia5_1Dimension{0}", (int)Core.Dimension + 1);
                if (DimensionFocused || DimensionFocusedLast)
                    d = string.Format("Fentetia5_1Dimension{0}", (int)Core.Dimension + 1);
                else if (CenterWidthFocused || CenterWidthFocusedLast)
                    d = string.Format("Fentetia5_1Center{0}", (int)Core.CenterWidth + 1);
                else if (NaturalBassBoostFocused || NaturalBassBoostFocusedLast)
                {
                    // Within bass boost focus, a switched-off natural bass falls back to the
                    // dimension image, since PL2x is known to be on in this branch.
                    if (Core.EnableFentetiaNaturalBass)
                        d = string.Format("Fentetia5_1NatBass{0}", (int)Core.NaturalBassBoost + 1);
                    else if (Core.EnablePl2x)
                        d = string.Format("Fentetia5_1Dimension{0}", (int)Core.Dimension + 1);
                    else
                        d = @"Fentetia5_1NatBassOff";
                }
            }
            else if (Core.EnableFentetiaNaturalBass)
            {
                // With PL2x off and natural bass on, the bass image is used whatever the focus
                // flags say.
                d = string.Format("Fentetia5_1NatBass{0}", (int)Core.NaturalBassBoost + 1);
            }
            else
            {
                d = @"Fentetia5_1Pl2Off";
            }
            // Names are always built with 5_1 and rewritten for 7.1, so "Fentetia5_1Center2" becomes
            // "Fentetia7_1Center2".
            if (b7_1)
                d = d.Replace("5_1", "7_1");
            return d;
        }

        /// <summary>
        /// FentetiaHpOnNatBass1 thru FentetiaHpOnNatBass3
        /// FentetiaHpOffNatBass1 thru FentetiaHpOffNatBass3
        /// FentetiaHpOnNatBassOff
        /// FentetiaHpOffNatBassOff
        /// </summary>
        public string GetHeadphoneImage()
        {
            string img;
            // Two switches give four outcomes, and the boost value appears in the name only when
            // natural bass is on. Example: headphone processing off, bass on, boost value 0 give
            // "FentetiaHpOffNatBass1".
            if (Core.EnableFentetiaHeadphone)
            {
                // Fentetia HP ON
                if (Core.EnableFentetiaNaturalBass)
                    img = string.Format("FentetiaHpOnNatBass{0}", (int)Core.NaturalBassBoost + 1);
                else
                    img = @"FentetiaHpOnNatBassOff";
            }
            else
            {
                // Fentetia HP OFF
                if (Core.EnableFentetiaNaturalBass)
                    img = string.Format("FentetiaHpOffNatBass{0}", (int)Core.NaturalBassBoost + 1);
                else
                    img = @"FentetiaHpOffNatBassOff";
            }
            return img;
        }
        
        #endregion

        public string Title
        {
            get
            {
                // The first matching flag wins, so a core reporting both stereo speakers and
                // headphones gets the stereo title. The order of these tests therefore decides the
                // result.
                if (Core.IsSpeakersStereo)
                    return SH.Title_Speakers_2;
                if (Core.IsHeadphones)
                    return SH.Title_HeadPhones;
                if (Core.IsSpeakers4)
                    return SH.Title_Speakers_4;
                if (Core.IsSpeakers5_1)
                    return SH.Title_Speakers_5_1;
                if (Core.IsSpeakers7_1)
                    return SH.Title_Speakers_7_1;
                if (Core.IsSpdifOut)
                    return SH.Title_SPDIF;
                if (Core.IsHdmiOut)
                    return SH.Title_HDMI;
                // This fallback is a literal string rather than a value taken from SH.
                return "Unknown Device";
            }
        }
        public override string ToString()
        {
            // Returning Title means anything that shows this object as text displays the device
            // title.
            return Title;
        }
        #endregion
        #endregion
        #region ~ More image stuff (Opaque version of above)

        /// <summary>
        /// Returns the all-off image for the current device, using the same device tests as
        /// StateImageString but ignoring every switch and value. Unlike StateImageString, the
        /// result is not logged, and the 7.1 name is given directly rather than rewritten from 5_1.
        /// </summary>
        public string StateImageOffString
        {
            get
            {
                string d = string.Empty;
                
                if (Core.IsHeadphones)
                    d = @"FentetiaHpOffNatBassOff";
                else if (EnumAodevType.Speakers == Core.DeviceType ||
                    (EnumAodevType.Hdmi == Core.DeviceType && Aodev.TreatHdmiLikeSpeakers))
                {
                    switch (Core.SpeakerMode)
                    {
                        case EnumAodevSpeakerMode.Headphones:
                            d = @"FentetiaHpOffNatBassOff";
                            break;

                        case EnumAodevSpeakerMode.Stereo:
                            d = @"FentetiaStereoSseOffNatBassOff";
                            break;

                        case EnumAodevSpeakerMode.Quad:
                            d = @"Fentetia4_0Pl2Off";
                            break;

                        case EnumAodevSpeakerMode.Surround5_1:
                            d = @"Fentetia5_1Pl2Off";
                            break;

                        case EnumAodevSpeakerMode.Surround7_1:
                            d = @"Fentetia7_1Pl2Off";
                            break;
                        // Any other speaker mode leaves the empty string.
                        default:
                            break;
                    }
                }
                else if (Core.SupportsFentetiaDigitalLive)
                    d = @"Fentetia5_1Pl2Off";
                    
                return d;
            }
        }


        #endregion

        public bool PlayAudioFile()
        {
            // The file is played through Aodev, keyed by the core's Id, and Aodev's result is
            // returned unchanged.
            return Aodev.PlayAudioFile(Core.Id);
        }

        /// <summary>
        /// Static, so a single WSounds is created with the class and shared by every device
        /// instance.
        /// </summary>
        private static WSounds soundPlayer = new WSounds();
        public static WSounds SoundPlayer { get { return soundPlayer; } }
    }
}
