namespace Caldafen.Application
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Resources;
    using System.Runtime.ExceptionServices;
    using System.Windows.Forms;
    
    
    public partial class UltrasonicMicroscope : Form
    {
        
        private System.Windows.Forms.MenuStrip mnuMainMenu;
        
        private System.Windows.Forms.SplitContainer splMain;
        
        private System.Windows.Forms.GroupBox grpMedium;
        
        private System.Windows.Forms.GroupBox grpTransducer;
        
        private System.Windows.Forms.Button btnExit;
        
        private System.Windows.Forms.GroupBox grpSonicField;
        
        private System.Windows.Forms.PictureBox picSonicField;
        
        private System.Windows.Forms.PictureBox picBeam;
        
        private System.Windows.Forms.GroupBox grpSimulation;
        
        private System.Windows.Forms.NumericUpDown numSolidAngle;
        
        private System.Windows.Forms.CheckBox chkSolidAngle;
        
        private System.Windows.Forms.Label lblD;
        
        private System.Windows.Forms.NumericUpDown numD;
        
        private System.Windows.Forms.ComboBox cmbWidthReso;
        
        private System.Windows.Forms.Label lblWidthReso;
        
        private System.Windows.Forms.Label lblFullWidth;
        
        private System.Windows.Forms.NumericUpDown numFullWidth;
        
        private System.Windows.Forms.Label lblF;
        
        private System.Windows.Forms.NumericUpDown numF;
        
        private System.Windows.Forms.Label lblV;
        
        private System.Windows.Forms.CheckBox chkAttenuation;
        
        private System.Windows.Forms.Label lblR2;
        
        private System.Windows.Forms.NumericUpDown numR2;
        
        private System.Windows.Forms.Label lblR1;
        
        private System.Windows.Forms.NumericUpDown numR1;
        
        private System.Windows.Forms.Label lblAlpha2;
        
        private System.Windows.Forms.NumericUpDown numAlpha2;
        
        private System.Windows.Forms.Label lblAlpha1;
        
        private System.Windows.Forms.NumericUpDown numAlpha1;
        
        private System.Windows.Forms.Label lblLambda2;
        
        private System.Windows.Forms.Label lblLambda1;
        
        private System.Windows.Forms.NumericUpDown numLambda2;
        
        private System.Windows.Forms.NumericUpDown numLambda1;
        
        private System.Windows.Forms.Label lblZ2;
        
        private System.Windows.Forms.Label lblZ1;
        
        private System.Windows.Forms.NumericUpDown numZ2;
        
        private System.Windows.Forms.NumericUpDown numZ1;
        
        private System.Windows.Forms.ToolTip tipUltrasonicMicroscope;
        
        private System.Windows.Forms.Label lblZ;
        
        private System.Windows.Forms.NumericUpDown numZ;
        
        private System.Windows.Forms.CheckBox chkShowSonicBeam;
        
        private System.Windows.Forms.CheckBox chkShowBeamProfile;
        
        private System.Windows.Forms.ContextMenuStrip mnuClipboard;
        
        private System.Windows.Forms.TextBox txtPeakHeight;
        
        private System.Windows.Forms.Label lblPeakHeight;
        
        private System.Windows.Forms.Label lblPowerDensityRatio;
        
        private System.Windows.Forms.TextBox txtPowerDensityRatio;
        
        private System.Windows.Forms.TextBox txtBeamRadius;
        
        private System.Windows.Forms.Label lblBeamRadius;
        
        private System.Windows.Forms.Label lblBeamRange;
        
        private System.Windows.Forms.NumericUpDown numBeamRange;
        
        private System.Windows.Forms.Button btnTraceZ;
        
        private System.Windows.Forms.Button btnExecZ;
        
        private System.Windows.Forms.ToolStripMenuItem itmFile;
        
        private System.Windows.Forms.ToolStripMenuItem itmExit;
        
        private System.Windows.Forms.ToolStripMenuItem itmHelp;
        
        private System.Windows.Forms.ToolStripMenuItem itmViewHelp;
        
        private System.Windows.Forms.ToolStripMenuItem itmAboutVersion;
        
        private System.Windows.Forms.ToolStripMenuItem itmCopyImageToClipboard;
        
        private System.Windows.Forms.ToolStripMenuItem itmCopyProfileToClipboard;
        
        private System.Windows.Forms.NumericUpDown numLowerThreshold;
        
        private System.Windows.Forms.NumericUpDown numUpperThreshold;
        
        private System.Windows.Forms.Label lblHeightReso;
        
        private System.Windows.Forms.NumericUpDown numHeightReso;
        
        private System.Windows.Forms.Label lblProgress;
        
        private System.Windows.Forms.ProgressBar prgProgress;
        
        private System.Windows.Forms.CheckBox chkNumericalIntegForTransducer;
        
        private System.Windows.Forms.CheckBox chkNumericalIntegraltion;

        private System.ComponentModel.IContainer components;
        
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.mnuMainMenu = new System.Windows.Forms.MenuStrip();
            this.itmFile = new System.Windows.Forms.ToolStripMenuItem();
            this.itmExit = new System.Windows.Forms.ToolStripMenuItem();
            this.itmHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.itmViewHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.itmAboutVersion = new System.Windows.Forms.ToolStripMenuItem();

            this.splMain = new System.Windows.Forms.SplitContainer();
            this.lblProgress = new System.Windows.Forms.Label();
            this.prgProgress = new System.Windows.Forms.ProgressBar();
            this.chkShowSonicBeam = new System.Windows.Forms.CheckBox();
            this.chkShowBeamProfile = new System.Windows.Forms.CheckBox();
            this.grpSimulation = new System.Windows.Forms.GroupBox();
            this.chkNumericalIntegForTransducer = new System.Windows.Forms.CheckBox();
            this.txtPeakHeight = new System.Windows.Forms.TextBox();
            this.lblPeakHeight = new System.Windows.Forms.Label();
            this.lblPowerDensityRatio = new System.Windows.Forms.Label();
            this.txtPowerDensityRatio = new System.Windows.Forms.TextBox();
            this.txtBeamRadius = new System.Windows.Forms.TextBox();
            this.lblBeamRadius = new System.Windows.Forms.Label();
            this.lblBeamRange = new System.Windows.Forms.Label();
            this.numBeamRange = new System.Windows.Forms.NumericUpDown();
            this.btnTraceZ = new System.Windows.Forms.Button();
            this.btnExecZ = new System.Windows.Forms.Button();
            this.chkNumericalIntegraltion = new System.Windows.Forms.CheckBox();
            this.lblZ = new System.Windows.Forms.Label();
            this.numZ = new System.Windows.Forms.NumericUpDown();
            this.grpMedium = new System.Windows.Forms.GroupBox();
            this.lblR2 = new System.Windows.Forms.Label();
            this.numR2 = new System.Windows.Forms.NumericUpDown();
            this.lblR1 = new System.Windows.Forms.Label();
            this.numR1 = new System.Windows.Forms.NumericUpDown();
            this.lblAlpha2 = new System.Windows.Forms.Label();
            this.numAlpha2 = new System.Windows.Forms.NumericUpDown();
            this.lblV = new System.Windows.Forms.Label();
            this.lblAlpha1 = new System.Windows.Forms.Label();
            this.numAlpha1 = new System.Windows.Forms.NumericUpDown();
            this.lblLambda2 = new System.Windows.Forms.Label();
            this.lblLambda1 = new System.Windows.Forms.Label();
            this.numLambda2 = new System.Windows.Forms.NumericUpDown();
            this.numLambda1 = new System.Windows.Forms.NumericUpDown();
            this.lblZ2 = new System.Windows.Forms.Label();
            this.lblZ1 = new System.Windows.Forms.Label();
            this.numZ2 = new System.Windows.Forms.NumericUpDown();
            this.numZ1 = new System.Windows.Forms.NumericUpDown();
            this.chkAttenuation = new System.Windows.Forms.CheckBox();
            this.grpTransducer = new System.Windows.Forms.GroupBox();
            this.numSolidAngle = new System.Windows.Forms.NumericUpDown();
            this.chkSolidAngle = new System.Windows.Forms.CheckBox();
            this.lblD = new System.Windows.Forms.Label();
            this.numD = new System.Windows.Forms.NumericUpDown();
            this.lblF = new System.Windows.Forms.Label();
            this.numF = new System.Windows.Forms.NumericUpDown();
            this.btnExit = new System.Windows.Forms.Button();
            this.grpSonicField = new System.Windows.Forms.GroupBox();
            this.numHeightReso = new System.Windows.Forms.NumericUpDown();
            this.lblHeightReso = new System.Windows.Forms.Label();
            this.cmbWidthReso = new System.Windows.Forms.ComboBox();
            this.lblWidthReso = new System.Windows.Forms.Label();
            this.lblFullWidth = new System.Windows.Forms.Label();
            this.numFullWidth = new System.Windows.Forms.NumericUpDown();
            this.numLowerThreshold = new System.Windows.Forms.NumericUpDown();
            this.picSonicField = new System.Windows.Forms.PictureBox();
            this.numUpperThreshold = new System.Windows.Forms.NumericUpDown();
            this.picBeam = new System.Windows.Forms.PictureBox();
            this.tipUltrasonicMicroscope = new System.Windows.Forms.ToolTip(this.components);
            this.mnuClipboard = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.itmCopyImageToClipboard = new System.Windows.Forms.ToolStripMenuItem();
            this.itmCopyProfileToClipboard = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuMainMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splMain)).BeginInit();
            this.splMain.Panel1.SuspendLayout();
            this.splMain.Panel2.SuspendLayout();
            this.splMain.SuspendLayout();
            this.grpSimulation.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numBeamRange)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numZ)).BeginInit();
            this.grpMedium.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numR2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numR1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numAlpha2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numAlpha1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numLambda2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numLambda1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numZ2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numZ1)).BeginInit();
            this.grpTransducer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numSolidAngle)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numD)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numF)).BeginInit();
            this.grpSonicField.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numHeightReso)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numFullWidth)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numLowerThreshold)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picSonicField)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numUpperThreshold)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picBeam)).BeginInit();
            this.mnuClipboard.SuspendLayout();
            this.SuspendLayout();
            // 
            // mnuMainMenu
            // 
            this.mnuMainMenu.Items.AddRange(((System.Windows.Forms.ToolStripItem[])(new System.Windows.Forms.ToolStripItem[] {
                        this.itmFile,
                        this.itmHelp})));
            this.mnuMainMenu.Location = new System.Drawing.Point(0, 0);
            this.mnuMainMenu.Name = "mnuMainMenu";
            this.mnuMainMenu.Size = new System.Drawing.Size(884, 24);
            this.mnuMainMenu.TabIndex = 0;
            // 
            // itmFile
            // 
            this.itmFile.DropDownItems.AddRange(((System.Windows.Forms.ToolStripItem[])(new System.Windows.Forms.ToolStripItem[] {
                        this.itmExit})));
            this.itmFile.Name = "itmFile";
            this.itmFile.Size = new System.Drawing.Size(37, 20);
            this.itmFile.Text = "&File";
            // 
            // itmExit
            // 
            this.itmExit.Name = "itmExit";
            this.itmExit.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.F4 | System.Windows.Forms.Keys.Alt)));
            this.itmExit.Size = new System.Drawing.Size(135, 22);
            this.itmExit.Text = "E&xit";
            this.itmExit.Click += new System.EventHandler(this.itmExit_Click);
            // 
            // itmHelp
            // 
            this.itmHelp.DropDownItems.AddRange(((System.Windows.Forms.ToolStripItem[])(new System.Windows.Forms.ToolStripItem[] {
                        this.itmViewHelp,
                        this.itmAboutVersion})));
            this.itmHelp.Name = "itmHelp";
            this.itmHelp.Size = new System.Drawing.Size(44, 20);
            this.itmHelp.Text = "&Help";
            // 
            // itmViewHelp
            // 
            this.itmViewHelp.Name = "itmViewHelp";
            this.itmViewHelp.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.F1 | System.Windows.Forms.Keys.Control)));
            this.itmViewHelp.Size = new System.Drawing.Size(222, 22);
            this.itmViewHelp.Text = "&View Help...";
            this.itmViewHelp.Click += new System.EventHandler(this.itmViewHelp_Click);
            // 
            // itmAboutVersion
            // 
            this.itmAboutVersion.Name = "itmAboutVersion";
            this.itmAboutVersion.Size = new System.Drawing.Size(222, 22);
            this.itmAboutVersion.Text = "&About Version Information...";
            this.itmAboutVersion.Click += new System.EventHandler(this.itmAboutVersion_Click);
            // 
            // splMain
            // 
            this.splMain.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.splMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splMain.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splMain.IsSplitterFixed = true;
            this.splMain.Location = new System.Drawing.Point(0, 24);
            this.splMain.Name = "splMain";
            this.splMain.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splMain.Panel1
            // 
            this.splMain.Panel1.Controls.Add(this.lblProgress);
            this.splMain.Panel1.Controls.Add(this.prgProgress);
            this.splMain.Panel1.Controls.Add(this.chkShowSonicBeam);
            this.splMain.Panel1.Controls.Add(this.chkShowBeamProfile);
            this.splMain.Panel1.Controls.Add(this.grpSimulation);
            this.splMain.Panel1.Controls.Add(this.grpMedium);
            this.splMain.Panel1.Controls.Add(this.grpTransducer);
            this.splMain.Panel1.Controls.Add(this.btnExit);
            this.splMain.Panel1.Controls.Add(this.grpSonicField);
            this.splMain.Panel1.Layout += new System.Windows.Forms.LayoutEventHandler(this.splMain_Panel1_Layout);
            // 
            // splMain.Panel2
            // 
            this.splMain.Panel2.Controls.Add(this.numLowerThreshold);
            this.splMain.Panel2.Controls.Add(this.picSonicField);
            this.splMain.Panel2.Controls.Add(this.numUpperThreshold);
            this.splMain.Panel2.Controls.Add(this.picBeam);
            this.splMain.Panel2.Layout += new System.Windows.Forms.LayoutEventHandler(this.splMain_Panel2_Layout);
            this.splMain.Size = new System.Drawing.Size(884, 637);
            this.splMain.SplitterDistance = 370;
            this.splMain.TabIndex = 1;
            // 
            // lblProgress
            // 
            this.lblProgress.Location = new System.Drawing.Point(400, 295);
            this.lblProgress.Name = "lblProgress";
            this.lblProgress.Size = new System.Drawing.Size(300, 20);
            this.lblProgress.TabIndex = 6;
            this.lblProgress.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.lblProgress.UseCompatibleTextRendering = true;
            this.lblProgress.Visible = false;
            // 
            // prgProgress
            // 
            this.prgProgress.Location = new System.Drawing.Point(400, 275);
            this.prgProgress.Name = "prgProgress";
            this.prgProgress.Size = new System.Drawing.Size(300, 20);
            this.prgProgress.TabIndex = 5;
            this.prgProgress.Visible = false;
            // 
            // chkShowSonicBeam
            // 
            this.chkShowSonicBeam.AutoSize = true;
            this.chkShowSonicBeam.Checked = true;
            this.chkShowSonicBeam.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkShowSonicBeam.Location = new System.Drawing.Point(420, 350);
            this.chkShowSonicBeam.Name = "chkShowSonicBeam";
            this.chkShowSonicBeam.Size = new System.Drawing.Size(116, 16);
            this.chkShowSonicBeam.TabIndex = 7;
            this.chkShowSonicBeam.Text = "&Show Sonic Beam";
            this.chkShowSonicBeam.UseVisualStyleBackColor = true;
            this.chkShowSonicBeam.Click += new System.EventHandler(this.chkShowSonicBeam_Click);
            // 
            // chkShowBeamProfile
            // 
            this.chkShowBeamProfile.AutoSize = true;
            this.chkShowBeamProfile.Checked = true;
            this.chkShowBeamProfile.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkShowBeamProfile.Location = new System.Drawing.Point(550, 350);
            this.chkShowBeamProfile.Name = "chkShowBeamProfile";
            this.chkShowBeamProfile.Size = new System.Drawing.Size(121, 16);
            this.chkShowBeamProfile.TabIndex = 8;
            this.chkShowBeamProfile.Text = "Show Beam &Profile";
            this.chkShowBeamProfile.UseVisualStyleBackColor = true;
            this.chkShowBeamProfile.Click += new System.EventHandler(this.chkShowBeamProfile_Click);
            // 
            // grpSimulation
            // 
            this.grpSimulation.Controls.Add(this.chkNumericalIntegForTransducer);
            this.grpSimulation.Controls.Add(this.txtPeakHeight);
            this.grpSimulation.Controls.Add(this.lblPeakHeight);
            this.grpSimulation.Controls.Add(this.lblPowerDensityRatio);
            this.grpSimulation.Controls.Add(this.txtPowerDensityRatio);
            this.grpSimulation.Controls.Add(this.txtBeamRadius);
            this.grpSimulation.Controls.Add(this.lblBeamRadius);
            this.grpSimulation.Controls.Add(this.lblBeamRange);
            this.grpSimulation.Controls.Add(this.numBeamRange);
            this.grpSimulation.Controls.Add(this.btnTraceZ);
            this.grpSimulation.Controls.Add(this.btnExecZ);
            this.grpSimulation.Controls.Add(this.chkNumericalIntegraltion);
            this.grpSimulation.Controls.Add(this.lblZ);
            this.grpSimulation.Controls.Add(this.numZ);
            this.grpSimulation.Location = new System.Drawing.Point(400, 20);
            this.grpSimulation.Name = "grpSimulation";
            this.grpSimulation.Size = new System.Drawing.Size(300, 250);
            this.grpSimulation.TabIndex = 3;
            this.grpSimulation.TabStop = false;
            this.grpSimulation.Text = "Simulation";
            this.grpSimulation.UseCompatibleTextRendering = true;
            // 
            // chkNumericalIntegForTransducer
            // 
            this.chkNumericalIntegForTransducer.AutoSize = true;
            this.chkNumericalIntegForTransducer.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.chkNumericalIntegForTransducer.Location = new System.Drawing.Point(40, 45);
            this.chkNumericalIntegForTransducer.Name = "chkNumericalIntegForTransducer";
            this.chkNumericalIntegForTransducer.Size = new System.Drawing.Size(185, 16);
            this.chkNumericalIntegForTransducer.TabIndex = 1;
            this.chkNumericalIntegForTransducer.Text = "&Numerical Integ. for Transducer";
            this.chkNumericalIntegForTransducer.UseVisualStyleBackColor = true;
            // 
            // txtPeakHeight
            // 
            this.txtPeakHeight.Location = new System.Drawing.Point(230, 140);
            this.txtPeakHeight.Name = "txtPeakHeight";
            this.txtPeakHeight.ReadOnly = true;
            this.txtPeakHeight.Size = new System.Drawing.Size(50, 19);
            this.txtPeakHeight.TabIndex = 7;
            // 
            // lblPeakHeight
            // 
            this.lblPeakHeight.AutoSize = true;
            this.lblPeakHeight.Location = new System.Drawing.Point(100, 143);
            this.lblPeakHeight.Name = "lblPeakHeight";
            this.lblPeakHeight.Size = new System.Drawing.Size(84, 17);
            this.lblPeakHeight.TabIndex = 6;
            this.lblPeakHeight.Text = "Peak Height[%]:";
            this.lblPeakHeight.UseCompatibleTextRendering = true;
            // 
            // lblPowerDensityRatio
            // 
            this.lblPowerDensityRatio.AutoSize = true;
            this.lblPowerDensityRatio.Location = new System.Drawing.Point(100, 218);
            this.lblPowerDensityRatio.Name = "lblPowerDensityRatio";
            this.lblPowerDensityRatio.Size = new System.Drawing.Size(105, 17);
            this.lblPowerDensityRatio.TabIndex = 12;
            this.lblPowerDensityRatio.Text = "Pow. Density Ratio:";
            this.lblPowerDensityRatio.UseCompatibleTextRendering = true;
            // 
            // txtPowerDensityRatio
            // 
            this.txtPowerDensityRatio.Location = new System.Drawing.Point(230, 215);
            this.txtPowerDensityRatio.Name = "txtPowerDensityRatio";
            this.txtPowerDensityRatio.ReadOnly = true;
            this.txtPowerDensityRatio.Size = new System.Drawing.Size(50, 19);
            this.txtPowerDensityRatio.TabIndex = 13;
            // 
            // txtBeamRadius
            // 
            this.txtBeamRadius.Location = new System.Drawing.Point(230, 190);
            this.txtBeamRadius.Name = "txtBeamRadius";
            this.txtBeamRadius.ReadOnly = true;
            this.txtBeamRadius.Size = new System.Drawing.Size(50, 19);
            this.txtBeamRadius.TabIndex = 11;
            // 
            // lblBeamRadius
            // 
            this.lblBeamRadius.AutoSize = true;
            this.lblBeamRadius.Location = new System.Drawing.Point(100, 193);
            this.lblBeamRadius.Name = "lblBeamRadius";
            this.lblBeamRadius.Size = new System.Drawing.Size(98, 17);
            this.lblBeamRadius.TabIndex = 10;
            this.lblBeamRadius.Text = "Beam Radius[um]:";
            this.lblBeamRadius.UseCompatibleTextRendering = true;
            // 
            // lblBeamRange
            // 
            this.lblBeamRange.AutoSize = true;
            this.lblBeamRange.Location = new System.Drawing.Point(100, 167);
            this.lblBeamRange.Name = "lblBeamRange";
            this.lblBeamRange.Size = new System.Drawing.Size(94, 17);
            this.lblBeamRange.TabIndex = 8;
            this.lblBeamRange.Text = "&Beam Range[dB]:";
            this.lblBeamRange.UseCompatibleTextRendering = true;
            // 
            // numBeamRange
            // 
            this.numBeamRange.Location = new System.Drawing.Point(230, 165);
            this.numBeamRange.Maximum = new decimal(new int[] {
                        0,
                        0,
                        0,
                        0});
            this.numBeamRange.Minimum = new decimal(new int[] {
                        30,
                        0,
                        0,
                        -2147483648});
            this.numBeamRange.Name = "numBeamRange";
            this.numBeamRange.Size = new System.Drawing.Size(45, 19);
            this.numBeamRange.TabIndex = 9;
            this.numBeamRange.Value = new decimal(new int[] {
                        6,
                        0,
                        0,
                        -2147483648});
            this.numBeamRange.ValueChanged += new System.EventHandler(this.numBeamRange_ValueChanged);
            // 
            // btnTraceZ
            // 
            this.btnTraceZ.Location = new System.Drawing.Point(150, 100);
            this.btnTraceZ.Name = "btnTraceZ";
            this.btnTraceZ.Size = new System.Drawing.Size(100, 23);
            this.btnTraceZ.TabIndex = 5;
            this.btnTraceZ.Text = "&Trace Z";
            this.btnTraceZ.UseVisualStyleBackColor = true;
            this.btnTraceZ.Click += new System.EventHandler(this.btnTraceZ_Click);
            // 
            // btnExecZ
            // 
            this.btnExecZ.Location = new System.Drawing.Point(150, 70);
            this.btnExecZ.Name = "btnExecZ";
            this.btnExecZ.Size = new System.Drawing.Size(70, 23);
            this.btnExecZ.TabIndex = 4;
            this.btnExecZ.Text = "&Exec. Z";
            this.btnExecZ.UseVisualStyleBackColor = true;
            this.btnExecZ.Click += new System.EventHandler(this.btnExecZ_Click);
            // 
            // chkNumericalIntegraltion
            // 
            this.chkNumericalIntegraltion.AutoSize = true;
            this.chkNumericalIntegraltion.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.chkNumericalIntegraltion.Location = new System.Drawing.Point(20, 25);
            this.chkNumericalIntegraltion.Name = "chkNumericalIntegraltion";
            this.chkNumericalIntegraltion.Size = new System.Drawing.Size(136, 16);
            this.chkNumericalIntegraltion.TabIndex = 0;
            this.chkNumericalIntegraltion.Text = "&Numerical Integraltion";
            this.chkNumericalIntegraltion.UseVisualStyleBackColor = true;
            this.chkNumericalIntegraltion.Click += new System.EventHandler(this.chkNumericalIntegraltion_Click);
            // 
            // lblZ
            // 
            this.lblZ.AutoSize = true;
            this.lblZ.Location = new System.Drawing.Point(20, 75);
            this.lblZ.Name = "lblZ";
            this.lblZ.Size = new System.Drawing.Size(38, 17);
            this.lblZ.TabIndex = 2;
            this.lblZ.Text = "&Z[um]:";
            this.lblZ.UseCompatibleTextRendering = true;
            // 
            // numZ
            // 
            this.numZ.DecimalPlaces = 2;
            this.numZ.Location = new System.Drawing.Point(60, 73);
            this.numZ.Maximum = new decimal(new int[] {
                        1000000,
                        0,
                        0,
                        0});
            this.numZ.Name = "numZ";
            this.numZ.Size = new System.Drawing.Size(70, 19);
            this.numZ.TabIndex = 3;
            this.numZ.Value = new decimal(new int[] {
                        2000,
                        0,
                        0,
                        0});
            this.numZ.ValueChanged += new System.EventHandler(this.numZ_ValueChanged);
            // 
            // grpMedium
            // 
            this.grpMedium.Controls.Add(this.lblR2);
            this.grpMedium.Controls.Add(this.numR2);
            this.grpMedium.Controls.Add(this.lblR1);
            this.grpMedium.Controls.Add(this.numR1);
            this.grpMedium.Controls.Add(this.lblAlpha2);
            this.grpMedium.Controls.Add(this.numAlpha2);
            this.grpMedium.Controls.Add(this.lblV);
            this.grpMedium.Controls.Add(this.lblAlpha1);
            this.grpMedium.Controls.Add(this.numAlpha1);
            this.grpMedium.Controls.Add(this.lblLambda2);
            this.grpMedium.Controls.Add(this.lblLambda1);
            this.grpMedium.Controls.Add(this.numLambda2);
            this.grpMedium.Controls.Add(this.numLambda1);
            this.grpMedium.Controls.Add(this.lblZ2);
            this.grpMedium.Controls.Add(this.lblZ1);
            this.grpMedium.Controls.Add(this.numZ2);
            this.grpMedium.Controls.Add(this.numZ1);
            this.grpMedium.Controls.Add(this.chkAttenuation);
            this.grpMedium.Location = new System.Drawing.Point(20, 180);
            this.grpMedium.Name = "grpMedium";
            this.grpMedium.Size = new System.Drawing.Size(370, 170);
            this.grpMedium.TabIndex = 4;
            this.grpMedium.TabStop = false;
            this.grpMedium.Text = "Medium";
            this.grpMedium.UseCompatibleTextRendering = true;
            // 
            // lblR2
            // 
            this.lblR2.AutoSize = true;
            this.lblR2.Location = new System.Drawing.Point(180, 137);
            this.lblR2.Name = "lblR2";
            this.lblR2.Size = new System.Drawing.Size(102, 17);
            this.lblR2.TabIndex = 16;
            this.lblR2.Text = "R&2[E+6 kg/m^2・s]:";
            this.lblR2.UseCompatibleTextRendering = true;
            this.lblR2.Visible = false;
            // 
            // numR2
            // 
            this.numR2.DecimalPlaces = 2;
            this.numR2.Increment = new decimal(new int[] {
                        1,
                        0,
                        0,
                        65536});
            this.numR2.Location = new System.Drawing.Point(285, 135);
            this.numR2.Minimum = new decimal(new int[] {
                        1,
                        0,
                        0,
                        131072});
            this.numR2.Name = "numR2";
            this.numR2.Size = new System.Drawing.Size(60, 19);
            this.numR2.TabIndex = 17;
            this.numR2.Value = new decimal(new int[] {
                        49,
                        0,
                        0,
                        65536});
            this.numR2.Visible = false;
            // 
            // lblR1
            // 
            this.lblR1.AutoSize = true;
            this.lblR1.Location = new System.Drawing.Point(180, 82);
            this.lblR1.Name = "lblR1";
            this.lblR1.Size = new System.Drawing.Size(102, 17);
            this.lblR1.TabIndex = 12;
            this.lblR1.Text = "R&1[E+6 kg/m^2・s]:";
            this.lblR1.UseCompatibleTextRendering = true;
            this.lblR1.Visible = false;
            // 
            // numR1
            // 
            this.numR1.DecimalPlaces = 2;
            this.numR1.Increment = new decimal(new int[] {
                        1,
                        0,
                        0,
                        65536});
            this.numR1.Location = new System.Drawing.Point(285, 80);
            this.numR1.Minimum = new decimal(new int[] {
                        1,
                        0,
                        0,
                        131072});
            this.numR1.Name = "numR1";
            this.numR1.Size = new System.Drawing.Size(60, 19);
            this.numR1.TabIndex = 13;
            this.numR1.Value = new decimal(new int[] {
                        15,
                        0,
                        0,
                        65536});
            this.numR1.Visible = false;
            // 
            // lblAlpha2
            // 
            this.lblAlpha2.AutoSize = true;
            this.lblAlpha2.Location = new System.Drawing.Point(180, 112);
            this.lblAlpha2.Name = "lblAlpha2";
            this.lblAlpha2.Size = new System.Drawing.Size(96, 17);
            this.lblAlpha2.TabIndex = 14;
            this.lblAlpha2.Text = "α&2[E-15 s^2/m]:";
            this.lblAlpha2.UseCompatibleTextRendering = true;
            this.lblAlpha2.Visible = false;
            // 
            // numAlpha2
            // 
            this.numAlpha2.DecimalPlaces = 1;
            this.numAlpha2.Increment = new decimal(new int[] {
                        1,
                        0,
                        0,
                        65536});
            this.numAlpha2.Location = new System.Drawing.Point(285, 110);
            this.numAlpha2.Maximum = new decimal(new int[] {
                        10000,
                        0,
                        0,
                        0});
            this.numAlpha2.Minimum = new decimal(new int[] {
                        1,
                        0,
                        0,
                        262144});
            this.numAlpha2.Name = "numAlpha2";
            this.numAlpha2.Size = new System.Drawing.Size(60, 19);
            this.numAlpha2.TabIndex = 15;
            this.numAlpha2.Value = new decimal(new int[] {
                        912,
                        0,
                        0,
                        65536});
            this.numAlpha2.Visible = false;
            // 
            // lblV
            // 
            this.lblV.AutoSize = true;
            this.lblV.Location = new System.Drawing.Point(290, 26);
            this.lblV.Name = "lblV";
            this.lblV.Size = new System.Drawing.Size(43, 12);
            this.lblV.TabIndex = 1;
            this.lblV.Text = "(V=fλ)";
            this.lblV.Visible = false;
            // 
            // lblAlpha1
            // 
            this.lblAlpha1.AutoSize = true;
            this.lblAlpha1.Location = new System.Drawing.Point(180, 57);
            this.lblAlpha1.Name = "lblAlpha1";
            this.lblAlpha1.Size = new System.Drawing.Size(96, 17);
            this.lblAlpha1.TabIndex = 10;
            this.lblAlpha1.Text = "α&1[E-15 s^2/m]:";
            this.lblAlpha1.UseCompatibleTextRendering = true;
            this.lblAlpha1.Visible = false;
            // 
            // numAlpha1
            // 
            this.numAlpha1.DecimalPlaces = 1;
            this.numAlpha1.Increment = new decimal(new int[] {
                        1,
                        0,
                        0,
                        65536});
            this.numAlpha1.Location = new System.Drawing.Point(285, 55);
            this.numAlpha1.Maximum = new decimal(new int[] {
                        10000,
                        0,
                        0,
                        0});
            this.numAlpha1.Minimum = new decimal(new int[] {
                        1,
                        0,
                        0,
                        262144});
            this.numAlpha1.Name = "numAlpha1";
            this.numAlpha1.Size = new System.Drawing.Size(60, 19);
            this.numAlpha1.TabIndex = 11;
            this.numAlpha1.Value = new decimal(new int[] {
                        211,
                        0,
                        0,
                        65536});
            this.numAlpha1.Visible = false;
            // 
            // lblLambda2
            // 
            this.lblLambda2.AutoSize = true;
            this.lblLambda2.Location = new System.Drawing.Point(20, 137);
            this.lblLambda2.Name = "lblLambda2";
            this.lblLambda2.Size = new System.Drawing.Size(49, 17);
            this.lblLambda2.TabIndex = 8;
            this.lblLambda2.Text = "λ&2[um]:";
            this.lblLambda2.UseCompatibleTextRendering = true;
            // 
            // lblLambda1
            // 
            this.lblLambda1.AutoSize = true;
            this.lblLambda1.Location = new System.Drawing.Point(20, 82);
            this.lblLambda1.Name = "lblLambda1";
            this.lblLambda1.Size = new System.Drawing.Size(49, 17);
            this.lblLambda1.TabIndex = 4;
            this.lblLambda1.Text = "λ&1[um]:";
            this.lblLambda1.UseCompatibleTextRendering = true;
            // 
            // numLambda2
            // 
            this.numLambda2.DecimalPlaces = 2;
            this.numLambda2.Increment = new decimal(new int[] {
                        1,
                        0,
                        0,
                        65536});
            this.numLambda2.Location = new System.Drawing.Point(70, 135);
            this.numLambda2.Maximum = new decimal(new int[] {
                        1000000,
                        0,
                        0,
                        0});
            this.numLambda2.Minimum = new decimal(new int[] {
                        1,
                        0,
                        0,
                        65536});
            this.numLambda2.Name = "numLambda2";
            this.numLambda2.Size = new System.Drawing.Size(60, 19);
            this.numLambda2.TabIndex = 9;
            this.numLambda2.Value = new decimal(new int[] {
                        40,
                        0,
                        0,
                        0});
            this.numLambda2.ValueChanged += new System.EventHandler(this.numLambda2_ValueChanged);
            // 
            // numLambda1
            // 
            this.numLambda1.DecimalPlaces = 2;
            this.numLambda1.Increment = new decimal(new int[] {
                        1,
                        0,
                        0,
                        65536});
            this.numLambda1.Location = new System.Drawing.Point(70, 80);
            this.numLambda1.Maximum = new decimal(new int[] {
                        1000000,
                        0,
                        0,
                        0});
            this.numLambda1.Minimum = new decimal(new int[] {
                        1,
                        0,
                        0,
                        65536});
            this.numLambda1.Name = "numLambda1";
            this.numLambda1.Size = new System.Drawing.Size(60, 19);
            this.numLambda1.TabIndex = 5;
            this.numLambda1.Value = new decimal(new int[] {
                        15,
                        0,
                        0,
                        0});
            this.numLambda1.ValueChanged += new System.EventHandler(this.numLambda1_ValueChanged);
            // 
            // lblZ2
            // 
            this.lblZ2.AutoSize = true;
            this.lblZ2.Location = new System.Drawing.Point(20, 112);
            this.lblZ2.Name = "lblZ2";
            this.lblZ2.Size = new System.Drawing.Size(44, 17);
            this.lblZ2.TabIndex = 6;
            this.lblZ2.Text = "Z&2[um]:";
            this.lblZ2.UseCompatibleTextRendering = true;
            // 
            // lblZ1
            // 
            this.lblZ1.AutoSize = true;
            this.lblZ1.Location = new System.Drawing.Point(20, 57);
            this.lblZ1.Name = "lblZ1";
            this.lblZ1.Size = new System.Drawing.Size(44, 17);
            this.lblZ1.TabIndex = 2;
            this.lblZ1.Text = "Z&1[um]:";
            this.lblZ1.UseCompatibleTextRendering = true;
            // 
            // numZ2
            // 
            this.numZ2.Location = new System.Drawing.Point(70, 110);
            this.numZ2.Maximum = new decimal(new int[] {
                        10000,
                        0,
                        0,
                        0});
            this.numZ2.Minimum = new decimal(new int[] {
                        1,
                        0,
                        0,
                        0});
            this.numZ2.Name = "numZ2";
            this.numZ2.Size = new System.Drawing.Size(60, 19);
            this.numZ2.TabIndex = 7;
            this.numZ2.Value = new decimal(new int[] {
                        300,
                        0,
                        0,
                        0});
            this.numZ2.ValueChanged += new System.EventHandler(this.numZ2_ValueChanged);
            // 
            // numZ1
            // 
            this.numZ1.Location = new System.Drawing.Point(70, 55);
            this.numZ1.Maximum = new decimal(new int[] {
                        10000,
                        0,
                        0,
                        0});
            this.numZ1.Minimum = new decimal(new int[] {
                        1,
                        0,
                        0,
                        0});
            this.numZ1.Name = "numZ1";
            this.numZ1.Size = new System.Drawing.Size(60, 19);
            this.numZ1.TabIndex = 3;
            this.numZ1.Value = new decimal(new int[] {
                        3000,
                        0,
                        0,
                        0});
            this.numZ1.ValueChanged += new System.EventHandler(this.numZ1_ValueChanged);
            // 
            // chkAttenuation
            // 
            this.chkAttenuation.AutoSize = true;
            this.chkAttenuation.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.chkAttenuation.Location = new System.Drawing.Point(200, 25);
            this.chkAttenuation.Name = "chkAttenuation";
            this.chkAttenuation.Size = new System.Drawing.Size(83, 16);
            this.chkAttenuation.TabIndex = 0;
            this.chkAttenuation.Text = "&Attenuation";
            this.chkAttenuation.UseVisualStyleBackColor = true;
            this.chkAttenuation.Click += new System.EventHandler(this.chkAttenuation_Click);
            // 
            // grpTransducer
            // 
            this.grpTransducer.Controls.Add(this.numSolidAngle);
            this.grpTransducer.Controls.Add(this.chkSolidAngle);
            this.grpTransducer.Controls.Add(this.lblD);
            this.grpTransducer.Controls.Add(this.numD);
            this.grpTransducer.Controls.Add(this.lblF);
            this.grpTransducer.Controls.Add(this.numF);
            this.grpTransducer.Location = new System.Drawing.Point(210, 20);
            this.grpTransducer.Name = "grpTransducer";
            this.grpTransducer.Size = new System.Drawing.Size(180, 145);
            this.grpTransducer.TabIndex = 2;
            this.grpTransducer.TabStop = false;
            this.grpTransducer.Text = "Transducer";
            this.grpTransducer.UseCompatibleTextRendering = true;
            // 
            // numSolidAngle
            // 
            this.numSolidAngle.DecimalPlaces = 1;
            this.numSolidAngle.Increment = new decimal(new int[] {
                        1,
                        0,
                        0,
                        65536});
            this.numSolidAngle.Location = new System.Drawing.Point(105, 70);
            this.numSolidAngle.Maximum = new decimal(new int[] {
                        45,
                        0,
                        0,
                        0});
            this.numSolidAngle.Minimum = new decimal(new int[] {
                        1,
                        0,
                        0,
                        65536});
            this.numSolidAngle.Name = "numSolidAngle";
            this.numSolidAngle.Size = new System.Drawing.Size(40, 19);
            this.numSolidAngle.TabIndex = 3;
            this.numSolidAngle.Value = new decimal(new int[] {
                        22,
                        0,
                        0,
                        0});
            this.numSolidAngle.Visible = false;
            // 
            // chkSolidAngle
            // 
            this.chkSolidAngle.AutoSize = true;
            this.chkSolidAngle.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.chkSolidAngle.Location = new System.Drawing.Point(20, 51);
            this.chkSolidAngle.Name = "chkSolidAngle";
            this.chkSolidAngle.Size = new System.Drawing.Size(112, 16);
            this.chkSolidAngle.TabIndex = 2;
            this.chkSolidAngle.Text = "&Solid Angle[deg.]:";
            this.chkSolidAngle.UseVisualStyleBackColor = true;
            this.chkSolidAngle.Click += new System.EventHandler(this.chkSolidAngle_Click);
            // 
            // lblD
            // 
            this.lblD.AutoSize = true;
            this.lblD.Location = new System.Drawing.Point(20, 27);
            this.lblD.Name = "lblD";
            this.lblD.Size = new System.Drawing.Size(39, 17);
            this.lblD.TabIndex = 0;
            this.lblD.Text = "&D[um]:";
            this.lblD.UseCompatibleTextRendering = true;
            // 
            // numD
            // 
            this.numD.Location = new System.Drawing.Point(105, 25);
            this.numD.Maximum = new decimal(new int[] {
                        10000,
                        0,
                        0,
                        0});
            this.numD.Minimum = new decimal(new int[] {
                        10,
                        0,
                        0,
                        0});
            this.numD.Name = "numD";
            this.numD.Size = new System.Drawing.Size(60, 19);
            this.numD.TabIndex = 1;
            this.numD.Value = new decimal(new int[] {
                        2400,
                        0,
                        0,
                        0});
            this.numD.ValueChanged += new System.EventHandler(this.numD_ValueChanged);
            // 
            // lblF
            // 
            this.lblF.AutoSize = true;
            this.lblF.Location = new System.Drawing.Point(20, 112);
            this.lblF.Name = "lblF";
            this.lblF.Size = new System.Drawing.Size(42, 17);
            this.lblF.TabIndex = 4;
            this.lblF.Text = "f[&MHz]:";
            this.lblF.UseCompatibleTextRendering = true;
            this.lblF.Visible = false;
            // 
            // numF
            // 
            this.numF.DecimalPlaces = 2;
            this.numF.Location = new System.Drawing.Point(105, 110);
            this.numF.Maximum = new decimal(new int[] {
                        1000,
                        0,
                        0,
                        0});
            this.numF.Minimum = new decimal(new int[] {
                        1,
                        0,
                        0,
                        131072});
            this.numF.Name = "numF";
            this.numF.Size = new System.Drawing.Size(60, 19);
            this.numF.TabIndex = 5;
            this.numF.Value = new decimal(new int[] {
                        100,
                        0,
                        0,
                        0});
            this.numF.Visible = false;
            // 
            // btnExit
            // 
            this.btnExit.Location = new System.Drawing.Point(760, 325);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(100, 23);
            this.btnExit.TabIndex = 0;
            this.btnExit.Text = "&Exit";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // grpSonicField
            // 
            this.grpSonicField.Controls.Add(this.numHeightReso);
            this.grpSonicField.Controls.Add(this.lblHeightReso);
            this.grpSonicField.Controls.Add(this.cmbWidthReso);
            this.grpSonicField.Controls.Add(this.lblWidthReso);
            this.grpSonicField.Controls.Add(this.lblFullWidth);
            this.grpSonicField.Controls.Add(this.numFullWidth);
            this.grpSonicField.Location = new System.Drawing.Point(20, 20);
            this.grpSonicField.Name = "grpSonicField";
            this.grpSonicField.Size = new System.Drawing.Size(180, 145);
            this.grpSonicField.TabIndex = 1;
            this.grpSonicField.TabStop = false;
            this.grpSonicField.Text = "Sonic Field";
            this.grpSonicField.UseCompatibleTextRendering = true;
            // 
            // numHeightReso
            // 
            this.numHeightReso.Location = new System.Drawing.Point(100, 110);
            this.numHeightReso.Maximum = new decimal(new int[] {
                        4000,
                        0,
                        0,
                        0});
            this.numHeightReso.Minimum = new decimal(new int[] {
                        20,
                        0,
                        0,
                        0});
            this.numHeightReso.Name = "numHeightReso";
            this.numHeightReso.Size = new System.Drawing.Size(60, 19);
            this.numHeightReso.TabIndex = 5;
            this.numHeightReso.Value = new decimal(new int[] {
                        500,
                        0,
                        0,
                        0});
            this.numHeightReso.ValueChanged += new System.EventHandler(this.numHeightReso_ValueChanged);
            // 
            // lblHeightReso
            // 
            this.lblHeightReso.AutoSize = true;
            this.lblHeightReso.Location = new System.Drawing.Point(20, 95);
            this.lblHeightReso.Name = "lblHeightReso";
            this.lblHeightReso.Size = new System.Drawing.Size(110, 17);
            this.lblHeightReso.TabIndex = 4;
            this.lblHeightReso.Text = "&Height Reso.[pixels]:";
            this.lblHeightReso.UseCompatibleTextRendering = true;
            // 
            // cmbWidthReso
            // 
            this.cmbWidthReso.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbWidthReso.FormattingEnabled = true;
            this.cmbWidthReso.Items.AddRange(new object[] {
                        "256",
                        "512",
                        "1024"});
            this.cmbWidthReso.Location = new System.Drawing.Point(100, 70);
            this.cmbWidthReso.Name = "cmbWidthReso";
            this.cmbWidthReso.Size = new System.Drawing.Size(60, 20);
            this.cmbWidthReso.TabIndex = 3;
            this.cmbWidthReso.SelectedIndexChanged += new System.EventHandler(this.cmbWidthReso_SelectedIndexChanged);
            // 
            // lblWidthReso
            // 
            this.lblWidthReso.AutoSize = true;
            this.lblWidthReso.Location = new System.Drawing.Point(20, 52);
            this.lblWidthReso.Name = "lblWidthReso";
            this.lblWidthReso.Size = new System.Drawing.Size(105, 17);
            this.lblWidthReso.TabIndex = 2;
            this.lblWidthReso.Text = "Width &Reso.[pixels]:";
            this.lblWidthReso.UseCompatibleTextRendering = true;
            // 
            // lblFullWidth
            // 
            this.lblFullWidth.AutoSize = true;
            this.lblFullWidth.Location = new System.Drawing.Point(20, 27);
            this.lblFullWidth.Name = "lblFullWidth";
            this.lblFullWidth.Size = new System.Drawing.Size(81, 17);
            this.lblFullWidth.TabIndex = 0;
            this.lblFullWidth.Text = "&Full Width[um]:";
            this.lblFullWidth.UseCompatibleTextRendering = true;
            // 
            // numFullWidth
            // 
            this.numFullWidth.Location = new System.Drawing.Point(105, 25);
            this.numFullWidth.Maximum = new decimal(new int[] {
                        100000,
                        0,
                        0,
                        0});
            this.numFullWidth.Minimum = new decimal(new int[] {
                        100,
                        0,
                        0,
                        0});
            this.numFullWidth.Name = "numFullWidth";
            this.numFullWidth.Size = new System.Drawing.Size(60, 19);
            this.numFullWidth.TabIndex = 1;
            this.numFullWidth.Value = new decimal(new int[] {
                        6000,
                        0,
                        0,
                        0});
            this.numFullWidth.ValueChanged += new System.EventHandler(this.numFullWidth_ValueChanged);
            // 
            // numLowerThreshold
            // 
            this.numLowerThreshold.DecimalPlaces = 1;
            this.numLowerThreshold.Increment = new decimal(new int[] {
                        1,
                        0,
                        0,
                        65536});
            this.numLowerThreshold.Location = new System.Drawing.Point(810, 235);
            this.numLowerThreshold.Maximum = new decimal(new int[] {
                        999999,
                        0,
                        0,
                        65536});
            this.numLowerThreshold.Name = "numLowerThreshold";
            this.numLowerThreshold.Size = new System.Drawing.Size(65, 19);
            this.numLowerThreshold.TabIndex = 1;
            this.numLowerThreshold.ValueChanged += new System.EventHandler(this.numLowerThreshold_ValueChanged);
            // 
            // picSonicField
            // 
            this.picSonicField.Location = new System.Drawing.Point(0, 0);
            this.picSonicField.Name = "picSonicField";
            this.picSonicField.Size = new System.Drawing.Size(200, 250);
            this.picSonicField.TabIndex = 0;
            this.picSonicField.TabStop = false;
            this.picSonicField.Paint += new System.Windows.Forms.PaintEventHandler(this.picSonicField_Paint);
            this.picSonicField.Layout += new System.Windows.Forms.LayoutEventHandler(this.picSonicField_Layout);
            this.picSonicField.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picSonicField_MouseDown);
            // 
            // numUpperThreshold
            // 
            this.numUpperThreshold.DecimalPlaces = 1;
            this.numUpperThreshold.Increment = new decimal(new int[] {
                        1,
                        0,
                        0,
                        65536});
            this.numUpperThreshold.Location = new System.Drawing.Point(810, 0);
            this.numUpperThreshold.Maximum = new decimal(new int[] {
                        100000,
                        0,
                        0,
                        0});
            this.numUpperThreshold.Minimum = new decimal(new int[] {
                        1,
                        0,
                        0,
                        65536});
            this.numUpperThreshold.Name = "numUpperThreshold";
            this.numUpperThreshold.Size = new System.Drawing.Size(65, 19);
            this.numUpperThreshold.TabIndex = 0;
            this.numUpperThreshold.Value = new decimal(new int[] {
                        200,
                        0,
                        0,
                        0});
            this.numUpperThreshold.ValueChanged += new System.EventHandler(this.numUpperThreshold_ValueChanged);
            // 
            // picBeam
            // 
            this.picBeam.Location = new System.Drawing.Point(400, 0);
            this.picBeam.Name = "picBeam";
            this.picBeam.Size = new System.Drawing.Size(200, 250);
            this.picBeam.TabIndex = 1;
            this.picBeam.TabStop = false;
            this.picBeam.Paint += new System.Windows.Forms.PaintEventHandler(this.picBeam_Paint);
            this.picBeam.Layout += new System.Windows.Forms.LayoutEventHandler(this.picBeam_Layout);
            // 
            // mnuClipboard
            // 
            this.mnuClipboard.Items.AddRange(((System.Windows.Forms.ToolStripItem[])(new System.Windows.Forms.ToolStripItem[] {
                        this.itmCopyImageToClipboard,
                        this.itmCopyProfileToClipboard})));
            this.mnuClipboard.Name = "mnuClipboard";
            this.mnuClipboard.Size = new System.Drawing.Size(207, 48);
            // 
            // itmCopyImageToClipboard
            // 
            this.itmCopyImageToClipboard.Name = "itmCopyImageToClipboard";
            this.itmCopyImageToClipboard.Size = new System.Drawing.Size(206, 22);
            this.itmCopyImageToClipboard.Text = "Copy Image to Clipboard";
            this.itmCopyImageToClipboard.Click += new System.EventHandler(this.itmCopyImageToClipboard_Click);
            // 
            // itmCopyProfileToClipboard
            // 
            this.itmCopyProfileToClipboard.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.itmCopyProfileToClipboard.Name = "itmCopyProfileToClipboard";
            this.itmCopyProfileToClipboard.Size = new System.Drawing.Size(206, 22);
            this.itmCopyProfileToClipboard.Text = "&Copy Profile to Clipboard";
            this.itmCopyProfileToClipboard.Click += new System.EventHandler(this.itmCopyProfileToClipboard_Click);
            // 
            // UltrasonicMicroscope
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(884, 661);
            this.Controls.Add(this.splMain);
            this.Controls.Add(this.mnuMainMenu);
            this.MainMenuStrip = this.mnuMainMenu;
            this.MinimumSize = new System.Drawing.Size(900, 700);
            this.Name = "UltrasonicMicroscope";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Ultrasonic Microscope";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UltrasonicMicroscope_FormClosing);
            this.Load += new System.EventHandler(this.UltrasonicMicroscope_Load);
            this.Layout += new System.Windows.Forms.LayoutEventHandler(this.UltrasonicMicroscope_Layout);
            this.mnuMainMenu.ResumeLayout(false);
            this.mnuMainMenu.PerformLayout();
            this.splMain.Panel1.ResumeLayout(false);
            this.splMain.Panel1.PerformLayout();
            this.splMain.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splMain)).EndInit();
            this.splMain.ResumeLayout(false);
            this.grpSimulation.ResumeLayout(false);
            this.grpSimulation.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numBeamRange)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numZ)).EndInit();
            this.grpMedium.ResumeLayout(false);
            this.grpMedium.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numR2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numR1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numAlpha2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numAlpha1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numLambda2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numLambda1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numZ2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numZ1)).EndInit();
            this.grpTransducer.ResumeLayout(false);
            this.grpTransducer.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numSolidAngle)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numD)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numF)).EndInit();
            this.grpSonicField.ResumeLayout(false);
            this.grpSonicField.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numHeightReso)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numFullWidth)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numLowerThreshold)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picSonicField)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numUpperThreshold)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picBeam)).EndInit();
            this.mnuClipboard.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (this.components != null)
                    {
                        this.components.Dispose();
                    }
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
    }
}
