namespace ExtraControlLibrary
{
  using System;
  using System.Collections.Generic;
  
  using System.Drawing;
  using System.Drawing.Design;
  using System.Windows.Forms;

  using PdfSharp.Drawing;

  /// <summary>
  /// A class to govern the partitioning of graphs, intended to be derived from for actual graph types
  /// </summary>
  public partial class PartitionedBlankGraph : UserControl
  {
    private Rectangle graph_rectangle;
    private Rectangle title_rectangle;
    private Rectangle xaxislabel_rectangle;
    private Rectangle yaxislabel_rectangle;
    private int title_font_size;
    private int label_font_size;

    /// <summary>
    /// Standard constructor, sets the default proportions and font sizes
    /// </summary>
    protected PartitionedBlankGraph()
    {
      // Together the defaults leave 10 % of the height for x-axis labels.
      TitleVerticalProportion = 0.12;
      GraphVerticalProportion = 0.78;
      this.TitleFontSize = 12;
      this.LabelFontSize = 8;
      InitializeComponent();

      // Painting happens only in OnPaint into a back buffer, so redraws do not flicker and the
      // background is not erased separately.
      this.SetStyle(ControlStyles.UserPaint
            | ControlStyles.AllPaintingInWmPaint
            | ControlStyles.DoubleBuffer, true);


    }

    /// <summary>
    /// Rectangle containing the main graph area
    /// </summary>
    public Rectangle GraphRectangle
    {
      get
      {
        return this.graph_rectangle;
      }

      protected set
      {
        this.graph_rectangle = value;
      }
    }

    /// <summary>
    /// Rectangle bounding the title of the graph
    /// </summary>
    public Rectangle TitleRectangle
    {
      get
      {
        return this.title_rectangle;
      }

      protected set
      {
        this.title_rectangle = value;
      }
    }

    /// <summary>
    /// Rectangle bounding the x axis label region of the graph
    /// </summary>
    public Rectangle XLabelRectangle
    {
      get
      {
        return this.xaxislabel_rectangle;
      }

      protected set
      {
        this.xaxislabel_rectangle = value;
      }
    }

    /// <summary>
    /// Rectangle bounding the y axis label region of the graph
    /// </summary>
    public Rectangle YLabelRectangle
    {
      get
      {
        return this.yaxislabel_rectangle;
      }

      protected set
      {
        this.yaxislabel_rectangle = value;
      }
    }

    /// <summary>
    /// Font size for displaying the title
    /// </summary>
    public int TitleFontSize
    {
      get
      {
        return this.title_font_size;
      }

      set
      {
        this.title_font_size = value;
      }
    }

    /// <summary>
    /// Value for label fonts
    /// </summary>
    public int LabelFontSize
    {
      get
      {
        return this.label_font_size;
      }

      set
      {
        this.label_font_size = value;
      }
    }


    private string title = "Default Title";

    /// <summary>
    /// The title string for this graph
    /// </summary>
    public string Title
    {
      get
      {
        return this.title;
      }

      set
      {
        this.title = value;
        // Only the title repaints at once. Font sizes and proportions take effect on the next
        // paint.
        this.Refresh();
      }
    }




    /// <summary>
    /// The fraction of the available vertical space devoted to the title heading
    /// </summary>
    public double TitleVerticalProportion
    {
      get;
      set;
    }

    /// <summary>
    /// The fraction of the available vertical space devoted to the graph proper
    /// </summary>
    public double GraphVerticalProportion
    {
      get;
      set;
    }

    /// <summary>
    /// Clears the graph area of the control to fully white
    /// </summary>
    /// <param name="g">Graphics object to clear</param>
    protected void ClearGraphArea(Graphics g)
    {
      g.FillRectangle(Brushes.White, this.GraphRectangle);
      // The outline comes after the fill, or the fill would cover it.
      g.DrawRectangle(Pens.Black, this.GraphRectangle);
    }

    /// <summary>
    /// Draws an outline of the graph area on the supplied graphics context
    /// </summary>
    /// <param name="graphics">Graphics context to draw on</param>
    protected void DrawGraphFrame(object graphics)
    {
      // Accepts either a screen Graphics or a PDF XGraphics. Any other object draws nothing.
      Graphics g = graphics as Graphics;
      XGraphics x_g = graphics as XGraphics;

      if (g != null)
      {
        g.DrawRectangle(Pens.Black, this.GraphRectangle);
      }

      if (x_g != null)
      {
        x_g.DrawRectangle((XPen)Pens.Black, this.GraphRectangle);
      }
    }

