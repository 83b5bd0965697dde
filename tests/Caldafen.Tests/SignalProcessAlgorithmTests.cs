/*
 * Checks the static Algorithm methods against small cases whose answers can be worked out by hand:
 * linear solvers, eigenvalues, optimisers, curve fitting, one- and two-dimensional resampling,
 * smoothing filters, peak search, sorting, matching, convolution and PCA. Most checks compare
 * arrays element by element through Near, with a tolerance chosen for each method. The
 * linear-algebra tests share the row-major 3×3 matrix A and the vectors X and B = A·X. Calls that
 * take A or B directly are given clones, so the shared arrays keep their values whatever a call
 * writes into its arguments.
 */
using System;
using System.Drawing;
using System.Linq;
using Caldafen.Image;
using Caldafen.SignalProcess;
using Xunit;

namespace Caldafen.Tests
{
    /// <summary>
    /// Algorithm (Caldafen.SignalProcess): solvers, optimisers, fitting, resampling, smoothing, peaks, matching, PCA.
    /// Expected values are worked out by hand in the comments.
    /// </summary>
    public class SignalProcessAlgorithmTests
    {
        // A = [[4,1,0],[1,3,1],[0,1,2]], x = (1,2,3) → b = (6,10,8); eigenvalues 3-√3, 3, 3+√3; det 18.
        static readonly double[] A = { 4, 1, 0, 1, 3, 1, 0, 1, 2 };
        /// <summary>
        /// B = A·X: 4·1 + 1·2 = 6, 1·1 + 3·2 + 1·3 = 10, 1·2 + 2·3 = 8.
        /// </summary>
        static readonly double[] B = { 6, 10, 8 };
        static readonly double[] X = { 1, 2, 3 };

        /// <summary>
        /// Checks that the lengths match first, then fails at the first element outside the
        /// tolerance and names its index and both values.
        /// </summary>
        static void Near(double[] expected, double[] actual, double tolerance)
        {
            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; i++)
                Assert.True(Math.Abs(expected[i] - actual[i]) <= tolerance, $"[{i}] expected {expected[i]} got {actual[i]}");
        }

        [Fact]
        public void LinearSolversFindTheSolution()
        {
            Near(X, Algorithm.GaussianElimination((double[])A.Clone(), (double[])B.Clone()), 1e-12);
            // MakeAb packs A and B into one augmented matrix for the single-argument overload.
            Near(X, Algorithm.GaussianElimination(Algorithm.MakeAb(A, B)), 1e-12);
            // [[1,2],[2,4]] has determinant 0, and the solver returns null instead of a solution.
            Assert.Null(Algorithm.GaussianElimination(new double[] { 1, 2, 2, 4 }, new double[] { 1, 2 }));

            var inverse = Algorithm.GaussianJordan((double[])A.Clone());
            // A times the Gauss–Jordan result must give the identity, which shows the result is
            // A's inverse.
            Near(new double[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 }, Algorithm.Multiply(A, new Size(3, 3), inverse, new Size(3, 3)), 1e-12);

            var x0 = new double[3];
            // ax applies A without handing over the matrix. Because A is symmetric, Aᵀx = Ax, so
            // the same delegate also serves as the transpose operator in the overloads that take
            // two.
            AxEventHandler ax = x => Algorithm.MultiplyVector(A, x);
            // In exact arithmetic, conjugate gradients on a 3×3 symmetric positive-definite system
            // reaches the answer within 3 steps, so 10 leaves room for rounding.
            Near(X, Algorithm.ConjugateGradientMethod(A, B, x0, 10), 1e-6);
            Near(X, Algorithm.ConjugateGradientMethod(B, x0, ax, 10), 1e-6);
            Near(X, Algorithm.BiconjugateGradientMethod(A, B, x0, 10), 1e-6);
            Near(X, Algorithm.BiconjugateGradientMethod(B, x0, ax, ax, 30), 1e-6);
            // Steepest descent converges only linearly, so it is given 100 iterations against the
            // 10 used above.
            Near(X, Algorithm.SteepestDescentMethod(A, B, x0, 100), 1e-6);
            Near(X, Algorithm.SteepestDescentMethod(B, x0, ax, ax, 100), 1e-6);
        }

