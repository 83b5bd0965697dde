/*
 * Static numeric routines of the Algorithm class for one-dimensional series: in-place quick sort,
 * spline, Neville and two-point linear interpolation, resampling of series and images, peak and
 * trough detection, and several smoothing filters. Most resampling and filter entry points
 * allocate or receive an output array. They then either run one handler over the whole index
 * range, or split that range into parallelTaskCount pieces with General.CalcParallelTaskIndex,
 * start one delegate per piece with BeginInvoke and block on EndInvoke for every piece before
 * returning. SplineInterpolation and NevilleInterpolation work through static buffers of the class
 * (splineTable, nevilleW) that persist between calls.
 */
using DaldeRex;
using Caldafen.Image;
using System;
using System.Collections;
using System.Numerics;
using System.Runtime.InteropServices;

namespace Caldafen.SignalProcess
{
    /// <summary>
    /// PCアルゴリズムクラス。
    /// </summary>
    public abstract partial class Algorithm
    {
        /// <summary>
        /// 整数行列の各要素を "昇順に"クイックソートし、結果を元の整数行列に反映します。
        /// </summary>
        public static void QuickSort([In, Out]int[] a, [In]int left, [In]int right)
        {
            // Sorts the inclusive range a[left..right] in place, partitioning Hoare-style around
            // the middle element; a whole array is sorted with left 0 and right a.Length - 1.
            int lower = left;
            int upper = right;
            int pivot = a[(left + right) / 2];

            while (true)
            {
                // Both scans stop on any element equal to the pivot, so the pivot value bounds
                // them without an explicit range check; after a swap, the swapped elements take
                // over that role.
                while (a[lower] < pivot)
                {
                    lower++;
                }
                while (a[upper] > pivot)
                {
                    upper--;
                }
                // Once the indices meet or cross, everything before lower is not above the pivot
                // and everything after upper is not below it.
                if (lower >= upper)
                {
                    break;
                }

                int temp = a[lower];
                a[lower] = a[upper];
                a[upper] = temp;
                // Moving both indices past the swapped pair keeps the loop from swapping the same
                // two pivot-equal elements again and again.
                lower++;
                upper--;
            }

            // Recursion happens only for sides with at least two elements. Trace for {3,1,2}, left
            // 0, right 2: pivot 1; lower stops at 0 and upper at 1; swapping gives {1,3,2} with
            // lower 1 and upper 0; the loop ends, the left side is empty, and the right side [1,2]
            // is sorted the same way into {1,2,3}.
            if (left < lower - 1)
            {
                QuickSort(a, left, lower - 1);
            }
            if (upper + 1 < right)
            {
                QuickSort(a, upper + 1, right);
            }
        }

        /// <summary>
        /// 倍精度浮動小数点行列の各要素を "昇順に"クイックソートし、結果を元の和精度浮動小数点行列に反映します。
        /// </summary>
        public static void QuickSort([In, Out]double[] a, [In]int left, [In]int right)
        {
            // Same partitioning and recursion as the int overload, applied to doubles.
            int lower = left;
            int upper = right;
            double pivot = a[(left + right) / 2];

            while (true)
            {
                while (a[lower] < pivot)
                {
                    lower++;
                }
                while (a[upper] > pivot)
                {
                    upper--;
                }
                if (lower >= upper)
                {
                    break;
                }

                double temp = a[lower];
                a[lower] = a[upper];
                a[upper] = temp;
                lower++;
                upper--;
            }

            if (left < lower - 1)
            {
                QuickSort(a, left, lower - 1);
            }
            if (upper + 1 < right)
            {
                QuickSort(a, upper + 1, right);
            }
        }

        /// <summary>
        /// スプライン補間法を用いて、指定した位置の近似値を算出します。内挿のみ、外挿有りに対応しています。
        /// </summary>
        /// <param name="xSeries">補間する列(0軸)。</param>
        /// <param name="ySeries">補間する列(1軸)。</param>
        /// <param name="x">算出する補間位置。</param>
        /// <returns>補間後の値。</returns>
        public static double SplineInterpolation([In]double[] xSeries, [In]double[] ySeries, [In]double x)
        {
            // Fills the static splineTable from both series on every call; it must run before the
            // coefficients are read below, and the table is shared by all callers of this class.
            MakeSplineTable(xSeries, ySeries);

            // 二分探索で補間区間を求める。
            int low = 0;
            // The search finds the first index whose x is not below the target and then steps back
            // one, so low is the left end of the bracketing segment. For xSeries {0,1,2,3} and x
            // 1.5 it ends at 2 and steps back to 1, giving segment [1,2]. Targets left of the
            // first point keep low 0, and targets right of the last use the final segment; this is
            // how extrapolation happens.
            int high = xSeries.Length - 1;
            if (0 < high)
            {
                while (low < high)
                {
                    int middle = (low + high) / 2;
                    if (xSeries[middle] < x)
                    {
                        low = middle + 1;
                    }
                    else
                    {
                        high = middle;
                    }
                }
                if (low > 0)
                {
                    low--;
                }
            }

            // next = low + 1 is always read, so at least two points are needed.
            int next = low + 1;
            double baseY = ySeries[low];
            double width = xSeries[next] - xSeries[low];
            double offset = x - xSeries[low];
            double lowCoefficient = splineTable[low];
            double nextCoefficient = splineTable[next];

            // Evaluates a cubic in offset from the segment's left point. At offset 0 it gives
            // baseY. At offset equal to width the terms reduce to ySeries[next] - baseY, so the
            // curve passes through both segment ends, and the two table coefficients shape it in
            // between.
            return ((ySeries[next] - baseY) / width
                - (lowCoefficient * 2.0 + nextCoefficient) * width
                + ((nextCoefficient - lowCoefficient) * offset / width + lowCoefficient * 3.0) * offset) * offset
                + baseY;
        }

