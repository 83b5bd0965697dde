/*
 * Simulates an ultrasonic beam and draws it. The beam leaves a flat or curved transducer and
 * passes through one or two media. The user sets the geometry in numeric controls, and two
 * AoThread workers created in Load do the computing. Each worker builds a complex square source
 * field, clips it by the critical angle λ1/λ2 and propagates it to depth Z, using either an FFT
 * angular-spectrum step or direct numerical integration. It then computes beam statistics and
 * copies the central row into beamProfile; Trace Z also writes that profile into one row of the
 * beam image per depth. Workers report to the UI thread through InvokeMain, and the runtime type
 * of each message selects what the callback does. beamProfile and beam.Data are shared across
 * threads under Monitor, and onlyViewUpdate mutes the ValueChanged handlers while code changes
 * numZ.
 */
namespace Caldafen.Application
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Linq;
    using System.Numerics;
    using System.Reflection;
    using System.Runtime.ExceptionServices;
    using System.Runtime.Versioning;
    using System.Threading;
    using System.Windows.Forms;
    using DaldeRex;
    using Caldafen.Image;
    using Caldafen.SignalProcess;
    using SysIO = System.IO;
    using Resources = System.Resources;


    public partial class UltrasonicMicroscope : Form
    {
        /// <summary>
        /// Appended to the assembly name to form the resource base name that the constructor opens
        /// to load the window icon.
        /// </summary>
        private const string resourceFileName = ".Main";
        private const string iconResourceName = "ricnTitle";
        /// <summary>
        /// Pixel height of the transducer bar at the top of the sonic-field picture; depth zero is
        /// drawn at this Y, so the depth mapping in Paint and MouseDown both offset by it.
        /// </summary>
        private const int transducerHeight = 5;
        /// <summary>
        /// Thickness of the aperture bar drawn on the medium boundary; it is centred on the
        /// boundary by subtracting apertureHeight / 2, which is 1 in integer division.
        /// </summary>
        private const int apertureHeight = 3;
        /// <summary>
        /// Amplitude given to every source pixel inside the aperture; with power = amplitude², a
        /// field of this amplitude has power 10000, the divisor used in CalcPower.
        /// </summary>
        private const double initialAmplitude = 100.0;
        /// <summary>
        /// Line separator placed after each value when the profile is copied to the clipboard.
        /// </summary>
        private const string cr = "\r\n";
        /// <summary>
        /// General numeric format with at most five significant digits, used for the three result
        /// text boxes.
        /// </summary>
        private const string num5Format = "g5";
        /// <summary>
        /// Exact culture name that selects the Japanese manual in itmViewHelp_Click; any other
        /// culture gets the English one.
        /// </summary>
        private const string japanCulture = "ja-JP";
        private const string jpManualFileName = "Ultrasonic_Microscope_Manual.pdf";
        private const string enManualFileName = "Ultrasonic_Microscope_Manual_en.pdf";
        /// <summary>
        /// Initial field values assigned in the constructor before InitializeComponent runs.
        /// </summary>
        private abstract class PrivateDefault
        {
            public const bool onlyViewUpdate = false;
            public const double powerThreshold = 0.0;
            /// <summary>
            /// Matches combo index 1, which the constructor selects, since the combo handler
            /// computes 2^(1+8) = 512.
            /// </summary>
            public const int fullPixelWidth = 512;
            public const bool isHalfWidth = false;
        }
        /// <summary>
        /// Yield times handed to the two AoThread constructors in Load.
        /// </summary>
        private abstract class ThreadYieldTime
        {
            public const int execZ = 5;
            public const int traceZ = 5;
        }
        /// <summary>
        /// True only while code writes numZ.Value; the ValueChanged handlers that test it return at
        /// once, so a programmatic change does not re-enter their checks.
        /// </summary>
        private bool onlyViewUpdate;
        /// <summary>
        /// Side length in pixels of every square complex grid and the length of beamProfile; both
        /// come from this value, so row copies between them line up.
        /// </summary>
        private int fullPixelWidth;
        /// <summary>
        /// Last field produced by ExecZ or ExecZByNumericalIntegration; null until a run finishes a
        /// propagation, and numBeamRange_ValueChanged recomputes the statistics from it.
        /// </summary>
        private SimpleImageC propagatedSonic;
        /// <summary>
        /// Magnitudes along the central row of the latest field; written by worker threads and read
        /// when painting, with Monitor on the array itself as the guard. The combo handler replaces
        /// the array.
        /// </summary>
        private double[] beamProfile;
        /// <summary>
        /// Real-valued image fullPixelWidth wide and numHeightReso tall; Trace Z fills one row per
        /// depth, and MakeBeam tone-maps it for display.
        /// </summary>
        private SimpleImage beam;
        /// <summary>
        /// Amplitude threshold from the last CalcPower call; MakeBeam draws it as a dotted red line
        /// when isHalfWidth is set.
        /// </summary>
        private double powerThreshold;
        /// <summary>
        /// Cleared by EnableExecView(false) and set when a worker posts its string message, so the
        /// threshold line and the beam-range recompute only act after a run has reached
        /// propagation.
        /// </summary>
        private bool isHalfWidth;

        /// <summary>
        /// Worker for a single propagation to numZ; it is created in Load and terminated in
        /// FormClosing.
        /// </summary>
        private AoThread execZThread;
        private AoThread traceZThread;

        /// <summary>
        /// Creates each worker with the form title, its body, normal priority, a yield time, its UI
        /// callback and this form, then activates it once. Button clicks later only Start and Stop
        /// these same objects.
        /// </summary>
        private void UltrasonicMicroscope_Load(object sender, EventArgs e)
        {
            // Exec.Z
            execZThread = new AoThread(Text, new ThreadStart(ExecZHandler), ThreadPriority.Normal, ThreadYieldTime.execZ, new AoThreadEventHandler(ExecZCallbackHandler), this);
            execZThread.Activate();

            // Trace Z
            traceZThread = new AoThread(Text, new ThreadStart(TraceZHandler), ThreadPriority.Normal, ThreadYieldTime.traceZ, new AoThreadEventHandler(TraceZCallbackHandler), this);
            traceZThread.Activate();
        }
        /// <summary>
        /// Terminates both workers as the form closes. An AoException from either is swallowed so
        /// closing goes on, and the null checks cover a close that happens before Load ran.
        /// </summary>
        private void UltrasonicMicroscope_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Exec.Z
            try
            {
                if (execZThread != null)
                {
                    execZThread.TerminateThread();
                }
            }
            catch (AoException) { }

            // Trace Z
            try
            {
                if (traceZThread != null)
                {
                    traceZThread.TerminateThread();
                }
            }
            catch (AoException) { }
        }
        private void UltrasonicMicroscope_Layout(object sender, LayoutEventArgs e)
        {
        }
        /// <summary>
        /// Keeps the Exit button near the right edge and places the two display check boxes just
        /// right of the panel's midline each time the top panel is laid out.
        /// </summary>
        private void splMain_Panel1_Layout(object sender, LayoutEventArgs e)
        {
            int right;
            int boxLeft;
            int boxRight;
            int boxWidth;
            int boxLeftWidth;

            const int exitRightMargin = 30;     // [pixels]
            const int checkSpace = 20;          // [pixels]
            Point displayP;
            
            // Exit
            displayP = this.btnExit.Location;
            // Example: an 884-pixel panel with a 3-pixel right margin and the 100-pixel button
            // gives X = 884 − 3 − 100 − 30 = 751; Y is kept.
            displayP.X = this.splMain.Panel1.Width - this.splMain.Panel1.Margin.Right - this.btnExit.Width - exitRightMargin;
            this.btnExit.Location = displayP;

            // Check
            boxLeft = this.splMain.Panel1.Margin.Left;
            // The inner width between the left and right margins; half of it is the midline that
            // the check boxes start from.
            boxRight = this.splMain.Panel1.Width - this.splMain.Panel1.Margin.Right;
            boxWidth = boxRight - boxLeft;
            boxLeftWidth = boxWidth / 2;
            // With the same 884-pixel panel and 3-pixel margins, the inner width is 878, half is
            // 439, and the first check box goes to X = 459.
            right = boxLeftWidth + checkSpace;
            displayP = this.chkShowSonicBeam.Location;
            displayP.X = right;
            this.chkShowSonicBeam.Location = displayP;

            // The second check box follows the first one's width plus the same 20-pixel gap; it
            // keeps the first box's Y, since displayP still holds it.
            right +=  this.chkShowSonicBeam.Width + checkSpace;
            displayP.X = right;
            this.chkShowBeamProfile.Location = displayP;
        }
        /// <summary>
        /// Splits the lower panel between the sonic-field picture (left, kept at its designer
        /// position) and the beam picture (right). The two threshold spinners are pinned to the
        /// right edge, upper at the top and lower at the bottom, and both pictures are stretched to
        /// the bottom.
        /// </summary>
        private void splMain_Panel2_Layout(object sender, LayoutEventArgs e)
        {
            int picHeight;
            int right, bottom;
            int lowerTop;
            int boxWidth;
            int borderWidth, borderHeight;
            Point displayP;

            borderWidth = SystemInformation.Border3DSize.Width;
            borderHeight = SystemInformation.Border3DSize.Height;

            // The space left for the pictures is the panel width minus margins, twice the spinner
            // width (the upper spinner's width stands in for both) and one 3-D border. Example:
            // 884 − 3 − 3 − 130 − 2 = 746, which halves to 373 per picture.
            boxWidth = this.splMain.Panel2.Width - this.splMain.Panel2.Margin.Left - this.splMain.Panel2.Margin.Right - this.numUpperThreshold.Width * 2 - borderWidth;
            boxWidth = boxWidth / 2;

            // numLowerThreshold
            right = this.splMain.Panel2.Width - this.splMain.Panel2.Margin.Right - this.numLowerThreshold.Width - borderWidth;
            // bottom is the lowest usable Y inside the margin and border; the lower spinner sits
            // one spinner height plus a border above it.
            bottom = this.splMain.Panel2.Height - this.splMain.Panel2.Margin.Bottom - borderHeight;
            lowerTop = bottom - this.numLowerThreshold.Height - borderHeight;
            displayP = this.numUpperThreshold.Location;
            this.numUpperThreshold.Location = new Point(right, displayP.Y);
            this.numLowerThreshold.Location = new Point(right, lowerTop);

            // beams
            right = right - boxWidth;
            // picBeam ends where the spinners begin. With the example numbers, right = 884 − 3 −
            // 65 − 2 = 814, so picBeam starts at 814 − 373 = 441.
            this.picBeam.Location = new Point(right, this.picBeam.Location.Y);
            this.picBeam.Width = boxWidth;

            this.picSonicField.Width = boxWidth;

            // Both pictures get the same height, from the top margin down to bottom less a border,
            // so the depth axes of the two views match.
            picHeight = bottom - this.splMain.Panel2.Margin.Top - borderHeight;
            this.picSonicField.Height = picHeight;
            this.picBeam.Height = picHeight;
        }
        /// <summary>
        /// A layout change means a new size, so the picture is repainted to rescale the drawing.
        /// </summary>
        private void picSonicField_Layout(object sender, LayoutEventArgs e)
        {
            this.picSonicField.Invalidate();
        }
        private void picBeam_Layout(object sender, LayoutEventArgs e)
        {
            this.picBeam.Invalidate();
        }
        /// <summary>
        /// Draws a side view of the setup on black: the lime transducer bar with a width scaled by
        /// D / FullWidth, a dotted baseline at depth zero, a dotted line at the Z1 boundary, a
        /// yellow line at focus depth Z, and the aperture on the boundary set by the critical
        /// angle. The vertical axis maps Z1 + Z2 onto the area below the transducer.
        /// </summary>
        private void picSonicField_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = null;

            int width, height;
            Pen thinPen;

            int transducerWidth;
            int transducerLeft;
            Rectangle rTransducer;

            double z1, z2, z;
            int medium1Y;
            int focusY;
            double medium1LeftDisplacement;
            Rectangle rMedium1;
            Pen whitePen = null;

            double lambda;
            double rad;
            int medium2Y;
            int medium2Width;
            int medium2Left;
            Rectangle rMedium2;
            Pen yellowPen = null;

            thinPen = null;
            yellowPen = null;
            whitePen = null;
            g = e.Graphics;
            g.Clear(Color.Black);

            thinPen = new Pen(Color.Orange);
            thinPen.DashStyle = DashStyle.Dot;
            yellowPen = new Pen(Color.Yellow);
            
            // Transducer
            width = this.picSonicField.ClientRectangle.Width;
            height = this.picSonicField.ClientRectangle.Height;
            // Scales the diameter to pixels. Example: a 373-pixel picture, D 2400 and FullWidth
            // 6000 give 373·2400 = 895200, which after dividing by 6000 truncates to 149.
            transducerWidth = (int)(General.Round(width * (double)numD.Value) / (double)numFullWidth.Value);
            // transducerWidth / 2 is integer division, so centring can be off by half a pixel:
            // 186.5 − 74 = 112.5, which General.Round turns into the left edge.
            transducerLeft = General.Round(width / 2.0 - transducerWidth / 2);
            rTransducer = new Rectangle(transducerLeft, 0, transducerWidth, transducerHeight);
            g.FillRectangle(Brushes.Lime, rTransducer);

            // Baseline
            g.DrawLine(thinPen, 0, transducerHeight, width, transducerHeight);

            // Medium-1
            z1 = (double)numZ1.Value;
            z2 = (double)numZ2.Value;
            z = (double)numZ.Value;

            // Depth maps linearly to Y over the height minus one, below the transducer. Example:
            // height 600, Z1 3000, Z2 300 gives 594·3000/3300 + 5 = 545 for the boundary; focusY
            // for Z 2000 is 594·2000/3300 + 5 = 365.
            medium1Y = General.Round((height - 1 - transducerHeight) * z1 / (z1 + z2)) + transducerHeight;
            g.DrawLine(thinPen, 0, medium1Y, width, medium1Y);

            // Focal point
            focusY = General.Round((height - 1 - transducerHeight) * z / (z1 + z2)) + transducerHeight;
            g.DrawLine(yellowPen, 0, focusY, width, focusY);

            // Medium-2
            lambda = (double)(numLambda1.Value / numLambda2.Value);
            // The ratio λ1/λ2 is the sine of the critical angle. Defaults 15/40 = 0.375 give about
            // 0.384 rad (about 22°). A ratio outside [−1, 1] has no critical angle and is treated
            // as π/2. numLambda2 has a minimum of 0.1, so the division cannot be by zero.
            if ((lambda <= 1.0) && (lambda >= -1.0))
            {
                rad = Math.Asin(lambda);
            }
            else rad = Math.PI / 2.0;

            // Below π/2 the beam widens through medium 1 by Z1·tan(angle) on each side. Exactly
            // π/2, from a ratio of 1 or more, falls to the else branch.
            if (rad < Math.PI / 2.0)
            {
                medium2Y = medium1Y;
                medium1LeftDisplacement = z1 * Math.Tan(rad);
                // Example: tan(0.384) ≈ 0.405, so 3000·0.405 ≈ 1213.5 per side; 2400 + 2·1213.5 =
                // 4827 um, and 373·4827/6000 gives about 300 pixels.
                medium2Width = (int)(General.Round(width * ((double)numD.Value + medium1LeftDisplacement * 2.0)) / (double)numFullWidth.Value);
                medium2Left = General.Round(width / 2.0 - medium2Width / 2);

                // Medium
                rMedium2 = new Rectangle(medium2Left, medium2Y - apertureHeight / 2, medium2Width, apertureHeight);
                g.FillRectangle(Brushes.AliceBlue, rMedium2);

                whitePen = new Pen(Color.AliceBlue);
                whitePen.DashStyle = DashStyle.Dot;
                // Dotted lines from the transducer's edges to the aperture's edges outline the
                // cone of rays allowed by the critical angle.
                g.DrawLine(whitePen, rTransducer.Left, transducerHeight, rMedium2.Left, medium2Y);
                g.DrawLine(whitePen, rTransducer.Right, transducerHeight, rMedium2.Right, medium2Y);
            }
            else
            {
                // Medium
                medium2Y = medium1Y;
                // With no critical-angle limit, the whole boundary is drawn as the aperture.
                rMedium1 = new Rectangle(0, medium2Y - apertureHeight / 2, width, apertureHeight);
                g.FillRectangle(Brushes.AliceBlue, rMedium1);
            }
        }
        /// <summary>
        /// Renders the beam image and profile through MakeBeam and stretches the result over the
        /// picture's client area. The Debug.Assert only fires in debug builds, and g is then taken
        /// from e anyway.
        /// </summary>
        private void picBeam_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = null;
            Bitmap beamImage = null;

            beamImage = null;
            // e.Graphics
            if (e == null) { Debug.Assert(false); }

            g = e.Graphics;

            // MakeBeam returns a new bitmap at the beam's pixel size, fullPixelWidth by
            // HeightReso, so it is scaled to the picture and disposed after each paint.
            beamImage = MakeBeam();

            g.DrawImage(beamImage, this.picBeam.ClientRectangle);
            beamImage.Dispose();
        }
        /// <summary>
        /// Turns a click in the sonic-field picture into a focus depth and writes it into numZ, so
        /// the user can pick Z by pointing.
        /// </summary>
        private void picSonicField_MouseDown(object sender, MouseEventArgs e)
        {
            double z;       // [micrometers]

            Point screenP = e.Location;
            Rectangle rSonicField = this.picSonicField.ClientRectangle;
            // The pixel height of the medium region, used as the denominator of the inverse depth
            // mapping.
            double heightOfMedium = rSonicField.Height - transducerHeight;        // [pixels]

            // Inverse of the depth-to-Y mapping in the Paint handler. Example: height 600, Z1 + Z2
            // = 3300, click at Y 305 gives 3300·300/595 ≈ 1663.9, which rounds to 1664 um.
            z = ((double)numZ1.Value + (double)numZ2.Value) * (screenP.Y - transducerHeight) / heightOfMedium;     //[micrometers]
            z = General.Round(z);

            // Clicks on the transducer or below the picture are clamped to [0, Z1 + Z2];
            // numZ.Maximum is kept at Z1 + Z2, so the assignment stays in range.
            if (z < 0) { z = 0; }
            if (z > (double)numZ1.Value + (double)numZ2.Value)
            {
                z = (double)numZ1.Value + (double)numZ2.Value;
            }

            // The flag makes numZ_ValueChanged return early, and the repaint is then requested
            // directly after the flag is cleared.
            onlyViewUpdate = true;
            numZ.Value = (decimal)z;
            onlyViewUpdate = false;
            this.picSonicField.Invalidate();
        }
        /// <summary>
        /// Keeps FullWidth strictly greater than D, then repaints the field view. Example: with D
        /// 2400, entering 2400 resets FullWidth to 2400 + Increment = 2401. That assignment raises
        /// ValueChanged again, which passes the check and only repaints.
        /// </summary>
        private void numFullWidth_ValueChanged(object sender, EventArgs e)
        {
            // 重複呼び出し防止
            if (onlyViewUpdate) { return; }

            decimal fullWidth;

            // Check
            if (this.numFullWidth.Value <= this.numD.Value)
            {
                fullWidth = this.numFullWidth.Increment;
                fullWidth += this.numD.Value;
                this.numFullWidth.Value = fullWidth;
            }

            this.picSonicField.Invalidate();
        }
        /// <summary>
        /// Combo index 0, 1 or 2 selects 256, 512 or 1024 pixels. beamProfile is replaced with a
        /// zeroed array of that length and the beam image is reallocated. The constructor's
        /// SelectedIndex = 1 runs this handler, which is how both first exist.
        /// </summary>
        private void cmbWidthReso_SelectedIndexChanged(object sender, EventArgs e)
        {
            fullPixelWidth = (int)Math.Pow(2.0, (double)(this.cmbWidthReso.SelectedIndex + 8));      // 256, 512, 1024
            beamProfile = new double[fullPixelWidth];
            AllocateBeam();
        }
        /// <summary>
        /// A new height resolution needs a beam image with that many rows; the old contents are
        /// dropped.
        /// </summary>
        private void numHeightReso_ValueChanged(object sender, EventArgs e)
        {
            AllocateBeam();
        }
        /// <summary>
        /// Keeps D strictly smaller than FullWidth. Example: with FullWidth 6000, entering 6000
        /// resets D to 6000 − 1 = 5999, and the re-raised event then only repaints.
        /// </summary>
        private void numD_ValueChanged(object sender, EventArgs e)
        {
            // 重複呼び出し防止
            if (onlyViewUpdate) { return; }

            decimal d;

            // Check
            if (this.numFullWidth.Value <= this.numD.Value)
            {
                d = this.numD.Increment;
                d =  this.numFullWidth.Value - d;
                this.numD.Value = d;
            }

            this.picSonicField.Invalidate();
        }
        /// <summary>
        /// Only toggles the spinner; the workers read chkSolidAngle.Checked to choose between a
        /// curved and a flat source.
        /// </summary>
        private void chkSolidAngle_Click(object sender, EventArgs e)
        {
            this.numSolidAngle.Visible = this.chkSolidAngle.Checked;
        }
        /// <summary>
        /// Shows or hides every input that only matters with attenuation (α, R and f). Propagate,
        /// the integration routines and ExecZ read chkAttenuation.Checked to apply the loss and the
        /// boundary transmission.
        /// </summary>
        private void chkAttenuation_Click(object sender, EventArgs e)
        {
            bool visible = this.chkAttenuation.Checked;
            this.lblAlpha1.Visible = visible;
            this.numAlpha1.Visible = visible;
            this.lblAlpha2.Visible = visible;
            this.numAlpha2.Visible = visible;

            this.lblR1.Visible = visible;
            this.lblR2.Visible = visible;
            this.numR1.Visible = visible;
            this.numR2.Visible = visible;

            this.lblF.Visible = visible;
            this.numF.Visible = visible;

            this.lblV.Visible = visible;
        }
        /// <summary>
        /// Keeps numZ.Maximum equal to Z1 + Z2. Lowering Maximum below the current Value makes
        /// NumericUpDown pull Value down to it, so the focus never lies below the second medium.
        /// </summary>
        private void numZ1_ValueChanged(object sender, EventArgs e)
        {
            // 重複呼び出し防止
            if (onlyViewUpdate) { return; }

            decimal z;

            // numZ
            z = this.numZ1.Value + this.numZ2.Value;
            this.numZ.Maximum = z;

            this.picSonicField.Invalidate();
            this.picBeam.Invalidate();
        }
        /// <summary>
        /// λ1 changes the critical angle, so the aperture in the field view is redrawn.
        /// </summary>
        private void numLambda1_ValueChanged(object sender, EventArgs e)
        {
            this.picSonicField.Invalidate();
        }
        private void numZ2_ValueChanged(object sender, EventArgs e)
        {
            // 重複呼び出し防止
            if (onlyViewUpdate) { return; }

            decimal z;

            // Z
            z = this.numZ1.Value + this.numZ2.Value;
            this.numZ.Maximum = z;
            
            this.picSonicField.Invalidate();
            this.picBeam.Invalidate();
        }
        private void numLambda2_ValueChanged(object sender, EventArgs e)
        {
            this.picSonicField.Invalidate();
        }
        /// <summary>
        /// Skipped while the mouse handler or the Trace Z callback writes the value, since those
        /// paths repaint themselves.
        /// </summary>
        private void numZ_ValueChanged(object sender, EventArgs e)
        {
            // 重複呼び出し防止
            if (onlyViewUpdate) { return; }

            this.picSonicField.Invalidate();
        }
        /// <summary>
        /// Full numerical integration already integrates the curved source, so the transducer-only
        /// integration option is hidden while it is checked.
        /// </summary>
        private void chkNumericalIntegraltion_Click(object sender, EventArgs e)
        {
            this.chkNumericalIntegForTransducer.Visible = this.chkNumericalIntegraltion.Checked ? false : true;
        }
        /// <summary>
        /// Re-evaluates the beam statistics at the new dB level from the last propagated field
        /// without a new run. It does nothing before the first run, or while isHalfWidth is false
        /// because a run has just been started.
        /// </summary>
        private void numBeamRange_ValueChanged(object sender, EventArgs e)
        {
            BeamInfo info = null;

            if (propagatedSonic == null) { return; }

            if (isHalfWidth)
            {
                info = CalcPower(propagatedSonic, (double)this.numBeamRange.Value);
                DisplayBeamInfo(info);
                this.picBeam.Invalidate();
            }
        }
        private void chkShowSonicBeam_Click(object sender, EventArgs e)
        {
            this.picBeam.Invalidate();
        }
        private void chkShowBeamProfile_Click(object sender, EventArgs e)
        {
            this.picBeam.Invalidate();
        }
        /// <summary>
        /// Keeps Lower strictly below Upper so the tone range is never empty. Example: Upper 200
        /// and Lower set to 200 gives Lower = 200 − 0.1 = 199.9.
        /// </summary>
        private void numLowerThreshold_ValueChanged(object sender, EventArgs e)
        {
            // 重複呼び出し防止
            if (onlyViewUpdate) { return; }

            decimal threshold;

            // Check
            if (this.numUpperThreshold.Value <= this.numLowerThreshold.Value)
            {
                threshold = this.numLowerThreshold.Increment;
                threshold =  this.numUpperThreshold.Value - threshold;
                this.numLowerThreshold.Value = threshold;
            }

            this.picBeam.Invalidate();
        }
        /// <summary>
        /// The mirror of the lower-threshold rule: Upper 150 and Lower 150 moves Upper to 150.1.
        /// </summary>
        private void numUpperThreshold_ValueChanged(object sender, EventArgs e)
        {
            // 重複呼び出し防止
            if (onlyViewUpdate) { return; }

            decimal threshold;

            // Check
            if (this.numUpperThreshold.Value <= this.numLowerThreshold.Value)
            {
                threshold = this.numUpperThreshold.Increment;
                threshold = (decimal)this.numLowerThreshold.Value + threshold;
                this.numUpperThreshold.Value = threshold;
            }

            this.picBeam.Invalidate();
        }
        /// <summary>
        /// Starts or stops Exec Z based on the button's caption. The callback also calls this
        /// handler when a run ends or fails; at that point the caption reads "Stop", so it takes
        /// the stop branch and restores the controls.
        /// </summary>
        private void btnExecZ_Click(object sender, EventArgs e)
        {
            AoException aoEx = null;

            if (string.Compare(this.btnExecZ.Text, "&Exec. Z", false) == 0)
            {
                try
                {
                    // Start comes first; if it throws, the inputs and caption are left unchanged,
                    // so the form stays in its idle state.
                    this.execZThread.Start();
                    EnableExecView(false);

                    this.btnExecZ.Text = "Stop";
                    this.btnTraceZ.Enabled = false;
                }
                catch (AoException err)
                {
                    aoEx = err;
                    MessageBox.Show(aoEx.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                }
            }
            else
            {
                // A failed Stop is only reported, and the controls are restored regardless so the
                // form returns to idle.
                try
                {
                    this.execZThread.Stop();
                }
                catch (AoException err)
                {
                    aoEx = err;
                    MessageBox.Show(aoEx.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                }
                EnableExecView(true);

                this.btnExecZ.Text = "&Exec. Z";
                this.btnTraceZ.Enabled = true;
            }
        }
        /// <summary>
        /// Same start/stop toggle as Exec Z, for the depth sweep. Each button disables the other so
        /// only one worker runs at a time.
        /// </summary>
        private void btnTraceZ_Click(object sender, EventArgs e)
        {
            AoException aoEx = null;

            if (string.Compare(this.btnTraceZ.Text, "&Trace Z", false) == 0)
            {
                try
                {
                    this.traceZThread.Start();
                    EnableExecView(false);

                    this.btnTraceZ.Text = "Stop";
                    this.btnExecZ.Enabled = false;
                }
                catch (AoException err)
                {
                    aoEx = err;
                    MessageBox.Show(aoEx.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                }
            }
            else
            {
                try
                {
                    this.traceZThread.Stop();
                }
                catch (AoException err)
                {
                    aoEx = err;
                    MessageBox.Show(aoEx.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                }
                EnableExecView(true);

                this.btnTraceZ.Text = "&Trace Z";
                this.btnExecZ.Enabled = true;
            }
        }
        /// <summary>
        /// Closing raises FormClosing, which terminates both workers.
        /// </summary>
        private void btnExit_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }
        private void itmExit_Click(object sender, EventArgs e)
        {
            this.btnExit_Click(this, EventArgs.Empty);
        }
        /// <summary>
        /// Opens the PDF manual next to the executable, Japanese for culture ja-JP and English
        /// otherwise. Win32, disposed-object and file-not-found errors are gathered into one
        /// message box; other exception types pass through.
        /// </summary>
        private void itmViewHelp_Click(object sender, EventArgs e)
        {
            string message = null;
            string executingPath = null;
            string path = null;
            System.Globalization.CultureInfo currentCultureInfo = null;
            Win32Exception w32Ex = null;
            ObjectDisposedException obdEx = null;
            SysIO.FileNotFoundException f4Ex = null;

            executingPath = General.GetExecutingPath();
            message = null;
            try
            {
                path = null;
                currentCultureInfo = System.Windows.Forms.Application.CurrentCulture;
                // Japan culture
                if (string.Compare(System.Globalization.CultureInfo.CurrentCulture.Name, japanCulture, false) == 0)
                {
                    path = SysIO.Path.Combine(executingPath, jpManualFileName);
                }
                else
                {
                    path = SysIO.Path.Combine(executingPath, enManualFileName);
                }

                System.Diagnostics.Process.Start(path);
            }
            catch (Win32Exception w32Err)
            {
                w32Ex = w32Err;
                message = w32Ex.Message;
            }
            catch (ObjectDisposedException obdErr)
            {
                obdEx = obdErr;
                message = obdEx.Message;
            }
            catch (SysIO.FileNotFoundException f4Err)
            {
                f4Ex = f4Err;
                message = f4Ex.Message;
            }

            // message stays null on success, so the box only appears after one of the three caught
            // exceptions.
            if (message != null)
            {
                message = "1017:Failed to open the help file:" + message;
                MessageBox.Show(message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        private void itmAboutVersion_Click(object sender, EventArgs e)
        {
            AboutVersion aboutVersion = null;

            aboutVersion = new AboutVersion();
            aboutVersion.ShowDialog();
        }
        /// <summary>
        /// Copies the same composite picBeam shows, at the beam's own pixel size rather than the
        /// on-screen size.
        /// </summary>
        private void itmCopyImageToClipboard_Click(object sender, EventArgs e)
        {
            Bitmap img = null;

            img = MakeBeam();
            if (img != null)
            {
                Clipboard.SetDataObject(img);
            }
        }
        /// <summary>
        /// Writes each profile value with its default ToString, one per line, so the full row can
        /// be pasted as a column of numbers.
        /// </summary>
        private void itmCopyProfileToClipboard_Click(object sender, EventArgs e)
        {
            int i;

            string str = null;
            str = "";
            for (i = 0; i < beamProfile.Length; ++i)
            {
                str +=  beamProfile[i].ToString() + cr;
            }
            Clipboard.SetDataObject(str);
        }
        /// <summary>
        /// Puts the form into running (false) or idle (true) mode. Inputs the worker reads are
        /// locked while it runs. Starting a run clears the old results and isHalfWidth and shows
        /// the progress bar with its first message; stopping hides the bar and resets it.
        /// </summary>
        private void EnableExecView(bool enabled)
        {
            // Sources
            this.grpSonicField.Enabled = enabled;
            this.grpTransducer.Enabled = enabled;
            this.grpMedium.Enabled = enabled;
            this.chkNumericalIntegraltion.Enabled = enabled;
            this.chkNumericalIntegForTransducer.Enabled = enabled;
            this.numZ.Enabled = enabled;
            // Simulation
            this.numBeamRange.Enabled = enabled;

            if (enabled)
            {
                this.prgProgress.Value = 0;
                this.lblProgress.Text = string.Empty;
            }
            else
            {
                this.isHalfWidth = false;

                this.txtPeakHeight.Text = string.Empty;
                this.txtBeamRadius.Text = string.Empty;
                this.txtPowerDensityRatio.Text = string.Empty;

                this.prgProgress.Value = 0;
                this.lblProgress.Text = "Making the transducer's sonic...";
            }
            this.prgProgress.Visible = enabled ? false : true;
            this.lblProgress.Visible = enabled ? false : true;

            // Close
            this.btnExit.Enabled = enabled;
        }
        /// <summary>
        /// Converts α, entered in units of 1e-15 s²/m, and f in MHz to a coefficient per
        /// micrometre: α·(f·1e6)²·1e-15 per metre equals α·f²·1e-9 per um. Example: α 21.1 and f
        /// 100 give 2.11e-4/um, so 3000 um keeps exp(−0.633) ≈ 0.53 of the amplitude.
        /// </summary>
        private double CalcAttenuationCoefficient(double alpha)
        {
            double f = (double)this.numF.Value;       // [MHz]
            double ret = alpha * f * f * 1e-9;      // [1/um]

            return ret;
        }
        /// <summary>
        /// Replaces the beam image with a new zero-filled one of fullPixelWidth by HeightReso
        /// pixels; GC.Collect forces a collection right after the swap, while the old image is
        /// unreferenced.
        /// </summary>
        private void AllocateBeam()
        {
            Size pixelSize;
            int heightReso;

            heightReso = (int)this.numHeightReso.Value;
            pixelSize = new Size(this.fullPixelWidth, heightReso);
            this.beam = new SimpleImage(pixelSize);

            GC.Collect();
        }
        /// <summary>
        /// Builds a flat circular source: every pixel whose distance from the grid centre is at
        /// most d2 pixels gets initialAmplitude, all others zero. d2 is returned so the caller
        /// knows the aperture radius.
        /// </summary>
        private SimpleImageC MakeTransducerSonic(out double d2)
        {
            // Sonic
            int w;
            int x;
            int y;
            Complex[] sonic;

            SimpleImageC tSonic = null;
            sonic = null;
            w = this.fullPixelWidth;
            Size sz = new Size(w, w);
            tSonic = new SimpleImageC(sz);
            sonic = tSonic.Data;
            // The centre lies between pixels for an even width (255.5 for 512), so the disk is
            // symmetric about both axes.
            double half = ((w - 1) / 2.0);
            // Aperture radius in pixels. Example: w 512, D 2400 and FullWidth 6000 give 256·0.4 =
            // 102.4 pixels.
            d2 = (w / 2) * (double)this.numD.Value / (double)this.numFullWidth.Value;

            for (y = 0; y < w; ++y)
            {
                for (x = 0; x < w; ++x)
                {
                    double dx = (x - half);
                    double dy = (y - half);
                    double d = System.Math.Sqrt(dx * dx + dy * dy);
                    if (d <= d2)
                    {
                        sonic[((y * w) + x)] = (Complex)initialAmplitude;
                    }
                    else
                    {
                        sonic[((y * w) + x)] = (Complex)(0.0);
                    }
                }
            }
            return tSonic;
        }
        /// <summary>
        /// Models a concave spherical transducer whose half-angle is the solid-angle value. It
        /// computes the surface depth of every pixel, groups pixels of equal depth into distinct
        /// layers, and propagates each layer's ring with the FFT method over its own depth, adding
        /// the results. Returns null with stopped set when the thread is asked to stop.
        /// </summary>
        private SimpleImageC MakeCurvatureTransducerSonic(AoThread thread, out bool stopped, out double d2)
        {
            double[] critAngle;
            double[] depths;
            double[] distinctDepths;
            int[] index;
            int x, y;
            int i, j;
            int width;
            int halfWidth;
            int yPixelIndex, xPixelIndex;
            int depthCount;
            int distinctCount;
            int current, next;
            int index0, index1;
            bool stillInsideY, stillInsideX;
            double centralValue;
            double invFullPixelWidth;
            double solidAngle = (double)this.numSolidAngle.Value;
            double lambda = (double)this.numLambda1.Value;
            double alpha = (double)this.numAlpha1.Value;
            double rad;
            double radius, squaredRadius;
            double depthOffset;
            double dx, dy, d;
            double dx2y2;
            double v;
            double currentValue, nextValue;
            double step;
            double depth;
            double candidate;
            RangeD tMinAndMax;
            Range hal;
            SimpleImageC sonic;
            SimpleImageC tImage;
            SimpleImageC pg;
            Complex[] complexSonicXY;
            Complex[] tmp;
            Complex[] actualSonic;
            IDisposable disposable;

            stopped = false;

            // Arguments
            width = this.fullPixelWidth;
            halfWidth = width / 2;
            // Micrometres per pixel: 6000/512 ≈ 11.72 um with the defaults.
            invFullPixelWidth = (double)this.numFullWidth.Value / width;
            centralValue = (width - 1) / 2.0;
            d2 = halfWidth * (double)this.numD.Value / (double)this.numFullWidth.Value;
            rad = System.Math.PI * solidAngle / 180.0;
            // Sphere radius R = (D/2)/sin(angle). Example: D 2400 and 22° give R ≈ 1200/0.3746 ≈
            // 3203.4 um.
            radius = (double)this.numD.Value / 2.0 / System.Math.Sin(rad);
            squaredRadius = radius * radius;
            critAngle = new double[width * width];
            // R·cos(angle) is the height of the rim plane below the sphere's centre; subtracting
            // it puts the rim at depth 0. With the example, 3203.4 − 2970.2 leaves about 233 um at
            // the centre.
            depthOffset = radius * System.Math.Cos(rad);
            // Only pixels with both indices in 0..halfWidth−1, the first quadrant, feed the depth
            // list. The surface is circularly symmetric, so every depth appears there, and depths
            // is sized halfWidth² to fit them.
            hal = new Range(0, halfWidth - 1);
            depths = new double[halfWidth * halfWidth];

            // Depths of the curved surface, and those of the first quadrant.
            depthCount = 0;
            for (y = 0; y < width; ++y)
            {
                yPixelIndex = y * width;
                stillInsideY = hal.Contains(y);
                for (x = 0; x < width; ++x)
                {
                    xPixelIndex = yPixelIndex + x;
                    stillInsideX = hal.Contains(x);

                    dx = (x - centralValue) * invFullPixelWidth;
                    dy = (y - centralValue) * invFullPixelWidth;

                    d = System.Math.Sqrt(dx * dx + dy * dy);
                    dx2y2 = squaredRadius - d * d;
                    // −1 marks pixels outside the sphere's radius; pixels beyond the rim also come
                    // out negative. Later steps treat any negative value as no source.
                    v = -1.0;
                    if (dx2y2 >= 0.0)
                    {
                        v = System.Math.Sqrt(dx2y2);
                        v = v - depthOffset;
                    }

                    // critAngle holds each pixel's surface depth in micrometres, negative where
                    // there is no surface.
                    critAngle[xPixelIndex] = v;
                    if (v >= 0.0 && stillInsideY && stillInsideX)
                    {
                        depths[depthCount] = v;
                        ++depthCount;
                    }
                }
            }

            // Check
            if (thread.WaitStop())
            {
                stopped = true;
                return null;
            }

            // Quick sorting.
            Algorithm.QuickSort(depths, 0, depthCount - 1);

            // Pack the distinct values.
            distinctCount = 0;
            // Compacts the sorted depths in place so each distinct value appears once at the
            // front. Trace: [1,1,2,3,3] becomes [1,2,3,…] with distinctCount 3; next scans past
            // equal values while current advances one slot per distinct value.
            current = 0;
            next = 1;
            for (; next < depthCount; ++current)
            {
                currentValue = depths[current];
                ++distinctCount;
                while (next < depthCount)
                {
                    nextValue = depths[next];
                    if (nextValue != currentValue)
                    {
                        depths[current + 1] = nextValue;
                        break;
                    }
                    ++next;
                }
            }

            // Copying the distinct prefix into an exact-length array makes depths.Length the layer
            // count used by the loop below.
            distinctDepths = new double[distinctCount];
            System.Array.Copy(depths, distinctDepths, distinctCount);
            depths = distinctDepths;
            // A uint message sets the progress bar's maximum to the number of layers; each
            // finished layer later posts its int count.
            thread.InvokeMain((uint)distinctCount);

            // Make the index.
            tMinAndMax = General.GetMinAndMaxValues(depths);
            // step is the spacing the layers would have if evenly spread, used to guess where a
            // depth sits in the sorted list. Example: a 233 um span over 1000 layers gives about
            // 0.233 um.
            step = tMinAndMax.Difference / (distinctCount - 1);
            index = new int[critAngle.Length];
            for (i = 0; i < critAngle.Length; ++i)
            {
                // dx and dy are in pixels here, to compare with d2 in pixels, whereas the first
                // loop scaled them to micrometres.
                dx = i % width - centralValue;
                dy = i / width - centralValue;

                depth = critAngle[i];
                // Pixels with no surface or outside the aperture get index −1 and so belong to no
                // layer.
                if (depth < 0.0)
                {
                    // Outside by critical angle.
                    index[i] = -1;
                    continue;
                }

                d = System.Math.Sqrt(dx * dx + dy * dy);
                if (d <= d2)
                {
                    // The guessed slot is corrected by a linear walk down or up until the exact
                    // stored value is found, because rounding the guess can land on a neighbouring
                    // layer.
                    index1 = General.Round((depth - tMinAndMax.Lower) / step);
                    candidate = depths[index1];
                    if (candidate == depth)
                    {
                        index[i] = index1;
                    }
                    else if (depth < candidate)
                    {
                        index0 = index1 - 1;
                        while (depth != depths[index0])
                        {
                            --index0;
                        }

                        index[i] = index0;
                    }
                    else
                    {
                        index1 = index1 + 1;
                        while (depth != depths[index1])
                        {
                            ++index1;
                        }

                        index[i] = index1;
                    }
                }
                else
                {
                    index[i] = -1;
                }
            }

            // Check
            if (thread.WaitStop())
            {
                stopped = true;
                return null;
            }

            // Make wave data.
            Size sz = new Size(width, width);
            // sonic accumulates the sum of all layers; tImage is reused as the single-layer source
            // for each pass.
            sonic = new SimpleImageC(sz);
            complexSonicXY = sonic.Data;
            tImage = new SimpleImageC(sonic.PixelSize);
            tmp = tImage.Data;
            // For layer i, tmp holds initialAmplitude on pixels at that depth, which forms a ring,
            // and zero elsewhere. Each ring is propagated over its own depth with λ1 and α1,
            // bringing all rings to the depth-0 plane before they are added.
            for (i = 0; i < depths.Length; ++i)
            {
                depth = depths[i];
                for (j = 0; j < index.Length; ++j)
                {
                    if (index[j] == i)
                    {
                        tmp[j] = (Complex)initialAmplitude;
                    }
                    else
                    {
                        tmp[j] = (Complex)(0.0);
                    }
                }

                pg = Propagate(lambda, depth, d2, tImage, alpha);
                actualSonic = pg.Data;

                // Sum of the propagated waves.
                for (j = 0; j < complexSonicXY.Length; ++j)
                {
                    complexSonicXY[j] = complexSonicXY[j] + actualSonic[j];
                }
                // Release the resources.
                disposable = (object)pg as IDisposable;
                // The propagated image is released as soon as it has been added into the sum.
                if (disposable != null)
                {
                    disposable.Dispose();
                }

                // Check
                if (thread.WaitStop())
                {
                    stopped = true;
                    return null;
                }

                // The central row of the partial sum goes to beamProfile, and the int progress
                // message makes the UI repaint, so the profile is seen building layer by layer.
                CopyToBeamProfile(sonic);
                thread.InvokeMain(i + 1);
                // A collection is forced after every layer, since each pass allocates several
                // full-size complex images.
                GC.Collect();
            }
            return sonic;
        }
        /// <summary>
        /// Computes the field of the same spherical surface by direct integration instead of FFT
        /// layers. For each output column on the central row it sums A·(depth/r²)·(1/(2πr) +
        /// 1/(iλ))·e^{i2πr/λ} over all surface pixels, the form of the first Rayleigh–Sommerfeld
        /// integral, times the pixel area. It then mirrors, rotates and masks the row into a 2D
        /// field.
        /// </summary>
        private SimpleImageC MakeCurvatureTransducerSonicByNumericalIntegration(AoThread thread, out bool stopped, out double d2)
        {
            Complex[] row;
            int tFullPixelWidth;
            int centralIndex;
            double centralValue;
            double invFullPixelWidth;
            double invF2;

            double[] depths;
            int x, y;
            int xIndex, yIndex;
            int yIndex0;
            int xPixelIndex;
            int i;
            int phase;
            double dx, dy;
            double dy2;
            double d;
            double dx2y2;
            double depth;
            double squaredDistance;
            double distance;
            double r;

            SimpleImageC tSonic;
            Complex[] sonic;
            Complex complexSonicXY;
            Complex complexSonicX;
            Complex sum;
            Complex tVal;
            Complex d2d3;

            double solidAngle = (double)this.numSolidAngle.Value;
            double lambda = (double)this.numLambda1.Value;
            double rad;
            double radius, squaredRadius;
            double depthOffset;
            double angularVelocity;
            double attenuation;

            row = null;
            sonic = null;
            tSonic = null;
            stopped = false;

            // Arguments
            tFullPixelWidth = this.fullPixelWidth;
            centralIndex = tFullPixelWidth / 2;
            // The progress maximum is the number of columns computed, 256 for a 512 grid; each
            // finished column posts its index.
            thread.InvokeMain((uint)centralIndex);
            // Micrometres per pixel; its square, invF2, is the area element of one pixel in the
            // sum.
            invFullPixelWidth = (double)this.numFullWidth.Value / tFullPixelWidth;
            invF2 = invFullPixelWidth * invFullPixelWidth;
            row = new Complex[tFullPixelWidth];

            Size sz = new Size(tFullPixelWidth, tFullPixelWidth);
            tSonic = new SimpleImageC(sz);
            sonic = tSonic.Data;

            centralValue = (tFullPixelWidth - 1) / 2.0;
            // (tFullPixelWidth / 2) is integer division, so d2 matches the value in the other
            // source builders.
            d2 = tFullPixelWidth / 2 * (double)this.numD.Value / (double)this.numFullWidth.Value;
            rad = System.Math.PI * solidAngle / 180.0;     //[rad]
            radius = (double)this.numD.Value / 2.0 / System.Math.Sin(rad);      // [um]
            squaredRadius = radius * radius;
            depths = new double[tFullPixelWidth * tFullPixelWidth];
            depthOffset = radius * System.Math.Cos(rad);

            // Depths of the curved surface.
            for (yIndex = 0; yIndex < tFullPixelWidth; ++yIndex)
            {
                yIndex0 = yIndex * tFullPixelWidth;

                for (xIndex = 0; xIndex < tFullPixelWidth; ++xIndex)
                {
                    xPixelIndex = yIndex0 + xIndex;

                    dx = (xIndex - centralValue) * invFullPixelWidth;
                    dy = (yIndex - centralValue) * invFullPixelWidth;

                    d = System.Math.Sqrt(dx * dx + dy * dy);
                    dx2y2 = squaredRadius - d * d;
                    depth = -1.0;
                    if (dx2y2 >= 0.0)
                    {
                        depth = System.Math.Sqrt(dx2y2);
                        depth = depth - depthOffset;
                    }

                    depths[xPixelIndex] = depth;
                }
            }

            // Check
            if (thread.WaitStop())
            {
                stopped = true;
                return null;
            }

            // Numerical integration of the diffraction along the central row.
            angularVelocity = (2.0 * System.Math.PI) / lambda;
            // The attenuation coefficient is computed once and applied only when the attenuation
            // box is checked.
            attenuation = CalcAttenuationCoefficient((double)this.numAlpha1.Value);
            // Only the left half of the central row is integrated; the right half comes from
            // symmetry below.
            for (x = 0; x < centralIndex; ++x)
            {
                sum = (Complex)(0.0);

                for (yIndex = 0; yIndex < tFullPixelWidth; ++yIndex)
                {
                    yIndex0 = yIndex * tFullPixelWidth;
                    dy = (yIndex - centralValue) * invFullPixelWidth;
                    dy2 = dy * dy;

                    for (xIndex = 0; xIndex < tFullPixelWidth; ++xIndex)
                    {
                        xPixelIndex = yIndex0 + xIndex;

                        // The output point is column x on the centre line, so dx is its offset
                        // from source column xIndex, and dy is the source row's offset from the
                        // centre line.
                        dx = (x - xIndex) * invFullPixelWidth;

                        depth = depths[xPixelIndex];
                        if (depth < 0)
                        {
                            continue;       // Outside by critical angle.
                        }
                        // Squared distance from the surface point, depth below the output plane,
                        // to the output point.
                        squaredDistance = dx * dx + dy2 + depth * depth;
                        distance = System.Math.Sqrt(squaredDistance);       // um

                        r = angularVelocity * distance;
                        complexSonicX = new Complex(System.Math.Cos(r), System.Math.Sin(r));
                        tVal = (Complex)1.0 / new Complex(0.0, lambda);
                        d2d3 = (Complex)(1.0 / (2.0 * System.Math.PI * distance)) + tVal;
                        // depth/r² is the obliquity factor divided by r, and the 1/(2πr) plus
                        // 1/(iλ) term is the near-field correction; all are multiplied by the
                        // phase e^{ikr}.
                        complexSonicXY = (Complex)(initialAmplitude * (depth / squaredDistance)) * d2d3 * complexSonicX;
                        if (this.chkAttenuation.Checked)
                        {
                            // Consideration of the attenuation.
                            complexSonicXY = complexSonicXY * (Complex)System.Math.Exp(-attenuation * distance);
                        }
                        // Each contribution is weighted by the pixel area so the sum approximates
                        // the surface integral.
                        sum = sum + (Complex)invF2 * complexSonicXY;
                    }
                }

                // row[x] holds the complex field at column x; the magnitudes of the whole row are
                // copied to beamProfile after each column so the UI can show progress.
                row[x] = sum;
                // Check
                if (thread.WaitStop())
                {
                    stopped = true;
                    return null;
                }

                for (i = 0; i < row.Length; ++i)
                {
                    this.beamProfile[i] = Complex.Abs(row[i]);
                }
                thread.InvokeMain(x);
            }

            // Mirror the profile to the other half.
            for (i = 0; i < centralIndex; ++i)
            {
                // The right half takes the left half's magnitudes from beamProfile, so those
                // entries lose their phase. Example for 512: i = 0 fills 511 and i = 255 fills
                // 256.
                row[tFullPixelWidth - 1 - i] = (Complex)this.beamProfile[i];
            }

            // Rotate the row around the central axis.
            for (y = 0; y < tFullPixelWidth; ++y)
            {
                // Each pixel takes the row value at the index matching its radial distance,
                // turning the 1D profile into a circularly symmetric image.
                yIndex0 = y * tFullPixelWidth;
                dy = y - centralValue;
                dy2 = dy * dy;

                for (x = 0; x < tFullPixelWidth; ++x)
                {
                    dx = x - centralValue;

                    d = System.Math.Sqrt(dx * dx + dy2);
                    // round(centre − d) counts inward from the centre. The pixels nearest the
                    // centre (d ≈ 0.71) get about index 255, and corners (d ≈ 361) give a negative
                    // index clamped to 0, the row's edge.
                    phase = General.Round(centralValue - d);
                    if (phase < 0)
                    {
                        phase = 0;
                    }
                    sonic[yIndex0 + x] = row[phase];
                }
            }

            // Create an aperture.
            for (y = 0; y < tFullPixelWidth; ++y)
            {
                // Pixels beyond d2 are zeroed to form the aperture of the transducer's diameter.
                yIndex0 = y * tFullPixelWidth;
                dy = y - centralValue;
                dy2 = dy * dy;

                for (x = 0; x < tFullPixelWidth; ++x)
                {
                    dx = x - centralValue;

                    d = System.Math.Sqrt(dx * dx + dy2);
                    if (d > d2)
                    {
                        sonic[yIndex0 + x] = (Complex)(0.0);
                    }
                }
            }

            // Check
            if (thread.WaitStop())
            {
                stopped = true;
                return null;
            }

            return tSonic;
        }
        /// <summary>
        /// Zeros every pixel farther from the centre than the critical-angle aperture radius and
        /// returns that radius in d2. It returns false, leaving the data untouched, when there is
        /// no critical angle or when the aperture would cover the grid. The workers stop a run with
        /// an error when it returns false for the source.
        /// </summary>
        private bool LimitByCriticalAngle(SimpleImageC sonicSource, out double d2)
        {
            int width;
            double lambda;
            double rad;
            double z1;
            double diameter;
            int y;
            double dy;
            int x;
            double dx, d;

            bool ret;
            Complex[] sonic = null;

            // Arguments
            Size sz = sonicSource.PixelSize;
            // The grid is square, so one width serves for rows and columns.
            width = sz.Width;
            sonic = sonicSource.Data;

            // Critical-angle.
            lambda = (double)this.numLambda1.Value / (double)this.numLambda2.Value;
            // A ratio outside [−1, 1] has no critical angle; d2 is set to half the grid, width / 2
            // in integer division.
            if (lambda > 1.0 || lambda < -1.0)
            {
                d2 = width / 2;
                ret = false;
            }
            else
            {
                // Same aperture as the field view, D plus Z1·tan(angle) on each side, converted to
                // pixels. Example: w 512 and 4827 um give 256·4827/6000 ≈ 205.9 pixels.
                rad = System.Math.Asin(lambda);
                z1 = (double)this.numZ1.Value;
                diameter = z1 * System.Math.Tan(rad);
                d2 = (width / 2) * ((double)this.numD.Value + diameter * 2.0) / (double)this.numFullWidth.Value;
                // With a larger Z1, such as 5000, the aperture is 6445 um, which gives about 275 ≥
                // 256 pixels, so nothing is clipped and false is returned.
                if (d2 >= width / 2)
                {
                    ret = false;
                }
                else
                {
                    double half = (width - 1) / 2.0;

                    for (y = 0; y < width; ++y)
                    {
                        dy = y - half;
                        for (x = 0; x < width; ++x)
                        {
                            dx = x - half;
                            d = System.Math.Sqrt(dx * dx + dy * dy);
                            if (d > d2)
                            {
                                Complex tmp = (Complex)(0.0);
                                sonic[((y * width) + x)] = tmp;
                            }
                        }
                    }
                    // Only this branch actually changes the data.
                    ret = true;
                }
            }

            return ret;
        }
        /// <summary>
        /// Writes the magnitude of the field along the grid's centre line into beamProfile. For an
        /// even width the centre falls between rows width/2 − 1 and width/2, so the two rows are
        /// averaged as complex values before taking the magnitude. Example for 512: rows 255 and
        /// 256.
        /// </summary>
        private void CopyToBeamProfile(SimpleImageC sonicSource)
        {
            int width;
            Complex[] sonic = null;

            // Arguments
            Size sz = sonicSource.PixelSize;
            width = sz.Width;
            sonic = sonicSource.Data;

            int yIndex = width / 2;
            // The lock on beamProfile keeps MakeBeam from drawing a half-updated profile.
            Monitor.Enter(beamProfile);
            for (int xIndex = 0; xIndex < width; ++xIndex)
            {
                Complex c1 = sonic[yIndex * width + xIndex];
                Complex c2 = sonic[(yIndex - 1) * width + xIndex];
                Complex td = new Complex((c1.Real + c2.Real) / 2.0, (c1.Imaginary + c2.Imaginary) / 2.0);
                Complex t = td;
                ref double tmp = ref beamProfile[xIndex];
                tmp = System.Math.Sqrt(t.Real * t.Real + t.Imaginary * t.Imaginary);
            }
            Monitor.Exit(beamProfile);
        }
        /// <summary>
        /// Copies the current profile into row y of the beam image; beamProfile and the beam width
        /// both come from fullPixelWidth, so the lengths agree.
        /// </summary>
        private void ProfileToBeam(int y)
        {
            int x;
            double[] data = null;

            data = this.beam.Data;
            int width, baseAddr;
            Size sz = this.beam.PixelSize;
            width = sz.Width;
            baseAddr = y * width;
            // The lock on beam.Data is the same one MakeBeam holds while tone-mapping the image.
            Monitor.Enter(data);
            for (x = 0; x < width; ++x)
            {
                data[baseAddr + x] = beamProfile[x];
            }
            Monitor.Exit(data);
        }
        /// <summary>
        /// Zeroes the whole beam image at the start of each run, so rows not yet reached by Trace Z
        /// show black.
        /// </summary>
        private void ClearBeam()
        {
            int i;
            double[] data = null;

            data = this.beam.Data;
            for (i = 0; i < data.Length; ++i)
            {
                data[i] = 0.0;
            }
        }
        /// <summary>
        /// Builds the picture for picBeam: black background, the beam image tone-mapped between the
        /// lower and upper thresholds, the central profile as a lime line, and the power threshold
        /// as a dotted red line. Each part depends on its check box; the threshold line also needs
        /// the profile and isHalfWidth.
        /// </summary>
        private Bitmap MakeBeam()
        {
            int x;
            int width, height;
            int y0, y1;
            double[] data = null;
            Bitmap beamImage = null;
            Bitmap toned = null;
            Graphics g = null;
            Pen profilePen = null;
            Pen thresholdPen = null;
            DblToIntMap heightMap = null;
            RangeD toneRange;

            Size sz = this.beam.PixelSize;
            width = sz.Width;
            height = sz.Height;
            // The same threshold range sets both the image's tone scale and the profile's vertical
            // scale, so a profile value and an image pixel of equal amplitude line up.
            toneRange = new RangeD((double)this.numLowerThreshold.Value, (double)this.numUpperThreshold.Value);

            beamImage = new Bitmap(width, height);
            g = Graphics.FromImage(beamImage);
            g.Clear(Color.Black);

            // Sonic beam
            if (this.chkShowSonicBeam.Checked)
            {
                // The lock is held only while MakeBitmap reads the data, not while drawing.
                data = this.beam.Data;
                Monitor.Enter(data);
                toned = this.beam.MakeBitmap(toneRange);
                Monitor.Exit(data);
                g.DrawImage(toned, new Rectangle(0, 0, width, height));
                toned.Dispose();
            }

            // Beam profile
            if (this.chkShowBeamProfile.Checked)
            {
                // The tone range is mapped onto rows 0..height−1, and height−1−row flips it so
                // larger amplitudes are drawn higher.
                heightMap = new DblToIntMap(toneRange, new Range(0, height - 1));
                profilePen = new Pen(Color.Lime);
                Monitor.Enter(beamProfile);
                // The profile is drawn one column per pixel as line segments between neighbouring
                // samples, under the beamProfile lock.
                y0 = height - 1 - heightMap.XToFWithLimit(beamProfile[0]);
                for (x = 1; x < beamProfile.Length; ++x)
                {
                    y1 = height - 1 - heightMap.XToFWithLimit(beamProfile[x]);
                    g.DrawLine(profilePen, x - 1, y0, x, y1);
                    y0 = y1;
                }
                Monitor.Exit(beamProfile);

                // Beam range
                if (isHalfWidth)
                {
                    thresholdPen = new Pen(Color.Red);
                    thresholdPen.DashStyle = DashStyle.Dot;
                    // The threshold from the last CalcPower call, drawn with the profile's scale
                    // so it meets the profile at the beam edges.
                    y0 = height - 1 - heightMap.XToFWithLimit(powerThreshold);
                    g.DrawLine(thresholdPen, 0, y0, width - 1, y0);
                }
            }
            g.Dispose();

            return beamImage;
        }
        /// <summary>
        /// Propagates a complex field by distance z using the angular-spectrum method. It takes the
        /// FFT of the source and multiplies by the transfer function exp(i2πz·√(1/λ² − fx² − fy²)),
        /// which is zero for evanescent components. An attenuation window may be applied in the
        /// spatial domain, and the result is inverse-transformed. For z 0 the source object itself
        /// is returned.
        /// </summary>
        private SimpleImageC Propagate(double lambda, double z, double d2, SimpleImageC sonicSource, double alpha)
        {
            int width;
            FourierTransform fft = null;
            int x;
            int y;
            int yIndex0;
            int xyIndex;
            double centralValue;
            double pitch;
            double fullWidth;
            double freqStep;
            double squaredZ;
            double attenuation;
            double fx, fy;
            double d;
            double phase;
            double shift;
            double ax, ay;
            double distance;
            Complex h;

            SimpleImageC spectrum = null;
            Complex[] spectrumData = null;
            SimpleImageC transfer = null;
            Complex[] transferData = null;
            SimpleImageC impulse = null;
            Complex[] impulseData = null;
            SimpleImageC ret;

            // Arguments
            Size sz = sonicSource.PixelSize;
            width = sz.Width;

            if ((z == 0.0))
            {
                ret = sonicSource;
                return ret;
            }

            // Create a device for Fourier transform.
            fft = new FourierTransform();

            // Fourier Transform (Input)
            spectrum = fft.Fft2D(sonicSource);
            // spectrumData is overwritten in place with the product further down.
            spectrumData = spectrum.Data;

            // The attenuation coefficient is computed once and used only if the attenuation box is
            // checked.
            attenuation = CalcAttenuationCoefficient(alpha);
            centralValue = (width - 1) / 2.0;
            fullWidth = (double)numFullWidth.Value;
            // pitch is micrometres per pixel; freqStep = 1/FullWidth is the spatial-frequency
            // step, 1/6000 per um with the defaults.
            pitch = fullWidth / width;
            freqStep = 1.0 / fullWidth;
            squaredZ = z * z;

            // Transfer function
            transfer = new SimpleImageC(sonicSource.PixelSize);
            // transferData is filled in the FFT's layout, with the zero frequency at index 0.
            transferData = transfer.Data;

            for (y = 0; y < width; ++y)
            {
                yIndex0 = y * width;
                // Indices at or past the middle stand for negative frequencies; only magnitudes
                // are needed since fx and fy are squared. Example for 512: index 300 gives (256 −
                // 44)·step = 212·step = (512 − 300)·step.
                fy = freqStep * y;
                // Supplementarity
                if (y >= width / 2)
                {
                    fy = freqStep * (width / 2 - (y - width / 2));
                }

                for (x = 0; x < width; ++x)
                {
                    xyIndex = yIndex0 + x;
                    fx = freqStep * x;
                    // Supplementarity
                    if (x >= width / 2)
                    {
                        fx = freqStep * (width / 2 - (x - width / 2));
                    }

                    h = (Complex)0;
                    // Components with d ≤ 0 are evanescent and get H = 0. With the defaults, 1/λ²
                    // = 1/225 exceeds the largest fx² + fy², about 2·(256/6000)², so every
                    // component propagates.
                    d = 1.0 / (lambda * lambda) - fx * fx - fy * fy;
                    if (d > 0.0)
                    {
                        d = System.Math.Sqrt(d);
                        // Phase 2πz·√d is the propagation phase of a plane wave with that
                        // frequency pair over distance z.
                        phase = 2.0 * System.Math.PI * z * d;
                        h = new Complex(System.Math.Cos(phase), System.Math.Sin(phase));
                    }

                    transferData[xyIndex] = h;
                }
            }

            if (chkAttenuation.Checked)
            {
                // Inverse Fourier Transform
                impulse = fft.IFft2D(transfer);
                // With attenuation on, the transfer function goes back to an impulse response,
                // each sample is damped by exp(−α·distance) for its own path length, and the
                // result is transformed forward again.
                impulseData = impulse.Data;
                for (y = 0; y < width; ++y)
                {
                    // shift is 0.5 for an even width, and coordinates past the centre are folded
                    // back, so ay approximates the wrap-around distance of FFT index y from the
                    // origin. Example for 512: y = 0 gives 0.5 and y = 511 gives −0.5, the same
                    // after squaring.
                    shift = width / 2 - centralValue;
                    ay = y + shift;
                    if (ay >= centralValue) { ay = centralValue - (ay - centralValue); }
                    ay = ay * pitch;

                    yIndex0 = y * width;

                    for (x = 0; x < width; ++x)
                    {
                        xyIndex = yIndex0 + x;
                        ax = x + shift;
                        if (ax >= centralValue) { ax = centralValue - (ax - centralValue); }
                        ax = ax * pitch;

                        // Path length from the source point to the output point at lateral offset
                        // (ax, ay) and depth z.
                        distance = System.Math.Sqrt(ax * ax + ay * ay + squaredZ);
                        impulseData[xyIndex] = (Complex)System.Math.Exp(-attenuation * distance) * impulseData[xyIndex];
                    }
                }
                transfer = fft.Fft2D(impulse);
                transferData = transfer.Data;
            }

            // Inverse Fourier Transform (Input * Output)
            for (y = 0; y < width; ++y)
            {
                yIndex0 = y * width;
                for (x = 0; x < width; ++x)
                {
                    xyIndex = yIndex0 + x;
                    // Multiplying spectra is convolution with the impulse response in space; the
                    // inverse FFT below returns the field at depth z.
                    spectrumData[xyIndex] = spectrumData[xyIndex] * transferData[xyIndex];
                }
            }
            ret = fft.IFft2D(spectrum);
            return ret;
        }
        /// <summary>
        /// Propagates a field by distance z by integrating directly over the source pixels inside
        /// the aperture square. The same Rayleigh–Sommerfeld kernel as the curved-source routine
        /// uses z in place of the surface depth. Only the left half of the centre line is computed;
        /// it is mirrored and rotated into a circularly symmetric image. For z 0 the source object
        /// is returned.
        /// </summary>
        private SimpleImageC PropagateByNumericalIntegration(double lambda, double z, double d2, SimpleImageC sonicSource, double alpha)
        {
            int tFullPixelWidth;
            Complex[] outputEf = null;

            int x, y;
            int x2;
            int yIndex;
            int lower, upper;
            int phase;
            double dx, dy;
            double dy2;
            double dc;
            double squaredDistance;
            double distance;
            double r;
            double squaredZ;
            double angularVelocity;
            double attenuation;
            Complex complexSonicXY;
            Complex complexSonicX;
            Complex complexSonicY;
            Complex sum;
            Complex tVal;
            Complex d2d3;
            SimpleImageC ret;
            SimpleImageC im6 = null;
            Complex[] dataOut = null;
            Complex[] sonicSource1;

            Size sz = sonicSource.PixelSize;
            tFullPixelWidth = sz.Width;
            if ((z == 0.0))
            {
                ret = sonicSource;
                return ret;
            }

            // E(x,y)
            double centerPixelPosition = (tFullPixelWidth - 1) / 2.0;
            // Micrometres per pixel; invF2 is one pixel's area, which turns the sum into an
            // integral.
            double fullWidth = (double)this.numFullWidth.Value;
            double invFullPixelWidth = fullWidth / tFullPixelWidth;
            double invF2 = invFullPixelWidth * invFullPixelWidth;

            // outputEf has one entry per column, the same length as the grid width.
            outputEf = new Complex[this.beamProfile.Length];
            // Source pixels are scanned only in the square bounding the aperture circle. Example:
            // centre 255.5 and d2 ≈ 205.9 give lower 49 and upper 462, so 414 rows and columns.
            // That is about 256·414² ≈ 44 million kernel evaluations per call.
            lower = (int)(centerPixelPosition - d2);
            if (lower < 0)
            {
                lower = 0;
            }
            upper = (int)(centerPixelPosition + d2) + 1;
            if (upper >= this.beamProfile.Length)
            {
                upper = this.beamProfile.Length - 1;
            }
            squaredZ = z * z;
            // Wavenumber k = 2π/λ, in radians per micrometre.
            angularVelocity = 2.0 * System.Math.PI / lambda;
            sonicSource1 = sonicSource.Data;
            // [1 / um]
            attenuation = CalcAttenuationCoefficient(alpha);
            for (x = 0; x < (outputEf.Length + 1) / 2; ++x)
            {
                sum = (Complex)(0.0);

                for (y = lower; y <= upper; ++y)
                {
                    // The output point lies on the grid's centre line, so dy is the source row's
                    // offset from it.
                    dy = (centerPixelPosition - y) * invFullPixelWidth;
                    dy2 = dy * dy;
                    yIndex = y * tFullPixelWidth;

                    for (x2 = lower; x2 <= upper; ++x2)
                    {
                        complexSonicY = sonicSource1[yIndex + x2];
                        // Exact zeros, such as pixels removed by the critical-angle mask, are
                        // skipped and cost nothing.
                        if (complexSonicY == (Complex)(0.0))
                        {
                            continue;
                        }

                        dx = (x - x2) * invFullPixelWidth;

                        squaredDistance = dx * dx + dy2 + squaredZ;
                        distance = System.Math.Sqrt(squaredDistance);       // um
                        r = angularVelocity * distance;
                        complexSonicX = new Complex(System.Math.Cos(r), System.Math.Sin(r));
                        tVal = (Complex)1.0 / new Complex(0.0, lambda);
                        d2d3 = (Complex)(1.0 / (2.0 * System.Math.PI * distance)) + tVal;
                        // z/r² is the obliquity factor divided by r; the source's own complex
                        // value carries the phase and amplitude in from the previous stage.
                        complexSonicXY = complexSonicY * (Complex)(z / squaredDistance) * d2d3 * complexSonicX;
                        if (this.chkAttenuation.Checked)
                        {
                            complexSonicXY = complexSonicXY * (Complex)System.Math.Exp(-attenuation * distance);
                        }
                        sum = sum + complexSonicXY;
                    }
                }
                // The sum is scaled by the pixel area once per column rather than for every term.
                outputEf[x] = sum * (Complex)invF2;
            }

            // Mirror the profile to the other half.
            for (x = 0; x < (outputEf.Length + 1) / 2; ++x)
            {
                // Unlike the curved-source routine, this mirror copies complex values, so phase is
                // kept on both halves. Example for 512: column 0 goes to 511 and 255 to 256.
                outputEf[tFullPixelWidth - 1 - x] = outputEf[x];
            }

            // Rotate the row around the central axis.
            im6 = new SimpleImageC(sonicSource.PixelSize);
            // A new image receives the rotated result; the source image is left unchanged.
            dataOut = im6.Data;
            for (y = 0; y < tFullPixelWidth; ++y)
            {
                yIndex = y * tFullPixelWidth;
                dc = y - centerPixelPosition;
                dy2 = dc * dc;

                for (x = 0; x < tFullPixelWidth; ++x)
                {
                    dx = x - centerPixelPosition;
                    r = System.Math.Sqrt(dx * dx + dy2);
                    // Same radial lookup as in the curved-source routine: round(centre − r)
                    // indexes the left half of the row, clamped to 0 at the corners.
                    phase = General.Round(centerPixelPosition - r);
                    if (phase < 0)
                    {
                        phase = 0;
                    }
                    dataOut[yIndex + x] = outputEf[phase];
                }
            }
            return im6;
        }
        /// <summary>
        /// Scales the whole field by the amplitude transmission across the medium boundary,
        /// computed from the R1 and R2 values.
        /// </summary>
        private void TransmitBorder(SimpleImageC sonicSource)
        {
            int i;
            Complex[] sonic = null;

            sonic = sonicSource.Data;

            double d, z1, z2;
            z1 = (double)this.numR1.Value;
            z2 = (double)this.numR2.Value;

            // 2√(R1·R2)/(R1 + R2) is the square root of the intensity transmission 4R1R2/(R1 +
            // R2)². Example: defaults 1.5 and 4.9 give 2·2.711/6.4 ≈ 0.847.
            d = 2.0 * System.Math.Sqrt(z1 * z2) / (z1 + z2);
            for (i = 0; i < sonic.Length; ++i)
            {
                Complex c0 = (Complex)d;
                Complex w0 = sonic[i] * c0;
                ref Complex tnk = ref sonic[i];
                tnk = w0;
            }
        }
        /// <summary>
        /// Propagates the source to depth z with the FFT method. Up to Z1 there is one step in
        /// medium 1. Past Z1 it steps to Z1, applies boundary transmission when attenuation is on,
        /// re-clips by the critical angle, and steps the remainder with λ2 and α2. It posts the
        /// beam statistics, copies the centre line to beamProfile, and returns true only if
        /// stopped.
        /// </summary>
        private bool ExecZ(AoThread thread, double z, SimpleImageC sonicSource, double d2)
        {
            bool ret;
            double z1v;
            bool propagated;
            BeamInfo info = null;

            z1v = z;
            // z exactly equal to Z1 still counts as medium 1 only. Example: z 3200 with Z1 3000
            // gives steps of 3000 then 200.
            if (z > (double)this.numZ1.Value)
            {
                propagated = true;
            }
            else
            {
                propagated = false;
            }
            if (propagated)
            {
                z1v = (double)this.numZ1.Value;
            }
          
            // The result is stored in the field propagatedSonic so the beam-range handler can
            // recompute statistics from it after the run.
            this.propagatedSonic = Propagate((double)this.numLambda1.Value, z1v, d2, sonicSource, (double)this.numAlpha1.Value);
            // check
            if (thread.WaitStop())
            {
                ret = true;
                return ret;
            }

            if (propagated)
            {
                if (chkAttenuation.Checked)
                {
                    TransmitBorder(propagatedSonic);
                }

                // The d2 passed in is replaced by the critical-angle radius for the field now at
                // the boundary.
                d2 = 0;
                LimitByCriticalAngle(propagatedSonic, out d2);
                // By critical angle
                this.propagatedSonic = Propagate((double)this.numLambda2.Value, z - z1v, d2, propagatedSonic, (double)this.numAlpha2.Value);

                if (thread.WaitStop())
                {
                    ret = true;
                    return ret;
                }
            }

            // The BeamInfo message is shown in the text boxes by the callback; CalcPower also
            // updates powerThreshold as a side effect.
            info = CalcPower(propagatedSonic, (double)this.numBeamRange.Value);
            thread.InvokeMain(info);
            // The profile is copied after the statistics are posted; Trace Z then moves it into
            // the beam image.
            CopyToBeamProfile(propagatedSonic);
            ret = false;
            return ret;
        }
        /// <summary>
        /// Same two-medium sequence as ExecZ, with each propagation step done by direct numerical
        /// integration instead of the FFT.
        /// </summary>
        private bool ExecZByNumericalIntegration(AoThread thread, double z, SimpleImageC sonicSource, double d2)
        {
            bool ret;
            double z1v;
            bool propagated;
            BeamInfo info = null;

            z1v = z;
            if (z > (double)this.numZ1.Value)
            {
                propagated = true;
            }
            else
            {
                propagated = false;
            }
            if (propagated)
            {
                z1v = (double)this.numZ1.Value;
            }

            // With integration, d2 sets the source square scanned, so the critical-angle radius
            // from the caller limits the work as well as the aperture.
            this.propagatedSonic = PropagateByNumericalIntegration((double)this.numLambda1.Value, z1v, d2, sonicSource, (double)this.numAlpha1.Value);
            // check
            if (thread.WaitStop())
            {
                ret = true;
                return ret;
            }

            if (propagated)
            {
                if (chkAttenuation.Checked)
                {
                    TransmitBorder(propagatedSonic);
                }

                d2 = 0;
                LimitByCriticalAngle(propagatedSonic, out d2);
                // By critical angle
                this.propagatedSonic = PropagateByNumericalIntegration((double)this.numLambda2.Value, z - z1v, d2, propagatedSonic, (double)this.numAlpha2.Value);

                if (thread.WaitStop())
                {
                    ret = true;
                    return ret;
                }
            }

            info = CalcPower(propagatedSonic, (double)this.numBeamRange.Value);
            thread.InvokeMain(info);
            CopyToBeamProfile(propagatedSonic);
            ret = false;
            return ret;
        }
        /// <summary>
        /// Estimates the plateau amplitude along the centre row. It takes the mean and standard
        /// deviation of ten samples around the centre column, then averages every centre-row
        /// magnitude within one deviation of that mean. Example for 512: columns 251 to 260 give
        /// the reference window.
        /// </summary>
        private double CalcPeakAverage(SimpleImageC sonicSource)
        {
            int i;
            int x;
            int width;
            int centerYIndex;
            int limit;
            int count;
            double ret;
            double sum;
            double d0;
            double average;
            double variance;
            double stdDeviation;
            double[] h = null;
            Complex[] sonic = null;
            Complex c;
            RangeD range;

            // Arguments
            Size sz = sonicSource.PixelSize;
            width = sz.Width;
            centerYIndex = width / 2;
            sonic = sonicSource.Data;

            // Ten fixed samples, from centre − 5 to centre + 4; the grid must be at least ten
            // pixels wide.
            h = new double[10];
            limit = centerYIndex - 5;
            for (x = limit, i = 0; x < limit + 10; ++x, ++i)
            {
                c = sonic[(centerYIndex * width) + x];
                h[i] = System.Math.Sqrt(c.Real * c.Real + c.Imaginary * c.Imaginary);
            }

            // Range
            average = 0.0;
            variance = 0.0;
            // General.StdDeviation returns the deviation and hands back the mean through the out
            // parameter; together they set the accepted band.
            stdDeviation = General.StdDeviation(h, out average, out variance);
            range = new RangeD(average - stdDeviation, average + stdDeviation);

            // Average h for the range
            sum = 0.0;
            count = 0;
            // Averaging every in-band sample across the whole row smooths the ripple in the
            // plateau.
            for (x = 0; x < width; ++x)
            {
                c = sonic[(centerYIndex * width) + x];
                d0 = System.Math.Sqrt(c.Real * c.Real + c.Imaginary * c.Imaginary);
                if (range.Contains(d0))
                {
                    sum = sum + d0;
                    count = count + 1;
                }
            }

            ret = sum / count;
            return ret;
        }
        /// <summary>
        /// Computes beam statistics from the field: the reference amplitude, the beam radius at the
        /// given dB level, and the mean power inside the beam. It also stores the amplitude
        /// threshold in powerThreshold for drawing.
        /// </summary>
        private BeamInfo CalcPower(SimpleImageC sonicSource, double beamRange)
        {
            int width;
            int i;
            int count;
            double heightAverage;
            double pitch;
            double centralValue;
            double radius;
            double maxRadius;
            double power;
            double amplitude;
            double sumPower;
            double beamRangeRate;
            double diameter;
            double powerDensityRatio;
            Complex[] sonic = null;
            Complex s;

            BeamInfo ret;
            // Arguments
            Size sz = sonicSource.PixelSize;
            width = sz.Width;
            sonic = sonicSource.Data;

            // dB to amplitude ratio: −6 dB gives 10^(−0.3) ≈ 0.501 and 0 dB gives 1; the spinner
            // allows −30 to 0.
            beamRangeRate = System.Math.Pow(10.0, beamRange / 20.0);
            // Average height on the transmitter.
            heightAverage = CalcPeakAverage(sonicSource);
            // The threshold is relative to the plateau average, not to the absolute maximum of the
            // field.
            powerThreshold = heightAverage * beamRangeRate;
            
            // The beam's range.
            centralValue = (width - 1) / 2.0;
            pitch = (double)this.numFullWidth.Value / width;

            count = 0;
            sumPower = 0.0;
            maxRadius = 0.0;
            // Every pixel of the 2D field at or above the threshold counts toward the beam's power
            // and extent.
            for (i = 0; i < sonic.Length; ++i)
            {
                s = sonic[i];
                // Height power
                power = s.Real * s.Real + s.Imaginary * s.Imaginary;
                amplitude = System.Math.Sqrt(power);
                if (amplitude >= powerThreshold)
                {
                    // Count of the beam.
                    ++count;
                    // Sum of the beam powers.
                    sumPower = sumPower + power;
                    // The beam's radius.
                    radius = i % width;
                    // The radius is the column offset to the right of centre, so only horizontal
                    // extent is measured. Example: column 306 with centre 255.5 gives 50.5 pixels.
                    radius = radius - centralValue;
                    if (radius > maxRadius)
                    {
                        maxRadius = radius;
                    }
                }
            }

            // Pixels to micrometres: 50.5·11.72 ≈ 592 um radius, 1184 um diameter.
            diameter = maxRadius * pitch * 2.0;      // To diameter
            // Mean power of the pixels inside the beam.
            powerDensityRatio = sumPower / count;
            // 10000 equals initialAmplitude squared, so a beam as strong as the source gives a
            // ratio of 1; a mean power of 2500 gives 0.25.
            powerDensityRatio = powerDensityRatio / 10000.0;

            // Radius is passed as diameter/2, so the displayed value equals maxRadius·pitch.
            ret = new BeamInfo(heightAverage, diameter / 2.0, powerDensityRatio);
            return ret;
        }
        /// <summary>
        /// Fills the three read-only result boxes with up to five significant digits.
        /// </summary>
        private void DisplayBeamInfo(BeamInfo info)
        {
            double powerDensityRatio;
            double beamRadiusToDisplay;

            string tmp4 = info.PeakHeight.ToString(num5Format);
            this.txtPeakHeight.Text = tmp4;
            beamRadiusToDisplay = info.BeamRadius;
            string str7d = beamRadiusToDisplay.ToString(num5Format);
            this.txtBeamRadius.Text = str7d;
            powerDensityRatio = info.PowerDensityRatio;
            string w8x = powerDensityRatio.ToString(num5Format);
            this.txtPowerDensityRatio.Text = w8x;
        }
        /// <summary>
        /// Body of the Exec Z worker. Each Start runs once: clear the beam image, build the source,
        /// clip it by the critical angle, propagate to numZ, then post completion. Every pass ends
        /// in Complete through finally, including the continue paths taken on a stop.
        /// </summary>
        private void ExecZHandler()
        {
            SimpleImageC selSonic = null;

            // The loop lasts as long as WaitStart returns true.
            while (this.execZThread.WaitStart())
            {
                AoException aoEx = null;
                try
                {
                    // Exec.Z
                    bool stopped = false;

                    // Clears stale rows in the beam image from an earlier Trace Z.
                    ClearBeam();
                    if (this.execZThread.WaitStop())
                    {
                        continue;
                    }

                    double d2 = 0;
                    selSonic = null;
                    // Making the sonic for the transducer.
                    if (this.chkSolidAngle.Checked)
                    {
                        // Either integration box selects the integrated curved source; only with
                        // both unchecked is the FFT layering used.
                        if (this.chkNumericalIntegraltion.Checked)
                        {
                            selSonic = MakeCurvatureTransducerSonicByNumericalIntegration(execZThread, out stopped, out d2);
                        }
                        else if (this.chkNumericalIntegForTransducer.Checked)
                        {
                            selSonic = MakeCurvatureTransducerSonicByNumericalIntegration(execZThread, out stopped, out d2);
                        }
                        else
                        {
                            selSonic = MakeCurvatureTransducerSonic(execZThread, out stopped, out d2);
                        }
                        if (stopped)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        // Without the solid-angle option the source is the flat disk, which needs
                        // no stop check or progress.
                        selSonic = MakeTransducerSonic(out d2);
                    }

                    // Check
                    if (execZThread.WaitStop())
                    {
                        continue;
                    }

                    // The string message updates the progress label and sets isHalfWidth, enabling
                    // the threshold line and beam-range recompute.
                    execZThread.InvokeMain("Propagating through the medium...");

                    // The d2 from the source builder is replaced by the critical-angle radius. No
                    // critical angle, or an aperture wider than the grid, aborts the run with an
                    // AoException.
                    if (!LimitByCriticalAngle(selSonic, out d2))
                    {
                        throw new AoException("0:Critical angle is out of range.");
                    }
                    if (this.chkNumericalIntegraltion.Checked)
                    {
                        stopped = ExecZByNumericalIntegration(execZThread, (double)this.numZ.Value, selSonic, d2);
                    }
                    else
                    {
                        stopped = ExecZ(execZThread, (double)this.numZ.Value, selSonic, d2);
                    }

                    if (stopped)
                    {
                        continue;
                    }

                    // The completion message is posted and waited on; its bool type makes the
                    // callback press the button to stop and restore the form.
                    execZThread.InvokeMainAndWaitInfinite(true);
                }
                catch (AoException err)
                {
                    aoEx = err;
                    execZThread.InvokeMainAndWaitInfinite(aoEx);
                }
                finally
                {
                    // Signals that this pass is over, whether it finished, stopped or failed.
                    execZThread.Complete();
                }
            }
        }
        /// <summary>
        /// Runs on the UI thread for each message from Exec Z and dispatches on its runtime type.
        /// uint sets the progress maximum, string sets the label and isHalfWidth, int sets progress
        /// and repaints, BeamInfo fills the result boxes, and bool ends the run. Other types are
        /// ignored.
        /// </summary>
        private void ExecZCallbackHandler()
        {
            object msg = null;
            BeamInfo info = null;

            msg = this.execZThread.GetMsg();
            if (msg != null)
            {
                // uint and int are separate types, so the maximum (uint) and the running count
                // (int) take different branches.
                if (msg is uint)
                {
                    this.prgProgress.Maximum = (int)(uint)msg;
                    return;
                }
                if (msg is string)
                {
                    this.lblProgress.Text = (string)msg;

                    this.isHalfWidth = true;
                    return;
                }
                // Repainting on every progress step shows the profile as it builds.
                if (msg is int)
                {
                    this.prgProgress.Value = (int)msg;
                    this.picBeam.Invalidate();
                    this.picSonicField.Invalidate();
                    return;
                }
                if (msg is BeamInfo)
                {
                    info = (BeamInfo)msg;
                    DisplayBeamInfo(info);
                    return;
                }
                if (msg is bool)
                {
                    // Exec./Stop Exec.
                    this.btnExecZ_Click(this, EventArgs.Empty);

                    // PictureBox view UpDate
                    this.picBeam.Invalidate();
                }
            }
            else
            {
                // A null message with IsError set also resets the form through the button handler,
                // so a failed run does not leave the inputs locked.
                if (this.execZThread.IsError)
                {
                    this.btnExecZ_Click(this, EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Body of the Trace Z worker. It builds and clips the source once, then runs ExecZ or
        /// ExecZByNumericalIntegration for each row of the beam image at evenly spaced depths,
        /// writing each profile into its row. The result is a depth-versus-width picture of the
        /// beam.
        /// </summary>
        private void TraceZHandler()
        {
            SimpleImageC selSonic = null;
            double d2;

            while (this.traceZThread.WaitStart())
            {
                AoException aoEx = null;

                try
                {
                    // Rows not reached before a stop remain black.
                    ClearBeam();

                    bool stopped = false;
                    d2 = 0.0;
                    selSonic = null;
                    if (this.chkSolidAngle.Checked)
                    {
                        if (this.chkNumericalIntegraltion.Checked)
                        {
                            selSonic = MakeCurvatureTransducerSonicByNumericalIntegration(traceZThread, out stopped, out d2);
                        }
                        else if (this.chkNumericalIntegForTransducer.Checked)
                        {
                            selSonic = MakeCurvatureTransducerSonicByNumericalIntegration(traceZThread, out stopped, out d2);
                        }
                        else
                        {
                            selSonic = MakeCurvatureTransducerSonic(traceZThread, out stopped, out d2);
                        }
                        if (stopped)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        selSonic = MakeTransducerSonic(out d2);
                    }

                    traceZThread.InvokeMain("Propagating through the medium...");

                    if (!LimitByCriticalAngle(selSonic, out d2))
                    {
                        throw new AoException("0:Critical angle is out of range.");
                    }
                    Size sz = beam.PixelSize;
                    // One depth per image row, so HeightReso sets the depth resolution.
                    int height = sz.Height;
                    // Depth runs from 0 at row 0 to Z1 + Z2 at the last row. Example: height 500
                    // and 3300 um give a step of about 6.613 um.
                    double depthRange = (double)(this.numZ1.Value + this.numZ2.Value);
                    double zStep = depthRange / (height - 1);
                    // A long message resets the progress bar to the row count.
                    traceZThread.InvokeMain((long)height);
                    // Each depth restarts from the same source, so rows are independent
                    // computations.
                    for (int y = 0; y < height; ++y)
                    {
                        double z = y * zStep;
                        // The double message moves numZ and, through the next int message, the
                        // yellow focus line, to show the depth being computed.
                        traceZThread.InvokeMain(z);
                        if (this.chkNumericalIntegraltion.Checked)
                        {
                            stopped = ExecZByNumericalIntegration(traceZThread, z, selSonic, d2);
                        }
                        else
                        {
                            stopped = ExecZ(traceZThread, z, selSonic, d2);
                        }
                        // check
                        if (stopped)
                        {
                            break;
                        }

                        // The profile from this depth becomes row y of the image before the
                        // progress message triggers a repaint.
                        ProfileToBeam(y);
                        traceZThread.InvokeMain(y + 1);
                    }
                    if (stopped)
                    {
                        continue;
                    }

                    // As in Exec Z, the bool message makes the callback press Trace Z to stop and
                    // restore the form.
                    traceZThread.InvokeMainAndWaitInfinite(true);
                }
                catch (AoException err)
                {
                    aoEx = err;
                    traceZThread.InvokeMainAndWaitInfinite(aoEx);
                }
                finally
                {
                    traceZThread.Complete();
                }
            }
        }
        /// <summary>
        /// UI-thread dispatcher for Trace Z messages. It handles the same types as the Exec Z
        /// callback, plus long, which resets the bar to the row count, and double, which moves numZ
        /// to the depth being computed.
        /// </summary>
        private void TraceZCallbackHandler()
        {
            object msg = null;
            BeamInfo info = null;

            msg = this.traceZThread.GetMsg();
            if (msg != null)
            {
                if (msg is uint)
                {
                    this.prgProgress.Maximum = (int)(uint)msg;
                    return;
                }
                if (msg is string)
                {
                    this.lblProgress.Text = (string)msg;

                    this.isHalfWidth = true;
                    return;
                }
                // long is checked before int; only the row count comes as long, the per-row
                // progress comes as int.
                if (msg is long)
                {
                    this.prgProgress.Maximum = (int)(long)msg;
                    this.prgProgress.Value = 0;
                    return;
                }
                if (msg is int)
                {
                    this.prgProgress.Value = (int)msg;
                    this.picBeam.Invalidate();
                    this.picSonicField.Invalidate();
                    return;
                }
                if (msg is BeamInfo)
                {
                    info = (BeamInfo)msg;
                    DisplayBeamInfo(info);
                    return;
                }
                if (msg is double)
                {
                    // Focal point
                    this.onlyViewUpdate = true;
                    // onlyViewUpdate keeps numZ_ValueChanged from repainting on every row; the int
                    // message after each row does the repaint.
                    this.numZ.Value = (decimal)(double)msg;
                    this.onlyViewUpdate = false;
                    return;
                }
                if (msg is bool)
                {
                    // Trace.Z/Stop Trace.Z
                    this.btnTraceZ_Click(this, EventArgs.Empty);

                    // PictureBox view UpDate
                    this.picBeam.Invalidate();
                }
            }
            else
            {
                if (this.traceZThread.IsError)
                {
                    this.btnTraceZ_Click(this, EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Sets field defaults, builds the controls, then sets the width resolution and the Z
        /// limit. It attaches the clipboard menu and loads the icon. If any step throws, the
        /// finally block disposes the half-built form before the exception leaves.
        /// </summary>
        public UltrasonicMicroscope()
        {
            Assembly asb = null;

            Resources.ResourceManager rm = null;
            bool constructed = false;
            try
            {
                // These must be set before InitializeComponent, because some control values raise
                // handlers that read them.
                this.fullPixelWidth = PrivateDefault.fullPixelWidth;
                this.onlyViewUpdate = PrivateDefault.onlyViewUpdate;
                this.isHalfWidth = PrivateDefault.isHalfWidth;
                this.execZThread = null;
                this.traceZThread = null;

                // Windows form default call
                InitializeComponent();

                // Arguments
                this.cmbWidthReso.SelectedIndex = 1;
                // Selecting index 1 runs the combo handler, which creates beamProfile and the beam
                // image. The Z limit is then set to Z1 + Z2, 3300 with the defaults, above the
                // default Z of 2000.
                decimal wca = this.numZ2.Value;
                decimal k2v = this.numZ1.Value + wca;
                this.numZ.Maximum = k2v;

                // Right-clicking the beam picture offers copying its image or profile.
                this.picBeam.ContextMenuStrip = this.mnuClipboard;

                this.powerThreshold = PrivateDefault.powerThreshold;
                this.propagatedSonic = null;
                asb = Assembly.GetExecutingAssembly();
                // The resource base name is the assembly name plus ".Main"; the icon is read from
                // it by name.
                rm = new Resources.ResourceManager(asb.GetName().Name + UltrasonicMicroscope.resourceFileName, asb);
                this.Icon = (Icon)rm.GetObject(iconResourceName);
                constructed = true;
            }
            finally
            {
                // constructed is set only after every step succeeded, so disposal runs just for a
                // failed construction.
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }
    }
}
