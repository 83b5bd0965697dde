/*
 * Declares private delegate signatures for array kernels used in algebra, filtering, template
 * matching and resampling, and implements iterative linear solvers on top of helpers such as
 * Transpose, MultiplyVector, Subtract, Add and InnerProduct. Matrices are passed as flat double
 * arrays, with their shape given separately as a Size. Each kernel signature takes startIndex and
 * endIndex, so one call fills only part of its output array. Each solver iteration forms new
 * vectors from a residual, takes a step length from two inner products, and updates the estimate.
 */
using Caldafen.Image;
using Caldafen.SignalProcess;
using System;
using System.Drawing;
using System.Numerics;
using System.Runtime.InteropServices;
namespace Caldafen.SignalProcess
{
    /// <summary>
    /// 提供各種信號處理算法。
    /// </summary>
    public abstract partial class Algorithm
    {
        #region Algebra
        /// <summary>
        /// Each kernel signature below writes into a caller-supplied [Out] array and limits itself
        /// to the index slice given by startIndex and endIndex, so several calls can split one
        /// output between them.
        /// </summary>
        private delegate void AddWithCoefficientEventHandler([In] double[] x, [In] double a, [In] double[] y, [Out] double[] z, [In] int startIndex, [In] int endIndex);

        private delegate void ConstantOperationEventHandler([In] double[] a, [In] double c, [Out] double[] ac, [In] int startIndex, [In] int endIndex);

        private delegate double InnerProductEventHandler([In] double[] x, [In] double[] y, [In] int startIndex, [In] int endIndex);

        private delegate void MatrixOperationEventHandler([In] double[] x, [In] double[] y, [Out] double[] z, [In] int startIndex, [In] int endIndex);

        /// <summary>
        /// The operand shapes arrive as Size values because the flat arrays carry no dimensions of
        /// their own.
        /// </summary>
        private delegate void MultiplyEventHandler([In] double[] x, [In] Size xSize, [In] double[] y, [In] Size ySize, [Out] double[] xy, [In] int startIndex, [In] int endIndex);

        private delegate void MultiplyVectorEventHandler([In] double[] a, [In] double[] x, [Out] double[] ax, [In] int startIndex, [In] int endIndex);

        private delegate void ToSymmetricEventHandler([In] double[] ab, [In] Size abSize, [Out] double[] symmetricAb, [In] int startIndex, [In] int endIndex);

        private delegate void ToSymmetricInIsolationEventHandler([In] double[] a, [In] double[] b, [Out] double[] symmetricAb, [In] int startIndex, [In] int endIndex);

