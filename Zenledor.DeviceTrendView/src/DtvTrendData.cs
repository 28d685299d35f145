/*
 * One trend sample: a float value with an OK flag; ordering compares only the value.
 */
using System;
using System.Runtime.InteropServices;

namespace Zenledor.DeviceTrendView
{
    /// <summary>
    /// Тренд.
    /// </summary>
    [ComVisible(true)]
    public struct DtvTrendData : IComparable<DtvTrendData>
    {
        public float m_Data;
        public bool m_OK;

        #region IComparable<DtvTrendData> Members

        /// <summary>
        /// m_OK is ignored, so samples with equal values compare as 0.
        /// </summary>
        public int CompareTo(DtvTrendData other)
        {
            return m_Data.CompareTo(other.m_Data);
        }

        #endregion
    }
}
