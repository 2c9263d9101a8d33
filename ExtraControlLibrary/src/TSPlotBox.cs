using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TorteDex.ModelFramework.Data;

namespace ExtraControlLibrary
{
    /// <summary>
    /// Plots time series as lines, x being the time stamp's ticks, with extras drawn over them.
    /// </summary>
    public class TSPlotBox : BasePlot
    {
        private readonly List<TimeSeries> series = new List<TimeSeries>();
        private readonly List<SeriesInfo> seriesInfo = new List<SeriesInfo>();
        private readonly List<PlotBoxExtra> extras = new List<PlotBoxExtra>();
        private static readonly Pen[] seriesPens = { Pens.Blue, Pens.Red, Pens.Green, Pens.Black };

        public void AddSeries(TimeSeries ts)
        {
            SeriesInfo info = new SeriesInfo();
            for (int i = 0; i < ts.Count; i++)
                info.Register(ts.TimeStamp(i).Ticks, ts[i]);
            info.ComputeUnits();
            series.Add(ts);
            seriesInfo.Add(info);
        }

        public void AddExtra(PlotBoxExtra extra)
        {
            extras.Add(extra);
        }

        protected override int NumSeries()
        {
            return series.Count;
        }

        protected override SeriesInfo GetSeriesInfo(int idx)
        {
            return seriesInfo[idx];
        }

        /// <summary>
        /// The mapping spans the edges of every series.
        /// </summary>
        protected override double LeftXValue()
        {
            return seriesInfo.Min(s => s.xinfo.EdgeMin);
        }

        protected override double RightXValue()
        {
            return seriesInfo.Max(s => s.xinfo.EdgeMax);
        }

        protected override double MinYValue()
        {
            return seriesInfo.Min(s => s.yinfo.EdgeMin);
        }

        protected override double MaxYValue()
        {
            return seriesInfo.Max(s => s.yinfo.EdgeMax);
        }

        public override void RenderToGraphics(Graphics g, int titleFontSize, int labelFontSize)
        {
            using (Font titleFont = new Font("Arial", titleFontSize, FontStyle.Bold))
            using (Font labelFont = new Font("Arial", labelFontSize))
            {
                if (Title != null) DrawTitle(titleFont, g);
                ClearGraphArea(g);
                DrawGraphFrame(g);

                if (NumSeries() == 0) return;

                // Dates on the x axis, at a time-mode spacing
                double left = LeftXValue(), right = RightXValue();
                double xunits = GetNiceUnitForRange(left, right, 1, true);
                string dateFormat = xunits < TimeSpan.TicksPerDay ? "HH:mm" : "yyyy-MM-dd";
                List<double> tickXValues = new List<double>();
                List<string> tickXLabels = new List<string>();
                for (double x = Math.Ceiling(left / xunits) * xunits; x <= right; x += xunits)
                {
                    tickXValues.Add(x);
                    tickXLabels.Add(new DateTime((long)x).ToString(dateFormat));
                }
                DrawAllXLabels(g, labelFont, tickXValues, tickXLabels, null);

                double bottom = MinYValue(), top = MaxYValue();
                double yunits = GetNiceUnitForRange(bottom, top, 1, false);
                List<double> tickYValues = new List<double>();
                List<string> tickYLabels = new List<string>();
                for (double y = Math.Ceiling(bottom / yunits) * yunits; y <= top; y += yunits)
                {
                    tickYValues.Add(y);
                    tickYLabels.Add(String.Format("{0:0.##}", y));
                }
                DrawAllYLabels(g, labelFont, tickYValues, tickYLabels, null, bottom, top);

                for (int s = 0; s < series.Count; s++)
                {
                    TimeSeries ts = series[s];
                    if (ts.Count < 2) continue;
                    PointF[] points = new PointF[ts.Count];
                    for (int i = 0; i < ts.Count; i++)
                        points[i] = new PointF(MaptoXPosition(ts.TimeStamp(i).Ticks), MaptoYPosition(ts[i]));
                    g.DrawLines(seriesPens[s % seriesPens.Length], points);
                }

                foreach (PlotBoxExtra extra in extras)
                    extra.Render(this, g);
            }
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            Graphics g = pe.Graphics;
            CreatePartition(new Rectangle(0, 0, Size.Width, Size.Height));
            int maxTitleHeight = (int)Math.Round(TitleRectangle.Height / 3.0);
            int maxLabelHeight = (int)Math.Round(GraphRectangle.Height / 12.0);
            int maxYLabelHeight = (int)Math.Round(GraphRectangle.Height / 30.0);
            int maxFontHeight = Math.Min(maxLabelHeight, maxYLabelHeight);
            RenderToGraphics(g, maxTitleHeight, maxFontHeight);
        }
    }
}
