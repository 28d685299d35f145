namespace Zenledor.DPE_IO_Block
{
    /// <summary>
    /// Базовый класс для цепочек узлов
    /// </summary>
    public abstract class NodeBase
    {
        /// <summary>
        /// Register number taken from the Num attribute. It is fixed at construction.
        /// </summary>
        private readonly int m_NodeID;

        protected NodeBase(int nodeID)
        {
            m_NodeID = nodeID;
        }

        /// <summary>
        /// Идентификатор узла
        /// </summary>
        public int NodeID
        {
            get { return m_NodeID; }
        }
    }
}
