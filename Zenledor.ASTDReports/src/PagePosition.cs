/*
 * Holds a style's page-placement options: three Allow flags, the matching KeepWithNext, DontBreak
 * and StartNewPage settings, and a vertical Offset, which RObjectPageFooterBand reads as
 * millimetres. Serialize writes only the values that differ from a reference object.
 */
using FastReport.Utils;

namespace Zenledor.ASTDReports
{
    class PagePosition
    {
        #region Fields
        /// <summary>
        /// The Allow flags start true; the matching settings start false and Offset starts at zero.
        /// </summary>
        private bool m_AllowKeepWithNext = true;
        private bool m_AllowDontBreak = true;
        private bool m_AllowStartNewPage = true;
       
        private bool m_KeepWithNext;
        private bool m_DontBreak;
        private bool m_StartNewPage;
        private float m_Offset;

        #endregion
        #region Properties

        public bool AllowKeepWithNext
        {
            get { return m_AllowKeepWithNext; }
            set { m_AllowKeepWithNext = value; }
        }

        public bool KeepWithNext
        {
            get { return m_KeepWithNext; }
            set { m_KeepWithNext = value; }
        }

        public bool AllowDontBreak
        {
            get { return m_AllowDontBreak; }
            set { m_AllowDontBreak = value; }
        }

        public bool DontBreak
        {
            get { return m_DontBreak; }
            set { m_DontBreak = value; }
        }

        public bool AllowStartNewPage
        {
            get { return m_AllowStartNewPage; }
            set { m_AllowStartNewPage = value; }
        }

        public bool StartNewPage
        {
            get { return m_StartNewPage; }
            set { m_StartNewPage = value; }
        }

        /// <summary>
        /// Offset is compared exactly in Serialize, so any float difference from the reference
        /// causes it to be written.
        /// </summary>
        public float Offset
        {
            get { return m_Offset; }
            set { m_Offset = value; }
        }
        #endregion

        #region Serialization

        /// <summary>
        /// Serializes the object.
        /// </summary>
        /// <param name="writer">Writer that will be used.</param>
        /// <param name="prefix">Prefix for the property naming.</param>
        /// <param name="c">Another object to write only the changes.</param>
        public void Serialize(FRWriter writer, string prefix, PagePosition c)
        {
            // Each written name is the prefix plus the property name; for example, prefix
            // "PagePosition" gives "PagePosition.Offset". The Allow flags are never written, and c
            // must not be null.
            if (KeepWithNext != c.KeepWithNext)
                writer.WriteBool(prefix + ".KeepWithNext", KeepWithNext);
            if (DontBreak != c.DontBreak)
                writer.WriteBool(prefix + ".DontBreak", DontBreak);
            if (StartNewPage != c.StartNewPage)
                writer.WriteBool(prefix + ".StartNewPage", StartNewPage);
            if (Offset != c.Offset)
                writer.WriteFloat(prefix + ".Offset", Offset);
        }

        #endregion
    }
}
