namespace Caldafen.Image
{
    /// <summary>
    /// 表示倍率（値が倍率）
    /// </summary>
    public enum MagnificationRatio
    {
        x1 = 1,
        x2 = 2,
        x4 = 4,
        x8 = 8,
        /// <summary>
        /// These aliases share values with x1 and x8, so a switch cannot list both spellings.
        /// </summary>
        m1_1 = x1,     // ImageProcessView の綴り
        m8_1 = x8
    }
}
