/*
 * Holds a signal's frequency band (high and low) and sync type on top of SignalProperties. Each
 * setter calls CheckReadOnly before storing and SetChanged after, so edits go through the base
 * class's read-only check and change flag. Clone, CopyDomainProperties, ReadFromStream and
 * WriteToStream each run the base-class step first and then handle the three own fields. The
 * stream order is fixed: high frequency and low frequency as singles, then the sync type as an
 * Int32. The read and write sides must stay in step.
 */
using System;
using System.Runtime.InteropServices;
using Zenledor.ASTDCommonInterfaces;
using System.IO;

namespace Zenledor.DomainObjects
{
	[Guid("8BD4D826-E26A-4354-BB18-904253BF2E26")]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[ComVisible(true)]
    [Serializable]
	public class APFSignalProperties : SignalProperties
	{
		#region Variants

        /// <summary>
        /// Both frequencies start at zero and the sync type starts at SyncTypeNone until a setter,
        /// a copy or a stream read replaces them.
        /// </summary>
        private float m_HighFrequency = 0f;
        private float m_LowFrequency = 0f;
        private SyncTypes m_SyncType = SyncTypes.SyncTypeNone;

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
				// The class keeps no change state of its own, so the result is exactly the base
				// flag that SetChanged raises.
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
				// CheckReadOnly runs before the assignment, so whatever it does to block edits
				// takes effect before the field changes.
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
		#region SyncType
		public SyncTypes SyncType
		{
			get
			{
				return m_SyncType;
			}
			set
			{
				CheckReadOnly();
				m_SyncType = value;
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

			// Builds an XML-like fragment: the base class's description is nested inside this
			// class's element, followed by one entry per own field.
			StringToReturn = "<class name = \"" + GetType().FullName + "\">\n";
			StringToReturn += base.ToString();

			StringToReturn += Description.PropertyToXml( "HighFrequency", m_HighFrequency.ToString() );
			StringToReturn += Description.PropertyToXml( "LowFrequency", m_LowFrequency.ToString() );
			// The label is written as "Sync Type", with a space, so it does not match the property
			// name SyncType.
			StringToReturn += Description.PropertyToXml( "Sync Type", m_SyncType.ToString() );

			StringToReturn += "</class>";

			return StringToReturn;
		}
		#endregion

		#region ICloneable Members
		override public object Clone()
		{
			APFSignalProperties	target = new APFSignalProperties();

			// SignalClone copies the base-class state into the new instance before the three own
			// fields are copied directly.
			SignalClone( target );

			target.m_HighFrequency = m_HighFrequency;
			target.m_LowFrequency = m_LowFrequency;
			target.m_SyncType = m_SyncType;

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
            // The base copy has already run when this cast executes, so a source of another type
            // throws InvalidCastException after the base fields were overwritten.
            APFSignalProperties sSsrc = (APFSignalProperties)srcObject;
            this.m_HighFrequency = sSsrc.m_HighFrequency;
            this.m_LowFrequency = sSsrc.m_LowFrequency;
            this.m_SyncType = sSsrc.m_SyncType;
        }

        public override void ReadFromStream(IASTDDeSerializerManager mng, BinaryReader br)
        {
            base.ReadFromStream(mng, br);
            // Must read in the same order WriteToStream writes: high, low, then sync type.
            m_HighFrequency = br.ReadSingle();
            m_LowFrequency = br.ReadSingle();
            m_SyncType = (SyncTypes)br.ReadInt32();
        }

        public override void WriteToStream(IASTDSerializerManager mng, BinaryWriter bw)
        {
            base.WriteToStream(mng, bw);
            bw.Write(m_HighFrequency);
            bw.Write(m_LowFrequency);
            // The enum goes to the stream as its Int32 value and is cast back unchecked on read.
            bw.Write((int)m_SyncType);
        }
	}
}
