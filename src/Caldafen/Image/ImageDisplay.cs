/*
 * Shows a base image and an optional overlay in a WinForms control, fitted to the control's aspect
 * ratio and zoomed by a whole-number factor, with scroll bars for panning. The nested ViewInfo
 * owns the geometry: it derives the full magnified view size, the visible view window and the
 * source-to-view coordinate maps, and it keeps the pan offset in the scroll bar values themselves.
 * The mouse handlers turn control coordinates into full-view coordinates and then into source
 * pixels. Depending on the mouse mode, they report pixel intensities, pan the view, or build an
 * area or line of interest that is stored and announced on release. Most property setters store
 * state and request a repaint; painting builds the display bitmap and fills the margins around the
 * view window.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DaldeRex;
using Caldafen.Image;

namespace Caldafen.Image
{
public partial class ImageDisplay : UserControl
{
    /// <summary>
    /// Which scroll bars the magnified view needs; chosen by ViewInfo.FigureInfo and read by the
    /// paint handler to decide which margins to fill around the view window.
    /// </summary>
    private enum DisplayStyle
    {
        normal,
        hScrollBar,
        vScrollBar,
        bothScrollBars
    }
    #region Defaults
    /// <summary>
    /// Starting drag state; the constructor copies viewPosAtMouseDown from here.
    /// </summary>
    private abstract class PrivateDefault
    {
        public static readonly Point viewPosAtMouseDown=default;
        public const bool isDrag=false;
    }

    /// <summary>
    /// Starting values the constructor copies into the public state fields. The default intensity
    /// range runs from 0 to the default overlay alpha, that is 0 to 100.
    /// </summary>
    private abstract class Default
    {
        public const double overlayAlpha=100.0;
        public const bool isOverlayPhase=false;
        public static readonly RangeD intensityThresholds=new RangeD(0,overlayAlpha);
        public const bool showCrossHairs=false;
        public const MouseMode mouseAction=MouseMode.pointIntensity;
        public const int currentAoi=0;
        public const int currentLoi=0;
        public const bool showAoi=false;
        public const bool showLoi=false;
    }
    #endregion
	#region Child Controls
	private System.Windows.Forms.VScrollBar vsbVScrollBar;
	private System.Windows.Forms.HScrollBar hsbHScrollBar;
	private System.Windows.Forms.Label lblMagnification;
	#endregion
	#region Data
    static readonly Color crossHairsColor=Color.Lime;
    /// <summary>
    /// Holds all view geometry and drives the scroll bars and label; created in the constructor
    /// after InitializeComponent so those child controls exist.
    /// </summary>
    private ViewInfo viewInfo;
    /// <summary>
    /// Rendered picture for the current view; painted unscaled at the view window's location and
    /// returned as is by MakeDisplayBitmap.
    /// </summary>
    private Bitmap displayBitmap;
    private Size displaySize;
    private Color[] baseColorTable_;
    private Color[] overlayColorTable_;
    private double overlayAlpha_;
    private bool isOverlayPhase_;
    private RangeD baseIntensityThresholds_;
    private RangeD overlayIntensityThresholds_;
    private SimpleImage baseImage_;
    private SimpleImage overlayImage_;
    private Rectangle[] aoiList_;
    private Rectangle[] loiList_;
    private int currentAoi_;
    private int currentLoi_;
    private bool showAoi_;
    private bool showLoi_;
    private bool showCrossHairs_;
    private MouseMode mouseAction_;
    /// <summary>
    /// Full-view coordinates (not control or source coordinates) of the drag start and the latest
    /// drag position; MouseUp turns both into a source rectangle for an area or line of interest.
    /// </summary>
    private Point viewPosAtMouseDown;
    private Point viewPosAtMouseMove;
    /// <summary>
    /// True between a mouse-down that started an action and the following mouse-up; MouseMove does
    /// nothing while it is false.
    /// </summary>
    private bool isDrag;
    /// <summary>
    /// Delegate fields behind the public events; the raise_ methods invoke them only when at least
    /// one handler is attached.
    /// </summary>
    private PointIntensityEventHandler OnPointIntensity_;
    private AoiChangedEventHandler OnAoiChanged_;
    private LoiChangedEventHandler OnLoiChanged_;
    private System.ComponentModel.Container components;
    #endregion
    private void ImageDisplay_Load(object sender, System.EventArgs e)
    {

    }
	/// <summary>
	/// Hands the new control size to ViewInfo, which recomputes the geometry. It then repositions
	/// the scroll bars and label from that geometry, and last restores the pan offset from the
	/// stored view center inside the new scroll ranges. This keeps a zoomed view centered on the
	/// same image point through a resize. Refresh paints at once instead of waiting for a queued
	/// paint.
	/// </summary>
	private void ImageDisplay_Layout(object sender, System.Windows.Forms.LayoutEventArgs e)
	{
        Size viewsize=viewInfo.FullViewSize;
        Point viewoffset=viewInfo.ViewOffset;
        Rectangle viewwindow=viewInfo.ViewWindow;

        Size chs=Size;

        viewInfo.DisplaySize=chs;
        viewInfo.SetViewControlsProperty();
        viewInfo.UpdateViewOffset();

        Refresh();
    }

	/// <summary>
	/// Runs when the user scrolls: records the new view center from the scroll values and repaints.
	/// It is skipped while ViewInfo writes scroll values itself, so a programmatic offset change
	/// does not overwrite the center it was computed from.
	/// </summary>
	private void vsbVScrollBar_ValueChanged(object sender, System.EventArgs e)
	{
		if(!viewInfo.OnlyViewUpdate)
		{
            viewInfo.UpdateViewCenter();
			Invalidate();
		}
	}

	/// <summary>
	/// Same as the vertical handler, for horizontal scrolling.
	/// </summary>
	private void hsbHScrollBar_ValueChanged(object sender, System.EventArgs e)
	{
		if(!viewInfo.OnlyViewUpdate)
		{
            viewInfo.UpdateViewCenter();
			Invalidate();
		}
	}

    /// <summary>
    /// Starts a mouse action only when an image is loaded and no drag is active. The pixel size
    /// comes from the overlay when one is set, otherwise from the base image, and its width is the
    /// row stride for reading Data. The click is converted to full-view coordinates and then to
    /// source pixels before the mode is chosen.
    /// </summary>
    private void ImageDisplay_MouseDown(object sender, MouseEventArgs e)
    {
        if((overlayImage_==null)&&(baseImage_==null))
        {
            return;
        }

        if(isDrag)
        {
            return;
        }

        // Begin drag

        Size imagesize=new(0,0);
        SimpleImage overlay;

        overlay=overlayImage_;
        if(overlay!=null)
        {
            imagesize=overlay.PixelSize;
        }

        SimpleImage baseimage=baseImage_;
        if((baseimage!=null)&&(overlayImage_==null))
        {
            imagesize=baseimage.PixelSize;
        }

        int imagewidth=imagesize.Width;

        Point viewoffset=viewInfo.ViewOffset;
        Rectangle viewwindow=viewInfo.ViewWindow;
        Point mouseloc=e.Location;
        Point viewlocation=viewwindow.Location;

        // Control to full-view coordinates: subtract the window's position in the control and add
        // the pan offset. Example: window at (125,0), offset (0,0) and a click at (225,50) give
        // view point (100,50).
        int offsetx=viewoffset.X-viewlocation.X;
        int viewx=mouseloc.X+offsetx;
        int offsety=viewoffset.Y-viewlocation.Y;
        int viewy=mouseloc.Y+offsety;
        Point mousepos=new(viewx,viewy);

        // Both drag points start at the click, so a release without movement gives a rectangle
        // built from one point.
        viewPosAtMouseDown=mousepos;
        viewPosAtMouseMove=viewPosAtMouseDown;

        int x=viewInfo.ToSourceX(viewx);
        int y=viewInfo.ToSourceY(viewy);

        switch(mouseAction_)
        {
        case MouseMode.pointIntensity:
            {
                double intensity;
                if(overlay!=null)
                {
                    // Data is read row-major, index = row * width + column; for a 640-wide image,
                    // pixel (10,2) is Data[1290].
                    intensity=overlay.Data[(y*imagewidth)+x];
                }
                else if(baseimage!=null)
                {
                    intensity=baseimage.Data[(y*imagewidth)+x];
                }
                else
                {
                    return;
                }

                Point imagepos=new(x,y);

                raise_OnPointIntensity(imagepos,intensity);
            }
            break;
                
        // Area and line drags only start here; MouseMove tracks the far corner and MouseUp commits
        // the result.
        case MouseMode.aoi:
            {
                Invalidate();
            }
            break;
            
        case MouseMode.loi:
            {
                Invalidate();
            }
            break;
            
        // At 1x the whole image is already visible, so no pan drag starts and isDrag stays false.
        case MouseMode.move:
            {
                if(viewInfo.Magnification==MagnificationRatio.x1)
                {
                    return;
                }
            }
            break;
        }
        
        // Reached by every mode that did not return, including point intensity, so holding the
        // button and moving keeps reporting intensities.
        isDrag=true;
    }

    /// <summary>
    /// Tracks an active drag: records the current full-view position, then scrolls, pans or reports
    /// intensity depending on the mouse mode. Image size and view coordinates are found as in
    /// MouseDown.
    /// </summary>
    private void ImageDisplay_MouseMove(object sender, MouseEventArgs e)
    {
        if((overlayImage_==null)&&(baseImage_==null))
        {
            return;
        }

        if(!isDrag)
        {
            return;
        }

        Size imagesize=new(0,0);
        SimpleImage overlay;

        overlay=overlayImage_;
        if(overlay!=null)
        {
            imagesize=overlay.PixelSize;
        }

        SimpleImage baseimage=baseImage_;
        if((baseimage!=null)&&(overlayImage_==null))
        {
            imagesize=baseimage.PixelSize;
        }

        int imagewidth=imagesize.Width;

        Point viewlocation=viewInfo.ViewOffset;
        Rectangle viewwindow=viewInfo.ViewWindow;
        Point mouselocation=e.Location;

        int offsetx=viewlocation.X-viewwindow.X;
        int viewx=mouselocation.X+offsetx;
        int offsety=viewlocation.Y-viewwindow.Y;
        int viewy=mouselocation.Y+offsety;
        Point mousepos=new(viewx,viewy);
        
        viewPosAtMouseMove=mousepos;

        // The names are swapped here: y holds the source column and x the source row. The
        // intensity branches below index and report them in that order, so the reported point is
        // (column,row) and the index is row * width + column, as in MouseDown.
        int y=viewInfo.ToSourceX(viewx);
        int x=viewInfo.ToSourceY(viewy);

        switch(mouseAction_)
        {
        case MouseMode.aoi:
        case MouseMode.loi:
            {
                // The visible full-view span on each axis runs from offset to offset + window size
                // - 1. When the drag point leaves it, the offset shifts by the overshoot so the
                // view scrolls after the cursor. Example: offset X 100 and window width 200 give
                // span 100..299; a drag at view x 310 moves the offset to 111.
                int longarm=viewlocation.X-1;
                Range vxmin=new(viewlocation.X,viewwindow.Width+longarm);
                int longarm2=viewlocation.Y-1;
                Range vymin=new(viewlocation.Y,viewwindow.Height+longarm2);

                if(viewx<vxmin.Lower)
                {
                    int dx=viewx-vxmin.Lower;
                    viewlocation.X=viewlocation.X+dx;
                }
                else if(viewx>vxmin.Upper)
                {
                    int dx=viewx-vxmin.Upper;
                    viewlocation.X=viewlocation.X+dx;
                }

                if(viewy<vymin.Lower)
                {
                    int dy=viewy-vymin.Lower;
                    viewlocation.Y=viewlocation.Y+dy;
                }
                else if(viewy>vymin.Upper)
                {
                    int dy=viewy-vymin.Upper;
                    viewlocation.Y=viewlocation.Y+dy;
                }

                // Clamps the shifted offset to the scroll range and writes it to the scroll bars,
                // then recomputes the view center from them.
                viewInfo.SetRoundViewOffset(viewlocation);
                viewInfo.UpdateViewCenter();
                Invalidate();
            }
            break;
            case MouseMode.move:
            {
                // Pans by the drag distance in the opposite direction, keeping the image point
                // grabbed at mouse-down under the cursor. Example: grabbed at view x 300 with
                // offset 100, a cursor move of 10 px right gives view x 310, so the offset becomes
                // 90. The next event at that cursor position computes view x 300 again, and the
                // offset stays.
                int dxsub=viewx-viewPosAtMouseDown.X;
                int dysub=viewy-viewPosAtMouseDown.Y;

                viewlocation=viewInfo.ViewOffset;

                Point newviewoffset=new(viewlocation.X-dxsub,viewlocation.Y-dysub);
                viewlocation=newviewoffset;

                viewInfo.SetRoundViewOffset(newviewoffset);
                viewInfo.UpdateViewCenter();
                Invalidate();
            }
            break;
        case MouseMode.pointIntensity:
            // Reports the overlay pixel when an overlay is set, else the base pixel.
            if(overlayImage_!=null)
            {
                double intensity=overlayImage_.Data[x*imagewidth+y];
		
                Point sourcepos=new(y,x);

                raise_OnPointIntensity(sourcepos,intensity);
            }
            else if(baseimage!=null)
            {
		        double intensity=baseimage.Data[x*imagewidth+y];
		
                Point sourcepos=new(y,x);

                raise_OnPointIntensity(sourcepos,intensity);
            }
            else
            {
                isDrag=false;
            }
            break;
        }
    }

    /// <summary>
    /// Runs MouseMove first so the release point becomes the final drag position, then commits an
    /// area or line of interest built from the two drag points. The rectangle is stored at the
    /// current index when a list has been assigned, and the change event fires even with no list.
    /// When the conversion returns false, nothing is stored or raised. Every mode ends the drag.
    /// </summary>
    private void ImageDisplay_MouseUp(object sender, MouseEventArgs e)
    {
        ImageDisplay_MouseMove(sender,e);
        MouseMode m=mouseAction_;
        switch(m)
        {
        case MouseMode.loi:
            {
                Rectangle loi=new(0,0,0,0);
                Rectangle viewloi=new(0,0,0,0);

                if(ViewPoints2Loi(out loi,out viewloi))
                {
                    if(loiList_!=null)
                    {
                        // The current index must lie inside the assigned list, or the array access
                        // throws IndexOutOfRangeException.
                        loiList_[currentLoi_]=loi;
                    }

                    raise_OnLoiChanged(currentLoi_,loi);
                }
            }
            break;
        case MouseMode.aoi:
            {
                Rectangle aoi=new(0,0,0,0);
                Rectangle viewaoi=new(0,0,0,0);

                if(ViewPoints2Aoi(out aoi,out viewaoi))
                {
                    if(aoiList_!=null)
                    {
                        aoiList_[currentAoi_]=aoi;
                    }
                    
                    raise_OnAoiChanged(currentAoi_,aoi);
                }
            }
            break;
        }
        
        isDrag=false;
    }

    /// <summary>
    /// Builds the display bitmap, then draws it unscaled at the view window's origin. Because
    /// OnPaintBackground is empty, the margins the bitmap does not cover are filled with light gray
    /// here. With no bitmap, the whole area is cleared to light gray.
    /// </summary>
    private void ImageDisplay_Paint(object sender, PaintEventArgs e)
    {
        Graphics g=e.Graphics;

        MakeBitmap();
        
        if(displayBitmap==null)
        {
            g.Clear(Color.LightGray);
        }
        else
        {
            Rectangle viewwindow=viewInfo.ViewWindow;

            Brush brsh=new SolidBrush(Color.LightGray);

            switch(viewInfo.ViewStyle)
            {
            // The fitted image is centered, so opposite margins are equal: when a gap is left
            // below, the same-height strip above is filled too, and likewise right and left.
            // Example: display 400x300 with window (0,50,400,200) leaves a 50 px gap, filling
            // (0,250,400,50) and (0,0,400,50).
            case DisplayStyle.normal:
                {
                    Size dissize=viewInfo.DisplaySize;
                    int vy=dissize.Height-viewwindow.Bottom;
                    if(vy>0)
                    {
                        Rectangle bottomrect=new(0,viewwindow.Bottom,viewwindow.Width,vy);
                        g.FillRectangle(brsh,bottomrect);
                        Rectangle toprect=new(0,0,viewwindow.Width,viewwindow.Y);
                        g.FillRectangle(brsh,toprect);
                    }

                    Size dissize1=viewInfo.DisplaySize;
                    int vy1=dissize1.Width-viewwindow.Right;
                    if(vy1>0)
                    {
                        Rectangle rightrect=new(viewwindow.Right,0,vy1,viewwindow.Height);
                        g.FillRectangle(brsh,rightrect);
                        Rectangle leftrect=new(0,0,viewwindow.X,viewwindow.Height);
                        g.FillRectangle(brsh,leftrect);
                    }
                }
                break;

            // Only the margins above and below exist here; the lower gap ends at the horizontal
            // scroll bar rather than at the control edge.
            case DisplayStyle.hScrollBar:
                {
                    Point hsppoint=hsbHScrollBar.Location;
                    int vy=hsppoint.Y-viewwindow.Bottom;

                    if(vy>0)
                    {
                        Rectangle bottomrect=new(0,viewwindow.Bottom,viewwindow.Width,vy);
                        g.FillRectangle(brsh,bottomrect);
                        Rectangle toprect=new(0,0,viewwindow.Width,viewwindow.Y);
                        g.FillRectangle(brsh,toprect);
                    }
                }
                break;

            // Only the margins left and right exist here; the right gap ends at the vertical
            // scroll bar.
            case DisplayStyle.vScrollBar:
                {
                    Point location=vsbVScrollBar.Location;
                    int vy=location.X-viewwindow.Right;
                    if(vy>0)
                    {
                        Rectangle rightrect=new(viewwindow.Right,0,vy,viewwindow.Height);
                        g.FillRectangle(brsh,rightrect);
                        Rectangle leftrect=new(0,0,viewwindow.X,viewwindow.Height);
                        g.FillRectangle(brsh,leftrect);
                    }
                }
                break;
            }

            // No case handles both scroll bars, because the window then fills the whole area
            // beside them and leaves no margin.
            Point location2=viewwindow.Location;
            g.DrawImageUnscaled(displayBitmap,location2);
        }
    }

    /// <summary>
    /// Sets every field to its default and builds ViewInfo at 1x, with source and display both
    /// equal to the control's current size, then lays out the scroll bars and label. If any step
    /// throws, the finally block disposes the partly built control before the exception propagates.
    /// </summary>
    public ImageDisplay()
    {
        bool success=false;
        try
        {
		    InitializeComponent();
		
            displaySize=Size;
            displayBitmap = new(displaySize.Width,displaySize.Height,System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            baseColorTable_ = null;
            overlayColorTable_ = null;
            overlayAlpha_ = Default.overlayAlpha;
            isOverlayPhase_ = Default.isOverlayPhase;
            baseIntensityThresholds_ = Default.intensityThresholds;
            overlayIntensityThresholds_ = Default.intensityThresholds;
            baseImage_ = null;
            overlayImage_ = null;
            aoiList_ = null;
            loiList_ = null;
            currentAoi_ = Default.currentAoi;
            currentLoi_ = Default.currentLoi;
            showAoi_ = Default.showAoi;
            showLoi_ = Default.showLoi;
            showCrossHairs_ = Default.showCrossHairs;
            mouseAction_ = Default.mouseAction;
            viewPosAtMouseDown = PrivateDefault.viewPosAtMouseDown;
            viewPosAtMouseDown = PrivateDefault.viewPosAtMouseDown;
            isDrag = false;
            OnPointIntensity_ = null;
            OnAoiChanged_ = null;
            OnLoiChanged_ = null;

            Size viewSize=Size;
            // ViewInfo takes the child scroll bars and label made by InitializeComponent, so it
            // must be built after that call.
            viewInfo = new(viewSize,viewSize,MagnificationRatio.x1,hsbHScrollBar,vsbVScrollBar,lblMagnification);
            
            viewInfo.SetViewControlsProperty();

            success=true;
        }
        finally
        {
            if(!success)
            {
                base.Dispose(true);
            }
        }
    }

    /// <summary>
    /// Disposes the designer container when one exists; called from Dispose.
    /// </summary>
    private void DisposeComponents()
    {
        System.ComponentModel.Container container=components;
        if(container!=null)
        {
            container.Dispose();
        }
    }
	#region INITIALIZE COMPONENT

    /// <summary>
    /// Creates the two scroll bars and the magnification label, all hidden, and wires every event
    /// handler. Their positions, sizes and label text are later overwritten by
    /// SetViewControlsProperty from the control size and magnification.
    /// </summary>
    protected void InitializeComponent()
    {
		this.vsbVScrollBar = new System.Windows.Forms.VScrollBar();
		this.hsbHScrollBar = new System.Windows.Forms.HScrollBar();
		this.lblMagnification = new System.Windows.Forms.Label();
		this.SuspendLayout();
		// 
		// vsbVScrollBar
		// 
		this.vsbVScrollBar.Location = new System.Drawing.Point(133, 0);
		this.vsbVScrollBar.Name = "vsbVScrollBar";
		this.vsbVScrollBar.Size = new System.Drawing.Size(17, 133);
		this.vsbVScrollBar.TabIndex = 0;
		this.vsbVScrollBar.Visible = false;
		this.vsbVScrollBar.ValueChanged += new System.EventHandler(this.vsbVScrollBar_ValueChanged);
		// 
		// hsbHScrollBar
		// 
		this.hsbHScrollBar.Location = new System.Drawing.Point(0, 133);
		this.hsbHScrollBar.Name = "hsbHScrollBar";
		this.hsbHScrollBar.Size = new System.Drawing.Size(133, 17);
		this.hsbHScrollBar.TabIndex = 1;
		this.hsbHScrollBar.Visible = false;
		this.hsbHScrollBar.ValueChanged += new System.EventHandler(this.hsbHScrollBar_ValueChanged);
		// 
		// lblMagnification
		// 
		this.lblMagnification.BackColor = System.Drawing.Color.LightGray;
		this.lblMagnification.Location = new System.Drawing.Point(133, 133);
		this.lblMagnification.Name = "lblMagnification";
		this.lblMagnification.Size = new System.Drawing.Size(17, 17);
		this.lblMagnification.TabIndex = 2;
		this.lblMagnification.Text = "2";
		this.lblMagnification.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		this.lblMagnification.Visible = false;
		// 
		// ImageDisplay
		// 
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
		this.BackColor = System.Drawing.Color.Transparent;
		this.Controls.Add(this.lblMagnification);
		this.Controls.Add(this.hsbHScrollBar);
		this.Controls.Add(this.vsbVScrollBar);
		this.Name = "ImageDisplay";
		this.Load += new System.EventHandler(this.ImageDisplay_Load);
		this.Paint += new System.Windows.Forms.PaintEventHandler(this.ImageDisplay_Paint);
		this.Layout += new System.Windows.Forms.LayoutEventHandler(this.ImageDisplay_Layout);
		this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ImageDisplay_MouseDown);
		this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ImageDisplay_MouseMove);
		this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ImageDisplay_MouseUp);
		this.ResumeLayout(false);

	}
	#endregion

    /// <summary>
    /// Left empty so the default background erase does not run; the paint handler covers the whole
    /// area itself.
    /// </summary>
    protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
    {
    }

    /// <summary>
    /// Converts a source-pixel line of interest into coordinates relative to the view window: each
    /// edge goes through the source-to-full-view map, then the pan offset is subtracted. Returns
    /// false with an empty rectangle when General.IsPoint accepts the input. Unlike AoiToView, only
    /// this one test is applied.
    /// </summary>
    private bool LoiToView(Rectangle loi,out Rectangle viewLoi)
    {
        if(General.IsPoint(loi))
        {
            viewLoi=new(0,0,0,0);
            return false;
        }

        Point roffset=viewInfo.ViewOffset;

        int left=viewInfo.ToViewX(loi.Left)-roffset.X;
        int top=viewInfo.ToViewY(loi.Top)-roffset.Y;
        int right=viewInfo.ToViewX(loi.Right)-roffset.X;
        int bottom=viewInfo.ToViewY(loi.Bottom)-roffset.Y;

        viewLoi=new(left,top,right-left,bottom-top);

        return true;
    }

    /// <summary>
    /// Same conversion as LoiToView, for an area; here General.IsPointOrLine is the rejecting test.
    /// Example at offset 40: if the map sends column 30 to view x 60, the left edge becomes 20.
    /// </summary>
    private bool AoiToView(Rectangle aoi,out Rectangle viewAoi)
    {
        if(General.IsPointOrLine(aoi))
        {
            viewAoi=new(0,0,0,0);
            return false;
        }

        Point roffset=viewInfo.ViewOffset;

        int left=viewInfo.ToViewX(aoi.Left)-roffset.X;
        int top=viewInfo.ToViewY(aoi.Top)-roffset.Y;
        int right=viewInfo.ToViewX(aoi.Right)-roffset.X;
        int bottom=viewInfo.ToViewY(aoi.Bottom)-roffset.Y;

        viewAoi=new(left,top,right-left,bottom-top);

        return true;
    }

    /// <summary>
    /// Maps both recorded drag points from full view to source pixels and lets General build the
    /// rectangle from them. The out view rectangle is assigned here only to satisfy the out rule;
    /// AoiToView then overwrites it and decides the return value.
    /// </summary>
    private bool ViewPoints2Aoi(out Rectangle aoi,out Rectangle viewAoi)
    {
        Point point2=viewInfo.ToSource(viewPosAtMouseMove);

        Rectangle aoitmp=General.Points2RectAndNormalize(viewInfo.ToSource(viewPosAtMouseDown),point2);
        aoi=aoitmp;
        Rectangle viewAoiTmp=new(0,0,0,0);
        viewAoi=viewAoiTmp;

        return AoiToView(aoi,out viewAoi);
    }
    
    /// <summary>
    /// Line version of ViewPoints2Aoi, built with General.Points2RectAndNormalizeAsLine and checked
    /// by LoiToView.
    /// </summary>
    private bool ViewPoints2Loi(out Rectangle loi,out Rectangle viewLoi)
    {
        Point point2=viewInfo.ToSource(viewPosAtMouseMove);
       
        Rectangle loitmp=General.Points2RectAndNormalizeAsLine(viewInfo.ToSource(viewPosAtMouseDown),point2);
        loi=loitmp;
        Rectangle viewtmp=new(0,0,0,0);
        viewLoi=viewtmp;

        return LoiToView(loi,out viewLoi);
    }
    
    /// <summary>
    /// Changing the zoom is ignored until a base or overlay image is set, and an unchanged value
    /// does nothing. ViewInfo then recomputes geometry, scroll ranges and the pan offset.
    /// </summary>
    [Browsable(false)]
    [ReadOnly(true)]
    public MagnificationRatio Magnification
    {
        get=>viewInfo.Magnification;
        set
        {
            if((baseImage_!=null)||(overlayImage_!=null))
            {
                if(viewInfo.Magnification!=value)
                {
                    viewInfo.Magnification=value;
                    Invalidate();
                }
            }
        }
    }

    /// <summary>
    /// Color tables are kept as the caller's arrays; every assignment repaints, even with the same
    /// array.
    /// </summary>
    public Color[] BaseColorTable
    {
        set
        {
            baseColorTable_=value;
            Invalidate();
        }
    }

    public Color[] OverlayColorTable
    {
        set
        {
            overlayColorTable_=value;
            Invalidate();
        }
    }

    /// <summary>
    /// Unlike the table setters, this one and the threshold setters repaint only when the value
    /// changes.
    /// </summary>
    [Browsable(false)]
    [ReadOnly(true)]
    public double OverlayAlpha
    {
        set
        {
            if(overlayAlpha_!=value)
            {
                overlayAlpha_=value;
                Invalidate();
            }
        }
    }

    [Browsable(false)]
    [ReadOnly(true)]
    public bool IsOverlayPhase
    {
        set
        {
            if(isOverlayPhase_!=value)
            {
                isOverlayPhase_=value;
                Invalidate();
            }
        }
    }

    /// <summary>
    /// Compared with RangeD.Equals; a value it treats as equal causes no repaint.
    /// </summary>
    public RangeD BaseIntensityThresholds
    {
        get=>baseIntensityThresholds_;
        set
        {
            if(!baseIntensityThresholds_.Equals(value))
            {
                baseIntensityThresholds_=value;
                Invalidate();
            }
        }
    }

    public RangeD OverlayIntensityThresholds
    {
        set
        {
            if(!overlayIntensityThresholds_.Equals(value))
            {
                overlayIntensityThresholds_=value;
                Invalidate();
            }
        }
    }

    /// <summary>
    /// Whichever of the base and overlay images is assigned while the other is null sets the view's
    /// source pixel size, which reruns ViewInfo.FigureInfo. Assigning null clears the image but
    /// leaves the source size as it was.
    /// </summary>
    public SimpleImage BaseImage
    {
        set
        {
            baseImage_=value;

            if((value!=null)&&(overlayImage_==null))
            {
                Size size=value.PixelSize;
                viewInfo.SourcePixelSize=size;
            }

            Invalidate();
        }
    }

    /// <summary>
    /// Sets the source size only when no base image is set, so a base image assigned first keeps
    /// its size for the view.
    /// </summary>
    public SimpleImage OverlayImage
    {
        set
        {
            overlayImage_=value;

            if((value!=null)&&(baseImage_==null))
            {
                Size size=value.PixelSize;
                viewInfo.SourcePixelSize=size;
            }

            Invalidate();
        }
    }

    /// <summary>
    /// Kept as the caller's array; MouseUp writes a finished area into this same array at
    /// CurrentAoi, so the caller sees the change in its own array.
    /// </summary>
    public Rectangle[] AoiList
    {
        set
        {
            aoiList_=value;
            Invalidate();
        }
    }

    /// <summary>
    /// Not range-checked here; MouseUp indexes the area list with it.
    /// </summary>
    public int CurrentAoi
    {
        set
        {
            currentAoi_=value;
            Invalidate();
        }
    }

    [ReadOnly(true)]
    [Browsable(false)]
    public bool ShowAoi
    {
        get=>showAoi_;
        set
        {
            showAoi_=value;
            Invalidate();
        }
    }

    /// <summary>
    /// Like AoiList: MouseUp writes finished lines into this array at CurrentLoi.
    /// </summary>
    public Rectangle[] LoiList
    {
        set
        {
            
            loiList_=value;
            Invalidate();
        }
    }

    public int CurrentLoi
    {
        set
        {
            currentLoi_=value;
            Invalidate();
        }
    }

    [ReadOnly(true)]
    [Browsable(false)]
    public bool ShowLoi
    {
        get=>showLoi_;
        set
        {
            showLoi_=value;
            Invalidate();
        }
    }
    
    [Browsable(false)]
    [ReadOnly(true)]
    public bool ShowCrossHairs
    {
        get=>showCrossHairs_;
        set
        {
            showCrossHairs_=value;
            Invalidate();
        }
    }

    /// <summary>
    /// Choosing area or line mode switches the matching display on. Leaving the mode does not
    /// switch it off, and no repaint is requested.
    /// </summary>
    public MouseMode MouseAction
    {
        get=>mouseAction_;
        set
        {
            mouseAction_=value;

            if(value==MouseMode.aoi)
            {
                showAoi_=true;
            }
            else if(value==MouseMode.loi)
            {
                showLoi_=true;
            }
        }
    }

    /// <summary>
    /// Custom accessors combine handlers into the private delegate fields that the raise_ methods
    /// call.
    /// </summary>
    public event PointIntensityEventHandler OnPointIntensity
    {
        add
        {
            OnPointIntensity_+=value;
        }
        remove
        {
            OnPointIntensity_-=value;
        }
    }

    /// <summary>
    /// Called with source pixel coordinates (column,row) and the value read from the displayed
    /// image's Data.
    /// </summary>
    public void raise_OnPointIntensity(Point sourceIndex,double intensity)
    {
        if(OnPointIntensity_!=null)
        {
            OnPointIntensity_(sourceIndex, intensity);
        }
    }

    public event AoiChangedEventHandler OnAoiChanged
    {
        add
        {
            OnAoiChanged_+=value;
        }
        remove
        {
            OnAoiChanged_-=value;
        }
    }

    /// <summary>
    /// Passes the index the area was stored under and its source-pixel rectangle.
    /// </summary>
    public void raise_OnAoiChanged(int currentAoi,Rectangle aoi)
    {
        if(OnAoiChanged_!=null)
        {
            OnAoiChanged_(currentAoi, aoi);
        }
    }

    public event LoiChangedEventHandler OnLoiChanged
    {
        add
        {
            OnLoiChanged_+=value;
        }
        remove
        {
            OnLoiChanged_-=value;
        }
    }

    public void raise_OnLoiChanged(int currentLoi,Rectangle loi)
    {
        if(OnLoiChanged_!=null)
        {
            OnLoiChanged_(currentLoi,loi);
        }
    }

    /// <summary>
    /// Computes and holds the view geometry. Source pixel size and display size go in, and
    /// FigureInfo derives the fitted size, the full magnified view size, the visible window, the
    /// scroll style and the coordinate maps. The pan offset is not stored here but read from the
    /// scroll bar values; onlyViewUpdate_ marks the spans in which ViewInfo writes those values
    /// itself.
    /// </summary>
    private class ViewInfo
    {
        private bool onlyViewUpdate_;
        private Size sourcePixelSize_;
        private Size displaySize_;
        private MagnificationRatio magnification_;
        private Size fullViewSize_;
        private Rectangle viewWindow_;
        private DisplayStyle viewStyle_;
        /// <summary>
        /// View center as fractions of the full view size, so it survives changes of magnification
        /// and display size; (0.5,0.5) is the middle.
        /// </summary>
        private PointD viewCenter;
        /// <summary>
        /// Per-axis maps between source pixel ranges and full-view pixel ranges, rebuilt on every
        /// FigureInfo call.
        /// </summary>
        private IntToIntMap sourceToFullViewX_;
        private IntToIntMap sourceToFullViewY_;
        private HScrollBar hsbHScrollBar_;
        private VScrollBar vsbVScrollBar_;
        private Label lblMagnification_;
        #region DEFAULT

        private abstract class PrivateDefault
        {
            public static readonly PointD viewCenter=new(0.5,0.5);
            public const bool onlyViewUpdate=false;
        }
        #endregion
        /// <summary>
        /// Fits the source aspect ratio into the display. It first tries full width with
        /// proportional height, centered vertically; if that is too tall, it uses full height with
        /// proportional width, centered horizontally. Example: display 400x300 with source 1000x500
        /// gives 400x200 at top 50. Source 500x1000 gives h 800, too tall, so 150x300 at left 125.
        /// The enum's numeric value is the zoom factor for the full view.
        /// </summary>
        private void FigureInfo()
        {
            // The horizontal bar's height serves as the thickness of both scroll bars.
            int hscrSize=hsbHScrollBar_.Height;

            int pixelWidth=sourcePixelSize_.Width;
            int pixelHeigth=sourcePixelSize_.Height;

            int displayWidth=displaySize_.Width;
            int displayHeigth=displaySize_.Height;

            int w=displayWidth;
            int h=General.Round((displayWidth*pixelHeigth)/(double)pixelWidth);
            int left=0;
            int top=(displayHeigth-h)/2;

            if(h>displayHeigth)
            {
                h=displayHeigth;
                w=General.Round((displayHeigth*pixelWidth)/(double)pixelHeigth);
                top=0;
                left=(displayWidth-w)/2;
            }

            switch(magnification_)
            {
                case MagnificationRatio.x2:
                case MagnificationRatio.x4:
                case MagnificationRatio.x8:
                    {
                        int ratio=(int)magnification_;
                        fullViewSize_=new(ratio*w,ratio*h);

                        // When the magnified view overflows the display, the overflowing axis gets
                        // a scroll bar. If the other axis then no longer fits beside that bar,
                        // both bars are used and the window fills the area next to them. Example:
                        // fitted 400x200 at 2x is 800x400 in a 400x300 display; the width
                        // overflows and 400 exceeds 300 minus the bar height, so both bars are
                        // used.
                        if(fullViewSize_.Width>displayWidth||fullViewSize_.Height>displayHeigth)
                        {
                            if(fullViewSize_.Width>displayWidth)
                            {
                                int h2=displayHeigth-hscrSize;
                                if(fullViewSize_.Height<=h2)
                                {
                                    viewStyle_=DisplayStyle.hScrollBar;
                                    top=(h2-fullViewSize_.Height)/2;
                                    h=fullViewSize_.Height;
                                    viewWindow_ = new(0,top,displayWidth,h);
                                }
                                else
                                {
                                    viewStyle_=DisplayStyle.bothScrollBars;
                                    viewWindow_ = new(0,0,displayWidth-hscrSize,h2);
                                }
                            }
                            else
                            {
                                int w2=displayWidth-hscrSize;
                                if(fullViewSize_.Width<=w2)
                                {
                                    viewStyle_=DisplayStyle.vScrollBar;
                                    left=(w2-fullViewSize_.Width)/2;
                                    w=fullViewSize_.Width;
                                    viewWindow_ = new(left,0,w,displayHeigth);
                                }
                                else
                                {
                                    viewStyle_=DisplayStyle.bothScrollBars;
                                    viewWindow_=new(0,0,w2,displayHeigth-hscrSize);
                                }
                            }
                        }
                    }
                    break;

                // At 1x the full view is the fitted image and the window is the fitted rectangle
                // itself, so nothing scrolls.
                case MagnificationRatio.x1:
                    viewStyle_=DisplayStyle.normal;
                    fullViewSize_=new(w,h);
                    viewWindow_=new(left,top,w,h);
                    break;
            }

            // Maps each axis from source range 0..pixels-1 to full-view range 0..size-1; a
            // 100-pixel source row in an 800-wide full view pairs 0..99 with 0..799.
            Range r1=new(0,fullViewSize_.Width-1);
            Range r2=new(0,pixelWidth-1);

            sourceToFullViewX_ = new(r2,r1);

            Range r3=new(0,fullViewSize_.Height-1);
            Range r4=new(0,pixelHeigth-1);

            sourceToFullViewY_ = new(r4,r3);
        }

        /// <summary>
        /// At 1x, zeros the scroll values and then resets the center to the middle. The reset comes
        /// after, so any center the ValueChanged handlers compute from the zeroed values is
        /// overwritten. At other ratios, the pan offset is recomputed from the kept center, so
        /// zooming stays centered on the same point.
        /// </summary>
        private bool UpdateMagnification()
        {
            if(magnification_==MagnificationRatio.x1)
            {
                hsbHScrollBar_.Value=0;
                vsbVScrollBar_.Value=0;

                viewCenter=PrivateDefault.viewCenter;
            }
            else
            {
                UpdateViewOffset();
            }

            return true;
        }

        /// <summary>
        /// Stores the inputs and the default center, then runs FigureInfo so geometry and maps
        /// exist before any conversion. The scroll bars must already exist, because FigureInfo
        /// reads the horizontal bar's height.
        /// </summary>
        public ViewInfo(Size sourcePixelSize,Size displaySize,MagnificationRatio magnification,HScrollBar hsbHScrollBar,VScrollBar vsbVScrollBar,Label lblMagnification)
        {
            onlyViewUpdate_ = PrivateDefault.onlyViewUpdate;
            sourcePixelSize_ = sourcePixelSize;
            displaySize_ = displaySize;
            magnification_ = magnification;
            hsbHScrollBar_ = hsbHScrollBar;
            vsbVScrollBar_ = vsbVScrollBar;
            lblMagnification_ = lblMagnification;
            
            viewCenter=PrivateDefault.viewCenter;
            
            FigureInfo();
        }

        /// <summary>
        /// Inverse of UpdateViewOffset: the center is the scroll value plus half the window, as a
        /// fraction of the full view. Example: value 200, window 400 and full width 1600 give 0.25.
        /// </summary>
        public void UpdateViewCenter()
        {
            double px=(hsbHScrollBar_.Value+(viewWindow_.Width*0.5))/fullViewSize_.Width;
            double py=(vsbVScrollBar_.Value+(viewWindow_.Height*0.5))/fullViewSize_.Height;
            PointD center=new(px,py);
            viewCenter=center;
        }

        /// <summary>
        /// Turns the stored center back into a top-left offset and clamps it so the window stays
        /// inside the full view. It writes the offset with onlyViewUpdate_ set, so the handlers do
        /// not recompute the center from the rounded value. Does nothing at 1x. Example: center
        /// 0.9, full 1600 and window 400 give 1440 - 200 = 1240, clamped to 1200.
        /// </summary>
        public void UpdateViewOffset()
        {
            if(magnification_ != MagnificationRatio.x1)
            {
                double fullwidth=fullViewSize_.Width;
                double centerx=viewCenter.X*fullwidth;
                double offsetx=centerx-(viewWindow_.Width/2);
                double fullheight=fullViewSize_.Height;
                double centery=viewCenter.Y*fullheight;
                double offsety=centery-(viewWindow_.Height/2);
                Point point=new(General.Round(offsetx),General.Round(offsety));
                Point roffset=point;
               
                // dx works out to minus the window width, so the offset lands at full size minus
                // window, the right-most position.
                if((roffset.X+viewWindow_.Width)>fullViewSize_.Width)
                {
                    int dx=roffset.X-roffset.X-viewWindow_.Width;
                    roffset.X=fullViewSize_.Width+dx;
                }
                // Checked after the right clamp, so when the window is larger than the full view
                // the offset ends at 0.
                if(roffset.X<0)
                {
                    roffset.X=0;
                }

                if((roffset.Y+viewWindow_.Height)>fullViewSize_.Height)
                {
                    int dy=roffset.Y-roffset.Y-viewWindow_.Height;
                    roffset.Y=fullViewSize_.Height+dy;
                }
                if(roffset.Y<0)
                {
                    roffset.Y=0;
                }
              
                onlyViewUpdate_=true;
                hsbHScrollBar_.Value=roffset.X;
                vsbVScrollBar_.Value=roffset.Y;
                onlyViewUpdate_=false;
            }
        }

        /// <summary>
        /// Read by the scroll handlers to ignore value changes that ViewInfo makes itself.
        /// </summary>
        public bool OnlyViewUpdate
        {
            get=>onlyViewUpdate_;
            set=>onlyViewUpdate_=value;
        }

        /// <summary>
        /// These setters rerun FigureInfo but leave the scroll bars alone; scroll ranges are
        /// refreshed only by SetViewControlsProperty, which the Layout handler calls after
        /// DisplaySize.
        /// </summary>
        public Size SourcePixelSize
        {
            set
            {
                sourcePixelSize_=value;
                FigureInfo();
            }
        }

        public Size DisplaySize
        {
            get=>displaySize_;
            set
            {
                displaySize_=value;
                FigureInfo();
            }
        }

        /// <summary>
        /// Order matters: FigureInfo computes the new sizes, and SetViewControlsProperty sets the
        /// scroll ranges from them. Only then does UpdateMagnification write scroll values, which
        /// must lie inside the new range or ScrollBar.Value throws ArgumentOutOfRangeException.
        /// </summary>
        public MagnificationRatio Magnification
        {
            get=>magnification_;
            set
            {
                if(value!=magnification_)
                {
                    magnification_=value;
                    FigureInfo();
                    SetViewControlsProperty();
                    UpdateMagnification();
                }
            }
        }

        public HScrollBar HsbHScrollBar
        {
            set=>hsbHScrollBar_=value;
        }

        public VScrollBar VsbVScrollBar
        {
            set=>vsbVScrollBar_=value;
        }

        public Label LblMagnification
        {
            set=>lblMagnification_=value;
        }

        public Size FullViewSize=>
            fullViewSize_;
        public Rectangle ViewWindow=>
            viewWindow_;
        public DisplayStyle ViewStyle=>
			viewStyle_;
        public IntToIntMap SourceToFullViewX=>
            sourceToFullViewX_;
        public IntToIntMap SourceToFullViewY=>
            sourceToFullViewY_;

        /// <summary>
        /// Pan offset in full-view pixels, read from the scroll bar values. An axis without a
        /// visible bar reports 0, and in the normal style both axes report 0.
        /// </summary>
        public Point ViewOffset
        {
            get
            {
                Point viewOffset=new(hsbHScrollBar_.Value,vsbVScrollBar_.Value);
             
                switch(viewStyle_)
                {
                    case DisplayStyle.hScrollBar:
                        viewOffset.Y=0;
                        break;
                    case DisplayStyle.vScrollBar:
                        viewOffset.X=0;
                        break;
                    case DisplayStyle.normal:
                        viewOffset.X=0;
                        viewOffset.Y=0;
                        break;
                }
             
                return viewOffset;
            }
        }

        /// <summary>
        /// Source to full-view coordinate on one axis through the map built by FigureInfo; the
        /// ToSource methods use the same map in the reverse direction.
        /// </summary>
        public int ToViewX(int x)
        {
            return sourceToFullViewX_.ThickXToFWithLimit(x);
        }
        
        public int ToViewY(int y)
        {
            return sourceToFullViewY_.ThickXToFWithLimit(y);
        }

        public Point ToView(Point sourcePos)
        {
            int x = sourceToFullViewX_.ThickXToFWithLimit(sourcePos.X);
            int y = sourceToFullViewY_.ThickXToFWithLimit(sourcePos.Y);

            Point point=new(x,y);
                
            return point;
        }

        public Point ToView(int x,int y)
        {
            int x1 = sourceToFullViewX_.ThickXToFWithLimit(x);
            int y1 = sourceToFullViewY_.ThickXToFWithLimit(y);

            Point point=new(x1,y1);
                
            return point;
        }

        public int ToSourceX(int vx)
        {
            return sourceToFullViewX_.ThickFToXWithLimit(vx);
        }
        
        public int ToSourceY(int vy)
        {
            return sourceToFullViewY_.ThickFToXWithLimit(vy);
        }
        
        public Point ToSource(Point viewPos)
        {
            int x=sourceToFullViewX_.ThickFToXWithLimit(viewPos.X);
            int y=sourceToFullViewY_.ThickFToXWithLimit(viewPos.Y);
           
            Point point=new(x,y);

            return point;
        }

        public Point ToSource(int vx,int vy)
        {
            int x=sourceToFullViewX_.ThickFToXWithLimit(vx);
            int y=sourceToFullViewY_.ThickFToXWithLimit(vy);
           
            Point point=new(x,y);

            return point;
        }
        
        /// <summary>
        /// Places the vertical bar along the right edge, the horizontal bar along the bottom and
        /// the label in the corner square between them, using the horizontal bar's height for all
        /// three. At 2x, 4x and 8x it sets the range of each bar the style needs: Maximum is full
        /// size - 1 and LargeChange is the window size, so a user can reach 0 to full - window.
        /// Example: full width 1600 and window 400 give Maximum 1599 and a top value of 1200.
        /// </summary>
        public void SetViewControlsProperty()
        {
            int hscrSize=hsbHScrollBar_.Height;

            Point vSpoint=new(displaySize_.Width-hscrSize,0);
            vsbVScrollBar_.Location=vSpoint;
            vsbVScrollBar_.Height=displaySize_.Height-hscrSize;

            Point hSpoint=new(0,displaySize_.Height-hscrSize);
            hsbHScrollBar_.Location=hSpoint;
            hsbHScrollBar_.Width=displaySize_.Width-hscrSize;

            Point magnSpoint=new(displaySize_.Width-hscrSize,displaySize_.Height-hscrSize);

            lblMagnification_.Location=magnSpoint;

            lblMagnification_.Text=((int)magnification_).ToString();

            // Changing ranges and visibility can raise ValueChanged; the flag makes the control's
            // handlers ignore it.
            onlyViewUpdate_=true;

            switch(magnification_)
            {
                case MagnificationRatio.x2:
                case MagnificationRatio.x4:
                case MagnificationRatio.x8:
                    {
                        lblMagnification_.Visible=true;

                        switch(viewStyle_)
                        {
                            case DisplayStyle.hScrollBar:
                                hsbHScrollBar_.Minimum=0;
                                hsbHScrollBar_.Maximum=fullViewSize_.Width-1;
                                hsbHScrollBar_.LargeChange=viewWindow_.Width;
                                hsbHScrollBar_.SmallChange=1;
                                hsbHScrollBar_.Visible=true;
                                vsbVScrollBar_.Visible=false;
                                break;
                            case DisplayStyle.vScrollBar:
                                vsbVScrollBar_.Minimum=0;
                                vsbVScrollBar_.Maximum=fullViewSize_.Height-1;
                                vsbVScrollBar_.LargeChange=viewWindow_.Height;
                                vsbVScrollBar_.SmallChange=1;
                                vsbVScrollBar_.Visible=true;
                                hsbHScrollBar_.Visible=false;
                                break;
                            case DisplayStyle.bothScrollBars:
                                hsbHScrollBar_.Minimum=0;
                                hsbHScrollBar_.Maximum=fullViewSize_.Width-1;
                                hsbHScrollBar_.LargeChange=viewWindow_.Width;
                                hsbHScrollBar_.SmallChange=1;

                                vsbVScrollBar_.Minimum=0;
                                vsbVScrollBar_.Maximum=fullViewSize_.Height-1;
                                vsbVScrollBar_.LargeChange=viewWindow_.Height;
                                vsbVScrollBar_.SmallChange=1;

                                hsbHScrollBar_.Visible=true;
                                vsbVScrollBar_.Visible=true;
                                break;
                        }
                    }
                    break;

                case MagnificationRatio.x1:
                    hsbHScrollBar_.Visible=false;
                    vsbVScrollBar_.Visible=false;
                    lblMagnification_.Visible=false;
                    break;
            }

            onlyViewUpdate_=false;
        }

        /// <summary>
        /// Clamps a requested offset to 0 and to the highest value a user can scroll to, Maximum -
        /// LargeChange + 1, then writes both bars with the handlers suppressed; callers update the
        /// center afterward. Example: Maximum 1599 and LargeChange 400 turn a request of 1300 into
        /// 1200, and -5 into 0.
        /// </summary>
        public void SetRoundViewOffset(Point viewOffset)
        {
            if(viewOffset.X<0)
            {
                viewOffset.X=0;
            }

            if(viewOffset.Y<0)
            {
                viewOffset.Y=0;
            }
           
            int longarm=1-hsbHScrollBar_.LargeChange;
            int maxx=hsbHScrollBar_.Maximum+longarm;
            
            if(viewOffset.X>maxx)
            {
                int longarm1=1-hsbHScrollBar_.LargeChange;
                viewOffset.X=hsbHScrollBar_.Maximum+longarm1;
            }
            
            int longarm2=1-vsbVScrollBar_.LargeChange;
            int maxy=vsbVScrollBar_.Maximum+longarm2;

            if(viewOffset.Y>maxy)
            {
                int longarm3=1-vsbVScrollBar_.LargeChange;
                viewOffset.Y=vsbVScrollBar_.Maximum+longarm3;
            }

            onlyViewUpdate_=true;
            hsbHScrollBar_.Value=viewOffset.X;
            vsbVScrollBar_.Value=viewOffset.Y;
            onlyViewUpdate_=false;
        }
    }

    /// <summary>
    /// Builds the bitmap the way painting does and returns the field the paint handler draws from,
    /// not a copy.
    /// </summary>
    public Bitmap MakeDisplayBitmap()
    {
        MakeBitmap();

        return displayBitmap;
    }

    /// <summary>
    /// With disposing true, the designer container is disposed first, and the base control is
    /// disposed in a finally block so it runs even if that throws. Otherwise only the base control
    /// is called.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if( disposing )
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
}
}
