using System;
using System.Runtime.InteropServices;

using DaldeRex;
using DblArray = System.Double[];
using RangeD = DaldeRex.RangeD;
using DblToDblMap = DaldeRex.DblToDblMap;
using SimpleImage = Caldafen.Image.SimpleImage;
using ColorMapBar = Caldafen.Image.ColorMapBar;
using Size = System.Drawing.Size;

namespace Caldafen.ImageProcess
{
  /// <summary>
  /// 二値化処理のクラスです。
  /// </summary>
  public class Binarization
  {

    /// <summary>
    /// 初期設定
    /// </summary>
    private abstract class Default
    {

      /// <summary>
      /// 強度閾値
      /// </summary>
      public const int intensityThreshold = 50;

    }

    /// <summary>
    /// ソース画像
    /// </summary>
    private SimpleImage sourceImage_;

    /// <summary>
    /// 並列処理タスク数
    /// </summary>
    private static readonly int parallelTaskCount = Environment.ProcessorCount;

    /// <summary>
    /// 処理結果画像
    /// </summary>
    private SimpleImage processedImage;

    /// <summary>
    /// ２値化のための閾値
    /// </summary>
    private double intensityThreshold_;

    /// <summary>
    /// 強度のレンジ
    /// </summary>
    private RangeD intensityRange;

    /// <summary>
    /// デリゲート定義：動的しきい値処理のイベントハンドラ
    /// </summary>
    /// <param name="halfWindowSize">処理窓の半サイズ</param>
    /// <param name="startIndex">処理を開始する画像行のインデックス</param>
    /// <param name="endIndex">処理を終了する画像行のインデックス</param>
    private delegate void MakeDynamicEventHandler
      (
        [In] int halfWindowSize,
        [In] int startIndex,
        [In] int endIndex
      );

    /// <summary>
    /// 動的しきい値処理を実行するイベント
    /// </summary>
    private MakeDynamicEventHandler OnMakeDynamic;

    /// <summary>
    /// 動的しきい値処理のメソッド
    /// </summary>
    /// <param name="halfWindowSize">処理窓の半サイズ</param>
    /// <param name="startIndex">処理を開始する画像行のインデックス</param>
    /// <param name="endIndex">処理を終了する画像行のインデックス</param>
    private void MakeDynamicHandler
      (
        [In] int halfWindowSize,
        [In] int startIndex,
        [In] int endIndex
      )
    {
      // Reads only sourceImage_ and writes only rows startIndex..endIndex of processedImage, so
      // calls on disjoint row ranges can run at once. The ranges handed out must not overlap and
      // together must cover every row.
      int imageWidth = sourceImage_.PixelSize.Width;
      int imageHeight = sourceImage_.PixelSize.Height;

      DblArray sourceImageData = sourceImage_.Data;
      DblArray processedImageData = processedImage.Data;

      //処理範囲は画像領域
      if (startIndex <= endIndex)
      {
        // An empty range (startIndex > endIndex) writes nothing. The running index starts at the
        // first row plus halfWindowSize, so adding x, which begins at -halfWindowSize, lands on
        // column 0 of that row.
        int imagePixIndex = imageWidth * startIndex + halfWindowSize;

        // These are the spans from the first to the last window offset. The loops below are
        // inclusive, so the window covers 2 * half + 1 pixels each way, e.g. 3 x 3 for half 1.
        int windowWidth = halfWindowSize * 2;

        int windowHeight = halfWindowSize * 2;

        int probHeight = endIndex - startIndex + 1;

        // y is the image row plus halfWindowSize. probHeight counts down the rows still to
        // process.
        for (int y = halfWindowSize + startIndex; probHeight-- > 0; y++)
        {
          //開始インデックスから開始する
          for (int x = -halfWindowSize, w = imageWidth; w-- > 0; x++)
          {
            // Column is x + halfWindowSize, so this is the centre pixel's index (row start +
            // column). The same pixel is read below and written at the end.
            int imagePixIndex_windowXStart = imagePixIndex + x;

            double imagePixValue = sourceImageData[imagePixIndex + x];

            double min;

            double max;

            // Seeding both bounds with the centre value lets the else-if skip the max test for a
            // new minimum, since no value can be both below min and above max.
            min = max = imagePixValue;

            //基準画素を中心にして
            //しきい値処理の判断の基になる強度の最大最小値を取得する
            int windowLineIndex_start = -windowHeight + y;

            // With y = row + half, the window rows run from row - half to row + half, centred on
            // the current pixel.
            int windowLineIndex_end = windowLineIndex_start + windowHeight;

            for (int windowLineIndex = windowLineIndex_start; windowLineIndex <= windowLineIndex_end; ++windowLineIndex)
            {
              //窓が画像の上下からはみ出した場合、
              //画像を上下にミラーリングした場合を想定して
              //下を上、上を下と見立ててインデックスを調整する
              int mirroredLineIndex = Common.General.MirrorIndex(windowLineIndex, imageHeight) * imageWidth;

              int windowPixIndex_start = x;

              // Columns run from column - half to column + half, because x = column - half.
              int windowPixIndex_end = windowPixIndex_start + windowWidth;

              for (int windowPixIndex = windowPixIndex_start; windowPixIndex <= windowPixIndex_end; ++windowPixIndex)
              {
                //窓が画像の左右からはみ出した場合は、
                //画像を左右にミラーリングした場合を想定してインデックスを調整する
                int mirroredPixIndex
                  = Common.General.MirrorIndex(windowPixIndex, imageWidth);

                double pixValue = sourceImageData[mirroredPixIndex + mirroredLineIndex];

                if (pixValue < min)
                {
                  min = pixValue;
                }
                else if (pixValue > max)
                {
                  max = pixValue;
                }
              }
            }

            RangeD thresholdRange = Caldafen.Image.ColorMapBar.thresholdRange;

            // The cut lies between the window minimum and maximum at the fraction
            // intensityThreshold_ / thresholdRange.Difference. With min 20, max 120, threshold 50
            // and a difference of 100, the cut is 20 + 100 * 50 / 100 = 70.
            double range = (max - min) * intensityThreshold_;

            BinLevel outputLevel;

            // In a flat window max equals min, so the cut equals the pixel itself and >= makes it
            // one.
            if (imagePixValue >= range / thresholdRange.Difference + min)
            {
              outputLevel = BinLevel.one;
            }
            else
            {
              outputLevel = BinLevel.zero;
            }

            //出力画像に演算結果を書き込む
            processedImageData[imagePixIndex_windowXStart]
              = (int)outputLevel;
          }
          // Advances to the next row start, keeping the +halfWindowSize offset.
          imagePixIndex += imageWidth;
        }
      }
    }

