/*
 * Fits and evaluates a kernel regression over n training samples stored flat, p values each, with
 * one target per sample. CalcA builds the symmetric n×n matrix of kernel values between samples,
 * adds lambda to its diagonal and solves it against the targets, by Gaussian elimination or, in
 * the overload, by the conjugate gradient method from a start vector, keeping the solution as the
 * weight vector. F returns the weighted sum of kernel values between each training sample and a
 * query, so CalcA must run first. The kernel is chosen through a delegate set by KernelFunction,
 * and each kernel reads sigma_ at call time.
 */
using System;
using System.Runtime.InteropServices;

namespace Caldafen.SignalProcess
{
    public class KernelMethod
    {
        #region プロパティフィールド
        //デリゲートを定義
        private delegate double KernelFunctionEventHandler([In]double[] v1, [In]double[] v2);

        /// <summary>
        /// Kernel in use; CalcA and F both call through it, so changing KernelFunction or Sigma
        /// after CalcA makes F combine weights fitted with one kernel with values from another.
        /// </summary>
        KernelFunctionEventHandler OnKernelFuntion;
        double[] xList_, fList_, a_;
        /// <summary>
        /// Values per sample, from integer division of the input length by the target count; 6
        /// inputs and 3 targets give p = 2.
        /// </summary>
        int p;
        KernelFunctionType kernelFunction_;
        double sigma_, lambda_;


        #endregion プロパティフィールド
        #region メソッド

        /// <summary>
        /// Laplacian: exp(−d/σ) with d the sum of absolute differences.
        /// </summary>
        double LaplacianKernel([In]double[] v1, [In] double[] v2)
        {//ラプラスカーネル
            double r = 0d;
            // Loops over v1.Length, so v2 must be at least as long as v1.
            for (int i = 0, n = v1.Length; i < n; i++) {
                r += Math.Abs(v1[i] - v2[i]);
            }
            return Math.Exp(-r / sigma_);
        }
        double GaussianKernel([In]double[] v1, [In] double[] v2)
        {
            double r = 0d;
            for (int i = 0, n = v1.Length; i < n; i++) {
                double subtractor = v1[i] - v2[i];
                r += subtractor * subtractor;
            }
            // exp(−r/(2σ²)) with r the squared distance; σ = 1 and r = 2 give exp(−1) ≈ 0.368.
            double denominator = sigma_ * 2 * sigma_;
            return Math.Exp(-r / denominator);
        }
        double LorentzianKernel([In]double[] v1, [In] double[] v2)
        {
            double r = 0d;
            for (int i = 0, n = v1.Length; i < n; i++) {
                double subtractor = v1[i] - v2[i];
                r += subtractor * subtractor;
            }
            // σ / (σ² + r) with r the squared distance, which is 1/σ for identical vectors.
            return sigma_ / (sigma_ * sigma_ + r);
        }
        double SincKernel([In]double[] v1, [In] double[] v2)
        {
            double r = 0d;
            for (int i = 0, n = v1.Length; i < n; i++) {
                r += Math.Abs(v1[i] - v2[i]);
            }
            // With t = π·d/σ and d the absolute-difference sum the result is sin(t)/t; d = 0
            // returns the limit 1 instead of dividing 0 by 0.
            if (r != 0) {
                r = r * Math.PI / sigma_;
                r = Math.Sin(r) / r;
            }
            else
                r = 1d;
            return r;
        }

        /// <summary>
        /// Copies sample dataIndex, which occupies elements p·dataIndex to p·dataIndex + p − 1 of
        /// xList_ (elements 6 and 7 for p = 2 and index 3), into the caller's buffer.
        /// </summary>
        void GetX([In]int dataIndex, [Out] double[] x)
        {
            for (int i = 0, n = p; i < n; i++)
                x[i] = this.xList_[n * dataIndex + i];
        }

        #endregion メソッド

        #region インスタンス化メソッド

