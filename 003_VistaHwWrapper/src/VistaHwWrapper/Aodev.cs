/*
 * Wraps the machine's render endpoints as a lazily built static device list and provides the
 * shared services those devices use. Reading AllDevices, DefaultDevice or ExcludedDevices runs
 * discovery once: ids come from one CoreAud instance, the hardware family is detected on first
 * need, one driver-specific object is built per id, and a platform filter splits them into kept
 * and excluded lists. Reset releases the kept devices' events and drops both lists, so the next
 * read rediscovers. Values under a machine key and a user key steer hardware mode, playback mode,
 * logging, version and language, and LogLine writes to Trace only when logging is LogAll.
 */
namespace VistaHwWrapper
{
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using System.Threading;
    using RtkApoApiLib;
    using CnxtSprc;
	using Microsoft.Win32;

    using CoreAudDefs;

	/// <summary>
	/// Represents an AudioOutputDevice
	/// </summary>
	public class Aodev
	{
        /// <summary>
        /// Static, so one synchronizer is shared by every Aodev; this class only stores it and
        /// hands it back through the property.
        /// </summary>
        private static System.ComponentModel.ISynchronizeInvoke externalEventSynchronizer = null;
        
        #region low level member variables
        /// <summary>
        /// Set once by the constructor and read by DeviceCore, IsSpeakerDevice and DeviceName; no
        /// null check is made, so a null core makes the latter two throw NullReferenceException.
        /// </summary>
        protected CoreAudDefs.IAodevCore deviceCore;
        
        /// <summary>
        /// The single CoreAud used for id enumeration and WASAPI playback; the ca property creates
        /// it on first read.
        /// </summary>
        private static CoreAudLib.CoreAud _ca = null;
        #endregion

        #region Aodev methods and properties
        #region constructor & initialization

        public Aodev(IAodevCore dev)
        {
            this.deviceCore = dev;
        }
        #endregion

        #region Instance Properties & Methods
        public CoreAudDefs.IAodevCore DeviceCore { 
            get { return deviceCore; }}

        public static System.ComponentModel.ISynchronizeInvoke ExternalEventSynchronizer
        {
            get { return externalEventSynchronizer; }
            set { externalEventSynchronizer = value; }
        }
        #endregion

        #region Static Properties & Methods

        /// <summary>
        /// Null means discovery has not run or Reset cleared it; otherwise it holds the devices the
        /// platform filter kept.
        /// </summary>
        private static CoreAudDefs.IAodevCore[] allDevices = null;
        /// <summary>
        /// Devices the filter rejected, filled by the same discovery run as allDevices.
        /// </summary>
        private static CoreAudDefs.IAodevCore[] excludedDevices = null;

        /// <summary>
        /// Only devices that are AodevCoreBase have events to release; other implementations are
        /// skipped, and a null array does nothing.
        /// </summary>
        private static void ReleaseEvents(CoreAudDefs.IAodevCore[] devices)
        {
            if (null != devices)
            {
                foreach (CoreAudDefs.IAodevCore dev in devices)
                {
                    AodevCoreBase aodCB = dev as AodevCoreBase;
                    if (null != aodCB)
                    {
                        aodCB.ReleaseEvents();
                    }
                }
            }
        }

        /// <summary>
        /// The detected hardware mode and the CoreAud instance are left as they are, so rediscovery
        /// does not detect hardware again.
        /// </summary>
        public static void Reset()
        {
            ReleaseEvents(allDevices);
            allDevices = null;
            excludedDevices = null;
        }
                
        /// <summary>
        /// Triggers discovery on first read. Discovery can throw, for example
        /// HwDetectFailureException; the list then stays null, so the next read tries again.
        /// </summary>
        public static CoreAudDefs.IAodevCore[] AllDevices
        {
            get
            {
                EnsureAllDeviceInit();
                return allDevices;
            }
        }

        /// <summary>
        /// Returns the first device reporting IsDefaultRenderDevice, or null when none does or the
        /// list is empty.
        /// </summary>
        public static CoreAudDefs.IAodevCore DefaultDevice
        {
            get
            {
                CoreAudDefs.IAodevCore dev = null;
                foreach (CoreAudDefs.IAodevCore od in AllDevices)
                {
                    if (od.IsDefaultRenderDevice)
                    {
                        dev = od;
                        break;
                    }
                }
                return dev;
            }
        }
        
