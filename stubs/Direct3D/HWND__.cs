// Stand-in for the HWND handle type of windef.h (DECLARE_HANDLE)
// (Windows-only native code, not rebuilt here). It answers as a machine without Direct3D does.

namespace Caldafen.Image
{
    public struct HWND__
    {
        public int unused;
    }
}
