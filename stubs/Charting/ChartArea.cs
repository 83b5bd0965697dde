// Stands in for System.Windows.Forms.DataVisualization.Charting.ChartArea
// (Mono's System.Windows.Forms.DataVisualization is a stub that throws): only the members GraphViewer uses.
namespace System.Windows.Forms.DataVisualization.Charting
{
    /// <summary>
    /// チャート領域：x 軸と y 軸
    /// </summary>
    public class ChartArea
    {
        /// <summary>この領域を持つチャート</summary>
        internal Chart chart;

        /// <summary>
        /// 軸を作ります。
        /// </summary>
        public ChartArea()
        {
            AxisX = new Axis(this);
            AxisY = new Axis(this);
        }

        /// <summary>名前</summary>
        public string Name { get; set; }

        /// <summary>x 軸</summary>
        public Axis AxisX { get; }

        /// <summary>y 軸</summary>
        public Axis AxisY { get; }

        /// <summary>
        /// チャートを描き直させます。
        /// </summary>
        internal void Invalidate()
        {
            chart?.Invalidate();
        }
    }
}
