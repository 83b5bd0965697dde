using System.ComponentModel;
using System.Drawing;
using System.Numerics;
using System;
using System.Drawing.Imaging;
using System.Windows.Forms;
using DaldeRex;

namespace Caldafen.SignalProcess
{
	public partial class GraphViewer
	{
		const string legend = "{0:d}";

		private Container components;

		private SplitContainer splMain;

		private System.Windows.Forms.DataVisualization.Charting.Chart chtGraph;

		private NumericUpDown numYLowerThreshold;

		private NumericUpDown numYUpperThreshold;

		private NumericUpDown numXUpperThreshold;

		private NumericUpDown numXLowerThreshold;

		private Button btnCopyToClipboard;

		private Button btnExit;

		private abstract class PrivateDefault
		{
			public const bool onlyViewUpdate = false;
		}

		bool onlyViewUpdate;

		private void GraphViewer_Load(object sender, EventArgs e)
		{
			if (xLists_ != null && yLists_ != null)
			{
				chtGraph.Titles.Clear();
				chtGraph.Series.Clear();
				chtGraph.ChartAreas.Clear();

				int i, j, N, n = xLists_.Length;
				System.Windows.Forms.DataVisualization.Charting.Series[] series = new System.Windows.Forms.DataVisualization.Charting.Series[n];
				for (i = 0; i < n; i++)
				{
					System.Windows.Forms.DataVisualization.Charting.Series myLine = new System.Windows.Forms.DataVisualization.Charting.Series();
					myLine.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
					myLine.LegendText = dataSeriesTitles == null ? string.Format(legend, i) : dataSeriesTitles[i];
					myLine.BorderWidth = 1;
					myLine.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
					series[i] = myLine;

					double[] xList = xLists_[i];
					double[] yList = yLists_[i];

					N = xList.Length;
					for (j = 0; j < N; j++)
					{
						myLine.Points.Add(new System.Windows.Forms.DataVisualization.Charting.DataPoint(xList[j], yList[j]));
					}
				}
				var chartArea = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
				if (!string.IsNullOrWhiteSpace(xAxisTitle))
				{
					chartArea.AxisX.Title = xAxisTitle;
				}
				if (!string.IsNullOrWhiteSpace(yAxisTitle))
				{
					chartArea.AxisY.Title = yAxisTitle;
				}
				chtGraph.ChartAreas.Add(chartArea);

				chtGraph.ChartAreas[0].AxisX.Minimum = (double)numXLowerThreshold.Value;
				chtGraph.ChartAreas[0].AxisX.Maximum = (double)numXUpperThreshold.Value;

				chtGraph.ChartAreas[0].AxisY.Minimum = (double)numYLowerThreshold.Value;
				chtGraph.ChartAreas[0].AxisY.Maximum = (double)numYUpperThreshold.Value;

				for (i = 0; i < n; i++)
				{
					chtGraph.Series.Add(series[i]);
				}
			}
		}

		private void splMain_Panel1_Layout(object sender, LayoutEventArgs e)
		{
			int w = splMain.Panel1.Width - splMain.Panel1.Margin.Left - splMain.Panel1.Margin.Right - numYUpperThreshold.Width;
			int h = splMain.Panel1.Height - splMain.Panel1.Margin.Top - splMain.Panel1.Margin.Bottom - numYUpperThreshold.PreferredHeight;

			chtGraph.Width = w;
			numYUpperThreshold.Location = new Point(w, numYUpperThreshold.Location.Y);
			numYLowerThreshold.Location = new Point(w, h);
			numXUpperThreshold.Location = new Point(w - numXUpperThreshold.Width, numXUpperThreshold.Location.Y);
		}

		private void splMain_Panel2_Layout(object sender, LayoutEventArgs e)
		{
		}

