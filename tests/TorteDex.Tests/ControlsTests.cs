/*
 * Tests the chart and list controls in three ways: painting them to bitmaps and checking pixel
 * colours, driving their protected mouse handlers through small subclasses, and rendering them to
 * PDF pages whose first content stream is read back as text. Pixel checks find their points
 * through the controls' own mappings. PDF checks search that text for text and rectangle
 * operators.
 */
extern alias PdfCore;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ExtraControlLibrary;
using ExtraControlLibrary.Forms;
using MathNet.Numerics.LinearAlgebra;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using TorteDex.ModelFramework.Data;
using Xunit;
using PdfIO = PdfCore::PdfSharp.Pdf.IO;

namespace TorteDex.Tests
{
    public class ControlsTests
    {
        /// <summary>Exposes the graph's protected rules to the tests.</summary>
        class OpenGraph : PartitionedBlankGraph
        {
            public static double NiceUnit(double x1, double x2, bool timemode) { return GetNiceUnitForRange(x1, x2, 1, timemode); }
        }

        /// <summary>Raises the mouse events a user would.</summary>
        class MouseXYPlotBox : XYPlotBox
        {
            /// <summary>
            /// Sends a left single click's arguments to whichever protected handler the word names;
            /// any word other than down, move or up does nothing.
            /// </summary>
            public void Mouse(string what, int x, int y)
            {
                MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
                if (what == "down") OnMouseDown(e);
                if (what == "move") OnMouseMove(e);
                if (what == "up") OnMouseUp(e);
            }
        }

