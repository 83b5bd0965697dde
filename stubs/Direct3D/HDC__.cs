// Stand-in for the HDC handle type of windef.h (DECLARE_HANDLE)
// (Windows-only native code, not rebuilt here). It answers as a machine without Direct3D does.

namespace Caldafen.Image
{
    public struct HDC__
    {
        public int unused;
    }
}
