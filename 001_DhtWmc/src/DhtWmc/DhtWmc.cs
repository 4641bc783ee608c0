/*
 * Exposes one audio output's Fentetia settings to Media Center markup as images, flags, indexes
 * and alpha values, through one singleton helper per output kind. Each concrete helper finds its
 * wrapper lazily through MyHardware: the VistaHwWrapper singleton for that output, or a stub
 * object when real devices are not required and none was found. HelperSpeaker converts between
 * hardware enum values and 0-based indexes that pick images from per-layout arrays and drive
 * per-index properties. Every hardware access sits in a try/catch that sets
 * ErrorHadwareCommunication, which shows a driver-error dialog the first time, and then returns a
 * fallback value.
 */
using System;
using System.IO;
using Microsoft.MediaCenter;
using Microsoft.MediaCenter.UI;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Collections;

using DhtWmcRes;
using VistaHwWrapper;
using CoreAudDefs;
using STACAPILib;

namespace DhtWmc
{
    /// <summary>
    /// Shared base of the three helpers. Subclasses supply the images, the cached hardware wrapper
    /// and the meaning of EnableFentetiaTechnology; this class adds error reporting and the test
    /// sound.
    /// </summary>
    public abstract class HelperBase
    {
        protected bool localChange;

        public abstract Microsoft.MediaCenter.UI.Image Logo { get; }
        public abstract Microsoft.MediaCenter.UI.Image LogoDisabled { get; }
        public abstract Microsoft.MediaCenter.UI.Image LogoColored { get; }
        public abstract Microsoft.MediaCenter.UI.Image ImageTechnologyEnabled { get; }
        public abstract Microsoft.MediaCenter.UI.Image ImageTechnologyDisabled { get; }
        /// <summary>
        /// Reading this goes through EnableFentetiaTechnology, so it queries the device on every read.
        /// A failed read can raise the driver-error popup.
        /// </summary>
        public Microsoft.MediaCenter.UI.Image ImageTechnology
        {
            get
            {
                if (!EnableFentetiaTechnology)
                    return ImageTechnologyDisabled;
                return ImageTechnologyEnabled;
            }
        }
        public abstract string MoreInfo { get; }
        public abstract bool EnableFentetiaTechnology { get; set; }
        public bool LocalChange { get { return localChange; } set { localChange = value; } }

        /// <summary>
        /// Clearing the cache makes the next MyHardware read in a subclass repeat the lookup and
        /// the stub fallback. Speakers_7_1 keeps its own static Instance, so that lookup returns
        /// the same object unless Speakers_7_1.Instance is also reset.
        /// </summary>
        public void ResetMyHardware()
        {
            MyHardware = null;
        }

        public abstract VistaHwWrapper.Aodev MyHardware { get; set; }

        /// <summary>
        /// Reading this runs the subclass's lazy lookup. When Aodev.UseRealDevices is false a stub
        /// is put in place of a missing device, so this is true even with no hardware present.
        /// </summary>
        public bool HardwareFound
        {
            get { return MyHardware != null; }
        }

        /// <summary>
        /// One-shot latch. Only the first time ErrorHadwareCommunication is set to true does the
        /// setter raise the dialog. Later errors only set the flag, and setting it back to false
        /// does not re-arm the dialog. The latch is per instance, and each helper is a singleton.
        /// </summary>
        private bool firstHardwareError = true;
        private bool errorHadwareCommunication = false;
        public bool ErrorHadwareCommunication
        {
            get { return errorHadwareCommunication; }
            set
            {
                errorHadwareCommunication = value;
                if (errorHadwareCommunication && firstHardwareError)
                {
                    firstHardwareError = false;

                    // Display a generic popup using the custom error string resource
                    DisplayMessageBox(DhtWmcRes.SH.MsgAudioDriverError);
                }
            }
        }

