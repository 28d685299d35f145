/*
 * Maps the data-type signature in an ASTD v3 file header to an Astd3DataFileTypes value. The base
 * class compares a byte array with the known signatures. The derived class opens a file read-only,
 * passes its header signature to that comparison and closes the file.
 */
using System.Linq;
using System.Text;
using Astd3DataFileLib;
using Zenledor.DomainObjects;

namespace Zenledor.AstdFilesCommon
{
    /// <summary>
    /// Data-type signatures kept in the file header, and the file type that each one stands for.
    /// </summary>
    public class CheckFileTypeBase
    {
        public static readonly byte[] Unknown = new byte[8];
        public static readonly byte[] Trend3 = Encoding.ASCII.GetBytes("TND64V3\0");
        public static readonly byte[] BlackBox3 = Encoding.ASCII.GetBytes("BBX64V3\0");
        public static readonly byte[] VDEInspection = Encoding.ASCII.GetBytes("VDEINSP\0");

        /// <summary>
        /// SequenceEqual checks length and every byte, so a signature without its trailing zero
        /// byte does not match. Null, or an array that matches none, gives
        /// Astd3DataFileTypeUndefined.
        /// </summary>
        public static Astd3DataFileTypes GetFileType(byte[] dataType)
        {
            if (dataType != null && dataType.SequenceEqual(Trend3))
                return Astd3DataFileTypes.Astd3DataFileTypeTrend64;
            if (dataType != null && dataType.SequenceEqual(BlackBox3))
                return Astd3DataFileTypes.Astd3DataFileTypeBlackBox64;
            if (dataType != null && dataType.SequenceEqual(VDEInspection))
                return Astd3DataFileTypes.Astd3DataFileTypeVDEInspection;
            return Astd3DataFileTypes.Astd3DataFileTypeUndefined;
        }
    }

    /// <summary>
    /// Reads the header of a file on disk and tells its type.
    /// </summary>
    public class CheckFileType : CheckFileTypeBase
    {
        public Astd3DataFileTypes GetFileType(string fileName)
        {
            IAstd3File file = new Astd3FileClass();
            file.Open(fileName, E_ASTD3_FILE_OPEN_MODE.E_ASTD3_OPEN_RO, E_SCAN_MODE.E_SCAN_SEQ);
            try
            {
                return GetFileType(file.Header.DataType);
            }
            finally
            {
                // Closes the file whether the header read succeeds or throws.
                file.Close();
            }
        }
    }
}
