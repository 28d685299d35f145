/*
 * Keeps one trend parameter's values, validities and states in memory and moves them to and from
 * that parameter's block in an Astd3 file. The block is a 17-byte prefix, followed by the value
 * bytes, then one validity sbyte per value, then one state sbyte per value. The prefix holds the
 * size of everything after its first field, a flags byte and the three section sizes. Whole-block
 * work goes through ReadFromStream or ReadValuesAtWriteMode for loading, and SetValues plus
 * WriteToStream for saving, with optional LZ4 packing. The Insert methods instead patch a range
 * inside a block that is already stored and unpacked, then rewrite the descriptor so
 * WriteValuesCount grows. The typed arrays are shared state, chosen by the descriptor's
 * TrendDataType, and Float and UInt16 trends convert between each other through the descriptor's
 * boundaries.
 */
using System;
using System.Collections.Generic;
using Zenledor.AstdFilesCommon;
using Zenledor.DomainObjects;
using System.Diagnostics;
using LZ4Sharp;

namespace Zenledor.Astd3DataFiles
{
    /// <summary>
    /// One instance per trend parameter. m_ParamTag says where its block and descriptor sit in
    /// m_File, and m_TrendDescriptor supplies the value type, the capacity and the written count.
    /// </summary>
    internal class TrendData3 : ITrendData3
    {
        /// <summary>
        /// Byte length of the block prefix that WriteToStream emits: 4 for the overall size, 1 for
        /// the flags, and 4 each for the data, validity and state section sizes. Value bytes start
        /// this far past m_ParamTag.DataOffset.
        /// </summary>
        private const uint DataPrefixSize = 17;
        /// <summary>
        /// Boolean values are packed eight per byte, lowest bit first; this constant drives the bit
        /// and byte index arithmetic below.
        /// </summary>
        private const ushort NUMBER_BITS_IN_BYTE = 8;

        /// <summary>
        /// Read only by WriteToStream. Reading follows the flags stored in the block instead, and
        /// the Insert methods refuse blocks whose flags mark a packed section.
        /// </summary>
        private bool m_UseDataCompression;
        private readonly TrendDescriptor3 m_TrendDescriptor;
        /// <summary>
        /// Capacity taken from the descriptor at construction. SetValues arrays and the default
        /// validity and state arrays are sized to it, so a write after SetValues covers this many
        /// values, not just the ones given.
        /// </summary>
        private readonly int m_MaxValuesCount;
        /// <summary>
        /// Checked by SetValues, SetValidities and SetStates through CheckModify; the Insert
        /// methods don't consult it.
        /// </summary>
        private bool m_CanModify = true;

        /// <summary>
        /// Typed value arrays; which one carries the data depends on
        /// m_TrendDescriptor.TrendDataType. Boolean trends are held as m_Int32Values, one int per
        /// value, with m_UInt32Values as an alternative source when writing. Float and UInt16
        /// trends may hold either m_SingleValues or m_UInt16Values, converted through the
        /// descriptor's boundaries when needed.
        /// </summary>
        private byte[] m_ByteValues;
        private sbyte[] m_SByteValues;
        private short[] m_Int16Values;
        private int[] m_Int32Values;
        private ushort[] m_UInt16Values;
        private uint[] m_UInt32Values;
        private float[] m_SingleValues;
        /// <summary>
        /// FileTime values kept as raw 64-bit integers, 8 bytes each on disk.
        /// </summary>
        private long[] m_DateTimeValues;
        /// <summary>
        /// One sbyte per value, stored right after the data section; the constructor fills every
        /// slot with ValidityDataTypeGood.
        /// </summary>
        private sbyte[] m_Validities;
        /// <summary>
        /// One sbyte per value, stored after the validities; the constructor fills every slot with
        /// EventStatusTypePassive.
        /// </summary>
        private sbyte[] m_States;

        /// <summary>
        /// Supplies DataOffset, where this parameter's block prefix begins, and
        /// ParamDescriptorOffset, where UpdateTrendParameterDescriptor rewrites the descriptor.
        /// </summary>
        private readonly ParamTag3 m_ParamTag;
        private readonly Astd3DataFileLib.IAstd3File m_File;

        /// <summary>
        /// True once states came from a non-empty stored section or were given through SetStates or
        /// InsertStates. Defaults filled in by the readers leave it false, so callers can tell
        /// stored states from placeholders.
        /// </summary>
        private bool m_HaveStates;
        /// <summary>
        /// Same rule as m_HaveStates, for validities.
        /// </summary>
        private bool m_HaveValidities;

        #region Construct

        /// <summary>
        /// Binds the object to a file block without reading it. Validities and states are sized to
        /// the capacity and prefilled, and no value array exists yet, so a write before any
        /// SetValues emits a zero-filled data section of MaxValuesCount values. The descriptor must
        /// be a TrendDescriptor3, or the cast throws InvalidCastException.
        /// </summary>
        internal TrendData3(Astd3DataFileLib.IAstd3File astd3File, ParamTag3 paramTag, ITrendDescriptor3 trendDescriptor)
        {
            m_File = astd3File;
            m_ParamTag = paramTag;
            m_TrendDescriptor = (TrendDescriptor3)trendDescriptor;
            m_MaxValuesCount = trendDescriptor.MaxValuesCount;
            m_Validities = new sbyte[m_MaxValuesCount];
            m_States = new sbyte[m_MaxValuesCount];
            for (int i = 0; i < m_MaxValuesCount; i++)
            {
                m_Validities[i] = (sbyte)ValidityDataTypes.ValidityDataTypeGood;
                m_States[i] = (sbyte)EventStatusTypes.EventStatusTypePassive;
            }
        }

        /// <summary>
        /// Same binding with the arguments in another order, followed by a load of the block
        /// already stored at m_ParamTag.DataOffset. The load replaces the default validities and
        /// states with the stored ones, or with defaults sized to WriteValuesCount when a section
        /// is empty.
        /// </summary>
        internal TrendData3(ITrendDescriptor3 trendDescriptor, ParamTag3 paramTag, Astd3DataFileLib.IAstd3File astd3File)
            : this(astd3File, paramTag, trendDescriptor)
        {
            ReadValuesAtWriteMode();
        }
        #endregion

        #region ITrendData3 Members

        /// <summary>
        /// Switches LZ4 packing of all three sections in WriteToStream; it doesn't affect how
        /// blocks are read.
        /// </summary>
        internal bool UseDataCompression
        {
            get { return m_UseDataCompression; }
            set { m_UseDataCompression = value; }
        }
        public bool HaveValidities
        {
            get { return m_HaveValidities; }
        }

        public bool HaveStates
        {
            get { return m_HaveStates; }
        }

        /// <summary>
        /// Replaces the in-memory values with a capacity-sized float array. CheckSetCompatibility
        /// allocates a zeroed array of MaxValuesCount and clears the other typed arrays, the given
        /// values fill its start, and WriteValuesCount becomes values.Length. UInt16 trends accept
        /// this too, and GetDataBuffer later scales the floats to ushorts. A null array throws
        /// NullReferenceException at values.Length, after the buffers were already reset.
        /// </summary>
        public void SetValues(float[] values)
        {
            CheckModify();
            CheckSetCompatibility(DataTypes.DataTypeFloat);
            // CheckSize runs after the buffers were replaced, so an oversize array throws with the
            // previous values already dropped.
            CheckSize(values.Length);
            // BlockCopy counts bytes, hence 4 per float. For example, 10 values copy 40 bytes into
            // slots 0..9, and slots 10 up to MaxValuesCount-1 stay 0.
            Buffer.BlockCopy(values, 0, m_SingleValues, 0, 4*values.Length);
            // Only the in-memory descriptor changes here; nothing in this method writes to the
            // file.
            m_TrendDescriptor.WriteValuesCount = values.Length;
        }

        /// <summary>
        /// Same pattern for Int16 trends, 2 bytes per value.
        /// </summary>
        public void SetValues(short[] values)
        {
            CheckModify();
            CheckSetCompatibility(DataTypes.DataTypeInteger16);
            CheckSize(values.Length);
            Buffer.BlockCopy(values, 0, m_Int16Values, 0, 2 * values.Length);
            m_TrendDescriptor.WriteValuesCount = values.Length;
        }

        /// <summary>
        /// Accepted for UInt16 and Float trends. On a Float trend, GetDataBuffer converts these
        /// ushorts to floats through the descriptor's boundaries when the block is written.
        /// </summary>
        public void SetValues(ushort[] values)
        {
            CheckModify();
            CheckSetCompatibility(DataTypes.DataTypeUnsignedInteger16);
            CheckSize(values.Length);
            Buffer.BlockCopy(values, 0, m_UInt16Values, 0, 2 * values.Length);
            m_TrendDescriptor.WriteValuesCount = values.Length;
        }

        /// <summary>
        /// Accepted for Integer and Boolean trends. On a Boolean trend, GetDataBuffer stores each
        /// nonzero int as a 1 bit and each zero as a 0 bit.
        /// </summary>
        public void SetValues(int[] values)
        {
            CheckModify();
            CheckSetCompatibility(DataTypes.DataTypeInteger);
            CheckSize(values.Length);
            Buffer.BlockCopy(values, 0, m_Int32Values, 0, 4 * values.Length);
            m_TrendDescriptor.WriteValuesCount = values.Length;
        }