        /// <summary>
        /// With no host or environment the message is only passed to LogLine. The 5 and true are
        /// the Media Center Dialog timeout in seconds and its modal flag.
        /// </summary>
        protected void DisplayMessageBox(string msg)
        {
            if (Class1.Host != null && Class1.Host.MediaCenterEnvironment != null)
            {
                Class1.Host.MediaCenterEnvironment.Dialog(msg, "", DialogButtons.Ok, 5, true);
            }
            else
            {
                LogLine("Failed to display message box");
            }
        }

        /// <summary>
        /// In WASAPI mode the soundmark file is played through Aodev.ca on this helper's device id.
        /// Any exception there, including the NullReferenceException thrown when MyHardware is
        /// null, falls back to the WAV file through PlaySound. In every other mode the WAV file is
        /// played directly.
        /// </summary>
        public void PlayTestSound()
        {
            char directorySep = Path.DirectorySeparatorChar;
            String strDirectorySep = directorySep.ToString();
            String programFilesFolder64bit = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + strDirectorySep;
            String installPath = programFilesFolder64bit + @"\Fentetia\Fentetia Home Theater\Sound Files\";

            String audioTestMPEG = "DHT_Test_Soundmark_16";
            String audioTestMPEGFilePath = installPath + audioTestMPEG;
            
            String audioTestNativeWav = "DHT_Test_Soundmark_16_44100.WAV";
            String audioTestNativeWavFilePath = installPath + audioTestNativeWav;

            if (Aodev.EnumPlaybackMode.Wasapi == Aodev.PlaybackMode)
            {
                try
                {
                    Aodev.ca.PlayAudioFile( audioTestMPEGFilePath, MyHardware.DeviceCore.Id);
                }
                catch (Exception ex)
                {
                    Aodev.LogLine(ex.ToString());
                    PlayWithPlaySound(audioTestNativeWavFilePath);
                }
            }
            else
            {
                PlayWithPlaySound(audioTestNativeWavFilePath);
            }
        }

        /// <summary>
        /// SND_FILENAME makes the string a file path, and SND_ASYNC returns right away instead of
        /// waiting for the sound to end. The bool result of PlaySound is ignored.
        /// </summary>
        static void PlayWithPlaySound(String sFile)
        {
            WSounds sp = new WSounds();
            sp.Play(sFile, WSounds.SND_FILENAME | WSounds.SND_ASYNC);
        }

        public static void LogLine(Exception e)
        {
            LogLine(e.ToString());
        }

        public static void LogLine(string msg)
        {
            if (!Logging) return;
        }
        static bool Logging
        {
            get
            {
                return false;
            }
        }
    }











    /// <summary>
    /// Thin P/Invoke wrapper over the Win32 PlaySound function in winmm. The constants are the
    /// Win32 SND_* flag values.
    /// </summary>
    public class WSounds
    {
        public static readonly int SND_FILENAME = 0x00020000;
        public static readonly int SND_ASYNC = 0x0001;
        public static readonly int SND_PURGE = 0x0040;

        [DllImport("WinMM.dll", EntryPoint = "PlaySound")]
        public static extern bool PlaySound(String fname, Int32 Mod, Int32 flag);

        public void Play(String fname, Int32 SoundFlags)
        {
            PlaySound(fname, 0, SoundFlags);
        }

        /// <summary>
        /// A null sound name asks PlaySound to stop sounds this process started.
        /// </summary>
        public void StopPlay()
        {
            PlaySound(null, 0, SND_PURGE);
        }
    }


    /// <summary>
    /// Shared by the 5.1 and 7.1 helpers. A subclass constructor must assign dimensionImages (7
    /// entries) and centerWidthImages (8 entries) before any image property is read, because the
    /// indexes 0..6 and 0..7 are used on those arrays directly.
    /// </summary>
    public abstract class HelperSpeaker : HelperBase
    {
        /// <summary>
        /// Hashtable keys are the boxed enum values and its values are boxed ints, so reads cast
        /// with (int). If the device reports a value that is not in the map, the lookup gives null,
        /// the cast throws, and the getter's catch turns that into index 0 plus the error flag.
        /// </summary>
        private Hashtable mapEnumToDimensionIndex = new Hashtable();
        private Hashtable mapEnumToCenterWidthIndex = new Hashtable();
        protected Microsoft.MediaCenter.UI.Image[] dimensionImages;
        protected Microsoft.MediaCenter.UI.Image[] centerWidthImages;

