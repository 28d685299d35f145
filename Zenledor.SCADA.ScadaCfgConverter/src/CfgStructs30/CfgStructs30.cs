/*
 * Object model of a version 3.0 configuration. SDKO2_CONFIG_30 is the root, holding the version,
 * handbooks, device types, views, models, topology and optional repair workhours. Most collections
 * are dictionaries keyed by int, so the ids live in the keys rather than in the items, and adding
 * a duplicate key with Add throws ArgumentException. The classes hold only fields. Sections that a
 * file may lack are left null; the rest are created empty together with their owner.
 */
using System;
using System.Collections.Generic;
using Zenledor.SCADA.ScadaCfgConverter.CfgCommonStructs;

namespace Zenledor.SCADA.ScadaCfgConverter.CfgStructs30
{
    class VERSION_INFO
    {
        public string number;
    }

    class REGION_TYPE
    {
        public string desc;
        public string abbr;
    }

    class ASSET_STATE
    {
        public string desc;
        public string short_desc;
        public int WarningLevel;
        /// <summary>
        /// COLORREF is a struct, so each state holds its own copy of the colors.
        /// </summary>
        public COLORREF RGB_Background;
        public COLORREF RGB_Font;

        /// <summary>
        /// Leaves both strings null and both colors 0,0,0.
        /// </summary>
        public ASSET_STATE()
        {
        }

        public ASSET_STATE(string desc, string short_desc, int warningLevel, COLORREF background, COLORREF font)
        {
            this.desc = desc;
            this.short_desc = short_desc;
            WarningLevel = warningLevel;
            RGB_Background = background;
            RGB_Font = font;
        }
    }

    /// <summary>
    /// Keyed by int; the key is not stored in ASSET_STATE itself.
    /// </summary>
    class ASSET_STATES : Dictionary<int, ASSET_STATE>
    {
    }

    class SDKO_STATE
    {
        public string desc;
        public string abbr;
        public COLORREF RGB_Background;
        public COLORREF RGB_Font;

        public SDKO_STATE()
        {
        }

        public SDKO_STATE(string desc, string abbr, COLORREF background, COLORREF font)
        {
            this.desc = desc;
            this.abbr = abbr;
            RGB_Background = background;
            RGB_Font = font;
        }
    }

    class SDKO_STATES : Dictionary<int, SDKO_STATE>
    {
    }

    class PARAMETER_STATE
    {
        public string desc;
        public COLORREF RGB_Background;
        public COLORREF RGB_Font;
    }

    class REGION_STATE
    {
        public string desc;
        public string abbr;
        public COLORREF RGB_Background;
        public COLORREF RGB_Font;
    }

    /// <summary>
    /// Every handbook is created empty, so the collections themselves need no null check.
    /// </summary>
    class HANDBOOKS
    {
        public HANDBOOK unit_type_info = new HANDBOOK();
        public HANDBOOK unit_type_direction_info = new HANDBOOK();
        public HANDBOOK output_type_info = new HANDBOOK();
        public Dictionary<int, REGION_TYPE> region_type_info = new Dictionary<int, REGION_TYPE>();
        public ASSET_STATES asset_state_info = new ASSET_STATES();
        public HANDBOOK asset_regime_info = new HANDBOOK();
        public SDKO_STATES sdko_state_info = new SDKO_STATES();
        public Dictionary<int, PARAMETER_STATE> parameter_state_info = new Dictionary<int, PARAMETER_STATE>();
        public Dictionary<int, REGION_STATE> region_state_info = new Dictionary<int, REGION_STATE>();
        public HANDBOOK asset_recommendation_info = new HANDBOOK();
        public HANDBOOK sdko_recommendation_info = new HANDBOOK();
        public HANDBOOK node_diagnosis_info = new HANDBOOK();
    }

    class DEVICE_TYPE
    {
        public string desc;
        public Guid CLSID;
        public int SlaveDelay_ms;
        public int NSymb;
    }

    class MACHINE_VIEW_ROW
    {
        public string align;
        public int spacing;
        public List<int> devices = new List<int>(); // device (machine) IDs
    }

    class MACHINE_VIEW_ROWS : Dictionary<int, MACHINE_VIEW_ROW>
    {
    }

    class FIRST_SCREEN_VIEW_TAG
    {
        public string name;
        public int order;
    }

    class FIRST_SCREEN_VIEW
    {
        public string desc;
        public int show_WorkHours;
        public int show_nodes;
        public Dictionary<int, FIRST_SCREEN_VIEW_TAG> tags = new Dictionary<int, FIRST_SCREEN_VIEW_TAG>(); // short tag ID
    }

    class SHOP_VIEW
    {
        public string screen_area_in_pixels;
        public int custom_view;
        public MACHINE_VIEW_ROWS machine_view_rows; // null while the 3.0 file has no machine_view_array
        public Dictionary<int, FIRST_SCREEN_VIEW> first_screen_views = new Dictionary<int, FIRST_SCREEN_VIEW>();
    }

    class VIEWS
    {
        public SHOP_VIEW shop_view = new SHOP_VIEW();
        public VIBRO_PARAMETERS_VIEWS vibro_parameters_views = new VIBRO_PARAMETERS_VIEWS();
    }

    class VIBRO_IN
    {
        public string desc;
        public int direction;
        public string suffix;
        public int view_id;
    }

    class VIBROIN_CFG_INFO
    {
        public int view_id;
        /// <summary>
        /// view_id is held both by the whole set and by each VIBRO_IN.
        /// </summary>
        public Dictionary<int, VIBRO_IN> vibroins = new Dictionary<int, VIBRO_IN>();
    }

    class SHAFT
    {
        public string desc;
        public string suffix;
    }

