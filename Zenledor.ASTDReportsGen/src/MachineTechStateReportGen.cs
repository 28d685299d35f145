/*
 * Produces the machine technical state PDF. Generate resets the per-run state and then runs three
 * steps in order. First, ReadDataFromXML fills the report object's headers, groups, subgroups,
 * parameters and message sections, and records a ParameterInfo or MessagesInfo for every item that
 * still needs data. Second, FillDataObjects asks the SCADA controller for system, shop and machine
 * details, parameter descriptors, express-diagnostic values and journal messages, and writes them
 * into the recorded objects; it also sets m_DataTime from the machine's local time. Third, the
 * file path is built from m_FilePrefix and m_DataTime and MachineTechStateReport writes the PDF,
 * so the path can only be built after data filling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using Zenledor.ASTDReports;
using Zenledor.ASTDReportsLib;
using Zenledor.DiagSrvInterface;
using Zenledor.DomainObjects;
using Zenledor.VD_SCADA_Facade_3_1;
using Zenledor.ASTDReports.MachineTechStateReport;
using System.Drawing;
using Zenledor.TagConversionUtilsLib;
using Quatemex.ASTD2.Sdko2PathesLib;

namespace Zenledor.ASTDReportsGen
{
    internal class MachineTechStateReportGen : MachineReportGen
    {
        /// <summary>
        /// Links one configured parameter (tag, expected unit code, decimal precision) to the
        /// report object that FillDataObjects fills later.
        /// </summary>
        private class ParameterInfo
        {
            public string Tag { get; set; }
            public int UnitType { get; set; }
            public int Precision { get; set; }
            public MachineTechStateReportPrameterDO DO { get; set; }
        }
        /// <summary>
        /// Holds one group's journal query settings and the report object its messages go into.
        /// </summary>
        private class MessagesInfo
        {
            public MessageJournalFilter Filter { get; set; }
            public int MessagesMaxCount { get; set; }
            public MachineTechStateReportMessagesDO DO { get; set; }
        }

        private readonly string AttrMachineModelPicture = "MachineModelPicture";

        private readonly string TagGroups = "Groups";
        private readonly string TagGroup = "Group";
        private readonly string TagParameters = "Parameters";
        private readonly string TagParameter = "Parameter";
        private readonly string AttrTag = "Tag";
        private readonly string AttrUnit = "Unit";
        private readonly string AttrPrecision = "Precision";
        private readonly string AttrNewSubgroup = "NewSubgroup";

        private readonly string AttrName = "Name";

        private readonly string TagMessages = "Messages";
        private readonly string AttrShow = "Show";
        private readonly string AttrMaxCount = "MaxCount";
        private readonly string TagFilter = "Filter";
        private readonly string TagElements = "Elements";
        private readonly string TagElement = "Element";
        private readonly string AttrNumber = "Number";

        private readonly TimeSpan AbsRequestOffset = new TimeSpan(6, 00, 00);
        private readonly TimeSpan DayRequestOffset = new TimeSpan(6, 00, 00);
        private readonly TimeSpan WeekRequestOffset = new TimeSpan(2, 00, 00, 00);
        private readonly TimeSpan MonthRequestOffset = new TimeSpan(7, 00, 00, 00);

        /// <summary>
        /// Filled during XML reading and consumed during data filling; all of these fields are
        /// recreated at the start of each Generate call.
        /// </summary>
        private IList<ParameterInfo> m_ParametersInfo;
        private IList<MessagesInfo> m_MessagesInfo;
        private MachineTechStateReportDO m_MachineReportDO;
        /// <summary>
        /// Machine local time taken from the express-diagnostic data; it supplies the timestamp and
        /// year/month folder of the output file.
        /// </summary>
        private DateTime m_DataTime;
        private string m_FilePrefix;

        public MachineTechStateReportGen(MachineReportSettings settings)
            : base(settings)
        {}

        protected override string Generate(XmlNode configNode, ReportsSCADAController reportsSCADAController)
        {
            // The lists are recreated so a second Generate call on the same instance does not add
            // to the parameters and messages of the first.
            m_ParametersInfo = new List<ParameterInfo>();
            m_MessagesInfo = new List<MessagesInfo>();
            m_MachineReportDO = new MachineTechStateReportDO();

            ReadDataFromXML(configNode, reportsSCADAController);
            FillDataObjects(reportsSCADAController);

            string filePath = GetReportFilePath(m_FilePrefix, reportsSCADAController.GetServerName(), m_DataTime);

            // An existing file is only logged; generation continues and writes to the same path.
            if (File.Exists(filePath))
            {
                Program.WriteToLog(string.Format(ResourceLoaderStr.GetString("OwerwriteReportFileFmt"), filePath));
            }

            MachineTechStateReport report = new MachineTechStateReport();
            report.CreateReport(m_MachineReportDO, filePath);

            return filePath;
        }

        /// <summary>
        /// ReportParams supplies the file prefix and title fields. The model picture and the Groups
        /// element are optional.
        /// </summary>
        private void ReadDataFromXML(XmlNode configNode, ReportsSCADAController reportsSCADAController)
        {
            XmlNode reportParamsNode = XmlHelper.GetTag(configNode, TagReportParams);
            m_FilePrefix = XmlHelper.GetAttr(reportParamsNode, AttrPrefix).Value;
            m_MachineReportDO.SystemName = XmlHelper.GetAttr(reportParamsNode, AttrSystemName).Value;
            m_MachineReportDO.ReportName = XmlHelper.GetAttr(reportParamsNode, AttrReportName).Value;

            // A relative picture path is resolved against the configured custom files folder. A
            // picture that fails to load is logged as an error and the report is produced without
            // it.
            XmlAttribute modelPictureAttr = XmlHelper.GetAttr(reportParamsNode, AttrMachineModelPicture);
            if (modelPictureAttr != null && !string.IsNullOrEmpty(modelPictureAttr.Value))
            {
                string filePath = modelPictureAttr.Value;
                if (!Path.IsPathRooted(filePath))
                {
                    filePath = Path.Combine(ScadaInstallInfoProvider.Info.Pathes.CfgCustomFiles, filePath);
                }

                try
                {
                    m_MachineReportDO.MachineModelPicture = new Bitmap(filePath);
                }
                catch (Exception ex)
                {
                    string message = string.Format(ResourceLoaderStr.GetString("LoadPictureErrorFmt"), filePath, ex.Message);
                    Program.WriteToLog(LogEventType.Error, message);
                }
            }

            // Without a Groups element the report carries only the header fields.
            XmlNode groupsNode = configNode.SelectSingleNode(TagGroups);
            if (groupsNode == null)
            {
                return;
            }
            foreach (XmlNode groupNode in groupsNode.SelectNodes(TagGroup))
            {
                MachineTechStateReportGroupDO groupDO = ReadGroupDataFromXML(groupNode);
                m_MachineReportDO.Groups.Add(groupDO);

                // Each group can have its own message section, which is parsed into that group's
                // Messages object.
                XmlNode messagesNode = groupNode.SelectSingleNode(TagMessages);
                if (messagesNode != null)
                {
                    ReadMessagesDataFromXML(messagesNode, groupDO.Messages);
                }
            }
        }
        /// <summary>
        /// Parameters are taken in document order. The first one always opens a subgroup, and
        /// NewSubgroup="true" starts a new one. For parameters A, B (NewSubgroup) and C, the
        /// subgroups are [A] and [B, C].
        /// </summary>
        private MachineTechStateReportGroupDO ReadGroupDataFromXML(XmlNode configNode)
        {
            MachineTechStateReportGroupDO groupDO = new MachineTechStateReportGroupDO();

            XmlAttribute attr;
            
            attr = XmlHelper.GetAttr(configNode, AttrName);
            groupDO.Name = attr.Value;

            XmlNode parametersNode = configNode.SelectSingleNode(TagParameters);
            if (parametersNode == null)
            {
                return groupDO;
            }
            MachineTechStateReportSubgroupDO subgroupDO = null;
            foreach (XmlNode parameterNode in parametersNode.SelectNodes(TagParameter))
            {
                // Read straight from Attributes, so a missing NewSubgroup attribute just keeps the
                // current subgroup.
                attr = parameterNode.Attributes[AttrNewSubgroup];
                if (attr != null && XmlHelper.GetValueAsBoolean(attr))
                {
                    subgroupDO = null;
                }
                if (subgroupDO == null)
                {
                    subgroupDO = new MachineTechStateReportSubgroupDO();
                    groupDO.Subgroups.Add(subgroupDO);
                }
                MachineTechStateReportPrameterDO paramDO = new MachineTechStateReportPrameterDO();
                subgroupDO.Prameters.Add(paramDO);

                XmlAttribute tagAttr = XmlHelper.GetAttr(parameterNode, AttrTag);
                ParameterInfo paramInfo = new ParameterInfo();
                paramInfo.Tag = tagAttr.Value;
                paramInfo.DO = paramDO;

                // The name is optional; an empty name is later replaced by the server's parameter
                // description.
                XmlAttribute nameAttr = XmlHelper.GetAttr(parameterNode, AttrName);
                if (nameAttr != null)
                {
                    paramDO.Name = nameAttr.Value;
                }

                XmlAttribute unitAttr = XmlHelper.GetAttr(parameterNode, AttrUnit);
                paramInfo.UnitType = XmlHelper.GetValueAsInt32(unitAttr);

                XmlAttribute precisionAttr = XmlHelper.GetAttr(parameterNode, AttrPrecision);
                paramInfo.Precision = XmlHelper.GetValueAsInt32(precisionAttr);
                // Precision must be between 0 and 10 inclusive; any other value raises an error
                // tied to the attribute.
                if (paramInfo.Precision < 0 || paramInfo.Precision > 10)
                {
                    throw XmlHelper.GetExceptionAttrInvalidValue(precisionAttr);
                }
                
                // Every parameter is recorded even if its tag repeats, so each occurrence gets its
                // own value later.
                m_ParametersInfo.Add(paramInfo);
            }

            return groupDO;
        }
        /// <summary>
        /// With Show false, no query is recorded and the group's message list stays empty.
        /// Otherwise the query is limited to this shop and machine and to non-terminated messages.
        /// Element numbers are optional, and a missing Filter or Elements node leaves ElementNums
        /// as it was created.
        /// </summary>
        private void ReadMessagesDataFromXML(XmlNode configNode, MachineTechStateReportMessagesDO messagesDO)
        {
            XmlAttribute attr = XmlHelper.GetAttr(configNode, AttrShow);
            if (!XmlHelper.GetValueAsBoolean(attr))
            {
                return;
            }
            MessagesInfo msgInfo = new MessagesInfo();
            m_MessagesInfo.Add(msgInfo);
            msgInfo.DO = messagesDO;

            msgInfo.Filter = new MessageJournalFilter();
            msgInfo.Filter.ShopID = m_Settings.ShopId;
            msgInfo.Filter.MachineNum = m_Settings.MachineId;
            msgInfo.Filter.OnlyNonTerminated = true;

            XmlAttribute countAttr = XmlHelper.GetAttr(configNode, AttrMaxCount);
            msgInfo.MessagesMaxCount = XmlHelper.GetValueAsInt32(countAttr);

            XmlNode filterNode = configNode.SelectSingleNode(TagFilter);
            if (filterNode == null)
            {
                return;
            }

            XmlNode elementsNode = filterNode.SelectSingleNode(TagElements);
            if (elementsNode == null)
            {
                return;
            }

            foreach (XmlNode elementNode in elementsNode.SelectNodes(TagElement))
            {
                XmlAttribute numberAttr = XmlHelper.GetAttr(elementNode, AttrNumber);
                msgInfo.Filter.ElementNums.Add(XmlHelper.GetValueAsUInt32(numberAttr));
            }
        }

        /// <summary>
        /// Returns the set of tags the server returned descriptors for. With no configured
        /// parameters it returns an empty set without querying the server. It also completes each
        /// parameter's name: the server description when none was configured, an error flag when
        /// the tag is unknown, and then a unit suffix or a unit-mismatch flag.
        /// </summary>
        private HashSet<string> FillDataObjectsParamsInfo(ReportsSCADAController reportsSCADAController)
        {
            IList<string> tagsRequest = GetRequestedTags(m_ParametersInfo);
            if (tagsRequest.Count <= 0)
            {
                return new HashSet<string>(tagsRequest);
            }

            IDictionary<int, Sdko2StateRecordDO> unitTypes = reportsSCADAController.GetHandbook("unit_type_info");

            HashSet<string> existingTags = new HashSet<string>();
            Sdko2ParameterDO[] parametersDO = reportsSCADAController.GetParameters(
                m_Settings.ShopId, m_Settings.MachineId, ConvertTags(tagsRequest));

            foreach (ParameterInfo parameterInfo in m_ParametersInfo)
            {
                Sdko2ParameterDO parameterDO = GetParameterDO(parametersDO, parameterInfo.Tag);

                if (parameterDO != null)
                {
                    existingTags.Add(parameterDO.Tag.TagTextID);

                    if (string.IsNullOrEmpty(parameterInfo.DO.Name))
                    {
                        parameterInfo.DO.Name = parameterDO.Description;
                    }
                }
                else
                {
                    parameterInfo.DO.Name = string.Format(
                        ResourceLoaderStr.GetString("TagErrorFlagFmt"), parameterInfo.Tag);
                    Program.WriteToLog(parameterInfo.DO.Name);
                }

                string unitTypeErrorFlag = null;
                // The unit check runs only for tags the server knows. A mismatch is logged with
                // both unit descriptions, and the name gets the error flag instead of a unit.
                if (parameterDO != null && parameterInfo.UnitType != (int)parameterDO.UnitType)
                {
                    string unitTypeError = string.Format(ResourceLoaderStr.GetString("UnitTypeError"),
                        parameterInfo.Tag,
                        GetUnitTypeErrFmt(unitTypes, (int)parameterDO.UnitType),
                        GetUnitTypeErrFmt(unitTypes, parameterInfo.UnitType));

                    Program.WriteToLog(unitTypeError);

                    unitTypeErrorFlag = ResourceLoaderStr.GetString("UnitTypeErrorFlag");
                }
                else if (IsDisplayedUnitType(parameterInfo.UnitType))
                {
                    Sdko2StateRecordDO unitTypeItem;
                    if (unitTypes.TryGetValue(parameterInfo.UnitType, out unitTypeItem))
                    {
                        unitTypeErrorFlag = unitTypeItem.Description;
                    }
                }

                if (!string.IsNullOrEmpty(unitTypeErrorFlag))
                {
                    parameterInfo.DO.Name = string.Format("{0}, {1}", parameterInfo.DO.Name, unitTypeErrorFlag);
                }
            }

            return existingTags;
        }

        /// <summary>
        /// Fills header fields first, then parameter names, then values and messages from the
        /// server.
        /// </summary>
        private void FillDataObjects(ReportsSCADAController reportsSCADAController)
        {
            Sdko2SystemInfoDO systemInfo = reportsSCADAController.GetSystemInfo();
            m_MachineReportDO.CompanyName = systemInfo.CompanyInfo.Description;
            m_MachineReportDO.PlantName = systemInfo.PlantInfo.Description;
            m_MachineReportDO.ShopName = reportsSCADAController.GetShopName(m_Settings.ShopId);
            m_MachineReportDO.MachineModel = reportsSCADAController.GetMachineModel(m_Settings.ShopId, m_Settings.MachineId);

            Sdko2MachineDO machineDO = reportsSCADAController.GetMachineDO(m_Settings.ShopId, m_Settings.MachineId);
            // The machine number is set only when the machine object is found; it is the last
            // digit run of the machine's description.
            if (machineDO != null)
            {
                m_MachineReportDO.MachineId = MachineNumberFromDescription(machineDO.Description);
            }

            HashSet<string> existingTags = FillDataObjectsParamsInfo(reportsSCADAController);
            // With no known tags, the method returns here, so neither values nor journal messages
            // are filled.
            if (existingTags.Count <= 0)
            {
                return;
            }
            IList<Tag1> tags = ConvertTags(existingTags);

            
            Program.WriteToLog(ResourceLoaderStr.GetString("LogMsgRequestDataED"));
            
            IExpressDiagnostics edData = reportsSCADAController.GetEDData(
                m_Settings.ShopId, m_Settings.MachineId, tags);

            EdDataHelper edDataHelper = new EdDataHelper(edData);

            // Reads the machine local time from the diagnostic data as a FILETIME;
            // DateTime.FromFileTime converts it to local time.
            Tag1 timeTag = new Tag1(TagConverter.MakeCommonIntTag(CommonTagIDs.MachineLocalTime));
            m_DataTime = DateTime.FromFileTime(edData.GetValueAsFileTime(timeTag));
            
            ParameterViewHandbooks handbook = reportsSCADAController.GetReportParameterHandbooks(
                m_Settings.ShopId, m_Settings.MachineId);

            foreach (ParameterInfo paramInfo in m_ParametersInfo)
            {
                // Tags the server did not know are skipped; their name already carries the error
                // flag and their value stays unset.
                if (!existingTags.Contains(paramInfo.Tag))
                {
                    continue;
                }

                Tag1 tag = new Tag1(paramInfo.Tag);
                string valueStr = edDataHelper.GetValueAsString(tag, paramInfo.Precision);
                Zenledor.DomainObjects.ValidityDataTypes validity = edData.GetValidity(tag);
                EventStatusTypes eventStatus = edData.GetEventStatus(tag);

                // Analog values look up their display entry by float value, validity and event
                // status, while discrete values use integer value and validity only.
                if (!edDataHelper.IsDiscrete(tag))
                {
                    Sdko2StateRecordDO addProps = handbook.GetFloatParamValueHandbookItem(
                        tag.TagID, edDataHelper.GetFloatValue(tag), validity, eventStatus);

                    FillParamValueData(paramInfo.DO, valueStr, addProps);
                }
                else
                {
                    Sdko2StateRecordDO addProps = handbook.GetIntegerParamValueHandbookItem(
                        tag.TagID, edDataHelper.GetIntegerValue(tag), validity);

                    FillParamValueData(paramInfo.DO, valueStr, addProps);
                }
            }
            
            
            foreach (MessagesInfo msgInfo in m_MessagesInfo)
            {
                Program.WriteToLog(ResourceLoaderStr.GetString("LogMsgGetJournalMessages"));
                
                // Depth and the time-limit type are set on each filter just before its own query.
                msgInfo.Filter.Depth = reportsSCADAController.GetMessageJournalViewDepth();
                msgInfo.Filter.RaiseTimeToType = MessageJournalTimeLimitTypes.MachineLocalTime;

                IDictionary<ulong, MessageJournalItemDO> messages = 
                    reportsSCADAController.GetJournalMessages(msgInfo.Filter);

                List<MessageJournalItemDO> messagesList = new List<MessageJournalItemDO>(messages.Values);
                // Sorts by ItemID in descending order, so the messages kept below are those with
                // the highest IDs.
                messagesList.Sort((x, y) =>
                {
                    if (x.ItemID < y.ItemID)
                    {
                        return 1;
                    }
                    if (x.ItemID > y.ItemID)
                    {
                        return -1;
                    }
                    return 0;
                });

                // Caps the count at the number of messages returned: MaxCount 20 with 5 messages
                // gives 5. A negative MaxCount adds no messages.
                if (msgInfo.MessagesMaxCount > messagesList.Count)
                {
                    msgInfo.MessagesMaxCount = messagesList.Count;
                }
                for (int i = 0; i < msgInfo.MessagesMaxCount; i++)
                {
                    MachineTechStateReportMessageDO msgDO = new MachineTechStateReportMessageDO();
                    msgInfo.DO.List.Add(msgDO);
                    msgDO.Occured = messagesList[i].StateBeginTime;
                    msgDO.Confirmed = messagesList[i].StateConfirmTime;

                    Sdko2StateRecordDO diagnosisItem = handbook.GetActiveDiagnsisHandbookItem(messagesList[i].DiagnosisCode);
                    if (diagnosisItem != null)
                    {
                        msgDO.Message = diagnosisItem.Description;
                        msgDO.BackColor = diagnosisItem.ColorRefBackground;
                        msgDO.ForeColor = diagnosisItem.ColorRefFont;
                    }
                    else
                    {
                        // An unknown diagnosis code is shown as "?(code)" and its colors are left
                        // unset.
                        msgDO.Message = string.Format("?({0})", messagesList[i].DiagnosisCode);
                    }
                }
            }
        }
        /// <summary>
        /// A handbook entry's description replaces the formatted value when present, and the
        /// entry's colors are always applied. With no entry, the raw value is shown as "?(value)"
        /// with no colors.
        /// </summary>
        private void FillParamValueData(MachineTechStateReportPrameterDO paramDO, string value, Sdko2StateRecordDO addProps)
        {
            if (addProps != null)
            {
                if (addProps.Description != null)
                {
                    paramDO.Value = addProps.Description;
                }
                else
                {
                    paramDO.Value = value;
                }

                paramDO.BackColor = addProps.ColorRefBackground;
                paramDO.ForeColor = addProps.ColorRefFont;
            }
            else
            {
                paramDO.Value = string.Format(DiscreteUnknownValFmt, value);
            }
        }

        /// <summary>
        /// Removes duplicate tags so each is requested once; the order follows HashSet enumeration,
        /// not configuration order.
        /// </summary>
        private IList<string> GetRequestedTags(IList<ParameterInfo> paramsInfo)
        {
            HashSet<string> tags = new HashSet<string>();
            foreach (ParameterInfo paramInfo in paramsInfo)
            {
                tags.Add(paramInfo.Tag);
            }
            return new List<string>(tags);
        }
    }
}