        [Fact]
        public void EigenvaluesAndDeterminant()
        {
            var expected = new[] { 3 - Math.Sqrt(3), 3, 3 + Math.Sqrt(3) };
            var lambda = new double[3];
            var vectors = new double[9];
            // JacobiMethod fills lambda and stores the eigenvectors as columns of the row-major
            // vectors array, so column c is read from c, 3+c and 6+c.
            Algorithm.JacobiMethod(A, lambda, vectors);
            // The results are sorted before comparing, so the check does not depend on the order
            // in which the eigenvalues come out.
            Near(expected, lambda.OrderBy(v => v).ToArray(), 1e-9);
            // each column of the vectors is an eigenvector: A·v = λ·v
            for (int c = 0; c < 3; c++)
            {
                var v = new[] { vectors[c], vectors[3 + c], vectors[6 + c] };
                Near(v.Select(e => e * lambda[c]).ToArray(), Algorithm.MultiplyVector(A, v), 1e-9);
            }
            // Householder reduction followed by QR iteration must give the same three eigenvalues,
            // to a looser tolerance.
            Near(expected, Algorithm.QrAlgorithm(Algorithm.HouseholderTransformation(A)).OrderBy(v => v).ToArray(), 1e-6);
            // Expanding along the first row: 4·(3·2 − 1·1) − 1·(1·2 − 0) = 20 − 2 = 18.
            Assert.Equal(18, Algorithm.Determinant(A), 9);

            // a diagonal matrix is its own answer; a zero first pivot takes a row swap
            Algorithm.JacobiMethod(new double[] { 2, 0, 0, 5 }, lambda, vectors);
            Near(new double[] { 2, 5 }, lambda.Take(2).ToArray(), 1e-12);
            // det [[0,2],[3,0]] = 0·0 − 2·3 = −6.
            Assert.Equal(-6, Algorithm.Determinant(new double[] { 0, 2, 3, 0 }), 12);
            // a first column already reduced keeps its diagonal element: eigenvalues 2, 3 and 3 ± √2
            var reduced = new double[] { 2, 0, 0, 0, 0, 3, 1, 0, 0, 1, 3, 1, 0, 0, 1, 3 };
            // The lower 3×3 block [[3,1,0],[1,3,1],[0,1,3]] gives 3 and 3 ± √2, and the isolated 2
            // gives the fourth eigenvalue.
            Near(new[] { 3 - Math.Sqrt(2), 2, 3, 3 + Math.Sqrt(2) },
                Algorithm.QrAlgorithm(Algorithm.AsymmetricHouseholderTransformation(reduced)).OrderBy(v => v).ToArray(), 1e-6);
        }

        [Fact]
        public void OptimisersReachTheMinimum()
        {
            // f = (x-1)² + 2(y+2)² + 3: minimum at (1,-2)
            JEventHandler quadratic = v => (v[0] - 1) * (v[0] - 1) + 2 * (v[1] + 2) * (v[1] + 2) + 3;
            // The function is quadratic, so Newton's method needs only a few steps; 5 iterations
            // are allowed from (5,5).
            Near(new double[] { 1, -2 }, Algorithm.NewtonMethod(new double[] { 5, 5 }, new[] { 1e-3, 1e-3 }, 5, quadratic), 1e-6);
            Near(new double[] { 1, -2 }, Algorithm.QuasiNewtonMethod(new double[] { 5, 5 }, new[] { 1e-4, 1e-4 }, 15, quadratic), 1e-6);
            // f = (x-1)² + (x-y)²: each partial derivative depends on the other variable, minimum at (1,1)
            JEventHandler coupled = v => (v[0] - 1) * (v[0] - 1) + (v[0] - v[1]) * (v[0] - v[1]);
            Near(new double[] { 1, 1 }, Algorithm.QuasiNewtonMethod(new double[] { 5, -3 }, new[] { 1e-4, 1e-4 }, 15, coupled), 1e-6);
            // Rosenbrock: minimum at (1,1)
            JEventHandler rosenbrock = v => 100 * Math.Pow(v[1] - v[0] * v[0], 2) + Math.Pow(1 - v[0], 2);
            // Three starting vertices around (−1.2, 1) on Rosenbrock's curved valley; 2000
            // iterations and a 1e-3 tolerance allow for the slow walk along it.
            var simplex = new[] { new double[] { -1.2, 1 }, new double[] { -1.0, 1 }, new double[] { -1.2, 1.2 } };
            Near(new double[] { 1, 1 }, Algorithm.DownhillSimplexMethod(simplex, rosenbrock, 2000), 1e-3);
        }

