// Stand-in for the VD-SCADA server (see README, "Stand-ins"). It runs in-process and answers every
// call from a server data folder, whose path SCADAController.Connect takes from ZENLEDOR_SERVER_DATA:
//   Config.xml                 server name and UTC offset, company, plant, handbooks, machine models
//                              (elements, vibro/tacho/regime points, parameters, families, view),
//                              shops (shop view, machines with devices, workhours and current state),
//                              the report generator
//   Files/<type>/              server data files by ServerDataFileTypes: Inspection, Configuration,
//                              ClientData, Reports, Methodics
//   Files/Reports/Shift/<shop>/yyyyMMdd_HHmm*.mht   shift reports, named by server-local time
//   Schemes/model_<id>.*, Schemes/shop_<id>.*        mnemonic schemes
//   EventLog.log               events written through WriteLogEvent
//   Journal.xml, JournalConfirmations.txt   the message journal (VDScadaFacade.Journal.cs)
//   Trends/shop<id>_machine<num>.csv   trend samples (VDScadaFacade.Trends.cs), also the source of
//                              raw and short trends, stopways and the current values
//   Current/<shop>_<machine>.xml   values written through the data-access service, over the latest
//                              samples (VDScadaFacade.Lpb.cs): the current values of express
//                              diagnostics, waves and inspections
// A folder of one's own: copy SampleData and edit it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Zenledor.DiagSrvInterface;
using Zenledor.DomainObjects;

