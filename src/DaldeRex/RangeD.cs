/*
 * A double interval with the same inclusive rules as Range. Bounds are stored as given, so a range
 * may run downward.
 */
using System;
using System.Runtime.InteropServices;

namespace DaldeRex
{
    /// <summary>
    /// double型の範囲（下限値と上限値）を表します。
    /// </summary>
    public struct RangeD : IEquatable<RangeD>
    {
        private double lower_;
        private double upper_;


        /// <summary>
        /// 下限値と上限値を指定して範囲を作ります。
        /// </summary>
        /// <param name="min">下限値</param>
        /// <param name="max">上限値</param>
        public RangeD([In] double min, [In] double max)
        {
            lower_ = min;
            upper_ = max;
        }


        #region Properties
        /// <summary>
        /// 下限値
        /// </summary>
        public double Lower
        {
            get
            {
                return lower_;
            }
            set
            {
                lower_ = value;
            }
        }

        /// <summary>
        /// 上限値
        /// </summary>
        public double Upper
        {
            get
            {
                return upper_;
            }
            set
            {
                upper_ = value;
            }
        }

        /// <summary>
        /// 上限値 - 下限値
        /// </summary>
        public double Difference
        {
            get
            {
                // Negative for a downward range. DblToDblMap divides by it only after checking
                // that the bounds differ.
                return upper_ - lower_;
            }
        }
        #endregion


        /// <summary>
        /// 値が範囲内（両端を含む）にあるか調べます。
        /// </summary>
        public bool Contains([In] double value)
        {
            // If the value or either bound is NaN, a comparison fails and the result is false.
            return (value >= lower_) && (value <= upper_);
        }

        /// <summary>
        /// 値を範囲内に制限します。
        /// </summary>
        public double Limit([In] double value)
        {
            // A NaN value fails both tests and is returned unchanged.
            if (value < lower_)
            {
                return lower_;
            }
            if (value > upper_)
            {
                return upper_;
            }
            return value;
        }

        public bool Equals(RangeD other)
        {
            // Compares with ==, so a range with a NaN bound is not equal to itself, while 0.0 and
            // -0.0 count as equal.
            return (lower_ == other.lower_) && (upper_ == other.upper_);
        }

        public override bool Equals(object obj)
        {
            return (obj is RangeD) && Equals((RangeD)obj);
        }

        public override int GetHashCode()
        {
            // The same mixing as Range, applied to the doubles' own hash codes.
            return lower_.GetHashCode() ^ (upper_.GetHashCode() * 31);
        }

        public static bool operator ==(RangeD a, RangeD b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(RangeD a, RangeD b)
        {
            return !a.Equals(b);
        }

        public override string ToString()
        {
            // Concatenation uses the current culture's number format, so the decimal separator can
            // differ between machines.
            return lower_ + " - " + upper_;
        }
    }
}
