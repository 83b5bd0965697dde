/*
 * Shows a fixed dialog for choosing a sharpness intensity between 0.001 and 0.1, with a track bar
 * and a numeric box that mirror each other. The onlyViewUpdate flag is raised while one control
 * writes to the other, so the second control's ValueChanged handler does not write back. Apply
 * sends the numeric value to the callback given to the constructor and enables OK. OK or Cancel
 * sets DialogResult and closes the dialog.
 */
using DaldeRex;
using Caldafen.Image;
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Caldafen.ImageProcess
{
    public partial class SharpnessSetup : Form
    {
        private TrackBar trkIntensity;
        private NumericUpDown numIntensity;
        private Button btnApply;
        private Button btnOk;
        private ToolTip tipSharpnessSetup;
        private Button btnCancel;

        /// <summary>
        /// The callback from the constructor, which raise_OnIntensityChanged invokes with the
        /// numeric box's current value.
        /// </summary>
        private IntensityChangedEventHandler OnIntensityChanged_;



        private bool onlyViewUpdate = PrivateDefault.onlyViewUpdate;

        public SharpnessSetup([In] IntensityChangedEventHandler OnIntensityChangedHandler)
        {
            // Starting value 0.005; it replaces the value set in the designer code.
            const double initIntensity = ViewFeature.defaultIntensity;

            bool success = false;
            try
            {
                OnIntensityChanged_ = OnIntensityChangedHandler;

                // The flag stays false while the designer code builds the controls and hooks up
                // their handlers.
                onlyViewUpdate = false;
                InitializeComponent();

                // While the flag is true, the Set calls and Value assignments below do not make
                // the two controls copy values across.
                onlyViewUpdate = true;
                {
                    ViewFeature.numIntenisty.Set(numIntensity, tipSharpnessSetup);
                    ViewFeature.trkIntensity.Set(trkIntensity);

                    decimal initIntensity2 = (decimal)initIntensity;
                    numIntensity.Value = initIntensity2;
                    ViewFeature.trkIntensity.SetValue(trkIntensity, ViewFeature.defaultIntensity);
                }
                onlyViewUpdate = false;

                success = true;
            }
            finally
            {
                // If any setup step throws, success is still false and the form is disposed before
                // the exception leaves the constructor.
                if (!success)
                {
                    base.Dispose(true);
                }
            }

        }

        /// <summary>
        /// Intensityをトラックバーで変更したら発生するイベントハンドラ。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void trkIntensity_ValueChanged([In] object sender, [In] EventArgs e)
        {
            // Skipped while the numeric box is updating the track bar, so the change does not echo
            // back.
            if (!onlyViewUpdate)
            {
                onlyViewUpdate = true;
                {
                    double value =
                         ViewFeature.trkIntensity.GetValue(trkIntensity);
                    // The track bar's position is turned into an intensity value and then written
                    // into the numeric box.
                    decimal dec = (decimal)value;
                    numIntensity.Value = dec;

                }
                onlyViewUpdate = false;

            }
        }

        /// <summary>
        /// Intensityを数値Boxで変更した場合に発生するイベントハンドラ。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void numIntensity_ValueChanged([In] object sender, [In] EventArgs e)
        {
            if (!onlyViewUpdate)
            {
                onlyViewUpdate = true;
                {
                    decimal dec = numIntensity.Value;
                    double value = (double)dec;
                    // The typed value is converted to a track bar position through the same
                    // ViewFeature object.
                    ViewFeature.trkIntensity.SetValue(trkIntensity, value);
                }
                onlyViewUpdate = false;

            }

        }

        /// <summary>
        /// Intensity Changedボタンを押した時に発生するイベントハンドラ。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnApply_Click([In] object sender, [In] EventArgs e)
        {
            Cursor current = Cursor.Current;
            // The wait cursor is shown while the callback runs and the earlier cursor is restored
            // afterwards.
            Cursor.Current = Cursors.WaitCursor;
            decimal dec = numIntensity.Value;
            double value = (double)dec;
            raise_OnIntensityChanged(value);
            Cursor.Current = current;
            // OK can be pressed only after Apply has run at least once.
            btnOk.Enabled = true;
        }


        /// <summary>
        /// Intensity　Setupをキャンセルした時に発生するイベントハンドラ。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click([In] object sender, [In] EventArgs e)
        {
            // Closing with Cancel tells the caller to discard the settings.
            DialogResult = DialogResult.Cancel;
            Close();
        }
        /// <summary>
        /// Intensity Setupを確定する時に発生するイベントハンドラ。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_Click([In] object sender, [In] EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// 既存 Disposeのオーバライド
        /// </summary>
        /// <param name="disposing"></param>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // On explicit disposal the designer container is released first; the finally then
            // calls base.Dispose(true), and the return keeps base.Dispose(false) from running as
            // well.
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                    return;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            base.Dispose(false);
        }


        /// <summary>
        /// 設計者サポートに必要なメソッドです。コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.trkIntensity = new System.Windows.Forms.TrackBar();
            this.numIntensity = new System.Windows.Forms.NumericUpDown();
            this.btnApply = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tipSharpnessSetup = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.trkIntensity)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numIntensity)).BeginInit();
            this.SuspendLayout();
            // 
            // trkIntensity
            // 
            this.trkIntensity.AutoSize = false;
            this.trkIntensity.Location = new System.Drawing.Point(20, 20);
            this.trkIntensity.Name = "trkIntensity";
            this.trkIntensity.Size = new System.Drawing.Size(200, 30);
            this.trkIntensity.TabIndex = 0;
            this.tipSharpnessSetup.SetToolTip(this.trkIntensity, "Filter Intensity");
            this.trkIntensity.ValueChanged += new System.EventHandler(this.trkIntensity_ValueChanged);
            // 
            // numIntensity
            // 
            this.numIntensity.DecimalPlaces = 1;
            this.numIntensity.Location = new System.Drawing.Point(230, 20);
            this.numIntensity.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.numIntensity.Name = "numIntensity";
            this.numIntensity.Size = new System.Drawing.Size(70, 19);
            this.numIntensity.TabIndex = 1;
            this.numIntensity.Value = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.numIntensity.ValueChanged += new System.EventHandler(this.numIntensity_ValueChanged);
            // 
            // btnApply
            // 
            this.btnApply.Location = new System.Drawing.Point(200, 50);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(100, 23);
            this.btnApply.TabIndex = 2;
            this.btnApply.Text = "&Apply";
            this.btnApply.UseCompatibleTextRendering = true;
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // btnOk
            // 
            this.btnOk.Enabled = false;
            this.btnOk.Location = new System.Drawing.Point(225, 95);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(100, 23);
            this.btnOk.TabIndex = 4;
            this.btnOk.Text = "&OK";
            this.btnOk.UseCompatibleTextRendering = true;
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(120, 95);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(100, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.UseCompatibleTextRendering = true;
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // SharpnessSetup
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(344, 132);
            this.ControlBox = false;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.numIntensity);
            this.Controls.Add(this.trkIntensity);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "SharpnessSetup";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Sharpness1 Setup";
            ((System.ComponentModel.ISupportInitialize)(this.trkIntensity)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numIntensity)).EndInit();
            this.ResumeLayout(false);

        }
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private IContainer components;



        /// <summary>
        /// The add and remove accessors merge into and split out of the same field that the
        /// constructor sets.
        /// </summary>
        private event IntensityChangedEventHandler OnIntensityChanged
        {
            [param: In]
            add
            {
                OnIntensityChanged_ = (IntensityChangedEventHandler)Delegate.Combine(OnIntensityChanged_, value);
            }
            [param: In]
            remove
            {
                OnIntensityChanged_ = (IntensityChangedEventHandler)Delegate.Remove(OnIntensityChanged_, value);
            }
        }

        private void raise_OnIntensityChanged([In] double intensity)
        {
            // Invokes every handler combined into the field with the chosen intensity.
            OnIntensityChanged_.Invoke(intensity);
        }

        //
        // デフォルト設定 
        //
        private abstract class ViewFeature
        {

            /// <summary>
            /// The dialog's starting intensity, inside the 0.001–0.1 range below.
            /// </summary>
            public const double defaultIntensity =
                0.005;

            /// <summary>
            /// Sets the numeric box's range to 0.001–0.1; the three-decimal argument is the only
            /// one that differs from the designer's DecimalPlaces of 1.
            /// </summary>
            public static readonly NumericUpDownFeature numIntenisty =
                new NumericUpDownFeature(new RangeD(0.001, 0.1), 0.001, 3);

            /// <summary>
            /// Built from the numeric box's feature, so track bar positions map onto the same
            /// intensity range.
            /// </summary>
            public static readonly TrackBarFeature trkIntensity =
                new TrackBarFeature(numIntenisty);
        }

        private abstract class PrivateDefault
        {
            /// <summary>
            /// Initial state of the guard flag: views are not being synced.
            /// </summary>
            public const bool onlyViewUpdate = false;
        }



    }//class
}//namespace
