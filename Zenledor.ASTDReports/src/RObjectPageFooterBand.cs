/*
 * Page footer band that shows the current page number in a single text object, which is created
 * with the band and styled through StyleExt. The number is written just before the band's state is
 * saved for each page. Page 1 stays blank unless IncludeFirstPageNumber is set.
 */
using System;
using FastReport;
using FastReport.Utils;

namespace Zenledor.ASTDReports
{
    class RObjectPageFooterBand: PageFooterBand
    {
        #region Fields
        private int m_TotalPages;
        #endregion

        #region Properties

        public bool IncludeFirstPageNumber
        {
            get;
            set;
        }

        public bool IncludeTotalPagesNumber
        {
            get;
            set;
        }

        public int TotalPages
        {
            get { return this.m_TotalPages; }
            set { this.m_TotalPages = value; }
        }
     
        #endregion
        #region Public methods

        /// <summary>
        /// Constructor
        /// </summary>
        public RObjectPageFooterBand()
            : base()
        {
            // By default the band may grow or shrink but is not split across pages.
            this.CanGrow = true;
            this.CanShrink = true;
            this.CanBreak = false;
        }

        /// <summary>
        /// Creates the single text object that the other members reach through GetTextObject, and
        /// sizes the band to that object's calculated height. Expressions and brackets are off so
        /// the page number is printed literally.
        /// </summary>
        public RObjectPageFooterBand(RepObjCreateParams createParams): this()
        {
            UserDataText foot = new UserDataText();
            foot.m_Text = " ";
            TextObject footRobj = ReportsHelper.CreateTextObject(createParams, foot, false);
            footRobj.Brackets = "";
            footRobj.AllowExpressions = false;
            this.Objects.Add(footRobj);
            Height = footRobj.CalcHeight();
        }
    
        /// <summary>
        /// Applies style to this band
        /// </summary>
        /// <param name="style">Style to apply</param>
        public override void ApplyStyle(Style style)
        {
            if (style == null)
                return;
            // set local style properties

            StyleExt extStyle = style as StyleExt;
            if (extStyle != null)
            {
                // text alignment
                TextObjectBase footerTextObject = GetTextObject();
                if (footerTextObject != null)
                {
                    footerTextObject.ApplyStyle(extStyle);
                }
                // page position
                if (extStyle.ApplyPagePosition && footerTextObject != null)
                {
                    // Offset is in millimetres and converted to report units; for example, 2 mm
                    // becomes 2 * Units.Millimeters.
                    footerTextObject.Top = Units.Millimeters * extStyle.PagePosition.Offset;
                }
            }
            // must be room for offset
            CalcHeight();
        }

        public override void SaveState()
        {
            TextObjectBase footerTextObject = GetTextObject();
            if (footerTextObject != null)
            {
                // Page 1 gets a single space unless IncludeFirstPageNumber is set, and every other
                // page gets its number, such as "3" on page 3.
                if (IncludeFirstPageNumber || Report.Engine.PageNo != 1)
                {
                    String txt = Report.Engine.PageNo.ToString();
                    footerTextObject.Text = txt;
                }
                else
                {
                    footerTextObject.Text = " ";
                }
            }
            base.SaveState();
        }

        
        #endregion Public methods
        #region Serialization
        /// <summary>
        /// Serializes the object
        /// </summary>
        /// <param name="writer">FRWriter object</param>
        public override void Serialize(FRWriter writer)
        {
            base.Serialize(writer);

            // Both flags are written every time, not only when they changed.
            writer.WriteBool("IncludeFirstPageNumber", IncludeFirstPageNumber);
            writer.WriteBool("IncludeTotalPagesNumber", IncludeTotalPagesNumber);
        }

        #endregion Serialization
        #region Other

        /// <summary>
        /// Returns the first child if it is a text object, and otherwise null.
        /// </summary>
        private TextObjectBase GetTextObject()
        {
            if (Objects.Count > 0)
            {
                return Objects[0] as TextObjectBase;
            }
            return null;
        }


        #endregion
    }
}
