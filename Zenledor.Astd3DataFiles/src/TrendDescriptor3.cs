/*
 * Describes one trend's layout and limits: sample count, time step, data and signal types, integer
 * and float boundaries, alarm and warning levels, parameter properties and, in subclasses, band
 * settings. Setters guarded by CheckModify are frozen by SetModifyFags(false), which also makes
 * the property, region and tag objects read-only. WriteToStream serialises the descriptor in a
 * fixed field order followed by an optional band header. ReadFromStream reads the same order back,
 * choosing the subclass from the stored band type before filling it. Both sides must change
 * together, since the stream carries no field names.
 */
using System;
using Zenledor.AstdFilesCommon;
using Zenledor.DomainObjects;

namespace Zenledor.Astd3DataFiles
{
  internal class TrendDescriptor3 : ITrendDescriptor3
  {
    /// <summary>
    /// Written in place of every NaN float; ReadFloatOrNaN maps it back to NaN, so absent
    /// boundaries and levels survive a round trip.
    /// </summary>
    private const uint m_FloatNotDefined = 0xFFFFFFFF;

    protected readonly Tag1 m_Tag = new Tag1();
    protected int m_OrderNumber;
    protected bool m_Compessed;
    protected long m_TimeStep = TimeSpan.FromSeconds(1).Ticks;
    protected int m_MaxValuesCount;
    protected int m_WriteValuesCount;
    protected DateTime m_FirstTime = DateTime.Now;
    protected bool m_CanModify = true;
    /// <summary>
    /// (SignalTypes)(-1) is the value until SignalType is assigned, and it is written and read like
    /// any other signal type.
    /// </summary>
    protected SignalTypes m_SignalType = (SignalTypes)(-1);
    protected DataTypes m_TrendDataType;
    protected TrendTypes m_TrendType;

    protected IIntBoundaries m_IntBoundaries;
    protected IFloatBoundaries m_FloatBoundaries;
    protected ParameterProperties m_PProperties = new ParameterProperties();
    protected readonly ParamRegionProperties m_Region = new ParamRegionProperties();
    protected string m_Description;

    protected float m_MinFloat = Single.NaN;
    protected float m_MaxFloat = Single.NaN;

    #region .ctor(), interface implementation
    internal TrendDescriptor3(int valuesCount, TrendTypes trendType, DataTypes trendDataType)
    {
      m_MaxValuesCount = valuesCount;
      m_TrendType = trendType;
      m_TrendDataType = trendDataType;
    }

    public int OrderNumber
    {
      get { return m_OrderNumber; }
      set
      {
        CheckModify();
        m_OrderNumber = value;
      }
    }

    public bool Compressed
    {
      get { return m_Compessed; }
      set { m_Compessed = value; }
    }

    public int MaxValuesCount
    {
      get { return m_MaxValuesCount; }
    }

    /// <summary>
    /// Only ever grows: assigning 5 after 10 leaves 10, and ReadFromStream relies on the starting 0
    /// to take the stored count.
    /// </summary>
    public int WriteValuesCount
    {
      get { return m_WriteValuesCount; }
      internal set
      {
        CheckModify();
        if (m_WriteValuesCount < value)
        {
          m_WriteValuesCount = value;
        }
      }
    }

    public IIntBoundaries IntBoundaries
    {
      get { return m_IntBoundaries; }
    }

    public IFloatBoundaries FloatBoundaries
    {
      get { return m_FloatBoundaries; }
    }

    public virtual ParameterProperties PProperties
    {
      get { return m_PProperties; }
    }

    public SignalTypes SignalType
    {
      get { return m_SignalType; }
      set
      {
        CheckModify();
        m_SignalType = value;
      }
    }

    public ParamRegionProperties Region
    {
      get { return m_Region; }
    }

    public long TimeStep
    {
      get { return m_TimeStep; }
      set
      {
        CheckModify();
        m_TimeStep = value;
      }
    }

    public DataTypes TrendDataType
    {
      get { return m_TrendDataType; }
    }

    public TrendTypes TrendType
    {
      get { return m_TrendType; }
    }

    public virtual BandTypes BandType
    {
      get { return (BandTypes)(-1); }
    }

