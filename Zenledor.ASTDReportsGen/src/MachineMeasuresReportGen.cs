/*
 * Builds one machine measures report file from an XML configuration and data fetched through a
 * SCADA report controller. Generate resets the per-call state, parses the configured parameters
 * (each recorded in m_ParametersInfo together with the data object that will receive its values),
 * then fills those objects. It first looks up parameter metadata, then fetches a current-data
 * snapshot and trend data for each time column. ReadDataFromXML must run before FillDataObjects
 * because the fill step only iterates what parsing registered. The report is written under a name
 * built from the latest value time found across all filled parameters.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;

using Zenledor.ASTDReports.MachineMeasuresReport;
using Zenledor.ASTDReportsLib;
using Zenledor.DiagSrvInterface;
using Zenledor.DomainObjects;
using Zenledor.TagConversionUtilsLib;
using Zenledor.VD_SCADA_Facade_3_1;
using Quatemex.ASTD2.Sdko2PathesLib;

namespace Zenledor.ASTDReportsGen
{
	/// <summary>
	/// Keeps all per-report state in instance fields, so Generate rebuilds the parameter list and
	/// the report object on every call.
	/// </summary>
	class MachineMeasuresReportGen : MachineReportGen
	{
		/**************************************************************************/
		class ParameterInfo
		{
			/// <summary>
			/// One instance is created per Parameter element parsed. It links the configured tag
			/// string, unit type and display precision to the data object whose Values list gets
			/// one entry per time column. The same tag configured twice yields two entries.
			/// </summary>
			public string Tag{ get; set; }
			public int UnitType{ get; set; }
			public int Precision{ get; set; }
			public MachineMeasuresReportParameterDO DO{ get; set; }
		}

		/**************************************************************************/
		class DateTimeRange
		{
			/// <summary>
			/// Specific is the target time of a column; Begin and End bound the trend query window
			/// around it.
			/// </summary>
			public System.DateTime Specific { get; set; }
			public System.DateTime Begin { get; set; }
			public System.DateTime End { get; set; }

			public DateTimeRange(System.DateTime specific, System.DateTime begin, System.DateTime end)
			{
				this.Specific = specific;
				this.Begin = begin;
				this.End = end;
			}
		}

		/**************************************************************************/
		IList<ParameterInfo> m_ParametersInfo;
		/// <summary>
		/// Report data object handed to MachineMeasuresReport; recreated in each Generate call.
		/// </summary>
		MachineMeasuresReportDO m_MachineReportDO;
		/// <summary>
		/// Either supplied to the constructor or, when null, read from the Settings element.
		/// Because only null triggers the read, settings read once stay in place for later Generate
		/// calls.
		/// </summary>
		MachineReportSettingsT4 m_ReportSettings;

		/// <summary>
		/// Taken from the Prefix attribute of ReportParams and used only to build the output file
		/// path.
		/// </summary>
		string m_FilePrefix;

		private readonly string AttrMachineModelPicture = "MachineModelPicture";

		private readonly string TagStrings = "Strings";
		private readonly string AttrDate = "Date";
		private readonly string AttrTime = "Time";

		private readonly string TagSettings = "Settings";

		private readonly string TagVibroState = "VibroState";
		private readonly string TagVibroGroups = "VibroGroups";
		private readonly string TagParamGroups = "ParamGroups";

		private readonly string TagGroup = "Group";
		private readonly string TagColumns = "Columns";
		private readonly string TagColumn = "Column";
		private readonly string TagParameters = "Parameters";
		private readonly string TagParameter = "Parameter";

		private readonly string AttrTag = "Tag";
		private readonly string AttrUnit = "Unit";
		private readonly string AttrPrecision = "Precision";
		private readonly string AttrName = "Name";

		/// <summary>
		/// Each offset is applied on both sides of the target time. An absolute-time column
		/// therefore queries a 12 hour window, and a month-step column a 14 day window.
		/// </summary>
		private readonly TimeSpan AbsRequestOffset = new TimeSpan(6, 0, 0); //6h	
		private readonly TimeSpan DayRequestOffset = new TimeSpan(6, 0, 0); //6h
		private readonly TimeSpan WeekRequestOffset = new TimeSpan(2, 0, 0, 0); //2d
		private readonly TimeSpan MonthRequestOffset = new TimeSpan(7, 0, 0, 0); //7d


		/**************************************************************************/
		public MachineMeasuresReportGen(MachineReportSettings settings, MachineReportSettingsT4 reportSettings)
			: base(settings)
		{
			// A null reportSettings is allowed; ReadDataFromXML then reads the settings from the
			// configuration.
			m_ReportSettings = reportSettings;
		}

		/**************************************************************************/
		protected override string Generate(XmlNode configNode, ReportsSCADAController reportsSCADAController)
		{
			// Fresh containers prevent parameters and values from a previous Generate call from
			// leaking into this report.
			m_ParametersInfo = new List<ParameterInfo>();
			m_MachineReportDO = new MachineMeasuresReportDO();

			// Parsing must come first: FillDataObjects and all fill helpers walk m_ParametersInfo,
			// which only ReadDataFromXML populates.
			ReadDataFromXML(configNode);
			FillDataObjects(reportsSCADAController);

			//get report time
			var reportTime = DateTime.MinValue;
			// The report time is the latest Time among the vibro state values and every parameter
			// value in both group kinds. If no parameter tag was found, the value lists stay empty
			// and the time remains DateTime.MinValue.
			foreach (var value in m_MachineReportDO.Measure.VibroState.Values)
			{
				if (reportTime < value.Time) reportTime = value.Time;
			}
			foreach (var group in m_MachineReportDO.Measure.VibroGroups)
			{
				foreach (var column in group.Columns)
				{
					foreach (var parameter in column.Parameters)
					{
						foreach (var value in parameter.Values)
						{
							if (reportTime < value.Time) reportTime = value.Time;
						}
					}
				}
			}
			foreach (var group in m_MachineReportDO.Measure.ParamGroups)
			{
				foreach (var column in group.Columns)
				{
					foreach (var parameter in column.Parameters)
					{
						foreach (var value in parameter.Values)
						{
							if (reportTime < value.Time) reportTime = value.Time;
						}
					}
				}
			}
			// An existing file with the same path is not an error; it is logged and then
			// overwritten by CreateReport.
			var file = GetReportFilePath(m_FilePrefix, reportsSCADAController.GetServerName(), reportTime);
			if (File.Exists(file))
			{
				Program.WriteToLog(String.Format(ResourceLoaderStr.GetString("OwerwriteReportFileFmt"), file));
			}

			var rptGen = new MachineMeasuresReport();
			rptGen.CreateReport(m_MachineReportDO, file);

			return file;
		}

		/**************************************************************************/
		void ReadDataFromXML(XmlNode configNode)
		{
			// Prefix, SystemName and ReportName are dereferenced with .Value directly, so these
			// attributes must be present.
			var reportParams = XmlHelper.GetTag(configNode, TagReportParams);
			m_FilePrefix = XmlHelper.GetAttr(reportParams, AttrPrefix).Value;

			m_MachineReportDO.SystemName = XmlHelper.GetAttr(reportParams, AttrSystemName).Value;
			m_MachineReportDO.ReportName = XmlHelper.GetAttr(reportParams, AttrReportName).Value;
			var attrMachinePicture = XmlHelper.GetAttr(reportParams, AttrMachineModelPicture);
			// The picture is optional. A relative path is resolved against the custom
			// configuration folder. A load failure is logged as a warning and the report is
			// produced without a picture.
			if (attrMachinePicture != null && !string.IsNullOrEmpty(attrMachinePicture.Value))
			{
				string pilctureFile = attrMachinePicture.Value;
				if (!Path.IsPathRooted(pilctureFile))
				{
					pilctureFile =
						Path.Combine(ScadaInstallInfoProvider.Info.Pathes.CfgCustomFiles, pilctureFile);
				}

				try
				{
					m_MachineReportDO.MachineModelPicture = new Bitmap(pilctureFile);
				}
				catch (System.Exception ex)
				{
					string errMsg =
						String.Format(ResourceLoaderStr.GetString("LoadPictureErrorFmt"), pilctureFile, ex.Message);
					Program.WriteToLog(VD_SCADA_Facade_3_1.LogEventType.Warning, errMsg);
				}
			}

			// Index 0 holds the Date label and index 1 the Time label, both taken from the Strings
			// element.
			m_MachineReportDO.Strings = new string[2];
			var resStrings = XmlHelper.GetTag(configNode, TagStrings);
			XmlAttribute attr = XmlHelper.GetAttr(resStrings, AttrDate);
			m_MachineReportDO.Strings[0] = attr.Value;
			attr = XmlHelper.GetAttr(resStrings, AttrTime);
			m_MachineReportDO.Strings[1] = attr.Value;

			// Configuration settings are used only when none were passed to the constructor.
			if (m_ReportSettings == null)
			{
				m_ReportSettings = ReadFromXMLSettingsT4(XmlHelper.GetTag(configNode, TagSettings));
			}

			// The single VibroState parameter goes through ReadParameterFromXML like any other, so
			// it joins m_ParametersInfo and is queried and filled the same way.
			var tagVibroState = XmlHelper.GetTag(configNode, TagVibroState);
			var tagParameter = XmlHelper.GetTag(tagVibroState, TagParameter);
			m_MachineReportDO.Measure.VibroState = ReadParameterFromXML(tagParameter);

			// Both group sections are optional. Groups without usable columns are not added to the
			// report, but their parameters were already registered in m_ParametersInfo during
			// parsing and are still queried.
			var vibroGroups = configNode.SelectSingleNode(TagVibroGroups);
			if (vibroGroups != null)
			{
				foreach (XmlNode groupNode in vibroGroups.SelectNodes(TagGroup))
				{
					MachineMeasuresReportGroupDO group = ReadGroupFromXML(groupNode);
					if (null != group && group.Columns.Count > 0)
					{
						m_MachineReportDO.Measure.VibroGroups.Add(group);
					}
				}
			}

			var paramGroups = configNode.SelectSingleNode(TagParamGroups);
			if (paramGroups != null)
			{
				foreach (XmlNode groupNode in paramGroups.SelectNodes(TagGroup))
				{
					MachineMeasuresReportGroupDO group = ReadGroupFromXML(groupNode);
					if (null != group && group.Columns.Count > 0)
					{
						m_MachineReportDO.Measure.ParamGroups.Add(group);
					}
				}
			}
		}

		/**************************************************************************/
		MachineMeasuresReportGroupDO ReadGroupFromXML(XmlNode configNode)
		{
			// Name is optional. The method returns null when there is no Columns element, and it
			// skips columns that have no parameters, so the caller may receive a group with zero
			// columns.
			var groupDO = new MachineMeasuresReportGroupDO();
			XmlAttribute attrName = XmlHelper.GetAttr(configNode, AttrName);
			if (attrName != null)
			{
				groupDO.Name = attrName.Value;
			}

			var columns = configNode.SelectSingleNode(TagColumns);
			if (null == columns) return null;
			foreach (XmlNode columnNode in columns.SelectNodes(TagColumn))
			{
				MachineMeasuresReportColumnDO column = ReadColumnFromXML(columnNode);
				if ((null != column) && (column.Parameters.Count > 0))
				{
					groupDO.Columns.Add(column);
				}
			}
			return groupDO;
		}

		/**************************************************************************/
		MachineMeasuresReportColumnDO ReadColumnFromXML(XmlNode configNode)
		{
			var columnDO = new MachineMeasuresReportColumnDO();
			XmlAttribute attrName = XmlHelper.GetAttr(configNode, AttrName);
			if (attrName != null)
			{
				// Literal backslash-n sequences in the attribute become real line breaks; for
				// example "Speed\nRPM" is rendered on two lines.
				columnDO.Name = attrName.Value.Replace(@"\n", "\n");
			}

			var parameters = configNode.SelectSingleNode(TagParameters);
			// Returns null when the Parameters element is absent. A column whose Parameters
			// element has no Parameter children returns empty and is dropped by ReadGroupFromXML.
			if (null == parameters) return null;
			foreach (XmlNode parameterNode in parameters.SelectNodes(TagParameter))
			{
				MachineMeasuresReportParameterDO parameterDO = ReadParameterFromXML(parameterNode);
				if (null != parameterDO)
				{
					columnDO.Parameters.Add(parameterDO);
				}
			}
			return columnDO;
		}

		/**************************************************************************/
		MachineMeasuresReportParameterDO ReadParameterFromXML(XmlNode tagParameter)
		{
			// Tag and Unit are read unconditionally. Precision is optional but, when given, must
			// lie in 0..10 inclusive, otherwise an invalid-attribute exception stops parsing.
			// Without it the unit type decides the number of decimals.
			var parameterDO = new MachineMeasuresReportParameterDO();

			var attrTag = XmlHelper.GetAttr(tagParameter, AttrTag);
			var paramInfo = new ParameterInfo { Tag = attrTag.Value, DO = parameterDO};

			var attrUnit = XmlHelper.GetAttr(tagParameter, AttrUnit);
			paramInfo.UnitType = XmlHelper.GetValueAsInt32(attrUnit);

			var attrPrecision = tagParameter.Attributes[AttrPrecision];
			if (attrPrecision != null)
			{
				paramInfo.Precision = XmlHelper.GetValueAsInt32(attrPrecision);
				if (paramInfo.Precision < 0 || paramInfo.Precision > 10)
				{
					throw XmlHelper.GetExceptionAttrInvalidValue(attrPrecision);
				}
			}
			else
			{
				paramInfo.Precision = GetDefaultPrecision(paramInfo.UnitType);
			}

			// Registration here is what makes the parameter take part in data requests,
			// independent of whether its column or group is later kept.
			m_ParametersInfo.Add(paramInfo);

			return parameterDO;
		}

		/**************************************************************************/
		int GetDefaultPrecision(int unitType)
		{
			// Maps a unit type to its default decimal count. For example, Current gives 2 and
			// Pressure gives 1, while any unit type not listed, including unknown integers, gives
			// 3.
			var unit = (UnitTypes)unitType;
			switch (unit)
			{
				case UnitTypes.Normalized: return 0;
				case UnitTypes.Current: return 2;
				case UnitTypes.Tangage: return 2;
				case UnitTypes.Voltage: return 0;
				case UnitTypes.Moving: return 1;
				case UnitTypes.Temperature: return 0;
				case UnitTypes.RotationSpeed: return 1;
				case UnitTypes.Pressure: return 1;
				default: return 3;
			}
		}


		/************************************************************************************************
		* Fill DataObjects Block
		* ***********************************************************************************************/
		/**************************************************************************/
		HashSet<string> FillDataObjectsParamsInfo(ReportsSCADAController reportsSCADAController)
		{
			// Tags are deduplicated before the metadata request. With no parameters the method
			// returns an empty set, and FillDataObjects then stops before requesting any data.
			var requestedTags = GetRequestedTags();
			if (requestedTags.Count <= 0) return new HashSet<string>(requestedTags);

			var unitTypesHandbook = reportsSCADAController.GetHandbook("unit_type_info");
			var convertedTags = new HashSet<string>();
			Sdko2ParameterDO[] parametersData = reportsSCADAController.GetParameters(m_Settings.ShopId,
				m_Settings.MachineId, ConvertTags(requestedTags));
			foreach (var paramInfo in m_ParametersInfo)
			{
				var paramDO = GetParameterDO(parametersData, paramInfo.Tag);
				if (paramDO != null)
				{
					// The returned set holds the tag text of every parameter the controller knows.
					// FillDataObjects uses it both to build the data request and to decide which
					// parameters get current values.
					convertedTags.Add(paramDO.Tag.TagTextID);
					if (String.IsNullOrEmpty(paramInfo.DO.Name))
					{
						// A configured name is kept; the controller description only fills an
						// empty name.
						paramInfo.DO.Name = paramDO.Description;
					}
				}
				else
				{
					// An unknown tag replaces the parameter name with an error flag text, so the
					// problem is visible in the report as well as in the log.
					paramInfo.DO.Name = String.Format(ResourceLoaderStr.GetString("TagErrorFlagFmt"), paramInfo.Tag);
					Program.WriteToLog(paramInfo.DO.Name);
				}

				// The unit check runs only for found parameters. On a mismatch the unit cell shows
				// an error flag instead of a unit name, and the log lists both the actual and the
				// configured unit descriptions.
				if (paramDO != null && paramInfo.UnitType != (int) paramDO.UnitType)
				{
					var strErr = String.Format(ResourceLoaderStr.GetString("UnitTypeError"), paramInfo.Tag,
						GetUnitTypeErrFmt(unitTypesHandbook, (int) paramDO.UnitType), GetUnitTypeErrFmt(unitTypesHandbook, paramInfo.UnitType));
					Program.WriteToLog(strErr);
					paramInfo.DO.Unit = ResourceLoaderStr.GetString("UnitTypeErrorFlag");
				}
				else if (IsDisplayedUnitType(paramInfo.UnitType))
				{
					Sdko2StateRecordDO unitType;
					if (unitTypesHandbook.TryGetValue(paramInfo.UnitType, out unitType))
					{
						paramInfo.DO.Unit = unitType.Description;
					}
				}
			}

			return convertedTags;
		}

		/**************************************************************************/
		void FillDataObjects(ReportsSCADAController reportsSCADAController)
		{
			// Header data comes from the controller independently of the configured parameters.
			var systemInfo = reportsSCADAController.GetSystemInfo();
			m_MachineReportDO.CompanyName = systemInfo.CompanyInfo.Description;
			m_MachineReportDO.PlantName = systemInfo.PlantInfo.Description;
			m_MachineReportDO.ShopName = reportsSCADAController.GetShopName(m_Settings.ShopId);
			m_MachineReportDO.MachineModel = reportsSCADAController.GetMachineModel(m_Settings.ShopId, m_Settings.MachineId);
			var machineInfo = reportsSCADAController.GetMachineDO(m_Settings.ShopId, m_Settings.MachineId);
			if (machineInfo != null)
			{
				m_MachineReportDO.MachineId = MachineNumberFromDescription(machineInfo.Description);
			}

			var convertedTags = FillDataObjectsParamsInfo(reportsSCADAController);
			// Without any known tag no data is requested, and every parameter keeps an empty
			// Values list.
			if (convertedTags.Count <= 0) return;

			var requestedTags = ConvertTags(convertedTags);
			Program.WriteToLog(ResourceLoaderStr.GetString("LogMsgRequestDataED"));
			var edData = reportsSCADAController.GetEDData(m_Settings.ShopId, m_Settings.MachineId, requestedTags);
			var edDataHelper = new EdDataHelper(edData);

			//initialize col time data
			DateTime prevTime = DateTime.MinValue; //для 'последние данные'
			// The base time for the column chain is either the last calculation time stored in the
			// current data (a file time) or the fixed time of the first column.
			if (m_ReportSettings.Col1.LastData)
			{
				var timeTagLongComm = TagConverter.MakeCommonIntTag(CommonTagIDs.LastCalculationTime_TaskUnknown);
				prevTime = DateTime.FromFileTime(edData.GetValueAsFileTime(new Tag1(timeTagLongComm)));
			}
			else
			{
				prevTime = m_ReportSettings.Col1.DataTime;
			}
			
			//fill date-time for rows
			DateTimeRange[] datesRanges = new DateTimeRange[m_ReportSettings.ColDataCount];
			for (int j = 0; j < datesRanges.Length; ++j)
			{
				object o = m_ReportSettings.Cols[j];
				if (o is MachineReportSettingsT4_1)
				{
					datesRanges[j] = GetColSettingsRange((MachineReportSettingsT4_1) o, prevTime);
				}
				else if (o is MachineReportSettingsT4_2)
				{
					datesRanges[j] = GetColSettingsRange((MachineReportSettingsT4_2) o, ref prevTime);
				}
				else
				{
					// Only the two column settings types are supported; any other entry aborts the
					// whole report.
					throw new System.ArgumentException("MachineReportSettingsT4");
				}
			}

			//columns fill
			foreach (var paramInfo in m_ParametersInfo)
			{
				for (var j = 0; j < m_ReportSettings.ColDataCount; ++j)
				{
					paramInfo.DO.Values.Add(new MachineMeasuresReportValueDO());
				}
			}

			//rows
			var convertedStrTags = new HashSet<long>(ConvertTags(requestedTags));
			var parameterViewData = reportsSCADAController.GetReportParameterHandbooks(m_Settings.ShopId, m_Settings.MachineId);
			m_MachineReportDO.RowDataCount = m_ReportSettings.ColDataCount;
			for (int i = 0; i < datesRanges.Length; ++i)
			{
				var dtRange = datesRanges[i];
				// When the first column is configured as latest data, it is filled from the
				// current data snapshot instead of from trends, and only for parameters whose tag
				// was found.
				if (i == 0 && m_ReportSettings.Col1.LastData)
				{
					foreach (var paramInfo in m_ParametersInfo)
					{
						if (!convertedTags.Contains(paramInfo.Tag)) continue;

						paramInfo.DO.Values[i].Time = dtRange.Specific;
						var tagLong = new Tag1(paramInfo.Tag);
						var valueDO = paramInfo.DO.Values[i];
						var value = edDataHelper.GetValueAsString(tagLong, paramInfo.Precision);
						var val = edData.GetValidity(tagLong);
						var state = edData.GetEventStatus(tagLong);
						// Float parameters are looked up with both validity and event state,
						// discrete ones with validity only. The resulting handbook record decides
						// the display text and colours.
						if (!edDataHelper.IsDiscrete(tagLong))
						{
							var addF = parameterViewData.GetFloatParamValueHandbookItem(tagLong.TagID,
								edDataHelper.GetFloatValue(tagLong), val, state);
							FillValueData(valueDO, value, addF);
						}
						else
						{
							var addI =
								parameterViewData.GetIntegerParamValueHandbookItem(tagLong.TagID,
									edDataHelper.GetIntegerValue(tagLong), val);
							FillValueData(valueDO, value, addI);
						}
					}
				}
				else
				{
					// first try to get absolute time row, e.g. time point has actually been recorded
					Program.WriteToLog(String.Format(ResourceLoaderStr.GetString("LogMsgGetRetrospectiveRawTrendsData"),
						dtRange.Begin.ToString(DateTimeFormat), dtRange.End.ToString(DateTimeFormat)));
					// Every other column queries two sources over the same window: retrospective
					// raw trends and daily trends. The nearest recorded retrospective slice is
					// computed from the returned samples, while the daily call reports its slice
					// time through the ref argument.
					var retroAbsTrenData = reportsSCADAController.GetRetrospectiveRawTrendsDataAbsInterval(
						m_Settings.ShopId, m_Settings.MachineId, convertedStrTags, dtRange.Begin, dtRange.End);
					var retroNeatestSliceTime = GetNearestSliceDateTime(retroAbsTrenData, dtRange.Specific);

					DateTime dailySliceTime = dtRange.Specific;
					Program.WriteToLog(String.Format(ResourceLoaderStr.GetString("LogMsgGetDailyRawTrendsData"),
						dtRange.Begin.ToString(DateTimeFormat), dtRange.End.ToString(DateTimeFormat)));
					var dailyAbsTrenData = reportsSCADAController.GetDailyRawTrendsDataAbsInterval(m_Settings.ShopId,
						m_Settings.MachineId, convertedStrTags, dtRange.Begin, dtRange.End, ref dailySliceTime);

					//select nearest time
					if (retroAbsTrenData.Count > 0 && dailyAbsTrenData.Count > 0)
					{
						var span = dtRange.Specific - retroNeatestSliceTime;
						if (Math.Abs(span.Ticks) < Math.Abs((dtRange.Specific - dailySliceTime).Ticks))
						{
							dailyAbsTrenData.Clear();
						}
						else
						{
							retroAbsTrenData.Clear();
						}
					}

					// fill rows
					bool fillResult = false;
					if (retroAbsTrenData.Count > 0) 
					{
						fillResult = FillDataColumn(i, retroAbsTrenData, retroNeatestSliceTime, 
							convertedStrTags, parameterViewData);
					}
					else if (dailyAbsTrenData.Count > 0)
					{
						fillResult = FillDataColumn(i, dailyAbsTrenData, dailySliceTime, 
							convertedStrTags, parameterViewData);
					}
					else
					{
						// When neither source returned anything, every requested parameter is
						// marked undefined for this column.
						foreach (var paramInfo in m_ParametersInfo)
						{
							if (convertedStrTags.Contains(TagConverter.StrTag2IntTag(paramInfo.Tag)))
							{
								paramInfo.DO.Values[i].Value = UndefinedValue;
							}
						}
					}

					//if trend for that param's not found - show dt of specific time
					if (!fillResult)
					{
						// When no parameter matched a sample, values that still have no time get
						// the target time so the column header still shows a date.
						foreach (var paramInfo in m_ParametersInfo)
						{
							if (paramInfo.DO.Values[i].Time == DateTime.MinValue)
							{
								paramInfo.DO.Values[i].Time = dtRange.Specific;
							}
						}
					}
				}
			}
		}


		/**************************************************************************/
		bool FillDataColumn(int colIndex, IDictionary<long, RawTrendBaseDO> trends, System.DateTime time, 
			HashSet<long> requestedTags, Zenledor.VD_SCADA_Facade_3_1.ParameterViewHandbooks parameterViewData)
		{
			// Returns true as soon as at least one parameter matched a sample at the slice time. A
			// parameter without a trend is marked undefined only if its tag was part of the
			// request, and a trend without a sample within DateTimePrecisionMs of the time is
			// always marked undefined.
			bool filled = false;
			foreach (var paramInfo in m_ParametersInfo)
			{
				long paramTagLong = Zenledor.TagConversionUtilsLib.TagConverter.StrTag2IntTag(paramInfo.Tag);
				RawTrendBaseDO trBase;
				if (!trends.TryGetValue(paramTagLong, out trBase))
				{
					if (requestedTags.Contains(paramTagLong)) //this is very bad situation.. can't get the tag at asked date/time
						paramInfo.DO.Values[colIndex].Value = MachineMeasuresReportGen.UndefinedValue;
					continue;
				}

				var dtIndex = this.GetDateTimeIndex(trBase, time);
				if (dtIndex < 0)
				{
					paramInfo.DO.Values[colIndex].Value = MachineMeasuresReportGen.UndefinedValue;
					continue;
				}
				filled = true;
				var valueDO = paramInfo.DO.Values[colIndex];
				valueDO.Time = time;

				if (trBase.TrendType == TrendType.Continuous)
				{
					var trend = (ContinuousRawTrendDO)trBase;
					float value = trend.Values[dtIndex];
					var addInfo = parameterViewData.GetFloatParamValueHandbookItem(paramTagLong, value,
						trend.Validities[dtIndex], trend.States[dtIndex]);
					// Continuous values are rounded to the parameter precision before formatting;
					// for example, 3.14159 with precision 2 becomes "3.14".
					FillValueData(valueDO, Math.Round(value, paramInfo.Precision).ToString(), addInfo);
				}
				else if (trBase.TrendType == TrendType.Discrete)
				{
					var trend = (DiscreteRawTrendDO)trBase;
					int value = trend.Values[dtIndex];
					var addInfo = parameterViewData.GetIntegerParamValueHandbookItem(paramTagLong, value,
						trend.Validities[dtIndex]);
					FillValueData(valueDO, value.ToString(), addInfo);
				}
			}
			return filled;
		}

		/**************************************************************************/
		bool FillDataColumn(int colIndex, IDictionary<long, TrendBaseDO> trends, System.DateTime time, 
			HashSet<long> requestedTags, Zenledor.VD_SCADA_Facade_3_1.ParameterViewHandbooks parameterViewData)
		{
			// Works like the raw overload, but each tag carries a single sample. That sample
			// counts only if its time lies within DateTimePrecisionMs of the slice time.
			bool filled = false;
			foreach (var paramInfo in m_ParametersInfo)
			{
				long paramTagLong = Zenledor.TagConversionUtilsLib.TagConverter.StrTag2IntTag(paramInfo.Tag);
				TrendBaseDO trBase;
				if (!trends.TryGetValue(paramTagLong, out trBase))
				{
					if (requestedTags.Contains(paramTagLong)) //this is very bad situation.. can't get the tag at asked date/time
						paramInfo.DO.Values[colIndex].Value = MachineMeasuresReportGen.UndefinedValue;
					continue;
				}

				var dtCurr = DateTime.FromFileTime(trBase.Time);
				if (Math.Abs((dtCurr - time).TotalMilliseconds) > DateTimePrecisionMs)
				{
					paramInfo.DO.Values[colIndex].Value = MachineMeasuresReportGen.UndefinedValue;
					continue;
				}
				filled = true;
				var valueDO = paramInfo.DO.Values[colIndex];
				valueDO.Time = time;

				if (trBase.TrendType == TrendType.Continuous)
				{
					var trend = (ContinuousTrendDO)trBase;
					float value = trend.Value;
					var addInfo = parameterViewData.GetFloatParamValueHandbookItem(paramTagLong, value,
						trend.Validity, trend.State);
					FillValueData(valueDO, Math.Round(value, paramInfo.Precision).ToString(), addInfo);
				}
				else if (trBase.TrendType == TrendType.Discrete)
				{
					var trend = (DiscreteTrendDO)trBase;
					paramInfo.DO.Values[colIndex].Value = trend.Value.ToString();
					int value = trend.Value;
					var addInfo = parameterViewData.GetIntegerParamValueHandbookItem(paramTagLong, value,
						trend.Validity);
					FillValueData(valueDO, value.ToString(), addInfo);
				}
			}
			return filled;
		}

		/**************************************************************************/
		void FillValueData(MachineMeasuresReportValueDO valueDO, string value, Sdko2StateRecordDO addProps)
		{
			// A handbook record overrides the numeric text with its description when it has one
			// and always applies its colours. Without a record, the raw value is wrapped in the
			// unknown-value format.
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
				valueDO.Value = String.Format(MachineReportGen.DiscreteUnknownValFmt, value);
			}
		}

		/**************************************************************************/
		IList<string> GetRequestedTags()
		{
			// The HashSet removes duplicate tags, so a tag configured in several places is
			// requested once. The list order is not tied to the configuration order.
			var allTags = new HashSet<string>();
			foreach (var paramInfo in m_ParametersInfo)
			{
				allTags.Add(paramInfo.Tag);
			}
			return new List<string>(allTags);
		}

		/**************************************************************************/
		DateTimeRange GetColSettingsRange(MachineReportSettingsT4_1 setings, DateTime prevTime)
		{
			// A latest-data column uses a narrow window of plus or minus DateTimePrecisionMs
			// around the base time. Otherwise it uses its own time with the absolute offset. In
			// both cases prevTime stays unchanged.
			if (setings.LastData)
			{
				return new DateTimeRange(prevTime, prevTime.AddMilliseconds(-DateTimePrecisionMs), prevTime.AddMilliseconds(DateTimePrecisionMs));
			}

			return new DateTimeRange(setings.DataTime, setings.DataTime - AbsRequestOffset, setings.DataTime + AbsRequestOffset);
		}

		/**************************************************************************/
		DateTimeRange GetColSettingsRange(MachineReportSettingsT4_2 setings, ref DateTime prevTime)
		{
			// Step-back columns move the caller's prevTime, so each following step is measured
			// from this column. AddMonths clamps the day, so 31 March minus one month gives the
			// last day of February. A fixed-time column restarts the chain at its own time.
			if (setings.PrevData)
			{
				TimeSpan offsetTime;
				switch (setings.PrevDataInterval)
				{
					case MachineReportTimeInterval.Days:
						prevTime = prevTime.AddDays(-setings.PrevDataCount);
						offsetTime = DayRequestOffset;
						break;

					case MachineReportTimeInterval.Weeks:
						prevTime = prevTime.AddDays(-setings.PrevDataCount * 7);
						offsetTime = WeekRequestOffset;
						break;

					case MachineReportTimeInterval.Months:
						prevTime = prevTime.AddMonths(-setings.PrevDataCount);
						offsetTime = MonthRequestOffset;
						break;

					default:
						throw new System.ArgumentException("DataPrevUnit");
				}
				return new DateTimeRange(prevTime, prevTime - offsetTime, prevTime + offsetTime);
			}
			else
			{
				prevTime = setings.DataTime;
				return new DateTimeRange(setings.DataTime, setings.DataTime - AbsRequestOffset, setings.DataTime + AbsRequestOffset);
			}
		}

		/**************************************************************************/
		DateTime GetNearestSliceDateTime(IDictionary<long, RawTrendBaseDO> trends, DateTime dateTime)
		{
			// Scans every sample of every trend. The >= comparison lets a later sample at an equal
			// distance replace an earlier one. With no samples the result is DateTime.MinValue.
			TimeSpan span = TimeSpan.MaxValue;
			DateTime nearestDateTime = DateTime.MinValue;
			foreach (var pair in trends)
			{
				RawTrendBaseDO trend = pair.Value;
				foreach(var time in trend.Times)
				{
					var dt = DateTime.FromFileTime(time);
					var s = dateTime - dt;
					if (Math.Abs(span.Ticks) >= Math.Abs(s.Ticks))
					{
						span = s;
						nearestDateTime = dt;
					}
				}
			}
			return nearestDateTime;
		}

		/**************************************************************************/
		int GetDateTimeIndex(Zenledor.VD_SCADA_Facade_3_1.RawTrendBaseDO trend, System.DateTime dateTime)
		{
			// Linear scan that returns the first sample within DateTimePrecisionMs of the
			// requested time, or -1 when none matches.
			for (int i = 0; i < trend.Times.Count; ++i)
			{
				var dt = DateTime.FromFileTime(trend.Times[i]);
				if (Math.Abs((dt - dateTime).TotalMilliseconds) <= DateTimePrecisionMs)
				{
					return i;
				}
			}
			return -1;
		}
	}
}
