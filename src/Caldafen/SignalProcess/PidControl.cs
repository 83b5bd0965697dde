/*
 * Computes a discrete PID output for each new measurement. Update keeps a running sum of errors
 * and remembers the last measurement; the Reset overloads set the starting measurement and
 * setpoint and clear that sum.
 */
using System.Runtime.InteropServices;

namespace Caldafen.SignalProcess
{
    public class PidControl
    {
        public PidControl([In] double kp, [In] double kd, [In] double ki, [In] double s, [In] double g)
        {
            Reset(kp, kd, ki, s, g);
        }

        public double Kp
        {
            get
            { return kp_; }
            [param: In]
            set
            {
                kp_ = value;
            }
        }

        public double Kd
        {
            get
            { return kd_; }
            [param: In]
            set
            { kd_ = value; }
        }

        public double Ki
        {
            get
            { return ki_; }
            [param: In]
            set
            { ki_ = value; }
        }

        public double S
        {
            get
            { return s_; }
        }

        public double G
        {
            get
            { return g_; }
            [param: In]
            set
            { g_ = value; }
        }

        /// <summary>
        /// The derivative term is (current error - (g - previous s)) * kd, which reduces to
        /// (previous s - s) * kd, so changing G between calls adds nothing to it. For example, g
        /// 10, previous s 8, s 9, kp 1, kd 0.5, ki 0.1 and a zero sum give e = 1, i = 1 and q =
        /// -0.5 + 1 + 0.1 = 0.6.
        /// </summary>
        public double Update([In] double s)
        {
            var g = this.g_;
            var e = g - s;
            var i = this.i + e;
            this.i = i;
            var q = ((e - (g - s_)) * kd_ + kp_ * e + ki_ * i);
            this.s_ = s;
            return q;
        }

        public void Reset([In] double kp, [In] double kd, [In] double ki, [In] double s, [In] double g)
        {
            this.kp_ = kp;
            this.kd_ = kd;
            this.ki_ = ki;
            this.s_ = s;
            this.g_ = g;

            this.i = 0;
        }
        /// <summary>
        /// Keeps the gains and clears only the error sum, the previous measurement and the
        /// setpoint.
        /// </summary>
        public void Reset([In] double s, [In] double g)
        {
            this.s_ = s;
            this.g_ = g;
            this.i = 0;
        }

        private double kp_;
        private double kd_;
        private double ki_;

        private double s_;

        private double g_;

        private double i;
    }
}
