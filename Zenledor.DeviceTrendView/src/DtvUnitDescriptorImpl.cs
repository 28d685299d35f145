/*
 * Describes a measurement unit by name and id and owns an IDtvUnitDataRangeLimits object created
 * with the instance; Clone copies name and id and deep-copies the limits.
 */
using System;
using System.Runtime.InteropServices;

namespace Zenledor.DeviceTrendView
{
    /// <summary>
    /// Asset trend view unit representation.
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [Guid("4317691A-E385-4068-AE03-341DF92AC365")]
    sealed
        public class DtvUnitDescriptorImpl : IDtvUnitDescriptor, ICloneable
    {

        #region IDtvUnitDescriptor Members

        string IDtvUnitDescriptor.Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                m_Name = value;
            }
        }

        uint IDtvUnitDescriptor.Id
        {
            get
            {
                return m_Id;
            }
            set
            {
                m_Id = value;
            }
        }

        /// <summary>
        /// Read-only: callers adjust the range through the returned object, which belongs to this
        /// descriptor.
        /// </summary>
        IDtvUnitDataRangeLimits IDtvUnitDescriptor.DataRangeLimits
        {
            get
            {
                return m_DataRangeLimits;
            }
        }

        #endregion

        private string m_Name;
        private uint m_Id;
        /// <summary>
        /// Created here so DataRangeLimits is non-null on a new descriptor.
        /// </summary>
        private IDtvUnitDataRangeLimits m_DataRangeLimits = new DtvUnitDataRangeLimitsImpl();

        #region ICloneable Members

        object ICloneable.Clone()
        {
            DtvUnitDescriptorImpl impl = new DtvUnitDescriptorImpl();
            impl.m_Name = m_Name;
            impl.m_Id = m_Id;
            // Cloning the limits keeps range edits on the copy away from the source; the limits
            // object must implement ICloneable.
            impl.m_DataRangeLimits = (m_DataRangeLimits as ICloneable).Clone() as IDtvUnitDataRangeLimits;
            return impl;
        }

        #endregion
    }
}
