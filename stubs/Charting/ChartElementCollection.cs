// Stands in for the element collections of System.Windows.Forms.DataVisualization.Charting.Chart
// (SeriesCollection, ChartAreaCollection, LegendCollection, TitleCollection): only the members GraphViewer uses.
using System.Collections.ObjectModel;

namespace System.Windows.Forms.DataVisualization.Charting
{
    /// <summary>
    /// チャートの要素の並び：変われば持ち主のチャートを描き直します。
    /// </summary>
    public class ChartElementCollection<T> : Collection<T>
    {
        private readonly Chart chart_;

        internal ChartElementCollection(Chart chart)
        {
            chart_ = chart;
        }

        /// <summary>
        /// Unlike the library, removal or replacement here doesn't redraw.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            if (item is ChartArea area)
            {
                area.chart = chart_;
            }
            chart_.Invalidate();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            chart_.Invalidate();
        }
    }
}