namespace Zenledor.VD_SCADA_Facade_3_1
{
    public abstract partial class VDScadaFacade : ISdko2Config2, ITopology2, IDiagnosticServerCommonInfo2,
        IDiagnosticServerReadParams, IDailyRawTrends, IRetrospectiveRawTrends, IMessageJournal, IMessageJournal2,
        IMessageJournalService2
    {
        /// <summary>Handbook names by HandbookTypes value.</summary>
        private static readonly string[] s_HandbookNames = {
            null, "asset_recomendation_info", "asset_state_info", "asset_regime_info", "parameter_state_info",
            "region_state_info", "element_diagnosis_info", "unit_type_info", "value_type_info", "direction_info",
            "sdko_state_info", "region_type_info", "boolean_value_info", "pd_methodic_state_value_info",
            "diagnosis_severity_info", "vibration_tech_states_info", "ecology_tech_states_info",
            "energy_eficiency_tech_states_info", "machine_steady_mode_info", "message_source_info" };

        /// <summary>Folder names under Files/ by ServerDataFileTypes value.</summary>
        private static readonly string[] s_FileFolders = { "Inspection", "Configuration", "ClientData", "Reports", "Methodics" };

        private readonly Dictionary<int, string> m_EventSources = new Dictionary<int, string>();
        private int m_LastEventHandle;
        private string m_Folder;
        private XElement m_Config;

        /// <summary>Why the last connection attempt failed; calls without a connection report it.</summary>
        protected Exception ConnectError { get; set; }

        protected void Open(string folder)
        {
            m_Config = XElement.Load(Path.Combine(folder, "Config.xml"));
            m_Folder = folder;
        }

        protected void Close()
        {
            m_Config = null;
        }

        protected bool IsOpen { get { return m_Config != null; } }

        private XElement Config
        {
            get { CheckConnected(); return m_Config; }
        }

        private string Folder
        {
            get { CheckConnected(); return m_Folder; }
        }

        protected void CheckConnected()
        {
            if (m_Config == null)
                throw new SCADAFacadeException("Нет подключения к серверу ВД-SCADA" + (ConnectError == null ? string.Empty : ": " + ConnectError.Message));
        }

        #region Configuration
        public Sdko2SystemInfoDO GetSystemInfo()
        {
            return new Sdko2SystemInfoDO2 {
                ServerName = A(Config, "name"),
                CompanyInfo = Node(Config.Element("company")),
                PlantInfo = Node(Config.Element("plant")),
                Shops = Config.Elements("shop").Select(Node).ToList() };
        }

        public Sdko2ShopViewDO GetShopView(uint shopID)
        {
            XElement view = Shop(shopID).Element("view");
            return new Sdko2ShopViewDO {
                ShopAreaInPixels = A(view, "area"),
                UseShopView = B(view, "useShopView"),
                UseShopCustomView = B(view, "useCustomView"),
                UseMachineSchemeView = B(view, "useSchemeView"),
                MachinesViewRows = Children(view, "row").Select(r => new Sdko2MachinesViewRowDO {
                    Number = U(r, "number"), Align = (byte)U(r, "align"), Spacing = U(r, "spacing"),
                    Machines = A(r, "machines").Split(',').Select(uint.Parse).ToList() }).ToList() };
        }

        public Sdko2MachineDO[] GetMachinesInfo(uint shopID)
        {
            return Shop(shopID).Elements("machine").Select(m => new Sdko2MachineDO {
                LogicNumber = U(m, "num"),
                Description = A(m, "description"),
                Devices = m.Elements("device").ToDictionary(d => U(d, "num"), d => new Sdko2DeviceModelDO {
                    Number = U(d, "num"), Description = A(d, "description"), ModelName = A(d, "model") }),
                MachineModel = ModelDO(Model(U(m, "model"))) }).ToArray();
        }

        public Sdko2RepairWorkhoursDO GetMachineWorkhours(uint shopID, uint machineID)
        {
            XElement hours = Machine(shopID, machineID).Element("workhours");
            Func<string, Sdko2WorkhoursDO> item = name => new Sdko2WorkhoursDO {
                Used = hours != null && hours.Element(name) != null,
                Name = A(hours == null ? null : hours.Element(name), "name"),
                Workhours = U(hours == null ? null : hours.Element(name), "hours") };
            return new Sdko2RepairWorkhoursDO {
                MaintenanceWorkhours = item("maintenance"), RepairWorkhours = item("repair"), OverhaulWorkhours = item("overhaul") };
        }

        public Sdko2MachineElementDO[] GetMachineElements(uint shopID, uint machineID)
        {
            return ModelOf(shopID, machineID).Elements("element").Select(ElementDO).ToArray();
        }

        public Sdko2VibroPointDO[] GetElementVibroPoints(uint shopID, uint machineID, uint elementID)
        {
            XElement element = Find(ModelOf(shopID, machineID).Elements("element"), "num", elementID, "Элемент");
            return element.Elements("vibro").Select(p => new Sdko2VibroPointDO {
                LogicNumber = U(p, "num"), Description = A(p, "description"), Suffix = A(p, "suffix"),
                Channels = p.Elements("channel").Select(c => new Sdko2VibroChannelDO {
                    Direction = Direction(c), Description = A(c, "description"),
                    UnitType = En(c, "unit", UnitTypes.UnitType_Undefined), DeviceMap = Map(c) }).ToList() }).ToArray();
        }

        public Sdko2RegimePointDO[] GetMachineRegimePoints(uint shopID, uint machineID)
        {
            return ModelOf(shopID, machineID).Elements("regime").Select(p => new Sdko2RegimePointDO {
                LogicNumber = U(p, "num"), Description = A(p, "description"), Suffix = A(p, "suffix"),
                DeviceMaps = p.Elements("map").Select(Map).ToList(),
                UnitType = En(p, "unit", UnitTypes.UnitType_Undefined), ValueType = En(p, "valueType", ValueTypes.ValueTypeUndefined),
                DeviceMap = p.Elements("map").Select(Map).FirstOrDefault(), LinkedToDevice = B(p, "linked") }).ToArray();
        }

        public Sdko2TachoPointDO[] GetMachineTachoPoints(uint shopID, uint machineID)
        {
            return ModelOf(shopID, machineID).Elements("tacho").Select(p => new Sdko2TachoPointDO {
                LogicNumber = U(p, "num"), Description = A(p, "description"), Suffix = A(p, "suffix"),
                DeviceMaps = p.Elements("map").Select(Map).ToList() }).ToArray();
        }

        public Sdko2StateRecordDO[] GetHandbooks(HandbookTypes handbookType)
        {
            int index = (int)handbookType;
            if (index <= 0 || index >= s_HandbookNames.Length)
                throw Error("Неизвестный тип справочника {0}", handbookType);
            return Handbook(s_HandbookNames[index]);
        }

        public IDictionary<string, Sdko2StateRecordDO[]> GetAllHandbooks()
        {
            return Config.Elements("handbook").ToDictionary(h => A(h, "name"), h => h.Elements("item").Select(ItemDO).ToArray());
        }

        public Sdko2ParameterDO[] GetParameters(uint shopID, uint machineID, Tag1[] tags)
        {
            List<Sdko2ParameterDO> all = ModelOf(shopID, machineID).Descendants("parameter").Select(ParameterDO).ToList();
            return tags.Select(t => all.FirstOrDefault(p => p.Tag.TagID == t.TagID)).Where(p => p != null).ToArray();
        }

        public Sdko2ParameterDO[] GetVibroPointParameters(uint shopID, uint machineID, uint pointID, DirectionTypes direction)
        {
            return Point(shopID, machineID, "vibro", pointID).Elements("channel").Where(c => Direction(c) == direction)
                .Elements("parameter").Select(ParameterDO).ToArray();
        }

        public Sdko2ParameterDO[] GetRegimePointParameters(uint shopID, uint machineID, uint pointID)
        {
            return Point(shopID, machineID, "regime", pointID).Elements("parameter").Select(ParameterDO).ToArray();
        }

        public Sdko2ParameterDO[] GetTachoPointParameters(uint shopID, uint machineID, uint pointID)
        {
            return Point(shopID, machineID, "tacho", pointID).Elements("parameter").Select(ParameterDO).ToArray();
        }

        public IEnumerable<Tag1> GetMachineDiscreteTags(uint shopID, uint machineID)
        {
            return Children(ModelOf(shopID, machineID).Element("discrete"), "parameter").Select(p => Tag(p, "tag")).ToList();
        }

        public IEnumerable<Tag1> GetVibroPointTags(uint shopID, uint machineID, uint pointID)
        {
            return Point(shopID, machineID, "vibro", pointID).Descendants("parameter").Select(p => Tag(p, "tag")).ToList();
        }

        public IEnumerable<Tag1> GetRegimePointTags(uint shopID, uint machineID, uint pointID)
        {
            return Point(shopID, machineID, "regime", pointID).Elements("parameter").Select(p => Tag(p, "tag")).ToList();
        }

        public ParameterViewHandbooks GetReportParameterHandbooks(uint shopID, uint machineID)
        {
            List<XElement> parameters = ModelOf(shopID, machineID).Descendants("parameter").ToList();
            Dictionary<Tag1, string> valueHandbooks = parameters.Where(p => A(p, "handbook").Length > 0)
                .ToDictionary(p => Tag(p, "tag"), p => A(p, "handbook"));
            string[] used = valueHandbooks.Values.Concat(new[] {
                ParameterViewHandbooks.PARAMETER_STATES, ParameterViewHandbooks.REGION_STATES, ParameterViewHandbooks.DIAGNOSES }).Distinct().ToArray();
            return new ParameterViewHandbooks {
                Parameters = parameters.Select(ParameterDO).ToList(),
                IntegerParameterHandbooks = valueHandbooks,
                Handbooks = used.ToDictionary(n => n, Handbook) };
        }

        /// <summary>The data folder holds no methodics configuration: this fails, and 004's ParamDiagReader catches it.</summary>
        public ParamDiagViewConfigDO FillConfigMethodicsDataForMachine(ParamDiagViewConfigDO config)
        {
            throw new SCADAFacadeException("FillConfigMethodicsDataForMachine: no methodics configuration in the server stand-in");
        }
        #endregion

        #region Diagnostic server interfaces
        public List<CompanyInfo> GetCompaniesInfo()
        {
            XElement company = Config.Element("company");
            return new List<CompanyInfo> { new CompanyInfo { CompanyID = U(company, "id"), CompanyName = A(company, "description") } };
        }

        public List<PlantInfo> GetPlantsInfo(uint companyID)
        {
            XElement plant = Config.Element("plant");
            return GetCompaniesInfo().Where(c => c.CompanyID == companyID)
                .Select(c => new PlantInfo { PlantID = U(plant, "id"), PlantName = A(plant, "description") }).ToList();
        }

        public List<ShopInfo> GetShopsInfo(uint companyID, uint plantID)
        {
            if (!GetPlantsInfo(companyID).Any(p => p.PlantID == plantID))
                return new List<ShopInfo>();
            return Config.Elements("shop").Select(s => new ShopInfo { ID = U(s, "id"), Name = A(s, "description") }).ToList();
        }

        public List<MachineInfo> GetMachinesInfo(uint companyID, uint plantID, uint shopID)
        {
            if (!GetShopsInfo(companyID, plantID).Any(s => s.ID == shopID))
                return new List<MachineInfo>();
            return GetMachinesInfo(shopID).Select(m => (MachineInfo)new MachineInfo2 {
                ID = m.LogicNumber, Name = m.Description, ModelID = m.MachineModel.ID, ModelName = m.MachineModel.Description }).ToList();
        }

        public Dictionary<int, HandbookItem> GetHandbook(string handbookID)
        {
            return Handbook(handbookID).ToDictionary(i => (int)i.ID, i => new HandbookItem {
                ItemID = (int)i.ID, Definition = i.Description, TextColor = i.ColorRefFont, BackgroundColor = i.ColorRefBackground });
        }

        public DateTime GetServerLocalTime()
        {
            return GetAstdServerLocalTime();
        }

        public ParamPropertiesRequestResult GetParameterProperties(uint companyID, uint plantID, uint shopID, uint machineNum, ICollection<string> tags)
        {
            try
            {
                if (!GetMachinesInfo(companyID, plantID, shopID).Any(m => m.ID == machineNum))
                    throw Error("Агрегат {0} цеха {1} не найден", machineNum, shopID);
                return new ParamPropertiesRequestResult {
                    ParamProperties = GetParameters(shopID, machineNum, tags.Select(t => new Tag1(t)).ToArray()).Select(p =>
                        new ParamPropertiesDO { Tag = p.Tag.TagTextID, Name = p.Description, UnintType = (int)p.UnitType }).ToArray() };
            }
            catch (SCADAFacadeException ex)
            {
                return new ParamPropertiesRequestResult { ParamProperties = new ParamPropertiesDO[0], RequestException = ex };
            }
        }
        #endregion

        #region Server files
        public DateTime GetAstdServerLocalTime()
        {
            return DateTime.SpecifyKind(DateTime.UtcNow + UtcOffset, DateTimeKind.Unspecified);
        }

        public byte[] GetMachineModelMnemonicScheme(uint modelID)
        {
            Model(modelID);
            return Scheme("model_" + modelID);
        }

        public byte[] GetShopMnemonicScheme(uint shopID)
        {
            Shop(shopID);
            return Scheme("shop_" + shopID);
        }

        public byte[] LoadFromFile(string fileName)
        {
            return Io(() => File.ReadAllBytes(ServerPath(fileName)));
        }

        public void SaveToFile(string fileName, byte[] data)
        {
            Io(() => Write(ServerPath(fileName), data));
        }

        public byte[] LoadAstdFileFromServer(ServerDataFileTypes fileType, string fileName)
        {
            return Io(() => File.ReadAllBytes(Path.Combine(FileFolder(fileType), Local(fileName))));
        }

        public void SaveAstdFileToServer(ServerDataFileTypes fileType, string fileName, byte[] data)
        {
            Io(() => Write(Path.Combine(FileFolder(fileType), Local(fileName)), data));
        }

        /// <summary>Names of the files of one folder of a file type that match the pattern (all when it is empty).</summary>
        public string[] GetAstdFolderFileList(ServerDataFileTypes fileType, string folder, string pattern)
        {
            string path = Path.Combine(FileFolder(fileType), Local(folder));
            return Io(() => Directory.GetFiles(path, string.IsNullOrEmpty(pattern) ? "*" : pattern)
                .Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray());
        }
        #endregion

        #region Reports and application server
        /// <summary>Shift reports of a shop: UTC time and file name.</summary>
        public IList<KeyValuePair<DateTime, string>> GetShiftReports(uint shopID)
        {
            Shop(shopID);
            string folder = Path.Combine(FileFolder(ServerDataFileTypes.Reports), "Shift", shopID.ToString());
            if (!Directory.Exists(folder))
                return new List<KeyValuePair<DateTime, string>>();
            return Directory.GetFiles(folder, "*.mht").Select(Path.GetFileName).Select(n => new KeyValuePair<DateTime, string>(
                DateTime.SpecifyKind(DateTime.ParseExact(n.Substring(0, 13), "yyyyMMdd_HHmm", CultureInfo.InvariantCulture) - UtcOffset, DateTimeKind.Utc), n))
                .OrderBy(r => r.Key).ToList();
        }

        /// <summary>The last shift report at or before the time (UTC); the last one when no time is given.</summary>
        public IList<byte> GetShiftReport(uint shopID, DateTime time)
        {
            KeyValuePair<DateTime, string> report = GetShiftReports(shopID).LastOrDefault(r => time == DateTime.MinValue || r.Key <= time);
            if (report.Value == null)
                throw Error("Нет сменного отчёта цеха {0} на {1}", shopID, time);
            return Io(() => File.ReadAllBytes(Path.Combine(FileFolder(ServerDataFileTypes.Reports), "Shift", shopID.ToString(), report.Value)));
        }

        /// <summary>Runs the report generator named in Config.xml with the command line.</summary>
        public void CreateAstdReport(string commandLine, IAsyncOpEvents<object> events)
        {
            string generator = A(Config.Element("reports"), "generator");
            RunAsync(events, () => {
                if (generator.Length == 0)
                    throw Error("Генератор отчётов не настроен");
                string path = Path.GetFullPath(ServerPath(generator));
                ProcessStartInfo start = path.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) && Path.DirectorySeparatorChar == '/'
                    ? new ProcessStartInfo("mono", "\"" + path + "\" " + commandLine) : new ProcessStartInfo(path, commandLine);
                start.UseShellExecute = false;
                using (Process process = Process.Start(start))
                {
                    process.WaitForExit();
                    if (process.ExitCode != 0)
                        throw Error("Генератор отчётов завершился с кодом {0}", process.ExitCode);
                }
                events.Data(null);
            });
        }