        /// <summary>
        /// NotDetected marks that detection has not run. HwMode never returns it, because reading
        /// it runs DetectHwMode, which either sets another value or throws.
        /// </summary>
        internal enum EnumHwMode { HW_AGNOSTIC, RTK, CNXT, STACAPI, NotDetected };

        private static EnumHwMode hwMode = EnumHwMode.NotDetected;

        private static void EnsureAllDeviceInit()
        {
            if (null == Aodev.allDevices)
            {
                InitAllDevices();
            }
        }

        public static CoreAudDefs.IAodevCore[] ExcludedDevices
        {
            get
            {
                EnsureAllDeviceInit();
                return excludedDevices;
            }
        }

        /// <summary>
        /// Because excludedDevices is passed as out, it is written directly. When discovery throws,
        /// it is left as an empty array while allDevices stays null.
        /// </summary>
        private static void InitAllDevices()
        {
            allDevices = DiscoverDevices(out excludedDevices);
        }

        /// <summary>
        /// Created on first read and then reused; Reset does not replace it.
        /// </summary>
        public static CoreAudLib.CoreAud ca
        {
            get
            {
                if (null == _ca)
                {
                    _ca = new CoreAudLib.CoreAud();
                }
                return _ca;
            }
        }

        /// <summary>
        /// Builds one device object per render id, with the class chosen by HwMode, then hands the
        /// list to the platform filter. For three ids where the second constructor throws, the
        /// error is logged, that id is dropped, and the other two reach the filter.
        /// </summary>
        public static CoreAudDefs.IAodevCore[] DiscoverDevices(out CoreAudDefs.IAodevCore[] excludedDevs)
        {
            try
            {
                List<CoreAudDefs.IAodevCore> allDevs = new List<IAodevCore>();

                string[] ids = ca.GetRenderDeviceAllIds();
                for (int iDev = 0; iDev < ids.Length; ++iDev)
                {
                    // Per-device failures are logged and skipped, but the filter on the catch lets
                    // HwDetectFailureException through, so a failed detection stops the whole
                    // discovery.
                    try
                    {
                        CoreAudDefs.IAodevCore dev;
                        // Hardware detection runs here on first use. A detection failure ends
                        // discovery with HwDetectFailureException. With no ids, detection never
                        // runs and the result is empty.
                        switch (HwMode)
                        {
                            case EnumHwMode.HW_AGNOSTIC:
                                dev = new AodevRtkNoHardware(ids[iDev]);
                                allDevs.Add(dev);
                                break;

                            case EnumHwMode.RTK:
                                dev = new AodevRtk(ids[iDev]);
                                allDevs.Add(dev);
                                break;

                            case EnumHwMode.CNXT:
                                dev = new AodevCnxt(ids[iDev]);
                                allDevs.Add(dev);
                                break;

                            case EnumHwMode.STACAPI:
                                dev = new AodevST(ids[iDev]);
                                allDevs.Add(dev);
                                break;
                        }
                    }
                    catch (Exception e) when (!(e is HwDetectFailureException))
                    {
                        LogLine(e.ToString());
                    }
                }

                allDevs = FilterDevicesNotSupportedByFentetiaPlatform(allDevs, out excludedDevs);

                return allDevs.ToArray();
            }
            catch (Exception e)
            {
                // Any escaping failure, whether from the id query, detection or filtering, is
                // logged, leaves the out array empty, and is rethrown to the caller.
                LogLine(e.ToString());
                excludedDevs = new CoreAudDefs.IAodevCore[0];
                throw;
            }
        }

        #region HW mode detect and set

        /// <summary>
        /// Reading runs detection once. Setting any value other than NotDetected skips detection,
        /// and setting NotDetected makes the next read detect again.
        /// </summary>
        internal static EnumHwMode HwMode
        {
            get
            {
                if (EnumHwMode.NotDetected == hwMode)
                {
                    DetectHwMode();
                }
                return Aodev.hwMode;
            }
            set
            {
                hwMode = value;
            }
        }

        private static bool treatHdmiLikeSpeakers = false;
        public static bool TreatHdmiLikeSpeakers
        {
            get { return Aodev.treatHdmiLikeSpeakers; }
        }

        #endregion

