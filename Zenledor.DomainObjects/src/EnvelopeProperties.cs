/*
 * Holds envelope-spectrum settings on top of SignalProperties: a frequency band, sample count,
 * averaging settings, a nested EnvelopeSpectrumProperties and a list of PassBand filters. The
 * filter list stays sorted by each band's HighFrequency after every AddFilter and DeleteFilter.
 * Change tracking combines the base flag with the nested spectrum's flag, so an edit in either
 * shows in IsChanged. The stream holds the scalar fields, then the nested object written through
 * the serializer manager, then a count-prefixed list of (high, low) pairs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Zenledor.ASTDCommonInterfaces;
using System.IO;
namespace Zenledor.DomainObjects {
    /// <summary>
    /// Свойства спектра огибающей.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("C00FD314-D90B-4ae1-AF00-A72B14222E82")]
    [ComVisible(true)]
    [Serializable]
    public class EnvelopeProperties : SignalProperties {
        #region Поля
        /// <summary>
        /// Верхняя частота.
        /// </summary>
        private float m_HighFrequency = 0;
        /// <summary>
        /// Нижняя частота.
        /// </summary>
        private float m_LowFrequency = 0;
        /// <summary>
        /// Число выборок.
        /// </summary>
        private int m_Samples = 0;
        /// <summary>
        /// Тип усреднения.
        /// </summary>
        private AverageTypes m_AverageType = AverageTypes.AverageTypeLin;
        /// <summary>
		/// Синхронизация усреднения.
		/// </summary>
		private SyncTypes m_AverageSyncType = SyncTypes.SyncTypeNone;
        /// <summary>
        /// Число усреднений.
        /// </summary>
        private int m_AverageNumber = 0;
        /// <summary>
        /// Затухание при усреднении.
        /// </summary>
        private float m_AverageAttenuation = 0;
        /// <summary>
        /// The list reference is readonly. Clone, CopyDomainProperties and ReadFromStream refill it
        /// instead of replacing it. It is kept in ascending HighFrequency order.
        /// </summary>
        private readonly List<PassBand> m_FilterSettings = new List<PassBand>();
        /// <summary>
        /// Created together with the object. It can become null only when ReadFromStream gets back
        /// something that is not an EnvelopeSpectrumProperties, which is why the other members
        /// check it for null.
        /// </summary>
        private EnvelopeSpectrumProperties m_EnvelopeSpectrum = new EnvelopeSpectrumProperties();
        #endregion

        #region IsChanged
        public override void ResetChangeFlag()
        {
            // The nested spectrum is reset as well, so IsChanged reads false afterwards unless
            // something is edited again.
            base.ResetChangeFlag();

            if (m_EnvelopeSpectrum != null)
                m_EnvelopeSpectrum.ResetChangeFlag();
        }

        /// <summary>
		/// Проверка состояния изменения
		/// </summary>
		/// <value>true - изменялся, false - нет</value>
		public override bool IsChanged
		{
			get
			{
				if( base.IsChanged )
					return true;

                // Edits made directly on the object returned by EnvelopeSpectrum mark this object
                // as changed, even though SetChanged was never called here.
                if (m_EnvelopeSpectrum != null)
                    if (m_EnvelopeSpectrum.IsChanged)
                        return true;

				return false;
			}
		}
        #endregion

        #region Свойства
        public float HighFrequency {
            get {
                return m_HighFrequency;
            } set {
                CheckReadOnly();
                m_HighFrequency = value;
                SetChanged();
            }
        }

        public float LowFrequency {
            get {
                return m_LowFrequency;
            } set {
                CheckReadOnly();
                m_LowFrequency = value;
                SetChanged();
            }
        }

        public int Samples {
            get {
                return m_Samples;
            } set {
                CheckReadOnly();
                m_Samples = value;
                SetChanged();
            }
        }

        public AverageTypes AverageType {
            get {
                return m_AverageType;
            } set {
                CheckReadOnly();
                m_AverageType = value;
                SetChanged();
            }
        }
        /// <summary>
        /// Синхронизация усреднения.
        /// </summary>
        public SyncTypes AverageSyncType {
            get {
                return m_AverageSyncType;
            } set {
                CheckReadOnly();
                m_AverageSyncType = value;
                SetChanged();
            }
        }
        public int AverageNumber {
            get {
                return m_AverageNumber;
            } set {
                CheckReadOnly();
                m_AverageNumber = value;
                SetChanged();
            }
        }
        public float AverageAttenuation {
            get {
                return m_AverageAttenuation;
            } set {
                CheckReadOnly();
                m_AverageAttenuation = value;
                SetChanged();
            }
        }
        /// <summary>
        /// Свойства спектра.
        /// </summary>
        public EnvelopeSpectrumProperties EnvelopeSpectrum {
            // Returns the live nested object, not a copy. It has no setter, so it is replaced only
            // by Clone and ReadFromStream.
            get {
                return m_EnvelopeSpectrum;
            }
        }
        #endregion // Свойства
        #region Управление полосовыми фильтрами

        /// <summary>
        /// The caller's instance is stored, not a copy, so later edits to that PassBand change the
        /// list and are not re-sorted. Example: adding bands with high frequencies 500, 100 and 300
        /// leaves them ordered 100, 300, 500.
        /// </summary>
        public void AddFilter(PassBand philter) {
            CheckReadOnly();
            
            m_FilterSettings.Add(philter);
            m_FilterSettings.Sort(new PassBandComparer());
            SetChanged();
        }
        public void DeleteFilter(int index) {
            CheckReadOnly();
            // The index refers to the sorted position. An index outside 0..FiltersCount-1 throws
            // ArgumentOutOfRangeException before SetChanged runs.
            m_FilterSettings.RemoveAt(index);
            m_FilterSettings.Sort(new PassBandComparer());
            SetChanged();
        }
        public PassBand GetFilter(int Index) {
            // Returns a clone, so editing the result does not affect the stored band or the sort
            // order.
            return m_FilterSettings[Index].Clone() as PassBand;
        }
       
        public int FiltersCount {
            get {
                return m_FilterSettings.Count;
            }
        }
        private class PassBandComparer : IComparer<PassBand>
        {
            /// <summary>
            /// Orders by HighFrequency only. Bands with equal high frequencies compare equal
            /// whatever their low frequencies are, and List.Sort may leave them in either order.
            /// </summary>
            public int Compare(PassBand pb1, PassBand pb2)
            {
                if (pb1.HighFrequency < pb2.HighFrequency) return -1;
                if (pb1.HighFrequency > pb2.HighFrequency) return 1;
                return 0;
            }
        }
        #endregion

        #region ICloneable Members
        public override object Clone()
        {
            // The new instance already has its own default spectrum from the field initializer.
            // That default is replaced below only when this object's spectrum is not null.
            EnvelopeProperties target = new EnvelopeProperties();

            SignalClone(target);

            target.m_HighFrequency      = m_HighFrequency;
            target.m_LowFrequency       = m_LowFrequency;
            target.m_Samples            = m_Samples;
            target.m_AverageType        = m_AverageType;
            target.m_AverageSyncType    = m_AverageSyncType;
            target.m_AverageNumber      = m_AverageNumber;
            target.m_AverageAttenuation = m_AverageAttenuation;
            
            if(m_EnvelopeSpectrum != null)
                target.m_EnvelopeSpectrum = (EnvelopeSpectrumProperties)m_EnvelopeSpectrum.Clone();

            // Each band is cloned so that the two objects share no PassBand. The order carries
            // over, so the copy stays sorted without calling Sort.
            for (int i = 0, n = m_FilterSettings.Count; i < n; i++)
                target.m_FilterSettings.Add(m_FilterSettings[i].Clone() as PassBand);

            return target;
        }

        #endregion
        /// <summary>
        /// Копирует свойства одного домена в другой.
        /// </summary>
        /// <param name="srcObject">Домен из которого копируются свойства.</param>
        public override void CopyDomainProperties(object srcObject) {
            base.CopyDomainProperties(srcObject);

            // A source of another type throws InvalidCastException after the base copy has run.
            EnvelopeProperties endEP = (EnvelopeProperties)srcObject;

            m_HighFrequency = endEP.m_HighFrequency;
            m_LowFrequency = endEP.m_LowFrequency;
            m_Samples = endEP.m_Samples;
            m_AverageType = endEP.m_AverageType;
            m_AverageSyncType = endEP.m_AverageSyncType;
            m_AverageNumber = endEP.m_AverageNumber;
            m_AverageAttenuation = endEP.m_AverageAttenuation;
            // The spectrum is copied into the existing nested object in place. If either side is
            // null, this object keeps its current spectrum.
            if (endEP.m_EnvelopeSpectrum != null && m_EnvelopeSpectrum != null)
                m_EnvelopeSpectrum.CopyDomainProperties(endEP.m_EnvelopeSpectrum);
            // The list is refilled directly rather than through AddFilter, so no CheckReadOnly,
            // SetChanged or Sort runs here. The order comes from the source list, which is itself
            // kept sorted.
            m_FilterSettings.Clear();
            PassBand endPB;
            int filterCount = endEP.m_FilterSettings.Count;
            for (int i = 0; i < filterCount; i++)
            {
                endPB = endEP.m_FilterSettings[i].Clone() as PassBand;
                m_FilterSettings.Add(endPB);
            }

        }

        #region IStreamObject Members
        public override void ReadFromStream(IASTDDeSerializerManager mng, BinaryReader br)
        {
            base.ReadFromStream(mng, br);
            m_HighFrequency = br.ReadSingle();
            m_LowFrequency = br.ReadSingle();
            m_Samples = br.ReadInt32();
            m_AverageType = (AverageTypes)br.ReadInt32();
            m_AverageSyncType = (SyncTypes)br.ReadInt32();
            m_AverageNumber = br.ReadInt32();
            m_AverageAttenuation = br.ReadSingle();
            
            // The serializer manager reads the nested object. A result of another type becomes
            // null through the as-cast.
            object so = mng.ReadObjectFromStream(br, typeof(EnvelopeSpectrumProperties));
            m_EnvelopeSpectrum = so as EnvelopeSpectrumProperties;

            // Cleared first so that filters from before the read do not remain mixed with the
            // streamed ones.
            m_FilterSettings.Clear();
            int cnt = br.ReadInt32();

            for (int i = 0; i < cnt; i++)
            {
                PassBand filter = new PassBand();
                filter.HighFrequency = br.ReadSingle();
                filter.LowFrequency = br.ReadSingle();
                // Going through AddFilter means CheckReadOnly and SetChanged run, and the list is
                // re-sorted, once per streamed band. A read with cnt greater than zero therefore
                // leaves the object flagged as changed.
                AddFilter(filter);
            }
        }

        public override void WriteToStream(IASTDSerializerManager mng, BinaryWriter bw)
        {
            base.WriteToStream(mng, bw);
            bw.Write(m_HighFrequency);
            bw.Write(m_LowFrequency);
            bw.Write(m_Samples);
            bw.Write((Int32)m_AverageType);
            bw.Write((Int32)m_AverageSyncType);
            bw.Write(m_AverageNumber);
            bw.Write(m_AverageAttenuation);
            // The nested object is written between the scalar fields and the filter list, which is
            // the position ReadFromStream expects it in.
            mng.WriteObjectToStream(m_EnvelopeSpectrum, bw);

            // Count prefix followed by each band as high then low singles, 8 bytes per band. For
            // example, 2 filters add 4 + 16 bytes.
            bw.Write(m_FilterSettings.Count);

            for (int i = 0; i < m_FilterSettings.Count; i++)
            {
                bw.Write(m_FilterSettings[i].HighFrequency);
                bw.Write(m_FilterSettings[i].LowFrequency);
            }

        }
        #endregion
    }
}
