/*
 * Exercises numeric models against cases whose answers are known in closed form: a Kalman filter
 * on a noisy constant, kernel regression on a sine, a small network trained on XOR, a PID loop on
 * a first-order plant, Gaussian draws checked by sample statistics, and wavelet progress goals and
 * transposition. Several tests also trace a single step by hand after a reset.
 */
using System;
using System.Drawing;
using System.Linq;
using Caldafen.SignalProcess;
using Xunit;

namespace Caldafen.Tests
{
    /// <summary>
    /// KalmanFilter, KernelMethod, NeuralNetwork, PidControl, GaussianRandom, WaveletTransform (Caldafen.SignalProcess).
    /// </summary>
    public class SignalProcessModelTests
    {
        [Fact]
        public void KalmanFilterConvergesOnANoisyConstant()
        {
            // x = 5 observed with ±1 noise; no process noise input (b = 0), small σv
            var kalman = new KalmanFilter(200, new double[] { 0 }, 100, new double[] { 1 }, new double[] { 0 }, 0,
                new double[] { 0 }, 0.01, new double[] { 1 }, 1);
            double[] x = null;
            // Measurements alternate between 4 and 6, so they average exactly to the true value 5.
            for (int k = 1; k < 150; k++)
                x = kalman.Update(5 + (k % 2 == 0 ? 1 : -1));
            Assert.Equal(5, x[0], 1);
            // After 149 updates, the latest estimate is found at Xk[0][149].
            Assert.Equal(x[0], kalman.Xk[0][149]);
            // the first estimate is the gain-weighted measurement: P = 100 + σv² b bᵀ = 100 (b = 0), K = P/(P + 1)
            kalman.Reset();
            var p = 100.0;
            // The gain is 100/101, so a first measurement of 4 gives 400/101 ≈ 3.9604.
            Assert.Equal(4 * p / (p + 1), kalman.Update(4)[0], 9);
        }

        [Fact]
        public void KernelMethodFitsSine()
        {
            // 25 points span one full period from 0 to 2π inclusive, spaced π/12 ≈ 0.2618 apart.
            var xs = Enumerable.Range(0, 25).Select(i => i * 2 * Math.PI / 24).ToArray();
            var fs = xs.Select(Math.Sin).ToArray();
            var kernel = new KernelMethod(xs, fs, KernelFunctionType.gaussian, 0.6, 1e-9);
            kernel.CalcA();
            foreach (var x in new[] { 0.7, 2.2, 4.05 })
                Assert.Equal(Math.Sin(x), kernel.F(new[] { x }), 3);
            kernel.CalcA(new double[25], 200);
            // This second fit is held only to a 0.01 bound at x = 2.2.
            Assert.True(Math.Abs(Math.Sin(2.2) - kernel.F(new[] { 2.2 })) < 0.01);
            // each kernel type reproduces its training points
            foreach (var type in new[] { KernelFunctionType.laplacian, KernelFunctionType.lorentzian, KernelFunctionType.sinc })
            {
                // Kernel type and Sigma are changed on the same object, and CalcA runs again after
                // each change before F is used.
                kernel.KernelFunction = type;
                kernel.Sigma = 0.5;
                kernel.CalcA();
                Assert.Equal(fs[5], kernel.F(new[] { xs[5] }), 4);
            }
            // σ from the data: RMS of all pairwise distances
            var pairs = new KernelMethod(new double[] { 0, 1, 3 }, new double[] { 0, 0, 0 });
            // Squared distances 1, 9 and 4 each appear twice among the 9 ordered pairs, self-pairs
            // included: √(28/9) ≈ 1.764.
            Assert.Equal(Math.Sqrt((1 + 9 + 4) * 2 / 9.0), pairs.Sigma, 12);
        }

