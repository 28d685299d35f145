/*
 * Runs the ASTDReportsGen program's entry point in-process against a private install root and
 * checks its exit codes, console messages and the PDFs it reports as built. The constructor copies
 * ASTD_Reports.xml from the install root named by the environment variable into a fresh temp root,
 * then points the variable at that root, so each test can edit its own copy of the config. Run
 * captures console output around the entry point call, Built pulls the built file paths out of
 * that text, and PdfText reads the PDF back with all whitespace removed, which is why expected
 * strings are written without spaces.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Quatemex.ASTD2.Sdko2PathesLib;
using Xunit;

namespace Zenledor.Tests
{
    /// <summary>
    /// 021 ASTDReportsGen from its Main against a copy of the server stand-in's sample data and an install
    /// root in the temp folder holding the sample ASTD_Reports.xml (or a changed copy). Needs the printer
    /// stand-in: stubs/ReportPrinter/start.sh.
    /// </summary>
    [Collection(ServerDataCollection.Name)]
    public class ASTDReportsGenTests : IDisposable
    {
        private readonly ServerDataFolder m_Server = new ServerDataFolder();
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own root and config
        /// copy under a fresh name.
        /// </summary>
        private readonly string m_Root = Path.Combine(Path.GetTempPath(), "installroot-" + Guid.NewGuid().ToString("N"));
        private readonly string m_Config;

        public ASTDReportsGenTests()
        {
            // This must run before the variable is repointed, because until then it still names
            // the root that holds the sample config; with the order reversed it would look inside
            // the empty temp root.
            string sample = Path.Combine(Environment.GetEnvironmentVariable(ScadaInstallInfoProvider.ROOT_VARIABLE), "Cfg", "ASTD_Reports.xml");
            m_Config = Path.Combine(m_Root, "Cfg", "ASTD_Reports.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(m_Config));
            File.Copy(sample, m_Config);
            // From here the program under test resolves its install root, and so its Cfg and Data
            // folders, to the temp root.
            Environment.SetEnvironmentVariable(ScadaInstallInfoProvider.ROOT_VARIABLE, m_Root);
        }

        public void Dispose()
        {
            m_Server.Dispose();
            // The recursive delete removes the config copy and any Data/Reports output the program
            // wrote.
            Directory.Delete(m_Root, true);
        }

        private static int Run(out string output, params string[] args)
        {
            TextWriter console = Console.Out;
            StringWriter writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                // Every call gets /TimeOut:5 appended after the test's own arguments. Main is
                // static, so Invoke takes a null target, and its return value is cast to int as
                // the exit code.
                return (int)Assembly.Load("ASTDReportsGen").EntryPoint.Invoke(null, new object[] { args.Concat(new[] { "/TimeOut:5" }).ToArray() });
            }
            finally
            {
                // Restored in finally so a throwing Main still leaves the console as it was, and
                // output still holds whatever was written before the exception.
                Console.SetOut(console);
                output = writer.ToString();
            }
        }

        /// <summary>The files that the program says it built.</summary>
        private static string[] Built(string output)
        {
            // The prefix is 16 characters including its colon and trailing space, so Substring(16)
            // leaves the path; Trim drops the '\r' that remains when lines end in "\r\n".
            return output.Split('\n').Where(l => l.StartsWith("Отчет построен: ")).Select(l => l.Substring(16).Trim()).ToArray();
        }

        private static string PdfText(string file)
        {
            // Page texts are concatenated in page order, so a match can span a page break.
            using (UglyToad.PdfPig.PdfDocument pdf = UglyToad.PdfPig.PdfDocument.Open(file))
                return string.Concat(pdf.GetPages().Select(p => new string(p.Text.Where(c => !char.IsWhiteSpace(c)).ToArray())));
        }

        [Theory]
        [InlineData("Params", "Параметрыагрегата", "Давлениегазанавходе")]
        [InlineData("Vibro", "Вибросостояниеагрегата", "Осевойсдвиг")]
        [InlineData("TechState", "Техническоесостояниеагрегата", "Журналсообщений")]
        [InlineData("Measures", "Замерывибрацииагрегата", "Опора3")]
        public void EachReportTypeWritesItsPdfWhereTheProgramSays(string folderKey, string reportName, string row)
        {
            string output;
            // Exit code 0 means the single requested report for shop 1, machine 2 was built.
            Assert.Equal(0, Run(out output, "/ShopId:1", "/MachineId:2", "/FolderKey:" + folderKey, "/Condition:c1"));
            string file = Built(output).Single();
            Assert.StartsWith(Path.Combine(m_Root, "Data", "Reports", folderKey), file);
            // The name ends with an eight-digit date, a six-digit time, the machine id 2 and the
            // condition c1.
            Assert.Matches(@"-SCADA-SAMPLE#1_\d{8}-\d{6}_2_c1\.pdf$", file);
            string text = PdfText(file);
            Assert.Contains(reportName + ":ГПА-16Волна,машина№2", text);
            Assert.Contains(row, text);
        }

        [Fact]
        public void AllMachinesOfAllShopsAndColumnsFromTheCommandLine()
        {
            string output;
            // Noon of the day before, server time (the sample server is 3 h ahead of UTC).
            DateTime dayBefore = DateTime.UtcNow.AddHours(3).AddDays(-1).Date.AddHours(12);
            // No shop or machine id is given, so the run covers all machines of all shops; the
            // lower-case "params" still selects the Params reports.
            Assert.Equal(0, Run(out output, "/FolderKey:params", "/Column1:" + dayBefore.ToString("yyyy-MM-ddTHH:mm:ss")));
            string[] files = Built(output);
            // The last seven characters of each path, such as "_1_.pdf", carry the machine id with
            // an empty condition, so machines 1, 2 and 3 each get one file, in that order.
            Assert.Equal(new[] { "_1_.pdf", "_2_.pdf", "_3_.pdf" }, files.Select(f => f.Substring(f.Length - 7)));
            // The stamp in each name follows the Column1 time: the day as yyyyMMdd, then 120000
            // for noon.
            Assert.All(files, f => Assert.Contains("_" + dayBefore.ToString("yyyyMMdd") + "-120000_", f));
        }

        [Fact]
        public void UnknownFolderKeyMachineOrModelGiveExitCode1AndTheirMessages()
        {
            string output;
            // Machine 1 of shop 1 exists, but its model has no Daily report.
            Assert.Equal(1, Run(out output, "/ShopId:1", "/MachineId:1", "/FolderKey:Daily"));
            Assert.Contains("Отчет не настроен: цех 1, агрегат 1, модель 1", output);

            // Machine 9 has no model, which gets a different message from a missing report.
            Assert.Equal(1, Run(out output, "/ShopId:1", "/MachineId:9", "/FolderKey:Params"));
            Assert.Contains("Не найдена модель агрегата: цех 1, агрегат 9", output);

            XDocument config = XDocument.Load(m_Config);
            // Removing model 2 leaves the machine of shop 2 that uses it without a report, so the
            // all-shops run below builds the other two and still exits with 1.
            config.Root.Elements("MachineModel").First(m => (string)m.Attribute("MachineModelId") == "2").Remove();
            config.Save(m_Config);
            Assert.Equal(1, Run(out output, "/ShopId:0", "/MachineId:0", "/FolderKey:Params"));
            Assert.Equal(2, Built(output).Length);
            Assert.Contains("Отчет не настроен: цех 2, агрегат 3, модель 2", output);
        }

        [Fact]
        public void DuplicateFolderKeysOfAModelAreRefused()
        {
            XDocument config = XDocument.Load(m_Config);
            XElement model = config.Root.Elements("MachineModel").First();
            // Copies the model's last ReportConfig and gives it the key PARAMS, which clashes with
            // Params when case is ignored.
            XElement copy = new XElement(model.Elements("ReportConfig").Last());
            copy.SetAttributeValue("FolderKey", "PARAMS");
            model.Add(copy);
            config.Save(m_Config);
            string output;
            // The request is for Vibro, not the duplicated key, yet the run fails and builds
            // nothing.
            Assert.Equal(1, Run(out output, "/ShopId:1", "/MachineId:1", "/FolderKey:Vibro"));
            Assert.Contains("Значения атрибута FolderKey должны быть уникальны", output);
            Assert.Empty(Built(output));
        }

        [Fact]
        public void AMeasuresConfigWithoutVibroGroupsAndATechStateGroupWithOnlyMessagesStillBuild()
        {
            XDocument config = XDocument.Load(m_Config);
            XElement model = config.Root.Elements("MachineModel").First();
            // Single throws unless exactly one Measures and one TechState config exist in this
            // model, so the edits hit the intended reports.
            model.Elements("ReportConfig").Single(r => (string)r.Attribute("FolderKey") == "Measures").Element("VibroGroups").Remove();
            model.Elements("ReportConfig").Single(r => (string)r.Attribute("FolderKey") == "TechState").Element("Groups")
                .Add(new XElement("Group", new XAttribute("Name", "Журнал агрегата"), new XElement("Messages", new XAttribute("Show", "1"), new XAttribute("MaxCount", "5"))));
            config.Save(m_Config);
            string output;
            Assert.Equal(0, Run(out output, "/ShopId:1", "/MachineId:2", "/FolderKey:Measures"));
            // The measures report still builds with its vibro groups removed, and the asserted
            // text appears in its PDF.
            Assert.Contains("Режим", PdfText(Built(output).Single()));

            Assert.Equal(0, Run(out output, "/ShopId:1", "/MachineId:2", "/FolderKey:TechState"));
            Assert.Contains("Журналагрегата", PdfText(Built(output).Single()));
        }

        [Fact]
        public void ABadCommandLinePrintsTheUsageAndBuildsNothing()
        {
            string output;
            // A non-numeric shop id makes the program echo the bad argument and print the usage;
            // the missing Data folder shows that nothing was written.
            Assert.Equal(1, Run(out output, "/ShopId:one", "/MachineId:1", "/FolderKey:Params"));
            Assert.Contains("/ShopId:one", output);
            Assert.Contains("Использование: ASTDReportsGen.exe /FolderKey:", output);
            Assert.False(Directory.Exists(Path.Combine(m_Root, "Data")));

            // Column2 given without Column1 is rejected with a message naming /Column1.
            Assert.Equal(1, Run(out output, "/ShopId:1", "/MachineId:1", "/FolderKey:Params", "/Column2:1,Days"));
            Assert.Contains("/Column1", output);
        }
    }
}
