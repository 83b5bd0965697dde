// Stand-in for dxgi.h (DXGI result codes)
// (Windows-only native code, not rebuilt here). It answers as a machine without Direct3D does.

namespace Caldafen.Image
{
    public static class DxgiFunction
    {
        /// <summary>
        /// The requested functionality is not supported by the device or the driver.
        /// </summary>
        public const int DXGI_ERROR_UNSUPPORTED = unchecked((int)0x887A0004);
    }
}
