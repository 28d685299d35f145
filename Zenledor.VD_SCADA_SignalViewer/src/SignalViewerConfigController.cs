/*
 * Saves and loads the signal view settings as XML, with one serializer shared by both methods.
 */
using System.IO;
using System.Xml.Serialization;
using Zenledor.VD_SCADA_SignalView;

namespace Zenledor.VD_SCADA_SignalViewer
{
    /// <summary>
    /// Keeps the signal viewer's settings in an XML file.
    /// </summary>
    internal static class SignalViewerConfigController
    {
        private static readonly XmlSerializer s_Serializer = new XmlSerializer(typeof(SignalViewConfig));

        /// <summary>
        /// StreamWriter creates the file, or overwrites it when it already exists.
        /// </summary>
        public static void SaveConfiguration(string fileName, SignalViewConfig config)
        {
            using (var writer = new StreamWriter(fileName))
                s_Serializer.Serialize(writer, config);
        }

        /// <summary>
        /// A missing file, or XML that does not match the settings type, throws, and callers must
        /// handle that.
        /// </summary>
        public static SignalViewConfig LoadConfiguration(string fileName)
        {
            using (var reader = new StreamReader(fileName))
                return (SignalViewConfig)s_Serializer.Deserialize(reader);
        }
    }
}
