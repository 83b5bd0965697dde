/*
 * Batch-enhances a list of image files on a worker thread while this dialog shows progress, then
 * writes each result into a target folder in a chosen format. The constructor stores the settings,
 * Load starts an AoThread running SaveHandler, and each file is handled by Execute. Execute builds
 * a one-byte-per-pixel intensity image and its histogram, turns them into a 256-entry tone curve
 * (histogram equalisation, gamma, or the average of both), and maps every R, G and B byte through
 * it. Progress counts go back through SaveCallbackHandler, which closes the dialog when all files
 * are done or the thread reports an error.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Runtime.InteropServices;
using Caldafen.Image;
using DaldeRex;

namespace Caldafen.Application
{
    public partial class SaveImageProgress
        : Form
    {
        private abstract class ThreadYieldTime
        {
            /// <summary>
            /// Passed to the AoThread constructor in SaveProgress_Load as its yield-time argument.
            /// </summary>
            public const Int32
            save = 100;
        }

        private const Int32
            minimumPixelSize = 16;

        private const String
            dot = ".";

        private EnhanceConfig
            config;

        private String[]
            fileNameList_;

        private ImageFileType
            imageFileFormat_;

        private String
            savePath_;

        private AoThread
            saveThread;

        /// <summary>
        /// Cancel and normal completion both end here; SaveCallbackHandler calls this method when
        /// the count reaches the end or on error. A failing Stop is only reported in a message box,
        /// and the dialog still closes with DialogResult.OK either way.
        /// </summary>
        private void btnStop_Click(Object sender, EventArgs e)
        {
            try
            {
                if (saveThread != null)
                {
                    saveThread.Stop();
                }
            }
            catch (AoException t)
            {
                MessageBox.Show(t.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

            DialogResult = DialogResult.OK;

            this.Close();
        }

        private void SaveImageProgress_Load(Object sender, EventArgs e)
        {
            Int32
                r;
            // The thread runs SaveHandler as its body and routes messages to SaveCallbackHandler
            // on the form's side.
            var t = new AoThread(Text,
                new ThreadStart(SaveHandler),
                ThreadPriority.Highest,
                ThreadYieldTime.save,
                new AoThreadEventHandler(SaveCallbackHandler),
                this);

            saveThread = t;
            t.Activate();

            saveThread.Start();

            // The label and progress bar use the file count as their maximum, matching the largest
            // value SaveHandler reports.
            r = fileNameList_.Length;

            lblTotalCount.Text = r.ToString();

            prgProgress.Minimum = 0;
            prgProgress.Maximum = r;
        }

        /// <summary>
        /// Runs on every close, including the one started by btnStop_Click, so the worker is also
        /// terminated after a normal finish.
        /// </summary>
        private void SaveImageProgress_FormClosing(Object sender, FormClosingEventArgs e)
        {
            if (saveThread != null)
            {
                saveThread.TerminateThread();
            }
        }

        /// <summary>
        /// Loads one file, enhances it according to config, and saves it under savePath_. It may
        /// throw; SaveHandler catches only AoException, so one bad file of that kind does not end
        /// the batch.
        /// </summary>
        private void Execute([In]Int32 fileIndex)
        {
            Byte[]
                intensityImage;

            Range
                limits = new Range(0, 1);

            Int32[]
                histogram;

            String
                filePath = fileNameList_[fileIndex];

            Bitmap
                source = Variety.LoadImageFile(filePath),
                output;


            ////**** Make Histogram for only intensity image***************************************

            intensityImage = MakeIntensityImage(source, out limits);

            // The histogram has 256 bins and its counts add up to the pixel count, which
            // MakeAutoEnhanceCurve relies on to reach the top of its range.
            histogram = MakeHistogram(intensityImage);


            ////****Now limits variable is limits for intensity image.

            output = null;

            // At this point limits holds the source's own lowest and highest intensity. Any
            // IntensityOutputMethod other than the two handled below keeps that range.
            switch (config.AutoEnhanceMethod)
            {
                case AutoEnhanceMethodType.autoEnhance:
                    {

                        switch (config.IntensityOutputMethod)
                        {
                            case IntensityOutputType.outputFullRange:
                                limits = new Range(0, 255);
                                break;

                            case IntensityOutputType.manualRange:
                                limits = config.Limits;
                                break;
                        }

                        output = AutoEnhance(source, histogram, limits);

                        break;
                    }

                case AutoEnhanceMethodType.gammaCorrection:
                    {
                        if (config.IsAutoGamma)
                        {
                            // Automatic gamma also replaces limits with the 5%..95% intensity
                            // window AutoGamma found, and the curve is stretched over that window.
                            var t = AutoGamma(
                                intensityImage,
                                histogram,
                                out limits);

                            output = GammaCorrection(source, t, limits);
                        }
                        else
                        {
                            var t = config.GammaLimits;
                            output = GammaCorrection(source, config.Gamma, t);
                        }

                        break;
                    }

                // Equalisation uses limits, while the gamma part uses gammaLimits, which is either
                // the configured range or AutoGamma's window.
                case AutoEnhanceMethodType.mixed:
                    {

                        switch (config.IntensityOutputMethod)
                        {
                            case IntensityOutputType.outputFullRange:
                                limits = new Range(0, 255);
                                break;

                            case IntensityOutputType.manualRange:
                                limits = config.Limits;
                                break;
                        }

                        Double
                            gamma = config.Gamma;

                        Range
                            gammaLimits = config.GammaLimits;

                        if (config.IsAutoGamma)
                        {
                            gamma = AutoGamma(
                                intensityImage,
                                histogram,
                                out gammaLimits);
                        }

                        output = Mixed(source, histogram, limits, gamma, gammaLimits);

                        break;
                    }
            }


            ////**** When file save ***********************************************

            filePath = Path.Combine(savePath_, Path.GetFileNameWithoutExtension(filePath) + dot + imageFileFormat_.ToString());
            // The output name is the input's base name plus a dot and the enum value's name, so
            // inputs in different folders with the same base name write to the same path. The
            // finally block releases both bitmaps even if saving throws.
            try
            {
                Variety.SaveAsImageFile(filePath, imageFileFormat_, output);
            }
            finally
            {
                if (output != null)
                {
                    output.Dispose();
                }

                source.Dispose();
            }
        }

        /// <summary>
        /// Worker loop. Each pass of the outer while handles the whole list once. It reports 0
        /// first and then i+1 after each file, giving 0,1,…,N for N files. The stop check comes
        /// before each file, so a file already being processed always finishes.
        /// </summary>
        private void SaveHandler()
        {
            while (saveThread.WaitStart())
            {
                Int32
                    i = 0,
                    j;

                saveThread.InvokeMain(0);

                while (i < fileNameList_.Length)
                {
                    if (saveThread.WaitStop())
                    {
                        saveThread.Complete();
                        break;
                    }

                    try
                    {
                        // Only AoException is swallowed. Any other exception leaves the loop and
                        // the thread body.
                        Execute(i);
                    }
                    catch (AoException)
                    {
                    }

                    j = i + 1;
                    saveThread.InvokeMain(j);
                    i = j;
                }

                saveThread.Complete();
            }
        }

        /// <summary>
        /// Runs on the form side for each message. Int32 values, the type SaveHandler passes to
        /// InvokeMain, set the counter label and the bar. A value at or above the file count closes
        /// the dialog. A null message closes it only when the thread reports an error.
        /// </summary>
        private void SaveCallbackHandler()
        {
            Int32
                n;

            var obj = saveThread.GetMsg();

            if (obj != null)
            {
                if (obj is Int32)
                {
                    n = (Int32)obj;

                    var t = fileNameList_.Length;
                    lblCurrentCount.Text = n.ToString();

                    prgProgress.Value = n;
                    if (n >= t)
                    {
                        btnStop_Click(this, EventArgs.Empty);
                    }
                }
            }
            else
            {
                if (saveThread.IsError)
                {
                    btnStop_Click(this, System.EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// auto enhance のトーンカーブを作成する
        /// </summary>
        /// <param name="histogram">ヒストグラム</param>
        /// <param name="limits">出力範囲</param>
        /// <returns>トーンカーブ</returns>
        private static Double[] MakeAutoEnhanceCurve(
            [In]Int32 totalCount,
            [In]Int32[] histogram,
            [In]Range limits)
        {
            // Builds a histogram-equalisation curve. Each input level maps to Lower plus the share
            // of pixels at or below that level, scaled by Difference. For example, with 100
            // pixels, 50 of them at or below level i, Lower 0 and Difference 255, curve[i] =
            // 127.5.
            Int32
                a,
                i = 0,
                n;

            Int32
                histogramLength = histogram.Length;

            Double
                height;

            Double
                outputDataRange = limits.Difference;
                
            Int32
                sum;

            Double[]
                curve = new Double[histogramLength];

            sum = 0;
            for (; i < histogramLength; i++)
            {
                a = histogram[i];

                n = a + sum;

                // The count is cast to Double before multiplying, so n * outputDataRange cannot
                // overflow Int32.
                height = limits.Lower + ((Double)(n) * outputDataRange / totalCount);

                curve[i] = height;

                sum = n;
            }

            return curve;
        }

        /// <summary>
        /// Levels above Upper become 255 and levels below Lower stay 0. Between them,
        /// (i−Lower)/Difference is raised to 1/gamma and scaled by 256 before being clamped to 255.
        /// For example, with Lower 10, Difference 200, gamma 2 and i=110, 0.5^0.5*256 ≈ 181.
        /// </summary>
        private static Double[] MakeGammaCurve(
            [In]Double gamma,
            [In]Range limits)
        {
            Int32
                i;

            Double
                a;

            Double[]
                answer = new Double[256];

            for (i = 0; i < 256; i = i + 1)
            {
                a = 0;

                if (i > limits.Upper)
                {
                    a = 255;
                }
                else
                {
                    if (i >= limits.Lower)
                    {
                        var t = i - limits.Lower;
                        a = Math.Pow((Double)t / limits.Difference, 1 / gamma) * 256.0;
                        var r = new RangeD(0, 255);
                        a = r.Limit(a);/// min = 0, max = 255;
                    }
                }

                answer[i] = a;
            }

            return answer;
        }

        /// <summary>
        /// constructor
        /// </summary>
        public SaveImageProgress([In]EnhanceConfig enhanceConfig,
            [In]String[] fileNameList,
            ImageFileType imageFileFormat,
            string savePath)
            : base()
        {
            // If any step before complete = true throws, the finally block disposes the partly
            // built form, and the exception still reaches the caller.
            Boolean
                complete = false;

            try
            {
                for (Int32 i = 0; i < fileNameList.Length; i++)
                {
                    String.IsNullOrEmpty(fileNameList[i]);
                }

                config = enhanceConfig;
                // The array reference is stored as given, and the FileNameList property returns
                // the same reference.
                fileNameList_ = fileNameList;

                imageFileFormat_ = imageFileFormat;
                savePath_ = savePath;

                InitializeComponent();

                complete = true;
            }
            finally
            {
                if (!complete)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// 作成した配列は、include none の配列です。 
        /// </summary>
        public static Int32[] MakeHistogram([In]Byte[] intensityImage)
        {
            // Each byte value is its own bin, so any input length works. An empty array gives all
            // zeros.
            Int32
                i;

            Int32[]
                histogram = new Int32[256];

            Array.Clear(histogram, 0, 256);

            for (i = 0; i < intensityImage.Length; i = i + 1)
            {
                var t = intensityImage[i];
                histogram[t]++;
            }

            return histogram;
        }

        /// <summary>
        /// bitmap の輝度画像（1ピクセル1バイト）を作成する。
        /// </summary>
        /// <param name="bmp">input bitmap</param>
        /// <param name="limits">output 輝度の最小値と最大値</param>
        public static Byte[] MakeIntensityImage(
            [In]Bitmap bmp,
            out Range limits)
        {
            Int32
                x,
                y,
                i,
                width = bmp.Width,
                height = bmp.Height;

            // Locking as Format24bppRgb yields 3 bytes per pixel in B, G, R order, whatever the
            // source's pixel format is.
            var data = bmp.LockBits(new Rectangle(0, 0, width, height),
                System.Drawing.Imaging.ImageLockMode.ReadOnly,
                System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            Int32
                stride = data.Stride;

            Byte[]
                pixels = new Byte[stride * height],
                intensityImage = new Byte[width * height];

            Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
            bmp.UnlockBits(data);

            for (y = 0; y < height; y = y + 1)
            {
                for (x = 0; x < width; x = x + 1)
                {
                    // Rows are addressed by stride, which can include padding, while the packed
                    // output uses width. The weights are the BT.601 luma weights. For example,
                    // pure red (B=0, G=0, R=255) gives 0.299*255 ≈ 76.
                    i = y * stride + x * 3;/// B, G, R
                    intensityImage[y * width + x] = (Byte)General.Round(
                        0.114 * pixels[i] + 0.587 * pixels[i + 1] + 0.299 * pixels[i + 2]);
                }
            }

            limits = General.GetMinAndMaxValues(intensityImage);

            return intensityImage;
        }

        /// <summary>
        /// トーンカーブを R, G, B それぞれに適用し、8ビットの RGB screen bitmap を作成する。
        /// </summary>
        /// <param name="bmp">input bitmap</param>
        /// <param name="curve">input トーンカーブ（256 要素）</param>
        public static Bitmap ApplyEnhanceCurve(
            [In]Bitmap bmp,
            [In]Double[] curve)
        {
            // Rounds and clamps the curve into a 256-byte lookup table, then maps every byte of
            // the locked buffer, padding included. The output has the same size and format, so the
            // buffer is copied back with the same layout. The curve must have at least 256
            // entries.
            Int32
                i,
                width = bmp.Width,
                height = bmp.Height;

            var rect = new Rectangle(0, 0, width, height);
            var format = System.Drawing.Imaging.PixelFormat.Format24bppRgb;
            var intensityRange = new Range(Byte.MinValue, Byte.MaxValue);

            Byte[]
                table = new Byte[256];

            for (i = 0; i < 256; i = i + 1)
            {
                table[i] = (Byte)intensityRange.Limit(General.Round(curve[i]));
            }

            var data = bmp.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadOnly, format);

            Byte[]
                pixels = new Byte[data.Stride * height];

            Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
            bmp.UnlockBits(data);

            for (i = 0; i < pixels.Length; i = i + 1)
            {
                pixels[i] = table[pixels[i]];
            }

            var output = new Bitmap(width, height, format);
            data = output.LockBits(rect, System.Drawing.Imaging.ImageLockMode.WriteOnly, format);
            Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
            output.UnlockBits(data);

            return output;
        }

        /// <summary>
        /// auto enhance を行い、8ビットの RGB screen bitmap を作成する。
        /// </summary>
        /// <param name="bmp">input bitmap</param>
        /// <param name="histogram">input 作成した histogram 配列</param>
        /// <param name="limits">input 出力用範囲</param>
        public static Bitmap AutoEnhance(
            [In]Bitmap bmp,
            [In]Int32[] histogram,
            [In]Range limits)
        {

            Double[]
                curve;

            Int32
                a,
                b;

            // width*height is the total pixel count, which equals the histogram's sum when the
            // histogram came from this bitmap's intensity image.
            var s = bmp.Size;

            a = s.Width;
            b = s.Height;

            curve = MakeAutoEnhanceCurve(
                b * a,
                histogram,
                limits);

            return ApplyEnhanceCurve(bmp, curve);
        }

        /// <summary>
        /// Auto gamma の値を返す
        /// </summary>
        public static Double AutoGamma(
            [In]Byte[] intensityImage,
            [In]Int32[] histogram,
            out Range limits)
        {
            // Picks a gamma from the intensity spread. limitStart is the first level where the
            // running count passes 5% of all pixels, and limitEnd is the first where it passes
            // 95%. The window is then split at its middle, and the ratio of the lower half's pixel
            // count to the upper half's sets gamma. The result is rounded to one decimal and
            // clamped by EnhanceConfig.gammaRange.
            Double
                a;

            Int32
                mutableCounter = 256,
                mutableStart = 0;

            Double
                sumOfHistogram,
                linearRatio = (Double)intensityImage.Length * 0.05,
                allRatio = (Double)intensityImage.Length * 0.95;

            Boolean
                continueLinear = false,
                continueAllArea = false;

            Int32
                limitStart = 0,
                limitEnd = 0,
                middle,
                n1,
                n2,
                i;

            /////////////////Make Condition//////////////////////

            sumOfHistogram = 0;
            do
            {
                sumOfHistogram = sumOfHistogram + histogram[mutableStart];

                if ((sumOfHistogram > linearRatio) && (continueLinear == false))
                {
                    limitStart = mutableStart;
                    continueLinear = true;
                }

                if ((sumOfHistogram > allRatio) && (continueAllArea == false))
                {
                    limitEnd = mutableStart;
                    continueAllArea = true;
                }

                mutableStart++;
            }
            while (mutableStart < mutableCounter);

            // These adjustments keep limitStart at least 1 and limitEnd strictly above it. For
            // example, if every pixel is 128, both are 128, so limitStart becomes 127 and limitEnd
            // stays 128.
            if (limitStart == limitEnd)
            {
                limitStart = limitStart + -1;
            }

            limitStart = (limitStart > 0) ? limitStart : 1;

            if (limitEnd <= limitStart)
            {
                limitEnd = limitStart + 1;
            }

            Range
                oLimits = new Range(limitStart, limitEnd);

            limits = oLimits;

            middle = ((limitEnd - limitStart) / 2) + limitStart;

            n1 = 0;
            n2 = 0;

            for (i = limitStart; i <= limitEnd; i++)
            {

                if (i <= middle)
                {
                    n1 = n1 + histogram[i];
                }
                else
                {
                    n2 = n2 + histogram[i];
                }
            }

            // Equal halves give (1*0.2+1.5)*10 = 17, which becomes 1.7. The all-128 example gives
            // n1 = 0, so the result is 1.5.
            a = General.Round(((Double)n1 / (Double)n2 * 0.2 + 1.5) * 10.0) / 10.0;

            var t = EnhanceConfig.gammaRange;
            return t.Limit(a);
        }

        /// <summary>
        /// ガンマ補正を行
        /// 出力 8ビット screen bitmap
        /// </summary>
        /// <param name="bmp">Input bitmap</param>
        /// <param name="gamma">input gamma</param>
        /// <param name="limits">input output range</param>
        public static Bitmap GammaCorrection(
            [In]Bitmap bmp,
            [In]Double gamma,
            [In]Range limits)
        {
            Double[]
                curve;

            var t = bmp.Size;

            curve = MakeGammaCurve(gamma, limits);

            return ApplyEnhanceCurve(bmp, curve);
        }

        /// <summary>
        /// Averages the equalisation curve and the gamma curve entry by entry before applying them.
        /// For example, if they give 100 and 200 for a level, the combined value is 150. Both
        /// curves have 256 entries for a 256-bin histogram.
        /// </summary>
        public static Bitmap Mixed(
            [In]Bitmap bmp,
            [In]Int32[] histogram,
            [In]Range limits,
            [In]Double gamma,
            [In]Range gammaLimits)
        {
            Int32
                t;

            Double[]
                autoEnhance,
                gammaCorrection;

            var size = bmp.Size;
            var width = size.Width;

            autoEnhance = MakeAutoEnhanceCurve(
                size.Height * width,
                histogram,
                limits);

            gammaCorrection = MakeGammaCurve(gamma, gammaLimits);

            for (t = 0; t < autoEnhance.Length; t = t + 1)
            {
                autoEnhance[t] = (gammaCorrection[t] + autoEnhance[t]) * 0.5;
            }

            return ApplyEnhanceCurve(bmp, autoEnhance);
        }

        /// <summary>
        /// Returns the array stored by the constructor.
        /// </summary>
        public String[] FileNameList
        {
            get { return fileNameList_; }
        }

        public ImageFileType ImageFileFormat
        {
            get { return imageFileFormat_; }
        }

        public string SavePath
        {
            get { return savePath_; }
        }
    }
}
