/*
 * Draws a phase color bar as a WinForms control. Two numeric boxes hold a lower and an upper phase
 * threshold in 0..360. The picture box draws the columns between them from a 256-entry color table
 * and the rest in black, under phase and time tick labels. The thresholds can also be set by
 * clicking or dragging near either threshold line, or by dragging the span between them, which
 * shifts both and wraps at 360. Threshold, color map and alpha changes lead to
 * raise_OnPhaseBarChanged, which passes the color table, the thresholds mapped to −π..π and the
 * alpha to subscribers, but only while a SourceImage is set. Initialize loads the color map and
 * alpha from an XML config and Terminate writes them back, so Initialize must run first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using DaldeRex;


namespace Caldafen.Image
{
  public partial class PhaseBar : UserControl
  {
    #region control

    void PhaseBar_Load(object sender, EventArgs e)
    {
    }


    /// <summary>
    /// Lays out the child controls for the current size, never smaller than minimumWindowSize, so a
    /// smaller control is laid out at 460×100 and clipped. At 500×150, with the 25-pixel panel and
    /// track bar, the picture box gets 150 − 25 − 25 = 100 pixels, the panel sits at y = 100 and
    /// the track bar at y = 125. Horizontally lblEndTime lands at 430, numEndPhase at 370,
    /// cmbColorMap at 170 and btnStretch at 250, matching the designer positions.
    /// </summary>
    void PhaseBar_Layout(object sender, LayoutEventArgs e)
    {
      int width, height;

      // control
      if (Size.Width < minimumWindowSize.Width)
        width = minimumWindowSize.Width;
      else
        width = Size.Width;
      if (Size.Height < minimumWindowSize.Height)
        height = minimumWindowSize.Height;
      else
        height = Size.Height;
      int otherAreatHeight = height - pnlColorMapAndThresholds.Height;

      int picPhaseBarHeight = otherAreatHeight - trkAlpha.Height;
      picPhaseBar.Height = picPhaseBarHeight;
      picPhaseBar.Width = width;
      pnlColorMapAndThresholds.Top = picPhaseBar.Height;
      pnlColorMapAndThresholds.Width = width;

      lblEndTime.Left = width - lblEndTime.Width;
      numEndPhase.Left = lblEndTime.Left - numEndPhase.Width;
      int half = width / 2;
      cmbColorMap.Left = half - cmbColorMap.Width;
      btnStretch.Left = half;

      trkAlpha.Width = width;
      trkAlpha.Top = pnlColorMapAndThresholds.Bottom;

    }


    /// <summary>
    /// Regenerates the whole bar bitmap on every paint, then copies it unscaled to the top-left
    /// corner; skipped in the designer and before the handle exists.
    /// </summary>
    private void picPhaseBar_Paint(object sender, PaintEventArgs e)
    {
      if (!DesignMode)
        if (IsHandleCreated)
        {
          Graphics graph = e.Graphics;

          MakePhaseBar();

          // 객체 매핑
          Point point = new Point(0, 0);
          graph.DrawImageUnscaled(barBitmap, point);
        }
    }


    /// <summary>
    /// Shows the start time as lower × period / 360, so a lower threshold of 90 with a period value
    /// of 8 reads 2. Skipped while onlyViewUpdate is set, which keeps programmatic updates from
    /// raising extra events.
    /// </summary>
    private void numStartPhase_ValueChanged(object sender, EventArgs e)
    {
      if (!onlyViewUpdate)
      {
        RangeD thresholds = Thresholds;
        double period = GetPeriodWithTimeUnit();
        double temp = (thresholds.Lower * period) / thresholdRange.Upper;
        lblStartTime.Text = temp.ToString(periodFormat);

        raise_OnPhaseBarChanged(currentColorTable, thresholds, Alpha);

        picPhaseBar.Refresh();
      }
    }


    /// <summary>
    /// Same as the start handler for the upper threshold; an upper value of 360 shows the full
    /// period.
    /// </summary>
    private void numEndPhase_ValueChanged(object sender, EventArgs e)
    {
      if (!onlyViewUpdate)
      {
        RangeD thresholds = Thresholds;
        double period = GetPeriodWithTimeUnit();
        double temp = (thresholds.Upper * period) / thresholdRange.Upper;
        lblEndTime.Text = temp.ToString(periodFormat);

        raise_OnPhaseBarChanged(currentColorTable, thresholds, Alpha);

        picPhaseBar.Refresh();
      }
    }


    /// <summary>
    /// Rebuilds the color table for the newly selected map, repaints, then notifies subscribers;
    /// suppressed under onlyViewUpdate, so the constructor builds the first table itself.
    /// </summary>
    private void cmbColorMap_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (!onlyViewUpdate)
      {
        currentColorTable = MakeColorTable(ColorMap);

        picPhaseBar.Refresh();

        RangeD thresholds = Thresholds;

        raise_OnPhaseBarChanged(currentColorTable, thresholds, Alpha);
      }
    }


    /// <summary>
    /// Resets the thresholds to the full 0..360 range. Both boxes are set under onlyViewUpdate so
    /// their handlers stay silent, the labels are written directly, and one change event is raised
    /// at the end.
    /// </summary>
    private void btnStretch_Click(object sender, EventArgs e)
    {
      onlyViewUpdate = true;

      numStartPhase.Value = (decimal)thresholdRange.Lower;
      numEndPhase.Value = (decimal)thresholdRange.Upper;

      lblStartTime.Text = 0.ToString();

      TimeUnit unitType = TimeUnit.s;
      double period = General.IdentifyTimeUnit(period_, out unitType);
      lblEndTime.Text = period.ToString();

      onlyViewUpdate = false;

      currentColorTable = MakeColorTable(ColorMap);
      RangeD thresholds = Thresholds;
      raise_OnPhaseBarChanged(currentColorTable, thresholds, Alpha);

      picPhaseBar.Invalidate();
    }


    /// <summary>
    /// The drawn bar does not use alpha, so only subscribers are told and nothing is repainted.
    /// </summary>
    private void trkAlpha_ValueChanged(object sender, EventArgs e)
    {
      if (!onlyViewUpdate)
      {
        RangeD thresholds = Thresholds;
        raise_OnPhaseBarChanged(currentColorTable, thresholds, Alpha);
      }
    }


    /// <summary>
    /// Starts a drag by deciding whether a click grabs the lower threshold, the upper threshold or
    /// the span between them. Clicks in the bottom text strip, in either side margin, or during an
    /// active drag are ignored. A lower or upper grab moves that threshold to the clicked phase at
    /// once through its numeric box, whose handler updates the labels, the event and the picture.
    /// </summary>
    private void picPhaseBar_MouseDown(object sender, MouseEventArgs e)
    {
      int distance;
      int view_1, view_2;
      int count;
      int halfOfMargin;
      int width = picPhaseBar.Size.Width;
      int height = picPhaseBar.Size.Height;
      double threshold;


      if ((e.Y >= height - bottomMargin)
        || e.X < leftMargin || e.X >= width - rightMargin
        || responseZone != ResponseZoneOfPhaseBar.none)
      {
        return;
      }

      // 선택 구간 확정
      RangeD phaseThreshold = Thresholds;
      view_1 = ToView(phaseThreshold.Lower);
      view_2 = ToView(phaseThreshold.Upper);

      // Lower left of upper. The between zone is shrunk by 20 % of the span at each end so the
      // ends stay grabbable: with view_1 = 100 and view_2 = 300 the margin is 40, so x in 141..259
      // drags the span, x ≤ 140 grabs lower and x ≥ 260 grabs upper.
      if (view_2 >= view_1)
      {
        distance = view_2 - view_1;
        halfOfMargin = (int)(distance * responseZoneOfThresholds);
        int marginOfUpper_2 = view_2 - halfOfMargin;
        int marginOfLower_1 = halfOfMargin + view_1;
        // The margin is at most 20 % of the distance, so the margins only meet when distance is 0.
        // Then view_1 becomes view_2 − 1, no pixel lies strictly between, and a click at or left
        // of view_1 grabs lower while any other grabs upper.
        if (marginOfLower_1 >= marginOfUpper_2)
        {
          count = (distance / 2) * -1;
          view_2 += count;
          view_1 = view_2 - 1;
        }
        else
        {
          view_1 = marginOfLower_1;
          view_2 = marginOfUpper_2;
        }

        if ((e.X > view_1) && (e.X < view_2))
          responseZone = ResponseZoneOfPhaseBar.betweenThresholds;
        else if (e.X <= view_1)
        {
          responseZone = ResponseZoneOfPhaseBar.lowerthreshold;
        }
        else
        {
          responseZone = ResponseZoneOfPhaseBar.upperThreshold;
        }
      }
      else
      {
        // Lower right of upper: the colored span runs from view_1 to the right edge and on from
        // the left edge to view_2, with length view_2 − view_1 + width − 1. With width 500, view_1
        // = 400 and view_2 = 100: length 199, margin 39, threshold zone 61..439 split at 250, so x
        // = 200 grabs upper, x = 300 grabs lower and x = 50 drags the span.
        count = (view_2 - view_1 + width - 1);
        halfOfMargin = (int)(count * responseZoneOfThresholds);
        int marginOfUpper_2 = view_2 - halfOfMargin;
        int marginOfLower_1 = halfOfMargin + view_1;

        if ((e.X >= marginOfUpper_2) && (e.X <= marginOfLower_1))
        {
          if (e.X < (view_2 + view_1) / 2)
            responseZone = ResponseZoneOfPhaseBar.upperThreshold;
          else
            responseZone = ResponseZoneOfPhaseBar.lowerthreshold;
        }
        else
        {
          responseZone = ResponseZoneOfPhaseBar.betweenThresholds;
        }
      }

      // A span drag with the thresholds already at the full range is cancelled, as there is
      // nothing to shift. Otherwise the cursor phase and the thresholds are saved as the drag
      // origin.
      if (responseZone == ResponseZoneOfPhaseBar.betweenThresholds)
      {
        if (phaseThreshold.Lower == thresholdRange.Lower
          && phaseThreshold.Upper == thresholdRange.Upper)
        {
          responseZone = ResponseZoneOfPhaseBar.none;
          return;
        }
        threshold = ToPhase(e.X);
        thresholdAtMouseDown = threshold;
        thresholdsAtMouseDown = Thresholds;
      }

      if (responseZone == ResponseZoneOfPhaseBar.lowerthreshold)
      {
        threshold = ToPhase(e.X);
        decimal temp = (decimal)threshold;
        numStartPhase.Value = temp;
      }
      else if (responseZone == ResponseZoneOfPhaseBar.upperThreshold)
      {
        threshold = ToPhase(e.X);
        decimal temp = (decimal)threshold;
        numEndPhase.Value = temp;
      }
    }


    /// <summary>
    /// Follows the drag chosen in MouseDown; a threshold drag just sets the matching numeric box.
    /// </summary>
    private void picPhaseBar_MouseMove(object sender, MouseEventArgs e)
    {
      double threshold_lower, threshold_upper;

      if (responseZone == ResponseZoneOfPhaseBar.none)
        return;
      else if (responseZone == ResponseZoneOfPhaseBar.lowerthreshold)
      {
        double temp_ = ToPhase(e.X);
        decimal temp = (decimal)temp_;
        numStartPhase.Value = temp;
      }
      else if (responseZone == ResponseZoneOfPhaseBar.upperThreshold)
      {
        double temp_ = ToPhase(e.X);
        decimal temp = (decimal)temp_;
        numEndPhase.Value = temp;
      }
      else
      {
        // Shifts both saved thresholds by the phase moved since mouse-down and wraps each into
        // 0..360. With 100..200 saved and a press at 150, moving to 300 gives 250..350, and moving
        // to 350 gives 300..400, wrapped to 300..40. Both boxes are set under onlyViewUpdate so
        // one event carries both values, and the labels are written here.
        double threshold = ToPhase(e.X);
        threshold_lower = thresholdsAtMouseDown.Lower - thresholdAtMouseDown + threshold;
        threshold_upper = thresholdsAtMouseDown.Upper - thresholdAtMouseDown + threshold;
        threshold_lower = RotatePhase(threshold_lower);
        threshold_upper = RotatePhase(threshold_upper);
        onlyViewUpdate = true;
        decimal newLower = (decimal)threshold_lower;
        numStartPhase.Value = newLower;
        decimal newUpper = (decimal)threshold_upper;
        numEndPhase.Value = newUpper;
        onlyViewUpdate = false;
        double period = GetPeriodWithTimeUnit();
        double temp1 = period * threshold_lower / thresholdRange.Upper;
        lblStartTime.Text = temp1.ToString(periodFormat);
        double temp2 = period * threshold_upper / thresholdRange.Upper;
        lblEndTime.Text = temp2.ToString(periodFormat);

        RangeD newThresholds = new RangeD(threshold_lower, threshold_upper);

        raise_OnPhaseBarChanged(currentColorTable, newThresholds, Alpha);

        Refresh();
      }
    }


    /// <summary>
    /// Applies the release position as a last move, then ends the drag so later moves are ignored.
    /// </summary>
    private void picPhaseBar_MouseUp(object sender, MouseEventArgs e)
    {
      picPhaseBar_MouseMove(sender, e);
      responseZone = ResponseZoneOfPhaseBar.none;
    }
    #endregion


    #region function


    /// <summary>
    /// The drawable width excludes both margins (500 − 45 − 10 = 445 pixels at the default size).
    /// DblToIntMap maps thresholdRange onto 0..444, and leftMargin is added to give picture
    /// coordinates.
    /// </summary>
    private int ToView(in double phase)
    {
      int length = picPhaseBar.Width - rightMargin - leftMargin;
      Range viewRange = new Range(0, length - 1);
      DblToIntMap viewMap = new DblToIntMap(thresholdRange, viewRange);
      double value = viewMap.XToF(phase);

      return (int)(value + leftMargin);
    }


    /// <summary>
    /// Inverse of ToView for a mouse x. The phase is clamped to −180..540 and wrapped once by
    /// RotatePhase, so dragging past either edge continues from the other side: −30 becomes 330 and
    /// 400 becomes 40.
    /// </summary>
    private double ToPhase(in int vx)
    {
      int pictureWidth = picPhaseBar.Width - leftMargin - rightMargin;
      Range picRange = new Range(0, pictureWidth - 1);
      DblToIntMap picMap = new DblToIntMap(thresholdRange, picRange);
      double phase = (double)picMap.FToX(vx - leftMargin);
      if (phase < -dragMarginOfPhase || phase > thresholdRange.Upper + dragMarginOfPhase)
      {
        phase = new RangeD(-dragMarginOfPhase, thresholdRange.Upper + dragMarginOfPhase).Limit(phase);
      }
      phase = RotatePhase(phase);

      return phase;
    }


    /// <summary>
    /// Keeps only the number General.IdentifyTimeUnit returns for period_, dropping the unit.
    /// </summary>
    private double GetPeriodWithTimeUnit()
    {
      TimeUnit unitType = TimeUnit.s;
      double period = General.IdentifyTimeUnit(period_, out unitType);

      return period;
    }


    /// <summary>
    /// Adds or subtracts 360 once, so only inputs within −360..720 land in 0..360.
    /// </summary>
    private double RotatePhase(in double phase)
    {
      double value = phase;

      if (value < thresholdRange.Lower)
        value = thresholdRange.Upper + value;
      if (value > thresholdRange.Upper)
        value = value - thresholdRange.Upper;

      return value;
    }


    /// <summary>
    /// Redraws the cached bitmap: gray margins, tick labels, colored columns and the two dotted
    /// threshold lines. The bitmap is replaced only when the picture box size changes.
    /// </summary>
    private void MakePhaseBar()
    {
      Font font = Control.DefaultFont;
      StringFormat formatCenter = new StringFormat();
      StringFormat formatNear = new StringFormat();
      Brush brush;
      int height;
      formatCenter.Alignment = StringAlignment.Center;
      formatNear.Alignment = StringAlignment.Near;

      int widthP = picPhaseBar.Width;
      height = picPhaseBar.Height;

      // create bitmap
      if (!barSize.Equals(new Size(widthP, height)))
      {
        barBitmap?.Dispose();
        GC.Collect();
        barSize = new Size(widthP, height);
        barBitmap = new Bitmap(widthP, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
      }

      Graphics graph = Graphics.FromImage(barBitmap);

      // 텍스트 영역과 칼라 바 영역
      height = height - bottomMargin;
      // From here height covers only the bar; the side margins and the bottom bottomMargin strip
      // are filled gray for the labels.
      brush = new SolidBrush(Color.LightGray);
      Rectangle rect2 = new Rectangle(0, 0, leftMargin, height);
      graph.FillRectangle(brush, rect2);
      Rectangle rect1 = new Rectangle(widthP - rightMargin, 0, rightMargin, height);
      graph.FillRectangle(brush, rect1);
      Rectangle rect = new Rectangle(0, height, widthP, bottomMargin);
      graph.FillRectangle(brush, rect);

      // 칼라 바 영역
      widthP = widthP - leftMargin - rightMargin;

      int thresholdUpper = (int)thresholdRange.Upper;
      Pen pen1 = new Pen(Color.Black), pen;
      brush = new SolidBrush(Color.Black);

      TimeUnit timeType = TimeUnit.s;
      double period = General.IdentifyTimeUnit(period_, out timeType);

      // x 축 텍스트
      int i = 0;
      float loz = height + 5;
      // Maps tones 0..255 onto drawable pixels 0..widthP − 1; used to place ticks and, inverted,
      // to pick each column's color.
      DblToDblMap phasePixelMap = new DblToDblMap(new RangeD(0, 255), new RangeD(0, widthP - 1));
      // Five ticks at tones 0, 63.75, 127.5, 191.25 and 255, labeled 0, 90, 180, 270 and 360
      // (integer i × 360 / 4), with i × period / 4 below; the bracketed unit follows the last time
      // label.
      do
      {
        int x = General.Round(phasePixelMap.XToFWithLimit(i * 255 * 0.25));
        Point point2 = new Point(x + leftMargin, height + 4);
        Point point1 = new Point(x + leftMargin, height);
        graph.DrawLine(pen1, point1, point2);

        int temp = i * thresholdUpper / 4;
        SizeF ss = graph.MeasureString(temp.ToString(), font);
        float ty = loz;
        int temp2 = temp;
        float tx = x + leftMargin;
        graph.DrawString(temp2.ToString(), font, brush, tx, ty, formatCenter);
        ty = (float)((int)ss.Height + ty);
        double temp3 = i * period * 0.25;
        ss = graph.MeasureString(temp3.ToString(periodFormat), font);
        double ttt = temp3;
        graph.DrawString(ttt.ToString(periodFormat), font, brush, tx, ty, formatCenter);
        if (i == 4)
          graph.DrawString(String.Format(timeUnitFormat, timeType.ToString()), font, brush, (float)(ss.Width * 0.5 + tx), ty, formatNear);
        i++;
      } while (i < 5);


      // A column inside the thresholds takes the table entry for its own position, so a phase
      // keeps its color whatever the thresholds are; other columns stay black. When Difference is
      // negative the colored part wraps: columns at or right of the lower line plus those at or
      // left of the upper line.
      RangeD currentThresholds = Thresholds;
      Range viewThreshold = new Range(ToView(currentThresholds.Lower), ToView(currentThresholds.Upper));
      pen = new Pen(Color.Black);
      // Skipped when the picture is no wider than the two margins.
      if (0 < widthP)
      {
        int end = height - 1;
        int start = leftMargin;

        do
        {
          Pen pen4 = pen;
          if (currentThresholds.Difference >= 0)
          {
            if (viewThreshold.Contains(start))
            {
              int tone = General.Round(phasePixelMap.FToXWithLimit(start - leftMargin));
              pen4 = new Pen(currentColorTable[tone]);
            }
          }
          else
          {
            if (start >= viewThreshold.Lower || start <= viewThreshold.Upper)
            {
              int tone = General.Round(phasePixelMap.FToXWithLimit(start - leftMargin));
              pen4 = new Pen(currentColorTable[tone]);
            }
          }
          Point point4 = new Point(start, end);
          Point point3 = new Point(start, 0);
          graph.DrawLine(pen4, point3, point4);
          // Only per-column pens are disposed; the shared black pen is reused.
          if (pen4 != pen)
            pen4.Dispose();
          start++;
        } while (start - leftMargin < widthP);
      }

      // 상, 하한선
      Pen pen6 = new Pen(Color.Magenta);
      pen6.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
      Pen pen5 = new Pen(Color.Cyan);
      pen5.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;

      // Upper line in cyan, lower in magenta, each reaching 4 pixels into the tick strip like the
      // ticks.
      Point point6 = new Point(viewThreshold.Upper, height + 4);
      Point point5 = new Point(viewThreshold.Upper, 0);
      graph.DrawLine(pen5, point5, point6);
      Point point8 = new Point(viewThreshold.Lower, height + 4);
      Point point7 = new Point(viewThreshold.Lower, 0);
      graph.DrawLine(pen6, point7, point8);
    }
    #endregion


    #region framework event
    /// <summary>
    /// Left empty so the control paints no background of its own.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs e)
    {
    }
    #endregion


    #region framework override


    private abstract class PrivateDefault
    {
      #region constant data
      public const bool onlyViewUpdate = false;
      public const double thresholdAtMouseDown = 0;
      public const ResponseZoneOfPhaseBar responseZone = ResponseZoneOfPhaseBar.none;
      #endregion
    }


    private abstract class Default
    {
      #region constant data

      public const double period = 0.01;
      #endregion
    }
    #endregion


    #region framework constructor


    /// <summary>
    /// Builds the child controls, allocates the first bitmap and starts disabled until a
    /// SourceImage arrives. Control setup runs under onlyViewUpdate so no handler raises events,
    /// and the color table is then built explicitly. If any step throws, zz stays false and the
    /// finally block disposes the half-built control.
    /// </summary>
    public PhaseBar()
    {
      bool zz = false;

      try
      {
        // control
        onlyViewUpdate = PrivateDefault.onlyViewUpdate;
        responseZone = PrivateDefault.responseZone;
        thresholdAtMouseDown = PrivateDefault.thresholdAtMouseDown;

        thresholdsAtMouseDown = thresholdRange;

        #region config
        // Stays null until Initialize, which Terminate depends on.
        config = null;
        #endregion


        InitializeComponent();


        barSize = picPhaseBar.Size;
        barBitmap = new Bitmap(barSize.Width, barSize.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);


        Enabled = false;


        // general data
        period_ = Default.period;

        onlyViewUpdate = true;

        // control
        ViewFeature.numPhase.SetAndUpdateTip(numStartPhase, tipPhaseBar);
        ViewFeature.numPhase.SetAndUpdateTip(numEndPhase, tipPhaseBar);
        cmbColorMap.SelectedIndex = 0;
        ViewFeature.trkAlpha.Set(trkAlpha);
        RangeD rr = ViewFeature.trkAlpha.Limits;
        ViewFeature.trkAlpha.SetValue(trkAlpha, rr.Upper);

        onlyViewUpdate = false;
        lblStartTime.Text = 0.ToString();
        double endTime = GetPeriodWithTimeUnit();
        lblEndTime.Text = endTime.ToString(periodFormat);

        currentColorTable = MakeColorTable(ColorMap);

        zz = true;
      }
      finally
      {
        if (!zz)
          Dispose();
      }
    }
    #endregion


    #region framework initialize
    /// <summary>
    /// When loading throws AoException the fresh PhaseBarConfig is kept. Setting a different
    /// ColorMap runs the combo handler, rebuilding the table; the alpha is set silently.
    /// </summary>
    public void Initialize()
    {
      config = new PhaseBarConfig();

      try
      {
        config = (General.LoadConfig((General.CombineExecutingPathAndFileName(configFileName)), typeof(PhaseBarConfig)) as PhaseBarConfig)!;
        config.Fix();
      }
      catch (AoException)
      {
      }

      ColorMap = config.ColorMap;

      onlyViewUpdate = true;
      ViewFeature.trkAlpha.SetValue(trkAlpha, config.Alpha);
      onlyViewUpdate = false;
    }
    #endregion


    #region framework terminate
    /// <summary>
    /// Copies the current color map and alpha into config and saves it; AoException on save is
    /// ignored.
    /// </summary>
    public void Terminate()
    {
      config.ColorMap = ColorMap;
      config.Alpha = Alpha;

      try
      {
        General.SaveConfig((General.CombineExecutingPathAndFileName(configFileName)), config);
      }
      catch (AoException)
      {
      }
    }
    #endregion


    #region static

    /// <summary>
    /// Limits for the phase boxes (0..360, two decimals) and the alpha track bar; thresholdRange
    /// comes from numPhase.
    /// </summary>
    public abstract class ViewFeature
    {
      #region constant data
      public static readonly NumericUpDownFeature numPhase = new NumericUpDownFeature(new RangeD(0, 360), 0.01, 2);
      public static readonly TrackBarFeature trkAlpha = new TrackBarFeature(PhaseBarConfig.alphaRange, 1.0);
      #endregion
    }


    /// <summary>
    /// Plain arrays split the 256 tones into equal blocks; gradation arrays give anchor colors at
    /// tone indexes to interpolate between. Each gradation starts and ends on the same color, so
    /// both ends of the table match.
    /// </summary>
    private abstract class Map
    {
      #region constant data
      public static readonly Color[] colors4 = { Color.Cyan, Color.Lime, Color.Yellow, Color.Red };

      public static readonly Color[] colors8 =
      {
        Color.Purple,
        Color.Blue,
        Color.Cyan,
        Color.Lime,
        Color.Yellow,
        Color.Orange,
        Color.Red,
        Color.LightPink
      };

      public static readonly ColorVsIndex[] gradation7 =
      {
        new ColorVsIndex(Color.LightPink, 0),
        new ColorVsIndex(Color.Blue, 32),
        new ColorVsIndex(Color.Cyan, 80),
        new ColorVsIndex(Color.Lime, 128),
        new ColorVsIndex(Color.Yellow, 176),
        new ColorVsIndex(Color.Red, 224),
        new ColorVsIndex(Color.LightPink, 255)
      };

      public static readonly ColorVsIndex[] gradation3 =
      {
        new ColorVsIndex(Color.Lime, 0),
        new ColorVsIndex(Color.Yellow, 64),
        new ColorVsIndex(Color.Red, 128),
        new ColorVsIndex(Color.Yellow, 192),
        new ColorVsIndex(Color.Lime, 255)
      };
      #endregion
    }


    /// <summary>
    /// Phase range behind every mapping here, equal to the numeric box limits.
    /// </summary>
    public static readonly RangeD thresholdRange = ViewFeature.numPhase.Limits;
    public static readonly RangeD thresholdRangeOfSourceImage = new RangeD(-Math.PI, Math.PI);
    private static readonly Size minimumWindowSize = new Size(460, 100);
    #endregion


    #region framework field
    private const double responseZoneOfThresholds = 0.2;        // 선택 범위 내에 추가로 가변 마진 폭
    private const int leftMargin = 10;                          // 좌측 반응 마진
    private const int rightMargin = 45;                         // 우측 반응 마진와 text
    private const int tickMarkHeight = 4;                       // Tick Mark
    private const int bottomMargin = 35;                        // 하단의 시간 text
    private const string periodFormat = "G5";
    private const string timeUnitFormat = " [{0:s}]";
    /// <summary>
    /// 180, half the phase range: how far ToPhase lets a drag reach past either end before
    /// wrapping.
    /// </summary>
    private static readonly double dragMarginOfPhase = thresholdRange.Upper * 0.5;
    private const int minimumMapSize = 2;
    private const int toneCount = 256;
    #endregion


    #region configuration
    private const string configFileName = "PhaseBarConfig.xml";
    #endregion


    #region framework control
    Size barSize;
    Bitmap? barBitmap;

    /// <summary>
    /// While true, the ValueChanged and SelectedIndexChanged handlers do nothing, so code can set
    /// several controls and raise one event itself.
    /// </summary>
    bool onlyViewUpdate;

    /// <summary>
    /// Span drag origin; MouseMove shifts from these.
    /// </summary>
    RangeD thresholdsAtMouseDown;
    double thresholdAtMouseDown;

    enum ResponseZoneOfPhaseBar
    {
      none = -1,
      lowerthreshold,
      upperThreshold,
      betweenThresholds
    }

    ResponseZoneOfPhaseBar responseZone;

    double period_;

    SimpleImage? sourceImage_;

    /// <summary>
    /// 256 colors indexed by tone.
    /// </summary>
    Color[] currentColorTable;
    #endregion


    #region framework config

    PhaseBarConfig? config;
    #endregion


    #region framework component designer variables
    private System.ComponentModel.IContainer? components;
    #endregion


    #region framework event handler
    PhaseBarChangedEventHandler? OnPhaseBarChanged_;
    #endregion


    #region framework dispose

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {
          if (components != null)
            components.Dispose();
        }
        finally { base.Dispose(disposing); }
      }
      else { base.Dispose(disposing); }
    }
    #endregion


    #region framework designer support

    #region framework component designer generated code

    /// <summary>
    /// Creates the child controls at the 500×150 default layout and wires their handlers; Layout
    /// moves them on resize.
    /// </summary>
    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      picPhaseBar = new System.Windows.Forms.PictureBox();
      numStartPhase = new System.Windows.Forms.NumericUpDown();
      numEndPhase = new System.Windows.Forms.NumericUpDown();
      lblStartTime = new System.Windows.Forms.Label();
      lblEndTime = new System.Windows.Forms.Label();
      pnlColorMapAndThresholds = new System.Windows.Forms.Panel();
      btnStretch = new System.Windows.Forms.Button();
      cmbColorMap = new System.Windows.Forms.ComboBox();
      tipPhaseBar = new System.Windows.Forms.ToolTip(components);
      trkAlpha = new System.Windows.Forms.TrackBar();
      ((System.ComponentModel.ISupportInitialize)picPhaseBar).BeginInit();
      ((System.ComponentModel.ISupportInitialize)numStartPhase).BeginInit();
      ((System.ComponentModel.ISupportInitialize)numEndPhase).BeginInit();
      pnlColorMapAndThresholds.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)trkAlpha).BeginInit();
      SuspendLayout();
      // 
      // picPhaseBar
      // 
      picPhaseBar.Location = new System.Drawing.Point(0, 0);
      picPhaseBar.Name = "picPhaseBar";
      picPhaseBar.Size = new System.Drawing.Size(500, 100);
      picPhaseBar.TabIndex = 0;
      picPhaseBar.TabStop = false;
      picPhaseBar.Paint += new System.Windows.Forms.PaintEventHandler(picPhaseBar_Paint);
      picPhaseBar.MouseDown += new System.Windows.Forms.MouseEventHandler(picPhaseBar_MouseDown);
      picPhaseBar.MouseMove += new System.Windows.Forms.MouseEventHandler(picPhaseBar_MouseMove);
      picPhaseBar.MouseUp += new System.Windows.Forms.MouseEventHandler(picPhaseBar_MouseUp);
      // 
      // numStartPhase
      // 
      numStartPhase.DecimalPlaces = 2;
      numStartPhase.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
      numStartPhase.Location = new System.Drawing.Point(70, 2);
      numStartPhase.Maximum = new decimal(new int[] { 360, 0, 0, 0 });
      numStartPhase.Name = "numStartPhase";
      numStartPhase.Size = new System.Drawing.Size(60, 19);
      numStartPhase.TabIndex = 2;
      tipPhaseBar.SetToolTip(numStartPhase, "Start Phase: ");
      numStartPhase.ValueChanged += new System.EventHandler(numStartPhase_ValueChanged);
      // 
      // numEndPhase
      // 
      numEndPhase.DecimalPlaces = 2;
      numEndPhase.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
      numEndPhase.Location = new System.Drawing.Point(370, 2);
      numEndPhase.Maximum = new decimal(new int[] { 360, 0, 0, 0 });
      numEndPhase.Name = "numEndPhase";
      numEndPhase.Size = new System.Drawing.Size(60, 19);
      numEndPhase.TabIndex = 3;
      tipPhaseBar.SetToolTip(numEndPhase, "End Phase: ");
      numEndPhase.Value = new decimal(new int[] { 360, 0, 0, 0 });
      numEndPhase.ValueChanged += new System.EventHandler(numEndPhase_ValueChanged);
      // 
      // lblStartTime
      // 
      lblStartTime.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      lblStartTime.Location = new System.Drawing.Point(0, 2);
      lblStartTime.Name = "lblStartTime";
      lblStartTime.Size = new System.Drawing.Size(70, 20);
      lblStartTime.TabIndex = 0;
      lblStartTime.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      tipPhaseBar.SetToolTip(lblStartTime, "Start Time");
      lblStartTime.UseCompatibleTextRendering = true;
      // 
      // lblEndTime
      // 
      lblEndTime.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      lblEndTime.Location = new System.Drawing.Point(430, 1);
      lblEndTime.Name = "lblEndTime";
      lblEndTime.Size = new System.Drawing.Size(70, 20);
      lblEndTime.TabIndex = 1;
      lblEndTime.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      tipPhaseBar.SetToolTip(lblEndTime, "End Time");
      lblEndTime.UseCompatibleTextRendering = true;
      // 
      // pnlColorMapAndThresholds
      // 
      pnlColorMapAndThresholds.BackColor = System.Drawing.Color.FromArgb(224, 224, 224);
      pnlColorMapAndThresholds.Controls.Add(btnStretch);
      pnlColorMapAndThresholds.Controls.Add(cmbColorMap);
      pnlColorMapAndThresholds.Controls.Add(lblStartTime);
      pnlColorMapAndThresholds.Controls.Add(lblEndTime);
      pnlColorMapAndThresholds.Controls.Add(numStartPhase);
      pnlColorMapAndThresholds.Controls.Add(numEndPhase);
      pnlColorMapAndThresholds.Location = new System.Drawing.Point(0, 100);
      pnlColorMapAndThresholds.Name = "pnlColorMapAndThresholds";
      pnlColorMapAndThresholds.Size = new System.Drawing.Size(500, 25);
      pnlColorMapAndThresholds.TabIndex = 0;
      // 
      // btnStretch
      // 
      btnStretch.Location = new System.Drawing.Point(250, 1);
      btnStretch.Name = "btnStretch";
      btnStretch.Size = new System.Drawing.Size(80, 23);
      btnStretch.TabIndex = 5;
      btnStretch.Text = "Stretch";
      tipPhaseBar.SetToolTip(btnStretch, "Stretch Range");
      btnStretch.UseCompatibleTextRendering = true;
      btnStretch.UseVisualStyleBackColor = true;
      btnStretch.Click += new System.EventHandler(btnStretch_Click);
      // 
      // cmbColorMap
      // 
      cmbColorMap.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      cmbColorMap.FormattingEnabled = true;
      cmbColorMap.Items.AddRange(new object[] { "4 Colors", "8 Colors", "3 Gradation", "7 Gradation" });
      cmbColorMap.Location = new System.Drawing.Point(170, 2);
      cmbColorMap.Name = "cmbColorMap";
      cmbColorMap.Size = new System.Drawing.Size(80, 20);
      cmbColorMap.TabIndex = 4;
      tipPhaseBar.SetToolTip(cmbColorMap, "Color Map Type");
      cmbColorMap.SelectedIndexChanged += new System.EventHandler(cmbColorMap_SelectedIndexChanged);
      // 
      // trkAlpha
      // 
      trkAlpha.AutoSize = false;
      trkAlpha.Location = new System.Drawing.Point(0, 125);
      trkAlpha.Name = "trkAlpha";
      trkAlpha.Size = new System.Drawing.Size(500, 25);
      trkAlpha.TabIndex = 1;
      tipPhaseBar.SetToolTip(trkAlpha, "Alpha Bar");
      trkAlpha.ValueChanged += new System.EventHandler(trkAlpha_ValueChanged);
      // 
      // PhaseBar
      // 
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      BackColor = System.Drawing.Color.Transparent;
      Controls.Add(trkAlpha);
      Controls.Add(pnlColorMapAndThresholds);
      Controls.Add(picPhaseBar);
      Enabled = false;
      Name = "PhaseBar";
      Size = new System.Drawing.Size(500, 150);
      Load += new System.EventHandler(PhaseBar_Load);
      Layout += new System.Windows.Forms.LayoutEventHandler(PhaseBar_Layout);
      ((System.ComponentModel.ISupportInitialize)picPhaseBar).EndInit();
      ((System.ComponentModel.ISupportInitialize)numStartPhase).EndInit();
      ((System.ComponentModel.ISupportInitialize)numEndPhase).EndInit();
      pnlColorMapAndThresholds.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)trkAlpha).EndInit();
      ResumeLayout(false);

    }
    #endregion
    private System.Windows.Forms.PictureBox picPhaseBar;
    private System.Windows.Forms.NumericUpDown numStartPhase;
    private System.Windows.Forms.NumericUpDown numEndPhase;
    private System.Windows.Forms.Label lblStartTime;
    private System.Windows.Forms.Label lblEndTime;
    private System.Windows.Forms.Panel pnlColorMapAndThresholds;
    private System.Windows.Forms.ComboBox cmbColorMap;
    private System.Windows.Forms.TrackBar trkAlpha;
    private System.Windows.Forms.Button btnStretch;
    private System.Windows.Forms.ToolTip tipPhaseBar;
    #endregion


    #region public interface


    /// <summary>
    /// Plain maps repeat each color over 256 / count tones: 64 each for four colors, 32 each for
    /// eight. Gradation maps set entry 0 from the first anchor and fill each later segment by
    /// mapping the tone onto the two anchors' red, green and blue. In the three-color map, entries
    /// 1..64 run from Lime toward Yellow, reaching Yellow at 64. A value outside the four cases
    /// leaves both arrays null, and the gradation branch then dereferences null.
    /// </summary>
    public static Color[] MakeColorTable(PhaseColorMapType colorMap)
    {
      ColorVsIndex[]? colors = null;
      Color[]? tables = null;

      switch (colorMap)
      {
        case PhaseColorMapType.colors4:
          tables = Map.colors4;
          break;
        case PhaseColorMapType.colors8:
          tables = Map.colors8;
          break;
        case PhaseColorMapType.gradation3:
          colors = Map.gradation3;
          break;
        case PhaseColorMapType.gradation7:
          colors = Map.gradation7;
          break;
      }

      int i, j;
      Color[] colorTable = new Color[toneCount];

      if (tables != null)
      {
        int and = toneCount / tables.Length;
        for (i = 0; i < tables.Length; i++)
          for (j = 0; j < and; j++)
            colorTable[i * and + j] = tables[i];
      }
      else
      {
        colorTable[0] = colors![0].Rgb;

        for (j = 1; j < colors!.Length; j++)
        {
          int jjj = j - 1;

          Range limits = new ((int)colors[jjj].Index, (int)colors[j].Index);
          Range limits_red = new ((int)colors[jjj].Rgb.R, (int)colors[j].Rgb.R);
          Range limits_green = new ((int)colors[jjj].Rgb.G, (int)colors[j].Rgb.G);
          Range limits_blue = new ((int)colors[jjj].Rgb.B, (int)colors[j].Rgb.B);

          IntToIntMap map_red = new (limits, limits_red);
          IntToIntMap map_green = new (limits, limits_green);
          IntToIntMap map_blue = new (limits, limits_blue);

          for (i = limits.Lower + 1; i <= limits.Upper; i++)
          {
            int red = map_red.XToFWithLimit(i);
            int green = map_green.XToFWithLimit(i);
            int blue = map_blue.XToFWithLimit(i);

            Color c = Color.FromArgb(red, green, blue);
            colorTable[i] = c;
          }
        }
      }

      return colorTable;
    }


    #region gui
    /// <summary>
    /// Casts the selected index to the enum, so the enum's numbers must follow the item order;
    /// setting the current value raises nothing.
    /// </summary>
    public PhaseColorMapType ColorMap
    {
      get
      {
        PhaseColorMapType type = (PhaseColorMapType)cmbColorMap.SelectedIndex;

        return type;
      }
      set
      {
        if (cmbColorMap.SelectedIndex != (int)value)
          cmbColorMap.SelectedIndex = (int)value;
      }
    }


    /// <summary>
    /// Stores the period and repaints the tick labels; the threshold time labels are recomputed
    /// only by later threshold changes.
    /// </summary>
    [Browsable(false)]
    [ReadOnly(true)]
    public double Period
    {
      set
      {
        period_ = value;
        picPhaseBar.Invalidate();
      }
    }


    [Browsable(false)]
    [ReadOnly(true)]
    public double Alpha
    {
      get
      {
        double value = ViewFeature.trkAlpha.GetValue(trkAlpha);

        return value;
      }
    }


    /// <summary>
    /// Setting writes both boxes under onlyViewUpdate and raises one event; each bound must lie in
    /// 0..360 or the NumericUpDown throws.
    /// </summary>
    public RangeD Thresholds
    {
      get
      {
        return new RangeD((double)numStartPhase.Value, (double)numEndPhase.Value);
      }
      set
      {
        onlyViewUpdate = true;
        numStartPhase.Value = (decimal)value.Lower;
        numEndPhase.Value = (decimal)value.Upper;
        onlyViewUpdate = false;

        RangeD thresholds = Thresholds;
        raise_OnPhaseBarChanged(currentColorTable, thresholds, Alpha);
        picPhaseBar.Invalidate();
      }
    }


    /// <summary>
    /// Null disables the control, which also stops events; an image enables it, rebuilds the table
    /// and sends the current state.
    /// </summary>
    public SimpleImage SourceImage
    {
      set
      {
        if (value == null)
        {
          sourceImage_ = null;
          Enabled = false;
        }
        else
        {
          if (!Enabled)
            Enabled = true;

          sourceImage_ = value;

          currentColorTable = MakeColorTable(ColorMap);
          RangeD thresholds = Thresholds;
          raise_OnPhaseBarChanged(currentColorTable, thresholds, Alpha);
          picPhaseBar.Invalidate();
        }
      }
    }


    public event PhaseBarChangedEventHandler OnPhaseBarChanged { add => OnPhaseBarChanged_ = (PhaseBarChangedEventHandler)Delegate.Combine(OnPhaseBarChanged_, value); remove => OnPhaseBarChanged_ = (PhaseBarChangedEventHandler)Delegate.Remove(OnPhaseBarChanged_, value); }

    /// <summary>
    /// Maps both thresholds from thresholdRange into thresholdRangeOfSourceImage through
    /// DblToDblMap; the table and alpha pass through unchanged.
    /// </summary>
    public void raise_OnPhaseBarChanged(Color[] colorTable, RangeD thresholds, double alpha)
    {
      if (sourceImage_ != null)
      {
        DblToDblMap map = new (thresholdRange, thresholdRangeOfSourceImage);
        RangeD newThresholds = new (map.XToFWithLimit(thresholds.Lower), map.XToFWithLimit(thresholds.Upper));
        OnPhaseBarChanged_?.Invoke(colorTable, newThresholds, alpha);
      }
    }
    #endregion

    #endregion
  }
}
