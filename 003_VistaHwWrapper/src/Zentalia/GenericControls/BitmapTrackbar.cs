/*
 * Implements a slider drawn from images: a PictureBox thumb moves horizontally over a background
 * image between the TrackballLeft and TrackballRight pixel margins, with a label above it.
 * SetSliderPosition maps an integer in Minimum..Maximum to a thumb position, and GetSliderPosition
 * reads the thumb's position back as a value, both treating the track as equal spans per value.
 * Dragging the thumb or clicking the track moves it; SliderMoved is raised on each value change
 * while dragging, on release and on a track click. Enabled and disabled variants of both images
 * are kept and swapped when Enabled changes through this class.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zentalia.GenericControls
{
    public class BitmapTrackBar : UserControl
    {
        // An image-based replacement for the default Windows TrackBar.
        //

        protected Image _SliderImage = null;
        protected Image _SliderImageDisabled = null;

        protected Image backgroundImageEnabled = null;
        protected Image backgroundImageDisabled = null;

        protected int mMinimum;
        protected int mMaximum;
        protected int mDefaultValue;
        /// <summary>
        /// Last value set through DoubleValue; dragging the thumb does not update it.
        /// </summary>
        protected double mDoubleValue;
        protected int mTrackballLeft;   // margins for the trackbar
        protected int mTrackballRight;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PictureBox sliderImage;
        private System.Windows.Forms.Label lblText;

        [Description("The slider has been moved (only mouse operations right now)")]
        [Browsable(true)]
        [Category("Mouse")]
        public event EventHandler SliderMoved;

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }

        public BitmapTrackBar():
            base()
        {
            InitializeComponent();
            // The default right margin is the control width less the thumb width, 203 - 24 = 179
            // with the designer sizes, and is not recomputed on resize.
            mTrackballRight = this.Width - sliderImage.Width;
        }

        private void UpdatePictureBox()
        {
            if (Enabled)
                SetSliderImageInternal(_SliderImage);
            else
                SetSliderImageInternal( _SliderImageDisabled);
        }

        private void SetSliderImageInternal(Image img)
        {
            // A null image leaves the current thumb picture in place; otherwise the thumb takes
            // the image's size, which changes the width used by track clicks and the span check in
            // SetSliderPosition.
            if (img != null)
            {
                this.sliderImage.Image = img;
                this.sliderImage.Size = img.Size;
                this.sliderImage.BackColor = Color.Transparent;
            }

        }

        [Description("The image of the slider control")]
        [Browsable(true)]
        [Category("Appearance")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Image ImageSlider
        {
            get { return _SliderImage; }
            set
            {
                _SliderImage = value;
                UpdatePictureBox();

            }
        }

        [Description("The image of the slider control when disabled")]
        [Browsable(true)]
        [Category("Appearance")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Image ImageSliderDisabled
        {
            get { return _SliderImageDisabled; }
            set
            {
                _SliderImageDisabled = value;
                UpdatePictureBox();
            }
        }

        [Description("The image of the background when enabled")]
        [Browsable(true)]
        [Category("Appearance")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public override Image BackgroundImage
        {
            // The getter returns the image now shown, which is the disabled one while disabled; a
            // set while disabled stores the enabled image without showing it until Enabled turns
            // true.
            get { return base.BackgroundImage; }
            set
            {
                backgroundImageEnabled = value;
                UpdateBackgroundImage();
            }
        }

        private void UpdateBackgroundImage()
        {
            if (Enabled)
            {
                base.BackgroundImage = backgroundImageEnabled;
            }
            else
            {
                base.BackgroundImage = backgroundImageDisabled;
            }
        }

        [Description("The image of the background when disabled")]
        [Browsable(true)]
        [Category("Appearance")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Image BackgroundImageDisabled
        {
            get { return backgroundImageDisabled; }
            set
            {
                backgroundImageDisabled = value;
                UpdateBackgroundImage();
            }

        }

        /// <summary>
        /// Declared with new, so the image swap runs only when Enabled is set through a
        /// BitmapTrackBar reference; setting it through a Control or UserControl reference skips
        /// the swap.
        /// </summary>
        public new bool Enabled
        {
            get { return base.Enabled; }
            set
            {
                if (value != base.Enabled)
                {
                    base.Enabled = value;
                    UpdatePictureBox();
                    UpdateBackgroundImage();
                }
            }
        }

        [Description("The minimum value for the slider control")]
        [Browsable(true)]
        [Category("Behavior")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public int Minimum
        {
            get { return mMinimum; }
            set
            {
                // Changing Minimum or Maximum does not move the thumb; the next SetSliderPosition
                // uses the new range.
                mMinimum = value;
            }
        }

        [Description("The maximum value for the slider control")]
        [Browsable(true)]
        [Category("Behavior")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public int Maximum
        {
            get { return mMaximum; }
            set
            {
                mMaximum = value;
            }
        }

        [Description("The default value for the slider control")]
        [Browsable(true)]
        [Category("Behavior")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public int DefaultValue
        {
            get { return mDefaultValue; }
            set
            {
                mDefaultValue = value;
                // Moves the thumb at once; BitmapTrackBar_Load applies the value again when the
                // control loads.
                SetSliderPosition(value);
            }
        }


        [Description("Y location of the trackball within control")]
        [Browsable(true)]
        [Category("Behavior")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public int TrackballTop
        {
            get { return sliderImage.Top; }
            set
            {
                sliderImage.Top = value;
            }
        }

        [Description("Left margin of trackbar within control")]
        [Browsable(true)]
        [Category("Behavior")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public int TrackballLeft
        {
            get { return mTrackballLeft; }
            set
            {
                mTrackballLeft = value;
                sliderImage.Left = mTrackballLeft;
            }
        }

        [Description("Right margin of trackbar within control")]
        [Browsable(true)]
        [Category("Behavior")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public int TrackballRight
        {
            get { return mTrackballRight; }
            set
            {
                mTrackballRight = value;
            }
        }

        public bool IsMouseDown
        {
            // True from a press on the thumb until its release.
            get { return mbSliderMoving; }
        }

        public double DoubleValue
        {
            get { return mDoubleValue; }
            set
            {

                // Values of 100 or more put the thumb at Maximum; others are multiplied by Maximum
                // and truncated, so 0.5 with Maximum 100 gives 50. mDoubleValue keeps the value as
                // given.
                if (value >= 100.0f)
                {
                    SetSliderPosition(this.Maximum);
                }
                else
                {
                    SetSliderPosition((int)(value * Maximum));
                }

                mDoubleValue = value;
            }
        }

        /// <summary>
        /// Set the trackball to a specific value
        /// </summary>
        /// <param name="value">Value between 0 and 100 (or min, max) that will be represnted by trackbar.
        /// If the range of min and max is greater than 100, trackbar may not respond to all values (such as touching min value or max value)</param>
        /// <returns></returns>
        protected int mPrevSliderValue = -999;
        public bool SetSliderPosition(int value)
        {
            // The start value -999 keeps the first call from being skipped. The value placed here is
            // recorded, so only a repeat of the thumb's current value is skipped.
            if (value == mPrevSliderValue)
                return true;
            if (value > mMaximum) value = mMaximum;
            if (value < mMinimum) value = mMinimum;

            // Calculate slider image position relative to the midpoint of its width.
            // This is because the image by default anchors on its top left corner.
            // The given position (left) represents the midpoint of the new image.
            int rangeMax = mMaximum - mMinimum;
            int v = value - mMinimum;  // v is the value we have been passed, counted from Minimum
            int width = mTrackballRight - mTrackballLeft + 1; // width is the total screenwidth that the slider can travel.

            // Returns false without placing the thumb or recording the value when the thumb is as
            // wide as the control or wider.
            if (this.Width - sliderImage.Width <= 0)
            {
                return false;
            }
            // A single-value or inverted range parks the thumb on the left margin; the value is
            // not recorded, so a repeat call is not skipped.
            if (rangeMax <= 0)
            {
                sliderImage.Left = mTrackballLeft;
                return true;
            }

            // The track holds one span per value, as GetSliderPosition reads it, and the thumb goes
            // to the middle of its value's span. Example with margins 0..179 and range 0..6: width
            // 180, step 180/7 = 25.7. Value 3 gives (int)(25.7*3) + (int)12.9 = 89.
            var step = (double)width / (double)(rangeMax + 1);
            var left = (int)(step * v) + mTrackballLeft;
            left += (int)(step / 2.0f);              // plus the radius of the slider image
            if (left < mTrackballLeft)
                left = mTrackballLeft;

            sliderImage.Left = left;
            mPrevSliderValue = value;
            return true;
        }

        public int SliderPosition
        {
            get { return GetSliderPosition(); }
            set { SetSliderPosition(value); }
        }

        public int GetSliderPosition()
        {
            // Example: Left 88, TrackballLeft 0, width 180, range 101 gives 88/180 = 0.489, and
            // 0.489*101 = 49 above Minimum.
            int range = mMaximum - mMinimum + 1;

            int left = sliderImage.Left;

            // The left edge is clamped into the margins first, so a thumb placed past them still
            // reads as an end value.
            left = Math.Min(left, mTrackballRight);
            left = Math.Max(left, mTrackballLeft);

            int width = mTrackballRight - mTrackballLeft + 1;
            // A right margin lying left of the left margin returns -1.
            if (width <= 0)
                return -1;

            double fraction = (double)(left - mTrackballLeft) / (double)width;
            // The fraction is capped at 0.99, and anything above 0.95 snaps to 1.0, so the last
            // few pixels read as Maximum. Example: left 175, width 180, range 0..100 gives 0.972,
            // which snaps to 1.0; Minimum + 101 = 101 is then clamped to 100.
            fraction = Math.Min(0.99, fraction);

            if (fraction > 0.95)
                fraction = 1.0f;

            return Math.Min(mMaximum, Math.Max(mMinimum, mMinimum + (int)(fraction * range)));
        }

        // Slider Scale position functions
        private bool mbSliderMoving = false;
        private int mSliderMoveMouseDownX;

        private void sliderImage_MouseDown(object sender, MouseEventArgs e)
        {
            mbSliderMoving = true;
            // e.X here is measured within the thumb, not the control.
            mSliderMoveMouseDownX = e.X;
        }

        private void sliderImage_MouseMove(object sender, MouseEventArgs e)
        {
            // The thumb moves by the cursor's offset from the press point inside the thumb; since
            // the thumb moves with the cursor, that point stays under it. Example: pressed at x 12
            // in a thumb at left 80, cursor now at x 17 gives left 85.
            if (mbSliderMoving)
            {
                // Move slider 
                int newLeft = sliderImage.Left + (e.X - mSliderMoveMouseDownX);

                // Clamping the left edge makes TrackballRight the thumb's furthest left edge
                // rather than the end of the track.
                if (newLeft < mTrackballLeft)
                {
                    newLeft = mTrackballLeft;
                }
                else if (newLeft > mTrackballRight)
                {
                    newLeft = mTrackballRight;
                }

                sliderImage.Left = newLeft;
                var newVal = GetSliderPosition();
                // SliderMoved fires only when the read-back value changes; mPrevSliderValue is
                // also what SetSliderPosition compares against.
                if (mPrevSliderValue != newVal)
                {
                    mPrevSliderValue = newVal;
                    if (SliderMoved != null)
                        SliderMoved(this, new EventArgs());
                }
            }

        }

        private void sliderImage_MouseUp(object sender, MouseEventArgs e)
        {
            // Release raises SliderMoved whether or not the value changed.
            mbSliderMoving = false;
            if (SliderMoved != null)
                SliderMoved(this, new EventArgs());
        }

        private void BitmapTrackBar_Load(object sender, EventArgs e)
        {
            // If an earlier DefaultValue set already placed and recorded this value, the repeat
            // check in SetSliderPosition skips this call.
            SetSliderPosition(mDefaultValue);
        }

        [Description("The label text")]
        [Browsable(true)]
        [Category("Appearance")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public string LabelText
        {
            get
            {
                return (this.lblText.Text);
            }
            set
            {
                lblText.Text = value;
                // Centres the label using the control width at the time of the set; a later resize
                // or font change does not re-centre it.
                lblText.Left = this.Width / 2 - lblText.Width / 2;
            }
        }

        [Browsable(true)]
        [Category("Appearance")]
        [Description("The label text y offset")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public int LabelTextY
        {
            get { return this.lblText.Top; }
            set { this.lblText.Top = value; }
        }

        /// <summary>
        /// Fires only for presses on the control's own surface; presses on the thumb go to the
        /// thumb's handlers.
        /// </summary>
        private void BitmapTrackBar_MouseDown(object sender, MouseEventArgs e)
        {

            // A click on the track centers the thumb on the click. The thumb takes the size of
            // ImageSlider when one is set.
            int newLeft = e.X - sliderImage.Width / 2;
            // Example: a click at x 100 with a 24-pixel thumb gives left 88, which is then clamped
            // into the margins.
            newLeft = Math.Max(newLeft, mTrackballLeft);
            newLeft = Math.Min(newLeft, mTrackballRight);

            sliderImage.Left = newLeft;

            // Storing the read-back value makes a following drag fire SliderMoved only on a
            // further change.
            mPrevSliderValue = GetSliderPosition();

            if (SliderMoved != null)
                SliderMoved(this, new EventArgs());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.sliderImage = new System.Windows.Forms.PictureBox();
            this.lblText = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.sliderImage)).BeginInit();
            this.SuspendLayout();
            // 
            // sliderImage
            // 
            this.sliderImage.BackColor = System.Drawing.Color.Silver;
            this.sliderImage.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.sliderImage.Location = new System.Drawing.Point(93, 0);
            this.sliderImage.Name = "sliderImage";
            this.sliderImage.Size = new System.Drawing.Size(24, 35);
            this.sliderImage.TabIndex = 1;
            this.sliderImage.TabStop = false;
            this.sliderImage.MouseMove += new System.Windows.Forms.MouseEventHandler(this.sliderImage_MouseMove);
            this.sliderImage.MouseDown += new System.Windows.Forms.MouseEventHandler(this.sliderImage_MouseDown);
            this.sliderImage.MouseUp += new System.Windows.Forms.MouseEventHandler(this.sliderImage_MouseUp);
            // 
            // lblText
            // 
            this.lblText.AutoSize = true;
            this.lblText.BackColor = System.Drawing.Color.Silver;
            this.lblText.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblText.ForeColor = System.Drawing.Color.Black;
            this.lblText.Location = new System.Drawing.Point(60, 10);
            this.lblText.Name = "lblText";
            this.lblText.Size = new System.Drawing.Size(0, 15);
            this.lblText.TabIndex = 2;
            // 
            // BitmapTrackBar
            // 
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.lblText);
            this.Controls.Add(this.sliderImage);
            this.DoubleBuffered = true;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "BitmapTrackBar";
            this.Size = new System.Drawing.Size(203, 101);
            this.Load += new System.EventHandler(this.BitmapTrackBar_Load);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.BitmapTrackBar_MouseDown);
            ((System.ComponentModel.ISupportInitialize)(this.sliderImage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
