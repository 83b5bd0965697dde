/*
 * Numeric routines over double arrays: non-local-means filtering, per-sample variance profiles,
 * NCC and zero-mean NCC template matching with a fractional peak position, linear and circular
 * convolution, element-wise vector arithmetic, operations on matrices flattened row by row, and a
 * Jacobi eigen solver for symmetric matrices. Most public methods follow one pattern: allocate the
 * result, then either compute it in a single call or split the index range into parallelTaskCount
 * pieces with General.CalcParallelTaskIndex. Each piece is started through a delegate's
 * BeginInvoke, and every piece is awaited with EndInvoke before returning. The static
 * parallelTaskCount is read by every method, and the parallel tasks share their input and output
 * arrays.
 */
using DaldeRex;
using System;
using System.Drawing;
using System.Numerics;
using System.Runtime.InteropServices;

namespace Caldafen.SignalProcess
{
    /// <summary>
    /// 算法实现库。
    /// </summary>
    public abstract partial class Algorithm
    {
        /// <summary>
        /// 非局部均值滤波算法（Non local means filter）。
        /// </summary>
        /// <param name="runSingleThread">是否使用单线程执行任务。</param>
        /// <param name="dataSeries">输入数据。</param>
        /// <param name="comparisonWindowWidth">相似性比较窗口的半宽度。</param>
        /// <param name="windowWidth">窗口的半宽度（两边）。</param>
        /// <param name="variance">方差。</param>
        /// <param name="varianceCoefficient">方差系数。</param>
        public static double[] NlMeansFilterByRingBuffer(
            [In][MarshalAs(UnmanagedType.U1)] bool runSingleThread,
            [In] double[] dataSeries,
            [In] int comparisonWindowWidth,
            [In] int windowWidth,
            [In] double variance,
            [In] double varianceCoefficient)
        {
            // The array named index receives the filtered values. It is allocated here and filled
            // in place by the handler or by the parallel tasks.
            int count = dataSeries.Length;
            double[] index = new double[count];
            // Both variance terms fold into one negative weight factor that is passed to the
            // handler. For example, variance 2 and varianceCoefficient 0.5 give -1 / (2 * 0.5) =
            // -1.0. A zero product gives negative infinity; the five-argument overload returns
            // early when the estimated variance is zero.
            double coefficient = -1.0 / (variance * varianceCoefficient);

            // This overload does not consult General.CheckSingleTask. The caller's flag alone
            // picks the path, even for very short input.
            if (runSingleThread)
            {
                // The single-thread call passes the last index, count - 1, as its final bound, so
                // the whole series is handled in one call.
                NlMeansFilterByRingBufferHandler(dataSeries, index,
                    comparisonWindowWidth, windowWidth, coefficient,
                    0, count - 1);
            }
            else
            {
                //线程池。
                IAsyncResult[] iARs = new IAsyncResult[parallelTaskCount];

                // Each pass asks General.CalcParallelTaskIndex for a length and, through the out
                // parameter, a start, then queues the handler delegate with that range. All tasks
                // read dataSeries and write into the same index array.
                for (int i = 0; i < parallelTaskCount; i++)
                {
                    int start;
                    int length = General.CalcParallelTaskIndex(parallelTaskCount, count, i, out start);
                    iARs[i] = OnNlMeansFilterByRingBuffer.BeginInvoke(dataSeries, index,
                        comparisonWindowWidth, windowWidth,
                        coefficient, start, length,
                        null, null);
                }

                // EndInvoke blocks until each queued task has finished. The returned array is
                // therefore complete only because of this wait.
                for (int i = 0; i < parallelTaskCount; i++)
                    OnNlMeansFilterByRingBuffer.EndInvoke(iARs[i]);
            }

            return index;
        }

        /// <summary>
        /// 非局部均值滤波算法（Non local means filter）。
        /// </summary>
        /// <param name="runSingleThread">是否使用单线程执行任务。</param>
        /// <param name="dataSeries">输入数据。</param>
        /// <param name="comparisonWindowWidth">相似性比较窗口的半宽度。</param>
        /// <param name="windowWidth">窗口的半宽度（两边）。</param>
        /// <param name="varianceCoefficient">方差系数。</param>
        public static double[] NlMeansFilterByRingBuffer(
            [In][MarshalAs(UnmanagedType.U1)] bool runSingleThread,
            [In] double[] dataSeries,
            [In] int comparisonWindowWidth,
            [In] int windowWidth,
            [In] double varianceCoefficient)
        {
            // The variance is estimated from the data itself using the comparison window width,
            // then forwarded to the six-argument overload.
            double variance = VarianceForNlMeansFilter(dataSeries, comparisonWindowWidth);
            // A zero variance would make the weight factor -1 / 0. In that case the input is
            // returned unchanged, copied into a new array of the same length, instead of being
            // filtered.
            if (variance == 0)
            {
                double[] noiseLess = new double[dataSeries.Length];
                General.CopyArray(dataSeries, noiseLess);
                return noiseLess;
            }

            // Both branches return a newly allocated array, so callers never get dataSeries itself
            // back.
            return NlMeansFilterByRingBuffer(runSingleThread,
                dataSeries, comparisonWindowWidth, windowWidth,
                variance, varianceCoefficient);
        }

