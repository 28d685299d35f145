/*
 * Turns command-line arguments of the form /Name:value into one TestParameters object for a
 * diagnostic test run. The constructor fills two tables: one of allowed function names grouped by
 * test type, and one that maps each upper-cased argument name to the method that parses it.
 * ParseParameters splits every argument at its first colon, looks up the name and hands the value
 * to that method, which converts it and writes it into the shared TestParameters instance.
 * CheckParameters is meant to run after parsing to confirm that server, port and function are
 * present, and the caller then reads the result through the TestParameters property. Every problem
 * is reported by throwing, either from the checks here or from the conversions the parse methods
 * call.
 */
using System;
using System.Collections.Generic;
using Zenledor.DomainObjects;
using Zenledor.VD_SCADA_Facade_3_1;

namespace Zenledor.VD_SCADA_Facade_3_1_Diag {
    /// <summary>
    /// Парсер параметров командной строки
    /// </summary>
    internal sealed class CommandLineParser {
        /// <summary>
        /// Only held here; the sequence is first enumerated when ParseParameters runs, so its
        /// contents are read at that time, not at construction.
        /// </summary>
        private readonly IEnumerable<string> m_Arguments;               // Параметры, указанные в командной строке
        /// <summary>
        /// The single result object that every parse method writes into and the TestParameters
        /// property hands out, so changes made by parsing are seen by anyone holding the reference.
        /// </summary>
        private readonly TestParameters m_TestParameters = new TestParameters();

        // Доступные операции тестирования по типам
        private readonly Dictionary<TestType, List<string>> m_TestFunctions = new Dictionary<TestType, List<string>>();

        /// <summary>
        /// Делегат парсера аргументов
        /// </summary>
        /// <param name="arg"></param>
        private delegate void ParserDelegate(string arg);

