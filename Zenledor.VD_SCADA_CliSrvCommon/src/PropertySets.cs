using System;
using System.Collections.Generic;

namespace Zenledor.VD_SCADA_CliSrvCommon
{
    /// <summary>
    /// Maps names to text, kept sorted by name. Every write notifies the single handler set here.
    /// </summary>
    public class PropertySets : IPropertySets
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PropertySets"/> class.
        /// </summary>
        public PropertySets()
        {
            m_Properties = new SortedDictionary<String, String>();
        }

        /// <summary>
        /// Reads the properties.
        /// </summary>
        /// <param name="propertySetName">Name of the property set.</param>
        public String ReadProperties(String propertySetName)
        {
            lock (m_Properties)
            {
                // An unknown name gives null.
                if (m_Properties.ContainsKey(propertySetName))
                    return m_Properties[propertySetName];
            }
            return null;
        }

        /// <summary>
        /// Writes the properties.
        /// </summary>
        /// <param name="propertySetName">Name of the property set.</param>
        /// <param name="properties">The properties.</param>
        public void WriteProperties(String propertySetName, String properties)
        {
            lock (m_Properties)
                m_Properties[propertySetName] = properties;
            // The handler runs outside the lock and after every write, even when the value is
            // unchanged.
            OnWriteProperties();
        }

        /// <summary>
        /// Enums the property set names.
        /// </summary>
        public IEnumerable<String> EnumPropertySetNames()
        {
            IEnumerable<String> propertySets;
            lock (m_Properties)
                propertySets = new List<String>(m_Properties.Keys);
            return propertySets;
        }

        /// <summary>
        /// Sets the on write properties handler.
        /// </summary>
        /// <param name="onWritePropertiesHandler">The on write properties handler.</param>
        public void SetOnWritePropertiesHandler(EventHandler onWritePropertiesHandler)
        {
            m_WritePropertiesHandler = onWritePropertiesHandler;
        }

        private void OnWriteProperties()
        {
            // The local copy means a concurrent change of the handler to null between the check
            // and the call cannot throw.
            var writePropertiesHandler = m_WritePropertiesHandler;
            if (writePropertiesHandler != null)
                writePropertiesHandler(this, EventArgs.Empty);
        }

        private readonly SortedDictionary<String, String> m_Properties;
        private EventHandler m_WritePropertiesHandler;
    }
}
