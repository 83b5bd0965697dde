namespace Caldafen.Image
{
    /// <summary>
    /// カラーマップの種類（コンボボックスの順）
    /// </summary>
    public enum ColorMapType
    {
        gray,
        colors8,
        gradation,
        /// <summary>
        /// Alias with the same value as gray, so it is not a separate map.
        /// </summary>
        Gray = gray     // ImageProcessView の綴り
    }
}