        /// <summary>
        /// Keys are argument names including the leading slash, upper-cased, so lookups in
        /// ParseParameters must upper-case the name the same way; Dictionary.Add throws on a
        /// duplicate key, so a newly registered name must differ from all others after
        /// upper-casing.
        /// </summary>
        private readonly Dictionary<string, ParserDelegate> m_Parsers = new Dictionary<string, ParserDelegate>();

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="commandLineArguments">Аргументы командной строки</param>
        public CommandLineParser(IEnumerable<string> commandLineArguments) {
            // Stored as given; no copy is made and nothing is checked until ParseParameters runs.
            m_Arguments = commandLineArguments;

            // Fills m_TestFunctions before any parsing, since ParseFunctionArg searches that
            // table.
            InitTestFunctions();

            // Инициализация парсеров
            m_Parsers.Add("/Server".ToUpper(),
                ParseServerArg);
            // Each registration pairs a spelled name with its parser; the name is upper-cased with
            // the current culture, matching the ToUpper call in ParseParameters.
            m_Parsers.Add("/Port".ToUpper(),
                ParsePortArg);
            m_Parsers.Add("/Function".ToUpper(),
                ParseFunctionArg);
            m_Parsers.Add("/Repeat".ToUpper(),
                ParseRepeatArg);
            m_Parsers.Add("/ShopID".ToUpper(),
                ParseWorkshopIDArg);
            m_Parsers.Add("/MachineID".ToUpper(),
                ParseMachineIDArg);
            m_Parsers.Add("/ModelID".ToUpper(),
                ParseModelIDArg);
            m_Parsers.Add("/ElementID".ToUpper(),
                ParseElementIDArg);
            m_Parsers.Add("/PointID".ToUpper(),
                ParsePointIDArg);
            m_Parsers.Add("/SliceTime".ToUpper(),
                ParseSliceTimeArg);
            m_Parsers.Add("/Tags".ToUpper(),
                ParseTagsArg);
            m_Parsers.Add("/MinTime".ToUpper(),
                ParseMinTimeArg);
            m_Parsers.Add("/MaxTime".ToUpper(),
                ParseMaxTimeArg);
            m_Parsers.Add("/RequestTime".ToUpper(),
                ParseRequestTimeArg);
            m_Parsers.Add("/TimeRange".ToUpper(),
                ParseTimeRangeArg);
            m_Parsers.Add("/RarPeriod".ToUpper(),
                ParseRarPeriodArg);
            m_Parsers.Add("/PointCount".ToUpper(),
                ParsePointCountArg);
            m_Parsers.Add("/Direction".ToUpper(),
                ParseDirectionArg);
            m_Parsers.Add("/HandbookType".ToUpper(),
                ParseHandbookTypeArg);
            m_Parsers.Add("/LongPrognosis".ToUpper(),
                ParseLongPrognosisArg);
            m_Parsers.Add("/ShortPrognosis".ToUpper(),
                ParseShortPrognosisArg);
            m_Parsers.Add("/Interfaces".ToUpper(),
                ParseInterfacesArg);
            m_Parsers.Add("/ServerFileName".ToUpper(),
                ParseServerFileNameArg);
            m_Parsers.Add("/ClientFileName".ToUpper(),
                ParseClientFileNameArg);
            m_Parsers.Add("/ServerDataFileType".ToUpper(),
                ParseServerDataFileTypeArg);
            // "/ElementIDs" and "/ElementID" are separate keys with different parsers: the plural
            // form takes a comma list of enum names, the singular a single number.
            m_Parsers.Add("/ElementIDs".ToUpper(),
                ParseElementIDsArg);
            m_Parsers.Add("/SeverityIDs".ToUpper(),
                ParseSeverityIDsArg);
            m_Parsers.Add("/SourceIDs".ToUpper(),
                ParseSourceIDsArg);
            m_Parsers.Add("/OnlyNonConfirmed".ToUpper(),
                ParseOnlyNonConfirmedArg);
            m_Parsers.Add("/OnlyNonTerminated".ToUpper(),
                ParseOnlyNonTerminatedArg);
            m_Parsers.Add("/MessageID".ToUpper(),
                ParseMessageIDArg);
            // As with the element keys, "/MessageIDs" is a separate key from "/MessageID" and
            // parses a comma list rather than one number.
            m_Parsers.Add("/MessageIDs".ToUpper(),
                ParseMessageIDsArg);
            m_Parsers.Add("/EvLogSrc".ToUpper(),
                ParseEventLogSourceArg);
            m_Parsers.Add("/EvLogSrcDesc".ToUpper(),
                ParseEventLogSourceDescriptionArg);
            m_Parsers.Add("/LogEvType".ToUpper(),
                ParseLogEventTypeArg);
            m_Parsers.Add("/LogEvCat".ToUpper(),
                ParseLogEventCategoryArg);
            m_Parsers.Add("/LogEvText".ToUpper(),
                ParseLogEventTextArg);
            m_Parsers.Add("/Folder".ToUpper(),
                ParseFolderArg);
            m_Parsers.Add("/FilterPattern".ToUpper(),
                ParseFilterPatternArg);
            m_Parsers.Add("/CommandLineParameters".ToUpper(),
                ParseCommandLineParametersArg);
        }

        /// <summary>
        /// Разбор списка аргументов командной строки
        /// </summary>
        public void ParseParameters () {
            // Arguments are handled strictly in order, so a scalar given twice keeps its last
            // value while list arguments such as /Tags or /MessageIDs append on every occurrence.
            foreach (string arg in m_Arguments) {
                string name = arg;
                string value = String.Empty;

                // Отделить значение аргумента от имени аргумента
                int iSep = arg.IndexOf(':');
                // Only the first colon separates name from value, so "/TimeRange:01:30:00" gives
                // name "/TimeRange" and value "01:30:00", which TimeSpan.Parse can then read
                // whole.
                if (iSep >= 0) {
                    // The post-increment makes iSep point just past the colon: for "/Port:8080",
                    // iSep is 5, the name becomes "/Port" and the value starts at index 6, giving
                    // "8080".
                    name = arg.Substring(0, iSep++);
                    value = arg.Substring(iSep, arg.Length - iSep);
                    // A trailing colon with nothing after it, as in "/Server:", is rejected here;
                    // an argument with no colon at all skips this block and reaches its parser
                    // with an empty value.
                    if (String.IsNullOrEmpty(value)) {
                        throw new ArgumentException(String.Format("Аргумент командной строки '{0}' задан без значения",
                            name));
                    }
                }

                // Проверить имя аргумента и вызвать соответствующий парсер
                name = name.ToUpper();
                // The comparison is against the upper-cased keys, so "/port", "/PORT" and "/Port"
                // all match; a name without the leading slash is unknown.
                if (!m_Parsers.ContainsKey(name)) {
                    throw new ArgumentException(String.Format("Неизвестный аргумент командной строки '{0}'", name));
                }
                // An empty value reaches flag parsers such as /OnlyNonConfirmed harmlessly, but
                // parsers that convert their value throw on it from the conversion call.
                m_Parsers[name].Invoke(value);
            }
        }

