/*
 * Sets up a borderless window of controls for the selected audio endpoint and keeps it in step
 * with the driver. The constructor first hands this window to Aodev as its event synchronizer,
 * then loads the endpoints and subscribes to CoreAudEvents. Select attaches Core_PropertyChanged
 * to the chosen endpoint, so any change it reports runs RefreshAll, which rebuilds the technology
 * buttons, sliders, volume image and MainForm.LastImage. MainForm passes mouse input to the public
 * handlers, which return true when they handle it. Driver calls run through Try. Closing MainForm
 * closes this window, whose FormClosed handler calls ReleaseEvents.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CoreAudDefs;
using CoreAudLib;
using DhtWmc.Code;
using DhtWmcRes;
using VistaHwWrapper;
using Zentalia.GenericControls;

namespace MelmeNex
{
    /// <summary>
    /// The controls window. It lies over MainForm at the same location, MainForm forwards its mouse
    /// and keyboard input here, and it composes the picture that MainForm shows. It shows the
    /// selected endpoint, the list of endpoints, the technologies, the sliders, volume, play test,
    /// the help tray and close.
    /// </summary>
    public class MainFormCtrls : Form
    {
        /// <summary>
        /// The selected endpoint as FentetiaDeviceBase sees it: the focused slider picks the
        /// picture, and focus stays on a slider until another one takes it.
        /// </summary>
        private class Endpoint : FentetiaDeviceBase
        {
            public Endpoint(IAodevCore core) : base(core) { }
            /// <summary>
            /// Plain stored flags: focus is whatever lstEndpoints_SelectedIndexChanged or
            /// FocusSlider last wrote.
            /// </summary>
            public override bool DimensionFocused { get; set; }
            public override bool CenterWidthFocused { get; set; }
            public override bool NaturalBassBoostFocused { get; set; }
            /// <summary>
            /// The three ...FocusedLast overrides are constant false, whatever the focus flags
            /// hold.
            /// </summary>
            public override bool DimensionFocusedLast { get { return false; } }
            public override bool CenterWidthFocusedLast { get { return false; } }
            public override bool NaturalBassBoostFocusedLast { get { return false; } }
        }

        /// <summary>
        /// The technologies in the order that the view models list them, by IAodevCore name.
        /// Digital Live takes Pro Logic IIx's place where an endpoint supports it.
        /// </summary>
        private static readonly string[,] technologies =
        {
            { "FentetiaHeadphone", SH.TechFentetiaHP },
            { "FentetiaSoundSpaceExpander", SH.TechFentetiaSoundSpace },
            { "FentetiaDigitalLive", SH.TechDDL },
            { "Pl2x", SH.TechPl2x },
            { "FentetiaNaturalBass", SH.TechFentetiaNatBass }
        };

        private readonly MainForm mainForm;
        /// <summary>
        /// Same order as lstEndpoints.Items, so a list index is also an index here.
        /// </summary>
        private List<Endpoint> endpoints = new List<Endpoint>();
        /// <summary>
        /// Null while no endpoint is selected; only this endpoint has Core_PropertyChanged
        /// attached.
        /// </summary>
        private Endpoint current;
        /// <summary>
        /// Stays null if the constructor's driver read failed, and ToggleHelp then keeps the help
        /// tray shut.
        /// </summary>
        private InfoTextHelper infoTextHelper;
        /// <summary>
        /// Set from a press on a slider's track until the mouse is released; while it is set,
        /// RefreshSliders leaves the thumb positions alone.
        /// </summary>
        private BitmapTrackBar dragSlider;
        /// <summary>
        /// Where a press on the bare background began, in this window's coordinates; later moves
        /// shift MainForm by the offset from it.
        /// </summary>
        private Point dragStart;

        private Label lblTitle;
        private PictureBox imgTriangle;
        private Panel panelEndpoints;
        private ListBox lstEndpoints;
        private FlowLayoutPanel panelTechs;
        private BitmapTrackBar sliderDimension;
        private BitmapTrackBar sliderCenterWidth;
        private BitmapTrackBar sliderNaturalBassBoost;
        private Button btnPlay;
        private Button btnInfo;
        private Button btnClose;
        private Button btnVolume;
        private PictureBox imgVolume;
        private Panel panelHelp;
        private Label lblHelpIndex;
        private FlowLayoutPanel panelTopics;
        private RichTextBox txtInfo;
        private LinkLabel linkBack;
        private Label lblVersion;

        public MainFormCtrls(MainForm mainForm)
        {
            this.mainForm = mainForm;
            InitializeComponent();
            // Closing MainForm also closes this window, which runs ReleaseEvents.
            mainForm.FormClosed += (s, e) => Close();
            try
            {
                // The window is given to Aodev as its ISynchronizeInvoke before any device is read
                // or any event is subscribed.
                Aodev.ExternalEventSynchronizer = this;
                LoadEndpoints();
                // If LoadEndpoints throws, this helper and both subscriptions below are skipped.
                infoTextHelper = new InfoTextHelper(false);
                CoreAudEvents.OnDeviceConfigChanged += OnDeviceConfigChanged;
                CoreAudEvents.OnDeviceVolumeOrMuteChanged += CoreAudEvents_OnDeviceVolumeOrMuteChanged;
            }
            catch (HwDetectFailureException ex)
            {
                AppUtils.ShowAudioDriverErrorWithExitMessage(ex);
                // Queued rather than called, so MainForm is closed after this constructor has
                // returned.
                mainForm.BeginInvoke(new MethodInvoker(mainForm.Close));
            }
        }

        /// <summary>
        /// TransparencyKey matches BackColor, so the uncovered background is see-through.
        /// KeyPreview lets the form see keys before its focused control does. SetChildIndex 0 puts
        /// both trays at the front of the z-order. The volume strip maps a click to one of eight
        /// steps with e.X * 8 / Width, capped at 7, then divided by 7. Example, width 80: x = 45
        /// gives 360 / 80 = 4, so the volume is 4/7, about 0.571; x = 79 gives 7, so it is 1.0.
        /// </summary>
        private void InitializeComponent()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            ClientSize = new Size(800, 520);
            BackColor = Color.FromArgb(250, 250, 251);
            TransparencyKey = BackColor;
            KeyPreview = true;
            Text = SH.AppTitle;

            lblTitle = new Label { Name = "lblTitle", Location = new Point(20, 12), AutoSize = true, Font = new Font("Segoe UI", 14F, FontStyle.Bold) };
            imgTriangle = new PictureBox { Name = "imgTriangle", Location = new Point(290, 22), Image = Properties.Resources.TrayTopTriangle, SizeMode = PictureBoxSizeMode.AutoSize };
            lblTitle.Click += (s, e) => ToggleEndpointList();
            imgTriangle.Click += (s, e) => ToggleEndpointList();
            lstEndpoints = new ListBox { Name = "lstEndpoints", Location = new Point(10, 10), Size = new Size(240, 140), BorderStyle = BorderStyle.None };
            lstEndpoints.SelectedIndexChanged += lstEndpoints_SelectedIndexChanged;
            panelEndpoints = new Panel { Name = "panelEndpoints", Location = new Point(20, 44), Size = new Size(260, 160), BackgroundImage = Properties.Resources.TrayTop, Visible = false };
            panelEndpoints.Controls.Add(lstEndpoints);

            panelTechs = new FlowLayoutPanel { Name = "panelTechs", Location = new Point(20, 120), Size = new Size(240, 200), FlowDirection = FlowDirection.TopDown, BackColor = Color.Transparent };

            sliderDimension = NewSlider("sliderDimension", 110, 6, SH.ParamDimension, Properties.Resources.SliderDimension, Properties.Resources.SliderDimension_Fade,
                Properties.Resources.SliderDimensionBall_Solid, Properties.Resources.SliderDimensionBall_Fade);
            sliderCenterWidth = NewSlider("sliderCenterWidth", 215, 7, SH.ParamCenterWidth, Properties.Resources.SliderCenterWidth, Properties.Resources.SliderCenterWidth_Fade,
                Properties.Resources.SliderCenterWidthBall_Solid, Properties.Resources.SliderCenterWidthBall_Fade);
            sliderNaturalBassBoost = NewSlider("sliderNaturalBassBoost", 320, 6, SH.ParamBoost, Properties.Resources.SliderBass, Properties.Resources.SliderBassFade,
                Properties.Resources.SliderBassBall_Solid, Properties.Resources.SliderBassBall_Fade);

            btnPlay = NewButton("btnPlay", 520, 474, SH.LabelPlayTest, Properties.Resources.BtnPlay, Properties.Resources.BtnPlayHover, Properties.Resources.BtnPlayPressed);
            btnInfo = NewButton("btnInfo", 560, 474, SH.LabelMoreInfo, Properties.Resources.BtnInfo, Properties.Resources.BtnInfoHover, Properties.Resources.BtnInfoPressed);
            btnClose = NewButton("btnClose", 758, 10, SH.LabelExit, Properties.Resources.BtnClose, Properties.Resources.BtnCloseHover, Properties.Resources.BtnClosePressed);
            btnVolume = NewButton("btnVolume", 610, 474, SH.LabelVolume, Properties.Resources.BtnVolume, Properties.Resources.BtnVolume, Properties.Resources.BtnVolume);
            imgVolume = new PictureBox { Name = "imgVolume", Location = new Point(650, 480), Size = new Size(80, 20) };
            btnPlay.Click += btnPlay_Click;
            btnInfo.Click += (s, e) => ToggleHelp();
            btnClose.Click += btnClose_Click;
            btnVolume.Click += (s, e) => Try(() => current.Mute = !current.Mute);
            imgVolume.MouseDown += (s, e) => Try(() => current.Volume = Math.Min(7, e.X * 8 / imgVolume.Width) / 7f);

            lblHelpIndex = new Label { Name = "lblHelpIndex", Location = new Point(20, 16), AutoSize = true, Font = new Font("Segoe UI", 12F, FontStyle.Bold) };
            panelTopics = new FlowLayoutPanel { Name = "panelTopics", Location = new Point(20, 50), Size = new Size(260, 300), FlowDirection = FlowDirection.TopDown, BackColor = Color.Transparent };
            txtInfo = new RichTextBox { Name = "txtInfo", Location = new Point(20, 50), Size = new Size(260, 300), ReadOnly = true, Visible = false };
            linkBack = new LinkLabel { Name = "linkBack", Location = new Point(20, 360), AutoSize = true, Visible = false };
            linkBack.LinkClicked += (s, e) => ShowTopics();
            lblVersion = new Label { Name = "lblVersion", Location = new Point(20, 400), AutoSize = true };
            panelHelp = new Panel { Name = "panelHelp", Location = new Point(0, 40), Size = new Size(300, 420), BackgroundImage = Properties.Resources.TrayLeft, Visible = false };
            panelHelp.Controls.AddRange(new Control[] { lblHelpIndex, panelTopics, txtInfo, linkBack, lblVersion });

            Controls.AddRange(new Control[] { panelHelp, panelEndpoints, lblTitle, imgTriangle, panelTechs,
                sliderDimension, sliderCenterWidth, sliderNaturalBassBoost, btnPlay, btnInfo, btnClose, btnVolume, imgVolume,
                new PictureBox { Location = new Point(0, 460), Size = new Size(800, 60), Image = Properties.Resources.TrayBottom } });
            Controls.SetChildIndex(panelHelp, 0);
            Controls.SetChildIndex(panelEndpoints, 0);

            MouseDown += MainFormCtrls_MouseDown;
            MouseMove += MainFormCtrls_MouseMove;
            MouseUp += MainFormCtrls_MouseUp;
            KeyDown += MainFormCtrls_KeyDown;
            KeyUp += MainFormCtrls_KeyUp;
            FormClosed += (s, e) => ReleaseEvents();
        }

        /// <summary>
        /// A slider shows its _Solid images while enabled and its _Fade images while not.
        /// </summary>
        private BitmapTrackBar NewSlider(string name, int top, int maximum, string label, Image track, Image trackFade, Image ball, Image ballFade)
        {
            // Created as Slider so that Select can cast each one back to call ForgetUserPosition.
            BitmapTrackBar slider = new Slider();
            slider.Name = name;
            slider.Location = new Point(570, top);
            slider.Minimum = 0;
            slider.Maximum = maximum;
            slider.BackgroundImage = track;
            slider.BackgroundImageDisabled = trackFade;
            slider.ImageSlider = ball;
            slider.ImageSliderDisabled = ballFade;
            slider.TrackballTop = 40;
            slider.TrackballLeft = 0;
            // The right stop is the track width less the ball width, so the ball stays within the
            // track.
            slider.TrackballRight = slider.Width - ball.Width;
            slider.LabelText = label;
            // A thumb moved by the user writes its position to the endpoint through
            // SetSliderValue.
            slider.SliderMoved += (s, e) => SetSliderValue(slider, slider.SliderPosition);
            // BitmapTrackBar's own Load puts the thumb at DefaultValue; the endpoint's value follows it.
            slider.Load += (s, e) => Try(RefreshSliders);
            return slider;
        }

        /// <summary>
        /// BitmapTrackBar skips a position equal to the one that the user last moved it to, which
        /// keeps the thumb under the mouse during a drag. Another endpoint's value is shown whatever
        /// the user moved the thumb to before.
        /// </summary>
        private class Slider : BitmapTrackBar
        {
            public void ForgetUserPosition()
            {
                // -999 lies below every slider's Minimum of 0, so no position set afterwards can
                // equal it.
                mPrevSliderValue = -999;
            }
        }

        private Button NewButton(string name, int x, int y, string tip, Image image, Image hover, Image pressed)
        {
            // The button takes its size from the normal image. The tip text is stored only as
            // AccessibleName.
            Button button = new Button { Name = name, Location = new Point(x, y), Size = image.Size, Image = image, FlatStyle = FlatStyle.Flat, TabStop = false, AccessibleName = tip };
            button.FlatAppearance.BorderSize = 0;
            button.MouseEnter += (s, e) => button.Image = hover;
            button.MouseLeave += (s, e) => button.Image = image;
            button.MouseDown += (s, e) => button.Image = pressed;
            // On release the pointer is normally still over the button, so the hover image
            // returns.
            button.MouseUp += (s, e) => button.Image = hover;
            return button;
        }

        #region endpoints
        /// <summary>
        /// Reads the endpoints again. The selection stays on the same endpoint while it is there,
        /// else it goes to the default render endpoint.
        /// </summary>
        private void LoadEndpoints()
        {
            // The Id is read before Select(null) clears current.
            string selectedId = current == null ? null : current.Id;
            // The old endpoint's handler is detached before Aodev.Reset replaces the devices.
            Select(null);
            Aodev.Reset();
            endpoints = Aodev.AllDevices.Select(core => new Endpoint(core)).ToList();
            lstEndpoints.Items.Clear();
            lstEndpoints.Items.AddRange(endpoints.ToArray());
            int index = endpoints.FindIndex(e => e.Id == selectedId);
            if (index < 0)
            {
                // With no default render endpoint, FindIndex gives -1 and Math.Max turns it into
                // the first endpoint.
                index = Math.Max(0, endpoints.FindIndex(e => e.IsDefaultRenderDevice));
            }
            if (endpoints.Count > 0)
            {
                // The list was just cleared, so this index is a change; SelectedIndexChanged then
                // selects the endpoint and refreshes everything.
                lstEndpoints.SelectedIndex = index;
            }
            else
            {
                // With no endpoints, no selection event follows, so the no-endpoint title is set
                // here and the endpoint controls are hidden.
                RefreshAll();
            }
        }

        private void lstEndpoints_SelectedIndexChanged(object sender, EventArgs e)
        {
            // An index of -1 means no selection; current stays as it was.
            if (lstEndpoints.SelectedIndex < 0)
            {
                return;
            }
            Select(endpoints[lstEndpoints.SelectedIndex]);
            // Focus starts on Dimension when that slider is shown and on natural bass otherwise;
            // CenterWidth is never focused first.
            current.DimensionFocused = current.ShowDimension;
            current.NaturalBassBoostFocused = !current.ShowDimension;
            panelEndpoints.Visible = false;
            RefreshAll();
        }

        /// <summary>
        /// Makes the endpoint the selected one, whose changes the controls follow.
        /// </summary>
        private void Select(Endpoint endpoint)
        {
            // The handler is detached first, so a switch never leaves two endpoints refreshing the
            // controls.
            if (current != null)
            {
                ((IAodevCore)current).PropertyChanged -= Core_PropertyChanged;
            }
            current = endpoint;
            // Each cast holds because NewSlider creates every slider as a Slider.
            foreach (Slider slider in new[] { sliderDimension, sliderCenterWidth, sliderNaturalBassBoost })
            {
                slider.ForgetUserPosition();
            }
            if (current != null)
            {
                ((IAodevCore)current).PropertyChanged += Core_PropertyChanged;
            }
        }

        private void ToggleEndpointList()
        {
            // The list opens only when there are endpoints; a second toggle closes it.
            panelEndpoints.Visible = !panelEndpoints.Visible && endpoints.Count > 0;
        }

        /// <summary>
        /// The shape of a CoreAudEvents.OnDeviceConfigChanged handler: an endpoint came or went.
        /// </summary>
        public bool OnDeviceConfigChanged(bool deviceAdded, string deviceId)
        {
            if (InvokeRequired)
            {
                // When called off the window's thread, the call is posted to that thread and
                // returns at once; the reload runs there.
                BeginInvoke(new DeviceConfigChanged(OnDeviceConfigChanged), deviceAdded, deviceId);
                return true;
            }
            Try(LoadEndpoints);
            return true;
        }

        private bool CoreAudEvents_OnDeviceVolumeOrMuteChanged(string deviceId)
        {
            if (InvokeRequired)
            {
                // Same hand-off as above. On the window's thread, only a change to the selected
                // endpoint redraws the volume.
                BeginInvoke(new DeviceVolumeChanged(CoreAudEvents_OnDeviceVolumeOrMuteChanged), deviceId);
            }
            else if (current != null && current.Id == deviceId)
            {
                Try(RefreshVolume);
            }
            return true;
        }

        private void Core_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Any reported property change rebuilds every control, including the technology
            // buttons.
            Try(RefreshAll);
        }

        private void ReleaseEvents()
        {
            // Cleared only if this window is still the one registered.
            if (Aodev.ExternalEventSynchronizer == this)
            {
                Aodev.ExternalEventSynchronizer = null;
            }
            CoreAudEvents.OnDeviceConfigChanged -= OnDeviceConfigChanged;
            CoreAudEvents.OnDeviceVolumeOrMuteChanged -= CoreAudEvents_OnDeviceVolumeOrMuteChanged;
            // Detaches Core_PropertyChanged from the selected endpoint.
            Select(null);
        }
        #endregion

        #region refresh
        /// <summary>
        /// Moves every control to the selected endpoint.
        /// </summary>
        private void RefreshAll()
        {
            bool any = current != null;
            lblTitle.Text = any ? current.Title : DhtWmcRes.Properties.Resources.MsgNoEndpoints;
            btnPlay.Visible = btnVolume.Visible = imgVolume.Visible = any;
            RefreshTechnologies();
            RefreshSliders();
            RefreshVolume();
            RefreshPicture();
        }

        /// <summary>
        /// Looks up IAodevCore members by name. For example, "Supports" + "Pl2x" gives SupportsPl2x
        /// and "Enable" + "Pl2x" gives EnablePl2x.
        /// </summary>
        private static PropertyInfo Property(string name)
        {
            return typeof(IAodevCore).GetProperty(name);
        }

        private void RefreshTechnologies()
        {
            Control[] removed = panelTechs.Controls.Cast<Control>().ToArray();
            panelTechs.Controls.Clear();
            // The old buttons are taken out first and then disposed.
            Array.ForEach(removed, c => c.Dispose());
            // Testing current in the loop condition leaves the panel empty when no endpoint is
            // selected.
            for (int i = 0; current != null && i < technologies.GetLength(0); ++i)
            {
                string name = technologies[i, 0];
                // Unsupported technologies are skipped, and Pl2x is also skipped when Digital Live
                // is supported, so only one of the two is shown.
                if (!(bool)Property("Supports" + name).GetValue(current, null)
                    || (name == "Pl2x" && current.SupportsFentetiaDigitalLive))
                {
                    continue;
                }
                bool on = (bool)Property("Enable" + name).GetValue(current, null);
                // Checked is set before CheckedChanged is attached, so building a button writes
                // nothing back to the endpoint.
                CheckBox tech = new CheckBox
                {
                    Name = name,
                    Checked = on,
                    Appearance = Appearance.Button,
                    FlatStyle = FlatStyle.Flat,
                    Image = on ? Properties.Resources.BtnRadioOn : Properties.Resources.BtnRadioOff,
                    ImageAlign = ContentAlignment.MiddleLeft,
                    TextImageRelation = TextImageRelation.ImageBeforeText,
                    Text = technologies[i, 1] + ": " + (on ? DhtWmcRes.Properties.Resources.LabelTechStateOn : DhtWmcRes.Properties.Resources.LabelTechStateOff),
                    Size = new Size(230, 28)
                };
                tech.FlatAppearance.BorderSize = 0;
                // name and tech are declared inside the loop, so each button writes its own
                // technology's Enable property on whichever endpoint is current at click time.
                tech.CheckedChanged += (s, e) => Try(() => Property("Enable" + name).SetValue(current, tech.Checked, null));
                panelTechs.Controls.Add(tech);
            }
        }

        private void RefreshSliders()
        {
            bool any = current != null;
            sliderDimension.Visible = any && current.ShowDimension;
            sliderCenterWidth.Visible = any && current.ShowCenterWidth;
            // Natural bass follows SupportsFentetiaNaturalBass, not a Show flag as the other two
            // do.
            sliderNaturalBassBoost.Visible = any && current.SupportsFentetiaNaturalBass;
            if (!any)
            {
                return;
            }
            sliderDimension.Enabled = current.DimensionEnabled;
            sliderCenterWidth.Enabled = current.CenterWidthEnabled;
            sliderNaturalBassBoost.Enabled = current.SupportsFentetiaNaturalBass && current.EnableFentetiaNaturalBass;
            // Skipped during a drag so the thumb stays under the mouse; MainFormCtrls_MouseUp
            // refreshes again once the drag ends.
            if (dragSlider == null)
            {
                sliderDimension.SliderPosition = (int)current.Dimension;
                sliderCenterWidth.SliderPosition = (int)current.CenterWidth;
                sliderNaturalBassBoost.SliderPosition = (int)current.NaturalBassBoost;
            }
        }

        private void RefreshVolume()
        {
            if (current != null)
            {
                // The image step is Round(Volume * 7). Math.Round rounds halves to even, so a
                // volume of 0.5 gives 3.5, which becomes "Volume_4".
                imgVolume.Image = current.Mute
                    ? Properties.Resources.Volume_0_mute
                    : ImageHelper.GetImage("Volume_" + (int)Math.Round(current.Volume * 7), 80, 20);
            }
        }

        /// <summary>
        /// MainForm's picture: the background, the endpoint's state picture and the platform logo.
        /// </summary>
        private void RefreshPicture()
        {
            if (current != null)
            {
                // The previous bitmap is disposed only after MainForm holds the new one.
                Bitmap old = mainForm.LastImage;
                mainForm.LastImage = mainForm.LoadMergedImages(mainForm, "Background", true, -1,
                    new FileSpec(current.StateImageString, new Point(-1, 110)),
                    new FileSpec(current.LogoImageString, new Point(20, 440)));
                if (old != null)
                {
                    old.Dispose();
                }
            }
        }
        #endregion

        #region sliders
        private void FocusSlider(BitmapTrackBar slider)
        {
            // Exactly one of the three flags ends up true.
            current.DimensionFocused = slider == sliderDimension;
            current.CenterWidthFocused = slider == sliderCenterWidth;
            current.NaturalBassBoostFocused = slider == sliderNaturalBassBoost;
        }

        private BitmapTrackBar FocusedSlider
        {
            get
            {
                if (current.DimensionFocused) return sliderDimension;
                if (current.CenterWidthFocused) return sliderCenterWidth;
                // With neither of the first two flags set, the natural bass slider counts as
                // focused.
                return sliderNaturalBassBoost;
            }
        }

        private void SetSliderValue(BitmapTrackBar slider, int value)
        {
            // Hidden or disabled sliders and a missing endpoint ignore all input.
            if (current == null || !slider.Visible || !slider.Enabled)
            {
                return;
            }
            // Clamped to the slider's range. With Dimension's Maximum of 6, a value of 8 becomes 6
            // and -1 becomes 0.
            value = Math.Max(slider.Minimum, Math.Min(slider.Maximum, value));
            Try(() =>
            {
                // Focus is set before the value is written, so the redrawn picture follows the
                // slider being moved.
                FocusSlider(slider);
                if (slider == sliderDimension)
                    current.Dimension = (EnumFentetiaPLIIxDimension)value;
                else if (slider == sliderCenterWidth)
                    current.CenterWidth = (EnumFentetiaPLIIxCenterWidth)value;
                else
                    current.NaturalBassBoost = (EnumNatBassBoost)value;
                // The sliders and picture are redrawn at once, without waiting for a change event
                // from the endpoint.
                RefreshSliders();
                RefreshPicture();
            });
        }

        /// <summary>
        /// The value that a point on a slider's track stands for.
        /// </summary>
        private static int SliderValueAt(BitmapTrackBar slider, int x)
        {
            // x is in this window's coordinates, so subtracting slider.Left makes it relative to
            // the slider. Example: Left 570, TrackballLeft 0, TrackballRight 200, Maximum 6, x 670
            // gives 100 / 200 = 0.5, which rounds to 3. A point past either end gives a value out
            // of range, which SetSliderValue clamps.
            double fraction = (double)(x - slider.Left - slider.TrackballLeft) / (slider.TrackballRight - slider.TrackballLeft);
            return (int)Math.Round(fraction * slider.Maximum);
        }

        private BitmapTrackBar SliderAt(Point p)
        {
            // The sliders are direct children, so their Bounds and the mouse point use the same
            // coordinates.
            foreach (BitmapTrackBar slider in new[] { sliderDimension, sliderCenterWidth, sliderNaturalBassBoost })
            {
                if (slider.Visible && slider.Bounds.Contains(p))
                {
                    return slider;
                }
            }
            return null;
        }
        #endregion

        #region help tray
        private void ToggleHelp()
        {
            // The tray opens only when the helper was created; when it opens, its labels and topic
            // links are rebuilt.
            panelHelp.Visible = !panelHelp.Visible && infoTextHelper != null;
            if (panelHelp.Visible)
            {
                lblHelpIndex.Text = infoTextHelper.InfoIndexIndex;
                lblVersion.Text = infoTextHelper.InfoIndexVersion + " " + Aodev.VersionString;
                linkBack.Text = infoTextHelper.InfoBack;
                panelTopics.Controls.Clear();
                foreach (IInfoItem item in infoTextHelper.InfoItems)
                {
                    LinkLabel link = new LinkLabel { Text = item.InfoIndexString, Tag = item, AutoSize = true };
                    // Each link carries its own item in Tag, which the click hands to ShowTopic.
                    link.LinkClicked += (s, e) => ShowTopic((IInfoItem)link.Tag);
                    panelTopics.Controls.Add(link);
                }
                // The tray always opens on the topic list, not on the last topic shown.
                ShowTopics();
                panelHelp.BringToFront();
            }
        }

        private void ShowTopic(IInfoItem item)
        {
            txtInfo.Rtf = item.InfoRtf;
            txtInfo.Visible = linkBack.Visible = true;
            panelTopics.Visible = false;
        }

        private void ShowTopics()
        {
            txtInfo.Visible = linkBack.Visible = false;
            panelTopics.Visible = true;
        }

        private LinkLabel LinkAt(Point p)
        {
            if (!panelHelp.Visible)
            {
                return null;
            }
            // Topic links count only while their panel is shown. linkBack is always included, but
            // its Visible flag filters it below.
            IEnumerable<LinkLabel> links = panelTopics.Controls.OfType<LinkLabel>().Where(l => panelTopics.Visible).Concat(new[] { linkBack });
            // Screen coordinates are compared because the links sit inside panels, so their bounds
            // are not in this window's coordinates.
            return links.FirstOrDefault(l => l.Visible && l.RectangleToScreen(l.ClientRectangle).Contains(PointToScreen(p)));
        }
        #endregion

        #region input forwarded by MainForm
        /// <summary>
        /// A press on a slider's track or on a help link is handled here; anything else is left
        /// to MainForm, which then drags the windows.
        /// </summary>
        public bool MyMouseDown(object sender, MouseEventArgs e)
        {
            BitmapTrackBar slider = SliderAt(e.Location);
            if (slider != null)
            {
                dragSlider = slider;
                // A press sets the value at once, so a click without a drag also moves the slider.
                SetSliderValue(slider, SliderValueAt(slider, e.X));
                return true;
            }
            LinkLabel link = LinkAt(e.Location);
            if (link == linkBack)
            {
                ShowTopics();
            }
            else if (link != null)
            {
                ShowTopic((IInfoItem)link.Tag);
            }
            // True means a link took the press; false leaves it to the caller as a window drag.
            return link != null;
        }

        public void MainFormCtrls_MouseUp(object sender, MouseEventArgs e)
        {
            // After the drag ends, the thumbs are set back to the endpoint's stored values.
            dragSlider = null;
            Try(RefreshSliders);
        }

        public bool MouseMoveInLinkLabel(object sender, MouseEventArgs e)
        {
            bool over = LinkAt(e.Location) != null;
            if (over)
            {
                // Only sets the hand cursor; this method never resets it.
                mainForm.Cursor = Cursors.Hand;
            }
            return over;
        }

        /// <summary>
        /// While a slider is being dragged, the move sets its value and is not a window drag.
        /// </summary>
        public bool MouseMoveMe(object sender, MouseEventArgs e)
        {
            if (dragSlider == null)
            {
                return false;
            }
            SetSliderValue(dragSlider, SliderValueAt(dragSlider, e.X));
            return true;
        }

        private void MainFormCtrls_MouseDown(object sender, MouseEventArgs e)
        {
            if (!MyMouseDown(sender, e))
            {
                // Stored only for presses that no slider or link took.
                dragStart = e.Location;
            }
        }

        /// <summary>
        /// Dragging this window's background drags MainForm, which brings this window along.
        /// </summary>
        private void MainFormCtrls_MouseMove(object sender, MouseEventArgs e)
        {
            if (!MouseMoveMe(sender, e) && (MouseButtons & MouseButtons.Left) != 0)
            {
                // MainForm is moved by the mouse's offset from the press point, and this window
                // follows it.
                mainForm.Location = new Point(mainForm.Left + e.X - dragStart.X, mainForm.Top + e.Y - dragStart.Y);
            }
        }

        /// <summary>
        /// Left and Right move the focused slider, Up and Down the volume, Escape closes the trays.
        /// </summary>
        public void MainFormCtrls_KeyDown(object sender, KeyEventArgs e)
        {
            if (current == null)
            {
                return;
            }
            switch (e.KeyCode)
            {
                case Keys.Left:
                case Keys.Right:
                    BitmapTrackBar slider = FocusedSlider;
                    // The step starts from the endpoint's stored value, not the thumb;
                    // SetSliderValue clamps the result.
                    int value = slider == sliderDimension ? (int)current.Dimension
                        : slider == sliderCenterWidth ? (int)current.CenterWidth : (int)current.NaturalBassBoost;
                    SetSliderValue(slider, value + (e.KeyCode == Keys.Right ? 1 : -1));
                    e.Handled = true;
                    break;
                case Keys.Up:
                case Keys.Down:
                    // Volume moves in steps of 1/7, clamped to 0..7 before dividing. Up from 0.5
                    // gives Round(4.5), which rounds to even as 4, so the result is 4/7, about
                    // 0.571.
                    Try(() => current.Volume = (float)Math.Max(0, Math.Min(7, Math.Round(current.Volume * 7 + (e.KeyCode == Keys.Up ? 1 : -1)))) / 7f);
                    e.Handled = true;
                    break;
                case Keys.Escape:
                    // Escape closes both trays but does not mark the key as handled.
                    panelHelp.Visible = panelEndpoints.Visible = false;
                    break;
            }
        }

        /// <summary>
        /// F1 opens and closes the help tray.
        /// </summary>
        public void MainFormCtrls_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F1)
            {
                ToggleHelp();
                e.Handled = true;
            }
        }
        #endregion

        private void btnPlay_Click(object sender, EventArgs e)
        {
            Try(() =>
            {
                // A false result is reported as a driver error with no exception.
                if (!current.PlayAudioFile())
                {
                    AppUtils.ShowAudioDriverError(null);
                }
            });
        }

        public void btnClose_Click(object sender, EventArgs e)
        {
            // IsClosing is set before MainForm starts closing.
            AppUtils.IsClosing = true;
            mainForm.Close();
        }

        /// <summary>
        /// A driver that fails during use is reported once.
        /// </summary>
        private void Try(Action action)
        {
            // Every driver call from a handler runs through here, so an exception is logged in
            // full and shown instead of leaving the handler.
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Aodev.LogLine(ex.ToString());
                AppUtils.ShowAudioDriverError(ex);
            }
        }
    }
}