        /// <summary>
        /// 方差多维数组计算方法（缓冲区非循环队列, 基于方差多维数组, 没有求积分）。
        /// </summary>
        /// <param name="dataSeries">输入数据。</param>
        /// <param name="windowWidth">窗口的半宽度（两边）。</param>
        public static double[] VarianceProfile(
            [In] double[] dataSeries,
            [In] int windowWidth)
        {
            // The profile holds one value per input sample.
            int length = dataSeries.Length;
            double[] profile = new double[length];

            // General.CheckSingleTask decides from parallelTaskCount and the length whether the
            // work stays on the calling thread.
            if (General.CheckSingleTask(parallelTaskCount, length))
            {
                // The single call covers indexes 0 through length - 1, passing the last index
                // rather than a count.
                VarianceProfileHandler(dataSeries, windowWidth, profile, 0, length - 1);
            }
            else
            {
                //线程池。
                IAsyncResult[] iARs = new IAsyncResult[parallelTaskCount];

                // Each task gets its own start and count from General.CalcParallelTaskIndex and
                // writes into the shared profile array.
                for (int i = 0; i < parallelTaskCount; i++)
                {
                    int start;
                    int count = General.CalcParallelTaskIndex(parallelTaskCount, length, i, out start);

                    iARs[i] = OnVarianceProfile.BeginInvoke(dataSeries, windowWidth, profile,
                        start, count, null, null);
                }

                // Waiting on every task is what makes the profile complete before it is returned.
                for (int i = 0; i < parallelTaskCount; i++)
                    OnVarianceProfile.EndInvoke(iARs[i]);
            }

            return profile;
        }

        /// <summary>
        /// 方差多维数组计算方法（缓冲区循环队列, 基于方差多维数组, 没有求积分）。
        /// </summary>
        /// <param name="dataSeries">输入数据。</param>
        /// <param name="windowWidth">窗口的半宽度（两边）。</param>
        public static double[] VarianceProfileByRingBuffer(
            [In] double[] dataSeries,
            [In] int windowWidth)
        {
            // This uses the same single-or-split dispatch as VarianceProfile, but the work goes to
            // the ring-buffer handler and its delegate.
            int length = dataSeries.Length;
            double[] profile = new double[length];

            if (General.CheckSingleTask(parallelTaskCount, length))
            {
                // Like the other single-task paths, the last index, length - 1, is passed as the
                // end bound.
                VarianceProfileByRingBufferHandler(dataSeries, windowWidth, profile, 0, length - 1);
            }
            else
            {
                //线程池。
                IAsyncResult[] iARs = new IAsyncResult[parallelTaskCount];

                for (int i = 0; i < parallelTaskCount; i++)
                {
                    int start;
                    int count = General.CalcParallelTaskIndex(parallelTaskCount, length, i, out start);

                    // The profile array is shared by all tasks; each task is given its own start
                    // and count.
                    iARs[i] = OnVarianceProfileByRingBuffer.BeginInvoke(dataSeries, windowWidth, profile,
                        start, count, null, null);
                }

                // Every task must finish before the profile is returned.
                for (int i = 0; i < parallelTaskCount; i++)
                    OnVarianceProfileByRingBuffer.EndInvoke(iARs[i]);
            }

            return profile;
        }

        /// <summary>
        /// 归一化协方差值算法（NCC），计算给定方差多向数组的插值整数偏移量。
        /// </summary>
        /// <param name="templateProfile">模板方差多维数组。</param>
        /// <param name="profile">待测方差多维数组。</param>
        /// <param name="location">最大NCC值插值整数偏移量。</param>
        /// <returns>数据窗口偏移量集。</returns>
        public static double[] Ncc(
            [In] double[] templateProfile,
            [In] double[] profile,
            out double location)
        {
            //循环计算方差多位数组的NCC值。
            double[] nccValues = new double[profile.Length - templateProfile.Length + 1];
            // There is one score for each offset at which the whole template fits inside profile.
            // For example, a profile of 10 and a template of 4 give 10 - 4 + 1 = 7 scores, for
            // offsets 0 to 6.
            int nccCount = nccValues.Length;
            if (General.CheckSingleTask(parallelTaskCount, nccCount))
            {
                // Each offset is scored independently by the three-argument Ncc, so scores can be
                // computed in any order or split across tasks.
                for (int i = 0; i < nccCount; i++)
                    nccValues[i] = Ncc(templateProfile, i, profile);
            }
            else
            {
                //线程池。
                IAsyncResult[] iARs = new IAsyncResult[parallelTaskCount];

                // Tasks divide the range of offsets, not the samples. Each task writes its own
                // scores into the shared nccValues array.
                for (int i = 0; i < parallelTaskCount; i++)
                {
                    int start;
                    int count = General.CalcParallelTaskIndex(parallelTaskCount, nccCount, i, out start);
                    iARs[i] = OnNcc.BeginInvoke(templateProfile, profile, nccValues,
                        start, count, null, null);
                }

                // The peak search below reads every score, so all tasks must have finished first.
                for (int i = 0; i < parallelTaskCount; i++)
                    OnNcc.EndInvoke(iARs[i]);
            }

            //计算NCC最大值插值偏移量。
            var rangeNcc = General.GetMinAndMaxValues(nccValues);
            // i1 will hold the index of the best score, and i2 and i3 the indexes of its two
            // neighbours.
            int i1 = 0, i2 = 0, i3 = 0;
            // The scan stops at the first score equal to the maximum, so ties resolve to the
            // smallest offset. The test is exact equality; if nothing matches, i1 stays 0.
            for (int i = 0; i < nccValues.Length; i++)
            {
                if (nccValues[i] == rangeNcc.Upper)
                {
                    i1 = i;
                    break;
                }
            }
            // The neighbours i1 - 1 and i1 + 1 go through General.MirrorIndex with nccCount before
            // they index nccValues. Without that mapping, a peak at offset 0 or nccCount - 1 would
            // put one neighbour outside the array.
            i2 = General.MirrorIndex(i1 - 1, nccCount);
            i3 = General.MirrorIndex(i1 + 1, nccCount);
            // Each neighbour score is shifted by nccRRange.Upper before the interpolation formula
            // uses it.
            double num = nccRRange.Upper + nccValues[i2];
            double num2 = nccRRange.Upper + nccValues[i3];
            // The fractional peak is i1 plus (num2 - num) divided by the shifted sum of the peak
            // and both neighbours. When the two neighbours score equally, the numerator is zero
            // and location equals i1 exactly.
            location = (num2 - num) / (nccRRange.Upper + nccValues[i1] + num + num2) + i1;

            // The whole score curve is returned, while the interpolated peak goes out through
            // location.
            return nccValues;
        }

