/*
 * Eight internal border directions numbered 0–7, going down the left side, along the bottom, up
 * the right side, then the top.
 */
namespace Caldafen.ImageProcess
{
    internal enum BorderDirection
    {
        leftTop = 0,
        left,
        leftBottom,

        bottom,
        rightBottom,
        right,

        rightTop,
        top
    }
}
