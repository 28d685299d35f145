using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using Xunit;
using Zenledor.DomainObjects;
using Zenledor.DPE_Common;
using Zenledor.DPE_IO_Block;
using Zenledor.Sdko2FacadeAdapter;
using Zenledor.VD_SCADA_Facade_3_1;

namespace Zenledor.Tests
{
    /// <summary>
    /// 014's SCADA input and output blocks, built by DpeInOutsFactory and run by DP_Engine through the
    /// data-access and configuration service stand-ins, on a copy of the sample server data.
    /// </summary>
    [Collection(ServerDataCollection.Name)]
    public class DPEIOSdaBlocksTests : IDisposable
    {
        private readonly ServerDataFolder m_Data = new ServerDataFolder();
        private readonly ManualResetEvent m_Terminate = new ManualResetEvent(false);

        public void Dispose()
        {
            m_Data.Dispose();
        }

        [Fact]
        public void InputBlock_TurnsCurrentValuesIntoRegisters()
        {
            // Without trend samples, the written values are the machine's only current values.
            File.Delete(Path.Combine(m_Data.Folder, "Trends", "shop1_machine1.csv"));
            Directory.CreateDirectory(Path.Combine(m_Data.Folder, "Current"));
            File.WriteAllText(CurrentFile(1), "<current><value tag='R1' value='55.5' validity='ValidityDataTypeGood'/>" +
                "<value tag='R2' value='3.25' validity='ValidityDataTypeDoubtful'/>" +
                "<value tag='E1D1' value='1' validity='ValidityDataTypeGood'/></current>");
            var engine = Engine(Blocks("<Block TypeOfBlock='scada'>", "R1:0 R2:1 T1:2 E1D1:3", true), new List<IOBlockBase>());

            Run(engine, () => engine.GetRegister(2).Data != null);

            DataRegister[] registers = Enumerable.Range(0, 4).Select(engine.GetRegister).ToArray();
            Assert.Equal(new[] { 55.5, 3.25, 0 }, registers.Take(3).Select(r => r.Data.Data));
            Assert.Equal(new[] { ValidityDataTypes.ValidityDataTypeGood, ValidityDataTypes.ValidityDataTypeDoubtful,
                ValidityDataTypes.ValidityDataTypeNodata }, registers.Take(3).Select(r => r.Data.State).ToArray());
            Assert.Equal(File.GetLastWriteTimeUtc(CurrentFile(1)).ToLocalTime(), registers[0].Data.Time);
            // E1D1 is no float parameter of the machine: the block drops it.
            Assert.Null(registers[3].Data);
        }

        [Fact]
        public void OutputBlock_WritesRegimeWordsAndBits_ForEachClonedMachine()
        {
            var engine = Engine(new List<IOBlockBase>(),
                Blocks("<Block TypeOfBlock='SCADA'>", "R1:0 R2:1 E1D1:2 MC2:3 MC3:4 T1:5", false));
            Assert.Equal(new uint[] { 1, 2 }, engine.Outputs.Cast<IOBlockBase>().Select(b => b.MachineID));
            engine.Init();
            DateTime now = DateTime.Now;
            var data = new[] { Tuple.Create(60.0, ValidityDataTypes.ValidityDataTypeGood), Tuple.Create(200.0, ValidityDataTypes.ValidityDataTypeGood),
                Tuple.Create(1.0, ValidityDataTypes.ValidityDataTypeGood), Tuple.Create(0.5, ValidityDataTypes.ValidityDataTypeGood),
                Tuple.Create(1.0, ValidityDataTypes.ValidityDataTypeDoubtful) };
            for (int i = 0; i < data.Length; i++)
            {
                engine.GetRegister(i).Data = DataNodeDouble.CreateDataNodeDouble(i, data[i].Item1, data[i].Item2, now);
            }

            float[] t1 = new uint[] { 1, 2 }.Select(m => Current(m).GetValueAsFloat(new Tag1("T1"))).ToArray();

            Run(engine, () => new uint[] { 1, 2 }.All(m => Current(m).GetValidity(new Tag1("MC3")) == ValidityDataTypes.ValidityDataTypeDoubtful), false);

            foreach (uint machine in new uint[] { 1, 2 })
            {
                IExpressDiagnostics values = Current(machine);
                // 60 of R1's 0..120 goes out as a word and comes back within one word step; 200 is
                // above R2's 0..10 and goes out as the top word.
                Assert.InRange(values.GetValueAsFloat(new Tag1("R1")), 60 - 120.0 / 65535, 60 + 120.0 / 65535);
                Assert.Equal(10, values.GetValueAsFloat(new Tag1("R2")));
                Assert.Equal(new[] { 1f, 0, 0 }, new[] { "E1D1", "MC2", "MC3" }.Select(t => values.GetValueAsFloat(new Tag1(t))));
                Assert.Equal(ValidityDataTypes.ValidityDataTypeDoubtful, values.GetValidity(new Tag1("MC3")));
                // T1 has no data in the engine: it keeps its latest trend sample.
                Assert.Equal(t1[machine - 1], values.GetValueAsFloat(new Tag1("T1")));
            }
        }

