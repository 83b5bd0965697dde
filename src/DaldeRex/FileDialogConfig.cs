/*
 * Holds the filter count and the 1-based initial filter index for a file dialog. The values come
 * from defaults, are given directly, or are counted from a '|'-separated filter string. Fix resets
 * an index that falls outside 1 through the count back to the first filter, so it applies to
 * whatever values were set beforehand.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using DaldeRex;

namespace DaldeRex
{
    /// <summary>
    /// ファイルを開くときの、ダイアログの設定
    /// </summary>
    public class FileDialogConfig
    {
        /// <summary>
        /// フィルター数と初期値
        /// </summary>
        abstract class Default
        {
            /// <summary>
            /// 全ファイルをふくめて5つ
            /// </summary>
            public const int filterCount = 5;

            /// <summary>
            /// The first filter; indexes count from 1, matching the lower bound that Fix checks
            /// against.
            /// </summary>
            public const int filterIndex = 1;
        }

        const Char bar = '|';


        /// <summary>
        /// フィルターの数
        /// </summary>
        int filterCount_;

        /// <summary>
        /// フィルターの数を取得・設定する
        /// </summary>
        public int FilterCount
        {
            get
            {
                return filterCount_;
            }
            set
            {
                filterCount_ = value;
            }
        }

        int filterIndex_;

        public int FilterIndex
        {
            get
            {
                return filterIndex_;
            }
            set
            {
                filterIndex_ = value;
            }
        }

        /// <summary>
        /// フィルターとフィルターの初期位置を指定して、コンストラクタを作成する
        /// </summary>
        /// <param name="filter">例）"すべてのファイル (*.*)|*.*|movファイル(*.mov)|*.mov|avi (*.avi)|*.avi"</param>
        /// <param name="filterIndex">フィルターの初期位置</param>
        public FileDialogConfig(
            [In]string filter,
            [In]int filterIndex)
        {
            // A filter string alternates description and pattern, so halving the piece count gives
            // the number of pairs; the example in the parameter doc splits into 6 pieces, giving
            // 3. An empty string yields one piece and a count of 0, and integer division drops an
            // unpaired trailing piece.
            filterCount_ = filter.Split(bar).Length / 2;
            filterIndex_ = filterIndex;
        }
        /// <summary>
        /// フィルターの数とフィルターの初期位置を上書きして、コンストラクタを作成する
        /// </summary>
        /// <param name="filterCount">フィルターの数</param>
        /// <param name="filterIndex">フィルターの初期位置</param>
        public FileDialogConfig(
            [In]int filterCount,
            [In]int filterIndex)
        {
            filterCount_ = filterCount;
            filterIndex_ = filterIndex;
        }
        /// <summary>
        /// 初期値（デフォルト）でコンストラクタを作成する
        /// </summary>
        public FileDialogConfig()
        {
            filterCount_ = Default.filterCount;
            filterIndex_ = Default.filterIndex;
        }

        /// <summary>
        /// 設定フォーマットを修正する
        /// </summary>
        public void Fix()
        {
            Range range;
            range = new Range(1, filterCount_);

            // Whether a bound itself counts as inside is decided by Range.Contains. An index
            // judged outside is replaced, while filterCount_ is left as it is.
            if (!range.Contains(filterIndex_))
            {
                filterIndex_ = Default.filterIndex;
            }
        }
    }
}
