using System.Collections.Generic;
using CPE_Enum_Constants;

namespace CPE_CommonBlocks
{
    /// <summary>
    /// Configuration of CPE_Process_ISP. The per-input lists are indexed by the input's number in
    /// Slice.InputData; NameVariable maps each output name (in Slice.Data[Position]) to that
    /// number. The curve limits of an output name come from MinMaxCurvePar/Min/Max, keyed by the
    /// name, against the output named in DictionaryMaxCurve.
    /// </summary>
    public class CPE_CfgData_Process_ISP
    {
        public int Position;
        public Dictionary<int, int> NameVariable = new Dictionary<int, int>();
        public List<CPE_cfg_Attr> Attribute = new List<CPE_cfg_Attr>();
        public List<CPE_cfg_defValue> AttributeDefault = new List<CPE_cfg_defValue>();
        public List<double> DefaultValue = new List<double>();
        public List<bool> AttrMin = new List<bool>();
        public List<double> Min = new List<double>();
        public List<bool> AttrMax = new List<bool>();
        public List<double> Max = new List<double>();
        public List<bool> AttrMinMaxCurve = new List<bool>();
        public Dictionary<int, int> DictionaryMaxCurve = new Dictionary<int, int>();
        public Dictionary<int, List<double>> MinMaxCurvePar = new Dictionary<int, List<double>>();
        public Dictionary<int, List<double>> MinMaxCurveMin = new Dictionary<int, List<double>>();
        public Dictionary<int, List<double>> MinMaxCurveMax = new Dictionary<int, List<double>>();
    }
}
