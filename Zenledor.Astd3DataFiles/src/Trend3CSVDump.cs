/*
 * Builds a semicolon-separated dump of several trends side by side, with three columns per trend:
 * time as an OLE Automation date, value and validity. AddTrend is called once per trend to grow
 * six header rows and track the longest trend, and WriteHeader writes those rows. Then, for each
 * row index up to RowCount, AddTrendItem is called for every trend in the same order as AddTrend,
 * and WriteRow emits and clears the accumulated row. Items outside the date range leave empty
 * cells, so the columns stay aligned.
 */
using System;
using System.IO;
using Zenledor.DomainObjects;
using Zenledor.TagConversionUtilsLib;

namespace Zenledor.Astd3DataFiles
{
  public sealed class Trend3CSVDump
  {
    private readonly string[] m_DataHeader;
    private readonly DateTime m_DateFrom;
    private readonly DateTime m_DateTo;

    private int m_MaxValues;
    private string m_Row;


    public Trend3CSVDump(DateTime dateFrom, DateTime dateTo)
    {
      m_DateFrom = dateFrom;
      m_DateTo = dateTo;
      m_Row = String.Empty;
      // Six header rows hold parameter names, a label row and a value row for warning levels, the
      // same for alarm levels, and the column names; each trend appends three cells to every row.
      m_DataHeader = new[] {String.Empty, String.Empty, String.Empty, String.Empty, String.Empty, String.Empty};
      m_MaxValues = 0;
    }


    public void AddTrend(ITrendDescriptor3 trendDescriptor)
    {
      // The unit cell is the enum name with its UnitType_ prefix removed; absent levels show as a
      // dash.
      string unit = trendDescriptor.PProperties.UnitType.ToString().Replace("UnitType_", "");
      string highAlarmLevel = "-";
      string highWarningLevel = "-";
      string lowAlarmLevel = "-";
      string lowWarningLevel = "-";

      if (trendDescriptor.Region.HaveHighAlarmLevel)
      {
        highAlarmLevel = trendDescriptor.Region.HighAlarmLevel.ToString();
      }
      if (trendDescriptor.Region.HaveHighWarningLevel)
      {
        highWarningLevel = trendDescriptor.Region.HighWarningLevel.ToString();
      }
      if (trendDescriptor.Region.HaveLowAlarmLevel)
      {
        lowAlarmLevel = trendDescriptor.Region.LowAlarmLevel.ToString();
      }
      if (trendDescriptor.Region.HaveLowWarningLevel)
      {
        lowWarningLevel = trendDescriptor.Region.LowWarningLevel.ToString();
      }
      m_DataHeader[0] += trendDescriptor.PProperties.Name + ";;;";
      m_DataHeader[1] += "Уставка П-;Уставка П+;;";
      m_DataHeader[2] += String.Format("{0};{1};;", lowWarningLevel, highWarningLevel);
      m_DataHeader[3] += "Уставка А-;Уставка А+;;";
      m_DataHeader[4] += String.Format("{0};{1};;", lowAlarmLevel, highAlarmLevel);
      m_DataHeader[5] += String.Format("время;{0};{1};", unit, "validity");
      // RowCount ends as the largest MaxValuesCount of all added trends.
      if (m_MaxValues < trendDescriptor.MaxValuesCount)
      {
        m_MaxValues = trendDescriptor.MaxValuesCount;
      }
    }


    public void WriteHeader(TextWriter dumpTextWriter)
    {
      foreach (string header in m_DataHeader)
      {
        dumpTextWriter.WriteLine(header);
      }
    }


    public void WriteRow(TextWriter dumpTextWriter)
    {
      // A row made only of whitespace and separators, as when every item fell outside the date
      // range, is dropped; the buffer is cleared either way.
      if (!String.IsNullOrEmpty(m_Row.Trim().Trim(';'))) dumpTextWriter.WriteLine(m_Row);
      m_Row = string.Empty;
    }


