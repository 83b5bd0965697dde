/*
 * Shows a fixed dialog for choosing an odd square window size from 3x3 to 49x49 and reports the
 * choice through a single change delegate. The constructor stores the caller's handler, builds the
 * list and preselects index 3, which is shown as 9x9. Apply turns the selected index into a side
 * length, raises the delegate and then enables OK. OK and Cancel only set the dialog result and
 * close.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Caldafen.ImageProcess {
	public class WindowSizeSetup : Form {
		private Label lblWindowSize;
		private ComboBox cmbWindowSize;
		private Button btnCancel;
		private Button btnApply;
		private ToolTip tipWindowSizeSetup;
		private Button btnOk;
		/// <summary>
		/// The event that wraps this field is private, so outside callers can supply a handler only
		/// through the constructor.
		/// </summary>
		private WindowSizeChangedEventHandler OnWindowSizeChanged_;
		private System.ComponentModel.IContainer components;

		public WindowSizeSetup(
			[In]        WindowSizeChangedEventHandler OnWindowSizeChangedHandler) : base() {

			try {
				this.OnWindowSizeChanged_ = OnWindowSizeChangedHandler;

				this.InitializeComponent();

				// This is set after InitializeComponent because the list items are added there.
				this.cmbWindowSize.SelectedIndex = ViewFeature.defaultIndexOfWindowSize;
			} catch {
				this.Dispose(true);
				throw;
			}
		}

		private event WindowSizeChangedEventHandler OnWindowSizeChanged {
			add {
				this.OnWindowSizeChanged_ = (WindowSizeChangedEventHandler)Delegate.Combine(this.OnWindowSizeChanged_, value);
			}
			remove {
				this.OnWindowSizeChanged_ = (WindowSizeChangedEventHandler)Delegate.Remove(this.OnWindowSizeChanged_, value);
			}
		}

		private void raise_OnWindowSizeChanged(
			[In]        WindowSize windowSize) {

			this.OnWindowSizeChanged_(windowSize);
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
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
			this.btnCancel = new Button();
			this.btnOk = new Button();
			this.btnApply = new Button();
			this.tipWindowSizeSetup = new ToolTip(this.components);
			this.SuspendLayout();
			this.lblWindowSize.AutoSize = true;
			this.lblWindowSize.Location = new System.Drawing.Point(20, 23);
			this.lblWindowSize.Name = "lblWindowSize";
			this.lblWindowSize.Size = new System.Drawing.Size(70, 12);
			this.lblWindowSize.TabIndex = 0;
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
			this.cmbWindowSize.Location = new System.Drawing.Point(100, 20);
			this.cmbWindowSize.Name = "cmbWindowSize";
			this.cmbWindowSize.Size = new System.Drawing.Size(90, 20);
			this.cmbWindowSize.TabIndex = 1;
			this.cmbWindowSize.SelectedIndexChanged += new EventHandler(this.cmbWindowSize_SelectedIndexChanged);
			this.btnCancel.Location = new System.Drawing.Point(65, 90);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(100, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "&Cancel";
			this.btnCancel.UseCompatibleTextRendering = true;
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
			this.btnOk.Enabled = false;
			this.btnOk.Location = new System.Drawing.Point(170, 90);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(100, 23);
			this.btnOk.TabIndex = 4;
			this.btnOk.Text = "&OK";
			this.btnOk.UseCompatibleTextRendering = true;
			this.btnOk.UseVisualStyleBackColor = true;
			this.btnOk.Click += new EventHandler(this.btnOk_Click);
			this.btnApply.Location = new System.Drawing.Point(135, 45);
			this.btnApply.Name = "btnApply";
			this.btnApply.Size = new System.Drawing.Size(100, 23);
			this.btnApply.TabIndex = 2;
			this.btnApply.Text = "&Apply";
			this.btnApply.UseCompatibleTextRendering = true;
			this.btnApply.UseVisualStyleBackColor = true;
			this.btnApply.Click += new EventHandler(this.btnApply_Click);
			this.AutoScaleMode = AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(294, 127);
			this.ControlBox = false;
			this.Controls.Add(this.btnApply);
			this.Controls.Add(this.lblWindowSize);
			this.Controls.Add(this.cmbWindowSize);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WindowSizeSetup";
			this.ShowIcon = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Window Size Setup";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void cmbWindowSize_SelectedIndexChanged(
			[In]        object sender,
			[In]        EventArgs e) {
		}

		private void btnApply_Click(
			[In]        object sender,
			[In]        EventArgs e) {

			Cursor current = Cursor.Current;

			Cursor.Current = Cursors.WaitCursor;
			//------------------|
			int windowSize = this.cmbWindowSize.SelectedIndex * 2 + 3;
			this.raise_OnWindowSizeChanged((WindowSize)windowSize);
			//-------------------|
			Cursor.Current = current;

			// OK becomes available only after a size has been applied.
			this.btnOk.Enabled = true;
		}

		private void btnCancel_Click(
			[In]        object sender,
			[In]        EventArgs e) {

			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void btnOk_Click(
			[In]        object sender,
			[In]        EventArgs e) {

			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private abstract class ViewFeature {
			public const int
				defaultIndexOfWindowSize = 3;
		}
	}
}
