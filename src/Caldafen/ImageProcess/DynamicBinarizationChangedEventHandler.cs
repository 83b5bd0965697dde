/*
 * Delegate signature that passes a WindowSize and a double threshold to handlers.
 */
using System.Runtime.InteropServices;

namespace Caldafen.ImageProcess
{
    public delegate void DynamicBinarizationChangedEventHandler(
        [In] WindowSize windowSize,
        [In] double threshold
    );
}
