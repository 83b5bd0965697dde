/*
 * A mutable value type holding an X and a Y double. Because it is a struct, it is copied on
 * assignment, so setting X on a copy leaves the original unchanged.
 */
using System.Runtime.InteropServices;

namespace DaldeRex
{
    /// <summary>
    /// double型の2次元座標を表します。
    /// </summary>
    public struct PointD
    {
        private double x_;
        private double y_;


        public PointD([In] double x, [In] double y)
        {
            x_ = x;
            y_ = y;
        }


        #region Properties
        public double X
        {
            get
            {
                return x_;
            }
            set
            {
                x_ = value;
            }
        }

        public double Y
        {
            get
            {
                return y_;
            }
            set
            {
                y_ = value;
            }
        }
        #endregion
    }
}
