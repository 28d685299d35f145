// Stand-in for the VD-SCADA server (see README, "Stand-ins"): the trends of the parameters, read from
// the data folder:
//   Trends/shop<id>_machine<num>.csv   header "minutes,<tag>,<tag>,...", then one row of values per
//                                      sample; "minutes" is the sample time relative to now (negative:
//                                      past; now is rounded down to the step), the rows evenly
//                                      spaced; a tag of the model's discrete parameters has
//                                      integer values
// The archive (TrendsSource.Server) holds every sample, the daily trends (UpdateTablesFirebird) only
// those of the last day. Trend files are ASTD v3 trend files written with Astd3TndFile3, with the
// parameters' levels and the samples' states.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Astd3DataFileLib;
using Zenledor.Astd3DataFiles;
using Zenledor.DomainObjects;

namespace Zenledor.VD_SCADA_Facade_3_1
{
    public abstract partial class VDScadaFacade : ITrends
    {
        private const int FILE_CHUNK_SIZE = 65536;
        private TrendsSource m_TrendsSource;

        public void SetTrendsSource(TrendsSource source)
        {
            m_TrendsSource = source;
        }

        /// <summary>The trends of the tags over [minTime, maxTime] (UTC), at most pointCount samples each.</summary>
        public Trends GetTrends(uint shopID, uint machineID, Tag1[] tags, DateTime minTime, DateTime maxTime, int pointCount, int arg1, int arg2)
        {
            TrendSamples samples = Samples(shopID, machineID, minTime, maxTime);
            int step = pointCount > 0 ? Math.Max(1, (samples.Times.Count + pointCount - 1) / pointCount) : 1;
            var indices = Enumerable.Range(0, samples.Times.Count).Where(i => i % step == 0).ToList();
            var trends = RawTrends(shopID, machineID, samples, tags.Select(t => t.TagID), indices);
            return new Trends { TagTrends = trends };
        }

        /// <summary>The trend file of the machine's parameters over [minTime, maxTime] (UTC), sent in chunks.</summary>
        public void GetTrendsFile(uint shopID, uint machineID, DateTime minTime, DateTime maxTime, IAsyncOpEvents<IList<byte>> events)
        {
            RunAsync(events, () => {
                SendInChunks(TrendFile(shopID, machineID, Samples(shopID, machineID, minTime, maxTime)), events);
            });
        }

        /// <summary>Sends the bytes in chunks: 0 %, then each chunk followed by the percentage sent.</summary>
        private static void SendInChunks(byte[] file, IAsyncOpEvents<IList<byte>> events)
        {
            events.Percent(0);
            for (int offset = 0; offset < file.Length; offset += FILE_CHUNK_SIZE)
            {
                events.Data(new ArraySegment<byte>(file, offset, Math.Min(FILE_CHUNK_SIZE, file.Length - offset)).ToArray());
                events.Percent((byte)(100L * Math.Min(file.Length, offset + FILE_CHUNK_SIZE) / file.Length));
            }
        }

        private class TrendSamples
        {
            public List<Tag1> Tags = new List<Tag1>();
            public List<DateTime> Times = new List<DateTime>();
            public List<float[]> Values = new List<float[]>();
            /// <summary>Validities of the written current values (VDScadaFacade.Lpb.cs); every other value is valid.</summary>
            public Dictionary<long, ValidityDataTypes> Validities = new Dictionary<long, ValidityDataTypes>();
            public TimeSpan Step;
        }

        /// <summary>The machine's samples within the range and the trends source; none if it has no trend file.</summary>
        private TrendSamples Samples(uint shopID, uint machineID, DateTime minTime, DateTime maxTime)
        {
            return Samples(shopID, machineID, minTime, maxTime, m_TrendsSource);
        }

