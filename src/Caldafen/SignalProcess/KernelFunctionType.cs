/*
 * Lists four kernel shapes: gaussian, laplacian, lorentzian and sinc.
 */
namespace Caldafen.SignalProcess
{
    /// <summary>
    /// カーネル関数の種類。
    /// </summary>
    public enum KernelFunctionType
    {
        gaussian,
        laplacian,
        lorentzian,
        sinc
    }
}
