using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using DaldeRex;
using Caldafen.Image;

namespace Caldafen.ImageProcess
{
	/// <summary>
	/// View forms that display histogram of source image.
	/// </summary>
	public partial class HistogramView : HelpfulForm
	{
		private ToolStripContainer cntMain;
		private MenuStrip mnuMainMenu;
		private ToolStripMenuItem itmFile;
		private ToolStrip tolThresholds;
		private ToolStripMenuItem itmExit;
		private ToolStripLabel lblLowerThreshold;
		private ToolStripSeparator tspLowerThreshold;
		private ToolStripLabel lblUpperThreshold;
		private ToolStripMenuItem itmPrintPreview;
		private ToolStripMenuItem itmPrint;
		private ToolStripMenuItem viewToolStripMenuItem;
		private ToolStripMenuItem itmBackColor;
		private ToolStripMenuItem itmGraphColor;
		private ToolStripMenuItem itmGridColor;
		private ToolStripMenuItem itmTickMarkLabelColor;
		private ToolStripMenuItem itmAxesLabelColor;
		private ToolStripSeparator sepThresholdsColor;
		private ToolStripMenuItem itmGraphOpacity;
		private ToolStripMenuItem itmThresholdsColor;
		private ToolStripMenuItem itmEdit;
		private ToolStripMenuItem itmCopy;
		private ToolStripMenuItem itmSaveAsImageFile;
		private ToolStripMenuItem itmSaveAsCsvFile;
		private ToolStripMenuItem itmPageSetup;
		private ToolStripSeparator sepSaveAsCsvFile;
		private ToolStripSeparator sepPrint;
		private ToolTip tipHistogramView;
		private ToolStrip tolFile;
		private ToolStripButton btnSaveAsImgeFile;
		private ToolStripButton btnSaveAsCsvFile;
		private ToolStripSeparator tspSaveAsCsvFile;
		private ToolStripButton btnPageSetup;
		private ToolStripButton btnPrintPreview;
		private ToolStripButton btnPrint;
		private NumericUpDownForToolStrip numUpperThreshold;
		private NumericUpDownForToolStrip numLowerThreshold;
		private IContainer components;
		
		#region Default of non-serialized variable

		/// <summary>
		/// Default dock panel and position of each tool strip, used when no saved layout replaces
		/// them.
		/// </summary>
		private abstract class PrivateDefault
		{
			public const IsThresholdChanging isThresholdChanging = IsThresholdChanging.none;
			public const Boolean onlyViewUpdate = false;
			public static readonly ToolStripConfig mnuMainMenuConfig;
			public static readonly ToolStripConfig tolFileConfig;
			public static readonly ToolStripConfig tolThresholdsConfig;

			static PrivateDefault()
			{
				mnuMainMenuConfig = new ToolStripConfig(
					ToolStripDockingPanel.top,
					new Point(0, 0)
					);
				tolFileConfig = new ToolStripConfig(
					ToolStripDockingPanel.top,
					new Point(5, 50)
					);
				tolThresholdsConfig = new ToolStripConfig(
					ToolStripDockingPanel.top,
					new Point(150, 50)
					);
			}
		}
		#endregion

		/// <summary>
		/// The file is resolved next to the executing assembly when it is loaded and when it is
		/// saved.
		/// </summary>
		private const String configFileName = "HistogramViewConfig.xml";

		#region Variables

		private SimpleImage sourceImage_;
		private RangeD thresholds_;
		private RangeD limits_;
		private HistogramViewConfig config;
		private IsThresholdChanging isThresholdChanging;
		private Int32[] graph;
		private Double[] intensityList;
		/// <summary>
		/// Set true around code-driven assignments to the numeric boxes. While it is set, the
		/// ValueChanged handlers return at once, so thresholds_ is not rebuilt and the event is not
		/// raised twice.
		/// </summary>
		private Boolean onlyViewUpdate;
		private ThresholdsChangedEventHandler OnThresholdsChanged_;
		private Boolean isPhase_;

		/// <summary>
		/// Tells which threshold the mouse is dragging. The value none means no drag is in
		/// progress.
		/// </summary>
		enum IsThresholdChanging
		{
			none = -1,
			lower,
			upper
		}

		#endregion

		/// <summary>
		/// Gets the source image on which histogram is based.
		/// </summary>
		public SimpleImage SourceImage
		{
			get
			{
				return sourceImage_;
			}
		}

		/// <summary>
		/// Gets the range between two thresholds of which below the lower threshold will
		/// be processed.
		/// </summary>
		public RangeD Thresholds
		{
			get
			{
				return thresholds_;
			}
		}

		/// <summary>
		/// Gets the flag whether the processing kind is ColorMap or Phase.
		/// </summary>
		/// <remarks>
		/// True stands for Phase, and false, ColorMap.
		/// </remarks>
		public Boolean IsPhase
		{
			get
			{
				return isPhase_;
			}
		}

		/// <summary>
		/// Gets the limits of which the thresholds were trimed by.
		/// </summary>
		public RangeD Limits
		{
			get
			{
				return limits_;
			}
		}

		#region Event handler

		#region For control plane

