/*
 * Tests three colour-scale controls, ColorMapBar, LutBar and PhaseBar, each placed on one shown
 * 600x600 form. They are driven through properties, typed values and simulated mouse events sent
 * to their handlers, and observed through their change events. Thresholds are kept in percent of
 * the limits for the first two and in degrees for PhaseBar. The events report them in intensity
 * units or radians. ColorMapBar and PhaseBar write a config file beside the executable on
 * Terminate and read it back on Initialize, and Dispose deletes both files.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Caldafen.Image;
using DaldeRex;
using Xunit;
using static Caldafen.Tests.TestWindows;

namespace Caldafen.Tests
{
    /// <summary>
    /// ColorMapBar, LutBar and PhaseBar (Caldafen.Image), driven through their own handlers.
    /// </summary>
    public class ColorBarTests : IDisposable
    {
        /// <summary>
        /// Shown in the constructor, so the controls added later are placed on a visible form.
        /// </summary>
        private readonly Form form = new Form { ClientSize = new Size(600, 600) };

        public ColorBarTests()
        {
            form.Show();
        }

        public void Dispose()
        {
            form.Dispose();
            DeleteConfigs("ColormapBarConfig.xml", "PhaseBarConfig.xml");
        }

        /// <summary>
        /// Sizes the control, adds it to the form and pumps messages before returning it.
        /// </summary>
        private T Add<T>(T control, Size size) where T : Control
        {
            control.Size = size;
            form.Controls.Add(control);
            System.Windows.Forms.Application.DoEvents();
            return control;
        }

        /// <summary>100x100 image of the values 0..9999.</summary>
        private static SimpleImage Ramp()
        {
            double[] data = new double[100 * 100];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = i;
            }
            return new SimpleImage(data, new Size(100, 100));
        }

        [Fact]
        public void ColorMapBarAutoTypedDraggedAndItsConfig()
        {
            // The old config is deleted first, so the bar starts without saved settings.
            string configPath = General.CombineExecutingPathAndFileName("ColormapBarConfig.xml");
            File.Delete(configPath);
            ColorMapBar bar = Add(new ColorMapBar(), new Size(100, 500));
            bar.Initialize(null);
            Color[] table = null;
            RangeD reported = default;
            // Keeps the last colour table and intensity thresholds the bar reported.
            bar.OnColorMapBarChanged += (c, t, a) => { table = c; reported = t; };

            // Auto: limits are the image's min/max, thresholds the 5 % and 95 % points.
            bar.SourceImage = Ramp();
            bar.IsAutoEnhancement = true;
            Assert.Equal(new RangeD(0, 9999), bar.Limits);
            // With auto enhancement the thresholds are 5 % and 95 % of the limits 0..9999,
            // reported as about 500 and 9500.
            Assert.Equal(5.0, bar.Thresholds.Lower, 0);
            Assert.Equal(95.0, bar.Thresholds.Upper, 0);
            Assert.Equal(500.0, reported.Lower, 40.0);   // within a histogram bin
            Assert.Equal(9500.0, reported.Upper, 40.0);

            // Typed values (manual): the event reports thresholds in intensity units.
            bar.IsAutoEnhancement = false;
            NumericUpDown lowerThreshold = Get<NumericUpDown>(bar, "numLowerThreshold");
            NumericUpDown upperThreshold = Get<NumericUpDown>(bar, "numUpperThreshold");
            NumericUpDown upperLimit = Get<NumericUpDown>(bar, "numUpperLimit");
            NumericUpDown lowerLimit = Get<NumericUpDown>(bar, "numLowerLimit");
            upperThreshold.Value = 50;
            lowerThreshold.Value = 10;
            // 10 % and 50 % of the limits 0..9999 give 999.9 and 4999.5.
            Assert.Equal(999.9, reported.Lower, 6);
            Assert.Equal(4999.5, reported.Upper, 6);
            // With the limits 0..2000 the same percentages give 200 and 1000.
            upperLimit.Value = 2000;
            Assert.Equal(200.0, reported.Lower, 6);
            Assert.Equal(1000.0, reported.Upper, 6);
            // an upper threshold typed below the lower one is kept one increment above it
            upperThreshold.Value = 5;
            Assert.Equal(10.01, bar.Thresholds.Upper, 6);
            // an upper limit typed below the lower one is kept one increment above it
            lowerLimit.Value = 500;
            upperLimit.Value = 100;
            Assert.Equal(500 + (double)upperLimit.Increment, bar.Limits.Upper);

            // Dragging: the top fifth of the coloured part moves the upper threshold, the middle moves both.
            bar.Limits = new RangeD(0, 1000);
            bar.Thresholds = new RangeD(20, 60);
            PictureBox pic = Get<PictureBox>(bar, "picColorMapBar");
            // y turns a percentage t into a picture row: 0 % is the bottom row h and 100 % is row
            // 0.
            int h = pic.Height - 1;
            Func<double, int> y = t => (int)Math.Round(h - t * h / 100.0);
            // The span 20..60 has its top fifth at 52..60, so a press at 59 takes the upper
            // threshold alone to 80.
            Handle(bar, "picColorMapBar_MouseDown", At(5, y(59)));
            Handle(bar, "picColorMapBar_MouseUp", At(5, y(80)));
            Assert.Equal(80.0, bar.Thresholds.Upper, 0);
            // The span is now 20..80 and 50 is inside its middle. A move of +10 shifts both ends,
            // to 30..90, and the reported lower value is 30 % of 1000, which is 300.
            Handle(bar, "picColorMapBar_MouseDown", At(5, y(50)));
            Handle(bar, "picColorMapBar_MouseMove", At(5, y(60)));
            Handle(bar, "picColorMapBar_MouseUp", At(5, y(60)));
            Assert.Equal(30.0, bar.Thresholds.Lower, 0);
            Assert.Equal(90.0, bar.Thresholds.Upper, 0);
            Assert.Equal(300.0, reported.Lower, 0);

            // Colour maps and gamma.
            Get<ComboBox>(bar, "cmbColorMap").SelectedIndex = (int)ColorMapType.colors8;
            Assert.Equal(Color.Purple.ToArgb(), table[0].ToArgb());
            Assert.Equal(Color.LightPink.ToArgb(), table[255].ToArgb());
            Color[] gray = ColorMapBar.MakeColorTable(ColorMapType.gray);
            Assert.Equal(Color.Black.ToArgb(), gray[0].ToArgb());
            Assert.Equal(Color.White.ToArgb(), gray[255].ToArgb());
            Assert.Equal(Color.Lime.ToArgb(), ColorMapBar.MakeColorTable(ColorMapType.gradation)[128].ToArgb());
            // Consistent with a gamma of 2 applying the exponent 1/2: (64/255)^0.5 ≈ 0.50, which
            // is entry 128 of the linear table.
            Assert.Equal(gray[128], ColorMapBar.MakeColorTable(ColorMapType.gray, 2.0)[64]);
            bar.Gamma = 2.0;
            // Setting Gamma raises the event again with the gamma-corrected table.
            Assert.Equal(ColorMapBar.MakeColorTable(ColorMapType.colors8, 2.0), table);

            // The colour map and alpha are saved and come back in a new bar.
            Get<TrackBar>(bar, "trkAlpha").Value = Get<TrackBar>(bar, "trkAlpha").Minimum;
            // Terminate writes the config, and a new bar reads back the map colors8 and alpha 0.
            bar.Terminate();
            Assert.True(File.Exists(configPath));
            ColorMapBar again = Add(new ColorMapBar(), new Size(100, 500));
            again.Initialize(null);
            Assert.Equal(ColorMapType.colors8, again.ColorMap);
            Assert.Equal(0.0, again.Alpha, 0);
        }

        [Fact]
        public void LutBarLimitsThresholdsAndDragging()
        {
            LutBar bar = Add(new LutBar(), new Size(100, 400));
            RangeD reported = default;
            bar.OnLutBarChanged += t => reported = t;

            // The thresholds 10 and 90 percent of 0..1000 are reported as 100 and 900.
            bar.Limits = new RangeD(0, 1000);
            bar.Thresholds = new RangeD(10, 90);
            Assert.Equal(new RangeD(100, 900), reported);
            Assert.Equal(reported, bar.IntensityThresholds);

            // typed thresholds keep their order
            NumericUpDown upper = Get<NumericUpDown>(bar, "numUpperThreshold");
            // 5 is below the lower 10, so the upper threshold goes to 10 plus the control's
            // increment.
            upper.Value = 5;
            Assert.Equal(10 + (double)upper.Increment, bar.Thresholds.Upper, 6);

            // a limit is edited by a double click, the value, and a second double click
            TextBox upperLimit = Get<TextBox>(bar, "txtUpperLimit");
            // The first double click unlocks the box. The second commits the typed 500 as the
            // upper limit and locks it again.
            Handle(bar, "txtUpperLimit_DoubleClick");
            Assert.False(upperLimit.ReadOnly);
            upperLimit.Text = "500";
            Handle(bar, "txtUpperLimit_DoubleClick");
            Assert.True(upperLimit.ReadOnly);
            Assert.Equal(new RangeD(0, 500), bar.Limits);

            // dragging the lower threshold from the bottom of the bar
            bar.Thresholds = new RangeD(20, 60);
            PictureBox pic = Get<PictureBox>(bar, "picLutBar");
            int h = pic.Height - 1;
            // A press on the bottom row (0 %) released at 40 % of the height moves the lower
            // threshold to 40. With the limits 0..500 it is reported as 200.
            Handle(bar, "picLutBar_MouseDown", At(5, h));
            Handle(bar, "picLutBar_MouseUp", At(5, (int)Math.Round(h - 0.4 * h)));
            Assert.Equal(40.0, bar.Thresholds.Lower, 0);
            Assert.Equal(200.0, reported.Lower, 2.0);
        }

        [Fact]
        public void PhaseBarWrapsRoundAndKeepsItsConfig()
        {
            string configPath = General.CombineExecutingPathAndFileName("PhaseBarConfig.xml");
            File.Delete(configPath);
            PhaseBar bar = Add(new PhaseBar(), new Size(460, 200));
            bar.Initialize();
            Color[] table = null;
            RangeD reported = default;
            bar.OnPhaseBarChanged += (c, t, a) => { table = c; reported = t; };
            // The bar is expected to be enabled once it has a source image.
            bar.SourceImage = Ramp();
            Assert.True(bar.Enabled);

            // phases 0..360 are reported as -pi..pi
            bar.Thresholds = new RangeD(90, 270);
            Assert.Equal(-Math.PI / 2, reported.Lower, 6);
            Assert.Equal(Math.PI / 2, reported.Upper, 6);

            // dragging between the thresholds moves both, wrapping round 360 to 0
            bar.Thresholds = new RangeD(300, 350);
            PictureBox pic = Get<PictureBox>(bar, "picPhaseBar");
            // Degrees per pixel over the drawn scale, which the expected value places after 10
            // pixels on the left and 45 on the right.
            double perPixel = 360.0 / (pic.Width - 10 - 45 - 1);
            // Pressing at 325°, between the thresholds, then moving 40° shifts both of them.
            int x0 = 10 + (int)Math.Round(325 / perPixel);
            int dx = (int)Math.Round(40 / perPixel);
            Handle(bar, "picPhaseBar_MouseDown", At(x0, 20));
            Handle(bar, "picPhaseBar_MouseUp", At(x0 + dx, 20));
            Assert.Equal(300 + dx * perPixel, bar.Thresholds.Lower, 1);
            // The upper end goes from 350 to about 390, which wraps to about 30. That leaves the
            // reported upper value below the lower one.
            Assert.Equal(350 + dx * perPixel - 360, bar.Thresholds.Upper, 1);
            Assert.True(reported.Upper < reported.Lower);

            // Stretch gives the full circle back
            Handle(bar, "btnStretch_Click");
            Assert.Equal(new RangeD(0, 360), bar.Thresholds);

            // colour maps: 4 colours in quarters; the map and alpha are saved
            bar.ColorMap = PhaseColorMapType.colors4;
            Assert.Equal(Color.Cyan.ToArgb(), PhaseBar.MakeColorTable(PhaseColorMapType.colors4)[0].ToArgb());
            Assert.Equal(Color.Red.ToArgb(), PhaseBar.MakeColorTable(PhaseColorMapType.colors4)[255].ToArgb());
            // In gradation3 the middle entry, 128, is red.
            Assert.Equal(Color.Red.ToArgb(), PhaseBar.MakeColorTable(PhaseColorMapType.gradation3)[128].ToArgb());
            // Setting the map raises the event with its table.
            bar.ColorMap = PhaseColorMapType.gradation7;
            Assert.Equal(PhaseBar.MakeColorTable(PhaseColorMapType.gradation7), table);
            // Terminate saves the config, and a new bar reads back gradation7 with alpha 100.
            bar.Terminate();
            PhaseBar again = Add(new PhaseBar(), new Size(460, 200));
            again.Initialize();
            Assert.Equal(PhaseColorMapType.gradation7, again.ColorMap);
            Assert.Equal(100.0, again.Alpha, 0);
        }
    }
}