        /// <summary>
        /// Проверка достаточности входных параметров для запуска теста
        /// </summary>
        public void CheckParameters () {
            // Checks run in a fixed order and stop at the first missing item, so only one message
            // is reported per run.
            if (String.IsNullOrEmpty(m_TestParameters.Server)) {
                throw new ArgumentException("Не указан сервер для подключения");
            }
            // A port is demanded only when the server is not recognised as local by
            // SCADAController.IsLocalAddress; zero counts as not given, so "/Port:0" for a remote
            // server fails here.
            if (!SCADAController.IsLocalAddress(m_TestParameters.Server)) {
                if (m_TestParameters.Port == 0) {
                    throw new ArgumentException("Не указан порт для подключения");
                }
            }
            // Function stays empty when /Function named something absent from m_TestFunctions,
            // because ParseFunctionArg then assigns nothing, so an unknown function name is
            // reported here rather than during parsing.
            if (String.IsNullOrEmpty(m_TestParameters.Function)) {
                throw new ArgumentException("Не указана операция для тестирования");
            }
        }

        /// <summary>
        /// Параметры тестирования
        /// </summary>
        public TestParameters TestParameters {
            // Returns the same instance that parsing filled, not a copy, so it reflects every
            // argument parsed so far.
            get { return m_TestParameters; }
        }

        /// <summary>
        /// Инициализация доступных операций
        /// </summary>
        private void InitTestFunctions () {
            // Each test type owns a list of function names; ParseFunctionArg compares against
            // these case-insensitively and records the owning type alongside the name.
            m_TestFunctions.Add(TestType.Blackbox, new List<string> {
                "GetStopwayDates",
                "GetVibroPointStopways",
                "GetRegimePointStopways"
            });

            m_TestFunctions.Add(TestType.DailyTrend, new List<string> {
                "GetDailyTrendStatistics",
                "GetDailyParameters",
                "GetDailyTrends",
                "GetDailyVibroPointParameters",
                "GetDailyVibroPointTrends",
                "GetDailyRegimePointParameters",
                "GetDailyRegimePointTrends",
                "GetDailyRawTrendsAbsInterval",
                "GetDailyTrendsCsvArchive",
                "GetDailyTrendsFile"
            });

            m_TestFunctions.Add(TestType.RetrospectiveTrend, new List<string> {
                "GetRetrospectiveTrendStatistics",
                "GetRetrospectiveParameters",
                "GetRetrospectiveTrends",
                "GetRetrospectiveVibroPointParameters",
                "GetRetrospectiveVibroPointTrends",
                "GetRetrospectiveRegimePointParameters",
                "GetRetrospectiveRegimePointTrends",
                "GetRetrospectiveRawTrendsAbsInterval",
                "GetRetrospectiveTrendsCsvArchive"
            });

            m_TestFunctions.Add(TestType.Sdko2Config, new List<string> {
                "GetSystemInfo",
                "GetShopView",
                "GetMachinesInfo",
                "GetMachineWorkhours",
                "GetMachineElements",
                "GetElementVibroPoints",
                "GetMachineRegimePoints",
                "GetHandbooks",
                "GetParameters",
                "GetVibroPointParameters",
                "GetRegimePointParameters",
                "GetTachoPointParameters",
                "GetMachineTachoPoints",
                "GetMachineDiscreteTags",
                "GetVibroPointTags",
                "GetRegimePointTags",
                "GetReportParameterAdditionalProperties"
            });

            m_TestFunctions.Add(TestType.LpbSrv, new List<string> {
                "GetED",
                "GetChannelWave",
                "GetPointOrbit",
                "GetMachineInspection",
                "CreateMachineInspection"
            });

            m_TestFunctions.Add(TestType.AppSrv, new List<string> {
                "GetShopState"
            });

            m_TestFunctions.Add(TestType.ShortTrends, new List<string> {
                "GetCurrentRarTrend",
                "GetRarTrendAbsInterval",
                "GetRarTrendRelTime"
            });

            m_TestFunctions.Add(TestType.ServerFiles, new List<string> {
                "GetMachineModelMnemonicScheme",
                "GetShopMnemonicScheme",
                "LoadFromFile",
                "SaveToFile",
                "LoadFromServerDataFile",
                "SaveToServerDataFile",
                "GetAstdFolderFileList"
            });

            m_TestFunctions.Add(TestType.Reports, new List<string> {
                "GetShiftReports",
                "GetShiftReport",
                "CreateAstdReport"
            });

            // Only one function name is registered for this type, so
            // "/Function:CheckImplementationInterfaces" is the sole way to select it.
            m_TestFunctions.Add(TestType.SCADAController, new List<string> {
                "CheckImplementationInterfaces"
            });

            m_TestFunctions.Add(TestType.MessageJournal, new List<string> {
                "ConfirmJournalMessage",
                "ConfirmJournalMessages",
                "GetCurrentJournalMessages",
                "GetNonConfirmedJournalMessageIDs",
                "GetJournalMessages"
            });

            m_TestFunctions.Add(TestType.EventLog, new List<string> {
                "WriteLogEvent"
            });
        }

