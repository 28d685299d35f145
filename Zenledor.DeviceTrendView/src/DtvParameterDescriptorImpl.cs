/*
 * Describes one parameter by name, parameter id and unit id, and owns an IDtvParameterRegions
 * object created with the instance; Clone copies the scalars and deep-copies the regions.
 */
using System;
using System.Runtime.InteropServices;

namespace Zenledor.DeviceTrendView
{
    /// <summary>
    /// Parameter descriptor: name, id from Device Monitor database etc.
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [Guid("E1EE8953-0F1B-4fa9-BF00-D1067F8E407F")]
    sealed
        public class DtvParameterDescriptorImpl : IDtvParameterDescriptor, ICloneable
    {

        #region IDtvParameterDescriptor Members

        string IDtvParameterDescriptor.Name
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

        uint IDtvParameterDescriptor.ParameterId
        {
            get
            {
                return m_ParameterId;
            }
            set
            {
                m_ParameterId = value;
            }
        }

        uint IDtvParameterDescriptor.UnitId
        {
            get
            {
                return m_UnitId;
            }
            set
            {
                m_UnitId = value;
            }
        }

        /// <summary>
        /// Read-only: callers change warning and alarm levels through the returned object, which is
        /// this descriptor's own instance, so edits are seen here.
        /// </summary>
        IDtvParameterRegions IDtvParameterDescriptor.Regions
        {
            get
            {
                return m_Regions;
            }
        }

        #endregion

        private string m_Name;
        private uint m_ParameterId;
        private uint m_UnitId;
        /// <summary>
        /// Created eagerly so Regions is non-null on a new descriptor.
        /// </summary>
        private IDtvParameterRegions m_Regions = new DtvParameterRegionsImpl();

        #region ICloneable Members

        object ICloneable.Clone()
        {
            DtvParameterDescriptorImpl impl = new DtvParameterDescriptorImpl();
            impl.m_Name = m_Name;
            impl.m_ParameterId = m_ParameterId;
            impl.m_UnitId = m_UnitId;
            // Cloning the regions instead of sharing them keeps level edits on the copy from
            // reaching the source; this relies on the regions object implementing ICloneable.
            impl.m_Regions = (m_Regions as ICloneable).Clone() as IDtvParameterRegions;
            return impl;
        }

        #endregion
    }
}
