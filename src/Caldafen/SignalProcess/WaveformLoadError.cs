/*
 * Message text for waveform loading and analysis. Each error string starts with a numeric code and
 * a colon before the readable text, while the warning string and the final string carry no code.
 */
namespace Caldafen.SignalProcess
{
    internal abstract class Msg
    {
        /// <summary>
        /// The {0:e} and {1:e} placeholders take the lower and upper sampling period bounds in
        /// exponential notation when the string goes through string.Format.
        /// </summary>
        public const string rerrSamplingPeriodOutOfRange
            = "9000:The sampling period must be between {0:e}[s] to {1:e}[s].";
        public const string rerrLoadWaveformFile
            = "9001:Failed to load the waveform file:";
        public const string rerrBrokenSamplingPeriod
            = "9002:Broken sampling period was found.";
        public const string rerrCoarseSamplingPeriod
            = "9003:The drive-wave's sampling period is more coarser than measuement's one.";
        public const string rerrShortDataLength
            = "9004:The waveform's data length is short for Lock-in period.";
        public const string rerrDcWaveform
            = "9005:The waveform is DC.";
        public const string rerrCalcA
            = "9006:Failed to calculate the weight vector";
        public const string rerrWaveLengthRange
            = "9007:Invalid wave length range";
        public const string rerrTooLowSpectrumPower
            = "9008:Too low power spectrum";
        public const string rerrXSeriesRange
            = "9009:Source x(axis) series range is narrower than another.";

        // These messages are warning infos.
        public const string rwrnUpdateSamplingConfig
            = "This operation will change original measurement data's sampling setup. Then, clears imported drive-wave's data. Apply?";

        /// <summary>
        /// Plain text with no numeric code prefix, unlike the error strings above.
        /// </summary>
        public const string rstrLoadWaveformFile
            = "Load Waveform File";
    }
}
