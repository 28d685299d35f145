using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using MeasurementsAnalizers;
using Xunit;
using Zenledor.DiagSrvInterface;
using Zenledor.DomainObjects;
using Zenledor.VD_SCADA_Facade_3_1;
using Zenledor.VD_SCADA_ParamDiag;

namespace Zenledor.Tests
{
    /// <summary>004 ParamDiagReader against the server stand-in, 025 pairing and histograms.</summary>
    public class ParamDiagTests : IDisposable
    {
        private static readonly DateTime T0 = new DateTime(2026, 1, 1, 10, 0, 0);
        private readonly string m_Data = Path.Combine(Path.GetTempPath(), "paramdiag-" + Guid.NewGuid().ToString("N"));
        /// <summary>The time of the last sample: the server's local time rounded down to the samples' 15-minute step.</summary>
        private readonly DateTime m_Now;

        /// <summary>Server data: the sample configuration and two days of samples of shop 1 machine 1 every
        /// 15 minutes; T1 is the sample's time in minutes, V1V1 its tenth.</summary>
        public ParamDiagTests()
        {
            string sample = Path.Combine(Path.GetDirectoryName(new Uri(typeof(SCADAController).Assembly.CodeBase).LocalPath), "SampleData");
            Directory.CreateDirectory(Path.Combine(m_Data, "Trends"));
            File.Copy(Path.Combine(sample, "Config.xml"), Path.Combine(m_Data, "Config.xml"));
            File.WriteAllLines(Path.Combine(m_Data, "Trends", "shop1_machine1.csv"), new[] { "minutes,T1,V1V1" }.Concat(
                Enumerable.Range(-192, 193).Select(i => string.Format(CultureInfo.InvariantCulture, "{0},{0},{1}", i * 15, i * 1.5))));
            Environment.SetEnvironmentVariable(SCADAController.SERVER_DATA_VARIABLE, m_Data);
            using (var controller = new SCADAController(CultureInfo.InvariantCulture))
            {
                controller.Connect("localhost", 0);
                long step = TimeSpan.FromMinutes(15).Ticks;
                m_Now = new DateTime(controller.GetAstdServerLocalTime().Ticks / step * step);
            }
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(SCADAController.SERVER_DATA_VARIABLE, null);
            Directory.Delete(m_Data, true);
        }

        private static ParamDiagReader Reader()
        {
            var reader = new ParamDiagReader("localhost", 0);
            reader.SetConfig(new ParamDiagReaderConfig { ShopID = 1, MachineID = 1, TrendTagIDs = new[] { "T1", "V1V1" },
                ParamCurrValTagIDs = new[] { "T1" }, ParamDepTagIDs = new[] { new KeyValuePair<string, string>("T1", "V1V1") } });
            return reader;
        }

        [Fact]
        public void ReadDataAddsTheDailyTrendsToTheArchiveWithoutGapOrRepeat()
        {
            // The daily trends hold the last day.
            DateTime now = m_Now;
            using (ParamDiagReader reader = Reader())
            {
                List<ParamDiagReaderSliceDO> all = reader.ReadData(now.AddHours(-36), now.AddMinutes(5))[new Tag1("T1").TagID];
                Assert.Equal(Enumerable.Range(-144, 145).Select(i => i * 15f), all.Select(s => s.Value));
                Assert.Equal(Enumerable.Range(-144, 145).Select(i => now.AddMinutes(i * 15)), all.Select(s => s.Time));

                // Rarefied to an hour: the last sample of each hour; the archive's part hour before the first
                // daily sample and the last, unfinished hour are left out.
                DateTime hour = new DateTime(now.Ticks / TimeSpan.TicksPerHour * TimeSpan.TicksPerHour).AddHours(-3);
                List<ParamDiagReaderSliceDO> hourly = reader.ReadData(hour.AddMinutes(50).AddHours(-36), hour.AddMinutes(50), TimeSpan.FromHours(1))[new Tag1("T1").TagID];
                Assert.Equal(Enumerable.Range(-35, 35).Select(i => hour.AddHours(i).AddMinutes(45)), hourly.Select(s => s.Time));
                Assert.Equal(hourly.Select(s => (float)(s.Time - now).TotalMinutes), hourly.Select(s => s.Value));
            }
        }

