/*
 * Resamples a one-dimensional series to the length of an output array using nearest-neighbour,
 * linear, Neville, spline, Lanczos, bicubic or an adaptive window choice. It also provides the
 * point updates for a simplex search and builds a natural cubic spline table. Public operations
 * reach the handler methods through static delegate fields that the static constructor binds. Each
 * scaling handler fills only the inclusive output range startIndex..endIndex, so callers can split
 * one output array across several workers. The spline scratch arrays are thread-static, so each
 * thread builds its own table.
 */
using System;
using System.Runtime.InteropServices;

namespace Caldafen.SignalProcess {
	/// <summary>
	/// 計算アルゴリズムのクラス。
	/// </summary>
	public abstract partial class Algorithm {

		/// <summary>
		/// NCCの有効な範囲。
		/// </summary>
		public static readonly Common.RangeD nccRRange = new Common.RangeD(-1.0, 1.0);

		/// <summary>
		/// 最大並列化数。
		/// </summary>
		private static readonly int parallelTaskCount = Common.General.ParallelTaskCount;

		/// <summary>
		/// 移動窓の幅の最小値。
		/// </summary>
		private const int minimumWindowWidth = 3;

		/// <summary>
		/// ネビル補間と3次スプライン補間の場合のデータ数。
		/// </summary>
		private const int minimumWLength = 3;

		/// <summary>
		/// ネビル補間と3次スプライン補間の場合のデータ数。
		/// </summary>
		private const int maximumWLength = 7;

		/// <summary>
		/// ネビル補間の重み。
		/// </summary>
		[ThreadStatic]
		private static double[] nevilleW;

		/// <summary>
		/// 3次スプライン補間テーブル。
		/// </summary>
		[ThreadStatic]
		private static double[] splineTable;

		/// <summary>
		/// 3次スプライン補間の曲線の間隔。
		/// </summary>
		[ThreadStatic]
		private static double[] splineH;

		/// <summary>
		/// 3次スプライン補間の曲線の傾き。
		/// </summary>
		[ThreadStatic]
		private static double[] splineD;

		/// <summary>
		/// 信号の拡大または縮小の際の入力データ数の最小値。
		/// </summary>
		private const int minimumDataSeriesLength = 4;

		/// <summary>
		/// 一次元データ列を拡大または縮小する処理を委譲するイベントハンドラ。
		/// </summary>
		private static ScaleDataSeriesEventHandler OnScaleDataSeries;

		/// <summary>
		/// 一次元データ列を部分的に拡大または縮小する処理を委譲するイベントハンドラ。
		/// </summary>
		private static ScaleDataSeriesPartiallyEventHandler OnScaleDataSeriesPartially;

		/// <summary>
		/// 一次元データ列を部分的に拡大または縮小する処理を委譲するイベントハンドラ。
		/// </summary>
		private static ScaleDataSeriesPartiallyEventHandler OnScaleRepeatDataSeriesPartially;

		/// <summary>
		/// 一次元データ列を部分的に拡大または縮小する処理を委譲するイベントハンドラ。
		/// </summary>
		private static ScaleDataSeriesBothPartiallyEventHandler OnScaleRepeatDataSeriesBothPartially;

		/// <summary>
		/// 画像を拡大または縮小する際の短辺の画素数の最小値。
		/// </summary>
		private const int minimumPixelSize = 16;

		/// <summary>
		/// 画像を拡大または縮小する処理を委譲するイベントハンドラ。
		/// </summary>
		private static ScaleImageEventHandler OnScaleImage;

		/// <summary>
		/// 行列を対角線について対称化する処理を委譲するイベントハンドラ。
		/// </summary>
		private static ToSymmetricEventHandler OnToSymmetric;

		/// <summary>
		/// 行列をコレスキー分解で上三角行列化する処理を委譲するイベントハンドラ。
		/// </summary>
		private static ToSymmetricInIsolationEventHandler OnToSymmetricInIsolation;

		/// <summary>
		/// 行列の内積・余弦を計算する処理を委譲するイベントハンドラ。
		/// </summary>
		private static InnerProductEventHandler OnInnerProduct;

		/// <summary>
		/// 行列の減算処理を委譲するイベントハンドラ。
		/// </summary>
		private static MatrixOperationEventHandler OnSubtract;

		/// <summary>
		/// 行列の加算処理を委譲するイベントハンドラ。
		/// </summary>
		private static MatrixOperationEventHandler OnAdd;

		/// <summary>
		/// 係数付き行列の加算処理を委譲するイベントハンドラ。
		/// </summary>
		private static AddWithCoefficientEventHandler OnAddWithCoefficient;

		/// <summary>
		/// 定数との加算処理を委譲するイベントハンドラ。
		/// </summary>
		private static ConstantOperationEventHandler OnAddConstant;

		/// <summary>
		/// 対角線成分だけの定数との加算処理を委譲するイベントハンドラ。
		/// </summary>
		private static ConstantOperationEventHandler OnAddDiag;

		/// <summary>
		/// 定数との乗算処理を委譲するイベントハンドラ。
		/// </summary>
		private static ConstantOperationEventHandler OnMultiplyConstant;

		/// <summary>
		/// 定数との除算処理を委譲するイベントハンドラ。
		/// </summary>
		private static ConstantOperationEventHandler OnDivideConstant;

		/// <summary>
		/// 行列の乗算処理を委譲するイベントハンドラ。
		/// </summary>
		private static MultiplyEventHandler OnMultiply;

