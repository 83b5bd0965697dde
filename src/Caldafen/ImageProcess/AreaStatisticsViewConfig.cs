/*
 * Holds a view's window size, window state and tool strip settings, starting from 800x600, Normal
 * and no tool strip list. Fix brings invalid values back to those defaults.
 */
namespace Caldafen.ImageProcess;

using DaldeRex;
using Caldafen.Image;
using System.Drawing;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;

public class AreaStatisticsViewConfig
{
    private abstract class Default
    {
        public static readonly Size windowSize;
        public const FormWindowState windowState = FormWindowState.Normal;

        static Default()
        {
            var a = new Size(800, 600);
            windowSize = a;
        }
    }

    private Size windowSize_;
    private FormWindowState windowState_;
    private ToolStripConfig[] toolStripConfigList_;

    public Size WindowSize
    {
        get => windowSize_;
        [param: In] set => windowSize_ = value;
    }

    public FormWindowState WindowState
    {
        get => windowState_;
        [param: In] set => windowState_ = value;
    }

    public ToolStripConfig[] ToolStripConfigList
    {
        get => toolStripConfigList_;
        [param: In] set => toolStripConfigList_ = value;
    }

    public AreaStatisticsViewConfig()
    {
        this.windowSize_ = Default.windowSize;
        this.windowState_ = Default.windowState;
        this.toolStripConfigList_ = null;
    }

    /// <summary>
    /// A width or height of zero or less resets the whole size, so 0x600 becomes 800x600. A state
    /// that is not a defined FormWindowState value, or is Minimized, becomes Normal, so the window
    /// is never restored minimized. The tool strip list is not checked.
    /// </summary>
    public void Fix()
    {
        if (windowSize_.Width <= 0 || windowSize_.Height <= 0)
        {
            windowSize_ = Default.windowSize;
        }

        if (General.IsEnumMember(typeof(FormWindowState), (int)windowState_) == false ||
            windowState_ == FormWindowState.Minimized)
        {
            windowState_ = Default.windowState;
        }
    }
}