        /// <summary>
        /// 归一化协方差值算法（NCC），求指定位置的归一化系数。
        /// </summary>
        /// <param name="templateProfile">模板方差多向数组。</param>
        /// <param name="location">计算目标在待测方差数组的位置索引。</param>
        /// <param name="profile">待测方差数组。</param>
        /// <returns>计算目标在待测方差数组的归一化系数。</returns>
        public static double Ncc(
            [In] double[] templateProfile,
            [In] int location,
            [In] double[] profile)
        {
            // sum1 accumulates the cross products, sum2 the window's energy and sum3 the
            // template's energy.
            double sum1 = 0;
            double sum2 = 0, sum3 = 0;
            double T1, T2;

            // The window compared is profile[location] through profile[location +
            // templateProfile.Length - 1], so location must leave room for the whole template.
            for (int i = 0; i < templateProfile.Length; i++)
            {
                T1 = templateProfile[i];
                T2 = profile[i + location];

                sum1 += T2 * T1;
                sum2 += T2 * T2;
                sum3 += T1 * T1;
            }

            // The score is the cosine of the angle between template and window, so it lies between
            // -1 and 1. For example, template [1, 2] against window [2, 4] gives 10 / sqrt(5 * 20)
            // = 1.
            double num = Math.Sqrt(sum3 * sum2);
            // An all-zero template or window, or an empty template, gives a zero denominator.
            // Returning 0 keeps NaN out of the scores that the peak search compares.
            if (num == 0)
                return 0;

            return sum1 / num;
        }

        /// <summary>
        /// 零均值归一化协方差值算法（ZN-CCNCC），计算给定方差多向数组的插值整数偏移量。
        /// </summary>
        /// <param name="templateProfile">模板方差多维数组。</param>
        /// <param name="profile">待测方差多维数组。</param>
        /// <param name="location">最大NCC值插值整数偏移量。</param>
        /// <returns>数据窗口偏移量集。</returns>
        public static double[] ZNcc(
            [In] double[] templateProfile,
            [In] double[] profile,
            out double location)
        {
            //循环计算方差多位数组的NCC值。
            double[] nccValues = new double[profile.Length - templateProfile.Length + 1];
            // Scores are laid out as in Ncc: one per offset at which the template fits, each
            // filled by the three-argument ZNcc.
            int nccCount = nccValues.Length;
            if (General.CheckSingleTask(parallelTaskCount, nccCount))
            {
                for (int i = 0; i < nccCount; i++)
                    nccValues[i] = ZNcc(templateProfile, i, profile);
            }
            else
            {
                //线程池。
                IAsyncResult[] iARs = new IAsyncResult[parallelTaskCount];

                // Tasks split the offset range and write into the shared nccValues array.
                for (int i = 0; i < parallelTaskCount; i++)
                {
                    int start;
                    int count = General.CalcParallelTaskIndex(parallelTaskCount, nccCount, i, out start);
                    iARs[i] = OnZNcc.BeginInvoke(templateProfile, profile, nccValues,
                        start, count, null, null);
                }

                for (int i = 0; i < parallelTaskCount; i++)
                    OnZNcc.EndInvoke(iARs[i]);
            }

            //计算NCC最大值插值偏移量。
            var rangeNcc = General.GetMinAndMaxValues(nccValues);
            int i1 = 0, i2 = 0, i3 = 0;
            // As in Ncc, the first maximum wins a tie, and i1 stays 0 if the exact comparison
            // finds nothing.
            for (int i = 0; i < nccValues.Length; i++)
            {
                if (nccValues[i] == rangeNcc.Upper)
                {
                    i1 = i;
                    break;
                }
            }
            i2 = General.MirrorIndex(i1 - 1, nccCount);
            i3 = General.MirrorIndex(i1 + 1, nccCount);
            double num = nccRRange.Upper + nccValues[i2];
            double num2 = nccRRange.Upper + nccValues[i3];
            // The interpolation uses the same formula as Ncc: equal neighbours leave location
            // exactly at i1.
            location = (num2 - num) / (nccRRange.Upper + nccValues[i1] + num + num2) + i1;

            return nccValues;
        }

