/*
 * Implements a Windows Forms user control that builds a 256-entry color table and shows it as a
 * vertical bar between two draggable threshold lines. A combo box picks the base palette and a
 * gamma box reshapes it; limit boxes and threshold boxes sit above and below the bar. Thresholds
 * are kept on the fixed thresholdRange scale, while the limit boxes hold image values.
 * raise_OnColorMapBarChanged converts thresholds into limit units before notifying, and it does so
 * only once SourceImage holds an image. The shared onlyViewUpdate flag is set around programmatic
 * writes so the ValueChanged handlers skip their ordering checks and notifications. Initialize
 * loads palette and alpha from a config file, and Terminate saves them, so Initialize must run
 * first.
 */
#region using 句 .................................................................

using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DaldeRex;

#endregion

namespace Caldafen.Image
{
    /***********************************************************************/
    /// <summary>
    /// カラーマップバーのクラスで、ビューの機能を扱うクラスです。
    /// ビュー部分は、カラートーンテーブルの作成のみを扱う。
    /// ホストするフォームは、プロパティを扱う。
    /// </summary>
    public partial class ColorMapBar : UserControl
    {
        #region 定数

        /// <summary>
        /// カラートーンテーブルのエントリー数（定数）
        /// </summary>
        public const int toneCount = 256;

        /// <summary>
        /// 閾値に指定できる範囲。
        /// </summary>
        public static readonly RangeD thresholdRange;

        /// <summary>
        /// リミット値の数値に指定できる範囲。
        /// </summary>
        public static readonly RangeD limitsRange = new RangeD(-1.0e+28, 1.0e+28);

        /// <summary>
        /// 幅と高さの最小値。
        /// </summary>
        private static readonly Size minimumWindowSize = new Size(70, 200);

        /// <summary>
        /// 敏感に反応する位置。（カラーバーの高さに対する比率で指定する。）
        /// </summary>
        private const double responseZoneOfThresholds = 0.2;

        /// <summary>
        /// 最低限必要なサイズ（ピクセル数）
        /// </summary>
        private const int minimumMapSize = 2;

        #endregion

        #region private 変数

        /// <summary>
        /// 表示バーのサイズ（picColorMapBar.Size をカウントすることを回避するため）
        /// </summary>
        private Size barSize;

        /// <summary>
        /// 表示バーの Bitmap
        /// </summary>
        private Bitmap barBitmap;

        /// <summary>
        /// 表示のみを更新する場合は true  ： （モデルの変更を回避する）
        /// </summary>
        private bool onlyViewUpdate;

        /// <summary>
        /// マウスドラグによるビュー変更の名称
        /// </summary>
        private ResponseZoneOfColorMapBar responseZone;

        /// <summary>
        /// マウスドラグ処理開始時の閾値
        /// </summary>
        private RangeD thresholdsAtMouseDown;

        /// <summary>
        /// マウスドラグ処理開始時の Y 座標が示す閾値
        /// </summary>
        private double thresholdAtMouseDown;

        /// <summary>
        /// SourceImage プロパティの実装用変数
        /// </summary>
        private SimpleImage sourceImage_;

        /// <summary>
        /// 整数変換された色調表
        /// </summary>
        private Color[] currentColorTable;

        /// <summary>
        /// 上限リミットのプロパティを操作するメソッドを提供するクラス。
        /// </summary>
        private NumericUpDownFeature upperLimitFeature;

        /// <summary>
        /// 下限リミットのプロパティを操作するメソッドを提供するクラス。
        /// </summary>
        private NumericUpDownFeature lowerLimitFeature;

        /// <summary>
        /// 構成（カラーマップとアルファ）
        /// </summary>
        private ColorMapBarConfig config;