        /// <summary>Current state, regime and acquisition state of the machines of a shop.</summary>
        public ShopState GetShopState(uint shopID)
        {
            XElement shop = Shop(shopID);
            if (shop.Elements("machine").Any(m => A(m, "state").Length == 0))
                throw new SCADADataNotReadyException(string.Format("Состояние агрегатов цеха {0} ещё не получено", shopID));
            return new ShopState {
                ShopID = shopID, Description = A(shop, "description"), ServerTime = GetAstdServerLocalTime(),
                Machines = shop.Elements("machine").Select(m => new MachineStateDO {
                    MachineNum = U(m, "num"), Description = A(m, "description"),
                    State = HandbookItem("asset_state_info", U(m, "state")),
                    Regime = HandbookItem("asset_regime_info", U(m, "regime")),
                    SdkoState = HandbookItem("sdko_state_info", U(m, "sdkoState")) }).ToList() };
        }
        #endregion

        #region Event log
        public int ConnectToEventLog(string source, string sourceDescription)
        {
            CheckConnected();
            lock (m_EventSources)
            {
                m_EventSources.Add(++m_LastEventHandle, source);
                return m_LastEventHandle;
            }
        }

        /// <summary>Appends "server time, type, category, source, text" to EventLog.log.</summary>
        public void WriteLogEvent(int handle, LogEventType type, LogEventCategory category, string text)
        {
            string source;
            lock (m_EventSources)
                if (!m_EventSources.TryGetValue(handle, out source))
                    throw Error("Журнал событий не открыт ({0})", handle);
            string line = string.Join("\t", GetAstdServerLocalTime().ToString("yyyy-MM-dd HH:mm:ss"), type, category, source, text);
            lock (m_EventSources)
                Io(() => File.AppendAllText(ServerPath("EventLog.log"), line + Environment.NewLine));
        }

