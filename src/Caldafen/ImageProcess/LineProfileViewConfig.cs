/*
 * Holds the display settings for a line-profile view: window size and state, tool strip layouts,
 * graph colors and graph opacity. The constructor fills every field from the private Default
 * class. Colors are stored as ARGB integers, taken from Color.ToArgb. Fix resets a bad window
 * size, window state or opacity to its default. Every other value passes through the properties
 * unchecked.
 */
using DaldeRex;
using Caldafen.Image;
using Caldafen.SignalProcess;
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Caldafen.ImageProcess
{
	/// <summary>
	/// Each property reads or writes its backing field directly, with no validation. Fix is the
	/// only place where values are checked.
	/// </summary>
	public class LineProfileViewConfig
	{
		private Size windowSize_;
		private FormWindowState windowState_;
		private ToolStripConfig[] toolStripConfigList_;
		/// <summary>
		/// Each color field holds a packed ARGB value, so Color.FromArgb(BackColor) gives back the
		/// Color.
		/// </summary>
		private int backColor_;
		private int gridColor_;
		private int graphColor_;
		private int tickMarkLabelColor_;
		private int cursorColor_;
		private int axesLabelColor_;
		/// <summary>
		/// The valid range is GraphOpacitySetup.graphOpacityRange, which is checked in Fix. The
		/// default is 70.
		/// </summary>
		private int graphOpacity_;
        public LineProfileViewConfig()
          : base()
        {
            int gridColor;
            int graphColor;
            int tickMarkLabelColor;
            int cursorColor;
            int axesLabelColor;
            this.windowSize_ = LineProfileViewConfig.Default.windowSize;
            this.windowState_ = FormWindowState.Normal;
            // Null means no tool strip layout is stored. Fix does not check this field, so callers
            // must handle null.
            this.toolStripConfigList_ = (ToolStripConfig[])null;
            this.backColor_ = LineProfileViewConfig.Default.backColor.ToArgb();
            gridColor = LineProfileViewConfig.Default.gridColor.ToArgb();
            this.gridColor_ = gridColor;
            graphColor = LineProfileViewConfig.Default.graphColor.ToArgb();
            this.graphColor_ = graphColor;
            tickMarkLabelColor = LineProfileViewConfig.Default.tickMarkLabelColor.ToArgb();
            this.tickMarkLabelColor_ = tickMarkLabelColor;
            cursorColor = LineProfileViewConfig.Default.cursorColor.ToArgb();
            this.cursorColor_ = cursorColor;
            axesLabelColor = LineProfileViewConfig.Default.axesLabelColor.ToArgb();
            this.axesLabelColor_ = axesLabelColor;
            // This is the same value as Default.graphOpacity, written here as a literal.
            this.graphOpacity_ = 70;
        }

        public Size WindowSize
		{
			get => this.windowSize_;
			[param: In] set => this.windowSize_ = value;
		}

		public FormWindowState WindowState
		{
			get => this.windowState_;
			[param: In] set => this.windowState_ = value;
		}

		public ToolStripConfig[] ToolStripConfigList
		{
			get => this.toolStripConfigList_;
			[param: In] set => this.toolStripConfigList_ = value;
		}

		public int BackColor
		{
			get => this.backColor_;
			[param: In] set => this.backColor_ = value;
		}

		public int GridColor
		{
			get => this.gridColor_;
			[param: In] set => this.gridColor_ = value;
		}

		public int GraphColor
		{
			get => this.graphColor_;
			[param: In] set => this.graphColor_ = value;
		}

		public int CursorColor
		{
			get => this.cursorColor_;
			[param: In] set => this.cursorColor_ = value;
		}

		public int TickMarkLabelColor
		{
			get => this.tickMarkLabelColor_;
			[param: In] set => this.tickMarkLabelColor_ = value;
		}

		public int AxesLabelColor
		{
			get => this.axesLabelColor_;
			[param: In] set => this.axesLabelColor_ = value;
		}

		public int GraphOpacity
		{
			get => this.graphOpacity_;
			[param: In] set => this.graphOpacity_ = value;
		}

		/// <summary>
		/// Repairs each value in place. For example, a size of 0x600 becomes 800x600, and Minimized
		/// becomes Normal. An opacity outside graphOpacityRange becomes 70. The early return only
		/// skips the opacity reset, because it is the last step.
		/// </summary>
		public void Fix()
		{
			if (this.windowSize_.Width <= 0 || this.windowSize_.Height <= 0)
				this.windowSize_ = LineProfileViewConfig.Default.windowSize;
			// The state is cast to int, so a stored number that General.IsEnumMember rejects for
			// FormWindowState falls back to Normal. Minimized is replaced too, so the window never
			// opens minimized.
			if (!General.IsEnumMember(typeof(FormWindowState), (int)this.windowState_) || this.windowState_ == FormWindowState.Minimized)
				this.windowState_ = FormWindowState.Normal;
			DaldeRex.Range graphOpacityRange = GraphOpacitySetup.graphOpacityRange;
			if (graphOpacityRange.Contains(this.graphOpacity_))
				return;
			this.graphOpacity_ = 70;
		}

		/// <summary>
		/// Fallback values used by the constructor and by Fix. It is abstract and only has static
		/// members, so it is never instantiated.
		/// </summary>
		private abstract class Default
		{
			public static readonly Size windowSize;
			public const FormWindowState windowState = FormWindowState.Normal;
			public static readonly Color backColor;
			public static readonly Color gridColor;
			public static readonly Color graphColor;
			public static readonly Color cursorColor;
			public static readonly Color tickMarkLabelColor;
			public static readonly Color axesLabelColor;
			public const int graphOpacity = 70;

			/// <summary>
			/// The static constructor runs before Default's static fields are first read. So the
			/// instance constructor always sees these colors and the 800x600 size already set.
			/// </summary>
			static Default()
			{
                Size size;
                size = new Size(800, 600);
                LineProfileViewConfig.Default.windowSize = size;
                Color black = Color.Black;
                LineProfileViewConfig.Default.backColor = black;
                Color gold = Color.Gold;
                LineProfileViewConfig.Default.gridColor = gold;
                Color lime = Color.Lime;
                LineProfileViewConfig.Default.graphColor = lime;
                Color orangeRed = Color.OrangeRed;
                LineProfileViewConfig.Default.cursorColor = orangeRed;
                Color antiqueWhite = Color.AntiqueWhite;
                LineProfileViewConfig.Default.tickMarkLabelColor = antiqueWhite;
                Color yellow = Color.Yellow;
                LineProfileViewConfig.Default.axesLabelColor = yellow;
            }
        }
	}
}
