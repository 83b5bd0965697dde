using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Caldafen.SignalProcess;
using Xunit;
using static Caldafen.Tests.TestWindows;

namespace Caldafen.Tests
{
    /// <summary>
    /// GraphViewer (Caldafen.SignalProcess) on the Charting stand-in of stubs/Charting.
    /// </summary>
    public class GraphViewerTests
    {
        /// <summary>
        /// The box around the pixels of the first series' colour.
        /// </summary>
        private static Rectangle SeriesBounds(Control chart)
        {
            using (var bitmap = new Bitmap(chart.Width, chart.Height))
            {
                chart.DrawToBitmap(bitmap, new Rectangle(0, 0, chart.Width, chart.Height));
                // Starting at int.MaxValue and -1 lets the first matching pixel set all four
                // edges. If no pixel has the series colour, FromLTRB gives a negative width and
                // the size check fails.
                int left = int.MaxValue, top = int.MaxValue, right = -1, bottom = -1;
                for (int y = 0; y < bitmap.Height; y++)
                {
                    for (int x = 0; x < bitmap.Width; x++)
                    {
                        Color c = bitmap.GetPixel(x, y);
                        // the legend mark stands right of the plot: the series only in the plot
                        if (c.R == 65 && c.G == 140 && c.B == 240 && x < chart.Width - 60)
                        {
                            left = Math.Min(left, x);
                            top = Math.Min(top, y);
                            right = Math.Max(right, x);
                            bottom = Math.Max(bottom, y);
                        }
                    }
                }
                // Right and Bottom are the last matching pixels, inclusive, so Width and Height
                // are one less than the pixel span.
                return Rectangle.FromLTRB(left, top, right, bottom);
            }
        }

        [Fact]
        public void TheChartDrawsTheSeriesInsideTheLimitsTypedInTheBoxes()
        {
            // 101 samples 0, 0.1, ..., 10.0, used for both x and y, so both axes span 0..10.
            double[] xs = Enumerable.Range(0, 101).Select(i => i * 0.1).ToArray();
            using (var viewer = new GraphViewer(xs, xs))
            {
                viewer.Show();
                // Lets the shown form lay out and paint before the chart is drawn to a bitmap.
                System.Windows.Forms.Application.DoEvents();
                Control chart = Get<Control>(viewer, "chtGraph");

                // limits 0..10 both ways: y = x runs corner to corner of the plot
                Rectangle plot = SeriesBounds(chart);
                Assert.True(plot.Width > 200 && plot.Height > 200, plot.ToString());

                // x up to 5: the line leaves the plot's right edge at half height
                Get<NumericUpDown>(viewer, "numXUpperThreshold").Value = 5;
                Rectangle half = SeriesBounds(chart);
                // Limiting x changes the scales, not the plot area, so the line's right end must
                // land on the old right edge.
                Assert.InRange(half.Right, plot.Right - 2, plot.Right + 2);
                Assert.InRange(half.Top, (plot.Top + plot.Bottom) / 2 - 3, (plot.Top + plot.Bottom) / 2 + 3);

                // y from 5: the lower half of the line is cut off
                Get<NumericUpDown>(viewer, "numXUpperThreshold").Value = 10;
                Get<NumericUpDown>(viewer, "numYLowerThreshold").Value = 5;
                Rectangle upper = SeriesBounds(chart);
                // With y from 5 the visible part of y = x starts at x = 5, mid-width of the plot.
                Assert.InRange(upper.Left, (plot.Left + plot.Right) / 2 - 8, (plot.Left + plot.Right) / 2 + 8);
                Assert.InRange(upper.Bottom, plot.Bottom - 2, plot.Bottom + 2);

                // a lower limit above the upper one is put one step under it
                Get<NumericUpDown>(viewer, "numYLowerThreshold").Value = 12;
                // A decimal literal, so the check against NumericUpDown.Value is exact: 9.8.
                Assert.Equal(10 - 0.2m, Get<NumericUpDown>(viewer, "numYLowerThreshold").Value);
            }
        }
    }
}
