/*
 * Holds a channel's direction, synchronization number and angle on top of the shared Description
 * data. Each setter runs CheckReadOnly before changing its field and SetChanged after. ToString
 * nests the base XML inside a class element. Clone copies base state through DescriptionClone and
 * then the three fields. The binary stream pair handles the base part first and then Direction,
 * SyncroId and Angle as Int32 values in that fixed order.
 */
using System;
using Zenledor.ASTDCommonInterfaces;
using System.Runtime.InteropServices;
using Zenledor.TagConversionUtilsLib;

namespace Zenledor.DomainObjects
{
    /// <summary>
    /// Представляет класс "Свойства тракта".
    /// </summary>
    [Serializable]
    [Guid("666146A5-01A3-42A1-BFCD-5CA869C7287C")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class ChannelProperties : Description, ICloneable, IASTDStreamSerializer
    {
        private int m_SyncroId = -1;
        /// <summary>
        /// Direction is kept as a raw int rather than the enum, so a value read from a stream lands
        /// here unchanged and is mapped through EnumerationConverter only when the Direction getter
        /// runs.
        /// </summary>
        private int m_Direction = 12;
        private int m_Angle;

        /// <summary>
        /// Угол.
        /// </summary>
        /// <value></value>
        public int Angle
        {
            get { return m_Angle; }
            set { CheckReadOnly(); m_Angle = value; SetChanged(); }
        }

        /// <summary>
        /// Направление.
        /// </summary>
        /// <value></value>
        public DirectionTypes Direction
        {
            get { return (DirectionTypes)EnumerationConverter.ConvertToEnumValue(typeof(DirectionTypes), m_Direction); }
            set { CheckReadOnly(); m_Direction = (int)value; SetChanged(); }
        }

        /// <summary>
        /// Номер для синхронизации.
        /// </summary>
        /// <value></value>
        public int SyncroId
        {
            get { return m_SyncroId; }
            set { CheckReadOnly(); m_SyncroId = value; SetChanged(); }
        }

        public override string ToString()
        {
            string Result = "<class name = \"" + GetType().FullName + "\">\n";
            Result += base.ToString();
            Result += Description.PropertyToXml("Direction", m_Direction.ToString());
            Result += Description.PropertyToXml("SyncroId", m_SyncroId.ToString());
            Result += "</class>";
            return Result;
        }

        #region ICloneable Members

        public object Clone()
        {
            ChannelProperties NewObj = new ChannelProperties();
            this.DescriptionClone(NewObj);
            NewObj.m_Direction = this.m_Direction;
            NewObj.m_SyncroId = this.m_SyncroId;
            NewObj.m_Angle = this.m_Angle;

            return NewObj;
        }

        #endregion

        #region IASTDStreamSerializer Members

        public void ReadFromStream(IASTDDeSerializerManager mng, System.IO.BinaryReader br)
        {
            this.ForReadFromStream(br);

            // These three reads must stay in the same order as the writes in WriteToStream. Each
            // ReadInt32 consumes four bytes, so this class adds twelve bytes after the base part,
            // and reordering either side would silently swap values.
            this.m_Direction = br.ReadInt32();
            this.m_SyncroId = br.ReadInt32();
			this.m_Angle = br.ReadInt32();
        }

        public void WriteToStream(IASTDSerializerManager mng, System.IO.BinaryWriter bw)
        {
            this.ForWriteToStream(bw);

            bw.Write(this.m_Direction);
            bw.Write(this.m_SyncroId);
			bw.Write(this.m_Angle);
        }
		#endregion
	}
}
