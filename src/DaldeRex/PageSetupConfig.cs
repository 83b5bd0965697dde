/*
 * Keeps page margins and orientation for page setup. The default margins are read once, in the
 * Default static constructor, from the page settings of a PageSetupDialog given a new
 * PrintDocument. They are cloned wherever they are handed out, so no instance shares or alters
 * that default object. Fix replaces the whole set of margins when any side is negative.
 */
using System;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace DaldeRex
{
    /// <summary>
    /// ページ設定
    /// </summary>
    public class PageSetupConfig
    {
        /// <summary>
        /// デフォルト値
        /// </summary>
        private abstract class Default
        {
            /// <summary>
            /// マージンの初期値
            /// </summary>
            public readonly static Margins margins;
            /// <summary>
            /// landscapeの初期値（falseで縦向き）
            /// </summary>
            public const bool landscape = false;

            static Default()
            {
                PageSetupDialog psd;
                psd = new PageSetupDialog();
                psd.Document = new PrintDocument();
                // Cloning keeps the stored default independent of the dialog and document created
                // here.
                margins = (Margins)psd.PageSettings.Margins.Clone();
            }
        }

        /// <summary>
        /// 余白
        /// </summary>
        Margins margins_;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PageSetupConfig()
        {
            // A fresh copy per instance, so editing this instance's margins leaves the default
            // intact.
            margins_ = (Margins)Default.margins.Clone();
            landscape_ = false;
        }

        /// <summary>
        /// 余白を取得・設定する
        /// </summary>
        public Margins Margins
        {
            get
            {
                return margins_;
            }
            set
            {
                // Stores the given object itself, without cloning, so later changes the caller
                // makes to it are seen here.
                margins_ = value;
            }
        }

        /// <summary>
        /// 縦と横が逆か
        /// </summary>
        Boolean landscape_;

        /// <summary>
        /// 縦と横が逆かを取得・設定する
        /// </summary>
        /// <returns></returns>
        public Boolean Landscape
        {
            get
            {
                return landscape_;
            }
            set
            {
                landscape_ = value;
            }
        }

        /// <summary>
        /// フォーマットを修正する
        /// </summary>
        public void Fix()
        {
            // One negative side is enough to reset all four, so any valid sides set alongside it
            // are replaced too.
            if (margins_.Left < 0 || margins_.Right < 0 || margins_.Top < 0 || margins_.Bottom < 0)
            {
                margins_ = (Margins)Default.margins.Clone();
            }
        }
    }
}