        public KernelMethod([In]double[] xList, [In]double[] fList, [In] KernelFunctionType kernelFunction, [In]double sigma, [In]double lambda)
        {
            //フィールドを初期化
            this.xList_ = xList;
            this.fList_ = fList;
            // The weight vector stays null until CalcA succeeds.
            this.a_ = null;
            this.p = xList.Length / fList.Length;
            this.kernelFunction_ = kernelFunction;
            //カーネル関数の種類を設定
            this.KernelFunction = kernelFunction;
            //標準偏差を初期化
            this.sigma_ = sigma;
            //近似誤差項を初期化
            this.lambda_ = lambda;
        }
        public KernelMethod([In]double[] xList, [In]double[] fList)
        {
            //フィールドを初期化
            this.xList_ = xList;
            this.fList_ = fList;
            this.a_ = null;
            // CalcSigma below reads fList_ and p, so both must be set before it runs.
            this.p = xList.Length / fList.Length;
            //カーネル関数の種類を設定
            this.OnKernelFuntion = this.GaussianKernel;
            //標準偏差を初期化
            //正規化係数を算出
            this.sigma_ = this.CalcSigma();
            //近似誤差項を初期化
            this.lambda_ = PrivateDefault.lambda;
        }
        #endregion インスタンス化メソッド

        #region 公開プロパティ

        /// <summary>
        /// 写像入力配列を取得します。
        /// </summary>
        public double[] XList { get { return this.xList_; } }

        /// <summary>
        /// 写像出力配列を取得します。
        /// </summary>
        public double[] FList { get { return this.fList_; } }

        /// <summary>
        /// 重みベクトルを取得します。
        /// </summary>
        public double[] A { get { return this.a_; } }

        /// <summary>
        /// カーネル関数の種類を取得または設定します。
        /// </summary>
        public KernelFunctionType KernelFunction
        {
            get { return this.kernelFunction_; }
            set
            {
                this.kernelFunction_ = value;
                // A value outside the four listed cases updates kernelFunction_ but leaves the
                // previous delegate in place.
                switch (value) {
                    case KernelFunctionType.laplacian: OnKernelFuntion = LaplacianKernel; break;
                    case KernelFunctionType.gaussian: OnKernelFuntion = GaussianKernel; break;
                    case KernelFunctionType.lorentzian: OnKernelFuntion = LorentzianKernel; break;
                    case KernelFunctionType.sinc: OnKernelFuntion = SincKernel; break;
                }
            }
        }

