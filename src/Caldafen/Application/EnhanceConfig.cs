/*
 * Carries the settings for batch-correcting images: which correction method to use, how the output
 * intensity range is chosen, and the gamma inputs. Every member is a plain mutable property with a
 * default, and nothing here checks how the settings relate to each other. Which properties matter
 * depends on AutoEnhanceMethod and IsAutoGamma, as their summaries describe. The static gammaRange
 * is shared by every instance.
 */
using System;
using DaldeRex;

namespace Caldafen.Application
{
    /// <summary>
    /// 画像の一括補正（auto enhance、ガンマ補正、mixed）の設定
    /// </summary>
    public class EnhanceConfig
    {
        /// <summary>
        /// ガンマ値の範囲（auto gamma の値はこの範囲に制限する）
        /// </summary>
        public static readonly RangeD
            gammaRange = new RangeD(0.5, 3.0);

        /// <summary>
        /// With the defaults, a new instance means auto enhance over the full output range, and
        /// gamma correction is off (manual gamma 1.0).
        /// </summary>
        private AutoEnhanceMethodType
            autoEnhanceMethod_ = AutoEnhanceMethodType.autoEnhance;

        private IntensityOutputType
            intensityOutputMethod_ = IntensityOutputType.outputFullRange;

        /// <summary>
        /// Both integer ranges start as the full 0..255 span. The setters store any Range as given.
        /// </summary>
        private Range
            limits_ = new Range(0, 255),
            gammaLimits_ = new Range(0, 255);

        private Boolean
            isAutoGamma_ = false;

        /// <summary>
        /// A gamma of 1.0 leaves the tone curve unchanged. The setter does not clamp to gammaRange,
        /// so a manual value outside 0.5..3.0 is kept as set.
        /// </summary>
        private Double
            gamma_ = 1.0;

        /// <summary>
        /// 補正の方法
        /// </summary>
        public AutoEnhanceMethodType AutoEnhanceMethod
        {
            get { return autoEnhanceMethod_; }
            set { autoEnhanceMethod_ = value; }
        }

        /// <summary>
        /// auto enhance の出力輝度範囲の決め方
        /// </summary>
        public IntensityOutputType IntensityOutputMethod
        {
            get { return intensityOutputMethod_; }
            set { intensityOutputMethod_ = value; }
        }

        /// <summary>
        /// auto enhance の出力輝度範囲（manualRange のとき）
        /// </summary>
        public Range Limits
        {
            get { return limits_; }
            set { limits_ = value; }
        }

        /// <summary>
        /// ガンマ値を画像から決めるか
        /// </summary>
        public Boolean IsAutoGamma
        {
            get { return isAutoGamma_; }
            set { isAutoGamma_ = value; }
        }

        /// <summary>
        /// ガンマ値（auto gamma でないとき）
        /// </summary>
        public Double Gamma
        {
            get { return gamma_; }
            set { gamma_ = value; }
        }

        /// <summary>
        /// ガンマ補正する入力輝度範囲（auto gamma でないとき）
        /// </summary>
        public Range GammaLimits
        {
            get { return gammaLimits_; }
            set { gammaLimits_ = value; }
        }
    }
}
