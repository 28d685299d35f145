/*
 * Holds a float Value and a bool Active flag for IDtvDispersionRadius as plain fields with no
 * range checks, and Clone copies both into a new instance.
 */
using System;
using System.Runtime.InteropServices;

namespace Zenledor.DeviceTrendView
{
    /// <summary>
    /// Полоса отображения для хвостов траекторий.
    /// </summary>
    [Serializable]
    [Guid("74E94657-62B1-43bc-BD64-7B4914CB0994")]
    [ComVisible(true)]
    sealed
        public class DtvDispersionRadiusImpl : IDtvDispersionRadius, ICloneable
    {

        #region IDtvDispersionRadius Members

        float IDtvDispersionRadius.Value
        {
            get
            {
                return m_Value;
            }
            set
            {
                m_Value = value;
            }
        }

        bool IDtvDispersionRadius.Active
        {
            get
            {
                return m_Active;
            }
            set
            {
                m_Active = value;
            }
        }

        #endregion

        /// <summary>
        /// Defaults to 0 and false until set.
        /// </summary>
        private float m_Value;
        private bool m_Active;

        #region ICloneable Members

        /// <summary>
        /// Both fields are value types, so the clone shares no state with the source and later
        /// edits to either stay separate.
        /// </summary>
        object ICloneable.Clone()
        {
            DtvDispersionRadiusImpl impl = new DtvDispersionRadiusImpl();
            impl.m_Value = m_Value;
            impl.m_Active = m_Active;
            return impl;
        }

        #endregion
    }
}
