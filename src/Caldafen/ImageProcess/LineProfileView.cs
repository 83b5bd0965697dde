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

        private abstract class ViewFeature
        {
            private ViewFeature() { }

            public const int decimapPlacesOfCursor = 0;
            public const int incrementOfCursor = 1;
        }

        private const string configFileName = "LineProfileViewConfig.xml";

        private NumericUpDownForToolStrip numCursor;

        private IContainer components;

        private void HandleCreatedHandler([In] object sender, [In] EventArgs e)
        {
            // Mono: the numeric box widens its tool strip.
            this.numCursor.NumericControl.MinimumSize = this.numCursor.Size;
            this.config = new LineProfileViewConfig();
            try
            {
                this.config = (LineProfileViewConfig)General.LoadConfig(General.CombineExecutingPathAndFileName(LineProfileView.configFileName), typeof(LineProfileViewConfig));
                this.config.Fix();
            }
            catch (AoException)
            {
            }
            Size windowSize = this.config.WindowSize;
            this.Size = windowSize;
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
            this.WindowState = this.config.WindowState;
        }

        private void LineProfileView_FormClosing([In] object sender, [In] FormClosingEventArgs e)
        {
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
                this.MoveCursor(e);
            }
        }

        private void cntMain_ContentPanel_MouseUp([In] object sender, [In] MouseEventArgs e)
        {
            if (this.isCursorChanging)
            {
                this.MoveCursor(e);
                this.isCursorChanging = false;
            }
        }

        private void cntMain_ContentPanel_Paint([In] object sender, [In] PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            Size size = this.cntMain.ContentPanel.Size;
            using (Bitmap graphImage = this.MakeBitmap(size))
            {
                Point point = new Point(0, 0);
                graphics.DrawImageUnscaled(graphImage, point);
            }
        }

        private void btnLoi1_Click([In] object sender, [In] EventArgs e)
        {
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
            if (this.isX[this.GetSelectedLoi()])
            {
                string[] array = new string[2];
                array[0] = "X";
                array[1] = "Intensity";
                columnNameList = array;
            }
            else
            {
                string[] array2 = new string[2];
                array2[0] = "Y";
                array2[1] = "Intensity";
                columnNameList = array2;
            }
            PointD[] array3 = this.profiles[this.GetSelectedLoi()];
            int num = array3.Length;
            int[] array4 = new int[num];
            double[] array5 = new double[num];
            int num2 = 0;
            int num3 = array3.Length - 1;
            for (int i = num2; i <= num3; i++)
            {
                array4[i] = (int)array3[i].X;
                array5[i] = array3[i].Y;
            }
            object[] columnList = new object[]
            {
                array4,
                array5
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
            base.DialogResult = DialogResult.OK;
            base.Close();
        }

        private void itmBackColor_Click([In] object sender, [In] EventArgs e)
        {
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
            new GraphOpacitySetup(this.config.GraphOpacity, new GraphOpacityChangedEventHandler(this.GraphOpacityChangedHandler)).ShowDialog();
        }

        public LineProfileView([In] SimpleImage image, [In] Rectangle[] loiList, [In] SelectedLoiChangedEventHandler OnSelectedLoiChangedHandler)
        {
            bool flag = false;
            try
            {
                Size pixelSize = image.PixelSize;
                Range range = new Range(0, pixelSize.Width - 1);
                Range xRange = range;
                Size pixelSize2 = image.PixelSize;
                Range range2 = new Range(0, pixelSize2.Height - 1);
                Range yRange = range2;
                int num = 0;
                int num2 = loiList.Length - 1;
                for (int i = num; i <= num2; i++)
                {
                    Rectangle roi = loiList[i];
                    xRange.Contains(roi.Left);
                    xRange.Contains(roi.Right);
                    yRange.Contains(roi.Top);
                    yRange.Contains(roi.Bottom);
                }
                this.onlyViewUpdate = false;
                this.isCursorChanging = false;
                this.config = null;
                this.OnSelectedLoiChanged_ = OnSelectedLoiChangedHandler;
                this.InitializeComponent();
                ToolStripButton[] array = new ToolStripButton[4];
                array[0] = this.btnLoi1;
                array[1] = this.btnLoi2;
                array[2] = this.btnLoi3;
                array[3] = this.btnLoi4;
                this.loiButtons = array;
                this.HandleCreated += this.HandleCreatedHandler;
                this.HandleDestroyed += this.HandleDestroyedHandler;
                this.OnPrintBitmap += this.PrintBitmapHandler;
                this.MakeProfiles(image, loiList);
                this.numCursor = new NumericUpDownForToolStrip();
                this.numCursor.InsertToToolStrip(this.lblCursor, this.tolCursor);
                this.numCursor.NumericControl.ValueChanged += this.CursorValueChangedHandler;
                this.SetCursorFeature();
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }

        private int GetSelectedLoi()
        {
            int num = 0;
            ToolStripButton[] array = this.loiButtons;
            int num2 = array.Length - 1;
            for (int i = num; i <= num2; i++)
            {
                if (array[i].Checked)
                {
                    return i;
                }
            }
            return 0;
        }

        private void SetCursorFeature()
        {
            int num = this.GetSelectedLoi();
            PointD[] array = this.profiles[num];
            RangeD range = new RangeD(array[0].X, array[array.Length - 1].X);
            RangeD rangeD = range;
            NumericUpDownFeature numericUpDownFeature = new NumericUpDownFeature(range, 1.0, 0);
            numericUpDownFeature.Set(this.numCursor.NumericControl, this.tipLineProfileView);
            decimal value = (decimal)rangeD.Lower;
            this.numCursor.NumericControl.Value = value;
        }

        private void MakeProfiles([In] SimpleImage image, [In] Rectangle[] loiList)
        {
            Size pixelSize = image.PixelSize;
            int width = pixelSize.Width;
            this.isX = new bool[loiList.Length];
            this.profiles = new PointD[loiList.Length][];
            double[] data = image.Data;
            int num = 0;
            int num2 = loiList.Length - 1;
            for (int i = num; i <= num2; i++)
            {
                Rectangle rectangle = loiList[i];
                int width2 = rectangle.Width;
                int height = rectangle.Height;
                Point location = rectangle.Location;
                Point location2 = new Point(rectangle.Right, rectangle.Bottom);
                Point right = location2;
                int x = location.X;
                int y = location.Y;
                int x2 = right.X;
                int y2 = right.Y;
                if (Math.Abs(width2) >= Math.Abs(height))
                {
                    this.isX[i] = true;
                    if (x > x2)
                    {
                        x = right.X;
                        y = right.Y;
                        x2 = location.X;
                        y2 = location.Y;
                    }
                    PointD[] array = new PointD[x2 - x + 1];
                    Range range = new Range(y, y2);
                    Range range2 = new Range(x, x2);
                    IntToIntMap intToIntMap = new IntToIntMap(range2, range);
                    int num9 = x;
                    int num3 = x2;
                    for (int j = num9; j <= num3; j++)
                    {
                        int num4 = intToIntMap.XToF(j);
                        PointD pointD = new PointD((double)j, data[num4 * width + j]);
                        array[0 - x + j] = pointD;
                    }
                    this.profiles[i] = array;
                }
                else
                {
                    this.isX[i] = false;
                    if (y > y2)
                    {
                        x = right.X;
                        y = right.Y;
                        x2 = location.X;
                        y2 = location.Y;
                    }
                    PointD[] array2 = new PointD[y2 - y + 1];
                    Range xRange = new Range(x, x2);
                    Range yRange = new Range(y, y2);
                    IntToIntMap intToIntMap2 = new IntToIntMap(yRange, xRange);
                    int num5 = y;
                    int num6 = y2;
                    for (int k = num5; k <= num6; k++)
                    {
                        int num7 = k * width;
                        int num8 = intToIntMap2.XToF(k);
                        PointD pointD2 = new PointD((double)k, data[num7 + num8]);
                        array2[0 - y + k] = pointD2;
                    }
                    this.profiles[i] = array2;
                }
            }
        }

        private Bitmap MakeBitmap([In] Size pixelSize)
        {
            Bitmap bitmap = new Bitmap(pixelSize.Width, pixelSize.Height, PixelFormat.Format24bppRgb);
            Graphics graphics = Graphics.FromImage(bitmap);
            Font regular = Control.DefaultFont;
            StringFormat stringFormat2 = new StringFormat();
            stringFormat2.Alignment = StringAlignment.Far;
            StringFormat stringFormat3 = new StringFormat();
            stringFormat3.Alignment = StringAlignment.Near;
            StringFormat stringFormat = new StringFormat();
            stringFormat.Alignment = StringAlignment.Center;
            Rectangle rectangle = GraphDrawing.CalcGraphArea(pixelSize);
            int selectedLoi = this.GetSelectedLoi();
            PointD[] array = this.profiles[selectedLoi];
            int num = array.Length;
            double[] array2 = new double[num];
            int num2 = 0;
            int num3 = array.Length - 1;
            for (int i = num2; i <= num3; i++)
            {
                array2[i] = array[i].Y;
            }
            Range range = new Range(rectangle.Left, rectangle.Right);
            Range range2 = new Range((int)array[0].X, (int)array[array.Length - 1].X);
            IntToIntMap intToInt = new IntToIntMap(range2, range);
            Range range3 = new Range(rectangle.Bottom, rectangle.Top);
            DblToIntMap dblToInt = new DblToIntMap(General.GetMinAndMaxValues(array2), range3);
            Color color = Color.FromArgb(this.config.BackColor);
            graphics.Clear(color);
            SolidBrush solidBrush = new SolidBrush(Color.FromArgb(this.config.TickMarkLabelColor));
            Pen pen = new Pen(Color.FromArgb(this.config.GridColor));
            pen.DashStyle = DashStyle.Dot;
            double[] tickMarkList = GraphDrawing.MakeTickMarkList(intToInt.X);
            int num4 = 0;
            if (0 < tickMarkList.Length)
            {
                do
                {
                    int num5 = (int)tickMarkList[num4];
                    int num6 = intToInt.XToF(num5);
                    if (num4 > 0 && num4 < (tickMarkList.Length - 1))
                    {
                        graphics.DrawLine(pen, num6, rectangle.Top, num6, rectangle.Bottom);
                    }
                    int value = num5;
                    string s = value.ToString();
                    float y = rectangle.Bottom + 1;
                    graphics.DrawString(s, regular, solidBrush, (float)num6, y, stringFormat);
                    num4++;
                }
                while (num4 < tickMarkList.Length);
            }
            float num7 = 0f;
            double[] tickMarkList2 = GraphDrawing.MakeTickMarkList(dblToInt.X);
            int num8 = 0;
            if (0 < tickMarkList2.Length)
            {
                do
                {
                    double num9 = tickMarkList2[num8];
                    int num10 = dblToInt.XToF(num9);
                    if (num8 > 0 && num8 < (tickMarkList2.Length - 1))
                    {
                        graphics.DrawLine(pen, rectangle.Left, num10, rectangle.Right, num10);
                    }
                    double value;
                    value = num9;
                    string text = value.ToString();
                    SizeF sizeF = graphics.MeasureString(text, regular);
                    float num11 = (float)rectangle.Left - 1;
                    float num12 = sizeF.Height * 0.5f;
                    float num13 = (float)num10;
                    float num14 = num13 - num12;
                    if (num8 == 0)
                    {
                        num7 = num14;
                        graphics.DrawString(text, regular, solidBrush, num11, num14, stringFormat2);
                    }
                    else
                    {
                        float num15 = num13 + num12;
                        if (num15 < num7)
                        {
                            graphics.DrawString(text, regular, solidBrush, num11, num14, stringFormat2);
                            num7 = num14;
                        }
                    }
                    num8++;
                }
                while (num8 < tickMarkList2.Length);
            }
            pen.DashStyle = DashStyle.Solid;
            graphics.DrawRectangle(pen, rectangle);
            double value2 = General.ToRatio((double)this.config.GraphOpacity);
            int alpha = General.Round(value2 * 255.0);
            Color color2 = Color.FromArgb(this.config.GraphColor);
            Pen pen2 = new Pen(Color.FromArgb(alpha, color2));
            int x = intToInt.XToF((int)array[0].X);
            int y2 = dblToInt.XToF(array[0].Y);
            int num16 = 1;
            if (1 < array.Length)
            {
                do
                {
                    int num17 = intToInt.XToF((int)array[num16].X);
                    int num18 = dblToInt.XToF(array[num16].Y);
                    graphics.DrawLine(pen2, x, y2, num17, num18);
                    x = num17;
                    y2 = num18;
                    num16++;
                }
                while (num16 < array.Length);
            }
            SolidBrush solidBrush2 = new SolidBrush(Color.FromArgb(this.config.AxesLabelColor));
            string s2;
            if (this.isX[selectedLoi])
            {
                s2 = "X";
            }
            else
            {
                s2 = "Y";
            }
            graphics.MeasureString(s2, regular);
            SizeF sizeF2 = graphics.MeasureString("Intensity", regular);
            double num19 = rectangle.Bottom;
            float y3 = sizeF2.Height + (float)num19;
            graphics.DrawString(s2, regular, solidBrush2, (float)rectangle.Right, y3, stringFormat3);
            float num20 = rectangle.Left;
            double num21 = rectangle.Top;
            float y4 = (float)(num21 - (double)sizeF2.Height * 1.5);
            graphics.DrawString("Intensity", regular, solidBrush2, num20, y4, stringFormat2);
            Pen pen3 = new Pen(Color.FromArgb(this.config.CursorColor));
            int num22 = (int)numCursor.NumericControl.Value;
            int num23 = intToInt.XToF(num22);
            graphics.DrawLine(pen3, num23, rectangle.Top, num23, rectangle.Bottom);
            SolidBrush solidBrush3 = new SolidBrush(Color.FromArgb(this.config.CursorColor));
            int index = num22 - (int)array[0].X;
            string text2 = $"Cursor: {num22:d}, {array[index].Y:g5}";
            SizeF sizeF3 = graphics.MeasureString(text2, regular);
            double num24 = rectangle.Top;
            graphics.DrawString(text2, regular, solidBrush3, (float)rectangle.Right, (float)(num24 - (double)sizeF3.Height), stringFormat2);
            return bitmap;
        }

        private void PrintBitmapHandler([In][Out] PrintBitmapEventArgs e)
        {
            Size size = this.cntMain.ContentPanel.Size;
            Bitmap printImage = this.MakeBitmap(size);
            e.PrintImage = printImage;
        }

        private void GraphOpacityChangedHandler([In] int graphOpacity)
        {
            this.config.GraphOpacity = graphOpacity;
            this.cntMain.ContentPanel.Invalidate();
        }

        private void MoveCursor([In] MouseEventArgs e)
        {
            Rectangle rectangle = GraphDrawing.CalcGraphArea(this.cntMain.ContentPanel.Size);
            int selectedLoi = this.GetSelectedLoi();
            PointD[] array = this.profiles[selectedLoi];
            Range range = new Range(rectangle.Left, rectangle.Right);
            Range range2 = new Range((int)array[0].X, (int)array[array.Length - 1].X);
            IntToIntMap intToIntMap = new IntToIntMap(range2, range);
            Point location = e.Location;
            int num = location.X;
            int num2 = intToIntMap.FToXWithLimit(num);
            this.onlyViewUpdate = true;
            decimal value = (decimal)num2;
            this.numCursor.NumericControl.Value = value;
            this.onlyViewUpdate = false;
            this.cntMain.ContentPanel.Invalidate();
        }

        private void DisposeComponents()
        {
            IContainer container = this.components;
            if (container != null)
            {
                container.Dispose();
            }
        }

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

        private bool onlyViewUpdate;

        private bool isCursorChanging;
        
        private LineProfileViewConfig config;

        private ToolStripButton[] loiButtons;

        private PointD[][] profiles;

        private bool[] isX;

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
        
        public void raise_OnSelectedLoiChanged([In] int currentLoi)
        {
            if (this.OnSelectedLoiChanged_ != null)
            {
                this.OnSelectedLoiChanged_(currentLoi);
            }
        }
        
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
        {
            if (A_0)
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

        private abstract class PrivateDefault
        {
            static PrivateDefault()
            {
                Point location = new Point(0, 0);
                LineProfileView.PrivateDefault.mnuMainMenuConfig = new ToolStripConfig(ToolStripDockingPanel.top, location);
                Point location2 = new Point(5, 50);
                LineProfileView.PrivateDefault.tolFileConfig = new ToolStripConfig(ToolStripDockingPanel.top, location2);
                Point location3 = new Point(150, 50);
                LineProfileView.PrivateDefault.tolLoiSelectionConfig = new ToolStripConfig(ToolStripDockingPanel.top, location3);
                Point location4 = new Point(350, 50);
                LineProfileView.PrivateDefault.tolCursorConfig = new ToolStripConfig(ToolStripDockingPanel.top, location4);
            }

            private PrivateDefault() { }

            public const bool onlyViewUpdate = false;

            public const bool isCursorChanging = false;

            public static readonly ToolStripConfig mnuMainMenuConfig;

            public static readonly ToolStripConfig tolFileConfig;

            public static readonly ToolStripConfig tolLoiSelectionConfig;

            public static readonly ToolStripConfig tolCursorConfig;
        }
    }
}
