// Stand-in for d3d12.dll (D3D12CreateDevice)
// (Windows-only native code, not rebuilt here). It answers as a machine without Direct3D does.

using System;

namespace Caldafen.Image
{
    public static class D3d12Function
    {
        /// <summary>
        /// IID of ID3D12Device.
        /// </summary>
        public static readonly Guid IID_ID3D12Device = new Guid("189819f1-1db6-4b57-be54-1821339b85f7");

        /// <summary>
        /// Creates a Direct3D 12 device: here no adapter supports Direct3D 12, so no device is made.
        /// </summary>
        public static unsafe int D3D12CreateDevice(void* pAdapter, D3D_FEATURE_LEVEL MinimumFeatureLevel, Guid* riid, void** ppDevice)
        {
            *ppDevice = null;
            // Null ppDevice throws here; d3d12.dll accepts it.
            return DxgiFunction.DXGI_ERROR_UNSUPPORTED;
        }
    }
}
