/*
 * Provides the dense linear algebra behind a principal component analysis, working on square
 * matrices stored row by row in flat double arrays whose side is taken as the integer square root
 * of the array length. PrincipalComponentAnalysis takes the unbiased covariance matrix and reduces
 * it with AsymmetricHouseholderTransformation. It then reads eigenvalues from the diagonal left by
 * QrAlgorithm and solves one unit eigenvector per eigenvalue in EigenVectorFromLambda. Those
 * vectors feed CalculatePcDataTable for projection and Whitening for rescaled output, while
 * NormalizeDataTable and RestoreDataTable scale rows and undo that scaling. All methods are static
 * and keep no state between calls; array results are newly allocated, except that Normalize
 * rescales its argument in place and several methods also fill caller-supplied output arrays.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using DaldeRex;

namespace Caldafen.SignalProcess
{
    public abstract partial class Algorithm
    {
        /// <summary>
        /// 豪斯霍尔德（Householder）变换，将原始矩阵对称化
        /// </summary>
        /// <param name="a">原始一维数组。</param>
        /// <returns>对称化的一维数组。</returns>
        public static double[] HouseholderTransformation( [In] double[] a )
        {
            // 计算原始矩阵的行数和列数（数据矩阵的行数为维数）。
            int nRoll = ( int ) Math.Sqrt( a.Length );
            // Reduces a symmetric matrix to tridiagonal form with n-2 Householder reflections H =
            // I - 2vvᵀ, each applied as H·A·H so the eigenvalues are kept. The rank-two update
            // below equals H·A·H only when A is symmetric, since it computes the upper triangle of
            // the trailing block and mirrors it.
            int m;
            // 用于存储变换后的一维数组
            double[] aa;
            // 复制原始矩阵 
            int n = a.Length;
            aa = new double[n];
            // The work is done on a copy, so the caller's array keeps its values.
            Array.Copy( a , aa , n );
            // 按行初始化
            double sum;
            // v holds the unit reflector vector, p holds A·v over the trailing block, and u holds
            // 2(p - (pᵀv)v), the vector of the rank-two update.
            double[] u = new double[nRoll];
            double[] v = new double[nRoll];
            double[] p = new double[nRoll];

            for ( int i = 0 ; i < nRoll ; i++ )
            {
                p[i] = 0;
                u[i] = 0;
                v[i] = 0;
            }

            // With a side of 2 or less the matrix is already tridiagonal, so the copy is returned
            // unchanged.
            if ( nRoll > 2 ) // 列数大于二时，才需要变换。
            {
                // Step k clears column k-1 below the subdiagonal, that is rows k+1 to n-1; p4 is
                // k·n, the start of row k, and the last step is k = n-2.
                for ( int k = 1 , p4 = nRoll ; k < nRoll - 1 ; k++ , p4 += nRoll )
                {
                    double s = 0d;
                    if ( k < nRoll )
                    {
                        // p1 starts at element (k, k-1) and walks down column k-1 in strides of n,
                        // summing the squares of the n-k entries that the reflection acts on.
                        for ( int p1 = k + p4 - 1 , p2 = nRoll - k ; p2 > 0 ; p2-- , p1 += nRoll )
                        {
                            s += aa[p1] * aa[p1];
                        }
                    }
                    // p3 indexes element (k, k-1), the only entry of the column that survives the
                    // reflection.
                    int p3 = k - 1 + p4;
                    int nPositive;
                    if ( aa[p3] >= 0 )
                    {
                        nPositive = 1;
                    }
                    else
                    {
                        nPositive = -1;
                    }
                    // s takes the sign opposite to element (k, k-1), so s - aa[p3] never cancels;
                    // with entries 3 and 4 below the diagonal, s = -5.
                    s = Math.Sqrt( s ) * ( -nPositive );
                    // c² = 2s² - 2s·aa[p3], which makes v a unit vector: with entries 3 and 4, c =
                    // √80 and v = (8, 4)/√80, whose squares sum to 80/80 = 1.
                    double c = Math.Sqrt( ( s - aa[p3] ) * ( s * 2 ) );
                    // c is near zero only when the whole column segment is near zero, so there is
                    // nothing to reflect and the step is skipped.
                    if ( Math.Abs( c ) < 1E-14 ) continue;
                    v[k] = ( aa[p3] - s ) / c;
                    for ( int i = k + 1 ; i < nRoll ; i++ )
                    {
                        v[i] = aa[k - 1 + i * nRoll] / c;
                    }
                    p[k - 1] = c * 0.5d;
                    // p = A·v restricted to rows and columns k to n-1, the only block the
                    // reflection changes.
                    for ( int i = k ; i < nRoll ; i++ )  // 一
                    {
                        p[i] = 0;
                        for ( int j = k ; j < nRoll ; j++ )  // 二：计算P
                        {
                            p[i] = aa[i * nRoll + j] * v[j] + p[i];
                        }
                    }

                    sum = 0;

                    for ( int j = k ; j < nRoll ; j++ ) sum = p[j] * v[j] + sum;
                    u[k - 1] = p[k - 1] * 2;
                    // With u = 2(p - (pᵀv)v) and unit v, H·A·H on the trailing block equals A -
                    // v·uᵀ - u·vᵀ for symmetric A.
                    for ( int j = k ; j < nRoll ; j++ )
                    {
                        u[j] = ( p[j] - v[j] * sum ) * 2;
                    }
                    // The reflected column becomes (s, 0, …, 0); s is written to (k, k-1) and to
                    // its mirror, since index (n+1)(k-1)+1 is row k-1, column k.
                    aa[p3] = s;
                    aa[( nRoll + 1 ) * ( k - 1 ) + 1] = s;
                    // Row k-1 and column k-1 are cleared beyond the subdiagonal, keeping both
                    // halves of the matrix in step.
                    for ( int j = k + 1 ; j < nRoll ; j++ )
                    {
                        aa[-nRoll + p4 + j] = 0;
                        aa[k - 1 + j * nRoll] = 0;
                    }
                    // Only the upper triangle of the trailing block is computed; each value is
                    // copied to its mirror so the block stays symmetric.
                    for ( int i = k ; i < nRoll ; i++ )
                    {
                        m = i * nRoll;
                        // On the diagonal both rank-one terms are equal, so the update is
                        // 2·v_i·u_i.
                        aa[m + i] = aa[m + i] - v[i] * 2 * u[i];
                        for ( int j = i + 1 ; j < nRoll ; j++ )
                        {
                            aa[m + j] = aa[m + j] - u[j] * v[i] - v[j] * u[i];
                            aa[i + j * nRoll] = aa[m + j];
                        }
                    }
                }
            }
            return aa;
        }

        /// <summary>
        /// 豪斯霍尔德变换的非对称算法。
        /// </summary>
        /// <param name="a">原始矩阵的一维数组。</param>
        /// <returns>变换后的矩阵。</returns>
        public static double[] AsymmetricHouseholderTransformation( [In] double[] a )
        {
            // 计算原始矩阵的行数和列数（数据矩阵的行数为维数）。
            int dimension = ( int ) Math.Sqrt( a.Length );
            // Reduces a general square matrix to upper Hessenberg form by building each
            // Householder reflector explicitly as bb and forming H·Y·H with full matrix products,
            // so symmetry is not required; a symmetric input comes out tridiagonal up to rounding.
            // The reflector vector v and the value s are chosen exactly as in
            // HouseholderTransformation.
            int m;
            // 存储结果的矩阵
            double[] yy;
            // 每次变换的中间结果矩阵
            double[] xx;
            // 主要中间计算结果
            double[] aa = new double[a.Length];
            // yy is the current matrix, xx the next one being built, bb the reflector of the
            // current step and aa the product H·Y on the trailing block.
            double[] bb = new double[a.Length];
            double[] v = new double[dimension];
            yy = new double[a.Length];
            xx = new double[a.Length];
            Array.Copy( a , yy , a.Length );
            // Both start as copies of the input; because xx is copied back into yy after every
            // step, entries that a step does not rewrite in xx keep their earlier values.
            Array.Copy( a , xx , a.Length );
            // A matrix with a side of 2 or less is already Hessenberg and is returned as a copy.
            if ( dimension > 2 ) // 列数大于二时，才需要变换。
            {
                for ( int k = 1 , p4 = dimension ; k < dimension - 1 ; k++ , p4 += dimension )
                {
                    double s = 0;
                    // 求列向量的模
                    if ( k < dimension )
                    {
                        // Sums the squares of column k-1 from row k down, as in the symmetric
                        // version.
                        for ( int p1 = k + p4 - 1 , p2 = dimension - k ; p2 > 0 ; p2-- , p1 += dimension )
                        {
                            s += yy[p1] * yy[p1];
                        }
                    }
                    // 获取权值列向量的第一个列向量值的符号
                    int p3 = k - 1 + p4;
                    int sign;
                    if ( yy[p3] >= 0 )
                    {
                        sign = 1;
                    }
                    else
                    {
                        sign = -1;
                    }
                    // The sign opposite to element (k, k-1) keeps s - yy[p3] from cancelling.
                    s = Math.Sqrt( s ) * ( -sign );
                    double c = Math.Sqrt( ( s - yy[p3] ) * ( s * 2 ) );
                    // A near-zero c means the column is already zero below row k-1, so the step is
                    // skipped and yy stays as it is.
                    if ( Math.Abs( c ) < 1E-14 ) continue;
                    v[k] = ( yy[p3] - s ) / c;
                    for ( int i = k + 1 ; i < dimension ; i++ )
                    {
                        v[i] = yy[k - 1 + i * dimension] / c;
                    }
                    // 生成权值矩阵
                    for ( int i = k ; i < dimension ; i++ )
                    {
                        // bb holds I - 2vvᵀ only on rows and columns k to n-1, with the upper
                        // triangle mirrored; entries outside that block may hold values from
                        // earlier steps but are never read in this step.
                        m = dimension * i;
                        for ( int j = i ; j < dimension ; j++ )
                        {
                            if ( j == i )
                            {
                                bb[m + j] = 1 - v[i] * 2 * v[i];
                            }
                            else
                            {
                                bb[m + j] = v[i] * -2 * v[j];
                                bb[i + j * dimension] = bb[m + j];
                            }
                        }
                    }

                    // 左乘权值矩阵
                    for ( int i = k ; i < dimension ; i++ )
                    {
                        // aa = H·Y for rows and columns k and up; columns left of k need no
                        // product because column k-1 is set directly below and earlier columns are
                        // already zero in these rows.
                        for ( int j = k ; j < dimension ; j++ )
                        {
                            int p5 = i * dimension + j;
                            aa[p5] = 0;
                            for ( int l = k ; l < dimension ; l++ )
                            {
                                aa[p5] = bb[i * dimension + l] * yy[l * dimension + j] + aa[p5];
                            }
                        }
                    }
                    // 第 k - 1 列
                    for ( int i = 0 ; i < k ; i++ )
                    {
                        // H·…·H leaves rows above k of column k-1 unchanged, so they are copied
                        // over.
                        xx[i * dimension + k - 1] = yy[i * dimension + k - 1];
                    }
                    // Column k-1 becomes (s, 0, …, 0) from row k down, the same result as
                    // reflecting it.
                    xx[p3] = s;
                    for ( int j = k + 1 ; j < dimension ; j++ )
                    {
                        xx[j * dimension + k - 1] = 0;
                    }
                    // 右乘权值矩阵
                    for ( int n = k ; n < dimension ; n++ )
                    {
                        // For rows above k only the right product acts: xx(i,n) = Σ
                        // yy(i,l)·bb(n,l), which is (Y·H)(i,n) because bb is symmetric.
                        for ( int i = 0 ; i < k ; i++ )
                        {
                            int p5 = i * dimension + n;
                            xx[p5] = 0;
                            for ( int l = k ; l < dimension ; l++ )
                            {
                                xx[p5] = yy[i * dimension + l] * bb[n * dimension + l] + xx[p5];
                            }
                        }
                        // Rows k and below take the full H·Y·H, reusing the left product kept in
                        // aa.
                        for ( int i = k ; i < dimension ; i++ )
                        {
                            int p5 = i * dimension + n;
                            xx[p5] = 0;
                            for ( int l = k ; l < dimension ; l++ )
                            {
                                xx[p5] = aa[i * dimension + l] * bb[n * dimension + l] + xx[p5];
                            }
                        }
                    }
                    // The finished step becomes the input of the next one.
                    for ( int j = 0 ; j < a.Length ; j++ )
                    {
                        yy[j] = xx[j];
                    }
                }
            }

            return yy;
        }

        /// <summary>
        /// QR算法，得出方阵的特征值。当一次迭代中主对角线元素变化的绝对值之和小于1E-14，或迭代超过20次时停止。
        /// </summary>
        /// <param name="h">数据矩阵。</param>
        /// <returns>矩阵的特征值。其顺序是无序的。</returns>
        public static double[] QrAlgorithm( [In] double[] h )
        {
            // Runs unshifted QR iterations A ← R·Q, factoring with one Givens rotation per
            // subdiagonal entry. Only entries directly below the diagonal are eliminated, so R is
            // upper triangular only for an upper Hessenberg input such as the output of the
            // Householder methods. The diagonal of the last kept iterate is returned in diagonal
            // order.
            int nDim = ( int ) Math.Sqrt( h.Length );
            double sum;
            double[] yy;
            double[] bb1 , bb2;
            int length = h.Length;
            // 迭代中的矩阵
            double[] a = new double[length];
            // 累积的旋转矩阵
            double[] b = new double[length];
            // 本次迭代的结果 RQ
            double[] rq = new double[length];
            // 上一次迭代的矩阵
            double[] backup = new double[length];
            // backup holds the previous iterate for the convergence test; on the first pass it is
            // the input itself.
            Array.Copy( h , backup , length );
            bb1 = new double[nDim];
            bb2 = new double[nDim];
            for ( int i = 0 ; i < nDim ; i++ )
            {
                for ( int j = 0 , p1 = nDim * i ; j < nDim ; j++ , p1++ )
                {
                    a[p1] = backup[p1];
                }
            }
            int ite = 0;
            while ( true )
            {
                // b is reset to the identity each pass and collects the rotations applied to rows,
                // so it ends as Qᵀ of this pass's factorization.
                for ( int i = 0 ; i < nDim ; i++ )
                {
                    for ( int j = 0 , p1 = nDim * i ; j < nDim ; j++ , p1++ ) b[p1] = i == j ? 1 : 0;
                }
                // 用旋转消去次对角线元素
                for ( int i = 0 ; i < nDim - 1 ; i++ )
                {
                    // p1 is the diagonal element (i, i), p2 and p3 the starts of rows i and i+1,
                    // and jj the subdiagonal element (i+1, i) being removed.
                    int p1 = nDim * i + i;
                    int p2 = nDim * i;
                    int p3 = nDim * ( i + 1 );
                    int jj = p3 + i;
                    double c1, c2, c;
                    c1 = a[jj];
                    c2 = a[p1];
                    // With a(i,i) = 3 and a(i+1,i) = 4: c = 5, cos = 0.6, sin = -0.8; new row i
                    // has 3·0.6 + 4·0.8 = 5 in column i and new row i+1 has 4·0.6 - 3·0.8 = 0.
                    c = Math.Sqrt( c1 * c1 + c2 * c2 );
                    // If both entries are near zero the rotation is skipped and rows i and i+1 of
                    // b stay as they are.
                    if ( Math.Abs( c ) < 1E-14 ) continue;
                    double c2_ = c2 / c; //cosθ
                    double c1_ = -c1 / c; // sinθ 
                    // New rows go to bb1 and bb2 first, because each new row is built from both
                    // old rows.
                    for ( int k = i + 1 ; k < nDim ; k++ )
                    {
                        bb1[k] = a[p2 + k] * c2_ - a[p3 + k] * c1_;
                        bb2[k] = a[p3 + k] * c2_ + a[p2 + k] * c1_;
                    }
                    // Column i is set directly to its known result instead of being rotated.
                    a[p1] = c;
                    a[jj] = 0;
                    for ( int k = i + 1 ; k < nDim ; k++ )
                    {
                        a[p2 + k] = bb1[k];
                        a[p3 + k] = bb2[k];
                    }
                    // Rows i and i+1 of b get the same rotation; before it, row i is nonzero only
                    // in columns 0 to i and row i+1 is a unit row, so only those columns and
                    // entries (i, i+1) and (i+1, i+1) change.
                    for ( int k = 0 ; k <= i ; k++ )
                    {
                        bb1[k] = b[p2 + k] * c2_;
                        bb2[k] = b[p2 + k] * c1_;
                    }
                    b[p1 + 1] = -c1_;
                    b[p3 + i + 1] = c2_;
                    for ( int k = 0 ; k <= i ; k++ )
                    {
                        b[p2 + k] = bb1[k];
                        b[p3 + k] = bb2[k];
                    }
                }
                // 求出 RQ
                for ( int i = 0 ; i < nDim ; i++ )
                {
                    // rq(i,k) = Σ_j a(i,j)·b(k,j), that is R·bᵀ = R·Q, which is similar to the
                    // previous iterate.
                    for ( int k = 0 ; k < nDim ; k++ )
                    {
                        sum = 0;
                        for ( int j = 0 ; j < nDim ; j++ )
                        {
                            sum = b[k * nDim + j] * a[i * nDim + j] + sum;
                        }
                        rq[i * nDim + k] = sum;
                    }
                }
                // The change is measured on the diagonal only, as the sum of absolute differences
                // from the previous iterate.
                double abs = 0;
                for ( int i = 0 , p1 = 0 ; i < nDim ; i++ , p1 += 1 + nDim )
                {
                    abs += Math.Abs( rq[p1] - backup[p1] );
                }
                // ite is tested before it is incremented, so at most 22 products are formed; after
                // the break the eigenvalues come from backup, the iterate before the last product.
                if ( abs < 1E-14 || ite > 20 ) break;
                // The new product becomes both the matrix to factor next and the reference for the
                // next convergence test.
                for ( int i = 0 ; i < nDim ; i++ )
                {
                    for ( int j = 0 , p3 = nDim * i ; j < nDim ; j++ , p3++ )
                    {
                        a[p3] = rq[p3];
                        backup[p3] = rq[p3];
                    }
                }
                ite++;
            }

            // 得到各个特征值
            yy = new double[nDim];
            // p1 steps by n+1 along the diagonal of backup.
            for ( int i = 0 , p1 = 0 ; i < yy.Length ; i++ , p1 += nDim + 1 )
            {
                yy[i] = backup[p1];
            }

            return yy;
        }

        /// <summary>
        /// 计算方差，即两个数据序列的协方差。
        /// </summary>
        /// <param name="dataSeries1">数据序列一</param>
        /// <param name="dataSeries2">数据序列二</param>
        /// <param name="startIndex">开始索引</param>
        /// <param name="endIndex">结束索引</param>
        /// <param name="average1">数据序列一的平均值</param>
        /// <param name="average2">数据序列二的平均值</param>
        /// <returns>协方差</returns>
        public static double Covariance( [In] double[] dataSeries1 , [In] double[] dataSeries2 , [In] int startIndex , [In] int endIndex , [In] double average1 , [In] double average2 )
        {
            // Averages (x - average1)·(y - average2) over the inclusive range startIndex to
            // endIndex and divides by the number of terms; with 2 to 5 there are 4 terms and the
            // divisor is 4. The averages are used as given and dataSeries2 must cover the same
            // indices.
            double result = 0;

            for ( int j = startIndex ; j <= endIndex ; j++ )
            {
                result = ( dataSeries1[j] - average1 ) * ( dataSeries2[j] - average2 ) + result;
            }

            return ( result / ( endIndex - startIndex + 1 ) );
        }

        /// <summary>
        /// 计算方差，即两个数据序列的协方差。
        /// </summary>
        /// <param name="dataSeries1">数据序列一</param>
        /// <param name="dataSeries2">数据序列二</param>
        /// <param name="average1">数据序列一的平均值</param>
        /// <param name="average2">数据序列二的平均值</param>
        /// <returns>协方差</returns>
        public static double Covariance( [In] double[] dataSeries1 , [In] double[] dataSeries2 , [In] double average1 , [In] double average2 )
        {
            // Population covariance over every index of dataSeries1, divided by its length; an
            // empty array gives 0/0 = NaN, and dataSeries2 must be at least as long.
            double result = 0;

            for ( int j = 0 , end = dataSeries1.Length ; j < end ; j++ )
            {
                result = ( dataSeries1[j] - average1 ) * ( dataSeries2[j] - average2 ) + result;
            }


            return ( result / ( dataSeries1.Length ) );
        }

        /// <summary>
        /// 计算方差，即两个数据序列的协方差。
        /// </summary>
        /// <param name="dataSeries1">数据序列一</param>
        /// <param name="dataSeries2">数据序列二</param>
        /// <param name="average1">数据序列一的平均值</param>
        /// <param name="average2">数据序列二的平均值</param>
        /// <returns>协方差</returns>
        public static double UnbiasedCovariance( [In] double[] dataSeries1 , [In] double[] dataSeries2 , [In] double average1 , [In] double average2 )
        {
            // Same sum as Covariance but divided by length - 1; a single sample divides by zero,
            // giving NaN or an infinity.
            double result = 0;

            for ( int j = 0, end = dataSeries1.Length ; j < end ; j++ )
            {
                result = ( dataSeries1[j] - average1 ) * ( dataSeries2[j] - average2 ) + result;
            }

            return ( result / ( dataSeries1.Length - 1 ) );
        }

        /// <summary>
        /// 将向量正规化，即各分量平方和等于1，各分量值等于原值除以模。
        /// </summary>
        /// <param name="v">待正规化的向量，可以为长度为一的数组。传入的对象也将被改变。</param>
        public static void Normalize( [In] [Out] double[] v )
        {
            // Divides each component by the Euclidean norm in place; (3, 4) becomes (0.6, 0.8),
            // and an all-zero vector gives 0/0, so every component becomes NaN.
            int p1;
            double sum = 0;
            for ( int i = 0 , end = v.Length ; i < end ; i++ )
            {
                sum = v[i] * v[i] + sum;
            }
            double k = Math.Sqrt( sum );
            for ( p1 = 0; p1 < v.Length; p1++ )
            {
                v[p1] = v[p1] / k;
            }
        }

        /// <summary>
        /// 根据特征值求特征向量。
        /// </summary>
        /// <param name="a">
        /// 对称化了的数据矩阵。
        /// </param>
        /// <param name="ln">
        /// a的特征值。
        /// </param>
        /// <returns>a的特征值对应的特征向量，每列存一个模为一的特征向量。</returns>
        public static double[] EigenVectorFromLambda( [In] double[] a , double[] ln )
        {
            // For each eigenvalue λ the last eigenvector component is fixed at 1, the first n-1
            // rows of (a - λI)x = 0 are solved for the other components, and the vector is scaled
            // to unit length. Vector p1 goes to column p1 of the row-major result.
            int nDim = ( int ) Math.Sqrt( a.Length );
            int i , m;
            int k;
            double k1;
            double[] k2;
            double[] nu;
            double[] k3;
            double[] eigenVectors = new double[a.Length];
            // k2 holds n-1 rows of width n, n-1 coefficients followed by the right-hand side, the
            // same row layout that MakeAb builds.
            k2 = new double[( nDim - 1 ) * nDim];
            k3 = new double[nDim];
            for ( int p1 = 0 ; p1 < ln.Length ; p1++ )
            {
                k1 = ln [ p1 ];
                // 求出特征值ln对应的矩阵 a-ln，使其齐次化。
                for ( m = 0 ; m < nDim - 1 ; m++ )
                {
                    // Column n-1 moves to the right-hand side with its sign flipped; for rows m <
                    // n-1 the diagonal never falls in that column, so (a - λI)(m, n-1) is just
                    // a(m, n-1).
                    for ( int p2 = 0 , p3 = m * nDim ; p2 < nDim ; p2++ )
                    {
                        if ( m == p2 )
                        {
                            k2[p2 + p3] = a[p2 + p3] - k1;
                        }
                        else if ( p2 == nDim - 1 )
                        {
                            k2[p2 + p3] = -a[p2 + p3];
                        }
                        else
                        {
                            k2[p2 + p3] = a[p2 + p3];
                        }
                    }
                }
                // A null result for any eigenvalue makes the whole call return null, even when
                // earlier columns were already filled.
                nu = GaussianElimination( k2 );
                if ( nu == null ) return null;
                for ( k = 0; k < nDim - 1; k++ )
                {
                    k3[k] = nu[k];
                }
                // Appending the fixed component 1 completes the vector before it is scaled.
                k3[nDim - 1] = 1;
                Normalize( k3 );
                // m starts at column p1 and steps by n, so the vector fills that column top to
                // bottom.
                for ( i = 0 , m = p1; i < nDim; i++ , m += nDim )
                {
                    eigenVectors[m] = k3[i];
                }
            }
            return eigenVectors;
        }

        /// <summary>
        /// 计算方差矩阵。
        /// </summary>
        /// <param name="dataTable">数据，第一个下标指示数据分量。</param>
        /// <param name="startIndex">采样开始索引。</param>
        /// <param name="endIndex">采样结束索引。</param>
        /// <returns>方差矩阵。</returns>
        public static double[] CalcCovarianceMatrix( [In] double[][] dataTable , [In] int startIndex , [In] int endIndex )
        {
            // Diagonal entries come from General.Variance over the range, which also writes each
            // row's mean into intercepts; off-diagonal entries use the population Covariance over
            // the same inclusive range with those means. Each pair i < j is computed once and
            // stored at both (i, j) and (j, i).
            int ii , jj;
            int dim = dataTable.Length;
            int i , j , p1, k;
            double[] results = new double[dim * dim];
            double covariance;
            double[] intercepts = new double[dim];
            // 求方差与平均值
            for ( j = 0; j < dim; j++)
            {
                // j·(dim+1) is the index of diagonal element (j, j).
                results[p1 = j * ( dim + 1 )] = General.Variance( dataTable [ j ] , startIndex , endIndex, out intercepts[j] );
            }
            for ( i = 0 ; i < dim ; i++ )
            {
                ii = i;
                jj = j = i + 1;
                // k starts at element (i+1, i) and steps by dim, tracking the mirror (j, i) of the
                // entry written at (i, j).
                k = jj * dim + ii;
                while ( j < dim )
                {
                    covariance = Algorithm.Covariance( dataTable [ i ] , dataTable [ j ] , startIndex , endIndex , intercepts[i] , intercepts[j] );
                    results[ii * dim + jj] = covariance;
                    results[k] = covariance;
                    j++; jj++; k += dim;
                }
            }
            return results;
        }

        /// <summary>
        /// 计算方差矩阵。
        /// </summary>
        /// <param name="dataTable">数据，第一个下标指示数据分量。</param>
        /// <returns>方差矩阵。</returns>
        public static double[] CalcCovarianceMatrix( [In] double[][] dataTable )
        {
            // Same layout as the ranged overload but over whole rows, using
            // General.UnbiasedVariance and UnbiasedCovariance so off-diagonal terms divide by
            // length - 1; both PrincipalComponentAnalysis overloads use this one.
            int ii , jj;
            int dim = dataTable.Length;
            int i , j , p1 , p2 , k;
            double[] results = new double[dim * dim];
            double covariance;
            double[] intercepts = new double[dim];
            // 求方差与平均值
            for ( j = 0; j < dim; j++)
            {
                results[p1 = j * ( dim + 1 )] = General.UnbiasedVariance( dataTable [ j ], out intercepts[j] );
            }
            // p1 is the start of row i; the last row is skipped since it has no partner j > i.
            for ( i = 0 , p1 = 0 ; i < dim - 1; i++ , p1 += dim )
            {
                ii = i;
                jj = j = i + 1;
                k = jj * dim + ii;
                while ( j < dim )
                {
                    covariance = Algorithm.UnbiasedCovariance( dataTable [ i ],dataTable [ j ], intercepts[i],intercepts[j] );
                    results[p1 + j] = covariance;
                    p2 = k;

                    results[p2] = covariance;

                    j++; jj++; k += dim;
                }
            }
            return results;
        }

        /// <summary>
        /// 计算相关矩阵。
        /// </summary>
        /// <param name="dataTable">数据，第一个下标指示数据分量。</param>
        /// <returns>相关矩阵。</returns>
        public static double[] CalcCorrelationMatrix( [In] double[][] dataTable )
        {
            // Accumulates raw products over all samples without subtracting means and divides by
            // nSample - 1, so it matches the unbiased covariance matrix only when every row has
            // mean zero.
            double[] results;
            int j;
            int nDim = dataTable.Length;
            int p1;
            int p2;
            // The sample count is read from row 0; every other row needs at least as many entries.
            int nSample = dataTable[0].Length;
            results = new double[nDim * nDim];
            Array.Clear( results , 0 , results.Length );
            for ( int i = 0; i < nSample; i++ )
            {
                for ( p1 = 0 , p2 = 0; p2 < nDim; p2++ , p1 += nDim )
                {
                    double dataCell = dataTable [ p2 ] [ i ];
                    for ( j = 0; j < nDim; j++ )
                    {
                        // results(p2, j) sums dataTable[j][i]·dataTable[p2][i], so the matrix
                        // comes out symmetric by construction.
                        results [ j + p1 ] = dataTable[j][i] * dataCell + results[j + p1];
                    }
                }
            }
            // A single sample makes this divisor zero.
            for ( int p3 = 0; p3 < results.Length; p3++ )	results [ p3 ] = results[p3] / ( nSample - 1 );
            return results;
        }

        /// <summary>
        /// 计算两个数据矩阵之间的互相关矩阵。命名的矩阵定义为results[][m,n] = dataTable1[m][k]*dataTable2[n][k]的k的期望值。
        /// </summary>
        /// <param name="dataTable1">数据矩阵一。</param>
        /// <param name="dataTable2">数据矩阵二。</param>
        /// <returns>互相关矩阵。</returns>
        public static double[] CalcCrossCorrelationMatrix( [In] double[][] dataTable1 , [In] double[][] dataTable2 )
        {
            // The result has nDim1 rows and nDim2 columns; entry (p2, j) sums
            // dataTable1[p2][i]·dataTable2[j][i] over the samples and divides by nSample - 1, with
            // no means subtracted.
            double[] results;
            int i, j;
            int nDim1 = dataTable1.Length;
            int nDim2 = dataTable2.Length;
            int p1;
            int p2;
            // The sample count comes from dataTable1[0]; every row of both tables must have at
            // least that many entries.
            int nSample = dataTable1[0].Length;
            results = new double[nDim2 * nDim1];
            Array.Clear( results , 0 , results.Length );
            for ( i = 0; i < nSample; i++ )
            {
                for ( p1 = 0 , p2 = 0; p2 < nDim1; p2++ , p1 += nDim2 )
                {
                    double dataCell = dataTable1 [ p2 ] [ i ];
                    for ( j = 0; j < nDim2; j++ )
                    {
                        results [ j + p1 ] = dataTable2[j][i] * dataCell + results[j + p1];
                    }
                }
            }
            for ( i = 0; i < results.Length; i++ ) results [ i ] = results[i] / ( nSample - 1 );
            return results;
        }

        /// <summary>
        /// 主成分分析。
        /// </summary>
        /// <param name="dataTable">采样数据表，第一个下标指示分量。</param>
        /// <param name="eigenValues">输出的特征值。</param>
        /// <returns>特征向量。该向量存储为相加之间相互正交的分量和等于一的向量。</returns>
        public static double[][] PrincipalComponentAnalysis( [In] double[][] dataTable , [Out] double[] eigenValues )
        {
            // 协方差阵
            int nDimension = dataTable.Length;
            // eigenValues is a caller-allocated array of at least nDimension entries and receives
            // the eigenvalues in QR diagonal order, unsorted. The Hessenberg form is used only to
            // find eigenvalues; eigenvectors are solved against the covariance matrix itself.
            int i;
            double[] covariance;
            // 各个特征值
            double[] lambda;
            // 各个特征值对应的特征向量
            double[] eigenSum;
            double[][] eigenxList;
            // 得出协方差阵
            covariance = CalcCovarianceMatrix( dataTable );
            // 求取数据的特征值和特征向量
            lambda = QrAlgorithm( Algorithm.AsymmetricHouseholderTransformation( covariance ) );
            // 主成分分析
            eigenSum = Algorithm.EigenVectorFromLambda( covariance , lambda );


            for ( i = 0; i < nDimension; i++ ) eigenValues[i] = lambda [ i ];
            eigenxList = new double[nDimension][];
            for ( i = 0; i < nDimension; i++)
            {
                double[] aaa;
                aaa = new double[nDimension];
                eigenxList[i] = aaa;
                eigenValues[i] = lambda[i];
                // p2 starts at i and steps by n, copying column i of eigenSum, the unit
                // eigenvector of lambda[i]; if EigenVectorFromLambda returned null, this indexing
                // throws NullReferenceException.
                for ( int j = 0 , p2 = i; j < nDimension; j++ , p2 += nDimension ) aaa [ j ] = eigenSum [ p2 ];
            }
            return eigenxList;
        }

        /// <summary>
        /// 主成分分析，求出最大的一个特征值和对应的特征向量。
        /// </summary>
        /// <param name="dataTable">采样数据表，第一个下标指示分量。</param>
        /// <param name="lMax">输出的特征值。</param>
        /// <returns>特征向量。该向量存储为相加之间相互正交的分量和等于一的向量。</returns>
        public static double[] PrincipalComponentAnalysis( [In] double[][] dataTable , out double lMax )
        {
            // 协方差阵
            int nDimension = dataTable.Length;
            // Runs the same pipeline and keeps only the eigenvector of the largest eigenvalue; the
            // strict comparison keeps the first index on ties, so eigenvalues (0.5, 2, 2) select
            // index 1.
            int i;
            double[] covariance;
            // 各个特征值
            double[] lambda;
            // 各个特征值对应的特征向量
            double[] eigenSum;
            // 求主特征向量
            double[] eigenxList;
            // 用以标记最大的特征值
            int nMax = 0;
            double castLambda;
            // 求取协方差矩阵
            covariance = CalcCovarianceMatrix( dataTable );
            // 求取数据的特征值和特征向量
            lambda = QrAlgorithm( Algorithm.AsymmetricHouseholderTransformation( covariance ) );
            // 主成分分析
            eigenSum = Algorithm.EigenVectorFromLambda( covariance , lambda );
            // 获取最大的特征值
            nMax = 0;
            // 用以标记最大的特征值
            lMax = lambda[0];
            for ( i = 1; i < nDimension; i++ )
            {
                castLambda = lambda [ i ];
                if ( castLambda > lMax )
                {
                    nMax = i;
                    lMax = castLambda;
                }
            }
            eigenxList = new double[nDimension];
            // Column nMax of eigenSum is copied out as the principal eigenvector.
            for ( int i1 = 0 , p2 = nMax; i1 < nDimension; i1++ , p2 += nDimension ) eigenxList [ i1 ] = eigenSum [ p2 ];
            return eigenxList;
        }

        /// <summary>
        /// 白化。将数据矩阵转换为协方差矩阵为1的矩阵。
        /// </summary>
        /// <param name="dataTable">数据，第一个下标指示数据分量。</param>
        /// <param name="eigenVectors">特征向量，第一个下标指示特征向量。</param>
        /// <param name="eigenValues">特征值。</param>
        /// <param name="w">输出的白化矩阵。</param>
        /// <param name="wInverse">输出的白化矩阵的逆矩阵。</param>
        /// <returns>白化后的数据。</returns>
        public static double[][] Whitening( [In] double[][] dataTable , [In] double[][] eigenVectors , [In] double[] eigenValues , [Out] double[] w , [Out] double[] wInverse )
        {
            // w is built as Multiply(axis, Multiply(d1, axisT)), where axis has eigenvector i as
            // column i, axisT has it as row i, and d1 is diagonal with 1/√λ. Every sample is
            // mapped through w, and wInverse is built the same way with √λ. w and wInverse are
            // caller arrays of at least n² entries, and rows are used as given, with no mean
            // removed.
            int nPoint = dataTable.Length;
            Size d;
            int i;
            double[] wTemp;
            int m;
            int n;
            double lengthi;
            int p;
            double[][] data1;
            int packLength;
            double[] axis;
            double[] axisT;
            double[] d1;
            double[] dInverse;
            // 取得数据点的数目
            int nDataPointCount = dataTable[0].Length;

            // 求出PC值
            packLength = nPoint * nPoint;
            axis = new double [ packLength ];
            axisT = new double [ packLength ];
            d1 = new double [ packLength ];
            // m steps by n+1 along the diagonal of d1; p2 = i + j·n places eigenVectors[i] in
            // column i of axis, while p3 places it in row i of axisT.
            for ( i = 0 , m = 0; i < nPoint; i++ , m += nPoint + 1 )
            {
                for ( int j = 0 , p2 = i , p3 = nPoint * i; j < nPoint; j++ , p2 += nPoint , p3++ )
                {
                    // 求出矩阵e
                    axis[p2] = eigenVectors[i][j];
                    // 求出矩阵UT
                    axisT [ p3 ] = eigenVectors[i][j];
                }
                // 求出矩阵D
                lengthi = eigenValues [ i ];
                // An eigenvalue of zero gives +∞ and a negative one gives NaN, and either carries
                // into w and the output.
                d1 [ m ] = 1/ Math.Sqrt( lengthi );
            }
            // 求出w
            d = new Size( nPoint , nPoint );
            // Size carries the n×n shape of both operands for each Multiply call.
            wTemp = Multiply( d1 , d , axisT , d );
            wTemp = Multiply( axis , d , wTemp , d );
            // The product is copied into the caller's w, which must hold n² values.
            Array.Copy( wTemp , w , wTemp.Length );
            // 求出各个分量
            data1 = new double[nPoint][];
            for ( int i2 = 0; i2 < nPoint; i2++ ) data1 [ i2 ] = new double [ nDataPointCount ];
            // Sample m is mapped as data1[n][m] = Σ_i dataTable[i][m]·w(n, i), row n of w times
            // the sample's column.
            for ( m = 0; m < nDataPointCount; m++ )
            {
                for ( n = 0; n < nPoint; n++ )
                {
                    lengthi = 0;
                    for ( i = 0 , p = n * nPoint; i < nPoint; i++ ) lengthi = dataTable [ i ] [ m ] * w [ p + i ] + lengthi;
                    data1 [ n ] [ m ] = lengthi;
                }
            }
            // 求出w的逆矩阵
            dInverse = new double [ packLength ];
            for ( i = 0 , m = 0; i < nPoint; i++ , m += nPoint + 1 )
            {
                // Only the diagonal is set; it is √λ, the reciprocal of d1, so wInverse uses the
                // same eigenvectors with the scaling reversed.
                dInverse[m] = 1 / d1[m];
            }
            wTemp = Multiply( dInverse , d , axisT , d );
            wTemp = Multiply( axis , d , wTemp , d );
            Array.Copy( wTemp , wInverse , wTemp.Length );


            // 返回数值
            return data1;
        }

        /// <summary>
        /// 根据列的特征向量求出给定的数据表的PC数据表。
        /// </summary>
        /// <param name="dataTable">数据表，第一个下标指示数据分量。</param>
        /// <param name="eigenVectors">每列存一个特征向量的矩阵。即第一个下标为列数。</param>
        /// <returns>PC数据表。</returns>
        public static double[][] CalculatePcDataTable( [In] double[][] dataTable , [In] double[][] eigenVectors )
        {
            // Projects each sample onto each eigenvector: k[j][i] = Σ_m
            // dataTable[m][i]·eigenVectors[j][m], so eigenVectors[j] is read as the j-th vector,
            // as returned by PrincipalComponentAnalysis. Exactly nDimension vectors of nDimension
            // entries are read.
            double[][] k;
            int nDimension = dataTable.Length;
            double lm;
            double[] p1;
            int nPoint = dataTable[0].Length;
            k = new double[nDimension][];
            for ( int i1 = 0; i1 < nDimension; i1++ ) k[i1] = new double[nPoint];
            for ( int i = 0; i < nPoint; i++ )
            {
                for ( int j = 0; j < nDimension; j++)
                {
                    // 取出矩阵的列向量
                    p1 = eigenVectors[j];
                    lm = 0;
                    for ( int m1 = 0; m1 < nDimension; m1++ ) lm = dataTable[m1][i] * p1[m1] + lm;
                    k[j][i] = lm;
                }
            }
            return k;
        }

        /// <summary>
        /// 正规化数据表，使得每一个数据分量的平均值为零，标准方差为一。
        /// </summary>
        /// <param name="dataTable">注意，该参数的值不会被改变。</param>
        /// <param name="averageList">输出口，数组记录了dataTable里每个数据分量平均值。</param>
        /// <param name="sigmaList">输出口，数组记录了dataTable里每个数据分量标准方差。</param>
        /// <returns>正规化后的数据表。</returns>
        public static double[][] NormalizeDataTable( [In] double[][] dataTable , [Out] double[] averageList , [Out] double[] sigmaList )
        {
            // General.StdDeviation returns the value stored in sigmaList and its first out value
            // is stored in averageList; its second out value is not used. Both lists are caller
            // arrays with one slot per row, and new rows are allocated so dataTable is left
            // unchanged.
            double[][] results;
            double[] lines;
            double[] line;
            int i , j;
            int nPoint = dataTable.Length;
            // The sample count is read from row 0 and applied to every row.
            int nSample = dataTable[0].Length;

            for ( int i1 = 0; i1 < nPoint; i1++ )
            {
                double[] line1 = dataTable[i1];
                double deviation;
                double temp = 0;
                double extra = 0;
                deviation = General.StdDeviation( line1 , out temp, out extra);
                averageList[i1] = temp;
                sigmaList[i1] = deviation;
            }

            results = new double[nPoint][];
            for ( i = 0; i < nPoint; i++ )
            {
                lines = dataTable[i];
                line = new double[nSample];
                results[i] = line;
                double sigma = sigmaList[i];
                // 调整
                double avergae = averageList[i];
                // Each value becomes (x - average)/sigma, so 13 with average 10 and sigma 2 gives
                // 1.5; a row with sigma zero yields infinities or NaN.
                for ( j = 0; j < nSample; j++ )
                {
                    // 对源数据的分量进行正规化。平均值为零，方差为一。
                    line[j] = ( lines[j] - avergae ) / sigma;
                }
            }
            return results;
        }

        /// <summary>
        /// 恢复正规化数据。
        /// </summary>
        /// <param name="normalizedTable">已经正规化的数据表。注意，该参数的值不会被改变。</param>
        /// <param name="averageList">平均值数组，注意，该参数的值不会被改变。</param>
        /// <param name="sigmaList">标准方差数组，注意，该参数的值不会被改变。</param>
        /// <returns>恢复后的数据表。</returns>
        public static double[][] RestoreDataTable( [In] double[][] normalizedTable , [In] double[] averageList , [In] double[] sigmaList )
        {
            // Inverts the normalization row by row with x·sigma + average, so 1.5 with sigma 2 and
            // average 10 gives 13 again. New rows are allocated and no input is changed; nDim is
            // the per-row sample count read from row 0.
            double[][] results;
            double[] line, avr;
            int i , j , nDim;
            int nSamples1 = normalizedTable.Length;
            nDim = normalizedTable[0].Length;
            // 创建输出数据表
            results = new double[nSamples1][];
            for ( i = 0; i < nSamples1; i++ )
            {
                avr = normalizedTable[i];
                // 创建新数据行
                line = new double[nDim];
                // 加入到输出数据表
                results[i] = line;
                // 取标准方差
                double sigma = sigmaList[i];
                // 取平均值
                double average = averageList[i];
                for ( j = 0; j < nDim; j++ )
                {
                    // 还原数据
                    line[j] = avr[j] * sigma + average;
                }
            }
            return results;
        }

        /// <summary>
        /// 求行列式值。
        /// </summary>
        /// <param name="a">数据矩阵。</param>
        /// <returns>矩阵的行列式值。</returns>
        public static double Determinant( [In] double[] a )
        {
            // Reduces a copy to upper triangular form by Gaussian elimination and multiplies the
            // diagonal; rows are swapped only when a pivot is exactly zero, and each swap flips
            // the sign.
            int nDimension = ( int ) Math.Sqrt( a.Length );
            int p, m;
            double[] backup;
            int n;
            double k;
            double sign = 1;
            // 备份a
            n = a.Length;
            backup = new double[n];
            Array.Copy( a , backup , n );
            // 高斯消去法得出上三角阵
            for ( p = 0; p < nDimension; p++ )
            {
                if ( p + 1 < nDimension )
                {
                    // 将对角线下方的元素消为零
                    int q = ( nDimension + 1 ) * p;
                    // For [[0,2],[3,4]] the zero pivot swaps in row 1, giving [[3,4],[0,2]] with
                    // sign -1, so the result is -(3·2) = -6.
                    if ( backup[q] == 0 )
                    {
                        for ( int r = ( p + 1 ) * nDimension; r < nDimension * nDimension; r += nDimension )
                        {
                            if ( backup[r + p] != 0 )
                            {
                                for ( m = 0; m < nDimension; m++ )
                                {
                                    double t = backup[r + m];
                                    backup[r + m] = backup[p * nDimension + m];
                                    backup[p * nDimension + m] = t;
                                }
                                sign = -sign;
                                break;
                            }
                        }
                        // If no row below has a nonzero entry in this column, the diagonal stays
                        // zero, so the final product is zero and elimination is skipped.
                        if ( backup[q] == 0 ) continue;
                    }
                    // k1 walks the starts of the rows below the pivot row, and each of those rows
                    // loses c times the pivot row so that column p becomes zero.
                    for ( int k1 = ( p + 1 ) * nDimension , k3 = nDimension - p - 1; k3 > 0; k1 += nDimension , k3-- )
                    {
                        double c = backup[k1 + p] / backup[q];
                        for ( m = 0; m < nDimension; m++ ) backup[k1 + m] = backup[k1 + m] - backup[p * nDimension + m] * c;
                    }
                }
            }
            // 求出行列式的值
            k = backup [ 0 ];
            // q steps by n+1 along the diagonal, multiplying the remaining n-1 diagonal entries
            // into k.
            if ( nDimension > 1 )
            {
                m = nDimension + 1;
                for ( int q = m , i = nDimension - 1; i > 0; i-- , q += m ) k = backup [ q ] * k;
            }
            return ( k * sign );
        }

        /// <summary>
        /// 构建增广矩阵。
        /// </summary>
        /// <param name="a">系数矩阵。</param>
        /// <param name="b">数矩阵。</param>
        /// <returns>增广矩阵。</returns>
        public static double[] MakeAb( [In] double[] a , [In] double[] b )
        {
            // Appends b as an extra column: a is read as b.Length rows of a.Length / b.Length
            // coefficients, and each output row holds those coefficients followed by b[j]; a =
            // (1,2,3,4) with b = (5,6) gives (1,2,5,3,4,6).
            int j;
            int size2 = b.Length;
            int size1 = a.Length / size2;
            double[] ab;
            int j1 = size1 + 1;
            ab = new double[j1 * size2];
            for ( j = 0; j < size2; j++ )
            {
                int nCounter = j * size1;
                // k2 = -j, so a[k2 + k1] is a[j·size1 + c] while k1 runs along row j of ab.
                for ( int k1 = j * j1 , k2 = nCounter - k1 , c = 0; c < size1; c++ , k1++ ) ab [ k1 ] = a [ k2  + k1 ];
                ab [ j * j1 + size1 ] = b [ j ];
            }
            return ( ab );
        }
    }
}
