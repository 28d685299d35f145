/*
 * Astd3Stream over an in-memory buffer. The parameterless constructor gives a growable buffer to
 * write and read back with ToArray; the byte-array constructor gives a read-only view.
 */
using System.IO;

namespace Zenledor.AstdFilesCommon
{
    /// <summary>
    /// Astd3Stream over a byte buffer: empty for writing, or over data read from a file.
    /// </summary>
    public class Astd3MemoryStream : Astd3Stream
    {
        private readonly MemoryStream m_Stream;

        public Astd3MemoryStream(uint codePage) : base(codePage)
        {
            m_Stream = new MemoryStream();
        }

        public Astd3MemoryStream(byte[] data, uint codePage) : base(codePage)
        {
            m_Stream = new MemoryStream(data, false);
        }

        public byte[] ToArray()
        {
            return m_Stream.ToArray();
        }

        protected override byte[] ReadBytes(uint count)
        {
            byte[] data = new byte[count];
            // A request past the end, for example 4 bytes with only 2 left, throws
            // EndOfStreamException.
            if (m_Stream.Read(data, 0, (int)count) != count)
                throw new EndOfStreamException();
            return data;
        }

        protected override void WriteBytes(byte[] data)
        {
            m_Stream.Write(data, 0, data.Length);
        }
    }
}