        /// <summary>
        /// ネビルの方法を用いて、指定した位置の近似値を算出します。内挿のみ、外挿有りに対応しています。
        /// </summary>
        /// <param name="xSeries">補間する列(0軸)。</param>
        /// <param name="ySeries">補間する列(1軸)。</param>
        /// <param name="x">算出する補間位置。</param>
        /// <returns>補間後の値。</returns>
        public static double NevilleInterpolation([In]double[] xSeries, [In]double[] ySeries, [In]double x)
        {
            // nevilleW is a static buffer created once with maximumWLength elements and reused by
            // every call, so the number of points must not exceed that length.
            if (nevilleW == null)
            {
                nevilleW = new double[maximumWLength];
            }
            // Neville's recurrence in place: after point i is added, nevilleW[j] holds the value
            // at x of the polynomial through points j..i. For points (0,0) and (1,1) with x 0.5,
            // step 0 stores 0; step 1 stores 1 and then updates index 0 to 1 + (1 - 0) * (0.5 - 1)
            // / (1 - 0) = 0.5.
            for (int i = 0; i < xSeries.Length; i++)
            {
                nevilleW[i] = ySeries[i];
                for (int j = i - 1; j >= 0; j--)
                {
                    // Equal x values at i and j make the divisor zero.
                    nevilleW[j] = nevilleW[j + 1] + (nevilleW[j + 1] - nevilleW[j]) * (x - xSeries[i]) / (xSeries[i] - xSeries[j]);
                }
            }
            // Index 0 covers all points, so it holds the interpolated or extrapolated value.
            return nevilleW[0];
        }

        /// <summary>
        /// 0軸方向に二点間線形補間を行います。
        /// </summary>
        /// <param name="xSeries">補間する列(0軸)。</param>
        /// <param name="ySeries">補間する列(1軸)。</param>
        /// <param name="newXSeries">再定義するx値。</param>
        /// <returns>補間後の値。</returns>
        public static double[] Interpolate([In]double[] xSeries, [In]double[] ySeries, [In]double[] newXSeries)
        {
            // Every new x must lie strictly inside the source range, which keeps the search below
            // from stepping before index 0 or past the last source point; a value equal to either
            // end is rejected as well.
            if (newXSeries[0] <= xSeries[0])
            {
                throw new AoException("9009:Source x(axis) series range is narrower than another.");
            }
            int newLength = newXSeries.Length;
            if (newXSeries[newLength - 1] >= xSeries[xSeries.Length - 1])
            {
                throw new AoException("9009:Source x(axis) series range is narrower than another.");
            }

            double[] result = new double[newLength];
            // index only moves forward across iterations, so newXSeries must be ascending, and
            // xSeries must be ascending too.
            int index = 0;
            for (int i = 0; i < newLength; i++)
            {
                double newX = newXSeries[i];
                // Stops at the first source point not left of newX; because newX exceeds
                // xSeries[0], index is at least 1 here and previous is a valid index.
                while (newX > xSeries[index])
                {
                    index++;
                }

                int previous = index - 1;
                double leftDistance = newX - xSeries[previous];
                double rightDistance = xSeries[index] - newX;
                // Weights each neighbour by the distance to the other one. For xSeries {0,2,4},
                // ySeries {0,10,20} and newX 1: index is 1, both distances are 1, and the result
                // is (0*1 + 10*1)/2 = 5. When newX equals xSeries[index], the right distance is 0
                // and the result is ySeries[index].
                result[i] = (ySeries[previous] * rightDistance + ySeries[index] * leftDistance) / (rightDistance + leftDistance);
            }
            return result;
        }

