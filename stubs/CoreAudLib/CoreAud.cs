// Stand-in for CoreAudLib, the program's wrapper of the Windows audio endpoint API. There is no
// Windows audio service here: the render endpoints of this machine are listed in a plain text file
// (COREAUD_ENDPOINTS names it, else endpoints.txt beside this assembly), one a line:
//     id; friendly name; form factor (Speakers, Headphones, Spdif, Hdmi); channels; default (yes/no)
// Editing the file plugs and unplugs endpoints. Volume and mute are kept per endpoint in memory. The
// driver stand-ins keep their settings through Machine.Settings, in a file of each family.
// Events are raised on the thread that caused them.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("RtkApoApiLib")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("STACAPILib")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("CnxtSprc")]

namespace CoreAudLib
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using CoreAudDefs;

    public delegate bool DeviceConfigChanged(bool deviceAdded, string deviceId);
    public delegate bool DeviceVolumeChanged(string deviceId);
    public delegate void DefaultDeviceChanged(string deviceId);
    public delegate bool DevicePropertyChanged(string deviceId, PropKey prop);

    public static class CoreAudEvents
    {
        public static event DeviceConfigChanged OnDeviceConfigChanged;
        public static event DeviceVolumeChanged OnDeviceVolumeOrMuteChanged;
        public static event DefaultDeviceChanged OnDefaultDeviceChanged;
        public static event DevicePropertyChanged OnDevicePropertyChanged;

        internal static void RaiseDeviceConfigChanged(bool deviceAdded, string deviceId)
        {
            OnDeviceConfigChanged?.Invoke(deviceAdded, deviceId);
        }

        internal static void RaiseDeviceVolumeOrMuteChanged(string deviceId)
        {
            OnDeviceVolumeOrMuteChanged?.Invoke(deviceId);
        }

        internal static void RaiseDefaultDeviceChanged(string deviceId)
        {
            OnDefaultDeviceChanged?.Invoke(deviceId);
        }

        /// <summary>
        /// The driver stand-ins call this for each write to an endpoint's settings, as Windows reports
        /// a write to the endpoint's property store.
        /// </summary>
        internal static void RaiseDevicePropertyChanged(string deviceId, PropKey prop)
        {
            OnDevicePropertyChanged?.Invoke(deviceId, prop);
        }
    }

    public class CoreAud
    {
        public string[] GetRenderDeviceAllIds()
        {
            return Machine.Endpoints.Select(e => e.Id).ToArray();
        }

        public string GetDeviceFriendlyName(string id)
        {
            return Machine.Find(id).FriendlyName;
        }

        /// <summary>
        /// Windows forms a friendly name as "description (adapter)".
        /// </summary>
        public string GetDeviceDescription(string id)
        {
            string name = Machine.Find(id).FriendlyName;
            int i = name.IndexOf(" (");
            return i < 0 ? name : name.Substring(0, i);
        }

        public EnumEndpointFormFactor GetDeviceFormFactor(string id)
        {
            return Machine.Find(id).FormFactor;
        }

        /// <summary>
        /// The shared-mode mix format: 48 kHz, 16 bits, the endpoint's channel count.
        /// </summary>
        public WAVEFORMATEXTENSIBLE_STRUCT GetDeviceFormat(string id)
        {
            WAVEFORMATEXTENSIBLE_STRUCT wf = new WAVEFORMATEXTENSIBLE_STRUCT();
            wf.Format.wFormatTag = 0xFFFE;
            wf.Format.nChannels = Machine.Find(id).Channels;
            wf.Format.nSamplesPerSec = 48000;
            wf.Format.wBitsPerSample = 16;
            wf.Format.nBlockAlign = (ushort)(wf.Format.nChannels * 2);
            wf.Format.nAvgBytesPerSec = wf.Format.nSamplesPerSec * wf.Format.nBlockAlign;
            wf.Format.cbSize = 22;
            wf.wValidBitsPerSample = 16;
            return wf;
        }

        public bool IsDefaultRenderDevice(string id)
        {
            return Machine.Find(id).IsDefault;
        }

        public float GetVolume(string id)
        {
            return Machine.Find(id).Volume;
        }

        /// <summary>
        /// A level outside 0..1 is refused, as Windows refuses it (E_INVALIDARG).
        /// </summary>
        public void SetVolume(string id, float volume)
        {
            if (volume < 0f || volume > 1f)
                throw new ArgumentException("The level is outside 0..1.", "volume");
            Machine.Find(id).Volume = volume;
            CoreAudEvents.RaiseDeviceVolumeOrMuteChanged(id);
        }

        public bool GetMute(string id)
        {
            return Machine.Find(id).Mute;
        }

        public void SetMute(string id, bool mute)
        {
            Machine.Find(id).Mute = mute;
            CoreAudEvents.RaiseDeviceVolumeOrMuteChanged(id);
        }

        /// <summary>
        /// Fails for an endpoint that is not there and for a file that is not a RIFF WAVE file.
        /// Nothing is heard: this machine has no sound output.
        /// </summary>
        public bool PlayAudioFile(string file, string deviceId)
        {
            if (!Machine.Endpoints.Any(e => e.Id == deviceId) || !File.Exists(file))
                return false;
            byte[] header = new byte[12];
            using (FileStream fs = File.OpenRead(file))
            {
                if (fs.Read(header, 0, 12) < 12)
                    return false;
            }
            return "RIFF" == System.Text.Encoding.ASCII.GetString(header, 0, 4)
                && "WAVE" == System.Text.Encoding.ASCII.GetString(header, 8, 4);
        }
    }

    internal class Endpoint
    {
        public string Id;
        public string FriendlyName;
        public EnumEndpointFormFactor FormFactor;
        public ushort Channels;
        public bool IsDefault;
        public float Volume = 0.5f;
        public bool Mute;
    }

    /// <summary>
    /// What this machine has: its endpoints and its audio driver.
    /// </summary>
    internal static class Machine
    {
        private static string loadedFile;
        private static List<Endpoint> endpoints;
        private static FileSystemWatcher watcher;
        private static readonly object sync = new object();

        // The watcher's reader thread would otherwise now and then keep the process after Main returns.
        static Machine()
        {
            AppDomain.CurrentDomain.ProcessExit += (s, e) => watcher?.Dispose();
        }

        private static string EndpointsFile
        {
            get
            {
                return Environment.GetEnvironmentVariable("COREAUD_ENDPOINTS")
                    ?? Path.Combine(Path.GetDirectoryName(typeof(Machine).Assembly.Location), "endpoints.txt");
            }
        }

        public static List<Endpoint> Endpoints
        {
            get
            {
                string file = Path.GetFullPath(EndpointsFile);
                lock (sync)
                {
                    if (file != loadedFile)
                    {
                        endpoints = Read(file, null);
                        loadedFile = file;
                        watcher?.Dispose();
                        watcher = new FileSystemWatcher(Path.GetDirectoryName(file), Path.GetFileName(file));
                        watcher.Changed += (s, e) => Reload(file);
                        watcher.Created += (s, e) => Reload(file);
                        watcher.EnableRaisingEvents = true;
                    }
                    return endpoints;
                }
            }
        }

        public static Endpoint Find(string id)
        {
            Endpoint e = Endpoints.FirstOrDefault(x => x.Id == id);
            if (e == null)
                throw new COMException("Element not found: " + id, unchecked((int)0x80070490));
            return e;
        }

        /// <summary>
        /// Compares the file with what was plugged in before and reports each endpoint that came or
        /// went, and a new default.
        /// </summary>
        private static void Reload(string file)
        {
            List<Endpoint> old, now;
            string oldDefault;
            lock (sync)
            {
                if (file != loadedFile)
                    return;
                old = endpoints;
                oldDefault = old.Where(e => e.IsDefault).Select(e => e.Id).FirstOrDefault();
                try
                {
                    now = Read(file, old);
                }
                catch (IOException)
                {
                    return;
                }
                endpoints = now;
            }
            foreach (Endpoint e in now.Where(n => !old.Any(o => o.Id == n.Id)))
                CoreAudEvents.RaiseDeviceConfigChanged(true, e.Id);
            foreach (Endpoint e in old.Where(o => !now.Any(n => n.Id == o.Id)))
                CoreAudEvents.RaiseDeviceConfigChanged(false, e.Id);
            Endpoint def = now.FirstOrDefault(e => e.IsDefault);
            if (def != null && def.Id != oldDefault)
                CoreAudEvents.RaiseDefaultDeviceChanged(def.Id);
        }

        /// <summary>
        /// An endpoint that was there before keeps its volume and mute, and is updated in place.
        /// </summary>
        private static List<Endpoint> Read(string file, List<Endpoint> before)
        {
            List<Endpoint> list = new List<Endpoint>();
            foreach (string line in File.ReadAllLines(file))
            {
                string[] f = line.Split(';').Select(s => s.Trim()).ToArray();
                if (f.Length < 5 || f[0].StartsWith("#"))
                    continue;
                Endpoint e = before?.FirstOrDefault(b => b.Id == f[0]) ?? new Endpoint { Id = f[0] };
                e.FriendlyName = f[1];
                e.FormFactor = (EnumEndpointFormFactor)Enum.Parse(typeof(EnumEndpointFormFactor), f[2], true);
                e.Channels = ushort.Parse(f[3]);
                e.IsDefault = "yes" == f[4].ToLowerInvariant();
                list.Add(e);
            }
            return list;
        }

        /// <summary>
        /// A machine has one audio driver: FENTETIA_DRIVER names its family (rtk, st or cnxt). The
        /// others fail as a driver that is not installed does.
        /// </summary>
        public static void RequireDriver(string family)
        {
            if (!string.Equals(Environment.GetEnvironmentVariable("FENTETIA_DRIVER"), family, StringComparison.OrdinalIgnoreCase))
                throw new COMException("Class not registered (" + family + " driver)", unchecked((int)0x80040154));
        }

        /// <summary>
        /// The settings that a driver family keeps for an endpoint of this machine, by name. Each
        /// family keeps them in one plain text file, driver-family.txt in the folder that
        /// FENTETIA_DRIVER_SETTINGS names, else in the temp folder, one line an endpoint:
        ///     id; name=value; name=value ...
        /// Only the family's own driver reads them.
        /// </summary>
        public static Dictionary<string, string> Settings(string family, string id)
        {
            string line = SettingLines(family).FirstOrDefault(l => l.Split(';')[0] == id) ?? id;
            return line.Split(';').Skip(1).Select(f => f.Trim().Split('=')).ToDictionary(f => f[0], f => f[1]);
        }

        /// <summary>
        /// Writes the settings given over the endpoint's others in the family's file.
        /// </summary>
        public static void SaveSettings(string family, string id, Dictionary<string, string> settings)
        {
            lock (sync)
            {
                Dictionary<string, string> all = Settings(family, id);
                foreach (KeyValuePair<string, string> setting in settings)
                    all[setting.Key] = setting.Value;
                string line = string.Join("; ", new[] { id }.Concat(all.Select(s => s.Key + "=" + s.Value)));
                File.WriteAllLines(SettingsFile(family), SettingLines(family).Where(l => l.Split(';')[0] != id).Concat(new[] { line }).ToArray());
            }
        }

        private static string[] SettingLines(string family)
        {
            RequireDriver(family);
            lock (sync)
            {
                return File.Exists(SettingsFile(family)) ? File.ReadAllLines(SettingsFile(family)) : new string[0];
            }
        }

        private static string SettingsFile(string family)
        {
            return Path.Combine(Environment.GetEnvironmentVariable("FENTETIA_DRIVER_SETTINGS") ?? Path.GetTempPath(), "driver-" + family + ".txt");
        }
    }
}
