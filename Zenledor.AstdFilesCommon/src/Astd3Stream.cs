/*
 * Base for the typed ASTD v3 reads and writes. Each value becomes a fixed number of bytes passed
 * to ReadBytes or WriteBytes, which derived classes map to a file's data area or a memory buffer.
 * Strings use the code page fixed at construction. No type tags are stored, so a value must be
 * read back with the method matching the one that wrote it.
 */
using System;
using System.Text;

namespace Zenledor.AstdFilesCommon
{
    /// <summary>
    /// Little-endian binary reads and writes of the ASTD v3 files. Strings are encoded with the
    /// code page given to the stream and stored as an int32 byte count (-1 for null) and the bytes.
    /// </summary>
    public abstract class Astd3Stream
    {
        private readonly Encoding m_Encoding;

        protected Astd3Stream(uint codePage)
        {
            m_Encoding = Encoding.GetEncoding((int)codePage);
        }

        protected abstract byte[] ReadBytes(uint count);
        protected abstract void WriteBytes(byte[] data);

        public byte ReadByte() { return ReadBytes(1)[0]; }
        public short ReadInt16() { return BitConverter.ToInt16(ReadBytes(2), 0); }
        public ushort ReadUInt16() { return BitConverter.ToUInt16(ReadBytes(2), 0); }
        public int ReadInt32() { return BitConverter.ToInt32(ReadBytes(4), 0); }
        public uint ReadUInt32() { return BitConverter.ToUInt32(ReadBytes(4), 0); }
        public long ReadInt64() { return BitConverter.ToInt64(ReadBytes(8), 0); }
        public ulong ReadUInt64() { return BitConverter.ToUInt64(ReadBytes(8), 0); }
        public float ReadFloat() { return BitConverter.ToSingle(ReadBytes(4), 0); }
        public double ReadDouble() { return BitConverter.ToDouble(ReadBytes(8), 0); }
        /// <summary>
        /// Reads the 16 bytes in the layout Guid.ToByteArray produces, which is how Write(Guid)
        /// stores them.
        /// </summary>
        public Guid ReadGuid() { return new Guid(ReadBytes(16)); }

        public string ReadStr()
        {
            int length = ReadInt32();
            // Any negative count gives null and a count of 0 gives an empty string, so the null
            // and empty values from WriteStr survive a round trip.
            return length < 0 ? null : m_Encoding.GetString(ReadBytes((uint)length));
        }

        public void Read(uint count, out byte[] data)
        {
            data = ReadBytes(count);
        }

        public void Read(uint count, out sbyte[] data)
        {
            byte[] bytes = ReadBytes(count);
            data = new sbyte[count];
            // Bits are copied unchanged, so byte 255 becomes sbyte -1; Write(sbyte[]) reverses
            // this.
            Buffer.BlockCopy(bytes, 0, data, 0, bytes.Length);
        }

        public void Write(byte value) { WriteBytes(new[] { value }); }
        public void Write(short value) { WriteBytes(BitConverter.GetBytes(value)); }
        public void Write(ushort value) { WriteBytes(BitConverter.GetBytes(value)); }
        public void Write(int value) { WriteBytes(BitConverter.GetBytes(value)); }
        public void Write(uint value) { WriteBytes(BitConverter.GetBytes(value)); }
        public void Write(long value) { WriteBytes(BitConverter.GetBytes(value)); }
        public void Write(ulong value) { WriteBytes(BitConverter.GetBytes(value)); }
        public void Write(float value) { WriteBytes(BitConverter.GetBytes(value)); }
        public void Write(double value) { WriteBytes(BitConverter.GetBytes(value)); }
        public void Write(Guid value) { WriteBytes(value.ToByteArray()); }
        public void Write(byte[] data) { WriteBytes(data); }

        public void Write(sbyte[] data)
        {
            byte[] bytes = new byte[data.Length];
            Buffer.BlockCopy(data, 0, bytes, 0, data.Length);
            WriteBytes(bytes);
        }

        public void WriteStr(string value)
        {
            if (value == null)
            {
                Write(-1);
                return;
            }
            byte[] bytes = m_Encoding.GetBytes(value);
            // The prefix counts encoded bytes, not characters; the two differ under multi-byte
            // code pages.
            Write(bytes.Length);
            WriteBytes(bytes);
        }
    }
}
