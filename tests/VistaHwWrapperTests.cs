/*
 * Tests drive the Aodev device layer on a simulated machine that TestMachine.Use builds from a
 * driver family, a list of endpoint lines and a registry with the program's values deleted. Every
 * test calls Use first, and the tests that write registry values or the language call it again at
 * the end, so nothing carries into the next test. Device and Supports read the endpoints and their
 * feature flags straight from Aodev.AllDevices, so after Aodev.Reset they return newly built
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CnxtSprc;
using CoreAudDefs;
using CoreAudLib;
using Microsoft.Win32;
using RtkApoApiLib;
using STACAPILib;
using VistaHwWrapper;
using Xunit;

public class VistaHwWrapperTests
{
    /// <summary>
    /// First throws InvalidOperationException when no endpoint has the id, which fails the test.
    /// </summary>
    static IAodevCore Device(string id)
    {
        return Aodev.AllDevices.First(d => d.Id == id);
    }

    /// <summary>
    /// The flag order here is the column order of the expected arrays in
    /// SettingsReachTheDriverReadBackAndFollowTheDriver.
    /// </summary>
    static bool[] Supports(IAodevCore d)
    {
        return new[] { d.SupportsPl2x, d.SupportsPl2xCenterWidth, d.SupportsFentetiaSoundSpaceExpander,
            d.SupportsFentetiaNaturalBass, d.SupportsFentetiaHeadphone, d.SupportsFentetiaDigitalLive };
    }

    [Theory]
    [InlineData("rtk", "AodevRtk")]
    [InlineData("st", "AodevST")]
    [InlineData("cnxt", "AodevCnxt")]
    [InlineData(null, "AodevRtkNoHardware")]
    public void DiscoversTheEndpointsInTheDriverFamilysClass(string driver, string deviceClass)
    {
        TestMachine.Use(driver, TestMachine.Stereo, TestMachine.Speakers71, TestMachine.Headphones);

        // Stereo is listed first, yet the default is spk71, so the default is not simply the first
        // endpoint.
        Assert.Equal(new[] { "spk20", "spk71", "hp" }, Aodev.AllDevices.Select(d => d.Id));
        Assert.All(Aodev.AllDevices, d => Assert.Equal(deviceClass, d.GetType().Name));
        Assert.Equal("spk71", Aodev.DefaultDevice.Id);
        Assert.Empty(Aodev.ExcludedDevices);
    }

    [Fact]
    public void NoDriverFamilyAndNoHwModeFailDetection()
    {
        // No driver and no HwMode value gives detection nothing to go on, so reading AllDevices
        // throws.
        TestMachine.Use(null, false, TestMachine.Speakers71);

        Assert.Throws<HwDetectFailureException>(() => Aodev.AllDevices);
    }

    [Fact]
    public void SoundRoomKeepsOnlyHeadphonesAndStereoAndExtraEndpointsCopyTheFirst()
    {
        TestMachine.Use("rtk", TestMachine.Speakers71, TestMachine.Stereo, TestMachine.Headphones, TestMachine.Spdif);
        // Both switches are set after Use but before AllDevices is first read in this test.
        Aodev.PlatformAtLeastFentetiaHomeTheaterOverride = false;
        Aodev.ExtraEndpoints = 2;

        // spk71 and spdif drop out without home theater, leaving spk20 and hp in listed order, and
        // ExtraEndpoints = 2 appends two more spk20 entries.
        Assert.Equal(new[] { "spk20", "hp", "spk20", "spk20" }, Aodev.AllDevices.Select(d => d.Id));
        Assert.Equal(new[] { "spk71", "spdif" }, Aodev.ExcludedDevices.Select(d => d.Id));
        Assert.False(Aodev.PlatformAtLeastFentetiaHomeTheater);
    }

    /// <summary>
    /// Changes natural bass as another program would, through the driver's own interface.
    /// </summary>
    static void TurnNaturalBassOffOnTheDriver(string driver, string id)
    {
        // There is no default case, so a null driver changes nothing; the caller only calls this
        // when a driver is set.
        switch (driver)
        {
            case "rtk":
                DSpruseApiClass rtk = new DSpruseApiClass();
                rtk.Initialize(id);
                rtk.EnableNatureBass(0);
                break;
            case "st":
                int handle;
                new DeviceCtrlClass().GetDeviceHandleFromId(id, out handle);
                new BassMgrHDA2Class().set_Bypass(handle, 2, 1);
                break;
            case "cnxt":
                CnxtSpruceApi cnxt = new CnxtSpruceApi();
                CnxtFentetiaProps props = new CnxtFentetiaProps();
                // The properties are read first so that writing them back changes only natural
                // bass.
                cnxt.GetFentetiaProps2(id, props);
                props.bNaturalBass = false;
                cnxt.SetFentetiaProps2(id, props);
                break;
        }
    }

    [Theory]
    [InlineData("rtk")]
    [InlineData("st")]
    [InlineData("cnxt")]
    [InlineData(null)]
    public void SettingsReachTheDriverReadBackAndFollowTheDriver(string driver)
    {
        TestMachine.Use(driver, TestMachine.Speakers71, TestMachine.Quad, TestMachine.Stereo, TestMachine.Headphones, TestMachine.Spdif);
        IAodevCore spk = Device("spk71");
        // The no-hardware run expects the same table as the three driver families.
        Assert.Equal(new[] { true, true, false, true, false, false }, Supports(spk));
        Assert.Equal(new[] { true, false, false, false, false, false }, Supports(Device("spk40")));
        Assert.Equal(new[] { false, false, true, true, false, false }, Supports(Device("spk20")));
        Assert.Equal(new[] { false, false, false, true, true, false }, Supports(Device("hp")));
        Assert.Equal(new[] { false, false, false, false, false, true }, Supports(Device("spdif")));

        spk.EnablePl2x = true;
        spk.Dimension = EnumFentetiaPLIIxDimension.DIMENSION_PLUS_2;
        spk.CenterWidth = EnumFentetiaPLIIxCenterWidth.CWIDTH_5;
        spk.EnableFentetiaNaturalBass = true;
        spk.NaturalBassBoost = EnumNatBassBoost.BOOST_4DB;
        // No-hardware mode has no driver interface, so the external-change and event checks run
        // only with a driver.
        if (driver != null)
        {
            List<string> raised = new List<string>();
            ((System.ComponentModel.INotifyPropertyChanged)spk).PropertyChanged += (s, e) => raised.Add(e.PropertyName);
            TurnNaturalBassOffOnTheDriver(driver, "spk71");
            Assert.Contains("EnableFentetiaNaturalBass", raised);
            Assert.False(spk.EnableFentetiaNaturalBass);
            // Natural bass is set back on because the read-back checks below expect it on.
            spk.EnableFentetiaNaturalBass = true;
            // Each switch is raised once, though the driver reports it too.
            raised.Clear();
            spk.EnablePl2x = false;
            spk.EnablePl2x = true;
            // Two sets give exactly two notifications, not one from the setter plus one from the
            // driver each time.
            Assert.Equal(2, raised.Count(p => p == "EnablePl2x"));
        }
        Device("spk20").EnableFentetiaSoundSpaceExpander = true;
        Device("hp").EnableFentetiaHeadphone = true;
        Device("spdif").EnableFentetiaDigitalLive = true;
        if (driver != null)
        {
            // New device objects read what the driver keeps.
            Aodev.Reset();
            // In no-hardware mode the read-back uses the objects already in use instead.
            spk = Device("spk71");
        }
        Assert.True(spk.EnablePl2x);
        Assert.Equal(EnumFentetiaPLIIxDimension.DIMENSION_PLUS_2, spk.Dimension);
        Assert.Equal(EnumFentetiaPLIIxCenterWidth.CWIDTH_5, spk.CenterWidth);
        Assert.True(spk.EnableFentetiaNaturalBass);
        Assert.Equal(EnumNatBassBoost.BOOST_4DB, spk.NaturalBassBoost);
        Assert.True(Device("spk20").EnableFentetiaSoundSpaceExpander);
        Assert.True(Device("hp").EnableFentetiaHeadphone);
        Assert.True(Device("spdif").EnableFentetiaDigitalLive);
        // spk40 was never touched, so this shows the spk71 settings did not carry over to it.
        Assert.False(Device("spk40").EnablePl2x);

        Device("hp").EnableFentetiaHeadphone = false;
        Assert.False(Device("hp").EnableFentetiaHeadphone);
    }

    [Fact]
    public void VolumeAndMuteOfOneEndpoint()
    {
        TestMachine.Use("st", TestMachine.Speakers71, TestMachine.Headphones);
        List<string> changed = new List<string>();
        // Each notification records the endpoint id it names.
        DeviceVolumeChanged handler = id => { changed.Add(id); return true; };
        CoreAudEvents.OnDeviceVolumeOrMuteChanged += handler;

        Device("hp").Volume = 0.25f;
        Device("hp").Mute = true;
        // The handler is removed before the asserts so this static event does not keep it into
        // later tests.
        CoreAudEvents.OnDeviceVolumeOrMuteChanged -= handler;

        Assert.Equal(0.25f, Device("hp").Volume);
        Assert.True(Device("hp").Mute);
        Assert.False(Device("spk71").Mute);
        // One notification per change, and only for hp: the volume change and the mute change.
        Assert.Equal(new[] { "hp", "hp" }, changed);
    }

    [Fact]
    public void RegistrySettingsAndLanguage()
    {
        TestMachine.Use("rtk", TestMachine.Speakers71);
        // These are the values read when Use has deleted the registry entries.
        Assert.Equal(Aodev.EnumPlaybackMode.PlaySound, Aodev.PlaybackMode);
        Assert.Equal(Aodev.EnumLoggingMode.None, Aodev.LoggingMode);
        Assert.Equal("1.1.0.0", Aodev.VersionString);

        // The new values are seen without Aodev.Reset, so they are read from the registry on
        // access.
        TestMachine.SetRegistry(Registry.LocalMachine, "PlaybackMode", 1);
        TestMachine.SetRegistry(Registry.LocalMachine, "LoggingMode", 1);
        TestMachine.SetRegistry(Registry.LocalMachine, "Version", "2.2.0.7");
        TestMachine.SetRegistry(Registry.LocalMachine, "DccLang", "fr-FR");
        TestMachine.SetRegistry(Registry.CurrentUser, "DccLang", "de-DE");
        Assert.Equal(Aodev.EnumPlaybackMode.Wasapi, Aodev.PlaybackMode);
        Assert.Equal(Aodev.EnumLoggingMode.CopyToClipboard, Aodev.LoggingMode);
        Assert.Equal("2.2.0.7", Aodev.VersionString);
        Aodev.EnsureLangInit();
        // The CurrentUser language wins over the LocalMachine one.
        Assert.Equal("de-DE", DhtWmcRes.Properties.Resources.Culture.Name);

        TestMachine.SetRegistry(Registry.CurrentUser, "DccLang", null);
        Aodev.EnsureLangInit();
        // With the CurrentUser value deleted, the LocalMachine language is used.
        Assert.Equal("fr-FR", DhtWmcRes.Properties.Resources.Culture.Name);
        // Clears the registry values and Resources.Culture again for the tests that follow.
        TestMachine.Use("rtk");
    }

    [Fact]
    public void PlaysTheTestSoundThroughCoreAudOrWinMM()
    {
        TestMachine.Use("cnxt", TestMachine.Speakers71);
        TestMachine.SetRegistry(Registry.LocalMachine, "PlaybackMode", 1);
        Assert.True(Aodev.PlayAudioFile("spk71"));
        // An id that is not among the endpoints makes playback return false.
        Assert.False(Aodev.PlayAudioFile("unplugged"));

        TestMachine.SetRegistry(Registry.LocalMachine, "PlaybackMode", 0);
        Assert.True(Aodev.PlayAudioFile("spk71"));
        Assert.True(Aodev.SilenceFileExist);
        Aodev.PlaySilenceImmediate();
        // Deletes the PlaybackMode value written above.
        TestMachine.Use("cnxt");
    }
}
