/*
 * Keeps a property-set storage tree in one XML file. Load reads the file into this root and its
 * sub storages, and each save rewrites the whole file from the tree. Each storage becomes an
 * element holding its sub storages' elements, then one text element per property set. With
 * write-through on, any property write in the tree triggers that full rewrite.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace Zenledor.VD_SCADA_CliSrvCommon
{
    public class PropertySetXmlStorage : PropertySetStorage, IPropertySetPermanentStorage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PropertySetXmlStorage"/> class.
        /// </summary>
        /// <param name="xmlFileName">Name of the XML file.</param>
        /// <param name="documentElementName">Name of the document element.</param>
        /// <param name="writeThrough">if set to <c>true</c> [write through].</param>
        public PropertySetXmlStorage(String xmlFileName, String documentElementName, Boolean writeThrough)
            : base(null)
        {
            // The handler is installed here so that sub storages later created by
            // GetPropertySetStorage inherit it, and their writes reach OnWriteProperties.
            m_SaveLock = new Object();
            m_XmlFileName = xmlFileName;
            m_DocumentElementName = documentElementName;
            SetWritePropertiesHandler(OnWriteProperties);
            m_WriteThrough = writeThrough;
        }

        /// <summary>
        /// Loads this instance.
        /// </summary>
        public Exception Load()
        {
            // A missing file is not an error: the tree is left as it is and null is returned.
            if (!File.Exists(m_XmlFileName))
                return null;

            // Write-through is suspended so that each property stored during the read does not
            // rewrite the file while it is still open for reading.
            Boolean writeThrough = m_WriteThrough;
            m_WriteThrough = false;
            try
            {
                using (var reader = new XmlTextReader(m_XmlFileName))
                {
                    reader.XmlResolver = null;
                    reader.WhitespaceHandling = WhitespaceHandling.None;
                    // Nothing loads if the root element's name differs. Each child of the root is
                    // read by ReadSubStorage into this root storage.
                    if (reader.MoveToContent() == XmlNodeType.Element && reader.Name == m_DocumentElementName)
                        while (reader.Read())
                            if (reader.NodeType == XmlNodeType.Element && reader.Depth == 1)
                                ReadSubStorage(this, reader);
                }
            }
            catch (Exception e)
            {
                // Failures are returned rather than thrown. Values stored before the failure stay
                // in the tree.
                return e;
            }
            finally
            {
                m_WriteThrough = writeThrough;
            }
            return null;
        }

        /// <summary>
        /// Saves this instance.
        /// </summary>
        public override void Save()
        {
            // A sub storage's Save walks up its parents to this root. Here the file is written
            // instead of calling the base method, whose parent is null.
            SaveToStorage();
        }

        /// <summary>
        /// Writes the sub storages first, recursively, and then each property set as a child
        /// element whose text is its value.
        /// </summary>
        private static void WriteSubStorage(string storageName, IPropertySetStorage storage, XmlTextWriter writer)
        {
            writer.WriteStartElement(storageName);
            foreach (string name in storage.EnumSubStorageNames())
            {
                IPropertySetStorage subStorage = storage.GetExistingPropertySetStorage(name);
                if (subStorage != null)
                    WriteSubStorage(name, subStorage, writer);
            }
            IPropertySets properties = storage.GetPropertySets();
            foreach (string name in properties.EnumPropertySetNames())
            {
                writer.WriteStartElement(name);
                writer.WriteString(properties.ReadProperties(name));
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// The reader is on an element. Its name becomes a property set if text follows, or a sub
        /// storage if an element follows. For A containing P with text x, the first call reads A,
        /// then sees P and recurses into sub storage A, where P = x is stored.
        /// </summary>
        private static void ReadSubStorage(IPropertySetStorage storage, XmlReader reader)
        {
            IPropertySets properties = storage.GetPropertySets();
            using (XmlReader subtree = reader.ReadSubtree())
            {
                String propertySet = String.Empty;
                Boolean contentExpected = false;
                while (subtree.Read())
                {
                    switch (subtree.NodeType)
                    {
                        case XmlNodeType.Element:
                            // contentExpected stays true after the recursive call, so any later
                            // child elements of the same parent also go into the sub storage named
                            // propertySet.
                            if (contentExpected)
                            {
                                IPropertySetStorage subStorage = storage.GetPropertySetStorage(propertySet);
                                ReadSubStorage(subStorage, subtree);
                            }
                            else
                            {
                                propertySet = subtree.Name;
                                contentExpected = !subtree.IsEmptyElement;
                                // A self-closing element has neither text nor an end element: it
                                // is a property set with an empty value.
                                if (subtree.IsEmptyElement)
                                    properties.WriteProperties(propertySet, String.Empty);
                            }
                            break;
                        case XmlNodeType.EndElement:
                            contentExpected = false;
                            break;
                        case XmlNodeType.Text:
                            contentExpected = false;
                            String value = subtree.ReadContentAsString();
                            properties.WriteProperties(propertySet, value);
                            break;
                        case XmlNodeType.Attribute:
                            break;
                    }
                }
            }
        }

        private void OnWriteProperties(object sender, EventArgs e)
        {
            if (m_WriteThrough)
                SaveToStorage();
        }

        /// <summary>
        /// The lock serializes saves from concurrent writers. Each save recreates the file as
        /// UTF-16.
        /// </summary>
        private void SaveToStorage()
        {
            lock (m_SaveLock)
            {
                using (var writer = new XmlTextWriter(m_XmlFileName, Encoding.Unicode))
                {
                    writer.WriteStartDocument();
                    WriteSubStorage(m_DocumentElementName, this, writer);
                    writer.WriteEndDocument();
                }
            }
        }

        private readonly String m_XmlFileName;
        private readonly String m_DocumentElementName;
        private readonly Object m_SaveLock;
        /// <summary>
        /// Not readonly because Load switches it off and then restores it.
        /// </summary>
        private Boolean m_WriteThrough;
    }
}
