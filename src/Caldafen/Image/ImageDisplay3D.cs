using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using static DaldeRex.Function;
using static Caldafen.Image.Function;
using static Caldafen.Image.D3d11Function;
using static Caldafen.Image.D3d12Function;
using static Caldafen.Image.D3dFunction;
using static Caldafen.Image.D3dcompilerFunction;
using static Caldafen.Image.DwriteFunction;
using static Caldafen.Image.DxgiFunction;
using static Caldafen.Image.GdiFunction;
using static Caldafen.Image.UserFunction;
using DaldeRex;

namespace Caldafen.Image
{
    /// <summary>
    /// Provides a user control for creating a bitmap image.
    /// </summary>
    public partial class ImageDisplay3D : UserControl
    {
        // DEFINES CONSTS:

        /// <summary>
        /// The default minimum pixel size.
        /// </summary>
        private const int minimumPixelSize = 2;

        // DEFINES STATIC FIELD:

        /// <summary>
        /// The feature level list.
        /// </summary>
        private static readonly D3D_FEATURE_LEVEL[] featureLevels =
        {
            D3D_FEATURE_LEVEL.D3D_FEATURE_LEVEL_12_1,
             D3D_FEATURE_LEVEL.D3D_FEATURE_LEVEL_12_0,
              D3D_FEATURE_LEVEL.D3D_FEATURE_LEVEL_11_1,
                D3D_FEATURE_LEVEL.D3D_FEATURE_LEVEL_11_0
        };

        // DEFINES STATIC FIELD:

        /// <summary>
        /// The color for black (RGBA).
        /// </summary>
        private static float[] black = { 0, 0, 0, 1 };

        // DEFINES CONSTS:

        /// <summary>
        /// The file name of a <see cref="d3dcompilerFunction.D3DCOMPILE"/> shader source code file 
        /// <list type="bullet">
        /// <item><see cref="ImageDisplay3D"/>.<see cref="fileNameOfVertexShader"/></item>
        /// </list>
        /// </summary>
        private const string fileNameOfVertexShader = "VertexShader.hlsl";

        /// <summary>
        /// The file name of a <see cref="d3dcompilerFunction.D3DCOMPILE"/> shader source code file 
        /// <list type="bullet">
        /// <item><see cref="ImageDisplay3D"/>.<see cref="fileNameOfPixelShader"/></item>
        /// </list>
        /// </summary>
        private const string fileNameOfPixelShader = "PixelShader.hlsl";

        /// <summary>
        /// The entry function name in a <see cref="d3dcompilerFunction.D3DCOMPILE"/> shader source code file 
        /// <list type="bullet">
        /// <item><see cref="ImageDisplay3D"/>.<see cref="fileNameOfVertexShader"/></item>
        /// <item><see cref="ImageDisplay3D"/>.<see cref="fileNameOfPixelShader"/></item>
        /// </list>
        /// </summary>
        private const string entryFunction = "main";

        /// <summary>
        /// The vertex shader version for a <see cref="d3dcompilerFunction.D3DCOMPILE"/> shader source code file 
        /// <list type="bullet">
        /// <item><see cref="ImageDisplay3D"/>.<see cref="fileNameOfVertexShader"/></item>
        /// </list>
        /// </summary>
        private const string vertexShaderVersion = "vs_5_0";

        /// <summary>
        /// The pixel shader version for a <see cref="d3dcompilerFunction.D3DCOMPILE"/> shader source code file 
        /// <list type="bullet">
        /// <item><see cref="ImageDisplay3D"/>.<see cref="fileNameOfPixelShader"/></item>
        /// </list>
        /// </summary>
        private const string pixelShaderVersion = "ps_5_0";

        /// <summary>
        /// These are the starting values the constructor copies into the fields. Initialize also
        /// resets fenceValue from here.
        /// </summary>
        private class PrivateDefault
        {
            public const int hr = S_OK;

