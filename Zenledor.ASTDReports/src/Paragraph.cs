using FastReport.Utils;

namespace Zenledor.ASTDReports
{
	/// <summary>
	/// Paragraph settings read by RObjectText.ApplyStyle.
	/// </summary>
	class Paragraph  
	{
		#region Fields

        private float m_LineSpacing;
        private float m_Indent;

		#endregion
		#region Properties
        /// <summary>
        /// Gets or sets the line spacing.
        /// </summary>
        public float LineSpacing
        {
            get { return m_LineSpacing; }
            set { m_LineSpacing = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating that there should be a gap before the first line of each paragraph.
        /// </summary>
        public float Indent
        {
            get { return m_Indent; }
            set { m_Indent = value; }
        }

        #endregion Properties
        #region Serialization
        /// <summary>
        /// Serializes the object.
        /// </summary>
        /// <param name="writer">Writer that will be used.</param>
        /// <param name="prefix">Prefix for the property naming.</param>
        /// <param name="c">Another object to write only the changes.</param>
        public void Serialize(FRWriter writer, string prefix, Paragraph c)
        {
            if (LineSpacing != c.LineSpacing)
                writer.WriteFloat(prefix + ".LineSpacing", LineSpacing);
            if (Indent != c.Indent)
                writer.WriteFloat(prefix + ".Indent", Indent);
        }

        #endregion
    }
}
