// Stand-in for the VD-SCADA server (see README, "Stand-ins"): current values, express diagnostics
// and point orbits. A tag's current value is the one last written through the data-access service
// (stubs/Sdko2FacadeAdapter), kept with its validity in Current/<shop>_<machine>.xml, else its latest
// trend sample (Trends/, see VDScadaFacade.Trends.cs), valid; their time is the later of the file's
// last write and the sample; a value's state is as in the raw trends. Every answer
// also holds the common time tags: the time of the values (last calculation, new data) and the
// machine's local time, as FILETIMEs. An orbit is the waves of the point's radial channels
// (VDScadaFacade.Waves.cs), X and Y or else horizontal and vertical.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml.Linq;
using Zenledor.DomainObjects;
using Zenledor.TagConversionUtilsLib;

// The data-access service stand-in writes the current values.
[assembly: InternalsVisibleTo("Zenledor.Sdko2FacadeAdapter")]

namespace Zenledor.VD_SCADA_Facade_3_1
{
    public abstract partial class VDScadaFacade
    {
        private static readonly object s_CurrentLock = new object();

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
                events.Data(Waves(Current(shopID, machineID), shopID, machineID, pointID, radial));
            });
        }

        private ExpressDiagnosticsDO ExpressDiagnostics(uint shopID, uint machineID, List<Tag1> tags)
        {
            TrendSamples samples = Current(shopID, machineID);
            int[] last = samples.Times.Count > 0 ? new[] { 0 } : new int[0];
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

        /// <summary>The machine's current values as one sample (see above); none when it has neither samples nor written values.</summary>
        private TrendSamples Current(uint shopID, uint machineID)
        {
            TrendSamples current = Samples(shopID, machineID, DateTime.MinValue, DateTime.UtcNow, TrendsSource.Server);
            List<float> row = current.Values.Count > 0 ? current.Values.Last().ToList() : new List<float>();
            current.Tags = current.Tags.Take(row.Count).ToList();
            current.Times = current.Times.Skip(current.Times.Count - 1).ToList();
            string file = CurrentFile(shopID, machineID);
            lock (s_CurrentLock)
                if (File.Exists(file))
                {
                    foreach (XElement value in Io(() => XElement.Load(file)).Elements("value"))
                    {
                        Tag1 tag = Tag(value, "tag");
                        if (!current.Tags.Any(t => t.TagID == tag.TagID))
                        {
                            current.Tags.Add(tag);
                            row.Add(0);
                        }
                        row[current.Tags.FindIndex(t => t.TagID == tag.TagID)] = F(value, "value");
                        current.Validities[tag.TagID] = En(value, "validity", ValidityDataTypes.ValidityDataTypeGood);
                    }
                    current.Times = new List<DateTime> { current.Times.Concat(new[] { File.GetLastWriteTimeUtc(file) }).Max() };
                }
            current.Values = current.Times.Select(t => row.ToArray()).ToList();
            return current;
        }

        /// <summary>Values written through the data-access service: each one replaces the tag's current value.</summary>
        internal void WriteCurrentValues(uint shopID, uint machineID, IEnumerable<EDValueDO> values)
        {
            string file = CurrentFile(shopID, machineID);
            lock (s_CurrentLock)
            {
                XElement current = File.Exists(file) ? Io(() => XElement.Load(file)) : new XElement("current");
                foreach (EDValueDO value in values)
                {
                    current.Elements("value").Where(v => Tag(v, "tag").TagID == value.Tag.TagID).Remove();
                    current.Add(new XElement("value", new XAttribute("tag", value.Tag.TagTextID),
                        new XAttribute("value", Convert.ToSingle(value.Value)),
                        new XAttribute("validity", value.Validity)));
                }
                Io(() => Write(file, Encoding.UTF8.GetBytes(current.ToString())));
            }
        }

        /// <summary>The file of the machine's written values; checks the machine.</summary>
        private string CurrentFile(uint shopID, uint machineID)
        {
            Machine(shopID, machineID);
            return ServerPath(Path.Combine("Current", string.Format("{0}_{1}.xml", shopID, machineID)));
        }
    }
}
