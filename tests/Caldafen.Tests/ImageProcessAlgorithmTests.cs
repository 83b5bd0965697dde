using System;
using System.Drawing;
using System.Linq;
using Caldafen.Image;
using Caldafen.ImageProcess;
using DaldeRex;
using Xunit;
using Algorithm = Caldafen.ImageProcess.Algorithm;

namespace Caldafen.Tests
{
    /// <summary>
    /// The image algorithms of Caldafen.ImageProcess and its library classes (Binarization, HoughTransform,
    /// MeanShift, Morphology, Snakes, OpticalFlow, ConvolutionalNeuralNetwork), on images made here.
    /// </summary>
    public class ImageProcessAlgorithmTests
    {
        private static SimpleImage Make(int width, int height, Func<int, int, double> f)
        {
            var image = new SimpleImage(new Size(width, height));
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    image.Data[y * width + x] = f(x, y);
                }
            }
            return image;
        }

        private static double At(SimpleImage image, int x, int y) => image.Data[y * image.PixelSize.Width + x];

        private static double Rms(SimpleImage a, SimpleImage b) =>
            Math.Sqrt(a.Data.Zip(b.Data, (p, q) => (p - q) * (p - q)).Average());

        /// <summary>5x5 Gaussian blur (σ = 1, mirrored edges) worked out here, to make a blurred image to restore.</summary>
        private static SimpleImage Blur(SimpleImage image)
        {
            int w = image.PixelSize.Width, h = image.PixelSize.Height;
            double norm = 0;
            for (int j = -2; j <= 2; j++) for (int i = -2; i <= 2; i++) norm += Math.Exp(-(i * i + j * j) / 2.0);
            return Make(w, h, (x, y) =>
            {
                double s = 0;
                for (int j = -2; j <= 2; j++) for (int i = -2; i <= 2; i++)
                    s += Math.Exp(-(i * i + j * j) / 2.0) * At(image, General.MirrorIndex(x + i, w), General.MirrorIndex(y + j, h));
                return s / norm;
            });
        }

        [Fact]
        public void FixedKernelFiltersGiveTheirKernelsResponse()
        {
            var impulse = Make(21, 21, (x, y) => x == 10 && y == 10 ? 9.0 : 0.0);
            var square = Make(21, 21, (x, y) => (double)x * x);
            var ramp = Make(21, 21, (x, y) => x + 2.0 * y);

            var smooth = Algorithm.SmoothingFilter(impulse);
            Assert.Equal(1.0, At(smooth, 9, 11), 9);
            Assert.Equal(0.0, At(smooth, 12, 10), 9);
            Assert.Equal(9.0, smooth.Data.Sum(), 9);
            Assert.Equal(2.0, At(Algorithm.LaplacianFilter(square), 7, 5), 9);        // d²(x²)/dx² = 2
            Assert.Equal(0.0, At(Algorithm.LaplacianGaussFilter(ramp), 9, 9), 9);     // zero on a plane
            Assert.Equal(16.0 * 9, At(Algorithm.LaplacianGaussFilter(impulse), 10, 10), 9);
            Assert.Equal(-2.0 * 9, At(Algorithm.LaplacianGaussFilter(impulse), 11, 10), 9);
            Assert.Equal(6.0, At(Algorithm.EmbossFilter(ramp), 5, 5), 9);              // f(x+1,y+1) - f(x-1,y-1)
        }

        [Fact]
        public void WindowStatisticsOfACheckerboard()
        {
            var board = Make(16, 16, (x, y) => (x + y) % 2 == 0 ? 1.0 : 0.0);   // a 3x3 window around a 1 holds five 1s
            var flat = Make(16, 16, (x, y) => 7.0);

            Assert.Equal(20.0 / 81, At(Algorithm.VarianceImage(board, WindowSize.x3x3), 5, 5), 9);
            Assert.Equal(-1 / Math.Sqrt(20), At(Algorithm.SkewnessImage(board, WindowSize.x3x3), 5, 5), 9);
            Assert.Equal(1 / Math.Sqrt(20), At(Algorithm.SkewnessImage(board, WindowSize.x3x3), 6, 5), 9);
            Assert.Equal(1.0, At(Algorithm.DynamicContrast(board, WindowSize.x5x5), 5, 5));
            Assert.Equal(0.0, At(Algorithm.DynamicContrast(board, WindowSize.x5x5), 6, 5));
            Assert.All(Algorithm.SkewnessImage(flat, WindowSize.x5x5).Data, v => Assert.Equal(0.0, v));
            Assert.All(Algorithm.DynamicContrast(flat, WindowSize.x5x5).Data, v => Assert.Equal(0.0, v));
        }

        [Fact]
        public void NoiseIsAddedAndNlMeansRemovesIt()
        {
            var flat = Make(48, 48, (x, y) => 100.0);

            var gaussian = Algorithm.AddGaussianNoise(flat, 5.0);
            Assert.InRange(General.StdDeviation(gaussian.Data), 4.7, 5.3);
            Assert.InRange(General.Average(gaussian.Data), 99.5, 100.5);

            var impulse = Algorithm.AddImpulseNoise(flat, 16.0, 30.0);      // on average one pixel in 16
            var hit = impulse.Data.Where(v => v != 100.0).ToArray();
            Assert.InRange(hit.Length, 144 - 40, 144 + 40);
            Assert.All(hit, v => Assert.Equal(0.0, Math.IEEERemainder(v - 100.0, 30.0), 9));   // ±30 per impulse

            var filtered = Algorithm.NlMeansFilter(gaussian, WindowSize.x3x3, WindowSize.x9x9, 10.0);
            Assert.True(General.StdDeviation(filtered.Data) < 0.5 * General.StdDeviation(gaussian.Data));
            Assert.Equal(flat.Data, Algorithm.NlMeansFilter(flat, WindowSize.x3x3, WindowSize.x9x9, 10.0).Data);   // no noise: unchanged
        }

        [Fact]
        public void GaussianFilterAveragesWithGaussianWeights()
        {
            var wave = Make(32, 32, (x, y) => 50 + 40 * Math.Sin(x * Math.PI / 4) * Math.Cos(y * Math.PI / 5));
            var noisy = Algorithm.AddGaussianNoise(Make(48, 48, (x, y) => 100.0), 5.0);

            var blurred = Blur(wave);
            var filtered = Algorithm.GaussianFilter(wave, WindowSize.x5x5, 1.0);
            Assert.All(Enumerable.Range(0, blurred.Data.Length), i => Assert.Equal(blurred.Data[i], filtered.Data[i], 9));
            var smoothed = Algorithm.GaussianFilter(noisy, WindowSize.x7x7, 2.0);
            Assert.True(General.StdDeviation(smoothed.Data) < 0.3 * General.StdDeviation(noisy.Data));
            Assert.InRange(General.Average(smoothed.Data), 99.5, 100.5);
        }

        [Fact]
        public void IterativeSharpnessAndBackProjectionUndoABlur()
        {
            var sharp = Make(32, 32, (x, y) => 50 + 40 * Math.Sin(x * Math.PI / 4) * Math.Cos(y * Math.PI / 5));
            var blurred = Blur(sharp);

            Assert.Equal(blurred.Data, Algorithm.IterativeSharpness(blurred, WindowSize.x5x5, 1.0, 0).Data);
            Assert.True(Rms(Algorithm.IterativeSharpness(blurred, WindowSize.x5x5, 1.0, 10), sharp) < 0.2 * Rms(blurred, sharp));
            Assert.True(Rms(Algorithm.IterativeBackProjection(blurred, WindowSize.x5x5, 1.0, 1.0, 10), sharp) < 0.3 * Rms(blurred, sharp));
        }

        [Theory]
        [InlineData(0.0, 1.0, 0.0, 0.0, 15, 10, 15, 10)]     // identity
        [InlineData(90.0, 1.0, 0.0, 0.0, 15, 10, 10, 15)]    // right of the centre turns to below it
        [InlineData(0.0, 2.0, 0.0, 0.0, 13, 10, 16, 10)]     // zoom doubles the distance from the centre
        [InlineData(0.0, 1.0, 3.0, -2.0, 15, 10, 18, 8)]     // shift
        public void AffineTransformMovesAPixel(double angle, double zoom, double shiftX, double shiftY, int x, int y, int toX, int toY)
        {
            var dot = Make(21, 21, (i, j) => i == x && j == y ? 1.0 : 0.0);

            var moved = Algorithm.AffineTransform(dot, new Size(21, 21), new PointD(shiftX, shiftY), zoom, angle);

            Assert.Equal(1.0, At(moved, toX, toY), 9);
            Assert.Equal(zoom * zoom, moved.Data.Sum(), 9);
        }

        [Fact]
        public void BinarizationGlobalAndDynamic()
        {
            // stripes of contrast 10 on a steep ramp: a global threshold cuts the ramp, a dynamic one finds the stripes
            var image = Make(40, 16, (x, y) => x * 25.0 + (x % 4 < 2 ? 10.0 : 0.0));
            double half = (ColorMapBar.thresholdRange.Lower + ColorMapBar.thresholdRange.Upper) / 2;

            var global = new Binarization(image).Make(half);
            var dynamic = new Binarization(image).MakeDynamic(half, WindowSize.x3x3);

            double middle = (image.Data.Min() + image.Data.Max()) / 2;     // 50 % of the threshold range is mid-way in intensity
            Assert.Equal(Enumerable.Range(0, 40).Select(x => At(image, x, 5) >= middle ? 1.0 : 0.0), Enumerable.Range(0, 40).Select(x => At(global, x, 5)));
            Assert.Contains(0.0, global.Data);
            Assert.Contains(1.0, global.Data);
            Assert.Equal(new[] { 1.0, 0.0, 1.0, 0.0, 1.0, 0.0, 1.0, 0.0 }, new[] { 5, 7, 9, 11, 21, 23, 33, 35 }.Select(x => At(dynamic, x, 5)));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void HoughFindsAHorizontalOrVerticalLine(bool horizontal)
        {
            var line = Make(30, 30, (x, y) => (horizontal ? y : x) == 12 ? 1.0 : 0.0);
            var hough = new HoughTransform(line);

            hough.FindALine(out bool isXToY);

            Assert.Equal(12.0, hough.Rho);
            if (horizontal)
            {
                Assert.True(isXToY);
                Assert.InRange(hough.Theta, Math.PI / 2 - 0.03, Math.PI / 2);       // within two steps of θ
                Assert.All(hough.YSeries(new Range(0, 29)), v => Assert.InRange(v, 11.5, 12.5));
            }
            else
            {
                Assert.False(isXToY);
                Assert.Equal(0.0, hough.Theta, 9);
                Assert.Equal(12.0, hough.ToX(5.0), 9);
                Assert.Equal(30, hough.XSeries(new Range(0, 29)).Length);
            }
        }

        [Fact]
        public void MeanShiftMovesBoundaryPixelsIntoTheirRegionAndSegments()
        {
            var step = Make(24, 24, (x, y) => x < 12 ? 20.0 : 200.0);
            var meanShift = new MeanShift(null, MeanShift.KernelFunctionType.gaussian, 3, 30, 1000, step);
            meanShift.MakeRandomPosList(1);

            meanShift.MakeMeanMap();
            var segments = meanShift.Segmentation(1.0);

            Point p = meanShift.MeanPos[12 * 24 + 11];      // last pixel of the dark region
            Assert.True(p.X < 11 && p.X >= 8);
            Assert.Equal(new Point(6, 12), meanShift.MeanPos[12 * 24 + 6]);   // inside a region nothing moves
            Assert.Equal(step.Data.Select(v => (int)v), meanShift.MeanImage.Data);
            Assert.Equal(step.Data.Select(v => (int)v), segments.Data);
        }

        [Fact]
        public void MorphologyDilatesErodesAndThins()
        {
            var morphology = new Morphology();
            var dot = Make(16, 16, (x, y) => x == 8 && y == 8 ? 1.0 : 0.0);
            var block = Make(16, 16, (x, y) => Math.Abs(x - 8) <= 1 && Math.Abs(y - 8) <= 1 ? 1.0 : 0.0);
            var bar = Make(32, 16, (x, y) => x >= 4 && x < 28 && y >= 5 && y < 10 ? 1.0 : 0.0);

            Assert.Equal(block.Data, morphology.Dilation(dot).Data);
            Assert.Equal(dot.Data, morphology.Erosion(block).Data);
            var thin = morphology.Thinning(new SimpleImage(bar));
            for (int x = 8; x < 24; x++)
            {
                Assert.Equal(1.0, Enumerable.Range(0, 16).Sum(y => At(thin, x, y)));   // one pixel thick across the bar
                Assert.Equal(1.0, Enumerable.Range(6, 3).Sum(y => At(thin, x, y)));    // near its middle
            }
        }

        [Fact]
        public void SnakesCloseOnADiskInATallImage()
        {
            var disk = Make(40, 60, (x, y) => Math.Sqrt((x - 19.5) * (x - 19.5) + (y - 29.5) * (y - 29.5)) < 12 ? 100.0 : 0.0);
            var snakes = new Snakes(disk, 16);

            snakes.MakeInitialClosedCurve();
            Assert.All(snakes.ClosedCurve, p => Assert.True(p.X >= 0 && p.X < 40 && p.Y >= 0 && p.Y < 60, p.ToString()));
            var edge = snakes.MakeEdgeImage();
            Assert.Equal(Algorithm.LaplacianFilter(disk).Data.Select(Math.Abs), edge.Data);
            snakes.FirstMove();
            Assert.All(snakes.ClosedCurve, p => Assert.InRange(Math.Sqrt((p.X - 19.5) * (p.X - 19.5) + (p.Y - 29.5) * (p.Y - 29.5)), 10.0, 13.5));
            snakes.Search(2, 0.1, 0.1, 1.0);
            Assert.All(snakes.ClosedCurve, p => Assert.InRange(Math.Sqrt((p.X - 19.5) * (p.X - 19.5) + (p.Y - 29.5) * (p.Y - 29.5)), 9.0, 14.0));

            // a flat image has no edge on any diameter: the first move ends and leaves the curve where it was
            var flat = new Snakes(Make(40, 60, (x, y) => 50.0), 16);
            flat.MakeInitialClosedCurve();
            var initial = flat.ClosedCurve.ToArray();
            flat.MakeEdgeImage();
            Assert.True(System.Threading.Tasks.Task.Run(() => flat.FirstMove()).Wait(10000));
            Assert.Equal(initial, flat.ClosedCurve);
        }

        [Fact]
        public void OpticalFlowOfAShiftedImage()
        {
            Func<double, double, double> blob = (x, y) => 100 * Math.Exp(-((x - 32) * (x - 32) + (y - 30) * (y - 30)) / 200.0);
            var flow = new OpticalFlow(Make(64, 64, (x, y) => blob(x, y)));
            flow.SetNewImage(Make(64, 64, (x, y) => blob(x - 0.5, y + 0.25)));

            PointD v = flow.CalcFlow(new Rectangle(16, 16, 32, 32));

            Assert.InRange(v.X, 0.45, 0.55);
            Assert.InRange(v.Y, -0.3, -0.2);
        }

        [Fact]
        public void ConvolutionalNetworkLearnsTwoPatterns()
        {
            var size = new Size(8, 8);
            NeuralLayer[] layers =
            {
                new NeuralLayer(1, size),
                new NeuralLayer(1, 2, WindowSize.x3x3, size, 1),
                new NeuralLayer(2, NeuralPoolingType.max, 2, new Size(4, 4)),
                new NeuralLayer(2, new Size(4, 4), 2),
            };
            var network = new ConvolutionalNeuralNetwork(layers, 0.5f, 2);
            float[][] vertical = { Enumerable.Range(0, 64).Select(i => i % 8 == 3 ? 1f : 0f).ToArray() };
            float[][] horizontal = { Enumerable.Range(0, 64).Select(i => i / 8 == 3 ? 1f : 0f).ToArray() };
            float[] a = { 1f, 0f }, b = { 0f, 1f };

            double before = ConvolutionalNeuralNetwork.E(network.ForwardPropagation(vertical), a)
                + ConvolutionalNeuralNetwork.E(network.ForwardPropagation(horizontal), b);
            for (int i = 0; i < 300; i++)
            {
                network.Train(vertical, a);
                network.Train(horizontal, b);
            }
            float[] outV = (float[])network.ForwardPropagation(vertical).Clone();
            float[] outH = network.ForwardPropagation(horizontal);

            Assert.True(ConvolutionalNeuralNetwork.E(outV, a) + ConvolutionalNeuralNetwork.E(outH, b) < 0.2 * before);
            Assert.True(outV[0] > outV[1] && outH[1] > outH[0]);
        }
    }
}
