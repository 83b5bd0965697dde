/*
 * Maps doubles linearly between an X range and an F range, either of which may run downward. The
 * constructor classifies the ranges once into rangeState. XToF and FToXWithLimit use that state to
 * avoid dividing by a zero-width range. The two Limit helpers clamp to a range whichever way it
 * runs.
 */
using System.Runtime.InteropServices;

namespace DaldeRex
{
    /// <summary>
    /// double型の値をdouble型の値に線形変換します（DblToIntMapの丸め無し版）。
    /// </summary>
    public class DblToDblMap
    {
        /// <summary>
        /// Xの範囲
        /// </summary>
        RangeD x_;
        /// <summary>
        /// Fの範囲
        /// </summary>
        RangeD f_;

        /// <summary>
        /// Set only in the constructor, like x_ and f_, so it always matches the stored ranges.
        /// </summary>
        RangeState rangeState;

        /// <summary>
        /// F値を範囲内に制限する
        /// </summary>
        double LimitF(
            [In] double f)
        {
            // When Lower >= Upper the range is treated as descending. For example, F 10..0 clamps
            // 12 to 10 and -3 to 0.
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
                    return f;
                }
            }
            else
            {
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
                    return f;
                }
            }
        }
        /// <summary>
        /// X値を範囲内に制限する
        /// </summary>
        double LimitX(
            [In] double x)
        {
            // The same clamping as LimitF, applied to the X range.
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
        /// <param name="x">Xの範囲</param>
        /// <param name="f">Fの範囲</param>
        public DblToDblMap(
            [In] RangeD x,
            [In] RangeD f)
        {
            x_ = x;
            f_ = f;

            // Equal bounds mean zero width. Both ranges are tested first, then X alone, then F
            // alone.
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
                rangeState = RangeState.bothExist;
            }
        }

        /// <summary>
        /// X座標→F座標に変換します。
        /// </summary>
        public double XToF([In] double x)
        {
            switch (rangeState)
            {
                case RangeState.bothExist:
                    // Example: with X 0..100 and F 200..0, x 25 gives 200 + 25 * -200 / 100 = 150.
                    // An x outside X extrapolates beyond F.
                    return f_.Lower + (x - x_.Lower) * f_.Difference / x_.Difference;
                case RangeState.xNoRange:
                    // A zero-width X range gives the smaller F bound for every x.
                    if (f_.Lower <= f_.Upper)
                    {
                        return f_.Lower;
                    }
                    return f_.Upper;
                // fNoRange and bothNoRanges return the single F value.
                default:
                    return f_.Lower;
            }
        }
        /// <summary>
        /// X座標→F座標に変換し、Fの範囲に制限します。
        /// </summary>
        public double XToFWithLimit([In] double x)
        {
            return LimitF(XToF(x));
        }
        /// <summary>
        /// F座標→X座標に変換し（XToFの逆変換）、Xの範囲に制限します。
        /// </summary>
        public double FToXWithLimit([In] double f)
        {
            switch (rangeState)
            {
                case RangeState.bothExist:
                    // Inverse of XToF, clamped to X. With the ranges above, f 150 gives 0 + (150 -
                    // 200) * 100 / -200 = 25.
                    return LimitX(x_.Lower + (f - f_.Lower) * x_.Difference / f_.Difference);
                default:
                    // With either range of zero width there is no usable slope, so the smaller X
                    // bound is returned for every f.
                    if (x_.Lower <= x_.Upper)
                    {
                        return x_.Lower;
                    }
                    return x_.Upper;
            }
        }
    }
}
