/*
 * Callback signature that passes a color table, a threshold range and a gamma value in one call.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using DaldeRex;

namespace Caldafen.Image
{
    public delegate void ColorMapBarChangedEventHandler(
        [In] Color[] colorTable,
        [In] RangeD thresholds,
        [In] double gamma
    );
}