        /// <summary>
        /// One token per valid index, 7 for dimension and 8 for center width, matching the image
        /// arrays and the enum arrays below. The getters hand out these arrays themselves.
        /// </summary>
        private string[] dimensionValidIndexes = { "d0", "d1", "d2", "d3", "d4", "d5", "d6" };
        private string[] centerWidthValidIndexes = { "c0", "c1", "c2", "c3", "c4", "c5", "c6", "c7" };

        /// <summary>
        /// Index-to-enum table, the inverse of mapEnumToDimensionIndex. Setting DimensionIndex = 2
        /// writes DIMENSION_MINUS_1, and reading DIMENSION_MINUS_1 back gives 2. The two tables
        /// must stay in the same order.
        /// </summary>
        CoreAudDefs.EnumFentetiaPLIIxDimension[] pEnumValuesDimension = {
              CoreAudDefs.EnumFentetiaPLIIxDimension.DIMENSION_MINUS_3
              , CoreAudDefs.EnumFentetiaPLIIxDimension.DIMENSION_MINUS_2
              , CoreAudDefs.EnumFentetiaPLIIxDimension.DIMENSION_MINUS_1
              , CoreAudDefs.EnumFentetiaPLIIxDimension.DIMENSION_ZERO
              , CoreAudDefs.EnumFentetiaPLIIxDimension.DIMENSION_PLUS_1
              , CoreAudDefs.EnumFentetiaPLIIxDimension.DIMENSION_PLUS_2
              , CoreAudDefs.EnumFentetiaPLIIxDimension.DIMENSION_PLUS_3 };

        CoreAudDefs.EnumFentetiaPLIIxCenterWidth[] pEnumValuesCenterWidth = {
              CoreAudDefs.EnumFentetiaPLIIxCenterWidth.CWIDTH_0
              , CoreAudDefs.EnumFentetiaPLIIxCenterWidth.CWIDTH_1
              , CoreAudDefs.EnumFentetiaPLIIxCenterWidth.CWIDTH_2
              , CoreAudDefs.EnumFentetiaPLIIxCenterWidth.CWIDTH_3
              , CoreAudDefs.EnumFentetiaPLIIxCenterWidth.CWIDTH_4
              , CoreAudDefs.EnumFentetiaPLIIxCenterWidth.CWIDTH_5
              , CoreAudDefs.EnumFentetiaPLIIxCenterWidth.CWIDTH_6
              , CoreAudDefs.EnumFentetiaPLIIxCenterWidth.CWIDTH_7 };

