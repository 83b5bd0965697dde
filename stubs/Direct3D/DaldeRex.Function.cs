// Stand-in for the Win32 result codes of winerror.h (S_OK) used through 'using static DaldeRex.Function'
// (Windows-only native code, not rebuilt here). It answers as a machine without Direct3D does.

namespace DaldeRex
{
    public static class Function
    {
        public const int S_OK = 0;
    }
}
