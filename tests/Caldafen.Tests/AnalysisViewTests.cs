/*
 * Tests for four analysis views: binarization, histogram, line profile and area statistics. Each
 * view is opened on a small synthetic or saved image and driven by calling its handlers by name.
 * The tests then check the callback values it raises, the pixels it prints into a bitmap, and the
 * PNG, CSV and XML files it writes. Each test gets its own temporary folder, and the four per-view
 * config files are deleted before and after each test, so colours one test saves can't reach
 * another. Pixel columns are found with the same graph-area arithmetic the views use, so the tests
 * follow the content panel's actual size.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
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
    /// Issue 7: BinarizationView, HistogramView, LineProfileView and AreaStatisticsView driven through their own
    /// handlers; the modal dialogs (file, colour, opacity) are answered by a timer.
    /// </summary>
    public class AnalysisViewTests : IDisposable
    {
        /// <summary>
        /// Every config file any view here may write; the constructor and Dispose both delete all
        /// of them, so a test that checks persistence must reopen its view within the same test.
        /// </summary>
        private static readonly string[] configs = { "BinarizationViewConfig.xml", "HistogramViewConfig.xml", "LineProfileViewConfig.xml", "AreaStatisticsViewConfig.xml" };
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets a fresh folder under a new
        /// GUID; the "N" format gives 32 hex digits with no hyphens.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "h7-views-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Filled by Open; Dispose disposes them all, even when a test fails before closing its
        /// view.
        /// </summary>
        private readonly List<Form> views = new List<Form>();

        public AnalysisViewTests()
        {
            Directory.CreateDirectory(folder);
            // Clears config files left by an earlier run, so each view starts from its default
            // colours and opacity.
            DeleteConfigs(configs);
        }

        public void Dispose()
        {
            views.ForEach(v => v.Dispose());
            DeleteConfigs(configs);
            // Recursive delete, which also removes every PNG and CSV that SaveAs put in the
            // folder.
            Directory.Delete(folder, true);
        }

        #region Helpers
        /// <summary>
        /// Builds the handler name from what ("Down", "Move" or "Up"); only the column varies, and
        /// every event uses row 100.
        /// </summary>
        private static void Mouse(Form view, string what, int x) => Handle(view, "cntMain_ContentPanel_Mouse" + what, At(x, 100));

        private static NumericUpDown Number(Form view, string name) => Get<NumericUpDownForToolStrip>(view, name).NumericControl;

        private static Control Content(Form view) => Get<ToolStripContainer>(view, "cntMain").ContentPanel;

        /// <summary>
        /// The graph rectangle inside the content panel; every pixel position the tests check is
        /// taken from it.
        /// </summary>
        private static Rectangle Area(Form view) => GraphDrawing.CalcGraphArea(Content(view).Size);

        /// <summary>The pixel column the view's mouse handlers map the value of the range to.</summary>
        private static int X(Form view, RangeD range, double value) =>
            new DblToIntMap(range, new DaldeRex.Range(Area(view).Left, Area(view).Right)).ThickXToFWithLimit(value);

        /// <summary>
        /// Asks the view to draw itself into a bitmap the size of its content panel by raising
        /// OnPrintBitmap, and returns the image the view put in the event arguments.
        /// </summary>
        private static Bitmap Printed(HelpfulForm view)
        {
            var e = new PrintBitmapEventArgs(Content(view).Size);
            view.raise_OnPrintBitmap(e);
            return e.PrintImage;
        }

        /// <summary>
        /// Compares ARGB integers, because Color equality also compares names, so Color.Navy would
        /// not equal a read-back pixel with the same channels.
        /// </summary>
        private static bool Is(Bitmap bmp, int x, int y, Color c) => bmp.GetPixel(x, y).ToArgb() == c.ToArgb();

        private T Open<T>(T view) where T : Form
        {
            // The view is recorded before it is shown, so it is disposed even if showing it
            // throws.
            views.Add(view);
            return Show(view);
        }

        /// <summary>Runs the view's handler while its dialog is answered (the file dialog with the path), and checks it was.</summary>
        private static void Modal(Form view, string handler, string path = null, Action<Form> answer = null) =>
            Assert.True(Answer(() => Handle(view, handler), path, answer).Answered > 0);

        /// <summary>Saves through the view's handler, typing the path into the file dialog.</summary>
        private string SaveAs(Form view, string handler, string fileName)
        {
            // Inside the test folder, so Dispose removes the file.
            string path = Path.Combine(folder, fileName);
            Modal(view, handler, path);
            return path;
        }

        private static void PickColor(Form view, string handler, Color color) =>
            Modal(view, handler, answer: f =>
            {
                // Sets the colour on the dialog found under the field name "owner", then closes it
                // with OK so the view takes the colour.
                Get<ColorDialog>(f, "owner").Color = color;
                f.DialogResult = DialogResult.OK;
            });

        private static void PickOpacity(Form view, int opacity) =>
            Modal(view, "itmGraphOpacity_Click", answer: f =>
            {
                // Sets the opacity box, then confirms with the OK button.
                Get<NumericUpDown>(f, "numOpacity").Value = opacity;
                Press(f, "btnOk");
            });

        /// <summary>width x height, left half 0 and right half 100.</summary>
        private static SimpleImage TwoLevels(int width = 20, int height = 10)
        {
            var image = new SimpleImage(new Size(width, height));
            for (int i = 0; i < image.Data.Length; i++)
            {
                // The value depends only on the column i % width. With the default 20x10 image,
                // columns 0..9 are 0 and 10..19 are 100, giving 100 pixels at each level.
                image.Data[i] = i % width < width / 2 ? 0.0 : 100.0;
            }
            return image;
        }

        /// <summary>8x6, value x * 10 + y + 0.25.</summary>
        private static SimpleImage Grid()
        {
            var image = new SimpleImage(new Size(8, 6));
            for (int i = 0; i < image.Data.Length; i++)
            {
                // Column i % 8 and row i / 8; for example, i = 10 is column 2, row 1, so the value
                // is 21.25.
                image.Data[i] = i % 8 * 10 + i / 8 + 0.25;
            }
            return image;
        }
        #endregion

        #region BinarizationView
        [Fact]
        public void Binarization_ShowsTheHistogramWithTheThresholdLine()
        {
            var raised = new List<double>();
            // Threshold 30 over limits 0..100; the callback collects each threshold the view
            // raises.
            var view = Open(new BinarizationView(TwoLevels(), 30.0, new RangeD(0.0, 100.0), raised.Add));
            Bitmap bmp = Printed(view);
            Rectangle r = Area(view);

            // The view raises its starting threshold once while it opens.
            Assert.Equal(new[] { 30.0 }, raised);
            Assert.True(Is(bmp, X(view, ColorMapBar.thresholdRange, 30.0), r.Top + r.Height / 2, Color.OrangeRed));
            // all pixels are in the first and the last class: full bars at both ends (lime at 70 % opacity), none between
            Assert.Equal(Color.FromArgb(0, 179, 0).ToArgb(), bmp.GetPixel(r.Left + 1, r.Top + 2).ToArgb());
            Assert.Equal(Color.FromArgb(0, 179, 0).ToArgb(), bmp.GetPixel(r.Right - 1, r.Top + 2).ToArgb());
            Assert.True(Is(bmp, r.Left + r.Width / 2, r.Bottom - 3, Color.Black));
        }

        [Fact]
        public void Binarization_DraggingAndTypingMoveTheThreshold()
        {
            var raised = new List<double>();
            var view = Open(new BinarizationView(TwoLevels(), 30.0, new RangeD(0.0, 100.0), raised.Add));
            NumericUpDown number = Number(view, "numThreshold");
            // Pixel columns for 60 and 80, which the drag below presses and moves to.
            int x60 = X(view, ColorMapBar.thresholdRange, 60.0), x80 = X(view, ColorMapBar.thresholdRange, 80.0);

            Mouse(view, "Down", x60);
            // Precision 0, because a pixel column maps back to a value only to within one column's
            // width.
            Assert.Equal(60.0, view.Threshold, 0);
            Mouse(view, "Move", x80);
            Mouse(view, "Up", x80);
            // A move after the button is released must leave the threshold at 80.
            Mouse(view, "Move", x60);   // the drag has ended
            Assert.Equal(80.0, view.Threshold, 0);
            Assert.Equal(view.Threshold, raised.Last());
            // The numeric box is kept in step with the dragged threshold.
            Assert.Equal((decimal)view.Threshold, number.Value);
            Assert.True(Is(Printed(view), x80, Area(view).Top + 5, Color.OrangeRed));

            // A typed value is taken exactly, so no tolerance is needed here, unlike the drag.
            number.Value = 25m;
            Assert.Equal(25.0, view.Threshold);
            Assert.Equal(25.0, raised.Last());
            Assert.True(Is(Printed(view), X(view, ColorMapBar.thresholdRange, 25.0), Area(view).Top + 5, Color.OrangeRed));
        }

        [Fact]
        public void Binarization_SavesTheGraphAsImageAndCsv()
        {
            var view = Open(new BinarizationView(TwoLevels(), 30.0, new RangeD(0.0, 100.0), t => { }));

            string png = SaveAs(view, "itmSaveAsImageFile_Click", "graph.png");
            using (var saved = new Bitmap(png))
            {
                // The saved image has the size of the content panel.
                Assert.Equal(Content(view).Size, saved.Size);
            }

            string[] csv = File.ReadAllLines(SaveAs(view, "itmSaveAsCsvFile_Click", "graph.csv"));
            Assert.Equal("Intensity,Count", csv[0]);
            // One header row plus one row per tone class.
            Assert.Equal(ColorMapBar.toneCount + 1, csv.Length);
            double[][] rows = csv.Skip(1).Select(l => l.Split(',').Select(double.Parse).ToArray()).ToArray();
            Assert.Equal(100.0, rows[0][1]);
            Assert.Equal(100.0, rows.Last()[1]);
            // The 200 pixels of the 20x10 image all fall in the first and last classes, 100 each.
            Assert.Equal(200.0, rows.Sum(row => row[1]));
            // These centres take classes 100/256 wide, so the first is centred at about 0.195.
            Assert.Equal(100.0 / 256 * 0.5, rows[0][0], 6);          // the centre of the first class
            Assert.Equal(100.0 - 100.0 / 256 * 0.5, rows.Last()[0], 6);
        }

        [Fact]
        public void Binarization_KeepsColoursAndOpacityInItsXml()
        {
            var view = Open(new BinarizationView(TwoLevels(), 30.0, new RangeD(0.0, 100.0), t => { }));
            PickColor(view, "itmBackColor_Click", Color.Navy);
            PickColor(view, "itmThresholdColor_Click", Color.Cyan);
            // At full opacity the bars are pure lime, not the blended 179 of the default.
            PickOpacity(view, 100);
            Bitmap bmp = Printed(view);
            Rectangle r = Area(view);
            Assert.True(Is(bmp, 1, 1, Color.Navy));
            Assert.True(Is(bmp, X(view, ColorMapBar.thresholdRange, 30.0), r.Top + 5, Color.Cyan));
            Assert.True(Is(bmp, r.Left + 1, r.Top + 2, Color.Lime));

            // Exit closes the view with OK and writes its XML, which the reopened view reads its
            // background from.
            Handle(view, "itmExit_Click");
            Assert.Equal(DialogResult.OK, view.DialogResult);
            Assert.True(File.Exists(General.CombineExecutingPathAndFileName("BinarizationViewConfig.xml")));
            var again = Open(new BinarizationView(TwoLevels(), 30.0, new RangeD(0.0, 100.0), t => { }));
            Assert.True(Is(Printed(again), 1, 1, Color.Navy));
        }
        #endregion

        #region HistogramView
        [Fact]
        public void Histogram_ColorMap_DragsTheNearerThresholdAndKeepsLowerBelowUpper()
        {
            var raised = new List<RangeD>();
            // Colour-map form: thresholds 20..80 over limits 0..100; the callback also checks it
            // is never told the image is phase.
            var view = Open(new HistogramView(TwoLevels(), new RangeD(20.0, 80.0), new RangeD(0.0, 100.0), (t, isPhase) => { Assert.False(isPhase); raised.Add(t); }));
            RangeD range = ColorMapBar.thresholdRange;
            Rectangle r = Area(view);
            Bitmap bmp = Printed(view);
            Assert.True(Is(bmp, X(view, range, 20.0), r.Top + 5, Color.OrangeRed));
            Assert.True(Is(bmp, X(view, range, 80.0), r.Top + 5, Color.OrangeRed));

            // 30 is 10 from the lower threshold and 50 from the upper, so the lower one moves.
            Mouse(view, "Down", X(view, range, 30.0));   // nearer the lower
            Mouse(view, "Move", X(view, range, 95.0));   // past the upper: held below it
            Mouse(view, "Up", X(view, range, 95.0));
            // A drag past the upper threshold stops the lower one a single increment of its box
            // below the upper.
            Assert.Equal(80.0 - ColorMapBar.ViewFeature.numLowerThreshold.Increment, view.Thresholds.Lower, 6);
            Assert.Equal(80.0, view.Thresholds.Upper);

            // The lower threshold now sits just under 80, and 90 is nearer the upper one, so the
            // upper one moves.
            Mouse(view, "Down", X(view, range, 90.0));   // nearer the upper
            Mouse(view, "Up", X(view, range, 90.0));
            Assert.Equal(90.0, view.Thresholds.Upper, 0);
            Assert.Equal(view.Thresholds, raised.Last());
            Assert.Equal((decimal)view.Thresholds.Upper, Number(view, "numUpperThreshold").Value);

            Number(view, "numUpperThreshold").Value = 10m;   // typed below the lower
            // An upper value typed below the lower one is raised to one increment above the lower.
            Assert.Equal(view.Thresholds.Lower + ColorMapBar.ViewFeature.numUpperThreshold.Increment, view.Thresholds.Upper, 6);
            Number(view, "numLowerThreshold").Value = 5m;
            Assert.Equal(new RangeD(5.0, view.Thresholds.Upper), raised.Last());
            Assert.True(Is(Printed(view), X(view, range, 5.0), r.Top + 5, Color.OrangeRed));

            // Closing also writes the config, as Exit does in the binarization test.
            view.Close();
            Assert.True(File.Exists(General.CombineExecutingPathAndFileName("HistogramViewConfig.xml")));
        }

        [Fact]
        public void Histogram_Phase_MapsDegreesOverRadiansAndLetsThresholdsCross()
        {
            var image = new SimpleImage(new Size(4, 1));
            // Two pixels at -π and two at 3.0 radians; the phase form takes its thresholds in
            // degrees, here 10..350.
            image.Data[0] = image.Data[1] = -Math.PI;
            image.Data[2] = image.Data[3] = 3.0;
            var raised = new List<RangeD>();
            var view = Open(new HistogramView(image, new RangeD(10.0, 350.0), (t, isPhase) => { Assert.True(isPhase); raised.Add(t); }));
            RangeD range = PhaseBar.thresholdRange;

            Mouse(view, "Down", X(view, range, 20.0));
            // Unlike the colour-map form, a lower threshold dragged past the upper one is kept at
            // 355.
            Mouse(view, "Up", X(view, range, 355.0));    // the lower may pass the upper in phase
            Assert.Equal(new RangeD(view.Thresholds.Lower, 350.0), raised.Last());
            Assert.Equal(355.0, view.Thresholds.Lower, 0);
            Assert.True(Is(Printed(view), X(view, range, view.Thresholds.Lower), Area(view).Top + 5, Color.OrangeRed));

            string[] csv = File.ReadAllLines(SaveAs(view, "itmSaveAsCsvFile_Click", "phase.csv"));
            double[][] rows = csv.Skip(1).Select(l => l.Split(',').Select(double.Parse).ToArray()).ToArray();
            // Classes are 2π/256 wide over -π..π, so the first centre is -π + π/256, and it holds
            // the two -π pixels.
            Assert.Equal(-Math.PI + Math.PI / 256, rows[0][0], 6);
            Assert.Equal(2.0, rows[0][1]);
            Assert.Equal(4.0, rows.Sum(row => row[1]));
        }
        #endregion

        #region LineProfileView
        /// <summary>
        /// Each line runs from (X, Y) to (X + Width, Y + Height) inclusive: a horizontal line along
        /// row 2, a vertical line at column 3, and the two diagonals, the last from (0, 5) up to
        /// (7, 0).
        /// </summary>
        private static readonly Rectangle[] lois =
        {
            new Rectangle(0, 2, 7, 0), new Rectangle(3, 0, 0, 5), new Rectangle(0, 0, 7, 5), new Rectangle(0, 5, 7, -5),
        };

        [Fact]
        public void LineProfile_ChoosesTheLoiAndSavesItsProfile()
        {
            var raised = new List<int>();
            var view = Open(new LineProfileView(Grid(), lois, raised.Add));
            var buttons = new[] { "btnLoi1", "btnLoi2", "btnLoi3", "btnLoi4" }.Select(b => Get<ToolStripButton>(view, b)).ToArray();

            // The second button raises the zero-based index 1, and only that button ends up
            // checked.
            buttons[1].PerformClick();
            Assert.Equal(new[] { 1 }, raised);
            Assert.Equal(new[] { false, true, false, false }, buttons.Select(b => b.Checked));
            string[] csv = File.ReadAllLines(SaveAs(view, "itmSaveAsCsvFile_Click", "loi2.csv"));
            // Column 3 of the grid, rows 0..5: 3 × 10 + y + 0.25.
            Assert.Equal(new[] { "Y,Intensity", "0,30.25", "1,31.25", "2,32.25", "3,33.25", "4,34.25", "5,35.25" }, csv);

            buttons[3].PerformClick();
            csv = File.ReadAllLines(SaveAs(view, "itmSaveAsCsvFile_Click", "loi4.csv"));
            Assert.Equal(3, raised.Last());
            Assert.Equal("X,Intensity", csv[0]);
            // (0, 5) gives 0 × 10 + 5 + 0.25; (7, 0) gives 70.25.
            Assert.Equal("0,5.25", csv[1]);      // from the bottom left
            Assert.Equal("7,70.25", csv[8]);     // to the top right
        }

        [Fact]
        public void LineProfile_CursorFollowsTheDragAndItsBox()
        {
            var view = Open(new LineProfileView(Grid(), lois, null));
            NumericUpDown cursor = Number(view, "numCursor");
            // Maps profile indexes 0..7 of the 8-point horizontal line onto the graph columns.
            var map = new IntToIntMap(new DaldeRex.Range(0, 7), new DaldeRex.Range(Area(view).Left, Area(view).Right));
            Color color = Color.OrangeRed;

            Mouse(view, "Down", map.XToF(2));
            Mouse(view, "Move", map.XToF(5));
            Mouse(view, "Up", map.XToF(6));
            Mouse(view, "Move", map.XToF(1));   // the drag has ended
            // The cursor stays where the button was released (6), not where the later move went.
            Assert.Equal(6m, cursor.Value);
            Assert.True(Is(Printed(view), map.XToF(6), Area(view).Top + Area(view).Height / 2, color));

            cursor.Value = 3m;
            Assert.True(Is(Printed(view), map.XToF(3), Area(view).Top + Area(view).Height / 2, color));

            // The vertical line has 6 points, so the cursor's maximum becomes 5 and its value
            // resets to 0.
            Handle(view, "btnLoi2_Click");       // the cursor spans the new profile
            Assert.Equal(5m, cursor.Maximum);
            Assert.Equal(0m, cursor.Value);
        }

        [Fact]
        public void LineProfile_KeepsColoursAndOpacityInItsXml()
        {
            var view = Open(new LineProfileView(Grid(), lois, null));
            PickColor(view, "itmCursorColor_Click", Color.Cyan);
            PickOpacity(view, 40);
            view.Close();

            var again = Open(new LineProfileView(Grid(), lois, null));
            // The reopened view reads its opacity and cursor colour back from the XML written on
            // Close.
            Assert.Equal(40, Get<LineProfileViewConfig>(again, "config").GraphOpacity);
            Assert.True(Is(Printed(again), Area(again).Left, Area(again).Top + Area(again).Height / 2, Color.Cyan));
        }
        #endregion

        #region AreaStatisticsView
        private static string[] Row(DataGridView table, int row) =>
            table.Rows[row].Cells.Cast<DataGridViewCell>().Select(c => c.Value.ToString()).ToArray();

        [Fact]
        public void AreaStatistics_TabulatesEachArea()
        {
            var image = new SimpleImage(new Size(4, 4));
            for (int i = 0; i < 16; i++)
            {
                // Values 0..15 in row order, so (x, y) holds 4y + x.
                image.Data[i] = i;
            }
            var raised = new List<int>();
            // Corners are inclusive and negative sizes count backwards. The first area holds 0, 1,
            // 4, 5: sum 10, mean 2.5, squared deviations 6.25 + 2.25 + 2.25 + 6.25 = 17, so the
            // variance is 17 / 4 = 4.25 and σ is 2.0616. The second area holds 10, 11, 14, 15,
            // with sum 50.
            var view = Open(new AreaStatisticsView(image, new[] { new Rectangle(0, 0, 1, 1), new Rectangle(3, 3, -1, -1) }, raised.Add));
            var table = Get<DataGridView>(view, "dgvStatistics");

            Assert.Equal(new[] { "1", "10", "4", "2.5", "4.25", "2.0616", "0", "5" }, Row(table, 0));
            Assert.Equal(new[] { "2", "50", "4", "12.5", "4.25", "2.0616", "10", "15" }, Row(table, 1));

            // Selecting a cell in the second row raises the zero-based area index 1.
            table.CurrentCell = table[0, 1];
            Assert.Equal(1, raised.Last());

            var e = new PrintDataGridViewEventArgs();
            view.raise_OnPrintDataGridView(e);
            Assert.Same(table, e.PrintTable);

            // Read as Shift-JIS, the encoding the view's CSV uses for the header with σ.
            string[] csv = File.ReadAllLines(SaveAs(view, "itmSaveAsCsvFile_Click", "areas.csv"), General.shiftJisEncoding);
            Assert.Equal(new[] { "No.,Sum,Pixels,Average,P. Variance,σ,Min Vaule,Max Value", "1,10,4,2.5,4.25,2.0616,0,5" }, csv.Take(2));

            view.Close();
            Assert.True(File.Exists(General.CombineExecutingPathAndFileName("AreaStatisticsViewConfig.xml")));
        }

        [Fact]
        public void AreaStatistics_AmplitudeAndPhaseForms()
        {
            var amp = new SimpleImage(new Size(2, 2));
            var phase = new SimpleImage(new Size(2, 2));
            for (int i = 0; i < 4; i++)
            {
                amp.Data[i] = 1.0 + i;
                phase.Data[i] = i == 0 || i == 3 ? Math.PI - 0.1 : -Math.PI + 0.1;   // around ±π, balanced by the amplitudes
            }
            var aoi = new[] { new Rectangle(0, 0, 1, 1) };

            var ampView = Open(new AreaStatisticsView(true, amp, phase, aoi, null));
            // Amplitudes 1..4: mean 2.5, population variance (2.25 + 0.25 + 0.25 + 2.25) / 4 =
            // 1.25, σ 1.118.
            Assert.Equal(new[] { "1", "10", "4", "2.5", "1.25", "1.118", "1", "4" }, Row(Get<DataGridView>(ampView, "dgvStatistics"), 0));

            // The weights on each side are equal, 1 + 4 and 2 + 3, and each phase lies 0.1 from π,
            // so every wrapped deviation squares to 0.01.
            var phaseView = Open(new AreaStatisticsView(false, amp, phase, aoi, null));
            string[] row = Row(Get<DataGridView>(phaseView, "dgvStatistics"), 0);
            Assert.Equal(Math.PI, Math.Abs(double.Parse(row[3])), 4);   // the circular average
            Assert.Equal(0.01, double.Parse(row[4]), 6);                // deviations wrapped across ±π
            Assert.Equal(0.1, double.Parse(row[5]), 6);
        }
        #endregion

        [Fact]
        public void Start_OpensEachViewOnTheImageFile()
        {
            string path = Path.Combine(folder, "start.png");
            using (var bmp = new Bitmap(8, 6, PixelFormat.Format24bppRgb))
            {
                // Grey level x × 30 + y, ranging from 0 at (0, 0) to 215 at (7, 5).
                for (int x = 0; x < 8; x++) for (int y = 0; y < 6; y++) bmp.SetPixel(x, y, Color.FromArgb(x * 30 + y, x * 30 + y, x * 30 + y));
                bmp.Save(path, ImageFormat.Png);
            }

            var histogram = Open((HistogramView)Program.CreateWindow(new[] { "HistogramView", path }));
            // The limits come from the image's extremes, 0 and 7 × 30 + 5 = 215.
            Assert.Equal(new RangeD(0.0, 215.0), new RangeD(Math.Round(histogram.Limits.Lower, 6), Math.Round(histogram.Limits.Upper, 6)));
            Assert.Equal(ColorMapBar.thresholdRange, histogram.Thresholds);
            Assert.False(histogram.IsPhase);

            var profile = Open((LineProfileView)Program.CreateWindow(new[] { "LineProfileView", path }));
            var profiles = Get<PointD[][]>(profile, "profiles");
            // Two lines span the width and one spans the 6-pixel height; the 8 points of the last
            // imply the diagonals are sampled once per column.
            Assert.Equal(new[] { 8, 6, 8, 8 }, profiles.Select(p => p.Length));
            Assert.Equal(213.0, profiles[0][7].Y, 3);   // middle row, right end: 7 * 30 + 3
            Assert.Equal(124.0, profiles[1][4].Y, 3);   // middle column: 4 * 30 + 4
            // The fourth line runs from the bottom left, 0 × 30 + 5, to the top right, 7 × 30 + 0.
            Assert.Equal(new[] { 5.0, 210.0 }, new[] { profiles[3][0].Y, profiles[3][7].Y }.Select(v => Math.Round(v, 3)));

            var areas = Open((AreaStatisticsView)Program.CreateWindow(new[] { "AreaStatisticsView", path }));
            var table = Get<DataGridView>(areas, "dgvStatistics");
            Assert.Equal(4, table.Rows.Count);
            Assert.All(Enumerable.Range(0, 4), i => Assert.Equal("12", Row(table, i)[2]));
            // Four 4x3 quadrants, 12 pixels each. Their minimums are their top-left corners: 0, 4
            // × 30 = 120, row 3 giving 3, and 123.
            Assert.Equal(new[] { "0", "120", "3", "123" }, Enumerable.Range(0, 4).Select(i => Row(table, i)[6]));

            // With no image path, no window is created.
            Assert.Null(Program.CreateWindow(new[] { "HistogramView" }));
        }
    }
}
