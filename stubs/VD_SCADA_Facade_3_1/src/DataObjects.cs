// Stand-in for the VD-SCADA client facade (see README, "Stand-ins"): the data objects that the
// server hands out. Their ToString lists every property, which is all that 029 prints.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Zenledor.DomainObjects;

namespace Zenledor.VD_SCADA_Facade_3_1
{
    /// <summary>
    /// Data objects print themselves as an indented tree: ToString writes the runtime type name and
    /// then, by reflection, one line for every public non-indexed instance property, ordered by the
    /// depth of the declaring class so base-class properties come first. A value prints by kind:
    /// null as null, a Tag1 as its text ID with its numeric ID in brackets, and a Color in its HTML
    /// form. A nested data object prints as its own property list, one level deeper. A dictionary
    /// or other non-string sequence prints its item count, then one deeper entry per item. A
    /// KeyValuePair prints its key, with its value nested beneath. Keys and any other value go
    /// through Scalar, which gives a Tag1 its text ID only, an enum the first public field equal to
    /// it, and formats the rest with the invariant culture.
    /// </summary>
    [Serializable]
    public abstract class DataObject
    {
        public override string ToString()
        {
            StringBuilder text = new StringBuilder(GetType().Name);
            AppendProperties(this, text, "  ");
            return text.ToString();
        }

        private static void AppendProperties(object obj, StringBuilder text, string indent)
        {
            // Base class properties first, each class in its own order.
            foreach (PropertyInfo property in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .OrderBy(p => Depth(p.DeclaringType)))
                if (property.GetIndexParameters().Length == 0)
                    AppendValue(property.Name, property.GetValue(obj, null), text, indent);
        }

        private static void AppendValue(string name, object value, StringBuilder text, string indent)
        {
            text.AppendLine().Append(indent).Append(name).Append(" = ");
            Tag1 tag = value as Tag1;
            if (value == null)
                text.Append("null");
            else if (tag != null)
                text.Append(tag.TagTextID).Append(" [").Append(tag.TagID).Append(']');
            else if (value is Color)
                text.Append(ColorTranslator.ToHtml((Color)value));
            else if (value is DataObject)
            {
                text.Append(value.GetType().Name);
                AppendProperties(value, text, indent + "  ");
            }
            else if (value is IDictionary)
            {
                text.Append(((IDictionary)value).Count).Append(" items");
                foreach (DictionaryEntry entry in (IDictionary)value)
                    AppendValue("[" + Scalar(entry.Key) + "]", entry.Value, text, indent + "  ");
            }
            else if (value is IEnumerable && !(value is string))
            {
                int index = 0;
                StringBuilder items = new StringBuilder();
                foreach (object item in (IEnumerable)value)
                    AppendValue("[" + index++ + "]", item, items, indent + "  ");
                text.Append(index).Append(" items").Append(items);
            }
            else if (value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(KeyValuePair<,>))
            {
                text.Append(Scalar(value.GetType().GetProperty("Key").GetValue(value, null)));
                AppendValue("Value", value.GetType().GetProperty("Value").GetValue(value, null), text, indent + "  ");
            }
            else
                text.Append(Scalar(value));
        }

        private static int Depth(Type type)
        {
            int depth = 0;
            for (; type != null; type = type.BaseType)
                depth++;
            return depth;
        }

