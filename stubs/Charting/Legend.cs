// Stands in for System.Windows.Forms.DataVisualization.Charting.Legend
// (Mono's System.Windows.Forms.DataVisualization is a stub that throws): only the members GraphViewer uses.
namespace System.Windows.Forms.DataVisualization.Charting
{
    /// <summary>
    /// 凡例：チャートにあれば右端に系列の名前を並べます。
    /// </summary>
    public class Legend
    {
        /// <summary>名前</summary>
        public string Name { get; set; }
    }
}