        /// <summary>
        /// Fills the enum-to-index maps. Each entry must agree with the position of the same enum
        /// value in pEnumValuesDimension or pEnumValuesCenterWidth, or a value written by index
        /// reads back as a different index.
        /// </summary>
        protected HelperSpeaker()
        {
            mapEnumToDimensionIndex[CoreAudDefs.EnumFentetiaPLIIxDimension.DIMENSION_MINUS_3] = 0;
            mapEnumToDimensionIndex[CoreAudDefs.EnumFentetiaPLIIxDimension.DIMENSION_MINUS_2] = 1;
            mapEnumToDimensionIndex[CoreAudDefs.EnumFentetiaPLIIxDimension.DIMENSION_MINUS_1] = 2;
            mapEnumToDimensionIndex[CoreAudDefs.EnumFentetiaPLIIxDimension.DIMENSION_ZERO] = 3;
            mapEnumToDimensionIndex[CoreAudDefs.EnumFentetiaPLIIxDimension.DIMENSION_PLUS_1] = 4;
            mapEnumToDimensionIndex[CoreAudDefs.EnumFentetiaPLIIxDimension.DIMENSION_PLUS_2] = 5;
            mapEnumToDimensionIndex[CoreAudDefs.EnumFentetiaPLIIxDimension.DIMENSION_PLUS_3] = 6;

            mapEnumToCenterWidthIndex[CoreAudDefs.EnumFentetiaPLIIxCenterWidth.CWIDTH_0] = 0;
            mapEnumToCenterWidthIndex[CoreAudDefs.EnumFentetiaPLIIxCenterWidth.CWIDTH_1] = 1;
            mapEnumToCenterWidthIndex[CoreAudDefs.EnumFentetiaPLIIxCenterWidth.CWIDTH_2] = 2;
            mapEnumToCenterWidthIndex[CoreAudDefs.EnumFentetiaPLIIxCenterWidth.CWIDTH_3] = 3;
            mapEnumToCenterWidthIndex[CoreAudDefs.EnumFentetiaPLIIxCenterWidth.CWIDTH_4] = 4;
            mapEnumToCenterWidthIndex[CoreAudDefs.EnumFentetiaPLIIxCenterWidth.CWIDTH_5] = 5;
            mapEnumToCenterWidthIndex[CoreAudDefs.EnumFentetiaPLIIxCenterWidth.CWIDTH_6] = 6;
            mapEnumToCenterWidthIndex[CoreAudDefs.EnumFentetiaPLIIxCenterWidth.CWIDTH_7] = 7;
        }

        /// <summary>
        /// For speaker outputs the generic technology switch is the ProLogic II enable, so
        /// ImageTechnology follows this flag.
        /// </summary>
        public override bool EnableFentetiaTechnology
        {
            get { return ProLogicIIEnabled; }
            set { ProLogicIIEnabled = value; }
        }

        /// <summary>
        /// If the device call throws, including when MyHwTyped is null, the getter reports true so
        /// the UI keeps showing the enabled state. The setter just drops the write.
        /// </summary>
        public bool ProLogicIIEnabled
        {
            get 
            {
                try
                {
                    return this.MyHwTyped.ProLogicIIEnabled;
                }
                catch (Exception e)
                {
                    ErrorHadwareCommunication = true;
                    LogLine(e);
                    return true;
                }
            }
            set 
            {
                try
                {
                    this.MyHwTyped.ProLogicIIEnabled = value;
                }
                catch (Exception e)
                {
                    ErrorHadwareCommunication = true;
                    LogLine(e);
                }
            }
        }

        /// <summary>
        /// Returns 0..6. Any failure gives 0, the DIMENSION_MINUS_3 slot. In the setter, a value
        /// outside 0..6 throws IndexOutOfRangeException inside the try, so it is flagged as a
        /// hardware error and nothing is written.
        /// </summary>
        public int DimensionIndex
        {
            get
            {
                int dimensionIndex = 0;
                try
                {
                    dimensionIndex = (int) mapEnumToDimensionIndex[this.MyHwTyped.Dimension];
                }
                catch (Exception e)
                {
                    ErrorHadwareCommunication = true;
                    LogLine(e);
                }
                return dimensionIndex;
            }
            set
            {
                try
                {
                    this.MyHwTyped.Dimension = pEnumValuesDimension[value];
                }
                catch (Exception e)
                {
                    ErrorHadwareCommunication = true;
                    LogLine(e);
                }
            }
        }

        /// <summary>
        /// Each read queries the device again through DimensionIndex. On failure it shows the first
        /// image.
        /// </summary>
        public Microsoft.MediaCenter.UI.Image DimensionImage
        {
            get { return dimensionImages[DimensionIndex]; }
        }

        /// <summary>
        /// One flag per index so markup can bind each choice separately. Each flag reads the device
        /// again on every evaluation.
        /// </summary>
        public bool DimensionIndexEquals0
        {
            get { return (0 == DimensionIndex); }
        }