    public string Description
    {
      get { return m_Description; }
      set
      {
        CheckModify();
        m_Description = value;
      }
    }

    /// <summary>
    /// Boundaries can be created once; a second call throws Astd3DataFileException rather than
    /// replacing the existing object.
    /// </summary>
    public void CreateIntBoundaries()
    {
      if (m_IntBoundaries != null)
      {
        throw new Astd3DataFileException("Integer boundaries already created");
      }
      m_IntBoundaries = new IntBoundaries();
    }

    public void CreateFloatBoundaries()
    {
      if (m_FloatBoundaries != null)
      {
        throw new Astd3DataFileException("Float boundaries already created");
      }
      m_FloatBoundaries = new FloatBoundaries();
    }

    /// <summary>
    /// Passing false locks this object's guarded setters and makes the parameter, region and tag
    /// objects read-only; subclasses that return other property objects must lock those too.
    /// </summary>
    internal virtual void SetModifyFags(bool canModify)
    {
      m_CanModify = canModify;
      if (!canModify)
      {
        m_PProperties.EnableReadOnly();
        m_Region.EnableReadOnly();
        m_Tag.EnableReadOnly();
      }
    }

    #endregion

    #region Private Methods
    internal void CheckModify()
    {
      if (!m_CanModify) throw new NotSupportedException("Parameter not allowed for modification");
    }


    /// <summary>
    /// The field order here is the file format and must match ReadFromStream. Absent integer
    /// boundaries are written as zeros, and absent float boundaries and levels as the NaN marker.
    /// Compressed is stored as an int 0 or 1.
    /// </summary>
    internal void WriteToStream(Astd3Stream stream)
    {
      stream.Write(OrderNumber);
      stream.Write(Convert.ToInt32(Compressed));
      stream.Write(TimeStep);
      stream.Write(MaxValuesCount);
      stream.Write(WriteValuesCount);
      stream.Write((short) PProperties.ParameterValueType);
      stream.Write((short) m_SignalType);
      stream.Write((short) PProperties.UnitType);
      stream.Write(m_IntBoundaries != null ? m_IntBoundaries.MinInt : (ushort) 0);
      stream.Write(m_IntBoundaries != null ? m_IntBoundaries.MaxInt : (ushort) 0);

      WriteFloatOrNaN(stream, m_FloatBoundaries != null ? m_FloatBoundaries.MinFloat : Single.NaN);
      WriteFloatOrNaN(stream, m_FloatBoundaries != null ? m_FloatBoundaries.MaxFloat : Single.NaN);
      WriteFloatOrNaN(stream, Region.HaveHighWarningLevel ? Region.HighWarningLevel : Single.NaN);
      WriteFloatOrNaN(stream, Region.HaveHighAlarmLevel ? Region.HighAlarmLevel : Single.NaN);
      WriteFloatOrNaN(stream, Region.HaveLowWarningLevel ? Region.LowWarningLevel : Single.NaN);
      WriteFloatOrNaN(stream, Region.HaveLowAlarmLevel ? Region.LowAlarmLevel : Single.NaN);
      stream.WriteStr(PProperties.Name);
      stream.WriteStr(Description);

      stream.Write((byte) TrendDataType);
      stream.Write((byte) TrendType);
      WriteTrendDataBandHeader(stream);
    }


