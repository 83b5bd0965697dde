/*
 * Lets a handler return the DataGridView to print through PrintTable. PrintTable starts as null,
 * and the caller receives null if no handler sets a table.
 */
using System.Windows.Forms;

namespace DaldeRex
{
    /// <summary>
    /// HelpfulFormが表を印刷するとき、ハンドラに印刷するDataGridViewを求める引数です。
    /// </summary>
    public class PrintDataGridViewEventArgs
    {
        private DataGridView printTable_;


        public PrintDataGridViewEventArgs()
        {
            printTable_ = null;
        }


        #region Properties
        /// <summary>
        /// ハンドラが設定する印刷する表
        /// </summary>
        public DataGridView PrintTable
        {
            get
            {
                return printTable_;
            }
            set
            {
                printTable_ = value;
            }
        }
        #endregion
    }
}