        private TrendSamples Samples(uint shopID, uint machineID, DateTime minTime, DateTime maxTime, TrendsSource source)
        {
            Machine(shopID, machineID);
            var samples = new TrendSamples();
            string fileName = ServerPath(Path.Combine("Trends", string.Format("shop{0}_machine{1}.csv", shopID, machineID)));
            if (!File.Exists(fileName))
                return samples;
            string[] lines = Io(() => File.ReadAllLines(fileName));
            samples.Tags = lines[0].Split(',').Skip(1).Select(t => new Tag1(t.Trim())).ToList();
            List<float[]> rows = lines.Skip(1).Where(l => l.Trim().Length > 0)
                .Select(l => l.Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray()).ToList();
            // "Now" is rounded down to the step, so that sample times stay put for a while.
            long stepTicks = rows.Count > 1 ? TimeSpan.FromMinutes(rows[1][0] - rows[0][0]).Ticks : TimeSpan.TicksPerMinute;
            DateTime now = new DateTime(DateTime.UtcNow.Ticks / stepTicks * stepTicks, DateTimeKind.Utc);
            if (source == TrendsSource.UpdateTablesFirebird && minTime < now.AddDays(-1))
                minTime = now.AddDays(-1);
            DateTime previous = DateTime.MinValue;
            foreach (float[] row in rows)
            {
                DateTime time = now.AddMinutes(row[0]);
                if (previous != DateTime.MinValue)
                    samples.Step = time - previous;
                previous = time;
                if (time < minTime || time > maxTime)
                    continue;
                samples.Times.Add(time);
                samples.Values.Add(row.Skip(1).ToArray());
            }
            return samples;
        }

        private byte[] TrendFile(uint shopID, uint machineID, TrendSamples samples)
        {
            XElement machine = Machine(shopID, machineID);
            Dictionary<long, Sdko2ParameterDO> parameters = GetParameters(shopID, machineID, samples.Tags.ToArray()).ToDictionary(p => p.Tag.TagID);
            string fileName = Path.GetTempFileName();
            try
            {
                var file = new Astd3TndFile3(Astd3DataFileTypes.Astd3DataFileTypeTrend64);
                file.Open(fileName, E_ASTD3_FILE_OPEN_MODE.omCreate);
                file.SystemID = new ASTD3_SYSTEM_ID { OrganizationCode = (int)U(Config.Element("company"), "id"), PlantCode = (int)U(Config.Element("plant"), "id"), WorkShopCode = (int)shopID };
                file.SliceID = Guid.NewGuid();
                file.MachineID = machineID;
                file.MachineName = A(machine, "description");
                for (int column = 0; column < samples.Tags.Count; column++)
                {
                    IParamTag3 paramTag;
                    ITrendDescriptor3 descriptor;
                    ITrendData3 data;
                    file.CreateTrend(samples.Times.Count, BandTypes.BandTypeUndefined, TrendTypes.TrendTypeParameter, DataTypes.DataTypeFloat, out paramTag, out descriptor, out data);
                    paramTag.Tag64.TagTextID = samples.Tags[column].TagTextID;
                    paramTag.BeginTime = samples.Times.Count > 0 ? samples.Times[0].ToLocalTime() : DateTime.Now;
                    descriptor.TimeStep = samples.Step.Ticks;
                    Sdko2ParameterDO parameter;
                    Sdko2Regions regions = new Sdko2Regions();
                    if (parameters.TryGetValue(samples.Tags[column].TagID, out parameter))
                    {
                        paramTag.MinValue = parameter.MinValue;
                        paramTag.MaxValue = parameter.MaxValue;
                        descriptor.PProperties.Name = parameter.Description;
                        descriptor.PProperties.UnitType = parameter.UnitType;
                        descriptor.PProperties.ParameterValueType = parameter.ValueType;
                        regions = parameter.Regions;
                        descriptor.Region.HaveHighWarningLevel = regions.HaveHighWarningLevel;
                        descriptor.Region.HighWarningLevel = regions.HighWarningLevel;
                        descriptor.Region.HaveHighAlarmLevel = regions.HaveHighAlarmLevel;
                        descriptor.Region.HighAlarmLevel = regions.HighAlarmLevel;
                        descriptor.Region.HaveLowWarningLevel = regions.HaveLowWarningLevel;
                        descriptor.Region.LowWarningLevel = regions.LowWarningLevel;
                        descriptor.Region.HaveLowAlarmLevel = regions.HaveLowAlarmLevel;
                        descriptor.Region.LowAlarmLevel = regions.LowAlarmLevel;
                    }
                    int index = column;
                    data.SetValues(samples.Values.Select(row => row[index]).ToArray());
                    data.SetStates(samples.Values.Select(row => (sbyte)EventStatus(regions, row[index])).ToArray());
                }
                file.Close();
                return Io(() => File.ReadAllBytes(fileName));
            }
            finally
            {
                File.Delete(fileName);
            }
        }
    }
}
