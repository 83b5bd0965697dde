/*
 * Starts one window chosen by the first command-line argument. Main accepts only names listed in
 * windowNames, turns on visual styles, and then asks CreateWindow to build the form. CreateWindow
 * switches on the name. For image views it loads FILE through LoadImage, and for the two CSV views
 * it parses FILE itself. Any null result, whether from missing arguments, an unknown name or a
 * null image, ends in the usage text and exit code 1.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DaldeRex;

namespace Caldafen.Application
{
    /// <summary>
    /// Caldafenの起動：第1引数で名付けたウィンドウを作って実行します。
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// 起動できるウィンドウの名前
        /// </summary>
        public static readonly string[] windowNames =
        {
            "LicenseActivation",
            "ImageProcessView",
            "HistogramView",
            "LineProfileView",
            "AreaStatisticsView",
            "Deconvolution",
            "StereoViewer",
            "UltrasonicMicroscope",
            "MultiLoadAndSave",
            "BandLimitation",
            "WaveAnalysis",
            "GraphViewer",
        };


        /// <summary>
        /// 名前のウィンドウを作ります。引数が足りないときや名前が不明なときはnullを返します。
        /// </summary>
        /// <param name="args">WINDOW [FILE]</param>
        /// <returns>作ったウィンドウ</returns>
        public static Form CreateWindow([In] string[] args)
        {
            // CreateWindow is public, so it checks the length itself rather than relying on Main's
            // check; an empty array yields null instead of an index error on args[0].
            if (args.Length == 0)
            {
                return null;
            }
            // Every name in windowNames has a case below. A name added to the list without a case
            // falls to default and leads to the usage message.
            switch (args[0])
            {
                case "LicenseActivation":
                    return new LicenseActivation(new LicenseControl(0));
                case "Deconvolution":
                    return new Deconvolution();
                case "StereoViewer":
                    return new StereoViewer();
                case "UltrasonicMicroscope":
                    return new UltrasonicMicroscope();
                case "MultiLoadAndSave":
                    return new MultiLoadAndSave(new EnhanceConfig());
                case "BandLimitation":
                    return new BandLimitation();
                case "ImageProcessView":
                    {
                        Caldafen.Image.SimpleImage image = LoadImage(args);
                        // A missing FILE makes LoadImage return null, and that null passes
                        // straight back so Main prints usage.
                        return image == null ? null : new Caldafen.ImageProcess.ImageProcessView(image);
                    }
                case "HistogramView":
                    {
                        Caldafen.Image.SimpleImage image = LoadImage(args);
                        // An empty delegate is passed as the change callback, so nothing outside
                        // the view is told of changes made in this standalone window.
                        return image == null ? null : new Caldafen.ImageProcess.HistogramView(
                            image, Caldafen.Image.ColorMapBar.thresholdRange, image.GetMinAndMaxValues(), delegate { });
                    }
                case "LineProfileView":
                    {
                        Caldafen.Image.SimpleImage image = LoadImage(args);
                        if (image == null)
                        {
                            return null;
                        }
                        int w = image.PixelSize.Width;
                        int h = image.PixelSize.Height;
                        // Each rectangle reads as a start point plus an offset to the end point:
                        // the middle row, the middle column, the main diagonal, and, through the
                        // negative height 1 - h, the diagonal from bottom-left to top-right. For
                        // example, with w = 640 and h = 480 the first one starts at (0, 240) with
                        // offset (639, 0).
                        System.Drawing.Rectangle[] loiList =
                        {
                            new System.Drawing.Rectangle(0, h / 2, w - 1, 0),
                            new System.Drawing.Rectangle(w / 2, 0, 0, h - 1),
                            new System.Drawing.Rectangle(0, 0, w - 1, h - 1),
                            new System.Drawing.Rectangle(0, h - 1, w - 1, 1 - h),
                        };
                        return new Caldafen.ImageProcess.LineProfileView(image, loiList, null);
                    }
                case "AreaStatisticsView":
                    {
                        Caldafen.Image.SimpleImage image = LoadImage(args);
                        if (image == null)
                        {
                            return null;
                        }
                        int w = image.PixelSize.Width;
                        int h = image.PixelSize.Height;
                        // The four quadrants use last-minus-first extents, so odd sizes still
                        // tile. With w = 641, w / 2 = 320: the left quadrants get width 319 (x
                        // 0..319) and the right ones start at 320 with width 320 (x 320..640).
                        System.Drawing.Rectangle[] aoiList =
                        {
                            new System.Drawing.Rectangle(0, 0, w / 2 - 1, h / 2 - 1),
                            new System.Drawing.Rectangle(w / 2, 0, w - 1 - w / 2, h / 2 - 1),
                            new System.Drawing.Rectangle(0, h / 2, w / 2 - 1, h - 1 - h / 2),
                            new System.Drawing.Rectangle(w / 2, h / 2, w - 1 - w / 2, h - 1 - h / 2),
                        };
                        return new Caldafen.ImageProcess.AreaStatisticsView(image, aoiList, null);
                    }
                case "WaveAnalysis":
                    {
                        // 4 AOI の波形 (1 列が 1 AOI、1 行が 1 標本) と、ホストのロックイン (ロックイン周期の振幅と位相)
                        if (args.Length < 2)
                        {
                            return null;
                        }
                        // Every line must be numeric and comma-separated, with at least four
                        // fields here, and double.Parse uses the current culture. A header line or
                        // a short row throws instead of returning null.
                        string[][] rows = Array.ConvertAll(System.IO.File.ReadAllLines(args[1]), line => line.Split(','));
                        Caldafen.SignalProcess.SamplingConfig1_0_0 config = new Caldafen.SignalProcess.SamplingConfig1_0_0();
                        double[][] waves = new double[4][];
                        double[] amps = new double[4];
                        double[] phases = new double[4];
                        for (int aoi = 0; aoi < waves.Length; ++aoi)
                        {
                            waves[aoi] = Array.ConvertAll(rows, row => double.Parse(row[aoi]));
                            // Only whole periods are used: with 1050 rows and 100 samples per
                            // period, count is 1050 / 100 * 100 = 1000. With fewer rows than one
                            // period, count is 0, the amplitude becomes 0/0 = NaN, and the phase
                            // is Atan2(0, 0) = 0.
                            int count = waves[aoi].Length / config.SamplingCountPerPeriod * config.SamplingCountPerPeriod;
                            double re = 0.0, im = 0.0;
                            for (int i = 0; i < count; ++i)
                            {
                                // Correlates each sample with a cosine and a sine at the lock-in
                                // frequency, where the phase advances by 2π · SamplingPeriod /
                                // LockInPeriod per sample.
                                double angle = 2.0 * Math.PI * i * config.SamplingPeriod / config.LockInPeriod;
                                re += waves[aoi][i] * Math.Cos(angle);
                                im += waves[aoi][i] * Math.Sin(angle);
                            }
                            // Over whole periods, a sinusoid of amplitude A gives a correlation
                            // magnitude of A · count / 2, which the factor 2 / count turns back
                            // into A.
                            amps[aoi] = 2.0 * Math.Sqrt(re * re + im * im) / count;
                            phases[aoi] = Math.Atan2(im, re);
                        }
                        return new Caldafen.SignalProcess.WaveAnalysis(config, waves, amps, phases);
                    }
                case "GraphViewer":
                    {
                        // x, y の 2 列
                        if (args.Length < 2)
                        {
                            return null;
                        }
                        // Column 0 gives the x values and column 1 the y values, row by row, so
                        // both arrays have one entry per line.
                        string[][] rows = Array.ConvertAll(System.IO.File.ReadAllLines(args[1]), line => line.Split(','));
                        return new Caldafen.SignalProcess.GraphViewer(Array.ConvertAll(rows, row => double.Parse(row[0])),
                                                                      Array.ConvertAll(rows, row => double.Parse(row[1])));
                    }
                default:
                    return null;
            }
        }


        /// <summary>
        /// FILE の画像ファイルを、プロジェクトの読み込み（Variety）で輝度の SimpleImage にします。FILE がなければ null を返します。
        /// </summary>
        /// <param name="args">WINDOW FILE</param>
        /// <returns>読み込んだ画像</returns>
        private static Caldafen.Image.SimpleImage LoadImage([In] string[] args)
        {
            // FILE is the second argument, and without it the result is null. Otherwise the result
            // is whatever Variety.LoadIntensityImage returns for that path.
            return args.Length < 2 ? null : Caldafen.Image.Variety.LoadIntensityImage(args[1]);
        }


        [STAThread]
        public static int Main([In] string[] args)
        {
            Form window = null;
            // Only known names go on to set up Windows Forms, so a mistyped name goes straight to
            // the usage output.
            if (args.Length > 0 && Array.IndexOf(windowNames, args[0]) >= 0)
            {
                // These two calls come before CreateWindow because Windows Forms rejects
                // SetCompatibleTextRenderingDefault once a window has been created.
                System.Windows.Forms.Application.EnableVisualStyles();
                System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
                window = CreateWindow(args);
            }
            if (window == null)
            {
                Console.Error.WriteLine("usage: Caldafen.exe WINDOW [FILE]");
                Console.Error.WriteLine("WINDOW: " + string.Join(", ", windowNames));
                return 1;
            }
            // Run blocks until the window closes, and only then does the process report success
            // with 0.
            System.Windows.Forms.Application.Run(window);
            return 0;
        }
    }
}
