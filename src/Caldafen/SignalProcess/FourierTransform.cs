/*
 * Computes one- and two-dimensional Fourier transforms of complex series and images, plus
 * frequency-domain filters built on them: differentiation, sharpening, Gaussian blur, Wiener
 * deconvolution and the Hilbert analytic signal. Most public methods cut an index range into
 * parallelTaskCount slices. They start a handler on each slice through its delegate's BeginInvoke
 * and wait on EndInvoke, or they call the handler once when General.CheckSingleTask allows. A 2D
 * transform runs TransformRows over the rows, transposes, runs it again and transposes back. Each
 * instance caches tables for its last sizes n, w and h. Its workers share progressCount and
 * stopped with a caller that polls an optional AoThread.
 */
using System;
using System.Drawing;
using System.Numerics;
using DaldeRex;
using Caldafen.Image;

namespace Caldafen.SignalProcess
{
    public partial class FourierTransform
    {
        /// <summary>
        /// Each delegate below is the signature of a worker handler. The trailing startIndex and
        /// endIndex give an inclusive slice of rows, columns or flat elements, so one job can be
        /// split across several BeginInvoke calls.
        /// </summary>
        private delegate void BlurEventHandler(Complex[] spectrum, Size pixelSize, double sigma, int startIndex, int endIndex);

        private delegate void ByteToComplexEventHandler(SimpleImage8 image, SimpleImageC complexImage, int startIndex, int endIndex);

        private delegate void ComplexToByteEventHandler(SimpleImageC complexImage, SimpleImage8 image, int startIndex, int endIndex);

        private delegate void ComplexToDoubleEventHandler(Complex[] complexSeries, double[] doubleSeries, int startIndex, int endIndex);

        private delegate void ComplexToPolarEventHandler(Complex[] complexSeries, double[] rSeries, double[] thetaSeries, int startIndex, int endIndex);

        private delegate void Dft1DEventHandler(Complex[] dataSeries, Complex[] spectrum, int startIndex, int endIndex);

        private delegate void ExtendHorizontalBEventHandler(SimpleImage8 image, SimpleImageC extendedImage, int startIndex, int endIndex);

        private delegate void ExtendHorizontalEventHandler(SimpleImage image, SimpleImage extendedImage, int startIndex, int endIndex);

        private delegate void ExtendVerticalBEventHandler(SimpleImage8 image, SimpleImageC extendedImage, int startIndex, int endIndex);

        private delegate void ExtendVerticalEventHandler(SimpleImage image, SimpleImage extendedImage, int startIndex, int endIndex);

        private delegate void ExtractFromMirrorQuadrupleBEventHandler(SimpleImageC image, SimpleImage8 extractedImage, int startIndex, int endIndex);

        private delegate void ExtractFromMirrorQuadrupleEventHandler(SimpleImage image, SimpleImage extractedImage, int startIndex, int endIndex);

        /// <summary>
        /// sineTable and bitRevTable must be built for pixelSize.Width. A null bitRevTable makes
        /// TransformRows use the direct DFT instead of the radix-2 butterflies.
        /// </summary>
        private delegate void Fft2DEventHandler(Complex[] image, Size pixelSize, double[] sineTable, int[] bitRevTable, int startIndex, int endIndex);

        private delegate void PolarToComplexEventHandler(double[] rSeries, double[] thetaSeries, Complex[] complexSeries, int startIndex, int endIndex);

        private delegate void PolarToDoublesEventHandler(double[] rSeries, double[] thetaSeries, double[] xSeries, double[] ySeries, int startIndex, int endIndex);

        private delegate void RealToComplexEventHandler(double[] xSeries, Complex[] complexSeries, int startIndex, int endIndex);

        private delegate void SharpenEventHandler(Complex[] spectrum, Size pixelSize, double intensity, int startIndex, int endIndex);

        private delegate void SpectrumProcessEventHandler(Complex[] spectrum, Size pixelSize, int startIndex, int endIndex);

        private delegate void TransposeEventHandler(Complex[] image, Complex[] transposedImage, Size pixelSize, int startIndex, int endIndex);

        private delegate void WienerFilterEventHandler(Complex[] spectrum, Size pixelSize, double sigma, double uvSnRatio, int startIndex, int endIndex);

        /// <summary>
        /// Holds constants equal to the values Initialize assigns to n, w, h, progressCount and
        /// stopped.
        /// </summary>
        private abstract class PrivateDefault
        {
            public const int n = 256;
            public const int w = 256;
            public const int h = 256;
            public const int progressCount = 0;
            public const bool stopped = false;

        }

        private const int minimumSampleNum = 4;
        private const int minimumPixelSize = 16;

        /// <summary>
        /// 2π, used for angles and for scaling bin indices to radian frequencies.
        /// </summary>
        public const double pi2 = Math.PI + Math.PI;

        /// <summary>
        /// Number of slices each parallel operation is cut into: one per logical processor, read at
        /// type initialization.
        /// </summary>
        private static readonly int parallelTaskCount = Environment.ProcessorCount;
        /// <summary>
        /// This delegate and the instance delegates further down target instance methods, so
        /// Initialize binds them. The static delegates that follow are bound by field initializers
        /// at type initialization.
        /// </summary>
        private TransposeEventHandler OnTranspose;
        private static ExtendHorizontalEventHandler OnExtendHorizontal = ExtendHorizontalHandler;
        private static ExtendVerticalEventHandler OnExtendVertical = ExtendVerticalHandler;
        private static ExtendHorizontalBEventHandler OnExtendHorizontalB = ExtendHorizontalBHandler;
        private static ExtendVerticalBEventHandler OnExtendVerticalB = ExtendVerticalBHandler;
        private static ExtractFromMirrorQuadrupleEventHandler OnExtractFromMirrorQuadruple = ExtractFromMirrorQuadrupleHandler;
        private static ExtractFromMirrorQuadrupleBEventHandler OnExtractFromMirrorQuadrupleB = ExtractFromMirrorQuadrupleBHandler;

        private static ComplexToDoubleEventHandler OnComplexToReal = ComplexToRealHandler;
        private static ComplexToDoubleEventHandler OnComplexToR = ComplexToRHandler;
        private static ComplexToDoubleEventHandler OnComplexToTheta = ComplexToThetaHandler;

        private static RealToComplexEventHandler OnRealToComplex = RealToComplexHandler;

        private static ByteToComplexEventHandler OnByteToComplex = ByteToComplexHandler;
        private static ComplexToByteEventHandler OnComplexToByte = ComplexToByteHandler;
        private static ComplexToPolarEventHandler OnComplexToPolar = ComplexToPolarHandler;
        private static PolarToComplexEventHandler OnPolarToComplex = PolarToComplexHandler;
        private static PolarToDoublesEventHandler OnPolarToDoubles = PolarToDoublesHandler;

        private Dft1DEventHandler OnDft1D;
        private Dft1DEventHandler OnIDft1D;
        private Fft2DEventHandler OnFft2D;
        private Fft2DEventHandler OnIFft2D;
        private SpectrumProcessEventHandler OnDifferentiate;
        private SharpenEventHandler OnSharpen;
        private WienerFilterEventHandler OnWienerFilter;
        private BlurEventHandler OnBlur;
        /// <summary>
        /// Length the 1D tables sinTable and bitReverseTable were built for. SetLength rebuilds
        /// them when Fft1D or IFft1D is called with another length.
        /// </summary>
        private int n;
        private double[] sinTable;
        private int[] bitReverseTable;
        /// <summary>
        /// Width and height of the last 2D transform. xSinTable and xBitReverseTable match w;
        /// ySinTable and yBitReverseTable match h. Fft2D and IFft2D rebuild a pair only when its
        /// dimension changes, and BlurHandler reads w and h directly.
        /// </summary>
        private int w;
        private int h;
        private double[] xSinTable;
        private double[] ySinTable;
        private int[] xBitReverseTable;
        private int[] yBitReverseTable;

        /// <summary>
        /// Optional caller thread. When it is set, Fft2D and IFft2D poll it while workers run, both
        /// to report progressCount and to honour a stop request.
        /// </summary>
        private AoThread thread;
        /// <summary>
        /// Counts the rows TransformRows has finished in the current 2D transform. Concurrent
        /// workers increment it with Interlocked, and it runs from 0 up to width plus height.
        /// </summary>
        private int progressCount;
        /// <summary>
        /// Set by the polling loop when a stop is requested. TransformRows checks it before each
        /// row, and the 2D transforms then return null.
        /// </summary>
        private bool stopped;

        /// <summary>
        /// (v - 1) &amp; v clears the lowest set bit, so the result is true when v has at most one
        /// bit set. For 8, 7 &amp; 8 is 0, giving true; for 6, 5 &amp; 6 is 4, giving false. Zero
        /// also yields true.
        /// </summary>
        public static bool Is2Pow(int v) => (v - 1 & v) == 0;

        /// <summary>
        /// Sets the default 256 sizes, builds the tables for them and binds the instance delegates.
        /// Both constructors run it before anything else.
        /// </summary>
        private void Initialize()
        {
            n = 256;
            w = 256;
            h = 256;
            thread = null;
            progressCount = 0;
            stopped = false;
            sinTable = MakeSinTable(256);
            bitReverseTable = MakeBitReverseTable(n);
            xSinTable = MakeSinTable(w);
            xBitReverseTable = MakeBitReverseTable(w);
            ySinTable = MakeSinTable(h);
            yBitReverseTable = MakeBitReverseTable(h);
            OnTranspose = TransposeHandler; OnDft1D = Dft1DHandler; OnFft2D = Fft2DHandler; OnIFft2D = IFft2DHandler;
            OnDifferentiate = DifferentiateHandler; OnSharpen = SharpenHandler; OnWienerFilter = WienerFilterHandler; OnBlur = BlurHandler;
            OnIDft1D = IDft1DHandler;
        }

        /// <summary>
        /// Fills a slice of the flat output: output index i takes row i % height, column i / height
        /// of the input, so the result is height pixels wide and width rows tall. With width 4 and
        /// height 2, i = 5 reads image[1 * 4 + 2], which is row 1, column 2. That value lands at
        /// row 2, column 1 of the transposed image.
        /// </summary>
        private void TransposeHandler(Complex[] image, Complex[] transposedImage, Size pixelSize, int startIndex, int endIndex)
        {
            int i, pixelSizeWidth = pixelSize.Width, pixelSizeHeight = pixelSize.Height;
            for (i = startIndex; i <= endIndex; i++)
            {
                transposedImage[i] = image[i % pixelSizeHeight * pixelSizeWidth + i / pixelSizeHeight];
            }
        }

