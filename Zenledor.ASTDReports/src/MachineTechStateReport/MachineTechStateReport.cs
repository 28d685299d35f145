/*
 * Turns a technical-state data object into a PDF file. MachineTechStateReportHelper builds the
 * FastReport report, which is prepared, exported to fileName, and then disposed by the using
 * block.
 */
using FastReport.Export.Pdf;
using FastReport;

namespace Zenledor.ASTDReports.MachineTechStateReport
{
    public class MachineTechStateReport : MachineReportBase
    {
        public MachineTechStateReport()
        {
        }

        public void CreateReport(MachineTechStateReportDO machineReportDO, string fileName)
        {
            using (Report report = new MachineTechStateReportHelper().CreateReport(machineReportDO))
            {
                // Prepare generates the pages, so it has to run before Export writes them.
                report.Prepare();
                PDFExport export = new PDFExport();
                report.Export(export, fileName);
            }
        }
    }
}
