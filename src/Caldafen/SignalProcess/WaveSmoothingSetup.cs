/*
 * A fixed dialog that edits one WaveSmoothingConfig. One checkbox turns smoothing on, a second
 * chooses automatic intensity, and a track bar and a numeric box show the same intensity. Each
 * control change is written into the dialog's own config_. Apply builds a fresh config from the
 * controls and passes it to the handler given at construction. OK is enabled only after Apply, and
 * callers read the result through Config.
 */
using Caldafen.Image;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

namespace Caldafen.SignalProcess
{
    public class WaveSmoothingSetup : Form
    {
        /// <summary>
        /// Both helpers are built from WaveSmoothingConfig.intensityRange, and the track bar helper
        /// is built from the numeric one. GetValue and SetValue read and write the track bar in
        /// intensity units.
        /// </summary>
        private abstract class ViewFeature
        {
            public static readonly NumericUpDownFeature numIntenisty = new NumericUpDownFeature(WaveSmoothingConfig.
                intensityRange, 0.1, 1);
            public static readonly TrackBarFeature trkIntensity = new TrackBarFeature(numIntenisty);
        }
        private abstract class PrivateDefault
        {
            public const bool onlyViewUpdate = false;
        }
        /// <summary>
        /// While true, the ValueChanged handlers for the track bar and the numeric box do nothing.
        /// Setting one control from the other therefore does not bounce back or write config_
        /// twice.
        /// </summary>
        private bool onlyViewUpdate;
        private WaveSmoothingChangedEventHandler OnWaveSmoothingChanged_;
        private WaveSmoothingConfig config_;

        /// <summary>
        /// The auto checkbox and the intensity controls are shown only while smoothing is on; the
        /// designer starts them hidden.
        /// </summary>
        private void chkApplySmoothing_CheckedChanged(object sender, EventArgs e)
        {
            chkAutoIntensity.Visible = chkApplySmoothing.Checked;
            numIntensity.Visible     = chkApplySmoothing.Checked;
            trkIntensity.Visible     = chkApplySmoothing.Checked;
            config_.ApplySmoothing   = chkApplySmoothing.Checked;
        }
        private void chkAutoIntensity_CheckedChanged(object sender, EventArgs e)
        {
            numIntensity.Enabled   = !chkAutoIntensity.Checked;
            trkIntensity.Enabled   = !chkAutoIntensity.Checked;
            config_.AutoIntensity  = chkAutoIntensity.Checked;
        }
        /// <summary>
        /// Copies the track bar position into the numeric box while guarded, then stores the box's
        /// value in config_.
        /// </summary>
        private void trkIntensity_ValueChanged(object sender, EventArgs e)
        {
            if(!onlyViewUpdate)
            {
                onlyViewUpdate = true;

                numIntensity.Value = (decimal)ViewFeature.trkIntensity.GetValue(trkIntensity);

                onlyViewUpdate = false;

                config_.Intensity = (double)numIntensity.Value;
            }
        }
        /// <summary>
        /// Mirrors the track bar handler: it pushes the box's value to the track bar while guarded,
        /// then stores it in config_.
        /// </summary>
        private void numIntensity_ValueChanged(object sender, EventArgs e)
        {
            if (!onlyViewUpdate)
            {
                onlyViewUpdate = true;

                ViewFeature.trkIntensity.SetValue(trkIntensity, (double)numIntensity.Value);

                onlyViewUpdate = false;

                config_.Intensity = (double)numIntensity.Value;
            }
        }
        /// <summary>
        /// The config passed to the handler is read back afterwards. When smoothing and auto
        /// intensity are both on, a nonzero Intensity left in it is shown in both controls while
        /// guarded. A zero intensity leaves the controls as they were.
        /// </summary>
        private void btnApply_Click(object sender, EventArgs e)
        {
            Cursor cur = Cursor.Current;

            Cursor.Current = Cursors.WaitCursor;

            WaveSmoothingConfig wsc = new WaveSmoothingConfig(chkApplySmoothing.Checked,
                    chkAutoIntensity.Checked, (double)numIntensity.Value);

            raise_OnWaveSmoothingChanged(wsc);

            if (chkApplySmoothing.Checked && chkAutoIntensity.Checked)
            {
                double intensity = wsc.Intensity;

                if (intensity != 0)
                {
                    onlyViewUpdate = true;

                    numIntensity.Value = (decimal)intensity;

                    ViewFeature.trkIntensity.SetValue(trkIntensity, intensity);

                    onlyViewUpdate     = false;
                }
            }

            Cursor.Current = cur;

            // OK stays disabled, as the designer sets it, until Apply has run once.
            btnOk.Enabled  = true;
        }
        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;

