using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using DaldeRex;

namespace Caldafen.Image
{
public partial class ImageDisplay
{
    /// <summary>
    /// 表示用ビットマップ（ViewWindow の大きさ、32bpp: Mono では 24bpp に Graphics で描いた内容が次の描画まで画面に出ない）に、現在の倍率と表示位置で見えている BaseImage を描く。
    /// 画像がないか表示窓が空の時は displayBitmap を null にする。
    /// </summary>
    private void MakeBitmap()
    {
        Rectangle viewwindow=viewInfo.ViewWindow;
        // With no image or an empty window the bitmap is dropped, and Paint then clears the
        // control to gray.
        if((baseImage_==null)||(viewwindow.Width<=0)||(viewwindow.Height<=0))
        {
            displayBitmap?.Dispose();
            displayBitmap=null;
            return;
        }

        Point viewoffset=viewInfo.ViewOffset;
        // Each window column and row is mapped to a source pixel once here instead of once per
        // pixel.
        int[] sourcex=new int[viewwindow.Width];
        for(int vx=0;vx<sourcex.Length;vx++)
        {
            sourcex[vx]=viewInfo.ToSourceX(vx+viewoffset.X);
        }
        int[] sourcey=new int[viewwindow.Height];
        for(int vy=0;vy<sourcey.Length;vy++)
        {
            sourcey[vy]=viewInfo.ToSourceY(vy+viewoffset.Y);
        }

        // The bitmap is reused while the window size is unchanged; the old one is disposed before
        // it is replaced.
        if((displayBitmap==null)||(displayBitmap.Size!=viewwindow.Size))
        {
            displayBitmap?.Dispose();
            displayBitmap=new(viewwindow.Width,viewwindow.Height,PixelFormat.Format32bppArgb);
        }

        Size fullviewsize=viewInfo.FullViewSize;
        // The crosshairs sit at the centre of the full view, shifted into window coordinates;
        // off-window positions match no column or row.
        Point crosshairs=new((fullviewsize.Width/2)-viewoffset.X,(fullviewsize.Height/2)-viewoffset.Y);
        DrawImage(displayBitmap,sourcex,sourcey,crosshairs);

        using(Graphics g=Graphics.FromImage(displayBitmap))
        {
            if(showAoi_&&(aoiList_!=null))
            {
                for(int i=0;i<aoiList_.Length;i++)
                {
                    if(AoiToView(aoiList_[i],out Rectangle viewaoi))
                    {
                        // Colors cycle through AoiColorList by index, so a given index always gets
                        // the same color.
                        g.DrawRectangle(new Pen(AoiColorSetup.AoiColorList[i%AoiColorSetup.AoiColorList.Length]),viewaoi);
                    }
                }
            }
            if(showLoi_&&(loiList_!=null))
            {
                for(int i=0;i<loiList_.Length;i++)
                {
                    if(LoiToView(loiList_[i],out Rectangle viewloi))
                    {
                        g.DrawLine(new Pen(AoiColorSetup.AoiColorList[i%AoiColorSetup.AoiColorList.Length]),viewloi.Left,viewloi.Top,viewloi.Right,viewloi.Bottom);
                    }
                }
            }

            // ドラグ中の AOI と LOI
            if(isDrag&&(mouseAction_==MouseMode.aoi)&&ViewPoints2Aoi(out Rectangle aoi,out Rectangle dragaoi))
            {
                // Uses the current index's color, so the region being dragged matches the one it
                // will replace.
                g.DrawRectangle(new Pen(AoiColorSetup.AoiColorList[currentAoi_%AoiColorSetup.AoiColorList.Length]),dragaoi);
            }
            if(isDrag&&(mouseAction_==MouseMode.loi)&&ViewPoints2Loi(out Rectangle loi,out Rectangle dragloi))
            {
                g.DrawLine(new Pen(AoiColorSetup.AoiColorList[currentLoi_%AoiColorSetup.AoiColorList.Length]),dragloi.Left,dragloi.Top,dragloi.Right,dragloi.Bottom);
            }
        }
    }

    /// <summary>
    /// BaseImage を原寸（1 画素 1 ピクセル）で描いたビットマップ（保存と印刷用）。
    /// </summary>
    public Bitmap MakeSourceSizeBitmap()
    {
        if(baseImage_==null)
        {
            // Returns a new bitmap that the caller owns and must dispose.
            return null;
        }

        Size pixelsize=baseImage_.PixelSize;
        int[] sourcex=new int[pixelsize.Width];
        for(int x=0;x<sourcex.Length;x++)
        {
            sourcex[x]=x;
        }
        int[] sourcey=new int[pixelsize.Height];
        for(int y=0;y<sourcey.Length;y++)
        {
            sourcey[y]=y;
        }

        Bitmap bitmap=new(pixelsize.Width,pixelsize.Height,PixelFormat.Format32bppArgb);
        // Crosshairs go at the image centre, matching the screen view's centre at 1:1.
        DrawImage(bitmap,sourcex,sourcey,new Point(pixelsize.Width/2,pixelsize.Height/2));
        return bitmap;
    }

    /// <summary>
    /// ビットマップの各ピクセルに、sourceX と sourceY が示す BaseImage の画素を、閾値と色調表（null ならグレー）で色付けして描く。
    /// ShowCrossHairs の時は crossHairs の位置に十字線を描く。
    /// </summary>
    private void DrawImage(Bitmap bitmap,int[] sourceX,int[] sourceY,Point crossHairs)
    {
        // tone indexes baseColorTable_ and is passed to Color.FromArgb, so it must stay within
        // 0..255 and within the table length.
        DblToIntMap tonemap=new(baseIntensityThresholds_,new DaldeRex.Range(0,ColorMapBar.toneCount-1));
        double[] data=baseImage_.Data;
        int imagewidth=baseImage_.PixelSize.Width;

        BitmapData bitmapdata=bitmap.LockBits(new Rectangle(Point.Empty,bitmap.Size),ImageLockMode.WriteOnly,PixelFormat.Format32bppArgb);
        try
        {
            // A single row buffer of Stride bytes is filled and then copied into each locked row.
            byte[] line=new byte[bitmapdata.Stride];
            for(int vy=0;vy<sourceY.Length;vy++)
            {
                int rowindex=sourceY[vy]*imagewidth;
                for(int vx=0;vx<sourceX.Length;vx++)
                {
                    int tone=tonemap.XToFWithLimit(data[rowindex+sourceX[vx]]);
                    Color color=(baseColorTable_!=null)?baseColorTable_[tone]:Color.FromArgb(tone,tone,tone);
                    if(showCrossHairs_&&((vx==crossHairs.X)||(vy==crossHairs.Y)))
                    {
                        color=crossHairsColor;
                    }
                    // Format32bppArgb is laid out B, G, R, A in memory; alpha is always fully
                    // opaque.
                    line[4*vx]=color.B;
                    line[4*vx+1]=color.G;
                    line[4*vx+2]=color.R;
                    line[4*vx+3]=255;
                }
                // Each destination row begins at Scan0 plus vy times Stride.
                Marshal.Copy(line,0,bitmapdata.Scan0+vy*bitmapdata.Stride,line.Length);
            }
        }
        finally
        {
            // Unlocked in finally so an exception in the loop cannot leave the bitmap locked.
            bitmap.UnlockBits(bitmapdata);
        }
    }
}
}
