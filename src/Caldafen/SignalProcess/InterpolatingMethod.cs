/*
 * Names seven interpolation methods as enum values, nearestNeighbor through adaptive.
 */
namespace Caldafen.SignalProcess
{
    /// <summary>
    /// 補間方法
    /// </summary>
    public enum InterpolatingMethod
    {
        nearestNeighbor,
        linear,
        neville,
        spline,
        lanczos,
        bicubic,
        adaptive
    }
}
