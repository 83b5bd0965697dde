/*
 * Holds, for one unit, a weight and a companion dw value for each of prevUnitCount preceding
 * units, plus five scalars reached through U, Z, B, Db and E. Both constructors size the two
 * arrays to prevUnitCount, fill every weight with one value (0 by default) and zero everything
 * else.
 */
using System.Runtime.InteropServices;

namespace Caldafen.SignalProcess
{
    /// <summary>
    /// Being a struct, copies share the wList_ and dwList_ arrays, and a default-constructed value
    /// leaves both null.
    /// </summary>
    public struct NeuralUnit
    {
        private abstract class Default
        {
            public const double u = 0;
            public const double z = 0;
            public const double w = 0;
            public const double dw = 0;
            public const double b = 0;
            public const double db = 0;
            public const double e = 0;
        }
        #region フィールド
        double u_, z_, b_, db_, e_;
        double[] wList_;
        double[] dwList_;
        #endregion フィールド

        #region プロパティメソッド
        void Initialize([In]int prevUnitCount, [In]double w)
        {
            this.wList_ = new double[prevUnitCount];
            this.dwList_ = new double[prevUnitCount];
            for (int i = 0; i < prevUnitCount; i++) {
                this.wList_[i] = w;
                this.dwList_[i] = 0;
            }
            this.u_ = Default.u;
            this.z_ = Default.z;
            this.b_ = Default.b;
            this.db_ = Default.db;
            this.e_ = Default.e;
        }
        public double[] WList { get { return this.wList_; } }
        public double[] DwList { get { return this.dwList_; } }
        public double U { get { return this.u_; } set { this.u_ = value; } }
        public double Z { get { return this.z_; } set { this.z_ = value; } }
        public double B { get { return this.b_; } set { this.b_ = value; } }
        public double Db { get { return this.db_; } set { this.db_ = value; } }
        public double E { get { return this.e_; } set { this.e_ = value; } }
        #endregion プロパティメソッド

        #region コンストラクタ
        /// <summary>
        /// The this() call zeroes all fields first, which a struct needs before its constructor can
        /// call the instance method Initialize.
        /// </summary>
        public NeuralUnit([In]int prevUnitCount) : this()
        {
            this.Initialize(prevUnitCount, Default.w);
        }
        public NeuralUnit([In]int prevUnitCount, [In]double w) : this()
        {
            this.Initialize(prevUnitCount, w);
        }
        #endregion コンストラクタ
    }
}
