/*
 * Small data holders for the report-building code. UserDataText carries the text for one text
 * object. ReportCommonSettings carries paper kind, orientation, margins and header and page-number
 * options, with defaults set in its constructor.
 */
using System.Drawing.Printing;
using System.Drawing.Design;
using System.Windows.Forms;
using FastReport.Table;
using FastReport;
using FastReport.Utils;

namespace Zenledor.ASTDReports
{
    abstract class UserData
    {
        protected UserData() { }
    }

    class UserDataText : UserData
    {
        public string m_Text;
        public UserDataText() { }
        public UserDataText(string text)
        {
            this.m_Text = text;
        }
        /// <summary>
        /// Never returns null: a null or empty m_Text gives an empty string, which CreateTextObject
        /// assigns to the text object.
        /// </summary>
        public virtual string Text
        {
            get
            {
                if (!string.IsNullOrEmpty(this.m_Text))
                {
                    return m_Text;
                }
                return string.Empty;
            }
        }
    }

    class ReportCommonSettings
    {
        #region --[ Public properties ]------------------------------

        public PaperKind PaperKind { get; set; }
        public bool PaperLandscape { get; set; }
        public float PaperLeftMargin { get; set; }
        public float PaperRightMargin { get; set; }
        public float PaperTopMargin { get; set; }
        public float PaperBottomMargin { get; set; }
        public bool IncludeHeader { get; set; }
        public bool IncludePageNumber { get; set; }
        public bool IncludeFirstPageNumber { get; set; }
        public bool IncludeTotalPagesNumber { get; set; }

        #endregion --[ Public properties ]------------------------------


        #region --[ Constructor ]-----------------------------------------

        /// <summary>
        /// Defaults are A4 landscape, a wider left margin than the others, and every header and
        /// page-number option on. MachineParamsReportHelper overwrites IncludeTotalPagesNumber with
        /// the report's DoublePass value.
        /// </summary>
        public ReportCommonSettings()
        {
            PaperKind = PaperKind.A4;
            PaperLandscape = true;
            PaperLeftMargin = 25;
            PaperRightMargin = 10;
            PaperTopMargin = 10;
            PaperBottomMargin = 10;
            IncludeHeader = true;
            IncludePageNumber = true;
            IncludeFirstPageNumber = true;
            IncludeTotalPagesNumber = true;
        }

        #endregion --[ Constructor ]--------------------------------------
    }

}
