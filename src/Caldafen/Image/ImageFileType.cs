namespace Caldafen.Image
{
    /// <summary>
    /// 画像ファイルの形式（MultiLoadAndSave の形式コンボボックスの順、名前が拡張子）
    /// </summary>
    public enum ImageFileType
    {
        /// <summary>
        /// Keep this order and these names. The combo box order and the file extensions depend on
        /// them.
        /// </summary>
        jpg,
        png,
        gif,
        tif,
        bmp
    }
}
