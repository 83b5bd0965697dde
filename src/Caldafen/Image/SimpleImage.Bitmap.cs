using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using DaldeRex;

namespace Caldafen.Image;

public partial class SimpleImage
{
	/// <summary>
	/// Makes a grey bitmap: the range is mapped to the tones 0..255 (values outside are limited).
	/// </summary>
	public Bitmap MakeBitmap([In] RangeD mapRange)
	{
		byte[] tones = ToByteArray(mapRange);
		int width = pixelSize_.Width;
		int height = pixelSize_.Height;
		var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
		BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
		try
		{
			// Rows are padded, so Stride can exceed 3 * width; for example, width 17 needs 51
			// bytes and has a stride of 52. The row buffer is reused, and its padding bytes stay
			// zero.
			var line = new byte[bitmapData.Stride];
			for(int y = 0; y < height; ++y)
			{
				for(int x = 0; x < width; ++x)
				{
					byte tone = tones[y * width + x];
					// All three channels get the same tone, so BGR byte order does not matter.
					line[3 * x] = tone;
					line[3 * x + 1] = tone;
					line[3 * x + 2] = tone;
				}
				Marshal.Copy(line, 0, bitmapData.Scan0 + y * bitmapData.Stride, line.Length);
			}
		}
		finally
		{
			bitmap.UnlockBits(bitmapData);
		}
		return bitmap;
	}
}
