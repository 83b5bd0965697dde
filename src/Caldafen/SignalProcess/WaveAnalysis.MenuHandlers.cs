/*
 * Handles the wave analysis form's menus and buttons. The graph on the active tab can be saved as
 * an image, copied to the clipboard or printed, and the wave data can be written to CSV. Other
 * handlers edit graph colours and opacity in `config`, stretch the drive-wave time window, and
 * smooth the system wave of one AOI, restoring a backup if the dialog is cancelled. Helpers
 * squeeze sample arrays into one min/max and average bin per screen pixel and give the fixed
 * layout rectangles. Most handlers change shared state (`config`, `driveWaveInfo`, `systemWaves`)
 * and then invalidate the picture boxes so they repaint from it.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DaldeRex;
using Caldafen.Image;

namespace Caldafen.SignalProcess
{
	public partial class WaveAnalysis: HelpfulForm
	{		
		#region Event Handler
		/// <summary>
		/// Resets the drive-wave time window to the full length of the selected channel, from 0 to
		/// that channel's wave length. It returns at once if the window already covers that range,
		/// so nothing is rewritten or repainted.
		/// </summary>
		private void btnDriveWaveStretch_Click(object sender, EventArgs e)
		{   
			int startTimeAsMS = 0;
			int ch = GetSelectedCh();
			
			RangeD nowTimeWindow = new RangeD(0, driveWaveInfo.get_WaveTimeLengthList(ch));
			if(driveWaveInfo.TimeWindow.Equals(nowTimeWindow)) return;
			
			RangeD timeWindow = new RangeD(0, driveWaveInfo.get_WaveTimeLengthList(ch));
			decimal endTime;
			
			driveWaveInfo.TimeWindow = timeWindow;
		
			// onlyViewUpdate is true only while the two numeric boxes are written here, which
			// marks these as programmatic changes rather than user edits.
			onlyViewUpdate = true;
			numDriveWaveStartTime.Value = startTimeAsMS;
			// The end box gets the wave length converted to milliseconds, matching the start box,
			// which is set in ms as 0.
			endTime = (decimal)General.FromS(driveWaveInfo.get_WaveTimeLengthList(ch), TimeUnit.ms);
			numDriveWaveEndTime.Value = endTime;
			onlyViewUpdate = false;

			picDriveWaveTimeBar.Invalidate();
			picDriveWaveGraph.Invalidate();
		}
		
		
		/// <summary>
		/// Rebuilds the active tab's bitmap at the current picture-box size and saves a clone. If
		/// neither tab is selected, bitmap stays null and null is passed on.
		/// </summary>
		private void itmSaveAsImageFile_Click(object sender, EventArgs e)
		{
			Bitmap bitmap = null;
			
			//export form the selected tab
			if(tabWaveAnalysis.SelectedTab == tpgMeas)
			{   
				Size pictureSize = picMeasGraph.Size;
				MakeMeasBitmap(pictureSize);
				bitmap = (Bitmap)measBitmap.Clone();
			}
			else if(tabWaveAnalysis.SelectedTab == tpgDriveWave)
			{
				Size pictureSize = picDriveWaveGraph.Size;
				MakeDriveWaveBitmap(pictureSize);
				bitmap = (Bitmap)bitmapOfDriveWave.Clone();
			}
			
			//export form the selected tab:end
			
			//save as image file
			Variety.SaveAsImageFile(bitmap);
		}
		
		
		
		/// <summary>
		/// Writes the active tab's waves as CSV columns; each column is an array of values. On the
		/// measurement tab the layout is column 0 time, then aoiCount measured waves, then aoiCount
		/// system waves, so the header array needs 1 + 2*aoiCount entries. For example, with
		/// aoiCount = 3, columns 1-3 are measured and 4-6 are system waves.
		/// </summary>
		private void itmSaveAsCsvFile_Click(object sender, EventArgs e)
		{
			//export form the selected tab
			if(tabWaveAnalysis.SelectedTab == tpgMeas)
			{   
				int j = 0;

				double[][] outputValues = new double[columnHeadersOfMeasWaves.Length][];
				int i, k;
				double samplingPeriod = measInfo.GetMeasSamplingPeriod();
				
				// The folded view exports folded waves. The time column's length comes from the
				// first folded wave, so the other columns are expected to match it.
				if(rdoMeasFolding.Checked)
				{   
					double stdInterval = samplingPeriod;
					double[] times = new double[measInfo.get_FoldedWaves(0).Length];
					
					for(i = 0; i < times.Length; i++)
					{   
						// Times are sample index times the sampling period; a period of 0.001
						// gives 0, 0.001, 0.002 and so on.
						times[i] = i * stdInterval;						
					}
					
					outputValues[0] = times;
					j++;
					
					for(i = 0; i < aoiCount; i++)
					{
						outputValues[j] = measInfo.get_FoldedWaves(i);
						j++;
					}
					
					for(i = 0; i < aoiCount; i++)
					{
						outputValues[j] = foldedSystemWaves[i];
						j++;
					}
				}
				else
				{
					double stdInterval = samplingPeriod;
					double[] times = new double[measInfo.get_Waves(0).Length];
					
					for(k = 0; k < times.Length; k++)
					{   
						times[k] = k * stdInterval;
					}
					
					outputValues[0] = times;
					j++;

					for(i = 0; i < aoiCount; i++)
					{
						outputValues[j] = measInfo.get_Waves(i);
						j++;
					}
					
					for(i = 0; i < aoiCount; i++)
					{
						outputValues[j] = systemWaves[i];
						j++;
					}
				}

				General.SaveAsCsvFile(columnHeadersOfMeasWaves, outputValues);
			}
			else if(tabWaveAnalysis.SelectedTab == tpgDriveWave)
			{
				int ch;
				int i;				
				int timesLength;
				
				double[][] outputValues = new double[columnHeadersOfDriveWaves.Length][];
				double[] deform;
				double[] times;
				double samplingPeriod;
				
				// On the drive-wave tab each channel gets a pair of columns, times at 2*ch and
				// values at 2*ch+1 (channel 2 uses columns 4 and 5). Each channel uses its own
				// sampling period and length, so the pairs may differ in length.
				for(ch = 0; ch < aoiCount; ch++)
				{	
					i = ch * 2;
					
					deform = driveWaveInfo.get_Waves(ch);
					samplingPeriod = driveWaveInfo.get_SamplingConfig(ch).SamplingPeriod;
					
					timesLength = deform.Length;
					times = new double[timesLength];
					
					for(int j = 0; j < deform.Length; j++)
					{   
						times[j] = j * samplingPeriod;
					}
					
					outputValues[i] = times;
					outputValues[i + 1] = deform;
				}
				
				General.SaveAsCsvFile(columnHeadersOfDriveWaves, outputValues);
			}
		}
		
		
		#region File Menu Event Handler
		private void itmPageSetup_Click(object sender, EventArgs e)
		{
			PageSetup();
		}
		
		private void itmPrintPreview_Click(object sender, EventArgs e)
		{
			PrintPreview();
		}
		
		private void itmPrint_Click(object sender, EventArgs e)
		{
			Print();
		}
		
		private void itmExit_Click(object sender, EventArgs e)
		{   
			// Setting DialogResult to OK before closing lets the code that opened this form with
			// ShowDialog see OK.
			this.DialogResult = DialogResult.OK;
			Close();
		}
		#endregion
		
		#region Edit Menu Event Handler
		/// <summary>
		/// Copies the same clone of the active tab's bitmap that image export would save.
		/// </summary>
		private void itmCopy_Click(object sender, EventArgs e)
		{
			if(tabWaveAnalysis.SelectedTab == tpgMeas)
			{   
				Size pictureSize = picMeasGraph.Size;
		
				MakeMeasBitmap(pictureSize);
				Clipboard.SetDataObject(((Bitmap)measBitmap.Clone()));
			}
			else if(tabWaveAnalysis.SelectedTab == tpgDriveWave)
			{
				Size pictureSize = picDriveWaveGraph.Size;
				
				MakeDriveWaveBitmap(pictureSize);		
				Clipboard.SetDataObject(((Bitmap)bitmapOfDriveWave.Clone()));
			}
		}
		#endregion
		
		#region Commom Graph Setup Menu
		/// <summary>
		/// The colour items share one pattern: they turn the stored ARGB int into a Color, show the
		/// dialog, and write back and repaint both graphs only if the colour changed.
		/// </summary>
		private void itmBackColor_Click(object sender, EventArgs e)
		{   
			Color color = Color.FromArgb(config.BackColor);
			bool isChanged = Variety.ShowColorDialog(ref color);
			
			if(isChanged)
			{   
				this.config.BackColor = color.ToArgb();
				picMeasGraph.Invalidate();
				picDriveWaveGraph.Invalidate();
			}
		}
		
		private void itmAoiColorSetup_Click(object sender, EventArgs e)
		{   
			AoiColorSetup graphColorSetup = new AoiColorSetup();
			
			DialogResult dialogResult = graphColorSetup.ShowDialog();
			
			if(dialogResult == DialogResult.OK)
			{   
				// After new AOI colours are accepted, the AOI and channel radio handlers are
				// called directly as if the selection had changed, and then both graphs are
				// repainted.
				rdoAoi1_CheckedChanged(this, EventArgs.Empty);
				rdoCh1_CheckedChanged(this, EventArgs.Empty);
				
				picMeasGraph.Invalidate();
				picDriveWaveGraph.Invalidate();
			}
		}
		
		private void itmGridColor_Click(object sender, EventArgs e)
		{   
			Color color = Color.FromArgb(config.GridColor);
			bool isChanged = Variety.ShowColorDialog(ref color);
			
			if(isChanged)
			{   
				this.config.GridColor = color.ToArgb();
				picMeasGraph.Invalidate();
				picDriveWaveGraph.Invalidate();
			}
		}
		
		private void itmTickMarkLabelColor_Click(object sender, EventArgs e)
		{   
			Color color = Color.FromArgb(config.TickMarkLabelColor);
			bool isChanged = Variety.ShowColorDialog(ref color);
			
			if(isChanged)
			{   
				this.config.TickMarkLabelColor = color.ToArgb();
				picMeasGraph.Invalidate();
				picDriveWaveGraph.Invalidate();
			}
		}
		
		private void itmHCursorColor_Click(object sender, EventArgs e)
		{   
			Color color = Color.FromArgb(config.HCursorColor);
			bool isChanged = Variety.ShowColorDialog(ref color);
			
			if(isChanged)
			{   
				this.config.HCursorColor = color.ToArgb();
				picMeasGraph.Invalidate();
				picDriveWaveGraph.Invalidate();
			}
		}
		
		private void itmGraphOpacity_Click(object sender, EventArgs e)
		{   
			// The dialog gets the current opacity and a callback. GraphOpacityChangedHandler
			// applies each value it reports, so the dialog's result is not checked here.
			GraphOpacitySetup graphOpacitySetup = new GraphOpacitySetup(this.config.GraphOpacity, this.GraphOpacityChangedHandler);
			graphOpacitySetup.ShowDialog();
		}
		#endregion
		#endregion

		
		#region Event Subprogram
		private void chkRaw_Click(object sender, EventArgs e)
		{   
			// Toggle buttons show lime when checked and dark gray when not; only the measurement
			// graph is repainted.
			this.chkRaw.BackColor = this.chkRaw.Checked ? Color.Lime : Color.DarkGray;
		
			this.picMeasGraph.Invalidate();
			
			return;
		}
		
		private void chkAmpAndPhase_Click(object sender, EventArgs e)
		{   
			this.chkAmpAndPhase.BackColor = this.chkAmpAndPhase.Checked ? Color.Lime : Color.DarkGray;
			
			this.picMeasGraph.Invalidate();
			
			return;
		}
		
		private void chkSystem_Click(object sender, EventArgs e)
		{   
			this.chkSystem.BackColor = this.chkSystem.Checked ? Color.Lime : Color.DarkGray;			
			this.picMeasGraph.Invalidate();
			
			return;
		}		
		
		/// <summary>
		/// Saves the selected AOI's system wave and folded system wave into backup fields, then
		/// opens the smoothing dialog. While it is open, WaveSmoothingChangedHandler recomputes the
		/// wave for each setting. On OK the new config is kept. Otherwise the backups are copied
		/// back into the live arrays in place.
		/// </summary>
		private void btnSmoothSystemSetup_Click(object sender, EventArgs e)
		{
			DialogResult dialogResult;
			int selectedAoi = GetSelectedAoi();
			WaveSmoothingSetup waveSmoothingSetup;
			double[][] currentSystemWaves = systemWaves;
			double[][] currentFoldedSystemWaves = foldedSystemWaves;
			double[] currentSystemWave, currentFolderdSystemWave;

			currentSystemWave = new double[currentSystemWaves[selectedAoi].Length];			
			// The backup field refers to the new array before CopyArray fills it; this works
			// because it is the same array object.
			backupSystemWave = currentSystemWave;
			General.CopyArray(currentSystemWaves[selectedAoi], currentSystemWave);

			currentFolderdSystemWave = new double[currentFoldedSystemWaves[selectedAoi].Length];			
			backupFoldedSystemWave = currentFolderdSystemWave;
			General.CopyArray(currentFoldedSystemWaves[selectedAoi], currentFolderdSystemWave);

			waveSmoothingSetup = new WaveSmoothingSetup(config.SmoothingConfigListOfSystemWave[selectedAoi], WaveSmoothingChangedHandler);						
			dialogResult = waveSmoothingSetup.ShowDialog();
			
			if(dialogResult == DialogResult.OK)
			{
				config.SmoothingConfigListOfSystemWave[selectedAoi] = waveSmoothingSetup.Config;
			}
			else
			{
				General.CopyArray(backupSystemWave, systemWaves[selectedAoi]);
				General.CopyArray(backupFoldedSystemWave, foldedSystemWaves[selectedAoi]);
			}
			
			return;
		}
			
		
		/// <summary>
		/// Bins samples startIndex..endIndex of every AOI into one entry per x pixel. Each sample
		/// time, index*samplingPeriod, is mapped to a pixel by XToF, and samples on the same pixel
		/// merge into a min/max range and a running sum. When the pixel changes, the bin goes to
		/// slot pixel - graphArea.Left, and changePointsOfIndex stores that bin's last sample
		/// index. Example with Left 50 and samples 0..5 on pixels 50,50,50,51,51,52: bins 0..2 hold
		/// indices 0-2, 3-4 and 5, with change points 2, 4 and 5.
		/// </summary>
		private void MakeCompressedWavesHandler(
			[In]double[][] waves
			,[Out]RangeD[][] compressedWaves
			,[Out]double[][] averageWaves
			,[Out]int[] changePointsOfIndex
			,[In]Rectangle graphArea
			,[In]DblToIntMap toViewX
			,[In]double samplingPeriod
			,[In]int startIndex
			,[In]int endIndex)
		{
			int pixelOfDataStep = 0;
			int index = 0;
			int aoi;
			int timeUnitCount;
			int samplingCountInCurrentTimeUnit;
			RangeD[] min_max_EachAoi = new RangeD[aoiCount];
			double[] averageEachAoi = new double[aoiCount];
			double value;
			RangeD min_max_CurrentAoi;
			RangeD min_max_FirstAoi;

			for(aoi = 0; aoi < aoiCount; ++aoi)
			{
				value = waves[aoi][startIndex];
				min_max_EachAoi[aoi] = new RangeD(value, value);
				averageEachAoi[aoi] = value;
			}

			timeUnitCount = toViewX.XToF(startIndex * samplingPeriod);
			pixelOfDataStep = timeUnitCount - graphArea.Left;
			samplingCountInCurrentTimeUnit = 1;

			for(index = startIndex + 1; index <= endIndex; ++index)
			{
				// The next bin always takes the next slot: timeUnitCount goes up by one instead of
				// being set to the new sample's pixel.
				if(toViewX.XToF(index * samplingPeriod) == timeUnitCount)
				{
					for(aoi = 0;  aoi < aoiCount;  ++aoi)
					{
						value = waves[aoi][index];
						min_max_CurrentAoi = min_max_EachAoi[aoi];
						averageEachAoi[aoi] += value;
						
						if(value < min_max_CurrentAoi.Lower)
							min_max_CurrentAoi.Lower = value;
						else if(value > min_max_CurrentAoi.Upper)
							min_max_CurrentAoi.Upper = value;

						min_max_EachAoi[aoi] = min_max_CurrentAoi;
					}

					++samplingCountInCurrentTimeUnit;
				}
				else
				{
					// The bin just finished ends at the sample before the first one mapped to a
					// new pixel.
					changePointsOfIndex[pixelOfDataStep] = index - 1;

					for(aoi = 0; aoi < aoiCount;  ++aoi)
					{
						compressedWaves[aoi][pixelOfDataStep] = min_max_EachAoi[aoi];
						averageWaves[aoi][pixelOfDataStep] = averageEachAoi[aoi] 
							/ samplingCountInCurrentTimeUnit;

						value = waves[aoi][index];
						min_max_FirstAoi = new RangeD(value, value);
						min_max_EachAoi[aoi] = min_max_FirstAoi;
						averageEachAoi[aoi] = value;
					}

					samplingCountInCurrentTimeUnit = 1;
					++pixelOfDataStep;
					++timeUnitCount;
				}
			}

			// The last bin's boundary is endIndex, written only if the array has room for it.
			if(pixelOfDataStep < changePointsOfIndex.Length)
			{
				changePointsOfIndex[pixelOfDataStep] = endIndex;
			}


			// The loop never flushes the bin still open when it ends, so it is written here.
			for(aoi = 0;  aoi < aoiCount;  ++aoi)
			{
				compressedWaves[aoi][pixelOfDataStep] = min_max_EachAoi[aoi];
				averageWaves[aoi][pixelOfDataStep] = averageEachAoi[aoi] 
					/ samplingCountInCurrentTimeUnit;
			}
		}

		/// <summary>
		/// Does the same per-pixel min/max and average binning as MakeCompressedWavesHandler, for a
		/// single wave array.
		/// </summary>
		private void MakeCompressedWaveHandler(
			[In]double[] wave
			,[Out]RangeD[] compressedWave
			,[Out]double[] averageWave
			,[Out]int[] changePointsOfIndex
			,[In]Rectangle graphArea
			,[In]DblToIntMap toViewX
			,[In]double samplingPeriod
			,[In]int startIndex
			,[In]int endIndex)
		{		
			int pixelOfDataStep = 0;
			int index = 0;
			double value = wave[startIndex];
			double sumOfSamplingCount;
			int timeUnitCount;
			int samplingCountInCurrentTimeUnit;
			RangeD min_max = new RangeD(value, value);
			RangeD min_max_AfterFirst;

			sumOfSamplingCount = value;

			timeUnitCount = toViewX.XToF(startIndex * samplingPeriod);
			pixelOfDataStep = timeUnitCount - graphArea.Left;
			samplingCountInCurrentTimeUnit = 1;

			for(index = startIndex + 1; index <= endIndex; ++index)
			{
				if(toViewX.XToF(index * samplingPeriod) == timeUnitCount)
				{
					value = wave[index];
					sumOfSamplingCount += value;

					++samplingCountInCurrentTimeUnit;

					if(value < min_max.Lower)
						min_max.Lower = value;
					else if(value > min_max.Upper)
						min_max.Upper = value;
				}
				else
				{
					changePointsOfIndex[pixelOfDataStep] = index - 1;
					compressedWave[pixelOfDataStep] = min_max;
					averageWave[pixelOfDataStep] = sumOfSamplingCount 
						/ samplingCountInCurrentTimeUnit;

					value = wave[index];
					min_max_AfterFirst = new RangeD(value, value);
					min_max = min_max_AfterFirst;
					sumOfSamplingCount = value;

					samplingCountInCurrentTimeUnit = 1;
				
					++pixelOfDataStep;
					++timeUnitCount;
				}
			}

			if(pixelOfDataStep < changePointsOfIndex.Length)
			{
				changePointsOfIndex[pixelOfDataStep] = endIndex;
			}

				// Writes the still-open last bin, as the loop only writes a bin when the pixel
				// changes.
				compressedWave[pixelOfDataStep] = min_max;
				averageWave[pixelOfDataStep] = sumOfSamplingCount 
					/ samplingCountInCurrentTimeUnit;
		}
		#endregion

		#region Process Outer Class Event
		/// <summary>
		/// Called by the opacity dialog for each value; stores it and repaints both graphs.
		/// </summary>
		private void GraphOpacityChangedHandler([In]int graphOpacity)
		{
			this.config.GraphOpacity = graphOpacity;
			this.picMeasGraph.Invalidate();
			this.picDriveWaveGraph.Invalidate();
			
			return;
		}

		/// <summary>
		/// Gives the print code the active tab's bitmap through the event args; it is null when
		/// neither tab is selected.
		/// </summary>
		private void PrintBitmapHandler([In][Out] PrintBitmapEventArgs e)
		{
			Bitmap bitmap = null;
			
			//export form the selected tab
			if(tabWaveAnalysis.SelectedTab == tpgMeas)
			{   
				Size pictureSize = picMeasGraph.Size;
				MakeMeasBitmap(pictureSize);
				bitmap = (Bitmap)measBitmap.Clone();
			}
			else if(tabWaveAnalysis.SelectedTab == tpgDriveWave)
			{
				Size pictureSize = picDriveWaveGraph.Size;
				MakeDriveWaveBitmap(pictureSize);
				bitmap = (Bitmap)bitmapOfDriveWave.Clone();
			}
			e.PrintImage = bitmap;
			//export form the selected tab:end
		}
		
		/// <summary>
		/// Called by the smoothing dialog. It rebuilds the selected AOI's system wave with the
		/// given settings and stores the returned intensity in the config object it was passed.
		/// </summary>
		private void WaveSmoothingChangedHandler([In][Out]WaveSmoothingConfig smoothingConfig)
		{
			double intensity;
			int selectedAoi = GetSelectedAoi();

			intensity = MakeSystemWave(selectedAoi, smoothingConfig);
			smoothingConfig.Intensity = intensity;
			
			picMeasGraph.Invalidate();
		}
		#endregion
		
		#region Auxiliary methods
		
		/// <summary>
		/// Returns the index of the first checked AOI button, or 0 if none is checked.
		/// </summary>
		private int GetSelectedAoi()
		{
			for(int i = 0;  i < aoiButtons.Length;  ++i)
			{
				if(aoiButtons[i].Checked)
					return i;
			}
			
			return 0;
		}
		
		/// <summary>
		/// Returns the index of the first checked channel button, or 0 if none is checked.
		/// </summary>
		private int GetSelectedCh()
		{
			for(int i = 0;  i < chButtons.Length; ++i)
			{
				if(chButtons[i].Checked)
					return i;
			}
			
			return 0;
		}
		
		/// <summary>
		/// Fixed layout with a left margin of 50, a top of 73, and 111 px of width and 114 px of
		/// height reserved. An 800x600 surface gives the rectangle (50, 73, 689, 486), which sits
		/// between the cursor strip and the base-line strip below.
		/// </summary>
		private Rectangle GetGraphArea(Size drawingSize)
		{
			int drawingWidth = drawingSize.Width;
			int drawingHeight = drawingSize.Height;
			
			int xStart = 50;
			int yStart = 73;
			
			Rectangle graphArea = new Rectangle(xStart, yStart, drawingWidth - 111, drawingHeight - 114);
			
			return graphArea;
		}
		
		private Rectangle GetVCursorArea(Size drawingSize)
		{
			int drawingHeight = drawingSize.Height;
			
			int xStart = 0;
			int yStart = 73;
			
			// The left strip covers x 0-48 and shares the graph's top and height.
			Rectangle hCursorArea = new Rectangle(xStart, yStart, 49, drawingHeight - 114);
			
			return hCursorArea;
		}
		
		private Rectangle GetBaseLineArea(Size drawingSize)
		{
			int drawingWidth = drawingSize.Width;
			int drawingHeight = drawingSize.Height;
			
			int xStart = drawingWidth - 60;
			int yStart = 73;
			
			// The right strip starts 60 px from the right edge; on an 800-wide surface it covers x
			// 740-798.
			Rectangle baseLineArea = new Rectangle(xStart, yStart, 59, drawingHeight - 114);
			
			return baseLineArea;
		}
		#endregion
	}
}
