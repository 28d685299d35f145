// Stand-in for the VD-SCADA server (see README, "Stand-ins"): the parameter reads of the diagnostic
// server (010's IDiagnosticServerReadParams), computed from the trend samples of VDScadaFacade.Trends.cs.
// Times are the server's local time (FILETIMEs hold its clock value). A sample is good when its value
// is a number; RequestValdities.Good and Bad keep those or the others, every other request keeps all.
// A trend point is connected to the left when no sample was left out before it; its event status is
// the region of its value among the parameter's warning and alarm levels.
using System;
using System.Collections.Generic;
using System.Linq;
using Zenledor.DiagSrvInterface;
using Zenledor.DomainObjects;
using ParamRegionTypes = Zenledor.DiagSrvInterface.ParamRegionTypes;

namespace Zenledor.VD_SCADA_Facade_3_1
{
    public abstract partial class VDScadaFacade
    {
        public ParamTrendBaseDO[] GetParameterTrends(uint shopID, uint machineNum, ICollection<string> tags, DateTime beginTime, DateTime endTime, RequestValdities reqValidities, TrendFormingTypes formingType)
        {
            ParamSamples s = SamplesOf(shopID, machineNum, tags, beginTime - UtcOffset, endTime - UtcOffset);
            return tags.Select(tag => {
                int column = s.Column(tag);
                List<int> rows = s.Rows(reqValidities, column);
                Sdko2ParameterDO parameter = s.Parameter(tag);
                return (ParamTrendBaseDO)new ContinualParamTrendDO {
                    Tag = tag, Times = rows.Select(i => s.FileTime(i)).ToList(), Values = rows.Select(i => s.Value(i, column)).ToList(),
                    Validities = rows.Select(i => (byte)s.Validity(i, column)).ToList(),
                    ConnectedToLeft = rows.Select((row, k) => (byte)(k > 0 && rows[k - 1] == row - 1 ? 1 : 0)).ToList(),
                    EventStatuses = new Dictionary<ParamRegionTypes, IList<EventStatuses>> {
                        { ParamRegionTypes.AbsVal, rows.Select(i => Status(parameter, s.Value(i, column))).ToList() } },
                    UnitType = (int)parameter.UnitType };
            }).ToArray();
        }

        /// <summary>Both tags of a pair are sampled in the same rows, so the nearest x of each y is the one in its row.</summary>
        public ParamDependenceDO[] GetParameterDependencies(uint shopID, uint machineNum, ICollection<KeyValuePair<string, string>> tagPairs, DateTime beginTime, DateTime endTime, RequestValdities reqValidities, ParamDependenceFormingTypes formingType)
        {
            ParamSamples s = SamplesOf(shopID, machineNum, tagPairs.SelectMany(p => new[] { p.Key, p.Value }), beginTime - UtcOffset, endTime - UtcOffset);
            return tagPairs.Select(pair => {
                int x = s.Column(pair.Key), y = s.Column(pair.Value);
                List<int> rows = s.Rows(reqValidities, x, y);
                return new ParamDependenceDO {
                    XTag = pair.Key, YTag = pair.Value, XValues = rows.Select(i => s.Value(i, x)).ToList(), YValues = rows.Select(i => s.Value(i, y)).ToList(),
                    Validities = rows.Select(i => (byte)s.Validity(i, x, y)).ToList(), XTimes = rows.Select(i => s.FileTime(i)).ToList(),
                    XUnitType = (int)s.Parameter(pair.Key).UnitType, YUnitType = (int)s.Parameter(pair.Value).UnitType };
            }).ToArray();
        }

        /// <summary>The last sample of each tag up to now.</summary>
        public ParamValueBaseDO[] GetParameterCurrentValues(uint shopID, uint machineNum, ICollection<string> tags)
        {
            ParamSamples s = CurrentSamples(shopID, machineNum, tags);
            int last = s.Times.Count - 1;
            return tags.Select(tag => {
                int column = s.Column(tag);
                Sdko2ParameterDO parameter = s.Parameter(tag);
                bool hasValue = last >= 0 && column >= 0;
                float value = hasValue ? s.Value(last, column) : float.NaN;
                return (ParamValueBaseDO)new ContinualParamValueDO {
                    Tag = tag, Time = hasValue ? s.ServerTime(last) : DateTime.MinValue, HasValue = hasValue, Value = value,
                    Validity = hasValue && s.Validity(last, column) == ValidityDataTypes.ValidityDataTypeGood,
                    EventStatuses = new Dictionary<ParamRegionTypes, EventStatuses> { { ParamRegionTypes.AbsVal, Status(parameter, value) } },
                    UnitType = (int)parameter.UnitType };
            }).ToArray();
        }