		/// <summary>
		/// ベクトルとの乗算処理を委譲するイベントハンドラ。
		/// </summary>
		private static MultiplyVectorEventHandler OnMultiplyVector;

		/// <summary>
		/// 転置行列を求める処理を委譲するイベントハンドラ。
		/// </summary>
		private static TransposeEventHandler OnTranspose;

		/// <summary>
		/// 移動平均による平滑化処理を委譲するイベントハンドラ。
		/// </summary>
		private static MovingAverageEventHandler OnMovingAverage;

		/// <summary>
		/// リングバッファを用いた移動平均による平滑化処理を委譲するイベントハンドラ。
		/// </summary>
		private static MovingAverageEventHandler OnMovingAverageByRingBuffer;

		/// <summary>
		/// ε-フィルタによる平滑化処理を委譲するイベントハンドラ。
		/// </summary>
		private static EpsilonFilterEventHandler OnEpsilonFilter;

		/// <summary>
		/// リングバッファを用いたε-フィルタによる平滑化処理を委譲するイベントハンドラ。
		/// </summary>
		private static EpsilonFilterEventHandler OnEpsilonFilterByRingBuffer;

		/// <summary>
		/// 非局所平均フィルタによる平滑化処理を委譲するイベントハンドラ。
		/// </summary>
		private static NlMeansFilterEventHandler OnNlMeansFilter;

		/// <summary>
		/// リングバッファを用いた非局所平均フィルタによる平滑化処理を委譲するイベントハンドラ。
		/// </summary>
		private static NlMeansFilterEventHandler OnNlMeansFilterByRingBuffer;

		/// <summary>
		/// 分散プロファイルを求める処理を委譲するイベントハンドラ。
		/// </summary>
		private static VarianceProfileEventHandler OnVarianceProfile;

		/// <summary>
		/// リングバッファを用いた分散プロファイルを求める処理を委譲するイベントハンドラ。
		/// </summary>
		private static VarianceProfileEventHandler OnVarianceProfileByRingBuffer;

		/// <summary>
		/// 正規化相互相関プロファイルを求める処理を委譲するイベントハンドラ。
		/// </summary>
		private static NccEventHandler OnNcc;

		/// <summary>
		/// 正規化相互相関プロファイル(μとσが与えられている場合)を求める処理を委譲するイベントハンドラ。
		/// </summary>
		private static NccEventHandler OnZNcc;

		/// <summary>
		/// 各処理を委譲するイベントハンドラを結び付ける。
		/// </summary>
		static Algorithm() {

			// The runtime runs this before any static member of Algorithm is first used, so every
			// delegate field is bound before an entry point can call through it; a field left out
			// here would stay null.
			OnScaleDataSeries = ScaleDataSeriesHandler;
			OnScaleDataSeriesPartially = ScaleDataSeriesPartiallyHandler;
			OnScaleRepeatDataSeriesPartially = ScaleRepeatDataSeriesPartiallyHandler;
			OnScaleRepeatDataSeriesBothPartially = ScaleRepeatDataSeriesBothPartiallyHandler;
			OnScaleImage = ScaleImageHandler;
			OnToSymmetric = ToSymmetricHandler;
			OnToSymmetricInIsolation = ToSymmetricInIsolationHandler;
			OnInnerProduct = InnerProductHandler;
			OnSubtract = SubtractHandler;
			OnAdd = AddHandler;
			OnAddWithCoefficient = AddWithCoefficientHandler;
			OnAddConstant = AddConstantHandler;
			OnAddDiag = AddDiagHandler;
			OnMultiplyConstant = MultiplyConstantHandler;
			OnDivideConstant = DivideConstantHandler;
			OnMultiply = MultiplyHandler;
			OnMultiplyVector = MultiplyVectorHandler;
			OnTranspose = TransposeHandler;
			OnMovingAverage = MovingAverageHandler;
			OnMovingAverageByRingBuffer = MovingAverageByRingBufferHandler;
			OnEpsilonFilter = EpsilonFilterHandler;
			OnEpsilonFilterByRingBuffer = EpsilonFilterByRingBufferHandler;
			OnNlMeansFilter = NlMeansFilterHandler;
			OnNlMeansFilterByRingBuffer = NlMeansFilterByRingBufferHandler;
			OnVarianceProfile = VarianceProfileHandler;
			OnVarianceProfileByRingBuffer = VarianceProfileByRingBufferHandler;
			OnNcc = NccHandler;
			OnZNcc = ZNccHandler;

		}


