/*
 * Turns measured and drive waveforms into per-AOI system waves and keeps the time-bar controls in
 * step with them. MakeSystemWaves calls MakeSystemWave for each AOI. That method resamples the
 * linked drive channel to one measurement period and deconvolves the measured wave by it in the
 * FFT domain, through the public and then the private DeconvWave. It can then smooth the result
 * with a non-local means filter and stores folded and closed copies. Other methods map time-bar
 * pixels to times snapped to whole sampling periods, paint the bars and validate CSV drive waves.
 * They also reset spin-box limits and cursors, all through the shared measInfo, driveWaveInfo and
 * onlyViewUpdate state.
 */
using DaldeRex;
using Caldafen.Image;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace Caldafen.SignalProcess
{
    public partial class WaveAnalysis : HelpfulForm
    {
        /// <summary>
        /// Maps the selected channel's drive time window onto pixel columns of the drive time bar.
        /// Time runs from 0 to that channel's wave length and pixels from 0 to width-1, and both
        /// ends go through the limiting XToF variant.
        /// </summary>
        private Range GetDriveWaveTimeBarRange()
        {
            DblToIntMap dblToIntMap;
            Range range;
            var width = picDriveWaveTimeBar.Width;
            var selectedCh = GetSelectedCh();
            var timeWindow = driveWaveInfo.TimeWindow;
            var rangeD = new RangeD(0.0, driveWaveInfo.WaveTimeLengthList[selectedCh]);
            var range2 = new Range(0, width - 1);
            dblToIntMap = new DblToIntMap(rangeD, range2);
            int lower = dblToIntMap.XToFWithLimit(timeWindow.Lower);
            var upper = dblToIntMap.XToFWithLimit(timeWindow.Upper);
            range = new Range(lower, upper);
            return range;
        }

        /// <summary>
        /// Reads the start and end spin boxes as milliseconds and returns them in seconds as
        /// (start, end). The values pass through decimal and back to double, and the order of the
        /// two ends is not checked.
        /// </summary>
        private RangeD GetMeasTimeThresholds()
        {
            RangeD rangeD;
            var x = (decimal)General.ToS((double)numMeasEndTime.Value, TimeUnit.ms);
            var x2 = (decimal)General.ToS((double)numMeasStartTime.Value, TimeUnit.ms);
            rangeD = new RangeD((double)x2, (double)x);
            return rangeD;
        }

        /// <summary>
        /// Same conversion as GetMeasTimeThresholds but for the drive-wave spin boxes, without the
        /// decimal round trip.
        /// </summary>
        private RangeD GetDriveWaveTimeThresholds()
        {
            RangeD rangeD;
            var x = numDriveWaveEndTime.Value;
            var x2 = numDriveWaveStartTime.Value;
            rangeD = new RangeD(General.ToS((double)x2, TimeUnit.ms), General.ToS((double)x, TimeUnit.ms));
            return rangeD;
        }

        /// <summary>
        /// Inverse of a time-bar mapping: turns pixel column vx into a time within
        /// GetMeasThresholdRange and then snaps it to a whole multiple of the measurement sampling
        /// period.
        /// </summary>
        private double ToMeasTimeThreshold([In] int vx)
        {
            Range range;
            var width = picMeasTimeBar.Width;
            var measThresholdRange = GetMeasThresholdRange();
            range = new Range(0, width - 1);
            double time = new DblToIntMap(measThresholdRange, range).FToXWithLimit(vx);
            var measSamplingPeriod = measInfo.GetMeasSamplingPeriod();
            return ConvertSamplingMultiples(time, measSamplingPeriod);
        }

        /// <summary>
        /// Pixel-to-time conversion for the drive bar. It uses the selected channel's full wave
        /// length as the time extent and that channel's own sampling period for snapping, so
        /// channels with different periods snap differently.
        /// </summary>
        private double ToDriveWaveTimeThreshold([In] int vx)
        {
            var selectedCh = GetSelectedCh();
            double time;
            double samplingPeriod;
            Range range;
            RangeD rangeD;
            var width = this.picDriveWaveTimeBar.Width;
            rangeD = new RangeD(0.0, this.driveWaveInfo.WaveTimeLengthList[selectedCh]);
            range = new Range(0, width - 1);
            time = new DblToIntMap(rangeD, range).FToXWithLimit(vx);
            samplingPeriod = this.driveWaveInfo.SamplingConfig[selectedCh].SamplingPeriod;
            return this.ConvertSamplingMultiples(time, samplingPeriod);
        }

        /// <summary>
        /// Snaps v to the nearest whole multiple of samplingPeriod, which must be nonzero. For
        /// example, v = 0.00237 s with a period of 0.001 s gives 2.37, which rounds to 2 and
        /// returns 0.002 s.
        /// </summary>
        private double ConvertSamplingMultiples([In] double v, [In] double samplingPeriod)
        {
            return General.Round(v / samplingPeriod) * samplingPeriod;
        }

        /// <summary>
        /// Paints one column per pixel into a cached bitmap: light blue where the column's time
        /// lies inside thresholds and dark gray elsewhere. Red dotted lines then mark the two
        /// threshold ends. The measurement bar and every other box each keep their own bitmap. It
        /// is rebuilt only when the box size differs from the cached size, so repeated calls at one
        /// size reuse and overwrite it.
        /// </summary>
        private void MakeTimeBarBitmap([In] PictureBox timeBar, [In] double fullLength, [In] RangeD thresholds)
        {
            Bitmap bitmap;
            var width = timeBar.Width;
            var height = timeBar.Height;
            if (timeBar == picMeasTimeBar)
            {
                var size = timeBar.Size;
                if (!sizeOfMeasTimeBar.Equals(size))
                {
                    if (bitmapOfMeasTimeBar != null)
                    {
                        bitmapOfMeasTimeBar.Dispose();
                    }
                    GC.Collect();
                    sizeOfMeasTimeBar = new Size(width, height);
                    bitmapOfMeasTimeBar = new Bitmap(width, height, PixelFormat.Format32bppRgb);
                }
                bitmap = bitmapOfMeasTimeBar;
            }
            else
            {
                var size2 = timeBar.Size;
                if (!sizeOfDriveWaveTimeBar.Equals(size2))
                {
                    if (bitmapOfDriveWaveTimeBar != null)
                    {
                        bitmapOfDriveWaveTimeBar.Dispose();
                    }
                    GC.Collect();
                    sizeOfDriveWaveTimeBar = new Size(width, height);
                    bitmapOfDriveWaveTimeBar = new Bitmap(width, height, PixelFormat.Format32bppRgb);
                }
                bitmap = bitmapOfDriveWaveTimeBar;
            }
            Graphics graphics = Graphics.FromImage(bitmap);
            var range = new Range(0, width - 1);
            var rangeD = new RangeD(0.0, fullLength);
            var dblToIntMap = new DblToIntMap(rangeD, range);
            var pen = new Pen(Color.DarkGray);
            var pen2 = new Pen(Color.LightBlue);
            int lastX = width - 1;
            for (int i = 0; i <= lastX; i++)
            {
                // The column is mapped back to a time so that the inside/outside test is made in
                // seconds, the same units as thresholds.
                double time = dblToIntMap.FToX(i);
                if (thresholds.Contains(time))
                {
                    var point = new System.Drawing.Point(i, height - 1);
                    var top = new System.Drawing.Point(i, 0);
                    graphics.DrawLine(pen2, top, point);
                }
                else
                {
                    var point2 = new System.Drawing.Point(i, height - 1);
                    var point3 = new System.Drawing.Point(i, 0);
                    graphics.DrawLine(pen, point3, point2);
                }
            }
            var pen3 = new Pen(Color.Red);
            pen3.DashStyle = DashStyle.Dot;
            // The unlimited mapping is used here, so a threshold beyond fullLength yields an x
            // outside the bitmap, and GDI+ clips that marker away.
            var lower = dblToIntMap.XToF(thresholds.Lower);
            var upper = dblToIntMap.XToF(thresholds.Upper);
            var bl = new System.Drawing.Point(lower, height - 1);
            var tl = new System.Drawing.Point(lower, 0);
            graphics.DrawLine(pen3, tl, bl);
            var br = new System.Drawing.Point(upper, height - 1);
            var tr = new System.Drawing.Point(upper, 0);
            graphics.DrawLine(pen3, tr, br);
        }

        /// <summary>
        /// Builds one measurement period of the drive wave sampled at the measurement sample times,
        /// then deconvolves whole periods of measWave by it. Trailing samples beyond the last whole
        /// period are ignored. The result has periodCount * SamplingCountPerPeriod values, either
        /// from one FFT pass or from two overlapping passes joined together.
        /// </summary>
        public static double[] DeconvWave([In] SamplingConfig1_0_0 measSamplingConfig, [In] double[] measWave, [In] SamplingConfig1_0_0 driveSamplingConfig, [In] double[] driveWave)
        {
            var samplingCountPerPeriod = measSamplingConfig.SamplingCountPerPeriod;
            var periodCount = measWave.Length / samplingCountPerPeriod;
            var numMeasWave = periodCount * samplingCountPerPeriod;
            var driveWavePerPeriod = new double[samplingCountPerPeriod];
            for (int i = 0; i < samplingCountPerPeriod; i++)
            {
                // Sample i is centred at LockInPeriod*(i-0.5)/N. With LockInPeriod 1 ms, N = 4 and
                // a drive period of 0.1 ms, i = 1 gives 0.125 ms, so position = 1.25 + 0.5 = 1.75
                // in drive samples.
                var time = measSamplingConfig.LockInPeriod * (i - 0.5) / samplingCountPerPeriod;
                double position = time / driveSamplingConfig.SamplingPeriod + 0.5;
                // The cast truncates toward zero. An exact integer position takes the drive sample
                // directly, and any other position is interpolated between its neighbours.
                var index = (int)position;
                if (position == index)
                {
                    driveWavePerPeriod[i] = driveWave[index];
                }
                else
                {
                    // Linear interpolation weights the upper sample by position-lowerIndex. For
                    // position 1.75 this gives 0.75*w[2] + 0.25*w[1].
                    int upperIndex = (int)Math.Ceiling(position);
                    var lowerIndex = upperIndex - 1;
                    // Only i = 0 can land before sample 0, since its time is negative. Its
                    // position is then moved to the end of the drive lock-in period: with 1 ms and
                    // 0.1 ms, position 10 gives upper 10 and lower 9, so the value equals w[10].
                    if (lowerIndex < 0)
                    {
                        position = driveSamplingConfig.LockInPeriod / driveSamplingConfig.SamplingPeriod;
                        upperIndex = (int)(position + 0.5);
                        lowerIndex = upperIndex - 1;
                    }
                    driveWavePerPeriod[i] = driveWave[upperIndex] * (position - lowerIndex) + driveWave[lowerIndex] * (upperIndex - position);
                }
            }
            double[] result;
            // One period, or a power-of-two count of periods, is deconvolved in one pass over a
            // slice padded up to a power-of-two length.
            if (periodCount == 1 || FourierTransform.Is2Pow(periodCount))
            {
                var scaledLength = (int)FourierTransform.RoundUpToNearest2Pow(numMeasWave);
                result = DeconvWave(measWave, 0, numMeasWave, scaledLength, driveWavePerPeriod);
            }
            else
            {
                // Otherwise two windows are used, each a power-of-two number of periods (half the
                // count rounded up). For 5 periods, rounding up gives 8, so each window is 4N. The
                // windows are [0,4N) and [N,5N), and samples in their overlap [N,4N) are averaged.
                var halfLength = (int)FourierTransform.RoundUpToNearest2Pow(periodCount) / 2 * samplingCountPerPeriod;
                var scaledLength = (int)FourierTransform.RoundUpToNearest2Pow(halfLength);
                var secondStart = numMeasWave - halfLength;
                var deconvolvedWave = DeconvWave(measWave, 0, halfLength, scaledLength, driveWavePerPeriod);
                var deconvolvedWave2 = DeconvWave(measWave, secondStart, halfLength, scaledLength, driveWavePerPeriod);
                // The array has one spare slot past numMeasWave. That slot is outside both
                // windows, and RemoveLastItem drops it, so the result length is numMeasWave.
                var joinedWave = new double[numMeasWave + 1];
                for (int j = 0; j < joinedWave.Length; j++)
                {
                    bool covered = false;
                    if (j >= 0 && j < halfLength)
                    {
                        joinedWave[j] = deconvolvedWave[j];
                        covered = true;
                    }
                    if (j >= secondStart && j < secondStart + halfLength)
                    {
                        double secondValue = deconvolvedWave2[j - secondStart];
                        if (!covered)
                        {
                            joinedWave[j] = secondValue;
                        }
                        else
                        {
                            joinedWave[j] = (joinedWave[j] + secondValue) * 0.5;
                        }
                    }
                }
                joinedWave[joinedWave.Length - 1] = joinedWave[0];
                result = RemoveLastItem(joinedWave);
            }
            return result;
        }

        /// <summary>
        /// Deconvolves the slice measWave[startIndex, startIndex+measLength) by one drive period.
        /// measLength must be at least driveWavePerPeriod.Length, or the copy into extensionFalls
        /// overruns.
        /// </summary>
        private static double[] DeconvWave([In] double[] measWave, [In] int startIndex, [In] int measLength, [In] int scaledLength, [In] double[] driveWavePerPeriod)
        {
            var scaledMeasWave = new double[scaledLength];
            // The slice is resampled by linear interpolation to scaledLength points so that the
            // FFT gets its padded length.
            Algorithm.ScaleRepeatDataSeries(InterpolatingMethod.linear, measWave, startIndex, measLength, scaledMeasWave);
            var extensionFalls = new double[measLength];
            // Finds the first index of the drive-period minimum. That value pads the drive wave
            // and becomes the output offset, and its index sets the output rotation.
            double minValue = driveWavePerPeriod[0];
            int minIndex = 0;
            for (int i = 0; i < driveWavePerPeriod.Length; i++)
            {
                var value = driveWavePerPeriod[i];
                if (value < minValue)
                {
                    minIndex = i;
                    minValue = value;
                }
            }
            for (int i = 0; i < driveWavePerPeriod.Length; i++)
            {
                extensionFalls[i] = driveWavePerPeriod[i];
            }
            // After one drive period the kernel stays flat at its minimum, so the drive shape
            // occurs once in a measLength series.
            for (int i = driveWavePerPeriod.Length; i < extensionFalls.Length; i++)
            {
                extensionFalls[i] = minValue;
            }
            var expandedFalls = new double[scaledLength];
            Algorithm.ScaleRepeatDataSeries(InterpolatingMethod.linear, extensionFalls, 0, extensionFalls.Length, expandedFalls);
            var fourierTransform = new FourierTransform();
            Complex[] complexs = fourierTransform.Fft1D(FourierTransform.RealToComplex(scaledMeasWave));
            Complex[] doubleFFT = fourierTransform.Fft1D(FourierTransform.RealToComplex(expandedFalls));
            // Bin index equal to the number of periods in the slice. Its magnitude normalizes the
            // drive spectrum before division.
            int fundamentalIndex = measLength / driveWavePerPeriod.Length;
            double amp = General.Abs(doubleFFT[fundamentalIndex]);
            // Bin 0 is left unchanged. Every other bin is multiplied by the normalized drive value
            // c divided by (|c|^2 + 0.001). The 0.001 keeps the denominator positive where the
            // drive spectrum is near zero: with |c| = 1 the factor is c/1.001.
            for (int i = 1; i < complexs.Length; i++)
            {
                Complex compexA = complexs[i];
                Complex complex = doubleFFT[i] / amp;
                var absValue = General.Abs(complex);
                Complex compexB = complex / (absValue * absValue + 0.001);
                compexA *= compexB;
                complexs[i] = compexA;
            }
            double[] doubleIFFT = FourierTransform.ComplexToReal(fourierTransform.IFft1D(complexs));
            var dB = new double[measLength];
            // The inverse transform is resampled back from scaledLength to measLength points.
            Algorithm.ScaleRepeatDataSeries(InterpolatingMethod.linear, doubleIFFT, 0, doubleIFFT.Length, dB);
            var dX = new double[measLength];
            // Rotates dB right by minIndex with wrap-around and adds minValue back. With minIndex
            // 2 and measLength 8, dX[0] = dB[6], dX[1] = dB[7] and dX[2] = dB[0].
            for (int i = -minIndex; i + minIndex < measLength; i++)
            {
                int sourceIndex = i;
                if (i < 0)
                {
                    sourceIndex = i + measLength;
                }
                dX[i + minIndex] = dB[sourceIndex] + minValue;
            }
            return dX;
        }

        /// <summary>
        /// Copies all but the last element. An empty array makes the new length -1, and the
        /// allocation throws.
        /// </summary>
        private static double[] RemoveLastItem(double[] a)
        {
            var array = new double[a.Length - 1];
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = a[i];
            }
            return array;
        }

        /// <summary>
        /// Appends a copy of the first element so a periodic wave closes on itself: [1,2,3] becomes
        /// [1,2,3,1]. An empty array throws at a[0].
        /// </summary>
        private static double[] AddLastItem(double[] a)
        {
            int length = a.Length;
            var array = new double[length + 1];
            for (int i = 0; i < length; i++)
            {
                array[i] = a[i];
            }
            array[length] = a[0];
            return array;
        }

        /// <summary>
        /// Builds the system wave for one AOI from its linked drive channel and stores it. The
        /// return value is the intensity chosen by automatic smoothing. It is 0 when no automatic
        /// filter ran, including when manual smoothing was applied.
        /// </summary>
        private double MakeSystemWave([In] int selectedAoi, [In] WaveSmoothingConfig smoothingConfig)
        {
            var measSamplingConfig = measInfo.GetMeasSamplingConfig();
            int waveMeasIndex = config.DriveWaveLinkList[selectedAoi];
            SamplingConfig1_0_0 samplingConfig = driveWaveInfo.SamplingConfig[waveMeasIndex];
            double[] waveM = measInfo.Waves[selectedAoi];
            var waveE = driveWaveInfo.Waves[waveMeasIndex];
            double[] waveS = DeconvWave(measSamplingConfig, waveM, samplingConfig, waveE);
            RangeD rangeDForMeas = General.GetMinAndMaxValues(waveM);
            var minAndMaxValues = General.GetMinAndMaxValues(waveS);
            double appliedIntensity = 0.0;
            double thresholdIntensity = smoothingConfig.Intensity;
            // Smoothing needs at least minimumDataLengthForWaveSmoothing samples per period.
            // Shorter periods leave the deconvolved wave unfiltered.
            if (smoothingConfig.ApplySmoothing && measSamplingConfig.SamplingCountPerPeriod >= minimumDataLengthForWaveSmoothing)
            {
                if (smoothingConfig.AutoIntensity)
                {
                    // Automatic intensity runs only when deconvolution pushed the minimum below
                    // the measured minimum. It is also skipped when the variance estimate is zero.
                    if (minAndMaxValues.Lower < rangeDForMeas.Lower)
                    {
                        var fVarNlm = Algorithm.VarianceForNlMeansFilter(waveS, 3);
                        if (fVarNlm != 0.0)
                        {
                            double intensity = thresholdIntensity;
                            double[] systemWave = null;
                            // Three secant-style steps adjust intensity so the filtered minimum
                            // approaches the measured minimum. Filters at intensity±0.05 give a
                            // slope, (minUpper - minLower)/0.1, and intensity moves by
                            // -offset/slope.
                            for (int iteration = 0; iteration < 3; iteration++)
                            {
                                var lowerIntensity = intensity - 0.05;
                                var upperIntensity = intensity + 0.05;
                                double[] systemWave2 = null;
                                double[] systemWave3 = null;
                                for (int pass = 0; pass < 2; pass++)
                                {
                                    systemWave = Algorithm.NlMeansFilterByRingBuffer(true, waveS, 3, 9, fVarNlm, intensity);
                                    systemWave2 = Algorithm.NlMeansFilterByRingBuffer(true, waveS, 3, 9, fVarNlm, lowerIntensity);
                                    systemWave3 = Algorithm.NlMeansFilterByRingBuffer(true, waveS, 3, 9, fVarNlm, upperIntensity);
                                }
                                var minAndMaxValues2 = General.GetMinAndMaxValues(systemWave);
                                var offset = minAndMaxValues2.Lower - rangeDForMeas.Lower;
                                var minAndMaxValues3 = General.GetMinAndMaxValues(systemWave2);
                                var lowerOffset = minAndMaxValues3.Lower - rangeDForMeas.Lower;
                                var minAndMaxValues4 = General.GetMinAndMaxValues(systemWave3);
                                // The numerator offset is the filtered minimum minus the measured
                                // minimum at the current intensity. The denominator reduces to the
                                // difference of the two bracketing minima over their 0.1 spacing.
                                intensity -= offset / ((minAndMaxValues4.Lower - rangeDForMeas.Lower - lowerOffset) / 0.1);
                            }
                            var intensityRange = WaveSmoothingConfig.intensityRange;
                            // systemWave was filtered with the intensity in effect before the last
                            // step. A final intensity outside intensityRange discards it and uses
                            // a fixed intensity of 7.0 instead.
                            if (intensityRange.Contains(intensity))
                            {
                                appliedIntensity = intensity;
                                waveS = systemWave;
                            }
                            else
                            {
                                appliedIntensity = 7.0;
                                waveS = Algorithm.NlMeansFilterByRingBuffer(true, waveS, 3, 9, fVarNlm, appliedIntensity);
                            }
                        }
                    }
                }
                else
                {
                    // Manual smoothing filters twice, each pass feeding on the previous output,
                    // using the overload without a variance argument.
                    for (int pass = 0; pass < 2; pass++)
                    {
                        waveS = Algorithm.NlMeansFilterByRingBuffer(true, waveS, 3, 9, thresholdIntensity);
                    }
                }
            }
            // The folded copy keeps waveS as it is. systemWaves gets the closed copy, one element
            // longer.
            double[] value = FoldWave(measSamplingConfig, waveS);
            foldedSystemWaves[selectedAoi] = value;
            systemWaves[selectedAoi] = AddLastItem(waveS);
            return appliedIntensity;
        }

        /// <summary>
        /// Rebuilds every AOI's system wave with that AOI's own smoothing config and ignores the
        /// returned intensities.
        /// </summary>
        private void MakeSystemWaves()
        {
            for (int i = 0; i < aoiCount; i++)
            {
                MakeSystemWave(i, config.SmoothingConfigListOfSystemWave[i]);
            }
        }

        /// <summary>
        /// Resets the measurement start/end spin boxes, the time window and the cursors to cover
        /// the whole span. In folding mode the span is one lock-in period, and otherwise it is the
        /// first wave's full time length. onlyViewUpdate stays true only while the controls are
        /// rewritten.
        /// </summary>
        private void UpdateMeasTimeBar()
        {
            int measStartTime = 0;
            var lockInPeriod = measInfo.LockInPeriod;
            var measSamplingPeriod = measInfo.GetMeasSamplingPeriod();
            var increment = General.FromS(measSamplingPeriod, TimeUnit.ms);
            onlyViewUpdate = true;
            if (rdoMeasFolding.Checked)
            {
                // Start limits run from 0 to the span minus one period, and end limits from one
                // period to the span, all snapped and in ms. With a 1 ms span and a 0.1 ms period:
                // start is 0–0.9 ms, end is 0.1–1.0 ms, in 0.1 ms steps.
                var fullLength = General.FromS(ConvertSamplingMultiples(lockInPeriod - measSamplingPeriod, measSamplingPeriod), TimeUnit.ms);
                var rangeD = new RangeD(0.0, fullLength);
                new NumericUpDownFeature(rangeD, increment, 3).Set(numMeasStartTime, tipWaveAnalysis);
                var fullLength2 = General.FromS(measSamplingPeriod, TimeUnit.ms);
                var fullLength3 = General.FromS(ConvertSamplingMultiples(lockInPeriod, measSamplingPeriod), TimeUnit.ms);
                var rangeD2 = new RangeD(fullLength2, fullLength3);
                NumericUpDownFeature numericUpDownFeature = new NumericUpDownFeature(rangeD2, increment, 3);
                numericUpDownFeature.Set(numMeasEndTime, tipWaveAnalysis);
                var value = (decimal)measStartTime;
                numMeasStartTime.Value = value;
                var limits = numericUpDownFeature.Limits;
                var value2 = (decimal)limits.Upper;
                numMeasEndTime.Value = value2;
                var timeWindow = new RangeD(0.0, lockInPeriod);
                measInfo.TimeWindow = timeWindow;
                measInfo.LeftCursor = 0.0;
                // The right cursor is snapped to the sampling grid, while TimeWindow keeps the
                // exact lock-in period.
                var value3 = ConvertSamplingMultiples(lockInPeriod, measSamplingPeriod);
                measInfo.RightCursor = value3;
            }
            else
            {
                var value4 = measInfo.WaveTimeLengthList[0] - measSamplingPeriod;
                var fullLength = General.FromS(ConvertSamplingMultiples(value4, measSamplingPeriod), TimeUnit.ms);
                var rangeD = new RangeD(0.0, fullLength);
                var inspector = new NumericUpDownFeature(rangeD, increment, 3);
                inspector.Set(numMeasStartTime, tipWaveAnalysis);
                var waveTimeLength = measInfo.WaveTimeLengthList[0];
                var fullLength3 = General.FromS(measSamplingPeriod, TimeUnit.ms);
                var fullLength4 = General.FromS(ConvertSamplingMultiples(waveTimeLength, measSamplingPeriod), TimeUnit.ms);
                var rangeD2 = new RangeD(fullLength3, fullLength4);
                inspector = new NumericUpDownFeature(rangeD2, increment, 3);
                inspector.Set(numMeasEndTime, tipWaveAnalysis);
                var value = (decimal)measStartTime;
                numMeasStartTime.Value = value;
                var limits1 = inspector.Limits;
                var value2 = (decimal)limits1.Upper;
                numMeasEndTime.Value = value2;
                var timeWindow = new RangeD(0.0, waveTimeLength);
                measInfo.TimeWindow = timeWindow;
                measInfo.LeftCursor = 0.0;
                double value3 = ConvertSamplingMultiples(waveTimeLength, measSamplingPeriod);
                measInfo.RightCursor = value3;
            }
            onlyViewUpdate = false;
        }

        /// <summary>
        /// Toggles a drive channel between its default wave and a wave loaded from CSV. The channel
        /// is the checkbox's position in chCsvs, and an unmatched box yields chCsvs.Length. A
        /// checked box reverts to the default and is unchecked. An unchecked box is checked only
        /// when a CSV passes every test, and each failure shows a coded message and returns
        /// unchanged.
        /// </summary>
        private void UpdateDriveWave([In][Out] CheckBox chkCh)
        {
            var chIndex = 0;
            CheckBox[] array = chCsvs;
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i] == chkCh)
                {
                    break;
                }
                chIndex++;
            }
            var measSamplingConfig = measInfo.GetMeasSamplingConfig();
            if (chkCh.Checked)
            {
                driveWaveInfo.SetDefaultDriveWave(measSamplingConfig, chIndex);
                chkCh.Checked = false;
                picDriveWaveGraph.Invalidate();
            }
            else
            {
                var points = LoadCsvFileOfWaveform();
                if (points == null)
                {
                    return;
                }
                // The spacing of the first two X values sets the sampling period, so the file
                // needs at least two points. Any later spacing that differs by more than 1e-9
                // rejects the file.
                var value = Math.Abs(points[1].X - points[0].X);
                for (int j = 2; j < points.Length; j++)
                {
                    double value2 = Math.Abs(points[j].X - points[j - 1].X);
                    if (Math.Abs(value2 - value) > 1E-09)
                    {
                        MessageBox.Show("9002:Broken sampling period was found.", Text, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        return;
                    }
                }
                var rangeOfSamplingPeriod = SamplingConfig1_0_0.rangeOfSamplingPeriod;
                if (!rangeOfSamplingPeriod.Contains(value))
                {
                    var lowerPeriod = rangeOfSamplingPeriod.Lower;
                    var upperPeriod = rangeOfSamplingPeriod.Upper;
                    MessageBox.Show($"9000:The sampling period must be between {lowerPeriod:e}[s] to {upperPeriod:e}[s].", Text, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    return;
                }
                // The drive wave must be sampled at least as finely as the measurement, as the
                // resampling in DeconvWave expects.
                if (value > measSamplingConfig.SamplingPeriod)
                {
                    MessageBox.Show("9003:The drive-wave's sampling period is more coarser than measuement's one.", Text, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    return;
                }
                // Keeps one lock-in period plus its closing sample. A 1 ms period at 0.1 ms
                // spacing keeps about 11 points, and extra rows are ignored.
                var sampleCount = (int)(measSamplingConfig.LockInPeriod / value) + 1;
                if (points.Length < sampleCount)
                {
                    MessageBox.Show("9004:The waveform's data length is short for Lock-in period.", Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
                var samplingConfig = new SamplingConfig1_0_0(value, measSamplingConfig.LockInPeriod);
                var wave = new double[sampleCount];
                for (int k = 0; k < sampleCount; k++)
                {
                    wave[k] = points[k].Y;
                }
                var minAndMaxValues = General.GetMinAndMaxValues(wave);
                // A constant wave is rejected; its flat spectrum would leave nothing to deconvolve
                // by.
                if (minAndMaxValues.Difference != 0.0)
                {
                    driveWaveInfo.SamplingConfig[chIndex] = samplingConfig;
                    driveWaveInfo.Waves[chIndex] = wave;
                    chkCh.Checked = true;
                    picDriveWaveGraph.Invalidate();
                }
                else
                {
                    MessageBox.Show("9005:The waveform is DC.", Text, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    return;
                }
            }
            // Only the selected channel's bar is refreshed, and existing cursors are kept but
            // re-snapped to the new period.
            if (GetSelectedCh() == chIndex)
            {
                UpdateDriveWaveTimeBar(chIndex, false);
                picDriveWaveGraph.Invalidate();
            }
        }

        /// <summary>
        /// Resets the drive spin-box limits to one measurement lock-in period on the selected
        /// channel's sampling grid, with start at 0 and end at its maximum. The cursors are then
        /// either reset or re-snapped to that grid. A snapped value beyond the lock-in period is
        /// pulled back one period.
        /// </summary>
        private void UpdateDriveWaveTimeBar([In] int selectedCh, [In][MarshalAs(UnmanagedType.U1)] bool resetHCursors)
        {
            int driveStartTime = 0;
            double leftCursor, rightCursor;
            var lockInPeriod = this.measInfo.LockInPeriod;
            double samplingPeriod = this.driveWaveInfo.SamplingConfig[selectedCh].SamplingPeriod;
            var increment = General.FromS(samplingPeriod, TimeUnit.ms);
            this.onlyViewUpdate = true;
            var fullLength = General.FromS(this.ConvertSamplingMultiples(lockInPeriod - samplingPeriod, samplingPeriod), TimeUnit.ms);
            var rangeD = new RangeD(0.0, fullLength);
            new NumericUpDownFeature(rangeD, increment, 3).Set(this.numDriveWaveStartTime, this.tipWaveAnalysis);
            var fullLength2 = General.FromS(samplingPeriod, TimeUnit.ms);
            var fullLength3 = General.FromS(this.ConvertSamplingMultiples(lockInPeriod, samplingPeriod), TimeUnit.ms);
            var rangeD2 = new RangeD(fullLength2, fullLength3);
            NumericUpDownFeature numericUpDownFeature = new NumericUpDownFeature(rangeD2, increment, 3);
            numericUpDownFeature.Set(this.numDriveWaveEndTime, this.tipWaveAnalysis);
            var value = (decimal)driveStartTime;
            this.numDriveWaveStartTime.Value = value;
            var limits = numericUpDownFeature.Limits;
            var value2 = (decimal)limits.Upper;
            this.numDriveWaveEndTime.Value = value2;
            this.onlyViewUpdate = false;
            if (resetHCursors)
            {
                var timeWindow = new RangeD(0.0, lockInPeriod);
                driveWaveInfo.TimeWindow = timeWindow;
                driveWaveInfo.LeftCursor = 0.0;
                // Rounding can overshoot: a 1 ms period at 0.6 ms spacing rounds 1.67 up to 2,
                // giving 1.2 ms. That exceeds 1 ms, so the cursor becomes 0.6 ms.
                rightCursor = ConvertSamplingMultiples(lockInPeriod, samplingPeriod);
                if (rightCursor > lockInPeriod)
                {
                    rightCursor -= samplingPeriod;
                }
                driveWaveInfo.RightCursor = rightCursor;
                return;
            }
            // Both cursors keep their positions but move to the nearest sample of the new period,
            // so changing the sampling config never leaves them off-grid.
            leftCursor = driveWaveInfo.LeftCursor;
            rightCursor = driveWaveInfo.RightCursor;
            leftCursor = ConvertSamplingMultiples(leftCursor, samplingPeriod);
            rightCursor = ConvertSamplingMultiples(rightCursor, samplingPeriod);
            if (leftCursor > lockInPeriod)
            {
                leftCursor -= samplingPeriod;
            }
            if (rightCursor > lockInPeriod)
            {
                rightCursor -= samplingPeriod;
            }
            driveWaveInfo.LeftCursor = leftCursor;
            driveWaveInfo.RightCursor = rightCursor;
        }

        /// <summary>
        /// Draws a vertical line for each AOI in each lock-in period of the view. Each line spans
        /// average ± amplitude and is clamped to the graph area. Its offset is (phase+π)/(2π) of a
        /// period, so phase 0 sits half a period in.
        /// </summary>
        private void DrawAmpsAndPhases([In] Graphics g, [In] System.Drawing.Rectangle graphArea)
        {
            Range opacityRange = GraphOpacitySetup.graphOpacityRange;
            double opacity = config.GraphOpacity * 255;
            // Scales the configured opacity to 0–255. An opacity of 80 with a range upper limit of
            // 100 gives alpha 204.
            int alpha = General.Round(opacity / opacityRange.Upper);
            double lockInPeriod = measInfo.LockInPeriod;
            RangeD timeWindow = measInfo.TimeWindow;
            DblToIntMap timeToViewX = measInfo.TimeToViewX;
            var aoiList = AoiColorSetup.AoiColorList;
            // Starts after the selected AOI and wraps around. With 4 AOIs and AOI 1 selected, the
            // order is 2, 3, 0, 1, so the selected AOI is drawn last, on top.
            int startCh = GetSelectedAoi() + 1;
            int endCh = startCh + aoiCount - 1;
            for (int aoi = startCh; aoi <= endCh; aoi++)
            {
                int selectedAoi = (aoi < aoiCount) ? aoi : (aoi - aoiCount);
                if (measInfo.VisibleList[selectedAoi])
                {
                    double ampOfDrawing = amps_[selectedAoi];
                    double arg = phases_[selectedAoi] + Math.PI;
                    DblToIntMap dblToIntMap = measInfo[selectedAoi];
                    // Window bounds are truncated to whole-period indices. Lines whose x falls
                    // outside the graph's left–right span are skipped rather than clamped.
                    int startTime = (int)(timeWindow.Lower / lockInPeriod);
                    int endTime = (int)(timeWindow.Upper / lockInPeriod);
                    double value = measInfo.Averages[selectedAoi];
                    int top = dblToIntMap.XToF(value + ampOfDrawing);
                    if (top < graphArea.Top)
                    {
                        top = graphArea.Top;
                    }
                    int bottom = dblToIntMap.XToF(value - ampOfDrawing);
                    if (bottom >= graphArea.Bottom)
                    {
                        bottom = graphArea.Bottom - 1;
                    }
                    var pen = new Pen(Color.FromArgb(alpha, aoiList[selectedAoi]));
                    for (int ti = startTime; ti <= endTime; ti++)
                    {
                        double plus = arg * lockInPeriod / (2.0 * Math.PI);
                        int left = timeToViewX.XToF(ti * lockInPeriod + plus);
                        if (left >= graphArea.Left && left <= graphArea.Right)
                        {
                            var tl = new System.Drawing.Point(left, top);
                            var bl = new System.Drawing.Point(left, bottom);
                            g.DrawLine(pen, tl, bl);
                        }
                    }
                }
            }
        }
    }
}