        /// <summary>
        /// 零均值归一化协方差值算法（ZN-CCNCC），求指定位置的归一化系数。
        /// </summary>
        /// <param name="templateProfile">模板方差多向数组。</param>
        /// <param name="location">计算目标在待测方差数组的位置索引。</param>
        /// <param name="profile">待测方差数组。</param>
        /// <returns>计算目标在待测方差数组的归一化系数。</returns>
        public static double ZNcc(
            [In] double[] templateProfile,
            [In] int location,
            [In] double[] profile)
        {
            // The first pass finds both means and the second subtracts them. The score therefore
            // ignores a constant offset between template and window.
            int count = templateProfile.Length;
            double sum1 = 0, sum2 = 0;
            for (int i = 0; i < count; i++)
            {
                sum1 += templateProfile[i];
                sum2 += profile[i + location];
            }

            double num, num2;
            double num3 = 0, num4 = 0, num5 = 0;
            double doubleCount = count;
            // For an empty template both means are 0 / 0 = NaN. The second loop then does nothing,
            // the denominator is 0, and the method returns 0.
            double avg1 = sum1 / doubleCount;
            double avg2 = sum2 / doubleCount;
            for (int i = 0; i < count; i++)
            {
                num = templateProfile[i] - avg1;
                num2 = profile[i + location] - avg2;

                num3 += num2 * num;
                num4 += num2 * num2;
                num5 += num * num;
            }

            // This is the Pearson correlation of template and window. For example, template [1, 2,
            // 3] against window [5, 7, 9] has deviations [-1, 0, 1] and [-2, 0, 2], giving 4 /
            // sqrt(2 * 8) = 1. Plain Ncc scores the same pair 46 / sqrt(14 * 155), about 0.988.
            num = Math.Sqrt(num5 * num4);
            // A flat template or flat window has zero deviation, so 0 is returned instead of NaN.
            if (num == 0)
                return 0;

            return num3 / num;
        }

        /// <summary>
        /// 卷积算法（Convolution）。
        /// </summary>
        /// <param name="f">脉冲响应函数。</param>
        /// <param name="g">输入信号函数。</param>
        /// <returns>卷积积分结果。</returns>
        public static double[] Convolution(
            [In] double[] f,
            [In] double[] g)
        {
            int fCount = f.Length;
            int gCount = g.Length;
            // The output has f's length, so the part of the full convolution beyond fCount - 1 is
            // dropped.
            double[] o = new double[fCount];
            Array.Clear(o, 0, fCount);

            double fp;
            for (int fi = 0; fi < fCount; fi++)
            {
                fp = f[fi];
                int ci = gCount;
                // When g shifted by fi would run past the output, only fCount - fi terms are
                // added.
                if (fi + gCount >= fCount)
                    ci = fCount - fi;
                for (int gi = 0; gi < ci; gi++)
                {
                    // Each f sample adds a scaled copy of g starting at its own position. For
                    // example, f = [1, 2, 3] and g = [1, 1] give o = [1, 1 + 2, 2 + 3] = [1, 3,
                    // 5].
                    o[gi + fi] += g[gi] * fp;
                }
            }

            return o;
        }

        /// <summary>
        /// 求基于脉冲响应函数循环位移的互相关系数。
        /// </summary>
        /// <param name="f">脉冲响应函数。</param>
        /// <param name="g">输入信号函数。</param>
        /// <param name="index">移动的索引。</param>
        /// <returns>移动后的互相关系数。</returns>
        public static double RotateConvolution(
            [In] double[] f,
            [In] double[] g,
            [In] int index)
        {
            int fCount = f.Length;
            int gCount = g.Length;
            double result = 0;
            double fp;
            // rota starts at index and drops by one per f sample, so term fi pairs f[fi] with g at
            // index - fi.
            int rota = index;
            int correlationMaxIndex = gCount - 1;
            int calculatedIndex;

            for (int fi = 0; fi < fCount; fi++)
            {
                fp = f[fi];
                calculatedIndex = rota;

                // A negative index wraps once by adding gCount. For example, gCount 4, index 1 and
                // fCount 3 read g[1], g[0] and then g[3]. This needs index below gCount and index
                // - (fCount - 1) no lower than -gCount.
                if (rota < 0)
                    calculatedIndex = gCount + rota;

                // The sum built is f[fi] * g[(index - fi) mod gCount] over all fi.
                result = g[calculatedIndex] * fp + result;

                rota--;
            }

            return result;
        }

        /// <summary>
        /// 求基于脉冲响应函数循环位移的互相关系数。
        /// </summary>
        /// <param name="f">脉冲响应函数。</param>
        /// <param name="g">输入信号函数。</param>
        /// <returns>循环位移后的互相关系数。</returns>
        public static double[] RotateConvolution(
            [In] double[] f,
            [In] double[] g)
        {
            int fCount = f.Length;
            int gCount = g.Length;
            // There is one circular sum per position of f; positions wrap on fCount rather than on
            // gCount.
            double[] result = new double[fCount];
            Array.Clear(result, 0, fCount);

            int rota;
            int minusLength = -fCount;
            int correlationMaxIndex = gCount - 1;
            double fp;
            int calculatedIndex;
            // gStartIndex falls to -fi on each outer pass, so gStartIndex + rota starts at g index
            // 0 while rota starts at fi.
            int gStartIndex = 0;

            for (int fi = 0; fi < fCount; fi++)
            {
                fp = f[fi];
                rota = fi;

                //遍历gCount。
                if (0 < gCount)
                {
                    do
                    {
                        //计算索引。
                        calculatedIndex = rota;
                        // Position fi + j is wrapped by subtracting fCount once, which only maps
                        // positions below 2 * fCount. For example, fCount 3, gCount 2 and fi 2 add
                        // f[2] * g[0] to result[2] and f[2] * g[1] to result[0].
                        if (rota >= fCount)
                            calculatedIndex = minusLength + rota;

                        //互相关系数求和。
                        result[calculatedIndex] = g[gStartIndex + rota] * fp + result[calculatedIndex];
                        // The loop ends when the g index reaches gCount, so each outer pass adds
                        // gCount products.
                        rota++;
                    } while (gStartIndex + rota < gCount);
                }

                gStartIndex--;
            }

            return result;
        }

