using DaldeRex;
using System;
using System.Runtime.InteropServices;

namespace Caldafen.Image
{
  /// <summary>
  /// Phase bar settings. The setters store any value as given; Fix() brings both values back into
  /// range.
  /// </summary>
  public class PhaseBarConfig
  {
    public static readonly RangeD alphaRange = new RangeD(0.0, 100.0);

    private abstract class Default
    {
      public const PhaseColorMapType colorMap = PhaseColorMapType.colors4;
      /// <summary>
      /// Fully opaque: the upper end of alphaRange, 100.
      /// </summary>
      public static readonly double alpha = alphaRange.Upper;
    }

    private PhaseColorMapType colorMap_;
    private double alpha_;

    public PhaseBarConfig()
    {
      colorMap_ = Default.colorMap;
      alpha_ = Default.alpha;
    }

    public PhaseColorMapType ColorMap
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
    /// Replaces an undefined color map or an alpha outside 0..100 with its default, so call it
    /// after loading values from outside.
    /// </summary>
    public void Fix()
    {

      // An enum field can hold any int, such as 7 after a cast, so membership is checked
      // explicitly.
      if (!General.IsEnumMember(typeof(PhaseColorMapType), (int)colorMap_))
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
