/*
 * A plain pair of high and low frequency with no validation, no read-only check and no change
 * tracking. Nothing here requires the low value to be at most the high one. Clone returns an
 * independent copy, which EnvelopeProperties uses so that its filter list shares no instance with
 * callers.
 */
using System;
using System.Runtime.InteropServices;

namespace Zenledor.DomainObjects {
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("C12891FD-0913-4710-88B8-AFE7B1FF4F00")]
    [ComVisible(true)]
    [Serializable]
    public class PassBand : ICloneable
    {
        /// <summary>
        /// Верхняя частота.
        /// </summary>
        private float m_HighFrequency = 0f;
        /// <summary>
        /// Нижняя частота.
        /// </summary>
        private float m_LowFrequency = 0f;
        /// <summary>
        /// Верхняя частота.
        /// </summary>
        public float HighFrequency
        {
            get
            {
                return m_HighFrequency;
            }
            set
            {
                m_HighFrequency = value;
            }
        }
        /// <summary>
        /// Нижняя частота.
        /// </summary>
        public float LowFrequency
        {
            get
            {
                return m_LowFrequency;
            }
            set
            {
                m_LowFrequency = value;
            }
        }
        /// <summary>
        /// Клонирует домен.
        /// </summary>
        /// <returns>Клонированный домен.</returns>
        public object Clone()
        {
            // Both fields are value types, so copying them gives a fully independent band.
            PassBand target = new PassBand();
            target.m_HighFrequency = m_HighFrequency;
            target.m_LowFrequency = m_LowFrequency;
            return target;
        }
    }
}