        /// <summary>
        /// Accepted for UnsignedInteger and Boolean trends. On a Boolean trend, GetDataBuffer first
        /// copies these into a new int array, then packs bits.
        /// </summary>
        public void SetValues(uint[] values)
        {
            CheckModify();
            CheckSetCompatibility(DataTypes.DataTypeUnsignedInteger);
            CheckSize(values.Length);
            Buffer.BlockCopy(values, 0, m_UInt32Values, 0, 4 * values.Length);
            m_TrendDescriptor.WriteValuesCount = values.Length;
        }

        /// <summary>
        /// Byte trends only; the byte count equals the value count.
        /// </summary>
        public void SetValues(byte[] values)
        {
            CheckModify();
            CheckSetCompatibility(DataTypes.DataTypeByte);
            CheckSize(values.Length);
            Buffer.BlockCopy(values, 0, m_ByteValues, 0, values.Length);
            m_TrendDescriptor.WriteValuesCount = values.Length;
        }

        /// <summary>
        /// SByte trends only; one byte per value.
        /// </summary>
        public void SetValues(sbyte[] values)
        {
            CheckModify();
            CheckSetCompatibility(DataTypes.DataTypeSByte);
            CheckSize(values.Length);
            Buffer.BlockCopy(values, 0, m_SByteValues, 0, values.Length);
            m_TrendDescriptor.WriteValuesCount = values.Length;
        }

        /// <summary>
        /// FileTime trends only, 8 bytes per value.
        /// </summary>
        public void SetValues(long[] values)
        {
            CheckModify();
            CheckSetCompatibility(DataTypes.DataTypeFileTime);
            CheckSize(values.Length);
            Buffer.BlockCopy(values, 0, m_DateTimeValues, 0, 8 * values.Length);
            m_TrendDescriptor.WriteValuesCount = values.Length;
        }

        /// <summary>
        /// Replaces validities with a fresh capacity-sized array. Slots past validities.Length hold
        /// 0 rather than being refilled with ValidityDataTypeGood. Value arrays and
        /// WriteValuesCount are left alone.
        /// </summary>
        public void SetValidities(sbyte[] validities)
        {
            CheckModify();
            CheckSize(validities.Length);
            m_Validities = new sbyte[m_MaxValuesCount];
            Buffer.BlockCopy(validities, 0, m_Validities, 0, validities.Length);
            m_HaveValidities = true;
        }

        /// <summary>
        /// Replaces states with a fresh capacity-sized array. Slots past states.Length hold 0
        /// rather than EventStatusTypePassive.
        /// </summary>
        public void SetStates(sbyte[] states)
        {
            CheckModify();
            CheckSize(states.Length);
            m_HaveStates = true;
            m_States = new sbyte[m_MaxValuesCount];
            Buffer.BlockCopy(states, 0, m_States, 0, states.Length);
        }

        /// <summary>
        /// Overwrites float values in place inside the stored block, starting at value index
        /// startIndex, without rewriting the rest of the block. Float and UInt16 trends are
        /// accepted; for UInt16 the floats are first scaled to ushorts through the descriptor's
        /// boundaries.
        /// </summary>
        public void InsertValues(float[] values, uint startIndex)
        {
            Debug.WriteLine("TrendData3::InsertValues. Values count = " + values.Length);
            var singlePresentationType =
                m_TrendDescriptor.TrendDataType == DataTypes.DataTypeFloat
                || m_TrendDescriptor.TrendDataType == DataTypes.DataTypeUnsignedInteger16;

            if (!singlePresentationType)
            {
                var failTypeMessage = "Can't insert float values in trend data type = " + m_TrendDescriptor.TrendDataType.ToString();
                throw new ArgumentException(failTypeMessage);
            }

            // startIndex + values.Length must not exceed MaxValuesCount. For example, with
            // capacity 100, start 95 and 10 values, this throws.
            CheckInsertSize(startIndex, values.Length);

            // Reads the prefix from the block start: the first uint (overall size) is skipped,
            // then come the flags byte and the data section size.
            var memStream = new Astd3FileStream(m_File, 1251u);
            m_File.CurrentDataPosition = (uint)m_ParamTag.DataOffset;
            memStream.ReadUInt32();
            var pack = memStream.ReadByte();
            uint packLength = memStream.ReadUInt32();

            // An empty data section has no bytes to overwrite, so the call returns without writing
            // and without changing WriteValuesCount.
            if (packLength == 0)
            {
                return;
            }

            // Bit 1 of the flags marks LZ4-packed values; packed bytes can't be patched by offset,
            // so this throws instead.
            if ((pack & 1u) != 0)
            {
                throw new NotSupportedException("DV compression not supported");
            }

            // Moves to DataOffset + 17 + startIndex * 4 for Float trends, or * 2 for UInt16
            // trends. For example, start 5 on a Float trend lands 20 bytes into the data section.
            SeekToValueIndex(startIndex);

            // The caller's array itself becomes the source for GetDataBuffer, which therefore
            // serialises exactly values.Length values rather than the full capacity.
            m_SingleValues = values;
            
            // GetDataBuffer's UInt16 branch converts floats only when m_UInt16Values is null.
            // Converting here makes sure the new floats are written rather than a ushort array
            // left from an earlier SetValues.
            if (m_TrendDescriptor.TrendDataType == DataTypes.DataTypeUnsignedInteger16)
            {
                m_UInt16Values = ConvertSingleToUInt16Values();
            }
            var data = GetDataBuffer();
            memStream.Write(data);
            // The written count only grows. Writing values 20..29 when 50 are written leaves it at
            // 50, while 45..54 raises it to 55. The uint plus int sum is evaluated as long, then
            // cast back to int.
            var newValuesCount = startIndex + values.Length;
            if (newValuesCount > m_TrendDescriptor.WriteValuesCount)
            {
                m_TrendDescriptor.WriteValuesCount = (int)(newValuesCount);
            }
            // Rewrites the descriptor at ParamDescriptorOffset so the file records the count. This
            // runs even when the count didn't change.
            UpdateTrendParameterDescriptor();

            // Both fields are null afterwards. GetFloatValues then returns an empty array and
            // GetUInt16Values returns null until values are loaded again.
            m_SingleValues = null;
            m_UInt16Values = null;
        }

        /// <summary>
        /// Int16 version of the in-place patch: check the prefix, seek to startIndex * 2, write
        /// values.Length * 2 bytes, grow WriteValuesCount and rewrite the descriptor.
        /// </summary>
        public void InsertValues(short[] values, uint startIndex)
        {
            Debug.WriteLine("TrendData3::InsertValues. Values count = " + values.Length);
            CheckInsertSize(startIndex, values.Length);
            
            var memStream = new Astd3FileStream(m_File, 1251u);
            m_File.CurrentDataPosition = (uint)m_ParamTag.DataOffset;
            memStream.ReadUInt32();
            var pack = memStream.ReadByte();
            uint packLength = memStream.ReadUInt32();

            if (packLength == 0)
            {
                return;
            }

            if ((pack & 1u) != 0)
            {
                throw new NotSupportedException("DV compression not supported");
            }
            

            SeekToValueIndex(startIndex);

            // The caller's array is used directly and cleared again after the write.
            m_Int16Values = values;

            var data = GetDataBuffer();
            memStream.Write(data);
            var newValuesCount = startIndex + values.Length;
            if (newValuesCount > m_TrendDescriptor.WriteValuesCount)
            {
                m_TrendDescriptor.WriteValuesCount = (int)(newValuesCount);
            }
            UpdateTrendParameterDescriptor();
   
            m_Int16Values = null;
        }