        public void DisconnectFromEventLog(int handle)
        {
            lock (m_EventSources)
                m_EventSources.Remove(handle);
        }
        #endregion

        #region Helpers
        /// <summary>Runs work on the thread pool; errors go to ServerError, and EndOfData always comes last.</summary>
        protected static void RunAsync<T>(IAsyncOpEvents<T> events, Action work)
        {
            ThreadPool.QueueUserWorkItem(state => {
                try { work(); }
                catch (Exception ex) { events.ServerError(ex); }
                finally { events.EndOfData(); }
            });
        }

        private TimeSpan UtcOffset
        {
            get
            {
                string offset = A(Config, "utcOffset");
                return offset.Length > 0 ? TimeSpan.Parse(offset, CultureInfo.InvariantCulture) : TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow);
            }
        }

        private XElement Shop(uint shopID)
        {
            return Find(Config.Elements("shop"), "id", shopID, "Цех");
        }

        private XElement Machine(uint shopID, uint machineID)
        {
            return Find(Shop(shopID).Elements("machine"), "num", machineID, "Агрегат");
        }

        private XElement Model(uint modelID)
        {
            return Find(Config.Elements("model"), "id", modelID, "Модель агрегата");
        }

        private XElement ModelOf(uint shopID, uint machineID)
        {
            return Model(U(Machine(shopID, machineID), "model"));
        }

        private XElement Point(uint shopID, uint machineID, string kind, uint pointID)
        {
            return Find(ModelOf(shopID, machineID).Descendants(kind), "num", pointID, "Точка " + kind);
        }

        private static XElement Find(IEnumerable<XElement> elements, string key, uint id, string what)
        {
            XElement found = elements.FirstOrDefault(e => U(e, key) == id);
            if (found == null)
                throw Error("{0} {1} не найден(а)", what, id);
            return found;
        }

        private Sdko2StateRecordDO[] Handbook(string name)
        {
            XElement handbook = Config.Elements("handbook").FirstOrDefault(h => A(h, "name") == name);
            if (handbook == null)
                throw Error("Справочник {0} не найден", name);
            return handbook.Elements("item").Select(ItemDO).ToArray();
        }

        private Sdko2StateRecordDO HandbookItem(string name, uint id)
        {
            return Handbook(name).FirstOrDefault(i => i.ID == id);
        }

        private string FileFolder(ServerDataFileTypes fileType)
        {
            if ((int)fileType < 0 || (int)fileType >= s_FileFolders.Length)
                throw Error("Неизвестный тип файла сервера {0}", fileType);
            return Path.Combine(ServerPath("Files"), s_FileFolders[(int)fileType]);
        }

        /// <summary>A server path: relative ones lie in the data folder.</summary>
        private string ServerPath(string fileName)
        {
            return Path.Combine(Folder, Local(fileName));
        }

        private byte[] Scheme(string name)
        {
            string[] files = Io(() => Directory.GetFiles(ServerPath("Schemes"), name + ".*"));
            if (files.Length == 0)
                throw Error("Мнемосхема {0} не найдена", name);
            return Io(() => File.ReadAllBytes(files[0]));
        }

        private static string Local(string fileName)
        {
            return (fileName ?? string.Empty).Replace('\\', Path.DirectorySeparatorChar);
        }

        private static void Write(string path, byte[] data)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, data);
        }

        private static void Io(Action action)
        {
            Io(() => { action(); return 0; });
        }

        /// <summary>File errors of the server reach the client as SCADAFacadeException.</summary>
        private static T Io<T>(Func<T> action)
        {
            try { return action(); }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                throw new SCADAFacadeException(ex.Message, ex);
            }
        }

        private static SCADAFacadeException Error(string format, params object[] args)
        {
            return new SCADAFacadeException(string.Format(format, args));
        }

        private static NodeDescription Node(XElement e)
        {
            return new NodeDescription { ID = U(e, "id"), Description = A(e, "description") };
        }

        private static Sdko2StateRecordDO ItemDO(XElement e)
        {
            return new Sdko2StateRecordDO {
                ID = U(e, "id"), Description = A(e, "description"), ShortDescription = A(e, "short"),
                ColorRefFont = C(e, "font"), ColorRefBackground = C(e, "background") };
        }

        private static Sdko2MachineModelDO ModelDO(XElement model)
        {
            XElement view = model.Element("view");
            Func<XElement, IEnumerable<KeyValuePair<Tag1, Sdko2MachineViewParameterDO>>> viewParameters = e =>
                Children(e, "param").Select(p => new KeyValuePair<Tag1, Sdko2MachineViewParameterDO>(Tag(p, "tag"),
                    new Sdko2MachineViewParameterDO {
                        HandbookName = A(p, "handbook"), Name = A(p, "name"), ShowName = B(p, "showName"),
                        ShowUnitType = B(p, "showUnit"), RowCount = U(p, "rows") })).ToList();
            Func<string, ICollection<Sdko2MachineViewParameterGroupDO>> groups = name => Children(view, name)
                .Select(g => new Sdko2MachineViewParameterGroupDO { Name = A(g, "name"), Parameters = viewParameters(g) }).ToList();
            return new Sdko2MachineModelDO {
                ID = U(model, "id"), Description = A(model, "description"),
                DeviceReadiness = model.Elements("readiness").Select(r => new Sdko2DeviceReadinessDO {
                    Device = U(r, "device"), ElementNumber = U(r, "element") }).ToList(),
                Elements = model.Elements("element").Select(ElementDO).ToList(),
                Families = model.Elements("family").Select(f => new Sdko2FamilyDO {
                    ID = U(f, "id"), Description = A(f, "description"),
                    Parameters = A(f, "tags").Split(',').Select(t => new Tag1(t)).ToList() }).ToList(),
                MachineView = new Sdko2MachineViewDO2 {
                    ShowElements = B(view, "showElements"), ShowRepairWorkhours = B(view, "showWorkhours"),
                    ShowMachineRegime = B(view, "showRegime"), ShowTachoParameters = B(view, "showTacho"),
                    ShowSdkoState = B(view, "showSdkoState"), ShowMachineState = B(view, "showMachineState"),
                    FirstScreenParameters = viewParameters(view),
                    FirstScreenParameterTopGroups = groups("top"), FirstScreenParameterBottomGroups = groups("bottom"),
                    SchemeParameters = viewParameters(view == null ? null : view.Element("scheme")) } };
        }

        private static Sdko2MachineElementDO ElementDO(XElement e)
        {
            return new Sdko2MachineElementDO {
                LogicNumber = U(e, "num"), SdkoNumber = U(e, "sdko"), Description = A(e, "description"), State = Tag(e, "state") };
        }

        private static Sdko2ParameterDO ParameterDO(XElement p)
        {
            return new Sdko2ParameterDO {
                Tag = Tag(p, "tag"), Description = A(p, "description"), MinValue = F(p, "min"), MaxValue = F(p, "max"),
                SignalType = En(p, "signalType", SignalTypes.SignalTypeParameter), UnitType = En(p, "unit", UnitTypes.UnitType_Undefined),
                ValueType = En(p, "valueType", ValueTypes.ValueTypeUndefined),
                Regions = new Sdko2Regions {
                    HaveLowAlarmLevel = A(p, "lowAlarm").Length > 0, LowAlarmLevel = F(p, "lowAlarm"),
                    HaveLowWarningLevel = A(p, "lowWarning").Length > 0, LowWarningLevel = F(p, "lowWarning"),
                    HaveHighWarningLevel = A(p, "highWarning").Length > 0, HighWarningLevel = F(p, "highWarning"),
                    HaveHighAlarmLevel = A(p, "highAlarm").Length > 0, HighAlarmLevel = F(p, "highAlarm") } };
        }

        private static Sdko2DeviceMap Map(XElement e)
        {
            return new Sdko2DeviceMap { Device = U(e, "device"), Channel = U(e, "channel") };
        }

        /// <summary>Directions are written as in the configuration (Hor, Vert, Axial, RadX, RadY).</summary>
        private static DirectionTypes Direction(XElement e)
        {
            return (DirectionTypes)Enum.Parse(typeof(DirectionTypes), "Direction" + A(e, "direction"), true);
        }

        private static IEnumerable<XElement> Children(XElement e, string name)
        {
            return e == null ? Enumerable.Empty<XElement>() : e.Elements(name);
        }

        private static string A(XElement e, string name)
        {
            XAttribute attribute = e == null ? null : e.Attribute(name);
            return attribute == null ? string.Empty : attribute.Value;
        }

        private static uint U(XElement e, string name)
        {
            string value = A(e, name);
            return value.Length == 0 ? 0 : uint.Parse(value, CultureInfo.InvariantCulture);
        }

        private static float F(XElement e, string name)
        {
            string value = A(e, name);
            return value.Length == 0 ? 0 : float.Parse(value, CultureInfo.InvariantCulture);
        }

        private static bool B(XElement e, string name)
        {
            string value = A(e, name);
            return value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        private static T En<T>(XElement e, string name, T absent)
        {
            string value = A(e, name);
            return value.Length == 0 ? absent : (T)Enum.Parse(typeof(T), value, true);
        }

        private static Tag1 Tag(XElement e, string name)
        {
            return new Tag1(A(e, name));
        }

        private static Color C(XElement e, string name)
        {
            string value = A(e, name);
            return value.Length == 0 ? Color.Empty : ColorTranslator.FromHtml(value);
        }
        #endregion
    }
}
