using System.Drawing;

namespace ExtraControlLibrary
{
    /// <summary>
    /// Define a rectangle
    /// </summary>
    public class PlotBoxRectangle : PlotBoxExtra
    {
        double x0;
        double y0;
        /// <summary>
        /// Width and height are fixed in pixels, so the rectangle keeps its size when the chart is
        /// zoomed or resized.
        /// </summary>
        int pixelWidth;
        int pixelHeight;
        /// <summary>
        /// The brush is held as given and never disposed here. The caller must keep it alive for as
        /// long as the shape renders.
        /// </summary>
        Brush interior;

        /// <summary>
        /// Create rectangle.  Note that x0 and y0 define the center
        /// </summary>
        /// <param name="x">x value of center, in units</param>
        /// <param name="y">y value of center, in units</param>
        /// <param name="pixelWidth">width in pixels, since this is usually defined in physical size and not data size</param>
        /// <param name="pixelHeight">height in pixels</param>
        /// <param name="interior">interior filling brush</param>
        public PlotBoxRectangle(double x, double y, int pixelWidth, int pixelHeight, Brush interior)
        {
            x0 = x;
            y0 = y;
            this.pixelWidth = pixelWidth;
            this.pixelHeight = pixelHeight;
            this.interior = interior;
        }

        /// <summary>
        /// Render rectangle
        /// </summary>
        /// <param name="pb">TSPlotBox</param>
        /// <param name="g"></param>
        public override void Render(TSPlotBox pb, Graphics g)
        {
            int pixelX = pb.MaptoXPixel(x0);
            int pixelY = pb.MaptoYPixel(y0);
            // The filled area is one pixel wider and taller than requested. For example, a width
            // of 5 at pixel 100 starts at 98 and spans 6 pixels.
            Rectangle rect = new Rectangle(pixelX - pixelWidth / 2, pixelY - pixelHeight / 2, pixelWidth + 1, pixelHeight + 1);
            g.FillRectangle(interior, rect);
        }
    }
}
