/*
 * Performs binary morphology on images whose pixels hold 0 for background and non-zero values for
 * foreground. Dilation and Erosion each make one pass over a 3×3 neighbourhood: they read only the
 * input image, write changes into a new image, and split the rows among asynchronous workers when
 * CheckSingleTask does not choose a single task. Thinning applies eight 3×3 masks in a fixed order
 * and deletes each foreground pixel whose neighbourhood matches the current mask. After each mask
 * it copies the result back into the input, and it repeats whole rounds until a round deletes
 * nothing. The workers update the shared counter thinningDeletedCount with Interlocked.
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
    using _Out_ = System.Runtime.InteropServices.OutAttribute;

    /// <summary>
    /// 二値画像に対する形態処理を行うためのクラスです。
    /// </summary>
    public class Morphology
    {
        /// <summary>
        /// Number of row bands for the parallel runs, fixed when the type is initialized.
        /// </summary>
        private static readonly int parallelTaskCount =
            Environment.ProcessorCount;

        /// <summary>
        /// Side length of the neighbourhood compared with each thinning mask; ThinningHandler's
        /// buffer d holds maskSize * maskSize values.
        /// </summary>
        private const int maskSize = 3;

        /// <summary>
        /// 背景輝度0。
        /// </summary>
        private const int m0 = 0;

        /// <summary>
        /// 対象輝度1。
        /// </summary>
        private const int m1 = 1;

        /// <summary>
        /// 輝度不問-1。
        /// </summary>
        private const int mx = -1;

        /// <summary>
        /// 細線化処理のマスクです。
        /// </summary>
        private static readonly double[][] thinningMasks;

        /// <summary>
        /// Starting value of the thinning deletion counter.
        /// </summary>
        private abstract class PrivateDefault
        {
            public const int thinningDeletedCount = 0;
        }

        /// <summary>
        /// 膨張・収縮処理用のデリゲート。
        /// </summary>
        /// <param name="sourceImage">処理対象の画像。</param>
        /// <param name="processedImage">処理後の画像。</param>
        /// <param name="startIndex">先頭行。</param>
        /// <param name="endIndex">最終行。</param>
        private delegate void ProcessEventHandler(
            [_In_] SimpleImage sourceImage,
            [_Out_] SimpleImage processedImage,
            [_In_] int startIndex,
            [_In_] int endIndex);

        /// <summary>
        /// 細線化処理用のデリゲート。
        /// </summary>
        /// <param name="maskIndex">マスクインデックス。</param>
        /// <param name="sourceImage">処理対象の画像。</param>
        /// <param name="processedImage">処理後の画像。</param>
        /// <param name="startIndex">先頭行。</param>
        /// <param name="endIndex">最終行。</param>
        private delegate void ThinningEventHandler(
            [_In_] int maskIndex,
            [_In_] SimpleImage sourceImage,
            [_Out_] SimpleImage processedImage,
            [_In_] int startIndex,
            [_In_] int endIndex);

        /// <summary>
        /// Delegates bound in the constructor, so the public methods can start the handlers with
        /// BeginInvoke.
        /// </summary>
        private ProcessEventHandler OnDilation;

        private ProcessEventHandler OnErosion;

        private ThinningEventHandler OnThinning;

        /// <summary>
        /// Number of pixels deleted in the current thinning round. Thinning resets it each round
        /// and the workers increment it with Interlocked. Because the field belongs to the
        /// instance, concurrent Thinning calls on one instance share it.
        /// </summary>
        private int thinningDeletedCount;

        /// <summary>
        /// Handles rows startIndex..endIndex inclusive. Each background pixel that has a neighbour
        /// exactly equal to m1 in its 3×3 block becomes m1 in processedImage. Reads come only from
        /// sourceImage and writes go only to processedImage.
        /// </summary>
        private void DilationHandler(
            [_In_] SimpleImage sourceImage,
            [_Out_] SimpleImage processedImage,
            [_In_] int startIndex,
            [_In_] int endIndex)
        {
            int x, y, w, h, sh, si,
                xx, yy;
            bool found;
            double[] sourceData;
            double[] processedData;
            Range xRange;
            Range yRange;
            Size imageSize;

            imageSize = sourceImage.PixelSize;
            w = imageSize.Width;
            imageSize = sourceImage.PixelSize;
            h = imageSize.Height;

            sourceData = sourceImage.Data;
            processedData = processedImage.Data;
            xRange = new Range(0, w - 1);
            yRange = new Range(0, h - 1);
            y = startIndex;
            if (startIndex <= endIndex)
            {
                do
                {
                    sh = y * w;
                    x = 0;
                    if (0 < w)
                    {
                        do
                        {
                            si = x + sh;

                            // Only background pixels can change here; every other pixel keeps
                            // whatever processedImage already holds.
                            if (sourceData[si] == m0)
                            {
                                found = false;
                                // The row loop also tests !found, so the search ends at the first
                                // neighbour equal to m1. Neighbours outside the image are skipped.
                                for (yy = y - 1; yy <= y + 1 && !found; ++yy)
                                {
                                    if (yRange.Contains(yy))
                                    {
                                        for (xx = x - 1; xx <= x + 1; ++xx)
                                        {
                                            if (xRange.Contains(xx) &&
                                                sourceData[yy * w + xx]
                                                    == m1)
                                            {
                                                found = true;
                                                break;
                                            }
                                        }
                                    }
                                }

                                if (found)
                                {
                                    processedData[si] = m1;
                                }
                            }

                            ++x;
                        } while (x < w);
                    }

                    ++y;
                } while (y <= endIndex);
            }
            return;
        }

        /// <summary>
        /// Any pixel that is not m0 becomes m0 when a neighbour inside the image equals m0.
        /// Out-of-image neighbours are skipped, so the image edge does not erode foreground: a
        /// pixel at (0, 0) whose three in-image neighbours are foreground stays as it is.
        /// </summary>
        private void ErosionHandler(
            [_In_] SimpleImage sourceImage,
            [_Out_] SimpleImage processedImage,
            [_In_] int startIndex,
            [_In_] int endIndex)
        {
            int x, y, w, h, sh, si,
                xx, yy;
            bool found;
            double[] sourceData;
            double[] processedData;
            Range xRange;
            Range yRange;
            Size imageSize;

            imageSize = sourceImage.PixelSize;
            w = imageSize.Width;
            imageSize = sourceImage.PixelSize;
            h = imageSize.Height;

            sourceData = sourceImage.Data;
            processedData = processedImage.Data;
            xRange = new Range(0, w - 1);
            yRange = new Range(0, h - 1);
            y = startIndex;
            if (startIndex <= endIndex)
            {
                do
                {
                    sh = y * w;
                    x = 0;
                    if (0 < w)
                    {
                        do
                        {
                            si = x + sh;

                            // Any non-zero value counts as foreground here, whereas dilation looks
                            // for neighbours exactly equal to m1.
                            if (sourceData[si] != m0)
                            {
                                found = false;
                                for (yy = y - 1; yy <= y + 1 && !found; ++yy)
                                {
                                    if (yRange.Contains(yy))
                                    {
                                        for (xx = x - 1; xx <= x + 1; ++xx)
                                        {
                                            if (xRange.Contains(xx)
                                                && sourceData[yy * w + xx]
                                                    == m0)
                                            {
                                                found = true;
                                                break;
                                            }
                                        }
                                    }
                                }

                                if (found)
                                {
                                    processedData[si] = m0;
                                }
                            }

                            ++x;
                        } while (x < w);
                    }

                    ++y;
                } while (y <= endIndex);
            }
            return;
        }

        /// <summary>
        /// 細線化のマスクを順に適用して細線化フィルのタ(Thinning filter)をかけて、その結果を
        /// メモリ上に置きます。
        /// </summary>
        /// <param name="maskIndex">マスクインデックス。</param>
        /// <param name="sourceImage">細線化対象の画像。</param>
        /// <param name="processedImage">処理後の画像。</param>
        /// <param name="startIndex">先頭の行インデックス。</param>
        /// <param name="endIndex">末尾の行インデックス。</param>
        private void ThinningHandler(
            [_In_] int maskIndex,
            [_In_] SimpleImage sourceImage,
            [_Out_] SimpleImage processedImage,
            [_In_] int startIndex,
            [_In_] int endIndex)
        {
            // For each non-background pixel, the 3×3 neighbourhood is copied into d and compared
            // cell by cell with the mask. If every cell matches, the pixel is set to m0 in
            // processedImage and counted.
            int x, y, w, h;
            double[] d;
            int i, index;
            double d0, d1;
            int j;
            double[] sourceData;
            double[] processedData;
            double[] mask;
            Range xRange;
            Range yRange;
            bool p;
            Size imageSize;

            imageSize = sourceImage.PixelSize;
            w = imageSize.Width;
            imageSize = sourceImage.PixelSize;
            h = imageSize.Height;
            sourceData = sourceImage.Data;
            processedData = processedImage.Data;
            d = new double[maskSize * maskSize];
            mask = thinningMasks[maskIndex];
            xRange = new Range(0, w - 1);
            yRange = new Range(0, h - 1);
            y = startIndex;
            if (startIndex <= endIndex)
            {
                do
                {
                    index = y * w;
                    x = 0;
                    if (0 < w)
                    {
                        do
                        {
                            i = x + index;

                            if (sourceData[i] != m0)
                            {
                                // d is reused for every pixel, so it is cleared first; cells that
                                // fall outside the image stay m0.
                                for (int k = 0; k < d.Length; ++k)
                                {
                                    d[k] = m0;
                                }

                                for (int yy = y - 1;
                                     yy <= y + 1;
                                     ++yy)
                                {
                                    if (yRange.Contains(yy))
                                    {
                                        // mi + xx + 4 equals (yy - y) * 3 + (xx - x) + 4, the
                                        // row-major index with the centre at 4. The top-left
                                        // neighbour maps to 0 and the bottom-right to 8.
                                        int mi = (yy - y) * 3 - x;
                                        int ii = yy * w;
                                        for (int xx = x - 1;
                                             xx <= x + 1;
                                             ++xx)
                                        {
                                            if (xRange.Contains(xx))
                                            {
                                                d[mi + xx + 4] =
                                                    sourceData[ii + xx];
                                            }
                                        }
                                    }
                                }

                                p = true;

                                // A cell matches when the mask holds m0 and the pixel is m0, when
                                // the mask holds m1 and the pixel is any non-zero value, or when
                                // the mask holds mx. The first mismatch rejects the pixel.
                                for (j = 0; j < mask.Length; ++j)
                                {
                                    d1 = d[j];
                                    d0 = mask[j];
                                    if (!(d0 == m0 && d1 == m0) &&
                                        !(d0 == m1 && d1 != m0) &&
                                        !(d0 == mx))
                                    {
                                        p = false;
                                        break;
                                    }
                                }

                                // Decisions read sourceImage and deletions are written only to
                                // processedImage, at the pixel's own index, so workers on
                                // different bands never write the same element.
                                if (p)
                                {
                                    processedData[i] = m0;
                                    Interlocked.Increment(
                                        ref thinningDeletedCount);
                                }
                            }

                            ++x;
                        } while (x < w);
                    }

                    ++y;
                } while (y <= endIndex);
            }
            return;
        }

        /// <summary>
        /// Binds each handler to its delegate field; the constructor sets up no other state.
        /// </summary>
        public Morphology()
        {
            OnDilation = new ProcessEventHandler(DilationHandler);
            OnErosion = new ProcessEventHandler(ErosionHandler);
            OnThinning = new ThinningEventHandler(ThinningHandler);
            return;
        }

        /// <summary>
        /// 二値画像に対して膨張処理を行います。
        /// </summary>
        /// <param name="binImage">処理対象の画像。</param>
        public SimpleImage Dilation(
            [_In_]
            SimpleImage binImage)
        {
            // Reads binImage and returns a new image. With several workers, each one handles a
            // band of rows from CalcParallelTaskIndex, and all of them write into the same
            // processed image at disjoint rows.
            int i, i2;
            SimpleImage processed;
            int size;
            IAsyncResult[] results;
            int startIndex, endIndex;
            int parallelCount;

            parallelCount = parallelTaskCount;
            Size binImageSize = binImage.PixelSize;
            size = binImageSize.Height;
            // processed is built from binImage before the handlers run, because the handlers write
            // only the pixels that change.
            processed = new SimpleImage(binImage);
            if (General.CheckSingleTask(parallelCount, size))
            {
                DilationHandler(
                    binImage, processed, 0, size - 1);
            }
            else
            {
                results = new IAsyncResult[parallelCount];
                for (i = 0; i < parallelCount; ++i)
                {
                    startIndex = 0;
                    endIndex = General.CalcParallelTaskIndex(
                        parallelCount, size, i, out startIndex);
                    results[i] = OnDilation.BeginInvoke(
                        binImage, processed, startIndex, endIndex, null, null);
                }

                for (i2 = 0; i2 < parallelCount; ++i2)
                {
                    // EndInvoke waits for each band and rethrows a worker's exception, so
                    // processed is complete when it is returned.
                    OnDilation.EndInvoke(results[i2]);
                }
            }

            return processed;
        }

        /// <summary>
        /// 二値画像に対して収縮処理を行います。
        /// </summary>
        /// <param name="binImage">処理対象の画像。</param>
        public SimpleImage Erosion(
            [_In_]
            SimpleImage binImage)
        {
            // Same flow as Dilation, but with ErosionHandler; binImage is only read.
            int i, i2;
            SimpleImage processed;
            int size;
            IAsyncResult[] results;
            int startIndex, endIndex;
            int parallelCount;

            parallelCount = parallelTaskCount;
            Size binImageSize = binImage.PixelSize;
            size = binImageSize.Height;
            // Built before the handlers run, because ErosionHandler writes only the pixels it
            // turns into m0.
            processed = new SimpleImage(binImage);
            if (General.CheckSingleTask(parallelCount, size))
            {
                ErosionHandler(
                    binImage, processed, 0, size - 1);
            }
            else
            {
                results = new IAsyncResult[parallelCount];
                for (i = 0; i < parallelCount; ++i)
                {
                    startIndex = 0;
                    endIndex = General.CalcParallelTaskIndex(
                        parallelCount, size, i, out startIndex);
                    results[i] = OnErosion.BeginInvoke(
                        binImage, processed, startIndex, endIndex, null, null);
                }

                for (i2 = 0; i2 < parallelCount; ++i2)
                {
                    // Waits for every band before the image is returned.
                    OnErosion.EndInvoke(results[i2]);
                }
            }

            return processed;
        }

        /// <summary>
        /// 二値画像に細線化フィルターをかけて細線化を行います。
        /// </summary>
        /// <param name="binImage">処理対象の画像。</param>
        public SimpleImage Thinning(
            [_In_][_Out_] SimpleImage binImage)
        {
            // Changes binImage in place as well as returning processedImage: after each mask, the
            // processed data is copied back into binImage so the next mask works on the updated
            // pixels.
            int i, i2, parallelCount;
            SimpleImage processedImage;
            int h;
            IAsyncResult[] results;
            int startIndex;
            int endIndex;
            int thinningCount;
            Size binImageSize;

            parallelCount = parallelTaskCount;
            binImageSize = binImage.PixelSize;
            h = binImageSize.Height;
            binImageSize = binImage.PixelSize;
            // Element count for Array.Copy: width * height, which covers the whole flat pixel
            // array.
            thinningCount = binImageSize.Height * binImageSize.Width;
            processedImage = new SimpleImage(binImage);
            do
            {
                // Reset once per round, so a deletion by any of the eight masks keeps the outer
                // loop going.
                thinningDeletedCount = 0;

                // Masks run in the fixed order of thinningMasks, and each pass applies a single
                // mask across the whole image.
                for (i = 0; i < thinningMasks.Length; ++i)
                {
                    if (General.CheckSingleTask(parallelCount, h))
                    {
                        ThinningHandler(
                            i, binImage, processedImage, 0, h - 1);
                    }
                    else
                    {
                        results = new IAsyncResult[parallelCount];
                        for (i2 = 0; i2 < parallelCount; ++i2)
                        {
                            startIndex = 0;
                            endIndex = General.CalcParallelTaskIndex(
                                parallelCount, h, i2, out startIndex);
                            results[i2] = OnThinning.BeginInvoke(
                                i, binImage, processedImage,
                                startIndex, endIndex, null, null);
                        }

                        for (int j = 0; j < parallelCount; ++j)
                        {
                            OnThinning.EndInvoke(results[j]);
                        }
                    }

                    // Copying after every mask, rather than once per round, lets each later mask
                    // in the same round see the deletions made by earlier ones.
                    Array.Copy(processedImage.Data, binImage.Data, thinningCount);
                }

            } while (thinningDeletedCount > 0);

            // Returned after a round in which no mask matched any pixel; the last copy leaves
            // binImage holding the same data.
            return processedImage;
        }

        /// <summary>
        /// Builds eight masks of nine values each, in row-major order with the top row first and
        /// the centre at index 4. A 0 cell requires background, a 1 cell requires foreground, and a
        /// -1 cell is ignored. Every mask holds 1 at the centre, which fits ThinningHandler's rule
        /// that only non-background pixels are tested.
        /// </summary>
        static Morphology()
        {
            double[] l, l1;

            l = new double[] { 0, 0, -1, 
                               0, 1, 1, 
                               -1, 1, -1 };
            l1 = new double[] { 0, 0, 0,
                                -1, 1, -1,
                                1, 1, -1 };
            double[] u = new double[] { -1, 0, 0, 
                                        1, 1, 0, 
                                        -1, 1, -1 };
            double[] r = new double[] { 1, -1, 0, 
                                        1, 1, 0, 
                                        -1, -1, 0 };
            double[] ur = new double[] { -1, 1, -1, 
                                         1, 1, 0, 
                                         -1, 0, 0 };
            double[] dl = new double[] { -1, 1, 1, 
                                         -1, 1, -1, 
                                         0, 0, 0 };
            double[] dll = new double[] { -1, 1, -1, 
                                          0, 1, 1, 
                                          0, 0, -1 };
            double[] dt = new double[] { 0, -1, -1, 
                                         0, 1, 1, 
                                         0, -1, 1 };
            // The order of this array is the order in which Thinning applies the masks in each
            // round.
            thinningMasks = new double[][] { l, l1, u, r, ur, dl, dll, dt };
        }

    }
}
