using System;
using System.Linq;
using System.Drawing;

namespace ExtraControlLibrary
{
    /// <summary>
    /// Vertical bar, indicating a period of time
    /// </summary>
    public class PlotBoxTimeBand : PlotBoxExtra
    {
        /// <summary>
        /// Both ends are x values in chart units. Only the x position is stored, because the band
        /// always spans the full graph height.
        /// </summary>
        double x0;
        double x1;
        Color backgroundcolor;

        /// <summary>
        /// Define a time band region;  create from DateTime object, values converted to ticks
        /// <param name="t0">Starting time</param>
        /// <param name="t1">Ending time</param>
        /// <param name="background">Color of band</param>
        /// </summary>
        public PlotBoxTimeBand(DateTime t0, DateTime t1, Color background)
        {
            // These tick values line up with the chart only when its x axis is plotted in DateTime
            // ticks.
            x0 = t0.Ticks; // Put of in ticks
            x1 = t1.Ticks;
            backgroundcolor = background;
        }

        /// <summary>
        /// Define a time band region with default color; create from DateTime object, values converted to ticks
        /// <param name="t0">Starting time</param>
        /// <param name="t1">Ending time</param>
        /// </summary>
        public PlotBoxTimeBand(DateTime t0, DateTime t1)
        {
            x0 = t0.Ticks; // Put of in ticks
            x1 = t1.Ticks;
            // Pink is the default colour whenever none is given.
            backgroundcolor = Color.Pink;
        }

        /// <summary>
        /// define a time band region
        /// <param name="x00">Starting x value</param>
        /// <param name="x01">Ending x value</param>
        /// <param name="background">Color of band</param>
        /// </summary>
        public PlotBoxTimeBand(double x00, double x01, Color background)
        {
            x0 = x00;
            x1 = x01;
            backgroundcolor = background;
        }

        /// <summary>
        /// define a time band region with default color
        /// <param name="x00">Starting x value</param>
        /// <param name="x01">Ending x value</param>
        /// </summary>
        public PlotBoxTimeBand(double x00, double x01)
        {
            x0 = x00;
            x1 = x01;
            backgroundcolor = Color.Pink;
        }

        /// <summary>
        /// Draw a vertical bar region
        /// </summary>
        /// <param name="pb">plot box in which to draw the band</param>
        /// <param name="g">graphics context</param>
        public override void Render(TSPlotBox pb, Graphics g)
        {
            int pixelX0 = pb.MaptoXPixel(x0);
            int pixelX1 = pb.MaptoXPixel(x1);
            // The band is vertical, so it spans the whole graph rectangle regardless of any y
            // data.
            Rectangle r = pb.GraphRectangle;
            int pixelYTop = r.Top;
            int pixelYBottom = r.Bottom;
            using (Pen pen = new Pen(backgroundcolor))
            using (Brush brush = new SolidBrush(backgroundcolor))
            {
                // The top is inset by 1 and the height reduced by 2 so the band sits inside the
                // graph frame. For example, top 10 and bottom 210 give y 11 and height 198.
                g.DrawRectangle(pen, pixelX0, pixelYTop + 1, pixelX1 - pixelX0, (pixelYBottom - pixelYTop) - 2);
                // The outline and the fill use the same colour, so the band reads as one solid
                // block.
                g.FillRectangle(brush, pixelX0, pixelYTop + 1, pixelX1 - pixelX0, (pixelYBottom - pixelYTop) - 2);
            }
        }
    }
}
