/*
 * Draws the graph and lets the user drag the threshold across it. A press starts a drag, moves
 * update the threshold while the drag lasts, and release applies the last position and ends the
 * drag. Each mouse x is turned into a threshold through a DblToIntMap between
 * ColorMapBar.thresholdRange and the horizontal span of the graph area.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DaldeRex;
using Caldafen.Image;

namespace Caldafen.ImageProcess;

public partial class BinarizationView
{
	private void cntMain_ContentPanel_Layout( [System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] LayoutEventArgs e )
	{
		//NOP
	}

	private void cntMain_ContentPanel_Paint( [System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] PaintEventArgs e )
	{
		Graphics graphics = e.Graphics;
		Point p = new Point( 0, 0 );
		System.Drawing.Size dstSize = cntMain.ContentPanel.Size;
		// The whole panel is rendered into a new bitmap on every paint, and that bitmap is
		// disposed once drawn.
		using( Bitmap bitmap = MakeBitmap( dstSize ) )
		{
			graphics.DrawImageUnscaled( bitmap, p );
		}
	}

	private void cntMain_ContentPanel_MouseDown( [System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices. In] MouseEventArgs e )
	{
		if( this.isThresholdChanging )
		{
			return;
		}

		Rectangle graphXRange = GraphDrawing.CalcGraphArea( this.cntMain.ContentPanel.Size );
		DaldeRex.Range range = new Range( graphXRange.Left, graphXRange.Right );
		DblToIntMap dblToIntMap = new DblToIntMap( Caldafen.Image.ColorMapBar.thresholdRange, range );
		Point location = e.Location;
		int x = location.X;
		this.threshold_ = dblToIntMap.ThickFToXWithLimit( x );
		this.isThresholdChanging = true;
		this.onlyViewUpdate = true;
		decimal value = ( decimal ) this.threshold_;
		this.numThreshold.NumericControl.Value = value;
		this.onlyViewUpdate = false;
		// Refresh repaints at once, before listeners are told; moves only Invalidate.
		this.cntMain.ContentPanel.Refresh();
		this.OnThresholdChanged_( ( double ) this.threshold_ );
	}

	private void cntMain_ContentPanel_MouseMove( [System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] MouseEventArgs e )
	{
		if( this.isThresholdChanging )
		{
			Rectangle graphXRange = GraphDrawing.CalcGraphArea( this.cntMain.ContentPanel.Size );
			DaldeRex.Range range = new Range( graphXRange.Left, graphXRange.Right );
			DblToIntMap dblToIntMap = new DblToIntMap( Caldafen.Image.ColorMapBar.thresholdRange, range );
			Point location = e.Location;
			int x = location.X;
			double num = dblToIntMap.ThickFToXWithLimit( x );
			// Positions that map to the same threshold raise no event and cause no repaint.
			if( this.threshold_ == num )
			{
				return;
			}
			this.threshold_ = num;
			this.onlyViewUpdate = true;
			decimal value = ( decimal ) this.threshold_;
			this.numThreshold.NumericControl.Value = value;
			this.onlyViewUpdate = false;
			this.OnThresholdChanged_( ( double ) this.threshold_ );
			this.cntMain.ContentPanel.Invalidate();
		}
	}

	private void cntMain_ContentPanel_MouseUp( [System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] MouseEventArgs e )
	{
		// Must run before the flag is cleared, because MouseMove does nothing unless a drag is in
		// progress.
		this.cntMain_ContentPanel_MouseMove( sender, e );
		this.isThresholdChanging = false;
	}
}
