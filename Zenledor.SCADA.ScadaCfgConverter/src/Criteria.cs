/*
 * Holds criteria data in two sorted tables: criteria by integer ID, each with a name and an
 * expression, and per-machine link tables that map criterion IDs to group strings. The properties
 * return the live dictionaries, so callers fill and clear them directly.
 */
using System.Collections.Generic;


namespace Zenledor.SCADA.ScadaCfgConverter
{
    struct Criterion
    {
        public string Name;
        public string Expression;
    }


    class CriteriaLinks : SortedDictionary<int, string>
    {
    }


    class CriteriaData
    {
        private SortedDictionary<int, Criterion> m_Criteria =
            new SortedDictionary<int, Criterion>();

        private SortedDictionary<int, CriteriaLinks> m_Machines2Criteria =
            new SortedDictionary<int, CriteriaLinks>();


        public SortedDictionary<int, Criterion> Criteria
        {
            get
            {
                return m_Criteria;
            }
        }

        public SortedDictionary<int, CriteriaLinks> Machines2Criteria
        {
            get
            {
                return m_Machines2Criteria;
            }
        }
    }
}
