/*
 * Runs a Hough line transform over a binary image and reports the strongest straight line. Each
 * constructor fixes the accumulator's size, allocates it and fills it straight away. MakeRhoTheta
 * splits the θ columns among worker tasks, and each task runs MakeRhoThetaHandler, which adds one
 * vote per nonzero pixel per column. FindALine then picks the highest cell, turns its row and
 * column back into ρ and θ, and caches sinθ and cosθ. ToY, ToX, YSeries and XSeries use that cache
 * to evaluate x·cosθ + y·sinθ = ρ, so they give the found line only after FindALine has been
 * called.
 */
using DaldeRex;
using Caldafen.Image;
using System;
using System.Drawing;
using System.Numerics;
using System.Runtime.InteropServices;
using Size = System.Drawing.Size;

namespace Caldafen.ImageProcess
{
    /// <summary>
    /// 画像処理：ハフ変換
    /// </summary>
    public class HoughTransform
    {
        /// <summary>
        /// Signature for one worker's share of θ columns, from startIndex to endIndex inclusive;
        /// MakeRhoTheta starts it asynchronously with BeginInvoke and waits on it with EndInvoke.
        /// </summary>
        private delegate void MakeRhoThetaEventHandler([In] int startIndex, [In] int endIndex);

        /// <summary>
        /// ハフ変換用インデックス画像のサイズの最低限度値（この値以上指定された時、欲しい結果が得られる）
        /// </summary>
        private const int minimumThetaResolution = 360;
        /// <summary>
        /// Boundary used by FindALine: θ at or below π/4 gives isXToY false, and θ above it gives
        /// true.
        /// </summary>
        private const double pi4 = Math.PI / 4.0f;
        /// <summary>
        /// Upper end of the θ range; accumulator columns 0..width-1 are mapped onto 0..π/2.
        /// </summary>
        private const double pi2 = Math.PI / 2.0f;

        //................................
        // 基本属性
        //................................

        private SimpleImage binImage_ = null;

        /// <summary>
        /// Until FindALine finds a peak, ρ, θ and isXToY keep the values from Default (1, 0 and
        /// true).
        /// </summary>
        private double rho_ = Default.rho;
        private double theta_ = Default.theta;
        private bool isXToY_ = Default.isXToY;

        //................................
        // 演算属性
        //................................

        private double sinTheta;
        /// <summary>
        /// sinTheta and cosTheta cache the sine and cosine of theta_ for ToY and ToX, and FindALine
        /// refreshes both whenever it sets theta_.
        /// </summary>
        private double cosTheta;

        //................................
        // ハフ変換の係数を格納するマップに係る属性
        //................................

        private Size pixelSizeOfRhoTheta_;

        /// <summary>
        /// Vote accumulator stored row by row: the width is the θ resolution and the height is the
        /// ρ length, so cell (ρ, column) sits at ρ·width + column.
        /// </summary>
        private int[] rhoTheta_;

        //................................
        // イベントハンドラ
        //................................
        private MakeRhoThetaEventHandler OnMakeRhoTheta;

        //................................
        // 並列タスクの関数
        //................................

        static readonly int parallelTaskCount = Environment.ProcessorCount;

