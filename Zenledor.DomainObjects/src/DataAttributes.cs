namespace Zenledor.DomainObjects
{
    using System;
    using Zenledor.ASTDCommonInterfaces;
    using System.IO;

    // ------------------------------------------------------------------
    // CDataAttributes
    // ------------------------------------------------------------------
    /// <summary>
    /// Defines the data attributes domain object
    /// </summary>
    [Serializable]
    public class DataAttributes : IASTDStreamSerializer
    {
        /// <summary>
        /// Both fields hold their type defaults until set.
        /// </summary>
        Guid m_DataId;
        DateTime m_DateTime;
        #region Attributes

        public Guid DataId
        {
            get { return m_DataId; }
            // This class does not derive from Description, so these setters make no read-only
            // check and set no change flag.
            set { m_DataId = value; }
        }

        public DateTime DateTime
        {
            get { return m_DateTime; }
            set { m_DateTime = value; }
        }

        #endregion

        #region IASTDStreamSerializer Members
        /// <summary>
        /// Read data from a Stream
        /// </summary>
        /// <param name="mng">Manager of the operation</param>
        /// <param name="br">the binary stream to read from</param>
        public void ReadFromStream(IASTDDeSerializerManager mng, BinaryReader br)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Write data to a Stream
        /// </summary>
        /// <param name="mng">Manager of the operation</param>
        /// <param name="bw">the binary stream to write to</param>
        public void WriteToStream(IASTDSerializerManager mng, BinaryWriter bw)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion
    }
}