        /// <summary>
        /// Парсер аргумента Server
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParseServerArg (string arg) {
            m_TestParameters.Server = arg;
        }

        /// <summary>
        /// Парсер аргумента Port
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParsePortArg (string arg) {
            // Convert.ToUInt16 limits the port to 0..65535; "70000" throws OverflowException and
            // "abc" throws FormatException.
            m_TestParameters.Port = Convert.ToUInt16(arg);
        }

        /// <summary>
        /// Парсер аргумента Function
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParseFunctionArg (string arg) {
            // Matching is case-insensitive and the stored Function is the upper-cased input, so
            // "/Function:getshopstate" yields Function "GETSHOPSTATE" with TestType AppSrv.
            string argUpp = arg.ToUpper();
            foreach (KeyValuePair<TestType, List<string>> kvp in m_TestFunctions) {
                foreach (string str in kvp.Value) {
                    if (argUpp == str.ToUpper()) {
                        m_TestParameters.TestType = kvp.Key;
                        m_TestParameters.Function = argUpp;
                        // This break leaves only the inner loop; the check below is what stops the
                        // outer loop, and it depends on TestType still being Unknown when no match
                        // has been made yet.
                        break;
                    }
                }
                if (m_TestParameters.TestType != TestType.Unknown) {
                    break;
                }
            }
        }

        /// <summary>
        /// Парсер аргумента Repeat
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParseRepeatArg (string arg) {
            // Convert.ToInt32 accepts a signed value and no range check is applied here.
            m_TestParameters.Repeat = Convert.ToInt32(arg);
        }

        /// <summary>
        /// Парсер аргумента WorkshopID
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParseWorkshopIDArg (string arg) {
            // The argument is registered as "/ShopID" but fills ShopID through this method; like
            // the other IDs it must fit in 0..65535.
            m_TestParameters.ShopID = Convert.ToUInt16(arg);
        }

        /// <summary>
        /// Парсер аргумента MachineID
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParseMachineIDArg (string arg) {
            m_TestParameters.MachineID = Convert.ToUInt16(arg);
        }

        /// <summary>
        /// Парсер аргумента ModelID
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParseModelIDArg (string arg) {
            m_TestParameters.ModelID = Convert.ToUInt16(arg);
        }

        /// <summary>
        /// Парсер аргумента ElementID
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParseElementIDArg (string arg) {
            m_TestParameters.ElementID = Convert.ToUInt16(arg);
        }

        /// <summary>
        /// Парсер аргумента PointID
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParsePointIDArg (string arg) {
            m_TestParameters.PointID = Convert.ToUInt16(arg);
        }

        /// <summary>
        /// Парсер аргумента SliceTime
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParseSliceTimeArg (string arg) {
            // Convert.ToDateTime reads the text with the current culture, so the same date string
            // can parse differently, or fail, on machines with different regional settings.
            m_TestParameters.SliceTime = Convert.ToDateTime(arg);
        }

        /// <summary>
        /// Парсер аргумента ElementIDs
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParseElementIDsArg (string arg) {
            // Split keeps empty pieces, so "a,,b" passes an empty string to Enum.Parse, which
            // throws.
            string[] elemTypeIds = arg.Split(',');
            foreach (string elemTypeIdStr in elemTypeIds) {
                MessageJournalElementTypes elemTypeId =
                    (MessageJournalElementTypes) Enum.Parse(typeof(MessageJournalElementTypes), elemTypeIdStr, true);
                m_TestParameters.ElementIDs.Add((uint) elemTypeId);
            }
        }

