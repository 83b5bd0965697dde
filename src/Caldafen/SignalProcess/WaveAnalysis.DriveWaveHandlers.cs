/*
 * Event handlers for the WaveAnalysis form's drive-wave view and its measurement time window. They
 * cover channel selection and visibility through chButtons and their context menu, the per-channel
 * vertical scale trackbar, the vertical and horizontal cursors, and the time window, which can be
 * set by numeric boxes or by dragging on a time bar. Each edit is written into driveWaveInfo,
 * measInfo or config, and then the affected picture boxes are invalidated so they repaint from
 * that state. When code writes a control's value itself, it sets the shared onlyViewUpdate flag so
 * that the control's own ValueChanged handler does nothing. A time-bar drag keeps its state in
 * responseZone, thresholdAtMouseDown and thresholdsAtMouseDown: MouseDown sets them, MouseMove
 * reads them, and MouseUp clears responseZone.
 */
namespace Caldafen.SignalProcess {
    public partial class WaveAnalysis : DaldeRex.HelpfulForm {

        /// <summary>
        /// Runs when the selected channel changes. It loads that channel's vertical scale into the
        /// trackbar, recolours every channel button, and forces the new channel visible.
        /// </summary>
        private void rdoCh1_CheckedChanged(object sender, System.EventArgs e) {
            var colors = Image.AoiColorSetup.AoiColorList;
            int selectedCh = GetSelectedCh();
            // Setting the trackbar Value raises trkDriveWaveVScale_ValueChanged. With the flag
            // set, that handler skips writing the index back into driveWaveInfo, so the move only
            // updates the view.
            onlyViewUpdate = true;
            trkDriveWaveVScale.Value = driveWaveInfo.get_VerticalDivisionIndexes(selectedCh);
            onlyViewUpdate = false;
            // Button colour rules: the selected channel takes its own entry from AoiColorList,
            // visible channels use the normal Control colour, and hidden ones are DarkGray. The
            // same colours are used by the show/hide menu handlers below, so a button's colour
            // always shows that channel's visibility.
            for (int i = 0; i < chButtons.Length; i++) {
                if (i == selectedCh) {
                    chButtons[i].BackColor = colors[i];
                } else if (driveWaveInfo.get_VisibleList(i)) {
                    chButtons[i].BackColor = System.Drawing.SystemColors.Control;
                } else {
                    chButtons[i].BackColor = System.Drawing.Color.DarkGray;
                }
            }
            // This runs after the colouring loop, so the selected channel is visible even if it
            // was hidden before. Its button already got its own colour in the loop, whatever its
            // earlier visibility.
            driveWaveInfo.set_VisibleList(selectedCh, true);
            UpdateDriveWaveTimeBar(selectedCh, false);
            picDriveWaveGraph.Invalidate();
        }