        public bool DimensionIndexEquals1
        {
            get { return (1 == DimensionIndex); }
        }

        public bool DimensionIndexEquals2
        {
            get { return (2 == DimensionIndex); }
        }

        public bool DimensionIndexEquals3
        {
            get { return (3 == DimensionIndex); }
        }

        public bool DimensionIndexEquals4
        {
            get { return (4 == DimensionIndex); }
        }

        public bool DimensionIndexEquals5
        {
            get { return (5 == DimensionIndex); }
        }

        public bool DimensionIndexEquals6
        {
            get { return (6 == DimensionIndex); }
        }


        /// <summary>
        /// The selected index is drawn fully opaque (1.0) and every other index at 0.3.
        /// </summary>
        public float DimensionIndexEquals0Alpha
        {
            get { return (0 == DimensionIndex) ? 1.0f : 0.3f; }
        }

        public float DimensionIndexEquals1Alpha
        {
            get { return (1 == DimensionIndex) ? 1.0f : 0.3f; }
        }

        public float DimensionIndexEquals2Alpha
        {
            get { return (2 == DimensionIndex) ? 1.0f : 0.3f; }
        }

        public float DimensionIndexEquals3Alpha
        {
            get { return (3 == DimensionIndex) ? 1.0f : 0.3f; }
        }

        public float DimensionIndexEquals4Alpha
        {
            get { return (4 == DimensionIndex) ? 1.0f : 0.3f; }
        }

        public float DimensionIndexEquals5Alpha
        {
            get { return (5 == DimensionIndex) ? 1.0f : 0.3f; }
        }

        public float DimensionIndexEquals6Alpha
        {
            get { return (6 == DimensionIndex) ? 1.0f : 0.3f; }
        }
        /// <summary>
        /// Same pattern as DimensionIndex over 0..7. A failure gives 0 (CWIDTH_0), and an
        /// out-of-range set value is caught and flagged instead of written.
        /// </summary>
        public int CenterWidthIndex
        {
            get
            {
                int centerWidthIndex = 0;
                try
                {
                    centerWidthIndex = (int) mapEnumToCenterWidthIndex[this.MyHwTyped.CenterWidth];
                }
                catch (Exception e)
                {
                    ErrorHadwareCommunication = true;
                    LogLine(e);
                }
                return centerWidthIndex;
            }
            set
            {
                try
                {
                    this.MyHwTyped.CenterWidth 
                        = pEnumValuesCenterWidth[value];
                }
                catch (Exception e)
                {
                    ErrorHadwareCommunication = true;
                    LogLine(e);
                }
            }
        }

        public Microsoft.MediaCenter.UI.Image CenterWidthImage
        {
            get { return centerWidthImages[CenterWidthIndex]; }
        }

        public bool CenterWidthIndexEquals0
        {
            get { return (0 == CenterWidthIndex); }
        }

        public bool CenterWidthIndexEquals1
        {
            get { return (1 == CenterWidthIndex); }
        }

        public bool CenterWidthIndexEquals2
        {
            get { return (2 == CenterWidthIndex); }
        }

        public bool CenterWidthIndexEquals3
        {
            get { return (3 == CenterWidthIndex); }
        }

        public bool CenterWidthIndexEquals4
        {
            get { return (4 == CenterWidthIndex); }
        }

        public bool CenterWidthIndexEquals5
        {
            get { return (5 == CenterWidthIndex); }
        }

        public bool CenterWidthIndexEquals6
        {
            get { return (6 == CenterWidthIndex); }
        }

        public bool CenterWidthIndexEquals7
        {
            get { return (7 == CenterWidthIndex); }
        }