        [Fact]
        public void ConnectLoop_RetriesUntilConnected_AndStopsOnTerminate()
        {
            string away = m_Data.Folder + "-away";
            Directory.Move(m_Data.Folder, away);
            bool initialized = false;
            var engine = Engine(Blocks("<Block TypeOfBlock='SCADA'>", "R1:0", true), new List<IOBlockBase>());
            var init = new Thread(() => initialized = engine.Init());
            init.Start();
            Assert.False(init.Join(1000));
            Directory.Move(away, m_Data.Folder);
            Assert.True(init.Join(7000));
            Assert.True(initialized);
            engine.DeInit();

            Directory.Move(m_Data.Folder, away);
            engine = Engine(Blocks("<Block TypeOfBlock='SCADA'>", "R1:0", true), new List<IOBlockBase>());
            init = new Thread(() => engine.Init());
            init.Start();
            Assert.False(init.Join(1000));
            m_Terminate.Set();
            Assert.True(init.Join(1000));
            engine.DeInit();
            Directory.Move(away, m_Data.Folder);
        }

        /// <summary>The server's current values of machine 1.machine, as 029 GetED reads them.</summary>
        private static IExpressDiagnostics Current(uint machine)
        {
            using (var server = new SCADAController(CultureInfo.InvariantCulture))
            {
                Assert.Null(server.Connect("localhost", 0));
                return server.RegisterEDRequest(1, machine, "R1 R2 E1D1 MC2 MC3 T1".Split(' ').Select(t => new Tag1(t)).ToList()).GetEDData();
            }
        }

        private string CurrentFile(uint machine)
        {
            return Path.Combine(m_Data.Folder, "Current", "1_" + machine + ".xml");
        }

        /// <summary>Blocks from the factory for a block element with "tag:register" pairs.</summary>
        private List<IOBlockBase> Blocks(string block, string registers, bool input)
        {
            var config = new XmlDocument();
            config.LoadXml("<Blocks>" + block + "<Registers>" + string.Concat(registers.Split(' ').Select(r =>
                string.Format("<Register Tag='{0}' Num='{1}'/>", r.Split(':')[0], r.Split(':')[1]))) + "</Registers></Block></Blocks>");
            XmlNodeList nodes = config.DocumentElement.ChildNodes;
            var logSrvConnector = new LogSrvConnector();
            if (input)
            {
                return DpeInOutsFactory.CloneIOBlocks(DpeInOutsFactory.CreateInputBlocks(nodes, m_Terminate, logSrvConnector), 1, 1, 1, 1);
            }
            ICollection<IOBlockBase> outputs = DpeInOutsFactory.CreateOutputBlocks(null, new LogWriter("DPEIOSdaBlocksTests"),
                "", "", nodes, "test", m_Terminate, logSrvConnector);
            return DpeInOutsFactory.CloneIOBlocks(outputs, 1, 1, 1, 1).Concat(DpeInOutsFactory.CloneIOBlocks(outputs, 1, 1, 1, 2)).ToList();
        }

        private static DP_Engine.DP_Engine Engine(List<IOBlockBase> inputs, List<IOBlockBase> outputs)
        {
            var engine = new DP_Engine.DP_Engine(new LogWriter("DPEIOSdaBlocksTests")) { MaxRegisters = 10, UpdateRate = 100 };
            engine.Inputs.AddRange(inputs);
            engine.Outputs.AddRange(outputs);
            return engine;
        }

        /// <summary>Runs the engine until the condition holds (at most 10 s), then stops it.</summary>
        private static void Run(DP_Engine.DP_Engine engine, Func<bool> done, bool init = true)
        {
            Assert.True(!init || engine.Init());
            Assert.True(engine.Activate());
            SpinWait.SpinUntil(done, 10000);
            engine.DeActivate();
            engine.DeInit();
        }
    }
}
