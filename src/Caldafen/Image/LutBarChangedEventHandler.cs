using System.Runtime.InteropServices;
using DaldeRex;

namespace Caldafen.Image
{
    /// <summary>
    /// Handlers receive the new lower and upper thresholds as one range.
    /// </summary>
    public delegate void LutBarChangedEventHandler(
        [In] RangeD thresholds
    );
}
