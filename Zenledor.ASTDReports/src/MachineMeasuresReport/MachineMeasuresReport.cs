/*
 * Builds the machine measures report through MachineMeasuresReportHelper, prepares it and writes
 * it to fileName as PDF, disposing the report once export finishes.
 */
using FastReport;
using FastReport.Export.Pdf;

namespace Zenledor.ASTDReports.MachineMeasuresReport
{
  public class MachineMeasuresReport : MachineReportBase
  {
    public MachineMeasuresReport()
    {
    }

    public void CreateReport( MachineMeasuresReportDO machineReportDO,
      string fileName )
    {
      using( Report report = new MachineMeasuresReportHelper().
        CreateReport( machineReportDO ) )
      {
        report.Prepare();

        PDFExport exporter = new PDFExport();
        exporter.Export( report, fileName );
      }
    }
  }
}