        /// <summary>
        /// 求一维正实数数组的欧几里得范数。
        /// </summary>
        /// <param name="a">数组。</param>
        /// <returns>一维数据模长。</returns>
        public static double SquareNorm(
            [In] double[] a)
        {
            // This returns the square root of the sum of squares, the Euclidean length. For
            // example, [3, 4] gives 5, and an empty array gives 0. Negative entries square to
            // positive values like any others.
            double sum = 0;
            int count = a.Length;
            double item;

            for (int i = 0; i < count; i++)
            {
                item = a[i];
                sum = item * item + sum;
            }

            return Math.Sqrt(sum);
        }

        /// <summary>
        /// 两个一维数组对应相乘并求和。
        /// </summary>
        /// <param name="x">数组。</param>
        /// <param name="y">数组。</param>
        /// <returns>一维数组内积和。</returns>
        public static double InnerProduct(
            [In] double[] x,
            [In] double[] y)
        {
            // The length comes from x, so y must be at least as long.
            int length = x.Length;

            if (General.CheckSingleTask(parallelTaskCount, length))
            {
                double returnValue = 0;

                for (int i = 0; i <= length - 1; i++)
                {
                    returnValue = x[i] * y[i] + returnValue;
                }

                return returnValue;
            }

            //线程池。
            IAsyncResult[] iARs = new IAsyncResult[parallelTaskCount];

            // Each task returns its own partial sum through its delegate rather than writing to a
            // shared array.
            for (int i = 0; i < parallelTaskCount; i++)
            {
                int start;
                int count = General.CalcParallelTaskIndex(parallelTaskCount, length, i, out start);
                iARs[i] = OnInnerProduct.BeginInvoke(x, y, start, count, null, null);
            }

            // Partial sums are added in task order. Because this groups the additions differently
            // from the single loop, the last digits of the result can differ between the two
            // paths.
            double m = 0;
            for (int i = 0; i < parallelTaskCount; i++)
                m = OnInnerProduct.EndInvoke(iARs[i]) + m;

            return m;
        }

        /// <summary>
        /// 一维矩阵减法。
        /// </summary>
        /// <param name="x">第一个操作数。</param>
        /// <param name="y">第二个操作数。</param>
        /// <returns>一维矩阵相减后的结果数组。</returns>
        public static double[] Subtract(
            [In] double[] x,
            [In] double[] y)
        {
            // The length comes from x; y must have at least as many entries.
            int length = x.Length;

            double[] result = new double[length];

            if (General.CheckSingleTask(parallelTaskCount, length))
            {
                for (int i = 0; i <= length - 1; i++)
                    result[i] = x[i] - y[i];

                return result;
            }

            //线程池。
            IAsyncResult[] iARs = new IAsyncResult[parallelTaskCount];

            for (int i = 0; i < parallelTaskCount; i++)
            {
                int start;
                int count = General.CalcParallelTaskIndex(parallelTaskCount, length, i, out start);
                // Tasks write disjoint starts and counts into the shared result array.
                iARs[i] = OnSubtract.BeginInvoke(x, y, result, start, count, null, null);
            }

            for (int i = 0; i < parallelTaskCount; i++)
                OnSubtract.EndInvoke(iARs[i]);

            return result;
        }

        /// <summary>
        /// 一维矩阵带系数相加。
        /// </summary>
        /// <param name="x">第一个操作数。</param>
        /// <param name="a">第二个操作数的系数。</param>
        /// <param name="y">第二个操作数。</param>
        /// <returns>一维矩阵相加后的结果数组。</returns>
        public static double[] Add(
            [In] double[] x,
            [In] double a,
            [In] double[] y)
        {
            // The result is x + a * y element by element. For example, x [1, 2], a 3 and y [1, 1]
            // give [4, 5].
            int length = x.Length;
            double[] result = new double[length];

            if (General.CheckSingleTask(parallelTaskCount, length))
            {
                for (int i = 0; i <= length - 1; i++)
                    result[i] = y[i] * a + x[i];
            }
            else
            {
                //线程池。
                IAsyncResult[] iARs = new IAsyncResult[parallelTaskCount];

                for (int i = 0; i < parallelTaskCount; i++)
                {
                    int start;
                    int count = General.CalcParallelTaskIndex(parallelTaskCount, length, i, out start);
                    // Each task receives the coefficient together with its own range of result.
                    iARs[i] = OnAddWithCoefficient.BeginInvoke(x, a, y, result, start, count, null, null);
                }

                for (int i = 0; i < parallelTaskCount; i++)
                    OnAddWithCoefficient.EndInvoke(iARs[i]);
            }

            return result;
        }

