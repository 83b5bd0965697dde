/*
 * Handles the menu and numeric-box actions: typed threshold values, copying the rendered graph,
 * picking colours and opacity, and supplying the print image. Each colour choice is written into
 * config as an ARGB integer, and the panel is invalidated so the next paint uses it; a cancelled
 * dialog changes nothing. Two nested classes hold static defaults: the tool strip placements, and
 * the numeric box's range and step.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DaldeRex;
using Caldafen.Image;

namespace Caldafen.ImageProcess;

public partial class BinarizationView
{
	private void ThresholdValueChangedHandler( [System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] EventArgs e )
	{
		// When onlyViewUpdate is set, the value came from the drag code or the constructor, which
		// raise the threshold event themselves; skipping here avoids a second notification.
		if( !this.onlyViewUpdate )
		{
			double value = ( double ) this.numThreshold.NumericControl.Value;
			this.threshold_ = value;
			this.OnThresholdChanged_( value );
			this.cntMain.ContentPanel.Invalidate();
		}
	}

	private void itmCopy_Click( [System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] EventArgs e )
	{
		// Drawn with the same call and size as the Paint handler uses.
		Clipboard.SetDataObject( this.MakeBitmap( this.cntMain.ContentPanel.Size ) );
	}

	private void itmBackColor_Click( [System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] EventArgs e )
	{
		// The colour goes through FromArgb and ToArgb, so alpha is stored along with red, green
		// and blue.
		Color color = Color.FromArgb( this.config.BackColor );
		if( Caldafen.Image.Variety.ShowColorDialog( ref color ) )
		{
			this.config.BackColor = color.ToArgb();
			this.cntMain.ContentPanel.Invalidate();
		}
	}

	private void itmGraphColor_Click( [System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] EventArgs e )
	{
		Color color = Color.FromArgb( this.config.GraphColor );
		if( Caldafen.Image.Variety.ShowColorDialog( ref color ) )
		{
			this.config.GraphColor = color.ToArgb();
			this.cntMain.ContentPanel.Invalidate();
		}
	}

	private void itmGridColor_Click( [System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] EventArgs e )
	{
		Color color = Color.FromArgb( this.config.GridColor );
		if( Caldafen.Image.Variety.ShowColorDialog( ref color ) )
		{
			this.config.GridColor = color.ToArgb();
			this.cntMain.ContentPanel.Invalidate();
		}
	}

	private void itmTickMarkLabelColor_Click( [System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] EventArgs e )
	{
		Color color = Color.FromArgb( this.config.TickMarkLabelColor );
		if( Caldafen.Image.Variety.ShowColorDialog( ref color ) )
		{
			this.config.TickMarkLabelColor = color.ToArgb();
			this.cntMain.ContentPanel.Invalidate();
		}
	}

	private void itmAxesLabelColor_Click( [System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] EventArgs e )
	{
		Color color = Color.FromArgb( this.config.AxesLabelColor );
		if( Caldafen.Image.Variety.ShowColorDialog( ref color ) )
		{
			this.config.AxesLabelColor = color.ToArgb();
			this.cntMain.ContentPanel.Invalidate();
		}
	}

	private void itmThresholdColor_Click( [System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] EventArgs e )
	{
		Color color = Color.FromArgb( this.config.ThresholdColor );
		if( Caldafen.Image.Variety.ShowColorDialog( ref color ) )
		{
			this.config.ThresholdColor = color.ToArgb();
			this.cntMain.ContentPanel.Invalidate();
		}
	}

	private void itmGraphOpacity_Click( [System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] EventArgs e )
	{
		// The dialog starts from the stored opacity and reports new values through
		// GraphOpacityChangedHandler.
		new GraphOpacitySetup( this.config.GraphOpacity, new GraphOpacityChangedEventHandler( this.GraphOpacityChangedHandler ) ).ShowDialog();
	}

	private void PrintBitmapHandler( PrintBitmapEventArgs e )
	{
		Bitmap bitmap = this.MakeBitmap( this.cntMain.ContentPanel.Size );
		// The bitmap is handed to the print event args and is not disposed here.
		e.PrintImage = bitmap;
	}

	private void GraphOpacityChangedHandler( [System.Runtime.InteropServices.In] int graphOpacity )
	{
		this.config.GraphOpacity = graphOpacity;
		this.cntMain.ContentPanel.Invalidate();
	}

	/// <summary>
	/// Default placements for the three tool strips, installed in HandleCreatedHandler before the
	/// saved placements are applied.
	/// </summary>
	private abstract class PrivateDefault
	{
		public static readonly ToolStripConfig mnuMainMenuConfig;
		public const bool isThresholdChanging = false;
		public static readonly ToolStripConfig tolFileConfig;
		public static readonly ToolStripConfig tolThresholdConfig;
		public const bool onlyViewUpdate = false;

		static PrivateDefault()
		{
			mnuMainMenuConfig = new ToolStripConfig( ToolStripDockingPanel.top, new Point( 0, 0 ) );
			tolFileConfig = new ToolStripConfig( ToolStripDockingPanel.top, new Point( 5, 50 ) );
			tolThresholdConfig = new ToolStripConfig( ToolStripDockingPanel.top, new Point( 150, 50 ) );
		}
	}

	private abstract class ViewFeature
	{
		public static readonly Caldafen.Image.NumericUpDownFeature numThreshold;

		static ViewFeature()
		{
			// The threshold box takes its increment and decimal places from ColorMapBar's
			// lower-threshold box, so both step the same way over thresholdRange.
			numThreshold = new Caldafen.Image.NumericUpDownFeature( ColorMapBar.thresholdRange, ColorMapBar.ViewFeature.numLowerThreshold.Increment, ColorMapBar.ViewFeature.numLowerThreshold.DecimalPlaces );
		}
	}
}
