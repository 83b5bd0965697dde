using System;
using System.Linq;

using Caldafen.Image;
using DaldeRex;
using System.Windows.Forms;
using System.Drawing;

namespace Caldafen.ImageProcess
{
  /// <summary>
  /// 二値化のビューを運用する際の環境設定情報を必要な分だけ集約したクラスです。
  /// </summary>
  public class BinarizationViewConfig
  {

    /// <summary>
    /// 初期設定
    /// </summary>
    private abstract class Default
    {

      /// <summary>
      /// ビューのサイズ
      /// </summary>
      public static readonly Size windowSize;

      /// <summary>
      /// ビューの窓の状態
      /// </summary>
      public const FormWindowState windowState = FormWindowState.Normal;

      /// <summary>
      /// ビュー背景色
      /// </summary>
      public static readonly Color backColor;

      /// <summary>
      /// グリッド色
      /// </summary>
      public static readonly Color gridColor;

      /// <summary>
      /// グラフの色
      /// </summary>
      public static readonly Color graphColor;

      /// <summary>
      /// しきい値線の色
      /// </summary>
      public static readonly Color thresholdColor;

      /// <summary>
      /// 目盛りラベルの色
      /// </summary>
      public static readonly Color tickMarkLabelColor;

      /// <summary>
      /// 軸のラベルの色
      /// </summary>
      public static readonly Color axesLabelColor;

      /// <summary>
      /// グラフの不透過度
      /// </summary>
      public const int graphOpacity = 70;

      /// <summary>
      /// 静的データコンストラクタ
      /// </summary>
      static Default()
      {
        // Size and Color are structs, which cannot be const, so these defaults are static readonly
        // and set here once before first use.
        Size windowSize = new Size(800, 600);
        Default.windowSize = windowSize;

        backColor = Color.Black;

        gridColor = Color.Gold;

        graphColor = Color.Lime;

        thresholdColor = Color.OrangeRed;

        tickMarkLabelColor = Color.AntiqueWhite;

        axesLabelColor = Color.Yellow;
      }

    }

    /// <summary>
    /// ビューのサイズ
    /// </summary>
    private Size windowSize_;

    /// <summary>
    /// ビューの窓の状態
    /// </summary>
    private FormWindowState windowState_;

    /// <summary>
    /// 補助ツールパレットの配置情報
    /// </summary>
    private ToolStripConfig[] toolStripConfigList_;

    /// <summary>
    /// 背景色
    /// </summary>
    private int backColor_;

    /// <summary>
    /// グリッド色
    /// </summary>
    private int gridColor_;

    /// <summary>
    /// グラフの色
    /// </summary>
    private int graphColor_;

    /// <summary>
    /// しきい値線の色
    /// </summary>
    private int thresholdColor_;

    /// <summary>
    /// 目盛りラベルの色
    /// </summary>
    private int tickMarkLabelColor_;

    /// <summary>
    /// 軸のラベルの色
    /// </summary>
    private int axesLabelColor_;

    /// <summary>
    /// グラフの不透過度
    /// </summary>
    private int graphOpacity_;

    /// <summary>
    /// オブジェクトを初期設定値で初期化して、インスタンスを作成します。初期化されるのは、次の通りです。
    /// </summary>
    /// <remarks>
    /// プロパティ:WindowSize  = (800, 600)
    /// プロパティ:WindowState = FormWindowState.Normal
    /// プロパティ:ToolStripConfigList = null
    /// </remarks>
    /// <example>
    /// <code>
    /// using Caldafen.ImageProcess;
    /// using Caldafen.Image;
    ///
    /// // 格納先インスタンスの確保
    /// BinarizationViewConfig config = new BinarizationViewConfig();
    /// </code>
    /// </example>
    public BinarizationViewConfig()
    {
      // Colors are kept as ARGB ints from Color.ToArgb, and Color.FromArgb turns them back.
      // ToolStripConfigList starts as null, so readers must handle null.
      windowSize_ = Default.windowSize;

      windowState_ = Default.windowState;

      toolStripConfigList_ = null;

      backColor_ = Default.backColor.ToArgb();

      gridColor_ = Default.gridColor.ToArgb();

      graphColor_ = Default.graphColor.ToArgb();

      tickMarkLabelColor_ = Default.tickMarkLabelColor.ToArgb();

      thresholdColor_ = Default.thresholdColor.ToArgb();

      axesLabelColor_ = Default.axesLabelColor.ToArgb();

      // Fix falls back to this same value of 70 when the opacity is out of range.
      graphOpacity_ = Default.graphOpacity;
    }

