using System.Drawing;
using System.Runtime.InteropServices;

namespace Caldafen.Image
{
    /// <summary>
    /// Reports the intensity for the point at sourceIndex.
    /// </summary>
    public delegate void PointIntensityEventHandler(
        [In] Point sourceIndex,
        [In] double intensity
    );
}
