/*
 * Holds one element model's ID, description, view ID, channel-to-point mapping and point models
 * keyed by integer.
 */
using System.Collections.Generic;


namespace Zenledor.SCADA.ScadaCfgConverter
{
    struct ElementModelInfo
    {
        public int ID;

        public string Description;

        public int View_ID;

        public Dictionary<int, int> Channel2Points;

        public SortedDictionary<int, CfgStructs31.POINT_MODEL> Points;
    }
}
