/*
 * Holds a width and a height, each paired with an allow flag, and writes them as prefixed report
 * properties when they differ from a reference instance.
 */
using FastReport.Utils;

namespace Zenledor.ASTDReports
{
    class ObjectSize
    {
        bool m_AllowWidth;
        float m_Width;
        bool m_AllowHeight;
        float m_Height;


        public bool AllowWidth
        {
            get { return m_AllowWidth; }
            set { m_AllowWidth = value; }
        }
        public float Width
        {
            get { return m_Width; }
            set { m_Width = value; }
        }
        public bool AllowHeight
        {
            get { return m_AllowHeight; }
            set { m_AllowHeight = value; }
        }
        public float Height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }

        /// <summary>
        /// Compares exactly with c and writes keys like "ObjectSize.Width"; the two allow flags are
        /// never written here.
        /// </summary>
        public void Serialize(FRWriter writer, string prefix, ObjectSize c)
        {
            if (Width != c.Width) writer.WriteFloat(prefix + ".Width", Width);
            if (Height != c.Height) writer.WriteFloat(prefix + ".Height", Height);
        }
    }
}