        /// <summary>
        /// DataSeries(並列データ)クラスのデータ数を変更し、補間を行います。補間手法として最近傍法または、二点間線形補間を指定できます。
        /// </summary>
        /// <param name="method">補間方法。</param>
        /// <param name="series">処理対象のDataSeries。</param>
        /// <param name="startIndexOfSeries">処理対象のデータが格納されている配列上の開始インデックス。</param>
        /// <param name="seriesLength">処理対象のデータ数。</param>
        /// <param name="scaledSeries">スケール処理後の結果が格納される出力先DataSeries(並列データ)クラス。</param>
        public static void ScaleDataSeries([In]InterpolatingMethod method, [In]double[] series, [In]int startIndexOfSeries, [In]int seriesLength, [Out]double[] scaledSeries)
        {
            // Work is split over output indices 0..scaledLength-1, while General.CheckSingleTask
            // is asked about seriesLength, the input count.
            int scaledLength = scaledSeries.Length;
            if (General.CheckSingleTask(parallelTaskCount, seriesLength))
            {
                // Single path: one handler call covers the whole output on the calling thread.
                ScaleDataSeriesPartiallyHandler(method, series, scaledSeries, startIndexOfSeries, seriesLength, 0, scaledLength - 1);
            }
            else
            {
                // Parallel path: for piece i, General.CalcParallelTaskIndex returns the end index
                // and passes the start index out. Each piece runs on a delegate started with
                // BeginInvoke; all of them read the same input and write into the same output
                // array.
                IAsyncResult[] results = new IAsyncResult[parallelTaskCount];
                for (int i = 0; i < parallelTaskCount; i++)
                {
                    int startIndex;
                    int endIndex = General.CalcParallelTaskIndex(parallelTaskCount, scaledLength, i, out startIndex);
                    results[i] = OnScaleDataSeriesPartially.BeginInvoke(method, series, scaledSeries, startIndexOfSeries, seriesLength, startIndex, endIndex, null, null);
                }
                // EndInvoke blocks until its piece has finished and rethrows any exception raised
                // inside it, so scaledSeries is complete only after this loop.
                for (int i = 0; i < parallelTaskCount; i++)
                {
                    OnScaleDataSeriesPartially.EndInvoke(results[i]);
                }
            }
        }

        /// <summary>
        /// DataSeries(並列データ)クラスのデータ数を変更し、補間を行います。補間手法として最近傍法または、二点間線形補間を指定できます。
        /// </summary>
        /// <param name="method">補間方法。</param>
        /// <param name="series">処理対象のDataSeries。</param>
        /// <param name="scaledSeries">スケール処理後の結果が格納される出力先DataSeries(並列データ)クラス。</param>
        public static void ScaleDataSeries([In]InterpolatingMethod method, [In]double[] series, [Out]double[] scaledSeries)
        {
            // Same structure as the overload above, but the whole input array is scaled and the
            // single-task check uses the output length.
            int scaledLength = scaledSeries.Length;
            if (General.CheckSingleTask(parallelTaskCount, scaledLength))
            {
                ScaleDataSeriesHandler(method, series, scaledSeries, 0, scaledLength - 1);
            }
            else
            {
                IAsyncResult[] results = new IAsyncResult[parallelTaskCount];
                for (int i = 0; i < parallelTaskCount; i++)
                {
                    int startIndex;
                    int endIndex = General.CalcParallelTaskIndex(parallelTaskCount, scaledLength, i, out startIndex);
                    results[i] = OnScaleDataSeries.BeginInvoke(method, series, scaledSeries, startIndex, endIndex, null, null);
                }
                for (int i = 0; i < parallelTaskCount; i++)
                {
                    OnScaleDataSeries.EndInvoke(results[i]);
                }
            }
        }

        /// <summary>
        /// DataSeries(並列データ)クラスのデータ数を変更し、繰り返し補間を行います。補間手法として最近傍法または、二点間線形補間を指定できます。
        /// </summary>
        /// <param name="method">補間方法。</param>
        /// <param name="series">処理対象のDataSeries(並列データ)クラス。</param>
        /// <param name="startIndexOfSeries">処理対象のデータが格納されている配列上の開始インデックス。</param>
        /// <param name="seriesLength">処理対象のデータ数。</param>
        /// <param name="scaledSeries">スケール処理後の結果が格納される出力先DataSeries(並列データ)クラス。</param>
        /// <param name="startIndexOfScaledSeries">出力先データが格納されている配列上の開始インデックス。</param>
        /// <param name="scaledSeriesLength">出力先データのデータ数。</param>
        public static void ScaleRepeatDataSeries([In]InterpolatingMethod method, [In]double[] series, [In]int startIndexOfSeries, [In]int seriesLength, [Out]double[] scaledSeries, [In]int startIndexOfScaledSeries, [In]int scaledSeriesLength)
        {
            // Pieces are computed on 0..scaledSeriesLength-1 and shifted by
            // startIndexOfScaledSeries, so every handler gets absolute output indices; with start
            // 100 and length 50 the single path covers 100..149. The handler also receives the
            // output window start and length.
            if (General.CheckSingleTask(parallelTaskCount, seriesLength))
            {
                ScaleRepeatDataSeriesBothPartiallyHandler(method, series, startIndexOfSeries, seriesLength, scaledSeries, startIndexOfScaledSeries, scaledSeriesLength, startIndexOfScaledSeries, startIndexOfScaledSeries + scaledSeriesLength - 1);
            }
            else
            {
                IAsyncResult[] results = new IAsyncResult[parallelTaskCount];
                for (int i = 0; i < parallelTaskCount; i++)
                {
                    int startIndex;
                    int endIndex = General.CalcParallelTaskIndex(parallelTaskCount, scaledSeriesLength, i, out startIndex);
                    results[i] = OnScaleRepeatDataSeriesBothPartially.BeginInvoke(method, series, startIndexOfSeries, seriesLength, scaledSeries, startIndexOfScaledSeries, scaledSeriesLength, startIndex + startIndexOfScaledSeries, endIndex + startIndexOfScaledSeries, null, null);
                }
                for (int i = 0; i < parallelTaskCount; i++)
                {
                    OnScaleRepeatDataSeriesBothPartially.EndInvoke(results[i]);
                }
            }
        }

