/*
 * Maps integers between a coordinate range x and an index range f by straight-line interpolation.
 * Either range may run backwards, with Lower above Upper. The constructor classifies the two
 * ranges once into rangeState, and every converter switches on it. The plain converters map Lower
 * to Lower and Upper to Upper. The thick converters treat each integer as a cell one unit wide and
 * map cell centre to cell centre. The WithLimit variants clamp the result into the target range.
 * The back converters chain a forward and a reverse conversion.
 */
using System;
using System.Runtime.InteropServices;


namespace DaldeRex
{
    public class IntToIntMap
    {
        /// <summary>
        /// Set only in the constructor; bothExist is the only state in which the interpolation
        /// formulas run, so no converter divides by a degenerate range.
        /// </summary>
        private RangeState rangeState;
        private Range x_;
        private Range f_;

        private const double half = 0.5;
        /// <summary>
        /// Only set in the bothExist case. The half-unit shift moves the range edge from the first
        /// integer to the outer edge of its cell.
        /// </summary>
        private double xLower;    // 座標xの変換領域下限値-0.5（逆向きは+0.5）
        private double fLower;    // 指標fの変換領域下限値-0.5（逆向きは+0.5）
        /// <summary>
        /// Has the same sign as the range's Difference, because the constructor adds 1 away from
        /// zero (+1 for a positive Difference, -1 otherwise).
        /// </summary>
        private double xDifference; // 座標xの変換領域幅+1
        private double fDifference; // 指標fの変換領域幅+1


        #region Limit filters
        /// <summary>
        /// Clamps f into the closed f range whichever way the range runs, by comparing against
        /// whichever end is larger. For f Lower 10 and Upper 0: an input of 12 gives 10 and -3
        /// gives 0. In-range values are truncated by the int cast, but callers pass already rounded
        /// values.
        /// </summary>
        private int LimitF([In] double f)
        {
            if (f_.Lower < f_.Upper)
            {
                if (f > f_.Upper) return f_.Upper;
                if (f < f_.Lower) return f_.Lower;
                return (int)f;
            }
            else
            {
                if (f > f_.Lower) return f_.Lower;
                if (f < f_.Upper) return f_.Upper;
                return (int)f;
            }
        }

        /// <summary>
        /// Same clamping as LimitF, applied to the x range; the backward-range checks run when the
        /// first test fails.
        /// </summary>
        private int LimitX([In] double x)
        {
            if (x_.Lower < x_.Upper)
            {
                if (x > x_.Upper) return x_.Upper;
                if (x < x_.Lower) return x_.Lower;
                return (int)x;
            }
            if (x > x_.Lower) return x_.Lower;
            if (x < x_.Upper) return x_.Upper;
            return (int)x;
        }
        #endregion


        /// <summary>
        /// Classifies the ranges. A range whose ends are equal is treated as a single point, and
        /// the thick parameters are computed only when both ranges have width. For x Lower 0 with
        /// Difference 9, xDifference becomes 10 and xLower becomes -0.5.
        /// </summary>
        public IntToIntMap([In] Range x, [In] Range f)
        {
            x_ = x;
            f_ = f;

            if ((x_.Lower == x_.Upper) && (f_.Lower == f_.Upper))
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
                if (x_.Difference > 0) xDifference = x_.Difference + 1;
                else xDifference = x_.Difference - 1;
                if (f_.Difference > 0) fDifference = f_.Difference + 1;
                else fDifference = f_.Difference - 1;
                xLower = (x_.Difference > 0) ? x_.Lower - half : x_.Lower + half;
                fLower = (f_.Difference > 0) ? f_.Lower - half : f_.Lower + half;
            }
        }

        #region Properties
        public Range X
        {
            get { return x_; }
        }

        public Range F
        {
            get { return f_; }
        }
        #endregion


