/*
 * Holds a sampling period, a lock-in period kept at a whole number of sampling periods, and a
 * count of lock-in periods. RoundLockInPeriod does the rounding and clamping whenever a lock-in
 * period is set through a constructor or the property. Fix repairs a loaded configuration, and
 * Read throws AoException if the stored fields fall outside their ranges. Write and Read use the
 * same field order. SamplingProperty describes an evenly stepped range of values.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using DaldeRex;

namespace Caldafen.SignalProcess
{
    public class SamplingConfig1_0_0 : IAoBinaryStream, IAoVersionControl
    {
        #region Default
        private abstract class Default
        {
            public const int versionNo = 1000000;
            public const double samplingPeriod = 1E-2;
            public const double lockInPeriod = 1E-1;
            public const int lockInPeriods = 100;
        }
        #endregion

        #region readoutTime
        public const double readoutTime = 5E-3;
        #endregion

        #region ExposureTimeToCapturePeriod
        /// <summary>
        /// Adds the fixed readout time to an exposure. SamplingPeriodToExposureTime is the reverse:
        /// a 0.01 sampling period gives a 0.005 exposure.
        /// </summary>
        public static double ExposureTimeToCapturePeriod([In] double exposureTime)
        {
            return exposureTime + readoutTime;
        }
        #endregion

        #region SamplingPeriodToExposureTime
        public static double SamplingPeriodToExposureTime([In] double samplingPeriod)
        {
            return samplingPeriod - readoutTime;
        }
        #endregion

        #region RoundLockInPeriod
        /// <summary>
        /// Turns lockInPeriod into a whole count of sampling periods with General.Round, limits
        /// that count to rangeOfSamplingPoints, and writes back count * samplingPeriod. The decimal
        /// round trip trims float noise in the product; for example, 0.1 * 3 becomes 0.3 rather
        /// than 0.30000000000000004. It returns true only when Limit left the count unchanged.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool RoundLockInPeriod([In] double samplingPeriod, [In, Out] ref double lockInPeriod)
        {
            var q = samplingPeriod;
            var y = General.Round(lockInPeriod / q);
            var x = rangeOfSamplingPoints.Limit(y);
            lockInPeriod = (double)(decimal)(x * q);
            return y == x;
        }
        #endregion

        public static readonly Range rangeOfSamplingPoints = Artcam009tnirConstants.rangeOfSamplingPoints;

        public static readonly RangeD exposureTimeRange = Artcam009tnirConstants.exposureTimeRange;

        public static readonly RangeD rangeOfSamplingPeriod = Artcam009tnirConstants.rangeOfSamplingPeriod;


        public SamplingConfig1_0_0([In] SamplingConfig1_0_0 samplingConfig)
        {
            samplingPeriod_ = samplingConfig.samplingPeriod_;
            lockInPeriod_ = samplingConfig.lockInPeriod_;
            lockInPeriods_ = samplingConfig.lockInPeriods_;
        }

        public SamplingConfig1_0_0([In] double samplingPeriod, [In] double lockInPeriod, [In] int lockInPeriods)
        {
            this.samplingPeriod_ = samplingPeriod;
            RoundLockInPeriod(samplingPeriod, ref lockInPeriod);
            this.lockInPeriod_ = lockInPeriod;
            this.lockInPeriods_ = lockInPeriods;
        }

        /// <summary>
        /// The count of lock-in periods is set to as many whole periods as fit in the
        /// sampling-point upper bound, using integer division. For example, a bound of 1000 points
        /// with 10 samples per period gives 100.
        /// </summary>
        public SamplingConfig1_0_0([In] double samplingPeriod, [In] double lockInPeriod)
        {
            this.samplingPeriod_ = samplingPeriod;
            RoundLockInPeriod(samplingPeriod, ref lockInPeriod);
            this.lockInPeriod_ = lockInPeriod;
            var q = rangeOfSamplingPoints.Upper;
            this.lockInPeriods_ = q / SamplingCountPerPeriod;
        }

        /// <summary>
        /// The defaults are stored directly and not passed through RoundLockInPeriod.
        /// </summary>
        public SamplingConfig1_0_0()
        {
            this.samplingPeriod_ = Default.samplingPeriod;
            this.lockInPeriod_ = Default.lockInPeriod;
            this.lockInPeriods_ = Default.lockInPeriods;
        }

        public double SamplingPeriod
        {
            get
            { return samplingPeriod_; }
            [param: In]
            set
            { samplingPeriod_ = value; }
        }

        public double LockInPeriod
        {
            get
            { return lockInPeriod_; }
            // Rounding uses the current sampling period. Because setting SamplingPeriod does not
            // re-round this value, set the sampling period first.
            [param: In]
            set
            {
                RoundLockInPeriod(samplingPeriod_, ref value);
                lockInPeriod_ = value;
            }
        }

        [XmlIgnore]
        public int SamplingCountPerPeriod
        {
            get
            {
                return General.Round(lockInPeriod_ / samplingPeriod_);
            }
        }

        [XmlIgnore]
        public int MaxLockInPeriods
        {
            get { return rangeOfSamplingPoints.Upper / SamplingCountPerPeriod; }
        }

        public int LockInPeriods
        {
            get
            { return lockInPeriods_; }
            [param: In]
            set
            { lockInPeriods_ = value; }
        }

        public SamplingConfig1_0_0 Clone()
        {
            return (SamplingConfig1_0_0)MemberwiseClone();
        }

        /// <summary>
        /// A sampling period out of range resets both periods to the defaults and returns without
        /// checking the count. Otherwise the lock-in period is rounded, and a count outside
        /// 1..MaxLockInPeriods is replaced by that maximum.
        /// </summary>
        public void Fix()
        {
            if (!rangeOfSamplingPeriod.Contains(samplingPeriod_))
            {
                samplingPeriod_ = Default.samplingPeriod;
                lockInPeriod_ = Default.lockInPeriod;
                return;
            }

            RoundLockInPeriod(samplingPeriod_, ref lockInPeriod_);

            var maxLockInPeriods = rangeOfSamplingPoints.Upper / SamplingCountPerPeriod;
            var rangeOfLockInPeriods = new Range(1, maxLockInPeriods);

            if (!rangeOfLockInPeriods.Contains(lockInPeriods_))
            {
                var q = rangeOfSamplingPoints.Upper;
                lockInPeriods_ = q / SamplingCountPerPeriod;
            }
        }

        public virtual int VersionNo
        {
            get
            {
                return Default.versionNo;
            }
        }

        public virtual void Update([In] IAoVersionControl oldVersion)
        {
            if (oldVersion.VersionNo == VersionNo)
            {
                return;
            }
        }

        /// <summary>
        /// Reads two doubles and then an Int32, in the order Write uses. Each field is assigned
        /// before it is checked, so a failed read can leave earlier fields changed. Unlike the
        /// constructors, a lock-in period that needed clamping is rejected here rather than
        /// corrected. Stream errors are caught and rethrown as AoException with the 1015 prefix.
        /// </summary>
        public virtual void Read([In] object caller, [In] BinaryReader stream)
        {
            string exceptionMessage = null;

            EndOfStreamException endOfStreamException = null;
            ObjectDisposedException objectDisposedException = null;
            IOException ioException = null;

            try
            {
                samplingPeriod_ = stream.ReadDouble();
                if (!rangeOfSamplingPeriod.Contains(samplingPeriod_))
                {
                    throw new AoException($"1013:Broken Data[{typeof(SamplingConfig1_0_0).Name}]");
                }

                lockInPeriod_ = stream.ReadDouble();
                if (!RoundLockInPeriod(samplingPeriod_, ref lockInPeriod_))
                {
                    throw new AoException($"1013:Broken Data[{typeof(SamplingConfig1_0_0).Name}]");
                }

                lockInPeriods_ = stream.ReadInt32();
                var rangeOfLockInPeriods = new Range(1, this.MaxLockInPeriods);
                if (!rangeOfLockInPeriods.Contains(lockInPeriods_))
                {
                    throw new AoException($"1013:Broken Data[{typeof(SamplingConfig1_0_0).Name}]");
                }
            }
            catch (EndOfStreamException ex)
            {
                endOfStreamException = ex;

                exceptionMessage = endOfStreamException.Message;
            }
            catch (ObjectDisposedException ex)
            {
                objectDisposedException = ex;

                exceptionMessage = objectDisposedException.Message;
            }
            catch (IOException ex)
            {
                ioException = ex;

                exceptionMessage = ioException.Message;
            }
            finally
            {

            }

            if (exceptionMessage != null)
            {
                exceptionMessage = $"1015:Failed to read the object[{typeof(SamplingConfig1_0_0).Name}]:" + exceptionMessage;
                throw new AoException(exceptionMessage);
            }
        }

        /// <summary>
        /// The field order here has to match Read. Disposed-stream and I/O errors are rethrown as
        /// AoException with the 1014 prefix.
        /// </summary>
        public virtual void Write([In] object caller, [In] BinaryWriter stream)
        {
            string exceptionMessage = null;

            try
            {
                stream.Write(samplingPeriod_);
                stream.Write(lockInPeriod_);
                stream.Write(lockInPeriods_);
            }
            catch (ObjectDisposedException ex)
            {
                exceptionMessage = ex.Message;
            }
            catch (IOException ex)
            {
                exceptionMessage = ex.Message;
            }
            finally
            {

            }

            if (exceptionMessage != null)
            {
                exceptionMessage = $"1014:Failed to write the object[{typeof(SamplingConfig1_0_0).Name}]:" + exceptionMessage;
                throw new AoException(exceptionMessage);
            }
        }

        private double samplingPeriod_;

        private double lockInPeriod_;

        private int lockInPeriods_;
    }

    /// <summary>
    /// An evenly stepped set of values across a RangeD. Values are computed on demand from Lower
    /// and Step.
    /// </summary>
    public struct SamplingProperty
    {
        public SamplingProperty([In] RangeD range, [In] double step)
        {
            this.range_ = range;
            this.step_ = step;
        }

        public RangeD Range
        {
            get
            { return range_; }
            [param: In]
            set
            { range_ = value; }
        }

        public double Step
        {
            get
            { return step_; }
            [param: In]
            set
            { step_ = value; }
        }

        /// <summary>
        /// Truncates Difference / Step and adds one for the lower end. For example, range 0..1 with
        /// step 0.25 gives 4 + 1 = 5 points.
        /// </summary>
        public int Count
        {
            get
            { return (int)(range_.Difference / step_) + 1; }
        }

        public double Lower
        { get { return this.range_.Lower; } }

        public double Upper
        { get { return range_.Upper; } }

        public double Difference
        { get { return this.range_.Difference; } }

        /// <summary>
        /// Returns Lower + Step * i with no bounds check. In the 0..1 example with step 0.25, index
        /// 4 gives 1.0.
        /// </summary>
        [IndexerName("Value")]
        public double this[[In] int i]
        {
            get
            {
                return range_.Lower + step_ * i;
            }
        }

        private RangeD range_;

        private double step_;
    }
}