        /// <summary>
        /// DataSeries(並列データ)クラスのデータ数を変更し、繰り返し補間を行います。補間手法として最近傍法または、二点間線形補間を指定できます。
        /// </summary>
        /// <param name="method">補間方法。</param>
        /// <param name="series">処理対象のDataSeries(並列データ)クラス。</param>
        /// <param name="startIndexOfSeries">処理対象のデータが格納されている配列上の開始インデックス。</param>
        /// <param name="seriesLength">処理対象のデータ数。</param>
        /// <param name="scaledSeries">スケール処理後の結果が格納される出力先DataSeries(並列データ)クラス。</param>
        public static void ScaleRepeatDataSeries([In]InterpolatingMethod method, [In]double[] series, [In]int startIndexOfSeries, [In]int seriesLength, [Out]double[] scaledSeries)
        {
            // Like the first ScaleDataSeries overload, but through the repeat handler: the input
            // window is given by start and length, while the output is the whole scaledSeries.
            int scaledLength = scaledSeries.Length;
            if (General.CheckSingleTask(parallelTaskCount, seriesLength))
            {
                ScaleRepeatDataSeriesPartiallyHandler(method, series, scaledSeries, startIndexOfSeries, seriesLength, 0, scaledLength - 1);
            }
            else
            {
                IAsyncResult[] results = new IAsyncResult[parallelTaskCount];
                for (int i = 0; i < parallelTaskCount; i++)
                {
                    int startIndex;
                    int endIndex = General.CalcParallelTaskIndex(parallelTaskCount, scaledLength, i, out startIndex);
                    results[i] = OnScaleRepeatDataSeriesPartially.BeginInvoke(method, series, scaledSeries, startIndexOfSeries, seriesLength, startIndex, endIndex, null, null);
                }
                for (int i = 0; i < parallelTaskCount; i++)
                {
                    OnScaleRepeatDataSeriesPartially.EndInvoke(results[i]);
                }
            }
        }

        /// <summary>
        /// ISimpleImageインターフェイスを実装したイメージデータのデータ数を変更し、補間を行います。補間手法として最近傍法または、二点間線形補間を指定できます。
        /// </summary>
        /// <param name="method">補間方法。</param>
        /// <param name="image">処理対象のイメージデータ。</param>
        /// <param name="scaledImage">スケール処理後の結果が格納される出力先ISimpleImageインターフェイスを実装したイメージデータ。</param>
        public static void ScaleImage([In]InterpolatingMethod method, [In]SimpleImage image, [Out]SimpleImage scaledImage)
        {
            // Images are split by rows of the output image, so each piece handles a band of output
            // rows.
            int height = scaledImage.PixelSize.Height;
            if (General.CheckSingleTask(parallelTaskCount, height))
            {
                ScaleImageHandler(method, image, scaledImage, 0, height - 1);
            }
            else
            {
                IAsyncResult[] results = new IAsyncResult[parallelTaskCount];
                for (int i = 0; i < parallelTaskCount; i++)
                {
                    int startIndex;
                    int endIndex = General.CalcParallelTaskIndex(parallelTaskCount, height, i, out startIndex);
                    results[i] = OnScaleImage.BeginInvoke(method, image, scaledImage, startIndex, endIndex, null, null);
                }
                for (int i = 0; i < parallelTaskCount; i++)
                {
                    OnScaleImage.EndInvoke(results[i]);
                }
            }
        }

