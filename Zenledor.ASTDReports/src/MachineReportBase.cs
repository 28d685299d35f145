/*
 * Base for report classes. Its constructor loads the FastReport UI localization from the resource
 * file named by "ReportingLanguageFileName" when that name and the file data are found. Otherwise
 * it calls LoadLocale with an empty name. It also turns off the progress window. This runs on
 * every construction, so each new report object reloads the locale.
 */
using System.Text;
using System.Windows.Forms;
using System.IO;

using FastReport;
using FastReport.Export;
using FastReport.Table;
using FastReport.Utils;

using Zenledor.ASTDReports;

namespace Zenledor.ASTDReports
{
    public class MachineReportBase
    {
        #region --[ Constructor ]--------------------

        public MachineReportBase()
        {
            InitializeFastReport();
        }

        #endregion --[ Constructor ]-------------

        #region --[ Private methods ]-------------------------------------------------

        private void InitializeFastReport()
        {
            var fileName = ResourceLoaderStr.GetString("ReportingLanguageFileName");
            byte[] data = null;
            // With no file name, data stays null and the else branch runs.
            if (!string.IsNullOrEmpty(fileName))
            {
                data = ResourceLoaderFile.GetFileData(fileName);
            }

            if (data != null)
            {
                using (var stream = new MemoryStream(data))
                {
                    Res.LoadLocale(stream);
                }
            }
            else
            {
                Res.LoadLocale(string.Empty);
            }

            // Keeps Prepare from showing a progress window during report generation.
            Config.ReportSettings.ShowProgress = false;
        }

        #endregion --[ Private methods ]-------------------------------------------------

    }
}