        /// <summary>
        /// ハフ空間の計算                             
        /// </summary>
        /// <param name="startIndex">ハフパラメータ行列の開始位置</param>
        /// <param name="endIndex">ハフパラメータ行列の終了位置</param>
        private void MakeRhoThetaHandler([In] int startIndex, [In] int endIndex)
        {

            //................................
            // ハフ変換する平面とハフパラメータの平面は異なるので、相互の座標系のダイナミックレンジを定義する。
            // 座標系のスケール変換は、線型マッパ(Mapper)を使う。
            //................................

            //................................
            // ハフパラメータ行列(pixelSizeOfRhoTheta_)
            //    可動する範囲は、
            //    ρ: 0　～　行列の対角線ベクトルの長さ  
            //    θ: 0　～　直行する２直線で第１象限のなす角度 pi/2 
            //
            //    ハフパラメータ行列のマトリックスの座標系
            //    Ｘ: 0  ～　行列の幅
            //    Ｙ：0　～　行列の高さ
            //................................
            int wd = pixelSizeOfRhoTheta_.Width;

            //...........................................
            // Thetaを変換メソドに渡す為に(圧縮し)２次元画像をベクトル量に変換する。
            //...........................................

            Range xR = new Range(0, wd - 1);
            // Column indices are mapped onto angles in [0, π/2], so both cosθ and sinθ stay
            // non-negative and no vote lands on a negative ρ row.
            RangeD yR = new RangeD(0, pi2);
            DblToIntMap xsToType = new DblToIntMap(yR, xR);


            //................................
            // ハフ演算を実行するバイナリー画像のサイズ(BinImage)
            //    可動する範囲は、
            //    X: 0  ～　画像幅
            //    Y: 0  ～　画像高さ
            //................................
            Size binImagePixelSize = binImage_.PixelSize;
            // The image data is read as one flat row-major array, so each pixel index is split
            // into x = idx % width and y = idx / width.
            int binImageWd = binImagePixelSize.Width;


            double[] grImg = binImage_.Data;

            //.............................
            // ハフ変換
            //.............................

            for (int thr = startIndex; thr <= endIndex; ++thr)
            {
                // Each column thr of this worker's range is turned into its angle, and every
                // foreground pixel then votes once in that column.
                double theta = xsToType.FToX(thr);
                for (int idx = 0; idx < grImg.Length; ++idx)
                {
                    //...............................
                    // ただし、このままでは forループが WIDTH * HEIGHTの２重ループなので、thr：PARALLEL_TASK_COUNT毎に展開する。
                    // 且つ、rhoThetaMapは、同じサイズのルックアップテーブルが PARALLEL_TASK_COUNT毎に必要になるので、このマッピング用の配列が
                    // 調停役が必要になる。
                    // ここではスレッド内の競合は無いので、外部に設ける。
                    // 他に方法がなさそうなので。
                    //.............................


                    if (grImg[idx] != 0.0)
                    {
                        // Only nonzero pixels vote. Example: in an image 100 wide, idx 1205 is x =
                        // 5, y = 12.
                        double x_cosTheatR = Math.Cos(theta) * (idx % binImageWd);

                        // ρ is rounded to a row and then offset by the column. For that pixel at θ
                        // = 0, ρ = round(12·0 + 5·1) = 5, and with width 360 the slot is 5·360 + 0
                        // = 1800.
                        int rhoIdx = (General.Round(Math.Sin(theta) * (idx / binImageWd) + x_cosTheatR)) * wd + thr;
                        // The column part of the slot is always thr, so workers with disjoint
                        // column ranges never touch the same cell, and the plain increment needs
                        // no lock.
                        ++(rhoTheta_[rhoIdx]);   //（ハフ法）
                    }//if
                }//for
            }//for
        }

        /// <summary>
        /// ハフマップを生成する。（マルチスレッド版)
        /// </summary>        
        private void MakeRhoTheta()
        {
            // The θ resolution is the count of columns that get shared among the tasks.
            int wd = pixelSizeOfRhoTheta_.Width;
            var asyncResults = new IAsyncResult[parallelTaskCount];

            //...............................
            // rhoTheta_の初期化
            //...............................
            {
                // The accumulator is cleared first so that each run counts from zero and earlier
                // votes do not add up.
                int[] tmp = rhoTheta_;
                Array.Clear(tmp, 0, tmp.Length);
            }
            //...............................
            // ハフ変換   
            //...............................
            if (General.CheckSingleTask(parallelTaskCount, wd))
            {
                // When General.CheckSingleTask says one task is enough, all columns 0..width-1 are
                // computed on the calling thread.
                MakeRhoThetaHandler(0, wd - 1);
            }
            else
            {
                //...............................
                // タスク開始
                //...............................
                for (int i = 0; i < parallelTaskCount; ++i)
                {
                    // General.CalcParallelTaskIndex gives task i its start column, and the value
                    // it returns is passed on as that task's end index.
                    int length = General.CalcParallelTaskIndex(parallelTaskCount, wd, i, out int startIndex);
                    // OnMakeRhoTheta must already point at MakeRhoThetaHandler, which the
                    // constructors set just before calling here.
                    asyncResults[i] = OnMakeRhoTheta.BeginInvoke(startIndex, length, null, null);
                }

                //...............................
                // 終了待ち
                //...............................
                for (int i = 0; i < parallelTaskCount; ++i)
                {
                    // EndInvoke blocks until each task has finished, so the accumulator is
                    // complete when this method returns, and an exception thrown inside a task is
                    // raised again here.
                    OnMakeRhoTheta.EndInvoke(asyncResults[i]);
                }
            }
        }


