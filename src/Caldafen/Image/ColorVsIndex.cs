/*
 * Immutable pair of a color and the integer level it is assigned to. Both values are set only by
 * the constructor and exposed read-only.
 */
using System.Drawing;
using System.Runtime.InteropServices;

namespace Caldafen.Image
{
  /// <summary>
  /// 階調表の 1 点（色と、その色になる階調値）
  /// </summary>
  public struct ColorVsIndex
  {
    private Color rgb_;
    private int index_;

    public ColorVsIndex([In] Color rgb, [In] int index)
    {
      rgb_ = rgb;
      index_ = index;
    }

    public Color Rgb
    {
      get
      {
        return rgb_;
      }
    }

    public int Index
    {
      get
      {
        return index_;
      }
    }
  }
}
