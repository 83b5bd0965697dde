/*
 * Three row-range workers over raw double buffers, each handling indices startIndex to endIndex
 * inclusive so a caller can split one image into chunks. The transpose swaps rows and columns. The
 * forward pass filters each row with pk and qk at stride two and wraps at the row end. The inverse
 * pass spreads the coefficients back through the same filters. Each pass reads the source while it
 * writes the destination, so the two buffers must not overlap.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Caldafen.SignalProcess
{
    public partial class WaveletTransform
    {
        /// <summary>
        /// 転置後のインデックス startIndex から endIndex までの画素値を取得する
        /// </summary>
        /// <param name="pSourceData">転置する前のデータの先頭ポインタ</param>
        /// <param name="pixelSize">サイズ</param>
        /// <param name="pTransposedData">転置後のデータの先頭を指すポインタ</param>
        /// <param name="startIndex">処理を行う先頭のインデックス</param>
        /// <param name="endIndex">処理を行う終端のインデックス</param>
        private unsafe void TransposeHandler (
            [In] IntPtr pSourceData,
            [In] Size pixelSize,
            [Out] IntPtr pTransposedData,
            [In] int startIndex,
            [In] int endIndex
        ) {
            var source = (double*) pSourceData;
            var transposed = (double*) pTransposedData;
            var w = pixelSize.Width;
            var h = pixelSize.Height;
            // Here the indices count flat elements of the output, not rows.
            for (var i = startIndex; i <= endIndex; ++i) {
                // Output element i is row i / h, column i % h of the h-wide transposed layout,
                // taken from source row i % h, column i / h; e.g. with w 3 and h 2, index 3 reads
                // source[4].
                transposed[i] = source[i % h * w + i / h];
            }
        }

        /// <summary>
        /// startIndex 行から endIndex 行までを周期境界でウェーブレット変換し、
        /// 各行の前半にスケーリング係数、後半にウェーブレット係数を収める
        /// </summary>
        /// <param name="pSourceData">処理前のデータの先頭ポインタ </param>
        /// <param name="fw">フィルタ数</param>
        /// <param name="pixelSize">画像サイズ</param>
        /// <param name="pTransformedData">処理後のデータの先頭を指すポインタ</param>
        /// <param name="startIndex">処理を行う先頭のインデックス</param>
        /// <param name="endIndex">処理を行う終端のインデックス</param>
        private unsafe void Fwt2DHandler (
            [In][Out] IntPtr pSourceData,
            [In] int fw,
            [In] Size pixelSize,
            [Out] IntPtr pTransformedData,
            [In] int startIndex,
            [In] int endIndex
        ) {
            var w = pixelSize.Width;
            // An even width gives half scaling and half wavelet coefficients per row.
            var half = w / two;
            for (var y = startIndex; y <= endIndex; ++y) {
                var source = (double*) pSourceData + y * w;
                var transformed = (double*) pTransformedData + y * w;
                for (var k = 0; k < half; ++k) {
                    double s = 0, d = 0;
                    for (var i = 0; i < fw; ++i) {
                        // The modulo wraps the filter past the row end; e.g. with w 8, fw 4 and k
                        // 3 it reads positions 6, 7, 0 and 1.
                        var v = source[(two * k + i) % w];
                        s += pk[i] * v;
                        d += qk[i] * v;
                    }
                    // Scaling (low-pass) coefficients go to the first half of the row and wavelet
                    // (high-pass) coefficients to the second.
                    transformed[k] = s;
                    transformed[half + k] = d;
                }
            }
        }

        /// <summary>
        /// startIndex 行から endIndex 行までを Fwt2DHandler の逆変換で元に戻す
        /// </summary>
        /// <param name="pSourceData">処理前のデータの先頭ポインタ </param>
        /// <param name="fw">フィルタ数</param>
        /// <param name="pixelSize">画像サイズ</param>
        /// <param name="pTransformedData">処理後のデータの先頭を指すポインタ</param>
        /// <param name="startIndex">処理を行う先頭のインデックス</param>
        /// <param name="endIndex">処理を行う終端のインデックス</param>
        private unsafe void IFwt2DHandler (
            [In][Out] IntPtr pSourceData,
            [In] int fw,
            [In] Size pixelSize,
            [Out] IntPtr pTransformedData,
            [In] int startIndex,
            [In] int endIndex
        ) {
            var w = pixelSize.Width;
            var half = w / two;
            for (var y = startIndex; y <= endIndex; ++y) {
                var source = (double*) pSourceData + y * w;
                var transformed = (double*) pTransformedData + y * w;
                // Cleared first because the loop below only adds, and neighbouring k overlap on
                // the same outputs.
                for (var x = 0; x < w; ++x) transformed[x] = 0;
                for (var k = 0; k < half; ++k) {
                    for (var i = 0; i < fw; ++i) {
                        // Each coefficient pair is added back onto the same wrapped positions the
                        // forward pass read; this reproduces the input when pk and qk form an
                        // orthonormal filter pair.
                        transformed[(two * k + i) % w] += pk[i] * source[k] + qk[i] * source[half + k];
                    }
                }
            }
        }
    }
}
