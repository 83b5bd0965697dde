/*
 * Callback signature that reports an AOI's index together with its new rectangle.
 */
using System.Drawing;
using System.Runtime.InteropServices;

namespace Caldafen.Image
{
    public delegate void AoiChangedEventHandler(
        [In] int index,
        [In] Rectangle aoi
    );
}
