// Stand-in replacement of the app's web service (Mobile.svc, PDFService.svc) for local runs and tests.
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace ValvoLix.Service;

/// <summary>Resolves every family to DejaVu Sans (regular or bold), which PDFsharp 6 needs on Linux.</summary>
class DejaVuResolver : IFontResolver
{
    const string Dir = "/usr/share/fonts/truetype/dejavu/";
    public FontResolverInfo? ResolveTypeface(string familyName, bool isBold, bool isItalic) => new(isBold ? "DejaVuSans-Bold" : "DejaVuSans");
    public byte[]? GetFont(string faceName) => File.ReadAllBytes(Dir + faceName + ".ttf");
}

static class Pdf
{
    static Pdf() => GlobalFontSettings.FontResolver = new DejaVuResolver();

    /// <summary>A4 pages with a bold title and one "label: value" text line per entry.</summary>
    public static byte[] Make(string title, IEnumerable<string> lines)
    {
        var doc = new PdfDocument();
        doc.Info.Title = title;
        var head = new XFont("DejaVu Sans", 16, XFontStyleEx.Bold);
        var text = new XFont("DejaVu Sans", 10, XFontStyleEx.Regular);
        XGraphics? g = null;
        double y = 0, bottom = 0;
        void NewPage()
        {
            g?.Dispose();
            var page = doc.AddPage();
            g = XGraphics.FromPdfPage(page);
            y = 50; bottom = page.Height.Point - 40;
        }
        NewPage();
        g!.DrawString(title, head, XBrushes.Black, 40, y);
        y += 30;
        foreach (var line in lines)
        {
            if (y > bottom) NewPage();
            g!.DrawString(line.Length > 110 ? line[..110] + "..." : line, text, XBrushes.Black, 40, y);
            y += 15;
        }
        g?.Dispose();
        using var ms = new MemoryStream();
        doc.Save(ms, false);
        return ms.ToArray();
    }
}
