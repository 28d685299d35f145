/*
 * Carries the target page and style name to object-creation helpers, and computes the page's
 * printable width.
 */
using FastReport;
using FastReport.Utils;
using FastReport.Table;

namespace Zenledor.ASTDReports
{
	class RepObjCreateParams
	{
        public ReportPage m_Page;
        public bool m_ChildBand = false;
        public string m_Style = "";

        public float GetPrintWidth_px()
        {
            return GetPrintWidth_px(m_Page);
        }
        public static float GetPrintWidth_px(ReportPage page)
        {
            // Paper width minus both margins, in millimetres, scaled to report units; for example,
            // 210 - 10 - 10 gives 190 mm.
            return Units.Millimeters * (page.PaperWidth - page.LeftMargin - page.RightMargin);
        }

    }
}
