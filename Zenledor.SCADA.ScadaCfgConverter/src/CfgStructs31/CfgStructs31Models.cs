/*
 * Plain data classes hold one configuration model as a tree rooted at MODELS, which holds the
 * element models with their point models, the machine models and the data transfer settings.
 * Entries point to each other by integer keys, not object references: a MACHINE maps a local
 * device number to a machine ID, and an ELEMENT maps an element point number to a global point
 * number. Every collection and nested object is created with its owner, so a new instance can be
 * filled without null checks. The DEVICE_MODEL maps and REGIME_POINT.abs_level_region_data are the
 * exceptions.
 */
using System.Collections.Generic;
using Zenledor.SCADA.ScadaCfgConverter.CfgCommonStructs;

namespace Zenledor.SCADA.ScadaCfgConverter.CfgStructs31
{
    class MACHINE
    {
        public string desc;
        public int model_id;
        /// <summary>
        /// Setting an existing key with the indexer replaces its machine ID, but Add with that key
        /// throws.
        /// </summary>
        public Dictionary<int, int> device_maps = new Dictionary<int, int>(); // local device number, machine ID
    }

    class DEVICE
    {
        public int address_pb;
    }

    class PORT
    {
        public Dictionary<int, DEVICE> devices = new Dictionary<int, DEVICE>(); // machine ID
    }

    /// <summary>
    /// Deriving from Dictionary gives the port table its own type name and keeps every dictionary
    /// member, such as Add, TryGetValue and enumeration.
    /// </summary>
    class COM_PORT_ARRAY_INFO : Dictionary<int, PORT>
    {
    }

    class POINT_MODEL
    {
        public string desc;
        public string suffix;
        public int view_id;
        /// <summary>
        /// A List keeps directions in the order they were added, and it keeps repeats, which a
        /// dictionary keyed by direction would not.
        /// </summary>
        public List<int> channels = new List<int>(); // directions
    }

    class POINT_MODELS
    {
        public int view_id;
        public Dictionary<int, POINT_MODEL> point_model_array = new Dictionary<int, POINT_MODEL>();
    }

    class ELEMENT_MODEL
    {
        public string desc;
        /// <summary>
        /// Created with the element model, so point_models.point_model_array can be filled at once.
        /// </summary>
        public POINT_MODELS point_models = new POINT_MODELS();
    }

    class ELEMENT_MODELS
    {
        public VIBRO_PARAMETERS_VIEWS vibro_parameter_views = new VIBRO_PARAMETERS_VIEWS();
        public Dictionary<int, ELEMENT_MODEL> elements = new Dictionary<int, ELEMENT_MODEL>();
    }

    class ELEMENT
    {
        public string desc;
        public int model_id;
        public int sdko_num;
        /// <summary>
        /// One element point maps to one global point, but nothing stops two element points from
        /// mapping to the same global point.
        /// </summary>
        public Dictionary<int, int> points = new Dictionary<int, int>(); // element point number, global point number
    }

    class ELEMENTS : Dictionary<int, ELEMENT>
    {
    }

    class ELEMENT_MAP
    {
        public int element_num;
        public Dictionary<int, int> diagnosis_maps = new Dictionary<int, int>();
    }

    class ELEMENT_MAPS : Dictionary<int, ELEMENT_MAP>
    {
    }

    class VIBRO_CHANNEL_MAP
    {
        public int point_num;
        public int direction;
    }

    class VIBRO_CHANNEL_MAPS : Dictionary<int, VIBRO_CHANNEL_MAP>
    {
    }

    // device channel, point number
    class TACHO_CHANNEL_MAPS : Dictionary<int, int>
    {
    }

    class SAU_CHANNEL_MAPS : Dictionary<int, int>
    {
    }

    // recommendation number, recommendation ID
    class RECOMMENDATION_MAPS : Dictionary<int, int>
    {
    }

    // The maps stay null until the converter has something to put there.
    class DEVICE_MODEL
    {
        public int type;
        /// <summary>
        /// Each of these six maps can be null on its own, so a reader checks each one before use.
        /// </summary>
        public ELEMENT_MAPS element_maps;
        public ELEMENT_MAPS readiness_element_maps;
        public VIBRO_CHANNEL_MAPS vibro_channel_maps;
        public TACHO_CHANNEL_MAPS tacho_channel_maps;
        public SAU_CHANNEL_MAPS sau_channel_maps;
        public RECOMMENDATION_MAPS recommendation_maps;
    }

    class TACHO_POINT
    {
        public string desc;
        public string suffix;
    }

    class REGIME_POINT
    {
        public string desc;
        public int unit_type;
        public float MinValue;
        public float MaxValue;
        public string suffix;
        /// <summary>
        /// No initializer, so this stays null until it is assigned, unlike the created members of
        /// the other classes.
        /// </summary>
        public REGION_DATA abs_level_region_data;
    }

    class FAMILY_TAG
    {
        /// <summary>
        /// The numeric and text forms are two separate fields, and nothing here keeps them in step.
        /// </summary>
        public long as_i64;
        public string as_str;
    }

    class FIRST_SCREEN_VIEW_TAG
    {
        public string name;
        public FAMILY_TAG tag = new FAMILY_TAG();
    }

    class FIRST_SCREEN_VIEW
    {
        public string desc;
        public int show_elements;
        public int show_workhours;
        /// <summary>
        /// A Dictionary does not enumerate in key order, so reading the tags in screen order means
        /// sorting the keys first.
        /// </summary>
        public Dictionary<int, FIRST_SCREEN_VIEW_TAG> tags = new Dictionary<int, FIRST_SCREEN_VIEW_TAG>(); // order
    }

    class FAMILY
    {
        public string desc;
        public string show_on_screens;
        public List<FAMILY_TAG> tags = new List<FAMILY_TAG>();
    }

    class FAMILIES : Dictionary<int, FAMILY>
    {
    }

    class MACHINE_VIEW
    {
        public FIRST_SCREEN_VIEW first_screen_view = new FIRST_SCREEN_VIEW();
        public FAMILIES families = new FAMILIES();
    }

    class MACHINE_MODEL
    {
        public string desc;
        public Dictionary<int, DEVICE_MODEL> device_models = new Dictionary<int, DEVICE_MODEL>();
        public ELEMENTS elements = new ELEMENTS();
        public Dictionary<int, TACHO_POINT> tacho_points = new Dictionary<int, TACHO_POINT>();
        public Dictionary<int, REGIME_POINT> regime_points = new Dictionary<int, REGIME_POINT>();
        public List<int> readiness_elements = new List<int>();
        public MACHINE_VIEW machine_view = new MACHINE_VIEW();
    }

    class MACHINE_MODELS : Dictionary<int, MACHINE_MODEL>
    {
    }

    class DATA_TRANSFER_SETTINGS
    {
        /// <summary>
        /// Created eagerly like the other members of MODELS, so the whole tree exists as soon as
        /// MODELS is constructed.
        /// </summary>
        public DEFAULT_SAU_SETTINGS default_sau_settings = new DEFAULT_SAU_SETTINGS();
    }

    class MODELS
    {
        public ELEMENT_MODELS element_models = new ELEMENT_MODELS();
        public MACHINE_MODELS machine_models = new MACHINE_MODELS();
        public DATA_TRANSFER_SETTINGS data_transfer_settings = new DATA_TRANSFER_SETTINGS();
    }
}
