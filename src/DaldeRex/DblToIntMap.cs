/*
 * Maps a double X range linearly onto an int F range and back. The constructor sorts the two
 * ranges into a RangeState. Only when both ranges have extent does it cache the X start, the F
 * start and the differences that the bothExist branches use. XToF and FToX interpolate straight
 * between the endpoints, while the Thick pair treat F as integer cells one unit wide, so each
 * integer F owns its own band of X. The WithLimit variants run the same arithmetic and then clamp
 * with LimitF or LimitX, and degenerate ranges return a fixed endpoint.
 */
using System;
using System.Runtime.InteropServices;
using DaldeRex;
using static DaldeRex.RangeD;

namespace DaldeRex
{
    /// <summary>
    /// double型の値をint型の値に変換します。
    /// </summary>
    public class DblToIntMap
    {
        /// <summary>
        /// Half an F cell; shifting the F start by this places each integer F at the centre of its
        /// band in the Thick conversions.
        /// </summary>
        public const double half = 0.5;

        /// <summary>
        /// double型のXの範囲を代入するフィールド
        /// </summary>
        RangeD x_;
        /// <summary>
        /// int型のF(整数変換したX)の範囲を代入するフィールド
        /// </summary>
        Range f_;
        /// <summary>
        /// 上・右見開きで見るXの下限値
        /// </summary>
        double xLower;
        /// <summary>
        /// 上・右見開きで見るFの下限値
        /// fLower = f_.Lower - 0.5;（Fの範囲が逆向きの場合は f_.Lower + 0.5;）
        /// </summary>
        double fLower;
        /// <summary>
        /// X値のデフォルト差分
        /// </summary>
        double xDifference;
        /// <summary>
        /// F値のデフォルト差分
        /// </summary>
        double fDifference;


        /// <summary>
        /// Set once in the constructor and never changed, and every conversion switches on it.
        /// xLower, fLower, xDifference and fDifference are assigned only when it is bothExist and
        /// keep their default of zero otherwise.
        /// </summary>
        RangeState rangeState;

