/*
 * Solves dense linear systems stored as flat row-major double arrays: Gaussian elimination with
 * partial pivoting in two layouts, plus a Gauss-Jordan inverse. It also fits polynomials by least
 * squares and evaluates them, splits ToSymmetric across asynchronous delegate calls, and minimizes
 * a scalar callback by Newton, quasi-Newton and downhill simplex steps. The solvers also include
 * conjugate and biconjugate gradient iterations. Each elimination routine overwrites its input
 * arrays and returns null when a pivot's magnitude falls below 1E-100. LeastSquares, NewtonMethod
 * and QuasiNewtonMethod all build an augmented or square system and hand it to
 * GaussianElimination, so that null reaches their callers as well.
 */
using DaldeRex;
using System;
using System.Drawing;

namespace Caldafen.SignalProcess
{
    /// <summary>
    /// 一套实用的算法库
    /// </summary>
    public abstract partial class Algorithm
    {
        /// <summary>
        /// 求解高斯消元方程
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static double[] GaussianElimination(double[] a, double[] b)
        {
            // Solves a·x = b, where a is n×n row-major and b has length n. Both arrays are
            // overwritten, so pass copies when the originals are still needed.
            int n = b.Length;
            int k;
            // k is the diagonal index j*(n+1) and row is the start of row j; both advance together
            // with j.
            for (int j = k = 0; j < n; j++, k += n + 1)
            {
                int row = j * n;
                double max = a[k];
                int r = j;
                // Partial pivoting: ind walks down column j from the row below the diagonal,
                // keeping the entry of largest magnitude.
                for (int i = j + 1, ind = k + n; i < n; i++, ind += n)
                {
                    double b2 = a[ind];
                    if (Math.Abs(b2) > Math.Abs(max))
                    {
                        r = i;
                        max = b2;
                    }
                }
                // Rows are swapped only from column j onward, because entries left of the diagonal
                // in rows j and below are never read again.
                if (r != j)
                {
                    if (j < n)
                    {
                        int i = r * n;
                        // ind2 = row - i turns an index in row r into the same column of row j.
                        int ind1 = i + j, ind2 = row - i;
                        for (int q = n - j; 0 < q; q--)
                        {
                            double temp = a[ind1];
                            a[ind1] = a[ind2 + ind1];
                            a[ind2 + ind1] = temp;
                            ind1++;
                        }
                    }
                    double temp2 = b[j];
                    b[j] = b[r];
                    b[r] = temp2;
                }
                double d = a[k];
                // A pivot this small is treated as singular and the whole solve gives null, which
                // QuasiNewtonMethod uses to end its loop.
                if (Math.Abs(d) < 1E-100)
                {
                    return null;
                }
                // Only entries right of the diagonal are divided; the diagonal keeps its value but
                // back substitution treats it as 1.
                if (j + 1 < n)
                {
                    int p = k + 1;
                    for (int q = n - (j + 1); 0 < q; q--)
                    {
                        a[p] = a[p] / d;
                        p++;
                    }
                }
                b[j] = b[j] / d;
                // Eliminates column j from the rows below. Their column-j entries are left as they
                // are, since later passes start at column j+1.
                for (int i = j + 1, t = row + n; i < n; i++, t += n)
                {
                    double c = a[t + j];
                    if (j + 1 < n)
                    {
                        int p = t + j + 1;
                        for (int q = n - (j + 1); 0 < q; q--)
                        {
                            // p + row - t is the same column in pivot row j.
                            a[p] = a[p] - a[p + row - t] * c;
                            p++;
                        }
                    }
                    b[i] = b[i] - b[j] * c;
                }
            }
            double[] x = new double[n];
            // Back substitution needs no division because each row was already scaled by its
            // pivot. Example: a={2,1,1,3}, b={3,5} becomes a={2,0.5,1,2.5}, b={1.5,1.4}, giving
            // x[1]=1.4 and x[0]=1.5−0.5·1.4=0.8.
            for (int j = n - 1; 0 <= j; j--)
            {
                double e = b[j];
                for (int i = n - 1; i > j; i--)
                {
                    e -= a[j * n + i] * x[i];
                }
                x[j] = e;
            }
            return x;
        }
        /// <summary>
        /// 高斯消元法，参数为增广矩阵
        /// </summary>
        /// <param name="ab"></param>
        /// <returns></returns>
        public static double[] GaussianElimination(double[] ab)
        {
            // ab is an n×(n+1) augmented matrix whose last column is the right-hand side, and it
            // is overwritten. n comes from the square root of n(n+1), which lies between n and
            // n+1; for example, a length of 12 gives √12≈3.46, so n=3.
            int n = (int)Math.Sqrt(ab.Length);
            int n_1 = n + 1;
            int k;
            for (int j = k = 0; j < n; j++, k += n_1)
            {
                // k is the start of row j, so j+k is its diagonal entry.
                double max=ab[j+k];
                int r=j;
                for (int i = j+1, ind=k+j+n_1; i < n; i++, ind+=n_1)
                {
                    double b2 = ab[ind];
                    if (Math.Abs(b2) > Math.Abs(max))
                    {
                        r = i;
                        max = b2;
                    }
                }
                // The swap covers n−j+1 entries, from column j through the right-hand column; kind
                // = (j−r)*n_1 shifts an index in row r to row j.
                if (r != j && j <= n)
                {
                    int bp = r * n_1;
                    int h = bp + j;
                    int kind=(j-r)*n_1;
                    for (int q = n - j+1; 0 < q; q--, h++)
                    {
                        double temp=ab[kind + h];
                        ab[kind + h]=ab[h];
                        ab[h]=temp;
                    }
                }
                double d=ab[j+k];
                if (Math.Abs(d) < 1E-100)
                {
                    return null;
                }
                // Divides columns j+1..n of the pivot row, right-hand side included; the diagonal
                // is left for back substitution to treat as 1.
                if (j + 1 <= n)
                {
                    int mind=k+j+1;
                    for (int q=n-j; 0<q; q--, mind++)
                    {
                        ab[mind]=ab[mind]/d;
                    }
                }
                int t;
                for (int i = j+1, ktind=k+n_1; i < n; i++, ktind+=n_1)
                {
                    double c=ab[ktind+j];
                    if (j+1 <= n)
                    {
                        t=ktind+j+1;
                        for (int q=n-j; 0<q; q--, t++)
                        {
                            // k - ktind + t maps t in row i onto the same column of pivot row j,
                            // so the right-hand column is updated with the coefficients.
                            ab[t]=ab[t]-ab[k-ktind+t]*c;
                        }
                    }
                }
            }
            double[] x = new double[n];
            // ij starts at the last row, (n+1)(n−1), and ab[ij+n] is that row's right-hand value.
            for (int j = n-1,ij=(n+1)*(n-1); 0 <= j; j--,ij-=n_1)
            {
                double e = ab[ij+n];
                for (int i = n-1; i > j; i--)
                {
                    e -= ab[ij+i]*x[i];
                }
                x[j] = e;
            }
            return x;
        }
        /// <summary>
        /// Gauss-Jordan求逆矩阵
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        public static double[] GaussianJordan(double[] a)
        {
            // Returns the inverse of the n×n matrix a in a new array; a itself is overwritten. b
            // starts as the identity and receives every row operation applied to a.
            int n = (int)Math.Sqrt(a.Length);
            double[]b=new double[n*n];
            for (int ind = 0, j = n; 0 < j; ind += n + 1, --j)
            {
                b[ind] = 1;
            }
            int r;
            // i counts pivots from 1, so the pivot row is i−1, r is its start and t its diagonal
            // index.
            for (int i = 1, t = r = 0; i - 1 < n; ++i, r += n, t += n + 1)
            {
                double p = a[t];
                int m = i - 1;
                int h = i;
                if (i < n)
                {
                    // pind walks column i−1 from row i downward, and h tracks the row number of
                    // each entry checked.
                    int pind = i - 1 + r + n;
                    for (int l = n - i; 0 < l; l--, pind += n)
                    {
                        if (Math.Abs(a[pind]) > Math.Abs(p))
                        {
                            m = h;
                            p = a[pind];
                        }
                        ++h;
                    }
                    if (m != i - 1)
                    {
                        if (i - 1 < n)
                        {
                            int ind1 = m * n;
                            int g = ind1 + (i - 1);
                            int ind2 = r - ind1;
                            // In a only columns i−1 onward are swapped; in b the whole row is
                            // swapped, since every column of the inverse is live.
                            for (int l = n - i + 1; 0 < l; l--)
                            {
                                double f = a[g + ind2];
                                a[g + ind2] = a[g];
                                a[g] = f;
                                g++;
                            }
                        }
                        int d = m * n;
                        int ind = d;
                        int ind3 = r - d;
                        for (int l = n; 0 < l; l--)
                        {
                            double k = b[ind + ind3];
                            b[ind + ind3] = b[ind];
                            b[ind] = k;
                            ind++;
                        }
                    }
                }
                // The pivot is read again after the swap so that it comes from the new row i−1.
                p = a[t];
                if (Math.Abs(p) < 1E-100)
                {
                    return null;
                }
                if (i < n)
                {
                    int ind1 = r + i;
                    int l = n - i;
                    while (0 < l)
                    {
                        a[ind1] = a[ind1] / p;
                        ind1++;
                        l--;
                    }
                }
                int q = r;
                // b's pivot row is divided across all n columns, while a is divided only to the
                // right of its diagonal.
                for (int l = n; 0 < l; l--)
                {
                    b[q] = b[q] / p;
                    q++;
                }
                if (i < n)
                {
                    int e = r + n;
                    int o = -n;
                    // c is the offset from the current row e back to pivot row r. Because c moves
                    // by −n each time e moves by +n, it keeps pointing at row r.
                    int c = r - e;
                    for (int w = n - i; 0 < w; w--, e += n, c += o)
                    {
                        double u = a[e + (i - 1)];
                        int ind1 = e + i;
                        int l = n - i;
                        while (0 < l)
                        {
                            a[ind1] = a[ind1] - a[c + ind1] * u;
                            ind1++;
                            l--;
                        }
                        int ind = e;
                        l = n;
                        while (0 < l)
                        {
                            b[ind] = b[ind] - b[ind + c] * u;
                            ind++;
                            l--;
                        }
                    }
                }
            }
            // The backward phase goes from column n−1 down to 1 and removes column i+1 from every
            // row k ≤ i of b. Only a's upper triangle is read here, and this phase never changes
            // it. Example: a={1,2,3,4} pivots on row 1, and the phases give b={−2,1,1.5,−0.5}.
            for (int i = n - 2, ci = i + 1, j = i * n, td = -n; 0 <= i; i--, j += td, ci--)
            {
                int k = i;
                if (0 <= i)
                {
                    int s = j, cd = -n;
                    while (0 <= k)
                    {
                        // sd = j − s + n makes u + w land in row i+1 of b, the row already
                        // finished.
                        int sd = j - s + n;
                        double h = a[ci + s];
                        if (0 < n)
                        {
                            int w = s;
                            int u = sd;
                            int l = n;
                            while (0 < l)
                            {
                                b[w] = b[w] - b[u + w] * h;
                                w++;
                                l--;
                            }
                        }
                        k--;
                        s += cd;
                    }
                }
            }
            //Result matrix returned
            return b; 
        }
        /// <summary>
        /// 最小二乘拟合算法。
        /// </summary>
        /// <param name="xSeries">自变量数据组。</param>
        /// <param name="ySeries">因变量数据组。</param>
        /// <param name="degree">方程次数。</param>
        /// <returns>
        /// 结果数据为方程中各成员的系数。
        /// 比如： 
        /// Algorithm.LeastSquares(new double[] {1,2,3,4,5,6}, new double[] {1,4,9,16,25,36}, 2);
        /// 函数调用返回 
        /// {1,0,0}
        /// 表示最终拟合出方程为 y=x^2.
        /// </returns>
        /// <exception cref="NullReferenceException"/>
        /// <exception cref="IndexOutOfRangeException"/>
        public static double[] LeastSquares(double[] xSeries, double[] ySeries, int degree)
        {
            int k;
            int n;
            int m;
            int j;
            int i;
            double sum;
            int p;
            int ind;
            int t;
            int q;
            // k = degree+1 unknowns, so s_k is a k×(k+1) augmented normal-equation matrix.
            k = degree + 1;
            int ab_w = k + 1;
            int ab_size = ab_w * k;
            double[] x_c, y_c, ab, s_k;
            s_k = new double[ab_size];
            x_c = new double[n = xSeries.Length];
            y_c = new double[n];
            // ab here holds the power sums Σx^0 through Σx^(2·degree), and m = 2·degree is its
            // last index.
            ab = new double[(m = k + (j = k - 1) - 1) + 1];
            for (i = 0; i < n; i++)
            {
                x_c[i] = xSeries[i];
                y_c[i] = ySeries[i];
            }
            ab[0] = n;
            // x_c holds x^j at the start of pass j and is then multiplied by x once more, so each
            // pass costs one multiply per point.
            for (j = 1; j <= m; j++)
            {
                sum = 0;
                for (i = 0; i < n; i++)
                {
                    double a = x_c[i];
                    sum += a;
                    x_c[i] = xSeries[i] * a;
                }
                ab[j] = sum;
            }
            // Row r gets the sums Σx^(2d−r) down to Σx^(d−r), where d is the degree. Right-hand
            // sides are written from the last row upward, with Σy in the last row and Σxy above
            // it. The unknowns therefore run from the x^degree coefficient down to the constant.
            // Example: x={1,2,3} with degree 1 gives ab={3,6,14} and rows [14,6|Σxy] and [6,3|Σy].
            for (q = 0, ind = -ab_w, t = ab_size - 1, p = m, j = k; j != 0; j--)
            {
                for (i = 0, m = p; i < k; i++, m--)
                {
                    s_k[q + i] = ab[m];
                }
                sum = 0;
                for (i = 0; i < n; i++)
                {
                    double a = y_c[i];
                    sum += a;
                    y_c[i] = xSeries[i] * a;
                }
                s_k[t] = sum;
                q += ab_w;
                t += ind;
                p--;
            }
            // The coefficients come back in descending powers, the order CalcPolynomial expects.
            // The result is null if a pivot falls under the elimination threshold.
            return GaussianElimination(s_k);
        }
        /// <summary>
        /// 最小二乘拟合算法。
        /// </summary>
        /// <param name="dataSeries">数据序列。</param>
        /// <param name="degree">拟合方程的阶次。</param>
        /// <returns>
        /// 结果数据为拟合出的方程中各成员的系数。
        /// </returns>
        /// <exception cref="NullReferenceException"/>
        public static double[] LeastSquares(PointD[] dataSeries, int degree)
        {
            int k = degree + 1;
            int n, m, j, i;
            double[] y_c, x_c;
            // m2 holds 2·degree here but is reused below as the index of the current right-hand
            // entry.
            int m2 = (int)(k + (m = k - 1) - 1);
            double sum;
            int p, t, ind, q;
            int ab_w = k + 1;
            int ab_size = ab_w * k;
            double[] s_k = new double[ab_size], ab;
            y_c = new double[n = dataSeries.Length];
            x_c = new double[n];
            // There are 2·degree+1 power sums, with m = degree at this point.
            ab = new double[m + k];
            for (i = 0; i < n; i++)
            {
                x_c[i] = dataSeries[i].X;
                y_c[i] = dataSeries[i].Y;
            }
            ab[0] = n;
            // m is reset to 2·degree, the highest power sum needed.
            for (j = 1, m = (int)(k + m - 1); j <= m; j++)
            {
                sum = 0;
                for (i = 0; i < n; i++)
                {
                    sum += x_c[i];
                    x_c[i] = dataSeries[i].X * x_c[i];
                }
                ab[j] = sum;
            }
            // This builds the same descending-power layout as the array overload, starting with
            // row 0 and the last row's right-hand side.
            for (q = 0, j = k, ind = -ab_w, p = m, m2 = ab_size - 1; 0 < j; j--)
            {
                for (i = 0, t = p; i < k; i++, t--)
                {
                    s_k[q + i] = ab[t];
                }
                sum = 0;
                for (i = 0; i < n; i++)
                {
                    sum += y_c[i];
                    y_c[i] = dataSeries[i].X * y_c[i];
                }
                s_k[m2] = sum;
                q += ab_w;
                m2 += ind;
                p--;
            }
            return GaussianElimination(s_k);
        }
        /// <summary>
        /// 计算多项式。
        /// </summary>
        /// <param name="coefficientList">多项式系数列表，自左向右系数依次降幂排序，第一个系数为首次。</param>
        /// <param name="x">计算量。</param>
        /// <returns>结果。</returns>
        public static double CalcPolynomial(double[] coefficientList, double x)
        {
            int i;
            // Horner evaluation with the coefficients in descending powers. Example: {1,0,0} at
            // x=3 gives 1, then 3, then 9. An empty list throws on coefficientList[0].
            double sum = coefficientList[0];
            for (i = 1; i < coefficientList.Length; i++)
            {
                sum = coefficientList[i] + sum * x;
            }
            return sum;
        }
        /// <summary>
        /// 方阵化。若为 m*m 矩阵 x , 则返回 x'*x （'代表转置 ）的矩阵。
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static double[] ToSymmetric(double[] a, double[] b)
        {
            // The integer division sets temp, and result has temp·(temp+1) elements. When a is
            // shorter than b, temp is 0, no task starts and an empty array is returned.
            int temp = a.Length / b.Length;
            int t;
            double[] result = new double[(temp + 1) * temp];
            // The task count is capped by parallelTaskCount and never exceeds temp.
            if (temp > Algorithm.parallelTaskCount)
            {
                t = Algorithm.parallelTaskCount;
            }
            else
            {
                t = temp;
            }
            IAsyncResult[] ars = new IAsyncResult[t];
            int i;
            for (int ind = i = 0; i < t; i++)
            {
                int et;
                int bt;
                // CalcParallelTaskIndex gives task i its begin index bt and returns its end index
                // et within 0..temp.
                et = General.CalcParallelTaskIndex(t, temp, i, out bt);
                // Every call writes into the same result array.
                ars[ind++] = Algorithm.OnToSymmetricInIsolation.BeginInvoke(a, b, result, bt, et, null, null);
            }
            // EndInvoke blocks until each call is done and rethrows any exception from it, so
            // result is complete before it is returned.
            for (i = 0; i < t; i++)
            {
                Algorithm.OnToSymmetricInIsolation.EndInvoke(ars[i]);
            }
            return result;
        }
        /// <summary>
        /// 方阵化。若为 m*m 矩阵 x , 则返回 x'*x （'代表转置 ）的矩阵。
        /// </summary>
        /// <param name="ab"></param>
        /// <param name="abSize"></param>
        /// <returns></returns>
        public static double[] ToSymmetric(double[] ab, Size abSize)
        {
            int t;
            int i;
            // temp is one less than abSize.Width, and result is sized temp·(temp+1), the same
            // shape as the other overload.
            int temp = abSize.Width - 1;
            int j;
            double[] result = new double[(temp + 1) * temp];
            if (temp > Algorithm.parallelTaskCount)
            {
                t = Algorithm.parallelTaskCount;
            }
            else
            {
                t = temp;
            }
            IAsyncResult[] ars = new IAsyncResult[t];
            for (int ind = i = 0; i < t; i++)
            {
                int et;
                int bt;
                et = General.CalcParallelTaskIndex(t, temp, i, out bt);
                ars[ind++] = Algorithm.OnToSymmetric.BeginInvoke(ab, abSize, result, bt, et, null, null);
            }
            for (j = 0; j < t; j++)
            {
                Algorithm.OnToSymmetric.EndInvoke(ars[j]);
            }
            return result;
        }
        /// <summary>
        /// 牛顿法。
        /// </summary>
        /// <param name="x0">各变元的初值列表。</param>
        /// <param name="dx">各变元的误差。</param>
        /// <param name="iterationCount">迭代次数。</param>
        /// <param name="OnJ">Jacobi矩阵。</param>
        /// <returns>最终变元值。</returns>
        public static double[] NewtonMethod(double[] x0, double[] dx, int iterationCount, JEventHandler OnJ)
        {
            // Newton iteration on the scalar OnJ, with the gradient and Hessian both estimated by
            // finite differences. x0 is copied, never changed.
            int n = x0.Length;
            int col = n + 1;
            double[] x = new double[n];
            int i;
            double[] matrA;
            int iterations;
            for (i = 0; i < n; i++)
            {
                x[i] = x0[i];
            }
            // matrA is the n×(n+1) augmented system [Hessian | −gradient]. Every entry is
            // rewritten each iteration, so its destruction by GaussianElimination causes no harm.
            matrA = new double[col * n];
            double[] f = new double[5], xs, dxd;
            int j;
            int ind;
            int q;
            double[] ev;
            xs = new double[n];
            dxd = new double[3];
            ev = new double[n];
            double[] xv, xf;
            xv = new double[n];
            xf = new double[3];
            for (iterations = 0; iterations < iterationCount; iterations++)
            {
                int k;
                for (j = 0, k = 0; j < n; j++, k += col)
                {
                    for (q = 0; q < n; q++)
                    {
                        xs[q] = x[q];
                    }
                    double x0j = x[j];
                    double dxj = dx[j];
                    double dx05 = dxj * 0.5d;
                    // Five samples of variable j, at offsets −dx, −dx/2, 0, +dx/2 and +dx; f[2] is
                    // the value at x itself.
                    for (q = 0; q < 5; q++)
                    {
                        xs[j] = (q - 2) * dx05 + x0j;
                        f[q] = OnJ(xs);
                    }
                    double f21 = f[1];
                    double f23 = f[3];
                    // This is a central difference between f[1] and f[3], which are dx_j apart,
                    // negated to form the right-hand side.
                    double value = -(f23 - f21) / dxj;
                    matrA[k + col - 1] = value;
                    double f22 = f[2];
                    // A second difference with step dx_j over f[0], f[2] and f[4]. Example:
                    // f=(x−3)², x=0, dx=0.1 gives gradient −6 and Hessian 2, so one step lands on
                    // x=3.
                    matrA[k + j] = ((f[4] - f22) / dxj - (f22 - f[0]) / dxj) / dxj;
                    // Off-diagonal terms are computed for i>j only; ind walks column j down rows
                    // i.
                    for (i = j + 1, ind = k + col + j; i < n; i++, ind += col)
                    {
                        int ki;
                        ki = 0;
                        while (ki < n)
                        {
                            double temp = x[ki];
                            ev[ki] = temp;
                            xv[ki] = temp;
                            ki++;
                        }
                        double xi = x[i];
                        double dxi = dx[i];
                        double dxi05 = dxi * 0.5d;
                        // ev and xv place variable i at −dx_i/2 and +dx_i/2, and the loop sets
                        // variable j to ±dx_j/2, skipping q=1, to sample four corners.
                        ev[i] = xi - dxi05;
                        xv[i] = dxi05 + xi;
                        q = 0;
                        while (q < 3)
                        {
                            if (q != 1)
                            {
                                double temp = (q - 1) * dx05 + x0j;
                                ev[j] = temp;
                                xv[j] = temp;
                                dxd[q] = OnJ(ev);
                                xf[q] = OnJ(xv);
                            }
                            q++;
                        }
                        // The mixed partial is written at both (j,i) and (i,j), keeping the
                        // Hessian symmetric.
                        double fj = ((xf[2] - xf[0]) / dxj - (dxd[2] - dxd[0]) / dxj) / dxi;
                        matrA[k + i] = fj;
                        matrA[ind] = fj;
                    }
                }
                // Solves H·δ = −g, then adds δ to x. A null here ends the method with null.
                double[] ndx = GaussianElimination(matrA);
                if (ndx == null)
                {
                    return null;
                }
                for (j = 0; j < n; j++)
                {
                    x[j] = ndx[j] + x[j];
                }
            }
            return x;
        }
        /// <summary>
        /// 拟牛顿法的简化算法。
        /// </summary>
        /// <param name="x0">初始变元值列表。</param>
        /// <param name="dx">极小增量值列表。</param>
        /// <param name="iterationCount">迭代最大次数。</param>
        /// <param name="OnJ">  </param>
        /// <returns></returns>
        public static double[] QuasiNewtonMethod(double[] x0, double[] dx, int iterationCount, JEventHandler OnJ)
        {
            int n, i, j;
            // x0 is copied, and B, the Hessian approximation, starts as the identity.
            int m = x0.Length;
            double sum;
            double[] f = new double[5];
            double[] B;
            double[] grad;
            double[] x = new double[m];
            for (i = 0; i < m; i++)
            {
                x[i] = x0[i];
            }
            int k = m * m;
            double pc;
            double[] B_1 = new double[k];
            double[] grad1;
            double[] s, xt, yk;
            B = new double[k];
            Array.Clear(B, 0, B.Length);
            for (i = 0, j = m; 0 < j; i += m + 1, --j)
            {
                B[i] = 1;
            }
            grad1 = new double[m];
            s = new double[m];
            xt = new double[m];
            yk = new double[m];
            // The initial gradient is a central difference from f[1] and f[3], whose points are
            // dx_n apart.
            for (n = 0; n < m; n++)
            {
                Array.Copy(x, xt, m);
                double x0n = x[n];
                double dxn = dx[n];
                double dx05=dxn*0.5;
                for (i = 0; i < 5; i++)
                {
                    xt[n] = (i - 2) * dx05 + x0n;
                    f[i] = OnJ(xt);
                }
                grad1[n] = (f[3] - f[1]) / dxn;
            }
            int iterations = 0;
            // B is copied into B_1 because GaussianElimination overwrites its matrix, and B is
            // still needed for the update.
            Array.Copy(B, B_1, B.Length);
            // The search direction p solves B·p = −gradient.
            double[] p = GaussianElimination(B_1, MultiplyConstant(grad1, -1));
            while (p != null)
            {
                for (i = 0; i < m; i++)
                {
                    // Each step moves 0.8 of the way along p.
                    s[i] = p[i] * 0.8d;
                    x[i] = s[i] + x[i];
                }
                // The count is checked after the step, so iterationCount 0 still moves x once and
                // N allows N+1 steps.
                if (iterations >= iterationCount)
                {
                    return x;
                }
                for (n = 0, j = m; n < m; n++)
                {
                    Array.Copy(x, xt, m);
                    double xn = x[n];
                    double dxn = dx[n];
                    double dxnh= dxn * 0.5d;
                    for (i = 0; i < 5; i++)
                    {
                        xt[n] = (i - 2) * dxnh + xn;
                        f[i] = OnJ(xt);
                    }
                    pc = (f[3] - f[1]) / dxn;
                    // yk is the change in gradient since the last step; grad1 then takes the new
                    // gradient.
                    yk[n] = pc - grad1[n];
                    grad1[n] = pc;
                }
                Size size = new Size(1, m);
                Size size2 = new Size(m, m);
                // grad is reused to hold B·s.
                grad = Multiply(B, size2, s, size);
                Size size3 = new Size(m, 1);
                Size size4 = new Size(1, m);
                double[] mult = Multiply(grad, size4, grad, size3);
                sum = InnerProduct(s, grad);
                Size size5 = new Size(m, 1);
                Size size6 = new Size(1, m);
                double[] mult2 = Multiply(yk, size6, yk, size5);
                double sum2 = InnerProduct(s, yk);
                // B becomes B − (Bs)(Bs)ᵀ/(sᵀBs) + y yᵀ/(sᵀy), the BFGS update form.
                B = Add(Subtract(B, DivideConstant(mult, sum)), DivideConstant(mult2, sum2));
                GC.Collect();
                iterations++;
                Array.Copy(B, B_1, B.Length);
                // A null solve stops the loop, and the method then returns null instead of x.
                p = GaussianElimination(B_1, MultiplyConstant(grad1, -1));
            }
            return null;
        }
        /// <summary>
        /// 重心。
        /// </summary>
        /// <param name="vertexes">顶点列表。</param>
        /// <returns>最终结果。</returns>
        public static double[] GravityCenter(double[][] vertexes)
        {
            double[] result;
            int i, j;
            // Averages the vertices coordinate by coordinate, using the first vertex's length.
            // Example: (0,0), (2,0) and (1,3) give (1,1).
            int m = vertexes.Length;
            int n = vertexes[0].Length;
            result = new double[n];
            Array.Clear(result, 0, result.Length);
            for (i = 0; i < m; i++)
            {
                for (j = 0; j < n; j++)
                {
                    result[j] += vertexes[i][j];
                }
            }
            for (i = 0; i < n; i++)
            {
                result[i] = result[i] / (double)m;
            }
            return result;
        }
        /// <summary>
        /// 单纯性快速下坡法（多方向快速下坡法）。
        /// </summary>
        /// <param name="x0List">初值向量。Item[0]为相应初值，Item[1]为方向。</param>
        /// <param name="OnJ">Jacobi矩阵。</param>
        /// <param name="iterationCount">最大迭代次数。</param>
        /// <returns>最终出参列表。</returns>
        public static double[] DownhillSimplexMethod(double[][] x0List, JEventHandler OnJ, int iterationCount)
        {
            double[][] xList;
            int i, j, k;
            double[] j0List;
            // There are m vertices of n coordinates each. They are copied, so the working simplex
            // shares no arrays with x0List.
            int m = x0List.Length;
            double j2;
            int[] index;
            int ib, ig, iw;
            double[] xr;
            double jc, je, jf;
            double[] xcend;
            int itc = 0;
            int n = x0List[0].Length;
            xList = new double[m][];
            for (j = 0; j < m; j++)
            {
                var x0xy = x0List[j];
                double[] x0x;
                xList[j] = x0x = new double[n];
                for (k = 0; k < n; k++)
                {
                    x0x[k] = x0xy[k];
                }
            }
            j0List = new double[m];
            for (j = 0; j < m; j++)
            {
                j0List[j] = OnJ(xList[j]);
            }
            // Only three indices from EvaluateSimplexOrder are used. The vertex at index[2] is the
            // one replaced, and the one at index[0] is returned.
            index = EvaluateSimplexOrder(j0List);
            iw = index[2];
            ig = index[1];
            ib = index[0];
            xr = xList[iw];
            double[] xl = xList[ib];
            while (itc < iterationCount)
            {
                jf = j0List[iw];
                je = j0List[ig];
                j2 = j0List[ib];
                // The loop breaks when 2|jf − j2| divided by |j2 + jf| exceeds 1E12.
                double jd = Math.Abs(jf - j2);
                double v = jd * 2;
                double vd = Math.Abs(j2 + jf);
                if (v / vd > 1E12)
                {
                    break;
                }
                // The centroid covers every vertex except the one at iw.
                double[][] p = new double[m - 1][];
                for (i = j = 0; j < xList.Length; j++)
                {
                    if (j != iw)
                    {
                        p[i++] = xList[j];
                    }
                }
                xcend = GravityCenter(p);
                double[] xhalf = SimplexReflection(xr, xcend);
                jc = OnJ(xhalf);
                // A reflected value below j2 tries an expansion and keeps whichever of the two
                // scores lower.
                if (jc < j2)
                {
                    double[] xext = SimplexExpanding(xhalf, xcend);
                    double js = OnJ(xext);
                    if (js < jc)
                    {
                        xList[iw] = xext;
                        j0List[iw] = js;
                    }
                    else
                    {
                        xList[iw] = xhalf;
                        j0List[iw] = jc;
                    }
                }
                else if (je < jc && jc < jf)
                {
                    double[] xshrink = SimplexShrinking(xhalf, xcend);
                    double jsh = OnJ(xshrink);
                    if (jsh < jc)
                    {
                        xList[iw] = xshrink;
                        j0List[iw] = jsh;
                    }
                    else
                    {
                        // SimplexDeflate runs with ib, and then every vertex is evaluated again,
                        // since its values are no longer known to hold.
                        SimplexDeflate(ib, xList);
                        for (i = 0; i < m; i++)
                        {
                            j0List[i] = OnJ(xList[i]);
                        }
                    }
                }
                else if (jf <= jc)
                {
                    // If the reflection is no better than jf, the current iw vertex is shrunk
                    // toward the centroid instead.
                    double[] xshrink = SimplexShrinking(xr, xcend);
                    double jsh = OnJ(xshrink);
                    if (jsh < jf)
                    {
                        xList[iw] = xshrink;
                        j0List[iw] = jsh;
                    }
                    else
                    {
                        SimplexDeflate(ib, xList);
                        for (i = 0; i < m; i++)
                        {
                            j0List[i] = OnJ(xList[i]);
                        }
                    }
                }
                else
                {
                    // Otherwise the reflection replaces the iw vertex as it is.
                    xList[iw] = xhalf;
                    j0List[iw] = jc;
                }
                itc++;
                index = EvaluateSimplexOrder(j0List);
                iw = index[2];
                ig = index[1];
                ib = index[0];
                xr = xList[iw];
                xl = xList[ib];
            }
            // Returns the vertex that sits at index[0] after the final reordering. It is one of
            // the working arrays, not a copy.
            return xl;
        }
        /// <summary>
        /// 共轭梯度法。
        /// </summary>
        /// <param name="b">b'A。</param>
        /// <param name="x0">初始值向量。</param>
        /// <param name="iterationCount">迭代次数。</param>
        /// <returns>最终出参。</returns>
        public static double[] ConjugateGradientMethod(double[] b, double[] x0, AxEventHandler OnAxHandler, int iterationCount)
        {
            double[] r, p, Ax, x, Ap;
            double n, d;
            int i;
            double betk;
            // OnAxHandler supplies A·v. The first step is a steepest-descent move along the
            // residual r = b − A·x0.
            double[] tAx = OnAxHandler(x0);
            r = Subtract(b, tAx);
            GC.Collect();
            Ax = OnAxHandler(r);
            p = r;
            d = InnerProduct(r, r);
            n = d / InnerProduct(r, Ax);
            x = Add(x0, n, r);
            r = Add(r, -n, Ax);
            // iterationCount values of 0 or 1 still run that first step.
            if (iterationCount > 1)
            {
                for (i = 1; i < iterationCount; i++)
                {
                    // β is the new r·r over the previous d, scaled by 0.99. It must be computed
                    // before d is updated two lines below.
                    betk = InnerProduct(r, r) / d * 0.99;
                    p = Add(r, betk, p);
                    GC.Collect();
                    Ap = OnAxHandler(p);
                    d = InnerProduct(r, r);
                    // The step length is r·r / (p·Ap), and x and r then move along p and Ap.
                    n = d / InnerProduct(p, Ap);
                    x = Add(x, n, p);
                    r = Add(r, -n, Ap);
                }
            }
            return x;
        }
        /// <summary>
        /// 共轭梯度法。
        /// </summary>
        /// <param name="x0">初始值向量。</param>
        /// <param name="iterationCount">迭代次数。</param>
        /// <returns>最终出参。</returns>
        public static double[] ConjugateGradientMethod(double[] a, double[] b, double[] x0, int iterationCount)
        {
            // The same iteration as the handler overload, with A·v computed by MultiplyVector on
            // the matrix a.
            double[] r, x, Ax, p, Ap;
            double n, d;
            int i;
            double betk;
            double[] tAx = MultiplyVector(a, x0);
            r = Subtract(b, tAx);
            p = r;
            GC.Collect();
            Ax = MultiplyVector(a, r);
            d = InnerProduct(r, r);
            n = d / InnerProduct(r, Ax);
            x = Add(x0, n, r);
            r = Add(r, -n, Ax);
            if (iterationCount > 1)
            {
                for (i = 1; i < iterationCount; i++)
                {
                    // The new r·r over the previous d, scaled by 0.99, is taken before d is
                    // refreshed.
                    betk = InnerProduct(r, r) / d * 0.99;
                    p = Add(r, betk, p);
                    GC.Collect();
                    Ap = MultiplyVector(a, p);
                    d = InnerProduct(r, r);
                    n = d / InnerProduct(p, Ap);
                    x = Add(x, n, p);
                    r = Add(r, -n, Ap);
                }
            }
            return x;
        }
        /// <summary>
        /// 双共轭梯度法。
        /// </summary>
        /// <param name="b">b'A。</param>
        /// <param name="x0">初始值向量。</param>
        /// <param name="iterationCount">迭代次数。</param>
        /// <returns>结果。</returns>
        public static double[] BiconjugateGradientMethod(double[] b, double[] x0, AxEventHandler OnAxHandler, AxEventHandler OnATxHandler, int iterationCount)
        {
            double[] r, rt, Ax, x, p, pt, ATxr;
            double n, d, alpha;
            int i;
            double betk;
            int j;
            // OnAxHandler gives A·v and OnATxHandler gives Aᵀ·v. r is the residual and p the
            // shadow residual, copied element by element from r.
            double[] tAx = OnAxHandler(x0);
            r = Subtract(b, tAx);
            rt = r;
            j = r.Length;
            p = new double[j];
            for (i = 0; i < r.Length; i++)
            {
                p[i] = r[i];
            }
            // pt and rt start out sharing the arrays of p and r.
            pt = p;
            GC.Collect();
            Ax = OnAxHandler(r);
            n = InnerProduct(r, p);
            d = n / InnerProduct(p, Ax);
            x = Add(x0, d, r);
            alpha = -d;
            // r moves by −d·A·r, and p by −d·Aᵀ·p.
            r = Add(r, alpha, Ax);
            ATxr = OnATxHandler(p);
            p = Add(p, alpha, ATxr);
            if (iterationCount > 1)
            {
                for (i = 1; i < iterationCount; i++)
                {
                    // β is the new r·p over the previous n, scaled by 0.5. rt and pt are then the
                    // search directions for r and p.
                    betk = InnerProduct(r, p) / n * 0.5;
                    rt = Add(r, betk, rt);
                    pt = Add(p, betk, pt);
                    GC.Collect();
                    Ax = OnAxHandler(rt);
                    n = InnerProduct(r, p);
                    // The step length is r·p / (pt·A·rt), and x moves along rt by that amount.
                    d = n / InnerProduct(pt, Ax);
                    x = Add(x, d, rt);
                    alpha = -d;
                    r = Add(r, alpha, Ax);
                    ATxr = OnATxHandler(pt);
                    p = Add(p, alpha, ATxr);
                }
            }
            return x;
        }
    }
}
