using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Caldafen.Application;
using Caldafen.Image;
using DaldeRex;
using Xunit;

namespace Caldafen.Tests
{
    /// <summary>
    /// The UltrasonicMicroscope window, started as the program starts it and driven through its own handlers.
    /// </summary>
    public class UltrasonicMicroscopeTests : IDisposable
    {
        private const BindingFlags any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        private readonly TestWindows.Dialogs dialogs = new TestWindows.Dialogs();
        private readonly UltrasonicMicroscope form;

        public UltrasonicMicroscopeTests()
        {
            dialogs.OnDialog = f =>
            {
                // Any other dialog fails this assert. Dialogs records that error and throws it at
                // Dispose.
                Assert.IsType<AboutVersion>(f);
                dialogs.Messages.Add("AboutVersion");
                f.Close();
            };
            form = (UltrasonicMicroscope)Program.CreateWindow(new[] { "UltrasonicMicroscope" });
            form.Show();
            // Twenty rows keep a Trace Z short. Beam images are 256 × 20 unless a test changes
            // this.
            Get<ComboBox>("cmbWidthReso").SelectedIndex = 0;        // 256 pixels
            Set("numHeightReso", 20);
        }

        public void Dispose()
        {
            // The form is closed only if it is still open, because itmExit may already have
            // disposed it.
            if (!form.IsDisposed)
            {
                form.Close();
            }
            dialogs.Dispose();
            form.Dispose();
        }

        private T Get<T>(string name) => (T)form.GetType().GetField(name, any).GetValue(form);

        private object Call(string name, params object[] args) => form.GetType().GetMethod(name, any).Invoke(form, args);

        private void Set(string name, decimal value) => Get<NumericUpDown>(name).Value = value;

        private void Check(string name, bool value)
        {
            Get<CheckBox>(name).Checked = value;
            // Setting Checked doesn't raise Click, so the window's _Click handler is called by
            // hand when it has one.
            form.GetType().GetMethod(name + "_Click", any)?.Invoke(form, new object[] { form, EventArgs.Empty });
        }

        /// <summary>
        /// Computations can take long, so the wait allows up to 300 s, and the assert fails the
        /// test on a timeout.
        /// </summary>
        private static void PumpUntil(Func<bool> done, int seconds = 300)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < end)
            {
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            Assert.True(done());
        }

        /// <summary>
        /// Exec. Z at z: the read-outs Peak Height, Beam Radius and Power Density Ratio.
        /// </summary>
        private double[] ExecZ(decimal z)
        {
            Set("numZ", z);
            var exec = Get<Button>("btnExecZ");
            exec.PerformClick();
            Assert.Equal("Stop", exec.Text);
            PumpUntil(() => exec.Text == "&Exec. Z");
            Assert.True(Get<Button>("btnTraceZ").Enabled);
            return new[] { "txtPeakHeight", "txtBeamRadius", "txtPowerDensityRatio" }
                .Select(n => Get<TextBox>(n).Text).Select(t => t.Length == 0 ? double.NaN : double.Parse(t)).ToArray();
        }

        private static double Brightness(Bitmap bmp) =>
            Enumerable.Range(0, bmp.Width).Sum(x => Enumerable.Range(0, bmp.Height).Sum(y => (double)bmp.GetPixel(x, y).G));

        [Fact]
        public void ExecZOfAFlatTransducerGivesItsOwnSonicAtZ0AndFollowsTheCriticalAngle()
        {
            // At z = 0 the sonic is the transducer's: height 100 %, radius D/2 (2400 um), density 100^2/10000.
            double[] atZero = ExecZ(0);
            Assert.Equal(100.0, atZero[0], 6);
            // The radius may read up to 6000 / 256 = 23.4375 below 1200.
            Assert.InRange(atZero[1], 1200 - 6000 / 256.0, 1200);
            Assert.Equal(1.0, atZero[2], 6);

            // Past Z1 into medium 2 the beam keeps a finite height and width.
            double[] inMedium2 = ExecZ(3200);
            Assert.All(inMedium2, v => Assert.True(v > 0));

            // No critical angle when medium 2 is slower: the job is refused with its message and the window is ready again.
            Set("numLambda2", 10);
            double[] refused = ExecZ(1000);
            // Contains is used because other messages may follow the refusal.
            Assert.Contains("0:Critical angle is out of range.", dialogs.Messages);
            Assert.True(double.IsNaN(refused[0]));
        }

        [Fact]
        public void ExecZOfACurvedTransducerPeaksAtItsFocusWithASmallerBeamForAShorterWave()
        {
            // D 586 um at 6.3 deg: focus at 293 / tan 6.3 = 2650 um; a slow medium 2 keeps the critical angle small.
            Set("numD", 586);
            Set("numFullWidth", 1500);
            Set("numLambda2", 1000);
            Check("chkSolidAngle", true);
            Set("numSolidAngle", 6.3m);

            // Numerical integration of the surface, propagated by the angular spectrum.
            Check("chkNumericalIntegForTransducer", true);
            // Kept to be compared, within 5 %, with the fully numerical result below.
            double[] focusByAngularSpectrum = ExecZ(2650);

            // Numerical integration of the surface and of the propagation.
            Check("chkNumericalIntegraltion", true);
            Assert.False(Get<CheckBox>("chkNumericalIntegForTransducer").Visible);
            double[] near = ExecZ(1000);
            double[] focus = ExecZ(2650);
            // At the focus, the peak is more than twice as high and the beam less than half as
            // wide as at 1000 um.
            Assert.True(focus[0] > 2 * near[0]);
            Assert.True(focus[1] < near[1] / 2);
            Assert.InRange(focusByAngularSpectrum[0], focus[0] * 0.95, focus[0] * 1.05);

            Set("numLambda1", 7.5m);
            double[] shortWave = ExecZ(2650);
            Assert.True(shortWave[0] > focus[0]);
            Assert.True(shortWave[1] < focus[1]);
        }

