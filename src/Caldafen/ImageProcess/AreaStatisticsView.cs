/*
 * Computes statistics for each rectangle over image pixel data and shows them in a read-only grid,
 * one row per rectangle. Each constructor builds the controls, fills the grid from one of two
 * GetStatisticsInfo overloads and hooks the handle and print events. The second overload works on
 * an amplitude image plus a phase image, and it averages phase as the angle of the mean complex
 * vector. When the window handle is created, the window size and tool strip layout are loaded from
 * an XML config file, and they are written back when the form closes. Selecting a row raises
 * OnSelectedAoiChanged with a zero-based rectangle index.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DaldeRex;
using Caldafen.Image;
using Caldafen.SignalProcess;
namespace Caldafen.ImageProcess
{
	public class AreaStatisticsView : HelpfulForm
	{
		/// <summary>
		/// The member order matches the grid column order and the indices written in
		/// GetStatisticsInfo. The member count, 8, sets the length of each row array, so members
		/// and grid columns must stay in step.
		/// </summary>
		private enum ColumnItem
		{
			no,
			sum,
			pixels,
			average,
			pVariance,
			sigma,
			minValue,
			maxValue
		}
		/// <summary>
		/// Holds default docking positions for the two tool strips. HandleCreatedHandler wraps them
		/// with the actual strips before the loaded layout is applied.
		/// </summary>
		private abstract class PrivateDefault
		{
			public static readonly ToolStripConfig mnuMainMenuConfig;
			public static readonly ToolStripConfig tolFileConfig;
			static PrivateDefault()
			{
				Point mnuMainMenuLocation = new Point(0, 0);
				mnuMainMenuConfig = new ToolStripConfig(ToolStripDockingPanel.top, mnuMainMenuLocation);
				Point tolFileLocation = new Point(5, 50);
				tolFileConfig = new ToolStripConfig(ToolStripDockingPanel.top, tolFileLocation);
			}
			public PrivateDefault()
			{
			}
		}
		/// <summary>
		/// Every statistic except the pixel count is stored as text with five significant digits,
		/// so 1234.5678 shows as "1234.6".
		/// </summary>
		private const string num5Format = "g5";
		private const string configFileName = "AreaStatisticsViewConfig.xml";
		private IContainer components;
		private ToolStripContainer cntMain;
		private MenuStrip mnuMainMenu;
		private ToolStripMenuItem itmFile;
		private ToolStripMenuItem itmExit;
		private ToolStripSeparator sepSaveAsCsvFile;
		private ToolStripMenuItem itmSaveAsCsvFile;
		private ToolStripMenuItem itmPageSetup;
		private ToolStripMenuItem itmPrintPreview;
		private ToolStripMenuItem itmPrint;
		private ToolStripSeparator sepPrint;
		private ToolStrip tolFile;
		private DataGridView dgvStatistics;
		private ToolStripButton btnSaveAsCsvFile;
		private ToolStripSeparator tspSaveAsCsvFile;
		private ToolStripButton btnPageSetup;
		private ToolStripButton btnPrintPreview;
		private ToolStripButton btnPrint;
		private DataGridViewTextBoxColumn clmAoiNo;
		private DataGridViewTextBoxColumn clmSum;
		private DataGridViewTextBoxColumn clmPixels;
		private DataGridViewTextBoxColumn clmAverage;
		private DataGridViewTextBoxColumn clmPVariance;
		private DataGridViewTextBoxColumn clmSigma;
		private DataGridViewTextBoxColumn clmMinValue;
		private DataGridViewTextBoxColumn clmMaxValue;
		private ToolTip tipAreaStatisticsView;
		private AreaStatisticsViewConfig config;
		/// <summary>
		/// Backing field for the event. The constructors assign it directly, which replaces any
		/// handlers already combined into it.
		/// </summary>
		private SelectedAoiChangedEventHandler OnSelectedAoiChanged_;
		public event SelectedAoiChangedEventHandler OnSelectedAoiChanged
		{
			add
			{
				OnSelectedAoiChanged_ = (SelectedAoiChangedEventHandler)Delegate.Combine(OnSelectedAoiChanged_, value);
			}
			remove
			{
				OnSelectedAoiChanged_ = (SelectedAoiChangedEventHandler)Delegate.Remove(OnSelectedAoiChanged_, value);
			}
		}
		/// <summary>
		/// Passes a zero-based rectangle index, and does nothing when no handler is attached.
		/// </summary>
		public void raise_OnSelectedAoiChanged([In] int currentAoi)
		{
			if (OnSelectedAoiChanged_ != null)
			{
				OnSelectedAoiChanged_(currentAoi);
			}
		}
		/// <summary>
		/// Starts from default settings. A successful load replaces them, and Fix is called on the
		/// loaded object. If loading throws AoException, the defaults stay in use.
		/// </summary>
		private void HandleCreatedHandler([In] object sender, [In] EventArgs e)
		{
			config = new AreaStatisticsViewConfig();
			try
			{
				AreaStatisticsViewConfig areaStatisticsViewConfig = (AreaStatisticsViewConfig)General.LoadConfig(General.CombineExecutingPathAndFileName("AreaStatisticsViewConfig.xml"), typeof(AreaStatisticsViewConfig));
				config = areaStatisticsViewConfig;
				areaStatisticsViewConfig.Fix();
			}
			catch (AoException)
			{
			}
			base.Size = config.WindowSize;
			// The default list must be assigned before ReplaceConfigList so that there is a list
			// for the loaded entries to update.
			ToolStripConfig[] toolStripConfigList = new ToolStripConfig[2];
			toolStripConfigList[0] = new ToolStripConfig(PrivateDefault.mnuMainMenuConfig, mnuMainMenu);
			toolStripConfigList[1] = new ToolStripConfig(PrivateDefault.tolFileConfig, tolFile);
			base.ToolStripConfigList = toolStripConfigList;
			ToolStripConfig.ReplaceConfigList(base.ToolStripConfigList, config.ToolStripConfigList);
		}
		private void HandleDestroyedHandler([In] object sender, [In] EventArgs e)
		{
		}
		/// <summary>
		/// Copies the live tool strip list into config so the closing handler saves it. The window
		/// state is applied here, after the size was set when the handle was created.
		/// </summary>
		private void AreaStatisticsView_Load([In] object sender, [In] EventArgs e)
		{
			config.ToolStripConfigList = base.ToolStripConfigList;
			SetPrintDocumentAsDataGridView();
			base.WindowState = config.WindowState;
		}
		/// <summary>
		/// Saves the window state, size and tool strip layout. A failed save throws AoException,
		/// which is swallowed so the form still closes.
		/// </summary>
		private void AreaStatisticsView_FormClosing([In] object sender, [In] FormClosingEventArgs e)
		{
			config.WindowState = base.WindowState;
			Size windowSize = base.Size;
			config.WindowSize = windowSize;
			try
			{
				General.SaveConfig(General.CombineExecutingPathAndFileName("AreaStatisticsViewConfig.xml"), config);
			}
			catch (AoException)
			{
			}
		}
		private void dgvStatistics_SelectionChanged([In] object sender, [In] EventArgs e)
		{
			// CurrentCell is null when the grid has no current cell, for example while rows are
			// cleared.
			if (dgvStatistics.CurrentCell == null)
			{
				return;
			}
			int currentCell = dgvStatistics.CurrentCell.RowIndex;
			// Reads the one-based "No." cell rather than the row index, so the number stays tied
			// to its rectangle if rows are reordered; a cell value of "3" gives index 2.
			int currentAoi = Convert.ToInt32(dgvStatistics[clmAoiNo.Index, currentCell].Value.ToString()) - 1;
			raise_OnSelectedAoiChanged(currentAoi);
		}
		private void itmSaveAsCsvFile_Click([In] object sender, [In] EventArgs e)
		{
			General.SaveDataGridViewAsCsvFile(dgvStatistics);
		}
		private void itmPageSetup_Click([In] object sender, [In] EventArgs e)
		{
			PageSetup();
		}
		private void itmPrintPreview_Click([In] object sender, [In] EventArgs e)
		{
			PrintPreview();
		}
		private void itmPrint_Click([In] object sender, [In] EventArgs e)
		{
			Print();
		}
		private void itmExit_Click([In] object sender, [In] EventArgs e)
		{
			// Exit returns DialogResult.OK before closing.
			base.DialogResult = System.Windows.Forms.DialogResult.OK;
			Close();
		}
		/// <summary>
		/// Reads pixels in row-major order, where index = y * width + x, and includes both Right
		/// and Bottom in the loops. For left 2, right 4, top 1 and bottom 2 this gives 3 columns ×
		/// 2 rows = 6 pixels. The variance is a population variance worked out in two passes, mean
		/// first and squared deviations second.
		/// </summary>
		private object[][] GetStatisticsInfo([In] SimpleImage image, [In] Rectangle[] aoiList)
		{
			Size pixelSize = image.PixelSize;
			int width = pixelSize.Width;
			object[][] statisticsInfo = new object[aoiList.Length][];
			int columnCount = General.GetEnumMemberCount(typeof(ColumnItem));
			for (int k = 0; k < statisticsInfo.Length; k++)
			{
				statisticsInfo[k] = new object[columnCount];
			}
			double[] data = image.Data;
			for (int i = 0; i < aoiList.Length; i++)
			{
				statisticsInfo[i][0] = i + 1;
				Rectangle nomalizeAoi = aoiList[i];
				Rectangle normalizedAoi = General.Normalize(nomalizeAoi);
				int left = normalizedAoi.Left;
				int right = normalizedAoi.Right;
				int top = normalizedAoi.Top;
				int bottom = normalizedAoi.Bottom;
				double sum = 0.0;
				int pixels = 0;
				int rowStart = top * width;
				// Min and max are seeded from the top-left pixel before any loop runs, so that
				// index is read even when the area turns out empty.
				double minValue = data[rowStart + left];
				double maxValue = minValue;
				// When top > bottom both passes are skipped and pixels stays 0. Average and
				// variance are then 0.0 / 0.0, which is NaN and formats as "NaN".
				if (top <= bottom)
				{
					int rowIndex = rowStart;
					// The do-while loop counts rows down to zero. The guard above ensures it
					// starts at one or more.
					int rowCount = bottom - top + 1;
					do
					{
						int x = left;
						if (left <= right)
						{
							pixels += right - left + 1;
							do
							{
								double value = data[rowIndex + x];
								sum += value;
								if (value < minValue)
								{
									minValue = value;
								}
								if (value > maxValue)
								{
									maxValue = value;
								}
								x++;
							}
							while (x <= right);
						}
						rowIndex += width;
						rowCount--;
					}
					while (rowCount != 0);
				}
				double pixelCount = pixels;
				double average = sum / pixelCount;
				// The indices follow ColumnItem. The pixel count in slot 2 stays an int, while the
				// other values are stored as formatted strings.
				statisticsInfo[i][1] = sum.ToString("g5");
				statisticsInfo[i][3] = average.ToString("g5");
				statisticsInfo[i][2] = pixels;
				statisticsInfo[i][6] = minValue.ToString("g5");
				statisticsInfo[i][7] = maxValue.ToString("g5");
				double squareSum = 0.0;
				if (top <= bottom)
				{
					int rowIndex = rowStart;
					int rowCount = bottom - top + 1;
					do
					{
						int x = left;
						if (left <= right)
						{
							do
							{
								double deviation = data[rowIndex + x] - average;
								// For values 1, 2 and 3 the average is 2 and the squared
								// deviations sum to 2. That gives a variance of 0.66667 and a
								// sigma of 0.8165.
								squareSum = deviation * deviation + squareSum;
								x++;
							}
							while (x <= right);
						}
						rowIndex += width;
						rowCount--;
					}
					while (rowCount != 0);
				}
				double variance = squareSum / pixelCount;
				statisticsInfo[i][4] = variance.ToString("g5");
				double sigma = Math.Sqrt(variance);
				statisticsInfo[i][5] = sigma.ToString("g5");
			}
			return statisticsInfo;
		}
		/// <summary>
		/// Converts each amplitude/phase pair to real and imaginary parts, then sums those over the
		/// area. The phase average is the angle of that mean vector, so it is weighted by
		/// amplitude. isAmp selects whether the sum, min, max and variance columns describe
		/// amplitude or phase.
		/// </summary>
		private object[][] GetStatisticsInfo([In][MarshalAs(UnmanagedType.U1)] bool isAmp, [In] SimpleImage ampImage, [In] SimpleImage phaseImage, [In] Rectangle[] aoiList)
		{
			Size pixelSize = ampImage.PixelSize;
			int width = pixelSize.Width;
			object[][] statisticsInfo = new object[aoiList.Length][];
			int columnCount = General.GetEnumMemberCount(typeof(ColumnItem));
			for (int i = 0; i < statisticsInfo.Length; i++)
			{
				statisticsInfo[i] = new object[columnCount];
			}
			double[] ampData = ampImage.Data;
			double[] phaseData = phaseImage.Data;
			int length = ampData.Length;
			double[] real = new double[length];
			double[] imaginary = new double[length];
			FourierTransform.PolarToComplex(ampData, phaseData, real, imaginary);
			for (int j = 0; j < aoiList.Length; j++)
			{
				statisticsInfo[j][0] = j + 1;
				Rectangle nomalizeAoi = aoiList[j];
				Rectangle normalizedAoi = General.Normalize(nomalizeAoi);
				int left = normalizedAoi.Left;
				int right = normalizedAoi.Right;
				int top = normalizedAoi.Top;
				int bottom = normalizedAoi.Bottom;
				double realSum = 0.0;
				double imaginarySum = 0.0;
				double sum = 0.0;
				int pixels = 0;
				// Unlike the single-image overload, this start index already includes the left
				// column.
				int startIndex = top * width + left;
				double minValue;
				if (isAmp)
				{
					minValue = ampData[startIndex];
				}
				else
				{
					minValue = phaseData[startIndex];
				}
				double maxValue = minValue;
				if (top <= bottom)
				{
					int rowIndex = startIndex;
					int rowCount = bottom - top + 1;
					do
					{
						if (left <= right)
						{
							int index = rowIndex;
							int columnRemain = right - left + 1;
							pixels += columnRemain;
							double value;
							do
							{
								realSum = real[index] + realSum;
								imaginarySum = imaginary[index] + imaginarySum;
								if (isAmp)
								{
									value = ampData[index];
									sum = value + sum;
								}
								else
								{
									value = phaseData[index];
								}
								if (value < minValue)
								{
									minValue = value;
								}
								if (value > maxValue)
								{
									maxValue = value;
								}
								index++;
								columnRemain--;
							}
							while (columnRemain != 0);
						}
						rowIndex += width;
						rowCount--;
					}
					while (rowCount != 0);
				}
				double pixelCount = pixels;
				double ampAverage = sum / pixelCount;
				// Two pixels with amplitude 1 and phases 3.0 and −3.0 have imaginary parts that
				// cancel and a negative real sum. The angle is therefore π, where a plain
				// arithmetic mean would give 0.
				double phaseAverage = Math.Atan2(imaginarySum / pixelCount, realSum / pixelCount);
				if (isAmp)
				{
					statisticsInfo[j][1] = sum.ToString("g5");
					statisticsInfo[j][3] = ampAverage.ToString("g5");
				}
				else
				{
					// atan2 ignores a positive common divisor, so for a non-empty area this equals
					// phaseAverage.
					double phaseSum = Math.Atan2(imaginarySum, realSum);
					statisticsInfo[j][1] = phaseSum.ToString("g5");
					statisticsInfo[j][3] = phaseAverage.ToString("g5");
				}
				statisticsInfo[j][2] = pixels;
				statisticsInfo[j][6] = minValue.ToString("g5");
				statisticsInfo[j][7] = maxValue.ToString("g5");
				double squareSum = 0.0;
				if (top <= bottom)
				{
					int rowIndex = startIndex;
					int rowCount = bottom - top + 1;
					do
					{
						if (left <= right)
						{
							int index = rowIndex;
							int columnRemain = right - left + 1;
							do
							{
								if (isAmp)
								{
									double deviation = ampData[index] - ampAverage;
									squareSum = deviation * deviation + squareSum;
								}
								else
								{
									double deviation = phaseData[index] - phaseAverage;
									// Folds the deviation into [−π, π]. For phase 3.0 and average
									// −3.0, a deviation of 6.0 becomes 6.0 − 2π ≈ −0.283. A single
									// 2π shift only fully folds deviations smaller than 3π in
									// magnitude.
									if (Math.Abs(deviation) > Math.PI)
									{
										if (deviation >= 0.0)
										{
											deviation -= 2.0 * Math.PI;
										}
										else
										{
											deviation += 2.0 * Math.PI;
										}
									}
									squareSum = deviation * deviation + squareSum;
								}
								index++;
								columnRemain--;
							}
							while (columnRemain != 0);
						}
						rowIndex += width;
						rowCount--;
					}
					while (rowCount != 0);
				}
				double variance = squareSum / pixelCount;
				statisticsInfo[j][4] = variance.ToString("g5");
				double sigma = Math.Sqrt(variance);
				statisticsInfo[j][5] = sigma.ToString("g5");
			}
			return statisticsInfo;
		}
		/// <summary>
		/// Supplies the grid to the inherited print handling that PageSetup, PrintPreview and Print
		/// rely on.
		/// </summary>
		private void PrintDataGridViewHandler([Out] PrintDataGridViewEventArgs e)
		{
			e.PrintTable = dgvStatistics;
		}
		/// <summary>
		/// Rows are added before the handle exists, while config is still null. If any step throws,
		/// the finally block disposes the form and the exception propagates.
		/// </summary>
		public AreaStatisticsView([In] SimpleImage image, [In] Rectangle[] aoiList, [In] SelectedAoiChangedEventHandler OnSelectedAoiChangedHandler)
		{
			bool initialized = false;
			try
			{
				OnSelectedAoiChanged_ = OnSelectedAoiChangedHandler;
				config = null;
				InitializeComponent();
				object[][] statisticsInfo = GetStatisticsInfo(image, aoiList);
				for (int i = 0; i < aoiList.Length; i++)
				{
					dgvStatistics.Rows.Add(statisticsInfo[i]);
				}
				HandleCreated += new EventHandler(HandleCreatedHandler);
				HandleDestroyed += new EventHandler(HandleDestroyedHandler);
				OnPrintDataGridView += PrintDataGridViewHandler;
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					base.Dispose(disposing: true);
				}
			}
		}
		public AreaStatisticsView([In][MarshalAs(UnmanagedType.U1)] bool isAmp, [In] SimpleImage ampImage, [In] SimpleImage phaseImage, [In] Rectangle[] aoiList, [In] SelectedAoiChangedEventHandler OnSelectedAoiChangedHandler)
		{
			bool initialized = false;
			try
			{
				OnSelectedAoiChanged_ = OnSelectedAoiChangedHandler;
				config = null;
				InitializeComponent();
				object[][] statisticsInfo = GetStatisticsInfo(isAmp, ampImage, phaseImage, aoiList);
				for (int i = 0; i < aoiList.Length; i++)
				{
					dgvStatistics.Rows.Add(statisticsInfo[i]);
				}
				HandleCreated += new EventHandler(HandleCreatedHandler);
				HandleDestroyed += new EventHandler(HandleDestroyedHandler);
				OnPrintDataGridView += PrintDataGridViewHandler;
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					base.Dispose(disposing: true);
				}
			}
		}
		/// <summary>
		/// Returns only the amplitude mean and vector-phase angle for each rectangle. The caller
		/// must supply both output arrays with length aoiList.Length or more. An empty area yields
		/// NaN for both values, and no pixel is read for it.
		/// </summary>
		public static void LockInAverage([In] SimpleImage ampImage, [In] SimpleImage phaseImage, [In] Rectangle[] aoiList, [Out] double[] ampAvgList, [Out] double[] phaseAvgList)
		{
			Size pixelSize = ampImage.PixelSize;
			int width = pixelSize.Width;
			double[] ampData = ampImage.Data;
			double[] phaseData = phaseImage.Data;
			int length = ampData.Length;
			double[] real = new double[length];
			double[] imaginary = new double[length];
			FourierTransform.PolarToComplex(ampData, phaseData, real, imaginary);
			for (int i = 0; i < aoiList.Length; i++)
			{
				Rectangle nomalizeAoi = aoiList[i];
				Rectangle normalizedAoi = General.Normalize(nomalizeAoi);
				int left = normalizedAoi.Left;
				int right = normalizedAoi.Right;
				int top = normalizedAoi.Top;
				int bottom = normalizedAoi.Bottom;
				double realSum = 0.0;
				double imaginarySum = 0.0;
				double ampSum = 0.0;
				int pixels = 0;
				if (top <= bottom)
				{
					int rowIndex = top * width + left;
					int rowCount = bottom - top + 1;
					do
					{
						if (left <= right)
						{
							int index = rowIndex;
							int columnRemain = right - left + 1;
							pixels += columnRemain;
							do
							{
								realSum = real[index] + realSum;
								imaginarySum = imaginary[index] + imaginarySum;
								ampSum = ampData[index] + ampSum;
								index++;
								columnRemain--;
							}
							while (columnRemain != 0);
						}
						rowIndex += width;
						rowCount--;
					}
					while (rowCount != 0);
				}
				double pixelCount = pixels;
				ampAvgList[i] = ampSum / pixelCount;
				phaseAvgList[i] = Math.Atan2(imaginarySum / pixelCount, realSum / pixelCount);
			}
		}
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// The components container, which owns the tooltip, is disposed first. base.Dispose
			// still runs if that throws.
			if (disposing)
			{
				try
				{
					if (components != null)
					{
						components.Dispose();
					}
				}
				finally
				{
					base.Dispose(disposing: true);
				}
			}
			else
			{
				base.Dispose(disposing: false);
			}
		}
		/// <summary>
		/// Adds the grid columns in ColumnItem order. Each menu item and its toolbar button share
		/// one Click handler. The grid is read-only, selects whole rows and does not let users add
		/// or delete rows.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			DataGridViewCellStyle clmAoiNoCellStyle = new DataGridViewCellStyle();
			DataGridViewCellStyle clmSumCellStyle = new DataGridViewCellStyle();
			DataGridViewCellStyle clmPixelsCellStyle = new DataGridViewCellStyle();
			DataGridViewCellStyle clmAverageCellStyle = new DataGridViewCellStyle();
			DataGridViewCellStyle clmPVarianceCellStyle = new DataGridViewCellStyle();
			DataGridViewCellStyle clmSigmaCellStyle = new DataGridViewCellStyle();
			DataGridViewCellStyle clmMinValueCellStyle = new DataGridViewCellStyle();
			DataGridViewCellStyle clmMaxValueCellStyle = new DataGridViewCellStyle();
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(AreaStatisticsView));
			this.cntMain = new ToolStripContainer();
			this.dgvStatistics = new DataGridView();
			this.clmAoiNo = new DataGridViewTextBoxColumn();
			this.clmSum = new DataGridViewTextBoxColumn();
			this.clmPixels = new DataGridViewTextBoxColumn();
			this.clmAverage = new DataGridViewTextBoxColumn();
			this.clmPVariance = new DataGridViewTextBoxColumn();
			this.clmSigma = new DataGridViewTextBoxColumn();
			this.clmMinValue = new DataGridViewTextBoxColumn();
			this.clmMaxValue = new DataGridViewTextBoxColumn();
			this.mnuMainMenu = new MenuStrip();
			this.itmFile = new ToolStripMenuItem();
			this.itmSaveAsCsvFile = new ToolStripMenuItem();
			this.sepSaveAsCsvFile = new ToolStripSeparator();
			this.itmPageSetup = new ToolStripMenuItem();
			this.itmPrintPreview = new ToolStripMenuItem();
			this.itmPrint = new ToolStripMenuItem();
			this.sepPrint = new ToolStripSeparator();
			this.itmExit = new ToolStripMenuItem();
			this.tolFile = new ToolStrip();
			this.btnSaveAsCsvFile = new ToolStripButton();
			this.tspSaveAsCsvFile = new ToolStripSeparator();
			this.btnPageSetup = new ToolStripButton();
			this.btnPrintPreview = new ToolStripButton();
			this.btnPrint = new ToolStripButton();
			this.tipAreaStatisticsView = new ToolTip(this.components);
			this.cntMain.ContentPanel.SuspendLayout();
			this.cntMain.TopToolStripPanel.SuspendLayout();
			this.cntMain.SuspendLayout();
			((ISupportInitialize)this.dgvStatistics).BeginInit();
			this.mnuMainMenu.SuspendLayout();
			this.tolFile.SuspendLayout();
			base.SuspendLayout();
			this.cntMain.ContentPanel.Controls.Add(this.dgvStatistics);
			Size contentPanelSize = new Size(534, 311);
			this.cntMain.ContentPanel.Size = contentPanelSize;
			this.cntMain.Dock = DockStyle.Fill;
			Point cntMainLocation = new Point(0, 0);
			this.cntMain.Location = cntMainLocation;
			this.cntMain.Name = "cntMain";
			Size cntMainSize = new Size(534, 362);
			this.cntMain.Size = cntMainSize;
			this.cntMain.TabIndex = 0;
			this.cntMain.TopToolStripPanel.Controls.Add(this.mnuMainMenu);
			this.cntMain.TopToolStripPanel.Controls.Add(this.tolFile);
			this.dgvStatistics.AllowUserToAddRows = false;
			this.dgvStatistics.AllowUserToDeleteRows = false;
			this.dgvStatistics.AllowUserToResizeRows = false;
			this.dgvStatistics.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableAlwaysIncludeHeaderText;
			this.dgvStatistics.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dgvStatistics.Columns.AddRange(this.clmAoiNo, this.clmSum, this.clmPixels, this.clmAverage, this.clmPVariance, this.clmSigma, this.clmMinValue, this.clmMaxValue);
			this.dgvStatistics.Dock = DockStyle.Fill;
			Point dgvStatisticsLocation = new Point(0, 0);
			this.dgvStatistics.Location = dgvStatisticsLocation;
			this.dgvStatistics.Name = "dgvStatistics";
			this.dgvStatistics.ReadOnly = true;
			this.dgvStatistics.RowHeadersVisible = false;
			this.dgvStatistics.RowTemplate.Height = 21;
			this.dgvStatistics.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			Size dgvStatisticsSize = new Size(534, 311);
			this.dgvStatistics.Size = dgvStatisticsSize;
			this.dgvStatistics.TabIndex = 0;
			this.dgvStatistics.SelectionChanged += dgvStatistics_SelectionChanged;
			clmAoiNoCellStyle.WrapMode = DataGridViewTriState.False;
			this.clmAoiNo.DefaultCellStyle = clmAoiNoCellStyle;
			this.clmAoiNo.HeaderText = "No.";
			this.clmAoiNo.Name = "clmAoiNo";
			this.clmAoiNo.ReadOnly = true;
			this.clmAoiNo.Width = 30;
			this.clmSum.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			clmSumCellStyle.WrapMode = DataGridViewTriState.False;
			this.clmSum.DefaultCellStyle = clmSumCellStyle;
			this.clmSum.HeaderText = "Sum";
			this.clmSum.Name = "clmSum";
			this.clmSum.ReadOnly = true;
			clmPixelsCellStyle.WrapMode = DataGridViewTriState.False;
			this.clmPixels.DefaultCellStyle = clmPixelsCellStyle;
			this.clmPixels.HeaderText = "Pixels";
			this.clmPixels.Name = "clmPixels";
			this.clmPixels.ReadOnly = true;
			this.clmPixels.Width = 50;
			this.clmAverage.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			clmAverageCellStyle.WrapMode = DataGridViewTriState.False;
			this.clmAverage.DefaultCellStyle = clmAverageCellStyle;
			this.clmAverage.HeaderText = "Average";
			this.clmAverage.Name = "clmAverage";
			this.clmAverage.ReadOnly = true;
			this.clmPVariance.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			clmPVarianceCellStyle.WrapMode = DataGridViewTriState.False;
			this.clmPVariance.DefaultCellStyle = clmPVarianceCellStyle;
			this.clmPVariance.HeaderText = "P. Variance";
			this.clmPVariance.Name = "clmPVariance";
			this.clmPVariance.ReadOnly = true;
			this.clmSigma.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			clmSigmaCellStyle.WrapMode = DataGridViewTriState.False;
			this.clmSigma.DefaultCellStyle = clmSigmaCellStyle;
			this.clmSigma.HeaderText = "σ";
			this.clmSigma.Name = "clmSigma";
			this.clmSigma.ReadOnly = true;
			this.clmMinValue.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			clmMinValueCellStyle.WrapMode = DataGridViewTriState.False;
			this.clmMinValue.DefaultCellStyle = clmMinValueCellStyle;
			this.clmMinValue.HeaderText = "Min Vaule";
			this.clmMinValue.Name = "clmMinValue";
			this.clmMinValue.ReadOnly = true;
			this.clmMaxValue.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			clmMaxValueCellStyle.WrapMode = DataGridViewTriState.False;
			this.clmMaxValue.DefaultCellStyle = clmMaxValueCellStyle;
			this.clmMaxValue.HeaderText = "Max Value";
			this.clmMaxValue.Name = "clmMaxValue";
			this.clmMaxValue.ReadOnly = true;
			this.mnuMainMenu.Dock = DockStyle.None;
			this.mnuMainMenu.Items.AddRange(new ToolStripItem[1] { this.itmFile });
			Point mnuMainMenuLocation = new Point(0, 0);
			this.mnuMainMenu.Location = mnuMainMenuLocation;
			this.mnuMainMenu.Name = "mnuMainMenu";
			Size mnuMainMenuSize = new Size(534, 26);
			this.mnuMainMenu.Size = mnuMainMenuSize;
			this.mnuMainMenu.TabIndex = 0;
			this.itmFile.DropDownItems.AddRange(new ToolStripItem[7] { this.itmSaveAsCsvFile, this.sepSaveAsCsvFile, this.itmPageSetup, this.itmPrintPreview, this.itmPrint, this.sepPrint, this.itmExit });
			this.itmFile.Name = "itmFile";
			Size itmFileSize = new Size(40, 22);
			this.itmFile.Size = itmFileSize;
			this.itmFile.Text = "&File";
			this.itmSaveAsCsvFile.Name = "itmSaveAsCsvFile";
			this.itmSaveAsCsvFile.ShortcutKeys = Keys.S | Keys.Control;
			Size itmSaveAsCsvFileSize = new Size(234, 22);
			this.itmSaveAsCsvFile.Size = itmSaveAsCsvFileSize;
			this.itmSaveAsCsvFile.Text = "&Save As CSV File...";
			this.itmSaveAsCsvFile.Click += itmSaveAsCsvFile_Click;
			this.sepSaveAsCsvFile.Name = "sepSaveAsCsvFile";
			Size sepSaveAsCsvFileSize = new Size(231, 6);
			this.sepSaveAsCsvFile.Size = sepSaveAsCsvFileSize;
			this.itmPageSetup.Name = "itmPageSetup";
			Size itmPageSetupSize = new Size(234, 22);
			this.itmPageSetup.Size = itmPageSetupSize;
			this.itmPageSetup.Text = "Page Set&up...";
			this.itmPageSetup.Click += itmPageSetup_Click;
			this.itmPrintPreview.Name = "itmPrintPreview";
			Size itmPrintPreviewSize = new Size(234, 22);
			this.itmPrintPreview.Size = itmPrintPreviewSize;
			this.itmPrintPreview.Text = "Print Pre&view...";
			this.itmPrintPreview.Click += itmPrintPreview_Click;
			this.itmPrint.Name = "itmPrint";
			this.itmPrint.ShortcutKeys = Keys.P | Keys.Control;
			Size itmPrintSize = new Size(234, 22);
			this.itmPrint.Size = itmPrintSize;
			this.itmPrint.Text = "&Print...";
			this.itmPrint.Click += itmPrint_Click;
			this.sepPrint.Name = "sepPrint";
			Size sepPrintSize = new Size(231, 6);
			this.sepPrint.Size = sepPrintSize;
			this.itmExit.Name = "itmExit";
			Size itmExitSize = new Size(234, 22);
			this.itmExit.Size = itmExitSize;
			this.itmExit.Text = "E&xit";
			this.itmExit.Click += itmExit_Click;
			this.tolFile.Dock = DockStyle.None;
			this.tolFile.Items.AddRange(new ToolStripItem[5] { this.btnSaveAsCsvFile, this.tspSaveAsCsvFile, this.btnPageSetup, this.btnPrintPreview, this.btnPrint });
			Point tolFileLocation = new Point(3, 26);
			this.tolFile.Location = tolFileLocation;
			this.tolFile.Name = "tolFile";
			Size tolFileSize = new Size(110, 25);
			this.tolFile.Size = tolFileSize;
			this.tolFile.TabIndex = 1;
			this.btnSaveAsCsvFile.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.btnSaveAsCsvFile.Image = (System.Drawing.Image)componentResourceManager.GetObject("btnSaveAsCsvFile.Image");
			Color btnSaveAsCsvFileTransparentColor = Color.Magenta;
			this.btnSaveAsCsvFile.ImageTransparentColor = btnSaveAsCsvFileTransparentColor;
			this.btnSaveAsCsvFile.Name = "btnSaveAsCsvFile";
			Size btnSaveAsCsvFileSize = new Size(23, 22);
			this.btnSaveAsCsvFile.Size = btnSaveAsCsvFileSize;
			this.btnSaveAsCsvFile.ToolTipText = "Save As CSV File";
			this.btnSaveAsCsvFile.Click += itmSaveAsCsvFile_Click;
			this.tspSaveAsCsvFile.Name = "tspSaveAsCsvFile";
			Size tspSaveAsCsvFileSize = new Size(6, 25);
			this.tspSaveAsCsvFile.Size = tspSaveAsCsvFileSize;
			this.btnPageSetup.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.btnPageSetup.Image = (System.Drawing.Image)componentResourceManager.GetObject("btnPageSetup.Image");
			Color btnPageSetupTransparentColor = Color.Magenta;
			this.btnPageSetup.ImageTransparentColor = btnPageSetupTransparentColor;
			this.btnPageSetup.Name = "btnPageSetup";
			Size btnPageSetupSize = new Size(23, 22);
			this.btnPageSetup.Size = btnPageSetupSize;
			this.btnPageSetup.ToolTipText = "Page Setup";
			this.btnPageSetup.Click += itmPageSetup_Click;
			this.btnPrintPreview.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.btnPrintPreview.Image = (System.Drawing.Image)componentResourceManager.GetObject("btnPrintPreview.Image");
			Color btnPrintPreviewTransparentColor = Color.Magenta;
			this.btnPrintPreview.ImageTransparentColor = btnPrintPreviewTransparentColor;
			this.btnPrintPreview.Name = "btnPrintPreview";
			Size btnPrintPreviewSize = new Size(23, 22);
			this.btnPrintPreview.Size = btnPrintPreviewSize;
			this.btnPrintPreview.ToolTipText = "Print Preview";
			this.btnPrintPreview.Click += itmPrintPreview_Click;
			this.btnPrint.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.btnPrint.Image = (System.Drawing.Image)componentResourceManager.GetObject("btnPrint.Image");
			Color btnPrintTransparentColor = Color.Magenta;
			this.btnPrint.ImageTransparentColor = btnPrintTransparentColor;
			this.btnPrint.Name = "btnPrint";
			Size btnPrintSize = new Size(23, 22);
			this.btnPrint.Size = btnPrintSize;
			this.btnPrint.ToolTipText = "Print";
			this.btnPrint.Click += itmPrint_Click;
			base.AutoScaleMode = AutoScaleMode.None;
			Size clientSize = new Size(534, 362);
			base.ClientSize = clientSize;
			base.Controls.Add(this.cntMain);
			base.MainMenuStrip = this.mnuMainMenu;
			Size minimumSize = new Size(200, 150);
			base.MinimumSize = minimumSize;
			base.Name = "AreaStatisticsView";
			base.ShowIcon = false;
			base.StartPosition = FormStartPosition.CenterParent;
			base.Text = "Area Statistics";
			base.FormClosing += AreaStatisticsView_FormClosing;
			base.Load += AreaStatisticsView_Load;
			this.cntMain.ContentPanel.ResumeLayout(false);
			this.cntMain.TopToolStripPanel.ResumeLayout(false);
			this.cntMain.TopToolStripPanel.PerformLayout();
			this.cntMain.ResumeLayout(false);
			this.cntMain.PerformLayout();
			((ISupportInitialize)this.dgvStatistics).EndInit();
			this.mnuMainMenu.ResumeLayout(false);
			this.mnuMainMenu.PerformLayout();
			this.tolFile.ResumeLayout(false);
			this.tolFile.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
