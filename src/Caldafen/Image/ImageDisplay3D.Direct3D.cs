using System;
using System.Collections;
using System.Runtime.InteropServices;
using static DaldeRex.Function;
using static Caldafen.Image.D3d12Function;

namespace Caldafen.Image
{
    /// <summary>
    /// The Direct3D half of <see cref="ImageDisplay3D"/>.
    /// </summary>
    public partial class ImageDisplay3D
    {
        /// <summary>
        /// The Direct3D 12 device (ID3D12Device*), or zero.
        /// </summary>
        private IntPtr device;

        /// <summary>
        /// Creates the Direct3D device at the highest feature level of <see cref="featureLevels"/> that the adapter supports.
        /// </summary>
        /// <returns><see langword="true"/> if the device is made; otherwise, <see langword="false"/> (the control runs without a surface).</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool Initialize()
        {
            backBufferList = new ArrayList();
            fenceValue = PrivateDefault.fenceValue;

            Guid iid = IID_ID3D12Device;
            void* newDevice = null;
            // featureLevels runs from highest to lowest, so the first level that succeeds is the
            // highest one the adapter supports, and no lower level is tried.
            foreach (D3D_FEATURE_LEVEL featureLevel in featureLevels)
            {
                // A null adapter asks Direct3D for the default adapter. hr keeps the result of the
                // last attempt.
                hr = D3D12CreateDevice(null, featureLevel, &iid, &newDevice);
                if (hr == S_OK)
                {
                    device = new IntPtr(newDevice);
                    return true;
                }
            }

            // When no level succeeds, the back buffer list and the flag are reset so that the
            // control holds nothing.
            ReleaseAllResources();
            return false;
        }

        /// <summary>
        /// Releases the device and the back buffers.
        /// </summary>
        private void ReleaseAllResources()
        {
            if (backBufferList != null)
            {
                backBufferList.Clear();
                backBufferList = null;
            }
            if (device != IntPtr.Zero)
            {
                // This drops the reference the control holds. device is set back to zero so a
                // second call does nothing.
                Marshal.Release(device);
                device = IntPtr.Zero;
            }
            isInitialized_ = false;
        }
    }
}
