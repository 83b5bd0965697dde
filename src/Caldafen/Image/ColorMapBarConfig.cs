/*
 * Holds the color map choice and alpha for a color map bar, defaulting to gray and to the top of
 * alphaRange. Neither the constructors nor the setters check values, so Fix brings stored values
 * back into bounds.
 */
using DaldeRex;
using System;
using System.Runtime.InteropServices;

namespace Caldafen.Image
{
  public class ColorMapBarConfig
  {
    public static readonly RangeD alphaRange = new RangeD(0.0, 100.0);

    private abstract class Default
    {
      public const ColorMapType colorMap = ColorMapType.gray;
      public static readonly double alpha = alphaRange.Upper;
    }

    private ColorMapType colorMap_;
    private double alpha_;

    public ColorMapBarConfig()
    {
      colorMap_ = Default.colorMap;
      alpha_ = Default.alpha;
    }

    /// <summary>
    /// Stores the arguments as given: an unknown enum value or an alpha outside 0 to 100 stays
    /// until Fix runs.
    /// </summary>
    public ColorMapBarConfig([In] ColorMapType colorMap, [In] double alpha)
    {
      colorMap_ = colorMap;
      alpha_ = alpha;
    }

    public ColorMapType ColorMap
    {
      get
      {
        return colorMap_;
      }

      [param: In]
      set
      {
        colorMap_ = value;
      }
    }

    public double Alpha
    {
      get
      {
        return alpha_;
      }

      [param: In]
      set
      {
        alpha_ = value;
      }
    }

    /// <summary>
    /// Resets each field on its own, so alpha 150 goes back to the default while a valid color map
    /// is kept.
    /// </summary>
    public void Fix()
    {

      if (!General.IsEnumMember(typeof(ColorMapType), (int)colorMap_))
      {
        colorMap_ = Default.colorMap;
      }

      if (!alphaRange.Contains(alpha_))
      {
        alpha_ = Default.alpha;
      }
    }
  }
}
