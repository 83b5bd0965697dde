// Stand-in for user32.dll (PrintWindow)
// (Windows-only native code, not rebuilt here). It answers as a machine without Direct3D does.

namespace Caldafen.Image
{
    public static class UserFunction
    {
        public const uint PW_RENDERFULLCONTENT = 0x00000002;

        /// <summary>
        /// Copies a window into a device context: here there is no Windows host to render the window, so nothing is copied (FALSE).
        /// </summary>
        public static unsafe int PrintWindow(HWND__* hwnd, HDC__* hdcBlt, uint nFlags)
        {
            return 0;
        }
    }
}
