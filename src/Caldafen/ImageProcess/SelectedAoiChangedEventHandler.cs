/*
 * Callback type that receives the currently selected AOI as an int.
 */
using System.Runtime.InteropServices;

namespace Caldafen.ImageProcess
{
    public delegate void SelectedAoiChangedEventHandler(
        [In] int currentAoi
    );
}