        [Fact]
        public void TheAngularSpectrumSumAndTheNumericalIntegrationMakeTheSameCurvedTransducer()
        {
            // D 150 um at 45 deg: a few rings of depth, each propagated by the angular spectrum and summed.
            Set("numD", 150);
            Set("numFullWidth", 1500);
            Set("numZ1", 1000);
            Check("chkSolidAngle", true);
            Set("numSolidAngle", 45);
            double sum = ExecZ(0)[0];
            Check("chkNumericalIntegForTransducer", true);
            double integrated = ExecZ(0)[0];
            Assert.InRange(sum, integrated * 0.95, integrated * 1.05);
            // The curved surface concentrates the sonic above the flat transducer's 100 %.
            Assert.True(sum > 100);
        }

        [Fact]
        public void TraceZFillsTheBeamImageThatTheViewTonesAndStopStops()
        {
            Set("numD", 1200);
            var trace = Get<Button>("btnTraceZ");
            trace.PerformClick();
            Assert.Equal("Stop", trace.Text);
            Assert.False(Get<Button>("btnExecZ").Enabled);
            PumpUntil(() => trace.Text == "&Trace Z");

            // Every row of the beam holds the profile at its depth; the last z is Z1 + Z2.
            SimpleImage beam = Get<SimpleImage>("beam");
            // Width 256 comes from index 0 of cmbWidthReso. The 20 rows come from numHeightReso.
            Assert.Equal(new Size(256, 20), beam.PixelSize);
            for (int y = 0; y < 20; y++)
            {
                Assert.True(beam.Data.Skip(y * 256).Take(256).Max() > 50);
            }
            // The trace leaves numZ at its last depth, Z1 + Z2 = 3300.
            Assert.Equal(3300m, Get<NumericUpDown>("numZ").Value);
            Assert.NotEmpty(Get<TextBox>("txtBeamRadius").Text);

            // The view tones between the thresholds and shows the beam and the profile as the boxes say.
            double full = Brightness((Bitmap)Call("MakeBeam"));
            Set("numUpperThreshold", 50);
            // A lower upper threshold turns more of the beam to full brightness.
            double bright = Brightness((Bitmap)Call("MakeBeam"));
            Assert.True(bright > full);
            Check("chkShowSonicBeam", false);
            double profileOnly = Brightness((Bitmap)Call("MakeBeam"));
            Assert.True(profileOnly > 0 && profileOnly < bright);
            Check("chkShowBeamProfile", false);
            Assert.Equal(0, Brightness((Bitmap)Call("MakeBeam")));

            // Beam Range rescales the beam radius of the traced sonic.
            string radius = Get<TextBox>("txtBeamRadius").Text;
            Set("numBeamRange", -20);
            Assert.True(double.Parse(Get<TextBox>("txtBeamRadius").Text) > double.Parse(radius));

            // Stop: the trace ends early and leaves the deeper rows empty.
            Set("numHeightReso", 400);
            trace.PerformClick();
            PumpUntil(() => Get<ProgressBar>("prgProgress").Value >= 2);
            trace.PerformClick();
            Assert.Equal("&Trace Z", trace.Text);
            // Gives the worker time to finish its current row. Row 399 starts at 399 × 256 and
            // must stay empty.
            System.Threading.Thread.Sleep(500);
            System.Windows.Forms.Application.DoEvents();
            Assert.Equal(0, Get<SimpleImage>("beam").Data.Skip(399 * 256).Max());
        }

        [Fact]
        public void TheDiagramSetsZAndTheMenusCopyHelpAndExit()
        {
            // A click at the diagram's bottom sets Z to Z1 + Z2, at its top to 0.
            var field = Get<PictureBox>("picSonicField");
            // y = ClientSize.Height is the diagram's bottom, which maps to Z1 + Z2.
            Call("picSonicField_MouseDown", field, new MouseEventArgs(MouseButtons.Left, 1, 10, field.ClientSize.Height, 0));
            Assert.Equal(3300m, Get<NumericUpDown>("numZ").Value);
            Call("picSonicField_MouseDown", field, new MouseEventArgs(MouseButtons.Left, 1, 10, 0, 0));
            Assert.Equal(0m, Get<NumericUpDown>("numZ").Value);

            // Copy Profile: one line a pixel; Copy Image: the beam view.
            ExecZ(0);
            Call("itmCopyProfileToClipboard_Click", form, EventArgs.Empty);
            string[] lines = Clipboard.GetText().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            // One line per pixel of the 256-pixel width. At z = 0 the peak is 100, as in the
            // flat-transducer test.
            Assert.Equal(256, lines.Length);
            Assert.Equal(100.0, lines.Select(double.Parse).Max(), 6);
            Call("itmCopyImageToClipboard_Click", form, EventArgs.Empty);

            Call("itmViewHelp_Click", form, EventArgs.Empty);
            Assert.StartsWith("1017:Failed to open the help file:", dialogs.Messages.Last());
            Call("itmAboutVersion_Click", form, EventArgs.Empty);
            Assert.Equal("AboutVersion", dialogs.Messages.Last());
            Call("itmExit_Click", form, EventArgs.Empty);
            // Exit may dispose the window or only hide it.
            Assert.True(form.IsDisposed || !form.Visible);
        }
    }
}
