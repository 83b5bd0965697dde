// Stand-in for the D3D_FEATURE_LEVEL enumeration of d3dcommon.h
// (Windows-only native code, not rebuilt here). It answers as a machine without Direct3D does.

namespace Caldafen.Image
{
    public enum D3D_FEATURE_LEVEL
    {
        D3D_FEATURE_LEVEL_11_0 = 0xb000,
        D3D_FEATURE_LEVEL_11_1 = 0xb100,
        D3D_FEATURE_LEVEL_12_0 = 0xc000,
        D3D_FEATURE_LEVEL_12_1 = 0xc100
    }
}
