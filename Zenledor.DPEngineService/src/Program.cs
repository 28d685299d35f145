/*
 * Builds and runs the diagnostics engine from one XML file. Main reads the arguments, and
 * CreateEngine turns the root element into a DP_Engine: root attributes hold the engine settings
 * and IDs, a methodic type is loaded by name and wrapped in a MethodicBlock, and input and output
 * blocks come from the factory. The diagnostic-server writer is connected before the engine is
 * built. log4net is set up only after that, so it can use the engine's LogLevel. Main then calls
 * Init and Activate, polls until Ctrl+C or the cycle limit, and shuts down with DeActivate then
 * DeInit.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using CPE_Lib;
using log4net;
using log4net.Config;
using log4net.Repository.Hierarchy;
using Quatemex.ASTD2.Sdko2PathesLib;
using Zenledor.DiagSrvInterface;
using Zenledor.DPE_IO_Block;
using Zenledor.Sdko2FacadeAdapter;
using Zenledor.VD_SCADA_Facade_3_1;

namespace Zenledor.DPEngineService
{
    /// <summary>
    /// Start of the parametric-diagnostics service: builds DP_Engine from one XML configuration
    /// (engine settings and topology on the root, Inputs/Block and Outputs/Block in the format of
    /// DpeInOutsFactory, Methodic with its type, registers and MethodicConfig), runs it until
    /// Ctrl+C or /cycles:N cycles, then stops it.
    /// </summary>
    public static class Program
    {
        private const string EVENT_SOURCE = "DPEngineService";
        private const string DIAG_SRV_WRITE_SUCCESS_FORMAT = "Цех {0}, машина {1}, методика {2}: запись в сервер диагностики выполнена ({3})";
        private const string DIAG_SRV_WRITE_ERROR_FORMAT = "Цех {0}, машина {1}, методика {2}: ошибка записи в сервер диагностики: {3} {4}";

        public static int Main(string[] args)
        {
            string cyclesArg = args.FirstOrDefault(a => a.StartsWith("/cycles:", StringComparison.OrdinalIgnoreCase));
            // The config file is the first argument that is not the cycles switch, so a lone
            // /cycles:N prints the usage text.
            string configFile = args.FirstOrDefault(a => a != cyclesArg);
            if (configFile == null)
            {
                Console.WriteLine("Usage: Zenledor.DPEngineService.exe <config.xml> [/cycles:N]");
                return 1;
            }
            // No switch gives 0, which means run until Ctrl+C; "/cycles:5" gives 5.
            int cycles = cyclesArg == null ? 0 : int.Parse(cyclesArg.Substring("/cycles:".Length));

            var config = new XmlDocument();
            config.Load(configFile);
            var terminate = new ManualResetEvent(false);
            // Cancelling the event keeps the process alive, so the loop below can exit and the
            // engine can be stopped in order.
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; terminate.Set(); };

            var logWriter = new LogWriter(EVENT_SOURCE);
            DP_Engine.DP_Engine engine;
            MethodicBlock methodicBlock;
            try
            {
                // CreateDiagSrvWriter runs before CreateEngine, so a failed server connection is
                // also reported as a configuration error.
                engine = CreateEngine(config.DocumentElement, logWriter, CreateDiagSrvWriter(), terminate, out methodicBlock);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Configuration error: " + ex.Message);
                return 1;
            }
            BasicConfigurator.Configure();
            ((Hierarchy)LogManager.GetRepository()).Root.Level = LogManager.GetRepository().LevelMap[engine.LogLevel];

            // Activate is reached only if Init returns true.
            if (!engine.Init() || !engine.Activate())
            {
                Console.WriteLine("DP_Engine did not start (see the log above)");
                return 1;
            }
            Console.WriteLine("DP_Engine running: {0} input, {1} processing, {2} output block(s); Ctrl+C stops it",
                engine.Inputs.Count, engine.ProcessingBlocks.Count, engine.Outputs.Count);
            // WaitOne returns true once terminate is set. Polling every 100 ms means the cycle
            // limit is seen late, so more cycles than N can have run by the time the count is
            // printed.
            while (!terminate.WaitOne(100) && (cycles == 0 || methodicBlock.Cycles < cycles))
            {
            }
            engine.DeActivate();
            engine.DeInit();
            Console.WriteLine("DP_Engine stopped after {0} cycle(s)", methodicBlock.Cycles);
            return 0;
        }

        /// <summary>
        /// Builds the engine, its blocks and the methodic from the configuration root.
        /// </summary>
        public static DP_Engine.DP_Engine CreateEngine(XmlElement config, LogWriter logWriter,
            IDiagnosticServerWriteParams2 diagSrvWriter, EventWaitHandle terminate, out MethodicBlock methodicBlock)
        {
            // A missing attribute takes the default shown. A malformed value throws from Parse,
            // which Main reports as a configuration error.
            var engine = new DP_Engine.DP_Engine(logWriter)
            {
                UpdateRate = int.Parse(Attribute(config, "UpdateRate", "1000")),
                MaxRegisters = int.Parse(Attribute(config, "MaxRegisters", "1000")),
                SysTimeout_Value = Attribute(config, "SysTimeout", "PT1M"),
                SyncProcess = bool.Parse(Attribute(config, "SyncProcess", "false")),
                LogLevel = Attribute(config, "LogLevel", "WARN"),
            };

            uint companyID = uint.Parse(Attribute(config, "CompanyID", "1"));
            uint plantID = uint.Parse(Attribute(config, "PlantID", "1"));
            uint shopID = uint.Parse(Attribute(config, "ShopID", "1"));
            uint machineID = uint.Parse(Attribute(config, "MachineID", "1"));
            var logSrvConnector = new LogSrvConnector();

            XmlElement methodicNode = (XmlElement)config.SelectSingleNode("Methodic");
            // The true argument makes an unresolvable type name throw. The cast below needs a type
            // derived from CPE_Methodic.
            Type methodicType = Type.GetType(methodicNode.GetAttribute("Type"), true);
            var methodic = (CPE_Methodic)Activator.CreateInstance(methodicType);
            methodic.LogWriter = logWriter;
            string blobFolder = Path.Combine(ScadaInstallInfoProvider.Info.Pathes.DataClientData, "MethodicBlobs");
            // The methodic receives the whole MethodicConfig element, tag included, as text.
            if (!methodic.Config(methodicNode.SelectSingleNode("MethodicConfig").OuterXml, new CPE_DataBlobAccess(blobFolder)))
            {
                throw new ArgumentException("Methodic " + methodicType.Name + " rejected its configuration");
            }
            methodicBlock = new MethodicBlock(methodic, Registers(methodicNode, "Inputs"), Registers(methodicNode, "Outputs"));
            engine.ProcessingBlocks.Add(methodicBlock);

            // The engine runs the clones, which carry the company, plant, shop and machine IDs.
            engine.Inputs.AddRange(DpeInOutsFactory.CloneIOBlocks(
                DpeInOutsFactory.CreateInputBlocks(config.SelectNodes("Inputs/Block"), terminate, logSrvConnector),
                companyID, plantID, shopID, machineID));
            engine.Outputs.AddRange(DpeInOutsFactory.CloneIOBlocks(
                DpeInOutsFactory.CreateOutputBlocks(diagSrvWriter, logWriter, DIAG_SRV_WRITE_SUCCESS_FORMAT,
                    DIAG_SRV_WRITE_ERROR_FORMAT, config.SelectNodes("Outputs/Block"), methodicType.Name, terminate, logSrvConnector),
                companyID, plantID, shopID, machineID));
            return engine;
        }

        /// <summary>
        /// Connects to the diagnostic server on this machine.
        /// </summary>
        private static IDiagnosticServerWriteParams2 CreateDiagSrvWriter()
        {
            var controller = new SCADAController(CultureInfo.CurrentCulture);
            // Connect returns its error instead of throwing, so it is rethrown here.
            Exception error = controller.Connect("localhost", 0);
            if (error != null)
            {
                throw error;
            }
            return controller;
        }

        private static string Attribute(XmlElement element, string name, string defaultValue)
        {
            // An attribute that is present but empty returns an empty string, not the default.
            return element.HasAttribute(name) ? element.GetAttribute(name) : defaultValue;
        }

        private static int[] Registers(XmlElement element, string name)
        {
            // Values are split on spaces only, so "3 4  7" gives [3, 4, 7], and a missing
            // attribute gives an empty array.
            return element.GetAttribute(name).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => int.Parse(s, CultureInfo.InvariantCulture)).ToArray();
        }
    }
}
