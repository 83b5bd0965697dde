/*
 * Runs a mean-shift pass over a single-channel image. MakeRandomPosList builds a shuffled list of
 * pixel offsets inside a disc of radius rp_. MakeMeanMap then sends every pixel through CalcMean,
 * which takes a kernel-weighted average of up to n_ of those offsets whose intensity lies within
 * ri_ of the pixel, and stores the resulting position in meanPos_ and the source value there in
 * meanImage_. Segmentation follows the stored positions for a few hops from each pixel and paints
 * the pixel with the source value where its chain settles. Rows are split among asynchronous
 * delegate workers that write disjoint rows of the shared arrays, so the calls must run in the
 * order MakeRandomPosList, MakeMeanMap, Segmentation.
 */
namespace Caldafen.ImageProcess
{
    using System;
    using System.Drawing;
    using System.Linq;
    using System.Threading;
    using DaldeRex;
    using Caldafen.Image;
    using _In_ = System.Runtime.InteropServices.InAttribute;

    /// <summary>
    /// Keeps the parameters, the source image and the per-pixel results between calls, so
    /// MakeMeanMap and Segmentation work on the state left by the previous step.
    /// </summary>
    public class MeanShift
    {
        /// <summary>
        /// Selects which branch of the switch in CalcMean computes the sample weights.
        /// </summary>
        public enum KernelFunctionType
        {
            gaussian = 0,
            epanechnikov = 1,
        }

        /// <summary>
        /// Starting values for the counters and the stop flag, assigned in the constructor.
        /// </summary>
        private abstract class PrivateDefault
        {
            public const int movedCount = 0;
            public const int progressCount = 0;
            public const bool stopped = false;
        }

        /// <summary>
        /// Number of row bands that MakeMeanMap and Segmentation use on the parallel path; it is
        /// read once, when the type is initialized.
        /// </summary>
        private static readonly int parallelTaskCount =
            Environment.ProcessorCount;

        /// <summary>
        /// Signature of MakeMeanMapHandler, so the handler can be started with BeginInvoke on an
        /// inclusive range of rows.
        /// </summary>
        private delegate void MakeMeanMapEventHandler(
            [_In_] int startIndex,
            [_In_] int endIndex);

        private MakeMeanMapEventHandler OnMakeMeanMap;

        /// <summary>
        /// Signature of SegmentationHandler; all workers receive the same output array and each
        /// gets its own inclusive row range.
        /// </summary>
        private delegate void SegmentationEventHandler(
            [_In_] int[] segmentationData,
            [_In_] double posThreshold,
            [_In_] int startIndex,
            [_In_] int endIndex);

        private SegmentationEventHandler OnSegmentation;

        private KernelFunctionType kernelFunction_;

        /// <summary>
        /// Radius in pixels of the sample disc built by MakeRandomPosList; CalcMean also divides
        /// offsets by it and scales the weighted mean back up by it.
        /// </summary>
        private int rp_;

        /// <summary>
        /// Half-width of the intensity window around the centre pixel in CalcMean, and the divisor
        /// that normalizes intensity differences.
        /// </summary>
        private int ri_;

        /// <summary>
        /// Upper limit on the number of accepted samples per pixel in CalcMean.
        /// </summary>
        private int n_;

        private SimpleImage sourceImage_;

        /// <summary>
        /// For each pixel, the source value at its mean-shift target, truncated to int; MakeMeanMap
        /// fills it in place.
        /// </summary>
        private SimpleImage32 meanImage_;

        /// <summary>
        /// Target position of each pixel in row-major order (index y * width + x). Segmentation
        /// follows these links, so MakeMeanMap has to fill the array first; until then every entry
        /// is the default Point (0, 0).
        /// </summary>
        private Point[] meanPos_;

        /// <summary>
        /// Inclusive column range 0..width-1. CalcMean uses it to skip offsets that fall outside
        /// the image and to clamp the mean position.
        /// </summary>
        private Range xRange;

        private Range yRange;

        /// <summary>
        /// Shuffled offsets inside the disc of radius rp_. The field stays null until
        /// MakeRandomPosList runs.
        /// </summary>
        private Point[] randomPosList;

        /// <summary>
        /// Number of pixels whose target differs from the pixel itself in the last MakeMeanMap run.
        /// Workers increment it with Interlocked.
        /// </summary>
        private int movedCount;

        /// <summary>
        /// Host thread used for stop checks and progress callbacks on the parallel path of
        /// MakeMeanMap; it may be null, in which case no polling happens.
        /// </summary>
        private AoThread thread;

