// Stand-in for the VD-SCADA client facade (see README, "Stand-ins"): the handbook items that a
// report shows beside the values of one machine's parameters.
using System;
using System.Collections.Generic;
using System.Linq;
using Zenledor.DomainObjects;

namespace Zenledor.VD_SCADA_Facade_3_1
{
    [Serializable]
    public class ParameterViewHandbooks : DataObject
    {
        internal const string PARAMETER_STATES = "parameter_state_info";
        internal const string REGION_STATES = "region_state_info";
        internal const string DIAGNOSES = "element_diagnosis_info";

        public IList<Sdko2ParameterDO> Parameters { get; set; }
        /// <summary>Tag of an integer parameter → name of the handbook of its values.</summary>
        public IDictionary<Tag1, string> IntegerParameterHandbooks { get; set; }
        public IDictionary<string, Sdko2StateRecordDO[]> Handbooks { get; set; }

        /// <summary>A value that is not good gets its validity's item, a good one the item of its region status.</summary>
        public Sdko2StateRecordDO GetFloatParamValueHandbookItem(long tag, float value, ValidityDataTypes validity, EventStatusTypes status)
        {
            if (!Parameters.Any(p => p.Tag.TagID == tag))
                return null;
            return validity != ValidityDataTypes.ValidityDataTypeGood ? Item(PARAMETER_STATES, (int)validity) : Item(REGION_STATES, (int)status);
        }

        public Sdko2StateRecordDO GetFloatParamValueHandbookItem(long tag, float value, sbyte validity, sbyte status)
        {
            return GetFloatParamValueHandbookItem(tag, value, (ValidityDataTypes)validity, (EventStatusTypes)status);
        }

        public Sdko2StateRecordDO GetIntegerParamValueHandbookItem(long tag, int value, ValidityDataTypes validity)
        {
            string handbook = IntegerParameterHandbooks.FirstOrDefault(h => h.Key.TagID == tag).Value;
            if (handbook == null)
                return null;
            return validity != ValidityDataTypes.ValidityDataTypeGood ? Item(PARAMETER_STATES, (int)validity) : Item(handbook, value);
        }

        public Sdko2StateRecordDO GetIntegerParamValueHandbookItem(long tag, int value, sbyte validity)
        {
            return GetIntegerParamValueHandbookItem(tag, value, (ValidityDataTypes)validity);
        }

        public Sdko2StateRecordDO GetActiveDiagnsisHandbookItem(uint diagnosisCode)
        {
            return Item(DIAGNOSES, (int)diagnosisCode);
        }

        private Sdko2StateRecordDO Item(string handbook, int id)
        {
            Sdko2StateRecordDO[] items;
            if (id < 0 || !Handbooks.TryGetValue(handbook, out items))
                return null;
            return items.FirstOrDefault(i => i.ID == (uint)id);
        }
    }
}
