using System.Runtime.InteropServices;

namespace Caldafen.SignalProcess
{
    /// <summary>
    /// 変元 x における目的関数 J の値を返すデリゲート。
    /// </summary>
    /// <param name="x">変元の列。</param>
    /// <returns>目的関数の値。</returns>
    public delegate double JEventHandler([In] double[] x);
}
