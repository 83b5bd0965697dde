using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using DaldeRex;

namespace Caldafen.Image
{
  /// <summary>
  /// NumericUpDown の範囲・増分・小数点以下桁数の設定（TrackBarFeature の NumericUpDown 版）
  /// </summary>
  public class NumericUpDownFeature
  {
    private RangeD limits_;
    private double increment_;
    private int decimalPlaces_;

    public NumericUpDownFeature([In] NumericUpDownFeature feature)
    {
      limits_ = feature.limits_;
      increment_ = feature.increment_;
      decimalPlaces_ = feature.decimalPlaces_;
    }

    /// <summary>
    /// コントロールの現在の設定から作ります。
    /// </summary>
    public NumericUpDownFeature([In] NumericUpDown numericControl)
    {
      limits_ = new RangeD((double)numericControl.Minimum, (double)numericControl.Maximum);
      increment_ = (double)numericControl.Increment;
      decimalPlaces_ = numericControl.DecimalPlaces;
    }

    /// <summary>
    /// 範囲から増分（範囲の幅の桁の 1/100）と小数点以下桁数を決めて作ります。
    /// </summary>
    public NumericUpDownFeature([In] RangeD limits)
    {
      // Increment is 10^(floor(log10|width|) - 2). E.g. [0, 360]: floor(2.56) = 2, so increment 1
      // and 0 decimals; [0, 1]: increment 0.01 and 2 decimals.
      double power = Math.Floor(Math.Log10(Math.Abs(limits.Difference)));
      // A zero-width range gives -Infinity, and NaN bounds give NaN; power 2 then yields increment
      // 1 and 0 decimals.
      if(Double.IsInfinity(power) || Double.IsNaN(power))
      {
        power = 2.0;
      }
      int exponent = (int)power - 2;

      limits_ = limits;
      increment_ = Math.Pow(10, exponent);
      decimalPlaces_ = exponent < 0 ? -exponent : 0;
    }

    public NumericUpDownFeature([In] RangeD limits, [In] double increment, [In] int decimalPlaces)
    {
      limits_ = limits;
      increment_ = increment;
      decimalPlaces_ = decimalPlaces;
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

    public double Increment
    {
      get
      {
        return increment_;
      }
    }

    public int DecimalPlaces
    {
      get
      {
        return decimalPlaces_;
      }
    }

    /// <summary>
    /// 範囲・増分・小数点以下桁数を設定し、範囲をツールチップにします。
    /// </summary>
    public void Set([In, Out] NumericUpDown numericControl, [In] ToolTip toolTip)
    {
      SetRange(numericControl);
      toolTip.SetToolTip(numericControl, RangeText());
    }

    /// <summary>
    /// 範囲・増分・小数点以下桁数を設定し、コントロールのツールチップ（1 行目）に範囲を書き足します。
    /// </summary>
    public void SetAndUpdateTip([In, Out] NumericUpDown numericControl, [In] ToolTip toolTip)
    {
      SetRange(numericControl);
      // Only the first line is kept, so repeated calls replace the range line instead of stacking
      // it; an empty tip leaves an empty caption.
      string caption = toolTip.GetToolTip(numericControl).Split('\n')[0];
      toolTip.SetToolTip(numericControl, caption + "\n" + RangeText());
    }

    private void SetRange([In, Out] NumericUpDown numericControl)
    {
      // Minimum is set before Maximum; the control moves the other bound when they cross, so from
      // any previous range this order ends at exactly [Lower, Upper].
      numericControl.DecimalPlaces = decimalPlaces_;
      numericControl.Increment = (decimal)increment_;
      numericControl.Minimum = (decimal)limits_.Lower;
      numericControl.Maximum = (decimal)limits_.Upper;
    }

    private string RangeText()
    {
      string format = "F" + decimalPlaces_;
      // Bounds use the control's decimals, e.g. 2 places give "[0.00, 360.00]".
      return "[" + limits_.Lower.ToString(format) + ", " + limits_.Upper.ToString(format) + "]";
    }
  }//NumericUpDownFeature
}//Caldafen.Image