        /// <summary>
        /// Number of pixels processed so far in MakeMeanMap. The polling loop compares it with
        /// GetProgressGoalCount.
        /// </summary>
        private int progressCount;

        /// <summary>
        /// Set when thread.WaitStop reports a stop during MakeMeanMap, and reset at the start of
        /// each run.
        /// </summary>
        private bool stopped;

        /// <summary>
        /// ガウシアンカーネルの勾配を算出する。
        /// </summary>
        /// <param name="dx">X方向偏差。</param>
        /// <param name="dy">Y方向偏差。</param>
        /// <param name="di">輝度偏差。</param>
        /// <returns>ガウシアンカーネルの勾配。</returns>
        private double GaussianGp(
            [_In_] double dx,
            [_In_] double dy,
            [_In_] double di)
        {
            // The result is -0.5 · exp(-(dx²+dy²)/2) · exp(-di²/2); with all three deviations 0 it
            // is -0.5.
            double xy = -Math.Exp(-(dx * dx + dy * dy) * 0.5) * 0.5;
            return Math.Exp(-(di * di) * 0.5) * xy;
        }

        /// <summary>
        /// ガウシアンカーネルの勾配を算出する。
        /// </summary>
        /// <param name="dx">X方向偏差。</param>
        /// <param name="dy">Y方向偏差。</param>
        /// <param name="di">輝度偏差。</param>
        /// <returns>ガウシアンカーネルの勾配。</returns>
        private double GaussianGi(
            [_In_] double dx,
            [_In_] double dy,
            [_In_] double di)
        {
            // Mathematically the same product as GaussianGp, only multiplied in a different order.
            double xy = Math.Exp(-(dx * dx + dy * dy) * 0.5);
            return -Math.Exp(-(di * di) * 0.5) * 0.5 * xy;
        }

        /// <summary>
        /// エパネチニコフカーネルの勾配を算出する。
        /// </summary>
        /// <param name="dx">X方向偏差。</param>
        /// <param name="dy">Y方向偏差。</param>
        /// <param name="di">輝度偏差。</param>
        /// <returns>エパネチニコフカーネルの勾配。</returns>
        private double EpanechnikovGp(
            [_In_] double dx,
            [_In_] double dy,
            [_In_] double di)
        {
            // Only di is read, giving di² - 1; for example, di = 0.5 gives -0.75.
            return (1 - (di * di)) * -1;
        }

        /// <summary>
        /// エパネチニコフカーネルの勾配を算出する。
        /// </summary>
        /// <param name="dx">X方向偏差。</param>
        /// <param name="dy">Y方向偏差。</param>
        /// <param name="di">輝度偏差。</param>
        /// <returns>エパネチニコフカーネルの勾配。</returns>
        private double EpanechnikovGi(
            [_In_] double dx,
            [_In_] double dy,
            [_In_] double di)
        {
            // Only dx and dy are read, giving dx² + dy² - 1; for example, dx = 0.6 and dy = 0.8
            // give 0.
            return (1 - ((dx * dx) + (dy * dy))) * -1;
        }

        /// <summary>
        /// Worker for an inclusive range of rows. Each pixel goes through CalcMean, and the
        /// returned point and the source value at that point are stored at the pixel's own index,
        /// so bands given to different workers never write the same element.
        /// </summary>
        private void MakeMeanMapHandler(
            [_In_] int startIndex,
            [_In_] int endIndex)
        {
            int i, x, y, width, index;
            Point yp;
            Point newYp;
            double[] sourceData;
            int[] meanData;
            Size sourceImagePixelSize;

            sourceImagePixelSize = sourceImage_.PixelSize;
            width = sourceImagePixelSize.Width;

            sourceData = sourceImage_.Data;
            meanData = meanImage_.Data;
            y = startIndex;
            if (startIndex <= endIndex)
            {
                // index holds y * width, the offset of the current row's start in the flat arrays,
                // and it advances by width with each row.
                index = y * width;
                do
                {
                    x = 0;
                    if (0 < width)
                    {
                        do
                        {
                            yp = new Point(x, y);
                            newYp = yp;
                            int intensity;

                            newYp = CalcMean(yp, out intensity);
                            i = newYp.Y * width + newYp.X;
                            // meanImage_ receives the source value found at the returned point;
                            // the cast truncates the double toward zero.
                            meanData[index + x] = (int)sourceData[i];
                            ref Point meanPos = ref meanPos_[index + x];
                            meanPos = newYp;

                            // A pixel counts as moved when its target is not the pixel itself. The
                            // shared counters use Interlocked because several workers update them
                            // at once.
                            if (x != newYp.X ||
                                y != newYp.Y)
                            {
                                Interlocked.Increment(ref movedCount);
                            }

                            // One tick per pixel, so a full run ends at width * height, which is
                            // the value GetProgressGoalCount returns.
                            Interlocked.Increment(ref progressCount);

                            ++x;
                        } while (x < width);
                    }

                    ++y;
                    index = index + width;
                } while (y <= endIndex);
            }
            return;
        }