        #region Converters, permitting rounding errors
        /// <summary>
        /// Interpolates f = f.Lower + f.Difference * (x - x.Lower) / x.Difference, then rounds.
        /// With x Lower 0, Difference 9 and f Lower 0, Difference 49: x = 0 gives 0 and x = 9 gives
        /// 49. Inputs outside the x range extrapolate past the f range.
        /// </summary>
        public int XToF([In] int x)
        {
            switch (rangeState)
            {
                case RangeState.bothExist:
                    {
                        // 座標Ｘ→指標Ｆの変換式
                        double diffX = x - x_.Lower;

                        double valueF = f_.Difference * diffX;
                        double ratioF = valueF / x_.Difference;

                        double f = f_.Lower + ratioF;

                        return General.Round(f);
                    }
                // A single-point x carries no position, so the smaller end of the f range is
                // returned for every input.
                case RangeState.xNoRange:
                    {
                        int value;
                        if (f_.Lower <= f_.Upper) value = f_.Lower;
                        else value = f_.Upper;
                        return value;
                    }
                // Also reached for fNoRange, where f Lower equals Upper, so f_.Lower is the only
                // possible answer.
                default: // case bothNoRanges:
                    return f_.Lower;
            }
        }

        /// <summary>
        /// Inverse formula of XToF with the roles of the ranges swapped. With the same ranges as in
        /// the XToF example, f = 49 gives x = 9.
        /// </summary>
        public int FToX([In] int f)
        {
            switch (rangeState)
            {
                case RangeState.bothExist:
                    {
                        // 指標Ｆ→座標Ｘの変換式
                        double diffF = f - f_.Lower;

                        double valueX = x_.Difference * diffF;
                        double ratioX = valueX / f_.Difference;

                        double x = x_.Lower + ratioX;

                        return General.Round(x);
                    }
                // A single-point f carries no position, so the smaller end of the x range is
                // returned for every input.
                case RangeState.fNoRange:
                    {
                        int value;
                        if (x_.Lower <= x_.Upper) value = x_.Lower;
                        else value = x_.Upper;
                        return value;
                    }
                // Also covers xNoRange, where x Lower equals Upper.
                default: // case bothNoRanges:
                    return x_.Lower;
            }
        }
        #endregion


        #region Converters, limited in given ranges
        /// <summary>
        /// Same interpolation as XToF, but the result is kept inside the f range.
        /// </summary>
        public int XToFWithLimit([In] int x)
        {
            switch (rangeState)
            {
                case RangeState.bothExist:
                    {
                        // 座標Ｘ→指標Ｆの変換式
                        double diffX = x - x_.Lower;

                        double valueF = f_.Difference * diffX;
                        double ratioF = valueF / x_.Difference;

                        double f = f_.Lower + ratioF;
                        // Rounding happens before clamping, so LimitF only ever sees whole
                        // numbers.
                        f = General.Round(f);

                        return LimitF(f);
                    }
                case RangeState.xNoRange:
                    {
                        int value;
                        if (f_.Lower <= f_.Upper) value = f_.Lower;
                        else value = f_.Upper;
                        return value;
                    }
                default: // case bothNoRanges:
                    return f_.Lower;
            }
        }

        public int FToXWithLimit([In] int f)
        {
            switch (rangeState)
            {
                case RangeState.bothExist:
                    {
                        // 指標Ｆ→座標Ｘの変換式
                        double diffF = f - f_.Lower;

                        double valueX = x_.Difference * diffF;
                        double ratioX = valueX / f_.Difference;

                        double x = x_.Lower + ratioX;
                        x = General.Round(x);

                        // Out-of-range results snap to the nearest end of the x range.
                        return LimitX(x);
                    }
                case RangeState.fNoRange:
                    {
                        int value;
                        if (x_.Lower <= x_.Upper) value = x_.Lower;
                        else value = x_.Upper;
                        return value;
                    }
                default: // case bothNoRanges:
                    return x_.Lower;
            }
        }
        #endregion


        #region Converters, thickened ranges
        /// <summary>
        /// Cell-centre interpolation. With x Lower 0, Difference 9 and f Lower 0, Difference 49,
        /// xLower is -0.5, xDifference 10, fLower -0.5 and fDifference 50. x = 0 gives 0.5 * 5 -
        /// 0.5 = 2, the centre of f cells 0 to 4, and x = 9 gives 9.5 * 5 - 0.5 = 47.
        /// </summary>
        public int ThickXToF([In] int x)
        {
            switch (rangeState)
            {
                case RangeState.bothExist:
                    {
                        // 座標Ｘ→指標Ｆの変換式
                        double f = ((x - xLower) * fDifference / xDifference) + fLower;

                        return General.Round(f);
                    }
                case RangeState.xNoRange:
                    {
                        int value;
                        if (f_.Lower <= f_.Upper) value = f_.Lower;
                        else value = f_.Upper;
                        return value;
                    }
                default: //case bothNoRanges:
                    return f_.Lower;
            }
        }

