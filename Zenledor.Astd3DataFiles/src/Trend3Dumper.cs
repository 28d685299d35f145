/*
 * Exports an ASTD third-format trend file either as a readable text report or as a CSV table. In
 * the report, a file header and the family list come first, then one block per selected trend with
 * its metadata and, unless only metadata is requested, its values two per line. The public
 * DumpFile stores the dump type, the date window and the tag prefix filter in instance fields, and
 * every later private step reads those fields. So concurrent calls on one instance would overwrite
 * each other's settings. The trend file is opened exclusively and closed in a finally block. On
 * the CSV path, DumpCSV counts the selected trends, writes the header, and then DumpCSVData builds
 * time arrays and passes each row to Trend3CSVDump.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Astd3DataFileLib;
using Zenledor.AstdFilesCommon;
using Zenledor.DomainObjects;
using Zenledor.TagConversionUtilsLib;

namespace Zenledor.Astd3DataFiles
{
	/// <summary>
	/// Класс, выполняющий выгрузку данных из ASTD 3-го формата. Для выгрузки необходимо создать экземпляр этого класса, 
	/// а затем вызвать метод <see cref="DumpFile(string,string,DumpType,string[],DateTime,DateTime)"/>.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None), ComVisible(true), Guid("AC7CDD48-A45F-4e99-9880-6CFF429A2CC3")]
	public sealed class Trend3Dumper : ITrend3Dumper
	{
    /// <summary>
    /// Chooses between the text and CSV paths, whether values are printed after metadata, and the
    /// initial StringBuilder capacity in GetFileTrendDescription.
    /// </summary>
    private DumpType m_DumpType;
    /// <summary>
    /// Set only by DumpCSV before the CSV header is written. It equals TrendCount when the tag list
    /// is empty; otherwise it is the number of ParamTags whose text ID starts with any listed
    /// prefix.
    /// </summary>
    private int m_TrendsCount;
    /// <summary>
    /// DateTime.MinValue means no lower bound. Any other value is a Local time, and value entries
    /// stamped earlier than it are skipped.
    /// </summary>
    private DateTime m_DateFrom;
    /// <summary>
    /// DateTime.MaxValue means no upper bound. Any other value is a Local time, and value entries
    /// stamped later than it are skipped.
    /// </summary>
    private DateTime m_DateTo;
    /// <summary>
    /// Case-insensitive tag text ID prefixes. An empty list disables filtering, so every trend is
    /// exported.
    /// </summary>
    private List<string> m_TagsList = new List<string>(0);

    /// <summary>
    /// Выгрузка файла ASTD 3-го формата в текстовый файл. Для выгрузки можно указать список тегов.
    /// Если список тегов указан, то в файл будут конвертированы только те параметры, теги которых заданы в этом списке. 
    /// Остальные параметры не будут добавлены в выгрузку.
    /// </summary>
    /// <param name="trendFileName">Полное имя файла ASTD 3-го формата, используется при выгрузке локального файла.</param>
    /// <param name="dumpFileName">Полное имя файла выгрузки.</param>
    /// <param name="dumpType">Тип выгрузки.</param>
    /// <param name="tagsList">Список тегов.</param>
    /// <param name="dateFrom">Минимальная дата выгрузки (локального времени).</param>
    /// <param name="dateTo">Максимальная дата выгрузки (локального времени).</param>
	  public void DumpFile(string trendFileName, string dumpFileName, DumpType dumpType, string[] tagsList, DateTime dateFrom,
                         DateTime dateTo)
    {

      // The second argument false truncates any existing dump file, and the text is written in
      // code page 1251. The using block disposes the writer even when the inner dump throws, so
      // partial output is still flushed and released.
      using (StreamWriter trendWriter = new StreamWriter(dumpFileName, false, Encoding.GetEncoding(1251)))
      {
        // All real work happens in the TextWriter overload. This overload only owns the file
        // stream's lifetime.
        DumpFile(trendFileName, trendWriter, dumpType, tagsList, dateFrom, dateTo);
      }
    }

    /// <summary>
    /// Выгрузка файла ASTD 3-го формата в текстовый файл. Для выгрузки можно указать список тегов.
    /// Если список тегов указан, то в файл будут конвертированы только те параметры, теги которых заданы в этом списке. 
    /// Остальные параметры не будут добавлены в выгрузку.
    /// <note type="important">Данные времени должны задаваться в локальном времени. Локальное время из файла конвертируется автоматически.</note>
    /// </summary>
    /// <param name="trendFileName">Полное имя локального файла ASTD 3-го формата.</param>
    /// <param name="dumpTextWriter">Объект для переноса данных на диск.</param>
    /// <param name="dumpType">Тип выгрузки.</param>
    /// <param name="tagsList">Список тегов.</param>
    /// <param name="dateFrom">Минимальная дата выгрузки (локального времени).</param>
    /// <param name="dateTo">Максимальная дата выгрузки (локального времени).</param>
	  public void DumpFile(string trendFileName, TextWriter dumpTextWriter, DumpType dumpType, string[] tagsList,
                         DateTime dateFrom,
                         DateTime dateTo)
    {
      // Stays null if construction throws, so the finally block calls Close only on an object that
      // was actually created. If Open itself fails, Close is still attempted.
      ITndFile3 trendFile = null;
      try
      {
        // The sentinels MinValue and MaxValue pass regardless of Kind. Any other bound must be
        // Local because it is compared directly with times from the file, and DateTime comparison
        // ignores Kind. For example, a Utc dateFrom throws ArgumentException before the file is
        // touched.
        if(dateFrom != DateTime.MinValue && dateFrom.Kind != DateTimeKind.Local)
        {
          throw new ArgumentException("Unspecified date from kind");
        }
        if(dateTo != DateTime.MaxValue && dateTo.Kind != DateTimeKind.Local)
        {
          throw new ArgumentException("Unspecified date to kind");
        }

        // These fields must be set before the file is read, because GetFileTrendDescription,
        // GetValuesText and the CSV methods take the type, window and filter from them rather than
        // from parameters.
        m_DumpType = dumpType;
        m_DateFrom = dateFrom;
        m_DateTo = dateTo;

        // A null list resets m_TagsList to the empty list, which means every trend is exported.
        if (tagsList != null)
        {
          // Copies the caller's array, so later changes to that array do not alter the filter
          // during this dump.
          m_TagsList = new List<string>(tagsList);
        }
        else
        {
          m_TagsList = new List<string>(0);
        }

        // The file type detected from the file itself is passed to the constructor before the file
        // is opened by name.
        trendFile = new Astd3TndFile3(new CheckFileType().GetFileType(trendFileName));
        // Exclusive local mode is held until Close runs in the finally block.
        trendFile.Open(trendFileName, E_ASTD3_FILE_OPEN_MODE.ASTD3_OPEN_LOCAL_EXCLUSIVE);

        // Every dump type except CSVDump produces the text report. MetaOnly and the other types
        // differ only later, in GetFileTrendDescription.
        if (m_DumpType != DumpType.CSVDump)
        {
          // Each header section comes back from its builder already ending in a newline, and
          // WriteLine adds another, so the sections are separated by blank lines.
          dumpTextWriter.WriteLine("Source trend file: " + trendFileName);
          dumpTextWriter.WriteLine(GetFileTextHeader(trendFile));
          dumpTextWriter.WriteLine(GetFileFamiliesHeader(trendFile));
          dumpTextWriter.WriteLine("Trends description");

          // ParamTags and the trend descriptors share the same index, so i identifies one trend in
          // both collections.
          for (int i = 0; i < trendFile.TrendCount; i++)
          {
            string tagTextId = trendFile.ParamTags[i].Tag64.TagTextID;
            bool isExist = false;
            foreach (string tagId in m_TagsList)
            {
              // Case-insensitive prefix test in the current culture (a null culture selects it).
              // For example, the prefix "ab" matches "ABC01" but not "XABC". The loop keeps going
              // after a match, which does not change the result.
              if (tagTextId.StartsWith(tagId, true, null))
              {
                isExist = true;
              }
            }

            // With an empty list every trend passes. Otherwise only trends matched by at least one
            // prefix are written.
            if (m_TagsList.Count == 0 || isExist)
            {
              dumpTextWriter.WriteLine(GetFileTrendDescription(trendFile, i));
            }
          }
        }
        else
        {
          // The CSV path reads m_TagsList, m_DateFrom and m_DateTo itself, so none of the text
          // header is written here.
          DumpCSV(trendFile, dumpTextWriter);
        }
      }
      finally
      {
        if (trendFile != null)
        {
          // Runs whether the dump succeeded or threw, releasing the exclusive lock on the trend
          // file.
          trendFile.Close();
        }
      }
    }

    /// <summary>
    /// Получение из объекта <see cref="ITndFile3">ITndFile3</see> заголовка выгрузки. 
    /// </summary>
    /// <param name="trendFile">Объект <see cref="ITndFile3">ITndFile3</see> структуры файла данных ASTD 3-го формата.</param>
    /// <returns>Заголовок выгрузки.</returns>
    private static string GetFileTextHeader(ITndFile3 trendFile)
    {
      // Capacity is only an initial size; the builder grows if the text is longer.
      StringBuilder sb = new StringBuilder(10000);

      sb.AppendLine("Org Code: " + trendFile.SystemID.OrganizationCode);
      sb.AppendLine("Plant Code: " + trendFile.SystemID.PlantCode);
      sb.AppendLine("Division Code: " + trendFile.SystemID.DivisionCode);
      sb.AppendLine("Workshop Code: " + trendFile.SystemID.WorkShopCode);
      sb.AppendLine("MachineID: " + trendFile.MachineID);
      sb.AppendLine("MachineUniqueID: " + trendFile.MachineUniqueID);
      sb.AppendLine("Machine Name: " + trendFile.MachineName);
      // Only the time of day is printed, so the date part of the file's begin and end times does
      // not appear in the report.
      sb.AppendLine("Begin Time: " + trendFile.BeginTime.ToString("HH:mm:ss.ffff"));
      sb.AppendLine("End Time: " + trendFile.EndTime.ToString("HH:mm:ss.ffff"));
      sb.AppendLine("Trends Count: " + trendFile.TrendCount);
      sb.AppendLine("Has running state: " + trendFile.HasRunningState);
      sb.AppendLine("Integrated machine state: " + trendFile.MachineState);
      // Adds a trailing blank line so the next section starts after an empty line.
      sb.AppendLine("");
      return sb.ToString();
    }

    /// <summary>
    /// Получение из объекта <see cref="ITndFile3">ITndFile3</see> структуры семейств в выгрузке. 
    /// </summary>
    /// <param name="trendFile">Объект <see cref="ITndFile3">ITndFile3</see> структуры файла данных ASTD 3-го формата.</param>
    /// <returns>Структура семейств.</returns>
    private static string GetFileFamiliesHeader(ITndFile3 trendFile)
    {
      StringBuilder sb = new StringBuilder(10000);

      sb.AppendLine("Families description: ");

      // The count line is printed even when it is zero, in which case no family lines follow.
      sb.AppendLine("Families count: " + trendFile.Families.Count);

      for (int i = 0; i < trendFile.Families.Count; i++)
      {
        // Elements are cast to IFamily3, so an element of another type would throw
        // InvalidCastException and end the dump.
        IFamily3 family = (IFamily3) trendFile.Families[i];

        // Family numbers are printed 1-based (i + 1), while the collection is indexed from 0.
        sb.Append(string.Format("\tFamily number: {0}\tName: '{1}'\tID='{2}'\tContain Tags: ", i + 1,
                                family.FamilyProperties.Name,
                                family.FamilyProperties.Identifier));

        // Each member tag's text ID is followed by "; ", so the list ends with a separator before
        // the newline.
        foreach (Tag1 tag in family.FamilyMembers)
        {
          sb.Append(tag.TagTextID + "; ");
        }

        sb.AppendLine();
      }

      return sb.ToString();
    }

    /// <summary>
    /// Получение из объекта <see cref="ITndFile3">ITndFile3</see> описание тренда. 
    /// </summary>
    /// <param name="trendFile">Объект <see cref="ITndFile3">ITndFile3</see> структуры файла данных ASTD 3-го формата.</param>
    /// <param name="trendIndex">Индекс тренда.</param>
    /// <returns>Описание тренда.</returns>
    private string GetFileTrendDescription(ITndFile3 trendFile, int trendIndex)
    {
      // Uses a 3,000,000-character initial capacity when values may follow (FullDump or CSVDump)
      // and 10,000 otherwise. This only reduces reallocation and does not limit the length.
      StringBuilder sb = new StringBuilder(
        (m_DumpType == DumpType.FullDump || m_DumpType == DumpType.CSVDump)? 3000000 :
        10000);

      // The parameter tag and the descriptor are fetched with the same index, so both describe the
      // same trend.
      IParamTag3 paramTag = trendFile.ParamTags[trendIndex];
      ITrendDescriptor3 trendDescriptor = trendFile.GetTrendDescriptor(trendIndex);

      sb.AppendLine("\tOrder number: " + trendDescriptor.OrderNumber);
      sb.AppendLine(string.Format("\tTag: '{0}' [{1}]", paramTag.Tag64.TagTextID, paramTag.Tag64.TagID));
      sb.AppendLine(string.Format("\tTimeTag: '{0}' [{1}]", paramTag.TimeTag.TagTextID, paramTag.TimeTag.TagID));
      sb.AppendLine("\tCRC32: " + paramTag.CRC32);
      sb.AppendLine("\tCompressed: " + trendDescriptor.Compressed);
      sb.AppendLine("\tParameter Name: '" + trendDescriptor.PProperties.Name + "'");
      sb.AppendLine("\tParameter description: " + trendDescriptor.Description);
      // MaxValuesCount is also the number of value slots GetValuesText walks, even when the data
      // arrays are shorter.
      sb.AppendLine("\tValues count: " + trendDescriptor.MaxValuesCount);
      sb.AppendLine("\tWrite values count: " + trendDescriptor.WriteValuesCount);
      sb.AppendLine(string.Format("\tMin Value: '{0}'  Max Value: '{1}'", paramTag.MinValue, paramTag.MaxValue));

      // если заданы m_DateFrom, m_DateTo, то используем их для "Begin time" и "End time",
      // иначе берем времена из метаданных тренда
      string beginTimeStr = (m_DateFrom != DateTime.MinValue) ? m_DateFrom.ToString("HH:mm:ss.ffff") : 
                                paramTag.BeginTime.ToString("HH:mm:ss.ffff");
      sb.AppendLine("\tBegin Time: " + beginTimeStr);
      string endTimeStr = (m_DateTo != DateTime.MaxValue) ? m_DateTo.ToString("HH:mm:ss.ffff") : 
                                paramTag.EndTime.ToString("HH:mm:ss.ffff");
      sb.AppendLine("\tEnd Time: " + endTimeStr);
      // TimeStep is a tick count, and building a DateTime from it lets it print as a duration. For
      // example, 5,000,000 ticks prints 00:00:00.5000. A step of one day or more shows only its
      // remainder below one day.
      sb.AppendLine("\tTime step: " + new DateTime(trendDescriptor.TimeStep).ToString("HH:mm:ss.ffff"));

      // Integer and float ranges are each optional, so a trend may print either, both or neither
      // range line.
      if (trendDescriptor.IntBoundaries != null)
      {
        sb.AppendLine(string.Format("\tInteger range: {0}-{1}", trendDescriptor.IntBoundaries.MinInt,
                                    trendDescriptor.IntBoundaries.MaxInt));
      }

      if (trendDescriptor.FloatBoundaries != null)
      {
        sb.AppendLine(string.Format("\tFloat range: {0}-{1}", trendDescriptor.FloatBoundaries.MinFloat,
                                    trendDescriptor.FloatBoundaries.MaxFloat));
      }

      sb.AppendLine("\tSignal Type: " + trendDescriptor.SignalType);
      sb.AppendLine("\tParameter value type: " + trendDescriptor.PProperties.ParameterValueType);
      sb.AppendLine("\tParameter unit type: " + trendDescriptor.PProperties.UnitType);
      sb.AppendLine("\tTrend type: " + trendDescriptor.TrendType);
      sb.AppendLine("\tTrend value type: " + trendDescriptor.TrendDataType);

      sb.AppendLine("\tRegions:");
      // The differing tab counts only align the level columns under labels of different lengths.
      sb.AppendLine(string.Format("\t\tHave high alarm: {0}\t\tHigh alarm level: {1}",
                                  trendDescriptor.Region.HaveHighAlarmLevel, trendDescriptor.Region.HighAlarmLevel));
      sb.AppendLine(string.Format("\t\tHave high warning: {0}\tHigh warning level: {1}",
                                  trendDescriptor.Region.HaveHighWarningLevel, trendDescriptor.Region.HighWarningLevel));
      sb.AppendLine(string.Format("\t\tHave Low alarm: {0}\t\tLow alarm level: {1}",
                                  trendDescriptor.Region.HaveLowAlarmLevel, trendDescriptor.Region.LowAlarmLevel));
      sb.AppendLine(string.Format("\t\tHave Low warning: {0}\t\tLow warning level: {1}",
                                  trendDescriptor.Region.HaveLowWarningLevel, trendDescriptor.Region.LowWarningLevel));
      sb.AppendLine("");

      // Each as-cast yields null for a descriptor of another kind. A descriptor implementing
      // several of these interfaces prints every matching section, in the order band, relative
      // band, remainder band.
      IBandDescriptor3 bandDescriptor = trendDescriptor as IBandDescriptor3;
      IRelBandDescriptor3 relBandDescriptor = trendDescriptor as IRelBandDescriptor3;
      IRemaiderBandDescriptor3 remainderBandDescriptor = trendDescriptor as IRemaiderBandDescriptor3;

      if (bandDescriptor != null)
      {
        sb.AppendLine("\tBand type:\t" + bandDescriptor.BProperties.BandType);
        sb.AppendLine("\tLow range:\t" + bandDescriptor.BProperties.LowBandRange);
        sb.AppendLine("\tHigh range:\t" + bandDescriptor.BProperties.HighBandRange);
      }

      if (relBandDescriptor != null)
      {
        // The tacho tag is printed by text ID with the numeric tag in parentheses.
        sb.AppendLine(string.Format("\tRPM:\t '{0}' ({1})", relBandDescriptor.TachoParameterTag.TagTextID,
                                    relBandDescriptor.TachoParameterTag.TagID));
        sb.AppendLine("\tMult:\t" + relBandDescriptor.RBProperties.Multiplier);
        // The phase tag is optional; its line is printed only when it is present.
        if (relBandDescriptor.PhaseTag != null)
        {
          sb.AppendLine(string.Format("\tPhase tag:\t '{0}' ({1})", relBandDescriptor.PhaseTag.TagTextID,
                                      relBandDescriptor.PhaseTag.TagID));
        }
      }

      if (remainderBandDescriptor != null)
      {
        sb.AppendLine("\tExcluded bands count: " + remainderBandDescriptor.ExcludedBands.Length);
        // Each excluded band is a relative band, printed with its type, tacho text ID, multiplier
        // and range on one line.
        foreach (IRelBandDescriptor3 bandDesc in remainderBandDescriptor.ExcludedBands)
        {
          sb.AppendLine(string.Format("\t\tExcluded band:\ttype:{0}, RPM:{1}, mult: {2}, ranges: {3}-{4}",
                                      bandDesc.RBProperties.BandType, bandDesc.TachoParameterTag.TagTextID,
                                      bandDesc.RBProperties.Multiplier,
                                      bandDesc.RBProperties.LowBandRange, bandDesc.RBProperties.HighBandRange));
        }
      }

      sb.AppendLine("");

      // MetaOnly stops here without loading the trend's data. Every other type reads the data and
      // appends the values block.
      if (m_DumpType != DumpType.MetaOnly)
      {
        // Trend data is loaded per trend and only when it will be printed.
        ITrendData3 trendData = trendFile.GetTrendData(trendIndex);
        sb.AppendLine(GetValuesText(paramTag, trendDescriptor, trendData));
      }

      return sb.ToString();
    }

    /// <summary>
    /// Выгрузка основных данных тренда.
    /// </summary>
    /// <param name="paramTag">Данные тэга параметра.</param>
    /// <param name="trendDescriptor">Данные о тренде.</param>
    /// <param name="trendData">Объект <see cref="ITrendData3">ITrendData3</see> с данными тренда.</param>
    /// <returns>Выгрузка основных данных тренда.</returns>
    private string GetValuesText(IParamTag3 paramTag, ITrendDescriptor3 trendDescriptor, ITrendData3 trendData)
    {
      StringBuilder sb = new StringBuilder();

      // Only the concrete TrendData3 exposes the typed arrays. Any other implementation produces
      // just the separator lines below.
      TrendData3 trendData3 = trendData as TrendData3;

      if (trendData3 != null)
      {
        // Values are printed two per line, so 5 values give Math.Ceiling(5 / 2f) = 3 lines, and the
        // last line holds one entry. The float division is exact for counts up to 2^24.
        int valuesCount = trendDescriptor.MaxValuesCount;

        // Validities and states are indexed in step with the value arrays, one entry per time
        // slot.
        sbyte[] validities = trendData3.GetValidities();
        sbyte[] states = trendData3.GetStates();


        // Each data type reads its own typed array. A type with no case prints no value lines.
        switch (trendDescriptor.TrendDataType)
        {
          case DataTypes.DataTypeByte:
            byte[] byteValues = trendData3.GetByteValues();

            // Walks value pairs. For 5 values sub_index runs 0 to 2 and index covers 0 to 5.
            for (int sub_index = 0; sub_index < Math.Ceiling(valuesCount / 2f); sub_index++)
            {
              string strForPrint = string.Empty;
              for (int i = 0; i < 2; i++)
              {
                int index = (sub_index * 2) + i;

                // Stops at the slot past MaxValuesCount, so the last line of an odd count holds
                // one entry.
                if (index >= trendDescriptor.MaxValuesCount)
                  break;

                // The timestamp is derived from the trend begin time plus index steps, not from
                // stored times. For example, with BeginTime 12:00:00, a step of 5,000,000 ticks
                // and index 3, the result is 12:00:01.5. index is widened to long before the
                // multiplication.
                DateTime time = paramTag.BeginTime.AddTicks(index * trendDescriptor.TimeStep);

                // The window is inclusive at both ends. A skipped slot just leaves its half of the
                // line empty, and a pair with both slots skipped gives an empty string that is not
                // appended.
                if ((m_DateFrom != DateTime.MinValue && time < m_DateFrom) || (m_DateTo != DateTime.MaxValue && time > m_DateTo))
                  continue;

                // Prints "-" when the value array holds fewer entries than MaxValuesCount.
                string valueStr = index >= byteValues.Length ? "-" : byteValues[index].ToString();
                // Strips the enum prefix, so ValidityDataTypeGood prints as "Good". An undefined
                // code prints as its number.
                string validityStr = ((ValidityDataTypes) validities[index]).ToString().Replace("ValidityDataType", "");
                string eventStr = ((EventStatusTypes) states[index]).ToString().Replace("EventStatusType", "");

                // The S: part appears only when the data carries states. The time uses the current
                // culture's default DateTime format.
                string s = trendData.HaveStates ? string.Format("{0} {1} (V:{2}, S:{3});", time, valueStr, validityStr, eventStr) : string.Format("{0} {1} (V:{2});", time, valueStr, validityStr);
                // Padding to 50 characters starts the second entry in a fixed column. A longer
                // entry is not truncated and pushes the second one right.
                strForPrint += s.PadRight(50);
              }
              // Trim removes the padding after the last entry before the line is stored.
              if(!string.IsNullOrEmpty(strForPrint))
                sb.AppendLine(strForPrint.Trim());
            }

            break;
          case DataTypes.DataTypeSByte:
            // Same two-per-line layout and window filter as the byte case; only the value array
            // differs.
            sbyte[] sbyteValues = trendData3.GetSByteValues();

            for (int sub_index = 0; sub_index < Math.Ceiling(valuesCount / 2f); sub_index++)
            {
              string strForPrint = string.Empty;
              for (int i = 0; i < 2; i++)
              {
                int index = (sub_index * 2) + i;

                if (index >= trendDescriptor.MaxValuesCount)
                  break;

                DateTime time = paramTag.BeginTime.AddTicks(index * trendDescriptor.TimeStep);

                if ((m_DateFrom != DateTime.MinValue && time < m_DateFrom) || (m_DateTo != DateTime.MaxValue && time > m_DateTo))
                  continue;

                string valueStr = index >= sbyteValues.Length ? "-" : sbyteValues[index].ToString();
                string validityStr = ((ValidityDataTypes) validities[index]).ToString().Replace("ValidityDataType", "");
                string eventStr = ((EventStatusTypes) states[index]).ToString().Replace("EventStatusType", "");

                string s = trendData.HaveStates ? string.Format("{0} {1} (V:{2}, S:{3});", time, valueStr, validityStr, eventStr) : string.Format("{0} {1} (V:{2});", time, valueStr, validityStr);
                strForPrint += s.PadRight(50);
              }
              if(!string.IsNullOrEmpty(strForPrint))
                sb.AppendLine(strForPrint.Trim());
            }

            break;
          case DataTypes.DataTypeFloat:
            // Floats use the same layout. Values print with the current culture's decimal
            // separator.
            float[] floatValues = trendData3.GetFloatValues();

            for (int sub_index = 0; sub_index < Math.Ceiling(valuesCount / 2f); sub_index++)
            {
              string strForPrint = string.Empty;
              for (int i = 0; i < 2; i++)
              {
                int index = (sub_index * 2) + i;

                if (index >= trendDescriptor.MaxValuesCount)
                  break;

                DateTime time = paramTag.BeginTime.AddTicks(index * trendDescriptor.TimeStep);

                if ((m_DateFrom != DateTime.MinValue && time < m_DateFrom) || (m_DateTo != DateTime.MaxValue && time > m_DateTo))
                  continue;

                string valueStr = index >= floatValues.Length ? "-" : floatValues[index].ToString();
                string validityStr = ((ValidityDataTypes) validities[index]).ToString().Replace("ValidityDataType", "");
                string eventStr = ((EventStatusTypes) states[index]).ToString().Replace("EventStatusType", "");

                string s = trendData.HaveStates ? string.Format("{0} {1} (V:{2}, S:{3});", time, valueStr, validityStr, eventStr) : string.Format("{0} {1} (V:{2});", time, valueStr, validityStr);
                strForPrint += s.PadRight(50);
              }
              if (!string.IsNullOrEmpty(strForPrint))
                sb.AppendLine(strForPrint.Trim());
            }

            break;
          case DataTypes.DataTypeInteger16:
            short[] shortValues = null;
            float[] fShortValues = null;
            // An Int16 trend that has float boundaries is printed from the float array instead of
            // the Int16 one, so exactly one of the two arrays is requested.
            if (trendDescriptor.FloatBoundaries != null)
            {
              fShortValues = trendData3.GetFloatValues();
            }
            else
            {
              shortValues = trendData3.GetInt16Values();
            }
            for (int sub_index = 0; sub_index < Math.Ceiling(valuesCount / 2f); sub_index++)
            {
              string strForPrint = string.Empty;
              for (int i = 0; i < 2; i++)
              {
                int index = (sub_index * 2) + i;

                if (index >= trendDescriptor.MaxValuesCount)
                  break;

                DateTime time = paramTag.BeginTime.AddTicks(index * trendDescriptor.TimeStep);

                if ((m_DateFrom != DateTime.MinValue && time < m_DateFrom) || (m_DateTo != DateTime.MaxValue && time > m_DateTo))
                  continue;

                string validityStr = ((ValidityDataTypes) validities[index]).ToString().Replace("ValidityDataType", "");
                string eventStr = ((EventStatusTypes)states[index]).ToString().Replace("EventStatusType", "");
                string s = string.Empty;
                // The value text comes from whichever of the two arrays was loaded above, with the
                // same "-" rule for short arrays.
                if (shortValues != null)
                {
                  string valueStr = index >= shortValues.Length ? "-" : shortValues[index].ToString();
                  s = trendData.HaveStates ? string.Format("{0} {1} (V:{2}, S:{3});", time, valueStr, validityStr, eventStr) : string.Format("{0} {1} (V:{2});", time, valueStr, validityStr);
                }
                else if (fShortValues != null)
                {
                  string valueStr = index >= fShortValues.Length ? "-" : fShortValues[index].ToString();
                  s = trendData.HaveStates ? string.Format("{0} {1} (V:{2}, S:{3});", time, valueStr, validityStr, eventStr) : string.Format("{0} {1} (V:{2});", time, valueStr, validityStr);
                }
                strForPrint += s.PadRight(50);
              }
              if (!string.IsNullOrEmpty(strForPrint))
                sb.AppendLine(strForPrint.Trim());
            }
            break;
          case DataTypes.DataTypeInteger:
          // Boolean values share the Int32 representation and are printed as plain integers.
          case DataTypes.DataTypeBoolean:
            // Integer and Boolean trends are both read as Int32 values.
            int[] intValues = trendData3.GetInt32Values();

            for (int sub_index = 0; sub_index < Math.Ceiling(valuesCount / 2f); sub_index++)
            {
              string strForPrint = string.Empty;
              for (int i = 0; i < 2; i++)
              {
                int index = (sub_index * 2) + i;

                if (index >= trendDescriptor.MaxValuesCount)
                  break;

                DateTime time = paramTag.BeginTime.AddTicks(index * trendDescriptor.TimeStep);

                if ((m_DateFrom != DateTime.MinValue && time < m_DateFrom) || (m_DateTo != DateTime.MaxValue && time > m_DateTo))
                  continue;

                string valueStr = index >= intValues.Length ? "-" : intValues[index].ToString();
                string validityStr = ((ValidityDataTypes) validities[index]).ToString().Replace("ValidityDataType", "");
                string eventStr = ((EventStatusTypes) states[index]).ToString().Replace("EventStatusType", "");

                string s = trendData.HaveStates ? string.Format("{0} {1} (V:{2}, S:{3});", time, valueStr, validityStr, eventStr) : string.Format("{0} {1} (V:{2});", time, valueStr, validityStr);
                strForPrint += s.PadRight(50);
              }
              if (!string.IsNullOrEmpty(strForPrint))
                sb.AppendLine(strForPrint.Trim());
            }

            break;
          case DataTypes.DataTypeUnsignedInteger:
            // Unsigned 32-bit values use the same layout as the signed case.
            uint[] uIntValues = trendData3.GetUInt32Values();

            for (int sub_index = 0; sub_index < Math.Ceiling(valuesCount / 2f); sub_index++)
            {
              string strForPrint = string.Empty;
              for (int i = 0; i < 2; i++)
              {
                int index = (sub_index * 2) + i;

                if (index >= trendDescriptor.MaxValuesCount)
                  break;

                DateTime time = paramTag.BeginTime.AddTicks(index * trendDescriptor.TimeStep);

                if ((m_DateFrom != DateTime.MinValue && time < m_DateFrom) || (m_DateTo != DateTime.MaxValue && time > m_DateTo))
                  continue;

                string valueStr = index >= uIntValues.Length ? "-" : uIntValues[index].ToString();
                string validityStr = ((ValidityDataTypes) validities[index]).ToString().Replace("ValidityDataType", "");
                string eventStr = ((EventStatusTypes) states[index]).ToString().Replace("EventStatusType", "");

                string s = trendData.HaveStates ? string.Format("{0} {1} (V:{2}, S:{3});", time, valueStr, validityStr, eventStr) : string.Format("{0} {1} (V:{2});", time, valueStr, validityStr);
                strForPrint += s.PadRight(50);
              }
              if (!string.IsNullOrEmpty(strForPrint))
                sb.AppendLine(strForPrint.Trim());
            }

            break;
          case DataTypes.DataTypeUnsignedInteger16:
            // Unsigned 16-bit values use the same layout as the other integer cases.
            ushort[] ushortValues = trendData3.GetUInt16Values();

            for (int sub_index = 0; sub_index < Math.Ceiling(valuesCount / 2f); sub_index++)
            {
              string strForPrint = string.Empty;
              for (int i = 0; i < 2; i++)
              {
                int index = (sub_index * 2) + i;

                if (index >= trendDescriptor.MaxValuesCount)
                  break;

                DateTime time = paramTag.BeginTime.AddTicks(index * trendDescriptor.TimeStep);

                if ((m_DateFrom != DateTime.MinValue && time < m_DateFrom) || (m_DateTo != DateTime.MaxValue && time > m_DateTo))
                  continue;

                string valueStr = index >= ushortValues.Length ? "-" : ushortValues[index].ToString();
                string validityStr = ((ValidityDataTypes) validities[index]).ToString().Replace("ValidityDataType", "");
                string eventStr = ((EventStatusTypes) states[index]).ToString().Replace("EventStatusType", "");

                string s = trendData.HaveStates ? string.Format("{0} {1} (V:{2}, S:{3});", time, valueStr, validityStr, eventStr) : string.Format("{0} {1} (V:{2});", time, valueStr, validityStr);
                strForPrint += s.PadRight(50);
              }
              if (!string.IsNullOrEmpty(strForPrint))
                sb.AppendLine(strForPrint.Trim());
            }

            break;
          case DataTypes.DataTypeFileTime:
            // Each value here is a file-time tick count that is itself a timestamp, printed with
            // an explicit date format.
            long[] dateValues = trendData3.GetDateTimeValues();
            // Debug.WriteLine is compiled only when DEBUG is defined, so this trace of every
            // stored time is absent from release builds.
            foreach (long time in dateValues)
            {
              Debug.WriteLine("Dump Tnd64: Time = " +
                              DateTime.SpecifyKind(
                                DateTime.FromFileTimeUtc(time),
                                DateTimeKind.
                                  Local));
            }
            for (int sub_index = 0; sub_index < Math.Ceiling(valuesCount / 2f); sub_index++)
            {
              string strForPrint = string.Empty;
              for (int i = 0; i < 2; i++)
              {
                int index = (sub_index * 2) + i;

                if (index >= trendDescriptor.MaxValuesCount)
                  break;

                DateTime time = paramTag.BeginTime.AddTicks(index * trendDescriptor.TimeStep);

                if ((m_DateFrom != DateTime.MinValue && time < m_DateFrom) || (m_DateTo != DateTime.MaxValue && time > m_DateTo))
                  continue;

                // FromFileTimeUtc followed by SpecifyKind Local only relabels the value without
                // shifting the clock. The stored time therefore prints as a local wall-clock time,
                // for example "05.03.2021 10:00:00.000" style.
                string valueStr = index >= dateValues.Length ? "-" : System.DateTime.SpecifyKind(System.DateTime.FromFileTimeUtc(dateValues[index]), System.DateTimeKind.Local).ToString("dd.MM.yyyy HH:mm:ss.fff");
                string validityStr = ((ValidityDataTypes) validities[index]).ToString().Replace("ValidityDataType", "");
                string eventStr = ((EventStatusTypes) states[index]).ToString().Replace("EventStatusType", "");

                string s = trendData.HaveStates ? string.Format("{0} {1} (V:{2}, S:{3});", time, valueStr, validityStr, eventStr) : string.Format("{0} {1} (V:{2});", time, valueStr, validityStr);
                strForPrint += s.PadRight(50);
              }
              if (!string.IsNullOrEmpty(strForPrint))
                sb.AppendLine(strForPrint.Trim());
            }

            break;
        }
      }

      // Closes each trend block with a dashed separator between blank lines.
      sb.AppendLine("");
      sb.AppendLine("---------------------------------------------------");
      sb.AppendLine("");
      // The final Trim drops the trailing newlines, so the text ends at the dashes. The caller's
      // AppendLine supplies the line break.
      return sb.ToString().Trim();
    }

    /// <summary>
    /// Выгрузка файла в формат CSV-таблицы.
    /// </summary>
    /// <param name="trendFile"><see cref="ITndFile3">Интерфейс</see> файла для выгрузки.</param>
    /// <param name="dumpTextWriter">Текстовый поток для выдачи выгружаемых данных.</param>
    private void DumpCSV(ITndFile3 trendFile, TextWriter dumpTextWriter)
    {
      // Without a filter the header count is the raw TrendCount.
      m_TrendsCount = trendFile.TrendCount;
      if (m_TagsList.Count != 0)
      {
        m_TrendsCount = 0;
        // Counts each ParamTag at most once, stopping at its first matching prefix.
        foreach (IParamTag3 item in trendFile.ParamTags)
        {
          string tagTextId = item.Tag64.TagTextID;
          bool isExist = false;
          foreach (string tagId in m_TagsList)
          {
            if (tagTextId.StartsWith(tagId, true, null))
            {
              isExist = true;
              break;
            }
          }
          if (isExist)
          {
            m_TrendsCount++;
          }
        }
      }
      // The header must come first because it prints m_TrendsCount, which is set just above.
      // DumpCSVData then writes the table rows after it.
      DumpCSVHeader(trendFile, dumpTextWriter);
      DumpCSVData(trendFile, dumpTextWriter);
    }

    /// <summary>
    /// Выгрузка заголовка при выгрузке в формат CSV-таблицы.
    /// </summary>
    public static void DumpCSVHeader(ITndFile3 trendFile, TextWriter dumpTextWriter, int trendCount)
    {
      // Writes fixed label and value line pairs. The model line is a constant placeholder, and the
      // division code is not included.
      dumpTextWriter.WriteLine("Семейство");
      dumpTextWriter.WriteLine("Авто-канал");
      dumpTextWriter.WriteLine("Организация");
      dumpTextWriter.WriteLine("Код " + trendFile.SystemID.OrganizationCode);
      dumpTextWriter.WriteLine("Предприятие");
      dumpTextWriter.WriteLine("Код " + trendFile.SystemID.PlantCode);
      dumpTextWriter.WriteLine("Цех");
      dumpTextWriter.WriteLine("Код " + trendFile.SystemID.WorkShopCode);
      dumpTextWriter.WriteLine("Модель агрегата");
      dumpTextWriter.WriteLine("Unknown model");
      dumpTextWriter.WriteLine("Агрегат");
      dumpTextWriter.WriteLine("Код " + trendFile.MachineName);
      dumpTextWriter.WriteLine("Аргумент");
      dumpTextWriter.WriteLine("время");
      dumpTextWriter.WriteLine("Данные");
      // trendCount is printed exactly as passed. The instance overload below supplies
      // m_TrendsCount.
      dumpTextWriter.WriteLine("Общее число трендов: " +trendCount);
      dumpTextWriter.WriteLine("");
    }

    /// <summary>
    /// Выгрузка заголовка при выгрузке в формат CSV-таблицы.
    /// </summary>
    private void DumpCSVHeader(ITndFile3 trendFile, TextWriter dumpTextWriter)
    {
      // Relies on DumpCSV having already set m_TrendsCount for this file.
      DumpCSVHeader(trendFile, dumpTextWriter, m_TrendsCount);
    }

    /// <summary>
    /// Выгрузка основных данных при выгрузке в формат CSV-таблицы.
    /// </summary>
    private void DumpCSVData(ITndFile3 trendFile, TextWriter dumpTextWriter)
    {
      // Maps a time tag ID to its stored times and validities. Each tag is loaded once, however
      // many trends refer to it.
      IDictionary<long, TimeArrayWithRange> timeTagsMap = new Dictionary<long, TimeArrayWithRange>();
      long baseTime = TagConverter.MakeCommonIntTag(CommonTagIDs.BaseTime);
      // GetIndexByTag returns -1 when the file has no base time trend. The row loop checks that
      // value before reading the base time entry.
      int index = trendFile.GetIndexByTag(baseTime);

      if (index != -1)
      {
        ITrendData3 baseTimeTrendData = trendFile.GetTrendData(index);
        // The base time array is registered under the base time tag so the selector can resolve it
        // like any other time tag.
        TimeArrayWithRange baseTimeTimeArray = new TimeArrayWithRange(baseTimeTrendData.GetDateTimeValues(),
                                                                      baseTimeTrendData.GetValidities(), 
                                                                      TimeArrayWithRange.ArrayType.Array);
        timeTagsMap.Add(baseTime, baseTimeTimeArray);
      }
      
      // The CSV builder receives the same date window the text path uses.
      Trend3CSVDump Trend3CSVDump = new Trend3CSVDump(m_DateFrom, m_DateTo);

      // Holds the data of exported trends only, keyed by trend index, so the row loop can revisit
      // them without reloading.
      Dictionary<int, ITrendData3> indexItemMap = new Dictionary<int, ITrendData3>(trendFile.TrendCount);
      // Every exported trend must share the time step of the first exported trend. A mismatch
      // aborts the whole CSV with Astd3DataFileException. With no trends the step
      // stays -1 and the loop below never runs.
      long trendsStep = -1;
      if (trendFile.TrendCount > 0)
        trendsStep = trendFile.GetTrendDescriptor(0).TimeStep;
      // Applies the same prefix filter as DumpCSV, so the trends added here are the ones counted
      // there.
      for (int i = 0; i < trendFile.TrendCount; i++)
      {
        Tag1 paramTag = trendFile.ParamTags[i].Tag64;
        if (m_TagsList.Count != 0)
        {
          string tagTextId = paramTag.TagTextID;
          bool isExist = false;
          foreach (string tagId in m_TagsList)
          {
            if (tagTextId.StartsWith(tagId, true, null))
            {
              isExist = true;
              break;
            }
          }
          if (!isExist)
          {
            continue;
          }
        }
        //добавляем только не тайм-тэги...
        if (m_TagsList.Count != 0 || !IsTimeTag(paramTag.TagID))
        {
          // This line is reached for every non-time trend, and, when a tag list is given, also for
          // matching time tags, because a non-empty list skips the IsTimeTag test.
          ITrendDescriptor3 trendDesc = trendFile.GetTrendDescriptor(i);
          // The first exported trend sets the common step. For example, if it has 10,000,000
          // ticks, any later exported trend with a different step throws.
          if (indexItemMap.Count == 0)
          {
            trendsStep = trendDesc.TimeStep;
          }
          else if (trendsStep != trendDesc.TimeStep)
          {
            throw new Astd3DataFileException("Time steps not equal.");
          }

          // The descriptor is registered with the builder before its data is stored, so the
          // builder knows every column before WriteHeader runs.
          Trend3CSVDump.AddTrend(trendDesc);
          indexItemMap.Add(i, trendFile.GetTrendData(i));

          long timeTag = trendFile.ParamTags[i].TimeTag.TagID;
          // Skips trends without a time tag and time tags already loaded, so each distinct time
          // array is read once.
          if (timeTag != TagConverter.Invalid_Tag_Value && !timeTagsMap.ContainsKey(timeTag))
          {
            var trendsTime = trendFile.GetTrendData(
              trendFile.GetIndexByTag(timeTag)
              );
            TimeArrayWithRange trendsTimeArray = new TimeArrayWithRange(
              trendsTime.GetDateTimeValues(),
              trendsTime.GetValidities(),
              TimeArrayWithRange.ArrayType.Array);
            timeTagsMap.Add(timeTag, trendsTimeArray);
          }
        }
      }

      // Written only after the loop, once every exported trend has been added as a column.
      Trend3CSVDump.WriteHeader(dumpTextWriter);

      // RowCount is read from the builder after all trends are added.
      int rowCount = Trend3CSVDump.RowCount;
      // Builds a synthetic time axis starting at the file begin time, one step per row, with every
      // entry marked Good. For example, 3 rows with a 10,000,000-tick step give Begin, Begin+1 s
      // and Begin+2 s. With zero rows the list still holds the begin time.
      List<long> in_time_data = new List<long> { trendFile.BeginTime.ToFileTimeUtc() };
      List<sbyte> in_validity_data = new List<sbyte> { (sbyte)ValidityDataTypes.ValidityDataTypeGood };

      for (int i = 1; i < rowCount; ++i)
      {
        in_time_data.Add(in_time_data[i - 1] + trendsStep);
        in_validity_data.Add((sbyte)ValidityDataTypes.ValidityDataTypeGood);
      }

      // The selector pairs the synthetic axis with the per-tag time arrays, so each trend's value
      // can be looked up for a row.
      ParamTimeValueSelector paramTimeValueSelector =
        new ParamTimeValueSelector(new TimeArrayWithRange(in_time_data, in_validity_data, TimeArrayWithRange.ArrayType.List),
                                   timeTagsMap);

      for (int currRow = 0; currRow < rowCount; currRow++)
      {
        // Rows whose base time validity is Error are left out entirely. This requires the base
        // time array to have at least rowCount validities. The index check guarantees the map key
        // exists.
        if (index != -1 && timeTagsMap[baseTime].TimeValidities[currRow] == (sbyte)ValidityDataTypes.ValidityDataTypeError)
          continue;

        // Adds one cell per exported trend for the current row, then writes the row.
        foreach (KeyValuePair<int, ITrendData3> pair in indexItemMap)
        {
          ITrendDescriptor3 trendDesc = trendFile.GetTrendDescriptor(pair.Key);
          Trend3CSVDump.AddTrendItem(trendFile.ParamTags[pair.Key], trendDesc, pair.Value, paramTimeValueSelector, currRow);
        }
        Trend3CSVDump.WriteRow(dumpTextWriter);
      }
    }

    /// <summary>
    /// Проверка, является ли тег тегом времени.
    /// </summary>
    /// <param name="tagID">Идентификатор тега.</param>
    /// <returns><c>true</c>, если тег является тегом времени.</returns>
    public static bool IsTimeTag(long tagID)
    {
      // The tag prefix selects which layout is used to split the ID. Each branch tests only the
      // sub-identifier that marks time for that layout.
      switch (TagConverter.ExtractTagPrefix(tagID))
      {
        case TagPrefixes.Common:
          // Starts one below BaseTime, so the comparison below cannot match unless the split
          // actually yields BaseTime.
          CommonTagIDs commonTagId = CommonTagIDs.BaseTime - 1;
          TagConverter.SplitCommonTag(tagID, ref commonTagId);
          if (commonTagId == CommonTagIDs.BaseTime)
            return true;
          break;
        case TagPrefixes.Device:
          ushort deviceNumber = 0;
          DeviceTagIDs deviceTagId = 0;
          // Only the device data ID matters here; the device number is read and ignored.
          TagConverter.SplitDeviceDataTag(tagID, ref deviceNumber, ref deviceTagId);
          if (deviceTagId == DeviceTagIDs.Time)
            return true;
          break;
        case TagPrefixes.Regime:
          ushort regimeNumber = 0;
          ParameterTagIDs regimeParameterId = 0;
          TagConverter.SplitRegimeParameterTag(tagID, ref regimeNumber, ref regimeParameterId);
          if (regimeParameterId == ParameterTagIDs.Time)
            return true;
          break;
        case TagPrefixes.Tacho:
          ushort tachoNumber = 0;
          ParameterTagIDs tachoParameterId = 0;
          // Tacho and regime tags share ParameterTagIDs, so both test the same Time value.
          TagConverter.SplitTachoParameterTag(tagID, ref tachoNumber, ref tachoParameterId);
          if (tachoParameterId == ParameterTagIDs.Time)
            return true;
          break;
        case TagPrefixes.Vibro:
          ushort vibroNumber = 0;
          ParameterTagIDs vibroParameterId = 0;
          byte firstSubId = 0;
          byte secondSubId = 0;
          // The vibro sub-identifiers are filled but unused; only the parameter ID decides the
          // result.
          TagConverter.SplitVibroParameterTag(tagID, ref vibroNumber, ref vibroParameterId, ref firstSubId, ref secondSubId);
          if (vibroParameterId == ParameterTagIDs.Time)
            return true;
          break;
      }
      // Prefixes with no case, and IDs whose sub-identifier is not a time value, return false.
      return false;
    }
  }
}
