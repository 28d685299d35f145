using Astd3DataFileLib;

namespace Zenledor.AstdFilesCommon
{
    /// <summary>
    /// Astd3Stream over the data area of an open file. It keeps no position of its own: reads and
    /// writes start at the file's CurrentDataPosition and advance it.
    /// </summary>
    public class Astd3FileStream : Astd3Stream
    {
        private readonly IAstd3File m_File;

        public Astd3FileStream(IAstd3File file, uint codePage) : base(codePage)
        {
            m_File = file;
        }

        public uint Position
        {
            get { return m_File.CurrentDataPosition; }
            set { m_File.CurrentDataPosition = value; }
        }

        protected override byte[] ReadBytes(uint count)
        {
            byte[] data;
            m_File.ReadData(count, out data);
            return data;
        }

        protected override void WriteBytes(byte[] data)
        {
            m_File.WriteData(data);
        }
    }
}
