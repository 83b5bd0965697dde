/*
 * Holds the default placement of the main menu: the static constructor builds a ToolStripConfig
 * docked on the top panel at (0, 0), and the private constructor keeps the class from being
 * instantiated.
 */
using System.Drawing;
using DaldeRex;

namespace Caldafen.SignalProcess
{
    public partial class WaveAnalysis
    {
        /// <summary>
        /// デフォルト値
        /// </summary>
        private abstract class PrivateDefault
        {
            static PrivateDefault()
            {
                Point location = new Point(0, 0);
                WaveAnalysis.PrivateDefault.mnuMainMenuConfig = new ToolStripConfig(ToolStripDockingPanel.top, location);
            }

            private PrivateDefault() { }

            /// <summary>
            /// メインメニューの配置
            /// </summary>
            public static readonly ToolStripConfig mnuMainMenuConfig;
        }
    }
}
