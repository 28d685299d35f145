/*
 * Carries a rolling bearing's catalogue data on top of the shared Description: three text fields,
 * eight float values and the number of rolling elements. Every setter runs CheckReadOnly before
 * changing its field and SetChanged after. ToString lists all twelve fields inside a class
 * element, and Clone copies base state and then each field one by one. The binary stream pair
 * writes and reads the base part followed by the twelve fields in one fixed order.
 */
using System;
using System.Runtime.InteropServices;
using Zenledor.ASTDCommonInterfaces;

namespace Zenledor.DomainObjects
{
    /// <summary>
    /// Представляет класс "Подшипник качения".
    /// </summary>
    [Serializable]
    [Guid("C915D7E1-4AD0-4d01-BD19-43B425E996BC")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class RollingBearingProperties : Description, ICloneable, IASTDStreamSerializer
    {
        #region Variables
        /// <summary>
        /// The text fields start as null, unlike the other domain classes that default strings to
        /// empty; WriteToStream turns null into an empty string.
        /// </summary>
        protected string m_AdditionalName;
        protected string m_BearingManufacturer;
        protected string m_BearingType;
        /// <summary>
        /// The floats and the integer default to zero until they are set or read from a stream, and
        /// no range or sign is checked on assignment.
        /// </summary>
        protected float m_BPFI;
        protected float m_BPFO;
        protected float m_BSF;
        protected float m_FTF;
        protected float m_InnerRingDiameter;
        protected float m_OuterRingDiameter;
        protected float m_ContactAngle;
        protected float m_RollingElementsDiameter;
        protected int m_RollingElementsNumber;
        #endregion

        #region Properties

        /// <summary>
        /// AdditionalName
        /// </summary>
        /// <value></value>
        public string AdditionalName
        {
            get { return m_AdditionalName; }
            set { CheckReadOnly(); m_AdditionalName = value; SetChanged(); }
        }

        /// <summary>
        /// BearingManufacturer
        /// </summary>
        /// <value></value>
        public string BearingManufacturer
        {
            get { return m_BearingManufacturer; }
            set { CheckReadOnly(); m_BearingManufacturer = value; SetChanged(); }
        }

        /// <summary>
        /// BearingType
        /// </summary>
        /// <value></value>
        public string BearingType
        {
            get { return m_BearingType; }
            set { CheckReadOnly(); m_BearingType = value; SetChanged(); }
        }

        /// <summary>
        /// BPFI
        /// </summary>
        /// <value></value>
        public float BPFI
        {
            get { return m_BPFI; }
            set { CheckReadOnly(); m_BPFI = value; SetChanged(); }
        }

        /// <summary>
        /// BPFO
        /// </summary>
        /// <value></value>
        public float BPFO
        {
            get { return m_BPFO; }
            set { CheckReadOnly(); m_BPFO = value; SetChanged(); }
        }
        
        /// <summary>
        /// BSF
        /// </summary>
        /// <value></value>
        public float BSF
        {
            get { return m_BSF; }
            set { CheckReadOnly(); m_BSF = value; SetChanged(); }
        }

        /// <summary>
        /// FTF
        /// </summary>
        /// <value></value>
        public float FTF
        {
            get { return m_FTF; }
            set { CheckReadOnly(); m_FTF = value; SetChanged(); }
        }

        /// <summary>
        /// InnerRingDiameter
        /// </summary>
        /// <value></value>
        public float InnerRingDiameter
        {
            get { return m_InnerRingDiameter; }
            set { CheckReadOnly(); m_InnerRingDiameter = value; SetChanged(); }
        }

        /// <summary>
        /// OuterRingDiameter
        /// </summary>
        /// <value></value>
        public float OuterRingDiameter
        {
            get { return m_OuterRingDiameter; }
            set { CheckReadOnly(); m_OuterRingDiameter = value; SetChanged(); }
        }

        /// <summary>
        /// ContactAngle
        /// </summary>
        /// <value></value>
        public float ContactAngle
        {
            get { return m_ContactAngle; }
            set { CheckReadOnly(); m_ContactAngle = value; SetChanged(); }
        }

        /// <summary>
        /// RollingElementsDiameter
        /// </summary>
        /// <value></value>
        public float RollingElementsDiameter
        {
            get { return m_RollingElementsDiameter; }
            set
            {
                // CheckReadOnly runs before the assignment, so the field changes only if it
                // returns normally, and SetChanged is reached only after the new value is stored.
                CheckReadOnly();
                m_RollingElementsDiameter = value;
                SetChanged();
            }
        }

        /// <summary>
        /// RollingElementsNumber
        /// </summary>
        /// <value></value>
        public int RollingElementsNumber
        {
            get { return m_RollingElementsNumber; }
            set { CheckReadOnly(); m_RollingElementsNumber = value; SetChanged(); }
        }
        #endregion

        public override string ToString()
        {
            // GetType() yields the runtime type, so a subclass that keeps this method writes its
            // own full name into the opening element.
            string Result = "<class name = \"" + GetType().FullName + "\">\n";
            Result += base.ToString();
            Result += Description.PropertyToXml("AdditionalName", m_AdditionalName);
            Result += Description.PropertyToXml("BearingManufacturer", m_BearingManufacturer);
            Result += Description.PropertyToXml("BearingType", m_BearingType);
            // float.ToString() uses the current culture, so the decimal separator in this text can
            // differ between machines, for example 0.5 or 0,5.
            Result += Description.PropertyToXml("BPFI", m_BPFI.ToString());
            Result += Description.PropertyToXml("BPFO", m_BPFO.ToString());
            Result += Description.PropertyToXml("BSF", m_BSF.ToString());
            Result += Description.PropertyToXml("FTF", m_FTF.ToString());
            Result += Description.PropertyToXml("InnerRingDiameter", m_InnerRingDiameter.ToString());
            Result += Description.PropertyToXml("OuterRingDiameter", m_OuterRingDiameter.ToString());
            Result += Description.PropertyToXml("ContactAngle", m_ContactAngle.ToString());
            Result += Description.PropertyToXml("RollingElementsDiameter", m_RollingElementsDiameter.ToString());
            Result += Description.PropertyToXml("RollingElementsNumber", m_RollingElementsNumber.ToString());
            Result += "</class>";
            return Result;
        }

        #region ICloneable Members

        public object Clone()
        {
            RollingBearingProperties NewObj = new RollingBearingProperties();
            // DescriptionClone fills the base part of the new object before the twelve field
            // copies. The three strings become shared references, and since strings are immutable,
            // a later set on one object does not touch the other.
            this.DescriptionClone(NewObj); 
            NewObj.m_AdditionalName = this.m_AdditionalName;
            NewObj.m_BearingManufacturer = this.m_BearingManufacturer;
            NewObj.m_BearingType = this.m_BearingType;
            NewObj.m_BPFI = this.m_BPFI;
            NewObj.m_BPFO = this.m_BPFO;
            NewObj.m_BSF = this.m_BSF;
            NewObj.m_FTF = this.m_FTF;
            NewObj.m_InnerRingDiameter = this.m_InnerRingDiameter;
            NewObj.m_OuterRingDiameter = this.m_OuterRingDiameter;
            NewObj.m_ContactAngle = this.m_ContactAngle;
            NewObj.m_RollingElementsDiameter = this.m_RollingElementsDiameter;
            NewObj.m_RollingElementsNumber = this.m_RollingElementsNumber;
            return NewObj;
        }

        #endregion
		
        #region IASTDStreamSerializer member
        public void ReadFromStream(IASTDDeSerializerManager mng, System.IO.BinaryReader br)
        {
            this.ForReadFromStream(br);

            // Reads must follow the exact order of WriteToStream: three length-prefixed strings,
            // eight four-byte floats, then a four-byte Int32. A null string written as empty comes
            // back as an empty string, so a round trip does not restore null.
            this.m_AdditionalName = br.ReadString();
            this.m_BearingManufacturer = br.ReadString();
            this.m_BearingType = br.ReadString();
            this.m_BPFI = br.ReadSingle();
            this.m_BPFO = br.ReadSingle();
            this.m_BSF = br.ReadSingle();
            this.m_FTF = br.ReadSingle();
            this.m_InnerRingDiameter = br.ReadSingle();
            this.m_OuterRingDiameter = br.ReadSingle();
            this.m_ContactAngle = br.ReadSingle();
            this.m_RollingElementsDiameter = br.ReadSingle();
            this.m_RollingElementsNumber = br.ReadInt32();
        }

        public void WriteToStream(IASTDSerializerManager mng, System.IO.BinaryWriter bw)
        {
            this.ForWriteToStream(bw);

            // BinaryWriter.Write(string) does not accept null, so null text is written as an empty
            // string. With all three strings empty, each takes one length byte, and the tail after
            // the base data is 3 + 8 × 4 + 4 = 39 bytes.
            bw.Write(this.m_AdditionalName ?? "");
            bw.Write(this.m_BearingManufacturer ?? "");
            bw.Write(this.m_BearingType ?? "");
            // Adding, removing or reordering a field here changes the binary layout.
            // ReadFromStream must change in step, or existing streams will be read into the wrong
            // fields.
            bw.Write(this.m_BPFI);
            bw.Write(this.m_BPFO);
            bw.Write(this.m_BSF);
            bw.Write(this.m_FTF);
            bw.Write(this.m_InnerRingDiameter);
            bw.Write(this.m_OuterRingDiameter);
            bw.Write(this.m_ContactAngle);
            bw.Write(this.m_RollingElementsDiameter);
            bw.Write(this.m_RollingElementsNumber);
        }
        #endregion
    }
}
