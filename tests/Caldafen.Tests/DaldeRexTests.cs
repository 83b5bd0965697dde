/*
 * Tests for the DaldeRex helper library, run against the real code. They round-trip a config
 * through XML and check its error codes, write CSV files in code page 932, and check statistics,
 * rounding, unit conversion and index folding. They also map values between ranges with and
 * without clamping. The AoThread tests follow one worker through its start, post, stop and
 * complete cycle, with the owner Form on the test thread. Answer and PumpUntil come from
 * TestWindows: Answer collects the message texts shown while its action runs, and PumpUntil pumps
 * window messages until its condition holds or it times out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Caldafen.Application;
using DaldeRex;
using Xunit;
using static Caldafen.Tests.TestWindows;

namespace Caldafen.Tests
{
    /// <summary>
    /// Issue 2: DaldeRex's General helpers, the maps, AoThread and LicenseActivation.
    /// </summary>
    public class DaldeRexTests
    {
        #region General
        [Fact]
        public void General_SavesAndLoadsConfig_AndReportsFileErrors()
        {
            // A fixed name in the temp folder is used; SaveConfig overwrites it, and the delete
            // below makes the second LoadConfig fail.
            string path = Path.Combine(Path.GetTempPath(), "h2-FileDialogConfig.xml");
            General.SaveConfig(path, new FileDialogConfig(8, 3));
            var loaded = (FileDialogConfig)General.LoadConfig(path, typeof(FileDialogConfig));
            Assert.Equal(8, loaded.FilterCount);
            Assert.Equal(3, loaded.FilterIndex);

            File.Delete(path);
            AoException missing = Assert.Throws<AoException>(() => General.LoadConfig(path, typeof(FileDialogConfig)));
            // The load error carries code 1005 and the path in brackets, so the user sees which
            // file failed.
            Assert.StartsWith("1005:Failed to load an object's config[" + path + "]", missing.Message);
            // The folder is never created, so saving into it has to fail, with code 1004.
            string noFolder = Path.Combine(Path.GetTempPath(), "h2-no-such-folder", "x.xml");
            AoException unsaved = Assert.Throws<AoException>(() => General.SaveConfig(noFolder, new FileDialogConfig()));
            Assert.StartsWith("1004:", unsaved.Message);
        }

        [Fact]
        public void General_SaveAsCsvFile_WritesTheTableInShiftJis()
        {
            // Code page 932 is Shift-JIS; the files are compared byte for byte against text
            // encoded the same way.
            Encoding shiftJis = Encoding.GetEncoding(932);
            string jagged = Path.Combine(Path.GetTempPath(), "h2-jagged.csv");
            string flat = Path.Combine(Path.GetTempPath(), "h2-flat.csv");
            // Old files are removed first, so a file left by an earlier run can't make the asserts
            // pass.
            File.Delete(jagged);
            File.Delete(flat);

            // columns of different lengths leave the missing cells empty
            Assert.Empty(Answer(() => General.SaveAsCsvFile(new[] { "時間", "値" },
                new[] { new[] { 1.5, 2.0 }, new[] { 3.0, 4.0, 5.0 } }), jagged).Messages);
            string nl = Environment.NewLine;
            // Columns are zipped by row index: {1.5, 2.0} and {3, 4, 5} give rows "1.5,3", "2,4"
            // and ",5". Whole numbers are written without ".0".
            Assert.Equal(shiftJis.GetBytes("時間,値" + nl + "1.5,3" + nl + "2,4" + nl + ",5" + nl), File.ReadAllBytes(jagged));

            // a flat array holds the columns one after the other
            Assert.Empty(Answer(() => General.SaveAsCsvFile(new[] { "x", "y" }, new[] { 1, 2, 3, 10, 20, 30 }), flat).Messages);
            Assert.Equal("x,y" + nl + "1,10" + nl + "2,20" + nl + "3,30" + nl, File.ReadAllText(flat, shiftJis));
        }

        [Fact]
        public void General_Statistics()
        {
            int[] a = { 1, 2, 3, 4 };
            // Population variance: the deviations ±0.5 and ±1.5 square to 5 in total, and 5 / 4 =
            // 1.25. The unbiased form divides by 3 instead.
            Assert.Equal(2.5, General.Average(a));
            Assert.Equal(1.25, General.Variance(a));
            Assert.Equal(5.0 / 3.0, General.UnbiasedVariance(a), 12);
            double sd = General.StdDeviation(a, out double average, out double variance);
            Assert.Equal(Math.Sqrt(1.25), sd, 12);
            Assert.Equal(2.5, average);
            Assert.Equal(1.25, variance);

            double[] d = { 5.0, 1.0, 2.0, 3.0, -4.0 };
            // Only 1.0, 2.0 and 3.0, from index 1, are used: their mean is 2 and their variance (1
            // + 0 + 1) / 3.
            Assert.Equal(2.0, General.Average(d, 1, 3));
            Assert.Equal(2.0 / 3.0, General.Variance(d, 1, 3, out average), 12);
            Assert.Equal(2.0, average);
            Assert.Equal(new RangeD(-4.0, 5.0), General.GetMinAndMaxValues(d));
            Assert.Equal(new RangeD(1.0, 3.0), General.GetMinAndMaxValues(d, 1, 3));
            Assert.Equal(new Range(-7, 9), General.GetMinAndMaxValues(new[] { 3, -7, 9, 0 }));
            // The byte overload also returns an int Range, not a RangeD.
            Assert.Equal(new Range(2, 200), General.GetMinAndMaxValues(new byte[] { 7, 200, 2 }));
        }

        [Fact]
        public void General_RoundsHalfAwayFromZero_AndClampsToTheIntRange()
        {
            // Half-way values round away from zero, so 2.5 gives 3 where Math.Round's default
            // would give 2. Out-of-range values saturate instead of overflowing.
            Assert.Equal(3, General.Round(2.5));
            Assert.Equal(-3, General.Round(-2.5));
            Assert.Equal(2, General.Round(2.49));
            Assert.Equal(int.MaxValue, General.Round(1e10));
            Assert.Equal(int.MinValue, General.Round(-1e10));
            Assert.Equal(-3L, General.Round64(-2.5));
            // Round64 keeps values past the int range: 5000000000.5 becomes 5000000001.
            Assert.Equal(5000000001L, General.Round64(5000000000.5));

            // The step up from 1.0 is positive but below 1e-14. At 0.0 the step down gives -1.0,
            // not a tiny negative value.
            double up = General.IncrementDouble(1.0);
            Assert.True(up > 1.0 && up - 1.0 < 1e-14);
            Assert.Equal(-1.0, General.DecrementDouble(0.0));
        }

        [Fact]
        public void General_ConvertsUnits()
        {
            // 5 ms is 0.005 s; 0.005 s is 5000 µs.
            Assert.Equal(0.005, General.ToS(5.0, TimeUnit.ms), 15);
            Assert.Equal(5000.0, General.FromS(0.005, TimeUnit.us), 9);
            Assert.Equal(2000.0, General.ToHz(2.0, FrequencyUnit.kHz));
            // 3e6 Hz in mHz gives 3.0, so mHz is a factor of a million here, and its text is
            // "MHz".
            Assert.Equal(3.0, General.FromHz(3e6, FrequencyUnit.mHz));

            // The unit is chosen so that the number shown is at least 1: 2.5e-7 s becomes 250 ns,
            // not 0.25 µs.
            Assert.Equal(2.5, General.IdentifyTimeUnit(0.0025, out TimeUnit time), 12);
            Assert.Equal(TimeUnit.ms, time);
            Assert.Equal(250.0, General.IdentifyTimeUnit(2.5e-7, out time), 9);
            Assert.Equal(TimeUnit.ns, time);
            Assert.Equal(2.5, General.IdentifyFrequencyUnit(2.5e6, out FrequencyUnit frequency), 12);
            Assert.Equal(FrequencyUnit.mHz, frequency);
            Assert.Equal("MHz", General.ToString(frequency));

            Assert.Equal(Math.PI, General.ToRadian(180.0), 12);
            Assert.Equal(90.0, General.ToDegree(Math.PI / 2.0), 12);
        }

        [Fact]
        public void General_MirrorAndRingIndex()
        {
            // Indices outside 0..9 are reflected at the ends without repeating the edge: -2 → 2,
            // 10 → 8, 11 → 7.
            Assert.Equal(2, General.MirrorIndex(-2, 10));
            Assert.Equal(5, General.MirrorIndex(5, 10));
            Assert.Equal(8, General.MirrorIndex(10, 10));
            Assert.Equal(7, General.MirrorIndex(11, 10));

            // RingIndex wraps around instead: -1 → 9 and 10 → 0.
            Assert.Equal(9, General.RingIndex(-1, 10));
            Assert.Equal(5, General.RingIndex(5, 10));
            Assert.Equal(0, General.RingIndex(10, 10));
        }

        [Fact]
        public void General_CopyArray_CopiesEveryElementInParallelTasks()
        {
            const int size = 1001;
            // The split into parallel tasks is only exercised if there is more than one task and
            // every task gets elements.
            Assert.True(General.ParallelTaskCount > 1 && size >= General.ParallelTaskCount);
            int[] ints = Enumerable.Range(-500, size).ToArray();
            double[] doubles = ints.Select(i => i + 0.5).ToArray();
            Complex[] complexes = ints.Select(i => new Complex(i, -i)).ToArray();

            var intToDouble = new double[size];
            General.CopyArray(ints, intToDouble);
            Assert.Equal(ints.Select(i => (double)i), intToDouble);

            var doubleToInt = new int[size];
            General.CopyArray(doubles, doubleToInt);
            // double to int copies go through General.Round, so half-way values go away from zero
            // at both ends: 500.5 → 501.
            Assert.Equal(doubles.Select(v => General.Round(v)), doubleToInt);
            Assert.Equal(-500, doubleToInt[0]);     // -499.5 rounds away from zero
            Assert.Equal(501, doubleToInt[size - 1]);

            var intCopy = new int[size];
            General.CopyArray(ints, intCopy);
            Assert.Equal(ints, intCopy);
            var doubleCopy = new double[size];
            General.CopyArray(doubles, doubleCopy);
            Assert.Equal(doubles, doubleCopy);
            var complexCopy = new Complex[size];
            General.CopyArray(complexes, complexCopy);
            Assert.Equal(complexes, complexCopy);
        }
        #endregion


        #region Maps
        [Fact]
        public void IntToIntMap_MapsWithAndWithoutLimits()
        {
            // A linear map of x 0..10 onto f 0..100. Plain calls extrapolate (12 → 120), and the
            // WithLimit forms clamp. FToX(55) is 5.5, which rounds to 6.
            var map = new IntToIntMap(new Range(0, 10), new Range(0, 100));
            Assert.Equal(50, map.XToF(5));
            Assert.Equal(120, map.XToF(12));
            Assert.Equal(100, map.XToFWithLimit(12));
            Assert.Equal(6, map.FToX(55));
            Assert.Equal(0, map.FToXWithLimit(-10));
            // pixel 0 of 2 covers f 0..4, pixel 1 covers f 5..9
            var thick = new IntToIntMap(new Range(0, 1), new Range(0, 9));
            // Each of the two x values covers five f values, and the thick mapping returns the
            // middle one: 0..4 → 2, 5..9 → 7.
            Assert.Equal(2, thick.ThickXToF(0));
            Assert.Equal(7, thick.ThickXToF(1));
            Assert.Equal(0, thick.ThickFToX(4));
            Assert.Equal(1, thick.ThickFToXWithLimit(20));

            // With a reversed f range, x = 2 gives 100 − 20 = 80. Clamping follows the reversal,
            // so large x gives 0 and negative x gives 100.
            var reversed = new IntToIntMap(new Range(0, 10), new Range(100, 0));
            Assert.Equal(80, reversed.XToF(2));
            Assert.Equal(0, reversed.XToFWithLimit(20));
            Assert.Equal(100, reversed.XToFWithLimit(-3));
            // without an x range every x maps to the lower end of f
            Assert.Equal(0, new IntToIntMap(new Range(3, 3), new Range(10, 0)).XToF(7));
        }

        [Fact]
        public void DblToIntMap_MapsWithAndWithoutLimits()
        {
            var map = new DblToIntMap(new RangeD(0.0, 1.0), new Range(0, 100));
            // 0.255 of the way along gives 25.5, which rounds to 26. Out-of-range x is
            // extrapolated unless clamped.
            Assert.Equal(26, map.XToF(0.255));
            Assert.Equal(150, map.XToF(1.5));
            Assert.Equal(100, map.XToFWithLimit(1.5));
            Assert.Equal(0.5, map.FToX(50), 12);
            Assert.Equal(1.0, map.FToXWithLimit(150), 12);
            Assert.Equal(0.0, map.FToXWithLimit(-1), 12);

            // Ten integer bins over [0, 1]. 0.55 falls in bin 5, 1.0 is clamped into bin 9, and
            // bin 5 maps back to its middle, 0.55.
            var bins = new DblToIntMap(new RangeD(0.0, 1.0), new Range(0, 9));
            Assert.Equal(0, bins.ThickXToFWithLimit(0.0));
            Assert.Equal(5, bins.ThickXToFWithLimit(0.55));
            Assert.Equal(9, bins.ThickXToFWithLimit(1.0));
            Assert.Equal(0.55, bins.ThickFToXWithLimit(5), 12);

            // A zero-width x range also maps to the lower end of f here.
            Assert.Equal(0, new DblToIntMap(new RangeD(2.0, 2.0), new Range(10, 0)).XToF(5.0));
        }

        [Fact]
        public void DblToDblMap_MapsWithAndWithoutLimits()
        {
            // 127.5 is half of 255, and half of 99 is 49.5. 510 extrapolates to 198.
            var map = new DblToDblMap(new RangeD(0.0, 255.0), new RangeD(0.0, 99.0));
            Assert.Equal(49.5, map.XToF(127.5), 12);
            Assert.Equal(198.0, map.XToF(510.0), 12);
            Assert.Equal(99.0, map.XToFWithLimit(510.0));
            Assert.Equal(0.0, map.XToFWithLimit(-5.0));
            Assert.Equal(127.5, map.FToXWithLimit(49.5), 12);
            Assert.Equal(255.0, map.FToXWithLimit(200.0));

            // f runs from 1 down to -1, so the middle of x maps to 0 and clamping sends large x to
            // -1.
            var reversed = new DblToDblMap(new RangeD(0.0, 10.0), new RangeD(1.0, -1.0));
            Assert.Equal(1.0, reversed.XToF(0.0));
            Assert.Equal(0.0, reversed.XToF(5.0), 12);
            Assert.Equal(-1.0, reversed.XToFWithLimit(30.0));
            Assert.Equal(10.0, reversed.FToXWithLimit(-3.0));

            // With a zero-width x range, every x goes to the lower end of f, and every f goes back
            // to the only x, 2.0.
            Assert.Equal(-1.0, new DblToDblMap(new RangeD(2.0, 2.0), new RangeD(1.0, -1.0)).XToF(9.0));
            Assert.Equal(2.0, new DblToDblMap(new RangeD(2.0, 2.0), new RangeD(1.0, -1.0)).FToXWithLimit(0.5));
        }
        #endregion


        #region AoThread
        [Fact]
        public void AoThread_RunsTheJob_PostsToTheOwner_StopsAndCompletes()
        {
            using (var owner = new Form())
            {
                // The owner is shown so its handle exists for posting messages; PumpUntil then
                // handles them on this thread.
                owner.Show();
                int uiThread = Thread.CurrentThread.ManagedThreadId;
                var msgs = new List<object>();
                bool onOwnerThread = true;
                // The worker reads goal again on each run; raising it later leaves Stop as the
                // only way to end the second run.
                int goal = 3;
                // Each WaitOne on the AutoResetEvent consumes one completed run. The
                // ManualResetEvent stays set once the worker leaves its loop.
                var completed = new AutoResetEvent(false);
                var ended = new ManualResetEvent(false);
                // t is declared before it is assigned, so both lambdas can capture it.
                AoThread t = null;
                t = new AoThread("job", () =>
                {
                    while (t.WaitStart())
                    {
                        int n = 0;
                        while (n < goal && !t.WaitStop())
                        {
                            t.InvokeMain(n++);
                        }
                        // n reaches goal only if WaitStop never returned true, so the final bool
                        // message marks a run that was not stopped.
                        if (n == goal)
                        {
                            t.InvokeMainAndWaitInfinite(true);
                        }
                        t.Complete();
                        completed.Set();
                    }
                    ended.Set();
                }, ThreadPriority.Normal, 10, () =>
                {
                    // Every callback is checked, not just the first, to confirm it ran on the
                    // thread that created the owner.
                    onOwnerThread &= Thread.CurrentThread.ManagedThreadId == uiThread;
                    object msg = t.GetMsg();
                    msgs.Add(msg);
                    if (msg is bool)
                    {
                        t.Stop();   // as UltrasonicMicroscope does inside InvokeMainAndWaitInfinite: must not block
                    }
                }, owner);

                // started at once, as SaveImageProgress does: the Start is kept for the worker
                t.Activate();
                t.Start();
                // Three counted messages and the closing true make four.
                Assert.True(PumpUntil(() => msgs.Count == 4));
                Assert.True(completed.WaitOne(5000));
                Assert.Equal(new object[] { 0, 1, 2, true }, msgs);
                Assert.True(onOwnerThread);
                Assert.False(t.IsError);

                // the next run is not stopped by the last Stop; Stop during the run ends it; Start while busy is refused
                msgs.Clear();
                goal = int.MaxValue;
                t.Start();
                Assert.True(PumpUntil(() => msgs.Count >= 2));
                // A second Start while a run is busy throws with code 1006.
                AoException busy = Assert.Throws<AoException>(() => t.Start());
                Assert.StartsWith("1006:", busy.Message);
                t.Stop();
                Assert.True(completed.WaitOne(5000));
                // The condition is never true, so this pumps for 200 ms to let any late message
                // arrive before the check below.
                PumpUntil(() => false, 200);
                // No true was posted, so the Stop ended the unbounded run early.
                Assert.DoesNotContain(true, msgs);

                // After TerminateThread, the worker's WaitStart loop is expected to end and set
                // ended.
                t.TerminateThread();
                Assert.True(ended.WaitOne(5000));
            }
        }

        [Fact]
        public void AoThread_ReportsErrors_AndShowsAPostedAoException()
        {
            using (var owner = new Form())
            {
                owner.Show();
                // Each callback records the posted message and IsError at that moment.
                var calls = new List<Tuple<object, bool>>();
                bool throwInBody = true;
                AoThread t = null;
                t = new AoThread("Ultrasonic", () =>
                {
                    while (t.WaitStart())
                    {
                        try
                        {
                            if (throwInBody)
                            {
                                throw new InvalidOperationException("broken");
                            }
                            t.InvokeMainAndWaitInfinite(new AoException("0:Critical angle is out of range."));
                        }
                        finally
                        {
                            t.Complete();
                        }
                    }
                }, ThreadPriority.Normal, 10, () => calls.Add(Tuple.Create(t.GetMsg(), t.IsError)), owner);
                t.Activate();

                // the body throws: the callback is raised once with no message and IsError
                t.Start();
                Assert.True(PumpUntil(() => calls.Count == 1));
                // Extra pumping shows the failed run raised no second callback.
                PumpUntil(() => false, 200);
                Assert.Equal(Tuple.Create((object)null, true), calls.Single());

                // the worker is ready again; an AoException it posts is shown to the user and ends the job as an error
                throwInBody = false;
                List<string> shown = Answer(() =>
                {
                    t.Start();
                    // Start clears the error flag left by the failed run.
                    Assert.False(t.IsError);
                    Assert.True(PumpUntil(() => calls.Count == 2));
                }).Messages;
                Assert.Equal(new[] { "0:Critical angle is out of range." }, shown);
                // The posted exception is not handed to the callback as a message: it sees null
                // and an error.
                Assert.Equal(Tuple.Create((object)null, true), calls[1]);
                t.TerminateThread();
            }
        }
        #endregion


        #region LicenseActivation
        [Fact]
        public void LicenseActivation_RefusesAWrongKey_AndSkipCloses()
        {
            // The key file sits next to the executing assembly, and it must still be absent after
            // a wrong key.
            string keyFile = General.CombineExecutingPathAndFileName("licenseKey.txt");
            Form window = Program.CreateWindow(new[] { "LicenseActivation" });
            Assert.IsType<LicenseActivation>(window);
            window.Show();

            window.Controls["txtLicenseKey"].Text = "0123456789ABCDEF";
            List<string> shown = Answer(() => ((Button)window.Controls["btnConfirm"]).PerformClick()).Messages;
            // A wrong key shows code 1019, and the window stays open.
            Assert.Equal(new[] { "1019:Invalid License key" }, shown);
            Assert.True(window.Visible);
            Assert.False(File.Exists(keyFile));

            ((Button)window.Controls["btnSkip"]).PerformClick();
            // Skip closes with OK but leaves IsLicensed false.
            Assert.Equal(DialogResult.OK, window.DialogResult);
            Assert.False(window.Visible);
            Assert.False(((LicenseActivation)window).IsLicensed);
        }
        #endregion
    }
}
