using System;
using System.ComponentModel;
using System.Drawing;

namespace Caldafen.Image
{
    partial class ColorMapBar
    {
        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.NumericUpDown numUpperLimit;
        private System.Windows.Forms.NumericUpDown numUpperThreshold;
        private System.Windows.Forms.NumericUpDown numLowerLimit;
        private System.Windows.Forms.NumericUpDown numLowerThreshold;
        private System.Windows.Forms.ComboBox cmbColorMap;
        private System.Windows.Forms.CheckBox chkContrastEnhancement;
        private System.Windows.Forms.NumericUpDown numGamma;
        private System.Windows.Forms.PictureBox picColorMapBar;
        private System.Windows.Forms.ToolTip tipColorMapBar;
        private System.Windows.Forms.TrackBar trkAlpha;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    components?.Dispose();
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

        #region コンポーネント デザイナで生成されたコード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.numUpperLimit = new System.Windows.Forms.NumericUpDown();
            this.numUpperThreshold = new System.Windows.Forms.NumericUpDown();
            this.numLowerLimit = new System.Windows.Forms.NumericUpDown();
            this.numLowerThreshold = new System.Windows.Forms.NumericUpDown();
            this.cmbColorMap = new System.Windows.Forms.ComboBox();
            this.chkContrastEnhancement = new System.Windows.Forms.CheckBox();
            this.numGamma = new System.Windows.Forms.NumericUpDown();
            this.picColorMapBar = new System.Windows.Forms.PictureBox();
            this.trkAlpha = new System.Windows.Forms.TrackBar();
            this.tipColorMapBar = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.numUpperLimit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numUpperThreshold)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numLowerLimit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numLowerThreshold)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numGamma)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picColorMapBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trkAlpha)).BeginInit();
            this.SuspendLayout();
            // 
            // numUpperLimit
            // 
            this.numUpperLimit.Location = new System.Drawing.Point(0, 63);
            this.numUpperLimit.Maximum = new decimal(new int[] { 268435456, 1042612833, 542101086, 0 });
            this.numUpperLimit.Minimum = new decimal(new int[] { 268435455, 1042612833, 542101086, -2147483648 });
            this.numUpperLimit.Name = "numUpperLimit";
            this.numUpperLimit.Size = new System.Drawing.Size(100, 19);
            this.numUpperLimit.TabIndex = 3;
            this.numUpperLimit.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.tipColorMapBar.SetToolTip(this.numUpperLimit, "Upper Limit:");
            this.numUpperLimit.Value = new decimal(new int[] { 32767, 0, 0, 0 });
            this.numUpperLimit.ValueChanged += new System.EventHandler(this.numUpperLimit_ValueChanged);
            // 
            // numUpperThreshold
            // 
            this.numUpperThreshold.DecimalPlaces = 2;
            this.numUpperThreshold.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.numUpperThreshold.Location = new System.Drawing.Point(0, 82);
            this.numUpperThreshold.Minimum = new decimal(new int[] { 1, 0, 0, 131072 });
            this.numUpperThreshold.Name = "numUpperThreshold";
            this.numUpperThreshold.Size = new System.Drawing.Size(100, 19);
            this.numUpperThreshold.TabIndex = 4;
            this.numUpperThreshold.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.tipColorMapBar.SetToolTip(this.numUpperThreshold, "Upper Threshold:");
            this.numUpperThreshold.Value = new decimal(new int[] { 100, 0, 0, 0 });
            this.numUpperThreshold.ValueChanged += new System.EventHandler(this.numUpperThreshold_ValueChanged);
            // 
            // numLowerLimit
            // 
            this.numLowerLimit.Location = new System.Drawing.Point(0, 481);
            this.numLowerLimit.Maximum = new decimal(new int[] { 268435455, 1042612833, 542101086, 0 });
            this.numLowerLimit.Minimum = new decimal(new int[] { 268435456, 1042612833, 542101086, -2147483648 });
            this.numLowerLimit.Name = "numLowerLimit";
            this.numLowerLimit.Size = new System.Drawing.Size(100, 19);
            this.numLowerLimit.TabIndex = 7;
            this.numLowerLimit.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.tipColorMapBar.SetToolTip(this.numLowerLimit, "Lower Limit:");
            this.numLowerLimit.ValueChanged += new System.EventHandler(this.numLowerLimit_ValueChanged);
            // 
            // numLowerThreshold
            // 
            this.numLowerThreshold.DecimalPlaces = 2;
            this.numLowerThreshold.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.numLowerThreshold.Location = new System.Drawing.Point(0, 462);
            this.numLowerThreshold.Maximum = new decimal(new int[] { 9999, 0, 0, 131072 });
            this.numLowerThreshold.Name = "numLowerThreshold";
            this.numLowerThreshold.Size = new System.Drawing.Size(100, 19);
            this.numLowerThreshold.TabIndex = 6;
            this.numLowerThreshold.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.tipColorMapBar.SetToolTip(this.numLowerThreshold, "Lower Threshold:");
            this.numLowerThreshold.ValueChanged += new System.EventHandler(this.numLowerThreshold_ValueChanged);
            // 
            // cmbColorMap
            // 
            this.cmbColorMap.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbColorMap.FormattingEnabled = true;
            this.cmbColorMap.Items.AddRange(new object[] { "Gray", "8 Colors", "Gradation" });
            this.cmbColorMap.Location = new System.Drawing.Point(0, 0);
            this.cmbColorMap.Name = "cmbColorMap";
            this.cmbColorMap.Size = new System.Drawing.Size(100, 20);
            this.cmbColorMap.TabIndex = 0;
            this.tipColorMapBar.SetToolTip(this.cmbColorMap, "Color Map Type");
            this.cmbColorMap.SelectedIndexChanged += new System.EventHandler(this.cmbColorMap_SelectedIndexChanged);
            // 
            // chkContrastEnhancement
            // 
            this.chkContrastEnhancement.Appearance = System.Windows.Forms.Appearance.Button;
            this.chkContrastEnhancement.BackColor = System.Drawing.Color.LightGray;
            this.chkContrastEnhancement.Location = new System.Drawing.Point(0, 39);
            this.chkContrastEnhancement.Name = "chkContrastEnhancement";
            this.chkContrastEnhancement.Size = new System.Drawing.Size(100, 24);
            this.chkContrastEnhancement.TabIndex = 2;
            this.chkContrastEnhancement.Text = "Manual";
            this.chkContrastEnhancement.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.tipColorMapBar.SetToolTip(this.chkContrastEnhancement, "Contrast Enhancement");
            this.chkContrastEnhancement.UseCompatibleTextRendering = true;
            this.chkContrastEnhancement.UseVisualStyleBackColor = false;
            this.chkContrastEnhancement.CheckedChanged += new System.EventHandler(this.chkContrastEnhancement_CheckedChanged);
            // 
            // numGamma
            // 
            this.numGamma.DecimalPlaces = 1;
            this.numGamma.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.numGamma.Location = new System.Drawing.Point(0, 20);
            this.numGamma.Maximum = new decimal(new int[] { 3, 0, 0, 0 });
            this.numGamma.Minimum = new decimal(new int[] { 5, 0, 0, 65536 });
            this.numGamma.Name = "numGamma";
            this.numGamma.Size = new System.Drawing.Size(100, 19);
            this.numGamma.TabIndex = 1;
            this.numGamma.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.tipColorMapBar.SetToolTip(this.numGamma, "Gamma:");
            this.numGamma.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.numGamma.ValueChanged += new System.EventHandler(this.numGamma_ValueChanged);
            // 
            // picColorMapBar
            // 
            this.picColorMapBar.Location = new System.Drawing.Point(30, 101);
            this.picColorMapBar.Name = "picColorMapBar";
            this.picColorMapBar.Size = new System.Drawing.Size(70, 361);
            this.picColorMapBar.TabIndex = 8;
            this.picColorMapBar.TabStop = false;
            this.tipColorMapBar.SetToolTip(this.picColorMapBar, "Color Map Bar");
            this.picColorMapBar.Paint += new System.Windows.Forms.PaintEventHandler(this.picColorMapBar_Paint);
            this.picColorMapBar.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picColorMapBar_MouseDown);
            this.picColorMapBar.MouseMove += new System.Windows.Forms.MouseEventHandler(this.picColorMapBar_MouseMove);
            this.picColorMapBar.MouseUp += new System.Windows.Forms.MouseEventHandler(this.picColorMapBar_MouseUp);
            // 
            // trkAlpha
            // 
            this.trkAlpha.AutoSize = false;
            this.trkAlpha.Location = new System.Drawing.Point(0, 101);
            this.trkAlpha.Maximum = 100;
            this.trkAlpha.Name = "trkAlpha";
            this.trkAlpha.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.trkAlpha.Size = new System.Drawing.Size(30, 361);
            this.trkAlpha.TabIndex = 5;
            this.tipColorMapBar.SetToolTip(this.trkAlpha, "Alpha Bar");
            this.trkAlpha.Value = 100;
            this.trkAlpha.ValueChanged += new System.EventHandler(this.trkAlpha_ValueChanged);
            // 
            // ColorMapBar
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.trkAlpha);
            this.Controls.Add(this.picColorMapBar);
            this.Controls.Add(this.numGamma);
            this.Controls.Add(this.chkContrastEnhancement);
            this.Controls.Add(this.cmbColorMap);
            this.Controls.Add(this.numLowerThreshold);
            this.Controls.Add(this.numLowerLimit);
            this.Controls.Add(this.numUpperThreshold);
            this.Controls.Add(this.numUpperLimit);
            this.Name = "ColorMapBar";
            this.Size = new System.Drawing.Size(100, 500);
            this.Load += new System.EventHandler(this.ColorMapBar_Load);
            this.Layout += new System.Windows.Forms.LayoutEventHandler(this.ColorMapBar_Layout);
            ((System.ComponentModel.ISupportInitialize)(this.numUpperLimit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numUpperThreshold)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numLowerLimit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numLowerThreshold)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numGamma)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picColorMapBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trkAlpha)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
