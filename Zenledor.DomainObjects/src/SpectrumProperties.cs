/*
 * Holds the settings for a computed spectrum on top of ParameterProperties: frequency band, line
 * count, window type, overlap, and averaging type, sync and count. Every setter runs
 * CheckReadOnly, assigns the value without a range check and calls SetChanged. Clone,
 * CopyDomainProperties and the stream pair each run the base step first and then handle the eight
 * fields in one fixed order. That order is high, low, lines, window, overlap, averaging type, sync
 * and number, which adds 32 bytes after the base layout.
 */
using System;
using System.Runtime.InteropServices;
using Zenledor.ASTDCommonInterfaces;
using System.IO;

namespace Zenledor.DomainObjects {
    /// <summary>
    /// Класс свойств рассчитываемых спектров
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("B25BC809-55C9-4c78-A8CD-A5A361C83D5D")]
    [ComVisible(true)]
    [Serializable]
    public class SpectrumProperties : ParameterProperties
    {
        #region Variants

		/// <summary>
		/// Numeric settings start at zero, the window at WindowTypeRect, averaging at
		/// AverageTypeLin and the sync at SyncTypeNone.
		/// </summary>
		private float m_HighFrequency = 0f;
		private float m_LowFrequency = 0f;
		private int m_Lines = 0;
		private WindowTypes m_WindowType = WindowTypes.WindowTypeRect;
		private float m_OverlapValue = 0f;
		private AverageTypes m_AverageType = AverageTypes.AverageTypeLin;
		private SyncTypes m_AverageSyncType = SyncTypes.SyncTypeNone;
		private int m_AverageNumber = 0;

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
		#region Lines
		public int Lines
		{
			get
			{
				return m_Lines;
			}
			set
			{
				// No range check: zero or negative line counts are stored as given.
				CheckReadOnly();
				m_Lines = value;
				SetChanged();
			}
		}
		#endregion
		#region WindowType
		public WindowTypes WindowType
		{
			get
			{
				return m_WindowType;
			}
			set
			{
				CheckReadOnly();
				m_WindowType = value;
				SetChanged();
			}
		}
		#endregion
		#region OverlapValue
		public float OverlapValue
		{
			get
			{
				return m_OverlapValue;
			}
			set
			{
				// The overlap is kept as a raw float with no bounds check. Its scale is decided
				// wherever it is used.
				CheckReadOnly();
				m_OverlapValue = value;
				SetChanged();
			}
		}
		#endregion
		#region AverageType
		public AverageTypes AverageType
		{
			get
			{
				return m_AverageType;
			}
			set
			{
				CheckReadOnly();
				m_AverageType = value;
				SetChanged();
			}
		}
		#endregion
		#region AverageSyncType
		public SyncTypes AverageSyncType
		{
			get
			{
				return m_AverageSyncType;
			}
			set
			{
				CheckReadOnly();
				m_AverageSyncType = value;
				SetChanged();
			}
		}
		#endregion
		#region AverageNumber
		public int AverageNumber
		{
			get
			{
				return m_AverageNumber;
			}
			set
			{
				CheckReadOnly();
				m_AverageNumber = value;
				SetChanged();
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
			// Enum fields are written through ToString, which gives the constant's name, or the
			// plain number for an integer with no named constant.
			StringToReturn += base.ToString();

			StringToReturn += Description.PropertyToXml( "HighFrequency", m_HighFrequency.ToString() );
			StringToReturn += Description.PropertyToXml( "LowFrequency", m_LowFrequency.ToString() );
			StringToReturn += Description.PropertyToXml( "Lines", m_Lines.ToString() );
			StringToReturn += Description.PropertyToXml( "WindowType", m_WindowType.ToString() );
			StringToReturn += Description.PropertyToXml( "OverlapValue", m_OverlapValue.ToString() );
			StringToReturn += Description.PropertyToXml( "AverageType", m_AverageType.ToString() );
			StringToReturn += Description.PropertyToXml( "AverageSyncType", m_AverageSyncType.ToString() );
			StringToReturn += Description.PropertyToXml( "AverageNumber", m_AverageNumber.ToString() );

			StringToReturn += "</class>";

			return StringToReturn;
		}
		#endregion

		#region ICloneable Members
        public override	object	Clone()
		{
			SpectrumProperties	target = new SpectrumProperties();
			
			// ParameterClone copies the base parameter state into the new instance before the
			// eight fields are copied.
			ParameterClone( target );

			target.m_HighFrequency = m_HighFrequency;
			target.m_LowFrequency = m_LowFrequency;
			target.m_Lines = m_Lines;
			target.m_WindowType = m_WindowType;
			target.m_OverlapValue = m_OverlapValue;
			target.m_AverageType = m_AverageType;
			target.m_AverageSyncType = m_AverageSyncType;
			target.m_AverageNumber = m_AverageNumber;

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
            // A source of another type throws InvalidCastException after base.CopyDomainProperties
            // has already run.
            SpectrumProperties sPsrc = (SpectrumProperties)srcObject;

            this.m_HighFrequency = sPsrc.m_HighFrequency;
            this.m_LowFrequency = sPsrc.m_LowFrequency;
            this.m_Lines = sPsrc.m_Lines;
            this.m_WindowType = sPsrc.m_WindowType;
            this.m_OverlapValue = sPsrc.m_OverlapValue;
            this.m_AverageType = sPsrc.m_AverageType;
            this.m_AverageSyncType = sPsrc.m_AverageSyncType;
            this.m_AverageNumber = sPsrc.m_AverageNumber;
        }

        public override void ReadFromStream(IASTDDeSerializerManager mng, BinaryReader br)
        {
            base.ReadFromStream(mng, br);
            m_HighFrequency = br.ReadSingle();
            m_LowFrequency = br.ReadSingle();
            m_Lines = br.ReadInt32();
            // Integers are cast straight to the enums, so an unknown number read from the stream
            // is kept as-is.
            m_WindowType = (WindowTypes)br.ReadInt32();
            m_OverlapValue = br.ReadSingle();
            m_AverageType = (AverageTypes)br.ReadInt32();
            m_AverageSyncType = (SyncTypes)br.ReadInt32();
            m_AverageNumber = br.ReadInt32();
        }

        public override void WriteToStream(IASTDSerializerManager mng, BinaryWriter bw)
        {
            // The base layout comes first, then the eight fields in the order ReadFromStream reads
            // them. Inserting a field means changing both methods at the same position.
            base.WriteToStream(mng, bw);
            bw.Write(m_HighFrequency);
            bw.Write(m_LowFrequency);
            bw.Write(m_Lines);
            bw.Write((int)m_WindowType);
            bw.Write(m_OverlapValue);
            bw.Write((int)m_AverageType);
            bw.Write((int)m_AverageSyncType);
            bw.Write(m_AverageNumber);
        }
    }
}
