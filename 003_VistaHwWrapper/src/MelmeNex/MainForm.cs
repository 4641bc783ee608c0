/*
 * Runs a borderless layered window paired with a second form, which is created on load as a
 * MainFormCtrls, shown as owned and kept at the same screen location. Mouse and key events on this
 * window are first offered to the paired form, and mouse moves it does not claim drag this window.
 * Each move of this window is copied to the paired form. Window messages restore both windows,
 * tell the paired form of display or device changes, and show a one-item exit menu on a taskbar
 * right-click.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace MelmeNex
{
    public class MainForm : PerPixelAlphaForm
    {

        private const int WM_NCHITTEST = 0x0084;
        private const int HTCLIENT = 0x0001;
        private const int HTCAPTION = 0x0002;
        private const int WM_LBUTTONUP = 0x0202;
        private const int WM_LBUTTONDOWN = 0x0201;

        private const int WMTaskbarRClick = 0x0313;

        /// <summary>
        /// Custom message ids handled in DefWndProc rather than WndProc; base.WndProc passes
        /// messages it does not recognize on to DefWndProc, which is where these land.
        /// </summary>
        private const int WU_RESTORE = 1124;
        private const int WU_DISPLAYCHANGE = 6024;
        private const int WU_DEVICECHANGE = 6025;
        private const int WU_DEVICECHANGE_DEV1 = 6026;
        private const int WU_DEVICECHANGE_DEV2 = 6027;
        private const int WU_DEVICECHANGE_DEV3 = 6028;
        private const int WU_DEVICECHANGE_DEV4 = 6029;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ContextMenuStrip contMenu;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;

        public MainForm()
        {
            InitializeComponent();
            // Replaces the designer's fixed "Exit" text and the icons with resource values, so it
            // must follow InitializeComponent.
            exitToolStripMenuItem.Text = DhtWmcRes.SH.LabelExit;
            exitToolStripMenuItem.Image = MelmeNex.Properties.Resources.BtnClose;
            Icon = MelmeNex.Properties.Resources.FentetiaTech;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.contMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // contMenu
            // 
            this.contMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exitToolStripMenuItem});
            this.contMenu.Name = "contMenu";
            this.contMenu.Size = new System.Drawing.Size(93, 26);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(92, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // MainForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Silver;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.ClientSize = new System.Drawing.Size(800, 520);
            this.ControlBox = false;
            this.DoubleBuffered = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.ImageOpacity = 100;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MainForm_MouseUp);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.MainForm_Paint);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainForm_MouseDown);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyUp);
            this.Move += new System.EventHandler(this.MainForm_Move);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Resize += new System.EventHandler(this.MainForm_Resize);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MainForm_MouseMove);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
            this.contMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// This event intercepts window messages. Used to snag window restore event.
        /// </summary>
        /// <param name="m">message</param>
        protected override void DefWndProc(ref Message m)
        {
            switch (m.Msg)
            {
                // frmControls is created in MainForm_Load, so this case and the device cases
                // expect Load to have run; the device cases also expect a MainFormCtrls, as the
                // cast throws otherwise. Messages matched here never reach base.DefWndProc.
                case WU_RESTORE:
                    {
                        this.WindowState = FormWindowState.Normal;
                        frmControls.WindowState = FormWindowState.Normal;
                        break;
                    }
                case WU_DISPLAYCHANGE:
                case WU_DEVICECHANGE:
                case WU_DEVICECHANGE_DEV1:
                case WU_DEVICECHANGE_DEV2:
                case WU_DEVICECHANGE_DEV3:
                case WU_DEVICECHANGE_DEV4:
                    {
                        MainFormCtrls mainFormCtrls = (MainFormCtrls)frmControls;
                        mainFormCtrls.OnDeviceConfigChanged(false, null);
                        break;
                    }
                default:
                    {
                        base.DefWndProc(ref m);
                        break;
                    }
            }
        }

        // Override the 'WndProc' method to show the context menu
        // on a taskbar right click.
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case WMTaskbarRClick:
                    {
                        // ContextMenuStrip.Show takes coordinates relative to this form, and with
                        // no border the client origin is the window location. Example: cursor at
                        // (500, 300) with the window at (400, 200) shows the menu at (100, 100).
                        // The message still goes on to base.WndProc afterwards.
                        var scrMtPt = Cursor.Position;
                        var X = scrMtPt.X - this.Location.X;
                        var Y = Cursor.Position.Y - this.Location.Y;
                        var myPosition = new Point(X, Y);

                        contMenu.Show(this, myPosition);
                        break;
                    }
            }

            // let the windows form process the message
            base.WndProc(ref m);
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            this.Height = 520;
            this.Width = 800;
            MainForm = true;

            // Show(this) makes this window the owner of the paired form; the size is set again
            // after it is shown, and the paired form is moved onto this location so the two
            // overlap exactly.
            this.frmControls = new MainFormCtrls(this);
            frmControls.Show(this);

            this.Height = 520;
            this.Width = 800;
            frmControls.Location = this.Location;

            frmControls.Icon = MelmeNex.Properties.Resources.FentetiaTech;

            // Change the  MainForm's icon to the correct icon.
            SetCorrectIcon();

        }

        private void MainForm_Move(object sender, EventArgs e)
        {
            // Move can fire before Load has created the paired form, hence the null check.
            if (this.frmControls != null)
            {
                this.frmControls.Location = this.Location;
            }
        }

        // Let the form close when the 'X' Button is used.
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            e.Cancel = false;
        }

        public void SetCorrectIcon()
        {
            Icon iIcon = MelmeNex.Properties.Resources.FentetiaTech;
            // WM_SETICON with wParam zero sets the small icon; reading Handle creates the window
            // handle if it does not exist yet.
            Win32.SendMessage(this.Handle, Win32.WM_SETICON, IntPtr.Zero, iIcon.Handle);
        }

        private void MainForm_Resize(object sender, EventArgs e)
        {
            if (this.WindowState == FormWindowState.Minimized)
            {
                if (mbLoadFromTray == true)
                {
                }
            }
        }
        private bool mbLoadFromTray = true;

        /// <summary>
        /// Closing goes through the paired form's close button handler with this form as sender, so
        /// the menu and that button share one close path.
        /// </summary>
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ((MainFormCtrls)this.frmControls).btnClose_Click(this, EventArgs.Empty);
        }

        private void MainForm_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
            e.Graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.GammaCorrected;

        }
        private int mMouseLeft;
        private int mMouseTop;

        private bool mMouseDown;
        private void MainForm_MouseDown(object sender, MouseEventArgs e)
        {
            var mainCtrl = this.frmControls as MainFormCtrls;
            // The press point is recorded whether or not the paired form claims the press;
            // mMouseDown is set only when it does not.
            if (!mainCtrl.MyMouseDown(sender, e))
                mMouseDown = true;
            mMouseTop = e.Y;
            mMouseLeft = e.X;
        }

        private void MainForm_MouseUp(object sender, MouseEventArgs e)
        {
            mMouseDown = false;
            var ctrls = this.frmControls as MainFormCtrls;
            ctrls.MainFormCtrls_MouseUp(sender, e);
        }

        #region MainForm_MouseMove
        private void MainForm_MouseMove(object sender, MouseEventArgs e)
        {
            var ctrls = this.frmControls as MainFormCtrls;
            bool bHandled = ctrls.MouseMoveInLinkLabel(sender, e);
            if (!bHandled)
            {
                Cursor = Cursors.Arrow;
            }

            // Check to see if we are (virtually) dragging the form. If we are, then we need to mark
            // that message as handled. The main form has a mouse move handler!
            var differenceX = Math.Abs(e.X - mMouseLeft);
            var differenceY = Math.Abs(e.Y - mMouseTop);

            // The paired form is asked about the move only when the pointer left the stored point;
            // if it handles it, the stored point follows, so a later drag offset starts from here.
            if (differenceX > 0 || differenceY > 0)
            {
                bHandled = ctrls.MouseMoveMe(sender, e);
                if (bHandled)
                {
                    mMouseLeft = e.X;
                    mMouseTop = e.Y;
                }
            }

            // Only drag if the message hasn't been handled
            var bIsMouseDown = (MouseButtons & MouseButtons.Left) != 0;
            // The drag tests the live left-button state, not mMouseDown. The window moves by the
            // cursor's offset from the stored point, which puts the cursor back on that point in
            // client coordinates, so the anchor needs no update. Example: pressed at (100, 50) and
            // moved to (110, 55), the window shifts 10 right and 5 down.
            if (!bHandled && bIsMouseDown)
            {
                this.Left += e.X - mMouseLeft;
                this.Top += e.Y - mMouseTop;
            }

        }
        #endregion

        #region MainForm_KeyDown
        private void MainForm_KeyDown(object sender, KeyEventArgs e)
        {
            var ctrls = this.frmControls as MainFormCtrls;
            ctrls.MainFormCtrls_KeyDown(sender, e);
        }

        private void MainForm_KeyUp(object sender, KeyEventArgs e)
        {
            var ctrls = this.frmControls as MainFormCtrls;
            ctrls.MainFormCtrls_KeyUp(sender, e);
        }
        #endregion
    }

}