    /// <summary>
    /// Draws the title string contained in Title onto the graph area, uses the given font
    /// </summary>
    /// <param name="title_font">Font specification to use for the title text</param>
    /// <param name="graphics">Graphics object to draw on</param>
    protected void DrawTitle(Font title_font, object graphics)
    {
      Graphics g = graphics as Graphics;
      XGraphics x_g = graphics as XGraphics;

      if (g != null)
      {
        using (StringFormat sf = new StringFormat())
        {
          sf.Alignment = StringAlignment.Center;

          Size s;
          using (Graphics h = this.CreateGraphics())
          {
            s = h.MeasureString(this.Title, title_font).ToSize();
          }

          // Center alignment makes x the horizontal middle. Subtracting half the measured height
          // centres the text vertically in the title area.
          g.DrawString(this.Title, title_font, Brushes.Black, this.TitleRectangle.Left + this.TitleRectangle.Width / 2, this.TitleRectangle.Top + this.TitleRectangle.Height / 2 - s.Height / 2, sf);
        }
      }

      if (x_g != null)
      {
        XStringFormat sf = new XStringFormat();
        sf.Alignment = XStringAlignment.Center;

        Size s;
        using (Graphics h = this.CreateGraphics())
        {
          s = h.MeasureString(this.Title, title_font).ToSize();
        }

        x_g.DrawString(this.Title, (XFont)title_font, (XBrush)Brushes.Black, this.TitleRectangle.Left + this.TitleRectangle.Width / 2, this.TitleRectangle.Top + this.TitleRectangle.Height / 2 - s.Height / 2, sf);
      }
    }

    /// <summary>
    /// Creates the partitions for graph display to a Bitmap of the size specified
    /// </summary>
    /// <param name="bounds">Width and height in pixels of the specified bitmap</param>
    public void CreatePartition(Rectangle bounds)
    {
      float w = bounds.Width;
      float h = bounds.Height;

      this.YLabelRectangle = new Rectangle(0, 0, (int)(w * 0.1), (int)(h - 1));
      // Layout from the bounds size only; bounds.X and bounds.Y are ignored. The y-label strip
      // takes the left 10 % of the full height. Title, graph and x-label areas share one column
      // that is 90 % of the remaining width. Example for 383 x 300: the y strip is 38 wide, the
      // column is 309 wide, the title is 36 high and the graph is 234 high.
      this.TitleRectangle = new Rectangle(this.YLabelRectangle.Width, 0, (int)((w - 1 - this.YLabelRectangle.Width) * 0.9), (int)(h * this.TitleVerticalProportion));
      this.GraphRectangle = new Rectangle(this.YLabelRectangle.Width, this.TitleRectangle.Bottom, this.TitleRectangle.Width, (int)(h * this.GraphVerticalProportion));
      // The x-label area gets whatever height the two proportions leave, less one pixel. If they
      // sum to 1 or more, this height is zero or negative.
      this.XLabelRectangle = new Rectangle(this.YLabelRectangle.Width, this.GraphRectangle.Bottom, this.TitleRectangle.Width, (int)(h - this.GraphRectangle.Bottom - 1));
    }

    /// <summary>
    /// Generic for returning lower y limit of mapping, must be overridden in a derived class
    /// </summary>
    /// <returns>Value for the lower y limit of graph mapping</returns>
    protected virtual double MinYValue()
    {
      // The base range is 0..1 on both axes, so without overrides the mapping covers a unit
      // square.
      return 0.0;
    }

    /// <summary>
    /// Generic for returning upper y limit of mapping, must be overridden in a derived class
    /// </summary>
    /// <returns>Value for the upper y limit of graph mapping</returns>
    protected virtual double MaxYValue()
    {
      return 1;
    }

    /// <summary>
    /// Generic for returning left x limit of mapping, must be overridden in a derived class
    /// </summary>
    /// <returns>Value for the left x limit of graph mapping</returns>
    protected virtual double LeftXValue()
    {
      return 0;
    }

    /// <summary>
    /// Generic for returning right x limit of mapping, must be overridden in a derived class
    /// </summary>
    /// <returns>Value for the right x limit of graph mapping</returns>
    protected virtual double RightXValue()
    {
      return 1;
    }