        [Fact]
        public void FittingAndInterpolation()
        {
            // y = x²: coefficients in descending powers (CalcPolynomial's order)
            Near(new double[] { 1, 0, 0 }, Algorithm.LeastSquares(new double[] { 1, 2, 3, 4, 5, 6 }, new double[] { 1, 4, 9, 16, 25, 36 }, 2), 1e-9);
            // The points lie on 2x² + 3x + 5: x = −1 gives 2 − 3 + 5 = 4 and x = 2 gives 8 + 6 + 5
            // = 19, so the fit is exact.
            Near(new double[] { 2, 3, 5 }, Algorithm.LeastSquares(new[] { new DaldeRex.PointD(-1, 4), new DaldeRex.PointD(0, 5), new DaldeRex.PointD(1, 10), new DaldeRex.PointD(2, 19) }, 2), 1e-9);
            // 2·2² + 3·2 + 5 = 19, with the coefficients in descending powers.
            Assert.Equal(19, Algorithm.CalcPolynomial(new double[] { 2, 3, 5 }, 2), 12);
            // natural spline through (0,0),(1,1),(2,0): M1 = -3, S(0.5) = -3/48 + 0.75 = 0.6875
            Assert.Equal(0.6875, Algorithm.SplineInterpolation(new double[] { 0, 1, 2 }, new double[] { 0, 1, 0 }, 0.5), 12);
            // Neville through 4 points of x³ is exact
            Assert.Equal(3.375, Algorithm.NevilleInterpolation(new double[] { 0, 1, 2, 3 }, new double[] { 0, 1, 8, 27 }, 1.5), 12);
            // Straight-line interpolation: 0.5 lies halfway between 1 and 2, giving 1.5, and 2.5
            // lies halfway between 4 and 6, giving 5.
            Near(new[] { 1.5, 5.0 }, Algorithm.Interpolate(new double[] { 0, 1, 2, 3 }, new double[] { 1, 2, 4, 6 }, new[] { 0.5, 2.5 }), 1e-12);
            // A two-point table is rejected with AoException instead of returning a value.
            Assert.Throws<DaldeRex.AoException>(() => Algorithm.Interpolate(new double[] { 0, 1 }, new double[] { 0, 1 }, new[] { 0.0 }));
        }

