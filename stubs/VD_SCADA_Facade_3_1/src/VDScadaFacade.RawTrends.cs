// Stand-in for the VD-SCADA server (see README, "Stand-ins"): daily and retrospective trends by
// parameter and by point, raw trends, CSV archives, short (rarefied) trends and the black box, all
// computed from the trend samples of the data folder (Trends/, see VDScadaFacade.Trends.cs):
// - a raw trend is continuous, or discrete for the model's <discrete> parameters; every sample is
//   valid, and a continuous sample's state is the region of the parameter's levels that it lies in;
// - a rarefied trend keeps the last sample of each rar period (periods counted from FILETIME 0);
// - a stopway (run-down) of a machine is the falling run of its first tacho parameter that ends at
//   zero; it is dated by its first sample.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Zenledor.DomainObjects;

namespace Zenledor.VD_SCADA_Facade_3_1
{
    public abstract partial class VDScadaFacade
    {
        /// <summary>How far back a current short trend reaches.</summary>
        private static readonly TimeSpan s_CurrentRarTrendDepth = TimeSpan.FromHours(1);
        /// <summary>Registered requests of current short trends and express diagnostics.</summary>
        private readonly HashSet<uint> m_Requests = new HashSet<uint>();
        private int m_LastRequest;

        #region Trends
        /// <summary>Checks the machine and hands over the statistics of its trends.</summary>
        public void InitializeTrends(uint shopID, uint machineID, IAsyncOpEvents<object> events)
        {
            RunAsync(events, () => {
                events.Data(GetTrendStatistics(shopID, machineID));
                events.Percent(100);
            });
        }

        /// <summary>The stand-in holds nothing between requests, so there is nothing to release.</summary>
        public void FinalizeTrends()
        {
        }

        /// <summary>The machine's trend file in the chosen source: its span, step and size.</summary>
        public IList<TrendFileInfo> GetTrendStatistics(uint shopID, uint machineID)
        {
            TrendSamples samples = Samples(shopID, machineID, DateTime.MinValue, DateTime.MaxValue);
            if (samples.Times.Count == 0)
                return new List<TrendFileInfo>();
            return new List<TrendFileInfo> { new TrendFileInfo {
                Source = m_TrendsSource, BeginTime = samples.Times.First(), EndTime = samples.Times.Last(), Step = samples.Step,
                TrendCount = samples.Tags.Count, SampleCount = samples.Times.Count } };
        }

        /// <summary>The parameters of the tags that have samples within [minTime, maxTime].</summary>
        public IList<Sdko2ParameterDO> GetParameters(uint shopID, uint machineID, Tag1[] tags, DateTime minTime, DateTime maxTime)
        {
            return WithSamples(shopID, machineID, GetParameters(shopID, machineID, tags), minTime, maxTime);
        }

        public IList<Sdko2ParameterDO> GetVibroPointParameters(uint shopID, uint machineID, uint pointID, DirectionTypes direction, DateTime minTime, DateTime maxTime)
        {
            return WithSamples(shopID, machineID, GetVibroPointParameters(shopID, machineID, pointID, direction), minTime, maxTime);
        }

        public IList<Sdko2ParameterDO> GetRegimePointParameters(uint shopID, uint machineID, uint pointID, DateTime minTime, DateTime maxTime)
        {
            return WithSamples(shopID, machineID, GetRegimePointParameters(shopID, machineID, pointID), minTime, maxTime);
        }

        public Trends GetVibroPointTrends(uint shopID, uint machineID, uint pointID, DirectionTypes direction, DateTime minTime, DateTime maxTime, int pointCount, int arg1, int arg2)
        {
            return GetTrends(shopID, machineID, GetVibroPointParameters(shopID, machineID, pointID, direction).Select(p => p.Tag).ToArray(), minTime, maxTime, pointCount, arg1, arg2);
        }

        public Trends GetRegimePointTrends(uint shopID, uint machineID, uint pointID, DateTime minTime, DateTime maxTime, int pointCount, int arg1, int arg2)
        {
            return GetTrends(shopID, machineID, GetRegimePointParameters(shopID, machineID, pointID).Select(p => p.Tag).ToArray(), minTime, maxTime, pointCount, arg1, arg2);
        }