        /// <summary>
        /// Worker for an inclusive row range. From each pixel it follows the links in meanPos_
        /// until two consecutive points are within posThreshold or the hop limit is reached. It
        /// then writes the source value at the last point into segmentationData at the pixel's
        /// index.
        /// </summary>
        private void SegmentationHandler(
            [_In_] int[] segmentationData,
            [_In_] double posThreshold,
            [_In_] int startIndex,
            [_In_] int endIndex)
        {
            int x, y;
            int se, iterations;
            Point p0;
            Point p1;
            int yy0, yy1;
            int t, index;
            double distance;
            double[] distances;
            Size imageSize;

            imageSize = sourceImage_.PixelSize;
            // Hop limit: the first link plus at most one more per iteration, so each pixel needs
            // at most six meanPos_ lookups.
            iterations = 5;
            // In this method x holds the image width and distances holds the source pixel values.
            x = imageSize.Width;

            distances = sourceImage_.Data;
            y = startIndex;
            if (startIndex <= endIndex)
            {
                index = y * x;
                do
                {
                    se = 0;
                    if (0 < x)
                    {
                        do
                        {
                            t = index + se;
                            p0 = new Point(se, y);
                            p1 = meanPos_[index + se];

                            for (int i = 0; i < iterations; ++i)
                            {
                                // The walk stops when the current link is short enough; otherwise
                                // p0 moves to the target and p1 to the target's own target.
                                if (Variety.Distance(p0, p1) <= posThreshold)
                                {
                                    break;
                                }

                                p0 = p1;
                                yy0 = p0.Y * x + p0.X;
                                p1 = meanPos_[yy0];
                                distance = Variety.Distance(p0, p1);

                                if (distance <= posThreshold)
                                {
                                    break;
                                }
                            }

                            yy1 = p1.Y * x + p1.X;
                            // Each pixel takes the source value, truncated to int, of the point
                            // where its chain stopped.
                            segmentationData[t] = (int)distances[yy1];
                            ++se;
                        } while (se < x);
                    }

                    ++y;
                    index = index + x;
                } while (y <= endIndex);
            }
            return;
        }

