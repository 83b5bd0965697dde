/*
 * Drives the StereoViewer window, created through Program.CreateWindow, by calling its private
 * handlers and reading its private fields through reflection, while a TestWindows.Dialogs instance
 * answers each modal dialog from a timer. Each test gets its own temporary folder and a newly
 * shown window from the constructor. Pictures are built as two-colour JPEGs and loaded in one of
 * two ways: a button click that takes its path from the file-dialog queue, or a direct call to a
 * pane's DragDrop handler. Results are checked by sampling pixel colours with a tolerance. A modal
 * plain Form, the full-screen view, is handed to the script a test leaves in the fullScreen field.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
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
    /// The StereoViewer window, started as the program starts it and driven through its own handlers.
    /// </summary>
    public class StereoViewerTests : IDisposable
    {
        /// <summary>
        /// Instance members of either visibility, so Get and Call reach the window's private
        /// controls and handlers by name.
        /// </summary>
        private const BindingFlags any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        /// <summary>
        /// A folder unique to this test instance, holding every JPEG and MPO the test writes;
        /// Dispose deletes it recursively.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "h9-sv-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Message boxes are answered No unless a test changes it, so a size-mismatch question
        /// keeps the current pair by default.
        /// </summary>
        private readonly TestWindows.Dialogs dialogs = new TestWindows.Dialogs { MessageResult = DialogResult.No };
        private readonly StereoViewer form;
        /// <summary>
        /// Script for the next modal dialog that isn't AboutVersion; the dialog handler clears it
        /// before running it, so one script answers exactly one dialog.
        /// </summary>
        private Action<Form> fullScreen;

        public StereoViewerTests()
        {
            Directory.CreateDirectory(root);
            // AboutVersion is recorded; the full-screen window gets the script the test set.
            dialogs.OnDialog = f =>
            {
                if (f is AboutVersion)
                {
                    dialogs.Messages.Add("AboutVersion");
                    // Setting DialogResult closes the modal AboutVersion and returns control to
                    // the handler that opened it.
                    f.DialogResult = DialogResult.OK;
                }
                else
                {
                    // The only other dialog these tests expect is the full-screen view, which must
                    // be exactly a Form, not a subclass.
                    Assert.IsType<Form>(f);
                    Action<Form> script = fullScreen;
                    // Cleared before running, so a test can assert null to show the script ran. A
                    // second dialog would invoke null and throw; Dialogs records that error,
                    // closes the dialog, and rethrows the error on Dispose.
                    fullScreen = null;
                    script(f);
                }
            };
            // Created from the same argument list the program takes, so the window is chosen the
            // way the program chooses it.
            form = (StereoViewer)Program.CreateWindow(new[] { "StereoViewer" });
            // Shown without ShowDialog, so the constructor returns and the test can drive the live
            // window.
            form.Show();
        }

        public void Dispose()
        {
            // Disposed first: this stops the answering timer and rethrows the first error any
            // answer raised.
            dialogs.Dispose();
            form.Dispose();
            Directory.Delete(root, true);
        }

        /// <summary>
        /// GetField returns null for an unknown name, so a wrong name fails here with a
        /// NullReferenceException.
        /// </summary>
        private T Get<T>(string name) => (T)form.GetType().GetField(name, any).GetValue(form);

        /// <summary>
        /// Exceptions thrown inside the handler come out wrapped in a TargetInvocationException.
        /// </summary>
        private void Call(string name, params object[] args) => form.GetType().GetMethod(name, any).Invoke(form, args);

        /// <summary>
        /// Queues the path the button's file dialog will receive, then clicks. The final assert
        /// that the queue is empty proves a file dialog opened and took the path during the click.
        /// </summary>
        private void Click(string button, string file)
        {
            dialogs.Files.Enqueue(file);
            Get<Button>(button).PerformClick();
            Assert.Empty(dialogs.Files);
        }

        /// <summary>
        /// Calls the pane's handler, named after the picture box plus _DragDrop, with a FileDrop
        /// data object holding the single path.
        /// </summary>
        private void Drop(string picture, string file) =>
            Call(picture + "_DragDrop", form, new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { file }), 0, 0, 0, DragDropEffects.All, DragDropEffects.None));

        /// <summary>
        /// A JPEG of two colours, the upper half and the lower half, with (or without) an Exif APP1 block after its SOI.
        /// </summary>
        private string Jpeg(string name, Size size, Color upper, Color lower, bool exif = true)
        {
            using (var bmp = new Bitmap(size.Width, size.Height))
            using (var g = Graphics.FromImage(bmp))
            using (var stream = new MemoryStream())
            {
                // Clears the whole image to the lower colour, then paints the first Height/2 rows
                // (24 of 48) with the upper colour.
                g.Clear(lower);
                g.FillRectangle(new SolidBrush(upper), 0, 0, size.Width, size.Height / 2);
                // JPEG encoding is lossy, which is why colours are compared with Near rather than
                // for equality.
                bmp.Save(stream, ImageFormat.Jpeg);
                byte[] jpeg = stream.ToArray();
                byte[] app1 = { 0xFF, 0xE1, 0, 20, (byte)'E', (byte)'x', (byte)'i', (byte)'f', 0, 0, (byte)'I', (byte)'I', 42, 0, 8, 0, 0, 0, 0, 0, 0, 0 };
                string path = Path.Combine(root, name);
                // The two-byte SOI marker stays first and the APP1 segment follows it directly.
                // With exif false, the encoder's bytes are written unchanged; this is how the
                // refused plain JPEG is made.
                File.WriteAllBytes(path, exif ? jpeg.Take(2).Concat(app1).Concat(jpeg.Skip(2)).ToArray() : jpeg);
                return path;
            }
        }

        /// <summary>
        /// The centre of the upper half: on a 64x48 image, pixel (32, 12), well away from the
        /// colour boundary at row 24.
        /// </summary>
        private static Color Upper(System.Drawing.Image image) => ((Bitmap)image).GetPixel(image.Width / 2, image.Height / 4);

        /// <summary>
        /// Three quarters down: pixel (32, 36) on a 64x48 image, inside the lower colour.
        /// </summary>
        private static Color Lower(System.Drawing.Image image) => ((Bitmap)image).GetPixel(image.Width / 2, image.Height * 3 / 4);

        /// <summary>
        /// Sum of the channel differences under 60. For example, Red (255,0,0) against (240,10,5)
        /// gives 15+10+5 = 30, which counts as near.
        /// </summary>
        private static bool Near(Color a, Color b) => Math.Abs(a.R - b.R) + Math.Abs(a.G - b.G) + Math.Abs(a.B - b.B) < 60;

        /// <summary>
        /// Loads a left/right pair and saves it as an MPO.
        /// </summary>
        private string SavePair(string name, Color left, Color right)
        {
            // The left image has white below its colour and the right image has black, so the
            // lower halves tell the eyes apart after any exchange.
            Drop("picLeft", Jpeg(name + "-l.jpg", new Size(64, 48), left, Color.White));
            Drop("picRight", Jpeg(name + "-r.jpg", new Size(64, 48), right, Color.Black));
            string mpo = Path.Combine(root, name + ".mpo");
            Click("btnSaveMpoFile", mpo);
            return mpo;
        }

        [Fact]
        public void LoadLeftAndRightShowJpegsWithExifAndAskWhenTheSizesDiffer()
        {
            Click("btnLoadLeftImageFile", Jpeg("red.jpg", new Size(64, 48), Color.Red, Color.Red));
            Assert.True(Near(Color.Red, Upper(Get<PictureBox>("picLeft").Image)));
            // Save stays disabled while only one pane holds an image.
            Assert.False(Get<Button>("btnSaveMpoFile").Enabled);
            Drop("picRight", Jpeg("blue.jpg", new Size(64, 48), Color.Blue, Color.Blue));
            Assert.True(Near(Color.Blue, Upper(Get<PictureBox>("picRight").Image)));
            Assert.True(Get<Button>("btnSaveMpoFile").Enabled);
            Assert.True(Get<Button>("btnFullScreen").Enabled);

            // Another size: No keeps the pair; Yes takes the new image and clears the other side.
            string small = Jpeg("green.jpg", new Size(32, 24), Color.Lime, Color.Lime);
            Drop("picLeft", small);
            // A drop runs the same size check as the button. With the default No, the left pane
            // keeps its 64-pixel image.
            Assert.Equal("The image size is different between the left and the right. Continue to load?", dialogs.Messages.Last());
            Assert.Equal(64, Get<PictureBox>("picLeft").Image.Width);
            dialogs.MessageResult = DialogResult.Yes;
            // Answered Yes: the 32-pixel image is taken and the right pane is emptied, which
            // disables full screen again.
            Click("btnLoadLeftImageFile", small);
            Assert.Equal(32, Get<PictureBox>("picLeft").Image.Width);
            Assert.Null(Get<PictureBox>("picRight").Image);
            Assert.False(Get<Button>("btnFullScreen").Enabled);

            // A JPEG without Exif is refused with the window's message.
            Click("btnLoadRightImageFile", Jpeg("plain.jpg", new Size(32, 24), Color.Blue, Color.Blue, exif: false));
            Assert.Equal("0:Exif information not found for JPEG file", dialogs.Messages.Last());
            Assert.Null(Get<PictureBox>("picRight").Image);
        }

        [Fact]
        public void SaveMpoWritesThePairThatLoadMpoReadsBackAndTheKeysStepThroughTheFolder()
        {
            // Two MPOs in one folder give the key-stepping below somewhere to go.
            string a = SavePair("a", Color.Red, Color.Blue);
            string b = SavePair("b", Color.Lime, Color.Yellow);
            // A non-image file in the same folder; the folder list asserted below holds only the
            // two MPOs.
            File.WriteAllText(Path.Combine(root, "c.txt"), "not an image");
            // an MPO that can't be written says so
            Click("btnSaveMpoFile", Path.Combine(root, "missing", "d.mpo"));
            // The missing subfolder makes the write fail, and the window reports it in a message
            // box.
            Assert.StartsWith("0:Failed to open the file", dialogs.Messages.Last());

            // Load MPO: the first image (the right one saved) to the right pane, the second to the left.
            Click("btnLoadMpoFile", a);
            Assert.True(Near(Color.Blue, Upper(Get<PictureBox>("picRight").Image)));
            Assert.True(Near(Color.Black, Lower(Get<PictureBox>("picRight").Image)));
            Assert.True(Near(Color.Red, Upper(Get<PictureBox>("picLeft").Image)));
            // The folder's MPOs are remembered after a load; sorting makes the comparison
            // independent of the listing order.
            Assert.Equal(new[] { a, b }, Get<string[]>("mpoFileNameList").OrderBy(p => p));

            // 6 and the right arrow step to the next MPO of the folder, 4 and the left arrow back, round the list.
            Call("StereoViewer_KeyDown", form, new KeyEventArgs(Keys.D6));
            // From a, the next MPO is b, whose right image is yellow.
            Assert.True(Near(Color.Yellow, Upper(Get<PictureBox>("picRight").Image)));
            Call("StereoViewer_KeyDown", form, new KeyEventArgs(Keys.Right));
            // From b, Right wraps back to a in a list of two.
            Assert.True(Near(Color.Blue, Upper(Get<PictureBox>("picRight").Image)));
            Call("StereoViewer_KeyDown", form, new KeyEventArgs(Keys.Left));
            Call("StereoViewer_KeyDown", form, new KeyEventArgs(Keys.D4));
            // Two steps back in a list of two land on a again.
            Assert.True(Near(Color.Blue, Upper(Get<PictureBox>("picRight").Image)));

            // Exchange L<->R, through the File menu and by a drop: the first image goes to the left pane.
            Get<CheckBox>("chkExchangeLr").Checked = true;
            dialogs.Files.Enqueue(b);
            // With exchange checked, b's first stored image (its right one, yellow) shows in the
            // left pane and the second (lime) in the right.
            Call("itmLoadILeftmageFile_Click", form, EventArgs.Empty);
            Assert.True(Near(Color.Yellow, Upper(Get<PictureBox>("picLeft").Image)));
            Assert.True(Near(Color.Lime, Upper(Get<PictureBox>("picRight").Image)));
            Drop("picRight", a);
            // Blue, a's right image, is now on the left, so the drop was read as an MPO and
            // exchanged as well.
            Assert.True(Near(Color.Blue, Upper(Get<PictureBox>("picLeft").Image)));

            // A plain JPEG has no second image.
            Get<CheckBox>("chkExchangeLr").Checked = false;
            // Named .mpo and carrying Exif, but a plain single JPEG without MPF data.
            string jpeg = Jpeg("single.mpo", new Size(64, 48), Color.Red, Color.Red);
            Drop("picLeft", jpeg);
            Assert.Equal("1:MPF information not found", dialogs.Messages.Last());
            Assert.Null(Get<PictureBox>("picLeft").Image);
        }

        [Fact]
        public void FullScreenShowsBothEyesStepsWithTheArrowKeysAndEscReturns()
        {
            // b exists in the folder so the full-screen Right key has a next pair to step to.
            string a = SavePair("a", Color.Red, Color.Blue);
            SavePair("b", Color.Lime, Color.Yellow);
            Click("btnLoadMpoFile", a);

            var seen = new List<Bitmap>();
            fullScreen = window =>
            {
                Bitmap Shot()
                {
                    // Captured at the client size, so the two eyes split at Width/2.
                    var bmp = new Bitmap(window.ClientSize.Width, window.ClientSize.Height);
                    window.DrawToBitmap(bmp, new Rectangle(Point.Empty, bmp.Size));
                    return bmp;
                }
                seen.Add(Shot());
                // OnKeyDown is protected, so it is invoked by reflection; Right steps to b.
                window.GetType().GetMethod("OnKeyDown", any).Invoke(window, new object[] { new KeyEventArgs(Keys.Right) });
                seen.Add(Shot());
                // Character 27 is Esc. It closes the full-screen window, which ends the modal call
                // that the button click is waiting in.
                window.GetType().GetMethod("OnKeyPress", any).Invoke(window, new object[] { new KeyPressEventArgs((char)27) });
            };
            Get<Button>("btnFullScreen").PerformClick();
            // Null shows the script ran exactly once.
            Assert.Null(fullScreen);
            Assert.Equal(2, seen.Count);

            // Left eye on the left half, right eye on the right half, each the right way up.
            Bitmap first = seen[0], second = seen[1];
            int w = first.Width, h = first.Height;
            // Samples an eighth of the height above and below the middle, at a quarter and three
            // quarters across. On an 800x600 client these are (200, 225) and (200, 375). Upper
            // colour above and lower colour below show each eye is drawn upright.
            Assert.True(Near(Color.Red, first.GetPixel(w / 4, h / 2 - h / 8)));
            Assert.True(Near(Color.White, first.GetPixel(w / 4, h / 2 + h / 8)));
            Assert.True(Near(Color.Blue, first.GetPixel(w * 3 / 4, h / 2 - h / 8)));
            Assert.True(Near(Color.Black, first.GetPixel(w * 3 / 4, h / 2 + h / 8)));
            Assert.True(Near(Color.Lime, second.GetPixel(w / 4, h / 2 - h / 8)));
            Assert.True(Near(Color.Yellow, second.GetPixel(w * 3 / 4, h / 2 - h / 8)));

            // Esc returned to the window, which shows the pair stepped to.
            Assert.True(Near(Color.Yellow, Upper(Get<PictureBox>("picRight").Image)));
            // The main window is still visible after full screen and shows b, the pair stepped to
            // there.
            Assert.True(form.Visible);
        }

        [Fact]
        public void HelpAboutAndExit()
        {
            Call("itmViewHelp_Click", form, EventArgs.Empty);
            // The expected text says the help file can't be opened in the test run.
            Assert.StartsWith("1017:Failed to open the help file:", dialogs.Messages.Last());
            Call("itmAboutVersion_Click", form, EventArgs.Empty);
            Assert.Equal("AboutVersion", dialogs.Messages.Last());
            Call("itmExit_Click", form, EventArgs.Empty);
            // Exit disposes the window rather than only hiding it.
            Assert.True(form.IsDisposed);
        }
    }
}