		/// <summary>
		/// Handler for the HandleCreated event that occurs when the form window is first created.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An EventArgs that contains the event data.</param>
		private void HandleCreatedHandler(Object sender, EventArgs e)
		{
			// Mono: the numeric boxes widen their tool strip.
			numLowerThreshold.NumericControl.MinimumSize = numLowerThreshold.Size;
			numUpperThreshold.NumericControl.MinimumSize = numUpperThreshold.Size;
			// A fresh default config is kept if loading throws, so a missing or unreadable file
			// falls back to defaults.
			config = new HistogramViewConfig();
			try
			{
				config = (HistogramViewConfig)General.LoadConfig(
					General.CombineExecutingPathAndFileName(configFileName),
					typeof(HistogramViewConfig)
					);
				config.Fix();
			}
			catch (AoException)
			{
			}
			// Size is applied here, but WindowState is applied later in Load, after this handler
			// has set config.
			Size = config.WindowSize;
			ToolStripConfigList = new ToolStripConfig[]
			{
				new ToolStripConfig(
					PrivateDefault.mnuMainMenuConfig, mnuMainMenu
					),
				new ToolStripConfig(
					PrivateDefault.tolFileConfig, tolFile
					),
				new ToolStripConfig(
					PrivateDefault.tolThresholdsConfig, tolThresholds
					)
			};
			// Saved tool strip layouts override the defaults listed just above.
			ToolStripConfig.ReplaceConfigList(
				ToolStripConfigList, config.ToolStripConfigList
				);
		}

		/// <summary>
		/// Handler for the HandleDestroyed event that occurs when the form window is destroyed.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An EventArgs that contains the event data.</param>
		private void HandleDestroyedHandler(Object sender, EventArgs e) { }

		/// <summary>
		/// Handler for the Load event that occurs when the form is loaded.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An EventArgs that contains the event data.</param>
		private void HistogramView_Load(Object sender, EventArgs e)
		{
			WindowState = config.WindowState;
		}

		/// <summary>
		/// Handler for the FormClosing event that occurs just before the form is closed.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An EventArgs that contains the event data.</param>
		private void HistogramView_FormClosing(
			Object sender, FormClosingEventArgs e
			)
		{
			// Layout, state and size are written back on every close. A save failure is ignored so
			// it never blocks closing.
			config.ToolStripConfigList = ToolStripConfigList;
			config.WindowState = WindowState;
			config.WindowSize = Size;
			try
			{
				General.SaveConfig(
					General.CombineExecutingPathAndFileName(configFileName),
					config
					);
			}
			catch (AoException) { }
		}

		/// <summary>
		/// Handler for the Layout event of ContentPanel which occurs when controls are added or
		/// removed and when the container's bounds change.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An EventArgs that contains the event data.</param>
		private void cntMain_ContentPanel_Layout(Object sender, LayoutEventArgs e)
		{
		}

		/// <summary>
		/// Handler for the Paint event of ContentPanel.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An EventArgs that contains the event data.</param>
		private void cntMain_ContentPanel_Paint(Object sender, PaintEventArgs e)
		{
			Graphics g;
			Bitmap bmp;
			System.Drawing.Point location;

			g = e.Graphics;
			// The bitmap is rebuilt at the current panel size on every paint, which also recounts
			// the histogram. It is released right after it is drawn.
			bmp = MakeBitmap(cntMain.ContentPanel.Size);
			location = new Point(0, 0);
			g.DrawImageUnscaled(bmp, location);
			bmp.Dispose();
		}

		/// <summary>
		/// Handler for the MouseDown event of ContentPanel.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A MouseEventArgs that contains the event data.</param>
		private void cntMain_ContentPanel_MouseDown(Object sender, MouseEventArgs e)
		{
			Rectangle r;
			Range range;
			Double value;
			DblToIntMap map;
			int mouseX;

			// A second press during a drag is ignored until MouseUp clears the state.
			if (isThresholdChanging != IsThresholdChanging.none)
			{
				return;
			}
			// The graph area is computed the same way MakeBitmap computes it, so a mouse X maps to
			// the same threshold as the drawn axis.
			r = GraphDrawing.CalcGraphArea(cntMain.ContentPanel.Size);
			range = new Range(r.Left, r.Right);

			if (isPhase_)
			{
				map = new DblToIntMap(PhaseBar.thresholdRange, range);
			}
			else
			{
				map = new DblToIntMap(ColorMapBar.thresholdRange, range);
			}

			mouseX = e.Location.X;
			value = map.ThickFToXWithLimit(mouseX);

			// The press grabs whichever threshold is nearer. On a tie, the upper one is taken.
			if (Math.Abs(value - thresholds_.Lower) < Math.Abs(value - thresholds_.Upper))
			{
				isThresholdChanging = IsThresholdChanging.lower;
				thresholds_.Lower = value;
				// The flag stops the box's ValueChanged handler from rebuilding thresholds_ from
				// both boxes in the middle of the drag.
				onlyViewUpdate = true;
				numLowerThreshold.NumericControl.Value = (Decimal)value;
				onlyViewUpdate = false;
			}
			else
			{
				isThresholdChanging = IsThresholdChanging.upper;
				thresholds_.Upper = value;
				onlyViewUpdate = true;
				numUpperThreshold.NumericControl.Value = (Decimal)value;
				onlyViewUpdate = false;
			}
			// The event is raised on the press itself, not only on move, so listeners see the jump
			// at once.
			raise_OnThresholdsChanged(thresholds_, isPhase_);
			cntMain.ContentPanel.Invalidate();
		}

