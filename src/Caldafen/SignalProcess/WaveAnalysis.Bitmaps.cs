/*
 * Renders two waveform views into cached off-screen GDI+ bitmaps: a measurement view and a
 * drive-wave view. Each has a dotted grid, thinned time-axis labels, a dashed baseline with a
 * numbered marker for the selected AOI, the traces, and optional time and level cursor pairs with
 * numeric readouts. Each bitmap and its size field are kept across calls and replaced only when
 * the requested size changes, and every call clears and repaints the whole image. Pixel positions
 * come from DblToIntMap objects held by measInfo and driveWaveInfo, which map times to x and
 * levels to y. The last two methods map the measurement time window onto the width of the time-bar
 * picture box.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DaldeRex;
using Caldafen.Image;

namespace Caldafen.SignalProcess
{
    public partial class WaveAnalysis
    {
        #region measurement

        /// <summary>
        /// 計測波形のビットマップを作る
        /// </summary>
        /// <param name="drawingSize">描画サイズ</param>
        private void MakeMeasBitmap([In] Size drawingSize)
        {

            // The bitmap is reused while the size matches. On a change the old one is disposed and
            // a collection is forced before a new bitmap is made, and measSize is stored so that
            // later calls at the same size skip this block.
            if (!measSize.Equals(drawingSize))
            {
                measBitmap?.Dispose();
                GC.Collect();
                measSize = new Size(drawingSize.Width, drawingSize.Height);
                // The new bitmap uses 32 bits per pixel with no alpha channel. Translucent pens
                // still blend with what is already drawn, but the stored image stays opaque.
                measBitmap = new Bitmap(drawingSize.Width, drawingSize.Height, PixelFormat.Format32bppRgb);
            }

            Graphics g = Graphics.FromImage(measBitmap);
            // Clearing repaints the whole background, so nothing from the previous frame survives
            // even when the bitmap is reused.
            g.Clear(config.BackColor.ToColor());

            // The AOI color list is indexed by AOI number. selAoi picks the color for the labels,
            // baseline, marker and level cursors.
            Color[] colors = AoiColorSetup.AoiColorList;

            Font font = Control.DefaultFont; //フォント
            SizeF fontSize;             //文字列のサイズ
            // When DrawString is given a point, Near starts the text at x, Center centers it on x
            // and Far ends it at x. The labels below use these to pin text to the left margin, to
            // a tick, or to 11 pixels from the right edge.
            StringFormat leftFormat = new StringFormat() { Alignment = StringAlignment.Near };
            StringFormat centerFormat = new StringFormat() { Alignment = StringAlignment.Center };
            StringFormat rightFormat = new StringFormat() { Alignment = StringAlignment.Far };

            int width = drawingSize.Width;

            Rectangle graphArea = GetGraphArea(drawingSize);
            int selAoi = GetSelectedAoi();
            // selAoi indexes every per-AOI list below (divisions, amps, phases, averages,
            // baselines, cursors), so it must lie within their bounds.
            Brush selBrush = new SolidBrush(colors[selAoi]);

            //垂直目盛
            var vDiv = string.Format(vDivFormat, measInfo.VerticalDivisionList[selAoi]);
            var ampAndPh = string.Format(ampAndPhaseFormat, amps_[selAoi], phases_[selAoi]);
            var avgs = string.Format(averageFormat, measInfo.Averages[selAoi]);
            // The top-left corner shows the vertical division. The top-right corner shows
            // amplitude and phase only when that box is checked.
            g.DrawString(vDiv, font, selBrush, 10, 10f, leftFormat);
            if (chkAmpAndPhase.Checked == true)
            {
                g.DrawString(ampAndPh, font, selBrush, width - 11f, 10f, rightFormat);
            }
            // The second row's offset comes from measuring the amp/phase string whether or not it
            // was drawn. The averages line therefore stays one text row below the top line in both
            // cases.
            fontSize = g.MeasureString(ampAndPh, font);
            g.DrawString(avgs, font, selBrush, width - 11f, fontSize.Height + 10, rightFormat);

            // 目盛線の描画 //
            Pen gridPen = new Pen(config.GridColor.ToColor());
            // The frame is drawn with a solid pen, and the same pen then switches to dots for the
            // inner grid lines.
            g.DrawRectangle(gridPen, graphArea);
            gridPen.DashStyle = DashStyle.Dot;
            // Seven dotted lines split the height into eighths. For a 400-pixel-tall area, i = 1
            // gives y = Bottom − 50 and i = 7 gives Bottom − 350.
            for (int i = 1; i < 8; i++)
            {
                int y = graphArea.Bottom - General.Round(graphArea.Height * i * 0.125); //角度がπ/4刻み
                Point right = new Point(graphArea.Right, y);
                Point left = new Point(graphArea.Left, y);
                g.DrawLine(gridPen, left, right);
            }

            //X軸目盛りの描画
            RangeD twD = measInfo.TimeWindow;
            // Tick times are in seconds. TimeToViewX turns each one into a pixel x, and the label
            // shows it in milliseconds.
            var xTick = measInfo.TimeToViewX;
            SizeF fw = new SizeF(0f, 0f);
            double[] divTimeList = GraphDrawing.MakeTickMarkList(twD);
            Brush fontBrush = new SolidBrush(config.TickMarkLabelColor.ToColor());
            float lastRight = 0;    //最後に文字を描いた最大の右端を保持
            float xTickMarkWidthHalf;
            float top = graphArea.Bottom + 3;   //文字の上端
            for (int i = 0; i < divTimeList.Length; i++)
            {
                int x = xTick.XToF(divTimeList[i]);
                // Only interior ticks get a vertical grid line; the first and last ticks get a
                // label only.
                if (0 < i && i < divTimeList.Length - 1)
                {
                    Point bottom = new Point(x, graphArea.Bottom);
                    Point upper = new Point(x, graphArea.Top);
                    g.DrawLine(gridPen, upper, bottom);
                }
                double time = divTimeList[i].FromS(TimeUnit.ms);
                // The width is measured on the unformatted text, not on the num9Format text that
                // is drawn. Half of it is taken as the label's extent on each side of x.
                fw = g.MeasureString(time.ToString(), font);
                xTickMarkWidthHalf = fw.Width * 0.5f;
                // The second tick's label is always drawn, and it seeds lastRight, the right edge
                // of the last drawn label.
                if (i == 1)
                {
                    //目盛に重ならないためにはこれ以外はありえない
                    g.DrawString(time.ToString(num9Format), font, fontBrush, x, top, centerFormat);
                    lastRight = x + xTickMarkWidthHalf;
                }
                else if (0 < i && i < divTimeList.Length - 1)
                {
                    // Example: with lastRight = 120, a tick at x = 140 and a half width of 15, the
                    // left edge is 125. The label is drawn and lastRight becomes 155. A tick at x
                    // = 130 would give 115, so its label would be skipped.
                    if (lastRight < x - xTickMarkWidthHalf)//目盛と重ならない場合は描写される
                    {
                        g.DrawString(time.ToString(num9Format), font, fontBrush, x, top, centerFormat);
                        lastRight = x + xTickMarkWidthHalf; //今回描写した文字の右端
                    }
                }
                else
                {
                    // The first and last ticks are labelled one text row plus 3 pixels lower than
                    // the interior row.
                    g.DrawString(time.ToString(num9Format), font, fontBrush, x, fw.Height + (top + 3), centerFormat);
                }
            }

            //x軸の単位を右下に描く
            float halfFontHeight = fw.Height / 2;
            g.DrawString(string.Format(timeUnitFormat, TimeUnit.ms.ToString()),
                         font, fontBrush, (width - 6), top + halfFontHeight, rightFormat);

            //ベースラインのひく
            int baseLine = measInfo.BaseLines[selAoi];
            Pen basePen = new Pen(colors[selAoi])
            {
                DashStyle = DashStyle.Dash
            };
            Point blr = new Point(graphArea.Right, baseLine);
            Point bll = new Point(graphArea.Left, baseLine);
            g.DrawLine(basePen, bll, blr);

            //アロー
            Brush arrowBrush = new SolidBrush(colors[selAoi]);
            // The shifts halve the marker size. For example, a 12 × 16 arrowSize gives
            // halfOfArrowHeight 8 and halfOfArrowWidth 6.
            int arrowHeight = arrowSize.Height;
            int halfOfArrowHeight = arrowHeight >> 1;
            int halfOfArrowWidth = arrowSize.Width >> 1;
            int arrowX = graphArea.Right + 1;
            int arrowY = baseLine - halfOfArrowHeight;
            // The triangle's tip touches the baseline just right of the frame. Its base stands
            // halfOfArrowHeight pixels further right and spans baseLine ± halfOfArrowHeight.
            Point[] arrowPoints = new Point[3];
            arrowPoints[0] = new Point(arrowX, baseLine);
            arrowPoints[1] = new Point(arrowX + halfOfArrowHeight, arrowY);
            arrowPoints[2] = new Point(arrowX + halfOfArrowHeight, halfOfArrowHeight + baseLine);
            g.FillPolygon(arrowBrush, arrowPoints);

            // The rectangular body starts at the triangle's base, with its top aligned to the
            // triangle's upper corner.
            arrowX += halfOfArrowHeight;
            Size arrowBaseSize = arrowSize.Inflate1Point();
            Point arrowLocation = new Point(arrowX, arrowY);
            Rectangle arrowRect = new Rectangle(arrowLocation, arrowBaseSize);
            g.FillRectangle(arrowBrush, arrowRect);

            //aoiの番号をうつ
            Brush blackBrush = new SolidBrush(Color.Black);
            // The number shown is selAoi + 1, so AOI 0 is labelled 1. It is centered on the body
            // horizontally and placed half the leftover height down plus 2 pixels.
            fontSize = g.MeasureString((selAoi + 1).ToString(), font);
            float fontTop = ((arrowHeight - fontSize.Height) * 0.5f) + 2;
            g.DrawString((selAoi + 1).ToString(), font, blackBrush,
                         arrowX + halfOfArrowWidth, arrowY + fontTop, centerFormat);
            //波形のクリップ
            Rectangle r = graphArea.Inflate1Point();
            g.SetClip(r);

            //波形
            if (chkRaw.Checked == true)
            {
                // The folding option selects folded or unfolded wave sets, both here and for the
                // system traces below.
                if (rdoMeasFolding.Checked == true)
                {
                    DrawMeasWaves(g, graphArea, measInfo.GetFoldedWaves());
                }
                else
                {
                    DrawMeasWaves(g, graphArea, measInfo.GetWaves());
                }

            }

            //ampとphase
            if (chkAmpAndPhase.Checked == true)
            {
                // The layers are painted in order: raw waves, then amplitude/phase, then system
                // waves. Each later layer covers the earlier ones where they overlap.
                DrawAmpsAndPhases(g, graphArea);
            }

            //システム波形
            if (chkSystem.Checked == true)
            {
                if (rdoMeasFolding.Checked == true)
                {
                    DrawMeasWaves(g, graphArea, foldedSystemWaves);
                }
                else
                {
                    DrawMeasWaves(g, graphArea, systemWaves);
                }
            }

            // The clip is removed so that the cursor lines and readouts outside the graph area can
            // be drawn.
            g.ResetClip();

            //カーソル
            Color cursor;
            if (chkMeasShowHCursor.Checked == true)
            {
                cursor = config.HCursorColor.ToColor();
                Pen cColor = new Pen(cursor);
                cColor.DashStyle = DashStyle.Dot;
                // Cursor times use the same TimeToViewX as the ticks. A cursor line is drawn only
                // when its x lies inside the graph range, but the readout below is written either
                // way.
                int x1st = xTick.XToF(measInfo.LeftCursor);
                int x2nd = xTick.XToF(measInfo.RightCursor);
                Range graphRange = new Range(graphArea.Left, graphArea.Right);
                if (graphRange.Contains(x1st) == true)
                {
                    Point bottom = new Point(x1st, graphArea.Bottom);
                    Point upper = new Point(x1st, graphArea.Top);
                    g.DrawLine(cColor, upper, bottom);
                }
                // The second cursor reuses the pen with a dash-dot pattern, which tells it apart
                // from the dotted first one.
                cColor.DashStyle = DashStyle.DashDot;
                if (graphRange.Contains(x2nd) == true)
                {
                    Point bottom2 = new Point(x2nd, graphArea.Bottom);
                    Point upper2 = new Point(x2nd, graphArea.Top);
                    g.DrawLine(cColor, upper2, bottom2);
                }
                Brush cBrurh = new SolidBrush(cursor);

                //カーソルの数字を描く
                double left = measInfo.LeftCursor.FromS(TimeUnit.ms);
                double right = measInfo.RightCursor.FromS(TimeUnit.ms);
                string position1 = string.Format(hLeftAndRightFormat, left, right);
                SizeF fs2 = g.MeasureString(position1, font);
                top = graphArea.Top;
                // The readout sits 2.5 text rows above the frame, using the last tick label height
                // as the row height, and its right edge is 11 pixels from the bitmap edge.
                float position1Top = top - (fw.Height * 2.5f);
                float rightEnd = width - 11;

                g.DrawString(position1, font, cBrurh, rightEnd, position1Top, rightFormat);
                float fs2Half = fs2.Width * 0.5f;
                double dif = right - left;
                // The difference right − left, in milliseconds, is centered under the middle of
                // the readout line.
                g.DrawString(dif.ToString(num9Format), font, cBrurh, (rightEnd - fs2Half),
                             position1Top + fs2.Height, centerFormat);
            }
            if (chkMeasShowVCursor.Checked == true)
            {
                // This clip runs from x = 0 to the frame's right edge but covers only the frame's
                // height. Cursor lines can therefore reach 15 pixels left of the frame, while a
                // level that maps above or below the area is cut off.
                Rectangle r2 = new Rectangle(0, graphArea.Top, graphArea.Right,
                                             graphArea.Bottom - graphArea.Top);
                Rectangle clipRect = r2.Inflate1Point();
                g.SetClip(clipRect);

                Pen pn = new Pen(colors[selAoi])
                {
                    DashStyle = DashStyle.Dot
                };
                // The level cursors go through the selected AOI's own value-to-y map, so they line
                // up with that AOI's trace scale.
                DblToIntMap yTick = measInfo[selAoi];
                double lower = measInfo.LowerCursors[selAoi];
                double upper = measInfo.UpperCursors[selAoi];
                int y2 = yTick.XToF(lower);
                int y1 = yTick.XToF(upper);
                Point right1 = new Point(graphArea.Right, y2);
                // Both level lines start 15 pixels left of the frame, leaving room for their
                // markers in the left margin.
                Point left1 = new Point(graphArea.Left - 15, y2);
                g.DrawLine(pn, left1, right1);
                pn.DashStyle = DashStyle.DashDot;
                Point right2 = new Point(graphArea.Right, y1);
                Point left2 = new Point(graphArea.Left - 15, y1);
                g.DrawLine(pn, left2, right2);

                /*　カーソル矢印　*/
                int arrowV = graphArea.Left - 15;
                Point[] arrow = new Point[3];
                arrow[0] = new Point(arrowV, y1);
                arrow[1] = new Point(arrowV - halfOfArrowHeight, y1 - halfOfArrowHeight);
                arrow[2] = new Point(arrowV - halfOfArrowHeight, y1 + halfOfArrowHeight);
                g.FillPolygon(arrowBrush, arrow);
                arrowV = graphArea.Left - 15;
                Point[] arrow2 = new Point[3];
                arrow2[0] = new Point(arrowV, y2);
                arrow2[1] = new Point(arrowV - halfOfArrowHeight, y2 - halfOfArrowHeight);
                arrow2[2] = new Point(arrowV - halfOfArrowHeight, y2 + halfOfArrowHeight);
                g.FillPolygon(arrowBrush, arrow2);
                // The clip is dropped before writing the readouts, which sit above the frame.
                g.ResetClip();
                //カーソルの数字を書く
                var cursor1_2 = string.Format(vLowerFormat, lower);
                var cursor2_2 = string.Format(vUpperFormat, upper);
                float tB = graphArea.Top;
                // The level readouts start 2.2 text rows above the frame: the upper value first,
                // the lower value one row below it.
                float topOfNum = tB - (fw.Height * 2.2f);
                SizeF size1 = g.MeasureString(cursor2_2, font);
                SizeF size2 = g.MeasureString(cursor1_2, font);
                float biggerWidth;
                if (size1.Width > size2.Width)
                {
                    biggerWidth = size1.Width;
                }
                else
                {
                    biggerWidth = size2.Width;
                }
                // Both level readouts are left-aligned at x = 15 in the selected AOI's color.
                g.DrawString(cursor2_2, font, arrowBrush, 15, topOfNum, leftFormat);
                g.DrawString(cursor1_2, font, arrowBrush, 15, size1.Height + topOfNum, leftFormat);
                float halfOfTheTallerHeight = size1.Height * 0.5f;
                double diff = upper - lower;
                // The difference upper − lower goes 18 pixels right of the wider of the two
                // strings, vertically between the two rows.
                g.DrawString(diff.ToString(num5Format), font, arrowBrush, biggerWidth + 18, halfOfTheTallerHeight +
                             topOfNum, leftFormat);

            }
        }
        #endregion
        #region DriveWave

        /// <summary>
        /// ドライブ波形のビットマップを作る
        /// </summary>
        /// <param name="drawingSize">描画サイズ</param>
        private void MakeDriveWaveBitmap([In] Size drawingSize)
        {
            // The same reuse rule as the measurement bitmap applies, here with bitmapOfDriveWave
            // and sizeOfDriveWave.
            if (!sizeOfDriveWave.Equals(drawingSize))
            {
                bitmapOfDriveWave?.Dispose();
                GC.Collect();
                sizeOfDriveWave = new Size(drawingSize.Width, drawingSize.Height);
                bitmapOfDriveWave = new Bitmap(drawingSize.Width, drawingSize.Height, PixelFormat.Format32bppRgb);
            }
            Graphics g = Graphics.FromImage(bitmapOfDriveWave);
            g.Clear(config.BackColor.ToColor());
            Color[] colors = AoiColorSetup.AoiColorList;

            Font font = Control.DefaultFont; //フォント
            SizeF fontSize;             //文字列のサイズ
            StringFormat leftFormat = new StringFormat() { Alignment = StringAlignment.Near };
            StringFormat centerFormat = new StringFormat() { Alignment = StringAlignment.Center };
            StringFormat rightFormat = new StringFormat() { Alignment = StringAlignment.Far };


            int width = drawingSize.Width;

            Rectangle graphArea = GetGraphArea(drawingSize);
            // The selection comes from GetSelectedCh, and it indexes the same per-AOI lists and
            // colors as selAoi in the measurement view.
            int selAoi = GetSelectedCh();
            Brush selBrush = new SolidBrush(colors[selAoi]);

            //垂直目盛
            var vDiv = string.Format(vDivFormat, driveWaveInfo.VerticalDivisionList[selAoi]);
            var avgs = string.Format(averageFormat, driveWaveInfo.Averages[selAoi]);
            g.DrawString(vDiv, font, selBrush, 10, 10f, leftFormat);
            float p = width - 11f;
            // This view has no amplitude/phase line, so the averages take the top-right slot.
            g.DrawString(avgs, font, selBrush, p, 10f, rightFormat);

            // 目盛線の描画 //
            Pen gridPen = new Pen(config.GridColor.ToColor());
            g.DrawRectangle(gridPen, graphArea);
            gridPen.DashStyle = DashStyle.Dot;

            // This draws the same eighth-height dotted grid as the measurement view.
            for (int i = 1; i < 8; i++)
            {
                int y = graphArea.Bottom - General.Round(graphArea.Height * i * 0.125); //角度がπ/4刻み
                Point right = new Point(graphArea.Right, y);
                Point left = new Point(graphArea.Left, y);
                g.DrawLine(gridPen, left, right);
            }

            //X軸目盛りの描画
            RangeD twD = driveWaveInfo.TimeWindow;
            var xTick = driveWaveInfo.TimeToViewX;
            SizeF fw = new SizeF(0f, 0f);
            // Tick labels follow the same thinning rule: the second is always drawn, later
            // interior ones only when clear of lastRight, and the first and last one row lower.
            double[] divTimeList = GraphDrawing.MakeTickMarkList(twD);
            Brush fontBrush = new SolidBrush(config.TickMarkLabelColor.ToColor());
            float lastRight = 0;
            float xTickMarkWidthHalf;
            float top = graphArea.Bottom + 3;
            for (int i = 0; i < divTimeList.Length; i++)
            {
                int x = xTick.XToF(divTimeList[i]);
                if (0 < i && i < divTimeList.Length - 1)
                {
                    Point bottom = new Point(x, graphArea.Bottom);
                    Point upper = new Point(x, graphArea.Top);
                    g.DrawLine(gridPen, upper, bottom);
                }
                double time = divTimeList[i].FromS(TimeUnit.ms);
                fw = g.MeasureString(time.ToString(), font);
                xTickMarkWidthHalf = fw.Width * 0.5f;
                if (i == 1)
                {
                    g.DrawString(time.ToString(num9Format), font, fontBrush, x, top, centerFormat);
                    lastRight = x + xTickMarkWidthHalf;
                }
                else if (0 < i && i < divTimeList.Length - 1)
                {
                    if (lastRight < x - xTickMarkWidthHalf)
                    {
                        g.DrawString(time.ToString(num9Format), font, fontBrush, x, top, centerFormat);
                        lastRight = x + xTickMarkWidthHalf; //今回描写した文字の右端
                    }
                }
                else
                {
                    g.DrawString(time.ToString(num9Format), font, fontBrush, x, fw.Height + (top + 3), centerFormat);
                }
            }

            //x軸の単位を右下に描く
            float halfFontHeight = fw.Height / 2;
            g.DrawString(string.Format(timeUnitFormat, TimeUnit.ms.ToString()),
                         font, fontBrush, width - 6, top + halfFontHeight, rightFormat);

            //ベースラインの描画
            int baseLine = driveWaveInfo.BaseLines[selAoi];
            Pen basePen = new Pen(colors[selAoi])
            { DashStyle = DashStyle.Dash };
            Point bLineRight = new Point(graphArea.Right, baseLine);
            Point bLineLeft = new Point(graphArea.Left, baseLine);
            g.DrawLine(basePen, bLineLeft, bLineRight);

            //アロー
            Brush arrowBrush = new SolidBrush(colors[selAoi]);
            int arrowHeight = arrowSize.Height;
            int halfOfArrowHeight = arrowHeight >> 1;
            int halfOfArrowWidth = arrowSize.Width >> 1;
            int arrowX = graphArea.Right + 1;
            int arrowY = baseLine - halfOfArrowHeight;
            Point[] arrowPoints = new Point[3];
            arrowPoints[0] = new Point(arrowX, baseLine);
            arrowPoints[1] = new Point(arrowX + halfOfArrowHeight, arrowY);
            arrowPoints[2] = new Point(arrowX + halfOfArrowHeight, halfOfArrowHeight + baseLine);
            g.FillPolygon(arrowBrush, arrowPoints);

            arrowX += halfOfArrowHeight;
            Size arrowBaseSize = arrowSize.Inflate1Point();
            Point arrowLocation = new Point(arrowX, arrowY);
            Rectangle arrowRect = new Rectangle(arrowLocation, arrowBaseSize);
            g.FillRectangle(arrowBrush, arrowRect);

            //aoiの番号をうつ
            Brush blackBrush = new SolidBrush(Color.Black);
            fontSize = g.MeasureString((selAoi + 1).ToString(), font);
            float fontTop = ((arrowHeight - fontSize.Height) * 0.5f) + 2;
            g.DrawString((selAoi + 1).ToString(), font, blackBrush,
                         arrowX + halfOfArrowWidth, arrowY + fontTop, centerFormat);

            // The trace alpha scales GraphOpacity by 255 and divides by the upper end of the
            // opacity range. For example, GraphOpacity 50 with an upper limit of 100 gives 127.5
            // before General.Round.
            Range avrgLimits = GraphOpacitySetup.graphOpacityRange;
            double opacity = config.GraphOpacity * 255;
            int alpha = General.Round(opacity / avrgLimits.Upper);

            Rectangle r = graphArea.Inflate1Point();
            g.SetClip(r);
            // These three buffers are sized from the graph width once and reused for every AOI.
            // dRanges and points hold one more entry than nextPoints, which lets the connector
            // step below read points[i + 1].
            RangeD[] dRanges = new RangeD[graphArea.Width + 1];
            double[] points = new double[graphArea.Width + 1];
            int[] nextPoints = new int[graphArea.Width];
            // Each of the aoiCount AOIs is visited once, in an order that ends with the selected
            // one so its trace is painted on top. With aoiCount 4 and selAoi 1 the order is 2, 3,
            // 0, 1.
            for (int selAoi2 = 0; selAoi2 < aoiCount; selAoi2++)
            {
                // With the + 1 the value runs from 1 to aoiCount, and the wrap below maps aoiCount
                // back to 0.
                int aoi = (selAoi + selAoi2) % aoiCount + 1;
                if (aoi >= aoiCount)
                {
                    aoi = aoi - aoiCount;
                }
                double[] wave = driveWaveInfo.Waves[aoi];
                DblToIntMap wTick = driveWaveInfo[aoi];
                int waveLength = driveWaveInfo.Waves[aoi].Length;
                // The sampling period converts between sample indices and times in seconds.
                double interval = driveWaveInfo.SamplingConfig[aoi].SamplingPeriod;
                int i, sPoint, eTop, prevLeftx, x, y, prevLefty;
                //timeWindowが表示できるサンプルサイズ内に収まっているか(収まってなかったらtrue)
                sPoint = (int)(twD.Lower / interval);
                int ePoint = (int)(twD.Upper / interval);
                if (ePoint * interval < twD.Upper)
                {
                    ePoint = ePoint + 1;
                }
                if (ePoint >= waveLength)
                {
                    ePoint = waveLength - 1;
                }
                // More samples than pixel columns selects the compressed path; otherwise every
                // sample is joined by straight lines.
                if (ePoint - sPoint > graphArea.Width)
                {//やることは細かくすると最初の点の位置がずれるから調整
                    // sPoint is reused here as a pixel x. sPPY steps forward until its sample maps
                    // at or right of the frame's left edge, and ePPY steps back until its sample
                    // maps at or left of the right edge, so only samples that land inside the
                    // frame are handed on.
                    int sPPY = sPoint;
                    sPoint = xTick.XToF(sPoint * interval);
                    if (sPoint < graphArea.Left)
                    {
                        while (sPoint < graphArea.Left)
                        {
                            sPPY++;
                            sPoint = xTick.XToF(sPPY * interval);
                        }
                    }
                    int ePPY = ePoint;
                    sPoint = xTick.XToF(ePoint * interval);
                    if (sPoint > graphArea.Right)
                    {
                        while (sPoint > graphArea.Right)
                        {
                            ePPY--;
                            sPoint = xTick.XToF(ePPY * interval);
                        }
                    }
                    #region 分割計算() // 分割処理その1
                    int[] sizeArr = new int[parallelTaskCount];
                    sizeArr[0] = sPPY;
                    int scanRange = (ePPY - sPPY) / parallelTaskCount;

                    int timeForward;
                    int targetTask;

                    for (int k2 = 1; k2 < sizeArr.Length; k2++)
                    {
                        timeForward = sPPY + (k2 * scanRange);
                        double devTime = timeForward * interval;
                        sPoint = xTick.XToF(devTime);
                        targetTask = 0;
                        int rangeLimit;
                        if (xTick.XToF(devTime) <= sPoint)
                        {
                            for (rangeLimit = timeForward; xTick.XToF(rangeLimit * interval) <= sPoint; rangeLimit++)
                            {
                                targetTask++;
                            }
                        }
                        sizeArr[k2] = targetTask + timeForward;
                    }
                    // The handler fills the shared buffers for this AOI from samples sPPY through
                    // ePPY. The drawing below reads dRanges as a level span per pixel column,
                    // points as levels, and nextPoints as sample indices.
                    MakeCompressedWaveHandler(wave, dRanges, points, nextPoints, graphArea, xTick, interval,
                                              sPPY, ePPY);
                    #endregion
                    wTick = driveWaveInfo[aoi];
                    // The buffers are filled even for hidden AOIs, but only visible ones are
                    // drawn.
                    if (driveWaveInfo.VisibleList[aoi])
                    {
                        // Each AOI's color gets the computed alpha, so overlapping traces show
                        // through each other.
                        Pen pn = new Pen(Color.FromArgb(alpha, colors[aoi]));
                        for (i = 0; i < dRanges.Length; i++)
                        {
                            var t = dRanges[i];
                            eTop = wTick.XToF(t.Upper);
                            int bottom = wTick.XToF(t.Lower);
                            // When the span maps to a single pixel row, the top is moved one pixel
                            // so the vertical segment has nonzero length.
                            if (bottom == eTop)
                            {//上下端が被った場合はずらす
                                eTop++;
                            }
                            // Column i is drawn at graphArea.Left + i, so dRanges[0] is the
                            // frame's left edge.
                            x = graphArea.Left + i;
                            Point uLimit = new Point(x, eTop);
                            Point dLimit = new Point(x, bottom);
                            g.DrawLine(pn, dLimit, uLimit);
                            // The connector runs from the x of sample nextPoints[i] at level
                            // points[i] one pixel right to level points[i + 1], joining
                            // neighbouring columns. The bound check keeps points[i + 1] in range.
                            if (i < nextPoints.Length)
                            {
                                prevLeftx = nextPoints[i];
                                prevLeftx = xTick.XToF(prevLeftx * interval);
                                prevLefty = wTick.XToF(points[i]);
                                int nextLefty = wTick.XToF(points[i + 1]);
                                Point left0 = new Point(prevLeftx + 1, nextLefty);
                                Point prevLeftc = new Point(prevLeftx, prevLefty);
                                g.DrawLine(pn, prevLeftc, left0);
                            }
                        }
                    }
                }
                else if (driveWaveInfo.VisibleList[aoi])
                {
                    Pen pn = new Pen(Color.FromArgb(alpha, colors[aoi]));
                    // On the uncompressed path, consecutive samples from sPoint to ePoint are
                    // joined point to point through the time and level maps. When ePoint ≤ sPoint,
                    // no line is drawn.
                    int prevx = xTick.XToF(sPoint * interval);
                    int prevy = wTick.XToF(wave[sPoint]);
                    for (i = sPoint + 1; i <= ePoint; i++)
                    {
                        x = xTick.XToF(i * interval);
                        y = wTick.XToF(wave[i]);
                        Point now = new Point(x, y);
                        Point pr = new Point(prevx, prevy);
                        g.DrawLine(pn, pr, now);
                        prevx = x;
                        prevy = y;
                    }
                }
            }
            // The clip is removed before the cursors so that the markers and readouts in the
            // margins are visible.
            g.ResetClip();
            //カーソル
            if (chkDriveWaveShowHCursor.Checked == true)
            {
                Color cursor = config.HCursorColor.ToColor();
                Pen cColor = new Pen(cursor)
                { DashStyle = DashStyle.Dot };
                // The time cursors behave as in the measurement view: a line only when inside the
                // graph range, and the readout always.
                int x1st = xTick.XToF(driveWaveInfo.LeftCursor);
                int x2nd = xTick.XToF(driveWaveInfo.RightCursor);
                Range graphRange = new Range(graphArea.Left, graphArea.Right);
                if (graphRange.Contains(x1st) == true)
                {
                    Point bottom = new Point(x1st, graphArea.Bottom);
                    Point upper = new Point(x1st, graphArea.Top);
                    g.DrawLine(cColor, upper, bottom);
                }
                Brush cBrurh = new SolidBrush(cursor);
                cColor.DashStyle = DashStyle.DashDot;
                if (graphRange.Contains(x2nd))
                {
                    Point bottom2 = new Point(x2nd, graphArea.Bottom);
                    Point upper2 = new Point(x2nd, graphArea.Top);
                    g.DrawLine(cColor, upper2, bottom2);
                }
                //カーソルの数字を描く
                double left = driveWaveInfo.LeftCursor.FromS(TimeUnit.ms);
                double right = driveWaveInfo.RightCursor.FromS(TimeUnit.ms);
                string position1 = string.Format(hLeftAndRightFormat, left, right);
                SizeF fs2 = g.MeasureString(position1, font);
                top = graphArea.Top;
                float position1Top = top - (fw.Height * 2.5f);
                float rightEnd = width - 11;
                g.DrawString(position1, font, cBrurh, rightEnd, position1Top, rightFormat);
                float halfOfFs2Width = fs2.Width * 0.5f;
                double dif = right - left;
                g.DrawString(dif.ToString(num9Format), font, cBrurh, (rightEnd - halfOfFs2Width), position1Top + fs2.Height,
                             centerFormat);
            }
            if (chkDriveWaveShowVCursor.Checked == true)
            {

                // The level-cursor block mirrors the measurement view, using driveWaveInfo's lists
                // and the selected AOI's level map.
                Rectangle r2 = new Rectangle(0, graphArea.Top, graphArea.Right,
                                             graphArea.Bottom - graphArea.Top);
                Rectangle clipRect = r2.Inflate1Point();
                g.SetClip(clipRect);

                Pen pn = new Pen(colors[selAoi])
                { DashStyle = DashStyle.Dot };
                DblToIntMap yTick = driveWaveInfo[selAoi];
                double lower = driveWaveInfo.LowerCursors[selAoi];
                double upper = driveWaveInfo.UpperCursors[selAoi];
                int y2 = yTick.XToF(lower);
                int y1 = yTick.XToF(upper);
                Point right1 = new Point(graphArea.Right, y2);
                Point left1 = new Point(graphArea.Left - 15, y2);
                g.DrawLine(pn, left1, right1);
                pn.DashStyle = DashStyle.DashDot;
                Point right2 = new Point(graphArea.Right, y1);
                Point left2 = new Point(graphArea.Left - 15, y1);
                g.DrawLine(pn, left2, right2);

                /*　カーソル矢印　*/
                int arrowV = graphArea.Left - 15;
                Point[] arrow = new Point[3];
                arrow[0] = new Point(arrowV, y1);
                arrow[1] = new Point(arrowV - halfOfArrowHeight, y1 - halfOfArrowHeight);
                arrow[2] = new Point(arrowV - halfOfArrowHeight, y1 + halfOfArrowHeight);
                g.FillPolygon(arrowBrush, arrow);
                arrowV = graphArea.Left - 15;
                Point[] arrow2 = new Point[3];
                arrow2[0] = new Point(arrowV, y2);
                arrow2[1] = new Point(arrowV - halfOfArrowHeight, y2 - halfOfArrowHeight);
                arrow2[2] = new Point(arrowV - halfOfArrowHeight, y2 + halfOfArrowHeight);
                g.FillPolygon(arrowBrush, arrow2);
                g.ResetClip();
                //カーソルの数字を書く
                var cursor1_2 = string.Format(vLowerFormat, lower);
                var cursor2_2 = string.Format(vUpperFormat, upper);
                float cursor1Top = graphArea.Top;
                float topOfNum = cursor1Top - (fw.Height * 2.2f);
                SizeF size1 = g.MeasureString(cursor2_2, font);
                SizeF size2 = g.MeasureString(cursor1_2, font);
                float biggerWidth;
                if (size1.Width > size2.Width)
                {
                    biggerWidth = size1.Width;
                }
                else
                {
                    biggerWidth = size2.Width;
                }
                // The upper readout goes first, with the lower one a row below at the same left
                // position.
                g.DrawString(cursor2_2, font, arrowBrush, 15, topOfNum, leftFormat);
                g.DrawString(cursor1_2, font, arrowBrush, 15, size1.Height + topOfNum, leftFormat);
                float halfOfTheTallerHeight = size1.Height * 0.5f;
                double diff = upper - lower;
                g.DrawString(diff.ToString(num5Format), font, arrowBrush, biggerWidth + 18, halfOfTheTallerHeight +
                             topOfNum, leftFormat);

            }
        }
        #endregion
        #region 波形表示のしきい値処理
        /// <summary>
        /// 計測のしきい値の描かれている部分(viewで指定される矩形におけるmeasInfoでスケーリングされたレンジ)を取得。
        /// </summary>
        /// <returns>描かれている部分の矩形を示した構造体</returns>
        private RangeD GetMeasThresholdRange()
        {
            // The range runs from 0 to the time length of the first wave in the list, using the
            // folded length when folding is selected. An empty list throws.
            RangeD res = new RangeD(0, 0);
            if (rdoMeasFolding.Checked == true)
            {
                // A double-to-decimal cast throws OverflowException for NaN, infinity, or values
                // outside the decimal range.
                decimal fWTLList = (decimal)measInfo.FoldedWaveTimeLengthList[0];
                res.Upper = (double)fWTLList;
            }
            else
            {
                decimal wT = (decimal)measInfo.WaveTimeLengthList[0];
                res.Upper = (double)wT;
            }
            return res;
        }

        /// <summary>
        /// The measurement time window is mapped onto pixel columns 0 to width − 1 of the time-bar
        /// picture box, with the threshold range as full scale. For example, a 0–2.0 range on a
        /// 201-pixel bar maps a window of 0.5–1.0 to about 50–100.
        /// </summary>
        private Range GetMeasTimeBarRange()
        {
            int viewWidth = picMeasTimeBar.Width;
            RangeD timeWindowInMs = measInfo.TimeWindow;   //時間窓
            RangeD measThreshold = GetMeasThresholdRange();//波形のしきい値
            Range destWidthX = new Range(0, viewWidth - 1);
            DblToIntMap timeToViewX = new DblToIntMap(measThreshold, destWidthX);
            int left = timeToViewX.XToFWithLimit(timeWindowInMs.Lower); //足らない場合に左端にしてくれる
            // Both ends go through XToFWithLimit, so a window end that lies beyond the threshold
            // range still yields a position held within the bar.
            int right = timeToViewX.XToFWithLimit(timeWindowInMs.Upper);
            Range result = new Range(left, right);
            return result;
        }
        #endregion
    }
}
