/*
 * Checks the batch window that enhances every image in one folder and saves the results into
 * another, driving it through its own drag-drop and button handlers. Each test writes small grey
 * PNGs into a fresh temporary folder, opens the window through Program.CreateWindow, drops the
 * source and target folders, and presses save. The Dialogs helper closes each modal box and keeps
 * its text in messages. When a progress dialog appears, Dialogs hands it to onProgress, so a test
 * can read its labels or press Stop. Dispose removes the whole temporary tree.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Caldafen.Application;
using Xunit;
using static Caldafen.Tests.TestWindows;

namespace Caldafen.Tests
{
    /// <summary>
    /// MultiLoadAndSave and its SaveImageProgress, driven through the window's own handlers.
    /// </summary>
    public class MultiLoadAndSaveTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps each test's files apart, because xUnit builds a new class
        /// instance for every test; Dispose deletes this tree recursively.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "h8-mls-" + Guid.NewGuid().ToString("N"));
        private readonly Dialogs dialogs = new Dialogs();
        /// <summary>
        /// Stays null unless a test sets it, and the null-conditional call then leaves each
        /// progress tick alone; only StopEndsTheBatch sets it.
        /// </summary>
        private Action<SaveImageProgress> onProgress;

        public MultiLoadAndSaveTests()
        {
            Directory.CreateDirectory(root);
            // Message boxes are modal: record their text and close them; let a test act on the progress dialog (offered at each tick).
            dialogs.OnDialog = f => onProgress?.Invoke((SaveImageProgress)f);
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
            dialogs.Dispose();
        }

        private List<string> messages => dialogs.Messages;

        /// <summary>
        /// Returns the path under root and creates the folder, so the same name can be asked for
        /// more than once without failing.
        /// </summary>
        private string Folder(string name)
        {
            string path = Path.Combine(root, name);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// A low-contrast grey image: half the pixels 100, a quarter 110, a quarter 140.
        /// </summary>
        private static void SaveLowContrast(string path, int size = 40)
        {
            using (var bmp = new Bitmap(size, size, PixelFormat.Format24bppRgb))
            {
                for (int y = 0; y < size; y++)
                {
                    for (int x = 0; x < size; x++)
                    {
                        // With size 40, columns 0–19 get 100, 20–29 get 110 (size*3/4 = 30) and
                        // 30–39 get 140, so every row repeats the half/quarter/quarter split.
                        int v = x < size / 2 ? 100 : x < size * 3 / 4 ? 110 : 140;
                        bmp.SetPixel(x, y, Color.FromArgb(v, v, v));
                    }
                }
                bmp.Save(path, ImageFormat.Png);
            }
        }

        /// <summary>
        /// The source is dropped before the target, so dropping the same folder twice reaches the
        /// window's same-folder check on the second drop.
        /// </summary>
        private MultiLoadAndSave OpenWindow(string from, string to)
        {
            var form = Show((MultiLoadAndSave)Program.CreateWindow(new[] { "MultiLoadAndSave" }));
            Drop(form, "txtFrom_DragDrop", from);
            Drop(form, "txtTo_DragDrop", to);
            return form;
        }

        private static void Save(MultiLoadAndSave form) => Press(form, "btnSaveMultiImageFile");

        [Theory]
        // curve values at 100 / 110 / 140, worked out from the histogram (50 %, 25 %, 25 %):
        // auto enhance = cumulative share × 255; gamma = ((i - lower) / (upper - lower))^(1/γ) × 256, at most 255;
        // auto gamma: 5-95 % range 100..140, n1 = 75 %, n2 = 25 % → γ = 3 × 0.2 + 1.5 = 2.1; mixed = mean of the two curves.
        [InlineData("rdoAutoEnhance", false, 1.0, "PNG", 128, 191, 255)]
        [InlineData("rdoGammaCorrection", false, 2.0, "BMP", 160, 168, 190)]
        [InlineData("rdoGammaCorrection", true, 1.0, "TIFF", 0, 132, 255)]
        [InlineData("rdoMixed", true, 1.0, "PNG", 64, 162, 255)]
        public void EachMethodEnhancesTheFolderIntoTheChosenFormat(string method, bool autoGamma, double gamma, string format,
            int at100, int at110, int at140)
        {
            string from = Folder("from"), to = Folder("to");
            SaveLowContrast(Path.Combine(from, "a.png"));
            SaveLowContrast(Path.Combine(from, "b.png"));
            var form = OpenWindow(from, to);
            var config = Get<EnhanceConfig>(form, "config");
            config.IsAutoGamma = autoGamma;
            config.Gamma = gamma;
            Get<RadioButton>(form, method).Checked = true;
            var formats = Get<ComboBox>(form, "cmbImageFileFormat");
            formats.SelectedIndex = formats.Items.IndexOf(format);

            Save(form);

            // The extension is picked by the combo box index, so this table only lines up if the
            // window lists its formats in the order JPG, PNG, GIF, TIFF, BMP.
            string extension = new[] { "jpg", "png", "gif", "tif", "bmp" }[formats.SelectedIndex];
            // Each output keeps its source file's base name and takes the chosen format's
            // extension; sorting the names makes the comparison independent of directory order.
            Assert.Equal(new[] { "a." + extension, "b." + extension }, Directory.GetFiles(to).Select(Path.GetFileName).OrderBy(n => n));
            using (var output = new Bitmap(Path.Combine(to, "b." + extension)))
            {
                // Columns 0, 25 and 39 fall in the 100, 110 and 140 bands of a 40-pixel image, and
                // every row is the same, so row 7 stands for the whole picture.
                Assert.Equal(new[] { at100, at110, at140 }, new[] { 0, 25, 39 }.Select(x => (int)output.GetPixel(x, 7).R));
                // Equal red and blue in the middle band show that the output is still grey.
                Assert.Equal(output.GetPixel(25, 7).R, output.GetPixel(25, 7).B);
            }
            // An empty list shows that the batch raised no message box.
            Assert.Empty(messages);
            form.Close();
        }

        [Fact]
        public void SameFolderIsRefusedAndANonImageIsSkipped()
        {
            string from = Folder("from"), to = Folder("to");
            SaveLowContrast(Path.Combine(from, "a.png"));
            SaveLowContrast(Path.Combine(from, "c.png"));
            // A file with a .png name but text content; the later file list shows it produces no
            // output.
            File.WriteAllText(Path.Combine(from, "b.png"), "not an image");
            var form = OpenWindow(from, from);
            var saveButton = Get<Button>(form, "btnSaveMultiImageFile");

            // Dropping the source folder as the target raises exactly one message box.
            Assert.Equal(new[] { "7:Same folder is selected. Select different folder." }, messages);
            Assert.Equal("", Get<TextBox>(form, "txtTo").Text);
            Assert.False(saveButton.Enabled);

            // The target folder gets a text file, and that file is then dropped in place of the
            // folder.
            File.WriteAllText(Path.Combine(to, "x.txt"), "");
            Drop(form, "txtTo_DragDrop", Path.Combine(to, "x.txt"));   // a dropped file stands for its folder
            Assert.Equal(to, Get<TextBox>(form, "txtTo").Text);
            Assert.True(saveButton.Enabled);

            Save(form);

            // a and c come out as .jpg under the default format, b.png has no output, and x.txt is
            // left alone.
            Assert.Equal(new[] { "a.jpg", "c.jpg", "x.txt" }, Directory.GetFiles(to).Select(Path.GetFileName).OrderBy(n => n));
            // Only the same-folder message is recorded, so skipping the unreadable file raised no
            // message box.
            Assert.Single(messages);
            form.Close();
        }

        [Fact]
        public void StopEndsTheBatch()
        {
            string from = Folder("from"), to = Folder("to");
            // Sixty copies of a 400×400 image give the batch enough work that Stop can arrive
            // before every file is written.
            SaveLowContrast(Path.Combine(from, "0.png"), 400);
            for (int i = 1; i < 60; i++)
            {
                File.Copy(Path.Combine(from, "0.png"), Path.Combine(from, i + ".png"));
            }
            var form = OpenWindow(from, to);
            string shownTotal = null;
            // Runs at each progress tick; once the current-count label shows something other than
            // empty or 0, it records the total and presses Stop.
            onProgress = p =>
            {
                var count = Get<Label>(p, "lblCurrentCount");
                if (count.Text != "" && count.Text != "0")
                {
                    shownTotal = Get<Label>(p, "lblTotalCount").Text;
                    Press(p, "btnStop");
                }
            };

            Save(form);   // returns when the progress dialog has closed

            Assert.Equal("60", shownTotal);
            // Half a second lets a save that was already running finish before the output folder
            // is counted.
            System.Threading.Thread.Sleep(500);
            // At least one file but no more than half of the 60 shows that the batch began and
            // then ended early.
            Assert.InRange(Directory.GetFiles(to).Length, 1, 30);
            form.Close();
        }
    }
}
