namespace Caldafen.Application
{
    /// <summary>
    /// 一括保存するときの画像補正の方法
    /// </summary>
    public enum AutoEnhanceMethodType
    {
        /// <summary>
        /// ヒストグラム平坦化（auto enhance）
        /// </summary>
        autoEnhance,

        /// <summary>
        /// ガンマ補正
        /// </summary>
        gammaCorrection,

        /// <summary>
        /// auto enhance とガンマ補正のトーンカーブの平均
        /// </summary>
        mixed
    }
}
