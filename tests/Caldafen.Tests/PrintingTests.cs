using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Caldafen.Application;
using Caldafen.Image;
using Caldafen.ImageProcess;
using DaldeRex;
using Xunit;

namespace Caldafen.Tests
{
    /// <summary>
    /// Issue 13: Page Setup, Print Preview and Print of HelpfulForm windows, on the CUPS PDF printer.
    /// </summary>
    public class PrintingTests
    {
        private static readonly string pdfFolder =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");

        #region Helpers
        /// <summary>
        /// Runs the action while a timer answers each modal window it opens with answer.
        /// </summary>
        private static void AnswerDialogs(Action action, Action<Form> answer)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (f.Modal && f.Visible)
                    {
                        answer(f);
                    }
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
        }

        private static void Accept(Form dialog)
        {
            if (dialog is PrintPreviewDialog)
            {
                dialog.Close();
            }
            else
            {
                ((Button)dialog.AcceptButton).PerformClick();
            }
        }

        private static void Click(Form window, string item)
        {
            var field = window.GetType().GetField(item, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            ((ToolStripItem)field.GetValue(window)).PerformClick();
        }

        /// <summary>
        /// Counts the pages the window's print document prints, and the margins of the last one.
        /// </summary>
        private static PrintDocument Document(HelpfulForm window)
        {
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            return (PrintDocument)(typeof(HelpfulForm).GetField("printBitmap", flags).GetValue(window)
                ?? typeof(HelpfulForm).GetField("printDataGridView", flags).GetValue(window));
        }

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
            return Directory.Exists(pdfFolder) ? Directory.GetFiles(pdfFolder, "*.pdf") : new string[0];
        }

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
            Rectangle[] aoiList = Enumerable.Range(0, rows).Select(i => new Rectangle(i % 8, 0, 4, 4)).ToArray();
            return new AreaStatisticsView(Gradient(16, 8), aoiList, null);
        }
        #endregion


        [Fact]
        public void Print_OfABitmapWindow_MakesAPdfWithTheWindowsBitmap()
        {
            using (var window = new ImageProcessView(Gradient(64, 48)))
            {
                window.Show();
                System.Windows.Forms.Application.DoEvents();
                int pages = 0;
                Document(window).PrintPage += (s, e) => ++pages;
                string[] before = Pdfs();
                AnswerDialogs(() => Click(window, "itmPrint"), Accept);
                Assert.Equal(1, pages);
                string pdf = WaitForNewPdf(before);
                Assert.NotNull(pdf);
                Assert.Contains("/Image", File.ReadAllText(pdf));
            }
        }

        [Fact]
        public void PrintPreview_ShowsTheBitmapPage_AndTablePrintingRunsOverSeveralPages()
        {
            using (var window = new ImageProcessView(Gradient(64, 48)))
            {
                window.Show();
                int pages = 0;
                Document(window).PrintPage += (s, e) => ++pages;
                AnswerDialogs(() => Click(window, "itmPrintPreview"), Accept);
                Assert.Equal(1, pages);
            }
            using (var table = LongTable(150))
            {
                table.Show();
                System.Windows.Forms.Application.DoEvents();
                int pages = 0;
                bool more = true;
                Document(table).PrintPage += (s, e) => { ++pages; more = e.HasMorePages; };
                AnswerDialogs(() => Click(table, "itmPrintPreview"), Accept);
                Assert.True(pages > 1, "pages: " + pages);
                Assert.False(more);
                pages = 0;
                string[] before = Pdfs();
                AnswerDialogs(() => Click(table, "itmPrint"), Accept);
                Assert.True(pages > 1, "pages: " + pages);
                Assert.NotNull(WaitForNewPdf(before));
            }
        }

        [Fact]
        public void PageSetup_KeepsTheMarginsForTheNextPrintAndTheNextStart()
        {
            string config = General.CombineExecutingPathAndFileName("PageSetupConfig.xml");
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
                window.Show();
                AnswerDialogs(() => Click(window, "itmPageSetup"), setLeftTo20mm);
                int left = ((PageSetupConfig)General.LoadConfig(config, typeof(PageSetupConfig))).Margins.Left;
                Assert.InRange(left, 78, 79);
                Rectangle bounds = Rectangle.Empty;
                Document(window).PrintPage += (s, e) => bounds = e.MarginBounds;
                AnswerDialogs(() => Click(window, "itmPrintPreview"), Accept);
                Assert.Equal(left, bounds.Left);
                AnswerDialogs(() => Click(window, "itmPageSetup"), readLeft);
                Assert.Equal("20", shown);
            }
            using (var nextStart = (HelpfulForm)Program.CreateWindow(new[] { "AreaStatisticsView", WriteImage() }))
            {
                nextStart.Show();
                shown = null;
                AnswerDialogs(() => Click(nextStart, "itmPageSetup"), readLeft);
                Assert.Equal("20", shown);
            }
        }

        private static string WriteImage()
        {
            string path = Path.Combine(Path.GetTempPath(), "printing-test.png");
            using (var bitmap = new Bitmap(16, 8))
            {
                bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            }
            return path;
        }
    }
}
