using System;
using System.IO;

namespace CPE_Lib
{
    /// <summary>
    /// Named blobs of a methodic, one file each in a folder. A blob stream holds the blob in
    /// memory; Flush and Close write it to its file, and the stream stays usable after Close, so
    /// a block that keeps it (the cluster node) can save its state into it again later.
    /// </summary>
    public class CPE_DataBlobAccess
    {
        readonly string folder;

        public CPE_DataBlobAccess(string folder)
        {
            this.folder = folder;
            Directory.CreateDirectory(folder);
        }

        public Stream GetStream(string name, FileMode mode, FileAccess access)
        {
            string path = Path.Combine(folder, name);
            if (mode == FileMode.Open && !File.Exists(path))
                throw new FileNotFoundException("Нет блоба " + name, path);
            var stream = new BlobStream(path, access != FileAccess.Read);
            if (File.Exists(path) && mode != FileMode.Create && mode != FileMode.Truncate)
            {
                byte[] data = File.ReadAllBytes(path);
                stream.Write(data, 0, data.Length);
                stream.Position = 0;
            }
            stream.Flush();
            return stream;
        }

        class BlobStream : MemoryStream
        {
            readonly string path;
            public readonly bool Writable;

            public BlobStream(string path, bool writable)
            {
                this.path = path;
                Writable = writable;
            }

            public override void Flush()
            {
                if (Writable)
                    File.WriteAllBytes(path, ToArray());
            }

            protected override void Dispose(bool disposing)
            {
                Flush();
            }
        }
    }
}
