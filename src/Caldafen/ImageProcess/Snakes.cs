/*
 * Fits a closed contour of n_ control points to image edges with a greedy active-contour (snake)
 * search. MakeInitialClosedCurve places the points on the largest centred circle and records the
 * pixel path between each pair of opposite points. MakeEdgeImage stores the absolute Laplacian of
 * the source image. FirstMove samples that edge image along each path, snaps each pair to the
 * first and last detected peaks, and fills unmatched points by averaging their neighbours. Search
 * then moves each point to the nearby offset that minimises a weighted sum of edge, spacing and
 * curvature terms, so calls must follow this order.
 */
using System;
using System.Drawing;
using System.Numerics;
using System.Runtime.InteropServices;
using DaldeRex;
using Caldafen.Image;
using Caldafen.SignalProcess;

namespace Caldafen.ImageProcess
{
    public class Snakes
    {
        #region Field

        private const     int          minimumLengthOfClosedCurve = 6;
        private           SimpleImage  sourceImage_;
        private           int          n_;
        /// <summary>
        /// Angle of each point in the first half of the curve; only the first n_/2 entries are set
        /// by MakeInitialClosedCurve.
        /// </summary>
        private           double[]     thetaList;
        private           Point[]      closedCurve_;
        /// <summary>
        /// Forward differences between consecutive curve points. The parameterless EContinuity
        /// writes them and the parameterless ECurvature reads them, so EContinuity must run first.
        /// </summary>
        private           Point[]      derivativeCurve_;
        /// <summary>
        /// Absolute Laplacian of the source image, stored row-major so that Data[x + y * width] is
        /// pixel (x, y). It is null until MakeEdgeImage runs, and FirstMove, Search and EImage all
        /// read it.
        /// </summary>
        private           SimpleImage  edgeImage;
        /// <summary>
        /// Entry i is the pixel path from curve point i to its opposite point i + n_/2.
        /// </summary>
        private           Point[][]    diameterList;
        /// <summary>
        /// Edge values sampled by FirstMove along each path, one array per entry of diameterList.
        /// </summary>
        private           double[][]   diameterProfileList;

        #endregion Field

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Snakes"/> class.
        /// </summary>
        public Snakes([In] SimpleImage sourceImage, [In] int n)
        {
            sourceImage_ = sourceImage;
            n_           = n;
            thetaList    = null;
            closedCurve_ = null;
            derivativeCurve_ = null;
            diameterList     = null;
            diameterProfileList = null;
        }

        #endregion Constructor

        #region Property

        public SimpleImage SourceImage => sourceImage_;

        public int N => n_;

        public Point[] ClosedCurve => closedCurve_;

        #endregion Property

        #region Method

        public void MakeInitialClosedCurve()
        {
            // Only half the angles are visited, because each pass also places the point reflected
            // through the centre at index i + n.
            var   n = n_ / 2;
            var w = (sourceImage_.PixelSize.Width - 1) * 0.5;
            var h = (sourceImage_.PixelSize.Height - 1) * 0.5;
            // Radius of the largest circle centred on the image that stays within pixel bounds.
            var r = Math.Min(sourceImage_.PixelSize.Width - 1, sourceImage_.PixelSize.Height - 1) * 0.5;
           

            var n4 = n_;
           
            // For n_ = 8 on a 101×101 image, w = h = r = 50 and deltaTheta = π/4. So i = 0 gives
            // pt0 = (100, 50) and its opposite pt1 = (0, 50).
            var deltaTheta = Math.PI*2 / n4;

            thetaList           = new double[n4];
            closedCurve_        = new Point[n4];
            derivativeCurve_    = new Point[n4];
            diameterList        = new Point[n][];
            for (var i = 0; i < n; ++i)
            {
                var theta = i * deltaTheta;

                thetaList[i] = theta;

                var tmpx = Math.Cos(theta) * r;
                var tmpy = Math.Sin(theta) * r;

                var ptx = General.Round(tmpx + w);
                var pty = General.Round(tmpy + h);
                var pt0 = new Point(ptx, pty);

                var tmpx2 = General.Round(w - tmpx);
                var tmpy2 = General.Round(h - tmpy);
                var pt1   = new Point(tmpx2, tmpy2);

                closedCurve_[i]     = pt0;
                closedCurve_[i+n]   = pt1;
                // The path runs from pt0 to pt1, so the first pixel FirstMove samples lies at
                // point i and the last at point i + n.
                var ptList = this.MakeDiameterPosList(pt0, pt1);
                diameterList[i] = ptList;
            }
        }

