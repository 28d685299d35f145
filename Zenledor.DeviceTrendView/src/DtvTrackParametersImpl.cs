/*
 * Keeps the amplitude, phase and frequency parameter ids used for a trajectory and owns an
 * IDtvDispersionRadius created with the instance. The ids are plain uint fields defaulting to 0;
 * Clone copies them and deep-copies the dispersion radius so the two objects share no state.
 */
using System;
using System.Runtime.InteropServices;

namespace Zenledor.DeviceTrendView
{
    /// <summary>
    /// Контейнер данных, задающих формат отображения для траекторий.
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [Guid("349919B0-7133-4585-A067-CFCE38AC1A98")]
    sealed
        public class DtvTrackParametersImpl : IDtvTrackParameters, ICloneable
    {

        #region IDtvTrackParameters Members

        /// <summary>
        /// Ids are stored without checking that a parameter with that id exists.
        /// </summary>
        uint IDtvTrackParameters.AmplParameterId
        {
            get
            {
                return m_AmplParameterId;
            }
            set
            {
                m_AmplParameterId = value;
            }
        }

        uint IDtvTrackParameters.PhaseParameterId
        {
            get
            {
                return m_PhaseParameterId;
            }
            set
            {
                m_PhaseParameterId = value;
            }
        }

        uint IDtvTrackParameters.FreqParameterId
        {
            get
            {
                return m_FreqParameterId;
            }
            set
            {
                m_FreqParameterId = value;
            }
        }

        /// <summary>
        /// Read-only: callers set Value and Active on the returned object, which is this instance's
        /// own radius.
        /// </summary>
        IDtvDispersionRadius IDtvTrackParameters.DispersionRadius
        {
            get
            {
                return m_DispersionRadius;
            }
        }

        #endregion

        private uint m_AmplParameterId;
        private uint m_PhaseParameterId;
        private uint m_FreqParameterId;
        /// <summary>
        /// Initialized here so DispersionRadius is non-null on a freshly created instance.
        /// </summary>
        IDtvDispersionRadius m_DispersionRadius = new DtvDispersionRadiusImpl();

        #region ICloneable Members

        object ICloneable.Clone()
        {
            DtvTrackParametersImpl impl = new DtvTrackParametersImpl();
            impl.m_AmplParameterId = this.m_AmplParameterId;
            impl.m_PhaseParameterId = this.m_PhaseParameterId;
            impl.m_FreqParameterId = this.m_FreqParameterId;
            // Relies on the radius implementing ICloneable, as DtvDispersionRadiusImpl does.
            impl.m_DispersionRadius = (m_DispersionRadius as ICloneable).Clone() as IDtvDispersionRadius;
            return impl;
        }

        #endregion
    }
}