        /// <summary>
        /// ハフ変換器を生成子
        /// </summary>
        /// <param name="binImage"></param>
        /// <param name="thetaResolution"></param>
        public HoughTransform([In] SimpleImage binImage, [In] int thetaResolution)
        {
            Size sizeOfBinImage =
                binImage.PixelSize;
            int widthOfBinImage =
                sizeOfBinImage.Width;
            int heightOfBinImage =
                sizeOfBinImage.Height;
            binImage_ = binImage;
            rho_ = Default.rho;
            theta_ = Default.theta;
            isXToY_ = Default.isXToY;
            // With Default.theta = 0, sinTheta starts at 0 and cosTheta starts at 1.
            sinTheta = Math.Sin(Default.theta);
            cosTheta = Math.Cos(theta_);


            // The ρ row count is General.Abs of the image width and height, rounded up; every
            // rounded ρ must stay below it for the slot to fall inside the array.
            int len =
                (int)Math.Ceiling(General.Abs(widthOfBinImage, heightOfBinImage));

            // Width is the θ column count and height is the ρ row count, matching the index
            // ρ·width + column.
            pixelSizeOfRhoTheta_ = new Size(thetaResolution, len);
            rhoTheta_ = new int[len * thetaResolution];
            // The delegate has to be set before MakeRhoTheta, because the parallel path invokes
            // it.
            OnMakeRhoTheta = MakeRhoThetaHandler;
            MakeRhoTheta();
        }

        /// <summary>
        /// ハフ変換器を生成子
        /// </summary>
        /// <param name="binImage"></param>
        public HoughTransform([In] SimpleImage binImage)
        {
            //...............................
            // θ回転と書くと横幅を使って縦軸を求め、θ回転は対角線が必要になる為、幅と高さの最大値が必要になる。
            // しかし、最大値だと足りなくなるので２倍にしました。
            //...............................

            Size sizeOfBinImage =
                binImage.PixelSize;

            int widthOfBinImage =
                sizeOfBinImage.Width;

            int heightOfBinImage =
                sizeOfBinImage.Height;

            // The default θ resolution is twice the width plus height. Example: a 100×50 image
            // gives (50 + 100)·2 = 300 columns.
            int thetaResolution =
                (heightOfBinImage + widthOfBinImage) * 2;

            binImage_ = binImage;
            rho_ = Default.rho;
            theta_ = Default.theta;
            isXToY_ = Default.isXToY;
            sinTheta = Math.Sin(Default.theta);
            cosTheta = Math.Cos(theta_);

            // From here on the steps are the same as in the other constructor: size the ρ rows,
            // allocate, bind the handler, then fill the accumulator.
            int len = (int)Math.Ceiling(General.Abs(widthOfBinImage, heightOfBinImage));
            pixelSizeOfRhoTheta_ = new Size(thetaResolution, len);
            rhoTheta_ = new int[len * thetaResolution];
            OnMakeRhoTheta = MakeRhoThetaHandler;
            MakeRhoTheta();



        }




        /// <summary>
        /// ハフ変換元のバイナリー画像の取得。
        /// </summary>
        public SimpleImage BinImage
        {
            get
            {
                return binImage_;
            }
        }

        /// <summary>
        /// θの分割数の取得。
        /// </summary>
        public int ThetaResolution
        {
            get
            {
                // The θ resolution is the accumulator width, not a separate field.
                return pixelSizeOfRhoTheta_.Width;
            }
        }

        /// <summary>
        /// p（ピー）の取得
        /// </summary>
        public double Rho
        {
            get
            {
                // Holds the row of the peak after FindALine, and Default.rho before that.
                return rho_;
            }
        }

        /// <summary>
        /// θ（シータ）を取得
        /// </summary>
        public double Theta
        {
            get
            {
                return theta_;
            }
        }

        /// <summary>
        /// ハフ平面上で、v=t1Θt2の直線かが確認できる。
        /// たとえば、Y=tanΘXの直線はハフ平面上で直角に２直線が表現される。
        /// このうち、傾きが大のほうをYTOX直線で、傾きが小のほうをXTOY直線という。
        /// </summary>
        public bool IsXToY
        {
            get
            {
                return isXToY_;
            }
        }

        /// <summary>
        /// ハフ空間のｘｙサイズ。
        /// </summary>
        public Size PixelSizeOfRhoTheta
        {
            get
            {
                return pixelSizeOfRhoTheta_;
            }
        }

        /// <summary>
        /// ハフ空間でのρ−θのマトリックスを取得。
        /// </summary>
        public int[] RhoTheta
        {
            get
            {
                // Returns the array itself and not a copy, so writes through it change the counts
                // that FindALine scans.
                return rhoTheta_;
            }
        }

