using Caldafen.Image;
using DaldeRex;
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using System.Drawing;
namespace Caldafen.ImageProcess
{	partial class ImpulseNoiseSetup
		{	private System.ComponentModel.IContainer	components;
			private NumericUpDown numNoiseIntensity;
			private Label			lblNoiseIntensity;
			private Button			btnApply;
			private Button			btnCancel;
			private Label			lblLambda;
			private NumericUpDown numLambda;
			private ToolTip		tipImpulseNoiseSetup;
			private Button btnOk;
			private	void	InitializeComponent()
				{	this.components = new System.ComponentModel.Container();
					this.numNoiseIntensity = new System.Windows.Forms.NumericUpDown();
					this.lblNoiseIntensity = new System.Windows.Forms.Label();
					this.btnApply = new System.Windows.Forms.Button();
					this.btnCancel = new System.Windows.Forms.Button();
					this.btnOk = new System.Windows.Forms.Button();
					this.lblLambda = new System.Windows.Forms.Label();
					this.numLambda = new System.Windows.Forms.NumericUpDown();
					this.tipImpulseNoiseSetup = new System.Windows.Forms.ToolTip(this.components);
					((System.ComponentModel.ISupportInitialize)(this.numNoiseIntensity)).BeginInit();
					((System.ComponentModel.ISupportInitialize)(this.numLambda)).BeginInit();
					this.SuspendLayout();
					this.numNoiseIntensity.DecimalPlaces = 3;
					this.numNoiseIntensity.Location = new System.Drawing.Point(160, 44);
					this.numNoiseIntensity.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
					this.numNoiseIntensity.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            196608});
					this.numNoiseIntensity.Name = "numNoiseIntensity";
					this.numNoiseIntensity.Size = new System.Drawing.Size(70, 19);
					this.numNoiseIntensity.TabIndex = 4;
					this.numNoiseIntensity.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
					this.lblNoiseIntensity.AutoSize = true;
					this.lblNoiseIntensity.Location = new System.Drawing.Point(25, 46);
					this.lblNoiseIntensity.Name = "lblNoiseIntensity";
					this.lblNoiseIntensity.Size = new System.Drawing.Size(51, 12);
					this.lblNoiseIntensity.TabIndex = 3;
					this.lblNoiseIntensity.Text = "&Intensity:";
					this.btnApply.Location = new System.Drawing.Point(135, 73);
					this.btnApply.Name = "btnApply";
					this.btnApply.Size = new System.Drawing.Size(100, 23);
					this.btnApply.TabIndex = 0;
					this.btnApply.Text = "&Apply";
					this.btnApply.UseCompatibleTextRendering = true;
					this.btnApply.UseVisualStyleBackColor = true;
					this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
					this.btnCancel.Location = new System.Drawing.Point(40, 115);
					this.btnCancel.Name = "btnCancel";
					this.btnCancel.Size = new System.Drawing.Size(100, 23);
					this.btnCancel.TabIndex = 5;
					this.btnCancel.Text = "&Cancel";
					this.btnCancel.UseCompatibleTextRendering = true;
					this.btnCancel.UseVisualStyleBackColor = true;
					this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
					this.btnOk.Enabled = false;
					this.btnOk.Location = new System.Drawing.Point(145, 115);
					this.btnOk.Name = "btnOk";
					this.btnOk.Size = new System.Drawing.Size(100, 23);
					this.btnOk.TabIndex = 6;
					this.btnOk.Text = "&OK";
					this.btnOk.UseCompatibleTextRendering = true;
					this.btnOk.UseVisualStyleBackColor = true;
					this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
					this.lblLambda.AutoSize = true;
					this.lblLambda.Location = new System.Drawing.Point(25, 22);
					this.lblLambda.Name = "lblLambda";
					this.lblLambda.Size = new System.Drawing.Size(33, 12);
					this.lblLambda.TabIndex = 1;
					this.lblLambda.Text = "λ(&L):";
					this.numLambda.DecimalPlaces = 1;
					this.numLambda.Location = new System.Drawing.Point(160, 20);
					this.numLambda.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
					this.numLambda.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
					this.numLambda.Name = "numLambda";
					this.numLambda.Size = new System.Drawing.Size(70, 19);
					this.numLambda.TabIndex = 2;
					this.numLambda.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
					this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
					this.ClientSize = new System.Drawing.Size(264, 152);
					this.ControlBox = false;
					this.Controls.Add(this.lblLambda);
					this.Controls.Add(this.numLambda);
					this.Controls.Add(this.numNoiseIntensity);
					this.Controls.Add(this.lblNoiseIntensity);
					this.Controls.Add(this.btnApply);
					this.Controls.Add(this.btnCancel);
					this.Controls.Add(this.btnOk);
					this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
					this.MaximizeBox = false;
					this.MinimizeBox = false;
					this.Name = "ImpulseNoiseSetup";
					this.ShowIcon = false;
					this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
					this.Text = "Impulse Noise Setup";
					((System.ComponentModel.ISupportInitialize)(this.numNoiseIntensity)).EndInit();
					((System.ComponentModel.ISupportInitialize)(this.numLambda)).EndInit();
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
