namespace Caldafen.Application
{
    /// <summary>
    /// auto enhance の出力輝度範囲の決め方
    /// </summary>
    public enum IntensityOutputType
    {
        /// <summary>
        /// 0～255 の全範囲
        /// </summary>
        outputFullRange,

        /// <summary>
        /// 設定の範囲（EnhanceConfig.Limits）
        /// </summary>
        manualRange,

        /// <summary>
        /// 入力画像の輝度範囲のまま
        /// </summary>
        inputRange
    }
}