        /// <summary>
        /// 一维矩阵相加。
        /// </summary>
        /// <param name="x">第一个操作数。</param>
        /// <param name="y">第二个操作数。</param>
        /// <returns>一维矩阵相加后的结果数组。</returns>
        public static double[] Add(
            [In] double[] x,
            [In] double[] y)
        {
            // The length comes from x, and y must be at least as long.
            int length = x.Length;
            double[] result = new double[length];

            if (General.CheckSingleTask(parallelTaskCount, length))
            {
                for (int i = 0; i <= length - 1; i++)
                    result[i] = x[i] + y[i];
            }
            else
            {
                //线程池。
                IAsyncResult[] iARs = new IAsyncResult[parallelTaskCount];

                for (int i = 0; i < parallelTaskCount; i++)
                {
                    int start;
                    int count = General.CalcParallelTaskIndex(parallelTaskCount, length, i, out start);
                    iARs[i] = OnAdd.BeginInvoke(x, y, result, start, count, null, null);
                }

                for (int i = 0; i < parallelTaskCount; i++)
                    OnAdd.EndInvoke(iARs[i]);
            }

            return result;
        }

        /// <summary>
        /// 矩阵所有维加上一个常数。
        /// </summary>
        /// <param name="a">矩阵。</param>
        /// <param name="c">常数。</param>
        /// <returns>相加后的矩阵。</returns>
        public static double[] AddConstant(
            [In] double[] a,
            [In] double c)
        {
            // Every element gets the same constant c, and the input array is left unchanged.
            int length = a.Length;

            double[] result = new double[length];

            if (General.CheckSingleTask(parallelTaskCount, length))
            {
                for (int i = 0; i <= length - 1; i++)
                    result[i] = a[i] + c;

                return result;
            }

            //线程池。
            IAsyncResult[] iARs = new IAsyncResult[parallelTaskCount];

            for (int i = 0; i < parallelTaskCount; i++)
            {
                int start;
                int count = General.CalcParallelTaskIndex(parallelTaskCount, length, i, out start);
                iARs[i] = OnAddConstant.BeginInvoke(a, c, result, start, count, null, null);
            }

            for (int i = 0; i < parallelTaskCount; i++)
                OnAddConstant.EndInvoke(iARs[i]);

            return result;
        }

        /// <summary>
        /// 对一个方阵的对角线加上一个标量。
        /// </summary>
        /// <param name="a">方阵。</param>
        /// <param name="c">标量。</param>
        /// <returns>添加后的方阵。</returns>
        public static double[] AddDiag(
            [In] double[] a,
            [In] double c)
        {
            // The side is the truncated square root of the length. A length of 10 gives side 3 and
            // a 9-entry result, so the last input value is not carried over.
            int baseLength = (int)Math.Sqrt(a.Length);
            int newCount = baseLength * baseLength;
            double[] result = new double[newCount];

            // The single-task test uses a.Length, while the split below divides newCount.
            if (General.CheckSingleTask(parallelTaskCount, a.Length))
            {
                // The single call covers result indexes 0 through newCount - 1.
                AddDiagHandler(a, c, result, 0, newCount - 1);
            }
            else
            {
                //线程池。
                IAsyncResult[] iARs = new IAsyncResult[parallelTaskCount];

                for (int i = 0; i < parallelTaskCount; i++)
                {
                    int start;
                    int count = General.CalcParallelTaskIndex(parallelTaskCount, newCount, i, out start);
                    iARs[i] = OnAddDiag.BeginInvoke(a, c, result, start, count, null, null);
                }

                for (int i = 0; i < parallelTaskCount; i++)
                    OnAddDiag.EndInvoke(iARs[i]);
            }

            return result;
        }

        /// <summary>
        /// 多维矩阵所有值乘以常数。
        /// </summary>
        /// <param name="a">矩阵。</param>
        /// <param name="c">常数。</param>
        /// <returns>乘以常数后的矩阵。</returns>
        public static double[] MultiplyConstant(
            [In] double[] a,
            [In] double c)
        {
            // Each element is scaled by c into a new array; c = 0 yields all zeros.
            int length = a.Length;
            double[] result = new double[length];

            if (General.CheckSingleTask(parallelTaskCount, length))
            {
                for (int i = 0; i <= length - 1; i++)
                    result[i] = a[i] * c;

                return result;
            }

            //线程池。
            IAsyncResult[] iARs = new IAsyncResult[parallelTaskCount];

            for (int i = 0; i < parallelTaskCount; i++)
            {
                int start;
                int count = General.CalcParallelTaskIndex(parallelTaskCount, length, i, out start);
                iARs[i] = OnMultiplyConstant.BeginInvoke(a, c, result, start, count, null, null);
            }

            for (int i = 0; i < parallelTaskCount; i++)
                OnMultiplyConstant.EndInvoke(iARs[i]);

            return result;
        }

