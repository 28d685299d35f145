using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using CPE_Lib;
using Xunit;
using Zenledor.DiagSrvInterface;
using Zenledor.DPE_IO_Block;
using Zenledor.DPEMethodicTests;
using Zenledor.DPEngineService;
using Zenledor.VD_SCADA_Facade_3_1;

namespace Zenledor.Tests
{
    [Collection(ServerDataCollection.Name)]
    public class DPEngineTests : IDisposable
    {
        private readonly ServerDataFolder m_Data = new ServerDataFolder();

        public void Dispose()
        {
            m_Data.Dispose();
        }

        private class RecordingWriter : IDiagnosticServerWriteParams2
        {
            public readonly List<RegimeInParameter[]> Writes = new List<RegimeInParameter[]>();
            public readonly AutoResetEvent Written = new AutoResetEvent(false);

            public void WriteData(uint companyID, uint plantID, uint shopID, uint machineNum, IEnumerable<InParameterBase> data, DateTime calcTime)
            {
                lock (Writes) Writes.Add(data.Cast<RegimeInParameter>().ToArray());
                Written.Set();
            }

            public void BeginStationaryMode(uint companyID, uint plantID, uint shopID, uint machineNum, DateTime beginTime) { }

            public void EndStationaryMode(uint companyID, uint plantID, uint shopID, uint machineNum, DateTime endTime) { }
        }

        private static XmlElement Xml(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.DocumentElement;
        }

