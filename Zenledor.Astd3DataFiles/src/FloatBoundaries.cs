/*
 * Holds a minimum and maximum float limit that can be locked against change. Each setter calls
 * CheckModify before storing, so once SetModifyFags(false) is called any write throws
 * NotSupportedException while reads still work. A new instance starts editable with both limits at
 * 0.
 */
using System;

namespace Zenledor.Astd3DataFiles
{
    //==========================================================================
    //-----------------------------------------------------------------
    internal sealed class FloatBoundaries : IFloatBoundaries
    {
        //-----------------------------------------------------------------
        float m_MinFloat = default(float);
        /// <summary>
        /// Both limits start at 0, and nothing here requires MinFloat to be at or below MaxFloat.
        /// </summary>
        float m_MaxFloat = default(float);

        //-----------------------------------------------------------------
        #region IFloatBoundaries Members

        //-----------------------------------------------------------------
        public float MinFloat
        {
            get
            {
                return m_MinFloat;
            }
            set
            {
                // Runs before the store, so a locked instance keeps its old value when the
                // exception is thrown.
                CheckModify();
                m_MinFloat = value;
            }
        }

        //-----------------------------------------------------------------
        public float MaxFloat
        {
            get
            {
                return m_MaxFloat;
            }
            set
            {
                CheckModify();
                m_MaxFloat = value;
            }
        }

        #endregion
        #region Internal functions
        //-----------------------------------------------------------------
        internal void SetModifyFags(bool fCanModify)
        {
            // Passing true unlocks the instance again; the flag can be toggled any number of
            // times.
            m_fCanModify = fCanModify;
        }

        //-----------------------------------------------------------------
        internal void CheckModify()
        {
            // The field defaults to true, so this throws only after SetModifyFags(false) has been
            // called.
            if (!m_fCanModify)
                throw new NotSupportedException();
        }
        #endregion

        #region Internal fields
        //-----------------------------------------------------------------
        bool m_fCanModify = true;
        #endregion
    }
}
