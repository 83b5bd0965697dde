using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DaldeRex;

namespace Caldafen.Image
{
    /// <summary>
    /// 画像ファイルの読み書き、色の選択、点の距離などの便利メソッド
    /// </summary>
    public static class Variety
    {
        /// <summary>
        /// 画像ファイルのダイアログのフィルター（ImageFileType の順）
        /// </summary>
        private const string imageFileFilter =
            "JPEG (*.jpg;*.jpeg)|*.jpg;*.jpeg|PNG (*.png)|*.png|GIF (*.gif)|*.gif|TIFF (*.tif;*.tiff)|*.tif;*.tiff|BMP (*.bmp)|*.bmp";

        /// <summary>
        /// 読み込める画像ファイルのダイアログのフィルター
        /// </summary>
        private const string loadImageFileFilter =
            "Image Files (*.jpg;*.jpeg;*.png;*.gif;*.tif;*.tiff;*.bmp;*.mpo)|*.jpg;*.jpeg;*.png;*.gif;*.tif;*.tiff;*.bmp;*.mpo|All Files (*.*)|*.*";

        /// <summary>
        /// 色のダイアログで色を選びます。
        /// </summary>
        /// <param name="color">初期の色。選ばれたらその色。</param>
        /// <returns>色が選ばれたら true</returns>
        public static bool ShowColorDialog([In, Out] ref Color color)
        {
            using (ColorDialog dialog = new ColorDialog())
            {
                dialog.Color = color;
                dialog.FullOpen = true;
                // On cancel the ref color is left as it was passed in.
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
                color = dialog.Color;
                return true;
            }
        }

        /// <summary>
        /// 保存ダイアログで選んだファイルに、拡張子の形式で保存します。
        /// </summary>
        public static void SaveAsImageFile([In] Bitmap bitmap)
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = imageFileFilter;
                // FilterIndex is 1-based, so the enum value plus one selects the PNG entry. This
                // relies on imageFileFilter listing the types in ImageFileType order.
                dialog.FilterIndex = (int)ImageFileType.png + 1;
                dialog.RestoreDirectory = true;
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                // The format follows the typed extension, not the chosen filter, so a name with an
                // unlisted extension is saved as PNG.
                SaveAsImageFile(dialog.FileName, ToImageFileType(dialog.FileName), bitmap);
            }
        }

        /// <summary>
        /// 形式を指定して画像ファイルに保存します。
        /// </summary>
        public static void SaveAsImageFile([In] string path, [In] ImageFileType type, [In] Bitmap bitmap)
        {
            // This array is indexed by ImageFileType, so its order must match the enum and the
            // filter: jpg, png, gif, tif, bmp.
            ImageFormat[] formats = { ImageFormat.Jpeg, ImageFormat.Png, ImageFormat.Gif, ImageFormat.Tiff, ImageFormat.Bmp };
            try
            {
                bitmap.Save(path, formats[(int)type]);
            }
            catch (Exception exp) when (exp is ExternalException || exp is IOException || exp is UnauthorizedAccessException || exp is ArgumentException)
            {
                // Only these save errors are wrapped as code 1021 with the path. Other exception
                // types pass through unchanged.
                throw new AoException(string.Format("1021:Failed to save the image file[{0:s}]:", path) + exp.Message);
            }
        }

        /// <summary>
        /// 開くダイアログで選んだ画像ファイルを輝度の画像にします。
        /// </summary>
        /// <returns>輝度の画像。選ばれなければ null</returns>
        public static SimpleImage LoadImageFile()
        {
            string fileName;
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = loadImageFileFilter;
                dialog.RestoreDirectory = true;
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return null;
                }
                // The name is taken before the dialog is disposed, and loading happens after it
                // closes.
                fileName = dialog.FileName;
            }
            return LoadIntensityImage(fileName);
        }

        /// <summary>
        /// 画像ファイルを輝度の画像にします。
        /// </summary>
        /// <exception cref="AoException">画像ファイルでないとき</exception>
        public static SimpleImage LoadIntensityImage([In] string fileName)
        {
            using (Bitmap bitmap = LoadImageFile(fileName))
            {
                Size pixelSize = bitmap.Size;
                double[] data = new double[pixelSize.Width * pixelSize.Height];
                for (int y = 0; y < pixelSize.Height; ++y)
                {
                    for (int x = 0; x < pixelSize.Width; ++x)
                    {
                        Color c = bitmap.GetPixel(x, y);
                        // The weights sum to 1, so results stay within 0..255 and alpha is
                        // ignored. For example, pure red 255 gives 0.299*255 = 76.245.
                        data[y * pixelSize.Width + x] = 0.299 * c.R + 0.587 * c.G + 0.114 * c.B;
                    }
                }
                return new SimpleImage(data, pixelSize);
            }
        }

        /// <summary>
        /// 画像ファイル（jpg, png, gif, tif, bmp, mpo は最初の画像）を読み込みます。
        /// </summary>
        /// <exception cref="AoException">画像ファイルでないとき</exception>
        public static Bitmap LoadImageFile([In] string fileName)
        {
            try
            {
                using (System.Drawing.Image image = System.Drawing.Image.FromFile(fileName))
                {
                    // Copying into a new Bitmap lets the source Image be disposed, which releases
                    // the file. For a multi-frame file this keeps the first frame.
                    return new Bitmap(image);
                }
            }
            catch (Exception exp) when (exp is OutOfMemoryException || exp is IOException || exp is ArgumentException || exp is ExternalException)
            {
                // GDI+ reports an unrecognized format as OutOfMemoryException, so it is caught
                // here and rethrown as code 1020 along with the other load errors.
                throw new AoException(string.Format("1020:Failed to load the image file[{0:s}]:", fileName) + exp.Message);
            }
        }

        /// <summary>
        /// 2 点の距離
        /// </summary>
        public static double Distance([In] Point pt1, [In] Point pt2)
        {
            // For example, (0,0) and (3,4) give sqrt(25) = 5.
            return Math.Sqrt(Power(pt1, pt2));
        }

        /// <summary>
        /// 2 点の距離の 2 乗
        /// </summary>
        public static double Power([In] Point pt1, [In] Point pt2)
        {
            double dx = pt2.X - pt1.X;
            double dy = pt2.Y - pt1.Y;
            // Squaring in double keeps large differences from overflowing int.
            return dx * dx + dy * dy;
        }

        /// <summary>
        /// 拡張子から画像ファイルの形式を決めます（不明なら png）。
        /// </summary>
        private static ImageFileType ToImageFileType([In] string fileName)
        {
            // The extension is lowercased, so ".JPG" matches. Any extension not listed falls
            // through to png.
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".jpg":
                case ".jpeg":
                    return ImageFileType.jpg;
                case ".gif":
                    return ImageFileType.gif;
                case ".tif":
                case ".tiff":
                    return ImageFileType.tif;
                case ".bmp":
                    return ImageFileType.bmp;
                default:
                    return ImageFileType.png;
            }
        }
    }
}