        /// <summary>
        /// Парсер аргумента SeverityIDs
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParseSeverityIDsArg (string arg) {
            string[] sevIds = arg.Split(',');
            foreach (string sevIdStr in sevIds) {
                MessageJournalSeverityTypes sevId =
                    (MessageJournalSeverityTypes) Enum.Parse(typeof(MessageJournalSeverityTypes), sevIdStr, true);
                // The enum value is stored as int in SeverityIDs, while ElementIDs above stores
                // uint.
                m_TestParameters.SeverityIDs.Add((int) sevId);
            }
        }

        /// <summary>
        /// Парсер аргумента SourceIDs
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParseSourceIDsArg (string arg) {
            string[] sourceIds = arg.Split(',');
            foreach (string sourceIdStr in sourceIds) {
                MessageJournalSourceTypes sourceId =
                    (MessageJournalSourceTypes) Enum.Parse(typeof(MessageJournalSourceTypes), sourceIdStr, true);
                // Sources follow the same scheme as severities: names or numbers,
                // case-insensitive, each stored as int in list order.
                m_TestParameters.SourceIDs.Add((int) sourceId);
            }
        }

        /// <summary>
        /// Парсер аргумента Tags
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParseTagsArg (string arg) {
            string[] tagStrings = arg.Split(',');
            foreach (string tagString in tagStrings) {
                // Each comma-separated piece is handed whole to the Tag1 constructor, and tags are
                // added in the order given.
                Tag1 tag = new Tag1(tagString);
                m_TestParameters.Tags.Add(tag);
            }
        }

        /// <summary>
        /// Парсер аргумента MinTime
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParseMinTimeArg(string arg) {
            // Like SliceTime, the text is read with the current culture; MinTime and MaxTime are
            // parsed independently and their order is not compared.
            m_TestParameters.MinTime = Convert.ToDateTime(arg);
        }

        /// <summary>
        /// Парсер аргумента MaxTime
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParseMaxTimeArg(string arg) {
            m_TestParameters.MaxTime = Convert.ToDateTime(arg);
        }

        /// <summary>
        /// Парсер аргумента RequestTime
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParseRequestTimeArg(string arg) {
            m_TestParameters.RequestTime = Convert.ToDateTime(arg);
        }

        /// <summary>
        /// Парсер аргумента TimeRange
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParseTimeRangeArg(string arg) {
            // Because only the first colon splits the argument, "/TimeRange:01:30:00" reaches
            // TimeSpan.Parse as "01:30:00" and yields 1 hour 30 minutes.
            m_TestParameters.TimeRange = TimeSpan.Parse(arg);
        }

        /// <summary>
        /// Парсер аргумента RarPeriod
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParseRarPeriodArg(string arg) {
            // TimeSpan.Parse also accepts a day prefix, so "1.00:00:00" gives one day.
            m_TestParameters.RarPeriod = TimeSpan.Parse(arg);
        }

        /// <summary>
        /// Парсер аргумента LongPrognosis
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParseLongPrognosisArg(string arg) {
            m_TestParameters.LongPrognosis = TimeSpan.Parse(arg);
        }

        /// <summary>
        /// Парсер аргумента ShortPrognosis
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParseShortPrognosisArg(string arg) {
            m_TestParameters.ShortPrognosis = TimeSpan.Parse(arg);
        }

        /// <summary>
        /// Парсер аргумента PointCount
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParsePointCountArg(string arg) {
            // The count is limited to 0..65535 by Convert.ToUInt16; zero is accepted.
            m_TestParameters.PointCount = Convert.ToUInt16(arg);
        }

        /// <summary>
        /// Парсер аргумента Direction
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParseDirectionArg(string arg) {
            // Only the five listed words are accepted, in any letter case; any other text,
            // including an empty value, throws.
            switch (arg.ToUpper()) {
                case "VERT":
                    m_TestParameters.Direction = DirectionTypes.DirectionVert;
                    break;

                case "HOR":
                    m_TestParameters.Direction = DirectionTypes.DirectionHor;
                    break;

                case "AXIAL":
                    m_TestParameters.Direction = DirectionTypes.DirectionAxial;
                    break;

                case "X":
                    m_TestParameters.Direction = DirectionTypes.DirectionRadX;
                    break;

                case "Y":
                    m_TestParameters.Direction = DirectionTypes.DirectionRadY;
                    break;

                default:
                    throw new ArgumentException("Неправильно указано направление канала");
            }
        }