        private static string Scalar(object value)
        {
            Tag1 tag = value as Tag1;
            if (tag != null)
                return tag.TagTextID;
            // An enum value that has an alias prints as its first declared name.
            FieldInfo name = value is Enum ? value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(f => f.GetValue(null).Equals(value)) : null;
            return name != null ? name.Name : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    [Serializable]
    public class NodeDescription : DataObject
    {
        public uint ID { get; set; }
        public string Description { get; set; }
    }

    [Serializable]
    public class Sdko2SystemInfoDO : DataObject
    {
        public NodeDescription CompanyInfo { get; set; }
        public NodeDescription PlantInfo { get; set; }
        public IList<NodeDescription> Shops { get; set; }
    }

    [Serializable]
    public class Sdko2SystemInfoDO2 : Sdko2SystemInfoDO
    {
        public string ServerName { get; set; }
    }

    [Serializable]
    public class Sdko2ShopViewDO : DataObject
    {
        public string ShopAreaInPixels { get; set; }
        public bool UseShopView { get; set; }
        public bool UseShopCustomView { get; set; }
        public bool UseMachineSchemeView { get; set; }
        public IList<Sdko2MachinesViewRowDO> MachinesViewRows { get; set; }
    }

    [Serializable]
    public class Sdko2MachinesViewRowDO : DataObject
    {
        public uint Number { get; set; }
        /// <summary>1 = left, 2 = right, anything else = centre.</summary>
        public byte Align { get; set; }
        public uint Spacing { get; set; }
        public IList<uint> Machines { get; set; }
    }

    [Serializable]
    public class Sdko2MachineDO : DataObject
    {
        public uint LogicNumber { get; set; }
        public string Description { get; set; }
        public IDictionary<uint, Sdko2DeviceModelDO> Devices { get; set; }
        public Sdko2MachineModelDO MachineModel { get; set; }
    }

    [Serializable]
    public class Sdko2DeviceModelDO : DataObject
    {
        public uint Number { get; set; }
        public string Description { get; set; }
        public string ModelName { get; set; }
    }

    [Serializable]
    public class Sdko2MachineModelDO : DataObject
    {
        public uint ID { get; set; }
        public string Description { get; set; }
        public IList<Sdko2DeviceReadinessDO> DeviceReadiness { get; set; }
        public IList<Sdko2MachineElementDO> Elements { get; set; }
        public IList<Sdko2FamilyDO> Families { get; set; }
        public Sdko2MachineViewDO MachineView { get; set; }
    }

    [Serializable]
    public class Sdko2DeviceReadinessDO : DataObject
    {
        public uint Device { get; set; }
        public uint ElementNumber { get; set; }
    }

    [Serializable]
    public class Sdko2MachineElementDO : DataObject
    {
        public uint LogicNumber { get; set; }
        public uint SdkoNumber { get; set; }
        public string Description { get; set; }
        public Tag1 State { get; set; }
    }

    [Serializable]
    public class Sdko2FamilyDO : DataObject
    {
        public uint ID { get; set; }
        public string Description { get; set; }
        public IList<Tag1> Parameters { get; set; }
    }

    [Serializable]
    public class Sdko2MachineViewDO : DataObject
    {
        public bool ShowElements { get; set; }
        public bool ShowRepairWorkhours { get; set; }
        public bool ShowMachineRegime { get; set; }
        public bool ShowTachoParameters { get; set; }
        public bool ShowSdkoState { get; set; }
        public bool ShowMachineState { get; set; }
        public IEnumerable<KeyValuePair<Tag1, Sdko2MachineViewParameterDO>> FirstScreenParameters { get; set; }
        public ICollection<Sdko2MachineViewParameterGroupDO> FirstScreenParameterTopGroups { get; set; }
        public ICollection<Sdko2MachineViewParameterGroupDO> FirstScreenParameterBottomGroups { get; set; }
    }

    [Serializable]
    public class Sdko2MachineViewDO2 : Sdko2MachineViewDO
    {
        public IEnumerable<KeyValuePair<Tag1, Sdko2MachineViewParameterDO>> SchemeParameters { get; set; }
    }

    [Serializable]
    public class Sdko2MachineViewParameterDO : DataObject
    {
        public string HandbookName { get; set; }
        public string Name { get; set; }
        public bool ShowName { get; set; }
        public bool ShowUnitType { get; set; }
        public uint RowCount { get; set; }
    }

    [Serializable]
    public class Sdko2MachineViewParameterGroupDO : DataObject
    {
        public string Name { get; set; }
        public IEnumerable<KeyValuePair<Tag1, Sdko2MachineViewParameterDO>> Parameters { get; set; }
    }

    [Serializable]
    public class Sdko2RepairWorkhoursDO : DataObject
    {
        public Sdko2WorkhoursDO MaintenanceWorkhours { get; set; }
        public Sdko2WorkhoursDO RepairWorkhours { get; set; }
        public Sdko2WorkhoursDO OverhaulWorkhours { get; set; }
    }

    [Serializable]
    public class Sdko2WorkhoursDO : DataObject
    {
        public bool Used { get; set; }
        public string Name { get; set; }
        public uint Workhours { get; set; }
    }

    [Serializable]
    public class Sdko2ParameterDO : DataObject
    {
        public Tag1 Tag { get; set; }
        public string Description { get; set; }
        public float MinValue { get; set; }
        public float MaxValue { get; set; }
        public SignalTypes SignalType { get; set; }
        public UnitTypes UnitType { get; set; }
        public ValueTypes ValueType { get; set; }
        public Sdko2Regions Regions { get; set; }
    }

    [Serializable]
    public class Sdko2Regions : DataObject
    {
        public bool HaveLowAlarmLevel { get; set; }
        public float LowAlarmLevel { get; set; }
        public bool HaveLowWarningLevel { get; set; }
        public float LowWarningLevel { get; set; }
        public bool HaveHighWarningLevel { get; set; }
        public float HighWarningLevel { get; set; }
        public bool HaveHighAlarmLevel { get; set; }
        public float HighAlarmLevel { get; set; }
    }

    [Serializable]
    public class Sdko2DeviceMap : DataObject
    {
        public uint Device { get; set; }
        public uint Channel { get; set; }
    }

    [Serializable]
    public class Sdko2VibroPointDO : DataObject
    {
        public uint LogicNumber { get; set; }
        public string Description { get; set; }
        public string Suffix { get; set; }
        public IList<Sdko2VibroChannelDO> Channels { get; set; }
    }

    [Serializable]
    public class Sdko2VibroChannelDO : DataObject
    {
        public DirectionTypes Direction { get; set; }
        public string Description { get; set; }
        public UnitTypes UnitType { get; set; }
        public Sdko2DeviceMap DeviceMap { get; set; }
    }

    [Serializable]
    public class Sdko2TachoPointDO : DataObject
    {
        public uint LogicNumber { get; set; }
        public string Description { get; set; }
        public string Suffix { get; set; }
        public IList<Sdko2DeviceMap> DeviceMaps { get; set; }
    }

    [Serializable]
    public class Sdko2RegimePointDO : Sdko2TachoPointDO
    {
        public UnitTypes UnitType { get; set; }
        public ValueTypes ValueType { get; set; }
        public Sdko2DeviceMap DeviceMap { get; set; }
        public bool LinkedToDevice { get; set; }
    }

    [Serializable]
    public class Sdko2StateRecordDO : DataObject
    {
        public uint ID { get; set; }
        public string Description { get; set; }
        public string ShortDescription { get; set; }
        public Color ColorRefFont { get; set; }
        public Color ColorRefBackground { get; set; }
    }

    /// <summary>State of one machine as the application server sees it.</summary>
    [Serializable]
    public class MachineStateDO : DataObject
    {
        public uint MachineNum { get; set; }
        public string Description { get; set; }
        public Sdko2StateRecordDO State { get; set; }
        public Sdko2StateRecordDO Regime { get; set; }
        public Sdko2StateRecordDO SdkoState { get; set; }
    }

    [Serializable]
    public class ShopState : DataObject
    {
        public uint ShopID { get; set; }
        public string Description { get; set; }
        public DateTime ServerTime { get; set; }
        public IList<MachineStateDO> Machines { get; set; }
    }
}
