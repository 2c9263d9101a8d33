// Stand-in for the System.Drawing side of PDFsharp's GDI+ build, which is not served: only the
// members the project calls, plus what a caller needs to get a page and save it. Pens, brushes and
// fonts convert from System.Drawing's; the drawing itself is handed on to PDFsharp 6.2.4.
extern alias PdfCore;
using System;
using System.Drawing;
using Core = PdfCore::PdfSharp.Drawing;

namespace PdfSharp.Drawing
{
    public enum XStringAlignment { Near, Center, Far }

    public class XStringFormat
    {
        public XStringAlignment Alignment { get; set; }

        internal Core.XStringFormat ToCore()
        {
            Core.XStringFormat format = new Core.XStringFormat();
            format.Alignment = (Core.XStringAlignment)Alignment;
            // System.Drawing draws from the top of the line; so does this.
            format.LineAlignment = Core.XLineAlignment.Near;
            return format;
        }
    }

    public struct XRect
    {
        private readonly double x, y, width, height;

        public XRect(double x, double y, double width, double height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        internal Core.XRect ToCore()
        {
            return new Core.XRect(x, y, width, height);
        }
    }

    public class XPen
    {
        internal readonly Core.XPen Inner;

        private XPen(Core.XPen core)
        {
            Inner = core;
        }

        public static implicit operator XPen(Pen pen)
        {
            return new XPen(new Core.XPen(XColorOf(pen.Color), pen.Width));
        }

        internal static Core.XColor XColorOf(Color color)
        {
            return Core.XColor.FromArgb(color.A, color.R, color.G, color.B);
        }
    }

    public class XBrush
    {
        internal readonly Core.XBrush Inner;

        private XBrush(Core.XBrush core)
        {
            Inner = core;
        }

        /// <summary>A solid brush keeps its colour; any other brush draws black.</summary>
        public static implicit operator XBrush(Brush brush)
        {
            SolidBrush solid = brush as SolidBrush;
            return new XBrush(new Core.XSolidBrush(XPen.XColorOf(solid != null ? solid.Color : Color.Black)));
        }
    }

    public class XFont
    {
        internal readonly Core.XFont Inner;

        static XFont()
        {
            if (PdfCore::PdfSharp.Fonts.GlobalFontSettings.FontResolver == null)
                PdfCore::PdfSharp.Fonts.GlobalFontSettings.FontResolver = new PdfCore::PdfSharp.Snippets.Font.FailsafeFontResolver();
        }

        private XFont(Core.XFont core)
        {
            Inner = core;
        }

        /// <summary>The font's family, size (taken as page units) and bold or italic style.</summary>
        public static implicit operator XFont(Font font)
        {
            Core.XFontStyleEx style = (Core.XFontStyleEx)(int)(font.Style & (FontStyle.Bold | FontStyle.Italic));
            return new XFont(new Core.XFont(font.FontFamily.Name, font.Size, style));
        }
    }

    /// <summary>Draws on a PDF page.</summary>
    public class XGraphics : IDisposable
    {
        private readonly Core.XGraphics core;

        private XGraphics(Core.XGraphics core)
        {
            this.core = core;
        }

        public static XGraphics FromPdfPage(PdfSharp.Pdf.PdfPage page)
        {
            return new XGraphics(Core.XGraphics.FromPdfPage(page.Inner));
        }

        public void DrawLine(XPen pen, double x1, double y1, double x2, double y2)
        {
            core.DrawLine(pen.Inner, x1, y1, x2, y2);
        }

        public void DrawRectangle(XPen pen, Rectangle rect)
        {
            core.DrawRectangle(pen.Inner, rect.X, rect.Y, rect.Width, rect.Height);
        }

        public void DrawRectangle(XPen pen, XRect rect)
        {
            core.DrawRectangle(pen.Inner, rect.ToCore());
        }

        public void DrawRectangle(XPen pen, double x, double y, double width, double height)
        {
            core.DrawRectangle(pen.Inner, x, y, width, height);
        }

        public void DrawString(string s, XFont font, XBrush brush, double x, double y, XStringFormat format)
        {
            core.DrawString(s, font.Inner, brush.Inner, x, y, format.ToCore());
        }

        public void Dispose()
        {
            core.Dispose();
        }
    }
}
