using System;
using System.IO;
using System.Text;
using System.Xml.Linq;
using Astd3DataFileLib;
using Xunit;
using Zenledor.Astd3DataFiles;
using Zenledor.AstdFilesCommon;
using Zenledor.DomainObjects;

namespace Zenledor.Tests
{
    public class VDEIDumpTests : IDisposable
    {
        readonly string m_Dir = Path.Combine(Path.GetTempPath(), "insp_" + Guid.NewGuid().ToString("N"));
        readonly string m_File;

        public VDEIDumpTests()
        {
            Directory.CreateDirectory(m_Dir);
            m_File = Path.Combine(m_Dir, "insp.dat");
            MachinePoint point = new MachinePoint { Name = "Опора 1", Number = 1 };
            ChannelProperties channel = new ChannelProperties { Name = "Опора 1, вертикаль", Direction = DirectionTypes.DirectionVert };
            VDEInspection inspection = new VDEInspection { Time = new DateTime(2026, 12, 14, 9, 30, 0) };
            inspection.Machine.Name = "ГПА №1";
            inspection.Measurements.Add(new VDEInspectionMeasurement { Point = point, Channel = channel,
                Parameter = new ParameterProperties { Name = "V1V1", ParameterValueType = ValueTypes.ValueTypeRms }, Values = new[] { 4.25f } });
            Astd3VDInspectionFile file = new Astd3VDInspectionFile();
            file.Open(m_File, E_ASTD3_FILE_OPEN_MODE.E_ASTD3_OPEN_RC);
            file.WriteInspections(new[] { inspection });
            file.Close();
        }

        public void Dispose()
        {
            Directory.Delete(m_Dir, true);
        }

        static int RunDumpProgram(params string[] args)
        {
            return Astd3DataFilesTests.RunProgram("Astd3InspDump", args);
        }

        // A second argument that starts with '/' is no name, so the dump goes beside the input.
        string DumpText(string mode)
        {
            Assert.Equal(0, RunDumpProgram(m_File, "/txt", "/txt", mode));
            return File.ReadAllText(Path.ChangeExtension(m_File, ".txt"), Encoding.GetEncoding(1251));
        }

        [Fact]
        public void InspectionDumpsToTextInBothModesAndToXml()
        {
            string regular = DumpText("/r");
            Assert.Contains("; Name = ГПА №1;", regular);
            Assert.Contains("Direction = DirectionVert", regular);
            Assert.Contains("ParameterValueType = ValueTypeRms", regular);
            Assert.Contains("Values (1): 4.25", regular);
            string strict = DumpText("/s");
            Assert.Contains("Direction = 10", strict);
            Assert.Contains("ParameterValueType = 1", strict);

            Assert.Equal(0, RunDumpProgram(m_File, "/xml", "/xml"));
            XElement xml = XElement.Load(Path.ChangeExtension(m_File, ".xml"));
            Assert.Equal("2026-12-14T09:30:00", (string)xml.Element("inspection").Attribute("time"));
            Assert.Equal("4.25", (string)xml.Element("inspection").Element("measurement").Element("values"));
        }

        [Fact]
        public void MissingInputExitsWith2()
        {
            Assert.Equal(2, RunDumpProgram(Path.Combine(m_Dir, "missing.dat"), "/txt"));
        }

        [Fact]
        public void FileOfAnotherTypeIsRefused()
        {
            string trend = Path.Combine(m_Dir, "trend.dat");
            IAstd3File file = new Astd3FileClass();
            file.Open(trend, E_ASTD3_FILE_OPEN_MODE.E_ASTD3_OPEN_RC, E_SCAN_MODE.E_SCAN_RAND);
            file.Header = new ASTD3_FILE_HEADER { CodePage = 1251, DataType = CheckFileTypeBase.Trend3 };
            file.Close();
            Assert.Equal(4, RunDumpProgram(trend, "/txt", "/txt"));
            Assert.False(File.Exists(Path.Combine(m_Dir, "trend.txt")));
        }
    }
}
