using System;
using Zenledor.DomainObjects;

namespace Zenledor.DPE_IO_Block
{
    /// <summary>
    /// Класс описывающий узел смены файла
    /// </summary>
    public class FileNode : NodeBase
    {
        #region Конструкторы

        /// <summary>
        /// pos is the zero-based index into the file's value list (the Index attribute). id is the
        /// register number.
        /// </summary>
        public FileNode(int pos, int id)
            : base(id)
        {
            m_Position = pos;
        }

        #endregion
        #region Члены

        /// <summary>
        /// Позиция в файле
        /// </summary>
        private int m_Position;

        #endregion

        /// <summary>
        /// Position
        /// </summary>
        public Int32 Position
        {
            get { return m_Position; }
            set { m_Position = value;}
        }
    }
}
