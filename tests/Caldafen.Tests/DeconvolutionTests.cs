/*
 * Tests the Deconvolution window, created through Program.CreateWindow, by invoking its private
 * handlers and reading its fields through reflection. TestWindows.Dialogs answers every dialog the
 * window opens: queued paths answer file dialogs, message texts are recorded, and questions get
 * MessageResult. Each test instance gets its own temp folder, which Dispose deletes. Waves are
 * written as Shift-JIS CSV files, one value per cell, and read back through the Load buttons or
 * the drop handler.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Caldafen.Application;
using DaldeRex;
using Xunit;

namespace Caldafen.Tests
{
    /// <summary>
    /// The Deconvolution window, started as the program starts it and driven through its own handlers.
    /// </summary>
    public class DeconvolutionTests : IDisposable
    {
        /// <summary>
        /// These flags reach private instance fields and event handlers by name.
        /// </summary>
        private const BindingFlags any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        private static readonly Encoding shiftJis = Encoding.GetEncoding(932);
        /// <summary>
        /// A new GUID per instance keeps parallel or repeated tests from sharing files.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "h9-dc-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Questions are declined unless a test switches the answer to Yes.
        /// </summary>
        private readonly TestWindows.Dialogs dialogs = new TestWindows.Dialogs { MessageResult = DialogResult.No };
        private readonly Deconvolution form;

        public DeconvolutionTests()
        {
            Directory.CreateDirectory(root);
            // The only form allowed to open is AboutVersion. It is logged among the messages, so
            // tests can check it in order with the message boxes.
            dialogs.OnDialog = f =>
            {
                Assert.IsType<AboutVersion>(f);
                dialogs.Messages.Add("AboutVersion");
                f.DialogResult = DialogResult.OK;
            };
            form = (Deconvolution)Program.CreateWindow(new[] { "Deconvolution" });
            form.Show();
        }

        public void Dispose()
        {
            dialogs.Dispose();
            form.Dispose();
            Directory.Delete(root, true);
        }

        /// <summary>
        /// Reads a private field by name; a misspelt name fails with a null reference.
        /// </summary>
        private T Get<T>(string name) => (T)form.GetType().GetField(name, any).GetValue(form);

        private void Call(string name, params object[] args) => form.GetType().GetMethod(name, any).Invoke(form, args);

        /// <summary>
        /// The queue must be empty afterwards, which shows the click opened exactly one file dialog
        /// and took the path.
        /// </summary>
        private void Click(string button, string file)
        {
            dialogs.Files.Enqueue(file);
            Get<Button>(button).PerformClick();
            Assert.Empty(dialogs.Files);
        }

        /// <summary>
        /// Calls the drop handler directly, with the paths as FileDrop data and the form as sender.
        /// </summary>
        private void Drop(params string[] files) =>
            Call("picSourceWaves_DragDrop", form, new DragEventArgs(new DataObject(DataFormats.FileDrop, files), 0, 0, 0, DragDropEffects.All, DragDropEffects.None));

        private string Csv(string name, IEnumerable<string> lines, Encoding encoding = null)
        {
            string path = Path.Combine(root, name);
            File.WriteAllLines(path, lines, encoding ?? shiftJis);
            return path;
        }

        /// <summary>
        /// "R" formatting writes each double so that it reads back to the same value.
        /// </summary>
        private string Column(string name, int length, Func<int, double> f) => Csv(name, Enumerable.Range(0, length).Select(i => f(i).ToString("R")));

        /// <summary>
        /// The topmost row that the graph's paint handler draws on (its curves climb as the upper range box comes down).
        /// </summary>
        private int TopOfCurves(string picture)
        {
            // The paint handler draws into an off-screen bitmap of the box's size. The scan runs
            // from the top row down and returns the first row holding any non-black pixel, or -1
            // if there is none.
            var box = Get<PictureBox>(picture);
            using (var bmp = new Bitmap(box.Width, box.Height))
            using (var g = Graphics.FromImage(bmp))
            {
                Call(picture + "_Paint", box, new PaintEventArgs(g, box.ClientRectangle));
                for (int y = 0; y < bmp.Height; y++)
                {
                    for (int x = 0; x < bmp.Width; x++)
                    {
                        Color c = bmp.GetPixel(x, y);
                        if (c.R + c.G + c.B > 0)
                        {
                            return y;
                        }
                    }
                }
                return -1;
            }
        }

        [Fact]
        public void DeconvRecoversTheKernelOfTheLoadedWavesAndSaveWavesWritesThem()
        {
            // f: a spike over a small ripple; m: f convolved (round) with the kernel 0.5, 0.3, 0.2.
            const int n = 64;
            double[] kernel = { 0.5, 0.3, 0.2 };
            double[] f = Enumerable.Range(0, n).Select(i => (i == 5 ? 10.0 : 0.0) + 0.1 * Math.Sin(i * 0.7)).ToArray();
            // Circular convolution: m[i] = Σ k[j]·f[(i − j + n) % n]. Adding n keeps the index
            // non-negative, so m[0] takes 0.3·f[63] and 0.2·f[62].
            double[] m = Enumerable.Range(0, n).Select(i => kernel.Select((k, j) => k * f[(i - j + n) % n]).Sum()).ToArray();
            Click("btnLoadWaves", Csv("fm.csv", new[] { "f,m" }.Concat(f.Select((v, i) => v.ToString("R") + "," + m[i].ToString("R")))));
            Assert.Equal(f, Get<double[]>("sourceWave"));
            Assert.True(Get<Button>("btnDeconv").Enabled);
            // Save Waves stays disabled until a deconvolution result exists.
            Assert.False(Get<Button>("btnSaveWaves").Enabled);

            Get<NumericUpDown>("numSn").Value = 100;
            Get<Button>("btnDeconv").PerformClick();
            double[] s = Get<double[]>("deconvWave");
            for (int i = 0; i < n; i++)
            {
                // To three decimals, the recovered wave is the kernel in its first three samples
                // and zero elsewhere.
                Assert.Equal(i < kernel.Length ? kernel[i] : 0.0, s[i], 3);
            }
            Assert.True(Get<Button>("btnSaveWaves").Enabled);
            Assert.True(TopOfCurves("picDeconvWave") > 0);

            // Save Waves: the columns f, m, s.
            string saved = Path.Combine(root, "saved.csv");
            Click("btnSaveWaves", saved);
            string[] lines = File.ReadAllLines(saved, shiftJis);
            Assert.Equal("f,m,s", lines[0]);
            Assert.Equal(n + 1, lines.Length);
            double[] row = lines[6].Split(',').Select(double.Parse).ToArray();
            Assert.Equal(new[] { f[5], m[5], s[5] }, row, new Tolerance());
        }

        /// <summary>
        /// GetHashCode returns the same value for every double, so equality always falls to the
        /// 1e-9 tolerance in Equals.
        /// </summary>
        private class Tolerance : IEqualityComparer<double>
        {
            public bool Equals(double a, double b) => Math.Abs(a - b) < 1e-9;
            public int GetHashCode(double v) => 0;
        }

        [Fact]
        public void LoadSourceAndConvWavesAskWhenTheirLengthsDiffer()
        {
            string source = Column("f.csv", 20, i => i + 1);
            string conv = Column("m.csv", 32, i => i);
            Click("btnLoadSourceWave", source);
            // One wave alone doesn't enable Deconv.
            Assert.False(Get<Button>("btnDeconv").Enabled);

            // No keeps the source wave alone; Yes takes the conv. wave and drops the source wave.
            Click("btnLoadConvWave", conv);
            // With No, the conv. wave is not taken, and the 20-sample source wave stays.
            Assert.Equal("The waveform's length is different from the other. Continue?", dialogs.Messages.Last());
            Assert.Null(Get<double[]>("convWave"));
            Assert.Equal(20, Get<double[]>("sourceWave").Length);
            dialogs.MessageResult = DialogResult.Yes;
            Click("btnLoadConvWave", conv);
            Assert.Null(Get<double[]>("sourceWave"));
            Assert.Equal(32, Get<double[]>("convWave").Length);

            // Equal lengths: no question, Deconv. is ready.
            int asked = dialogs.Messages.Count;
            Click("btnLoadSourceWave", Column("f32.csv", 32, i => i + 1));
            Assert.Equal(asked, dialogs.Messages.Count);
            Assert.True(Get<Button>("btnDeconv").Enabled);
        }

        [Fact]
        public void DropOfOneOrTwoFilesLoadsTheWavesAndChecksTheirLengths()
        {
            // A single file with two columns fills both waves: conv[15] = 15 + 2 = 17.
            Drop(Csv("fm.csv", Enumerable.Range(0, 16).Select(i => (i + 1) + "," + (i + 2))));
            Assert.Equal(16, Get<double[]>("sourceWave").Length);
            Assert.Equal(17.0, Get<double[]>("convWave")[15]);

            // Two files of different lengths: asked as the Load buttons ask; No keeps the waves on hand.
            string f20 = Column("f20.csv", 20, i => i + 1);
            Drop(f20, Column("m24.csv", 24, i => i + 1));
            Assert.Equal("The waveform's length is different from the other. Continue?", dialogs.Messages.Last());
            // With No, the 16-sample waves from the first drop stay.
            Assert.Equal(16, Get<double[]>("sourceWave").Length);
            Assert.Equal(16, Get<double[]>("convWave").Length);
            dialogs.MessageResult = DialogResult.Yes;
            Drop(f20, Column("m24.csv", 24, i => i + 1));
            // With Yes, the first file is kept as the source wave and the conv. wave is dropped.
            Assert.Equal(20, Get<double[]>("sourceWave").Length);
            Assert.Null(Get<double[]>("convWave"));
            Assert.False(Get<Button>("btnDeconv").Enabled);

            // Two files of the same length: source and conv. waves.
            int asked = dialogs.Messages.Count;
            Drop(f20, Column("m20.csv", 20, i => 2 * i + 1));
            Assert.Equal(asked, dialogs.Messages.Count);
            // The second file becomes the conv. wave: 2·19 + 1 = 39.
            Assert.Equal(39.0, Get<double[]>("convWave")[19]);
            Assert.True(Get<Button>("btnDeconv").Enabled);
        }

        [Fact]
        public void ShortAndAllZeroFilesAreRefusedAndShiftJisTextIsRead()
        {
            string shortFile = Column("short.csv", 15, i => i + 1);
            Click("btnLoadSourceWave", shortFile);
            // 15 samples are refused while 16 are accepted elsewhere in these tests. The message
            // nests the file error (code 0, path) around the inner reason (code 1).
            Assert.Equal("0:Failed to load CSV file[" + shortFile + "]:1:Too short waveform's length", dialogs.Messages.Last());
            Click("btnLoadConvWave", Column("zero.csv", 16, i => 0));
            Assert.EndsWith(":2:Waveform not found(all zero)", dialogs.Messages.Last());
            // Rows of "1,0" give an all-zero conv. column, and afterwards neither wave is kept.
            Click("btnLoadWaves", Csv("zero2.csv", Enumerable.Range(0, 16).Select(i => "1,0")));
            Assert.EndsWith(":2:Waveform not found(all zero)", dialogs.Messages.Last());
            Assert.Null(Get<double[]>("sourceWave"));
            Assert.Null(Get<double[]>("convWave"));

            // A Shift-JIS header (and a quoted, commented row) are skipped; the numbers are read.
            Click("btnLoadWaves", Csv("jis.csv", new[] { "元の波形,畳み込み波形", "\"注記\",\"1,5\"" }
                .Concat(Enumerable.Range(0, 16).Select(i => i + ", \"" + (i * 2) + "\""))));
            // The quoted cell "30" in row 15 is read as a number.
            Assert.Equal(16, Get<double[]>("sourceWave").Length);
            Assert.Equal(30.0, Get<double[]>("convWave")[15]);
        }

        [Fact]
        public void TheRangeBoxesRescaleTheirGraphs()
        {
            Click("btnLoadWaves", Csv("fm.csv", Enumerable.Range(0, 32).Select(i => Math.Sin(i * 0.4) + "," + Math.Cos(i * 0.4))));
            Get<Button>("btnDeconv").PerformClick();
            foreach (string graph in new[] { "Source", "Deconv" })
            {
                string picture = graph == "Source" ? "picSourceWaves" : "picDeconvWave";
                // Box names are built from the graph name, such as numSourceUpperThreshold.
                var upper = Get<NumericUpDown>("num" + graph + "UpperThreshold");
                var lower = Get<NumericUpDown>("num" + graph + "LowerThreshold");
                Assert.True(upper.Value > lower.Value);
                int top = TopOfCurves(picture);
                Assert.True(top > 0);

                // The upper box brought down to the middle: the curves reach the top.
                upper.Value = (upper.Value + lower.Value) / 2;
                // Halving the span makes the curves reach row 0.
                Assert.Equal(0, TopOfCurves(picture));

                // A box may not cross the other.
                lower.Value = lower.Maximum;
                // Pushing lower to its maximum and upper to its minimum still leaves upper above
                // lower.
                upper.Value = upper.Minimum;
                Assert.True(upper.Value > lower.Value);
            }
        }

        [Fact]
        public void HelpAboutAndExit()
        {
            Call("itmViewHelp_Click", form, EventArgs.Empty);
            // Opening help is expected to fail here, with code 1017.
            Assert.StartsWith("1017:Failed to open the help file:", dialogs.Messages.Last());
            Call("itmAboutVersion_Click", form, EventArgs.Empty);
            Assert.Equal("AboutVersion", dialogs.Messages.Last());
            Get<Button>("btnExit").PerformClick();
            // Exit disposes the form, not just hides it.
            Assert.True(form.IsDisposed);
        }
    }
}
