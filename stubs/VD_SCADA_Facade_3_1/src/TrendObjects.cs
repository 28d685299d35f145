// Stand-in for the VD-SCADA client facade (see README, "Stand-ins"): the data objects of trends,
// express diagnostics and the message journal.
using System;
using System.Collections.Generic;
using System.Linq;
using Zenledor.DomainObjects;

namespace Zenledor.VD_SCADA_Facade_3_1
{
    /// <summary>A trend file of a machine: its source, first and last sample time (UTC), step and size.</summary>
    [Serializable]
    public class TrendFileInfo : DataObject
    {
        public TrendsSource Source { get; set; }
        public DateTime BeginTime { get; set; }
        public DateTime EndTime { get; set; }
        public TimeSpan Step { get; set; }
        public int TrendCount { get; set; }
        public int SampleCount { get; set; }
    }

    /// <summary>The trends of some tags, by tag ID.</summary>
    [Serializable]
    public class Trends : DataObject
    {
        public IDictionary<long, RawTrendBaseDO> TagTrends { get; set; }
    }

    /// <summary>A stopway of a point's channel: times (UTC), speed and the channel's parameter.</summary>
    [Serializable]
    public class ChannelStopways : DataObject
    {
        public uint PointID { get; set; }
        public DirectionTypes Direction { get; set; }
        public Tag1 Tag { get; set; }
        public IList<DateTime> Times { get; set; }
        public IList<float> Speeds { get; set; }
        public IList<float> Values { get; set; }
    }

    /// <summary>Short trends of some tags over [BeginTime, EndTime] (UTC).</summary>
    [Serializable]
    public class TrendRarDO : Trends
    {
        public DateTime BeginTime { get; set; }
        public DateTime EndTime { get; set; }
    }

    /// <summary>Waves of a vibro point's channels, sampled at SampleFrequency (Hz) from Time (UTC) on.</summary>
    [Serializable]
    public class Orbit : DataObject
    {
        public uint PointID { get; set; }
        public DateTime Time { get; set; }
        public float SampleFrequency { get; set; }
        public IDictionary<DirectionTypes, IList<float>> Waves { get; set; }
    }

    [Serializable]
    public class ParamDiagViewConfigDO : DataObject { }

    /// <summary>A trend as stored: FILETIME (UTC) sample times and a validity per sample.</summary>
    [Serializable]
    public class RawTrendBaseDO : DataObject
    {
        public TrendType TrendType { get; set; }
        public IList<long> Times { get; set; }
        public IList<sbyte> Validities { get; set; }
    }

    [Serializable]
    public class ContinuousRawTrendDO : RawTrendBaseDO
    {
        public IList<float> Values { get; set; }
        public IList<sbyte> States { get; set; }
    }

    [Serializable]
    public class DiscreteRawTrendDO : RawTrendBaseDO
    {
        public IList<int> Values { get; set; }
    }

    /// <summary>A registered request for the current rarefied trend of some tags.</summary>
    public class CurrentRarTrendRequest
    {
        private readonly Func<TrendRarDO> m_Read;

        internal CurrentRarTrendRequest(uint adviseID, Func<TrendRarDO> read)
        {
            AdviseID = adviseID;
            m_Read = read;
        }

        public uint AdviseID { get; private set; }

        public TrendRarDO GetRarTrend()
        {
            return m_Read();
        }
    }

    /// <summary>A registered express-diagnostics request.</summary>
    public class EDRequest : IEDRequest
    {
        private readonly Func<IExpressDiagnostics> m_Read;

        internal EDRequest(uint requestID, Func<IExpressDiagnostics> read)
        {
            RequestID = requestID;
            m_Read = read;
        }

        public uint RequestID { get; private set; }

        public IExpressDiagnostics GetEDData()
        {
            return m_Read();
        }
    }

    /// <summary>The current value of a tag: an int, float or FILETIME (UTC) by ValueType, null without data.</summary>
    [Serializable]
    public class EDValueDO : DataObject
    {
        public Tag1 Tag { get; set; }
        public DataTypes ValueType { get; set; }
        public object Value { get; set; }
        public ValidityDataTypes Validity { get; set; }
        public EventStatusTypes EventStatus { get; set; }
    }

    /// <summary>Current values of a machine's tags at Time (UTC).</summary>
    [Serializable]
    public class ExpressDiagnosticsDO : DataObject, IExpressDiagnostics
    {
        public DateTime Time { get; set; }
        public IList<EDValueDO> Values { get; set; }

        private EDValueDO Find(Tag1 tag)
        {
            EDValueDO value = Values.FirstOrDefault(v => v.Tag.TagID == tag.TagID);
            if (value == null)
                throw new SCADAFacadeException(string.Format("Параметр {0} не запрошен", tag.TagTextID));
            return value;
        }

        public DataTypes GetValueType(Tag1 tag) { return Find(tag).ValueType; }
        public bool GetValueAsBoolean(Tag1 tag) { return Convert.ToBoolean(Find(tag).Value); }
        public byte GetValueAsByte(Tag1 tag) { return Convert.ToByte(Find(tag).Value); }
        public ushort GetValueAsWord(Tag1 tag) { return Convert.ToUInt16(Find(tag).Value); }
        public uint GetValueAsDword(Tag1 tag) { return Convert.ToUInt32(Find(tag).Value); }
        public long GetValueAsFileTime(Tag1 tag) { return Convert.ToInt64(Find(tag).Value); }
        public float GetValueAsFloat(Tag1 tag) { return Convert.ToSingle(Find(tag).Value); }
        public ValidityDataTypes GetValidity(Tag1 tag) { return Find(tag).Validity; }
        public EventStatusTypes GetEventStatus(Tag1 tag) { return Find(tag).EventStatus; }
    }

    [Serializable]
    public class MessageJournalItemDO : DataObject
    {
        public ulong ItemID { get; set; }
        public uint ShopID { get; set; }
        public uint MachineNum { get; set; }
        public uint ElementNum { get; set; }
        public MessageJournalSeverityTypes Severity { get; set; }
        public MessageJournalSourceTypes Source { get; set; }
        public uint DiagnosisCode { get; set; }
        public DateTime StateBeginTime { get; set; }
        /// <summary>DateTime.MinValue while the message is not terminated.</summary>
        public DateTime StateEndTime { get; set; }
        /// <summary>DateTime.MinValue while the message is not confirmed.</summary>
        public DateTime StateConfirmTime { get; set; }
    }

    [Serializable]
    public class MessageJournalFilter
    {
        public MessageJournalFilter()
        {
            ElementNums = new HashSet<uint>();
            SeverityIDs = new HashSet<int>();
            SourceIDs = new HashSet<int>();
            RaiseTimeFrom = DateTime.MinValue;
            RaiseTimeTo = DateTime.MaxValue;
            Depth = TimeSpan.MaxValue;
        }

        public uint ShopID { get; set; }
        public uint MachineNum { get; set; }
        public HashSet<uint> ElementNums { get; set; }
        public HashSet<int> SeverityIDs { get; set; }
        public HashSet<int> SourceIDs { get; set; }
        public DateTime RaiseTimeFrom { get; set; }
        public DateTime RaiseTimeTo { get; set; }
        public bool OnlyNonConfirmed { get; set; }
        public bool OnlyNonTerminated { get; set; }
        public TimeSpan Depth { get; set; }
        public MessageJournalTimeLimitTypes RaiseTimeToType { get; set; }
    }
}
