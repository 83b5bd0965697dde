/*
 * Holds the smoothing settings for a waveform: whether smoothing is applied, whether intensity is
 * chosen automatically, and a manual intensity value. The constructors fill any setting they are
 * not given from the nested Default class and store given values unchecked. Only the copy
 * constructor runs Fix, which normalizes the settings so a copy never carries an unused or
 * out-of-range intensity. The properties also write straight to the fields, so callers that set
 * them must call Fix themselves to get that normalization.
 */
using DaldeRex;
using System.Runtime.InteropServices;


namespace Caldafen.SignalProcess
{
    public class WaveSmoothingConfig
    {
        /// <summary>
        /// Fallback values for any setting a constructor does not receive; Fix also restores the
        /// intensity from here.
        /// </summary>
        private abstract class Default
        {
            public const bool applySmoothing = false;
            public const bool autoIntensity = false;
            public const double intensity = 7.0;
        }

        public static readonly RangeD intensityRange = new RangeD(1.0, 30.0);
        public const double defaultIntensity = 7.0;
        public const double invalidIntensity = 0.0;

        /// <summary>
        /// Stores all three values as given; intensity is not checked against intensityRange here.
        /// </summary>
        public WaveSmoothingConfig
        (
            [In, MarshalAs(UnmanagedType.U1)]
                bool applySmoothing,
            [In, MarshalAs(UnmanagedType.U1)]
                bool autoIntensity,
            [In]
                double intensity
        )
        {
            applySmoothing_ = applySmoothing;
            autoIntensity_ = autoIntensity;
            intensity_ = intensity;
        }

        public WaveSmoothingConfig
        (
            [In, MarshalAs(UnmanagedType.U1)]
                bool applySmoothing,
            [In, MarshalAs(UnmanagedType.U1)]
                bool autoIntensity
        )
        {
            applySmoothing_ = applySmoothing;
            autoIntensity_ = autoIntensity;
            intensity_ = Default.intensity;
        }

        public WaveSmoothingConfig
        (
            [In, MarshalAs(UnmanagedType.U1)]
                bool applySmoothing
        )
        {
            applySmoothing_ = applySmoothing;
            autoIntensity_ = Default.autoIntensity;
            intensity_ = Default.intensity;
        }

        /// <summary>
        /// Copies the source's fields, then normalizes the copy with Fix; the source object is left
        /// unchanged.
        /// </summary>
        public WaveSmoothingConfig
        (
            [In]
                WaveSmoothingConfig config
        )
        {
            applySmoothing_ = config.applySmoothing_;
            autoIntensity_ = config.autoIntensity_;
            intensity_ = config.intensity_;
            Fix();
        }

        public WaveSmoothingConfig()
        {
            applySmoothing_ = Default.applySmoothing;
            autoIntensity_ = Default.autoIntensity;
            intensity_ = Default.intensity;
        }

        public bool ApplySmoothing
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return applySmoothing_; }
            [param: In, MarshalAs(UnmanagedType.U1)]
            set { applySmoothing_ = value; }
        }
        public bool AutoIntensity
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return autoIntensity_; }
            [param: In, MarshalAs(UnmanagedType.U1)]
            set { autoIntensity_ = value; }
        }
        public double Intensity
        {
            get { return intensity_; }
            [param: In]
            set { intensity_ = value; }
        }
        /// <summary>
        /// Checks in order: with smoothing off, auto intensity is cleared and intensity reset to
        /// 7.0; with auto on, intensity is reset to 7.0; otherwise a manual intensity outside
        /// intensityRange, such as 45.0, becomes 7.0.
        /// </summary>
        public void Fix()
        {
            if( false==applySmoothing_ ) {
                autoIntensity_ = false;
                intensity_ = Default.intensity;
            } else if( true==autoIntensity_ ) {
                intensity_ = Default.intensity;
            } else if( false==intensityRange.Contains(intensity_) ) {
                intensity_ = Default.intensity;
            }
        }


        ////////////////////////////////////////////////////////////////
        #region Privates

        private bool applySmoothing_;
        private bool autoIntensity_;
        private double intensity_;

        #endregion
    }

}
