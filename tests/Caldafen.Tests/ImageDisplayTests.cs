using System;
using System.Drawing;
using System.Windows.Forms;
using Caldafen.Image;
using DaldeRex;
using Xunit;
using static Caldafen.Tests.TestWindows;

namespace Caldafen.Tests
{
    /// <summary>
    /// ImageDisplay (Caldafen.Image): fitting, zoom and scroll, point intensity, AOI/LOI drags, cross-hairs.
    /// A 40x40 image whose pixel (x, y) holds 100*y + x is shown in a 200x100 control: it is fitted
    /// into a 100x100 window at x = 50, 2.5 view pixels to a source pixel.
    /// </summary>
    public class ImageDisplayTests : IDisposable
    {
        private readonly Form form;
        private readonly ImageDisplay display;
        private readonly SimpleImage image;

        public ImageDisplayTests()
        {
            double[] data = new double[40 * 40];
            for (int i = 0; i < data.Length; i++)
            {
                // i / 40 is the row and i % 40 the column. For example, index 170 holds 100*4 + 10
                // = 410, and the last pixel holds 3939.
                data[i] = 100 * (i / 40) + (i % 40);
            }
            image = new SimpleImage(data, new Size(40, 40));

            form = new Form { ClientSize = new Size(300, 200) };
            display = new ImageDisplay { Size = new Size(200, 100) };
            form.Controls.Add(display);
            form.Show();
            display.BaseImage = image;
            // 0..3939 is exactly the data range, so tones map linearly from 0 to 255.
            display.BaseIntensityThresholds = new RangeD(0, 3939);
            System.Windows.Forms.Application.DoEvents();
        }

        public void Dispose()
        {
            form.Dispose();
        }

        /// <summary>
        /// Handlers are called by name so mouse events run without real input.
        /// </summary>
        private void Mouse(string handler, int x, int y) => Handle(display, "ImageDisplay_" + handler, At(x, y));

        private T Field<T>(string name) => Get<T>(display, name);

        [Fact]
        public void ShowsTheImageFittedAndReportsThePointIntensityAtX1AndX4()
        {
            Point reported = Point.Empty;
            double intensity = double.NaN;
            display.OnPointIntensity += (p, v) => { reported = p; intensity = v; };

            Bitmap bitmap = display.MakeDisplayBitmap();
            Assert.Equal(new Size(100, 100), bitmap.Size);
            // view column 25 shows source column 10, row 99 source row 39 (thresholds 0..3939 to 0..255)
            int expected = (int)(255.0 * 3910 / 3939 + 0.5);
            Assert.Equal(Color.FromArgb(expected, expected, expected), bitmap.GetPixel(25, 99));

            // View x 75 is 25 into the window that starts at 50. At 2.5 view pixels a source
            // pixel, 25 gives column 10 and 10 gives row 4.
            Mouse("MouseDown", 50 + 25, 10);
            Mouse("MouseUp", 50 + 25, 10);
            Assert.Equal(new Point(10, 4), reported);
            Assert.Equal(410.0, intensity);

            // x4: 400x400 full view in a window with both scroll bars; scroll to (100, 50): 10 view pixels to a source pixel
            display.Magnification = MagnificationRatio.x4;
            System.Windows.Forms.Application.DoEvents();
            Field<HScrollBar>("hsbHScrollBar").Value = 100;
            Field<VScrollBar>("vsbVScrollBar").Value = 50;
            // At x4 the window starts at the control's left edge, so there is no 50 offset. (5 +
            // 100, 15 + 50) / 10 = (10.5, 6.5) truncates to (10, 6), value 610.
            Mouse("MouseDown", 5, 15);
            Assert.Equal(new Point(10, 6), reported);
            Assert.Equal(610.0, intensity);
            // dragging reports the pixel under the mouse as it moves
            Mouse("MouseMove", 25, 15);
            // (25 + 100) / 10 = 12.5 truncates to 12.
            Assert.Equal(new Point(12, 6), reported);
            Mouse("MouseUp", 25, 15);
            // the window now shows source (10, 5) at its top-left corner
            bitmap = display.MakeDisplayBitmap();
            // 510 is source (10, 5): scroll 100 / 10 and 50 / 10.
            int tone = (int)(255.0 * 510 / 3939 + 0.5);
            Assert.Equal(Color.FromArgb(tone, tone, tone), bitmap.GetPixel(0, 0));
        }

