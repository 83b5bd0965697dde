/*
 * Callback type that receives the currently selected LOI as an int.
 */
using System.Runtime.InteropServices;

namespace Caldafen.ImageProcess
{
    public delegate void SelectedLoiChangedEventHandler(
        [In] int currentLoi
    );
}