    /// <summary>
    /// Maps a real value onto a pixel coordinate
    /// </summary>
    /// <param name="ty">Real value between min and max</param>
    /// <param name="y0">Value for bottom of graph</param>
    /// <param name="y1">Value for top of graph</param>
    /// <returns>y coordinate for that value</returns>
    public int MaptoYPixel(double ty, double y0, double y1)
    {
      // Screen y grows downward, so the value is negated. y0 lands on Bottom and y1 on Top.
      // Example: Bottom 300, Height 200, range 0..10, ty 2.5 gives 250. The result is truncated
      // and not clamped, and y1 must differ from y0.
      return (int)((-(ty - y0) / (y1 - y0)) * this.GraphRectangle.Height + this.GraphRectangle.Bottom);
    }

    /// <summary>
    /// Maps a real value onto a floating point position
    /// </summary>
    /// <param name="ty">Real value between min and max</param>
    /// <returns>y coordinate for that value as float</returns>
    public float MaptoYPosition(double ty)
    {
      double min = this.MinYValue();
      double max = this.MaxYValue();
      return (float)((-(ty - min) / (max - min)) * this.GraphRectangle.Height + this.GraphRectangle.Bottom);
    }

    /// <summary>
    /// Maps a real value onto a pixel coordinate
    /// </summary>
    /// <param name="ty">Real value between min and max</param>
    /// <returns>y coordinate for that value</returns>
    public int MaptoYPixel(double ty)
    {
      double min = this.MinYValue();
      double max = this.MaxYValue();
      return (int)((-(ty - min) / (max - min)) * this.GraphRectangle.Height + this.GraphRectangle.Bottom);
    }

    /// <summary>
    /// Maps a real value onto a floating point position
    /// </summary>
    /// <param name="tx">Real value between min and max</param>
    /// <returns>x coordinate for that value as float</returns>
    public float MaptoXPosition(double tx)
    {
      double xl = this.LeftXValue();
      double xh = this.RightXValue();

      // Values outside LeftXValue..RightXValue map outside the graph rectangle. The range ends
      // must differ.
      return (float)(((tx - xl) / (xh - xl)) * this.GraphRectangle.Width + this.GraphRectangle.Left);
    }

    /// <summary>
    /// Maps a real value onto a pixel coordinate
    /// </summary>
    /// <param name="tx">Real value between min and max</param>
    /// <returns>x coordinate for that value</returns>
    public int MaptoXPixel(double tx)
    {
      double xl = this.LeftXValue();
      double xh = this.RightXValue();

      return (int)(((tx - xl) / (xh - xl)) * this.GraphRectangle.Width + this.GraphRectangle.Left);
    }

    /// <summary>
    /// Returns the x value for the given position
    /// </summary>
    /// <param name="pixel_x">Horizontal pixel position in graph</param>
    /// <returns>Value of x axis at that position</returns>
    public double XValueToPixel(int pixel_x)
    {
      // Despite the name, this converts a pixel back to an x value. It inverts MaptoXPixel up to
      // truncation. Example: Left 50, Width 200, range 0..100, pixel 150 gives 50.
      double q = ((double)pixel_x - this.GraphRectangle.Left) / this.GraphRectangle.Width;
      return q * (this.RightXValue() - this.LeftXValue()) + this.LeftXValue();
    }

    /// <summary>
    /// Returns the y value for the given position
    /// </summary>
    /// <param name="pixel_y">Vertical pixel position in graph</param>
    /// <returns>Value of y axis at that position</returns>
    public double YValueToPixel(int pixel_y)
    {
      // This is the inverse of MaptoYPixel(ty), using MinYValue and MaxYValue, not a caller's y0
      // and y1.
      double q = -((double)pixel_y - this.GraphRectangle.Bottom) / this.GraphRectangle.Height;
      return q * (this.MaxYValue() - this.MinYValue()) + this.MinYValue();
    }

