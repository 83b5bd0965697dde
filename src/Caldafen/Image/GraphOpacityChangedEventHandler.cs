using System.Runtime.InteropServices;

namespace Caldafen.Image
{
    /// <summary>
    /// Receives the opacity in percent, 0..100.
    /// </summary>
    public delegate void GraphOpacityChangedEventHandler(
        [In] int opacity
    );
}
