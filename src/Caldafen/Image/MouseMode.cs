namespace Caldafen.Image
{
    /// <summary>
    /// 画像表示のマウス操作の種類
    /// </summary>
    public enum MouseMode
    {
        pointIntensity,
        aoi,
        loi,
        move,
        /// <summary>
        /// These aliases share values with pointIntensity and move, so ToString may return either
        /// spelling.
        /// </summary>
        PointIntensity = pointIntensity,     // ImageProcessView の綴り
        Move = move
    }
}
