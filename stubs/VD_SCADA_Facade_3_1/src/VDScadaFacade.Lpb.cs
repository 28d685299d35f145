// Stand-in for the VD-SCADA server (see README, "Stand-ins"): express diagnostics and point orbits.
// The current value of a tag is its latest trend sample (Trends/, see VDScadaFacade.Trends.cs),
// valid and with its state as in the raw trends; a tag without samples has no data. Every answer
// also holds the common time tags: the time of the values (last calculation, new data) and the
// machine's local time, as FILETIMEs. An orbit is the waves of the point's radial channels
// (VDScadaFacade.Waves.cs), X and Y or else horizontal and vertical.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Zenledor.DomainObjects;
using Zenledor.TagConversionUtilsLib;

namespace Zenledor.VD_SCADA_Facade_3_1
{
    public abstract partial class VDScadaFacade
    {
        public IEDRequest RegisterEDRequest(uint shopID, uint machineID, IList<Tag1> tags)
        {
            Machine(shopID, machineID);
            uint requestID = AddRequest();
            List<Tag1> requested = tags.ToList();
            return new EDRequest(requestID, () => {
                CheckRequest(requestID, false);
                return ExpressDiagnostics(shopID, machineID, requested);
            });
        }

        public void UnregisterEDRequest(uint requestID)
        {
            CheckRequest(requestID, true);
        }

        /// <summary>The orbit of a vibro point: the waves of its radial channels X and Y, else horizontal and vertical.</summary>
        public void RequestPointOrbit(uint shopID, uint machineID, uint pointID, IAsyncOpEvents<Orbit> events)
        {
            RunAsync(events, () => {
                List<XElement> channels = Point(shopID, machineID, "vibro", pointID).Elements("channel").ToList();
                List<XElement> radial = new[] { new[] { DirectionTypes.DirectionRadX, DirectionTypes.DirectionRadY }, new[] { DirectionTypes.DirectionHor, DirectionTypes.DirectionVert } }
                    .Select(pair => channels.Where(c => pair.Contains(Direction(c))).ToList()).FirstOrDefault(l => l.Count > 0);
                if (radial == null)
                    throw Error("Точка {0} без радиальных каналов", pointID);
                events.Data(Waves(shopID, machineID, pointID, radial));
            });
        }

        private ExpressDiagnosticsDO ExpressDiagnostics(uint shopID, uint machineID, List<Tag1> tags)
        {
            TrendSamples samples = Samples(shopID, machineID, DateTime.MinValue, DateTime.UtcNow, TrendsSource.Server);
            int[] last = samples.Times.Count > 0 ? new[] { samples.Times.Count - 1 } : new int[0];
            IDictionary<long, RawTrendBaseDO> trends = RawTrends(shopID, machineID, samples, tags.Select(t => t.TagID), last);
            var values = tags.Select(t => trends[t.TagID]).Select((trend, i) => {
                var continuous = trend as ContinuousRawTrendDO;
                var discrete = trend as DiscreteRawTrendDO;
                bool none = trend.Times.Count == 0;
                return new EDValueDO {
                    Tag = tags[i], ValueType = discrete != null ? DataTypes.DataTypeInteger : DataTypes.DataTypeFloat,
                    Value = none ? null : discrete != null ? (object)discrete.Values[0] : continuous.Values[0],
                    Validity = none ? ValidityDataTypes.ValidityDataTypeNodata : (ValidityDataTypes)trend.Validities[0],
                    EventStatus = none || discrete != null ? EventStatusTypes.EventStatusTypeUndefined : (EventStatusTypes)continuous.States[0] };
            }).ToList();
            DateTime time = last.Length > 0 ? samples.Times[last[0]] : DateTime.UtcNow;
            Func<CommonTagIDs, long, EDValueDO> timeTag = (id, fileTime) => new EDValueDO {
                Tag = new Tag1(TagConverter.MakeCommonIntTag(id)), ValueType = DataTypes.DataTypeFileTime, Value = fileTime,
                Validity = last.Length > 0 || id == CommonTagIDs.MachineLocalTime ? ValidityDataTypes.ValidityDataTypeGood : ValidityDataTypes.ValidityDataTypeNodata,
                EventStatus = EventStatusTypes.EventStatusTypeUndefined };
            values.Add(timeTag(CommonTagIDs.LastCalculationTime_TaskUnknown, time.ToFileTimeUtc()));
            values.Add(timeTag(CommonTagIDs.NEW_DATA_TIME, time.ToFileTimeUtc()));
            values.Add(timeTag(CommonTagIDs.MachineLocalTime, DateTime.SpecifyKind(GetAstdServerLocalTime(), DateTimeKind.Utc).ToFileTimeUtc()));
            return new ExpressDiagnosticsDO { Time = time, Values = values };
        }
    }
}
