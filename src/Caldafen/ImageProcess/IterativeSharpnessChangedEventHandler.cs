/*
 * Delegate signature that passes a WindowSize, a double sigma and an integer iteration count to
 * handlers.
 */
using System.Runtime.InteropServices;

namespace Caldafen.ImageProcess
{
    public delegate void IterativeSharpnessChangedEventHandler(
        [In] WindowSize windowSize,
        [In] double sigma,
        [In] int iterationCount
    );
}
