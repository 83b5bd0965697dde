using System.Runtime.InteropServices;

namespace Caldafen.SignalProcess
{
    /// <summary>
    /// 波形平滑化の設定が変わった(Apply された)ことを知らせるデリゲート
    /// </summary>
    /// <param name="smoothingConfig">適用する平滑化の設定。自動強度なら適用した強度が書き戻される</param>
    public delegate void WaveSmoothingChangedEventHandler([In][Out] WaveSmoothingConfig smoothingConfig);
}
