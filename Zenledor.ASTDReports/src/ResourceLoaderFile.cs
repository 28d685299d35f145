/*
 * Reads named entries from the assembly's Files resources as text or as raw bytes.
 */
using System.Resources;
using System.Reflection;

namespace Zenledor.ASTDReports
{
    class ResourceLoaderFile
    {
        private static ResourceManager s_rm;
        public static string GetFileText(string IDS)
        {
            if (IDS == null)
                return null;
            // The manager is created on first use and kept for later calls.
            if (s_rm == null)
                s_rm = new ResourceManager("Zenledor.ASTDReports.Resources.Files", Assembly.GetExecutingAssembly());
            // A null id returns null. The cast throws if the entry is of another type.
            return (string)s_rm.GetObject(IDS);
        }
        public static byte[] GetFileData(string IDS)
        {
            if (IDS == null)
                return null;
            if (s_rm == null)
                s_rm = new ResourceManager("Zenledor.ASTDReports.Resources.Files", Assembly.GetExecutingAssembly());
            return (byte[])s_rm.GetObject(IDS);
        }
    }
}