        /// <summary>
        /// 配列から極大値を検知し極大値となる配列番号を返します。
        /// </summary>
        /// <param name="dataSeries">極大値を検知する処理対象の数値配列。</param>
        /// <returns>極大値となった番号。</returns>
        public static int[] DetectPeak([In]double[] dataSeries)
        {
            // Scans once from left to right, tracking whether the series is rising and how many
            // equal neighbours have just been seen; a peak is recorded when a rise turns into a
            // fall.
            ArrayList peakList = new ArrayList();
            int index = 0;
            bool isRising = true;
            int lastIndex = dataSeries.Length - 1;

            // 先頭の平坦部を読み飛ばし、初期の増減方向を決定する。
            while (index < lastIndex && dataSeries[index] == dataSeries[index + 1])
            {
                index++;
            }
            // A series that starts by falling begins in the non-rising state, so its first element
            // is never reported; an all-flat series leaves index at lastIndex and the loop does
            // nothing.
            if (index < lastIndex && !(dataSeries[index] < dataSeries[index + 1]))
            {
                isRising = false;
            }

            int flatCount = 0;
            for (; index < lastIndex; index++)
            {
                double current = dataSeries[index];
                double next = dataSeries[index + 1];
                if (current == next)
                {
                    // Equal neighbours keep the current direction and lengthen the plateau count.
                    flatCount++;
                }
                else if (current < next)
                {
                    isRising = true;
                    flatCount = 0;
                }
                else
                {
                    if (isRising)
                    {
                        // Reports the middle of a plateau. For {1,3,3,3,2}, the rise sets
                        // isRising, two equal pairs give flatCount 2, and the fall at index 3
                        // records 3 - 2 + 1 = 2, the centre of indices 1..3. For an even-length
                        // plateau the integer division picks the left-middle element.
                        peakList.Add(index - flatCount + flatCount / 2);
                        isRising = false;
                    }
                    flatCount = 0;
                }
            }

            // No peak, including an empty array or a series that only rises, yields null rather
            // than an empty array.
            if (peakList.Count == 0)
            {
                return null;
            }

            int[] peaks = new int[peakList.Count];
            for (int i = 0; i < peaks.Length; i++)
            {
                peaks[i] = (int)peakList[i];
            }
            return peaks;
        }

        /// <summary>
        /// 配列から極大値、極小値となるアイテムを取得します。
        /// </summary>
        /// <param name="dataSeries">処理対象の配列。</param>
        /// <returns>極大値、および極小値の配列番号と最大値(最小値)を保持したPeakInfoデータの配列。</returns>
        public static PeakInfo[] DetectPeakAndTrough([In]double[] dataSeries)
        {
            // Same scan as DetectPeak, but every change of direction is recorded, so maxima and
            // minima alternate in the output.
            ArrayList peakList = new ArrayList();
            int index = 0;
            bool isRising = true;
            int lastIndex = dataSeries.Length - 1;

            // 先頭の平坦部を読み飛ばし、初期の増減方向を決定する。
            while (index < lastIndex && dataSeries[index] == dataSeries[index + 1])
            {
                index++;
            }
            if (index < lastIndex && !(dataSeries[index] < dataSeries[index + 1]))
            {
                isRising = false;
            }

            int flatCount = 0;
            for (; index < lastIndex; index++)
            {
                double current = dataSeries[index];
                double next = dataSeries[index + 1];
                if (current == next)
                {
                    flatCount++;
                }
                else if (current < next)
                {
                    // A fall followed by a rise marks a trough; the first PeakInfo argument is
                    // false here and true for peaks.
                    if (!isRising)
                    {
                        // current is the plateau value, since all elements of a plateau are equal,
                        // and the index is the plateau centre as in DetectPeak. For {1,3,2,4} the
                        // result is a peak at 1 with 3 and a trough at 2 with 2.
                        peakList.Add(new PeakInfo(false, index - flatCount + flatCount / 2, current));
                        isRising = true;
                    }
                    flatCount = 0;
                }
                else
                {
                    if (isRising)
                    {
                        peakList.Add(new PeakInfo(true, index - flatCount + flatCount / 2, current));
                        isRising = false;
                    }
                    flatCount = 0;
                }
            }

            // Unlike DetectPeak, an empty array is returned when nothing is found.
            PeakInfo[] peaks = new PeakInfo[peakList.Count];
            for (int i = 0; i < peaks.Length; i++)
            {
                peaks[i] = (PeakInfo)peakList[i];
            }
            return peaks;
        }

        /// <summary>
        /// 配列を単純平均値による平滑化する処理。
        /// </summary>
        /// <param name="runSingleThread">単一スレッドを限定します。</param>
        /// <param name="dataSeries">平滑化処理対象の配列。</param>
        /// <param name="windowWidth">平均値算出領域の幅。</param>
        /// <returns>平滑化した配列。</returns>
        public static double[] MovingAverage([In, MarshalAs(UnmanagedType.U1)]bool runSingleThread, [In]double[] dataSeries, [In]int windowWidth)
        {
            // The output has the input's length. runSingleThread selects the path directly instead
            // of asking General.CheckSingleTask, and in the parallel path each piece is a range of
            // output indices.
            int length = dataSeries.Length;
            double[] result = new double[length];
            if (runSingleThread)
            {
                MovingAverageHandler(dataSeries, result, windowWidth, 0, length - 1);
            }
            else
            {
                IAsyncResult[] results = new IAsyncResult[parallelTaskCount];
                for (int i = 0; i < parallelTaskCount; i++)
                {
                    int startIndex;
                    int endIndex = General.CalcParallelTaskIndex(parallelTaskCount, length, i, out startIndex);
                    results[i] = OnMovingAverage.BeginInvoke(dataSeries, result, windowWidth, startIndex, endIndex, null, null);
                }
                for (int i = 0; i < parallelTaskCount; i++)
                {
                    OnMovingAverage.EndInvoke(results[i]);
                }
            }
            return result;
        }

