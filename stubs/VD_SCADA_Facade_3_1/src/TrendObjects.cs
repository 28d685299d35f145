// Stand-in for the VD-SCADA client facade (see README, "Stand-ins"): the data objects of trends,
// express diagnostics and the message journal. Issues 5 and 6 give them their contents.
using System;
using System.Collections.Generic;

namespace Zenledor.VD_SCADA_Facade_3_1
{
    [Serializable]
    public class TrendFileInfo : DataObject { }

    [Serializable]
    public class Trends : DataObject { }

    [Serializable]
    public class ChannelStopways : DataObject { }

    [Serializable]
    public class TrendRarDO : DataObject { }

    [Serializable]
    public class Orbit : DataObject { }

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
