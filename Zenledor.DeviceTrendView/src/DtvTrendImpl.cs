/*
 * Pairs a parameter descriptor with the array of trend samples for that parameter; Clone
 * deep-copies both, leaving unset members null in the copy.
 */
using System;
using System.Runtime.InteropServices;

namespace Zenledor.DeviceTrendView
{
    /// <summary>
    /// Contains a trend with attributes descriptors.
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [Guid("9886B8F1-4BE3-43b4-8277-52BCE667B4D6")]
    sealed
        public class DtvTrendImpl : IDtvTrend, ICloneable
    {

        #region IDtvTrend Members

        IDtvParameterDescriptor IDtvTrend.ParameterDescriptor
        {
            get
            {
                return m_ParameterDescriptor;
            }
            set
            {
                m_ParameterDescriptor = value;
            }
        }

        /// <summary>
        /// Returns and stores the array itself, so edits to its elements through either reference
        /// change this trend.
        /// </summary>
        DtvTrendData[] IDtvTrend.DataArray
        {
            get
            {
                return m_DataArray;
            }
            set
            {
                m_DataArray = value;
            }
        }

        #endregion

        private IDtvParameterDescriptor m_ParameterDescriptor;
        private DtvTrendData[] m_DataArray;

        #region ICloneable Members

        object ICloneable.Clone()
        {
            DtvTrendImpl impl = new DtvTrendImpl();
            if (m_ParameterDescriptor != null)
            {
                // The descriptor must implement ICloneable, as DtvParameterDescriptorImpl does.
                impl.m_ParameterDescriptor = (m_ParameterDescriptor as ICloneable).Clone() as IDtvParameterDescriptor;
            }
            if (m_DataArray != null)
            {
                // DtvTrendData is a struct, so Array.Clone copies every sample value and the
                // clone's data can be edited independently.
                impl.m_DataArray = (DtvTrendData[])m_DataArray.Clone();
            }

            return impl;
        }

        #endregion
    }
}
