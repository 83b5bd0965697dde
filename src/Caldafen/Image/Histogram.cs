/*
 * Counts the pixel values of a SimpleImage into intensityResolution_ bins through a DblToIntMap
 * from limits_ onto bin indices 0 to resolution minus one. The setters rebuild that map whenever
 * the limits or the resolution change, and the resolution setter also reallocates the bin array.
 * The Make overloads scan either the whole data array or only the pixels inside a rectangle. Some
 * also fill a list with the value each bin stands for. All of them clear and return the same graph
 * array, so a later call overwrites a result already handed out.
 */
using DaldeRex;
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Caldafen.Image
{
  public class Histogram
  {
    private const int minimumIntensityResolution = 2;

    private SimpleImage sourceImage_;
    private int intensityResolution_;
    private int[] graph;
    private DblToIntMap intensityToIndex;
    private RangeD limits_;

    /// <summary>
    /// The fields must be assigned before SourceImage, because its setter builds the map from
    /// intensityResolution_ and limits_.
    /// </summary>
    public Histogram([In] SimpleImage sourceImage, [In] int intensityResolution, [In] RangeD limits)
    {
      intensityResolution_ = intensityResolution;
      limits_ = limits;
      SourceImage = sourceImage;
      graph = new int[intensityResolution_];
    }

    public SimpleImage SourceImage
    {
      [param: In]
      set
      {
        sourceImage_ = value;
        Range r = new Range(0, intensityResolution_ - 1);
        intensityToIndex = new DblToIntMap(limits_, r);
      }
    }

    public int IntensityResolution
    {
      [param: In]
      set
      {
        // An unchanged value keeps the current counts and map.
        if (intensityResolution_ != value)
        {
          intensityResolution_ = value;
          graph = new int[value];
          Range z = new Range(0, value-1);
          intensityToIndex = new DblToIntMap(limits_, z);
        }
      }
    }

    public RangeD Limits
    {
      [param: In]
      set
      {
        limits_ = value;
        Range r = new Range(0, intensityResolution_ - 1);
        intensityToIndex = new DblToIntMap(limits_, r);
      }
    }

    /// <summary>
    /// Walks every pixel in row-major order, with iRow equal to y times width, and tests each pixel
    /// against aoi, whose right and bottom edges are exclusive. If intensityList is given, it must
    /// hold at least intensityResolution_ entries, and it gets values only at bins that received a
    /// pixel.
    /// </summary>
    public int[] Make([In] Rectangle aoi, [Out] double[] intensityList)
    {
      Array.Clear(graph, 0, graph.Length);

      int width = sourceImage_.PixelSize.Width;
      int height = sourceImage_.PixelSize.Height;

      double[] data = sourceImage_.Data;
      int y = 0;
      int iRow = 0;
      while (y < height)
      {
        int x = 0;
        while (x < width)
        {
          Point p = new Point(x, y);
          if (aoi.Contains(p))
          {
            double d = data[iRow + x];
            int index = intensityToIndex.ThickXToFWithLimit(d);
            graph[index] += 1;
            if (intensityList != null)
            {
              intensityList[index] = intensityToIndex.ThickFToXWithLimit(index);
            }
          }
          ++x;
        }
        ++y;
        iRow += width;
      }
      return graph;
    }

    public int[] Make([In] Rectangle aoi)
    {
      Array.Clear(graph, 0, graph.Length);

      int width = sourceImage_.PixelSize.Width;
      int height = sourceImage_.PixelSize.Height;

      double[] data = sourceImage_.Data;
      int y = 0;
      int iRow = 0;
      while (y < height)
      {
        int x = 0;
        while (x < width)
        {
          Point p = new Point(x, y);
          if (aoi.Contains(p))
          {
            double d = data[iRow + x];
            int index = intensityToIndex.ThickXToFWithLimit(d);
            graph[index] += 1;
          }
          ++x;
        }
        ++y;
        iRow += width;
      }
      return graph;
    }

    /// <summary>
    /// Fills intensityList at every index of the map's F range before counting, then counts every
    /// entry of data whatever the image shape.
    /// </summary>
    public int[] Make([Out] double[] intensityList)
    {
      Array.Clear(graph, 0, graph.Length);

      double[] data = sourceImage_.Data;

      Range indexRange = intensityToIndex.F;
      if (intensityList != null)
      {
        int i = indexRange.Lower;
        while (i <= indexRange.Upper)
        {
          intensityList[i] = intensityToIndex.ThickFToXWithLimit(i);
          ++i;
        }
      }

      int j = 0;
      while (j < data.Length)
      {
        double d = data[j];
        int index = intensityToIndex.ThickXToFWithLimit(d);
        graph[index] += 1;
        ++j;
      }
      return graph;
    }

    public int[] Make()
    {
      Array.Clear(graph, 0, graph.Length);

      double[] data = sourceImage_.Data;

      int i = 0;
      while (i < data.Length)
      {
        double d = data[i];
        int index = intensityToIndex.ThickXToFWithLimit(d);
        graph[index] += 1;
        ++i;
      }
      return graph;
    }
  }//Histogram
}
