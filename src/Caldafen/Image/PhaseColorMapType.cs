namespace Caldafen.Image
{
    /// <summary>
    /// 位相カラーマップの種類
    /// </summary>
    public enum PhaseColorMapType
    {
        /// <summary>
        /// Stored as 0..3; Fix() resets any other integer to colors4.
        /// </summary>
        colors4,
        colors8,
        gradation3,
        gradation7
    }
}