        private static void WriteParamGas(string root, params double[] values)
        {
            string folder = Path.Combine(root, "Data", "ClientData");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "ParamGas_3.xml"), "<ArrayOfDouble>" +
                string.Concat(values.Select(v => "<double>" + v.ToString(System.Globalization.CultureInfo.InvariantCulture) + "</double>")) +
                "</ArrayOfDouble>");
        }

        [Fact]
        public void EngineCycleReadsFileRunsMethodicAndWritesToDiagnosticServer()
        {
            string root = Path.Combine(Path.GetTempPath(), "dpe_" + Guid.NewGuid().ToString("N"));
            WriteParamGas(root, 10.4, 20, 30);
            Environment.SetEnvironmentVariable("ZENLEDOR_ROOT", root);
            var writer = new RecordingWriter();
            MethodicBlock block;
            var engine = Program.CreateEngine(Xml(
                "<DPEngine UpdateRate='200' MaxRegisters='20' ShopID='3'>" +
                "<Inputs><Block TypeOfBlock='FileParamGas'><Registers><Register Index='0' Num='0'/><Register Index='1' Num='1'/><Register Index='2' Num='2'/></Registers></Block></Inputs>" +
                "<Methodic Type='Zenledor.DPEMethodicTests.TestMethodic2, Zenledor.DPEMethodicTests' Inputs='0 1 2' Outputs='10 11 12'><MethodicConfig/></Methodic>" +
                "<Outputs><Block TypeOfBlock='DiagSrv'><Registers><Register Tag='R1' Num='10'/><Register Tag='R2' Num='11'/><Register Tag='R3' Num='12' HiAlarmNum='2'/></Registers></Block></Outputs>" +
                "</DPEngine>"), new LogWriter("DPEngineTests"), writer, new ManualResetEvent(false), out block);

            Assert.True(engine.Init());
            Assert.True(engine.Activate());
            try
            {
                Assert.True(writer.Written.WaitOne(5000));
                RegimeInParameter[] first = writer.Writes[0];
                Assert.Equal(new[] { "R1", "R2", "R3" }, first.Select(p => p.Tag));
                Assert.Equal(new[] { 10.4f, 20f, 30f }, first.Select(p => p.Value));
                Assert.Equal("Passive Passive HighAlarm", string.Join(" ", first.Select(p => p.EventStatus)));

                WriteParamGas(root, 11, 0, 0);
                Assert.True(SpinWait.SpinUntil(() => { lock (writer.Writes) return writer.Writes.Last()[0].Value == 11f; }, 5000));
                Assert.Equal(EventStatuses.Passive, writer.Writes.Last()[2].EventStatus);
            }
            finally
            {
                engine.DeActivate();
                engine.DeInit();
                Directory.Delete(root, true);
            }
            Assert.Equal(block.Cycles, writer.Writes.Count); // each cycle's outputs follow its processing
        }

        [Fact]
        public void SyncEngineWithoutUpdateRateKeepsRunningCycles()
        {
            string root = Path.Combine(Path.GetTempPath(), "dpe_" + Guid.NewGuid().ToString("N"));
            WriteParamGas(root, 1, 2, 3);
            Environment.SetEnvironmentVariable("ZENLEDOR_ROOT", root);
            MethodicBlock block;
            var engine = Program.CreateEngine(Xml(
                "<DPEngine SyncProcess='true' UpdateRate='0' MaxRegisters='20' ShopID='3'>" +
                "<Inputs><Block TypeOfBlock='FileParamGas'><Registers><Register Index='0' Num='0'/></Registers></Block></Inputs>" +
                "<Methodic Type='Zenledor.DPEMethodicTests.TestMethodic2, Zenledor.DPEMethodicTests' Inputs='0' Outputs='10'><MethodicConfig/></Methodic>" +
                "</DPEngine>"), new LogWriter("DPEngineTests"), new RecordingWriter(), new ManualResetEvent(false), out block);

            Assert.True(engine.Init());
            Assert.True(engine.Activate());
            try
            {
                Assert.True(SpinWait.SpinUntil(() => block.Cycles >= 150, 10000));
            }
            finally
            {
                engine.DeActivate();
                engine.DeInit();
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void FileInputBlockInitsAgainAfterDeInit()
        {
            MethodicBlock block;
            var engine = Program.CreateEngine(Xml(
                "<DPEngine MaxRegisters='5' ShopID='3'>" +
                "<Inputs><Block TypeOfBlock='FileParamGas'><Registers><Register Index='0' Num='0'/></Registers></Block></Inputs>" +
                "<Methodic Type='Zenledor.DPEMethodicTests.TestMethodic2, Zenledor.DPEMethodicTests' Inputs='0' Outputs='1'><MethodicConfig/></Methodic>" +
                "</DPEngine>"), new LogWriter("DPEngineTests"), new RecordingWriter(), new ManualResetEvent(false), out block);

            Assert.True(engine.Init());
            Assert.True(engine.DeInit());
            Assert.True(engine.Inputs[0].Init());
        }

        [Fact]
        public void ParamWriteThroughForwardsOnChangeAndOnWritePeriod()
        {
            var methodic = new ParamWriteThroughMethodic { LogWriter = new LogWriter("DPEngineTests") };
            Assert.True(methodic.Config("<MethodicConfig WritePeriodMs='1000'><ContinualInputs><Registers><Register Num='2'/></Registers></ContinualInputs></MethodicConfig>", null));
            var slice = new Slice(3, 3);
            methodic.Init(slice);
            Thread.Sleep(200); // the write period starts elapsed
            slice.InputData = new[] { 10.0, 5, 7 };
            slice.InputStatus = new[] { CPE_ValidityDataTypes.Valid, CPE_ValidityDataTypes.Async, CPE_ValidityDataTypes.Valid };
            methodic.Execute();
            Assert.Equal(new[] { 10.0, 0, 7 }, slice.OutputData);

            slice.OutputData = new double[3];
            slice.InputData = new[] { 10.3, 5, 8 };
            methodic.Execute();
            Assert.Equal(new double[3], slice.OutputData); // same rounded value, continual input waits

            slice.InputData = new[] { 11.0, 5, 8 };
            methodic.Execute();
            Assert.Equal(new[] { 11.0, 0, 0 }, slice.OutputData);
            slice.InputStatus[0] = CPE_ValidityDataTypes.Questionable;
            methodic.Execute();
            Assert.Equal(CPE_ValidityDataTypes.Questionable, slice.OutputStatus[0]);

            slice.OutputData = new double[3];
            Thread.Sleep(1100);
            methodic.Execute();
            Assert.Equal(new[] { 11.0, 0, 8 }, slice.OutputData);
            methodic.DeInit();

            Assert.False(new ParamWriteThroughMethodic { LogWriter = new LogWriter("DPEngineTests") }
                .Config("<MethodicConfig WritePeriodMs='500'><ContinualInputs><Registers><Register Num='1'/></Registers></ContinualInputs></MethodicConfig>", null));
        }

        [Fact]
        public void TestMethodic1FillsPolynomsAndConstantsAndCopiesInputs()
        {
            var methodic = new TestMethodic1 { LogWriter = new LogWriter("DPEngineTests") };
            Assert.True(methodic.Config(
                "<MethodicConfig><Polynoms>" +
                "<Polynom Name='P' Type='parabola' koef_A='1' koef_B='2' koef_C='3' offset_X='1' MaxX='5'/>" +
                "<Polynom Name='S' Type='sin' koef_A='2' koef_B='1'/>" +
                "<Polynom Name='L' Type='ln' koef_K='2' offset_Y='1'/>" +
                "</Polynoms><Constants><Const Name='K1' Value='2,5'/><Const Name='K2' Value='oops'/></Constants></MethodicConfig>", null));
            var p1 = new PolinomPointDO { X = 1, Y = -1 };
            var p9 = new PolinomPointDO { X = 9, Y = -1 };
            var s0 = new PolinomPointDO { X = 0 };
            var l1 = new PolinomPointDO { X = Math.E };
            var data = new MethodicConfigDataDO();
            data.Polinoms.Add("P", new List<PolinomPointDO> { p1, p9 });
            data.Polinoms.Add("S", new List<PolinomPointDO> { s0 });
            data.Polinoms.Add("L", new List<PolinomPointDO> { l1 });
            data.ScalarX.Add("K1", 0);
            data.ScalarX.Add("K2", 0);
            data.ScalarY.Add("K1", 0);
            methodic.FillConfigData(data);
            Assert.Equal(11, p1.Y);
            Assert.Equal(-1, p9.Y); // outside MaxX
            Assert.Equal(1, s0.Y);
            Assert.Equal(3, l1.Y, 10);
            Assert.Equal(2.5, data.ScalarX["K1"]);
            Assert.Equal(0, data.ScalarX["K2"]);
            Assert.Equal(2.5, data.ScalarY["K1"]);

            var slice = new Slice(2, 2) { InputData = new[] { 1.5, 2 } };
            methodic.Init(slice);
            methodic.Execute();
            Assert.Equal(new[] { 1.5, 2 }, slice.OutputData);
        }

        [Theory]
        [InlineData("<Inputs><Block><Registers/></Block></Inputs>")]
        [InlineData("<Inputs><Block TypeOfBlock='Modbus'/></Inputs>")]
        [InlineData("<Outputs><Block TypeOfBlock='diagsrv'/></Outputs>")]
        [InlineData("<Outputs><Block TypeOfBlock='DiagSrv'><Registers><Register Tag='R1' Num='1'/></Registers></Block></Outputs>")]
        public void FactoryRejectsBadBlockXml(string xml)
        {
            XmlElement config = Xml(xml);
            XmlNodeList blocks = config.SelectNodes("Block");
            Assert.Throws<ArgumentException>(() => config.Name == "Inputs"
                ? DpeInOutsFactory.CreateInputBlocks(blocks, null, null)
                : DpeInOutsFactory.CreateOutputBlocks(null, null, "", "", blocks, "m", null, null));
        }

        [Fact]
        public void LogWriterWritesEventsThroughTheLogServer()
        {
            string message = "event " + Guid.NewGuid();
            new LogWriter("DPEngineTests").WriteWarningMessageFromProg(message);
            Assert.Contains(File.ReadAllLines(sdko2_logsrv.Svid2LogSrvClass.LogFilePath),
                line => line.EndsWith("\tWarning\tProgram\tDPEngineTests\t" + message));
        }
    }
}
