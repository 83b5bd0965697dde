/*
 * Provides static helpers for a Windows Forms numeric program: array copying and intensity
 * normalization split across processors, basic statistics, index and rectangle arithmetic, unit
 * scaling, CSV export through a save dialog, and persistence of objects as XML or as a binary file
 * with a header. The public CopyArray and NormalizeIntensity overloads cut an array into
 * contiguous index ranges, one per processor. They start the matching private handler on each
 * range through a cached delegate's BeginInvoke, then wait on every range with EndInvoke; small
 * arrays or a single processor run the handler inline. The only shared state is the processor
 * count read once and the reusable delegate instances. CSV saving runs from SaveAsCsvFile through
 * CreateCsvStreamWriter and WriteColumnHeaders, then writes rows. SaveObj and LoadObj must agree
 * on the order of the header fields written before the optionally compressed body.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Numerics;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace DaldeRex
{
    /// <summary>
    /// Abstract and made only of static members, so callers use General.Member directly and never
    /// create an instance; no method keeps state between calls beyond the cached processor count
    /// and delegates.
    /// </summary>
    public abstract class General
    {
        /// <summary>
        /// Each delegate type matches one private handler's signature so that handler can be
        /// started asynchronously with BeginInvoke; the arrays are references, so a handler writes
        /// straight into the caller's destination array.
        /// </summary>
        private delegate void CopyDoubleArrayEventHandler([In] double[] source, [In][Out]double[] destination, [In] int startIndex, [In] int endIndex);
        private delegate void CopyIntArrayEventHandler([In] int[] source, [In][Out]int[] destination, [In] int startIndex, [In] int endIndex);
        private delegate void CopyComplexArrayEventHandler([In] Complex[] source, [In][Out]Complex[] destination, [In] int startIndex, [In] int endIndex);
        private delegate void CopyDoubleToIntEventHandler([In] double[] source, [In][Out]int[] destination, [In] int startIndex, [In] int endIndex);
        private delegate void CopyIntToDoubleEventHandler([In] int[] source, [In][Out]double[] destination, [In] int startIndex, [In] int endIndex);
        /// <summary>
        /// The normalization delegates change the array in place; the range argument is computed
        /// once by the public caller and only read by every task.
        /// </summary>
        private delegate void NormalizeDoubleIntensityEventHandler([In][Out]double[] a, [In] RangeD intensityRange, [In] int startIndex, [In] int endIndex);
        private delegate void NormalizeIntIntensityEventHandler([In][Out]int[] a, [In] Range intensityRange, [In] int startIndex, [In] int endIndex);

        /// <summary>
        /// Read once at type initialization; every parallel routine uses it both as the number of
        /// chunks and as the minimum element count needed before splitting, so all routines split a
        /// given array the same way.
        /// </summary>
        private static readonly int parallelTaskCount = Environment.ProcessorCount;

        /// 並列処理のタスク数
        public static int ParallelTaskCount
        {
            // Returns the same cached value that the parallel routines use for the chunk count and
            // the inline threshold.
            get
            {
                return parallelTaskCount;
            }
        }

        /// コア数（並列処理のタスク数）
        public static int PhysicalCoreCount
        {
            // Returns the same cached value as ParallelTaskCount; both come from
            // Environment.ProcessorCount, which is the logical processor count.
            get
            {
                return parallelTaskCount;
            }
        }

        //保存テーブルをcsvファイル形式で保存する
        //保存ダイアログで使用するフィルター文字列
        private const string fileDialogFilterForSaveAsCsvFile = "CSV (*.csv)|*.csv";
        //csvファイルのデータ区切り文字
        private const char comma = ',';
        //周波数の単位
        private const string hz = "Hz";
        /// <summary>
        /// Labels returned by ToString(FrequencyUnit); each case in that switch maps to exactly one
        /// of these strings.
        /// </summary>
        private const string kHz = "KHz";
        private const string mHz = "MHz";
        private const string gHz = "GHz";
        private const string tHz = "THz";

        //ファイルのテキストエンコーダー
        private static readonly Encoding fileTextEncoding = Encoding.UTF8;

        /// コピーイベントのハンドラ.
        /// 
        private static CopyDoubleArrayEventHandler OnCopyDoubleArray = new CopyDoubleArrayEventHandler(CopyDoubleArrayHandler);
        /// <summary>
        /// Each delegate instance is created once and reused for every BeginInvoke; EndInvoke has
        /// to be called on the same instance that produced the IAsyncResult, which each parallel
        /// routine does with its own field.
        /// </summary>
        private static CopyIntArrayEventHandler OnCopyIntArray = new CopyIntArrayEventHandler(CopyIntArrayHandler);
        private static CopyComplexArrayEventHandler OnCopyComplexArray = new CopyComplexArrayEventHandler(CopyComplexArrayHandler);
        private static CopyDoubleToIntEventHandler OnCopyDoubleToInt = new CopyDoubleToIntEventHandler(CopyDoubleToIntHandler);
        private static CopyIntToDoubleEventHandler OnCopyIntToDouble = new CopyIntToDoubleEventHandler(CopyIntToDoubleHandler);
        /// <summary>
        /// The WithSign fields reuse the delegate types of the plain ones, so the field's type does
        /// not tell which scaling rule runs; the bound handler decides.
        /// </summary>
        private static NormalizeDoubleIntensityEventHandler OnNormalizeDoubleIntensity = new NormalizeDoubleIntensityEventHandler(NormalizeDoubleIntensityHandler);
        private static NormalizeDoubleIntensityEventHandler OnNormalizeDoubleIntensityWithSign = new NormalizeDoubleIntensityEventHandler(NormalizeDoubleIntensityWithSignHandler);
        private static NormalizeIntIntensityEventHandler OnNormalizeIntIntensity = new NormalizeIntIntensityEventHandler(NormalizeIntIntensityHandler);
        private static NormalizeIntIntensityEventHandler OnNormalizeIntIntensityWithSign = new NormalizeIntIntensityEventHandler(NormalizeIntIntensityWithSignHandler);

        //shift-jisはwindowsの標準形式で日本語読めるので採用した
        public static readonly Encoding shiftJisEncoding = Encoding.GetEncoding(932);

        /// csvフォーマットで出力する前処理
        /// 
        /// <param name="stream">出力ストリーム。</param>
        /// <param name="columnHeaders">ヘッダに出力する文字列配列。</param>
        /// <returns>なし。</returns>
        private static void WriteColumnHeaders([In][Out] StreamWriter stream,[In] string[] columnHeaders)
        {
            // Writes each header verbatim, separated by commas, and ends the line after the last
            // one; an empty header array writes nothing, not even a blank line, so data rows then
            // begin at the top of the file.
            int i = 0;

            if (i < columnHeaders.Length)
            {
                do
                {
                    stream.Write(columnHeaders[i]);

                    // The last header gets a newline instead of a comma, so the line has no
                    // trailing separator: headers A and B produce "A,B" followed by a line break.
                    if (i < columnHeaders.Length - 1)
                    {
                        stream.Write(comma);
                    }
                    else
                    {
                        stream.WriteLine();
                    }

                    i = i + 1;
                }
                while (i < columnHeaders.Length);
            }
        }

        /// csvファイル形式での保存時に、StreamWriterを開く
        /// 
        /// <returns>StreamWriter。</returns>
        private static StreamWriter CreateCsvStreamWriter()
        {
            // Returns null when the user cancels the dialog, and the CSV savers treat null as
            // nothing to save and return quietly. The typed exception locals only carry each
            // message into msg.
            string msg;
            SaveFileDialog saveFileDialog;
            StreamWriter sw;
            FileStream fs;
            FileNotFoundException fileNotFoundExp = null;
            SecurityException securityExp = null;
            DirectoryNotFoundException dirNotFoundExp = null;
            UnauthorizedAccessException unAuthorizedExp = null;
            PathTooLongException pathLongExp = null;
            IOException ioExp = null;

            // The dialog opens on the desktop and offers only .csv files; RestoreDirectory puts
            // the process's current directory back after the dialog closes, so relative paths used
            // elsewhere do not depend on where the user browsed.
            saveFileDialog = new SaveFileDialog();
            saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            saveFileDialog.Filter = fileDialogFilterForSaveAsCsvFile;
            saveFileDialog.RestoreDirectory = true;

            fs = null;

            //保存先ファイル名
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                msg = null;

                try
                {
                    // FileMode.Create truncates an existing file or creates a new one, so the
                    // chosen file's previous contents are replaced.
                    fs = new FileStream(saveFileDialog.FileName, FileMode.Create, FileAccess.Write);
                }
                catch (ArgumentNullException)
                { }
                catch (NotSupportedException)
                { }
                catch (ArgumentOutOfRangeException)
                { }
                catch (FileNotFoundException exp)
                {
                    // File-system failures such as a missing folder, denied access, an over-long
                    // path or a general I/O error are kept as a message and rethrown below as
                    // AoException with code 1000.
                    fileNotFoundExp = exp;
                    msg = fileNotFoundExp.Message;
                }
                catch (SecurityException exp)
                {
                    securityExp = exp;
                    msg = securityExp.Message;
                }
                catch (DirectoryNotFoundException exp)
                {
                    dirNotFoundExp = exp;
                    msg = dirNotFoundExp.Message;
                }
                catch (UnauthorizedAccessException exp)
                {
                    unAuthorizedExp = exp;
                    msg = unAuthorizedExp.Message;
                }
                catch (PathTooLongException exp)
                {
                    // PathTooLongException, DirectoryNotFoundException and FileNotFoundException
                    // derive from IOException, and ArgumentNullException and
                    // ArgumentOutOfRangeException derive from ArgumentException; C# rejects a
                    // derived-type catch placed after its base, so these handlers must stay above
                    // the base ones.
                    pathLongExp = exp;
                    msg = pathLongExp.Message;
                }
                catch (ArgumentException)
                { }
                catch (IOException exp)
                {
                    ioExp = exp;
                    msg = ioExp.Message;
                }

                // Only the handlers that set msg reach this throw; the argument-type failures were
                // swallowed and leave fs null.
                if (msg != null)
                {
                    throw new AoException("1000:Failed to create a stream writer:" + msg);
                }

                sw = null;

                try
                {
                    // Wrapping a null fs throws ArgumentNullException, which is swallowed here, so
                    // a path rejected as an argument error ends in a null return, the same as a
                    // cancelled dialog. CSV text is written in Shift-JIS, while the config and
                    // binary files use UTF-8.
                    sw = new StreamWriter(fs, shiftJisEncoding);
                }
                catch (ArgumentNullException)
                { }
                catch (ArgumentException)
                { }

                // The writer owns fs, so closing the writer, as each CSV saver does after Flush,
                // also closes the file.
                return sw;
            }

            return null;
        }

        //パラレルタスク

        /// Double配列をパラレルコピーする
        /// 
        /// <param name="source">Double配列。</param>
        /// <param name="startIndex">コピーの開始位置。</param>
        /// <param name="endIndex">コピーの終了位置。</param>
        /// <returns>なし。</returns>
        private static void CopyDoubleArrayHandler([In] double[] source, [In][Out] double[] destination, [In] int startIndex, [In] int endIndex)
        {
            // Copies the inclusive range startIndex..endIndex; parallel callers give each task a
            // disjoint range of the same arrays, so tasks never write the same element and need no
            // locking. A start greater than the end copies nothing.
            int i;
            
            for (i = startIndex; i <= endIndex; i++)
            {
                destination[i] = source[i];
            }
        }

        /// Int配列をパラレルコピーする
        /// 
        /// <param name="source">Int配列。</param>
        /// <param name="startIndex">コピーの開始位置。</param>
        /// <param name="endIndex">コピーの終了位置。</param>
        /// <returns>なし。</returns>
        private static void CopyIntArrayHandler([In] int[] source, [In][Out] int[] destination, [In] int startIndex, [In] int endIndex)
        {
            // Same inclusive-range contract as the double handler: startIndex 2 and endIndex 4
            // copy elements 2, 3 and 4.
            int i;

            for (i = startIndex; i <= endIndex; i++)
            {
                destination[i] = source[i];
            }
        }

        /// Complex配列をパラレルコピーする
        /// 
        /// <param name="source">Complex配列。</param>
        /// <param name="destination">出力Complex配列。</param>
        /// <param name="startIndex">コピーの開始位置。</param>
        /// <param name="endIndex">コピーの終了位置。</param>
        /// <returns>なし。</returns>
        private static void CopyComplexArrayHandler([In] Complex[] source, [In][Out] Complex[] destination, [In] int startIndex, [In] int endIndex)
        {
            // Complex is a value type, so each assignment copies the number itself and later
            // writes to source do not reach destination.
            int i;

            for (i = startIndex; i <= endIndex; i++)
            {
                destination[i] = source[i];
            }
        }

        /// Double配列をパラレルでInt配列にコピーする
        /// 
        /// <param name="source">Double配列。</param>
        /// <param name="destination">Int配列。</param>
        /// <param name="startIndex">コピーの開始位置。</param>
        /// <param name="endIndex">コピーの終了位置。</param>
        /// <returns>なし。</returns>
        private static void CopyDoubleToIntHandler([In] double[] source, [In][Out] int[] destination, [In] int startIndex, [In] int endIndex)
        {
            // Converts each element with the same clamp-and-round rule as Round: values at or
            // beyond the Int32 limits saturate, and the rest round half away from zero.
            double d;
            int i;
            int j;

            for (i = startIndex; i <= endIndex; i++)
            {
                d = source[i];

                // The comparisons with the Int32 bounds happen in double, so an input such as 1e12
                // is clamped to Int32.MaxValue before it can reach the cast.
                if (d <= Int32.MinValue)
                {
                    j = Int32.MinValue;
                }
                else if (d >= Int32.MaxValue)
                {
                    j = Int32.MaxValue;
                }
                else
                {
                    // Adding or subtracting 0.5 and then truncating toward zero rounds halves away
                    // from zero: 2.5 becomes 3, 2.4 becomes 2, -2.5 becomes -3 and -2.4 becomes
                    // -2.
                    if (d >= 0.0)
                    {
                        j = (int)(d + 0.5);
                    }
                    else
                    {
                        j = (int)(d - 0.5);
                    }
                }

                destination[i] = j;
            }
        }

        /// Int配列をパラレルでDouble配列にコピーする
        /// 
        /// <param name="source">Int配列。</param>
        /// <param name="destination">Double配列。</param>
        /// <param name="startIndex">コピーの開始位置。</param>
        /// <param name="endIndex">コピーの終了位置。</param>
        /// <returns>なし。</returns>
        private static void CopyIntToDoubleHandler([In] int[] source, [In][Out] double[] destination, [In] int startIndex, [In] int endIndex)
        {
            // Every int is exactly representable as a double, so this direction needs no clamping
            // or rounding.
            int i;

            for (i = startIndex; i <= endIndex; i++)
            {
                destination[i] = source[i];
            }
        }

        /// Double配列の値を正規化する
        /// 
        /// <param name="a">検出値。</param>
        /// <param name="intensityRange">正規化のための最小値（-1）、最大値（+1）。</param>
        /// <param name="startIndex">開始位置。</param>
        /// <param name="endIndex">終了位置。</param>
        /// <returns>なし。</returns>
        private static void NormalizeDoubleIntensityHandler([In][Out] double[] a,[In] RangeD intensityRange, [In]int startIndex, [In] int endIndex)
        {
            // Maps each value linearly by subtracting intensityRange.Lower and dividing by
            // intensityRange.Difference, which is read once before the loop; with Lower 10 and
            // Difference 20, the value 20 becomes 0.5 and 30 becomes 1.0.
            int i;
            double v;
            double difference = intensityRange.Difference;

            for (i = startIndex; i <= endIndex; i++)
            {
                    // Values outside the range are not clamped, so with the same range 40 becomes
                    // 1.5; NormalizeIntensity passes the range measured from the array itself.
                    v = (a[i] - intensityRange.Lower) / difference;
                    a[i] = v;
            }
        }

        /// 符号付きDouble配列の値を正規化する
        /// 
        /// <param name="a">検出値。</param>
        /// <param name="intensityRange">正規化のための最小値（-1）、最大値（+1）。</param>
        /// <param name="startIndex">開始位置。</param>
        /// <param name="endIndex">終了位置。</param>
        /// <returns>なし。</returns>
        private static void NormalizeDoubleIntensityWithSignHandler([In][Out] double[] a, [In]RangeD intensityRange, [In] int startIndex, [In] int endIndex)
        {
            int i;
            // Divides by the larger of |Upper| and |Lower|, so signs are kept and the bound with
            // the largest magnitude becomes ±1; with Lower -50 and Upper 200 the divisor is 200,
            // so -50 becomes -0.25 and 200 becomes 1.0.
            double abs = Math.Abs(intensityRange.Upper);

            // Taking the bigger magnitude matters when the range is mostly negative: with Lower
            // -80 and Upper 20 the divisor is 80 and -80 maps to -1.0.
            if (Math.Abs(intensityRange.Lower) > abs)
            {
                abs = Math.Abs(intensityRange.Lower);
            }

            for (i = startIndex; i <= endIndex; i++)
            {
                a[i] = a[i] / abs;
            }
        }

        /// Int配列の値を正規化する
        /// 
        /// <param name="a">検出値。</param>
        /// <param name="intensityRange">正規化のための最小値（-1）、最大値（+1）。</param>
        /// <param name="startIndex">開始位置。</param>
        /// <param name="endIndex">終了位置。</param>
        /// <returns>なし。</returns>
        private static void NormalizeIntIntensityHandler([In][Out] int[] a,[In] Range intensityRange, [In] int startIndex, [In] int endIndex)
        {
            // Integer counterpart of the linear mapping: each element is shifted by Lower,
            // multiplied by 32767 / Difference, and rounded back into the same int array.
            double value;
            int i, v;
            double s;
            double difference = intensityRange.Difference;

            for (i = startIndex; i <= endIndex; i++)
            {
                s = a[i];
                // The arithmetic runs in double, so the product cannot overflow int; with Lower 0
                // and Difference 100, the element 50 gives 50 × 32767 / 100 = 16383.5, which is
                // stored as 16384.
                value = (s - intensityRange.Lower) * 32767.0 / difference;

                // Clamps and rounds the same way as Round, so a result that would not fit in an
                // int saturates instead of wrapping.
                if (value <= Int32.MinValue)
                {
                    v = Int32.MinValue;
                }
                else if (value >= Int32.MaxValue)
                {
                    v = Int32.MaxValue;
                }
                else
                {
                    if (value >= 0.0)
                    {
                        v = (int)(value + 0.5);
                    }
                    else
                    {
                        v = (int)(value - 0.5);
                    }
                }

                a[i] = v;
            }
        }

        /// 符号付きInt配列の値を正規化する
        /// 
        /// <param name="a">検出値。</param>
        /// <param name="intensityRange">正規化のための最小値（-1）、最大値（+1）。</param>
        /// <param name="startIndex">開始位置。</param>
        /// <param name="endIndex">終了位置。</param>
        /// <returns>なし。</returns>
        private static void NormalizeIntIntensityWithSignHandler([In][Out] int[] a, [In] Range intensityRange, [In] int startIndex, [In] int endIndex)
        {
            double value;
            int i, v;
            // Like the double signed version, divides by the larger bound magnitude, then
            // multiplies by 32767 so in-range values land between -32767 and 32767; with Lower -50
            // and Upper 200, the element 100 gives 16383.5 and is stored as 16384.
            double abs = Math.Abs(intensityRange.Upper);

            if (Math.Abs(intensityRange.Lower) > abs)
            {
                abs = Math.Abs(intensityRange.Lower);
            }
            
            for (i = startIndex; i <= endIndex; i++)
            {
                // Multiplying by 32767.0 promotes the int to double first, so a large element
                // times the scale is not computed in int arithmetic.
                value = a[i] * 32767.0 / abs;

                if (value <= Int32.MinValue)
                {
                    v = Int32.MinValue;
                }
                else if (value >= Int32.MaxValue)
                {
                    v = Int32.MaxValue;
                }
                else
                {
                    if (value >= 0.0)
                    {
                        v = (int)(value + 0.5);
                    }
                    else
                    {
                        v = (int)(value - 0.5);
                    }
                }

                a[i] = v;
            }
        }

        //パラレルタスクここまで

        /// 数が偶数化を評価する
        /// 
        /// <param name="v">数。</param>
        /// <returns>true/ fal。</returns>
        public static bool IsEven([In]int v)
        {
            // The C# remainder keeps the dividend's sign, so -3 % 2 is -1, not 1; the comparison
            // with zero still classifies negatives correctly: -4 is even and -3 is not.
            bool result;

            result = ((v % 2) == 0);

            return result;
        }

        /// Int配列をDoubleにコピーするパラレルルーチン
        /// 
        /// <param name="source">Int配列。</param>
        /// <param name="destination"出力Double配列。</param>
        /// <returns>なし。</returns>
        public static void CopyArray([In] int[] source, [In][Out] double[] destination)
        {
            // Copies source into destination, converting each int to double and using
            // source.Length as the element count; destination must be at least that long,
            // otherwise an IndexOutOfRangeException occurs, which on the parallel path is rethrown
            // by EndInvoke.
            int taskNo, i;
            //配列の長さ
            int size = source.Length;
            //スレッド数
            int parallelTaskCount = General.parallelTaskCount;
            int startIndex, j, endIndex, pass, lastPass;
            IAsyncResult[] results;
            bool bUseParall;

            // The array is split only when there is at least one element per task and more than
            // one processor: 3 elements on 4 processors, or any size on 1 processor, run inline.
            // CheckSingleTask applies the same test.
            if ((size >= parallelTaskCount) && (parallelTaskCount != 1))
            {
                bUseParall = true;
            }
            else
            {
                bUseParall = false;
            }

            if (!bUseParall)
            {
                // The sequential path copies elements 0..size-1 directly; an empty source skips
                // the loop because endIndex is -1.
                i = 0;
                endIndex = size - 1;
                
                if (0 <= endIndex)
                {
                    do
                    {
                        destination[i] = source[i];
                        i = i + 1;
                    }
                    while (i <= endIndex);
                }
            }
            else
            {
                // One IAsyncResult slot per task, indexed by taskNo, so every started call can be
                // waited on afterwards.
                results = new IAsyncResult[General.parallelTaskCount];
                taskNo = 0;

                if (0 < General.parallelTaskCount)
                {
                    do
                    {
                        // With lastPass fixed at 0, the inner loop body runs exactly once for each
                        // taskNo.
                        lastPass = 0;

                        for (pass = 0; pass <= lastPass; pass++)
                        {
                            // Chunk bounds come from integer division, so chunk sizes differ by at
                            // most one and together cover 0..size-1 without gaps or overlap; size
                            // 10 on 4 tasks gives ranges 0-1, 2-4, 5-6 and 7-9.
                            startIndex = (size * taskNo) / parallelTaskCount;
                            endIndex = size - 1;

                            // The last task takes everything up to size-1 directly; the others end
                            // one before the next task's start.
                            if (taskNo != (parallelTaskCount - 1))
                            {
                                endIndex = (((taskNo + 1) * size) / parallelTaskCount) - 1;
                            }
                            
                            // BeginInvoke queues the handler on a thread-pool thread and returns
                            // at once, so all chunks are started before any is awaited; no
                            // callback or state object is passed, so completion is seen only
                            // through EndInvoke.
                            IAsyncResult ar = OnCopyIntToDouble.BeginInvoke(source, destination, startIndex, endIndex, null, null);
                            results[taskNo] = ar;
                        }

                        taskNo = taskNo + 1;
                    }
                    while (taskNo < General.parallelTaskCount);
                }

                j = 0;

                if (0 < General.parallelTaskCount)
                {
                    do
                    {
                        // EndInvoke blocks until that chunk finishes and rethrows any exception
                        // the handler raised, so the method returns only after every chunk is
                        // written; waiting in task order does not affect the result because the
                        // chunks are independent.
                        OnCopyIntToDouble.EndInvoke(results[j]);
                        j = j + 1;
                    }
                    while (j < General.parallelTaskCount);
                }
            }
        }

        /// Double配列をIntにコピーするパラレルルーチン
        /// 
        /// <param name="source">Double配列。</param>
        /// <param name="destination"出力Int配列。</param>
        /// <returns>なし。</returns>
        public static void CopyArray([In] double[] source, [In][Out] int[] destination)
        {
            // Converts with the clamp-and-round rule of CopyDoubleToIntHandler, so 2.5 is stored
            // as 3 and 3e10 as Int32.MaxValue; the inline path calls that handler over 0..size-1,
            // which for an empty source is the empty range 0..-1.
            int taskNo, i;
            //サイズ
            int size = source.Length;
            //スレッド数
            int parallelTaskCount = General.parallelTaskCount;
            int startIndex, endIndex, pass, lastPass;
            IAsyncResult[] results;
            bool bUseParall;

            if ((size >= parallelTaskCount) && (parallelTaskCount != 1))
            {
                bUseParall = true;
            }
            else
            {
                bUseParall = false;
            }

            if (!bUseParall)
            {
                CopyDoubleToIntHandler(source, destination, 0, size - 1);
            }
            else
            {
                results = new IAsyncResult[General.parallelTaskCount];
                taskNo = 0;

                if (0 < General.parallelTaskCount)
                {
                    do
                    {
                        lastPass = 0;

                        for (pass = 0; pass <= lastPass; pass++)
                        {
                            startIndex = (size * taskNo) / parallelTaskCount;
                            endIndex = size - 1;

                            if (taskNo != (parallelTaskCount - 1))
                            {
                                endIndex = (((taskNo + 1) * size) / parallelTaskCount) - 1;
                            }

                            // Starts the double-to-int handler for this task's slice; the bound
                            // arithmetic matches CalcParallelTaskIndex and the other parallel
                            // routines.
                            IAsyncResult ar = OnCopyDoubleToInt.BeginInvoke(source, destination, startIndex, endIndex, null, null);
                            results[taskNo] = ar;
                        }

                        taskNo = taskNo + 1;
                    }
                    while (taskNo < General.parallelTaskCount);
                }

                i = 0;

                if (0 < General.parallelTaskCount)
                {
                    do
                    {
                        // Waits for each chunk in turn; an exception from one chunk leaves this
                        // loop, and the remaining results are not awaited.
                        OnCopyDoubleToInt.EndInvoke(results[i]);
                        i = i + 1;
                    }
                    while (i < General.parallelTaskCount);
                }
            }
        }

        /// Complex配列をComplexにコピーするパラレルルーチン
        /// 
        /// <param name="source">Complex配列。</param>
        /// <param name="destination"出力Complex配列。</param>
        /// <returns>なし。</returns>
        public static void CopyArray([In] Complex[] source, [In][Out] Complex[] destination)
        {
            // Copies Complex values element by element with the same inline threshold and
            // chunking; because Complex is a struct, destination receives independent values.
            int taskNo, i;
            //配列のサイズ
            int size = source.Length;
            //スレッド数
            int parallelTaskCount = General.parallelTaskCount;
            int startIndex, j, endIndex, pass, lastPass;
            IAsyncResult[] results;
            bool bUseParall;

            if ((size >= parallelTaskCount) && (parallelTaskCount != 1))
            {
                bUseParall = true;
            }
            else
            {
                bUseParall = false;
            }

            if (!bUseParall)
            {
                i = 0;
                endIndex = size - 1;

                if (0 <= endIndex)
                {
                    do
                    {
                        destination[i] = source[i];
                        i = i + 1;
                    }
                    while (i <= endIndex);
                }
            }
            else
            {
                results = new IAsyncResult[General.parallelTaskCount];
                taskNo = 0;

                if (0 < General.parallelTaskCount)
                {
                    do
                    {
                        lastPass = 0;

                        for (pass = 0; pass <= lastPass; pass++)
                        {
                            startIndex = (size * taskNo) / parallelTaskCount;
                            endIndex = size - 1;

                            if (taskNo != (parallelTaskCount - 1))
                            {
                                endIndex = (((taskNo + 1) * size) / parallelTaskCount) - 1;
                            }

                            // Each task copies its own disjoint slice, so the tasks share both
                            // arrays without synchronization.
                            IAsyncResult ar = OnCopyComplexArray.BeginInvoke(source, destination, startIndex, endIndex, null, null);
                            results[taskNo] = ar;
                        }

                        taskNo = taskNo + 1;
                    }
                    while (taskNo < General.parallelTaskCount);
                }

                j = 0;

                if (0 < General.parallelTaskCount)
                {
                    do
                    {
                        OnCopyComplexArray.EndInvoke(results[j]);
                        j = j + 1;
                    }
                    while (j < General.parallelTaskCount);
                }
            }
        }

        /// Int配列をIntにコピーするパラレルルーチン
        /// 
        /// <param name="source">Int配列。</param>
        /// <param name="destination">出力Int配列。</param>
        /// <returns>なし。</returns>
        public static void CopyArray([In] int[] source, [In][Out] int[] destination)
        {
            // Int-to-int copy with the same threshold and chunking as the other overloads; if
            // source and destination are the same array, every element is rewritten with its own
            // value.
            int taskNo, i;
            //配列のサイズ
            int size = source.Length;
            //スレッド数
            int parallelTaskCount = General.parallelTaskCount;
            int startIndex, j, endIndex, pass, lastPass;
            IAsyncResult[] results;
            bool bUseParall;

            if ((size >= parallelTaskCount) && (parallelTaskCount != 1))
            {
                bUseParall = true;
            }
            else
            {
                bUseParall = false;
            }

            if (!bUseParall)
            {
                i = 0;
                endIndex = size - 1;

                if (0 <= endIndex)
                {
                    do
                    {
                        destination[i] = source[i];
                        i = i + 1;
                    }
                    while (i <= endIndex);
                }
            }
            else
            {
                results = new IAsyncResult[General.parallelTaskCount];
                taskNo = 0;

                if (0 < General.parallelTaskCount)
                {
                    do
                    {
                        lastPass = 0;

                        for (pass = 0; pass <= lastPass; pass++)
                        {
                            startIndex = (size * taskNo) / parallelTaskCount;
                            endIndex = size - 1;

                            if (taskNo != (parallelTaskCount - 1))
                            {
                                endIndex = (((taskNo + 1) * size) / parallelTaskCount) - 1;
                            }

                            // Starts the int copy for this task's slice; size 8 on 4 tasks gives
                            // slices 0-1, 2-3, 4-5 and 6-7.
                            IAsyncResult ar = OnCopyIntArray.BeginInvoke(source, destination, startIndex, endIndex, null, null);
                            results[taskNo] = ar;
                        }

                        taskNo = taskNo + 1;
                    }
                    while (taskNo < General.parallelTaskCount);
                }

                j = 0;

                if (0 < General.parallelTaskCount)
                {
                    do
                    {
                        OnCopyIntArray.EndInvoke(results[j]);
                        j = j + 1;
                    }
                    while (j < General.parallelTaskCount);
                }
            }
        }

        /// Double配列をDoubleにコピーするパラレルルーチン
        /// 
        /// <param name="source">Double配列。</param>
        /// <param name="destination"出力Double配列。</param>
        /// <returns>なし。</returns>
        public static void CopyArray([In] double[] source, [In][Out] double[] destination)
        {
            // Double-to-double copy; values such as NaN and the infinities pass through unchanged
            // because no conversion takes place.
            int taskNo, i;
            //配列のサイズ
            int size = source.Length;
            //スレッド数
            int parallelTaskCount = General.parallelTaskCount;
            int startIndex, j, endIndex, pass, lastPass;
            IAsyncResult[] results;
            bool bUseParall;

            if ((size >= parallelTaskCount) && (parallelTaskCount != 1))
            {
                bUseParall = true;
            }
            else
            {
                bUseParall = false;
            }

            if (!bUseParall)
            {
                i = 0;
                endIndex = size - 1;

                if (0 <= endIndex)
                {
                    do
                    {
                        destination[i] = source[i];
                        i = i + 1;
                    }
                    while (i <= endIndex);
                }
            }
            else
            {
                results = new IAsyncResult[General.parallelTaskCount];
                taskNo = 0;

                if (0 < General.parallelTaskCount)
                {
                    do
                    {
                        lastPass = 0;

                        for (pass = 0; pass <= lastPass; pass++)
                        {
                            startIndex = (size * taskNo) / parallelTaskCount;
                            endIndex = size - 1;

                            if (taskNo != (parallelTaskCount - 1))
                            {
                                endIndex = (((taskNo + 1) * size) / parallelTaskCount) - 1;
                            }

                            // The loop counts to General.parallelTaskCount while the bounds use
                            // the local copy; both hold the same number, read from the cached
                            // field.
                            IAsyncResult ar = OnCopyDoubleArray.BeginInvoke(source, destination, startIndex, endIndex, null, null);
                            results[taskNo] = ar;
                        }

                        taskNo = taskNo + 1;
                    }
                    while (taskNo < General.parallelTaskCount);
                }

                j = 0;

                if (0 < General.parallelTaskCount)
                {
                    do
                    {
                        OnCopyDoubleArray.EndInvoke(results[j]);
                        j = j + 1;
                    }
                    while (j < General.parallelTaskCount);
                }
            }
        }

        /// Int配列を正規化する
        /// 
        /// <param name="a">Int配列。</param>
        /// <returns>なし。</returns>
        public static void NormalizeIntensity([In][Out] int[] a)
        {
            // Rescales the array in place in two steps: it measures the array's own minimum and
            // maximum, then runs NormalizeIntIntensityHandler over each chunk, so the minimum maps
            // to 0 and other values are scaled by 32767 / Difference. An empty array throws in
            // GetMinAndMaxValues before anything is changed.
            int taskNo, i;
            Range range = GetMinAndMaxValues(a);

            // When every element is equal the measured range has zero width; moving Upper one
            // above Lower gives the handler a non-zero divisor, so a flat array becomes all zeros
            // instead of dividing by zero.
            if (range.Difference == 0L)
            {
                range.Upper = range.Lower + 1;
            }

            int size = a.Length;
            //スレッド数
            int parallelTaskCount = General.parallelTaskCount;
            int startIndex, endIndex, pass, lastPass;
            IAsyncResult[] results;
            bool bUseParall;

            if ((size >= parallelTaskCount) && (parallelTaskCount != 1))
            {
                bUseParall = true;
            }
            else
            {
                bUseParall = false;
            }

            if (!bUseParall)
            {
                // Inline path for small inputs or a single processor, covering the whole array
                // 0..size-1.
                NormalizeIntIntensityHandler(a, range, 0, size - 1);
            }
            else
            {
                results = new IAsyncResult[General.parallelTaskCount];
                taskNo = 0;

                if (0 < General.parallelTaskCount)
                {
                    do
                    {
                        lastPass = 0;

                        for (pass = 0; pass <= lastPass; pass++)
                        {
                            startIndex = (size * taskNo) / parallelTaskCount;
                            endIndex = size - 1;

                            if (taskNo != (parallelTaskCount - 1))
                            {
                                endIndex = (((taskNo + 1) * size) / parallelTaskCount) - 1;
                            }

                            // range is computed once above and shared by every task; each task
                            // only reads it and writes its own slice of a.
                            IAsyncResult ar = OnNormalizeIntIntensity.BeginInvoke(a, range, startIndex, endIndex, null, null);
                            results[taskNo] = ar;
                        }

                        taskNo = taskNo + 1;
                    }
                    while (taskNo < General.parallelTaskCount);
                }

                i = 0;

                if (0 < General.parallelTaskCount)
                {
                    do
                    {
                        // The array is fully normalized only after every EndInvoke has returned.
                        OnNormalizeIntIntensity.EndInvoke(results[i]);
                        i = i + 1;
                    }
                    while (i < General.parallelTaskCount);
                }
            }
        }

        /// Double配列を正規化する
        /// 
        /// <param name="a">Double配列。</param>
        /// <returns>なし。</returns>
        public static void NormalizeIntensity([In][Out] double[] a)
        {
            // Rescales in place to (value - Lower) / Difference using the range measured from the
            // array, so {10, 20, 30} with Lower 10 and Difference 20 becomes {0, 0.5, 1}; the work
            // is split the same way as in the copy routines.
            int taskNo, i;
            RangeD range = GetMinAndMaxValues(a);

            // A flat array such as {5, 5, 5} has zero Difference; moving Upper to Lower + 1 makes
            // it normalize to {0, 0, 0} instead of NaN from 0 / 0.
            if (range.Difference == 0.0)
            {
                range.Upper = range.Lower + 1.0;
            }

            int size = a.Length;
            //スレッド数
            int parallelTaskCount = General.parallelTaskCount;
            int startIndex, endIndex, pass, lastPass;
            IAsyncResult[] results;
            bool bUseParall;

            if ((size >= parallelTaskCount) && (parallelTaskCount != 1))
            {
                bUseParall = true;
            }
            else
            {
                bUseParall = false;
            }

            if (!bUseParall)
            {
                NormalizeDoubleIntensityHandler(a, range, 0, size - 1);
            }
            else
            {
                results = new IAsyncResult[General.parallelTaskCount];
                taskNo = 0;

                if (0 < General.parallelTaskCount)
                {
                    do
                    {
                        lastPass = 0;

                        for (pass = 0; pass <= lastPass; pass++)
                        {
                            startIndex = (size * taskNo) / parallelTaskCount;
                            endIndex = size - 1;

                            if (taskNo != (parallelTaskCount - 1))
                            {
                                endIndex = (((taskNo + 1) * size) / parallelTaskCount) - 1;
                            }

                            // Each BeginInvoke receives startIndex and endIndex by value at call
                            // time, so reusing those variables for the next task does not affect
                            // chunks already started.
                            IAsyncResult ar = OnNormalizeDoubleIntensity.BeginInvoke(a, range, startIndex, endIndex, null, null);
                            results[taskNo] = ar;
                        }

                        taskNo = taskNo + 1;
                    }
                    while (taskNo < General.parallelTaskCount);
                }

                i = 0;

                if (0 < General.parallelTaskCount)
                {
                    do
                    {
                        OnNormalizeDoubleIntensity.EndInvoke(results[i]);
                        i = i + 1;
                    }
                    while (i < General.parallelTaskCount);
                }
            }
        }

        /// Int配列を符号付きで正規化する
        /// 
        /// <param name="a">Int配列。</param>
        /// <returns>なし。</returns>
        public static void NormalizeIntensityWithSign([In][Out] int[] a)
        {
            // Scales in place by 32767 divided by the larger of |min| and |max|, keeping signs, so
            // the largest magnitude becomes ±32767; {-100, 50, 200} becomes {-16384, 8192, 32767}.
            int taskNo, i;
            Range range = GetMinAndMaxValues(a);

            // For an all-zero array the adjusted Upper of 1 becomes the divisor, so the zeros stay
            // zero instead of dividing by zero.
            if (range.Difference == 0L)
            {
                range.Upper = range.Lower + 1;
            }

            int size = a.Length;
            //スレッド数
            int parallelTaskCount = General.parallelTaskCount;
            int startIndex, endIndex, pass, lastPass;
            IAsyncResult[] results;
            bool bUseParall;

            if ((size >= parallelTaskCount) && (parallelTaskCount != 1))
            {
                bUseParall = true;
            }
            else
            {
                bUseParall = false;
            }

            if (!bUseParall)
            {
                // The inline path runs the same signed handler over 0..size-1.
                NormalizeIntIntensityWithSignHandler(a, range, 0, size - 1);
            }
            else
            {
                results = new IAsyncResult[General.parallelTaskCount];
                taskNo = 0;

                if (0 < General.parallelTaskCount)
                {
                    do
                    {
                        lastPass = 0;

                        for (pass = 0; pass <= lastPass; pass++)
                        {
                            startIndex = (size * taskNo) / parallelTaskCount;
                            endIndex = size - 1;

                            if (taskNo != (parallelTaskCount - 1))
                            {
                                endIndex = (((taskNo + 1) * size) / parallelTaskCount) - 1;
                            }

                            // The divisor depends only on range, so every chunk applies the
                            // identical factor and the result does not depend on how the array was
                            // split.
                            IAsyncResult ar = OnNormalizeIntIntensityWithSign.BeginInvoke(a, range, startIndex, endIndex, null, null);
                            results[taskNo] = ar;
                        }

                        taskNo = taskNo + 1;
                    }
                    while (taskNo < General.parallelTaskCount);
                }

                i = 0;

                if (0 < General.parallelTaskCount)
                {
                    do
                    {
                        OnNormalizeIntIntensityWithSign.EndInvoke(results[i]);
                        i = i + 1;
                    }
                    while (i < General.parallelTaskCount);
                }
            }
        }

        /// Double配列を符号付きで正規化する
        /// 
        /// <param name="a">Double配列。</param>
        /// <returns>なし。</returns>
        public static void NormalizeIntensityWithSign([In][Out] double[] a)
        {
            // Divides every element by the larger of |min| and |max|, so values end in [-1, 1]
            // with signs kept; {-2, 1, 4} becomes {-0.5, 0.25, 1}.
            int taskNo, i;
            RangeD range = GetMinAndMaxValues(a);

            // All-zero input gets Upper 1, so the divisor is 1 and the zeros stay zero instead of
            // becoming NaN from 0 / 0.
            if (range.Difference == 0.0)
            {
                range.Upper = range.Lower + 1.0;
            }

            int size = a.Length;
            //スレッド数
            int parallelTaskCount = General.parallelTaskCount;
            int startIndex, endIndex, pass, lastPass;
            IAsyncResult[] results;
            bool bUseParall;

            if ((size >= parallelTaskCount) && (parallelTaskCount != 1))
            {
                bUseParall = true;
            }
            else
            {
                bUseParall = false;
            }

            if (!bUseParall)
            {
                NormalizeDoubleIntensityWithSignHandler(a, range, 0, size - 1);
            }
            else
            {
                results = new IAsyncResult[General.parallelTaskCount];
                taskNo = 0;

                if (0 < General.parallelTaskCount)
                {
                    do
                    {
                        lastPass = 0;

                        for (pass = 0; pass <= lastPass; pass++)
                        {
                            startIndex = (size * taskNo) / parallelTaskCount;
                            endIndex = size - 1;

                            if (taskNo != (parallelTaskCount - 1))
                            {
                                endIndex = (((taskNo + 1) * size) / parallelTaskCount) - 1;
                            }

                            // Shares range across tasks like the other normalizers; only the slice
                            // of a differs between calls.
                            IAsyncResult ar = OnNormalizeDoubleIntensityWithSign.BeginInvoke(a, range, startIndex, endIndex, null, null);
                            results[taskNo] = ar;
                        }

                        taskNo = taskNo + 1;
                    }
                    while (taskNo < General.parallelTaskCount);
                }

                i = 0;

                if (0 < General.parallelTaskCount)
                {
                    do
                    {
                        OnNormalizeDoubleIntensityWithSign.EndInvoke(results[i]);
                        i = i + 1;
                    }
                    while (i < General.parallelTaskCount);
                }
            }
        }

        /// Byte配列の最大値と最小値を求める
        /// 
        /// <param name="a">Byte配列。</param>
        /// <returns>Range。</returns>
        public static Range GetMinAndMaxValues([In] byte[] a)
        {
            // Scans the whole array once with both bounds seeded from a[0], so an empty array
            // throws IndexOutOfRangeException; the bounds are widened to int for the returned
            // Range.
            byte value;
            int i;

            int min = a[0];
            int max = min;

            for (i = 0; i < a.Length; i++)
            {
                value = a[i];

                // else-if is enough because a value above the current maximum cannot also be below
                // the current minimum; {3, 1, 4} ends with min 1 and max 4.
                if (value > max)
                {
                    max = value;
                }
                else if (value < min)
                {
                    min = value;
                }
            }

            Range ret = new Range(min, max);

            return ret;
        }

        /// Short配列の最大値と最小値を求める
        /// 
        /// <param name="a">Short配列。</param>
        /// <returns>Range。</returns>
        public static Range GetMinAndMaxValues([In] short[] a)
        {
            // Same scan for short; int bounds hold the whole short range, including -32768.
            short value;
            int i;

            int min = a[0];
            int max = min;

            for (i = 0; i < a.Length; i++)
            {
                value = a[i];

                if (value > max)
                {
                    max = value;
                }
                else if (value < min)
                {
                    min = value;
                }
            }

            Range ret = new Range(min, max);

            return ret;
        }

        /// 指定された範囲のInt配列の最大値と最小値を求める
        /// 
        /// <param name="a">Int配列。</param>
        /// <param name="startIndex">開始位置。</param>
        /// <param name="endIndex">終了位置。</param>
        /// <returns>Range。</returns>
        public static Range GetMinAndMaxValues([In] int[] a, [In] int startIndex, [In] int endIndex)
        {
            // Scans only the inclusive slice startIndex..endIndex, seeded from a[startIndex]; the
            // slice 2..2 returns that one element as both bounds, and both indices must lie inside
            // the array.
            int i, value;

            int min = a[startIndex];
            int max = min;

            for (i = startIndex; i <= endIndex; i++)
            {
                value = a[i];
                
                if (value > max)
                {
                    max = value;
                }
                else if (value < min)
                {
                    min = value;
                }
            }

            Range ret = new Range(min, max);

            return ret;
        }

        /// Int配列の最大値と最小値を求める
        /// 
        /// <param name="a">Int配列。</param>
        /// <returns>Range。</returns>
        public static Range GetMinAndMaxValues([In] int[] a)
        {
            // Whole-array int scan; {7, -2, 7} gives min -2 and max 7, and repeated values change
            // nothing because only strict comparisons update the bounds.
            int i, value;
            int min = a[0];
            int max = min;

            for (i = 0; i < a.Length; i++)
            {
                value = a[i];

                if (value > max)
                {
                    max = value;
                }
                else if (value < min)
                {
                    min = value;
                }
            }

            Range ret = new Range(min, max);

            return ret;
        }

        /// 指定された範囲のDouble配列の最大値と最小値を求める
        /// 
        /// <param name="a">Double配列。</param>
        /// <param name="startIndex">開始位置。</param>
        /// <param name="endIndex">終了位置。</param>
        /// <returns>Range。</returns>
        public static RangeD GetMinAndMaxValues([In] double[] a, [In] int startIndex, [In] int endIndex)
        {
            // Double slice scan; NaN compares false with everything, so a NaN element never
            // becomes a bound unless it is the seed a[startIndex], in which case it stays.
            double value;
            int i;

            double min = a[startIndex];
            double max = min;

            for (i = startIndex; i <= endIndex; i++)
            {
                value = a[i];

                if (value > max)
                {
                    max = value;
                }
                else if (value < min)
                {
                    min = value;
                }
            }

            RangeD ret = new RangeD(min, max);

            return ret;
        }

        /// Double配列の最大値と最小値を求める
        /// 
        /// <param name="a">Double配列。</param>
        /// <returns>Range。</returns>
        public static RangeD GetMinAndMaxValues([In] double[] a)
        {
            // Whole-array double scan with the same seeding and NaN behaviour; its result drives
            // the double normalizers.
            double value;
            int i;

            double min = a[0];
            double max = min;

            for (i = 0; i < a.Length; i++)
            {
                value = a[i];

                if (value > max)
                {
                    max = value;
                }
                else if (value < min)
                {
                    min = value;
                }
            }

            RangeD ret = new RangeD(min, max);

            return ret;
        }

        /// Int配列の平均値を求める
        /// 
        /// <param name="a">Int配列。</param>
        /// <returns>平均値。</returns>
        public static double Average([In] int[] a)
        {
            // Sums in long so that many large ints do not overflow 32-bit arithmetic; two elements
            // of Int32.MaxValue sum to 4294967294 before the division.
            int i;
            long sum = 0L;
            
            for (i = 0; i < a.Length; i++)
            {
                sum = a[i] + sum;
            }

            // An empty array gives 0.0 / 0, so the result is NaN instead of an exception.
            double ret = (double)sum / a.Length;

            return ret;
        }

        /// 指定された範囲のDouble配列の平均値を求める
        /// 
        /// <param name="a">Double配列。</param>
        /// <param name="startIndex">開始位置。</param>
        /// <param name="endIndex">終了位置。</param>
        /// <returns>平均値。</returns>
        public static double Average([In] double[] a, [In] int startIndex, [In] int endIndex)
        {
            // Mean of the inclusive slice; the count is endIndex - startIndex + 1, so 0..3
            // averages four elements, and an empty slice (endIndex one below startIndex) yields
            // NaN because the division is in double.
            int i;
            double sum = 0.0;

            for (i = startIndex; i <= endIndex; i++)
            {
                sum = a[i] + sum;
            }

            return sum / (endIndex - startIndex + 1);
        }

        /// Double配列の平均値を求める
        /// 
        /// <param name="a">Double配列。</param>
        /// <returns>平均値。</returns>
        public static double Average([In] double[] a)
        {
            // Whole-array mean; empty input returns NaN from 0.0 / 0.
            int i;
            double sum = 0.0;


            for (i = 0; i < a.Length; i++)
            {
                sum = a[i] + sum;
            }

            return sum / a.Length;
        }

        /// Int配列の分散値を求める
        /// 
        /// <param name="a">Int配列。</param>
        /// <returns>分散値。</returns>
        public static double Variance([In] int[] a)
        {
            // The mean from the out overload is discarded; only the variance is returned.
            double sum1 = 0.0;

            return Variance(a, out sum1);
        }

        /// Int配列の分散値と平均値を求める
        /// 
        /// <param name="a">Int配列。</param>
        /// <param name="average">[out]平均値。</param>
        /// <returns>分散値。</returns>
        public static double Variance([In] int[] a, [Out] out double average)
        {
            // Population variance, dividing the sum of squared deviations by n rather than n - 1;
            // for {1, 2, 3} the mean is 2, the squared deviations sum to 2, and the result is 2/3.
            // The mean is also returned through average.
            int i;
            double content;
            
            double ave = Average(a);
            average = ave;
            content = 0.0;

            for (i = 0; i < a.Length; i++)
            {
                // Deviations are taken in double from the mean, so large ints are never squared in
                // int arithmetic.
                double v = a[i] - ave;
                content = (v * v) + content;
            }

            return (content / a.Length);
        }

        /// 指定された範囲のDouble配列の分散値を求める
        /// 
        /// <param name="a">Double配列。</param>
        /// <param name="startIndex">開始位置。</param>
        /// <param name="endIndex">終了位置。</param>
        /// <returns>分散値。</returns>
        public static double Variance([In] double[] a, [In] int startIndex, [In] int endIndex)
        {
            // Slice overload that discards the mean.
            double sum1 = 0.0;

            return Variance(a, startIndex, endIndex, out sum1);
        }

        /// 指定された範囲のDouble配列の分散値と平均値を求める
        /// 
        /// <param name="a">Double配列。</param>
        /// <param name="startIndex">[in]開始位置。</param>
        /// <param name="endIndex">[in]終了位置。</param>
        /// <param name="average">[out]平均値。</param>
        public static double Variance([In] double[] a, [In] int startIndex, [In] int endIndex, [Out] out double average)
        {
            // Two passes over the slice: the first finds the mean and the second sums squared
            // deviations from it; both divide by the slice length endIndex - startIndex + 1.
            int i;
            double sum = 0.0;

            for (i = startIndex; i <= endIndex; i++)
            {
                sum = a[i] + sum;
            }
            
            // length is a double, so both divisions are floating-point; the slice {2, 4} gives
            // mean 3 and variance (1 + 1) / 2 = 1.
            double length = endIndex - startIndex + 1;
            double ave = sum / length;
            average = ave;

            double content = 0.0;

            for (i = startIndex; i <= endIndex; i++)
            {
                double v = a[i] - ave;
                content = (v * v) + content;
            }
            
            return (content / length);
        }

        /// Double配列の分散値を求める
        /// 
        /// <param name="a">Double配列。</param>
        public static double Variance([In] double[] a)
        {
            double sum1 = 0.0;

            return Variance(a, out sum1);
        }

        /// Double配列の分散値と平均値を求める
        /// 
        /// <param name="a">Double配列。</param>
        /// <param name="average">[out]平均値。</param>
        /// <returns>分散値。</returns>
        public static double Variance([In] double[] a, [Out] out double average)
        {
            // Whole-array population variance for doubles; it reuses Average, so empty input
            // yields NaN for both the mean and the result.
            int i;
            double content;

            double ave = Average(a);
            average = ave;
            content = 0.0;

            for (i = 0; i < a.Length; i++)
            {
                double v = a[i] - ave;
                content = (v * v) + content;
            }

            return (content / a.Length);
        }

        /// Int配列の不偏分散値を求める
        /// 
        /// <param name="a">Int配列。</param>
        /// <returns>不偏分散値。</returns>
        public static double UnbiasedVariance([In] int[] a)
        {
            double sum1 = 0.0;

            return UnbiasedVariance(a, out sum1);
        }

        /// Int配列の不偏分散値と平均値を求める
        /// 
        /// <param name="a">Int配列。</param>
        /// <param name="average">[out]平均値。</param>
        /// <returns>不偏分散値。</returns>
        public static double UnbiasedVariance([In] int[] a, [Out] out double average)
        {
            // Sample variance that divides by n - 1; {1, 2, 3} has squared deviations summing to
            // 2, which gives 1.0.
            int i;
            double content;

            double ave = Average(a);
            average = ave;
            content = 0.0;

            for (i = 0; i < a.Length; i++)
            {
                double v = a[i] - ave;
                content = (v * v) + content;
            }

            // content is a double, so the division is floating-point even though a.Length - 1 is
            // an int; a one-element array gives 0.0 / 0, which is NaN.
            return (content / (a.Length - 1));
        }

        /// Double配列の不偏分散値を求める
        /// 
        /// <param name="a">Double配列。</param>
        /// <returns>不偏分散値。</returns>
        public static double UnbiasedVariance([In] double[] a)
        {
            double sum1 = 0.0;

            return UnbiasedVariance(a, out sum1);
        }

        /// Double配列の不偏分散値と平均値を求める
        /// 
        /// <param name="a">Double配列。</param>
        /// <param name="average">[out]平均値。</param>
        /// <returns>不偏分散値。</returns>
        public static double UnbiasedVariance([In] double[] a, [Out] out double average)
        {
            // Same n - 1 rule for doubles: {2, 4} gives mean 3 and (1 + 1) / 1 = 2.
            int i;
            double content;

            double ave = Average(a);
            average = ave;
            content = 0.0;

            for (i = 0; i < a.Length; i++)
            {
                double v = a[i] - ave;
                content = (v * v) + content;
            }

            return (content / (a.Length - 1));
        }

        /// Int配列の標準偏差値を求める
        /// 
        /// <param name="a">Int配列。</param>
        /// <returns>標準偏差値。</returns>
        public static double StdDeviation([In] int[] a)
        {
            // Square root of the population variance, not of the n - 1 form; {1, 2, 3} gives
            // √(2/3) ≈ 0.816.
            double sum1 = 0.0;
            double result = Variance(a, out sum1);

            return Math.Sqrt(result);
        }

        /// Int配列の標準偏差値、平均値、分散値を求める
        /// 
        /// <param name="a">Int配列。</param>
        /// <param name="average">[out]平均値。</param>
        /// <param name="variance">[out]分散値。</param>
        /// <returns>標準偏差値。</returns>
        public static double StdDeviation([In] int[] a, [Out] out double average, [Out] out double variance)
        {
            // Returns the mean, variance and standard deviation from one variance pass, so callers
            // do not compute the mean again.
            double result = Variance(a, out average);
            variance = result;
            
            return Math.Sqrt(result);
        }

        /// Double配列の標準偏差値を求める
        /// 
        /// <param name="a">Double配列。</param>
        /// <returns>標準偏差値。</returns>
        public static double StdDeviation([In] double[] a)
        {
            // Double version of the population standard deviation; {2, 4} gives √1 = 1.
            double sum1 = 0.0;
            double result = Variance(a, out sum1);

            return Math.Sqrt(result);
        }

        /// Double配列の標準偏差値、平均値、分散値を求める
        /// 
        /// <param name="a">Double配列。</param>
        /// <param name="average">[out]平均値。</param>
        /// <param name="variance">[out]分散値。</param>
        /// <returns>標準偏差値。</returns>
        public static double StdDeviation([In] double[] a, [Out] out double average, [Out] out double variance)
        {
            // Both out values come from the single Variance call.
            double result = Variance(a, out average);
            variance = result;

            return Math.Sqrt(result);
        }

        /// 列挙型のメンバー数を取得する
        /// 
        /// <param name="enumType">列挙型。</param>
        /// <returns>メンバー数。</returns>
        public static int GetEnumMemberCount([In] Type enumType)
        {
            // Counts the values Enum.GetValues returns, so members that share a number are counted
            // separately; a non-enum type makes GetValues throw ArgumentException.
            return Enum.GetValues(enumType).Length;
        }

        /// 指定された数値が指定された列挙型メンバーかを取得する
        /// 
        /// <param name="enumType">列挙型。</param>
        /// <param name="v">数値。</param>
        /// <returns>true/false。</returns>
        public static bool IsEnumMember([In] Type enumType, int v)
        {
            // Linear search over the enum's values. Each boxed value is unboxed to int, which
            // works only for enums whose underlying type is int; other underlying types throw
            // InvalidCastException. LoadObj uses this check to validate the stored compression
            // code.
            foreach (Object i in Enum.GetValues(enumType))
            {
                if ((int)i == v)
                {
                    return true;
                }
            }

            return false;
        }

        /// ArrayListをDouble配列に変換する
        /// 
        /// <param name="list">ArrayList。</param>
        /// <returns>Double配列。</returns>
        public static double[] ToDoubleArray([In] ArrayList list)
        {
            // Each entry is unboxed as double, so the list must hold boxed doubles; a boxed int or
            // float throws InvalidCastException, and a null entry throws NullReferenceException.
            int i;
            double[] a = new double[list.Count];

            for (i = 0; i < a.Length; i++)
            {
                double v = (double)list[i];
                a[i] = v;
            }

            return a;
        }

        /// ArrayListをInt配列に変換する
        /// 
        /// <param name="list">ArrayList。</param>
        /// <returns>Int配列。</returns>
        public static int[] ToIntArray([In] ArrayList list)
        {
            // Entries must be boxed ints; unboxing rejects other numeric types such as long or
            // short with InvalidCastException.
            int i;
            int[] a = new int[list.Count];

            for (i = 0; i < a.Length; i++)
            {
                int v = (int)list[i];
                a[i] = v;
            }

            return a;
        }

        /// ArrayListをstring配列に変換する
        /// 
        /// <param name="list">ArrayList。</param>
        /// <returns>string配列。</returns>
        public static string[] ToStringArray([In] ArrayList list)
        {
            // A reference cast, so null entries pass through as null and non-string entries throw
            // InvalidCastException.
            int i;
            string[] a = new string[list.Count];

            for (i = 0; i < a.Length; i++)
            {
                a[i] = (string)list[i];
            }

            return a;
        }

        /// ArrayListをPointD配列に変換する
        /// 
        /// <param name="list">ArrayList。</param>
        /// <returns>PointD配列。</returns>
        public static PointD[] ToPointDArray([In] ArrayList list)
        {
            // Casts each entry to PointD; the result keeps the list's length and order.
            int i;
            PointD[] a = new PointD[list.Count];

            for (i = 0; i < a.Length; i++)
            {
                PointD v = (PointD)list[i];
                a[i] = v;
            }

            return a;
        }

        /// シングルタスクかを評価する
        /// 
        /// <param name="taskCount">タスク数。</param>
        /// <param name="dataSize">タスクの総数。</param>
        /// <returns>true/false。</returns>
        public static bool CheckSingleTask([In] int taskCount, [In] int dataSize)
        {
            // Returns the inverse of the bUseParall test inside CopyArray and the normalizers: it
            // chooses a single task when there are fewer items than tasks or only one task, so
            // taskCount 4 with dataSize 3 gives true and dataSize 4 gives false.
            bool useSingleTask;

            if (dataSize >= taskCount && taskCount != 1)
            {
                useSingleTask = false;
            }
            else
            {
                useSingleTask = true;
            }

            return useSingleTask;
        }

        /// マルチタスクの特定タスクの担当の最後（仮に止めた）位置pointIndex0を返す
        /// 
        /// <param name="taskCount">タスク数。</param>
        /// <param name="dataSize">タスクの総数。</param>
        /// <param name="taskNo">タスク番号。</param>
        /// <param name="startIndex">[Out]開始位置。</param>
        /// <returns>終了位置。</returns>
        public static int CalcParallelTaskIndex([In] int taskCount, [In] int dataSize, [In] int taskNo, [Out] out int startIndex)
        {
            // Uses the same split as the built-in parallel loops, returning the inclusive end and
            // setting startIndex to dataSize × taskNo / taskCount; dataSize 10 with taskCount 3
            // gives ranges 0-2, 3-5 and 6-9.
            startIndex = dataSize * taskNo / taskCount;
            int endIndex = dataSize - 1;

            // Only the last task's end is pinned to dataSize - 1; taskNo has to lie in
            // 0..taskCount-1 for the ranges to tile the data.
            if (taskNo != taskCount - 1)
            {
                endIndex = (taskNo + 1) * dataSize / taskCount - 1;
            }

            return endIndex;
        }

        /// 折り返した位置を求める
        /// 
        /// <param name="index">index</param>   マイナスで入ってきた場合はプラスにする
        /// <param name="size">サイズ。</param>
        /// <returns>折り返し位置。</returns>
        public static int MirrorIndex([In] int index, [In] int size)
        {
            // Reflects an out-of-range index back inside 0..size-1 without repeating the edge
            // element: with size 5, -1 maps to 1, -2 to 2, 5 to 3 and 6 to 2. Only one reflection
            // is applied, so the result stays in range only for indexes from -(size-1) to
            // 2×size-2.
            if (index < 0)
            {
                index = -index;   //マイナスで入ってきた場合はプラスにする
            }

            if (index >= size)
            {
                // 2×size - 2 - index mirrors about the last element, so index size maps to size-2
                // and index 2×size-2 maps to 0.
                index = (size * 2) - index - 2;   //上限を超えた場合
            }

            return index;
        }

        /// エッジでリングになるようにして語尾を送りを求める
        /// 
        /// <param name="index">入力値。</param>
        /// <param name="size">サイズ。</param>
        /// <returns>送り。</returns>
        public static int RingIndex([In] int index, [In] int size)
        {
            // Wraps by one period in each direction: with size 5, -1 becomes 4 and 5 becomes 0.
            // Only one size is added or subtracted, so the result is in range only for indexes
            // from -size up to 2×size-1.
            if (index < 0)
            {
                index = index + size;   //マイナスで入ってきた場合はプラスにする
            }

            if (index >= size)
            {
                index = index - size;   //上限を超えた場合
            }

            return index;
        }

        /// RGBをColorに変換する
        /// 
        /// <param name="rgb">RGB。</param>
        /// <returns>Color。</returns>
        public static System.Drawing.Color ToColor([In] int rgb)
        {
            // Color.FromArgb(int) reads alpha from the top byte; rebuilding the colour with alpha
            // 255 makes it opaque whatever that byte held, so a plain RGB integer with a zero top
            // byte does not come out transparent.
            Color v = Color.FromArgb(rgb);

            return Color.FromArgb(255, v);
        }

        /// 長方形のサイズを正規化する（大から小の向き）
        /// 
        /// <param name="rect">長方形。</param>
        /// <returns>正規化した長方形。</returns>
        public static System.Drawing.Rectangle Normalize([In] Rectangle rect)
        {
            // Swaps edges so width and height come out non-negative while covering the same area:
            // (x 10, y 10, w -4, h -6) has Left 10, Right 6, Top 10 and Bottom 4, and becomes (6,
            // 4, 4, 6).
            int left = rect.Left;
            int right = rect.Right;
            int top = rect.Top;
            int bottom = rect.Bottom;

            if (left > right)
            {
                left = right;
                right = rect.Left;
            }

            if (top > bottom)
            {
                top = bottom;
                bottom = rect.Top;
            }

            return new Rectangle(left, top, right - left, bottom - top);
        }

        /// 線分として長方形のサイズを正規化する
        /// 
        /// <param name="rect">長方形。</param>
        /// <param name="startPt">開始位置。</param>
        /// <param name="endPt">終了位置。</param>
        /// <returns>正規化した長方形。</returns>
        public static System.Drawing.Rectangle NormalizeAsLine([In]Rectangle rect, out Point startPt, out Point endPt)
        {
            // Treats the rectangle as a segment from Location to (Right, Bottom) and orders the
            // endpoints along its longer axis only; whole endpoints are swapped, so the other axis
            // can still run negative.
            startPt = rect.Location;
            endPt = new Point(rect.Right, rect.Bottom);

            // Ties go to the horizontal test. (10, 0, -5, 3) has |w| 5 ≥ |h| 3, start (10, 0) and
            // end (5, 3); X decreases, so the points swap and the result is (5, 3, 5, -3) with
            // startPt (5, 3).
            if (Math.Abs(rect.Width) >= Math.Abs(rect.Height))
            {
                if (startPt.X > endPt.X)
                {
                    startPt = endPt;
                    endPt = rect.Location;
                }
            }
            else if (startPt.Y > endPt.Y)
            {
                startPt = endPt;
                endPt = rect.Location;
            }
            
            return new Rectangle(startPt.X, startPt.Y, endPt.X - startPt.X, endPt.Y - startPt.Y);
        }

        /// 線分として長方形のサイズを正規化する
        /// 
        /// <param name="rect">長方形。</param>
        /// <returns>正規化した長方形。</returns>
        public static System.Drawing.Rectangle NormalizeAsLine([In] Rectangle rect)
        {
            // The endpoints are discarded; the out arguments only satisfy the other overload's
            // signature.
            Point pt1 = new Point(0, 0), pt2 = new Point(0, 0);
            return NormalizeAsLine(rect, out pt1, out pt2);
        }

        /// 2つのPointから長方形を生成する
        /// 
        /// <param name="pt1">開始点。</param>
        /// <param name="pt2">終了点。</param>
        /// <returns>長方形。</returns>
        public static System.Drawing.Rectangle Points2Rect([In] Point pt1, [In] Point pt2)
        {
            // Width and height are signed differences, so a pt2 left of or above pt1 gives a
            // negative size, which Normalize or NormalizeAsLine can then reorient.
            Size sz = new Size(pt2.X - pt1.X, pt2.Y - pt1.Y);
            return new Rectangle(pt1, sz);
        }

        /// 2つのPointから大から小へ正規化された長方形を生成する
        /// 
        /// <param name="pt1">開始点。</param>
        /// <param name="pt2">終了点。</param>
        /// <returns>長方形。</returns>
        public static System.Drawing.Rectangle Points2RectAndNormalize([In] Point pt1, [In] Point pt2)
        {
            // Points (5, 8) and (2, 3) first give (5, 8, -3, -5), which Normalize turns into (2,
            // 3, 3, 5).
            return Normalize(Points2Rect(pt1, pt2));
        }

        /// 2つのPointを線分として長方形を生成する
        /// 
        /// <param name="startPt">開始点。</param>
        /// <param name="endPt">終了点。</param>
        /// <returns>長方形。</returns>
        public static System.Drawing.Rectangle Points2RectAndNormalizeAsLine([In] Point startPt, [In] Point endPt)
        {
            // Keeps the direction along the dominant axis: (0, 0) to (-6, 2) becomes start (-6,
            // 2), end (0, 0) and the rectangle (-6, 2, 6, -2).
            Point pt1 = new Point(0, 0), pt2 = new Point(0, 0);
            return NormalizeAsLine(Points2Rect(startPt, endPt), out pt1, out pt2);
        }

        /// 長方形が点か線分かを評価する
        /// 
        /// <param name="rect">長方形。</param>
        /// <returns>true/false。</returns>
        public static bool IsPointOrLine([In] Rectangle rect)
        {
            bool ret;

            // True when one dimension is zero and the other's magnitude is at most 1: (w 0, h -1)
            // and (1, 0) qualify, while (1, 1) and (0, 2) do not.
            if ((rect.Width == 0 && Math.Abs(rect.Height) <= 1) || (Math.Abs(rect.Width) <= 1 && rect.Height == 0))
            {
                ret = true;
            }
            else
            {
                ret = false;
            }

            return ret;
        }

        /// 長方形が点かを評価する
        /// 
        /// <param name="rect">長方形。</param>
        /// <returns>true/false。</returns>
        public static bool IsPoint([In]Rectangle rect)
        {
            bool ret;
            
            // Only an exactly zero width and height count, so a 1-by-0 rectangle passes
            // IsPointOrLine but not this test.
            if ((rect.Width == 0 && rect.Height == 0))
            {
                ret = true;
            }
            else
            {
                ret = false;
            }

            return ret;
        }

        /// サイズを線分として拡張する
        /// 
        /// <param name="size">拡張元サイズ。</param>
        /// <returns>拡張したサイズ。</returns>
        public static System.Drawing.Size Inflate1Point([In] Size size)
        {
            // Adds one to both dimensions whatever their sign, unlike the Rectangle overload: (3,
            // 2) becomes (4, 3) and (-3, 2) becomes (-2, 3).
            Size ret = new Size(size.Width + 1, size.Height + 1);
            return ret;
        }

        /// 線分として長方形を拡張する
        /// 
        /// <param name="rect">拡張元長方形。</param>
        /// <returns>拡張した長方形。</returns>
        public static System.Drawing.Rectangle Inflate1Point([In] Rectangle rect)
        {
            int width = rect.Width;
            int height = rect.Height;

            // Grows each dimension one unit away from zero while keeping its sign, so the
            // direction is preserved: width 3 becomes 4, -3 becomes -4 and 0 becomes 1. The
            // location is unchanged.
            if (rect.Width >= 0)
            {
                width++;
            }
            else
            {
                width--;
            }

            if (rect.Height >= 0)
            {
                height++;
            }
            else
            {
                height--;
            }
            
            return new Rectangle(rect.Left, rect.Top, width, height);
        }

        /// サイズを線分として収縮する
        /// 
        /// <param name="size">収縮元サイズ。</param>
        /// <returns>収縮したサイズ。</returns>
        public static System.Drawing.Size Deflate1Point([In] Size size)
        {
            // Subtracts one from both dimensions whatever their sign: (4, 3) becomes (3, 2).
            Size ret = new Size(size.Width - 1, size.Height - 1);
            return ret;
        }

        /// 線分として長方形を収縮する
        /// 
        /// <param name="rect">収縮元長方形。</param>
        /// <returns>収縮した長方形。</returns>
        public static System.Drawing.Rectangle Deflate1Point([In] Rectangle rect)
        {
            int width = rect.Width;
            int height = rect.Height;

            // Moves each dimension one unit toward zero while keeping its sign: 4 becomes 3 and -4
            // becomes -3, while a zero dimension counts as non-negative and becomes -1. Applied
            // after Inflate1Point it gives back the original width and height.
            if (rect.Width >= 0)
            {
                width--;
            }
            else
            {
                width++;
            }

            if (rect.Height>= 0)
            {
                height--;
            }
            else
            {
                height++;
            }
            
            return new Rectangle(rect.Left, rect.Top, width, height);
        }

        /// 百分率を比率へ変換する
        /// 
        /// <param name="percent">百分率。</param>
        /// <returns>比率。</returns>
        public static double ToRatio([In] double percent)
        {
            // 50 becomes 0.5.
            return (percent / 100.0);
        }

        /// 比率を百分率へ変換する
        /// 
        /// <param name="ratio">比率。</param>
        /// <returns>百分率。</returns>
        public static double ToPercent([In] double ratio)
        {
            // 0.25 becomes 25.
            return (ratio * 100.0);
        }

        /// 絶対値を求める
        /// 
        /// <param name="x">値。</param>
        /// <param name="y">値。</param>
        /// <returns>絶対値。</returns>
        public static double Abs([In] double x, [In] double y)
        {
            // Euclidean length √(x² + y²); (3, 4) gives 5.
            return Math.Sqrt(y * y + x * x);
        }

        /// 複素数の絶対値を求める
        /// 
        /// <param name="v">複素数。</param>
        /// <returns>絶対値。</returns>
        public static double Abs([In] Complex v)
        {
            // Modulus computed from the real and imaginary parts; 3 + 4i gives 5.
            double a = v.Real * v.Real;
            return Math.Sqrt(v.Imaginary * v.Imaginary + a);
        }

        /// 2点の間隔を求める
        /// 
        /// <param name="pt1">点1。</param>
        /// <param name="pt2">点2。</param>
        /// <returns>間隔。</returns>
        public static double Distance([In] PointD pt1, [In] PointD pt2)
        {
            // Straight-line distance; (0, 0) to (3, 4) gives 5.
            double y = (pt2.Y - pt1.Y);
            double x = pt2.X - pt1.X;

            return Math.Sqrt(y * y + x * x);
        }

        /// 2点の間隔を求める
        /// 
        /// <param name="pt1">点1。</param>
        /// <param name="pt2">点2。</param>
        /// <returns>間隔。</returns>
        public static double Distance([In] Point pt1, [In] Point pt2)
        {
            // The differences are taken in int and then stored as double; (1, 1) to (4, 5) gives
            // 5.
            double y = (pt2.Y - pt1.Y);
            double x = pt2.X - pt1.X;

            return Math.Sqrt(y * y + x * x);
        }

        /// 四捨五入する
        /// 
        /// <param name="v">数値。</param>
        /// <returns>四捨五入された値。</returns>
        public static int Round([In] double v)
        {
            // Rounds halves away from zero, unlike the default banker's rounding of Math.Round:
            // 0.5 gives 1, 1.5 gives 2, 2.5 gives 3 and -2.5 gives -3. Inputs at or beyond the
            // Int32 limits saturate instead of reaching the cast.
            int ret;

            if (v <= Int32.MinValue)
            {
                ret = Int32.MinValue;
            }
            else if (v >= Int32.MaxValue)
            {
                ret = Int32.MaxValue;
            }
            else
            {
                if (v >= 0.0)
                {
                    ret = (int)(v + 0.5);
                }
                else
                {
                    ret = (int)(v - 0.5);
                }
            }

            return ret;
        }

        /// 四捨五入する
        /// 
        /// <param name="v">数値。</param>
        /// <returns>四捨五入された値。</returns>
        public static long Round64([In] double v)
        {
            // Same rule for long; Int64.MaxValue converts to 2^63 as a double, so any v from 2^63
            // upward clamps to Int64.MaxValue instead of reaching the cast.
            long ret;

            if (v <= Int64.MinValue)
            {
                ret = Int64.MinValue;
            }
            else if (v >= Int64.MaxValue)
            {
                ret = Int64.MaxValue;
            }
            else
            {
                if (v >= 0.0)
                {
                    ret = (long)(v + 0.5);
                }
                else
                {
                    ret = (long)(v - 0.5);
                }
            }

            return ret;
        }

        /// 指定された値をインクリメントする
        /// 
        /// <param name="v">値。</param>
        /// <returns>インクリメントした値。</returns>
        public static double IncrementDouble([In] double v)
        {
            // Returns v plus the smallest power of ten, starting near 1e-16 × |v|, that actually
            // changes v; zero returns 1.0 at once because Log10(0) is negative infinity.
            double delta;
            
            if (v == 0.0)
            {
                return 1.0;
            }

            // The first delta is 10^(log10|v| - 16), about 1e-16 for v = 1; 1 + 1e-16 still equals
            // 1 in double, so the loop raises delta to 1e-15 and the result is about
            // 1.000000000000001. The step is a power of ten, not necessarily one unit in the last
            // place.
            delta = Math.Log10(Math.Abs(v)) - 16.0;
            delta = Math.Pow(10.0, delta);

            // Each pass multiplies delta by 10 until adding it changes v; a NaN v leaves the loop
            // at once because NaN == x is false, and NaN is returned.
            while (v == (delta + v))
            {
                delta = delta * 10.0;
            }

            return delta + v;
        }

        /// 指定された値をデクリメントする
        /// 
        /// <param name="v">値。</param>
        /// <returns>デクリメントした値。</returns>
        public static double DecrementDouble([In] double v)
        {
            // Mirror of IncrementDouble that subtracts the smallest working power of ten, with 0
            // giving -1.0; for v = 1 the first delta of about 1e-16 already changes it, giving
            // about 0.9999999999999999.
            double delta;

            if (v == 0.0)
            {
                return -1.0;
            }

            // delta depends only on |v|, so for a negative v this moves the value away from zero
            // while IncrementDouble moves it toward zero.
            delta = Math.Log10(Math.Abs(v)) - 16.0;
            delta = Math.Pow(10.0, delta);

            while (v == (v - delta))
            {
                delta = delta * 10.0;
            }

            return v - delta;
        }

        /// 時間の単位を識別する
        /// 
        /// <param name="v">値。</param>
        /// <param name="unit">[out]時間の単位。</param>
        /// <returns>スケーリングされた値。</returns>
        public static double IdentifyTimeUnit([In] double v, [Out] out TimeUnit unit)
        {
            // Chooses an exponent exp in steps of 3 from log10|v| and returns v / 10^exp along
            // with the unit for that exponent; zero is handled first because Log10(0) is negative
            // infinity.
            int exp;
            double scale;
            double v2;

            if (v == 0.0)
            {
                unit = TimeUnit.s;
                return 0.0;
            }
            
            // Dividing the log by -3 and truncating toward zero picks the step: for v = 0.0025,
            // log10 is about -2.6, /-3 is 0.87, which truncates to 0, so exp = -3 and the result
            // is 2.5 ms; for 2.5e-6, 1.87 truncates to 1, exp = -6, giving 2.5 us.
            exp = -3 - (int)(Math.Log10(Math.Abs(v)) / -3) * 3;
            scale = Math.Pow(10.0, exp);

            if (exp >= 0)
            {
                unit =  TimeUnit.s;
            }
            else if(exp == -3)
            {
                unit = TimeUnit.ms;
            }
            else if(exp == -6)
            {
                unit = TimeUnit.us;
            }
            else
            {
                // Exponent -9 maps to ns, and lower exponents reaching this branch map to ps.
                unit = (exp != -9) ? TimeUnit.ps : TimeUnit.ns;
            }

            v2 = v / scale;

            return v2;
        }

        /// 周波数の単位を識別する
        /// 
        /// <param name="v">値。</param>
        /// <param name="unit">[out]周波数の単位。</param>
        /// <returns>スケーリングされた値。</returns>
        public static double IdentifyFrequencyUnit([In] double v, [Out] out FrequencyUnit unit)
        {
            // Chooses exp = 3 × trunc(log10|v| / 3) and returns v / 10^exp with the matching unit:
            // 2500 has log10 3.4, and 1.13 truncates to 1, so exp is 3 and the result is 2.5 kHz;
            // 500 gives exp 0 and 500 Hz.
            int exp;
            double scale;
            double v2;

            if (v == 0.0)
            {
                unit = FrequencyUnit.hz;
                return 0.0;
            }
            
            exp = (int)(Math.Log10(Math.Abs(v)) / 3) * 3;
            scale = Math.Pow(10.0, exp);

            // Exponents of 0 and below all report hz; 3, 6 and 9 give kHz, mHz and gHz, and higher
            // exponents give tHz.
            if (exp <= 0)
            {
                unit = FrequencyUnit.hz;
            }
            else if (exp == 3)
            {
                unit = FrequencyUnit.kHz;
            }
            else if (exp == 6)
            {
                unit = FrequencyUnit.mHz;
            }
            else
            {
                unit = (exp != 9) ? FrequencyUnit.tHz : FrequencyUnit.gHz;
            }

            v2 = v / scale;
            
            return v2;
        }

        /// 周波数の単位を文字列に変換する
        /// 
        /// <param name="unit">周波数の単位。</param>
        /// <returns>文字列。</returns>
        public static string ToString([In] FrequencyUnit unit)
        {
            // This static overload takes a FrequencyUnit and does not override object.ToString, so
            // callers write General.ToString(unit); values outside the switch return null.
            switch (unit)
            {
                case FrequencyUnit.hz:
                    return hz;
                case FrequencyUnit.kHz:
                    return kHz;
                case FrequencyUnit.mHz:
                    return mHz;
                case FrequencyUnit.gHz:
                    return gHz;
                case FrequencyUnit.tHz:
                    return tHz;
            }

            return null;
        }

        /// 時間の単位をSに変換する
        /// 
        /// <param name="v">値。</param>
        /// <param name="unit">時間の単位。</param>
        /// <returns>秒値。</returns>
        public static double ToS([In] double v, [In] TimeUnit unit)
        {
            // The unit's integer value is used as a power of ten, so the result is v ×
            // 10^(int)unit; FromS divides by the same factor, so FromS(ToS(v, u), u) returns v up
            // to rounding.
            double v2 = Math.Pow(10.0, (int)unit);
            return (v2 * v);
        }

        /// SをTimeUnitにスケーリングする
        /// 
        /// <param name="v">値。</param>
        /// <param name="unit">時間の単位。</param>
        /// <returns>スケーリング値。</returns>
        public static double FromS([In] double v, [In] TimeUnit unit)
        {
            double v2 = Math.Pow(10.0, (int)unit);
            return (v / v2);
        }

        /// 周波数の単位をHzに変換する
        /// 
        /// <param name="v">値。</param>
        /// <param name="unit">周波数の単位。</param>
        /// <returns>Hz値。</returns>
        public static double ToHz([In] double v, [In] FrequencyUnit unit)
        {
            // Same power-of-ten rule as ToS, driven by the integer value of FrequencyUnit; FromHz
            // is its inverse.
            double v2 = Math.Pow(10.0, (int)unit);
            return (v2 * v);
        }

        /// HzをFrequencyUnitにスケーリングする
        /// 
        /// <param name="v">値。</param>
        /// <param name="unit">周波数の単位。</param>
        /// <returns>スケーリングされた値。</returns>
        public static double FromHz([In] double v, [In] FrequencyUnit unit)
        {
            double v2 = Math.Pow(10.0, (int)unit);
            return (v / v2);
        }

        /// 角度をラジアンに変換する
        /// 
        /// <param name="degree">角度。</param>
        /// <returns>ラジアン。</returns>
        public static double ToRadian([In] double degree)
        {
            // degree × 2π / 360; 180 gives π and 90 gives π/2.
            return (((degree * (Math.PI * 2.0)) / 360.0));
        }

        /// ラジアンを角度に変換する
        /// 
        /// <param name="radian">ラジアン。</param>
        /// <returns>角度。</returns>
        public static double ToDegree([In] double radian)
        {
            // Inverse of ToRadian; π gives 180.
            return ((radian * 360.0) / (Math.PI * 2.0));
        }

        /// csvファイル形式で保存する
        /// 
        /// <param name="columnHeaders">ヘッダに出力する文字列配列。</param>
        /// <param name="table">[in]出力内容。</param>
        /// <returns>なし。</returns>
        public static void SaveAsCsvFile([In] string[] columnHeaders, [In] Object table)
        {
            // Accepts either an array of column arrays or one flat array stored column by column,
            // tells them apart by whether the first element is itself an array, and writes the
            // rows to a file the user picks. Failures are shown in a message box with code 1001
            // instead of being thrown.
            StreamWriter sw;
            string msg;
            int j, i, i2;
            Array objs;
            int columnCount = columnHeaders.Length;

            // table must be an Array with at least one element; the cast and GetValue(0) run
            // before the try, so a non-array or empty table throws straight to the caller.
            objs = (Array)table;
            Object v = objs.GetValue(0);
            msg = null;

            try
            {
                // A null writer means the dialog was cancelled or the path was rejected as an
                // argument, and the method returns without writing or reporting; an AoException
                // from opening the file is caught below and shown.
                sw = CreateCsvStreamWriter();

                if (sw == null)
                {
                    return;
                }

                WriteColumnHeaders(sw, columnHeaders);

                //すべての列配列の長さをカウントして最大の長さを求める
                if (v.GetType().IsArray)
                {
                    // Jagged layout: each element of table is one column, and the row count is the
                    // length of the longest element in table, not only of the first columnCount.
                    i = ((Array)v).Length;
                    
                    foreach (Object obj in objs)
                    {
                        Array array = (Array)obj;

                        //配列の長さが大きければ更新
                        if (array.Length > i)
                        {
                            i = array.Length;
                        }
                    }

                    //最大の長さに背あわし列配列を出力
                    for (j = 0; j < i; ++j)
                    {
                        // Columns follow the header count, so table needs at least columnCount
                        // elements; a short column or a null cell leaves that field empty but
                        // still gets its comma, so every row keeps columnCount fields.
                        for (i2 = 0; i2 < columnCount; i2++)
                        {
                            Array array = (Array)objs.GetValue(i2);

                            if (j < array.Length)
                            {
                                Object obj = array.GetValue(j);

                                if (obj != null)
                                {
                                    sw.Write(obj.ToString());
                                }
                            }

                            if (i2 < columnCount - 1)
                            {
                                sw.Write(comma);
                            }
                            else
                            {
                                sw.WriteLine();
                            }
                        }
                    }
                }
                else
                {
                    // Flat layout: the array holds columnCount consecutive blocks, one per column,
                    // each i = Length / columnCount long; leftover elements of a length that is
                    // not a multiple are not written.
                    i = objs.Length / columnCount;

                    for (j = 0; j < i; j++)
                    {
                        for (i2 = 0; i2 < columnCount; ++i2)
                        {
                            // Cell (row j, column i2) sits at i2 × i + j; with 6 elements and 2
                            // columns, i is 3 and row 1 reads elements 1 and 4.
                            Object obj = objs.GetValue(i2 * i + j);
                            sw.Write(obj.ToString());

                            if (i2 < columnCount - 1)
                            {
                                sw.Write(comma);
                            }
                            else
                            {
                                sw.WriteLine();
                            }
                        }
                    }
                }

                // Flush writes out the buffered text, and Close also closes the file stream the
                // writer owns.
                sw.Flush();
                sw.Close();
            }
            catch (AoException exp)
            {
                msg = exp.Message;
            }
            catch (EncoderFallbackException)
            { }
            catch (ObjectDisposedException exp)
            {
                msg = exp.Message;
            }
            catch (IOException exp)
            {
                msg = exp.Message;
            }
            catch (NotSupportedException exp)
            {
                msg = exp.Message;
            }

            // Only a non-null msg is shown; a cancelled dialog or a swallowed encoding failure
            // leaves msg null and shows nothing.
            if(msg != null)
            {
                string text = "1001:Failed to save as a csv file:" + msg;
                // DefaultDesktopOnly shows the box on the active desktop, and this overload takes
                // no owner window, so the call needs no form reference.
                MessageBox.Show(text, "Save As CSV File", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }

        /// csvファイル形式で保存する
        /// 
        /// <param name="columnHeaders">ヘッダに出力する文字列配列。</param>
        /// <param name="table">[in]出力内容。</param>
        /// <returns>なし。</returns>
        public static void SaveAsCsvFile([In] string[] columnHeaders, [In] double[][] table)
        {
            // Writes jagged columns of doubles: table[c] is column c, rows run to the length of
            // the longest column, and missing cells stay empty.
            StreamWriter sw;
            string msg;
            int i, i2, i3, i4;
            double[] a;
            int columnCount = columnHeaders.Length;

            // Starts from the first column's length, so an empty table throws
            // IndexOutOfRangeException before the dialog appears.
            i = table[0].Length;
            i2 = 0;
            
            int length = table.Length;
            if (0 < length)
            {
                do
                {
                    // Keeps the larger of the running maximum and this column's length; column
                    // lengths {3, 5, 2} end with i = 5.
                    int v2 = table[i2].Length;
                    if (v2 <= i)
                    {
                        v2 = i;
                    }
                    
                    i = v2;
                    i2 = i2 + 1;
                }
                while (i2 < length);
            }
            
            msg = null;
            
            try
            {
                sw = CreateCsvStreamWriter();

                if (sw == null)
                {
                    return;
                }

                WriteColumnHeaders(sw, columnHeaders);
                
                for (i3 = 0; i3 < i; ++i3)
                {
                    for (i4 = 0; i4 < columnCount; ++i4)
                    {
                        // Only the first columnCount columns are written, so table needs at least
                        // that many; a column shorter than the current row leaves an empty field.
                        a = table[i4];
                        
                        if (i3 < a.Length)
                        {
                            double v = a[i3];
                            double v2 = v;
                            sw.Write(v2.ToString());
                        }

                        if (i4 < columnCount - 1)
                        {
                            sw.Write(comma);
                        }
                        else
                        {
                            sw.WriteLine();
                        }
                    }
                }

                sw.Flush();
                sw.Close();
            }
            catch (AoException exp)
            {
                msg = exp.Message;
            }
            catch (EncoderFallbackException)
            { }
            catch (ObjectDisposedException exp)
            {
                msg = exp.Message;
            }
            catch (IOException exp)
            {
                msg = exp.Message;
            }
            catch (NotSupportedException exp)
            {
                msg = exp.Message;
            }

            if (msg != null)
            {
                string text = "1001:Failed to save as a csv file:" + msg;
                MessageBox.Show(text, "Save As CSV File", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }

        /// csvファイル形式で保存する
        /// 
        /// <param name="columnHeaders">ヘッダに出力する文字列配列。</param>
        /// <param name="table">[in]出力内容。</param>
        /// <returns>なし。</returns>
        public static void SaveAsCsvFile([In] string[] columnHeaders, [In] double[] table)
        {
            // Flat overload: table holds columnCount blocks laid end to end, one per column.
            StreamWriter sw;
            string msg;
            int i, i2;
            int columnCount = columnHeaders.Length;
            // rowCount uses integer division, so trailing elements of a length that is not a
            // multiple are dropped, and an empty header array throws DivideByZeroException before
            // the dialog appears.
            int rowCount = table.Length / columnCount;
            
            msg = null;

            try
            {
                sw = CreateCsvStreamWriter();

                if (sw == null)
                {
                    return;
                }

                WriteColumnHeaders(sw, columnHeaders);

                for (i = 0; i < rowCount; ++i)
                {
                    for (i2 = 0; i2 < columnCount; ++i2)
                    {
                        // Row i of column i2 is element i2 × rowCount + i; 8 values over 2 columns
                        // give rows (0, 4), (1, 5), (2, 6) and (3, 7).
                        double v = table[i2 * rowCount + i];
                        double v2 = v;
                        sw.Write(v2.ToString());
                        
                        if (i2 < columnCount - 1)
                        {
                            sw.Write(comma);
                        }
                        else
                        {
                            sw.WriteLine();
                        }
                    }
                }

                sw.Flush();
                sw.Close();
            }
            catch (AoException exp)
            {
                msg = exp.Message;
            }
            catch (EncoderFallbackException)
            { }
            catch (ObjectDisposedException exp)
            {
                msg = exp.Message;
            }
            catch (IOException exp)
            {
                msg = exp.Message;
            }
            catch (NotSupportedException exp)
            {
                msg = exp.Message;
            }

            if (msg != null)
            {
                string text = "1001:Failed to save as a csv file:" + msg;
                MessageBox.Show(text, "Save As CSV File", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }

        /// csvファイル形式で保存する
        /// 
        /// <param name="columnHeaders">ヘッダに出力する文字列配列。</param>
        /// <param name="table">[in]出力内容。</param>
        /// <returns>なし。</returns>
        public static void SaveAsCsvFile([In] string[] columnHeaders, [In] int[][] table)
        {
            // Same layout and rules as the double[][] overload, for int columns.
            StreamWriter sw;
            string msg;
            int i, i2, i3, i4;
            int[] v;
            int columnCount = columnHeaders.Length;
            
            i = table[0].Length;
            i2 = 0;
            
            int length = table.Length;
            if (0 < length)
            {
                do
                {
                    // The longest-column scan covers every column in table, even when fewer
                    // headers are given.
                    int v2 = table[i2].Length;
                    if (v2 <= i)
                    {
                        v2 = i;
                    }

                    i = v2;
                    i2 = i2 + 1;
                }
                while (i2 < length);
            }
            
            msg = null;

            try
            {
                sw = CreateCsvStreamWriter();

                if (sw == null)
                {
                    return;
                }

                WriteColumnHeaders(sw, columnHeaders);

                for (i3 = 0; i3 < i; ++i3)
                {
                    for (i4 = 0; i4 < columnCount; ++i4)
                    {
                        v = table[i4];
                        // Shorter columns leave empty fields, so ragged columns still produce rows
                        // with the same field count.
                        if (i3 < v.Length)
                        {
                            int v2 = v[i3];
                            sw.Write(v2.ToString());
                        }

                        if (i4 < columnCount - 1)
                        {
                            sw.Write(comma);
                        }
                        else
                        {
                            sw.WriteLine();
                        }
                    }
                }

                sw.Flush();
                sw.Close();
            }
            catch (AoException exp)
            {
                msg = exp.Message;
            }
            catch (EncoderFallbackException)
            { }
            catch (ObjectDisposedException exp)
            {
                msg = exp.Message;
            }
            catch (IOException exp)
            {
                msg = exp.Message;
            }
            catch (NotSupportedException exp)
            {
                msg = exp.Message;
            }

            if (msg != null)
            {
                string text = "1001:Failed to save as a csv file:" + msg;
                MessageBox.Show(text, "Save As CSV File", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }

        /// csvファイル形式で保存する
        /// 
        /// <param name="columnHeaders">ヘッダに出力する文字列配列。</param>
        /// <param name="table">[in]出力内容。</param>
        /// <returns>なし。</returns>
        public static void SaveAsCsvFile([In] string[] columnHeaders, [In] int[] table)
        {
            // Flat int overload with the same block layout as the double[] version.
            StreamWriter sw;
            string msg;
            int i, i2;
            int columnCount = columnHeaders.Length;
            int rowCount = table.Length / columnCount;
            
            msg = null;
            
            try
            {
                sw = CreateCsvStreamWriter();

                if (sw == null)
                {
                    return;
                }

                WriteColumnHeaders(sw, columnHeaders);
                
                for (i = 0; i < rowCount; ++i)
                {
                    for (i2 = 0; i2 < columnCount; ++i2)
                    {
                        // With 6 values and 3 columns, rowCount is 2 and row 0 reads elements 0, 2
                        // and 4.
                        int v = table[i2 * rowCount + i];
                        sw.Write(v.ToString());

                        if (i2 < columnCount - 1)
                        {
                            sw.Write(comma);
                        }
                        else
                        {
                            sw.WriteLine();
                        }
                    }
                }

                sw.Flush();
                sw.Close();
            }
            catch (AoException exp)
            {
                msg = exp.Message;
            }
            catch (EncoderFallbackException)
            { }
            catch (ObjectDisposedException exp)
            {
                msg = exp.Message;
            }
            catch (IOException exp)
            {
                msg = exp.Message;
            }
            catch (NotSupportedException exp)
            {
                msg = exp.Message;
            }

            if (msg != null)
            {
                string text = "1001:Failed to save as a csv file:" + msg;
                MessageBox.Show(text, "Save As CSV File", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }

        /// DataGridViewをcsvファイル形式で保存する
        /// 
        /// <param name="table">[in]出力内容。</param>
        /// <returns>なし。</returns>
        public static void SaveDataGridViewAsCsvFile([In] DataGridView table)
        {
            // Copies the grid into an array of column arrays and passes it to the Object overload,
            // which then takes its jagged-column path.
            int columnCount = table.Columns.Count;
            int rowIndex, columnIndex, headerIndex, rowCount;
            Object[] column;
            Object[][] columns;

            string[] headers = new string[columnCount];
            for (headerIndex = 0; headerIndex < columnCount; ++headerIndex)
            {
                DataGridViewColumnHeaderCell headerCell = table.Columns[headerIndex].HeaderCell;
                // Header text comes from HeaderCell.Value, so every column needs a non-null header
                // value, or ToString() throws NullReferenceException.
                headers[headerIndex] = headerCell.Value.ToString();
            }

            // Rows.Count includes the new-row placeholder when the grid allows users to add rows.
            rowCount = table.Rows.Count;
            columns = new Object[columnCount][];
            for (columnIndex = 0; columnIndex < columnCount; ++columnIndex)
            {
                column = new Object[rowCount];
                for (rowIndex = 0; rowIndex < rowCount; ++rowIndex)
                {
                    // The DataGridView indexer takes the column first and the row second, which
                    // fills this column-major array directly; null values are later written as
                    // empty fields.
                    column[rowIndex] = table[columnIndex, rowIndex].Value;
                }

                columns[columnIndex] = column;
            }

            // The cast selects the overload that inspects element types; columns[0] is an
            // Object[], so it writes column by column. A grid with no columns makes that
            // overload's GetValue(0) throw.
            SaveAsCsvFile(headers, (Object)columns);
        }

        /// オブジェクトの設定を保存する
        /// 
        /// <param name="fileName">ファイル名。</param>
        /// <param name="obj">オブジェクト。</param>
        /// <returns>なし。</returns>
        public static void SaveConfig([In] string fileName, [In] Object obj)
        {
            // Serializes obj as XML with a serializer for its runtime type and overwrites fileName
            // in UTF-8 without a byte order mark. The listed I/O and serialization failures are
            // rethrown as AoException with code 1004 and the file name; argument errors are
            // swallowed and nothing is written.
            StreamWriter sw;
            // The serializer is built outside the try, so a type XmlSerializer cannot handle
            // throws InvalidOperationException directly instead of AoException, and a null obj
            // throws NullReferenceException.
            XmlSerializer xs = new XmlSerializer(obj.GetType());
            string msg = null;

            try
            {
                // Passing false for append replaces existing content, and UTF8Encoding(false)
                // leaves out the BOM so the file starts with the XML declaration.
                sw = new StreamWriter(fileName, false, new System.Text.UTF8Encoding(false));
                xs.Serialize(sw, obj);
                sw.Close();
            }
            catch (EncoderFallbackException exp)
            {
                msg = exp.Message;
            }
            catch (UnauthorizedAccessException exp)
            {
                msg = exp.Message;
            }
            catch (ArgumentNullException)
            { }
            catch (ArgumentException)
            { }
            catch (DirectoryNotFoundException exp)
            {
                msg = exp.Message;
            }
            catch (PathTooLongException exp)
            {
                msg = exp.Message;
            }
            catch (IOException exp)
            {
                msg = exp.Message;
            }
            catch (SecurityException exp)
            {
                msg = exp.Message;
            }
            catch (InvalidOperationException exp)
            {
                // Serialize reports failures within the object graph as InvalidOperationException,
                // which ends up here as code 1004.
                msg = exp.Message;
            }
            
            if (msg != null)
            {
                // {0:s} applied to a string just inserts fileName, giving for example "1004:Failed
                // to save an object's config[settings.xml]:" followed by the cause.
                msg = "1004:Failed to save an object's config[" + string.Format("{0:s}]:", fileName) + msg;
                throw new AoException(msg);
            }
        }

        /// オブジェクトの設定を読み込む
        /// 
        /// <param name="fileName">ファイル名。</param>
        /// <param name="type">型。</param>
        /// <returns>オブジェクト。</returns>
        public static Object LoadConfig([In] string fileName, [In] Type type)
        {
            // Reads fileName and deserializes an instance of type, which the caller casts from
            // Object. Argument errors return null, the listed I/O and parse errors become
            // AoException 1005, and other types such as UnauthorizedAccessException propagate
            // unchanged.
            StreamReader sr;
            string msg = null;
            Object ret = null;
            XmlSerializer xs = new XmlSerializer(type);

            try
            {
                // StreamReader still honours a byte order mark when present, so files with or
                // without a BOM both load.
                sr = new StreamReader(fileName, new System.Text.UTF8Encoding(false));

                // Malformed XML or a root element that does not match type surfaces as
                // InvalidOperationException from Deserialize.
                ret = xs.Deserialize(sr);

                sr.Close();
            }
            catch (ArgumentNullException)
            { }
            catch (ArgumentException)
            { }
            catch (FileNotFoundException exp)
            {
                msg = exp.Message;
            }
            catch (DirectoryNotFoundException exp)
            {
                msg = exp.Message;
            }
            catch (NotSupportedException exp)
            {
                msg = exp.Message;
            }
            catch (InvalidOperationException exp)
            {
                msg = exp.Message;
            }

            if (msg != null)
            {
                msg = "1005:Failed to load an object's config[" + string.Format("{0:s}]:", fileName) + msg;
                throw new AoException(msg);
            }

            return ret;
        }

        /// 指定された型名のオブジェクトを生成して取得する
        /// 
        /// <param name="typeFullName">型名。</param>
        /// <returns>生成して取得したオブジェクト。</returns>
        public static Object CreateInstance([In] string typeFullName)
        {
            // Searches every assembly loaded in the current AppDomain for a type whose FullName
            // matches exactly, case-sensitively, and creates it through its public parameterless
            // constructor. Returns null when the name is empty, no type matches, or construction
            // fails.
            int i;
            Type[] types;
            bool isFound;

            if (string.IsNullOrEmpty(typeFullName))
            {
                return null;
            }

            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            Object ret = null;
            isFound = false;

            foreach (Assembly assembly in assemblies)
            {
                // GetTypes can throw ReflectionTypeLoadException for an assembly with types that
                // cannot be loaded; nothing here catches it, so it ends the search.
                types = assembly.GetTypes();
                i = 0;

                while (i < types.Length)
                {
                    Type type = types[i];
                    // The name must equal Type.FullName exactly, which is the form SaveObj stores.
                    if (string.Compare(typeFullName, type.FullName, false) == 0)
                    {
                        isFound = true;
                        
                        try
                        {
                            // The break leaves the type loop once an instance exists; if
                            // construction throws, the exception is swallowed and scanning
                            // continues within this assembly, but the search stops after it
                            // because isFound is already set.
                            ret = assembly.CreateInstance(typeFullName, false);
                            break;
                        }
                        catch (ArgumentNullException)
                        { }
                        catch (ArgumentException)
                        { }
                        catch (MissingMethodException)
                        { }
                        catch (FileNotFoundException)
                        { }
                        catch (FileLoadException)
                        { }
                        catch (BadImageFormatException)
                        { }
                    }

                    i++;
                }

                // The search stops at the first assembly containing the name, so the same FullName
                // in a later assembly is never used.
                if (isFound)
                {
                    break;
                }
            }

            return ret;
        }

        /// オブジェクトを保存する
        /// 
        /// <param name="fileName">ファイル名。</param>
        /// <param name="compressionType">圧縮方法。</param>
        /// <param name="obj">オブジェクト。</param>
        /// <returns>なし。</returns>
        public static void SaveObj([In] string fileName, [In] DecompressionMethods compressionType, [In] Object obj)
        {
            // Writes the file in two parts: an uncompressed header holding the company name, the
            // file extension, the compression code and the object's type name, then the object's
            // own data written by its IAoBinaryStream.Write through a GZip, Deflate or plain
            // writer. LoadObj reads the same fields in the same order, so both methods must change
            // together.
            string msg;
            BinaryWriter bw;
            FileStream fs;
            AoException aoExp;
            ArgumentException argExp;
            InvalidOperationException opExp;
            GZipStream gzs;
            DeflateStream ds;
            IOException ioExp;
            ObjectDisposedException disposeExp;
            ArgumentException argExp2;
            IOException ioExp2 = null;
            PathTooLongException pathLongExp = null;
            UnauthorizedAccessException unAuthorizedExp = null;
            DirectoryNotFoundException dirNotFoundExp = null;
            SecurityException securityExp = null;
            
            //会社名を取得する
            string companyName = ((AssemblyCompanyAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCompanyAttribute))).Company;

            //拡張子を読み込む
            string extension = Path.GetExtension(fileName);

            //型名を取得する
            string fullName = obj.GetType().FullName;

            // The company name, extension and type name are all taken before the file is opened,
            // so a missing AssemblyCompanyAttribute or a null obj throws NullReferenceException
            // before any file is created.
            fs = null;
            msg = null;
            
            try
            {
                // FileMode.Create truncates any existing file before the header is written.
                fs = new FileStream(fileName, FileMode.Create, FileAccess.Write);
            }
            catch (ArgumentNullException)
            { }
            catch (ArgumentOutOfRangeException)
            { }
            catch (ArgumentException)
            { }
            catch (NotSupportedException)
            { }
            catch (FileNotFoundException)
            { }
            catch (SecurityException exp)
            {
                securityExp = exp;
                msg = securityExp.Message;
            }
            catch (DirectoryNotFoundException exp)
            {
                dirNotFoundExp = exp;
                msg = dirNotFoundExp.Message;
            }
            catch (UnauthorizedAccessException exp)
            {
                unAuthorizedExp = exp;
                msg = unAuthorizedExp.Message;
            }
            catch (PathTooLongException exp)
            {
                pathLongExp = exp;
                msg = pathLongExp.Message;
            }
            catch (IOException exp)
            {
                ioExp2 = exp;
                msg = ioExp2.Message;
            }
            
            if (msg != null)
            {
                // Open failures become AoException 1007 with the file name; argument-type failures
                // were swallowed and leave fs null.
                msg = "1007:Failed to create a file stream[" + string.Format("{0:s}]:", fileName) + msg;
                throw new AoException(msg);
            }

            bw = null;
            
            try
            {
                // The header goes through a BinaryWriter on the raw FileStream, so it is never
                // compressed; LoadObj relies on this to read the compression code before choosing
                // a decompressor.
                bw = new BinaryWriter(fs, fileTextEncoding);
                // Write(string) stores a length prefix before the UTF-8 bytes, which is the format
                // BinaryReader.ReadString expects on load.
                bw.Write(companyName);
                // The extension includes its dot; LoadObj compares it with the extension of the
                // file being loaded, so a renamed extension makes the file fail that check.
                bw.Write(extension);
                // The DecompressionMethods value is stored as a 4-byte int, which LoadObj
                // validates with IsEnumMember.
                bw.Write((int)compressionType);
                // The runtime type's FullName lets LoadObj recreate the object through
                // CreateInstance, so the type needs a public parameterless constructor and must be
                // loaded when the file is read.
                bw.Write(fullName);
            }
            catch (ArgumentNullException)
            { }
            catch (ArgumentException exp)
            {
                argExp2 = exp;
                msg = argExp2.Message;
            }
            catch (ObjectDisposedException exp)
            {
                disposeExp = exp;
                msg = disposeExp.Message;
            }
            catch (IOException exp)
            {
                ioExp = exp;
                msg = ioExp.Message;
            }

            if (msg != null)
            {
                msg = "1008:Failed to create a binary stream[" + string.Format("{0:s}]:", fileName) + msg;
                // fs is closed before AoException 1008 is thrown, so the file is released.
                fs.Close();
                throw new AoException(msg);
            }
            
            try
            {
                //圧縮フォーマットに応じて初期化
                if (compressionType == DecompressionMethods.GZip)
                {
                    // GZip and Deflate replace bw with a writer over a compression stream on the
                    // same FileStream, so the body follows the header in the file; any other value
                    // keeps the header writer, and the body is stored uncompressed.
                    gzs = new GZipStream(fs, CompressionMode.Compress);
                    bw = new BinaryWriter(gzs, fileTextEncoding);
                }
                else if(compressionType == DecompressionMethods.Deflate)
                {
                    ds = new DeflateStream(fs, CompressionMode.Compress);
                    bw = new BinaryWriter(ds, fileTextEncoding);
                }
            }
            catch (ArgumentNullException)
            { }
            catch (InvalidOperationException exp)
            {
                opExp = exp;
                msg = opExp.Message;
            }
            catch (ArgumentException exp)
            {
                argExp = exp;
                msg = argExp.Message;
            }
            
            if (msg != null)
            {
                // Closing bw closes the streams beneath it, down to fs.
                bw.Close();
                msg = "1009:Failed to create a compressed stream[" + string.Format("{0:s}]:", fileName) + msg;
                throw new AoException(msg);
            }
            
            try
            {
                ((IAoBinaryStream)obj).Write(null, bw);
            }
            catch (AoException exp)
            {
                // An AoException from the object's own Write is rethrown as code 1011 with the
                // file name, after the writer is closed.
                aoExp = exp;
                bw.Close();
                msg = "1011:Failed to write data[" + string.Format("{0:s}]:", fileName) + aoExp.Message;
                throw new AoException(msg);

            }

            // For compressed output, closing the compression stream writes its final block;
            // without Close the GZip or Deflate data would be incomplete.
            bw.Flush();
            bw.Close();
        }

        /// オブジェクトを読み込む
        /// 
        /// <param name="fileName">ファイル名。</param>
        /// <returns>オブジェクト。</returns>
        public static Object LoadObj([In] string fileName)
        {
            // Opens fileName and checks the uncompressed header against this assembly's company
            // name, the file's own extension and a known compression code. It then creates an
            // instance of the stored type name and lets that instance read its data through
            // IAoBinaryStream.Read from a decompressing or plain reader.
            string msg;
            BinaryReader br;
            FileStream fs;
            Object obj;
            int i;
            string fullName;
            AoException aoExp;
            ArgumentException argExp;
            InvalidOperationException opExp;
            GZipStream gzs;
            DeflateStream ds;
            IOException ioExp;
            ObjectDisposedException disposeExp;
            EndOfStreamException eofExp;
            ArgumentException argExp2;
            FileNotFoundException fileNotFoundExp = null;
            SecurityException securityExp = null;
            DirectoryNotFoundException dirNotFoundExp = null;
            UnauthorizedAccessException unAuthorizedExp = null;
            PathTooLongException pathLongExp = null;
            IOException ioExp2 = null;
            
            //会社名を取得する
            string companyName = ((AssemblyCompanyAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCompanyAttribute))).Company;

            //拡張子を読み込む
            string extension = Path.GetExtension(fileName);

            fs = null;
            msg = null;

            try
            {
                // FileMode.Open requires an existing file; a missing one arrives as
                // FileNotFoundException and becomes AoException 1007.
                fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            }
            catch (ArgumentNullException)
            { }
            catch (ArgumentOutOfRangeException)
            { }
            catch (ArgumentException)
            { }
            catch (NotSupportedException)
            { }
            catch (FileNotFoundException exp)
            {
                fileNotFoundExp = exp;
                msg = fileNotFoundExp.Message;
            }
            catch (SecurityException exp)
            {
                securityExp = exp;
                msg = securityExp.Message;
            }
            catch (DirectoryNotFoundException exp)
            {
                dirNotFoundExp = exp;
                msg = dirNotFoundExp.Message;
            }
            catch (UnauthorizedAccessException exp)
            {
                unAuthorizedExp = exp;
                msg = unAuthorizedExp.Message;
            }
            catch (PathTooLongException exp)
            {
                pathLongExp = exp;
                msg = pathLongExp.Message;
            }
            catch (IOException exp)
            {
                ioExp2 = exp;
                msg = ioExp2.Message;
            }

            if (msg != null)
            {
                msg = "1007:Failed to create a file stream[" + string.Format("{0:s}]:", fileName) + msg;
                throw new AoException(msg);
            }

            br = null;
            i = 0;
            fullName = null;
            obj = null;
            
            try
            {
                // Fields are read in exactly the order SaveObj wrote them: company, extension,
                // compression code, type name.
                br = new BinaryReader(fs, fileTextEncoding);
                // A mismatch raises the 1010 broken-file AoException with the file name.
                if (string.Compare(companyName, br.ReadString()) != 0)
                {
                    throw new AoException("1010:Broken file[" + string.Format("{0:s}]", fileName));
                }

                // The stored extension is compared with the extension of the name being loaded, so
                // a file only loads under the extension it was saved with.
                if (string.Compare(extension, br.ReadString()) != 0)
                {
                    throw new AoException("1010:Broken file[" + string.Format("{0:s}]", fileName));
                }

                //数値が圧縮法列挙型メンバーか？
                i = br.ReadInt32();
                // Rejects any stored int that is not a declared DecompressionMethods value.
                if (!IsEnumMember(typeof(DecompressionMethods), i))
                {
                    throw new AoException("1010:Broken file[" + string.Format("{0:s}]", fileName));
                }
                
                fullName = br.ReadString();
                // CreateInstance returns null for an unknown or unconstructible type name, which
                // is treated as a broken file.
                obj = CreateInstance(fullName);

                if (obj == null)
                {
                    throw new AoException("1010:Broken file[" + string.Format("{0:s}]", fileName));
                }
            }
            catch (ArgumentNullException)
            { }
            catch (ArgumentException exp)
            {
                argExp2 = exp;
                msg = argExp2.Message;
            }
            catch (EndOfStreamException exp)
            {
                eofExp = exp;
                msg = eofExp.Message;
            }
            catch (ObjectDisposedException exp)
            {
                disposeExp = exp;
                msg = disposeExp.Message;
            }
            catch (IOException exp)
            {
                ioExp = exp;
                msg = ioExp.Message;
            }

            if (msg != null)
            {
                // An EndOfStreamException here means the file is shorter than its header; like the
                // other reader errors it is reported as 1008 after fs is closed.
                fs.Close();
                msg = "1008:Failed to create a binary stream[" + string.Format("{0:s}]:", fileName) + msg;
                throw new AoException(msg);
            }
            
            try
            {
                //圧縮フォーマットに応じて初期化
                if (i == (int)DecompressionMethods.GZip)
                {
                    // The header reader is replaced by one over a decompressing stream that starts
                    // just after the header; any other declared code keeps the plain reader.
                    gzs = new GZipStream(fs, CompressionMode.Decompress);
                    br = new BinaryReader(gzs, fileTextEncoding);
                }
                else if(i == (int)DecompressionMethods.Deflate)
                {
                    ds = new DeflateStream(fs, CompressionMode.Decompress);
                    br = new BinaryReader(ds, fileTextEncoding);
                }
            }
            catch (ArgumentNullException)
            { }
            catch (InvalidOperationException exp)
            {
                opExp = exp;
                msg = opExp.Message;
            }
            catch (ArgumentException exp)
            {
                argExp = exp;
                msg = argExp.Message;
            }

            if (msg != null)
            {
                br.Close();
                msg = "1009:Failed to create a compressed stream[" + string.Format("{0:s}]:", fileName) + msg;
                throw new AoException(msg);
            }
            
            try
            {
                ((IAoBinaryStream)obj).Read(null, br);
            }
            catch (AoException exp)
            {
                // An AoException from the object's Read is rethrown as code 1012 with the file
                // name, after the reader is closed.
                aoExp = exp;
                br.Close();
                msg = "1012:Failed to read data[" + string.Format("{0:s}]:", fileName) + aoExp.Message;
                throw new AoException(msg);
            }
            
            // Closing the reader closes the decompression stream and fs before the filled object
            // is returned.
            br.Close();

            return obj;
        }

        /// 実行パスを取得する
        /// 
        /// <returns>実行パス名称。</returns>
        public static string GetExecutingPath()
        {
            // GetExecutingAssembly is the assembly that contains General, so this returns that
            // assembly's folder, which need not be the process's current directory.
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        /// 実行パスとファイル名を合成する
        /// 
        /// <param name="fileName">ファイル名。</param>
        /// <returns>合成したパス名。</returns>
        public static string CombineExecutingPathAndFileName([In] string fileName)
        {
            // Path.Combine returns fileName unchanged when it is already rooted, so absolute paths
            // ignore the executing folder.
            return Path.Combine(GetExecutingPath(), fileName);
        }
    }
}