        private Complex[] Transpose(Complex[] image, Size pixelSize)
        {
            int imageLength = image.Length, i;
            Complex[] transposedImage = new Complex[imageLength];
            // When General.CheckSingleTask returns true, the handler runs once over the whole flat
            // range on this thread.
            if (General.CheckSingleTask(parallelTaskCount, imageLength))
            {
                TransposeHandler(image, transposedImage, pixelSize, 0, image.Length - 1);
            }
            else
            {
                var asyncResults = new IAsyncResult[parallelTaskCount];
                for (i = 0; i < parallelTaskCount; i++)
                {
                    // General.CalcParallelTaskIndex returns the inclusive end of slice i and gives
                    // its start through s. The EndInvoke loop below waits for every slice before
                    // the array is returned, and calling Transpose again with the swapped size
                    // restores the original layout.
                    int s, e = General.CalcParallelTaskIndex(parallelTaskCount, image.Length, i, out s);
                    asyncResults[i] = OnTranspose.BeginInvoke(image, transposedImage, pixelSize, s, e, null, null);
                }
                for (i = 0; i < parallelTaskCount; i++)
                {
                    OnTranspose.EndInvoke(asyncResults[i]);
                }
            }
            return transposedImage;
        }

        /// <summary>
        /// Works on image rows startIndex to endIndex. It first copies each row into the left of
        /// the matching extended row. It then fills columns to the right with the row mirrored at
        /// its right edge, and the far-right columns with the row mirrored at its left edge, so
        /// extended column extendedWidth-1-k holds image column k. With image width 6 and extended
        /// width 16, the padding is 10: columns 6 to 10 take image columns 5 down to 1, and columns
        /// 15 down to 11 take image columns 0 to 4.
        /// </summary>
        private static void ExtendHorizontalHandler(SimpleImage image, SimpleImage extendedImage, int startIndex, int endIndex)
        {
            var imagePixelSize = image.PixelSize;
            int imageWidth = imagePixelSize.Width, extendedWidth = extendedImage.PixelSize.Width;
            double[] data = image.Data, extendedData = extendedImage.Data;
            // The right-hand share of the padding is rounded up. When the padding is odd, both
            // writes in the second loop reach the middle column, and the second write, copied from
            // the left edge, is the one kept.
            int imageLeftPadding = extendedWidth - imageWidth, imageLeftPaddingHalf = (int)Math.Ceiling(imageLeftPadding * 0.5), width = imageWidth + imageLeftPaddingHalf;
            int i, shift, shift2 = imageWidth * 2, widthSubShift2 = imageLeftPadding - 1;

            for (i = 0; i < imageWidth; i++)
            {
                for (int extendedYIndex = startIndex, imageYStart = imageWidth * startIndex + i, extendedYStart = extendedWidth * startIndex + i, loopNum = endIndex - startIndex + 1; loopNum > 0; loopNum--)
                {
                    extendedData[extendedYStart] = data[imageYStart];
                    imageYStart += imageWidth;
                    extendedYStart += extendedWidth;
                }
            }
            // symmetryBaseYIndex reduces to imageWidth - shift - 1, and imageBottomYStart points
            // at column i - imageWidth of the current row. With i = imageWidth + k, the first read
            // is therefore column imageWidth - 1 - k and the second is column k. widthSubShift2
            // moves the second write to extended column extendedWidth - 1 - k.
            for (i = imageWidth, shift = 0; i < width; i++, shift += 2, widthSubShift2 -= 2)
            {
                for (int extendedYIndex = startIndex, extendedYStart = extendedWidth * startIndex + i, imageBottomYStart = imageWidth * (startIndex - 1) + i, symmetryBaseYIndex = (startIndex - (startIndex - 1) + 2) * imageWidth - shift2 - shift - 1, loopNum = endIndex - startIndex + 1; loopNum > 0; loopNum--)
                {
                    extendedData[extendedYStart] = data[symmetryBaseYIndex + imageBottomYStart];
                    extendedData[widthSubShift2 + extendedYStart] = data[imageBottomYStart];
                    imageBottomYStart += imageWidth;
                    extendedYStart += extendedWidth;
                }
            }
        }

        /// <summary>
        /// Works on extended columns startIndex to endIndex and reads only the extended image, so
        /// it must run after the horizontal pass has filled rows 0 to imageHeight-1. The source
        /// image supplies only its height. For k below ceil(padding/2), row imageHeight + k takes
        /// row imageHeight - 1 - k, and row extendedHeight - 1 - k takes row k. With height 6 and
        /// extended height 16, rows 6 to 10 copy rows 5 to 1, and rows 15 to 11 copy rows 0 to 4.
        /// </summary>
        private static void ExtendVerticalHandler(SimpleImage image, SimpleImage extendedImage, int startIndex, int endIndex)
        {
            int imageHeight = image.PixelSize.Height, extendedWidth = extendedImage.PixelSize.Width, extendedHeight = extendedImage.PixelSize.Height, imageTopPadding = extendedHeight - imageHeight, imageTopPaddingHalf = (int)Math.Ceiling(imageTopPadding * 0.5), extendedWidthByImageHeight = extendedWidth * imageHeight;
            double[] extendedData = extendedImage.Data;
            int i, width, totalIndex, totalIndexSubSine, heightSubShift2ByWidth, extendedWidthSubShift2ByImageBottomShift = extendedWidth * (imageTopPadding - 1);

            // The block runs only when the rounded-up half padding is positive; with equal heights
            // nothing is copied.
            if (imageHeight < imageTopPaddingHalf + imageHeight)
            {
                // totalIndex starts at row imageHeight, column startIndex. The target moves down
                // one row per iteration while the mirrored source moves up one, so both source
                // offsets step back two rows each time. extendedXIndex is the fixed offset from
                // the target row back to row k.
                totalIndex = extendedWidthByImageHeight + startIndex;
                totalIndexSubSine = extendedWidth * -2;
                heightSubShift2ByWidth = -extendedWidth;
                for (i = imageHeight; i < imageTopPaddingHalf + imageHeight; i++)
                {
                    width = totalIndex;
                    for (int extendedXIndex = -extendedWidthByImageHeight, loopNum = endIndex - startIndex + 1; loopNum > 0; loopNum--)
                    {
                        extendedData[width] = extendedData[heightSubShift2ByWidth + width];
                        extendedData[extendedWidthSubShift2ByImageBottomShift + width] = extendedData[extendedXIndex + width];
                        width++;
                    }
                    totalIndex += extendedWidth;
                    heightSubShift2ByWidth += totalIndexSubSine;
                    extendedWidthSubShift2ByImageBottomShift += totalIndexSubSine;
                }
            }
        }

        /// <summary>
        /// Same layout as ExtendHorizontalHandler, except that it reads bytes and stores them as
        /// complex values whose imaginary part is zero.
        /// </summary>
        private static void ExtendHorizontalBHandler(SimpleImage8 image, SimpleImageC extendedImage, int startIndex, int endIndex)
        {
            var imagePixelSize = image.PixelSize;
            int imageWidth = imagePixelSize.Width, extendedWidth = extendedImage.PixelSize.Width;
            byte[] data = image.Data;
            Complex[] extendedData = extendedImage.Data;
            int imageLeftPadding = extendedWidth - imageWidth, imageLeftPaddingHalf = (int)Math.Ceiling(imageLeftPadding * 0.5), width = imageWidth + imageLeftPaddingHalf, i, shift, shift2 = imageWidth * 2, widthSubShift2 = imageLeftPadding - 1;

            for (i = 0; i < imageWidth; i++)
            {
                for (int extendedYIndex = startIndex, imageYStart = imageWidth * startIndex + i, extendedYStart = extendedWidth * startIndex + i, loopNum = endIndex - startIndex + 1; loopNum > 0; loopNum--)
                {
                    extendedData[extendedYStart] = data[imageYStart];
                    imageYStart += imageWidth;
                    extendedYStart += extendedWidth;
                }
            }
            for (i = imageWidth, shift = 0; i < width; i++, shift += 2, widthSubShift2 -= 2)
            {
                for (int extendedYIndex = startIndex, extendedYStart = extendedWidth * startIndex + i, imageBottomYStart = imageWidth * (startIndex - 1) + i, symmetryBaseYIndex = (startIndex - (startIndex - 1) + 2) * imageWidth - shift2 - shift - 1, loopNum = endIndex - startIndex + 1; loopNum > 0; loopNum--)
                {
                    extendedData[extendedYStart] = data[symmetryBaseYIndex + imageBottomYStart];
                    extendedData[widthSubShift2 + extendedYStart] = data[imageBottomYStart];
                    imageBottomYStart += imageWidth;
                    extendedYStart += extendedWidth;
                }
            }
        }

        /// <summary>
        /// Same row mirroring as ExtendVerticalHandler, applied to the complex extended image. The
        /// byte image supplies only its height.
        /// </summary>
        private static void ExtendVerticalBHandler(SimpleImage8 image, SimpleImageC extendedImage, int startIndex, int endIndex)
        {
            int imageHeight = image.PixelSize.Height, extendedWidth = extendedImage.PixelSize.Width, extendedHeight = extendedImage.PixelSize.Height, imageTopPadding = extendedHeight - imageHeight, imageTopPaddingHalf = (int)Math.Ceiling(imageTopPadding * 0.5), extendedWidthByImageHeight = extendedWidth * imageHeight, i, width, totalIndex, totalIndexSubSine, heightSubShift2ByWidth, extendedWidthSubShift2ByImageBottomShift = extendedWidth * (imageTopPadding - 1);
            Complex[] extendedData = extendedImage.Data;

            if (imageHeight < imageTopPaddingHalf + imageHeight)
            {
                totalIndex = extendedWidthByImageHeight + startIndex;
                totalIndexSubSine = extendedWidth * -2;
                heightSubShift2ByWidth = -extendedWidth;
                for (i = imageHeight; i < imageTopPaddingHalf + imageHeight; i++)
                {
                    width = totalIndex;
                    for (int extendedXIndex = -extendedWidthByImageHeight, loopNum = endIndex - startIndex + 1; loopNum > 0; loopNum--)
                    {
                        extendedData[width] = extendedData[heightSubShift2ByWidth + width];
                        extendedData[extendedWidthSubShift2ByImageBottomShift + width] = extendedData[extendedXIndex + width];
                        width++;
                    }
                    totalIndex += extendedWidth;
                    heightSubShift2ByWidth += totalIndexSubSine;
                    extendedWidthSubShift2ByImageBottomShift += totalIndexSubSine;
                }
            }
        }