        public SimpleImage MakeEdgeImage()
        {
            // Absolute values are taken in place afterwards, so positive and negative responses
            // both count as edge strength. The returned image is the same object kept in
            // edgeImage, so changing it changes what the search reads.
            var tmp = Algorithm.LaplacianFilter(sourceImage_);

            this.edgeImage = tmp;

            var data = tmp.Data;
            for (var i = 0; i < data.Length; ++i)
            {
                data[i] = Math.Abs(data[i]);
            }

            return this.edgeImage;
        }

        public void FirstMove()
        {
            var pixelSize       = sourceImage_.PixelSize;
            var width           = pixelSize.Width;
            // The index x + y * width relies on the edge image having the source image's width.
            var data            = this.edgeImage.Data;

            var n1 = closedCurve_.Length;
            var newClosedCurve = new Point[n1];
            for (var i = 0; i < closedCurve_.Length; ++i)
            {
                newClosedCurve[i] = closedCurve_[i];
            }

            var numberOfPoint   = n_;
            var halfN           = numberOfPoint / 2;


            // disableList[i] marks point i as placed; all start false and become true as points
            // are fixed.
            var disableList = new bool[numberOfPoint];
            this.diameterProfileList = new double[halfN][];
            //移動する制御点を全制御点に広げる
            for (var i = 0; i < numberOfPoint; ++i)
            {
                disableList[i] = false;
            }

            //各方向毎に極大値を持つ画素値を取る画素を検出
            for (var i = 0; i < halfN; ++i)
            {
                var diameterList   = this.diameterList[i];
                var length          = diameterList.Length;
                var diameterProfile     = new double[length];

                for (var j = 0; j < diameterList.Length; ++j)
                {
                    var pos = diameterList[j];
                    var pos2 = pos.Y * width;
                    var index = pos.X + pos2;
                   
                    diameterProfile[j] = data[index];
                }

                diameterProfileList[i] = diameterProfile ;

                // When DetectPeak returns null, both ends of this diameter stay unplaced and keep
                // their circle positions for now.
                var indexList = Caldafen.SignalProcess.Algorithm.DetectPeak(diameterProfile);

                if (indexList == null)
                {
                    continue;
                }

                // Because the path runs from point i toward point i + halfN, the first peak index
                // moves point i and the last moves its opposite.
                var pos0 = diameterList[indexList[0]];
                var pos1 = diameterList[indexList[indexList.Length - 1]];

                newClosedCurve[i]                = pos0;
                var t = i + halfN;
                newClosedCurve[t]                = pos1;
                disableList[i]              = true;
                disableList[t]              = true;
                
            }

            //検出しなかった画素を補間して検出済みの画素と近い位置に初期化したい
            while (true)
            {
                // Stops once every point is placed, or at once if no diameter produced a peak.
                // While some points are placed and others are not, some unplaced point sits next
                // to a placed one on the ring, so each pass places at least one point and the loop
                // ends.
                var isOk = true;
              
                for (var i = 0; i < numberOfPoint; ++i)
                {
                    isOk = isOk && disableList[i];
                }

                if (isOk || Array.IndexOf(disableList, true) < 0)
                {
                    break;
                }

               
                var length = disableList.Length;
                for (var i = 0; i < length; ++i)
                {
                    if (disableList[i])
                    {
                        continue;
                    }

                    // Neighbours wrap round the ring: next0 is i - 1, or the last index when i is
                    // 0, and next1 is i + 1, or 0 at the end.
                    var next0 = i + 1 - 2;

                    if (next0 < 0)
                    {
                        next0 = length - 1;
                    }

                    var next1 = i + 1;
                    next1 = next1 < length ? next1 : 0;

                    
                    // An unplaced point with no placed neighbour waits for a later pass.
                    if (!disableList[next0] && !disableList[next1])
                    {
                        continue;
                    }

                    // The midpoint uses the neighbours' current positions. These may include an
                    // unplaced neighbour's circle position or points already moved earlier in this
                    // pass. Integer division truncates, so neighbours (10, 3) and (13, 6) give
                    // (11, 4).
                    var pos0 = newClosedCurve[next0];
                    var pos1 = newClosedCurve[next1];
                    var x = (pos1.X + pos0.X)/2;
                    var y = (pos1.Y + pos0.Y)/2;
                    var point = new Point(x, y);

                    newClosedCurve[i] = point;
                    disableList[i] = true;

                }
            }

            closedCurve_ = newClosedCurve;
        }

