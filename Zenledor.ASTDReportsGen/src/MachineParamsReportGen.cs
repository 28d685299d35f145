/*
 * Builds a machine-parameters report file by reading group and parameter definitions from an XML
 * config node, querying the diagnostic server through the SCADA controller for names, units and
 * trend values, and passing the filled data objects to the report writer. Generate fixes the
 * order: ReadDataFromXML builds m_MachineReportDO and the flat m_ParametersInfo list, whose
 * entries reference the same parameter data objects, so FillDataObjects writes results straight
 * into the report tree. Each report column is a time window taken from the column settings. In
 * each window one shared timestamp nearest the column's target time is chosen, and every
 * parameter's value is read at exactly that timestamp.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

using Zenledor.DiagSrvInterface;


namespace Zenledor.ASTDReportsGen
{
    /// <summary>
    /// Report generator for column-based parameter snapshots. The base class supplies m_Settings
    /// (shop and machine ids), the report-parameter tag names and the formatting constants used
    /// here.
    /// </summary>
    class MachineParamsReportGen : MachineReportGen
    {
        /// <summary>
        /// Config attributes holding the "Date" and "Time" captions, which are stored in report
        /// Strings[0] and Strings[1].
        /// </summary>
        private readonly string TagStrings = "Strings";
        private readonly string AttrDate = "Date";
        private readonly string AttrTime = "Time";

        /// <summary>
        /// Holds the column settings, read only when no settings object was passed to the
        /// constructor.
        /// </summary>
        private readonly string TagSettings = "Settings";

        private readonly string TagGroups = "Groups";
        private readonly string TagGroup = "Group";

        private readonly string TagParameters = "Parameters";
        private readonly string TagParameter = "Parameter";
        private readonly string AttrTag = "Tag";
        private readonly string AttrSymbol = "Symbol";
        private readonly string AttrUnit = "Unit";
        private readonly string AttrRequirements = "Requirements";
        private readonly string AttrPrecision = "Precision";
        private readonly string AttrName = "Name";

        /// <summary>
        /// Links one configured parameter to its report data object. It keeps the config-only
        /// values (tag, expected unit type, rounding precision) that the report object does not
        /// hold.
        /// </summary>
        class ParameterInfo
        {
            public string Tag
            {
                get;
                set;
            }

            public int UnitType
            {
                get;
                set;
            }

            public int Precision
            {
                get;
                set;
            }

            /// <summary>
            /// Shared reference into m_MachineReportDO.Groups, so names, units and values set
            /// through this property appear in the generated report.
            /// </summary>
            public ASTDReports.MachineParamsReport.MachineParamsReportPrameterDO DO
            {
                get;
                set;
            }
        }

        /// <summary>
        /// One report column's query: Specific is the target time whose nearest trend slice is
        /// shown, and Begin/End bound the trend request around it.
        /// </summary>
        class DateTimeRange
        {
            public DateTime Specific
            {
                get;
                set;
            }

            public DateTime Begin
            {
                get;
                set;
            }

            public DateTime End
            {
                get;
                set;
            }

            public DateTimeRange(DateTime specific, DateTime begin, DateTime end)
            {
                Specific = specific;
                Begin = begin;
                End = end;
            }
        }

        /// <summary>
        /// Flat list of every configured parameter across all groups, in config order. The same tag
        /// may appear more than once, and each entry gets its own values.
        /// </summary>
        private List<ParameterInfo> m_ParametersInfo;
        private ASTDReports.MachineParamsReport.MachineParamsReportDO m_MachineReportDO;

        /// <summary>
        /// May be null after construction; ReadDataFromXML then loads it from the Settings node.
        /// Once set, it is reused by later Generate calls.
        /// </summary>
        private ASTDReportsLib.MachineReportSettingsT4 m_ReportSettings;

        /// <summary>
        /// The company and plant ids are filled by FillDataObjects from the system info, and
        /// FillDataObjectsParamsInfo needs them later, so that call order matters.
        /// </summary>
        private string m_FilePrefix;
        private uint m_CompanyId;
        private uint m_PlantId;

        /// <summary>
        /// Half-widths of the trend request window around a column's target time: 6 hours for
        /// absolute and daily columns, 2 days for weekly, 7 days for monthly.
        /// </summary>
        private readonly TimeSpan AbsRequestOffset = new TimeSpan(6, 0, 0);
        private readonly TimeSpan DayRequestOffset = new TimeSpan(6, 0, 0);
        private readonly TimeSpan WeekRequestOffset = new TimeSpan(2, 0, 0, 0);
        private readonly TimeSpan MonthRequestOffset = new TimeSpan(7, 0, 0, 0);

        /// <summary>
        /// reportSettings may be null, in which case the column settings come from the XML config
        /// when the report is generated.
        /// </summary>
        public MachineParamsReportGen(ASTDReportsLib.MachineReportSettings settings, ASTDReportsLib.MachineReportSettingsT4 reportSettings)
            : base(settings)
        {
            m_ReportSettings = reportSettings;
        }

        /// <summary>
        /// The parameter list and report object are rebuilt on each call, so repeated runs never
        /// accumulate groups. The file name uses the newest value time across all cells. If no cell
        /// got a time, for example when no tag was found on the server, that time stays
        /// DateTime.MinValue.
        /// </summary>
        protected override string Generate(XmlNode configNode, ReportsSCADAController reportsSCADAController)
        {
            m_ParametersInfo = new List<ParameterInfo>();
            m_MachineReportDO = new ASTDReports.MachineParamsReport.MachineParamsReportDO();

            ReadDataFromXML(configNode);

            FillDataObjects(reportsSCADAController);

            DateTime curDateTime = DateTime.MinValue;

            foreach (var group in m_MachineReportDO.Groups)
            {
                foreach (var param in group.Prameters)
                {
                    foreach (var value in param.Values)
                    {
                        if (curDateTime < value.Time)
                        {
                            curDateTime = value.Time;
                        }
                    }
                }
            }

            // An existing file is only logged and then overwritten by CreateReport.
            string filePath = GetReportFilePath(m_FilePrefix,
                reportsSCADAController.GetServerName(),
                curDateTime);
            // Warning in case of overwrite file
            if (File.Exists(filePath))
            {
                Program.WriteToLog(string.Format(ResourceLoaderStr.GetString("OwerwriteReportFileFmt"), filePath));
            }

            ASTDReports.MachineParamsReport.MachineParamsReport report = new ASTDReports.MachineParamsReport.MachineParamsReport();
            report.CreateReport(m_MachineReportDO, filePath);

            return filePath;
        }

        /// <summary>
        /// Reads the prefix, system and report names, captions, optional column settings, and the
        /// groups with their parameters. Every required attribute goes through XmlHelper.GetAttr,
        /// and a precision outside 0..10 throws.
        /// </summary>
        private void ReadDataFromXML(XmlNode configNode)
        {
            #region Read data from xml
            XmlNode reportParamsNode = XmlHelper.GetTag(configNode, TagReportParams);
            {
                // File prefix
                m_FilePrefix = XmlHelper.GetAttr(reportParamsNode, AttrPrefix).Value;
                m_MachineReportDO.SystemName = XmlHelper.GetAttr(reportParamsNode, AttrSystemName).Value;
                m_MachineReportDO.ReportName = XmlHelper.GetAttr(reportParamsNode, AttrReportName).Value;
            }

            // Index 0 holds the date caption and index 1 the time caption.
            m_MachineReportDO.Strings = new string[2];

            XmlNode stringsNode = XmlHelper.GetTag(configNode, TagStrings);
            {
                XmlAttribute dateAttr = XmlHelper.GetAttr(stringsNode, AttrDate);
                m_MachineReportDO.Strings[0] = dateAttr.Value;

                XmlAttribute timeAttr = XmlHelper.GetAttr(stringsNode, AttrTime);
                m_MachineReportDO.Strings[1] = timeAttr.Value;
            }

            // Settings passed to the constructor take precedence over the Settings node in the
            // XML.
            if(m_ReportSettings == null)
            {
                XmlNode settingsNode = XmlHelper.GetTag(configNode, TagSettings);
                m_ReportSettings = ReadFromXMLSettingsT4(settingsNode);
            }

            // A config without a Groups node still produces a report: header data only, no
            // parameters.
            XmlNode groupsNode = configNode.SelectSingleNode(TagGroups);
            if (groupsNode == null)
            {
                return; //---------------------------------------------------------->>
            }

            List<ASTDReports.MachineParamsReport.MachineParamsReportGroupDO> results = new List<ASTDReports.MachineParamsReport.MachineParamsReportGroupDO>();

            foreach (XmlNode groupNode in groupsNode.SelectNodes(TagGroup))
            {
                XmlAttribute groupNameAttr = XmlHelper.GetAttr(groupNode, AttrName);

                ASTDReports.MachineParamsReport.MachineParamsReportGroupDO groupDO = new ASTDReports.MachineParamsReport.MachineParamsReportGroupDO();
                // The group is added before its name is set. This works because it is a reference,
                // and it keeps the group order the same as in the config.
                m_MachineReportDO.Groups.Add(groupDO);

                groupDO.Name = groupNameAttr.Value;

                XmlNode paramsNode = groupNode.SelectSingleNode(TagParameters);
                if (paramsNode != null)
                {
                    foreach (XmlNode paramNode in paramsNode.SelectNodes(TagParameter))
                    {
                        ASTDReports.MachineParamsReport.MachineParamsReportPrameterDO paramDO = new ASTDReports.MachineParamsReport.MachineParamsReportPrameterDO();
                        groupDO.Prameters.Add(paramDO);

                        // Common setings
                        XmlAttribute paramTagAttr = XmlHelper.GetAttr(paramNode, AttrTag);
                        ParameterInfo paramInfo = new ParameterInfo();
                        paramInfo.Tag = paramTagAttr.Value;
                        paramInfo.DO = paramDO;

                        XmlAttribute paramNameAttr = XmlHelper.GetAttr(paramNode, AttrName);
                        // Name is optional here. When it is left empty, FillDataObjectsParamsInfo
                        // fills it with the server's parameter name.
                        if(paramNameAttr != null)
                        {
                            paramDO.Name = paramNameAttr.Value;
                        }

                        XmlAttribute symbolAttr = XmlHelper.GetAttr(paramNode, AttrSymbol);
                        paramDO.Symbol = symbolAttr.Value;

                        XmlAttribute unitAttr = XmlHelper.GetAttr(paramNode, AttrUnit);
                        paramInfo.UnitType = XmlHelper.GetValueAsInt32(unitAttr);

                        // Requirements is read straight from the attribute collection, so a
                        // missing attribute just leaves the field unset.
                        XmlAttribute requirementsAttr = paramNode.Attributes[AttrRequirements];
                        if (requirementsAttr != null)
                        {
                            paramDO.Requirements = requirementsAttr.Value;
                        }

                        XmlAttribute precisionAttr = XmlHelper.GetAttr(paramNode, AttrPrecision);
                        paramInfo.Precision = XmlHelper.GetValueAsInt32(precisionAttr);

                        // Limits rounding digits to 0..10. For example, Precision="3" shows a
                        // continual value 1.23456 as 1.235.
                        if (paramInfo.Precision < 0 || paramInfo.Precision > 10)
                        {
                            throw XmlHelper.GetExceptionAttrInvalidValue(precisionAttr);
                        }

                        // Only parameters that passed every check are tracked for data filling.
                        // Their DO is already in the group, so a later exception stops the whole
                        // read.
                        m_ParametersInfo.Add(paramInfo);
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Resolves each configured tag against the server's parameter properties, fills in missing
        /// names and units, and returns the set of tags the server knows. Only those tags are
        /// requested for data afterwards.
        /// </summary>
        private HashSet<string> FillDataObjectsParamsInfo(ReportsSCADAController reportsSCADAController)
        {
            var requestedTags = GetRequestedTags(m_ParametersInfo);
            // With no configured parameters, the server is not contacted and an empty set is
            // returned.
            if (requestedTags.Count <= 0)
            {
                return new HashSet<string>(requestedTags);
            }

            // Unit-type handbook keyed by the integer unit type, used both to show the unit
            // definition and to format mismatch messages.
            var unitTypeInfo = reportsSCADAController.DiagSrvGetHandbook("unit_type_info");
            HashSet<string> tagsFlt = new HashSet<string>();
            // Request parameter properties
            var paramPropsResult = reportsSCADAController.DiagSrvGetParameterProperties(m_CompanyId, m_PlantId, m_Settings.ShopId, m_Settings.MachineId,
                requestedTags);

            // A parameter that is not found gets an error-flag name and is left out of the
            // returned set. Its cells are then never filled with trend data.
            foreach (ParameterInfo paramInfo in m_ParametersInfo)
            {
                ParamPropertiesDO paramPropDO = GetParamPropertiesDO(paramPropsResult.ParamProperties, paramInfo.Tag);
                if (paramPropDO != null)
                {
                    // The server's own tag string goes into the set. Data requests and the
                    // reqTagList lookup later rely on it matching paramInfo.Tag.
                    tagsFlt.Add(paramPropDO.Tag);

                    // fill name
                    if(string.IsNullOrEmpty(paramInfo.DO.Name))
                    {
                        paramInfo.DO.Name = paramPropDO.Name;
                    }
                }
                else
                {
                    paramInfo.DO.Name =  string.Format(ResourceLoaderStr.GetString("TagErrorFlagFmt"), paramInfo.Tag);
                    Program.WriteToLog(paramInfo.DO.Name);
                }

                // Unit Type error
                if ((paramPropDO != null) && (paramInfo.UnitType != paramPropDO.UnintType))
                {
                    // If the configured unit type differs from the server's, a mismatch is logged
                    // and an error flag replaces the unit text, so the value is not shown under a
                    // wrong unit.
                    string errMsg = string.Format(ResourceLoaderStr.GetString("UnitTypeError"), paramInfo.Tag, GetUnitTypeErrFmt(unitTypeInfo, paramPropDO.UnintType), GetUnitTypeErrFmt(unitTypeInfo, paramInfo.UnitType));
                    Program.WriteToLog(errMsg);
                    paramInfo.DO.Unit = ResourceLoaderStr.GetString("UnitTypeErrorFlag");
                }
                // fill unit type
                else if (IsDisplayedUnitType(paramInfo.UnitType) &&
                    unitTypeInfo.TryGetValue(paramInfo.UnitType, out HandbookItem unitHI))
                {
                    // The unit text is set only for unit types that are displayed and present in
                    // the handbook; otherwise Unit stays unset.
                    paramInfo.DO.Unit = unitHI.Definition;
                }
            }

            // This set can be smaller than the requested tags, but never larger, since it holds
            // only tags that matched a requested one.
            return tagsFlt;
        }

        /// <summary>
        /// Fills header data, resolves parameters, then builds one time window per column and fills
        /// each parameter's cell for each column from the trend data.
        /// </summary>
        private void FillDataObjects(ReportsSCADAController reportsSCADAController)
        {
            // Must run before FillDataObjectsParamsInfo, which uses m_CompanyId and m_PlantId.
            var sysInfo = reportsSCADAController.GetSystemInfo();
            m_CompanyId = sysInfo.CompanyInfo.ID;
            m_PlantId = sysInfo.PlantInfo.ID;

            m_MachineReportDO.CompanyName = sysInfo.CompanyInfo.Description;
            m_MachineReportDO.PlantName = sysInfo.PlantInfo.Description;

            // Shop name
            m_MachineReportDO.ShopName = reportsSCADAController.GetShopName(m_Settings.ShopId);
            // Machine name and Model name
            var machineInfo = reportsSCADAController.DiagSrvGetMachineInfo(m_CompanyId, m_PlantId,
                m_Settings.ShopId, m_Settings.MachineId);
            // Only MachineInfo2 carries a model name; other info types show "???".
            if (machineInfo is MachineInfo2)
            {
                m_MachineReportDO.MachineModel = ((MachineInfo2)machineInfo).ModelName;
            }
            else
            {
                m_MachineReportDO.MachineModel = "???";
            }
            m_MachineReportDO.MachineId = MachineNumberFromDescription(machineInfo.Name);          

            var tagsFlt = FillDataObjectsParamsInfo(reportsSCADAController);

            // If no tag is known to the server, the method returns before any value cells are
            // created and ColDataCount is set. Parameters then have empty Values lists, and
            // Generate names the file with DateTime.MinValue.
            if (tagsFlt.Count <= 0)
            {
                return; //---------------------------------------------------------->>
            }

            // Convert Tags
            ConvertTags(tagsFlt);

            // Request Data
            DateTime dataTime = DateTime.MinValue;

            // Anchor time for the first column: the newest current-value timestamp when LastData
            // is set, falling back to DateTime.Now if the server returned no values; otherwise the
            // configured time.
            if (m_ReportSettings.Col1.LastData)
            {
                Program.WriteToLog(ResourceLoaderStr.GetString("LogMsgRequestDiagSrvCurrentData"));

                var datas = reportsSCADAController.DiagSrvGetParameterCurrentValues(m_Settings.ShopId, m_Settings.MachineId,
                    tagsFlt);

                foreach (var value in datas)
                {
                    if (dataTime < value.Time)
                    {
                        dataTime = value.Time;
                    }
                }

                if (dataTime == DateTime.MinValue)
                {
                    dataTime = DateTime.Now;
                }
            }
            else
            {
                dataTime = m_ReportSettings.Col1.DataTime;
            }

            // The anchor dataTime is passed by value to T4_1 columns but by reference to T4_2
            // columns, so each T4_2 column moves the anchor for every column after it. Example:
            // anchor 15 March 10:00, then a T4_2 column "1 day back" gives 14 March 10:00, and a
            // following "1 week back" column gives 7 March 10:00.
            DateTimeRange[] dateTimeRanges = new DateTimeRange[m_ReportSettings.ColDataCount];
            for (int i = 0; i < dateTimeRanges.Length; i++)
            {
                object col = m_ReportSettings.Cols[i]; ;

                if(col is ASTDReportsLib.MachineReportSettingsT4_1)
                {
                    dateTimeRanges[i] = GetColSettingsRange((ASTDReportsLib.MachineReportSettingsT4_1)col, dataTime);
                }
                else if(col is ASTDReportsLib.MachineReportSettingsT4_2)
                {
                    dateTimeRanges[i] = GetColSettingsRange((ASTDReportsLib.MachineReportSettingsT4_2)col, ref dataTime);
                }
                else
                {
                    // Any other settings type stops generation.
                    throw new ArgumentException("MachineReportSettings");
                }
            }

            // Fill ValueDO lists
            foreach (ParameterInfo paramInfo in m_ParametersInfo)
            {
                // One empty cell per column is created up front, so the column index i can address
                // Values[i] directly below.
                for (int i = 0; i < m_ReportSettings.ColDataCount; i++)
                {
                    paramInfo.DO.Values.Add(new ASTDReports.MachineParamsReport.MachineParamsReportValueDO());
                }
            }
            

            // The trend results are looked up by position in this list, so trends[k] is taken as
            // the data for reqTagList[k].
            IList<string> reqTagList = new List<string>(tagsFlt);
            {
                // Set only here, so the early return above leaves the report's column count unset.
                m_MachineReportDO.ColDataCount = m_ReportSettings.ColDataCount;

                // Request values for periods
                for (int i = 0; i < dateTimeRanges.Length; i++)
                {
                    DateTimeRange dateTimeRange = dateTimeRanges[i];

                    Program.WriteToLog(string.Format(ResourceLoaderStr.GetString("LogMsgRequestDiagSrvParameterTrends"), dateTimeRange.Begin.ToString(DateTimeFormat),
                        dateTimeRange.End.ToString(DateTimeFormat)));

                    // The window bounds are marked Local without converting their ticks before
                    // being sent to the server.
                    var trends = reportsSCADAController.DiagSrvGetParameterTrends(m_Settings.ShopId, m_Settings.MachineId, reqTagList,
                        DateTime.SpecifyKind(dateTimeRange.Begin, DateTimeKind.Local),
                        DateTime.SpecifyKind(dateTimeRange.End, DateTimeKind.Local),
                        RequestValdities.SumCount, TrendFormingTypes.MinCount);

                    // One common slice time per column is used for all parameters, so every row in
                    // a column shows the same moment. Parameters without a sample at exactly that
                    // time get UndefinedValue.
                    DateTime nearSliceDateTime = GetNearestSliceDateTime(trends, dateTimeRange.Specific);
                    bool trendDateTimeExist = false;

                    for (int t = 0; t < m_ParametersInfo.Count; t++)
                    {
                        // Fill Time
                        ParameterInfo paramInfo = m_ParametersInfo[t];

                        // Parameters whose tag was not found on the server are absent from
                        // reqTagList and are skipped, leaving their cell empty.
                        int paramIndex = reqTagList.IndexOf(paramInfo.Tag);

                        if (paramIndex >= 0)
                        {
                            var paramTrendBaseDO = trends[paramIndex];

                            // A negative index marks that this parameter has no sample at the
                            // shared slice time. The cell's Time is left unset in that case.
                            int dateTimeIndex = GetDateTimeIndex(paramTrendBaseDO, nearSliceDateTime);
                            if (dateTimeIndex < 0)
                            {
                                paramInfo.DO.Values[i].Value = UndefinedValue;
                                continue;
                            }

                            var handbook = reportsSCADAController.GetReportParameterHandbooks(m_Settings.ShopId, m_Settings.MachineId);
                            trendDateTimeExist = true;
                            var value = paramInfo.DO.Values[i];

                            // The FILETIME is converted as UTC and then only relabelled Local; the
                            // ticks are not shifted.
                            value.Time = DateTime.SpecifyKind(DateTime.FromFileTimeUtc(paramTrendBaseDO.Times[dateTimeIndex]), DateTimeKind.Local);
                            long intTag = Zenledor.TagConversionUtilsLib.TagConverter.StrTag2IntTag(paramInfo.Tag);

                            switch (paramTrendBaseDO.ParameterMeanType)
                            {
                                case ParameterMeanTypes.Continual:
                                    {
                                        var continualParamTrendDO = (ContinualParamTrendDO)paramTrendBaseDO;

                                        // When the trend has no status list for the value region,
                                        // the status stays 0.
                                        EventStatuses statuses = 0;
                                        IList<EventStatuses> trendStatuses;
                                        if(continualParamTrendDO.EventStatuses.TryGetValue(ParamRegionTypes.Value, out trendStatuses))
                                        {
                                            statuses = trendStatuses[dateTimeIndex];
                                        }

                                        float paramValue = continualParamTrendDO.Values[dateTimeIndex];
                                        var addPropsParamValue = handbook.GetFloatParamValueHandbookItem(intTag, paramValue,
                                            (Zenledor.DomainObjects.ValidityDataTypes)(int)paramTrendBaseDO.Validities[dateTimeIndex], Convert(statuses));

                                        // Rounding uses the configured precision. For example,
                                        // 12.3456 with precision 2 becomes "12.35". A handbook
                                        // description, when present, replaces this text.
                                        FillValueData(value, Math.Round(paramValue, paramInfo.Precision).ToString(), addPropsParamValue);
                                    }
                                    break;
                                case ParameterMeanTypes.Discrete:
                                    {
                                        var discreteParamTrendDO = (DiscreteParamTrendDO)paramTrendBaseDO;

                                        // Discrete values are shown as integers without rounding,
                                        // and no event status is passed to the handbook lookup.
                                        int paramValue = discreteParamTrendDO.Values[dateTimeIndex];
                                        var addPropsParamValue = handbook.GetIntegerParamValueHandbookItem(intTag, paramValue,
                                            (Zenledor.DomainObjects.ValidityDataTypes)(int)paramTrendBaseDO.Validities[dateTimeIndex]);

                                        FillValueData(value, paramValue.ToString(), addPropsParamValue);
                                    }

                                    break;
                                default:
                                    throw new ArgumentException("ParameterMeanType");
                            }//switch                                                       
                        }//if (paramIndex >= 0)
                    }//for

                    // Fill time values in corresponding parameter columns
                    if (!trendDateTimeExist)
                    {
                        // This runs only when no parameter had a sample at the slice time. Every
                        // unset cell then gets the column's target time, so the column still has a
                        // time to show. When some parameters did match, the unmatched cells keep
                        // DateTime.MinValue.
                        foreach (var paramInfo in m_ParametersInfo)
                        {
                            if (paramInfo.DO.Values[i].Time == DateTime.MinValue)
                            {
                                paramInfo.DO.Values[i].Time = dateTimeRange.Specific;
                            }
                        }
                    }
                }//for
            }
        }

        /// <summary>
        /// With handbook properties, their description (if any) replaces the raw text and their
        /// background and font colours are applied. Without them, the raw text is wrapped in
        /// DiscreteUnknownValFmt and the colours are left unchanged.
        /// </summary>
        private void FillValueData(ASTDReports.MachineParamsReport.MachineParamsReportValueDO valueDO, string value, VD_SCADA_Facade_3_1.Sdko2StateRecordDO addProps)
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
        /// Removes duplicate tags, since the same tag may be configured in several groups. The
        /// order of the returned list follows HashSet enumeration, not config order.
        /// </summary>
        private IList<string> GetRequestedTags(IList<ParameterInfo> paramsInfo)
        {
            HashSet<string> tagsUnicate = new HashSet<string>();

            foreach (var paramInfo in paramsInfo)
            {
                tagsUnicate.Add(paramInfo.Tag);
            }
            
            return new List<string>(tagsUnicate);
        }

        /// <summary>
        /// Handles T4_1 columns and never changes the caller's anchor.
        /// </summary>
        private DateTimeRange GetColSettingsRange(ASTDReportsLib.MachineReportSettingsT4_1 setings, DateTime prevTime)
        {
            // For "last data", the window is only ±DateTimePrecisionMs around the anchor. The
            // shown value must lie within that tolerance of the anchor.
            if (setings.LastData)
            {
                return new DateTimeRange(prevTime, prevTime.AddMilliseconds(-DateTimePrecisionMs),
                        prevTime.AddMilliseconds(DateTimePrecisionMs));
                
            }
            else
            {
                // For a fixed time, the window is ±6 hours around the configured time. For
                // example, 12:00 queries 06:00 to 18:00.
                return new DateTimeRange(setings.DataTime, setings.DataTime - AbsRequestOffset,
                    setings.DataTime + AbsRequestOffset);
            }
        }

        /// <summary>
        /// Handles T4_2 columns and moves the shared anchor through prevTime, so the order of the
        /// columns changes their times.
        /// </summary>
        private DateTimeRange GetColSettingsRange(ASTDReportsLib.MachineReportSettingsT4_2 setings, ref DateTime prevTime)
        {
            // Steps back PrevDataCount units from the current anchor. The window half-width grows
            // with the unit: 6 hours for days, 2 days for weeks, 7 days for months.
            if (setings.PrevData)
            {
                TimeSpan timeOffset;
                switch (setings.PrevDataInterval)
                {
                    case ASTDReportsLib.MachineReportTimeInterval.Days:                        
                        prevTime = prevTime.AddDays(-setings.PrevDataCount);
                        timeOffset = DayRequestOffset;
                        break;
                    case ASTDReportsLib.MachineReportTimeInterval.Weeks:                        
                        prevTime = prevTime.AddDays(-setings.PrevDataCount * 7);
                        timeOffset = WeekRequestOffset;
                        break;
                    case ASTDReportsLib.MachineReportTimeInterval.Months:                        
                        // AddMonths clamps to the end of the target month. For example, 31 March
                        // minus one month gives 28 or 29 February.
                        prevTime = prevTime.AddMonths(-setings.PrevDataCount);
                        timeOffset = MonthRequestOffset;
                        break;
                    default:
                        throw new ArgumentException("DataPrevUnit");
                }

                // The new anchor becomes this column's target time.
                return new DateTimeRange(prevTime, prevTime - timeOffset,
                    prevTime + timeOffset);
            }
            else
            {
                // A fixed-time column resets the anchor, so later relative columns count back from
                // this configured time.
                prevTime = setings.DataTime;
                return new DateTimeRange(setings.DataTime, setings.DataTime - AbsRequestOffset,
                    setings.DataTime + AbsRequestOffset);
            }
        }

        /// <summary>
        /// Searches every sample time of every trend for the one closest to the target time. If
        /// there are no samples at all, it returns DateTime.MinValue, which then matches no sample.
        /// </summary>
        private DateTime GetNearestSliceDateTime(ParamTrendBaseDO[] trends, DateTime dateTime)
        {
            TimeSpan timeResult = TimeSpan.MaxValue;
            DateTime dateTimeResult = DateTime.MinValue;

            foreach(var trend in trends)
            {
                foreach (var time in trend.Times)
                {
                    DateTime trendDateTime = DateTime.FromFileTimeUtc(time);
                    TimeSpan deltaTime = dateTime - trendDateTime;

                    // Using >= means that, when two times are equally close, the one scanned later
                    // wins. For example, with a target of 12:00 and samples at 11:00 and 13:00,
                    // the one met last is chosen.
                    if (Math.Abs(timeResult.Ticks) >= Math.Abs(deltaTime.Ticks))
                    {
                        timeResult = deltaTime;
                        dateTimeResult = trendDateTime;
                    }
                }
            }

            // The result is built with FromFileTimeUtc, so it matches GetDateTimeIndex, which
            // converts the same way.
            return dateTimeResult;
        }

        /// <summary>
        /// Linear search for the first sample whose converted time equals dateTime exactly; no
        /// tolerance is applied.
        /// </summary>
        private int GetDateTimeIndex(ParamTrendBaseDO paramTrendBaseDO, DateTime dateTime)
        {
            for (int i = 0; i < paramTrendBaseDO.Times.Count; i++)
            {
                DateTime parmTrendDateTime = DateTime.FromFileTimeUtc(paramTrendBaseDO.Times[i]);

                if(parmTrendDateTime == dateTime)
                {
                    return i;
                }
            }

            // -1 tells the caller that this trend has no sample at the shared slice time.
            return -1;
        }
    }
}
