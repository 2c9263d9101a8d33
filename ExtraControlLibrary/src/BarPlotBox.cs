/*
 * Draws a bar chart from a matrix whose rows each hold a bar's centre x, signed height and width,
 * either to a Windows Forms Graphics or a PdfSharp XGraphics. SetBars stores the matrix and runs
 * ScanForLimits, which fills the shared extent and unit fields. The axis-range overrides read
 * those fields to pad the plot by one unit on each side, and the label methods read them to place
 * ticks. OnPaint builds the partition, sizes fonts from its rectangles and calls RenderToGraphics.
 * Until SetBars has been called, both render methods draw only the title and frame.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TorteDex;
using MathNet.Numerics.LinearAlgebra;

namespace ExtraControlLibrary {
    public class BarPlotBox : PartitionedBlankGraph {
        /// <summary>
        /// Column 0 is the bar's centre x, column 1 its signed height from zero and column 2 its
        /// full width; ScanForLimits and both render loops read all three columns.
        /// </summary>
        protected Matrix bars;
        protected Vector mins;
        protected Vector maxes;
        /// <summary>
        /// Tick spacing along each axis, from GetNiceUnitForRange; also the padding that the
        /// axis-range overrides add beyond the label extents.
        /// </summary>
        protected double xunits, yunits;
        /// <summary>
        /// Label extents snapped outward to whole multiples of the units, so the first and last
        /// ticks fall on them.
        /// </summary>
        protected double topY, bottomY;
        protected double leftX, rightX;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.SuspendLayout();
            // 
            // BarPlotBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "BarPlotBox";
            this.Size = new System.Drawing.Size(478, 329);
            this.ResumeLayout(false);

        }

        #endregion
        private System.ComponentModel.IContainer components = null;
        public BarPlotBox() {
            InitializeComponent();
            TitleVerticalProportion = 0.1;
        }

        /// <summary>
        /// Starting mins and maxes at zero keeps zero inside both ranges. For example, heights
        /// between 3 and 7 still give a y range of 0 to 7, and centres between 100 and 110 give an
        /// x range starting at 0. If GetNiceUnitForRange returned 2 for x range 0 to 7.3, leftX =
        /// floor(0/2)*2 = 0 and rightX = ceil(7.3/2)*2 = 8. Requires bars to be set and to have at
        /// least three columns.
        /// </summary>
        protected void ScanForLimits() {
            mins = new Vector(3);
            maxes = new Vector(3);
            for (int j = 0; j < 3; j++) {
                mins[j] = 0;
                maxes[j] = 0;
            }
            for (int i = 0; i < bars.RowCount; i++) {
                for (int j = 0; j < 3; j++) {
                    if (bars[i, j] > maxes[j]) maxes[j] = bars[i, j];
                    if (bars[i, j] < mins[j]) mins[j] = bars[i, j];
                }
            }
            xunits = PartitionedBlankGraph.GetNiceUnitForRange(mins[0], maxes[0], 1.0, false);
            yunits = PartitionedBlankGraph.GetNiceUnitForRange(mins[1], maxes[1], 1.0, false);
            leftX = Math.Floor(mins[0] / xunits) * xunits;
            rightX = Math.Ceiling(maxes[0] / xunits) * xunits;
            bottomY = Math.Floor(mins[1] / yunits) * yunits;
            topY = Math.Ceiling(maxes[1] / yunits) * yunits;
        }

        /// <summary>
        /// The limits are only recomputed here, so changing the matrix in place afterwards leaves
        /// the extents describing the old values.
        /// </summary>
        public virtual void SetBars(Matrix bars) {
            this.bars = bars;
            ScanForLimits();
        }


        /// <summary>
        /// These four give where tick labels start and stop, as opposed to the padded axis range
        /// returned by the overrides below.
        /// </summary>
        protected double LabelMinYValue() {
            return bottomY;
        }
        protected double LabelMaxYValue() {
            return topY;
        }
        protected double LabelMinXValue() {
            return leftX;
        }
        protected double LabelMaxXValue() {
            return rightX;
        }

        /// <summary>
        /// Each override extends the plotted range one unit past the label extents. With bottomY 0
        /// and yunits 2 the axis starts at -2, so bars at the extremes do not touch the frame.
        /// </summary>
        protected override double MinYValue() {
            return bottomY-yunits;
        }
        protected override double MaxYValue() {
            return topY+yunits;
        }
        protected override double LeftXValue() {
            return leftX-xunits;
        }
        protected override double RightXValue() {
            return rightX+xunits;
        }

        /// <summary>
        /// Hook for subclasses to draw over the gridlines and under the bars. It takes object
        /// because it receives either a Graphics or an XGraphics.
        /// </summary>
        protected virtual void AfterLabelsBeforeBars(object graphicsObject) {
            
        }
        
        /// <summary>
        /// Fonts use GraphicsUnit.World so their sizes are in drawing units. Bars are outlined
        /// without fill, and positions use the floating-point mapping rather than whole pixels.
        /// </summary>
        public void RenderToXGraphics(PdfSharp.Drawing.XGraphics g, int titleFontSize, int labelFontSize) {
            using (Font titleFont = new System.Drawing.Font("Arial", titleFontSize, FontStyle.Bold, GraphicsUnit.World))
            using (Font labelFont = new System.Drawing.Font("Arial", labelFontSize, GraphicsUnit.World)) {

                if (Title != null) DrawTitle(titleFont, g);
                DrawGraphFrame(g);

                // With no bars or an empty matrix, only the title and frame appear.
                if (bars == null) return;
                if (bars.RowCount < 1) return;

                // Draw X Labels
                List<double> tickXValues = new List<double>(100);
                List<string> tickXLabels = new List<string>(100);
                // Ticks run from leftX to rightX inclusive in steps of xunits, for example 0, 2,
                // 4, 6, 8. Each gets a gridline across the frame, kept one pixel inside its edges.
                for (double x = LabelMinXValue(); x <= LabelMaxXValue(); x += xunits) {
                    tickXValues.Add(x);
                    tickXLabels.Add(String.Format("{0}", x));
                }
                DrawAllXLabels(g, labelFont, tickXValues, tickXLabels, null);
                foreach (double x in tickXValues) {
                    int p=MaptoXPixel(x);
                    g.DrawLine(System.Drawing.Pens.LightGray, p, GraphRectangle.Top + 1, p, GraphRectangle.Bottom - 1);
                }
                // Draw Y Labels
                List<double> tickYValues = new List<double>(100);
                List<string> tickYLabels = new List<string>(100);
                for (double y = LabelMinYValue(); y <= LabelMaxYValue(); y += yunits) {
                    tickYValues.Add(y);
                    // Y labels always show two decimals, while x labels use the default number
                    // format.
                    tickYLabels.Add(String.Format("{0:0.00}", y));
                }
                DrawAllYLabels(g, labelFont, tickYValues, tickYLabels, null, MinYValue(), MaxYValue());
                foreach (double y in tickYValues) {
                    int p = MaptoYPixel(y);
                    g.DrawLine(System.Drawing.Pens.LightGray, GraphRectangle.Left + 1, p, GraphRectangle.Right - 1, p);
                }
                AfterLabelsBeforeBars(g);
                
                // Draw bars
                for (int i = 0; i < bars.RowCount; i++) {
                    // The bar spans its centre plus or minus half its width, so centre 5 and width
                    // 2 cover x from 4 to 6.
                    float x1 = MaptoXPosition(bars[i, 0] - (bars[i, 2] / 2.0));
                    float x2 = MaptoXPosition(bars[i, 0] + (bars[i, 2] / 2.0));
                    float y1 = MaptoYPosition(0.0);
                    float y2 = MaptoYPosition(bars[i, 1]);
                    PdfSharp.Drawing.XRect r;
                    // Screen y grows downward, so a positive bar maps its top above zero (y2 <
                    // y1). The rectangle is built from the smaller y so that its height is never
                    // negative.
                    if (y1 > y2) 
                        r = new PdfSharp.Drawing.XRect(x1, y2, x2 - x1 + 1, y1 - y2);
                    else 
                        r = new PdfSharp.Drawing.XRect(x1, y1, x2 - x1 + 1, y2 - y1);
                    g.DrawRectangle(System.Drawing.Pens.Black, r);
                }
                // The zero line is drawn after the bars so it stays visible across their bases.
                int x3 = GraphRectangle.Left, x4 = GraphRectangle.Right, y3 = MaptoYPixel(0.0);
                g.DrawLine(Pens.Gray, x3, y3, x4, y3);  // Horizontal x-axis
            }
        }

        /// <summary>
        /// Follows the same sequence as RenderToXGraphics but clears the graph area first, maps to
        /// whole pixels and fills each bar light blue before outlining it.
        /// </summary>
        public void RenderToGraphics(Graphics g, int titleFontSize, int labelFontSize) {
            using (Font titleFont = new System.Drawing.Font("Arial", titleFontSize, FontStyle.Bold))
            using (Font labelFont = new System.Drawing.Font("Arial", labelFontSize)) {

                if (Title != null) DrawTitle(titleFont, g);
                ClearGraphArea(g);
                DrawGraphFrame(g);

                if (bars == null) return;
                if (bars.RowCount < 1) return;

                // Draw X Labels
                List<double> tickXValues = new List<double>(100);
                List<string> tickXLabels = new List<string>(100);
                for (double x = LabelMinXValue(); x <= LabelMaxXValue(); x += xunits) {
                    tickXValues.Add(x);
                    tickXLabels.Add(String.Format("{0}", x));
                }
                DrawAllXLabels(g, labelFont, tickXValues, tickXLabels, null);
                foreach (double x in tickXValues) {
                    int p = MaptoXPixel(x);
                    g.DrawLine(System.Drawing.Pens.LightGray, p, GraphRectangle.Top + 1, p, GraphRectangle.Bottom - 1);
                }
                // Draw Y Labels
                List<double> tickYValues = new List<double>(100);
                List<string> tickYLabels = new List<string>(100);
                for (double y = LabelMinYValue(); y <= LabelMaxYValue(); y += yunits) {
                    tickYValues.Add(y);
                    tickYLabels.Add(String.Format("{0:0.00}", y));
                }
                DrawAllYLabels(g, labelFont, tickYValues, tickYLabels, null, MinYValue(), MaxYValue());
                foreach (double y in tickYValues) {
                    int p = MaptoYPixel(y);
                    g.DrawLine(System.Drawing.Pens.LightGray, GraphRectangle.Left + 1, p, GraphRectangle.Right - 1, p);
                }
                AfterLabelsBeforeBars(g);
                
                // Draw bars
                for (int i = 0; i < bars.RowCount; i++) {
                    int x1 = MaptoXPixel(bars[i, 0] - (bars[i, 2] / 2.0));
                    int x2 = MaptoXPixel(bars[i, 0] + (bars[i, 2] / 2.0));
                    int y1 = MaptoYPixel(0.0);
                    int y2 = MaptoYPixel(bars[i, 1]);
                    Rectangle r;
                    // Fill and outline share one rectangle, so the outline covers the fill's edge.
                    if (y1 > y2) // bar has positive height
                        r = new Rectangle(x1, y2, x2 - x1 + 1, y1 - y2);
                    else // bar has negative height
                        r = new Rectangle(x1, y1, x2 - x1 + 1, y2 - y1);
                    g.FillRectangle(Brushes.LightBlue, r);
                    g.DrawRectangle(System.Drawing.Pens.Black, r);
                }
                int x3 = GraphRectangle.Left, x4 = GraphRectangle.Right, y3 = MaptoYPixel(0.0);
                g.DrawLine(Pens.Gray, x3, y3, x4, y3);  // Horizontal x-axis
            }
        }
        protected override void OnPaint(PaintEventArgs pe) {
            Graphics g = pe.Graphics;
            // The partition is rebuilt from the current size on every paint, so a resize changes
            // the layout and the font sizes.
            CreatePartition(new Rectangle(0, 0, Size.Width, Size.Height));
            // The title font is a third of the title area's height. The label font is the smaller
            // of graph height/12 and graph height/30, which for a positive height is the /30
            // value: a 300-pixel graph gives 25 and 10, so 10 is used.
            int maxTitleHeight = (int)Math.Round(TitleRectangle.Height / 3.0);
            int maxLabelHeight = (int)Math.Round(GraphRectangle.Height / 12.0);
            int maxYLabelHeight = (int)Math.Round(GraphRectangle.Height / 30.0);
            int maxFontHeight = Math.Min(maxLabelHeight, maxYLabelHeight);
            RenderToGraphics(g, maxTitleHeight, maxFontHeight);
        }
    }
}
