using Caldafen.Image;
using DaldeRex;
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using System.Drawing;
namespace Caldafen.ImageProcess
{	partial class SigmaSetup
		{	private System.ComponentModel.IContainer	components;
			private NumericUpDown numSigma;
			private Label			lblSigma;
			private Button			btnApply;
			private Button			btnCancel;
			private ToolTip		tipSigmaSetup;
			private Button btnOk;
			private	void	InitializeComponent()
				{	this.components = new System.ComponentModel.Container();
					this.lblSigma = new System.Windows.Forms.Label();
					this.numSigma = new System.Windows.Forms.NumericUpDown();
					this.btnApply = new System.Windows.Forms.Button();
					this.btnCancel = new System.Windows.Forms.Button();
					this.btnOk = new System.Windows.Forms.Button();
					this.tipSigmaSetup = new System.Windows.Forms.ToolTip(this.components);
					((System.ComponentModel.ISupportInitialize)(this.numSigma)).BeginInit();
					this.SuspendLayout();
					this.lblSigma.AutoSize = true;
					this.lblSigma.Location = new System.Drawing.Point(25, 22);
					this.lblSigma.Name = "lblSigma";
					this.lblSigma.Size = new System.Drawing.Size(34, 12);
					this.lblSigma.TabIndex = 1;
					this.lblSigma.Text = "σ(&S):";
					this.numSigma.DecimalPlaces = 3;
					this.numSigma.Location = new System.Drawing.Point(160, 20);
					this.numSigma.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
					this.numSigma.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            196608});
					this.numSigma.Name = "numSigma";
					this.numSigma.Size = new System.Drawing.Size(70, 19);
					this.numSigma.TabIndex = 2;
					this.numSigma.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
					this.numSigma.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
					this.btnApply.Location = new System.Drawing.Point(135, 49);
					this.btnApply.Name = "btnApply";
					this.btnApply.Size = new System.Drawing.Size(100, 23);
					this.btnApply.TabIndex = 0;
					this.btnApply.Text = "&Apply";
					this.btnApply.UseCompatibleTextRendering = true;
					this.btnApply.UseVisualStyleBackColor = true;
					this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
					this.btnCancel.Location = new System.Drawing.Point(40, 90);
					this.btnCancel.Name = "btnCancel";
					this.btnCancel.Size = new System.Drawing.Size(100, 23);
					this.btnCancel.TabIndex = 3;
					this.btnCancel.Text = "&Cancel";
					this.btnCancel.UseCompatibleTextRendering = true;
					this.btnCancel.UseVisualStyleBackColor = true;
					this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
					this.btnOk.Enabled = false;
					this.btnOk.Location = new System.Drawing.Point(145, 90);
					this.btnOk.Name = "btnOk";
					this.btnOk.Size = new System.Drawing.Size(100, 23);
					this.btnOk.TabIndex = 4;
					this.btnOk.Text = "&OK";
					this.btnOk.UseCompatibleTextRendering = true;
					this.btnOk.UseVisualStyleBackColor = true;
					this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
					this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
					this.ClientSize = new System.Drawing.Size(264, 127);
					this.ControlBox = false;
					this.Controls.Add(this.lblSigma);
					this.Controls.Add(this.numSigma);
					this.Controls.Add(this.btnApply);
					this.Controls.Add(this.btnCancel);
					this.Controls.Add(this.btnOk);
					this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
					this.MaximizeBox = false;
					this.MinimizeBox = false;
					this.Name = "SigmaSetup";
					this.ShowIcon = false;
					this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
					this.Text = "Sigma Setup";
					((System.ComponentModel.ISupportInitialize)(this.numSigma)).EndInit();
					this.ResumeLayout(false);
					this.PerformLayout();
				}
			[HandleProcessCorruptedStateExceptions]
			protected override void Dispose(bool disposing)
				{	if ( disposing )				{	try {components?.Dispose();}	finally {base.Dispose(true);}	}
					else base.Dispose(false);
				}
		}
}
