/*
 * Looks up localized strings from an embedded resource set and creates the ResourceManager on
 * first use. When the resource set is missing, it returns the key wrapped in "##", for example
 * "##Common_InvalidTag##".
 */
using System.Text;
using System.Resources;
using System.Reflection;


namespace Zenledor.SCADA.ScadaCfgConverter
{
    class ResourceLoaderStr
    {
        private static ResourceManager s_rm;


        public static string GetString(string IDS)
        {
            try
            {
                if (s_rm == null)
                {
                    s_rm = new ResourceManager("Zenledor.SCADA.ScadaCfgConverter.Resources.Strings",
                        Assembly.GetExecutingAssembly());
                }
                return s_rm.GetString(IDS);
            }
            catch (MissingManifestResourceException)
            {
                return "##" + IDS + "##";
            }
        }
    }
}
