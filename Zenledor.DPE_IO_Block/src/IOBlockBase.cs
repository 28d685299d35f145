/*
 * Adds four topology identifiers to Block and requires each derived block to list its I/O nodes.
 * The identifiers stay zero until SetSTopologyIDs is called. The method is virtual so a derived
 * block can derive further settings from the identifiers, as the file input block does with the
 * shop ID.
 */
using System.Collections.Generic;

namespace Zenledor.DPE_IO_Block
{
    using System.Collections;
    using DPE_Common;

    public abstract class IOBlockBase : Block
    {
        private uint m_CompanyID;
        private uint m_PlantID;
        private uint m_ShopID;
        private uint m_MachineID;

        protected IOBlockBase()
        {
            m_CompanyID = 0;
            m_PlantID = 0;
            m_ShopID = 0;
            m_MachineID = 0;
        }

        /// <summary>
        /// Sets all four values together; the properties below have no setters.
        /// </summary>
        public virtual void SetSTopologyIDs(uint companyID,uint plantID,uint shopID,uint machineID)
        {
            m_CompanyID = companyID;
            m_PlantID = plantID;
            m_ShopID = shopID;
            m_MachineID = machineID;
        }

        public uint CompanyID
        {
            get { return m_CompanyID; }
        }
        public uint PlantID
        {
            get { return m_PlantID; }
        }
        public uint ShopID
        {
            get { return m_ShopID; }
        }
        public uint MachineID
        {
            get { return m_MachineID; }
        }

        #region Члены IBlock

        /// <summary>
        /// Метод дает описание отображаемых цепочек тегов
        /// </summary>
        /// <returns>Перечислитель</returns>
        public abstract IEnumerable<NodeBase> GetIONodes();
        #endregion
    }
}