        [Fact]
        public void DiagnosticServerReadsPassTheMachinesTrendsDependenciesAndCurrentValues()
        {
            using (ParamDiagReader reader = Reader())
            {
                ParamTrendBaseDO[] trends = reader.ReadDiagnosticServerTrends(m_Now.AddMinutes(-100), m_Now.AddMinutes(1));
                Assert.Equal(new[] { "T1", "V1V1" }, trends.Select(t => t.Tag));
                Assert.Equal(new float[] { -90, -75, -60, -45, -30, -15, 0 }, ((ContinualParamTrendDO)trends[0]).Values);
                Assert.Equal(new[] { -9f, -7.5f, -6f, -4.5f, -3f, -1.5f, 0f }, ((ContinualParamTrendDO)trends[1]).Values);
                Assert.Equal(m_Now.Ticks, DateTime.FromFileTimeUtc(trends[0].Times[6]).Ticks);

                ParamDependenceDO dependence = reader.ReadDiagnosticServerParamDependencies(m_Now.AddMinutes(-20), m_Now.AddMinutes(1)).Single();
                Assert.Equal(new float[] { -15, 0 }, dependence.XValues);
                Assert.Equal(new[] { -1.5f, 0f }, dependence.YValues);

                var current = (ContinualParamValueDO)reader.ReadDiagnosticServerParameterCurrentValues().Single();
                Assert.True(current.HasValue && current.Validity);
                Assert.Equal(0f, current.Value);
            }
        }

        private static ParamDiagReaderSliceDO Slice(double minutes, float value, ValidityDataTypes validity = ValidityDataTypes.ValidityDataTypeGood)
        {
            return new ParamDiagReaderSliceDO(T0.AddMinutes(minutes), value, validity, EventStatusTypes.EventStatusTypePassive);
        }

        private static float[][] Rows(float[,] pairs)
        {
            return Enumerable.Range(0, pairs.GetLength(0)).Select(i => new[] { pairs[i, 0], pairs[i, 1] }).ToArray();
        }

        [Fact]
        public void ConvertFromPairsByExactOrRoundedTimeAndDropsInvalidValues()
        {
            var x = new List<ParamDiagReaderSliceDO> { Slice(0, 1), Slice(1, 2), Slice(2, float.NaN), Slice(3, 4, ValidityDataTypes.ValidityDataTypeError),
                Slice(4, 5, ValidityDataTypes.ValidityDataTypeOutdated) };
            var y = new List<ParamDiagReaderSliceDO> { Slice(0, 10), Slice(1 + 20 / 60.0, 20), Slice(2, 30), Slice(3, 40), Slice(4, 50) };

            Assert.Equal(new[] { new[] { 1f, 10f }, new[] { 5f, 50f } }, Rows(new MeasurementsConverter(TimeSpan.Zero).ConvertFrom(x, y)));
            Assert.Equal(new[] { new[] { 1f, 10f }, new[] { 2f, 20f }, new[] { 5f, 50f } },
                Rows(new MeasurementsConverter(TimeSpan.FromMinutes(1)).ConvertFrom(x, y)));
            Assert.Empty(new MeasurementsConverter(TimeSpan.Zero).ConvertFrom(x, new List<ParamDiagReaderSliceDO>()));
        }

        [Fact]
        public void HistogramBinsAreHalfOpenButTheLastAndWeighTheValuesInRange()
        {
            float[] values = { 0, 1, 2, 2.5f, 5, 7.5f, 10, 11 };
            var observations = new float[values.Length, 2];
            for (int i = 0; i < values.Length; i++)
                observations[i, 0] = values[i];

            var bins = new SCADA_HistogramBuilder(observations).CalculateHistogramDataFor(0, 10, 4);

            Assert.Equal(new[] { 0f, 2.5f, 5f, 7.5f }, bins.Select(b => b.LowestValue));
            Assert.Equal(new[] { 2.5f, 5f, 7.5f, 10f }, bins.Select(b => b.HighestValue));
            Assert.Equal(new long[] { 3, 1, 1, 2 }, bins.Select(b => b.ObservationsCount));
            Assert.Equal(new[] { 3 / 7.0, 1 / 7.0, 1 / 7.0, 2 / 7.0 }, bins.Select(b => b.GetWeight()));
        }

        [Fact]
        public void HistogramRangeCountFollowsTheValuesInRange()
        {
            var observations = new float[100, 2];
            for (int i = 0; i < 100; i++)
                observations[i, 0] = i;

            var bins = new SCADA_HistogramBuilder(observations).CalculateHistogramDataFor(0, 99);

            Assert.Equal(new long[] { 25, 25, 25, 25 }, bins.Select(b => b.ObservationsCount));
            Assert.Empty(new SCADA_HistogramBuilder(observations).CalculateHistogramDataFor(5, 4));
        }
    }
}
