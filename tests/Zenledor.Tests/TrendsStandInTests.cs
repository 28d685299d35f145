/*
 * Runs Facade_Diag's trend, black-box and latest-value functions on machine 2 of shop 1 against a
 * CSV of daily samples written into the copied data folder, and checks what is printed. The sample
 * rows sit at whole days before m_Last, today's UTC midnight, so the expected values do not depend
 * on the hour the tests run. Run adds the server, shop and machine switches and squeezes white
 * space. Time builds time switches in the server's UTC+3 local time. Items renders an array the
 * way the program prints it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Zenledor.Tests
{
    /// <summary>
    /// 029 Facade_Diag's trend, short-trend, black-box and LpbSrv functions against the server
    /// stand-in, on daily samples of machine 1.2 whose times (midnights, UTC) stay put all day.
    /// </summary>
    [Collection(ServerDataCollection.Name)]
    public class TrendsStandInTests : IDisposable
    {
        private readonly ServerDataFolder m_Folder = new ServerDataFolder();
        /// <summary>The last sample's time: today's midnight, UTC.</summary>
        private readonly DateTime m_Last = DateTime.UtcNow.Date;

        public TrendsStandInTests()
        {
            // Rows sit at -4320, -2880, -1440 and 0 minutes, which is -3, -2, -1 and 0 days. MS
            // holds 0, 0, 1 and 2, and V1H1 rises to 9.99 only on the last row.
            File.WriteAllText(Path.Combine(m_Folder.Folder, "Trends", "shop1_machine2.csv"),
                "minutes,V1V1,V1H1,T1,MS\n-4320,7.5,1,4000,0\n-2880,11.5,1,4100,0\n-1440,2,1,3000,1\n0,2.5,9.99,0,2\n");
        }

        public void Dispose()
        {
            m_Folder.Dispose();
        }

        /// <summary>Runs 029 on machine 1.2; its output with each run of white space made one space.</summary>
        private static string Run(params string[] args)
        {
            string output;
            var all = new List<string> { "/server:localhost", "/shopID:1", "/machineID:2" };
            all.AddRange(args);
            Assert.Equal(0, ServerDataFolder.RunFacadeDiag(out output, all.ToArray()));
            // Turning each run of white space into one space lets the tests match multi-line
            // printouts with single-space fragments.
            return Regex.Replace(output, @"\s+", " ");
        }

        /// <summary>A switch with a time days after the last sample, in the sample server's local time (UTC+3).</summary>
        private string Time(string name, double days)
        {
            return "/" + name + ":" + m_Last.AddDays(days).AddHours(3).ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
        }

        private static string Items(params object[] values)
        {
            // For example, Items(7.5f, 2f) gives "2 items [0] = 7.5 [1] = 2".
            var text = new StringBuilder(values.Length + " items");
            for (int i = 0; i < values.Length; i++)
                text.Append(" [").Append(i).Append("] = ").Append(Convert.ToString(values[i], CultureInfo.InvariantCulture));
            return text.ToString();
        }

        [Fact]
        public void DailyTrendsKeepTheLastDayOfTheRangeWithItsEdgesAndTheFileDumpsWith017()
        {
            // The range runs from three days to one day before m_Last. Only the sample at -1 day,
            // value 2, comes back for V1V1, and E1S gives an empty discrete trend.
            string output = Run("/function:GetDailyTrends", "/tags:V1V1,E1S", Time("minTime", -3), Time("maxTime", -1));
            Assert.Contains("Values = " + Items(2f), output);
            Assert.Contains("DiscreteRawTrendDO TrendType = Discrete Times = 0 items", output);

            output = Run("/function:GetDailyTrendsFile", Time("minTime", -1), Time("maxTime", 0));
            string file = Regex.Match(output, "Файл (.*) сохранен").Groups[1].Value;
            TextReader input = Console.In;
            TextWriter console = Console.Out;
            Console.SetIn(new StringReader(""));
            Console.SetOut(new StringWriter());
            try
            {
                // The saved file is dumped through the Astd3Tnd64Dump entry point with an empty
                // input and a discarded output, and both are restored afterwards. The dump text is
                // then read from a .txt file beside the saved file.
                Assert.Equal(0, Assembly.Load("Astd3Tnd64Dump").EntryPoint.Invoke(null, new object[] { new[] { file, "/full" } }));
            }
            finally
            {
                Console.SetIn(input);
                Console.SetOut(console);
            }
            // The dump is read as code page 1251 text so that its Cyrillic parts decode.
            string dump = File.ReadAllText(Path.ChangeExtension(file, ".txt"), Encoding.GetEncoding(1251));
            File.Delete(file);
            File.Delete(Path.ChangeExtension(file, ".txt"));
            Assert.Contains("Trends Count: 4", dump);
            Assert.Contains(" 2.5 (V:Good, S:Passive", dump);
            // V1H1's 9.99 is above the 7.1 high warning level shown below, so it is marked
            // HighWarning, while 2.5 is marked Passive.
            Assert.Contains(" 9.99 (V:Good, S:HighWarning", dump);
            Assert.Contains("Have high warning: True\tHigh warning level: 7.1", dump);
        }

        [Fact]
        public void RetrospectiveCsvArchiveSavesEveryChunkOfALongArchive()
        {
            var csv = new StringBuilder("minutes,V1V1,V1V2,V1H1,V2V1,V3V1,V3A2,T1,R1,R2\n");
            // Samples every 5 minutes from -5760 minutes (four days back) to 0 give 1153 rows.
            for (int minutes = -5760; minutes <= 0; minutes += 5)
                csv.Append(minutes).Append(",3.02,33.28,3.27,1.87,4.44,113.23,4822.02,54.57,5.17\n");
            File.WriteAllText(Path.Combine(m_Folder.Folder, "Trends", "shop1_machine2.csv"), csv.ToString());

            string output = Run("/function:GetRetrospectiveTrendsCsvArchive", Time("minTime", -5), Time("maxTime", 1));
            string file = Regex.Match(output, "Файл (.*) сохранен").Groups[1].Value;
            string[] lines = File.ReadAllLines(file);
            File.Delete(file);
            Assert.StartsWith("time,V1V1,", lines[0]);
            // The expected count is one header line plus 5760 / 5 + 1 = 1153 samples. The range
            // from -5 to +1 days covers all of them, so no chunk of the long archive may be lost.
            Assert.Equal(1 + 5760 / 5 + 1, lines.Length);
        }

        [Fact]
        public void RetrospectiveRawTrendsGiveTheSamplesFromTheStartOfTheRange()
        {
            string output = Run("/function:GetRetrospectiveRawTrendsAbsInterval", "/tags:V1V1", Time("minTime", -3), Time("maxTime", -0.5));
            // The range from -3 to -0.5 days holds the samples at -3, -2 and -1 days, with values
            // 7.5, 11.5 and 2.
            Assert.Contains("Values = " + Items(7.5f, 11.5f, 2f), output);
        }

        [Fact]
        public void ShortTrendsCoverTheTimeRangeUpToTheRequestTime()
        {
            // A one-day range ending at -1 day takes the samples at -2 and -1 days, with values
            // 11.5 and 2.
            string output = Run("/function:GetRarTrendRelTime", "/tags:V1V1", Time("requestTime", -1), "/timeRange:1.00:00:00");
            Assert.Contains("Values = " + Items(11.5f, 2f), output);
        }

        [Fact]
        public void BlackboxPrintsTheStopwayOfEachChannel()
        {
            // A slice at -1 day gives the three samples from -2 days up to the last one, with
            // values 11.5, 2 and 2.5.
            string output = Run("/function:GetVibroPointStopways", "/pointID:1", Time("sliceTime", -1));
            Assert.Contains("Direction = DirectionVert", output);
            Assert.Contains("Values = " + Items(11.5f, 2f, 2.5f), output);
        }

        [Fact]
        public void LpbSrvGivesTheLatestValuesWithTheTimeTagsAndTheOrbitOfARadialPair()
        {
            string output = Run("/function:GetED", "/tags:V1V1,E1S");
            Assert.Matches(@"Tag = V1V1 \[\d+\] ValueType = DataTypeFloat Value = 2\.5 Validity = ValidityDataTypeGood EventStatus = EventStatusTypePassive", output);
            Assert.Matches(@"Tag = E1S \[\d+\] ValueType = DataTypeInteger Value = null Validity = ValidityDataTypeNodata", output);
            // The CC time tag carries the last sample's time as a UTC file time, which is m_Last
            // itself.
            Assert.Matches(@"Tag = CC \[\d+\] ValueType = DataTypeFileTime Value = " + m_Last.ToFileTimeUtc(), output);

            output = Run("/function:GetPointOrbit", "/pointID:1");
            Assert.Contains("Waves = 2 items", output);
            Assert.Contains("[DirectionHor] = 1024 items", output);
            Assert.Contains("[DirectionVert] = 1024 items", output);
        }

        [Fact]
        public void AFailedAsyncRequestPrintsTheServerErrorAndEnds()
        {
            string output;
            // Machine 9 is not in the data. The program still exits with 0 and prints the server
            // exception that names that machine.
            Assert.Equal(0, ServerDataFolder.RunFacadeDiag(out output, "/server:localhost", "/function:GetDailyRawTrendsAbsInterval", "/shopID:1", "/machineID:9", "/tags:V1V1"));
            Assert.Contains("SCADAFacadeException: Агрегат 9", output);
        }
    }
}
