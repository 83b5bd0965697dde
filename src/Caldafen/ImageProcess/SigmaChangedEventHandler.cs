/*
 * Delegate signature that passes a single double sigma to handlers.
 */
using System.Runtime.InteropServices;

namespace Caldafen.ImageProcess
{
    public delegate void SigmaChangedEventHandler(
       [In] double sigma
    );
}