        /// <summary>
        /// Makes one greedy pass over the curve, moving each point by the offset within radius r
        /// that gives the lowest w·EImage + alpha·spacing + beta·curvature. Points are updated in
        /// closedCurve3 as the loop goes, so point k is scored against the already moved point k -
        /// 1 but the not yet moved point k + 1.
        /// </summary>
        public void Search(
            [In]int r, 
            [In]double alpha, [In]double beta, [In]double w)
        {
            var rangeX = new Range(0, edgeImage.PixelSize.Width-1);
            var rangeY = new Range(0, edgeImage.PixelSize.Height-1);

            // The candidate offsets include (0, 0), so staying in place is always among them.
            var closedCurve = this.MakeCircleArea(r);
            var n3          = closedCurve.Length;

            var valueList = new double[n3];
            var length2 = closedCurve_.Length;
            var closedCurve3 = new Point[length2];
            for (var i = 0; i < closedCurve_.Length; ++i)
            {
                closedCurve3[i] = closedCurve_[i];
            }

            var length = closedCurve3.Length;

            // i runs from 1 to length and the loop works on index i - 1. So prev0 is i - 2,
            // wrapping to the last index, and next0 is i, wrapping to 0.
            for (var i = 1; i <= length; ++i)
            {
                for (var j = 0; j < valueList.Length; ++j)
                {
                    // Resetting to MaxValue means candidates skipped as outside the image cannot
                    // be the minimum while any in-range candidate exists.
                    valueList[j] = double.MaxValue;
                }

                var prev0 = i - 2;
                var next0 = i;
                prev0 = prev0 >= 0 ? prev0 : length - 1;
                next0 = next0 < length ? next0 : 0;

                var positionPrev    = closedCurve3[prev0];
                var positionCurrent = closedCurve3[i - 1];
                var positionNext    = closedCurve3[next0];

                //設計変数の解空間の探索
                for (var j = 0; j < n3; ++j)
                {
                            
                    var curve     = closedCurve[j];
                    var positionx = curve.X + positionCurrent.X;
                    var positiony = curve.Y + positionCurrent.Y;

                    var pos  = new Point(positionx, positiony);

                    if (!rangeX.Contains(positionx) || !rangeY.Contains(positiony))
                    {
                        continue;
                    }

                    // The spacing term is Variety.Power to each neighbour, the same sum the
                    // three-point EContinuity returns.
                    var ec1 = Variety.Power(positionPrev, pos);
                    var ec2 =
                        Variety.Power(pos, positionNext) + ec1;

                    var ev = this.ECurvature(positionPrev, pos, positionNext);

                    // EImage is the negated edge strength, so with positive w, stronger edges
                    // lower the score.
                    var value =
                        this.EImage(pos) * w
                        + (ec2 * alpha + ev * beta);

                    valueList[j] = value;
                }

                //評価値のminを求める。

                var min  = valueList[0];
                var minI = 0;

                for (var j = 0; j < valueList.Length; ++j)
                {
                    var tmp = valueList[j];
                    // The strict comparison keeps the earliest candidate, in MakeCircleArea's row
                    // order, among equal scores.
                    if (tmp < min)
                    {
                        min  = tmp;
                        minI = j;
                    }
                }

                //制御点を仮移動させる。
                var myDiff        = closedCurve[minI];
                var diffx         = myDiff.X;
                var diffy         = myDiff.Y;
                var positionCurrentX = positionCurrent.X + diffx;
                var positionCurrentY = positionCurrent.Y + diffy;

                var tmp2 = new Point(positionCurrentX, positionCurrentY);
                positionCurrent = tmp2;


                closedCurve3[i - 1]    = positionCurrent;
            }

            closedCurve_ = closedCurve3;
        }