		private void numYUpperThreshold_ValueChanged(object sender, EventArgs e)
		{
			if (onlyViewUpdate == false)
			{
				decimal min = numYLowerThreshold.Value;
				if (numYUpperThreshold.Value <= min)
				{
					onlyViewUpdate = true;
					numYUpperThreshold.Value = numYLowerThreshold.Value + numYUpperThreshold.Increment;
					onlyViewUpdate = false;
				}

				chtGraph.ChartAreas[0].AxisY.Maximum = (double)numYUpperThreshold.Value;
			}
		}

		private void numYLowerThreshold_ValueChanged(object sender, EventArgs e)
		{
			if (onlyViewUpdate == false)
			{
				decimal max = numYUpperThreshold.Value;
				if (numYLowerThreshold.Value >= max)
				{
					onlyViewUpdate = true;
					numYLowerThreshold.Value = numYUpperThreshold.Value - numYLowerThreshold.Increment;
					onlyViewUpdate = false;
				}

				chtGraph.ChartAreas[0].AxisY.Minimum = (double)numYLowerThreshold.Value;
			}
		}

		private void numXLowerThreshold_ValueChanged(object sender, EventArgs e)
		{
			if (onlyViewUpdate == false)
			{
				decimal max = numXUpperThreshold.Value;
				if (numXLowerThreshold.Value >= max)
				{
					onlyViewUpdate = true;
					numXLowerThreshold.Value = numXUpperThreshold.Value - numXLowerThreshold.Increment;
					onlyViewUpdate = false;
				}

				chtGraph.ChartAreas[0].AxisX.Minimum = (double)numXLowerThreshold.Value;
			}
		}

		private void numXUpperThreshold_ValueChanged(object sender, EventArgs e)
		{
			if (onlyViewUpdate == false)
			{
				decimal min = numXLowerThreshold.Value;
				if (numXUpperThreshold.Value <= min)
				{
					onlyViewUpdate = true;
					numXUpperThreshold.Value = numXLowerThreshold.Value + numXUpperThreshold.Increment;
					onlyViewUpdate = false;
				}

				chtGraph.ChartAreas[0].AxisX.Maximum = (double)numXUpperThreshold.Value;
			}
		}

		private void btnCopyToClipboard_Click(object sender, EventArgs e)
		{
			int width = chtGraph.Width;
			int height = chtGraph.Height;
			Bitmap btm = new Bitmap(width, height, PixelFormat.Format24bppRgb);
			Rectangle rect = new Rectangle(0, 0, width, height);
			chtGraph.DrawToBitmap(btm, rect);

			Clipboard.SetDataObject(btm);
		}

		private void btnExit_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		RangeD GetRange(double[][] lists, out RangeD minAndMax)
		{
			double max = Double.MinValue;
			double min = Double.MaxValue;

			int i, j, N, M = lists.Length;
			double val;
			for (i = 0; i < M; i++)
			{
				var list = lists[i];
				N = list.Length;
				for (j = 0; j < N; j++)
				{
					val = list[j];
					if (val < min)
					{
						min = val;
					}
					if (val > max)
					{
						max = val;
					}
				}
			}

			if (max - min == 0d)
			{
				max = min + 1d;
			}
			minAndMax = new RangeD(min, max);
			var diff = (max - min) * 0.5d;
			return new RangeD(min - diff, diff + max);
		}

