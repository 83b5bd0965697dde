/*
 * Checks the Fourier transform class against direct sums. Forward results are compared with a
 * discrete transform or with a hand-computed bin, then inverted back to the input within a
 * tolerance. Near, RandomComplex and Bin supply an element-wise magnitude check, seeded complex
 * data and one 2-D bin computed from its definition. One test runs the 2-D transform inside an
 * AoThread, collecting integer progress messages while the test pumps window messages until a flag
 * is set. Other tests cover the analytic signal, the derivative, sharpen, blur and Wiener filters,
 * and mirror extension to power-of-two sides.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Numerics;
using System.Threading;
using System.Windows.Forms;
using Caldafen.Image;
using Caldafen.SignalProcess;
using DaldeRex;
using Xunit;

namespace Caldafen.Tests
{
    /// <summary>
    /// FourierTransform (Caldafen.SignalProcess): 1-D and 2-D transforms, progress through an AoThread, filters, mirror extension.
    /// </summary>
    public class SignalProcessFourierTests
    {
        /// <summary>
        /// Fails first on a length mismatch, then on the first index whose complex difference has a
        /// magnitude above the tolerance, naming that index and both values.
        /// </summary>
        static void Near(Complex[] expected, Complex[] actual, double tolerance)
        {
            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; i++)
                Assert.True((expected[i] - actual[i]).Magnitude <= tolerance, $"[{i}] expected {expected[i]} got {actual[i]}");
        }

        static Complex[] RandomComplex(int n, int seed)
        {
            var rnd = new Random(seed);
            // Real and imaginary parts each lie in [-0.5, 0.5), and the same seed always yields
            // the same array, so each size's data is reproducible.
            return Enumerable.Range(0, n).Select(i => new Complex(rnd.NextDouble() - 0.5, rnd.NextDouble() - 0.5)).ToArray();
        }

        [Fact]
        public void Fft1DAgreesWithDft1DAndRoundTrips()
        {
            var ft = new FourierTransform();
            // 16 and 64 are powers of two and 12 is not, so both kinds of length go through Fft1D;
            // the length also serves as the seed.
            foreach (var n in new[] { 16, 12, 64 })
            {
                var data = RandomComplex(n, n);
                var spectrum = ft.Fft1D(data);
                Near(ft.Dft1D(data), spectrum, 1e-12);           // forward divided by N like Dft1D
                Near(ft.IDft1D(spectrum), ft.IFft1D(spectrum), 1e-12);
                // Inverting the spectrum gives back the input, so with the forward transform
                // divided by N the inverse carries no further scaling.
                Near(data, ft.IFft1D(spectrum), 1e-12);
            }
            // a unit impulse has the flat spectrum 1/N
            var impulse = new Complex[8];
            impulse[0] = 1;
            // For N = 8 every bin holds 1/8 = 0.125, checked to 12 decimal places.
            Assert.All(ft.Fft1D(impulse), c => Assert.Equal(0.125, c.Real, 12));
        }

        [Fact]
        public void HilbertAndDifferentiateFollowTheDataLength()
        {
            var ft = new FourierTransform();
            foreach (var n in new[] { 64, 32 })
            {
                // cos → analytic signal exp(iθ): amplitude 1, instantaneous frequency 5/N
                var data = Enumerable.Range(0, n).Select(t => Math.Cos(2 * Math.PI * 5 * t / n)).ToArray();
                var amp = new double[n];
                var phase = new double[n];
                var frequency = new double[n];
                // The three arrays are filled by the call; frequency is in cycles per sample,
                // since 5 cycles span n samples.
                var analytic = ft.HilbertTransform(data, amp, phase, frequency);
                for (int t = 0; t < n; t++)
                {
                    Assert.Equal(Math.Sin(2 * Math.PI * 5 * t / n), analytic[t].Imaginary, 9);
                    Assert.Equal(1, amp[t], 9);
                    Assert.Equal(5.0 / n, frequency[t], 9);
                }
                // d/dt sin(2π3t/N) = (2π3/N) cos(2π3t/N)
                var sine = Enumerable.Range(0, n).Select(t => Math.Sin(2 * Math.PI * 3 * t / n)).ToArray();
                // For n = 64 the expected factor is 2π·3/64 ≈ 0.2945, so the derivative is taken
                // with respect to the sample index.
                var derivative = ft.Differentiate(sine);
                for (int t = 0; t < n; t++)
                    Assert.Equal(2 * Math.PI * 3 / n * Math.Cos(2 * Math.PI * 3 * t / n), derivative[t], 9);
            }
        }

        [Fact]
        public void Fft2DRoundTripsOnASquare()
        {
            var size = new Size(16, 16);
            var image = RandomComplex(256, 1);
            var ft = new FourierTransform();
            // The 256 values are laid out row-major, 16 per row, as the size argument defines.
            var spectrum = ft.Fft2D(image, size);
            // bin (u,v) = Σ f(x,y)·exp(-2πi(ux/W + vy/H)) / (W·H)
            Assert.True((Bin(image, size, 3, 5) - spectrum[5 * 16 + 3]).Magnitude < 1e-12);
            Near(image, ft.IFft2D(spectrum, size), 1e-12);
        }

        /// <summary>
        /// Evaluates one bin by the direct double sum over all W·H pixels and divides by W·H,
        /// matching the forward scaling of Fft2D.
        /// </summary>
        static Complex Bin(Complex[] image, Size size, int u, int v)
        {
            Complex sum = 0;
            for (int y = 0; y < size.Height; y++)
                for (int x = 0; x < size.Width; x++)
                    sum += image[y * size.Width + x] * Complex.Exp(new Complex(0, -2 * Math.PI * ((double)u * x / size.Width + (double)v * y / size.Height)));
            return sum / (size.Width * size.Height);
        }

        [Fact]
        public void Fft2DOfANonPowerOfTwoImageInAnAoThreadReportsProgressAndStops()
        {
            // 320 and 240 are not powers of two, so this test drives the 2-D transform with
            // arbitrary sides.
            var size = new Size(320, 240);
            var image = new SimpleImageC(RandomComplex(320 * 240, 2), size);
            var form = new Form();
            // Reading Handle creates the form's window before the form is passed to the AoThread.
            var handle = form.Handle;
            var progress = new List<int>();
            AoThread thread = null;
            SimpleImageC spectrum = null, restored = null, stoppedResult = new SimpleImageC();
            bool done = false;
            // Each pass of the worker builds a FourierTransform bound to this thread and runs
            // forward and inverse transforms. It then calls Stop and transforms once more, and
            // only after that sets done and calls Complete.
            thread = new AoThread("fft", () =>
            {
                while (thread.WaitStart())
                {
                    var ft = new FourierTransform(thread);
                    spectrum = ft.Fft2D(image);
                    restored = ft.IFft2D(spectrum);
                    thread.Stop();
                    // stoppedResult starts as a non-null image, so the later null check can only
                    // pass if this call, made after Stop, returns null.
                    stoppedResult = ft.Fft2D(image);
                    done = true;
                    thread.Complete();
                }
            }, ThreadPriority.Normal, 1, () =>
            {
                object msg;
                while ((msg = thread.GetMsg()) != null)
                    progress.Add((int)msg);
            }, form);
            thread.Activate();
            thread.Start();
            // Pumps messages until done is true or 120000 ms pass; DoEvents then gives queued
            // messages one more pass before the thread is terminated and the form disposed.
            TestWindows.PumpUntil(() => done, 120000);
            System.Windows.Forms.Application.DoEvents();
            thread.TerminateThread();
            form.Dispose();

            Assert.True(done);
            Assert.Equal(size, spectrum.PixelSize);
            // Bin (7, 230) sits at 230·320 + 7 = 73607.
            Assert.True((Bin(image.Data, size, 7, 230) - spectrum.Data[230 * 320 + 7]).Magnitude < 1e-12);
            Near(image.Data, restored.Data, 1e-9);
            Assert.Null(stoppedResult);
            Assert.NotEmpty(progress);
            // the rows of both passes are counted: the goal is width + height
            Assert.True(progress.Max() <= FourierTransform.GetProgressGoalCount(size));
            // The goal here is 320 + 240 = 560, and a report above 240 shows the count went beyond
            // one side's worth of lines.
            Assert.Contains(progress, p => p > 240);
        }

        [Fact]
        public void SharpenBlurAndWienerScaleACosine()
        {
            var ft = new FourierTransform();
            // 16×16 cosine of frequency 2 along x: Sharpen(1) multiplies it by u² = (2π·2/16)²
            var size = new Size(16, 16);
            var wave = Enumerable.Range(0, 256).Select(i => Math.Cos(2 * Math.PI * 2 * (i % 16) / 16)).ToArray();
            // RealToComplex feeds the real wave into Fft2D; Sharpen with strength 1 returns real
            // pixels, and the expected factor is (π/4)² ≈ 0.617.
            var sharpened = ft.Sharpen(ft.Fft2D(FourierTransform.RealToComplex(wave), size), size, 1);
            for (int i = 0; i < 256; i++)
                Assert.Equal(wave[i] * Math.Pow(Math.PI / 4, 2), sharpened.Data[i], 9);

            // 8×8 image 3 + cos(2π(x+½)/8): its mirror extension to 16×16 is periodic with frequency 2;
            // Blur gain exp(-(2/8)²σ²/2) = e^-0.5 for σ = 4, Wiener g/(g² + 0.1); the mean is kept
            var image = new SimpleImage(Enumerable.Range(0, 64).Select(i => 3 + Math.Cos(Math.PI * 2 * (i % 8 + 0.5) / 8)).ToArray(), new Size(8, 8));
            // g = e^-0.5 ≈ 0.6065, since (2/8)²·4²/2 = 0.5.
            var g = Math.Exp(-0.5);
            var blurred = ft.Blur(image, 4);
            var wiener = ft.WienerFilter(image, 4, 0.1);
            Assert.Equal(image.PixelSize, blurred.PixelSize);
            for (int i = 0; i < 64; i++)
            {
                Assert.Equal(3 + (image.Data[i] - 3) * g, blurred.Data[i], 9);
                // The Wiener gain is 0.6065 / (0.3679 + 0.1) ≈ 1.296, so the wave comes out larger
                // than in the input.
                Assert.Equal(3 + (image.Data[i] - 3) * g / (g * g + 0.1), wiener.Data[i], 9);
            }
        }

        [Fact]
        public void MirrorExtensionAndExtraction()
        {
            // Values cycle through 0..250, so neighbouring pixels differ and a misplaced mirror
            // would change the compared values.
            var image = new SimpleImage(Enumerable.Range(0, 320 * 240).Select(i => (double)(i % 251)).ToArray(), new Size(320, 240));
            var extended = FourierTransform.ExtendByMirrorQuadruple(image);
            Assert.Equal(new Size(512, 512), extended.PixelSize);
            // Column 320 + k of the extension holds source column 319 − k; for k = 10, extended
            // column 330 matches source column 309 on row 5.
            Assert.Equal(image.Data[5 * 320 + 319 - 10], extended.Data[5 * 512 + 320 + 10]);     // mirrored at the right edge
            // Row 240 + k holds source row 239 − k; for k = 7, extended row 247 matches source row
            // 232.
            Assert.Equal(image.Data[(239 - 7) * 320 + 4], extended.Data[(240 + 7) * 512 + 4]);  // and at the bottom
            // Extraction with the original size gives back every source pixel exactly.
            Assert.Equal(image.Data, FourierTransform.ExtractFromMirrorQuadruple(extended, image.PixelSize).Data);

            // sides whose power of two is at least 1.5 times larger are not doubled (a single mirror fills the rest)
            var bytes = new SimpleImage8(Enumerable.Range(0, 330 * 170).Select(i => (byte)(i % 256)).ToArray(), new Size(330, 170));
            var extendedB = FourierTransform.ExtendByMirrorQuadrupleB(bytes);
            // 330 → 512 (512/330 ≈ 1.55) and 170 → 256 (256/170 ≈ 1.51): each power of two is at
            // least 1.5 times its side.
            Assert.Equal(new Size(512, 256), extendedB.PixelSize);
            // The B variant holds complex pixels; row 212 mirrors row 127, and its value is read
            // back through the real part.
            Assert.Equal(bytes.Data[(169 - 42) * 330 + 5], extendedB.Data[(170 + 42) * 512 + 5].Real);
            var extracted = FourierTransform.ExtractFromMirrorQuadrupleB(extendedB, bytes.PixelSize);
            Assert.Equal(bytes.PixelSize, extracted.PixelSize);
            Assert.Equal(bytes.Data, extracted.Data);
        }
    }
}