        /// <summary>
        /// ConfigFileName プロパティの実装用変数
        /// </summary>
        private string configFileName_;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// 静的コンストラクタ（閾値の範囲を ViewFeature の設定から決める。）
        /// </summary>
        static ColorMapBar()
        {
            // Reading ViewFeature's static fields runs ViewFeature's static constructor first, so
            // the threshold features exist here. The shared scale runs from the lowest value the
            // lower-threshold box accepts to the highest the upper-threshold box accepts. Every
            // pixel-to-threshold and threshold-to-limit conversion in this class uses this span.
            RangeD upperThresholdLimits = ViewFeature.numUpperThreshold.Limits;
            RangeD lowerThresholdLimits = ViewFeature.numLowerThreshold.Limits;
            thresholdRange = new RangeD(lowerThresholdLimits.Lower, upperThresholdLimits.Upper);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ColorMapBar()
        {
            // Fields start from PrivateDefault's constants: no drag in progress and the view-only
            // flag cleared. thresholdsAtMouseDown starts as the whole threshold scale.
            onlyViewUpdate = PrivateDefault.onlyViewUpdate;
            responseZone = PrivateDefault.responseZone;
            thresholdAtMouseDown = PrivateDefault.thresholdAtMouseDown;
            thresholdsAtMouseDown = thresholdRange;
            sourceImage_ = null;
            config = null;
            // Default path is the default config file name joined to the executing program's path;
            // Initialize may replace it.
            configFileName_ = DaldeRex.General.CombineExecutingPathAndFileName(Default.configFileName);

            InitializeComponent();

            //--------

            barSize = picColorMapBar.Size;
            // The bitmap is sized from the designer's picture box size; MakeColorMapBar allocates
            // a new one whenever the box size differs.
            barBitmap = new Bitmap(barSize.Width, barSize.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            // The whole control stays disabled until SourceImage is given a non-null image.
            Enabled = false;

            //--------

            onlyViewUpdate = true;

            // These features wrap the existing limit boxes; SetLimitsProperty later replaces both
            // with ranges and steps derived from real limits.
            lowerLimitFeature = new NumericUpDownFeature(numLowerLimit);
            upperLimitFeature = new NumericUpDownFeature(numUpperLimit);

            // Selecting the first palette fires SelectedIndexChanged, but onlyViewUpdate is true
            // here, so no table is built and no event is raised.
            cmbColorMap.SelectedIndex = 0;

            // Applies the ranges, steps and decimal places declared in ViewFeature to the
            // threshold and gamma boxes, with their tooltips, and starts alpha at its upper limit.
            ViewFeature.numLowerThreshold.SetAndUpdateTip(numLowerThreshold, tipColorMapBar);
            ViewFeature.numUpperThreshold.SetAndUpdateTip(numUpperThreshold, tipColorMapBar);
            ViewFeature.numGamma.SetAndUpdateTip(numGamma, tipColorMapBar);
            ViewFeature.trkAlpha.Set(trkAlpha);
            ViewFeature.trkAlpha.SetValue(trkAlpha, ViewFeature.trkAlpha.Limits.Upper);

            // From here on, value changes in the child controls are treated as model changes and
            // reach the notification code.
            onlyViewUpdate = false;

            //--------

            currentColorTable = MakeColorTable(ColorMap, Gamma);
        }

        #endregion

        #region private メソッド

        #region イベントハンドラ

        /// <summary>
        /// ロード時の処理
        /// </summary>
        private void ColorMapBar_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// レイアウト時の処理
        /// </summary>
        private void ColorMapBar_Layout(object sender, LayoutEventArgs e)
        {
            // Lays out the stack from the bottom: the lower limit box sits flush with the bottom
            // edge and the lower threshold box directly above it. The top boxes keep their
            // designer positions.
            int width = Width;
            int height = Height;

            //--------

            numLowerLimit.Location = new Point(0, height - numLowerLimit.Height);
            int number = height - numLowerLimit.Height;
            numLowerThreshold.Location = new Point(0, number - numLowerThreshold.Height);

            // The bar sits to the right of the alpha track bar when that is shown, otherwise at
            // the left edge.
            if (trkAlpha.Visible)
            {
                picColorMapBar.Location = new Point(trkAlpha.Width, picColorMapBar.Location.Y);
            }
            else
            {
                picColorMapBar.Location = new Point(0, picColorMapBar.Location.Y);
            }

            //--------

            cmbColorMap.Width = width;
            numGamma.Width = width;

            chkContrastEnhancement.Width = width;

            numUpperLimit.Width = width;
            numUpperThreshold.Width = width;
            numLowerThreshold.Width = width;
            numLowerLimit.Width = width;

            // The child boxes above have already taken the real width; only the bar's width below
            // is computed from at least 70 pixels.
            if (minimumWindowSize.Width > width)
            {
                width = minimumWindowSize.Width;
            }

            //--------

            if (trkAlpha.Visible)
            {
                picColorMapBar.Width = width - trkAlpha.Width;
            }
            else
            {
                picColorMapBar.Width = width;
            }

            //--------（picColorMap.Height の変更）

            if (minimumWindowSize.Height > height)
            {
                // Below 200 pixels tall, the bar height is computed as though the control were 200
                // tall.
                height = minimumWindowSize.Height;
            }

            //--------

            int v = height - cmbColorMap.Height - numGamma.Height - chkContrastEnhancement.Height
                - numUpperLimit.Height - numUpperThreshold.Height - numLowerThreshold.Height;
            // Bar and track bar share the height left after the seven stacked boxes. With the
            // designer heights (20+19+24+19+19+19+19 = 139), a 500-pixel control gives 361, the
            // designer height; at the 200 minimum it gives 61.
            trkAlpha.Height = v - numLowerLimit.Height;
            picColorMapBar.Height = trkAlpha.Height;

            //--------

            Refresh();
        }

        /// <summary>
        /// カラーマップ変更時の処理
        /// </summary>
        private void cmbColorMap_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A palette change rebuilds the gamma-corrected table, redraws the bar and notifies
            // subscribers. Writes made while onlyViewUpdate is set skip all of this.
            if (!onlyViewUpdate) // モデル変更時
            {
                currentColorTable = MakeColorTable(ColorMap, Gamma);
                picColorMapBar.Refresh();

                RangeD t = Thresholds;
                raise_OnColorMapBarChanged(currentColorTable, t, Alpha);
            }
        }

        /// <summary>
        /// ガンマテーブル変更時の処理
        /// </summary>
        private void numGamma_ValueChanged(object sender, EventArgs e)
        {
            if (!onlyViewUpdate) // モデル変更時
            {
                // Same steps as a palette change, since the table depends on both palette and
                // gamma.
                currentColorTable = MakeColorTable(ColorMap, Gamma);
                picColorMapBar.Refresh();

                RangeD t = Thresholds;
                raise_OnColorMapBarChanged(currentColorTable, t, Alpha);
            }
        }

        /// <summary>
        /// コントラスト強調の設定変更時の処理
        /// 有効にすると、連動しなければならない入力コントロールは無効になり、
        /// ソース画像から閾値を自動で設定し直す。
        /// </summary>
        private void chkContrastEnhancement_CheckedChanged(object sender, EventArgs e)
        {
            // Auto mode locks the four limit and threshold boxes because SourceImage overwrites
            // them from the histogram; manual mode unlocks them.
            if (chkContrastEnhancement.Checked)
            {
                chkContrastEnhancement.BackColor = Color.Lime;
                chkContrastEnhancement.Text = "Auto";

                numUpperLimit.Enabled = false;
                numLowerLimit.Enabled = false;
                numUpperThreshold.Enabled = false;
                numLowerThreshold.Enabled = false;
            }
            else
            {
                chkContrastEnhancement.BackColor = Color.LightGray;
                chkContrastEnhancement.Text = "Manual";

                numUpperLimit.Enabled = true;
                numLowerLimit.Enabled = true;
                numUpperThreshold.Enabled = true;
                numLowerThreshold.Enabled = true;
            }

            // 表示のみを更新する場合でなく、コントラスト強調をチェックした時
            // モデルの数値に自動で閾値を適用する。
            if (!onlyViewUpdate && chkContrastEnhancement.Checked)
            {
                // Assigning the stored image back to SourceImage reruns the auto-threshold
                // calculation and the notification. MouseDown unchecks the box while
                // onlyViewUpdate is set, and unchecking never recomputes anything.
                SimpleImage ri = sourceImage_;
                if (ri != null)
                {
                    SourceImage = ri;
                }
            }
        }

        /// <summary>
        /// アルファの変更時に処理を呼び出す。
        /// </summary>
        private void trkAlpha_ValueChanged(object sender, EventArgs e)
        {
            // Alpha does not change the table, so only the notification is needed.
            if (!onlyViewUpdate)
            {
                RangeD t = Thresholds;
                raise_OnColorMapBarChanged(currentColorTable, t, Alpha);
            }
        }

        /// <summary>
        /// 上限リミット変更時の処理。
        /// 下限リミットより大きくなるように値を調整し、変更を通知する。
        /// </summary>
        private void numUpperLimit_ValueChanged(object sender, EventArgs e)
        {
            if (!onlyViewUpdate) // モデル変更時
            {
                // Keeps the upper limit at least one increment above the lower limit. Example:
                // lower 10, increment 1, user enters 5; lowerValue is 11, so the box is pushed to
                // 11, or to the upper feature's ceiling if 11 exceeds it.
                double upperValue = Limits.Upper;
                double lowerValue = (double)(numLowerLimit.Value + numUpperLimit.Increment);
                if (upperValue < lowerValue)
                {
                    upperValue = lowerValue;

                    if (lowerValue > upperLimitFeature.Limits.Upper)
                    {
                        upperValue = upperLimitFeature.Limits.Upper;
                    }

                    // The corrective write is guarded so this handler does not run again for its
                    // own change.
                    onlyViewUpdate = true;

                    numUpperLimit.Value = (decimal)upperValue;

                    onlyViewUpdate = false;
                }
                // The notification goes out whether or not a correction was made, because Limits
                // decides how thresholds are reported.
                RangeD t = Thresholds;
                raise_OnColorMapBarChanged(currentColorTable, t, Alpha);
            }
        }

        /// <summary>
        /// 上位の閾値変更時の処理。
        /// 下位の閾値より大きくなるように値を調整し、変更を通知する。
        /// </summary>
        private void numUpperThreshold_ValueChanged(object sender, EventArgs e)
        {
            if (!onlyViewUpdate) // モデル変更時
            {
                // The lowest allowed upper threshold is the lower threshold plus one increment.
                // For lower 40 and an increment of 0.01, an upper value of 39 is pushed up to
                // 40.01.
                double t = (double)numUpperThreshold.Increment + Thresholds.Lower;
                if (Thresholds.Upper < t)
                {
                    onlyViewUpdate = true;
                    numUpperThreshold.Value = (decimal)t;
                    onlyViewUpdate = false;
                }
                RangeD ot = Thresholds;
                raise_OnColorMapBarChanged(currentColorTable, ot, Alpha);

                picColorMapBar.Invalidate(); // カーソルの Y 座標を更新するために必要
            }
        }

        /// <summary>
        /// 下位の閾値変更時の処理。
        /// 上位の閾値より小さくなるように値を調整し、変更を通知する。
        /// </summary>
        private void numLowerThreshold_ValueChanged(object sender, EventArgs e)
        {
            if (!onlyViewUpdate)
            {
                // Mirror of the upper case: the lower threshold is capped at upper minus one
                // increment. For upper 60 and step 0.01, an entered 75 becomes 59.99.
                double t = Thresholds.Upper - (double)numLowerThreshold.Increment;
                if (Thresholds.Lower > t)
                {
                    onlyViewUpdate = true;
                    numLowerThreshold.Value = (decimal)t;
                    onlyViewUpdate = false;
                }
                RangeD ot = Thresholds;
                raise_OnColorMapBarChanged(currentColorTable, ot, Alpha);

                picColorMapBar.Invalidate(); // カーソルの Y 座標を更新するために必要
            }
        }

        /// <summary>
        /// 下限リミット変更時の処理。
        /// 上限リミットより小さくなるように値を調整し、変更を通知する。
        /// </summary>
        private void numLowerLimit_ValueChanged(object sender, EventArgs e)
        {
            if (!onlyViewUpdate) // モデル変更時
            {
                // Mirror of numUpperLimit_ValueChanged. Here upperValue holds the candidate lower
                // limit, and lowerValue the highest it may be (upper limit minus one increment). A
                // larger candidate is pulled down to that bound, or to the lower feature's floor
                // if the bound lies below it.
                double upperValue = Limits.Lower;
                double lowerValue = (double)(numUpperLimit.Value - numLowerLimit.Increment);
                if (upperValue > lowerValue)
                {
                    upperValue = lowerValue;

                    if (lowerValue < lowerLimitFeature.Limits.Lower)
                    {
                        upperValue = lowerLimitFeature.Limits.Lower;
                    }

                    onlyViewUpdate = true;

                    numLowerLimit.Value = (decimal)upperValue;

                    onlyViewUpdate = false;
                }
                RangeD t = Thresholds;
                raise_OnColorMapBarChanged(currentColorTable, t, Alpha);
            }
        }

        /// <summary>
        /// マウスが押された時、閾値を操作する状態に入る。
        /// </summary>
        private void picColorMapBar_MouseDown(object sender, MouseEventArgs e)
        {
            // A press only starts a drag when none is active; responseZone stays set until MouseUp
            // clears it.
            int y = e.Y;

            if (responseZone == ResponseZoneOfColorMapBar.none) // ドラグ中でない時
            {
                // コントラスト強調をマニュアルに変更し、連動を切る。
                if (chkContrastEnhancement.Checked)
                {
                    // Dragging means manual thresholds, so auto mode is switched off first. The
                    // flag stops CheckedChanged from recomputing thresholds from the image.
                    onlyViewUpdate = true;
                    chkContrastEnhancement.Checked = false;
                    onlyViewUpdate = false;
                }
                //--------

                Rectangle barRect = GetColorBarRect();

                int barTop = barRect.Top;
                int barBottom = barRect.Bottom;

                // The band between the two lines is split into zones, with rz being 20 % of the
                // band height measured in from each line. Example: top 50, bottom 250 gives rz 40,
                // upperZoneMax 90 and barCenter 210. So y ≤ 90 drags the upper line, y ≥ 210 drags
                // the lower line, and 91–209 moves both.
                int barHeight = barBottom - barTop;
                int rz = (int)(barHeight * responseZoneOfThresholds); // マウスドラグのラインからの幅
                int temp = barBottom - rz;
                int upperZoneMax = rz + barTop;
                int barCenter;
                // The zones only meet when 2·rz ≥ band height, which with the 0.2 ratio happens
                // when both lines fall on one row. The split then moves to the band's middle: rows
                // above barCenter pick the upper line, the rest pick the lower.
                if (upperZoneMax >= temp) // ゾーンが連続する時
                {
                    barCenter = barBottom - barHeight / 2;
                    upperZoneMax = barCenter - 1;
                }
                else // ゾーンが連続しない時
                {
                    barCenter = temp;
                }
                //--------

                if (y <= upperZoneMax) // 上位閾値（UpperThreshold）の操作状態の場合
                {
                    responseZone = ResponseZoneOfColorMapBar.upperThreshold;
                }
                else if (y >= barCenter) // 下位閾値（LowerThreshold）の操作状態の場合
                {
                    responseZone = ResponseZoneOfColorMapBar.lowerthreshold;
                }
                else // 両方の閾値の操作状態の場合
                {
                    // Moving both lines keeps their gap, so the start point is stored: the
                    // threshold under the cursor and the pair at press time. MouseMove shifts the
                    // pair by the cursor's change from this point.
                    responseZone = ResponseZoneOfColorMapBar.betweenThresholds;

                    thresholdAtMouseDown = ToThreshold(y); // カーソル位置の閾値を記録する。
                    thresholdsAtMouseDown = Thresholds; // マウス下降時点の閾値を記録する。
                }

                //--------

                onlyViewUpdate = true;

                // Upper and lower presses move the line to the cursor at once. The writes happen
                // while onlyViewUpdate is set, so this code clamps and notifies instead of the
                // value handlers. A press between the lines changes nothing yet, and the flag
                // stays set until MouseMove clears it.
                switch (responseZone)
                {
                    case ResponseZoneOfColorMapBar.lowerthreshold:
                        {
                            double t = ToThreshold(y);

                            double minValue = Thresholds.Upper - (double)numLowerThreshold.Increment; // 下位の閾値の上限＝上位の閾値－増分
                            if (t > minValue)
                            {
                                t = minValue;
                            }
                            //--------

                            numLowerThreshold.Value = (decimal)t;

                            onlyViewUpdate = false;
                            // Refresh repaints synchronously, so the bar already shows the new
                            // line when the event is raised.
                            picColorMapBar.Refresh();

                            RangeD ot = Thresholds;
                            raise_OnColorMapBarChanged(currentColorTable, ot, Alpha);
                        }
                        break;

                    case ResponseZoneOfColorMapBar.upperThreshold:
                        {
                            double t = ToThreshold(y);

                            double minValue = (double)numUpperThreshold.Increment + Thresholds.Lower; // 上位の閾値の下限＝下位の閾値＋増分
                            if (t < minValue)
                            {
                                t = minValue;
                            }
                            //--------

                            numUpperThreshold.Value = (decimal)t;

                            onlyViewUpdate = false;
                            picColorMapBar.Refresh();

                            RangeD ot = Thresholds;
                            raise_OnColorMapBarChanged(currentColorTable, ot, Alpha);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// マウスが移動時に処理を呼び出す。
        /// </summary>
        private void picColorMapBar_MouseMove(object sender, MouseEventArgs e)
        {
            // Runs on every move and from MouseUp; the zone chosen at MouseDown decides which
            // thresholds follow the cursor. Writes are silenced so the value handlers stay quiet,
            // and a single notification follows at the end.
            int y = e.Y;
            onlyViewUpdate = true; // によってモデルは不変。

            switch (responseZone)
            {
                case ResponseZoneOfColorMapBar.none:
                    // Without a drag, the flag is restored and nothing is redrawn or raised.
                    onlyViewUpdate = false;
                    return;

                case ResponseZoneOfColorMapBar.lowerthreshold:
                    {
                        double t = ToThreshold(y); // Y 座標を閾値に換算

                        double maxValue = Thresholds.Upper - (double)numLowerThreshold.Increment; // 下位の閾値の上限＝上位の閾値－増分
                        if (t > maxValue)
                        {
                            t = maxValue;
                        }

                        numLowerThreshold.Value = (decimal)t;
                    }
                    break;

                case ResponseZoneOfColorMapBar.upperThreshold:
                    {
                        double t = ToThreshold(y); // Y 座標を閾値に換算

                        double minValue = (double)numUpperThreshold.Increment + Thresholds.Lower; // 上位の閾値の下限＝下位の閾値＋増分
                        if (t < minValue)
                        {
                            t = minValue;
                        }

                        numUpperThreshold.Value = (decimal)t;
                    }
                    break;

                case ResponseZoneOfColorMapBar.betweenThresholds:
                    {
                        double t = ToThreshold(y); // Y 座標を閾値に換算

                        // Example: at press time the pair was 20–60 and the cursor read 40. At a
                        // cursor value of 70 the shift is 30, giving 50–90.
                        double temp = t - thresholdAtMouseDown; // MouseDown 時にカーソルが指していた閾値からの変化分

                        double maximumValue = thresholdsAtMouseDown.Upper + temp;
                        double minimumValue = thresholdsAtMouseDown.Lower + temp;

                        // Clamping keeps the gap. If the shifted upper passes
                        // thresholdRange.Upper, the pair is pinned there with the press-time gap;
                        // for a scale ending at 100, the 40-wide pair becomes 60–100. The lower
                        // end is handled the same way.
                        if (maximumValue > thresholdRange.Upper)
                        {
                            maximumValue = thresholdRange.Upper;
                            minimumValue = thresholdRange.Upper - thresholdsAtMouseDown.Difference;
                        }

                        if (minimumValue < thresholdRange.Lower)
                        {
                            minimumValue = thresholdRange.Lower;
                            maximumValue = thresholdsAtMouseDown.Difference + thresholdRange.Lower;
                        }

                        // Both values are written with the handlers silenced, so the ordering
                        // checks never see a half-updated pair.
                        numUpperThreshold.Value = (decimal)maximumValue;
                        numLowerThreshold.Value = (decimal)minimumValue;
                    }
                    break;
            }

            onlyViewUpdate = false; // によって以下のメソッドは、モデルの設定を変更する。

            // Each drag step repaints the bar and raises one notification with the new pair.
            picColorMapBar.Refresh();

            RangeD ts = Thresholds;
            raise_OnColorMapBarChanged(currentColorTable, ts, Alpha);
        }

        /// <summary>
        /// マウスボタンが上がると、閾値の変更が終わる状態に入る。
        /// </summary>
        private void picColorMapBar_MouseUp(object sender, MouseEventArgs e)
        {
            picColorMapBar_MouseMove(sender, e); // マウスを動かさない時に、摘みが移動するように対応

            // Clearing the zone ends the drag; later moves fall into the none case.
            responseZone = ResponseZoneOfColorMapBar.none;
        }

        /// <summary>
        /// 画面を再表示する時に呼び出される。
        /// </summary>
        private void picColorMapBar_Paint(object sender, PaintEventArgs e)
        {
            // Skips drawing in the designer and before the window handle exists.
            if (DesignMode || !IsHandleCreated)
            {
                return;
            }

            Graphics g = e.Graphics;

            // The bitmap is rebuilt on every paint from the current thresholds, palette and gamma,
            // then copied unscaled at the origin.
            MakeColorMapBar();

            Point p = new Point(0, 0);
            g.DrawImageUnscaled(barBitmap, p);
        }

        /// <summary>
        /// 背景は描画しない。
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        #endregion

        /// <summary>
        /// カラーマップバーの色を付ける部分の幅と高さ
        /// </summary>
        private Rectangle GetColorBarRect()
        {
            // Converts the two thresholds to pixel rows of the picture box. The target range runs
            // from the bottom row (height − 1) to row 0, so larger thresholds lie nearer the top.
            // The rectangle spans from the upper threshold's row down to the lower one's.
            int height = picColorMapBar.Height;
            int width = picColorMapBar.Width;

            RangeD thresholdsValue = Thresholds;

            //--------

            Range src = new Range(height - 1, 0); // 範囲を反転させている。

            // ToThreshold builds the same map over the same rows and converts in the other
            // direction, so a click lands on the value drawn at that row.
            DblToIntMap map = new DblToIntMap(thresholdRange, src);

            int temp1;
            {
                int t = map.XToFWithLimit(thresholdsValue.Upper);

                temp1 = t;
            }

            int temp2;
            {
                int t = map.XToFWithLimit(thresholdsValue.Lower);

                temp2 = t;
            }

            Rectangle r = new Rectangle(0, temp1, width, temp2 - temp1);
            return r;
        }

        /// <summary>
        /// カラーマップバーを作成
        /// </summary>
        private void MakeColorMapBar()
        {
            //--------

            int width = picColorMapBar.Width;
            // Draws into barBitmap in layers. The area above the upper line gets the top table
            // color and the area below the lower line gets black. Between them one horizontal line
            // per row steps through the table, and dotted red lines mark both thresholds.
            int height = picColorMapBar.Height;

            // A size change replaces the bitmap, and the old one is disposed before the new
            // allocation.
            if (!barSize.Equals(new Size(width, height)))
            {
                barBitmap?.Dispose();

                GC.Collect();

                barSize = new Size(width, height);
                barBitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            }

            //--------

            Graphics g = Graphics.FromImage(barBitmap);

            Rectangle barRect = GetColorBarRect();

            int center = barRect.Top;
            int temp = barRect.Bottom;

            // A fresh table is built from the current palette and gamma rather than read from
            // currentColorTable.
            Color[] colorTable = MakeColorTable(ColorMap, Gamma);

            Brush brushBottom = new SolidBrush(Color.Black);
            Brush brushUp = new SolidBrush(colorTable[colorTable.Length - 1]);
            //--------

            Rectangle r;

            //--------

            r = new Rectangle(0, 0, width, center);
            g.FillRectangle(brushUp, r);

            r = new Rectangle(0, temp, width, height - temp);
            g.FillRectangle(brushBottom, r);

            Range toneRange = new Range(0, 255);
            // Rows map to tones with the lower line's row (temp) at tone 0 and the upper line's
            // row (center) at tone 255. The band therefore shows the whole table from bottom to
            // top, whatever its height.
            Range heightRange = new Range(temp, center);
            IntToIntMap heightMapFromTone = new IntToIntMap(heightRange, toneRange);

            int y = center;
            // When both lines share a row, the loop draws that single row.
            if (center <= temp)
            {
                do
                {
                    int tone = heightMapFromTone.XToFWithLimit(y);

                    Pen p = new Pen(colorTable[tone]);
                    Point p1 = new Point(width - 1, y); // ラインは width - 1 が最終値である。
                    Point p0 = new Point(0, y);
                    g.DrawLine(p, p0, p1);
                    p.Dispose();

                    y++;
                }
                while (y <= temp);
            }

            // 閾値の上下限を赤く表示
            {
                // The dotted red lines are drawn last, over the filled rows, at the upper and
                // lower threshold rows.
                Pen p = new Pen(Color.Red);
                p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;

                Point temp1 = new Point(width - 1, center);
                Point temp0 = new Point(0, center);
                g.DrawLine(p, temp0, temp1);

                //--------

                temp1 = new Point(width - 1, temp);
                temp0 = new Point(0, temp);
                g.DrawLine(p, temp0, temp1);
            }

            g.Dispose();
        }

        #region 画像処理と数値演算

        /// <summary>
        /// カーソル位置から閾値への変換式
        /// </summary>
        private double ToThreshold(int vy)
        {
            // Converts a mouse Y into the threshold scale using the same reversed row range as
            // GetColorBarRect.
            Range src = new Range(picColorMapBar.Size.Height - 1, 0);
            double value = new DblToIntMap(thresholdRange, src).FToXWithLimit(vy);

            return value;
        }

        /// <summary>
        /// 上下限の数値と増分の設定（上下限の NumericUpDown の範囲も調整する。）
        /// </summary>
        private void SetLimitsProperty(RangeD limits)
        {
            // Derives a step and decimal count from the requested range, then gives both limit
            // boxes the full limitsRange with that step before writing the values.
            double upper = limits.Upper; // 上限
            double lower = limits.Lower; // 下限
            //--------

            NumericUpDownFeature tip = new NumericUpDownFeature(limits);
            double increment = tip.Increment;
            int decimalPlaces = tip.DecimalPlaces;

            //--------（上下限の NumericUpDown の調整）

            upperLimitFeature = new NumericUpDownFeature(new RangeD(DaldeRex.General.IncrementDouble(limitsRange.Lower), limitsRange.Upper),
                increment, decimalPlaces);

            // The upper feature's range starts one step above limitsRange.Lower, and the lower
            // feature's range ends one step below limitsRange.Upper.
            lowerLimitFeature = new NumericUpDownFeature(new RangeD(limitsRange.Lower, DaldeRex.General.DecrementDouble(limitsRange.Upper)),
                increment, decimalPlaces);

            onlyViewUpdate = true; // は NumericUpDown の値の変更がイベントハンドラによる更新処理に繋がらないように防御するため。

            upperLimitFeature.SetAndUpdateTip(numUpperLimit, tipColorMapBar);
            lowerLimitFeature.SetAndUpdateTip(numLowerLimit, tipColorMapBar);

            //--------

            decimal upperTemp = (decimal)upper;
            // No ordering check is made between the two values here, so the order comes from the
            // range passed in. Casting a double outside decimal's range to decimal throws
            // OverflowException.
            numUpperLimit.Value = upperTemp;

            decimal lowerTemp = (decimal)lower;
            numLowerLimit.Value = lowerTemp;

            onlyViewUpdate = false;
        }
        #endregion

        /// <summary>
        /// コントラスト強調の閾値を求める。
        /// 画像のヒストグラムで、上下それぞれ 5 ％のピクセルを除外する範囲を閾値とする。
        /// limits には画像の下限値と上限値が返される。
        /// </summary>
        private static RangeD ResolveAutoThresholds(SimpleImage image, out RangeD limits)
        {
            // 画像のピクセル数
            int pixelNumber;
            {
                // Pixel count is width × height; for example 100 × 100 gives 10000, making the
                // cut-off below 9500.
                Size size = image.PixelSize;
                int temp = size.Width;
                size = image.PixelSize;
                pixelNumber = size.Height * temp;
            }
            //--------

            // 画像の上限値と下限値

            limits = image.GetMinAndMaxValues();

            // A value spread under 1.0 skips the histogram: the out limits are widened to
            // Lower..Lower+1, and the thresholds cover the whole scale.
            if (limits.Difference < 1.0) // 上限値と下限値の差が小さい時
            {
                limits.Upper = limits.Lower + 1.0;

                return thresholdRange;
            }

            // 各トーンが占めるピクセルの数を保有する配列で、画像のピクセルを toneCount 個の階調に分解したトーンの表。
            int[] histgramArray = new Histogram(image, toneCount, limits).Make();

            //--------

            int valueA = 0;
            // valueA is the upper cut and valueB the lower cut. They start at the end tones and
            // keep them if no running total passes the mark.
            int valueB = 255;

            {
                int total = 0;

                int lowerIndex = 0;

                double standard = pixelNumber * 0.95; // ピクセル数の 95 ％

                // 下位から累積して、95 ％を超えるトーンを探す。
                do
                {
                    // Summing from tone 0, the first tone where the total exceeds 95 % becomes the
                    // upper cut, leaving the top ~5 % of pixels above it. Example: if tones 0–200
                    // hold 9400 of 10000 pixels and tone 201 holds 200, valueA is 201.
                    total += histgramArray[lowerIndex];
                    if (total > standard)
                    {
                        valueA = lowerIndex;
                        break;
                    }
                    lowerIndex++;
                } while (lowerIndex < toneCount);
            }

            {
                int total = 0;

                int upperIndex = 255;

                double standard = pixelNumber * 0.95; // ピクセル数の 95 ％

                // 上位から累積して、95 ％を超えるトーンを探す。
                do
                {
                    // Summing down from tone 255 finds the lower cut the same way, leaving the
                    // bottom ~5 % below valueB.
                    total += histgramArray[upperIndex];
                    if (total > standard)
                    {
                        valueB = upperIndex;
                        break;
                    }
                    upperIndex--;
                } while (upperIndex >= 0);
            }

            //--------

            // 閾値が一致しそうな時の調整（閾値が同じだと色が表示されない。）

            if (valueB == valueA)
            {
                // Equal cuts would leave no colored band, so the upper cut moves one tone up. If
                // it was already 255, the pair becomes 254 and 255 instead.
                valueA = valueA + 1;

                if (valueA == toneCount)
                {
                    valueA = 255;
                    valueB = 255 - 1;
                }
            }
            //--------

            // トーンの番号を画像の値に換算する。

            Range toneRange = new Range(0, 255);

            // Tone numbers are turned back into image values over limits, then into the threshold
            // scale. The lower cut becomes Lower and the upper cut Upper of the result.
            DblToIntMap tempMap2 = new DblToIntMap(limits, toneRange);

            double valueB1 = tempMap2.ThickFToXWithLimit(valueB);
            double valueA1 = tempMap2.ThickFToXWithLimit(valueA);

            //--------

            // 画像の値を閾値に換算する。

            DblToDblMap thresholdMap = new DblToDblMap(limits, thresholdRange);

            double valueB2 = thresholdMap.XToFWithLimit(valueB1);
            double valueA2 = thresholdMap.XToFWithLimit(valueA1);

            RangeD returnValue = new RangeD(valueB2, valueA2);
            return returnValue;
        }

        #endregion

        #region パブリックメソッド

        /// <summary>
        /// 初期化処理（ファイル名のパスは、プログラムのパスを起点とする。）
        /// </summary>
        /// <param name="configFileName"></param>
        public void Initialize(string configFileName)
        {
            // A null or empty name keeps the default path from the constructor; otherwise the name
            // is joined to the executing program's path.
            if (!string.IsNullOrEmpty(configFileName))
            {
                configFileName_ = Common.General.CombineExecutingPathAndFileName(configFileName);
            }

            // Defaults are in place first, so a load that throws AoException leaves them; the
            // exception is swallowed. The loaded object becomes config before its own adjustment
            // call runs.
            config = new ColorMapBarConfig(); // 構成クラス

            try
            {
                ColorMapBarConfig temp = (ColorMapBarConfig)DaldeRex.General.LoadConfig(configFileName_, typeof(ColorMapBarConfig));
                config = temp;

                temp.Fix();
            }
            catch (AoException) { } // 無視する

            //--------

            ColorMap = config.ColorMap;

            //--------

            onlyViewUpdate = true;

            // The ColorMap assignment above goes through the setter and SelectedIndexChanged,
            // which rebuilds the table and raises the event (without an image the event is not
            // sent). The alpha write is silenced instead.
            ViewFeature.trkAlpha.SetValue(trkAlpha, config.Alpha);

            onlyViewUpdate = false;
        }

        /// <summary>
        /// 終了処理（カラーマップとアルファの設定値を構成ファイルに保存する。）
        /// </summary>
        public void Terminate()
        {
            // config is created only in Initialize, so Terminate must come after it. A save
            // failure signalled by AoException is ignored.
            config.ColorMap = ColorMap;
            config.Alpha = Alpha;

            //--------

            try
            {
                DaldeRex.General.SaveConfig(configFileName_, config);
            }
            catch (DaldeRex.AoException) { } // 無視する
        }

        //-------------------------

        public string ConfigFileName
        {
            get
            {
                // Full path used by both Initialize and Terminate.
                return configFileName_;
            }
        }
        #endregion

        #region スタティックメソッド

        /// <summary>
        /// カラートーンテーブル生成のみの便利メソッド
        /// </summary>
        public static Color[] MakeColorTable(ColorMapType colorMap)
        {
            // There are two kinds of palette. colors8 is a list of flat colors split into equal
            // blocks. gray and gradation are anchor colors at tone indices, blended per channel by
            // IntToIntMap between neighbouring anchors.
            ColorVsIndex[] tc = null;
            Color[] color = null;

            switch (colorMap)
            {
                case ColorMapType.gray:
                    tc = Map.gray;
                    break;

                case ColorMapType.colors8:
                    color = Map.colors8;
                    break;

                case ColorMapType.gradation:
                    tc = Map.gradation;
                    break;
            }

            //--------
            // 階調表（color か tc）から階調値のテーブルを作る。

            Color[] colorTable = new Color[toneCount];

            if (color != null)
            {
                // 256 / 8 = 32, so tones 0–31 are Purple, 32–63 Blue and so on up to 224–255
                // LightPink. Because 8 divides 256, every entry is filled.
                int countPerColor = toneCount / color.Length;
                int i = 0;
                int tableIndex = 0;
                for (int length = color.Length; i < length; tableIndex += countPerColor)
                {
                    int countInColor = 0;
                    for (; countInColor < countPerColor; countInColor++)
                    {
                        colorTable[tableIndex + countInColor] = color[i];
                    }

                    i++;
                }
            }
            else
            {
                // Entry 0 takes the first anchor. Each pair of neighbouring anchors then fills
                // from one past the earlier index up to the later index; for example Purple@0 to
                // Blue@16 fills 1–16, and Blue@16 to Cyan@80 fills 17–80. Full coverage needs
                // anchors that start at 0, rise, and end at 255, as in Map.
                Color rgb = tc[0].Rgb;
                colorTable[0] = rgb;

                int temp;

                int toneIndex = 1;
                if (1 < tc.Length)
                {
                    do
                    {
                        int workIndexLast = toneIndex - 1;
                        Range range = new Range((int)tc[workIndexLast].Index, (int)tc[toneIndex].Index);

                        //--------

                        ColorVsIndex c = tc[workIndexLast];
                        ColorVsIndex tc1 = tc[toneIndex];
                        Color color1 = c.Rgb;
                        Color color2 = tc1.Rgb;
                        Range RangeOfR = new Range(color1.R, color2.R);
                        Range RangeOfG = new Range(color1.G, color2.G);
                        Range RangeOfB = new Range(color1.B, color2.B);

                        //--------
                        IntToIntMap map1 = new IntToIntMap(range, RangeOfR);
                        IntToIntMap map2 = new IntToIntMap(range, RangeOfG);
                        IntToIntMap map3 = new IntToIntMap(range, RangeOfB);

                        // The first index of each segment is skipped because the previous segment,
                        // or entry 0, already wrote it.
                        temp = range.Lower + 1;
                        if (temp <= range.Upper)
                        {
                            do
                            {
                                int tagRed;
                                {
                                    int index = map1.XToFWithLimit(temp);
                                    tagRed = index;
                                }

                                int tagGreen;
                                {
                                    int presumtionIndex = map2.XToFWithLimit(temp);
                                    tagGreen = presumtionIndex;
                                }

                                int tagRlue;
                                {
                                    int presumtionIndex = map3.XToFWithLimit(temp);

                                    tagRlue = presumtionIndex;
                                }

                                Color toneColor = Color.FromArgb(tagRed, tagGreen, tagRlue);
                                colorTable[temp] = toneColor;

                                temp = temp + 1;
                            }
                            while (temp <= range.Upper);
                        }

                        toneIndex = toneIndex + 1;
                    }
                    while (toneIndex < tc.Length);
                }
            }

            return colorTable;
        }

        /// <summary>
        /// カラートーンテーブル生成のみの便利メソッド
        /// ガンマ処理を含めた変換が必要な場合
        /// </summary>
        public static Color[] MakeColorTable(ColorMapType colorMap, double gamma)
        {
            // Each output entry i takes table[round(255·(i/255)^(1/gamma))]. With gamma 2, i = 64
            // gives 255·√(64/255) ≈ 127.7, so entry 64 shows base tone 128. Gamma above 1 shifts
            // entries toward higher base tones. For positive gamma, i/255 stays in 0..1, so the
            // index stays in 0..255.
            Color[] table = MakeColorTable(colorMap);

            Color[] colorTable = new Color[table.Length]; // 新しく ColorMapBar.toneCount 個

            int i = 0;
            do
            {
                double temp1 = 1.0 / gamma;
                {
                    double temp2 = i / 255.0;
                    temp1 = Math.Pow(temp2, temp1) * 255.0;
                }

                int temp = DaldeRex.General.Round(temp1);
                colorTable[i] = table[temp];

                ++i;
            }
            while (i < toneCount);

            return colorTable;
        }
        #endregion

        #region public プロパティ

        /// <summary>
        /// カラーマップ
        /// </summary>
        public ColorMapType ColorMap
        {
            get
            {
                // The enum value doubles as the combo item index (Gray, 8 Colors, Gradation), so
                // their numbers must match.
                return (ColorMapType)cmbColorMap.SelectedIndex;
            }

            set
            {
                int number = (int)value;

                // Only a real change is written, because the write fires SelectedIndexChanged,
                // which rebuilds the table and notifies.
                if (cmbColorMap.SelectedIndex != number)
                {
                    cmbColorMap.SelectedIndex = number;
                }
            }
        }

        /// <summary>
        /// ガンマ値
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.ReadOnly(true)]
        public double Gamma
        {
            get
            {
                return (double)numGamma.Value;
            }

            set
            {
                // Writing numGamma fires numGamma_ValueChanged. A value outside the box's range
                // makes NumericUpDown throw ArgumentOutOfRangeException.
                if ((double)numGamma.Value != value)
                {
                    numGamma.Value = (decimal)value;
                }
            }
        }

        /// <summary>
        /// 上下限
        /// </summary>
        public RangeD Limits
        {
            get
            {
                // Image-value limits are read live from the two boxes; they set the scale in which
                // the event reports thresholds.
                double lower = (double)numLowerLimit.Value;
                double upper = (double)numUpperLimit.Value;
                RangeD limits = new RangeD(lower, upper);

                return limits;
            }

            set
            {
                // Setting silently replaces the limit boxes' features and values, then raises one
                // notification.
                SetLimitsProperty(value);

                RangeD t = Thresholds;
                raise_OnColorMapBarChanged(currentColorTable, t, Alpha);
            }
        }

        /// <summary>
        /// 閾値
        /// </summary>
        public RangeD Thresholds
        {
            get
            {
                // These values are on the thresholdRange scale, not image values.
                double lower = (double)numLowerThreshold.Value;
                double upper = (double)numUpperThreshold.Value;
                RangeD thresholds = new RangeD(lower, upper);

                return thresholds;
            }

            set
            {
                //--------

                onlyViewUpdate = true;
                {
                    // Lower is written before upper with the handlers silenced, so neither handler
                    // adjusts a value against the other's old value.
                    decimal temp = (decimal)value.Lower;
                    numLowerThreshold.Value = temp;

                    temp = (decimal)value.Upper;
                    numUpperThreshold.Value = temp;
                }
                onlyViewUpdate = false;
                //--------

                RangeD t = Thresholds;
                raise_OnColorMapBarChanged(currentColorTable, t, Alpha);

                picColorMapBar.Invalidate();
            }
        }

        /// <summary>
        /// 自動でコントラスト強調を行うかどうかを判断する。
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.ReadOnly(true)]
        public bool IsAutoEnhancement
        {
            get
            {
                return chkContrastEnhancement.Checked;
            }

            set
            {
                // Changing Checked runs chkContrastEnhancement_CheckedChanged, which in auto mode
                // recomputes everything from the current image.
                if (value != chkContrastEnhancement.Checked)
                {
                    chkContrastEnhancement.Checked = value;
                }
            }
        }

        /// <summary>
        /// アルファコントロールを表示する場合は有効にする。
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.ReadOnly(true)]
        public bool IsAlpha
        {
            get
            {
                return trkAlpha.Visible;
            }

            set
            {
                trkAlpha.Visible = value;

                // Layout is rerun directly so the bar takes or gives back the track bar's width;
                // the handler does not use its event argument.
                ColorMapBar_Layout(this, null);
            }
        }

        /// <summary>
        /// アルファ値のプロパティ
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.ReadOnly(true)]
        public double Alpha
        {
            get
            {
                // The alpha TrackBarFeature converts the track bar position into the returned
                // value.
                double temp = ViewFeature.trkAlpha.GetValue(trkAlpha);

                return temp;
            }
        }
        #endregion

        #region public プロパティ（画像）

        /// <summary>
        /// ソース画像の設定。null を設定するとコントロールは無効になる。
        /// コントラスト強調が有効な場合は、画像のヒストグラムから閾値を自動で設定する。
        /// </summary>
        public SimpleImage SourceImage
        {
            set
            {
                // Null clears the stored image and disables the whole control; with no image,
                // raise_OnColorMapBarChanged sends nothing.
                if (value == null)
                {
                    sourceImage_ = null;
                    Enabled = false;
                }
                else
                {
                    if (!Enabled)
                    {
                        Enabled = true;
                    }

                    //--------

                    sourceImage_ = value;

                    //--------

                    if (chkContrastEnhancement.Checked)
                    {
                        // The out parameter overwrites limits. The histogram result replaces the
                        // limit boxes first, then the thresholds are written silently.
                        RangeD limits = Limits;
                        RangeD thresholds = ResolveAutoThresholds(sourceImage_, out limits);
                        SetLimitsProperty(limits);

                        onlyViewUpdate = true;
                        {
                            decimal temp = (decimal)thresholds.Lower;
                            numLowerThreshold.Value = temp;

                            temp = (decimal)thresholds.Upper;
                            numUpperThreshold.Value = temp;
                        }
                        onlyViewUpdate = false;
                    }
                    //--------

                    currentColorTable = MakeColorTable(ColorMap, Gamma);

                    // For any non-null image, auto mode or not, the table is rebuilt and one event
                    // is raised.
                    RangeD ts = Thresholds;
                    raise_OnColorMapBarChanged(currentColorTable, ts, Alpha);

                    picColorMapBar.Invalidate();
                }
            }
        }
        #endregion

        #region OnColorMapBarChanged イベント

        /// <summary>
        /// カラー変更時に発生するイベント
        /// </summary>
        public event ColorMapBarChangedEventHandler OnColorMapBarChanged
        {
            add
            {
                // The explicit accessors forward to the private delegate that
                // raise_OnColorMapBarChanged invokes.
                OnColorMapBarChanged_ += value;
            }

            remove
            {
                OnColorMapBarChanged_ -= value;
            }
        }

        private ColorMapBarChangedEventHandler OnColorMapBarChanged_ = null;

        public /* protected */ void raise_OnColorMapBarChanged(Color[] colorTable, RangeD thresholds, double alpha)
        {
            //--------

            // 画像がない場合は通知しない。

            if (sourceImage_ != null)
            {
                //----------------------------

                // thresholds は位置決定用の閾値。この値を上下限の範囲の数値に換算して返す。

                DblToDblMap map = new DblToDblMap(thresholdRange, Limits);

                // DblToDblMap converts each threshold from thresholdRange into the current Limits.
                // Subscribers get image-value thresholds while the control works on the fixed
                // scale; the table and alpha pass through unchanged.
                RangeD cursolYPos = new RangeD(map.XToFWithLimit(thresholds.Lower), map.XToFWithLimit(thresholds.Upper)); // thresholds の換算値。

                //--------

                if (OnColorMapBarChanged_ != null)
                {
                    // Invoked only when there is both an image and at least one subscriber.
                    OnColorMapBarChanged_(colorTable, cursolYPos, alpha);
                }
            }
        }
        #endregion

        # region デフォルトと ViewFeature クラス

        /// <summary>
        /// 基本となる値を保有する抽象クラス（内部）
        /// </summary>
        private abstract class Default
        {
            /// <summary>
            /// Default config file name, resolved against the executing path in the constructor.
            /// </summary>
            public const string configFileName = "ColormapBarConfig.xml";
        }

        /// <summary>
        /// private メンバ変数の値として使われる初期化情報を保有するクラス
        /// </summary>
        private abstract class PrivateDefault
        {
            /// <summary>
            /// Starting values the constructor copies into the drag and view-only fields.
            /// </summary>
            public const bool onlyViewUpdate = false;
            public const ResponseZoneOfColorMapBar responseZone = ResponseZoneOfColorMapBar.none;
            public const double thresholdAtMouseDown = 0.0;
        }

        /// <summary>
        /// カラートーンテーブルを作る上で必要な基本色の情報のクラス。
        /// </summary>
        private abstract class Map
        {
            /// <summary>
            /// Gray カラーマップの生成に利用される基本色
            /// 上位の輝度値では白に、下位の輝度値では黒に
            /// </summary>
            public static readonly ColorVsIndex[] gray = new ColorVsIndex[]{
												new ColorVsIndex(Color.Black, 0),
												new ColorVsIndex(Color.White, 255)};

            /// <summary>
            /// 8 Colors カラーマップの生成に利用される基本色
            /// </summary>
            public static readonly Color[] colors8 = new Color[]{
												Color.Purple,
												Color.Blue,
												Color.Cyan,
												Color.Lime,
												Color.Yellow,
												Color.Orange,
												Color.Red,
												Color.LightPink};

            /// <summary>
            /// Gradation カラーマップの生成に利用される基本色
            /// </summary>
            public static readonly ColorVsIndex[] gradation = new ColorVsIndex[]{
												new ColorVsIndex(Color.Purple, 0),
												new ColorVsIndex(Color.Blue, 16),
												new ColorVsIndex(Color.Cyan, 80),
												new ColorVsIndex(Color.Lime, 128),
												new ColorVsIndex(Color.Yellow, 176),
												new ColorVsIndex(Color.Red, 240),
												new ColorVsIndex(Color.LightPink, 255)
												};
        }

        /// <summary>
        /// Holds the range, step and decimal settings for the threshold, gamma and alpha inputs.
        /// ColorMapBar's static constructor reads the threshold ranges from here.
        /// </summary>
        public abstract class ViewFeature
        {
            static ViewFeature()
            {
                // Lower threshold is 0–99.99 and upper is 0.01–100.0, both in 0.01 steps with two
                // decimals, so the lower range stops short of the top and the upper starts above
                // the bottom. Gamma is 0.5–3.0 in 0.1 steps; alpha uses
                // ColorMapBarConfig.alphaRange with step 1.0.
                numLowerThreshold = new NumericUpDownFeature(new RangeD(0.0, 99.99), 0.01, 2);
                numUpperThreshold = new NumericUpDownFeature(new RangeD(0.01, 100.0), 0.01, 2);
                numGamma = new NumericUpDownFeature(new RangeD(0.5, 3.0), 0.1, 1);
                trkAlpha = new TrackBarFeature(ColorMapBarConfig.alphaRange, 1.0);
            }

            public static readonly NumericUpDownFeature numLowerThreshold;
            public static readonly NumericUpDownFeature numUpperThreshold;
            public static readonly NumericUpDownFeature numGamma;
            public static readonly TrackBarFeature trkAlpha;

        }

        #endregion

        # region インスタンスの拡張

        /// <summary>
        /// マウスドラグの対象（上位閾値・下位閾値・両方の閾値のどれを操作するか）
        /// </summary>
        private enum ResponseZoneOfColorMapBar
        {
            /// <summary>
            /// none (-1) marks that no drag is in progress; the other values say which threshold
            /// the current drag moves.
            /// </summary>
            none = -1,
            lowerthreshold = 0,
            upperThreshold = 1,
            betweenThresholds = 2
        }

        #endregion
    }
}