        /// <summary>
        /// Fills the channel button context menu just before it opens. The items depend on which
        /// button was right-clicked, found by comparing each button with SourceControl.
        /// </summary>
        private void mnuChVisible_Opening(object sender, System.ComponentModel.CancelEventArgs e) {
            int selectedCh = GetSelectedCh();
            foreach (var chButton in chButtons) {
                if (chButton == mnuChVisible.SourceControl) {
                    int x = System.Array.IndexOf(chButtons, chButton);
                    // The selected channel is only offered "hide the rest", so the menu never lets
                    // it be hidden. For other channels, only the item that flips the current
                    // visibility is shown. If SourceControl matches no button, the items keep
                    // whatever visibility they had last time.
                    if (x == selectedCh) {
                        itmChShow.Visible = false;
                        itmChHide.Visible = false;
                        itmChHideRests.Visible = true;
                    } else {
                        bool visible = driveWaveInfo.get_VisibleList(x);
                        itmChShow.Visible = !visible;
                        itmChHide.Visible = visible;
                        itmChHideRests.Visible = false;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Makes the right-clicked channel visible and gives its button the Control colour used for
        /// visible, unselected channels.
        /// </summary>
        private void itmChShow_Click(object sender, System.EventArgs e) {
            foreach (var chButton in chButtons) {
                if (chButton == mnuChVisible.SourceControl) {
                    int x = System.Array.IndexOf(chButtons, chButton);
                    driveWaveInfo.set_VisibleList(x, true);
                    chButton.BackColor = System.Drawing.SystemColors.Control;
                    break;
                }
            }
            picDriveWaveGraph.Invalidate();
        }

        /// <summary>
        /// Hides the right-clicked channel and greys its button. This item is never shown for the
        /// selected channel (see mnuChVisible_Opening).
        /// </summary>
        private void itmChHide_Click(object sender, System.EventArgs e) {
            foreach (var chButton in chButtons) {
                if (chButton == mnuChVisible.SourceControl) {
                    int x = System.Array.IndexOf(chButtons, chButton);
                    driveWaveInfo.set_VisibleList(x, false);
                    chButton.BackColor = System.Drawing.Color.DarkGray;
                    break;
                }
            }
            picDriveWaveGraph.Invalidate();
        }

        /// <summary>
        /// Hides and greys every channel except the selected one. The selected channel's visibility
        /// and colour are left unchanged.
        /// </summary>
        private void itmChHideRests_Click(object sender, System.EventArgs e) {
            int selectedCh = GetSelectedCh();
            for (int i = 0; i < chButtons.Length; i++) {
                if (i != selectedCh) {
                    driveWaveInfo.set_VisibleList(i, false);
                    chButtons[i].BackColor = System.Drawing.Color.DarkGray;
                }
            }
            picDriveWaveGraph.Invalidate();
        }




        /// <summary>
        /// Recentres the baselines and resets vertical divisions in driveWaveInfo. That can change
        /// the selected channel's scale index, so the trackbar is reloaded under onlyViewUpdate;
        /// this keeps its ValueChanged handler from writing the value straight back.
        /// </summary>
        private void btnDriveWaveAlignCenter_Click(object sender, System.EventArgs e) {
            driveWaveInfo.SetBaseLinesCenter();
            driveWaveInfo.SetJustVDiv();
            onlyViewUpdate = true;
            int selectedCh = GetSelectedCh();
            trkDriveWaveVScale.Value = driveWaveInfo.get_VerticalDivisionIndexes(selectedCh);
            onlyViewUpdate = false;
            picDriveWaveGraph.Invalidate();
        }

        /// <summary>
        /// Same pattern as the centre button, but it tiles the baselines and uses SetQuarterVDiv.
        /// The trackbar is resynced under onlyViewUpdate afterwards.
        /// </summary>
        private void btnDriveWaveAlignTile_Click(object sender, System.EventArgs e) {
            driveWaveInfo.SetBaseLinesTile();
            driveWaveInfo.SetQuarterVDiv();
            onlyViewUpdate = true;
            int selectedCh = GetSelectedCh();
            trkDriveWaveVScale.Value = driveWaveInfo.get_VerticalDivisionIndexes(selectedCh);
            onlyViewUpdate = false;
            picDriveWaveGraph.Invalidate();
        }


        /// <summary>
        /// Copies the trackbar's current index to channels 0 through aoiCount - 1. The loop bound
        /// is aoiCount, not chButtons.Length. The trackbar needs no update because it already shows
        /// v.
        /// </summary>
        private void btnDriveWaveVScaleApplyAll_Click(object sender, System.EventArgs e) {
            int v = trkDriveWaveVScale.Value;
            for (int i = 0; i < aoiCount; i++) {
                driveWaveInfo.set_VerticalDivisionIndexes(i, v);
            }
            picDriveWaveGraph.Invalidate();
        }

        /// <summary>
        /// A user move of the trackbar stores the new vertical division index for the selected
        /// channel only. Programmatic moves are ignored through onlyViewUpdate.
        /// </summary>
        private void trkDriveWaveVScale_ValueChanged(object sender, System.EventArgs e) {
            if (!onlyViewUpdate) {
                int selectedCh = GetSelectedCh();
                driveWaveInfo.set_VerticalDivisionIndexes(selectedCh, trkDriveWaveVScale.Value);
                picDriveWaveGraph.Invalidate();
            }
        }

        /// <summary>
        /// One checkbox shows or hides both vertical cursor boxes, their labels and the
        /// peak-to-peak button together. The graph is then repainted so it matches.
        /// </summary>
        private void chkDriveWaveShowVCursor_CheckedChanged(object sender, System.EventArgs e) {
            lblDriveWaveUpperCursor.Visible = chkDriveWaveShowVCursor.Checked;
            lblDriveWaveLowerCursor.Visible = chkDriveWaveShowVCursor.Checked;
            numDriveWaveUpperCursor.Visible = chkDriveWaveShowVCursor.Checked;
            numDriveWaveLowerCursor.Visible = chkDriveWaveShowVCursor.Checked;
            btnDriveWavePp.Visible = chkDriveWaveShowVCursor.Checked;
            picDriveWaveGraph.Invalidate();
        }

        /// <summary>
        /// Keeps the selected channel's upper cursor at or above its stored lower cursor before
        /// saving it.
        /// </summary>
        private void numDriveWaveUpperCursor_ValueChanged(object sender, System.EventArgs e) {
            if (!onlyViewUpdate) {
                int selectedCh = GetSelectedCh();
                double upperV = (double)numDriveWaveUpperCursor.Value;
                double lowerV = driveWaveInfo.get_LowerCursors(selectedCh);
                // Example: stored lower 0.5 and user enters upper 0.3. Upper becomes 0.5, and the
                // box is reset to 0.5 under onlyViewUpdate so this handler does not run again.
                if (upperV < lowerV) {
                    upperV = lowerV;
                    onlyViewUpdate = true;
                    numDriveWaveUpperCursor.Value = (decimal)lowerV;
                    onlyViewUpdate = false;
                }
                driveWaveInfo.set_UpperCursors(selectedCh, upperV);
                picDriveWaveGraph.Invalidate();
            }
        }

        /// <summary>
        /// Mirror of the upper-cursor handler: the lower cursor is clamped to at most the stored
        /// upper cursor, and any correction is written back to the box under onlyViewUpdate.
        /// </summary>
        private void numDriveWaveLowerCursor_ValueChanged(object sender, System.EventArgs e) {
            if (!onlyViewUpdate) {
                int selectedCh = GetSelectedCh();
                double lowerV = (double)numDriveWaveLowerCursor.Value;
                double upperV = driveWaveInfo.get_UpperCursors(selectedCh);
                if (lowerV > upperV) {
                    lowerV = upperV;
                    onlyViewUpdate = true;
                    numDriveWaveLowerCursor.Value = (decimal)upperV;
                    onlyViewUpdate = false;
                }
                driveWaveInfo.set_LowerCursors(selectedCh, lowerV);
                picDriveWaveGraph.Invalidate();
            }
        }

        /// <summary>
        /// SetVCursorPp updates both stored cursors for the selected channel first. The boxes are
        /// then written without onlyViewUpdate, so each ValueChanged handler runs and stores the
        /// same value again. Lower is written before upper, and the clamps compare against values
        /// already updated. A value outside a box's Minimum/Maximum makes the NumericUpDown setter
        /// throw.
        /// </summary>
        private void btnDriveWavePp_Click(object sender, System.EventArgs e) {
            int selectedCh = GetSelectedCh();
            driveWaveInfo.SetVCursorPp(selectedCh);
            numDriveWaveLowerCursor.Value = (decimal)driveWaveInfo.get_LowerCursors(selectedCh);
            numDriveWaveUpperCursor.Value = (decimal)driveWaveInfo.get_UpperCursors(selectedCh);
            picDriveWaveGraph.Invalidate();
        }

        private void numPhaseRef_ValueChanged(object sender, System.EventArgs e) {
        }

        /// <summary>
        /// One checkbox shows or hides both horizontal cursor boxes and their labels together, then
        /// the graph is repainted.
        /// </summary>
        private void chkDriveWaveShowHCursor_CheckedChanged(object sender, System.EventArgs e) {
            lblDriveWaveLeftCursor.Visible = chkDriveWaveShowHCursor.Checked;
            lblDriveWaveRightCursor.Visible = chkDriveWaveShowHCursor.Checked;
            numDriveWaveLeftCursor.Visible = chkDriveWaveShowHCursor.Checked;
            numDriveWaveRightCursor.Visible = chkDriveWaveShowHCursor.Checked;
            picDriveWaveGraph.Invalidate();
        }

        /// <summary>
        /// Both boxes are read and converted from milliseconds to seconds. They are then passed
        /// through ConvertSamplingMultiples with the selected channel's sampling period, so the
        /// left cursor is judged against the right one in the same converted units.
        /// </summary>
        private void numDriveWaveLeftCursor_ValueChanged(object sender, System.EventArgs e) {
            if (!onlyViewUpdate) {
                int selectedCh = GetSelectedCh();
                double period = driveWaveInfo.get_SamplingConfig(selectedCh).SamplingPeriod;
                double l = (double)numDriveWaveLeftCursor.Value;
                double r = (double)numDriveWaveRightCursor.Value;
                l = DaldeRex.General.ToS(l, DaldeRex.TimeUnit.ms);
                r = DaldeRex.General.ToS(r, DaldeRex.TimeUnit.ms);
                l = ConvertSamplingMultiples(l, period);
                r = ConvertSamplingMultiples(r, period);
                // The flag is set before either branch writes the box. If the left value has
                // passed the right, it is pulled to the right value. Otherwise the box is
                // rewritten with the converted value, so its display matches what gets stored.
                onlyViewUpdate = true;
                if (l > r) {
                    l = r;
                    numDriveWaveLeftCursor.Value = numDriveWaveRightCursor.Value;
                } else {
                    numDriveWaveLeftCursor.Value = (decimal)DaldeRex.General.FromS(l, DaldeRex.TimeUnit.ms);
                }
                onlyViewUpdate = false;
                // LeftCursor is one property on driveWaveInfo, not a per-channel list like the
                // vertical cursors. The sampling period used above still comes from the selected
                // channel.
                driveWaveInfo.LeftCursor = l;
                picDriveWaveGraph.Invalidate();
            }
        }

        /// <summary>
        /// Mirror of the left-cursor handler: if the right value falls below the left, it is raised
        /// to the left value; otherwise the box shows the converted value. Only RightCursor is
        /// stored.
        /// </summary>
        private void numDriveWaveRightCursor_ValueChanged(object sender, System.EventArgs e) {
            if (!onlyViewUpdate) {
                int selectedCh = GetSelectedCh();
                double period = driveWaveInfo.get_SamplingConfig(selectedCh).SamplingPeriod;
                double l = (double)numDriveWaveLeftCursor.Value;
                double r = (double)numDriveWaveRightCursor.Value;
                l = DaldeRex.General.ToS(l, DaldeRex.TimeUnit.ms);
                r = DaldeRex.General.ToS(r, DaldeRex.TimeUnit.ms);
                l = ConvertSamplingMultiples(l, period);
                r = ConvertSamplingMultiples(r, period);
                onlyViewUpdate = true;
                if (l > r) {
                    r = l;
                    numDriveWaveRightCursor.Value = numDriveWaveLeftCursor.Value;
                } else {
                    numDriveWaveRightCursor.Value = (decimal)DaldeRex.General.FromS(r, DaldeRex.TimeUnit.ms);
                }
                onlyViewUpdate = false;
                driveWaveInfo.RightCursor = r;
                picDriveWaveGraph.Invalidate();
            }
        }


        /// <summary>
        /// One handler shared by the linkAois combo boxes. The sender's position in linkAois is
        /// used as the slot in config.DriveWaveLinkList that receives its selected index.
        /// </summary>
        private void cmbLinkAoi1_SelectedIndexChanged(object sender, System.EventArgs e) {
            if (!onlyViewUpdate) {
                int i = 0;
                foreach (var x in linkAois) {
                    if (x == sender) {
                        break;
                    }
                    i++;
                }
                config.DriveWaveLinkList[i] = ((System.Windows.Forms.ComboBox)sender).SelectedIndex;
            }
        }


        /// <summary>
        /// Edits the start of the measurement time window from the millisecond box. The value is
        /// converted to seconds, snapped to the measurement sampling period and kept below the
        /// window's end.
        /// </summary>
        private void numMeasStartTime_ValueChanged(object sender, System.EventArgs e) {
            if (!onlyViewUpdate) {
                double v = DaldeRex.General.ToS((double)numMeasStartTime.Value, DaldeRex.TimeUnit.ms);
                var win = measInfo.TimeWindow;
                double period = measInfo.GetMeasSamplingPeriod();
                // Snaps to a whole number of periods. Example with a 1 ms period: an entry of 2.4
                // ms gives 0.0024 / 0.001 = 2.4, which rounds to 2, so the start becomes 2 ms.
                v = DaldeRex.General.Round(v / period) * period;
                // A start at or past the end is set one period before the end. Example: end 10 ms,
                // period 1 ms, entry 12 ms gives (10 - 1) × 1 ms = 9 ms.
                if (v >= win.Upper) {
                    v = (DaldeRex.General.Round(win.Upper / period) - 1) * period;
                }
                // The box is rewritten with the snapped value, with the flag set so this handler
                // does not run again.
                onlyViewUpdate = true;
                numMeasStartTime.Value = (decimal)DaldeRex.General.FromS(v, DaldeRex.TimeUnit.ms);
                onlyViewUpdate = false;
                // The changed window is written back through the TimeWindow setter. Both the time
                // bar and the graph are invalidated because they both draw from it.
                win.Lower = v;
                measInfo.TimeWindow = win;
                picMeasTimeBar.Invalidate();
                picMeasGraph.Invalidate();
            }
        }

        /// <summary>
        /// Mirror of the start handler for the window's end. The end is snapped to the sampling
        /// period, and an end at or before the start becomes one period after it. Example: start 4
        /// ms, period 1 ms, entry 3 ms gives 5 ms.
        /// </summary>
        private void numMeasEndTime_ValueChanged(object sender, System.EventArgs e) {
            if (!onlyViewUpdate) {
                double v = DaldeRex.General.ToS((double)numMeasEndTime.Value, DaldeRex.TimeUnit.ms);
                var win = measInfo.TimeWindow;
                double period = measInfo.GetMeasSamplingPeriod();
                v = DaldeRex.General.Round(v / period) * period;
                if (v <= win.Lower) {
                    v = (DaldeRex.General.Round(win.Lower / period) + 1) * period;
                }
                onlyViewUpdate = true;
                numMeasEndTime.Value = (decimal)DaldeRex.General.FromS(v, DaldeRex.TimeUnit.ms);
                onlyViewUpdate = false;
                win.Upper = v;
                measInfo.TimeWindow = win;
                picMeasTimeBar.Invalidate();
                picMeasGraph.Invalidate();
            }
        }

        /// <summary>
        /// Starts a drag on the measurement time bar, but only when no drag is in progress. It
        /// decides from the press position whether the start edge, the end edge or the whole window
        /// is being grabbed. The responseZone field it sets is the same one the drive-wave time bar
        /// uses.
        /// </summary>
        private void picMeasTimeBar_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
            int x = e.X;
            int left;
            int right;
            // currentWin holds the window's bounds in the same coordinates as the mouse X. The
            // outer part of its width on each side, set by responseZoneOfThresholds, grabs an
            // edge; the middle part moves the whole window.
            if (responseZone == ResponseZoneOfTimeBar.none) {
                DaldeRex.Range currentWin = GetMeasTimeBarRange();
                right = currentWin.Upper;
                left = currentWin.Lower;
                int width = right - left;
                // Example: bounds 0..200 and fraction 0.1 give t10 = 20, border = 20 and right =
                // 180. So x ≤ 20 grabs the start, 20 < x < 180 moves the window, and x ≥ 180 grabs
                // the end.
                int t10 = ((int)(width * responseZoneOfThresholds));
                int right10 = right - t10;
                int left10 = t10 + left;
                int border;
                // If the edge zones meet or overlap, the window is split at its midpoint instead.
                // Example: bounds 0..10 with fraction 0.5 give right = 10 + 10 / -2 = 5 and border
                // = 4. Then x ≤ 4 grabs the start and x ≥ 5 grabs the end, with no move zone.
                if (left10 >= right10) {
                    right = right + (width / -2);
                    border = right - 1;
                } else {
                    border = left10;
                    right = right10;
                }
                if (x <= border) {
                    responseZone = ResponseZoneOfTimeBar.lowerthreshold;
                } else if (x < right) {
                    responseZone = ResponseZoneOfTimeBar.betweenThresholds;
                    // For a whole-window move, the time under the cursor and the window at press
                    // time are saved. MouseMove shifts the saved window by how far the cursor's
                    // time has moved since then.
                    thresholdAtMouseDown = ToMeasTimeThreshold(x);
                    thresholdsAtMouseDown = GetMeasTimeThresholds();
                } else {
                    responseZone = ResponseZoneOfTimeBar.upperThreshold;
                }
                // The boxes are written under the flag so their handlers do no snapping or
                // clamping here. Clamping and ConvertSamplingMultiples are applied by the
                // MouseMove that follows, which MouseUp also calls.
                onlyViewUpdate = true;
                switch (responseZone) {
                    // A press in an edge zone moves that edge straight to the clicked time. The
                    // numeric box is updated to match.
                    case ResponseZoneOfTimeBar.lowerthreshold: {
                        double v = ToMeasTimeThreshold(x);
                        var win = measInfo.TimeWindow;
                        win = new DaldeRex.RangeD(v, win.Upper);
                        measInfo.TimeWindow = win;
                        numMeasStartTime.Value = (decimal)DaldeRex.General.FromS(v, DaldeRex.TimeUnit.ms);
                        onlyViewUpdate = false;
                        picMeasTimeBar.Invalidate();
                        picMeasGraph.Invalidate();
                        break;
                    }
                    case ResponseZoneOfTimeBar.upperThreshold: {
                        double v = ToMeasTimeThreshold(x);
                        var win = measInfo.TimeWindow;
                        win = new DaldeRex.RangeD(win.Lower, v);
                        measInfo.TimeWindow = win;
                        numMeasEndTime.Value = (decimal)DaldeRex.General.FromS(ToMeasTimeThreshold(x), DaldeRex.TimeUnit.ms);
                        onlyViewUpdate = false;
                        picMeasTimeBar.Invalidate();
                        picMeasGraph.Invalidate();
                        break;
                    }
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Applies the drag in progress on the measurement time bar, based on the zone chosen at
        /// MouseDown. With no drag (zone none), it only resets the flag. The time bar uses Refresh,
        /// which repaints at once so it follows the mouse; the graph only gets Invalidate.
        /// </summary>
        private void picMeasTimeBar_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
            int x = e.X;
            double left;
            double right;
            double average;
            double threshold;
            double thresholdOnThreshold;
            double period = measInfo.GetMeasSamplingPeriod();
            // The flag stays set while the boxes are written, so their ValueChanged handlers do
            // not snap or clamp a second time. Each active branch clears it afterwards.
            onlyViewUpdate = true;
            switch (responseZone) {
                case ResponseZoneOfTimeBar.none: {
                    onlyViewUpdate = false;
                    break;
                }
                // Dragging the start edge keeps it at least one sampling period before the current
                // end, then passes it through ConvertSamplingMultiples.
                case ResponseZoneOfTimeBar.lowerthreshold: {
                    var wins = GetMeasTimeThresholds();
                    average = ToMeasTimeThreshold(x);
                    if (average >= wins.Upper) {
                        average = wins.Upper - period;
                    }
                    average = ConvertSamplingMultiples(average, period);
                    DaldeRex.RangeD window = measInfo.TimeWindow;
                    measInfo.TimeWindow = new DaldeRex.RangeD(average, window.Upper);
                    numMeasStartTime.Value = (decimal)DaldeRex.General.FromS(average, DaldeRex.TimeUnit.ms);
                    onlyViewUpdate = false;
                    picMeasTimeBar.Refresh();
                    picMeasGraph.Invalidate();
                    break;
                }
                // Dragging the end edge keeps it at least one period after the current start
                // before conversion and storing.
                case ResponseZoneOfTimeBar.upperThreshold: {
                    var wins = GetMeasTimeThresholds();
                    threshold = ToMeasTimeThreshold(x);
                    if (threshold <= wins.Lower) {
                        threshold = wins.Lower + period;
                    }
                    threshold = ConvertSamplingMultiples(threshold, period);
                    DaldeRex.RangeD window = measInfo.TimeWindow;
                    measInfo.TimeWindow = new DaldeRex.RangeD(window.Lower, threshold);
                    numMeasEndTime.Value = (decimal)DaldeRex.General.FromS(threshold, DaldeRex.TimeUnit.ms);
                    onlyViewUpdate = false;
                    picMeasTimeBar.Refresh();
                    picMeasGraph.Invalidate();
                    break;
                }
                // Moves the whole window, keeping the width it had at press time, within the
                // limits from GetMeasThresholdRange.
                case ResponseZoneOfTimeBar.betweenThresholds: {
                    DaldeRex.RangeD currentWin = GetMeasThresholdRange();
                    threshold = ToMeasTimeThreshold(x);
                    // Example: the window at press was 2..5 ms, the press was at 3 ms, and the
                    // limit is 0..10 ms. At 9 ms the offset is 6, giving 8..11. The right edge is
                    // past 10, so right becomes 10 and left becomes 10 - 3 = 7.
                    thresholdOnThreshold = threshold - thresholdAtMouseDown;
                    right = thresholdsAtMouseDown.Upper + thresholdOnThreshold;
                    left = thresholdsAtMouseDown.Lower + thresholdOnThreshold;
                    // The upper limit is checked before the lower one. If the saved width is wider
                    // than the limit range, the lower check wins and the right edge ends up past
                    // the upper limit.
                    if (right > currentWin.Upper) {
                        right = currentWin.Upper;
                        left = currentWin.Upper - thresholdsAtMouseDown.Difference;
                    }
                    if (left < currentWin.Lower) {
                        left = currentWin.Lower;
                        right = thresholdsAtMouseDown.Difference + currentWin.Lower;
                    }
                    left = ConvertSamplingMultiples(left, period);
                    right = ConvertSamplingMultiples(right, period);
                    DaldeRex.RangeD newRange = new DaldeRex.RangeD(left, right);
                    measInfo.TimeWindow = newRange;
                    numMeasStartTime.Value = (decimal)DaldeRex.General.FromS(left, DaldeRex.TimeUnit.ms);
                    numMeasEndTime.Value = (decimal)DaldeRex.General.FromS(right, DaldeRex.TimeUnit.ms);
                    onlyViewUpdate = false;
                    picMeasTimeBar.Refresh();
                    picMeasGraph.Invalidate();
                    break;
                }
                default:
                    break;
            }

        }

        /// <summary>
        /// Applies one last move at the release position and then ends the drag. Any later
        /// MouseMove without a press then does nothing until MouseDown sets a zone again.
        /// </summary>
        private void picMeasTimeBar_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
            picMeasTimeBar_MouseMove(sender, e);
            responseZone = ResponseZoneOfTimeBar.none;
        }


        /// <summary>
        /// Widens the measurement window to the full range from GetMeasThresholdRange. Nothing
        /// happens if the window already equals that range.
        /// </summary>
        private void btnMeasStretch_Click(object sender, System.EventArgs e) {
            const int MIN = 0;
            DaldeRex.RangeD newWin = GetMeasThresholdRange();
            if (!measInfo.TimeWindow.Equals(newWin)) {
                measInfo.TimeWindow = newWin;
                onlyViewUpdate = true;
                // The start box is written as 0 directly, and the end box from newWin.Upper. Both
                // are written under onlyViewUpdate so their handlers do not re-snap.
                numMeasStartTime.Value = MIN;
                numMeasEndTime.Value = (decimal)DaldeRex.General.FromS(newWin.Upper, DaldeRex.TimeUnit.ms);
                onlyViewUpdate = false;
                picMeasTimeBar.Invalidate();
                picMeasGraph.Invalidate();
            }
        }




        /// <summary>
        /// Works like the measurement start handler, but on driveWaveInfo's window. The sampling
        /// period comes from the selected channel, so the same entry can snap differently on
        /// another channel.
        /// </summary>
        private void numDriveWaveStartTime_ValueChanged(object sender, System.EventArgs e) {
            if (!onlyViewUpdate) {
                double v = DaldeRex.General.ToS((double)numDriveWaveStartTime.Value, DaldeRex.TimeUnit.ms);
                var win = driveWaveInfo.TimeWindow;
                int selectedCh = GetSelectedCh();
                double period = driveWaveInfo.get_SamplingConfig(selectedCh).SamplingPeriod;
                v = DaldeRex.General.Round(v / period) * period;
                if (v >= win.Upper) {
                    v = (DaldeRex.General.Round(win.Upper / period) - 1) * period;
                }
                onlyViewUpdate = true;
                numDriveWaveStartTime.Value = (decimal)DaldeRex.General.FromS(v, DaldeRex.TimeUnit.ms);
                onlyViewUpdate = false;
                win.Lower = v;
                driveWaveInfo.TimeWindow = win;
                picDriveWaveTimeBar.Invalidate();
                picDriveWaveGraph.Invalidate();
            }
        }

        /// <summary>
        /// Drive-wave end edit: snapped to the selected channel's period, and kept at least one
        /// period after the start, as in the measurement end handler.
        /// </summary>
        private void numDriveWaveEndTime_ValueChanged(object sender, System.EventArgs e) {
            if (!onlyViewUpdate) {
                double v = DaldeRex.General.ToS((double)numDriveWaveEndTime.Value, DaldeRex.TimeUnit.ms);
                var win = driveWaveInfo.TimeWindow;
                int selectedCh = GetSelectedCh();
                double period = driveWaveInfo.get_SamplingConfig(selectedCh).SamplingPeriod;
                v = DaldeRex.General.Round(v / period) * period;
                if (v <= win.Lower) {
                    v = (DaldeRex.General.Round(win.Lower / period) + 1) * period;
                }
                onlyViewUpdate = true;
                numDriveWaveEndTime.Value = (decimal)DaldeRex.General.FromS(v, DaldeRex.TimeUnit.ms);
                onlyViewUpdate = false;
                win.Upper = v;
                driveWaveInfo.TimeWindow = win;
                picDriveWaveTimeBar.Invalidate();
                picDriveWaveGraph.Invalidate();
            }
        }

        /// <summary>
        /// Drive-wave version of the measurement time-bar MouseDown. It uses the same zone split
        /// and shared responseZone, and stores the press-time values in the same fields.
        /// </summary>
        private void picDriveWaveTimeBar_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
            int x = e.X;
            int left;
            int right;
            if (responseZone == ResponseZoneOfTimeBar.none) {
                DaldeRex.Range currentWin = GetDriveWaveTimeBarRange();
                right = currentWin.Upper;
                left = currentWin.Lower;
                int width = right - left;
                int t10 = ((int)(width * responseZoneOfThresholds));
                int right10 = right - t10;
                int left10 = t10 + left;
                int border;
                if (left10 >= right10) {
                    right = right + (width / -2);
                    border = right - 1;
                } else {
                    border = left10;
                    right = right10;
                }
                if (x <= border) {
                    responseZone = ResponseZoneOfTimeBar.lowerthreshold;
                } else if (x < right) {
                    responseZone = ResponseZoneOfTimeBar.betweenThresholds;
                    thresholdAtMouseDown = ToDriveWaveTimeThreshold(x);
                    thresholdsAtMouseDown = GetDriveWaveTimeThresholds();
                } else {
                    responseZone = ResponseZoneOfTimeBar.upperThreshold;
                }
                onlyViewUpdate = true;
                switch (responseZone) {
                    case ResponseZoneOfTimeBar.lowerthreshold: {
                        double v = ToDriveWaveTimeThreshold(x);
                        var win = driveWaveInfo.TimeWindow;
                        win = new DaldeRex.RangeD(v, win.Upper);
                        driveWaveInfo.TimeWindow = win;
                        numDriveWaveStartTime.Value = (decimal)DaldeRex.General.FromS(v, DaldeRex.TimeUnit.ms);
                        onlyViewUpdate = false;
                        picDriveWaveTimeBar.Invalidate();
                        picDriveWaveGraph.Invalidate();
                        break;
                    }
                    case ResponseZoneOfTimeBar.upperThreshold: {
                        double v = ToDriveWaveTimeThreshold(x);
                        var win = driveWaveInfo.TimeWindow;
                        win = new DaldeRex.RangeD(win.Lower, v);
                        driveWaveInfo.TimeWindow = win;
                        numDriveWaveEndTime.Value = (decimal)DaldeRex.General.FromS(ToDriveWaveTimeThreshold(x), DaldeRex.TimeUnit.ms);
                        onlyViewUpdate = false;
                        picDriveWaveTimeBar.Invalidate();
                        picDriveWaveGraph.Invalidate();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Drive-wave version of the measurement time-bar MouseMove. Edge clamping and conversion
        /// use the selected channel's sampling period.
        /// </summary>
        private void picDriveWaveTimeBar_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
            int x = e.X;
            double left;
            double right;
            double period;
            double average;
            double thresholdOnThreshold;
            double threshold;
            int selectedCh = GetSelectedCh();
            period = driveWaveInfo.get_SamplingConfig(selectedCh).SamplingPeriod;
            onlyViewUpdate = true;
            switch (responseZone) {
                case ResponseZoneOfTimeBar.none: {
                    onlyViewUpdate = false;
                    break;
                }
                case ResponseZoneOfTimeBar.lowerthreshold: {
                    DaldeRex.RangeD currentWin = GetDriveWaveTimeThresholds();
                    average = ToDriveWaveTimeThreshold(x);
                    if (average >= currentWin.Upper) {
                        average = currentWin.Upper - period;
                    }
                    average = ConvertSamplingMultiples(average, period);
                    DaldeRex.RangeD window = driveWaveInfo.TimeWindow;
                    driveWaveInfo.TimeWindow = new DaldeRex.RangeD(average, window.Upper);
                    numDriveWaveStartTime.Value = (decimal)DaldeRex.General.FromS(average, DaldeRex.TimeUnit.ms);
                    onlyViewUpdate = false;
                    picDriveWaveTimeBar.Refresh();
                    picDriveWaveGraph.Invalidate();
                    break;
                }
                case ResponseZoneOfTimeBar.upperThreshold: {
                    DaldeRex.RangeD currentWin = GetDriveWaveTimeThresholds();
                    threshold = ToDriveWaveTimeThreshold(x);
                    if (threshold <= currentWin.Lower) {
                        threshold = currentWin.Lower + period;
                    }
                    threshold = ConvertSamplingMultiples(threshold, period);
                    DaldeRex.RangeD window = driveWaveInfo.TimeWindow;
                    driveWaveInfo.TimeWindow = new DaldeRex.RangeD(window.Lower, threshold);
                    numDriveWaveEndTime.Value = (decimal)DaldeRex.General.FromS(threshold, DaldeRex.TimeUnit.ms);
                    onlyViewUpdate = false;
                    picDriveWaveTimeBar.Refresh();
                    picDriveWaveGraph.Invalidate();
                    break;
                }
                case ResponseZoneOfTimeBar.betweenThresholds: {
                    // The move limit is 0 up to the wave length of channel 0, whichever channel is
                    // selected. The measurement version gets its limit from GetMeasThresholdRange
                    // instead.
                    DaldeRex.RangeD currentWin = new DaldeRex.RangeD(0.0, driveWaveInfo.get_WaveTimeLengthList(0));
                    threshold = ToDriveWaveTimeThreshold(x);
                    thresholdOnThreshold = threshold - thresholdAtMouseDown;
                    right = thresholdsAtMouseDown.Upper + thresholdOnThreshold;
                    left = thresholdsAtMouseDown.Lower + thresholdOnThreshold;
                    if (right > currentWin.Upper) {
                        right = currentWin.Upper;
                        left = currentWin.Upper - thresholdsAtMouseDown.Difference;
                    }
                    if (left < currentWin.Lower) {
                        left = currentWin.Lower;
                        right = thresholdsAtMouseDown.Difference + currentWin.Lower;
                    }
                    left = ConvertSamplingMultiples(left, period);
                    right = ConvertSamplingMultiples(right, period);
                    DaldeRex.RangeD newRange = new DaldeRex.RangeD(left, right);
                    driveWaveInfo.TimeWindow = newRange;
                    numDriveWaveStartTime.Value = (decimal)DaldeRex.General.FromS(left, DaldeRex.TimeUnit.ms);
                    numDriveWaveEndTime.Value = (decimal)DaldeRex.General.FromS(right, DaldeRex.TimeUnit.ms);
                    onlyViewUpdate = false;
                    picDriveWaveTimeBar.Refresh();
                    picDriveWaveGraph.Invalidate();
                    break;
                }
                default:
                    break;
            }

        }

        /// <summary>
        /// Applies the final position and ends the drag. Because responseZone is shared, this also
        /// frees the measurement time bar to start a new drag.
        /// </summary>
        private void picDriveWaveTimeBar_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
            picDriveWaveTimeBar_MouseMove(sender, e);
            responseZone = ResponseZoneOfTimeBar.none;
        }
    }
}
