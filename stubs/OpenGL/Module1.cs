// Stand-in for Module1, the module class through which the C++/CLI StereoViewer called native
// OpenGL (opengl32) and GLUT (freeglut): a renderer and windowing host with quad-buffered stereo,
// which no display here offers. Only the calls StereoViewer makes. glutCreateWindow makes a
// full-screen form; glDrawPixels draws into the back buffer of the eye chosen by glDrawBuffer
// (GL_RGB, GL_UNSIGNED_BYTE, rows bottom first and 4-byte aligned, as GL's default unpack reads
// them); glutSwapBuffers shows the two eyes side by side; glutMainLoop runs the form until
// glutDestroyWindow closes it. Esc and other characters go to the keyboard callback, the arrow
// keys to the special-key callback as GLUT_KEY_LEFT/UP/RIGHT/DOWN (100..103). The buffers of
// the C++ new[]/delete[] (@new, ib) come from the unmanaged heap.

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Caldafen.Application
{
    public static unsafe class Module1
    {
        private const uint GL_BACK_RIGHT = 0x403u;
        private const uint GL_RGB = 0x1907u;
        private const uint GL_UNSIGNED_BYTE = 0x1401u;
        private const int windowId = 1;

        private static Form window;
        private static Bitmap[] backBuffers;
        private static Bitmap[] frontBuffers;
        private static int drawBuffer;
        private static Point rasterPos;
        private static Action display;
        private static Action<byte, int, int> keyboard;
        private static Action<int, int, int> special;

        /// <summary>operator new[]: a block of the unmanaged heap.</summary>
        public static void* @new(uint size)
        {
            return (void*)Marshal.AllocHGlobal((IntPtr)size);
        }

        /// <summary>operator delete[]: frees a block of @new.</summary>
        public static void ib(void* p)
        {
            Marshal.FreeHGlobal((IntPtr)p);
        }

        /// <summary>The stand-in always shows both eyes: the mode (GLUT_STEREO...) is not read.</summary>
        public static void glutInitDisplayMode(uint mode)
        {
        }

        public static int glutCreateWindow(string title)
        {
            Size size = Screen.PrimaryScreen.Bounds.Size;

            backBuffers = new Bitmap[] { new Bitmap(size.Width, size.Height, PixelFormat.Format24bppRgb), new Bitmap(size.Width, size.Height, PixelFormat.Format24bppRgb) };
            frontBuffers = new Bitmap[] { new Bitmap(size.Width, size.Height, PixelFormat.Format24bppRgb), new Bitmap(size.Width, size.Height, PixelFormat.Format24bppRgb) };
            window = new Form();
            window.Text = title;
            window.BackColor = Color.Black;
            window.StartPosition = FormStartPosition.Manual;
            window.Bounds = new Rectangle(Point.Empty, size);
            window.KeyPreview = true;
            window.Shown += (sender, e) => display?.Invoke();
            window.Paint += Window_Paint;
            window.KeyPress += (sender, e) => keyboard?.Invoke((byte)e.KeyChar, 0, 0);
            window.PreviewKeyDown += (sender, e) => e.IsInputKey = true;
            window.KeyDown += Window_KeyDown;
            window.FormClosed += (sender, e) => window = null;
            return windowId;
        }

        public static void glutFullScreen()
        {
            window.FormBorderStyle = FormBorderStyle.None;
            window.WindowState = FormWindowState.Maximized;
        }

        public static void glutDisplayFunc(Action func)
        {
            display = func;
        }

        public static void glutKeyboardFunc(Action<byte, int, int> func)
        {
            keyboard = func;
        }

        public static void glutSpecialFunc(Action<int, int, int> func)
        {
            special = func;
        }

        /// <summary>Runs the window until glutDestroyWindow closes it.</summary>
        public static void glutMainLoop()
        {
            Form running = window;
            running.ShowDialog();
            running.Dispose();
        }

        public static int glutGetWindow()
        {
            return (window != null) ? windowId : 0;
        }

        public static void glutDestroyWindow(int win)
        {
            if (window != null && win == windowId)
            {
                window.Close();
            }
        }

        public static void glDrawBuffer(uint mode)
        {
            drawBuffer = (mode == GL_BACK_RIGHT) ? 1 : 0;
        }

        /// <summary>Sets the raster position in the default coordinates, -1..1 from the lower left.</summary>
        public static void glRasterPos2i(int x, int y)
        {
            Size size = backBuffers[0].Size;
            rasterPos = new Point((x + 1) * size.Width / 2, (y + 1) * size.Height / 2);
        }

        public static void glDrawPixels(int width, int height, uint format, uint type, void* pixels)
        {
            Bitmap buffer = backBuffers[drawBuffer];
            Size size = buffer.Size;
            int stride = (width * 3 + 3) & ~3;

            if (format != GL_RGB || type != GL_UNSIGNED_BYTE) { return; }

            BitmapData data = buffer.LockBits(new Rectangle(Point.Empty, size), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            for (int row = 0; row < height; ++row)
            {
                int y = size.Height - 1 - (rasterPos.Y + row);
                if (y < 0 || y >= size.Height) { continue; }
                byte* src = (byte*)pixels + row * stride;
                byte* dst = (byte*)data.Scan0 + y * data.Stride;
                for (int column = 0; column < width; ++column)
                {
                    int x = rasterPos.X + column;
                    if (x < 0 || x >= size.Width) { continue; }
                    dst[x * 3] = src[column * 3 + 2];
                    dst[x * 3 + 1] = src[column * 3 + 1];
                    dst[x * 3 + 2] = src[column * 3];
                }
            }
            buffer.UnlockBits(data);
        }

        public static void glutSwapBuffers()
        {
            Bitmap[] swapped = frontBuffers;
            frontBuffers = backBuffers;
            backBuffers = swapped;
            window?.Invalidate();
        }

        private static void Window_Paint(object sender, PaintEventArgs e)
        {
            Size client = ((Form)sender).ClientSize;
            Size size = frontBuffers[0].Size;
            int width = client.Width / 2;
            int height = Math.Min(client.Height, width * size.Height / size.Width);
            int top = (client.Height - height) / 2;

            e.Graphics.DrawImage(frontBuffers[0], new Rectangle(0, top, width, height));
            e.Graphics.DrawImage(frontBuffers[1], new Rectangle(width, top, width, height));
        }

        private static void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode >= Keys.Left && e.KeyCode <= Keys.Down)
            {
                special?.Invoke(100 + (e.KeyCode - Keys.Left), 0, 0);
            }
        }
    }
}