        [Fact]
        public void ScaleDataSeriesWithEachMethod()
        {
            // ramp 0..3 to 8 samples: centres at -0.25, 0.25, ..., 3.25; mirror edges give 0.25 and 2.75
            var ramp = new double[] { 0, 1, 2, 3 };
            var scaled = new double[8];
            Algorithm.ScaleDataSeries(InterpolatingMethod.linear, ramp, scaled);
            Near(new[] { 0.25, 0.25, 0.75, 1.25, 1.75, 2.25, 2.75, 2.75 }, scaled, 1e-12);
            Algorithm.ScaleDataSeries(InterpolatingMethod.nearestNeighbor, ramp, scaled);
            // Nearest neighbour with the same centres: −0.25 and 0.25 map to sample 0, 0.75 and
            // 1.25 to sample 1, and so on.
            Near(new double[] { 0, 0, 1, 1, 2, 2, 3, 3 }, scaled, 0);
            // ring edges: -0.25 → 3·0.25 + 0·0.75, 3.25 → 3·0.75 + 0·0.25
            Algorithm.ScaleRepeatDataSeries(InterpolatingMethod.linear, ramp, 0, 4, scaled);
            Near(new[] { 0.75, 0.25, 0.75, 1.25, 1.75, 2.25, 2.75, 2.25 }, scaled, 1e-12);
            var part = new double[] { 9, 0, 1, 2, 3, 9 };
            var scaledPart = new double[10];
            // The source offset 1 and count 4 pick the 0..3 ramp out from between the 9s, and the
            // output offset 1 and count 8 fill the middle of scaledPart; the result must match the
            // whole-array case, so neither 9 reaches it.
            Algorithm.ScaleRepeatDataSeries(InterpolatingMethod.linear, part, 1, 4, scaledPart, 1, 8);
            Near(new[] { 0.75, 0.25, 0.75, 1.25, 1.75, 2.25, 2.75, 2.25 }, scaledPart.Skip(1).Take(8).ToArray(), 1e-12);

            // interior of a ramp: the 4-point interpolators are exact for a straight line when doubling,
            // the symmetric kernels when halving (centres at half samples)
            var line = Enumerable.Range(0, 64).Select(i => 0.5 * i).ToArray();
            foreach (var method in new[] { InterpolatingMethod.neville, InterpolatingMethod.spline, InterpolatingMethod.adaptive })
            {
                var up = new double[128];
                Algorithm.ScaleDataSeries(method, line, up);
                for (int i = 8; i < 120; i++)
                    Assert.True(Math.Abs(0.5 * (-0.25 + i * 0.5) - up[i]) < 1e-9, $"{method} [{i}] {up[i]}");
                var upRing = new double[128];
                Algorithm.ScaleRepeatDataSeries(method, line, 0, 64, upRing);
                // Away from the ends, the mirror and ring versions must agree, shown at the middle
                // sample.
                Assert.Equal(up[64], upRing[64], 9);
            }
            foreach (var method in new[] { InterpolatingMethod.lanczos, InterpolatingMethod.bicubic })
            {
                var down = new double[32];
                Algorithm.ScaleDataSeries(method, line, down);
                for (int i = 2; i < 30; i++)
                    Assert.True(Math.Abs(0.5 * (2 * i + 0.5) - down[i]) < 1e-9, $"{method} [{i}] {down[i]}");
            }
            // a constant stays constant with every method (normalised weights), mirror and ring
            var flat = Enumerable.Repeat(2.5, 16).ToArray();
            foreach (InterpolatingMethod method in Enum.GetValues(typeof(InterpolatingMethod)))
            {
                // 37 is not a multiple of 16, so the output centres fall at uneven fractions of a
                // sample.
                var up = new double[37];
                Algorithm.ScaleDataSeries(method, flat, up);
                Assert.All(up, v => Assert.Equal(2.5, v, 9));
                Algorithm.ScaleDataSeries(method, flat, 0, 16, up);
                Assert.All(up, v => Assert.Equal(2.5, v, 9));
                Algorithm.ScaleRepeatDataSeries(method, flat, 0, 16, up);
                Assert.All(up, v => Assert.Equal(2.5, v, 9));
            }
        }

        [Fact]
        public void ResamplingIsTheSameFromRunToRun()
        {
            var rnd = new Random(3);
            // The fixed seed makes the input the same on every run; 3000 → 7001 is an uneven
            // ratio, and the two outputs must be exactly equal, not just close.
            var series = Enumerable.Range(0, 3000).Select(i => rnd.NextDouble()).ToArray();
            foreach (var method in new[] { InterpolatingMethod.neville, InterpolatingMethod.spline, InterpolatingMethod.adaptive })
            {
                var first = new double[7001];
                var second = new double[7001];
                Algorithm.ScaleDataSeries(method, series, first);
                Algorithm.ScaleDataSeries(method, series, second);
                Assert.Equal(first, second);
                Algorithm.ScaleRepeatDataSeries(method, series, 0, series.Length, first);
                Algorithm.ScaleRepeatDataSeries(method, series, 0, series.Length, second);
                Assert.Equal(first, second);
            }
        }