        [Fact]
        public void ZoomShowsScrollBarsAndTheRatioAndBackToX1HidesThem()
        {
            HScrollBar hsb = Field<HScrollBar>("hsbHScrollBar");
            VScrollBar vsb = Field<VScrollBar>("vsbVScrollBar");
            Label label = Field<Label>("lblMagnification");

            foreach (MagnificationRatio ratio in new[] { MagnificationRatio.x2, MagnificationRatio.x4, MagnificationRatio.x8 })
            {
                display.Magnification = ratio;
                System.Windows.Forms.Application.DoEvents();
                Assert.Equal(ratio, display.Magnification);
                Assert.True(hsb.Visible && vsb.Visible && label.Visible);
                Assert.Equal(((int)ratio).ToString(), label.Text);
                // The full view is 100 * ratio pixels wide, and the bar runs 0 to one less.
                Assert.Equal(100 * (int)ratio - 1, hsb.Maximum);
                // Each scroll bar takes hsb.Height from the window. This assumes the vertical bar
                // is as wide as the horizontal one is high.
                Assert.Equal(new Size(200 - hsb.Height, 100 - hsb.Height), display.MakeDisplayBitmap().Size);
            }
            // Move mode drags the view: dragging 30 pixels left scrolls 30 pixels right.
            display.MouseAction = MouseMode.move;
            // Starting at 100 leaves room for the bar to move 30 either way.
            hsb.Value = 100;
            Mouse("MouseDown", 60, 40);
            Mouse("MouseMove", 30, 40);
            Mouse("MouseUp", 30, 40);
            Assert.Equal(130, hsb.Value);

            display.Magnification = MagnificationRatio.x1;
            System.Windows.Forms.Application.DoEvents();
            Assert.False(hsb.Visible || vsb.Visible || label.Visible);
            Assert.Equal(new Size(100, 100), display.MakeDisplayBitmap().Size);
            // move does nothing at x1
            Mouse("MouseDown", 60, 40);
            // isDrag is read through reflection. A click at x1 must not start a drag.
            Assert.False(Field<bool>("isDrag"));
            // the ImageProcessView spellings are the same values
            Assert.Equal(MagnificationRatio.x1, MagnificationRatio.m1_1);
            Assert.Equal(MagnificationRatio.x8, MagnificationRatio.m8_1);
            Assert.Equal(MouseMode.move, MouseMode.Move);
        }

        [Fact]
        public void AoiAndLoiDragsReportTheSourceRectangle()
        {
            Rectangle aoi = Rectangle.Empty, loi = Rectangle.Empty;
            int aoiIndex = -1;
            display.OnAoiChanged += (i, r) => { aoiIndex = i; aoi = r; };
            display.OnLoiChanged += (i, r) => loi = r;
            // Four slots, so CurrentAoi = 2 is in range.
            display.AoiList = new Rectangle[4];
            display.LoiList = new Rectangle[4];
            display.CurrentAoi = 2;

            // drag from view (30, 30) to (10, 10) in the window: source (12, 12) to (4, 4), normalised
            display.MouseAction = MouseMode.aoi;
            Assert.True(display.ShowAoi);
            // View x 80 is 30 into the window; 30 / 2.5 = 12.
            Mouse("MouseDown", 80, 30);
            Mouse("MouseMove", 60, 10);
            // While dragging, the box is drawn in the colour of CurrentAoi. This pixel lies on its
            // left side.
            Assert.Equal(AoiColorSetup.AoiColorList[2].ToArgb(), display.MakeDisplayBitmap().GetPixel(11, 20).ToArgb());
            Mouse("MouseUp", 60, 10);
            Assert.Equal(2, aoiIndex);
            // The drag went up-left, yet the result has its top-left first and a positive size.
            Assert.Equal(new Rectangle(4, 4, 8, 8), aoi);

            // a line from view (10, 30) to (30, 10): source (4, 12) to (12, 4)
            display.MouseAction = MouseMode.loi;
            Mouse("MouseDown", 60, 30);
            // There is no MouseMove: MouseUp alone sets the end point.
            Mouse("MouseUp", 80, 10);
            // LOI keeps direction: the start is (4, 12) and the negative height points up to (12,
            // 4).
            Assert.Equal(new Rectangle(4, 12, 8, -8), loi);

            // a click without a drag is no AOI
            aoiIndex = -1;
            display.MouseAction = MouseMode.aoi;
            Mouse("MouseDown", 70, 30);
            Mouse("MouseUp", 70, 30);
            Assert.Equal(-1, aoiIndex);
        }

        [Fact]
        public void CrossHairsAreDrawnThroughTheImageCentreAndTheSourceSizeBitmapIsOneToOne()
        {
            display.ShowCrossHairs = true;
            Bitmap bitmap = display.MakeDisplayBitmap();
            // The bitmap is the 100x100 window, so the cross-hairs run along column 50 and row 50.
            Assert.Equal(Color.Lime.ToArgb(), bitmap.GetPixel(50, 10).ToArgb());
            Assert.Equal(Color.Lime.ToArgb(), bitmap.GetPixel(10, 50).ToArgb());
            Assert.NotEqual(Color.Lime.ToArgb(), bitmap.GetPixel(10, 10).ToArgb());

            // the colour table tones the pixels
            Color[] red = new Color[256];
            for (int i = 0; i < red.Length; i++)
            {
                red[i] = Color.FromArgb(i, 0, 0);
            }
            display.BaseColorTable = red;
            display.ShowCrossHairs = false;
            using (Bitmap source = display.MakeSourceSizeBitmap())
            {
                Assert.Equal(new Size(40, 40), source.Size);
                // Source (39, 39) holds 3939, the upper threshold, which maps to table entry 255.
                // Source (0, 0) holds 0, which maps to entry 0.
                Assert.Equal(Color.FromArgb(255, 0, 0), source.GetPixel(39, 39));
                Assert.Equal(Color.FromArgb(0, 0, 0), source.GetPixel(0, 0));
            }

            // a zero-size control paints nothing and does not fail
            display.Size = Size.Empty;
            System.Windows.Forms.Application.DoEvents();
            // A zero-size control yields no bitmap. Restoring the size brings back the fitted
            // 100x100 window.
            Assert.Null(display.MakeDisplayBitmap());
            display.Size = new Size(200, 100);
            System.Windows.Forms.Application.DoEvents();
            Assert.Equal(new Size(100, 100), display.MakeDisplayBitmap().Size);
        }
    }
}
