/*
 * Holds a slide bearing's clearance, two reference values and one boolean flag on top of the
 * shared Description data. Each setter runs CheckReadOnly before the change and SetChanged after
 * it. ToString, Clone and the binary stream pair each handle the base part first through the
 * Description helpers and then these four fields in one fixed order.
 */
using System;
using System.Runtime.InteropServices;
using Zenledor.ASTDCommonInterfaces;

namespace Zenledor.DomainObjects
{
    /// <summary>
    /// Представляет класс "Подшипник скольжения".
    /// </summary>
    [Serializable]
    [Guid("CBBE5C4A-43B5-496d-A4C3-29EEF4CD8D5C")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class SlideBearingProperties : Description, ICloneable, IASTDStreamSerializer
    {
        #region Variables
        protected float m_Clearance;
        protected float m_TrnsRefValue1;
        protected float m_TrnsRefValue2;
        /// <summary>
        /// Private while the three floats are protected, so subclasses can reach this flag only
        /// through its property, which applies the read-only check and change mark on every set.
        /// </summary>
        private bool m_TheNearerShaftTheGreaterTrnsValue;
        #endregion

        #region Properties

        /// <summary>
        /// Clearance
        /// </summary>
        /// <value></value>
        public float Clearance
        {
            get { return m_Clearance; }
            set { CheckReadOnly(); m_Clearance = value; SetChanged(); }
        }

        /// <summary>
        /// TrnsRefValue1
        /// </summary>
        /// <value></value>
        public float TrnsRefValue1
        {
            get { return m_TrnsRefValue1; }
            set { CheckReadOnly(); m_TrnsRefValue1 = value; SetChanged(); }
        }

        /// <summary>
        /// TrnsRefValue2
        /// </summary>
        /// <value></value>
        public float TrnsRefValue2
        {
            get { return m_TrnsRefValue2; }
            set { CheckReadOnly(); m_TrnsRefValue2 = value; SetChanged(); }
        }

        public bool TheNearerShaftTheGreaterTrnsValue
        {
            get { return m_TheNearerShaftTheGreaterTrnsValue; }
            set { CheckReadOnly(); m_TheNearerShaftTheGreaterTrnsValue = value; SetChanged(); }
        }
        #endregion

        public override string ToString()
        {
            string Result = "<class name = \"" + GetType().FullName + "\">\n";
            Result += base.ToString();
            Result += Description.PropertyToXml("Clearance", m_Clearance.ToString());
            Result += Description.PropertyToXml("TrnsRefValue1", m_TrnsRefValue1.ToString());
            Result += Description.PropertyToXml("TrnsRefValue2", m_TrnsRefValue2.ToString());
            // bool.ToString() gives True or False, while the floats above follow the current
            // culture's decimal separator.
            Result += Description.PropertyToXml("TheNearerShaftTheGreaterTrnsValue", 
                m_TheNearerShaftTheGreaterTrnsValue.ToString());
            Result += "</class>";
            return Result;
        }

        #region ICloneable Members

        public object Clone()
        {
            SlideBearingProperties NewObj = new SlideBearingProperties();
            this.DescriptionClone(NewObj); 
            NewObj.m_Clearance = this.m_Clearance;
            NewObj.m_TrnsRefValue1 = this.m_TrnsRefValue1;
            NewObj.m_TrnsRefValue2 = this.m_TrnsRefValue2;
            // All four fields are value types, so the clone holds independent copies.
            NewObj.m_TheNearerShaftTheGreaterTrnsValue = this.m_TheNearerShaftTheGreaterTrnsValue;

            return NewObj;
        }

        #endregion

        #region IASTDStreamSerializer Members

        public void ReadFromStream(IASTDDeSerializerManager mng, System.IO.BinaryReader br)
        {
            this.ForReadFromStream(br);

            // Reads mirror WriteToStream: three four-byte floats, then ReadBoolean consuming one
            // byte, 13 bytes after the base data. Changing the order on one side only would shift
            // every later value.
            this.m_Clearance = br.ReadSingle();
            this.m_TrnsRefValue1 = br.ReadSingle();
            this.m_TrnsRefValue2 = br.ReadSingle();
            this.m_TheNearerShaftTheGreaterTrnsValue = br.ReadBoolean();
        }

        public void WriteToStream(IASTDSerializerManager mng, System.IO.BinaryWriter bw)
        {
            this.ForWriteToStream(bw);

            bw.Write(this.m_Clearance);
            bw.Write(this.m_TrnsRefValue1);
            bw.Write(this.m_TrnsRefValue2);
            // BinaryWriter writes a bool as a single byte, 1 for true and 0 for false, matching
            // the one byte ReadBoolean consumes.
            bw.Write(this.m_TheNearerShaftTheGreaterTrnsValue);
        }
        #endregion
    }
}
