/*
 * Holds the wave analysis window's layout, colour and smoothing settings as plain, settable
 * values. The constructor fills every field from the nested Default values and sizes the per-entry
 * arrays by the length of AoiColorSetup.AoiColorList. Colours are kept as ARGB integers. Setters
 * store whatever they are given; Fix replaces out-of-range values with defaults and passes the
 * call on to each smoothing entry.
 */
using DaldeRex;
using Caldafen.Image;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Caldafen.SignalProcess
{
    public class WaveAnalysisConfig
    {
        /// <summary>
        /// Holds only default values. Point, Size and Color cannot be const, so the static
        /// constructor fills those readonly fields once, while the plain numbers are const.
        /// </summary>
        private abstract class Default
        {
            public static readonly Point windowLocation;
            public static readonly Size windowSize;
            public const  FormWindowState windowState = FormWindowState.Normal;
            public const  int splitterDistanceOfMeas = 180;
            public const  int splitterDistanceOfMeasGraph = 350;
            public static readonly Color backColor;
            public static readonly Color gridColor;
            public static readonly Color hCursorColor;
            public static readonly Color tickMarkLabelColor;
            public const int graphOpacity = 70;

            static Default()
            {
                System.Drawing.Point pt = new Point(300, 300);

                windowLocation = pt;

                Size sz = new Size(800, 600);

                windowSize        = sz;
                backColor         = Color.Black;
                gridColor         = Color.Gold;
                hCursorColor      = Color.OrangeRed;
                tickMarkLabelColor = Color.AntiqueWhite;
            }
        }
        /// <summary>
        /// Read once when the type is initialised and used as the length of both per-entry arrays.
        /// </summary>
        private static readonly int aoiCount = AoiColorSetup.AoiColorList.Length;
        private System.Drawing.Point windowLocation_;
        private System.Drawing.Size windowSize_;
        private System.Windows.Forms.FormWindowState windowState_;
        private DaldeRex.ToolStripConfig[] toolStripConfigList_;
        private int splitterDistanceOfMeas_;
        private int splitterDistanceOfMeasGraph_;
        /// <summary>
        /// Colours are stored as ARGB integers from Color.ToArgb, and Color.FromArgb turns them
        /// back into colours.
        /// </summary>
        private int backColor_;
        private int gridColor_;
        private int tickMarkLabelColor_;
        private int hCursorColor_;
        private int graphOpacity_;
        private WaveSmoothingConfig[] smoothingConfigListOfSystemWave_;
        /// <summary>
        /// Holds one int per entry, which the constructor sets to that entry's own index.
        /// </summary>
        private int[] driveWaveLinkList_;

        /// <summary>
        /// The numeric defaults here are literals equal to the Default constants, so a change to
        /// one must also be made to the other.
        /// </summary>
        public WaveAnalysisConfig()
        {
            windowLocation_                 = Default.windowLocation;
            windowSize_                     = Default.windowSize;
            windowState_                    = FormWindowState.Normal;
            toolStripConfigList_            = null;
            splitterDistanceOfMeas_         = 180;
            splitterDistanceOfMeasGraph_    = 350;
            backColor_                      = Default.backColor.ToArgb();
            gridColor_                      = Default.gridColor.ToArgb();
            tickMarkLabelColor_             = Default.tickMarkLabelColor.ToArgb();
            hCursorColor_                   = Default.hCursorColor.ToArgb();
            graphOpacity_                   = 70;
            smoothingConfigListOfSystemWave_ = new WaveSmoothingConfig[aoiCount];
            driveWaveLinkList_              = new int[aoiCount];

            // Each entry gets its own WaveSmoothingConfig, and the link list starts as the
            // identity mapping: with three entries it reads {0, 1, 2}.
            for (int i = 0; i < aoiCount; i++)
            {
                smoothingConfigListOfSystemWave_[i] = new WaveSmoothingConfig();

                driveWaveLinkList_[i]               = i;
            }
        }
        #region Properties
        /// <summary>
        /// The setters in this region store values without checks; call Fix to bring them back into
        /// range.
        /// </summary>
        public Point WindowLocation
        {
            get
            {
                return windowLocation_;
            }

            set
            {
                windowLocation_ = value;
            }
        }
        public Size WindowSize
        {
            get
            {
                return windowSize_;
            }

            set
            {
                windowSize_ = value;
            }
        }
        public FormWindowState WindowState
        {
            get
            {
                return windowState_;
            }

            set
            {
                windowState_ = value;
            }
        }
        /// <summary>
        /// Stays null until it is assigned, since neither the constructor nor Fix sets a tool strip
        /// layout.
        /// </summary>
        public ToolStripConfig[] ToolStripConfigList
        {
            get
            {
                return toolStripConfigList_;
            }

            set
            {
                toolStripConfigList_ = value;
            }
        }
        public int SplitterDistanceOfMeas
        {
            get
            {
                return splitterDistanceOfMeas_;
            }

            set
            {
                splitterDistanceOfMeas_ = value;
            }
        }
        public int SplitterDistanceOfMeasGraph
        {
            get
            {
                return splitterDistanceOfMeasGraph_;
            }

            set
            {
                splitterDistanceOfMeasGraph_ = value;
            }
        }
        /// <summary>
        /// The four colour properties take and return ARGB integers, and any int is accepted
        /// because every int is a valid ARGB value.
        /// </summary>
        public int BackColor
        {
            get
            {
                return backColor_;
            }

            set
            {
                backColor_ = value;
            }
        }
        public int GridColor
        {
            get
            {
                return gridColor_;
            }

            set
            {
                gridColor_ = value;
            }
        }
        public int HCursorColor
        {
            get
            {
                return hCursorColor_;
            }

            set
            {
                hCursorColor_ = value;
            }
        }
        public int TickMarkLabelColor
        {
            get
            {
                return tickMarkLabelColor_;
            }

            set
            {
                tickMarkLabelColor_ = value;
            }
        }
        public int GraphOpacity
        {
            get
            {
                return graphOpacity_;
            }

            set
            {
                graphOpacity_ = value;
            }
        }
        /// <summary>
        /// The getter returns the stored array itself, so element changes made by a caller show up
        /// here. A null list is skipped by Fix.
        /// </summary>
        public WaveSmoothingConfig[] SmoothingConfigListOfSystemWave
        {
            get
            {
                return smoothingConfigListOfSystemWave_;
            }

            set
            {
                smoothingConfigListOfSystemWave_ = value;
            }
        }
        public int[] DriveWaveLinkList
        {
            get
            {
                return driveWaveLinkList_;
            }

            set
            {
                driveWaveLinkList_ = value;
            }
        }
        #endregion
        /// <summary>
        /// Checks each setting on its own and resets only the ones found out of range. Colours, the
        /// link list and the tool strip list are left as they are.
        /// </summary>
        public void Fix()
        {
            // Either coordinate being negative resets both, so (-5, 200) becomes the default (300,
            // 300).
            if (windowLocation_.X    < 0 || windowLocation_.Y < 0)
            {
                windowLocation_      = Default.windowLocation;
            }
            // A zero or negative width or height resets the whole size to 800 x 600.
            if (windowSize_.Width <= 0 || windowSize_.Height <= 0)
            {
                windowSize_          = Default.windowSize;
            }
            // A value that is not a declared FormWindowState member becomes Normal, and so does
            // Minimized, so a minimized state is never kept.
            if (!General.IsEnumMember(typeof(FormWindowState), (int)windowState_) ||
                windowState_ == FormWindowState.Minimized)
            {
                windowState_         = FormWindowState.Normal;
            }
            // Only zero or negative distances are reset; a large distance is kept.
            if (splitterDistanceOfMeas_ <= 0)
            {
                splitterDistanceOfMeas_ = 180;
            }
            if (splitterDistanceOfMeasGraph_ <= 0)
            {
                splitterDistanceOfMeasGraph_ = 350;
            }

            // An opacity outside GraphOpacitySetup.graphOpacityRange falls back to 70.
            var goRange = GraphOpacitySetup.graphOpacityRange;

            if (!goRange.Contains(graphOpacity_))
            {
                graphOpacity_ = 70;
            }

            // A null smoothing list is skipped; otherwise each entry applies its own Fix.
            if (smoothingConfigListOfSystemWave_ != null)
            {
                foreach (var scol in smoothingConfigListOfSystemWave_)
                {
                    scol.Fix();
                }
            }
        }
    }
}
