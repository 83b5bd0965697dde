// Stand-in for dwrite.dll (DirectWrite): ImageDisplay3D names it in 'using static' and calls none of it
// (Windows-only native code, not rebuilt here). It answers as a machine without Direct3D does.

namespace Caldafen.Image
{
    public static class DwriteFunction
    {
    }
}