        /// <summary>
        /// 座標を指定してその周囲の重み付き平均値を求め、その座標を返す。
        /// </summary>
        /// <param name="yp">座標。</param>
        /// <param name="intensity">輝度。</param>
        /// <returns>当該周囲における重み付き平均値を登録した座標。</returns>
        private Point CalcMean(
            [_In_] Point yp,
            [System.Runtime.InteropServices.Out] out int intensity)
        {
            // Samples are taken in the shuffled order of randomPosList. An offset is used only if
            // its pixel lies inside the image and its intensity lies in the window int0 ± ri_, and
            // scanning stops after n_ accepted samples. When the disc holds more usable pixels
            // than n_, the result therefore depends on the seed given to MakeRandomPosList.
            int w, i, h;
            double gp;
            double gi;
            double sumGp;
            double sumGi;
            double xSum;
            double ySum;
            double intSum;
            double int0;
            double nowInt;
            int c;
            int x, x0;
            int y, y0;
            double dx, dy;
            double yy;

            Size sourceImageSize;

            sourceImageSize = sourceImage_.PixelSize;
            w = sourceImageSize.Width;
            x0 = yp.X;
            y0 = yp.Y;
            double[] sourceData;

            sourceData = sourceImage_.Data;

            // int0 is the centre pixel's value, and the window built next spans int0 - ri_ to int0
            // + ri_.
            int0 = sourceData[y0 * w + x0];
            yy = ri_;
            RangeD intRange = new RangeD(int0 - yy, yy + int0);
            ySum = 0;
            xSum = 0;
            intSum = 0;
            sumGi = 0;
            sumGp = 0;
            c = 0;

            switch (kernelFunction_)
            {
                case KernelFunctionType.gaussian:
                    {
                        Point gaussianYp;

                        // Offsets are relative to the centre; each one is turned into an absolute
                        // pixel and skipped if it falls outside xRange or yRange.
                        for (i = 0; i < randomPosList.Length; ++i)
                        {
                            gaussianYp = randomPosList[i];
                            x = gaussianYp.X + x0;
                            y = gaussianYp.Y + y0;
                            if (xRange.Contains(x) &&
                                yRange.Contains(y))
                            {
                                nowInt = sourceData[y * w + x];

                                if (intRange.Contains(nowInt))
                                {
                                    // Normalized deviations: yy is the x offset over rp_, cx the y
                                    // offset over rp_, and ci the intensity difference over ri_.
                                    // For example, with rp_ = 4 the offset (2, -4) gives yy = 0.5
                                    // and cx = -1.
                                    dx = gaussianYp.X;

                                    yy = dx / rp_;
                                    dy = gaussianYp.Y;
                                    double cx = dy / rp_;
                                    double ci = (nowInt - int0) / ri_;

                                    // Inline form of GaussianGp and GaussianGi: gp and gi both
                                    // come out as -0.5 · exp(-(yy²+cx²)/2) · exp(-ci²/2). The
                                    // offset (rp_, 0) with ci = 0 gives about -0.303.
                                    double arg = -(cx * cx + yy * yy) * 0.5d;
                                    double g = -Math.Exp(arg) * 0.5d;

                                    arg = -(ci * ci) * 0.5d;
                                    gp = Math.Exp(arg) * g;
                                    gi = Math.Exp(arg) * -0.5d * Math.Exp(-(cx * cx + yy * yy) * 0.5);

                                    xSum += (gp * yy);
                                    ySum += (gp * cx);
                                    // In this branch intSum adds the raw intensity, whereas the
                                    // Epanechnikov branch adds gi * ci.
                                    intSum += nowInt;
                                    sumGp += gp;
                                    sumGi += gi;
                                    ++c;

                                    // The check runs after c is incremented, so with n_ of 1 or
                                    // less exactly one accepted sample is used.
                                    if (c >= n_)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                        break;
                    }
                case KernelFunctionType.epanechnikov:
                    {
                        Point gaussianYp;

                        for (i = 0; i < randomPosList.Length; ++i)
                        {
                            gaussianYp = randomPosList[i];
                            x = gaussianYp.X + x0;
                            y = gaussianYp.Y + y0;
                            if (xRange.Contains(x) &&
                                yRange.Contains(y))
                            {
                                nowInt = sourceData[y * w + x];

                                if (intRange.Contains(nowInt))
                                {
                                    dx = gaussianYp.X;

                                    yy = dx / rp_;
                                    dy = gaussianYp.Y;
                                    double cx = dy / rp_;
                                    double ci = (nowInt - int0) / ri_;

                                    // The arguments are the normalized x, y and intensity
                                    // deviations. gp feeds the position sums and gi feeds the
                                    // intensity sum.
                                    gp = EpanechnikovGp(yy, cx, ci);
                                    gi = EpanechnikovGi(yy, cx, ci);

                                    xSum += (gp * yy);
                                    ySum += (gp * cx);
                                    intSum += (gi * ci);
                                    sumGp += gp;
                                    sumGi += gi;
                                    ++c;

                                    if (c >= n_)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                        break;
                    }
            }

            //重みづけした座標の平均値を出す。
            h = General.Round(intSum / sumGi);
            // intensity is first set to the rounded ratio intSum / sumGi, then replaced below by
            // that ratio scaled by ri_ and shifted by int0.
            intensity = h;
            double hh = h;
            // The gp-weighted average of the normalized offsets is scaled back by rp_ and added to
            // the centre. Example with rp_ = 4: samples (0,0) with gp -0.5 and (4,0) with gp about
            // -0.303 give 0.303 / 0.803 ≈ 0.377, which is about 1.51 pixels right of x0 before
            // rounding.
            int meanX = General.Round(rp_ * (xSum / sumGp) + x0);
            int meanY = General.Round(rp_ * (ySum / sumGp) + y0);

            intensity = General.Round(ri_ * hh + int0);

            // Clamping keeps the returned point inside the image, so callers can use it directly
            // as an index into the flat arrays.
            meanX = xRange.Limit(meanX);
            meanY = yRange.Limit(meanY);
            return new Point(meanX, meanY);
        }

        /// <summary>
        /// Sets up only the storage sized to the source image. randomPosList stays null here, so
        /// MakeRandomPosList has to run before MakeMeanMap.
        /// </summary>
        public MeanShift(
                [_In_] AoThread subThread,
                [_In_] KernelFunctionType kernelFunction,
                [_In_] int rp,
                [_In_] int ri,
                [_In_] int n,
                [_In_] SimpleImage sourceImage)
        {
            this.movedCount = PrivateDefault.movedCount;
            this.kernelFunction_ = kernelFunction;
            this.rp_ = rp;
            this.ri_ = ri;
            this.n_ = n;
            this.sourceImage_ = sourceImage;
            Size sourceImageSize;

            sourceImageSize = sourceImage.PixelSize;
            this.meanImage_ = new SimpleImage32(sourceImageSize);

            // One target position per pixel in row-major order; all entries are (0, 0) until
            // MakeMeanMap writes them.
            this.meanPos_ = new Point[sourceImage_.PixelSize.Height *
                sourceImage_.PixelSize.Width];

            sourceImageSize = sourceImage.PixelSize;
            // Inclusive index ranges, used to reject and to clamp coordinates.
            this.xRange = new Range(0, sourceImageSize.Width - 1);
            sourceImageSize = sourceImage.PixelSize;
            this.yRange = new Range(0, sourceImageSize.Height - 1);

            this.movedCount = 0;
            this.thread = subThread;
            this.progressCount = PrivateDefault.progressCount;
            this.stopped = PrivateDefault.stopped;

            // Delegates that wrap the handlers so the public methods can start them asynchronously
            // with BeginInvoke.
            OnMakeMeanMap = new MakeMeanMapEventHandler(MakeMeanMapHandler);
            OnSegmentation = new SegmentationEventHandler(SegmentationHandler);
            return;
        }

        public SimpleImage SourceImage
        {
            get
            {
                return this.sourceImage_;
            }
        }

        public KernelFunctionType KernelFunction
        {
            get
            {
                return this.kernelFunction_;
            }
            set
            {
                this.kernelFunction_ = value;
            }
        }

        /// <summary>
        /// randomPosList is rebuilt only by MakeRandomPosList. After Rp changes, CalcMean keeps
        /// sampling the old disc while normalizing by the new radius.
        /// </summary>
        public int Rp
        {
            get
            {
                return this.rp_;
            }
            set
            {
                this.rp_ = value;
            }
        }

        public int Ri
        {
            get
            {
                return this.ri_;
            }
            set
            {
                this.ri_ = value;
            }
        }

        public int N
        {
            get
            {
                return this.n_;
            }
            set
            {
                this.n_ = value;
            }
        }

        public SimpleImage32 MeanImage
        {
            get
            {
                return this.meanImage_;
            }
        }

        /// <summary>
        /// Returns the internal array itself, so callers see later MakeMeanMap writes, and their
        /// own writes change what Segmentation follows.
        /// </summary>
        public Point[] MeanPos
        {
            get
            {
                return meanPos_;
            }
        }

        /// <summary>
        /// 原点からの半径以内にある座標のテーブルを作成し、
        /// 乱数で並べ替えてそれを標本にします。
        /// </summary>
        /// <param name="seed">乱数のシード。</param>
        public void MakeRandomPosList([_In_] int seed)
        {
            // Makes two passes over the square [-rp_, rp_]²: the first counts offsets whose
            // Euclidean length is at most rp_ to size the array, and the second fills it in row
            // order. rp_ = 1 yields 5 offsets, rp_ = 2 yields 13, and a negative rp_ yields an
            // empty list.
            int x, y, j;
            int c;
            double r;
            int doubleRp;
            Random random;
            Point yp;
            Point[] randomPos;
            int r2;
            int d;
            double rr;

            c = 0;
            d = rp_;
            for (y = -d; y <= d; ++y)
            {
                for (x = -d; x <= d; ++x)
                {
                    rr = Math.Sqrt(x * x + y * y);

                    if (rr <= rp_)
                    {
                        ++c;
                    }
                }
            }

            randomPosList = new Point[c];

            d = rp_;
            doubleRp = d;
            j = 0;
            for (y = -d; y <= d; ++y)
            {
                r2 = y * y;
                for (x = -doubleRp; x <= rp_; ++x)
                {
                    r = Math.Sqrt(x * x + r2);

                    if (r <= rp_)
                    {
                        yp = new Point(x, y);
                        ref Point randomP = ref randomPosList[j];
                        ++j;
                        randomP = yp;
                    }
                }
            }

            // Fisher–Yates shuffle: position j is swapped with a random index in [j, Length), so
            // the final order depends only on the list and the seed.
            random = new Random(seed);

            j = 0;
            randomPos = randomPosList;
            for (d = randomPos.Length - 1; j < d; ++j)
            {
                c = random.Next(j, randomPos.Length);
                randomPos = this.randomPosList;
                yp = randomPos[j];
                randomPos[j] = randomPos[c];
                randomPos[c] = yp;
            }
            return;
        }

        /// <summary>
        /// Number of pixels, which is also how many times MakeMeanMapHandler increments
        /// progressCount during a full run.
        /// </summary>
        public int GetProgressGoalCount()
        {
            Size size0 = this.sourceImage_.PixelSize;
            Size size1 = this.sourceImage_.PixelSize;
            return size1.Height * size0.Width;
        }

        /// <summary>
        /// Resets the counters, then either processes every row on the calling thread or splits the
        /// rows into parallelCount bands with one asynchronous worker per band.
        /// </summary>
        public void MakeMeanMap()
        {
            int size;
            int i, i2;
            IAsyncResult[] results;
            int totalCount;
            int startIndex;
            int endIndex;
            int parallelCount;

            parallelCount = parallelTaskCount;
            totalCount = GetProgressGoalCount();
            progressCount = 0;
            stopped = false;
            Size sourceImageSize = sourceImage_.PixelSize;
            size = sourceImageSize.Height;
            movedCount = 0;

            // On the single-task path the rows run on the calling thread, and no stop checks or
            // progress reports go through thread.
            if (General.CheckSingleTask(parallelCount, size))
            {
                MakeMeanMapHandler(0, size - 1);
            }
            else
            {
                results = new IAsyncResult[parallelCount];
                for (i = 0; i < parallelCount; ++i)
                {
                    startIndex = 0;
                    // CalcParallelTaskIndex returns the band's last row and sets its first row
                    // through the out parameter.
                    endIndex = General.CalcParallelTaskIndex(
                        parallelCount, size, i, out startIndex);
                    results[i] = OnMakeMeanMap.BeginInvoke(
                        startIndex, endIndex, null, null);
                }

                // While the workers run, the calling thread polls: each round asks thread.WaitStop
                // whether to stop and otherwise reports progressCount through thread.InvokeMain.
                if (thread != null)
                {
                    while (progressCount < totalCount)
                    {
                        if (thread.WaitStop())
                        {
                            // A stop request ends only this polling loop. The workers still run to
                            // the end of their rows, and EndInvoke below waits for them.
                            stopped = true;
                            break;
                        }

                        thread.InvokeMain(progressCount);
                    }
                }

                // EndInvoke blocks until each worker ends and rethrows any exception the worker
                // raised, so the result arrays are complete when the method returns.
                for (i2 = 0; i2 < parallelCount; ++i2)
                {
                    OnMakeMeanMap.EndInvoke(results[i2]);
                }
            }
        }

        /// <summary>
        /// Builds a new image the size of the source and fills it band by band from the targets
        /// that MakeMeanMap left in meanPos_.
        /// </summary>
        public SimpleImage32 Segmentation(
            [_In_] double posThreshold)
        {
            int i, i2;
            SimpleImage32 segmentation;
            int size;
            IAsyncResult[] results;
            int startIndex, endIndex;
            int parallelCount;
            int[] data;

            parallelCount = parallelTaskCount;
            segmentation = new SimpleImage32(sourceImage_.PixelSize);
            data = segmentation.Data;
            Size sourceImageSize = this.sourceImage_.PixelSize;
            size = sourceImageSize.Height;
            // Uses the same split as MakeMeanMap but without progress reporting; all workers write
            // into the one data array, each in its own rows.
            if (General.CheckSingleTask(parallelCount, size))
            {
                SegmentationHandler(data, posThreshold, 0, size - 1);
            }
            else
            {
                results = new IAsyncResult[parallelCount];
                for (i = 0; i < parallelCount; ++i)
                {
                    startIndex = 0;
                    endIndex = General.CalcParallelTaskIndex(
                        parallelCount, size, i, out startIndex);
                    results[i] = OnSegmentation.BeginInvoke(
                        data, posThreshold,
                        startIndex, endIndex, null, null);
                }

                for (i2 = 0; i2 < parallelCount; ++i2)
                {
                    OnSegmentation.EndInvoke(results[i2]);
                }
            }

            // Returned only after EndInvoke has waited for every worker.
            return segmentation;
        }
    }
}