        private delegate void TransposeEventHandler([In] double[] a, [Out] double[] aT, [In] Size matrixSize, [In] int startIndex, [In] int endIndex);
        /// <summary>
        /// 對形狀為 N✕N 的方程組矩陣及其資料陣列應用雙共軛梯度法。
        /// </summary>
        /// <param name="a">
        /// 以 N✕N 的矩陣，成為一個形狀為 N 的陣列。<para/>
        /// 因為是多線程函數，所以必須輸入一個一維陣列，不能是二維。
        /// </param>
        /// <param name="b">等號右側的陣列。</param>
        /// <param name="x0">首次估算的 x 陣列值，通常取隨機值作為首次估算陣列。</param>
        /// <param name="iterationCount">反覆運算次數。</param>
        /// <returns></returns>
        public static double[] BiconjugateGradientMethod([In] double[] a, [In] double[] b, [In] double[] x0, [In] int iterationCount)
        {
            // The system is taken as square, with N from b's length, so a must hold N times N
            // entries.
            var size = new Size(b.Length, b.Length);
            // Aᵀ is built once, before any iteration, because every shadow update needs Aᵀ times
            // the shadow direction.
            var aT = Transpose(a, size);
            var ax0 = MultiplyVector(a, x0);
            var r = Subtract(b, ax0);
            var rr = r;
            // p is an element-wise copy of r, so it is a separate array that starts with the same
            // values; rr, by contrast, refers to the same array as r.
            var p = new double[r.Length];
            for (int i = 0; i < r.Length; i++)
                p[i] = r[i];
            var pp = p;
            GC.Collect();
            // On this first step the direction equals r, so A·r here has the same values as A·p.
            var pAp = MultiplyVector(a, r);
            var ppTr = InnerProduct(r, p);
            // The step length is α = (r·p)/(p·Ap); if p·Ap is zero, double division gives infinity
            // or NaN, and that spreads into x.
            var αk = ppTr / InnerProduct(p, pAp);
            var x = Add(x0, αk, r);
            var minusαk = -αk;
            var rkp1 = Add(r, minusαk, pAp);
            var pAtp = MultiplyVector(aT, p);
            // The shadow residual moves by −α times Aᵀ applied to the shadow direction, alongside
            // the residual update above it.
            var ppkp1 = Add(p, minusαk, pAtp);
            // With iterationCount of 1 or less, only the initial step above runs; otherwise the
            // loop adds iterationCount − 1 further steps, so 5 gives 5 steps in all.
            if (1 < iterationCount)
                for (int k = 1; k < iterationCount; k++)
                {
                    // β divides the new residual pair's inner product by the previous one held in
                    // ppTr; ppTr is overwritten only after β is formed, so this order must stay.
                    var βk = InnerProduct(rkp1, ppkp1) / ppTr;
                    // From here on, rr and pp act as the search and shadow directions, each
                    // extended by β times its previous value.
                    rr = Add(rkp1, βk, rr);
                    pp = Add(ppkp1, βk, pp);
                    GC.Collect();
                    pAp = MultiplyVector(a, rr);
                    ppTr = InnerProduct(rkp1, ppkp1);
                    αk = ppTr / InnerProduct(pp, pAp);
                    x = Add(x, αk, rr);
                    minusαk = -αk;
                    rkp1 = Add(rkp1, minusαk, pAp);
                    pAtp = MultiplyVector(aT, pp);
                    ppkp1 = Add(ppkp1, minusαk, pAtp);
                }
            return x;
        }
        /// <summary>
        /// <para>利用最陡下降法求下一組估算陣列值。</para>
        /// <para>根據 2024 年 10 月 25 日演講資料修改。</para>
        /// </summary>
        /// <param name="b">代表觀測值的陣列。</param>
        /// <param name="x0">亦即前一組 x 陣列值。</param>
        /// <param name="OnAxHandler">以 A 矩陣與 x 陣列相乘的自定義公式。</param>
        /// <param name="OnATxHandler">以 A 的轉置矩陣與 x 陣列相乘的自定義公式。</param>
        /// <returns></returns>
        /// <exception cref="RankException"></exception>
        public static double[] SteepestDescentMethod([In] double[] b, [In] double[] x0, [In] AxEventHandler OnAxHandler, [In] AxEventHandler OnATxHandler, [In] int iterationCount)
        {
            // OnAxHandler stands in for the matrix, so A itself need not be stored; it is called
            // once for the starting residual and once per iteration.
            var Axk = OnAxHandler.Invoke(x0);
            var rk = Subtract(b, Axk);
            var xkp1 = x0;
            // If iterationCount is zero or negative, the method returns x0 unchanged.
            if (0 < iterationCount)
                for (int i = iterationCount; i > 0; i--)
                {
                    GC.Collect();
                    var kpTkp = InnerProduct(rk, rk);
                    var Akp = OnAxHandler.Invoke(rk);
                    // The exact line-search step (r·r)/(r·Ar) is scaled by 0.3; for example, r·r =
                    // 10 and r·Ar = 5 give 2 × 0.3 = 0.6.
                    var αkp = kpTkp / InnerProduct(rk, Akp) * 0.3;
                    xkp1 = Add(xkp1, αkp, rk);
                    // Updating r by −α·Ar keeps it equal to b − Ax when A is linear, without
                    // another product.
                    rk = Add(rk, -αkp, Akp);
                }
            return xkp1;
        }
        /// <summary>
        /// 需先設定好矩陣 A 與觀測值陣列 b，才能呼叫此函數。
        /// </summary>
        /// <param name="b">代表觀測值的陣列。</param>
        /// <param name="x0">亦即前一組 x 陣列值。</param>
        /// <returns></returns>
        /// <exception cref="RankException"></exception>
        public static double[] SteepestDescentMethod([In] double[] a, [In] double[] b, [In] double[] x0, [In] int iterationCount)
        {
            // This runs the same loop as the handler overload, with A given as a flat array and
            // applied through MultiplyVector.
            var i = 0;
            var Axk = MultiplyVector(a, x0);
            var rk = Subtract(b, Axk);
            var xkp1 = x0;
            if (0 < iterationCount)
                for (i = iterationCount; i > 0; i--)
                {
                    GC.Collect();
                    var kpTkp = (double)InnerProduct(rk, rk);
                    var Akp = MultiplyVector(a, rk);
                    var αkp = kpTkp / InnerProduct(rk, Akp) * 0.3;
                    xkp1 = Add(xkp1, αkp, rk);
                    rk = Add(rk, -αkp, Akp);
                }
            return xkp1;
        }