        /// <summary>
        /// Unlike the index properties, a failed read reports true rather than the first choice.
        /// </summary>
        public bool PanoramaEnabled
        {
            get
            {
                bool panoramaEnabled = true;
                try
                {
                    panoramaEnabled = this.MyHwTyped.PanoramaEnabled;
                }
                catch (Exception e)
                {
                    ErrorHadwareCommunication = true;
                    LogLine(e);
                }
                return panoramaEnabled;
            }
            set
            {
                try
                {
                    this.MyHwTyped.PanoramaEnabled = value;
                }
                catch (Exception e)
                {
                    ErrorHadwareCommunication = true;
                    LogLine(e);
                }
            }
        }

        public string[] DimensionValidIndexes
        {
            get { return dimensionValidIndexes; }
        }

        public string[] CenterWidthValidIndexes
        {
            get { return centerWidthValidIndexes; }
        }

        /// <summary>
        /// The as cast yields null when MyHardware is missing or is not a SpeakersCommon. Every
        /// accessor above then throws NullReferenceException inside its try and takes the error
        /// path.
        /// </summary>
        public SpeakersCommon MyHwTyped
        {
            get
            {
                return MyHardware as SpeakersCommon;
            }
        }
    }

    /// <summary>
    /// Singleton helper for a 7.1 speaker output, using the 7.1 image sets and the ProLogic IIx
    /// logos.
    /// </summary>
    public class HelperSpeaker7_1 : HelperSpeaker
    {
        private VistaHwWrapper.Aodev myHw;

        /// <summary>
        /// Runs during static initialization of instance. It relies on dimensionImages7_1 and
        /// centerWidthImages7_1 already being set.
        /// </summary>
        private HelperSpeaker7_1() 
        {
            Utils.LoggingEnabled = true;
            dimensionImages = dimensionImages7_1;
            centerWidthImages = centerWidthImages7_1;
        }

        public static HelperSpeaker7_1 Instance
        {
            get { return instance; }
        }

        public override Microsoft.MediaCenter.UI.Image Logo
        {
            get { return logo; }
        }

        public override Microsoft.MediaCenter.UI.Image LogoDisabled
        {
            get { return logoDisabled; }
        }

        public override Microsoft.MediaCenter.UI.Image LogoColored
        {
            get { return logoColored; }
        }

        /// <summary>
        /// The enabled image is the current dimension image, so ImageTechnology changes with the
        /// dimension setting and reads the device again.
        /// </summary>
        public override Microsoft.MediaCenter.UI.Image ImageTechnologyEnabled
        {
            get { return DimensionImage; }
        }

        public override Microsoft.MediaCenter.UI.Image ImageTechnologyDisabled
        {
            get { return imageTechnologyDisabled; }
        }

        public override string MoreInfo
        {
            get { return HwHelper.MoreInfoPl2x; }
        }

        /// <summary>
        /// The lookup runs only while nothing is cached. If Speakers_7_1.Instance throws or finds
        /// no device, and UseRealDevices is false, a stub is cached instead. If UseRealDevices is
        /// true the result stays null and the lookup repeats on every read.
        /// </summary>
        public override VistaHwWrapper.Aodev MyHardware
        {
            get
            {
                if (myHw == null)
                {
                    try
                    {
                        myHw = VistaHwWrapper.Speakers_7_1.Instance;
                    }
                    catch (Exception e)
                    {
                        HelperBase.LogLine(e);
                        myHw = null;
                    }
                    if ((!VistaHwWrapper.Aodev.UseRealDevices) && (myHw == null))
                    {
                        myHw = new VistaHwWrapper.Speakers_7_1Stubs();
                    }
                }
                return myHw;
            }
            set
            {
                myHw = value;
            }
        }

