/*
 * Writes a small 64-bit trend file in the constructor and checks that it reads back, survives
 * compression, handles repeated reads, accepts values set as other types, and dumps through
 * Trend3Dumper and the Astd3Tnd64Dump program. The fixture holds two four-point trends starting at
 * Begin, one second apart: V1H2 as floats and T2 as integers with its second point at validity 3,
 * plus one family whose single member names V1H2. CreateTrend fills in the tag, begin time,
 * one-second step and name, and AssertSameValues serves the plain and compressed checks alike.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Astd3DataFileLib;
using Xunit;
using Zenledor.Astd3DataFiles;
using Zenledor.DomainObjects;

namespace Zenledor.Tests
{
    /// <summary>
    /// Each test gets its own temp folder holding trend.tnd, which Dispose deletes.
    /// </summary>
    public class Astd3DataFilesTests : IDisposable
    {
        /// <summary>
        /// A local-kind time, so the dump program's local-time filter and the OADate values in CSV
        /// rows line up with it.
        /// </summary>
        static readonly DateTime Begin = new DateTime(2024, 5, 20, 10, 0, 0, DateTimeKind.Local);
        readonly string m_Dir = Path.Combine(Path.GetTempPath(), "astd3_" + Guid.NewGuid().ToString("N"));
        readonly string m_File;

        public Astd3DataFilesTests()
        {
            Directory.CreateDirectory(m_Dir);
            m_File = Path.Combine(m_Dir, "trend.tnd");
            // The file is created and then closed before any test reads it.
            Astd3TndFile3 file = new Astd3TndFile3(Astd3DataFileTypes.Astd3DataFileTypeTrend64);
            file.Open(m_File, E_ASTD3_FILE_OPEN_MODE.omCreate);
            file.MachineName = "ГПА-7";
            CreateTrend(file, "V1H2", DataTypes.DataTypeFloat).SetValues(new[] { 2.5f, 2.75f, 3f, 3.25f });
            ITrendData3 data = CreateTrend(file, "T2", DataTypes.DataTypeInteger);
            data.SetValues(new[] { 3000, 3010, 3020, 3030 });
            // Validity 3 marks the second point; the dumps show it as Doubtful and points at 0 as
            // Good.
            data.SetValidities(new sbyte[] { 0, 3, 0, 0 });
            IFamily3 family = file.CreateFamily();
            family.FamilyProperties.Name = "Опора 1";
            // The family member refers to its trend by tag text, which is checked after reading
            // back.
            family.CreateFamilyMembers(1)[0].TagTextID = "V1H2";
            file.Close();
        }

        static ITrendData3 CreateTrend(ITndFile3 file, string tag, DataTypes dataType)
        {
            ITrendDescriptor3 desc;
            return CreateTrend(file, tag, dataType, out desc);
        }

        static ITrendData3 CreateTrend(ITndFile3 file, string tag, DataTypes dataType, out ITrendDescriptor3 desc)
        {
            IParamTag3 paramTag;
            ITrendData3 data;
            // Every trend gets four points; the tag, descriptor and data objects come back through
            // out parameters.
            file.CreateTrend(4, BandTypes.BandTypeUndefined, TrendTypes.TrendTypeParameter, dataType, out paramTag, out desc, out data);
            paramTag.Tag64.TagTextID = tag;
            paramTag.BeginTime = Begin;
            // The step is stored in ticks: one second is 10,000,000.
            desc.TimeStep = TimeSpan.FromSeconds(1).Ticks;
            desc.PProperties.Name = "Параметр " + tag;
            return data;
        }

        public void Dispose()
        {
            Directory.Delete(m_Dir, true);
        }

        static Astd3TndFile3 OpenRead(string fileName)
        {
            Astd3TndFile3 file = new Astd3TndFile3(Astd3DataFileTypes.Astd3DataFileTypeTrend64);
            file.Open(fileName, E_ASTD3_FILE_OPEN_MODE.omRead);
            return file;
        }

        static void AssertSameValues(string fileName, bool compressed)
        {
            Astd3TndFile3 file = OpenRead(fileName);
            Assert.Equal("ГПА-7", file.MachineName);
            // Trends read back in creation order, so index 0 is V1H2 and index 1 is T2.
            Assert.Equal(new[] { "V1H2", "T2" }, file.ParamTags.Select(t => t.Tag64.TagTextID));
            Assert.Equal("V1H2", file.Families[0].FamilyMembers[0].TagTextID);
            Assert.Equal(Begin, file.ParamTags[1].BeginTime);
            // OrderNumber is one-based: the second trend has 2.
            Assert.Equal(2, file.GetTrendDescriptor(1).OrderNumber);
            // The written file reads back uncompressed; the compressor's copy reads back with the
            // flag set.
            Assert.Equal(compressed, file.GetTrendDescriptor(1).Compressed);
            Assert.Equal("Параметр T2", file.GetTrendDescriptor(1).PProperties.Name);
            Assert.Equal(new[] { 3000, 3010, 3020, 3030 }, file.GetTrendData(1).GetInt32Values());
            Assert.Equal(new sbyte[] { 0, 3, 0, 0 }, file.GetTrendData(1).GetValidities());
            Assert.Equal(new[] { 2.5f, 2.75f, 3f, 3.25f }, file.GetTrendData(0).GetFloatValues());
            file.Close();
        }

        [Fact]
        public void WrittenFileReadsBack()
        {
            AssertSameValues(m_File, false);
        }

        [Fact]
        public void SecondOpenFailsWithTheResourceMessage()
        {
            Astd3TndFile3 file = OpenRead(m_File);
            // A second Open on an object that is already open throws with the message from
            // resources.
            Exception ex = Assert.Throws<Zenledor.AstdFilesCommon.Astd3DataFileException>(() => file.Open(m_File, E_ASTD3_FILE_OPEN_MODE.omRead));
            Assert.Equal("Файл уже открыт.", ex.Message);
            file.Close();
        }

        [Fact]
        public void CompressedCopyReadsBackTheSameValues()
        {
            string copy = Path.Combine(m_Dir, "copy.tnd");
            new TrendFile3Compressor().Compress(m_File, copy);
            AssertSameValues(copy, true);
        }

        [Fact]
        public void TrendReadAfterARangedReadOrANewTrendIsTheAskedOne()
        {
            Astd3TndFile3 file = OpenRead(m_File);
            // Reads all of trend 0 first, then a ranged read of trend 1 (start 0, count 2 gives
            // 3000 and 3010), then trend 0 again; each read must return the trend asked for, not
            // the previous one.
            file.GetTrendData(0);
            Assert.Equal(new[] { 3000, 3010 }, file.GetTrendData(1, 0, 2).GetInt32Values());
            Assert.Equal(new[] { 2.5f, 2.75f, 3f, 3.25f }, file.GetTrendData(0).GetFloatValues());
            file.Close();

            file = new Astd3TndFile3(Astd3DataFileTypes.Astd3DataFileTypeTrend64);
            file.Open(Path.Combine(m_Dir, "new.tnd"), E_ASTD3_FILE_OPEN_MODE.omCreate);
            CreateTrend(file, "T1", DataTypes.DataTypeInteger).SetValues(new[] { 1, 2, 3, 4 });
            // Adding a second trend must leave the first descriptor's name unchanged.
            Assert.Equal("Параметр T1", file.GetTrendDescriptor(0).PProperties.Name);
            CreateTrend(file, "T2", DataTypes.DataTypeInteger).SetValues(new[] { 5, 6, 7, 8 });
            Assert.Equal("Параметр T1", file.GetTrendDescriptor(0).PProperties.Name);
            file.Close();
        }

        [Fact]
        public void ValuesSetAsAnotherAcceptedTypeAreWritten()
        {
            string fileName = Path.Combine(m_Dir, "types.tnd");
            Astd3TndFile3 file = new Astd3TndFile3(Astd3DataFileTypes.Astd3DataFileTypeTrend64);
            file.Open(fileName, E_ASTD3_FILE_OPEN_MODE.omCreate);
            // Unsigned values set on a boolean trend read back as the same ints.
            CreateTrend(file, "B", DataTypes.DataTypeBoolean).SetValues(new uint[] { 1, 0, 1, 1 });
            ITrendDescriptor3 desc;
            ITrendData3 data = CreateTrend(file, "F", DataTypes.DataTypeFloat, out desc);
            SetBoundaries(desc);
            // Ushort values go into a float trend with int bounds 0 to 100 and float bounds 0 to
            // 10, and read back scaled: 50 becomes 5.
            data.SetValues(new ushort[] { 0, 10, 50, 100 });
            data = CreateTrend(file, "U", DataTypes.DataTypeUnsignedInteger16, out desc);
            SetBoundaries(desc);
            // The reverse: floats set on a UInt16 trend read back scaled up, so 5 becomes 50.
            data.SetValues(new[] { 0f, 1f, 5f, 10f });
            file.Close();

            file = OpenRead(fileName);
            Assert.Equal(new[] { 1, 0, 1, 1 }, file.GetTrendData(0).GetInt32Values());
            Assert.Equal(new[] { 0f, 1f, 5f, 10f }, file.GetTrendData(1).GetFloatValues());
            Assert.Equal(new ushort[] { 0, 10, 50, 100 }, file.GetTrendData(2).GetUInt16Values());
            file.Close();
        }

        static void SetBoundaries(ITrendDescriptor3 desc)
        {
            desc.CreateIntBoundaries();
            desc.IntBoundaries.MinInt = 0;
            desc.IntBoundaries.MaxInt = 100;
            desc.CreateFloatBoundaries();
            desc.FloatBoundaries.MinFloat = 0;
            desc.FloatBoundaries.MaxFloat = 10;
        }

        static string Dump(string fileName, DumpType type, params string[] tags)
        {
            StringWriter writer = new StringWriter();
            // The full DateTime range applies no time filter.
            new Trend3Dumper().DumpFile(fileName, writer, type, tags, DateTime.MinValue, DateTime.MaxValue);
            return writer.ToString();
        }

        [Fact]
        public void DumpKindsAndTagFilter()
        {
            string meta = Dump(m_File, DumpType.MetaOnly);
            Assert.Contains("Tag: 'T2'", meta);
            // A metadata dump names the tags but prints no values.
            Assert.DoesNotContain("3010", meta);

            string full = Dump(m_File, DumpType.FullDump);
            Assert.Contains(" 3010 (V:Doubtful", full);
            Assert.Contains(" 3.25 (V:Good", full);

            // Splitting on NewLine makes each CSV row one element, so Assert.Contains checks for a
            // whole row.
            string[] csv = Dump(m_File, DumpType.CSVDump).Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            Assert.Contains("Общее число трендов: 2", csv);
            // A row puts each trend's OADate time, value and validity side by side; at Begin plus
            // one second: V1H2 at 2.75 with 0, then T2 at 3010 with 3.
            Assert.Contains(Begin.AddSeconds(1).ToOADate() + ";2.75;0;" + Begin.AddSeconds(1).ToOADate() + ";3010;3;", csv);

            // The lower-case filter still selects T2, so tag matching ignores case.
            string filtered = Dump(m_File, DumpType.FullDump, "t");
            Assert.Contains("Tag: 'T2'", filtered);
            Assert.DoesNotContain("V1H2'", filtered);
        }

        [Fact]
        public void ACsvDumpKeepsColumnsAlignedUnderADateFilter()
        {
            string fileName = Path.Combine(m_Dir, "timed.tnd");
            Astd3TndFile3 file = new Astd3TndFile3(Astd3DataFileTypes.Astd3DataFileTypeTrend64);
            file.Open(fileName, E_ASTD3_FILE_OPEN_MODE.omCreate);
            CreateTrend(file, "V1H2", DataTypes.DataTypeFloat).SetValues(new[] { 2.5f, 2.75f, 3f, 3.25f });
            CreateTrend(file, "T2", DataTypes.DataTypeInteger).SetValues(new[] { 3000, 3010, 3020, 3030 });
            // T2 takes its times from the T2T trend, whose values run from Begin plus 100 to 103
            // seconds.
            file.ParamTags[1].TimeTag.TagTextID = "T2T";
            CreateTrend(file, "T2T", DataTypes.DataTypeFileTime).SetValues(Enumerable.Range(0, 4).Select(i => Begin.AddSeconds(100 + i).ToFileTime()).ToArray());
            file.Close();

            StringWriter writer = new StringWriter();
            // Starting at Begin plus 50 s drops every V1H2 point while T2's points remain.
            new Trend3Dumper().DumpFile(fileName, writer, DumpType.CSVDump, null, Begin.AddSeconds(50), DateTime.MaxValue);
            string[] csv = writer.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            // V1H2's three fields stay empty, so T2's time, value and validity stay in their own
            // columns.
            Assert.Contains(";;;" + Begin.AddSeconds(101).ToOADate() + ";3010;0;", csv);
        }

        [Fact]
        public void DumperExportsTheSelectedTrendsAndAllTrendsWhenTheFilterIsDropped()
        {
            string fileName = Path.Combine(m_Dir, "steps.tnd");
            Astd3TndFile3 file = new Astd3TndFile3(Astd3DataFileTypes.Astd3DataFileTypeTrend64);
            file.Open(fileName, E_ASTD3_FILE_OPEN_MODE.omCreate);
            ITrendDescriptor3 desc;
            CreateTrend(file, "V1H2", DataTypes.DataTypeFloat, out desc).SetValues(new[] { 2.5f, 2.75f, 3f, 3.25f });
            // The step is changed after creation and before Close, so V1H2's points are two
            // seconds apart while T2 and T3 stay at one.
            desc.TimeStep = TimeSpan.FromSeconds(2).Ticks;
            CreateTrend(file, "T2", DataTypes.DataTypeInteger).SetValues(new[] { 3000, 3010, 3020, 3030 });
            CreateTrend(file, "T3", DataTypes.DataTypeInteger).SetValues(new[] { 4000, 4010, 4020, 4030 });
            file.Close();

            Trend3Dumper dumper = new Trend3Dumper();
            StringWriter writer = new StringWriter();
            // The filter T selects T2 and T3 but not V1H2.
            dumper.DumpFile(fileName, writer, DumpType.CSVDump, new[] { "T" }, DateTime.MinValue, DateTime.MaxValue);
            string[] csv = writer.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            // At Begin plus one second both selected trends share one row, three fields each.
            Assert.Contains(Begin.AddSeconds(1).ToOADate() + ";3010;0;" + Begin.AddSeconds(1).ToOADate() + ";4010;0;", csv);

            writer = new StringWriter();
            // A null filter dumps all trends, including V1H2.
            dumper.DumpFile(fileName, writer, DumpType.MetaOnly, null, DateTime.MinValue, DateTime.MaxValue);
            Assert.Contains("Tag: 'V1H2'", writer.ToString());
            Assert.Contains("Tag: 'T3'", writer.ToString());
        }

        static int RunDumpProgram(params string[] args)
        {
            return RunProgram("Astd3Tnd64Dump", args);
        }

        /// <summary>Runs the Main of a console program with no console input and its output dropped.</summary>
        internal static int RunProgram(string assemblyName, params string[] args)
        {
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            // An empty input gives end of input to any read from the console, so the program
            // cannot wait for typing.
            Console.SetIn(new StringReader(""));
            Console.SetOut(new StringWriter());
            try
            {
                return (int)Assembly.Load(assemblyName).EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetIn(oldIn);
                Console.SetOut(oldOut);
            }
        }

        [Fact]
        public void DumpProgramFiltersByLocalTime()
        {
            // Both bounds are included: 10:00:01 and 10:00:02 keep 3010 and 3020 and drop the
            // points at 10:00:00 and 10:00:03.
            Assert.Equal(0, RunDumpProgram(m_File, "/full", "/tags:T2", "/from:2024-05-20 10:00:01", "/to:2024-05-20 10:00:02"));
            // The program writes the dump next to the input with a .txt extension, in code page
            // 1251.
            string dump = File.ReadAllText(Path.ChangeExtension(m_File, ".txt"), System.Text.Encoding.GetEncoding(1251));
            Assert.Contains(" 3010 (V:Doubtful", dump);
            Assert.Contains(" 3020 (V:Good", dump);
            Assert.DoesNotContain(" 3000 ", dump);
            Assert.DoesNotContain(" 3030 ", dump);
        }

        [Fact]
        public void DumpProgramWithoutInputFileExitsWith2()
        {
            // A missing input file gives exit code 2.
            Assert.Equal(2, RunDumpProgram(Path.Combine(m_Dir, "missing.tnd")));
        }
    }
}
