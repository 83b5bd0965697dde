/*
 * Unit tests for a set of image helpers. They cover binning pixel values into histograms, mapping
 * value ranges onto track bars and up-down controls, and a numeric control placed in a tool strip.
 * They also cover plot-area layout and tick marks, saving and loading image files, two setup
 * dialogs that send values back through a callback or a shared static colour list, and a 3D
 * display that draws to a bitmap. Each test builds its inputs in memory or in a temp folder, and
 * reaches the dialogs' controls and handlers by name through the TestWindows helpers Get and
 * Handle. The AoiColorSetup test changes a static list and a config file beside the executable,
 * and restores both in its finally block.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Caldafen.Image;
using DaldeRex;
using Xunit;
using static Caldafen.Tests.TestWindows;

namespace Caldafen.Tests
{
    /// <summary>
    /// The smaller pieces of Caldafen.Image: Histogram, TrackBarFeature, NumericUpDownFeature, NumericUpDownForToolStrip,
    /// GraphDrawing, Variety, GraphOpacitySetup, AoiColorSetup and ImageDisplay3D.
    /// </summary>
    public class AoImageTests
    {
        [Fact]
        public void HistogramCountsThePixelsOfTheImageAndOfAnAoi()
        {
            // A 10x10 image whose pixel i holds the value i, so the values 0..99 are spread evenly
            // over the rows.
            double[] data = new double[100];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = i;
            }
            // Ten bins over [0, 99] are each 9.9 wide. Value 9 gives 9 / 9.9 = 0.91, which is bin
            // 0, and value 10 gives 1.01, which is bin 1, so every bin collects ten pixels.
            Histogram histogram = new Histogram(new SimpleImage(data, new Size(10, 10)), 10, new RangeD(0, 99));

            Assert.Equal(new[] { 10, 10, 10, 10, 10, 10, 10, 10, 10, 10 }, histogram.Make());
            double[] intensities = new double[10];
            histogram.Make(intensities);
            // each bin's intensity is its centre
            Assert.Equal(4.95, intensities[0], 6);
            Assert.Equal(94.05, intensities[9], 6);
            // the first two rows, columns 0..4: values 0..4 and 10..14
            int[] aoi = histogram.Make(new Rectangle(0, 0, 5, 2));
            Assert.Equal(new[] { 5, 5, 0, 0, 0, 0, 0, 0, 0, 0 }, aoi);
        }

        [Fact]
        public void TrackBarAndNumericUpDownFeaturesMapTheirRanges()
        {
            TrackBar track = new TrackBar();
            // The range [0, 10] is spread over the 65535 track positions from short.MinValue to
            // short.MaxValue. A step of 0.5 is a twentieth of the range: 65535 / 20 = 3276.75,
            // giving SmallChange 3276. LargeChange 16383 is a quarter of the span.
            TrackBarFeature trackFeature = new TrackBarFeature(new RangeD(0, 10), 0.5);
            trackFeature.Set(track);
            Assert.Equal(new[] { (int)short.MinValue, short.MaxValue }, new[] { track.Minimum, track.Maximum });
            Assert.Equal(3276, track.SmallChange);
            Assert.Equal(16383, track.LargeChange);
            trackFeature.SetValue(track, 2.5);
            // One track position is worth 10 / 65535 ≈ 0.00015, so the read-back value is only
            // compared to three places.
            Assert.Equal(2.5, trackFeature.GetValue(track), 3);
            // A value above the range comes back as the upper limit, 10.
            trackFeature.SetValue(track, 20);
            Assert.Equal(10.0, trackFeature.GetValue(track), 6);

            // increments and decimals derived from the range: a hundredth of its decade
            NumericUpDownFeature bytes = new NumericUpDownFeature(new RangeD(0, 255));
            // For the width 255 the decade is 100, and a hundredth of it gives increment 1 with no
            // decimals. For the width 1 it gives 0.01 with 2 decimals. A zero-width range has no
            // decade and gets increment 1 with 0 decimals.
            Assert.Equal(new object[] { 1.0, 0 }, new object[] { bytes.Increment, bytes.DecimalPlaces });
            NumericUpDownFeature unit = new NumericUpDownFeature(new RangeD(0, 1));
            Assert.Equal(new object[] { 0.01, 2 }, new object[] { unit.Increment, unit.DecimalPlaces });
            NumericUpDownFeature flat = new NumericUpDownFeature(new RangeD(5, 5));
            Assert.Equal(new object[] { 1.0, 0 }, new object[] { flat.Increment, flat.DecimalPlaces });
            // a fine increment over a long range gives the track bar a coarser step
            TrackBarFeature coarse = new TrackBarFeature(new NumericUpDownFeature(new RangeD(0, 1.0e6), 1, 0));
            Assert.Equal(1.0e6 / short.MaxValue, coarse.SmallChange, 6);

            // Set writes the range, increment and decimals to the control and the range to its tip;
            // SetAndUpdateTip keeps the control's caption and replaces the range line.
            NumericUpDown number = new NumericUpDown();
            ToolTip tip = new ToolTip();
            // The tip shows the limits with the feature's two decimal places.
            new NumericUpDownFeature(new RangeD(-1, 100), 0.25, 2).Set(number, tip);
            Assert.Equal(new[] { -1m, 100m, 0.25m }, new[] { number.Minimum, number.Maximum, number.Increment });
            Assert.Equal(2, number.DecimalPlaces);
            Assert.Equal("[-1.00, 100.00]", tip.GetToolTip(number));
            // The caption is set by hand before the first update, so the updates must keep it.
            tip.SetToolTip(number, "Gamma:");
            NumericUpDownFeature gamma = new NumericUpDownFeature(new RangeD(0.5, 3.0), 0.1, 1);
            gamma.SetAndUpdateTip(number, tip);
            gamma.Limits = new RangeD(0.5, 2.0);
            // The second call replaces the range line written by the first call instead of adding
            // a second one. The new limits are shown with one decimal.
            gamma.SetAndUpdateTip(number, tip);
            Assert.Equal("Gamma:\n[0.5, 2.0]", tip.GetToolTip(number));
            // Builds a feature from the control's current settings and copies it, so both read the
            // limits and increment back from the NumericUpDown.
            NumericUpDownFeature read = new NumericUpDownFeature(new NumericUpDownFeature(number));
            Assert.Equal(new RangeD(0.5, 2.0), read.Limits);
            Assert.Equal(0.1, read.Increment, 6);
        }

        [Fact]
        public void NumericUpDownForToolStripSitsInTheToolStrip()
        {
            using (Form form = new Form())
            {
                ToolStrip strip = new ToolStrip();
                form.Controls.Add(strip);
                ToolStripButton button = new ToolStripButton("A");
                strip.Items.Add(button);
                strip.Items.Add(new ToolStripButton("B"));
                ToolTip tip = new ToolTip();

                // AddToToolStrip appends at the end and puts the caption on the inner control's
                // tip. InsertToToolStrip places the item right after the given button, giving the
                // order A, second, B, last.
                NumericUpDownForToolStrip last = new NumericUpDownForToolStrip();
                last.AddToToolStrip(strip, tip, "Cursor");
                NumericUpDownForToolStrip second = new NumericUpDownForToolStrip();
                second.InsertToToolStrip(button, strip);
                form.Show();

                Assert.Equal(new ToolStripItem[] { button, second, strip.Items[2], last }, new[] { strip.Items[0], strip.Items[1], strip.Items[2], strip.Items[3] });
                Assert.Equal(75, last.Width);
                Assert.Equal(HorizontalAlignment.Right, second.NumericControl.TextAlign);
                Assert.Equal("Cursor", tip.GetToolTip(last.NumericControl));
                last.NumericControl.Value = 42;
                // NumericControl and Control give the same NumericUpDown, so a value set through
                // one is read through the other.
                Assert.Equal(42m, ((NumericUpDown)last.Control).Value);
            }
        }

        [Fact]
        public void GraphDrawingGivesThePlotAreaAndTickMarks()
        {
            // On a 400x300 area the plot rectangle leaves a margin on all four sides.
            Rectangle area = GraphDrawing.CalcGraphArea(new Size(400, 300));
            Assert.True(area.Left > 0 && area.Top > 0 && area.Right < 400 && area.Bottom < 300);
            Assert.Equal(new[] { 0.0, 20, 40, 60, 80, 100 }, GraphDrawing.MakeTickMarkList(new RangeD(0, 100)));
            // Ticks fall on the 0.2 grid, and the range ends 0.3 and 1.25 are added even though
            // they are off that grid.
            Assert.Equal(new[] { 0.3, 0.4, 0.6, 0.8, 1.0, 1.2, 1.25 }, GraphDrawing.MakeTickMarkList(new RangeD(0.3, 1.25)));
            // A range with equal ends yields just that one value.
            Assert.Equal(new[] { 3.0 }, GraphDrawing.MakeTickMarkList(new RangeD(3, 3)));
            // an integer range gets whole-number steps
            Assert.Equal(new[] { 0.0, 1, 2, 3 }, GraphDrawing.MakeTickMarkList(new DaldeRex.Range(0, 3)));
        }

        [Fact]
        public void VarietySavesAndLoadsEveryImageFileTypeAndRejectsOtherFiles()
        {
            // A fixed folder under the temp path, so each run overwrites the files of the previous
            // one.
            string folder = Path.Combine(Path.GetTempPath(), "h3-variety");
            Directory.CreateDirectory(folder);
            // The left half is black and the right half white. Pixel (2, 2) should stay dark and
            // (17, 7) light, and the thresholds 30 and 225 leave room for JPEG loss.
            Bitmap source = new Bitmap(20, 10, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(source))
            {
                g.Clear(Color.White);
                g.FillRectangle(Brushes.Black, 0, 0, 10, 10);
            }

            foreach (ImageFileType type in Enum.GetValues(typeof(ImageFileType)))
            {
                // The enum name doubles as the file extension, such as image.jpg or image.tif.
                string path = Path.Combine(folder, "image." + type);
                Variety.SaveAsImageFile(path, type, source);
                using (Bitmap loaded = Variety.LoadImageFile(path))
                {
                    Assert.Equal(source.Size, loaded.Size);
                    Assert.True(loaded.GetPixel(2, 2).R < 30 && loaded.GetPixel(17, 7).R > 225, path);
                }
            }
            Assert.Equal(new[] { "jpg", "png", "gif", "tif", "bmp" }, Enum.GetNames(typeof(ImageFileType)));

            // an MPO is JPEG images one after another: the first one is loaded
            string mpo = Path.Combine(folder, "pair.mpo");
            // Reuses the JPEG written by the loop above, so this has to run after it.
            byte[] first = File.ReadAllBytes(Path.Combine(folder, "image.jpg"));
            MemoryStream second = new MemoryStream();
            // The appended 8x8 JPEG differs in size from the 20x10 first one. A loaded size of
            // 20x10 therefore shows the first image was read.
            new Bitmap(8, 8).Save(second, ImageFormat.Jpeg);
            File.WriteAllBytes(mpo, Concat(first, second.ToArray()));
            using (Bitmap loaded = Variety.LoadImageFile(mpo))
            {
                Assert.Equal(source.Size, loaded.Size);
            }

            // The extension says PNG but the content is text. Both this file and a file that does
            // not exist must surface as AoException.
            string text = Path.Combine(folder, "note.png");
            File.WriteAllText(text, "not an image");
            Assert.Throws<AoException>(() => Variety.LoadImageFile(text));
            Assert.Throws<AoException>(() => Variety.LoadImageFile(Path.Combine(folder, "missing.bmp")));

            // Points (1, 1) and (4, 5) differ by 3 and 4, so the distance is 5 and Power is its
            // square, 25.
            Assert.Equal(5.0, Variety.Distance(new Point(1, 1), new Point(4, 5)));
            Assert.Equal(25.0, Variety.Power(new Point(1, 1), new Point(4, 5)));
        }

        /// <summary>
        /// Joins two byte arrays into a new one, a followed by b.
        /// </summary>
        private static byte[] Concat(byte[] a, byte[] b)
        {
            byte[] all = new byte[a.Length + b.Length];
            a.CopyTo(all, 0);
            b.CopyTo(all, a.Length);
            return all;
        }

        [Fact]
        public void GraphOpacitySetupReportsLiveAndCancelRestores()
        {
            Assert.Equal(new DaldeRex.Range(0, 100), GraphOpacitySetup.graphOpacityRange);
            int opacity = 40;
            // The callback writes into the local variable, so each change the dialog reports shows
            // up in opacity at once.
            using (GraphOpacitySetup setup = new GraphOpacitySetup(opacity, v => opacity = v))
            {
                setup.Show();
                TrackBar track = Get<TrackBar>(setup, "trkOpacity");
                NumericUpDown number = Get<NumericUpDown>(setup, "numOpacity");
                Assert.Equal(40, track.Value);
                // Moving either control reports the value through the callback and moves the other
                // control to match.
                track.Value = 70;
                Assert.Equal(70, opacity);
                Assert.Equal(70m, number.Value);
                number.Value = 20;
                Assert.Equal(20, opacity);
                Assert.Equal(20, track.Value);
                // Cancel sends the starting value 40 back through the callback and closes with
                // DialogResult.Cancel.
                Handle(setup, "btnCancel_Click");
                Assert.Equal(40, opacity);
                Assert.Equal(DialogResult.Cancel, setup.DialogResult);
            }
            // Starts from the restored 40. OK keeps the last reported value, 90.
            using (GraphOpacitySetup setup = new GraphOpacitySetup(opacity, v => opacity = v))
            {
                setup.Show();
                Get<TrackBar>(setup, "trkOpacity").Value = 90;
                Handle(setup, "btnOk_Click");
                Assert.Equal(90, opacity);
                Assert.Equal(DialogResult.OK, setup.DialogResult);
            }
        }

        [Fact]
        public void AoiColorSetupAppliesAndSavesOrCancels()
        {
            // A copy is kept because the list is changed in place, and the finally block needs the
            // original colours to put back.
            Color[] before = (Color[])AoiColorSetup.AoiColorList.Clone();
            Assert.Equal(4, before.Length);
            try
            {
                using (AoiColorSetup setup = new AoiColorSetup())
                {
                    setup.Show();
                    Button[] buttons = Get<Button[]>(setup, "btnAoiColors");
                    Assert.Equal(before[1], buttons[1].BackColor);
                    // Only the button changes here. Cancel must leave the static list as it was.
                    buttons[1].BackColor = Color.Orange;
                    Handle(setup, "btnCancel_Click");
                    Assert.Equal(before[1], AoiColorSetup.AoiColorList[1]);
                }
                using (AoiColorSetup setup = new AoiColorSetup())
                {
                    setup.Show();
                    Get<Button[]>(setup, "btnAoiColors")[1].BackColor = Color.Orange;
                    // OK copies the button colours into the static list and writes
                    // AoiColorConfig.xml beside the executable. Index 1 is stored as Aoi2Color and
                    // index 0 as Aoi1Color, both as ARGB integers.
                    Handle(setup, "btnOk_Click");
                    Assert.Equal(Color.Orange, AoiColorSetup.AoiColorList[1]);
                    AoiColorConfig saved = (AoiColorConfig)General.LoadConfig(
                        General.CombineExecutingPathAndFileName("AoiColorConfig.xml"), typeof(AoiColorConfig));
                    Assert.Equal(Color.Orange.ToArgb(), saved.Aoi2Color);
                    Assert.Equal(before[0].ToArgb(), saved.Aoi1Color);
                }
            }
            finally
            {
                // Puts back the colours and removes the config, so later tests see the colours
                // from before this one.
                before.CopyTo(AoiColorSetup.AoiColorList, 0);
                File.Delete(General.CombineExecutingPathAndFileName("AoiColorConfig.xml"));
            }
        }

        [Fact]
        public void ImageDisplay3DRunsWithoutASurfaceAndDrawsToABitmap()
        {
            using (Form form = new Form())
            {
                ImageDisplay3D display = new ImageDisplay3D { Size = new Size(120, 80) };
                form.Controls.Add(display);
                form.Show();
                // Pumps pending messages so the control's start-up work runs before IsInitialized
                // is read.
                System.Windows.Forms.Application.DoEvents();
                Assert.False(display.IsInitialized);
                // Even with IsInitialized false, Draw2Bitmap returns a bitmap the size of the
                // control.
                using (Bitmap bitmap = display.Draw2Bitmap())
                {
                    Assert.Equal(new Size(120, 80), bitmap.Size);
                }
            }
            // the graphics' HDC was released: nothing is left busy for the finalizer
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
    }
}
