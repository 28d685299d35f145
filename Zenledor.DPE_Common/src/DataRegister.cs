/*
 * Pairs a register id with its current DataNode; XML serialization skips both.
 */
using Zenledor.DomainObjects;
using System.Xml.Serialization;

namespace Zenledor.DPE_Common
{
    public class DataRegister
    {
        /// <summary>
        /// Null until a node is assigned.
        /// </summary>
        private DataNode data;

        [XmlIgnore()]
        public DataNode Data
        {
            get { return data; }
            set { data = value; }
        }


        private int id = -1;

        [XmlIgnore()]
		public int ID{ get { return id; } set { id = value; } }

        
        public DataRegister(int id)
        {
            this.id = id;
        }
	}
}