        /// <summary>
        /// Tries sources in a fixed order and keeps the first that works: a registry HwMode of
        /// HW_AGNOSTIC, then the RTK API, then the ST API, then the CNXT driver. Each failed probe
        /// is only logged. A registry value other than HW_AGNOSTIC does not pick a mode; it just
        /// lets probing go on.
        /// </summary>
        private static void DetectHwMode()
        {
            EnumHwMode apiSupported= EnumHwMode.RTK;
            try
            {
                // A missing key or value, or a value that is not a boxed int, throws here and is
                // caught, so probing starts at RTK.
                apiSupported = (EnumHwMode)RegKeyDefault.GetValue("HwMode");
                if (EnumHwMode.HW_AGNOSTIC==apiSupported)
                {
                    Aodev.HwMode = EnumHwMode.HW_AGNOSTIC;
                    LogLine("HW mode: " + Aodev.HwMode);
                    return;
                }
            }
            catch (Exception ex)
            {
                LogLine(ex.ToString());
            }

            try
            {
                ApiWrapRtk.FentetiaApi.Initialize();
                Aodev.HwMode = EnumHwMode.RTK;
                LogLine("HW mode: " + Aodev.HwMode);
                return;
            }
            catch (Exception ex)
            {
                LogLine(ex.ToString());
            }

            try
            {
                ApiWrapST.Initialize();
                Aodev.HwMode = EnumHwMode.STACAPI;
                LogLine("HW mode: " + Aodev.HwMode);
                return;
            }
            catch (Exception ex)
            {
                LogLine(ex.ToString());
            }

            try
            {
                // A successful driver version query means CNXT, and a short silence is then played
                // at once through PlaySilenceImmediate.
                CnxtDriverSingleton.GetDriverVersion();
                Aodev.HwMode = EnumHwMode.CNXT;
                PlaySilenceImmediate();
                LogLine("HW mode: " + Aodev.HwMode);
                return;
            }
            catch (Exception ex)
            {
                LogLine(ex.ToString());
            }

            // Reached only when every probe failed. The exception leaves HwMode at NotDetected, so
            // a later read runs detection again.
            string s = "Failed to determine Audio Driver Type";
            Aodev.LogLine(s);
            throw new HwDetectFailureException(s);
        }
        #endregion        

