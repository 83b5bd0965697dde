/*
 * Delegate signature that passes a rotation angle, a zoom ratio and a PointD parallel shift to
 * handlers.
 */
using DaldeRex;
using System.Runtime.InteropServices;

namespace Caldafen.ImageProcess
{
    public delegate void AffineTransformChangedEventHandler(
        [In] double rotationAngle,
        [In] double zoomRatio,
        [In] PointD parallelShift
    );
}
