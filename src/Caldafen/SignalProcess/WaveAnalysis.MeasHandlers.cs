/*
 * Handles the mouse and control events of a waveform analysis form with two tabs: measured waves,
 * one per AOI, in measInfo, and drive waves, one per channel, in driveWaveInfo. Mouse down finds
 * which zone of a graph was hit and records it in mouseArea, along with which cursor of a pair
 * will move. Mouse move keeps applying that drag, and mouse up applies the last position and ends
 * it. While code writes numeric boxes or the trackbar, onlyViewUpdate is raised so that the
 * ValueChanged handlers here do not write the value back into the model a second time. The
 * remaining handlers keep AOI buttons, visibility, vertical scale, cursors, sampling setup and
 * splitter positions in step with the model, then invalidate the picture boxes so they repaint.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using DaldeRex;
using Caldafen.Image;

namespace Caldafen.SignalProcess
{
    public partial class WaveAnalysis : DaldeRex.HelpfulForm
    {
        /// <summary>
        /// Begins a drag on the measurement graph. The zones are tested in order (graph area, then
        /// baseline strip, then vertical-cursor strip), each using the rectangle returned by
        /// General.Inflate1Point, so where zones overlap the earlier one wins.
        /// </summary>
        private void picMeasGraph_MouseDown(object sender, MouseEventArgs e)
        {
            // Ignores events raised in the designer or before the window handle exists.
            if (DesignMode || !IsHandleCreated) return;
            Point mp = e.Location;
            int ex = mp.X;
            int ey = mp.Y;
            int aoiIndex = GetSelectedAoi();
            Rectangle graphArea = GetGraphArea(picMeasGraph.Size);
            Rectangle baseLineArea = GetBaseLineArea(picMeasGraph.Size);
            Rectangle vCursorArea = GetVCursorArea(picMeasGraph.Size);
            if (General.Inflate1Point(graphArea).Contains(mp))
            {
                mouseArea = MouseArea.hCursor;
                // Converts the pixel X to a time through TimeToViewX and divides by the sampling
                // period to get a sample index. Only the top is clamped: with 1000 samples, an
                // index of 1200 becomes 999.
                double wantX = measInfo.TimeToViewX.FToX(ex);
                double interval = measInfo.GetMeasSamplingPeriod();
                int wantIndex = General.Round(wantX / interval);
                int sampleCount = measInfo.Waves[aoiIndex].Length;
                if (wantIndex >= sampleCount)
                    wantIndex = sampleCount - 1;

                double left = measInfo.LeftCursor;
                double right = measInfo.RightCursor;
                bool isLeft;
                // Picks the cursor nearer to the click, with a tie going to the left one.
                if (Math.Abs(left - wantX) <= Math.Abs(right - wantX))
                    isLeft = true;
                else
                    isLeft = false;
                // The two corrections keep the pair ordered: a click past the right cursor moves
                // the right one, and a click before the left cursor moves the left one. For
                // example, with both cursors at 5 ms and a click at 7 ms, the tie first picks
                // left, but 7 > 5 switches it to right.
                isLeftCursorChanging = isLeft;
                if (isLeft && wantX > right)
                    isLeftCursorChanging = false;
                if (!isLeftCursorChanging && wantX < left)
                    isLeftCursorChanging = true;
                // The time is snapped to the chosen sample only after the cursor has been chosen,
                // so the choice uses the unsnapped click position. For example, with a 0.5 ms
                // period, index 7 gives 3.5 ms.
                wantX = wantIndex * interval;
                // The model is set directly here, so onlyViewUpdate stops
                // numMeasLeftCursor_ValueChanged and numMeasRightCursor_ValueChanged from snapping
                // and writing the value a second time. The boxes show milliseconds converted from
                // seconds by General.FromS.
                onlyViewUpdate = true;
                if (isLeftCursorChanging)
                {
                    measInfo.LeftCursor = wantX;
                    numMeasLeftCursor.Value =
                        (decimal)General.FromS(wantX, TimeUnit.ms);
                }
                else
                {
                    measInfo.RightCursor = wantX;
                    numMeasRightCursor.Value =
                        (decimal)General.FromS(wantX, TimeUnit.ms);
                }
                onlyViewUpdate = false;
                // Checking the box raises chkMeasShowHCursor_CheckedChanged, which reveals the
                // left and right cursor labels and boxes.
                if (!chkMeasShowHCursor.Checked)
                    chkMeasShowHCursor.Checked = true;
            }
            else if (General.Inflate1Point(baseLineArea).Contains(mp))
            {
                mouseArea = MouseArea.baseLine;
                // The baseline is stored as the raw pixel Y of the click, for the selected AOI
                // only.
                measInfo.BaseLines[aoiIndex] = ey;
            }
            else if (General.Inflate1Point(vCursorArea).Contains(mp))
            {
                mouseArea = MouseArea.vCursor;
                // Converts pixel Y to a value through the AOI's own mapping. Unlike the time
                // cursors, this value is not snapped to any grid. The nearest-cursor rule, the tie
                // rule and the ordering fixes work the same as for left and right.
                double want = measInfo[aoiIndex].FToX(ey);
                double lower = measInfo.LowerCursors[aoiIndex];
                double upper = measInfo.UpperCursors[aoiIndex];
                bool isLower;
                if (Math.Abs(lower - want) <= Math.Abs(upper - want))
                    isLower = true;
                else
                    isLower = false;
                isLowerCursorChanging = isLower;
                if (isLower && want > upper)
                    isLowerCursorChanging = false;
                if (!isLowerCursorChanging && want < lower)
                    isLowerCursorChanging = true;

                onlyViewUpdate = true;
                if (isLowerCursorChanging)
                {
                    measInfo.LowerCursors[aoiIndex] = want;
                    numMeasLowerCursor.Value = (decimal)want;
                }
                else
                {
                    measInfo.UpperCursors[aoiIndex] = want;
                    numMeasUpperCursor.Value = (decimal)want;
                }
                onlyViewUpdate = false;
                if (!chkMeasShowVCursor.Checked)
                    chkMeasShowVCursor.Checked = true;
            }
            else
            {
                // A click outside every zone clears any drag and returns without a repaint.
                mouseArea = MouseArea.none;
                return;
            }
            picMeasGraph.Invalidate();
        }

        /// <summary>
        /// Continues the drag begun by MouseDown and does nothing while mouseArea is none. The
        /// left/right or lower/upper choice made on mouse down stays fixed for the whole drag, and
        /// FToXWithLimit is used here in place of FToX.
        /// </summary>
        private void picMeasGraph_MouseMove(object sender, MouseEventArgs e)
        {
            if (DesignMode || !IsHandleCreated) return;
            Point mp = e.Location;
            int ex = mp.X;
            int ey = mp.Y;
            int aoiIndex = GetSelectedAoi();
            double want;
            double wantX;
            switch (mouseArea)
            {
                case MouseArea.hCursor:
                    wantX = measInfo.TimeToViewX.FToXWithLimit(ex);
                    double interval = measInfo.GetMeasSamplingPeriod();
                    // Rounds the time to a sample index, clamps that index at the last sample, and
                    // snaps the time to that sample, the same way as in MouseDown.
                    int wantIndex = General.Round(wantX / interval);
                    int sampleCount = measInfo.Waves[aoiIndex].Length;
                    if (wantIndex >= sampleCount)
                        wantIndex = sampleCount - 1;
                    wantX = wantIndex * interval;
                    double left = measInfo.LeftCursor;
                    double right = measInfo.RightCursor;
                    onlyViewUpdate = true;
                    // A cursor being dragged stops at its partner instead of crossing it. For
                    // example, with the right cursor at 4 ms, dragging the left cursor to 6 ms
                    // leaves it at 4 ms.
                    if (isLeftCursorChanging)
                    {
                        if (wantX > right)
                            wantX = right;
                        measInfo.LeftCursor = wantX;
                        numMeasLeftCursor.Value =
                            (decimal)General.FromS(wantX, TimeUnit.ms);
                    }
                    else
                    {
                        if (wantX < left)
                            wantX = left;
                        measInfo.RightCursor = wantX;
                        numMeasRightCursor.Value =
                            (decimal)General.FromS(wantX, TimeUnit.ms);
                    }
                    onlyViewUpdate = false;
                    break;
                // The baseline follows the pointer's Y with no limit applied here.
                case MouseArea.baseLine:
                    measInfo.BaseLines[aoiIndex] = ey;
                    break;
                case MouseArea.vCursor:
                    want = measInfo[aoiIndex].FToXWithLimit(ey);
                    double lower = measInfo.LowerCursors[aoiIndex];
                    double upper = measInfo.UpperCursors[aoiIndex];
                    onlyViewUpdate = true;
                    // Same stop rule for the vertical pair: the lower cursor cannot go above the
                    // upper, and the upper cannot go below the lower.
                    if (isLowerCursorChanging)
                    {
                        if (want > upper)
                            want = upper;
                        measInfo.LowerCursors[aoiIndex] = want;
                        numMeasLowerCursor.Value = (decimal)want;
                    }
                    else
                    {
                        if (want < lower)
                            want = lower;
                        measInfo.UpperCursors[aoiIndex] = want;
                        numMeasUpperCursor.Value = (decimal)want;
                    }
                    onlyViewUpdate = false;
                    break;
                // With no active drag nothing changes and no repaint is requested.
                default:
                    return;
            }
            picMeasGraph.Invalidate();
        }

        /// <summary>
        /// Replays the move so the release position is applied, then clears mouseArea so later
        /// moves with no button pressed change nothing.
        /// </summary>
        private void picMeasGraph_MouseUp(object sender, MouseEventArgs e)
        {
            picMeasGraph_MouseMove(sender, e);
            mouseArea = MouseArea.none;
        }

        /// <summary>
        /// Works the same way as the measurement-graph MouseDown, but for the selected channel ch.
        /// The sampling period comes from that channel's own SamplingConfig, and the drive-wave
        /// cursors, boxes and checkboxes are updated.
        /// </summary>
        private void picDriveWaveGraph_MouseDown(object sender, MouseEventArgs e)
        {
            if (DesignMode || !IsHandleCreated) return;
            Point mp = e.Location;
            int ex = mp.X;
            int ey = mp.Y;
            int ch = GetSelectedCh();
            Rectangle graphArea = GetGraphArea(picDriveWaveGraph.Size);
            Rectangle baseLineArea = GetBaseLineArea(picDriveWaveGraph.Size);
            Rectangle vCursorArea = GetVCursorArea(picDriveWaveGraph.Size);
            if (General.Inflate1Point(graphArea).Contains(mp))
            {
                mouseArea = MouseArea.hCursor;
                double wantX = driveWaveInfo.TimeToViewX.FToX(ex);
                double interval = driveWaveInfo.SamplingConfig[ch].SamplingPeriod;
                int wantIndex = General.Round(wantX / interval);
                int sampleCount = driveWaveInfo.Waves[ch].Length;
                if (wantIndex >= sampleCount)
                    wantIndex = sampleCount - 1;

                double left = driveWaveInfo.LeftCursor;
                double right = driveWaveInfo.RightCursor;
                bool isLeft;
                // Nearer cursor wins, with ties going left. The following corrections make a click
                // beyond either cursor move that outer cursor.
                if (Math.Abs(left - wantX) <= Math.Abs(right - wantX))
                    isLeft = true;
                else
                    isLeft = false;
                isLeftCursorChanging = isLeft;
                if (isLeft && wantX > right)
                    isLeftCursorChanging = false;
                if (!isLeftCursorChanging && wantX < left)
                    isLeftCursorChanging = true;
                // Snaps to the sample time after the cursor is chosen. onlyViewUpdate then keeps
                // the drive-wave numeric handlers from writing the value back.
                wantX = wantIndex * interval;
                onlyViewUpdate = true;
                if (isLeftCursorChanging)
                {
                    driveWaveInfo.LeftCursor = wantX;
                    numDriveWaveLeftCursor.Value =
                        (decimal)General.FromS(wantX, TimeUnit.ms);
                }
                else
                {
                    driveWaveInfo.RightCursor = wantX;
                    numDriveWaveRightCursor.Value =
                        (decimal)General.FromS(wantX, TimeUnit.ms);
                }
                onlyViewUpdate = false;
                if (!chkDriveWaveShowHCursor.Checked)
                    chkDriveWaveShowHCursor.Checked = true;
            }
            else if (General.Inflate1Point(baseLineArea).Contains(mp))
            {
                mouseArea = MouseArea.baseLine;
                // The channel's baseline takes the raw pixel Y of the click.
                driveWaveInfo.BaseLines[ch] = ey;
            }
            else if (General.Inflate1Point(vCursorArea).Contains(mp))
            {
                mouseArea = MouseArea.vCursor;
                // The value cursor uses the channel's own pixel-to-value mapping and is not
                // snapped, with ties going to the lower cursor.
                double want = driveWaveInfo[ch].FToX(ey);
                double lower = driveWaveInfo.LowerCursors[ch];
                double upper = driveWaveInfo.UpperCursors[ch];
                bool isLower;
                if (Math.Abs(lower - want) <= Math.Abs(upper - want))
                    isLower = true;
                else
                    isLower = false;
                isLowerCursorChanging = isLower;
                if (isLower && want > upper)
                    isLowerCursorChanging = false;
                if (!isLowerCursorChanging && want < lower)
                    isLowerCursorChanging = true;

                onlyViewUpdate = true;
                if (isLowerCursorChanging)
                {
                    driveWaveInfo.LowerCursors[ch] = want;
                    numDriveWaveLowerCursor.Value = (decimal)want;
                }
                else
                {
                    driveWaveInfo.UpperCursors[ch] = want;
                    numDriveWaveUpperCursor.Value = (decimal)want;
                }
                onlyViewUpdate = false;
                if (!chkDriveWaveShowVCursor.Checked)
                    chkDriveWaveShowVCursor.Checked = true;
            }
            else
            {
                mouseArea = MouseArea.none;
                return;
            }
            picDriveWaveGraph.Invalidate();
        }

        /// <summary>
        /// Drag update for the drive-wave graph, matching the measurement version but using the
        /// channel's sampling period and the driveWaveInfo cursors.
        /// </summary>
        private void picDriveWaveGraph_MouseMove(object sender, MouseEventArgs e)
        {
            if (DesignMode || !IsHandleCreated) return;
            Point mp = e.Location;
            int ex = mp.X;
            int ey = mp.Y;
            int ch = GetSelectedCh();
            double want;
            double wantX;
            switch (mouseArea)
            {
                case MouseArea.hCursor:
                    wantX = driveWaveInfo.TimeToViewX.FToXWithLimit(ex);
                    double interval = driveWaveInfo.SamplingConfig[ch].SamplingPeriod;
                    int wantIndex = General.Round(wantX / interval);
                    int sampleCount = driveWaveInfo.Waves[ch].Length;
                    if (wantIndex >= sampleCount)
                        wantIndex = sampleCount - 1;
                    wantX = wantIndex * interval;
                    double left = driveWaveInfo.LeftCursor;
                    double right = driveWaveInfo.RightCursor;
                    onlyViewUpdate = true;
                    // The dragged time cursor is clamped at its partner, so left never exceeds
                    // right.
                    if (isLeftCursorChanging)
                    {
                        if (wantX > right)
                            wantX = right;
                        driveWaveInfo.LeftCursor = wantX;
                        numDriveWaveLeftCursor.Value =
                            (decimal)General.FromS(wantX, TimeUnit.ms);
                    }
                    else
                    {
                        if (wantX < left)
                            wantX = left;
                        driveWaveInfo.RightCursor = wantX;
                        numDriveWaveRightCursor.Value =
                            (decimal)General.FromS(wantX, TimeUnit.ms);
                    }
                    onlyViewUpdate = false;
                    break;
                case MouseArea.baseLine:
                    driveWaveInfo.BaseLines[ch] = ey;
                    break;
                case MouseArea.vCursor:
                    want = driveWaveInfo[ch].FToXWithLimit(ey);
                    double lower = driveWaveInfo.LowerCursors[ch];
                    double upper = driveWaveInfo.UpperCursors[ch];
                    onlyViewUpdate = true;
                    // The dragged value cursor is clamped at its partner, so lower never exceeds
                    // upper.
                    if (isLowerCursorChanging)
                    {
                        if (want > upper)
                            want = upper;
                        driveWaveInfo.LowerCursors[ch] = want;
                        numDriveWaveLowerCursor.Value = (decimal)want;
                    }
                    else
                    {
                        if (want < lower)
                            want = lower;
                        driveWaveInfo.UpperCursors[ch] = want;
                        numDriveWaveUpperCursor.Value = (decimal)want;
                    }
                    onlyViewUpdate = false;
                    break;
                default:
                    return;
            }
            picDriveWaveGraph.Invalidate();
        }

        /// <summary>
        /// Applies the final position, then ends the drive-wave drag.
        /// </summary>
        private void picDriveWaveGraph_MouseUp(object sender, MouseEventArgs e)
        {
            picDriveWaveGraph_MouseMove(sender, e);
            mouseArea = MouseArea.none;
        }

        /// <summary>
        /// When the tab changes, the splitter distances are copied from the tab just left to the
        /// tab being shown, so both tabs keep the same layout.
        /// </summary>
        private void tabWaveAnalysis_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (tabWaveAnalysis.SelectedTab == tpgMeas)
            {
                //drive-waveのtabで調整した分をmeasのtabにも反映。
                splMeas.SplitterDistance = splDriveWave.SplitterDistance;
                // MakeSystemWaves runs each time the measurement tab is entered, under a wait
                // cursor, and the previous cursor is put back afterwards.
                splMeasGraph.SplitterDistance = splDriveWaveGraph.SplitterDistance;
                Cursor cur = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;
                MakeSystemWaves();
                Cursor.Current = cur;
            }
            else if (tabWaveAnalysis.SelectedTab == tpgDriveWave)
            {
                //meas波形のtabで調整した分はそのままdrive-waveに反映。
                splDriveWave.SplitterDistance = splMeas.SplitterDistance;
                splDriveWaveGraph.SplitterDistance = splMeasGraph.SplitterDistance;
            }
        }

        private void tabMeas_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void tabDriveWave_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Loads the selected AOI's vertical scale index into the trackbar under onlyViewUpdate, so
        /// trkMeasVScale_ValueChanged does not store it again. It then recolours the AOI buttons.
        /// </summary>
        private void rdoAoi1_CheckedChanged(object sender, EventArgs e)
        {
            int selected = GetSelectedAoi();
            // The colour list is indexed by button index, so it needs at least as many entries as
            // aoiButtons.
            Color[] aoiColors = AoiColorSetup.AoiColorList;
            onlyViewUpdate = true;
            trkMeasVScale.Value = measInfo.VerticalDivisionIndexes[selected];
            onlyViewUpdate = false;
            for (int i = 0; i < aoiButtons.Length; i++)
            {
                // The selected button takes its AOI colour, a visible unselected AOI takes the
                // normal control colour, and a hidden one turns dark grey.
                if (i == selected)
                    aoiButtons[i].BackColor = aoiColors[i];
                else if (measInfo.VisibleList[i])
                    aoiButtons[i].BackColor = SystemColors.Control;
                else
                    aoiButtons[i].BackColor = Color.DarkGray;
            }
            // The selected AOI is always made visible. The colouring loop above runs first, but it
            // colours the selected button whatever its visibility.
            measInfo.VisibleList[selected] = true;
            picMeasGraph.Invalidate();
        }

        /// <summary>
        /// Finds the AOI button that opened the context menu through SourceControl. For the
        /// selected AOI only "hide the rest" is offered. For any other AOI, exactly one of show or
        /// hide is offered, depending on its current visibility. If no AOI button matches, the
        /// items are left as they were.
        /// </summary>
        private void mnuAoiVisible_Opening(
            object sender, CancelEventArgs e)
        {
            int selected = GetSelectedAoi();
            for (int i = 0; i < aoiButtons.Length; i++)
            {
                if (aoiButtons[i] == mnuAoiVisible.SourceControl)
                {
                    if (i == selected)
                    {
                        itmAoiShow.Visible = false;
                        itmAoiHide.Visible = false;
                        itmAoiHideRests.Visible = true;
                    }
                    else
                    {
                        bool visible = measInfo.VisibleList[i];
                        itmAoiShow.Visible = !visible;
                        itmAoiHide.Visible = visible;
                        itmAoiHideRests.Visible = false;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Makes visible the AOI whose button opened the menu and gives that button the normal
        /// colour.
        /// </summary>
        private void itmAoiShow_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < aoiButtons.Length; i++)
            {
                if (aoiButtons[i] == mnuAoiVisible.SourceControl)
                {
                    measInfo.VisibleList[i] = true;
                    aoiButtons[i].BackColor = SystemColors.Control;
                    break;
                }
            }
            picMeasGraph.Invalidate();
        }

        /// <summary>
        /// Hides the AOI whose button opened the menu. The Opening handler does not offer this item
        /// for the selected AOI.
        /// </summary>
        private void itmAoiHide_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < aoiButtons.Length; i++)
            {
                if (aoiButtons[i] == mnuAoiVisible.SourceControl)
                {
                    measInfo.VisibleList[i] = false;
                    aoiButtons[i].BackColor = Color.DarkGray;
                    break;
                }
            }
            picMeasGraph.Invalidate();
        }

        /// <summary>
        /// Hides every AOI except the selected one and greys their buttons. The selected AOI keeps
        /// its state and colour.
        /// </summary>
        private void itmAoiHideRests_Click(object sender, EventArgs e)
        {
            int selected = GetSelectedAoi();
            for (int i = 0; i < aoiButtons.Length; i++)
            {
                if (i != selected)
                {
                    measInfo.VisibleList[i] = false;
                    aoiButtons[i].BackColor = Color.DarkGray;
                }
            }
            picMeasGraph.Invalidate();
        }

        /// <summary>
        /// Centres the baselines and calls SetJustVDiv, both on measInfo. It then shows the
        /// selected AOI's new scale index in the trackbar without storing it again.
        /// </summary>
        private void btnMeasAlignCenter_Click(object sender, EventArgs e)
        {
            measInfo.SetBaseLinesCenter();
            measInfo.SetJustVDiv();
            onlyViewUpdate = true;
            int selected = GetSelectedAoi();
            trkMeasVScale.Value = measInfo.VerticalDivisionIndexes[selected];
            onlyViewUpdate = false;
            picMeasGraph.Invalidate();
        }

        /// <summary>
        /// Tiles the baselines and calls SetQuarterVDiv, both on measInfo, then syncs the trackbar
        /// silently the same way.
        /// </summary>
        private void btnMeasAlignTile_Click(object sender, EventArgs e)
        {
            measInfo.SetBaseLinesTile();
            measInfo.SetQuarterVDiv();
            onlyViewUpdate = true;
            int selected = GetSelectedAoi();
            trkMeasVScale.Value = measInfo.VerticalDivisionIndexes[selected];
            onlyViewUpdate = false;
            picMeasGraph.Invalidate();
        }

        /// <summary>
        /// Copies the trackbar index to the first aoiCount AOIs. The trackbar needs no update
        /// because it already holds that value.
        /// </summary>
        private void btnMeasVScaleApplyAll_Click(object sender, EventArgs e)
        {
            int index = trkMeasVScale.Value;
            for (int i = 0; i < aoiCount; i++)
                measInfo.VerticalDivisionIndexes[i] = index;
            picMeasGraph.Invalidate();
        }

        /// <summary>
        /// Stores the value for the selected AOI only when the change did not come from code
        /// running under onlyViewUpdate.
        /// </summary>
        private void trkMeasVScale_ValueChanged(object sender, EventArgs e)
        {
            if (!onlyViewUpdate)
            {
                int aoiIndex = GetSelectedAoi();
                measInfo.VerticalDivisionIndexes[aoiIndex] = trkMeasVScale.Value;
                picMeasGraph.Invalidate();
            }
        }

        /// <summary>
        /// Shows or hides the vertical-cursor labels, boxes and the Pp button together with the
        /// checkbox.
        /// </summary>
        private void chkMeasShowVCursor_CheckedChanged(
            object sender, EventArgs e)
        {
            lblMeasUpperCursor.Visible = chkMeasShowVCursor.Checked;
            lblMeasLowerCursor.Visible = chkMeasShowVCursor.Checked;
            numMeasUpperCursor.Visible = chkMeasShowVCursor.Checked;
            numMeasLowerCursor.Visible = chkMeasShowVCursor.Checked;
            btnMeasPp.Visible = chkMeasShowVCursor.Checked;
            picMeasGraph.Invalidate();
        }

        /// <summary>
        /// An upper value typed below the lower cursor is raised to the lower value. The box is
        /// rewritten silently so this handler is not re-entered. For example, with lower at 0.2,
        /// typing 0.1 stores and shows 0.2.
        /// </summary>
        private void numMeasUpperCursor_ValueChanged(object sender, EventArgs e)
        {
            if (!onlyViewUpdate)
            {
                int aoiIndex = GetSelectedAoi();
                double want = (double)numMeasUpperCursor.Value;
                double lower = measInfo.LowerCursors[aoiIndex];
                if (want < lower)
                {
                    want = lower;
                    onlyViewUpdate = true;
                    numMeasUpperCursor.Value = (decimal)lower;
                    onlyViewUpdate = false;
                }
                measInfo.UpperCursors[aoiIndex] = want;
                picMeasGraph.Invalidate();
            }
        }

        /// <summary>
        /// An entry above the upper cursor is lowered to the upper value, and the box is corrected
        /// without re-entry.
        /// </summary>
        private void numMeasLowerCursor_ValueChanged(object sender, EventArgs e)
        {
            if (!onlyViewUpdate)
            {
                int aoiIndex = GetSelectedAoi();
                double want = (double)numMeasLowerCursor.Value;
                double upper = measInfo.UpperCursors[aoiIndex];
                if (want > upper)
                {
                    want = upper;
                    onlyViewUpdate = true;
                    numMeasLowerCursor.Value = (decimal)upper;
                    onlyViewUpdate = false;
                }
                measInfo.LowerCursors[aoiIndex] = want;
                picMeasGraph.Invalidate();
            }
        }

        /// <summary>
        /// Sets the vertical cursors with SetVCursorPp or SetVCursorPpForFolding, chosen by
        /// rdoMeasFullScale.Checked.
        /// </summary>
        private void btnMeasPp_Click(object sender, EventArgs e)
        {
            int aoiIndex = GetSelectedAoi();
            if (rdoMeasFullScale.Checked)
                measInfo.SetVCursorPp(aoiIndex);
            else
                measInfo.SetVCursorPpForFolding(aoiIndex);
            double transLower = measInfo.LowerCursors[aoiIndex];
            double transUpper = measInfo.UpperCursors[aoiIndex];
            // These writes are not guarded by onlyViewUpdate, so both ValueChanged handlers run.
            // The lower box is written first and is checked against the upper value already in the
            // model, which keeps an ordered pair from being clamped.
            numMeasLowerCursor.Value = (decimal)transLower;
            numMeasUpperCursor.Value = (decimal)transUpper;
            picMeasGraph.Invalidate();
        }

        /// <summary>
        /// Opens the sampling dialog, seeded with the current configuration and the first AOI's
        /// sample count.
        /// </summary>
        private void btnSamplingSetup_Click(object sender, EventArgs e)
        {
            SamplingSetup ss = new SamplingSetup(
                measInfo.GetMeasSamplingConfig(), measInfo.Waves[0].Length);
            if (ss.ShowDialog() == DialogResult.OK)
            {
                // With only Yes and No buttons, any answer other than No applies the change.
                if (MessageBox.Show("This operation will change original measurement data's "
                    + "sampling setup. Then, clears imported drive-wave's data. Apply?",
                    this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.DefaultDesktopOnly) != DialogResult.No)
                {
                    // Applies the new configuration, refreshes both time bars, rebuilds the folded
                    // waves and resets the drive waves to the new configuration.
                    measInfo.SetMeasSamplingConfig(ss.Config);
                    UpdateMeasTimeBar();
                    UpdateDriveWaveTimeBar(GetSelectedCh(), true);
                    measInfo.MakeFoldedWaves();
                    driveWaveInfo.SetDefaultDriveWaves(ss.Config);
                    byte opDo;
                    // Smoothing setup is enabled only when samples per period reach
                    // minimumDataLengthForWaveSmoothing. A count equal to the minimum enables it.
                    if (ss.Config.SamplingCountPerPeriod < minimumDataLengthForWaveSmoothing)
                        opDo = 0;
                    else
                        opDo = 1;
                    btnSmoothSystemSetup.Enabled = (opDo != 0);
                }
            }
            // Both pictures repaint even when the dialog or the warning is cancelled.
            picMeasTimeBar.Invalidate();
            picMeasGraph.Invalidate();
        }

        /// <summary>
        /// The radio buttons each raise CheckedChanged, one on being unchecked and one on being
        /// checked. Only the newly checked one acts, so the time bar is rebuilt once per switch.
        /// </summary>
        private void rdoMeasFolding_CheckedChanged(object sender, EventArgs e)
        {
            if (rdoMeasFolding.Checked)
            {
                UpdateMeasTimeBar();
                picMeasTimeBar.Invalidate();
                picMeasGraph.Invalidate();
            }
        }

        private void rdoMeasFullScale_CheckedChanged(object sender, EventArgs e)
        {
            if (rdoMeasFullScale.Checked)
            {
                UpdateMeasTimeBar();
                picMeasTimeBar.Invalidate();
                picMeasGraph.Invalidate();
            }
        }

        private void rdoMeasFolding_Click(object sender, EventArgs e)
        {
        }

        private void rdoMeasFullScale_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Shows or hides the left and right cursor labels and boxes together with the checkbox.
        /// </summary>
        private void chkMeasShowHCursor_CheckedChanged(
            object sender, EventArgs e)
        {
            lblMeasLeftCursor.Visible = chkMeasShowHCursor.Checked;
            lblMeasRightCursor.Visible = chkMeasShowHCursor.Checked;
            numMeasLeftCursor.Visible = chkMeasShowHCursor.Checked;
            numMeasRightCursor.Visible = chkMeasShowHCursor.Checked;
            picMeasGraph.Invalidate();
        }

        /// <summary>
        /// Reads both boxes, converts them from milliseconds to seconds, and passes each through
        /// ConvertSamplingMultiples with the measurement sampling period.
        /// </summary>
        private void numMeasLeftCursor_ValueChanged(object sender, EventArgs e)
        {
            if (!onlyViewUpdate)
            {
                double samplingPeriod = measInfo.GetMeasSamplingPeriod();
                double left = General.ToS((double)numMeasLeftCursor.Value,
                    TimeUnit.ms);
                double right = General.ToS((double)numMeasRightCursor.Value,
                    TimeUnit.ms);
                left = ConvertSamplingMultiples(left, samplingPeriod);
                right = ConvertSamplingMultiples(right, samplingPeriod);
                onlyViewUpdate = true;
                // A left value past the right is set equal to the right. Both box writes happen
                // under onlyViewUpdate, so the handlers do not run again. The snapped or clamped
                // left value is then stored in the model.
                if (left > right)
                {
                    left = right;
                    numMeasLeftCursor.Value = numMeasRightCursor.Value;
                }
                else
                    numMeasLeftCursor.Value =
                        (decimal)General.FromS(left, TimeUnit.ms);
                onlyViewUpdate = false;
                measInfo.LeftCursor = left;
                picMeasGraph.Invalidate();
            }
        }

        /// <summary>
        /// Mirror of the left handler: after both values are snapped, a right value before the left
        /// is raised to the left value, shown in the box silently, and stored.
        /// </summary>
        private void numMeasRightCursor_ValueChanged(object sender, EventArgs e)
        {
            if (!onlyViewUpdate)
            {
                double samplingPeriod = measInfo.GetMeasSamplingPeriod();
                double left = General.ToS((double)numMeasLeftCursor.Value,
                    TimeUnit.ms);
                double right = General.ToS((double)numMeasRightCursor.Value,
                    TimeUnit.ms);
                left = ConvertSamplingMultiples(left, samplingPeriod);
                right = ConvertSamplingMultiples(right, samplingPeriod);
                onlyViewUpdate = true;
                if (left > right)
                {
                    right = left;
                    numMeasRightCursor.Value = numMeasLeftCursor.Value;
                }
                else
                    numMeasRightCursor.Value =
                        (decimal)General.FromS(right, TimeUnit.ms);
                onlyViewUpdate = false;
                measInfo.RightCursor = right;
                picMeasGraph.Invalidate();
            }
        }

        /// <summary>
        /// The channel checkboxes call UpdateDriveWave from Click, not CheckedChanged, so it runs
        /// on user clicks and not when code sets Checked.
        /// </summary>
        private void chkCh1_Click(object sender, EventArgs e)
        {
            UpdateDriveWave(chkCh1);
        }

        private void chkCh2_Click(object sender, EventArgs e)
        {
            UpdateDriveWave(chkCh2);
        }

        private void chkCh3_Click(object sender, EventArgs e)
        {
            UpdateDriveWave(chkCh3);
        }

        private void chkCh4_Click(object sender, EventArgs e)
        {
            UpdateDriveWave(chkCh4);
        }

        private void chkCh1_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void chkCh2_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void chkCh3_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void chkCh4_CheckedChanged(object sender, EventArgs e)
        {
        }
    }
}
