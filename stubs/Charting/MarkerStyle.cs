// Stands in for System.Windows.Forms.DataVisualization.Charting.MarkerStyle
// (Mono's System.Windows.Forms.DataVisualization is a stub that throws): only the members GraphViewer uses.
namespace System.Windows.Forms.DataVisualization.Charting
{
    /// <summary>
    /// データ点の印
    /// </summary>
    public enum MarkerStyle
    {
        /// <summary>印なし</summary>
        None
    }
}
