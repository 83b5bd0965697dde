/*
 * Builds the binarization window and keeps its settings between sessions. The constructor stores
 * the image, threshold and limits, wires up the threshold box and raises the threshold event once.
 * When the handle is created, settings are read from an XML file beside the executable, or
 * defaults are kept, and applied to window size and tool strip placement. Load then applies the
 * saved window state, and closing writes state, size and tool strips back to the same file.
 */
using System;

using System.Xml.Serialization;

namespace Caldafen.ImageProcess;

public partial class BinarizationView
{
	public BinarizationView( Caldafen.Image.SimpleImage sourceImage, double threshold, Common.RangeD limits, Caldafen.Image.ThresholdChangedEventHandler OnThresholdChangedHandler )
	{
		// Set only after every step succeeds; if any step throws, the finally block disposes the
		// half-built form before the exception leaves the constructor.
		bool flag = false;
		try
		{
			this.onlyViewUpdate = false;
			this.sourceImage_ = sourceImage;
			this.threshold_ = threshold;
			this.limits_ = limits;
			this.OnThresholdChanged_ = ( Caldafen.Image.ThresholdChangedEventHandler ) Delegate.Combine( this.OnThresholdChanged_, OnThresholdChangedHandler );
			this.isThresholdChanging = false;
			this.graph = null;
			this.intensityList = null;
			// Held true while code sets the numeric box so ThresholdValueChangedHandler ignores
			// that change; the threshold event is raised explicitly at the end instead.
			this.onlyViewUpdate = true;
			this.InitializeComponent();
			this.config = null;
			Caldafen.Image.NumericUpDownForToolStrip numericUpDownForToolStrip = new Caldafen.Image.NumericUpDownForToolStrip();
			this.numThreshold = numericUpDownForToolStrip;
			numericUpDownForToolStrip.AddToToolStrip( this.tolThreshold );
			this.numThreshold.NumericControl.ValueChanged += new EventHandler( this.ThresholdValueChangedHandler );
			BinarizationView.ViewFeature.numThreshold.Set( this.numThreshold.NumericControl, this.tipBinarizationView );
			decimal value = ( decimal ) this.threshold_;
			// NumericUpDown throws if the value lies outside the box's minimum and maximum, which
			// would send the constructor down the disposal path.
			this.numThreshold.NumericControl.Value = value;
			this.onlyViewUpdate = false;
			this.HandleCreated += new EventHandler( this.HandleCreatedHandler );
			this.HandleDestroyed += new EventHandler( this.HandleDestroyedHandler );

			this.OnPrintBitmap += this.PrintBitmapHandler;
			this.OnThresholdChanged_( threshold );
			flag = true;
		}
		finally
		{
			if( !flag )
			{
				base.Dispose( true );
			}
		}
	}
	private void HandleCreatedHandler( [System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] EventArgs e )
	{
		// Mono: 数値ボックスの幅でツールストリップを広げる
		this.numThreshold.NumericControl.MinimumSize = this.numThreshold.Size;
		// The defaults stay in place when loading throws AoException; Fix is applied only to a
		// config that was actually loaded.
		this.config = new BinarizationViewConfig();
		try
		{
			BinarizationViewConfig binarizationViewConfig = ( BinarizationViewConfig ) DaldeRex.General.LoadConfig( DaldeRex.General.CombineExecutingPathAndFileName( "BinarizationViewConfig.xml" ), typeof( BinarizationViewConfig ) );
			this.config = binarizationViewConfig;
			binarizationViewConfig.Fix();
		}
		catch( DaldeRex.AoException )
		{
		}
		System.Drawing.Size windowSize = this.config.WindowSize;
		base.Size = windowSize;
		DaldeRex.ToolStripConfig[] array = new DaldeRex.ToolStripConfig[ 3 ];
		array[ 0 ] = new DaldeRex.ToolStripConfig( BinarizationView.PrivateDefault.mnuMainMenuConfig, this.mnuMainMenu );
		array[ 1 ] = new DaldeRex.ToolStripConfig( BinarizationView.PrivateDefault.tolFileConfig, this.tolFile );
		array[ 2 ] = new DaldeRex.ToolStripConfig( BinarizationView.PrivateDefault.tolThresholdConfig, this.tolThreshold );
		base.ToolStripConfigList = array;
		// Default placements are assigned first, and the saved list from the config is then
		// applied over them by ReplaceConfigList.
		DaldeRex.ToolStripConfig.ReplaceConfigList( base.ToolStripConfigList, this.config.ToolStripConfigList );
	}
	private void HandleDestroyedHandler( [System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] EventArgs e )
	{
		//NOP
	}
	private void BinarizationView_Load( [System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] EventArgs e )
	{
		// Load follows handle creation, so config exists here; pointing it at the form's list
		// means the list saved on closing reflects the form's tool strips.
		this.config.ToolStripConfigList = base.ToolStripConfigList;
		base.WindowState = this.config.WindowState;
	}
	private void BinarizationView_FormClosing( object sender, [System.Runtime.InteropServices.In] System.Windows.Forms.FormClosingEventArgs e )
	{
		this.config.WindowState = base.WindowState;
		System.Drawing.Size size = base.Size;
		this.config.WindowSize = size;
		try
		{
			// An AoException from saving is swallowed so that it does not stop the window from
			// closing.
			DaldeRex.General.SaveConfig( DaldeRex.General.CombineExecutingPathAndFileName( "BinarizationViewConfig.xml" ), this.config );
		}
		catch( DaldeRex.AoException )
		{
		}
	}
}
