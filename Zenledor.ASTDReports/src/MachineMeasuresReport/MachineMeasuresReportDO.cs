/*
 * Plain data objects for a machine measures report. Header texts and an optional machine picture
 * sit at the top, then one measure with a state parameter, a time and two lists of groups. Groups
 * nest as group, then columns, then parameters, then values. Each value holds text, a time and
 * colours. Every constructor creates its child object or empty lists, so a newly built object has
 * no null collections until a setter replaces them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Zenledor.ASTDReports.MachineMeasuresReport
{
  public class MachineMeasuresReportDO
  {
    public MachineMeasuresReportDO()
    {
      Measure = new MachineMeasuresReportMeasureDO();
    }

    public string CompanyName { get; set; }
    public string PlantName { get; set; }
    public string ShopName { get; set; }
    public string SystemName { get; set; }
    public string ReportName { get; set; }
    public string MachineModel { get; set; }
    public string MachineId { get; set; }

    public Image MachineModelPicture { get; set; }

    public string[] Strings { get; set; }
    public int RowDataCount { get; set; }

    public MachineMeasuresReportMeasureDO Measure { get; set; }
  }

  public class MachineMeasuresReportMeasureDO
  {
    public MachineMeasuresReportMeasureDO()
    {
      VibroState = new MachineMeasuresReportParameterDO();
      VibroGroups = new List<MachineMeasuresReportGroupDO>();
      ParamGroups = new List<MachineMeasuresReportGroupDO>();
    }

    public MachineMeasuresReportParameterDO VibroState { get; set; }
    /// <summary>
    /// When never set, this stays DateTime.MinValue, the default for DateTime.
    /// </summary>
    public DateTime Time { get; set; }

    /// <summary>
    /// Both lists share the same group type; the split into vibration groups and other parameter
    /// groups is carried only by which list a group is put in.
    /// </summary>
    public IList<MachineMeasuresReportGroupDO> VibroGroups { get; set; }
    public IList<MachineMeasuresReportGroupDO> ParamGroups { get; set; }
  }

  public class MachineMeasuresReportGroupDO
  {
    public MachineMeasuresReportGroupDO()
    {
      Columns = new List<MachineMeasuresReportColumnDO>();
    }

    public string Name { get; set; }
    public IList<MachineMeasuresReportColumnDO> Columns { get; set; }
  }

  public class MachineMeasuresReportColumnDO
  {
    public MachineMeasuresReportColumnDO()
    {
      Parameters = new List<MachineMeasuresReportParameterDO>();
    }
    public string Name { get; set; }
    public IList<MachineMeasuresReportParameterDO> Parameters { get; set; }
  }

  public class MachineMeasuresReportParameterDO
  {
    public MachineMeasuresReportParameterDO()
    {
      Values = new List<MachineMeasuresReportValueDO>();
    }

    public string Name { get; set; }
    public string Symbol { get; set; }
    public string Unit { get; set; }
    public string Requirements { get; set; }

    /// <summary>
    /// Each value carries its own time, so one parameter can hold a series of readings.
    /// </summary>
    public IList<MachineMeasuresReportValueDO> Values { get; set; }
  }

  public class MachineMeasuresReportValueDO
  {
    /// <summary>
    /// Held as text, so any number formatting has to happen before the value is stored here.
    /// </summary>
    public string Value { get; set; }
    public DateTime Time { get; set; }
    /// <summary>
    /// When never set, both colours stay Color.Empty, the default for Color.
    /// </summary>
    public Color BackColor { get; set; }
    public Color ForeColor { get; set; }
  }
}
