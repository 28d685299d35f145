/*
 * Looks up UI strings in the assembly's string resources, creating the resource manager on first
 * use; when those resources are missing it returns the ID wrapped in markers, so the ID Save gives
 * ##Save##.
 */
using System.Resources;
using System.Reflection;

namespace Zenledor.VD_SCADA_SignalViewer
{
    class ResourceLoaderStr
    {
        private static ResourceManager s_rm;
        public static string GetString(string IDS)
        {
            try
            {
                if (s_rm == null)
                    s_rm = new ResourceManager("Zenledor.VD_SCADA_SignalViewer.Resources.Strings", Assembly.GetExecutingAssembly());
                return s_rm.GetString(IDS);
            }
            catch (MissingManifestResourceException)
            {
                return "##" + IDS + "##";
            }
        }
    }
}
