using System.Runtime.InteropServices;

namespace Caldafen.SignalProcess
{
    /// <summary>
    /// 行列 A とベクトル x の積 A・x を返すデリゲート。
    /// </summary>
    /// <param name="x">ベクトル x。</param>
    /// <returns>A・x。</returns>
    public delegate double[] AxEventHandler([In] double[] x);
}
