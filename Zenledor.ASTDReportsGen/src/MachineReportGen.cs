/*
 * Serves as the shared base for machine report generators. GenerateReport stores the root folder
 * and then calls the derived Generate, so m_RootPath is set before any derived code calls
 * GetReportFilePath. The rest of the class is helpers used during generation: building and
 * creating the PDF output path, converting tag lists, mapping event statuses, finding parameter
 * objects by tag, formatting unit-type error text, pulling a machine number out of a description,
 * and reading column settings from XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.IO;
using Zenledor.ASTDReports;
using Zenledor.ASTDReportsLib;
using Zenledor.DiagSrvInterface;
using Zenledor.DomainObjects;
using Zenledor.VD_SCADA_Facade_3_1;
using Zenledor.ASTDReports.MachineTechStateReport;
using Zenledor.TagConversionUtilsLib;
using Quatemex.ASTD2.Sdko2PathesLib;

namespace Zenledor.ASTDReportsGen
{
    internal abstract class MachineReportGen
    {
        /// <summary>
        /// Supplies FolderKey, ShopId, MachineId and Condition, which all go into the output path;
        /// derived classes also use ShopId and MachineId for server queries.
        /// </summary>
        protected readonly MachineReportSettings m_Settings;
        /// <summary>
        /// Overwritten on every GenerateReport call and read only by GetReportFilePath, so a
        /// derived class must be run through GenerateReport, not by calling Generate directly.
        /// </summary>
        private string m_RootPath;

        protected readonly string DateTimeFormat = "dd.MM.yyyy HH:mm:ss";
        public static readonly string UndefinedValue = "---";
        /// <summary>
        /// Wraps a raw value as "?(value)" when no handbook entry describes it.
        /// </summary>
        protected static readonly string DiscreteUnknownValFmt = "?({0})";

        protected readonly string TagReportParams = "ReportParams";

        protected readonly string AttrPrefix = "Prefix";
        protected readonly string AttrSystemName = "SystemName";
        protected readonly string AttrReportName = "ReportName";

        protected readonly double DateTimePrecisionMs = 10;

        /// <summary>
        /// Element and attribute names read by ReadFromXMLSettingsT4 and ReadFromXMLSettingsT4_2.
        /// </summary>
        private readonly string TagSetT4Column1 = "Column1";
        private readonly string TagSetT4Column2 = "Column2";
        private readonly string TagSetT4Column3 = "Column3";
        private readonly string TagSetT4Column4 = "Column4";

        private readonly string AttrSetT4Last = "Last";
        private readonly string AttrSetT4Prev = "Prev";
        private readonly string AttrSetT4Time = "Time";
        private readonly string AttrSetT4Count = "Count";
        private readonly string AttrSetT4Interval = "Interval";

        public MachineReportGen(MachineReportSettings settings)
        {
            m_Settings = settings;
        }

        /// <summary>
        /// Template entry point: the root path must be stored first because the derived Generate
        /// builds its output path from it.
        /// </summary>
        public string GenerateReport(XmlNode configNode, ReportsSCADAController reportsSCADAController, string rootPath)
        {
            m_RootPath = rootPath;
            return Generate(configNode, reportsSCADAController);
        }
        protected abstract string Generate(XmlNode configNode, ReportsSCADAController reportsSCADAController);

        /// <summary>
        /// Builds
        /// root/FolderKey/yyyy/MM/prefix-server#ShopId_yyyyMMdd-HHmmss_MachineId_Condition.pdf. The
        /// year is padded to four digits and the month to two, so month 4 gives folder "04". The
        /// returned file is not created, but its folder is.
        /// </summary>
        protected string GetReportFilePath(string prefix, string serverName, DateTime dateTime)
        {
            string filesFolder = Path.Combine(m_RootPath, m_Settings.FolderKey);
            string dateFolder = Path.Combine(string.Format("{0:0000}", dateTime.Year),
            string.Format("{0:00}", dateTime.Month));

            string path = Path.Combine(filesFolder, dateFolder);
            string filename = string.Format("{0}-{1}#{2}_{3}_{4}_{5}.pdf",
            prefix, serverName, m_Settings.ShopId, dateTime.ToString("yyyyMMdd-HHmmss"),
            m_Settings.MachineId, m_Settings.Condition);

            // The folder is created here so the report writer can save into a new year or month
            // folder; CreateDirectory also creates any missing parent folders.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return Path.Combine(path, filename);
        }

        /// <summary>
        /// Keeps the input order and presets the list capacity to the input count.
        /// </summary>
        protected IList<Tag1> ConvertTags(ICollection<string> tags)
        {
            IList<Tag1> tag1s = new List<Tag1>(tags.Count);
            foreach (string tag in tags)
            {
                tag1s.Add(new Tag1(tag));
            }
            return tag1s;
        }
        /// <summary>
        /// Same conversion, but yields numeric TagIDs instead of Tag1 objects.
        /// </summary>
        protected IList<long> ConvertTags(ICollection<Tag1> tags)
        {
            IList<long> tag1s = new List<long>(tags.Count);
            foreach (Tag1 tag in tags)
            {
                tag1s.Add(tag.TagID);
            }
            return tag1s;
        }

        /// <summary>
        /// Any status not matched, including both undefined variants, maps to
        /// EventStatusTypes.Undefined.
        /// </summary>
        protected EventStatusTypes Convert(EventStatuses eventStatus)
        {
            switch (eventStatus)
            {
                case EventStatuses.StEdAfter:
                    return EventStatusTypes.After;
                case EventStatuses.StEdBefore:
                    return EventStatusTypes.Before;
                case EventStatuses.StEdBeyond:
                    return EventStatusTypes.Beyond;
                case EventStatuses.StEdIn:
                    return EventStatusTypes.In;
                case EventStatuses.StEdUndefined:
                    return EventStatusTypes.Undefined;
                case EventStatuses.Undefined:
                default:
                    return EventStatusTypes.Undefined;
            }
        }

        /// <summary>
        /// Linear search that skips null entries and returns the first entry whose Tag matches, or
        /// null when none does.
        /// </summary>
        protected ParamPropertiesDO GetParamPropertiesDO(ParamPropertiesDO[] paramProperties, string tag)
        {
            foreach (ParamPropertiesDO paramPropertyDO in paramProperties)
            {
                if (paramPropertyDO != null && paramPropertyDO.Tag == tag)
                {
                    return paramPropertyDO;
                }
            }
            return null;
        }
        /// <summary>
        /// Matches on the parameter's Tag.TagTextID; returns the first match or null.
        /// </summary>
        protected Sdko2ParameterDO GetParameterDO(Sdko2ParameterDO[] parametersDO, string tag)
        {
            foreach (Sdko2ParameterDO parameterDO in parametersDO)
            {
                if (parameterDO != null && parameterDO.Tag.TagTextID == tag)
                {
                    return parameterDO;
                }
            }
            return null;
        }

        /// <summary>
        /// The four history unit types return false, so no unit description is appended to the
        /// parameter name; every other value returns true.
        /// </summary>
        protected bool IsDisplayedUnitType(int unitType)
        {
            switch ((UnitTypes)unitType)
            {
                case UnitTypes.HistClc:
                case UnitTypes.HistEtm:
                case UnitTypes.OldHistClc:
                case UnitTypes.OldHistEtm:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Uses "???" as the description when the unit code is not in the handbook, then fills the
        /// localized UnitTypeErrFmt with the code and the description.
        /// </summary>
        protected string GetUnitTypeErrFmt(IDictionary<int, HandbookItem> unitTypes, int unitType)
        {
            string description;
            HandbookItem unitTypeItem;
            if (unitTypes.TryGetValue(unitType, out unitTypeItem))
            {
                description = unitTypeItem.Definition;
            }
            else
            {
                description = "???";
            }
            return string.Format(ResourceLoaderStr.GetString("UnitTypeErrFmt"), unitType, description);
        }
        /// <summary>
        /// Same as the overload above, but reads Description from a state record handbook.
        /// </summary>
        protected string GetUnitTypeErrFmt(IDictionary<int, Sdko2StateRecordDO> unitTypes, int unitType)
        {
            string description;
            Sdko2StateRecordDO unitTypeItemDO;
            if (unitTypes.TryGetValue(unitType, out unitTypeItemDO))
            {
                description = unitTypeItemDO.Description;
            }
            else
            {
                description = "???";
            }
            return string.Format(ResourceLoaderStr.GetString("UnitTypeErrFmt"), unitType, description);
        }

        protected string MachineNumberFromDescription(string str)
        {
            string result = string.Empty;
            for (int i = str.Length - 1; i >= 0; i--)
            {
                char c = str[i];
                if (c >= '0' && c <= '9')
                {
                    result = c + result;
                }
                else if (!string.IsNullOrEmpty(result))
                {
                    break;
                }
            }
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            else
            {
                return "?";
            }
        }

        /// <summary>
        /// Column1 is read with XmlHelper.GetTag, while Column2 to Column4 are optional.
        /// ColDataCount ends at 1 plus the number of optional columns present, so it ranges from 1
        /// to 4.
        /// </summary>
        protected MachineReportSettingsT4 ReadFromXMLSettingsT4(XmlNode configNode)
        {
            MachineReportSettingsT4 settingT4 = new MachineReportSettingsT4();
            settingT4.ColDataCount = 0;

            XmlNode col1 = XmlHelper.GetTag(configNode, TagSetT4Column1);
            XmlAttribute attr;

            #region MyRegion
            // When Last is true the column means "latest data" and no Time attribute is read.
            attr = XmlHelper.GetAttr(col1, AttrSetT4Last);
            settingT4.Col1.LastData = XmlHelper.GetValueAsBoolean(attr);
            if (!settingT4.Col1.LastData)
            {
                attr = XmlHelper.GetAttr(col1, AttrSetT4Time);
                settingT4.Col1.DataTime = XmlHelper.GetValueAsDateTime(attr);
            }
            // Column1 always counts, whether it is set to latest data or to a fixed time.
            settingT4.ColDataCount++;
            #endregion

            XmlNode col;
            col = configNode.SelectSingleNode(TagSetT4Column2);
            if (col != null)
            {
                settingT4.Col2 = ReadFromXMLSettingsT4_2(col);
                settingT4.ColDataCount++;
            }
            col = configNode.SelectSingleNode(TagSetT4Column3);
            if (col != null)
            {
                settingT4.Col3 = ReadFromXMLSettingsT4_2(col);
                settingT4.ColDataCount++;
            }
            col = configNode.SelectSingleNode(TagSetT4Column4);
            if (col != null)
            {
                settingT4.Col4 = ReadFromXMLSettingsT4_2(col);
                settingT4.ColDataCount++;
            }

            return settingT4;
        }
        /// <summary>
        /// If Prev is true, the column reads Count and Interval, meaning a number of earlier
        /// intervals; otherwise it reads a fixed Time.
        /// </summary>
        protected MachineReportSettingsT4_2 ReadFromXMLSettingsT4_2(XmlNode configNode)
        {
            MachineReportSettingsT4_2 settingT4_2 = new MachineReportSettingsT4_2();

            XmlAttribute attr;

            attr = XmlHelper.GetAttr(configNode, AttrSetT4Prev);
            settingT4_2.PrevData = XmlHelper.GetValueAsBoolean(attr);
            if (settingT4_2.PrevData)
            {
                attr = XmlHelper.GetAttr(configNode, AttrSetT4Count);
                settingT4_2.PrevDataCount = XmlHelper.GetValueAsInt32(attr);
                attr = XmlHelper.GetAttr(configNode, AttrSetT4Interval);
                settingT4_2.PrevDataInterval = XmlHelper.GetValueAsEnum<MachineReportTimeInterval>(attr);
            }
            else
            {
                attr = XmlHelper.GetAttr(configNode, AttrSetT4Time);
                settingT4_2.DataTime = XmlHelper.GetValueAsDateTime(attr);
            }

            return settingT4_2;
        }
    }
}
