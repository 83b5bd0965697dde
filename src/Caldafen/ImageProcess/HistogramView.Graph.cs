using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using DaldeRex;
using Caldafen.Image;

namespace Caldafen.ImageProcess
{
	public partial class HistogramView
	{
		#region Drawing

		/// <summary>
		/// Makes the bitmap of the histogram of the source image with its axes, grid,
		/// tick mark labels and the two threshold lines.
		/// </summary>
		/// <remarks>
		/// The X axis spans the threshold range, and the classes of the histogram are the tones
		/// of the color map. The graph and the intensity list are made here too.
		/// </remarks>
		/// <param name="pixelSize">The size of the bitmap.</param>
		/// <returns>The bitmap drawn.</returns>
		private Bitmap MakeBitmap(Size pixelSize)
		{
			Bitmap bmp;
			Graphics g;
			Font font;
			StringFormat farFormat;
			StringFormat centerFormat;
			Rectangle r;
			IntToIntMap classToX;
			Range countRange;
			DblToIntMap thresholdToX;
			DblToIntMap countToY;
			Brush tickMarkBrush;
			Brush axesLabelBrush;
			Pen gridPen;
			Pen graphPen;
			Pen thresholdsPen;
			Double[] tickMarkList;
			float lastTop;
			float halfHeight;
			String text;
			SizeF labelSize;
			Int32 x;
			Int32 y;
			Int32 alpha;

			bmp = new Bitmap(pixelSize.Width, pixelSize.Height, PixelFormat.Format24bppRgb);
			g = Graphics.FromImage(bmp);
			font = Control.DefaultFont;
			farFormat = new StringFormat();
			farFormat.Alignment = StringAlignment.Far;
			centerFormat = new StringFormat();
			centerFormat.Alignment = StringAlignment.Center;
			r = GraphDrawing.CalcGraphArea(pixelSize);

			// The histogram
			intensityList = new Double[ColorMapBar.toneCount];
			// Both the graph and intensityList fields are rebuilt on every draw, so the CSV export
			// always holds the counts of the most recent bitmap. Each field has toneCount entries,
			// one per class.
			graph = new Histogram(sourceImage_, ColorMapBar.toneCount, limits_).Make(intensityList);
			// Only the upper count is used below. The Y axis always starts at zero, so small
			// counts are not exaggerated.
			countRange = General.GetMinAndMaxValues(graph);
			classToX = new IntToIntMap(new Range(0, ColorMapBar.toneCount - 1), new Range(r.Left, r.Right));

			if (isPhase_)
			{
				thresholdToX = new DblToIntMap(PhaseBar.thresholdRange, new Range(r.Left, r.Right));
			}
			else
			{
				thresholdToX = new DblToIntMap(ColorMapBar.thresholdRange, new Range(r.Left, r.Right));
			}
			// The target range runs from Bottom to Top, so a larger count maps to a smaller pixel
			// Y and the bars grow upward.
			countToY = new DblToIntMap(new RangeD(0.0, countRange.Upper), new Range(r.Bottom, r.Top));

			g.Clear(Color.FromArgb(config.BackColor));
			tickMarkBrush = new SolidBrush(Color.FromArgb(config.TickMarkLabelColor));
			gridPen = new Pen(Color.FromArgb(config.GridColor));
			gridPen.DashStyle = DashStyle.Dot;

			// Tick marks of the X axis
			tickMarkList = GraphDrawing.MakeTickMarkList(thresholdToX.X);
			for (int i = 0; i < tickMarkList.Length; i++)
			{
				x = thresholdToX.XToF(tickMarkList[i]);
				// The first and last ticks get no grid line because they lie on the border
				// rectangle drawn after both loops.
				if (i > 0 && i < tickMarkList.Length - 1)
				{
					g.DrawLine(gridPen, x, r.Top, x, r.Bottom);
				}
				g.DrawString(tickMarkList[i].ToString(), font, tickMarkBrush, (float)x, (float)(r.Bottom + 1), centerFormat);
			}

			// Tick marks of the Y axis, of which labels are not overlapped.
			lastTop = 0f;
			tickMarkList = GraphDrawing.MakeTickMarkList(countToY.X);
			for (int i = 0; i < tickMarkList.Length; i++)
			{
				y = countToY.XToF(tickMarkList[i]);
				if (i > 0 && i < tickMarkList.Length - 1)
				{
					g.DrawLine(gridPen, r.Left, y, r.Right, y);
				}
				text = tickMarkList[i].ToString();
				halfHeight = g.MeasureString(text, font).Height * 0.5f;
				// The first label is always drawn. A later label is drawn only if its bottom edge
				// is above the top of the previously drawn label; otherwise it is skipped so
				// labels never overlap.
				if (i == 0 || y + halfHeight < lastTop)
				{
					g.DrawString(text, font, tickMarkBrush, (float)(r.Left - 1), y - halfHeight, farFormat);
					lastTop = y - halfHeight;
				}
			}
			// The border is drawn solid after the dotted grid so it is not left dotted.
			gridPen.DashStyle = DashStyle.Solid;
			g.DrawRectangle(gridPen, r);

			// The graph
			alpha = General.Round(General.ToRatio((Double)config.GraphOpacity) * 255.0);
			graphPen = new Pen(Color.FromArgb(alpha, Color.FromArgb(config.GraphColor)));
			// One vertical line is drawn per pixel column. Each column looks up the class under
			// it, so when there are more columns than classes, neighbouring columns repeat a
			// class.
			for (x = r.Left; x <= r.Right; x++)
			{
				g.DrawLine(graphPen, x, r.Bottom, x, countToY.XToF(graph[classToX.ThickFToXWithLimit(x)]));
			}

			// The labels of the axes
			axesLabelBrush = new SolidBrush(Color.FromArgb(config.AxesLabelColor));
			labelSize = g.MeasureString(Msg.rstrYAxisLabelForHistogram, font);
			g.DrawString(Msg.rstrXAxisLabelForHistogram, font, axesLabelBrush, (float)r.Right, labelSize.Height + r.Bottom, farFormat);
			g.DrawString(Msg.rstrYAxisLabelForHistogram, font, axesLabelBrush, (float)r.Left, (float)(r.Top - labelSize.Height * 1.5), farFormat);

			// The threshold lines and their label
			thresholdsPen = new Pen(Color.FromArgb(config.ThresholdsColor));
			// The threshold lines are drawn after the bars so they stay visible over them.
			x = thresholdToX.ThickXToFWithLimit(thresholds_.Lower);
			g.DrawLine(thresholdsPen, x, r.Top, x, r.Bottom);
			x = thresholdToX.ThickXToFWithLimit(thresholds_.Upper);
			g.DrawLine(thresholdsPen, x, r.Top, x, r.Bottom);
			text = String.Format(Msg.rstrThresholdsLabelFormat, thresholds_.Lower, thresholds_.Upper);
			labelSize = g.MeasureString(text, font);
			g.DrawString(text, font, new SolidBrush(thresholdsPen.Color), (float)r.Right, r.Top - labelSize.Height, farFormat);
			// Only the Graphics is released here. The caller owns the returned bitmap and must
			// dispose it.
			g.Dispose();
			return bmp;
		}

		#endregion
	}
}