		/// <summary>
		/// 目的関数の値から頂点を評価し、頂点の序列を調べる。
		/// </summary>
		/// <param name="objectFunctionValues">
		/// 目的関数の値。
		/// </param>
		/// <returns>
		/// 配列のメンバは以下の順で並んでいる。<para/>
		/// Low:     最良頂点(目的関数値が最も小さい点)のインデックス<para/>
		/// High:    最悪頂点(目的関数値が最も大きい点)のインデックス<para/>
		/// Highest: 2番目に悪い頂点(目的関数値が最悪に次ぐ)のインデックス
		/// </returns>
		private static int[] EvaluateSimplexOrder([In]double[] objectFunctionValues) {

			// The variable named high ends up holding the index of the smallest value and low the
			// index of the largest, as the comparisons below show; the result slots are filled
			// from those.
			int
				i, index = 0, low = 0, mid = 0, high = 0,
				n = objectFunctionValues.Length, highest;
			double
				v, vLow, vMid, vHigh;
			int[] result;

			// Seeding all three from element 0 makes index 0 the default answer for every slot, so
			// a one-element array returns 0 in each slot.
			vHigh = vMid = vLow = objectFunctionValues[0];

			for (i = 0; i < n; i++) {

				v = objectFunctionValues[i];

				// Strict comparisons keep the first index on ties, so among equal minima the
				// earliest one wins.
				if (v < vHigh) {
					vHigh = v;
					high = i;
				}

				if (v > vLow) {
					vLow = v;
					low = i;
				}

			}

			// The second pass starts from the smallest entry and skips the largest, so it finds
			// the second-largest value. Example: {3,1,5,4} gives high=1 and low=2, and the pass
			// moves mid to 0 and then to 3.
			mid = high;
			vMid = objectFunctionValues[high];

			for (index = 0; index < n; index++) {

				if (index == low) {
					continue;
				}

				v = objectFunctionValues[index];

				// The >= comparison lets a later index win a tie, unlike the first pass.
				if (v >= vMid) {
					vMid = v;
					mid = index;
				}

			}

			// The array length follows the SimplexOrder member count, and each slot is addressed
			// by casting an enum member, so adding a member only lengthens the array.
			result = new int[DaldeRex.General.GetEnumMemberCount(typeof(SimplexOrder))];

			// For {3,1,5,4} this yields best=1, worse=3 and worst=2.
			result[(int)SimplexOrder.best] = high;
			result[(int)SimplexOrder.worse] = mid;
			result[(int)SimplexOrder.worst] = low;

			return result;

		}

		/// <summary>
		/// 単体法における鏡映。
		/// </summary>
		/// <param name="x">
		/// 最悪頂点。
		/// </param>
		/// <param name="xg">
		/// 頂点の重心。
		/// </param>
		/// <returns>
		/// 鏡映後の位置。
		/// </returns>
		private static double[] SimplexReflection([In]double[] x, [In]double[] xg) {

			int i;
			double[] xr;
			int n = x.Length;

			xr = new double[n];

			for (i = 0; i < x.Length; i++) {
				// The point mirrored through xg is xr = 2·xg − x; x=(1,0) and xg=(2,2) give (3,4).
				// The loop runs over x.Length, so xg must be at least that long.
				xr[i] = xg[i] * 2.0 - x[i];
			}

			return xr;

		}

		/// <summary>
		/// 単体法における拡張。
		/// </summary>
		/// <param name="x">
		/// 最悪頂点。
		/// </param>
		/// <param name="xg">
		/// 頂点の重心。
		/// </param>
		/// <returns>
		/// 拡張後の位置。
		/// </returns>
		private static double[] SimplexExpanding([In]double[] x, [In]double[] xg) {

			int i;
			double[] xe;
			int n = x.Length;

			xe = new double[n];

			for (i = 0; i < x.Length; i++) {
				// The result is xe = 2·x − xg, which continues the line from xg through x by the
				// same distance again: x=(3,4) and xg=(2,2) give (4,6).
				xe[i] = x[i] * 2.0 - xg[i];
			}

			return xe;

		}

		/// <summary>
		/// 単体法における縮小。
		/// </summary>
		/// <param name="x">
		/// 縮小する頂点。
		/// </param>
		/// <param name="xg">
		/// 頂点の重心。
		/// </param>
		/// <returns>
		/// 縮小後の位置。
		/// </returns>
		private static double[] SimplexShrinking([In]double[] x, [In]double[] xg) {

			int i;
			double[] xc;
			int n = x.Length;

			xc = new double[n];

			for (i = 0; i < x.Length; i++) {
				// The result is the midpoint of x and xg: x=(4,0) and xg=(0,2) give (2,1).
				xc[i] = x[i] * 0.5 + xg[i] * 0.5;
			}

			return xc;

		}

		/// <summary>
		/// 単体法における偏徴原理。
		/// </summary>
		/// <param name="indexAtBest">
		/// 最良頂点のインデックス。
		/// </param>
		/// <param name="xList">
		/// 実数の一次元配列の行インデックスに単体の各頂点の値が、
		/// 列インデックスに変数ごとの値が収められた配列。
		/// </param>
		private static void SimplexDeflate(
			[In]int indexAtBest,
			[In][Out]double[][] xList
		) {

			int index, i;
			double[] x;
			// Vertices are updated in place in the rows of xList, so the caller's arrays change;
			// best is read through its own row, which the loop never writes.
			double[] best = xList[indexAtBest];

			for (index = 0; index < xList.Length; index++) {

				x = xList[index];

				if (index == indexAtBest) {
					continue;
				}

				for (i = 0; i < x.Length; i++) {
					// Every vertex other than the best one moves halfway toward it: best=(0,0) and
					// x=(2,4) become (1,2).
					x[i] = (x[i] + best[i]) * 0.5;
				}

			}

		}

