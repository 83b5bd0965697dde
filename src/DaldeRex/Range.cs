/*
 * A mutable int interval with inclusive bounds. Lower is not required to be at most Upper, and
 * Contains, Limit and Difference use the bounds as stored. Equality compares both bounds, and the
 * operators and the hash code follow it.
 */
using System;
using System.Runtime.InteropServices;

namespace DaldeRex
{
    /// <summary>
    /// int型の範囲（下限値と上限値）を表します。
    /// </summary>
    public struct Range : IEquatable<Range>
    {
        private int lower_;
        private int upper_;


        /// <summary>
        /// 下限値と上限値を指定して範囲を作ります。
        /// </summary>
        /// <param name="from">下限値</param>
        /// <param name="to">上限値</param>
        public Range([In] int from, [In] int to)
        {
            lower_ = from;
            upper_ = to;
        }


        #region Properties
        /// <summary>
        /// 下限値
        /// </summary>
        public int Lower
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
        public int Upper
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
        public int Difference
        {
            get
            {
                // Negative for a downward range; for example, Range(10, 3) gives 3 - 10 = -7. Int
                // subtraction can wrap for extreme bounds.
                return upper_ - lower_;
            }
        }
        #endregion


        /// <summary>
        /// 値が範囲内（両端を含む）にあるか調べます。
        /// </summary>
        public bool Contains([In] int value)
        {
            // Both ends are included. A downward range such as 10..3 contains no value.
            return (value >= lower_) && (value <= upper_);
        }

        /// <summary>
        /// 値を範囲内に制限します。
        /// </summary>
        public int Limit([In] int value)
        {
            // Lower is tested first. For a downward range 10..3, every value below 10 returns 10
            // and every other value returns 3.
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

        public bool Equals(Range other)
        {
            return (lower_ == other.lower_) && (upper_ == other.upper_);
        }

        public override bool Equals(object obj)
        {
            return (obj is Range) && Equals((Range)obj);
        }

        public override int GetHashCode()
        {
            // Upper is weighted by 31 so that swapped bounds hash differently: 1..2 gives 1 ^ 62 =
            // 63, while 2..1 gives 2 ^ 31 = 29.
            return lower_.GetHashCode() ^ (upper_.GetHashCode() * 31);
        }

        public static bool operator ==(Range a, Range b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Range a, Range b)
        {
            return !a.Equals(b);
        }

        public override string ToString()
        {
            // Formats the lower bound, a spaced dash and the upper bound, as in "3 - 10".
            return lower_ + " - " + upper_;
        }
    }
}
