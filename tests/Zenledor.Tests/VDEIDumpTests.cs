/*
 * Tests run the inspection dump program on a real inspection file. The constructor connects a
 * SCADAController, calls RequestMachineInspection(1, 1, this), receives the result through the
 * IAsyncOpEvents callbacks, waits for EndOfData, and writes the bytes to insp.dat in a fresh
 * temporary folder. Dispose deletes that folder. The tests run the program with text, XML and
 * multi-file switches and check its exit codes, its output, and its refusal of missing or
 * wrong-type input.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Text;
using System.Xml.Linq;
using Astd3DataFileLib;
using Xunit;
using Zenledor.AstdFilesCommon;
using Zenledor.VD_SCADA_Facade_3_1;

namespace Zenledor.Tests
{
    /// <summary>016 from its Main on an inspection that the server stand-in makes from its sample data.</summary>
    [Collection(ServerDataCollection.Name)]
    public class VDEIDumpTests : IDisposable, IAsyncOpEvents<KeyValuePair<DateTime, byte[]>>
    {
        /// <summary>
        /// The GUID in the folder name keeps separate runs from sharing or deleting each other's
        /// files.
        /// </summary>
        readonly string m_Dir = Path.Combine(Path.GetTempPath(), "insp_" + Guid.NewGuid().ToString("N"));
        readonly string m_File;
        /// <summary>
        /// EndOfData sets this event from the callback side; the constructor blocks on it.
        /// </summary>
        readonly ManualResetEvent m_Done = new ManualResetEvent(false);
        /// <summary>
        /// If Data is called more than once, the last call wins. The key is later compared with the
        /// time attribute in the XML dump.
        /// </summary>
        KeyValuePair<DateTime, byte[]> m_Inspection;

        public VDEIDumpTests()
        {
            Directory.CreateDirectory(m_Dir);
            m_File = Path.Combine(m_Dir, "insp.dat");
            // The controller lives only for the request. The file is written after disposal, from
            // the pair that Data stored.
            using (SCADAController controller = new SCADAController(CultureInfo.InvariantCulture))
            {
                Assert.Null(controller.Connect("localhost", 0));
                controller.RequestMachineInspection(1, 1, this);
                // WaitOne returns false after 10000 ms if EndOfData never arrives, which fails
                // construction before any file is written.
                Assert.True(m_Done.WaitOne(10000));
            }
            File.WriteAllBytes(m_File, m_Inspection.Value);
        }

        public void Data(KeyValuePair<DateTime, byte[]> inspection) { m_Inspection = inspection; }
        public void EndOfData() { m_Done.Set(); }
        /// <summary>
        /// Progress reports and server errors are ignored; the test relies on the wait and the
        /// later assertions.
        /// </summary>
        public void Percent(byte percent) { }
        public void ServerError(Exception ex) { }
        public EventHandler Cancel { get; set; }

        public void Dispose()
        {
            // The recursive delete removes the dump outputs together with the input file.
            Directory.Delete(m_Dir, true);
        }

        static int RunDumpProgram(params string[] args)
        {
            // Uses the same program runner as Astd3DataFilesTests.
            return Astd3DataFilesTests.RunProgram("Astd3InspDump", args);
        }

        // A second argument that starts with '/' is no name, so the dump goes beside the input.
        string DumpText(string mode)
        {
            // The arguments are the input, "/txt" in the name slot, "/txt" as the format, then the
            // mode. Exit code 0 means success.
            Assert.Equal(0, RunDumpProgram(m_File, "/txt", "/txt", mode));
            // The output is read as code page 1251 so the Cyrillic names compare correctly.
            return File.ReadAllText(Path.ChangeExtension(m_File, ".txt"), Encoding.GetEncoding(1251));
        }

        [Fact]
        public void InspectionDumpsToTextInBothModesAndToXml()
        {
            // Regular mode prints enum names such as DirectionVert and ValueTypeRms. Strict mode,
            // below, prints the same fields as numbers (10 and 1).
            string regular = DumpText("/r");
            Assert.Contains("; Name = ГПА №1; Comments = ГПА-16 Волна;", regular);
            Assert.Contains("Name = Опора 1, вертикаль; Comments = ; Angle = 0; Direction = DirectionVert;", regular);
            Assert.Contains("Name = V1V1; Comments = СКЗ виброскорости, опора 1 В; IsCalculated = False; ParameterValueType = ValueTypeRms;", regular);
            // The scalar parameter has a single value, 4.94; the waveform has 1024 samples.
            Assert.Contains("Values (1): 4.94" + Environment.NewLine, regular);
            Assert.Contains("Values (1024): -7.138609 -5.16330147 ", regular);
            string strict = DumpText("/s");
            Assert.Contains("Direction = 10;", strict);
            Assert.Contains("ParameterValueType = 1;", strict);

            Assert.Equal(0, RunDumpProgram(m_File, "/xml", "/xml"));
            XElement inspection = XElement.Load(Path.ChangeExtension(m_File, ".xml")).Element("inspection");
            // The time attribute uses the sortable "s" format of the inspection's time key.
            Assert.Equal(m_Inspection.Key.ToString("s"), (string)inspection.Attribute("time"));
            Assert.Equal("4.94", (string)inspection.Element("measurement").Element("values"));
        }

        [Fact]
        public void XmlDumpGoesBesideTheInputOrOneFilePerInspectionIntoAFolder()
        {
            // With no second argument at all, the XML dump still goes beside the input.
            Assert.Equal(0, RunDumpProgram(m_File, "/xml"));
            Assert.Equal("4.94", (string)XElement.Load(Path.ChangeExtension(m_File, ".xml")).Element("inspection").Element("measurement").Element("values"));

            string folder = Path.Combine(m_Dir, "out");
            Directory.CreateDirectory(folder);
            // The names "out" and "out.xml" resolve against the current directory, so the test
            // switches to the temp folder. The current directory is process-wide, so finally
            // restores it.
            string oldDir = Environment.CurrentDirectory;
            Environment.CurrentDirectory = m_Dir;
            try
            {
                // With /multi, each inspection gets its own file, named after the input with
                // suffix _1, inside the named folder.
                Assert.Equal(0, RunDumpProgram(m_File, "out", "/xml", "/multi"));
                Assert.Equal("4.94", (string)XElement.Load(Path.Combine(folder, "insp_1.xml")).Element("inspection").Element("measurement").Element("values"));
                // The first output is deleted so that the existence check after the try block
                // shows that "out.xml" also wrote into the out folder.
                File.Delete(Path.Combine(folder, "insp_1.xml"));
                Assert.Equal(0, RunDumpProgram(m_File, "out.xml", "/xml", "/multi"));
            }
            finally
            {
                Environment.CurrentDirectory = oldDir;
            }
            Assert.True(File.Exists(Path.Combine(folder, "insp_1.xml")));
        }

        [Fact]
        public void MissingInputExitsWith2()
        {
            // A missing input file gives exit code 2.
            Assert.Equal(2, RunDumpProgram(Path.Combine(m_Dir, "missing.dat"), "/txt"));
        }

        [Fact]
        public void FileOfAnotherTypeIsRefused()
        {
            string trend = Path.Combine(m_Dir, "trend.dat");
            // This builds a file whose header has code page 1251 and data type Trend3 but no
            // inspection data.
            IAstd3File file = new Astd3FileClass();
            file.Open(trend, E_ASTD3_FILE_OPEN_MODE.E_ASTD3_OPEN_RC, E_SCAN_MODE.E_SCAN_RAND);
            file.Header = new ASTD3_FILE_HEADER { CodePage = 1251, DataType = CheckFileTypeBase.Trend3 };
            file.Close();
            // The program refuses the file with exit code 4 and writes no text file.
            Assert.Equal(4, RunDumpProgram(trend, "/txt", "/txt"));
            Assert.False(File.Exists(Path.Combine(m_Dir, "trend.txt")));
        }
    }
}
