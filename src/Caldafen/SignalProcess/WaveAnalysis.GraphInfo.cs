/*
 * Keeps the per-AOI plotting state of a waveform graph: each AOI's wave, its sampling config, a
 * copy folded to one lock-in period, and the display settings (time window, time and value
 * cursors, baseline pixel, vertical scale step, visibility). The measured-wave constructor sets
 * the sampling config on every AOI, stores the waves and folds them. The drive-wave constructor
 * fills the waves through SetDefaultDriveWaves and sets the window to one lock-in period. Both
 * then run Initialize, which reads every wave, so each AOI must hold a wave by then. The indexer
 * combines an AOI's baseline pixel, average and scale step into a value-to-pixel map.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using DaldeRex;
using Caldafen.Image;

namespace Caldafen.SignalProcess
{
    public partial class WaveAnalysis
    {
        private partial class GraphInfo
        {
            #region フィールド
            /// <summary>AOI ごとの波形のサンプリング条件</summary>
            private readonly SamplingConfig1_0_0[] samplingConfigs_ = new SamplingConfig1_0_0[aoiCount];

            /// <summary>AOI ごとに次に配置する波形のサンプリング周期</summary>
            private readonly double[] samplingPeriods_ = new double[aoiCount];

            /// <summary>次に配置する波形のロックイン周期</summary>
            private double lockInPeriod_;

            /// <summary>AOI ごとの波形</summary>
            private readonly double[][] waves_ = new double[aoiCount][];

            /// <summary>AOI ごとのロックイン周期 1 周期に折り返した波形</summary>
            private readonly double[][] foldedWaves_ = new double[aoiCount][];

            /// <summary>波形の表示領域</summary>
            private Rectangle graphArea_;

            /// <summary>表示する時間窓 [s]</summary>
            private RangeD timeWindow_;

            /// <summary>左右の時刻カーソル [s]</summary>
            private double leftCursor_, rightCursor_;

            /// <summary>AOI ごとの下と上の値カーソル</summary>
            private readonly double[] lowerCursors_ = new double[aoiCount], upperCursors_ = new double[aoiCount];

            /// <summary>AOI ごとのベースラインの縦座標 (波形の平均値を描く位置)</summary>
            private readonly int[] baseLines_ = new int[aoiCount];

            /// <summary>AOI ごとの縦倍率の段階 (justDivisionIndex で波形が縦分割に収まる)</summary>
            private readonly int[] verticalDivisionIndexes_ = new int[aoiCount];

            /// <summary>AOI ごとの表示状態</summary>
            private readonly bool[] visibleList_ = new bool[aoiCount];

            /// <summary>ベースラインの位置の範囲 (表示領域の下端 -1 から上端 +1)</summary>
            private static readonly RangeD rangeOfBaseLine;
            #endregion

            #region コンストラクタ
            /// <summary>
            /// 計測波形のグラフ情報を作る
            /// </summary>
            /// <param name="samplingConfig">計測のサンプリング条件</param>
            /// <param name="waves">AOI ごとの計測波形</param>
            /// <param name="area">波形の表示領域</param>
            /// <param name="window">表示する時間窓 [s]</param>
            public GraphInfo([In] SamplingConfig1_0_0 samplingConfig, [In] double[][] waves, [In] Rectangle area, [In] RangeD window)
            {
                graphArea_ = area;
                timeWindow_ = window;
                // Must run before MakeFoldedWaves, because FoldWave reads samplingConfigs_[i] to
                // get the samples per period.
                SetMeasSamplingConfig(samplingConfig);
                // Stores the caller's array references, so the caller and this object share the
                // same wave arrays; waves needs at least aoiCount entries or indexing throws.
                for (var i = 0; i < aoiCount; ++i) waves_[i] = waves[i];
                MakeFoldedWaves();
                Initialize();
            }

            /// <summary>
            /// サンプリング条件をもとにした駆動波形のグラフ情報を作る
            /// </summary>
            /// <param name="samplingConfig">計測のサンプリング条件</param>
            /// <param name="area">波形の表示領域</param>
            public GraphInfo([In] SamplingConfig1_0_0 samplingConfig, [In] Rectangle area)
            {
                graphArea_ = area;
                SetDefaultDriveWaves(samplingConfig);
                // Runs after SetDefaultDriveWaves so the window spans the lock-in period as that
                // call leaves it.
                timeWindow_ = new RangeD(0.0, lockInPeriod_);
                Initialize();
            }

            /// <summary>
            /// カーソル、ベースライン、縦倍率、表示状態を初期状態にする
            /// </summary>
            private void Initialize()
            {
                // Time cursors start at the two ends of the window, so they always bracket the
                // whole visible span after construction or re-initialization.
                leftCursor_ = timeWindow_.Lower;
                rightCursor_ = timeWindow_.Upper;
                // Baselines are set before the scale; the indexer needs both, but neither call
                // depends on the other.
                SetBaseLinesCenter();
                SetJustVDiv();
                for (var i = 0; i < aoiCount; ++i)
                {
                    // Value cursors use the raw wave, not the folded copy; SetVCursorPpForFolding
                    // is the folded counterpart.
                    SetVCursorPp(i);
                    visibleList_[i] = Default.visible;
                }
            }
            #endregion

            #region 波形とサンプリング条件
            /// <summary>AOI ごとの波形</summary>
            public double[][] Waves => waves_;

            public double[] get_Waves([In] int i) => waves_[i];

            /// <summary>
            /// AOI に波形を配置する。サンプリング条件は samplingPeriods_[i] と lockInPeriod_
            /// </summary>
            public void set_Waves([In] int i, [In] double[] wave)
            {
                // Does not refold: foldedWaves_[i] keeps the old fold until MakeFoldedWaves runs
                // again.
                waves_[i] = wave;
                // The new config pairs the wave with samplingPeriods_[i] and lockInPeriod_ as they
                // are now, so set those before placing the wave.
                samplingConfigs_[i] = new SamplingConfig1_0_0(samplingPeriods_[i], lockInPeriod_);
            }

            /// <summary>
            /// Returns the internal array itself, so assigning into it changes this object's waves
            /// without updating configs or folds.
            /// </summary>
            public double[][] GetWaves() => waves_;

            public double[][] GetFoldedWaves() => foldedWaves_;

            public double[] get_FoldedWaves([In] int i) => foldedWaves_[i];

            /// <summary>AOI ごとのサンプリング条件</summary>
            public SamplingConfig1_0_0[] SamplingConfig => samplingConfigs_;

            public SamplingConfig1_0_0 get_SamplingConfig([In] int i) => samplingConfigs_[i];

            /// <summary>ロックイン周期 [s]</summary>
            public double LockInPeriod => lockInPeriod_;

            /// <summary>
            /// 計測のサンプリング条件 (複製) を取得する
            /// </summary>
            public SamplingConfig1_0_0 GetMeasSamplingConfig() => samplingConfigs_[0].Clone();

            /// <summary>
            /// 計測のサンプリング条件を全 AOI に設定する
            /// </summary>
            public void SetMeasSamplingConfig([In] SamplingConfig1_0_0 samplingConfig)
            {
                for (var i = 0; i < aoiCount; ++i)
                {
                    // Each AOI gets its own clone, so set_Waves can later replace one AOI's config
                    // without touching the others.
                    samplingConfigs_[i] = samplingConfig.Clone();
                    samplingPeriods_[i] = samplingConfig.SamplingPeriod;
                }
                lockInPeriod_ = samplingConfig.LockInPeriod;
            }

            /// <summary>
            /// Reads AOI 0 only; after set_Waves(0, …) this is the config built there, not
            /// necessarily the one last passed to SetMeasSamplingConfig.
            /// </summary>
            public double GetMeasSamplingPeriod() => samplingConfigs_[0].SamplingPeriod;

            /// <summary>
            /// 全 AOI の波形をロックイン周期 1 周期に折り返す
            /// </summary>
            public void MakeFoldedWaves()
            {
                // Every waves_[i] must be set, since FoldWave reads its Length.
                for (var i = 0; i < aoiCount; ++i) foldedWaves_[i] = FoldWave(samplingConfigs_[i], waves_[i]);
            }

            /// <summary>
            /// サンプリング条件をもとにした駆動波形 (ロックイン周期 1 周期の振幅 1 の正弦波、両端を含む) を作る
            /// </summary>
            private static double[] MakeDefaultDriveWave([In] SamplingConfig1_0_0 samplingConfig)
            {
                // One extra sample closes the period, matching the count + 1 layout that FoldWave
                // produces.
                var count = samplingConfig.SamplingCountPerPeriod;
                var wave = new double[count + 1];
                // Example with count 4: sin at 0, π/2, π, 3π/2, 2π gives 0, 1, 0, -1 and a value
                // near 0 at the closing end.
                for (var i = 0; i <= count; ++i) wave[i] = Math.Sin(2.0 * Math.PI * i / count);
                return wave;
            }

            /// <summary>AOI ごとの波形の時間長 [s]</summary>
            public double[] WaveTimeLengthList
            {
                get
                {
                    var list = new double[aoiCount];
                    for (var i = 0; i < aoiCount; ++i) list[i] = get_WaveTimeLengthList(i);
                    return list;
                }
            }

            /// <summary>
            /// N samples span N - 1 intervals, e.g. 101 samples at 0.01 s give 1.0 s.
            /// </summary>
            public double get_WaveTimeLengthList([In] int i) => (waves_[i].Length - 1) * samplingConfigs_[i].SamplingPeriod;

            /// <summary>AOI ごとの折り返した波形の時間長 [s]</summary>
            public double[] FoldedWaveTimeLengthList
            {
                get
                {
                    var list = new double[aoiCount];
                    // A folded wave has SamplingCountPerPeriod + 1 samples, so this is that count
                    // times the sampling period.
                    for (var i = 0; i < aoiCount; ++i) list[i] = (foldedWaves_[i].Length - 1) * samplingConfigs_[i].SamplingPeriod;
                    return list;
                }
            }

            /// <summary>AOI ごとの波形の平均値</summary>
            public double[] Averages
            {
                get
                {
                    var list = new double[aoiCount];
                    for (var i = 0; i < aoiCount; ++i) list[i] = GetAverage(i);
                    return list;
                }
            }

            /// <summary>
            /// Recomputed on every call; the indexer and GetJustStep each call it again, so each
            /// call walks the whole wave.
            /// </summary>
            private double GetAverage([In] int i)
            {
                var sum = 0.0;
                foreach (var v in waves_[i]) sum += v;
                // An empty wave gives 0.0 / 0, which is NaN.
                return sum / waves_[i].Length;
            }
            #endregion

            #region 時間軸
            /// <summary>波形の表示領域。変わればベースラインを領域内の同じ割合の位置に移す</summary>
            public Rectangle GraphArea
            {
                get { return graphArea_; }
                set
                {
                    // Built from the old area so the current baseline pixels can be turned back
                    // into positions within rangeOfBaseLine.
                    var oldMap = new DblToIntMap(rangeOfBaseLine, new Range(graphArea_.Bottom, graphArea_.Top));
                    var newMap = new DblToIntMap(rangeOfBaseLine, new Range(value.Bottom, value.Top));
                    // Maps each baseline pixel back through the old area and forward through the
                    // new one, so a baseline 25 % up the old area stays 25 % up the new one.
                    for (var i = 0; i < aoiCount; ++i) baseLines_[i] = newMap.XToF(oldMap.FToX(baseLines_[i]));
                    // Assigned last, since both maps above need the old and new areas at the same
                    // time.
                    graphArea_ = value;
                }
            }

            /// <summary>表示する時間窓 [s]</summary>
            public RangeD TimeWindow
            {
                get { return timeWindow_; }
                // Changing the window leaves the time cursors where they are, even if they fall
                // outside it.
                set { timeWindow_ = value; }
            }

            /// <summary>時刻 [s] から表示領域の横座標への変換</summary>
            public DblToIntMap TimeToViewX => new DblToIntMap(timeWindow_, new Range(graphArea_.Left, graphArea_.Right));

            /// <summary>左の時刻カーソル [s]</summary>
            public double LeftCursor
            {
                get { return leftCursor_; }
                set { leftCursor_ = value; }
            }

            /// <summary>右の時刻カーソル [s]</summary>
            public double RightCursor
            {
                get { return rightCursor_; }
                set { rightCursor_ = value; }
            }
            #endregion

            #region 縦軸
            /// <summary>
            /// AOI の値から表示領域の縦座標への変換。ベースラインが平均値、縦分割 1 つが縦倍率
            /// </summary>
            public DblToIntMap this[[In] int aoi]
            {
                get
                {
                    var division = get_VerticalDivisionList(aoi);
                    var average = GetAverage(aoi);
                    // Example: a 400-pixel-high area with verticalDivisions at 8 gives 50 pixels
                    // per division.
                    var pixelsPerDivision = (double)graphArea_.Height / verticalDivisions;
                    // Pixels above the baseline, converted to divisions and then to value; e.g.
                    // Top 50, baseline 250, 50 px/div and division 0.5 give average + 2.
                    var upper = average + (baseLines_[aoi] - graphArea_.Top) / pixelsPerDivision * division;
                    // Same for the pixels below the baseline, so the baseline pixel always maps to
                    // the wave's average.
                    var lower = average - (graphArea_.Bottom - baseLines_[aoi]) / pixelsPerDivision * division;
                    // Value range lower..upper is laid on Bottom..Top, so larger values are drawn
                    // higher.
                    return new DblToIntMap(new RangeD(lower, upper), new Range(graphArea_.Bottom, graphArea_.Top));
                }
            }

            /// <summary>AOI ごとのベースラインの縦座標</summary>
            public int[] BaseLines => baseLines_;

            /// <summary>
            /// 全 AOI のベースラインを表示領域の中央にする
            /// </summary>
            public void SetBaseLinesCenter()
            {
                var map = new DblToIntMap(rangeOfBaseLine, new Range(graphArea_.Bottom, graphArea_.Top));
                // Every AOI gets the same pixel, taken from Default.baseLine within
                // rangeOfBaseLine.
                for (var i = 0; i < aoiCount; ++i) baseLines_[i] = map.XToF(Default.baseLine);
            }

            /// <summary>
            /// AOI ごとのベースラインを表示領域を上から縦に AOI 数で分けた帯の中央にする
            /// </summary>
            public void SetBaseLinesTile()
            {
                var map = new DblToIntMap(rangeOfBaseLine, new Range(graphArea_.Bottom, graphArea_.Top));
                for (var i = 0; i < aoiCount; ++i)
                {
                    // Center of band i of aoiCount equal bands counted from the top; with 4 AOIs
                    // they sit 1/8, 3/8, 5/8 and 7/8 of the range down from Upper.
                    baseLines_[i] = map.XToF(rangeOfBaseLine.Upper - rangeOfBaseLine.Difference * (2 * i + 1) / (2 * aoiCount));
                }
            }

            /// <summary>AOI ごとの縦倍率の段階</summary>
            public int[] VerticalDivisionIndexes => verticalDivisionIndexes_;

            public int get_VerticalDivisionIndexes([In] int i) => verticalDivisionIndexes_[i];

            /// <summary>
            /// The index is stored as given; get_VerticalDivisionList reads it as an offset from
            /// justDivisionIndex.
            /// </summary>
            public void set_VerticalDivisionIndexes([In] int i, [In] int index) => verticalDivisionIndexes_[i] = index;

            /// <summary>AOI ごとの縦倍率 (縦分割 1 つ当たりの値)</summary>
            public double[] VerticalDivisionList
            {
                get
                {
                    var list = new double[aoiCount];
                    for (var i = 0; i < aoiCount; ++i) list[i] = get_VerticalDivisionList(i);
                    return list;
                }
            }

            private double get_VerticalDivisionList([In] int i)
            {
                // justDivisionIndex means the fitting step; each index above it moves one step
                // coarser (1 → 2 → 5 → 10) and shrinks the drawn wave.
                return StepToDivision(GetJustStep(i, verticalDivisions) + verticalDivisionIndexes_[i] - justDivisionIndex);
            }

            /// <summary>
            /// 全 AOI の波形が表示領域の縦分割全体に収まる縦倍率にする
            /// </summary>
            public void SetJustVDiv()
            {
                // With every index at justDivisionIndex, get_VerticalDivisionList yields the
                // fitting scale for each AOI.
                for (var i = 0; i < aoiCount; ++i) verticalDivisionIndexes_[i] = justDivisionIndex;
            }

            /// <summary>
            /// AOI ごとの波形が縦分割の 1/4 (Tile の帯) に収まる縦倍率にする
            /// </summary>
            public void SetQuarterVDiv()
            {
                for (var i = 0; i < aoiCount; ++i)
                {
                    // Shifts the index by the step difference between fitting into
                    // verticalDivisions / aoiCount divisions and into all of them, so the scale
                    // becomes the fit for one band.
                    var index = justDivisionIndex + GetJustStep(i, verticalDivisions / aoiCount) - GetJustStep(i, verticalDivisions);
                    // Capped at the last list position; no lower bound is applied here.
                    verticalDivisionIndexes_[i] = Math.Min(index, divisionListCount - 1);
                }
            }

            /// <summary>
            /// 平均値を中央にした波形が divisions 個の縦分割に収まる最小の縦倍率の段階を求める
            /// </summary>
            /// <param name="aoi">AOI</param>
            /// <param name="divisions">縦分割の数</param>
            /// <returns>段階 (StepToDivision で縦倍率になる)</returns>
            private int GetJustStep([In] int aoi, [In] int divisions)
            {
                var minAndMax = General.GetMinAndMaxValues(waves_[aoi]);
                var average = GetAverage(aoi);
                // Twice the larger deviation from the average, spread over the divisions: the
                // value per division needed when the average sits in the middle.
                var wanted = Math.Max(minAndMax.Upper - average, average - minAndMax.Lower) * 2.0 / divisions;
                // A flat wave (0) or a NaN average returns step 0, which avoids Log10 of zero or
                // NaN.
                if (!(wanted > 0.0)) return 0;
                // Starts at the 1 × 10^n step at or below wanted; e.g. wanted 0.7 gives
                // floor(log10 0.7) = -1 and step -3, which is 0.1.
                var step = 3 * (int)Math.Floor(Math.Log10(wanted));
                while (StepToDivision(step) < wanted) ++step;
                return step;
            }

            /// <summary>
            /// 段階を縦倍率 1, 2, 5, 10, 20, 50, ... にする (段階 0 が 1)
            /// </summary>
            private static double StepToDivision([In] int step)
            {
                // Floor (not truncation) keeps negative steps right: step -1 gives decade -1 and
                // position 2, which is 5 × 10^-1 = 0.5.
                var decade = (int)Math.Floor(step / 3.0);
                var candidates = new[] { DivisionCandidate.one, DivisionCandidate.two, DivisionCandidate.five };
                // The position within the decade picks one, two or five, and the decade scales it
                // by powers of ten; e.g. step 4 is two × ten^1.
                return (int)candidates[step - decade * 3] * Math.Pow((int)DivisionCandidate.ten, decade);
            }
            #endregion

            #region 値カーソル
            /// <summary>AOI ごとの下の値カーソル</summary>
            public double[] LowerCursors => lowerCursors_;

            public double get_LowerCursors([In] int i) => lowerCursors_[i];

            public void set_LowerCursors([In] int i, [In] double value) => lowerCursors_[i] = value;

            /// <summary>AOI ごとの上の値カーソル</summary>
            public double[] UpperCursors => upperCursors_;

            public double get_UpperCursors([In] int i) => upperCursors_[i];

            public void set_UpperCursors([In] int i, [In] double value) => upperCursors_[i] = value;

            /// <summary>
            /// AOI の値カーソルを波形の最小値と最大値にする
            /// </summary>
            public void SetVCursorPp([In] int aoi)
            {
                var minAndMax = General.GetMinAndMaxValues(waves_[aoi]);
                // The cursors span the raw wave's full range, including samples outside the
                // current time window.
                lowerCursors_[aoi] = minAndMax.Lower;
                upperCursors_[aoi] = minAndMax.Upper;
            }

            /// <summary>
            /// AOI の値カーソルを折り返した波形の最小値と最大値にする
            /// </summary>
            public void SetVCursorPpForFolding([In] int aoi)
            {
                // Uses the folded copy, so MakeFoldedWaves must have run for this AOI.
                var minAndMax = General.GetMinAndMaxValues(foldedWaves_[aoi]);
                lowerCursors_[aoi] = minAndMax.Lower;
                upperCursors_[aoi] = minAndMax.Upper;
            }

            /// <summary>
            /// 値カーソルの入力欄の機能：最も粗い縦倍率でベースラインを表示領域の端に置いても全 AOI の表示範囲が入り、最も細かい縦倍率の 1/10 刻み
            /// </summary>
            public NumericUpDownFeature IdentifyVCursorFeature()
            {
                // Starts inverted so the first AOI's values replace both ends through Min and Max.
                var limits = new RangeD(double.MaxValue, double.MinValue);
                var increment = double.MaxValue;
                for (var i = 0; i < aoiCount; ++i)
                {
                    var justStep = GetJustStep(i, verticalDivisions);
                    var average = GetAverage(i);
                    // Value per division at the coarsest index (divisionListCount - 1) times
                    // verticalDivisions: the full span seen with the baseline at one edge.
                    var range = StepToDivision(justStep + divisionListCount - 1 - justDivisionIndex) * verticalDivisions;
                    limits.Lower = Math.Min(limits.Lower, average - range);
                    limits.Upper = Math.Max(limits.Upper, average + range);
                    // The finest index (0) gives the smallest value per division; a tenth of that
                    // is the spin step.
                    increment = Math.Min(increment, StepToDivision(justStep - justDivisionIndex) / ten);
                }
                // Decimal places follow the increment, e.g. 0.02 gives floor(log10) = -2 and 2
                // places, while 5 gives 0.
                var decimalPlaces = Math.Max(0, -(int)Math.Floor(Math.Log10(increment)));
                return new NumericUpDownFeature(limits, increment, decimalPlaces);
            }
            #endregion

            #region 表示状態
            /// <summary>AOI ごとの表示状態</summary>
            public bool[] VisibleList => visibleList_;

            public bool get_VisibleList([In] int i) => visibleList_[i];

            public void set_VisibleList([In] int i, [In] bool visible) => visibleList_[i] = visible;
            #endregion
        }
    }
}
