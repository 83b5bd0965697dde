/*
 * Range workers for the Algorithm class: each method takes an inclusive startIndex..endIndex and
 * fills only the output slots belonging to that slice, so one job can be cut into chunks that run
 * the same handler. They cover image rescaling with four interpolation kernels, dense row-major
 * matrix and vector arithmetic (including AᵀA and the augmented matrix [AᵀA | Aᵀb]), and 1-D
 * smoothing filters (moving average, epsilon, non-local means, sliding variance), each in a
 * mirrored-edge and a wrap-around variant. The methods are static and keep no fields; filters
 * needing scratch space allocate it inside each call. InnerProductHandler returns a partial sum
 * that the caller must add across chunks.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DaldeRex;
using Caldafen.Image;

namespace Caldafen.SignalProcess
{
	public abstract partial class Algorithm
	{
		/// <summary>
		/// startIndex..endIndex are row numbers of scaledImage. Both images are flat row-major
		/// arrays, so output pixel (x, row) sits at xSize*row + x. Each case maps the output row
		/// and column back to source coordinates and fills the whole row.
		/// </summary>
		static void ScaleImageHandler([In] InterpolatingMethod method,
			[In] SimpleImage image, [Out] SimpleImage scaledImage,
			[In] int startIndex, [In] int endIndex)
		{
			int imWidth = image.PixelSize.Width,
				xSize = scaledImage.PixelSize.Width,
				imHeight = image.PixelSize.Height;
			double[] imData = image.Data,
				xData = scaledImage.Data;

			switch (method)
			{
				case InterpolatingMethod.nearestNeighbor:
					// The two integer maps turn an output row or column into one source row or
					// column. yw is the flat offset of the chosen source row.
					var yDic = new IntToIntMap(new Range(0, imHeight - 1),
						new Range(0, scaledImage.PixelSize.Height - 1));
					var xDic = new IntToIntMap(new Range(0, imWidth - 1),
						new Range(0, xSize - 1));

					for (int xy = startIndex; xy <= endIndex; xy++)
					{
						int baseCnt = xSize * xy,
							yw = yDic.ThickFToXWithLimit(xy) * imWidth;

						for (int x = 0; x < xSize; x++)
						{
							int w = xDic.ThickFToXWithLimit(x);

							xData[baseCnt + x] = imData[w + yw];
						}
					}
					break;
				case InterpolatingMethod.linear:
					// The real-valued source ranges run from -0.5 to size-0.5, the outer edges of
					// the first and last pixels, so integer coordinates are pixel centres. The
					// lanczos and bicubic cases reuse the same ranges.
					var xValueDic = new DblToIntMap(new RangeD(-.5, imWidth - .5), new Range(0, xSize - 1));
					var yValueDic = new DblToIntMap(new RangeD(-.5, imHeight - .5),
						new Range(0, scaledImage.PixelSize.Height - 1));

					for (int xy = startIndex; xy <= endIndex; xy++)
					{
						double readY = yValueDic.ThickFToX(xy);
						// A plain (int) cast truncates toward zero, so readY = -0.3 would give 0.
						// Forcing -1 keeps itY below readY: itY = -1, pY = 0.7, nY = 0.3.
						int itY = readY < 0 ? -1 : (int)readY,
							thisWY = General.MirrorIndex(itY, imHeight) * imWidth,
							nextWY = General.MirrorIndex(itY + 1, imHeight) * imWidth;
						double pY = readY - itY,
							nY = 1 - pY;

						// Start of this output row in xData.
						int cnt = xSize * xy;

						for (int x = 0; x < xSize; x++)
						{
							double readX = xValueDic.ThickFToX(x);
							int thisX = readX < 0 ? -1 : (int)readX;
							// Example: readX = 2.25 gives thisX = 2, p = 0.25, n = 0.75. Column 2
							// then gets weight 0.75 and column 3 gets 0.25.
							double p = readX - thisX,
								n = 1 - p;
							int nextX = thisX + 1;

							// Both neighbours, including -1 or the column one past the end, go
							// through General.MirrorIndex before they index imData.
							thisX = General.MirrorIndex(thisX, imWidth);
							nextX = General.MirrorIndex(nextX, imWidth);

							// The four bilinear weights (p or n) × (pY or nY) add up to 1.
							xData[cnt + x] = imData[thisWY + nextX] * (p * nY) +
								imData[thisWY + thisX] * (n * nY) +
								imData[nextWY + thisX] * (n * pY) +
								imData[nextWY + nextX] * (p * pY);
						}
					}
					return;
				case InterpolatingMethod.lanczos:
					xValueDic = new DblToIntMap(new RangeD(-.5, imWidth - .5),
						new Range(0, xSize - 1));
					yValueDic = new DblToIntMap(new RangeD(-.5, imHeight - .5),
						new Range(0, scaledImage.PixelSize.Height - 1));

					// These ranges only serve the exact-hit test that skips the kernel below.
					RangeD hRgn = new RangeD(0, imWidth - 1),
						vRgn = new RangeD(0, imHeight - 1);

					for (int xy = startIndex; xy <= endIndex; xy++)
					{
						double readY = yValueDic.ThickFToX(xy);
						// The window covers rows ty-5..ty, six rows. Example: readY = 4.4 gives ty
						// = 7, so rows 2..7 are used, that is iy-2..iy+3.
						int iy = (int)readY,
							ty = (int)(readY + 3);
						var vSt = ty - 5;
						// True only when the sample row falls exactly on a source row inside the
						// image.
						bool yFixed = readY == iy && vRgn.Contains(iy);

						int cnt = xSize * xy;

						for (int x = 0; x < xSize; x++)
						{
							double readX = xValueDic.ThickFToX(x);
							int ix = (int)readX,
								tx = (int)(readX + 3);
							var hSt = tx - 5;

							// When readX and readY both land exactly on an in-range pixel, that
							// pixel is copied (else branch). This also keeps the kernel from being
							// evaluated at distance zero, where its formula is 0/0.
							if ((readX != ix || !hRgn.Contains(ix)) || !yFixed)
							{
								// Lanczosで補間
								double infSum = 0, sum = 0;

								for (int y = vSt; y <= ty; y++)
								{
									double yDiff = readY - y;
									var ydSq = yDiff * yDiff;
									var shiftY3 = General.MirrorIndex(y, imHeight) * imWidth;

									// ix is reused as the column counter, so its truncated value
									// is lost here. The else branch reads ix only when this loop
									// has not run.
									for (ix = hSt; ix <= tx; ix++)
									{
										double xDiff = readX - ix;
										int thisX = General.MirrorIndex(ix, imWidth);

										// Radial form of the three-lobe Lanczos kernel: r is π
										// times the 2-D distance, and the weight is
										// 3·sin(r/3)·sin(r)/r².
										double r = Math.Sqrt(xDiff * xDiff + ydSq) * Math.PI,
											sin = (Math.Sin(r / 3) * Math.Sin(r) * 3) / (r * r);

										infSum += sin;
										sum += imData[shiftY3 + thisX] * sin;
									}
								}
								// Dividing by the weight total normalises the weights to sum to 1,
								// because the sampled kernel values do not.
								sum /= infSum;

								xData[cnt + x] = sum;
							}
							else
							{
								// Exact hit: copy the source pixel unchanged.
								xData[cnt + x] = imData[iy * imWidth + ix];
							}
						}
					}
					return;
				case InterpolatingMethod.bicubic:
					xValueDic = new DblToIntMap(new RangeD(-.5, imWidth - .5),
						new Range(0, xSize - 1));
					yValueDic = new DblToIntMap(new RangeD(-.5, imHeight - .5),
						new Range(0, scaledImage.PixelSize.Height - 1));

					RangeD hRgn2 = new RangeD(0, imWidth - 1),
						vRgn2 = new RangeD(0, imHeight - 1);

					for (int xy = startIndex; xy <= endIndex; xy++)
					{
						double readY = yValueDic.ThickFToX(xy);
						int iy = (int)readY,
							ty = (int)(readY + 3);
						var vSt = ty - 5;
						bool yFixed = readY == iy && vRgn2.Contains(iy);

						int cnt = xSize * xy;

						for (int x = 0; x < xSize; x++)
						{
							double readX = xValueDic.ThickFToX(x);
							int ix = (int)readX,
								tx = (int)(readX + 3);
							var hSt = tx - 5;

							if ((readX != ix || !hRgn2.Contains(ix)) || !yFixed)
							{
								// Bicubicで補間
								double infSum = 0, sum = 0;

								for (int y = vSt; y <= ty; y++)
								{
									double yDiff = readY - y;
									var ydSq = yDiff * yDiff;
									var shiftY3 = General.MirrorIndex(y, imHeight) * imWidth;

									for (ix = hSt; ix <= tx; ix++)
									{
										double xDiff = readX - ix;
										int thisX = General.MirrorIndex(ix, imWidth);

										// Cubic convolution kernel with a = -1, applied to the 2-D
										// distance over the same 6×6 window. The weight is 1 at r
										// = 0 and 0 beyond r = 2, so only nearby taps count.
										var r = Math.Sqrt(xDiff * xDiff + ydSq);
										double sin = 0;
										var rrr = Math.Abs(r * r * r);
										r = Math.Abs(r);

										// For 1 < r ≤ 2 the expression reduces to -r³ + 5r² - 8r +
										// 4.
										if (r <= 1)
											sin = rrr - (r * r) * 2 + 1;
										else if (r <= 2)
											sin = rrr * -1 -
												(r * r) * -5 -
												r * 8 - -4;

										infSum += sin;
										sum += imData[shiftY3 + thisX] * sin;
									}
								}
								// Normalise by the weight total, as in the lanczos case.
								sum /= infSum;
								xData[cnt + x] = sum;
							}
							else
							{
								xData[cnt + x] = imData[iy * imWidth + ix];
							}
						}
					}
					break;
			}
		}

		/// <summary>
		/// Builds the m×m matrix AᵀA from the n×m row-major matrix ab (m = width, n = height). Each
		/// t in the range fills output row t.
		/// </summary>
		static void ToSymmetricHandler([In] double[] ab, [In] Size abSize,
			[Out] double[] symmetricAb, [In] int startIndex, [In] int endIndex)
		{
			var m = abSize.Width;
			var n = abSize.Height;
			var imm = m - 1;
			var abcSize = imm + 1;
			for (int t = startIndex; t <= endIndex; t++)
			{
				if (imm >= 0)
				{
					var index = abcSize * t;
					// offset + index + col simplifies to k + r*m, where k is the output column and
					// r the source row. So each sum is Σ_r ab[r*m+k]·ab[r*m+t]. Example: m = 2, n
					// = 3, t = 0, k = 1 gives ab[1]ab[0] + ab[3]ab[2] + ab[5]ab[4].
					var offset = -(index + t);
					var count = imm + 1;
					while (count > 0)
					{
						var rows = n;
						var sum = 0.0;
						var col = t;
						while (rows > 0)
						{
							sum = ab[offset + index + col] * ab[col] + sum;
							col += m;
							rows--;
						}
						symmetricAb[index] = sum;
						index++;
						count--;
					}
				}
			}
		}

		/// <summary>
		/// Treats a as an m×n row-major matrix with m = b.Length rows. Row k of symmetricAb has
		/// stride n+1: its first n entries are row k of AᵀA, and its last entry is (Aᵀb)[k]. This
		/// is the augmented matrix of the normal equations AᵀA·x = Aᵀb.
		/// </summary>
		static void ToSymmetricInIsolationHandler([In] double[] a, [In] double[] b,
			[Out] double[] symmetricAb, [In] int startIndex, [In] int endIndex)
		{
			var m = b.Length;
			var n = a.Length / m;
			var abcSize = n + 1;
			int i,
				j;
			for (var k = startIndex; k <= endIndex; k++)
			{
				if (n > 0)
				{
					var index = abcSize * k;
					// Same index collapse as ToSymmetricHandler: the read becomes a[j + r*n]·a[k +
					// r*n] for output column j.
					var offset = -(index + k);
					var count = n;
					while (count > 0)
					{
						var rows = m;
						var sum = 0.0;
						var col = k;
						while (rows > 0)
						{
							sum = a[offset + index + col] * a[col] + sum;
							col += n;
							rows--;
						}
						symmetricAb[index] = sum;
						index++;
						count--;
					}
				}
				// Dot product of column k of a with b: j steps down the column by n while i walks
				// through b.
				var sumB = 0.0;
				i = 0;
				if (i < m)
				{
					j = k;
					while (true)
					{
						sumB = a[j] * b[i] + sumB;
						i++;
						j += n;
						if (i >= m)
							break;
					}
				}
				// Last slot of row k, the right-hand-side column.
				symmetricAb[abcSize * k + n] = sumB;
			}
		}

		/// <summary>
		/// Returns only this slice's partial dot product. Chunk results must be summed for the full
		/// inner product.
		/// </summary>
		static double InnerProductHandler([In] double[] x, [In] double[] y,
			[In] int startIndex, [In] int endIndex)
		{
			var result = 0.0;
			for (var i = startIndex; i <= endIndex; i++)
				result = x[i] * y[i] + result;
			return result;
		}

		static void SubtractHandler([In] double[] x, [In] double[] y,
			[Out] double[] z, [In] int startIndex, [In] int endIndex)
		{
			for (var i = startIndex; i <= endIndex; i++)
				z[i] = x[i] - y[i];
		}

		static void AddHandler([In] double[] x, [In] double[] y,
			[Out] double[] z, [In] int startIndex, [In] int endIndex)
		{
			for (var i = startIndex; i <= endIndex; i++)
				z[i] = x[i] + y[i];
		}

		static void AddWithCoefficientHandler([In] double[] x, [In] double a,
			[In] double[] y, [Out] double[] z, [In] int startIndex, [In] int endIndex)
		{
			// z = x + a·y.
			for (var i = startIndex; i <= endIndex; i++)
				z[i] = y[i] * a + x[i];
		}

		static void AddConstantHandler([In] double[] a, [In] double c,
			[Out] double[] ac,[In] int startIndex, [In] int endIndex)
		{
			for (var i = startIndex; i <= endIndex; i++)
				ac[i] = a[i] + c;
		}

		/// <summary>
		/// Adds c to the diagonal of a square row-major matrix whose side is taken as the truncated
		/// square root of a.Length.
		/// </summary>
		static void AddDiagHandler([In] double[] a, [In] double c,
			[Out] double[] ac, [In] int startIndex, [In] int endIndex)
		{
			var size = (int)Math.Sqrt(a.Length);
			for (var i = startIndex; i <= endIndex; i++)
			{
				ac[i] = a[i];
				// Column equals row. Example with size 3: i = 4 gives 1 == 1 (diagonal), while i =
				// 5 gives 2 vs 1 (not diagonal).
				if (i % size == i / size)
					ac[i] = ac[i] + c;
			}
		}

		static void MultiplyConstantHandler([In] double[] a, [In] double c,
			[Out] double[] ac, [In] int startIndex, [In] int endIndex)
		{
			for (var i = startIndex; i <= endIndex; i++)
				ac[i] = a[i] * c;
		}

		static void DivideConstantHandler([In] double[] a, [In] double c,
			[Out] double[] ac, [In] int startIndex, [In] int endIndex)
		{
			for (var i = startIndex; i <= endIndex; i++)
				ac[i] = a[i] / c;
		}

		/// <summary>
		/// i runs over the flat output of x·y, which has ySize.Width columns. The inner dimension
		/// is xSize.Width, so y must have at least that many rows.
		/// </summary>
		static void MultiplyHandler([In] double[] x, [In] Size xSize,
			[In] double[] y, [In] Size ySize, [Out] double[] xy, [In] int startIndex,
			[In] int endIndex)
		{
			var width = ySize.Width;
			for (var i = startIndex; i <= endIndex; ++i)
			{
				var col = i % width;
				var row = i / width;
				var sum = 0.0;
				for (var k = 0; k < xSize.Width; ++k)
				{
					var xIndex = xSize.Width * row + k;
					var yIndex = ySize.Width * k + col;
					sum = x[xIndex] * y[yIndex] + sum;
				}
				xy[row * width + col] = sum;
			}
		}

		/// <summary>
		/// ax[t] is the dot product of row t of a (row length x.Length) with x.
		/// </summary>
		static void MultiplyVectorHandler([In] double[] a, [In] double[] x,
			[Out] double[] ax, [In] int startIndex, [In] int endIndex)
		{
			var width = x.Length;
			for (var t = startIndex; t <= endIndex; t++)
			{
				var d = 0.0;
				var index = width * t;
				for (var i = 0; i < width; i++)
					d = a[index + i] * x[i] + d;
				ax[t] = d;
			}
		}

		/// <summary>
		/// i indexes aT, whose rows have a's height as their width. So i / height is a's column and
		/// i % height is a's row. Example: width 3, height 2, i = 1 gives row 1, col 0, so aT[1] =
		/// a[3].
		/// </summary>
		static void TransposeHandler([In] double[] a, [Out] double[] aT,
			[In] Size matrixSize, [In] int startIndex, [In] int endIndex)
		{
			var width = matrixSize.Width;
			var height = matrixSize.Height;
			for (var i = startIndex; i <= endIndex; ++i)
			{
				int row = i % height;
				int col = i / height;
				aT[i] = a[row * width + col];
			}
		}

		static void MovingAverageHandler([In] double[] dataSeries,
			[Out] double[] smoothedSeries, [In] int windowWidth, 
			[In] int startIndex, [In] int endIndex)
		{
			int i;
			double sum;
			int mirrored;

			int ds = dataSeries.Length;
			var halfWidth = windowWidth / 2;

			for (i = startIndex; i <= endIndex; i++)
			{
				var width = (double)windowWidth;
				sum = 0;
				// The window starts windowWidth/2 samples before i and has windowWidth samples.
				// For an even width it is off-centre: width 4 at i = 10 covers 8..11.
				var start = i - halfWidth;
				var j = 0;

				while (j < windowWidth)
				{
					// Positions before the start or past the end go through General.MirrorIndex.
					mirrored = General.MirrorIndex(j + start, ds);
					sum += dataSeries[mirrored];
					j++;
				}

				smoothedSeries[i] = sum / width;
			}
		}

		static void MovingAverageByRingBufferHandler([In] double[] dataSeries,
			[Out] double[] smoothedSeries, [In] int windowWidth, 
			[In] int startIndex, [In] int endIndex)
		{
			int index;
			int i;
			int position;
			double sum;

			int ds = dataSeries.Length;
			var halfWidth = windowWidth / 2;

			for (i = startIndex; i <= endIndex; i++)
			{
				var width = (double)windowWidth;
				sum = 0;
				var start = i - halfWidth;
				var j = 0;

				while (j < windowWidth)
				{
					position = start + j;
					index = position;

					// Wraps by one series length at most, so the window must not reach more than
					// ds samples past either end.
					if (position < 0)
						index = position + ds;

					if (index >= ds)
						index -= ds;

					sum += dataSeries[index];
					j++;
				}

				smoothedSeries[i] = sum / width;
			}
		}

		static void EpsilonFilterHandler([In] double epsilon, [In] double[] dataSeries,
			[In] double[] mask, [Out] double[] smoothedSeries, [In] int startIndex,
			[In] int endIndex)
		{
			int j;
			int i;
			double diff;
			double sum;
			double center;
			int ds = dataSeries.Length;
			var halfMask = mask.Length / 2;

			for (i = startIndex; i <= endIndex; i++)
			{
				// The mask spans i - halfMask..i + halfMask. maskOffset + j equals j - start,
				// which runs from 0 to 2*halfMask.
				int start = i - halfMask;
				int maskOffset = halfMask - i;
				int width = halfMask * 2;
				center = dataSeries[i];
				sum = 0;

				for (j = start; j <= width + start; j++)
				{
					diff = dataSeries[General.MirrorIndex(j, ds)] - center;

					// Neighbours differing from the centre by more than epsilon contribute a zero
					// difference, so they act as if they equalled the centre value. Example:
					// epsilon 10, centre 100, neighbour 150 counts as 100.
					if (Math.Abs(diff) > epsilon)
						diff = 0;

					sum += mask[maskOffset + j] * diff;
				}

				// The result is the centre plus the mask-weighted sum of the kept differences.
				smoothedSeries[i] = sum + center;
			}
		}

		static void EpsilonFilterByRingBufferHandler([In] double epsilon,
			[In] double[] dataSeries, [In] double[] mask, [Out] double[] smoothedSeries,
			[In] int startIndex, [In] int endIndex)
		{
			int j;
			int i;
			double diff;
			double sum;
			double center;

			int ds = dataSeries.Length;
			var halfMask = mask.Length / 2;

			for (i = startIndex; i <= endIndex; i++)
			{
				int start = i - halfMask;
				int maskOffset = halfMask - i;
				int width = halfMask * 2;
				center = dataSeries[i];
				sum = 0;

				for (j = start; j <= width + start; j++)
				{
					// Same as EpsilonFilterHandler except that out-of-range positions go through
					// General.RingIndex.
					diff = dataSeries[General.RingIndex(j, ds)] - center;

					if (Math.Abs(diff) > epsilon)
					{
						diff = 0;
					}

					sum += mask[maskOffset + j] * diff;
				}

				smoothedSeries[i] = sum + center;
			}
		}

		/// <summary>
		/// Non-local means: output[i] is a weighted average of samples i-halfRef..i+halfRef. Each
		/// sample's weight comes from how closely the window around it matches the window around i.
		/// </summary>
		static void NlMeansFilterHandler([In] double[] dataSeries,
			[Out] double[] smoothedSeries, [In] int comparisonWindowWidth,
			[In] int refWindowWidth, [In] double coefficient, [In] int startIndex,
			[In] int endIndex)
		{
			int r,
				c,
				s;

			int ds = dataSeries.Length;
			var halfComparison = comparisonWindowWidth / 2;
			var halfRef = refWindowWidth / 2;

			// Scratch arrays are allocated per call and reused for every i in the slice.
			var comparisonProfile = new double[comparisonWindowWidth];
			var coefficientOfRefRange = new double[refWindowWidth];

			for (int i = startIndex; i <= endIndex; i++)
			{
				int center = halfRef + i;
				int index = halfRef - i;
				int profileOffset = halfComparison - halfRef;
				int comparisonSpan = halfComparison * 2;
				int comparisonStart = -(halfRef + halfComparison);
				int refStart = halfRef * -2;
				int outputShift = -halfRef;
				int p = comparisonStart + center;
				int pEnd = comparisonStart + center + comparisonSpan;

				if (comparisonStart + center <= pEnd)
				{
					// repeatedWidth + p simplifies to p - i + halfComparison, so comparisonProfile
					// holds samples i-halfComparison..i+halfComparison at slots
					// 0..2*halfComparison.
					var repeatedWidth = profileOffset + index;

					do
					{
						int src = General.MirrorIndex(p, ds);
						comparisonProfile[repeatedWidth + p] = dataSeries[src];
						p++;
					}
					while (p <= pEnd);
				}

				var weightSum = 0d;
				// r runs from i - halfRef to center, which equals i + halfRef.
				r = refStart + center;

				if (refStart + center <= center)
				{
					do
					{
						int refCenter = General.MirrorIndex(r, ds);
						var distance = 0d;
						// The patch is taken around the mirrored index refCenter, not around r
						// itself.
						var cmpStart = refCenter - halfComparison;
						c = cmpStart;
						var cmpEnd = refCenter + halfComparison;
						if (c <= cmpEnd)
						{
							var profileShift = -cmpStart;
							do
							{
								int src = General.MirrorIndex(c, ds);
								// profileShift + c equals c - cmpStart, so each patch sample is
								// compared with the matching slot of the profile around i.
								var diff = dataSeries[src] - comparisonProfile[profileShift + c];
								distance = diff * diff + distance;
								c++;
							}
							while (c <= cmpEnd);
						}
						// The weight is exp(distance·coefficient). With a negative coefficient,
						// patches that match more closely get larger weights.
						var weight = Math.Exp(distance * coefficient);
						weightSum = weight + weightSum;
						// index + r equals r - i + halfRef, so weights land at slots 0..2*halfRef.
						coefficientOfRefRange[index + r] = weight;
						r++;
					}
					while (r <= center);
				}

				double sum = 0;
				s = refStart + center;

				if (refStart + center <= center)
				{
					do
					{
						int src = General.MirrorIndex(s, ds);
						sum = coefficientOfRefRange[index + s] * dataSeries[src] + sum;
						s++;
					}
					while (s <= center);
				}

				// outputShift + center equals i: the weighted sum divided by the weight total.
				smoothedSeries[outputShift + center] = sum / weightSum;
			}
		}

		/// <summary>
		/// Same as NlMeansFilterHandler, with General.RingIndex in place of General.MirrorIndex for
		/// every out-of-range position.
		/// </summary>
		static void NlMeansFilterByRingBufferHandler([In] double[] dataSeries,
			[Out] double[] smoothedSeries, [In] int comparisonWindowWidth,
			[In] int refWindowWidth, [In] double coefficient, [In] int startIndex,
			[In] int endIndex)
		{
			int r,
				c,
				s;

			int ds = dataSeries.Length;
			var halfComparison = comparisonWindowWidth / 2;
			var halfRef = refWindowWidth / 2;

			var comparisonProfile = new double[comparisonWindowWidth];
			var coefficientOfRefRange = new double[refWindowWidth];

			for (int i = startIndex; i <= endIndex; i++)
			{
				int center = halfRef + i;
				int index = halfRef - i;
				int profileOffset = halfComparison - halfRef;
				int comparisonSpan = halfComparison * 2;
				int comparisonStart = -(halfRef + halfComparison);
				int refStart = halfRef * -2;
				int outputShift = -halfRef;
				int p = comparisonStart + center;
				int pEnd = comparisonStart + center + comparisonSpan;

				if (comparisonStart + center <= pEnd)
				{
					var repeatedWidth = profileOffset + index;

					do
					{
						int src = General.RingIndex(p, ds);
						comparisonProfile[repeatedWidth + p] = dataSeries[src];
						p++;
					}
					while (p <= pEnd);
				}
				var weightSum = 0d;
				r = refStart + center;

				if (refStart + center <= center)
				{
					do
					{
						int refCenter = General.RingIndex(r, ds);
						var distance = 0d;
						var cmpStart = refCenter - halfComparison;
						c = cmpStart;
						var cmpEnd = refCenter + halfComparison;

						if (c <= cmpEnd)
						{
							var profileShift = -cmpStart;

							do
							{
								int src = General.RingIndex(c, ds);
								var diff = dataSeries[src] - comparisonProfile[profileShift + c];
								distance = diff * diff + distance;
								c++;
							}
							while (c <= cmpEnd);
						}

						var weight = Math.Exp(distance * coefficient);
						weightSum = weight + weightSum;
						coefficientOfRefRange[index + r] = weight;
						r++;
					}
					while (r <= center);
				}

				double sum = 0;
				s = refStart + center;

				if (refStart + center <= center)
				{
					do
					{
						int src = General.RingIndex(s, ds);
						sum = coefficientOfRefRange[index + s] * dataSeries[src] + sum;
						s++;
					}
					while (s <= center);
				}

				smoothedSeries[outputShift + center] = sum / weightSum;
			}
		}

		static void VarianceProfileHandler([In] double[] dataSeries,
			[In] int windowWidth, [Out] double[] varianceProfile,
			[In] int startIndex, [In] int endIndex)
		{
			int j;

			int ds = dataSeries.Length;
			var halfWidth = windowWidth / 2;
			var pixelsInRange = new double[windowWidth];

			for (var i = startIndex; i <= endIndex; i++)
			{
				var start = i - halfWidth;
				// index + j equals j - start, so the window samples fill pixelsInRange from slot
				// 0.
				var index = halfWidth - i;
				var width = halfWidth * 2;

				for (j = start; j <= width + start; j++)
				{
					var src = General.MirrorIndex(j, ds);
					var d = dataSeries[src];
					pixelsInRange[index + j] = d;
				}

				// The variance comes from General.Variance over the whole scratch array, which is
				// refilled for each i.
				varianceProfile[i] = General.Variance(pixelsInRange);
			}
		}

		static void VarianceProfileByRingBufferHandler([In] double[] dataSeries,
			[In] int windowWidth, [Out] double[] varianceProfile,
			[In] int startIndex, [In] int endIndex)
		{
			int j;

			int ds = dataSeries.Length;
			var halfWidth = windowWidth / 2;
			var pixelsInRange = new double[windowWidth];

			for (var i = startIndex; i <= endIndex; i++)
			{
				var start = i - halfWidth;
				var index = halfWidth - i;
				var width = halfWidth * 2;

				for (j = start; j <= width + start; j++)
				{
					// Same window as VarianceProfileHandler, with positions passed through
					// General.RingIndex.
					int src = General.RingIndex(j, ds);
					var d = dataSeries[src];
					pixelsInRange[index + j] = d;
				}

				varianceProfile[i] = General.Variance(pixelsInRange);
			}
		}

		static void NccHandler([In] double[] templateProfile,
			[In] double[] profile, [Out] double[] nccProfile,
			[In] int startIndex,[In] int endIndex)
		{
			// Each output slot i holds the class's Ncc of templateProfile against profile at
			// position i.
			for (var i = startIndex; i <= endIndex; i++)
			{
				nccProfile[i] = Ncc(templateProfile, i, profile);
			}
		}

		static void ZNccHandler([In] double[] templateProfile,
			[In] double[] profile, [Out] double[] zNccProfile,
			[In] int startIndex, [In] int endIndex)
		{
			// Each output slot i holds the class's ZNcc of templateProfile against profile at
			// position i.
			for (var i = startIndex; i <= endIndex; i++)
			{
				zNccProfile[i] = ZNcc(templateProfile, i, profile);
			}
		}
	}
}
