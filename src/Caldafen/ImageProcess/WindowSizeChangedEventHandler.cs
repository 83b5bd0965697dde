/*
 * Delegate signature that passes a single WindowSize value to handlers.
 */
using System.Runtime.InteropServices;

namespace Caldafen.ImageProcess
{
    public delegate void WindowSizeChangedEventHandler(
        [In] WindowSize windowSize
    );
}
