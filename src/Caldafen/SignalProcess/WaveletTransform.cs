/*
 * Performs wavelet transforms of image data using filter coefficients held in pk and scaling
 * coefficients in qk, which are derived from pk. MakeDefaultSequences or MakeHaarSequences must be
 * called before GetProgressGoalCount, because that method reads qk.Length and qk is not created
 * until then. Transpose divides the pixel index range into as many slices as there are processors
 * and runs TransposeHandler on each slice through the OnTranspose delegate, waiting for every
 * slice before it returns. Both constructors wire the three delegates in the same way; they differ
 * only in whether an AoThread is stored.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.InteropServices;
using DaldeRex;

namespace Caldafen.SignalProcess
{
    /// <summary>
    /// ウェブレット変換を使用して処理を行うクラス
    /// 処理結果に異常が生じた場合は画素値の最大値と最小値を調査すること。
    /// 不正値が混入している場合は最大値や最小値がdouble型の取りうる値に限りなく近くなる。
    /// その場合、画素値の最大、最小は不正値に影響され、値が崩れている可能性があるため
    /// 適切な値にセットすること。
    /// </summary>
    public partial class WaveletTransform
    {
        /// <summary>
        /// haar ウェーブレットのフィルタ係数
        /// </summary>
        private static readonly double[] haar;

        /// <summary>
        /// Daubechies ウェーブレット N=2 のフィルタ係数
        /// </summary>
        private static readonly double[] daubechies2;

        /// <summary>
        /// 指数計算
        /// </summary>
        private const int two = 2;

        /// <summary>
        /// 多チャンネルのCPUで同時に処理可能な件数
        /// </summary>
        private static readonly int parallelTaskCount;

        /// <summary>
        /// ウェブレット基底係数
        /// </summary>
        private double[] pk;

        /// <summary>
        /// スケーリング関数係数
        /// </summary>
        private double[] qk;

        /// <summary>
        /// スケーリング関数係数の生成
        /// スケーリング係数の数は与えられたウェブレット係数の数と等しい
        /// 多くの場合で q0 = p(last), q1 = -p(last-1), q2=p(last-2), q3=-p(last-3)とする
        /// last は p の末尾インデックス
        /// </summary>
        private void MakeQk () {
            // Reverses pk and negates every odd position, so q0 = p3, q1 = -p2, q2 = p1 and q3 =
            // -p0 for four coefficients. For haar {a, a} this gives {a, -a}.
            var p = pk;
            qk = new double[p.Length];
            for (int i = 0, k = p.Length - 1; i < p.Length; ++i, --k) {
                qk[i] = p[k] * (i % 2 == 1 ? -1 : 1);
            }
        }

        /// <summary>
        /// 変換処理を特定の範囲だけを MakeTransformPixels で呼び出すデリゲート
        /// </summary>
        /// <param name="pSourceData">処理前のデータの先頭ポインタ </param>
        /// <param name="fw">フィルタ数</param>
        /// <param name="pixelSize">画像サイズ</param>
        /// <param name="pTransformedData">処理後のデータの先頭を指すポインタ</param>
        /// <param name="startIndex">処理を行う先頭のインデックス</param>
        /// <param name="endIndex">処理を行う終端のインデックス</param>
        private delegate void Fwt2DEventHandler (
            [In][Out] IntPtr pSourceData,
            [In] int fw,
            [In] Size pixelSize,
            [Out] IntPtr pTransformedData,
            [In] int startIndex,
            [In] int endIndex
        );

        /// <summary>
        /// 転置処理を特定の範囲だけを Transpose で呼び出すデリゲート
        /// </summary>
        /// <param name="pSourceData">転置する前のデータの先頭ポインタ</param>
        /// <param name="pixelSize">サイズ</param>
        /// <param name="pTransposedData">転置後のデータの先頭を指すポインタ</param>
        /// <param name="startIndex">処理を行う先頭のインデックス</param>
        /// <param name="endIndex">処理を行う終端のインデックス</param>
        private delegate void TransposeEventHandler (
            [In] IntPtr pSourceData,
            [In] Size pixelSize,
            [Out] IntPtr pTransposedData,
            [In] int startIndex,
            [In] int endIndex
        );


        /// <summary>
        /// 転置処理
        /// </summary>
        private TransposeEventHandler OnTranspose;

        /// <summary>
        /// Fwt2Dを特定の範囲(ある一行や一列)だけを MakeTransformPixels で呼び出すデリゲート
        /// </summary>
        private Fwt2DEventHandler OnFwt2D;

        /// <summary>
        /// 逆Fwt2Dを特定の範囲(ある一行や一列)だけを MakeTransformPixels で呼び出すデリゲート
        /// </summary>
        private Fwt2DEventHandler OnIFwt2D;

        /// <summary>
        /// 非同期処理を進めるスレッド
        /// </summary>
        private AoThread thread;

        /// <summary>
        /// ※※※未使用※※※ この処理の進捗数
        /// </summary>
        private int progressCount;

        /// <summary>
        /// 処理中断フラグ
        /// </summary>
        private bool stopped;


        /// <summary>
        /// 非同期処理による進捗指示のあるウェーブレット変換器クラスを初期化する
        /// </summary>
        /// <param name="subThread">実行スレッド</param>
        public WaveletTransform ([In] AoThread subThread) {
            // Keeps the supplied thread for asynchronous progress and clears the stop flag so a
            // fresh instance starts out not stopped.
            thread = subThread;
            progressCount = 0;
            stopped = false;
            // The delegates wrap the handlers so that Transpose and the transform routines can run
            // each index slice asynchronously through BeginInvoke.
            OnTranspose = new TransposeEventHandler (TransposeHandler);
            OnFwt2D = new Fwt2DEventHandler (Fwt2DHandler);
            OnIFwt2D = new Fwt2DEventHandler (IFwt2DHandler);
        }

        /// <summary>
        /// ウェーブレット変換器クラスを初期化する
        /// </summary>
        public WaveletTransform () {
            // No thread is kept here, so this instance has none to report progress through.
            thread = null;
            progressCount = 0;
            stopped = false;
            OnTranspose = new TransposeEventHandler (TransposeHandler);
            OnFwt2D = new Fwt2DEventHandler (Fwt2DHandler);
            OnIFwt2D = new Fwt2DEventHandler (IFwt2DHandler);
        }


        /// <summary>
        /// 該当する画像斜線に対して Split メソッドを実行した際に何回呼び出され、進捗数はいくつになるかを返す
        /// </summary>
        /// <remarks>
        /// <para>Split メソッドは再帰的に内部で同じメソッドが呼び出される</para>
        /// <para>この結果は画像処理ダイアログの進捗表示に使用される</para>
        /// </remarks>
        /// <param name="pixelSize">画像のサイズ</param>
        /// <param name="repeatCount">Split メソッドを再帰的に実行する回数</param>
        /// <returns>処理の進捗件数</returns>
        [SuppressMessage ("Style", "IDE0060:未使用のパラメーターを削除します")]
        public int GetProgressGoalCount ([In][Out] ref Size pixelSize, out int repeatCount) {
            // The filter length sets where halving stops: 4 with the default coefficients and 2
            // with haar.
            var dkn = qk.Length;
            var w = pixelSize.Width;
            var h = pixelSize.Height;
            var smallSide = w < h ? w : h;
            var iDkn = smallSide;
            repeatCount = 0;
            // Counts how many halvings keep the smaller side above the filter length. For 64x32
            // with four coefficients, 32 becomes 16, 8 and then 4, so repeatCount is 3. If the
            // smaller side is not larger than the filter length, repeatCount stays 0.
            if (smallSide > dkn) {
                var n = 0;
                do {
                    iDkn /= two;
                    ++n;
                }
                while (iDkn > dkn);
                repeatCount = n;
            }
            var wk = w;
            var hk = h;
            // Adds width plus height for each level, halving with integer division. For 64x32 with
            // k = 3 the total runs 96, then 96 + 32 + 16 = 144, then 144 + 16 + 8 = 168. A k of 0
            // or 1 returns just w + h.
            var wh = h + w;
            var k = repeatCount;
            if (k >= 2) {
                var j = (uint) (k - 1);
                do {
                    wk /= two;
                    hk /= two;
                    wh += wk + hk;
                    --j;
                }
                while (j != 0);
            }
            // Writes back the size reached at the last level, 16x8 in the example above, so the
            // caller learns the final subband size.
            pixelSize = new Size (wk, hk);
            return wh;
        }

        /// <summary>
        /// 変換元画像の画素を転置して表示できるように転置後の画像データの画素値を取得する
        /// </summary>
        /// <param name="sourceImage">変換元の画像データ</param>
        /// <param name="pixelSize">画像サイズ</param>
        /// <param name="transposedImage">変換後の画像データ</param>
        public unsafe void Transpose ([In] double* sourceImage, [In] Size pixelSize, [Out] double* transposedImage) {
            // Index ranges are inclusive, so the last index is nData - 1.
            var nData = pixelSize.Width * pixelSize.Height;
            // When the shared check reports a single task is enough, the whole range runs
            // synchronously on the calling thread.
            if (DaldeRex.General.CheckSingleTask (parallelTaskCount, nData)) {
                var pSource = new IntPtr (sourceImage);
                var pTransposed = new IntPtr (transposedImage);
                TransposeHandler (pSource, pixelSize, pTransposed, 0, nData - 1);
            } else {
                var results = new IAsyncResult[parallelTaskCount];
                for (var i = 0; i < parallelTaskCount; ++i) {
                    var startIndex = 0;
                    // The helper returns the inclusive end index of slice i and outputs its start
                    // index, so each task covers a separate part of the data.
                    var endIndex = General.CalcParallelTaskIndex (parallelTaskCount, nData, i, out startIndex);
                    var pSource = new IntPtr (sourceImage);
                    var pTransposed = new IntPtr (transposedImage);
                    results[i] = OnTranspose.BeginInvoke (pSource, pixelSize, pTransposed, startIndex, endIndex, null, null);
                }
                // EndInvoke is called for every slice, so transposedImage is fully written before
                // Transpose returns.
                for (var i = 0; i < parallelTaskCount; ++i) OnTranspose.EndInvoke (results[i]);
            }
        }

        /// <summary>
        /// デフォルトのウェブレット係数を作成する
        /// </summary>
        public void MakeDefaultSequences () {
            // Shares the static Daubechies array instead of copying it, then derives qk from it.
            pk = daubechies2;
            MakeQk ();
        }

        /// <summary>
        /// Haarウェブレット係数を作成する
        /// </summary>
        public void MakeHaarSequences () {
            // Shares the static haar array, which has two coefficients, so qk also has two.
            pk = haar;
            MakeQk ();
        }


        /// <summary>
        /// 静的コンストラクタ
        /// </summary>
        static WaveletTransform () {
            // Both coefficients are sqrt(0.5), so their squares sum to 1.
            haar = new double[2] { Math.Sqrt (0.5), Math.Sqrt (0.5) };
            daubechies2 = new double[4] {
                0.48296291314453,
                0.83651630373781,
                0.22414386804201,
                -0.12940952255126,
            };
            // The processor count sets how many slices the parallel paths create.
            parallelTaskCount = Environment.ProcessorCount;
        }


        /// <summary>
        /// 内部で値を初期化する時に使用するデフォルト値
        /// </summary>
        /// <remarks>
        /// <para>データから取得する場合や値を計算する必要がある場合はこの値を使用していない</para>
        /// </remarks>
        private abstract class PrivateDefault
        {
            /// <summary>
            /// ※※※未使用※※※ この処理の進捗数
            /// </summary>
            public const int progressCount = 0;
            /// <summary>
            /// 処理中断フラグ
            /// </summary>
            public const bool stopped = false;
        }
    }
}
