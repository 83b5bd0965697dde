// Stands in for System.Windows.Forms.DataVisualization.Charting.DataPoint
// (Mono's System.Windows.Forms.DataVisualization is a stub that throws): only the members GraphViewer uses.
namespace System.Windows.Forms.DataVisualization.Charting
{
    /// <summary>
    /// 系列の 1 点
    /// </summary>
    public class DataPoint
    {
        /// <summary>x 値</summary>
        internal readonly double x;

        /// <summary>y 値</summary>
        internal readonly double y;

        /// <summary>
        /// x, y 値で点を作ります。
        /// </summary>
        public DataPoint(double xValue, double yValue)
        {
            x = xValue;
            y = yValue;
        }
    }
}
