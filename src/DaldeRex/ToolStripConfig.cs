/*
 * Records which docking panel a tool strip sits in and its location there, along with a reference
 * to the live ToolStrip that is kept out of XML serialization. ReplaceConfigList overlays loaded
 * settings onto a list of defaults, position by position, keeping each default's strip. Fix resets
 * an undeclared panel value or negative coordinates. CompareTo orders configs within a panel by
 * row or by column.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Drawing;
using System;
using DaldeRex;

namespace DaldeRex
{
    /// <summary>
    /// ツールストリップ構造体
    /// 
    /// 各ツールストリップがどの位置にあるか格納します
    /// </summary>
    public class ToolStripConfig : IComparable
    {
        /// <summary>
        /// デフォルト
        /// </summary>
        abstract class Default
        {
            /// <summary>
            /// どのドッキング枠にあるのか
            /// 
            /// topは一番上です。
            /// </summary>
            public const ToolStripDockingPanel dockingPanel = ToolStripDockingPanel.top;

            /// <summary>
            /// Set to (0, 0) in the static constructor below. It serves both as the initial
            /// location and as the fallback Fix uses for negative coordinates.
            /// </summary>
            public readonly static Point location;

            static Default()
            {
                Point p;
                p = new Point(0, 0);
                location = p;
            }
        }



        /// <summary>
        /// どのドッキング枠にあるのか
        /// </summary>
        ToolStripDockingPanel dockingPanel_;

        /// <summary>
        /// どのドッキング枠にあるのか
        /// </summary>
        /// <remarks>
        /// 初期値はTop
        /// </remarks>
        public ToolStripDockingPanel DockingPanel
        {
            get
            {
                return dockingPanel_;
            }
            set
            {
                dockingPanel_ = value;
            }
        }


        /// <summary>
        /// ドッキング枠に現れる位置
        /// </summary>
        Point location_;

        /// <summary>
        /// ドッキング枠に現れる位置
        /// </summary>
        /// <returns></returns>
        public Point Location
        {
            get
            {
                return location_;
            }
            set
            {
                location_ = value;
            }
        }

        /// <summary>
        /// どのツールスリップに属しているのか
        /// </summary>
        ToolStrip strip_;

        /// <summary>
        /// どのツールスリップに属しているのか
        /// </summary>
        /// <returns></returns>
        [XmlIgnoreAttribute()]
        public ToolStrip Strip
        {
            // XmlIgnore keeps the control out of serialized output, so a config built by XML
            // deserialization through the parameterless constructor has a null strip until one is
            // supplied.
            get
            {
                return strip_;
            }
            set
            {
                strip_ = value;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="config"></param>
        /// <param name="strip"></param>
        public ToolStripConfig(
            [In]ToolStripConfig config,
            [In]ToolStrip strip)
        {
            // Takes the panel and location from config but the strip from the argument, pairing a
            // stored placement with a given control; a null config throws when its fields are
            // read.
            dockingPanel_ = config.dockingPanel_;
            location_ = config.location_;
            strip_ = strip;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="dockingPanel"></param>
        /// <param name="location"></param>
        /// <param name="strip"></param>
        public ToolStripConfig(
            [In]ToolStripDockingPanel dockingPanel,
            [In]Point location,
            [In]ToolStrip strip)
        {
            dockingPanel_ = dockingPanel;
            location_ = location;
            strip_ = strip;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="dockingPanel"></param>
        /// <param name="location"></param>
        public ToolStripConfig(
            [In]ToolStripDockingPanel dockingPanel,
            [In]Point location)
        {
            dockingPanel_ = dockingPanel;
            location_ = location;
            strip_ = null;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ToolStripConfig()
        {
            dockingPanel_ = Default.dockingPanel;
            location_ = Default.location;
            strip_ = null;
        }

        /// <summary>
        /// General.IsEnumMember checks the integer value against the declared ToolStripDockingPanel
        /// members, and an undeclared value falls back to top.
        /// </summary>
        public void Fix()
        {
            if(!General.IsEnumMember(typeof(ToolStripDockingPanel), (int)dockingPanel_))
            {
                dockingPanel_ = Default.dockingPanel;
            }

            // A negative value in either coordinate resets both to (0, 0).
            if(location_.X < 0 || location_.Y < 0)
            {
                location_ = Default.location;
            }
        }

        /// <summary>
        /// リストの要素をファイル等から読み取った値に置き換えます。
        /// </summary>
        /// <param name="defaultConfigList">既定のリスト</param>
        /// <param name="loadedConfigList">得られた値</param>
        public static void ReplaceConfigList(
            [In]ToolStripConfig[] defaultConfigList,
            [In]ToolStripConfig[] loadedConfigList)
        {
            // A null loaded list leaves the defaults untouched; defaultConfigList itself has its
            // Length read next, so it must not be null.
            if(loadedConfigList != null)
            {
                Int32 n,s, ld,df;

                ld = loadedConfigList.Length;
                df = defaultConfigList.Length;

                // Only the shorter length is walked. With 4 defaults and 2 loaded entries, the
                // first 2 are replaced and the last 2 keep their default values; with 6 loaded
                // entries, the extra 4 are ignored.
                if (df >= ld)
                {
                    s = ld;
                }
                else
                {
                    s = df;
                }

                // s is reused as the loop index, so n carries the count.
                n = s;

                for(s=0;s<n;++s)
                {
                    ToolStrip strip;
                    //現在のstrip
                    strip = defaultConfigList[s].strip_;
                    // The slot receives a new object holding the loaded panel and location plus
                    // the default's strip. The old default object is not modified, so other
                    // references to it still see the default values.
                    defaultConfigList[s] = new ToolStripConfig(loadedConfigList[s], strip);
                }
            }
        }

        /// <summary>
        /// Only this instance's panel chooses the ordering, and the other config's panel is
        /// ignored. obj must be a ToolStripConfig or the cast throws. The result is a coordinate
        /// difference, and its sign gives the order.
        /// </summary>
        public virtual Int32 CompareTo(
            [In]Object obj)
        {
            //比較値
            Int32 c = 0;
            switch (dockingPanel_)
            {
                // Strips on the top and bottom panels sort by row (Y) first, then by X within a
                // row. For example, on top, this at (10, 0) against (5, 0) gives 5, so this one
                // sorts after.
                case ToolStripDockingPanel.top:
                    if (location_.Y == ((ToolStripConfig)obj).Location.Y)
                    {
                        c = location_.X - ((ToolStripConfig)obj).Location.X;
                    }
                    else
                    {
                        c = location_.Y - ((ToolStripConfig)obj).Location.Y;
                    }
                    break;
                // Side strips sort by column (X) first, then by Y within a column.
                case ToolStripDockingPanel.left:
                case ToolStripDockingPanel.right:
                    if (location_.X == ((ToolStripConfig)obj).Location.X)
                    {
                        c = location_.Y - ((ToolStripConfig)obj).Location.Y;
                    }
                    else
                    {
                        c = location_.X - ((ToolStripConfig)obj).Location.X;
                    }
                    break;


                case ToolStripDockingPanel.bottom:
                    if (location_.Y == ((ToolStripConfig)obj).Location.Y)
                    {
                        c = location_.X - ((ToolStripConfig)obj).Location.X;
                    }
                    else
                    {
                        c = location_.Y - ((ToolStripConfig)obj).Location.Y;
                    }
                    break;
                // Any other panel value compares as equal and returns 0.
                default:
                    break;
            }

            return c;
        }
    }
}
