/*
 * Console entry point that builds report files for one compressor or for a set of them, retrying
 * the ones that fail. Main parses the command line into shared static settings and starts a
 * watchdog that kills the process after the timeout. It expands a zero machine ID into the
 * machines of the chosen shop, or of all shops, and then calls GenerateReport once per machine.
 * GenerateReport reads the XML configuration, finds the entry for the machine's model and
 * requested folder key, and hands it to the matching report generator. WriteToLog uses the same
 * static settings and controller to prefix messages and send them to the server log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Quatemex.ASTD2.Sdko2PathesLib;
using Zenledor.ASTDReportsLib;
using Zenledor.VD_SCADA_Facade_3_1;
using Zenledor.DiagSrvInterface;
using System.Xml;
using System.IO;

namespace Zenledor.ASTDReportsGen
{
    class Program
    {
        #region Constants

        /// <summary>
        /// Looked up in the SCADA install's root configuration folder by GenerateReport, so a
        /// missing file fails every report attempt.
        /// </summary>
        private readonly static string CfgFileName = "ASTD_Reports.xml";             //Имя конфигурационного файла
        /// <summary>
        /// Used for the watchdog when the command line cannot be parsed, so a bad invocation still
        /// ends within a minute.
        /// </summary>
        private readonly static int DefaultTimeOutMin = 1;                           //Тайм-аут работы процесса по умолчанию

        private readonly static string TagMachineModel = "MachineModel";             //Узел конфигурации модели компрессора
        private readonly static string AttrMachineModelId = "MachineModelId";        //Атрибут ID модели компрессора
        private readonly static string TagReportConfig = "ReportConfig";             //Узел конфигурации отчета
        private readonly static string AttrFolderKey = "FolderKey";                  //Атрибут ключа папки отчета
        private readonly static string AttrReportType = "ReportType";                //Атрибут вида отчета

        #endregion

        #region Fields

        /// <summary>
        /// Shared mutable state: Main overwrites ShopId and MachineId for each machine it reports
        /// on, and both GenerateReport and the log prefix read the current values from here.
        /// </summary>
        private static MachineReportSettings m_Settings = null;                      //Аргументы командной строки
        /// <summary>
        /// Null until Main creates it, and null again after a facade failure or at exit; WriteToLog
        /// falls back to standard error while it is null.
        /// </summary>
        private static ReportsSCADAController m_ReportsSCADAController = null;       //Контроллер серверной системы

        #endregion

        #region Entry Point

        /// <summary>
        /// Главный метод обработчика (консоли).
        /// </summary>
        /// <param name="args">Аргументы командной строки.</param>
        /// <returns>Код возврата (успех: 0; ошибка: 1).</returns>
        static int Main(string[] args)
        {
            int ret = 0;                             //Возвращаемое значение
            ASTDReportsCLParser parser = null;       //Парсер аргументов командной строки
            Exception initException = null;          //Исключение, возникщее при разборе аргументов командной строки
            // Parse errors are held rather than logged at once, because logging to the server
            // needs the controller, which is only created inside the watchdog block below.
            try
            {
                parser = new ASTDReportsCLParser(args);
                parser.Deserialize(out m_Settings);
            }
            catch (Exception ex)
            {
                initException = ex;
                // Deserialize writes through an out reference to the static field, so settings it
                // assigned before failing are kept; only when none were assigned do defaults
                // supply the watchdog timeout.
                if (m_Settings == null)
                {
                    m_Settings = new MachineReportSettings();
                    m_Settings.TimeOut = DefaultTimeOutMin;
                }
            }

            try
            {
                // Disposing the watchdog at the end of this block stops it, so if the whole run,
                // retries and pauses included, exceeds TimeOut minutes, the process is killed.
                using (WatchdogThread wdt = new WatchdogThread(m_Settings.TimeOut))
                {
                    m_ReportsSCADAController = new ReportsSCADAController();
                    // Rethrown only after the controller exists, so the outer catch can write the
                    // parse error to the server log and return 1.
                    if (initException != null)
                        throw initException;

                    // Holds the requested pair as given on the command line, kept apart from
                    // m_Settings, which the report loop overwrites.
                    KeyValuePair<uint, uint> settings = new KeyValuePair<uint, uint>(m_Settings.ShopId, m_Settings.MachineId);
                    LinkedList<KeyValuePair<uint, uint>> list = null;                          //Список компрессоров для которых необходимо построить отчет
                    // tryCount starts at 1, and the loop has no condition of its own; it ends only
                    // at the break below. With TryCount 3, attempts 1, 2 and 3 run with a pause
                    // between them, while TryCount 0 or 1 gives a single attempt.
                    for (int tryCount = 1; ; tryCount++)
                    {
                        try
                        {
                            // Null after a facade failure in an earlier attempt; the new instance
                            // connects on its first call, so the retry gets a fresh connection.
                            if (m_ReportsSCADAController == null)
                                //Подключение к серверу диагностирования
                                m_ReportsSCADAController = new ReportsSCADAController();

                            // The machine list is built once, and later attempts keep the same
                            // list minus the machines already reported. If building it throws,
                            // list stays null and the next attempt builds it again.
                            if (list == null)
                            {
                                //Формирования списка компрессоров
                                LinkedList<KeyValuePair<uint, uint>> listsettings = new LinkedList<KeyValuePair<uint, uint>>();
                                listsettings.AddLast(settings);

                                // Expansion happens only for machine ID 0; any nonzero machine ID,
                                // even with shop ID 0, yields just the single requested pair.
                                if (m_Settings.MachineId == 0)
                                {
                                    //Для всех компрессоров единичной станции
                                    listsettings.Clear();
                                    Sdko2SystemInfoDO sysinfo = m_ReportsSCADAController.GetSystemInfo();
                                    foreach (NodeDescription shop in sysinfo.Shops)
                                    {
                                        // A shop ID of 0 is replaced by each shop's own ID, so the
                                        // test below matches every shop. Example: ShopId 0 with
                                        // shops 1 and 2 lists the machines of both, while ShopId 2
                                        // lists only shop 2's machines.
                                        uint shopId = m_Settings.ShopId;
                                        if (shopId == 0) shopId = shop.ID;
                                        if (shopId == shop.ID)
                                        {
                                            Sdko2MachineDO[] machines = m_ReportsSCADAController.DiagSrvGetMachinesInfo(shop.ID);
                                            foreach (Sdko2MachineDO machine in machines)
                                            {
                                                // Machines are keyed by their LogicNumber, the same
                                                // value GetMachineModelDO matches when the report is
                                                // built.
                                                listsettings.AddLast(new KeyValuePair<uint,uint>(shopId, machine.LogicNumber));
                                            }
                                        }
                                    }
                                }
                                list = listsettings;
                            }

                            //Построение отчетов для компрессоров из списка
                            LinkedListNode<KeyValuePair<uint, uint>> node = list.First;
                            while (node != null)
                            {
                                // Copied into the shared settings because GenerateReport and the
                                // log prefix take the shop and machine from m_Settings, not from a
                                // parameter.
                                m_Settings.ShopId = node.Value.Key;
                                m_Settings.MachineId = node.Value.Value;
                                // The next node is taken before the report is built, so the
                                // current node can be removed afterwards without losing the
                                // position in the walk.
                                LinkedListNode<KeyValuePair<uint, uint>> remnode = node;
                                node = node.Next;

                                WriteToLog(string.Format(ResourceLoaderStr.GetString("LogMsgStartedFmt"), m_Settings.ShopId, m_Settings.MachineId, tryCount));

                                // A failure here throws out of the while loop, so this machine and
                                // every machine after it stay in the list and are retried on the
                                // next attempt.
                                string filename = GenerateReport(parser);
                                
                                WriteToLog(LogEventType.Information, string.Format(ResourceLoaderStr.GetString("LogMsgSuccessFmt"), filename));

                                // Removed only after success, which is what makes a retry cover
                                // just the machines still pending.
                                list.Remove(remnode);
                            }
                        }

                        catch (SCADAFacadeException ex)
                        {
                            ret = 1;        //Ошибка
                            // Logged before the controller is disposed, so the message can still
                            // reach the server log; the controller is then dropped so the next
                            // attempt reconnects.
                            WriteToLog(ex);

                            if (m_ReportsSCADAController != null)
                            {
                                m_ReportsSCADAController.Dispose();
                                m_ReportsSCADAController = null;
                            }
                        }

                        catch (Exception ex)
                        {
                            ret = 1;        //Ошибка
                            // Other failures keep the existing connection for the next attempt.
                            WriteToLog(ex);
                        }

                        // Stops when every machine has a report or the attempt limit is reached;
                        // while the list is null because building it failed, only the limit ends
                        // the loop.
                        if ((list != null && list.Count <= 0) || tryCount >= m_Settings.TryCount)
                            break;

                        // Pause is in seconds, and the wait counts against the watchdog timeout.
                        Thread.Sleep((int)m_Settings.Pause * 1000);
                    }
                }
            }
            catch (Exception exp)
            {
                // Reached by the rethrown parse error or by a failure outside the per-attempt
                // handlers, such as in the watchdog or controller constructors.
                WriteToLog(exp);
                ret = 1;            //Ошибка
            }
            finally
            {
                // Disconnects from the event log and the server whatever the outcome; after this,
                // WriteToLog can only write to the console.
                if (m_ReportsSCADAController != null)
                {
                    m_ReportsSCADAController.Dispose();
                    m_ReportsSCADAController = null;
                }
            }

            return ret;
        }

        #endregion

        #region Methods

        #region Logging

        /// <summary>
        /// Записывает строку в лог сообщений.
        /// Определение категории сообщения осуществляется автоматически.
        /// </summary>
        /// <param name="exeption">Исключительная ситуация, сообщение о которой будет записано в лог.</param>
        public static void WriteToLog(Exception exeption)
        {
            //Определение категории сообщения
            if ((exeption is ASTDReportsGenException)
                || (exeption is ASTDReportsLibException)
                || (exeption is SCADAFacadeException))
                //Предупреждение
                WriteToLog(LogEventType.Warning, exeption.ToString());
            else
                //Все прочие ошибки
                WriteToLog(LogEventType.Error, exeption.ToString());
        }

        /// <summary>
        /// Записывает строку в лог сообщений.
        /// Категорией сообщения является "Информация".
        /// </summary>
        /// <param name="message">Сообщение, которое будет записано в лог.</param>
        public static void WriteToLog(string message)
        {
            WriteToLog(LogEventType.Information, message);
        }
      
        /// <summary>
        /// Записывает строку в лог сообщений Сервера Диагностирования и выводит сообщение на консоль.
        /// </summary>
        /// <param name="eventType">Тип сообщения лога сервера системы диагностирования.</param>
        /// <param name="message">Строка, описывающая ситуацию.</param>
        public static void WriteToLog(LogEventType eventType, string message)
        {
            //Вывод сообщения на консоль
            switch (eventType)
            {
                // The console text is formatted by severity, while the server log receives the raw
                // severity with the prefixed message built below.
                case LogEventType.Error:        Console.WriteLine(string.Format(ResourceLoaderStr.GetString("ConsoleErrorFmt"), message)); break;
                case LogEventType.Warning:      Console.WriteLine(string.Format(ResourceLoaderStr.GetString("ConsoleWarningFmt"), message)); break;
                case LogEventType.Information:
                default: Console.WriteLine(message); break;
            }

            //Составление префикса для лога сервера
            string prefix = string.Empty;
            // Before settings exist the prefix stays empty and the message goes out unchanged.
            // Example: ShopId 2 and MachineId 5 give a prefix starting S:2,M:5, followed by the F:
            // and C: parts, then a period, a space and the message.
            if (m_Settings != null)
            {
                prefix += string.Format("S:{0},",m_Settings.ShopId);
                prefix += string.Format("M:{0},", m_Settings.MachineId);
                prefix += string.Format("F:{0},", m_Settings.FolderKey);
                prefix += string.Format("C:{0}", m_Settings.Condition);
            }
            if (!string.IsNullOrEmpty(prefix))                 
                message = string.Format("{0}. {1}", prefix, message);
            
            // Any failure here is swallowed so that logging never throws, including a null
            // controller or a failed lazy connection.
            try
            {
                //Вывод сообщения в лог сервера системы диагностирования
                m_ReportsSCADAController.WriteLogEvent(eventType, message);
            }
            catch
            {
                // Only the prefixed message goes to standard error; the console line above has
                // already been written.
                Console.Error.WriteLine(message);
            }
        }

        #endregion

        #region Report Generation

        /// <summary>
        /// Строит отчет.
        /// </summary>
        /// <param name="parser">Парсер аргументов командной строки.</param>
        /// <returns>Полный путь к файлу отчета.</returns>
        private static string GenerateReport(ASTDReportsCLParser parser)
        {
            //Проверка наличия файла конфигурирования
            string cfgfilename = Path.Combine(ScadaInstallInfoProvider.Info.Pathes.RootCfg, CfgFileName);
            // Reported as an ASTDReportsGenException, which WriteToLog records as a warning; a
            // load error below is wrapped the same way, keeping only its message.
            if (!File.Exists(cfgfilename))
                throw new ASTDReportsGenException(string.Format(ResourceLoaderStr.GetString("CfgFileNotFoundFmt"), cfgfilename));

            //Чтение файла конфигурирования
            XmlDocument doc = new XmlDocument();
            try
            { doc.Load(cfgfilename); }
            catch (Exception exp)
            { throw new ASTDReportsGenException(exp.Message); }
            XmlNode root = doc.DocumentElement;

            //Определение вида отчета
            Sdko2MachineModelDO model = m_ReportsSCADAController.GetMachineModelDO(m_Settings.ShopId, m_Settings.MachineId);
            // A machine not found in its shop's machine list has no model, and this is reported
            // before the configuration is searched.
            if (model == null)
                throw new ASTDReportsGenException(string.Format(ResourceLoaderStr.GetString("UnknownMachineModelFmt"), m_Settings.ShopId, m_Settings.MachineId));

            // Only direct children of the root named MachineModel are searched. The first one
            // whose MachineModelId equals the model's ID and that contains the requested folder
            // key wins.
            foreach (XmlNode modeln in root.SelectNodes(TagMachineModel))
            {
                XmlAttribute attrmodelid = XmlHelper.GetAttr(modeln, AttrMachineModelId);
                // Nodes for other models are skipped without validation, so a duplicate folder key
                // there does not stop this report.
                if (model.ID != XmlHelper.GetValueAsUInt32(attrmodelid)) continue;
                
                //Проверка корректности конфигурации
                CheckConfigNodes(modeln);

                foreach (XmlNode reportn in modeln.SelectNodes(TagReportConfig))
                {
                    XmlAttribute attrfolderkey = XmlHelper.GetAttr(reportn, AttrFolderKey);
                    // Folder keys are compared case-insensitively, in the same way as the
                    // duplicate check in CheckConfigNodes.
                    if (attrfolderkey.Value.ToLower() != m_Settings.FolderKey.ToLower()) continue;
                    
                    XmlAttribute attrreporttype = XmlHelper.GetAttr(reportn, AttrReportType);
                    MachineReportGen gen = null;

                    // Three report types read extra per-report settings from the same command-line
                    // parser, while the technical-state report needs only the shared settings. An
                    // unknown value raises the helper's invalid-attribute exception.
                    switch (XmlHelper.GetValueAsEnum<ASTDReportsReportType>(attrreporttype))
                    {
                        case ASTDReportsReportType.dmrMachineParams:
                            {
                                MachineReportSettingsT4 settings;
                                parser.Deserialize(out settings);
                                gen = new MachineParamsReportGen(m_Settings, settings);
                                break;
                            }
                        case ASTDReportsReportType.dmrMachineViboState:
                            {
                                MachineReportSettingsT4 settings;
                                parser.Deserialize(out settings);
                                gen = new MachineViboStateReportGen(m_Settings, settings);
                                break;
                            }
                        case ASTDReportsReportType.dmrMachineTechState:
                            {
                                gen = new MachineTechStateReportGen(m_Settings);
                                break;
                            }
                        case ASTDReportsReportType.dmrMachineMeasures:
                            {
                                MachineReportSettingsT4 settings;
                                parser.Deserialize(out settings);
                                gen = new MachineMeasuresReportGen(m_Settings, settings);
                                break;
                            }
                        default:
                            throw XmlHelper.GetExceptionAttrInvalidValue(attrreporttype);
                    }

                    //Формирование отчета
                    string filename = gen.GenerateReport(reportn, m_ReportsSCADAController, ScadaInstallInfoProvider.Info.Pathes.DataReports);
                    // The first matching ReportConfig ends the search; the generator writes under
                    // the data reports folder, and Main logs the path it returns.
                    return filename;
                }
            }

            //Отчет для данного типа компрессора не конфигурирован
            throw new ASTDReportsGenException(string.Format(ResourceLoaderStr.GetString("MachineModelReportNotConfiguredFmt"), m_Settings.ShopId, m_Settings.MachineId, model.ID));
        }

        /// <summary>
        /// Проверка корректности данных конфигурации.
        /// </summary>
        /// <param name="config">Конфигурационный узел файла, содержащий конфигурацию,
        /// определенную для данного типа компрессора: родительский для всех элементов ReportConfig.</param>
        /// <exception cref="ASTDReportsGenException">Признаки некорректности данных конфигурации.</exception>
        private static void CheckConfigNodes(XmlNode config)
        {
            //Создание множества фактических FolderKey
            HashSet<string> folderkeys = new HashSet<string>();

            //Проверка на наличие в конфигурации двух и более разделов, описывающих папку с одинаковым FolderKey
            foreach (XmlNode reportn in config.SelectNodes(TagReportConfig))
            {
                // Every ReportConfig of the model is checked, not just the requested one, so a
                // single duplicated key blocks all reports for that model. Example: keys Daily and
                // daily collide because both lower-case to daily.
                XmlAttribute attrfolderk = XmlHelper.GetAttr(reportn, AttrFolderKey);

                if (folderkeys.Contains(attrfolderk.Value.ToLower()))
                {
                    throw new ASTDReportsGenException(string.Format("{0} {1}", ResourceLoaderStr.GetString("ErrorReadDataFromXML"), string.Format(ResourceLoaderStr.GetString("UniqueReportFolder"), AttrFolderKey)));
                }

                //Запоминание фактических FolderKey
                folderkeys.Add(attrfolderk.Value.ToLower());
            }
        }

        #endregion

        #endregion
    }
}