		/// <summary>
		/// 3次スプライン補間のためのテーブルを生成する。
		/// </summary>
		/// <param name="xSeries">
		/// 入力データの横軸。
		/// </param>
		/// <param name="ySeries">
		/// 入力データの縦軸。
		/// </param>
		private static void MakeSplineTable(
			[In]double[] xSeries,
			[In]double[] ySeries
		) {

			int i;
			int n = xSeries.Length, ni, ni1;
			double
				h, y0, y1, yN, d1, d2,
				a, b, c, w, x;

			// ThreadStatic fields start as null on each new thread, so the arrays are created on
			// first use per thread. Their fixed length of maximumWLength caps xSeries at 7 points
			// before indexing fails.
			if (splineTable == null) {
				splineTable = new double[maximumWLength];
				splineH = new double[maximumWLength];
				splineD = new double[maximumWLength];
			}

			//自然スプライン補間
			splineTable[0] = 0.0;
			// Natural spline ends: the end unknowns are pinned at zero, and the solve below only
			// fills indices 1..n−2.
			splineTable[n - 1] = 0.0;

			// splineH[i] holds the width of interval i, and splineD[i+1] holds that interval's
			// slope, one slot later than the interval index.
			for (i = 0; i < n - 1; i++) {

				ni = i + 1;

				h = xSeries[ni] - xSeries[i];

				splineH[i] = h;
				splineD[ni] = (ySeries[ni] - ySeries[i]) / h;

			}

			// The first interior row's right side is the change in slope across knot 1, minus the
			// contribution of the fixed end value; that contribution is zero here.
			d1 = splineD[2] - splineD[1];
			h = splineH[0];
			y0 = splineTable[0];
			w = d1 - y0 * h;

			splineTable[1] = w;

			// splineD[1] has already supplied its slope above, so it is reused for the first
			// diagonal 2·(x2 − x0). Later diagonals overwrite splineD[i+1] only after the slopes
			// at i+1 and i+2 are read.
			x = (xSeries[2] - xSeries[0]) * 2.0;

			splineD[1] = x;

			// This is forward elimination of the tridiagonal system. The factor
			// splineH[i]/splineD[i] removes the sub-diagonal entry, and both the right side
			// (splineTable) and the diagonal (splineD) are updated. For n=3 the loop does not run.
			for (i = 1; i < n - 2; i++) {

				h = splineH[i] / splineD[i];

				ni = i + 1 + 1;
				ni1 = i + 1;

				y1 = splineTable[i];

				yN = splineD[ni] - splineD[ni1];

				b = yN - y1 * h;

				splineTable[i + 1] = b;

				a = (xSeries[ni] - xSeries[i]) * 2.0;

				c = a - splineH[i] * h;

				splineD[i + 1] = c;

			}

			// This folds the known end value at n−1 into the last interior row before back
			// substitution.
			d2 = splineTable[n - 2] - splineH[n - 2] * splineTable[n - 1];

			splineTable[n - 2] = d2;

			// Back substitution leaves, at each knot, the solution of h·z(i−1) + 2(h+h′)·z(i) +
			// h′·z(i+1) = slope change. Because the right side lacks the usual factor 6, z is one
			// sixth of the spline's second derivative.
			for (i = n - 2; i > 0; i--) {

				yN = splineTable[i] - splineTable[i + 1] * splineH[i];

				x = yN / splineD[i];

				splineTable[i] = x;

			}

		}





		/*テンプレートメソッド*/

