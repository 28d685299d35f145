namespace Zenledor.DomainObjects
{
    using System;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Runtime.InteropServices;
    using Zenledor.ASTDCommonInterfaces;
    using System.IO;
    // ------------------------------------------------------------------
    // CRotationProperties 
    // ------------------------------------------------------------------
    /// <summary>
    /// Definse the Rotation Properties domain object
    /// Inherits from Description
    /// </summary>
    [Serializable]
    [Guid("9FC3E4F1-0273-4d03-B478-C9557D153ABE")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class RotationProperties : Description, ICloneable, IASTDStreamSerializer
    {
        // ----------------------------------------
        // VARIABLES
        // ----------------------------------------
        private int m_Number = 1;

        // ----------------------------------------
        // FUNCTIONS
        // ----------------------------------------
        #region Properties
        /// <summary>
        /// Rotation number
        /// </summary>
        public int Number
        {
            get {return m_Number;}
            set
            {
                // The rotation number starts at 1, not 0. The read-only check comes before the
                // write, so a locked object is left unchanged, and SetChanged follows it.
                CheckReadOnly();
                m_Number = value;
                SetChanged();
            }
        }
        #endregion

        #region Functions
        /// <summary>
        /// To string
        /// Creates the object description as an xml
        /// </summary>
        /// <returns>Description as an xml</returns>
        public override string ToString()
        {
            string strXml =  "<class name = \"" + GetType().FullName + "\">\n";
            strXml += base.ToString();
            // Number is written as a plain integer after the base Description output, inside this
            // class element.
            strXml += PropertyToXml("Number", m_Number.ToString());
            strXml += "</class>";

            return strXml;
        }

        /// <summary>
        /// Clone of the object.
        /// </summary>
        /// <returns>A new domain object</returns>
        public object Clone()
        {
            // Description fields are copied through DescriptionClone. The number is then set on
            // the field directly, which skips CheckReadOnly and SetChanged on the new object.
            RotationProperties RotationPropsClone = new RotationProperties();

            DescriptionClone(RotationPropsClone);

            RotationPropsClone.m_Number = m_Number;

            return RotationPropsClone;
        }
        /// <summary>
        /// Read data from a Stream
        /// </summary>
        /// <param name="mng">Manager of the operation</param>
        /// <param name="br">the binary stream to read from</param>
        public void ReadFromStream(IASTDDeSerializerManager mng, BinaryReader br)
        {
            throw new Exception ("The method or operation is not implemented.");
        }

        /// <summary>
        /// Write data to a Stream
        /// </summary>
        /// <param name="mng">Manager of the operation</param>
        /// <param name="bw">the binary stream to write to</param>
        public void WriteToStream(IASTDSerializerManager mng, BinaryWriter bw)
        {
            throw new Exception ("The method or operation is not implemented.");
        }
        #endregion
    }
}
