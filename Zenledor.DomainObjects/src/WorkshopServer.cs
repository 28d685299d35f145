namespace Zenledor.DomainObjects
{
    // ------------------------------------------------------------------
    // DEFINES
    // ------------------------------------------------------------------
    using System;
    using System.ComponentModel;
    using System.Drawing.Design;
    using Zenledor.ASTDCommonInterfaces;
    using System.IO;
    // ------------------------------------------------------------------
    // CWorkshopServer
    // ------------------------------------------------------------------
    /// <summary>
    /// Defines the workshop server domain object
    /// Inherits from Description
    /// </summary>
    [Serializable]
    public class WorkshopServer : Description, ICloneable, IASTDStreamSerializer
    {
        // ----------------------------------------
        // VARIABLES
        // ----------------------------------------
        private string m_Address = "";

        // ----------------------------------------
        // FUNCTIONS
        // ----------------------------------------
        #region Properties
        /// <summary>
        /// Ip address of server
        /// </summary>
        public string Address
        {
            // Address starts as an empty string, not null. The value is stored as given, with no
            // format check.
            get {return m_Address;}
            set 
            {
                // The read-only check precedes the write; SetChanged runs only after the value is
                // stored.
                CheckReadOnly();
                m_Address = value;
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
            // The address text is passed to PropertyToXml as is, after the base Description
            // output.
            strXml += PropertyToXml("Address", m_Address);
            strXml += "</class>";

            return strXml;
        }

        /// <summary>
        /// Clone of the object.
        /// </summary>
        /// <returns>A new domain object</returns>
        public object Clone()
        {
            WorkshopServer NewServerProps = new WorkshopServer();

            // DescriptionClone copies the inherited fields first. The address is then set on the
            // field directly, bypassing CheckReadOnly and SetChanged on the copy.
            DescriptionClone(NewServerProps);

            NewServerProps.m_Address = m_Address;

            return NewServerProps;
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
