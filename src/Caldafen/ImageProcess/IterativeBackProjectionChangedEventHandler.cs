/*
 * Delegate signature that passes a WindowSize, two doubles (sigma and a) and an integer iteration
 * count to handlers.
 */
using System.Runtime.InteropServices;

namespace Caldafen.ImageProcess
{
    public delegate void IterativeBackProjectionChangedEventHandler(
        [In] WindowSize windowSize,
        [In] double sigma,
        [In] double a,
        [In] int iterationCount
    );
}