        [Fact]
        public void ScaleImage()
        {
            var image = new SimpleImage(new double[] { 1, 2, 3, 4 }, new Size(2, 2));
            var scaled = new SimpleImage(new Size(4, 4));
            Algorithm.ScaleImage(InterpolatingMethod.nearestNeighbor, image, scaled);
            // Each source pixel becomes a 2×2 block of the 4×4 output.
            Near(new double[] { 1, 1, 2, 2, 1, 1, 2, 2, 3, 3, 4, 4, 3, 3, 4, 4 }, scaled.Data, 0);
            // linear, mirror edges: x centres -0.25, 0.25, 0.75, 1.25 → weights of the right column 0.25, 0.25, 0.75, 0.75
            Algorithm.ScaleImage(InterpolatingMethod.linear, image, scaled);
            // Row 1 sits at y = 0.25, which mixes the columns to 1·0.75 + 3·0.25 = 1.5 and 2·0.75
            // + 4·0.25 = 2.5; x weights 0.25 and 0.75 on the right column then give 1.75 and 2.25.
            Near(new[] { 1.75, 1.75, 2.25, 2.25 }, scaled.Data.Skip(4).Take(4).ToArray(), 1e-12);
            var flat = new SimpleImage(Enumerable.Repeat(7.0, 32 * 32).ToArray(), new Size(32, 32));
            var small = new SimpleImage(new Size(16, 16));
            foreach (InterpolatingMethod method in Enum.GetValues(typeof(InterpolatingMethod)))
            {
                Algorithm.ScaleImage(method, flat, small);
                Assert.All(small.Data, v => Assert.Equal(7, v, 9));
            }
        }

        [Fact]
        public void Smoothing()
        {
            var data = new double[] { 0, 0, 3, 0, 6 };
            // window 3, mirror: [0,0,0]/3, [0,0,3]/3, ..., [0,6,0]/3; ring: [6,0,0]/3 at the left
            Near(new double[] { 0, 1, 1, 3, 2 }, Algorithm.MovingAverage(false, data, 3), 1e-12);
            Near(new double[] { 2, 1, 1, 3, 2 }, Algorithm.MovingAverageByRingBuffer(false, data, 3), 1e-12);
            // On this data, passing true gives the same result as false.
            Assert.Equal(Algorithm.MovingAverage(false, data, 3), Algorithm.MovingAverage(true, data, 3));
            // ε = 2.5: differences above ε count as 0
            Near(new double[] { 0, 0, 3, 0, 6 }, Algorithm.EpsilonFilter(2.5, data, 3), 1e-12);
            // ε = 10 exceeds every difference, so the filter equals the plain moving average.
            Near(new double[] { 0, 1, 1, 3, 2 }, Algorithm.EpsilonFilter(10, data, 3), 1e-12);
            Near(new double[] { 2, 1, 1, 3, 2 }, Algorithm.EpsilonFilterByRingBuffer(10, data, 3), 1e-12);
            // hysteresis band ±1
            Near(new double[] { 0, 0, 0.5, 0.5, 0.5, 3 }, Algorithm.HysteresisSmoothing(new double[] { 0, 0.8, 1.5, 0, 0, 4 }, 2), 1e-12);
            // variance profile, window 3: mirror left [0,3,0] → 2; ring left [6,3,0] → 6 (data begins with 3)
            var v = new double[] { 3, 0, 0, 0, 6 };
            // At index 3 the window [0,0,6] has mean 2 and variance (4 + 4 + 16)/3 = 8.
            Near(new double[] { 2, 2, 0, 8, 8 }, Algorithm.VarianceProfile(v, 3), 1e-12);
            Near(new double[] { 6, 2, 0, 8, 6 }, Algorithm.VarianceProfileByRingBuffer(v, 3), 1e-12);
        }

        [Fact]
        public void NlMeansFilters()
        {
            // ring, windows 3 and 3, coefficient -1 (variance 1): at 0, weights e^-1 (from 3), 1, e^-2 (from 1)
            var ring = Algorithm.NlMeansFilterByRingBuffer(false, new double[] { 0, 1, 0, 0 }, 3, 3, 1, 1);
            // The weighted mean at index 0 is (0·e⁻¹ + 0·1 + 1·e⁻²) divided by the sum of the
            // weights, because only the neighbour holding 1 contributes a value.
            Assert.Equal(Math.Exp(-2) / (1 + Math.Exp(-1) + Math.Exp(-2)), ring[0], 12);
            // plain: residual of the moving average of a single 1 has variance 1/12, so coefficient 12 gives -1;
            // at the peak the neighbours weigh e^-2 each
            var data = new double[] { 0, 0, 0, 1, 0, 0, 0, 0 };
            Assert.Equal(1 / (1 + 2 * Math.Exp(-2)), Algorithm.NlMeansFilter(false, data, 3, 3, 12)[3], 12);
            Assert.Equal(Algorithm.NlMeansFilter(true, data, 3, 3, 12), Algorithm.NlMeansFilter(false, data, 3, 3, 12));
            Assert.Equal(1 / (1 + 2 * Math.Exp(-2)), Algorithm.NlMeansFilterByRingBuffer(true, data, 3, 3, 1.0 / 12, 12)[3], 12);
            Assert.Equal(1.0 / 12, Algorithm.VarianceForNlMeansFilter(data, 3), 12);
            // Equal samples give equal weights, so a constant series comes back unchanged.
            Assert.Equal(new double[] { 2, 2, 2, 2 }, Algorithm.NlMeansFilterByRingBuffer(false, new double[] { 2, 2, 2, 2 }, 3, 3, 1));
        }