    /// <summary>
    /// Writes the band type as a short, and nothing more for a plain trend (-1). Remainder is
    /// tested before relative and relative before plain band, so a descriptor implementing several
    /// of these interfaces is written as the first match.
    /// </summary>
    private void WriteTrendDataBandHeader(Astd3Stream stream)
    {
      IRelBandDescriptor3 relBand = this as IRelBandDescriptor3;
      IRemaiderBandDescriptor3 remaiderBand = this as IRemaiderBandDescriptor3;
      IBandDescriptor3 band = this as IBandDescriptor3;

      BandTypes bandType = (BandTypes)(-1);
      if (remaiderBand != null)
      {
        bandType = BandTypes.BandTypeRemainder;
      }
      else if (relBand != null)
      {
        bandType = relBand.RBProperties.BandType;
      }
      else if (band != null)
      {
        bandType = band.BProperties.BandType;
      }

      stream.Write((short) bandType);
      if (bandType == (BandTypes)(-1)) return;

      // The tag ID and multiplier are written for every band kind, as 0 and 0.0 when not relative,
      // so the reader can consume the same block each time.
      long bandTagID = relBand != null ? relBand.TachoParameterTag.TagID : 0;
      stream.Write(bandTagID);
      stream.Write(relBand != null ? relBand.RBProperties.Multiplier : 0.0f);

      if (remaiderBand != null)
      {
        stream.Write(remaiderBand.BProperties.LowBandRange);
        stream.Write(remaiderBand.BProperties.HighBandRange);
      }
      else if (relBand != null)
      {
        stream.Write(relBand.RBProperties.LowBandRange);
        stream.Write(relBand.RBProperties.HighBandRange);
      }
      else if (band != null)
      {
        stream.Write(band.BProperties.LowBandRange);
        stream.Write(band.BProperties.HighBandRange);
      }


      // Bit 0x0001 flags a non-empty excluded-band list and bit 0x0002 a phase tag; the phase tag
      // ID is written before the list, which is the order ReadBandDescription expects.
      ushort bandFlags = 0;
      if (remaiderBand != null && remaiderBand.ExcludedBands.Length != 0)
      {
        bandFlags |= 0x0001;
      }
      if (relBand != null && relBand.PhaseTag != null)
      {
        bandFlags |= 0x0002;
      }
      stream.Write(bandFlags);

      if (relBand != null && relBand.PhaseTag != null)
      {
        stream.Write(relBand.PhaseTag.TagID);
      }

      if (remaiderBand != null && remaiderBand.ExcludedBands.Length != 0)
      {
        // The count is stored as a ushort, followed by one record per excluded band: tag ID, band
        // type, multiplier, low range and high range.
        stream.Write((ushort) remaiderBand.ExcludedBands.Length);
        foreach (IRelBandDescriptor3 excludedBand in remaiderBand.ExcludedBands)
        {
          WriteExcludedRelBand(stream, excludedBand);
        }
      }
    }


    private static void WriteExcludedRelBand(Astd3Stream stream, IRelBandDescriptor3 excludedBand)
    {
      stream.Write(excludedBand.TachoParameterTag.TagID);
      stream.Write((short) excludedBand.RBProperties.BandType);
      stream.Write(excludedBand.RBProperties.Multiplier);
      stream.Write(excludedBand.RBProperties.LowBandRange);
      stream.Write(excludedBand.RBProperties.HighBandRange);
    }


    /// <summary>
    /// NaN never compares equal to itself, so IsNaN decides, and any NaN is stored as the single
    /// marker value.
    /// </summary>
    private static void WriteFloatOrNaN(Astd3Stream stream, float value)
    {
      if (Single.IsNaN(value))
      {
        stream.Write(m_FloatNotDefined);
      }
      else
      {
        stream.Write(value);
      }
    }


