/*
 * Keeps a gearing's teeth count on top of the shared Description data, behind a setter that runs
 * CheckReadOnly before assigning and SetChanged after. ToString, Clone and the binary stream pair
 * each handle the base part first through the Description helpers and then the single teeth field.
 * In the stream that field is one four-byte Int32 following the base data.
 */
using System;
using System.Runtime.InteropServices;
using Zenledor.ASTDCommonInterfaces;

namespace Zenledor.DomainObjects
{
    /// <summary>
    /// Представляет класс "Свойства зацепления". 
    /// </summary>
    [Serializable]
    [Guid("E157031B-CAD0-4ba7-8FAE-778A28C68A3A")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class GearingProperties : Description, ICloneable, IASTDStreamSerializer
    {
        #region Variables
        /// <summary>
        /// Protected, so subclasses can assign it directly without going through CheckReadOnly and
        /// SetChanged.
        /// </summary>
        protected int m_TeethNumber;
        #endregion

        #region Properties

        /// <summary>
        /// Teeth Number
        /// </summary>
        /// <value></value>
        public int TeethNumber
        {
            get { return m_TeethNumber; }
            set { CheckReadOnly(); m_TeethNumber = value; SetChanged(); }
        }
        #endregion

        public override string ToString()
        {
            string Result = "<class name = \"" + GetType().FullName + "\">\n";
            Result += base.ToString();
            Result += Description.PropertyToXml("TeethNumber", m_TeethNumber.ToString());
            Result += "</class>";
            return Result;
        }

        #region ICloneable Members

        public object Clone()
        {
            GearingProperties NewObj = new GearingProperties();
            this.DescriptionClone(NewObj); 
            NewObj.m_TeethNumber = this.m_TeethNumber;

            return NewObj;
        }

        #endregion
		
        #region IASTDStreamSerializer member
        public void ReadFromStream(IASTDDeSerializerManager mng, System.IO.BinaryReader br)
        {
            this.ForReadFromStream(br);

            // Must mirror WriteToStream: base data first, then this Int32.
            this.m_TeethNumber = br.ReadInt32();
        }

        public void WriteToStream(IASTDSerializerManager mng, System.IO.BinaryWriter bw)
        {
            this.ForWriteToStream(bw);

            bw.Write(this.m_TeethNumber);
        }
        #endregion
    }
}
