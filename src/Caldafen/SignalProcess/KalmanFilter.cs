/*
 * Runs a linear Kalman filter with an n-element state and one scalar observation per step, storing
 * every matrix as a flat row-major double array and handing products, sums and transposes to
 * Algorithm. Each Update call predicts from the estimate stored at step k-1, optionally adding a
 * control term, then computes a gain, corrects the state with the observation and shrinks the
 * covariance, writing both into slot k of the history before advancing k. Slot 0 holds x0 and a
 * covariance of gamma on the diagonal, and Reset rewinds k and rebuilds that slot.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Caldafen.SignalProcess
{
    public class KalmanFilter
    {
        #region フィールド

        /// <summary>
        /// Index of the step being computed; it starts at 1 because slot 0 of xk_ and pk holds the
        /// initial values, and it must stay below maximumDataLength_ or the history writes go out
        /// of range.
        /// </summary>
        int k;
        /// <summary>
        /// データ配列の最大長
        /// </summary>
        int maximumDataLength_;
        /// <summary>
        /// X0_、A_、B_、C_の項数
        /// </summary>
        int n_;
        /// <summary>
        /// 初期値
        /// </summary>
        double[] x0_;
        /// <summary>
        /// 自由係数
        /// </summary>
        double gamma_;
        /// <summary>
        /// 係数行列
        /// </summary>
        double[] a_;
        /// <summary>
        /// Transpose of a_, kept in step with it by the constructor and the A setter so the
        /// prediction need not transpose on every call.
        /// </summary>
        double[] aT;
        /// <summary>
        /// Control-input coefficient vector, scaled by the held input in UpdatePreXkWithU.
        /// </summary>
        double[] bu_;
        double u0_;
        /// <summary>
        /// システムノイズの影響係数
        /// </summary>
        double[] b_;
        double sigmaV_;
        /// <summary>
        /// 観測行列
        /// </summary>
        double[] c_;
        /// <summary>
        /// 観測ノイズの標準偏差
        /// </summary>
        double sigmaW_;
        double[] x;
        double[] p;
        /// <summary>
        /// Control input held from the previous Update call (u0 until the first call); it is the
        /// value applied in the current prediction.
        /// </summary>
        double uk1;
        /// <summary>
        /// 写像配列
        /// </summary>
        double[][] xk_;
        /// <summary>
        /// Covariance history: pk[k] is the n×n posterior covariance after step k, and pk[k - 1]
        /// feeds the next prediction.
        /// </summary>
        double[][] pk;
        #endregion //フィールド

        #region インスタンス化メソッド

        // x[i] = this.xk_[i][dataIndex]
        void GetX([In]int index)
        {
            // Copies column index of the history, one element per state component, into the
            // working vector x.
            for (int i = 0; i < n_; i++)
                x[i] = this.xk_[i][index];
        }
        void SetX([In]int index)
        {
            for (int i = 0; i < n_; i++)
                this.xk_[i][index] = this.x[i];
        }
        /// <summary>
        /// Prior state: loads the estimate of step k-1 and replaces x with a_ times it.
        /// </summary>
        void UpdatePreXk()
        {
            this.GetX(this.k - 1);
            double[] result = Algorithm.Multiply(this.a_, new Size(n_, n_), this.x, new Size(1, n_));
            this.x = result;
        }
        void UpdatePreXkWithU([In]double u)
        {
            this.GetX(this.k - 1);
            // The control term uses uk1, the input passed on the previous call, and the new u is
            // stored only at the end, so an input affects the prediction one step after it is
            // given.
            double[] buU = Algorithm.MultiplyConstant(this.bu_, this.uk1);
            double[] result = Algorithm.Multiply(this.a_, new Size(n_, n_), this.x, new Size(1, n_));
            this.x = result;
            this.x = Algorithm.Add(result, buU);
            this.uk1 = u;
        }
        void UpdatePrePk()
        {
            // Reads the posterior covariance of the previous step; this method leaves A·P·Aᵀ +
            // σv²·b·bᵀ in p.
            double[] pk_ = this.pk[k - 1];
            // 事前予測誤差共分散行列
            // pk_ × aT
            double[] ap = Algorithm.Multiply(this.p = pk_, new Size(n_, n_), this.aT, new Size(n_, n_));
            // A_ × (pk_ × aT)
            double[] apa_T = Algorithm.Multiply(this.a_, new Size(n_, n_), this.p = ap, new Size(n_, n_));
            // p now holds A·P·Aᵀ; the loop below adds σv² times the n×n outer product of b with
            // itself, element by element.
            this.p = apa_T;
            // b × bT
            double[] bbT = Algorithm.Multiply(this.b_, new Size(1, n_), this.b_, new Size(n_, 1));
            // A_ × pk_ × aT + σv^2 × b × bT
            for (int i = 0, count = bbT.Length; i < count; i++)
                this.p[i] = bbT[i] * (this.sigmaV_ * this.sigmaV_) + this.p[i];
        }
        /// <summary>
        /// カルマンゲインの計算
        /// </summary>
        double[] UpdateKalmanGain()
        {
            #region カルマンゲイン

            // P·cᵀ as an n-element column; the Size arguments give width first, so Size(1, n_)
            // describes a column and Size(n_, 1) a row.
            double[] P = Algorithm.Multiply(this.p, new Size(n_, n_), this.c_, new Size(1, n_));
            //sigmaW:観測ノイズの標準偏差

            double divided = Algorithm.Multiply(this.c_, new Size(n_, 1), P, new Size(1, n_))[0] + (this.sigmaW_ * this.sigmaW_);
            // Gain = P·cᵀ / (c·P·cᵀ + σw²); the denominator is a scalar because there is one
            // observation. With n = 1, a prior variance of 2 and σw = 1 the gain is 2 / 3 ≈ 0.667.
            double[] ki = Algorithm.MultiplyConstant(P, 1d / divided);
            return ki;
            #endregion //カルマンゲイン
        }
        void UpdateXk([In]double[] g, [In]double y)
        {
            // Innovation: the observation minus the predicted observation c·x. Continuing the
            // example, a predicted x of 0 and y = 3 give a corrected x of 0 + 0.667 × 3 = 2.
            double ex = y - Algorithm.Multiply(this.c_, new Size(n_, 1), this.x, new Size(1, n_))[0];
            for (int i = 0, n = this.x.Length; i < n; i++)
                this.x[i] = g[i] * ex + this.x[i];
            // Stores the corrected state in column k, which the next prediction reads as column
            // k-1 once k advances.
            this.SetX(this.k);
        }
        void UpdatePk([In]double[] g)
        {
            // Builds the n×n identity in flat form; index (n_ + 1)·i is the diagonal element of
            // row i, e.g. 0, 4 and 8 for n = 3.
            double[] em = new double[n_ * n_];
            Array.Clear(em, 0, em.Length);
            for (int i = 0; i < n_; i++)
                em[(n_ + 1) * i] = 1;
            double[] gc = Algorithm.Multiply(g, new Size(1, n_), this.c_, new Size(n_, 1));
            // [I - g × c]
            double[] igc = Algorithm.Subtract(em, gc);
            // Posterior covariance (I − g·c)·P, with p still holding the prior left by
            // UpdatePrePk.
            double[] p = Algorithm.Multiply(igc, new Size(n_, n_), this.p, new Size(n_, n_));
            this.p = p;
            // Saved at slot k; UpdatePrePk on the next call reads it back as pk[k - 1].
            this.pk[this.k] = p;
        }
        #endregion //インスタンス化メソッド

        #region メソッド
        #region 状態遷移
        void Predict()
        {
            UpdatePreXk();
            UpdatePrePk();
        }
        /// <summary>
        /// Same as Predict but adds the control term; either must run before Filtering, whose gain
        /// and correction use the prior x and p they leave behind.
        /// </summary>
        void PredictWithU([In]double u)
        {
            UpdatePreXkWithU(u);
            UpdatePrePk();
        }
        /// <summary>
        /// Order matters: the gain needs the prior p, the state correction needs the gain, and
        /// UpdatePk replaces p with the posterior last.
        /// </summary>
        void Filtering([In]double y)
        {
            #region カルマンゲイン
            double[] g = this.UpdateKalmanGain();

            #endregion //カルマンゲイン

            #region 状態方程式

            this.UpdateXk(g, y);
            #endregion //状態方程式

            #region Pk_
            UpdatePk(g);
            #endregion //Pk_
        }
        #endregion //状態遷移
        #endregion //メソッド
        #region 公開

        /// <summary>
        /// Index of the slot holding initial values; k is set one past it.
        /// </summary>
        private abstract class PrivateDefault
        {
            public const int k = 0;
        }
        public KalmanFilter([In]int maximumDataLength, [In]double[] x0, [In]double gamma, [In]double[] a, [In]double[] bu, [In]double u0, [In]double[] b, [In]double sigmaV, [In]double[] c, [In]double sigmaW)
        {
            // n comes from the length of x0, so a must hold n·n elements, and b, bu and c n
            // elements each.
            n_ = x0.Length;
            k = PrivateDefault.k + 1;
            maximumDataLength_ = maximumDataLength;
            x0_ = x0;
            gamma_ = gamma;
            a_ = a;
            this.aT = Algorithm.Transpose(this.a_, new Size(n_, n_));
            this.bu_ = bu;
            this.u0_ = u0;
            // The first prediction applies u0 as its control input.
            this.uk1 = u0;
            b_ = b;
            sigmaV_ = sigmaV;
            c_ = c;
            sigmaW_ = sigmaW;
            //Xk初期化
            Initialize_Xk();
            //Pk初期化
            Initialize_Pk();
        }
        void Initialize_Xk()
        {
            x = new double[n_];
            Array.Copy(this.x0_, x, n_);
            // History is stored component-major: xk_[i][t] is component i at step t, so Xk returns
            // one array per state component.
            xk_ = new double[n_][];
            for (int i = 0; i < n_; i++)
                xk_[i] = new double[maximumDataLength_];
            SetX(0);
        }
        void Initialize_Pk()
        {
            pk = new double[maximumDataLength_][];
            double[] em = new double[n_ * n_];
            Array.Clear(em, 0, em.Length);
            // The initial covariance is gamma times the identity; gamma = 10 and n = 2 give {10,
            // 0, 0, 10}.
            for (int i = 0; i < n_; i++)
                em[(n_ + 1) * i] = this.gamma_;
            pk[0] = em;
        }
        #region prop
        /// <summary>
        /// データ配列の最大長を取得します。
        /// </summary>
        public int MaximumDataLength
        {
            get { return this.maximumDataLength_; }
        }
        public int N
        {
            get { return this.n_; }
        }
        /// <summary>
        /// 初期値を取得します。
        /// </summary>
        public double[] X0
        {
            get { return this.x0_; }
        }
        /// <summary>
        /// 自由係数を取得または設定します。
        /// </summary>
        public double Gamma
        {
            get { return this.gamma_; }
            // A new Gamma reaches the covariance only when Reset rebuilds slot 0.
            set { this.gamma_ = value; }
        }
        /// <summary>
        /// 係数行列を取得または設定します。
        /// </summary>
        public double[] A
        {
            get { return this.a_; }
            set
            {
                this.a_ = value;
                // Recomputes aT whenever A is replaced, since UpdatePrePk uses the cached
                // transpose.
                this.aT = Algorithm.Transpose(this.a_, new Size(n_, n_));
            }
        }
        public double U0 { get { return this.u0_; } }
        public double[] Bu
        {
            get { return this.bu_; }
            set { this.bu_ = value; }
        }
        public double[] B
        {
            get { return this.b_; }
            set { this.b_ = value; }
        }
        public double SigmaV
        {
            get { return this.sigmaV_; }
            set { this.sigmaV_ = value; }
        }
        public double[] C
        {
            get { return this.c_; }
            set { this.c_ = value; }
        }
        public double SigmaW
        {
            get { return this.sigmaW_; }
            set { this.sigmaW_ = value; }
        }
        public double[][] Xk { get { return this.xk_; } }

        #endregion //prop
        #region 関数

        /// <summary>
        /// Rewinds to step 1 and restores slot 0 from x0_ and gamma_; later slots keep their values
        /// until Update overwrites them again.
        /// </summary>
        public void Reset()
        {
            this.k = PrivateDefault.k + 1;

            this.uk1 = u0_;
            Array.Copy(this.x0_, this.x, this.n_);
            this.SetX(0);
            // Clears and refills the existing pk[0] array in place rather than allocating a new
            // one.
            double[] pk = this.pk[0];
            Array.Clear(pk, 0, pk.Length);
            for (int i = 0; i < n_; i++)
                pk[(n_ + 1) * i] = this.gamma_;

        }

        /// <summary>
        /// One filter step with control input u; returns the working state array itself, not a
        /// copy. At most maximumDataLength − 1 calls fit between resets, since each writes slot k
        /// and then increments it.
        /// </summary>
        public double[] Update([In]double y, [In]double u)
        {
            this.PredictWithU(u);
            this.Filtering(y);
            this.k += 1;
            return this.x;
        }
        /// <summary>
        /// One filter step without a control term, otherwise the same as the two-argument overload.
        /// </summary>
        public double[] Update([In]double y)
        {
            this.Predict();
            this.Filtering(y);
            this.k += 1;
            return this.x;
        }
        #endregion //関数
        #endregion //公開
    }
}
