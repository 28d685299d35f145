/*
 * Serializes the parameter's defining values into one byte buffer in a fixed order and computes a
 * table-driven CRC32 over it. Any change in a value, or in the order of the writes, changes the
 * checksum.
 */
using System.IO;
using Zenledor.DomainObjects;

namespace Zenledor.ParameterCRC32
{
    /// <summary>
    /// CRC32 (IEEE 802.3, reflected polynomial 0xEDB88320) of the values that define a trend
    /// parameter: value and unit type, the band of a band parameter, the signal type, the tacho
    /// channel and the excluded bands with their channels.
    /// </summary>
    public static class CalcParameterCRC32
    {
        /// <summary>
        /// The 256-entry table is built once, when the class is first used.
        /// </summary>
        private static readonly uint[] s_Table = MakeTable();

        public static uint CalcCRC32(ParameterProperties properties, SignalTypes signalType, ushort tachoChannel,
            RelBandProperties[] excludedBands, byte[] excludedChannels)
        {
            MemoryStream data = new MemoryStream();
            using (BinaryWriter w = new BinaryWriter(data))
            {
                w.Write((int)properties.ParameterValueType);
                w.Write((int)properties.UnitType);
                // Properties that are not BandProperties add no bytes here.
                WriteBand(w, properties as BandProperties);
                w.Write((int)signalType);
                w.Write(tachoChannel);
                // A null or empty array adds no bytes, so both give the same CRC.
                if (excludedBands != null)
                {
                    foreach (RelBandProperties band in excludedBands)
                        WriteBand(w, band);
                }
                if (excludedChannels != null)
                    w.Write(excludedChannels);
            }
            return Compute(data.ToArray());
        }

        private static void WriteBand(BinaryWriter w, BandProperties band)
        {
            if (band == null) return;
            w.Write((int)band.BandType);
            w.Write(band.LowBandRange);
            w.Write(band.HighBandRange);
            RelBandProperties relBand = band as RelBandProperties;
            // Only relative bands append their Multiplier.
            if (relBand != null) w.Write(relBand.Multiplier);
        }

        private static uint Compute(byte[] data)
        {
            // Starts from all ones and complements the result, as standard CRC32 does.
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
                crc = s_Table[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return ~crc;
        }

        private static uint[] MakeTable()
        {
            uint[] table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                table[n] = c;
            }
            return table;
        }
    }
}
