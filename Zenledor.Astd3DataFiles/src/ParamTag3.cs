/*
 * Holds per-parameter bookkeeping for a trend file: a 64-bit tag, a CRC32, offsets of the
 * descriptor and data, a time span, a value range and the tag of the time source.
 * SetModifyFags(false) freezes the CRC32 setter, both offsets and the tag, while the times, range
 * and time tag stay writable. CalcCRC32 derives the checksum from a trend descriptor and resolves
 * tacho channel numbers from tag IDs. CalcEndTime derives EndTime from BeginTime, the sample count
 * and the time step.
 */
using System;
using Zenledor.DomainObjects;
using Zenledor.ParameterCRC32;
using Zenledor.TagConversionUtilsLib;

namespace Zenledor.Astd3DataFiles
{
  internal sealed class ParamTag3 : IParamTag3
  {
    private bool m_CanModify = true;
    private readonly Tag1 m_Tag64 = new Tag1(TagConverter.Invalid_Tag_Value);
    private uint m_CRC32;
    private ulong m_ParamDescriptorOffset;
    private ulong m_DataOffset;
    private DateTime m_BeginTime;
    private DateTime m_EndTime;
    /// <summary>
    /// Start at the opposite extremes of double, so a range that was never filled reads as MaxValue
    /// above MinValue.
    /// </summary>
    private double m_MinValue = Double.MaxValue;
    private double m_MaxValue = Double.MinValue;
    private Tag1 m_TimeTag = new Tag1(TagConverter.Invalid_Tag_Value);


    #region IParamTag3 Members

    public Tag1 Tag64
    {
      get { return m_Tag64; }
    }

    public uint CRC32
    {
      get { return m_CRC32; }
      internal set {
        CheckModify();
        m_CRC32 = value;
      }
    }

    public DateTime BeginTime
    {
      get { return m_BeginTime; }
      set { m_BeginTime = value; }
    }

    public DateTime EndTime
    {
      get { return m_EndTime; }
      internal set { m_EndTime = value; }
    }

    public double MinValue
    {
      get { return m_MinValue; }
      set { m_MinValue = value; }
    }

    public double MaxValue
    {
      get { return m_MaxValue; }
      set { m_MaxValue = value; }
    }

    public Tag1 TimeTag
    {
      get { return m_TimeTag; }
      set { m_TimeTag = value; }
    }

    public ulong ParamDescriptorOffset
    {
      get { return m_ParamDescriptorOffset; }
      set
      {
        CheckModify();
        m_ParamDescriptorOffset = value;
      }
    }

    public ulong DataOffset
    {
      get { return m_DataOffset; }
      set
      {
        CheckModify();
        m_DataOffset = value;
      }
    }

    #endregion


    /// <summary>
    /// Only the CRC32 setter and the two offset setters consult m_CanModify; Tag64 is locked
    /// through its own read-only switch, and passing true calls nothing on Tag64.
    /// </summary>
    public void SetModifyFags(bool canModify)
    {
      m_CanModify = canModify;
      if (!canModify) m_Tag64.EnableReadOnly();
    }

    #region Private methods

    /// <summary>
    /// A tacho parameter tag yields its channel directly. Otherwise the tag must split as a device
    /// data tag whose device tag is one of the three tacho device types, giving 1 to 3 plus the
    /// device type number shifted left by two. Example: TachoDeviceType2 with device type number 1
    /// gives 2 + 4 = 6. Any other tag throws.
    /// </summary>
    private static ushort GetTachoChannelNumber(long tagID)
    {
      ParameterTagIDs paramTagID = 0;
      ushort tachoChannelNumber = 0;
      if (!TagConverter.SplitTachoParameterTag(tagID, ref tachoChannelNumber, ref paramTagID))
      {
        ushort devTypeNumber = 0;
        DeviceTagIDs dtID = DeviceTagIDs.DeviceType;
        if (!TagConverter.SplitDeviceDataTag(tagID, ref devTypeNumber, ref dtID))
        {
          throw new ArgumentException("TagConverter.SplitDeviceDataTag()");
        }
        switch (dtID) //tachoChannelNumber is DeviceTagIDs.DeviceType in DeviceDataTag
        {
          case DeviceTagIDs.TachoDeviceType1:
            tachoChannelNumber = 1;
            break;
          case DeviceTagIDs.TachoDeviceType2:
            tachoChannelNumber = 2;
            break;
          case DeviceTagIDs.TachoDeviceType3:
            tachoChannelNumber = 3;
            break;

          default:
            throw new ArgumentOutOfRangeException("(TagConverter.DeviceTagIDs)tachoChannelNumber");
        }
        tachoChannelNumber += (ushort) (devTypeNumber << 2);
      }
      return tachoChannelNumber;
    }


    private void CheckModify()
    {
      if (!m_CanModify) throw new NotSupportedException("Param tag not allowed for modification");
    }
    #endregion


    #region Internal methods

    /// <summary>
    /// Picks the properties to checksum by descriptor kind. A relative band uses its RBProperties
    /// and tacho channel, and a remainder band uses its BProperties plus the properties and
    /// channels of every excluded band. A plain band uses BProperties, and anything else uses
    /// PProperties. It writes m_CRC32 directly, so it works even after the tag is locked.
    /// </summary>
    internal void CalcCRC32(ITrendDescriptor3 trendDescriptor)
    {
      IBandDescriptor3 band = trendDescriptor as IBandDescriptor3;
      IRelBandDescriptor3 relBand = trendDescriptor as IRelBandDescriptor3;
      IRemaiderBandDescriptor3 remaiderBand = trendDescriptor as IRemaiderBandDescriptor3;

      ParameterProperties paramProperties = trendDescriptor.PProperties;
      ushort tachoChannel = 0;
      RelBandProperties[] excludedBands = null;
      byte[] excludedChannels = null;
      if (relBand != null)
      {
        tachoChannel = GetTachoChannelNumber(relBand.TachoParameterTag.TagID);
        paramProperties = relBand.RBProperties;
      }
      else if (remaiderBand != null)
      {
        paramProperties = band.BProperties;
        excludedBands = new RelBandProperties[remaiderBand.ExcludedBands.Length];
        excludedChannels = new byte[remaiderBand.ExcludedBands.Length];
        for (int i = 0; i < remaiderBand.ExcludedBands.Length; i++)
        {
          IRelBandDescriptor3 descriptor = remaiderBand.ExcludedBands[i];
          excludedBands[i] = descriptor.RBProperties;
          // The channel number is narrowed to a byte for the checksum input.
          excludedChannels[i] = (byte)GetTachoChannelNumber(descriptor.TachoParameterTag.TagID);
        }
      }
      else if (band != null)
      {
        paramProperties = band.BProperties;
      }

      m_CRC32 = CalcParameterCRC32.CalcCRC32(
        paramProperties, trendDescriptor.SignalType, tachoChannel,
        excludedBands, excludedChannels);
    }


    /// <summary>
    /// valuesCount is widened to long before multiplying; for example 60 values at a one-second
    /// step of 10,000,000 ticks put EndTime 60 seconds after BeginTime.
    /// </summary>
    internal void CalcEndTime(int valuesCount, long timeStep)
    {
      m_EndTime = m_BeginTime.AddTicks(valuesCount * timeStep);
    }

    #endregion

  }
}
