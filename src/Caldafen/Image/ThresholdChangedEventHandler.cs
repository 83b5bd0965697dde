using System.Runtime.InteropServices;

namespace Caldafen.Image
{
    /// <summary>
    /// Handlers receive the new single threshold value as a double.
    /// </summary>
    public delegate void ThresholdChangedEventHandler(
        [In] double threshold
    );
}