        /// <summary>
        /// Int version, split by trend type. Integer trends get 4 bytes per value written in place,
        /// and Boolean trends get individual bits patched inside the stored packed bytes. Any other
        /// type throws ArgumentException, but only after the prefix was read and the position
        /// moved.
        /// </summary>
        public void InsertValues(int[] values, uint startIndex)
        {
            Debug.WriteLine("TrendData3::InsertValues. Values count = " + values.Length);
            CheckInsertSize(startIndex, values.Length);

            var memStream = new Astd3FileStream(m_File, 1251u);
            m_File.CurrentDataPosition = (uint)m_ParamTag.DataOffset;
            memStream.ReadUInt32();
            var pack = memStream.ReadByte();
            uint packLength = memStream.ReadUInt32();

            if (packLength == 0)
            {
                return;
            }

            if ((pack & 1u) != 0)
            {
                throw new NotSupportedException("DV compression not supported");
            }

            SeekToValueIndex(startIndex);

            switch (m_TrendDescriptor.TrendDataType)
            {
                case DataTypes.DataTypeInteger:
                    {
                        m_Int32Values = values;
                        // The byte at the target is read and memStream steps back over it, so the
                        // write below starts at the seeked offset. GetDataBuffer reads its two
                        // arguments only in its Boolean branch, so here it returns the plain
                        // 4-byte values.
                        byte nextByte = memStream.ReadByte();
                        memStream.Position -= 1;
                        var bufBoolPart = GetDataBuffer(nextByte, (byte)(startIndex % NUMBER_BITS_IN_BYTE));
                        memStream.Write(bufBoolPart);
                        var newValuesCount = startIndex + values.Length;
                        if (newValuesCount > m_TrendDescriptor.WriteValuesCount)
                        {
                            m_TrendDescriptor.WriteValuesCount = (int)(newValuesCount);
                        }
                        UpdateTrendParameterDescriptor();
                        // Cleared so GetInt32Values returns null until values are loaded again.
                        m_Int32Values = null;
                        break;
                    }
                case DataTypes.DataTypeBoolean:
                    {
                        // Bytes touched are ceil(count / 8), plus one when startIndex isn't on a
                        // byte boundary, because the bits then straddle an extra byte. For
                        // example, start 13 with 5 values: ceil(5/8) = 1, and 13 % 8 = 5 adds one,
                        // giving 2 bytes. That covers bits 5-7 of the first byte and bits 0-1 of
                        // the second.
                        var insLen = (uint)Math.Ceiling((double)values.Length / NUMBER_BITS_IN_BYTE);
                        if (startIndex % NUMBER_BITS_IN_BYTE != 0)
                        {
                            insLen++;
                        }
                        byte[] bufBoolPart;
                        // The stored bytes are read first so that bits outside the range keep
                        // their values. SeekToValueIndex already placed the position at byte
                        // startIndex / 8.
                        memStream.Read(insLen, out bufBoolPart);
                        // Bit position inside the first byte; & 7 equals % 8 for these
                        // non-negative values.
                        var localStartIndex = (int)startIndex & 7;
                        var startBytePosition = 0;
                        for (var valueIndex = 0; valueIndex < values.Length; valueIndex++)
                        {
                            // A nonzero value sets its bit and zero clears it. The bit then
                            // advances, and after bit 7 it wraps to bit 0 of the next buffer byte.
                            if (values[valueIndex] != 0)
                            {
                                var mask = (byte)(1u << localStartIndex);
                                bufBoolPart[startBytePosition] |= mask;
                            }
                            else
                            {
                                var mask = (byte)(~(1u << localStartIndex));
                                bufBoolPart[startBytePosition] &= mask;
                            }

                            localStartIndex++;

                            if (localStartIndex >= NUMBER_BITS_IN_BYTE)
                            {
                                localStartIndex = 0;
                                startBytePosition++;
                            }
                        }
                        // Seeks back to byte startIndex / 8 so the patched bytes overwrite the
                        // ones just read rather than the bytes after them.
                        SeekToValueIndex(startIndex);
                        memStream.Write(bufBoolPart);
                        // Only WriteValuesCount and the descriptor change; m_Int32Values is not
                        // touched in this branch.
                        var newValuesCount = startIndex + values.Length;
                        if (newValuesCount > m_TrendDescriptor.WriteValuesCount)
                        {
                            m_TrendDescriptor.WriteValuesCount = (int)(newValuesCount);
                        }
                        UpdateTrendParameterDescriptor();
                        break;
                    }
                default:
                    {
                        var failTypeMessage = "Can't insert int32 values in trend data type = " + m_TrendDescriptor.TrendDataType.ToString();
                        throw new ArgumentException(failTypeMessage);
                    }
            }
        }

        /// <summary>
        /// Ushort version of the in-place patch. On UInt16 trends the raw ushorts are written, 2
        /// bytes each. On Float trends, GetDataBuffer's Float branch converts them through the
        /// boundaries into 4-byte floats, and SeekToValueIndex uses startIndex * 4.
        /// </summary>
        public void InsertValues(ushort[] values, uint startIndex)
        {
            Debug.WriteLine("TrendData3::InsertValues. Values count = " + values.Length);
            CheckInsertSize(startIndex, values.Length);

            var memStream = new Astd3FileStream(m_File, 1251u);
            m_File.CurrentDataPosition = (uint)m_ParamTag.DataOffset;
            memStream.ReadUInt32();
            var pack = memStream.ReadByte();
            uint packLength = memStream.ReadUInt32();

            if (packLength == 0)
            {
                return;
            }

            if ((pack & 1u) != 0)
            {
                throw new NotSupportedException("DV compression not supported");
            }

            SeekToValueIndex(startIndex);

            m_UInt16Values = values;
            var data = GetDataBuffer();
            memStream.Write(data);
            var newValuesCount = startIndex + values.Length;
            if (newValuesCount > m_TrendDescriptor.WriteValuesCount)
            {
                m_TrendDescriptor.WriteValuesCount = (int)(newValuesCount);
            }
            UpdateTrendParameterDescriptor();

            m_UInt16Values = null;
        }

        /// <summary>
        /// Uint version, 4 bytes per value at startIndex * 4 on UnsignedInteger trends, followed by
        /// the same count and descriptor update.
        /// </summary>
        public void InsertValues(uint[] values, uint startIndex)
        {
            Debug.WriteLine("TrendData3::InsertValues. Values count = " + values.Length);
            CheckInsertSize(startIndex, values.Length);

            var memStream = new Astd3FileStream(m_File, 1251u);
            m_File.CurrentDataPosition = (uint)m_ParamTag.DataOffset;
            memStream.ReadUInt32();
            var pack = memStream.ReadByte();
            uint packLength = memStream.ReadUInt32();

            if (packLength == 0)
            {
                return;
            }

            if ((pack & 1u) != 0)
            {
                throw new NotSupportedException("DV compression not supported");
            }

            SeekToValueIndex(startIndex);

            m_UInt32Values = values;
            var data = GetDataBuffer();
            memStream.Write(data);
            var newValuesCount = startIndex + values.Length;
            if (newValuesCount > m_TrendDescriptor.WriteValuesCount)
            {
                m_TrendDescriptor.WriteValuesCount = (int)(newValuesCount);
            }
            UpdateTrendParameterDescriptor();

            m_UInt32Values = null;
        }

        /// <summary>
        /// Byte version. GetDataBuffer hands back the caller's array itself, which is written as it
        /// is at byte startIndex.
        /// </summary>
        public void InsertValues(byte[] values, uint startIndex)
        {
            Debug.WriteLine("TrendData3::InsertValues. Values count = " + values.Length);
            CheckInsertSize(startIndex, values.Length);

            var memStream = new Astd3FileStream(m_File, 1251u);
            m_File.CurrentDataPosition = (uint)m_ParamTag.DataOffset;
            memStream.ReadUInt32();
            var pack = memStream.ReadByte();
            uint packLength = memStream.ReadUInt32();

            if (packLength == 0)
            {
                return;
            }

            if ((pack & 1u) != 0)
            {
                throw new NotSupportedException("DV compression not supported");
            }

            SeekToValueIndex(startIndex);

            m_ByteValues = values;
            var data = GetDataBuffer();
            memStream.Write(data);
            var newValuesCount = startIndex + values.Length;
            if (newValuesCount > m_TrendDescriptor.WriteValuesCount)
            {
                m_TrendDescriptor.WriteValuesCount = (int)(newValuesCount);
            }
            UpdateTrendParameterDescriptor();

            m_ByteValues = null;
        }

        /// <summary>
        /// SByte version. The values are copied into a byte buffer of equal length before writing.
        /// </summary>
        public void InsertValues(sbyte[] values, uint startIndex)
        {
            Debug.WriteLine("TrendData3::InsertValues. Values count = " + values.Length);
            CheckInsertSize(startIndex, values.Length);

            var memStream = new Astd3FileStream(m_File, 1251u);
            m_File.CurrentDataPosition = (uint)m_ParamTag.DataOffset;
            memStream.ReadUInt32();
            var pack = memStream.ReadByte();
            uint packLength = memStream.ReadUInt32();

            if (packLength == 0)
            {
                return;
            }

            if ((pack & 1u) != 0)
            {
                throw new NotSupportedException("DV compression not supported");
            }

            SeekToValueIndex(startIndex);

            m_SByteValues = values;
            var data = GetDataBuffer();
            memStream.Write(data);
            var newValuesCount = startIndex + values.Length;
            if (newValuesCount > m_TrendDescriptor.WriteValuesCount)
            {
                m_TrendDescriptor.WriteValuesCount = (int)(newValuesCount);
            }
            UpdateTrendParameterDescriptor();

            m_SByteValues = null;
        }

        /// <summary>
        /// FileTime version, 8 bytes per value at startIndex * 8.
        /// </summary>
        public void InsertValues(long[] values, uint startIndex)
        {
            Debug.WriteLine("TrendData3::InsertValues. Values count = " + values.Length);
            CheckInsertSize(startIndex, values.Length);

            var memStream = new Astd3FileStream(m_File, 1251u);
            m_File.CurrentDataPosition = (uint)m_ParamTag.DataOffset;
            memStream.ReadUInt32();
            var pack = memStream.ReadByte();
            uint packLength = memStream.ReadUInt32();

            if (packLength == 0)
            {
                return;
            }

            if ((pack & 1u) != 0)
            {
                throw new NotSupportedException("DV compression not supported");
            }

            SeekToValueIndex(startIndex);

            m_DateTimeValues = values;
            var data = GetDataBuffer();
            memStream.Write(data);
            var newValuesCount = startIndex + values.Length;
            if (newValuesCount > m_TrendDescriptor.WriteValuesCount)
            {
                m_TrendDescriptor.WriteValuesCount = (int)(newValuesCount);
            }
            UpdateTrendParameterDescriptor();

            m_DateTimeValues = null;
        }