        /// <summary>The CSV archive of the tags (all when none are given) over [minTime, maxTime], sent in chunks.</summary>
        public void GetTrendsCsvArchive(uint shopID, uint machineID, IList<Tag1> tags, DateTime minTime, DateTime maxTime, IAsyncOpEvents<IList<byte>> events)
        {
            RunAsync(events, () => {
                TrendSamples samples = Samples(shopID, machineID, minTime, maxTime);
                List<Tag1> columns = tags.Count > 0 ? tags.ToList() : samples.Tags;
                List<int> indices = columns.Select(t => samples.Tags.FindIndex(s => s.TagID == t.TagID)).ToList();
                StringBuilder csv = new StringBuilder("time").Append(string.Concat(columns.Select(t => "," + t.TagTextID))).AppendLine();
                for (int row = 0; row < samples.Times.Count; row++)
                    csv.Append(DateTime.SpecifyKind(samples.Times[row] + UtcOffset, DateTimeKind.Unspecified).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture))
                        .Append(string.Concat(indices.Select(i => "," + (i < 0 ? string.Empty : samples.Values[row][i].ToString(CultureInfo.InvariantCulture))))).AppendLine();
                SendInChunks(Encoding.UTF8.GetBytes(csv.ToString()), events);
            });
        }
        #endregion

        #region Raw trends
        /// <summary>The last day's raw trends of the tags over [minTime, maxTime] (UTC), rarefied to rarPeriod.</summary>
        public void GetDailyRawTrendsDataAbsInterval(uint shopID, uint machineID, ICollection<long> tags, DateTime minTime, DateTime maxTime, TimeSpan rarPeriod, IAsyncOpEvents<IDictionary<long, RawTrendBaseDO>> events)
        {
            List<long> tagIDs = tags.ToList();
            RunAsync(events, () => {
                events.Data(RawTrends(shopID, machineID, tagIDs, minTime, maxTime, rarPeriod, TrendsSource.UpdateTablesFirebird));
                events.Percent(100);
            });
        }

        /// <summary>The archive's raw trends of the tags over [minTime, maxTime) (UTC), rarefied to rarPeriod; the end is left
        /// out, since 004 ReadData reads the archive up to the first daily sample and then adds the daily ones.</summary>
        public IDictionary<long, RawTrendBaseDO> GetRetrospectiveRawTrendsDataAbsInterval(uint shopID, uint machineID, ICollection<long> tags, DateTime minTime, DateTime maxTime, TimeSpan rarPeriod)
        {
            return RawTrends(shopID, machineID, tags, minTime, maxTime.AddTicks(-1), rarPeriod, TrendsSource.Server);
        }

        private IDictionary<long, RawTrendBaseDO> RawTrends(uint shopID, uint machineID, IEnumerable<long> tags, DateTime minTime, DateTime maxTime, TimeSpan rarPeriod, TrendsSource source)
        {
            TrendSamples samples = Samples(shopID, machineID, minTime, maxTime, source);
            IEnumerable<int> indices = Enumerable.Range(0, samples.Times.Count);
            if (rarPeriod > TimeSpan.Zero)
                indices = indices.GroupBy(i => samples.Times[i].ToFileTimeUtc() / rarPeriod.Ticks).Select(g => g.Last());
            return RawTrends(shopID, machineID, samples, tags, indices.ToList());
        }

