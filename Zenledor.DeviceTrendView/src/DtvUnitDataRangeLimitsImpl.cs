/*
 * Stores a minimum and maximum data value for a unit together with a DtvUnitDataRangeLimits flag
 * set telling which of the two bounds is fixed. Accessors do no checks, so min may exceed max;
 * Clone copies the three value fields.
 */
using System;
using System.Runtime.InteropServices;

namespace Zenledor.DeviceTrendView
{
    /// <summary>
    /// Range limits for values of units 
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [Guid("6EB426A3-659B-4a8d-BEEA-83322C0F2CD7")]
    sealed
        public class DtvUnitDataRangeLimitsImpl : IDtvUnitDataRangeLimits, ICloneable
    {

        #region IDtvUnitDataRangeLimits Members

        float IDtvUnitDataRangeLimits.DataRangeMin
        {
            get
            {
                return m_DataRangeMin;
            }
            set
            {
                m_DataRangeMin = value;
            }
        }

        float IDtvUnitDataRangeLimits.DataRangeMax
        {
            get
            {
                return m_DataRangeMax;
            }
            set
            {
                m_DataRangeMax = value;
            }
        }

        /// <summary>
        /// FixedMin | FixedMax gives 1 + 2 = 3, both bounds fixed; 0 means neither is.
        /// </summary>
        DtvUnitDataRangeLimits IDtvUnitDataRangeLimits.ActiveDataRangeLimits
        {
            get
            {
                return m_ActiveDataRangeLimits;
            }
            set
            {
                m_ActiveDataRangeLimits = value;
            }
        }

        #endregion

        /// <summary>
        /// Bounds are kept whether or not their flag is set.
        /// </summary>
        private float m_DataRangeMin;
        private float m_DataRangeMax;
        private DtvUnitDataRangeLimits m_ActiveDataRangeLimits;

        #region ICloneable Members

        /// <summary>
        /// Value-type fields only, so the copy shares nothing with the source.
        /// </summary>
        object ICloneable.Clone()
        {
            DtvUnitDataRangeLimitsImpl impl = new DtvUnitDataRangeLimitsImpl();
            impl.m_DataRangeMin = this.m_DataRangeMin;
            impl.m_DataRangeMax = this.m_DataRangeMax;
            impl.m_ActiveDataRangeLimits = this.m_ActiveDataRangeLimits;
            return impl;
        }

        #endregion
    }
}
