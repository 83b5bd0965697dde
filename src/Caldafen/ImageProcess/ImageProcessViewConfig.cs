/*
 * Holds the layout of an image-processing window: location, size, window state, tool strip layout,
 * main splitter distance and crosshair visibility. A new instance starts from the nested defaults,
 * the properties overwrite values without checks, and Fix resets out-of-range values back to those
 * same defaults.
 */
using System.Drawing;
using System.Windows.Forms;

using DaldeRex;

namespace Caldafen.ImageProcess
{
    public class ImageProcessViewConfig
    {
        /// <summary>
        /// The constructor and Fix both read these, so changing one changes both the starting value
        /// and the fallback.
        /// </summary>
        private abstract class Default
        {
            public static readonly Point windowLocation;
            public static readonly Size windowSize;
            public const FormWindowState windowState = FormWindowState.Normal;
            public const int splitterDistanceOfMain = 650;
            public const bool showCrossHairs = false;

            /// <summary>
            /// Point and Size cannot be const, so they are static readonly and set here.
            /// </summary>
            static Default()
            {
                windowLocation = new Point(300, 300);
                windowSize = new Size(800, 600);
            }
        }

        private Point windowLocation_;
        private Size windowSize_;
        private FormWindowState windowState_;
        private ToolStripConfig[] toolStripConfigList_;
        private int splitterDistanceOfMain_;
        private bool showCrossHairs_;


        public ImageProcessViewConfig()
        {
            windowLocation_ = Default.windowLocation;
            windowSize_ = Default.windowSize;
            windowState_ = Default.windowState;
            // Null means no tool strip layout, and Fix leaves it as it is, so readers must handle
            // null.
            toolStripConfigList_ = null;
            splitterDistanceOfMain_ = Default.splitterDistanceOfMain;
            showCrossHairs_ = Default.showCrossHairs;
        }


        public Point WindowLocation { get => windowLocation_; set => windowLocation_ = value; }       
        public Size WindowSize { get => windowSize_; set => windowSize_ = value; }
        public FormWindowState WindowState { get => windowState_; set => windowState_ = value; }
        public ToolStripConfig[] ToolStripConfigList { get => toolStripConfigList_; set => toolStripConfigList_ = value; }
        public int SplitterDistanceOfMain { get => splitterDistanceOfMain_; set => splitterDistanceOfMain_ = value; }
        public bool ShowCrossHairs { get => showCrossHairs_; set => showCrossHairs_ = value; }

        public void Fix()
        {
            // A negative coordinate on either axis resets the whole location, so (-10, 200)
            // becomes (300, 300); large positive values pass.
            if (windowLocation_.X < 0 || 
                windowLocation_.Y < 0)
            {
                windowLocation_ = Default.windowLocation;
            }

            if (windowSize_.Width <= 0 || 
                windowSize_.Height <= 0)
            {
                windowSize_ = Default.windowSize;
            }

            // An undefined enum value and Minimized both fall back to Normal, while Maximized is
            // kept.
            if (General.IsEnumMember(typeof(FormWindowState), (int)windowState_) == false ||
                windowState_ == FormWindowState.Minimized)
            {
                windowState_ = Default.windowState;
            }

            // Only zero or negative values are replaced; a distance wider than the window passes
            // unchanged.
            if (splitterDistanceOfMain_ <= 0)
            {
                splitterDistanceOfMain_ = Default.splitterDistanceOfMain;
            }
        }
    }
}
