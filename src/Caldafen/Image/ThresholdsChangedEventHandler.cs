using System.Runtime.InteropServices;
using DaldeRex;

namespace Caldafen.Image
{
    /// <summary>
    /// Handlers receive both thresholds as one range, plus the isPhase flag as given.
    /// </summary>
    public delegate void ThresholdsChangedEventHandler(
        [In] RangeD thresholds,
        [In] bool isPhase
    );
}
