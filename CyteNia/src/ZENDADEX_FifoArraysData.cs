using System;
using System.Collections.Generic;
using System.IO;

namespace ZENDADEX_FifoArraysData
{
    /// <summary>
    /// FIFO store of value rows kept in a stream: at most maxRows rows, each of at most maxRowLength
    /// values of a primitive type. The header (signature, bounds, head, count) and the rows live in
    /// the stream, so a stream left by an earlier run is resumed; one whose header does not match
    /// these bounds is reset to an empty store.
    /// </summary>
    public class ZENDADEX_FifoArraysData<T> where T : struct
    {
        const int Signature = 0x4F464946; // "FIFO"
        const int HeaderSize = 6 * sizeof(int);

        readonly int m_MaxRows;
        readonly int m_MaxRowLength;
        readonly int m_ElemSize;
        readonly Stream m_Stream;
        readonly BinaryReader m_Reader;
        readonly BinaryWriter m_Writer;
        int m_Head;
        int m_Count;

        public ZENDADEX_FifoArraysData(int maxRows, int maxRowLength, Stream stream)
        {
            m_MaxRows = maxRows;
            m_MaxRowLength = maxRowLength;
            m_ElemSize = Buffer.ByteLength(new T[1]);
            m_Stream = stream;
            m_Reader = new BinaryReader(stream, System.Text.Encoding.UTF8, true);
            m_Writer = new BinaryWriter(stream, System.Text.Encoding.UTF8, true);

            long size = SlotOffset(m_MaxRows);
            if (m_Stream.Length != size || !ReadHeader())
            {
                m_Head = 0;
                m_Count = 0;
                m_Stream.SetLength(size);
                WriteHeader();
            }
        }

        /// <summary>Appends a row at the back; false (store unchanged) when the store is full or the row too long.</summary>
        public bool Add(List<T> row)
        {
            if (m_Count == m_MaxRows || row.Count > m_MaxRowLength)
                return false;

            byte[] slot = new byte[m_MaxRowLength * m_ElemSize];
            Buffer.BlockCopy(row.ToArray(), 0, slot, 0, row.Count * m_ElemSize);
            m_Stream.Position = SlotOffset((m_Head + m_Count) % m_MaxRows);
            m_Writer.Write(row.Count);
            m_Writer.Write(slot);
            m_Count++;
            WriteHeader();
            return true;
        }

        /// <summary>Removes and returns the oldest row; null when the store is empty.</summary>
        public List<T> GetFirstElem()
        {
            if (m_Count == 0)
                return null;

            m_Stream.Position = SlotOffset(m_Head);
            T[] row = new T[m_Reader.ReadInt32()];
            Buffer.BlockCopy(m_Reader.ReadBytes(row.Length * m_ElemSize), 0, row, 0, row.Length * m_ElemSize);
            m_Head = (m_Head + 1) % m_MaxRows;
            m_Count--;
            WriteHeader();
            return new List<T>(row);
        }

        long SlotOffset(int slot)
        {
            return HeaderSize + (long)slot * (sizeof(int) + m_MaxRowLength * m_ElemSize);
        }

        bool ReadHeader()
        {
            m_Stream.Position = 0;
            if (m_Reader.ReadInt32() != Signature || m_Reader.ReadInt32() != m_MaxRows
                || m_Reader.ReadInt32() != m_MaxRowLength || m_Reader.ReadInt32() != m_ElemSize)
                return false;
            m_Head = m_Reader.ReadInt32();
            m_Count = m_Reader.ReadInt32();
            return m_Head >= 0 && m_Head < m_MaxRows && m_Count >= 0 && m_Count <= m_MaxRows;
        }

        void WriteHeader()
        {
            m_Stream.Position = 0;
            m_Writer.Write(Signature);
            m_Writer.Write(m_MaxRows);
            m_Writer.Write(m_MaxRowLength);
            m_Writer.Write(m_ElemSize);
            m_Writer.Write(m_Head);
            m_Writer.Write(m_Count);
            m_Writer.Flush();
        }
    }
}
