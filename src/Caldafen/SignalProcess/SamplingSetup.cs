/*
 * A modal Windows Forms dialog that edits the sampling period and the lock-in period of a
 * SamplingConfig1_0_0. Each quantity can be typed as a period or as a rate. A combo box picks
 * which of two spinners is visible, and ValueChanged handlers keep the pair in step. While code
 * writes to a spinner it sets the onlyViewUpdate flag, which stops the partner's handler from
 * firing back. Every change to the sampling value calls SetLockInRange to recompute the allowed
 * lock-in range, and OK copies both periods into the config.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

using DaldeRex;
using Caldafen.Image;

namespace Caldafen.SignalProcess
{
    public class SamplingSetup : Form
    {
        #region Private constants

        /// <summary>
        /// Member order matches the combo items "Period" (index 0) and "Rate" (index 1).
        /// UpdateSamplingView and UpdateLockInView cast SelectedIndex straight to this enum.
        /// </summary>
        enum ValueType
        {
            period,
            rate,
        }

        abstract class PrivateDefault
        {
            /// <summary>
            /// Starting value that Initialize assigns to the instance flag.
            /// </summary>
            public const bool onlyViewUpdate = false;
        }

        /// <summary>
        /// Range, step and precision templates shared by every dialog, built once when the type is
        /// first used.
        /// </summary>
        abstract class ViewFeature
        {
            public static readonly NumericUpDownFeature numSamplingPeriod;
            public static readonly NumericUpDownFeature numSamplingRate;
            public static readonly NumericUpDownFeature numLockInPeriod;
            public static readonly NumericUpDownFeature numLockInRate;

            static ViewFeature()
            {
                RangeD rangeOfSamplingPeriodMs, rangeOfSamplingRate, rangeOfLockInPeriod, rangeOfLockInRate;

                RangeD temp;

                // The config range is in seconds, but the period spinner shows milliseconds, so
                // both bounds are converted.
                temp = SamplingConfig1_0_0.rangeOfSamplingPeriod;
                rangeOfSamplingPeriodMs = new RangeD(
                    General.FromS(temp.Lower, TimeUnit.ms),
                    General.FromS(temp.Upper, TimeUnit.ms));
                numSamplingPeriod = new NumericUpDownFeature(rangeOfSamplingPeriodMs, 1, 3);
                temp = SamplingConfig1_0_0.rangeOfSamplingPeriod;
                // A rate is the reciprocal of a period, so the bounds swap. For example, a period
                // range of 0.001..1 s gives a rate range of 1..1000 Hz.
                rangeOfSamplingRate = new RangeD(1 / temp.Upper, 1 / temp.Lower);
                numSamplingRate = new NumericUpDownFeature(rangeOfSamplingRate, 1, 3);
                // These are wide lock-in bounds in seconds and hertz. SetLockInRange narrows them
                // for each sampling period.
                rangeOfLockInPeriod = new RangeD(0.001, 10000);
                numLockInPeriod = new NumericUpDownFeature(rangeOfLockInPeriod, 1.0e-3, 6);
                rangeOfLockInRate = new RangeD(0.0001, 1000);
                numLockInRate = new NumericUpDownFeature(rangeOfLockInRate, 1, 4);
            }
        }

        #endregion

        #region Private fields

        /// <summary>
        /// Fewest sampling points. Multiplied by the sampling period, it gives the shortest lock-in
        /// period.
        /// </summary>
        static readonly int minimumSamplingPoints = SamplingConfig1_0_0.rangeOfSamplingPoints.Lower;
        /// <summary>
        /// Most sampling points. The frameCount constructor replaces it before Initialize, which
        /// reads it through SetLockInRange.
        /// </summary>
        int maximumSamplingPoints = SamplingConfig1_0_0.rangeOfSamplingPoints.Upper;

        SamplingConfig1_0_0 config_;

        /// <summary>
        /// When true, the ValueChanged and SelectedIndexChanged handlers do nothing. It is set
        /// around programmatic writes so that setting one spinner does not recompute its partner.
        /// </summary>
        bool onlyViewUpdate;
        int dataLendgth;

        #endregion

        #region Private methods

        /// <summary>
        /// Reads only the period spinners, whichever view is shown, because the rate handlers copy
        /// every rate edit into the period spinners.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            double
                samplingPeriod = GetSamplingPeriod(),
                lockInPeriod = GetLockInPeriod();

            config_.SamplingPeriod = samplingPeriod;
            config_.LockInPeriod = lockInPeriod;

            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Only switches which spinner and unit label are visible. No values change.
        /// </summary>
        private void cmbSamplingValueType_SelectedIndexChanged([In] object sender, [In] EventArgs e)
        {
            if (!onlyViewUpdate)
            {
                UpdateSamplingView();
            }
        }

        private void cmbLockInValueType_SelectedIndexChanged([In] object sender, [In] EventArgs e)
        {
            if (!onlyViewUpdate)
            {
                UpdateLockInView();
            }
        }

        /// <summary>
        /// Turns the rate in Hz into a period in seconds and rounds the current lock-in period
        /// against it. It then shows the period in ms and rebuilds the lock-in limits. For example,
        /// 250 Hz gives 0.004 s, shown as 4 ms.
        /// </summary>
        private void numSamplingRate_ValueChanged([In] object sender, [In] EventArgs e)
        {
            if (!onlyViewUpdate)
            {
                double
                    samplingPeriod, lockInPeriod;

                decimal value = numSamplingRate.Value;

                samplingPeriod = 1 / (double)value;

                lockInPeriod = (double)numLockInPeriod.Value;
                SamplingConfig1_0_0.RoundLockInPeriod(samplingPeriod, ref lockInPeriod);

                // Without the flag, writing numSamplingPeriod would fire its handler, which would
                // recompute the rate from the ms value rounded to 3 decimals.
                onlyViewUpdate = true;

                numSamplingPeriod.Value = (decimal)General.FromS(samplingPeriod, TimeUnit.ms);
                SetLockInRange(samplingPeriod, lockInPeriod);

                onlyViewUpdate = false;
            }
        }

        /// <summary>
        /// The reverse of the rate handler: ms are turned into seconds, and the rate is 1/seconds.
        /// For example, 2 ms gives 0.002 s, which gives 500 Hz.
        /// </summary>
        private void numSamplingPeriod_ValueChanged([In] object sender, [In] EventArgs e)
        {
            if (!onlyViewUpdate)
            {
                double
                    samplingPeriod = General.ToS((double)numSamplingPeriod.Value, TimeUnit.ms),
                    lockInPeriod;

                lockInPeriod = (double)numLockInPeriod.Value;
                SamplingConfig1_0_0.RoundLockInPeriod(samplingPeriod, ref lockInPeriod);

                onlyViewUpdate = true;

                numSamplingRate.Value = (decimal)(1 / samplingPeriod);
                SetLockInRange(samplingPeriod, lockInPeriod);

                onlyViewUpdate = false;
            }
        }

        /// <summary>
        /// The sampling period comes from the period spinner because it always holds the current
        /// sampling value. The lock-in rate is turned into a period and rounded against it.
        /// </summary>
        private void numLockInRate_ValueChanged([In] object sender, [In] EventArgs e)
        {
            if (!onlyViewUpdate)
            {
                double
                    samplingPeriod,
                    lockInPeriod;

                decimal value;

                samplingPeriod = General.ToS((double)numSamplingPeriod.Value, TimeUnit.ms);

                value = numLockInRate.Value;

                lockInPeriod = 1 / (double)value;
                SamplingConfig1_0_0.RoundLockInPeriod(samplingPeriod, ref lockInPeriod);

                onlyViewUpdate = true;

                // The user's rate is replaced by the reciprocal of the rounded period, so the rate
                // and the period always describe the same value.
                numLockInRate.Value = (decimal)(1 / lockInPeriod);
                numLockInPeriod.Value = (decimal)lockInPeriod;

                onlyViewUpdate = false;
            }
        }

        /// <summary>
        /// Same rounding as the rate handler. The period spinner is rewritten with the rounded
        /// value, and the rate is set to its reciprocal.
        /// </summary>
        private void numLockInPeriod_ValueChanged([In] object sender, [In] EventArgs e)
        {
            if (!onlyViewUpdate)
            {
                double
                    samplingPeriod = General.ToS((double)numSamplingPeriod.Value, TimeUnit.ms),
                    lockInPeriod;

                lockInPeriod = (double)numLockInPeriod.Value;
                SamplingConfig1_0_0.RoundLockInPeriod(samplingPeriod, ref lockInPeriod);

                onlyViewUpdate = true;

                numLockInRate.Value = (decimal)(1 / lockInPeriod);
                numLockInPeriod.Value = (decimal)lockInPeriod;

                onlyViewUpdate = false;
            }
        }

        /// <summary>
        /// Order matters here. The config is stored and the controls are created first. Visibility
        /// and combo indices are set while the flag is still false, and setting an index runs
        /// UpdateSamplingView, which sets the same visibility again. Ranges and values are then
        /// written with the flag on. SetLockInRange runs last and manages the flag itself.
        /// </summary>
        private void Initialize([In] SamplingConfig1_0_0 config)
        {
            onlyViewUpdate = PrivateDefault.onlyViewUpdate;

            //set fields.
            config_ = config;

            //Create controls.
            InitializeComponent();

            numSamplingPeriod.Visible = true;
            numSamplingRate.Visible = false;
            lblSamplingTimeUnit.Visible = true;
            lblSamplingFrequencyUnit.Visible = false;
            cmbSamplingValueType.SelectedIndex = (int)ValueType.period;

            numLockInPeriod.Visible = true;
            numLockInRate.Visible = false;
            lblLockInTimeUnit.Visible = true;
            lblLockInFrequencyUnit.Visible = false;
            cmbLockInValueType.SelectedIndex = (int)ValueType.period;

            //Update controls.
            onlyViewUpdate = true;

            // The ranges are applied before the values. NumericUpDown.Value rejects values outside
            // Minimum..Maximum, and the designer's limits are not the config's.
            ViewFeature.numSamplingPeriod.Set(numSamplingPeriod, tipSamplingSetup);
            ViewFeature.numSamplingRate.Set(numSamplingRate, tipSamplingSetup);
            // The period is shown in ms and the rate in Hz. Both are derived from the same config
            // period in seconds.
            numSamplingPeriod.Value = (decimal)General.FromS(config_.SamplingPeriod, TimeUnit.ms);
            numSamplingRate.Value = (decimal)(1 / config_.SamplingPeriod);

            onlyViewUpdate = false;

            SetLockInRange(config.SamplingPeriod, config.LockInPeriod);
        }

        /// <summary>
        /// The two sampling spinners sit at the same location, so exactly one of them is made
        /// visible. An index that matches neither enum member leaves visibility as it was.
        /// </summary>
        private void UpdateSamplingView()
        {
            ValueType t = (ValueType)cmbSamplingValueType.SelectedIndex;

            onlyViewUpdate = true;

            switch (t)
            {
                case ValueType.period:
                    numSamplingRate.Visible = false;
                    lblSamplingFrequencyUnit.Visible = false;

                    numSamplingPeriod.Visible = true;
                    lblSamplingTimeUnit.Visible = true;
                    break;
                case ValueType.rate:
                    numSamplingRate.Visible = true;
                    lblSamplingFrequencyUnit.Visible = true;

                    numSamplingPeriod.Visible = false;
                    lblSamplingTimeUnit.Visible = false;
                    break;
            }

            onlyViewUpdate = false;
        }

        private void UpdateLockInView()
        {
            ValueType t = (ValueType)cmbLockInValueType.SelectedIndex;

            onlyViewUpdate = true;

            switch (t)
            {
                case ValueType.period:
                    numLockInRate.Visible = false;
                    lblLockInFrequencyUnit.Visible = false;

                    numLockInPeriod.Visible = true;
                    lblLockInTimeUnit.Visible = true;
                    break;
                case ValueType.rate:
                    numLockInRate.Visible = true;
                    lblLockInFrequencyUnit.Visible = true;

                    numLockInPeriod.Visible = false;
                    lblLockInTimeUnit.Visible = false;
                    break;
            }

            onlyViewUpdate = false;
        }

        /// <summary>
        /// Converting to decimal and back keeps at most 15 significant digits. This trims trailing
        /// digits left over from the ms-to-s conversion before the value is stored in the config.
        /// </summary>
        private double GetSamplingPeriod()
        {
            double samplingPeriod;

            samplingPeriod = General.ToS((double)numSamplingPeriod.Value, TimeUnit.ms);
            return (double)(decimal)samplingPeriod;
        }

        /// <summary>
        /// The lock-in spinner already holds seconds. Only the decimal round trip is applied.
        /// </summary>
        private double GetLockInPeriod()
        {
            double lockInPeriod;

            lockInPeriod = (double)numLockInPeriod.Value;
            return (double)(decimal)lockInPeriod;
        }

        /// <summary>
        /// The lock-in period must cover between minimumSamplingPoints and maximumSamplingPoints
        /// samples. For example, with 2 and 1000 points and a sampling period of 0.01 s, the period
        /// limits are 0.02..10 s and the rate limits are 0.1..50 Hz. The given period is passed
        /// through limitPoints.Limit before it is shown.
        /// </summary>
        private void SetLockInRange([In] double samplingPeriod, [In] double lockInPeriod)
        {
            NumericUpDownFeature
                featureLockInPeriod = new NumericUpDownFeature(ViewFeature.numLockInPeriod),
                featureLockInRate = new NumericUpDownFeature(ViewFeature.numLockInRate);
            RangeD
                limitPoints = new RangeD(
                    minimumSamplingPoints * samplingPeriod,
                    maximumSamplingPoints * samplingPeriod),
                limitLockInRate;

            RangeD temp = limitPoints;
            featureLockInPeriod.Limits = limitPoints;
            limitLockInRate = new RangeD(1 / temp.Upper, 1 / temp.Lower);
            featureLockInRate.Limits = limitLockInRate;
            lockInPeriod = limitPoints.Limit(lockInPeriod);

            // Keeps the lock-in handlers from rounding again while the new limits and values are
            // written.
            onlyViewUpdate = true;
            featureLockInPeriod.Set(numLockInPeriod, tipSamplingSetup);
            featureLockInRate.Set(numLockInRate, tipSamplingSetup);
            numLockInPeriod.Value = (decimal)lockInPeriod;
            numLockInRate.Value = (decimal)(1 / lockInPeriod);
            onlyViewUpdate = false;
        }

        #endregion

        #region Constructor

        /// <summary>
        /// frameCount replaces the upper point count before Initialize, so the lock-in limits are
        /// built from it. If Initialize throws, the part-built form is disposed before the
        /// exception leaves the constructor.
        /// </summary>
        public SamplingSetup([In] SamplingConfig1_0_0 config, [In] int frameCount)
        {
            bool successful = false;

            //Initialize.
            try
            {
                maximumSamplingPoints = frameCount;

                Initialize(config);
                successful = true;
            }
            finally
            {
                if (!successful) base.Dispose(true);
            }
        }

        /// <summary>
        /// Keeps the upper point count from SamplingConfig1_0_0.rangeOfSamplingPoints.
        /// </summary>
        public SamplingSetup([In] SamplingConfig1_0_0 config)
        {
            bool successful = false;

            //Initialize.
            try
            {
                Initialize(config);

                successful = true;
            }
            finally
            {
                if (!successful) base.Dispose(true);
            }
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// The components container is disposed first. The base call sits in finally, so it still
        /// runs if that disposal throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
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
                base.Dispose(disposing);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The same object given to the constructor. OK updates its two periods in place, and
        /// Cancel leaves it untouched.
        /// </summary>
        public SamplingConfig1_0_0 Config { get { return config_; } }

        #endregion

        #region Windows Form Designer generated code

        // Required designer variable.
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        /// <summary>
        /// numSamplingRate and numSamplingPeriod share one location. Visibility decides which of
        /// them shows.
        /// </summary>
        private System.Windows.Forms.NumericUpDown numSamplingRate;
        private System.Windows.Forms.NumericUpDown numSamplingPeriod;
        private System.Windows.Forms.Label lblSampling;
        private System.Windows.Forms.Label lblLockIn;
        private System.Windows.Forms.ToolTip tipSamplingSetup;
        private System.Windows.Forms.ComboBox cmbSamplingValueType;
        private System.Windows.Forms.Label lblSamplingFrequencyUnit;
        private System.Windows.Forms.Label lblSamplingTimeUnit;

        /// <summary>
        /// numLockInPeriod and numLockInRate share one location, like the sampling pair.
        /// </summary>
        private System.Windows.Forms.NumericUpDown numLockInPeriod;
        private System.Windows.Forms.Label lblLockInTimeUnit;
        private System.Windows.Forms.ComboBox cmbLockInValueType;
        private System.Windows.Forms.NumericUpDown numLockInRate;
        private System.Windows.Forms.Label lblLockInFrequencyUnit;

        /// <summary>
        /// components stays null if InitializeComponent never ran, so the null check lets a failed
        /// constructor dispose without error.
        /// </summary>
        private void DisposeComponents()
        {
            System.ComponentModel.IContainer temp = components;
            if (temp != null) temp.Dispose();
        }

        // Required method for Designer support - do not modify the contents of this method with the code editor.
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.numSamplingRate = new System.Windows.Forms.NumericUpDown();
            this.numSamplingPeriod = new System.Windows.Forms.NumericUpDown();
            this.lblSampling = new System.Windows.Forms.Label();
            this.lblLockIn = new System.Windows.Forms.Label();
            this.tipSamplingSetup = new System.Windows.Forms.ToolTip(this.components);
            this.cmbSamplingValueType = new System.Windows.Forms.ComboBox();
            this.lblSamplingFrequencyUnit = new System.Windows.Forms.Label();
            this.lblSamplingTimeUnit = new System.Windows.Forms.Label();
            this.numLockInPeriod = new System.Windows.Forms.NumericUpDown();
            this.lblLockInTimeUnit = new System.Windows.Forms.Label();
            this.lblLockInFrequencyUnit = new System.Windows.Forms.Label();
            this.cmbLockInValueType = new System.Windows.Forms.ComboBox();
            this.numLockInRate = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.numSamplingRate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSamplingPeriod)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numLockInPeriod)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numLockInRate)).BeginInit();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(110, 100);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(90, 23);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "&OK";
            this.btnOk.UseCompatibleTextRendering = true;
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(210, 100);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(90, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.UseCompatibleTextRendering = true;
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // numSamplingRate
            // 
            this.numSamplingRate.DecimalPlaces = 3;
            this.numSamplingRate.Location = new System.Drawing.Point(150, 21);
            this.numSamplingRate.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numSamplingRate.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numSamplingRate.Name = "numSamplingRate";
            this.numSamplingRate.Size = new System.Drawing.Size(90, 19);
            this.numSamplingRate.TabIndex = 5;
            this.numSamplingRate.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numSamplingRate.ValueChanged += new System.EventHandler(this.numSamplingRate_ValueChanged);
            // 
            // numSamplingPeriod
            // 
            this.numSamplingPeriod.DecimalPlaces = 3;
            this.numSamplingPeriod.Location = new System.Drawing.Point(150, 21);
            this.numSamplingPeriod.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numSamplingPeriod.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numSamplingPeriod.Name = "numSamplingPeriod";
            this.numSamplingPeriod.Size = new System.Drawing.Size(90, 19);
            this.numSamplingPeriod.TabIndex = 4;
            this.numSamplingPeriod.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numSamplingPeriod.Visible = false;
            this.numSamplingPeriod.ValueChanged += new System.EventHandler(this.numSamplingPeriod_ValueChanged);
            // 
            // lblSampling
            // 
            this.lblSampling.AutoSize = true;
            this.lblSampling.Location = new System.Drawing.Point(20, 24);
            this.lblSampling.Name = "lblSampling";
            this.lblSampling.Size = new System.Drawing.Size(53, 17);
            this.lblSampling.TabIndex = 2;
            this.lblSampling.Text = "&Sampling:";
            this.lblSampling.UseCompatibleTextRendering = true;
            // 
            // lblLockIn
            // 
            this.lblLockIn.AutoSize = true;
            this.lblLockIn.Location = new System.Drawing.Point(20, 59);
            this.lblLockIn.Name = "lblLockIn";
            this.lblLockIn.Size = new System.Drawing.Size(47, 17);
            this.lblLockIn.TabIndex = 8;
            this.lblLockIn.Text = "&Lock-in:";
            this.lblLockIn.UseCompatibleTextRendering = true;
            // 
            // cmbSamplingValueType
            // 
            this.cmbSamplingValueType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSamplingValueType.FormattingEnabled = true;
            this.cmbSamplingValueType.Items.AddRange(new object[] {
            "Period",
            "Rate"});
            this.cmbSamplingValueType.Location = new System.Drawing.Point(81, 20);
            this.cmbSamplingValueType.Name = "cmbSamplingValueType";
            this.cmbSamplingValueType.Size = new System.Drawing.Size(60, 20);
            this.cmbSamplingValueType.TabIndex = 3;
            this.cmbSamplingValueType.SelectedIndexChanged += new System.EventHandler(this.cmbSamplingValueType_SelectedIndexChanged);
            // 
            // lblSamplingFrequencyUnit
            // 
            this.lblSamplingFrequencyUnit.Location = new System.Drawing.Point(245, 24);
            this.lblSamplingFrequencyUnit.Name = "lblSamplingFrequencyUnit";
            this.lblSamplingFrequencyUnit.Size = new System.Drawing.Size(60, 20);
            this.lblSamplingFrequencyUnit.TabIndex = 7;
            this.lblSamplingFrequencyUnit.Text = "[Hz]";
            this.lblSamplingFrequencyUnit.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.lblSamplingFrequencyUnit.UseCompatibleTextRendering = true;
            // 
            // lblSamplingTimeUnit
            // 
            this.lblSamplingTimeUnit.Location = new System.Drawing.Point(245, 24);
            this.lblSamplingTimeUnit.Name = "lblSamplingTimeUnit";
            this.lblSamplingTimeUnit.Size = new System.Drawing.Size(60, 20);
            this.lblSamplingTimeUnit.TabIndex = 6;
            this.lblSamplingTimeUnit.Text = "[ms]";
            this.lblSamplingTimeUnit.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.lblSamplingTimeUnit.UseCompatibleTextRendering = true;
            // 
            // numLockInPeriod
            // 
            this.numLockInPeriod.DecimalPlaces = 6;
            this.numLockInPeriod.Increment = new decimal(new int[] {
            1,
            0,
            0,
            196608});
            this.numLockInPeriod.Location = new System.Drawing.Point(150, 56);
            this.numLockInPeriod.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.numLockInPeriod.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            196608});
            this.numLockInPeriod.Name = "numLockInPeriod";
            this.numLockInPeriod.Size = new System.Drawing.Size(90, 19);
            this.numLockInPeriod.TabIndex = 10;
            this.numLockInPeriod.Value = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.numLockInPeriod.Visible = false;
            this.numLockInPeriod.ValueChanged += new System.EventHandler(this.numLockInPeriod_ValueChanged);
            // 
            // lblLockInTimeUnit
            // 
            this.lblLockInTimeUnit.Location = new System.Drawing.Point(245, 59);
            this.lblLockInTimeUnit.Name = "lblLockInTimeUnit";
            this.lblLockInTimeUnit.Size = new System.Drawing.Size(60, 20);
            this.lblLockInTimeUnit.TabIndex = 13;
            this.lblLockInTimeUnit.Text = "[s]";
            this.lblLockInTimeUnit.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.lblLockInTimeUnit.UseCompatibleTextRendering = true;
            // 
            // lblLockInFrequencyUnit
            // 
            this.lblLockInFrequencyUnit.Location = new System.Drawing.Point(245, 59);
            this.lblLockInFrequencyUnit.Name = "lblLockInFrequencyUnit";
            this.lblLockInFrequencyUnit.Size = new System.Drawing.Size(60, 20);
            this.lblLockInFrequencyUnit.TabIndex = 12;
            this.lblLockInFrequencyUnit.Text = "[Hz]";
            this.lblLockInFrequencyUnit.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblLockInFrequencyUnit.UseCompatibleTextRendering = true;
            // 
            // cmbLockInValueType
            // 
            this.cmbLockInValueType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbLockInValueType.FormattingEnabled = true;
            this.cmbLockInValueType.Items.AddRange(new object[] {
            "Period",
            "Rate"});
            this.cmbLockInValueType.Location = new System.Drawing.Point(81, 55);
            this.cmbLockInValueType.Name = "cmbLockInValueType";
            this.cmbLockInValueType.Size = new System.Drawing.Size(60, 20);
            this.cmbLockInValueType.TabIndex = 9;
            this.cmbLockInValueType.SelectedIndexChanged += new System.EventHandler(this.cmbLockInValueType_SelectedIndexChanged);
            // 
            // numLockInRate
            // 
            this.numLockInRate.DecimalPlaces = 4;
            this.numLockInRate.Location = new System.Drawing.Point(150, 56);
            this.numLockInRate.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numLockInRate.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            262144});
            this.numLockInRate.Name = "numLockInRate";
            this.numLockInRate.Size = new System.Drawing.Size(90, 19);
            this.numLockInRate.TabIndex = 11;
            this.numLockInRate.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numLockInRate.ValueChanged += new System.EventHandler(this.numLockInRate_ValueChanged);
            // 
            // SamplingSetup
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(324, 132);
            this.ControlBox = false;
            this.Controls.Add(this.lblLockIn);
            this.Controls.Add(this.lblSampling);
            this.Controls.Add(this.cmbLockInValueType);
            this.Controls.Add(this.cmbSamplingValueType);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.lblSamplingTimeUnit);
            this.Controls.Add(this.lblLockInTimeUnit);
            this.Controls.Add(this.numSamplingPeriod);
            this.Controls.Add(this.lblSamplingFrequencyUnit);
            this.Controls.Add(this.lblLockInFrequencyUnit);
            this.Controls.Add(this.numSamplingRate);
            this.Controls.Add(this.numLockInRate);
            this.Controls.Add(this.numLockInPeriod);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SamplingSetup";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Sampling Setup";
            ((System.ComponentModel.ISupportInitialize)(this.numSamplingRate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSamplingPeriod)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numLockInPeriod)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numLockInRate)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }



        #endregion
    }
}