        /// <summary>The trends of the tags at the samples' indices, in the order of the tags; a tag without samples has an empty trend.</summary>
        private IDictionary<long, RawTrendBaseDO> RawTrends(uint shopID, uint machineID, TrendSamples samples, IEnumerable<long> tags, IList<int> indices)
        {
            XElement model = ModelOf(shopID, machineID);
            var trends = new Dictionary<long, RawTrendBaseDO>();
            foreach (long tag in tags)
            {
                int column = samples.Tags.FindIndex(t => t.TagID == tag);
                IList<int> rows = column < 0 ? new int[0] : indices;
                List<long> times = rows.Select(i => samples.Times[i].ToFileTimeUtc()).ToList();
                List<sbyte> validities = rows.Select(i => (sbyte)(samples.Validities.ContainsKey(tag) ? samples.Validities[tag] : ValidityDataTypes.ValidityDataTypeGood)).ToList();
                XElement parameter = model.Descendants("parameter").FirstOrDefault(p => Tag(p, "tag").TagID == tag);
                if (parameter != null && parameter.Parent.Name == "discrete")
                    trends[tag] = new DiscreteRawTrendDO {
                        TrendType = TrendType.Discrete, Times = times, Validities = validities,
                        Values = rows.Select(i => (int)samples.Values[i][column]).ToList() };
                else
                {
                    Sdko2Regions regions = parameter == null ? new Sdko2Regions() : ParameterDO(parameter).Regions;
                    trends[tag] = new ContinuousRawTrendDO {
                        TrendType = TrendType.Continuous, Times = times, Validities = validities,
                        Values = rows.Select(i => samples.Values[i][column]).ToList(),
                        States = rows.Select(i => (sbyte)EventStatus(regions, samples.Values[i][column])).ToList() };
                }
            }
            return trends;
        }

        /// <summary>The region of the levels that the value lies in.</summary>
        private static EventStatusTypes EventStatus(Sdko2Regions regions, float value)
        {
            if (regions.HaveHighAlarmLevel && value >= regions.HighAlarmLevel)
                return EventStatusTypes.EventStatusTypeHighAlarm;
            if (regions.HaveLowAlarmLevel && value <= regions.LowAlarmLevel)
                return EventStatusTypes.EventStatusTypeLowAlarm;
            if (regions.HaveHighWarningLevel && value >= regions.HighWarningLevel)
                return EventStatusTypes.EventStatusTypeHighWarning;
            if (regions.HaveLowWarningLevel && value <= regions.LowWarningLevel)
                return EventStatusTypes.EventStatusTypeLowWarning;
            return EventStatusTypes.EventStatusTypePassive;
        }

        private IList<Sdko2ParameterDO> WithSamples(uint shopID, uint machineID, IEnumerable<Sdko2ParameterDO> parameters, DateTime minTime, DateTime maxTime)
        {
            TrendSamples samples = Samples(shopID, machineID, minTime, maxTime);
            return parameters.Where(p => samples.Times.Count > 0 && samples.Tags.Any(t => t.TagID == p.Tag.TagID)).ToList();
        }
        #endregion

        #region Short trends
        /// <summary>Registers a request for the short trend of the tags over the last hour.</summary>
        public CurrentRarTrendRequest RegisterCurrentRarTrendRequest(uint shopID, uint machineID, IList<Tag1> tags)
        {
            Machine(shopID, machineID);
            uint adviseID = AddRequest();
            return new CurrentRarTrendRequest(adviseID, () => {
                CheckRequest(adviseID, false);
                DateTime now = DateTime.UtcNow;
                return RarTrend(shopID, machineID, tags, now - s_CurrentRarTrendDepth, now);
            });
        }

        public void UnregisterCurrentRarTrendRequest(uint adviseID)
        {
            CheckRequest(adviseID, true);
        }

        private uint AddRequest()
        {
            uint id = (uint)Interlocked.Increment(ref m_LastRequest);
            lock (m_Requests)
                m_Requests.Add(id);
            return id;
        }

        /// <summary>Fails unless the request is registered; removes it if asked.</summary>
        private void CheckRequest(uint id, bool remove)
        {
            lock (m_Requests)
                if (!(remove ? m_Requests.Remove(id) : m_Requests.Contains(id)))
                    throw Error("Запрос {0} не зарегистрирован", id);
        }

        public void GetRarTrendDataAbsInterval(uint shopID, uint machineID, IList<Tag1> tags, DateTime minTime, DateTime maxTime, IAsyncOpEvents<TrendRarDO> events)
        {
            RunAsync(events, () => {
                events.Data(RarTrend(shopID, machineID, tags, minTime, maxTime));
                events.Percent(100);
            });
        }

        /// <summary>The short trends of the tags over timeRange up to requestTime.</summary>
        public void GetRarTrendDataRelTime(uint shopID, uint machineID, IList<Tag1> tags, DateTime requestTime, TimeSpan timeRange, IAsyncOpEvents<TrendRarDO> events)
        {
            DateTime minTime = timeRange >= requestTime - DateTime.MinValue ? DateTime.MinValue : requestTime - timeRange;
            GetRarTrendDataAbsInterval(shopID, machineID, tags, minTime, requestTime, events);
        }

