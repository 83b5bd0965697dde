/*
 * Draws a CIE xy chromaticity diagram: a colour-filled horseshoe, a grid and axes, and markers for
 * a spectrum's chromaticity and its dominant wavelength. SetSpectrum validates and stores the
 * wavelength and power arrays; UpdateView then runs CalcRefXyz to integrate the spectrum against a
 * colour-matching table, find the chromaticity and estimate the dominant wavelength, and it also
 * computes the display colour. Every paint builds a new bitmap with MakeBitmap. MakeBitmap clips
 * the per-pixel colour image from MakeRgbBitmap to the polygon from MakeHorseShoeShape, then
 * overlays the grid and the markers. Tables with four values per row are read as a wavelength
 * followed by three tristimulus-style values.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using DaldeRex;

namespace Caldafen.SignalProcess
{
	public partial class XyChromaDiagram: System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Chromaticity range for both axes; also used to clamp RGB components to [0,1] in
		/// XyzToRgb.
		/// </summary>
		private static readonly RangeD	xyRange=new RangeD(0,1);
		private const string	num4Format="g4";
		private const string	xAxisLabel="x";
		private const string	yAxisLabel="y";
		/// <summary>
		/// Tick positions for both axes, in ascending order; the y-label overlap test in MakeBitmap
		/// depends on that order.
		/// </summary>
		private static readonly double[]	tickMarkList=new double[] { 0, 0.2, 0.4, 0.6, 0.8, 1 };
		private const double	twoPi=2*Math.PI;

		/// <summary>
		/// Stays null until SetSpectrum succeeds; UpdateView does nothing while this or spectrum_
		/// is null.
		/// </summary>
		private double[]	waveLengthList_;
		private double[]	spectrum_;
		private CmfType	cmf_;
		private bool	applyNoiseReduction_;
		/// <summary>
		/// Chromaticity of the wavelength set through Lambda; the PrivateDefault value means no
		/// crosshair is drawn.
		/// </summary>
		private PointD	lambdaPos;
		private PointD	dominantLambdaPos;
		/// <summary>
		/// Chromaticity of the loaded spectrum; it is compared with Default.refPos to decide
		/// whether the reference lines are drawn.
		/// </summary>
		private PointD	refPos_;
		/// <summary>
		/// Normalised RGB of refPos_, whose components sum to 1 (see XyzToRgb).
		/// </summary>
		private Point3D	refRgb_;
		/// <summary>
		/// Dominant wavelength, clamped to ColorMatchingFunction.integralRange by UpdateView.
		/// </summary>
		private double	dominantLambda_;
		private System.ComponentModel.Container	components;

		/// <summary>
		/// Sentinel values; a marker position equal to (0,0) is treated as unset and is not drawn.
		/// </summary>
		private abstract class PrivateDefault
		{
			public static readonly PointD	lambdaPos=new PointD(0,0);
			public static readonly PointD	dominantLambdaPos=new PointD(0,0);
		}

		/// <summary>
		/// Starts with no spectrum and the 1964 10-degree table, so nothing is drawn beyond the
		/// empty diagram until SetSpectrum is called.
		/// </summary>
		public XyChromaDiagram()
		{
			InitializeComponent();
			waveLengthList_=null;
			spectrum_=null;
			cmf_=CmfType.cie10Deg1964;
			applyNoiseReduction_=false;
			lambdaPos=PrivateDefault.lambdaPos;
			dominantLambdaPos=PrivateDefault.dominantLambdaPos;
			refPos_=Default.refPos;
			dominantLambda_=0;
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleDimensions=new SizeF(6F,12F);
			this.AutoScaleMode=AutoScaleMode.Font;
			this.Name="XyChromaDiagram";
			this.Paint+=new PaintEventHandler(this.XyChromaDiagram_Paint);
			this.Layout+=new LayoutEventHandler(this.XyChromaDiagram_Layout);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Releases the designer container only on an explicit dispose, and the finally block makes
		/// sure the base class is disposed even if that throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if ( disposing )
			{
				try
				{
					DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		private void DisposeComponents()
		{
			if ( components!=null )
			{
				components.Dispose();
			}
		}

		/// <summary>
		/// Any resize or relayout repaints, because the whole image is rebuilt at the control's
		/// current size.
		/// </summary>
		private void XyChromaDiagram_Layout(object sender,LayoutEventArgs e)
		{
			this.Invalidate();
		}

		/// <summary>
		/// Builds a full-size bitmap on every paint and disposes it right after it is blitted.
		/// </summary>
		private void XyChromaDiagram_Paint(object sender,PaintEventArgs e)
		{
			using ( Bitmap bitmap=MakeBitmap(this.Size) )
			{
				e.Graphics.DrawImageUnscaled(bitmap,new Point(0,0));
			}
		}

		/// <summary>
		/// Left empty because the paint handler covers the whole client area with an opaque bitmap,
		/// so erasing first would only cause flicker.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		/// <summary>
		/// Rejects a spectrum whose peak value is below 0.1.
		/// </summary>
		private bool CheckSpectrumPower(double[] spectrum)
		{
			RangeD	minMax=General.GetMinAndMaxValues(spectrum);
			if ( minMax.Upper<0.1 )
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Two-pass noise floor removal. Pass one marks inliers within twice the deviation reported
		/// by General.StdDeviation; pass two recomputes the mean and a population deviation over
		/// those inliers only. Example: inlier mean 1.0 and deviation 0.2 turn 1.1 into 0, 5.0 into
		/// 4.0, and 0.5 into 0, since values below the mean are clamped.
		/// </summary>
		private static double[] PreprocessSpectrum(double[] spectrum)
		{
			int	length=spectrum.Length;
			double[]	result=new double[length];
			bool[]	inlier=new bool[length];
			double	mean;
			double	variance;
			double	limit=General.StdDeviation(spectrum,out mean,out variance)*2;
			RangeD	range=new RangeD(mean-limit,limit+mean);
			int	inlierCount=0;
			for ( int i=0;i<length;i++ )
			{
				inlier[i]=range.Contains(spectrum[i]);
				if ( inlier[i] )
				{
					inlierCount++;
				}
			}
			double	sum=0;
			for ( int i=0;i<length;i++ )
			{
				if ( inlier[i] )
				{
					sum=spectrum[i]+sum;
				}
			}
			double	count=inlierCount;
			mean=sum/count;
			double	squareSum=0;
			for ( int i=0;i<length;i++ )
			{
				if ( inlier[i] )
				{
					double	diff=spectrum[i]-mean;
					squareSum=diff*diff+squareSum;
				}
			}
			double	deviation=Math.Sqrt(squareSum/count);
			// Band of plus or minus one deviation around the inlier mean; samples inside it count
			// as noise and become zero.
			range=new RangeD(mean-deviation,deviation+mean);
			for ( int i=0;i<length;i++ )
			{
				double	value=spectrum[i];
				if ( range.Contains(value) )
				{
					result[i]=0;
				}
				else
				{
					value=value-mean;
					if ( value<0 )
					{
						value=0;
					}
					result[i]=value;
				}
			}
			return result;
		}

		/// <summary>
		/// Turns a wavelength into chromaticity by linearly interpolating the XYZ rows of the locus
		/// table, then dividing by X+Y+Z. The nearest row is pushed inward so that both neighbours
		/// exist. Of those neighbours, the closer one picks the bracketing pair. Example: rows 500
		/// and 505 with lambda 502 give ratio 0.4.
		/// </summary>
		private static PointD CalcLambdaPos(double lambda)
		{
			double[]	locus=SpectrumXyzData.cie10Deg1964;
			int	count=locus.Length/4;
			int	nearest=0;
			double	best=double.MaxValue;
			for ( int i=0;i<count;i++ )
			{
				double	diff=Math.Abs(locus[i*4]-lambda);
				if ( diff<best )
				{
					nearest=i;
					best=diff;
				}
			}
			int	prev=nearest-1;
			int	next=nearest+1;
			if ( prev<0 )
			{
				prev=0;
				nearest=1;
				next=2;
			}
			if ( next>=count )
			{
				next=count-1;
				nearest=next-1;
				prev=nearest-1;
			}
			int	lowPos;
			int	highPos;
			if ( Math.Abs(locus[prev*4]-lambda)<Math.Abs(locus[next*4]-lambda) )
			{
				lowPos=prev*4;
				highPos=nearest*4;
			}
			else
			{
				lowPos=nearest*4;
				highPos=next*4;
			}
			double	dl=lambda-locus[lowPos];
			// Rewritten form of (lambda-low)/(high-low).
			double	ratio=dl/(locus[highPos]-lambda+dl);
			double	x=(locus[highPos+1]-locus[lowPos+1])*ratio+locus[lowPos+1];
			double	y=(locus[highPos+2]-locus[lowPos+2])*ratio+locus[lowPos+2];
			// x and y here still hold the interpolated X and Y, so this is X+Y+Z.
			double	sum=(locus[highPos+3]-locus[lowPos+3])*ratio+locus[lowPos+3]+(y+x);
			return new PointD(x/sum,y/sum);
		}

		/// <summary>
		/// Returns the chromaticity of the spectrum and outputs the dominant wavelength and its
		/// locus point. The caller's array is copied, so it is never modified.
		/// </summary>
		private static PointD CalcRefXyz(bool applyNoiseReduction, CmfType cmf, double[] waveLengthList, double[] spectrum, out PointD dominantLambdaPos, out double dominantLambda)
		{
			double[]	f;
			f=new double[spectrum.Length];
			Array.Copy(spectrum,f,spectrum.Length);
			if ( applyNoiseReduction )
			{
				f=PreprocessSpectrum(f);
			}
			else
			{
				RangeD	g1;
				g1=General.GetMinAndMaxValues(f);
				// Without noise reduction, the minimum is subtracted so that every power value is
				// zero or above.
				for ( int w=0;w<f.Length;w++ )
				{
					f[w]=f[w]-g1.Lower;
				}
			}
			double	lower=ColorMatchingFunction.integralRange.Lower;
			double	upper=ColorMatchingFunction.integralRange.Upper;
			// The ISO table is used for every CmfType except cie10Deg1964.
			double[]	v=ColorMatchingFunction.iso11664_1;
			if ( cmf==CmfType.cie10Deg1964 )
			{
				v=ColorMatchingFunction.cie10Deg1964;
			}
			// One sample per 0.2 wavelength unit across integralRange, plus one so that both ends
			// are sampled.
			int	stepCount=(int)((upper-lower)/0.2)+1;
			double	sumX=0;
			double	sumY=0;
			double	sumZ=0;
			int	specIndex=0;
			int	cmfIndex=0;
			for ( int step=0;step<stepCount;step++ )
			{
				double	lambda=step*0.2+lower;
				// Both indices only move forward as lambda grows, so waveLengthList and the table
				// wavelengths must ascend. Each walk stops at the first entry at or above lambda,
				// then steps back one so that specIndex and specIndex+1 bracket lambda.
				if ( waveLengthList[specIndex]<lambda )
				{
					do
					{
						specIndex++;
					} while ( specIndex!=waveLengthList.Length-1 && waveLengthList[specIndex]<lambda );
				}
				specIndex--;
				int	nextSpec=specIndex+1;
				double	lowValue=f[specIndex];
				double	ds=lambda-waveLengthList[specIndex];
				// Linear interpolation of the spectrum at lambda, using the same ratio form as
				// CalcLambdaPos.
				double	power=(f[nextSpec]-lowValue)*ds/(waveLengthList[nextSpec]-lambda+ds)+lowValue;
				if ( v[cmfIndex*4]<lambda )
				{
					do
					{
						cmfIndex++;
					} while ( cmfIndex!=v.Length-1 && v[cmfIndex*4]<lambda );
				}
				cmfIndex--;
				int	lowPos=cmfIndex*4;
				int	highPos=(cmfIndex+1)*4;
				double	dc=lambda-v[lowPos];
				double	ratio=dc/(v[highPos]-lambda+dc);
				sumX=((v[highPos+1]-v[lowPos+1])*ratio+v[lowPos+1])*power+sumX;
				sumY=((v[highPos+2]-v[lowPos+2])*ratio+v[lowPos+2])*power+sumY;
				sumZ=((v[highPos+3]-v[lowPos+3])*ratio+v[lowPos+3])*power+sumZ;
			}
			// Normalising the summed X, Y and Z gives the x and y chromaticity.
			double	total=sumY+sumX+sumZ;
			double	x=sumX/total;
			double	y=sumY/total;
			// The hue angle of the sample and of every locus point is measured around this centre.
			PointD	center=CalcXyCenter();
			double	angle=Math.Atan2(y-center.Y,x-center.X);
			double[]	locus=SpectrumXyzData.cie10Deg1964;
			double[]	angles=new double[locus.Length];
			int	count=locus.Length/4;
			for ( int i=0;i<count;i++ )
			{
				double	lx=locus[i*4+1];
				double	ly=locus[i*4+2];
				double	sum=locus[i*4+3]+(ly+lx);
				angles[i]=Math.Atan2(ly/sum-center.Y,lx/sum-center.Y);
			}
			int	nearest=0;
			double	best=double.MaxValue;
			for ( int i=0;i<count;i++ )
			{
				// Angular distances larger than pi wrap around, so points on either side of the
				// minus-pi/pi seam count as close.
				double	diff=Math.Abs(angles[i]-angle);
				if ( diff>=Math.PI )
				{
					diff=twoPi-diff;
				}
				if ( diff<best )
				{
					nearest=i;
					best=diff;
				}
			}
			int	prev=nearest-1;
			int	next=nearest+1;
			if ( prev<0 )
			{
				prev=0;
				nearest=1;
				next=2;
			}
			if ( next>=count )
			{
				next=count-1;
				nearest=next-1;
				prev=nearest-1;
			}
			double	prevDiff=Math.Abs(angles[prev]-angle);
			if ( prevDiff>=Math.PI )
			{
				prevDiff=twoPi-prevDiff;
			}
			double	nextDiff=Math.Abs(angle-angles[next]);
			if ( nextDiff>=Math.PI )
			{
				nextDiff=twoPi-nextDiff;
			}
			double	lambdaLow;
			double	lambdaHigh;
			double	angleLow;
			double	angleHigh;
			if ( prevDiff<nextDiff )
			{
				lambdaLow=locus[prev*4];
				lambdaHigh=locus[nearest*4];
				angleLow=angles[prev];
				angleHigh=angles[nearest];
			}
			else
			{
				lambdaLow=locus[nearest*4];
				lambdaHigh=locus[next*4];
				angleLow=angles[nearest];
				angleHigh=angles[next];
			}
			// When the bracketing pair straddles the seam, one angle is shifted by 2 pi, and the
			// sample angle moves with it if needed, so that the interpolation below runs over a
			// continuous interval.
			if ( Math.Abs(angleHigh-angleLow)>=Math.PI )
			{
				if ( angleHigh>angleLow )
				{
					angleHigh=angleHigh-twoPi;
					if ( !new RangeD(angleHigh,angleLow).Contains(angle) )
					{
						angle=angle-twoPi;
					}
				}
				else
				{
					angleLow=angleLow-twoPi;
					if ( !new RangeD(angleLow,angleHigh).Contains(angle) )
					{
						angle=angle-twoPi;
					}
				}
			}
			double	da=angle-angleLow;
			// Interpolates wavelength linearly in angle between the two bracketing locus points.
			dominantLambda=da/(angleHigh-angle+da)*(lambdaHigh-lambdaLow)+lambdaLow;
			dominantLambdaPos=CalcLambdaPos(dominantLambda);
			return new PointD(x,y);
		}

		/// <summary>
		/// Uses the same 10% left and top margins and the same 85% and 75% plot fractions as
		/// MakeBitmap, but with the control's own size. Markers therefore line up only when the
		/// bitmap is made at this.Size, as the paint handler does.
		/// </summary>
		private Point ToView(PointD xy)
		{
			double	width=this.Width;
			double	height=this.Height;
			// y is flipped so that larger chromaticity y appears higher on screen.
			double	flippedY=xyRange.Upper-xy.Y;
			DblToIntMap	xMap=new DblToIntMap(xyRange,new Range(0,(int)(width*0.85)-1));
			DblToIntMap	yMap=new DblToIntMap(xyRange,new Range(0,(int)(height*0.75)-1));
			int	viewX=xMap.ThickXToF(xy.X);
			int	viewY=yMap.ThickXToF(flippedY);
			return new Point(viewX+(int)(width*0.1),viewY+(int)(height*0.1));
		}

		/// <summary>
		/// Returns the fixed point (1/3, 1/3) used as the hue-angle centre.
		/// </summary>
		private static PointD CalcXyCenter()
		{
			double[]	white=RgbWhite.cie;
			double[]	toXyz=ToXyz.cie;
			int	length=white.Length;
			Algorithm.Multiply(toXyz,new Size(length,length),white,new Size(1,length));
			return new PointD(1.0/3.0,1.0/3.0);
		}

		/// <summary>
		/// Builds (x, y, 1-x-y), applies the ToRgb.cie matrix, clamps each component to [0,1] and
		/// rescales so the components sum to 1. Example: 0.5, 0.25, 0.25 becomes Color(127, 63,
		/// 63).
		/// </summary>
		private Point3D XyzToRgb(double x, double y, out Color clr)
		{
			double[]	xyz=new double[3];
			xyz[0]=x;
			xyz[1]=y;
			xyz[2]=1-x-y;
			int	length=xyz.Length;
			double[]	rgb=Algorithm.Multiply(ToRgb.cie,new Size(length,length),xyz,new Size(1,length));
			double	r=xyRange.Limit(rgb[0]);
			double	g=xyRange.Limit(rgb[1]);
			double	b=xyRange.Limit(rgb[2]);
			double	sum=g+r+b;
			r=r/sum;
			g=g/sum;
			b=b/sum;
			clr=Color.FromArgb((int)(uint)(r*255)&255,(int)(uint)(g*255)&255,(int)(uint)(b*255)&255);
			return new Point3D(r,g,b);
		}

		/// <summary>
		/// Outline polygon of the spectral locus in pixel coordinates. Each locus interval between
		/// the rows equal to lambdaRange's bounds is split into 500 linear XYZ steps, which curve
		/// after projection, and the final end point is added. Three intervals give 1501 points.
		/// The two bounds must appear exactly in the table. The polygon closes itself, which forms
		/// the straight purple edge.
		/// </summary>
		private Point[] MakeHorseShoeShape(Point offset, Size graphSize)
		{
			const int	divisions=500;
			double[]	locus=SpectrumXyzData.cie10Deg1964;
			int	count=locus.Length/4;
			RangeD	lambdaRange=SpectrumXyzData.lambdaRange;
			int	first=0;
			int	last=0;
			for ( int i=0;i<count;i++ )
			{
				if ( locus[i*4]==lambdaRange.Lower )
				{
					first=i;
				}
				if ( locus[i*4]==lambdaRange.Upper )
				{
					last=i;
				}
			}
			int	pointCount=(last-first)*divisions+1;
			double[]	xyz=new double[pointCount*3];
			int	pos=0;
			for ( int i=first;i<last;i++ )
			{
				int	p=i*4;
				double	x0=locus[p+1];
				double	y0=locus[p+2];
				double	z0=locus[p+3];
				double	x1=locus[p+5];
				double	y1=locus[p+6];
				double	z1=locus[p+7];
				double	dx=(x1-x0)/divisions;
				double	dy=(y1-y0)/divisions;
				double	dz=(z1-z0)/divisions;
				for ( int j=0;j<divisions;j++ )
				{
					xyz[pos++]=j*dx+x0;
					xyz[pos++]=j*dy+y0;
					xyz[pos++]=j*dz+z0;
				}
				if ( i==last-1 )
				{
					xyz[pos]=x1;
					xyz[pos+1]=y1;
					xyz[pos+2]=z1;
				}
			}
			Point[]	points=new Point[pointCount];
			int	width=graphSize.Width;
			int	height=graphSize.Height;
			DblToIntMap	xMap=new DblToIntMap(xyRange,new Range(0,width-1));
			DblToIntMap	yMap=new DblToIntMap(xyRange,new Range(0,height-1));
			for ( int i=0;i<pointCount;i++ )
			{
				double	x=xyz[i*3];
				double	y=xyz[i*3+1];
				double	sum=xyz[i*3+2]+(y+x);
				int	viewX=xMap.ThickXToF(x/sum);
				// Pixel rows grow downward, so y is flipped within the plot height.
				int	viewY=height-yMap.ThickXToF(y/sum)-1;
				points[i]=new Point(offset.X+viewX,offset.Y+viewY);
			}
			return points;
		}

		/// <summary>
		/// Returns a colour for every plot pixel, row-major, by inverting the axis maps. Row 0
		/// corresponds to y=0, the bottom of the diagram.
		/// </summary>
		private Color[] MakeRgb(Size graphSize)
		{
			int	width=graphSize.Width;
			int	height=graphSize.Height;
			Color[]	colors=new Color[height*width];
			DblToIntMap	xMap=new DblToIntMap(xyRange,new Range(0,width-1));
			DblToIntMap	yMap=new DblToIntMap(xyRange,new Range(0,height-1));
			for ( int row=0;row<height;row++ )
			{
				double	y=yMap.ThickFToX(row);
				for ( int col=0;col<width;col++ )
				{
					double	x=xMap.ThickFToX(col);
					Color	color=Color.White;
					XyzToRgb(x,y,out color);
					colors[row*width+col]=color;
				}
			}
			return colors;
		}

		/// <summary>
		/// Copies the colours into a 24-bit bitmap in the B, G, R byte order that format uses. One
		/// stride-sized buffer is reused for every row, so padding bytes stay zero.
		/// </summary>
		private Bitmap MakeRgbBitmap(Size graphSize)
		{
			int	width=graphSize.Width;
			int	height=graphSize.Height;
			Color[]	colors=MakeRgb(graphSize);
			Bitmap	bitmap=new Bitmap(width,height,PixelFormat.Format24bppRgb);
			BitmapData	data=bitmap.LockBits(new Rectangle(0,0,width,height),ImageLockMode.WriteOnly,PixelFormat.Format24bppRgb);
			byte[]	line=new byte[data.Stride];
			for ( int row=0;row<height;row++ )
			{
				for ( int col=0;col<width;col++ )
				{
					Color	color=colors[row*width+col];
					line[col*3]=color.B;
					line[col*3+1]=color.G;
					line[col*3+2]=color.R;
				}
				// y는 아래에서 위로 증가하므로 행을 상하 반전하여 말굽 모양에 맞춘다
				System.Runtime.InteropServices.Marshal.Copy(line,0,data.Scan0+(height-1-row)*data.Stride,line.Length);
			}
			bitmap.UnlockBits(data);
			return bitmap;
		}

		/// <summary>
		/// Recomputes all derived values from the stored inputs and requests a repaint, but only
		/// once a spectrum has been loaded.
		/// </summary>
		private void UpdateView()
		{
			if ( waveLengthList_!=null && spectrum_!=null )
			{
				refPos_=CalcRefXyz(applyNoiseReduction_,cmf_,waveLengthList_,spectrum_,out dominantLambdaPos,out dominantLambda_);
				dominantLambda_=ColorMatchingFunction.integralRange.Limit(dominantLambda_);
				Color	color=Color.White;
				refRgb_=XyzToRgb(refPos_.X,refPos_.Y,out color);
				this.Invalidate();
			}
		}

		/// <summary>
		/// Checks happen before any field is assigned, so a rejected call leaves the previous
		/// spectrum in place. The arrays are stored by reference, not copied.
		/// </summary>
		public void SetSpectrum(double[] waveLengthList, double[] spectrum, CmfType cmf, bool applyNoiseReduction)
		{
			// The first and last wavelengths must lie outside integralRange, so that the sampled
			// spectrum brackets the whole integration range.
			if ( ColorMatchingFunction.integralRange.Contains(waveLengthList[0]) )
			{
				throw new AoException("9007:Invalid wave length range");
			}
			if ( ColorMatchingFunction.integralRange.Contains(waveLengthList[waveLengthList.Length-1]) )
			{
				throw new AoException("9007:Invalid wave length range");
			}
			if ( !CheckSpectrumPower(spectrum) )
			{
				throw new AoException("9008:Too low power spectrum");
			}
			waveLengthList_=waveLengthList;
			spectrum_=spectrum;
			cmf_=cmf;
			applyNoiseReduction_=applyNoiseReduction;
			UpdateView();
		}

		public double[] WaveLengthList
		{
			get
			{
				return waveLengthList_;
			}
		}

		public double[] Spectrum
		{
			get
			{
				return spectrum_;
			}
		}

		public CmfType Cmf
		{
			get
			{
				return cmf_;
			}
			set
			{
				cmf_=value;
				UpdateView();
			}
		}

		public bool ApplyNoiseReduction
		{
			get
			{
				return applyNoiseReduction_;
			}
			set
			{
				applyNoiseReduction_=value;
				UpdateView();
			}
		}

		/// <summary>
		/// Write-only; only moves the crosshair. UpdateView requests the repaint, and only when a
		/// spectrum is loaded.
		/// </summary>
		public double Lambda
		{
			set
			{
				lambdaPos=CalcLambdaPos(value);
				UpdateView();
			}
		}

		public PointD RefPos
		{
			get
			{
				return refPos_;
			}
		}

		public Point3D RefRgb
		{
			get
			{
				return refRgb_;
			}
		}

		public double DominantLambda
		{
			get
			{
				return dominantLambda_;
			}
		}

		/// <summary>
		/// Renders the whole diagram at drawingSize in this order: black background, the colour
		/// fill clipped to the horseshoe, the border, the labels, the grid, and then the markers.
		/// </summary>
		public Bitmap MakeBitmap(Size drawingSize)
		{
			Font	font=Control.DefaultFont;
			StringFormat	centerFormat=new StringFormat();
			centerFormat.Alignment=StringAlignment.Center;
			StringFormat	farFormat=new StringFormat();
			farFormat.Alignment=StringAlignment.Far;
			int	width=drawingSize.Width;
			int	height=drawingSize.Height;
			Bitmap	bitmap=new Bitmap(width,height,PixelFormat.Format32bppRgb);
			Graphics	graphics=Graphics.FromImage(bitmap);
			graphics.Clear(Color.Black);
			int	left=(int)(width*0.1);
			int	graphWidth=(int)(width*0.85);
			int	top=(int)(height*0.1);
			int	graphHeight=(int)(height*0.75);
			int	right=graphWidth+left;
			int	bottom=graphHeight+top;
			// Adding 1 makes the colour image cover the border rectangle's edges as well.
			Size	graphSize=new Size(right-left+1,bottom-top+1);
			Point[]	shape=MakeHorseShoeShape(new Point(left,top),graphSize);
			GraphicsPath	path=new GraphicsPath();
			path.AddPolygon(shape);
			// The clip keeps the rectangular colour image inside the locus outline.
			graphics.SetClip(path);
			using ( Bitmap rgbBitmap=MakeRgbBitmap(graphSize) )
			{
				graphics.DrawImageUnscaled(rgbBitmap,new Point(left,top));
			}
			graphics.ResetClip();
			graphics.DrawRectangle(new Pen(Color.White),left,top,graphWidth,graphHeight);
			Brush	labelBrush=new SolidBrush(Color.White);
			float	leftF=left;
			float	bottomF=bottom;
			graphics.DrawString(yAxisLabel,font,labelBrush,leftF-3f,7f,farFormat);
			graphics.DrawString(xAxisLabel,font,labelBrush,width-1-15f,bottomF+3f,farFormat);
			DblToIntMap	yMap=new DblToIntMap(xyRange,new Range(bottom,top));
			DblToIntMap	xMap=new DblToIntMap(xyRange,new Range(left,right));
			Pen	gridPen=new Pen(Color.White);
			gridPen.DashStyle=DashStyle.Dot;
			Brush	tickBrush=new SolidBrush(Color.White);
			for ( int i=0;i<tickMarkList.Length;i++ )
			{
				double	tick=tickMarkList[i];
				int	xPos=General.Round(xMap.XToF(tick));
				graphics.DrawLine(gridPen,new Point(xPos,top),new Point(xPos,bottom));
				SizeF	textSize=graphics.MeasureString(tick.ToString(),font);
				float	offsetY=3f;
				// The first and last x labels drop an extra text line so they clear the
				// neighbouring labels at the corners.
				if ( i==0 || i==tickMarkList.Length-1 )
				{
					offsetY=textSize.Height+3f;
				}
				graphics.DrawString(tick.ToString(num4Format),font,tickBrush,(float)xPos,bottomF+offsetY,centerFormat);
			}
			float	lastTextTop=0f;
			for ( int i=0;i<tickMarkList.Length;i++ )
			{
				double	tick=tickMarkList[i];
				int	yPos=General.Round(yMap.XToFWithLimit(tick));
				SizeF	textSize=graphics.MeasureString(tick.ToString(),font);
				graphics.DrawLine(gridPen,new Point(left,yPos),new Point(right,yPos));
				// Ticks ascend, so yPos moves upward. A label is drawn only if its bottom lies
				// above the top of the previous one.
				if ( i==0 || textSize.Height*0.5+yPos<lastTextTop )
				{
					graphics.DrawString(tick.ToString(num4Format),font,tickBrush,leftF,(float)(yPos-textSize.Height*0.5),farFormat);
				}
				lastTextTop=(float)(yPos-textSize.Height*0.5);
			}
			if ( !lambdaPos.Equals(PrivateDefault.lambdaPos) )
			{
				Point	lambdaView=ToView(lambdaPos);
				Pen	markerPen=new Pen(Color.White);
				graphics.DrawLine(markerPen,new Point(lambdaView.X-3,lambdaView.Y),new Point(lambdaView.X+4,lambdaView.Y));
				graphics.DrawLine(markerPen,new Point(lambdaView.X,lambdaView.Y-3),new Point(lambdaView.X,lambdaView.Y+4));
			}
			// Dotted magenta lines cross at the spectrum's chromaticity, and a black line joins
			// that point to the dominant-wavelength point on the locus.
			if ( !refPos_.Equals(Default.refPos) )
			{
				Point	refView=ToView(refPos_);
				Pen	refPen=new Pen(Color.Magenta);
				refPen.DashStyle=DashStyle.Dot;
				graphics.DrawLine(refPen,new Point(refView.X,top),new Point(refView.X,bottom));
				graphics.DrawLine(refPen,new Point(left,refView.Y),new Point(right,refView.Y));
				if ( !dominantLambdaPos.Equals(PrivateDefault.dominantLambdaPos) )
				{
					Point	dominantView=ToView(dominantLambdaPos);
					graphics.DrawLine(new Pen(Color.Black),refView,dominantView);
				}
			}
			graphics.Dispose();
			return bitmap;
		}
	}
}
