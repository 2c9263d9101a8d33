/*
 * Defines a Windows Forms control that draws a two-column matrix as an XY plot, either on screen
 * or into a PdfSharp XGraphics, and lets the user drag a rectangle to raise a region-select event.
 * SetMatrix stores the matrix, and ScanData builds one SingleSeriesInfo per column (index 0 for x,
 * index 1 for y). The rounded label bounds of those infos feed the axis-extent overrides, the axis
 * labels and the grid. Both render methods map each row to pixels, keep only the lowest and
 * highest y among points that share a mapped x, and draw lines and markers through the kept
 * points. The mouse handlers share anchor and corner state to draw and erase a reversible
 * rubber-band frame, then convert the dragged corners for the event.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.ComponentModel;

using PdfSharp.Drawing;
using PdfSharp.Pdf;
using MathNet.Numerics;
using MathNet.Numerics.LinearAlgebra;

namespace ExtraControlLibrary
{
    /// <summary>
    /// Control that draws an XY plot.
    /// </summary>
    public class XYPlotBox : PartitionedBlankGraph
    {
        // This class represents an XY plot.

        /// <summary>
        /// This class represents range information about a single series in the plot box:
        /// lowest and highest y values, yunits, start and end values for drawing the lines.
        /// </summary>
        class SingleSeriesInfo
        {
            /// <summary>
            /// Stays true until the first Update, so the first value seeds both ymin and ymax
            /// instead of being compared with the default zeros.
            /// </summary>
            private bool isempty = true;
            public double ymin;
            public double ymax;
            /// <summary>
            /// Zero when no values were seen or all values are equal; both render methods treat a
            /// zero range in either column as nothing to draw.
            /// </summary>
            public double yRange() { return ymax - ymin; }

            /// <summary>
            /// Step between grid and label values for whichever column this info describes; despite
            /// the y prefix, the info at index 0 holds the x column.
            /// </summary>
            public double yunits;
            public double ystart;
            public double yend;
            /// <summary>
            /// Copies of ystart and yend made by ComputeRecommendedUnits; the axis-extent
            /// overrides, labels and grid loops read these bounds.
            /// </summary>
            public double labelstart;
            public double labelend;
            /// <summary>
            /// Widens the tracked range to include value. For example, 4, -2, 7 gives ymin -2 and
            /// ymax 7. If the first value is NaN, both bounds stay NaN, because every later
            /// comparison with NaN is false.
            /// </summary>
            public void Update(double value)
            {
                if (isempty)
                {
                    ymax = ymin = value;
                    isempty = false;
                }
                else
                {
                    if (value > ymax) ymax = value;
                    if (value < ymin) ymin = value;
                }
            }
            /// <summary>
            /// Must run after all Update calls. It rounds the observed range outward to whole
            /// multiples of the unit. For example, with a unit of 5, ymin 3.7 and ymax 18.2, ystart
            /// is floor(0.74)*5 = 0 and yend is ceil(3.64)*5 = 20.
            /// </summary>
            public void ComputeRecommendedUnits()
            {
                yunits = GetNiceUnitForRange(ymin, ymax, 1, false);
                ystart = Math.Floor(ymin / yunits) * yunits;
                yend = Math.Ceiling(ymax / yunits) * yunits;
                labelstart = ystart;
                labelend = yend;
            }

        } // class SingleSeriesInfo

        /// <summary>
        /// Carries the two dragged corners after PlotBox_MouseUp has passed them through
        /// XValueToPixel and YValueToPixel; (x1, y1) is the press point and (x2, y2) the release
        /// point, in no sorted order.
        /// </summary>
        public class RegionSelectArgs : EventArgs
        {
            public double x1;
            public double x2;
            public double y1;
            public double y2;
            public RegionSelectArgs() { }
        }

        public delegate void OnRegionSelect(object sender, RegionSelectArgs e);
        public delegate void OnScrolledEventHandler(object sender, EventArgs e);
        public delegate void RegionSelectEventHandler(object source, double x1, double y1, double x2, double y2);


        /// <summary>
        /// One entry per matrix column, rebuilt by ScanData; index 0 is x and index 1 is y.
        /// </summary>
        private List<SingleSeriesInfo> seriesInfo;
        /// <summary>
        /// Column 0 holds x values and column 1 holds y values, one point per row; null means
        /// nothing to plot.
        /// </summary>
        private Matrix xyData;
        private OnRegionSelect RegionSelectDelegates;
        /// <summary>
        /// Drag state shared by the three mouse handlers: anchor is the press point, newCorner the
        /// last frame corner drawn, final the release point, and frameDrawn tells whether a
        /// reversible frame is currently on screen and must be erased.
        /// </summary>
        private Point anchor;
        private bool anchored;
        private Point final;
        private bool frameDrawn;
        private Point newCorner;

        private bool extendRight;

        private int markerSize = 2;
        private bool timeMode = true;
        private bool lineMode, stepMode;
        private bool tickMode;
        private int tickResolution;
        private bool timeIsRelative;
        private string xAxisLabel = "";
        private string yAxisLabel = "";

        public XYPlotBox()
        {
            xyData = null;
            lineMode = false;
            InitializeComponent();
        }

        /// <summary>
        /// Add and remove are synchronized, so subscribers can attach or detach from other threads
        /// without losing updates to the combined delegate.
        /// </summary>
        public event OnRegionSelect RegionSelectEvent
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add
            {
                RegionSelectDelegates += value;
            }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove
            {
                RegionSelectDelegates -= value;
            }
        }

        /// <summary>
        /// Raises the event on the calling thread; with no subscribers nothing happens.
        /// </summary>
        protected virtual void OnRegionSelectEvent(RegionSelectArgs rsa)
        {
            if (RegionSelectDelegates != null)
                RegionSelectDelegates(this, rsa);
        }

        /// <summary>
        /// Reports 1 whenever a matrix is set, because the x and y columns together form one
        /// plotted series.
        /// </summary>
        public int NumSeries()
        {
            if (xyData == null) return 0;
            return 1;
        }

        /// <summary>
        /// Drops the matrix but leaves seriesInfo in place. The render methods check xyData first,
        /// so a refresh after this draws only the title and the empty area.
        /// </summary>
        public void Clear(bool redraw)
        {
            xyData = null;
            if (redraw) this.Refresh();
        }

        /// <summary>
        /// Range information is recomputed right away, so the axis bounds follow the new matrix on
        /// the next paint. The matrix needs at least two columns.
        /// </summary>
        public void SetMatrix(Matrix xyData)
        {
            this.xyData = xyData;
            ScanData();
        }

        /// <summary>
        /// Scans columns 0 and 1 of every row. With zero rows, both infos stay empty with zero
        /// ranges, which the render methods treat as nothing to draw.
        /// </summary>
        protected void ScanData()
        {
            if (NumSeries() == 0) return;
            seriesInfo = new List<SingleSeriesInfo>(2);
            for (int i = 0; i < 2; i++)
                seriesInfo.Add(new SingleSeriesInfo());
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < xyData.RowCount; j++)
                    seriesInfo[i].Update(xyData[j, i]);
            }
            for (int i = 0; i < 2; i++)
                seriesInfo[i].ComputeRecommendedUnits();
        }

        /// <summary>
        /// Draws a square of side 2*markerSize centred on the pixel; a size of zero or less turns
        /// markers off.
        /// </summary>
        protected void PutPointMarker(Graphics g, Pen pen, int pixelX, int pixelY)
        {
            if (markerSize > 0)
                g.DrawRectangle(pen, pixelX - markerSize, pixelY - markerSize,
                              markerSize * 2, markerSize * 2);
        }

        /// <summary>
        /// PDF counterpart of the screen marker that works in double coordinates and converts the
        /// Pen to an XPen for drawing.
        /// </summary>
        protected void PutPointMarker(XGraphics g, Pen pen, double pixelX, double pixelY)
        {
            if (markerSize > 0)
                g.DrawRectangle((XPen)pen, pixelX - markerSize, pixelY - markerSize,
                              markerSize * 2, markerSize * 2);
        }

        /// <summary>
        /// Labels the x axis at every multiple of the x unit that lies inside the current left and
        /// right bounds, in scientific notation.
        /// </summary>
        protected void DoXAxisLabeling(object graphicsObject, Font labelFont)
        {
            double x0 = LeftXValue();
            double x1 = RightXValue();
            List<double> xvalues = new List<double>();
            // Values are built by repeated addition of the unit from ystart, and only those within
            // [x0, x1] are kept.
            for (double x = seriesInfo[0].ystart; x <= seriesInfo[0].yend; x += seriesInfo[0].yunits)
                if (x >= x0 && x <= x1)
                    xvalues.Add(x);
            List<string> xlabels;
            int numDigits = 1;
            bool hasDuplicates;
            // keep adding decimals after the point until we get distinct labels (or up to 4 digits)
            do
            {
                xlabels = new List<string>();
                hasDuplicates = false;
                string fmt = "{0:0.";
                for (int i = 0; i < numDigits; i++) fmt += "0";
                fmt += "e+0}";
                foreach (double x in xvalues)
                {
                    // With TimeIsRelative set, labels show the offset from the left bound, so the
                    // first label reads zero.
                    string label = String.Format(fmt, x - (timeIsRelative ? x0 : 0));
                    if (xlabels.Contains(label)) hasDuplicates = true;
                    xlabels.Add(label);
                }
                if (hasDuplicates)
                {
                    numDigits++;
                    if (numDigits > 4)
                        break;
                }
            } while (hasDuplicates);
            DrawAllXLabels(graphicsObject, labelFont, xvalues, xlabels, xAxisLabel);
        }

        /// <summary>
        /// Labels the y axis at y0, y0 + yunits and so on up to y1. It uses fixed-point text
        /// normally, or whole'fraction text in tick mode.
        /// </summary>
        protected void DoYAxisLabeling(object graphicsObject,
                                              Font labelFont, double y0, double y1, double yunits)
        {
            using (StringFormat format = new StringFormat())
            {
                format.Alignment = StringAlignment.Center;
                List<double> yvalues = new List<double>();
                for (double y = y0; y <= y1; y += yunits)
                    yvalues.Add(y);
                List<string> ylabels;
                int numDigits = 1;
                bool hasDuplicates;
                // keep adding decimals after the point until we get distinct labels (or up to 5 digits)
                do
                {
                    ylabels = new List<string>();
                    hasDuplicates = false;
                    // Fixed-point mode adds decimals until the labels are distinct. For example,
                    // 0.25 and 0.3 both give "0.3" with one decimal but differ with two. Five
                    // decimals is the last try.
                    if (!TickMode)
                    {
                        string fmt = "{0:0.";
                        for (int i = 0; i < numDigits; i++) fmt += "0";
                        fmt += "}";
                        foreach (double y in yvalues)
                        {
                            string label = String.Format(fmt, y);
                            if (ylabels.Contains(label)) hasDuplicates = true;
                            ylabels.Add(label);
                        }
                    }
                    else // TickMode == true
                    {
                        // Tick mode prints the whole part, an apostrophe, then the fraction scaled
                        // by TickResolution. For example, 101.25 with a resolution of 32 gives
                        // "101'8". The digit count does not affect these labels, so duplicates
                        // remain once the count passes 5.
                        foreach (double y in yvalues)
                        {
                            int yWholePart = (int)Math.Floor(y);
                            double yFractionalPart = (y - yWholePart) * TickResolution;
                            string label = yWholePart.ToString() + "'" + yFractionalPart;
                            if (ylabels.Contains(label)) hasDuplicates = true;
                            ylabels.Add(label);
                        }
                    }
                    if (hasDuplicates)
                    {
                        numDigits++;
                        if (numDigits > 5)
                            break;
                    }
                } while (hasDuplicates);
                DrawAllYLabels(graphicsObject, labelFont, yvalues, ylabels,
                               yAxisLabel, y0, y1);
            }
        }

        /// <summary>
        /// Renders the whole plot into a PdfSharp XGraphics. The title is drawn first, then the
        /// labels, the grid, the frame, optional lines and the markers. Fonts use world units so
        /// the sizes are taken as page units.
        /// </summary>
        public void RenderToXGraphics(XGraphics g, int titleFontSize, int labelFontSize)
        {
            using (Font titleFont = new Font("Arial", titleFontSize, FontStyle.Bold, GraphicsUnit.World))
            {
                using (Font labelFont = new Font("Arial", labelFontSize, FontStyle.Regular, GraphicsUnit.World))
                {
                    DrawTitle(titleFont, g);

                    // A nonzero range in both columns implies at least two rows, which the code
                    // below relies on when it reads row 0 without checking.
                    if (xyData == null || seriesInfo[0].yRange() == 0 || seriesInfo[1].yRange() == 0)
                        return;

                    // The x bounds are the rounded label bounds of column 0, and the y mapping
                    // below uses the rounded bounds of column 1, so every point lands inside the
                    // graph rectangle.
                    double x0 = LeftXValue();
                    double x1 = RightXValue();

                    // prepare labelstart and labelend as well as yunits
                    double ymin = seriesInfo[1].labelstart;
                    double ymax = seriesInfo[1].labelend;
                    double yunits = seriesInfo[1].yunits;

                    DoXAxisLabeling(g, labelFont);
                    DoYAxisLabeling(g, labelFont, ymin, ymax, yunits);

                    // clip drawing in case the current limits are unusually small
                    Rectangle refRectangle = new Rectangle(GraphRectangle.Left + 1, GraphRectangle.Top + 1,
                                         GraphRectangle.Width, GraphRectangle.Height);

                    // "vertical" grid for horizontal axis
                    for (double x = seriesInfo[0].labelstart; x <= seriesInfo[0].labelend; x += seriesInfo[0].yunits)
                    {
                        // Grid lines are drawn only when their mapped position falls inside the
                        // rectangle shifted one pixel in from the graph's top-left corner.
                        float gridX = MaptoXPosition(x);
                        if (gridX >= refRectangle.Left && gridX <= refRectangle.Right)
                            g.DrawLine(Pens.LightGray,
                                gridX, GraphRectangle.Top,
                                gridX, GraphRectangle.Bottom);
                    }

                    // "horizontal" grid for amplitude axis (traditional mode)
                    for (double y = seriesInfo[1].labelstart; y <= seriesInfo[1].labelend; y += seriesInfo[1].yunits)
                    {
                        float gridY = MaptoYPosition(y);
                        if (gridY >= refRectangle.Top && gridY <= refRectangle.Bottom)
                            g.DrawLine(Pens.LightGray,
                                GraphRectangle.Left, gridY,
                                GraphRectangle.Right, gridY);
                    }

                    // The frame is drawn after the grid so that it sits on top of the grid lines.
                    DrawGraphFrame(g);

                    // These pens are created for this call and disposed at the end; only the blue
                    // one draws the series.
                    Pen[] pen = new Pen[5];
                    pen[0] = new Pen(Brushes.Blue, 0.5f);
                    pen[1] = new Pen(Brushes.Red, 0.5f);
                    pen[2] = new Pen(Brushes.Green, 0.5f);
                    pen[3] = new Pen(Brushes.Black, 0.5f);
                    pen[4] = new Pen(Brushes.LightGray, 0.5f);

                    Pen xyPen = pen[0];

                    // start is 0 here, so "k - start" and "index - start" are the same as the row
                    // index throughout.
                    int start = 0;
                    int end = xyData.RowCount;
                    int size = end - start;
                    double[] pixelX = new double[size];
                    double[] pixelY = new double[size];

                    // To make things faster, draw in vertical lines as needed, reducing
                    // the amount of fluff going into the pdf file.
                    List<int> pointsToDrawInCode = new List<int>(2000);

                    // Do horizontal mapping first.
                    for (int k = start; k < end; k++)
                        pixelX[k - start] = (xyData[k, 0] - x0) / (x1 - x0) * GraphRectangle.Width
                                          + GraphRectangle.Left;

                    // Prepare minimum and maximum values for the current X point and interval.
                    double currentX = pixelX[0];
                    // The loop below groups consecutive rows whose mapped x pixel is exactly equal
                    // and keeps only the rows holding the lowest and highest y in each group,
                    // always adding the minimum's index before the maximum's. For example, rows
                    // with x 1, 1, 1 and y 5, 9, 3 keep row 2 (y 3) and then row 1 (y 9).
                    double currentMinY = xyData[0, 1];
                    double currentMaxY = currentMinY;
                    // Indices of the minimum and maximum y values in the current interval.
                    int currentMinYIndex = start, currentMaxYIndex = start;

                    // y is inverted because pixel rows grow downward: ymin maps to
                    // GraphRectangle.Bottom and ymax to GraphRectangle.Top.
                    pixelY[0] = -(currentMinY - ymin) / (ymax - ymin) * GraphRectangle.Height
                                          + GraphRectangle.Bottom;
                    for (int k = start + 1; k < end; k++)
                    {
                        // map this point
                        double thisVert = xyData[k, 1];
                        pixelY[k - start] = -(thisVert - ymin) / (ymax - ymin) * GraphRectangle.Height
                                            + GraphRectangle.Bottom;
                        // if we've gone to another interval
                        if (pixelX[k - start] != currentX)
                        {
                            // store the point to draw
                            pointsToDrawInCode.Add(currentMinYIndex - start);
                            // When the lowest and highest y in a group are the same row, such as a
                            // group of one point, that row is stored only once.
                            if (currentMaxYIndex != currentMinYIndex)
                                pointsToDrawInCode.Add(currentMaxYIndex - start);

                            // prepare variables for next interval
                            currentMinYIndex = currentMaxYIndex = k;
                            currentX = pixelX[k - start];
                            currentMinY = thisVert;
                            currentMaxY = thisVert;

                        }
                        else  // same interval, update the y min and max as appropriate
                        {
                            if (thisVert > currentMaxY)
                            {
                                currentMaxY = thisVert;
                                currentMaxYIndex = k;
                            }
                            if (thisVert < currentMinY)
                            {
                                currentMinY = thisVert;
                                currentMinYIndex = k;
                            }

                        }
                    }
                    // finished with the last point and interval, store the variables...
                    pointsToDrawInCode.Add(currentMinYIndex);
                    // The last group never meets a change of x inside the loop, so it is flushed
                    // here in the same way.
                    if (currentMaxYIndex != currentMinYIndex - start)
                        pointsToDrawInCode.Add(currentMaxYIndex - start);

                    // now iterate across the list of points to draw lines
                    // from one to the next; "point #0#1" is the first line, and so forth
                    if (lineMode)
                    {
                        // Lines join consecutive kept points in list order, so within a group a
                        // vertical stroke runs from the lowest y to the highest y.
                        for (int k = 0; k < pointsToDrawInCode.Count - 1; k++)
                        {
                            int thisIndex = pointsToDrawInCode[k];
                            int nextIndex = pointsToDrawInCode[k + 1];
                            double thisPixelY = pixelY[thisIndex];
                            double nextPixelY = pixelY[nextIndex];
                            // some temporary code in case we have invalid data...
                            if (thisPixelY < 0 || thisPixelY > 2500)
                                thisPixelY = 0;
                            if (nextPixelY < 0 || nextPixelY > 2500)
                                nextPixelY = 0;
                            // Step mode draws a horizontal segment at the current height to the
                            // next x, then a vertical segment to the next height.
                            if (StepMode)
                            {
                                g.DrawLine(xyPen, pixelX[thisIndex], thisPixelY,
                                           pixelX[nextIndex], thisPixelY);
                                g.DrawLine(xyPen, pixelX[nextIndex], thisPixelY,
                                           pixelX[nextIndex], nextPixelY);
                            }
                            else
                                g.DrawLine(xyPen, pixelX[thisIndex], pixelY[thisIndex],
                                           pixelX[nextIndex], pixelY[nextIndex]);
                        }
                    }

                    // Draw the point markers, one at each point.
                    for (int k = 0; k < pointsToDrawInCode.Count; k++)
                    {
                        int pointIndex = pointsToDrawInCode[k];
                        double thisPixelY = pixelY[pointIndex];
                        PutPointMarker(g, xyPen, pixelX[pointIndex], thisPixelY);
                    }
                    // Only the pens made above are disposed; the stock Pens.LightGray used for the
                    // grid is shared and is not touched.
                    foreach (Pen p in pen) p.Dispose();
                }
            }
        }
        /// <summary>
        /// Screen counterpart of RenderToXGraphics. It clears the graph area and clips all drawing
        /// to the graph rectangle, and it truncates pixel coordinates to integers. It has no step
        /// mode and no out-of-range replacement.
        /// </summary>
        public void RenderToGraphics(Graphics g, int titleFontSize, int labelFontSize)
        {
            using (Font titleFont = new Font("Arial", titleFontSize, FontStyle.Bold))
            {
                using (Font labelFont = new Font("Arial", labelFontSize))
                {
                    DrawTitle(titleFont, g);

                    ClearGraphArea(g);

                    // Same guard as the PDF path. A nonzero range in both columns implies at least
                    // two rows, so row 0 below exists.
                    if (xyData == null || seriesInfo[0].yRange() == 0 || seriesInfo[1].yRange() == 0)
                        return;

                    double x0 = LeftXValue();
                    double x1 = RightXValue();

                    // prepare labelstart and labelend as well as yunits
                    double ymin = seriesInfo[1].labelstart;
                    double ymax = seriesInfo[1].labelend;
                    double yunits = seriesInfo[1].yunits;

                    DoXAxisLabeling(g, labelFont);
                    DoYAxisLabeling(g, labelFont, ymin, ymax, yunits);

                    // clip drawing in case the current limits are unusually small
                    Rectangle refRectangle = new Rectangle(GraphRectangle.Left + 1, GraphRectangle.Top + 1,
                                         GraphRectangle.Width, GraphRectangle.Height);
                    // Clipping is set before the grid and series are drawn, so lines that extend
                    // past the bounds are cut at the edge of the graph.
                    using (Region clippingRegion = new Region(refRectangle))
                    {
                        g.Clip = clippingRegion;

                        // "vertical" grid for horizontal axis
                        for (double x = seriesInfo[0].labelstart; x <= seriesInfo[0].labelend; x += seriesInfo[0].yunits)
                        {
                            float gridX = MaptoXPosition(x);
                            if (gridX >= refRectangle.Left && gridX <= refRectangle.Right)
                                g.DrawLine(Pens.LightGray,
                                    gridX, GraphRectangle.Top,
                                    gridX, GraphRectangle.Bottom);
                        }

                        // "horizontal" grid for amplitude axis (traditional mode)
                        for (double y = seriesInfo[1].labelstart; y <= seriesInfo[1].labelend; y += seriesInfo[1].yunits)
                        {
                            float gridY = MaptoYPosition(y);
                            if (gridY >= refRectangle.Top && gridY <= refRectangle.Bottom)
                                g.DrawLine(Pens.LightGray,
                                    GraphRectangle.Left, gridY,
                                    GraphRectangle.Right, gridY);
                        }

                        DrawGraphFrame(g);

                        // Stock pens are shared system objects, so this path does not dispose
                        // them.
                        Pen[] pen = new Pen[5];
                        pen[0] = Pens.Blue;
                        pen[1] = Pens.Red;
                        pen[2] = Pens.Green;
                        pen[3] = Pens.Black;
                        pen[4] = Pens.LightGray;

                        Pen xyPen = pen[0];

                        int start = 0;
                        int end = xyData.RowCount;
                        int size = end - start;
                        double[] pixelX = new double[size];
                        double[] pixelY = new double[size];

                        // To make things faster, draw in vertical lines as needed, reducing
                        // the amount of fluff going into the pdf file.
                        List<int> pointsToDrawInCode = new List<int>(2000);

                        // Do horizontal mapping first.
                        for (int k = start; k < end; k++)
                            pixelX[k - start] = (xyData[k, 0] - x0) / (x1 - x0) * GraphRectangle.Width
                                              + GraphRectangle.Left;

                        // Prepare minimum and maximum values for the current X point and interval.
                        double currentX = pixelX[0];
                        // Same decimation as the PDF path. Consecutive rows with an exactly equal
                        // mapped x keep only their lowest-y and highest-y rows, minimum first.
                        double currentMinY = xyData[0, 1];
                        double currentMaxY = currentMinY;
                        // Indices of the minimum and maximum y values in the current interval.
                        int currentMinYIndex = start, currentMaxYIndex = start;

                        pixelY[0] = -(currentMinY - ymin) / (ymax - ymin) * GraphRectangle.Height
                                              + GraphRectangle.Bottom;
                        for (int k = start + 1; k < end; k++)
                        {
                            // map this point
                            double thisVert = xyData[k, 1];
                            pixelY[k - start] = -(thisVert - ymin) / (ymax - ymin) * GraphRectangle.Height
                                                + GraphRectangle.Bottom;
                            // if we've gone to another interval
                            if (pixelX[k - start] != currentX)
                            {
                                // store the point to draw
                                pointsToDrawInCode.Add(currentMinYIndex - start);
                                if (currentMaxYIndex != currentMinYIndex)
                                    pointsToDrawInCode.Add(currentMaxYIndex - start);

                                // prepare variables for next interval
                                currentMinYIndex = currentMaxYIndex = k;
                                currentX = pixelX[k - start];
                                currentMinY = thisVert;
                                currentMaxY = thisVert;

                            }
                            else  // same interval, update the y min and max as appropriate
                            {
                                if (thisVert > currentMaxY)
                                {
                                    currentMaxY = thisVert;
                                    currentMaxYIndex = k;
                                }
                                if (thisVert < currentMinY)
                                {
                                    currentMinY = thisVert;
                                    currentMinYIndex = k;
                                }

                            }
                        }
                        // finished with the last point and interval, store the variables...
                        pointsToDrawInCode.Add(currentMinYIndex);
                        if (currentMaxYIndex != currentMinYIndex - start)
                            pointsToDrawInCode.Add(currentMaxYIndex - start);


                        // Coordinates are truncated toward zero on the cast to int, so points less
                        // than one pixel apart can share a pixel even when they are in different
                        // groups.
                        if (lineMode)
                        {
                            for (int k = 0; k < pointsToDrawInCode.Count - 1; k++)
                            {
                                int thisIndex = pointsToDrawInCode[k];
                                int nextIndex = pointsToDrawInCode[k + 1];
                                g.DrawLine(xyPen, (int)pixelX[thisIndex], (int)pixelY[thisIndex],
                                           (int)pixelX[nextIndex], (int)pixelY[nextIndex]);
                            }
                        }

                        // Draw the point markers, one at each point.
                        for (int k = 0; k < pointsToDrawInCode.Count; k++)
                        {
                            int pointIndex = pointsToDrawInCode[k];
                            double thisPixelY = pixelY[pointIndex];
                            PutPointMarker(g, xyPen, (int)pixelX[pointIndex], (int)thisPixelY);

                        }
                    }
                }
            }
        }
        /// <summary>
        /// Read only by the PDF renderer; setting it does not trigger a repaint.
        /// </summary>
        public bool StepMode
        {
            get
            {
                return stepMode;
            }
            set
            {
                stepMode = value;
            }
        }

        /// <summary>
        /// Read during x labelling, where it makes labels offsets from the left bound; setting it
        /// does not trigger a repaint.
        /// </summary>
        public bool TimeIsRelative
        {
            get
            {
                return timeIsRelative;
            }
            set
            {
                timeIsRelative = value;
            }
        }

        public bool ExtendRight
        {
            get
            {
                return extendRight;
            }
            set
            {
                extendRight = value;
            }
        }

        /// <summary>
        /// Setting either axis caption repaints at once, even when the value is unchanged.
        /// </summary>
        public string XAxisLabel
        {
            get
            {
                return xAxisLabel;
            }
            set
            {
                xAxisLabel = value;
                this.Refresh();
            }
        }
        public string YAxisLabel
        {
            get
            {
                return yAxisLabel;
            }
            set
            {
                yAxisLabel = value;
                this.Refresh();
            }
        }
        /// <summary>
        /// Repaints only when the value actually changes.
        /// </summary>
        public bool TimeMode
        {
            get
            {
                return timeMode;
            }
            set
            {
                if (timeMode != value)
                {
                    timeMode = value;
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// Zero or a negative value hides the point markers; every assignment repaints.
        /// </summary>
        public int MarkerSize
        {
            get
            {
                return markerSize;
            }
            set
            {
                markerSize = value;
                this.Refresh();
            }
        }
        /// <summary>
        /// Switches y labels between fixed-point and whole'fraction text, and repaints only on a
        /// real change.
        /// </summary>
        public bool TickMode
        {
            get
            {
                return tickMode;
            }
            set
            {
                if (tickMode != value)
                {
                    tickMode = value;
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// The multiplier applied to the fractional part of y in tick mode. It starts at 0, so tick
        /// labels show a zero fraction until this is set.
        /// </summary>
        public int TickResolution
        {
            get
            {
                return tickResolution;
            }
            set
            {
                if (tickResolution != value)
                {
                    tickResolution = value;
                    this.Refresh();
                }
            }
        }
        /// <summary>
        /// The axis extents come from the rounded label bounds in seriesInfo, so they are only
        /// available after SetMatrix has run ScanData.
        /// </summary>
        protected override double LeftXValue()
        {
            return seriesInfo[0].labelstart;
        }

        protected override double RightXValue()
        {
            return seriesInfo[0].labelend;
        }

        protected override double MinYValue()
        {
            return seriesInfo[1].labelstart;
        }

        protected override double MaxYValue()
        {
            return seriesInfo[1].labelend;
        }

        /// <summary>
        /// The partition is rebuilt from the full control size on every paint, so the layout
        /// follows resizing before rendering.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            Graphics g = pe.Graphics;
            CreatePartition(new Rectangle(0, 0, this.Size.Width, this.Size.Height));
            RenderToGraphics(g, TitleFontSize, LabelFontSize);
        }

        // Draws a rubber band while dragging the mouse in the panel.
        private void DrawReversibleRectangle(Point p1, Point p2)
        {
            Rectangle rect = new Rectangle();
            p1 = this.PointToScreen(p1);
            p2 = this.PointToScreen(p2);
            if (p1.X < p2.X)
            {
                rect.X = p1.X;
                rect.Width = p2.X - p1.X;
            }
            else
            {
                rect.X = p2.X;
                rect.Width = p1.X - p2.X;
            }

            if (p1.Y < p2.Y)
            {
                rect.Y = p1.Y;
                rect.Height = p2.Y - p1.Y;
            }
            else
            {
                rect.Y = p2.Y;
                rect.Height = p1.Y - p2.Y;
            }
            // The frame is drawn in screen coordinates, hence the PointToScreen calls and the
            // normalised rectangle above. Drawing the same frame a second time restores the pixels
            // underneath, which is how the mouse handlers erase it.
            ControlPaint.DrawReversibleFrame(rect, Color.Black, FrameStyle.Dashed);
        }

        /// <summary>
        /// Only the left button starts a drag. Any frame still on screen is forgotten by resetting
        /// frameDrawn.
        /// </summary>
        private void PlotBox_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;
            anchored = true;
            anchor = new Point(e.X, e.Y);
            frameDrawn = false;
        }

        private void PlotBox_MouseMove(object sender, MouseEventArgs e)
        {
            Point p = new Point(e.X, e.Y);
            // Nothing is redrawn if the pointer has not moved since the last frame, which also
            // avoids erasing and redrawing the same frame.
            if (p != newCorner)
            {
                if (anchored)
                {
                    // The old frame is erased before the new one is drawn, so at most one frame is
                    // visible at a time.
                    if (frameDrawn)
                        DrawReversibleRectangle(anchor, newCorner);
                    newCorner = p;
                    DrawReversibleRectangle(anchor, newCorner);
                    frameDrawn = true;
                }
            }
        }

        private void PlotBox_MouseUp(object sender, MouseEventArgs e)
        {
            if (!anchored)
                return;
            final = new Point(e.X, e.Y);
            anchored = false;
            // The frame on screen is erased before the event is raised, so handlers that repaint
            // see a clean control.
            if (frameDrawn)
            {
                DrawReversibleRectangle(anchor, newCorner);
                frameDrawn = false;
            }
            // A click without movement raises no event; any other drag reports both corners in
            // press-then-release order, with no swapping.
            if (final != anchor)
            {
                double x1 = XValueToPixel(anchor.X);
                double y1 = YValueToPixel(anchor.Y);
                double x2 = XValueToPixel(final.X);
                double y2 = YValueToPixel(final.Y);
                RegionSelectArgs rsa = new RegionSelectArgs();
                rsa.x1 = x1;
                rsa.y1 = y1;
                rsa.x2 = x2;
                rsa.y2 = y2;
                OnRegionSelectEvent(rsa);
            }
        }

        /// <summary>
        /// Disposes the designer container only when called from Dispose(), then lets the base
        /// class release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // XYPlotBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "XYPlotBox";
            this.Size = new System.Drawing.Size(280, 261);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PlotBox_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.PlotBox_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PlotBox_MouseUp);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
