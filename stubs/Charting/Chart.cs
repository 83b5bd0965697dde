// Stands in for System.Windows.Forms.DataVisualization.Charting.Chart
// (Mono's System.Windows.Forms.DataVisualization is a stub: Chart.BeginInit, ChartAreas.Add and Series.Add
// throw NotImplementedException). Only the members GraphViewer uses; it draws the line series of the first
// chart area, its axes and the legend with GDI+.
using System.ComponentModel;
using System.Drawing;

namespace System.Windows.Forms.DataVisualization.Charting
{
    /// <summary>
    /// 折れ線グラフのチャート
    /// </summary>
    public class Chart : Control, ISupportInitialize
    {
        /// <summary>系列の色（順に使います）</summary>
        private static readonly Color[] palette =
        {
            Color.FromArgb(65, 140, 240), Color.FromArgb(252, 180, 65), Color.FromArgb(224, 64, 10),
            Color.FromArgb(5, 100, 146), Color.FromArgb(191, 191, 191), Color.FromArgb(26, 59, 105)
        };

        /// <summary>軸の目盛の分割数</summary>
        private const int tickDivisions = 5;

        /// <summary>
        /// 空のチャートを作ります。
        /// </summary>
        public Chart()
        {
            Titles = new ChartElementCollection<string>(this);
            Series = new ChartElementCollection<Series>(this);
            ChartAreas = new ChartElementCollection<ChartArea>(this);
            Legends = new ChartElementCollection<Legend>(this);
            BackColor = Color.White;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        /// <summary>表題（描きません）</summary>
        public ChartElementCollection<string> Titles { get; }

        /// <summary>データ系列</summary>
        public ChartElementCollection<Series> Series { get; }

        /// <summary>チャート領域（最初の領域に描きます）</summary>
        public ChartElementCollection<ChartArea> ChartAreas { get; }

        /// <summary>凡例</summary>
        public ChartElementCollection<Legend> Legends { get; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (ChartAreas.Count == 0)
            {
                return;
            }
            Graphics g = e.Graphics;
            Font font = Font;
            // Only the first chart area is drawn, with a fixed margin layout and five grid
            // divisions on each axis, while the real Chart draws every chart area it holds; the
            // Titles collection is also never read here, whereas the real Chart draws each title.
            ChartArea area = ChartAreas[0];
            double xMin = area.AxisX.Minimum;
            double xMax = area.AxisX.Maximum;
            double yMin = area.AxisY.Minimum;
            double yMax = area.AxisY.Maximum;

            // 凡例の幅
            int legendWidth = 0;
            if (Legends.Count > 0)
            {
                foreach (Series s in Series)
                {
                    legendWidth = Math.Max(legendWidth, (int)g.MeasureString(s.LegendText ?? s.Name ?? "", font).Width + 30);
                }
            }
            int lineHeight = font.Height;
            Rectangle plot = Rectangle.FromLTRB(60, 10, Width - legendWidth - 15, Height - lineHeight * 3);
            if (plot.Width <= 0 || plot.Height <= 0)
            {
                return;
            }

            // 目盛と軸
            StringFormat center = new StringFormat { Alignment = StringAlignment.Center };
            StringFormat far = new StringFormat { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center };
            using (Pen gridPen = new Pen(Color.LightGray))
            {
                for (int i = 0; i <= tickDivisions; i++)
                {
                    double x = xMin + (xMax - xMin) * i / tickDivisions;
                    int vx = plot.Left + plot.Width * i / tickDivisions;
                    g.DrawLine(gridPen, vx, plot.Top, vx, plot.Bottom);
                    g.DrawString(x.ToString("g4"), font, Brushes.Black, vx, plot.Bottom + 3, center);
                    double y = yMin + (yMax - yMin) * i / tickDivisions;
                    int vy = plot.Bottom - plot.Height * i / tickDivisions;
                    g.DrawLine(gridPen, plot.Left, vy, plot.Right, vy);
                    g.DrawString(y.ToString("g4"), font, Brushes.Black, plot.Left - 3, vy, far);
                }
            }
            g.DrawRectangle(Pens.Black, plot);
            if (!string.IsNullOrEmpty(area.AxisX.Title))
            {
                g.DrawString(area.AxisX.Title, font, Brushes.Black, plot.Left + plot.Width / 2, plot.Bottom + 3 + lineHeight, center);
            }
            if (!string.IsNullOrEmpty(area.AxisY.Title))
            {
                g.DrawString(area.AxisY.Title, font, Brushes.Black, 2, plot.Top);
            }

            // 系列
            g.SetClip(plot);
            for (int i = 0; i < Series.Count; i++)
            {
                Series s = Series[i];
                if (s.Points.Count < 2 || !(xMax > xMin) || !(yMax > yMin))
                {
                    continue;
                }
                PointF[] points = new PointF[s.Points.Count];
                for (int j = 0; j < points.Length; j++)
                {
                    DataPoint p = s.Points[j];
                    points[j] = new PointF((float)(plot.Left + (p.x - xMin) * plot.Width / (xMax - xMin)),
                                           (float)(plot.Bottom - (p.y - yMin) * plot.Height / (yMax - yMin)));
                }
                using (Pen pen = new Pen(palette[i % palette.Length], s.BorderWidth))
                {
                    g.DrawLines(pen, points);
                }
            }
            g.ResetClip();

            // 凡例
            if (legendWidth > 0)
            {
                int top = plot.Top;
                for (int i = 0; i < Series.Count; i++)
                {
                    using (Brush brush = new SolidBrush(palette[i % palette.Length]))
                    {
                        g.FillRectangle(brush, plot.Right + 10, top + lineHeight / 4, 15, lineHeight / 2);
                    }
                    g.DrawString(Series[i].LegendText ?? Series[i].Name ?? "", font, Brushes.Black, plot.Right + 28, top);
                    top += lineHeight;
                }
            }
        }
    }
}