        /// <summary>
        /// Builds a pixel path from pt1 to pt2 with one point per step along the longer axis. That
        /// coordinate steps by ±1 and the other comes from the slope, rounded. For pt1 = (100, 50)
        /// and pt2 = (0, 50), xDiff = -100, so x steps by -1, giving 101 points (100, 50) … (0, 50)
        /// with both endpoints included.
        /// </summary>
        private Point[] MakeDiameterPosList(
            [In] Point pt1,
            [In] Point pt2)
        {
            var xDiff       = pt2.X - pt1.X;
            var yDiff       = pt2.Y - pt1.Y;
            var maxSize     = Math.Abs(xDiff) > Math.Abs(yDiff) ? Math.Abs(xDiff) : Math.Abs(yDiff);
            var pointList   = new Point[maxSize+1];

            if (Math.Abs(xDiff) > Math.Abs(yDiff))
            {
                // coefficient is -1 for non-negative xDiff, so dyInt becomes +1 and x increases;
                // otherwise dyInt is -1 and x decreases.
                var coefficient = xDiff >= 0 ? -1 : 1;

                var dy = (double)yDiff / (double)xDiff;

                var dyInt = -1;
                dyInt   = dyInt * coefficient;

                var posX = 0;
                for (var i = 0; i < pointList.Length; ++i)
                {
                    var tmpx = pt1.X + posX;
                    // i * dyInt is how far x has moved, so y moves by the slope times that amount
                    // and the last point lands on pt2.Y.
                    var tmpy = General.Round(pt1.Y + i*dy*dyInt);
                    

                    var tmpPos = new Point(tmpx,tmpy);
                    pointList[i] = tmpPos;
                    posX     = posX + dyInt;   
                }
            }
            else
            {
                // Same scheme with x and y swapped; this branch also handles |xDiff| equal to
                // |yDiff|.
                var coefficient = yDiff >= 0 ? -1 : 1;
                var dx          = (double)xDiff/yDiff;

                var dxInt = -1;
                dxInt   = dxInt*coefficient;
                var posY = 0; ;
                for (var i = 0; i < pointList.Length; ++i)
                {
                    var tmpy = pt1.Y + posY;
                    var tmpx = General.Round(pt1.X + i*dx*dxInt);
                    
                    var tmpPos = new Point((int)tmpx, tmpy);
                    pointList[i] = tmpPos;
                    posY = posY + dxInt;
                }
            }

            return pointList;
        }

        /// <summary>
        /// E_continuityを計算する。
        /// </summary>
        /// <param name="pt1">制御点1の座標値(X,Y)</param>
        private double EContinuity([In] Point pt1, [In] Point pt, [In] Point pt2)
        {
            // Sum of Variety.Power between the point and each neighbour, matching the spacing term
            // Search computes inline.
            return Variety.Power(pt1, pt) + Variety.Power(pt, pt2);
        }

