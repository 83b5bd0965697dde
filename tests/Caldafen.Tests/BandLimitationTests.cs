/*
 * Drives the BandLimitation window end to end. It is created through Program.CreateWindow, given
 * an image by a simulated drop or a queued file-dialog answer, set up through its numeric
 * controls, and run with Exec while messages are pumped until the button caption returns. The
 * inputs are stripe images with known cosine components. A one-period Fourier sum per row measures
 * how much of each period the band filter kept. A Dialogs instance records every message box and
 * dialog and closes it. Each test instance gets its own temp folder, deleted in Dispose along with
 * the dialog hook.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Windows.Forms;
using Caldafen.Application;
using Caldafen.Image;
using Caldafen.SignalProcess;
using DaldeRex;
using Xunit;
using static Caldafen.Tests.TestWindows;

namespace Caldafen.Tests
{
    /// <summary>
    /// The BandLimitation window, started as the program starts it and driven through its own handlers.
    /// </summary>
    public class BandLimitationTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance; xUnit creates one instance per test, so no two tests share
        /// files.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "h8-bl-" + Guid.NewGuid().ToString("N"));
        private readonly Dialogs dialogs = new Dialogs();

        public BandLimitationTests()
        {
            Directory.CreateDirectory(root);
            // Modal boxes and dialogs: record what they show (the About box by its name) and answer them.
            dialogs.OnDialog = f =>
            {
                shown.Add(f.Name);
                f.Close();
            };
        }

        /// <summary>
        /// Message text and the dialog names added by OnDialog end up in this one list.
        /// </summary>
        private List<string> shown => dialogs.Messages;

        public void Dispose()
        {
            Directory.Delete(root, true);
            dialogs.Dispose();
        }

        /// <summary>
        /// The argument "BandLimitation" selects this window from the program's start-up arguments.
        /// </summary>
        private static BandLimitation Open() => Show((BandLimitation)Program.CreateWindow(new[] { "BandLimitation" }));

        private static void Drop(BandLimitation form, string path) => TestWindows.Drop(form, "picImage_DragDrop", path);

        /// <summary>
        /// While running, the Exec button reads "Stop", and it reads "&amp;Exec." again when the
        /// run ends. This waits up to 120 s for that, pumping messages, then returns the image the
        /// picture box shows.
        /// </summary>
        private static Bitmap Exec(BandLimitation form)
        {
            var exec = Get<Button>(form, "btnExec");
            exec.PerformClick();
            Assert.Equal("Stop", exec.Text);
            Assert.True(PumpUntil(() => exec.Text == "&Exec.", 120000));
            return (Bitmap)Get<PictureBox>(form, "picImage").Image;
        }

        private static double Cos(int x, int period) => Math.Cos(2 * Math.PI * x / period);

        /// <summary>
        /// 80×60 stripes along x: red (or grey) 128 + 40 cos(period 20) + 20 cos(period 4), green 128 + 20 cos(period 4), blue 90.
        /// </summary>
        private string SaveStripes(bool colour, int width = 80, int height = 60)
        {
            // The name carries colour and width, so stripe images of different sizes do not
            // overwrite each other.
            string path = Path.Combine(root, (colour ? "colour" : "grey") + width + ".png");
            using (var bmp = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            {
                for (int x = 0; x < width; x++)
                {
                    // Red stays within 128 ± 60 = 68..188 and green within 108..148, so neither
                    // leaves the byte range.
                    int r = (int)Math.Round(128 + 40 * Cos(x, 20) + 20 * Cos(x, 4)), g = (int)Math.Round(128 + 20 * Cos(x, 4));
                    for (int y = 0; y < height; y++)
                    {
                        bmp.SetPixel(x, y, colour ? Color.FromArgb(r, g, 90) : Color.FromArgb(r, r, r));
                    }
                }
                bmp.Save(path, ImageFormat.Png);
            }
            return path;
        }

        /// <summary>
        /// Amplitude of the cosine with the given period in row y of one channel.
        /// </summary>
        private static double Amplitude(Bitmap bmp, Func<Color, int> channel, int period, int y = 30)
        {
            Complex sum = 0;
            for (int x = 0; x < bmp.Width; x++)
            {
                sum += channel(bmp.GetPixel(x, y)) * Complex.FromPolarCoordinates(1, -2 * Math.PI * x / period);
            }
            return 2 * sum.Magnitude / bmp.Width;
        }

        /// <summary>
        /// The click handler is called after Checked is set, as a user's click would do. The band
        /// becomes [20, upper maximum], and the gain is in percent of the band's amplitude.
        /// </summary>
        private static void SetBand(BandLimitation form, bool reduceArtifact, int gain)
        {
            var reduce = Get<CheckBox>(form, "chkReduceArtifact");
            reduce.Checked = reduceArtifact;
            Call(form, "chkReduceArtifact_Click", reduce, EventArgs.Empty);
            var upper = Get<NumericUpDown>(form, "numUpperLimit");
            upper.Value = upper.Maximum;
            Get<NumericUpDown>(form, "numLowerLimit").Value = 20;
            Get<NumericUpDown>(form, "numGain").Value = gain;
        }

        [Theory]
        // The band [20, max] holds the fine stripe (period 4: bin 20 of 80 at the band's edge, or 32 of the 128 extended) and not the coarse one (bin 4, or 6.4).
        [InlineData(false, false, 200)]
        [InlineData(false, true, 0)]
        [InlineData(true, false, 0)]
        [InlineData(true, true, 200)]
        public void ExecGivesTheBandItsGain(bool colour, bool reduceArtifact, int gain)
        {
            var form = Open();
            Drop(form, SaveStripes(colour));
            SetBand(form, reduceArtifact, gain);

            // Runs the filter with the band and gain set above.
            var result = Exec(form);

            Assert.True(Get<Button>(form, "btnSaveAsImageFile").Enabled);
            Assert.Equal(new Size(80, 60), result.Size);
            // The check allows more error when artifact reduction is on.
            double tolerance = reduceArtifact ? 4 : 1.5;
            Assert.InRange(Amplitude(result, c => c.R, 20), 40 - tolerance, 40 + tolerance);
            // The period-4 stripe should be scaled by gain / 100: gain 200 gives 40 and gain 0
            // gives 0. The period-20 stripe lies outside the band and stays at 40.
            Assert.InRange(Amplitude(result, c => c.R, 4), 20 * gain / 100.0 - tolerance, 20 * gain / 100.0 + tolerance);
            Assert.InRange(Amplitude(result, c => c.G, 4), 20 * gain / 100.0 - tolerance, 20 * gain / 100.0 + tolerance);
            Color pixel = result.GetPixel(40, 30);
            // In colour the flat blue of 90 must stay near 90. In grey every channel must equal
            // red.
            Assert.InRange(pixel.B, colour ? 88 : pixel.R, colour ? 92 : pixel.R);
            Assert.Empty(shown);
            form.Close();
        }

        [Fact]
        public void ProgressRunsAndStopStops()
        {
            var form = Open();
            // A larger 300x200 image, so the run is still going when Stop is clicked.
            Drop(form, SaveStripes(true, 300, 200));
            SetBand(form, true, 0);
            var exec = Get<Button>(form, "btnExec");
            var progress = Get<ProgressBar>(form, "prgProgress");

            exec.PerformClick();
            // 3 colours × forward and inverse transforms of the mirror-extended (power-of-two) image
            Size transformSize = FourierTransform.ExtendByMirrorQuadrupleB(new SimpleImage8(new Size(300, 200))).PixelSize;
            // The expected maximum is 3 colours × 2 transforms × (width + height) of that
            // transform size.
            Assert.Equal(3 * 2 * (transformSize.Width + transformSize.Height), progress.Maximum);
            Assert.True(PumpUntil(() => progress.Value > 0, 120000));
            // The second click on the same button stops the run.
            exec.PerformClick();

            Assert.Equal("&Exec.", exec.Text);
            Assert.False(progress.Visible);
            // Waits and pumps again, so a result arriving late would show up as an enabled save
            // button.
            System.Threading.Thread.Sleep(1500);
            System.Windows.Forms.Application.DoEvents();
            Assert.False(Get<Button>(form, "btnSaveAsImageFile").Enabled);
            Assert.True(Get<Button>(form, "btnLoadImageFile").Enabled);
            form.Close();
        }

        [Fact]
        public void LoadResetSaveHelpAboutAndExit()
        {
            var form = Open();
            var picture = Get<PictureBox>(form, "picImage");
            string notImage = Path.Combine(root, "notes.png");
            File.WriteAllText(notImage, "not an image");

            // A text file dropped as an image gives error 1020 naming the path. It also leaves the
            // picture empty and Exec disabled.
            Drop(form, notImage);
            Assert.StartsWith("1020:Failed to load the image file[" + notImage + "]", shown.Single());
            Assert.Null(picture.Image);
            Assert.False(Get<Button>(form, "btnExec").Enabled);

            // The queued path answers the open-file dialog.
            dialogs.Files.Enqueue(SaveStripes(false));
            Handle(form, "itmLoadImageFile_Click");
            Assert.Equal(new Size(80, 60), picture.Image.Size);
            Assert.True(Get<Button>(form, "btnReset").Enabled);
            SetBand(form, false, 0);
            var filtered = Exec(form);
            Assert.InRange(Amplitude(filtered, c => c.R, 4), 0, 1.5);

            // Reset brings back the loaded image, so the period-4 stripe is near its amplitude of
            // 20 again and there is nothing to save.
            Get<Button>(form, "btnReset").PerformClick();
            Assert.InRange(Amplitude((Bitmap)picture.Image, c => c.R, 4), 19, 21);
            Assert.False(Get<Button>(form, "btnSaveAsImageFile").Enabled);

            Exec(form);
            // The queued path answers the save dialog.
            dialogs.Files.Enqueue(Path.Combine(root, "result.png"));
            Get<Button>(form, "btnSaveAsImageFile").PerformClick();
            using (var saved = new Bitmap(Path.Combine(root, "result.png")))
            {
                Assert.InRange(Amplitude(saved, c => c.R, 4), 0, 1.5);
            }

            // The help file cannot be opened here, which gives error 1017.
            Handle(form, "itmViewHelp_Click");
            Assert.StartsWith("1017:Failed to open the help file:", shown.Last());
            Handle(form, "itmAboutVersion_Click");
            Assert.Equal("AboutVersion", shown.Last());

            // Exit disposes the form.
            Get<Button>(form, "btnExit").PerformClick();
            Assert.True(form.IsDisposed);
        }
    }
}
