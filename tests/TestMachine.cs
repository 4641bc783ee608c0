using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using VistaHwWrapper;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Puts the process on a machine of the test's choosing: a driver family, its render endpoints and
/// no settings of the program in the registry. Aodev keeps what it found in statics, so each test
/// starts it afresh.
/// </summary>
static class TestMachine
{
    public const string Speakers71 = "spk71; Speakers (Test 7.1); Speakers; 8; yes";
    public const string Speakers51 = "spk51; Speakers (Test 5.1); Speakers; 6; no";
    public const string Quad = "spk40; Speakers (Test Quad); Speakers; 4; no";
    public const string Stereo = "spk20; Speakers (Test Stereo); Speakers; 2; no";
    public const string Headphones = "hp; Headphones (Test); Headphones; 2; no";
    public const string Spdif = "spdif; Digital Output (Test); Spdif; 2; no";

    const string ProgramKey = @"SOFTWARE\Fentetia\Fentetia Control Center";

    public static string EndpointsFile { get; private set; }

    /// <summary>
    /// When the test run ends, the program's registry values are put back as they were before it.
    /// </summary>
    static TestMachine()
    {
        foreach (RegistryKey hive in new[] { Registry.LocalMachine, Registry.CurrentUser })
        {
            Dictionary<string, object> before;
            using (RegistryKey key = hive.OpenSubKey(ProgramKey))
                before = key == null ? new Dictionary<string, object>() : key.GetValueNames().ToDictionary(n => n, n => key.GetValue(n));
            AppDomain.CurrentDomain.ProcessExit += (s, e) =>
            {
                using (RegistryKey key = hive.CreateSubKey(ProgramKey))
                {
                    foreach (string name in key.GetValueNames())
                        key.DeleteValue(name);
                    foreach (KeyValuePair<string, object> value in before)
                        key.SetValue(value.Key, value.Value);
                    key.Flush();
                }
            };
        }
    }

    /// <summary>
    /// A null driver with noHardware set is the no-hardware mode (registry HwMode = 0).
    /// </summary>
    public static void Use(string driver, bool noHardware, params string[] endpoints)
    {
        Environment.SetEnvironmentVariable("FENTETIA_DRIVER", driver);
        // The drivers of a new machine hold no settings yet.
        string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "machine-" + Guid.NewGuid().ToString("N"))).FullName;
        Environment.SetEnvironmentVariable("FENTETIA_DRIVER_SETTINGS", folder);
        EndpointsFile = Path.Combine(folder, "endpoints.txt");
        File.WriteAllLines(EndpointsFile, endpoints);
        Environment.SetEnvironmentVariable("COREAUD_ENDPOINTS", EndpointsFile);
        foreach (string name in new[] { "HwMode", "PlaybackMode", "LoggingMode", "Version", "DccLang", "InstallPath" })
            SetRegistry(Registry.LocalMachine, name, null);
        SetRegistry(Registry.CurrentUser, "DccLang", null);
        if (noHardware)
            SetRegistry(Registry.LocalMachine, "HwMode", 0);
        Aodev.Reset();
        FieldInfo hwMode = typeof(Aodev).GetField("hwMode", BindingFlags.NonPublic | BindingFlags.Static);
        hwMode.SetValue(null, Enum.Parse(hwMode.FieldType, "NotDetected"));
        Aodev.PlatformAtLeastFentetiaHomeTheaterOverride = true;
        Aodev.ExtraEndpoints = 0;
        Aodev.ExternalEventSynchronizer = null;
        DhtWmcRes.Properties.Resources.Culture = null;
    }

    public static void Use(string driver, params string[] endpoints)
    {
        Use(driver, driver == null, endpoints);
    }

    /// <summary>
    /// A null value deletes it.
    /// </summary>
    public static void SetRegistry(RegistryKey hive, string name, object value)
    {
        using (RegistryKey key = hive.CreateSubKey(ProgramKey))
        {
            if (value == null)
                key.DeleteValue(name, false);
            else
                key.SetValue(name, value);
        }
    }
}
