/*
 * Provides a base for borderless layered windows whose whole surface comes from a 32-bit ARGB
 * bitmap pushed with UpdateLayeredWindow instead of normal painting. CreateParams adds
 * WS_EX_LAYERED outside the designer, and SetBitmap hands a bitmap to the window at its current
 * position. LoadMergedImages builds that bitmap from a resource image plus overlay images and can
 * push it at once, remembering the base resource it pushed so a later call without a name redraws
 * LastImage over that base first. ImageOpacity scales the alpha of the whole window on each push.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace MelmeNex
{
    /// <summary>
    /// Control to draw a translucent form (based on an image with alpha channel).
    /// The drawing is performed using a 32 bits per pixel Bitmap.
    /// </summary>
    public class PerPixelAlphaForm : Form
    {
        #region Attributes

        protected Form frmControls;
        private int mOpacity = 255;
        private bool mMainForm = false;
        private Bitmap mLastImage = null;
        /// <summary>
        /// Resource name of the last base pushed by LoadMergedImages with bSet; reused when
        /// destFile is null.
        /// </summary>
        private string mBaseImage = null;

        //--------------
        // Constructor
        //--------------
        #region Constructor
        /// <summary>
        /// Constructor. Equivalent to Form, only without a border.
        /// </summary>
        public PerPixelAlphaForm()
        {
            FormBorderStyle = FormBorderStyle.None;

            bool bAero = Win32.DwmIsCompositionEnabled();
            if (!bAero)
            {
                Win32.DwmEnableComposition(true);
                bAero = Win32.DwmIsCompositionEnabled();
            }

        }
        #endregion

        //-------------------
        // Protected Methods
        //-------------------
        #region Protected Methods
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // Site is non-null only when the form is sited, as in the Visual Studio designer;
                // in design mode the layered style is left off so the designer can draw the form.
                // Unsited forms also take their caption from the resource class.
                if (Site != null)  // for Vs designer
                {
                    if (!Site.DesignMode)
                        cp.ExStyle |= Win32.WS_EX_LAYERED;  // must use WS_EX_LAYERED;
                }
                else
                {
                    cp.ExStyle |= Win32.WS_EX_LAYERED;  // must use WS_EX_LAYERED;
                    cp.Caption = DhtWmcRes.SH.AppTitle;

                }
                return cp;
            }
        }
        #endregion

        //------------------
        // Public Functions
        //------------------
        #region Public functions
        /// <summary>
        /// Draws the given bitmap as the content of the layered window.
        /// </summary>
        /// <remarks>
        /// bitmap must have an alpha channel. 32ppp argb
        /// </remarks>
        /// <param name="bitmap">32ppp argb bitmap</param>
        /// <param name="height">adjust image height</param>
        public virtual void SetBitmap(Bitmap bitmap, int height)
        {
            if (bitmap.PixelFormat != PixelFormat.Format32bppArgb)
                throw new ApplicationException("The bitmap must be 32ppp with alpha-channel.");

            IntPtr screenDc = Win32.GetDC(IntPtr.Zero);
            IntPtr memDc = Win32.CreateCompatibleDC(screenDc);
            IntPtr hBitmap = IntPtr.Zero;
            IntPtr oldBitmap = IntPtr.Zero;

            try
            {
                // The new GDI handle belongs to this method and is deleted in the finally block;
                // it is selected into the memory DC so that DC can be the source of the update.
                hBitmap = bitmap.GetHbitmap(Color.FromArgb(0));  // grab a GDI handle from this GDI+ bitmap
                oldBitmap = Win32.SelectObject(memDc, hBitmap);

                Win32.Size size = new Win32.Size(bitmap.Width, bitmap.Height);
                Win32.Point pointSource = new Win32.Point(0, 0);
                Win32.Point topPos = new Win32.Point(Left, Top);
                Win32.BLENDFUNCTION blend = new Win32.BLENDFUNCTION();
                blend.BlendOp = Win32.AC_SRC_OVER;
                blend.BlendFlags = 0;

                // SourceConstantAlpha applies on top of each pixel's own alpha: 255 leaves the
                // image as is, 128 shows every pixel at half its alpha.
                blend.SourceConstantAlpha = (byte)mOpacity;
                blend.AlphaFormat = Win32.AC_SRC_ALPHA;

                // A non-zero height crops the window to that many rows from the top of the bitmap;
                // zero keeps the full height. The update also places the window at its current
                // Left and Top.
                if (height != 0)
                    size.cy = height;

                Win32.UpdateLayeredWindow(Handle, screenDc, ref topPos, ref size, memDc, ref pointSource, 0, ref blend, Win32.ULW_ALPHA);
            }
            finally
            {
                Win32.ReleaseDC(IntPtr.Zero, screenDc);

                // The original bitmap is selected back before the new one is deleted, since a GDI
                // object still selected into a DC should not be deleted; the memory DC goes last.
                if (hBitmap != IntPtr.Zero)
                {
                    Win32.SelectObject(memDc, oldBitmap);
                    Win32.DeleteObject(hBitmap);
                }

                Win32.DeleteDC(memDc);
            }
        }
        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // PerPixelAlphaForm
            // 
            this.BackColor = System.Drawing.Color.Silver;
            this.ClientSize = new System.Drawing.Size(800, 520);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "PerPixelAlphaForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.ResumeLayout(false);
        }
        #endregion
        /// <summary>
        /// destFile names a resource image used as the canvas, and each FileSpec image is drawn on
        /// it in order. A clone taken right after overlay lastIdx is returned; if no index matches,
        /// the full composite is returned. On any exception a message box is shown, the canvas is
        /// returned as it stands, possibly null, and nothing is pushed.
        /// </summary>
        public Bitmap LoadMergedImages(PerPixelAlphaForm form, string destFile, bool bSet, int lastIdx, params FileSpec[] files)
        {
            Bitmap bitmap = null;
            Bitmap lastBitmap = null;

            bool bResetDestImage = false;

            try
            {
                var numImages = files == null ? 0 : files.Length;

                if (destFile == null)
                {
                    // LastImage is drawn over the reused base below, so it must be set before a
                    // call with no name.
                    destFile = mBaseImage;
                    bResetDestImage = true;
                }

                bitmap = MelmeNex.Properties.Resources.ResourceManager.GetObject(destFile, MelmeNex.Properties.Resources.Culture) as Bitmap;

                var g = Graphics.FromImage(bitmap);
                g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                if (bResetDestImage)
                {
                    // we have to reset bitmap to clear
                    Rectangle r = new Rectangle(0, 0, mLastImage.Width, mLastImage.Height);
                    g.DrawImage(mLastImage, r);
                }

                for (int i = 0; i < numImages; i++)
                {
                    var img = ImageHelper.GetImage(files[i].fileName, 290, 290);
                    Point loc = files[i].location;
                    if (img != null)
                    {
                        // A negative X centres the image across form. Example: form 800 wide and
                        // image 290 wide gives X = 400 - 145 = 255.
                        if (loc.X < 0)
                        {
                            // center horizontally
                            loc.X = form.Width / 2 - img.Width / 2;
                        }
                        var rect = new Rectangle(loc.X, loc.Y, img.Size.Width, img.Size.Height);
                        g.DrawImage(img, rect);
                    }
                    if (i == lastIdx)
                    {
                        // clone it
                        lastBitmap = (Bitmap)bitmap.Clone();
                    }
                }
                g.Dispose();
            }
            catch (ApplicationException e)
            {
                MessageBox.Show(form, e.Message, "Error with bitmap.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return bitmap;
            }
            catch (Exception ex)
            {
                // Could not open image file
                MessageBox.Show(form, ex.Message, "Could not open image file.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return bitmap;
            }
            // The full composite goes to form, which need not be this instance, while mBaseImage
            // is recorded on this instance.
            if (bSet)
            {
                form.SetBitmap(bitmap, bitmap.Height);
                mBaseImage = destFile;
            }

            if (lastBitmap == null)
                lastBitmap = bitmap;

            return lastBitmap;
        }
        #endregion

        #region Properties

        public int ImageOpacity
        {
            get { return this.mOpacity; }
            // Only the upper bound is clamped; the value is cast to a byte in SetBitmap and takes
            // effect on the next push.
            set { this.mOpacity = Math.Min(value, 255); }
        }
        public bool MainForm
        {
            get { return mMainForm; }
            set { mMainForm = value; }
        }

        public Form ControlsForm
        {
            get { return frmControls; }
            set { frmControls = value; }
        }
        public Bitmap LastImage
        {
            get { return mLastImage; }
            set { mLastImage = value; }
        }
        #endregion
    }
}
