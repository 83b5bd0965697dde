/*
 * Prints HelpfulForm windows through their Page Setup, Print Preview and Print menu items and
 * checks the results. Each menu click runs through Answer, which hands every modal dialog to a
 * callback; Accept closes a preview once its pages exist, or presses any other dialog's accept
 * button. The tests count PrintPage events on the window's PrintDocument. After a real print they
 * take a snapshot of the PDFs in the user's PDF folder and wait for a new one to appear. The
 * page-setup test deletes PageSetupConfig.xml before and after it runs, and checks that a margin
 * set in the dialog is saved, used when printing and read again by a newly created window.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Caldafen.Application;
using Caldafen.Image;
using Caldafen.ImageProcess;
using DaldeRex;
using Xunit;
using static Caldafen.Tests.TestWindows;

namespace Caldafen.Tests
{
    /// <summary>
    /// Issue 13: Page Setup, Print Preview and Print of HelpfulForm windows, on the CUPS PDF printer.
    /// </summary>
    public class PrintingTests
    {
        /// <summary>
        /// New PDFs are looked for here; Pdfs takes the list before printing and WaitForNewPdf
        /// compares against it.
        /// </summary>
        private static readonly string pdfFolder =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");

        #region Helpers
        /// <summary>
        /// Clicks the window's menu item while each modal window it opens is answered with answer.
        /// </summary>
        private static void AnswerDialogs(Form window, string item, Action<Form> answer) =>
            Answer(() => Get<ToolStripItem>(window, item).PerformClick(), onDialog: answer);

        /// <summary>
        /// A preview that closed too early might not have asked for its pages, so the PrintPage
        /// counts would not be filled in yet.
        /// </summary>
        private static void Accept(Form dialog)
        {
            if (dialog is PrintPreviewDialog preview)
            {
                // closed once the preview has made its pages
                Assert.True(PumpUntil(() => Get<object>(preview.PrintPreviewControl, "page_infos") != null));
                dialog.Close();
            }
            else
            {
                ((Button)dialog.AcceptButton).PerformClick();
            }
        }

        /// <summary>
        /// Counts the pages the window's print document prints, and the margins of the last one.
        /// </summary>
        private static PrintDocument Document(HelpfulForm window) =>
            Get<PrintDocument>(window, "printBitmap") ?? Get<PrintDocument>(window, "printDataGridView");

        /// <summary>
        /// Every 200 ms, for up to 30 seconds, looks for a PDF missing from before; the non-zero
        /// length skips a file that has only just been created, and the extra 500 ms gives the
        /// writer time before the caller reads the file. Returns null on timeout.
        /// </summary>
        private static string WaitForNewPdf(string[] before)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < 30000)
            {
                string pdf = Directory.Exists(pdfFolder)
                    ? Directory.GetFiles(pdfFolder, "*.pdf").Except(before).FirstOrDefault() : null;
                if (pdf != null && new FileInfo(pdf).Length > 0)
                {
                    Thread.Sleep(500);
                    return pdf;
                }
                Thread.Sleep(200);
            }
            return null;
        }

        private static string[] Pdfs()
        {
            // An empty array when the folder does not exist lets Except and the polling loop run
            // before the first PDF has been written.
            return Directory.Exists(pdfFolder) ? Directory.GetFiles(pdfFolder, "*.pdf") : new string[0];
        }

        /// <summary>
        /// Each row holds 0, 1, …, width-1, so a 64×48 gradient repeats 0..63 on every row.
        /// </summary>
        private static SimpleImage Gradient(int width, int height)
        {
            double[] data = new double[width * height];
            for (int i = 0; i < data.Length; ++i)
            {
                data[i] = i % width;
            }
            return new SimpleImage(data, new Size(width, height));
        }

        private static AreaStatisticsView LongTable(int rows)
        {
            // Each rectangle is 4×4 with x cycling 0..7, so every area lies inside the 16×8 image;
            // 150 rows make a table longer than one page.
            Rectangle[] aoiList = Enumerable.Range(0, rows).Select(i => new Rectangle(i % 8, 0, 4, 4)).ToArray();
            return new AreaStatisticsView(Gradient(16, 8), aoiList, null);
        }
        #endregion


        [Fact]
        public void Print_OfABitmapWindow_MakesAPdfWithTheWindowsBitmap()
        {
            using (var window = new ImageProcessView(Gradient(64, 48)))
            {
                Show(window);
                int pages = 0;
                // The handler is added after Show and before the click, so it counts only the
                // pages of this print.
                Document(window).PrintPage += (s, e) => ++pages;
                string[] before = Pdfs();
                AnswerDialogs(window, "itmPrint", Accept);
                Assert.Equal(1, pages);
                string pdf = WaitForNewPdf(before);
                Assert.NotNull(pdf);
                // The PDF's raw text must hold an /Image entry, which shows that the window's
                // bitmap was embedded.
                Assert.Contains("/Image", File.ReadAllText(pdf));
            }
        }

        [Fact]
        public void PrintPreview_ShowsTheBitmapPage_AndTablePrintingRunsOverSeveralPages()
        {
            using (var window = new ImageProcessView(Gradient(64, 48)))
            {
                Show(window);
                int pages = 0;
                Document(window).PrintPage += (s, e) => ++pages;
                AnswerDialogs(window, "itmPrintPreview", Accept);
                Assert.Equal(1, pages);
            }
            using (var table = LongTable(150))
            {
                Show(table);
                int pages = 0;
                bool more = true;
                // more keeps HasMorePages from the last page, so false means the document ended by
                // itself rather than being cut short.
                Document(table).PrintPage += (s, e) => { ++pages; more = e.HasMorePages; };
                AnswerDialogs(table, "itmPrintPreview", Accept);
                Assert.True(pages > 1, "pages: " + pages);
                Assert.False(more);
                // The same handler counts the real print too, so the count restarts from zero.
                pages = 0;
                string[] before = Pdfs();
                AnswerDialogs(table, "itmPrint", Accept);
                Assert.True(pages > 1, "pages: " + pages);
                Assert.NotNull(WaitForNewPdf(before));
            }
        }

        [Fact]
        public void PageSetup_KeepsTheMarginsForTheNextPrintAndTheNextStart()
        {
            string config = General.CombineExecutingPathAndFileName("PageSetupConfig.xml");
            // Deleting the saved page setup first makes the dialog start from its defaults.
            File.Delete(config);
            Action<Form> setLeftTo20mm = dialog =>
            {
                Control left = dialog.Controls.Find("textbox_left", true).Single();
                left.Text = "20";
                Accept(dialog);
            };
            string shown = null;
            Action<Form> readLeft = dialog =>
            {
                shown = dialog.Controls.Find("textbox_left", true).Single().Text;
                Accept(dialog);
            };
            using (var window = new ImageProcessView(Gradient(64, 48)))
            {
                Show(window);
                AnswerDialogs(window, "itmPageSetup", setLeftTo20mm);
                // 20 mm is 78.74 hundredths of an inch, so the saved left margin may be rounded
                // down or up.
                int left = ((PageSetupConfig)General.LoadConfig(config, typeof(PageSetupConfig))).Margins.Left;
                Assert.InRange(left, 78, 79);
                Rectangle bounds = Rectangle.Empty;
                Document(window).PrintPage += (s, e) => bounds = e.MarginBounds;
                AnswerDialogs(window, "itmPrintPreview", Accept);
                // The preview's margin bounds begin at the saved left margin.
                Assert.Equal(left, bounds.Left);
                AnswerDialogs(window, "itmPageSetup", readLeft);
                Assert.Equal("20", shown);
            }
            // A window created through Program.CreateWindow stands for the next start and has to
            // read the margin back from the saved file.
            using (var nextStart = (HelpfulForm)Program.CreateWindow(new[] { "AreaStatisticsView", WriteImage() }))
            {
                Show(nextStart);
                shown = null;
                AnswerDialogs(nextStart, "itmPageSetup", readLeft);
                Assert.Equal("20", shown);
            }
            File.Delete(config);
        }

        private static string WriteImage()
        {
            // A fixed name in the temp folder; the blank 16×8 PNG only gives the new window an
            // image to open.
            string path = Path.Combine(Path.GetTempPath(), "printing-test.png");
            using (var bitmap = new Bitmap(16, 8))
            {
                bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            }
            return path;
        }
    }
}
