/*
 * Builds the wave-analysis form and draws its measured waves. The constructor wires up the
 * controls, creates the two GraphInfo objects for the measured and drive-wave graphs, and sets
 * limits and starting values on the time and cursor inputs. It also allocates one bitmap per
 * picture box and assigns the compression delegates. DrawMeasWaves reads measInfo, config and
 * OnMakeCompressedWaves, so it can only run after the constructor has finished. It plots every
 * sample as a line when the visible samples fit within the pixel width. Otherwise it reduces them
 * to one value range per pixel column, splitting that work across parallel delegate calls.
 * DisposeComponents releases the designer container.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DaldeRex;
using Caldafen.Image;

namespace Caldafen.SignalProcess
{
    public partial class WaveAnalysis : HelpfulForm
    {
        /// <summary>
        /// Draws every visible AOI wave of waves into graphArea on g, limited to measInfo's current
        /// time window and using the configured opacity; waves[0] must exist and hold the sample
        /// count.
        /// </summary>
        private void DrawMeasWaves([In] Graphics g, 
                                   [In] Rectangle graphArea,
                                   [In] double[][] waves)
        {
            RangeD timeWindow = measInfo.TimeWindow;

            DblToIntMap timeToViewX = measInfo.TimeToViewX;

            int aoiIndex = GetSelectedAoi();

            Color[] aoiColors = AoiColorSetup.AoiColorList;

            Range range = GraphOpacitySetup.graphOpacityRange;
            // Scales the opacity setting into an alpha value from 0 to 255. For example, with
            // range.Upper 100 and GraphOpacity 50, d is 12750 and 12750/100 = 127.5 before
            // General.Round.
            double d = config.GraphOpacity * 255;
            int graphOpacity = General.Round(d / range.Upper);

            int dataCount = waves[0].Length;

            double measSamplingPeriod 
                       = measInfo.GetMeasSamplingPeriod();

            // The start index truncates toward zero and is not clamped, so the window's lower
            // bound is assumed to lie inside the data.
            int windowIndex1 = (int)(timeWindow.Lower / measSamplingPeriod);

            int windowIndex2 = (int)(timeWindow.Upper / measSamplingPeriod);

            // Rounds the end index up when truncation fell short of the window end. For example,
            // with period 0.001 and upper 0.0105, 10 becomes 11, so the last partial sample is
            // still drawn.
            if (windowIndex2 * measSamplingPeriod < timeWindow.Upper)
                windowIndex2 += 1;

            // Clamps the end index to the last sample so later reads of waves[aoi][j] stay in
            // range.
            if (windowIndex2 >= dataCount)
                windowIndex2 = dataCount - 1;

            // More samples than pixel columns means several samples share a column, so the wave is
            // compressed per column instead of drawn sample by sample.
            if (windowIndex2 - windowIndex1 > graphArea.Width)
            {
                // Steps the first index forward until its sample maps at or right of
                // graphArea.Left, dropping samples that would fall left of the plot.
                int graphFirstIndex1 = windowIndex1;

                {
                    var x = timeToViewX.XToF(windowIndex1 * measSamplingPeriod);

                    while (x < graphArea.Left)
                    {
                        ++graphFirstIndex1;

                        x = timeToViewX.XToF(graphFirstIndex1 * measSamplingPeriod);
                    }
                }

                // Steps the last index back until its sample maps at or left of graphArea.Right.
                int graphLastIndex = windowIndex2;
                {
                    var x = timeToViewX.XToF(windowIndex2 * measSamplingPeriod);

                    while (x > graphArea.Right)
                    {
                        --graphLastIndex;

                        x = timeToViewX.XToF(graphLastIndex * measSamplingPeriod);
                    }
                }

                // Holds one starting sample index for each parallel task; entry 0 is the first
                // visible sample.
                int[] firstIndexes = new int[parallelTaskCount];
                firstIndexes[0] = graphFirstIndex1;

                // Even split of the visible index span. For example, first 0, last 1000 and 4
                // tasks give an interval of 250, so candidate starts are 250, 500 and 750 before
                // adjustment.
                int indexInterval = (graphLastIndex - graphFirstIndex1)
                                  / firstIndexes.Length;

                {
                    int index = firstIndexes[0] + indexInterval;

                    // With a single task, the split is skipped and that task covers the whole
                    // span.
                    if (1 < firstIndexes.Length)
                    {
                        for (int i = 1; ; ++i)
                        {
                            double time = index * measSamplingPeriod;
                            int xAtX = timeToViewX.XToF(time);

                            // Counts forward from the candidate index until a sample maps to a
                            // column right of the candidate's column. The task start therefore
                            // lands on the first sample of the next column, so two tasks never
                            // write the same column.
                            int size1 = 0;
                            {
                                int   size2 = 0;
                                do
                                {
                                    ++size1;
                                    ++size2;
                                }
                                while (timeToViewX.XToF((index + size2) * measSamplingPeriod) <= xAtX);
                            }
                            firstIndexes[i] = index + size1;

                            if (i + 1 == firstIndexes.Length)
                                break;

                            // The next candidate advances from the unadjusted index, so chunk
                            // sizes stay near indexInterval however far each boundary moved.
                            index += indexInterval;
                        }
                    }
                }

                // Per AOI, systemWaves keeps a value range per column and foldedSystemWaves a
                // single value per column; both have Width + 1 entries because the drawing loop
                // reads samples[j + 1].
                var systemWaves = new RangeD[aoiCount][];
                var foldedSystemWaves = new double[aoiCount][];
                for (int i = 0; i < aoiCount; ++i)
                {
                    systemWaves[i] = new RangeD[graphArea.Width + 1];
                    foldedSystemWaves[i] = new double[graphArea.Width + 1];
                }

                // Receives one data index per column; its Width entries bound the connecting-line
                // pass below.
                var sub = new int[graphArea.Width];

                // Runs the compression once synchronously over the full visible span
                // [graphFirstIndex1, graphLastIndex], writing into the same arrays the parallel
                // calls fill next.
                MakeCompressedWavesHandler(
                        waves, 
                        systemWaves, 
                        foldedSystemWaves, 
                        sub, 
                        graphArea, 
                        timeToViewX, 
                        measSamplingPeriod, 
                        graphFirstIndex1, 
                        graphLastIndex);

                // Each task except the last ends one sample before the next task's start; the last
                // ends at graphLastIndex, so the chunks are contiguous and do not overlap.
                var t = new IAsyncResult[firstIndexes.Length];
                for (int i = 0; i < firstIndexes.Length; ++i)
                {
                    if (i == firstIndexes.Length - 1)
                    {
                        t[i] = OnMakeCompressedWaves.BeginInvoke(
                            waves, 
                            systemWaves, 
                            foldedSystemWaves, 
                            sub, 
                            graphArea, 
                            timeToViewX, 
                            measSamplingPeriod, 
                            firstIndexes[i], 
                            graphLastIndex, 
                            null,
                            null);
                    }
                    else
                    {
                        t[i] = OnMakeCompressedWaves.BeginInvoke(
                            waves,
                            systemWaves,
                            foldedSystemWaves,
                            sub,
                            graphArea,
                            timeToViewX,
                            measSamplingPeriod,
                            firstIndexes[i],
                            firstIndexes[i + 1] - 1,
                            null,
                            null);
                    }
                }
                // Waits for every task before drawing, since all of them write into the shared
                // arrays read below.
                for (int i = 0; i < firstIndexes.Length; ++i)
                    OnMakeCompressedWaves.EndInvoke(t[i]);

                // Starts at the AOI after the selected one and wraps, so the selected AOI is drawn
                // last and sits on top. With 4 AOIs and aoiIndex 1, the order is 2, 3, 0, 1.
                for (int i = aoiIndex + 1; i < aoiCount + aoiIndex + 1; ++i)
                {
                    int aoi = i; if (aoi >= aoiCount) aoi -= aoiCount;

                    {
                        double[] samples = foldedSystemWaves[aoi];

                        DblToIntMap vToView = measInfo[aoi];

                        // Hidden AOIs are skipped, but the wrap index still advances.
                        if (measInfo.get_VisibleList(aoi))
                        {
                            var measAoiColourPen = new Pen(Color.FromArgb(graphOpacity, aoiColors[aoi]));

                            RangeD[] ranges = systemWaves[aoi];

                            for (int j = 0; j < ranges.Length; ++j)
                            {
                                RangeD rangePair = ranges[j];

                                int x = graphArea.Left + j;

                                {
                                    int upper = vToView.XToF(rangePair.Upper);

                                    int lower = vToView.XToF(rangePair.Lower);

                                    // A range whose ends map to the same pixel is stretched by one
                                    // pixel so a flat stretch still leaves a visible mark.
                                    if (lower == upper)
                                        upper += 1;

                                    var p1 = new Point(x, upper);
                                    var p2 = new Point(x, lower);

                                    g.DrawLine(measAoiColourPen, p2, p1);
                                }

                                // Also joins this column to the next with a one-pixel-wide line
                                // from samples[j] to samples[j + 1], placed at the x of the data
                                // index in sub[j]; the last column has no successor, which is why
                                // j stops below sub.Length.
                                if (j < sub.Length)
                                {
                                    int dataIndex = sub[j];

                                    int x2 = timeToViewX.XToF(dataIndex * measSamplingPeriod);

                                    {
                                        int upper = vToView.XToF(samples[j]);
                                        int lower = vToView.XToF(samples[j + 1]);

                                        var p1 = new Point(x2 + 1, lower);
                                        var p2 = new Point(x2, upper);

                                        g.DrawLine(measAoiColourPen, p2, p1);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Uses the same wrap-around order as the compressed path, so the selected AOI ends
                // up on top.
                for (int i = aoiIndex + 1; i < aoiCount + aoiIndex + 1; ++i)
                {
                    int aoi = i;
                    if (aoi >= aoiCount)
                        aoi -= aoiCount; 

                    double[] waveList = waves[aoi];

                    DblToIntMap vToView = measInfo[aoi];

                    if (measInfo.get_VisibleList(aoi))
                    { 
                        var measAoiColourPen = new Pen(Color.FromArgb(graphOpacity, aoiColors[aoi]));

                        // Plots the window sample by sample, joining each sample to the previous
                        // one from windowIndex1 through windowIndex2 inclusive.
                        int prevViewX = timeToViewX.XToF(windowIndex1 * measSamplingPeriod);
                        int prevViewY = vToView.XToF(waveList[windowIndex1]);

                        for (int j = windowIndex1 + 1; j <= windowIndex2; ++j)
                        {
                            int nowViewX = timeToViewX.XToF(j * measSamplingPeriod);
                            int nowViewY = vToView.XToF(waveList[j]);

                            var p1 = new Point(nowViewX, nowViewY);
                            var p2 = new Point(prevViewX, prevViewY);

                            g.DrawLine(measAoiColourPen, p2, p1);

                            prevViewX = nowViewX;
                            prevViewY = nowViewY;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets up the form for the given sampling settings and per-AOI waves; amps and phases are
        /// stored as given.
        /// </summary>
        public WaveAnalysis([In] SamplingConfig1_0_0 samplingConfig, 
                            [In] double[][]          waves,
                            [In] double[]            amps,
                            [In] double[]            phases)
        {
            int measStartTime = 0;
            
            // Stays false until the last setup step; if anything before it throws, the finally
            // block disposes the half-built form before the exception propagates.
            bool isConstructed = false;
            try
            {
                // Read first, so an empty waves array fails here and triggers the dispose in
                // finally.
                int         dataCount       = waves[0].Length;

                onlyViewUpdate  = false;
                amps_           = amps;
                phases_         = phases;
                config          = null;

                InitializeComponent();

                // The four button, combo and checkbox arrays are index-aligned per AOI or channel;
                // the context-menu loop below relies on chButtons being at least as long as
                // aoiButtons.
                aoiButtons = new[] { rdoAoi1, rdoAoi2, rdoAoi3, rdoAoi4 };

                chButtons = new[] { rdoCh1, rdoCh2, rdoCh3, rdoCh4 };

                linkAois = new[] { cmbLinkAoi1, cmbLinkAoi2, cmbLinkAoi3, cmbLinkAoi4 };

                chCsvs = new[] { chkCh1, chkCh2, chkCh3, chkCh4 };

                // Each block that writes control values programmatically sits between
                // onlyViewUpdate = true and onlyViewUpdate = false.
                onlyViewUpdate = true;
                trkMeasVScale.Minimum = 0;
                trkMeasVScale.Maximum = 11;
                trkMeasVScale.SmallChange = 1;
                trkMeasVScale.LargeChange = 1;
                trkMeasVScale.Value = 3;

                trkDriveWaveVScale.Minimum = 0;
                trkDriveWaveVScale.Maximum = 11;
                trkDriveWaveVScale.SmallChange = 1;
                trkDriveWaveVScale.LargeChange = 1;
                trkDriveWaveVScale.Value = 3;
                onlyViewUpdate = false;

                double      samplingPeriod  = samplingConfig.SamplingPeriod;
                double      lockInPeriod    = samplingConfig.LockInPeriod;
                // Time of the last sample counted from zero. For example, 1001 samples at 0.001 s
                // give 1.0 s.
                double      waveTimeLength  = (dataCount - 1) * samplingPeriod;

                RangeD timeWindow = new RangeD(0, waveTimeLength);

                var measGraphSize = picMeasGraph.Size;
                // Both GraphInfo objects take their plot areas from the picture-box sizes at
                // construction time.
                var measGraphArea = GetGraphArea(measGraphSize);
                measInfo = new GraphInfo(samplingConfig, waves, measGraphArea, timeWindow);

                var driveWaveGraphSize = picDriveWaveGraph.Size;
                Rectangle driveWaveGraphArea = GetGraphArea(driveWaveGraphSize);
                driveWaveInfo = new GraphInfo(samplingConfig, driveWaveGraphArea);

                // Starts every AOI slot empty; no wave data is held yet.
                systemWaves = new double[aoiCount][];
                foldedSystemWaves = new double[aoiCount][];
                for (int i = 0; i < aoiCount; ++i)
                {
                    systemWaves[i] = null;

                    foldedSystemWaves[i] = null;
                }

                backupSystemWave = null;
                backupFoldedSystemWave = null;
                mouseArea = MouseArea.none;
                isLeftCursorChanging = true;
                isLowerCursorChanging = true;

                onlyViewUpdate = true;

                var measVCursorFeature = measInfo.IdentifyVCursorFeature();
                measVCursorFeature.Set(numMeasLowerCursor, tipWaveAnalysis);
                measVCursorFeature.Set(numMeasUpperCursor, tipWaveAnalysis);

                {
                    decimal lower = (decimal)measInfo.get_LowerCursors(0);

                    numMeasLowerCursor.Value = lower;
                }
                {
                    decimal upper = (decimal)measInfo.get_UpperCursors(0);

                    numMeasUpperCursor.Value = upper;
                }

                var driveWaveVCursorFeature = driveWaveInfo.IdentifyVCursorFeature();
                driveWaveVCursorFeature.Set(numDriveWaveLowerCursor, tipWaveAnalysis);
                driveWaveVCursorFeature.Set(numDriveWaveUpperCursor, tipWaveAnalysis);
                {
                    decimal lower = (decimal)driveWaveInfo.get_LowerCursors(0);

                    numDriveWaveLowerCursor.Value = lower;
                }
                {
                    decimal upper = (decimal)driveWaveInfo.get_UpperCursors(0);

                    numDriveWaveUpperCursor.Value = upper;
                }

                var timeIncrement = DaldeRex.General.FromS(samplingPeriod, TimeUnit.ms); 

                // Start time may go up to one sample before the last, so at least one sample
                // interval remains after it. With 1001 samples at 1 ms, the start runs 0 to 999 ms
                // and the end runs 1 to 1000 ms.
                double measStartTimeUpper = DaldeRex.General.FromS((dataCount - 2) * samplingPeriod, TimeUnit.ms); 
                var measStartTimeLimits = new RangeD(0, measStartTimeUpper);

                NumericUpDownFeature measStartTimeFeature = new NumericUpDownFeature(measStartTimeLimits, timeIncrement, 3);
                measStartTimeFeature.Set(numMeasStartTime, tipWaveAnalysis);

                var measEndTimeLimits = new RangeD(DaldeRex.General.FromS(samplingPeriod, TimeUnit.ms), DaldeRex.General.FromS(waveTimeLength, TimeUnit.ms));
                NumericUpDownFeature measEndTimeFeature = new NumericUpDownFeature(measEndTimeLimits, timeIncrement, 3);
                measEndTimeFeature.Set(numMeasEndTime, tipWaveAnalysis);

                {
                    // Start inputs begin at measStartTime, which is 0, and end inputs begin at
                    // their upper limit, so the full span is shown first.
                    int startTime = measStartTime;
                    numMeasStartTime.Value = startTime;
                }
                {
                    RangeD tempLimit = measEndTimeFeature.Limits;
                    decimal tempTime = (decimal)tempLimit.Upper;
                    numMeasEndTime.Value = tempTime;
                }

                // The drive-wave start may reach one sampling period short of the lock-in period,
                // and its end may reach the full period, both after ConvertSamplingMultiples and
                // in ms.
                var driveWaveStartTimeLimits = new RangeD(0, DaldeRex.General.FromS(ConvertSamplingMultiples((double)lockInPeriod - samplingPeriod, samplingPeriod), TimeUnit.ms));

                NumericUpDownFeature driveWaveStartTimeFeature = new NumericUpDownFeature(driveWaveStartTimeLimits, timeIncrement, 3);
                driveWaveStartTimeFeature.Set(numDriveWaveStartTime, tipWaveAnalysis);

                var driveWaveEndTimeLimits = new RangeD(DaldeRex.General.FromS(samplingPeriod, TimeUnit.ms),
                                   DaldeRex.General.FromS(ConvertSamplingMultiples(lockInPeriod, samplingPeriod), TimeUnit.ms));

                NumericUpDownFeature driveWaveEndTimeFeature = new NumericUpDownFeature(driveWaveEndTimeLimits, timeIncrement, 3);
                driveWaveEndTimeFeature.Set(numDriveWaveEndTime, tipWaveAnalysis);

                {
                    int startTime = measStartTime;
                    numDriveWaveStartTime.Value = startTime;
                }
                {
                    RangeD tempLimit = driveWaveEndTimeFeature.Limits;

                    decimal tempTime = (decimal)tempLimit.Upper;
                    numDriveWaveEndTime.Value = tempTime;
                }
                onlyViewUpdate = false;

                {
                    // Resets the time-bar drag state; the saved thresholds start as the drive-wave
                    // end limits.
                    responseZone = ResponseZoneOfTimeBar.none;

                    RangeD limits = driveWaveEndTimeFeature.Limits;
                    thresholdsAtMouseDown = limits;
                    thresholdAtMouseDown = 0.0;
                }
                // Measured cursors accept 0 up to AOI 0's wave length in ms, and they begin at the
                // current start and end times.
                var measCursorLimits = new RangeD(0, DaldeRex.General.FromS(measInfo.get_WaveTimeLengthList(0), TimeUnit.ms));
                NumericUpDownFeature measCursorFeature = new NumericUpDownFeature(measCursorLimits, timeIncrement, 3);
                measCursorFeature.Set(numMeasLeftCursor, tipWaveAnalysis);
                measCursorFeature.Set(numMeasRightCursor, tipWaveAnalysis);

                onlyViewUpdate = true;
                {
                    decimal left = numMeasStartTime.Value;
                    numMeasLeftCursor.Value = left;

                    decimal right = numMeasEndTime.Value;
                    numMeasRightCursor.Value = right;
                }
                onlyViewUpdate = false;

                // Drive-wave cursors use the same 0-to-lock-in-period span as the drive-wave end
                // limit, and they begin at the drive-wave start and end times.
                var displayRange = new RangeD(0, DaldeRex.General.FromS(ConvertSamplingMultiples(lockInPeriod, samplingPeriod), TimeUnit.ms));
                NumericUpDownFeature driveWaveCursorFeature = new NumericUpDownFeature(displayRange, timeIncrement, 3);
                driveWaveCursorFeature.Set(numDriveWaveLeftCursor, tipWaveAnalysis);
                driveWaveCursorFeature.Set(numDriveWaveRightCursor, tipWaveAnalysis);

                onlyViewUpdate = true;
                {
                    decimal left = numDriveWaveStartTime.Value;
                    numDriveWaveLeftCursor.Value = left;

                    decimal right = numDriveWaveEndTime.Value;
                    numDriveWaveRightCursor.Value = right;
                }
                onlyViewUpdate = false;

                {
                    // Gives each AOI button and the channel button at the same index their
                    // visibility context menus.
                    int i = 0;
                    while (i < aoiButtons.Length)
                    {
                        aoiButtons[i].ContextMenuStrip = mnuAoiVisible;

                        chButtons[i].ContextMenuStrip = mnuChVisible;

                        ++i;
                    }
                }

                {
                    // Each bitmap takes its picture box's size at this moment, in 32-bit RGB.
                    measSize = picMeasGraph.Size;

                    measBitmap = new System.Drawing.Bitmap(measSize.Width, 
                                                           measSize.Height, 
                                                           System.Drawing.Imaging.PixelFormat.Format32bppRgb);

                    sizeOfDriveWave = picDriveWaveGraph.Size;
                    bitmapOfDriveWave = new System.Drawing.Bitmap(sizeOfDriveWave.Width,
                                                                  sizeOfDriveWave.Height,
                                                                  System.Drawing.Imaging.PixelFormat.Format32bppRgb);

                    sizeOfMeasTimeBar = picMeasTimeBar.Size;
                    bitmapOfMeasTimeBar = new System.Drawing.Bitmap(sizeOfMeasTimeBar.Width,
                                                                    sizeOfMeasTimeBar.Height,
                                                                    System.Drawing.Imaging.PixelFormat.Format32bppRgb);

                    sizeOfDriveWaveTimeBar = picDriveWaveTimeBar.Size;

                    bitmapOfDriveWaveTimeBar = new System.Drawing.Bitmap(sizeOfDriveWaveTimeBar.Width,
                                                                  sizeOfDriveWaveTimeBar.Height,
                                                                  System.Drawing.Imaging.PixelFormat.Format32bppRgb);
                }

                HandleCreated += HandleCreatedHandler;
                HandleDestroyed += HandleDestroyedHandler;

                // DrawMeasWaves calls OnMakeCompressedWaves through BeginInvoke, so drawing before
                // this assignment would find it unset.
                OnMakeCompressedWaves = MakeCompressedWavesHandler;
                OnMakeCompressedWave  = MakeCompressedWaveHandler;

                OnPrintBitmap += PrintBitmapHandler;

                // Reached only if every step above succeeded, so the finally block leaves the form
                // alive.
                isConstructed = true;
            }
            finally
            {
                if(!isConstructed)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Disposes the designer component container if one was created.
        /// </summary>
        private void DisposeComponents()
        {
            components?.Dispose();        
        }
    }
}
