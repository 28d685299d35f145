namespace Zenledor.DomainObjects
{
    using System;
    using Zenledor.ASTDCommonInterfaces;
    using TagConversionUtilsLib;
    using System.IO;

    /// <summary>
    /// Wave Data DO
    /// Implements IWaveData
    /// </summary>
    [Serializable]
    public class WaveData : IWaveData, IASTDStreamSerializer
    {
        /// <summary>
        /// Only one of m_AsWord and m_AsFloat is held at a time, because each setter clears the
        /// other.
        /// </summary>
        private UInt16[]    m_AsWord;
        private float[]     m_AsFloat;
        private float       m_A;
        private float       m_B;

        /// <summary>
        ///  Make the data as float by using the conversion factors
        /// </summary>
        private float[] MakeAsFloat()
        {
            // With no raw words, the derived float view is null.
            if (m_AsWord == null)
                return null;
            
            float[] values = new float[m_AsWord.Length];
            for(int i = 0; i < m_AsWord.Length; i++)
            {
                // Linear scaling: with A = 0.5 and B = -10, a word of 100 becomes 40.
                values[i] = (m_A*m_AsWord[i]) + m_B;
        }

            return values;

        }

        #region Attributes
        public ushort[] AsWord
        {
            get { return m_AsWord; }
            set 
            { 
                m_AsWord = value;
                // Clearing the float array makes AsFloat derive its values from the new words on
                // the next read.
                m_AsFloat = null;
            }
        }

        public float[] AsFloat
        {
            get 
            { 
                // Derived values are not cached. Each read allocates a new array and uses the
                // current A and B.
                if (m_AsFloat == null)
                    return MakeAsFloat();
                else
                    return m_AsFloat;                            
            }
            set 
            { 
                m_AsFloat = value;
                // After this, AsWord returns null, and A and B no longer affect AsFloat.
                m_AsWord = null;
            }
        }

        public float A
        {
            get { return m_A; }
            set { m_A = value; }
        }

        public float B
        {
            get { return m_B; }
            set { m_B = value; }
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