		void SetAxesRange()
		{
			RangeD minMaxX = new RangeD(0, 1);
			RangeD minMaxY = new RangeD(0, 1);
			RangeD rangeX = GetRange(xLists_, out minMaxX);
			RangeD rangeY = GetRange(yLists_, out minMaxY);

			var decimalUnitX = rangeX.Difference / 100d;
			var decimalUnitY = rangeY.Difference / 100d;
			var convertedXUnit = Math.Log10(decimalUnitX);
			if (convertedXUnit > 0 || double.IsInfinity(convertedXUnit) || double.IsNaN(convertedXUnit))
			{
				convertedXUnit = 0;
			}
			var convertedYUnit = Math.Log10(decimalUnitY);
			if (convertedYUnit > 0 || double.IsInfinity(convertedYUnit) || double.IsNaN(convertedYUnit))
			{
				convertedYUnit = 0;
			}
			convertedXUnit = 1d - convertedXUnit;
			convertedYUnit = 1d - convertedYUnit;

			int decimalPlacersX = (int)convertedXUnit;
			int decimalPlacersY = (int)convertedYUnit;

			numXLowerThreshold.Minimum = (decimal)rangeX.Lower;
			numXLowerThreshold.Maximum = (decimal)(rangeX.Upper - decimalUnitX);
			numXLowerThreshold.Increment = (decimal)decimalUnitX;
			numXLowerThreshold.DecimalPlaces = decimalPlacersX;

			numXUpperThreshold.Minimum = (decimal)(rangeX.Lower + decimalUnitX);
			numXUpperThreshold.Maximum = (decimal)rangeX.Upper;
			numXUpperThreshold.Increment = (decimal)decimalUnitX;
			numXUpperThreshold.DecimalPlaces = decimalPlacersX;

			numYLowerThreshold.Minimum = (decimal)rangeY.Lower;
			numYLowerThreshold.Maximum = (decimal)(rangeY.Upper - decimalUnitY);
			numYLowerThreshold.Increment = (decimal)decimalUnitY;
			numYLowerThreshold.DecimalPlaces = decimalPlacersY;

			numYUpperThreshold.Minimum = (decimal)(rangeY.Lower + decimalUnitY);
			numYUpperThreshold.Maximum = (decimal)rangeY.Upper;
			numYUpperThreshold.Increment = (decimal)decimalUnitY;
			numYUpperThreshold.DecimalPlaces = decimalPlacersY;

			numXLowerThreshold.Value = (decimal)minMaxX.Lower;
			numXUpperThreshold.Value = (decimal)minMaxX.Upper;
			numYLowerThreshold.Value = (decimal)minMaxY.Lower;
			numYUpperThreshold.Value = (decimal)minMaxY.Upper;
		}

		double[] ToDoubleArray(object dataSeries)
		{
			double[] result;
			if (dataSeries is int[] intArray)
			{
				int len = intArray.Length;
				result = new double[len];
				Array.Copy(intArray, result, len);
				return result;
			}
			if (dataSeries is double[] doubleArray)
			{
				int len = doubleArray.Length;
				result = new double[len];
				Array.Copy(doubleArray, result, len);
				return result;
			}
			if (dataSeries is short[] shortArray)
			{
				int len = shortArray.Length;
				result = new double[len];
				Array.Copy(shortArray, result, len);
				return result;
			}
			if (dataSeries is byte[] byteArray)
			{
				int len = byteArray.Length;
				result = new double[len];
				Array.Copy(byteArray, result, len);
				return result;
			}
			if (dataSeries is float[] floatArray)
			{
				int len = floatArray.Length;
				result = new double[len];
				Array.Copy(floatArray, result, len);
				return result;
			}
			if (dataSeries is decimal[] decArray)
			{
				int len = decArray.Length;
				result = new double[len];
				for (int k = 0; k < len; k++)
				{
					result[k] = (double)decArray[k];
				}
				return result;
			}
			return null;
		}