    /// <summary>
    /// A function to calculate sensible tick spacing for the given range
    /// </summary>
    /// <param name="x1">Left value</param>
    /// <param name="x2">Right value</param>
    /// <param name="prelim_scale">Prescale factor (e.g. 1e-6)</param>
    /// <param name="timemode">Is this a time-based graph?</param>
    /// <returns>Value of tick interval for this range</returns>
    protected static double GetNiceUnitForRange(double x1, double x2, double prelim_scale, bool timemode)
    {
      // Swapping lets callers pass the range in either direction. Everything below assumes x1 <=
      // x2.
      if (x2 < x1)
      {
        double z = x2;
        x2 = x1;
        x1 = z;
      }

      if (timemode == false)
      {
        x1 /= prelim_scale;
        x2 /= prelim_scale;

        if (x2 == x1)
        {
          // An empty range returns 1 without applying prelim_scale.
          return 1;
        }

        double d = x2 - x1;
        double ld = Math.Floor(Math.Log10(d));

        double ld10 = Math.Pow(10.0, ld);

        d /= ld10; // normalise so between 1 and 10

        // Choose a step so that the normalised span holds roughly 4 to 10 steps. Example: the
        // range 0..37 gives ld10 = 10 and d = 3.7, so p = 0.5 and the unit is 5. The range 0..12
        // gives d = 1.2, so p = 0.2 and the unit is 2.
        double p;
        if (d < 1.400)
        {
          p = 0.2;
        }
        else if (d < 2)
        {
          p = 0.25;
        }
        else
        {
          p = (d < 4) ? 0.5 : 1;
        }

        return p * ld10 * prelim_scale;
      }
      else
      {
        // time mode - we select on desired intervals

        double d, q;

        // The range is divided by multiples of one second's TimeSpan ticks, so x1 and x2 must be
        // tick counts. prelim_scale is not used in time mode.
        double mt = new TimeSpan(0, 0, 0, 1).Ticks;
        d = x2 - x1;

        if (d == 0)
        {
          return 1;
        }

        // Interval candidates in seconds, in ascending order. The first one that splits the range
        // into 4 to 16 steps is returned, so the finest spacing with at most 16 ticks wins.
        double[] x = { 0.001, 0.0025, 0.01, 0.025, 0.1, 0.25, 1, 2, 5, 15, 60, 120, 300, 600, 1800, 3600, 7200, 
                         14400, 43200, 86400, 172800, 604800, 2419200, 7257600, 29030400, 123379200, 246758400,
                         628992000, 1572480000 };

        q = x[0];
        foreach (double y in x)
        {
          q = y * mt;
          // Adding 0.5 after Floor does not round: for a positive quotient the cast still yields
          // floor(d / q). Example: a one-hour range (3600 s) gives 60 steps at 60 s and 30 at 120
          // s, then 12 at 300 s, so 300 s worth of ticks is returned.
          int z = (int)(Math.Floor(d / q) + 0.5);
          if ((4 <= z) && (z <= 16))
          {
            return q;
          }
        }

        // No candidate fits (a very short or very long range), so the largest candidate is
        // returned.
        return q;
      }
    }

    private Rectangle DrawXLabel(Graphics g, double xpos, string s, Font f, StringFormat sf, bool fakedraw)
    {
      int cx = this.MaptoXPixel(xpos);
      Size t;

      using (Graphics h = this.CreateGraphics())
      {
        // Sizes come from the control's screen surface even for PDF output, so spacing follows
        // screen metrics.
        t = h.MeasureString(s, f).ToSize();
      }

      // This box only serves the horizontal overlap test, so it need not match the text's vertical
      // offset.
      Rectangle r = new Rectangle(cx - (t.Width / 2), this.XLabelRectangle.Top, t.Width, t.Height);
     

      if (fakedraw == false)
      {
        g.DrawString(s, f, Brushes.Black, cx, this.XLabelRectangle.Top + 4 + (t.Height / 2), sf);
        g.DrawLine(Pens.Black, cx, this.XLabelRectangle.Top, cx, this.XLabelRectangle.Top + 3);
      }

      return r;
    }



    private Rectangle XDrawXLabel(XGraphics g, double xpos, string s, Font f, XStringFormat sf, bool fakedraw)
    {
      // A float position keeps sub-pixel placement in PDF output. The overlap box is still
      // truncated to int.
      float cx = this.MaptoXPosition(xpos);
      Size t;

      using (Graphics h = this.CreateGraphics())
      {
        t = h.MeasureString(s, f).ToSize();
      }

      Rectangle r = new Rectangle((int)cx - (t.Width / 2), this.XLabelRectangle.Top, t.Width, t.Height);

      if (fakedraw == false)
      {
        g.DrawString(s, (XFont)f, (XBrush)Brushes.Black, cx, this.XLabelRectangle.Top + 4 + (t.Height / 2), sf);
        g.DrawLine((XPen)Pens.Black, cx, this.XLabelRectangle.Top, cx, this.XLabelRectangle.Top + 3);
      }

      return r;
    }

