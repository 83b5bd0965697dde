/*
 * Dialog for setting a rotation angle, a zoom ratio and an X/Y parallel shift, which reports every
 * edit at once through the delegate passed to the constructor. All four NumericUpDown ValueChanged
 * handlers lead into numRotationAngle_ValueChanged. That method reads all four current values and
 * calls RaiseAffineTransformChanged. OK stays disabled until the first such change, and OK and
 * Cancel only set DialogResult and close the form. Control ranges and formats come from the
 * designer setup and then from the shared ViewFeature settings applied in the constructor.
 */
namespace Caldafen.ImageProcess;

using DaldeRex;
using Caldafen.Image;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Resources;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;

public class AffineTransformSetup : Form
{
    /// <summary>
    /// Shared settings for each control, built once in the static constructor: rotation ±180, zoom
    /// 0.1 to 5 and shift ±1024, matching the designer Minimum and Maximum values.
    /// </summary>
    private abstract class ViewFeature
    {
        public static readonly NumericUpDownFeature numRotationAngle;
        public static readonly NumericUpDownFeature numZoomRatio;
        public static readonly NumericUpDownFeature numParallelShiftX;
        public static readonly NumericUpDownFeature numParallelShiftY;

        static ViewFeature()
        {
            var r = new RangeD(-180, 180);
            numRotationAngle = new NumericUpDownFeature(r, 1, 1);
            var n = new RangeD(0.1, 5);
            numZoomRatio = new NumericUpDownFeature(n, 0.01, 2);
            var e = new RangeD(-1024, 1024);
            numParallelShiftX = new NumericUpDownFeature(e, 0.1, 1); //±1024, 0.1 pixel
            var a = new RangeD(-1024, 1024);
            numParallelShiftY = new NumericUpDownFeature(a, 0.1, 1); //±1024, 0.1 pixel
        }
    }

    private System.Windows.Forms.Label lblRotationAngle;
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.Button btnOk;
    private System.Windows.Forms.NumericUpDown numRotationAngle;
    private System.Windows.Forms.Label lblZoomRatio;
    private System.Windows.Forms.NumericUpDown numZoomRatio;
    private System.Windows.Forms.NumericUpDown numParallelShiftX;
    private System.Windows.Forms.GroupBox grpParallelShift;
    private System.Windows.Forms.Label lblParallelShiftY;
    private System.Windows.Forms.Label lblParallelShiftX;
    private System.Windows.Forms.ToolTip tipAffineTransformSetup;
    private System.Windows.Forms.NumericUpDown numParallelShiftY;
    private AffineTransformChangedEventHandler OnAffineTransformChanged_;
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Builds the full transform from all four controls, not only the sender, so each notification
    /// carries complete state. For example, angle 30, zoom 1.25, X 10.5 and Y -2 give PointD(10.5,
    /// -2). OK is enabled here, so the user can confirm only after changing a value.
    /// </summary>
    private void numRotationAngle_ValueChanged([In] object sender, [In] EventArgs e)
    {
        double rotAngle, zoomRatio;
        decimal shiftX, shiftY;
        PointD parallelShift;
        rotAngle = (double)numRotationAngle.Value;
        zoomRatio = (double)numZoomRatio.Value;
        shiftY = numParallelShiftY.Value;
        shiftX = numParallelShiftX.Value;
        parallelShift = new PointD((double)shiftX, (double)shiftY);
        RaiseAffineTransformChanged(rotAngle, zoomRatio, parallelShift);
        btnOk.Enabled = true;
    }

    /// <summary>
    /// The zoom handler and both shift handlers forward here, so all edits take one path.
    /// </summary>
    private void numZoomRatio_ValueChanged([In] object sender, [In] EventArgs e)
    {
        numRotationAngle_ValueChanged(sender, e);
    }

    private void numParallelShiftX_ValueChanged([In] object sender, [In] EventArgs e)
    {
        numRotationAngle_ValueChanged(sender, e);
    }

    private void numParallelShiftY_ValueChanged([In] object sender, [In] EventArgs e)
    {
        numRotationAngle_ValueChanged(sender, e);
    }

    private void btnCancel_Click([In] object sender, [In] EventArgs e)
    {
        this.DialogResult = DialogResult.Cancel;
        this.Close();
    }

    private void btnOk_Click([In] object sender, [In] EventArgs e)
    {
        this.DialogResult = DialogResult.OK;
        this.Close();
    }

    /// <summary>
    /// The handler is stored before InitializeComponent wires ValueChanged, so later changes have a
    /// target. The Set calls must follow InitializeComponent because the controls and the tooltip
    /// are created there. If any step throws, isSucc stays false and the finally block disposes the
    /// half-built form before the exception propagates.
    /// </summary>
    public AffineTransformSetup([In] AffineTransformChangedEventHandler OnAffineTransformChangedHandler)
    {
        bool isSucc = false;
        try
        {
            OnAffineTransformChanged_ = OnAffineTransformChangedHandler;
            this.InitializeComponent();
            ViewFeature.numRotationAngle.Set(this.numRotationAngle, this.tipAffineTransformSetup);
            ViewFeature.numZoomRatio.Set(this.numZoomRatio, this.tipAffineTransformSetup);
            ViewFeature.numParallelShiftX.Set(this.numParallelShiftX, this.tipAffineTransformSetup);
            ViewFeature.numParallelShiftY.Set(this.numParallelShiftY, this.tipAffineTransformSetup);
            isSucc = true;
        }
        finally
        {
            if(!isSucc)
            {
                this.Dispose();
            }
        }
    }