        /// <summary>
        /// Copies the top-left extractedWidth columns of rows startIndex to endIndex. That corner
        /// is where the extension placed the source image, so this undoes the mirror extension.
        /// </summary>
        private static void ExtractFromMirrorQuadrupleHandler(SimpleImage image, SimpleImage extractedImage, int startIndex, int endIndex)
        {
            double[] imageData = image.Data, extractedData = extractedImage.Data;
            var imagePixelSize = image.PixelSize;
            int imageWidth = imagePixelSize.Width, extractedWidth = extractedImage.PixelSize.Width;
            int extractedYStart, imageYStart;
            for (int y = startIndex, loopNum0 = endIndex - startIndex + 1; loopNum0 > 0; y++, loopNum0--)
            {
                extractedYStart = extractedWidth * y;
                imageYStart = imageWidth * y;
                for (int x = 0, loopNum1 = extractedWidth; loopNum1 > 0; x++, loopNum1--)
                {
                    extractedData[extractedYStart + x] = imageData[imageYStart + x];
                }
            }
        }

        /// <summary>
        /// Works like ExtractFromMirrorQuadrupleHandler but keeps only the real part. The value is
        /// rounded with General.Round and passed through a Range spanning byte.MinValue to
        /// byte.MaxValue before the byte cast.
        /// </summary>
        private static void ExtractFromMirrorQuadrupleBHandler(SimpleImageC image, SimpleImage8 extractedImage, int startIndex, int endIndex)
        {
            Complex[] imageData = image.Data;
            byte[] extractedData = extractedImage.Data;
            Range intensityRange = new Range(byte.MinValue, byte.MaxValue);
            var imagePixelSize = image.PixelSize;
            int imageWidth = imagePixelSize.Width, extractedWidth = extractedImage.PixelSize.Width;
            int extractedYStart, imageYStart;
            for (int y = startIndex, loopNum0 = endIndex - startIndex + 1; loopNum0 > 0; y++, loopNum0--)
            {
                extractedYStart = extractedWidth * y;
                imageYStart = imageWidth * y;
                for (int x = 0, loopNum1 = extractedWidth; loopNum1 > 0; x++, loopNum1--)
                {
                    extractedData[extractedYStart + x] = (byte)intensityRange.Limit(General.Round(imageData[imageYStart + x].Real));
                }
            }
        }

        private static void ComplexToRealHandler(Complex[] complexSeries, double[] doubleSeries, int startIndex, int endIndex)
        {
            for (int i = startIndex; i <= endIndex; i++)
            {
                doubleSeries[i] = complexSeries[i].Real;
            }
        }

        private static void ComplexToRHandler(Complex[] complexSeries, double[] doubleSeries, int startIndex, int endIndex)
        {
            for (int i = startIndex; i <= endIndex; i++)
            {
                var complexNum = complexSeries[i];
                double r = complexNum.Real, ii = complexNum.Imaginary;
                doubleSeries[i] = General.Abs(r, ii);
            }
        }

        /// <summary>
        /// Math.Atan2 gives the phase in the range -π to π; a zero value yields 0.
        /// </summary>
        private static void ComplexToThetaHandler(Complex[] complexSeries, double[] doubleSeries, int startIndex, int endIndex)
        {
            for (int i = startIndex; i <= endIndex; i++)
            {
                var complexNum = complexSeries[i];
                double r = complexNum.Real, ii = complexNum.Imaginary;
                doubleSeries[i] = Math.Atan2(ii, r);
            }
        }

        private static void RealToComplexHandler(double[] xSeries, Complex[] complexSeries, int startIndex, int endIndex)
        {
            for (int i = startIndex; i <= endIndex; i++)
            {
                complexSeries[i] = xSeries[i];
            }
        }

        private static void ByteToComplexHandler(SimpleImage8 image, SimpleImageC complexImage, int startIndex, int endIndex)
        {
            int i;
            byte[] imageData = image.Data;
            Complex[] complexImageData = complexImage.Data;
            for (i = startIndex; i <= endIndex; i++)
            {
                complexImageData[i] = imageData[i];
            }
        }

        /// <summary>
        /// Math.Round uses its default round-half-to-even here, so 2.5 becomes 2 and 3.5 becomes 4.
        /// The rounded value then goes through the byte Range before the cast.
        /// </summary>
        private static void ComplexToByteHandler(SimpleImageC complexImage, SimpleImage8 image, int startIndex, int endIndex)
        {
            int i, intensity;
            Complex[] complexImageData = complexImage.Data;
            byte[] imageData = image.Data;
            Range intensityRange = new Range(byte.MinValue, byte.MaxValue);
            for (i = startIndex; i <= endIndex; i++)
            {
                intensity = (int)Math.Round(complexImageData[i].Real);
                imageData[i] = (byte)intensityRange.Limit(intensity);
            }
        }

        /// <summary>
        /// Writes magnitude and phase into caller-supplied arrays. PolarToComplexHandler and
        /// PolarToDoublesHandler invert it with x = r·cos θ and y = r·sin θ.
        /// </summary>
        private static void ComplexToPolarHandler(Complex[] complexSeries, double[] rSeries, double[] thetaSeries, int startIndex, int endIndex)
        {
            for (int i = startIndex; i <= endIndex; i++)
            {
                var complexNum = complexSeries[i];
                double r = complexNum.Real, ii = complexNum.Imaginary;
                rSeries[i] = General.Abs(r, ii);
                thetaSeries[i] = Math.Atan2(ii, r);
            }
        }

        private static void PolarToComplexHandler(double[] rSeries, double[] thetaSeries, Complex[] complexSeries, int startIndex, int endIndex)
        {
            for (int i = startIndex; i <= endIndex; i++)
            {
                double r = rSeries[i], theta = thetaSeries[i];
                complexSeries[i] = new Complex(Math.Cos(theta) * r, Math.Sin(theta) * r);
            }
        }

        private static void PolarToDoublesHandler(double[] rSeries, double[] thetaSeries, double[] xSeries, double[] ySeries, int startIndex, int endIndex)
        {
            double r, theta, x, y;
            for (int i = startIndex; i <= endIndex; i++)
            {
                r = rSeries[i];
                theta = thetaSeries[i];
                x = Math.Cos(theta) * r;
                xSeries[i] = x;
                y = Math.Sin(theta) * r;
                ySeries[i] = y;
            }
        }


        /// <summary>
        /// Returns a table of dataLength + dataLength/4 values in which entry k is sin(2πk/N); the
        /// extra quarter lets a reader take cos(2πk/N) as entry k + N/4. Only the first eighth is
        /// computed, by a rotation recurrence; the 45° entry is set exactly and the rest follows by
        /// symmetry. For N = 8 the table is 0, √0.5, 1, √0.5, 0, -√0.5, -1, -√0.5, 0, √0.5.
        /// </summary>
        private double[] MakeSinTable(int dataLength)
        {
            int halfDataLength = dataLength / 2;
            int i, quarterDataLength = dataLength / 4, eighthDataLength = dataLength / 8;
            double[] data = new double[quarterDataLength + dataLength];
            // dm starts at 2·sin²(π/N), which equals 1 - cos(2π/N), and fm2 at √((2 - dm)·dm),
            // which equals sin(2π/N). d2 = 2·dm couples the two recurrences, so each step advances
            // the angle by 2π/N without another Math.Sin call.
            double fm = Math.Sin(Math.PI / dataLength), dm = fm * 2 * fm, fm2 = Math.Sqrt((2 - dm) * dm), d2 = dm * 2, xm = 1, ym = 0;
            int index, quarterSubIndex;
            data[quarterDataLength] = 1;
            data[0] = 0;
            // ym accumulates the sines for indices 1 to N/8-1. xm holds the matching cosines,
            // which are stored at N/4 - i because they are the sines of the second eighth.
            for (i = 1, quarterSubIndex = quarterDataLength - 1; i < eighthDataLength; i++, quarterSubIndex--)
            {
                xm -= dm;
                dm = xm * d2 + dm;
                ym += fm2;
                fm2 -= ym * d2;
                data[i] = ym;
                data[quarterSubIndex] = xm;
            }
            if (eighthDataLength != 0)
            {
                data[eighthDataLength] = Math.Sqrt(0.5);
            }
            // Mirrors the first quarter into the second using sin(π - a) = sin a, writing indices
            // N/2 down to N/4+1.
            for (i = 0, quarterSubIndex = halfDataLength; i < quarterDataLength; i++, quarterSubIndex--)
            {
                data[quarterSubIndex] = data[i];
            }
            int halfDoubleQuarterSum = quarterDataLength + halfDataLength;
            // Negates the values to fill from N/2 onward. Indices are filled in ascending order,
            // so once index passes N/2 it reads entries this same loop has just written; that is
            // how the quarter beyond N gets filled.
            for (index = 0; index < halfDoubleQuarterSum; index++)
            {
                data[index + halfDataLength] = -data[index];
            }
            return data;
        }

        /// <summary>
        /// For a power-of-two length, returns the permutation that maps each index to its
        /// bit-reversed index; otherwise it returns null, which TransformRows takes as the cue to
        /// use the direct DFT. j is kept as the reverse of i and is incremented in reversed binary:
        /// set high bits are cleared from the top until a clear one is found, and that one is set.
        /// For N = 8 the table is 0, 4, 2, 6, 1, 5, 3, 7.
        /// </summary>
        private int[] MakeBitReverseTable(int dataLength)
        {
            int i, j, halfDataLengthSubBit, halfDataLength = dataLength / 2;
            if (!Is2Pow(dataLength))
            {
                return null;
            }
            int[] bitRevTable = new int[dataLength];
            j = 0;
            bitRevTable[0] = 0;
            for (i = 1; i < dataLength; i++)
            {
                for (halfDataLengthSubBit = halfDataLength; halfDataLengthSubBit <= j; halfDataLengthSubBit /= 2)
                {
                    j -= halfDataLengthSubBit;
                }
                j += halfDataLengthSubBit;
                bitRevTable[i] = j;
            }
            return bitRevTable;
        }

        /// <summary>
        /// Direct O(N²) DFT of output bins startIndex to endIndex, X[k] = Σ x[j]·e^(-2πijk/N), left
        /// unscaled; Dft1D divides by N afterwards. Each bin reads the whole input and writes only
        /// its own entry, so slices over disjoint bins can run together.
        /// </summary>
        private void Dft1DHandler(Complex[] dataSeries, Complex[] spectrum, int startIndex, int endIndex)
        {
            int dataSeriesLength = dataSeries.Length;
            double length = dataSeriesLength;
            for (int k = startIndex; k <= endIndex; k++)
            {
                Complex sum = 0;
                double omega = k * -pi2 / length;
                for (int j = 0; j < dataSeriesLength; j++)
                {
                    double angle = j * omega;
                    sum += dataSeries[j] * new Complex(Math.Cos(angle), Math.Sin(angle));
                }
                spectrum[k] = sum;
            }
        }