        /// <summary>
        /// Парсер аргумента OnlyNonConfirmed
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParseOnlyNonConfirmedArg(string arg) {
            // The value is ignored: "/OnlyNonConfirmed" alone and "/OnlyNonConfirmed:false" both
            // set the flag to true, and nothing here clears it.
            m_TestParameters.OnlyNonConfirmed = true;
        }

        /// <summary>
        /// Парсер аргумента OnlyNonTerminated
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParseOnlyNonTerminatedArg(string arg) {
            // Same as OnlyNonConfirmed: presence alone sets the flag, whatever value follows the
            // colon.
            m_TestParameters.OnlyNonTerminated = true;
        }

        /// <summary>
        /// Парсер аргумента MessageID
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParseMessageIDArg(string arg) {
            // A single ID uses the full unsigned 64-bit range; a negative or fractional value
            // throws.
            m_TestParameters.MessageID = Convert.ToUInt64(arg);
        }

        /// <summary>
        /// Парсер аргумента MessageIDs
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParseMessageIDsArg(string arg) {
            string[] messageIds = arg.Split(',');
            foreach (string messageIdStr in messageIds) {
                // ulong.Parse throws on an empty piece such as the one produced by a trailing
                // comma in "1,2,".
                ulong messageId = ulong.Parse(messageIdStr);
                m_TestParameters.MessageIDs.Add(messageId);
            }
        }

        /// <summary>
        /// Парсер аргумента HandbookType
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParseHandbookTypeArg(string arg) {
            // The accepted words are exactly the case labels below, compared after upper-casing;
            // the spelling "RECOMENDATIONS" is what must be typed to get Recommendations.
            switch (arg.ToUpper()) {
                case "RECOMENDATIONS":
                    m_TestParameters.HandbookType = HandbookTypes.Recommendations;
                    break;
                case "STATES":
                    m_TestParameters.HandbookType = HandbookTypes.States;
                    break;
                case "REGIMES":
                    m_TestParameters.HandbookType = HandbookTypes.Regimes;
                    break;
                case "PARAMETERSTATES":
                    m_TestParameters.HandbookType = HandbookTypes.ParameterStates;
                    break;
                case "REGIONSTATES":
                    m_TestParameters.HandbookType = HandbookTypes.RegionStates;
                    break;
                case "DIAGNOSES":
                    m_TestParameters.HandbookType = HandbookTypes.Diagnoses;
                    break;
                case "UNITTYPES":
                    m_TestParameters.HandbookType = HandbookTypes.UnitTypes;
                    break;
                case "VALUETYPES":
                    m_TestParameters.HandbookType = HandbookTypes.ValueTypes;
                    break;
                case "DIRECTIONS":
                    m_TestParameters.HandbookType = HandbookTypes.Directions;
                    break;
                case "SDKOSTATES":
                    m_TestParameters.HandbookType = HandbookTypes.SdkoStates;
                    break;
                case "REGIONTYPES":
                    m_TestParameters.HandbookType = HandbookTypes.RegionTypes;
                    break;
                case "BOOLEANVALUES":
                    m_TestParameters.HandbookType = HandbookTypes.BooleanValues;
                    break;
                case "PDMETHODICSTATEVALUES":
                    m_TestParameters.HandbookType = HandbookTypes.PdMethodicStateValues;
                    break;
                case "DIAGNOSISSEVERITIES":
                    m_TestParameters.HandbookType = HandbookTypes.DiagnosisSeverities;
                    break;
                case "VIBRATIONTECHSTATES":
                    m_TestParameters.HandbookType = HandbookTypes.VibrationTechStates;
                    break;
                case "ECOLOGYTECHSTATES":
                    m_TestParameters.HandbookType = HandbookTypes.EcologyTechStates;
                    break;
                case "ENERGYEFICIENCYTECHSTATES":
                    m_TestParameters.HandbookType = HandbookTypes.EnergyEficiencyTechStates;
                    break;
                case "MACHINESTEADYMODES":
                    m_TestParameters.HandbookType = HandbookTypes.MachineSteadyModes;
                    break;
                // The command-line word differs from the enum member name: "JournalMessageSources"
                // selects MessageJournalSources.
                case "JOURNALMESSAGESOURCES":
                    m_TestParameters.HandbookType = HandbookTypes.MessageJournalSources;
                    break;
                default:
                    throw new ArgumentException("Неправильно указан тип справочника");
            }
        }

