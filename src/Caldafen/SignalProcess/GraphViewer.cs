using System.Windows.Forms;
using DaldeRex;

namespace Caldafen.SignalProcess
{
    /// <summary>
    /// Provides a form to view data series as line charts
    /// </summary>
    public partial class GraphViewer : Form
    {
        /// <summary>
        /// Gets the copy of user defined x values
        /// </summary>
        public double[][] XLists
        {
            get { return xLists_; }
        }

        /// <summary>
        /// Gets the copy of user defined y values
        /// </summary>
        public double[][] YLists
        {
            get { return yLists_; }
        }

        /// <summary>
        /// Row i here, yLists_[i] and dataSeriesTitles[i] describe one series; a row is null for
        /// unsupported element types.
        /// </summary>
        double[][] xLists_;
        double[][] yLists_;

        string xAxisTitle;
        string yAxisTitle;
        /// <summary>
        /// When null, each legend shows its series index instead.
        /// </summary>
        string[] dataSeriesTitles;
    }
}