        /// <summary>
        /// E_continiouslyを計算する。EV(Vi)の中身
        /// </summary>
        /// <returns>
        /// E_continuousl
        /// </returns>
        private double EContinuity()
        {
            //制御点の数
            var length = closedCurve_.Length;
            // The sum starts with the closing pair (last point, first point), so the ring is
            // counted as closed.
            var minus = closedCurve_[length - 1];
            var plus = closedCurve_[0];
            
            //微分点の割り出し。
            var sum = Variety.Power(minus, plus);

            var dp1 =
                new Point(
                    closedCurve_[0].X 
                        -closedCurve_[length - 1].X,
                    closedCurve_[0].Y
                        -closedCurve_[length - 1].Y);

            // Entry k holds point k+1 minus point k, and the last entry wraps to point 0 minus the
            // last point. derivativeCurve_ must already have the curve's length, as
            // MakeInitialClosedCurve allocates it.
            derivativeCurve_[length - 1] = dp1;

            var i = 0;
            for (; i < length-1; ++i)
            {
                var p0 = closedCurve_[i];
                var p1 = closedCurve_[i + 1];
                sum    = Variety.Power(p0, p1) + sum;

                var dp    =
                    new Point(
                        closedCurve_[i + 1].X 
                            - closedCurve_[i].X,
                        closedCurve_[i + 1].Y
                            - closedCurve_[i].Y);

                derivativeCurve_[i] = dp;
            }
            

            return sum;
        }

        /// <summary>
        /// eCurvatureを計算する
        /// </summary>
        private double ECurvature([In] Point pt1, [In] Point pt, [In] Point pt2)
        {
            // diff3 and diff4 equal pt2 - 2·pt + pt1 on each axis, and the result is that vector's
            // squared length. For (0, 0), (1, 1), (2, 0) the vector is (0, -2), giving 4; three
            // collinear, evenly spaced points give 0.
            var diff1 = pt.X - pt1.X;
            var diff2 = pt.Y - pt1.Y;
            var diff3 = pt2.X - diff1 - pt.X;
            var diff4 = pt2.Y - diff2 - pt.Y;
            var sum   = diff4*diff4 + diff3*diff3;
            return sum;
        }

        /// <summary>
        /// 輪郭線の制御点列の方向のべき乗の一次の項の和を求める。
        /// </summary>
        private double ECurvature()
        {
            // Reads the differences left by the parameterless EContinuity, so that method must run
            // first. The sum covers each consecutive pair, including (last, first).
            var dp = derivativeCurve_;

            var n1 = dp.Length;
            var n2 = n1-1;
            var sum = Variety.Power(dp[n2], dp[0]);

            
            for (var i = 0; i < n2; ++i)
            {
                var p0     = dp[i];
                var next = i + 1;
                var p1 = dp[next];

                sum    = Variety.Power(p0, p1) + sum;
            }

            return sum;
        }

        private double EImage([In] Point pt)
        {
            // pt must lie inside the image; Search filters candidates with rangeX and rangeY
            // before calling.
            var pixelSize = edgeImage.PixelSize;
            var width     = pixelSize.Width;
            var pos2      = pt.Y * width;
            var value     = edgeImage.Data[pt.X + pos2];
            return -value;
        }

        /// <summary>
        /// (0,0)を中心に半径rの円内の座標を持つPointのリストを作る。
        /// </summary>
        /// <param name="r">半径（r>0）</param>
        private Point[] MakeCircleArea([In]int r)
        {
            // Counts lattice points within distance r first so the array is sized exactly, then
            // fills it in the same order: rows j from -r to r, then columns i from -r to r. For r
            // = 1 the result is (0, -1), (-1, 0), (0, 0), (1, 0), (0, 1). r = 0 gives just (0, 0),
            // and negative r gives an empty array.
            var count = 0;
            for (var j = -r; j <= r; ++j)
            {
                var y = j*j;
                for (var i = -r; i <= r; ++i)
                {
                    if (Math.Sqrt(i*i + y) <= r)
                    {
                        ++count;
                    }
                }
            }

            var pointList = new Point[count];

            var index = 0;

            for (var j = -r; j <= r; ++j)
            {
                var y = j*j;
                for (var i = -r; i <= r; ++i)
                {
                    if (Math.Sqrt(i*i + y) <= r)
                    {
                        var point = new Point(i, j);

                        pointList[index++] = point;
                    }
                }
            }

            return pointList;
        }
        #endregion Method
    }
}
