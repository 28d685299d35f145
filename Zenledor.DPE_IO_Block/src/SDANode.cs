using Zenledor.DomainObjects;

namespace Zenledor.DPE_IO_Block
{
    /// <summary>
    /// Базовый класс для класса описывающих узел SDA
    /// </summary>
    internal class SDANode : NodeBase
    {
        /// <summary>
        /// Классический конструктор
        /// </summary>
        public SDANode(string tag, int id): base(id)
        {
            this.SDATag = tag;
        }

        /// <summary>
        /// Тег в технологической системе
        /// </summary>
        private long m_SDATag = -1;

        /// <summary>
        /// Код тега в технологической системе
        /// </summary>
        public long SDATagID
        {
            get { return m_SDATag; }
            set { m_SDATag = value; }
        }

        /// <summary>
        /// Название тега в технологической системе
        /// </summary>
        public string SDATag
        {
            // Only the numeric ID is stored, -1 until a tag is set. The text is rebuilt through
            // Tag1, so it can differ from the string that was assigned.
            get { return new Tag1(SDATagID).TagTextID; }
            // Converts the tag text to a numeric ID through Tag1 when it is assigned.
            set { m_SDATag = new Tag1(value).TagID; }
        }
    }
}