		/// <summary>
		/// Handler for the MouseMove event of ContentPanel.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A MouseEventArgs that contains the event data.</param>
		private void cntMain_ContentPanel_MouseMove(Object sender, MouseEventArgs e)
		{
			Rectangle r;
			Range range;
			Double value;
			DblToIntMap map;
			int mouseX;

			r = GraphDrawing.CalcGraphArea(cntMain.ContentPanel.Size);
			range = new Range(r.Left, r.Right);

			if (isPhase_)
			{
				map = new DblToIntMap(PhaseBar.thresholdRange, range);
			}
			else
			{
				map = new DblToIntMap(ColorMapBar.thresholdRange, range);
			}

			mouseX = e.Location.X;
			value = map.ThickFToXWithLimit(mouseX);

			// MouseMove fires without a button held as well. With no drag in progress, the default
			// case returns and nothing is raised.
			switch (isThresholdChanging)
			{
				case (IsThresholdChanging.lower):
					// For a color map, the lower threshold is kept one box increment below the
					// upper one. Phase thresholds are not held apart here, so they may cross.
					if (isPhase_ == false && value >= thresholds_.Upper)
					{
						value = thresholds_.Upper - ColorMapBar.ViewFeature.numLowerThreshold.Increment;
					}

					thresholds_.Lower = value;
					onlyViewUpdate = true;
					numLowerThreshold.NumericControl.Value = (Decimal)value;
					onlyViewUpdate = false;
					break;
				case (IsThresholdChanging.upper):
					// This is the mirror rule: the upper threshold is kept one increment above the
					// lower one for a color map.
					if (isPhase_ == false && value <= thresholds_.Lower)
					{
						value = thresholds_.Lower + ColorMapBar.ViewFeature.numUpperThreshold.Increment;
					}

					thresholds_.Upper = value;
					onlyViewUpdate = true;
					numUpperThreshold.NumericControl.Value = (Decimal)value;
					onlyViewUpdate = false;
					break;
				default:
					return;
			}
			raise_OnThresholdsChanged(thresholds_, isPhase_);
			cntMain.ContentPanel.Invalidate();
		}

		/// <summary>
		/// Handler for the MouseUp event of ContentPanel.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A MouseEventArgs that contains the event data.</param>
		private void cntMain_ContentPanel_MouseUp(Object sender, MouseEventArgs e)
		{
			// The release point is applied as a final move before the drag ends. If the state were
			// cleared first, that move would be dropped.
			cntMain_ContentPanel_MouseMove(sender, e);
			isThresholdChanging = IsThresholdChanging.none;
		}
		#endregion

		#region For view plane

		/// <summary>
		/// Handler for the ValueChanged event of lower threshold numeric up down.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An EventArgs that contains the event data.</param>
		private void LowerThresholdValueChangedHandler(Object sender, EventArgs e)
		{
			Decimal d;

			if (onlyViewUpdate == true)
			{
				return;
			}
			// The pair is rebuilt from both boxes, not only from the one that changed.
			thresholds_ = new RangeD(
				(Double)(Decimal)numLowerThreshold.NumericControl.Value,
				(Double)(Decimal)numUpperThreshold.NumericControl.Value
			);

			if (isPhase_ == false)
			{
				// A negative difference means lower is above upper. Equal values are allowed here,
				// unlike during a mouse drag.
				if (thresholds_.Difference < 0)
				{
					thresholds_.Lower = thresholds_.Upper
					- ColorMapBar.ViewFeature.numLowerThreshold.Increment;
					d = (Decimal)thresholds_.Lower;
					// This assignment is not wrapped in onlyViewUpdate, so ValueChanged enters
					// this handler again with the corrected pair.
					numLowerThreshold.NumericControl.Value = d;
				}
			}
			raise_OnThresholdsChanged(thresholds_, isPhase_);
			cntMain.ContentPanel.Invalidate();
		}

		/// <summary>
		/// Handler for the ValueChanged event of upper threshold numeric up down.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An EventArgs that contains the event data.</param>
		private void UpperThresholdValueChangedHandler(Object sender, EventArgs e)
		{
			Decimal d;

			if (onlyViewUpdate == true)
			{
				return;
			}
			thresholds_ = new RangeD(
				(Double)(Decimal)numLowerThreshold.NumericControl.Value,
				(Double)(Decimal)numUpperThreshold.NumericControl.Value
			);
			if (isPhase_ == false)
			{
				if (thresholds_.Difference < 0)
				{
					// Only the upper box is corrected, so the lower threshold the user set is
					// kept.
					thresholds_.Upper = thresholds_.Lower
								 + ColorMapBar.ViewFeature.numUpperThreshold.Increment;
					d = (Decimal)thresholds_.Upper;
					numUpperThreshold.NumericControl.Value = d;
				}
			}
			raise_OnThresholdsChanged(thresholds_, isPhase_);
			cntMain.ContentPanel.Invalidate();
		}
		#endregion

		#region For tool strip

		/// <summary>
		/// Handler for the Click event of the itmSaveAsImageFile.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An EventArgs that contains the event data.</param>
		private void itmSaveAsImageFile_Click(Object sender, EventArgs e)
		{
			Image.Variety.SaveAsImageFile(MakeBitmap(cntMain.ContentPanel.Size));
		}

		/// <summary>
		/// Handler for the Click event of the itmSaveAsCsvFile.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An EventArgs that contains the event data.</param>
		private void itmSaveAsCsvFile_Click(Object sender, EventArgs e)
		{
			// Both arrays are null until the first MakeBitmap call and are updated on each later
			// draw.
			General.SaveAsCsvFile(
				new String[] { "Intensity", "Count" },
				new Object[] { this.intensityList, this.graph }
			);
		}

		/// <summary>
		/// Handler for the Click event of the itmPrintPreview.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An EventArgs that contains the event data.</param>
		private void itmPrintPreview_Click(Object sender, EventArgs e)
		{
			PrintPreview();
		}

		/// <summary>
		/// Handler for the Click event of the itmPageSetup.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An EventArgs that contains the event data.</param>
		private void itmPageSetup_Click(Object sender, EventArgs e)
		{
			PageSetup();
		}

		/// <summary>
		/// Handler for the Click event of the itmPrint.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An EventArgs that contains the event data.</param>
		private void itmPrint_Click(Object sender, EventArgs e)
		{
			Print();
		}

