/*
 * Holds the print area size given at construction and the bitmap a handler assigns to PrintImage.
 * PrintImage stays null if no handler sets it.
 */
using System.Drawing;
using System.Runtime.InteropServices;

namespace DaldeRex
{
    /// <summary>
    /// HelpfulFormがビットマップを印刷するとき、ハンドラに印刷する画像を求める引数です。
    /// </summary>
    public class PrintBitmapEventArgs
    {
        /// <summary>
        /// 印刷領域のサイズ
        /// </summary>
        private readonly Size printSize_;
        /// <summary>
        /// Never disposed by this class; it only holds the reference the handler assigned.
        /// </summary>
        private Bitmap printImage_;


        /// <param name="printSize">印刷領域のサイズ</param>
        public PrintBitmapEventArgs([In] Size printSize)
        {
            printSize_ = printSize;
            printImage_ = null;
        }


        #region Properties
        /// <summary>
        /// ハンドラが設定する印刷画像
        /// </summary>
        public Bitmap PrintImage
        {
            get
            {
                return printImage_;
            }
            set
            {
                printImage_ = value;
            }
        }
        #endregion
    }
}