        /// <summary>
        /// Overwrites validities in place, one byte per value. The prefix fields are read in order:
        /// overall size (skipped), flags, the data section size (kept in stateOffset) and the
        /// validity section size (kept in stateLength). Validities start right after the data
        /// section.
        /// </summary>
        public void InsertValidities(sbyte[] validities, uint startIndex)
        {
            Debug.WriteLine("TrendData3::InsertValidities. Validities count = " + validities.Length);
            CheckInsertSize(startIndex, validities.Length);
            
            var memStream = new Astd3FileStream(m_File, 1251u);
            
            m_File.CurrentDataPosition = (uint)m_ParamTag.DataOffset;

            memStream.ReadUInt32();
            var pack = memStream.ReadByte();
            uint stateOffset = memStream.ReadUInt32();
            uint stateLength = memStream.ReadUInt32();

            if (stateLength == 0)
            {
                // no validities for load
                return;
            }

            // Bit 2 of the flags marks packed validities, which can't be patched by offset.
            if ((pack & 2u) != 0)
            {
                throw new NotSupportedException("DV compression not supported");
            }

            // The target is DataOffset + 17 + data section size + startIndex. For example, a
            // 400-byte data section and start 7 give 424 bytes past the block start.
            SeekToDataOffset(stateOffset + startIndex);

            memStream.Write(validities);

            // Only the flag changes in memory; WriteValuesCount and the descriptor are not
            // rewritten.
            m_HaveValidities = true;
        }

        /// <summary>
        /// States follow validities, so this reads one more size field. stateOffset holds the data
        /// section size, valiLength the validity size and stateLength the state size.
        /// </summary>
        public void InsertStates(sbyte[] states, uint startIndex)
        {
            Debug.WriteLine("TrendData3::InsertStates. States count = " + states.Length);
            CheckInsertSize(startIndex, states.Length);

            var memStream = new Astd3FileStream(m_File, 1251u);

            m_File.CurrentDataPosition = (uint)m_ParamTag.DataOffset;

            memStream.ReadUInt32();
            var pack = memStream.ReadByte();
            uint stateOffset = memStream.ReadUInt32();
            uint valiLength = memStream.ReadUInt32();
            uint stateLength = memStream.ReadUInt32();

            if(stateLength == 0)
            {
                // no states for load
                return;
            }

            // Bit 4 of the flags marks packed states.
            if ((pack & 4u) != 0)
            {
                throw new NotSupportedException("DV compression not supported");
            }

            // For example, a 400-byte data section, 100 validity bytes and start 7 give 17 + 507
            // bytes past DataOffset.
            SeekToDataOffset(stateOffset + valiLength + startIndex);

            memStream.Write(states);

            m_HaveStates = true;
        }

