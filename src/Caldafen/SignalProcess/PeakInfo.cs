/*
 * Describes one extreme in a data series: whether it is a peak or a canyon, its index, and its
 * value. The layout is sequential with 4-byte packing, and each bool is marshaled as one byte
 * (U1). It also implements IComparer so collections of these can be sorted. The sort key is a
 * static flag shared by all instances, so setting SortByPos switches ordering for every later
 * comparison.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Caldafen.SignalProcess
{
    /// <summary>
    /// Structure for peak information.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct PeakInfo : IComparer
    {
        #region Private data
        private double value_;
        private int pos_;
        private bool isPeak_;
        /// <summary>
        /// One flag for the whole type: true orders by index, false orders by value.
        /// </summary>
        private static bool sortByPos_;
        #endregion

        #region Construction
        static PeakInfo()
        {
            // Starts as position ordering, because Default.sortByPos is true.
            sortByPos_ = Default.sortByPos;
        }
        public PeakInfo([In][MarshalAs(UnmanagedType.U1)] bool isPeak, [In] int pos, [In] double value)
        {
            isPeak_ = isPeak;
            pos_ = pos;
            value_ = value;
        }
        #endregion

        #region Properties
        /// <summary>
        /// If true this is a peak.  If false, this is a canyon (i.e. the difference between the two measured points is negitive).
        /// </summary>
        public bool IsPeak
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return isPeak_;
            }

            [param: In]
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                isPeak_ = value;
            }
        }

        /// <summary>
        /// Index in the data series where this peak was found.
        /// </summary>
        public int Pos
        {
            get { return pos_; }
            [param: In]
            set { pos_ = value; }
        }

        /// <summary>
        /// Data value
        /// </summary>
        public double Value
        {
            get { return value_; }
            [param: In]
            set => value_ = value;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Compares the two boxed arguments, not this instance, so any PeakInfo can serve as the
        /// comparer.
        /// </summary>
        public int Compare([In] object x, [In] object y)
        {
            if (x is PeakInfo && y is PeakInfo)
            {
                PeakInfo info1 = (PeakInfo)x;
                PeakInfo info2 = (PeakInfo)y;

                if (sortByPos_)
                {
                    int pos1 = info1.pos_;
                    int pos2 = info2.pos_;

                    if (pos1 == pos2)
                        return 0;

                    int res = -1;

                    // Yields ascending index order: pos1=3, pos2=7 returns -1, while pos1=7,
                    // pos2=3 flips it to 1.
                    if (pos1 >= pos2)
                        res = -res;

                    return res;
                }
                else
                {
                    double val1 = info1.value_;
                    double val2 = info2.value_;

                    if (val1 == val2)
                        return 0;

                    // Ascending by value: 2.5 against 4.0 returns -1.
                    if (val1 < val2)
                        return -1;

                    return 1;
                }
            }

            // Reached when either argument is null or not a PeakInfo, and such pairs compare as
            // equal.
            return 0;
        }
        #endregion

        #region Static
        public static bool SortByPos
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return sortByPos_;
            }

            [param: In]
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                sortByPos_ = value;
            }
        }
        #endregion

        #region Inner types
        private abstract class Default
        {
            public const bool sortByPos = true;

            public Default()
            {
            }
        }
        #endregion
    }
}
