/*
 * Fixed limits for a 320×256 pixel sensor: the allowed number of sampling points, the exposure
 * time range, and a sampling period range derived from them.
 */
using DaldeRex;
using System;
using System.Drawing;


namespace Caldafen.SignalProcess
{
    public abstract class Artcam009tnirConstants
    {
        public static readonly System.Drawing.Size pixelSize = new Size(320, 256);
        public static readonly Range rangeOfSamplingPoints = new Range(from:4, to:3000);

        public static readonly RangeD exposureTimeRange = new RangeD(0.003, 0.095);
        public const double readoutTime = 0.005;
        /// <summary>
        /// Each bound adds the readout time to an exposure bound, which gives 0.008 s to 0.100 s.
        /// </summary>
        public static readonly RangeD rangeOfSamplingPeriod = new RangeD
        (
            min: exposureTimeRange.Lower + readoutTime,
            max: exposureTimeRange.Upper + readoutTime
        );
    }
}
