/*
 * Drives the Media Center add-in end to end on the machine that TestMachine.Use sets up. Each test
 * calls Launch after TestMachine.Use and before it makes any model, so the add-in starts on that
 * machine. Tests then build DeviceStateWmc, SliderCode and InfoPageCode directly and check both
 * the models and the Aodev device objects they change. A change from another program is made on a
 * thread-pool thread and then delivered by running Media Center's deferred calls, so every
 * assertion runs on the test thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using CoreAudDefs;
using CoreAudLib;
using DhtWmc;
using DhtWmc.Code;
using DhtWmcRes;
using Microsoft.MediaCenter;
using Microsoft.MediaCenter.Hosting;
using Microsoft.MediaCenter.UI;
using Microsoft.Win32;
using RtkApoApiLib;
using VistaHwWrapper;
using Xunit;
using Res = DhtWmcRes.Properties.Resources;

/// <summary>
/// The Media Center add-in as Media Center runs it: Class1 launched by a host, the page models made
/// as the pages name them, and the test thread as the application thread.
/// </summary>
public class DhtWmcTests
{
    const string Default = "resx://DhtWmc/DhtWmc.Resources/Default";
    const string InfoPage = "resx://DhtWmc/DhtWmc.Resources/InfoPage";

    /// <summary>
    /// Launches the add-in on the machine that TestMachine.Use set up. Pages of earlier tests stop
    /// listening to the endpoint API first.
    /// </summary>
    static AddInHost Launch()
    {
        // Every non-public static field is nulled, not only known handler fields, so whatever an
        // earlier test left registered is dropped before the new pages subscribe.
        foreach (FieldInfo f in typeof(CoreAudEvents).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
            f.SetValue(null, null);
        AddInHost host = new AddInHost();
        Class1 addIn = new Class1();
        // Initialize runs with two empty dictionaries before Launch, in the order a host calls
        // them.
        addIn.Initialize(new Dictionary<string, object>(), new Dictionary<string, object>());
        addIn.Launch(host);
        return host;
    }

    /// <summary>
    /// Minimum is always 0, so SliderPos counts steps from the bottom and Maximum is the step
    /// count, for example 6 for Dimension.
    /// </summary>
    static SliderCode Slider(DeviceState model, EnumSliderCodeProperty property, int maximum)
    {
        return new SliderCode { DevState = model, PropEnum = property, Minimum = 0, Maximum = maximum };
    }

    /// <summary>
    /// The handler stays subscribed for the object's lifetime; the returned list grows with every
    /// later notification, in the order they were raised.
    /// </summary>
    static List<string> Raised(IPropertyObject o)
    {
        List<string> raised = new List<string>();
        o.PropertyChanged += (sender, property) => raised.Add(property);
        return raised;
    }

    /// <summary>
    /// Another program's change comes on another thread; Media Center then runs what was deferred.
    /// </summary>
    static void FromOutside(Action change)
    {
        // Waiting before RunDeferredCalls makes sure the change has finished and queued its
        // deferred calls before they are run.
        Task.Run(change).Wait();
        Application.RunDeferredCalls();
    }

    static void WaitFor(Func<bool> condition)
    {
        Stopwatch watch = Stopwatch.StartNew();
        // Polls every 50 ms for up to 10 seconds, running deferred calls each round so that plug
        // events reach the model.
        while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(10))
        {
            Thread.Sleep(50);
            Application.RunDeferredCalls();
        }
        // The condition is checked once more, so a timeout fails here rather than returning
        // quietly.
        Assert.True(condition());
    }

    static IEnumerable<string> Titles(ListDataSet items)
    {
        // Items are compared by ToString, which gives each endpoint's or technology's title.
        return items.Cast<object>().Select(i => i.ToString());
    }

    [Fact]
    public void LaunchOpensDefaultReloadAddsNoHistoryInfoPageAndExitToStart()
    {
        // A single 7.1 endpoint is enough, because only navigation is checked.
        TestMachine.Use("rtk", TestMachine.Speakers71);
        AddInHost host = Launch();
        Assert.Equal(Default, host.PageSession.CurrentPage);
        Assert.Contains("<a:DeviceStateWmc Name=\"Model\"/>", host.PageSession.CurrentMarkup);

        // Reloading puts the Default page back without adding a history entry, so HistoryCount
        // stays 0.
        Class1.ReloadApp();
        Assert.Equal(Default, host.PageSession.CurrentPage);
        Assert.Equal(0, host.PageSession.HistoryCount);

        // A fresh model is made for each call, as Media Center would make one for each page.
        new DeviceStateWmc().NavigateToInfoPage();
        Assert.Equal(InfoPage, host.PageSession.CurrentPage);
        Assert.Contains("<a:InfoPageCode Name=\"Page\"/>", host.PageSession.CurrentMarkup);
        Assert.Equal(1, host.PageSession.HistoryCount);

        new DeviceStateWmc().Exit();
        // Exit leaves the add-in, so the environment records exactly one navigation, to the Media
        // Center start page.
        Assert.Equal(PageId.Start, Assert.Single(host.MediaCenterEnvironment.PagesNavigatedTo));
    }

    [Fact]
    public void EndpointsListTheDefaultFirstSelectedAndChoosingOneFollows()
    {
        TestMachine.Use("rtk", TestMachine.Stereo, TestMachine.Speakers71, TestMachine.Headphones);
        Launch();
        DeviceStateWmc model = new DeviceStateWmc();
        // Endpoints keep the order given to TestMachine.Use; the default endpoint, 7.1, is
        // selected at index 1 instead of being moved first.
        Assert.Equal(new[] { SH.Title_Speakers_2, SH.Title_Speakers_7_1, SH.Title_HeadPhones }, Titles(model.Endpoints));
        Assert.Equal(1, model.SelectedIndex);
        Assert.Equal("spk71", model.Id);

        ((FentetiaDevice)model.Endpoints[2]).SelectedIndex = 2;
        Assert.Equal("hp", model.Id);
        Assert.True(((FentetiaDevice)model.Endpoints[2]).IsSelected);
        Assert.Equal(new[] { SH.TechFentetiaHP, SH.TechFentetiaNatBass }, Titles(model.Technologies));

        // With no default endpoint the first one is selected.
        TestMachine.Use("rtk", TestMachine.Stereo, TestMachine.Speakers71.Replace("yes", "no"));
        Launch();
        Assert.Equal(0, new DeviceStateWmc().SelectedIndex);
    }

    [Fact]
    public void EachSupportedTechnologyShowsItsStateAndTogglesOnTheDevice()
    {
        TestMachine.Use("rtk", TestMachine.Speakers71, TestMachine.Stereo, TestMachine.Headphones, TestMachine.Spdif);
        Launch();
        DeviceStateWmc model = new DeviceStateWmc();
        // Row i lists the technologies of endpoint i in the order passed to Use: 7.1, stereo,
        // headphones, S/PDIF.
        string[][] expected =
        {
            new[] { SH.TechPl2x, SH.TechFentetiaNatBass },
            new[] { SH.TechFentetiaSoundSpace, SH.TechFentetiaNatBass },
            new[] { SH.TechFentetiaHP, SH.TechFentetiaNatBass },
            new[] { SH.TechDDL },
        };
        for (int i = 0; i < expected.Length; ++i)
        {
            model.SelectedIndex = i;
            Assert.Equal(expected[i], Titles(model.Technologies));
            foreach (FentetiaTech tech in model.Technologies)
            {
                // Each technology starts off and shows the On label as soon as it is enabled, with
                // no deferred call needed.
                Assert.Equal(Res.LabelTechStateOff, tech.EnabledText);
                tech.Enabled = true;
                Assert.Equal(Res.LabelTechStateOn, tech.EnabledText);
            }
        }
        model.SelectedIndex = 0;
        ((FentetiaTech)model.Technologies[1]).Enabled = false;

        // New device objects read what the driver keeps.
        Aodev.Reset();
        IAodevCore[] cores = Aodev.AllDevices;
        Assert.True(cores[0].EnablePl2x);
        Assert.False(cores[0].EnableFentetiaNaturalBass);
        Assert.True(cores[1].EnableFentetiaSoundSpaceExpander && cores[1].EnableFentetiaNaturalBass);
        Assert.True(cores[2].EnableFentetiaHeadphone && cores[2].EnableFentetiaNaturalBass);
        Assert.True(cores[3].EnableFentetiaDigitalLive);
    }

    [Fact]
    public void SlidersStepWithinTheirBoundsReachTheDeviceAndFollowChangesFromOutside()
    {
        TestMachine.Use("rtk", TestMachine.Speakers71);
        Launch();
        DeviceStateWmc model = new DeviceStateWmc();
        IAodevCore core = Aodev.AllDevices[0];
        // Maximums are the step counts of each range: Dimension 0 to 6, Center Width 0 to 7, Boost
        // 0 to 6, Volume 0 to 100 percent.
        SliderCode dimension = Slider(model, EnumSliderCodeProperty.Dimension, 6);
        SliderCode centerWidth = Slider(model, EnumSliderCodeProperty.CenterWidth, 7);
        SliderCode boost = Slider(model, EnumSliderCodeProperty.NaturalBassBoost, 6);
        SliderCode volume = Slider(model, EnumSliderCodeProperty.VolumePercent, 100);
        Assert.Equal(new[] { SH.ParamDimension, SH.ParamCenterWidth, SH.ParamBoost, SH.LabelVolume },
            new[] { dimension.Label, centerWidth.Label, boost.Label, volume.Label });

        // Dimension starts at 3, the middle of 0 to 6. Five NextValue calls stop at 6 after three
        // steps, which is DIMENSION_PLUS_3; eight PreviousValue calls stop at 0, which is
        // DIMENSION_MINUS_3.
        Assert.Equal(3, dimension.SliderPos);
        for (int i = 0; i < 5; ++i)
            dimension.NextValue();
        Assert.True(dimension.IsAtMax);
        Assert.Equal(EnumFentetiaPLIIxDimension.DIMENSION_PLUS_3, core.Dimension);
        for (int i = 0; i < 8; ++i)
            dimension.PreviousValue();
        Assert.True(dimension.IsAtMin);
        Assert.Equal(EnumFentetiaPLIIxDimension.DIMENSION_MINUS_3, core.Dimension);

        // A step down and a step up come back to the starting width, so the device is left at
        // CWIDTH_1.
        centerWidth.PreviousValue();
        centerWidth.NextValue();
        Assert.Equal(EnumFentetiaPLIIxCenterWidth.CWIDTH_1, core.CenterWidth);
        boost.NextValue();
        Assert.Equal(EnumNatBassBoost.BOOST_1DB, core.NaturalBassBoost);
        volume.NextValue();
        // One step up from 50 percent gives 51, which the device holds as 0.51.
        Assert.Equal(0.51f, core.Volume, 3);

        List<string> raised = Raised(dimension);
        // Dimension belongs to the first technology, so the slider stays disabled until that
        // technology is enabled, and enabling it raises Enabled.
        Assert.False(dimension.Enabled);
        ((FentetiaTech)model.Technologies[0]).Enabled = true;
        Assert.Contains("Enabled", raised);
        Assert.True(dimension.Enabled);
        FromOutside(() =>
        {
            DSpruseApiClass driver = new DSpruseApiClass();
            driver.Initialize(core.Id);
            // Driver value 9 is read back as slider position 5.
            driver.SetDimension(9);
        });
        Assert.Contains("SliderPos", raised);
        Assert.Equal(5, dimension.SliderPos);
    }

    [Fact]
    public void PictureAndLogoFollowTheEndpointAndItsSettings()
    {
        TestMachine.Use("rtk", TestMachine.Speakers71, TestMachine.Headphones, TestMachine.Spdif);
        Launch();
        DeviceStateWmc model = new DeviceStateWmc();
        // A 7.1 endpoint on the home theater tier shows the theatre logo.
        Assert.Equal("resx://DhtWmc/DhtWmc.Resources/LogoTheatre", model.LogoImage.Source);
        Assert.Equal("Fentetia7_1Pl2Off", model.TechImageString);
        ((FentetiaTech)model.Technologies[0]).Enabled = true;
        // With the first technology on, the picture shows the Dimension value; the slider's middle
        // step shows as Dimension4.
        Assert.Equal("Fentetia7_1Dimension4", model.TechImageString);
        Assert.Equal("resx://DhtWmc/DhtWmc.Resources/Fentetia7_1Dimension4", model.TechImage.Source);
        SliderCode centerWidth = Slider(model, EnumSliderCodeProperty.CenterWidth, 7);
        // Only the focused slider decides the picture, so Dimension loses focus before Center
        // Width takes it; one step up then shows Center2.
        Slider(model, EnumSliderCodeProperty.Dimension, 6).IsFocused = false;
        centerWidth.IsFocused = true;
        centerWidth.NextValue();
        Assert.Equal("Fentetia7_1Center2", model.TechImageString);
        model.IsExpanded = true;
        // While the page is expanded the picture goes back to the plain technology-off image,
        // whatever the slider focus is.
        Assert.Equal("Fentetia7_1Pl2Off", model.TechImageString);
        model.IsExpanded = false;

        model.SelectedIndex = 1;
        Assert.Equal("FentetiaHpOffNatBassOff", model.TechImageString);
        ((FentetiaTech)model.Technologies[0]).Enabled = true;
        ((FentetiaTech)model.Technologies[1]).Enabled = true;
        // Headphones with both technologies on show the headphone picture with Natural Bass at
        // step 1.
        Assert.Equal("FentetiaHpOnNatBass1", model.TechImageString);

        model.SelectedIndex = 2;
        Assert.Equal("Fentetia5_1Pl2Off", model.TechImageString);
        ((FentetiaTech)model.Technologies[0]).Enabled = true;
        Assert.Equal("Fentetia5_1Dimension4", model.TechImageString);

        TestMachine.Use("rtk", TestMachine.Headphones);
        // Lowering the platform tier before Launch makes the add-in show the sound room logo even
        // with the same endpoint.
        Aodev.PlatformAtLeastFentetiaHomeTheaterOverride = false;
        Launch();
        Assert.Equal("resx://DhtWmc/DhtWmc.Resources/LogoSoundRoom", new DeviceStateWmc().LogoImage.Source);
    }

    [Fact]
    public void PlaysTheTestSoundOnTheSelectedEndpoint()
    {
        TestMachine.Use("cnxt", TestMachine.Speakers71, TestMachine.Headphones);
        // PlaybackMode 1 in the local-machine registry is part of the setup that PlaySound reads.
        TestMachine.SetRegistry(Registry.LocalMachine, "PlaybackMode", 1);
        Launch();
        DeviceStateWmc model = new DeviceStateWmc();
        model.SelectedIndex = 1;
        Assert.True(model.PlaySound());
        // Use is called again with no endpoints so that later tests do not start from this
        // machine.
        TestMachine.Use("cnxt");
    }

    [Fact]
    public void InformationTopicsByTierTextBackAndRebuiltOnADevicePropertyChange()
    {
        TestMachine.Use("rtk", TestMachine.Speakers71, TestMachine.Headphones);
        AddInHost host = Launch();
        new DeviceStateWmc().NavigateToInfoPage();
        InfoPageCode page = new InfoPageCode();
        // Topics 3 to 5 are visible on the home theater tier; topic 4 is labelled for 7.1 output.
        Assert.True(page.InfoTextVisible3 && page.InfoTextVisible4 && page.InfoTextVisible5);
        Assert.Equal(Res.infoIndex4_7_1, page.InfoLabel4);
        // Choosing a topic by setting its InfoIndex flag puts that topic's text into InfoText.
        page.InfoIndex4 = true;
        Assert.Equal(Res.infoRtf4_7_1, page.InfoText);
        // IInfoItem is read by name: MelmeNex, beside it in the tests, builds the same interface.
        Assert.Equal(new[] { Res.infoIndex0_UsingDcc, Res.infoIndex4_7_1, Res.infoIndex1_HP, Res.infoIndex6_OtherFeatures },
            page.TOC.Cast<object>().Select(i => i.GetType().GetProperty("InfoIndexString").GetValue(i, null)));

        object before = page.TOC[1];
        // This page is made before the change and its TOC is not read until after it, so it builds
        // its topics from the new device state.
        InfoPageCode unread = new InfoPageCode();
        string id = Aodev.AllDevices[0].Id;
        bool rebuilt = false;
        page.CoreAudPropertyChanged += (s, e) => rebuilt = true;
        FromOutside(() =>
        {
            DSpruseApiClass driver = new DSpruseApiClass();
            driver.Initialize(id);
            driver.EnablePrologicIIx(1);
        });
        Assert.True(rebuilt);
        // The change rebuilds the topic list, so the item at position 1 is a new object.
        Assert.NotSame(before, page.TOC[1]);
        Assert.Equal(4, unread.TOC.Count);
        // Out of home theater mode, the index of Other Features is mapped onto the short list.
        page.Helper.DhtMode = false;
        // Index 6 is still mapped to Other Features when DhtMode is false.
        Assert.Equal(Res.infoIndex6_OtherFeatures, page.Helper.GetLinkLabel(6));

        // Going back from the one entry of history returns to Default.
        host.PageSession.GoBack();
        Assert.Equal(Default, host.PageSession.CurrentPage);

        // Below the Home Theater tier the per-output pages are hidden and topic 6 is the fourth.
        TestMachine.Use("rtk", TestMachine.Headphones);
        Aodev.PlatformAtLeastFentetiaHomeTheaterOverride = false;
        Launch();
        page = new InfoPageCode();
        Assert.False(page.InfoTextVisible3 || page.InfoTextVisible4 || page.InfoTextVisible5);
        Assert.Equal(Res.infoIndex6_OtherFeatures, page.InfoLabel6);
        page.InfoIndex6 = true;
        // Below that tier topic 6 opens the text made for the ten-foot view.
        Assert.Equal(Res.infoRtf6_OtherFeatures_10ft, page.InfoText);
    }

    [Fact]
    public void EndpointsPluggedAndUnpluggedAndOutsideVolumeChangesReachThePage()
    {
        TestMachine.Use("st", TestMachine.Speakers71, TestMachine.Headphones);
        Launch();
        DeviceStateWmc model = new DeviceStateWmc();
        // Rewriting the endpoints file plugs in S/PDIF; the model sees it only after the change is
        // noticed, so WaitFor polls.
        File.WriteAllLines(TestMachine.EndpointsFile, new[] { TestMachine.Speakers71, TestMachine.Headphones, TestMachine.Spdif });
        WaitFor(() => model.Endpoints.Count == 3);
        // Unplugging the selected 7.1 endpoint moves the selection to headphones, as the
        // technology list shows.
        File.WriteAllLines(TestMachine.EndpointsFile, new[] { TestMachine.Headphones, TestMachine.Spdif });
        WaitFor(() => model.Endpoints.Count == 2);
        Assert.Equal(new[] { SH.Title_HeadPhones, SH.Title_SPDIF }, Titles(model.Endpoints));
        Assert.Equal(new[] { SH.TechFentetiaHP, SH.TechFentetiaNatBass }, Titles(model.Technologies));

        SliderCode volume = Slider(model, EnumSliderCodeProperty.VolumePercent, 100);
        List<string> raised = Raised(volume);
        // A volume change on an endpoint that is not selected raises nothing on the volume slider.
        FromOutside(() => new CoreAud().SetVolume("spdif", 0.2f));
        Assert.Empty(raised);
        FromOutside(() => new CoreAud().SetVolume("hp", 0.456f));
        Assert.Contains("SliderPos", raised);
        // 0.456 is shown as 46 on the 0 to 100 slider.
        Assert.Equal(46, volume.SliderPos);

        // With no endpoints the page is still made, and selects the first one plugged in.
        TestMachine.Use("st");
        Launch();
        model = new DeviceStateWmc();
        // With no endpoint there is nothing to play, so PlaySound returns false instead of
        // throwing.
        Assert.False(model.PlaySound());
        File.WriteAllLines(TestMachine.EndpointsFile, new[] { TestMachine.Headphones });
        WaitFor(() => model.Endpoints.Count == 1);
        Assert.Equal("hp", model.Id);
    }

    [Fact]
    public void ADriverFailureShowsTheDriverErrorDialogOnce()
    {
        // This setup makes hardware detection fail, so every model constructor throws below.
        TestMachine.Use(null, false, TestMachine.Speakers71);
        AddInHost host = Launch();
        Assert.Throws<HwDetectFailureException>(() => new DeviceStateWmc());
        Class1.ReloadApp();
        Assert.Throws<HwDetectFailureException>(() => new DeviceStateWmc());
        // Two failures, before and after a reload, still show the driver error dialog only once.
        Assert.Equal(new[] { SH.MsgAudioDriverError }, host.MediaCenterEnvironment.Dialogs);
    }
}
