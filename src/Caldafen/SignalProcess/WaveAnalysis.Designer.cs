using DaldeRex;
using Caldafen.Image;
using System.Windows.Forms.DataVisualization.Charting;

namespace Caldafen.SignalProcess
{
    public partial class WaveAnalysis:HelpfulForm{
        void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.cntMain = new System.Windows.Forms.ToolStripContainer();
            this.stsStatusBar = new System.Windows.Forms.StatusStrip();
            this.tabWaveAnalysis = new System.Windows.Forms.TabControl();
            this.tpgMeas = new System.Windows.Forms.TabPage();
            this.pnlMeasurement = new System.Windows.Forms.Panel();
            this.btnSmoothSystemSetup = new System.Windows.Forms.Button();
            this.chkSystem = new System.Windows.Forms.CheckBox();
            this.chkAmpAndPhase = new System.Windows.Forms.CheckBox();
            this.chkRaw = new System.Windows.Forms.CheckBox();
            this.splMeas = new System.Windows.Forms.SplitContainer();
            this.tabMeas = new System.Windows.Forms.TabControl();
            this.tpgMeasVertical = new System.Windows.Forms.TabPage();
            this.grpMeasAlign = new System.Windows.Forms.GroupBox();
            this.btnMeasAlignTile = new System.Windows.Forms.Button();
            this.btnMeasAlignCenter = new System.Windows.Forms.Button();
            this.grpMeasVCursor = new System.Windows.Forms.GroupBox();
            this.btnMeasPp = new System.Windows.Forms.Button();
            this.lblMeasLowerCursor = new System.Windows.Forms.Label();
            this.lblMeasUpperCursor = new System.Windows.Forms.Label();
            this.chkMeasShowVCursor = new System.Windows.Forms.CheckBox();
            this.numMeasLowerCursor = new System.Windows.Forms.NumericUpDown();
            this.numMeasUpperCursor = new System.Windows.Forms.NumericUpDown();
            this.grpMeasVScale = new System.Windows.Forms.GroupBox();
            this.btnMeasVScaleApplyAll = new System.Windows.Forms.Button();
            this.trkMeasVScale = new System.Windows.Forms.TrackBar();
            this.tpgMeasHorizontal = new System.Windows.Forms.TabPage();
            this.grpMeasHScale = new System.Windows.Forms.GroupBox();
            this.btnSamplingSetup = new System.Windows.Forms.Button();
            this.rdoMeasFolding = new System.Windows.Forms.RadioButton();
            this.rdoMeasFullScale = new System.Windows.Forms.RadioButton();
            this.grpMeasHCursor = new System.Windows.Forms.GroupBox();
            this.lblMeasRightCursor = new System.Windows.Forms.Label();
            this.lblMeasLeftCursor = new System.Windows.Forms.Label();
            this.chkMeasShowHCursor = new System.Windows.Forms.CheckBox();
            this.numMeasRightCursor = new System.Windows.Forms.NumericUpDown();
            this.numMeasLeftCursor = new System.Windows.Forms.NumericUpDown();
            this.grpAoiSelect = new System.Windows.Forms.GroupBox();
            this.rdoAoi4 = new System.Windows.Forms.RadioButton();
            this.rdoAoi1 = new System.Windows.Forms.RadioButton();
            this.rdoAoi3 = new System.Windows.Forms.RadioButton();
            this.rdoAoi2 = new System.Windows.Forms.RadioButton();
            this.splMeasGraph = new System.Windows.Forms.SplitContainer();
            this.picMeasGraph = new System.Windows.Forms.PictureBox();
            this.btnMeasStretch = new System.Windows.Forms.Button();
            this.picMeasTimeBar = new System.Windows.Forms.PictureBox();
            this.numMeasEndTime = new System.Windows.Forms.NumericUpDown();
            this.numMeasStartTime = new System.Windows.Forms.NumericUpDown();
            this.tpgDriveWave = new System.Windows.Forms.TabPage();
            this.splDriveWave = new System.Windows.Forms.SplitContainer();
            this.grpLoadWaveFile = new System.Windows.Forms.GroupBox();
            this.chkCh4 = new System.Windows.Forms.CheckBox();
            this.chkCh3 = new System.Windows.Forms.CheckBox();
            this.chkCh2 = new System.Windows.Forms.CheckBox();
            this.chkCh1 = new System.Windows.Forms.CheckBox();
            this.tabDriveWave = new System.Windows.Forms.TabControl();
            this.tpgDriveWaveVertical = new System.Windows.Forms.TabPage();
            this.grpDriveWaveAlign = new System.Windows.Forms.GroupBox();
            this.btnDriveWaveAlignTile = new System.Windows.Forms.Button();
            this.btnDriveWaveAlignCenter = new System.Windows.Forms.Button();
            this.grpDriveWaveVCursor = new System.Windows.Forms.GroupBox();
            this.btnDriveWavePp = new System.Windows.Forms.Button();
            this.lblDriveWaveLowerCursor = new System.Windows.Forms.Label();
            this.lblDriveWaveUpperCursor = new System.Windows.Forms.Label();
            this.chkDriveWaveShowVCursor = new System.Windows.Forms.CheckBox();
            this.numDriveWaveLowerCursor = new System.Windows.Forms.NumericUpDown();
            this.numDriveWaveUpperCursor = new System.Windows.Forms.NumericUpDown();
            this.grpDriveWaveVScale = new System.Windows.Forms.GroupBox();
            this.btnDriveWaveVScaleApplyAll = new System.Windows.Forms.Button();
            this.trkDriveWaveVScale = new System.Windows.Forms.TrackBar();
            this.tpgDriveWaveHorizontal = new System.Windows.Forms.TabPage();
            this.grpDriveWaveHCursor = new System.Windows.Forms.GroupBox();
            this.lblDriveWaveRightCursor = new System.Windows.Forms.Label();
            this.lblDriveWaveLeftCursor = new System.Windows.Forms.Label();
            this.chkDriveWaveShowHCursor = new System.Windows.Forms.CheckBox();
            this.numDriveWaveRightCursor = new System.Windows.Forms.NumericUpDown();
            this.numDriveWaveLeftCursor = new System.Windows.Forms.NumericUpDown();
            this.tpgDriveWaveLink = new System.Windows.Forms.TabPage();
            this.lblLinkAoi4 = new System.Windows.Forms.Label();
            this.lblLinkAoi3 = new System.Windows.Forms.Label();
            this.lblLinkAoi2 = new System.Windows.Forms.Label();
            this.cmbLinkAoi4 = new System.Windows.Forms.ComboBox();
            this.cmbLinkAoi3 = new System.Windows.Forms.ComboBox();
            this.cmbLinkAoi2 = new System.Windows.Forms.ComboBox();
            this.cmbLinkAoi1 = new System.Windows.Forms.ComboBox();
            this.lblLinkAoi1 = new System.Windows.Forms.Label();
            this.grpChSelect = new System.Windows.Forms.GroupBox();
            this.rdoCh4 = new System.Windows.Forms.RadioButton();
            this.rdoCh1 = new System.Windows.Forms.RadioButton();
            this.rdoCh3 = new System.Windows.Forms.RadioButton();
            this.rdoCh2 = new System.Windows.Forms.RadioButton();
            this.splDriveWaveGraph = new System.Windows.Forms.SplitContainer();
            this.picDriveWaveGraph = new System.Windows.Forms.PictureBox();
            this.btnDriveWaveStretch = new System.Windows.Forms.Button();
            this.picDriveWaveTimeBar = new System.Windows.Forms.PictureBox();
            this.numDriveWaveEndTime = new System.Windows.Forms.NumericUpDown();
            this.numDriveWaveStartTime = new System.Windows.Forms.NumericUpDown();
            this.mnuMainMenu = new System.Windows.Forms.MenuStrip();
            this.itmFile = new System.Windows.Forms.ToolStripMenuItem();
            this.itmSaveAsImageFile = new System.Windows.Forms.ToolStripMenuItem();
            this.itmSaveAsCsvFile = new System.Windows.Forms.ToolStripMenuItem();
            this.sepSaveAsCsvFile = new System.Windows.Forms.ToolStripSeparator();
            this.itmPageSetup = new System.Windows.Forms.ToolStripMenuItem();
            this.itmPrintPreview = new System.Windows.Forms.ToolStripMenuItem();
            this.itmPrint = new System.Windows.Forms.ToolStripMenuItem();
            this.sepPrint = new System.Windows.Forms.ToolStripSeparator();
            this.itmExit = new System.Windows.Forms.ToolStripMenuItem();
            this.itmEdit = new System.Windows.Forms.ToolStripMenuItem();
            this.itmCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.itmBackColor = new System.Windows.Forms.ToolStripMenuItem();
            this.itmAoiColorSetup = new System.Windows.Forms.ToolStripMenuItem();
            this.itmGridColor = new System.Windows.Forms.ToolStripMenuItem();
            this.itmTickMarkLabelColor = new System.Windows.Forms.ToolStripMenuItem();
            this.itmHCursorColor = new System.Windows.Forms.ToolStripMenuItem();
            this.sepHCursorColor = new System.Windows.Forms.ToolStripSeparator();
            this.itmGraphOpacity = new System.Windows.Forms.ToolStripMenuItem();
            this.tipWaveAnalysis = new System.Windows.Forms.ToolTip(this.components);
            this.mnuAoiVisible = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.itmAoiShow = new System.Windows.Forms.ToolStripMenuItem();
            this.itmAoiHide = new System.Windows.Forms.ToolStripMenuItem();
            this.itmAoiHideRests = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuChVisible = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.itmChShow = new System.Windows.Forms.ToolStripMenuItem();
            this.itmChHide = new System.Windows.Forms.ToolStripMenuItem();
            this.itmChHideRests = new System.Windows.Forms.ToolStripMenuItem();
            this.cntMain.BottomToolStripPanel.SuspendLayout();
            this.cntMain.ContentPanel.SuspendLayout();
            this.cntMain.TopToolStripPanel.SuspendLayout();
            this.cntMain.SuspendLayout();
            this.tabWaveAnalysis.SuspendLayout();
            this.tpgMeas.SuspendLayout();
            this.pnlMeasurement.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splMeas)).BeginInit();
            this.splMeas.Panel1.SuspendLayout();
            this.splMeas.Panel2.SuspendLayout();
            this.splMeas.SuspendLayout();
            this.tabMeas.SuspendLayout();
            this.tpgMeasVertical.SuspendLayout();
            this.grpMeasAlign.SuspendLayout();
            this.grpMeasVCursor.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numMeasLowerCursor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numMeasUpperCursor)).BeginInit();
            this.grpMeasVScale.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trkMeasVScale)).BeginInit();
            this.tpgMeasHorizontal.SuspendLayout();
            this.grpMeasHScale.SuspendLayout();
            this.grpMeasHCursor.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numMeasRightCursor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numMeasLeftCursor)).BeginInit();
            this.grpAoiSelect.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splMeasGraph)).BeginInit();
            this.splMeasGraph.Panel1.SuspendLayout();
            this.splMeasGraph.Panel2.SuspendLayout();
            this.splMeasGraph.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picMeasGraph)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picMeasTimeBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numMeasEndTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numMeasStartTime)).BeginInit();
            this.tpgDriveWave.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splDriveWave)).BeginInit();
            this.splDriveWave.Panel1.SuspendLayout();
            this.splDriveWave.Panel2.SuspendLayout();
            this.splDriveWave.SuspendLayout();
            this.grpLoadWaveFile.SuspendLayout();
            this.tabDriveWave.SuspendLayout();
            this.tpgDriveWaveVertical.SuspendLayout();
            this.grpDriveWaveAlign.SuspendLayout();
            this.grpDriveWaveVCursor.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numDriveWaveLowerCursor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDriveWaveUpperCursor)).BeginInit();
            this.grpDriveWaveVScale.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trkDriveWaveVScale)).BeginInit();
            this.tpgDriveWaveHorizontal.SuspendLayout();
            this.grpDriveWaveHCursor.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numDriveWaveRightCursor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDriveWaveLeftCursor)).BeginInit();
            this.tpgDriveWaveLink.SuspendLayout();
            this.grpChSelect.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splDriveWaveGraph)).BeginInit();
            this.splDriveWaveGraph.Panel1.SuspendLayout();
            this.splDriveWaveGraph.Panel2.SuspendLayout();
            this.splDriveWaveGraph.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picDriveWaveGraph)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picDriveWaveTimeBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDriveWaveEndTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDriveWaveStartTime)).BeginInit();
            this.mnuMainMenu.SuspendLayout();
            this.mnuAoiVisible.SuspendLayout();
            this.mnuChVisible.SuspendLayout();
            this.SuspendLayout();
            // 
            // cntMain
            // 
            // 
            // cntMain.BottomToolStripPanel
            // 
            this.cntMain.BottomToolStripPanel.Controls.Add(this.stsStatusBar);
            // 
            // cntMain.ContentPanel
            // 
            this.cntMain.ContentPanel.BackColor = System.Drawing.SystemColors.Control;
            this.cntMain.ContentPanel.Controls.Add(this.tabWaveAnalysis);
            this.cntMain.ContentPanel.Size = new System.Drawing.Size(684, 614);
            this.cntMain.ContentPanel.Layout += new System.Windows.Forms.LayoutEventHandler(this.cntMain_ContentPanel_Layout);
            this.cntMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cntMain.Location = new System.Drawing.Point(0, 0);
            this.cntMain.Name = "cntMain";
            this.cntMain.Size = new System.Drawing.Size(684, 662);
            this.cntMain.TabIndex = 0;
            // 
            // cntMain.TopToolStripPanel
            // 
            this.cntMain.TopToolStripPanel.Controls.Add(this.mnuMainMenu);
            // 
            // stsStatusBar
            // 
            this.stsStatusBar.Dock = System.Windows.Forms.DockStyle.None;
            this.stsStatusBar.Location = new System.Drawing.Point(0, 0);
            this.stsStatusBar.Name = "stsStatusBar";
            this.stsStatusBar.Size = new System.Drawing.Size(684, 22);
            this.stsStatusBar.TabIndex = 0;
            this.stsStatusBar.Text = "statusStrip1";
            // 
            // tabWaveAnalysis
            // 
            this.tabWaveAnalysis.Controls.Add(this.tpgMeas);
            this.tabWaveAnalysis.Controls.Add(this.tpgDriveWave);
            this.tabWaveAnalysis.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabWaveAnalysis.Location = new System.Drawing.Point(0, 0);
            this.tabWaveAnalysis.Name = "tabWaveAnalysis";
            this.tabWaveAnalysis.SelectedIndex = 0;
            this.tabWaveAnalysis.Size = new System.Drawing.Size(684, 614);
            this.tabWaveAnalysis.TabIndex = 0;
            this.tabWaveAnalysis.SelectedIndexChanged += new System.EventHandler(this.tabWaveAnalysis_SelectedIndexChanged);
            this.tabWaveAnalysis.Deselecting += new System.Windows.Forms.TabControlCancelEventHandler(this.tabWaveAnalysis_Deselecting);
            // 
            // tpgMeas
            // 
            this.tpgMeas.Controls.Add(this.pnlMeasurement);
            this.tpgMeas.Controls.Add(this.splMeas);
            this.tpgMeas.Location = new System.Drawing.Point(4, 22);
            this.tpgMeas.Name = "tpgMeas";
            this.tpgMeas.Padding = new System.Windows.Forms.Padding(3);
            this.tpgMeas.Size = new System.Drawing.Size(676, 588);
            this.tpgMeas.TabIndex = 0;
            this.tpgMeas.Text = "Measurement";
            this.tpgMeas.UseVisualStyleBackColor = true;
            this.tpgMeas.Layout += new System.Windows.Forms.LayoutEventHandler(this.tpgMeas_Layout);
            // 
            // pnlMeasurement
            // 
            this.pnlMeasurement.Controls.Add(this.btnSmoothSystemSetup);
            this.pnlMeasurement.Controls.Add(this.chkSystem);
            this.pnlMeasurement.Controls.Add(this.chkAmpAndPhase);
            this.pnlMeasurement.Controls.Add(this.chkRaw);
            this.pnlMeasurement.Location = new System.Drawing.Point(3, 3);
            this.pnlMeasurement.Name = "pnlMeasurement";
            this.pnlMeasurement.Size = new System.Drawing.Size(670, 25);
            this.pnlMeasurement.TabIndex = 2;
            // 
            // btnSmoothSystemSetup
            // 
            this.btnSmoothSystemSetup.Location = new System.Drawing.Point(310, 1);
            this.btnSmoothSystemSetup.Name = "btnSmoothSystemSetup";
            this.btnSmoothSystemSetup.Size = new System.Drawing.Size(90, 23);
            this.btnSmoothSystemSetup.TabIndex = 3;
            this.btnSmoothSystemSetup.Text = "Smooth Sys.";
            this.btnSmoothSystemSetup.UseVisualStyleBackColor = true;
            this.btnSmoothSystemSetup.Click += new System.EventHandler(this.btnSmoothSystemSetup_Click);
            // 
            // chkSystem
            // 
            this.chkSystem.Appearance = System.Windows.Forms.Appearance.Button;
            this.chkSystem.BackColor = System.Drawing.Color.DarkGray;
            this.chkSystem.Location = new System.Drawing.Point(205, 1);
            this.chkSystem.Name = "chkSystem";
            this.chkSystem.Size = new System.Drawing.Size(100, 23);
            this.chkSystem.TabIndex = 2;
            this.chkSystem.Text = "System";
            this.chkSystem.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chkSystem.UseVisualStyleBackColor = false;
            this.chkSystem.Click += new System.EventHandler(this.chkSystem_Click);
            // 
            // chkAmpAndPhase
            // 
            this.chkAmpAndPhase.Appearance = System.Windows.Forms.Appearance.Button;
            this.chkAmpAndPhase.BackColor = System.Drawing.Color.DarkGray;
            this.chkAmpAndPhase.Location = new System.Drawing.Point(105, 1);
            this.chkAmpAndPhase.Name = "chkAmpAndPhase";
            this.chkAmpAndPhase.Size = new System.Drawing.Size(100, 23);
            this.chkAmpAndPhase.TabIndex = 1;
            this.chkAmpAndPhase.Text = "Amp&&Phase";
            this.chkAmpAndPhase.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chkAmpAndPhase.UseVisualStyleBackColor = false;
            this.chkAmpAndPhase.Click += new System.EventHandler(this.chkAmpAndPhase_Click);
            // 
            // chkRaw
            // 
            this.chkRaw.Appearance = System.Windows.Forms.Appearance.Button;
            this.chkRaw.BackColor = System.Drawing.Color.Lime;
            this.chkRaw.Checked = true;
            this.chkRaw.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkRaw.Location = new System.Drawing.Point(5, 1);
            this.chkRaw.Name = "chkRaw";
            this.chkRaw.Size = new System.Drawing.Size(100, 23);
            this.chkRaw.TabIndex = 0;
            this.chkRaw.Text = "Raw";
            this.chkRaw.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chkRaw.UseVisualStyleBackColor = false;
            this.chkRaw.Click += new System.EventHandler(this.chkRaw_Click);
            // 
            // splMeas
            // 
            this.splMeas.ImeMode = System.Windows.Forms.ImeMode.Katakana;
            this.splMeas.Location = new System.Drawing.Point(3, 28);
            this.splMeas.Name = "splMeas";
            // 
            // splMeas.Panel1
            // 
            this.splMeas.Panel1.Controls.Add(this.tabMeas);
            this.splMeas.Panel1.Controls.Add(this.grpAoiSelect);
            this.splMeas.Panel1.Layout += new System.Windows.Forms.LayoutEventHandler(this.splMeas_Panel1_Layout);
            this.splMeas.Panel1MinSize = 160;
            // 
            // splMeas.Panel2
            // 
            this.splMeas.Panel2.BackColor = System.Drawing.Color.Transparent;
            this.splMeas.Panel2.Controls.Add(this.splMeasGraph);
            this.splMeas.Panel2MinSize = 210;
            this.splMeas.Size = new System.Drawing.Size(670, 557);
            this.splMeas.SplitterDistance = 170;
            this.splMeas.TabIndex = 0;
            // 
            // tabMeas
            // 
            this.tabMeas.Controls.Add(this.tpgMeasVertical);
            this.tabMeas.Controls.Add(this.tpgMeasHorizontal);
            this.tabMeas.Location = new System.Drawing.Point(0, 100);
            this.tabMeas.Multiline = true;
            this.tabMeas.Name = "tabMeas";
            this.tabMeas.SelectedIndex = 0;
            this.tabMeas.Size = new System.Drawing.Size(168, 457);
            this.tabMeas.TabIndex = 1;
            this.tabMeas.SelectedIndexChanged += new System.EventHandler(this.tabMeas_SelectedIndexChanged);
            // 
            // tpgMeasVertical
            // 
            this.tpgMeasVertical.AutoScroll = true;
            this.tpgMeasVertical.Controls.Add(this.grpMeasAlign);
            this.tpgMeasVertical.Controls.Add(this.grpMeasVCursor);
            this.tpgMeasVertical.Controls.Add(this.grpMeasVScale);
            this.tpgMeasVertical.Location = new System.Drawing.Point(4, 22);
            this.tpgMeasVertical.Name = "tpgMeasVertical";
            this.tpgMeasVertical.Padding = new System.Windows.Forms.Padding(3);
            this.tpgMeasVertical.Size = new System.Drawing.Size(160, 431);
            this.tpgMeasVertical.TabIndex = 0;
            this.tpgMeasVertical.Text = "Vertical";
            this.tpgMeasVertical.UseVisualStyleBackColor = true;
            this.tpgMeasVertical.Layout += new System.Windows.Forms.LayoutEventHandler(this.tpgMeasVertical_Layout);
            // 
            // grpMeasAlign
            // 
            this.grpMeasAlign.Controls.Add(this.btnMeasAlignTile);
            this.grpMeasAlign.Controls.Add(this.btnMeasAlignCenter);
            this.grpMeasAlign.Location = new System.Drawing.Point(5, minimumDataLengthForWaveSmoothing);
            this.grpMeasAlign.Name = "grpMeasAlign";
            this.grpMeasAlign.Size = new System.Drawing.Size(150, 55);
            this.grpMeasAlign.TabIndex = 0;
            this.grpMeasAlign.TabStop = false;
            this.grpMeasAlign.Text = "Align";
            this.grpMeasAlign.UseCompatibleTextRendering = true;
            // 
            // btnMeasAlignTile
            // 
            this.btnMeasAlignTile.Location = new System.Drawing.Point(75, 20);
            this.btnMeasAlignTile.Name = "btnMeasAlignTile";
            this.btnMeasAlignTile.Size = new System.Drawing.Size(60, 24);
            this.btnMeasAlignTile.TabIndex = 1;
            this.btnMeasAlignTile.Text = "&Tile";
            this.btnMeasAlignTile.UseCompatibleTextRendering = true;
            this.btnMeasAlignTile.UseVisualStyleBackColor = true;
            this.btnMeasAlignTile.Click += new System.EventHandler(this.btnMeasAlignTile_Click);
            // 
            // btnMeasAlignCenter
            // 
            this.btnMeasAlignCenter.Location = new System.Drawing.Point(15, 20);
            this.btnMeasAlignCenter.Name = "btnMeasAlignCenter";
            this.btnMeasAlignCenter.Size = new System.Drawing.Size(60, 24);
            this.btnMeasAlignCenter.TabIndex = 0;
            this.btnMeasAlignCenter.Text = "&Center";
            this.btnMeasAlignCenter.UseCompatibleTextRendering = true;
            this.btnMeasAlignCenter.UseVisualStyleBackColor = true;
            this.btnMeasAlignCenter.Click += new System.EventHandler(this.btnMeasAlignCenter_Click);
            // 
            // grpMeasVCursor
            // 
            this.grpMeasVCursor.BackColor = System.Drawing.SystemColors.Control;
            this.grpMeasVCursor.Controls.Add(this.btnMeasPp);
            this.grpMeasVCursor.Controls.Add(this.lblMeasLowerCursor);
            this.grpMeasVCursor.Controls.Add(this.lblMeasUpperCursor);
            this.grpMeasVCursor.Controls.Add(this.chkMeasShowVCursor);
            this.grpMeasVCursor.Controls.Add(this.numMeasLowerCursor);
            this.grpMeasVCursor.Controls.Add(this.numMeasUpperCursor);
            this.grpMeasVCursor.Location = new System.Drawing.Point(5, 180);
            this.grpMeasVCursor.Name = "grpMeasVCursor";
            this.grpMeasVCursor.Size = new System.Drawing.Size(150, 130);
            this.grpMeasVCursor.TabIndex = 2;
            this.grpMeasVCursor.TabStop = false;
            this.grpMeasVCursor.Text = "Cursor";
            this.grpMeasVCursor.UseCompatibleTextRendering = true;
            // 
            // btnMeasPp
            // 
            this.btnMeasPp.Location = new System.Drawing.Point(45, 95);
            this.btnMeasPp.Name = "btnMeasPp";
            this.btnMeasPp.Size = new System.Drawing.Size(90, 24);
            this.btnMeasPp.TabIndex = 5;
            this.btnMeasPp.Text = "&P-P";
            this.tipWaveAnalysis.SetToolTip(this.btnMeasPp, "Peak To Peak");
            this.btnMeasPp.UseCompatibleTextRendering = true;
            this.btnMeasPp.UseVisualStyleBackColor = true;
            this.btnMeasPp.Visible = false;
            this.btnMeasPp.Click += new System.EventHandler(this.btnMeasPp_Click);
            // 
            // lblMeasLowerCursor
            // 
            this.lblMeasLowerCursor.AutoSize = true;
            this.lblMeasLowerCursor.BackColor = System.Drawing.Color.Transparent;
            this.lblMeasLowerCursor.Location = new System.Drawing.Point(25, 72);
            this.lblMeasLowerCursor.Name = "lblMeasLowerCursor";
            this.lblMeasLowerCursor.Size = new System.Drawing.Size(38, 17);
            this.lblMeasLowerCursor.TabIndex = 2;
            this.lblMeasLowerCursor.Text = "&Lower:";
            this.lblMeasLowerCursor.UseCompatibleTextRendering = true;
            this.lblMeasLowerCursor.Visible = false;
            // 
            // lblMeasUpperCursor
            // 
            this.lblMeasUpperCursor.AutoSize = true;
            this.lblMeasUpperCursor.BackColor = System.Drawing.Color.Transparent;
            this.lblMeasUpperCursor.Location = new System.Drawing.Point(25, 52);
            this.lblMeasUpperCursor.Name = "lblMeasUpperCursor";
            this.lblMeasUpperCursor.Size = new System.Drawing.Size(38, 17);
            this.lblMeasUpperCursor.TabIndex = 1;
            this.lblMeasUpperCursor.Text = "&Upper:";
            this.lblMeasUpperCursor.UseCompatibleTextRendering = true;
            this.lblMeasUpperCursor.Visible = false;
            // 
            // chkMeasShowVCursor
            // 
            this.chkMeasShowVCursor.Appearance = System.Windows.Forms.Appearance.Button;
            this.chkMeasShowVCursor.Location = new System.Drawing.Point(15, 20);
            this.chkMeasShowVCursor.Name = "chkMeasShowVCursor";
            this.chkMeasShowVCursor.Size = new System.Drawing.Size(120, 24);
            this.chkMeasShowVCursor.TabIndex = 0;
            this.chkMeasShowVCursor.Text = "Show &Cursor";
            this.chkMeasShowVCursor.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chkMeasShowVCursor.UseCompatibleTextRendering = true;
            this.chkMeasShowVCursor.UseVisualStyleBackColor = true;
            this.chkMeasShowVCursor.CheckedChanged += new System.EventHandler(this.chkMeasShowVCursor_CheckedChanged);
            // 
            // numMeasLowerCursor
            // 
            this.numMeasLowerCursor.Location = new System.Drawing.Point(65, 70);
            this.numMeasLowerCursor.Name = "numMeasLowerCursor";
            this.numMeasLowerCursor.Size = new System.Drawing.Size(70, 19);
            this.numMeasLowerCursor.TabIndex = 4;
            this.numMeasLowerCursor.Visible = false;
            this.numMeasLowerCursor.ValueChanged += new System.EventHandler(this.numMeasLowerCursor_ValueChanged);
            // 
            // numMeasUpperCursor
            // 
            this.numMeasUpperCursor.Location = new System.Drawing.Point(65, 50);
            this.numMeasUpperCursor.Name = "numMeasUpperCursor";
            this.numMeasUpperCursor.Size = new System.Drawing.Size(70, 19);
            this.numMeasUpperCursor.TabIndex = 3;
            this.numMeasUpperCursor.Visible = false;
            this.numMeasUpperCursor.ValueChanged += new System.EventHandler(this.numMeasUpperCursor_ValueChanged);
            // 
            // grpMeasVScale
            // 
            this.grpMeasVScale.BackColor = System.Drawing.SystemColors.Control;
            this.grpMeasVScale.Controls.Add(this.btnMeasVScaleApplyAll);
            this.grpMeasVScale.Controls.Add(this.trkMeasVScale);
            this.grpMeasVScale.Location = new System.Drawing.Point(5, 75);
            this.grpMeasVScale.Name = "grpMeasVScale";
            this.grpMeasVScale.Size = new System.Drawing.Size(150, 95);
            this.grpMeasVScale.TabIndex = 1;
            this.grpMeasVScale.TabStop = false;
            this.grpMeasVScale.Text = "Scale";
            this.grpMeasVScale.UseCompatibleTextRendering = true;
            // 
            // btnMeasVScaleApplyAll
            // 
            this.btnMeasVScaleApplyAll.Location = new System.Drawing.Point(15, 40);
            this.btnMeasVScaleApplyAll.Name = "btnMeasVScaleApplyAll";
            this.btnMeasVScaleApplyAll.Size = new System.Drawing.Size(60, 45);
            this.btnMeasVScaleApplyAll.TabIndex = 0;
            this.btnMeasVScaleApplyAll.Text = "&Apply All";
            this.btnMeasVScaleApplyAll.UseCompatibleTextRendering = true;
            this.btnMeasVScaleApplyAll.UseVisualStyleBackColor = true;
            this.btnMeasVScaleApplyAll.Click += new System.EventHandler(this.btnMeasVScaleApplyAll_Click);
            // 
            // trkMeasVScale
            // 
            this.trkMeasVScale.AutoSize = false;
            this.trkMeasVScale.Location = new System.Drawing.Point(75, 20);
            this.trkMeasVScale.Name = "trkMeasVScale";
            this.trkMeasVScale.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.trkMeasVScale.Size = new System.Drawing.Size(60, 70);
            this.trkMeasVScale.TabIndex = 1;
            this.trkMeasVScale.TickStyle = System.Windows.Forms.TickStyle.Both;
            this.trkMeasVScale.ValueChanged += new System.EventHandler(this.trkMeasVScale_ValueChanged);
            // 
            // tpgMeasHorizontal
            // 
            this.tpgMeasHorizontal.AutoScroll = true;
            this.tpgMeasHorizontal.Controls.Add(this.grpMeasHScale);
            this.tpgMeasHorizontal.Controls.Add(this.grpMeasHCursor);
            this.tpgMeasHorizontal.Location = new System.Drawing.Point(4, 22);
            this.tpgMeasHorizontal.Name = "tpgMeasHorizontal";
            this.tpgMeasHorizontal.Padding = new System.Windows.Forms.Padding(3);
            this.tpgMeasHorizontal.Size = new System.Drawing.Size(160, 431);
            this.tpgMeasHorizontal.TabIndex = 1;
            this.tpgMeasHorizontal.Text = "Horizontal";
            this.tpgMeasHorizontal.UseVisualStyleBackColor = true;
            this.tpgMeasHorizontal.Layout += new System.Windows.Forms.LayoutEventHandler(this.tpgMeasHorizontal_Layout);
            // 
            // grpMeasHScale
            // 
            this.grpMeasHScale.Controls.Add(this.btnSamplingSetup);
            this.grpMeasHScale.Controls.Add(this.rdoMeasFolding);
            this.grpMeasHScale.Controls.Add(this.rdoMeasFullScale);
            this.grpMeasHScale.Location = new System.Drawing.Point(5, minimumDataLengthForWaveSmoothing);
            this.grpMeasHScale.Name = "grpMeasHScale";
            this.grpMeasHScale.Size = new System.Drawing.Size(150, 95);
            this.grpMeasHScale.TabIndex = 0;
            this.grpMeasHScale.TabStop = false;
            this.grpMeasHScale.Text = "Scale";
            this.grpMeasHScale.UseCompatibleTextRendering = true;
            // 
            // btnSamplingSetup
            // 
            this.btnSamplingSetup.Location = new System.Drawing.Point(15, 20);
            this.btnSamplingSetup.Name = "btnSamplingSetup";
            this.btnSamplingSetup.Size = new System.Drawing.Size(120, 23);
            this.btnSamplingSetup.TabIndex = 0;
            this.btnSamplingSetup.Text = "&Sampling Setup...";
            this.btnSamplingSetup.UseCompatibleTextRendering = true;
            this.btnSamplingSetup.UseVisualStyleBackColor = true;
            this.btnSamplingSetup.Click += new System.EventHandler(this.btnSamplingSetup_Click);
            // 
            // rdoMeasFolding
            // 
            this.rdoMeasFolding.Appearance = System.Windows.Forms.Appearance.Button;
            this.rdoMeasFolding.Location = new System.Drawing.Point(15, 50);
            this.rdoMeasFolding.Name = "rdoMeasFolding";
            this.rdoMeasFolding.Size = new System.Drawing.Size(60, 35);
            this.rdoMeasFolding.TabIndex = 1;
            this.rdoMeasFolding.Text = "F&olding";
            this.rdoMeasFolding.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rdoMeasFolding.UseCompatibleTextRendering = true;
            this.rdoMeasFolding.UseVisualStyleBackColor = true;
            this.rdoMeasFolding.CheckedChanged += new System.EventHandler(this.rdoMeasFolding_CheckedChanged);
            this.rdoMeasFolding.Click += new System.EventHandler(this.rdoMeasFolding_Click);
            // 
            // rdoMeasFullScale
            // 
            this.rdoMeasFullScale.Appearance = System.Windows.Forms.Appearance.Button;
            this.rdoMeasFullScale.Checked = true;
            this.rdoMeasFullScale.Location = new System.Drawing.Point(75, 50);
            this.rdoMeasFullScale.Name = "rdoMeasFullScale";
            this.rdoMeasFullScale.Size = new System.Drawing.Size(60, 35);
            this.rdoMeasFullScale.TabIndex = 2;
            this.rdoMeasFullScale.TabStop = true;
            this.rdoMeasFullScale.Text = "F&ull Scale";
            this.rdoMeasFullScale.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rdoMeasFullScale.UseCompatibleTextRendering = true;
            this.rdoMeasFullScale.UseVisualStyleBackColor = true;
            this.rdoMeasFullScale.CheckedChanged += new System.EventHandler(this.rdoMeasFullScale_CheckedChanged);
            this.rdoMeasFullScale.Click += new System.EventHandler(this.rdoMeasFullScale_Click);
            // 
            // grpMeasHCursor
            // 
            this.grpMeasHCursor.Controls.Add(this.lblMeasRightCursor);
            this.grpMeasHCursor.Controls.Add(this.lblMeasLeftCursor);
            this.grpMeasHCursor.Controls.Add(this.chkMeasShowHCursor);
            this.grpMeasHCursor.Controls.Add(this.numMeasRightCursor);
            this.grpMeasHCursor.Controls.Add(this.numMeasLeftCursor);
            this.grpMeasHCursor.Location = new System.Drawing.Point(5, 115);
            this.grpMeasHCursor.Name = "grpMeasHCursor";
            this.grpMeasHCursor.Size = new System.Drawing.Size(150, 100);
            this.grpMeasHCursor.TabIndex = 1;
            this.grpMeasHCursor.TabStop = false;
            this.grpMeasHCursor.Text = "Cursor";
            this.grpMeasHCursor.UseCompatibleTextRendering = true;
            // 
            // lblMeasRightCursor
            // 
            this.lblMeasRightCursor.AutoSize = true;
            this.lblMeasRightCursor.Location = new System.Drawing.Point(25, 72);
            this.lblMeasRightCursor.Name = "lblMeasRightCursor";
            this.lblMeasRightCursor.Size = new System.Drawing.Size(34, 17);
            this.lblMeasRightCursor.TabIndex = 4;
            this.lblMeasRightCursor.Text = "&Right:";
            this.lblMeasRightCursor.UseCompatibleTextRendering = true;
            this.lblMeasRightCursor.Visible = false;
            // 
            // lblMeasLeftCursor
            // 
            this.lblMeasLeftCursor.AutoSize = true;
            this.lblMeasLeftCursor.Location = new System.Drawing.Point(25, 52);
            this.lblMeasLeftCursor.Name = "lblMeasLeftCursor";
            this.lblMeasLeftCursor.Size = new System.Drawing.Size(28, 17);
            this.lblMeasLeftCursor.TabIndex = 2;
            this.lblMeasLeftCursor.Text = "&Left:";
            this.lblMeasLeftCursor.UseCompatibleTextRendering = true;
            this.lblMeasLeftCursor.Visible = false;
            // 
            // chkMeasShowHCursor
            // 
            this.chkMeasShowHCursor.Appearance = System.Windows.Forms.Appearance.Button;
            this.chkMeasShowHCursor.Location = new System.Drawing.Point(15, 20);
            this.chkMeasShowHCursor.Name = "chkMeasShowHCursor";
            this.chkMeasShowHCursor.Size = new System.Drawing.Size(120, 24);
            this.chkMeasShowHCursor.TabIndex = 0;
            this.chkMeasShowHCursor.Text = "Show &Cursor";
            this.chkMeasShowHCursor.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chkMeasShowHCursor.UseCompatibleTextRendering = true;
            this.chkMeasShowHCursor.UseVisualStyleBackColor = true;
            this.chkMeasShowHCursor.CheckedChanged += new System.EventHandler(this.chkMeasShowHCursor_CheckedChanged);
            // 
            // numMeasRightCursor
            // 
            this.numMeasRightCursor.Location = new System.Drawing.Point(65, 70);
            this.numMeasRightCursor.Name = "numMeasRightCursor";
            this.numMeasRightCursor.Size = new System.Drawing.Size(70, 19);
            this.numMeasRightCursor.TabIndex = 0;
            this.numMeasRightCursor.Visible = false;
            this.numMeasRightCursor.ValueChanged += new System.EventHandler(this.numMeasRightCursor_ValueChanged);
            // 
            // numMeasLeftCursor
            // 
            this.numMeasLeftCursor.Location = new System.Drawing.Point(65, 50);
            this.numMeasLeftCursor.Name = "numMeasLeftCursor";
            this.numMeasLeftCursor.Size = new System.Drawing.Size(70, 19);
            this.numMeasLeftCursor.TabIndex = 3;
            this.numMeasLeftCursor.Visible = false;
            this.numMeasLeftCursor.ValueChanged += new System.EventHandler(this.numMeasLeftCursor_ValueChanged);
            // 
            // grpAoiSelect
            // 
            this.grpAoiSelect.BackColor = System.Drawing.SystemColors.Control;
            this.grpAoiSelect.Controls.Add(this.rdoAoi4);
            this.grpAoiSelect.Controls.Add(this.rdoAoi1);
            this.grpAoiSelect.Controls.Add(this.rdoAoi3);
            this.grpAoiSelect.Controls.Add(this.rdoAoi2);
            this.grpAoiSelect.Location = new System.Drawing.Point(9, minimumDataLengthForWaveSmoothing);
            this.grpAoiSelect.Name = "grpAoiSelect";
            this.grpAoiSelect.Size = new System.Drawing.Size(150, 80);
            this.grpAoiSelect.TabIndex = 0;
            this.grpAoiSelect.TabStop = false;
            this.grpAoiSelect.Text = "AOI Select";
            this.grpAoiSelect.UseCompatibleTextRendering = true;
            // 
            // rdoAoi4
            // 
            this.rdoAoi4.Appearance = System.Windows.Forms.Appearance.Button;
            this.rdoAoi4.Location = new System.Drawing.Point(75, 44);
            this.rdoAoi4.Name = "rdoAoi4";
            this.rdoAoi4.Size = new System.Drawing.Size(60, 24);
            this.rdoAoi4.TabIndex = 3;
            this.rdoAoi4.Text = "AOI&4";
            this.rdoAoi4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rdoAoi4.UseCompatibleTextRendering = true;
            this.rdoAoi4.UseVisualStyleBackColor = false;
            this.rdoAoi4.CheckedChanged += new System.EventHandler(this.rdoAoi1_CheckedChanged);
            // 
            // rdoAoi1
            // 
            this.rdoAoi1.Appearance = System.Windows.Forms.Appearance.Button;
            this.rdoAoi1.BackColor = System.Drawing.Color.Magenta;
            this.rdoAoi1.Checked = true;
            this.rdoAoi1.Location = new System.Drawing.Point(15, 20);
            this.rdoAoi1.Name = "rdoAoi1";
            this.rdoAoi1.Size = new System.Drawing.Size(60, 24);
            this.rdoAoi1.TabIndex = 0;
            this.rdoAoi1.TabStop = true;
            this.rdoAoi1.Text = "AOI&1";
            this.rdoAoi1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rdoAoi1.UseCompatibleTextRendering = true;
            this.rdoAoi1.UseVisualStyleBackColor = false;
            this.rdoAoi1.CheckedChanged += new System.EventHandler(this.rdoAoi1_CheckedChanged);
            // 
            // rdoAoi3
            // 
            this.rdoAoi3.Appearance = System.Windows.Forms.Appearance.Button;
            this.rdoAoi3.Location = new System.Drawing.Point(15, 44);
            this.rdoAoi3.Name = "rdoAoi3";
            this.rdoAoi3.Size = new System.Drawing.Size(60, 24);
            this.rdoAoi3.TabIndex = 2;
            this.rdoAoi3.Text = "AOI&3";
            this.rdoAoi3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rdoAoi3.UseCompatibleTextRendering = true;
            this.rdoAoi3.UseVisualStyleBackColor = false;
            this.rdoAoi3.CheckedChanged += new System.EventHandler(this.rdoAoi1_CheckedChanged);
            // 
            // rdoAoi2
            // 
            this.rdoAoi2.Appearance = System.Windows.Forms.Appearance.Button;
            this.rdoAoi2.Location = new System.Drawing.Point(75, 20);
            this.rdoAoi2.Name = "rdoAoi2";
            this.rdoAoi2.Size = new System.Drawing.Size(60, 24);
            this.rdoAoi2.TabIndex = 1;
            this.rdoAoi2.Text = "AOI&2";
            this.rdoAoi2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rdoAoi2.UseCompatibleTextRendering = true;
            this.rdoAoi2.UseVisualStyleBackColor = false;
            this.rdoAoi2.CheckedChanged += new System.EventHandler(this.rdoAoi1_CheckedChanged);
            // 
            // splMeasGraph
            // 
            this.splMeasGraph.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splMeasGraph.Location = new System.Drawing.Point(0, 0);
            this.splMeasGraph.Name = "splMeasGraph";
            this.splMeasGraph.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splMeasGraph.Panel1
            // 
            this.splMeasGraph.Panel1.Controls.Add(this.picMeasGraph);
            this.splMeasGraph.Panel1MinSize = 150;
            // 
            // splMeasGraph.Panel2
            // 
            this.splMeasGraph.Panel2.Controls.Add(this.btnMeasStretch);
            this.splMeasGraph.Panel2.Controls.Add(this.picMeasTimeBar);
            this.splMeasGraph.Panel2.Controls.Add(this.numMeasEndTime);
            this.splMeasGraph.Panel2.Controls.Add(this.numMeasStartTime);
            this.splMeasGraph.Panel2.Layout += new System.Windows.Forms.LayoutEventHandler(this.splMeasGraph_Panel2_Layout);
            this.splMeasGraph.Panel2MinSize = 30;
            this.splMeasGraph.Size = new System.Drawing.Size(496, 557);
            this.splMeasGraph.SplitterDistance = 460;
            this.splMeasGraph.TabIndex = 0;
            // 
            // picMeasGraph
            // 
            this.picMeasGraph.BackColor = System.Drawing.Color.Transparent;
            this.picMeasGraph.Dock = System.Windows.Forms.DockStyle.Fill;
            this.picMeasGraph.Location = new System.Drawing.Point(0, 0);
            this.picMeasGraph.Name = "picMeasGraph";
            this.picMeasGraph.Size = new System.Drawing.Size(496, 460);
            this.picMeasGraph.TabIndex = 0;
            this.picMeasGraph.TabStop = false;
            this.picMeasGraph.Paint += new System.Windows.Forms.PaintEventHandler(this.picMeasGraph_Paint);
            this.picMeasGraph.Layout += new System.Windows.Forms.LayoutEventHandler(this.picMeasGraph_Layout);
            this.picMeasGraph.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picMeasGraph_MouseDown);
            this.picMeasGraph.MouseMove += new System.Windows.Forms.MouseEventHandler(this.picMeasGraph_MouseMove);
            this.picMeasGraph.MouseUp += new System.Windows.Forms.MouseEventHandler(this.picMeasGraph_MouseUp);
            // 
            // btnMeasStretch
            // 
            this.btnMeasStretch.Location = new System.Drawing.Point(213, 67);
            this.btnMeasStretch.Name = "btnMeasStretch";
            this.btnMeasStretch.Size = new System.Drawing.Size(70, 23);
            this.btnMeasStretch.TabIndex = 2;
            this.btnMeasStretch.Text = "Stretch";
            this.btnMeasStretch.UseVisualStyleBackColor = true;
            this.btnMeasStretch.Click += new System.EventHandler(this.btnMeasStretch_Click);
            // 
            // picMeasTimeBar
            // 
            this.picMeasTimeBar.Location = new System.Drawing.Point(0, 0);
            this.picMeasTimeBar.Name = "picMeasTimeBar";
            this.picMeasTimeBar.Size = new System.Drawing.Size(496, 67);
            this.picMeasTimeBar.TabIndex = 5;
            this.picMeasTimeBar.TabStop = false;
            this.tipWaveAnalysis.SetToolTip(this.picMeasTimeBar, "Time Bar");
            this.picMeasTimeBar.Paint += new System.Windows.Forms.PaintEventHandler(this.picMeasTimeBar_Paint);
            this.picMeasTimeBar.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picMeasTimeBar_MouseDown);
            this.picMeasTimeBar.MouseMove += new System.Windows.Forms.MouseEventHandler(this.picMeasTimeBar_MouseMove);
            this.picMeasTimeBar.MouseUp += new System.Windows.Forms.MouseEventHandler(this.picMeasTimeBar_MouseUp);
            // 
            // numMeasEndTime
            // 
            this.numMeasEndTime.Location = new System.Drawing.Point(406, 69);
            this.numMeasEndTime.Name = "numMeasEndTime";
            this.numMeasEndTime.Size = new System.Drawing.Size(90, 19);
            this.numMeasEndTime.TabIndex = 1;
            this.numMeasEndTime.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.tipWaveAnalysis.SetToolTip(this.numMeasEndTime, "End Time");
            this.numMeasEndTime.ValueChanged += new System.EventHandler(this.numMeasEndTime_ValueChanged);
            // 
            // numMeasStartTime
            // 
            this.numMeasStartTime.Location = new System.Drawing.Point(0, 69);
            this.numMeasStartTime.Name = "numMeasStartTime";
            this.numMeasStartTime.Size = new System.Drawing.Size(90, 19);
            this.numMeasStartTime.TabIndex = 0;
            this.numMeasStartTime.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.tipWaveAnalysis.SetToolTip(this.numMeasStartTime, "Start Time");
            this.numMeasStartTime.ValueChanged += new System.EventHandler(this.numMeasStartTime_ValueChanged);
            // 
            // tpgDriveWave
            // 
            this.tpgDriveWave.Controls.Add(this.splDriveWave);
            this.tpgDriveWave.Location = new System.Drawing.Point(4, 22);
            this.tpgDriveWave.Name = "tpgDriveWave";
            this.tpgDriveWave.Padding = new System.Windows.Forms.Padding(3);
            this.tpgDriveWave.Size = new System.Drawing.Size(676, 588);
            this.tpgDriveWave.TabIndex = 1;
            this.tpgDriveWave.Text = "Drive Wave";
            this.tpgDriveWave.UseVisualStyleBackColor = true;
            // 
            // splDriveWave
            // 
            this.splDriveWave.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splDriveWave.Location = new System.Drawing.Point(3, 3);
            this.splDriveWave.Name = "splDriveWave";
            // 
            // splDriveWave.Panel1
            // 
            this.splDriveWave.Panel1.Controls.Add(this.grpLoadWaveFile);
            this.splDriveWave.Panel1.Controls.Add(this.tabDriveWave);
            this.splDriveWave.Panel1.Controls.Add(this.grpChSelect);
            this.splDriveWave.Panel1.Layout += new System.Windows.Forms.LayoutEventHandler(this.splDriveWave_Panel1_Layout);
            this.splDriveWave.Panel1MinSize = 160;
            // 
            // splDriveWave.Panel2
            // 
            this.splDriveWave.Panel2.BackColor = System.Drawing.Color.Transparent;
            this.splDriveWave.Panel2.Controls.Add(this.splDriveWaveGraph);
            this.splDriveWave.Panel2MinSize = 210;
            this.splDriveWave.Size = new System.Drawing.Size(670, 582);
            this.splDriveWave.SplitterDistance = 170;
            this.splDriveWave.TabIndex = 0;
            // 
            // grpLoadWaveFile
            // 
            this.grpLoadWaveFile.Controls.Add(this.chkCh4);
            this.grpLoadWaveFile.Controls.Add(this.chkCh3);
            this.grpLoadWaveFile.Controls.Add(this.chkCh2);
            this.grpLoadWaveFile.Controls.Add(this.chkCh1);
            this.grpLoadWaveFile.Location = new System.Drawing.Point(9, minimumDataLengthForWaveSmoothing);
            this.grpLoadWaveFile.Name = "grpLoadWaveFile";
            this.grpLoadWaveFile.Size = new System.Drawing.Size(150, 80);
            this.grpLoadWaveFile.TabIndex = 0;
            this.grpLoadWaveFile.TabStop = false;
            this.grpLoadWaveFile.Text = "Load Wave File";
            this.grpLoadWaveFile.UseCompatibleTextRendering = true;
            // 
            // chkCh4
            // 
            this.chkCh4.Appearance = System.Windows.Forms.Appearance.Button;
            this.chkCh4.AutoCheck = false;
            this.chkCh4.Location = new System.Drawing.Point(75, 44);
            this.chkCh4.Name = "chkCh4";
            this.chkCh4.Size = new System.Drawing.Size(60, 24);
            this.chkCh4.TabIndex = 3;
            this.chkCh4.Text = "CH4...";
            this.chkCh4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chkCh4.UseCompatibleTextRendering = true;
            this.chkCh4.UseVisualStyleBackColor = true;
            this.chkCh4.CheckedChanged += new System.EventHandler(this.chkCh4_CheckedChanged);
            this.chkCh4.Click += new System.EventHandler(this.chkCh4_Click);
            // 
            // chkCh3
            // 
            this.chkCh3.Appearance = System.Windows.Forms.Appearance.Button;
            this.chkCh3.AutoCheck = false;
            this.chkCh3.Location = new System.Drawing.Point(15, 44);
            this.chkCh3.Name = "chkCh3";
            this.chkCh3.Size = new System.Drawing.Size(60, 24);
            this.chkCh3.TabIndex = 2;
            this.chkCh3.Text = "CH3...";
            this.chkCh3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chkCh3.UseCompatibleTextRendering = true;
            this.chkCh3.UseVisualStyleBackColor = true;
            this.chkCh3.CheckedChanged += new System.EventHandler(this.chkCh3_CheckedChanged);
            this.chkCh3.Click += new System.EventHandler(this.chkCh3_Click);
            // 
            // chkCh2
            // 
            this.chkCh2.Appearance = System.Windows.Forms.Appearance.Button;
            this.chkCh2.AutoCheck = false;
            this.chkCh2.Location = new System.Drawing.Point(75, 20);
            this.chkCh2.Name = "chkCh2";
            this.chkCh2.Size = new System.Drawing.Size(60, 24);
            this.chkCh2.TabIndex = 1;
            this.chkCh2.Text = "CH2...";
            this.chkCh2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chkCh2.UseCompatibleTextRendering = true;
            this.chkCh2.UseVisualStyleBackColor = true;
            this.chkCh2.CheckedChanged += new System.EventHandler(this.chkCh2_CheckedChanged);
            this.chkCh2.Click += new System.EventHandler(this.chkCh2_Click);
            // 
            // chkCh1
            // 
            this.chkCh1.Appearance = System.Windows.Forms.Appearance.Button;
            this.chkCh1.AutoCheck = false;
            this.chkCh1.Location = new System.Drawing.Point(15, 20);
            this.chkCh1.Name = "chkCh1";
            this.chkCh1.Size = new System.Drawing.Size(60, 24);
            this.chkCh1.TabIndex = 0;
            this.chkCh1.Text = "CH1...";
            this.chkCh1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chkCh1.UseCompatibleTextRendering = true;
            this.chkCh1.UseVisualStyleBackColor = true;
            this.chkCh1.CheckedChanged += new System.EventHandler(this.chkCh1_CheckedChanged);
            this.chkCh1.Click += new System.EventHandler(this.chkCh1_Click);
            // 
            // tabDriveWave
            // 
            this.tabDriveWave.Controls.Add(this.tpgDriveWaveVertical);
            this.tabDriveWave.Controls.Add(this.tpgDriveWaveHorizontal);
            this.tabDriveWave.Controls.Add(this.tpgDriveWaveLink);
            this.tabDriveWave.Location = new System.Drawing.Point(0, 190);
            this.tabDriveWave.Name = "tabDriveWave";
            this.tabDriveWave.SelectedIndex = 0;
            this.tabDriveWave.Size = new System.Drawing.Size(168, 392);
            this.tabDriveWave.TabIndex = 2;
            this.tabDriveWave.SelectedIndexChanged += new System.EventHandler(this.tabDriveWave_SelectedIndexChanged);
            // 
            // tpgDriveWaveVertical
            // 
            this.tpgDriveWaveVertical.AutoScroll = true;
            this.tpgDriveWaveVertical.Controls.Add(this.grpDriveWaveAlign);
            this.tpgDriveWaveVertical.Controls.Add(this.grpDriveWaveVCursor);
            this.tpgDriveWaveVertical.Controls.Add(this.grpDriveWaveVScale);
            this.tpgDriveWaveVertical.Location = new System.Drawing.Point(4, 22);
            this.tpgDriveWaveVertical.Name = "tpgDriveWaveVertical";
            this.tpgDriveWaveVertical.Padding = new System.Windows.Forms.Padding(3);
            this.tpgDriveWaveVertical.Size = new System.Drawing.Size(160, 366);
            this.tpgDriveWaveVertical.TabIndex = 1;
            this.tpgDriveWaveVertical.Text = "Vertical";
            this.tpgDriveWaveVertical.UseVisualStyleBackColor = true;
            this.tpgDriveWaveVertical.Layout += new System.Windows.Forms.LayoutEventHandler(this.tpgDriveWaveVertical_Layout);
            // 
            // grpDriveWaveAlign
            // 
            this.grpDriveWaveAlign.Controls.Add(this.btnDriveWaveAlignTile);
            this.grpDriveWaveAlign.Controls.Add(this.btnDriveWaveAlignCenter);
            this.grpDriveWaveAlign.Location = new System.Drawing.Point(5, minimumDataLengthForWaveSmoothing);
            this.grpDriveWaveAlign.Name = "grpDriveWaveAlign";
            this.grpDriveWaveAlign.Size = new System.Drawing.Size(150, 55);
            this.grpDriveWaveAlign.TabIndex = 0;
            this.grpDriveWaveAlign.TabStop = false;
            this.grpDriveWaveAlign.Text = "Align";
            this.grpDriveWaveAlign.UseCompatibleTextRendering = true;
            // 
            // btnDriveWaveAlignTile
            // 
            this.btnDriveWaveAlignTile.Location = new System.Drawing.Point(75, 20);
            this.btnDriveWaveAlignTile.Name = "btnDriveWaveAlignTile";
            this.btnDriveWaveAlignTile.Size = new System.Drawing.Size(60, 24);
            this.btnDriveWaveAlignTile.TabIndex = 1;
            this.btnDriveWaveAlignTile.Text = "&Tile";
            this.btnDriveWaveAlignTile.UseCompatibleTextRendering = true;
            this.btnDriveWaveAlignTile.UseVisualStyleBackColor = true;
            this.btnDriveWaveAlignTile.Click += new System.EventHandler(this.btnDriveWaveAlignTile_Click);
            // 
            // btnDriveWaveAlignCenter
            // 
            this.btnDriveWaveAlignCenter.Location = new System.Drawing.Point(15, 20);
            this.btnDriveWaveAlignCenter.Name = "btnDriveWaveAlignCenter";
            this.btnDriveWaveAlignCenter.Size = new System.Drawing.Size(60, 24);
            this.btnDriveWaveAlignCenter.TabIndex = 0;
            this.btnDriveWaveAlignCenter.Text = "&Center";
            this.btnDriveWaveAlignCenter.UseCompatibleTextRendering = true;
            this.btnDriveWaveAlignCenter.UseVisualStyleBackColor = true;
            this.btnDriveWaveAlignCenter.Click += new System.EventHandler(this.btnDriveWaveAlignCenter_Click);
            // 
            // grpDriveWaveVCursor
            // 
            this.grpDriveWaveVCursor.BackColor = System.Drawing.SystemColors.Control;
            this.grpDriveWaveVCursor.Controls.Add(this.btnDriveWavePp);
            this.grpDriveWaveVCursor.Controls.Add(this.lblDriveWaveLowerCursor);
            this.grpDriveWaveVCursor.Controls.Add(this.lblDriveWaveUpperCursor);
            this.grpDriveWaveVCursor.Controls.Add(this.chkDriveWaveShowVCursor);
            this.grpDriveWaveVCursor.Controls.Add(this.numDriveWaveLowerCursor);
            this.grpDriveWaveVCursor.Controls.Add(this.numDriveWaveUpperCursor);
            this.grpDriveWaveVCursor.Location = new System.Drawing.Point(5, 180);
            this.grpDriveWaveVCursor.Name = "grpDriveWaveVCursor";
            this.grpDriveWaveVCursor.Size = new System.Drawing.Size(150, 130);
            this.grpDriveWaveVCursor.TabIndex = 2;
            this.grpDriveWaveVCursor.TabStop = false;
            this.grpDriveWaveVCursor.Text = "Cursor";
            this.grpDriveWaveVCursor.UseCompatibleTextRendering = true;
            // 
            // btnDriveWavePp
            // 
            this.btnDriveWavePp.Location = new System.Drawing.Point(45, 95);
            this.btnDriveWavePp.Name = "btnDriveWavePp";
            this.btnDriveWavePp.Size = new System.Drawing.Size(90, 24);
            this.btnDriveWavePp.TabIndex = 5;
            this.btnDriveWavePp.Text = "&P-P";
            this.tipWaveAnalysis.SetToolTip(this.btnDriveWavePp, "Peak To Peak");
            this.btnDriveWavePp.UseCompatibleTextRendering = true;
            this.btnDriveWavePp.UseVisualStyleBackColor = true;
            this.btnDriveWavePp.Visible = false;
            this.btnDriveWavePp.Click += new System.EventHandler(this.btnDriveWavePp_Click);
            // 
            // lblDriveWaveLowerCursor
            // 
            this.lblDriveWaveLowerCursor.AutoSize = true;
            this.lblDriveWaveLowerCursor.BackColor = System.Drawing.Color.Transparent;
            this.lblDriveWaveLowerCursor.Location = new System.Drawing.Point(25, 72);
            this.lblDriveWaveLowerCursor.Name = "lblDriveWaveLowerCursor";
            this.lblDriveWaveLowerCursor.Size = new System.Drawing.Size(38, 17);
            this.lblDriveWaveLowerCursor.TabIndex = 3;
            this.lblDriveWaveLowerCursor.Text = "&Lower:";
            this.lblDriveWaveLowerCursor.UseCompatibleTextRendering = true;
            this.lblDriveWaveLowerCursor.Visible = false;
            // 
            // lblDriveWaveUpperCursor
            // 
            this.lblDriveWaveUpperCursor.AutoSize = true;
            this.lblDriveWaveUpperCursor.BackColor = System.Drawing.Color.Transparent;
            this.lblDriveWaveUpperCursor.Location = new System.Drawing.Point(25, 52);
            this.lblDriveWaveUpperCursor.Name = "lblDriveWaveUpperCursor";
            this.lblDriveWaveUpperCursor.Size = new System.Drawing.Size(38, 17);
            this.lblDriveWaveUpperCursor.TabIndex = 1;
            this.lblDriveWaveUpperCursor.Text = "&Upper:";
            this.lblDriveWaveUpperCursor.UseCompatibleTextRendering = true;
            this.lblDriveWaveUpperCursor.Visible = false;
            // 
            // chkDriveWaveShowVCursor
            // 
            this.chkDriveWaveShowVCursor.Appearance = System.Windows.Forms.Appearance.Button;
            this.chkDriveWaveShowVCursor.Location = new System.Drawing.Point(15, 20);
            this.chkDriveWaveShowVCursor.Name = "chkDriveWaveShowVCursor";
            this.chkDriveWaveShowVCursor.Size = new System.Drawing.Size(120, 24);
            this.chkDriveWaveShowVCursor.TabIndex = 0;
            this.chkDriveWaveShowVCursor.Text = "Show &Cursor";
            this.chkDriveWaveShowVCursor.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chkDriveWaveShowVCursor.UseCompatibleTextRendering = true;
            this.chkDriveWaveShowVCursor.UseVisualStyleBackColor = true;
            this.chkDriveWaveShowVCursor.CheckedChanged += new System.EventHandler(this.chkDriveWaveShowVCursor_CheckedChanged);
            // 
            // numDriveWaveLowerCursor
            // 
            this.numDriveWaveLowerCursor.Location = new System.Drawing.Point(65, 70);
            this.numDriveWaveLowerCursor.Name = "numDriveWaveLowerCursor";
            this.numDriveWaveLowerCursor.Size = new System.Drawing.Size(70, 19);
            this.numDriveWaveLowerCursor.TabIndex = 4;
            this.numDriveWaveLowerCursor.Visible = false;
            this.numDriveWaveLowerCursor.ValueChanged += new System.EventHandler(this.numDriveWaveLowerCursor_ValueChanged);
            // 
            // numDriveWaveUpperCursor
            // 
            this.numDriveWaveUpperCursor.Location = new System.Drawing.Point(65, 50);
            this.numDriveWaveUpperCursor.Name = "numDriveWaveUpperCursor";
            this.numDriveWaveUpperCursor.Size = new System.Drawing.Size(70, 19);
            this.numDriveWaveUpperCursor.TabIndex = 2;
            this.numDriveWaveUpperCursor.Visible = false;
            this.numDriveWaveUpperCursor.ValueChanged += new System.EventHandler(this.numDriveWaveUpperCursor_ValueChanged);
            // 
            // grpDriveWaveVScale
            // 
            this.grpDriveWaveVScale.BackColor = System.Drawing.SystemColors.Control;
            this.grpDriveWaveVScale.Controls.Add(this.btnDriveWaveVScaleApplyAll);
            this.grpDriveWaveVScale.Controls.Add(this.trkDriveWaveVScale);
            this.grpDriveWaveVScale.Location = new System.Drawing.Point(5, 75);
            this.grpDriveWaveVScale.Name = "grpDriveWaveVScale";
            this.grpDriveWaveVScale.Size = new System.Drawing.Size(150, 95);
            this.grpDriveWaveVScale.TabIndex = 1;
            this.grpDriveWaveVScale.TabStop = false;
            this.grpDriveWaveVScale.Text = "Scale";
            this.grpDriveWaveVScale.UseCompatibleTextRendering = true;
            // 
            // btnDriveWaveVScaleApplyAll
            // 
            this.btnDriveWaveVScaleApplyAll.Location = new System.Drawing.Point(15, 40);
            this.btnDriveWaveVScaleApplyAll.Name = "btnDriveWaveVScaleApplyAll";
            this.btnDriveWaveVScaleApplyAll.Size = new System.Drawing.Size(60, 45);
            this.btnDriveWaveVScaleApplyAll.TabIndex = 0;
            this.btnDriveWaveVScaleApplyAll.Text = "&Apply All";
            this.btnDriveWaveVScaleApplyAll.UseCompatibleTextRendering = true;
            this.btnDriveWaveVScaleApplyAll.UseVisualStyleBackColor = true;
            this.btnDriveWaveVScaleApplyAll.Click += new System.EventHandler(this.btnDriveWaveVScaleApplyAll_Click);
            // 
            // trkDriveWaveVScale
            // 
            this.trkDriveWaveVScale.AutoSize = false;
            this.trkDriveWaveVScale.Location = new System.Drawing.Point(75, 20);
            this.trkDriveWaveVScale.Name = "trkDriveWaveVScale";
            this.trkDriveWaveVScale.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.trkDriveWaveVScale.Size = new System.Drawing.Size(60, 70);
            this.trkDriveWaveVScale.TabIndex = 1;
            this.trkDriveWaveVScale.TickStyle = System.Windows.Forms.TickStyle.Both;
            this.trkDriveWaveVScale.ValueChanged += new System.EventHandler(this.trkDriveWaveVScale_ValueChanged);
            // 
            // tpgDriveWaveHorizontal
            // 
            this.tpgDriveWaveHorizontal.AutoScroll = true;
            this.tpgDriveWaveHorizontal.Controls.Add(this.grpDriveWaveHCursor);
            this.tpgDriveWaveHorizontal.Location = new System.Drawing.Point(4, 22);
            this.tpgDriveWaveHorizontal.Name = "tpgDriveWaveHorizontal";
            this.tpgDriveWaveHorizontal.Padding = new System.Windows.Forms.Padding(3);
            this.tpgDriveWaveHorizontal.Size = new System.Drawing.Size(160, 341);
            this.tpgDriveWaveHorizontal.TabIndex = 0;
            this.tpgDriveWaveHorizontal.Text = "Horizontal";
            this.tpgDriveWaveHorizontal.UseVisualStyleBackColor = true;
            this.tpgDriveWaveHorizontal.Layout += new System.Windows.Forms.LayoutEventHandler(this.tpgDriveWaveHorizontal_Layout);
            // 
            // grpDriveWaveHCursor
            // 
            this.grpDriveWaveHCursor.Controls.Add(this.lblDriveWaveRightCursor);
            this.grpDriveWaveHCursor.Controls.Add(this.lblDriveWaveLeftCursor);
            this.grpDriveWaveHCursor.Controls.Add(this.chkDriveWaveShowHCursor);
            this.grpDriveWaveHCursor.Controls.Add(this.numDriveWaveRightCursor);
            this.grpDriveWaveHCursor.Controls.Add(this.numDriveWaveLeftCursor);
            this.grpDriveWaveHCursor.Location = new System.Drawing.Point(5, minimumDataLengthForWaveSmoothing);
            this.grpDriveWaveHCursor.Name = "grpDriveWaveHCursor";
            this.grpDriveWaveHCursor.Size = new System.Drawing.Size(150, 100);
            this.grpDriveWaveHCursor.TabIndex = 1;
            this.grpDriveWaveHCursor.TabStop = false;
            this.grpDriveWaveHCursor.Text = "Cursor";
            // 
            // lblDriveWaveRightCursor
            // 
            this.lblDriveWaveRightCursor.AutoSize = true;
            this.lblDriveWaveRightCursor.Location = new System.Drawing.Point(25, 72);
            this.lblDriveWaveRightCursor.Name = "lblDriveWaveRightCursor";
            this.lblDriveWaveRightCursor.Size = new System.Drawing.Size(34, 17);
            this.lblDriveWaveRightCursor.TabIndex = 3;
            this.lblDriveWaveRightCursor.Text = "&Right:";
            this.lblDriveWaveRightCursor.UseCompatibleTextRendering = true;
            this.lblDriveWaveRightCursor.Visible = false;
            // 
            // lblDriveWaveLeftCursor
            // 
            this.lblDriveWaveLeftCursor.AutoSize = true;
            this.lblDriveWaveLeftCursor.Location = new System.Drawing.Point(25, 52);
            this.lblDriveWaveLeftCursor.Name = "lblDriveWaveLeftCursor";
            this.lblDriveWaveLeftCursor.Size = new System.Drawing.Size(28, 17);
            this.lblDriveWaveLeftCursor.TabIndex = 1;
            this.lblDriveWaveLeftCursor.Text = "&Left:";
            this.lblDriveWaveLeftCursor.UseCompatibleTextRendering = true;
            this.lblDriveWaveLeftCursor.Visible = false;
            // 
            // chkDriveWaveShowHCursor
            // 
            this.chkDriveWaveShowHCursor.Appearance = System.Windows.Forms.Appearance.Button;
            this.chkDriveWaveShowHCursor.Location = new System.Drawing.Point(15, 20);
            this.chkDriveWaveShowHCursor.Name = "chkDriveWaveShowHCursor";
            this.chkDriveWaveShowHCursor.Size = new System.Drawing.Size(120, 24);
            this.chkDriveWaveShowHCursor.TabIndex = 0;
            this.chkDriveWaveShowHCursor.Text = "Show &Cursor";
            this.chkDriveWaveShowHCursor.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chkDriveWaveShowHCursor.UseCompatibleTextRendering = true;
            this.chkDriveWaveShowHCursor.UseVisualStyleBackColor = true;
            this.chkDriveWaveShowHCursor.CheckedChanged += new System.EventHandler(this.chkDriveWaveShowHCursor_CheckedChanged);
            // 
            // numDriveWaveRightCursor
            // 
            this.numDriveWaveRightCursor.Location = new System.Drawing.Point(65, 70);
            this.numDriveWaveRightCursor.Name = "numDriveWaveRightCursor";
            this.numDriveWaveRightCursor.Size = new System.Drawing.Size(70, 19);
            this.numDriveWaveRightCursor.TabIndex = 4;
            this.numDriveWaveRightCursor.Visible = false;
            this.numDriveWaveRightCursor.ValueChanged += new System.EventHandler(this.numDriveWaveRightCursor_ValueChanged);
            // 
            // numDriveWaveLeftCursor
            // 
            this.numDriveWaveLeftCursor.Location = new System.Drawing.Point(65, 50);
            this.numDriveWaveLeftCursor.Name = "numDriveWaveLeftCursor";
            this.numDriveWaveLeftCursor.Size = new System.Drawing.Size(70, 19);
            this.numDriveWaveLeftCursor.TabIndex = 2;
            this.numDriveWaveLeftCursor.Visible = false;
            this.numDriveWaveLeftCursor.ValueChanged += new System.EventHandler(this.numDriveWaveLeftCursor_ValueChanged);
            // 
            // tpgDriveWaveLink
            // 
            this.tpgDriveWaveLink.AutoScroll = true;
            this.tpgDriveWaveLink.Controls.Add(this.lblLinkAoi4);
            this.tpgDriveWaveLink.Controls.Add(this.lblLinkAoi3);
            this.tpgDriveWaveLink.Controls.Add(this.lblLinkAoi2);
            this.tpgDriveWaveLink.Controls.Add(this.cmbLinkAoi4);
            this.tpgDriveWaveLink.Controls.Add(this.cmbLinkAoi3);
            this.tpgDriveWaveLink.Controls.Add(this.cmbLinkAoi2);
            this.tpgDriveWaveLink.Controls.Add(this.cmbLinkAoi1);
            this.tpgDriveWaveLink.Controls.Add(this.lblLinkAoi1);
            this.tpgDriveWaveLink.Location = new System.Drawing.Point(4, 22);
            this.tpgDriveWaveLink.Name = "tpgDriveWaveLink";
            this.tpgDriveWaveLink.Size = new System.Drawing.Size(160, 341);
            this.tpgDriveWaveLink.TabIndex = 2;
            this.tpgDriveWaveLink.Text = "Link";
            this.tpgDriveWaveLink.UseVisualStyleBackColor = true;
            this.tpgDriveWaveLink.Layout += new System.Windows.Forms.LayoutEventHandler(this.tpgDriveWaveLink_Layout);
            // 
            // lblLinkAoi4
            // 
            this.lblLinkAoi4.AutoSize = true;
            this.lblLinkAoi4.Location = new System.Drawing.Point(20, 98);
            this.lblLinkAoi4.Name = "lblLinkAoi4";
            this.lblLinkAoi4.Size = new System.Drawing.Size(33, 17);
            this.lblLinkAoi4.TabIndex = 6;
            this.lblLinkAoi4.Text = "AOI4:";
            this.lblLinkAoi4.UseCompatibleTextRendering = true;
            // 
            // lblLinkAoi3
            // 
            this.lblLinkAoi3.AutoSize = true;
            this.lblLinkAoi3.Location = new System.Drawing.Point(20, 73);
            this.lblLinkAoi3.Name = "lblLinkAoi3";
            this.lblLinkAoi3.Size = new System.Drawing.Size(33, 17);
            this.lblLinkAoi3.TabIndex = 4;
            this.lblLinkAoi3.Text = "AOI3:";
            this.lblLinkAoi3.UseCompatibleTextRendering = true;
            // 
            // lblLinkAoi2
            // 
            this.lblLinkAoi2.AutoSize = true;
            this.lblLinkAoi2.Location = new System.Drawing.Point(20, 48);
            this.lblLinkAoi2.Name = "lblLinkAoi2";
            this.lblLinkAoi2.Size = new System.Drawing.Size(33, 17);
            this.lblLinkAoi2.TabIndex = 2;
            this.lblLinkAoi2.Text = "AOI2:";
            this.lblLinkAoi2.UseCompatibleTextRendering = true;
            // 
            // cmbLinkAoi4
            // 
            this.cmbLinkAoi4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbLinkAoi4.FormattingEnabled = true;
            this.cmbLinkAoi4.Items.AddRange(new object[] {
            "CH1",
            "CH2",
            "CH3",
            "CH4"});
            this.cmbLinkAoi4.Location = new System.Drawing.Point(70, 95);
            this.cmbLinkAoi4.Name = "cmbLinkAoi4";
            this.cmbLinkAoi4.Size = new System.Drawing.Size(70, 20);
            this.cmbLinkAoi4.TabIndex = 7;
            this.cmbLinkAoi4.SelectedIndexChanged += new System.EventHandler(this.cmbLinkAoi1_SelectedIndexChanged);
            // 
            // cmbLinkAoi3
            // 
            this.cmbLinkAoi3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbLinkAoi3.FormattingEnabled = true;
            this.cmbLinkAoi3.Items.AddRange(new object[] {
            "CH1",
            "CH2",
            "CH3",
            "CH4"});
            this.cmbLinkAoi3.Location = new System.Drawing.Point(70, 70);
            this.cmbLinkAoi3.Name = "cmbLinkAoi3";
            this.cmbLinkAoi3.Size = new System.Drawing.Size(70, 20);
            this.cmbLinkAoi3.TabIndex = 5;
            this.cmbLinkAoi3.SelectedIndexChanged += new System.EventHandler(this.cmbLinkAoi1_SelectedIndexChanged);
            // 
            // cmbLinkAoi2
            // 
            this.cmbLinkAoi2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbLinkAoi2.FormattingEnabled = true;
            this.cmbLinkAoi2.Items.AddRange(new object[] {
            "CH1",
            "CH2",
            "CH3",
            "CH4"});
            this.cmbLinkAoi2.Location = new System.Drawing.Point(70, 45);
            this.cmbLinkAoi2.Name = "cmbLinkAoi2";
            this.cmbLinkAoi2.Size = new System.Drawing.Size(70, 20);
            this.cmbLinkAoi2.TabIndex = 3;
            this.cmbLinkAoi2.SelectedIndexChanged += new System.EventHandler(this.cmbLinkAoi1_SelectedIndexChanged);
            // 
            // cmbLinkAoi1
            // 
            this.cmbLinkAoi1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbLinkAoi1.FormattingEnabled = true;
            this.cmbLinkAoi1.Items.AddRange(new object[] {
            "CH1",
            "CH2",
            "CH3",
            "CH4"});
            this.cmbLinkAoi1.Location = new System.Drawing.Point(70, 20);
            this.cmbLinkAoi1.Name = "cmbLinkAoi1";
            this.cmbLinkAoi1.Size = new System.Drawing.Size(70, 20);
            this.cmbLinkAoi1.TabIndex = 1;
            this.cmbLinkAoi1.SelectedIndexChanged += new System.EventHandler(this.cmbLinkAoi1_SelectedIndexChanged);
            // 
            // lblLinkAoi1
            // 
            this.lblLinkAoi1.AutoSize = true;
            this.lblLinkAoi1.Location = new System.Drawing.Point(20, 23);
            this.lblLinkAoi1.Name = "lblLinkAoi1";
            this.lblLinkAoi1.Size = new System.Drawing.Size(33, 17);
            this.lblLinkAoi1.TabIndex = 0;
            this.lblLinkAoi1.Text = "AOI1:";
            this.lblLinkAoi1.UseCompatibleTextRendering = true;
            // 
            // grpChSelect
            // 
            this.grpChSelect.BackColor = System.Drawing.SystemColors.Control;
            this.grpChSelect.Controls.Add(this.rdoCh4);
            this.grpChSelect.Controls.Add(this.rdoCh1);
            this.grpChSelect.Controls.Add(this.rdoCh3);
            this.grpChSelect.Controls.Add(this.rdoCh2);
            this.grpChSelect.Location = new System.Drawing.Point(9, 100);
            this.grpChSelect.Name = "grpChSelect";
            this.grpChSelect.Size = new System.Drawing.Size(150, 80);
            this.grpChSelect.TabIndex = 1;
            this.grpChSelect.TabStop = false;
            this.grpChSelect.Text = "CH. Select";
            this.grpChSelect.UseCompatibleTextRendering = true;
            // 
            // rdoCh4
            // 
            this.rdoCh4.Appearance = System.Windows.Forms.Appearance.Button;
            this.rdoCh4.Location = new System.Drawing.Point(75, 44);
            this.rdoCh4.Name = "rdoCh4";
            this.rdoCh4.Size = new System.Drawing.Size(60, 24);
            this.rdoCh4.TabIndex = 3;
            this.rdoCh4.Text = "CH&4";
            this.rdoCh4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rdoCh4.UseCompatibleTextRendering = true;
            this.rdoCh4.UseVisualStyleBackColor = false;
            this.rdoCh4.CheckedChanged += new System.EventHandler(this.rdoCh1_CheckedChanged);
            // 
            // rdoCh1
            // 
            this.rdoCh1.Appearance = System.Windows.Forms.Appearance.Button;
            this.rdoCh1.BackColor = System.Drawing.Color.Magenta;
            this.rdoCh1.Checked = true;
            this.rdoCh1.Location = new System.Drawing.Point(15, 20);
            this.rdoCh1.Name = "rdoCh1";
            this.rdoCh1.Size = new System.Drawing.Size(60, 24);
            this.rdoCh1.TabIndex = 0;
            this.rdoCh1.TabStop = true;
            this.rdoCh1.Text = "CH&1";
            this.rdoCh1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rdoCh1.UseCompatibleTextRendering = true;
            this.rdoCh1.UseVisualStyleBackColor = false;
            this.rdoCh1.CheckedChanged += new System.EventHandler(this.rdoCh1_CheckedChanged);
            // 
            // rdoCh3
            // 
            this.rdoCh3.Appearance = System.Windows.Forms.Appearance.Button;
            this.rdoCh3.Location = new System.Drawing.Point(15, 44);
            this.rdoCh3.Name = "rdoCh3";
            this.rdoCh3.Size = new System.Drawing.Size(60, 24);
            this.rdoCh3.TabIndex = 2;
            this.rdoCh3.Text = "CH&3";
            this.rdoCh3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rdoCh3.UseCompatibleTextRendering = true;
            this.rdoCh3.UseVisualStyleBackColor = false;
            this.rdoCh3.CheckedChanged += new System.EventHandler(this.rdoCh1_CheckedChanged);
            // 
            // rdoCh2
            // 
            this.rdoCh2.Appearance = System.Windows.Forms.Appearance.Button;
            this.rdoCh2.Location = new System.Drawing.Point(75, 20);
            this.rdoCh2.Name = "rdoCh2";
            this.rdoCh2.Size = new System.Drawing.Size(60, 24);
            this.rdoCh2.TabIndex = 1;
            this.rdoCh2.Text = "CH&2";
            this.rdoCh2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rdoCh2.UseCompatibleTextRendering = true;
            this.rdoCh2.UseVisualStyleBackColor = false;
            this.rdoCh2.CheckedChanged += new System.EventHandler(this.rdoCh1_CheckedChanged);
            // 
            // splDriveWaveGraph
            // 
            this.splDriveWaveGraph.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splDriveWaveGraph.Location = new System.Drawing.Point(0, 0);
            this.splDriveWaveGraph.Name = "splDriveWaveGraph";
            this.splDriveWaveGraph.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splDriveWaveGraph.Panel1
            // 
            this.splDriveWaveGraph.Panel1.Controls.Add(this.picDriveWaveGraph);
            this.splDriveWaveGraph.Panel1MinSize = 150;
            // 
            // splDriveWaveGraph.Panel2
            // 
            this.splDriveWaveGraph.Panel2.Controls.Add(this.btnDriveWaveStretch);
            this.splDriveWaveGraph.Panel2.Controls.Add(this.picDriveWaveTimeBar);
            this.splDriveWaveGraph.Panel2.Controls.Add(this.numDriveWaveEndTime);
            this.splDriveWaveGraph.Panel2.Controls.Add(this.numDriveWaveStartTime);
            this.splDriveWaveGraph.Panel2.Layout += new System.Windows.Forms.LayoutEventHandler(this.splDriveWaveGraph_Panel2_Layout);
            this.splDriveWaveGraph.Panel2MinSize = 30;
            this.splDriveWaveGraph.Size = new System.Drawing.Size(496, 582);
            this.splDriveWaveGraph.SplitterDistance = 486;
            this.splDriveWaveGraph.TabIndex = 0;
            // 
            // picDriveWaveGraph
            // 
            this.picDriveWaveGraph.Dock = System.Windows.Forms.DockStyle.Fill;
            this.picDriveWaveGraph.Location = new System.Drawing.Point(0, 0);
            this.picDriveWaveGraph.Name = "picDriveWaveGraph";
            this.picDriveWaveGraph.Size = new System.Drawing.Size(496, 486);
            this.picDriveWaveGraph.TabIndex = 0;
            this.picDriveWaveGraph.TabStop = false;
            this.picDriveWaveGraph.Paint += new System.Windows.Forms.PaintEventHandler(this.picDriveWaveGraph_Paint);
            this.picDriveWaveGraph.Layout += new System.Windows.Forms.LayoutEventHandler(this.picDriveWaveGraph_Layout);
            this.picDriveWaveGraph.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picDriveWaveGraph_MouseDown);
            this.picDriveWaveGraph.MouseMove += new System.Windows.Forms.MouseEventHandler(this.picDriveWaveGraph_MouseMove);
            this.picDriveWaveGraph.MouseUp += new System.Windows.Forms.MouseEventHandler(this.picDriveWaveGraph_MouseUp);
            // 
            // btnDriveWaveStretch
            // 
            this.btnDriveWaveStretch.Location = new System.Drawing.Point(213, 67);
            this.btnDriveWaveStretch.Name = "btnDriveWaveStretch";
            this.btnDriveWaveStretch.Size = new System.Drawing.Size(70, 23);
            this.btnDriveWaveStretch.TabIndex = 9;
            this.btnDriveWaveStretch.Text = "Stretch";
            this.btnDriveWaveStretch.UseVisualStyleBackColor = true;
            this.btnDriveWaveStretch.Click += new System.EventHandler(this.btnDriveWaveStretch_Click);
            // 
            // picDriveWaveTimeBar
            // 
            this.picDriveWaveTimeBar.Location = new System.Drawing.Point(0, 0);
            this.picDriveWaveTimeBar.Name = "picDriveWaveTimeBar";
            this.picDriveWaveTimeBar.Size = new System.Drawing.Size(496, 67);
            this.picDriveWaveTimeBar.TabIndex = 8;
            this.picDriveWaveTimeBar.TabStop = false;
            this.tipWaveAnalysis.SetToolTip(this.picDriveWaveTimeBar, "Time Bar");
            this.picDriveWaveTimeBar.Paint += new System.Windows.Forms.PaintEventHandler(this.picDriveWaveTimeBar_Paint);
            this.picDriveWaveTimeBar.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picDriveWaveTimeBar_MouseDown);
            this.picDriveWaveTimeBar.MouseMove += new System.Windows.Forms.MouseEventHandler(this.picDriveWaveTimeBar_MouseMove);
            this.picDriveWaveTimeBar.MouseUp += new System.Windows.Forms.MouseEventHandler(this.picDriveWaveTimeBar_MouseUp);
            // 
            // numDriveWaveEndTime
            // 
            this.numDriveWaveEndTime.Location = new System.Drawing.Point(406, 69);
            this.numDriveWaveEndTime.Name = "numDriveWaveEndTime";
            this.numDriveWaveEndTime.Size = new System.Drawing.Size(90, 19);
            this.numDriveWaveEndTime.TabIndex = 1;
            this.numDriveWaveEndTime.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.tipWaveAnalysis.SetToolTip(this.numDriveWaveEndTime, "End Time");
            this.numDriveWaveEndTime.ValueChanged += new System.EventHandler(this.numDriveWaveEndTime_ValueChanged);
            // 
            // numDriveWaveStartTime
            // 
            this.numDriveWaveStartTime.Location = new System.Drawing.Point(0, 69);
            this.numDriveWaveStartTime.Name = "numDriveWaveStartTime";
            this.numDriveWaveStartTime.Size = new System.Drawing.Size(90, 19);
            this.numDriveWaveStartTime.TabIndex = 0;
            this.numDriveWaveStartTime.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.tipWaveAnalysis.SetToolTip(this.numDriveWaveStartTime, "Start Time");
            this.numDriveWaveStartTime.ValueChanged += new System.EventHandler(this.numDriveWaveStartTime_ValueChanged);
            // 
            // mnuMainMenu
            // 
            this.mnuMainMenu.Dock = System.Windows.Forms.DockStyle.None;
            this.mnuMainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.itmFile,
            this.itmEdit,
            this.viewToolStripMenuItem});
            this.mnuMainMenu.Location = new System.Drawing.Point(0, 0);
            this.mnuMainMenu.Name = "mnuMainMenu";
            this.mnuMainMenu.Size = new System.Drawing.Size(684, 26);
            this.mnuMainMenu.TabIndex = 0;
            // 
            // itmFile
            // 
            this.itmFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.itmSaveAsImageFile,
            this.itmSaveAsCsvFile,
            this.sepSaveAsCsvFile,
            this.itmPageSetup,
            this.itmPrintPreview,
            this.itmPrint,
            this.sepPrint,
            this.itmExit});
            this.itmFile.Name = "itmFile";
            this.itmFile.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.P | System.Windows.Forms.Keys.Control)));
            this.itmFile.Size = new System.Drawing.Size(40, 22);
            this.itmFile.Text = "&File";
            // 
            // itmSaveAsImageFile
            // 
            this.itmSaveAsImageFile.Name = "itmSaveAsImageFile";
            this.itmSaveAsImageFile.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.S | System.Windows.Forms.Keys.Control)));
            this.itmSaveAsImageFile.Size = new System.Drawing.Size(248, 22);
            this.itmSaveAsImageFile.Text = "&Save As Image File...";
            this.itmSaveAsImageFile.Click += new System.EventHandler(this.itmSaveAsImageFile_Click);
            // 
            // itmSaveAsCsvFile
            // 
            this.itmSaveAsCsvFile.Name = "itmSaveAsCsvFile";
            this.itmSaveAsCsvFile.Size = new System.Drawing.Size(248, 22);
            this.itmSaveAsCsvFile.Text = "Save &As CSV File...";
            this.itmSaveAsCsvFile.Click += new System.EventHandler(this.itmSaveAsCsvFile_Click);
            // 
            // sepSaveAsCsvFile
            // 
            this.sepSaveAsCsvFile.Name = "sepSaveAsCsvFile";
            this.sepSaveAsCsvFile.Size = new System.Drawing.Size(245, 6);
            // 
            // itmPageSetup
            // 
            this.itmPageSetup.Name = "itmPageSetup";
            this.itmPageSetup.Size = new System.Drawing.Size(248, 22);
            this.itmPageSetup.Text = "Page Set&up...";
            this.itmPageSetup.Click += new System.EventHandler(this.itmPageSetup_Click);
            // 
            // itmPrintPreview
            // 
            this.itmPrintPreview.Name = "itmPrintPreview";
            this.itmPrintPreview.Size = new System.Drawing.Size(248, 22);
            this.itmPrintPreview.Text = "Print Pre&view...";
            this.itmPrintPreview.Click += new System.EventHandler(this.itmPrintPreview_Click);
            // 
            // itmPrint
            // 
            this.itmPrint.Name = "itmPrint";
            this.itmPrint.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.P | System.Windows.Forms.Keys.Control)));
            this.itmPrint.Size = new System.Drawing.Size(248, 22);
            this.itmPrint.Text = "&Print...";
            this.itmPrint.Click += new System.EventHandler(this.itmPrint_Click);
            // 
            // sepPrint
            // 
            this.sepPrint.Name = "sepPrint";
            this.sepPrint.Size = new System.Drawing.Size(245, 6);
            // 
            // itmExit
            // 
            this.itmExit.Name = "itmExit";
            this.itmExit.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.F4 | System.Windows.Forms.Keys.Alt)));
            this.itmExit.Size = new System.Drawing.Size(248, 22);
            this.itmExit.Text = "E&xit";
            this.itmExit.Click += new System.EventHandler(this.itmExit_Click);
            // 
            // itmEdit
            // 
            this.itmEdit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.itmCopy});
            this.itmEdit.Name = "itmEdit";
            this.itmEdit.Size = new System.Drawing.Size(42, 22);
            this.itmEdit.Text = "&Edit";
            // 
            // itmCopy
            // 
            this.itmCopy.Name = "itmCopy";
            this.itmCopy.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.C | System.Windows.Forms.Keys.Control)));
            this.itmCopy.Size = new System.Drawing.Size(152, 22);
            this.itmCopy.Text = "&Copy";
            this.itmCopy.Click += new System.EventHandler(this.itmCopy_Click);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.itmBackColor,
            this.itmAoiColorSetup,
            this.itmGridColor,
            this.itmTickMarkLabelColor,
            this.itmHCursorColor,
            this.sepHCursorColor,
            this.itmGraphOpacity});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(48, 22);
            this.viewToolStripMenuItem.Text = "&View";
            // 
            // itmBackColor
            // 
            this.itmBackColor.Name = "itmBackColor";
            this.itmBackColor.Size = new System.Drawing.Size(221, 22);
            this.itmBackColor.Text = "&Back Color...";
            this.itmBackColor.Click += new System.EventHandler(this.itmBackColor_Click);
            // 
            // itmAoiColorSetup
            // 
            this.itmAoiColorSetup.Name = "itmAoiColorSetup";
            this.itmAoiColorSetup.Size = new System.Drawing.Size(221, 22);
            this.itmAoiColorSetup.Text = "AOI Color Setup...";
            this.itmAoiColorSetup.Click += new System.EventHandler(this.itmAoiColorSetup_Click);
            // 
            // itmGridColor
            // 
            this.itmGridColor.Name = "itmGridColor";
            this.itmGridColor.Size = new System.Drawing.Size(221, 22);
            this.itmGridColor.Text = "&Grid Color...";
            this.itmGridColor.Click += new System.EventHandler(this.itmGridColor_Click);
            // 
            // itmTickMarkLabelColor
            // 
            this.itmTickMarkLabelColor.Name = "itmTickMarkLabelColor";
            this.itmTickMarkLabelColor.Size = new System.Drawing.Size(221, 22);
            this.itmTickMarkLabelColor.Text = "Tick &Mark Label Color...";
            this.itmTickMarkLabelColor.Click += new System.EventHandler(this.itmTickMarkLabelColor_Click);
            // 
            // itmHCursorColor
            // 
            this.itmHCursorColor.Name = "itmHCursorColor";
            this.itmHCursorColor.Size = new System.Drawing.Size(221, 22);
            this.itmHCursorColor.Text = "&Horizontal Cursor Color...";
            this.itmHCursorColor.Click += new System.EventHandler(this.itmHCursorColor_Click);
            // 
            // sepHCursorColor
            // 
            this.sepHCursorColor.Name = "sepHCursorColor";
            this.sepHCursorColor.Size = new System.Drawing.Size(218, 6);
            // 
            // itmGraphOpacity
            // 
            this.itmGraphOpacity.Name = "itmGraphOpacity";
            this.itmGraphOpacity.Size = new System.Drawing.Size(221, 22);
            this.itmGraphOpacity.Text = "Graph &Opacity...";
            this.itmGraphOpacity.Click += new System.EventHandler(this.itmGraphOpacity_Click);
            // 
            // mnuAoiVisible
            // 
            this.mnuAoiVisible.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.itmAoiShow,
            this.itmAoiHide,
            this.itmAoiHideRests});
            this.mnuAoiVisible.Name = "mnuAoiVisible";
            this.mnuAoiVisible.Size = new System.Drawing.Size(139, 70);
            this.mnuAoiVisible.Opening += new System.ComponentModel.CancelEventHandler(this.mnuAoiVisible_Opening);
            // 
            // itmAoiShow
            // 
            this.itmAoiShow.Name = "itmAoiShow";
            this.itmAoiShow.Size = new System.Drawing.Size(138, 22);
            this.itmAoiShow.Text = "&Show";
            this.itmAoiShow.Visible = false;
            this.itmAoiShow.Click += new System.EventHandler(this.itmAoiShow_Click);
            // 
            // itmAoiHide
            // 
            this.itmAoiHide.Name = "itmAoiHide";
            this.itmAoiHide.Size = new System.Drawing.Size(138, 22);
            this.itmAoiHide.Text = "&Hide";
            this.itmAoiHide.Click += new System.EventHandler(this.itmAoiHide_Click);
            // 
            // itmAoiHideRests
            // 
            this.itmAoiHideRests.Name = "itmAoiHideRests";
            this.itmAoiHideRests.Size = new System.Drawing.Size(138, 22);
            this.itmAoiHideRests.Text = "Hide &Rests";
            this.itmAoiHideRests.Visible = false;
            this.itmAoiHideRests.Click += new System.EventHandler(this.itmAoiHideRests_Click);
            // 
            // mnuChVisible
            // 
            this.mnuChVisible.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.itmChShow,
            this.itmChHide,
            this.itmChHideRests});
            this.mnuChVisible.Name = "mnuChVisible";
            this.mnuChVisible.Size = new System.Drawing.Size(139, 70);
            this.mnuChVisible.Opening += new System.ComponentModel.CancelEventHandler(this.mnuChVisible_Opening);
            // 
            // itmChShow
            // 
            this.itmChShow.Name = "itmChShow";
            this.itmChShow.Size = new System.Drawing.Size(138, 22);
            this.itmChShow.Text = "&Show";
            this.itmChShow.Visible = false;
            this.itmChShow.Click += new System.EventHandler(this.itmChShow_Click);
            // 
            // itmChHide
            // 
            this.itmChHide.Name = "itmChHide";
            this.itmChHide.Size = new System.Drawing.Size(138, 22);
            this.itmChHide.Text = "&Hide";
            this.itmChHide.Click += new System.EventHandler(this.itmChHide_Click);
            // 
            // itmChHideRests
            // 
            this.itmChHideRests.Name = "itmChHideRests";
            this.itmChHideRests.Size = new System.Drawing.Size(138, 22);
            this.itmChHideRests.Text = "Hide &Rests";
            this.itmChHideRests.Visible = false;
            this.itmChHideRests.Click += new System.EventHandler(this.itmChHideRests_Click);
            // 
            // WaveAnalysis
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(684, 662);
            this.Controls.Add(this.cntMain);
            this.MainMenuStrip = this.mnuMainMenu;
            this.MinimumSize = new System.Drawing.Size(420, 400);
            this.Name = "WaveAnalysis";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Wave Analysis";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.WaveAnalysis_FormClosing);
            this.Load += new System.EventHandler(this.WaveAnalysis_Load);
            this.cntMain.BottomToolStripPanel.ResumeLayout(false);
            this.cntMain.BottomToolStripPanel.PerformLayout();
            this.cntMain.ContentPanel.ResumeLayout(false);
            this.cntMain.TopToolStripPanel.ResumeLayout(false);
            this.cntMain.TopToolStripPanel.PerformLayout();
            this.cntMain.ResumeLayout(false);
            this.cntMain.PerformLayout();
            this.tabWaveAnalysis.ResumeLayout(false);
            this.tpgMeas.ResumeLayout(false);
            this.pnlMeasurement.ResumeLayout(false);
            this.splMeas.Panel1.ResumeLayout(false);
            this.splMeas.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splMeas)).EndInit();
            this.splMeas.ResumeLayout(false);
            this.tabMeas.ResumeLayout(false);
            this.tpgMeasVertical.ResumeLayout(false);
            this.grpMeasAlign.ResumeLayout(false);
            this.grpMeasVCursor.ResumeLayout(false);
            this.grpMeasVCursor.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numMeasLowerCursor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numMeasUpperCursor)).EndInit();
            this.grpMeasVScale.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.trkMeasVScale)).EndInit();
            this.tpgMeasHorizontal.ResumeLayout(false);
            this.grpMeasHScale.ResumeLayout(false);
            this.grpMeasHCursor.ResumeLayout(false);
            this.grpMeasHCursor.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numMeasRightCursor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numMeasLeftCursor)).EndInit();
            this.grpAoiSelect.ResumeLayout(false);
            this.splMeasGraph.Panel1.ResumeLayout(false);
            this.splMeasGraph.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splMeasGraph)).EndInit();
            this.splMeasGraph.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picMeasGraph)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picMeasTimeBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numMeasEndTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numMeasStartTime)).EndInit();
            this.tpgDriveWave.ResumeLayout(false);
            this.splDriveWave.Panel1.ResumeLayout(false);
            this.splDriveWave.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splDriveWave)).EndInit();
            this.splDriveWave.ResumeLayout(false);
            this.grpLoadWaveFile.ResumeLayout(false);
            this.tabDriveWave.ResumeLayout(false);
            this.tpgDriveWaveVertical.ResumeLayout(false);
            this.grpDriveWaveAlign.ResumeLayout(false);
            this.grpDriveWaveVCursor.ResumeLayout(false);
            this.grpDriveWaveVCursor.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numDriveWaveLowerCursor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDriveWaveUpperCursor)).EndInit();
            this.grpDriveWaveVScale.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.trkDriveWaveVScale)).EndInit();
            this.tpgDriveWaveHorizontal.ResumeLayout(false);
            this.grpDriveWaveHCursor.ResumeLayout(false);
            this.grpDriveWaveHCursor.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numDriveWaveRightCursor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDriveWaveLeftCursor)).EndInit();
            this.tpgDriveWaveLink.ResumeLayout(false);
            this.tpgDriveWaveLink.PerformLayout();
            this.grpChSelect.ResumeLayout(false);
            this.splDriveWaveGraph.Panel1.ResumeLayout(false);
            this.splDriveWaveGraph.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splDriveWaveGraph)).EndInit();
            this.splDriveWaveGraph.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picDriveWaveGraph)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picDriveWaveTimeBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDriveWaveEndTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDriveWaveStartTime)).EndInit();
            this.mnuMainMenu.ResumeLayout(false);
            this.mnuMainMenu.PerformLayout();
            this.mnuAoiVisible.ResumeLayout(false);
            this.mnuChVisible.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