        [Fact]
        public void QuadratureMirrorFilterOfAConstant()
        {
            // halfWidth 2: low-pass taps 1, .75, .25 (sum 3); high-pass taps sum to 0 → output c·(3/16)² for 16 samples
            var result = Algorithm.QuadratureMirrorFilter(Enumerable.Repeat(4.0, 16).ToArray(), 5);
            // 4·(3/16)² = 4·9/256 = 0.140625 at every sample.
            Assert.All(result, v => Assert.Equal(4 * 9.0 / 256, v, 12));
        }

        [Fact]
        public void PeaksAndSorting()
        {
            // The plateau 2,2 is reported once, at its first index 3; a series that only rises has
            // no peak and gives null, not an empty array.
            Assert.Equal(new[] { 1, 3 }, Algorithm.DetectPeak(new double[] { 0, 1, 0, 2, 2, 0 }));
            Assert.Null(Algorithm.DetectPeak(new double[] { 0, 1, 2, 3 }));
            var peaks = Algorithm.DetectPeakAndTrough(new double[] { 0, 2, 1, 3, 0 });
            // Peaks and troughs alternate, and each entry carries its kind, its index and its
            // value.
            Assert.Equal(new[] { (true, 1, 2.0), (false, 2, 1.0), (true, 3, 3.0) }, peaks.Select(p => (p.IsPeak, p.Pos, p.Value)));
            var ints = new[] { 5, 3, 9, 1, 5, 0 };
            // Both bounds are inclusive, hence Length − 1; the duplicate 5s both stay in the
            // result.
            Algorithm.QuickSort(ints, 0, ints.Length - 1);
            Assert.Equal(new[] { 0, 1, 3, 5, 5, 9 }, ints);
            var doubles = new[] { 2.5, -1, 7, 0 };
            Algorithm.QuickSort(doubles, 0, doubles.Length - 1);
            Assert.Equal(new[] { -1, 0, 2.5, 7 }, doubles);
        }

        [Fact]
        public void MatchingAndConvolution()
        {
            // template (0,1,0) over (0,0,1,1,0,0): ZNCC -0.5, 0.5, 0.5, -0.5 → location 1 + 1/3.5
            double location;
            var template = new double[] { 0, 1, 0 };
            var profile = new double[] { 0, 0, 1, 1, 0, 0 };
            // A 3-sample template over 6 samples has 4 positions; the two middle positions tie at
            // 0.5.
            Near(new[] { -0.5, 0.5, 0.5, -0.5 }, Algorithm.ZNcc(template, profile, out location), 1e-12);
            Assert.Equal(1 + 1 / 3.5, location, 12);
            // NCC (no mean removed): 0, 1/√2, 1/√2, 0 → location 1 + (1/√2)/(3 + 2/√2)
            var r = Math.Sqrt(0.5);
            Near(new[] { 0, r, r, 0 }, Algorithm.Ncc(template, profile, out location), 1e-12);
            Assert.Equal(1 + r / (3 + 2 * r), location, 12);

            // The output keeps the input's length 4: result[k] = f[k] + f[k−1], with the first
            // element just f[0] = 1.
            Near(new double[] { 1, 3, 5, 7 }, Algorithm.Convolution(new double[] { 1, 2, 3, 4 }, new double[] { 1, 1 }), 0);
            // circular: result[k] = f[k] + f[k-1]
            var circular = Algorithm.RotateConvolution(new double[] { 1, 2, 3, 4 }, new double[] { 1, 1, 0, 0 });
            // result[0] wraps around: f[0] + f[3] = 1 + 4 = 5.
            Near(new double[] { 5, 3, 5, 7 }, circular, 0);
            for (int k = 0; k < 4; k++)
                Assert.Equal(circular[k], Algorithm.RotateConvolution(new double[] { 1, 2, 3, 4 }, new double[] { 1, 1, 0, 0 }, k));
        }

