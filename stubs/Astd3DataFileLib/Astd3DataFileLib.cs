// Stand-in for the native COM file-container library of the ASTD v3 trend and inspection files
// (its interop types). A managed container with its own on-disk layout: a header (code page and
// data-type signature), the system ID, a metadata blob and a data area addressed by a uint
// position. Open loads the file, Close saves it in the writing modes.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Astd3DataFileLib
{
    /// <summary>Open modes; the names that the callers use for one mode share its value.</summary>
    public enum E_ASTD3_FILE_OPEN_MODE
    {
        /// <summary>Existing file, read only.</summary>
        E_ASTD3_OPEN_RO = 1,
        omRead = 1,
        AE_ASTD3_FILE_OPEN_READ = 1,
        ASTD3_OPEN_LOCAL_EXCLUSIVE = 1,
        OPEN_READ = 1,
        /// <summary>New file (an existing one is replaced), written on Close.</summary>
        E_ASTD3_OPEN_RC = 2,
        omCreate = 2,
        AE_ASTD3_FILE_OPEN_WRITE_USE_TEMPORARY = 2,
        /// <summary>Existing file, read and modified, written on Close.</summary>
        E_ASTD3_OPEN_MC = 3,
        omReadQuickly = 3,
        /// <summary>New file, read and write.</summary>
        E_ASTD3_CREATE_RW = 4,
    }

    public enum E_SCAN_MODE
    {
        E_SCAN_SEQ = 0,
        E_SCAN_RAND = 1,
    }

    public struct ASTD3_FILE_HEADER
    {
        public uint CodePage;
        public byte[] DataType;
    }

    public struct ASTD3_SYSTEM_ID
    {
        public int OrganizationCode;
        public int PlantCode;
        public int DivisionCode;
        public int WorkShopCode;
    }

    public interface IAstd3File
    {
        uint LangID { set; }
        ASTD3_FILE_HEADER Header { get; set; }
        ASTD3_SYSTEM_ID SystemID { get; set; }
        byte[] MetaData { get; set; }
        /// <summary>Position in the data area where the next read or write starts.</summary>
        uint CurrentDataPosition { get; set; }
        void Open(string fileName, E_ASTD3_FILE_OPEN_MODE openMode, E_SCAN_MODE scanMode);
        void Close();
        void ReadData(uint count, out byte[] data);
        void WriteData(byte[] data);
    }

    public interface IAstd3FileInnerInfo
    {
        void SetCurrentVersion(uint version);
        void GetCurrentVersion(ref uint version);
    }

    public class Astd3FileClass : IAstd3File, IAstd3FileInnerInfo
    {
        private static readonly byte[] Signature = Encoding.ASCII.GetBytes("ASTD3CNT");

        private string m_FileName;
        private E_ASTD3_FILE_OPEN_MODE m_Mode;
        private uint m_Version;
        private uint m_LangID;
        private ASTD3_FILE_HEADER m_Header;
        private ASTD3_SYSTEM_ID m_SystemID;
        private byte[] m_MetaData = new byte[0];
        private MemoryStream m_Data = new MemoryStream();

        public uint LangID { set { m_LangID = value; } }
        public ASTD3_FILE_HEADER Header { get { return m_Header; } set { CheckWritable(); m_Header = value; } }
        public ASTD3_SYSTEM_ID SystemID { get { return m_SystemID; } set { CheckWritable(); m_SystemID = value; } }
        public byte[] MetaData { get { return m_MetaData; } set { CheckWritable(); m_MetaData = value ?? new byte[0]; } }

        public uint CurrentDataPosition
        {
            get { return (uint)m_Data.Position; }
            set { CheckOpened(); m_Data.Position = value; }
        }

        public void SetCurrentVersion(uint version) { m_Version = version; }
        public void GetCurrentVersion(ref uint version) { version = m_Version; }

        public void Open(string fileName, E_ASTD3_FILE_OPEN_MODE openMode, E_SCAN_MODE scanMode)
        {
            if (m_FileName != null) throw new InvalidOperationException("File already opened: " + m_FileName);
            m_Header = new ASTD3_FILE_HEADER();
            m_SystemID = new ASTD3_SYSTEM_ID();
            m_MetaData = new byte[0];
            m_Data = new MemoryStream();
            switch (openMode)
            {
                case E_ASTD3_FILE_OPEN_MODE.E_ASTD3_OPEN_RO:
                case E_ASTD3_FILE_OPEN_MODE.E_ASTD3_OPEN_MC:
                    Load(fileName);
                    break;
                case E_ASTD3_FILE_OPEN_MODE.E_ASTD3_OPEN_RC:
                case E_ASTD3_FILE_OPEN_MODE.E_ASTD3_CREATE_RW:
                    // Fails now, not at Close, when the file cannot be written.
                    File.WriteAllBytes(fileName, new byte[0]);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("openMode");
            }
            m_FileName = fileName;
            m_Mode = openMode;
        }

        public void Close()
        {
            if (m_FileName == null) return;
            try
            {
                if (m_Mode != E_ASTD3_FILE_OPEN_MODE.E_ASTD3_OPEN_RO) Save(m_FileName);
            }
            finally
            {
                m_FileName = null;
                m_Mode = 0;
            }
        }

        public void ReadData(uint count, out byte[] data)
        {
            CheckOpened();
            if (m_Data.Position + count > m_Data.Length)
                throw new EndOfStreamException(string.Format("Reading {0} bytes at {1} passes the end of the data ({2})", count, m_Data.Position, m_Data.Length));
            data = new byte[count];
            m_Data.Read(data, 0, (int)count);
        }

        public void WriteData(byte[] data)
        {
            CheckWritable();
            m_Data.Write(data, 0, data.Length);
        }

        private void CheckOpened()
        {
            if (m_FileName == null) throw new InvalidOperationException("File is not opened");
        }

        private void CheckWritable()
        {
            CheckOpened();
            if (m_Mode == E_ASTD3_FILE_OPEN_MODE.E_ASTD3_OPEN_RO) throw new InvalidOperationException("File is opened read-only");
        }

        // Layout: signature, version, code page, data type (length + bytes), the four system
        // codes, metadata (length + bytes), data area (length + bytes); little-endian.
        private void Load(string fileName)
        {
            using (BinaryReader r = new BinaryReader(File.OpenRead(fileName)))
            {
                byte[] signature = r.ReadBytes(Signature.Length);
                if (!signature.SequenceEqual(Signature))
                    throw new InvalidDataException("Not an ASTD3 container file: " + fileName);
                m_Version = r.ReadUInt32();
                m_Header.CodePage = r.ReadUInt32();
                m_Header.DataType = r.ReadBytes(r.ReadInt32());
                m_SystemID.OrganizationCode = r.ReadInt32();
                m_SystemID.PlantCode = r.ReadInt32();
                m_SystemID.DivisionCode = r.ReadInt32();
                m_SystemID.WorkShopCode = r.ReadInt32();
                m_MetaData = r.ReadBytes(r.ReadInt32());
                int dataLength = r.ReadInt32();
                byte[] data = r.ReadBytes(dataLength);
                if (data.Length != dataLength) throw new InvalidDataException("Truncated ASTD3 container file: " + fileName);
                m_Data.Write(data, 0, data.Length);
                m_Data.Position = 0;
            }
        }

        private void Save(string fileName)
        {
            byte[] dataType = m_Header.DataType ?? new byte[0];
            using (BinaryWriter w = new BinaryWriter(File.Create(fileName)))
            {
                w.Write(Signature);
                w.Write(m_Version);
                w.Write(m_Header.CodePage);
                w.Write(dataType.Length);
                w.Write(dataType);
                w.Write(m_SystemID.OrganizationCode);
                w.Write(m_SystemID.PlantCode);
                w.Write(m_SystemID.DivisionCode);
                w.Write(m_SystemID.WorkShopCode);
                w.Write(m_MetaData.Length);
                w.Write(m_MetaData);
                w.Write((int)m_Data.Length);
                w.Write(m_Data.ToArray());
            }
        }
    }
}