        private TrendRarDO RarTrend(uint shopID, uint machineID, IEnumerable<Tag1> tags, DateTime minTime, DateTime maxTime)
        {
            return new TrendRarDO {
                BeginTime = minTime, EndTime = maxTime,
                TagTrends = RawTrends(shopID, machineID, tags.Select(t => t.TagID), minTime, maxTime, TimeSpan.Zero, TrendsSource.Server) };
        }
        #endregion

        #region Black box
        /// <summary>The dates (UTC) of the machine's stopways.</summary>
        public IList<DateTime> GetStopwayDates(uint shopID, uint machineID)
        {
            TrendSamples samples;
            return Stopways(shopID, machineID, out samples).Select(s => samples.Times[s.Key]).ToList();
        }

        /// <summary>The last stopway up to the slice time, one per channel of the vibro point.</summary>
        public IList<ChannelStopways> GetVibroPointStopways(uint shopID, uint machineID, uint pointID, DateTime sliceTime)
        {
            return Point(shopID, machineID, "vibro", pointID).Elements("channel")
                .Select(c => Stopway(shopID, machineID, pointID, Direction(c), c, sliceTime)).ToList();
        }

        public ChannelStopways GetRegimePointStopways(uint shopID, uint machineID, uint pointID, DateTime sliceTime)
        {
            return Stopway(shopID, machineID, pointID, DirectionTypes.DirectionNone, Point(shopID, machineID, "regime", pointID), sliceTime);
        }

        /// <summary>The first and the last sample index of each stopway.</summary>
        private List<KeyValuePair<int, int>> Stopways(uint shopID, uint machineID, out TrendSamples samples)
        {
            samples = Samples(shopID, machineID, DateTime.MinValue, DateTime.MaxValue, TrendsSource.Server);
            var stopways = new List<KeyValuePair<int, int>>();
            XElement tacho = ModelOf(shopID, machineID).Elements("tacho").Elements("parameter").FirstOrDefault();
            long tachoTag = tacho == null ? 0 : Tag(tacho, "tag").TagID;
            int column = samples.Tags.FindIndex(t => t.TagID == tachoTag);
            if (column < 0)
                return stopways;
            List<float> speeds = samples.Values.Select(v => v[column]).ToList();
            for (int end = 1; end < speeds.Count; end++)
                if (speeds[end] <= 0 && speeds[end - 1] > 0)
                {
                    int begin = end - 1;
                    while (begin > 0 && speeds[begin - 1] > speeds[begin])
                        begin--;
                    stopways.Add(new KeyValuePair<int, int>(begin, end));
                }
            return stopways;
        }

        /// <summary>Speed and the point's first parameter along the last stopway that begins at or before the slice time.</summary>
        private ChannelStopways Stopway(uint shopID, uint machineID, uint pointID, DirectionTypes direction, XElement channel, DateTime sliceTime)
        {
            TrendSamples samples;
            List<KeyValuePair<int, int>> stopways = Stopways(shopID, machineID, out samples).Where(s => samples.Times[s.Key] <= sliceTime).ToList();
            if (stopways.Count == 0)
                throw Error("Нет выбега агрегата {0} цеха {1} на {2}", machineID, shopID, sliceTime);
            XElement tacho = ModelOf(shopID, machineID).Elements("tacho").Elements("parameter").First();
            Tag1 tag = Tag(channel.Element("parameter"), "tag");
            List<int> rows = Enumerable.Range(stopways.Last().Key, stopways.Last().Value - stopways.Last().Key + 1).ToList();
            Func<Tag1, IList<float>> values = t => {
                int column = samples.Tags.FindIndex(s => s.TagID == t.TagID);
                return rows.Select(i => column < 0 ? float.NaN : samples.Values[i][column]).ToList();
            };
            return new ChannelStopways {
                PointID = pointID, Direction = direction, Tag = tag, Times = rows.Select(i => samples.Times[i]).ToList(),
                Speeds = values(Tag(tacho, "tag")), Values = values(tag) };
        }
        #endregion
    }
}
