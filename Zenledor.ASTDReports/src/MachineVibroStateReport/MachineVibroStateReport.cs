/*
 * Turns a vibration-state data object into a PDF file. MachineVibroStateReportHelper builds the
 * report, and the table rows are generated during Prepare by the helper's ManualBuild handler. The
 * report is then exported to fileName and disposed.
 */
using FastReport.Export.Pdf;
using FastReport;

namespace Zenledor.ASTDReports.MachineVibroStateReport
{
    public class MachineVibroStateReport : MachineReportBase
    {
      public MachineVibroStateReport()
        {
        }

        public void CreateReport(MachineVibroStateReportDO machineReportDO, string fileName)
        {
            using (Report report = new MachineVibroStateReportHelper().CreateReport(machineReportDO))
            {
                report.Prepare();
                PDFExport export = new PDFExport();
                report.Export(export, fileName);
            }
        }
    }
}