        /// <summary>
        /// リングバッファを用いて配列を単純平均値による平滑化する処理。
        /// </summary>
        /// <param name="runSingleThread">単一スレッドで処理を実行します。</param>
        /// <param name="dataSeries">平滑化処理対象の配列。</param>
        /// <param name="windowWidth">平均値算出領域の幅。</param>
        /// <returns>平滑化した配列。</returns>
        public static double[] MovingAverageByRingBuffer([In, MarshalAs(UnmanagedType.U1)]bool runSingleThread, [In]double[] dataSeries, [In]int windowWidth)
        {
            // Same dispatch as MovingAverage, but through the ring-buffer handler.
            int length = dataSeries.Length;
            double[] result = new double[length];
            if (runSingleThread)
            {
                MovingAverageByRingBufferHandler(dataSeries, result, windowWidth, 0, length - 1);
            }
            else
            {
                IAsyncResult[] results = new IAsyncResult[parallelTaskCount];
                for (int i = 0; i < parallelTaskCount; i++)
                {
                    int startIndex;
                    int endIndex = General.CalcParallelTaskIndex(parallelTaskCount, length, i, out startIndex);
                    results[i] = OnMovingAverageByRingBuffer.BeginInvoke(dataSeries, result, windowWidth, startIndex, endIndex, null, null);
                }
                for (int i = 0; i < parallelTaskCount; i++)
                {
                    OnMovingAverageByRingBuffer.EndInvoke(results[i]);
                }
            }
            return result;
        }

        /// <summary>
        /// デジタル信号処理による平滑化処理(QMFフィルタ)。
        /// </summary>
        /// <param name="dataSeries">平滑化処理対象の配列。</param>
        /// <param name="windowWidth">QMFフィルタの周波数領域幅(窓関数ウインドウ全幅のうち一片)。</param>
        /// <returns>平滑化した配列。</returns>
        public static double[] QuadratureMirrorFilter([In]double[] dataSeries, [In]int windowWidth)
        {
            // Splits the series' spectrum into a low and a high band with a raised-cosine kernel,
            // replaces odd samples of each band by neighbour averages, recombines the bands
            // through synthesis kernels and returns the real part of their sum.
            int halfWidth = windowWidth / 2;
            int length = dataSeries.Length;
            FourierTransform fourier = new FourierTransform();
            Complex[] spectrum = fourier.Fft1D(FourierTransform.RealToComplex(dataSeries));

            // 低域通過フィルタの窓関数を作成する。
            Complex[] lowPass = new Complex[length];
            // Kernel weights fall from 1 at index 0 as 0.5 + 0.5·cos(i·π/(halfWidth + 1)) and are
            // mirrored to length - i, giving a circularly symmetric sequence. With halfWidth 1 the
            // entries are 1 at index 0, 0.5 at 1 and at length - 1, and 0 elsewhere.
            lowPass[0] = 1.0;
            double divisor = halfWidth + 1;
            for (int i = 1, mirror = length - 1; i <= halfWidth; i++, mirror--)
            {
                double weight = Math.Cos(i * Math.PI / divisor) * 0.5 + 0.5;
                lowPass[i] = weight;
                lowPass[mirror] = weight;
            }

            // 高域通過フィルタおよび合成フィルタを作成する。
            Complex[] highPass = new Complex[length];
            Complex[] lowSynthesis = new Complex[length];
            Complex[] highSynthesis = new Complex[length];
            for (int i = 0; i < length; i++)
            {
                // sign is -1 on even and +1 on odd indices. Multiplying a sequence by this
                // alternating sign shifts its transform by half the length when the length is
                // even, so the high-pass kernel is the low-pass kernel moved to the upper
                // frequencies; the high synthesis kernel uses the opposite sign.
                double sign = (i & 1) == 0 ? -1.0 : 1.0;
                highPass[i] = sign * lowPass[i];
                lowSynthesis[i] = lowPass[i];
                highSynthesis[i] = -sign * lowPass[i];
            }

            // The kernels are transformed once; multiplying spectra bin by bin below amounts to
            // circular convolution with each kernel.
            lowPass = fourier.Fft1D(lowPass);
            highPass = fourier.Fft1D(highPass);
            highSynthesis = fourier.Fft1D(highSynthesis);
            lowSynthesis = fourier.Fft1D(lowSynthesis);

            // 帯域分割。
            Complex[] lowBand = new Complex[length];
            Complex[] highBand = new Complex[length];
            for (int i = 0; i < length; i++)
            {
                lowBand[i] = spectrum[i] * lowPass[i];
                highBand[i] = spectrum[i] * highPass[i];
            }
            lowBand = fourier.IFft1D(lowBand);
            highBand = fourier.IFft1D(highBand);

            // 奇数番目の要素を前後の平均値で置き換える。
            for (int i = 1; i < length; i++)
            {
                // Only odd indices are rewritten, and they read only even neighbours, which this
                // loop never changes, so the in-place update gives the same result as working on a
                // copy.
                if ((i & 1) == 0)
                {
                    continue;
                }

                Complex lowPrevious = lowBand[i - 1];
                Complex highPrevious = highBand[i - 1];
                Complex lowNext;
                Complex highNext;
                if (i + 1 < length)
                {
                    lowNext = lowBand[i + 1];
                    highNext = highBand[i + 1];
                }
                else
                {
                    // Reached only at the last index when the length is even; 2·length - i - 3
                    // then equals i - 1. For length 8 and i 7, both neighbours are element 6 and
                    // the sample takes its value.
                    int reflected = length * 2 - i - 3;
                    lowNext = lowBand[reflected];
                    highNext = highBand[reflected];
                }
                lowBand[i] = (lowPrevious + lowNext) / 2.0;
                highBand[i] = (highPrevious + highNext) / 2.0;
            }

            // 帯域合成。
            lowBand = fourier.Fft1D(lowBand);
            highBand = fourier.Fft1D(highBand);
            // Synthesis: both bands, transformed back to the frequency domain, are multiplied by
            // their synthesis kernel transforms and then returned to the time domain through
            // IFft1D.
            for (int i = 0; i < length; i++)
            {
                lowBand[i] = lowBand[i] * lowSynthesis[i];
                highBand[i] = highBand[i] * highSynthesis[i];
            }
            Complex[] lowResult = fourier.IFft1D(lowBand);
            Complex[] highResult = fourier.IFft1D(highBand);

            double[] result = new double[length];
            for (int i = 0; i < length; i++)
            {
                // Only the real parts are kept; the sum of the two reconstructed bands is the
                // smoothed series.
                result[i] = highResult[i].Real + lowResult[i].Real;
            }
            return result;
        }

