/*
 * Holds shared constants and tables for the chromaticity diagram's colour matching functions: a
 * 0.2 wavelength step, a four-column row layout, and an integration range.
 */
using System.Windows.Forms;
using DaldeRex;

namespace Caldafen.SignalProcess
{
    /// <summary>
    /// 색도 다이어그램
    /// </summary>
    public partial class XyChromaDiagram : UserControl
    {
        /// <summary>
        /// 등색함수 객체
        /// </summary>
        private abstract partial class ColorMatchingFunction
        {
            public static readonly RangeD integralRange;//적분 범위

            public ColorMatchingFunction() { }

            /// <summary>
            /// 파장 간격
            /// </summary>
            public const double lambdaStep = 0.2;
            public const int columnCount = 4;

            /// <summary>
            /// X, Y and Z sit at columns 1, 2 and 3 of each four-value row, so column 0 holds
            /// another value.
            /// </summary>
            public const int xIndex = 1;
            public const int yIndex = 2;
            public const int zIndex = 3;

            public static readonly double[] iso11664_1;
            public static readonly double[] cie10Deg1964;
        }
    }
}
