/*
 * Shows a fixed dialog where the user sets a sigma and a signal-to-noise ratio and pushes both to
 * listeners. The constructor stores the caller's handler, builds the controls and applies the
 * shared ViewFeature settings. Each Apply click reads both spinners, raises the change delegate
 * and enables OK. OK and Cancel only set the dialog result and close, so values reach listeners
 * only through Apply.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Caldafen.ImageProcess {
	using Image;

	public class WienerFilterSetup : Form {
		private NumericUpDown numSnRatio;
		private Label lblSnRatio;
		private Label lblSigma;
		private NumericUpDown numSigma;
		private Button btnApply;
		private Button btnCancel;
		private ToolTip tipWienerFilterSetup;
		private Button btnOk;
		/// <summary>
		/// Holds the constructor's handler; the event's add combines further handlers onto it, so
		/// all of them run on Apply.
		/// </summary>
		private WienerFilterChangedEventHandler OnWienerFilterChanged_;
		private System.ComponentModel.IContainer components;

		public WienerFilterSetup(
			[In]        WienerFilterChangedEventHandler OnWienerFilterChangedHandler) : base() {

			// If anything fails after the base form exists, the half-built dialog is disposed
			// before the exception is rethrown.
			try {
				this.OnWienerFilterChanged_ = OnWienerFilterChangedHandler;

				this.InitializeComponent();

				ViewFeature.numSigma.Set(this.numSigma, this.tipWienerFilterSetup);
				ViewFeature.numSnRatio.Set(this.numSnRatio, this.tipWienerFilterSetup);
			} catch {
				this.Dispose(true);
				throw;
			}
		}

		public event WienerFilterChangedEventHandler OnWienerFilterChanged {
			add {
				this.OnWienerFilterChanged_ = (WienerFilterChangedEventHandler)Delegate.Combine(this.OnWienerFilterChanged_, value);
			}
			remove {
				this.OnWienerFilterChanged_ = (WienerFilterChangedEventHandler)Delegate.Remove(this.OnWienerFilterChanged_, value);
			}
		}

		public void raise_OnWienerFilterChanged(
			[In]        double sigma,
			[In]        double snRatio) {

			this.OnWienerFilterChanged_(sigma, snRatio);
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				try {
					if (this.components != null) {
						this.components.Dispose();
					}
				} finally {
					// Placed in finally so the base form is disposed even when disposing the
					// components throws.
					base.Dispose(true);
				}
			} else {
				base.Dispose(false);
			}
		}

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.numSnRatio = new NumericUpDown();
			this.lblSnRatio = new Label();
			this.lblSigma = new Label();
			this.numSigma = new NumericUpDown();
			this.btnApply = new Button();
			this.btnCancel = new Button();
			this.btnOk = new Button();
			this.tipWienerFilterSetup = new ToolTip(this.components);
			((System.ComponentModel.ISupportInitialize)(this.numSnRatio)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numSigma)).BeginInit();
			this.SuspendLayout();
			this.numSnRatio.DecimalPlaces = 2;
			this.numSnRatio.Increment = new decimal(new int[] { 1, 0, 0, 131072 });
			this.numSnRatio.Location = new System.Drawing.Point(170, 44);
			this.numSnRatio.Maximum = new decimal(new int[] { 2, 0, 0, 0 });
			this.numSnRatio.Minimum = new decimal(new int[] { 1, 0, 0, 131072 });
			this.numSnRatio.Name = "numSnRatio";
			this.numSnRatio.Size = new System.Drawing.Size(60, 19);
			this.numSnRatio.TabIndex = 4;
			this.numSnRatio.Value = new decimal(new int[] { 1, 0, 0, 131072 });
			this.lblSnRatio.AutoSize = true;
			this.lblSnRatio.Location = new System.Drawing.Point(25, 46);
			this.lblSnRatio.Name = "lblSnRatio";
			this.lblSnRatio.Size = new System.Drawing.Size(53, 12);
			this.lblSnRatio.TabIndex = 3;
			this.lblSnRatio.Text = "&S&N Ratio:";
			this.lblSigma.AutoSize = true;
			this.lblSigma.Location = new System.Drawing.Point(25, 22);
			this.lblSigma.Name = "lblSigma";
			this.lblSigma.Size = new System.Drawing.Size(34, 12);
			this.lblSigma.TabIndex = 1;
			this.lblSigma.Text = "σ(&S):";
			this.numSigma.DecimalPlaces = 2;
			this.numSigma.Increment = new decimal(new int[] { 1, 0, 0, 131072 });
			this.numSigma.Location = new System.Drawing.Point(170, 20);
			this.numSigma.Maximum = new decimal(new int[] { 50, 0, 0, 0 });
			this.numSigma.Minimum = new decimal(new int[] { 1, 0, 0, 65536 });
			this.numSigma.Name = "numSigma";
			this.numSigma.Size = new System.Drawing.Size(60, 19);
			this.numSigma.TabIndex = 2;
			this.numSigma.Value = new decimal(new int[] { 1, 0, 0, 0 });
			this.btnApply.Location = new System.Drawing.Point(135, 73);
			this.btnApply.Name = "btnApply";
			this.btnApply.Size = new System.Drawing.Size(100, 23);
			this.btnApply.TabIndex = 0;
			this.btnApply.Text = "&Apply";
			this.btnApply.UseCompatibleTextRendering = true;
			this.btnApply.UseVisualStyleBackColor = true;
			this.btnApply.Click += new EventHandler(this.btnApply_Click);
			this.btnCancel.Location = new System.Drawing.Point(40, 115);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(100, 23);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "&Cancel";
			this.btnCancel.UseCompatibleTextRendering = true;
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
			this.btnOk.Enabled = false;
			this.btnOk.Location = new System.Drawing.Point(145, 115);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(100, 23);
			this.btnOk.TabIndex = 6;
			this.btnOk.Text = "&OK";
			this.btnOk.UseCompatibleTextRendering = true;
			this.btnOk.UseVisualStyleBackColor = true;
			this.btnOk.Click += new EventHandler(this.btnOk_Click);
			this.AutoScaleMode = AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(264, 152);
			this.ControlBox = false;
			this.Controls.Add(this.numSnRatio);
			this.Controls.Add(this.lblSnRatio);
			this.Controls.Add(this.lblSigma);
			this.Controls.Add(this.numSigma);
			this.Controls.Add(this.btnApply);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WienerFilterSetup";
			this.ShowIcon = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Sharpness3";
			((System.ComponentModel.ISupportInitialize)(this.numSnRatio)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numSigma)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void btnApply_Click(
			[In]        object sender,
			[In]        EventArgs e) {

			Cursor current = Cursor.Current;

			// The wait cursor stays up while the handlers run synchronously and is restored
			// afterwards.
			Cursor.Current = Cursors.WaitCursor;
			//------------------|
			decimal snRatio;
			decimal sigma;
			snRatio = this.numSnRatio.Value;
			sigma = this.numSigma.Value;
			// The decimal values are converted to double, and sigma is passed first to match the
			// raise method's parameter order.
			this.raise_OnWienerFilterChanged((double)sigma, (double)snRatio);
			//------------------|
			Cursor.Current = current;

			// OK stays disabled until Apply has run at least once, so the dialog cannot close with
			// OK before any values have been sent.
			this.btnOk.Enabled = true;
		}

		private void btnOk_Click(
			[In]        object sender,
			[In]        EventArgs e) {

			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void btnCancel_Click(
			[In]        object sender,
			[In]        EventArgs e) {

			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private abstract class ViewFeature {
			public static readonly NumericUpDownFeature
				numSigma = new NumericUpDownFeature(new DaldeRex.RangeD(0.1, 50.0), 0.01, 2),
				numSnRatio = new NumericUpDownFeature(new DaldeRex.RangeD(1.0 / 1000, 1.0), 0.01, 3);
		}
	}
}