        class MouseTextLister : TextLister
        {
            public void MoveTo(int x, int y) { OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, x, y, 0)); }
            public void ClickAt(int x, int y) { OnMouseClick(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
        }

        /// <summary>
        /// Needs at least one row, and every row must be as long as the first, which sets the
        /// column count.
        /// </summary>
        static Matrix Rows(params double[][] rows)
        {
            Matrix m = new Matrix(rows.Length, rows[0].Length);
            for (int i = 0; i < rows.Length; i++)
                for (int j = 0; j < rows[i].Length; j++) m[i, j] = rows[i][j];
            return m;
        }

        /// <summary>
        /// Sizes the control to the bitmap before drawing, so its layout and the bitmap cover the
        /// same 400 by 300 area.
        /// </summary>
        static Bitmap Paint(Control control)
        {
            control.Size = new Size(400, 300);
            Bitmap bitmap = new Bitmap(400, 300);
            control.DrawToBitmap(bitmap, new Rectangle(0, 0, 400, 300));
            return bitmap;
        }

        /// <summary>
        /// Compares ARGB values because Color equality also compares names, so Color.LightBlue
        /// would not equal the same colour read back by GetPixel.
        /// </summary>
        static bool Is(Bitmap b, int x, int y, Color c)
        {
            return b.GetPixel(x, y).ToArgb() == c.ToArgb();
        }

        /// <summary>Renders onto a PDF page, saves it and reads the page's content back.</summary>
        static string PdfPageContent(Action<XGraphics> render)
        {
            PdfDocument document = new PdfDocument();
            using (XGraphics g = XGraphics.FromPdfPage(document.AddPage()))
                render(g);
            string path = Path.GetTempFileName();
            document.Save(path);
            PdfCore::PdfSharp.Pdf.PdfDocument read = PdfIO.PdfReader.Open(path, PdfIO.PdfDocumentOpenMode.Import);
            File.Delete(path);
            // Takes the first page's first content stream, decompressed and read as ASCII, so the
            // tests can search its operators and their string operands.
            return Encoding.ASCII.GetString(read.Pages[0].Contents.Elements.GetDictionary(0).Stream.UnfilteredValue);
        }

        /// <summary>
        /// Removing every occurrence shortens the text by count times the part's length, so three
        /// copies of the four-character rectangle operator remove 12 characters and give 3. The
        /// part must not be empty.
        /// </summary>
        static int Count(string text, string part)
        {
            return (text.Length - text.Replace(part, "").Length) / part.Length;
        }

        [Fact]
        public void BarPlotBoxPaintsBarsFromZero()
        {
            BarPlotBox bars = new BarPlotBox();
            bars.SetBars(Rows(new[] { 1.0, 3.0, 0.8 }, new[] { 2.0, -2.0, 0.8 }));
            Bitmap bitmap = Paint(bars);

            // The bar of value 3 must cover 1.5 but not −1, and the bar of −2 the reverse, so bars
            // run from zero toward their value.
            int x1 = bars.MaptoXPixel(1.0), x2 = bars.MaptoXPixel(2.0);
            Assert.True(Is(bitmap, x1, bars.MaptoYPixel(1.5), Color.LightBlue));
            Assert.False(Is(bitmap, x1, bars.MaptoYPixel(-1.0), Color.LightBlue));
            Assert.True(Is(bitmap, x2, bars.MaptoYPixel(-1.0), Color.LightBlue));
            Assert.False(Is(bitmap, x2, bars.MaptoYPixel(1.0), Color.LightBlue));

            // With every value positive, zero must still lie inside the graph and show as a gray
            // row near its left edge.
            bars.SetBars(Rows(new[] { 1.0, 3.0, 0.8 }, new[] { 2.0, 5.0, 0.8 }));
            bitmap = Paint(bars);
            int zero = bars.MaptoYPixel(0.0);
            Assert.InRange(zero, bars.GraphRectangle.Top, bars.GraphRectangle.Bottom);
            Assert.True(Is(bitmap, bars.GraphRectangle.Left + 3, zero, Color.Gray));
        }

        [Fact]
        public void ChartsDrawOntoPdfPages()
        {
            BarPlotBox bars = new BarPlotBox { Title = "Bar chart" };
            bars.SetBars(Rows(new[] { 1.0, 3.0, 0.8 }, new[] { 2.0, -2.0, 0.8 }, new[] { 3.0, 1.0, 0.8 }));
            bars.CreatePartition(new Rectangle(0, 0, 400, 300));
            string barPage = PdfPageContent(g => bars.RenderToXGraphics(g, 16, 8));
            Assert.Contains("(Bar chart) Tj", barPage);
            // Expects one rectangle more than the three bars; the XY chart below likewise gets one
            // more than its four points.
            Assert.Equal(1 + 3, Count(barPage, " re\n"));

            XYPlotBox xy = new XYPlotBox { Title = "XY chart" };
            xy.SetMatrix(Rows(new[] { 1.0, 2.0 }, new[] { 2.0, 5.0 }, new[] { 4.0, 3.0 }, new[] { 6.0, 1.0 }));
            xy.CreatePartition(new Rectangle(0, 0, 400, 300));
            string xyPage = PdfPageContent(g => xy.RenderToXGraphics(g, 16, 8));
            Assert.Contains("(XY chart) Tj", xyPage);
            Assert.Equal(1 + 4, Count(xyPage, " re\n"));
        }

        [Fact]
        public void XYPlotBoxMarksPointsAndLabelsTicks()
        {
            XYPlotBox xy = new XYPlotBox();
            xy.SetMatrix(Rows(new[] { 1000.0, 100.0 }, new[] { 1004.0, 101.2 }, new[] { 1010.0, 102.0 }));
            Bitmap bitmap = Paint(xy);
            // The marker must be blue two pixels either side of (1004, 101.2) but not at its
            // centre, so points are drawn hollow.
            int px = xy.MaptoXPixel(1004.0), py = xy.MaptoYPixel(101.2);
            Assert.True(Is(bitmap, px - 2, py, Color.Blue));
            Assert.True(Is(bitmap, px + 2, py, Color.Blue));
            Assert.False(Is(bitmap, px, py, Color.Blue));

            xy.CreatePartition(new Rectangle(0, 0, 400, 300));
            string plain = PdfPageContent(g => xy.RenderToXGraphics(g, 16, 8));
            Assert.Contains("(100.5) Tj", plain);
            Assert.Contains("(1.002e+3) Tj", plain);

            // Tick mode with resolution 32 writes whole units and 32nds, so 100.5 becomes 100'16
            // (16/32 = 0.5). Relative time turns the x labels into small values such as 2.0e+0,
            // with no e+3 label left.
            xy.TickMode = true;
            xy.TickResolution = 32;
            xy.TimeIsRelative = true;
            string ticks = PdfPageContent(g => xy.RenderToXGraphics(g, 16, 8));
            Assert.Contains("(100'16) Tj", ticks);
            Assert.Contains("(101'0) Tj", ticks);
            Assert.Contains("(2.0e+0) Tj", ticks);
            Assert.DoesNotContain("e+3) Tj", ticks);
            // Captures the Td operand for x before the 2.0e+0 label and requires it to lie within
            // the graph area horizontally.
            string labelX = System.Text.RegularExpressions.Regex.Match(ticks, @"(\S+) \S+ Td\n\(2\.0e\+0\) Tj").Groups[1].Value;
            Assert.InRange(double.Parse(labelX, System.Globalization.CultureInfo.InvariantCulture), xy.GraphRectangle.Left, xy.GraphRectangle.Right);
        }

        [Fact]
        public void XYPlotBoxDragSelectsARegion()
        {
            using (Form form = new Form())
            {
                MouseXYPlotBox xy = new MouseXYPlotBox { Dock = DockStyle.Fill };
                form.Controls.Add(xy);
                form.Show();
                xy.SetMatrix(Rows(new[] { 0.0, 0.0 }, new[] { 10.0, 20.0 }));
                xy.CreatePartition(new Rectangle(0, 0, xy.Width, xy.Height));
                List<XYPlotBox.RegionSelectArgs> selections = new List<XYPlotBox.RegionSelectArgs>();
                xy.RegionSelectEvent += (sender, e) => selections.Add(e);

                // These are the pixel corners of x 2 to 8 and y 5 to 15; the top is the pixel of
                // 15, since higher values map upward.
                int left = xy.MaptoXPixel(2.0), top = xy.MaptoYPixel(15.0), right = xy.MaptoXPixel(8.0), bottom = xy.MaptoYPixel(5.0);
                xy.Mouse("down", left, top);
                xy.Mouse("move", (left + right) / 2, (top + bottom) / 2);
                xy.Mouse("move", right, bottom);
                xy.Mouse("up", right, bottom);
                // The press, two moves and release above must raise exactly one event with these
                // corners. The press and release on one point below must add none.
                RegionSelectCheck(selections.Single(), 2.0, 15.0, 8.0, 5.0);

                xy.Mouse("down", left, top);
                xy.Mouse("up", left, top);
                Assert.Single(selections);
            }
        }

        /// <summary>
        /// Allows 0.2 in x and 0.3 in y for pixel rounding, since the y span of 20 is twice the x
        /// span and so coarser per pixel.
        /// </summary>
        static void RegionSelectCheck(XYPlotBox.RegionSelectArgs e, double x1, double y1, double x2, double y2)
        {
            Assert.InRange(e.x1, x1 - 0.2, x1 + 0.2);
            Assert.InRange(e.y1, y1 - 0.3, y1 + 0.3);
            Assert.InRange(e.x2, x2 - 0.2, x2 + 0.2);
            Assert.InRange(e.y2, y2 - 0.3, y2 + 0.3);
        }

        [Fact]
        public void TextListerHighlightsAndSelectsLines()
        {
            MouseTextLister lister = new MouseTextLister();
            lister.StringList = new List<string> { "first line", "second, the widest line", "third" };
            Bitmap bitmap = Paint(lister);
            int lineHeight = SystemFonts.DefaultFont.Height + 1;
            List<int> selected = new List<int>();
            lister.SelectionEvent += (sender, e) => selected.Add(e.selectedIndex);

            // Hovering over the second row selects index 1 and highlights only that row. As the
            // recorded events show, hovering raises no SelectionEvent.
            lister.MoveTo(12, 10 + lineHeight + 3);
            Assert.Equal(1, lister.SelectedIndex);
            bitmap = Paint(lister);
            Assert.True(Is(bitmap, 9, 10 + lineHeight + 1, SystemColors.MenuHighlight));
            Assert.False(Is(bitmap, 9, 10 + 1, SystemColors.MenuHighlight));

            // Clicking the third row reports 2, and clicking far below the text reports −1.
            lister.ClickAt(12, 10 + 2 * lineHeight + 3);
            lister.ClickAt(300, 250);
            Assert.Equal(new[] { 2, -1 }, selected);

            // GetPixelSize must cover the three rows. With nothing highlighted, every dark pixel
            // (brightness below 0.3) must lie inside that size, and at least one must exist.
            Size size = lister.GetPixelSize();
            Assert.InRange(size.Height, 3 * lineHeight, 300);
            lister.SelectedIndex = -1;
            bitmap = Paint(lister);
            bool inked = false, inkOutside = false;
            for (int x = 0; x < 400; x++)
                for (int y = 0; y < 300; y++)
                    if (bitmap.GetPixel(x, y).GetBrightness() < 0.3f)
                    {
                        if (x < size.Width && y < size.Height) inked = true; else inkOutside = true;
                    }
            Assert.True(inked);
            Assert.False(inkOutside);
        }

        [Fact]
        public void TSPlotBoxDrawsItsExtrasWhereTheirDataMap()
        {
            TimeSeries series = new TimeSeries();
            DateTime start = new DateTime(2024, 1, 1);
            for (int t = 0; t < 60; t++) series.Add(start.AddDays(t), 10.0 + (t % 10));
            TSPlotBox plot = new TSPlotBox { Title = "Series" };
            plot.AddSeries(series);
            plot.AddExtra(new PlotBoxTimeBand(start.AddDays(20), start.AddDays(30), Color.Pink));
            plot.AddExtra(new ColoredCircle(start.AddDays(45).Ticks, 12.0, 2.0, Color.Red));
            plot.AddExtra(new PlotBoxRectangle(start.AddDays(10).Ticks, 18.0, 8, 8, Brushes.DarkGreen));
            plot.AddExtra(new PlotBoxText(start.AddDays(50).Ticks, 15.0, "note", SystemFonts.DefaultFont, Brushes.Black));
            Bitmap bitmap = Paint(plot);

            // The pink band must fill the graph's height at day 25, inside days 20 to 30, and be
            // absent at day 35.
            int bandX = plot.MaptoXPixel(start.AddDays(25).Ticks);
            Rectangle graph = plot.GraphRectangle;
            Assert.True(Is(bitmap, bandX, graph.Top + 2, Color.Pink));
            Assert.True(Is(bitmap, bandX, graph.Bottom - 2, Color.Pink));
            Assert.False(Is(bitmap, plot.MaptoXPixel(start.AddDays(35).Ticks), graph.Top + 2, Color.Pink));

            int cx = plot.MaptoXPixel(start.AddDays(45).Ticks), cy = plot.MaptoYPixel(12.0);
            // Turns the circle's radius of 2 data units into pixels through the y mapping of 12
            // and 14. A red pixel must then lie on its left edge within two rows.
            int radius = Math.Abs(plot.MaptoYPixel(14.0) - cy);
            Assert.Contains(Enumerable.Range(-2, 5), d => Is(bitmap, cx - radius, cy + d, Color.Red));
            Assert.True(Is(bitmap, plot.MaptoXPixel(start.AddDays(10).Ticks), plot.MaptoYPixel(18.0), Color.DarkGreen));

            int tx = plot.MaptoXPixel(start.AddDays(50).Ticks), ty = plot.MaptoYPixel(15.0);
            // Some black text pixel must lie within 12 pixels left, 11 right, 5 above or 4 below
            // the text's anchor.
            Assert.Contains(Enumerable.Range(-12, 24), dx => Enumerable.Range(-5, 10).Any(dy => Is(bitmap, tx + dx, ty + dy, Color.Black)));
        }

        [Fact]
        public void NiceUnitsMappingsAndPartition()
        {
            // The order of the bounds does not matter: a span of 37 gives 5, a span of 12 gives 2,
            // and an empty span, 4 to 4, gives 1.
            Assert.Equal(5.0, OpenGraph.NiceUnit(0, 37, false));
            Assert.Equal(5.0, OpenGraph.NiceUnit(37, 0, false));
            Assert.Equal(2.0, OpenGraph.NiceUnit(0, 12, false));
            Assert.Equal(1.0, OpenGraph.NiceUnit(4, 4, false));
            long hour = TimeSpan.TicksPerHour;
            // In time mode one hour gives 300 seconds and two days give 14400, both in ticks.
            Assert.Equal(300.0 * TimeSpan.TicksPerSecond, OpenGraph.NiceUnit(0, hour, true));
            Assert.Equal(14400.0 * TimeSpan.TicksPerSecond, OpenGraph.NiceUnit(0, 48 * hour, true));

            OpenGraph graph = new OpenGraph();
            // A 383 by 300 area gets a 38-pixel label column, then a 309-wide column from x 38
            // that leaves 36 pixels on the right. Down that column come 36 rows of title, 234 rows
            // of graph to row 270, then 29 rows of x labels.
            graph.CreatePartition(new Rectangle(0, 0, 383, 300));
            Assert.Equal(new Rectangle(0, 0, 38, 299), graph.YLabelRectangle);
            Assert.Equal(new Rectangle(38, 0, 309, 36), graph.TitleRectangle);
            Assert.Equal(new Rectangle(38, 36, 309, 234), graph.GraphRectangle);
            Assert.Equal(new Rectangle(38, 270, 309, 29), graph.XLabelRectangle);

            // The pixels fit a 0 to 1 range. x 0.5 gives 38 + 309 / 2 = 192.5, expected 192, which
            // maps back to about 0.498. y 0.5 gives 270 − 117 = 153, and 0.25 over 0 to 1 gives
            // 270 − 58.5 = 211.5, expected 211.
            Assert.Equal(38 + 154, graph.MaptoXPixel(0.5));
            Assert.InRange(graph.XValueToPixel(38 + 154), 0.495, 0.5);
            Assert.Equal(270 - 117, graph.MaptoYPixel(0.5));
            Assert.Equal(0.5, graph.YValueToPixel(270 - 117), 12);
            Assert.Equal(211, graph.MaptoYPixel(0.25, 0, 1));
        }
    }
}