        /// <summary>
        /// Reverse cell-centre mapping. With the ranges from ThickXToF, f = 2 gives 2.5 * 10 / 50 -
        /// 0.5 = 0, so the centre of a group of f cells returns to its x cell.
        /// </summary>
        public int ThickFToX([In] int f)
        {
            switch (rangeState)
            {
                case RangeState.bothExist:
                    {
                        // 指標Ｆ→座標Ｘの変換式
                        double x = ((f - fLower) * xDifference / fDifference) + xLower;

                        return General.Round(x);
                    }
                case RangeState.fNoRange:
                    {
                        int value;
                        if (x_.Lower <= x_.Upper) value = x_.Lower;
                        else value = x_.Upper;
                        return value;
                    }
                default: // case bothNoRanges:
                    return x_.Lower;
            }
        }
        #endregion


        #region Converters, thickened ranges with limit
        /// <summary>
        /// Thick mapping followed by clamping into the f range, for inputs that fall outside the x
        /// range.
        /// </summary>
        public int ThickXToFWithLimit([In] int x)
        {
            switch (rangeState)
            {
                case RangeState.bothExist:
                    {
                        // 座標Ｘ→指標Ｆの変換式
                        double f = ((x - xLower) * fDifference / xDifference) + fLower;
                        f = General.Round(f);

                        return LimitF(f);
                    }
                case RangeState.xNoRange:
                    {
                        int value;
                        if (f_.Lower <= f_.Upper) value = f_.Lower;
                        else value = f_.Upper;
                        return value;
                    }
                default: // case bothNoRanges:
                    return f_.Lower;
            }
        }

        /// <summary>
        /// Thick reverse mapping with the result clamped into the x range.
        /// </summary>
        public int ThickFToXWithLimit([In] int f)
        {
            switch (rangeState)
            {
                case RangeState.bothExist:
                    {
                        // 指標Ｆ→座標Ｘの変換式
                        double x = ((f - fLower) * xDifference / fDifference) + xLower;
                        x = General.Round(x);

                        return LimitX(x);
                    }
                case RangeState.fNoRange:
                    {
                        int value;
                        if (x_.Lower <= x_.Upper) value = x_.Lower;
                        else value = x_.Upper;
                        return value;
                    }
                default: // case bothNoRanges:
                    return x_.Lower;
            }
        }
        #endregion


        #region Back converters, thickened ranges
        /// <summary>
        /// Round trip f to x and back to f. Each rounding snaps to a cell, so several f values that
        /// share an x cell all return that cell's representative. In the ThickXToF example, f 0 to
        /// 4 map to x 0, and x 0 maps back to 2.
        /// </summary>
        public int ThickBackToF([In] int f)
        {
            int xx;
            xx = ThickFToX(f);
            return ThickXToF(xx);
        }

        /// <summary>
        /// Round trip x to f and back to x. When f is finer than x this normally returns x itself.
        /// </summary>
        public int ThickBackToX([In] int x)
        {
            int ff;
            ff = ThickXToF(x);
            return ThickFToX(ff);
        }

        /// <summary>
        /// Only the final step back to f is clamped; the intermediate x is left unclamped.
        /// </summary>
        public int ThickBackToFWithLimit([In] int f)
        {
            int xx;
            xx = ThickFToX(f);
            return ThickXToFWithLimit(xx);
        }

        /// <summary>
        /// The intermediate f is not clamped; only the returned x is limited to the x range.
        /// </summary>
        public int ThickBackToXWithLimit([In] int x)
        {
            int ff;
            ff = ThickXToF(x);
            return ThickFToXWithLimit(ff);
        }
        #endregion
    }
}