        public ParamDependenceCurrentValuesDO[] GetParameterDependenciesCurrentValues(uint shopID, uint machineNum, ICollection<KeyValuePair<string, string>> tagPairs)
        {
            ParamSamples s = CurrentSamples(shopID, machineNum, tagPairs.SelectMany(p => new[] { p.Key, p.Value }));
            int last = s.Times.Count - 1;
            return tagPairs.Select(pair => {
                int x = s.Column(pair.Key), y = s.Column(pair.Value);
                bool hasValue = last >= 0 && x >= 0 && y >= 0;
                return new ParamDependenceCurrentValuesDO {
                    XTag = pair.Key, YTag = pair.Value, HasValue = hasValue,
                    XValue = hasValue ? s.Value(last, x) : float.NaN, YValue = hasValue ? s.Value(last, y) : float.NaN,
                    Validity = hasValue && s.Validity(last, x, y) == ValidityDataTypes.ValidityDataTypeGood,
                    XTime = hasValue ? s.ServerTime(last) : DateTime.MinValue, YTime = hasValue ? s.ServerTime(last) : DateTime.MinValue,
                    XUnitType = (int)s.Parameter(pair.Key).UnitType, YUnitType = (int)s.Parameter(pair.Value).UnitType };
            }).ToArray();
        }

        /// <summary>The samples of a machine over a UTC range, with the configuration of the tags asked for.</summary>
        private ParamSamples SamplesOf(uint shopID, uint machineNum, IEnumerable<string> tags, DateTime minTime, DateTime maxTime)
        {
            return new ParamSamples(Samples(shopID, machineNum, minTime, maxTime, TrendsSource.Server), UtcOffset,
                GetParameters(shopID, machineNum, tags.Select(t => new Tag1(t)).ToArray()).GroupBy(p => p.Tag.TagID).ToDictionary(g => g.Key, g => g.First()));
        }

        /// <summary>The samples up to now; the last one holds the current values.</summary>
        private ParamSamples CurrentSamples(uint shopID, uint machineNum, IEnumerable<string> tags)
        {
            ParamSamples s = SamplesOf(shopID, machineNum, tags, DateTime.MinValue, DateTime.MaxValue);
            int count = s.Times.TakeWhile(t => t <= DateTime.UtcNow).Count();
            s.Times.RemoveRange(count, s.Times.Count - count);
            return s;
        }

        /// <summary>The region of the value (EventStatus of the raw trends) under 010's name.</summary>
        private static EventStatuses Status(Sdko2ParameterDO parameter, float value)
        {
            if (float.IsNaN(value))
                return EventStatuses.Undefined;
            switch (EventStatus(parameter.Regions, value))
            {
                case EventStatusTypes.EventStatusTypeHighAlarm: return EventStatuses.HighAlarm;
                case EventStatusTypes.EventStatusTypeLowAlarm: return EventStatuses.LowAlarm;
                case EventStatusTypes.EventStatusTypeHighWarning: return EventStatuses.HighWarning;
                case EventStatusTypes.EventStatusTypeLowWarning: return EventStatuses.LowWarning;
                default: return EventStatuses.Passive;
            }
        }

        private class ParamSamples
        {
            private readonly TrendSamples m_Samples;
            private readonly TimeSpan m_Offset;
            private readonly Dictionary<long, Sdko2ParameterDO> m_Parameters;

            public ParamSamples(TrendSamples samples, TimeSpan offset, Dictionary<long, Sdko2ParameterDO> parameters)
            {
                m_Samples = samples;
                m_Offset = offset;
                m_Parameters = parameters;
            }

            public List<DateTime> Times { get { return m_Samples.Times; } }

            /// <summary>The column of the tag, -1 if it has no samples.</summary>
            public int Column(string tag)
            {
                long tagID = new Tag1(tag).TagID;
                return m_Samples.Tags.FindIndex(t => t.TagID == tagID);
            }

            /// <summary>The configured parameter; an unknown tag has no unit and no levels.</summary>
            public Sdko2ParameterDO Parameter(string tag)
            {
                Sdko2ParameterDO parameter;
                return m_Parameters.TryGetValue(new Tag1(tag).TagID, out parameter) ? parameter
                    : new Sdko2ParameterDO { Tag = new Tag1(tag), UnitType = UnitTypes.UnitType_Undefined, Regions = new Sdko2Regions() };
            }

            public float Value(int row, int column)
            {
                return m_Samples.Values[row][column];
            }

            public ValidityDataTypes Validity(int row, params int[] columns)
            {
                return columns.All(c => !float.IsNaN(Value(row, c))) ? ValidityDataTypes.ValidityDataTypeGood : ValidityDataTypes.ValidityDataTypeNodata;
            }

            /// <summary>The rows that the request keeps; none when a column has no samples.</summary>
            public List<int> Rows(RequestValdities reqValidities, params int[] columns)
            {
                if (columns.Any(c => c < 0))
                    return new List<int>();
                return Enumerable.Range(0, Times.Count).Where(i => {
                    bool good = Validity(i, columns) == ValidityDataTypes.ValidityDataTypeGood;
                    return reqValidities == RequestValdities.Good ? good : reqValidities == RequestValdities.Bad ? !good : true;
                }).ToList();
            }

            public DateTime ServerTime(int row)
            {
                return DateTime.SpecifyKind(Times[row] + m_Offset, DateTimeKind.Unspecified);
            }

            public long FileTime(int row)
            {
                return DateTime.SpecifyKind(ServerTime(row), DateTimeKind.Utc).ToFileTimeUtc();
            }
        }
    }
}
