/*
 * Exposes the window's source image, threshold and limits read-only, lets callers subscribe to
 * threshold changes, and lays out the menus, tool strips and content panel. threshold_ is the one
 * current value shared by the numeric box, the mouse drag and the threshold event.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DaldeRex;
using Caldafen.Image;

namespace Caldafen.ImageProcess;

public partial class BinarizationView : HelpfulForm
{
	public Caldafen.Image.SimpleImage SourceImage
	{
		get
		{
			return this.sourceImage_;
		}
	}

	public double Threshold
	{
		get
		{
			return this.threshold_;
		}
	}

	public DaldeRex.RangeD Limits
	{
		get
		{
			return this.limits_;
		}
	}

	public event Caldafen.Image.ThresholdChangedEventHandler OnThresholdChanged
	{
		add
		{
			// Subscribers are combined into the same delegate that the constructor seeds with its
			// handler argument.
			this.OnThresholdChanged_ = ( Caldafen.Image.ThresholdChangedEventHandler ) Delegate.Combine( this.OnThresholdChanged_, value );
		}
		remove
		{
			this.OnThresholdChanged_ = ( Caldafen.Image.ThresholdChangedEventHandler ) Delegate.Remove( this.OnThresholdChanged_, value );
		}
	}

	protected override void Dispose( bool disposing )
	{
		if( disposing )
		{
			try
			{
				if( this.components != null )
				{
					this.components.Dispose();
				}
			}
			finally
			{
				// Placed in finally so the base form is disposed even if disposing components
				// throws.
				base.Dispose( true );
			}
		}
		else
		{
			base.Dispose( false );
		}
	}

	/// <summary>
	/// Toolbar buttons reuse the menu items' click handlers, so both run the same command; the
	/// threshold tool strip holds only its label here, and the constructor adds the numeric box.
	/// </summary>
	private void InitializeComponent()
	{
		this.components = new Container();
		ComponentResourceManager componentResourceManager = new ComponentResourceManager( typeof( BinarizationView ) );
		this.cntMain = new ToolStripContainer();
		this.mnuMainMenu = new MenuStrip();
		this.itmFile = new ToolStripMenuItem();
		this.itmSaveAsImageFile = new ToolStripMenuItem();
		this.itmSaveAsCsvFile = new ToolStripMenuItem();
		this.sepSaveAsCsvFile = new ToolStripSeparator();
		this.itmPageSetup = new ToolStripMenuItem();
		this.itmPrintPreview = new ToolStripMenuItem();
		this.itmPrint = new ToolStripMenuItem();
		this.sepPrint = new ToolStripSeparator();
		this.itmExit = new ToolStripMenuItem();
		this.itmEdit = new ToolStripMenuItem();
		this.itmCopy = new ToolStripMenuItem();
		this.viewToolStripMenuItem = new ToolStripMenuItem();
		this.itmBackColor = new ToolStripMenuItem();
		this.itmGraphColor = new ToolStripMenuItem();
		this.itmGridColor = new ToolStripMenuItem();
		this.itmTickMarkLabelColor = new ToolStripMenuItem();
		this.itmAxesLabelColor = new ToolStripMenuItem();
		this.itmThresholdColor = new ToolStripMenuItem();
		this.sepThresholdColor = new ToolStripSeparator();
		this.itmGraphOpacity = new ToolStripMenuItem();
		this.tolFile = new ToolStrip();
		this.btnSaveAsImgeFile = new ToolStripButton();
		this.btnSaveAsCsvFile = new ToolStripButton();
		this.tspSaveAsCsvFile = new ToolStripSeparator();
		this.btnPageSetup = new ToolStripButton();
		this.btnPrintPreview = new ToolStripButton();
		this.btnPrint = new ToolStripButton();
		this.tolThreshold = new ToolStrip();
		this.lblThreshold = new ToolStripLabel();
		this.tipBinarizationView = new ToolTip( this.components );
		this.cntMain.TopToolStripPanel.SuspendLayout();
		this.cntMain.SuspendLayout();
		this.mnuMainMenu.SuspendLayout();
		this.tolFile.SuspendLayout();
		this.tolThreshold.SuspendLayout();
		base.SuspendLayout();
		this.cntMain.ContentPanel.BackColor = Color.Transparent;
		this.cntMain.ContentPanel.Size = new Size( 584, 386 );
		this.cntMain.ContentPanel.Paint += new PaintEventHandler( this.cntMain_ContentPanel_Paint );
		this.cntMain.ContentPanel.Layout += new LayoutEventHandler( this.cntMain_ContentPanel_Layout );
		this.cntMain.ContentPanel.MouseDown += new MouseEventHandler( this.cntMain_ContentPanel_MouseDown );
		this.cntMain.ContentPanel.MouseMove += new MouseEventHandler( this.cntMain_ContentPanel_MouseMove );
		this.cntMain.ContentPanel.MouseUp += new MouseEventHandler( this.cntMain_ContentPanel_MouseUp );
		this.cntMain.Dock = DockStyle.Fill;
		this.cntMain.Location = new Point( 0, 0 );
		this.cntMain.Name = "cntMain";
		this.cntMain.Size = new Size( 584, 462 );
		this.cntMain.TabIndex = 0;
		this.cntMain.TopToolStripPanel.Controls.Add( this.mnuMainMenu );
		this.cntMain.TopToolStripPanel.Controls.Add( this.tolFile );
		this.cntMain.TopToolStripPanel.Controls.Add( this.tolThreshold );
		this.mnuMainMenu.Dock = DockStyle.None;
		this.mnuMainMenu.Items.AddRange( new ToolStripItem[]
		{
			this.itmFile,
			this.itmEdit,
			this.viewToolStripMenuItem
		} );
		this.mnuMainMenu.Location = new Point( 0, 0 );
		this.mnuMainMenu.Name = "mnuMainMenu";
		this.mnuMainMenu.Size = new Size( 584, 26 );
		this.mnuMainMenu.TabIndex = 0;
		this.itmFile.DropDownItems.AddRange( new ToolStripItem[]
		{
			this.itmSaveAsImageFile,
			this.itmSaveAsCsvFile,
			this.sepSaveAsCsvFile,
			this.itmPageSetup,
			this.itmPrintPreview,
			this.itmPrint,
			this.sepPrint,
			this.itmExit
		} );
		this.itmFile.Name = "itmFile";
		this.itmFile.Size = new Size( 40, 22 );
		this.itmFile.Text = "&File";
		this.itmSaveAsImageFile.Name = "itmSaveAsImageFile";
		this.itmSaveAsImageFile.ShortcutKeys = ( Keys.Control | Keys.S );
		this.itmSaveAsImageFile.Size = new Size( 248, 22 );
		this.itmSaveAsImageFile.Text = "&Save As Image File...";
		this.itmSaveAsImageFile.Click += new EventHandler( this.itmSaveAsImageFile_Click );
		this.itmSaveAsCsvFile.Name = "itmSaveAsCsvFile";
		this.itmSaveAsCsvFile.Size = new Size( 248, 22 );
		this.itmSaveAsCsvFile.Text = "Save &As Csv File...";
		this.itmSaveAsCsvFile.Click += new EventHandler( this.itmSaveAsCsvFile_Click );
		this.sepSaveAsCsvFile.Name = "sepSaveAsCsvFile";
		this.sepSaveAsCsvFile.Size = new Size( 245, 6 );
		this.itmPageSetup.Name = "itmPageSetup";
		this.itmPageSetup.Size = new Size( 248, 22 );
		this.itmPageSetup.Text = "Page Set&up...";
		this.itmPageSetup.Click += new EventHandler( this.itmPageSetup_Click );
		this.itmPrintPreview.Name = "itmPrintPreview";
		this.itmPrintPreview.Size = new Size( 248, 22 );
		this.itmPrintPreview.Text = "Print Pre&view...";
		this.itmPrintPreview.Click += new EventHandler( this.itmPrintPreview_Click );
		this.itmPrint.Name = "itmPrint";
		this.itmPrint.ShortcutKeys = ( Keys.Control | Keys.P );
		this.itmPrint.Size = new Size( 248, 22 );
		this.itmPrint.Text = "&Print...";
		this.itmPrint.Click += new EventHandler( this.itmPrint_Click );
		this.sepPrint.Name = "sepPrint";
		this.sepPrint.Size = new Size( 245, 6 );
		this.itmExit.Name = "itmExit";
		this.itmExit.ShortcutKeys = ( Keys.Alt | Keys.F4 );
		this.itmExit.Size = new Size( 248, 22 );
		this.itmExit.Text = "E&xit";
		this.itmExit.Click += new EventHandler( this.itmExit_Click );
		this.itmEdit.DropDownItems.AddRange( new ToolStripItem[]
		{
			this.itmCopy
		} );
		this.itmEdit.Name = "itmEdit";
		this.itmEdit.Size = new Size( 42, 22 );
		this.itmEdit.Text = "&Edit";
		this.itmCopy.Name = "itmCopy";
		this.itmCopy.ShortcutKeys = ( Keys.Control | Keys.C );
		this.itmCopy.Size = new Size( 152, 22 );
		this.itmCopy.Text = "&Copy";
		this.itmCopy.Click += new EventHandler( this.itmCopy_Click );
		this.viewToolStripMenuItem.DropDownItems.AddRange( new ToolStripItem[]
		{
			this.itmBackColor,
			this.itmGraphColor,
			this.itmGridColor,
			this.itmTickMarkLabelColor,
			this.itmAxesLabelColor,
			this.itmThresholdColor,
			this.sepThresholdColor,
			this.itmGraphOpacity
		} );
		this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
		this.viewToolStripMenuItem.Size = new Size( 48, 22 );
		this.viewToolStripMenuItem.Text = "&View";
		this.itmBackColor.Name = "itmBackColor";
		this.itmBackColor.Size = new Size( 250, 22 );
		this.itmBackColor.Text = "&Back Color...";
		this.itmBackColor.Click += new EventHandler( this.itmBackColor_Click );
		this.itmGraphColor.Name = "itmGraphColor";
		this.itmGraphColor.Size = new Size( 250, 22 );
		this.itmGraphColor.Text = "&Graph Color...";
		this.itmGraphColor.Click += new EventHandler( this.itmGraphColor_Click );
		this.itmGridColor.Name = "itmGridColor";
		this.itmGridColor.Size = new Size( 250, 22 );
		this.itmGridColor.Text = "G&rid Color...";
		this.itmGridColor.Click += new EventHandler( this.itmGridColor_Click );
		this.itmTickMarkLabelColor.Name = "itmTickMarkLabelColor";
		this.itmTickMarkLabelColor.Size = new Size( 250, 22 );
		this.itmTickMarkLabelColor.Text = "Tick &Mark Label Color...";
		this.itmTickMarkLabelColor.Click += new EventHandler( this.itmTickMarkLabelColor_Click );
		this.itmAxesLabelColor.Name = "itmAxesLabelColor";
		this.itmAxesLabelColor.Size = new Size( 250, 22 );
		this.itmAxesLabelColor.Text = "Coordinate &Axes Label Color...";
		this.itmAxesLabelColor.Click += new EventHandler( this.itmAxesLabelColor_Click );
		this.itmThresholdColor.Name = "itmThresholdColor";
		this.itmThresholdColor.Size = new Size( 250, 22 );
		this.itmThresholdColor.Text = "&Threshold Color...";
		this.itmThresholdColor.Click += new EventHandler( this.itmThresholdColor_Click );
		this.sepThresholdColor.Name = "sepThresholdColor";
		this.sepThresholdColor.Size = new Size( 247, 6 );
		this.itmGraphOpacity.Name = "itmGraphOpacity";
		this.itmGraphOpacity.Size = new Size( 250, 22 );
		this.itmGraphOpacity.Text = "Graph &Opacity...";
		this.itmGraphOpacity.Click += new EventHandler( this.itmGraphOpacity_Click );
		this.tolFile.Dock = DockStyle.None;
		this.tolFile.Items.AddRange( new ToolStripItem[]
		{
			this.btnSaveAsImgeFile,
			this.btnSaveAsCsvFile,
			this.tspSaveAsCsvFile,
			this.btnPageSetup,
			this.btnPrintPreview,
			this.btnPrint
		} );
		this.tolFile.Location = new Point( 13, 26 );
		this.tolFile.Name = "tolFile";
		this.tolFile.Size = new Size( 133, 25 );
		this.tolFile.TabIndex = 3;
		this.btnSaveAsImgeFile.DisplayStyle = ToolStripItemDisplayStyle.Image;
		this.btnSaveAsImgeFile.Image = ( System.Drawing.Image ) componentResourceManager.GetObject( "btnSaveAsImgeFile.Image" );
		this.btnSaveAsImgeFile.ImageTransparentColor = Color.Magenta;
		this.btnSaveAsImgeFile.Name = "btnSaveAsImgeFile";
		this.btnSaveAsImgeFile.Size = new Size( 23, 22 );
		this.btnSaveAsImgeFile.ToolTipText = "Save As Image File";
		this.btnSaveAsImgeFile.Click += new EventHandler( this.itmSaveAsImageFile_Click );
		this.btnSaveAsCsvFile.DisplayStyle = ToolStripItemDisplayStyle.Image;
		this.btnSaveAsCsvFile.Image = ( System.Drawing.Image ) componentResourceManager.GetObject( "btnSaveAsCsvFile.Image" );
		this.btnSaveAsCsvFile.ImageTransparentColor = Color.Magenta;
		this.btnSaveAsCsvFile.Name = "btnSaveAsCsvFile";
		this.btnSaveAsCsvFile.Size = new Size( 23, 22 );
		this.btnSaveAsCsvFile.ToolTipText = "Save As CSV File";
		this.btnSaveAsCsvFile.Click += new EventHandler( this.itmSaveAsCsvFile_Click );
		this.tspSaveAsCsvFile.Name = "tspSaveAsCsvFile";
		this.tspSaveAsCsvFile.Size = new Size( 6, 25 );
		this.btnPageSetup.DisplayStyle = ToolStripItemDisplayStyle.Image;
		this.btnPageSetup.Image = ( System.Drawing.Image ) componentResourceManager.GetObject( "btnPageSetup.Image" );
		this.btnPageSetup.ImageTransparentColor = Color.Magenta;
		this.btnPageSetup.Name = "btnPageSetup";
		this.btnPageSetup.Size = new Size( 23, 22 );
		this.btnPageSetup.ToolTipText = "Page Setup";
		this.btnPageSetup.Click += new EventHandler( this.itmPageSetup_Click );
		this.btnPrintPreview.DisplayStyle = ToolStripItemDisplayStyle.Image;
		this.btnPrintPreview.Image = ( System.Drawing.Image ) componentResourceManager.GetObject( "btnPrintPreview.Image" );
		this.btnPrintPreview.ImageTransparentColor = Color.Magenta;
		this.btnPrintPreview.Name = "btnPrintPreview";
		this.btnPrintPreview.Size = new Size( 23, 22 );
		this.btnPrintPreview.ToolTipText = "Print Preview";
		this.btnPrintPreview.Click += new EventHandler( this.itmPrintPreview_Click );
		this.btnPrint.DisplayStyle = ToolStripItemDisplayStyle.Image;
		this.btnPrint.Image = ( System.Drawing.Image ) componentResourceManager.GetObject( "btnPrint.Image" );
		this.btnPrint.ImageTransparentColor = Color.Magenta;
		this.btnPrint.Name = "btnPrint";
		this.btnPrint.Size = new Size( 23, 22 );
		this.btnPrint.ToolTipText = "Print";
		this.btnPrint.Click += new EventHandler( this.itmPrint_Click );
		this.tolThreshold.Dock = DockStyle.None;
		this.tolThreshold.Items.AddRange( new ToolStripItem[]
		{
			this.lblThreshold
		} );
		this.tolThreshold.Location = new Point( 3, 51 );
		this.tolThreshold.Name = "tolThreshold";
		this.tolThreshold.Size = new Size( 28, 25 );
		this.tolThreshold.TabIndex = 1;
		this.lblThreshold.Image = ( System.Drawing.Image ) componentResourceManager.GetObject( "lblThreshold.Image" );
		this.lblThreshold.Name = "lblThreshold";
		this.lblThreshold.Size = new Size( 16, 22 );
		base.AutoScaleMode = AutoScaleMode.None;
		base.ClientSize = new Size( 584, 462 );
		base.Controls.Add( this.cntMain );
		base.MainMenuStrip = this.mnuMainMenu;
		this.MinimumSize = new Size( 450, 350 );
		base.Name = "BinarizationView";
		base.ShowIcon = false;
		base.StartPosition = FormStartPosition.CenterParent;
		this.Text = "Binarization";
		this.FormClosing += new FormClosingEventHandler( this.BinarizationView_FormClosing );
		this.Load += new EventHandler( this.BinarizationView_Load );
		this.cntMain.TopToolStripPanel.ResumeLayout( false );
		this.cntMain.TopToolStripPanel.PerformLayout();
		this.cntMain.ResumeLayout( false );
		this.cntMain.PerformLayout();
		this.mnuMainMenu.ResumeLayout( false );
		this.mnuMainMenu.PerformLayout();
		this.tolFile.ResumeLayout( false );
		this.tolFile.PerformLayout();
		this.tolThreshold.ResumeLayout( false );
		this.tolThreshold.PerformLayout();
		base.ResumeLayout( false );
	}

	private ToolStripContainer cntMain;

	private MenuStrip mnuMainMenu;

	private ToolStripMenuItem itmFile;

	private ToolStrip tolThreshold;

	private ToolStripLabel lblThreshold;

	private ToolStripMenuItem itmSaveAsImageFile;

	private ToolStripMenuItem itmSaveAsCsvFile;

	private ToolStripMenuItem itmPrintPreview;

	private ToolStripMenuItem itmPrint;

	private ToolStripMenuItem itmEdit;

	private ToolStripMenuItem itmCopy;

	private ToolStripMenuItem viewToolStripMenuItem;

	private ToolStripMenuItem itmBackColor;

	private ToolStripMenuItem itmGraphColor;

	private ToolStripMenuItem itmGridColor;

	private ToolStripMenuItem itmTickMarkLabelColor;

	private ToolStripMenuItem itmAxesLabelColor;

	private ToolStripMenuItem itmThresholdColor;

	private ToolStripSeparator sepThresholdColor;

	private ToolStripMenuItem itmGraphOpacity;

	private const string configFileName = "BinarizationViewConfig.xml";

	private ToolStripMenuItem itmExit;

	private ToolStripSeparator sepSaveAsCsvFile;

	private ToolStripMenuItem itmPageSetup;

	private ToolStripSeparator sepPrint;

	private ToolTip tipBinarizationView;

	private ToolStrip tolFile;

	private ToolStripButton btnSaveAsImgeFile;

	private ToolStripButton btnSaveAsCsvFile;

	private ToolStripSeparator tspSaveAsCsvFile;

	private ToolStripButton btnPageSetup;

	private ToolStripButton btnPrintPreview;

	private ToolStripButton btnPrint;

	private Caldafen.Image.SimpleImage sourceImage_;

	private double threshold_;

	private DaldeRex.RangeD limits_;

	private NumericUpDownForToolStrip numThreshold;

	/// <summary>
	/// Null until HandleCreatedHandler runs.
	/// </summary>
	private BinarizationViewConfig config;

	/// <summary>
	/// True from a press on the panel until release; MouseMove acts only while it is set.
	/// </summary>
	private bool isThresholdChanging;

	private int[] graph;

	private double[] intensityList;

	/// <summary>
	/// Suppresses ThresholdValueChangedHandler while code sets the numeric box.
	/// </summary>
	private bool onlyViewUpdate;

	private Caldafen.Image.ThresholdChangedEventHandler OnThresholdChanged_;

	private IContainer components;
}