        static Microsoft.MediaCenter.UI.Image[] dimensionImages7_1 = {
            new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/D7_1")
            , new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/D7_2")
            , new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/D7_3")
            , new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/D7_4")
            , new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/D7_5")
            , new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/D7_6")
            , new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/D7_7")};

        static Microsoft.MediaCenter.UI.Image[] centerWidthImages7_1 = {
            new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/C7_1")
            , new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/C7_2")
            , new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/C7_3")
            , new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/C7_4")
            , new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/C7_5")
            , new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/C7_6")
            , new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/C7_7")
            , new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/C7_8")};

        /// <summary>
        /// Static fields initialize in declaration order. The image arrays above are therefore set
        /// before this constructor copies them. Declaring instance before them would leave
        /// dimensionImages and centerWidthImages null.
        /// </summary>
        static HelperSpeaker7_1 instance = new HelperSpeaker7_1();

        static Microsoft.MediaCenter.UI.Image logo = new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/LogoProLogicIIx");
        static Microsoft.MediaCenter.UI.Image logoDisabled = new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/LogoProLogicIIx_gray");
        static Microsoft.MediaCenter.UI.Image logoColored = new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/LogoProLogicIIx_color");
        static Microsoft.MediaCenter.UI.Image imageTechnologyDisabled = new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/Pl2xOff");
    }

    /// <summary>
    /// Singleton helper for the virtual-speaker output. Its images are instance fields, so they are
    /// set during construction and do not depend on static field order.
    /// </summary>
    public class HelperAudioOut : HelperBase
    {
        private VistaHwWrapper.Aodev myHw;

        protected HelperAudioOut() { }

        public static HelperAudioOut Instance
        {
            get { return instance; }
        }

        public override Microsoft.MediaCenter.UI.Image Logo
        {
            get { return logo; }
        }

        public override Microsoft.MediaCenter.UI.Image LogoDisabled
        {
            get { return logoDisabled; }
        }

        public override Microsoft.MediaCenter.UI.Image LogoColored
        {
            get { return logoColored; }
        }

        public override Microsoft.MediaCenter.UI.Image ImageTechnologyEnabled
        {
            get { return imageTechnologyEnabled; }
        }

        public override Microsoft.MediaCenter.UI.Image ImageTechnologyDisabled
        {
            get { return imageTechnologyDisabled; }
        }

        public override string MoreInfo
        {
            get { return HwHelper.MoreInfoVirtualSpeaker; }
        }

        /// <summary>
        /// The switch maps to EnableFentetiaVirtualSpeakers. A failed read, including a null
        /// MyHwTyped, reports true and raises the error flag. A failed write is dropped.
        /// </summary>
        public override bool EnableFentetiaTechnology
        {
            get
            {
                try
                {
                    return MyHwTyped.EnableFentetiaVirtualSpeakers;
                }
                catch (Exception e)
                {
                    ErrorHadwareCommunication = true;
                    LogLine(e);
                    return true;
                }
            }
            set
            {
                try
                {
                    MyHwTyped.EnableFentetiaVirtualSpeakers = value;
                }
                catch (Exception e)
                {
                    ErrorHadwareCommunication = true;
                    LogLine(e);
                }
            }
        }


        private Microsoft.MediaCenter.UI.Image logo = new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/LogoVirtualSpeaker");
        private Microsoft.MediaCenter.UI.Image logoDisabled = new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/LogoVirtualSpeaker_gray");
        private Microsoft.MediaCenter.UI.Image logoColored = new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/LogoVirtualSpeaker_color");
        private Microsoft.MediaCenter.UI.Image imageTechnologyEnabled = new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/VirtualSpeakerOn");
        private Microsoft.MediaCenter.UI.Image imageTechnologyDisabled = new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/VirtualSpeakerOff");

        /// <summary>
        /// Same lazy lookup as the speaker helpers, with AudioOutStubs used when UseRealDevices is
        /// false and no AudioOut was obtained.
        /// </summary>
        public override VistaHwWrapper.Aodev MyHardware
        {
            get
            {
                if (myHw == null)
                {
                    try
                    {
                        myHw = VistaHwWrapper.AudioOut.Instance;
                    }
                    catch (Exception e)
                    {
                        HelperBase.LogLine(e);
                        myHw = null;
                    }
                    if ((!VistaHwWrapper.Aodev.UseRealDevices) && (myHw == null))
                    {
                        myHw = new VistaHwWrapper.AudioOutStubs();
                    }
                }
                return myHw;
            }
            set
            {
                myHw = value;
            }
        }

        /// <summary>
        /// Null when no AudioOut is present, which makes EnableFentetiaTechnology fall into its catch.
        /// </summary>
        public AudioOut MyHwTyped
        {
            get
            {
                return MyHardware as AudioOut;
            }
        }

        static HelperAudioOut instance = new HelperAudioOut();
    }

    /// <summary>
    /// Singleton helper for a 5.1 speaker output. It mirrors HelperSpeaker7_1 with the 5.1 image
    /// sets and the ProLogic II logos.
    /// </summary>
    public class HelperSpeaker5_1 : HelperSpeaker
    {
        private VistaHwWrapper.Aodev myHw;

        private HelperSpeaker5_1() 
        {
            Utils.LoggingEnabled = true;
            dimensionImages = dimensionImages5_1;
            centerWidthImages = centerWidthImages5_1;
        }

        public static HelperSpeaker5_1 Instance
        {
            get { return instance; }
        }

        public override Microsoft.MediaCenter.UI.Image Logo
        {
            get { return logo; }
        }

        public override Microsoft.MediaCenter.UI.Image LogoDisabled
        {
            get { return logoDisabled; }
        }

        public override Microsoft.MediaCenter.UI.Image LogoColored
        {
            get { return logoColored; }
        }

        public override Microsoft.MediaCenter.UI.Image ImageTechnologyEnabled
        {
            get { return DimensionImage; }
        }

        public override Microsoft.MediaCenter.UI.Image ImageTechnologyDisabled
        {
            get { return imageTechnologyDisabled; }
        }

        public override string MoreInfo
        {
            get { return HwHelper.MoreInfoPl2; }
        }

        public override VistaHwWrapper.Aodev MyHardware
        {
            get
            {
                if (myHw == null)
                {
                    try
                    {
                        myHw = VistaHwWrapper.Speakers_5_1.Instance;
                    }
                    catch (Exception e)
                    {
                        HelperBase.LogLine(e);
                        myHw = null;
                    }
                    // A stub is used only when real devices are not required. Otherwise a missing
                    // device leaves myHw null and the lookup repeats on each read.
                    if ((!VistaHwWrapper.Aodev.UseRealDevices) && (myHw == null))
                    {
                        myHw = new VistaHwWrapper.Speakers_5_1Stubs();
                    }
                }
                return myHw;
            }
            set
            {
                myHw = value;
            }
        }

        static Microsoft.MediaCenter.UI.Image[] dimensionImages5_1 = {
            new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/D5_1")
            , new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/D5_2")
            , new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/D5_3")
            , new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/D5_4")
            , new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/D5_5")
            , new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/D5_6")
            , new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/D5_7")};

        static Microsoft.MediaCenter.UI.Image[] centerWidthImages5_1 = {
            new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/C5_1")
            , new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/C5_2")
            , new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/C5_3")
            , new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/C5_4")
            , new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/C5_5")
            , new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/C5_6")
            , new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/C5_7")
            , new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/C5_8")};

        /// <summary>
        /// As in the 7.1 helper, this must stay below dimensionImages5_1 and centerWidthImages5_1
        /// so the constructor sees initialized arrays.
        /// </summary>
        static HelperSpeaker5_1 instance = new HelperSpeaker5_1();

        static Microsoft.MediaCenter.UI.Image logo = new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/LogoProLogicII");
        static Microsoft.MediaCenter.UI.Image logoDisabled = new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/LogoProLogicII_gray");
        static Microsoft.MediaCenter.UI.Image logoColored = new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/LogoProLogicII_color");
        static Microsoft.MediaCenter.UI.Image imageTechnologyDisabled = new Microsoft.MediaCenter.UI.Image(@"resx://DhtWmc/DhtWmc.Resources/Pl2Off");
    }
}
