using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DaldeRex;

namespace Caldafen.Image
{
    /// <summary>
    /// グラフの不透明度（%）の設定ダイアログ。値を変えるたびに通知し、キャンセルで元の値に戻します。
    /// </summary>
    public class GraphOpacitySetup : Form
    {
        /// <summary>
        /// 不透明度の範囲（%）
        /// </summary>
        public static readonly DaldeRex.Range graphOpacityRange = new DaldeRex.Range(0, 100);

        private TrackBar trkOpacity;
        private NumericUpDown numOpacity;
        private Button btnOk;
        private Button btnCancel;
        private ToolTip tipGraphOpacitySetup;

        private GraphOpacityChangedEventHandler OnGraphOpacityChanged_;

        /// <summary>
        /// 開いたときの不透明度（キャンセルで戻す値）
        /// </summary>
        private int initialOpacity;

        /// <summary>
        /// True while the controls are set in code, so their ValueChanged handlers neither update
        /// each other nor call the callback.
        /// </summary>
        private bool onlyViewUpdate;

        public GraphOpacitySetup([In] int opacity, [In] GraphOpacityChangedEventHandler OnGraphOpacityChangedHandler)
        {
            bool success = false;
            try
            {
                OnGraphOpacityChanged_ = OnGraphOpacityChangedHandler;
                initialOpacity = opacity;

                // Set before InitializeComponent because setting Minimum, Maximum and Value below
                // raises ValueChanged.
                onlyViewUpdate = true;
                InitializeComponent();
                trkOpacity.Minimum = graphOpacityRange.Lower;
                trkOpacity.Maximum = graphOpacityRange.Upper;
                numOpacity.Minimum = graphOpacityRange.Lower;
                numOpacity.Maximum = graphOpacityRange.Upper;
                // Limit keeps the value inside 0..100; a TrackBar Value outside Minimum..Maximum
                // throws.
                trkOpacity.Value = graphOpacityRange.Limit(opacity);
                numOpacity.Value = trkOpacity.Value;
                onlyViewUpdate = false;

                success = true;
            }
            finally
            {
                // If construction throws, the form is disposed before the exception leaves the
                // constructor.
                if (!success)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// トラックバーで不透明度を変えたとき
        /// </summary>
        private void trkOpacity_ValueChanged([In] object sender, [In] EventArgs e)
        {
            if (!onlyViewUpdate)
            {
                onlyViewUpdate = true;
                numOpacity.Value = trkOpacity.Value;
                onlyViewUpdate = false;
                // The callback runs after both controls agree, so listeners get the value the
                // dialog shows.
                OnGraphOpacityChanged_(trkOpacity.Value);
            }
        }

        /// <summary>
        /// 数値ボックスで不透明度を変えたとき
        /// </summary>
        private void numOpacity_ValueChanged([In] object sender, [In] EventArgs e)
        {
            if (!onlyViewUpdate)
            {
                onlyViewUpdate = true;
                // NumericUpDown holds a decimal; its range equals the track bar's, so the cast
                // always fits.
                trkOpacity.Value = (int)numOpacity.Value;
                onlyViewUpdate = false;
                OnGraphOpacityChanged_(trkOpacity.Value);
            }
        }

        private void btnOk_Click([In] object sender, [In] EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// キャンセルしたら開いたときの値に戻す。
        /// </summary>
        private void btnCancel_Click([In] object sender, [In] EventArgs e)
        {
            // Every intermediate value has already been sent to the callback, so Cancel must send
            // the opening value again.
            OnGraphOpacityChanged_(initialOpacity);
            DialogResult = DialogResult.Cancel;
            Close();
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.trkOpacity = new System.Windows.Forms.TrackBar();
            this.numOpacity = new System.Windows.Forms.NumericUpDown();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tipGraphOpacitySetup = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.trkOpacity)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numOpacity)).BeginInit();
            this.SuspendLayout();
            // 
            // trkOpacity
            // 
            this.trkOpacity.AutoSize = false;
            this.trkOpacity.Location = new System.Drawing.Point(20, 20);
            this.trkOpacity.Name = "trkOpacity";
            this.trkOpacity.Size = new System.Drawing.Size(200, 30);
            this.trkOpacity.TabIndex = 0;
            this.trkOpacity.TickFrequency = 10;
            this.tipGraphOpacitySetup.SetToolTip(this.trkOpacity, "Graph Opacity");
            this.trkOpacity.ValueChanged += new System.EventHandler(this.trkOpacity_ValueChanged);
            // 
            // numOpacity
            // 
            this.numOpacity.Location = new System.Drawing.Point(230, 20);
            this.numOpacity.Name = "numOpacity";
            this.numOpacity.Size = new System.Drawing.Size(70, 19);
            this.numOpacity.TabIndex = 1;
            this.numOpacity.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.tipGraphOpacitySetup.SetToolTip(this.numOpacity, "Graph Opacity: Percentage");
            this.numOpacity.ValueChanged += new System.EventHandler(this.numOpacity_ValueChanged);
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(225, 65);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(100, 23);
            this.btnOk.TabIndex = 3;
            this.btnOk.Text = "&OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(120, 65);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(100, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // GraphOpacitySetup
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(344, 100);
            this.ControlBox = false;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.numOpacity);
            this.Controls.Add(this.trkOpacity);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "GraphOpacitySetup";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Graph Opacity Setup";
            ((System.ComponentModel.ISupportInitialize)(this.trkOpacity)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numOpacity)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