    /// <summary>
    /// Reads every field into locals first, because the concrete class depends on the band type
    /// stored near the end of the record. The new descriptor is still modifiable, so the guarded
    /// setters below succeed.
    /// </summary>
    internal static TrendDescriptor3 ReadFromStream(Astd3Stream stream, ParamTag3 paramTag)
    {
      IntBoundaries intBoundaries = new IntBoundaries();
      FloatBoundaries floatBoundaries = new FloatBoundaries();

      int orderNumber = stream.ReadInt32();
      int compressed = stream.ReadInt32();
      long timeStep = stream.ReadInt64();
      int maxValuesCount = stream.ReadInt32();
      int writeValuesCount = stream.ReadInt32();

      ValueTypes paramValueType = (ValueTypes)stream.ReadInt16();
      SignalTypes signalType = (SignalTypes)stream.ReadInt16();
      UnitTypes unitType = (UnitTypes)stream.ReadInt16();

      intBoundaries.MinInt = stream.ReadUInt16();
      intBoundaries.MaxInt = stream.ReadUInt16();

      floatBoundaries.MinFloat = ReadFloatOrNaN(stream);
      floatBoundaries.MaxFloat = ReadFloatOrNaN(stream);

      // Each level is flagged as present only when its stored value is not the NaN marker.
      ParamRegionProperties paramRegion = new ParamRegionProperties();

      //HighWarningLevel
      float warningLevel = ReadFloatOrNaN(stream);
      if (!Single.IsNaN(warningLevel))
      {
        paramRegion.HaveHighWarningLevel = true;
        paramRegion.HighWarningLevel = warningLevel;
      }

      //HighAlarmLevel
      warningLevel = ReadFloatOrNaN(stream);
      if (!Single.IsNaN(warningLevel))
      {
        paramRegion.HaveHighAlarmLevel = true;
        paramRegion.HighAlarmLevel = warningLevel;
      }

      //LowWarningLevel
      warningLevel = ReadFloatOrNaN(stream);
      if (!Single.IsNaN(warningLevel))
      {
        paramRegion.HaveLowWarningLevel = true;
        paramRegion.LowWarningLevel = warningLevel;
      }

      //LowAlarmLevel
      warningLevel = ReadFloatOrNaN(stream);
      if (!Single.IsNaN(warningLevel))
      {
        paramRegion.HaveLowAlarmLevel = true;
        paramRegion.LowAlarmLevel = warningLevel;
      }

      string paramName = stream.ReadStr();
      string paramDescription = stream.ReadStr();

      DataTypes trendDataType = (DataTypes)stream.ReadByte();
      TrendTypes trendType = (TrendTypes)stream.ReadByte();

      BandTypes bandType = (BandTypes)stream.ReadInt16();

      TrendDescriptor3 trendDescriptor;
      // -1 gives a plain trend with no band header, and relative and relative-percent share one
      // class that receives the band type. Any other value throws ArgumentException.
      switch (bandType)
      {
        case (BandTypes)(-1):
          trendDescriptor = new TrendDescriptor3(maxValuesCount, trendType, trendDataType);
          break;
        case BandTypes.BandTypeAbsolute:
          trendDescriptor = new BandDescriptor3(maxValuesCount, trendType, trendDataType);
          break;
        case BandTypes.BandTypeRelative:
        case BandTypes.BandTypeRelativePercent:
          trendDescriptor = new RelBandDescriptor3(maxValuesCount, trendType, trendDataType, bandType);
          break;
        case BandTypes.BandTypeRemainder:
          trendDescriptor = new RemaiderBandDescriptor3(maxValuesCount, trendType, trendDataType);
          break;
        default:
          throw new ArgumentException("Unsupported band type");
      }

      // Every guarded setter here runs on a fresh, still modifiable descriptor. Levels are copied
      // together with their Have flags, so a level stored as the marker keeps its flag false.
      trendDescriptor.WriteValuesCount = writeValuesCount;
      trendDescriptor.TimeStep = timeStep;
      trendDescriptor.PProperties.Name = paramName;
      trendDescriptor.OrderNumber = orderNumber;
      trendDescriptor.PProperties.OrderNumer = orderNumber;
      trendDescriptor.Region.HaveHighAlarmLevel = paramRegion.HaveHighAlarmLevel;
      trendDescriptor.Region.HaveHighWarningLevel = paramRegion.HaveHighWarningLevel;
      trendDescriptor.Region.HaveLowAlarmLevel = paramRegion.HaveLowAlarmLevel;
      trendDescriptor.Region.HaveLowWarningLevel = paramRegion.HaveLowWarningLevel;
      trendDescriptor.Region.HighAlarmLevel = paramRegion.HighAlarmLevel;
      trendDescriptor.Region.HighWarningLevel = paramRegion.HighWarningLevel;
      trendDescriptor.Region.LowAlarmLevel = paramRegion.LowAlarmLevel;
      trendDescriptor.Region.LowWarningLevel = paramRegion.LowWarningLevel;

      trendDescriptor.Compressed = Convert.ToBoolean(compressed);
      trendDescriptor.PProperties.ParameterValueType = paramValueType;
      trendDescriptor.PProperties.UnitType = unitType;
      trendDescriptor.Description = paramDescription;
      trendDescriptor.SignalType = signalType;

      // Integer boundaries are always created, even when both stored values are zero. Float
      // boundaries are created only when at least one stored value is not NaN, matching how
      // WriteToStream writes their absence.
      trendDescriptor.CreateIntBoundaries();
      trendDescriptor.IntBoundaries.MinInt = intBoundaries.MinInt;
      trendDescriptor.IntBoundaries.MaxInt = intBoundaries.MaxInt;

      if (!Single.IsNaN(floatBoundaries.MinFloat) || !Single.IsNaN(floatBoundaries.MaxFloat))
      {
        trendDescriptor.CreateFloatBoundaries();

        trendDescriptor.FloatBoundaries.MinFloat = floatBoundaries.MinFloat;
        trendDescriptor.FloatBoundaries.MaxFloat = floatBoundaries.MaxFloat;
      }

      if (bandType == (BandTypes)(-1)) return trendDescriptor;

      ReadBandDescription(stream, trendDescriptor);

      return trendDescriptor;
    }


