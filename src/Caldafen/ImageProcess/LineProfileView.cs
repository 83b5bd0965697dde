/*
 * Shows, in a resizable form, how image intensity varies along up to four lines of interest
 * (LOIs), each given as a rectangle whose top-left corner and bottom-right corner are the line's
 * two ends. The constructor samples every line into a profile once. Every paint, image save and
 * print then rebuilds the whole graph for the selected LOI through MakeBitmap. A cursor, driven
 * either by the numeric box in the cursor tool strip or by dragging on the graph, marks one
 * position and prints its intensity. Colours, opacity, window size and tool strip positions live
 * in a config object that is loaded when the window handle is created and saved on closing, so the
 * drawing code needs that load to have run first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DaldeRex;
using Caldafen.Image;

namespace Caldafen.ImageProcess
{
    public class LineProfileView : HelpfulForm
    {
        private ToolStripContainer cntMain;
        private MenuStrip mnuMainMenu;
        private ToolStripMenuItem itmFile;
        private ToolStripMenuItem itmExit;
        private ToolTip tipLineProfileView;
        private ToolStripSeparator sepPrint;
        private ToolStripMenuItem itmPageSetup;
        private ToolStripMenuItem itmPrintPreview;
        private ToolStripMenuItem itmPrint;
        private ToolStripMenuItem itmSaveAsImageFile;
        private ToolStripMenuItem itmSaveAsCsvFile;
        private ToolStrip tolFile;
        private ToolStripButton btnSaveAsImgeFile;
        private ToolStripButton btnSaveAsCsvFile;
        private ToolStripSeparator tspSaveAsCsvFile;
        private ToolStripButton btnPageSetup;
        private ToolStripButton btnPrintPreview;
        private ToolStripButton btnPrint;
        private ToolStrip tolLoiSelection;
        private ToolStripButton btnLoi1;
        private ToolStripButton btnLoi2;
        private ToolStripButton btnLoi3;
        private ToolStripButton btnLoi4;
        private ToolStripMenuItem viewToolStripMenuItem;
        private ToolStripMenuItem itmBackColor;
        private ToolStripMenuItem itmGraphColor;
        private ToolStripMenuItem itmGridColor;
        private ToolStripMenuItem itmTickMarkLabelColor;
        private ToolStripMenuItem itmAxesLabelColor;
        private ToolStripMenuItem itmCursorColor;
        private ToolStripSeparator sepCursorColor;
        private ToolStripMenuItem itmGraphOpacity;
        private ToolStrip tolCursor;
        private ToolStripLabel lblCursor;
        private ToolStripSeparator sepSaveAsCsvFile;

        /// <summary>
        /// Cursor settings: whole-number positions stepped by one. SetCursorFeature passes the same
        /// values as literals.
        /// </summary>
        private abstract class ViewFeature
        {
            private ViewFeature() { }

            public const int decimapPlacesOfCursor = 0;
            public const int incrementOfCursor = 1;
        }

        /// <summary>
        /// Combined with the executing path, so the config is read from and written to the folder
        /// holding the executable.
        /// </summary>
        private const string configFileName = "LineProfileViewConfig.xml";

        /// <summary>
        /// Created in the constructor and inserted into tolCursor after lblCursor. Its Value is the
        /// cursor position in profile coordinates.
        /// </summary>
        private NumericUpDownForToolStrip numCursor;

        private IContainer components;

        private void HandleCreatedHandler([In] object sender, [In] EventArgs e)
        {
            // Mono: the numeric box widens its tool strip.
            this.numCursor.NumericControl.MinimumSize = this.numCursor.Size;
            // Defaults are created first, so a load that throws AoException still leaves a usable
            // config for MakeBitmap, which reads colours from it on every paint.
            this.config = new LineProfileViewConfig();
            try
            {
                this.config = (LineProfileViewConfig)General.LoadConfig(General.CombineExecutingPathAndFileName(LineProfileView.configFileName), typeof(LineProfileViewConfig));
                // Called only on a config that came from the file; the defaults skip it.
                this.config.Fix();
            }
            catch (AoException)
            {
            }
            Size windowSize = this.config.WindowSize;
            this.Size = windowSize;
            // Each tool strip is paired with its default docking position from PrivateDefault.
            // ReplaceConfigList is then given the saved list to apply over these pairs.
            this.ToolStripConfigList = new ToolStripConfig[]
            {
                new ToolStripConfig(LineProfileView.PrivateDefault.mnuMainMenuConfig, this.mnuMainMenu),
                new ToolStripConfig(LineProfileView.PrivateDefault.tolFileConfig, this.tolFile),
                new ToolStripConfig(LineProfileView.PrivateDefault.tolLoiSelectionConfig, this.tolLoiSelection),
                new ToolStripConfig(LineProfileView.PrivateDefault.tolCursorConfig, this.tolCursor)
            };
            ToolStripConfig.ReplaceConfigList(this.ToolStripConfigList, this.config.ToolStripConfigList);
        }

        private void HandleDestroyedHandler([In] object sender, [In] EventArgs e)
        {
        }

        private void LineProfileView_Load([In] object sender, [In] EventArgs e)
        {
            // The handle is created before Load fires, so the saved size is already set when the
            // saved window state is applied here.
            this.WindowState = this.config.WindowState;
        }

        private void LineProfileView_FormClosing([In] object sender, [In] FormClosingEventArgs e)
        {
            // The live tool strip layout, window state and size are copied into the config before
            // saving. A failed save is swallowed so the form still closes.
            this.config.ToolStripConfigList = this.ToolStripConfigList;
            this.config.WindowState = this.WindowState;
            Size size = this.Size;
            this.config.WindowSize = size;
            try
            {
                General.SaveConfig(General.CombineExecutingPathAndFileName(LineProfileView.configFileName), this.config);
            }
            catch (AoException)
            {
            }
        }

        private void cntMain_ContentPanel_MouseDown([In] object sender, [In] MouseEventArgs e)
        {
            // A press starts a drag only when none is in progress. A second press during a drag is
            // ignored.
            if (!this.isCursorChanging)
            {
                this.MoveCursor(e);
                this.isCursorChanging = true;
            }
        }

        private void cntMain_ContentPanel_MouseMove([In] object sender, [In] MouseEventArgs e)
        {
            if (this.isCursorChanging)
            {
                // Mouse moves change the cursor only while the button is held after a press on the
                // panel.
                this.MoveCursor(e);
            }
        }

        private void cntMain_ContentPanel_MouseUp([In] object sender, [In] MouseEventArgs e)
        {
            if (this.isCursorChanging)
            {
                // The release updates the cursor one last time and then ends the drag.
                this.MoveCursor(e);
                this.isCursorChanging = false;
            }
        }

        private void cntMain_ContentPanel_Paint([In] object sender, [In] PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            Size size = this.cntMain.ContentPanel.Size;
            // The graph is redrawn at the panel's current size into a temporary bitmap, copied at
            // the origin without scaling, and disposed after each paint.
            using (Bitmap graphImage = this.MakeBitmap(size))
            {
                Point point = new Point(0, 0);
                graphics.DrawImageUnscaled(graphImage, point);
            }
        }

        private void btnLoi1_Click([In] object sender, [In] EventArgs e)
        {
            // The four LOI buttons act as radio buttons. Each handler checks its own button and
            // unchecks the other three, and GetSelectedLoi relies on this. The cursor range is
            // then reset for the new profile, the panel is repainted, and listeners get the
            // zero-based LOI index.
            this.btnLoi1.Checked = true;
            this.btnLoi2.Checked = false;
            this.btnLoi3.Checked = false;
            this.btnLoi4.Checked = false;
            this.SetCursorFeature();
            this.cntMain.ContentPanel.Invalidate();
            this.raise_OnSelectedLoiChanged(0);
        }

        private void btnLoi2_Click([In] object sender, [In] EventArgs e)
        {
            this.btnLoi1.Checked = false;
            this.btnLoi2.Checked = true;
            this.btnLoi3.Checked = false;
            this.btnLoi4.Checked = false;
            this.SetCursorFeature();
            this.cntMain.ContentPanel.Invalidate();
            this.raise_OnSelectedLoiChanged(1);
        }

        private void btnLoi3_Click([In] object sender, [In] EventArgs e)
        {
            this.btnLoi1.Checked = false;
            this.btnLoi2.Checked = false;
            this.btnLoi3.Checked = true;
            this.btnLoi4.Checked = false;
            this.SetCursorFeature();
            this.cntMain.ContentPanel.Invalidate();
            this.raise_OnSelectedLoiChanged(2);
        }

        private void btnLoi4_Click([In] object sender, [In] EventArgs e)
        {
            this.btnLoi1.Checked = false;
            this.btnLoi2.Checked = false;
            this.btnLoi3.Checked = false;
            this.btnLoi4.Checked = true;
            this.SetCursorFeature();
            this.cntMain.ContentPanel.Invalidate();
            this.raise_OnSelectedLoiChanged(3);
        }

        private void CursorValueChangedHandler([In] object sender, [In] EventArgs e)
        {
            // MoveCursor sets onlyViewUpdate while it writes the value, and it repaints on its own
            // afterwards. This stops a drag from queuing a second repaint.
            if (!this.onlyViewUpdate)
            {
                this.cntMain.ContentPanel.Invalidate();
            }
        }

        private void itmSaveAsImageFile_Click([In] object sender, [In] EventArgs e)
        {
            Size size = this.cntMain.ContentPanel.Size;
            Bitmap image = this.MakeBitmap(size);
            Variety.SaveAsImageFile(image);
        }

        private void itmSaveAsCsvFile_Click([In] object sender, [In] EventArgs e)
        {
            string[] columnNameList;
            // The first column header follows the LOI's orientation from MakeProfiles: X for lines
            // sampled column by column, Y for lines sampled row by row.
            if (this.isX[this.GetSelectedLoi()])
            {
                string[] xColumnNames = new string[2];
                xColumnNames[0] = "X";
                xColumnNames[1] = "Intensity";
                columnNameList = xColumnNames;
            }
            else
            {
                string[] yColumnNames = new string[2];
                yColumnNames[0] = "Y";
                yColumnNames[1] = "Intensity";
                columnNameList = yColumnNames;
            }
            PointD[] profile = this.profiles[this.GetSelectedLoi()];
            int pointCount = profile.Length;
            int[] positions = new int[pointCount];
            double[] intensities = new double[pointCount];
            int firstIndex = 0;
            int lastIndex = profile.Length - 1;
            for (int i = firstIndex; i <= lastIndex; i++)
            {
                // Positions are whole pixel coordinates stored as doubles, so the cast to int
                // loses nothing. The two arrays become the CSV's two columns, row i pairing
                // position i with intensity i.
                positions[i] = (int)profile[i].X;
                intensities[i] = profile[i].Y;
            }
            object[] columnList = new object[]
            {
                positions,
                intensities
            };
            General.SaveAsCsvFile(columnNameList, columnList);
        }

        private void itmPageSetup_Click([In] object sender, [In] EventArgs e)
        {
            base.PageSetup();
        }

        private void itmPrintPreview_Click([In] object sender, [In] EventArgs e)
        {
            base.PrintPreview();
        }

        private void itmPrint_Click([In] object sender, [In] EventArgs e)
        {
            base.Print();
        }

        private void itmExit_Click([In] object sender, [In] EventArgs e)
        {
            // The form closes with an OK result whether it was shown modally or not.
            base.DialogResult = DialogResult.OK;
            base.Close();
        }

        private void itmBackColor_Click([In] object sender, [In] EventArgs e)
        {
            // Colours are kept in the config as ARGB integers. The config changes and the graph
            // repaints only when the colour dialog reports a choice.
            Color color = Color.FromArgb(this.config.BackColor);
            if (Variety.ShowColorDialog(ref color))
            {
                this.config.BackColor = color.ToArgb();
                this.cntMain.ContentPanel.Invalidate();
            }
        }

        private void itmGraphColor_Click([In] object sender, [In] EventArgs e)
        {
            Color color = Color.FromArgb(this.config.GraphColor);
            if (Variety.ShowColorDialog(ref color))
            {
                this.config.GraphColor = color.ToArgb();
                this.cntMain.ContentPanel.Invalidate();
            }
        }

        private void itmGridColor_Click([In] object sender, [In] EventArgs e)
        {
            Color color = Color.FromArgb(this.config.GridColor);
            if (Variety.ShowColorDialog(ref color))
            {
                this.config.GridColor = color.ToArgb();
                this.cntMain.ContentPanel.Invalidate();
            }
        }

        private void itmTickMarkLabelColor_Click([In] object sender, [In] EventArgs e)
        {
            Color color = Color.FromArgb(this.config.TickMarkLabelColor);
            if (Variety.ShowColorDialog(ref color))
            {
                this.config.TickMarkLabelColor = color.ToArgb();
                this.cntMain.ContentPanel.Invalidate();
            }
        }

        private void itmAxesLabelColor_Click([In] object sender, [In] EventArgs e)
        {
            Color color = Color.FromArgb(this.config.AxesLabelColor);
            if (Variety.ShowColorDialog(ref color))
            {
                this.config.AxesLabelColor = color.ToArgb();
                this.cntMain.ContentPanel.Invalidate();
            }
        }

        private void itmCursorColor_Click(object sender, [In] EventArgs e)
        {
            Color color = Color.FromArgb(this.config.CursorColor);
            if (Variety.ShowColorDialog(ref color))
            {
                this.config.CursorColor = color.ToArgb();
                this.cntMain.ContentPanel.Invalidate();
            }
        }

        private void itmGraphOpacity_Click([In] object sender, [In] EventArgs e)
        {
            // The dialog gets the current opacity and a callback. GraphOpacityChangedHandler
            // stores each value it reports and repaints.
            new GraphOpacitySetup(this.config.GraphOpacity, new GraphOpacityChangedEventHandler(this.GraphOpacityChangedHandler)).ShowDialog();
        }

        public LineProfileView([In] SimpleImage image, [In] Rectangle[] loiList, [In] SelectedLoiChangedEventHandler OnSelectedLoiChangedHandler)
        {
            // If any step throws, the finally block disposes the partly built form and the
            // exception still propagates to the caller.
            bool succeeded = false;
            try
            {
                Size pixelSize = image.PixelSize;
                Range columnRange = new Range(0, pixelSize.Width - 1);
                Range xRange = columnRange;
                Size imageSize = image.PixelSize;
                Range rowRange = new Range(0, imageSize.Height - 1);
                Range yRange = rowRange;
                int firstLoi = 0;
                int lastLoi = loiList.Length - 1;
                for (int i = firstLoi; i <= lastLoi; i++)
                {
                    Rectangle roi = loiList[i];
                    xRange.Contains(roi.Left);
                    xRange.Contains(roi.Right);
                    yRange.Contains(roi.Top);
                    yRange.Contains(roi.Bottom);
                }
                // Until HandleCreatedHandler runs, config stays null. MakeBitmap reads it, so no
                // drawing may happen before the handle exists.
                this.onlyViewUpdate = false;
                this.isCursorChanging = false;
                this.config = null;
                this.OnSelectedLoiChanged_ = OnSelectedLoiChangedHandler;
                this.InitializeComponent();
                // The button order defines the LOI index: button n+1 stands for loiList[n] and
                // profiles[n].
                ToolStripButton[] buttons = new ToolStripButton[4];
                buttons[0] = this.btnLoi1;
                buttons[1] = this.btnLoi2;
                buttons[2] = this.btnLoi3;
                buttons[3] = this.btnLoi4;
                this.loiButtons = buttons;
                this.HandleCreated += this.HandleCreatedHandler;
                this.HandleDestroyed += this.HandleDestroyedHandler;
                this.OnPrintBitmap += this.PrintBitmapHandler;
                // Profiles must exist before SetCursorFeature, which reads the selected profile to
                // set the cursor range.
                this.MakeProfiles(image, loiList);
                this.numCursor = new NumericUpDownForToolStrip();
                this.numCursor.InsertToToolStrip(this.lblCursor, this.tolCursor);
                // The handler is attached before SetCursorFeature assigns the first value. That
                // assignment therefore also requests a repaint.
                this.numCursor.NumericControl.ValueChanged += this.CursorValueChangedHandler;
                this.SetCursorFeature();
                succeeded = true;
            }
            finally
            {
                if (!succeeded)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Returns the index of the first checked LOI button, or 0 if none is checked. Callers use
        /// the result to index profiles and isX, so it must stay below the number of LOIs passed to
        /// the constructor.
        /// </summary>
        private int GetSelectedLoi()
        {
            int firstIndex = 0;
            ToolStripButton[] buttons = this.loiButtons;
            int lastIndex = buttons.Length - 1;
            for (int i = firstIndex; i <= lastIndex; i++)
            {
                if (buttons[i].Checked)
                {
                    return i;
                }
            }
            return 0;
        }

        private void SetCursorFeature()
        {
            // MakeProfiles orders every profile by ascending position, so the first and last
            // points give the cursor's lower and upper limits.
            int selectedLoi = this.GetSelectedLoi();
            PointD[] profile = this.profiles[selectedLoi];
            RangeD range = new RangeD(profile[0].X, profile[profile.Length - 1].X);
            RangeD rangeD = range;
            // Step 1.0 with 0 decimals keeps the cursor on whole positions. These positions line
            // up one to one with profile entries, which MakeBitmap needs to index the profile. The
            // value is reset to the lower end. For example, a profile from x = 10 to x = 50 gives
            // a range of 10 to 50 with the cursor at 10.
            NumericUpDownFeature numericUpDownFeature = new NumericUpDownFeature(range, 1.0, 0);
            numericUpDownFeature.Set(this.numCursor.NumericControl, this.tipLineProfileView);
            decimal value = (decimal)rangeD.Lower;
            this.numCursor.NumericControl.Value = value;
        }

        /// <summary>
        /// Fills profiles and isX with one entry per LOI. A line runs from the rectangle's Location
        /// to (Right, Bottom). It is sampled once per pixel along its longer axis, and the shorter
        /// axis coordinate comes from an IntToIntMap between the two ranges. Image data is read
        /// row-major, as data[row * width + column].
        /// </summary>
        private void MakeProfiles([In] SimpleImage image, [In] Rectangle[] loiList)
        {
            Size pixelSize = image.PixelSize;
            int width = pixelSize.Width;
            this.isX = new bool[loiList.Length];
            this.profiles = new PointD[loiList.Length][];
            double[] data = image.Data;
            int firstLoi = 0;
            int lastLoi = loiList.Length - 1;
            for (int i = firstLoi; i <= lastLoi; i++)
            {
                Rectangle rectangle = loiList[i];
                int loiWidth = rectangle.Width;
                int loiHeight = rectangle.Height;
                Point location = rectangle.Location;
                Point bottomRight = new Point(rectangle.Right, rectangle.Bottom);
                Point right = bottomRight;
                int startX = location.X;
                int startY = location.Y;
                int endX = right.X;
                int endY = right.Y;
                // Absolute values let a negative width or height describe a line running left or
                // up. A tie, such as an exact diagonal, is sampled along x.
                if (Math.Abs(loiWidth) >= Math.Abs(loiHeight))
                {
                    this.isX[i] = true;
                    // The endpoints are swapped so positions ascend. For example, a line from
                    // (8,1) to (2,4) is sampled from x = 2 to x = 8, giving 7 points.
                    if (startX > endX)
                    {
                        startX = right.X;
                        startY = right.Y;
                        endX = location.X;
                        endY = location.Y;
                    }
                    PointD[] profile = new PointD[endX - startX + 1];
                    Range yRange = new Range(startY, endY);
                    Range xRange = new Range(startX, endX);
                    // Maps each column in xRange to a row in yRange. For the line from (2,3) to
                    // (6,5), columns 2 to 6 are mapped onto rows 3 to 5.
                    IntToIntMap xToYMap = new IntToIntMap(xRange, yRange);
                    int fromX = startX;
                    int toX = endX;
                    for (int j = fromX; j <= toX; j++)
                    {
                        int row = xToYMap.XToF(j);
                        PointD profilePoint = new PointD((double)j, data[row * width + j]);
                        // Stored at offset j - startX, so index 0 holds the first position and
                        // each later position follows in order. SetCursorFeature and MakeBitmap
                        // rely on this layout.
                        profile[0 - startX + j] = profilePoint;
                    }
                    this.profiles[i] = profile;
                }
                else
                {
                    // Same scheme with the axes exchanged: rows are walked in ascending order,
                    // each row gets its column from yToXMap, and the profile's X field holds the
                    // row number.
                    this.isX[i] = false;
                    if (startY > endY)
                    {
                        startX = right.X;
                        startY = right.Y;
                        endX = location.X;
                        endY = location.Y;
                    }
                    PointD[] profile = new PointD[endY - startY + 1];
                    Range xRange = new Range(startX, endX);
                    Range yRange = new Range(startY, endY);
                    IntToIntMap yToXMap = new IntToIntMap(yRange, xRange);
                    int fromY = startY;
                    int toY = endY;
                    for (int k = fromY; k <= toY; k++)
                    {
                        int rowOffset = k * width;
                        int column = yToXMap.XToF(k);
                        PointD profilePoint = new PointD((double)k, data[rowOffset + column]);
                        profile[0 - startY + k] = profilePoint;
                    }
                    this.profiles[i] = profile;
                }
            }
        }

        /// <summary>
        /// Draws the selected LOI's profile into a new 24-bit bitmap of the given size. The order
        /// is background, dotted grid, tick labels, solid frame, profile line, axis names, and
        /// cursor with its readout. The caller owns the bitmap. Every colour comes from config.
        /// </summary>
        private Bitmap MakeBitmap([In] Size pixelSize)
        {
            Bitmap bitmap = new Bitmap(pixelSize.Width, pixelSize.Height, PixelFormat.Format24bppRgb);
            Graphics graphics = Graphics.FromImage(bitmap);
            Font regular = Control.DefaultFont;
            StringFormat farFormat = new StringFormat();
            farFormat.Alignment = StringAlignment.Far;
            StringFormat nearFormat = new StringFormat();
            nearFormat.Alignment = StringAlignment.Near;
            StringFormat centerFormat = new StringFormat();
            centerFormat.Alignment = StringAlignment.Center;
            // The plot area comes from GraphDrawing.CalcGraphArea. MoveCursor computes it the same
            // way, so mouse positions and drawn positions agree.
            Rectangle rectangle = GraphDrawing.CalcGraphArea(pixelSize);
            int selectedLoi = this.GetSelectedLoi();
            PointD[] profile = this.profiles[selectedLoi];
            int pointCount = profile.Length;
            double[] intensities = new double[pointCount];
            int firstIndex = 0;
            int lastIndex = profile.Length - 1;
            for (int i = firstIndex; i <= lastIndex; i++)
            {
                intensities[i] = profile[i].Y;
            }
            Range xPixelRange = new Range(rectangle.Left, rectangle.Right);
            Range xDataRange = new Range((int)profile[0].X, (int)profile[profile.Length - 1].X);
            IntToIntMap intToInt = new IntToIntMap(xDataRange, xPixelRange);
            // The pixel range runs from Bottom to Top. The lowest intensity therefore lands at the
            // bottom of the plot area and the highest at the top.
            Range yPixelRange = new Range(rectangle.Bottom, rectangle.Top);
            DblToIntMap dblToInt = new DblToIntMap(General.GetMinAndMaxValues(intensities), yPixelRange);
            Color color = Color.FromArgb(this.config.BackColor);
            graphics.Clear(color);
            SolidBrush solidBrush = new SolidBrush(Color.FromArgb(this.config.TickMarkLabelColor));
            Pen pen = new Pen(Color.FromArgb(this.config.GridColor));
            pen.DashStyle = DashStyle.Dot;
            double[] tickMarkList = GraphDrawing.MakeTickMarkList(intToInt.X);
            int xTickIndex = 0;
            if (0 < tickMarkList.Length)
            {
                do
                {
                    int tickValue = (int)tickMarkList[xTickIndex];
                    int tickX = intToInt.XToF(tickValue);
                    // The first and last ticks get only a label, with no dotted grid line.
                    if (xTickIndex > 0 && xTickIndex < (tickMarkList.Length - 1))
                    {
                        graphics.DrawLine(pen, tickX, rectangle.Top, tickX, rectangle.Bottom);
                    }
                    int value = tickValue;
                    string tickLabel = value.ToString();
                    // Each x label is centred on its tick, one pixel below the plot area.
                    float y = rectangle.Bottom + 1;
                    graphics.DrawString(tickLabel, regular, solidBrush, (float)tickX, y, centerFormat);
                    xTickIndex++;
                }
                while (xTickIndex < tickMarkList.Length);
            }
            float lastLabelTop = 0f;
            double[] yTickMarkList = GraphDrawing.MakeTickMarkList(dblToInt.X);
            int yTickIndex = 0;
            if (0 < yTickMarkList.Length)
            {
                do
                {
                    double tickValue = yTickMarkList[yTickIndex];
                    int tickY = dblToInt.XToF(tickValue);
                    if (yTickIndex > 0 && yTickIndex < (yTickMarkList.Length - 1))
                    {
                        graphics.DrawLine(pen, rectangle.Left, tickY, rectangle.Right, tickY);
                    }
                    double value;
                    value = tickValue;
                    string tickLabel = value.ToString();
                    SizeF tickLabelSize = graphics.MeasureString(tickLabel, regular);
                    // Y labels are right-aligned to end one pixel left of the plot area and are
                    // centred vertically on their tick.
                    float labelX = (float)rectangle.Left - 1;
                    float halfLabelHeight = tickLabelSize.Height * 0.5f;
                    float labelCenterY = (float)tickY;
                    float labelTop = labelCenterY - halfLabelHeight;
                    if (yTickIndex == 0)
                    {
                        lastLabelTop = labelTop;
                        graphics.DrawString(tickLabel, regular, solidBrush, labelX, labelTop, farFormat);
                    }
                    else
                    {
                        float labelBottom = labelCenterY + halfLabelHeight;
                        // A label is drawn only if its bottom lies above the top of the last label
                        // drawn, so labels never overlap. With 12 px labels and the last drawn
                        // tick at y = 200 (top 194), a tick at 190 (bottom 196) is skipped and a
                        // tick at 180 (bottom 186) is drawn.
                        if (labelBottom < lastLabelTop)
                        {
                            graphics.DrawString(tickLabel, regular, solidBrush, labelX, labelTop, farFormat);
                            lastLabelTop = labelTop;
                        }
                    }
                    yTickIndex++;
                }
                while (yTickIndex < yTickMarkList.Length);
            }
            // The grid pen is reused with a solid style to frame the plot area.
            pen.DashStyle = DashStyle.Solid;
            graphics.DrawRectangle(pen, rectangle);
            double opacityRatio = General.ToRatio((double)this.config.GraphOpacity);
            // Opacity becomes the alpha of the graph pen. A ratio of 0.4 gives 0.4 × 255 = 102.
            int alpha = General.Round(opacityRatio * 255.0);
            Color graphColor = Color.FromArgb(this.config.GraphColor);
            Pen graphPen = new Pen(Color.FromArgb(alpha, graphColor));
            int prevX = intToInt.XToF((int)profile[0].X);
            int prevY = dblToInt.XToF(profile[0].Y);
            int pointIndex = 1;
            // Consecutive points are joined by line segments. A profile with a single point draws
            // no line.
            if (1 < profile.Length)
            {
                do
                {
                    int nextX = intToInt.XToF((int)profile[pointIndex].X);
                    int nextY = dblToInt.XToF(profile[pointIndex].Y);
                    graphics.DrawLine(graphPen, prevX, prevY, nextX, nextY);
                    prevX = nextX;
                    prevY = nextY;
                    pointIndex++;
                }
                while (pointIndex < profile.Length);
            }
            SolidBrush axesLabelBrush = new SolidBrush(Color.FromArgb(this.config.AxesLabelColor));
            string axisLabel;
            if (this.isX[selectedLoi])
            {
                axisLabel = "X";
            }
            else
            {
                axisLabel = "Y";
            }
            graphics.MeasureString(axisLabel, regular);
            SizeF intensityLabelSize = graphics.MeasureString("Intensity", regular);
            double graphBottom = rectangle.Bottom;
            // The axis name sits left-aligned at the right edge of the plot area, one "Intensity"
            // label height below its bottom.
            float axisLabelY = intensityLabelSize.Height + (float)graphBottom;
            graphics.DrawString(axisLabel, regular, axesLabelBrush, (float)rectangle.Right, axisLabelY, nearFormat);
            float intensityLabelX = rectangle.Left;
            double graphTop = rectangle.Top;
            // "Intensity" is right-aligned so it ends at the left edge of the plot area, one and a
            // half label heights above the top.
            float intensityLabelY = (float)(graphTop - (double)intensityLabelSize.Height * 1.5);
            graphics.DrawString("Intensity", regular, axesLabelBrush, intensityLabelX, intensityLabelY, farFormat);
            Pen cursorPen = new Pen(Color.FromArgb(this.config.CursorColor));
            int cursorPosition = (int)numCursor.NumericControl.Value;
            int cursorX = intToInt.XToF(cursorPosition);
            graphics.DrawLine(cursorPen, cursorX, rectangle.Top, cursorX, rectangle.Bottom);
            SolidBrush cursorBrush = new SolidBrush(Color.FromArgb(this.config.CursorColor));
            // Profile positions are consecutive whole numbers, so subtracting the first position
            // gives the array index. For example, a profile starting at 10 with the cursor at 13
            // gives index 3. The cursor range set by SetCursorFeature keeps this index inside the
            // profile.
            int index = cursorPosition - (int)profile[0].X;
            string cursorText = $"Cursor: {cursorPosition:d}, {profile[index].Y:g5}";
            SizeF cursorTextSize = graphics.MeasureString(cursorText, regular);
            double cursorTextBottom = rectangle.Top;
            // The readout shows the position and the intensity to five significant digits. It is
            // right-aligned at the plot area's right edge, just above its top.
            graphics.DrawString(cursorText, regular, cursorBrush, (float)rectangle.Right, (float)(cursorTextBottom - (double)cursorTextSize.Height), farFormat);
            return bitmap;
        }

        /// <summary>
        /// Subscribed to OnPrintBitmap in the constructor. It supplies the bitmap used by the
        /// printing paths that PageSetup, PrintPreview and Print open, drawn at the panel's
        /// on-screen size.
        /// </summary>
        private void PrintBitmapHandler([In][Out] PrintBitmapEventArgs e)
        {
            Size size = this.cntMain.ContentPanel.Size;
            Bitmap printImage = this.MakeBitmap(size);
            e.PrintImage = printImage;
        }

        private void GraphOpacityChangedHandler([In] int graphOpacity)
        {
            // The opacity is stored before the repaint, because MakeBitmap reads it from config.
            this.config.GraphOpacity = graphOpacity;
            this.cntMain.ContentPanel.Invalidate();
        }

        private void MoveCursor([In] MouseEventArgs e)
        {
            // Rebuilds the same position-to-pixel mapping that MakeBitmap uses and maps the mouse
            // x back through it with FToXWithLimit.
            Rectangle rectangle = GraphDrawing.CalcGraphArea(this.cntMain.ContentPanel.Size);
            int selectedLoi = this.GetSelectedLoi();
            PointD[] profile = this.profiles[selectedLoi];
            Range xPixelRange = new Range(rectangle.Left, rectangle.Right);
            Range xDataRange = new Range((int)profile[0].X, (int)profile[profile.Length - 1].X);
            IntToIntMap intToIntMap = new IntToIntMap(xDataRange, xPixelRange);
            Point location = e.Location;
            int mouseX = location.X;
            int cursorPosition = intToIntMap.FToXWithLimit(mouseX);
            // The flag stops CursorValueChangedHandler from repainting during the write. The
            // explicit Invalidate that follows still repaints when the value is unchanged and no
            // ValueChanged event fires.
            this.onlyViewUpdate = true;
            decimal value = (decimal)cursorPosition;
            this.numCursor.NumericControl.Value = value;
            this.onlyViewUpdate = false;
            this.cntMain.ContentPanel.Invalidate();
        }

        private void DisposeComponents()
        {
            // The container owns the tool tip created in InitializeComponent.
            IContainer container = this.components;
            if (container != null)
            {
                container.Dispose();
            }
        }

        /// <summary>
        /// Builds the menus, tool strips and content panel and wires every handler. Tool bar
        /// buttons share their click handlers with the matching menu items. btnLoi1 starts checked,
        /// so the first LOI is selected until another button is clicked.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(LineProfileView));
            this.cntMain = new ToolStripContainer();
            this.mnuMainMenu = new MenuStrip();
            this.itmFile = new ToolStripMenuItem();
            this.itmSaveAsImageFile = new ToolStripMenuItem();
            this.itmSaveAsCsvFile = new ToolStripMenuItem();
            this.sepSaveAsCsvFile = new ToolStripSeparator();
            this.itmPageSetup = new ToolStripMenuItem();
            this.itmPrintPreview = new ToolStripMenuItem();
            this.itmPrint = new ToolStripMenuItem();
            this.sepPrint = new ToolStripSeparator();
            this.itmExit = new ToolStripMenuItem();
            this.viewToolStripMenuItem = new ToolStripMenuItem();
            this.itmBackColor = new ToolStripMenuItem();
            this.itmGraphColor = new ToolStripMenuItem();
            this.itmGridColor = new ToolStripMenuItem();
            this.itmTickMarkLabelColor = new ToolStripMenuItem();
            this.itmAxesLabelColor = new ToolStripMenuItem();
            this.itmCursorColor = new ToolStripMenuItem();
            this.sepCursorColor = new ToolStripSeparator();
            this.itmGraphOpacity = new ToolStripMenuItem();
            this.tolFile = new ToolStrip();
            this.btnSaveAsImgeFile = new ToolStripButton();
            this.btnSaveAsCsvFile = new ToolStripButton();
            this.tspSaveAsCsvFile = new ToolStripSeparator();
            this.btnPageSetup = new ToolStripButton();
            this.btnPrintPreview = new ToolStripButton();
            this.btnPrint = new ToolStripButton();
            this.tolLoiSelection = new ToolStrip();
            this.btnLoi1 = new ToolStripButton();
            this.btnLoi2 = new ToolStripButton();
            this.btnLoi3 = new ToolStripButton();
            this.btnLoi4 = new ToolStripButton();
            this.tolCursor = new ToolStrip();
            this.lblCursor = new ToolStripLabel();
            this.tipLineProfileView = new ToolTip(this.components);
            this.cntMain.TopToolStripPanel.SuspendLayout();
            this.cntMain.SuspendLayout();
            this.mnuMainMenu.SuspendLayout();
            this.tolFile.SuspendLayout();
            this.tolLoiSelection.SuspendLayout();
            this.tolCursor.SuspendLayout();
            this.SuspendLayout();
            // 
            // cntMain
            // 
            this.cntMain.ContentPanel.BackColor = Color.Transparent;
            this.cntMain.ContentPanel.Size = new Size(484, 336);
            this.cntMain.ContentPanel.Paint += new PaintEventHandler(this.cntMain_ContentPanel_Paint);
            this.cntMain.ContentPanel.MouseDown += new MouseEventHandler(this.cntMain_ContentPanel_MouseDown);
            this.cntMain.ContentPanel.MouseMove += new MouseEventHandler(this.cntMain_ContentPanel_MouseMove);
            this.cntMain.ContentPanel.MouseUp += new MouseEventHandler(this.cntMain_ContentPanel_MouseUp);
            this.cntMain.Dock = DockStyle.Fill;
            this.cntMain.Location = new Point(0, 0);
            this.cntMain.Name = "cntMain";
            this.cntMain.Size = new Size(484, 412);
            this.cntMain.TabIndex = 0;
            this.cntMain.TopToolStripPanel.Controls.Add(this.mnuMainMenu);
            this.cntMain.TopToolStripPanel.Controls.Add(this.tolFile);
            this.cntMain.TopToolStripPanel.Controls.Add(this.tolLoiSelection);
            this.cntMain.TopToolStripPanel.Controls.Add(this.tolCursor);
            // 
            // mnuMainMenu
            // 
            this.mnuMainMenu.Dock = DockStyle.None;
            this.mnuMainMenu.Items.AddRange(new ToolStripItem[]
            {
                this.itmFile,
                this.viewToolStripMenuItem
            });
            this.mnuMainMenu.Location = new Point(0, 0);
            this.mnuMainMenu.Name = "mnuMainMenu";
            this.mnuMainMenu.Size = new Size(484, 26);
            this.mnuMainMenu.TabIndex = 0;
            // 
            // itmFile
            // 
            this.itmFile.DropDownItems.AddRange(new ToolStripItem[]
            {
                this.itmSaveAsImageFile,
                this.itmSaveAsCsvFile,
                this.sepSaveAsCsvFile,
                this.itmPageSetup,
                this.itmPrintPreview,
                this.itmPrint,
                this.sepPrint,
                this.itmExit
            });
            this.itmFile.Name = "itmFile";
            this.itmFile.Size = new Size(40, 22);
            this.itmFile.Text = "&File";
            // 
            // itmSaveAsImageFile
            // 
            this.itmSaveAsImageFile.Name = "itmSaveAsImageFile";
            this.itmSaveAsImageFile.ShortcutKeys = Keys.Control | Keys.S;
            this.itmSaveAsImageFile.Size = new Size(248, 22);
            this.itmSaveAsImageFile.Text = "&Save As Image File...";
            this.itmSaveAsImageFile.Click += new EventHandler(this.itmSaveAsImageFile_Click);
            // 
            // itmSaveAsCsvFile
            // 
            this.itmSaveAsCsvFile.Name = "itmSaveAsCsvFile";
            this.itmSaveAsCsvFile.Size = new Size(248, 22);
            this.itmSaveAsCsvFile.Text = "Save &As CSV File...";
            this.itmSaveAsCsvFile.Click += new EventHandler(this.itmSaveAsCsvFile_Click);
            // 
            // sepSaveAsCsvFile
            // 
            this.sepSaveAsCsvFile.Name = "sepSaveAsCsvFile";
            this.sepSaveAsCsvFile.Size = new Size(245, 6);
            // 
            // itmPageSetup
            // 
            this.itmPageSetup.Name = "itmPageSetup";
            this.itmPageSetup.Size = new Size(248, 22);
            this.itmPageSetup.Text = "Page Set&up...";
            this.itmPageSetup.Click += new EventHandler(this.itmPageSetup_Click);
            // 
            // itmPrintPreview
            // 
            this.itmPrintPreview.Name = "itmPrintPreview";
            this.itmPrintPreview.Size = new Size(248, 22);
            this.itmPrintPreview.Text = "Print Pre&view...";
            this.itmPrintPreview.Click += new EventHandler(this.itmPrintPreview_Click);
            // 
            // itmPrint
            // 
            this.itmPrint.Name = "itmPrint";
            this.itmPrint.ShortcutKeys = Keys.Control | Keys.P;
            this.itmPrint.Size = new Size(248, 22);
            this.itmPrint.Text = "&Print...";
            this.itmPrint.Click += new EventHandler(this.itmPrint_Click);
            // 
            // sepPrint
            // 
            this.sepPrint.Name = "sepPrint";
            this.sepPrint.Size = new Size(245, 6);
            // 
            // itmExit
            // 
            this.itmExit.Name = "itmExit";
            this.itmExit.ShortcutKeys = Keys.Alt | Keys.F4;
            this.itmExit.Size = new Size(248, 22);
            this.itmExit.Text = "E&xit";
            this.itmExit.Click += new EventHandler(this.itmExit_Click);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[]
            {
                this.itmBackColor,
                this.itmGraphColor,
                this.itmGridColor,
                this.itmTickMarkLabelColor,
                this.itmAxesLabelColor,
                this.itmCursorColor,
                this.sepCursorColor,
                this.itmGraphOpacity
            });
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new Size(48, 22);
            this.viewToolStripMenuItem.Text = "&View";
            // 
            // itmBackColor
            // 
            this.itmBackColor.Name = "itmBackColor";
            this.itmBackColor.Size = new Size(250, 22);
            this.itmBackColor.Text = "&Back Color...";
            this.itmBackColor.Click += new EventHandler(this.itmBackColor_Click);
            // 
            // itmGraphColor
            // 
            this.itmGraphColor.Name = "itmGraphColor";
            this.itmGraphColor.Size = new Size(250, 22);
            this.itmGraphColor.Text = "&Graph Color...";
            this.itmGraphColor.Click += new EventHandler(this.itmGraphColor_Click);
            // 
            // itmGridColor
            // 
            this.itmGridColor.Name = "itmGridColor";
            this.itmGridColor.Size = new Size(250, 22);
            this.itmGridColor.Text = "G&rid Color...";
            this.itmGridColor.Click += new EventHandler(this.itmGridColor_Click);
            // 
            // itmTickMarkLabelColor
            // 
            this.itmTickMarkLabelColor.Name = "itmTickMarkLabelColor";
            this.itmTickMarkLabelColor.Size = new Size(250, 22);
            this.itmTickMarkLabelColor.Text = "Tick &Mark Label Color...";
            this.itmTickMarkLabelColor.Click += new EventHandler(this.itmTickMarkLabelColor_Click);
            // 
            // itmAxesLabelColor
            // 
            this.itmAxesLabelColor.Name = "itmAxesLabelColor";
            this.itmAxesLabelColor.Size = new Size(250, 22);
            this.itmAxesLabelColor.Text = "Coordinate &Axes Label Color...";
            this.itmAxesLabelColor.Click += new EventHandler(this.itmAxesLabelColor_Click);
            // 
            // itmCursorColor
            // 
            this.itmCursorColor.Name = "itmCursorColor";
            this.itmCursorColor.Size = new Size(250, 22);
            this.itmCursorColor.Text = "&Cursor Color...";
            this.itmCursorColor.Click += new EventHandler(this.itmCursorColor_Click);
            // 
            // sepCursorColor
            // 
            this.sepCursorColor.Name = "sepCursorColor";
            this.sepCursorColor.Size = new Size(247, 6);
            // 
            // itmGraphOpacity
            // 
            this.itmGraphOpacity.Name = "itmGraphOpacity";
            this.itmGraphOpacity.Size = new Size(250, 22);
            this.itmGraphOpacity.Text = "Graph &Opacity...";
            this.itmGraphOpacity.Click += new EventHandler(this.itmGraphOpacity_Click);
            // 
            // tolFile
            // 
            this.tolFile.Dock = DockStyle.None;
            this.tolFile.Items.AddRange(new ToolStripItem[]
            {
                this.btnSaveAsImgeFile,
                this.btnSaveAsCsvFile,
                this.tspSaveAsCsvFile,
                this.btnPageSetup,
                this.btnPrintPreview,
                this.btnPrint
            });
            this.tolFile.Location = new Point(3, 26);
            this.tolFile.Name = "tolFile";
            this.tolFile.Size = new Size(133, 25);
            this.tolFile.TabIndex = 1;
            // 
            // btnSaveAsImgeFile
            // 
            this.btnSaveAsImgeFile.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btnSaveAsImgeFile.Image = (System.Drawing.Image)resources.GetObject("btnSaveAsImgeFile.Image");
            this.btnSaveAsImgeFile.ImageTransparentColor = Color.Magenta;
            this.btnSaveAsImgeFile.Name = "btnSaveAsImgeFile";
            this.btnSaveAsImgeFile.Size = new Size(23, 22);
            this.btnSaveAsImgeFile.ToolTipText = "Save As Image File";
            this.btnSaveAsImgeFile.Click += new EventHandler(this.itmSaveAsImageFile_Click);
            // 
            // btnSaveAsCsvFile
            // 
            this.btnSaveAsCsvFile.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btnSaveAsCsvFile.Image = (System.Drawing.Image)resources.GetObject("btnSaveAsCsvFile.Image");
            this.btnSaveAsCsvFile.ImageTransparentColor = Color.Magenta;
            this.btnSaveAsCsvFile.Name = "btnSaveAsCsvFile";
            this.btnSaveAsCsvFile.Size = new Size(23, 22);
            this.btnSaveAsCsvFile.ToolTipText = "Save As CSV File";
            this.btnSaveAsCsvFile.Click += new EventHandler(this.itmSaveAsCsvFile_Click);
            // 
            // tspSaveAsCsvFile
            // 
            this.tspSaveAsCsvFile.Name = "tspSaveAsCsvFile";
            this.tspSaveAsCsvFile.Size = new Size(6, 25);
            // 
            // btnPageSetup
            // 
            this.btnPageSetup.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btnPageSetup.Image = (System.Drawing.Image)resources.GetObject("btnPageSetup.Image");
            this.btnPageSetup.ImageTransparentColor = Color.Magenta;
            this.btnPageSetup.Name = "btnPageSetup";
            this.btnPageSetup.Size = new Size(23, 22);
            this.btnPageSetup.ToolTipText = "Page Setup";
            this.btnPageSetup.Click += new EventHandler(this.itmPageSetup_Click);
            // 
            // btnPrintPreview
            // 
            this.btnPrintPreview.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btnPrintPreview.Image = (System.Drawing.Image)resources.GetObject("btnPrintPreview.Image");
            this.btnPrintPreview.ImageTransparentColor = Color.Magenta;
            this.btnPrintPreview.Name = "btnPrintPreview";
            this.btnPrintPreview.Size = new Size(23, 22);
            this.btnPrintPreview.ToolTipText = "Print Preview";
            this.btnPrintPreview.Click += new EventHandler(this.itmPrintPreview_Click);
            // 
            // btnPrint
            // 
            this.btnPrint.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btnPrint.Image = (System.Drawing.Image)resources.GetObject("btnPrint.Image");
            this.btnPrint.ImageTransparentColor = Color.Magenta;
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new Size(23, 22);
            this.btnPrint.ToolTipText = "Print";
            this.btnPrint.Click += new EventHandler(this.itmPrint_Click);
            // 
            // tolLoiSelection
            // 
            this.tolLoiSelection.Dock = DockStyle.None;
            this.tolLoiSelection.Items.AddRange(new ToolStripItem[]
            {
                this.btnLoi1,
                this.btnLoi2,
                this.btnLoi3,
                this.btnLoi4
            });
            this.tolLoiSelection.Location = new Point(136, 26);
            this.tolLoiSelection.Name = "tolLoiSelection";
            this.tolLoiSelection.Size = new Size(172, 25);
            this.tolLoiSelection.TabIndex = 2;
            // 
            // btnLoi1
            // 
            this.btnLoi1.Checked = true;
            this.btnLoi1.CheckState = CheckState.Checked;
            this.btnLoi1.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.btnLoi1.Image = (System.Drawing.Image)resources.GetObject("btnLoi1.Image");
            this.btnLoi1.ImageTransparentColor = Color.Magenta;
            this.btnLoi1.Name = "btnLoi1";
            this.btnLoi1.Size = new Size(40, 22);
            this.btnLoi1.Text = "LOI1";
            this.btnLoi1.Click += new EventHandler(this.btnLoi1_Click);
            // 
            // btnLoi2
            // 
            this.btnLoi2.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.btnLoi2.Image = (System.Drawing.Image)resources.GetObject("btnLoi2.Image");
            this.btnLoi2.ImageTransparentColor = Color.Magenta;
            this.btnLoi2.Name = "btnLoi2";
            this.btnLoi2.Size = new Size(40, 22);
            this.btnLoi2.Text = "LOI2";
            this.btnLoi2.Click += new EventHandler(this.btnLoi2_Click);
            // 
            // btnLoi3
            // 
            this.btnLoi3.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.btnLoi3.Image = (System.Drawing.Image)resources.GetObject("btnLoi3.Image");
            this.btnLoi3.ImageTransparentColor = Color.Magenta;
            this.btnLoi3.Name = "btnLoi3";
            this.btnLoi3.Size = new Size(40, 22);
            this.btnLoi3.Text = "LOI3";
            this.btnLoi3.Click += new EventHandler(this.btnLoi3_Click);
            // 
            // btnLoi4
            // 
            this.btnLoi4.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.btnLoi4.Image = (System.Drawing.Image)resources.GetObject("btnLoi4.Image");
            this.btnLoi4.ImageTransparentColor = Color.Magenta;
            this.btnLoi4.Name = "btnLoi4";
            this.btnLoi4.Size = new Size(40, 22);
            this.btnLoi4.Text = "LOI4";
            this.btnLoi4.Click += new EventHandler(this.btnLoi4_Click);
            // 
            // tolCursor
            // 
            this.tolCursor.Dock = DockStyle.None;
            this.tolCursor.Items.AddRange(new ToolStripItem[]
            {
                this.lblCursor
            });
            this.tolCursor.Location = new Point(122, 51);
            this.tolCursor.Name = "tolCursor";
            this.tolCursor.Size = new Size(28, 25);
            this.tolCursor.TabIndex = 3;
            // 
            // lblCursor
            // 
            this.lblCursor.Image = (System.Drawing.Image)resources.GetObject("lblCursor.Image");
            this.lblCursor.Name = "lblCursor";
            this.lblCursor.Size = new Size(16, 22);
            // 
            // LineProfileView
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new Size(484, 412);
            this.Controls.Add(this.cntMain);
            this.MainMenuStrip = this.mnuMainMenu;
            this.MinimumSize = new Size(450, 350);
            this.Name = "LineProfileView";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Line Profile";
            this.FormClosing += new FormClosingEventHandler(this.LineProfileView_FormClosing);
            this.Load += new EventHandler(this.LineProfileView_Load);
            this.cntMain.TopToolStripPanel.ResumeLayout(false);
            this.cntMain.TopToolStripPanel.PerformLayout();
            this.cntMain.ResumeLayout(false);
            this.cntMain.PerformLayout();
            this.mnuMainMenu.ResumeLayout(false);
            this.mnuMainMenu.PerformLayout();
            this.tolFile.ResumeLayout(false);
            this.tolFile.PerformLayout();
            this.tolLoiSelection.ResumeLayout(false);
            this.tolLoiSelection.PerformLayout();
            this.tolCursor.ResumeLayout(false);
            this.tolCursor.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// True only inside MoveCursor's write to numCursor, telling CursorValueChangedHandler to
        /// skip its repaint.
        /// </summary>
        private bool onlyViewUpdate;

        /// <summary>
        /// True between a mouse press on the content panel and its release. While it is set, mouse
        /// moves drag the cursor.
        /// </summary>
        private bool isCursorChanging;
        
        /// <summary>
        /// Null until HandleCreatedHandler runs, then holds the loaded or default settings that
        /// FormClosing writes back.
        /// </summary>
        private LineProfileViewConfig config;

        private ToolStripButton[] loiButtons;

        /// <summary>
        /// One profile per LOI, indexed like loiList. Each point's X is the position along the
        /// sampled axis, in ascending consecutive whole numbers, and its Y is the intensity there.
        /// </summary>
        private PointD[][] profiles;

        /// <summary>
        /// Per LOI: true if it was sampled along x, false if along y. It picks the axis name in the
        /// graph and the CSV header.
        /// </summary>
        private bool[] isX;

        /// <summary>
        /// Backing delegate for OnSelectedLoiChanged. The constructor stores the handler it is
        /// given here, and add and remove combine or remove further handlers.
        /// </summary>
        private SelectedLoiChangedEventHandler OnSelectedLoiChanged_;

        public event SelectedLoiChangedEventHandler OnSelectedLoiChanged
        {
            [param: In]
            add
            {
                this.OnSelectedLoiChanged_ = (SelectedLoiChangedEventHandler)Delegate.Combine(this.OnSelectedLoiChanged_, value);
            }
            [param: In]
            remove
            {
                this.OnSelectedLoiChanged_ = (SelectedLoiChangedEventHandler)Delegate.Remove(this.OnSelectedLoiChanged_, value);
            }
        }
        
        /// <summary>
        /// Invokes every attached handler with the zero-based index of the newly selected LOI. It
        /// does nothing when no handler is attached.
        /// </summary>
        public void raise_OnSelectedLoiChanged([In] int currentLoi)
        {
            if (this.OnSelectedLoiChanged_ != null)
            {
                this.OnSelectedLoiChanged_(currentLoi);
            }
        }
        
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The finally block makes sure the base form is disposed even if disposing the
            // components throws. The return keeps the disposing path from also reaching
            // base.Dispose(false).
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                    return;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            base.Dispose(false);
        }

        /// <summary>
        /// Default docking places for the four tool strips, all on the top panel. They are paired
        /// with the live strips in HandleCreatedHandler before the saved layout is applied.
        /// </summary>
        private abstract class PrivateDefault
        {
            static PrivateDefault()
            {
                Point mnuMainMenuLocation = new Point(0, 0);
                LineProfileView.PrivateDefault.mnuMainMenuConfig = new ToolStripConfig(ToolStripDockingPanel.top, mnuMainMenuLocation);
                Point tolFileLocation = new Point(5, 50);
                LineProfileView.PrivateDefault.tolFileConfig = new ToolStripConfig(ToolStripDockingPanel.top, tolFileLocation);
                Point tolLoiSelectionLocation = new Point(150, 50);
                LineProfileView.PrivateDefault.tolLoiSelectionConfig = new ToolStripConfig(ToolStripDockingPanel.top, tolLoiSelectionLocation);
                Point tolCursorLocation = new Point(350, 50);
                LineProfileView.PrivateDefault.tolCursorConfig = new ToolStripConfig(ToolStripDockingPanel.top, tolCursorLocation);
            }

            private PrivateDefault() { }

            /// <summary>
            /// Same initial values the constructor assigns to the onlyViewUpdate and
            /// isCursorChanging fields.
            /// </summary>
            public const bool onlyViewUpdate = false;

            public const bool isCursorChanging = false;

            public static readonly ToolStripConfig mnuMainMenuConfig;

            public static readonly ToolStripConfig tolFileConfig;

            public static readonly ToolStripConfig tolLoiSelectionConfig;

            public static readonly ToolStripConfig tolCursorConfig;
        }
    }
}