    /// <summary>
    /// Renders all x labels onto graph for given values
    /// </summary>
    /// <param name="graphicsObject">Graphics object to render</param>
    /// <param name="label_font">Font to use for x axis labels</param>
    /// <param name="xaxisvals">Value for x axis (normally tick values)</param>
    /// <param name="xaxisvallabels">Pre-rendered strings corresponding the supplied xaxisvals</param>
    /// <param name="label">Label for x axis</param>
    protected void DrawAllXLabels(object graphicsObject, Font label_font, IList<double> xaxisvals, IList<string> xaxisvallabels, string label)
    {
      Graphics g = graphicsObject as Graphics;
      XGraphics x_g = graphicsObject as XGraphics;

      if (g != null)
      {
        Rectangle prev_rect = new Rectangle(0, 0, 0, 0);

        using (StringFormat f = new StringFormat())
        {
          f.Alignment = StringAlignment.Center;

          for (int q = 0; q < xaxisvals.Count; q++)
          {
            Rectangle b = this.DrawXLabel(g, xaxisvals[q], xaxisvallabels[q], label_font, f, true);
            // A label is drawn only if its box misses the last drawn label, which thins crowded
            // ticks in list order. Skipped labels do not move prev_rect, so values should be
            // sorted along the axis. The labels list must be at least as long as the values list.
            if (b.IntersectsWith(prev_rect) == false)
            {
              b = this.DrawXLabel(g, xaxisvals[q], xaxisvallabels[q], label_font, f, false);
              prev_rect = b;
            }
          }

          if (label != null)
          {
            if (label != "")
            {
              int lx = this.XLabelRectangle.Left + this.XLabelRectangle.Width / 2;

              Size lsz;
              using (Graphics h = this.CreateGraphics())
              {
                lsz = h.MeasureString(label, label_font).ToSize();
              }

              g.DrawString(label, label_font, Brushes.Black, lx, this.XLabelRectangle.Bottom - 4 - lsz.Height, f);
            }
          }
        }
      }

      if (x_g != null)
      {
        Rectangle prev_rect = new Rectangle(0, 0, 0, 0);

        XStringFormat f = new XStringFormat();
        f.Alignment = XStringAlignment.Center;

        for (int q = 0; q < xaxisvals.Count; q++)
        {
          Rectangle b = this.XDrawXLabel(x_g, xaxisvals[q], xaxisvallabels[q], label_font, f, true);
          if (b.IntersectsWith(prev_rect) == false)
          {
            b = this.XDrawXLabel(x_g, xaxisvals[q], xaxisvallabels[q], label_font, f, false);
            prev_rect = b;
          }
        }

        if (label != null)
        {
          if (label != "")
          {
            int lx = this.XLabelRectangle.Left + this.XLabelRectangle.Width / 2;

            Size lsz;
            using (Graphics h = this.CreateGraphics())
            {
              lsz = h.MeasureString(label, label_font).ToSize();
            }

            x_g.DrawString(label, (XFont)label_font, (XBrush)Brushes.Black, lx, this.XLabelRectangle.Bottom - 4 - lsz.Height, f);
          }
        }
      }
    }

    private Rectangle XDrawYLabel(XGraphics g, double ypos, string s, Font f, XStringFormat sf, double y0, double y1, bool fakedraw)
    {
      int cy = this.MaptoYPixel(ypos, y0, y1);
      Size t;

      using (Graphics h = this.CreateGraphics())
      {
        t = h.MeasureString(s, f).ToSize();
      }

      int ws = this.YLabelRectangle.Right - 4 - t.Width;
      Rectangle r = new Rectangle(ws, cy - t.Height / 2, t.Width, t.Height);

      if (fakedraw == false)
      {
        g.DrawString(s, (XFont)f, (XBrush)Brushes.Black, ws + (t.Width / 2), cy - t.Height / 2, sf);
        g.DrawLine((XPen)Pens.Black, this.YLabelRectangle.Right, cy, this.YLabelRectangle.Right - 3, cy);
      }

      return r;
    }


