// Stand-in for PDFsharp's GDI+ build: a document to add pages to and save, handed on to PDFsharp 6.2.4.
extern alias PdfCore;
using Core = PdfCore::PdfSharp.Pdf;

namespace PdfSharp.Pdf
{
    public class PdfPage
    {
        internal readonly Core.PdfPage Inner;

        internal PdfPage(Core.PdfPage core)
        {
            Inner = core;
        }
    }

    public class PdfDocument
    {
        private readonly Core.PdfDocument core = new Core.PdfDocument();

        public PdfPage AddPage()
        {
            return new PdfPage(core.AddPage());
        }

        public void Save(string path)
        {
            core.Save(path);
        }
    }
}