        /// <summary>
        /// カーネル関数の正規化係数を取得または設定します。
        /// </summary>
        public double Sigma
        {
            get { return this.sigma_; }
            set { this.sigma_ = value; }
        }
        public double Lambda
        {
            get { return this.lambda_; }
            set { this.lambda_ = value; }
        }
        #endregion 公開プロパティ
        #region プロパティ方法
        /// <summary>
        /// 標準偏差を計算します。
        /// </summary>
        public double CalcSigma()
        {
            // Root mean squared distance over all n² ordered pairs, self pairs included; one-value
            // samples 0 and 2 give squared distances 0, 4, 4 and 0, so sqrt(8 / 4) ≈ 1.414.
            int n = this.fList_.Length, n2 = this.p;
            double[] nowX = new double[n2];
            double[] x = new double[n2];
            double divident = 0;
            for (int subjectIndex = 0; subjectIndex < n; subjectIndex++) {
                this.GetX(subjectIndex, nowX);
                for (int dataIndex = 0; dataIndex < n; dataIndex++) {
                    this.GetX(dataIndex, x);
                    for (int i = 0, count = this.p; i < count; i++) {
                        double subtractor = nowX[i] - x[i];
                        divident += subtractor * subtractor;
                    }
                }
            }
            // With no targets n is 0 and the result is 0/0, which is NaN.
            return Math.Sqrt(divident / (n * n));
        }
        /// <summary>
        /// 係数ベクトルを計算します。
        /// </summary>
        public double[] CalcA()
        {
            int n = this.fList_.Length, n2 = this.p;
            double[] x = new double[n2];
            double[] y = new double[n2];
            // Matrix in row-major flat form; only j ≥ i is computed and each off-diagonal value is
            // mirrored to [j, i], so each pair is evaluated once.
            double[] k = new double[n * n];
            for (int i = 0; i < n; i++) {
                this.GetX(i, x);
                for (int j = i; j < n; j++) {
                    double kij;
                    if (i == j) {
                        kij = this.OnKernelFuntion(x, x);
                        // Adding lambda to the diagonal regularizes the system; with lambda 0, the
                        // two-argument constructor's default, the plain kernel matrix is solved.
                        kij += this.lambda_;
                        k[n * i + j] = kij;
                    }
                    else {
                        this.GetX(j, y);
                        kij = this.OnKernelFuntion(x, y);
                        k[n * i + j] = kij;
                        k[n * j + i] = kij;
                    }
                }
            }
            //写像出力配列を取得
            double[] vector = this.fList_;
            //連立方程式の定数を設定
            int count = vector.Length;
            double[] b = new double[count];
            // The solver is given a copy of the targets, not fList_ itself.
            Array.Copy(vector, b, count);
            //連立方程式を解く
            double[] r = Algorithm.GaussianElimination(k, b);
            // a_ is assigned before the null check, so a failed solve leaves A null and F unusable
            // until a later CalcA succeeds.
            this.a_ = r;
            if (r == null)
                throw new Common.AoException("9006:Failed to calculate the weight vector");
            else
                return r;
        }
        /// <summary>
        /// 係数ベクトルを計算します。
        /// </summary>
        public double[] CalcA([In]double[] a0, [In]int iterationCount)
        {
            int n = this.fList_.Length, n2 = this.p;
            double[] x = new double[n2];
            double[] y = new double[n2];
            double[] k = new double[n * n];
            for (int i = 0; i < n; i++) {
                this.GetX(i, x);
                for (int j = i; j < n; j++) {
                    double kij;
                    if (i == j) {
                        kij = this.OnKernelFuntion(x, x);
                        kij += this.lambda_;
                        k[n * i + j] = kij;

                    }
                    else {
                        this.GetX(j, y);
                        kij = this.OnKernelFuntion(x, y);
                        k[n * i + j] = kij;
                        k[n * j + i] = kij;
                    }
                }
            }
            //写像出力配列を取得
            double[] vector = this.fList_;
            //連立方程式の定数を設定
            int count = vector.Length;
            double[] b = new double[count];
            Array.Copy(vector, b, count);
            //連立方程式を解く
            double[] r = null;
            // Same matrix as the other overload, handed with the start vector a0 and
            // iterationCount to the conjugate gradient solver.
            r = Algorithm.ConjugateGradientMethod(k, b, a0, iterationCount);
            this.a_ = r;
            if (r == null)
                throw new Common.AoException("9006:Failed to calculate the weight vector");
            else
                return r;
        }
        #endregion //プロパティ方法

        #region 算術演算
        /// <summary>
        /// 任意の値を代入し、答えを取得します。
        /// </summary>
        public double F([In]double[] x)
        {
            double[] a = this.a_;
            // One term a[i]·k(sample i, x) per weight; a_ is null before CalcA, so a.Length then
            // throws.
            int count = a.Length;
            double[] v = new double[p];
            double result = 0;
            for (int i = 0; i < count; i++) {
                this.GetX(i, v);
                double k = this.OnKernelFuntion(v, x);
                result += a[i] * k;
            }
            return result;
        }
        #endregion 算術演算

        private abstract class PrivateDefault
        {
            /// <summary>
            /// Lambda used by the two-argument constructor.
            /// </summary>
            public const double lambda = 0d;
            public KernelFunctionType kernelFunction = KernelFunctionType.gaussian;
        }
    }

}