        #endregion
        #region Optimization
        /// <summary>
        /// The labels take the values 0, 1 and 2 in declaration order.
        /// </summary>
        private enum SimplexOrder
        {
            best,//覆蓋到不好的點之效果。
            worse,//覆蓋到最差的點之效果。
            worst//覆蓋到自己身上之效果。
        }
        #endregion
        #region Filtering
        #region Moving Average
        private delegate void MovingAverageEventHandler([In] double[] dataSeries, [Out] double[] smoothedSeries, [In] int windowWidth, [In] int startIndex, [In] int endIndex);
        #endregion
        #region Epsilon Filter
        private delegate void EpsilonFilterEventHandler([In] double epsilon, [In] double[] dataSeries, [In] double[] mask, [Out] double[] smoothedSeries, [In] int startIndex, [In] int endIndex);
        #endregion
        #region NL-means Filter
        private delegate void NlMeansFilterEventHandler([In] double[] dataSeries, [Out] double[] smoothedSeries,
            [In] int comparisonWindowWidth, [In] int refWindowWidth, [In] double coefficient, [In] int startIndex, [In] int endIndex);

        private delegate void VarianceProfileEventHandler([In] double[] dataSeries, [In] int windowWidth, [Out] double[] varianceProfile, [In] int startIndex, [In] int endIndex);
        #endregion
        #endregion
        #region Template Matching
        private delegate void NccEventHandler([In] double[] templateProfile, [In] double[] profile, [Out] double[] nccProfile, [In] int startIndex, [In] int endIndex);
        #endregion
        #region Resampling
        /// <summary>
        /// The partial variants add start offsets and lengths for the source or target series, next
        /// to the slice bounds.
        /// </summary>
        private delegate void ScaleDataSeriesBothPartiallyEventHandler([In] InterpolatingMethod method, [In] double[] series, [In] int startIndexOfSeries, [In] int seriesLength,
            [Out] double[] scaledSeries, [In] int startIndexOfScaledSeries, [In] int scaledSeriesLength, [In] int startIndex, [In] int endIndex);

        private delegate void ScaleDataSeriesEventHandler([In] InterpolatingMethod method, [In] double[] series, [Out] double[] scaledSeries, [In] int startIndex, [In] int endIndex);

        private delegate void ScaleDataSeriesPartiallyEventHandler([In] InterpolatingMethod method, [In] double[] series, [Out] double[] scaledSeries, [In] int startIndexOfSeries, [In] int seriesLength, [In] int startIndex, [In] int endIndex);

        private delegate void ScaleImageEventHandler([In] InterpolatingMethod method, [In] SimpleImage image, [Out] SimpleImage scaledImage, [In] int startIndex, [In] int endIndex);
        #endregion
    }
}
