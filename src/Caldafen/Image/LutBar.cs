/*
 * Implements a vertical look-up-table bar control. Two NumericUpDown boxes hold a lower and an
 * upper threshold in thresholdRange, and two text boxes hold the Limits. A picture box draws a
 * gray ramp between the threshold rows, with flat fills outside them. Typed, spun, clicked and
 * dragged changes end in raise_OnLutBarChanged, which maps the thresholds from thresholdRange onto
 * Limits and passes the resulting intensities to OnLutBarChanged subscribers. Code that writes to
 * the NumericUpDown controls itself sets onlyViewUpdate first, so their ValueChanged handlers stay
 * quiet and the event fires once. A mouse drag runs MouseDown, which picks a responseZone, then
 * MouseMove calls, then MouseUp, which resets the zone to none.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DaldeRex;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace Caldafen.Image
{
    /// <summary>
    /// LutBar_Layout stacks the child controls from top to bottom: upper limit text, upper
    /// threshold, bar picture, lower threshold, lower limit text.
    /// </summary>
    public class LutBar : UserControl
    {
        /// <summary>
        /// Upper threshold in thresholdRange units; its ValueChanged handler keeps it at least one
        /// Increment above numLowerThreshold.
        /// </summary>
        private NumericUpDown numUpperThreshold;
        /// <summary>
        /// Lower threshold in thresholdRange units; its ValueChanged handler keeps it at least one
        /// Increment below numUpperThreshold.
        /// </summary>
        private NumericUpDown numLowerThreshold;
        /// <summary>
        /// Shows the upper limit; read-only until double-clicked, after which a second double-click
        /// commits the typed value.
        /// </summary>
        private TextBox txtUpperLimit;
        private TextBox txtLowerLimit;
        private ToolTip tipLutBar;
        private IContainer components;

        /// <summary>
        /// Gets or sets the limits in absolute value with no sign rectriction.
        /// The horinzontal axes on the bitmap are mapped between the limits.
        /// </summary>
        public RangeD Limits
        {
            get { return limits_; }
            [param: In]
            set
            {
                limits_ = value;
                string low = value.Lower.ToString();
                txtLowerLimit.Text = low;
                string high = value.Upper.ToString();
                txtUpperLimit.Text = high;

                // The bar picture is not invalidated, because its drawing depends only on the
                // thresholds; only the intensities sent to subscribers change with the limits.
                RangeD Thresholds2 = Thresholds;
                raise_OnLutBarChanged(Thresholds2);
            }
        }

        private abstract class Default
        {
            /// <summary>
            /// Initial limits given to limits_ by the constructor, which also writes them over the
            /// designer's text in the limit boxes.
            /// </summary>
            public static readonly RangeD limits = new RangeD(0, 255);
        }
        /// <summary>
        /// Gets or sets threhold values. The values are in the rage 0
        /// to 100.
        /// </summary>
        public RangeD Thresholds
        {
            get
            {
                // Reads both NumericUpDown values and converts decimal to double; no ordering
                // between them is imposed here.
                double lower = (double)numLowerThreshold.Value;
                double upper = (double)numUpperThreshold.Value;
                RangeD thresholds = new RangeD(lower, upper);
                return thresholds;
            }
            [param: In]
            set
            {
                // Suppresses both ValueChanged handlers, so neither clamps against the other
                // mid-update or raises its own event. As a result the one-Increment gap is not
                // applied, and NumericUpDown.Value throws ArgumentOutOfRangeException for values
                // outside a control's Minimum and Maximum.
                onlyViewUpdate = true;

                decimal lower = (decimal)value.Lower;
                numLowerThreshold.Value = lower;

                decimal upper = (decimal)value.Upper;
                numUpperThreshold.Value = upper;

                onlyViewUpdate = false;

                // Re-read from the controls so the single event carries exactly what they now
                // hold.
                RangeD thresholds = Thresholds;
                raise_OnLutBarChanged(thresholds);
                picLutBar.Invalidate();
            }
        }

        /// <summary>
        /// Represents scripts corresponding to percentage from 0 to 100
        /// in the range with lower and upper limits.
        /// </summary>
        public RangeD IntensityThresholds {
            get
            {
                RangeD thresholds = Thresholds;
                // Uses the same thresholdRange-to-Limits mapping as raise_OnLutBarChanged, so this
                // returns the intensities the last event delivered if nothing has changed since.
                DblToDblMap mapLimitsToThreshold = new DblToDblMap(thresholdRange, Limits);
                RangeD intensities = new RangeD(
                    mapLimitsToThreshold.XToFWithLimit(thresholds.Lower),
                    mapLimitsToThreshold.XToFWithLimit(thresholds.Upper));
                return intensities;
            }
        }

        /// <summary>
        /// Custom accessors store subscribers in LutBarChangedEventHandler_, which
        /// raise_OnLutBarChanged invokes.
        /// </summary>
        public event LutBarChangedEventHandler OnLutBarChanged {
            [param: In] add { LutBarChangedEventHandler_ += value; }
            [param: In] remove { LutBarChangedEventHandler_ -= value; }
        }
        /// <summary>
        /// Takes the thresholds as an argument; callers pass values read right after their update.
        /// Subscribers receive the thresholds converted to Limits units, not the thresholds
        /// themselves.
        /// </summary>
        public void raise_OnLutBarChanged([In]RangeD thresholds)
        {
            DblToDblMap mapLimitsToThreshold = new DblToDblMap(thresholdRange, Limits);
            RangeD intensities = new RangeD(
                mapLimitsToThreshold.XToFWithLimit(thresholds.Lower),
                mapLimitsToThreshold.XToFWithLimit(thresholds.Upper));
            // Nothing is raised when no subscriber is attached.
            if (LutBarChangedEventHandler_ != null)
            {
                LutBarChangedEventHandler_(intensities);
            }
        }
        private PictureBox picLutBar;

        /// <summary>
        /// Range supported for upper and lower thresholds.
        /// </summary>
        public static readonly RangeD limitRange = new RangeD(-1E+300, 1E+300);
        /// <summary>
        /// Fraction of the bar rectangle's pixel height, at its top and bottom edges, that grabs
        /// the upper or lower threshold on mouse down.
        /// </summary>
        private const double responseZoneOfThresholds = 0.2;

        /// <summary>
        /// Shared with ColorMapBar; every pixel-to-threshold and threshold-to-limits mapping in
        /// this class is built from it.
        /// </summary>
        private static readonly RangeD thresholdRange = ColorMapBar.thresholdRange;
        /// <summary>
        /// True while this class writes to the NumericUpDown controls itself; the ValueChanged
        /// handlers then do nothing.
        /// </summary>
        private bool onlyViewUpdate;
        private LutBarChangedEventHandler LutBarChangedEventHandler_;
        /// <summary>
        /// Off-screen image the bar is drawn into, recreated only when the picture box size
        /// changes.
        /// </summary>
        private Bitmap barBitmap;

        /// <summary>
        /// Backing store for Limits; the double-click handlers change one bound in place and accept
        /// only values that keep Lower below Upper.
        /// </summary>
        private RangeD limits_;
        /// <summary>
        /// Which part of the bar a mouse press grabbed; none means no drag is in progress and is
        /// the only state in which MouseDown acts.
        /// </summary>
        private enum ResponseZoneOfLutBar
        {
            none = -1,
            lowerthreshold = 0,
            upperThreshold = 1,
            betweenThresholds = 2,
        }
        private ResponseZoneOfLutBar responseZone;
        /// <summary>
        /// Captured when a press lands between the thresholds; MouseMove shifts both thresholds by
        /// how far the pointer has moved from thresholdAtMouseDown.
        /// </summary>
        private RangeD thresholdsAtMouseDown;
        private double thresholdAtMouseDown;

        /// <summary>
        /// Toggles the upper limit box. A double-click on a read-only box unlocks it. A
        /// double-click on an editable box parses and checks the text and, if valid, stores it and
        /// locks the box again. After any error the box stays editable so the entry can be
        /// corrected.
        /// </summary>
        private void txtUpperLimit_DoubleClick([In] object sender, [In] EventArgs e)
        {
            if (txtUpperLimit.ReadOnly)
            {
                txtUpperLimit.ReadOnly = false;
            }
            else
            {
                double v;
                if (double.TryParse(txtUpperLimit.Text, out v))
                {
                    // Values outside limitRange are refused, as is anything not strictly above the
                    // current lower limit.
                    if (limitRange.Contains(v))
                    {
                        if (v>limits_.Lower)
                        {
                            // Writes limits_ directly rather than through Limits, so the box keeps
                            // the user's text and only one event is raised below.
                            limits_.Upper = v;
                            txtUpperLimit.ReadOnly = true;

                            RangeD threshholds = Thresholds;
                            raise_OnLutBarChanged(threshholds);
                        }
                        else
                        {
                            MessageBox.Show("5050:Upper limit is smaller than lower limit.", "LUT Bar",
                                MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        }
                    }
                    else
                    {
                        MessageBox.Show("5052:Absolute value is too big", "LUT Bar",
                            MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        // Puts the current upper limit back into the box after an entry outside
                        // limitRange.
                        double limit = limits_.Upper;
                        txtUpperLimit.Text = limit.ToString();
                    }
                }
                else
                {
                    MessageBox.Show("5053:Not a numerical value", "LUT Bar",
                        MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                }
            }

        }
        /// <summary>
        /// Lower-bound counterpart of txtUpperLimit_DoubleClick, accepting only values strictly
        /// below the current upper limit.
        /// </summary>
        private void txtLowerLimit_DoubleClick([In] object sender, [In] EventArgs e)
        {
            if (txtLowerLimit.ReadOnly)
            {
                txtLowerLimit.ReadOnly = false;
            }
            else
            {
                double v;
                if (double.TryParse(txtLowerLimit.Text, out v))
                {
                    if (limitRange.Contains(v))
                    {
                        if (v < limits_.Upper)
                        {
                            limits_.Lower = v;
                            txtLowerLimit.ReadOnly = true;

                            RangeD threshholds = Thresholds;
                            raise_OnLutBarChanged(threshholds);
                        } 
                        else
                        {
                            MessageBox.Show("5051:Lower limit is bigger than upper limit.", "LUT Bar",
                                MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        }
                    }
                    else
                    {
                        MessageBox.Show("5052:Absolute value is too big", "LUT Bar",
                            MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    }
                }
                else
                {
                    MessageBox.Show("5053:Not a numerical value", "LUT Bar",
                        MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                }
            }
        }

        private void txtUpperLimit_KeyDown([In] object sender, [In] KeyEventArgs e)
        {
        }

        private void txtLowerLimit_KeyDown([In] object sender, [In] KeyEventArgs e)
        {
        }

        private void txtUpperLimit_TextChanged([In] object sender, [In] EventArgs e)
        {

        }

        private void txtLowerLimit_TextChanged([In] object sender, [In] EventArgs e)
        {

        }

        private void numUpperThreshold_ValueChanged([In] object sender, [In] EventArgs e)
        {
            // Runs only for user edits. If upper would sit closer than one Increment above lower,
            // it is pushed up to lower plus Increment under onlyViewUpdate, so the reentrant
            // ValueChanged call is ignored.
            if (!onlyViewUpdate)
            {
                RangeD thresholds = this.Thresholds;
                // Example: with lower at 40 and an Increment of 0.5, typing 30 into the upper box
                // leaves it at 40.5.
                double upperIncremented = (double)numUpperThreshold.Increment + thresholds.Lower;

                if (thresholds.Upper < upperIncremented)
                {
                    onlyViewUpdate = true;
                    decimal decrimented = (decimal)upperIncremented;
                    numUpperThreshold.Value = decrimented;
                    onlyViewUpdate = false;
                }

                // Re-read so the event carries the clamped value, not the typed one.
                RangeD updatedThresholds = Thresholds;
                raise_OnLutBarChanged(updatedThresholds);
                picLutBar.Invalidate();
            }
        }

        private void numLowerThreshold_ValueChanged([In] object sender, [In] EventArgs e)
        {

            // Mirror of numUpperThreshold_ValueChanged. Example: with upper at 60 and an Increment
            // of 0.5, typing 70 into the lower box leaves it at 59.5.
            if (!onlyViewUpdate)
            {
                RangeD thresholds = this.Thresholds;
                decimal increment;
                increment = numLowerThreshold.Increment;
                double lowerDecremented = thresholds.Upper - (double)increment;

                if (thresholds.Lower > lowerDecremented)
                {
                    onlyViewUpdate = true;
                    decimal decremented = (decimal)lowerDecremented;
                    numLowerThreshold.Value = decremented;
                    onlyViewUpdate = false;
                }

                RangeD updatedThresholds = Thresholds;
                raise_OnLutBarChanged(updatedThresholds);
                picLutBar.Invalidate();
            }
        }

        private void picLutBar_MouseDown([In] object sender, [In] MouseEventArgs e)
        {
            //Click threshold if you click in the range between the threshold values.
            //Click upper threshold if you click above the range.
            //Click lower threshold if you click below the range.

            int vy = e.Y;
            // Acts only when no drag is active; a second press before MouseUp resets the zone is
            // ignored.
            if (responseZone == ResponseZoneOfLutBar.none)
            {
                Rectangle barRect = GetBarRect();
                int barTop = barRect.Top;
                int barBottom = barRect.Bottom;
                int barHeight = barBottom - barTop;
                // Zone height in whole pixels, truncated; a bar rectangle 100 pixels tall gives
                // 20.
                int ResponseZoneOfThresholdsPixels = (int)(barHeight * responseZoneOfThresholds);
                int limitInverted = barBottom - ResponseZoneOfThresholdsPixels;
                int limitDirect = ResponseZoneOfThresholdsPixels + barTop;
                int yLimit;
                // Normal case: with top 100 and bottom 200, y <= 120 grabs the upper threshold, y
                // >= 180 the lower, and 121 to 179 drags both. Clicks above the bar rectangle fall
                // into the upper zone and clicks below it into the lower zone.
                if (limitDirect < limitInverted)
                {
                    yLimit = limitDirect;
                    barBottom = limitInverted;
                }
                else
                {
                    // When the edge zones would meet, as for a zero-height rectangle, the
                    // rectangle is split at its middle row with no between-zone: rows above the
                    // middle move the upper threshold, rows at or below it the lower one.
                    barBottom = barBottom + barHeight / (-2);
                    yLimit = barBottom - 1;
                }

                if (vy > yLimit)
                {
                    if (vy < barBottom)
                    {
                        responseZone = ResponseZoneOfLutBar.betweenThresholds;
                        // Records the drag origin for MouseMove; a press between the thresholds
                        // changes no value by itself.
                        this.thresholdAtMouseDown = ToThreshold(vy);
                        RangeD thresholds = Thresholds;
                        this.thresholdsAtMouseDown = thresholds;
                    } 
                    else
                    {
                        responseZone = ResponseZoneOfLutBar.lowerthreshold;
                    }
                }
                else
                {
                    responseZone = ResponseZoneOfLutBar.upperThreshold;
                }

                // In the betweenThresholds case nothing is written and the flag stays set until
                // picLutBar_MouseMove clears it.
                onlyViewUpdate = true;
                RangeD thresholdsInNumCtrl = Thresholds;
                switch (responseZone)
                {
                    case ResponseZoneOfLutBar.lowerthreshold:
                        {
                            // A press moves the lower threshold to the clicked row, capped one
                            // Increment below the upper threshold.
                            double value = ToThreshold(vy);
                            double lowerLimitdecremented 
                                = thresholdsInNumCtrl.Upper - (double)numLowerThreshold.Increment;
                            if (value > lowerLimitdecremented)
                            {
                                value = lowerLimitdecremented;
                            }
                            decimal decValue = unchecked((decimal)value);
                            numLowerThreshold.Value = decValue;
                            onlyViewUpdate = false;
                            // Refresh repaints immediately, so the bar shows the new value before
                            // subscribers are notified.
                            picLutBar.Refresh();

                            RangeD thresholds = Thresholds;
                            raise_OnLutBarChanged(thresholds);
                        }
                        break;

                    case ResponseZoneOfLutBar.upperThreshold:
                        {
                            // Likewise the upper threshold moves to the clicked row, kept at least
                            // one Increment above the lower one.
                            double value = ToThreshold(vy);
                            double upperLimitIncrimented 
                                = (double)numUpperThreshold.Increment + thresholdsInNumCtrl.Lower;

                            if (value < upperLimitIncrimented)
                            {
                                value = upperLimitIncrimented;
                            }
                            decimal decValue = unchecked((decimal)(value));
                            numUpperThreshold.Value = decValue;
                            onlyViewUpdate = false;
                            picLutBar.Refresh();

                            RangeD thresholds = Thresholds;
                            raise_OnLutBarChanged(thresholds);
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Present position corresponds to the value that bigger is put at upper position.
        /// The values such as <see cref="Limits"/> are presented by Intensity and/or 
        /// another independent values.
        /// </summary>
        /// <param name="vy">Y coordinate value in bitmap. Upper left corner is (0,0) as a top point .</param>
        /// <returns>A value correponding Y-axis position in Intensity scale.</returns>
        protected double ToThreshold([In] int vy)
        {
            // Inverts the mapping GetBarRect builds over the picture box height, so a pointer on a
            // drawn threshold row maps back to that threshold value.
            Range r = new Range(picLutBar.Size.Height - 1, 0);
            DblToIntMap D2I = new DblToIntMap(thresholdRange, r);
            return D2I.FToXWithLimit(vy);
        }

        private void picLutBar_MouseMove([In] object sender, [In] MouseEventArgs e)
        {
            //It will be changed by preivous response zone while dragging.
            int vy = e.Y;

            // Also fires while hovering with no press; then responseZone is none and the default
            // branch returns without changes.
            onlyViewUpdate = true;
            switch (responseZone)
            {
                case ResponseZoneOfLutBar.lowerthreshold:
                    {
                        // The lower threshold follows the pointer but stays one Increment below
                        // the upper one.
                        double value = ToThreshold(vy);
                        RangeD thresholds = Thresholds;

                        double upperLimitdecremented
                            = thresholds.Upper - (double)numLowerThreshold.Increment;

                        if (value > upperLimitdecremented)
                        {
                            value = upperLimitdecremented;
                        }

                        decimal decValue = unchecked((decimal)value);
                        numLowerThreshold.Value = decValue;
                    }
                    break;
                case ResponseZoneOfLutBar.upperThreshold:
                    {
                        RangeD thresholds = Thresholds;
                        // The upper threshold follows the pointer but stays one Increment above
                        // the lower one.
                        double value = ToThreshold(vy);
                        double lowerLimitIncremented
                            = (double)numUpperThreshold.Increment + thresholds.Lower;

                        if (value < lowerLimitIncremented)
                        {
                            value = lowerLimitIncremented;
                        }

                        decimal decValue = unchecked((decimal)(value));
                        numUpperThreshold.Value = decValue;
                    }
                    break;

                #region handling with mouse is dragging
                case ResponseZoneOfLutBar.betweenThresholds:
                    {
                        // Moves the whole band by the pointer's travel in threshold units, keeping
                        // its width. Example: thresholds 20 to 50 at the press with the pointer at
                        // 35; moving to 45 gives 30 to 60.
                        double diffDragStart
                            = ToThreshold(vy) - thresholdAtMouseDown;
                        double upperThreshold = this.thresholdsAtMouseDown.Upper + diffDragStart;
                        double lowerThreshold = this.thresholdsAtMouseDown.Lower + diffDragStart;

                        // Clamps at either end of thresholdRange while keeping the width captured
                        // at the press; if thresholdRange ended at 100, a shift to 80 to 110 would
                        // become 70 to 100.
                        if (upperThreshold > thresholdRange.Upper)
                        {
                            upperThreshold = thresholdRange.Upper;
                            lowerThreshold = thresholdRange.Upper - this.thresholdsAtMouseDown.Difference;
                        }
                        if (lowerThreshold < thresholdRange.Lower)
                        {
                            lowerThreshold = thresholdRange.Lower;
                            upperThreshold = this.thresholdsAtMouseDown.Difference + thresholdRange.Lower;
                        }
                        decimal upperValue = (decimal)upperThreshold;
                        decimal lowerValue = (decimal)lowerThreshold;
                        // Both writes happen under onlyViewUpdate, so the per-control gap clamps
                        // are skipped and one event follows.
                        numUpperThreshold.Value = upperValue;
                        numLowerThreshold.Value = lowerValue;
                    }
                    break;
                #endregion  handling with mouse is dragging

                default:
                    {
                        onlyViewUpdate = false;
                        return;
                    }
            }

            // Cleared before raising, so later user edits are handled by the ValueChanged handlers
            // again.
            onlyViewUpdate = false;
            picLutBar.Refresh();

            RangeD Thresholds2 = Thresholds;
            raise_OnLutBarChanged(Thresholds2);
        }

        private void picLutBar_MouseUp([In] object sender, [In] MouseEventArgs e)
        {
            // Applies the release position as a final move, then ends the drag so hover moves do
            // nothing and the next MouseDown is accepted.
            picLutBar_MouseMove(sender, e);
            responseZone = ResponseZoneOfLutBar.none;
        }

        /// <summary>
        /// Builds and positions the children. Each ValueChanged handler is attached after any
        /// initial Value assignment, so those assignments raise no events.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.numUpperThreshold = new System.Windows.Forms.NumericUpDown();
            this.numLowerThreshold = new System.Windows.Forms.NumericUpDown();
            this.picLutBar = new System.Windows.Forms.PictureBox();
            this.txtUpperLimit = new System.Windows.Forms.TextBox();
            this.txtLowerLimit = new System.Windows.Forms.TextBox();
            this.tipLutBar = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.numUpperThreshold)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numLowerThreshold)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picLutBar)).BeginInit();
            this.SuspendLayout();
            // 
            // numUpperThreshold
            // 
            this.numUpperThreshold.DecimalPlaces = 2;
            this.numUpperThreshold.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.numUpperThreshold.Location = new System.Drawing.Point(0, 19);
            this.numUpperThreshold.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.numUpperThreshold.Name = "numUpperThreshold";
            this.numUpperThreshold.Size = new System.Drawing.Size(100, 19);
            this.numUpperThreshold.TabIndex = 6;
            this.numUpperThreshold.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.tipLutBar.SetToolTip(this.numUpperThreshold, "Upper Threshold: Percentage");
            this.numUpperThreshold.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.numUpperThreshold.ValueChanged += new System.EventHandler(this.numUpperThreshold_ValueChanged);
            // 
            // numLowerThreshold
            // 
            this.numLowerThreshold.DecimalPlaces = 2;
            this.numLowerThreshold.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.numLowerThreshold.Location = new System.Drawing.Point(0, 362);
            this.numLowerThreshold.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            131072});
            this.numLowerThreshold.Name = "numLowerThreshold";
            this.numLowerThreshold.Size = new System.Drawing.Size(100, 19);
            this.numLowerThreshold.TabIndex = 8;
            this.numLowerThreshold.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.tipLutBar.SetToolTip(this.numLowerThreshold, "Lower Thrshold: Percentage");
            this.numLowerThreshold.ValueChanged += new System.EventHandler(this.numLowerThreshold_ValueChanged);
            // 
            // picLutBar
            // 
            this.picLutBar.Location = new System.Drawing.Point(0, 38);
            this.picLutBar.Name = "picLutBar";
            this.picLutBar.Size = new System.Drawing.Size(100, 324);
            this.picLutBar.TabIndex = 10;
            this.picLutBar.TabStop = false;
            this.tipLutBar.SetToolTip(this.picLutBar, "LUT Bar: Drag to change thresholds");
            this.picLutBar.Paint += new System.Windows.Forms.PaintEventHandler(this.picLutBar_Paint);
            this.picLutBar.Layout += new System.Windows.Forms.LayoutEventHandler(this.picLutBar_Layout);
            this.picLutBar.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picLutBar_MouseDown);
            this.picLutBar.MouseMove += new System.Windows.Forms.MouseEventHandler(this.picLutBar_MouseMove);
            this.picLutBar.MouseUp += new System.Windows.Forms.MouseEventHandler(this.picLutBar_MouseUp);
            // 
            // txtUpperLimit
            // 
            this.txtUpperLimit.Location = new System.Drawing.Point(0, 0);
            this.txtUpperLimit.Name = "txtUpperLimit";
            this.txtUpperLimit.ReadOnly = true;
            this.txtUpperLimit.Size = new System.Drawing.Size(100, 19);
            this.txtUpperLimit.TabIndex = 11;
            this.txtUpperLimit.Text = "255";
            this.tipLutBar.SetToolTip(this.txtUpperLimit, "Upper Limit: Double click to enter and confirm ");
            this.txtUpperLimit.TextChanged += new System.EventHandler(this.txtUpperLimit_TextChanged);
            this.txtUpperLimit.DoubleClick += new System.EventHandler(this.txtUpperLimit_DoubleClick);
            // 
            // txtLowerLimit
            // 
            this.txtLowerLimit.Location = new System.Drawing.Point(0, 381);
            this.txtLowerLimit.Name = "txtLowerLimit";
            this.txtLowerLimit.ReadOnly = true;
            this.txtLowerLimit.Size = new System.Drawing.Size(100, 19);
            this.txtLowerLimit.TabIndex = 12;
            this.txtLowerLimit.Text = "0";
            this.tipLutBar.SetToolTip(this.txtLowerLimit, "Lower Limit: Double click to enter and confirm ");
            this.txtLowerLimit.TextChanged += new System.EventHandler(this.txtLowerLimit_TextChanged);
            this.txtLowerLimit.DoubleClick += new System.EventHandler(this.txtLowerLimit_DoubleClick);
            // 
            // LutBar
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.txtLowerLimit);
            this.Controls.Add(this.txtUpperLimit);
            this.Controls.Add(this.picLutBar);
            this.Controls.Add(this.numLowerThreshold);
            this.Controls.Add(this.numUpperThreshold);
            this.DoubleBuffered = true;
            this.MinimumSize = new System.Drawing.Size(50, 100);
            this.Name = "LutBar";
            this.Size = new System.Drawing.Size(100, 400);
            this.Load += new System.EventHandler(this.LutBar_Load);
            this.Layout += new System.Windows.Forms.LayoutEventHandler(this.LutBar_Layout);
            ((System.ComponentModel.ISupportInitialize)(this.numUpperThreshold)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numLowerThreshold)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picLutBar)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private void picLutBar_Layout([In] object sender, [In] LayoutEventArgs e)
        {
        }
        /// <summary>
        /// Stretches every child to the control's width and stacks the bottom two from the bottom
        /// edge up; the top three keep their designer locations and the picture box takes the
        /// remaining height. With height 400 and 19-pixel children, the lower limit box lands at
        /// 381, the lower threshold at 362, and the picture box becomes 362 - 19 - 19 = 324 tall.
        /// </summary>
        private void LutBar_Layout([In] object sender, [In] LayoutEventArgs e)
        {
            int width = this.Width;
            int height = this.Height;

            txtUpperLimit.Width = width;
            numUpperThreshold.Width = width;
            picLutBar.Width = width;
            numLowerThreshold.Width = width;
            txtLowerLimit.Width = width;

            height = height - txtLowerLimit.Height;
            var txtLowerLimitLocation_ = txtLowerLimit.Location;
            Point y;
            y = new Point(txtLowerLimitLocation_.X, height);
            txtLowerLimit.Location = y;
            height = height - numLowerThreshold.Height;
            var numLowerThresholdLocation_ = numLowerThreshold.Location;
            Point x = new Point(numLowerThresholdLocation_.X, height);
            numLowerThreshold.Location = x;
            int xx = height - txtUpperLimit.Height - numUpperThreshold.Height;
            picLutBar.Height = xx;

        }

        private void LutBar_Load([In] object sender, [In] EventArgs e)
        {
        }

        private void picLutBar_Paint([In] object sender, [In] PaintEventArgs e)
        {
            // Rebuilds barBitmap on every paint and copies it unscaled to the top-left corner; at
            // design time nothing is drawn.
            if (!this.DesignMode)
            {
                MakeBarBitmap();
                Graphics g = e.Graphics;
                Bitmap barBitmap1 = barBitmap;
                if (barBitmap1 != null)
                {
                    g.DrawImageUnscaled(barBitmap1, 0, 0);
                }
                else
                {
                    // Fallback that clears the surface to black when no bitmap is available.
                    g.Clear(Color.Black);

                }
            }
        }

        /// <summary>
        /// Calculates  bar destination place.
        /// This code is dependent on the picture box being layouted.
        /// </summary>
        /// <returns></returns>
        protected Rectangle GetBarRect()
        {
            // Converts both thresholds to pixel rows over the picture box height. The upper
            // threshold's row becomes the rectangle's Y and the lower threshold's row its bottom.
            // The result reflects the NumericUpDown values at the moment of the call.
            int targetWidth = picLutBar.Width;
            int targetHeight = picLutBar.Height;

            Range r = new Range(targetHeight - 1, 0);
            DblToIntMap D2I = new DblToIntMap(thresholdRange, r);

            RangeD thresholds = Thresholds;
            int rectY1 = D2I.XToFWithLimit(thresholds.Upper);
            int rectY2 = D2I.XToFWithLimit(thresholds.Lower);
            Rectangle dstRect = new Rectangle(0, rectY1,
                targetWidth, (rectY2 - rectY1));

            return dstRect;
        }

        protected void MakeBarBitmap()
        {
            //Update Size in Bitmap
            int target_width = picLutBar.Width;
            int target_height = picLutBar.Height;
            Size size = new Size(target_width, target_height);
            // Reuses the bitmap while the picture box keeps its size; on a size change the old one
            // is disposed before a new one is allocated.
            if (barBitmap == null)
            {
                barBitmap = new Bitmap(target_width, target_height, PixelFormat.Format32bppArgb);
            }
            else
            {
                if (!barBitmap.Size.Equals(size))
                {
                    Bitmap lutBarBitmapToBeDeleted = barBitmap;
                    if (lutBarBitmapToBeDeleted != null)
                    {
                        lutBarBitmapToBeDeleted.Dispose();
                    }
                    GC.Collect();
                    barBitmap = new Bitmap(target_width, target_height, PixelFormat.Format32bppArgb);
                }
            }

            Graphics g = Graphics.FromImage(barBitmap);
            Rectangle dstRect = GetBarRect();
            int rectY1 = dstRect.Top;
            int rectY2 = dstRect.Bottom;

            Color[] colorTable = ColorMapBar.MakeColorTable(ColorMapType.gray);

            //Draw Bar image
            Brush blackBrush = new SolidBrush(Color.Black);
            // Rows above the upper threshold get the table's last colour, the same colour the
            // ramp's top row uses; rows below the lower threshold are filled black.
            Brush upperBrush = new SolidBrush(colorTable[colorTable.Length-1]); 

            Rectangle upperRect = new Rectangle(0, 0, target_width, rectY1);
            g.FillRectangle(upperBrush, upperRect);

            Rectangle lowerRect = new Rectangle(0, rectY2, target_width, target_height - rectY2);
            g.FillRectangle(blackBrush, lowerRect);

            // Maps each row in the band to a table index: rectY2, the lower threshold row, maps to
            // 0 and rectY1, the upper threshold row, to 255, so the index rises toward the upper
            // threshold.
            Range rangeOfColorTable = new Range(0, 255);
            Range rectRange = new Range(rectY2, rectY1);
            IntToIntMap I2I_cm = new IntToIntMap(rectRange, rangeOfColorTable);

            // The inclusive loop paints both threshold rows too; a pen is created and disposed for
            // each row.
            for (int y = rectY1; y <= rectY2; y++)
            {
                int gray8 = I2I_cm.XToFWithLimit(y);
                Pen grayPen = new Pen(colorTable[gray8]);
                Point pt1 = new Point(target_width - 1, y);
                Point pt2 = new Point(0, y);
                g.DrawLine(grayPen, pt2, pt1);
                grayPen.Dispose();
            }
            // Dotted red lines are drawn over the ramp to mark the two threshold rows.
            Pen redPen = new Pen(Color.Red);
            redPen.DashStyle = DashStyle.Dot;
            Point p1 = new Point(target_width - 1, rectY1);
            Point p2 = new Point(0, rectY1);
            g.DrawLine(redPen, p2, p1);
            Point p3 = new Point(target_width - 1, rectY2);
            Point p4 = new Point(0, rectY2);
            g.DrawLine(redPen, p4, p3);
        }

        public LutBar()
        {
            // Initial state: no drag and limits from Default. thresholdRange fills in for the
            // drag-start thresholds until a press between the thresholds records real ones.
            onlyViewUpdate = false;
            LutBarChangedEventHandler_ = null;
            barBitmap = null;
            limits_ = LutBar.Default.limits;
            responseZone = ResponseZoneOfLutBar.none;
            thresholdAtMouseDown = 0;
            thresholdsAtMouseDown = thresholdRange;
            string low, high;
            try
            {
                InitializeComponent();

                // Writes limits_ over the designer's limit texts, so the boxes show the limits
                // actually in use.
                low = limits_.Lower.ToString();
                txtLowerLimit.Text = low;

                high = limits_.Upper.ToString();
                txtUpperLimit.Text = high;
            }
            catch
            {
                // If construction fails, whatever was built is disposed and the original exception
                // is rethrown.
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Left empty, without calling the base, so the control does not paint its own background.
        /// </summary>
        protected override void OnPaintBackground([In] PaintEventArgs e)
        {
        }

        /// <summary>
        /// Constants equal to the initial values the constructor assigns to responseZone,
        /// onlyViewUpdate and thresholdAtMouseDown.
        /// </summary>
        private abstract class PrivateDefault
        {
            public const LutBar.ResponseZoneOfLutBar responseZone
                = LutBar.ResponseZoneOfLutBar.none;//Undefined state;
            public const bool onlyViewUpdate = false;
            public const double thresholdAtMouseDown = 0;

        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([In, MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // When disposing, the components container, which owns the tooltip, is released first.
            // The base disposal runs in finally, so it happens even if that throws; otherwise only
            // the base disposal runs.
            if (disposing)
            {
                try
                {
                    DisposeComponents();

                }
                finally
                {
                    base.Dispose(disposing);

                }

            }
            else
            {
                base.Dispose(disposing);
            }
        }

        private void DisposeComponents()
        {
            // The container exists only once InitializeComponent has started, hence the null
            // check.
            IContainer components = this.components;
            if (components != null)
            {
                components.Dispose();
            }
        }
    }
}
