// Stands in for System.Windows.Forms.DataVisualization.Charting.Axis
// (Mono's System.Windows.Forms.DataVisualization is a stub that throws): only the members GraphViewer uses.
namespace System.Windows.Forms.DataVisualization.Charting
{
    /// <summary>
    /// 軸：表示範囲が変わればチャートを描き直します。
    /// </summary>
    public class Axis
    {
        /// <summary>軸のあるチャート領域</summary>
        private readonly ChartArea area_;

        private double minimum_ = double.NaN;

        private double maximum_ = double.NaN;

        internal Axis(ChartArea area)
        {
            area_ = area;
        }

        /// <summary>軸の名前</summary>
        public string Title { get; set; }

        /// <summary>下限</summary>
        public double Minimum
        {
            get { return minimum_; }
            set { minimum_ = value; area_.Invalidate(); }
        }

        /// <summary>上限</summary>
        public double Maximum
        {
            get { return maximum_; }
            set { maximum_ = value; area_.Invalidate(); }
        }
    }
}
