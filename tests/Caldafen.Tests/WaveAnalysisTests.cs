/*
 * Drives the WaveAnalysis window through reflection on its private fields, handlers and the
 * objects they hold, using the statically imported TestWindows helpers. The constructor builds
 * four noisy cosine AOI waves and writes them to a CSV. It then deletes the config file beside the
 * assembly so the window starts from its defaults, and opens the window on the CSV through
 * Program.CreateWindow. Tests read results from fields such as amps_, systemWaves and measInfo,
 * redraw the graph with MakeMeasBitmap and scan it for AOI colours. Setup dialogs are answered
 * through Answer, whose Dialogs instance rethrows any error an answer raised once the action ends.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Caldafen.Image;
using Caldafen.SignalProcess;
using DaldeRex;
using Xunit;
using static Caldafen.Tests.TestWindows;

namespace Caldafen.Tests
{
    /// <summary>
    /// WaveAnalysis (Caldafen.SignalProcess) driven through its own handlers, started as Program starts it from a CSV of 4 AOI columns:
    /// 1000 samples 10 ms apart (the default sampling), 100 lock-in periods of 100 ms;
    /// AOI i is 100 + 10 i + (5 + i) cos(2π t / 100 ms - 0.3 (i + 1)) with a noise of ±0.5.
    /// </summary>
    public class WaveAnalysisTests : IDisposable
    {
        /// <summary>
        /// A folder unique to this test instance, holding the AOI CSV and every file a test writes;
        /// Dispose deletes it recursively.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "h5-wa-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The config file the window keeps beside its assembly. It is deleted before and after
        /// each test so that a saved setting never carries into the next test.
        /// </summary>
        private readonly string configPath = Path.Combine(Path.GetDirectoryName(typeof(WaveAnalysis).Assembly.Location), "WaveAnalysisConfig.xml");
        /// <summary>
        /// The exact samples written to the CSV, kept so extents, cursor values and saved rows can
        /// be compared against them.
        /// </summary>
        private readonly double[][] waves = new double[4][];
        private WaveAnalysis form;

        public WaveAnalysisTests()
        {
            Directory.CreateDirectory(folder);
            File.Delete(configPath);
            // A fixed seed, so the noise and every value derived from it are the same on every
            // run.
            var noise = new Random(1);
            for (int i = 0; i < 4; i++)
            {
                // Sample n lies at t = 10n ms, so n/10 counts 100 ms periods. For AOI1 (i = 0)
                // this gives 100 + 5 cos(2π n/10 - 0.3) plus noise in [-0.5, 0.5), roughly 94.5 to
                // 105.5.
                waves[i] = Enumerable.Range(0, 1000).Select(n => 100 + 10 * i + (5 + i) * Math.Cos(2 * Math.PI * n / 10.0 - 0.3 * (i + 1)) + noise.NextDouble() - 0.5).ToArray();
            }
            string csv = Path.Combine(folder, "aoi.csv");
            // One row per sample and one column per AOI, with no header. The "R" format writes
            // each double so that it parses back to the same value, which the CSV save test relies
            // on.
            File.WriteAllLines(csv, Enumerable.Range(0, 1000).Select(n => string.Join(",", waves.Select(w => w[n].ToString("R")))));
            form = Open(csv);
        }

        public void Dispose()
        {
            form.Dispose();
            // Deleted again because closing the window writes it, as the last test asserts.
            File.Delete(configPath);
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Show also pumps the message queue once, so the window's first layout and drawing have
        /// run before a test reads anything.
        /// </summary>
        private static WaveAnalysis Open(string csv) => Show((WaveAnalysis)Caldafen.Application.Program.CreateWindow(new[] { "WaveAnalysis", csv }));

        #region Helpers
        /// <summary>
        /// TestWindows.Get searches WaveAnalysis and then its base classes for the field.
        /// </summary>
        private T Get<T>(string name) => TestWindows.Get<T>(form, name);

        /// <summary>
        /// Held as object and reached only through Prop and Call, by member name.
        /// </summary>
        private object Meas => Get<object>("measInfo");

        private object Drive => Get<object>("driveWaveInfo");

        /// <summary>
        /// The window's live config object, so setting a property here affects the next drawing.
        /// </summary>
        private WaveAnalysisConfig Config => Get<WaveAnalysisConfig>("config");

        /// <summary>
        /// Runs the window's handler with the window as the sender and empty event arguments.
        /// </summary>
        private void Click(string handler) => Handle(form, handler);

        private void Mouse(string handler, int x, int y) => Handle(form, handler, At(x, y));

        /// <summary>
        /// Draws the graph for the picture box's current size, then reads back the bitmap field the
        /// drawing filled.
        /// </summary>
        private Bitmap MeasBitmap()
        {
            Call(form, "MakeMeasBitmap", Get<PictureBox>("picMeasGraph").Size);
            return Get<Bitmap>("measBitmap");
        }

        /// <summary>
        /// The plotting rectangle the window computes for a picture box of this size, used to bound
        /// the colour scans and the mouse positions.
        /// </summary>
        private Rectangle GraphArea => (Rectangle)Call(form, "GetGraphArea", Get<PictureBox>("picMeasGraph").Size);

        /// <summary>
        /// Scans the pixels strictly inside the rectangle, skipping its top row and left column,
        /// for an exact ARGB match. Tests that use it first set GraphOpacity to 100.
        /// </summary>
        private static bool Shows(Bitmap bitmap, Rectangle area, Color color)
        {
            for (int y = area.Top + 1; y < area.Bottom; y++)
            {
                for (int x = area.Left + 1; x < area.Right; x++)
                {
                    if (bitmap.GetPixel(x, y).ToArgb() == color.ToArgb())
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

        [Fact]
        public void StartsFromTheCsvAndDrawsRawAmpAndPhaseAndSystemWaves()
        {
            // the host's lock-in: amplitude and phase of each AOI at the lock-in period
            double[] amps = Get<double[]>("amps_"), phases = Get<double[]>("phases_");
            for (int i = 0; i < 4; i++)
            {
                // Within 0.05 of 5 + i for the amplitude and 0.01 rad of 0.3(i + 1) for the phase;
                // the 100 periods average out the ±0.5 noise.
                Assert.InRange(amps[i], 5 + i - 0.05, 5 + i + 0.05);
                Assert.InRange(phases[i], 0.3 * (i + 1) - 0.01, 0.3 * (i + 1) + 0.01);
            }
            Config.GraphOpacity = 100;
            Color[] colors = AoiColorSetup.AoiColorList;
            Rectangle area = GraphArea;
            // Each of the four AOI colours must appear in a fresh drawing of the raw graph.
            Assert.All(colors.Take(4), c => Assert.True(Shows(MeasBitmap(), area, c)));

            // Amp&Phase alone: a mark per period of each AOI, from its average - amp to + amp at t = (phase + π) T / 2π
            Get<CheckBox>("chkRaw").Checked = false;
            // Setting Checked doesn't call the _Click handler, so the test calls it after each
            // change, as a user's click would do both.
            Click("chkRaw_Click");
            Get<CheckBox>("chkAmpAndPhase").Checked = true;
            Click("chkAmpAndPhase_Click");
            Assert.Equal(Color.DarkGray, Get<CheckBox>("chkRaw").BackColor);
            Bitmap bitmap = MeasBitmap();
            // AOI1's mark in the period that starts at 0.5 s: 0.5 + (0.3 + π) × 0.1 / 2π ≈ 0.5548
            // s, mapped to a pixel column.
            int x = ((DblToIntMap)Prop(Meas, "TimeToViewX")).XToF(0.5 + (0.3 + Math.PI) * 0.1 / (2 * Math.PI));
            // get_Item(0) is AOI1's value-to-pixel map; 102.5 lies between 95 and 105, so its row
            // is on the vertical mark.
            int y = ((DblToIntMap)Call(Meas, "get_Item", 0)).XToF(102.5);
            Assert.Equal(colors[0].ToArgb(), bitmap.GetPixel(x, y).ToArgb());
            // Three pixels to the right is black background, so the mark is a thin vertical line.
            Assert.Equal(Color.Black.ToArgb(), bitmap.GetPixel(x + 3, y).ToArgb());

            // System: the waves deconvolved by the linked drive waves, folded into one lock-in period
            Get<CheckBox>("chkAmpAndPhase").Checked = false;
            Get<CheckBox>("chkSystem").Checked = true;
            // One lock-in period of 100 ms at 10 ms sampling: 11 points, from 0 to 100 ms with
            // both ends included.
            Assert.All(Get<double[][]>("foldedSystemWaves"), w => Assert.Equal(11, w.Length));
            // Only the colours of AOI2 to AOI4 are checked in the System view.
            Assert.All(colors.Skip(1).Take(3), c => Assert.True(Shows(MeasBitmap(), area, c)));
        }

        [Fact]
        public void SmoothSystemSetupPreviewsOnApplyAndCancelRestores()
        {
            // Copied, so later changes to the array can't alter this snapshot.
            double[] before = (double[])Get<double[][]>("systemWaves")[0].Clone();
            double[] preview = null;
            Answer(() => Click("btnSmoothSystemSetup_Click"), onDialog: dialog =>
            {
                TestWindows.Get<CheckBox>(dialog, "chkApplySmoothing").Checked = true;
                TestWindows.Get<NumericUpDown>(dialog, "numIntensity").Value = 20;
                Press(dialog, "btnApply");
                // Read while the dialog is still open, after Apply and before Cancel.
                preview = (double[])Get<double[][]>("systemWaves")[0].Clone();
                Press(dialog, "btnCancel");
            });
            Assert.NotEqual(before, preview);
            Assert.Equal(before, Get<double[][]>("systemWaves")[0]);
            // After Cancel, the wave and the config's smoothing flag are both back to their state
            // before the dialog.
            Assert.False(Config.SmoothingConfigListOfSystemWave[0].ApplySmoothing);

            // automatic intensity: Apply writes the intensity found back into the box; OK keeps the setting
            decimal found = 0;
            Answer(() => Click("btnSmoothSystemSetup_Click"), onDialog: dialog =>
            {
                TestWindows.Get<CheckBox>(dialog, "chkApplySmoothing").Checked = true;
                TestWindows.Get<CheckBox>(dialog, "chkAutoIntensity").Checked = true;
                Press(dialog, "btnApply");
                found = TestWindows.Get<NumericUpDown>(dialog, "numIntensity").Value;
                Press(dialog, "btnOk");
            });
            Assert.NotEqual(7m, found);
            // The automatic search wrote an intensity between 1 and 30 into the box.
            Assert.InRange((double)found, 1.0, 30.0);
            // OK stores both the smoothing flag and the automatic flag for AOI1's system wave.
            Assert.True(Config.SmoothingConfigListOfSystemWave[0].ApplySmoothing && Config.SmoothingConfigListOfSystemWave[0].AutoIntensity);
        }

        [Fact]
        public void AoiButtonsSelectAndTheMenuShowsOrHidesWaves()
        {
            Config.GraphOpacity = 100;
            Color[] colors = AoiColorSetup.AoiColorList;
            // A checked AOI button takes its AOI colour; the others keep the control colour.
            Get<RadioButton>("rdoAoi3").Checked = true;
            Assert.Equal(colors[2], Get<RadioButton>("rdoAoi3").BackColor);
            Assert.Equal(SystemColors.Control, Get<RadioButton>("rdoAoi1").BackColor);

            var menu = Get<ContextMenuStrip>("mnuAoiVisible");
            // Mono sets the source control on a right click, not on Show
            MethodInfo setSource = typeof(ContextMenuStrip).GetMethod("SetSourceControl", Any);
            // Makes AOI2 the menu's source control, so the menu's items are set up for AOI2.
            setSource.Invoke(menu, new object[] { Get<RadioButton>("rdoAoi2") });
            menu.Show(Get<RadioButton>("rdoAoi2"), Point.Empty);
            Assert.True(Get<ToolStripMenuItem>("itmAoiHide").Visible);
            Click("itmAoiHide_Click");
            menu.Close();
            Assert.Equal(Color.DarkGray, Get<RadioButton>("rdoAoi2").BackColor);
            // The hidden AOI2's colour no longer appears anywhere in the graph.
            Assert.False(Shows(MeasBitmap(), GraphArea, colors[1]));

            // on the selected AOI the menu only offers to hide the rest
            setSource.Invoke(menu, new object[] { Get<RadioButton>("rdoAoi3") });
            menu.Show(Get<RadioButton>("rdoAoi3"), Point.Empty);
            Assert.False(Get<ToolStripMenuItem>("itmAoiHide").Visible);
            Assert.True(Get<ToolStripMenuItem>("itmAoiHideRests").Visible);
            Click("itmAoiHideRests_Click");
            menu.Close();
            // Only AOI3, the selected AOI, stays visible, and AOI2 remains hidden.
            Assert.Equal(new[] { false, false, true, false }, (bool[])Prop(Meas, "VisibleList"));

            // a selected AOI is shown again
            Get<RadioButton>("rdoAoi1").Checked = true;
            // Selecting AOI1 shows it again without changing the other AOIs.
            Assert.Equal(new[] { true, false, true, false }, (bool[])Prop(Meas, "VisibleList"));
        }

        [Fact]
        public void AlignTileCenterAndTheVerticalScale()
        {
            Rectangle area = GraphArea;
            // Pixel rows of wave i's maximum and minimum through its value-to-pixel map, with the
            // maximum's row passed first.
            Func<int, Range> extent = i =>
            {
                var map = (DblToIntMap)Call(Meas, "get_Item", i);
                return new Range(map.XToF(waves[i].Max()), map.XToF(waves[i].Min()));
            };
            // Tile: each wave within its quarter of the graph, top to bottom
            Click("btnMeasAlignTile_Click");
            for (int i = 0; i < 4; i++)
            {
                // For example, for i = 1 on a 400-pixel area starting at row 20, both rows must
                // lie within 120 to 220.
                Assert.InRange(extent(i).Lower, area.Top + area.Height * i / 4, area.Top + area.Height * (i + 1) / 4);
                Assert.InRange(extent(i).Upper, area.Top + area.Height * i / 4, area.Top + area.Height * (i + 1) / 4);
            }
            // The scale bar shows the first AOI's division index.
            Assert.Equal(((int[])Prop(Meas, "VerticalDivisionIndexes"))[0], Get<TrackBar>("trkMeasVScale").Value);

            // Center: every wave around the middle at the least 1-2-5 V/div that holds it in the 8 divisions
            // (amplitudes 5..8: AOI4 needs 5 V/div)
            Click("btnMeasAlignCenter_Click");
            // The bar shows the selected AOI1's 2 V/div at index 3; index 4 is the next step, 5
            // V/div.
            Assert.Equal(3, Get<TrackBar>("trkMeasVScale").Value);
            // AOI4 spans about 2 × 8 + 1 = 17 units, more than 8 divisions × 2 = 16, so it needs 5
            // V/div. AOI3's 15 units fit within 16.
            Assert.Equal(new[] { 2.0, 2.0, 2.0, 5.0 }, (double[])Prop(Meas, "VerticalDivisionList"));
            for (int i = 0; i < 4; i++)
            {
                // Maximum in the top third and minimum in the bottom third, so each wave is
                // centred.
                Assert.InRange(extent(i).Lower, area.Top, area.Top + area.Height / 3);
                Assert.InRange(extent(i).Upper, area.Bottom - area.Height / 3, area.Bottom);
            }

            // one step coarser on the selected AOI, then on all
            Get<TrackBar>("trkMeasVScale").Value = 4;
            // Only the selected AOI1 moves from 2 to 5 V/div.
            Assert.Equal(new[] { 5.0, 2.0, 2.0, 5.0 }, (double[])Prop(Meas, "VerticalDivisionList"));
            Click("btnMeasVScaleApplyAll_Click");
            // Each AOI steps one scale coarser from its own setting: 2 becomes 5, and AOI4's 5
            // becomes 10.
            Assert.Equal(new[] { 5.0, 5.0, 5.0, 10.0 }, (double[])Prop(Meas, "VerticalDivisionList"));
        }

        [Fact]
        public void VerticalCursorsGoToPeakToPeak()
        {
            Get<CheckBox>("chkMeasShowVCursor").Checked = true;
            Assert.True(Get<NumericUpDown>("numMeasLowerCursor").Visible);
            Click("btnMeasPp_Click");
            // Peak-to-peak sets the two cursors to AOI1's exact minimum and maximum, compared as
            // decimals.
            Assert.Equal((decimal)waves[0].Min(), Get<NumericUpDown>("numMeasLowerCursor").Value);
            Assert.Equal((decimal)waves[0].Max(), Get<NumericUpDown>("numMeasUpperCursor").Value);

            // the upper cursor stops at the lower one
            Get<NumericUpDown>("numMeasUpperCursor").Value = 90;
            // 90 is below the lower cursor (about 94.5), so the upper cursor is clamped to the
            // lower one.
            Assert.Equal(Get<NumericUpDown>("numMeasLowerCursor").Value, Get<NumericUpDown>("numMeasUpperCursor").Value);

            // folded: the peaks of the mean period
            Get<RadioButton>("rdoMeasFolding").Checked = true;
            Click("btnMeasPp_Click");
            double[] folded = ((double[][])Call(Meas, "GetFoldedWaves"))[0];
            Assert.Equal(11, folded.Length);
            Assert.Equal((decimal)folded.Min(), Get<NumericUpDown>("numMeasLowerCursor").Value);
            Assert.Equal((decimal)folded.Max(), Get<NumericUpDown>("numMeasUpperCursor").Value);
        }

        [Fact]
        public void SamplingSetupSetsPeriodOrRateAndLockInPeriodOrRate()
        {
            SamplingConfig1_0_0 seen = null;
            // Messages are answered Yes, so the change is confirmed when OK is pressed.
            List<string> messages = Answer(() => Click("btnSamplingSetup_Click"), onDialog: dialog =>
            {
                // rate 50 Hz: period 20 ms; lock-in rate 4 Hz: 250 ms, rounded to 13 samples
                TestWindows.Get<ComboBox>(dialog, "cmbSamplingValueType").SelectedIndex = 1;
                Assert.True(TestWindows.Get<NumericUpDown>(dialog, "numSamplingRate").Visible);
                TestWindows.Get<NumericUpDown>(dialog, "numSamplingRate").Value = 50;
                // 50 Hz gives 1000 / 50 = 20 ms.
                Assert.Equal(20m, TestWindows.Get<NumericUpDown>(dialog, "numSamplingPeriod").Value);
                // the lock-in period's limits follow it: 4 samples up to the 1000 measured frames
                Assert.Equal(0.08m, TestWindows.Get<NumericUpDown>(dialog, "numLockInPeriod").Minimum);
                Assert.Equal(20m, TestWindows.Get<NumericUpDown>(dialog, "numLockInPeriod").Maximum);
                TestWindows.Get<ComboBox>(dialog, "cmbLockInValueType").SelectedIndex = 1;
                TestWindows.Get<NumericUpDown>(dialog, "numLockInRate").Value = 4;
                // 250 ms / 20 ms = 12.5, rounded to 13 samples, which is 260 ms.
                Assert.Equal(0.26m, TestWindows.Get<NumericUpDown>(dialog, "numLockInPeriod").Value);
                // the lock-in period box is rounded to the sampling period too
                TestWindows.Get<NumericUpDown>(dialog, "numLockInPeriod").Value = 0.15m;
                // 150 ms / 20 ms = 7.5, rounded to 8 samples, which is 160 ms; the rate follows as
                // 1 / 0.16 s = 6.25 Hz.
                Assert.Equal(0.16m, TestWindows.Get<NumericUpDown>(dialog, "numLockInPeriod").Value);
                Assert.Equal(6.25m, TestWindows.Get<NumericUpDown>(dialog, "numLockInRate").Value);
                Press(dialog, "btnOk");
            }, messageResult: DialogResult.Yes).Messages;
            // Exactly one message box opened, and it was answered Yes.
            Assert.Single(messages);
            seen = (SamplingConfig1_0_0)Call(Meas, "GetMeasSamplingConfig");
            Assert.Equal(0.02, seen.SamplingPeriod, 9);
            Assert.Equal(0.16, seen.LockInPeriod, 9);
            // 160 ms / 20 ms = 8 samples, so 9 folded points; the drive waves are rebuilt to the
            // same length.
            Assert.Equal(9, ((double[][])Call(Meas, "GetFoldedWaves"))[0].Length);
            Assert.All((double[][])Prop(Drive, "Waves"), w => Assert.Equal(9, w.Length));
            // After the sampling change, the system smoothing setup button is disabled.
            Assert.False(Get<Button>("btnSmoothSystemSetup").Enabled);

            // answered No, nothing changes
            Answer(() => Click("btnSamplingSetup_Click"), onDialog: dialog =>
            {
                TestWindows.Get<NumericUpDown>(dialog, "numSamplingPeriod").Value = 10;
                Press(dialog, "btnOk");
            }, messageResult: DialogResult.No);
            // Answered No, the sampling period stays at 20 ms.
            Assert.Equal(0.02, ((SamplingConfig1_0_0)Call(Meas, "GetMeasSamplingConfig")).SamplingPeriod, 9);
        }

        [Fact]
        public void FoldingShowsOneLockInPeriodAndHorizontalCursorsAreInMs()
        {
            Get<RadioButton>("rdoMeasFolding").Checked = true;
            // Folding shows a single lock-in period, 0 to 0.1 s, and the end box shows it in ms.
            Assert.Equal(new RangeD(0, 0.1), (RangeD)Prop(Meas, "TimeWindow"));
            Assert.Equal(100m, Get<NumericUpDown>("numMeasEndTime").Value);
            Get<RadioButton>("rdoMeasFullScale").Checked = true;
            // Full scale ends at the last sample: 999 × 10 ms = 9.99 s.
            Assert.Equal(9.99, ((RangeD)Prop(Meas, "TimeWindow")).Upper, 9);
            Assert.Equal(9990m, Get<NumericUpDown>("numMeasEndTime").Value);

            // cursors in ms, on sampling multiples; the left one stops at the right one
            Get<TabControl>("tabMeas").SelectedTab = Get<TabPage>("tpgMeasHorizontal");
            Get<CheckBox>("chkMeasShowHCursor").Checked = true;
            Assert.True(Get<Label>("lblMeasLeftCursor").Visible);
            // 123.4 ms snaps to the sampling multiple 120 ms, which is 0.12 s.
            Get<NumericUpDown>("numMeasLeftCursor").Value = 123.4m;
            Assert.Equal(0.12, (double)Prop(Meas, "LeftCursor"), 9);
            Assert.Equal(120m, Get<NumericUpDown>("numMeasLeftCursor").Value);
            // 50 ms lies left of the left cursor, so the right cursor is clamped to 120 ms.
            Get<NumericUpDown>("numMeasRightCursor").Value = 50;
            Assert.Equal(0.12, (double)Prop(Meas, "RightCursor"), 9);
            Assert.Equal(120m, Get<NumericUpDown>("numMeasRightCursor").Value);
        }

        [Fact]
        public void DraggingCursorsAndTheBaseLine()
        {
            Size size = Get<PictureBox>("picMeasGraph").Size;
            Rectangle area = GraphArea;
            // Maps seconds to pixel columns of the graph.
            var toX = (DblToIntMap)Prop(Meas, "TimeToViewX");
            // in the graph: the nearer time cursor follows the mouse, on sampling multiples
            Mouse("picMeasGraph_MouseDown", toX.XToF(2.0), area.Top + 10);
            Mouse("picMeasGraph_MouseMove", toX.XToF(3.0), area.Top + 10);
            Mouse("picMeasGraph_MouseUp", toX.XToF(3.0), area.Top + 10);
            double left = (double)Prop(Meas, "LeftCursor");
            // Within about a pixel's time of 3 s.
            Assert.InRange(left, 2.97, 3.03);
            // Left × 100 is a whole number, so the cursor sits on a 10 ms sample.
            Assert.Equal(Math.Round(left * 100), left * 100, 6);
            Assert.True(Get<CheckBox>("chkMeasShowHCursor").Checked);
            Assert.Equal((decimal)(left * 1000), Get<NumericUpDown>("numMeasLeftCursor").Value);

            // left of the graph: the nearer value cursor
            var toY = (DblToIntMap)Call(Meas, "get_Item", 0);
            // x = 20 lies left of the graph area, 5 pixels below AOI1's maximum row.
            Mouse("picMeasGraph_MouseDown", 20, toY.XToF(waves[0].Max()) + 5);
            Mouse("picMeasGraph_MouseUp", 20, area.Top + 50);
            // The upper cursor takes the value at the release row, through the inverse map FToX.
            Assert.Equal(toY.FToX(area.Top + 50), ((double[])Prop(Meas, "UpperCursors"))[0], 9);
            Assert.True(Get<CheckBox>("chkMeasShowVCursor").Checked);

            // right of the graph: the base line of the selected AOI
            Mouse("picMeasGraph_MouseDown", size.Width - 30, area.Top + 20);
            Mouse("picMeasGraph_MouseUp", size.Width - 30, area.Top + 40);
            // The base line takes the row where the mouse was released.
            Assert.Equal(area.Top + 40, ((int[])Prop(Meas, "BaseLines"))[0]);
        }

        [Fact]
        public void TheTimeBarMovesAndStretchesTheTimeWindow()
        {
            int width = Get<PictureBox>("picMeasTimeBar").Width;
            // The bar spans the whole wave, 0 to 9.99 s, over pixels 0 to width - 1. For example,
            // with width 401, pixel 100 maps to 2.4975 s.
            var toTime = new DblToIntMap(new RangeD(0, 9.99), new Range(0, width - 1));
            // the left edge zone moves the start
            Mouse("picMeasTimeBar_MouseDown", 2, 5);
            // Pressed in the left edge zone and released a quarter across, so the start moves
            // there.
            Mouse("picMeasTimeBar_MouseUp", width / 4, 5);
            RangeD window = (RangeD)Prop(Meas, "TimeWindow");
            Assert.InRange(window.Lower, toTime.FToX(width / 4) - 0.02, toTime.FToX(width / 4) + 0.02);
            Assert.Equal(9.99, window.Upper, 9);
            Assert.Equal((decimal)(window.Lower * 1000), Get<NumericUpDown>("numMeasStartTime").Value);

            // between the edges the whole window moves
            int middle = (toTime.XToF(window.Lower) + width - 1) / 2;
            Mouse("picMeasTimeBar_MouseDown", middle, 5);
            Mouse("picMeasTimeBar_MouseUp", middle - 20, 5);
            RangeD moved = (RangeD)Prop(Meas, "TimeWindow");
            // A 20-pixel drag to the left moves the start back by 20 pixels' time. FToX(19) and
            // FToX(21) work as durations because the map starts at 0 s on pixel 0.
            Assert.InRange(moved.Lower, window.Lower - toTime.FToX(21), window.Lower - toTime.FToX(19));
            // The window's length is unchanged by the move.
            Assert.Equal(window.Difference, moved.Difference, 6);

            // the end box, then Stretch back to the whole wave
            Get<NumericUpDown>("numMeasEndTime").Value = 8000;
            // 8000 ms in the end box becomes an 8 s upper bound.
            Assert.Equal(8.0, ((RangeD)Prop(Meas, "TimeWindow")).Upper, 9);
            Click("btnMeasStretch_Click");
            Assert.Equal(new RangeD(0, 9.99), (RangeD)Prop(Meas, "TimeWindow"));
            Assert.Equal(0m, Get<NumericUpDown>("numMeasStartTime").Value);
        }

        private string WaveCsv(string name, IEnumerable<double> times, Func<double, double> value)
        {
            // A t,v header, then one round-trip time and value per line.
            string path = Path.Combine(folder, name);
            File.WriteAllLines(path, new[] { "t,v" }.Concat(times.Select(t => t.ToString("R") + "," + value(t).ToString("R"))));
            return path;
        }

        [Fact]
        public void DriveWaveLoadsFromCsvRevertsAndIsLinkedToAnAoi()
        {
            // CH2 from a CSV of 21 samples 10 ms apart: one lock-in period of it is kept
            string triangle = WaveCsv("triangle.csv", Enumerable.Range(0, 21).Select(n => n * 0.01), t => Math.Abs(t - 0.05));
            // The file dialog receives the path; no message box means the file was accepted.
            Assert.Empty(Answer(() => Click("chkCh2_Click"), triangle).Messages);
            Assert.True(Get<CheckBox>("chkCh2").Checked);
            double[] loaded = ((double[][])Prop(Drive, "Waves"))[1];
            // Only the first 11 samples are kept: 0 to 100 ms, one lock-in period with both ends.
            Assert.Equal(Enumerable.Range(0, 11).Select(n => Math.Abs(n * 0.01 - 0.05)), loaded);

            // AOI1 linked to CH2: its system wave is deconvolved by the triangle
            double[] bySine = Get<double[][]>("systemWaves")[0];
            // Index 1 is CH2, stored in the config as 1.
            Get<ComboBox>("cmbLinkAoi1").SelectedIndex = 1;
            Assert.Equal(1, Config.DriveWaveLinkList[0]);
            Get<TabControl>("tabWaveAnalysis").SelectedTab = Get<TabPage>("tpgDriveWave");
            // The tab round trip comes before the check, which expects AOI1's system wave
            // recomputed with the triangle.
            Get<TabControl>("tabWaveAnalysis").SelectedTab = Get<TabPage>("tpgMeas");
            Assert.NotEqual(bySine, Get<double[][]>("systemWaves")[0]);

            // clicked again: back to the default drive wave, a sine of one lock-in period
            Click("chkCh2_Click");
            Assert.False(Get<CheckBox>("chkCh2").Checked);
            // Sample 1 of the default CH2 wave is sin(2π/10), a sine of 10 samples per period.
            Assert.Equal(Math.Sin(2 * Math.PI / 10), ((double[][])Prop(Drive, "Waves"))[1][1], 9);

            // refused files
            var refused = new Dictionary<string, string>
            {
                ["9002:"] = WaveCsv("broken.csv", new[] { 0, 0.01, 0.03, 0.04 }, t => t),
                ["9000:"] = WaveCsv("fast.csv", Enumerable.Range(0, 30).Select(n => n * 0.001), t => t),
                ["9003:"] = WaveCsv("coarse.csv", Enumerable.Range(0, 30).Select(n => n * 0.02), t => t),
                ["9004:"] = WaveCsv("short.csv", Enumerable.Range(0, 5).Select(n => n * 0.01), t => t),
                ["9005:"] = WaveCsv("dc.csv", Enumerable.Range(0, 21).Select(n => n * 0.01), t => 1.0),
            };
            // The refused files have a gap in time, a 1 ms or 20 ms step against the 10 ms
            // sampling, only 5 samples, or a constant value. Each must give exactly one message
            // starting with its code and leave CH3 unchecked.
            foreach (var file in refused)
            {
                List<string> messages = Answer(() => Click("chkCh3_Click"), file.Value).Messages;
                Assert.StartsWith(file.Key, Assert.Single(messages));
                Assert.False(Get<CheckBox>("chkCh3").Checked);
            }
        }

        [Fact]
        public void SavesTheGraphAsImageAndTheWavesAsCsv()
        {
            string png = Path.Combine(folder, "graph.png");
            Answer(() => Click("itmSaveAsImageFile_Click"), png);
            using (var saved = new Bitmap(png))
            {
                // The saved image has the size of the graph's picture box.
                Assert.Equal(Get<PictureBox>("picMeasGraph").Size, saved.Size);
            }
            // Copying the graph runs without raising an error.
            Click("itmCopy_Click");

            // measurement: time, 4 AOIs and 4 system waves
            string csv = Path.Combine(folder, "meas.csv");
            Answer(() => Click("itmSaveAsCsvFile_Click"), csv);
            string[] lines = File.ReadAllLines(csv);
            Assert.Equal("T,AOI1,AOI2,AOI3,AOI4,AOI1 (System),AOI2 (System),AOI3 (System),AOI4 (System)", lines[0]);
            // lines[1] is the first sample at t = 0, so lines[2] is the second, at t = 0.01 s.
            string[] row = lines[2].Split(',');
            Assert.Equal(9, row.Length);
            Assert.Equal(0.01, double.Parse(row[0]), 9);
            // Column 4 is AOI4, written so that it parses back to the generated sample.
            Assert.Equal(waves[3][1], double.Parse(row[4]), 9);

            // drive waves: time and value of each channel
            Get<TabControl>("tabWaveAnalysis").SelectedTab = Get<TabPage>("tpgDriveWave");
            csv = Path.Combine(folder, "drive.csv");
            Answer(() => Click("itmSaveAsCsvFile_Click"), csv);
            lines = File.ReadAllLines(csv);
            Assert.Equal("CH1 T,CH1,CH2 T,CH2,CH3 T,CH3,CH4 T,CH4", lines[0]);
            // A header plus 11 rows: one lock-in period of each channel.
            Assert.Equal(12, lines.Length);
            // Eight columns per row, a time and a value for each of the four channels.
            Assert.Equal(8, lines[3].Split(',').Length);
        }

        [Fact]
        public void ViewColoursAndOpacityAreKeptInTheConfigFile()
        {
            Answer(() => Click("itmBackColor_Click"), onDialog: dialog =>
            {
                // The colour dialog's form holds its ColorDialog in the owner field; the colour is
                // set there before pressing the OK button.
                TestWindows.Get<ColorDialog>(dialog, "owner").Color = Color.Navy;
                FindButton(dialog, "OK").PerformClick();
            });
            // Pixel (2, 2) is background, which is now navy.
            Assert.Equal(Color.Navy.ToArgb(), MeasBitmap().GetPixel(2, 2).ToArgb());
            Answer(() => Click("itmGraphOpacity_Click"), onDialog: dialog =>
            {
                TestWindows.Get<NumericUpDown>(dialog, "numOpacity").Value = 40;
                Press(dialog, "btnOk");
            });
            Assert.Equal(40, Config.GraphOpacity);
            // Pressing OK in the AOI colour setup leaves AOI1's button in AOI1's colour.
            Answer(() => Click("itmAoiColorSetup_Click"), onDialog: dialog => Press(dialog, "btnOk"));
            Assert.Equal(AoiColorSetup.AoiColorList[0], Get<RadioButton>("rdoAoi1").BackColor);

            Get<ComboBox>("cmbLinkAoi4").SelectedIndex = 0;
            Get<SplitContainer>("splMeas").SplitterDistance = 200;
            // Closing the window writes the config file with the back colour, opacity, link and
            // splitter distance changed above.
            form.Close();
            Assert.True(File.Exists(configPath));
            form.Dispose();
            // Reopened on the same CSV, the window reads the config back.
            form = Open(Path.Combine(folder, "aoi.csv"));
            // The back colour is stored as its ARGB integer.
            Assert.Equal(Color.Navy.ToArgb(), Config.BackColor);
            Assert.Equal(40, Config.GraphOpacity);
            Assert.Equal(0, Get<ComboBox>("cmbLinkAoi4").SelectedIndex);
            Assert.Equal(200, Get<SplitContainer>("splMeas").SplitterDistance);
        }
    }
}