    /// <summary>
    /// ビューのサイズを取得、設定します。
    /// </summary>
    /// <example>
    /// <code>
    /// using Caldafen.ImageProcess;
    /// using System.Drawing;
    ///
    /// // 格納先インスタンスの確保
    /// BinarizationViewConfig config = new BinarizationViewConfig();
    /// 
    /// // ビューのサイズを変更する
    /// config.WindowSize = new Size(640, 480);
    /// </code>
    /// </example>
    public Size WindowSize
    {
      get
      {
        return windowSize_;
      }
      set
      {
        // Accepted unchecked. Fix replaces a size that has a zero or negative side.
        windowSize_ = value;
      }
    }

    /// <summary>
    /// ビューの窓の状態を取得、設定します。
    /// </summary>
    /// <example>
    /// <code>
    /// using Caldafen.ImageProcess;
    /// using System.Windows.Forms;
    ///
    /// // 格納先インスタンスの確保
    /// BinarizationViewConfig config = new BinarizationViewConfig();
    /// 
    /// // ビューの窓の状態を変更する
    /// config.WindowState = FormWindowState.Maximized;
    /// </code>
    /// </example>
    public FormWindowState WindowState
    {
      get
      {
        return windowState_;
      }
      set
      {
        // Any value is accepted, including undefined ones cast from an int; Fix resets those and
        // Minimized.
        windowState_ = value;
      }
    }

    /// <summary>
    /// 補助ツールパレットの配置情報を取得、設定します。
    /// </summary>
    /// <example>
    /// <code>
    /// using Caldafen.ImageProcess;
    /// using DaldeRex;
    ///
    /// // 格納先インスタンスの確保
    /// BinarizationViewConfig config = new BinarizationViewConfig();
    /// 
    /// // 補助ツールパレットの配置情報を初期化する
    /// config.ToolStripConfigList = null;
    /// </code>
    /// </example>
    public ToolStripConfig[] ToolStripConfigList
    {
      get
      {
        return toolStripConfigList_;
      }
      set
      {
        // May be null, as it is after construction.
        toolStripConfigList_ = value;
      }
    }

    /// <summary>
    /// ビューの背景色を取得、設定します。
    /// </summary>
    /// <example>
    /// <code>
    /// using Caldafen.ImageProcess;
    /// using System.Drawing;
    ///
    /// // 格納先インスタンスの確保
    /// BinarizationViewConfig config = new BinarizationViewConfig();
    /// 
    /// // ビュー背景色を変更する
    /// config.BackColor = Color.Black.ToArgb();
    /// </code>
    /// </example>
    public int BackColor
    {
      get
      {
        return backColor_;
      }
      set
      {
        // Any int is stored as ARGB. Fix does not check any of the colors.
        backColor_ = value;
      }
    }

    /// <summary>
    /// ビューのグリッド色を取得、設定します。
    /// </summary>
    /// <example>
    /// <code>
    /// using Caldafen.ImageProcess;
    /// using System.Drawing;
    ///
    /// // 格納先インスタンスの確保
    /// BinarizationViewConfig config = new BinarizationViewConfig();
    /// 
    /// // ビューのグリッド色を変更する
    /// config.GridColor = Color.BurlyWood.ToArgb();
    /// </code>
    /// </example>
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

    /// <summary>
    /// グラフの色を取得、設定します。
    /// </summary>
    /// <example>
    /// <code>
    /// using Caldafen.ImageProcess;
    /// using System.Drawing;
    ///
    /// // 格納先インスタンスの確保
    /// BinarizationViewConfig config = new BinarizationViewConfig();
    /// 
    /// // グラフの色を変更する
    /// config.GraphColor = Color.Coral.ToArgb();
    /// </code>
    /// </example>
    public int GraphColor
    {
      get
      {
        return graphColor_;
      }
      set
      {
        graphColor_ = value;
      }
    }

