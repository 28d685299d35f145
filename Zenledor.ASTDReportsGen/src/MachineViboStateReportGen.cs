/*
 * Builds one machine vibration-state report from a configuration XML node and SCADA data, and
 * returns the path of the written file. Generate resets the per-run state, then calls
 * ReadDataFromXML and FillDataObjects in that order. ReadDataFromXML builds the report's channel
 * and parameter objects and a flat list of ParameterInfo entries. Each entry shares its parameter
 * object with the report, so FillDataObjects writes names, limits, units and one value per column
 * straight into the report through that list. The first column can come from the current
 * diagnostics snapshot; every other column takes the raw or daily trend slice nearest to a target
 * time computed per column.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Zenledor.ASTDReports;
using Zenledor.ASTDReports.MachineVibroStateReport;
using Zenledor.ASTDReportsLib;
using Zenledor.DomainObjects;
using Zenledor.TagConversionUtilsLib;
using Zenledor.VD_SCADA_Facade_3_1;

namespace Zenledor.ASTDReportsGen
{
    class MachineViboStateReportGen : MachineReportGen
    {
        /// <summary>
        /// Pairs a configured tag with its unit, its display precision and the report's parameter
        /// object. DO is the same instance that sits in a channel's Prameters list, so anything
        /// written to DO shows up in the report.
        /// </summary>
        private class ParameterInfo
        {
            public string Tag { get; set; }
            public Int32 UnitType { get; set; }
            public Int32 Precision { get; set; }
            public MachineVibroStateReportPrameterDO DO { get; set; }
        }

        /// <summary>
        /// Lists the parameters of every kept channel in config order, tacho channels first. A tag
        /// that appears in two channels gets two entries; GetRequestedTags removes the duplicates
        /// before querying SCADA.
        /// </summary>
        private IList<ParameterInfo> m_ParametersInfo;

        private MachineVibroStateReportDO m_MachineReportDO;

        private readonly string TagStrings = "Strings";
        private readonly string AttrDate = "Date";
        private readonly string AttrTime = "Time";

        /// <summary>
        /// Can come from the constructor. If it is null, ReadDataFromXML reads it from the Settings
        /// node. It is never reset, so settings read on one Generate call are reused on later
        /// calls.
        /// </summary>
        private MachineReportSettingsT4 m_ReportSettings;

        private string m_FilePrefix;

        private readonly string TagSettings = "Settings";
        private readonly string TagChannels = "Channels";
        private readonly string TagTachoChannels = "TachoChannels";
        private readonly string TagVibroChannel = "VibroChannel";
        private readonly string AttrPointNum = "PointNum";
        private readonly string AttrDirection = "Direction";
        private readonly string TagParameters = "Parameters";
        private readonly string TagParameter = "Parameter";
        private readonly string AttrTag = "Tag";
        private readonly string AttrUnit = "Unit";
        private readonly string AttrPrecision = "Precision";
        private readonly string AttrName = "Name";

        /// <summary>
        /// Half-widths of the search window around a column's target time: 6 hours for absolute
        /// times and day steps, 2 days for week steps, 7 days for month steps. For example, a
        /// target of 12:00 with a day step is searched from 06:00 to 18:00.
        /// </summary>
        private readonly TimeSpan AbsRequestOffset = new TimeSpan(6, 0, 0);
        private readonly TimeSpan DayRequestOffset = new TimeSpan(6, 0, 0);
        private readonly TimeSpan WeekRequestOffset = new TimeSpan(2, 0, 0, 0);
        private readonly TimeSpan MonthRequestOffset = new TimeSpan(7, 0, 0, 0);

        /// <summary>
        /// reportSettings may be null; the Settings node of the config then supplies it during the
        /// first Generate call.
        /// </summary>
        public MachineViboStateReportGen(MachineReportSettings settings, MachineReportSettingsT4 reportSettings)
            : base(settings)
        {
            m_ReportSettings = reportSettings;
        }

        /// <summary>
        /// Runs the whole pipeline for one report. It must start by replacing m_ParametersInfo and
        /// m_MachineReportDO, because the readers and fillers append to them.
        /// </summary>
        protected override string Generate(XmlNode configNode, ReportsSCADAController reportsSCADAController)
        {
            m_ParametersInfo = new List<ParameterInfo>();
            m_MachineReportDO = new MachineVibroStateReportDO();

            // read and set data form xml & init m_ParametersInfo
            ReadDataFromXML(configNode, reportsSCADAController);

            // get data from SCADA & init m_MachineReportDO
            FillDataObjects(reportsSCADAController);

            // Takes the latest Time over all values for the file name. It stays DateTime.MinValue
            // when no values were allocated, which happens when no parameter was configured or
            // none was found in SCADA.
            DateTime lastData = DateTime.MinValue;
            foreach (MachineVibroStateReportChannelDO channel in m_MachineReportDO.Channels)
            {
                foreach (MachineVibroStateReportPrameterDO parameter in channel.Prameters)
                {
                    foreach (MachineVibroStateReportValueDO valueDO in parameter.Values)
                    {
                        if (lastData < valueDO.Time)
                        {
                            lastData = valueDO.Time;
                        }
                    }
                }
            }

            // generate report
            string fileName = GetReportFilePath(m_FilePrefix, reportsSCADAController.GetServerName(), lastData);
            // An existing report file is not an error; it is only logged, and CreateReport then
            // writes to the same path.
            if (File.Exists(fileName))
            {
                Program.WriteToLog(string.Format(ResourceLoaderStr.GetString("OwerwriteReportFileFmt"), fileName));
            }

            MachineVibroStateReport report = new MachineVibroStateReport();
            report.CreateReport(m_MachineReportDO, fileName);

            return fileName;
        }

        #region read and set data form xml & init m_ParametersInfo

        /// <summary>
        /// Fills the report header, the Date/Time strings and the settings, then builds the
        /// channels. Tacho channels are added before vibro channels, which fixes their order in the
        /// report.
        /// </summary>
        private void ReadDataFromXML(XmlNode configNode, ReportsSCADAController reportsSCADAController)
        {
            XmlNode node = XmlHelper.GetTag(configNode, TagReportParams);
            m_FilePrefix = XmlHelper.GetAttr(node, AttrPrefix).Value;
            m_MachineReportDO.SystemName = XmlHelper.GetAttr(node, AttrSystemName).Value;
            m_MachineReportDO.ReportName = XmlHelper.GetAttr(node, AttrReportName).Value;

            // Strings[0] holds the Date attribute value and Strings[1] holds the Time attribute
            // value.
            m_MachineReportDO.Strings = new string[2];
            XmlNode stringsNode = XmlHelper.GetTag(configNode, TagStrings);
            XmlAttribute attrDate = XmlHelper.GetAttr(stringsNode, AttrDate);
            m_MachineReportDO.Strings[0] = attrDate.Value;
            XmlAttribute attrTime = XmlHelper.GetAttr(stringsNode, AttrTime);
            m_MachineReportDO.Strings[1] = attrTime.Value;

            if (m_ReportSettings == null)
            {
                m_ReportSettings = ReadFromXMLSettingsT4(XmlHelper.GetTag(configNode, TagSettings));
            }

            // Channels is optional. Without it no ParameterInfo is created, and FillDataObjects
            // stops after the machine header.
            XmlNode channelsNode = configNode.SelectSingleNode(TagChannels);
            if (channelsNode == null)
            {
                return;
            }

            // tacho channels
            foreach (XmlNode tachoChannelNode in channelsNode.SelectNodes(TagTachoChannels))
            {
                MachineVibroStateReportChannelDO tachoChannel = ReadDataFromXML(tachoChannelNode);

                // A channel with no Parameters node (null) or no Parameter elements is dropped.
                // Every tacho channel that is kept gets the same resource group name.
                if (tachoChannel != null && tachoChannel.Prameters.Count > 0)
                {
                    tachoChannel.Name = ResourceLoaderStr.GetString("GroupNameTachoParameters");
                    m_MachineReportDO.Channels.Add(tachoChannel);
                }
            }

            // vibro channels
            IList<Sdko2VibroPointDO> vibroPoints = null;
            // The vibro point list is fetched lazily and at most once per call, and only if some
            // vibro channel has parameters.
            foreach (XmlNode vibroChannelNode in channelsNode.SelectNodes(TagVibroChannel))
            {
                MachineVibroStateReportChannelDO channel = ReadDataFromXML(vibroChannelNode);

                if (channel != null && channel.Prameters.Count > 0)
                {
                    // PointNum and Direction are read only for channels that are kept, and they
                    // are used only to build the channel's display name.
                    XmlAttribute pointNumAttr = XmlHelper.GetAttr(vibroChannelNode, AttrPointNum);
                    UInt32 pointNum = XmlHelper.GetValueAsUInt32(pointNumAttr);

                    XmlAttribute directionAttr = XmlHelper.GetAttr(vibroChannelNode, AttrDirection);
                    DirectionTypes direction = XmlHelper.GetValueAsEnum<DirectionTypes>(directionAttr, AttrDirection);

                    if (vibroPoints == null)
                    {
                        vibroPoints = reportsSCADAController.GetVibroPoints(m_Settings.ShopId, m_Settings.MachineId);
                    }
                    channel.Name = GetVibroPointChannelName(vibroPoints, pointNum, direction);

                    m_MachineReportDO.Channels.Add(channel);
                }
            }
        }

        /// <summary>
        /// Builds one channel from its Parameters/Parameter elements. Each element adds a parameter
        /// object to the channel and a matching ParameterInfo to m_ParametersInfo. It returns null
        /// when there is no Parameters node.
        /// </summary>
        private MachineVibroStateReportChannelDO ReadDataFromXML(XmlNode configNode)
        {
            MachineVibroStateReportChannelDO channel = new MachineVibroStateReportChannelDO();
            XmlNode parametersNode = configNode.SelectSingleNode(TagParameters);
            if (parametersNode == null)
            {
                return null;
            }

            foreach (XmlNode parameterNode in parametersNode.SelectNodes(TagParameter))
            {
                MachineVibroStateReportPrameterDO parameter = new MachineVibroStateReportPrameterDO();
                channel.Prameters.Add(parameter);

                XmlAttribute tag = XmlHelper.GetAttr(parameterNode, AttrTag);

                ParameterInfo parameterInfo = new ParameterInfo();
                parameterInfo.Tag = tag.Value;
                parameterInfo.DO = parameter;

                XmlAttribute nameAttr = XmlHelper.GetAttr(parameterNode, AttrName);
                // Name is optional. If it is left empty, FillDataObjectsParamsInfo later fills it
                // with the SCADA description.
                if (nameAttr != null)
                {
                    parameter.Name = nameAttr.Value;
                }

                XmlAttribute unitAttr = XmlHelper.GetAttr(parameterNode, AttrUnit);
                parameterInfo.UnitType = XmlHelper.GetValueAsInt32(unitAttr);

                // Precision is read through the Attributes indexer, so a missing attribute gives
                // null instead of going through the helper. An explicit value must be 0–10
                // inclusive or an exception is thrown. Without it, the precision comes from the
                // unit type.
                XmlAttribute precisionAttr = parameterNode.Attributes[AttrPrecision];
                if (precisionAttr != null)
                {
                    parameterInfo.Precision = XmlHelper.GetValueAsInt32(precisionAttr);
                    if (parameterInfo.Precision < 0 || parameterInfo.Precision > 10)
                    {
                        throw XmlHelper.GetExceptionAttrInvalidValue(precisionAttr);
                    }
                }
                else
                {
                    parameterInfo.Precision = GetDefaultPrecision(parameterInfo.UnitType);
                }

                m_ParametersInfo.Add(parameterInfo);
            }

            return channel;
        }

        /// <summary>
        /// Joins the low and high warning levels with "/". Low 2.8 and high 4.5 give "2.8/4.5", a
        /// high level alone gives "4.5", and if neither level exists the result is UndefinedValue.
        /// </summary>
        private string GetWarningRegionsString(Sdko2Regions regions)
        {
            string strLevels = string.Empty;
            if (regions.HaveLowWarningLevel)
            {
                strLevels = strLevels + regions.LowWarningLevel;
            }
            if (regions.HaveHighWarningLevel)
            {
                strLevels = strLevels + (string.IsNullOrEmpty(strLevels) ? "" : "/") + regions.HighWarningLevel;
            }

            if (string.IsNullOrEmpty(strLevels))
            {
                strLevels = UndefinedValue;
            }

            return strLevels;
        }

        /// <summary>
        /// Same rule as the warning string, applied to the alarm levels. Only a low alarm of 7
        /// gives "7".
        /// </summary>
        private string GetAlarmRegionsString(Sdko2Regions regions)
        {
            string strLevels = string.Empty;
            if (regions.HaveLowAlarmLevel)
            {
                strLevels = strLevels + regions.LowAlarmLevel;
            }
            if (regions.HaveHighAlarmLevel)
            {
                strLevels = strLevels + (string.IsNullOrEmpty(strLevels) ? "" : "/") + regions.HighAlarmLevel;
            }

            if (string.IsNullOrEmpty(strLevels))
            {
                strLevels = UndefinedValue;
            }

            return strLevels;
        }

        /// <summary>
        /// Finds the point by LogicNumber, then the first of its channels whose direction matches
        /// as an integer. Point 3 with channel description "V" and point description "Bearing"
        /// gives "3V: Bearing". If no point or direction matches, the result is "???".
        /// </summary>
        private string GetVibroPointChannelName(IList<Sdko2VibroPointDO> vibroPoints, UInt32 pointNum, DirectionTypes direction)
        {
            foreach (Sdko2VibroPointDO vibroPoint in vibroPoints)
            {
                if (vibroPoint.LogicNumber == pointNum)
                {
                    foreach (Sdko2VibroChannelDO vibroChannel in vibroPoint.Channels)
                    {
                        if ((int)vibroChannel.Direction == (int)direction)
                        {
                            return string.Format("{0}{1}: {2}", vibroPoint.LogicNumber, vibroChannel.Description, vibroPoint.Description);
                        }
                    }
                }
            }

            return "???";
        }

        /// <summary>
        /// Default number of decimal places for each unit type: 0 for shock pulse/tacho, 1 for both
        /// temperature scales, 2 for pressure and wavelength, and 3 for everything else.
        /// </summary>
        private int GetDefaultPrecision(int unitType)
        {
            switch ((UnitTypes)unitType)
            {
                case UnitTypes.ShockPulse:
                case UnitTypes.ShockTacho:
                    return 0;
                case UnitTypes.Temperature: // in C & in F
                case UnitTypes.TemperatureF:
                    return 1;
                case UnitTypes.Pressure:
                case UnitTypes.WaveLength:
                    return 2;
                case UnitTypes.BD_dB:
                    return 3;
                default: // all vibro types
                    return 3;
            }
        }

        #endregion

        /// <summary>
        /// Looks up every configured tag in SCADA. It sets the name if empty, the warning and alarm
        /// strings, and the unit text. It returns the TagTextIDs that were found. With no tags it
        /// returns an empty set and makes no SCADA call.
        /// </summary>
        private HashSet<string> FillDataObjectsParamsInfo(ReportsSCADAController reportsSCADAController)
        {
            IList<string> tags = GetRequestedTags();
            if (tags.Count <= 0)
            {
                return new HashSet<string>(tags);
            }

            IDictionary<int, Sdko2StateRecordDO> unitTypesHandbookData = reportsSCADAController.GetHandbook("unit_type_info");

            HashSet<string> requestedParameters = new HashSet<string>();
            // All distinct tags are fetched in one request; each ParameterInfo is then matched
            // against the result by its Tag.
            Sdko2ParameterDO[] parameterViewData = reportsSCADAController.GetParameters(m_Settings.ShopId, m_Settings.MachineId, ConvertTags(tags));
            foreach (var param in m_ParametersInfo)
            {
                Sdko2ParameterDO pvParameter = GetParameterDO(parameterViewData, param.Tag);
                if (pvParameter != null)
                {
                    // The set stores SCADA's TagTextID. Later code tests paramInfo.Tag against it,
                    // so a parameter counts as requested only when the two strings are equal.
                    requestedParameters.Add(pvParameter.Tag.TagTextID);

                    if (string.IsNullOrEmpty(param.DO.Name))
                    {
                        param.DO.Name = pvParameter.Description;
                    }

                    param.DO.WarningLevel = GetWarningRegionsString(pvParameter.Regions);
                    param.DO.AlarmLevel = GetAlarmRegionsString(pvParameter.Regions);
                }
                else
                {
                    // A tag unknown to SCADA gets an error-flag name, which also goes to the log.
                    // It is left out of the returned set, so it gets no values later.
                    param.DO.Name = string.Format(ResourceLoaderStr.GetString("TagErrorFlagFmt"), param.Tag);
                    Program.WriteToLog(param.DO.Name);
                }

                // When the configured unit differs from SCADA's unit, both unit descriptions are
                // logged and the unit cell shows an error flag. Otherwise the handbook description
                // is shown only for unit types where IsDisplayedUnitType is true.
                if (pvParameter != null && param.UnitType != (int)pvParameter.UnitType)
                {
                    string unitTypeError = string.Format(ResourceLoaderStr.GetString("UnitTypeError"),
                        param.Tag,
                        GetUnitTypeErrFmt(unitTypesHandbookData, (int)pvParameter.UnitType),
                        GetUnitTypeErrFmt(unitTypesHandbookData, param.UnitType));
                    Program.WriteToLog(unitTypeError);
                    param.DO.Unit = ResourceLoaderStr.GetString("UnitTypeErrorFlag");
                }
                else if (IsDisplayedUnitType(param.UnitType))
                {
                    Sdko2StateRecordDO unitType;
                    if (unitTypesHandbookData.TryGetValue(param.UnitType, out unitType))
                    {
                        param.DO.Unit = unitType.Description;
                    }
                }
            }

            return requestedParameters;
        }

        /// <summary>
        /// Fills the machine header, the parameter metadata and then the values for every column.
        /// It returns early when no tag was found, so Values stay empty and ColDataCount is not
        /// set.
        /// </summary>
        private void FillDataObjects(ReportsSCADAController reportsSCADAController)
        {
            // machine info
            Sdko2SystemInfoDO systemInfo = reportsSCADAController.GetSystemInfo();
            m_MachineReportDO.CompanyName = systemInfo.CompanyInfo.Description;
            m_MachineReportDO.PlantName = systemInfo.PlantInfo.Description;
            m_MachineReportDO.ShopName = reportsSCADAController.GetShopName(m_Settings.ShopId);
            m_MachineReportDO.MachineModel = reportsSCADAController.GetMachineModel(m_Settings.ShopId, m_Settings.MachineId);

            Sdko2MachineDO machineDO = reportsSCADAController.GetMachineDO(m_Settings.ShopId, m_Settings.MachineId);
            if (machineDO != null)
            {
                m_MachineReportDO.MachineId = MachineNumberFromDescription(machineDO.Description);
            }

            HashSet<string> requestedParameters = FillDataObjectsParamsInfo(reportsSCADAController);
            if (requestedParameters.Count <= 0)
            {
                return;
            }

            IList<Tag1> tags = ConvertTags(requestedParameters);

            Program.WriteToLog(ResourceLoaderStr.GetString("LogMsgRequestDataED"));

            // vibro channels
            IExpressDiagnostics edData = reportsSCADAController.GetEDData(m_Settings.ShopId, m_Settings.MachineId, tags);
            EdDataHelper edHelper = new EdDataHelper(edData);

            // time of last (first) column
            DateTime lastColTime = DateTime.MinValue;
            // Column 1's base time is either the diagnostics snapshot's NEW_DATA_TIME, converted
            // from FILETIME, or a fixed configured time.
            if (m_ReportSettings.Col1.LastData)
            {
                long timeTag = TagConverter.MakeCommonIntTag(CommonTagIDs.NEW_DATA_TIME);
                var lastColTimeRaw = edData.GetValueAsFileTime(new Tag1(timeTag));
                lastColTime = DateTime.FromFileTime(lastColTimeRaw);
            }
            else
            {
                lastColTime = m_ReportSettings.Col1.DataTime;
            }

            // Ranges are computed in column order because T4_2 columns move lastColTime by ref.
            // Relative steps therefore add up: base 10 Mar 12:00, then 1 day back gives 9 Mar
            // 12:00, then 1 week back gives 2 Mar 12:00. Cols must have at least ColDataCount
            // entries.
            DateTimeRange[] dateTimeRanges = new DateTimeRange[m_ReportSettings.ColDataCount];

            for (int i = 0; i < dateTimeRanges.Length; i++)
            {
                object colSettings = m_ReportSettings.Cols[i];

                if (colSettings is MachineReportSettingsT4_1)
                {
                    dateTimeRanges[i] = GetColSettingsRange((MachineReportSettingsT4_1)colSettings, lastColTime);
                }
                else if (colSettings is MachineReportSettingsT4_2)
                {
                    dateTimeRanges[i] = GetColSettingsRange((MachineReportSettingsT4_2)colSettings, ref lastColTime);
                }
                else
                {
                    throw new ArgumentException("MachineReportSettingsT4");
                }
            }

            // alocation resources for retrieved data
            foreach (ParameterInfo paramInfo in m_ParametersInfo)
            {
                // Each parameter gets exactly ColDataCount value slots, including tags not found
                // in SCADA, so indexing Values by column index is always in range.
                for (int i = 0; i < m_ReportSettings.ColDataCount; i++)
                {
                    paramInfo.DO.Values.Add(new MachineVibroStateReportValueDO());
                }
            }

            // retrive and set vibro data
            HashSet<long> intTags = new HashSet<long>(ConvertTags(tags));
            ParameterViewHandbooks parameterViewData = reportsSCADAController.GetReportParameterHandbooks(m_Settings.ShopId, m_Settings.MachineId);
            m_MachineReportDO.ColDataCount = m_ReportSettings.ColDataCount;
            for (int colDataIndex = 0; colDataIndex < dateTimeRanges.Length; colDataIndex++)
            {
                DateTimeRange dateTime = dateTimeRanges[colDataIndex];
                // The first column, when set to last data, reads the current snapshot instead of
                // trends. Its Time is the column's target time, not a per-value time.
                if (colDataIndex == 0 && m_ReportSettings.Col1.LastData) // last data
                {
                    foreach (var paramInfo in m_ParametersInfo)
                    {
                        if (requestedParameters.Contains(paramInfo.Tag))
                        {
                            paramInfo.DO.Values[colDataIndex].Time = dateTime.Specific;

                            Tag1 tag = new Tag1(paramInfo.Tag);
                            MachineVibroStateReportValueDO valueDO = paramInfo.DO.Values[colDataIndex];

                            string value = edHelper.GetValueAsString(tag, paramInfo.Precision);
                            ValidityDataTypes validity = edData.GetValidity(tag);
                            EventStatusTypes status = edData.GetEventStatus(tag);
                            // Continuous tags are looked up in the handbook by float value,
                            // validity and event status; discrete tags by integer value and
                            // validity only. The continue skips the discrete path.
                            if (!edHelper.IsDiscrete(tag))
                            {
                                Sdko2StateRecordDO addProps = parameterViewData.GetFloatParamValueHandbookItem(
                                    tag.TagID, edHelper.GetFloatValue(tag), validity, status);
                                FillValueData(valueDO, value, addProps);
                                continue;
                            }

                            Sdko2StateRecordDO addProps2 = parameterViewData.GetIntegerParamValueHandbookItem(
                                tag.TagID, edHelper.GetIntegerValue(tag), validity);
                            FillValueData(valueDO, value, addProps2);
                        }
                    }
                }
                else
                {
                    // absolute
                    Program.WriteToLog(string.Format(ResourceLoaderStr.GetString("LogMsgGetRetrospectiveRawTrendsData"), dateTime.Begin.ToString(DateTimeFormat),
                        dateTime.End.ToString(DateTimeFormat)));
                    // Every other column queries raw retrospective trends over the Begin–End
                    // window and picks the slice nearest the target time.
                    IDictionary<long, RawTrendBaseDO> trendsAbs = reportsSCADAController.GetRetrospectiveRawTrendsDataAbsInterval(m_Settings.ShopId, m_Settings.MachineId,
                        intTags, dateTime.Begin, dateTime.End);

                    DateTime timeAbs = GetNearestSliceDateTime(trendsAbs, dateTime.Specific);

                    // daily
                    DateTime timeDaily = dateTime.Specific;
                    Program.WriteToLog(string.Format(ResourceLoaderStr.GetString("LogMsgGetDailyRawTrendsData"), dateTime.Begin.ToString(DateTimeFormat),
                        dateTime.End.ToString(DateTimeFormat)));
                    // timeDaily is passed by ref, so after the call it holds whatever time the
                    // controller wrote there. That time is then compared and used as the column
                    // time.
                    IDictionary<long, TrendBaseDO> trendsDaily = reportsSCADAController.GetDailyRawTrendsDataAbsInterval(m_Settings.ShopId, m_Settings.MachineId,
                        intTags, dateTime.Begin, dateTime.End, ref timeDaily);

                    // When both sources have data, only the one whose time is closer to the target
                    // is kept; on a tie the daily data wins. Target 12:00, raw slice 11:00 and
                    // daily 14:00 give 1 h against 2 h, so the raw data is used.
                    if (trendsAbs.Count > 0 && trendsDaily.Count > 0)
                    {
                        // choice trend that has closer to user requested time data
                        TimeSpan absDataOffset = dateTime.Specific - timeAbs;
                        if (Math.Abs(absDataOffset.Ticks) < Math.Abs((dateTime.Specific - timeDaily).Ticks))
                        {
                            trendsDaily.Clear();
                        }
                        else
                        {
                            trendsAbs.Clear();
                        }
                    }

                    bool isDataRetrieved = false;
                    if (trendsAbs.Count > 0)
                    {
                        isDataRetrieved = FillDataColumn(colDataIndex, trendsAbs, timeAbs, intTags, parameterViewData);
                    }
                    else if (trendsDaily.Count > 0)
                    {
                        isDataRetrieved = FillDataColumn(colDataIndex, trendsDaily, timeDaily, intTags, parameterViewData);
                    }
                    else // no data
                    {
                        // With no data from either source, only tags that were requested are
                        // marked UndefinedValue. Tags without trend support keep an empty value.
                        foreach (ParameterInfo paramInfo in m_ParametersInfo)
                        {
                            // not all parameters retrieves by tag support in trandes, for example Temperature-In-F
                            if (intTags.Contains(TagConverter.StrTag2IntTag(paramInfo.Tag)))
                            {
                                paramInfo.DO.Values[colDataIndex].Value = UndefinedValue;
                            }
                        }
                    }

                    // If no parameter matched, every slot whose Time is still MinValue gets the
                    // target time, so the column still shows a date. When some data matched,
                    // unmatched slots keep MinValue.
                    if (!isDataRetrieved)
                    {
                        foreach (ParameterInfo paramInfo in m_ParametersInfo)
                        {
                            if (paramInfo.DO.Values[colDataIndex].Time == DateTime.MinValue)
                            {
                                paramInfo.DO.Values[colDataIndex].Time = dateTime.Specific;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills one column from raw trends at the chosen slice time. A missing trend gives
        /// UndefinedValue if the tag was requested. Otherwise the first sample within
        /// DateTimePrecisionMs is used, and no such sample gives UndefinedValue. It returns true if
        /// any parameter got a sample.
        /// </summary>
        private bool FillDataColumn(int colIndex, IDictionary<long, RawTrendBaseDO> trends, DateTime time, HashSet<long> requestedTags, ParameterViewHandbooks parameterViewData)
        {
            bool isAnyDataRetrieved = false;

            foreach (ParameterInfo paramInfo in m_ParametersInfo)
            {
                long tagID = TagConverter.StrTag2IntTag(paramInfo.Tag);

                // test trend contains data by tag and non empty
                RawTrendBaseDO trend;
                if (!trends.TryGetValue(tagID, out trend))
                {
                    if (requestedTags.Contains(tagID))
                    {
                        paramInfo.DO.Values[colIndex].Value = UndefinedValue;
                    }
                    continue;
                }
                // index of trend data in column
                int timeIndex = GetDateTimeIndex(trend, time);
                if (timeIndex < 0)
                {
                    paramInfo.DO.Values[colIndex].Value = UndefinedValue;
                    continue;
                }

                isAnyDataRetrieved = true;

                MachineVibroStateReportValueDO valueDO = paramInfo.DO.Values[colIndex];
                valueDO.Time = time;

                if (trend.TrendType == TrendType.Continuous)
                {
                    // value
                    var trendVals = (ContinuousRawTrendDO)trend;
                    float value = trendVals.Values[timeIndex];
                    Sdko2StateRecordDO addProps = parameterViewData.GetFloatParamValueHandbookItem(tagID, value,
                            (ValidityDataTypes)(int)trend.Validities[timeIndex],
                            (EventStatusTypes)(int)trendVals.States[timeIndex]);
                    // Continuous values are rounded to the parameter's precision before display;
                    // for example, 4.56789 at precision 2 shows as 4.57. Discrete values are shown
                    // as integers.
                    FillValueData(valueDO, Math.Round(value, paramInfo.Precision).ToString(), addProps);

                }
                else if (trend.TrendType == TrendType.Discrete)
                {
                    var trendVals = (DiscreteRawTrendDO)trend;
                    int value = trendVals.Values[timeIndex];
                    Sdko2StateRecordDO addProps = parameterViewData.GetIntegerParamValueHandbookItem(tagID, value,
                            (ValidityDataTypes)(int)trend.Validities[timeIndex]);
                    FillValueData(valueDO, value.ToString(), addProps);
                }
            }

            return isAnyDataRetrieved;
        }

        /// <summary>
        /// Daily trends hold one value per tag with its own time. A trend is accepted only if its
        /// time is within DateTimePrecisionMs of the chosen time; otherwise the slot shows
        /// UndefinedValue.
        /// </summary>
        private bool FillDataColumn(int colIndex, IDictionary<long, TrendBaseDO> trends, DateTime time, HashSet<long> requestedTags, ParameterViewHandbooks parameterViewData)
        {
            bool isAnyDataRetrieved = false;

            foreach (ParameterInfo paramInfo in m_ParametersInfo)
            {
                long tagID = TagConverter.StrTag2IntTag(paramInfo.Tag);

                // test trend contains data by tag
                TrendBaseDO trend;
                if (!trends.TryGetValue(tagID, out trend))
                {
                    if (requestedTags.Contains(tagID))
                    {
                        paramInfo.DO.Values[colIndex].Value = UndefinedValue;
                    }
                    continue;
                }
                // fit trend time by request time +/- precision
                DateTime time2 = DateTime.FromFileTime(trend.Time);
                if (Math.Abs((time2 - time).TotalMilliseconds) > DateTimePrecisionMs)
                {
                    paramInfo.DO.Values[colIndex].Value = UndefinedValue;
                    continue;
                }

                isAnyDataRetrieved = true;

                MachineVibroStateReportValueDO valueDO = paramInfo.DO.Values[colIndex];
                valueDO.Time = time;

                if (trend.TrendType == TrendType.Continuous)
                {
                    // value
                    var trendVals = (ContinuousTrendDO)trend;
                    float value = trendVals.Value;
                    Sdko2StateRecordDO addProps = parameterViewData.GetFloatParamValueHandbookItem(tagID, value,
                            (ValidityDataTypes)(int)trendVals.Validity, (EventStatusTypes)(int)trendVals.State);
                    FillValueData(valueDO, Math.Round(value, paramInfo.Precision).ToString(), addProps);
                }
                else if (trend.TrendType == TrendType.Discrete)
                {
                    var trendVals = (DiscreteTrendDO)trend;
                    paramInfo.DO.Values[colIndex].Value = trendVals.Value.ToString();
                    int value = trendVals.Value;
                    Sdko2StateRecordDO addProps = parameterViewData.GetIntegerParamValueHandbookItem(tagID, value,
                            (ValidityDataTypes)(int)trendVals.Validity);
                    FillValueData(valueDO, value.ToString(), addProps);
                }
            }

            return isAnyDataRetrieved;
        }

        /// <summary>
        /// A handbook item's Description, such as a state name, replaces the numeric text, and its
        /// colors are copied. With no handbook item, the value is wrapped in DiscreteUnknownValFmt
        /// and the colors are left unchanged.
        /// </summary>
        private void FillValueData(MachineVibroStateReportValueDO valueDO, string value, Sdko2StateRecordDO addProps)
        {
            if (addProps != null)
            {
                if (addProps.Description != null)
                {
                    valueDO.Value = addProps.Description;
                }
                else
                {
                    valueDO.Value = value;
                }
                valueDO.BackColor = addProps.ColorRefBackground;
                valueDO.ForeColor = addProps.ColorRefFont;
            }
            else
            {
                valueDO.Value = string.Format(DiscreteUnknownValFmt, value);
            }
        }

        /// <summary>
        /// Removes duplicate tags through a HashSet; the order of the returned list is not the
        /// config order.
        /// </summary>
        private IList<string> GetRequestedTags()
        {
            HashSet<string> tags = new HashSet<string>();
            foreach (var param in m_ParametersInfo)
            {
                tags.Add(param.Tag);
            }

            return new List<string>(tags);
        }

        /// <summary>
        /// Specific is the column's target time; Begin and End bound the window sent to the trend
        /// queries.
        /// </summary>
        private class DateTimeRange
        {
            public DateTime Specific { get; set; }
            public DateTime Begin { get; set; }
            public DateTime End { get; set; }

            public DateTimeRange(DateTime specific, DateTime begin, DateTime end)
            {
                this.Specific = specific;
                this.Begin = begin;
                this.End = end;
            }
        }

        /// <summary>
        /// A last-data column searches within ±DateTimePrecisionMs of prevTime. An absolute column
        /// searches ±6 hours around its DataTime. prevTime is not changed in either case.
        /// </summary>
        private DateTimeRange GetColSettingsRange(MachineReportSettingsT4_1 setings, DateTime prevTime)
        {
            if (setings.LastData)
            {
                return new DateTimeRange(prevTime, prevTime.AddMilliseconds(-DateTimePrecisionMs), prevTime.AddMilliseconds(DateTimePrecisionMs));
            }
            return new DateTimeRange(setings.DataTime, setings.DataTime - AbsRequestOffset, setings.DataTime + AbsRequestOffset);
        }

        /// <summary>
        /// A relative column steps prevTime back by PrevDataCount units and writes it back to the
        /// caller. For example, 31 Mar minus 1 month gives the end of February, because AddMonths
        /// clamps the day. An absolute column resets prevTime to its own DataTime.
        /// </summary>
        private DateTimeRange GetColSettingsRange(MachineReportSettingsT4_2 setings, ref DateTime prevTime)
        {
            if (setings.PrevData)
            {
                TimeSpan offset;
                switch (setings.PrevDataInterval)
                {
                    case MachineReportTimeInterval.Days:
                        prevTime = prevTime.AddDays(-setings.PrevDataCount);
                        offset = DayRequestOffset;
                        break;
                    case MachineReportTimeInterval.Weeks:
                        prevTime = prevTime.AddDays(-setings.PrevDataCount * 7);
                        offset = WeekRequestOffset;
                        break;
                    case MachineReportTimeInterval.Months:
                        prevTime = prevTime.AddMonths(-setings.PrevDataCount);
                        offset = MonthRequestOffset;
                        break;
                    default:
                        throw new ArgumentException("DataPrevUnit");
                }

                return new DateTimeRange(prevTime, prevTime - offset, prevTime + offset);
            }

            prevTime = setings.DataTime;
            return new DateTimeRange(setings.DataTime, setings.DataTime - AbsRequestOffset, setings.DataTime + AbsRequestOffset);
        }

        /// <summary>
        /// Scans every sample of every trend for the time closest to the target. Because the
        /// comparison uses &gt;=, a later-scanned sample wins ties. It returns MinValue when there
        /// are no samples.
        /// </summary>
        private DateTime GetNearestSliceDateTime(IDictionary<long, RawTrendBaseDO> trends, DateTime dateTime)
        {
            TimeSpan minOffset = TimeSpan.MaxValue;
            DateTime minDateTime = DateTime.MinValue;

            foreach (var trend in trends)
            {
                foreach (long time in trend.Value.Times)
                {
                    DateTime time2 = DateTime.FromFileTime(time);
                    TimeSpan offset = dateTime - time2;
                    if (Math.Abs(minOffset.Ticks) >= Math.Abs(offset.Ticks))
                    {
                        minOffset = offset;
                        minDateTime = time2;
                    }
                }
            }

            return minDateTime;
        }

        /// <summary>
        /// Returns the first sample index whose time is within DateTimePrecisionMs of dateTime, or
        /// -1 if there is none.
        /// </summary>
        private int GetDateTimeIndex(RawTrendBaseDO trend, DateTime dateTime)
        {
            for (int i = 0; i < trend.Times.Count; i++)
            {
                long time = trend.Times[i];
                DateTime time2 = DateTime.FromFileTime(time);
                if (Math.Abs((time2 - dateTime).TotalMilliseconds) <= DateTimePrecisionMs)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
