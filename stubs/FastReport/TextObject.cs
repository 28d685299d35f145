// Stand-in for the FastReport report engine (not the real product): text objects, and text
// measuring with the font that the PDF embeds (DejaVu Sans from Debian's fonts-dejavu-core,
// which shows Cyrillic; every family maps to it, bold to DejaVu Sans Bold).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace FastReport
{
    public class TextObjectBase : ReportComponentBase
    {
        public TextObjectBase()
        {
            Text = string.Empty;
            AllowExpressions = true;
            Brackets = "[,]";
            Padding = new Padding(2, 1, 2, 1);
        }

        public string Text { get; set; }
        // The stand-in evaluates no expressions: text always prints as it is.
        public bool AllowExpressions { get; set; }
        public string Brackets { get; set; }
        public Padding Padding { get; set; }
    }

    public class TextObject : TextObjectBase
    {
        private static readonly Font DefaultFont = new Font("Times New Roman", 12);
        private XFont m_PrintFont;

        public TextObject()
        {
            Font = DefaultFont;
            TextColor = Color.Black;
            FillColor = Color.Transparent;
        }

        /// <summary>Justify prints as Left.</summary>
        public HorzAlign HorzAlign { get; set; }
        public VertAlign VertAlign { get; set; }
        /// <summary>Distance between lines in pixels; 0 takes the font's.</summary>
        public float LineHeight { get; set; }
        // Kept for the caller; the stand-in does not indent.
        public float ParagraphOffset { get; set; }
        public float FirstTabOffset { get; set; }
        public Font Font { get; set; }
        public Color TextColor { get; set; }
        public Color FillColor { get; set; }

        public override void ApplyStyle(Style style)
        {
            base.ApplyStyle(style);
            if (style.ApplyFill) FillColor = style.Fill.Color;
            if (style.ApplyFont) Font = style.Font;
            if (style.ApplyTextFill) TextColor = style.TextFill.Color;
        }

        /// <summary>Width that shows the longest line without wrapping.</summary>
        public float CalcWidth()
        {
            float width = 0;
            foreach (string line in TextMeasure.Wrap(Text, PdfFont, 0))
            {
                width = Math.Max(width, TextMeasure.Width(line, PdfFont));
            }
            return width + Padding.Horizontal + 1;
        }

        /// <summary>Height of the text wrapped into Width.</summary>
        public float CalcHeight()
        {
            return Lines().Count * LineSpacing + Padding.Vertical;
        }

        internal override float PrintHeight()
        {
            float height = CalcHeight();
            return (CanGrow && height > Height) || (CanShrink && height < Height) ? height : Height;
        }

        internal override ReportComponentBase Snapshot()
        {
            TextObject copy = (TextObject)base.Snapshot();
            // Taken now: the caller may change or dispose the font before the page is drawn.
            copy.m_PrintFont = PdfFont;
            return copy;
        }

        internal override void Draw(XGraphics g)
        {
            if (FillColor.A != 0)
            {
                g.DrawRectangle(new XSolidBrush(XColor.FromArgb(FillColor.ToArgb())), Left, Top, Width, Height);
            }
            List<string> lines = Lines();
            float y = Top + Padding.Top;
            float free = Height - Padding.Vertical - lines.Count * LineSpacing;
            if (VertAlign == VertAlign.Center) y += free / 2;
            if (VertAlign == VertAlign.Bottom) y += free;
            XBrush brush = new XSolidBrush(XColor.FromArgb(TextColor.ToArgb()));
            foreach (string line in lines)
            {
                float width = TextMeasure.Width(line, PdfFont);
                float x = Left + Padding.Left;
                float room = Width - Padding.Horizontal - width;
                if (HorzAlign == HorzAlign.Center) x += room / 2;
                if (HorzAlign == HorzAlign.Right) x += room;
                g.DrawString(line, PdfFont, brush, new XRect(x, y, width, LineSpacing), XStringFormats.TopLeft);
                y += LineSpacing;
            }
            base.Draw(g);
        }

        private XFont PdfFont
        {
            get { return m_PrintFont ?? TextMeasure.GetFont(Font); }
        }

        private float LineSpacing
        {
            get { return LineHeight > 0 ? LineHeight : (float)PdfFont.GetHeight(); }
        }

        private List<string> Lines()
        {
            return TextMeasure.Wrap(Text, PdfFont, Width - Padding.Horizontal);
        }
    }

    /// <summary>Measures and wraps text in pixels with the PDF's fonts.</summary>
    internal static class TextMeasure
    {
        private const string FontFolder = "/usr/share/fonts/truetype/dejavu/";
        private static readonly Dictionary<string, XFont> s_Fonts = new Dictionary<string, XFont>();
        private static readonly XGraphics s_Measure;

        static TextMeasure()
        {
            if (GlobalFontSettings.FontResolver == null) GlobalFontSettings.FontResolver = new DejaVuFontResolver();
            s_Measure = XGraphics.CreateMeasureContext(new XSize(1000, 1000), XGraphicsUnit.Point, XPageDirection.Downwards);
        }

        /// <summary>The PDF font for a font; its size is in pixels (96 per inch), like the layout.</summary>
        public static XFont GetFont(Font font)
        {
            float size = font.SizeInPoints * 96f / 72f;
            string key = size + (font.Bold ? "b" : "");
            XFont pdfFont;
            if (!s_Fonts.TryGetValue(key, out pdfFont))
            {
                pdfFont = new XFont(font.Name, size, font.Bold ? XFontStyleEx.Bold : XFontStyleEx.Regular,
                                    new XPdfFontOptions(PdfFontEncoding.Unicode));
                s_Fonts[key] = pdfFont;
            }
            return pdfFont;
        }

        public static float Width(string text, XFont font)
        {
            return (float)s_Measure.MeasureString(text, font).Width;
        }

        /// <summary>Lines of the text broken at line feeds and, when width is above 0, at spaces
        /// (a word wider than width is broken between letters).</summary>
        public static List<string> Wrap(string text, XFont font, float width)
        {
            List<string> lines = new List<string>();
            foreach (string paragraph in (text ?? string.Empty).Replace("\r", "").Split('\n'))
            {
                string line = string.Empty;
                foreach (string word in paragraph.Split(' '))
                {
                    string next = line.Length == 0 ? word : line + " " + word;
                    if (width <= 0 || Width(next, font) <= width || next.Length <= 1)
                    {
                        line = next;
                        continue;
                    }
                    if (line.Length > 0) lines.Add(line);
                    line = word;
                    while (line.Length > 1 && Width(line, font) > width)
                    {
                        int fit = line.Length - 1;
                        while (fit > 1 && Width(line.Substring(0, fit), font) > width) fit--;
                        lines.Add(line.Substring(0, fit));
                        line = line.Substring(fit);
                    }
                }
                lines.Add(line);
            }
            return lines;
        }

        private class DejaVuFontResolver : IFontResolver
        {
            public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
            {
                return new FontResolverInfo(isBold ? "DejaVuSans-Bold" : "DejaVuSans");
            }

            public byte[] GetFont(string faceName)
            {
                return File.ReadAllBytes(FontFolder + faceName + ".ttf");
            }
        }
    }
}