    private Rectangle DrawYLabel(Graphics g, double ypos, string s, Font f, StringFormat sf, double y0, double y1, bool fakedraw)
    {
      // y0 and y1 are taken from the caller, so tick labels can use a range other than
      // MinYValue..MaxYValue.
      int cy = this.MaptoYPixel(ypos, y0, y1);
      Size t;

      using (Graphics h = this.CreateGraphics())
      {
        t = h.MeasureString(s, f).ToSize();
      }

      // Center alignment at ws + Width / 2 puts the text's right edge 4 pixels inside the strip.
      // The tick runs 3 pixels left from the strip's right edge.
      int ws = this.YLabelRectangle.Right - 4 - t.Width;
      Rectangle r = new Rectangle(ws, cy - t.Height / 2, t.Width, t.Height);

      if (fakedraw == false)
      {
        g.DrawString(s, f, Brushes.Black, ws + (t.Width / 2), cy - t.Height / 2, sf);
        g.DrawLine(Pens.Black, this.YLabelRectangle.Right, cy, this.YLabelRectangle.Right - 3, cy);
      }

      return r;
    }

    /// <summary>
    /// Renders all y labels onto graph for given values
    /// </summary>
    /// <param name="label_font">Font to use for y axis labels</param>
    /// <param name="yaxisvals">Value for y axis (normally tick values)</param>
    /// <param name="yaxisvallabels">Pre-rendered strings corresponding the supplied yaxisvals</param>
    /// <param name="label">Label for y axis</param>
    /// <param name="y0">Bottom value of y axis</param>
    /// <param name="y1">Top value of y axis</param>
    /// <param name="graphicsObject">Graphics object to render onto</param>
    protected void DrawAllYLabels(object graphicsObject, Font label_font, IList<double> yaxisvals, IList<string> yaxisvallabels, string label, double y0, double y1)
    {
      Graphics g = graphicsObject as Graphics;
      XGraphics x_g = graphicsObject as XGraphics;

      if (g != null)
      {
        using (StringFormat f = new StringFormat())
        {
          f.Alignment = StringAlignment.Center;

          Rectangle prev_rect = new Rectangle(0, 0, 0, 0);

          for (int q = 0; q < yaxisvals.Count; q++)
          {
            Rectangle b = this.DrawYLabel(g, yaxisvals[q], yaxisvallabels[q], label_font, f, y0, y1, true);
            if (b.IntersectsWith(prev_rect) == false)
            {
              b = this.DrawYLabel(g, yaxisvals[q], yaxisvallabels[q], label_font, f, y0, y1, false);
              prev_rect = b;
            }
          }
      
          if (label != null)
          {
          if (label != "")
          {
            // f is the same object used for the tick labels. The vertical flag is set only after
            // they are drawn, so they stay horizontal.
            f.FormatFlags = StringFormatFlags.DirectionVertical;

            Size lsz;
            using (Graphics h = this.CreateGraphics())
            {
              // Measured before the vertical flag takes effect, so Height is one line's height for
              // centring.
              lsz = h.MeasureString(label, label_font).ToSize();
            }

            int lx = this.YLabelRectangle.Left;
            int ly = this.YLabelRectangle.Top + this.YLabelRectangle.Height / 2;
            g.DrawString(label, label_font, Brushes.Black, lx, ly - lsz.Height / 2, f);
          }
          }
        }
      }

      if (x_g != null)
      {
        XStringFormat f = new XStringFormat();
        f.Alignment = XStringAlignment.Center;

        Rectangle prev_rect = new Rectangle(0, 0, 0, 0);

        for (int q = 0; q < yaxisvals.Count; q++)
        {
          Rectangle b = this.XDrawYLabel(x_g, yaxisvals[q], yaxisvallabels[q], label_font, f, y0, y1, true);
          if (b.IntersectsWith(prev_rect) == false)
          {
            b = this.XDrawYLabel(x_g, yaxisvals[q], yaxisvallabels[q], label_font, f, y0, y1, false);
            prev_rect = b;
          }
        }

        if (label != null)
        {
          if (label != "")
          {
            Size lsz;
            using (Graphics h = this.CreateGraphics())
            {
              lsz = h.MeasureString(label, label_font).ToSize();
            }

            int lx = this.YLabelRectangle.Left;
            int ly = this.YLabelRectangle.Top + this.YLabelRectangle.Height / 2;
            // No vertical direction is set here, so PDF output draws the axis label horizontally.
            x_g.DrawString(label, (XFont)label_font, (XBrush)Brushes.Black, lx, ly - (lsz.Height / 2), f);
          }
        }
      }
    }
  }
}