        /// <summary>
        /// Парсер аргумента Interfaces
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParseInterfacesArg (string arg) {
            // Names are looked up first among the interfaces of VDScadaFacade and, only if absent
            // there, among those of SCADAController.
            Type srvType = typeof (VDScadaFacade);
            Type ctlType = typeof (SCADAController);

            string[] interfaceNames = arg.Split(',');
            foreach (string interfaceName in interfaceNames) {
                // Type.GetInterface matches by name and returns null when the type does not
                // implement an interface of that name.
                Type interfaceType = srvType.GetInterface(interfaceName);
                if (interfaceType == null) {
                    interfaceType = ctlType.GetInterface(interfaceName);
                }
                // The first name found on neither type aborts the whole argument, though earlier
                // names from the same list have already been added.
                if (interfaceType == null) {
                    throw new ArgumentException(
                        "Не найден интерфейс ни у типа сервера, ни у типа контроллера");
                }
                m_TestParameters.Interfaces.Add(interfaceType);
            }
        }

        /// <summary>
        /// Парсер аргумента ServerFileName
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParseServerFileNameArg(string arg) {
            m_TestParameters.ServerFileName = arg;
        }

        /// <summary>
        /// Парсер аргумента ClientFileName
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParseClientFileNameArg (string arg) {
            m_TestParameters.ClientFileName = arg;
        }

        /// <summary>
        /// Парсер аргумента ServerDataFileType
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParseServerDataFileTypeArg(string arg) {
            // Case-insensitive enum parse; a name that matches no member, or an empty value,
            // throws ArgumentException.
            ServerDataFileTypes fileType =
                (ServerDataFileTypes) Enum.Parse(typeof (ServerDataFileTypes), arg, true);
            m_TestParameters.ServerDataFileType = fileType;
        }

        /// <summary>
        /// Парсер аргумента EventLogSource
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParseEventLogSourceArg (string arg) {
            // Text values like this one are stored verbatim, including any further colons after
            // the first.
            m_TestParameters.EventLogSource = arg;
        }

        /// <summary>
        /// Парсер аргумента EventLogSourceDescription
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParseEventLogSourceDescriptionArg(string arg) {
            m_TestParameters.EventLogSourceDescription = arg;
        }

        /// <summary>
        /// Парсер аргумента LogEventType
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParseLogEventTypeArg (string arg) {
            // Parsed the same way as ServerDataFileType: case-insensitive by member name or
            // numeric value.
            LogEventType eventType =
                (LogEventType) Enum.Parse(typeof (LogEventType), arg, true);
            m_TestParameters.LogEventType = eventType;
        }

        /// <summary>
        /// Парсер аргумента LogEventCategory
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParseLogEventCategoryArg (string arg) {
            LogEventCategory category =
                (LogEventCategory) Enum.Parse(typeof (LogEventCategory), arg, true);
            m_TestParameters.LogEventCategory = category;
        }

        /// <summary>
        /// Парсер аргумента LogEventText
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParseLogEventTextArg (string arg) {
            // A message containing commas is kept whole, since no splitting is done for this
            // argument.
            m_TestParameters.LogEventText = arg;
        }

        /// <summary>
        /// Парсер аргумента Folder
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParseFolderArg (string arg) {
            m_TestParameters.Folder = arg;
        }

        /// <summary>
        /// Парсер аргумента FilterPattern
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParseFilterPatternArg (string arg) {
            m_TestParameters.FilterPattern = arg;
        }

        /// <summary>
        /// Парсер аргумента CommandLineParameters
        /// </summary>
        /// <param name="arg">Аргумент</param>
        private void ParseCommandLineParametersArg (string arg){
            // The value is kept as one raw string; it is not split or checked against the argument
            // names known to this parser.
            m_TestParameters.CommandLineParameters = arg;
        }
    }
}