            public const bool isInitialized = false;

            public const ulong fenceValue = 0;

            /// <summary>
            /// Both sizes start at minimumPixelSize (2 x 2), so Width - 1 and Height - 1 in
            /// CalcIndexCount stay positive.
            /// </summary>
            public static readonly Size windowSize = new Size(minimumPixelSize, minimumPixelSize);

            public static readonly Size pixelSize = new Size(minimumPixelSize, minimumPixelSize);

            public static readonly RangeD thresholds = new RangeD(0, 1);
        }

        private static readonly RangeD posRange = new RangeD(-1, 1);

        private static readonly RangeD colorRange = new RangeD(0, 1);

        /// <summary>
        /// Each cell takes six indices, which is two triangles of three vertices each.
        /// </summary>
        private const uint indexUnit = 2 * 3;

        // DEFINES FIELDS:

        /// <summary>
        /// The last result code.
        /// </summary>
        private int hr;

        /// <summary>
        /// Whether this instance is initialized.
        /// </summary>
        private bool isInitialized_;

        /// <summary>
        /// The fence value.
        /// </summary>
        private ulong fenceValue;

        /// <summary>
        /// The back buffer list.
        /// </summary>
        private ArrayList backBufferList;

        /// <summary>
        /// The window size.
        /// </summary>
        private Size windowSize;

        /// <summary>
        /// The pixel size.
        /// </summary>
        private Size pixelSize;

        /// <summary>
        /// The thresholds.
        /// </summary>
        private RangeD thresholds;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;

        #region "UserDefinedProcedure"

        /// <summary>
        /// Calculates the vertex count of a pixel.
        /// </summary>
        /// <param name="imagePixelSize">The Image size in pixel.</param>
        /// <returns></returns>
        private uint CalcVertexCount(in Size imagePixelSize)
        {
            int width = imagePixelSize.Width;
            // This is one vertex per pixel plus four more. A 3 x 2 image gives 3 * 2 + 4 = 10.
            return (uint)((imagePixelSize.Height * width) + 2 * 2);
        }

        /// <summary>
        /// Calculates the index count of a pixel.
        /// </summary>
        /// <param name="imagePixelSize">The Image size in pixel.</param>
        /// <returns></returns>
        private uint CalcIndexCount(in Size imagePixelSize)
        {
            // Width and Height must be at least 1, because the result of the subtraction is cast
            // to uint.
            uint width = (uint)(imagePixelSize.Width - 1);
            // This is (Width - 1) * (Height - 1) cells plus one, times six. A 3 x 2 image gives (2
            // * 1 + 1) * 6 = 18.
            return (((uint)(imagePixelSize.Height - 1) * width) + 1) * indexUnit;
        }
        #endregion

        #region "FormProcedure"

        /// <summary>
        /// Handles the Created event.
        /// </summary>
        /// <param name="sender">The source of the event (unused).</param>
        /// <param name="e">An empty EventArgs (unused).</param>
        private void HandleCreatedHandler(object sender, EventArgs e)
        {
            // Does initialize.
            {
                // The designer never creates a device. In design mode isInitialized_ keeps its
                // default of false.
                if (!DesignMode)
                {
                    // This runs on every handle creation. HandleDestroyed releases the previous
                    // device first, so a recreated handle gets a new one.
                    isInitialized_ = Initialize();
                }
            }
        }

        /// <summary>
        /// Handles the Destroyed event.
        /// </summary>
        /// <param name="sender">The source of the event (unused).</param>
        /// <param name="e">An empty EventArgs (unused).</param>
        private void HandleDestroyedHandler(object sender, EventArgs e)
        {
            // Releases resources.
            {
                if (!DesignMode)
                {
                    // This also clears isInitialized_, so IsInitialized reads false once the
                    // handle is gone.
                    ReleaseAllResources();
                }
            }
        }

