/*
 * Renders the binarization histogram into a new bitmap. It first builds the histogram of the
 * source image with one class per color-map tone, storing the counts in graph and filling
 * intensityList. Threshold values and classes are then mapped to pixel columns, and counts to
 * pixel rows, of the graph area. Drawing runs in this order: background, dotted grid lines with
 * tick labels for both axes, a solid frame, one bar per pixel column, the axis labels, and last
 * the threshold line with its label. The returned bitmap belongs to the caller.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using DaldeRex;
using Caldafen.Image;

namespace Caldafen.ImageProcess;

public partial class BinarizationView
{
	/// <summary>
	/// ソース画像のヒストグラムを、軸、グリッド、目盛りラベル、しきい値線とともに描きます。
	/// X軸はしきい値の範囲で、階級はカラーマップの階調数です。（graph と intensityList も作ります。）
	/// </summary>
	/// <param name="pixelSize">描画サイズ</param>
	/// <returns>描いたビットマップ</returns>
	private Bitmap MakeBitmap( [System.Runtime.InteropServices.In] System.Drawing.Size pixelSize )
	{
		// A 24-bit RGB bitmap has no alpha channel, so the translucent bars drawn later are
		// blended into the background color already in the pixels.
		Bitmap bitmap = new Bitmap( pixelSize.Width, pixelSize.Height, PixelFormat.Format24bppRgb );
		Graphics graphics = Graphics.FromImage( bitmap );
		Font regular = Control.DefaultFont;
		StringFormat farFormat = new StringFormat();
		farFormat.Alignment = StringAlignment.Far;
		StringFormat centerFormat = new StringFormat();
		centerFormat.Alignment = StringAlignment.Center;
		Rectangle rectangle = GraphDrawing.CalcGraphArea( pixelSize );

		// ヒストグラム
		this.intensityList = new double[ ColorMapBar.toneCount ];
		// Make receives the newly allocated intensityList, and graph keeps the per-tone counts
		// that the bar loop below indexes by class.
		this.graph = new Histogram( this.sourceImage_, ColorMapBar.toneCount, this.limits_ ).Make( this.intensityList );
		DaldeRex.Range countRange = General.GetMinAndMaxValues( this.graph );

		DaldeRex.Range xRange = new DaldeRex.Range( rectangle.Left, rectangle.Right );
		IntToIntMap classToX = new IntToIntMap( new DaldeRex.Range( 0, ColorMapBar.toneCount - 1 ), xRange );
		DblToIntMap thresholdToX = new DblToIntMap( Caldafen.Image.ColorMapBar.thresholdRange, xRange );
		// Bottom is given as the lower end, so larger values map to smaller pixel rows, which
		// means upward on screen.
		DaldeRex.Range yRange = new DaldeRex.Range( rectangle.Bottom, rectangle.Top );
		// The base is zero rather than the smallest count, so bar heights stay proportional to the
		// counts.
		DblToIntMap countToY = new DblToIntMap( new RangeD( 0.0, countRange.Upper ), yRange );

		graphics.Clear( Color.FromArgb( this.config.BackColor ) );
		SolidBrush tickMarkBrush = new SolidBrush( Color.FromArgb( this.config.TickMarkLabelColor ) );
		Pen gridPen = new Pen( Color.FromArgb( this.config.GridColor ) );
		gridPen.DashStyle = DashStyle.Dot;

		// X軸の目盛り
		double[] xTickMarkList = GraphDrawing.MakeTickMarkList( thresholdToX.X );
		for( int i = 0; i < xTickMarkList.Length; i++ )
		{
			int x = thresholdToX.XToF( xTickMarkList[ i ] );
			// The first and last ticks get a label but no dotted grid line.
			if( i > 0 && i < xTickMarkList.Length - 1 )
			{
				graphics.DrawLine( gridPen, x, rectangle.Top, x, rectangle.Bottom );
			}
			graphics.DrawString( xTickMarkList[ i ].ToString(), regular, tickMarkBrush, ( float ) x, ( float ) ( rectangle.Bottom + 1 ), centerFormat );
		}

		// Y軸の目盛り（重なるラベルは描かない）
		float lastTop = 0f;
		double[] yTickMarkList = GraphDrawing.MakeTickMarkList( countToY.X );
		for( int i = 0; i < yTickMarkList.Length; i++ )
		{
			int y = countToY.XToF( yTickMarkList[ i ] );
			if( i > 0 && i < yTickMarkList.Length - 1 )
			{
				graphics.DrawLine( gridPen, rectangle.Left, y, rectangle.Right, y );
			}
			string text = yTickMarkList[ i ].ToString();
			float halfHeight = graphics.MeasureString( text, regular ).Height * 0.5f;
			// A label is drawn only if its lower edge lies above the top of the last label drawn,
			// and the first is always drawn. For example, with lastTop 100 and halfHeight 6, y 90
			// gives 96 and is drawn, while y 97 gives 103 and is skipped.
			if( i == 0 || y + halfHeight < lastTop )
			{
				graphics.DrawString( text, regular, tickMarkBrush, ( float ) ( rectangle.Left - 1 ), y - halfHeight, farFormat );
				lastTop = y - halfHeight;
			}
		}
		// The same pen is switched to solid so the frame is not dotted like the grid.
		gridPen.DashStyle = DashStyle.Solid;
		graphics.DrawRectangle( gridPen, rectangle );

		// グラフ
		int alpha = General.Round( General.ToRatio( ( double ) this.config.GraphOpacity ) * 255.0 );
		Pen graphPen = new Pen( Color.FromArgb( alpha, Color.FromArgb( this.config.GraphColor ) ) );
		// One vertical line is drawn per pixel column, Left to Right inclusive. Each column's
		// class comes from classToX, so neighboring columns can share a class.
		for( int x = rectangle.Left; x <= rectangle.Right; x++ )
		{
			graphics.DrawLine( graphPen, x, rectangle.Bottom, x, countToY.XToF( this.graph[ classToX.ThickFToXWithLimit( x ) ] ) );
		}

		// 軸のラベル
		SolidBrush axesLabelBrush = new SolidBrush( Color.FromArgb( this.config.AxesLabelColor ) );
		// Only the Y label is measured, and its height places both labels. The X label sits one
		// line below the bottom edge, and the Y label sits one and a half lines above the top,
		// right-aligned to the left edge.
		SizeF labelSize = graphics.MeasureString( Msg.rstrYAxisLabelForHistogram, regular );
		graphics.DrawString( Msg.rstrXAxisLabelForHistogram, regular, axesLabelBrush, ( float ) rectangle.Right, labelSize.Height + rectangle.Bottom, farFormat );
		graphics.DrawString( Msg.rstrYAxisLabelForHistogram, regular, axesLabelBrush, ( float ) rectangle.Left, ( float ) ( rectangle.Top - labelSize.Height * 1.5 ), farFormat );

		// しきい値線とラベル
		Color thresholdColor = Color.FromArgb( this.config.ThresholdColor );
		// This is drawn after the bars so the line stays visible on top of them.
		int thresholdX = thresholdToX.ThickXToFWithLimit( this.threshold_ );
		graphics.DrawLine( new Pen( thresholdColor ), thresholdX, rectangle.Top, thresholdX, rectangle.Bottom );
		string thresholdLabel = string.Format( Msg.rstrThresholdLabelFormat, this.threshold_ );
		SizeF thresholdLabelSize = graphics.MeasureString( thresholdLabel, regular );
		graphics.DrawString( thresholdLabel, regular, new SolidBrush( thresholdColor ), ( float ) rectangle.Right, rectangle.Top - thresholdLabelSize.Height, farFormat );
		// Only the Graphics is disposed here; the bitmap is returned to the caller.
		graphics.Dispose();
		return bitmap;
	}
}