        [Fact]
        public void NeuralNetworkLearnsXor()
        {
            // Widths 2, 4 and 1 match the two inputs and the single output, with four units
            // between them.
            var net = new NeuralNetwork(new[] { 2, 4, 1 }, 0.5, 7);
            var inputs = new[] { new double[] { 0, 0 }, new double[] { 0, 1 }, new double[] { 1, 0 }, new double[] { 1, 1 } };
            var teachers = new[] { 0.0, 1, 1, 0 };
            // 5000 epochs, each presenting the four XOR cases in the same order with one Train
            // call per case.
            for (int epoch = 0; epoch < 5000; epoch++)
                for (int i = 0; i < 4; i++)
                    net.Train(inputs[i], new[] { teachers[i] });
            for (int i = 0; i < 4; i++)
                Assert.True(Math.Abs(teachers[i] - net.ForwordPropagtion(inputs[i])[0]) < 0.2, $"{i}: {net.ForwordPropagtion(inputs[i])[0]}");
            // Half the summed squared error: (0.2 − 0)² + (0.9 − 1)² = 0.05, halved to 0.025.
            Assert.Equal(0.5 * (0.04 + 0.01), NeuralNetwork.E(new[] { 0.2, 0.9 }, new[] { 0.0, 1.0 }), 12);
        }

        [Fact]
        public void PidControlDrivesAFirstOrderPlantToItsSetPoint()
        {
            // plant y += 0.1·(u - y)
            var pid = new PidControl(2, 0.1, 0.3, 0, 1);
            double y = 0;
            for (int k = 0; k < 400; k++)
                y += 0.1 * (pid.Update(y) - y);
            Assert.Equal(1, y, 4);
            // one step by hand: e = 1 - 0.5, Δe = e - (1 - 0) = -0.5, Σe = 0.5 → q = 0.1·(-0.5) + 2·0.5 + 0.3·0.5
            pid.Reset(0, 1);
            // −0.05 + 1 + 0.15 = 1.1.
            Assert.Equal(-0.05 + 1 + 0.15, pid.Update(0.5), 12);
        }

        [Fact]
        public void GaussianRandomMeanAndDeviation()
        {
            var random = new GaussianRandom(11);
            // 40000 draws keep the sample mean and deviation within one-decimal rounding of 3 and
            // 2.
            var values = Enumerable.Range(0, 40000).Select(i => random.NextValue(3, 2)).ToArray();
            Assert.Equal(3, values.Average(), 1);
            Assert.Equal(2, Math.Sqrt(values.Select(v => (v - 3) * (v - 3)).Average()), 1);
            var sums = Enumerable.Range(0, 40000).Select(i => random.NextValueByUniformSum(-1, 0.5)).ToArray();
            Assert.Equal(-1, sums.Average(), 1);
            Assert.Equal(0.5, Math.Sqrt(sums.Select(v => (v + 1) * (v + 1)).Average()), 1);
            // Two generators seeded with 5 give the same first value.
            Assert.Equal(new GaussianRandom(5).NextValue(0, 1), new GaussianRandom(5).NextValue(0, 1));
        }

        [Fact]
        public unsafe void WaveletTransformSequencesAndTranspose()
        {
            var wavelet = new WaveletTransform();
            // Daubechies-2 (4 taps): the smaller side 32 halves 3 times down to 4; 96 + 48 + 24 pixels
            wavelet.MakeDefaultSequences();
            var size = new Size(64, 32);
            int repeat;
            // 168 = (64 + 32) + (32 + 16) + (16 + 8): width plus height at each of the three
            // levels.
            Assert.Equal(168, wavelet.GetProgressGoalCount(ref size, out repeat));
            Assert.Equal(3, repeat);
            Assert.Equal(new Size(16, 8), size);
            // Haar (2 taps): 4 halvings
            wavelet.MakeHaarSequences();
            size = new Size(64, 32);
            // 180 = 168 + (8 + 4): the fourth level adds 12, and size comes back as that level's
            // 8×4.
            Assert.Equal(180, wavelet.GetProgressGoalCount(ref size, out repeat));
            Assert.Equal(new Size(8, 4), size);

            var source = new double[] { 1, 2, 3, 4, 5, 6 };   // 3 wide, 2 high
            var transposed = new double[6];
            // fixed pins both arrays so their pointers stay valid during the call, which is why
            // the test is unsafe.
            fixed (double* s = source, t = transposed)
                wavelet.Transpose(s, new Size(3, 2), t);
            // Source rows [1,2,3] and [4,5,6] become a 2-wide result with rows [1,4], [2,5] and
            // [3,6].
            Assert.Equal(new double[] { 1, 4, 2, 5, 3, 6 }, transposed);
        }
    }
}
