/*
 * Delegate signature that passes two doubles, sigma and snRatio, to handlers.
 */
using System.Runtime.InteropServices;

namespace Caldafen.ImageProcess
{
    public delegate void WienerFilterChangedEventHandler(
        [In] double sigma,
        [In] double snRatio
    );
}