        /// <summary>
        /// Same sum with a positive exponent and no scaling, so IDft1D(Dft1D(x)) gives x back. For
        /// example, 1, 1, 1, 1 becomes the spectrum 1, 0, 0, 0 after Dft1D's division, and the
        /// inverse restores 1, 1, 1, 1.
        /// </summary>
        private void IDft1DHandler(Complex[] spectrum, Complex[] dataSeries, int startIndex, int endIndex)
        {
            int spectrumLength = spectrum.Length;
            double length = spectrumLength;
            for (int k = startIndex; k <= endIndex; k++)
            {
                Complex sum = 0;
                double omega = k * pi2 / length;
                for (int j = 0; j < spectrumLength; j++)
                {
                    double angle = j * omega;
                    sum += spectrum[j] * new Complex(Math.Cos(angle), Math.Sin(angle));
                }
                dataSeries[k] = sum;
            }
        }

        /// <summary>
        /// 画像の startIndex 行から endIndex 行までをフーリエ変換する（行の画素数で割る）。
        /// </summary>
        private void Fft2DHandler(Complex[] image, Size pixelSize, double[] sineTable, int[] bitRevTable, int startIndex, int endIndex)
        {
            // sign -1 selects e^(-iθ) twiddles.
            TransformRows(image, pixelSize, sineTable, bitRevTable, startIndex, endIndex, -1);
        }

        /// <summary>
        /// 画像の startIndex 行から endIndex 行までを逆フーリエ変換する。
        /// </summary>
        private void IFft2DHandler(Complex[] spectrum, Size pixelSize, double[] sineTable, int[] bitRevTable, int startIndex, int endIndex)
        {
            // sign 1 selects e^(+iθ) twiddles and no division, so a forward row transform followed
            // by this one returns the row unchanged.
            TransformRows(spectrum, pixelSize, sineTable, bitRevTable, startIndex, endIndex, 1);
        }

        /// <summary>
        /// 各行を変換する。行の画素数が２の累乗なら高速フーリエ変換、そうでなければ離散フーリエ変換で求める。
        /// 行ごとに進捗数を数え、中断フラグが立てば止める。
        /// </summary>
        /// <param name="sign">順変換は -1、逆変換は 1。</param>
        private void TransformRows(Complex[] image, Size pixelSize, double[] sineTable, int[] bitRevTable, int startIndex, int endIndex, int sign)
        {
            // row and twiddle are per-call buffers, so concurrent workers share only the image
            // array and the read-only tables. quarterWidth is the offset that turns a sine-table
            // index into a cosine.
            int width = pixelSize.Width, quarterWidth = width / 4, i, j, k, m, half, tableStep;
            Complex[] row = new Complex[width], twiddle = null;
            Complex t, wj;
            // Direct-DFT twiddles for widths that are not a power of two: twiddle[m] = cos(2πm/W)
            // + i·sign·sin(2πm/W). They are computed once per call and reused for the whole slice.
            if (bitRevTable == null)
            {
                twiddle = new Complex[width];
                for (m = 0; m < width; m++)
                {
                    twiddle[m] = new Complex(Math.Cos(m * pi2 / width), sign * Math.Sin(m * pi2 / width));
                }
            }
            // stopped is rechecked before each row. After a stop request, a worker therefore
            // finishes at most the row it is on and leaves later rows untransformed.
            for (int y = startIndex; y <= endIndex && !stopped; y++)
            {
                int yStart = y * width;
                if (bitRevTable != null)
                {
                    // Scatters the row into bit-reversed order. Bit reversal is its own inverse,
                    // so this scatter equals the usual gather.
                    for (i = 0; i < width; i++)
                    {
                        row[bitRevTable[i]] = image[yStart + i];
                    }
                    // Iterative radix-2 butterflies. half is the span of the sub-transforms being
                    // merged (1, 2, 4 …), and tableStep = W/(2·half) picks e^(sign·2πi·j/(2·half))
                    // from the table. With W = 8, half = 2 and j = 1, tableStep is 2: the cosine
                    // comes from index 4 (value 0) and the sine from index 2 (value 1), giving
                    // sign·i.
                    for (half = 1; half < width; half *= 2)
                    {
                        tableStep = width / (half * 2);
                        for (j = 0; j < half; j++)
                        {
                            wj = new Complex(sineTable[j * tableStep + quarterWidth], sign * sineTable[j * tableStep]);
                            for (i = j; i < width; i += half * 2)
                            {
                                // row[i + half] is rewritten from the old row[i] before row[i]
                                // itself is updated. Swapping the two lines would make the lower
                                // output use the new value.
                                t = wj * row[i + half];
                                row[i + half] = row[i] - t;
                                row[i] += t;
                            }
                        }
                    }
                }
                else
                {
                    // m tracks j·k mod W by adding k and subtracting W once when it passes W. One
                    // subtraction is enough because k < W. With W = 6 and k = 4, m runs 0, 4, 2,
                    // 0, 4, 2.
                    for (k = 0; k < width; k++)
                    {
                        t = 0;
                        for (j = 0, m = 0; j < width; j++, m = m + k < width ? m + k : m + k - width)
                        {
                            t += image[yStart + j] * twiddle[m];
                        }
                        row[k] = t;
                    }
                }
                // Forward rows are divided by width, so a full 2D forward transform carries
                // 1/(W·H) and the inverse carries no factor.
                for (i = 0; i < width; i++)
                {
                    image[yStart + i] = sign < 0 ? row[i] / width : row[i];
                }
                // Interlocked keeps the count right when several workers finish rows at once.
                // Fft2D and IFft2D poll this count.
                System.Threading.Interlocked.Increment(ref progressCount);
            }
        }

        /// <summary>
        /// Multiplies each spectrum value in rows startIndex to endIndex by i times a signed radial
        /// frequency. Indices at or above half a dimension stand for negative frequencies (x -
        /// width) and are scaled to radians per pixel. The magnitude √(u² + v²) is negated when u
        /// or v is negative. In an 8×8 spectrum, (x 2, y 0) is multiplied by i·π/2 and (x 6, y 0)
        /// by -i·π/2. The value at (width/2, height/2) is left as it is.
        /// </summary>
        private void DifferentiateHandler(Complex[] spectrum, Size pixelSize, int startIndex, int endIndex)
        {
            int width = pixelSize.Width, height = pixelSize.Height, halfWidth = width / 2, halfHeight = height / 2;
            // Zeroes the mean term, which the loop skips. Each slice repeats this write of the
            // same value.
            spectrum[0] = 0;
            for (int y = startIndex; y <= endIndex; y++)
            {
                int yStart = y * width;
                double v = y;
                if (v >= halfHeight)
                {
                    v -= height;
                }
                v = v * pi2 / height;
                double vSquare = v * v;
                for (int x = 0; x < width; x++)
                {
                    if ((y != 0 || x != 0) && (y != halfHeight || x != halfWidth))
                    {
                        double u = x;
                        if (u >= halfWidth)
                        {
                            u -= width;
                        }
                        u = u * pi2 / width;
                        double frequency = Math.Sqrt(u * u + vSquare);
                        if (u < 0 || v < 0)
                        {
                            frequency = -frequency;
                        }
                        spectrum[x + yStart] = new Complex(0, frequency) * spectrum[x + yStart];
                    }
                }
            }
        }

        /// <summary>
        /// Scales each spectrum value in rows startIndex to endIndex by (u² + v²)^intensity, where
        /// u and v are the signed radian frequencies of DifferentiateHandler. Intensity 0 leaves
        /// values unchanged. With intensity 1, u = π/2 and v = 0 give a gain of π²/4 ≈ 2.47. The
        /// mean term and the (width/2, height/2) term are skipped; skipping (0, 0) also avoids
        /// raising 0 to a negative intensity.
        /// </summary>
        private void SharpenHandler(Complex[] spectrum, Size pixelSize, double intensity, int startIndex, int endIndex)
        {
            int width = pixelSize.Width, height = pixelSize.Height, halfWidth = width / 2, halfHeight = height / 2;
            for (int y = startIndex; y <= endIndex; y++)
            {
                int yStart = y * width;
                double v = y;
                if (v >= halfHeight)
                {
                    v -= height;
                }
                v = v * pi2 / height;
                double vSquare = v * v;
                for (int x = 0; x < width; x++)
                {
                    if ((y != 0 || x != 0) && (y != halfHeight || x != halfWidth))
                    {
                        double u = x;
                        if (u >= halfWidth)
                        {
                            u -= width;
                        }
                        u = u * pi2 / width;
                        double gain = Math.Pow(u * u + vSquare, intensity);
                        spectrum[x + yStart] = spectrum[x + yStart] * gain;
                    }
                }
            }
        }

        /// <summary>
        /// Applies G/(G² + uvSnRatio), where G = exp(-(u² + v²)·σ²/2) and u, v are signed
        /// frequencies scaled to -1 up to just under 1 by half the width and height. Over G, the
        /// gain peaks at 1/(2√uvSnRatio) where G = √uvSnRatio, which bounds the boost given to
        /// damped frequencies. With σ = 2, u = 1, v = 0 and uvSnRatio = 0.01, G ≈ 0.135 and the
        /// gain ≈ 4.78. The mean term is left untouched.
        /// </summary>
        private void WienerFilterHandler(Complex[] spectrum, Size pixelSize, double sigma, double uvSnRatio, int startIndex, int endIndex)
        {
            int width = pixelSize.Width, height = pixelSize.Height, halfWidth = width / 2, halfHeight = height / 2;
            double sigmaFactor = sigma * sigma * 0.5;
            for (int y = startIndex; y <= endIndex; y++)
            {
                int yStart = y * width;
                double v = y;
                if (v >= halfHeight)
                {
                    v -= height;
                }
                v /= halfHeight;
                double vSquare = v * v;
                for (int x = 0; x < width; x++)
                {
                    if (y != 0 || x != 0)
                    {
                        double u = x;
                        if (u >= halfWidth)
                        {
                            u -= width;
                        }
                        u /= halfWidth;
                        double gauss = Math.Exp(-(u * u + vSquare) * sigmaFactor);
                        spectrum[x + yStart] = gauss / (gauss * gauss + uvSnRatio) * spectrum[x + yStart];
                    }
                }
            }
        }