    /// <summary>
    /// 強度のしきい値を指定して、Binarizationクラスのインスタンスを作成します。
    /// </summary>
    /// <param name="sourceImage">処理元画像</param>
    /// <param name="intensityThreshold">強度しきい値</param>
    /// <example>
    /// <code>
    /// using System;
    /// using Caldafen.ImageProcess;
    /// using Caldafen.Image;
    /// using System.Collections.Generic;
    ///
    /// // 二値化で処理するソース画像
    /// SimpleImage sourceGrayImage = SimpleImage.LoadFromFile(@"C:\Sample\Gray.bmp");
    ///
    /// // 二値化で使用する強度しきい値
    /// double intensityThreshold = 100.0;
    ///
    /// // 二値化クラスのインスタンスを作成
    /// var binarization = new Binarization( sourceGrayImage, intensityThreshold );
    /// </code>
    /// </example>
    public Binarization
      (
        [In] SimpleImage sourceImage,
        [In] double intensityThreshold
      )
    {
      // The setter also reads the intensity range and allocates the result image, so a null image
      // throws here.
      SourceImage = sourceImage;
      intensityThreshold_ = intensityThreshold;
      // MakeDynamic starts the row tasks through this delegate with BeginInvoke.
      OnMakeDynamic = MakeDynamicHandler;
    }

    /// <summary>
    /// 処理元画像を指定して、Binarizationクラスのインスタンスを作成します。
    /// </summary>
    /// <param name="sourceImage">処理元画像</param>
    /// <example>
    /// <code>
    /// using System;
    /// using Caldafen.ImageProcess;
    /// using Caldafen.Image;
    /// using System.Collections.Generic;
    ///
    /// // 二値化で処理するソース画像
    /// SimpleImage sourceGrayImage = SimpleImage.LoadFromFile(@"C:\Sample\Gray.bmp");
    ///
    /// // 二値化クラスのインスタンスを作成
    /// var binarization = new Binarization( sourceGrayImage );
    /// </code>
    /// </example>
    public Binarization
      (
        [In] SimpleImage sourceImage
      )
    {
      SourceImage = sourceImage;
      // The default threshold is 50 on the ColorMapBar.thresholdRange scale.
      intensityThreshold_ = Default.intensityThreshold;
      OnMakeDynamic = MakeDynamicHandler;
    }

