using System;
using System.Collections.Generic;

namespace Zenledor.VD_SCADA_CliSrvCommon
{
    /// <summary>
    /// One node in a tree of named sub-storages, each with its own property sets. Only the root
    /// persists; Save on any other node is passed up the parent chain.
    /// </summary>
    public class PropertySetStorage : IPropertySetPermanentStorage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PropertySetStorage"/> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        public PropertySetStorage(IPropertySetPermanentStorage parent)
        {
            // The root, PropertySetXmlStorage, passes a null parent and overrides Save.
            m_Parent = parent;
            m_PropertySets = new PropertySets();
            m_SubStorages = new SortedDictionary<String, PropertySetStorage>();
        }

        /// <summary>
        /// Sets the write properties handler.
        /// </summary>
        /// <param name="writePropertiesHandler">The write properties handler.</param>
        public void SetWritePropertiesHandler(EventHandler writePropertiesHandler)
        {
            // Only this node and sub-storages created after this call get the handler; existing
            // sub-storages keep the one they were given.
            m_WritePropertiesHandler = writePropertiesHandler;
            m_PropertySets.SetOnWritePropertiesHandler(writePropertiesHandler);
        }

        /// <summary>
        /// Enums the sub storage names.
        /// </summary>
        public IEnumerable<String> EnumSubStorageNames()
        {
            IEnumerable<String> subStorageNames;
            lock (m_SubStorages)
                subStorageNames = new List<String>(m_SubStorages.Keys);
            return subStorageNames;
        }

        /// <summary>
        /// Gets the property sets.
        /// </summary>
        public IPropertySets GetPropertySets()
        {
            return m_PropertySets;
        }

        /// <summary>
        /// Gets the property set storage.
        /// </summary>
        /// <param name="propertySetSubStorageName">Name of the property set sub storage.</param>
        public IPropertySetStorage GetPropertySetStorage(String propertySetSubStorageName)
        {
            PropertySetStorage subStorage;
            lock (m_SubStorages)
            {
                // A missing sub-storage is created on first request and takes this node's current
                // write handler, so its writes notify the same handler.
                if (!m_SubStorages.TryGetValue(propertySetSubStorageName, out subStorage))
                {
                    subStorage = new PropertySetStorage(this);
                    subStorage.SetWritePropertiesHandler(m_WritePropertiesHandler);
                    m_SubStorages.Add(propertySetSubStorageName, subStorage);
                }
            }
            return subStorage;
        }

        /// <summary>
        /// Gets the existing property set storage.
        /// </summary>
        /// <param name="propertySetSubStorageName">Name of the property set sub storage.</param>
        public IPropertySetStorage GetExistingPropertySetStorage(String propertySetSubStorageName)
        {
            PropertySetStorage subStorage;
            lock (m_SubStorages)
                m_SubStorages.TryGetValue(propertySetSubStorageName, out subStorage);
            return subStorage;
        }

        /// <summary>
        /// Saves this instance.
        /// </summary>
        public virtual void Save()
        {
            m_Parent.Save();
        }

        private readonly PropertySets m_PropertySets;
        private readonly SortedDictionary<String, PropertySetStorage> m_SubStorages;
        private readonly IPropertySetPermanentStorage m_Parent;
        private EventHandler m_WritePropertiesHandler;
    }
}
