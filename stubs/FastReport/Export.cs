// Stand-in for the FastReport report engine (not the real product): export of the prepared
// pages to PDF through PDFsharp 6.2.4 (MIT, from NuGet). Text is drawn in DejaVu Sans, embedded
// with Unicode encoding, so Cyrillic shows and the text can be extracted.
using FastReport.Engine;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace FastReport.Export
{
    public abstract class ExportBase
    {
        /// <summary>Writes the pages that report.Prepare laid out into the file.</summary>
        public abstract void Export(Report report, string fileName);
    }
}

namespace FastReport.Export.Pdf
{
    public class PDFExport : FastReport.Export.ExportBase
    {
        public override void Export(Report report, string fileName)
        {
            using (PdfDocument document = new PdfDocument())
            {
                foreach (PreparedPage prepared in report.Engine.PreparedPages)
                {
                    PdfPage page = document.AddPage();
                    // The layout is in pixels (96 per inch), PDF in points (72 per inch).
                    page.Width = XUnit.FromPoint(prepared.Width * 0.75);
                    page.Height = XUnit.FromPoint(prepared.Height * 0.75);
                    using (XGraphics g = XGraphics.FromPdfPage(page))
                    {
                        g.ScaleTransform(0.75);
                        foreach (ReportComponentBase obj in prepared.Objects) obj.Draw(g);
                    }
                }
                document.Save(fileName);
            }
        }
    }
}
