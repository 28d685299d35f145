/*
 * Plain field-only classes form the tree of a configuration object, with no behaviour of their
 * own. SDKO2_CONFIG_31 holds models and a TOPOLOGY. The TOPOLOGY holds timing values, a Profibus
 * master, COM port info, system info and shops keyed by int. Each shop holds machines keyed by int
 * and a view whose rows list machine indices. Most nested objects are created with their parent,
 * so callers can fill them without null checks.
 */
using System.Collections.Generic;

namespace Zenledor.SCADA.ScadaCfgConverter.CfgStructs31
{
    class MACHINES : Dictionary<int, MACHINE>
    {

    }

    class MACHINE_VIEW_ROW
    {
        // ORDER IS MANDATORY
        public string align;
        public int spacing;
        public List<int> machines = new List<int>();  //machine index
    }

    class MACHINE_VIEW_ROWS : Dictionary<int, MACHINE_VIEW_ROW>
    {
        // ORDER IS MANDATORY
    }

    class SHOP_VIEW
    {
        public string screen_area_in_pixels;//"1920,1060",
        public int is_shop_view_used;//1,
        public int is_shop_custom_view_used ;//1,
        /// <summary>
        /// Unlike the other nested collections, this starts null and must be assigned before rows
        /// are added.
        /// </summary>
        public MACHINE_VIEW_ROWS machine_view_rows;
        public int is_machine_scheme_view_used;//1
    }
    class SHOP
	{
        public string desc;
        /// <summary>
        /// Left null until assigned, so readers must check it before use.
        /// </summary>
        public Zenledor.SCADA.ScadaCfgConverter.CfgCommonStructs.REPAIRS_WORKHOURS repairs_workhours;
        public MACHINES machines = new MACHINES();//machine index
        public SHOP_VIEW shop_view = new SHOP_VIEW();
    }

    //shopnum,  shop 
    class SHOPS : Dictionary<int,SHOP>
    {
        
    }

    class SYSTEM_INFO
    {
        public string company_name;
        public int company_id;
        public string plant_name;
        public int plant_id;
    }
    class TOPOLOGY
    {
        public int SystemCycle_ms;
        public int TimeSync_min;
        public Zenledor.SCADA.ScadaCfgConverter.CfgCommonStructs.PROFIBUSMASTER ProfibusMaster = new Zenledor.SCADA.ScadaCfgConverter.CfgCommonStructs.PROFIBUSMASTER();        
        public COM_PORT_ARRAY_INFO com_port_array_info  = new COM_PORT_ARRAY_INFO();
        public SHOPS shops = new SHOPS();
        public SYSTEM_INFO system_info = new SYSTEM_INFO();
    }


    /// <summary>
    /// The root object: constructing it builds models and the whole topology tree except the few
    /// fields left null.
    /// </summary>
    class SDKO2_CONFIG_31
    {
        public MODELS models = new MODELS();
        public TOPOLOGY topology = new TOPOLOGY();
    }
}
