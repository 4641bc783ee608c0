using System;
using System.IO;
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

    public static string EndpointsFile { get; private set; }

    /// <summary>
    /// A null driver with noHardware set is the no-hardware mode (registry HwMode = 0).
    /// </summary>
    public static void Use(string driver, bool noHardware, params string[] endpoints)
    {
        Environment.SetEnvironmentVariable("FENTETIA_DRIVER", driver);
        EndpointsFile = Path.Combine(Path.GetTempPath(), "endpoints-" + Guid.NewGuid().ToString("N") + ".txt");
        File.WriteAllLines(EndpointsFile, endpoints);
        Environment.SetEnvironmentVariable("COREAUD_ENDPOINTS", EndpointsFile);
        foreach (string name in new[] { "HwMode", "PlaybackMode", "LoggingMode", "Version", "DccLang", "InstallPath" })
            SetRegistry(Registry.LocalMachine, name, null);
        SetRegistry(Registry.CurrentUser, "DccLang", null);
        if (noHardware)
            SetRegistry(Registry.LocalMachine, "HwMode", 0);
        Aodev.Reset();
        // The drivers of a new machine hold no settings yet.
        foreach (string store in new[] { "RtkApoApiLib.RtkDriver, RtkApoApiLib", "STACAPILib.StDevice, STACAPILib", "CnxtSprc.CnxtSpruceApi, CnxtSprc" })
            foreach (FieldInfo field in Type.GetType(store).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
            {
                (field.GetValue(null) as System.Collections.IDictionary)?.Clear();
                (field.GetValue(null) as System.Collections.IList)?.Clear();
            }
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
        using (RegistryKey key = hive.CreateSubKey(@"SOFTWARE\Fentetia\Fentetia Control Center"))
        {
            if (value == null)
                key.DeleteValue(name, false);
            else
                key.SetValue(name, value);
        }
    }
}
