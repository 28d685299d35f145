/*
 * Holds high and low warning and alarm levels for a parameter plus a DtvParameterRegions flag set
 * that marks which of those levels are in use. Properties are plain field accessors with no checks
 * on ordering, so a high warning level above the high alarm level is stored as given. Clone copies
 * all five value fields.
 */
using System;
using System.Runtime.InteropServices;

namespace Zenledor.DeviceTrendView
{
    /// <summary>
    /// Интерфейс к коллекции атрибутов-свойств, описывающих регионы отображения на графиках.
    /// </summary>
    [Serializable]
    [Guid("424DD590-B29F-4da1-809C-A23576DB7D86")]
    [ComVisible(true)]
    sealed
        public class DtvParameterRegionsImpl : IDtvParameterRegions, ICloneable
    {

        #region IDtvParameterRegions Members

        /// <summary>
        /// Levels are stored whether or not their flag is set in ActiveRegions.
        /// </summary>
        float IDtvParameterRegions.WarningLevelHigh
        {
            get
            {
                return m_WarningLevelHigh;
            }
            set
            {
                m_WarningLevelHigh = value;
            }
        }

        float IDtvParameterRegions.AlarmLevelHigh
        {
            get
            {
                return m_AlarmLevelHigh;
            }
            set
            {
                m_AlarmLevelHigh = value;
            }
        }

        float IDtvParameterRegions.WarningLevelLow
        {
            get
            {
                return m_WarningLevelLow;
            }
            set
            {
                m_WarningLevelLow = value;
            }
        }

        float IDtvParameterRegions.AlarmLevelLow
        {
            get
            {
                return m_AlarmLevelLow;
            }
            set
            {
                m_AlarmLevelLow = value;
            }
        }

        /// <summary>
        /// Flags combine by bitwise OR: HighWarningLevel | LowAlarmLevel is 1 + 8 = 9; the default
        /// of 0 marks no region active.
        /// </summary>
        DtvParameterRegions IDtvParameterRegions.ActiveRegions
        {
            get
            {
                return m_ActiveRegions;
            }
            set
            {
                m_ActiveRegions = value;
            }
        }

        #endregion

        private float m_WarningLevelHigh;
        private float m_AlarmLevelHigh;
        private float m_WarningLevelLow;
        private float m_AlarmLevelLow;
        private DtvParameterRegions m_ActiveRegions;

        #region ICloneable Members

        /// <summary>
        /// All fields are value types, so the copy is fully independent of the source.
        /// </summary>
        object ICloneable.Clone()
        {
            DtvParameterRegionsImpl impl = new DtvParameterRegionsImpl();
            impl.m_WarningLevelHigh = m_WarningLevelHigh;
            impl.m_AlarmLevelHigh = m_AlarmLevelHigh;
            impl.m_WarningLevelLow = m_WarningLevelLow;
            impl.m_AlarmLevelLow = m_AlarmLevelLow;
            impl.m_ActiveRegions = m_ActiveRegions;
            return impl;
        }

        #endregion
    }
}
