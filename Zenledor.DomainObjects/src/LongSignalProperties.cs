/*
 * Holds input-signal settings on top of SignalProperties: high and low frequency and a sample
 * count. It also exposes Dt, which is derived from the high frequency and is never stored, cloned
 * or streamed. Setters follow the CheckReadOnly, assign, SetChanged pattern with no range checks.
 * Clone, copy and stream each call the base step first and then handle the three fields in the
 * order high, low, samples.
 */
using System;
using System.Runtime.InteropServices;
using Zenledor.ASTDCommonInterfaces;
using System.IO;

namespace Zenledor.DomainObjects {
    /// <summary>
	/// Класс свойств входного сигнала
	/// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [Guid("AE7471D1-EA7C-412e-8CCD-782F0CB92F7B")]
    [Serializable]
    public class LongSignalProperties : SignalProperties
    {
        #region Variants

		private float m_HighFrequency = 0f;
		private float m_LowFrequency = 0f;
		private int m_Samples = 0;

		#endregion

		#region IsChanged

		/// <summary>
		/// Проверка состояния изменения
		/// </summary>
		/// <value>true - изменялся, false - нет</value>
		public override bool IsChanged
		{
			get
			{
				// No change state is kept here, so the result is the base flag alone.
				if( base.IsChanged )
					return true;

				return false;
			}
		}
		#endregion

		#region Properties

		#region HighFrequency
		public float HighFrequency
		{
			get
			{
				return m_HighFrequency;
			}
			set
			{
				CheckReadOnly();
				m_HighFrequency = value;
				SetChanged();
			}
		}
		#endregion
		#region LowFrequency
		public float LowFrequency
		{
			get
			{
				return m_LowFrequency;
			}
			set
			{
				CheckReadOnly();
				m_LowFrequency = value;
				SetChanged();
			}
		}
		#endregion
		#region Samples
		public int Samples
		{
			get
			{
				return m_Samples;
			}
			set
			{
				CheckReadOnly();
				m_Samples = value;
				SetChanged();
			}
		}
        #endregion

		#region Dt
		/// <summary>
		/// Период дискретизации
        /// </summary>
        public float Dt {
            get {
                // Guards the zero case, which would otherwise divide by zero and yield infinity.
                // With no high frequency set, Dt reads 0.
                if (m_HighFrequency == 0f) return 0f;
                // Computed in double and then narrowed to float. Example: HighFrequency = 1000
                // gives 1 / 2560 = 0.000390625. A negative high frequency gives a negative Dt.
                return (float)(1d / (2.56d * (double)m_HighFrequency));
            }
        }
        #endregion
		#endregion

		#region ToString
		/// <summary>
		/// Получить строковый дескриптор объекта
		/// </summary>
		/// <returns>строковый дескриптор объекта</returns>
		public override string ToString()
		{
			string	StringToReturn;

			StringToReturn = "<class name = \"" + GetType().FullName + "\">\n";
			StringToReturn += base.ToString();

            StringToReturn += Description.PropertyToXml("HighFrequency", m_HighFrequency.ToString());
            StringToReturn += Description.PropertyToXml("LowFrequency", m_LowFrequency.ToString());
            StringToReturn += Description.PropertyToXml("Samples", m_Samples.ToString());

			StringToReturn += "</class>";

			return StringToReturn;
		}
		#endregion

		#region ICloneable Members
        override public object Clone() {
            LongSignalProperties	target = new LongSignalProperties();
            
            SignalClone(target);
            
            target.m_HighFrequency = m_HighFrequency;
		    target.m_LowFrequency = m_LowFrequency;
		    target.m_Samples = m_Samples;
		    
            return target;
        }
        #endregion

        /// <summary>
        /// Копирует свойства одного домена в другой.
        /// </summary>
        /// <param name="srcObject">Домен из которого копируются свойства.</param>
        public override void CopyDomainProperties(object srcObject)
        {
            base.CopyDomainProperties(srcObject);
            // A source of another type throws InvalidCastException after the base copy has run.
            LongSignalProperties sLLsrc = (LongSignalProperties) srcObject;
            this.m_HighFrequency = sLLsrc.m_HighFrequency;
            this.m_LowFrequency = sLLsrc.m_LowFrequency;
            this.m_Samples = sLLsrc.m_Samples;
        }

        public override void ReadFromStream(IASTDDeSerializerManager mng, BinaryReader br)
        {
            base.ReadFromStream(mng, br);
            // Order is high and low as singles, then samples as Int32, matching WriteToStream.
            m_HighFrequency = br.ReadSingle();
            m_LowFrequency = br.ReadSingle();
            m_Samples = br.ReadInt32();
        }

        public override void WriteToStream(IASTDSerializerManager mng, BinaryWriter bw)
        {
            base.WriteToStream(mng, bw);
            bw.Write(m_HighFrequency);
            bw.Write(m_LowFrequency);
            bw.Write(m_Samples);
        }
    }
}