    /// <summary>
    /// 処理元画像を設定します。
    /// </summary>
    public SimpleImage SourceImage
    {
      set
      {
        // Each new image recomputes intensityRange and allocates a fresh result buffer; results
        // returned before keep the old buffer. intensityRange is taken only here, so later edits
        // to the image data do not affect Make.
        sourceImage_ = value;

        // 画像の強度レンジを取得
        intensityRange = value.GetMinAndMaxValues();

        // The result has the same pixel size, so source and result arrays share one index per
        // pixel.
        Size imageSize = value.PixelSize;

        // 処理先画像を確保
        processedImage = new SimpleImage(imageSize);
      }
    }

    /// <summary>
    /// 強度のしきい値を設定します。
    /// </summary>
    public double IntensityThreshold
    {
      set
      {
        // The value persists and is used by every later Make or MakeDynamic call that takes no
        // threshold.
        intensityThreshold_ = value;
      }
    }

    /// <summary>
    /// しきい値処理を行います。
    /// </summary>
    /// <param name="intensityThreshold">強度しきい値</param>
    /// <returns>しきい値処理後の画像</returns>
    /// <example>
    /// <code>
    /// using System;
    /// using Caldafen.ImageProcess;
    /// using Caldafen.Image;
    /// using System.Collections.Generic;
    ///
    /// // 二値化で処理するソース画像
    /// SimpleImage sourceGrayImage = SimpleImage.LoadFromFile(@"C:\Sample\Gray.bmp");
    ///
    /// // 二値化クラスのインスタンスを作成
    /// var binarization = new Binarization( sourceGrayImage );
    ///
    /// // 二値化で使用する強度しきい値
    /// double intensityThreshold = 100.0;
    ///
    /// // 二値化実行
    /// // 戻り値は調整された後のしきい値未満の強度を示すピクセルが0、しきい値以上の強度を示すピクセルが1となる画像
    /// SimpleImage sourceBinImage = binarization.Make( intensityThreshold );
    /// </code>
    /// </example>
    public SimpleImage Make
      (
        [In] double intensityThreshold
      )
    {
      // The given threshold replaces the stored one and stays in effect for later calls.
      intensityThreshold_ = intensityThreshold;

      return Make();
    }

    /// <summary>
    /// しきい値処理を行います。
    /// </summary>
    /// <returns>しきい値処理後の画像</returns>
    /// <example>
    /// <code>
    /// using System;
    /// using Caldafen.ImageProcess;
    /// using Caldafen.Image;
    /// using System.Collections.Generic;
    ///
    /// // 二値化で処理するソース画像
    /// SimpleImage sourceGrayImage = SimpleImage.LoadFromFile(@"C:\Sample\Gray.bmp");
    ///
    /// // 二値化クラスのインスタンスを作成
    /// var binarization = new Binarization( sourceGrayImage );
    ///
    /// // プロパティを用いて二値化で使用する強度しきい値を指定する
    /// binarization.IntensityThreshold = 100.0;
    ///
    /// // 二値化実行
    /// // 戻り値は調整された後のしきい値未満の強度を示すピクセルが0、しきい値以上の強度を示すピクセルが1となる画像
    /// SimpleImage sourceBinImage = binarization.Make();
    /// </code>
    /// </example>
    public SimpleImage Make()
    {
      int imagePixCount = sourceImage_.Data.Length;

      // The map is built from thresholdRange and the source intensity range, so XToF turns the
      // threshold into an intensity of this image. MakeDynamic instead scales the same threshold
      // by each window's minimum and maximum.
      DblToDblMap map
        = new DblToDblMap
        (
          ColorMapBar.thresholdRange,
          intensityRange
        );

      double threshold = map.XToF(intensityThreshold_);

      DblArray sourceImageData = sourceImage_.Data;
      DblArray processedImageData = processedImage.Data;

      for (int imagePixIndex = 0; imagePixIndex < imagePixCount; ++imagePixIndex)
      {
        BinLevel outputLevel;

        // A pixel exactly at the threshold becomes one.
        if (sourceImageData[imagePixIndex] >= threshold)
        {
          outputLevel = BinLevel.one;
        }
        else
        {
          outputLevel = BinLevel.zero;
        }

        //出力画像に演算結果を書き込む
        processedImageData[imagePixIndex] = (int)outputLevel;
      }
      // Every call returns the same processedImage instance, so a later Make or MakeDynamic
      // overwrites an image returned earlier.
      return processedImage;
    }

