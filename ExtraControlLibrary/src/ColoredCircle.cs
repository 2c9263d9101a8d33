using System;
using System.Drawing;

namespace ExtraControlLibrary
{
    /// <summary>
    /// A circle larger than a basic point, but with a rim color
    /// </summary>
    public class ColoredCircle : PlotBoxExtra
    {
        double x0;
        double y0;
        double radius;
        Color rimColor;
        /// <summary>
        /// Create circle marker
        /// </summary>
        /// <param name="x">x value in units</param>
        /// <param name="y">y value in units</param>
        /// <param name="radius">size of radius in units</param>
        /// <param name="rimColor">Color of perimeter</param>
        public ColoredCircle(double x, double y, double radius, Color rimColor)
        {
            x0 = x;
            y0 = y;
            this.radius = radius;
            this.rimColor = rimColor;
        }

        /// <summary>
        /// Render circle marker 
        /// </summary>
        /// <param name="pb">TSPlotBox</param>
        /// <param name="g"></param>
        public override void Render(TSPlotBox pb, Graphics g)
        {
            // The pixel size comes from the y-axis scale only, so the circle stays round even when
            // the x and y scales differ.
            int pixelX = pb.MaptoXPixel(x0);
            int pixelY = pb.MaptoYPixel(y0);
            int pixelY1 = pb.MaptoYPixel(y0 + radius);
            // Abs is needed because pixel y can fall as the data value rises. For example, if y0
            // maps to 150 and y0+radius maps to 130, this gives 40.
            int diameter = 2 * Math.Abs(pixelY1 - pixelY);
            // Integer halving centres the ellipse on the point. An odd size loses a pixel on the
            // left and top.
            int halfdiameter = diameter / 2;
            using (Pen pen = new Pen(rimColor))
            g.DrawEllipse(pen, pixelX-halfdiameter, pixelY-halfdiameter, diameter, diameter);
        }
    }
}