        [Fact]
        public void PcaCovarianceAndWhitening()
        {
            // x = 1..5, y = (2,1,4,3,5): unbiased covariance [[2.5,2],[2,2.5]], eigenvalues 4.5 and 0.5
            var table = new[] { new double[] { 1, 2, 3, 4, 5 }, new double[] { 2, 1, 4, 3, 5 } };
            // Both means are 3; Σdx² = 10 and Σdx·dy = 2 + 2 + 0 + 0 + 4 = 8, each divided by 4,
            // give 2.5 and 2.
            Near(new[] { 2.5, 2, 2, 2.5 }, Algorithm.CalcCovarianceMatrix(table), 1e-12);
            // 2.0 and 1.6 are the same sums, 10 and 8, divided by 5 instead of 4.
            Near(new[] { 2.0, 1.6, 1.6, 2.0 }, Algorithm.CalcCovarianceMatrix(table, 0, 4), 1e-12);
            // Raw products without removing the mean: Σx² = 55 and Σxy = 53, each divided by 4,
            // give 13.75 and 13.25.
            Near(new[] { 13.75, 13.25, 13.25, 13.75 }, Algorithm.CalcCorrelationMatrix(table), 1e-12);
            Near(new[] { 13.25 }, Algorithm.CalcCrossCorrelationMatrix(new[] { table[0] }, new[] { table[1] }), 1e-12);

            var values = new double[2];
            var vectors = Algorithm.PrincipalComponentAnalysis(table, values);
            Near(new[] { 0.5, 4.5 }, values.OrderBy(v => v).ToArray(), 1e-9);
            // The eigenvalues may come out in either order, so the index of the larger one is
            // looked up.
            int major = values[0] > values[1] ? 0 : 1;
            // The major axis of [[2.5,2],[2,2.5]] is (1,1)/√2; the sign of an eigenvector is
            // arbitrary, so absolute values are compared.
            Near(new[] { r2, r2 }, vectors[major].Select(Math.Abs).ToArray(), 1e-9);
            double lMax;
            var principal = Algorithm.PrincipalComponentAnalysis(table, out lMax);
            Assert.Equal(4.5, lMax, 9);
            Near(new[] { r2, r2 }, principal.Select(Math.Abs).ToArray(), 1e-9);

            var w = new double[4];
            var wInverse = new double[4];
            var white = Algorithm.Whitening(table, vectors, values, w, wInverse);
            // After whitening, the data's covariance must be the identity, and w times wInverse
            // must be the identity as well.
            Near(new double[] { 1, 0, 0, 1 }, Algorithm.CalcCovarianceMatrix(white), 1e-9);
            Near(new double[] { 1, 0, 0, 1 }, Algorithm.Multiply(w, new Size(2, 2), wInverse, new Size(2, 2)), 1e-9);

            var averages = new double[2];
            var sigmas = new double[2];
            var normalized = Algorithm.NormalizeDataTable(table, averages, sigmas);
            Assert.Equal(new double[] { 3, 3 }, averages);
            // The x column has mean 3, and its deviations divided by 5 give a variance of 2, so σ
            // = √2 and (1 − 3)/√2 = −√2; the middle value 3 maps to 0.
            Near(new[] { -Math.Sqrt(2), 0 }, new[] { normalized[0][0], normalized[0][2] }, 1e-12);
            // Restoring with the same averages and sigmas must give back the original y column.
            Near(table[1], Algorithm.RestoreDataTable(normalized, averages, sigmas)[1], 1e-12);
        }

        /// <summary>
        /// Each component of the unit vector along the diagonal; as a static field it is set before
        /// any test in the class runs, even though it is declared last.
        /// </summary>
        static readonly double r2 = Math.Sqrt(0.5);
    }
}