        /// <summary> Returns true if *any* device is at Fentetia Home Theater level,
        /// otherwise false. </summary>
        public static bool PlatformAtLeastFentetiaHomeTheater
        {
            // Reads the filtered list, so excluded devices never count, and an empty list gives
            // false.
            get
            {
                foreach (CoreAudDefs.IAodevCore dev in AllDevices)
                {
                    if (dev.PlatformAtLeastFentetiaHomeTheater)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// A device is kept only if it reports PlatformAtLeastFentetiaSoundRoom. If any device
        /// reports Home Theater level, every such device is kept; otherwise only headphones and
        /// stereo speakers are kept and the rest go to excludedDevs. A device below Sound Room
        /// level lands in neither list. Example: headphones and non-stereo speakers, both Sound
        /// Room only, give kept [headphones] and excluded [speakers].
        /// </summary>
        private static List<CoreAudDefs.IAodevCore> FilterDevicesNotSupportedByFentetiaPlatform(List<CoreAudDefs.IAodevCore> allDevs, out CoreAudDefs.IAodevCore[] excludedDevs)
        {
            List<CoreAudDefs.IAodevCore> filteredDevs = new List<CoreAudDefs.IAodevCore>(allDevs.Count);

                List<CoreAudDefs.IAodevCore> excludeds = new List<CoreAudDefs.IAodevCore>(allDevs.Count);

                bool anySupportsDht = false;
                for (int iDev = 0; iDev < allDevs.Count; ++iDev)
                {
                    if (allDevs[iDev].PlatformAtLeastFentetiaHomeTheater)
                    {
                        anySupportsDht = true;
                        break;
                    }
                }

                foreach (CoreAudDefs.IAodevCore dev in allDevs)
                {
                    if (dev.PlatformAtLeastFentetiaSoundRoom)
                    {
                        // so the Fentetia platform level is at least DSR.
                        // if there is any device at DHT level, then all
                        // sound room level devices are kept.
                        if (anySupportsDht)
                        {
                            filteredDevs.Add(dev);
                        }
                        // so there is no DHT-level device... but we still 
                        // want to filter out anything more than 
                        // stereo speakers and headphones too
                        else if (dev.IsHeadphones || dev.IsSpeakersStereo)
                        {
                            filteredDevs.Add(dev);
                        }
                        else
                        {
                            // so this platform is at least DSR, not DHT,
                            // and it is not HP or stereo speakers,
                            // so filter it out...
                            excludeds.Add(dev);

                            LogLine("Excluding device not included in Fentetia platform: {0}", dev.FriendlyName);
                        }
                    }
                }
                excludedDevs = excludeds.ToArray();

            // append extra endpoints for testing
            for (int i = 0; i < ExtraEndpoints; ++i)
            {
                // Repeats the first kept device once per ExtraEndpoints step, but only while the
                // list holds one to four entries. Two devices with ExtraEndpoints 10 end at five,
                // and an empty list stays empty.
                if (0 < filteredDevs.Count && filteredDevs.Count < 5)
                    filteredDevs.Add(filteredDevs[0]);
            }

            return filteredDevs;
        }

        public static bool UseRealDevices
        {
            get { return true; }
        }
        
        /// <summary>
        /// False only in RTK mode. Reading it runs hardware detection, which may throw
        /// HwDetectFailureException.
        /// </summary>
        public static bool SpdifEnabledOnSoundCtlPanel
        {
            get 
            {
                if (Aodev.EnumHwMode.RTK == HwMode)
                {
                    return false;
                }
                return true;
            }
        }

        public static bool SuppressReadback
        {
            get { return true; }
        }

        #region Instance Properties & Methods

        /// <summary>
        /// Virtual, so subclasses may replace the test on DeviceCore.DeviceType.
        /// </summary>
        public virtual bool IsSpeakerDevice
        {
            get 
            { 
                return DeviceCore.DeviceType == CoreAudDefs.EnumAodevType.Speakers;
            }
        }

        public string DeviceName
        {
            get { return DeviceCore.FriendlyName; }
        }
        #endregion

        #region Registry, PlaybackMode, Logging registry

        public enum EnumPlaybackMode { PlaySound, Wasapi };
        /// <summary>
        /// Used by PlaybackMode only when the machine key is absent or reading it fails.
        /// </summary>
        private static EnumPlaybackMode playbackModeDefault = EnumPlaybackMode.Wasapi;
        public static EnumPlaybackMode PlaybackModeDefault
        {
            get { return playbackModeDefault; }
            set { playbackModeDefault = value; }
        }
        
        private static RegistryKey regKeyDefault = null;
        private static bool bTriedRegKeyDefault = false;
        
        /// <summary>
        /// Opens the machine-wide settings key read-only and caches it. OpenSubKey returns null for
        /// a missing key without throwing, so the flag stays false and later reads try again; only
        /// an exception stops further attempts.
        /// </summary>
        public static RegistryKey RegKeyDefault
        {
            get
            {
                if (null == regKeyDefault && !bTriedRegKeyDefault)
                {
                    try
                    {
                        RegistryKey regMac = Registry.LocalMachine;
                        regKeyDefault = regMac.OpenSubKey(@"SOFTWARE\Fentetia\Fentetia Control Center");
                    }
                    catch (Exception e)
                    {
                        // Set first: LogLine reads LoggingMode, which reads this key again.
                        bTriedRegKeyDefault = true;
                        LogLine(e.ToString());
                    }
                }
                return regKeyDefault;
            }
        }

        private static RegistryKey regKeyDefaultCurrentUser = null;
        private static bool bTriedRegKeyDefaultCurrentUser = false;
        
        /// <summary>
        /// Same pattern for the current-user key, which EnsureLangInit checks before the machine
        /// key.
        /// </summary>
        public static RegistryKey RegKeyDefaultCurrentUser
        {
            get
            {
                if (null == regKeyDefaultCurrentUser & !bTriedRegKeyDefaultCurrentUser)
                {
                    try
                    {
                        RegistryKey regUser = Registry.CurrentUser;
                        regKeyDefaultCurrentUser = regUser.OpenSubKey(@"SOFTWARE\Fentetia\Fentetia Control Center");
                    }
                    catch (Exception e)
                    {
                        LogLine(e.ToString());
                        bTriedRegKeyDefaultCurrentUser = true;
                    }
                }
                return regKeyDefaultCurrentUser;
            }
        }

        
        
        /// <summary>
        /// Read from the registry on every call. With the key present but no PlaybackMode value,
        /// the fallback 0 maps to PlaySound, not to the Wasapi default. A non-int value throws in
        /// the unboxing cast, and the default is returned.
        /// </summary>
        public static EnumPlaybackMode PlaybackMode
        {
            get
            {
                EnumPlaybackMode defaultMode = playbackModeDefault;
                try
                {
                    if (null != RegKeyDefault)
                    {
                        int testMode = (int)RegKeyDefault.GetValue("PlaybackMode", 0);
                        defaultMode = (EnumPlaybackMode)testMode;
                    }
                }
                catch (Exception e)
                {
                    LogLine(e.ToString());
                }
                return defaultMode;
            }
        }

        public enum EnumLoggingMode { None, CopyToClipboard, LogAll };
        /// <summary>
        /// Read fresh on each call, like PlaybackMode; a missing value gives 0, which is None.
        /// </summary>
        public static EnumLoggingMode LoggingMode
        {
            get
            {
                EnumLoggingMode defaultMode = LoggingModeDefault;
                try
                {
                    if (null != RegKeyDefault)
                    {
                        int testMode = (int)RegKeyDefault.GetValue("LoggingMode", 0);
                        defaultMode = (EnumLoggingMode)testMode;
                    }
                }
                catch (Exception e)
                {
                    // Trace is used directly because LogLine reads LoggingMode and would recurse.
                    Trace.WriteLine(e.ToString());
                }
                return defaultMode;
            }
        }

        /// <summary>
        /// Only LogAll makes LogLine write, so with this default nothing is logged unless the
        /// registry sets LoggingMode to 2.
        /// </summary>
        private static EnumLoggingMode loggingModeDefault = EnumLoggingMode.CopyToClipboard;
        public static EnumLoggingMode LoggingModeDefault
        {
            get { return Aodev.loggingModeDefault; }
            set { Aodev.loggingModeDefault = value; }
        }


        /// <summary>
        /// Frame 1 is the method that called this one, so its name is what gets logged.
        /// </summary>
        public static void LogFnBeginning()
        {
            if (LoggingAll)
            {
                StackFrame frame = new StackFrame(1);
                string line = string.Format("{0} (beginning)", frame.GetMethod().Name);
                Aodev.LogLine(line);
            }
        }

        public static void LogFnEnding()
        {
            if (LoggingAll)
            {
                StackFrame frame = new StackFrame(1);
                string line = string.Format("{0} (ending)", frame.GetMethod().Name);
                Aodev.LogLine(line);
            }
        }

        /// <summary>
        /// retVal is formatted with string.Format, so a null return shows as empty text after
        /// "returns:".
        /// </summary>
        public static void LogFnEnding(object retVal)
        {
            if (LoggingAll)
            {
                StackFrame frame = new StackFrame(1);
                string line = string.Format("{0} (ending)  returns: {1}", frame.GetMethod().Name, retVal);
                Aodev.LogLine(line);
            }
        }

        public static void LogPropGetBefore()
        {
            if (LoggingAll)
            {
                StackFrame frame = new StackFrame(1, false);
                string name = frame.GetMethod().Name;
                string line = string.Format("{0} (before)", name);
                Aodev.LogLine(line);
            }
        }

        public static void LogPropBefore(object value)
        {
            if (LoggingAll)
            {
                LogProp(true, value);
            }
        }

        public static void LogPropAfter(object value)
        {
            if (LoggingAll)
            {
                LogProp(false, value);
            }
        }

        /// <summary>
        /// Frame 2 skips LogPropBefore or LogPropAfter and names the property accessor that called
        /// them, such as a get_ or set_ method. Called from anywhere else, it would log a different
        /// frame.
        /// </summary>
        private static void LogProp(bool bBefore, object value)
        {
            if (LoggingAll)
            {
                StackFrame frame = new StackFrame(2, false);
                string name = frame.GetMethod().Name;
                string sBefore = bBefore == true ? "(before)" : "(after)";
                string line = string.Format("{0} {1}: {2}", name, sBefore, value);
                Aodev.LogLine(line);
            }
        }

        /// <summary>
        /// LoggingMode is read from the registry on each call, and output goes to Trace with an
        /// [Aodev] prefix.
        /// </summary>
        public static void LogLine(string str)
        {
            if (LoggingAll || Aodev.EnumLoggingMode.LogAll == Aodev.LoggingMode)
            {
                Trace.WriteLine("[Aodev] " + str);
            }
        }
        
        /// <summary>
        /// Formatting happens only when logging is on, so args are not turned into text otherwise.
        /// A format string that does not match args throws FormatException only in that case.
        /// </summary>
        public static void LogLine(string strFormat, params object[] args)
        {
            if (LoggingAll)
            {
                LogLine(string.Format(strFormat, args));
            }
        }
        
        public static bool LoggingAll
        {
            get { return Aodev.EnumLoggingMode.LogAll == Aodev.LoggingMode; }
        }
        #endregion

        #region Sounds
        static string audioFileFolder = null;
        /// <summary>
        /// Prefers the Sound Files folder under Program Files, then a second fixed folder, and
        /// throws ApplicationException if neither exists. Once a path is stored, it is returned
        /// without checking the directory again.
        /// </summary>
        public static string AudioFileFolder
        {
            get
            {
                if (null == audioFileFolder)
                {
                    audioFileFolder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + @"\Fentetia\Fentetia Control Center\Sound Files\";
                    if (!System.IO.Directory.Exists(audioFileFolder))
                    {
                        audioFileFolder = @"C:\svn\FentetiaHomeTheaterCtl\Spruce\vs\SpruceSrc\MelmeNex\Resources\";
                    }
                    if (!System.IO.Directory.Exists(audioFileFolder))
                    {
                        throw new ApplicationException("Sound file folder missing.");
                    }
                }
                return audioFileFolder;
            }
        }

        /// <summary>
        /// In Wasapi mode, CoreAud gets a file name without extension plus the device id, and its
        /// result is returned. Otherwise a fixed WAV file starts asynchronously through PlaySound,
        /// and the method returns true whatever happens.
        /// </summary>
        public static bool PlayAudioFile(string id)
        {
            if (EnumPlaybackMode.Wasapi == PlaybackMode)
            {
                string wavFileName = AudioFileFolder + @"DHT_Test_Soundmark_16";
                return ca.PlayAudioFile(wavFileName, id);
            }
            else
            {
                string wavFileName = AudioFileFolder + @"DHT_Test_Soundmark_16_44100.WAV";
                soundPlayer.Play(wavFileName, soundPlayer.SND_FILENAME | soundPlayer.SND_ASYNC);
            }
            return true;
        }

        static bool playThreadSleeping = false;
        /// <summary>
        /// At most one delayed silence is pending. A call at t=0 starts a below-normal thread, a
        /// call at t=0.5 s sees the flag and does nothing, and the silence plays about one second
        /// after the first call. Always returns true.
        /// </summary>
        public static bool PlaySilence()
        {
            if (!playThreadSleeping)
            {
                playThreadSleeping = true;
                Thread play = new Thread(PlaySilenceThread);
                play.Priority = ThreadPriority.BelowNormal;
                play.Start();
            }
            return true;
        }

        /// <summary>
        /// The flag is cleared before playing, so a call arriving during playback can schedule
        /// another silence.
        /// </summary>
        private static void PlaySilenceThread()
        {
            playThreadSleeping = true;
            System.Threading.Thread.Sleep(1000);
            playThreadSleeping = false;

            PlaySilenceImmediate();
        }
        
        static bool silenceFileExist = false;
        /// <summary>
        /// Only a true result is cached, so while the file is missing every read checks the disk
        /// again. Reading it can throw when AudioFileFolder finds no folder.
        /// </summary>
        public static bool SilenceFileExist
        {
            get
            {
                if (!silenceFileExist)
                {
                    silenceFileExist = System.IO.File.Exists(SilenceFile);
                }
                return silenceFileExist;
            }
        }

        static string SilenceFile 
        { 
            get { return AudioFileFolder + @"DHT_msec.WAV"; }
        }
        /// <summary>
        /// Does nothing when the file is missing. Playback is asynchronous, so this returns before
        /// the sound ends.
        /// </summary>
        public static void PlaySilenceImmediate()
        {
            if (SilenceFileExist)
            {
                soundPlayer.Play(SilenceFile, soundPlayer.SND_FILENAME | soundPlayer.SND_ASYNC);
            }
        }

        /// <summary>
        /// One WSounds shared by all callers. Its flag values are instance fields, so callers read
        /// them through this object.
        /// </summary>
        static WSounds soundPlayer = new WSounds();
        public static WSounds SoundPlayer { get { return soundPlayer; } }
        #endregion

        // arranged Dev settings -- this allows us to set the device to Sound Room
        public static bool PlatformAtLeastFentetiaSoundRoomOverride
        {
            get { return Aodev.platformAtLeastFentetiaSoundRoomOverride; }
            set { Aodev.platformAtLeastFentetiaSoundRoomOverride = value; }
        }
        static bool platformAtLeastFentetiaSoundRoomOverride = true;

        public static bool PlatformAtLeastFentetiaHomeTheaterOverride
        {
            get { return Aodev.platformAtLeastFentetiaHomeTheaterOverride; }
            set { Aodev.platformAtLeastFentetiaHomeTheaterOverride = value; }
        }
        /// <summary>
        /// Default true. AodevRtkNoHardware returns this for both of its platform checks, so with
        /// the default those devices pass the platform filter.
        /// </summary>
        static bool platformAtLeastFentetiaHomeTheaterOverride = true;

        /// <summary>
        /// Number of extra copies of the first kept device appended during filtering; 0 adds none.
        /// </summary>
        public static int ExtraEndpoints
        {
            get { return Aodev.extraEndpoints; }
            set { Aodev.extraEndpoints = value; }
        }
        static int extraEndpoints = 0;

        /// <summary>
        /// Falls back to the built-in string when the key or value is missing. A non-string value
        /// throws in the cast, is written to the console, and the fallback is returned.
        /// </summary>
        public static string VersionString
        {
            get
            {
                string retVal = "1.1.0.0";
                try
                {
                    if (null != RegKeyDefault)
                        retVal = (string)RegKeyDefault.GetValue("Version", retVal);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
                return retVal;
            }
        }

        /// <summary>
        /// The current-user value wins over the machine value. A missing value makes GetValue
        /// return null, so ToString throws, the error is logged and the next source is tried. A
        /// found name sets the culture of the shared resources; a name CultureInfo does not
        /// recognize throws and is not caught here.
        /// </summary>
        public static void EnsureLangInit()
        {
            string lang = null;
            if (null != RegKeyDefaultCurrentUser)
            {
                try
                {
                    lang = RegKeyDefaultCurrentUser.GetValue("DccLang").ToString();
                }
                catch (Exception e)
                {
                    Aodev.LogLine(e.ToString());
                }
            }
            if (null != RegKeyDefault && null == lang)
            {
                try
                {
                    lang = RegKeyDefault.GetValue("DccLang").ToString();
                }
                catch (Exception e)
                {
                    Aodev.LogLine( e.ToString());
                }
            }
            if (null != lang)
            {
                DhtWmcRes.Properties.Resources.Culture = new System.Globalization.CultureInfo(lang);
            }
            else
            {
                Aodev.LogLine("Failed to init language");
            }
        }
        #endregion
    }

    /// <summary>
    /// Thrown by DetectHwMode when no hardware family is found; DiscoverDevices lets it pass its
    /// per-device catch.
    /// </summary>
    public class HwDetectFailureException : ApplicationException
    {
        public HwDetectFailureException(string s) 
            : base (s) { }

        public HwDetectFailureException(string message, System.Exception innerException) 
            : base (message, innerException) { }
    }

    /// <summary>
    /// Thin wrapper over the winmm PlaySound call.
    /// </summary>
    public class WSounds
    {
        /// <summary>
        /// The second argument is the module handle; the callers in this class pass 0 because
        /// sounds come from files.
        /// </summary>
        [DllImport("WinMM.dll")]
        public static extern bool PlaySound(
           string fname,
           int Mod,
           int flag);
        public void Play(
                string fname,
                int SoundFlags)
        {
            PlaySound(fname, 0, SoundFlags);
        }
        public void StopPlay()
        {
            // Passing a null name stops the sound currently playing.
            PlaySound(null, 0, SND_PURGE);
        }
        /// <summary>
        /// Win32 PlaySound flags for asynchronous play, treating the name as a file path, and
        /// purging.
        /// </summary>
        public int SND_ASYNC = 0x0001;
        public int SND_FILENAME = 0x00020000;
        public int SND_PURGE = 0x0040;
    }
}
