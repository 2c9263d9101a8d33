using System.Drawing;

namespace ExtraControlLibrary
{
    /// <summary>
    /// Something drawn over the series of a TSPlotBox, placed by its data coordinates
    /// </summary>
    public abstract class PlotBoxExtra
    {
        /// <summary>
        /// Draw the extra
        /// </summary>
        /// <param name="pb">TSPlotBox whose mapping places it</param>
        /// <param name="g">graphics context</param>
        public abstract void Render(TSPlotBox pb, Graphics g);
    }
}