        /// <summary>
        /// エプシロンフィルタ処理を行います。
        /// </summary>
        /// <param name="epsilon">許容するノイズの幅(0が入力されると、エプシロン値は無視され、ガウシアンフィルタと同等の処理となります)。</param>
        /// <param name="dataSeries">処理対象の配列。</param>
        /// <param name="windowWidth">ウィンドウ幅(奇数を推奨)。</param>
        /// <returns>エプシロンフィルタが適用された配列。</returns>
        public static double[] EpsilonFilter([In]double epsilon, [In]double[] dataSeries, [In]int windowWidth)
        {
            int length = dataSeries.Length;
            double[] result = new double[length];
            // Uniform weights, each 1/windowWidth (0.2 for a width of 5), are built once and read
            // by all pieces; a width of 0 gives an empty array.
            double[] weights = new double[windowWidth];
            for (int i = 0; i < weights.Length; i++)
            {
                weights[i] = 1.0 / weights.Length;
            }

            // Dispatch follows the same pattern as the scaling methods, splitting output indices
            // 0..length-1.
            if (General.CheckSingleTask(parallelTaskCount, length))
            {
                EpsilonFilterHandler(epsilon, dataSeries, weights, result, 0, length - 1);
            }
            else
            {
                IAsyncResult[] results = new IAsyncResult[parallelTaskCount];
                for (int i = 0; i < parallelTaskCount; i++)
                {
                    int startIndex;
                    int endIndex = General.CalcParallelTaskIndex(parallelTaskCount, length, i, out startIndex);
                    results[i] = OnEpsilonFilter.BeginInvoke(epsilon, dataSeries, weights, result, startIndex, endIndex, null, null);
                }
                for (int i = 0; i < parallelTaskCount; i++)
                {
                    OnEpsilonFilter.EndInvoke(results[i]);
                }
            }
            return result;
        }

        /// <summary>
        /// リングバッファを用いてエプシロンフィルタ処理を行います。
        /// </summary>
        /// <param name="epsilon">許容するノイズの幅(0が入力されると、エプシロン値は無視され、ガウシアンフィルタと同等の処理となります)。</param>
        /// <param name="dataSeries">処理対象の配列。</param>
        /// <param name="windowWidth">ウィンドウ幅(奇数を推奨)。</param>
        /// <returns>エプシロンフィルタが適用された配列。</returns>
        public static double[] EpsilonFilterByRingBuffer([In]double epsilon, [In]double[] dataSeries, [In]int windowWidth)
        {
            int length = dataSeries.Length;
            double[] result = new double[length];
            // Same uniform weights and dispatch as EpsilonFilter, routed to the ring-buffer
            // handler.
            double[] weights = new double[windowWidth];
            for (int i = 0; i < weights.Length; i++)
            {
                weights[i] = 1.0 / weights.Length;
            }

            if (General.CheckSingleTask(parallelTaskCount, length))
            {
                EpsilonFilterByRingBufferHandler(epsilon, dataSeries, weights, result, 0, length - 1);
            }
            else
            {
                IAsyncResult[] results = new IAsyncResult[parallelTaskCount];
                for (int i = 0; i < parallelTaskCount; i++)
                {
                    int startIndex;
                    int endIndex = General.CalcParallelTaskIndex(parallelTaskCount, length, i, out startIndex);
                    results[i] = OnEpsilonFilterByRingBuffer.BeginInvoke(epsilon, dataSeries, weights, result, startIndex, endIndex, null, null);
                }
                for (int i = 0; i < parallelTaskCount; i++)
                {
                    OnEpsilonFilterByRingBuffer.EndInvoke(results[i]);
                }
            }
            return result;
        }

