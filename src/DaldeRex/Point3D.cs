/*
 * Mutable value type holding three double coordinates. It can be built from a PointD plus a z
 * value or from three separate doubles. Because it is a struct, setting X, Y or Z on a copy, such
 * as one returned by a property, leaves the original unchanged.
 */
using System.Runtime.InteropServices;

namespace DaldeRex
{
    public struct Point3D
    {
        private double x_;
        private double y_;
        private double z_;


        /// <summary>
        /// Copies X and Y from the planar point and adds the given z.
        /// </summary>
        public Point3D([In] PointD xy, [In] double z)
        {
            x_ = xy.X;
            y_ = xy.Y;
            z_ = z;
        }

        public Point3D([In] double x, [In] double y, [In] double z)
        {
            x_ = x;
            y_ = y;
            z_ = z;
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


        public double Z
        {
            get
            {
                return z_;
            }
            set
            {
                z_ = value;
            }
        }
        #endregion
    }
}