        /// <summary>
        /// 多维矩阵所有值除以常数。
        /// </summary>
        /// <param name="a">矩阵。</param>
        /// <param name="c">常数。</param>
        /// <returns>除以常数后的矩阵。</returns>
        public static double[] DivideConstant(
            [In] double[] a,
            [In] double c)
        {
            // Dividing by c = 0 follows floating-point rules, giving infinities or NaN instead of
            // throwing.
            int length = a.Length;
            double[] result = new double[length];

            if (General.CheckSingleTask(parallelTaskCount, length))
            {
                for (int i = 0; i <= length - 1; i++)
                    result[i] = a[i] / c;

                return result;
            }

            //线程池。
            IAsyncResult[] iARs = new IAsyncResult[parallelTaskCount];

            for (int i = 0; i < parallelTaskCount; i++)
            {
                int start;
                int count = General.CalcParallelTaskIndex(parallelTaskCount, length, i, out start);
                iARs[i] = OnDivideConstant.BeginInvoke(a, c, result, start, count, null, null);
            }

            for (int i = 0; i < parallelTaskCount; i++)
                OnDivideConstant.EndInvoke(iARs[i]);

            return result;
        }

        /// <summary>
        /// 将一维矩阵x转换为矩阵A后乘以矩阵B，然后返回一维矩阵格式（x为主操作数矩阵）。
        /// </summary>
        /// <param name="x">一维主操作数矩阵。</param>
        /// <param name="xSize">主操作数矩阵化为一维矩阵前的矩阵尺寸。</param>
        /// <param name="y">二维乘数矩阵。</param>
        /// <param name="ySize">二维乘数矩阵的尺寸。</param>
        /// <returns>一维矩阵相乘后的积。</returns>
        public static double[] Multiply(
            [In] double[] x,
            [In] Size xSize,
            [In] double[] y,
            [In] Size ySize)
        {
            // The result has x's row count times y's column count, with Size.Height as rows and
            // Size.Width as columns. For example, a 2-row, 3-column x times a 3-row, 4-column y
            // gives 2 * 4 = 8 entries.
            double[] result = new double[xSize.Height * ySize.Width];
            int length = result.Length;

            if (General.CheckSingleTask(parallelTaskCount, length))
            {
                // The single call covers every result index from 0 to length - 1.
                MultiplyHandler(x, xSize, y, ySize, result, 0, length - 1);
            }
            else
            {
                //线程池。
                IAsyncResult[] iARs = new IAsyncResult[parallelTaskCount];

                for (int i = 0; i < parallelTaskCount; i++)
                {
                    int start;
                    int count = General.CalcParallelTaskIndex(parallelTaskCount, length, i, out start);
                    iARs[i] = OnMultiply.BeginInvoke(x, xSize, y, ySize, result, start, count, null, null);
                }

                for (int i = 0; i < parallelTaskCount; i++)
                    OnMultiply.EndInvoke(iARs[i]);
            }

            return result;
        }

        /// <summary>
        /// 将一维矩阵a转换为矩阵A后乘以向量x，然后返回一维矩阵格式。
        /// </summary>
        /// <param name="a">一维主操作数矩阵。</param>
        /// <param name="x">二维乘数矩阵。</param>
        /// <returns>一维矩阵相乘后的积。</returns>
        public static double[] MultiplyVector(
            [In] double[] a,
            [In] double[] x)
        {
            // The result length follows x, with one output per entry of x.
            int length = x.Length;
            double[] result = new double[length];

            if (General.CheckSingleTask(parallelTaskCount, length))
            {
                MultiplyVectorHandler(a, x, result, 0, length - 1);
            }
            else
            {
                //线程池。
                IAsyncResult[] iARs = new IAsyncResult[parallelTaskCount];

                for (int i = 0; i < parallelTaskCount; i++)
                {
                    int start;
                    int count = General.CalcParallelTaskIndex(parallelTaskCount, length, i, out start);
                    iARs[i] = OnMultiplyVector.BeginInvoke(a, x, result, start, count, null, null);
                }

                for (int i = 0; i < parallelTaskCount; i++)
                    OnMultiplyVector.EndInvoke(iARs[i]);
            }

            return result;
        }

        /// <summary>
        /// 转置多维矩阵。
        /// </summary>
        /// <param name="a">一维化矩阵。</param>
        /// <param name="matrixSize">多维矩阵维数。</param>
        /// <returns>一维化转置矩阵。</returns>
        public static double[] Transpose(
            [In] double[] a,
            [In] Size matrixSize)
        {
            int minLength = matrixSize.Width;
            // The element count is Height * Width of the source described by matrixSize, and the
            // transposed result has the same count.
            int length = matrixSize.Height * minLength;
            double[] result = new double[length];

            if (General.CheckSingleTask(parallelTaskCount, length))
            {
                TransposeHandler(a, result, matrixSize, 0, length - 1);
            }
            else
            {
                //线程池。
                IAsyncResult[] iARs = new IAsyncResult[parallelTaskCount];

                for (int i = 0; i < parallelTaskCount; i++)
                {
                    int start;
                    int count = General.CalcParallelTaskIndex(parallelTaskCount, length, i, out start);
                    iARs[i] = OnTranspose.BeginInvoke(a, result, matrixSize, start, count, null, null);
                }

                for (int i = 0; i < parallelTaskCount; i++)
                    OnTranspose.EndInvoke(iARs[i]);
            }

            return result;
        }

