/*
 * Tests the image processing window end to end by calling its menu, toolbar and dialog handlers by
 * name, then reading its image history, current index and display image. Each test opens a view on
 * a synthetic pattern and checks the result against the same library algorithm run directly with
 * the settings the dialog would use. Modal setup dialogs are answered from a queue of actions that
 * the dialog hook dequeues in order, so an answer must be queued before any handler that opens a
 * dialog. The constructor creates a temporary folder and clears the two config files, and Dispose
 * removes both, so saved window settings do not carry over between tests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Caldafen.Application;
using Caldafen.Image;
using Caldafen.ImageProcess;
using Caldafen.SignalProcess;
using DaldeRex;
using Xunit;
using static Caldafen.Tests.TestWindows;
using Algorithm = Caldafen.ImageProcess.Algorithm;

namespace Caldafen.Tests
{
    /// <summary>
    /// ImageProcessView driven through its own menu and toolbar handlers; the modal setup dialogs are answered by a timer.
    /// </summary>
    public class ImageProcessViewTests : IDisposable
    {
        /// <summary>
        /// The GUID in "N" format (32 hex digits, no hyphens) gives each test instance its own
        /// folder, so saved and loaded image files never collide.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "h6-ipv-" + Guid.NewGuid().ToString("N"));
        private readonly Dialogs dialogs = new Dialogs();
        /// <summary>
        /// Answers are used first in, first out, one for each dialog in the order the dialogs open.
        /// </summary>
        private readonly Queue<Action<Form>> answers = new Queue<Action<Form>>();
        /// <summary>
        /// These config files are deleted before and after each test so that every test starts
        /// without saved settings. Within one test they persist, and ExitKeepsTheWindowSettings
        /// relies on that.
        /// </summary>
        private static readonly string[] configs = { "ImageProcessViewConfig.xml", "ColormapBarConfig.xml" };
        private ImageProcessView view;

        public ImageProcessViewTests()
        {
            Directory.CreateDirectory(folder);
            DeleteConfigs(configs);
            // If a dialog opens with no answer queued, Dequeue throws InvalidOperationException
            // and the test fails.
            dialogs.OnDialog = f => answers.Dequeue()(f);
        }

        public void Dispose()
        {
            // The view is null when a test failed before calling Open.
            view?.Dispose();
            DeleteConfigs(configs);
            // The recursive delete also removes the png files written by the save and load tests.
            Directory.Delete(folder, true);
            dialogs.Dispose();
        }

        private void Do(string handler) => Handle(view, handler);

        /// <summary>
        /// Index 0 holds the primary image, as the tests assert; later entries are processing
        /// results.
        /// </summary>
        private ArrayList History => Get<ArrayList>(view, "imageHistory");

        /// <summary>
        /// This indexes by the view's current position, not the last entry, so after an undo it is
        /// an earlier image.
        /// </summary>
        private SimpleImage Current => (SimpleImage)History[Get<int>(view, "historyCurrent")];

        private ImageDisplay Display => Get<ImageDisplay>(view, "imdImage");

        /// <summary>
        /// Compared by reference to confirm that the view handed its current image to the display.
        /// </summary>
        private SimpleImage Shown => Get<SimpleImage>(Display, "baseImage_");

        private bool Enabled(string item) => Get<ToolStripItem>(view, item).Enabled;

        /// <summary>A smooth pattern with some detail, 24x20 (not a power of two).</summary>
        private static SimpleImage Pattern(int width = 24, int height = 20)
        {
            // The spike at (12,10), index 10*24+12 = 252, adds 80 on top of the wave. There it
            // gives 100 + 50*sin(8.4)*cos(4.0) + 80 ≈ 152.1, which is detail for sharpening and
            // edge filters to act on.
            var image = new SimpleImage(new Size(width, height));
            for (int i = 0; i < image.Data.Length; i++)
            {
                int x = i % width, y = i / width;
                image.Data[i] = 100 + 50 * Math.Sin(x * 0.7) * Math.Cos(y * 0.4) + (x == 12 && y == 10 ? 80 : 0);
            }
            return image;
        }

        private ImageProcessView Open(SimpleImage image)
        {
            // Disposing the previous view lets one test open several in turn, and storing the new
            // one lets Dispose clean up the last.
            view?.Dispose();
            return view = Show(new ImageProcessView(image));
        }

        /// <summary>Answers the next dialog: Apply (or the given action), then OK or Cancel.</summary>
        private void Answer(bool ok, Action<Form> act = null) =>
            answers.Enqueue(f =>
            {
                (act ?? (d => Press(d, "btnApply")))(f);
                // Apply always runs before Cancel, so CancelRestoresTheImage checks that Cancel
                // undoes an applied preview, not just that nothing happened.
                Press(f, ok ? "btnOk" : "btnCancel");
            });

        [Fact]
        public void StartLoadsTheImageFileIntoTheView()
        {
            string path = Path.Combine(folder, "start.png");
            using (var bmp = new Bitmap(20, 16, PixelFormat.Format24bppRgb))
            {
                // Each column is a gray level of x*10, so the pixel at (13,5), index 5*20+13 =
                // 113, reads 130 in the assertion below.
                for (int x = 0; x < 20; x++) for (int y = 0; y < 16; y++) bmp.SetPixel(x, y, Color.FromArgb(x * 10, x * 10, x * 10));
                bmp.Save(path, ImageFormat.Png);
            }

            view = Show((ImageProcessView)Program.CreateWindow(new[] { "ImageProcessView", path }));

            Assert.Equal(new Size(20, 16), view.SourceImage.PixelSize);
            Assert.Equal(130.0, view.SourceImage.Data[5 * 20 + 13], 6);
            Assert.Same(view.SourceImage, Shown);
            // Without a path argument the window factory returns null instead of a view.
            Assert.Null(Program.CreateWindow(new[] { "ImageProcessView" }));
        }

        /// <summary>
        /// Handlers whose processing goes through a setup dialog with Apply, OK and Cancel buttons.
        /// </summary>
        public static IEnumerable<object[]> Dialogs => new[]
        {
            new object[] { "itmNoiseReduction1_Click" }, new object[] { "itmSharpness1_Click" }, new object[] { "itmSharpness2_Click" },
            new object[] { "itmSharpness3_Click" }, new object[] { "itmBlur_Click" }, new object[] { "itmDynamicContrast_Click" },
            new object[] { "itmVariance_Click" }, new object[] { "itmSkewness_Click" }, new object[] { "itmDynamicBinarization_Click" },
            new object[] { "itmAffineTransform_Click" }, new object[] { "itmAddGaussianNoise_Click" }, new object[] { "itmAddImpulseNoise_Click" },
        };

        /// <summary>What each dialog's Apply with its default settings makes of the image.</summary>
        private static SimpleImage Expected(string handler, SimpleImage image)
        {
            var fourier = new FourierTransform();
            switch (handler)
            {
                // Each case mirrors a dialog's default parameters. For example, the Wiener case
                // also normalizes intensity, because the handler's result is compared element by
                // element.
                case "itmNoiseReduction1_Click": return Algorithm.NlMeansFilter(image, WindowSize.x3x3, WindowSize.x9x9, 10.0);
                case "itmSharpness2_Click": return Algorithm.IterativeSharpness(image, WindowSize.x5x5, 1.0, 5);
                case "itmSharpness3_Click": return fourier.WienerFilter(image, 1.0, 0.01).NormalizeIntensity();
                case "itmBlur_Click": return fourier.Blur(image, 10.0);
                case "itmDynamicContrast_Click": return Algorithm.DynamicContrast(image, WindowSize.x9x9);
                case "itmVariance_Click": return Algorithm.VarianceImage(image, WindowSize.x9x9);
                case "itmSkewness_Click": return Algorithm.SkewnessImage(image, WindowSize.x9x9);
                case "itmDynamicBinarization_Click": return new Binarization(image).MakeDynamic(50.0, WindowSize.x9x9);
                case "itmAffineTransform_Click": return Algorithm.AffineTransform(image, image.PixelSize, new PointD(0, 0), 1.0, 90.0);
                // The noise handlers are random, and Sharpness1 has its own test below, so these
                // cases only require the image to change.
                default: return null;    // random noise, FFT sharpening: checked by their effect
            }
        }

        [Theory]
        [MemberData(nameof(Dialogs))]
        public void EachSetupDialogProcessesTheImageOnOk(string handler)
        {
            var source = Pattern();
            Open(source);
            // The custom action replaces the Apply press, so for the affine transform only OK
            // applies it, with the angle set to 90 to match Expected.
            Answer(true, handler == "itmAffineTransform_Click"
                ? (Action<Form>)(d => Get<NumericUpDown>(d, "numRotationAngle").Value = 90)
                : null);

            Do(handler);

            // An empty queue proves that exactly one dialog opened and was answered.
            Assert.Empty(answers);
            Assert.Equal(2, History.Count);
            Assert.Same(source, History[0]);
            Assert.Same(Current, Shown);
            Assert.Equal(source.PixelSize, Current.PixelSize);
            // After one step, Undo and Reset are enabled and Redo is not, because nothing has been
            // undone.
            Assert.True(Enabled("itmUndo") && Enabled("itmResetToPrimaryImage") && !Enabled("itmRedo"));
            var expected = Expected(handler, source);
            if (expected != null)
            {
                Assert.Equal(expected.Data, Current.Data);
            }
            else
            {
                Assert.NotEqual(source.Data, Current.Data);
            }
        }

        [Theory]
        [InlineData(24, 20)]     // mirror-extended to a power of two and cut back
        [InlineData(32, 16)]
        public void Sharpness1SharpensInTheFourierDomain(int width, int height)
        {
            var source = Pattern(width, height);
            Open(source);
            Answer(true);

            Do("itmSharpness1_Click");

            Assert.Equal(source.PixelSize, Current.PixelSize);
            // The Laplacian magnitude sum is divided by the standard deviation, so a plain
            // contrast stretch would not count as sharpening.
            double Detail(SimpleImage im) => Algorithm.LaplacianFilter(im).Data.Sum(Math.Abs) / General.StdDeviation(im.Data);
            Assert.True(Detail(Current) > Detail(source));
        }

        [Fact]
        public void CancelRestoresTheImage()
        {
            var source = Pattern();
            Open(source);
            // Apply is pressed before Cancel, so the history must roll back to the single primary
            // image.
            Answer(false);

            Do("itmSharpness2_Click");

            Assert.Single(History);
            Assert.Same(source, Current);
            Assert.Same(source, Shown);
            Assert.False(Enabled("itmUndo"));
        }

        [Theory]
        [InlineData("itmNoiseReduction2_Click")]
        [InlineData("itmNoiseReduction3_Click")]
        [InlineData("itmEdgeDetection_Click")]
        [InlineData("itmDifferential_Click")]
        [InlineData("itmEmboss_Click")]
        public void DirectProcessingsApplyAtOnce(string handler)
        {
            var source = Pattern();
            Open(source);

            Do(handler);

            // One cast gives the chained conditional a delegate type, so the method-group branches
            // can convert to it.
            Func<SimpleImage, SimpleImage> expected =
                handler == "itmNoiseReduction2_Click" ? im => Algorithm.GaussianFilter(im, WindowSize.x7x7, 2.0)
                : handler == "itmNoiseReduction3_Click" ? Algorithm.SmoothingFilter
                : handler == "itmEdgeDetection_Click" ? Algorithm.LaplacianGaussFilter
                : handler == "itmDifferential_Click" ? (Func<SimpleImage, SimpleImage>)Algorithm.LaplacianFilter
                : Algorithm.EmbossFilter;
            Assert.Equal(expected(source).Data, Current.Data);
            Assert.Equal(2, History.Count);
        }

        [Theory]
        [InlineData("itmX05", 0.5)]
        [InlineData("itmX2", 2.0)]
        [InlineData("itmX4", 4.0)]
        public void ConvertResolutionScalesWithLanczos(string item, double ratio)
        {
            // The sizes truncate: 40x36 becomes 20x18 at 0.5, 80x72 at 2, and 160x144 at 4.
            var source = Pattern(40, 36);
            Open(source);

            // Opening the drop-down is where the view enables or disables the scale items for the
            // current size.
            Do("itmImageProcess_DropDownOpened");
            Assert.True(Enabled(item));
            Do(item + "_Click");

            var expected = new SimpleImage(new Size((int)(40 * ratio), (int)(36 * ratio)));
            Caldafen.SignalProcess.Algorithm.ScaleImage(InterpolatingMethod.lanczos, source, expected);
            Assert.Equal(expected.Data, Current.Data);

            Open(Pattern(24, 20));          // 12x10 would be below the 16-pixel minimum
            Do("itmImageProcess_DropDownOpened");
            Assert.False(Enabled("itmX05"));
            // 24x20 scaled by 4 gives 96x80, so the upscale stays available while the halving is
            // refused.
            Assert.True(Enabled("itmX4"));
        }

        [Fact]
        public void BinarizationViewSetsTheThreshold()
        {
            var source = Pattern();
            Open(source);
            Form shown = null;
            // The binarization window has no OK button to press. The answer sets the threshold and
            // closes the form, and the view must commit a threshold of 30.
            answers.Enqueue(f =>
            {
                shown = f;
                var number = Get<NumericUpDownForToolStrip>(f, "numThreshold");
                number.NumericControl.Value = 30;
                f.Close();
            });

            Do("itmBinarization_Click");

            Assert.IsType<BinarizationView>(shown);
            Assert.Equal(new Binarization(source).Make(30.0).Data, Current.Data);
            Assert.Equal(2, History.Count);
        }

        [Fact]
        public void UndoRedoAndResetKeepTenSteps()
        {
            var source = Pattern();
            Open(source);
            // Twelve steps would make thirteen entries, and the history is capped at eleven.
            for (int i = 0; i < 12; i++)
            {
                Do("itmNoiseReduction3_Click");
            }
            Assert.Equal(11, History.Count);                 // the primary image and the last ten
            Assert.Same(source, History[0]);

            for (int i = 0; i < 10; i++)
            {
                // Ten undos walk from index 10 back to index 0, the primary image.
                Do("itmUndo_Click");
            }
            Assert.Same(source, Shown);
            Assert.False(Enabled("itmUndo"));
            Do("itmRedo_Click");
            // Redo moves to index 1, which now holds the third smoothing, because the two oldest
            // steps were discarded when the cap was reached.
            Assert.Equal(Algorithm.SmoothingFilter(Algorithm.SmoothingFilter(Algorithm.SmoothingFilter(source))).Data, Shown.Data);   // steps 1 and 2 were dropped
            Do("itmUndo_Click");
            // Processing at index 0 truncates the redo entries, leaving the primary image and the
            // new result.
            Do("itmNoiseReduction2_Click");                  // a new step drops the redo steps
            Assert.Equal(2, History.Count);
            Assert.False(Enabled("itmRedo"));

            Do("itmResetToPrimaryImage_Click");
            Assert.Single(History);
            Assert.Same(source, Shown);
            Assert.False(Enabled("itmUndo") || Enabled("itmRedo") || Enabled("itmResetToPrimaryImage"));
        }

        [Fact]
        public void SaveAndLoadImageFiles()
        {
            var source = Pattern();
            Open(source);
            // The zoom is doubled here, yet the saved file must still be 24x20.
            Do("btnIncreaseFov_Click");                       // the saved bitmap is the source size, not the view
            string path = Path.Combine(folder, "saved.png");
            // The queued path is taken by the file dialog that the save handler opens.
            dialogs.Files.Enqueue(path);

            Do("itmSaveAsImageFile_Click");

            using (var saved = new Bitmap(path))
            {
                Assert.Equal(new Size(24, 20), saved.Size);
            }

            using (var bmp = new Bitmap(18, 17))
            {
                bmp.Save(Path.Combine(folder, "other.png"), ImageFormat.Png);
            }
            // This adds a history entry so that loading visibly resets the history to one image.
            Do("itmNoiseReduction3_Click");
            dialogs.Files.Enqueue(Path.Combine(folder, "other.png"));

            Do("itmLoadImageFile_Click");

            Assert.Equal(new Size(18, 17), view.SourceImage.PixelSize);
            Assert.Single(History);
            Assert.Same(view.SourceImage, Shown);
            Assert.Equal(MagnificationRatio.x1, Display.Magnification);
            // Loading also resets the zoom to x1, which disables the zoom-out and move-mode
            // buttons.
            Assert.False(Enabled("itmUndo") || Enabled("btnDecreaseFov") || Enabled("btnMoveMouseMode"));
        }

        [Fact]
        public void ToolbarStatusBarAndColorMapReachTheDisplay()
        {
            Open(Pattern());

            // Each increase doubles the zoom from x1 through x2 and x4 to x8, where the increase
            // button is disabled. Three decreases return it to x1.
            Do("btnIncreaseFov_Click");
            Assert.Equal(MagnificationRatio.x2, Display.Magnification);
            Assert.True(Enabled("btnMoveMouseMode") && Enabled("btnDecreaseFov"));
            Do("btnIncreaseFov_Click");
            Do("btnIncreaseFov_Click");
            Assert.Equal(MagnificationRatio.x8, Display.Magnification);
            Assert.False(Enabled("btnIncreaseFov"));
            Do("btnMoveMouseMode_Click");
            Assert.Equal(MouseMode.move, Display.MouseAction);
            Do("btnPointIntensityMouseMode_Click");
            Assert.Equal(MouseMode.pointIntensity, Display.MouseAction);
            for (int i = 0; i < 3; i++)
            {
                Do("btnDecreaseFov_Click");
            }
            Assert.Equal(MagnificationRatio.x1, Display.Magnification);
            Assert.False(Enabled("btnDecreaseFov") || Enabled("btnMoveMouseMode"));

            Do("btnShowCrossHairs_Click");
            Assert.True(Display.ShowCrossHairs);

            // The status text rounds the intensity to two decimals, so 123.456 is shown as 123.46.
            Display.raise_OnPointIntensity(new Point(3, 4), 123.456);
            Assert.Equal("Intensity= 123.46, X= 3, Y= 4", Get<ToolStripStatusLabel>(view, "lblStatusInfo").Text);

            // The table is copied out before the change, and xUnit compares arrays by content, so
            // a different table proves the color map reached the display.
            var before = Get<Color[]>(Display, "baseColorTable_");
            Get<ColorMapBar>(view, "clbColorMapBar").ColorMap = Caldafen.Image.ColorMapType.colors8;
            Assert.NotEqual(before, Get<Color[]>(Display, "baseColorTable_"));

            // Copy is only required not to throw.
            Do("itmCopy_Click");
        }

        [Fact]
        public void ExitKeepsTheWindowSettings()
        {
            Open(Pattern());
            // Size, location, splitter position and crosshair state are all changed before exit so
            // that each one can be checked after reopening.
            view.Size = new Size(700, 500);
            view.Location = new Point(40, 30);
            Get<SplitContainer>(view, "splMain").SplitterDistance = 420;
            Do("btnShowCrossHairs_Click");

            Do("itmExit_Click");

            // Exit closes the window with an OK result and writes the settings that the next Open
            // reads back.
            Assert.Equal(DialogResult.OK, view.DialogResult);
            Assert.True(view.IsDisposed || !view.Visible);
            Open(Pattern());
            Assert.Equal(new Size(700, 500), view.Size);
            Assert.Equal(new Point(40, 30), view.Location);
            Assert.Equal(420, Get<SplitContainer>(view, "splMain").SplitterDistance);
            Assert.True(Display.ShowCrossHairs);
            view.Close();
        }
    }
}
