using System.Drawing;
using System.Runtime.InteropServices;
using DaldeRex;

namespace Caldafen.Image
{
    /// <summary>
    /// Receives the phase bar's color table, thresholds and alpha together in one call.
    /// </summary>
    public delegate void PhaseBarChangedEventHandler(
        [In] Color[] colorTable,
        [In] RangeD thresholds,
        [In] double alpha
    );
}