		/// <summary>
		/// 一次元データ列を拡大または縮小する処理をする。
		/// </summary>
		/// <param name="method">
		/// 補間方法。
		/// </param>
		/// <param name="series">
		/// 拡大または縮小する一次元データ列。
		/// </param>
		/// <param name="scaledSeries">
		/// 拡大または縮小された一次元データ列を格納する配列。
		/// </param>
		/// <param name="startIndex">
		/// 要素の処理を開始するインデックス。
		/// </param>
		/// <param name="endIndex">
		/// 要素の処理を終了するインデックス。
		/// </param>
		private static void ScaleDataSeriesHandler(
			[In]InterpolatingMethod method,
			[In]double[] series,
			[Out]double[] scaledSeries,
			[In]int startIndex,
			[In]int endIndex
		) {

			#region 変数

			int
				i,
				index, indexA, indexB, indexC,
				sIndex, eIndex, si;
			double
				h, k, x, y, x0, z, x1, f, xx, xx0, xx1, w, m, w0, w1, z1, xk0, xk1, wk,
				dwm, m2, xm, m0_2zmh, a, mf, a1, h1,
				A, B, C, D, s, a2, h2, dA, dB, dC, sh, dd1_p13, dd1_p24, dd1, dd1_2;
			int
				x0i, x1i, fi, k0, k1, m0, m1, m0k, nx_2i, h0, h0i;
			double[] x0series, x1series;
			int nx;
			double[] coe;
			int nc, orderOfPolynominal;
			double score;
			double[] tmpCoe;
			double tmp, bestScore;
			Common.RangeD rM0;
			Common.Range rM;
			Common.RangeD rK;
			Common.Range rK0;
			Common.DblToIntMap mK;

			#endregion

			// There is no default branch, so any other method value leaves scaledSeries untouched.
			switch (method) {
				#region nearestNeighbor:
				case InterpolatingMethod.nearestNeighbor: {

					// Output indices 0..Length−1 and source indices 0..Length−1 are related
					// through mA. The WithLimit call is what keeps the looked-up index usable in
					// series.
					rK0 = new Common.Range(0, scaledSeries.Length - 1);

					rM = new Common.Range(0, series.Length - 1);

					Common.IntToIntMap mA = new DaldeRex.IntToIntMap(rM, rK0);

					for (i = startIndex; i <= endIndex; i++) {
						x = series[mA.ThickFToXWithLimit(i)];
						scaledSeries[i] = x;
					}

					break;
				}
				#endregion
				#region linear:
				case InterpolatingMethod.linear: {

					// Each source sample k is treated as covering k−0.5..k+0.5, so the output
					// spans whole cells rather than only the first-to-last sample centres.
					rK = new Common.RangeD(0.0 - 0.5, series.Length - 0.5);

					rK0 = new Common.Range(0, scaledSeries.Length - 1);

					Common.DblToIntMap mA = new DaldeRex.DblToIntMap(rK, rK0);

					for (i = startIndex; i <= endIndex; i++) {

						x = mA.ThickFToX(i);

						// A cast to int truncates toward zero, so a position in (−1,0) is forced
						// to −1 to act as the floor.
						if (x < 0) {
							indexC = -1;
						} else {
							indexC = (int)x;
						}

						indexB = indexC;
						indexA = indexC + 1;

						// Below the start, the missing neighbour −1 is mirrored to index 1. For
						// x=−0.3 this gives f=0.7, so the result is 0.7·series[0] + 0.3·series[1].
						if (indexC < 0) {
							indexB = -indexC;
						}

						fi = series.Length;

						// Past the end, the index is reflected about the last sample. With length
						// 5 and x=4.3, indexA=5 becomes 3, so the result is 0.7·series[4] +
						// 0.3·series[3].
						if (indexA >= fi) {
							indexA = fi * 2 - indexA - 2;
						}

						f = x - indexC;

						scaledSeries[i] = series[indexB] * (1 - f) + series[indexA] * f;

					}

					break;
				}
				#endregion
				#region neville:
				case InterpolatingMethod.neville: {

					rK0 = new DaldeRex.Range(
						0,
						scaledSeries.Length - 1
					);

					rK = new DaldeRex.RangeD(-0.5, series.Length - 0.5);

					mK = new DaldeRex.DblToIntMap(rK, rK0);

					for (i = startIndex; i <= endIndex; i++) {

						x = mK.ThickFToX(i);

						if (x < 0) {
							indexC = -1;
						} else {
							indexC = (int)x;
						}

						// A position landing exactly on a sample copies it without interpolation.
						if (x == indexC) {
							scaledSeries[i] = series[indexC];
							continue;
						}

						// The four nodes run from (int)(x+2)−3 to (int)(x+2). For x=2.4 these are
						// 1..4, two on each side of x.
						nx_2i = (int)(x + 2);

						k0 = nx_2i - 3;

						x0series = new double[4];
						x1series = new double[4];

						// x0series keeps the unmirrored positions so the curve is built in source
						// coordinates. Only the values are fetched through MirrorIndex, which lets
						// the window reach past either end of series.
						for (indexC = k0; indexC <= nx_2i; indexC++) {

							x0series[indexC - k0] = indexC;

							m0 = DaldeRex.General.MirrorIndex(indexC, series.Length);

							x1series[indexC - k0] = series[m0];

						}

						scaledSeries[i] = Algorithm.NevilleInterpolation(
							x0series,
							x1series,
							x
						);

					}

					break;
				}
				#endregion
				#region spline:
				case InterpolatingMethod.spline: {

					rK0 = new Common.Range(0, scaledSeries.Length - 1);

					rK = new Common.RangeD(-0.5, series.Length - 0.5);

					mK = new Common.DblToIntMap(rK, rK0);

					for (i = startIndex; i <= endIndex; i++) {

						x = mK.ThickFToX(i);

						if (x < 0) {
							indexC = -1;
						} else {
							indexC = (int)x;
						}

						if (x == indexC) {
							scaledSeries[i] = series[indexC];
							continue;
						}

						// This uses the same four-node window as the Neville branch; only the
						// interpolation routine differs.
						nx_2i = (int)(x + 2);

						k0 = nx_2i - 3;

						x0series = new double[4];
						x1series = new double[4];

						for (indexC = k0; indexC <= nx_2i; indexC++) {

							x0series[indexC - k0] = indexC;

							m0 = DaldeRex.General.MirrorIndex(indexC, series.Length);

							x1series[indexC - k0] = series[m0];

						}

						scaledSeries[i] = Algorithm.SplineInterpolation(
							x0series,
							x1series,
							x
						);

					}

					break;
				}
				#endregion
				#region lanczos:
				case InterpolatingMethod.lanczos: {

					rK0 = new DaldeRex.Range(
						0,
						scaledSeries.Length - 1
					);
					rK = new DaldeRex.RangeD(-0.5, series.Length - 0.5);
					mK = new DaldeRex.DblToIntMap(rK, rK0);

					for (i = startIndex; i <= endIndex; i++) {

						x = mK.ThickFToX(i);

						if (x < 0) {
							indexC = -1;
						} else {
							indexC = (int)x;
						}

						if (x == indexC) {
							scaledSeries[i] = series[indexC];
							continue;
						}

						// Six nodes run from (int)(x+3)−5 to (int)(x+3). For x=2.4 they are 0..5,
						// three on each side.
						nx_2i = (int)(x + 3);

						sh = 0.0;

						s = 0.0;

						for (indexC = nx_2i - 5; indexC <= nx_2i; indexC++) {

							// The weight is sin(πt)·sin(πt/3)·3/(πt)², a sinc windowed by a
							// three-lobe sinc, with t=|k−x|. The exact-sample case above keeps t
							// from ever being zero here.
							a = Math.Abs(indexC - x) * Math.PI;

							a2 = Math.Sin(a / 3) * (Math.Sin(a) * 3) / (a * a);

							sh += a2;

							k0 = DaldeRex.General.MirrorIndex(indexC, series.Length);

							s += series[k0] * a2;

						}

						// Dividing by the weight sum makes the weights add to one, so a constant
						// series stays constant.
						scaledSeries[i] = s / sh;

					}

					break;
				}
				#endregion
				#region bicubic:
				case InterpolatingMethod.bicubic: {

					rK0 = new DaldeRex.Range(
						0,
						scaledSeries.Length - 1
					);
					rK = new DaldeRex.RangeD(-0.5, series.Length - 0.5);
					mK = new DaldeRex.DblToIntMap(rK, rK0);

					for (i = startIndex; i <= endIndex; i++) {

						x = mK.ThickFToX(i);

						if (x < 0) {
							indexC = -1;
						} else {
							indexC = (int)x;
						}

						if (x == indexC) {
							scaledSeries[i] = series[indexC];
							continue;
						}

						// This takes the same six-node window as Lanczos, but the kernel is zero
						// beyond distance 2, so only four nodes add weight.
						nx_2i = (int)(x + 3);

						sh = 0.0;

						s = 0.0;

						for (indexC = nx_2i - 5; indexC <= nx_2i; indexC++) {

							a = Math.Abs(indexC - x);

							a2 = 0.0;

							x0 = a * a;

							x1 = Math.Abs(x0 * a);

							a = Math.Abs(a);

							// The kernel is a³−2a²+1 for a≤1 and −a³+5a²−8a+4 for 1<a≤2. For x=2.4
							// the weights at distances 0.4, 0.6, 1.4 and 1.6 are 0.744, 0.496,
							// −0.144 and −0.096, which sum to 1.0.
							if (a <= 1.0) {
								a2 = (x1 - x0 * 2.0 + 1.0);
							} else if (a <= 2.0) {
								a2 = (x1 * -1.0 - x0 * -5.0 - a * 8.0 - -4.0);
							}

							sh += a2;

							k0 = DaldeRex.General.MirrorIndex(indexC, series.Length);

							s += series[k0] * a2;

						}

						scaledSeries[i] = s / sh;

					}

					break;
				}
				#endregion
				#region adaptive:
				case InterpolatingMethod.adaptive: {



					// The two node arrays are shared by the three candidate windows. The
					// interpolated value is taken inside the loop while each window's data is
					// still in them.
					x0series = new double[4];
					x1series = new double[4];

					rK0 = new DaldeRex.Range(
						0,
						scaledSeries.Length - 1
					);
					rK = new DaldeRex.RangeD(-0.5, series.Length - 0.5);
					mK = new DaldeRex.DblToIntMap(rK, rK0);

					for (i = startIndex; i <= endIndex; i++) {

						x = mK.ThickFToX(i);

						if (x < 0) {
							indexC = -1;
						} else {
							indexC = (int)x;
						}

						if (x == indexC) {
							scaledSeries[i] = series[indexC];
							continue;
						}

						h = x;

						// The cast truncates toward zero, so one is subtracted for negative h. For
						// h=2.4, h0=0 and the three windows are nodes 0..3, 1..4 and 2..5, each
						// covering 2..3.
						h0 = (int)(h - 2.0);

						if (h < 0) {
							h0--;
						}

						bestScore = double.MaxValue;

						y = 0.0;

						for (h0i = h0; h0i < h0 + 3; h0i++) {

							k0 = h0i + 3;

							indexC = h0i;

							while (indexC <= k0) {

								x0series[indexC - h0i] = indexC;

								m0 = DaldeRex.General.MirrorIndex(indexC, series.Length);

								x1series[indexC - h0i] = series[m0];

								indexC++;

							}

							// Each window gets a degree-2 LeastSquares fit, and its score is the
							// sum of squared residuals of that fit at the four nodes.
							coe = LeastSquares(x0series, x1series, 2);
							score = 0.0;

							indexC = h0i;

							while (indexC <= k0) {

								m0 = DaldeRex.General.MirrorIndex(indexC, series.Length);

								mf = series[m0] - CalcPolynomial(coe, indexC);

								score += mf * mf;

								indexC++;

							}

							// Strict < keeps the earliest window on ties. Only the window whose
							// points lie closest to a parabola is used for the spline value.
							if (score < bestScore) {
								y = Algorithm.SplineInterpolation(x0series, x1series, h);
								bestScore = score;
							}

						}

						// If no score beats double.MaxValue, for example when every score is NaN,
						// the output is 0.
						scaledSeries[i] = y;

					}

					break;
				}
				#endregion
			}

		}