    public void AddTrendItem(IParamTag3 paramTag3, ITrendDescriptor3 trendDescriptor, ITrendData3 trendData,
                             ParamTimeValueSelector timeValueSelector, int index)
    {
      int current = index;
      if (current >= trendDescriptor.MaxValuesCount) current = trendDescriptor.MaxValuesCount - 1;
      // The time comes from the selector for this parameter's time tag and is marked as local
      // before the range check and conversion.
      DateTime date = timeValueSelector.GetTimeValue(paramTag3.TimeTag.TagID, index);
      date = DateTime.SpecifyKind(date, DateTimeKind.Local);

      // DateTime.MinValue and DateTime.MaxValue switch off the matching bound. An item outside the
      // range adds three empty cells to the row.
      if (((m_DateFrom != DateTime.MinValue) && (date < m_DateFrom)) ||
          ((m_DateTo != DateTime.MaxValue) && (date > m_DateTo)))
      {
        m_Row += ";;;";
        return;
      }
      m_Row += date.ToOADate() + ";";

      // An index past the end of the value array writes 0 in the value cell; the time and validity
      // cells are still written.
      string value = "0;";
      switch (trendDescriptor.TrendDataType)
      {
        case DataTypes.DataTypeFloat:
          float[] singleValues = trendData.GetFloatValues();
          if (index < singleValues.Length) value = singleValues[index] + ";";
          m_Row += value;
          break;

        case DataTypes.DataTypeInteger:
        case DataTypes.DataTypeBoolean:
          int[] int32Values = trendData.GetInt32Values();
          if (index < int32Values.Length) value = int32Values[index] + ";";
          m_Row += value;
          break;

        case DataTypes.DataTypeUnsignedInteger:
          uint[] uint32Values = trendData.GetUInt32Values();
          if (index < uint32Values.Length) value = uint32Values[index] + ";";
          m_Row += value;
          break;

        case DataTypes.DataTypeInteger16:
          // With float boundaries defined, 16-bit trends are dumped from GetFloatValues rather
          // than from the raw 16-bit array.
          if (trendDescriptor.FloatBoundaries == null)
          {
            Int16[] int16Values = trendData.GetInt16Values();
            if (index < int16Values.Length) value = int16Values[index] + ";";
            m_Row += value;
          }
          else
          {
            float[] floatValues = trendData.GetFloatValues();
            if (index < floatValues.Length) value = floatValues[index] + ";";
            m_Row += value;
          }
          break;

        case DataTypes.DataTypeByte:
          byte[] byteValues = trendData.GetByteValues();
          if (index < byteValues.Length) value = byteValues[index] + ";";
          m_Row += value;
          break;


        case DataTypes.DataTypeSByte:
          sbyte[] sbyteValues = trendData.GetSByteValues();
          if (index < sbyteValues.Length) value = sbyteValues[index] + ";";
          m_Row += value;
          break;

        case DataTypes.DataTypeUnsignedInteger16:
          if (trendDescriptor.FloatBoundaries == null)
          {
            UInt16[] uint16Values = trendData.GetUInt16Values();
            if (index < uint16Values.Length) value = uint16Values[index] + ";";
            m_Row += value;
          }
          else
          {
            float[] floatValues = trendData.GetFloatValues();
            if (index < floatValues.Length) value = floatValues[index] + ";";
            m_Row += value;
          }
          break;

        // File-time values are converted the same way as the time column, to OLE Automation dates.
        case DataTypes.DataTypeFileTime:
          long[] times = trendData.GetDateTimeValues();
          if (index < times.Length) value = DateTime.FromFileTime(times[index]).ToOADate() + ";";
          m_Row += value;
          break;

        default:
          throw new ArgumentException("Unsupported trend data type");
      }

      current = index;
      sbyte[] validities = trendData.GetValidities();
      // The validity index is clamped to the last entry, so a shorter validity array repeats its
      // last value.
      if (current >= validities.Length) current = validities.Length - 1;
      m_Row += validities[current] + ";";
    }


    public int RowCount
    {
      get { return m_MaxValues; }
    }
  }
}
