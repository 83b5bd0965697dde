// Stands in for System.Windows.Forms.DataVisualization.Charting.SeriesChartType
// (Mono's System.Windows.Forms.DataVisualization is a stub that throws): only the members GraphViewer uses.
namespace System.Windows.Forms.DataVisualization.Charting
{
    /// <summary>
    /// 系列の描き方
    /// </summary>
    public enum SeriesChartType
    {
        /// <summary>折れ線</summary>
        Line
    }
}
