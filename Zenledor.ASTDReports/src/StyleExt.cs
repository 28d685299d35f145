/*
 * Extends the report Style with text alignment, paragraph, page position and object size settings,
 * each guarded by an Apply flag, plus an edit flag. The constructor switches off the inherited
 * apply flags and sets a default font. Serialize then writes only values that differ from the
 * writer's reference object, and hands the nested settings to their own Serialize methods with a
 * name prefix.
 */
using System;
using FastReport.Utils;
using FastReport;

namespace Zenledor.ASTDReports
{
    /// <summary>
    /// Bit flags: All is 15, that is Left|Right|Center|Width (1+2+4+8), so it does not include
    /// Justify (16).
    /// </summary>
    [Flags()]
    enum TextAlignment
    {
        None = 0,
        Left = 1,
        Right = 2,
        Center = 4,
        Width = 8,
        Justify = 16,
        All = 15
    }

    class StyleExt : Style
    {
        bool m_ApplyTextAlignment;
        /// <summary>
        /// Defaults to All, so every alignment in that mask is allowed until narrowed.
        /// </summary>
        TextAlignment m_AllowTextAlignment = TextAlignment.All;
        TextAlignment m_TextAlignment = TextAlignment.Left;
        bool m_ApplyParagraph;
        Paragraph m_Paragraph = new Paragraph();
        bool m_ApplyPagePosition;
        PagePosition m_PagePosition = new PagePosition();
        bool m_ApplyObjectSize;
        ObjectSize m_ObjectSize = new ObjectSize();
        bool m_AllowEdit;

        public StyleExt()
        {
            // All four inherited apply flags start off, so a new instance alters no border, fill,
            // font or text fill until one is turned on.
            base.ApplyBorder = false;
            base.ApplyFill = false;
            base.ApplyFont = false;
            base.ApplyTextFill = false;
            base.Font = new System.Drawing.Font("Times New Roman", 12); 
        }


        public bool ApplyTextAlignment
        {
            get { return m_ApplyTextAlignment; }
            set { m_ApplyTextAlignment = value; }
        }
        public TextAlignment AllowTextAlignment
        {
            get { return m_AllowTextAlignment; }
            set { m_AllowTextAlignment = value; }
        }
        public TextAlignment TextAlignment
        {
            get { return m_TextAlignment; }
            set { m_TextAlignment = value; }
        }
        public bool ApplyParagraph
        {
            get { return m_ApplyParagraph; }
            set { m_ApplyParagraph = value; }
        }
        public Paragraph Paragraph
        {
            get { return m_Paragraph; }
            set { m_Paragraph = value; }
        }
        public bool ApplyPagePosition
        {
            get { return m_ApplyPagePosition; }
            set { m_ApplyPagePosition = value; }
        }
        public PagePosition PagePosition
        {
            get { return m_PagePosition; }
            set { m_PagePosition= value; }
        }

        public bool ApplyObjectSize
        {
            get { return m_ApplyObjectSize; }
            set { m_ApplyObjectSize = value; }
        }
        public ObjectSize ObjectSize
        {
            get { return m_ObjectSize; }
            set { m_ObjectSize = value; }
        }
        public bool AllowEdit
        {
            get { return m_AllowEdit; }
            set { m_AllowEdit = value; }
        }

        public override void Serialize(FRWriter writer)
        {
            base.Serialize(writer);
            
            // Expects DiffObject to be a StyleExt; every comparison below reads from it, and each
            // value equal to it is skipped, so only differences reach the output.
            StyleExt c = writer.DiffObject as StyleExt;
            if(!TextAlignment.Equals(c.TextAlignment)) writer.WriteValue("TextAlignment", TextAlignment);
            Paragraph.Serialize(writer, "Paragraph", c.Paragraph);
            PagePosition.Serialize(writer, "PagePosition", c.PagePosition);
            ObjectSize.Serialize(writer, "ObjectSize", c.ObjectSize);
            if (ApplyTextAlignment != c.ApplyTextAlignment) writer.WriteBool("ApplyTextAlignment", ApplyTextAlignment);
            if (ApplyParagraph != c.ApplyParagraph) writer.WriteBool("ApplyParagraph", ApplyParagraph);
            if (ApplyPagePosition != c.ApplyPagePosition) writer.WriteBool("ApplyPagePosition", ApplyPagePosition);
            // AllowTextAlignment and AllowEdit are not written by this method.
            if (ApplyObjectSize != c.ApplyObjectSize) writer.WriteBool("ApplyObjectSize", ApplyObjectSize);
        }
    }
}
