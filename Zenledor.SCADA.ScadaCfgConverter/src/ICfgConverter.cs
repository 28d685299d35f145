/*
 * Contract for a converter that lists supported short file names and converts a file list into a
 * destination path.
 */
using System.Collections.Generic;
using System.Globalization;


namespace Zenledor.SCADA.ScadaCfgConverter
{
    public interface ICfgConverter
    {
        void GetSupportedFiles(out List<string> shortFileNames);

        void ConvertFiles(List<string> fileList, string dstPath, CultureInfo scadaCultureInfo,
            out Dictionary<string, IFileConversionInfo> result);
    }
}
