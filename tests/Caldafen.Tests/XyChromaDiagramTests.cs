using System;
using System.Drawing;
using System.Linq;
using Caldafen.SignalProcess;
using DaldeRex;
using Xunit;
using static Caldafen.Tests.TestWindows;

namespace Caldafen.Tests
{
    /// <summary>
    /// XyChromaDiagram (Caldafen.SignalProcess): chromaticity and dominant wavelength of a spectrum, and the diagram bitmap.
    /// Spectra are sampled at 300..850 nm, 1 nm apart; a narrow band is a Gaussian of 2 nm.
    /// </summary>
    public class XyChromaDiagramTests
    {
        /// <summary>
        /// 551 values: 300..850 nm inclusive
        /// </summary>
        private static readonly double[] wavelengths = Enumerable.Range(300, 551).Select(w => (double)w).ToArray();

        private static double[] NarrowBand(double lambda, Func<double, double> baseLine = null)
        {
            // at 2 nm from the centre the band is exp(-1) ≈ 0.368 of its peak; baseLine, when
            // given, is added at every wavelength
            return wavelengths.Select(w => Math.Exp(-Math.Pow((w - lambda) / 2.0, 2)) + (baseLine?.Invoke(w) ?? 0)).ToArray();
        }

        [Fact]
        public void ANarrowBandLiesOnTheLocusAtItsDominantWavelength()
        {
            using (var diagram = new XyChromaDiagram())
            {
                diagram.SetSpectrum(wavelengths, NarrowBand(520), CmfType.cie10Deg1964, false);
                // the CIE 1964 10° locus at 520 nm: x̄, ȳ, z̄ = 0.117749, 0.761757, 0.060709
                Assert.Equal(0.1264, diagram.RefPos.X, 3);
                Assert.Equal(0.8086, diagram.RefPos.Y, 3);
                Assert.InRange(diagram.DominantLambda, 519.5, 520.5);

                // the locus angles around white pass ±π between 485 and 490 nm; past 700 nm they turn back
                foreach (double lambda in new[] { 485.3, 485.6, 487.0, 489.0, 650.0 })
                {
                    // the values straddle the ±π crossing, and 650 nm lies on the far side of the
                    // turn; each must come back within 1 nm
                    diagram.SetSpectrum(wavelengths, NarrowBand(lambda), CmfType.cie10Deg1964, false);
                    Assert.InRange(diagram.DominantLambda, lambda - 1, lambda + 1);
                }
            }
        }

        [Fact]
        public void CmfNoiseReductionAndLambdaRedoTheView()
        {
            using (var diagram = new XyChromaDiagram())
            {
                diagram.SetSpectrum(wavelengths, NarrowBand(520), CmfType.cie10Deg1964, false);
                // changing the colour matching function recomputes RefPos without another
                // SetSpectrum
                diagram.Cmf = CmfType.iso11664_1;
                // the CIE 1931 2° locus at 520 nm: 0.06327, 0.71, 0.07825
                Assert.Equal(0.0759, diagram.RefPos.X, 3);
                Assert.Equal(0.8306, diagram.RefPos.Y, 3);

                // a rippled base line whitens the colour; noise reduction takes much of the ripple away
                diagram.SetSpectrum(wavelengths, NarrowBand(520, w => 0.3 + 0.1 * Math.Sin(w * 1.7)), CmfType.cie10Deg1964, false);
                Assert.Equal(0.3747, diagram.RefPos.Y, 3);
                diagram.ApplyNoiseReduction = true;
                // noise reduction moves the point back towards the locus, raising y
                Assert.Equal(0.4679, diagram.RefPos.Y, 3);

                diagram.Lambda = 550;
                var lambdaPos = Get<PointD>(diagram, "lambdaPos");
                // 10° locus at 550 nm: 0.529826, 0.991761, 0.003988
                Assert.Equal(0.3473, lambdaPos.X, 3);
                Assert.Equal(0.6501, lambdaPos.Y, 3);

                // a spectrum starting at 400 nm must give 9007, an all-zero spectrum 9008
                Assert.StartsWith("9007:", Assert.Throws<AoException>(() => diagram.SetSpectrum(wavelengths.Skip(100).ToArray(), NarrowBand(520).Skip(100).ToArray(), CmfType.cie10Deg1964, false)).Message);
                Assert.StartsWith("9008:", Assert.Throws<AoException>(() => diagram.SetSpectrum(wavelengths, new double[wavelengths.Length], CmfType.cie10Deg1964, false)).Message);
            }
        }

        [Fact]
        public void MakeBitmapDrawsTheHorseshoeRightWayUp()
        {
            using (var diagram = new XyChromaDiagram())
            using (Bitmap bitmap = diagram.MakeBitmap(new Size(400, 400)))
            {
                // the graph is 340 x 300 from (40, 40); y grows upwards
                Func<double, double, Color> at = (x, y) => bitmap.GetPixel(40 + (int)(x * 340), 40 + (int)((1 - y) * 300));
                Color white = at(0.33, 0.33);
                // near grey: no two channels more than 20 apart
                Assert.True(Math.Abs(white.R - white.G) < 20 && Math.Abs(white.G - white.B) < 20, white.ToString());
                Color blue = at(0.19, 0.11);
                Assert.True(blue.B > blue.R && blue.B > blue.G, blue.ToString());
                Color green = at(0.19, 0.61);
                Assert.True(green.G > green.R && green.G > green.B, green.ToString());
                // (0.8, 0.8) lies outside the horseshoe and stays black
                Assert.Equal(Color.FromArgb(0, 0, 0), at(0.8, 0.8));
            }
        }
    }
}