        /// <summary>
        /// 求解实对称矩阵的特征值与特征向量。
        /// </summary>
        /// <param name="a">进行求特征值和特征向量的实对称矩阵。</param>
        /// <param name="ln">特征值。</param>
        /// <param name="xn">特征值对应的特征向量，构成n阶矩阵,每一列为一个特征向量。</param>
        /// <returns>迭代次数。</returns>
        public static int JacobiMethod([In] double[] a, [Out] double[] ln, [Out] double[] xn)
        {
            // The order n is the truncated square root of a's length. ln needs n entries and xn
            // needs n * n.
            int matrixSize = (int)Math.Sqrt(a.Length);
            double[] func = new double[matrixSize];
            double[] C = new double[matrixSize];
            int q, k = 0, p, o, m, i, j;
            double s, t, w, x, f, h, sign;
            // xn starts as the identity and is multiplied by every rotation, so its columns end up
            // as eigenvectors.
            for (i = 0; i < matrixSize; i++)
            {
                for (j = 0; j < matrixSize; j++)
                {
                    if (i == j)
                        xn[i * matrixSize + j] = 1;
                    else
                        xn[i * matrixSize + j] = 0;
                }
            }
            // All rotations act on the copy b, so a is left unchanged.
            double[] b = new double[a.Length];
            Array.Copy(a, b, a.Length);
            do
            {
                q = 0;
                p = 0;
                x = 0;
                // The scan covers both triangles. The strict comparison keeps the first entry of
                // the largest magnitude, recording its row as q and its column as p.
                for (m = 0; m < matrixSize; m++)
                {
                    o = m * matrixSize;
                    for (j = 0; j < matrixSize; j++)
                    {
                        if (m != j && Math.Abs(b[o + j]) > x)
                        {
                            q = m;
                            p = j;
                            x = Math.Abs(b[o + j]);
                        }
                    }
                }
                // A zero largest off-diagonal means b is already diagonal, so the loop stops
                // before rotating. On the first pass this returns 0.
                if (x == 0)
                {
                    break;
                }
                // (matrixSize + 1) * q is the flat index of b[q][q]. s and t are the two diagonal
                // entries, and w is the pivot being removed.
                s = b[(matrixSize + 1) * q];
                t = b[(matrixSize + 1) * p];
                w = b[q * matrixSize + p];
                double v = s - t;
                double tem1 = v * 0.5;
                double tem2 = Math.Sqrt(tem1 * tem1 + w * w);
                // f and h act as the cosine and sine of the rotation that zeroes b[q][p]. For
                // example, for [[2, 1], [1, 2]]: v is 0, tem2 is 1, f and h are both about 0.7071,
                // and the new diagonal becomes 3 and 1.
                f = Math.Sqrt((Math.Abs(tem1) / tem2 + 1) * 0.5);
                if (v >= 0)
                {
                    sign = 1;
                }
                else
                {
                    sign = -1;
                }

                h = sign * w / (tem2 * 2 * f);
                // Rows q and p are skipped here, so func and C keep stale values at those
                // positions; the pivot entries are overwritten afterwards.
                for (i = 0; i < matrixSize; i++)
                {
                    if (i != q && i != p)
                    {
                        double bq = b[q * matrixSize + i];
                        double bp = b[p * matrixSize + i];
                        func[i] = bp * h + bq * f;
                        C[i] = bp * f - bq * h;
                    }
                }
                // tem4 and tem5 are the rotated diagonal values; tem3 is the cross term they share
                // with opposite signs.
                double tem3 = w * 2 * f * h;
                double tem4 = f * s * f + tem3 + h * t * h;
                double tem5 = h * s * h - tem3 + f * t * f;
                for (i = 0; i < matrixSize; i++)
                {
                    // Row and column are written together to keep b symmetric. This also writes
                    // stale values into the q and p slots.
                    b[i * matrixSize + q] = func[i];
                    b[q * matrixSize + i] = b[i * matrixSize + q];
                    b[i * matrixSize + p] = C[i];
                    b[p * matrixSize + i] = b[i * matrixSize + p];
                }
                // These four assignments must come after the loop so they replace the stale pivot
                // entries. The pivot pair becomes exactly zero.
                b[(matrixSize + 1) * q] = tem4;
                b[q * matrixSize + p] = 0;
                b[(matrixSize + 1) * p] = tem5;
                b[p * matrixSize + q] = 0;
                // Columns q and p of xn are rotated using temporaries, so reading column q is not
                // affected by writing it. In the 2-by-2 example, column q becomes (0.7071, 0.7071)
                // for eigenvalue 3.
                for (i = 0; i < matrixSize; i++)
                {
                    double xq = xn[i * matrixSize + q];
                    double xp = xn[i * matrixSize + p];
                    func[i] = xp * h + xq * f;
                    C[i] = xp * f - xq * h;
                }
                for (i = 0; i < matrixSize; i++)
                {
                    j = i * matrixSize;
                    xn[j + q] = func[i];
                    xn[j + p] = C[i];
                }
                // The convergence measure is the sum of absolute off-diagonal values over both
                // triangles.
                w = 0;
                for (i = 0; i < matrixSize; i++)
                {
                    o = i * matrixSize;
                    for (j = 0; j < matrixSize; j++)
                    {
                        if (i != j)
                        {
                            w += Math.Abs(b[o + j]);
                        }
                    }
                }
                // Below 1e-14 the matrix counts as diagonal. The 2-by-2 example stops here after
                // one rotation, returning 0.
                if (w < 0.00000000000001)
                {
                    break;
                }
            } while (++k <= 20);

            // At most 21 rotations run. A full run returns 21, and an early stop returns the
            // counter of the pass it stopped in.
            for (i = 0; i < matrixSize; i++)
            {
                // The diagonal of b gives the eigenvalues in position order, unsorted. ln[i] pairs
                // with column i of xn.
                ln[i] = b[i * (matrixSize + 1)];
            }
            return k;
        }
    }
}