            Close();
        }
        private void btnOk_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;

            Close();
        }
        /// <summary>
        /// config_ is built from the given config, and the controls are filled while guarded so the
        /// value handlers skip. The checkbox handlers still run and write into config_. If anything
        /// throws before init is set, the form is disposed before the exception leaves the
        /// constructor.
        /// </summary>
        public WaveSmoothingSetup(WaveSmoothingConfig config,
            WaveSmoothingChangedEventHandler OnWaveSmoothingChangedHandler)
        {
            bool init = false;

            try
            {
                config_               = new WaveSmoothingConfig(config);
                OnWaveSmoothingChanged_ = OnWaveSmoothingChangedHandler;
                onlyViewUpdate = false;

                this.InitializeComponent();

                onlyViewUpdate = true;

                chkApplySmoothing.Checked = config.ApplySmoothing;
                chkAutoIntensity.Checked    = config_.AutoIntensity;
                // Both helpers configure their controls before the intensity value is written into
                // them.
                ViewFeature.numIntenisty.Set(numIntensity, tipNlMeansSetup);
                ViewFeature.trkIntensity.Set(trkIntensity);
                numIntensity.Value          = (decimal)config_.Intensity;
                ViewFeature.trkIntensity.SetValue(trkIntensity, 
                    config_.Intensity);
                onlyViewUpdate = false;

                init = true;
            }
            finally
            {
                if (!init)
                {
                    base.Dispose(true);
                }
            }
        }
        #region Properties
        /// <summary>
        /// Each call returns a new WaveSmoothingConfig built from config_, not config_ itself.
        /// </summary>
        public WaveSmoothingConfig Config
        {
            get
            {
                return new WaveSmoothingConfig(config_);
            }
        }
        #endregion
        #region Event Handler
        public event WaveSmoothingChangedEventHandler OnWaveSmoothingChanged
        {
            add
            {
                OnWaveSmoothingChanged_ += value;
            }

            remove
            {
                OnWaveSmoothingChanged_ -= value;
            }
        }
        /// <summary>
        /// Invokes the attached handlers synchronously, so Apply reads Intensity back only after
        /// they have returned.
        /// </summary>
        public void raise_OnWaveSmoothingChanged(WaveSmoothingConfig config)
        {
            OnWaveSmoothingChanged_(config);
        }
        #endregion
        #region Destructor
        /// <summary>
        /// When disposing is true, hx releases the components container and the base Form is
        /// disposed even if that throws. The false path disposes only the base.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    hx();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
        private void hx()
        {
            if (null != components)
            {
                components.Dispose();
            }
        }
        #endregion
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        #region Component Design
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnApply = new System.Windows.Forms.Button();
            this.tipNlMeansSetup = new System.Windows.Forms.ToolTip(this.components);
            this.trkIntensity = new System.Windows.Forms.TrackBar();
            this.numIntensity = new System.Windows.Forms.NumericUpDown();
            this.chkApplySmoothing = new System.Windows.Forms.CheckBox();
            this.chkAutoIntensity = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.trkIntensity)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numIntensity)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(120, 135);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(100, 23);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.UseCompatibleTextRendering = true;
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOk
            // 
            this.btnOk.Enabled = false;
            this.btnOk.Location = new System.Drawing.Point(225, 135);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(100, 23);
            this.btnOk.TabIndex = 6;
            this.btnOk.Text = "&OK";
            this.btnOk.UseCompatibleTextRendering = true;
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnApply
            // 
            this.btnApply.Location = new System.Drawing.Point(200, 95);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(100, 23);
            this.btnApply.TabIndex = 0;
            this.btnApply.Text = "&Apply";
            this.btnApply.UseCompatibleTextRendering = true;
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // trkIntensity
            // 
            this.trkIntensity.AutoSize = false;
            this.trkIntensity.Location = new System.Drawing.Point(20, 66);
            this.trkIntensity.Maximum = 30;
            this.trkIntensity.Minimum = 1;
            this.trkIntensity.Name = "trkIntensity";
            this.trkIntensity.Size = new System.Drawing.Size(200, 30);
            this.trkIntensity.TabIndex = 3;
            this.tipNlMeansSetup.SetToolTip(this.trkIntensity, "Filter Intensity");
            this.trkIntensity.Value = 10;
            this.trkIntensity.Visible = false;
            this.trkIntensity.ValueChanged += new System.EventHandler(this.trkIntensity_ValueChanged);
            // 
            // numIntensity
            // 
            this.numIntensity.DecimalPlaces = 1;
            this.numIntensity.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.numIntensity.Location = new System.Drawing.Point(230, 66);
            this.numIntensity.Maximum = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this.numIntensity.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numIntensity.Name = "numIntensity";
            this.numIntensity.Size = new System.Drawing.Size(70, 19);
            this.numIntensity.TabIndex = 4;
            this.numIntensity.Value = new decimal(new int[] {
            7,
            0,
            0,
            0});
            this.numIntensity.Visible = false;
            this.numIntensity.ValueChanged += new System.EventHandler(this.numIntensity_ValueChanged);
            // 
            // chkApplySmoothing
            // 
            this.chkApplySmoothing.AutoSize = true;
            this.chkApplySmoothing.Location = new System.Drawing.Point(20, 20);
            this.chkApplySmoothing.Name = "chkApplySmoothing";
            this.chkApplySmoothing.Size = new System.Drawing.Size(110, 16);
            this.chkApplySmoothing.TabIndex = 1;
            this.chkApplySmoothing.Text = "Apply Smoothing";
            this.chkApplySmoothing.UseVisualStyleBackColor = true;
            this.chkApplySmoothing.CheckedChanged += new System.EventHandler(this.chkApplySmoothing_CheckedChanged);
            // 
            // chkAutoIntensity
            // 
            this.chkAutoIntensity.AutoSize = true;
            this.chkAutoIntensity.Location = new System.Drawing.Point(30, 45);
            this.chkAutoIntensity.Name = "chkAutoIntensity";
            this.chkAutoIntensity.Size = new System.Drawing.Size(48, 16);
            this.chkAutoIntensity.TabIndex = 2;
            this.chkAutoIntensity.Text = "Auto";
            this.chkAutoIntensity.UseVisualStyleBackColor = true;
            this.chkAutoIntensity.Visible = false;
            this.chkAutoIntensity.CheckedChanged += new System.EventHandler(this.chkAutoIntensity_CheckedChanged);
            // 
            // WaveSmoothingSetup
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(344, 172);
            this.ControlBox = false;
            this.Controls.Add(this.chkAutoIntensity);
            this.Controls.Add(this.chkApplySmoothing);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.numIntensity);
            this.Controls.Add(this.trkIntensity);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WaveSmoothingSetup";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Smooth System Setup";
            ((System.ComponentModel.ISupportInitialize)(this.trkIntensity)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numIntensity)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnApply;
        private System.Windows.Forms.ToolTip tipNlMeansSetup;
        private System.Windows.Forms.TrackBar trkIntensity;
        private System.Windows.Forms.NumericUpDown numIntensity;
        private System.Windows.Forms.CheckBox chkAutoIntensity;
        private System.Windows.Forms.CheckBox chkApplySmoothing;

        #endregion
    }
}