		/// <summary>
		/// 一次元データ列を部分的に拡大または縮小する処理をする。
		/// </summary>
		/// <param name="method">
		/// 補間方法。
		/// </param>
		/// <param name="series">
		/// 拡大または縮小する一次元データ列。
		/// </param>
		/// <param name="scaledSeries">
		/// 拡大または縮小された一次元データ列を格納する配列。
		/// </param>
		/// <param name="startIndexOfSeries">
		/// 拡大または縮小する一次元データ列を格納していたときの先頭のインデックス。
		/// </param>
		/// <param name="seriesLength">
		/// 一次元データ列の要素数。
		/// </param>
		/// <param name="startIndex">
		/// 要素の処理を開始するインデックス。
		/// </param>
		/// <param name="endIndex">
		/// 要素の処理を終了するインデックス。
		/// </param>
		private static void ScaleDataSeriesPartiallyHandler(
			[In]InterpolatingMethod method,
			[In]double[] series,
			[Out]double[] scaledSeries,
			[In]int startIndexOfSeries,
			[In]int seriesLength,
			[In]int startIndex,
			[In]int endIndex
		) {

			#region 変数

			int
				i,
				index, indexA, indexB, indexC,
				sIndex, eIndex, si, endPlusAlpha;
			double
				h, k, x, y, x0, z, x1, f, xx, xx0, xx1, w, m, w0, w1, z1, xk0, xk1, wk,
				dwm, m2, xm, m0_2zmh, a, mf, a1, h1, tmpFlt,
				A, B, C, D, s, a2, h2, dA, dB, dC, sh, dd1_p13, dd1_p24, dd1, dd1_2;
			int
				x0i, x1i, k1, m0, m1, m0k, nx_2i, i0, nxi, h0, h0i;
			double[] x0series, x1series;
			int nx, index01;
			double[] coe;
			int nc;
			double score;
			double[] variable;
			double tmp, bestScore;
			Common.RangeD rK;
			Common.RangeD rM0;
			Common.Range rM;
			Common.Range rK0;
			Common.DblToIntMap mK;

			#endregion

			// This matches the full-series handler, except that the output spans only the source
			// indices startIndexOfSeries..startIndexOfSeries+seriesLength−1 of series.
			switch (method) {
				#region nearestNeighbor:
				case InterpolatingMethod.nearestNeighbor: {

					rK0 = new Common.Range(0, scaledSeries.Length - 1);

					// Only the chosen sub-range is stretched over the whole output, so each output
					// index maps into that slice of series.
					rM = new Common.Range(
						startIndexOfSeries,
						startIndexOfSeries + seriesLength - 1
					);

					Common.IntToIntMap mA = new DaldeRex.IntToIntMap(rM, rK0);

					for (i = startIndex; i <= endIndex; i++) {
						x = series[mA.ThickFToXWithLimit(i)];
						scaledSeries[i] = x;
					}

					break;
				}
				#endregion
				#region linear:
				case InterpolatingMethod.linear: {

					// The cell-edge range is shifted by startIndexOfSeries. The mirroring below
					// still reflects at index 0 and series.Length, not at the edges of the
					// sub-range.
					rK = new Common.RangeD(
						startIndexOfSeries - 0.5,
						startIndexOfSeries + seriesLength - 0.5
					);

					rK0 = new Common.Range(0, scaledSeries.Length - 1);

					Common.DblToIntMap mA = new DaldeRex.DblToIntMap(rK, rK0);

					for (i = startIndex; i <= endIndex; i++) {

						x = mA.ThickFToX(i);

						if (x < 0) {
							indexC = -1;
						} else {
							indexC = (int)x;
						}

						indexB = indexC;
						indexA = indexC + 1;

						if (indexC < 0) {
							indexB = -indexC;
						}

						// Reflection uses the full array length, so neighbours beyond the
						// sub-range are read from series itself wherever they exist.
						nxi = series.Length;

						if (indexA >= nxi) {
							indexA = nxi * 2 - indexA - 2;
						}

						f = x - indexC;

						scaledSeries[i] = series[indexB] * (1 - f) + series[indexA] * f;

					}

					break;
				}
				#endregion
				#region neville:
				case InterpolatingMethod.neville: {

					rK0 = new DaldeRex.Range(
						0,
						scaledSeries.Length - 1
					);

					rK = new DaldeRex.RangeD(
						startIndexOfSeries - 0.5,
						startIndexOfSeries + seriesLength - 0.5
					);

					mK = new Common.DblToIntMap(rK, rK0);

					for (i = startIndex; i <= endIndex; i++) {

						x = mK.ThickFToX(i);

						if (x < 0) {
							indexC = -1;
						} else {
							indexC = (int)x;
						}

						if (x == indexC) {
							scaledSeries[i] = series[indexC];
							continue;
						}

						nx_2i = (int)(x + 2);

						k1 = nx_2i - 3;

						x0series = new double[4];
						x1series = new double[4];

						for (indexC = k1; indexC <= nx_2i; indexC++) {

							x0series[indexC - k1] = indexC;

							m0 = DaldeRex.General.MirrorIndex(indexC, series.Length);

							x1series[indexC - k1] = series[m0];

						}

						scaledSeries[i] = Algorithm.NevilleInterpolation(
							x0series,
							x1series,
							x
						);

					}

					break;
				}
				#endregion
				#region spline:
				case InterpolatingMethod.spline: {

					rK0 = new Common.Range(0, scaledSeries.Length - 1);

					rK = new DaldeRex.RangeD(
						startIndexOfSeries - 0.5,
						startIndexOfSeries + seriesLength - 0.5
					);

					mK = new Common.DblToIntMap(rK, rK0);

					for (i = startIndex; i <= endIndex; i++) {

						// The source position is kept in y here instead of x; the steps are the
						// same as in the other branches.
						y = mK.ThickFToX(i);

						if (y < 0) {
							indexC = -1;
						} else {
							indexC = (int)y;
						}

						if (y == indexC) {
							scaledSeries[i] = series[indexC];
							continue;
						}

						nx_2i = (int)(y + 2);

						k1 = nx_2i - 3;

						x0series = new double[4];
						x1series = new double[4];

						for (indexC = k1; indexC <= nx_2i; indexC++) {

							x0series[indexC - k1] = indexC;

							m0 = DaldeRex.General.MirrorIndex(indexC, series.Length);

							x1series[indexC - k1] = series[m0];

						}

						scaledSeries[i] = Algorithm.SplineInterpolation(
							x0series,
							x1series,
							y
						);

					}

					break;
				}
				#endregion
				#region lanczos:
				case InterpolatingMethod.lanczos: {

					rK0 = new DaldeRex.Range(
						0,
						scaledSeries.Length - 1
					);
					rK = new DaldeRex.RangeD(
						startIndexOfSeries - 0.5,
						startIndexOfSeries + seriesLength - 0.5
					);
					mK = new Common.DblToIntMap(rK, rK0);

					for (i = startIndex; i <= endIndex; i++) {

						x = mK.ThickFToX(i);

						if (x < 0) {
							indexC = -1;
						} else {
							indexC = (int)x;
						}

						if (x == indexC) {
							scaledSeries[i] = series[indexC];
							continue;
						}

						nx_2i = (int)(x + 3);

						s = 0.0;

						sh = 0.0;

						// The names are swapped relative to the full-series handler: s sums the
						// weights and sh the weighted values, so sh/s is the same normalised
						// result.
						for (indexC = nx_2i - 5; indexC <= nx_2i; indexC++) {

							a = Math.Abs(indexC - x) * Math.PI;

							a2 = Math.Sin(a / 3) * (Math.Sin(a) * 3) / (a * a);

							s += a2;

							k1 = DaldeRex.General.MirrorIndex(indexC, series.Length);

							sh += series[k1] * a2;

						}

						scaledSeries[i] = sh / s;

					}

					break;
				}
				#endregion
				#region bicubic:
				case InterpolatingMethod.bicubic: {

					rK0 = new DaldeRex.Range(
						0,
						scaledSeries.Length - 1
					);
					rK = new DaldeRex.RangeD(
						startIndexOfSeries - 0.5,
						startIndexOfSeries + seriesLength - 0.5
					);
					mK = new Common.DblToIntMap(rK, rK0);

					for (i = startIndex; i <= endIndex; i++) {

						x = mK.ThickFToX(i);

						if (x < 0) {
							indexC = -1;
						} else {
							indexC = (int)x;
						}

						if (x == indexC) {
							scaledSeries[i] = series[indexC];
							continue;
						}

						nx_2i = (int)(x + 3);

						sh = 0.0;

						s = 0.0;

						for (indexC = nx_2i - 5; indexC <= nx_2i; indexC++) {

							a = Math.Abs(indexC - x);

							a2 = 0.0;

							x0 = a * a;

							x1 = Math.Abs(x0 * a);

							a = Math.Abs(a);

							if (a <= 1.0) {
								a2 = (x1 - x0 * 2.0 + 1.0);
							} else if (a <= 2.0) {
								a2 = (x1 * -1.0 - x0 * -5.0 - a * 8.0 - -4.0);
							}

							sh += a2;

							k1 = DaldeRex.General.MirrorIndex(indexC, series.Length);

							s += series[k1] * a2;

						}

						scaledSeries[i] = s / sh;

					}

					break;
				}
				#endregion
				#region adaptive:
				case InterpolatingMethod.adaptive: {

					x0series = new double[4];
					x1series = new double[4];

					rK0 = new DaldeRex.Range(
						0,
						scaledSeries.Length - 1
					);
					rK = new DaldeRex.RangeD(
						startIndexOfSeries - 0.5,
						startIndexOfSeries + seriesLength - 0.5
					);
					mK = new Common.DblToIntMap(rK, rK0);

					for (i = startIndex; i <= endIndex; i++) {

						x = mK.ThickFToX(i);

						if (x < 0) {
							indexC = -1;
						} else {
							indexC = (int)x;
						}

						if (x == indexC) {
							scaledSeries[i] = series[indexC];
							continue;
						}

						// Candidate windows are chosen exactly as in the full-series adaptive
						// branch. Node positions stay in whole-array coordinates, so the windows
						// can extend outside the sub-range.
						h = x;

						h0i = (int)(h - 2.0);

						if (h < 0) {
							h0i--;
						}

						bestScore = double.MaxValue;

						y = 0.0;

						for (h0 = h0i; h0 < h0i + 3; h0++) {

							k1 = h0 + 3;

							indexC = h0;

							while (indexC <= k1) {

								x0series[indexC - h0] = indexC;

								m0 = DaldeRex.General.MirrorIndex(indexC, series.Length);

								x1series[indexC - h0] = series[m0];

								indexC++;

							}

							coe = LeastSquares(x0series, x1series, 2);
							score = 0.0;

							indexC = h0;

							while (indexC <= k1) {

								m0 = DaldeRex.General.MirrorIndex(indexC, series.Length);

								tmpFlt = series[m0] - CalcPolynomial(coe, indexC);

								score += tmpFlt * tmpFlt;

								indexC++;

							}

							if (score < bestScore) {
								y = Algorithm.SplineInterpolation(x0series, x1series, h);
								bestScore = score;
							}

						}

						scaledSeries[i] = y;

					}

					break;
				}
				#endregion
			}

		}

	}
}
