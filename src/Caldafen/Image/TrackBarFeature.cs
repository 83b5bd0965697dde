/*
 * Describes a real-valued range and its step sizes, and maps it onto scroll bars and track bars
 * whose integer scale is fixed to the Int16 span. The constructors only store or derive limits and
 * steps. One of the Set overloads must run before SetValue or GetValue, since Set creates the
 * toView map and every constructor leaves it null. Set converts each step into control units in
 * proportion to the two spans.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using DaldeRex;

namespace Caldafen.Image
{
  public class TrackBarFeature : ICloneable
  {
    private const int tickCount = 10;
    private abstract class Default
    {
      public static readonly RangeD limits = new RangeD(Int32.MinValue, Int32.MaxValue);
      public const double smallChange = 1.0;
      public const double largeChange = 5.0;
    }

    /// <summary>
    /// Every control gets this same integer span whatever limits_ is, so a wide limits_ is spread
    /// over no more control positions than a narrow one.
    /// </summary>
    private static readonly Range viewLimits = new DaldeRex.Range(Int16.MinValue, Int16.MaxValue);

    private RangeD limits_;
    private double smallChange_;
    private double largeChange_;

    private DblToIntMap toView;

    /// <summary>
    /// Copies limits and steps but not toView, so the copy needs Set before its values are read or
    /// written.
    /// </summary>
    public TrackBarFeature([In] TrackBarFeature feature)
    {
      limits_ = feature.limits_;
      smallChange_ = feature.smallChange_;
      largeChange_ = feature.largeChange_;
      toView = null;
    }

    public TrackBarFeature([In] NumericUpDownFeature feature)
    {
      double smallChange = feature.Increment;

      // Caps the number of steps at viewLimits.Upper. Limits spanning 100000 with increment 1 give
      // 100000 steps, so the step becomes 100000 / 32767, about 3.05, and the large step about
      // 15.3.
      double resultCount = feature.Limits.Difference/smallChange;

      if(resultCount > viewLimits.Upper)
      {
        smallChange = feature.Limits.Difference / viewLimits.Upper;
      }

      limits_ = feature.Limits;
      smallChange_ = smallChange;
      largeChange_ = smallChange * 5.0;
      toView = null;

    }

    /// <summary>
    /// Picks a power of ten from the end nearer zero. Limits -50 to 2000 give log10(50), about 1.7,
    /// truncated to 1, so scale is 10, the small step is 10 and the large step is 50.
    /// </summary>
    public TrackBarFeature([In] RangeD limits)
    {
      double smallestAbs;
      if(Math.Abs(limits.Lower) < Math.Abs(limits.Upper))
      {
        smallestAbs = Math.Abs(limits.Lower);
      }
      else
      {
        smallestAbs = Math.Abs(limits.Upper);
      }
      double power = Math.Log10(smallestAbs);
      // A zero end gives negative infinity here, so scale falls back to 1. Ends below 1 truncate
      // toward zero, so 0.05 gives power -1 and scale 0.1.
      if(Double.IsInfinity(power) || Double.IsNaN(power))
      {
        power = 0.0;
      }
      double scale = Math.Pow(10, (int)power);


      double smallChange;
      if((limits.Difference/scale) <= viewLimits.Upper)
      {
        smallChange = scale;
      }
      else
      {
        // There are too many steps at that scale, so the small step grows until the count equals
        // viewLimits.Upper; largeChange below still uses scale.
        smallChange = limits.Difference/viewLimits.Upper;  
      }
      

      double largeChange = scale*5.0;
      limits_ = limits;
      smallChange_ = smallChange;
      largeChange_ = largeChange;
      toView = null;
    }

    public TrackBarFeature([In] RangeD limits, [In] double smallChange)
    {
      limits_ = limits;
      smallChange_ = smallChange;
      largeChange_ = smallChange*5.0;
      toView = null;
    }

    public TrackBarFeature([In] RangeD limits, [In] double smallChange,
      [In] double largeChange)
    {
      limits_ = limits;
      smallChange_ = smallChange;
      largeChange_ = largeChange;
      toView = null;
    }

    public TrackBarFeature()
    {
      limits_ = Default.limits;
      smallChange_ = 1.0;
      largeChange_ = 5.0;
      toView = null;
    }

    public RangeD Limits
    {
      get
      {
        return limits_;
      }

      [param: In]
      set
      {
        limits_ = value;
      }
    }

    public double SmallChange
    {
      get
      {
        return smallChange_;
      }

      [param: In]
      set
      {
        smallChange_ = value;
      }
    }

    public double LargeChange
    {
      get
      {
        return largeChange_;
      }

      [param: In]
      set
      {
        largeChange_ = value;
      }
    }
    
    /// <summary>
    /// Converts a step in limits units to control units as step times view span over limits span,
    /// truncated and raised to at least 1. With a view span of 65535, a limits span of 100 and a
    /// step of 1, that is 655.
    /// </summary>
    public void Set([In, Out] VScrollBar scrollControl)
    {
      scrollControl.Minimum = Math.Min(viewLimits.Lower,viewLimits.Upper);
      scrollControl.Maximum = Math.Max(viewLimits.Lower, viewLimits.Upper);

      toView = new DblToIntMap(limits_, viewLimits);

      double smallChange = smallChange_*viewLimits.Difference;

      int smallIntChange = (int)(smallChange/limits_.Difference);

      smallIntChange = smallIntChange > 0 ? smallIntChange : 1;

      double largeChange = largeChange_*viewLimits.Difference;

      int largeIntChange = (int)(largeChange/limits_.Difference);

      largeIntChange = largeIntChange > 0 ? largeIntChange : 1;

      scrollControl.SmallChange = smallIntChange;

      scrollControl.LargeChange = largeIntChange;
    }

    public void Set([In, Out] HScrollBar scrollControl)
    {
      scrollControl.Minimum = Math.Min(viewLimits.Lower, viewLimits.Upper);
      scrollControl.Maximum = Math.Max(viewLimits.Lower, viewLimits.Upper);

      toView = new DblToIntMap(limits_, viewLimits);

      double smallChange = smallChange_*viewLimits.Difference;

      int smallIntChange = (int)(smallChange/limits_.Difference);

      smallIntChange = smallIntChange > 0 ? smallIntChange : 1;

      double largeChange = largeChange_*viewLimits.Difference;

      int largeIntChange = (int)(largeChange/limits_.Difference);

      largeIntChange = largeIntChange > 0 ? largeIntChange : 1;

      scrollControl.SmallChange = smallIntChange;

      scrollControl.LargeChange = largeIntChange;
    }

    public void Set([In, Out] TrackBar trackControl)
    {
      trackControl.Minimum = (int)(viewLimits.Lower);
      trackControl.Maximum = (int)(viewLimits.Upper);

      toView = new DblToIntMap(limits_, viewLimits);

      double smallChange = smallChange_*viewLimits.Difference;

      int smallIntChange = (int)(smallChange/limits_.Difference);

      smallIntChange = smallIntChange > 0 ? smallIntChange : 1;

      double largeChange = largeChange_*viewLimits.Difference;

      int largeIntChange = (int)(largeChange/limits_.Difference);

      largeIntChange = largeIntChange > 0 ? largeIntChange : 1;

      trackControl.SmallChange = smallIntChange;

      trackControl.LargeChange = largeIntChange;

      // Places a tick every tenth of the view span.
      trackControl.TickFrequency = (int)(viewLimits.Difference/10.0);
    }

    /// <summary>
    /// Throws a NullReferenceException if no Set overload has run on this instance, because toView
    /// is still null.
    /// </summary>
    public void SetValue([In, Out] TrackBar trackControl, [In] double v)
    {
      int viewValue = toView.XToFWithLimit(v);
      trackControl.Value = viewValue;
    }

    public double GetValue([In] TrackBar trackControl)
    {
      return toView.FToXWithLimit(trackControl.Value);
    }

    /// <summary>
    /// MemberwiseClone is shallow, so the clone shares this instance's toView map, unlike the copy
    /// constructor, which leaves it null.
    /// </summary>
    public virtual object Clone()
    {
      return this.MemberwiseClone();
    }
  }//TrackBarFeature
}//Caldafen.Image