        /// <summary>
        /// F値を変換できる値に制限する
        /// </summary>
        /// <param name="f"></param>
        /// <returns></returns>
        int LimitF(
            [In] double f)
        {
            // Ascending and reversed ranges are handled separately so the clamp works whichever
            // bound is larger. Equal bounds fall to the reversed branch, where any f outside that
            // single value returns it.
            if (f_.Lower < f_.Upper)
            {
                if (f > f_.Upper)
                {
                    return f_.Upper;
                }
                else if (f < f_.Lower)
                {
                    return f_.Lower;
                }
                else
                {
                    // Inside the range the cast truncates toward zero, so 3.7 gives 3. The
                    // WithLimit callers pass the result of General.Round, which is already whole,
                    // so the cast changes nothing there.
                    return ((int)f);
                }
            }
            else
            {
                // In a reversed range Lower is the larger bound: with Lower 10 and Upper 0, 12
                // becomes 10 and -3 becomes 0.
                if (f > f_.Lower)
                {
                    return f_.Lower;
                }
                else if (f < f_.Upper)
                {
                    return f_.Upper;
                }
                else
                {
                    return (int)f;
                }
            }
        }
        /// <summary>
        /// X変換できる値に制限する
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        double LimitX(
            [In] double x)
        {
            // The same clamp as LimitF but for X; an in-range x is returned unchanged rather than
            // truncated.
            if (x_.Lower < x_.Upper)
            {
                if (x > x_.Upper)
                {
                    return x_.Upper;
                }
                else if (x < x_.Lower)
                {
                    return x_.Lower;
                }
                else
                {
                    return x;
                }
            }
            else
            {
                if (x > x_.Lower)
                {
                    return x_.Lower;
                }
                else if (x < x_.Upper)
                {
                    return x_.Upper;
                }
                else
                {
                    return x;
                }
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="x"></param>
        /// <param name="f"></param>
        public DblToIntMap(
            [In] RangeD x,
            [In] Range f)
        {
            // Both ranges are stored as given, and the X and F properties hand them back.
            x_ = x;
            f_ = f;

            // Equal bounds mean no extent. The checks run in this order so a pair that is
            // degenerate on both sides is never labelled as only one of them.
            if (x_.Lower == x_.Upper && f_.Lower == f_.Upper)
            {
                rangeState = RangeState.bothNoRanges;
            }
            else if (x_.Lower == x_.Upper)
            {
                rangeState = RangeState.xNoRange;
            }
            else if (f_.Lower == f_.Upper)
            {
                rangeState = RangeState.fNoRange;
            }
            else
            {
                // Only this branch fills the cached values. The divisions by xDifference,
                // fDifference and f_.Difference happen only in bothExist branches, so they run
                // only when both ranges have extent.
                rangeState = RangeState.bothExist;

                xDifference = x_.Difference;
                // This widens the F span by one cell in the direction of the range. With
                // Difference 9 it becomes 10, and with Difference -9 it becomes -10, so the Thick
                // formulas also cover the outer half cells at both ends.
                if (f_.Difference > 0)
                {
                    fDifference = f_.Difference + 1;
                }
                else
                {
                    fDifference = f_.Difference - 1;
                }
                xLower = x_.Lower;
                // Moves the F start half a cell outward, against the direction of travel: an
                // ascending range with Lower 0 gives -0.5, and a descending one with Lower 9 gives
                // 9.5.
                fLower = f_.Difference > 0 ? f_.Lower - half : f_.Lower + half;
            }
        }

        /// <summary>
        /// X値の範囲を取得する
        /// </summary>
        public RangeD X
        {
            get
            {
                return x_;
            }
        }
        /// <summary>
        /// F値の範囲を取得する
        /// </summary>
        public Range F
        {
            get
            {
                return f_;
            }
        }

        /// <summary>
        /// X座標→F座標に変換します。
        /// 
        /// この変換により、x1=x2 であっても、f1 ≠ f2 のように変換されて
        /// 「下限はその値、上成は上限値直前まで」と認識できるようになります。
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public int XToF([In] double x)
        {
            switch (rangeState)
            {
                case RangeState.bothExist:
                    // a:int型fLowerを変換した値
                    //   int型fLowerを変換せずにそのままfLowerに代入すると、
                    //   x=xLowerの時に、FがfLowerになったりfLower-1になることがある。
                    double a;
                    //e:（F座標の差）*（x-xLower）/（X座標の差）
                    double e;
                    //f:F座標の差　f=Difference
                    double f;

                    f = f_.Difference;
                    // Plain linear interpolation with the F start exactly at f_.Lower. For X
                    // 0..100 and F Lower 0, Upper 10, Difference 10, x = 25 gives e = 2.5 and a =
                    // 2.5, and General.Round turns that into the result. An x outside the X range
                    // extrapolates beyond F.
                    e = (x - xLower) * f / xDifference;
                    a = f_.Lower + e;
                    return General.Round(a);
                // X has no extent, so every x maps to the smaller F bound.
                case RangeState.xNoRange:
                    int g;
                    if (f_.Lower <= f_.Upper)
                    {
                        g = f_.Lower;
                    }
                    else
                    {
                        g = f_.Upper;
                    }
                    return g;
                // Covers fNoRange and bothNoRanges, where F's bounds are equal, so Lower is its
                // only value.
                default:
                    return f_.Lower;
            }
        }
        /// <summary>
        /// F座標→X座標に変換します。
        /// XToF関数の逆変換をします
        /// </summary>
        /// <param name="f"></param>
        /// <returns></returns>
        public double FToX([In] int f)
        {
            switch (rangeState)
            {
                case RangeState.bothExist:
                    //結果の値
                    double a;
                    //小数の補正したf値-lower
                    double s;
                    //分子
                    double g;
                    //分母
                    double e;


                    // The inverse of the XToF formula before rounding, dividing by f_.Difference
                    // rather than a cached value. With the same ranges, f = 3 gives s = 3, g =
                    // 300, e = 30 and a result of 30.
                    s = (double)f - f_.Lower;
                    g = xDifference * s;
                    e = g / f_.Difference;
                    return xLower + e;
                case RangeState.fNoRange:
                default:
                    // Reached for fNoRange, xNoRange and bothNoRanges alike: the smaller X bound
                    // is returned, which for a degenerate X is its single value.
                    if (x_.Lower <= x_.Upper)
                    {
                        a = x_.Lower;
                    }
                    else
                    {
                        a = x_.Upper;
                    }

                    return a;
            }
        }
        /// <summary>
        /// XからF座標への変換に制限をかけます。
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public int XToFWithLimit([In] double x)
        {
            switch (rangeState)
            {
                case RangeState.bothExist:
                    // a:int型fLowerを変換した値
                    //   int型fLowerを変換せずにそのままfLowerに代入すると、
                    //   x=xLowerの時に、FがfLowerになったりfLower-1になることがある。
                    double a;
                    //e:（F座標の差）*（x-xLower）/（X座標の差）
                    double e;
                    //f:F座標の差　f=Difference、
                    double f;

                    f = f_.Difference;
                    e = (x - xLower) * f / xDifference;
                    a = f_.Lower + e;
                    // Rounding first and then clamping means an x past either end of X yields the
                    // nearest F bound instead of an extrapolated value. With X 0..100 and F 0..10,
                    // x = 150 gives 15, and LimitF returns 10.
                    a = General.Round(a);
                    return LimitF(a);
                case RangeState.xNoRange:
                    int g;
                    if (f_.Lower <= f_.Upper)
                    {
                        g = f_.Lower;
                    }
                    else
                    {
                        g = f_.Upper;
                    }
                    return g;
                default:
                    return f_.Lower;
            }
        }

        /// <summary>
        /// F座標→X座標に変換します。
        /// XToF関数の逆変換をします
        /// 
        /// F座標に変換制限をかけます。
        /// </summary>
        /// <param name="f"></param>
        /// <returns></returns>
        public double FToXWithLimit([In] int f)
        {
            switch (rangeState)
            {
                case RangeState.bothExist:
                    //結果の値
                    double a;
                    //小数の補正したf値-lower
                    double s;
                    //分子
                    double g;
                    //分母
                    double e;
                    double t;

                    t = (double)f - f_.Lower;
                    // x_.Difference equals the cached xDifference in this state. LimitX then pulls
                    // the result back to the nearest X bound, so with the earlier ranges f = 12
                    // gives 120, which is clamped to 100.
                    s = x_.Difference * t;
                    g = s / f_.Difference;
                    e = xLower + g;
                    return LimitX(e);
                case RangeState.fNoRange:
                default:
                    if (x_.Lower <= x_.Upper)
                    {
                        a = x_.Lower;
                    }
                    else
                    {
                        a = x_.Upper;
                    }

                    return a;
            }
        }
        /// <summary>
        /// X座標→F座標に変換します。
        /// 
        /// この変換により、x1=x2 であっても、f1 ≠ f2 のように変換されて
        /// 「下限はその値、上成は上限値直前まで」と認識できるようになります。
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public int ThickXToF([In] double x)
        {
            switch (rangeState)
            {
                case RangeState.bothExist:
                    //F座標に変換した値
                    //この値を返します。
                    double a;

                    // The widened span and the half-cell start give every integer F an equal band
                    // of X. With X 0..100, F Lower 0 and Difference 9 (fDifference 10, fLower
                    // -0.5), x = 0 gives -0.5, x = 50 gives 4.5 and x = 100 gives 9.5. The X
                    // endpoints therefore land on the outer edges of the first and last cells
                    // before General.Round.
                    a = (x - xLower) * fDifference / xDifference + fLower;
                    return General.Round(a);
                case RangeState.xNoRange:
                    int f;
                    if (f_.Lower <= f_.Upper)
                    {
                        f = f_.Lower;
                    }
                    else
                    {
                        f = f_.Upper;
                    }
                    return f;
                default:
                    return f_.Lower;
            }
        }
        /// <summary>
        /// F座標→X座標に変換します。
        /// XToF関数の逆変換をします
        /// </summary>
        /// <param name="f"></param>
        /// <returns></returns>
        public double ThickFToX([In] int f)
        {
            switch (rangeState)
            {
                // The inverse of the Thick mapping, returning the centre of each cell's band. With
                // the ranges above, f = 0 gives 0.5 × 100 / 10 = 5, and f = 9 gives 95.
                case RangeState.bothExist:
                    //フル精度で計算して返します。
                    return (f - fLower) * xDifference / fDifference + xLower;
                case RangeState.fNoRange:
                default:
                    //結果の値
                    double a;
                    if (x_.Lower <= x_.Upper)
                    {
                        a = x_.Lower;
                    }
                    else
                    {
                        a = x_.Upper;
                    }

                    return a;
            }
        }
        /// <summary>
        /// XからF座標への変換に制限をかけます。
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public int ThickXToFWithLimit([In] double x)
        {
            switch (rangeState)
            {
                case RangeState.bothExist:
                    double a;
                    //F座標に変換した値
                    //この値を返します。

                    a = (x - xLower) * fDifference / xDifference + fLower;
                    // Clamping after rounding keeps the results inside the F range, including
                    // those for the X endpoints, which sit on half-cell edges. Any x beyond X also
                    // ends at the nearest F bound.
                    a = General.Round(a);
                    return LimitF(a);
                case RangeState.xNoRange:
                    int f;
                    if (f_.Lower <= f_.Upper)
                    {
                        f = f_.Lower;
                    }
                    else
                    {
                        f = f_.Upper;
                    }
                    return f;
                default:
                    return f_.Lower;
            }
        }

        /// <summary>
        /// F座標→X座標に変換します。
        /// XToF関数の逆変換をします
        /// 
        /// F座標に変換制限をかけます。
        /// </summary>
        /// <param name="f"></param>
        /// <returns></returns>
        public double ThickFToXWithLimit([In] int f)
        {
            switch (rangeState)
            {
                case RangeState.bothExist:
                    //換算で計算した値
                    double a;

                    // The same formula as ThickFToX, followed by LimitX. An f outside the F range,
                    // such as -1 giving -5 with the ranges above, returns the nearest X bound,
                    // here 0.
                    a = (f - fLower) * xDifference / fDifference + xLower;
                    return LimitX(a);
                case RangeState.fNoRange:
                default:
                    //結果の値
                    if (x_.Lower <= x_.Upper)
                    {
                        a = x_.Lower;
                    }
                    else
                    {
                        a = x_.Upper;
                    }

                    return a;
            }
        }
    }
}
