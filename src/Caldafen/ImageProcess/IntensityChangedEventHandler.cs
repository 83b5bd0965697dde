/*
 * Delegate signature that passes a single double intensity to handlers.
 */
using System.Runtime.InteropServices;

namespace Caldafen.ImageProcess
{
    public delegate void IntensityChangedEventHandler(
        [In] double intensity
    );
}
