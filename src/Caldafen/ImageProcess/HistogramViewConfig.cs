/*
 * Holds the display settings of a histogram window: its size, its state, the tool strip layout,
 * six colours and the graph opacity. The constructor fills every field from the nested Default
 * class, storing colours as ARGB integers from Color.ToArgb. The properties read and write the
 * fields without any checks. Fix is the only member that validates. It replaces an empty size, an
 * undefined or minimized window state, and an out-of-range opacity with the defaults, and it
 * leaves the colours and the tool strip list as they are.
 */
using DaldeRex;
using Caldafen.Image;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Caldafen.ImageProcess
{
    //--------------------------------------------------------------------------------------------------------------------------------------------------------

    public class HistogramViewConfig
    {
        private Size windowSize_;
        private FormWindowState windowState_;
        /// <summary>
        /// Null by default and never touched by Fix, so any code reading it must accept null.
        /// </summary>
        private ToolStripConfig[] toolStripConfigList_;
        /// <summary>
        /// Each colour field holds a Color.ToArgb value, and Color.FromArgb turns it back into a
        /// Color; Fix does not check these fields.
        /// </summary>
        private int backColor_;
        private int gridColor_;
        private int graphColor_;
        private int tickMarkLabelColor_;
        private int thresholdsColor_;
        private int axesLabelColor_;
        /// <summary>
        /// Checked against GraphOpacitySetup.graphOpacityRange in Fix and reset to 70 when outside
        /// it.
        /// </summary>
        private int graphOpacity_;

        //----------------------------------------------------------------------------------------------------------------------------------------------------

        private abstract class Default
        {
            /// <summary>
            /// Set to 800 x 600 by the static constructor; Fix falls back to this size.
            /// </summary>
            public static readonly Size windowSize;
            public const FormWindowState windowState = FormWindowState.Normal;
            public static readonly Color backColor;
            public static readonly Color gridColor;
            public static readonly Color graphColor;
            public static readonly Color thresholdsColor;
            public static readonly Color tickMarkLabelColor;
            public static readonly Color axesLabelColor;
            public const int graphOpacity = 70;

            //------------------------------------------------------------------------------------------------------------------------------------------------

            static Default( )
            {
                Size histogramViewSize = new Size( 800, 600 );
                windowSize = histogramViewSize;
                backColor = Color.Black;
                gridColor = Color.Gold;
                graphColor = Color.Lime;
                thresholdsColor = Color.OrangeRed;
                tickMarkLabelColor = Color.AntiqueWhite;
                axesLabelColor = Color.Yellow;
            }
        }

        //----------------------------------------------------------------------------------------------------------------------------------------------------

        public HistogramViewConfig( )
        {
            windowSize_ = Default.windowSize;
            // Same value as Default.windowState.
            windowState_ = FormWindowState.Normal;
            toolStripConfigList_ = null;

            Color backColor = Default.backColor;
            this.backColor_ = backColor.ToArgb( );

            Color gridColor = Default.gridColor;
            this.gridColor_ = gridColor.ToArgb( );

            Color graphColor = Default.graphColor;
            this.graphColor_ = graphColor.ToArgb( );

            Color tickMarkLabelColor = Default.tickMarkLabelColor;
            this.tickMarkLabelColor_ = tickMarkLabelColor.ToArgb( );

            Color thresholdsColor = Default.thresholdsColor;
            this.thresholdsColor_ = thresholdsColor.ToArgb( );

            Color axesLabelColor = Default.axesLabelColor;
            this.axesLabelColor_ = axesLabelColor.ToArgb( );

            graphOpacity_ = Default.graphOpacity;
        }

        /// <summary>
        /// Setters store whatever they are given, including zero or negative sizes and undefined
        /// enum values; Fix is what brings such values back to defaults.
        /// </summary>
        public Size WindowSize
        {
            get
            {
                return this.windowSize_;
            }
            [param: In] set
            {
                this.windowSize_ = value;
            }
        }

        public FormWindowState WindowState
        {
            get
            {
                return this.windowState_;
            }
            [param: In] set
            {
                this.windowState_ = value;
            }
        }

        public ToolStripConfig[] ToolStripConfigList
        {
            get
            {
                return this.toolStripConfigList_;
            }
            [param: In] set
            {
                this.toolStripConfigList_ = value;
            }
        }

        public int BackColor
        {
            get
            {
                return this.backColor_;
            }
            [param: In] set
            {
                this.backColor_ = value;
            }
        }

        public int GridColor
        {
            get
            {
                return this.gridColor_;
            }
            [param: In] set
            {
                this.gridColor_ = value;
            }
        }

        public int GraphColor
        {
            get
            {
                return this.graphColor_;
            }
            [param: In] set
            {
                this.graphColor_ = value;
            }
        }

        public int ThresholdsColor
        {
            get
            {
                return this.thresholdsColor_;
            }
            [param: In] set
            {
                this.thresholdsColor_ = value;
            }
        }

        public int TickMarkLabelColor
        {
            get
            {
                return this.tickMarkLabelColor_;
            }
            [param: In] set
            {
                this.tickMarkLabelColor_ = value;
            }
        }

        public int AxesLabelColor
        {
            get
            {
                return this.axesLabelColor_;
            }
            [param: In] set
            {
                this.axesLabelColor_ = value;
            }
        }

        public int GraphOpacity
        {
            get
            {
                return this.graphOpacity_;
            }
            [param: In] set
            {
                this.graphOpacity_ = value;
            }
        }

        public void Fix( )
        {
            // Either side at zero or below replaces the whole size, so 0 x 600 becomes 800 x 600
            // and the valid height is not kept.
            if ( windowSize_.Width <= 0 || windowSize_.Height <= 0 )
            {
                windowSize_ = Default.windowSize;
            }

            // A raw int from stored data may not name any FormWindowState, so General.IsEnumMember
            // receives the enum type and the int value.
            bool isOK = General.IsEnumMember( typeof( FormWindowState ), (int)windowState_ );
            // Minimized is reset to Normal as well, so a restored window does not reopen
            // minimized; Normal and Maximized are kept.
            if ( !isOK || windowState_ == FormWindowState.Minimized )
            {
                windowState_ = FormWindowState.Normal;
            }

            Range graphOpacityRange = GraphOpacitySetup.graphOpacityRange;
            // Any opacity the range does not contain is replaced by the default of 70; a contained
            // value is kept unchanged.
            if ( !graphOpacityRange.Contains( graphOpacity_ ) )
            {
                graphOpacity_ = Default.graphOpacity;
            }
        }
    }
}
