/*
 * Text object that applies StyleExt alignment and paragraph settings before the base FastReport
 * style handling.
 */
using FastReport;
using FastReport.Utils;

namespace Zenledor.ASTDReports
{
	class RObjectText: FastReport.TextObject
	{
		public RObjectText():base()
		{}

        /// <summary>
        /// Applies style for this object.
        /// </summary>
        /// <param name="style">Style to apply</param>
        public override void ApplyStyle(Style style)
        {
            // We can only apply TextObject style to the text
            if (style == null)
                return;

            // set local style properties
            StyleExt extStyle = style as StyleExt;
            // Styles that are not StyleExt skip the local settings and go straight to the base.
            if (extStyle != null)
            {
                if (extStyle.ApplyTextAlignment)
                {
                    // Justify leaves HorzAlign unchanged, while the Width alignment maps to
                    // FastReport's Justify.
                    switch (extStyle.TextAlignment)
                    {
                        case TextAlignment.Justify:
                            break;
                        case TextAlignment.Left:
                            HorzAlign = FastReport.HorzAlign.Left;
                            break;
                        case TextAlignment.Right:
                            HorzAlign = FastReport.HorzAlign.Right;
                            break;
                        case TextAlignment.Center:
                            HorzAlign = FastReport.HorzAlign.Center;
                            break;
                        case TextAlignment.Width:
                            HorzAlign = FastReport.HorzAlign.Justify;
                            break;
                    }
                }
                if (extStyle.ApplyParagraph)
                {
                    // LineSpacing multiplies the font height; for example, 1.5 with a 16-unit font
                    // gives a LineHeight of 24. A zero spacing sets LineHeight to 0.
                    if (extStyle.Paragraph.LineSpacing != 0)
                    {
                        LineHeight = extStyle.Paragraph.LineSpacing * extStyle.Font.Height;
                    }
                    else
                    {
                        LineHeight = 0;
                    }
                    // Indent is in millimetres and converted to report units, and the first tab
                    // stop is placed at the same offset.
                    ParagraphOffset = ((float)(extStyle.Paragraph.Indent)) * Units.Millimeters;
                    FirstTabOffset = ParagraphOffset;
                }
            }
            // apply the rest
            base.ApplyStyle(style);
        }

	}
}
