/*
 * Estimates one displacement (dx, dy) for a rectangle between a previous and a current frame. The
 * constructor stores the first frame as both, and SetNewImage shifts current to previous. CalcFlow
 * builds x/y gradients of the current frame plus the frame difference, passes them through
 * Algorithm's Transpose, Multiply and GaussianElimination, and reads two unknowns.
 */
using DaldeRex;
using Caldafen.Image;
using Caldafen.SignalProcess;
using System.Drawing;
namespace Caldafen.ImageProcess
{	public class OpticalFlow
		{	private SimpleImage	prevImage;
			private SimpleImage	image;
			private Range				xRange;
			private Range				yRange;
			private double[]		dxyImage;
			private double[]		diImage;
			public	OpticalFlow(SimpleImage initialImage)
				{	prevImage	=	initialImage;	image	=	initialImage;
					// Bounds come only from the first image, so later frames are indexed as if
					// they were the same size.
					xRange	=	new Range(0,initialImage.PixelSize.Width-1);
					yRange	=	new Range(0,initialImage.PixelSize.Height-1);
					dxyImage	=	null;	diImage	=	null;
				}
			public	void	SetNewImage(SimpleImage newImage)	{	prevImage	=	image;	image	=	newImage;	}
			public	PointD	CalcFlow(Rectangle targetArea)
				{	var				lData	=	prevImage.Data;
					var				pData	=	image.Data;
					var				xSize	=	image.PixelSize.Width;
					// Rectangle.Right and Bottom lie one past the last pixel, but the loops
					// include them. A 3x2 area therefore spans 4x3 = 12 pixels and 24 gradient
					// values.
					var				width		=	targetArea.Width	+	1;
					var				heightXwidth	=	(targetArea.Height+1)*width;
					var				area		=	heightXwidth;
					var				length	=	heightXwidth<<1;
					var				xOrg		=	targetArea.Left;
					var				xRight	=	targetArea.Right;
					var				yOrg		=	targetArea.Top;
					var				yBottom	=	targetArea.Bottom;
					if	(	dxyImage	is	null	)
						{	dxyImage	=	new double[length];
							diImage		=	new double[area];
						}
					else if	(dxyImage.Length	!=	heightXwidth)
						{	dxyImage	=	new double[length];
							diImage		=	new double[area];
						}
					if	(	yOrg	<=	yBottom	)
						{	int	row	=	yOrg*xSize;	int	dstDxy	=	0;	int	dstDi	=	0;
							for (int y = yOrg; y <= yBottom; y++)
							{	int	yM	=	yRange.Limit(y-1);	int	yP	=	yRange.Limit(y+1);	int	rowM	=	yM	*	xSize;	int	rowP	=	yP	*	xSize;
								double	yDiv	=	(yP	-	yM);
								// dxy steps by 2 because each pixel stores its x gradient, then
								// its y gradient.
								for (int x = xOrg, dxy = dstDxy, di = dstDi; x <= xRight; x++, dxy += 2, di++)
									{	int	xM	=	xRange.Limit(x-1);	int	xP	=	xRange.Limit(x+1);
										dxyImage[dxy]	=	(pData[row+xP] - pData[row+xM])/(xP-xM);
										dxyImage[dxy+1]	=	(pData[rowP+x] - pData[rowM+x])/yDiv;
										// Stores previous minus current at the same pixel.
										diImage[di]	=	-(pData[row+x] - lData[row+x]);
									}
								dstDxy	+=	width<<1;	dstDi	+=	width;	row	+=	xSize;
							}
						}
					var	dxyImageSize		=	new Size(2,area);
					var	dxyImageT				=	new Size(area,2);
					var	xValue	=	Algorithm.Multiply(Algorithm.Transpose(dxyImage,dxyImageSize),dxyImageT,dxyImage,dxyImageSize);
					var	diImageSize			=	new Size(1,area);
					var	dxyImageTt			=	new Size(area,2);
					var	bValue	=	Algorithm.Multiply(Algorithm.Transpose(dxyImage,dxyImageSize),dxyImageTt,diImage,diImageSize);
					var	calc	=	Algorithm.GaussianElimination(xValue,bValue);
					var	dx	=	0.0;	var	dy	=	0.0;
					// A null result from the solver gives zero flow.
					if	(	!(calc	is	null)	)
						{	dx	=	calc[0];	dy	=	calc[1];	}
					else
						{	dx	=	0.0;	dy	=	0.0;	}
					var	ptRet	=	new PointD(dx,dy);
					return	ptRet;
				}
		}
}