    /// <summary>
    /// しきい値線の色を取得、設定します。
    /// </summary>
    /// <example>
    /// <code>
    /// using Caldafen.ImageProcess;
    /// using System.Drawing;
    ///
    /// // 格納先インスタンスの確保
    /// BinarizationViewConfig config = new BinarizationViewConfig();
    /// 
    /// // しきい値線の色を変更する
    /// config.ThresholdColor = Color.SpringGreen.ToArgb();
    /// </code>
    /// </example>
    public int ThresholdColor
    {
      get
      {
        return thresholdColor_;
      }
      set
      {
        thresholdColor_ = value;
      }
    }

    /// <summary>
    /// 目盛りラベルの色を取得、設定します。
    /// </summary>
    /// <example>
    /// <code>
    /// using Caldafen.ImageProcess;
    /// using System.Drawing;
    ///
    /// // 格納先インスタンスの確保
    /// BinarizationViewConfig config = new BinarizationViewConfig();
    /// 
    /// // 目盛りラベルの色を変更する
    /// config.TickMarkLabelColor = Color.Beige.ToArgb();
    /// </code>
    /// </example>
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

    /// <summary>
    /// 軸ラベルの色を取得、設定します。
    /// </summary>
    /// <example>
    /// <code>
    /// using Caldafen.ImageProcess;
    /// using System.Drawing;
    ///
    /// // 格納先インスタンスの確保
    /// BinarizationViewConfig config = new BinarizationViewConfig();
    /// 
    /// // 軸ラベルの色を変更する
    /// config.AxesLabelColor = Color.Peru.ToArgb();
    /// </code>
    /// </example>
    public int AxesLabelColor
    {
      get
      {
        return axesLabelColor_;
      }
      set
      {
        axesLabelColor_ = value;
      }
    }

    /// <summary>
    /// グラフの不透過度を取得、設定します。
    /// </summary>
    /// <example>
    /// <code>
    /// using Caldafen.ImageProcess;
    ///
    /// // 格納先インスタンスの確保
    /// BinarizationViewConfig config = new BinarizationViewConfig();
    /// 
    /// // グラフの不透過度を変更する
    /// config.GraphOpacity = 0;
    /// </code>
    /// </example>
    public int GraphOpacity
    {
      get
      {
        return graphOpacity_;
      }
      set
      {
        // Not range-checked here. Fix resets values outside GraphOpacitySetup.graphOpacityRange to
        // 70.
        graphOpacity_ = value;
      }
    }

    /// <summary>
    /// オブジェクトの内容を検証し、規定された値と異なるものは規定値に強制変更します。
    /// </summary>
    /// <example>
    /// <code>
    /// using Caldafen.ImageProcess;
    ///
    /// // 格納先インスタンスの確保
    /// BinarizationViewConfig config = new BinarizationViewConfig();
    /// 
    /// // 内容を検証し変更する
    /// config.Fix();
    /// </code>
    /// </example>
    public void Fix()
    {
      // If either side is not positive, both are replaced by the default, e.g. (640, 0) becomes
      // (800, 600).
      if (windowSize_.Width <= 0 || windowSize_.Height <= 0)
      {
        windowSize_ = Default.windowSize;
      }

      // A cast int can hold a FormWindowState that is no defined member, so membership is checked.
      // Minimized is also reset to Normal.
      if (!Common.General.IsEnumMember(typeof(FormWindowState), (int)windowState_) ||
        windowState_ == FormWindowState.Minimized)
      {
        windowState_ = Default.windowState;
      }

      {
        // Only the opacity is checked here; colors and ToolStripConfigList are left as they are.
        Range graphOpacityRange = GraphOpacitySetup.graphOpacityRange;
        if (!graphOpacityRange.Contains(graphOpacity_))
        {
          graphOpacity_ = Default.graphOpacity;
        }
      }
    }

  }
}