        /// <summary>
        /// Turns SetValues, SetValidities and SetStates on or off; the Insert methods and the
        /// readers ignore it.
        /// </summary>
        public void SetModifyFags(bool canModify)
        {
            m_CanModify = canModify;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Guard for the Set methods; it throws Astd3DataFileException when modification was turned
        /// off.
        /// </summary>
        private void CheckModify()
        {
            if (!m_CanModify)
                throw new Astd3DataFileException("Parameter not allowed for modification");
        }

        /// <summary>
        /// Shorter arrays pass, and only a length above the descriptor's MaxValuesCount throws. A
        /// length of 0 passes, and SetValues then sets WriteValuesCount to 0.
        /// </summary>
        private void CheckSize(int size)
        {
            if (size > m_TrendDescriptor.MaxValuesCount)
            {
                throw new Astd3DataFileException("Non-matching length. Set size = " + size + ", initial size = " + m_MaxValuesCount);
            }
        }

        /// <summary>
        /// The uint plus int sum is computed as long, so a large startIndex can't wrap past the
        /// check. Ending exactly at capacity passes, for example start 90 with 10 values on
        /// capacity 100.
        /// </summary>
        private void CheckInsertSize(uint startIndex, int size)
        {
            if (startIndex + size > m_TrendDescriptor.MaxValuesCount)
            {
                throw new Astd3DataFileException("Non-matching length. Insert size = " + size + ", initial size = " + m_MaxValuesCount + ", start index=" + startIndex);
            }
        }

        /// <summary>
        /// Checks the array type against the trend type. When they match, it prepares the buffers:
        /// a zeroed array of MaxValuesCount for the accepted type and null for every other typed
        /// array, so only one source feeds GetDataBuffer. Float and UInt16 arrays are each accepted
        /// on Float or UInt16 trends. Integer and UnsignedInteger arrays are accepted on their own
        /// type or on Boolean, and the rest only on their own type.
        /// </summary>
        private void CheckSetCompatibility(DataTypes setValueType)
        {
            switch (setValueType)
            {
                case DataTypes.DataTypeByte:
                    if (m_TrendDescriptor.TrendDataType != DataTypes.DataTypeByte)
                    {
                        var errorMessage = string.Format("Incompatibility value types. SetValue Type = {0}, Trend Value Type = {1}", setValueType, m_TrendDescriptor.TrendDataType);
                        throw new Astd3DataFileException(errorMessage);
                    }
                    m_ByteValues = new byte[m_MaxValuesCount];
                    m_SByteValues = null;
                    m_Int16Values = null;
                    m_UInt16Values = null;
                    m_Int32Values = null;
                    m_UInt32Values = null;
                    m_SingleValues = null;
                    m_DateTimeValues = null;
                    break;
                case DataTypes.DataTypeSByte:
                    if (m_TrendDescriptor.TrendDataType != DataTypes.DataTypeSByte)
                    {
                        var errorMessage = string.Format("Incompatibility value types. SetValue Type = {0}, Trend Value Type = {1}", setValueType, m_TrendDescriptor.TrendDataType);
                        throw new Astd3DataFileException(errorMessage);
                    }
                    m_SByteValues = new sbyte[m_MaxValuesCount];
                    m_ByteValues = null;
                    m_Int16Values = null;
                    m_UInt16Values = null;
                    m_Int32Values = null;
                    m_UInt32Values = null;
                    m_SingleValues = null;
                    m_DateTimeValues = null;
                    break;
                case DataTypes.DataTypeInteger16:
                    if (m_TrendDescriptor.TrendDataType != DataTypes.DataTypeInteger16)
                    {
                        var errorMessage = string.Format("Incompatibility value types. SetValue Type = {0}, Trend Value Type = {1}", setValueType, m_TrendDescriptor.TrendDataType);
                        throw new Astd3DataFileException(errorMessage);
                    }
                    m_ByteValues = null;
                    m_SByteValues = null;
                    m_Int16Values = new Int16[m_MaxValuesCount];
                    m_UInt16Values = null;
                    m_Int32Values = null;
                    m_UInt32Values = null;
                    m_SingleValues = null;
                    m_DateTimeValues = null;
                    break;
                case DataTypes.DataTypeFloat:
                    if ((m_TrendDescriptor.TrendDataType != DataTypes.DataTypeFloat)
                        && (m_TrendDescriptor.TrendDataType != DataTypes.DataTypeUnsignedInteger16))
                    {
                        var errorMessage = string.Format("Incompatibility value types. SetValue Type = {0}, Trend Value Type = {1}", setValueType, m_TrendDescriptor.TrendDataType);
                        throw new Astd3DataFileException(errorMessage);
                    }
                    m_ByteValues = null;
                    m_SByteValues = null;
                    m_Int16Values = null;
                    m_UInt16Values = null;
                    m_Int32Values = null;
                    m_UInt32Values = null;
                    m_SingleValues = new float[m_MaxValuesCount];
                    m_DateTimeValues = null;
                    break;
                case DataTypes.DataTypeInteger:
                    if ((m_TrendDescriptor.TrendDataType != DataTypes.DataTypeInteger)
                        && (m_TrendDescriptor.TrendDataType != DataTypes.DataTypeBoolean))
                    {
                        var errorMessage = string.Format("Incompatibility value types. SetValue Type = {0}, Trend Value Type = {1}", setValueType, m_TrendDescriptor.TrendDataType);
                        throw new Astd3DataFileException(errorMessage);
                    }
                    m_ByteValues = null;
                    m_SByteValues = null;
                    m_Int16Values = null;
                    m_UInt16Values = null;
                    m_Int32Values = new int[m_MaxValuesCount];
                    m_UInt32Values = null;
                    m_SingleValues = null;
                    m_DateTimeValues = null;
                    break;
                case DataTypes.DataTypeUnsignedInteger:
                    if ((m_TrendDescriptor.TrendDataType != DataTypes.DataTypeUnsignedInteger)
                        && (m_TrendDescriptor.TrendDataType != DataTypes.DataTypeBoolean))
                    {
                        var errorMessage = string.Format("Incompatibility value types. SetValue Type = {0}, Trend Value Type = {1}", setValueType, m_TrendDescriptor.TrendDataType);
                        throw new Astd3DataFileException(errorMessage);
                    }
                    m_ByteValues = null;
                    m_SByteValues = null;
                    m_Int16Values = null;
                    m_UInt16Values = null;
                    m_Int32Values = null;
                    m_UInt32Values = new UInt32[m_MaxValuesCount];
                    m_SingleValues = null;
                    m_DateTimeValues = null;
                    break;
                case DataTypes.DataTypeUnsignedInteger16:
                    if ((m_TrendDescriptor.TrendDataType != DataTypes.DataTypeUnsignedInteger16)
                        && (m_TrendDescriptor.TrendDataType != DataTypes.DataTypeFloat))
                    {
                        var errorMessage = string.Format("Incompatibility value types. SetValue Type = {0}, Trend Value Type = {1}", setValueType, m_TrendDescriptor.TrendDataType);
                        throw new Astd3DataFileException(errorMessage);
                    }
                    m_ByteValues = null;
                    m_SByteValues = null;
                    m_Int16Values = null;
                    m_UInt16Values = new UInt16[m_MaxValuesCount];
                    m_Int32Values = null;
                    m_UInt32Values = null;
                    m_SingleValues = null;
                    m_DateTimeValues = null;
                    break;
                case DataTypes.DataTypeFileTime:
                    if (m_TrendDescriptor.TrendDataType != DataTypes.DataTypeFileTime)
                    {
                        var errorMessage = string.Format("Incompatibility value types. SetValue Type = {0}, Trend Value Type = {1}", setValueType, m_TrendDescriptor.TrendDataType);
                        throw new Astd3DataFileException(errorMessage);
                    }
                    m_ByteValues = null;
                    m_SByteValues = null;
                    m_Int16Values = null;
                    m_UInt16Values = null;
                    m_Int32Values = null;
                    m_UInt32Values = null;
                    m_SingleValues = null;
                    m_DateTimeValues = new long[m_MaxValuesCount];
                    break;
            }
        }

        /// <summary>
        /// Positions m_File at ParamDescriptorOffset and serialises the whole descriptor there.
        /// This is how WriteValuesCount changes made by the Insert methods reach the file.
        /// </summary>
        private void UpdateTrendParameterDescriptor()
        {
            m_File.CurrentDataPosition = (uint)m_ParamTag.ParamDescriptorOffset;    
            var st = new Astd3FileStream(m_File, 1251u);
            m_TrendDescriptor.WriteToStream(st);
        }

        /// <summary>
        /// Used when a stored data section has size 0. It drops the typed arrays and gives the
        /// trend's own type an empty array, so the matching getter returns a zero-length array
        /// rather than null. Boolean trends get an empty int array, matching how their values are
        /// held; an unknown type throws.
        /// </summary>
        private void InitEmptyData()
        {
            m_ByteValues = null;
            m_SByteValues = null;
            m_Int16Values = null;
            m_Int32Values = null;
            m_UInt16Values = null;
            m_UInt32Values = null;
            m_SingleValues = null;
            switch (m_TrendDescriptor.TrendDataType)
            {
                case DataTypes.DataTypeByte:
                    m_ByteValues = new byte[0];
                    break;
                case DataTypes.DataTypeSByte:
                    m_SByteValues = new sbyte[0];
                    break;
                case DataTypes.DataTypeInteger16:
                    m_Int16Values = new short[0];
                    break;
                case DataTypes.DataTypeFloat:
                    m_SingleValues = new float[0];
                    break;
                case DataTypes.DataTypeInteger:
                case DataTypes.DataTypeBoolean:
                    m_Int32Values = new int[0];
                    break;
                case DataTypes.DataTypeUnsignedInteger:
                    m_UInt32Values = new uint[0];
                    break;
                case DataTypes.DataTypeUnsignedInteger16:
                    m_UInt16Values = new ushort[0];
                    break;
                case DataTypes.DataTypeFileTime:
                    m_DateTimeValues = new long[0];
                    break;
                default:
                    throw new NotSupportedException("Unknown trend value type");
            }
        }

        /// <summary>
        /// Serialises the whole block: the 17-byte prefix, then the value bytes, validities and
        /// states, each LZ4-packed when UseDataCompression is set. The sizes in the prefix are the
        /// byte counts actually written, whether packed or not.
        /// </summary>
        internal void WriteToStream(Astd3Stream stream)
        {   // stream - after 11+length parameter bytes
            // After SetValues the value bytes cover MaxValuesCount values; after a load they cover
            // the WriteValuesCount values that were read.
            byte[] buf = GetDataBuffer();
            if (m_UseDataCompression)
            {
                byte[] bufPacked;
                PackByteBuffer(buf, out bufPacked);
                buf = bufPacked;
            }

            uint overallSize;
            uint dataSize = (uint)buf.Length;
            uint validitySize = 0;
            uint stateSize = 0;
            
            // Flag bits are 1 for values, 2 for validities and 4 for states; the readers and
            // Insert methods test these same bits.
            byte compression = 0;
            if (m_UseDataCompression)
                compression |= 0x01;

            overallSize = dataSize;

            sbyte[] validities = m_Validities;
            sbyte[] states = m_States;

            // Validities and states are written only when their arrays exist. Otherwise their
            // sizes stay 0, which the readers turn into default entries.
            if (m_Validities != null)
            {
                if (m_UseDataCompression)
                {
                    compression |= 0x02;
                    sbyte[] validitiesPacked;
                    PackByteBuffer(m_Validities, out validitiesPacked);
                    validities = validitiesPacked;
                }

                validitySize = (uint)validities.Length;
                overallSize += validitySize;
            }

            if (m_States != null)
            {
                if (m_UseDataCompression)
                {
                    compression |= 0x04;
                    sbyte[] statesPacked;
                    PackByteBuffer(m_States, out statesPacked);
                    states = statesPacked;
                }

                stateSize = (uint)states.Length;
                overallSize += stateSize;
            }

            // The overall size counts everything after its own 4 bytes: 13 prefix bytes plus the
            // three sections. For example, an unpacked Float trend with capacity 100 gives 400 +
            // 100 + 100 + 13 = 613, and 617 bytes are written in total.
            overallSize += DataPrefixSize - 4u;

            // The field order must match ReadFromStream, ReadUncompressedDataFromFile and the
            // Insert methods, which read the prefix at fixed positions.
            stream.Write(overallSize);
            stream.Write(compression);
            stream.Write(dataSize);
            stream.Write(validitySize);
            stream.Write(stateSize);
            stream.Write(buf);
            
            if (m_Validities != null)
            {
                stream.Write(validities);
            }
            if (m_States != null)
            {
                stream.Write(states);
            }            
        }

        /// <summary>
        /// Turns a value index into a byte offset inside the data section. For Boolean trends it is
        /// the byte holding the bit; for example, index 13 gives byte 1.
        /// </summary>
        private uint GetDataPosition(uint index)
        {
            switch (m_TrendDescriptor.TrendDataType)
            {
                case DataTypes.DataTypeBoolean:
                    return index / NUMBER_BITS_IN_BYTE;
                case DataTypes.DataTypeByte:
                case DataTypes.DataTypeSByte:
                    return index;
                case DataTypes.DataTypeInteger16:
                case DataTypes.DataTypeUnsignedInteger16:
                    return (uint)index * 2;
                case DataTypes.DataTypeFloat:
                    return (uint)index * 4;
                case DataTypes.DataTypeInteger:
                case DataTypes.DataTypeUnsignedInteger:
                    return (uint)index * 4;
                case DataTypes.DataTypeFileTime:
                    return (uint)index * 8;
                default:
                    throw new NotSupportedException("Unknown trend value type");
            }
        }

        /// <summary>
        /// Positions at a byte offset counted from the start of the data section, past the 17-byte
        /// prefix; used for validity and state positions.
        /// </summary>
        private void SeekToDataOffset(uint pos)
        {
            m_File.CurrentDataPosition = (uint)m_ParamTag.DataOffset + DataPrefixSize + pos;
        }

        /// <summary>
        /// Positions at the byte holding value insertIndex. On Boolean trends that byte also holds
        /// up to seven other values' bits.
        /// </summary>
        internal void SeekToValueIndex(uint insertIndex)
        {
            m_File.CurrentDataPosition = (uint)m_ParamTag.DataOffset + DataPrefixSize + GetDataPosition(insertIndex);
        }

        /// <summary>
        /// Scales m_SingleValues into the integer range using k = (MaxFloat - MinFloat) / (MaxInt -
        /// MinInt) and int = MinInt + (float - MinFloat) / k, rounded. For example, floats 0..100
        /// and ints 0..1000 give k = 0.1, so 25.0 becomes 250. It throws when the descriptor has no
        /// float boundaries, and k stays 0 when MaxInt equals MinInt.
        /// </summary>
        private ushort[] ConvertSingleToUInt16Values()
        {
            if (m_TrendDescriptor.FloatBoundaries == null)
            {
                throw new Astd3DataFileException(ResourceLoaderStr.GetString("UndefinedFloatAges"));
            }

            var buf = new ushort[m_SingleValues.Length];
            var k = (float)0;
            if (m_TrendDescriptor.IntBoundaries.MaxInt != m_TrendDescriptor.IntBoundaries.MinInt)
            {
                k = ((float)(m_TrendDescriptor.FloatBoundaries.MaxFloat - m_TrendDescriptor.FloatBoundaries.MinFloat) / (float)(m_TrendDescriptor.IntBoundaries.MaxInt - m_TrendDescriptor.IntBoundaries.MinInt));
            }
            for (var i = 0; i < m_SingleValues.Length; i++)
            {
                var b = m_TrendDescriptor.IntBoundaries.MinInt + (m_SingleValues[i] - m_TrendDescriptor.FloatBoundaries.MinFloat) / k;
                // Math.Round without a mode rounds halves to even, so 2.5 becomes 2 and 3.5
                // becomes 4.
                buf[i] = (ushort)Math.Round((double)b);
            }
            return buf;
        }
        
        /// <summary>
        /// Shorthand for the Boolean-aware overload with no seed byte and no bit offset.
        /// </summary>
        private byte[] GetDataBuffer()
        {
            return GetDataBuffer(0, 0);
        }

        /// <summary>
        /// Turns the in-memory values of the trend's type into the bytes stored on disk. When the
        /// matching array is null, it returns a zero-filled buffer for MaxValuesCount values;
        /// otherwise the buffer covers the array's own length. The two arguments are read only in
        /// the Boolean branch: the first seeds byte 0 and the second shifts the bit position of the
        /// first value.
        /// </summary>
        private byte[] GetDataBuffer(byte oldBoolPackedByte, byte booleanOffset)
        {
            byte[] buf;
            switch (m_TrendDescriptor.TrendDataType)
            {
                case DataTypes.DataTypeBoolean:
                    // Boolean values come from m_Int32Values. If only m_UInt32Values exists, up to
                    // MaxValuesCount of them are copied over, and the new int array stays in the
                    // field for later calls.
                    if (m_Int32Values == null)
                    {
                        m_Int32Values = new int[m_MaxValuesCount];
                        if (m_UInt32Values != null)
                            Buffer.BlockCopy(m_UInt32Values, 0, m_Int32Values, 0, 4 * Math.Min(m_UInt32Values.Length, m_MaxValuesCount));
                    }
                    // Bits are OR-ed in, so a zero value leaves existing bits set. For example,
                    // values 1,0,1,1,0,0,0,0,1 with offset 0 give two bytes, 13 and 1.
                    buf = new byte[GetBufferSize(m_Int32Values.Length)];
                    if (buf.Length > 0)
                        buf[0] = oldBoolPackedByte;
                    var doubBytePos = -1;
                    for (var i = 0; i < m_Int32Values.Length; i++)
                    {
                        var currentValueInBytePos = (i + booleanOffset) % NUMBER_BITS_IN_BYTE;
                        // A new byte starts each time the bit position wraps to 0. doubBytePos
                        // begins at -1, so the first wrap selects byte 0.
                        if (currentValueInBytePos == 0)
                        {
                            doubBytePos++;
                        }
                        byte currentValueInBooleanByte = (m_Int32Values[i] != 0) ? (byte)1 : (byte)0;
                        currentValueInBooleanByte = (byte)(currentValueInBooleanByte << currentValueInBytePos);
                        buf[doubBytePos] = (byte)(buf[doubBytePos] | currentValueInBooleanByte);
                    }
                    break;
                case DataTypes.DataTypeByte:
                    // Returns the field array itself, not a copy, so packing or writing works on
                    // the same array the getters hand out.
                    return m_ByteValues ?? new byte[GetBufferSize(m_MaxValuesCount)];
                case DataTypes.DataTypeSByte:
                    if (m_SByteValues == null)
                    {
                        return new byte[GetBufferSize(m_MaxValuesCount)];
                    }
                    buf = new byte[GetBufferSize(m_SByteValues.Length)];
                    Buffer.BlockCopy(m_SByteValues, 0, buf, 0, m_SByteValues.Length);
                    break;
                case DataTypes.DataTypeInteger16:
                    if (m_Int16Values == null)
                    {
                        return new byte[GetBufferSize(m_MaxValuesCount)];
                    }
                    buf = new byte[GetBufferSize(m_Int16Values.Length)];
                    Buffer.BlockCopy(m_Int16Values, 0, buf, 0, 2 * m_Int16Values.Length);
                    break;
                case DataTypes.DataTypeUnsignedInteger16:
                    // On UInt16 trends, floats given through SetValues(float[]) are scaled here,
                    // and the result is kept in m_UInt16Values for later calls.
                    if (m_UInt16Values == null && m_SingleValues != null)
                    {
                        m_UInt16Values = ConvertSingleToUInt16Values();
                    }
                    if (m_UInt16Values == null)
                    {
                        return new byte[GetBufferSize(m_MaxValuesCount)];
                    }
                    buf = new byte[GetBufferSize(m_UInt16Values.Length)];
                    Buffer.BlockCopy(m_UInt16Values, 0, buf, 0, 2 * m_UInt16Values.Length);
                    break;
                case DataTypes.DataTypeInteger:
                    if (m_Int32Values == null)
                    {
                        return new byte[GetBufferSize(m_MaxValuesCount)];
                    }
                    buf = new byte[GetBufferSize(m_Int32Values.Length)];
                    Buffer.BlockCopy(m_Int32Values, 0, buf, 0, 4 * m_Int32Values.Length);
                    break;
                case DataTypes.DataTypeUnsignedInteger:
                    if (m_UInt32Values == null)
                    {
                        return new byte[GetBufferSize(m_MaxValuesCount)];
                    }
                    buf = new byte[GetBufferSize(m_UInt32Values.Length)];
                    Buffer.BlockCopy(m_UInt32Values, 0, buf, 0, 4 * m_UInt32Values.Length);
                    break;
                case DataTypes.DataTypeFloat:
                    if ((m_UInt16Values == null) && (m_SingleValues == null))
                    {
                        return new byte[GetBufferSize(m_MaxValuesCount)];
                    }
                    
                    // Ushorts held for a Float trend are converted to floats through the
                    // boundaries, and the 4-byte-per-value buffer is filled from the converted
                    // array.
                    if (m_UInt16Values != null)
                    {
                        buf = new byte[GetBufferSize(m_UInt16Values.Length)];
                        Buffer.BlockCopy(ConvertUInt16ToFloat(m_UInt16Values, m_TrendDescriptor.IntBoundaries, m_TrendDescriptor.FloatBoundaries), 0, buf, 0, buf.Length);
                        return  buf;
                    }
                 
                    buf = new byte[4 * m_SingleValues.Length];
                    Buffer.BlockCopy(m_SingleValues, 0, buf, 0, 4 * m_SingleValues.Length);
                    break;
                case DataTypes.DataTypeFileTime:
                    if (m_DateTimeValues == null)
                    {
                        return new byte[GetBufferSize(m_MaxValuesCount)];
                    }
                    buf = new byte[GetBufferSize(m_DateTimeValues.Length)];
                    Buffer.BlockCopy(m_DateTimeValues, 0, buf, 0, 8 * m_DateTimeValues.Length);
                    break;
                default:
                    throw new NotSupportedException("Unknown trend value type");
            }
            return buf;
        }

        /// <summary>
        /// Bytes needed for a number of values of the trend's type. Boolean rounds up, so 9 values
        /// need 2 bytes.
        /// </summary>
        private int GetBufferSize(int valuesCount)
        {
            switch (m_TrendDescriptor.TrendDataType)
            {
                    case DataTypes.DataTypeBoolean:
                    return (int)Math.Ceiling((double)valuesCount / NUMBER_BITS_IN_BYTE);
                    case DataTypes.DataTypeByte:
                    case DataTypes.DataTypeSByte:
                    return valuesCount;
                    case DataTypes.DataTypeFloat:
                    return valuesCount * 4;
                    case DataTypes.DataTypeInteger16:
                    case DataTypes.DataTypeUnsignedInteger16:
                    return valuesCount * 2;
                    case DataTypes.DataTypeInteger:
                    case DataTypes.DataTypeUnsignedInteger:
                    return valuesCount * 4;
                    case DataTypes.DataTypeFileTime:
                    return valuesCount * 8;
                    default:
                    throw new NotSupportedException("Unknown trend value type");
            }
        }

        /// <summary>
        /// LZ4 block compression through LZ4Sharp, with a new compressor on each call.
        /// </summary>
        private static void PackByteBuffer(byte[] src, out byte[] dst)
        {
            ILZ4Compressor compressor = new LZ4Compressor32();
            dst = compressor.Compress(src);
        }

        /// <summary>
        /// Inverse of PackByteBuffer; used when the block flags mark a section as packed.
        /// </summary>
        private static void UnpackByteBuffer(byte[] src, out byte[] dst)
        {
            LZ4Decompressor32 decompressor = new LZ4Decompressor32();
            dst = decompressor.Decompress(src);
        }

        /// <summary>
        /// The signed-byte wrappers copy raw bit patterns to and from byte arrays with
        /// Buffer.BlockCopy, so negative values keep their exact bytes through packing.
        /// </summary>
        private static void PackByteBuffer(sbyte[] src, out sbyte[] dst)
        {
            byte[] buffIn = new byte[src.Length];
            Buffer.BlockCopy(src, 0, buffIn, 0, src.Length);

            byte[] buffOut;

            PackByteBuffer(buffIn, out buffOut);

            dst = new sbyte[buffOut.Length];
            Buffer.BlockCopy(buffOut, 0, dst, 0, buffOut.Length);
        }


        private static void UnpackByteBuffer(sbyte[] src, out sbyte[] dst)
        {
            byte[] buffIn = new byte[src.Length];
            Buffer.BlockCopy(src, 0, buffIn, 0, src.Length);

            byte[] buffOut;

            UnpackByteBuffer(buffIn, out buffOut);

            dst = new sbyte[buffOut.Length];
            Buffer.BlockCopy(buffOut, 0, dst, 0, buffOut.Length);
        }

        /// <summary>
        /// A zero size means the section was stored empty; the typed array is then set to an empty
        /// one instead of reading.
        /// </summary>
        private void ReadValuesFromStream(Astd3Stream stream, uint size, int count, bool compressed)
        {
            if (size != 0)
            {
                ReadData(stream, size, count, compressed);
            }
            else
                InitEmptyData();
        }

        /// <summary>
        /// Reads size bytes of validities and unpacks them when flagged; the unpacked length can
        /// differ from size. With size 0 it fills count slots with ValidityDataTypeGood instead and
        /// leaves m_HaveValidities false.
        /// </summary>
        private void ReadValiditiesFromStream(Astd3Stream stream, uint size, int count, bool compressed)
        {
            if (size != 0)
            {
                m_Validities = new sbyte[size];
                stream.Read(size, out m_Validities);

                if (compressed)
                {
                    sbyte[] buffUnpacked;
                    UnpackByteBuffer(m_Validities, out buffUnpacked);

                    m_Validities = buffUnpacked;
                }
                m_HaveValidities = true;
            }
            else
            {
                m_Validities = new sbyte[count];
                for (var i = 0; i < m_Validities.Length; i++)
                {
                    m_Validities[i] = (sbyte)ValidityDataTypes.ValidityDataTypeGood;
                }
            }
        }

        /// <summary>
        /// Same as the validity reader, for states: stored bytes set m_HaveStates, while a zero
        /// size gives count slots of EventStatusTypePassive and leaves the flag false.
        /// </summary>
        private void ReadStatesFromStream(Astd3Stream stream, uint size, int count, bool compressed)
        {
            if (size != 0)
            {
                m_States = new sbyte[size];
                stream.Read(size, out m_States);
                m_HaveStates = true;

                if (compressed)
                {
                    sbyte[] buffUnpacked;
                    UnpackByteBuffer(m_States, out buffUnpacked);

                    m_States = buffUnpacked;
                }
            }
            else
            {
                m_States = new sbyte[count];
                for (var i = 0; i < m_States.Length; i++)
                {
                    m_States[i] = (sbyte)EventStatusTypes.EventStatusTypePassive;
                }
            }
        }

        /// <summary>
        /// Loads the values for indices startIndex..endIndex-1 straight from the file, without
        /// reading the whole block. Any packed section throws, and so does a Boolean range whose
        /// ends aren't multiples of 8.
        /// </summary>
        internal  void ReadUncompressedDataFromFile(uint startIndex, uint endIndex)
        {
            if (m_TrendDescriptor.TrendDataType == DataTypes.DataTypeBoolean
                && (startIndex % NUMBER_BITS_IN_BYTE != 0 || endIndex % NUMBER_BITS_IN_BYTE != 0))
            {
                throw new NotImplementedException("m_TrendDescriptor.TrendDataType == DataTypes.DataTypeBoolean && (startIndex % NUMBER_BITS_IN_BYTE != 0 || endIndex % NUMBER_BITS_IN_BYTE != 0)");
            }

            m_File.CurrentDataPosition = (uint)m_ParamTag.DataOffset;

            var pos = 0;
            byte[] data = null;
            // Reads the 17-byte prefix in one go and parses its fields with BitConverter at
            // offsets 0, 4, 5, 9 and 13.
            m_File.ReadData(DataPrefixSize, out data);
            uint overallSize = BitConverter.ToUInt32(data, pos);
            pos += 4;
            var pack = data[pos];
            pos += 1;
            var dataCompressed = ((pack & 1u) != 0);
            var validityCompressed = ((pack & 2u) != 0);
            var stateCompressed = ((pack & 4u) != 0);

            if (dataCompressed || validityCompressed || stateCompressed)
            {
                throw new NotSupportedException("dataCompressed || validityCompressed || stateCompressed");
            }

            uint dataSectionSize = BitConverter.ToUInt32(data, pos);
            pos += 4;
            uint validitySize = BitConverter.ToUInt32(data, pos);
            pos += 4;
            uint stateSize = BitConverter.ToUInt32(data, pos);

            // The number of values in the range; endIndex itself is excluded.
            var count = (int)(endIndex - startIndex);
            var startDataPosition = GetDataPosition(startIndex);

            // Bytes from the start position to the end of the data section; the value reader then
            // keeps only count values. For example, an Int32 trend with a 400-byte section, start
            // 10 and end 20 gives offset 40 and 360 bytes read, of which 40 are copied into 10
            // ints.
            var dataCountOfBytes = dataSectionSize - startDataPosition;

            // A missing validity or state section reads 0 bytes, which the readers turn into count
            // default entries.
            var validitiesCount = (uint)(count);
            if (validitySize == 0)
                validitiesCount = 0;

            var statesCount = (uint)(count);
            if (stateSize == 0)
                statesCount = 0;

            SeekToDataOffset(startDataPosition);
            m_File.ReadData(dataCountOfBytes, out data);
            var stData = new Astd3MemoryStream(data, 1251u);
            ReadValuesFromStream(stData, dataCountOfBytes, count, false);
            
            // Validities sit right after the data section, one byte per index, so startIndex is
            // both the index and the byte offset.
            SeekToDataOffset(dataSectionSize + startIndex);
            m_File.ReadData(validitiesCount, out data);
            var stVali = new Astd3MemoryStream(data, 1251u);
            ReadValiditiesFromStream(stVali, validitiesCount, count, false);
            
            // States follow the whole validity section, so validitySize is added whatever range
            // was requested.
            SeekToDataOffset(dataSectionSize + validitySize + startIndex);
            m_File.ReadData(statesCount, out data);
            var stStat = new Astd3MemoryStream(data, 1251u);
            ReadStatesFromStream(stStat, statesCount, count, false);
        }

        /// <summary>
        /// Reads a block from just after its overall-size field: the flags byte, the three section
        /// sizes, then the sections. Each section is read as WriteValuesCount values. The three
        /// reads must stay in this order because the sections follow one another on the stream.
        /// </summary>
        internal  void ReadFromStream(Astd3Stream stream)
        {   // stream - after 11+length parameter bytes
            var pack = stream.ReadByte();
            var dataPacked = ((pack & 1u) != 0);
            var validitiesPacked = ((pack & 2u) != 0);
            var statesPacked = ((pack & 4u) != 0);
            
            uint dataSectionSize = stream.ReadUInt32();
            uint validitySize = stream.ReadUInt32();
            uint stateSize = stream.ReadUInt32();

            ReadValuesFromStream(stream, dataSectionSize, m_TrendDescriptor.WriteValuesCount, dataPacked);
            ReadValiditiesFromStream(stream, validitySize, m_TrendDescriptor.WriteValuesCount, validitiesPacked);
            ReadStatesFromStream(stream, stateSize, m_TrendDescriptor.WriteValuesCount, statesPacked);
        }
        
        /// <summary>
        /// Reads dataSectionSize bytes, unpacks them when flagged, and copies the first count
        /// values into a new array of the trend's type. The source must hold at least
        /// GetBufferSize(count) bytes, or BlockCopy throws ArgumentException. A type outside the
        /// listed cases reads nothing and leaves the arrays as they were.
        /// </summary>
        private void ReadData(Astd3Stream stream, uint dataSectionSize, int count, bool compressed)
        {
            byte[] buf, bufUnpacked;
            switch (m_TrendDescriptor.TrendDataType)
            {
                case DataTypes.DataTypeBoolean:
                    m_Int32Values = new int[count];
                    stream.Read(dataSectionSize, out buf);

                    if (compressed)
                    {
                        UnpackByteBuffer(buf, out bufUnpacked);
                        buf = bufUnpacked;
                    }

                    // Value i is bit i % 8 of byte i / 8; for example, a stored byte 13 yields
                    // 1,0,1,1,0,0,0,0.
                    for (var i = 0; i < count; i++)
                    {
                        var doubleByte = i / NUMBER_BITS_IN_BYTE;
                        var valueInByte = i % NUMBER_BITS_IN_BYTE; // 0.. 7
                        var toFieldByte = buf[doubleByte];
                        m_Int32Values[i] = ((byte)((toFieldByte >> valueInByte) & 1u));
                    }
                    break;
                case DataTypes.DataTypeByte:
                    // Byte trends keep the read or unpacked array as it is, so its length follows
                    // the section size rather than count.
                    stream.Read(dataSectionSize, out m_ByteValues);

                    if (compressed)
                    {
                        UnpackByteBuffer(m_ByteValues, out bufUnpacked);
                        m_ByteValues = bufUnpacked;
                    }
                    break;
                case DataTypes.DataTypeSByte:
                    m_SByteValues = new sbyte[count];
                    stream.Read(dataSectionSize, out buf);

                    if (compressed)
                    {
                        UnpackByteBuffer(buf, out bufUnpacked);
                        buf = bufUnpacked;
                    }

                    Buffer.BlockCopy(buf, 0, m_SByteValues, 0, GetBufferSize(count));
                    break;
                case DataTypes.DataTypeInteger16:
                    m_Int16Values = new Int16[count];
                    stream.Read(dataSectionSize, out buf);

                    if (compressed)
                    {
                        UnpackByteBuffer(buf, out bufUnpacked);
                        buf = bufUnpacked;
                    }

                    Buffer.BlockCopy(buf, 0, m_Int16Values, 0, GetBufferSize(count));
                    break;
                case DataTypes.DataTypeUnsignedInteger16:
                    m_UInt16Values = new ushort[count];
                    stream.Read(dataSectionSize, out buf);

                    if (compressed)
                    {
                        UnpackByteBuffer(buf, out bufUnpacked);
                        buf = bufUnpacked;
                    }

                    Buffer.BlockCopy(buf, 0, m_UInt16Values, 0, GetBufferSize(count));
                    break;
                case DataTypes.DataTypeFloat:
                    m_SingleValues = new float[count];
                    stream.Read(dataSectionSize, out buf);

                    if (compressed)
                    {
                        UnpackByteBuffer(buf, out bufUnpacked);
                        buf = bufUnpacked;
                    }

                    Buffer.BlockCopy(buf, 0, m_SingleValues, 0, GetBufferSize(count));
                    break;
                case DataTypes.DataTypeInteger:
                    m_Int32Values = new int[count];
                    stream.Read(dataSectionSize, out buf);

                    if (compressed)
                    {
                        UnpackByteBuffer(buf, out bufUnpacked);
                        buf = bufUnpacked;
                    }

                    Buffer.BlockCopy(buf, 0, m_Int32Values, 0, GetBufferSize(count));
                    break;
                case DataTypes.DataTypeUnsignedInteger:
                    m_UInt32Values = new uint[count];
                    stream.Read(dataSectionSize, out buf);

                    if (compressed)
                    {
                        UnpackByteBuffer(buf, out bufUnpacked);
                        buf = bufUnpacked;
                    }

                    Buffer.BlockCopy(buf, 0, m_UInt32Values, 0, GetBufferSize(count));
                    break;
                case DataTypes.DataTypeFileTime:
                    m_DateTimeValues = new long[count];
                    stream.Read(dataSectionSize, out buf);

                    if (compressed)
                    {
                        UnpackByteBuffer(buf, out bufUnpacked);
                        buf = bufUnpacked;
                    }

                    Buffer.BlockCopy(buf, 0, m_DateTimeValues, 0, GetBufferSize(count));
                    break;
            }
        }

        /// <summary>
        /// Returns the values as floats for Float, Int16 and UInt16 trends; other types throw
        /// ArgumentException. Int16 and UInt16 values are converted anew on each call. A Float
        /// trend held as ushorts is converted once and cached in m_SingleValues.
        /// </summary>
        public float[] GetFloatValues()
        {
            switch (m_TrendDescriptor.TrendDataType)
            {
                case DataTypes.DataTypeFloat:
                    if (m_SingleValues == null)
                    {
                        if (m_UInt16Values == null)
                        {
                            return new float[0];
                        }
                        if (m_TrendDescriptor.FloatBoundaries == null)
                            throw new Astd3DataFileException(ResourceLoaderStr.GetString("UndefinedFloatAges"));
                        // The result is sized to WriteValuesCount, so m_UInt16Values needs at
                        // least that many entries. With ints 0..1000 and floats 0..100, a stored
                        // 250 becomes 25.
                        m_SingleValues = new float[m_TrendDescriptor.WriteValuesCount];
                        float k = 0;
                        if (m_TrendDescriptor.IntBoundaries.MaxInt != m_TrendDescriptor.IntBoundaries.MinInt)
                        {
                            k = (m_TrendDescriptor.FloatBoundaries.MaxFloat - m_TrendDescriptor.FloatBoundaries.MinFloat) /
                                (m_TrendDescriptor.IntBoundaries.MaxInt - m_TrendDescriptor.IntBoundaries.MinInt);
                        }
                        for (var i = 0; i < m_SingleValues.Length; i++)
                        {
                            m_SingleValues[i] = m_TrendDescriptor.FloatBoundaries.MinFloat + (m_UInt16Values[i] - m_TrendDescriptor.IntBoundaries.MinInt) * k;
                        }
                        return m_SingleValues;
                    }
                    return m_SingleValues;
                case DataTypes.DataTypeInteger16:
                    if (m_Int16Values == null)
                    {
                        return new float[0];
                    }
                    return ConvertInt16ToFloat(m_Int16Values, m_TrendDescriptor.IntBoundaries, m_TrendDescriptor.FloatBoundaries);
                case DataTypes.DataTypeUnsignedInteger16:
                    if (m_UInt16Values == null)
                    {
                        return new float[0];
                    }
                    return ConvertUInt16ToFloat(m_UInt16Values, m_TrendDescriptor.IntBoundaries, m_TrendDescriptor.FloatBoundaries);
                default:
                    throw new ArgumentException("Trend contain non-float values");
            }
        }

        /// <summary>
        /// These getters hand out the internal arrays themselves. A result can be null when the
        /// type isn't held, or empty after an empty section, and changing it changes what
        /// WriteToStream writes.
        /// </summary>
        public  byte[] GetByteValues()
        {
            return m_ByteValues;
        }
        public  sbyte[] GetSByteValues()
        {
            return m_SByteValues;
        }
        public  short[] GetInt16Values()
        {
            return m_Int16Values;
        }
        public  int[] GetInt32Values()
        {
            return m_Int32Values;
        }
        public  ushort[] GetUInt16Values()
        {
            return m_UInt16Values;
        }
        public  uint[] GetUInt32Values()
        {
            return m_UInt32Values;
        }
        public  long[] GetDateTimeValues()
        {
            return m_DateTimeValues;
        }
        public  sbyte[] GetValidities()
        {
            return m_Validities;
        }
        public  sbyte[] GetStates()
        {
            return m_States;
        }

        /// <summary>
        /// Maps ushort v to MinFloat + (v - MinInt) * k, with the same k as
        /// ConvertSingleToUInt16Values. Without float boundaries, the integers are copied as floats
        /// unchanged. When MinInt equals MaxInt, every result is MinFloat.
        /// </summary>
        private float[] ConvertUInt16ToFloat(IList<UInt16> values, IIntBoundaries intBoundaries, IFloatBoundaries floatBoundaries)
        {
            if (values == null)
            {
                return new float[0];
            }

            var buf = new float[values.Count];
            if (floatBoundaries == null)
            {
                for (var i = 0; i < buf.Length; i++)
                {
                    buf[i] = m_UInt16Values[i];
                }
            }
            else
            {
                float k = 0;
                if (intBoundaries.MinInt != intBoundaries.MaxInt)
                {
                    k = (floatBoundaries.MaxFloat - floatBoundaries.MinFloat) / (intBoundaries.MaxInt - intBoundaries.MinInt);
                }
                for (var i = 0; i < buf.Length; i++)
                {
                    buf[i] = floatBoundaries.MinFloat + (values[i] - intBoundaries.MinInt) * k;
                }
            }
            return buf;
        }

        /// <summary>
        /// Same mapping for signed 16-bit values. For example, ints -100..100 and floats -1..1 give
        /// k = 0.01, so 50 becomes 0.5.
        /// </summary>
        private float[] ConvertInt16ToFloat(IList<Int16> values, IIntBoundaries intBoundaries, IFloatBoundaries floatBoundaries)
        {
            if (values == null)
            {
                return new float[0];
            }
            var buf = new float[values.Count];
            if (floatBoundaries == null)
            {
                for (var i = 0; i < buf.Length; i++)
                {
                    buf[i] = values[i];
                }
            }
            else
            {
                float k = 0;
                if (intBoundaries.MinInt != intBoundaries.MaxInt)
                {
                    k = (floatBoundaries.MaxFloat - floatBoundaries.MinFloat) / (intBoundaries.MaxInt - intBoundaries.MinInt);
                }
                for (var i = 0; i < buf.Length; i++)
                {
                    buf[i] = floatBoundaries.MinFloat + (values[i] - intBoundaries.MinInt) * k;
                }
            }
            return buf;
        }

        /// <summary>
        /// Loads the stored block. It reads the 4-byte overall size at DataOffset, then that many
        /// more bytes: the flags, the three sizes and all sections. ReadFromStream starts at the
        /// flags byte, so the second read has to begin right after the size field.
        /// </summary>
        private void ReadValuesAtWriteMode()
        {
           m_File.CurrentDataPosition = (uint)m_ParamTag.DataOffset;
           byte[] buffer = null, data = null;
           m_File.ReadData(4, out buffer);
           var overallSize = BitConverter.ToUInt32(buffer, 0);
    
           m_File.ReadData(overallSize, out data);
           var astd3Stream = new Astd3MemoryStream(data, 1251u);
           ReadFromStream( astd3Stream);
        }


        #endregion
    }
}
