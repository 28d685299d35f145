/*
 * Shared building blocks for report layout: offsets, style-name constants, paper-size lookup, and
 * factories for data bands, text objects and styles. The band factories append each new band to
 * createParams.m_Page and stamp createParams.m_Style on what they create, so callers set m_Style
 * before each call. Bands appear in the output in the order they were added. AlignComponents runs
 * from a StartReport handler and fits bands and tables to the page's print width.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

using FastReport;
using FastReport.Data;
using FastReport.Export.Pdf;
using FastReport.Table;
using FastReport.Utils;

namespace Zenledor.ASTDReports
{
    class ReportsHelper
    {
        #region --[ Private properties ]---------------------------

        /// <summary>
        /// Vertical spacing values, used as Top positions and as page-position offsets in styles.
        /// </summary>
        protected readonly float TextBlockSmallOffset = 2;
        protected readonly float TextBlockMiddleOffset = 6;
        protected readonly float TextBlockOffset = 20;
        protected readonly float GroupBoxItemsOffset = 25;

        /// <summary>
        /// Objects refer to styles by these strings, so a style registered in a StyleCollection
        /// must carry the same name.
        /// </summary>
        protected readonly string StyleHeaderReportHeader = "StyleHeaderReportHeader";
        protected readonly string StyleHeaderSystemName = "StyleHeaderSystemName";
        protected readonly string StyleHeaderReportName = "StyleHeaderReportName";
        protected readonly string StyleSign = "StyleSign";
        protected readonly string StyleGroupBox = "StyleGroupBox";
        protected readonly string StyleTable = "StyleTable";
        protected readonly string StyleTableCell = "StyleTableCell";
        protected readonly string StylePageNumber = "StylePageNumber";

        #endregion --[ Private properties ]-------------------------

        #region --[ Constructor ]-----------------------------------


        #endregion --[ Constructor ]---------------------------------

        /// <summary>
        /// Looks up the paper kind among the default printer's paper sizes and falls back to a
        /// fixed size when it isn't found. PaperSize reports hundredths of an inch, and
        /// ToMillimeter treats them as thousandths and returns tenths of a millimetre. Both scales
        /// are off by ten, so the result comes out in millimetres. Example: 1000 (ten inches) gives
        /// 254.
        /// </summary>
        public static SizeF GetPaperSizeF(PaperKind paperKind)
        {
            PrinterSettings printerSettings = new PrinterSettings();
            foreach (PaperSize paperSize in printerSettings.PaperSizes)
            {
                if (paperSize.Kind == paperKind)
                {
                    return new SizeF(ToMillimeter(paperSize.Width), ToMillimeter(paperSize.Height));
                }
            }

            return new SizeF(ToMillimeter(827), ToMillimeter(1169));
        }
        /// <summary>
        /// Returns the printer's PaperSize in its own hundredths-of-an-inch units, or a
        /// default-constructed PaperSize when the kind isn't offered.
        /// </summary>
        public static PaperSize GetPaperSize(PaperKind paperKind)
        {
            PrinterSettings printerSettings = new PrinterSettings();
            foreach (PaperSize paperSize in printerSettings.PaperSizes)
            {
                if (paperSize.Kind == paperKind)
                {
                    return paperSize;
                }
            }

            return new PaperSize();
        }

        /// <summary>
        /// Scales by 0.254, so 1000 becomes 254. The double result is narrowed to float.
        /// </summary>
        public static float ToMillimeter(float value)
        {
            return (float)PrinterUnitConvert.Convert(value, PrinterUnit.ThousandthsOfAnInch, PrinterUnit.TenthsOfAMillimeter);
        }

        /// <summary>
        /// The new band is already attached to the page when it is returned.
        /// </summary>
        public static DataBand CreateDataBand(RepObjCreateParams createParams)
        {
            DataBand dataBand = new DataBand();
            SetupDataBand(dataBand, createParams);
            return dataBand;
        }

        /// <summary>
        /// Adds a band whose text is the SignTextFmt resource filled with the current date and
        /// time.
        /// </summary>
        public void CreateSignDataBand(RepObjCreateParams createParams)
        {
            DataBand dataBand = CreateDataBand(createParams);
            UserDataText data = new UserDataText();
            DateTime now = DateTime.Now;
            data.m_Text = string.Format(ResourceLoaderStr.GetString("SignTextFmt"), now.ToString("dd.MM.yyyy"), now.ToString("HH:mm:ss"));
            TextObject textObject = CreateTextObject(createParams, data, false);
            dataBand.Objects.Add(textObject);

            textObject.Top = TextBlockOffset;
            // Width starts as the full band width and is then narrowed to the measured text width.
            // Left then puts the text's right edge on the band's right edge. Example: a band 700
            // wide and text 200 wide give Left 500.
            textObject.Width = dataBand.Width;
            textObject.Width = textObject.CalcWidth();
            textObject.Left = dataBand.Width - textObject.Width;
            textObject.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        }
        /// <summary>
        /// Adds a caption followed by a gray line that runs from the caption's right end to the
        /// band's right edge, at half the caption's height.
        /// </summary>
        public void CreateGroupBoxDataBand(RepObjCreateParams createParams, UserDataText data)
        {
            DataBand dataBand = CreateDataBand(createParams);
            TextObject textObject = CreateTextObject(createParams, data, false);
            dataBand.Objects.Add(textObject);

            // Passing null styles means the style is applied to this object directly and never
            // registered in the report.
            StyleExt style = CreateTextBlockStyle(null, StyleGroupBox, true, 0);
            style.Font = new Font(style.Font.FontFamily, 10);
            textObject.ApplyStyle(style);
            textObject.Top = TextBlockOffset;
            textObject.Width = textObject.CalcWidth();
            textObject.Height = textObject.CalcHeight();

            LineObject line = new LineObject();
            line.Border.Color = Color.Gray;
            line.Left = textObject.Width;
            line.Width = dataBand.Width - line.Left;
            line.Top = textObject.Top + textObject.Height / 2;
            dataBand.Objects.Add(line);
        }

        /// <summary>
        /// The name comes from the report dictionary so bands don't collide. Growing, shrinking and
        /// breaking let the band fit variable text. Adding the band to the page here fixes its
        /// position in call order.
        /// </summary>
        public static void SetupDataBand(DataBand dataBand, RepObjCreateParams createParams)
        {
            dataBand.Name = createParams.m_Page.Report.Dictionary.CreateUniqueName("Band");
            dataBand.Style = createParams.m_Style;
            dataBand.CanGrow = true;
            dataBand.CanShrink = true;
            dataBand.CanBreak = true;
            dataBand.Width = createParams.GetPrintWidth_px();
            createParams.m_Page.Bands.Add(dataBand);
        }

        /// <summary>
        /// With createBand true, the text gets its own band and that band's width. Otherwise the
        /// caller must add the object to a band and set its width.
        /// </summary>
        public static TextObject CreateTextObject(RepObjCreateParams createParams, UserDataText data, bool createBand)
        {
            DataBand dataBand = null;
            if (createBand)
            {
                dataBand = CreateDataBand(createParams);
            }

            RObjectText textObj = new RObjectText();
            textObj.Style = createParams.m_Style;
            if (dataBand != null)
            {
                textObj.Width = dataBand.Width;
            }
            textObj.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            textObj.CanGrow = true;
            textObj.CanShrink = true;
            textObj.AllowExpressions = false;
            textObj.Brackets = string.Empty;
            textObj.VertAlign = FastReport.VertAlign.Center;
            textObj.Padding = new Padding(0, 0, 8, 0);

            if (data != null)
            {
                textObj.Text = data.Text;
            }

            if (dataBand != null)
            {
                dataBand.Objects.Add(textObj);
            }

            return textObj;
        }

        /// <summary>
        /// Adds the style to styles unless it is null. DontBreak keeps the object from splitting
        /// across pages, and keepWithNext ties it to the following object.
        /// </summary>
        protected StyleExt CreateTextBlockStyle(StyleCollection styles, string name, bool keepWithNext, float ppOffset)
        {
            StyleExt styleExt = new StyleExt();
            styleExt.Name = name;
            styleExt.ApplyFont = true;
            styleExt.ApplyTextFill = true;
            styleExt.ApplyTextAlignment = true;
            styleExt.ApplyParagraph = true;
            styleExt.ApplyPagePosition = true;

            styleExt.PagePosition.KeepWithNext = keepWithNext;
            styleExt.PagePosition.DontBreak = true;
            styleExt.PagePosition.Offset = ppOffset;

            if (styles != null) styles.Add(styleExt);

            return styleExt;
        }

        /// <summary>
        /// Borders on all sides and black text. Unlike CreateTextBlockStyle, styles must not be
        /// null here.
        /// </summary>
        protected StyleExt CreateTableCellStyle(StyleCollection styles, string name)
        {
            StyleExt styleExt = new StyleExt();
            styleExt.Name = name;

            styleExt.ApplyBorder = true;
            styleExt.ApplyFont = true;
            styleExt.ApplyTextFill = true;
            styleExt.ApplyPagePosition = true;

            styleExt.Border.Lines = BorderLines.All;
            styleExt.Border.Width = 1;
            styleExt.TextFill = new SolidFill(Color.Black);

            styles.Add(styleExt);
            return styleExt;
        }

        /// <summary>
        /// Centered page-number style, always named StylePageNumber. It turns off keep-with-next,
        /// don't-break and start-new-page.
        /// </summary>
        protected StyleExt CreatePageNumberStyle(StyleCollection styles)
        {
            StyleExt sstyle = new StyleExt();
            sstyle = new StyleExt();
            sstyle.Name = StylePageNumber;

            sstyle.Font = new Font(sstyle.Font.FontFamily, 10);
            sstyle.ApplyFont = true;
            sstyle.ApplyTextFill = true;

            sstyle.ApplyTextAlignment = true;
            sstyle.ApplyParagraph = true;
            sstyle.ApplyPagePosition = true;

            sstyle.TextAlignment = TextAlignment.Center;

            sstyle.PagePosition.Offset = TextBlockSmallOffset;
            sstyle.PagePosition.AllowKeepWithNext = false;
            sstyle.PagePosition.AllowDontBreak = false;
            sstyle.PagePosition.AllowStartNewPage = false;

            styles.Add(sstyle);

            return sstyle;
        }


        /// <summary>
        /// Sets each band's width to its page's print width, then asks each table among the band's
        /// direct child objects to realign its columns. Tables nested deeper are not reached by
        /// this loop.
        /// </summary>
        protected static void AlignComponents(Report report)
        {
            foreach (ReportPage reportPage in report.Pages)
            {
                foreach (BandBase bandBase in reportPage.Bands)
                {
                    bandBase.Width = RepObjCreateParams.GetPrintWidth_px(reportPage);
                    foreach (ComponentBase comp in bandBase.ChildObjects)
                    {
                        if (comp is RObjectTable)
                        {
                            ((RObjectTable)comp).AlignColumnsWidth();
                        }
                    }
                }
            }
        }


    }
}
