/*
 * Plain data holders shared by the configuration converter's format structures: colors, id-to-text
 * handbooks, Profibus master settings, repair workhours, region levels and parameter views. They
 * carry no logic, only public fields and dictionaries that are created empty.
 */
using System.Collections.Generic;

namespace Zenledor.SCADA.ScadaCfgConverter.CfgCommonStructs
{
    /// <summary>
    /// A value type, so assigning a COLORREF copies its three bytes.
    /// </summary>
    struct COLORREF
    {
        public byte R;
        public byte G;
        public byte B;

        public COLORREF(byte r, byte g, byte b)
        {
            R = r;
            G = g;
            B = b;
        }
    }

    // id, description
    class HANDBOOK : Dictionary<int, string>
    {
    }

    class PROFIBUSMASTER
    {
        public int Baudrate;
        public int Address;
        public int HSA;
        public int TraceFDL;
    }

    class REPAIR_WORKHOURS
    {
        public string name;
        public int used;
        public Dictionary<int, int> repairs = new Dictionary<int, int>(); // machine ID, workhours
    }

    /// <summary>
    /// Each category has its own REPAIR_WORKHOURS instance, created empty.
    /// </summary>
    class REPAIRS_WORKHOURS
    {
        public REPAIR_WORKHOURS maintenance_workhours = new REPAIR_WORKHOURS();
        public REPAIR_WORKHOURS repair_workhours = new REPAIR_WORKHOURS();
        public REPAIR_WORKHOURS overhaul_workhours = new REPAIR_WORKHOURS();
    }

    /// <summary>
    /// Each *_level value pairs with the has_* flag of the same suffix, for example
    /// high_alarm_level with has_high_alarm_level.
    /// </summary>
    class REGION_DATA
    {
        public int time_delay;
        public int time_delay_dn;
        public float hysteresis;
        public float high_error_level;
        public float high_alarm_level;
        public float high_warning_level;
        public float low_warning_level;
        public float low_alarm_level;
        public float low_error_level;
        public bool has_high_error_level;
        public bool has_high_alarm_level;
        public bool has_high_warning_level;
        public bool has_low_warning_level;
        public bool has_low_alarm_level;
        public bool has_low_error_level;
    }

    class DEFAULT_SAU_SETTINGS
    {
        public int MinInteger;
        public int MaxInteger;
    }

    class VIBRO_PARAMETERS_VIEW
    {
        public string desc;
        public Dictionary<int, string> vibro_parameter_views = new Dictionary<int, string>(); // parameter number, description
    }

    class VIBRO_PARAMETERS_VIEWS : Dictionary<int, VIBRO_PARAMETERS_VIEW>
    {
    }
}
