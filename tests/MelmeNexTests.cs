/*
 * Drives MelmeNex, the Windows Forms program, in this process on the machine that TestMachine.Use
 * sets up, plus two runs of MelmeNex.exe in a child process for its command-line switches. Open
 * builds MainForm as the program does, and tests reach the controls window through ControlsForm.
 * They then call its handlers directly or change named child controls, and check the device
 * objects from Aodev and the pictures drawn. Endpoint plugging is made by rewriting
 * TestMachine.EndpointsFile and waited for with Pump or Unplug. Message boxes are read and closed
 * from a timer, so no test stops on a modal box.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using CoreAudDefs;
using CoreAudLib;
using DhtWmcRes;
using MelmeNex;
using Microsoft.Win32;
using RtkApoApiLib;
using VistaHwWrapper;
using Zentalia.GenericControls;
using Xunit;

public class MelmeNexTests
{
    /// <summary>
    /// Opens MainForm as Program does, without blocking in Application.Run.
    /// </summary>
    static MainForm Open()
    {
        // The private static flag is reset to true before each form, so a driver error in this
        // test is treated as the first one again and shows its message box.
        typeof(AppUtils).GetField("firstAudioDriverError", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
        MainForm form = new MainForm();
        form.Show();
        // One pass of the message loop lets the form and its controls window finish showing before
        // the test reads them.
        Application.DoEvents();
        return form;
    }

    static MainFormCtrls Ctrls(MainForm form)
    {
        return (MainFormCtrls)form.ControlsForm;
    }

    static T Find<T>(Control parent, string name) where T : Control
    {
        // The search goes through every level of child controls; a missing name throws
        // IndexOutOfRangeException instead of returning null.
        return (T)parent.Controls.Find(name, true)[0];
    }

    static string[] Technologies(MainFormCtrls ctrls)
    {
        // Technologies are read as the names of the controls in panelTechs, in their order there.
        return Find<Panel>(ctrls, "panelTechs").Controls.Cast<Control>().Select(c => c.Name).ToArray();
    }

    static Color Colour(string resource)
    {
        ResourceManager resources = new ResourceManager("MelmeNex.Properties.Resources", typeof(MainForm).Assembly);
        // A resource image is identified by the colour of its top-left pixel, and the drawn
        // pictures are compared with that colour.
        return ((Bitmap)resources.GetObject(resource)).GetPixel(0, 0);
    }

    static void Pump(Func<bool> until)
    {
        // Runs the message loop at most 500 times, 20 ms apart, which is about 10 seconds; callers
        // assert the condition again afterwards.
        for (int i = 0; i < 500 && !until(); ++i)
        {
            Application.DoEvents();
            Thread.Sleep(20);
        }
    }

    /// <summary>
    /// Runs the action, and closes each message box that the program shows meanwhile.
    /// </summary>
    static List<string> MessageBoxes(Action action)
    {
        List<string> texts = new List<string>();
        // A Windows Forms timer ticks on the UI thread, and only while that thread pumps messages,
        // which a modal message box does while it is shown.
        using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 })
        {
            timer.Tick += (s, e) =>
            {
                // Boxes are found by type name and copied into an array first, because closing one
                // changes Application.OpenForms during the loop.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
                {
                    // The text comes from the box's private msgbox_text field and is recorded
                    // before the box is closed.
                    texts.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                    box.Close();
                }
            };
            timer.Start();
            action();
        }
        return texts;
    }

    /// <summary>
    /// Unplugs an endpoint and waits until the endpoint API has seen it go.
    /// </summary>
    static void Unplug(string line)
    {
        using (ManualResetEvent gone = new ManualResetEvent(false))
        {
            // Subscribing before the file changes keeps the event from being missed; the handler
            // reacts to any configuration change, not only to this endpoint.
            DeviceConfigChanged handler = (added, id) => { gone.Set(); return true; };
            CoreAudEvents.OnDeviceConfigChanged += handler;
            // Only lines equal to the given one are removed, so the other endpoints stay plugged
            // in.
            File.WriteAllLines(TestMachine.EndpointsFile, File.ReadAllLines(TestMachine.EndpointsFile).Where(l => l != line));
            Assert.True(gone.WaitOne(10000));
            CoreAudEvents.OnDeviceConfigChanged -= handler;
        }
    }

    [Fact]
    public void StartsOnceOpensBothWindowsAndEndsWithoutADriver()
    {
        TestMachine.Use("rtk", TestMachine.Speakers71);
        using (ManualResetEvent held = new ManualResetEvent(false))
        using (ManualResetEvent release = new ManualResetEvent(false))
        {
            Thread otherInstance = new Thread(() =>
            {
                // The thread creates the named mutex already owned and keeps it until released. A
                // mutex must be released by the thread that owns it, which is why the thread waits
                // for a signal instead of returning.
                Mutex mutex = new Mutex(true, "DhtMelmeNex2_2");
                held.Set();
                release.WaitOne();
                mutex.ReleaseMutex();
            });
            otherInstance.Start();
            held.WaitOne();
            // While another holder has the mutex, the program's entry point returns without
            // opening a MainForm.
            typeof(MainForm).Assembly.EntryPoint.Invoke(null, null);
            Assert.Empty(Application.OpenForms.OfType<MainForm>());
            release.Set();
            otherInstance.Join();
        }

        MainForm form = Open();
        MainFormCtrls ctrls = Ctrls(form);
        Assert.True(ctrls.Visible);
        Assert.Same(form, ctrls.Owner);
        Assert.Equal(form.Location, ctrls.Location);
        // The main window's client area is 800 by 520.
        Assert.Equal(new Size(800, 520), form.ClientSize);
        // Closing through the controls window disposes it; Pump lets the close go through the
        // message loop first.
        ctrls.btnClose_Click(null, EventArgs.Empty);
        Pump(() => ctrls.IsDisposed);
        Assert.True(ctrls.IsDisposed);

        TestMachine.Use(null, false, TestMachine.Speakers71);
        List<string> boxes = MessageBoxes(() =>
        {
            form = Open();
            Pump(() => form.IsDisposed);
        });
        // Without a driver the program shows one box, the driver error and the exiting notice
        // separated by a blank line, and then disposes the form.
        Assert.Equal(new[] { SH.MsgAudioDriverError + Environment.NewLine + Environment.NewLine + SH.MsgExiting }, boxes);
        Assert.True(form.IsDisposed);
    }

    static string RunMelmeNex(string arguments)
    {
        // The exe is started under mono from the test's base directory, with output redirected so
        // the test can read it.
        ProcessStartInfo start = new ProcessStartInfo("mono", "MelmeNex.exe " + arguments)
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory
        };
        // Mono sends trace output to standard output with this setting, so the program's trace
        // lines can be matched.
        start.EnvironmentVariables["MONO_TRACE_LISTENER"] = "Console.Out";
        using (Process melmeNex = Process.Start(start))
        {
            // Output is read asynchronously before waiting, so a child that fills the pipe cannot
            // block while the test waits for it to exit.
            var output = melmeNex.StandardOutput.ReadToEndAsync();
            bool exited = melmeNex.WaitForExit(60000);
            // A run still going after 60 seconds is killed, and the assertion below then fails
            // with the switches named.
            if (!exited)
                melmeNex.Kill();
            Assert.True(exited, "MelmeNex " + arguments + " did not exit");
            Assert.Equal(0, melmeNex.ExitCode);
            return output.Result;
        }
    }

    [Fact]
    public void SwitchesDoTheirTaskAndExit()
    {
        TestMachine.Use(null, false, TestMachine.Stereo, TestMachine.Speakers71, TestMachine.Headphones);
        // When detection fails, -ps -dsr exits with code 0 and prints nothing about DSR.
        Assert.DoesNotContain("Simulating DSR", RunMelmeNex("-ps -dsr"));

        TestMachine.Use("rtk", TestMachine.Stereo, TestMachine.Speakers71, TestMachine.Headphones);
        IAodevCore stereo = Aodev.AllDevices[0], headphones = Aodev.AllDevices[2];
        stereo.EnableFentetiaSoundSpaceExpander = stereo.EnableFentetiaNaturalBass = headphones.EnableFentetiaHeadphone = true;
        // A new folder named by a GUID gives the copied sleep program its own place as DhtTray.
        string trayFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(trayFolder);
        File.Copy("/bin/sleep", Path.Combine(trayFolder, "DhtTray"));
        Process.Start("chmod", "+x " + Path.Combine(trayFolder, "DhtTray")).WaitForExit();
        // Setting the install path ends the run; nothing else is done.
        Assert.DoesNotContain("Setting Fentetia Enabled", RunMelmeNex("-setupInstallPath -u"));
        using (Process tray = Process.Start(Path.Combine(trayFolder, "DhtTray"), "60"))
        {
            // With -u the program ends the running DhtTray, which must exit within 10 seconds, and
            // turns Fentetia off.
            string output = RunMelmeNex("-u -dsr -ep 1");

            Assert.True(tray.WaitForExit(10000));
            Assert.Contains("Simulating DSR", output);
            // The disable lines name the stereo device, then headphones, then stereo again, and
            // each device's technologies end up off.
            Assert.Equal(new[] { "Speakers (Test Stereo)", "Headphones (Test)", "Speakers (Test Stereo)" },
                Regex.Matches(output, "Setting Fentetia Enabled = False on device: (.*)").Cast<Match>().Select(m => m.Groups[1].Value.Trim()));
        }
        Assert.False(stereo.EnableFentetiaSoundSpaceExpander || stereo.EnableFentetiaNaturalBass || headphones.EnableFentetiaHeadphone);
        // Mono keeps the registry as this process first read it, so the value is read afresh, and
        // taken away again, in a new application domain.
        AppDomain fresh = AppDomain.CreateDomain("registry");
        fresh.DoCallBack(() =>
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Fentetia\Fentetia Control Center", true))
            {
                AppDomain.CurrentDomain.SetData("InstallPath", key.GetValue("InstallPath"));
                key.DeleteValue("InstallPath");
                key.Flush();
            }
        });
        // Setting the install path stores the full path of MelmeNex.exe in the base directory; the
        // value is deleted so later runs start without it.
        Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MelmeNex.exe"), fresh.GetData("InstallPath"));
        AppDomain.Unload(fresh);
        // The final Use leaves an rtk machine with no endpoints for later tests.
        TestMachine.Use("rtk");
    }

    [Fact]
    public void EndpointsShowTheSelectedOneAndFollowPlugging()
    {
        TestMachine.Use("st", TestMachine.Stereo, TestMachine.Speakers71, TestMachine.Headphones);
        MainForm form = Open();
        MainFormCtrls ctrls = Ctrls(form);
        Label title = Find<Label>(ctrls, "lblTitle");
        ListBox list = Find<ListBox>(ctrls, "lstEndpoints");

        // The default endpoint, 7.1, is selected at start, although it is second in the list.
        Assert.Equal(SH.Title_Speakers_7_1, title.Text);
        Assert.Equal(new[] { SH.Title_Speakers_2, SH.Title_Speakers_7_1, SH.Title_HeadPhones }, list.Items.Cast<object>().Select(o => o.ToString()));
        Assert.Equal(new[] { "Pl2x", "FentetiaNaturalBass" }, Technologies(ctrls));

        list.SelectedIndex = 2;
        Assert.Equal(SH.Title_HeadPhones, title.Text);
        Assert.Equal(new[] { "FentetiaHeadphone", "FentetiaNaturalBass" }, Technologies(ctrls));
        // The Dimension slider belongs to 7.1 output and is hidden for headphones.
        Assert.False(Find<BitmapTrackBar>(ctrls, "sliderDimension").Visible);

        File.AppendAllText(TestMachine.EndpointsFile, TestMachine.Spdif + Environment.NewLine);
        // A plugged-in endpoint is added to the list without changing the selection, so the title
        // still names headphones.
        Pump(() => list.Items.Count == 4);
        Assert.Equal(4, list.Items.Count);
        Assert.Equal(SH.Title_HeadPhones, title.Text);
        ctrls.btnClose_Click(null, EventArgs.Empty);
    }

    [Fact]
    public void TechnologiesShowTheirStateAndToggleOnTheDevice()
    {
        TestMachine.Use("cnxt", TestMachine.Stereo);
        MainForm form = Open();
        MainFormCtrls ctrls = Ctrls(form);
        Assert.Equal(new[] { "FentetiaSoundSpaceExpander", "FentetiaNaturalBass" }, Technologies(ctrls));

        // Checking the box turns the technology on in the device immediately and relabels the box
        // with its On state.
        Find<CheckBox>(ctrls, "FentetiaSoundSpaceExpander").Checked = true;
        Assert.True(Aodev.AllDevices[0].EnableFentetiaSoundSpaceExpander);
        Assert.Equal(SH.TechFentetiaSoundSpace + ": " + DhtWmcRes.Properties.Resources.LabelTechStateOn,
            Find<CheckBox>(ctrls, "FentetiaSoundSpaceExpander").Text);

        // A change made on the device object unchecks the box with no message pumping.
        Aodev.AllDevices[0].EnableFentetiaSoundSpaceExpander = false;
        Assert.False(Find<CheckBox>(ctrls, "FentetiaSoundSpaceExpander").Checked);
        ctrls.btnClose_Click(null, EventArgs.Empty);
    }

    [Fact]
    public void SlidersSetTheDeviceByMouseAndKeyboardAndFollowIt()
    {
        TestMachine.Use("rtk", TestMachine.Speakers71, TestMachine.Headphones);
        MainForm form = Open();
        MainFormCtrls ctrls = Ctrls(form);
        IAodevCore device = Aodev.AllDevices[0];
        BitmapTrackBar dimension = Find<BitmapTrackBar>(ctrls, "sliderDimension");
        // Points 5 pixels inside the right and left edges of the slider, halfway down 100 pixels,
        // stand for its highest and lowest positions.
        Point right = new Point(dimension.Right - 5, dimension.Top + 50), left = new Point(dimension.Left + 5, dimension.Top + 50);

        Assert.True(dimension.Visible);
        Assert.False(dimension.Enabled);
        Assert.Equal((int)EnumFentetiaPLIIxDimension.DIMENSION_ZERO, dimension.SliderPosition);
        // While Pl2x is off the slider is disabled, so a press and release on it leave the device
        // at zero.
        ctrls.MyMouseDown(form, new MouseEventArgs(MouseButtons.Left, 1, right.X, right.Y, 0));
        ctrls.MainFormCtrls_MouseUp(form, new MouseEventArgs(MouseButtons.Left, 1, right.X, right.Y, 0));
        Assert.Equal(EnumFentetiaPLIIxDimension.DIMENSION_ZERO, device.Dimension);

        Find<CheckBox>(ctrls, "Pl2x").Checked = true;
        Assert.True(dimension.Enabled);
        // MyMouseDown returns true when it handles the press, and the device takes the new value
        // at once, not on release.
        Assert.True(ctrls.MyMouseDown(form, new MouseEventArgs(MouseButtons.Left, 1, right.X, right.Y, 0)));
        Assert.Equal(EnumFentetiaPLIIxDimension.DIMENSION_PLUS_3, device.Dimension);
        // Moving with the left button held drags to the lowest position; a move with no button
        // pressed is not handled.
        Assert.True(ctrls.MouseMoveMe(form, new MouseEventArgs(MouseButtons.Left, 0, left.X, left.Y, 0)));
        ctrls.MainFormCtrls_MouseUp(form, new MouseEventArgs(MouseButtons.Left, 1, left.X, left.Y, 0));
        Assert.Equal(EnumFentetiaPLIIxDimension.DIMENSION_MINUS_3, device.Dimension);
        Assert.False(ctrls.MouseMoveMe(form, new MouseEventArgs(MouseButtons.None, 0, right.X, right.Y, 0)));

        // Right and Left step by one value; a step below DIMENSION_MINUS_3 is ignored.
        ctrls.MainFormCtrls_KeyDown(form, new KeyEventArgs(Keys.Right));
        Assert.Equal(EnumFentetiaPLIIxDimension.DIMENSION_MINUS_2, device.Dimension);
        ctrls.MainFormCtrls_KeyDown(form, new KeyEventArgs(Keys.Left));
        ctrls.MainFormCtrls_KeyDown(form, new KeyEventArgs(Keys.Left));
        Assert.Equal(EnumFentetiaPLIIxDimension.DIMENSION_MINUS_3, device.Dimension);

        DSpruseApiClass driver = new DSpruseApiClass();
        driver.Initialize(device.Id);
        // Driver value 4 + 5 is read back as slider position 5, the same mapping the add-in tests
        // expect.
        driver.SetDimension(4 + 5);
        Assert.Equal(5, dimension.SliderPosition);

        // A click on the track itself; another endpoint and back: the thumb shows the device's value.
        typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(dimension, new object[] { new MouseEventArgs(MouseButtons.Left, 1, dimension.Width - 5, 50, 0) });
        // A click on the track near its right end sets the device to the highest value, like a
        // click on the slider.
        Assert.Equal(EnumFentetiaPLIIxDimension.DIMENSION_PLUS_3, device.Dimension);
        ListBox list = Find<ListBox>(ctrls, "lstEndpoints");
        list.SelectedIndex = 1;
        list.SelectedIndex = 0;
        // Leaving the endpoint and coming back makes the slider read the device again, so PLUS_3
        // shows as position 6.
        Assert.Equal(6, dimension.SliderPosition);
        ctrls.btnClose_Click(null, EventArgs.Empty);

        // A bar of values 2 to 8 on a track from 10 to 99, with no thumb image: each value reads
        // back as set, and a value set again after another moves the thumb back.
        BitmapTrackBar bar = new BitmapTrackBar { Minimum = 2, Maximum = 8, TrackballLeft = 10, TrackballRight = 99 };
        foreach (int value in new[] { 2, 5, 8 })
        {
            bar.SliderPosition = value;
            Assert.Equal(value, bar.SliderPosition);
        }
        typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(bar, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 60, 5, 0) });
        // A click at x 60 on this track gives value 4.
        Assert.Equal(4, bar.SliderPosition);
        bar.SliderPosition = 7;
        bar.SliderPosition = 4;
        // Setting 7 and then 4 leaves the bar at 4, so the thumb moves back when a value is set
        // again.
        Assert.Equal(4, bar.SliderPosition);
    }

    [Fact]
    public void PictureFollowsTheEndpointItsTechnologiesTheFocusedSliderAndThePlatform()
    {
        TestMachine.Use("rtk", TestMachine.Speakers71, TestMachine.Stereo);
        MainForm form = Open();
        MainFormCtrls ctrls = Ctrls(form);
        // Pixels are taken from the form's last drawn image, not from the screen.
        Func<Point, Color> picture = p => form.LastImage.GetPixel(p.X, p.Y);
        Point tech = new Point(400, 200), logo = new Point(50, 460);

        Assert.Equal(Colour("Fentetia7_1Pl2Off"), picture(tech));
        Assert.Equal(Colour("LogoTheatre"), picture(logo));
        Assert.Equal(Colour("Background"), picture(new Point(5, 5)));

        Find<CheckBox>(ctrls, "Pl2x").Checked = true;
        Aodev.AllDevices[0].Dimension = EnumFentetiaPLIIxDimension.DIMENSION_MINUS_1;
        // With Pl2x on, DIMENSION_MINUS_1 shows the Dimension3 picture.
        Assert.Equal(Colour("Fentetia7_1Dimension3"), picture(tech));
        BitmapTrackBar centerWidth = Find<BitmapTrackBar>(ctrls, "sliderCenterWidth");
        // A press near the right end of Center Width focuses it and sets the highest width, so the
        // Center8 picture shows; the release is at 0,0, outside any slider.
        ctrls.MyMouseDown(form, new MouseEventArgs(MouseButtons.Left, 1, centerWidth.Right - 5, centerWidth.Top + 50, 0));
        ctrls.MainFormCtrls_MouseUp(form, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
        Assert.Equal(Colour("Fentetia7_1Center8"), picture(tech));

        Aodev.PlatformAtLeastFentetiaHomeTheaterOverride = false;
        // A configuration change rereads the platform tier, so the picture turns to the stereo
        // image and the logo to the sound room one.
        ctrls.OnDeviceConfigChanged(false, null);
        Assert.Equal(Colour("FentetiaStereoSseOffNatBassOff"), picture(tech));
        Assert.Equal(Colour("LogoSoundRoom"), picture(logo));
        ctrls.btnClose_Click(null, EventArgs.Empty);
    }

    [Fact]
    public void VolumeAndMuteOfTheSelectedEndpoint()
    {
        TestMachine.Use("rtk", TestMachine.Headphones);
        MainForm form = Open();
        MainFormCtrls ctrls = Ctrls(form);
        Func<Color> volume = () => ((Bitmap)Find<PictureBox>(ctrls, "imgVolume").Image).GetPixel(0, 0);
        IAodevCore device = Aodev.AllDevices[0];

        // 3/7 of full volume shows the Volume_3 image. The Up key adds one seventh, to 4/7, and
        // the image follows.
        new CoreAud().SetVolume(device.Id, 3 / 7f);
        Assert.Equal(Colour("Volume_3"), volume());
        ctrls.MainFormCtrls_KeyDown(form, new KeyEventArgs(Keys.Up));
        Assert.Equal(4 / 7f, device.Volume, 3);
        Assert.Equal(Colour("Volume_4"), volume());
        new CoreAud().SetVolume(device.Id, 1);
        // At full volume Up leaves the volume at 1 and shows no message box.
        Assert.Empty(MessageBoxes(() => ctrls.MainFormCtrls_KeyDown(form, new KeyEventArgs(Keys.Up))));
        Assert.Equal(1, device.Volume);

        // The volume button mutes the device and shows the muted image.
        Find<Button>(ctrls, "btnVolume").PerformClick();
        Assert.True(device.Mute);
        Assert.Equal(Colour("Volume_0_mute"), volume());
        ctrls.btnClose_Click(null, EventArgs.Empty);
    }

    [Fact]
    public void PlaysTheTestSoundOnTheSelectedEndpoint()
    {
        TestMachine.Use("rtk", TestMachine.Speakers71, TestMachine.Headphones);
        TestMachine.SetRegistry(Registry.LocalMachine, "PlaybackMode", 1);
        MainForm form = Open();
        MainFormCtrls ctrls = Ctrls(form);
        // Playing on the selected 7.1 endpoint shows no message box.
        Assert.Empty(MessageBoxes(() => Find<Button>(ctrls, "btnPlay").PerformClick()));

        // Once the selected endpoint is unplugged, Play shows the driver error box.
        Unplug(TestMachine.Speakers71);
        Assert.Equal(new[] { SH.MsgAudioDriverError }, MessageBoxes(() => Find<Button>(ctrls, "btnPlay").PerformClick()));
        ctrls.btnClose_Click(null, EventArgs.Empty);
        TestMachine.Use("rtk");
    }

    [Fact]
    public void HelpTrayShowsTopicsATopicsTextBackAndTheVersion()
    {
        TestMachine.Use("rtk", TestMachine.Speakers71, TestMachine.Headphones);
        MainForm form = Open();
        MainFormCtrls ctrls = Ctrls(form);
        Panel help = Find<Panel>(ctrls, "panelHelp");
        Func<Control, MouseEventArgs> at = c =>
        {
            // The point 2,2 inside the given control is turned into a point in the controls
            // window, where the mouse handlers expect it.
            Point p = ctrls.PointToClient(c.PointToScreen(new Point(2, 2)));
            return new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0);
        };

        // F1 shows the help panel on key up, and a second F1 hides it.
        ctrls.MainFormCtrls_KeyUp(form, new KeyEventArgs(Keys.F1));
        Assert.True(help.Visible);
        // Topics are the LinkLabels in panelTopics, in panel order; on this machine there are
        // four, ending with Other Features.
        LinkLabel[] topics = Find<Panel>(ctrls, "panelTopics").Controls.OfType<LinkLabel>().ToArray();
        Assert.Equal(new[] { DhtWmcRes.Properties.Resources.infoIndex0_UsingDcc, DhtWmcRes.Properties.Resources.infoIndex4_7_1,
            DhtWmcRes.Properties.Resources.infoIndex1_HP, DhtWmcRes.Properties.Resources.infoIndex6_OtherFeatures }, topics.Select(l => l.Text));
        Assert.Contains(Aodev.VersionString, Find<Label>(ctrls, "lblVersion").Text);

        // Moving over a topic link shows the hand cursor; a move at a point with no link returns
        // false.
        Assert.True(ctrls.MouseMoveInLinkLabel(form, at(topics[2])));
        Assert.Equal(Cursors.Hand, form.Cursor);
        Assert.False(ctrls.MouseMoveInLinkLabel(form, new MouseEventArgs(MouseButtons.None, 0, 700, 300, 0)));

        // Clicking the third topic, headphones, opens its text, and the Back link hides it and
        // shows the topics again.
        Assert.True(ctrls.MyMouseDown(form, at(topics[2])));
        RichTextBox text = Find<RichTextBox>(ctrls, "txtInfo");
        Assert.True(text.Visible);
        Assert.Contains("Fentetia Headphone gives", text.Text);
        Assert.True(ctrls.MyMouseDown(form, at(Find<LinkLabel>(ctrls, "linkBack"))));
        Assert.False(text.Visible);
        Assert.True(Find<Panel>(ctrls, "panelTopics").Visible);

        ctrls.MainFormCtrls_KeyUp(form, new KeyEventArgs(Keys.F1));
        Assert.False(help.Visible);
        ctrls.btnClose_Click(null, EventArgs.Empty);
    }

    [Fact]
    public void DraggingMovesBothWindowsADriverFailureShowsOnceAndCloseEnds()
    {
        TestMachine.Use("st", TestMachine.Speakers71, TestMachine.Headphones);
        MainForm form = Open();
        MainFormCtrls ctrls = Ctrls(form);
        // Moving the main form moves the controls window to the same location.
        form.Location = new Point(form.Left + 30, form.Top + 20);
        Assert.Equal(form.Location, ctrls.Location);

        // The driver stops answering.
        Environment.SetEnvironmentVariable("FENTETIA_DRIVER", null);
        // The first failing change shows the driver error; the second shows no further box.
        List<string> boxes = MessageBoxes(() =>
        {
            Find<CheckBox>(ctrls, "Pl2x").Checked = true;
            Find<CheckBox>(ctrls, "FentetiaNaturalBass").Checked = true;
        });
        Assert.Equal(new[] { SH.MsgAudioDriverError }, boxes);

        ctrls.btnClose_Click(null, EventArgs.Empty);
        Pump(() => ctrls.IsDisposed);
        // Closing the controls window disposes the main form as well.
        Assert.True(form.IsDisposed);
        Assert.True(ctrls.IsDisposed);
    }
}