		public GraphViewer(object[] xLists, object[] yLists, string xAxisLabel, string yAxisLabel, string[] dataSeriesLabels)
		{
			try
			{
				onlyViewUpdate = false;
				int i, len = xLists.Length;
				xLists_ = new double[len][];
				yLists_ = new double[len][];
				for (i = 0; i < len; i++)
				{
					this.xLists_[i] = ToDoubleArray(xLists[i]);
					this.yLists_[i] = ToDoubleArray(yLists[i]);
				}

				this.xAxisTitle = xAxisLabel;
				this.yAxisTitle = yAxisLabel;
				this.dataSeriesTitles = dataSeriesLabels;

				onlyViewUpdate = true;
				InitializeComponent();
				SetAxesRange();
				onlyViewUpdate = false;
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		public GraphViewer(object[] xLists, object[] yLists) : this(xLists, yLists, null, null, null)
		{ }

		public GraphViewer(object yList)
		{
			try
			{
				onlyViewUpdate = false;
				double[] yValues = ToDoubleArray(yList);
				double[] xValues = new double[yValues.Length];
				for (int i = 0; i < xValues.Length; i++)
				{
					xValues[i] = i;
				}
				xLists_ = new double[1][] { xValues };
				yLists_ = new double[1][] { yValues };

				this.xAxisTitle = null;
				this.yAxisTitle = null;
				this.dataSeriesTitles = null;

				onlyViewUpdate = true;
				InitializeComponent();
				SetAxesRange();
				onlyViewUpdate = false;
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		public GraphViewer(object xList, object yList) : this(new object[1] { xList }, new object[1] { yList })
		{ }

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea1 = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
			System.Windows.Forms.DataVisualization.Charting.Legend legend1 = new System.Windows.Forms.DataVisualization.Charting.Legend();
			System.Windows.Forms.DataVisualization.Charting.Series series1 = new System.Windows.Forms.DataVisualization.Charting.Series();
			this.splMain = new SplitContainer();
			this.numYLowerThreshold = new NumericUpDown();
			this.numYUpperThreshold = new NumericUpDown();
			this.chtGraph = new System.Windows.Forms.DataVisualization.Charting.Chart();
			this.btnCopyToClipboard = new Button();
			this.numXUpperThreshold = new NumericUpDown();
			this.numXLowerThreshold = new NumericUpDown();
			this.btnExit = new Button();
			((ISupportInitialize)(this.splMain)).BeginInit();
			this.splMain.Panel1.SuspendLayout();
			this.splMain.Panel2.SuspendLayout();
			this.splMain.SuspendLayout();
			((ISupportInitialize)(this.numYLowerThreshold)).BeginInit();
			((ISupportInitialize)(this.numYUpperThreshold)).BeginInit();
			((ISupportInitialize)(this.chtGraph)).BeginInit();
			((ISupportInitialize)(this.numXUpperThreshold)).BeginInit();
			((ISupportInitialize)(this.numXLowerThreshold)).BeginInit();
			this.SuspendLayout();
			// 
			// splMain
			// 
			this.splMain.Dock = DockStyle.Fill;
			this.splMain.FixedPanel = FixedPanel.Panel2;
			this.splMain.IsSplitterFixed = true;
			this.splMain.Location = new Point(0, 0);
			this.splMain.Name = "splMain";
			this.splMain.Orientation = Orientation.Horizontal;
			// 
			// splMain.Panel1
			// 
			this.splMain.Panel1.Controls.Add(this.numYLowerThreshold);
			this.splMain.Panel1.Controls.Add(this.numYUpperThreshold);
			this.splMain.Panel1.Controls.Add(this.chtGraph);
			this.splMain.Panel1.Layout += new LayoutEventHandler(this.splMain_Panel1_Layout);
			// 
			// splMain.Panel2
			// 
			this.splMain.Panel2.Controls.Add(this.btnCopyToClipboard);
			this.splMain.Panel2.Controls.Add(this.numXUpperThreshold);
			this.splMain.Panel2.Controls.Add(this.numXLowerThreshold);
			this.splMain.Panel2.Controls.Add(this.btnExit);
			this.splMain.Panel2.Layout += new LayoutEventHandler(this.splMain_Panel2_Layout);
			this.splMain.Size = new Size(784, 561);
			this.splMain.SplitterDistance = 420;
			this.splMain.TabIndex = 0;
			// 
			// numYLowerThreshold
			// 
			this.numYLowerThreshold.Location = new Point(690, 400);
			this.numYLowerThreshold.Name = "numYLowerThreshold";
			this.numYLowerThreshold.Size = new Size(90, 19);
			this.numYLowerThreshold.TabIndex = 2;
			this.numYLowerThreshold.ValueChanged += new EventHandler(this.numYLowerThreshold_ValueChanged);
			// 
			// numYUpperThreshold
			// 
			this.numYUpperThreshold.Location = new Point(690, 3);
			this.numYUpperThreshold.Name = "numYUpperThreshold";
			this.numYUpperThreshold.Size = new Size(90, 19);
			this.numYUpperThreshold.TabIndex = 1;
			this.numYUpperThreshold.ValueChanged += new EventHandler(this.numYUpperThreshold_ValueChanged);
			// 
			// chtGraph
			// 
			chartArea1.Name = "ChartArea1";
			this.chtGraph.ChartAreas.Add(chartArea1);
			this.chtGraph.Dock = DockStyle.Left;
			legend1.Name = "Legend1";
			this.chtGraph.Legends.Add(legend1);
			this.chtGraph.Location = new Point(0, 0);
			this.chtGraph.Name = "chtGraph";
			series1.ChartArea = "ChartArea1";
			series1.Legend = "Legend1";
			series1.Name = "Series1";
			this.chtGraph.Series.Add(series1);
			this.chtGraph.Size = new Size(500, 420);
			this.chtGraph.TabIndex = 0;
			// 
			// btnCopyToClipboard
			// 
			this.btnCopyToClipboard.Location = new Point(200, 40);
			this.btnCopyToClipboard.Name = "btnCopyToClipboard";
			this.btnCopyToClipboard.Size = new Size(120, 23);
			this.btnCopyToClipboard.TabIndex = 3;
			this.btnCopyToClipboard.Text = "&Copy to Clipboard";
			this.btnCopyToClipboard.UseVisualStyleBackColor = true;
			this.btnCopyToClipboard.Click += new EventHandler(this.btnCopyToClipboard_Click);
			// 
			// numXUpperThreshold
			// 
			this.numXUpperThreshold.Location = new Point(410, 3);
			this.numXUpperThreshold.Name = "numXUpperThreshold";
			this.numXUpperThreshold.Size = new Size(90, 19);
			this.numXUpperThreshold.TabIndex = 1;
			this.numXUpperThreshold.ValueChanged += new EventHandler(this.numXUpperThreshold_ValueChanged);
			// 
			// numXLowerThreshold
			// 
			this.numXLowerThreshold.Location = new Point(3, 3);
			this.numXLowerThreshold.Name = "numXLowerThreshold";
			this.numXLowerThreshold.Size = new Size(90, 19);
			this.numXLowerThreshold.TabIndex = 0;
			this.numXLowerThreshold.ValueChanged += new EventHandler(this.numXLowerThreshold_ValueChanged);
			// 
			// btnExit
			// 
			this.btnExit.Location = new Point(450, 100);
			this.btnExit.Name = "btnExit";
			this.btnExit.Size = new Size(100, 23);
			this.btnExit.TabIndex = 2;
			this.btnExit.Text = "&Exit";
			this.btnExit.UseVisualStyleBackColor = true;
			this.btnExit.Click += new EventHandler(this.btnExit_Click);
			// 
			// GraphViewer
			// 
			this.AutoScaleMode = AutoScaleMode.None;
			this.ClientSize = new Size(784, 561);
			this.ControlBox = false;
			this.Controls.Add(this.splMain);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new Size(600, 400);
			this.Name = "GraphViewer";
			this.ShowIcon = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Graph Viewer";
			this.TopMost = true;
			this.Load += new EventHandler(this.GraphViewer_Load);
			this.splMain.Panel1.ResumeLayout(false);
			this.splMain.Panel2.ResumeLayout(false);
			((ISupportInitialize)(this.splMain)).EndInit();
			this.splMain.ResumeLayout(false);
			((ISupportInitialize)(this.numYLowerThreshold)).EndInit();
			((ISupportInitialize)(this.numYUpperThreshold)).EndInit();
			((ISupportInitialize)(this.chtGraph)).EndInit();
			((ISupportInitialize)(this.numXUpperThreshold)).EndInit();
			((ISupportInitialize)(this.numXLowerThreshold)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
