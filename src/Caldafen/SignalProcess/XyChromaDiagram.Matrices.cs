/*
 * Holds the fixed tables behind the chroma diagram: default settings, three pairs of 3×3 RGB/XYZ
 * matrices (cie, sD65, sC), the matching white chromaticities, and the column layout and
 * wavelength range of the spectrum table. Each table is a static member of an abstract nested
 * class, so it is read through the class name and never through an instance.
 */
using DaldeRex;
using System.Windows.Forms;

namespace Caldafen.SignalProcess
{
    /// <summary>
    /// 배경 클로마 다이어그램과 개별 색의 XY클로마 좌표를 맵핑하는 기능을 가집니다.
    /// </summary>
    public partial class XyChromaDiagram : UserControl
    {
        private abstract class Default
        {
            public const CmfType cmf = CmfType.cie10Deg1964;
            public const bool applyNoiseReduction = false;
            public static readonly PointD refPos = new PointD(0, 0);
            public static readonly Point3D refRgb = new Point3D(1, 1, 1);
            public const double dominantLambda = 0;
        }

        /// <summary>
        /// Each array holds a 3×3 matrix as three rows of three. Each ToRgb table is, to about four
        /// decimals, the inverse of the ToXyz table of the same name: for sC, row one times column
        /// one gives 1.9099·0.6069 − 0.5324·0.2989 ≈ 1.0000.
        /// </summary>
        private abstract class ToRgb
        {
            public static readonly double[] cie = new double[9]
            {
                +2.3655, -0.8971, -0.4683,
                -0.5151, +1.4264, +0.0887,
                +0.0052, -0.0144, +1.0089
            };
            public static readonly double[] sD65 = new double[9]
            {
                3.2410, -1.5374, -0.4986,
                -0.9692, 1.8760, 0.0416,
                0.0556, -0.2040, 1.0570
            };
            public static readonly double[] sC = new double[9]
            {
                +1.9099, -0.5324, -0.2882,
                -0.9846, +1.9991, -0.0283,
                +0.0583, -0.1184, +0.8979
            };
        }

        private abstract class ToXyz
        {
            public static readonly double[] cie = new double[9]
            {
                0.4898, 0.3101, 0.2001,
                0.1769, 0.8124, 0.0107,
                0,      0.0100, 0.9903
            };
            public static readonly double[] sD65 = new double[9]
            {
                0.4124, 0.3576, 0.1805,
                0.2126, 0.7152, 0.0722,
                0.0193, 0.1192, 0.9505
            };
            public static readonly double[] sC = new double[9]
            {
                0.6069, 0.1735, 0.2003,
                0.2989, 0.5866, 0.1144,
                0,      0.0661, 1.1157
            };
        }

        /// <summary>
        /// Each entry holds x, y, z of a white point, and the three always sum to one: 0.3127 +
        /// 0.3290 + 0.3583 = 1.
        /// </summary>
        private abstract class RgbWhite
        {
            public static readonly double[] cie = new double[3]
            {
                1.0/3.0, 1.0/3.0, 1.0/3.0
            };
            public static readonly double[] sD65 = new double[3]
            {
                0.31270, 0.32900, 0.35830
            };
            public static readonly double[] sC = new double[3]
            {
                0.3101, 0.3162, 0.3737
            };
        }

        private abstract partial class SpectrumXyzData
        {
            /// <summary>
            /// The x, y and z indices start at 1, so column 0 of the four has no named index.
            /// </summary>
            public const int xIndex = 1;
            public const int yIndex = 2;
            public const int zIndex = 3;
            /// <summary>
            /// Wavelengths span 380 to 780 inclusive.
            /// </summary>
            public static readonly RangeD lambdaRange = new RangeD(min: 380, max: 780);
            public const int columnCount = 4;

            public static readonly double[] cie10Deg1964;
        }
    }
}
