/*
 * Restores and saves the wave analysis window's layout through an XML settings file beside the
 * executable, keeps the controls of the measurement and drive-wave tabs sized to their containers,
 * and paints the two graphs and two time bars from bitmaps that the Make methods prepare before
 * each draw. HandleCreatedHandler runs before WaveAnalysis_Load and replaces config with the
 * loaded file. Load then applies it to location, window state and splitters, and refreshes the AOI
 * and channel views. WaveAnalysis_FormClosing copies the same values back and writes the file. The
 * graph Layout handlers store a new plot area in measInfo or driveWaveInfo and then invalidate, so
 * Paint redraws at the new size.
 */
using Microsoft.VisualBasic;
using DaldeRex;
using Caldafen.Image;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace Caldafen.SignalProcess
{
    /// <summary>
    /// 波形解析フォーム
    /// </summary>
    public partial class WaveAnalysis : DaldeRex.HelpfulForm
    {
        #region コントロール
        private System.Windows.Forms.ToolStripContainer cntMain;
        private System.Windows.Forms.StatusStrip stsStatusBar;
        private System.Windows.Forms.MenuStrip mnuMainMenu;
        private System.Windows.Forms.ToolStripMenuItem itmFile;
        private System.Windows.Forms.ToolTip tipWaveAnalysis;
        /// <summary>
        /// Its Deselecting handler copies the splitter positions of the tab being left onto the
        /// other tab's containers, so both tabs show the same split.
        /// </summary>
        private System.Windows.Forms.TabControl tabWaveAnalysis;
        private System.Windows.Forms.TabPage tpgMeas;
        private System.Windows.Forms.TabPage tpgDriveWave;
        private System.Windows.Forms.ToolStripMenuItem itmSaveAsImageFile;
        private System.Windows.Forms.ToolStripSeparator sepSaveAsCsvFile;
        private System.Windows.Forms.ToolStripMenuItem itmSaveAsCsvFile;
        private System.Windows.Forms.ToolStripMenuItem itmPageSetup;
        private System.Windows.Forms.ToolStripMenuItem itmPrintPreview;
        private System.Windows.Forms.ToolStripMenuItem itmPrint;
        private System.Windows.Forms.ToolStripSeparator sepPrint;
        private System.Windows.Forms.ToolStripMenuItem itmExit;
        /// <summary>
        /// The SplitterDistance of this container is written to config on closing and restored on
        /// load. splDriveWave only gets its value by copying from this one on a tab switch.
        /// </summary>
        private System.Windows.Forms.SplitContainer splMeas;
        /// <summary>
        /// Resized on every layout pass of splMeas.Panel1 so that it fills the panel's width and
        /// all the height below its own Top.
        /// </summary>
        private System.Windows.Forms.TabControl tabMeas;
        private System.Windows.Forms.TabPage tpgMeasVertical;
        private System.Windows.Forms.TrackBar trkMeasVScale;
        private System.Windows.Forms.Button btnMeasVScaleApplyAll;
        private System.Windows.Forms.TabPage tpgMeasHorizontal;
        private System.Windows.Forms.CheckBox chkMeasShowHCursor;
        private System.Windows.Forms.NumericUpDown numMeasRightCursor;
        private System.Windows.Forms.NumericUpDown numMeasLeftCursor;
        /// <summary>
        /// Its splitter position is never persisted itself; it takes the value of splMeas when the
        /// user leaves the measurement tab.
        /// </summary>
        private System.Windows.Forms.SplitContainer splDriveWave;
        private System.Windows.Forms.TabControl tabDriveWave;
        private System.Windows.Forms.TabPage tpgDriveWaveVertical;
        private System.Windows.Forms.TabPage tpgDriveWaveHorizontal;
        private System.Windows.Forms.TabPage tpgDriveWaveLink;
        private System.Windows.Forms.Label lblLinkAoi4;
        private System.Windows.Forms.Label lblLinkAoi3;
        private System.Windows.Forms.Label lblLinkAoi2;
        /// <summary>
        /// The four link combo boxes are kept at one shared width. Their SelectedIndex values are
        /// restored from config.DriveWaveLinkList in WaveAnalysis_Load.
        /// </summary>
        private System.Windows.Forms.ComboBox cmbLinkAoi4;
        private System.Windows.Forms.ComboBox cmbLinkAoi3;
        private System.Windows.Forms.ComboBox cmbLinkAoi2;
        private System.Windows.Forms.ComboBox cmbLinkAoi1;
        private System.Windows.Forms.Label lblLinkAoi1;
        private System.Windows.Forms.GroupBox grpAoiSelect;
        private System.Windows.Forms.RadioButton rdoAoi4;
        private System.Windows.Forms.RadioButton rdoAoi1;
        private System.Windows.Forms.RadioButton rdoAoi3;
        private System.Windows.Forms.RadioButton rdoAoi2;
        private System.Windows.Forms.GroupBox grpChSelect;
        private System.Windows.Forms.RadioButton rdoCh4;
        private System.Windows.Forms.RadioButton rdoCh1;
        private System.Windows.Forms.RadioButton rdoCh3;
        private System.Windows.Forms.RadioButton rdoCh2;
        private System.Windows.Forms.GroupBox grpMeasHCursor;
        private System.Windows.Forms.Label lblMeasRightCursor;
        private System.Windows.Forms.Label lblMeasLeftCursor;
        private System.Windows.Forms.GroupBox grpMeasVScale;
        private System.Windows.Forms.GroupBox grpMeasVCursor;
        private System.Windows.Forms.Label lblMeasLowerCursor;
        private System.Windows.Forms.Label lblMeasUpperCursor;
        private System.Windows.Forms.CheckBox chkMeasShowVCursor;
        private System.Windows.Forms.NumericUpDown numMeasLowerCursor;
        private System.Windows.Forms.NumericUpDown numMeasUpperCursor;
        private System.Windows.Forms.GroupBox grpDriveWaveVScale;
        private System.Windows.Forms.Button btnDriveWaveVScaleApplyAll;
        private System.Windows.Forms.TrackBar trkDriveWaveVScale;
        private System.Windows.Forms.GroupBox grpDriveWaveHCursor;
        private System.Windows.Forms.Label lblDriveWaveRightCursor;
        private System.Windows.Forms.Label lblDriveWaveLeftCursor;
        private System.Windows.Forms.CheckBox chkDriveWaveShowHCursor;
        private System.Windows.Forms.NumericUpDown numDriveWaveRightCursor;
        private System.Windows.Forms.NumericUpDown numDriveWaveLeftCursor;
        private System.Windows.Forms.GroupBox grpDriveWaveVCursor;
        private System.Windows.Forms.Label lblDriveWaveLowerCursor;
        private System.Windows.Forms.Label lblDriveWaveUpperCursor;
        private System.Windows.Forms.CheckBox chkDriveWaveShowVCursor;
        private System.Windows.Forms.NumericUpDown numDriveWaveLowerCursor;
        /// <summary>
        /// Painted by drawing measBitmap unscaled at the origin. Its Layout handler refreshes
        /// measInfo.GraphArea before each repaint.
        /// </summary>
        private System.Windows.Forms.PictureBox picMeasGraph;
        private System.Windows.Forms.PictureBox picDriveWaveGraph;
        /// <summary>
        /// Like splMeas, its splitter position is persisted. The drive-wave counterpart copies it
        /// on a tab switch.
        /// </summary>
        private System.Windows.Forms.SplitContainer splMeasGraph;
        private System.Windows.Forms.SplitContainer splDriveWaveGraph;
        /// <summary>
        /// Sized to leave a strip at the bottom of splMeasGraph.Panel2 as tall as btnMeasStretch,
        /// where the start/end time boxes and the stretch button sit.
        /// </summary>
        private System.Windows.Forms.PictureBox picMeasTimeBar;
        private System.Windows.Forms.NumericUpDown numMeasEndTime;
        private System.Windows.Forms.NumericUpDown numMeasStartTime;
        private System.Windows.Forms.PictureBox picDriveWaveTimeBar;
        private System.Windows.Forms.NumericUpDown numDriveWaveEndTime;
        private System.Windows.Forms.NumericUpDown numDriveWaveStartTime;
        private System.Windows.Forms.GroupBox grpLoadWaveFile;
        private System.Windows.Forms.CheckBox chkCh4;
        private System.Windows.Forms.CheckBox chkCh3;
        private System.Windows.Forms.CheckBox chkCh2;
        private System.Windows.Forms.CheckBox chkCh1;
        private System.Windows.Forms.ContextMenuStrip mnuAoiVisible;
        private System.Windows.Forms.ToolStripMenuItem itmAoiShow;
        private System.Windows.Forms.ContextMenuStrip mnuChVisible;
        private System.Windows.Forms.ToolStripMenuItem itmAoiHide;
        private System.Windows.Forms.ToolStripMenuItem itmChShow;
        private System.Windows.Forms.ToolStripMenuItem itmChHide;
        private System.Windows.Forms.GroupBox grpMeasHScale;
        private System.Windows.Forms.Button btnSamplingSetup;
        private System.Windows.Forms.RadioButton rdoMeasFolding;
        private System.Windows.Forms.RadioButton rdoMeasFullScale;
        private System.Windows.Forms.GroupBox grpMeasAlign;
        private System.Windows.Forms.Button btnMeasPp;
        private System.Windows.Forms.GroupBox grpDriveWaveAlign;
        private System.Windows.Forms.Button btnDriveWavePp;
        private System.Windows.Forms.Button btnMeasAlignTile;
        private System.Windows.Forms.Button btnMeasAlignCenter;
        private System.Windows.Forms.Button btnDriveWaveAlignTile;
        private System.Windows.Forms.Button btnDriveWaveAlignCenter;
        private System.Windows.Forms.ToolStripMenuItem itmAoiHideRests;
        private System.Windows.Forms.ToolStripMenuItem itmChHideRests;
        private System.Windows.Forms.Button btnMeasStretch;
        private System.Windows.Forms.Button btnDriveWaveStretch;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem itmBackColor;
        private System.Windows.Forms.ToolStripMenuItem itmGridColor;
        private System.Windows.Forms.ToolStripMenuItem itmTickMarkLabelColor;
        private System.Windows.Forms.ToolStripMenuItem itmHCursorColor;
        private System.Windows.Forms.ToolStripSeparator sepHCursorColor;
        private System.Windows.Forms.ToolStripMenuItem itmGraphOpacity;
        private System.Windows.Forms.ToolStripMenuItem itmAoiColorSetup;
        private System.Windows.Forms.ToolStripMenuItem itmEdit;
        private System.Windows.Forms.ToolStripMenuItem itmCopy;
        /// <summary>
        /// Top strip of the measurement tab. Its height is kept as designed, and splMeas is sized
        /// to fill the space below it.
        /// </summary>
        private System.Windows.Forms.Panel pnlMeasurement;
        /// <summary>
        /// Enabled in WaveAnalysis_Load only when the measurement has at least
        /// minimumDataLengthForWaveSmoothing samples per period.
        /// </summary>
        private System.Windows.Forms.Button btnSmoothSystemSetup;
        private System.Windows.Forms.CheckBox chkSystem;
        private System.Windows.Forms.CheckBox chkAmpAndPhase;
        private System.Windows.Forms.CheckBox chkRaw;
        /// <summary>
        /// Sized in tpgDriveWaveVertical_Layout by copying the width of numDriveWaveLowerCursor,
        /// the reverse of the measurement tab, where the upper box sets the width.
        /// </summary>
        private System.Windows.Forms.NumericUpDown numDriveWaveUpperCursor;
        private System.ComponentModel.IContainer components;
        #endregion

        /// <summary>並列化タスク数</summary>
        private static readonly int parallelTaskCount = DaldeRex.General.PhysicalCoreCount;

        /// <summary>
        /// 対象の入力波形の連続量がスレッショルドを超えた時にスレッショルド付近の波形が応答を開始したとみなす領域の 1 辺当たりの割合
        /// </summary>
        private const double responseZoneOfThresholds = 0.2;

        /// <summary>
        /// 等高線描画のために必要な最低標本点数
        /// </summary>
        private static readonly int minimumSamplingPoints = 4;

        /// <summary>
        /// グラフ上矢印サイズ
        /// </summary>
        private static readonly Size arrowSize = new Size(10, 10);

        /// <summary>
        /// 縦分割数
        /// </summary>
        private const int verticalDivisions = 8;

        /// <summary>解析点数</summary>
        private static readonly int aoiCount = 4;

        /// <summary>浮動小数点数の出力形式</summary>
        private const string num9Format = "g9";

        /// <summary>浮動小数点数の出力形式</summary>
        private const string num5Format = "g5";

        /// <summary>10.0</summary>
        private const double ten = 10.0;

        /// <summary>待避座標値の数</summary>
        private const int divisionListCount = 12;

        /// <summary> 倍率に respondZoneRatio を乗じる値が 1pix 以上であれば justDiv は ratio</summary>
        private const int justDivisionIndex = 3;

        /// <summary>時間単位の書式化指示子</summary>
        private const string timeUnitFormat = " [{0:s}]";
        
        /// <summary>縦倍率の書式化指示子</summary>
        private const string vDivFormat = "V Div: {0:g9}";

        /// <summary>平均値の書式化指示子</summary>
        private const string averageFormat = "Avg: {0:g5}";

        /// <summary>縦座標値アップカーソルの書式化指示子</summary>
        private const string vUpperFormat = "Up: {0:g5}";

        /// <summary>縦座標値ダウンカーソルの書式化指示子</summary>
        private const string vLowerFormat = "Lo: {0:g5}";

        /// <summary>横座標値カーソル左右の書式化指示子</summary>
        private const string hLeftAndRightFormat = "L: {0:g9} R: {1:g9}";
        
        /// <summary>振幅値と位相値の書式化指示子</summary>
        private const string ampAndPhaseFormat = "A: {0:g5} P: {1:g3}";

        /// <summary>設定ファイル名</summary>
        private const string configFileName = "WaveAnalysisConfig.xml";

        /// <summary>
        /// CSV 波形ファイルを読み込む時のファイルダイアログのフィルター
        /// </summary>
        private const string fileDialogFilterForLoadCsvFileOfWaveform = "CSV (*.csv)|*.csv";

        /// <summary>
        /// CSV ではコンマ(",")で区切るので
        /// </summary>
        private const string comma = ",";

        /// <summary>
        /// 波形平滑化で使用する最小データ長
        /// </summary>
        private const int minimumDataLengthForWaveSmoothing = 10;

        /// <summary>
        /// 測定波形列名
        /// </summary>
        private static readonly string[] columnHeadersOfMeasWaves = new string[]
        {
            "T",
            "AOI1",
            "AOI2",
            "AOI3",
            "AOI4",
            "AOI1 (System)",
            "AOI2 (System)",
            "AOI3 (System)",
            "AOI4 (System)"
        };

        /// <summary>
        /// 駆動波形列名
        /// </summary>
        private static readonly string[] columnHeadersOfDriveWaves = new string[]
        {
            "CH1 T",
            "CH1",
            "CH2 T",
            "CH2",
            "CH3 T",
            "CH3",
            "CH4 T",
            "CH4"
        };

        #region キャッシュ

        /// <summary>
        /// 測定波形グラフビットマップ
        /// </summary>
        private Bitmap measBitmap = null;

        /// <summary>
        /// 測定波形グラフの大きさ
        /// </summary>
        private Size measSize = new Size(0, 0);

        /// <summary>
        /// 駆動波形グラフビットマップ
        /// </summary>
        private Bitmap bitmapOfDriveWave = null;

        /// <summary>
        /// 駆動波形グラフの大きさ
        /// </summary>
        private Size sizeOfDriveWave = new Size(0, 0);

        /// <summary>
        /// 測定波形時間バービットマップ
        /// </summary>
        private Bitmap bitmapOfMeasTimeBar = null;

        /// <summary>
        /// 測定波形時間バーの大きさ
        /// </summary>
        private Size sizeOfMeasTimeBar = new Size(0, 0);

        /// <summary>
        /// 駆動波形時間バービットマップ
        /// </summary>
        private Bitmap bitmapOfDriveWaveTimeBar = null;

        /// <summary>
        /// 駆動波形時間バーの大きさ
        /// </summary>
        private Size sizeOfDriveWaveTimeBar = new Size(0, 0);

        /// <summary>
        /// 表示更新中は true
        /// </summary>
        private bool onlyViewUpdate = false;

        /// <summary>
        /// Ch1, Ch2 の振幅値
        /// </summary>
        private double[] amps_ = new double[2];

        /// <summary>
        /// Ch1, Ch2 の位相値
        /// </summary>
        private double[] phases_ = new double[2];
        #endregion

        #region グラフへの関係アクセスの入り口
        /// <summary>
        /// 測定波形グラフ情報
        /// </summary>
        private GraphInfo measInfo = null;

        /// <summary>
        /// 駆動波形グラフ情報
        /// </summary>
        private GraphInfo driveWaveInfo = null;
        #endregion

        #region マウスがグラフどの領域によって実行する編集の内容が異なる
        
        /// <summary>
        /// マウスがグラフどの領域にあるのか
        /// </summary>
        private MouseArea mouseArea = MouseArea.none;

        /// <summary>
        /// true なら左カーソルをマウスで移動中
        /// </summary>
        private bool isLeftCursorChanging = false;

        /// <summary>
        /// true なら下カーソルをマウスで移動中
        /// </summary>
        private bool isLowerCursorChanging = false;
        #endregion

        #region AOI リストと Link ウインドウリストと描画状態
        /// <summary>解析点選択ラジオボタン Aoi1 用 aoiButtons(0), Aoi2 用 aoiButtons(1), ...</summary>
        private RadioButton[] aoiButtons = null;

        /// <summary>波形表示チャンネルを選択するラジオボタン Ch1 用 chButtons(0), Ch2 用 chButtons(1), ...</summary>
        private RadioButton[] chButtons = null;

        /// <summary>測定解析点に対して駆動解析点が 1 対多 LinkAoi2(0) (LinkAoi3(0) LinkAoi4(0)) が 1 対 LinkAoi2(1) (LinkAoi3(1), LinkAoi4(1)) 対応する</summary>
        private ComboBox[] linkAois = null;

        /// <summary>ファイル出力対象波形 {Ch1, Ch2} 用 chCsvs(0), {Ch3, Ch4} 用 chCsvs(1), ...</summary>
        private CheckBox[] chCsvs = null;
        #endregion

        /// <summary>
        /// 期待値とそのごくごく近傍のどちらに時間位置カーソルのつまみがあるのか
        /// </summary>
        private ResponseZoneOfTimeBar responseZone = ResponseZoneOfTimeBar.none;

        /// <summary>
        /// 左右どちらかの時刻カーソルをマウスでドラッグしている最中はスレッショルドは変化なし
        /// </summary>
        private DaldeRex.RangeD thresholdsAtMouseDown = new DaldeRex.RangeD();

        /// <summary>
        /// つまみが左右どちらでもグロになく中間にある時にマウスを下げたのならそれもスレッショルドは固定される
        /// </summary>
        private double thresholdAtMouseDown;
        
        /// <summary>
        /// 設定情報
        /// </summary>
        private WaveAnalysisConfig config = new WaveAnalysisConfig();
        
        /// <summary>
        /// システム測定波形のキャッシュ
        /// </summary>
        private double[][] systemWaves;

        /// <summary>
        /// システム測定波形で折り返した領域のみで形成されている波形のキャッシュ
        /// </summary>
        private double[][] foldedSystemWaves;

        /// <summary>
        /// システム測定待避波形キャッシュ
        /// </summary>
        private double[] backupSystemWave;

        /// <summary>
        /// 折り返した領域のみで形成されているシステム測定波形の測定待避シテンキャッシュ
        /// </summary>
        private double[] backupFoldedSystemWave;

        /// <summary>
        /// 波形リスト一括合成のイベント
        /// </summary>
        private MakeCompressedWavesEventHandler OnMakeCompressedWaves;

        /// <summary>
        /// 波形リスト一括合成のイベントを辞めて、波形１本合成にした。
        /// </summary>
        private MakeCompressedWaveEventHandler OnMakeCompressedWave;

        /// <summary>
        /// フォーム読み込み時処理
        /// </summary>
        private void HandleCreatedHandler([System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] EventArgs e)
        {
            // 待避ファイルから前回の状態を再現する。
            config = new WaveAnalysisConfig();
            // config already holds a fresh default instance, so when loading fails with
            // AoException the form simply starts with defaults. Exceptions of any other type are
            // not caught here.
            try
            {
                // The settings path is configFileName joined to the executing directory, the same
                // path that WaveAnalysis_FormClosing saves to, so the file round-trips between
                // sessions.
                var loadedConfig = (WaveAnalysisConfig)(DaldeRex.General.LoadConfig(DaldeRex.General.CombineExecutingPathAndFileName(configFileName), typeof(WaveAnalysisConfig)));
                // Fix is called on the same instance that config now refers to, so whatever it
                // adjusts is seen through config as well.
                config = loadedConfig;
                loadedConfig.Fix();
            }
            // 見つからなければデフォルト値
            catch (DaldeRex.AoException)
            {
            }

            // Only the size is applied this early. Location and WindowState are applied in
            // WaveAnalysis_Load, which runs after the handle has been created.
            Size = config.WindowSize;

            // One entry pairs the main menu with its built-in default layout
            // (PrivateDefault.mnuMainMenuConfig). This list is what gets stored back into config
            // when the form closes.
            ToolStripConfigList = new ToolStripConfig[]
            {
                new ToolStripConfig(WaveAnalysis.PrivateDefault.mnuMainMenuConfig, mnuMainMenu)
            };
            // Hands the saved menu layout list from config to ReplaceConfigList together with the
            // default list built just above, so the menu can come back as the user last left it.
            ToolStripConfig.ReplaceConfigList(this.ToolStripConfigList, config.ToolStripConfigList);
        }

        /// <summary>
        /// フォーム破棄時処理
        /// </summary>
        private void HandleDestroyedHandler([System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] EventArgs e)
        {
        }

        /// <summary>
        /// フォームを前回の状態で表示する
        /// </summary>
        private void WaveAnalysis_Load([System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] EventArgs e)
        {
            // 待避ファイルから前回の状態を再現する。
            Location = config.WindowLocation;
            // Location is set before WindowState, so a window saved as maximized still has its
            // saved position recorded for when it is restored to normal size.
            WindowState = config.WindowState;
            // Only the measurement tab's splitters are restored. The drive-wave tab takes the same
            // positions when the user leaves the measurement tab. A stored distance outside the
            // range the container allows makes the SplitterDistance setter throw.
            splMeas.SplitterDistance = config.SplitterDistanceOfMeas;
            splMeasGraph.SplitterDistance = config.SplitterDistanceOfMeasGraph;
            // Both handlers are called directly, as if the first AOI and first channel buttons had
            // changed, so the views match the current selection before the user does anything.
            // Both pass this form as sender and EventArgs.Empty.
            rdoAoi1_CheckedChanged(this, EventArgs.Empty);
            rdoCh1_CheckedChanged(this, EventArgs.Empty);

            // Smoothing needs at least minimumDataLengthForWaveSmoothing (10) samples per period.
            // For example, 8 samples gives false and 10 gives true. measInfo must already be set
            // when Load runs, or this line throws.
            btnSmoothSystemSetup.Enabled = measInfo.GetMeasSamplingConfig().SamplingCountPerPeriod < minimumDataLengthForWaveSmoothing ? false : true;

            // config.DriveWaveLinkList needs at least as many entries as there are link combo
            // boxes. Each value must be -1 or a valid item index of its combo box, or the
            // SelectedIndex setter throws.
            for (int i = 0; i < linkAois.Length; i++)
            {
                // The flag is raised only around this programmatic assignment, matching its
                // meaning of a view-only update. Any change handler that reads onlyViewUpdate can
                // then tell this apart from a user's choice.
                onlyViewUpdate = true;
                linkAois[i].SelectedIndex = config.DriveWaveLinkList[i];
                onlyViewUpdate = false;
            }

            // 波形一覧生成
            MakeSystemWaves();
        }

        /// <summary>
        /// フォームのクローズ時処理
        /// </summary>
        private void WaveAnalysis_FormClosing([System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] FormClosingEventArgs e)
        {
            // These values are copied back in the same form that HandleCreatedHandler and
            // WaveAnalysis_Load read them. Only the measurement splitters are stored, because they
            // are the ones that get restored.
            config.ToolStripConfigList = ToolStripConfigList;
            config.WindowLocation = this.Location;
            config.WindowState = this.WindowState;
            // Size is taken as it is at closing, which for a maximized or minimized window is that
            // state's size, not the normal one.
            config.WindowSize = Size;
            config.SplitterDistanceOfMeas = splMeas.SplitterDistance;
            config.SplitterDistanceOfMeasGraph = splMeasGraph.SplitterDistance;

            // 待避ファイルに設定状態値を書き込む。もし書き込めなければ現在の状態値を捨て去る。(状態値が待避できないことでアプリケーションが機能しなくなるわけではないので)
            try
            {
                // A save that fails with AoException is dropped so closing goes ahead, and the
                // next start falls back to the last good file or to defaults.
                DaldeRex.General.SaveConfig(DaldeRex.General.CombineExecutingPathAndFileName(configFileName), config);
            }
            catch (DaldeRex.AoException)
            {
            }
        }

        /// <summary>
        ///測定波形グラフを描くための再描画要求が発生する。
        /// </summary>
        private void picMeasGraph_Paint(object sender, [System.Runtime.InteropServices.In] PaintEventArgs e)
        {
            // In the designer, and before a handle exists, there is no runtime graph data to draw,
            // so painting is skipped.
            if (DesignMode || !IsHandleCreated)
            {
                return;
            }

            // MakeMeasBitmap is called on every paint with the current control size. The field
            // measBitmap is then drawn, so that call has to leave measBitmap valid for this size.
            var g = e.Graphics;
            var size = picMeasGraph.Size;
            MakeMeasBitmap(size);
            var pos = new Point(0, 0);
            // DrawImageUnscaled at (0, 0) maps one bitmap pixel to one screen pixel. A bitmap
            // smaller than the control leaves the rest of the control unpainted by this call.
            g.DrawImageUnscaled(measBitmap, pos);
        }

        /// <summary>
        /// 駆動波形グラフを描くための再描画要求が発生する。
        /// </summary>
        private void picDriveWaveGraph_Paint([System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] PaintEventArgs e)
        {
            // The same guard as the measurement graph: nothing is drawn in the designer or without
            // a window handle.
            if (DesignMode || !IsHandleCreated)
            {
                return;
            }

            var g = e.Graphics;
            var size = picDriveWaveGraph.Size;
            // MakeDriveWaveBitmap must leave bitmapOfDriveWave matching the current picture box
            // size, because that field is drawn unscaled right after.
            MakeDriveWaveBitmap(size);
            var pos = new Point(0, 0);
            g.DrawImageUnscaled(bitmapOfDriveWave, pos);
        }

        /// <summary>
        /// 測定波形時間バーを描くための再描画要求が発生する。
        /// </summary>
        private void picMeasTimeBar_Paint([System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] PaintEventArgs e)
        {
            // Skipped in the designer and before a handle exists, like the graph paint handlers.
            if (DesignMode || !IsHandleCreated)
            {
                return;
            }

            var g = e.Graphics;
            // For the measurement time bar, the full length of the bar is the upper end of the
            // measurement threshold range, not a wave's time length as on the drive-wave side.
            var thresholds = GetMeasThresholdRange();
            var total = thresholds.Upper;
            var times = GetMeasTimeThresholds();
            // MakeTimeBarBitmap receives the picture box, and afterwards bitmapOfMeasTimeBar is
            // drawn. So it must pick which time-bar cache to fill by the picture box it is given.
            MakeTimeBarBitmap(picMeasTimeBar, total, times);
            var pos = new Point(0, 0);
            g.DrawImageUnscaled(bitmapOfMeasTimeBar, pos);
        }

        /// <summary>
        /// 駆動波形時間バーを描くための再描画要求が発生する。
        /// </summary>
        private void picDriveWaveTimeBar_Paint([System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] PaintEventArgs e)
        {
            // Skipped in the designer and before a handle exists.
            if (DesignMode || !IsHandleCreated)
            {
                return;
            }

            var g = e.Graphics;
            // The full length of the drive-wave time bar is the time length of the wave of the
            // channel currently selected by GetSelectedCh. Switching channels therefore changes
            // the bar's scale.
            var total = driveWaveInfo.get_WaveTimeLengthList(GetSelectedCh());
            var times = GetDriveWaveTimeThresholds();
            // The drive-wave picture box is passed here, so the bitmap produced is the one stored
            // in bitmapOfDriveWaveTimeBar, which is drawn next.
            MakeTimeBarBitmap(picDriveWaveTimeBar, total, times);
            var pos = new Point(0, 0);
            g.DrawImageUnscaled(bitmapOfDriveWaveTimeBar, pos);
        }

        /// <summary>
        /// メインコンテナの内側の再配置要求が発生する。
        /// </summary>
        private void cntMain_ContentPanel_Layout(object sender, [System.Runtime.InteropServices.In] LayoutEventArgs e)
        {
        }
        #region タブ
        /// <summary>
        /// 測定タブの再配置要求が発生する
        /// </summary>
        private void tpgMeas_Layout(object sender, [System.Runtime.InteropServices.In] LayoutEventArgs e)
        {
            // The tab's own Margin is used as the inner gap. pnlMeasurement and splMeas get the
            // width left after the right and left margins. splMeas gets the height left after
            // pnlMeasurement, the top margin and the bottom margin.
            Size clientSize = tpgMeas.ClientSize;
            Padding margin = tpgMeas.Margin;
            Padding margin2 = tpgMeas.Margin;
            int width = clientSize.Width - margin.Right - margin2.Left;
            pnlMeasurement.Width = width;
            splMeas.Width = width;
            Size clientSize2 = tpgMeas.ClientSize;
            Padding margin3 = tpgMeas.Margin;
            Padding margin4 = tpgMeas.Margin;
            // Example: with a client size of 800x600, all margins 3 and a panel height of 40, the
            // width is 800-3-3=794 and splMeas's height is 600-40-3-3=554. Positions are not
            // touched here; pnlMeasurement stays on top and splMeas below it.
            int heightBelowTop = clientSize2.Height - pnlMeasurement.Height - margin3.Top;
            splMeas.Height = heightBelowTop - margin4.Bottom;
        }

        /// <summary>
        /// 測定タブの左側の再配置要求が発生する
        /// </summary>
        private void splMeas_Panel1_Layout([System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] LayoutEventArgs e)
        {
            // Lays out the left pane as a two-column grid of AOI radio buttons above a tab control
            // that fills the rest of the pane.
            var width = splMeas.Panel1.Width;
            var height = splMeas.Panel1.Height;

            // 波形情報
            var graphBoxWidth = width - grpAoiSelect.Left * 2;
            // The group keeps equal insets on both sides by taking its own Left off twice.
            // Example: a pane 300 wide with grpAoiSelect.Left 6 gives 288.
            grpAoiSelect.Width = graphBoxWidth;
            // Each radio button gets half of the group's inner width, using rdoAoi1.Left as the
            // inset. Example: (288-2*8)/2=136, so rdoAoi2 starts at 8+136=144. Integer division
            // can leave a pixel unused.
            var radioWidth = (graphBoxWidth - rdoAoi1.Left * 2) / 2;
            rdoAoi1.Width = radioWidth;
            rdoAoi2.Width = radioWidth;
            rdoAoi3.Width = radioWidth;
            rdoAoi4.Width = radioWidth;
            // Only the right-hand column moves. rdoAoi1 and rdoAoi3 keep their designed Left, and
            // rdoAoi2 and rdoAoi4 go one column width to the right of them.
            rdoAoi2.Left = rdoAoi1.Left + radioWidth;
            rdoAoi4.Left = rdoAoi3.Left + radioWidth;

            // 測定操作タブ
            tabMeas.Width = width;
            // The operation tab takes all height below its designed Top, so raising the AOI
            // group's height needs that Top to move as well.
            tabMeas.Height = height - tabMeas.Top;
        }
        #region 測定タブ
        /// <summary>
        /// 測定_垂直操作タブの再配置要求が発生する
        /// </summary>
        private void tpgMeasVertical_Layout([System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] LayoutEventArgs e)
        {
            // The three groups share one width with equal insets taken from grpMeasAlign.Left. The
            // controls inside are split into half-width pairs.
            var width = tpgMeasVertical.Width - grpMeasAlign.Left * 2;
            grpMeasAlign.Width = width;
            grpMeasVScale.Width = width;
            grpMeasVCursor.Width = width;
            // Example: width 280 with btnMeasAlignCenter.Left 6 gives a group width of 268 and
            // halves of 134. The tile button then starts at 6+134=140, and the track bar sits the
            // same way beside the apply-all button.
            var alignButtonGroupWidth = width - btnMeasAlignCenter.Left * 2;
            var alignButtonHalfWidth = alignButtonGroupWidth / 2;
            btnMeasAlignCenter.Width = alignButtonHalfWidth;
            btnMeasAlignTile.Width = alignButtonHalfWidth;
            btnMeasAlignTile.Left = btnMeasAlignCenter.Left + alignButtonHalfWidth;
            btnMeasVScaleApplyAll.Width = alignButtonHalfWidth;
            trkMeasVScale.Width = alignButtonHalfWidth;
            trkMeasVScale.Left = btnMeasVScaleApplyAll.Left + alignButtonHalfWidth;
            chkMeasShowVCursor.Width = alignButtonGroupWidth;
            // The cursor boxes and the peak-to-peak button stretch from their designed Left to the
            // right edge of the show-cursor check box, so all of them end at the same x.
            numMeasUpperCursor.Width = chkMeasShowVCursor.Right - numMeasUpperCursor.Left;
            numMeasLowerCursor.Width = numMeasUpperCursor.Width;
            btnMeasPp.Width = chkMeasShowVCursor.Right - btnMeasPp.Left;
        }

        /// <summary>
        /// 測定_水平操作タブの再配置要求が発生する
        /// </summary>
        private void tpgMeasHorizontal_Layout([System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] LayoutEventArgs e)
        {
            // Same scheme as the vertical tab: groups use grpMeasHScale.Left as the inset, and the
            // sampling-setup button's Left sets the inner inset.
            var measWidth = tpgMeasHorizontal.Width - grpMeasHScale.Left * 2;
            grpMeasHScale.Width = measWidth;
            grpMeasHCursor.Width = measWidth;
            var smoothButtonGroupWidth = measWidth - btnSamplingSetup.Left * 2;
            var smoothButtonHalfWidth = smoothButtonGroupWidth / 2;
            // The sampling-setup button spans the full inner width, while the folding and
            // full-scale radio buttons share it half and half, with full-scale placed one half to
            // the right.
            btnSamplingSetup.Width = smoothButtonGroupWidth;
            rdoMeasFolding.Width = smoothButtonHalfWidth;
            rdoMeasFullScale.Width = smoothButtonHalfWidth;
            rdoMeasFullScale.Left = rdoMeasFolding.Left + smoothButtonHalfWidth;
            chkMeasShowHCursor.Width = smoothButtonGroupWidth;
            // Both time cursor boxes end at the right edge of the show-cursor check box, and the
            // right cursor box copies the left box's width.
            numMeasLeftCursor.Width = chkMeasShowHCursor.Right - numMeasLeftCursor.Left;
            numMeasRightCursor.Width = numMeasLeftCursor.Width;
        }
        #endregion

        #region 駆動波タブ
        /// <summary>
        /// 駆動波形左側の再配置要求が発生する
        /// </summary>
        private void splDriveWave_Panel1_Layout([System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] LayoutEventArgs e)
        {
            // Mirrors splMeas_Panel1_Layout for the drive-wave pane, with two 2x2 grids: the
            // file-load check boxes and the channel radio buttons.
            var width = splDriveWave.Panel1.Width;
            var height = splDriveWave.Panel1.Height;

            // 波形情報
            var graphBoxWidth = width - grpLoadWaveFile.Left * 2;
            grpLoadWaveFile.Width = graphBoxWidth;
            grpChSelect.Width = graphBoxWidth;
            // Both grids use chkCh1.Left as the inner inset, so the radio buttons get the same
            // column width as the check boxes even though they sit in a different group.
            var chWidth = (graphBoxWidth - chkCh1.Left * 2) / 2;
            chkCh1.Width = chWidth;
            chkCh2.Width = chWidth;
            chkCh3.Width = chWidth;
            chkCh4.Width = chWidth;
            // Only the right column moves, as in the AOI grid. CH1 and CH3 keep their designed
            // Left, and CH2 and CH4 are placed one column width to their right.
            chkCh2.Left = chkCh1.Left + chWidth;
            chkCh4.Left = chkCh3.Left + chWidth;
            rdoCh1.Width = chWidth;
            rdoCh2.Width = chWidth;
            rdoCh3.Width = chWidth;
            rdoCh4.Width = chWidth;
            rdoCh2.Left = rdoCh1.Left + chWidth;
            rdoCh4.Left = rdoCh3.Left + chWidth;

            // 駆動波形操作タブ
            tabDriveWave.Width = width;
            // The drive-wave operation tab fills the pane's remaining height below its designed
            // Top.
            tabDriveWave.Height = height - tabDriveWave.Top;
        }
        #region 駆動波タブ
        /// <summary>
        /// 駆動波形_垂直操作タブの再配置要求が発生する
        /// </summary>
        private void tpgDriveWaveVertical_Layout([System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] LayoutEventArgs e)
        {
            // Same half-width split as tpgMeasVertical_Layout, measured from
            // btnDriveWaveAlignCenter.Left.
            var width = tpgDriveWaveVertical.Width - grpDriveWaveAlign.Left * 2;
            grpDriveWaveAlign.Width = width;
            grpDriveWaveVScale.Width = width;
            grpDriveWaveVCursor.Width = width;
            var alignButtonGroupWidth = width - btnDriveWaveAlignCenter.Left * 2;
            var alignButtonHalfWidth = alignButtonGroupWidth / 2;
            btnDriveWaveAlignCenter.Width = alignButtonHalfWidth;
            btnDriveWaveAlignTile.Width = alignButtonHalfWidth;
            btnDriveWaveAlignTile.Left = btnDriveWaveAlignCenter.Left + alignButtonHalfWidth;
            btnDriveWaveVScaleApplyAll.Width = alignButtonHalfWidth;
            trkDriveWaveVScale.Width = alignButtonHalfWidth;
            trkDriveWaveVScale.Left = btnDriveWaveVScaleApplyAll.Left + alignButtonHalfWidth;
            chkDriveWaveShowVCursor.Width = alignButtonGroupWidth;
            // Here the lower cursor box sets the width and the upper one copies it. Both end at
            // the right edge of the show-cursor check box.
            numDriveWaveLowerCursor.Width = chkDriveWaveShowVCursor.Right - numDriveWaveLowerCursor.Left;
            numDriveWaveUpperCursor.Width = numDriveWaveLowerCursor.Width;
            btnDriveWavePp.Width = chkDriveWaveShowVCursor.Right - btnDriveWavePp.Left;
        }

        /// <summary>
        /// 駆動波形_水平操作タブの再配置要求が発生する
        /// </summary>
        private void tpgDriveWaveHorizontal_Layout([System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] LayoutEventArgs e)
        {
            // This tab only has the time cursor group. The check box spans the inner width, and
            // both cursor boxes end at its right edge.
            var measWidth = tpgDriveWaveHorizontal.Width - grpDriveWaveHCursor.Left * 2;
            grpDriveWaveHCursor.Width = measWidth;
            var buttonWidth = measWidth - chkDriveWaveShowHCursor.Left * 2;
            chkDriveWaveShowHCursor.Width = buttonWidth;
            numDriveWaveLeftCursor.Width = chkDriveWaveShowHCursor.Right - numDriveWaveLeftCursor.Left;
            numDriveWaveRightCursor.Width = numDriveWaveLeftCursor.Width;
        }

        /// <summary>
        /// リンク操作タブの再配置要求が発生する
        /// </summary>
        private void tpgDriveWaveLink_Layout([System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] LayoutEventArgs e)
        {
            // The combo boxes end as far from the tab's right edge as the labels start from its
            // left edge. Example: tab width 250, label Left 6 and combo Left 80 give a width of
            // 164, ending at x=244=250-6. The other three copy this width.
            var width = tpgDriveWaveLink.Width - lblLinkAoi1.Left;
            cmbLinkAoi1.Width = width - cmbLinkAoi1.Left;
            cmbLinkAoi2.Width = cmbLinkAoi1.Width;
            cmbLinkAoi3.Width = cmbLinkAoi1.Width;
            cmbLinkAoi4.Width = cmbLinkAoi1.Width;
        }
        #endregion
        #endregion
        #endregion

        #region SplitContainer
        /// <summary>
        /// 操作タブの選択タブ変更時
        /// </summary>
        private void tabWaveAnalysis_Deselecting([System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] TabControlCancelEventArgs e)
        {
            // Deselecting fires while SelectedTab is still the tab being left, so its splitter
            // positions are copied onto the other tab's containers. The event is never cancelled,
            // so the switch always goes ahead.
            if (object.ReferenceEquals(tabWaveAnalysis.SelectedTab, tpgMeas))
            {
                splDriveWave.SplitterDistance = splMeas.SplitterDistance;
                splDriveWaveGraph.SplitterDistance = splMeasGraph.SplitterDistance;
            }
            else if (object.ReferenceEquals(tabWaveAnalysis.SelectedTab, tpgDriveWave))
            {
                // Copying in this direction keeps changes made on the drive-wave tab. They reach
                // config on closing only through splMeas, after the user leaves the drive-wave
                // tab.
                splMeas.SplitterDistance = splDriveWave.SplitterDistance;
                splMeasGraph.SplitterDistance = splDriveWaveGraph.SplitterDistance;
            }
        }
        #region 測定グラフ
        /// <summary>
        /// 測定波形の右側の再配置要求が発生する
        /// </summary>
        private void splMeasGraph_Panel2_Layout([System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] LayoutEventArgs e)
        {
            // The time bar takes the panel's full width and all its height except a bottom strip
            // as tall as the stretch button. The start/end time boxes and the button sit in that
            // strip.
            var width = splMeasGraph.Panel2.Width;
            var height = splMeasGraph.Panel2.Height;
            picMeasTimeBar.Width = width;
            picMeasTimeBar.Height = height - btnMeasStretch.Height;
            // The time boxes are centred vertically in the strip. Example: button height 23 and
            // box height 20 give a margin of 1. With a bar height of 177, the boxes' Top is 178.
            var numericTopMergin = (btnMeasStretch.Height - numMeasStartTime.Height) / 2;
            var numericTop = picMeasTimeBar.Height + numericTopMergin;
            numMeasStartTime.Top = numericTop;
            numMeasEndTime.Top = numericTop;
            // The start box keeps its designed Left while the end box is right-aligned. The
            // stretch button is centred. Example: width 400 and button width 75 give 200-37=163.
            numMeasEndTime.Left = width - numMeasEndTime.Width;
            var btnLeft = (width / 2) - (btnMeasStretch.Width / 2);
            btnMeasStretch.Left = btnLeft;
            btnMeasStretch.Top = picMeasTimeBar.Height;
        }
        #endregion

        #region 駆動波グラフ
        /// <summary>
        /// 駆動波形の右側の再配置要求が発生する
        /// </summary>
        private void splDriveWaveGraph_Panel2_Layout([System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] LayoutEventArgs e)
        {
            // The same strip layout as the measurement time bar, applied to the drive-wave
            // controls.
            var width = splDriveWaveGraph.Panel2.Width;
            var height = splDriveWaveGraph.Panel2.Height;
            picDriveWaveTimeBar.Width = width;
            picDriveWaveTimeBar.Height = height - btnDriveWaveStretch.Height;
            // The drive-wave time boxes are centred in the strip below the bar the same way as on
            // the measurement side.
            var numericTopMergin = (btnDriveWaveStretch.Height - numDriveWaveStartTime.Height) / 2;
            var numericTop = picDriveWaveTimeBar.Height + numericTopMergin;
            numDriveWaveStartTime.Top = numericTop;
            numDriveWaveEndTime.Top = numericTop;
            // The end time box is right-aligned, and the stretch button is centred horizontally
            // using integer halves of the panel and button widths.
            numDriveWaveEndTime.Left = width - numDriveWaveEndTime.Width;
            var btnLeft = (width / 2) - (btnDriveWaveStretch.Width / 2);
            btnDriveWaveStretch.Left = btnLeft;
            btnDriveWaveStretch.Top = picDriveWaveTimeBar.Height;
        }
        #endregion
        #endregion
        
        /// <summary>
        /// 測定波形グラフの再配置要求が発生する
        /// </summary>
        private void picMeasGraph_Layout([System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] LayoutEventArgs e)
        {
            // GetGraphArea derives the plot area from the picture box size. Storing it in measInfo
            // before invalidating ensures the repaint, and anything else reading measInfo, uses
            // the new area.
            var size = picMeasGraph.Size;
            var area = GetGraphArea(size);
            measInfo.GraphArea = area;
            // Invalidate queues a Paint, which calls MakeMeasBitmap with the new size.
            picMeasGraph.Invalidate();
        }

        /// <summary>
        /// 駆動波形グラフの再配置要求が発生する
        /// </summary>
        private void picDriveWaveGraph_Layout([System.Runtime.InteropServices.In] object sender, [System.Runtime.InteropServices.In] LayoutEventArgs e)
        {
            // The drive-wave graph's plot area is recomputed from its size and stored in
            // driveWaveInfo before the repaint is queued, like the measurement graph.
            var size = picDriveWaveGraph.Size;
            var area = GetGraphArea(size);
            driveWaveInfo.GraphArea = area;
            // The queued Paint calls MakeDriveWaveBitmap with the new picture box size.
            picDriveWaveGraph.Invalidate();
        }
    }
}
