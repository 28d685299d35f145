namespace Zenledor.DomainObjects
{
    using System;
    using Zenledor.ASTDCommonInterfaces;
    using System.IO;

    /// <summary>
    /// A plain data holder. Setters store values directly, with no read-only check and no change
    /// flag.
    /// </summary>
    [Serializable]
    public class SynchroWaveData: ISynchroWaveData, IASTDStreamSerializer
    {
        private uint    m_Resolution;
        private uint[]  m_Values;

        #region Attributes
        public uint Resolution
        {
            get { return m_Resolution; }
            set { m_Resolution = value; }
        }

        public uint[] Values
        {
            get { return m_Values; }
            // The array is stored by reference, so later changes to the caller's array show
            // through Values.
            set { m_Values = value; }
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
