// Stand-in for the LZ4Sharp library: its compressor and decompressor classes over NuGet's
// K4os.Compression.LZ4. The pickle format stores the uncompressed size, so Decompress sizes itself.
using K4os.Compression.LZ4;

namespace LZ4Sharp
{
    public interface ILZ4Compressor
    {
        byte[] Compress(byte[] source);
    }

    public class LZ4Compressor32 : ILZ4Compressor
    {
        public byte[] Compress(byte[] source)
        {
            return LZ4Pickler.Pickle(source);
        }
    }

    public class LZ4Decompressor32
    {
        public byte[] Decompress(byte[] compressed)
        {
            return LZ4Pickler.Unpickle(compressed);
        }
    }
}
