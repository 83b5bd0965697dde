/*
 * A dialog that collects a window size, a sigma and an iteration count for iterative sharpening
 * and passes them to a handler. The handler given to the constructor becomes the first subscriber
 * of the event. Apply reads the controls and invokes the handler, and only then enables OK. OK and
 * Cancel only set DialogResult and close the dialog.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Caldafen.ImageProcess {
	using Image;

	/// <summary>
	/// Sharpness2(繰り返し鮮鋭化)の窓サイズ・σ・繰り返し回数の設定ダイアログ。
	/// </summary>
	public class IterativeSharpnessSetup : Form {
		private Label lblWindowSize;
		private ComboBox cmbWindowSize;
		private Label lblSigma;
		private NumericUpDown numSigma;
		private Label lblIterationCount;
		private NumericUpDown numIterationCount;
		private Button btnApply;
		private Button btnCancel;
		private ToolTip tipIterativeSharpnessSetup;
		private Button btnOk;
		private IterativeSharpnessChangedEventHandler OnIterativeSharpnessChanged_;
		private System.ComponentModel.IContainer components;

		public IterativeSharpnessSetup(
			[In]        IterativeSharpnessChangedEventHandler OnIterativeSharpnessChangedHandler) : base() {

			// On failure the half-built form is disposed before the exception is rethrown, so
			// controls already created are released.
			try {
				this.OnIterativeSharpnessChanged_ = OnIterativeSharpnessChangedHandler;

				this.InitializeComponent();

				// Index 1 is the second item, 5x5.
				this.cmbWindowSize.SelectedIndex = ViewFeature.defaultIndexOfWindowSize;
				ViewFeature.numSigma.Set(this.numSigma, this.tipIterativeSharpnessSetup);
				ViewFeature.numIterationCount.Set(this.numIterationCount, this.tipIterativeSharpnessSetup);
			} catch {
				this.Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// Handlers are combined onto the same field the constructor filled, so they run after the
		/// constructor's handler.
		/// </summary>
		public event IterativeSharpnessChangedEventHandler OnIterativeSharpnessChanged {
			add {
				this.OnIterativeSharpnessChanged_ = (IterativeSharpnessChangedEventHandler)Delegate.Combine(this.OnIterativeSharpnessChanged_, value);
			}
			remove {
				this.OnIterativeSharpnessChanged_ = (IterativeSharpnessChangedEventHandler)Delegate.Remove(this.OnIterativeSharpnessChanged_, value);
			}
		}

		public void raise_OnIterativeSharpnessChanged(
			[In]        WindowSize windowSize,
			[In]        double sigma,
			[In]        int iterationCount) {

			this.OnIterativeSharpnessChanged_(windowSize, sigma, iterationCount);
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				// components is disposed inside try so that base.Dispose still runs if it throws.
				try {
					if (this.components != null) {
						this.components.Dispose();
					}
				} finally {
					base.Dispose(true);
				}
			} else {
				base.Dispose(false);
			}
		}

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.lblWindowSize = new Label();
			this.cmbWindowSize = new ComboBox();
			this.lblSigma = new Label();
			this.numSigma = new NumericUpDown();
			this.lblIterationCount = new Label();
			this.numIterationCount = new NumericUpDown();
			this.btnApply = new Button();
			this.btnCancel = new Button();
			this.btnOk = new Button();
			this.tipIterativeSharpnessSetup = new ToolTip(this.components);
			((System.ComponentModel.ISupportInitialize)(this.numSigma)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numIterationCount)).BeginInit();
			this.SuspendLayout();
			this.lblWindowSize.AutoSize = true;
			this.lblWindowSize.Location = new System.Drawing.Point(25, 22);
			this.lblWindowSize.Name = "lblWindowSize";
			this.lblWindowSize.Size = new System.Drawing.Size(70, 12);
			this.lblWindowSize.TabIndex = 1;
			this.lblWindowSize.Text = "&Window Size:";
			this.cmbWindowSize.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbWindowSize.FormattingEnabled = true;
			this.cmbWindowSize.Items.AddRange(new object[] {
				"3x3",
				"5x5",
				"7x7",
				"9x9",
				"11x11",
				"13x13",
				"15x15",
				"17x17",
				"19x19",
				"21x21",
				"23x23",
				"25x25",
				"27x27",
				"29x29",
				"31x31",
				"33x33",
				"35x35",
				"37x37",
				"39x39",
				"41x41",
				"43x43",
				"45x45",
				"47x47",
				"49x49"});
			this.cmbWindowSize.Location = new System.Drawing.Point(150, 19);
			this.cmbWindowSize.Name = "cmbWindowSize";
			this.cmbWindowSize.Size = new System.Drawing.Size(80, 20);
			this.cmbWindowSize.TabIndex = 2;
			this.lblSigma.AutoSize = true;
			this.lblSigma.Location = new System.Drawing.Point(25, 46);
			this.lblSigma.Name = "lblSigma";
			this.lblSigma.Size = new System.Drawing.Size(34, 12);
			this.lblSigma.TabIndex = 3;
			this.lblSigma.Text = "σ(&S):";
			this.numSigma.Location = new System.Drawing.Point(170, 44);
			this.numSigma.Name = "numSigma";
			this.numSigma.Size = new System.Drawing.Size(60, 19);
			this.numSigma.TabIndex = 4;
			this.numSigma.Value = new decimal(new int[] { 1, 0, 0, 0 });
			this.lblIterationCount.AutoSize = true;
			this.lblIterationCount.Location = new System.Drawing.Point(25, 70);
			this.lblIterationCount.Name = "lblIterationCount";
			this.lblIterationCount.Size = new System.Drawing.Size(90, 12);
			this.lblIterationCount.TabIndex = 5;
			this.lblIterationCount.Text = "&Iteration Count:";
			this.numIterationCount.Location = new System.Drawing.Point(170, 68);
			this.numIterationCount.Name = "numIterationCount";
			this.numIterationCount.Size = new System.Drawing.Size(60, 19);
			this.numIterationCount.TabIndex = 6;
			this.numIterationCount.Value = new decimal(new int[] { 5, 0, 0, 0 });
			this.btnApply.Location = new System.Drawing.Point(135, 97);
			this.btnApply.Name = "btnApply";
			this.btnApply.Size = new System.Drawing.Size(100, 23);
			this.btnApply.TabIndex = 0;
			this.btnApply.Text = "&Apply";
			this.btnApply.UseCompatibleTextRendering = true;
			this.btnApply.UseVisualStyleBackColor = true;
			this.btnApply.Click += new EventHandler(this.btnApply_Click);
			this.btnCancel.Location = new System.Drawing.Point(40, 139);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(100, 23);
			this.btnCancel.TabIndex = 7;
			this.btnCancel.Text = "&Cancel";
			this.btnCancel.UseCompatibleTextRendering = true;
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
			this.btnOk.Enabled = false;
			this.btnOk.Location = new System.Drawing.Point(145, 139);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(100, 23);
			this.btnOk.TabIndex = 8;
			this.btnOk.Text = "&OK";
			this.btnOk.UseCompatibleTextRendering = true;
			this.btnOk.UseVisualStyleBackColor = true;
			this.btnOk.Click += new EventHandler(this.btnOk_Click);
			this.AutoScaleMode = AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(264, 176);
			this.ControlBox = false;
			this.Controls.Add(this.lblWindowSize);
			this.Controls.Add(this.cmbWindowSize);
			this.Controls.Add(this.lblSigma);
			this.Controls.Add(this.numSigma);
			this.Controls.Add(this.lblIterationCount);
			this.Controls.Add(this.numIterationCount);
			this.Controls.Add(this.btnApply);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "IterativeSharpnessSetup";
			this.ShowIcon = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Sharpness2";
			((System.ComponentModel.ISupportInitialize)(this.numSigma)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numIterationCount)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void btnApply_Click(
			[In]        object sender,
			[In]        EventArgs e) {

			Cursor current = Cursor.Current;

			Cursor.Current = Cursors.WaitCursor;
			//------------------|
			int windowSize = this.cmbWindowSize.SelectedIndex * 2 + 3;
			decimal sigma = this.numSigma.Value;
			decimal iterationCount = this.numIterationCount.Value;
			// The items run 3x3, 5x5 and so on, so the window size is index times 2 plus 3; for
			// example, index 4 gives 11. The (int) cast drops any fraction of the iteration count.
			this.raise_OnIterativeSharpnessChanged((WindowSize)windowSize, (double)sigma, (int)iterationCount);
			//------------------|
			Cursor.Current = current;

			// OK stays disabled until Apply has run once, so closing with OK happens only after
			// the handler has received values.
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

		/// <summary>
		/// Holds the default combo selection and the settings that the constructor applies to the
		/// two NumericUpDown controls: sigma from 0.1 to 50 and iteration count from 1 to 100.
		/// </summary>
		private abstract class ViewFeature {
			public const int
				defaultIndexOfWindowSize = 1;
			public static readonly NumericUpDownFeature
				numSigma = new NumericUpDownFeature(new DaldeRex.RangeD(0.1, 50.0), 0.01, 2),
				numIterationCount = new NumericUpDownFeature(new DaldeRex.RangeD(1.0, 100.0), 1.0, 0);
		}
	}
}