		/// <summary>
		/// Handler for the Click event of the itmExit.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An EventArgs that contains the event data.</param>
		private void itmExit_Click(Object sender, EventArgs e)
		{
			// The OK result is set before closing so a caller using ShowDialog sees it.
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Handler for the Click event of the itmCopy.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An EventArgs that contains the event data.</param>
		private void itmCopy_Click(Object sender, EventArgs e)
		{
			// The clipboard gets a bitmap at the current panel size.
			Clipboard.SetDataObject(MakeBitmap(cntMain.ContentPanel.Size));
		}

		/// <summary>
		/// Every color item works the same way: the color is stored in config as an ARGB integer,
		/// and the panel is invalidated only if the dialog was accepted.
		/// </summary>
		private void itmBackColor_Click(Object sender, EventArgs e)
		{
			Color c;

			c = Color.FromArgb(config.BackColor);
			if (Variety.ShowColorDialog(ref c))
			{
				config.BackColor = c.ToArgb();
				cntMain.ContentPanel.Invalidate();
			}
		}

		private void itmGraphColor_Click(Object sender, EventArgs e)
		{
			Color c;

			c = Color.FromArgb(config.GraphColor);
			if (Variety.ShowColorDialog(ref c))
			{
				config.GraphColor = c.ToArgb();			
				cntMain.ContentPanel.Invalidate();
			}
		}
		private void itmGridColor_Click(Object sender, EventArgs e)
		{
			Color c;

			c = Color.FromArgb(config.GridColor);
			if (Variety.ShowColorDialog(ref c))
			{
				config.GridColor = c.ToArgb();			
				cntMain.ContentPanel.Invalidate();
			}
		}
		private void itmTickMarkLabelColor_Click(Object sender, EventArgs e)
		{
			Color c;

			c = Color.FromArgb(config.TickMarkLabelColor);
			if (Variety.ShowColorDialog(ref c))
			{
				config.TickMarkLabelColor = c.ToArgb();			
				cntMain.ContentPanel.Invalidate();
			}
		}

		private void itmAxesLabelColor_Click(Object sender, EventArgs e)
		{
			Color c;

			c = Color.FromArgb(config.AxesLabelColor);
			if (Variety.ShowColorDialog(ref c))
			{
				config.AxesLabelColor = c.ToArgb();			
				cntMain.ContentPanel.Invalidate();
			}
		}

		private void itmThresholdsColor_Click(Object sender, EventArgs e)
		{
			Color c;

			c = Color.FromArgb(config.ThresholdsColor);
			if (Variety.ShowColorDialog(ref c))
			{
				config.ThresholdsColor = c.ToArgb();			
				cntMain.ContentPanel.Invalidate();
			}
		}

		/// <summary>
		/// The dialog reports changes through GraphOpacityChangedHandler, which stores the value
		/// and repaints.
		/// </summary>
		private void itmGraphOpacity_Click(Object sender, EventArgs e)
		{
			GraphOpacitySetup f;
			f = new GraphOpacitySetup(
				this.config.GraphOpacity,
				this.GraphOpacityChangedHandler
			);
			f.ShowDialog();
		}
		#endregion
		#endregion

		/// <summary>
		/// Handler for the OnPrintBitmap event to get a bitmap for print.
		/// </summary>
		/// <param name="e">The PrintBitmapEventArgs object for print.</param>
		private void PrintBitmapHandler(PrintBitmapEventArgs e)
		{
			// Prints use the same panel-sized bitmap as the screen.
			e.PrintImage = MakeBitmap(cntMain.ContentPanel.Size);
		}

		/// <summary>
		/// Occurs when the graph opacity is changed.
		/// </summary>
		/// <param name="graphOpacity">The opacity changed.</param>
		private void GraphOpacityChangedHandler(Int32 graphOpacity)
		{
			config.GraphOpacity = graphOpacity;
			cntMain.ContentPanel.Invalidate();
		}

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the HistogramView class for phase.
		/// </summary>
		/// <param name="sourceImage">
		/// The source image on which the histogram is sould be based.
		/// </param>
		/// <param name="phaseThresholds">
		/// The thresholds for the source image.
		/// </param>
		/// <param name="OnThresholdsChangedHandler">
		/// The ThresholdsChangedEventHandler.
		/// </param>
		public HistogramView(SimpleImage sourceImage,
							RangeD phaseThresholds,
							ThresholdsChangedEventHandler OnThresholdsChangedHandler)
		{
			Boolean fail;

			// If any step throws, the finally block disposes the half-built form before the
			// exception propagates.
			fail = true;
			try
			{
				onlyViewUpdate = false;
				isPhase_ = true;
				sourceImage_ = sourceImage;
				thresholds_ = phaseThresholds;
				// Phase always uses the fixed source image range as limits. No limits are taken
				// from the caller.
				limits_ = PhaseBar.thresholdRangeOfSourceImage;
				// The constructor's handler goes into the same delegate the public event adds to.
				OnThresholdsChanged_
				= (ThresholdsChangedEventHandler)Delegate.Combine(
					OnThresholdsChanged_,
					OnThresholdsChangedHandler
					);
				isThresholdChanging = IsThresholdChanging.none;
				graph = null;
				intensityList = null;

				// This is held true while the boxes are filled, so setting their initial values
				// raises no threshold event.
				onlyViewUpdate = true;
				InitializeComponent();

				#region For tool strip
				// This is a placeholder only. HandleCreatedHandler replaces config before the
				// first paint.
				config = new HistogramViewConfig();

				numLowerThreshold = new NumericUpDownForToolStrip();
				numLowerThreshold.InsertToToolStrip(lblLowerThreshold, tolThresholds);
				numLowerThreshold.NumericControl.ValueChanged
				+= LowerThresholdValueChangedHandler;
				// Both boxes take their settings from the phase box setup, since phase has a
				// single value range.
				PhaseBar.ViewFeature.numPhase.Set(
					numLowerThreshold.NumericControl, tipHistogramView
				);
				numLowerThreshold.NumericControl.Value = (Decimal)(thresholds_.Lower);

				numUpperThreshold = new NumericUpDownForToolStrip();
				numUpperThreshold.AddToToolStrip(tolThresholds);
				numUpperThreshold.NumericControl.ValueChanged
				+= UpperThresholdValueChangedHandler;
				PhaseBar.ViewFeature.numPhase.Set(
					numUpperThreshold.NumericControl, tipHistogramView
				);
				numUpperThreshold.NumericControl.Value = (Decimal)(thresholds_.Upper);

				onlyViewUpdate = false;
				#endregion

				HandleCreated += new EventHandler(HandleCreatedHandler);
				HandleDestroyed += new EventHandler(HandleDestroyedHandler);
				OnPrintBitmap += new PrintBitmapEventHandler(PrintBitmapHandler);

				fail = false;
			}
			finally
			{
				if (fail == true)
				{
					Dispose();
				}
			}
		}
		/// <summary>
		/// Initializes a new instance of the HistogramView class for color map.
		/// </summary>
		/// <param name="sourceImage">
		/// The source image on which the histogram is sould be based.
		/// </param>
		/// <param name="thresholds">
		/// The thresholds for the source image.
		/// </param>
		/// <param name="limits">
		/// The limits for thresholds.
		/// </param>
		/// <param name="OnThresholdsChangedHandler">
		/// The ThresholdsChangedEventHandler.
		/// </param>
		public HistogramView(SimpleImage sourceImage,
							RangeD thresholds,
							RangeD limits,
							ThresholdsChangedEventHandler OnThresholdsChangedHandler)
		{
			Boolean fail;

			fail = true;
			try
			{
				onlyViewUpdate = false;
				isPhase_ = false;
				sourceImage_ = sourceImage;
				thresholds_ = thresholds;
				limits_ = limits;
				OnThresholdsChanged_
				= (ThresholdsChangedEventHandler)Delegate.Combine(
					OnThresholdsChanged_,
					OnThresholdsChangedHandler
					);
				isThresholdChanging = IsThresholdChanging.none;
				graph = null;
				intensityList = null;

				onlyViewUpdate = true;
				InitializeComponent();

				#region For controll plane
				// config stays null until HandleCreatedHandler runs, so nothing may touch it
				// before the handle exists.
				config = null;

				numLowerThreshold = new NumericUpDownForToolStrip();
				numLowerThreshold.InsertToToolStrip(lblLowerThreshold, tolThresholds);
				numLowerThreshold.NumericControl.ValueChanged
				+= LowerThresholdValueChangedHandler;
				// Lower and upper use separate settings, and their increments also set the gap
				// kept between the thresholds.
				ColorMapBar.ViewFeature.numLowerThreshold.Set(
					numLowerThreshold.NumericControl, tipHistogramView
				);
				numLowerThreshold.NumericControl.Value = (Decimal)(thresholds_.Lower);

				numUpperThreshold = new NumericUpDownForToolStrip();
				numUpperThreshold.AddToToolStrip(tolThresholds);
				numUpperThreshold.NumericControl.ValueChanged
				+= UpperThresholdValueChangedHandler;
				ColorMapBar.ViewFeature.numUpperThreshold.Set(
					numUpperThreshold.NumericControl, tipHistogramView
				);
				numUpperThreshold.NumericControl.Value = (Decimal)(thresholds_.Upper);

				onlyViewUpdate = false;
				#endregion

				HandleCreated += new EventHandler(HandleCreatedHandler);
				HandleDestroyed += new EventHandler(HandleDestroyedHandler);
				OnPrintBitmap += new PrintBitmapEventHandler(PrintBitmapHandler);

				fail = false;
			}
			finally
			{
				if (fail == true)
				{
					Dispose();
				}
			}
		}

		#endregion

		#region Event

		/// <summary>
		/// Occurs when the thresholds are changed.
		/// </summary>
		public event ThresholdsChangedEventHandler OnThresholdsChanged
		{
			add
			{
				OnThresholdsChanged_
				= (ThresholdsChangedEventHandler)Delegate.Combine(
					OnThresholdsChanged_,
					value
					);
			}
			remove
			{
				OnThresholdsChanged_
				= (ThresholdsChangedEventHandler)Delegate.Remove(
					OnThresholdsChanged_,
					value
					);
			}
		}

		/// <summary>
		/// Raises the OnThresholdsChanged event.
		/// </summary>
		/// <param name="thresholds">The thresholds changed.</param>
		/// <param name="isPhase">True for Phase, and false, ColorMap.</param>
		public void raise_OnThresholdsChanged(RangeD thresholds, Boolean isPhase)
		{
			// This is called synchronously on every change, including each mouse move during a
			// drag.
			OnThresholdsChanged_(thresholds, isPhase);
		}
		#endregion

		#region Designer generated

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// Create component
			this.components = new System.ComponentModel.Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(HistogramView));
			this.cntMain = new System.Windows.Forms.ToolStripContainer();
			this.tolFile = new System.Windows.Forms.ToolStrip();
			this.btnSaveAsImgeFile = new System.Windows.Forms.ToolStripButton();
			this.btnSaveAsCsvFile = new System.Windows.Forms.ToolStripButton();
			this.tspSaveAsCsvFile = new System.Windows.Forms.ToolStripSeparator();
			this.btnPageSetup = new System.Windows.Forms.ToolStripButton();
			this.btnPrintPreview = new System.Windows.Forms.ToolStripButton();
			this.btnPrint = new System.Windows.Forms.ToolStripButton();
			this.mnuMainMenu = new System.Windows.Forms.MenuStrip();
			this.itmFile = new System.Windows.Forms.ToolStripMenuItem();
			this.itmSaveAsImageFile = new System.Windows.Forms.ToolStripMenuItem();
			this.itmSaveAsCsvFile = new System.Windows.Forms.ToolStripMenuItem();
			this.sepSaveAsCsvFile = new System.Windows.Forms.ToolStripSeparator();
			this.itmPageSetup = new System.Windows.Forms.ToolStripMenuItem();
			this.itmPrintPreview = new System.Windows.Forms.ToolStripMenuItem();
			this.itmPrint = new System.Windows.Forms.ToolStripMenuItem();
			this.sepPrint = new System.Windows.Forms.ToolStripSeparator();
			this.itmExit = new System.Windows.Forms.ToolStripMenuItem();
			this.itmEdit = new System.Windows.Forms.ToolStripMenuItem();
			this.itmCopy = new System.Windows.Forms.ToolStripMenuItem();
			this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.itmBackColor = new System.Windows.Forms.ToolStripMenuItem();
			this.itmGraphColor = new System.Windows.Forms.ToolStripMenuItem();
			this.itmGridColor = new System.Windows.Forms.ToolStripMenuItem();
			this.itmTickMarkLabelColor = new System.Windows.Forms.ToolStripMenuItem();
			this.itmAxesLabelColor = new System.Windows.Forms.ToolStripMenuItem();
			this.itmThresholdsColor = new System.Windows.Forms.ToolStripMenuItem();
			this.sepThresholdsColor = new System.Windows.Forms.ToolStripSeparator();
			this.itmGraphOpacity = new System.Windows.Forms.ToolStripMenuItem();
			this.tolThresholds = new System.Windows.Forms.ToolStrip();
			this.lblLowerThreshold = new System.Windows.Forms.ToolStripLabel();
			this.tspLowerThreshold = new System.Windows.Forms.ToolStripSeparator();
			this.lblUpperThreshold = new System.Windows.Forms.ToolStripLabel();
			this.tipHistogramView = new System.Windows.Forms.ToolTip(this.components);
			this.cntMain.TopToolStripPanel.SuspendLayout();
			this.cntMain.SuspendLayout();
			this.tolFile.SuspendLayout();
			this.mnuMainMenu.SuspendLayout();
			this.tolThresholds.SuspendLayout();
			this.SuspendLayout();
			// 
			// cntMain.ContentPanel
			// 
			this.cntMain.ContentPanel.BackColor = System.Drawing.Color.Transparent;
			this.cntMain.ContentPanel.Size = new System.Drawing.Size(584, 386);
			this.cntMain.ContentPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.cntMain_ContentPanel_Paint);
			this.cntMain.ContentPanel.Layout += new System.Windows.Forms.LayoutEventHandler(this.cntMain_ContentPanel_Layout);
			this.cntMain.ContentPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.cntMain_ContentPanel_MouseDown);
			this.cntMain.ContentPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.cntMain_ContentPanel_MouseMove);
			this.cntMain.ContentPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.cntMain_ContentPanel_MouseUp);
			// 
			// cntMain
			// 
			this.cntMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.cntMain.Location = new System.Drawing.Point(0, 0);
			this.cntMain.Name = "cntMain";
			this.cntMain.Size = new System.Drawing.Size(584, 462);
			this.cntMain.TabIndex = 0;
			// 
			// cntMain.TopToolStripPanel
			// 
			this.cntMain.TopToolStripPanel.Controls.Add(this.mnuMainMenu);
			this.cntMain.TopToolStripPanel.Controls.Add(this.tolFile);
			this.cntMain.TopToolStripPanel.Controls.Add(this.tolThresholds);
			// 
			// tolFile
			// 
			this.tolFile.Dock = System.Windows.Forms.DockStyle.None;
			this.tolFile.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnSaveAsImgeFile,
            this.btnSaveAsCsvFile,
            this.tspSaveAsCsvFile,
            this.btnPageSetup,
            this.btnPrintPreview,
            this.btnPrint});
			this.tolFile.Location = new System.Drawing.Point(3, 26);
			this.tolFile.Name = "tolFile";
			this.tolFile.Size = new System.Drawing.Size(133, 25);
			this.tolFile.TabIndex = 2;
			// 
			// btnSaveAsImgeFile
			// 
			this.btnSaveAsImgeFile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnSaveAsImgeFile.Image = ((System.Drawing.Image)(resources.GetObject("btnSaveAsImgeFile.Image")));
			this.btnSaveAsImgeFile.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnSaveAsImgeFile.Name = "btnSaveAsImgeFile";
			this.btnSaveAsImgeFile.Size = new System.Drawing.Size(23, 22);
			this.btnSaveAsImgeFile.ToolTipText = "Save As Image File";
			this.btnSaveAsImgeFile.Click += new System.EventHandler(this.itmSaveAsImageFile_Click);
			// 
			// btnSaveAsCsvFile
			// 
			this.btnSaveAsCsvFile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnSaveAsCsvFile.Image = ((System.Drawing.Image)(resources.GetObject("btnSaveAsCsvFile.Image")));
			this.btnSaveAsCsvFile.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnSaveAsCsvFile.Name = "btnSaveAsCsvFile";
			this.btnSaveAsCsvFile.Size = new System.Drawing.Size(23, 22);
			this.btnSaveAsCsvFile.ToolTipText = "Save As CSV File";
			this.btnSaveAsCsvFile.Click += new System.EventHandler(this.itmSaveAsCsvFile_Click);
			// 
			// tspSaveAsCsvFile
			// 
			this.tspSaveAsCsvFile.Name = "tspSaveAsCsvFile";
			this.tspSaveAsCsvFile.Size = new System.Drawing.Size(6, 25);
			// 
			// btnPageSetup
			// 
			this.btnPageSetup.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnPageSetup.Image = ((System.Drawing.Image)(resources.GetObject("btnPageSetup.Image")));
			this.btnPageSetup.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnPageSetup.Name = "btnPageSetup";
			this.btnPageSetup.Size = new System.Drawing.Size(23, 22);
			this.btnPageSetup.ToolTipText = "Page Setup";
			this.btnPageSetup.Click += new System.EventHandler(this.itmPageSetup_Click);
			// 
			// btnPrintPreview
			// 
			this.btnPrintPreview.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnPrintPreview.Image = ((System.Drawing.Image)(resources.GetObject("btnPrintPreview.Image")));
			this.btnPrintPreview.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnPrintPreview.Name = "btnPrintPreview";
			this.btnPrintPreview.Size = new System.Drawing.Size(23, 22);
			this.btnPrintPreview.ToolTipText = "Print Preview";
			this.btnPrintPreview.Click += new System.EventHandler(this.itmPrintPreview_Click);
			// 
			// btnPrint
			// 
			this.btnPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnPrint.Image = ((System.Drawing.Image)(resources.GetObject("btnPrint.Image")));
			this.btnPrint.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnPrint.Name = "btnPrint";
			this.btnPrint.Size = new System.Drawing.Size(23, 22);
			this.btnPrint.ToolTipText = "Print";
			this.btnPrint.Click += new System.EventHandler(this.itmPrint_Click);
			// 
			// mnuMainMenu
			// 
			this.mnuMainMenu.Dock = System.Windows.Forms.DockStyle.None;
			this.mnuMainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.itmFile,
            this.itmEdit,
            this.viewToolStripMenuItem});
			this.mnuMainMenu.Location = new System.Drawing.Point(0, 0);
			this.mnuMainMenu.Name = "mnuMainMenu";
			this.mnuMainMenu.Size = new System.Drawing.Size(584, 26);
			this.mnuMainMenu.TabIndex = 0;
			// 
			// itmFile
			// 
			this.itmFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.itmSaveAsImageFile,
            this.itmSaveAsCsvFile,
            this.sepSaveAsCsvFile,
            this.itmPageSetup,
            this.itmPrintPreview,
            this.itmPrint,
            this.sepPrint,
            this.itmExit});
			this.itmFile.Name = "itmFile";
			this.itmFile.Size = new System.Drawing.Size(40, 22);
			this.itmFile.Text = "&File";
			// 
			// itmSaveAsImageFile
			// 
			this.itmSaveAsImageFile.Name = "itmSaveAsImageFile";
			this.itmSaveAsImageFile.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
			this.itmSaveAsImageFile.Size = new System.Drawing.Size(248, 22);
			this.itmSaveAsImageFile.Text = "&Save As Image File...";
			this.itmSaveAsImageFile.Click += new System.EventHandler(this.itmSaveAsImageFile_Click);
			// 
			// itmSaveAsCsvFile
			// 
			this.itmSaveAsCsvFile.Name = "itmSaveAsCsvFile";
			this.itmSaveAsCsvFile.Size = new System.Drawing.Size(248, 22);
			this.itmSaveAsCsvFile.Text = "Save &As CSV File...";
			this.itmSaveAsCsvFile.Click += new System.EventHandler(this.itmSaveAsCsvFile_Click);
			// 
			// sepSaveAsCsvFile
			// 
			this.sepSaveAsCsvFile.Name = "sepSaveAsCsvFile";
			this.sepSaveAsCsvFile.Size = new System.Drawing.Size(245, 6);
			// 
			// itmPageSetup
			// 
			this.itmPageSetup.Name = "itmPageSetup";
			this.itmPageSetup.Size = new System.Drawing.Size(248, 22);
			this.itmPageSetup.Text = "PageSet&up...";
			this.itmPageSetup.Click += new System.EventHandler(this.itmPageSetup_Click);
			// 
			// itmPrintPreview
			// 
			this.itmPrintPreview.Name = "itmPrintPreview";
			this.itmPrintPreview.Size = new System.Drawing.Size(248, 22);
			this.itmPrintPreview.Text = "Print Pre&view...";
			this.itmPrintPreview.Click += new System.EventHandler(this.itmPrintPreview_Click);
			// 
			// itmPrint
			// 
			this.itmPrint.Name = "itmPrint";
			this.itmPrint.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.P)));
			this.itmPrint.Size = new System.Drawing.Size(248, 22);
			this.itmPrint.Text = "&Print...";
			this.itmPrint.Click += new System.EventHandler(this.itmPrint_Click);
			// 
			// sepPrint
			// 
			this.sepPrint.Name = "sepPrint";
			this.sepPrint.Size = new System.Drawing.Size(245, 6);
			// 
			// itmExit
			// 
			this.itmExit.Name = "itmExit";
			this.itmExit.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.F4)));
			this.itmExit.Size = new System.Drawing.Size(248, 22);
			this.itmExit.Text = "E&xit";
			this.itmExit.Click += new System.EventHandler(this.itmExit_Click);
			// 
			// itmEdit
			// 
			this.itmEdit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.itmCopy});
			this.itmEdit.Name = "itmEdit";
			this.itmEdit.Size = new System.Drawing.Size(42, 22);
			this.itmEdit.Text = "&Edit";
			// 
			// itmCopy
			// 
			this.itmCopy.Name = "itmCopy";
			this.itmCopy.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
			this.itmCopy.Size = new System.Drawing.Size(152, 22);
			this.itmCopy.Text = "&Copy";
			this.itmCopy.Click += new System.EventHandler(this.itmCopy_Click);
			// 
			// viewToolStripMenuItem
			// 
			this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.itmBackColor,
            this.itmGraphColor,
            this.itmGridColor,
            this.itmTickMarkLabelColor,
            this.itmAxesLabelColor,
            this.itmThresholdsColor,
            this.sepThresholdsColor,
            this.itmGraphOpacity});
			this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
			this.viewToolStripMenuItem.Size = new System.Drawing.Size(48, 22);
			this.viewToolStripMenuItem.Text = "&View";
			// 
			// itmBackColor
			// 
			this.itmBackColor.Name = "itmBackColor";
			this.itmBackColor.Size = new System.Drawing.Size(250, 22);
			this.itmBackColor.Text = "&Back Color...";
			this.itmBackColor.Click += new System.EventHandler(this.itmBackColor_Click);
			// 
			// itmGraphColor
			// 
			this.itmGraphColor.Name = "itmGraphColor";
			this.itmGraphColor.Size = new System.Drawing.Size(250, 22);
			this.itmGraphColor.Text = "&Graph Color...";
			this.itmGraphColor.Click += new System.EventHandler(this.itmGraphColor_Click);
			// 
			// itmGridColor
			// 
			this.itmGridColor.Name = "itmGridColor";
			this.itmGridColor.Size = new System.Drawing.Size(250, 22);
			this.itmGridColor.Text = "G&rid Color...";
			this.itmGridColor.Click += new System.EventHandler(this.itmGridColor_Click);
			// 
			// itmTickMarkLabelColor
			// 
			this.itmTickMarkLabelColor.Name = "itmTickMarkLabelColor";
			this.itmTickMarkLabelColor.Size = new System.Drawing.Size(250, 22);
			this.itmTickMarkLabelColor.Text = "Tick &Mark Label Color...";
			this.itmTickMarkLabelColor.Click += new System.EventHandler(this.itmTickMarkLabelColor_Click);
			// 
			// itmAxesLabelColor
			// 
			this.itmAxesLabelColor.Name = "itmAxesLabelColor";
			this.itmAxesLabelColor.Size = new System.Drawing.Size(250, 22);
			this.itmAxesLabelColor.Text = "Coordinate &Axes Label Color...";
			this.itmAxesLabelColor.Click += new System.EventHandler(this.itmAxesLabelColor_Click);
			// 
			// itmThresholdsColor
			// 
			this.itmThresholdsColor.Name = "itmThresholdsColor";
			this.itmThresholdsColor.Size = new System.Drawing.Size(250, 22);
			this.itmThresholdsColor.Text = "&Thresholds Color...";
			this.itmThresholdsColor.Click += new System.EventHandler(this.itmThresholdsColor_Click);
			// 
			// sepThresholdsColor
			// 
			this.sepThresholdsColor.Name = "sepThresholdsColor";
			this.sepThresholdsColor.Size = new System.Drawing.Size(247, 6);
			// 
			// itmGraphOpacity
			// 
			this.itmGraphOpacity.Name = "itmGraphOpacity";
			this.itmGraphOpacity.Size = new System.Drawing.Size(250, 22);
			this.itmGraphOpacity.Text = "Graph &Opacity...";
			this.itmGraphOpacity.Click += new System.EventHandler(this.itmGraphOpacity_Click);
			// 
			// tolThresholds
			// 
			this.tolThresholds.Dock = System.Windows.Forms.DockStyle.None;
			this.tolThresholds.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblLowerThreshold,
            this.tspLowerThreshold,
            this.lblUpperThreshold});
			this.tolThresholds.Location = new System.Drawing.Point(3, 51);
			this.tolThresholds.Name = "tolThresholds";
			this.tolThresholds.Size = new System.Drawing.Size(50, 25);
			this.tolThresholds.TabIndex = 1;
			// 
			// lblLowerThreshold
			// 
			this.lblLowerThreshold.Image = ((System.Drawing.Image)(resources.GetObject("lblLowerThreshold.Image")));
			this.lblLowerThreshold.Name = "lblLowerThreshold";
			this.lblLowerThreshold.Size = new System.Drawing.Size(16, 22);
			// 
			// tspLowerThreshold
			// 
			this.tspLowerThreshold.Name = "tspLowerThreshold";
			this.tspLowerThreshold.Size = new System.Drawing.Size(6, 25);
			// 
			// lblUpperThreshold
			// 
			this.lblUpperThreshold.Image = ((System.Drawing.Image)(resources.GetObject("lblUpperThreshold.Image")));
			this.lblUpperThreshold.Name = "lblUpperThreshold";
			this.lblUpperThreshold.Size = new System.Drawing.Size(16, 22);
			// 
			// HistogramView
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(584, 462);
			this.Controls.Add(this.cntMain);
			this.MainMenuStrip = this.mnuMainMenu;
			this.MinimumSize = new System.Drawing.Size(450, 350);
			this.Name = "HistogramView";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Histogram";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.HistogramView_FormClosing);
			this.Load += new System.EventHandler(this.HistogramView_Load);
			this.cntMain.TopToolStripPanel.ResumeLayout(false);
			this.cntMain.TopToolStripPanel.PerformLayout();
			this.cntMain.ResumeLayout(false);
			this.cntMain.PerformLayout();
			this.tolFile.ResumeLayout(false);
			this.tolFile.PerformLayout();
			this.mnuMainMenu.ResumeLayout(false);
			this.mnuMainMenu.PerformLayout();
			this.tolThresholds.ResumeLayout(false);
			this.tolThresholds.PerformLayout();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Releases the resources used by the form.
		/// </summary>
		/// <param name="disposing">
		/// True if managed resources should be disposed; otherwise, false.
		/// </param>
		protected override void Dispose(Boolean disposing)
		{
			// The designer container is released first. The base class then disposes, even if that
			// fails.
			if (disposing == true)
			{
				try
				{
					// Release the managed resources you added in the form's constructor.
					if (components != null)
					{
						components.Dispose();
					}
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				// Release the native unmanaged resources you added in the form's
				// constructor.
				base.Dispose(false);
			}
		}
		#endregion
	}
}
