/*
 * Holds four Aoi colors as packed 32-bit ARGB integers; the constructor seeds them from the nested
 * Default colors, and the properties read or overwrite those integers with no validation.
 */
using System.Runtime.InteropServices;
using System.Drawing;

namespace Caldafen.Image;

public class AoiColorConfig
{
	public AoiColorConfig()
	{
		// ToArgb packs alpha, red, green and blue into one int, so magenta becomes the value with
		// full alpha, red and blue and zero green.
		Color color = Default.aoi1Color;
		aoi1Color_ = color.ToArgb();
		color = Default.aoi2Color;
		aoi2Color_ = color.ToArgb();
		color = Default.aoi3Color;
		aoi3Color_ = color.ToArgb();
		color = Default.aoi4Color;
		aoi4Color_ = color.ToArgb();
	}

	private abstract class Default
	{
		public static readonly Color aoi1Color = Color.Magenta;

		public static readonly Color aoi2Color = Color.Cyan;

		public static readonly Color aoi3Color = Color.Lime;

		public static readonly Color aoi4Color = Color.Yellow;
	}

	private int aoi1Color_;
	public int Aoi1Color
	{
		get { return aoi1Color_; }
		[param: In] set { aoi1Color_ = value; }
	}

	private int aoi2Color_;
	public int Aoi2Color
	{
		get { return aoi2Color_; }
		[param: In] set { aoi2Color_ = value; }
	}

	private int aoi3Color_;
	public int Aoi3Color
	{
		get { return aoi3Color_; }
		[param: In] set { aoi3Color_ = value; }
	}

	private int aoi4Color_;
	public int Aoi4Color
	{
		get { return aoi4Color_; }
		[param: In] set { aoi4Color_ = value; }
	}

	public void Fix()
	{
	}
}