    /// <summary>
    /// Consumes the tag ID, multiplier and both ranges whatever the descriptor kind, keeping the
    /// stream position in step with WriteTrendDataBandHeader, and assigns them only where the kind
    /// uses them.
    /// </summary>
    private static void ReadBandDescription(Astd3Stream stream, ITrendDescriptor3 descriptor)
    {
      IRelBandDescriptor3 relBand = descriptor as IRelBandDescriptor3;
      IRemaiderBandDescriptor3 remaiderBand = descriptor as IRemaiderBandDescriptor3;
      IBandDescriptor3 band = descriptor as IBandDescriptor3;

      long bandTagID = stream.ReadInt64();
      if (relBand != null)
      {
        relBand.TachoParameterTag.TagID = bandTagID;
      }
      float multiplier = stream.ReadFloat();
      if (relBand != null)
      {
        relBand.RBProperties.Multiplier = multiplier;
      }
      float bandLow = stream.ReadFloat();
      float bandHigh = stream.ReadFloat();
      if (remaiderBand != null)
      {
        remaiderBand.BProperties.LowBandRange = bandLow;
        remaiderBand.BProperties.HighBandRange = bandHigh;
      }
      else if (relBand != null)
      {
        relBand.BProperties.LowBandRange = bandLow;
        relBand.BProperties.HighBandRange = bandHigh;
      }
      else if (band != null)
      {
        band.BProperties.LowBandRange = bandLow;
        band.BProperties.HighBandRange = bandHigh;
      }

      ushort bandFlags = stream.ReadUInt16();
      // The phase tag ID is read whenever its flag is set, even if the descriptor is not relative,
      // so the excluded-band data that follows stays aligned; it must be read before the excluded
      // bands.
      if ((bandFlags & 0x0002) != 0)
      {
        long phaseTagID = stream.ReadInt64();
        if (relBand != null)
        {
          relBand.CreatePhaseTag();
          relBand.PhaseTag.TagID = phaseTagID;
        }
      }

      if ((bandFlags & 0x0001) != 0)
      {
        ReadExcludedBands(stream, remaiderBand);
      }
    }


    private static void ReadExcludedBands(Astd3Stream stream, IRemaiderBandDescriptor3 remaiderBand)
    {
      // CreateBandTagsList is expected to provide excludedBandCount entries, which are then filled
      // in stored order from fixed records.
      ushort excludedBandCount = stream.ReadUInt16();
      remaiderBand.CreateBandTagsList(excludedBandCount);
      for (int i = 0; i < excludedBandCount; i++)
      {
        IRelBandDescriptor3 excludedRelBand = remaiderBand.ExcludedBands[i];
        excludedRelBand.TachoParameterTag.TagID = stream.ReadInt64();
        excludedRelBand.RBProperties.BandType = (BandTypes) (int) stream.ReadInt16();
        excludedRelBand.RBProperties.Multiplier = stream.ReadFloat();
        excludedRelBand.RBProperties.LowBandRange = stream.ReadFloat();
        excludedRelBand.RBProperties.HighBandRange = stream.ReadFloat();
      }
    }


    /// <summary>
    /// Reading the raw 32 bits lets the marker be matched exactly; any other bit pattern is
    /// reinterpreted as a float.
    /// </summary>
    private static float ReadFloatOrNaN(Astd3Stream stream)
    {
      uint valueB = stream.ReadUInt32();
      return (valueB == m_FloatNotDefined) ? Single.NaN : BitConverter.ToSingle(BitConverter.GetBytes(valueB), 0);
    }


    #endregion

  }
}
