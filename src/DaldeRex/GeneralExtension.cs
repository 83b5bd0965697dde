/*
 * Thin extension wrappers that forward double, int, Size and Rectangle values to the static
 * General helpers. Callers can then write value.FromS(unit) instead of General.FromS(value, unit).
 */
using System.Drawing;
using System.Runtime.InteropServices;

namespace DaldeRex
{
    /// <summary>
    /// Generalの静的メソッドを値の拡張メソッドとして呼びます。
    /// </summary>
    public static class GeneralExtension
    {
        /// <summary>
        /// SをTimeUnitにスケーリングする（General.FromS）
        /// </summary>
        public static double FromS(this double v, [In] TimeUnit unit)
        {
            // Each wrapper adds no checks, so its results and exceptions are those of General.
            return General.FromS(v, unit);
        }

        /// <summary>
        /// RGBをColorに変換する（General.ToColor）
        /// </summary>
        public static Color ToColor(this int rgb)
        {
            return General.ToColor(rgb);
        }

        /// <summary>
        /// サイズを線分として拡張する（General.Inflate1Point）
        /// </summary>
        public static Size Inflate1Point(this Size size)
        {
            return General.Inflate1Point(size);
        }

        /// <summary>
        /// 線分として長方形を拡張する（General.Inflate1Point）
        /// </summary>
        public static Rectangle Inflate1Point(this Rectangle rect)
        {
            return General.Inflate1Point(rect);
        }
    }
}
