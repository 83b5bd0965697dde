// Stands in for System.Windows.Forms.DataVisualization.Charting.Series
// (Mono's System.Windows.Forms.DataVisualization is a stub that throws): only the members GraphViewer uses.
using System.Collections.Generic;

namespace System.Windows.Forms.DataVisualization.Charting
{
    /// <summary>
    /// データ系列
    /// </summary>
    public class Series
    {
        /// <summary>名前</summary>
        public string Name { get; set; }

        /// <summary>描くチャート領域の名前</summary>
        public string ChartArea { get; set; }

        /// <summary>載せる凡例の名前</summary>
        public string Legend { get; set; }

        /// <summary>描き方（折れ線のみ）</summary>
        public SeriesChartType ChartType { get; set; }

        /// <summary>凡例に出す文字列</summary>
        public string LegendText { get; set; }

        /// <summary>線の太さ</summary>
        public int BorderWidth { get; set; } = 1;

        /// <summary>点の印（印なしのみ）</summary>
        public MarkerStyle MarkerStyle { get; set; }

        /// <summary>点の並び</summary>
        public List<DataPoint> Points { get; } = new List<DataPoint>();
    }
}