    /// <summary>
    /// components is null if InitializeComponent never ran. Disposing the container also disposes
    /// the tooltip registered in it.
    /// </summary>
    private void DisposeComponents()
    {
        IContainer container = components;
        if (container != null)
        {
            container.Dispose();
        }
    }

    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this.lblRotationAngle = new System.Windows.Forms.Label();
        this.btnCancel = new System.Windows.Forms.Button();
        this.btnOk = new System.Windows.Forms.Button();
        this.numRotationAngle = new System.Windows.Forms.NumericUpDown();
        this.lblZoomRatio = new System.Windows.Forms.Label();
        this.numZoomRatio = new System.Windows.Forms.NumericUpDown();
        this.numParallelShiftX = new System.Windows.Forms.NumericUpDown();
        this.grpParallelShift = new System.Windows.Forms.GroupBox();
        this.lblParallelShiftY = new System.Windows.Forms.Label();
        this.lblParallelShiftX = new System.Windows.Forms.Label();
        this.numParallelShiftY = new System.Windows.Forms.NumericUpDown();
        this.tipAffineTransformSetup = new System.Windows.Forms.ToolTip(this.components);
        ((System.ComponentModel.ISupportInitialize)(this.numRotationAngle)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numZoomRatio)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numParallelShiftX)).BeginInit();
        this.grpParallelShift.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.numParallelShiftY)).BeginInit();
        this.SuspendLayout();
        //
        // lblRotationAngle
        //
        this.lblRotationAngle.AutoSize = true;
        this.lblRotationAngle.Location = new System.Drawing.Point(25, 22);
        this.lblRotationAngle.Name = "lblRotationAngle";
        this.lblRotationAngle.Size = new System.Drawing.Size(103, 17);
        this.lblRotationAngle.TabIndex = 0;
        this.lblRotationAngle.Text = "&Rotation Angle(°):";
        this.lblRotationAngle.UseCompatibleTextRendering = true;
        //
        // btnCancel
        //
        this.btnCancel.Location = new System.Drawing.Point(40, 180);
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
        this.btnOk.Location = new System.Drawing.Point(145, 180);
        this.btnOk.Name = "btnOk";
        this.btnOk.Size = new System.Drawing.Size(100, 23);
        this.btnOk.TabIndex = 6;
        this.btnOk.Text = "&OK";
        this.btnOk.UseCompatibleTextRendering = true;
        this.btnOk.UseVisualStyleBackColor = true;
        this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
        //
        // numRotationAngle
        //
        this.numRotationAngle.DecimalPlaces = 1;
        this.numRotationAngle.Location = new System.Drawing.Point(170, 20);
        this.numRotationAngle.Maximum = new decimal(new int[] { 180, 0, 0, 0 });
        this.numRotationAngle.Minimum = new decimal(new int[] { 180, 0, 0, int.MinValue });
        this.numRotationAngle.Name = "numRotationAngle";
        this.numRotationAngle.Size = new System.Drawing.Size(60, 19);
        this.numRotationAngle.TabIndex = 1;
        this.numRotationAngle.ValueChanged += new System.EventHandler(this.numRotationAngle_ValueChanged);
        //
        // lblZoomRatio
        //
        this.lblZoomRatio.AutoSize = true;
        this.lblZoomRatio.Location = new System.Drawing.Point(25, 46);
        this.lblZoomRatio.Name = "lblZoomRatio";
        this.lblZoomRatio.Size = new System.Drawing.Size(66, 17);
        this.lblZoomRatio.TabIndex = 2;
        this.lblZoomRatio.Text = "&Zoom Ratio:";
        this.lblZoomRatio.UseCompatibleTextRendering = true;
        //
        // numZoomRatio
        //
        this.numZoomRatio.DecimalPlaces = 2;
        this.numZoomRatio.Increment = new decimal(new int[] { 1, 0, 0, 131072 });
        this.numZoomRatio.Location = new System.Drawing.Point(170, 44);
        this.numZoomRatio.Maximum = new decimal(new int[] { 5, 0, 0, 0 });
        this.numZoomRatio.Minimum = new decimal(new int[] { 1, 0, 0, 65536 });
        this.numZoomRatio.Name = "numZoomRatio";
        this.numZoomRatio.Size = new System.Drawing.Size(60, 19);
        this.numZoomRatio.TabIndex = 3;
        this.numZoomRatio.Value = new decimal(new int[] { 1, 0, 0, 0 });
        this.numZoomRatio.ValueChanged += new System.EventHandler(this.numZoomRatio_ValueChanged);
        //
        // numParallelShiftX
        //
        this.numParallelShiftX.DecimalPlaces = 1;
        this.numParallelShiftX.Location = new System.Drawing.Point(130, 25);
        this.numParallelShiftX.Maximum = new decimal(new int[] { 1024, 0, 0, 0 });
        this.numParallelShiftX.Minimum = new decimal(new int[] { 1024, 0, 0, int.MinValue });
        this.numParallelShiftX.Name = "numParallelShiftX";
        this.numParallelShiftX.Size = new System.Drawing.Size(60, 19);
        this.numParallelShiftX.TabIndex = 1;
        this.numParallelShiftX.ValueChanged += new System.EventHandler(this.numParallelShiftX_ValueChanged);
        //
        // grpParallelShift
        //
        this.grpParallelShift.Controls.Add(this.lblParallelShiftY);
        this.grpParallelShift.Controls.Add(this.lblParallelShiftX);
        this.grpParallelShift.Controls.Add(this.numParallelShiftY);
        this.grpParallelShift.Controls.Add(this.numParallelShiftX);
        this.grpParallelShift.Location = new System.Drawing.Point(20, 75);
        this.grpParallelShift.Name = "grpParallelShift";
        this.grpParallelShift.Size = new System.Drawing.Size(220, 90);
        this.grpParallelShift.TabIndex = 4;
        this.grpParallelShift.TabStop = false;
        this.grpParallelShift.Text = "&Parallel Shift";
        //
        // lblParallelShiftY
        //
        this.lblParallelShiftY.AutoSize = true;
        this.lblParallelShiftY.Location = new System.Drawing.Point(70, 51);
        this.lblParallelShiftY.Name = "lblParallelShiftY";
        this.lblParallelShiftY.Size = new System.Drawing.Size(14, 17);
        this.lblParallelShiftY.TabIndex = 2;
        this.lblParallelShiftY.Text = "&Y:";
        this.lblParallelShiftY.UseCompatibleTextRendering = true;
        //
        // lblParallelShiftX
        //
        this.lblParallelShiftX.AutoSize = true;
        this.lblParallelShiftX.Location = new System.Drawing.Point(70, 27);
        this.lblParallelShiftX.Name = "lblParallelShiftX";
        this.lblParallelShiftX.Size = new System.Drawing.Size(14, 17);
        this.lblParallelShiftX.TabIndex = 0;
        this.lblParallelShiftX.Text = "&X:";
        this.lblParallelShiftX.UseCompatibleTextRendering = true;
        //
        // numParallelShiftY
        //
        this.numParallelShiftY.DecimalPlaces = 1;
        this.numParallelShiftY.Location = new System.Drawing.Point(130, 49);
        this.numParallelShiftY.Maximum = new decimal(new int[] { 1024, 0, 0, 0 });
        this.numParallelShiftY.Minimum = new decimal(new int[] { 1024, 0, 0, int.MinValue });
        this.numParallelShiftY.Name = "numParallelShiftY";
        this.numParallelShiftY.Size = new System.Drawing.Size(60, 19);
        this.numParallelShiftY.TabIndex = 3;
        this.numParallelShiftY.ValueChanged += new System.EventHandler(this.numParallelShiftY_ValueChanged);
        //
        // AffineTransformSetup
        //
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
        this.ClientSize = new System.Drawing.Size(264, 217);
        this.ControlBox = false;
        this.Controls.Add(this.grpParallelShift);
        this.Controls.Add(this.numZoomRatio);
        this.Controls.Add(this.lblZoomRatio);
        this.Controls.Add(this.numRotationAngle);
        this.Controls.Add(this.btnCancel);
        this.Controls.Add(this.btnOk);
        this.Controls.Add(this.lblRotationAngle);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.Name = "AffineTransformSetup";
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = "Affine Transform Setup";
        ((System.ComponentModel.ISupportInitialize)(this.numRotationAngle)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numZoomRatio)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numParallelShiftX)).EndInit();
        this.grpParallelShift.ResumeLayout(false);
        this.grpParallelShift.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.numParallelShiftY)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    private event AffineTransformChangedEventHandler OnAffineTransformChanged
    {
        [param: In] add => this.OnAffineTransformChanged_ = (AffineTransformChangedEventHandler)Delegate.Combine(
            this.OnAffineTransformChanged_, value);
        [param: In] remove => this.OnAffineTransformChanged_ = (AffineTransformChangedEventHandler)Delegate.Remove(
            this.OnAffineTransformChanged_, value);
    }

    /// <summary>
    /// Passes the values straight to the delegate supplied to the constructor.
    /// </summary>
    private void RaiseAffineTransformChanged([In] double rotationAngle, [In] double zoomRatio, [In] PointD parallelShift)
    {
        OnAffineTransformChanged_.Invoke(rotationAngle, zoomRatio, parallelShift);
    }

    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
    {
        if (A_0)
        {
            try
            {
                DisposeComponents();
                return;
            }
            finally
            {
                base.Dispose(A_0);
            }
        }

        base.Dispose(false);
    }
}
