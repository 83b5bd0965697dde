/*
 * Computes the plot rectangle inside fixed axis margins and the tick values for an axis. The tick
 * builder rounds a fifth of the range to a step of 1, 2, 5 or 10 times a power of ten. It then
 * lists both ends of the range plus every multiple of that step strictly between them. The integer
 * overload forces a step of at least 1.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using DaldeRex;

namespace Caldafen.Image
{
    /// <summary>
    /// グラフの描画領域と目盛りの計算
    /// </summary>
    public static class GraphDrawing
    {
        /// <summary>
        /// 軸の目盛り文字のための余白
        /// </summary>
        private abstract class Margin
        {
            public const int left = 60;
            public const int top = 30;
            public const int right = 20;
            public const int bottom = 40;
        }

        /// <summary>
        /// 目盛りの分割数の目安
        /// </summary>
        private const int tickCount = 5;

        /// <summary>
        /// 描画サイズから、軸の余白の内側のグラフ領域を求めます。
        /// </summary>
        public static Rectangle CalcGraphArea([In] Size pixelSize)
        {
            // Each side is clamped to at least 1. A 50×50 size gives max(1, 50 - 80) = 1 by max(1,
            // 50 - 70) = 1 at (60, 30).
            int width = Math.Max(1, pixelSize.Width - Margin.left - Margin.right);
            int height = Math.Max(1, pixelSize.Height - Margin.top - Margin.bottom);
            return new Rectangle(Margin.left, Margin.top, width, height);
        }

        /// <summary>
        /// 下限から上限までの目盛りの値（下限、きりのよい値、上限）を作ります。
        /// </summary>
        public static double[] MakeTickMarkList([In] RangeD range)
        {
            return MakeTickMarkList(range, 0.0);
        }

        /// <summary>
        /// 整数の範囲の目盛りの値（間隔は 1 以上）を作ります。
        /// </summary>
        public static double[] MakeTickMarkList([In] DaldeRex.Range range)
        {
            return MakeTickMarkList(new RangeD(range.Lower, range.Upper), 1.0);
        }

        private static double[] MakeTickMarkList([In] RangeD range, [In] double minimumStep)
        {
            double difference = range.Difference;
            // A zero-width range returns its one value, which also keeps Log10(0) out of the step
            // calculation.
            if (difference == 0.0)
            {
                return new double[] { range.Lower };
            }

            // 分割の目安の幅を 1, 2, 5 × 10^n に丸める。
            double rough = difference / tickCount;
            // Example range 0..3: rough = 0.6, scale = 0.1 and rough / scale = 6, which is below
            // 7.5, so step = 0.5.
            double scale = Math.Pow(10, Math.Floor(Math.Log10(rough)));
            double step;
            if (rough / scale < 1.5)
            {
                step = scale;
            }
            else if (rough / scale < 3.5)
            {
                step = scale * 2;
            }
            else if (rough / scale < 7.5)
            {
                step = scale * 5;
            }
            else
            {
                step = scale * 10;
            }
            // In the integer overload, the range 0..3 would give step 0.5, which is raised to 1,
            // so the ticks are 0, 1, 2, 3.
            step = Math.Max(step, minimumStep);

            // 目盛りの値は間隔の桁で丸める（0.6000000000000001 などを表示しないため）。
            int decimals = Math.Min(15, Math.Max(0, -(int)Math.Floor(Math.Log10(step))));
            List<double> list = new List<double>();
            list.Add(range.Lower);
            // k starts at the first multiple above the lower end, and the loop stops below the
            // upper end. Both ends are added separately, so 0..3 with step 0.5 gives 0, 0.5, 1,
            // 1.5, 2, 2.5, 3.
            for (double k = Math.Floor(range.Lower / step) + 1; k * step < range.Upper; ++k)
            {
                list.Add(Math.Round(k * step, decimals));
            }
            list.Add(range.Upper);
            return list.ToArray();
        }
    }
}
