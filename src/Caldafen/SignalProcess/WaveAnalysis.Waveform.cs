/*
 * Folds a waveform into one lock-in period by averaging same-phase samples from each complete
 * period, and loads a waveform from a CSV file chosen in an open-file dialog. The fold output has
 * one extra closing sample, the layout that GraphInfo uses for its folded waves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DaldeRex;

namespace Caldafen.SignalProcess
{
    public partial class WaveAnalysis
    {
        /// <summary>
        /// 波形をロックイン周期 1 周期に折り返す：完全な周期ごとの同じ位相の標本を平均する
        /// </summary>
        /// <param name="samplingConfig">波形のサンプリング条件</param>
        /// <param name="wave">波形</param>
        /// <returns>1 周期分の波形。周期の終わり (次の周期の始め) の標本を最後に加えて両端を含む</returns>
        private static double[] FoldWave([In] SamplingConfig1_0_0 samplingConfig, [In] double[] wave)
        {
            var count = samplingConfig.SamplingCountPerPeriod;
            // Integer division drops any trailing partial period; e.g. 1050 samples at 100 per
            // period average 10 periods and ignore the last 50.
            var periodCount = wave.Length / count;
            var foldedWave = new double[count + 1];
            for (var period = 0; period < periodCount; ++period)
            {
                for (var i = 0; i < count; ++i) foldedWave[i] += wave[period * count + i];
            }
            // If the wave is shorter than one period, periodCount is 0 and each sample becomes 0.0
            // / 0, which is NaN.
            for (var i = 0; i < count; ++i) foldedWave[i] /= periodCount;
            // Copies the first sample to the end, so the fold is closed at both ends.
            foldedWave[count] = foldedWave[0];
            return foldedWave;
        }

        /// <summary>
        /// 波形の CSV ファイル (1 行が 時刻[s], 値) をファイルダイアログで選んで読み込む
        /// </summary>
        /// <returns>波形の点。キャンセルや読み込めないとき、点が 2 つ未満のときは null</returns>
        private PointD[] LoadCsvFileOfWaveform()
        {
            string fileName;
            using (var dialog = new OpenFileDialog())
            {
                dialog.Title = Msg.rstrLoadWaveformFile;
                dialog.Filter = fileDialogFilterForLoadCsvFileOfWaveform;
                dialog.RestoreDirectory = true;
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return null;
                }
                fileName = dialog.FileName;
            }

            var points = new List<PointD>();
            try
            {
                foreach (var line in File.ReadAllLines(fileName))
                {
                    // 数値でない行 (列名など) は読み飛ばす
                    var columns = line.Split(new[] { comma }, StringSplitOptions.None);
                    // Rows with fewer than two columns or with non-numeric fields are skipped;
                    // columns beyond the second are ignored, and parsing uses the current culture.
                    if (columns.Length >= 2 && double.TryParse(columns[0], out var t) && double.TryParse(columns[1], out var v))
                    {
                        points.Add(new PointD(t, v));
                    }
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                MessageBox.Show(Msg.rerrLoadWaveformFile + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return null;
            }
            // Fewer than two points cannot form a waveform, so this is reported and null is
            // returned.
            if (points.Count < 2)
            {
                MessageBox.Show(Msg.rerrShortDataLength, Text, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                return null;
            }
            return points.ToArray();
        }
    }
}
