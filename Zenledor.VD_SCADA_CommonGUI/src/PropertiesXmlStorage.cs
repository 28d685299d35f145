using Zenledor.VD_SCADA_CliSrvCommon;

namespace Zenledor.VD_SCADA_CommonGUI
{
    /// <summary>
    /// A tree of named property sets that a window keeps its layout and choices in.
    /// </summary>
    public interface IPropertiesStorage : IPropertySetStorage
    {
    }

    /// <summary>
    /// A properties tree that is kept in a file.
    /// </summary>
    public interface IPropertySetsPermanentStorage : IPropertySetPermanentStorage, IPropertiesStorage
    {
    }

    /// <summary>
    /// The XML file storage of CliSrvCommon under a fixed document element. It reads the file when
    /// it is created, so the first write-through write keeps what was saved before.
    /// </summary>
    public sealed class PropertiesXmlStorage : PropertySetXmlStorage, IPropertySetsPermanentStorage
    {
        private const string DOCUMENT_ELEMENT_NAME = "Properties";

        public PropertiesXmlStorage(string xmlFileName, bool writeThrough)
            : base(xmlFileName, DOCUMENT_ELEMENT_NAME, writeThrough)
        {
            Load();
        }
    }
}