    /// <summary>
    /// 動的なしきい値を使用して、しきい値処理を行います。
    /// </summary>
    /// <param name="intensityThreshold">強度のしきい値</param>
    /// <param name="windowSize">しきい値算出を行うウインドウのサイズ</param>
    /// <returns>調整された後のしきい値未満の強度を示すピクセルが0、しきい値以上の強度を示すピクセルが1となる画像</returns>
    /// <example>
    /// <code>
    /// using System;
    /// using Caldafen.ImageProcess;
    /// using Caldafen.Image;
    /// using System.Collections.Generic;
    ///
    /// // 二値化で処理するソース画像
    /// SimpleImage sourceGrayImage = SimpleImage.LoadFromFile(@"C:\Sample\Gray.bmp");
    ///
    /// // しきい値を決定するための窓サイズ
    /// WindowSize mySmallWindow = WindowSize.square3x3;
    ///
    /// // 二値化クラスのインスタンスを作成
    /// var binarization = new Binarization( sourceGrayImage );
    ///
    /// // 二値化で使用する強度しきい値
    /// double intensityThreshold = 100.0;
    ///
    /// // 二値化実行
    /// SimpleImage sourceBinImageDynamic = binarization.MakeDynamic( intensityThreshold, mySmallWindow );
    /// </code>
    /// </example>
    public SimpleImage MakeDynamic
      (
        [In] double intensityThreshold,
        [In] WindowSize windowSize
      )
    {
      intensityThreshold_ = intensityThreshold;

      return MakeDynamic(windowSize);
    }

    /// <summary>
    /// 動的なしきい値を使用して、しきい値処理を行います。
    /// </summary>
    /// <param name="windowSize">しきい値算出を行うウインドウのサイズ</param>
    /// <returns>調整された後のしきい値未満の強度を示すピクセルが0、しきい値以上の強度を示すピクセルが1となる画像</returns>
    /// <example>
    /// <code>
    /// using System;
    /// using Caldafen.ImageProcess;
    /// using Caldafen.Image;
    /// using System.Collections.Generic;
    ///
    /// // 二値化で処理するソース画像
    /// SimpleImage sourceGrayImage = SimpleImage.LoadFromFile(@"C:\Sample\Gray.bmp");
    ///
    /// // しきい値を決定するための窓サイズ
    /// WindowSize mySmallWindow = WindowSize.square3x3;
    ///
    /// // 二値化クラスのインスタンスを作成
    /// var binarization = new Binarization( sourceGrayImage );
    ///
    /// // 二値化で使用する強度しきい値
    /// binarization.IntensityThreshold = 100.0;
    ///
    /// // 二値化実行
    /// SimpleImage sourceBinImageDynamic = binarization.MakeDynamic( mySmallWindow );
    /// </code>
    /// </example>
    public SimpleImage MakeDynamic
      (
        [In] WindowSize windowSize
      )
    {
      Size imageSize = sourceImage_.PixelSize;

      int imageHeight = imageSize.Height;

      // Integer division: a window value of 3 gives 1, and an even value such as 4 gives 2, which
      // spans 5 pixels.
      int halfWindowSize = ((int)windowSize)/2;

      // When CheckSingleTask decides the rows should not be split, all rows are handled on this
      // thread.
      if (General.CheckSingleTask(parallelTaskCount, imageHeight))
      {
        MakeDynamicHandler(halfWindowSize, 0, imageHeight - 1);
      }
      else
      {
        IAsyncResult[] asyncResultList = new IAsyncResult[parallelTaskCount];

        {
          int startIndex;

          for (int i = 0; i < parallelTaskCount; ++i)
          {
            // Each task gets the row range CalcParallelTaskIndex computes for index i. The handler
            // writes exactly that range, so the ranges must be disjoint.
            int endIndex = General.CalcParallelTaskIndex(parallelTaskCount, imageSize.Height, i, out startIndex);
            asyncResultList[i] = OnMakeDynamic.BeginInvoke(halfWindowSize, startIndex, endIndex, null, null);
          }
        }

        // Waiting on every task keeps a partly written image from being returned. EndInvoke also
        // rethrows an exception raised in the handler.
        for (int i = 0; i < parallelTaskCount; ++i)
        {
          OnMakeDynamic.EndInvoke(asyncResultList[i]);
        }
      }

      return processedImage;

    }

  }
}
