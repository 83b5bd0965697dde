/*
 * Resamples a series, treated as one period of a repeating signal, into an output array, writing
 * only output indices startIndex through endIndex and leaving every other entry untouched. Both
 * handlers build a DblToIntMap from the source span, widened by half a sample at each end, to an
 * integer output span. They turn each output index into a fractional source position with
 * ThickFToX and evaluate the chosen InterpolatingMethod at that position. Source indices before
 * startIndexOfSeries or at or after startIndexOfSeries+seriesLength are shifted by one period, so
 * neighbours taken past either end come from the opposite end. The first handler maps onto the
 * whole of scaledSeries and the second onto a sub-span given by startIndexOfScaledSeries and
 * scaledSeriesLength.
 */
#nullable enable
using DaldeRex;
using System;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace Caldafen.SignalProcess
{
    public abstract partial class Algorithm
    {
        /// <summary>
        /// Fills scaledSeries[startIndex..endIndex] (inclusive) by resampling the periodic series
        /// onto the full length of scaledSeries. The source samples sit at
        /// series[startIndexOfSeries] through series[startIndexOfSeries+seriesLength-1]. An
        /// endIndex at or beyond scaledSeries.Length makes the write throw. If startIndex is
        /// greater than endIndex nothing is written, and an InterpolatingMethod value not listed in
        /// the switch also writes nothing.
        /// </summary>
        private static void ScaleRepeatDataSeriesPartiallyHandler(
                [In] InterpolatingMethod method,
                [In] Double[] series,
                [Out] Double[] scaledSeries,
                [In] Int32 startIndexOfSeries,
                [In] Int32 seriesLength,
                [In] Int32 startIndex,
                [In] Int32 endIndex)
        {
            Int32 i;
            Int32 p;
            Int32 q;
            Int32 s;
            Int32 t;
            Int32 u;
            Int32 v;
            Int32 x;
            Int32 y;
            Int32 z;
            Int32 index_1;
            Int32 index_2;
            Int32 index_3;
            Int32 index_5;
            Int32 index_6;
            Int32 index_7;
            DblToIntMap map;
            Double f1;
            Double f3;
            Double f6;
            Double f7;
            Double f11;
            Double f12;
            Double f13;
            Double f14;
            Double f18;
            Double f19;
            Double f20;
            Double f21;
            Double f23;
            Double f25;
            Double f26;
            Int32 tpi0;
            Int32 tpi1;
            Double[] x1;
            Double[] y1;
            Double[] x2;
            Double[] y2;
            Int32 lastOfXYIndex0;
            Int32 lastOfXYIndex3;
            Int32 lastOfXYIndex6;
            Int32 lastOfXYIndex8;
            Int32 lastOfXYIndex9;
            Int32 lastOfXYIndex10;
            Int32 lastOfXYIndex11;
            Int32 lastOfXYIndex12;
            Int32 lastOfXYIndex13;
            Int32 lastOfXYIndex14;
            Double f28;
            Double f29;
            Double f30;
            Double[] x3;
            Double[] y3;
            RangeD range_18;
            Range range_19;
            RangeD range_20;
            RangeD range_21;
            RangeD range_22;
            RangeD range_23;
            RangeD range_24;
            RangeD range_25;
            Range lastOfRange;

            // Every case builds the same pair of spans and then loops over the requested output
            // indices. Only the way a value is computed at the fractional position differs between
            // cases.
            switch (method)
            {
                case InterpolatingMethod.nearestNeighbor:
                    // The integer side covers every index of scaledSeries. The source side runs
                    // from half a sample before the first sample to half a sample after the last,
                    // so it is seriesLength units wide, with each sample centred in a unit cell.
                    lastOfRange = new Range(0, (scaledSeries.Length - 1));
                    range_25 = new RangeD((startIndexOfSeries - 0.5), ((startIndexOfSeries + seriesLength) - 0.5));
                    map = new DblToIntMap(range_25, lastOfRange);
                    p = startIndex;
                    // A do-while runs its body before testing, so this guard is what stops an
                    // empty request (startIndex > endIndex) from still writing
                    // scaledSeries[startIndex].
                    if (startIndex <= endIndex)
                    {
                        // index_2 is the first index past the series, hoisted out of the loop for
                        // the upper wrap test.
                        index_2 = (startIndexOfSeries + seriesLength);
                        do
                        {
                            // The value from ThickFToX is used as a fractional position in series
                            // coordinates, and nearest neighbour rounds it with General.Round.
                            f29 = map.ThickFToX(p);
                            q = General.Round(f29);
                            // A rounded position next to either half-sample edge can fall one step
                            // outside the series, and one period shift brings it back. For
                            // example, with startIndexOfSeries 0 and seriesLength 10, q = 10
                            // becomes 0 and q = -1 becomes 9.
                            if (q < startIndexOfSeries)
                            {
                                q += seriesLength;
                            }
                            if (q >= index_2)
                            {
                                q -= seriesLength;
                            }
                            // Nearest-neighbour output is a plain copy of one sample, with no
                            // weighting.
                            scaledSeries[p] = series[q];
                            p += 1;
                        }
                        while (p <= endIndex);
                    }
                    break;
                case InterpolatingMethod.linear:
                    lastOfRange = new Range(0, (scaledSeries.Length - 1));
                    range_24 = new RangeD((startIndexOfSeries - 0.5), ((startIndexOfSeries + seriesLength) - 0.5));
                    map = new DblToIntMap(range_24, lastOfRange);
                    i = startIndex;
                    if (startIndex <= endIndex)
                    {
                        do
                        {
                            f28 = map.ThickFToX(i);
                            // The cast truncates toward zero, so a position in (-1, 0) would give
                            // 0. Setting -1 explicitly keeps index_1 the floor, e.g. f28 = -0.3
                            // gives index_1 = -1.
                            if (f28 < 0d)
                            {
                                index_1 = -1;
                            }
                            else
                            {
                                index_1 = (Int32)f28;
                            }
                            x = index_1;
                            // index_1 and index_1+1 bracket the position, and f30 in [0, 1) is the
                            // share given to the right neighbour.
                            lastOfXYIndex0 = (index_1 + 1);
                            f30 = (f28 - index_1);
                            // The left neighbour is only tested against the start and the right
                            // neighbour only against the end. Each is moved by at most one period.
                            if (index_1 < startIndexOfSeries)
                            {
                                x = (index_1 + seriesLength);
                            }
                            if (lastOfXYIndex0 >= (startIndexOfSeries + seriesLength))
                            {
                                lastOfXYIndex0 -= seriesLength;
                            }
                            // Worked case: with startIndexOfSeries 0, seriesLength 10 and f28 =
                            // -0.3, index_1 = -1 and f30 = 0.7. So x = 9, lastOfXYIndex0 = 0, and
                            // the result is 0.3·series[9] + 0.7·series[0].
                            scaledSeries[i] = ((series[x] * (1d - f30)) + (series[lastOfXYIndex0] * f30));
                            i += 1;
                        }
                        while (i <= endIndex);
                    }
                    break;
                case InterpolatingMethod.neville:
                    lastOfRange = new Range(0, (scaledSeries.Length - 1));
                    range_23 = new RangeD((startIndexOfSeries - 0.5), ((startIndexOfSeries + seriesLength) - 0.5));
                    map = new DblToIntMap(range_23, lastOfRange);
                    lastOfXYIndex0 = startIndex;
                    if (startIndex <= endIndex)
                    {
                        do
                        {
                            f3 = map.ThickFToX(lastOfXYIndex0);
                            if (f3 < 0d)
                            {
                                index_3 = -1;
                            }
                            else
                            {
                                index_3 = (Int32)f3;
                            }
                            // An exact integer position copies the sample straight away and skips
                            // the interpolating call. This path indexes series without the period
                            // wrap.
                            if (f3 == index_3)
                            {
                                scaledSeries[lastOfXYIndex0] = series[index_3];
                            }
                            else
                            {
                                // The window is four consecutive positions z..tpi0, two on each
                                // side of the target. For f3 = 4.3, tpi0 = 6 and z = 3, giving
                                // 3..6. For f3 = -0.3, (Int32)1.7 = 1 gives -2..1.
                                tpi0 = ((Int32)(f3 + 2d));
                                z = (tpi0 - 3);
                                // Fresh arrays are allocated for every non-integer output point.
                                // y1 receives the positions and x1 the sample values, and they are
                                // passed to NevilleInterpolation in that order.
                                y1 = new Double[4];
                                x1 = new Double[4];
                                index_3 = z;
                                if (z <= tpi0)
                                {
                                    lastOfXYIndex3 = (z + seriesLength);
                                    // v = -z, so v + index_3 is the array slot 0..3 for the
                                    // current position.
                                    v = (-z);
                                    do
                                    {
                                        // The stored abscissa is the unwrapped position, so the
                                        // four positions stay consecutive across the period
                                        // boundary even when their values come from the other end.
                                        y1[(v + index_3)] = index_3;
                                        lastOfXYIndex10 = index_3;
                                        if (index_3 < startIndexOfSeries)
                                        {
                                            // (v + index_3) + lastOfXYIndex3 works out to index_3
                                            // + seriesLength, because v = -z and lastOfXYIndex3 =
                                            // z + seriesLength. This is the same one-period shift
                                            // as in the other cases.
                                            lastOfXYIndex10 = ((v + index_3) + lastOfXYIndex3);
                                        }
                                        if (index_3 >= (startIndexOfSeries + seriesLength))
                                        {
                                            lastOfXYIndex10 -= seriesLength;
                                        }
                                        x1[(v + index_3)] = series[lastOfXYIndex10];
                                        index_3 += 1;
                                    }
                                    while (index_3 <= tpi0);
                                }
                                // NevilleInterpolation gets the unwrapped f3, which lies between
                                // the middle two abscissas of the window.
                                scaledSeries[lastOfXYIndex0] = NevilleInterpolation(y1, x1, f3);
                            }
                            lastOfXYIndex0 += 1;
                        }
                        while (lastOfXYIndex0 <= endIndex);
                    }
                    break;
                // Same four-point window and wrap as the neville case, but the positions (y2) and
                // values (x2) go to SplineInterpolation.
                case InterpolatingMethod.spline:
                    lastOfRange = new Range(0, (scaledSeries.Length - 1));
                    range_22 = new RangeD((startIndexOfSeries - 0.5), ((startIndexOfSeries + seriesLength) - 0.5));
                    DblToIntMap map_0 = new DblToIntMap(range_22, lastOfRange);
                    t = startIndex;
                    if (startIndex <= endIndex)
                    {
                        do
                        {
                            f7 = map_0.ThickFToX(t);
                            if (f7 < 0d)
                            {
                                index_5 = -1;
                            }
                            else
                            {
                                index_5 = (Int32)f7;
                            }
                            if (f7 == index_5)
                            {
                                scaledSeries[t] = series[index_5];
                            }
                            else
                            {
                                tpi1 = ((Int32)(f7 + 2d));
                                v = (tpi1 - 3);
                                y2 = new Double[4];
                                x2 = new Double[4];
                                index_5 = v;
                                if (v <= tpi1)
                                {
                                    lastOfXYIndex6 = (v + seriesLength);
                                    x = (-v);
                                    do
                                    {
                                        // Slot x + index_5 runs 0..3 because x = -v, and the
                                        // unwrapped position is kept as the abscissa.
                                        y2[(x + index_5)] = index_5;
                                        lastOfXYIndex11 = index_5;
                                        if (index_5 < startIndexOfSeries)
                                        {
                                            lastOfXYIndex11 = ((x + index_5) + lastOfXYIndex6);
                                        }
                                        if (index_5 >= (startIndexOfSeries + seriesLength))
                                        {
                                            lastOfXYIndex11 -= seriesLength;
                                        }
                                        x2[(x + index_5)] = series[lastOfXYIndex11];
                                        index_5 += 1;
                                    }
                                    while (index_5 <= tpi1);
                                }
                                // The spline is evaluated at the unwrapped position f7, consistent
                                // with the unwrapped abscissas in y2.
                                scaledSeries[t] = SplineInterpolation(y2, x2, f7);
                            }
                            t += 1;
                        }
                        while (t <= endIndex);
                    }
                    break;
                case InterpolatingMethod.lanczos:
                    lastOfRange = new Range(0, (scaledSeries.Length - 1));
                    range_21 = new RangeD((startIndexOfSeries - 0.5), ((startIndexOfSeries + seriesLength) - 0.5));
                    map = new DblToIntMap(range_21, lastOfRange);
                    u = startIndex;
                    if (startIndex <= endIndex)
                    {
                        do
                        {
                            f1 = map.ThickFToX(u);
                            if (f1 < 0d)
                            {
                                index_6 = -1;
                            }
                            else
                            {
                                index_6 = (Int32)f1;
                            }
                            if (f1 == index_6)
                            {
                                scaledSeries[u] = series[index_6];
                            }
                            else
                            {
                                // Six taps run from (Int32)(f1+3) - 5 to (Int32)(f1+3). For f1 =
                                // 4.3 that is 2..7, three on each side. For f1 = -0.3, (Int32)2.7
                                // = 2 gives -3..2.
                                lastOfXYIndex9 = ((Int32)(f1 + 3d));
                                f23 = 0d;
                                f11 = 0d;
                                index_6 = (lastOfXYIndex9 - 5);
                                if (index_6 <= lastOfXYIndex9)
                                {
                                    do
                                    {
                                        // f28 is the tap distance times pi, and f30 =
                                        // 3·sin(f28)·sin(f28/3)/f28² is the three-lobe Lanczos
                                        // kernel. f28 cannot be zero here, because integer
                                        // positions took the earlier branch.
                                        f28 = (Math.Abs((index_6 - f1)) * 3.1415926535897931d);
                                        f30 = ((Math.Sin((f28 / 3d)) * (Math.Sin(f28) * 3d)) / (f28 * f28));
                                        // f23 totals the weights and f11 the weighted samples.
                                        // Dividing one by the other turns a constant series into
                                        // the same constant even though the six truncated weights
                                        // need not add to one.
                                        f23 = (f30 + f23);
                                        v = index_6;
                                        // The tap index is wrapped by one period in either
                                        // direction before series is read. The weight itself uses
                                        // the unwrapped distance.
                                        if (index_6 < startIndexOfSeries)
                                        {
                                            v = (index_6 + seriesLength);
                                        }
                                        if (index_6 >= (startIndexOfSeries + seriesLength))
                                        {
                                            v -= seriesLength;
                                        }
                                        f11 = ((series[v] * f30) + f11);
                                        index_6 += 1;
                                    }
                                    while (index_6 <= lastOfXYIndex9);
                                }
                                // The output is the weight-normalised sum over the six taps.
                                scaledSeries[u] = (f11 / f23);
                            }
                            u += 1;
                        }
                        while (u <= endIndex);
                    }
                    break;
                case InterpolatingMethod.bicubic:
                    lastOfRange = new Range(0, (scaledSeries.Length - 1));
                    range_20 = new RangeD((startIndexOfSeries - 0.5), ((startIndexOfSeries + seriesLength) - 0.5));
                    DblToIntMap map_1 = new DblToIntMap(range_20, lastOfRange);
                    v = startIndex;
                    if (startIndex <= endIndex)
                    {
                        do
                        {
                            f6 = map_1.ThickFToX(v);
                            if (f6 < 0d)
                            {
                                index_7 = -1;
                            }
                            else
                            {
                                index_7 = (Int32)f6;
                            }
                            if (f6 == index_7)
                            {
                                scaledSeries[v] = series[index_7];
                            }
                            else
                            {
                                // Uses the same six-tap window as lanczos, but taps more than 2
                                // away get weight 0, so at most four of them contribute.
                                lastOfXYIndex14 = ((Int32)(f6 + 3d));
                                f26 = 0d;
                                f25 = 0d;
                                index_7 = (lastOfXYIndex14 - 5);
                                if (index_7 <= lastOfXYIndex14)
                                {
                                    do
                                    {
                                        // f3 is the tap distance, f18 its square and f21 its cube.
                                        // The distance is already non-negative, so the extra
                                        // Math.Abs calls leave these values unchanged.
                                        f3 = (Math.Abs((index_7 - f6)));
                                        f19 = 0d;
                                        f18 = (f3 * f3);
                                        f21 = Math.Abs((f18 * f3));
                                        f3 = Math.Abs(f3);
                                        // Piecewise cubic weight by distance d: d³ - 2d² + 1 up to
                                        // 1, and -d³ + 5d² - 8d + 4 between 1 and 2. For position
                                        // 4.3, taps 3, 4, 5 and 6 (distances 1.3, 0.3, 0.7, 1.7)
                                        // get -0.147, 0.847, 0.363 and -0.063, which sum to 1.
                                        if (f3 <= 1d)
                                        {
                                            f19 = ((f21 - (f18 * 2d)) + 1d);
                                        }
                                        else if (f3 <= 2d)
                                        {
                                            // Written with double negatives, this is -d³ + 5d² -
                                            // 8d + 4.
                                            f19 = ((((f21 * -1d) - (f18 * -5d)) - (f3 * 8d)) - -4d);
                                        }
                                        f26 = (f19 + f26);
                                        x = index_7;
                                        if (index_7 < startIndexOfSeries)
                                        {
                                            x = (index_7 + seriesLength);
                                        }
                                        if (index_7 >= (startIndexOfSeries + seriesLength))
                                        {
                                            x -= seriesLength;
                                        }
                                        f25 = ((series[x] * f19) + f25);
                                        index_7 += 1;
                                    }
                                    while (index_7 <= lastOfXYIndex14);
                                }
                                // Normalised by the weight total f26, as in the lanczos case.
                                scaledSeries[v] = (f25 / f26);
                            }
                            v += 1;
                        }
                        while (v <= endIndex);
                    }
                    break;
                case InterpolatingMethod.adaptive:
                    // x3 and y3 are allocated once and overwritten for every candidate window and
                    // every output point. Each window therefore has to be fully used before the
                    // next one is loaded.
                    y3 = new Double[4];
                    x3 = new Double[4];
                    range_19 = new Range(0, (scaledSeries.Length - 1));
                    range_18 = new RangeD((startIndexOfSeries - 0.5), ((startIndexOfSeries + seriesLength) - 0.5));
                    map = new DblToIntMap(range_18, range_19);
                    y = startIndex;
                    if (startIndex <= endIndex)
                    {
                        // tpi5 = seriesLength - 3 feeds the lower-wrap expression inside the
                        // window fill.
                        Int32 tpi5 = (seriesLength - 3);
                        Double[] y4;
                        do
                        {
                            f12 = map.ThickFToX(y);
                            if (f12 < 0d)
                            {
                                lastOfXYIndex13 = -1;
                            }
                            else
                            {
                                lastOfXYIndex13 = (Int32)f12;
                            }
                            if (f12 == lastOfXYIndex13)
                            {
                                // An integer position copies the sample directly, with no fitting
                                // and no wrap.
                                scaledSeries[y] = series[lastOfXYIndex13];
                            }
                            else
                            {
                                // This is the start of the first of three candidate windows. For
                                // f12 = 4.3 it is (Int32)2.3 = 2. For f12 = -0.3 the cast of -2.3
                                // truncates to -2, and the f12 < 0 step lowers it to -3.
                                lastOfXYIndex13 = ((Int32)(f12 - 2d));
                                if (f12 < 0d)
                                {
                                    lastOfXYIndex13 = lastOfXYIndex13 + -1;
                                }
                                // f13 holds the smallest residual seen so far and f14 the value
                                // from that window. Any finite residual beats Double.MaxValue. If
                                // no residual compares below it, for example because it is NaN,
                                // f14 stays 0 and 0 is written.
                                f13 = Double.MaxValue;
                                f14 = 0d;
                                lastOfXYIndex12 = lastOfXYIndex13;
                                // Three windows of four consecutive positions are tried, starting
                                // at lastOfXYIndex13, +1 and +2. For f12 = 4.3 they are 2..5, 3..6
                                // and 4..7, and all of them contain 4 and 5.
                                if (lastOfXYIndex13 < (lastOfXYIndex13 + 3))
                                {
                                    // lastOfXYIndex14 is minus the current window start and is
                                    // decremented as the start advances, so lastOfXYIndex14 + p is
                                    // always the slot 0..3.
                                    lastOfXYIndex14 = (-lastOfXYIndex13);
                                    do
                                    {
                                        lastOfXYIndex8 = (lastOfXYIndex12 + 3);
                                        p = lastOfXYIndex12;
                                        if (lastOfXYIndex12 <= (lastOfXYIndex12 + 3))
                                        {
                                            do
                                            {
                                                x3[(lastOfXYIndex14 + p)] = p;
                                                s = p;
                                                if (p < startIndexOfSeries)
                                                {
                                                    // This sums to p + seriesLength: (lastOfXYIndex14 +
                                                    // p) is p minus the window start, tpi5 is
                                                    // seriesLength - 3, and the window start plus 3
                                                    // makes up the rest.
                                                    s = ((lastOfXYIndex14 + p) + tpi5 + (lastOfXYIndex12 + 3));
                                                }
                                                if (p >= (startIndexOfSeries + seriesLength))
                                                {
                                                    s -= seriesLength;
                                                }
                                                y3[(lastOfXYIndex14 + p)] = series[s];
                                                p += 1;
                                            }
                                            while (p <= lastOfXYIndex8);
                                        }
                                        // LeastSquares fits the four points with argument 2 and
                                        // returns coefficients y4 that CalcPolynomial evaluates.
                                        // The squared residuals at the window's own points measure
                                        // how closely that fit follows the data there.
                                        y4 = LeastSquares(x3, y3, 2);
                                        f20 = 0d;
                                        s = lastOfXYIndex12;
                                        if (lastOfXYIndex12 <= lastOfXYIndex8)
                                        {
                                            do
                                            {
                                                p = s;
                                                if (s < startIndexOfSeries)
                                                {
                                                    p = s + seriesLength;
                                                }
                                                if (s >= (startIndexOfSeries + seriesLength))
                                                {
                                                    p -= seriesLength;
                                                }
                                                // The fit is evaluated at the unwrapped position s
                                                // to match the unwrapped abscissas in x3. The sample
                                                // is read through the wrapped index p.
                                                f28 = (series[p] - CalcPolynomial(y4, s));
                                                f20 = ((f28 * f28) + f20);
                                                s += 1;
                                            }
                                            while (s <= lastOfXYIndex8);
                                        }
                                        // The strict < keeps the earlier window on a tie. The
                                        // spline is evaluated here, while x3 and y3 still hold
                                        // this window, because the next pass overwrites them.
                                        if (f20 < f13)
                                        {
                                            f14 = SplineInterpolation(x3, y3, f12);
                                            f13 = f20;
                                        }
                                        lastOfXYIndex12 += 1;
                                        lastOfXYIndex14 += -1;
                                    }
                                    while (lastOfXYIndex12 < (lastOfXYIndex13 + 3));
                                }
                                // Writes the spline value from the window whose fit left the
                                // smallest residual.
                                scaledSeries[y] = f14;
                            }
                            y += 1;
                        }
                        while (y <= endIndex);
                    }
                    break;
            }
        }

        /// <summary>
        /// Resamples like ScaleRepeatDataSeriesPartiallyHandler, but maps the source onto the
        /// output sub-span startIndexOfScaledSeries..startIndexOfScaledSeries+scaledSeriesLength-1
        /// instead of the whole of scaledSeries, and takes its parameters in a different order.
        /// startIndex and endIndex are absolute indices into scaledSeries, not offsets from
        /// startIndexOfScaledSeries. They are passed unchanged to ThickFToX and used unchanged as
        /// write positions.
        /// </summary>
        private static void ScaleRepeatDataSeriesBothPartiallyHandler(
                [In] InterpolatingMethod method,
                [In] Double[] series,
                [In] Int32 startIndexOfSeries,
                [In] Int32 seriesLength,
                [Out] Double[] scaledSeries,
                [In] Int32 startIndexOfScaledSeries,
                [In] Int32 scaledSeriesLength,
                [In] Int32 startIndex,
                [In] Int32 endIndex)
        {
            Int32 i;
            Int32 j;
            Int32 p;
            Int32 q;
            Int32 r;
            Int32 s;
            Int32 t;
            Int32 x;
            Double f1;
            Double f2;
            Double f3;
            Double f4;
            Double f5;
            Double f14;
            Double f15;
            Double f18;
            Double f20;
            Double f21;
            Double f24;
            Double f25;
            Double f26;
            Double f27;
            Int32 tpi0;
            Int32 tpi1;
            Double[] x1;
            Double[] y1;
            Double[] x2;
            Double[] y2;
            Int32 lastOfXYIndex3;
            Int32 lastOfXYIndex6;
            Int32 lastOfXYIndex8;
            Int32 lastOfXYIndex9;
            Int32 lastOfXYIndex10;
            Int32 lastOfXYIndex11;
            Int32 lastOfXYIndex12;
            Int32 lastOfXYIndex13;
            Double f28;
            Double f29;
            Double f30;
            Double[] x3;
            Double[] y3;
            RangeD range_18;
            Range range_19;
            RangeD range_20;
            RangeD range_21;
            RangeD range_22;
            RangeD range_23;
            RangeD range_24;
            RangeD range_25;
            Range lastOfRange;

            switch (method)
            {
                case InterpolatingMethod.nearestNeighbor:
                    // Only the integer side of the map differs from the first handler. The source
                    // side is the same span, widened by half a sample at each end.
                    lastOfRange = new Range(startIndexOfScaledSeries, ((startIndexOfScaledSeries + scaledSeriesLength) - 1));
                    range_25 = new RangeD((startIndexOfSeries - 0.5), ((startIndexOfSeries + seriesLength) - 0.5));
                    DblToIntMap map_0 = new DblToIntMap(range_25, lastOfRange);
                    i = startIndex;
                    // Skipped when startIndex > endIndex, since the do-while would otherwise still
                    // write one entry.
                    if (startIndex <= endIndex)
                    {
                        // lastOfXYIndex13 caches the first index past the series for the upper
                        // wrap test.
                        lastOfXYIndex13 = (startIndexOfSeries + seriesLength);
                        do
                        {
                            f29 = map_0.ThickFToX(i);
                            // The rounded position is moved up by seriesLength if it lies before
                            // the series, or down by seriesLength if it lies at or past its end.
                            q = General.Round(f29);
                            if (q < startIndexOfSeries)
                            {
                                q += seriesLength;
                            }
                            if (q >= lastOfXYIndex13)
                            {
                                q -= seriesLength;
                            }
                            scaledSeries[i] = series[q];
                            i += 1;
                        }
                        while (i <= endIndex);
                    }
                    break;
                case InterpolatingMethod.linear:
                    lastOfRange = new Range(startIndexOfScaledSeries, ((startIndexOfScaledSeries + scaledSeriesLength) - 1));
                    range_24 = new RangeD((startIndexOfSeries - 0.5), ((startIndexOfSeries + seriesLength) - 0.5));
                    map_0 = new DblToIntMap(range_24, lastOfRange);
                    q = startIndex;
                    if (startIndex <= endIndex)
                    {
                        do
                        {
                            f28 = map_0.ThickFToX(q);
                            // Negative positions get floor -1 explicitly, since the cast alone
                            // would give 0 for values in (-1, 0).
                            if (f28 < 0d)
                            {
                                lastOfXYIndex10 = -1;
                            }
                            else
                            {
                                lastOfXYIndex10 = (Int32)f28;
                            }
                            i = lastOfXYIndex10;
                            // lastOfXYIndex10 and lastOfXYIndex11 bracket the position. For
                            // example, f28 = 3.25 gives 3 and 4 with f30 = 0.25, yielding
                            // 0.75·series[3] + 0.25·series[4].
                            lastOfXYIndex11 = (lastOfXYIndex10 + 1);
                            f30 = (f28 - lastOfXYIndex10);
                            // The lower neighbour can only be wrapped upward and the upper
                            // neighbour only downward.
                            if (lastOfXYIndex10 < startIndexOfSeries)
                            {
                                i = (lastOfXYIndex10 + seriesLength);
                            }
                            if (lastOfXYIndex11 >= (startIndexOfSeries + seriesLength))
                            {
                                lastOfXYIndex11 -= seriesLength;
                            }
                            scaledSeries[q] = ((series[i] * (1d - f30)) + (series[lastOfXYIndex11] * f30));
                            q += 1;
                        }
                        while (q <= endIndex);
                    }
                    break;
                case InterpolatingMethod.neville:
                    lastOfRange = new Range(startIndexOfScaledSeries, ((startIndexOfScaledSeries + scaledSeriesLength) - 1));
                    range_23 = new RangeD((startIndexOfSeries - 0.5), ((startIndexOfSeries + seriesLength) - 0.5));
                    map_0 = new DblToIntMap(range_23, lastOfRange);
                    lastOfXYIndex11 = startIndex;
                    if (startIndex <= endIndex)
                    {
                        do
                        {
                            f5 = map_0.ThickFToX(lastOfXYIndex11);
                            if (f5 < 0d)
                            {
                                lastOfXYIndex10 = -1;
                            }
                            else
                            {
                                lastOfXYIndex10 = (Int32)f5;
                            }
                            // At an integer position the sample is taken from series as is,
                            // without interpolation or wrapping.
                            if (f5 == lastOfXYIndex10)
                            {
                                scaledSeries[lastOfXYIndex11] = series[lastOfXYIndex10];
                            }
                            else
                            {
                                // The window is x..tpi0. For f5 = 7.6, tpi0 = (Int32)9.6 = 9 and x
                                // = 6, giving 6..9 with two points on each side.
                                tpi0 = ((Int32)(f5 + 2d));
                                x = (tpi0 - 3);
                                y1 = new Double[4];
                                x1 = new Double[4];
                                lastOfXYIndex10 = x;
                                if (x <= tpi0)
                                {
                                    lastOfXYIndex3 = (x + seriesLength);
                                    j = (-x);
                                    do
                                    {
                                        y1[(j + lastOfXYIndex10)] = lastOfXYIndex10;
                                        lastOfXYIndex12 = lastOfXYIndex10;
                                        if (lastOfXYIndex10 < startIndexOfSeries)
                                        {
                                            // j + lastOfXYIndex10 + lastOfXYIndex3 equals
                                            // lastOfXYIndex10 + seriesLength, because j = -x and
                                            // lastOfXYIndex3 = x + seriesLength.
                                            lastOfXYIndex12 = ((j + lastOfXYIndex10) + lastOfXYIndex3);
                                        }
                                        if (lastOfXYIndex10 >= (startIndexOfSeries + seriesLength))
                                        {
                                            lastOfXYIndex12 -= seriesLength;
                                        }
                                        x1[(j + lastOfXYIndex10)] = series[lastOfXYIndex12];
                                        lastOfXYIndex10 += 1;
                                    }
                                    while (lastOfXYIndex10 <= tpi0);
                                }
                                // Positions y1 and values x1 go to NevilleInterpolation along with
                                // the unwrapped f5.
                                scaledSeries[lastOfXYIndex11] = NevilleInterpolation(y1, x1, f5);
                            }
                            lastOfXYIndex11 += 1;
                        }
                        while (lastOfXYIndex11 <= endIndex);
                    }
                    break;
                case InterpolatingMethod.spline:
                    lastOfRange = new Range(startIndexOfScaledSeries, ((startIndexOfScaledSeries + scaledSeriesLength) - 1));
                    range_22 = new RangeD((startIndexOfSeries - 0.5), ((startIndexOfSeries + seriesLength) - 0.5));
                    DblToIntMap map_1 = new DblToIntMap(range_22, lastOfRange);
                    r = startIndex;
                    if (startIndex <= endIndex)
                    {
                        do
                        {
                            f26 = map_1.ThickFToX(r);
                            if (f26 < 0d)
                            {
                                lastOfXYIndex10 = -1;
                            }
                            else
                            {
                                lastOfXYIndex10 = (Int32)f26;
                            }
                            if (f26 == lastOfXYIndex10)
                            {
                                scaledSeries[r] = series[lastOfXYIndex10];
                            }
                            else
                            {
                                // Builds the window exactly as the neville case does. Only the
                                // final interpolating call differs.
                                tpi1 = ((Int32)(f26 + 2d));
                                x = (tpi1 - 3);
                                y2 = new Double[4];
                                x2 = new Double[4];
                                lastOfXYIndex10 = x;
                                if (x <= tpi1)
                                {
                                    lastOfXYIndex6 = (x + seriesLength);
                                    j = (-x);
                                    do
                                    {
                                        // Slot j + lastOfXYIndex10 runs 0..3, and the abscissa
                                        // stored is the unwrapped position.
                                        y2[(j + lastOfXYIndex10)] = lastOfXYIndex10;
                                        lastOfXYIndex12 = lastOfXYIndex10;
                                        if (lastOfXYIndex10 < startIndexOfSeries)
                                        {
                                            lastOfXYIndex12 = ((j + lastOfXYIndex10) + lastOfXYIndex6);
                                        }
                                        if (lastOfXYIndex10 >= (startIndexOfSeries + seriesLength))
                                        {
                                            lastOfXYIndex12 -= seriesLength;
                                        }
                                        x2[(j + lastOfXYIndex10)] = series[lastOfXYIndex12];
                                        lastOfXYIndex10 += 1;
                                    }
                                    while (lastOfXYIndex10 <= tpi1);
                                }
                                // SplineInterpolation receives positions y2, values x2 and the
                                // unwrapped f26.
                                scaledSeries[r] = SplineInterpolation(y2, x2, f26);
                            }
                            r += 1;
                        }
                        while (r <= endIndex);
                    }
                    break;
                case InterpolatingMethod.lanczos:
                    lastOfRange = new Range(startIndexOfScaledSeries, ((startIndexOfScaledSeries + scaledSeriesLength) - 1));
                    range_21 = new RangeD((startIndexOfSeries - 0.5), ((startIndexOfSeries + seriesLength) - 0.5));
                    map_0 = new DblToIntMap(range_21, lastOfRange);
                    p = startIndex;
                    if (startIndex <= endIndex)
                    {
                        do
                        {
                            f1 = map_0.ThickFToX(p);
                            if (f1 < 0d)
                            {
                                lastOfXYIndex10 = -1;
                            }
                            else
                            {
                                lastOfXYIndex10 = (Int32)f1;
                            }
                            if (f1 == lastOfXYIndex10)
                            {
                                scaledSeries[p] = series[lastOfXYIndex10];
                            }
                            else
                            {
                                // For f1 = 7.6, lastOfXYIndex9 = 10 and the taps are 5..10, three
                                // on each side of the position.
                                lastOfXYIndex9 = ((Int32)(f1 + 3d));
                                f18 = 0d;
                                f27 = 0d;
                                lastOfXYIndex10 = (lastOfXYIndex9 - 5);
                                if (lastOfXYIndex10 <= lastOfXYIndex9)
                                {
                                    do
                                    {
                                        f28 = (Math.Abs((lastOfXYIndex10 - f1)) * 3.1415926535897931d);
                                        // Lanczos weight for this tap. Integer positions were
                                        // handled above, so f28 is nonzero and the division is
                                        // defined.
                                        f30 = ((Math.Sin((f28 / 3d)) * (Math.Sin(f28) * 3d)) / (f28 * f28));
                                        f18 = (f30 + f18);
                                        j = lastOfXYIndex10;
                                        // The tap index is wrapped by one period in either
                                        // direction before series is read.
                                        if (lastOfXYIndex10 < startIndexOfSeries)
                                        {
                                            j = (lastOfXYIndex10 + seriesLength);
                                        }
                                        if (lastOfXYIndex10 >= (startIndexOfSeries + seriesLength))
                                        {
                                            j -= seriesLength;
                                        }
                                        f27 = ((series[j] * f30) + f27);
                                        lastOfXYIndex10 += 1;
                                    }
                                    while (lastOfXYIndex10 <= lastOfXYIndex9);
                                }
                                // The weighted sum is divided by the weight total, so a constant
                                // input yields that constant.
                                scaledSeries[p] = (f27 / f18);
                            }
                            p += 1;
                        }
                        while (p <= endIndex);
                    }
                    break;
                case InterpolatingMethod.bicubic:
                    lastOfRange = new Range(startIndexOfScaledSeries, ((startIndexOfScaledSeries + scaledSeriesLength) - 1));
                    range_20 = new RangeD((startIndexOfSeries - 0.5), ((startIndexOfSeries + seriesLength) - 0.5));
                    map_0 = new DblToIntMap(range_20, lastOfRange);
                    s = startIndex;
                    if (startIndex <= endIndex)
                    {
                        do
                        {
                            f3 = map_0.ThickFToX(s);
                            if (f3 < 0d)
                            {
                                lastOfXYIndex10 = -1;
                            }
                            else
                            {
                                lastOfXYIndex10 = (Int32)f3;
                            }
                            if (f3 == lastOfXYIndex10)
                            {
                                scaledSeries[s] = series[lastOfXYIndex10];
                            }
                            else
                            {
                                // Same six-tap window as lanczos. f25 collects the weights and f24
                                // the weighted samples.
                                lastOfXYIndex8 = ((Int32)(f3 + 3d));
                                f25 = 0d;
                                f24 = 0d;
                                lastOfXYIndex10 = (lastOfXYIndex8 - 5);
                                if (lastOfXYIndex10 <= lastOfXYIndex8)
                                {
                                    do
                                    {
                                        f5 = (Math.Abs((lastOfXYIndex10 - f3)));
                                        f26 = 0d;
                                        f21 = (f5 * f5);
                                        f20 = Math.Abs((f21 * f5));
                                        f5 = Math.Abs(f5);
                                        // Taps farther than 2 away keep f26 = 0 and add nothing.
                                        // At a half-way position, distances 0.5 give 0.125 - 0.5 +
                                        // 1 = 0.625 and distances 1.5 give -3.375 + 11.25 - 12 + 4
                                        // = -0.125, so the four weights sum to 1.
                                        if (f5 <= 1d)
                                        {
                                            f26 = ((f20 - (f21 * 2d)) + 1d);
                                        }
                                        else if (f5 <= 2d)
                                        {
                                            f26 = ((((f20 * -1d) - (f21 * -5d)) - (f5 * 8d)) - -4d);
                                        }
                                        f25 = (f26 + f25);
                                        j = lastOfXYIndex10;
                                        if (lastOfXYIndex10 < startIndexOfSeries)
                                        {
                                            j = (lastOfXYIndex10 + seriesLength);
                                        }
                                        if (lastOfXYIndex10 >= (startIndexOfSeries + seriesLength))
                                        {
                                            j -= seriesLength;
                                        }
                                        f24 = ((series[j] * f26) + f24);
                                        lastOfXYIndex10 += 1;
                                    }
                                    while (lastOfXYIndex10 <= lastOfXYIndex8);
                                }
                                // Output is the weight-normalised sum, as for lanczos.
                                scaledSeries[s] = (f24 / f25);
                            }
                            s += 1;
                        }
                        while (s <= endIndex);
                    }
                    break;
                case InterpolatingMethod.adaptive:
                    // A single pair of position and value buffers is reused for every window and
                    // output point.
                    y3 = new Double[4];
                    x3 = new Double[4];
                    range_19 = new Range(startIndexOfScaledSeries, ((startIndexOfScaledSeries + scaledSeriesLength) - 1));
                    range_18 = new RangeD((startIndexOfSeries - 0.5), ((startIndexOfSeries + seriesLength) - 0.5));
                    map_0 = new DblToIntMap(range_18, range_19);
                    t = startIndex;
                    if (startIndex <= endIndex)
                    {
                        Int32 tpi5 = (seriesLength - 3);
                        Double[] y4;
                        do
                        {
                            f2 = map_0.ThickFToX(t);
                            if (f2 < 0d)
                            {
                                lastOfXYIndex10 = -1;
                            }
                            else
                            {
                                lastOfXYIndex10 = (Int32)f2;
                            }
                            if (f2 == lastOfXYIndex10)
                            {
                                scaledSeries[t] = series[lastOfXYIndex10];
                            }
                            else
                            {
                                // For f2 = 7.6 the first window start is (Int32)5.6 = 5, giving
                                // candidate windows 5..8, 6..9 and 7..10. Negative positions are
                                // lowered by one because the cast truncates toward zero.
                                lastOfXYIndex9 = ((Int32)(f2 - 2d));
                                if (f2 < 0d)
                                {
                                    lastOfXYIndex9 = lastOfXYIndex9 + -1;
                                }
                                // f15 starts at Double.MaxValue so the first finite residual is
                                // taken. With no such residual, the default f14 = 0 is written.
                                f15 = Double.MaxValue;
                                f14 = 0d;
                                lastOfXYIndex10 = lastOfXYIndex9;
                                if (lastOfXYIndex9 < (lastOfXYIndex9 + 3))
                                {
                                    // lastOfXYIndex13 is minus the window start and moves down as
                                    // the start moves up, keeping lastOfXYIndex13 + p in slots
                                    // 0..3.
                                    lastOfXYIndex13 = (-lastOfXYIndex9);
                                    do
                                    {
                                        lastOfXYIndex11 = (lastOfXYIndex10 + 3);
                                        p = lastOfXYIndex10;
                                        if (lastOfXYIndex10 <= (lastOfXYIndex10 + 3))
                                        {
                                            do
                                            {
                                                x3[(lastOfXYIndex13 + p)] = p;
                                                q = p;
                                                if (p < startIndexOfSeries)
                                                {
                                                    // This reduces to p + seriesLength, since
                                                    // (lastOfXYIndex13 + p) is p minus the start and
                                                    // tpi5 + start + 3 is seriesLength + start.
                                                    q = ((lastOfXYIndex13 + p) + tpi5 + (lastOfXYIndex10 + 3));
                                                }
                                                if (p >= (startIndexOfSeries + seriesLength))
                                                {
                                                    q -= seriesLength;
                                                }
                                                y3[(lastOfXYIndex13 + p)] = series[q];
                                                p += 1;
                                            }
                                            while (p <= lastOfXYIndex11);
                                        }
                                        // Fits the window with LeastSquares (argument 2). The
                                        // residuals of the fit at the four points then score the
                                        // window.
                                        y4 = LeastSquares(x3, y3, 2);
                                        f4 = 0d;
                                        q = lastOfXYIndex10;
                                        if (lastOfXYIndex10 <= lastOfXYIndex11)
                                        {
                                            do
                                            {
                                                p = q;
                                                if (q < startIndexOfSeries)
                                                {
                                                    p = q + seriesLength;
                                                }
                                                if (q >= (startIndexOfSeries + seriesLength))
                                                {
                                                    p -= seriesLength;
                                                }
                                                // The polynomial is evaluated at the unwrapped q,
                                                // and the sample is read at the wrapped index p.
                                                f28 = (series[p] - CalcPolynomial(y4, q));
                                                f4 = ((f28 * f28) + f4);
                                                q += 1;
                                            }
                                            while (q <= lastOfXYIndex11);
                                        }
                                        // A strictly smaller residual replaces the choice, so ties
                                        // keep the earlier window. The spline has to be taken now,
                                        // before the buffers are refilled.
                                        if (f4 < f15)
                                        {
                                            f14 = SplineInterpolation(x3, y3, f2);
                                            f15 = f4;
                                        }
                                        lastOfXYIndex10 += 1;
                                        lastOfXYIndex13 += -1;
                                    }
                                    while (lastOfXYIndex10 < (lastOfXYIndex9 + 3));
                                }
                                // The value written comes from the best-fitting of the three
                                // windows.
                                scaledSeries[t] = f14;
                            }
                            t += 1;
                        }
                        while (t <= endIndex);
                    }
                    break;
            }
        }
    }
}
