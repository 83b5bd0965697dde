/*
 * Delegate signature that passes two doubles, lambda and noiseIntensity, to handlers.
 */
using System.Runtime.InteropServices;

namespace Caldafen.ImageProcess
{
    public delegate void ImpulseNoiseChangedEventHandler(
        [In] double lambda,
        [In] double noiseIntensity
    );
}
