using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Numerics;
using System.Runtime.InteropServices;
using DaldeRex;
using DaldeRex.ClassExtension;
using Caldafen.Image;

namespace Caldafen.SignalProcess
{
    /// <summary>
    /// AOI画像データの演算結果の波形、光学特性の波形、色度の波形、輝度の波形を解析画面上に表示する
    /// </summary>
#pragma warning disable CS0628 // HelpfulForm についてセキュリティ保護可能メンバーが新たに 'new' で公開されています
    public partial class WaveAnalysis : HelpfulForm
#pragma warning restore CS0628 // HelpfulForm についてセキュリティ保護可能メンバーが新たに 'new' で公開されています
    {

        /// <summary>
        /// verticalAxes の状態を示す変数
        /// </summary>
        private enum MouseArea
        {
            /// <summary>
            /// -1 marks that no region is under the mouse.
            /// </summary>
            none = -1,
            hCursor = 0,
            baseLine = 1,
            vCursor = 2,
        }

        /// <summary>
        /// タイムバーの応答区間の位置を示す変数
        /// </summary>
        [SuppressMessage ("Style", "IDE1006:命名スタイル", Justification = "<保留中>")]
        private enum ResponseZoneOfTimeBar
        {
            /// <summary>
            /// -1 marks that no part of the time bar is being dragged.
            /// </summary>
            none = -1,
            lowerthreshold = 0,
            upperThreshold = 1,
            betweenThresholds = 2
        }

        /// <summary>
        /// グラフごとの領域、名前を保持
        /// </summary>
        private partial class GraphInfo
        {
            /// <summary>
            /// サンプリング条件をもとにした駆動波形を取得して AOI に配置する
            /// </summary>
            /// <param name="samplingConfig">設定されているサンプリング条件</param>
            /// <param name="selectedAoi">選択されている AOI</param>
            public void SetDefaultDriveWave ([In] SamplingConfig1_0_0 samplingConfig, [In] int selectedAoi) {
                // selectedAoi must be in 0..aoiCount-1. The sampling period is kept per AOI, while
                // the lock-in period is a single value, so the last call sets it for every AOI.
                samplingPeriods_[selectedAoi] = samplingConfig.SamplingPeriod;
                lockInPeriod_ = samplingConfig.LockInPeriod;
                set_Waves (selectedAoi, MakeDefaultDriveWave (samplingConfig));
            }

            /// <summary>
            /// サンプリング条件をもとにした駆動波形を取得して AOI に配置する
            /// </summary>
            /// <param name="samplingConfig">設定されているサンプリング条件</param>
            public void SetDefaultDriveWaves ([In] SamplingConfig1_0_0 samplingConfig) {
                // Gives every AOI the same sampling condition and default drive wave.
                for (var i = 0; i < aoiCount; ++i) SetDefaultDriveWave (samplingConfig, i);
            }

            /// <summary>
            /// クラスの静的コンストラクタ
            /// </summary>
            static GraphInfo () {
                // The default base line of 0.0 falls in the middle of this range.
                rangeOfBaseLine = new RangeD (-1.0, 1.0);
            }

            /// <summary>
            /// デフォルト値
            /// </summary>
            private abstract class Default
            {
                /// <summary>
                /// 計測範囲に送られる基準の電圧値
                /// </summary>
                public const double baseLine = 0.0;
                /// <summary>
                /// グラフの表示状態
                /// </summary>
                public const bool visible = true;
            }

            /// <summary>
            /// Y軸計測範囲の分割の候補
            /// </summary>
            private enum DivisionCandidate
            {
                /// <summary>
                /// Each value equals the number of divisions it names.
                /// </summary>
                one = 1,
                two = 2,
                five = 5,
                ten = 10
            }
        }


        /// <summary>
        /// MakeCompressedWave を非同期に呼び出すデリゲート
        /// </summary>
        /// <param name="wave">指定した AOI に設定されている光学特性波形</param>
        /// <param name="compressedWave">波形を圧縮した結果</param>
        /// <param name="averageWave">圧縮されていない１ピクセル期間ごとの平均値を求めた結果</param>
        /// <param name="changePointsOfIndex">指定した AOI に設定されている光学特性波形の変化点のインデックス</param>
        /// <param name="graphArea">AOIが含まれている波形の表示領域</param>
        /// <param name="toViewX">X軸をデータの時刻から表示領域の座標に変換する関数</param>
        /// <param name="samplingPeriod">波形のサンプリング周期</param>
        /// <param name="startIndex">圧縮範囲の始点のインデックス</param>
        /// <param name="endIndex">圧縮範囲の終点のインデックス</param>
        private delegate void MakeCompressedWaveEventHandler (
            [In] double[] wave,
            [Out] RangeD[] compressedWave,
            [Out] double[] averageWave,
            [Out] int[] changePointsOfIndex,
            [In] Rectangle graphArea,
            [In] DblToIntMap toViewX,
            [In] double samplingPeriod,
            [In] int startIndex,
            [In] int endIndex);

        /// <summary>
        /// MakeCompressedWaves を非同期に呼び出すデリゲート
        /// </summary>
        /// <param name="waves">指定した AOI に設定されている光学特性波形</param>
        /// <param name="compressedWaves">波形を圧縮した結果</param>
        /// <param name="averageWaves">圧縮されていない１ピクセル期間ごとの平均値を求めた結果</param>
        /// <param name="changePointsOfIndex">光学特性波形の変化点のインデックス</param>
        /// <param name="graphArea">AOIが含まれている波形の表示領域</param>
        /// <param name="toViewX">X軸をデータの時刻から表示領域の座標に変換する関数</param>
        /// <param name="samplingPeriod">波形のサンプリング周期</param>
        /// <param name="startIndex">圧縮範囲の始点のインデックス</param>
        /// <param name="endIndex">圧縮範囲の終点のインデックス</param>
        private delegate void MakeCompressedWavesEventHandler (
            [In] double[][] waves,
            [Out] RangeD[][] compressedWaves,
            [Out] double[][] averageWaves,
            [Out] int[] changePointsOfIndex,
            [In] Rectangle graphArea,
            [In] DblToIntMap toViewX,
            [In] double samplingPeriod,
            [In] int startIndex,
            [In] int endIndex);
    }
}
