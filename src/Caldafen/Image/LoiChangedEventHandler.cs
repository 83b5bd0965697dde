using System.Drawing;
using System.Runtime.InteropServices;

namespace Caldafen.Image
{
    /// <summary>
    /// Receives the index of the changed loi and its new rectangle.
    /// </summary>
    public delegate void LoiChangedEventHandler(
        [In] int index,
        [In] Rectangle loi
    );
}