        /// <summary>
        /// Multiplies by the Gaussian G of WienerFilterHandler alone; with σ = 2, u = 0.5 and v = 0
        /// the gain is e^(-0.5) ≈ 0.61. G is 1 at the origin, so skipping the mean term changes
        /// nothing.
        /// </summary>
        private void BlurHandler(Complex[] spectrum, Size pixelSize, double sigma, int startIndex, int endIndex)
        {
            // halfWidth and halfHeight come from the fields w and h, not from pixelSize. They
            // therefore match the spectrum only after Fft2D has run on a spectrum of this size, as
            // Blur does just before calling this.
            int width = pixelSize.Width, height = pixelSize.Height, halfWidth = w / 2, halfHeight = h / 2;
            double sigmaFactor = sigma * sigma * 0.5;
            for (int y = startIndex; y <= endIndex; y++)
            {
                int yStart = y * width;
                double v = y;
                if (v >= halfHeight)
                {
                    v -= height;
                }
                v /= halfHeight;
                double vSquare = v * v;
                for (int x = 0; x < width; x++)
                {
                    if (y != 0 || x != 0)
                    {
                        double u = x;
                        if (u >= halfWidth)
                        {
                            u -= width;
                        }
                        u /= halfWidth;
                        double gauss = Math.Exp(-(u * u + vSquare) * sigmaFactor);
                        spectrum[x + yStart] = spectrum[x + yStart] * gauss;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps subThread so Fft2D and IFft2D can report progress through it and be stopped. The
        /// parameterless constructor leaves it null, and the 2D transforms then simply wait for
        /// their workers.
        /// </summary>
        public FourierTransform(AoThread subThread)
        {
            Initialize();
            thread = subThread;
        }

        public FourierTransform() => Initialize();

        /// <summary>
        /// 指定した整数以上の最小の２の累乗数値を求める。
        /// </summary>
        public static uint RoundUpToNearest2Pow(int v)
        {
            // Powers of two come back unchanged. Otherwise the bit length i of v is counted and 1
            // << i is returned: 5 (binary 101) has i = 3, giving 8. Zero passes the power-of-two
            // test and returns 0.
            int i;
            uint w = (uint)v;
            if ((v - 1 & v) == 0)
            {
                return (uint)v;
            }

            for (i = 0; w != 0; i++)
            {
                w >>= 1;
            }

            return (uint)1 << i;
        }

        /// <summary>
        /// 2の乗数を求める。
        /// </summary>
        public static int Calc2PowIndex(int v)
        {
            // Counts the right shifts needed to empty v, which is one more than the index of its
            // highest set bit. For positive v the result is floor(log2 v): 8 gives 3, 12 gives 3,
            // and 0 gives -1.
            int i;
            for (i = 0; v != 0; i++)
            {
                v >>= 1;
            }
            return i - 1;
        }

        /// <summary>
        /// 鏡面４重化して画像を拡張する。
        /// </summary>
        public static SimpleImage ExtendByMirrorQuadruple(SimpleImage image)
        {
            // Each side is rounded up to a power of two, then doubled if that falls short of 1.5
            // times the side. This leaves room for mirrored margins and lets rows take the FFT
            // path. For 200×100, 256 < 300 gives width 512, and 128 < 150 gives height 256.
            int i, imagePixelHeight, width, height, imageWidth;
            Size imagePixelSize = image.PixelSize, extendedPixelSize;
            imageWidth = imagePixelSize.Width;
            imagePixelHeight = imagePixelSize.Height;
            width = (int)RoundUpToNearest2Pow(imageWidth);
            height = (int)RoundUpToNearest2Pow(imagePixelHeight);
            int tempHeight = (int)(imagePixelHeight * 1.5);
            if (width < (int)(imageWidth * 1.5))
            {
                width *= 2;
            }
            if (height < tempHeight)
            {
                height *= 2;
            }
            extendedPixelSize = new Size(width, height);
            // When the transform treats the image as periodic, the mirrored copies make each edge
            // meet a reflection of itself rather than the opposite edge.
            SimpleImage extendedImage = new SimpleImage(extendedPixelSize);
            // The horizontal pass splits the source rows, and its EndInvoke loop must finish
            // before the vertical pass starts, because the vertical pass copies rows the
            // horizontal pass writes. The vertical pass then splits all extended columns, so it
            // also covers the margin columns.
            if (General.CheckSingleTask(parallelTaskCount, imagePixelHeight))
            {
                ExtendHorizontalHandler(image, extendedImage, 0, imagePixelHeight - 1);
            }
            else
            {
                var asyncResults = new IAsyncResult[parallelTaskCount];
                for (i = 0; i < parallelTaskCount; i++)
                {
                    int s, e = General.CalcParallelTaskIndex(parallelTaskCount, imagePixelHeight, i, out s);
                    asyncResults[i] = OnExtendHorizontal.BeginInvoke(image, extendedImage, s, e, null, null);
                }
                for (i = 0; i < parallelTaskCount; i++)
                {
                    OnExtendHorizontal.EndInvoke(asyncResults[i]);
                }
            }
            if (General.CheckSingleTask(parallelTaskCount, width))
            {
                ExtendVerticalHandler(image, extendedImage, 0, width - 1);
            }
            else
            {
                var asyncResults = new IAsyncResult[parallelTaskCount];
                for (i = 0; i < parallelTaskCount; i++)
                {
                    int s, e = General.CalcParallelTaskIndex(parallelTaskCount, width, i, out s);
                    asyncResults[i] = OnExtendVertical.BeginInvoke(image, extendedImage, s, e, null, null);
                }
                for (i = 0; i < parallelTaskCount; i++)
                {
                    OnExtendVertical.EndInvoke(asyncResults[i]);
                }
            }
            return extendedImage;
        }

        /// <summary>
        /// 鏡面４重化して画像を拡張する。
        /// </summary>
        public static SimpleImageC ExtendByMirrorQuadrupleB(SimpleImage8 image)
        {
            // Uses the same sizing as ExtendByMirrorQuadruple under different names: height is the
            // source height, tempHeight the extended height, and doubleOfTempHeight 1.5 times the
            // source height. The output is complex, with the bytes as real parts.
            int i, width, height, imageWidth;
            Size imagePixelSize = image.PixelSize, extendedPixelSize;
            imageWidth = imagePixelSize.Width;
            height = imagePixelSize.Height;
            width = (int)RoundUpToNearest2Pow(imageWidth);
            int tempHeight = (int)RoundUpToNearest2Pow(height);
            int doubleOfTempHeight = (int)(height * 1.5);
            if (width < (int)(imageWidth * 1.5))
            {
                width *= 2;
            }
            if (tempHeight < doubleOfTempHeight)
            {
                tempHeight *= 2;
            }
            extendedPixelSize = new Size(width, tempHeight);
            SimpleImageC extendedImage = new SimpleImageC(extendedPixelSize);
            // Same ordering rule: the horizontal pass runs over source rows and is waited on, then
            // the vertical pass runs over extended columns.
            if (General.CheckSingleTask(parallelTaskCount, height))
            {
                ExtendHorizontalBHandler(image, extendedImage, 0, height - 1);
            }
            else
            {
                var asyncResults = new IAsyncResult[parallelTaskCount];
                for (i = 0; i < parallelTaskCount; i++)
                {
                    int s, e = General.CalcParallelTaskIndex(parallelTaskCount, height, i, out s);
                    asyncResults[i] = OnExtendHorizontalB.BeginInvoke(image, extendedImage, s, e, null, null);
                }
                for (i = 0; i < parallelTaskCount; i++)
                {
                    OnExtendHorizontalB.EndInvoke(asyncResults[i]);
                }
            }
            if (General.CheckSingleTask(parallelTaskCount, width))
            {
                ExtendVerticalBHandler(image, extendedImage, 0, width - 1);
            }
            else
            {
                var asyncResults = new IAsyncResult[parallelTaskCount];
                for (i = 0; i < parallelTaskCount; i++)
                {
                    int s, e = General.CalcParallelTaskIndex(parallelTaskCount, width, i, out s);
                    asyncResults[i] = OnExtendVerticalB.BeginInvoke(image, extendedImage, s, e, null, null);
                }
                for (i = 0; i < parallelTaskCount; i++)
                {
                    OnExtendVerticalB.EndInvoke(asyncResults[i]);
                }
            }
            return extendedImage;
        }

        /// <summary>
        /// prevPixelSize is normally the size before extension. That top-left region is copied out
        /// row by row, so image must be at least that large.
        /// </summary>
        public static SimpleImage ExtractFromMirrorQuadruple(SimpleImage image, Size prevPixelSize)
        {
            int i, height = prevPixelSize.Height;
            SimpleImage extractedImage = new SimpleImage(prevPixelSize);
            if (General.CheckSingleTask(parallelTaskCount, height))
            {
                ExtractFromMirrorQuadrupleHandler(image, extractedImage, 0, height - 1);
            }
            else
            {
                var asyncResults = new IAsyncResult[parallelTaskCount];
                for (i = 0; i < parallelTaskCount; i++)
                {
                    int s, e = General.CalcParallelTaskIndex(parallelTaskCount, height, i, out s);
                    asyncResults[i] = OnExtractFromMirrorQuadruple.BeginInvoke(image, extractedImage, s, e, null, null);
                }

                for (i = 0; i < parallelTaskCount; i++)
                {
                    OnExtractFromMirrorQuadruple.EndInvoke(asyncResults[i]);
                }
            }
            return extractedImage;
        }

        /// <summary>
        /// Byte counterpart of ExtractFromMirrorQuadruple: real parts are rounded and limited to
        /// the byte range, and imaginary parts are dropped.
        /// </summary>
        public static SimpleImage8 ExtractFromMirrorQuadrupleB(SimpleImageC image, Size prevPixelSize)
        {
            int i, width, height;
            Size imagePixelSize = image.PixelSize, extractedPixelSize;
            width = prevPixelSize.Width;
            height = prevPixelSize.Height;
            extractedPixelSize = new Size(width, height);
            int extractedHeight = extractedPixelSize.Height;
            SimpleImage8 extractedImage = new SimpleImage8(extractedPixelSize);
            if (General.CheckSingleTask(parallelTaskCount, extractedHeight))
            {
                ExtractFromMirrorQuadrupleBHandler(image, extractedImage, 0, extractedHeight - 1);
            }
            else
            {
                var asyncResults = new IAsyncResult[parallelTaskCount];
                for (i = 0; i < parallelTaskCount; i++)
                {
                    int s, e = General.CalcParallelTaskIndex(parallelTaskCount, extractedHeight, i, out s);
                    asyncResults[i] = OnExtractFromMirrorQuadrupleB.BeginInvoke(image, extractedImage, s, e, null, null);
                }

                for (i = 0; i < parallelTaskCount; i++)
                {
                    OnExtractFromMirrorQuadrupleB.EndInvoke(asyncResults[i]);
                }
            }
            return extractedImage;
        }

        /// <summary>
        /// The single-task branch copies inline instead of calling ComplexToRealHandler; both paths
        /// keep only the real part.
        /// </summary>
        public static double[] ComplexToReal(Complex[] complexSeries)
        {
            int i, complexSeriesLength = complexSeries.Length;
            double[] doubleSeries = new double[complexSeriesLength];
            if (General.CheckSingleTask(parallelTaskCount, complexSeriesLength))
            {
                for (i = 0; i <= complexSeriesLength - 1; i++)
                {
                    doubleSeries[i] = complexSeries[i].Real;
                }
            }
            else
            {
                var asyncResults = new IAsyncResult[parallelTaskCount];
                for (i = 0; i < parallelTaskCount; i++)
                {
                    int s, e = General.CalcParallelTaskIndex(parallelTaskCount, complexSeriesLength, i, out s);
                    asyncResults[i] = OnComplexToReal.BeginInvoke(complexSeries, doubleSeries, s, e, null, null);
                }

                for (i = 0; i < parallelTaskCount; i++)
                {
                    OnComplexToReal.EndInvoke(asyncResults[i]);
                }
            }
            return doubleSeries;
        }


        public static Complex[] RealToComplex(double[] xSeries)
        {
            int i, xSeriesLength = xSeries.Length;
            Complex[] complexSeries = new Complex[xSeriesLength];
            if (General.CheckSingleTask(parallelTaskCount, xSeriesLength))
            {
                RealToComplexHandler(xSeries, complexSeries, 0, xSeriesLength - 1);
            }
            else
            {
                var asyncResults = new IAsyncResult[parallelTaskCount];
                for (i = 0; i < parallelTaskCount; i++)
                {
                    int s, e = General.CalcParallelTaskIndex(parallelTaskCount, xSeriesLength, i, out s);
                    asyncResults[i] = OnRealToComplex.BeginInvoke(xSeries, complexSeries, s, e, null, null);
                }
                for (i = 0; i < parallelTaskCount; i++)
                {
                    OnRealToComplex.EndInvoke(asyncResults[i]);
                }
            }
            return complexSeries;
        }

        /// <summary>
        /// Splits the flat pixel index range of width times height; the output keeps the input's
        /// size, with zero imaginary parts.
        /// </summary>
        public static SimpleImageC ByteToComplex(SimpleImage8 image)
        {
            int i, pixelSize = image.PixelSize.Height * image.PixelSize.Width;
            SimpleImageC complexImage = new SimpleImageC(image.PixelSize);
            if (General.CheckSingleTask(parallelTaskCount, pixelSize))
            {
                ByteToComplexHandler(image, complexImage, 0, pixelSize - 1);
            }
            else
            {
                var asyncResults = new IAsyncResult[parallelTaskCount];
                for (i = 0; i < parallelTaskCount; i++)
                {
                    int s, e = General.CalcParallelTaskIndex(parallelTaskCount, pixelSize, i, out s);
                    asyncResults[i] = OnByteToComplex.BeginInvoke(image, complexImage, s, e, null, null);
                }

                for (i = 0; i < parallelTaskCount; i++)
                {
                    OnByteToComplex.EndInvoke(asyncResults[i]);
                }
            }
            return complexImage;
        }

        public static SimpleImage8 ComplexToByte(SimpleImageC complexImage)
        {
            int i, pixelSize = complexImage.PixelSize.Height * complexImage.PixelSize.Width;
            SimpleImage8 image = new SimpleImage8(complexImage.PixelSize);
            if (General.CheckSingleTask(parallelTaskCount, pixelSize))
            {
                ComplexToByteHandler(complexImage, image, 0, pixelSize - 1);
            }
            else
            {
                var asyncResults = new IAsyncResult[parallelTaskCount];
                for (i = 0; i < parallelTaskCount; i++)
                {
                    int s, e = General.CalcParallelTaskIndex(parallelTaskCount, pixelSize, i, out s);
                    asyncResults[i] = OnComplexToByte.BeginInvoke(complexImage, image, s, e, null, null);
                }

                for (i = 0; i < parallelTaskCount; i++)
                {
                    OnComplexToByte.EndInvoke(asyncResults[i]);
                }
            }
            return image;
        }

        public static double[] ComplexToR(Complex[] complexSeries)
        {
            int i, complexSeriesLength = complexSeries.Length;
            double[] doubleSeries = new double[complexSeriesLength];
            if (General.CheckSingleTask(parallelTaskCount, complexSeriesLength))
            {
                ComplexToRHandler(complexSeries, doubleSeries, 0, complexSeriesLength - 1);
            }
            else
            {
                var asyncResults = new IAsyncResult[parallelTaskCount];
                for (i = 0; i < parallelTaskCount; i++)
                {
                    int s, e = General.CalcParallelTaskIndex(parallelTaskCount, complexSeriesLength, i, out s);
                    asyncResults[i] = OnComplexToR.BeginInvoke(complexSeries, doubleSeries, s, e, null, null);
                }

                for (i = 0; i < parallelTaskCount; i++)
                {
                    OnComplexToR.EndInvoke(asyncResults[i]);
                }
            }
            return doubleSeries;
        }

        public static double[] ComplexToTheta(Complex[] complexSeries)
        {
            int i, complexSeriesLength = complexSeries.Length;
            double[] doubleSeries = new double[complexSeriesLength];
            if (General.CheckSingleTask(parallelTaskCount, complexSeriesLength))
            {
                ComplexToThetaHandler(complexSeries, doubleSeries, 0, complexSeriesLength - 1);
            }
            else
            {
                var asyncResults = new IAsyncResult[parallelTaskCount];
                for (i = 0; i < parallelTaskCount; i++)
                {
                    int s, e = General.CalcParallelTaskIndex(parallelTaskCount, complexSeriesLength, i, out s);
                    asyncResults[i] = OnComplexToTheta.BeginInvoke(complexSeries, doubleSeries, s, e, null, null);
                }

                for (i = 0; i < parallelTaskCount; i++)
                {
                    OnComplexToTheta.EndInvoke(asyncResults[i]);
                }
            }
            return doubleSeries;
        }

        /// <summary>
        /// Fills the caller-supplied rSeries and thetaSeries, which must be at least as long as
        /// complexSeries; nothing is allocated.
        /// </summary>
        public static void ComplexToPolar(Complex[] complexSeries, double[] rSeries, double[] thetaSeries)
        {
            int i, complexSeriesLength = complexSeries.Length;
            if (General.CheckSingleTask(parallelTaskCount, complexSeriesLength))
            {
                ComplexToPolarHandler(complexSeries, rSeries, thetaSeries, 0, complexSeriesLength - 1);
            }
            else
            {
                var asyncResults = new IAsyncResult[parallelTaskCount];
                for (i = 0; i < parallelTaskCount; i++)
                {
                    int s, e = General.CalcParallelTaskIndex(parallelTaskCount, complexSeriesLength, i, out s);
                    asyncResults[i] = OnComplexToPolar.BeginInvoke(complexSeries, rSeries, thetaSeries, s, e, null, null);
                }

                for (i = 0; i < parallelTaskCount; i++)
                {
                    OnComplexToPolar.EndInvoke(asyncResults[i]);
                }
            }
        }

        /// <summary>
        /// This overload writes Cartesian x and y into caller-supplied double arrays through
        /// PolarToDoublesHandler. The Complex-returning overload below packs the same values into
        /// one array.
        /// </summary>
        public static void PolarToComplex(double[] rSeries, double[] thetaSeries, double[] xSeries, double[] ySeries)
        {
            int i, rSeriesLength = rSeries.Length;
            if (General.CheckSingleTask(parallelTaskCount, rSeriesLength))
            {
                PolarToDoublesHandler(rSeries, thetaSeries, xSeries, ySeries, 0, rSeriesLength - 1);
            }
            else
            {
                var asyncResults = new IAsyncResult[parallelTaskCount];
                for (i = 0; i < parallelTaskCount; i++)
                {
                    int s, e = General.CalcParallelTaskIndex(parallelTaskCount, rSeriesLength, i, out s);
                    asyncResults[i] = OnPolarToDoubles.BeginInvoke(rSeries, thetaSeries, xSeries, ySeries, s, e, null, null);
                }

                for (i = 0; i < parallelTaskCount; i++)
                {
                    OnPolarToDoubles.EndInvoke(asyncResults[i]);
                }
            }
        }

        public static Complex[] PolarToComplex(double[] rSeries, double[] thetaSeries)
        {
            int i, rSeriesLength = rSeries.Length;
            Complex[] complexSeries = new Complex[rSeriesLength];
            if (General.CheckSingleTask(parallelTaskCount, rSeriesLength))
            {
                PolarToComplexHandler(rSeries, thetaSeries, complexSeries, 0, rSeriesLength - 1);
            }
            else
            {
                var asyncResults = new IAsyncResult[parallelTaskCount];
                for (i = 0; i < parallelTaskCount; i++)
                {
                    int s, e = General.CalcParallelTaskIndex(parallelTaskCount, rSeriesLength, i, out s);
                    asyncResults[i] = OnPolarToComplex.BeginInvoke(rSeries, thetaSeries, complexSeries, s, e, null, null);
                }
                for (i = 0; i < parallelTaskCount; i++)
                {
                    OnPolarToComplex.EndInvoke(asyncResults[i]);
                }
            }

            return complexSeries;
        }

        /// <summary>
        /// Runs the direct DFT over all bins, then divides by N after EndInvoke has collected every
        /// slice. A constant input c therefore gives c in bin 0 and zeros elsewhere.
        /// </summary>
        public Complex[] Dft1D(Complex[] dataSeries)
        {
            int dataSeriesLength = dataSeries.Length, i;
            Complex[] spectrum = new Complex[dataSeriesLength];
            if (General.CheckSingleTask(parallelTaskCount, dataSeriesLength))
            {
                Dft1DHandler(dataSeries, spectrum, 0, dataSeriesLength - 1);
            }
            else
            {
                var asyncResults = new IAsyncResult[parallelTaskCount];
                for (i = 0; i < parallelTaskCount; i++)
                {
                    int s, e = General.CalcParallelTaskIndex(parallelTaskCount, dataSeriesLength, i, out s);
                    asyncResults[i] = OnDft1D.BeginInvoke(dataSeries, spectrum, s, e, null, null);
                }
                for (i = 0; i < parallelTaskCount; i++)
                {
                    OnDft1D.EndInvoke(asyncResults[i]);
                }
            }
            for (i = 0; i < dataSeriesLength; i++)
            {
                spectrum[i] /= dataSeriesLength;
            }
            return spectrum;
        }

        /// <summary>
        /// Applies no scaling, so it is the exact inverse of Dft1D.
        /// </summary>
        public Complex[] IDft1D(Complex[] spectrum)
        {
            int spectrumLength = spectrum.Length, i;
            Complex[] dataSeries = new Complex[spectrumLength];
            if (General.CheckSingleTask(parallelTaskCount, spectrumLength))
            {
                IDft1DHandler(spectrum, dataSeries, 0, spectrumLength - 1);
            }
            else
            {
                var asyncResults = new IAsyncResult[parallelTaskCount];
                for (i = 0; i < parallelTaskCount; i++)
                {
                    int s, e = General.CalcParallelTaskIndex(parallelTaskCount, spectrumLength, i, out s);
                    asyncResults[i] = OnIDft1D.BeginInvoke(spectrum, dataSeries, s, e, null, null);
                }
                for (i = 0; i < parallelTaskCount; i++)
                {
                    OnIDft1D.EndInvoke(asyncResults[i]);
                }
            }

            return dataSeries;
        }

        /// <summary>
        /// １次元高速フーリエ変換（Dft1D と同じくデータ数で割る）。
        /// </summary>
        public Complex[] Fft1D(Complex[] dataSeries)
        {
            // The input is copied, so the caller's array is unchanged. It is transformed as one
            // row of an n×1 image, after SetLength matches the tables and clears stopped. A length
            // that is not a power of two has a null bit-reverse table and goes through the direct
            // DFT.
            Complex[] spectrum = new Complex[dataSeries.Length];
            SetLength(dataSeries.Length);
            General.CopyArray(dataSeries, spectrum);
            // Runs on the calling thread for row 0 only, with no progress polling.
            Fft2DHandler(spectrum, new Size(n, 1), sinTable, bitReverseTable, 0, 0);
            return spectrum;
        }

        /// <summary>
        /// １次元高速逆フーリエ変換。
        /// </summary>
        public Complex[] IFft1D(Complex[] spectrum)
        {
            Complex[] dataSeries = new Complex[spectrum.Length];
            // Together with Fft1D this round-trips, because the forward division by n is the only
            // scaling applied.
            SetLength(spectrum.Length);
            General.CopyArray(spectrum, dataSeries);
            IFft2DHandler(dataSeries, new Size(n, 1), sinTable, bitReverseTable, 0, 0);
            return dataSeries;
        }

        /// <summary>
        /// データ数が変わったら、正弦テーブルとビット反転テーブルを作り直す。
        /// </summary>
        private void SetLength(int dataLength)
        {
            // stopped is cleared here because TransformRows skips all its rows while it is set,
            // and a cancelled 2D transform on this instance leaves it true.
            stopped = false;
            if (dataLength != n)
            {
                n = dataLength;
                sinTable = MakeSinTable(n);
                bitReverseTable = MakeBitReverseTable(n);
            }
        }

        /// <summary>
        /// Fills whichever of the three arrays are non-null, for the first n samples of the
        /// analytic signal, so each array needs at least n entries. Amplitude is General.Abs of the
        /// complex value, and phase is its Atan2 angle.
        /// </summary>
        public Complex[] HilbertTransform(double[] dataSeries, double[] instantaneousAmp, double[] instantaneousPhase, double[] instantaneousFrequency)
        {
            int i;
            Complex[] spectrum = HilbertTransform(dataSeries);
            double phaseDifference;
            if (instantaneousAmp != null || instantaneousPhase != null || instantaneousFrequency != null)
            {
                for (i = 0; i < n; i++)
                {
                    int phaseDiIndex;
                    double r = spectrum[i].Real, ii = spectrum[i].Imaginary;
                    if (instantaneousAmp != null)
                    {
                        instantaneousAmp[i] = General.Abs(r, ii);
                    }
                    if (instantaneousPhase != null)
                    {
                        instantaneousPhase[i] = Math.Atan2(ii, r);
                    }
                    if (instantaneousFrequency != null)
                    {
                        // Frequency at i uses the phase step to sample i + 1, wrapping the last
                        // sample to the first. The step is brought into -π to π and divided by 2π,
                        // giving cycles per sample in the range 0 to 0.5. Phases 3.0 then -3.0
                        // give a step of -6.0, which wraps to 0.283, or 0.045 cycles per sample.
                        phaseDiIndex = i + 1 < n ? i + 1 : 0;
                        double r2 = spectrum[phaseDiIndex].Real, ii2 = spectrum[phaseDiIndex].Imaginary;
                        phaseDifference = Math.Atan2(ii2, r2) - Math.Atan2(ii, r);
                        while (phaseDifference < -Math.PI)
                        {
                            phaseDifference += pi2;
                        }
                        while (phaseDifference >= Math.PI)
                        {
                            phaseDifference -= pi2;
                        }
                        instantaneousFrequency[i] = Math.Abs(phaseDifference / pi2);
                    }
                }
            }
            return spectrum;
        }

        /// <summary>
        /// Builds the analytic signal from the FFT: the mean bin is zeroed, bins 1 to n/2 - 1 are
        /// doubled, their mirrors n - 1 down to n/2 + 1 are zeroed, and bin n/2 is kept. Fft1D's
        /// 1/n and IFft1D's lack of scaling cancel. For a real input the real part of the result is
        /// the input minus its mean, and for even n the imaginary part is its Hilbert transform.
        /// </summary>
        public Complex[] HilbertTransform(double[] dataSeries)
        {
            int i, halfN;
            Complex startNum = 0, doubleNum, v = 0;
            Complex[] spectrum = Fft1D(RealToComplex(dataSeries));
            // Fft1D has just set n to the data length, and halfN and the loop rely on it.
            halfN = n / 2;

            spectrum[0] = startNum;
            for (i = 1; i < halfN; i++)
            {
                doubleNum = 2 * spectrum[i];
                spectrum[i] = doubleNum;
                v = 0;
                spectrum[n - i] = v;
            }

            return IFft1D(spectrum);
        }

        /// <summary>
        /// Transforms the whole image without mirror extension and applies DifferentiateHandler by
        /// row slices. It returns the real part of the inverse at the image's size, or null if the
        /// forward transform was stopped.
        /// </summary>
        public SimpleImage Differentiate(SimpleImage image)
        {
            int i;
            var complexImage = RealToComplex(image.Data);
            var imagePixelSize = image.PixelSize;
            Complex[] spectrum = Fft2D(complexImage, imagePixelSize);
            if (spectrum == null)
            {
                return null;
            }
            var imagePixelHeight = imagePixelSize.Height;
            if (General.CheckSingleTask(parallelTaskCount, imagePixelHeight))
            {
                var pixelSize = image.PixelSize;
                DifferentiateHandler(spectrum, pixelSize, 0, imagePixelHeight - 1);
            }
            else
            {
                var asyncResults = new IAsyncResult[parallelTaskCount];
                for (i = 0; i < parallelTaskCount; i++)
                {
                    int s, e = General.CalcParallelTaskIndex(parallelTaskCount, imagePixelHeight, i, out s);
                    var pixelSize = image.PixelSize;
                    asyncResults[i] = OnDifferentiate.BeginInvoke(spectrum, pixelSize, s, e, null, null);
                }

                for (i = 0; i < parallelTaskCount; i++)
                {
                    OnDifferentiate.EndInvoke(asyncResults[i]);
                }
            }

            var returnImagePixelSize = image.PixelSize;
            var returnImagePixelSize2 = image.PixelSize;
            return new SimpleImage(ComplexToReal(IFft2D(spectrum, returnImagePixelSize2)), returnImagePixelSize);
        }

        /// <summary>
        /// Multiplies bin i by i·2πi/n, the derivative factor of that bin's wave per sample, and
        /// sets bin n - i to the conjugate so the inverse is real. For n = 8, sin(2πj/8) becomes
        /// about 0.785·cos(2πj/8). The mean bin is zeroed, and bin n/2 is left as it is.
        /// </summary>
        public double[] Differentiate(double[] dataSeries)
        {
            int i, halfN;
            Complex startNum = 0, dm, doubleNum, fm;
            Complex[] spectrum = Fft1D(RealToComplex(dataSeries));
            halfN = n / 2;

            spectrum[0] = startNum;
            for (i = 1; i < halfN; i++)
            {
                dm = new Complex(0, i * pi2 / n);
                doubleNum = dm * spectrum[i];
                spectrum[i] = doubleNum;
                fm = new Complex(doubleNum.Real, -doubleNum.Imaginary);
                spectrum[n - i] = fm;
            }

            return ComplexToReal(IFft1D(spectrum));
        }

        /// <summary>
        /// Matches the final progressCount of Fft2D or IFft2D: one count per row in the first pass
        /// and one per transposed row in the second.
        /// </summary>
        public static int GetProgressGoalCount(Size pixelSize) => pixelSize.Width + pixelSize.Height;

        public SimpleImageC Fft2D(SimpleImageC image)
        {
            Complex[] spectrum;
            var imagePixelSize = image.PixelSize;
            if ((spectrum = Fft2D(image.Data, imagePixelSize)) == null)
            {
                return null;
            }
            Size pixelSize = image.PixelSize;
            return new SimpleImageC(spectrum, pixelSize);
        }

        /// <summary>
        /// The input is copied to t, so the caller's array is unchanged. The first pass transforms
        /// h rows of width w with the x tables. t is then transposed into rows of length h, one per
        /// original column, for a second pass with the y tables, and transposed back. Returns null
        /// if a stop was requested.
        /// </summary>
        public Complex[] Fft2D(Complex[] image, Size pixelSize)
        {
            progressCount = 0;
            int i, j, hSize;
            var asyncResults = new IAsyncResult[parallelTaskCount];
            Complex[] t, t0;
            hSize = pixelSize.Width + pixelSize.Height;
            stopped = false;
            // Tables are rebuilt only when a dimension differs from the cached one, so repeated
            // transforms of one size reuse them. A side that is not a power of two gets a null
            // bit-reverse table, and its rows use the direct DFT.
            if (pixelSize.Width != w)
            {
                w = pixelSize.Width;
                xSinTable = MakeSinTable(w);
                xBitReverseTable = MakeBitReverseTable(w);
            }
            if (pixelSize.Height != h)
            {
                h = pixelSize.Height;
                ySinTable = MakeSinTable(h);
                yBitReverseTable = MakeBitReverseTable(h);
            }
            t = new Complex[image.Length];
            General.CopyArray(image, t);

            for (i = 0; i < parallelTaskCount; i++)
            {
                int s;
                int proccessHeight = General.CalcParallelTaskIndex(parallelTaskCount, h, i, out s);
                asyncResults[i] = OnFft2D.BeginInvoke(t, pixelSize, xSinTable, xBitReverseTable, s, proccessHeight, null, null);
            }
            // While rows remain, WaitStop is asked whether to stop; if it says no, InvokeMain
            // receives the current count. Without a thread nothing is polled, and the EndInvoke
            // loop alone waits.
            if (thread != null && progressCount < h)
            {
                do
                {
                    if (thread.WaitStop())
                    {
                        stopped = true;
                        break;
                    }

                    thread.InvokeMain(progressCount);
                } while (progressCount < h);
            }
            // EndInvoke runs for every slice even after a stop, so no worker is still writing t
            // when null is returned. Workers leave at their next row check.
            for (i = 0; i < parallelTaskCount; i++)
            {
                OnFft2D.EndInvoke(asyncResults[i]);
            }
            if (stopped)
            {
                return null;
            }

            t0 = Transpose(t, pixelSize);
            for (j = 0; j < parallelTaskCount; j++)
            {
                int p;
                int proccessWidth = General.CalcParallelTaskIndex(parallelTaskCount, w, j, out p);
                var pixelSize2 = new Size(h, w);
                asyncResults[j] = OnFft2D.BeginInvoke(t0, pixelSize2, ySinTable, yBitReverseTable, p, proccessWidth, null, null);
            }
            // The second pass continues the count from h up to w + h.
            if (thread != null && progressCount < hSize)
            {
                do
                {
                    if (thread.WaitStop())
                    {
                        stopped = true;
                        break;
                    }

                    thread.InvokeMain(progressCount);
                } while (progressCount < hSize);
            }
            for (j = 0; j < parallelTaskCount; j++)
            {
                OnFft2D.EndInvoke(asyncResults[j]);
            }
            // Size(h, w) describes the transposed layout, so this transpose restores rows of width
            // w.
            return stopped ? null : Transpose(t0, new Size(h, w));
        }

        public SimpleImageC IFft2D(SimpleImageC spectrum)
        {
            Complex[] image;
            var imagePixelSize = spectrum.PixelSize;
            if ((image = IFft2D(spectrum.Data, imagePixelSize)) == null)
            {
                return null;
            }
            Size pixelSize = spectrum.PixelSize;
            return new SimpleImageC(image, pixelSize);
        }

        /// <summary>
        /// Performs the Fft2D steps in reverse order: it transposes first, inverse-transforms the
        /// columns with the y tables, transposes back, then inverse-transforms the rows with the x
        /// tables in place. No scaling is applied, so IFft2D(Fft2D(x)) gives x back. Progress
        /// reaches w after the first pass and w + h after the second.
        /// </summary>
        public Complex[] IFft2D(Complex[] spectrum, Size pixelSize)
        {
            progressCount = 0;
            int i, j, hSize;
            var asyncResults = new IAsyncResult[parallelTaskCount];
            Complex[] t, t0;
            hSize = pixelSize.Width + pixelSize.Height;
            stopped = false;
            if (pixelSize.Width != w)
            {
                w = pixelSize.Width;
                xSinTable = MakeSinTable(w);
                xBitReverseTable = MakeBitReverseTable(w);
            }
            if (pixelSize.Height != h)
            {
                h = pixelSize.Height;
                ySinTable = MakeSinTable(h);
                yBitReverseTable = MakeBitReverseTable(h);
            }
            // Transpose writes a new array, so the caller's spectrum is not modified.
            t = Transpose(spectrum, pixelSize);

            for (i = 0; i < parallelTaskCount; i++)
            {
                int s;
                int proccessWidth = General.CalcParallelTaskIndex(parallelTaskCount, w, i, out s);
                var pixelSize2 = new Size(h, w);
                asyncResults[i] = OnIFft2D.BeginInvoke(t, pixelSize2, ySinTable, yBitReverseTable, s, proccessWidth, null, null);
            }
            if (thread != null && progressCount < w)
            {
                do
                {
                    if (thread.WaitStop())
                    {
                        stopped = true;
                        break;
                    }

                    thread.InvokeMain(progressCount);
                } while (progressCount < w);
            }
            for (i = 0; i < parallelTaskCount; i++)
            {
                OnIFft2D.EndInvoke(asyncResults[i]);
            }
            if (stopped)
            {
                return null;
            }

            var pixelSize3 = new Size(h, w);
            t0 = Transpose(t, pixelSize3);
            for (j = 0; j < parallelTaskCount; j++)
            {
                int p;
                int proccessHeight = General.CalcParallelTaskIndex(parallelTaskCount, h, j, out p);
                asyncResults[j] = OnIFft2D.BeginInvoke(t0, pixelSize, xSinTable, xBitReverseTable, p, proccessHeight, null, null);
            }
            if (thread != null && progressCount < hSize)
            {
                do
                {
                    if (thread.WaitStop())
                    {
                        stopped = true;
                        break;
                    }

                    thread.InvokeMain(progressCount);
                } while (progressCount < hSize);
            }
            for (j = 0; j < parallelTaskCount; j++)
            {
                OnIFft2D.EndInvoke(asyncResults[j]);
            }
            return stopped ? null : t0;
        }

        /// <summary>
        /// Filters the caller's spectrum in place, so the array passed in is changed, and then
        /// returns the real part of its inverse. The spectrum must come from a forward transform of
        /// pixelSize.
        /// </summary>
        public SimpleImage Sharpen(Complex[] spectrum, Size pixelSize, double intensity)
        {
            int i, pixelHeight = pixelSize.Height;
            if (General.CheckSingleTask(parallelTaskCount, h))
            {
                SharpenHandler(spectrum, pixelSize, intensity, 0, pixelHeight - 1);
            }
            else
            {
                var asyncResults = new IAsyncResult[parallelTaskCount];
                for (i = 0; i < parallelTaskCount; i++)
                {
                    int s, e = General.CalcParallelTaskIndex(parallelTaskCount, pixelHeight, i, out s);
                    asyncResults[i] = OnSharpen.BeginInvoke(spectrum, pixelSize, intensity, s, e, null, null);
                }
                for (i = 0; i < parallelTaskCount; i++)
                {
                    OnSharpen.EndInvoke(asyncResults[i]);
                }
            }

            return new SimpleImage(ComplexToReal(IFft2D(spectrum, pixelSize)), pixelSize);
        }

        /// <summary>
        /// Mirror-extends the image, transforms it, applies WienerFilterHandler by row slices and
        /// inverts the result. It keeps the real part and cuts the original size back out of the
        /// top-left corner. Returns null if the forward transform is stopped.
        /// </summary>
        public SimpleImage WienerFilter(SimpleImage image, double sigma, double uvSnRatio)
        {
            int i, pixelHeight;
            var extendedImage = ExtendByMirrorQuadruple(image);
            var extendedImagePixelSize = extendedImage.PixelSize;
            Complex[] spectrum = Fft2D(RealToComplex(extendedImage.Data), extendedImagePixelSize);
            if (spectrum == null)
            {
                return null;
            }
            var extendedImagePixelHeight = extendedImage.PixelSize.Height;
            if (General.CheckSingleTask(parallelTaskCount, extendedImagePixelHeight))
            {
                WienerFilterHandler(spectrum, extendedImage.PixelSize, sigma, uvSnRatio, 0, extendedImagePixelHeight - 1);
            }
            else
            {
                var asyncResults = new IAsyncResult[parallelTaskCount];
                for (i = 0; i < parallelTaskCount; i++)
                {
                    int s, e = General.CalcParallelTaskIndex(parallelTaskCount, extendedImagePixelHeight, i, out s);
                    asyncResults[i] = OnWienerFilter.BeginInvoke(spectrum, extendedImage.PixelSize, sigma, uvSnRatio, s, e, null, null);
                }

                for (pixelHeight = 0; pixelHeight < parallelTaskCount; pixelHeight++)
                {
                    OnWienerFilter.EndInvoke(asyncResults[pixelHeight]);
                }
            }
            var pixelSize = extendedImage.PixelSize;
            var pixelSize2 = extendedImage.PixelSize;
            var temp = new SimpleImage(ComplexToReal(IFft2D(spectrum, pixelSize2)), pixelSize);
            var pixelSize3 = image.PixelSize;
            return ExtractFromMirrorQuadruple(temp, pixelSize3);
        }

        /// <summary>
        /// Same pipeline as WienerFilter, with the Gaussian blur as the filter. BlurHandler reads w
        /// and h, which the Fft2D call here has just set to the extended size.
        /// </summary>
        public SimpleImage Blur(SimpleImage image, double sigma)
        {
            int i;
            var extendedImage = ExtendByMirrorQuadruple(image);
            var extendedImagePixelSize = extendedImage.PixelSize;
            Complex[] spectrum = Fft2D(RealToComplex(extendedImage.Data), extendedImagePixelSize);
            if (spectrum == null)
            {
                return null;
            }
            var extendedImagePixelHeight = extendedImage.PixelSize.Height;
            if (General.CheckSingleTask(parallelTaskCount, h))
            {
                BlurHandler(spectrum, extendedImage.PixelSize, sigma, 0, extendedImagePixelHeight - 1);
            }
            else
            {
                var asyncResults = new IAsyncResult[parallelTaskCount];
                for (i = 0; i < parallelTaskCount; i++)
                {
                    int s, e = General.CalcParallelTaskIndex(parallelTaskCount, extendedImagePixelHeight, i, out s);
                    asyncResults[i] = OnBlur.BeginInvoke(spectrum, extendedImage.PixelSize, sigma, s, e, null, null);
                }
                for (i = 0; i < parallelTaskCount; i++)
                {
                    OnBlur.EndInvoke(asyncResults[i]);
                }
            }
            var pixelSize = extendedImage.PixelSize;
            var pixelSize2 = extendedImage.PixelSize;
            var temp = new SimpleImage(ComplexToReal(IFft2D(spectrum, pixelSize2)), pixelSize);
            var pixelSize3 = image.PixelSize;
            return ExtractFromMirrorQuadruple(temp, pixelSize3);
        }
    }
}
