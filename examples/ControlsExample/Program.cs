using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Examples;
using ExtraControlLibrary;
using ExtraControlLibrary.Forms;
using MathNet.Numerics.LinearAlgebra;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using TorteDex.ModelFramework.Data;

namespace ControlsExample
{
    /// <summary>
    /// Shows the control library's charts fed from one series: its daily changes as bars, each
    /// value against the one before on the XY plot, the series with one extra of each kind, and
    /// a list of its figures. With --pdf FILE it writes the bar and XY charts to a PDF instead.
    /// </summary>
    public class ChartsForm : Form
    {
        private readonly BarPlotBox bars = new BarPlotBox { Dock = DockStyle.Fill, Title = "Daily changes" };
        private readonly XYPlotBox lagPlot = new XYPlotBox { Dock = DockStyle.Fill, Title = "Value against previous value" };
        private readonly TSPlotBox seriesPlot = new TSPlotBox { Dock = DockStyle.Fill };
        private readonly TextLister figures = new TextLister { Dock = DockStyle.Fill };

        public ChartsForm(TimeSeries series)
        {
            Text = "Controls example";
            ClientSize = new Size(900, 640);
            int changes = Math.Min(series.Count - 1, 30);
            Matrix barData = new Matrix(changes, 3);
            for (int i = 0; i < changes; i++)
            {
                barData[i, 0] = i + 1;
                barData[i, 1] = series[i + 1] - series[i];
                barData[i, 2] = 0.8;
            }
            bars.SetBars(barData);

            Matrix lagData = new Matrix(series.Count - 1, 2);
            double min = series[0], max = series[0];
            int minAt = 0, maxAt = 0;
            for (int i = 1; i < series.Count; i++)
            {
                lagData[i - 1, 0] = series[i - 1];
                lagData[i - 1, 1] = series[i];
                if (series[i] < min) { min = series[i]; minAt = i; }
                if (series[i] > max) { max = series[i]; maxAt = i; }
            }
            lagPlot.SetMatrix(lagData);
            lagPlot.RegionSelectEvent += (sender, e) =>
                Text = string.Format("Region x {0:0.00} to {1:0.00}, y {2:0.00} to {3:0.00}", e.x1, e.x2, e.y1, e.y2);

            double mean = series.SampleMean();
            seriesPlot.Title = series.Title;
            seriesPlot.AddSeries(series);
            seriesPlot.AddExtra(new PlotBoxTimeBand(series.TimeStamp(series.Count / 10), series.TimeStamp(series.Count / 5)));
            seriesPlot.AddExtra(new ColoredCircle(series.TimeStamp(maxAt).Ticks, max, 0.5, Color.Red));
            seriesPlot.AddExtra(new PlotBoxRectangle(series.TimeStamp(minAt).Ticks, min, 8, 8, Brushes.DarkGreen));
            seriesPlot.AddExtra(new PlotBoxText(series.TimeStamp(series.Count / 2).Ticks, mean, "mean", SystemFonts.DefaultFont, Brushes.Black));

            figures.StringList = new List<string>
            {
                "Series: " + series.Title,
                "Points: " + series.Count,
                string.Format("From {0:yyyy-MM-dd} to {1:yyyy-MM-dd}", series.TimeStamp(0), series.TimeStamp(series.Count - 1)),
                string.Format("Mean: {0:0.0000}", mean),
                string.Format("Std. dev.: {0:0.0000}", Math.Sqrt(series.SampleVariance())),
                string.Format("Minimum: {0:0.0000}", min),
                string.Format("Maximum: {0:0.0000}", max),
            };
            figures.SelectionEvent += (sender, e) =>
                Text = e.selectedIndex < 0 ? "No line selected" : "Selected: " + figures.StringList[e.selectedIndex];

            TableLayoutPanel grid = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 2 };
            grid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            grid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            grid.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
            grid.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
            grid.Controls.Add(bars, 0, 0);
            grid.Controls.Add(lagPlot, 1, 0);
            grid.Controls.Add(seriesPlot, 0, 1);
            grid.Controls.Add(figures, 1, 1);
            Controls.Add(grid);
        }

        /// <summary>
        /// Writes the bar chart and the XY chart onto two PDF pages.
        /// </summary>
        public void WritePdf(string path)
        {
            PdfDocument document = new PdfDocument();
            using (XGraphics g = XGraphics.FromPdfPage(document.AddPage()))
            {
                bars.CreatePartition(new Rectangle(20, 20, 560, 420));
                bars.RenderToXGraphics(g, 16, 8);
            }
            using (XGraphics g = XGraphics.FromPdfPage(document.AddPage()))
            {
                lagPlot.CreatePartition(new Rectangle(20, 20, 560, 420));
                lagPlot.RenderToXGraphics(g, 16, 8);
            }
            document.Save(path);
        }

        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            ChartsForm form = new ChartsForm(SampleCsv.Read(args[0]));
            if (args.Length > 2 && args[1] == "--pdf")
                form.WritePdf(args[2]);
            else
                Application.Run(form);
        }
    }
}
