using System;
using System.Drawing;

namespace ExtraControlLibrary
{
    /// <summary>
    /// A fixed text that appears on the output
    /// </summary>
    public class PlotBoxText : PlotBoxExtra
    {
        string text;
        double x;
        double y;
        /// <summary>
        /// The font and brush are held as given and never disposed here. The caller owns them.
        /// </summary>
        Font font;
        Brush brush;

        /// <summary>
        /// Create fixed text
        /// </summary>
        /// <param name="x">x value of center</param>
        /// <param name="y">y value of center</param>
        /// <param name="text">String</param>
        /// <param name="font">Font</param>
        /// <param name="brush">Brush</param>
        public PlotBoxText(double x, double y, string text, Font font, Brush brush)
        {
            this.text = text;
            this.x = x;
            this.y = y;
            this.font = font;
            this.brush = brush;
        }

        /// <summary>
        /// Render text
        /// </summary>
        /// <param name="pb">TSPlotBox</param>
        /// <param name="g"></param>
        public override void Render(TSPlotBox pb, Graphics g)
        {
            int pixelX = pb.MaptoXPixel(x);
            int pixelY = pb.MaptoYPixel(y);
            // what is the width of the text string
            Size sz = g.MeasureString(text, font).ToSize();
            // The measured size is subtracted so the text is centred on the point. For example,
            // 40x14 text at (100, 50) is drawn from (80, 43).
            g.DrawString(text, font, brush, pixelX - sz.Width / 2, pixelY - sz.Height / 2, StringFormat.GenericDefault);
        }
    }
}