    class SHAFT_INFO : Dictionary<int, SHAFT>
    {
    }

    class SAU
    {
        public string desc;
        public int unit_type;
        public string suffix;
        public float MinValue;
        public float MaxValue;
        public REGION_DATA abs_level_region_data;
    }

    class SAU_PARAMETER_ARRAY_INFO : Dictionary<int, SAU>
    {
    }

    // The optional parts stay null when the node has no such section.
    class NODE
    {
        public string desc;
        public VIBROIN_CFG_INFO vibroin_cfg_info;
        public SHAFT_INFO shaft_info;
        public SAU_PARAMETER_ARRAY_INFO sau_parameter_array_info;
        /// <summary>
        /// A list, so it keeps order and allows repeated ids.
        /// </summary>
        public List<int> diagnosis_info;
    }

    class NODE_MODELS_INFO : Dictionary<int, NODE>
    {
    }

    class VIBROIN_MAP
    {
        public int device_chan;
        public int lognum;
    }

    class VIBROIN_MAP_INFO : Dictionary<int, VIBROIN_MAP>
    {
    }

    class TACHO_MAP
    {
        public int device_tacho;
        public int lognum;
    }

    class TACHO_MAP_INFO : Dictionary<int, TACHO_MAP>
    {
    }

    class SAU_MAP
    {
        public int device_num;
        public int lognum;
    }

    class SAU_MAP_INFO : Dictionary<int, SAU_MAP>
    {
    }

    // num, diagnosis ID
    class DIAGNOSE_MAP_INFO : Dictionary<int, int>
    {
    }

    /// <summary>
    /// Unlike most model classes, none of the four maps is created here; each stays null until it
    /// is assigned.
    /// </summary>
    class NODE_MAP
    {
        public int node_id;
        public int device_num;
        public int sdko_num;
        public VIBROIN_MAP_INFO vibroin_map_info;
        public TACHO_MAP_INFO tacho_map_info;
        public SAU_MAP_INFO sau_map_info;
        public DIAGNOSE_MAP_INFO diagnose_map_info;
    }

    class FAMILY
    {
        public int id;
        public string desc;
        public int node_id;
        public List<int> tags = new List<int>(); // short tag IDs
    }

    /// <summary>
    /// A list, not a dictionary: order is kept, duplicates are allowed, and each FAMILY carries its
    /// own id.
    /// </summary>
    class FAMILY_PARAMS_ARRAY_INFO : List<FAMILY>
    {
    }

    class READINESS
    {
        public int device_element_num;
        /// <summary>
        /// Created empty, unlike the maps in NODE_MAP.
        /// </summary>
        public DIAGNOSE_MAP_INFO diagnose_map_info = new DIAGNOSE_MAP_INFO();
    }

    class DEVICE_CFG_MODEL
    {
        public int type;
        public string desc;
        public int ModbusChannel;
        public int first_screen_view_id;
        public List<NODE_MAP> node_model_map_info = new List<NODE_MAP>();
        public Dictionary<int, int> SDKO_recommendation_info = new Dictionary<int, int>(); // num, recommendation ID
        public Dictionary<int, int> asset_recommendation_info = new Dictionary<int, int>(); // num, recommendation ID
        public FAMILY_PARAMS_ARRAY_INFO family_params_array_info = new FAMILY_PARAMS_ARRAY_INFO();
        /// <summary>
        /// Stays null until it is assigned.
        /// </summary>
        public READINESS readiness;
    }

    class DEVICE_CFG_MODEL_INFO : Dictionary<int, DEVICE_CFG_MODEL>
    {
    }

    class MODELS
    {
        public NODE_MODELS_INFO node_models_info = new NODE_MODELS_INFO();
        public DEVICE_CFG_MODEL_INFO device_cfg_model_info = new DEVICE_CFG_MODEL_INFO();
        public DEFAULT_SAU_SETTINGS default_sau_settings = new DEFAULT_SAU_SETTINGS();
    }

    class DEVICE
    {
        public int model_id;
        public int address_pb;
        public string name;
    }

    class PORT
    {
        public Dictionary<int, DEVICE> device_info = new Dictionary<int, DEVICE>(); // device (machine) ID
    }

    class COM_PORT_ARRAY_INFO : Dictionary<int, PORT>
    {
    }

    class SYSTEM_INFO
    {
        public string company_name;
        public int company_id;
        public string plant_name;
        public int plant_id;
        public string shop_name;
        public int shop_id;
    }

    class TOPOLOGY
    {
        public int SystemCycle_ms;
        public int TimeSync_min;
        /// <summary>
        /// The Profibus master, the port dictionary and the system info are created empty together
        /// with the topology.
        /// </summary>
        public PROFIBUSMASTER ProfibusMaster = new PROFIBUSMASTER();
        public COM_PORT_ARRAY_INFO com_port_array_info = new COM_PORT_ARRAY_INFO();
        public SYSTEM_INFO system_info = new SYSTEM_INFO();
    }

    class SDKO2_CONFIG_30
    {
        /// <summary>
        /// Every section except repairs_workhours is created with the root, so a new config has
        /// empty but non-null collections.
        /// </summary>
        public VERSION_INFO version_info = new VERSION_INFO();
        public HANDBOOKS handbooks = new HANDBOOKS();
        public Dictionary<int, DEVICE_TYPE> device_type_info = new Dictionary<int, DEVICE_TYPE>();
        public VIEWS views = new VIEWS();
        public MODELS models = new MODELS();
        public TOPOLOGY topology = new TOPOLOGY();
        public REPAIRS_WORKHOURS repairs_workhours; // null unless the file has repairs_workhours
    }
}