        /// <summary>
        /// Handles the Load event.
        /// </summary>
        /// <param name="sender">The source of the event (unused).</param>
        /// <param name="e">The event data (unused).</param>
        private void ImageDisplay3D_Load(object sender, EventArgs e)
        {
            // Does nothing.
            {
                if (!DesignMode)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Handles the Paint event.
        /// </summary>
        /// <param name="sender">The source of the event (unused).</param>
        /// <param name="e">The event data (unused).</param>
        private void ImageDisplay3D_Paint(object sender, PaintEventArgs e)
        {
            // Does nothing.
            {
                if (!DesignMode)
                {
                    return;
                }
            }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageDisplay3D" /> class.
        /// </summary>
        public ImageDisplay3D()
        {
            // The flag becomes true only after every step below has finished. If any step throws,
            // the finally block disposes the base control before the exception leaves the
            // constructor.
            bool dispose = false;

            try
            {
                // Defines the fields.
                {
                    // The fields are set before InitializeComponent, so the handlers it attaches
                    // see the defaults.
                    hr = PrivateDefault.hr;
                    isInitialized_ = PrivateDefault.isInitialized;

                    fenceValue = PrivateDefault.fenceValue;

                    windowSize = PrivateDefault.windowSize;

                    pixelSize = PrivateDefault.pixelSize;

                    thresholds = PrivateDefault.thresholds;
                }

                // Initializes the form.
                {
                    InitializeComponent();
                }

                {
                    // The handlers are attached here, but the handle is created later, so
                    // Initialize runs when the control first gets a window.
                    HandleCreated += new EventHandler(HandleCreatedHandler);
                    HandleDestroyed += new EventHandler(HandleDestroyedHandler);
                }

                dispose = true;
            }
            finally
            {
                if (!dispose)
                {
                    // A partly built control gives up its window resources before the exception
                    // propagates.
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">Values to <see langword="true"/> if managed resources should be disposed; otherwise, <see langword="false"/>.</param>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Disposing the base control destroys the handle, which raises HandleDestroyed and
            // releases the device through ReleaseAllResources.
            if (disposing)
            {
                // The finally block disposes the base control even if the container throws.
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // On the finalizer path the managed components are not touched.
                base.Dispose(false);
            }
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleMode = AutoScaleMode.None;
            Name = "ImageDisplay3D";
            Load += new EventHandler(ImageDisplay3D_Load);
            Paint += new PaintEventHandler(ImageDisplay3D_Paint);
            ResumeLayout(false);
        }

        /// <summary>
        /// Gets whether this instance is initialized.
        /// </summary>
        public bool IsInitialized
        {
            // The value is marshalled as a one-byte bool.
            [return: MarshalAs(UnmanagedType.U1)]
            get => isInitialized_;
        }

        /// <summary>
        /// Draws all of the Image onto a <see cref="Bitmap"/>.
        /// </summary>
        /// <returns></returns>
        public unsafe Bitmap Draw2Bitmap()
        {
            // The bitmap takes the control's current size. The caller owns it and must dispose it.
            Bitmap bitmap = new Bitmap(Width, Height);

            using (var g = Graphics.FromImage(bitmap))
            {
                // The Graphics object is locked from GetHdc until ReleaseHdc, so nothing else may
                // draw on g in between.
                void* h = g.GetHdc().ToPointer();
                // PW_RENDERFULLCONTENT asks Windows to capture the full composed content,
                // including what DirectX renders.
                PrintWindow(
                    (HWND__*)Handle.ToPointer(),
                    (HDC__*)h,
                    PW_RENDERFULLCONTENT);
                // The DC must be released before the Graphics object is disposed at the end of the
                // using block.
                g.ReleaseHdc(new IntPtr(h));
            }

            // Only a raw pointer to Handle reaches PrintWindow, so this keeps the control
            // reachable until the call returns.
            GC.KeepAlive(this);

            return bitmap;
        }
    }
}