        /// <summary>
        /// ヒステリシス処理を行います。
        /// </summary>
        /// <param name="dataSeries">処理対象の配列。</param>
        /// <param name="barLength">ヒステリシス ラインの幅(±は、0を中心に定義される)。</param>
        /// <returns>ヒステリシス処理が適用された配列。</returns>
        public static double[] HysteresisSmoothing([In]double[] dataSeries, [In]double barLength)
        {
            // The output holds a level that moves only when the input leaves the band level ± half
            // the bar length, and then just far enough to put the input on the band edge. With
            // barLength 2 and input {0, 0.5, 3, 2.5, 0} the output is {0, 0, 2, 2, 1}.
            double halfLength = barLength * 0.5;
            double[] result = new double[dataSeries.Length];
            // The first element seeds the level, so an empty array throws here.
            double level = dataSeries[0];
            result[0] = level;
            for (int i = 1; i < dataSeries.Length; i++)
            {
                double value = dataSeries[i];
                if (value > level + halfLength)
                {
                    level = value - halfLength;
                }
                else if (value < level - halfLength)
                {
                    level = value + halfLength;
                }
                result[i] = level;
            }
            return result;
        }

        /// <summary>
        /// NLMフィルタ処理のフィルタ強度を求めます。
        /// </summary>
        /// <param name="dataSeries">処理対象の配列。</param>
        /// <param name="comparisonWindowWidth">シグナルノイズ比を求めるための比較ウィンドウ幅。</param>
        /// <returns>達成すべき分散推定値。</returns>
        public static double VarianceForNlMeansFilter([In]double[] dataSeries, [In]int comparisonWindowWidth)
        {
            // Always takes the parallel ring-buffer path; the estimate is the variance that
            // General.Variance reports for Subtract applied to the raw series and this moving
            // average.
            double[] averaged = MovingAverageByRingBuffer(false, dataSeries, comparisonWindowWidth);
            return General.Variance(Subtract(dataSeries, averaged));
        }

        /// <summary>
        /// NLMフィルタ処理を行います。
        /// </summary>
        /// <param name="runSingleThread">単一スレッドを限定します。</param>
        /// <param name="dataSeries">処理対象の配列。</param>
        /// <param name="comparisonWindowWidth">平均処理のためのウィンドウ幅(ローパスフィルタの比較ウィンドウ幅ではないので注意。奇数推奨)。</param>
        /// <param name="windowWidth">ウィンドウ幅(奇数を推奨)。</param>
        /// <param name="varianceCoefficient">分散係数。</param>
        /// <returns>NLMフィルタ処理された配列。</returns>
        public static double[] NlMeansFilter([In, MarshalAs(UnmanagedType.U1)]bool runSingleThread, [In]double[] dataSeries, [In]int comparisonWindowWidth, [In]int windowWidth, [In]double varianceCoefficient)
        {
            int length = dataSeries.Length;
            // The single-threaded moving average first serves to estimate the noise variance; the
            // same array then becomes the output buffer handed to the NLM handler.
            double[] result = MovingAverage(true, dataSeries, comparisonWindowWidth);
            double variance = General.Variance(Subtract(dataSeries, result));
            // A zero residual variance would put zero in the divisor of weightFactor; instead the
            // input is copied into result with General.CopyArray and returned unfiltered.
            if (variance == 0.0)
            {
                General.CopyArray(dataSeries, result);
                return result;
            }

            // The factor is negative for positive variance and coefficient; variance 4 with
            // coefficient 0.5 gives -0.5.
            double weightFactor = -1.0 / (variance * varianceCoefficient);
            // runSingleThread picks the path as in MovingAverage; the parallel pieces split
            // indices 0..length-1.
            if (runSingleThread)
            {
                NlMeansFilterHandler(dataSeries, result, comparisonWindowWidth, windowWidth, weightFactor, 0, length - 1);
            }
            else
            {
                IAsyncResult[] results = new IAsyncResult[parallelTaskCount];
                for (int i = 0; i < parallelTaskCount; i++)
                {
                    int startIndex;
                    int endIndex = General.CalcParallelTaskIndex(parallelTaskCount, length, i, out startIndex);
                    results[i] = OnNlMeansFilter.BeginInvoke(dataSeries, result, comparisonWindowWidth, windowWidth, weightFactor, startIndex, endIndex, null, null);
                }
                for (int i = 0; i < parallelTaskCount; i++)
                {
                    OnNlMeansFilter.EndInvoke(results[i]);
                }
            }
            return result;
        }
    }
}