        /// <summary>
        ///　画像平面上の線形状を最も表現する方程式v=t1Θt2中の t1(タンシータ)、およびt2（シーター）を算出する。ただし、前提条件は以下の通りです。
        ///　 ・タンシータが 小　⇒ isXToY : true, 
        ///　 ・大　⇒ isXToY : false。
        /// </summary>
        public void FindALine([Out] out bool isXToY)
        {
            //...............................
            // ハフ変換後のρ-θシペースを走査し最大値を検出
            //...............................
            Range minAndMax =
                General.GetMinAndMaxValues(rhoTheta_);
            // The highest vote count in the accumulator, taken from the Upper end of the range
            // General.GetMinAndMaxValues returns.
            double maxVal =
                minAndMax.Upper;

            int idx;
            // The first cell equal to the peak wins, so on a tie the lowest ρ row comes first and,
            // within it, the lowest θ column.
            for (idx = 0; idx < rhoTheta_.Length; ++idx)
            {
                if (rhoTheta_[idx] == maxVal)
                {
                    break;
                }
            }

            // If no cell matched, ρ, θ and the cached sine and cosine keep their earlier values,
            // and only isXToY is worked out again.
            if (idx < rhoTheta_.Length)
            {
                //...............................
                // 輪郭線の距離はmapの列数に反映。θは行数に反映していました。
                //...............................
                int wd =
                    pixelSizeOfRhoTheta_.Width;
                // The row gives ρ. Example: with width 360, idx 1800 gives ρ = 5 and column 0.
                rho_ = (idx / wd);

                {
                    Range xR = new Range(0, wd - 1);
                    RangeD yR = new RangeD(0, pi2);
                    DblToIntMap xsToType = new DblToIntMap(yR, xR);
                    // Uses the same column-to-angle mapping as MakeRhoThetaHandler, so the
                    // recovered θ matches the angle that cast the votes.
                    double theta = xsToType.FToX(idx % wd);

                    theta_ = theta;
                    sinTheta = Math.Sin(theta);
                    cosTheta = Math.Cos(theta_);
                }
            }

            //...............................
            // 直角に交わる２直線の方程式の特定。
            //...............................

            double p = theta_;

            // For θ in [0, π/4], cosθ is at least about 0.707, so ToX's divisor stays away from
            // zero; above π/4 the same holds for sinθ in ToY.
            if ((p >= 0.0) && (p <= pi4))
            {
                isXToY = false;
                isXToY_ = false;
            }
            else
            {
                isXToY = true;
                isXToY_ = true;
            }

        }

        /// <summary>
        /// x直線が存在として、縦軸表現を算出する。v=t1Θt2中の、
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public double ToY([In] double x)
        {
            // Solves x·cosθ + y·sinθ = ρ for y.
            return (rho_ - cosTheta * x) / sinTheta;
        }

        /// <summary>
        /// y直線が存在として、横軸表現を算出する。v=t1Θt2中の、
        /// </summary>
        /// <param name="y"></param>
        /// <returns></returns>
        public double ToX([In] double y)
        {
            // Solves x·cosθ + y·sinθ = ρ for x.
            return (rho_ - sinTheta * y) / cosTheta;
        }

        /// <summary>
        /// ハフ平面上の直線を画像平面指定された範囲でy=tanΘt1Θt2の値をλの配列で返す。
        /// </summary>
        /// <param name="xRange"></param>
        /// <returns></returns>
        public double[] YSeries([In] Range xRange)
        {
            // One entry for each integer x from Lower to Upper inclusive, stored at index x −
            // Lower.
            double[] ys = new double[xRange.Difference + 1];
            for (int x = xRange.Lower; x <= xRange.Upper; ++x)
            {
                int idx = x - xRange.Lower;
                ys[idx] = ToY(x);
            }
            return ys;
        }

        /// <summary>
        /// ハフ平面上の直線を画像平面指定された範囲でy=tanΘt1Θt2の値をλの配列で返す。
        /// </summary>
        /// <param name="yRange"></param>
        /// <returns></returns>
        public double[] XSeries([In] Range yRange)
        {
            // One entry for each integer y from Lower to Upper inclusive, stored at index y −
            // Lower.
            double[] xs = new double[yRange.Difference + 1];
            for (int y = yRange.Lower; y <= yRange.Upper; ++y)
            {

                int idx = y - yRange.Lower;
                xs[idx] = ToX(y);
            }
            return xs;
        }

        //
        // デフォルト設定の定義
        //
        private abstract class Default
        {
            /// <summary>
            /// Starting values for ρ, θ and isXToY before any line is found; theta = 0 is also
            /// where the initial sinTheta and cosTheta come from.
            /// </summary>
            public const double rho = 1;
            public const double theta = 0;
            public const bool isXToY = true;
        }
    }//class
}//namespace
