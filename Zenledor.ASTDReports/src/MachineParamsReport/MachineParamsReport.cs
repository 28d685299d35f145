/*
 * Builds the machine-parameters report from a data object and writes it to a PDF file. The helper
 * assembles the layout, Prepare runs the report engine, and the PDF export saves the prepared
 * pages.
 */
#region [ using ]


using Zenledor.ASTDReports;


using FastReport;
using FastReport.Table;
using FastReport.Utils;
using FastReport.Data;

#endregion

namespace Zenledor.ASTDReports.MachineParamsReport
{
    public class MachineParamsReport : MachineReportBase
    {
        #region [ Constructor ]

        public MachineParamsReport()
        {
        }

        #endregion

        #region [ Public methods]

        public void CreateReport(MachineParamsReportDO machineReportDO, string fileName)
        {
            using (FastReport.Report report = new MachineParamsReportHelper().CreateReport(machineReportDO))
            {
                // Prepare must run before the export, because the exporter writes the prepared
                // pages.
                report.Prepare();

                FastReport.Export.Pdf.PDFExport exportPdf = new FastReport.Export.Pdf.PDFExport();
                exportPdf.Export(report, fileName);
            }
        }

        #endregion
    }
}
