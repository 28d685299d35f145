#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Zenledor.VD_SCADA_Facade_3_1;
using Zenledor.DiagSrvInterface;
using Zenledor.DomainObjects;

#endregion

namespace Zenledor.ASTDReportsGen
{
    /// <summary>
    /// Wraps the facade SCADAController. Nothing connects until a member is first used, and after
    /// Dispose the next call connects again.
    /// </summary>
    class ReportsSCADAController: IDisposable
    {
        #region Fields

        private SCADAController m_FacadeController;                                  //Прокси контроллер серверной системы
        /// <summary>
        /// Meaningful only while m_FacadeController is set. It is assigned together with it in
        /// FacadeController.
        /// </summary>
        private int m_EventLogConnectionID;                                          //ID подключения с сервером логгирования событий

        #endregion

        #region Constructors

        /// <summary>
        /// Does not connect, so construction cannot fail on the network.
        /// </summary>
        public ReportsSCADAController()
        {
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Each step is guarded separately, so a failed disconnect still lets the controller be
        /// disposed. Errors are swallowed, and a second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (m_FacadeController != null)
            {
                //Отключение от сервера логирования событий
                try { m_FacadeController.DisconnectFromEventLog(m_EventLogConnectionID); }
                catch { }

                //Закрытие соединения с сервером и очистка ресурсов
                try { m_FacadeController.Dispose(); }
                catch { }

                m_FacadeController = null;
            }
        }

        #endregion

        #region Text Messages/Event Log

        /// <summary>
        /// Записывает строку в лог сообщений Сервера Диагностирования.
        /// </summary>
        /// <param name="eventType">Тип сообщения лога сервера системы диагностирования.</param>
        /// <param name="eventText">Строка, описывающая событие.</param>
        public void WriteLogEvent(LogEventType eventType, string eventText)
        {
            // Goes through FacadeController, so writing a log entry may itself open the
            // connection.
            FacadeController.WriteLogEvent(m_EventLogConnectionID, eventType, LogEventCategory.Service, eventText);
        }

        #endregion

        #region DiagSrvGetMachinesInfo

        /// <summary>
        /// Возвращает список компрессоров.
        /// </summary>
        /// <param name="shopId">ID сектора.</param>
        /// <returns>Список информационных DO-объектов о компрессорах.</returns>
        public Sdko2MachineDO[] DiagSrvGetMachinesInfo(uint shopId)
        {
            return FacadeController.GetMachinesInfo(shopId);
        }

        #endregion

        #region ITopology2

        /// <summary>
        /// Returns the first machine with this ID, or null if there is none.
        /// </summary>
        public MachineInfo DiagSrvGetMachineInfo(uint companyId, uint plantId, uint shopId, uint machineId)
        {
            List<MachineInfo> machines = ((ITopology2)FacadeController).GetMachinesInfo(companyId, plantId, shopId);
            foreach (MachineInfo machine in machines)
            {
                if (machine.ID == machineId)
                    return machine;
            }
            return null;
        }

        #endregion

        #region IDiagnosticServerCommonInfo

        /// <summary>
        /// Возвращает текущее время на Сервере Диагностирования.
        /// </summary>
        /// <returns>Время Сервера Диагностирования.</returns>
        public DateTime DiagSrvGetServerLocalTime()
        {
            // The time as reported by the server, not by the local clock.
            return ((IDiagnosticServerCommonInfo)FacadeController).GetServerLocalTime();
        }

        #endregion

        #region DiagSrv Methods

        #region GetVibroPoints

        /// <summary>
        /// Возвращает коллекцию описаний виброточек компрессора.
        /// </summary>
        /// <param name="shopId">ID Сектора.</param>
        /// <param name="machineId">ID Компрессора.</param>
        /// <returns>Коллекция описаний виброточек.</returns>
        public IList<Sdko2VibroPointDO> GetVibroPoints(uint shopId, uint machineId)
        {
            // Empty when no machine in the shop has this LogicNumber. Makes one server call per
            // element of the machine's model.
            List<Sdko2VibroPointDO> vbpoints = new List<Sdko2VibroPointDO>();
            Sdko2MachineDO[] machines = FacadeController.GetMachinesInfo(shopId);
            foreach (Sdko2MachineDO machine in machines)
            {
                if (machine.LogicNumber == machineId)
                {
                    foreach (Sdko2MachineElementDO element in machine.MachineModel.Elements)
                    {
                        Sdko2VibroPointDO[] points = FacadeController.GetElementVibroPoints(shopId, machineId, element.LogicNumber);
                        vbpoints.AddRange(points);
                    }
                }
            }
            return vbpoints;
        }

        #endregion

        #region DiagSrvGetParameterCurrentValues

        /// <summary>
        /// Возвращает объекты, содержащие текущие значения параметров с заданными тегами.
        /// </summary>
        /// <param name="shopId">ID сектора.</param>
        /// <param name="machineId">ID компрессора.</param>
        /// <param name="tags">Теги параметров.</param>
        /// <returns>Текущие значения параметров.</returns>
        public ParamValueBaseDO[] DiagSrvGetParameterCurrentValues(uint shopId, uint machineId, ICollection<string> tags)
        {
            return ((IDiagnosticServerReadParams)FacadeController).GetParameterCurrentValues(shopId, machineId, tags);
        }

        #endregion

        #region DiagSrvGetParameterTrends

        /// <summary>
        /// Возвращает тренды параметров с заданными тегами для заданного интервала.
        /// </summary>
        /// <param name="shopId">ID сектора.</param>
        /// <param name="machineId">ID компрессора.</param>
        /// <param name="tags">Теги параметров.</param>
        /// <param name="beginTime">Время начала интервала трэнда.</param>
        /// <param name="endTime">Время конца интервала трэнда.</param>
        /// <param name="reqValidities">Запрашиваемые достоверности значений.</param>
        /// <param name="formingType">Способ формирования трэнда.</param>
        /// <returns>Тренды параметров.</returns>
        public ParamTrendBaseDO[] DiagSrvGetParameterTrends(uint shopId, uint machineId, ICollection<string> tags, DateTime beginTime, DateTime endTime,
            RequestValdities reqValidities, TrendFormingTypes formingType)
        {
            return ((IDiagnosticServerReadParams)FacadeController)
                .GetParameterTrends(shopId, machineId, tags, beginTime, endTime, reqValidities, formingType);
        }

        #endregion

        /// <summary>
        /// Возвращает список значений справочника параметров.
        /// </summary>
        /// <param name="handbookID">Имя справочника.</param>
        /// <returns>Хэш-таблица [ключ, значение].</returns>
        public Dictionary<int, HandbookItem> DiagSrvGetHandbook(string handbookID)
        {
            return ((IDiagnosticServerCommonInfo)FacadeController).GetHandbook(handbookID);
        }

        /// <summary>
        /// Возвращает описание запрошенных параметров.
        /// </summary>
        /// <param name="companyId">ID компании, вызвавшей операцию.</param>
        /// <param name="plantId">ID завода, вызвавшего операцию.</param>
        /// <param name="shopId">Задействованный сектор.</param>
        /// <param name="machineNum">Задействованный компрессор.</param>
        /// <param name="tags">Список тегов запрашиваемых параметров.</param>
        /// <returns>Описание параметров.</returns>
        public ParamPropertiesRequestResult DiagSrvGetParameterProperties(uint companyId, uint plantId, uint shopId, uint machineNum, 
            ICollection<string> tags)
        {
            return ((IDiagnosticServerCommonInfo2)FacadeController).GetParameterProperties(companyId, plantId, shopId, machineNum, tags);
        }
        #endregion

        #region ISdko2Config

        /// <summary>
        /// Возвращает локальный указатель на DO-объект содержащий информацию о системе.
        /// </summary>
        /// <returns>DO-объект содержащий информацию о системе.</returns>
        public Sdko2SystemInfoDO GetSystemInfo()
        {
            // Requires ISdko2Config, which FacadeController checks on connect.
            return ((ISdko2Config)FacadeController).GetSystemInfo();
            
        }

        public string GetServerName()
        {
            Sdko2SystemInfoDO info = FacadeController.GetSystemInfo();
            // Only the extended info object carries a server name. Otherwise an empty string is
            // returned.
            if (info is Sdko2SystemInfoDO2)
            {
                return ((Sdko2SystemInfoDO2)info).ServerName;
            }
            return string.Empty;
        }

        /// <summary>
        /// Возвращает название сектора
        /// </summary>
        /// <param name="shopId">ID сектора</param>
        /// <returns>Название сектора</returns>
        public string GetShopName(uint shopId)
        {
            // Fetches the system info on each call. Returns an empty string when no shop matches.
            Sdko2SystemInfoDO systemInfo = FacadeController.GetSystemInfo();
            foreach (NodeDescription shop in systemInfo.Shops)
            {
                if (shop.ID == shopId)
                    return shop.Description;
            }
            return string.Empty;
        }

        /// <summary>
        /// Возвращает DO-объект конфигурации по заданным параметрам.
        /// </summary>
        /// <param name="shopId">ID сектора.</param>
        /// <param name="machineId">ID машины.</param>
        /// <returns>DO-объект конфигурации. Если конфигурация с таким <c>shopId</c> и <c>machineId</c> не была найдена, то метод возвращает <c>null</c>.</returns>
        public Sdko2MachineDO GetMachineDO(uint shopId, uint machineId)
        {
            // Returns the first machine with this LogicNumber, or null.
            Sdko2MachineDO[] machines = ((ISdko2Config)FacadeController).GetMachinesInfo(shopId);
            foreach (Sdko2MachineDO machine in machines)
            {
                if (machine.LogicNumber == machineId)
                {
                    return machine;
                }
            }
            return null;
        }

        /// <summary>
        /// Возвращает DO-объект модели компрессора по заданным параметрам.
        /// </summary>
        /// <param name="shopId">ID сектора.</param>
        /// <param name="machineId">ID машины.</param>
        /// <returns>DO-объект модели компрессора. Если модель компрессора с таким <c>shopId</c> и <c>machineId</c> не была найдена, то метод возвращает <c>null</c>.</returns>
        public Sdko2MachineModelDO GetMachineModelDO(uint shopId, uint machineId)
        {
            Sdko2MachineDO machine = GetMachineDO(shopId, machineId);
            return (machine == null) ? null : machine.MachineModel; 
        }

        /// <summary>
        /// Получает модель машины по параметрам.
        /// </summary>
        /// <param name="shopId">ID сектора.</param>
        /// <param name="machineId">ID машины.</param>
        /// <returns>Модель машины. Если модель с таким ID не была найдена, то метод возвращает <c>null</c>.</returns>
        public string GetMachineModel(uint shopId, uint machineId)
        {
            Sdko2MachineModelDO model =  GetMachineModelDO(shopId, machineId);
            return (model == null) ? null : model.Description;
        }

        /// <summary>
        /// Возвращает коллекцию описаний состояний линии по заданному типу.
        /// </summary>
        /// <param name="handbookId">Идентификатор справочника <see cref="Sdko2Constants.ConstRecordTypeAlarm"/> или <see cref="Sdko2Constants.ConstRecordTypeState"/>.</param>
        /// <returns>Коллекцию описаний состояний (Ключ - идентификатор состояния линии; Значение - доменный объект состяния линии)</returns>
        public IDictionary<int, Sdko2StateRecordDO> GetHandbook(string handbookId)
        {
            // Fetches every handbook on each call. An unknown id throws a plain Exception.
            IDictionary<string, Sdko2StateRecordDO[]> states = ((ISdko2Config2)FacadeController).GetAllHandbooks();
            if (!states.ContainsKey(handbookId))
                throw new Exception("GetAllHandbooks");
            IDictionary<int, Sdko2StateRecordDO> dic = new Dictionary<int, Sdko2StateRecordDO>();
            foreach (Sdko2StateRecordDO state in states[handbookId])
            {
                // A later record with the same ID replaces the earlier one.
                dic[(int)state.ID] = state;
            }
            return dic;
        }
        #endregion

        #region ISdko2Parameters

        public Sdko2ParameterDO[] GetParameters(uint shopId, uint machineId, ICollection<Tag1> tags)
        {
            // The facade takes an array, so the collection is copied.
            return ((ISdko2Config)FacadeController).GetParameters(shopId, machineId, new List<Tag1>(tags).ToArray());
        }

        #endregion

        #region RegisterEDRequest 

        /// <summary>
        /// Возвращает прокси объект фасада EDRequest.
        /// </summary>
        /// <param name="shopId">ID сектора, которому принадлежит компрессор.</param>
        /// <param name="machineId">ID компрессора, для которого необходимо вернуть фасад.</param>
        /// <param name="tags">Список тегов ED данных.</param>
        /// <returns>Прокси объект данных ED.</returns>
        public IExpressDiagnostics GetEDData(uint shopId, uint machineId, IList<Tag1> tags)
        {
            // The request is unregistered as soon as the data has been read.
            IEDRequest request = FacadeController.RegisterEDRequest(shopId, machineId, tags);
            IExpressDiagnostics ed = request.GetEDData();
            FacadeController.UnregisterEDRequest(request.RequestID);
            return ed;
        }

        #endregion

        #region Daily Raw Trends members

        /// <summary>
        /// Возвращает суточный тренд параметра на указанный абсолютный временной интервал.
        /// </summary>
        /// <param name="shopID">ID сектора.</param>
        /// <param name="machineID">ID машины.</param>
        /// <param name="tags">Коллекция тегов 2-го уровня (параметров), к которым выполняется запрос.</param>
        /// <param name="beginTime">Время начала запрашиваемого интервала.</param>
        /// <param name="endTime">Время окончания запрашиваемого интервала.</param>
        /// <param name="requiredTime">Требуемое время; на выходе - ближайшее к нему время значения тренда.</param>
        /// <returns>Тренд параметра требуемый.</returns>
        public IDictionary<long, TrendBaseDO> GetDailyRawTrendsDataAbsInterval(uint shopID, uint machineID, ICollection<long> tags, DateTime beginTime, DateTime endTime,
            ref DateTime requiredTime)
        {
            // Asynchronous call. WaitForExecutionCompleted blocks until the server answers, and a
            // server error is rethrown on this thread.
            RawTrendAsyncOpEvent opEvent = new RawTrendAsyncOpEvent(requiredTime);
            ((IDailyRawTrends)FacadeController).GetDailyRawTrendsDataAbsInterval(shopID, machineID, tags, beginTime, endTime, new TimeSpan(), opEvent);

            opEvent.WaitForExecutionCompleted();

            if (opEvent.ServerException != null)
                throw opEvent.ServerException;

            // Sets requiredTime to the trend time closest to it, comparing file times. Ties go to
            // the later entry in enumeration order: with required 100 and entries 90 then 110, 110
            // is chosen. With no data, requiredTime is unchanged.
            long time = requiredTime.ToFileTime();
            long lastDeltaTime = Int64.MaxValue;
            foreach (KeyValuePair<long, TrendBaseDO> kvp in opEvent.DataFromServer)
            {
                TrendBaseDO trendBaseDO = kvp.Value;
                long deltaTime = time - trendBaseDO.Time;
                if (Math.Abs(lastDeltaTime) >= Math.Abs(deltaTime))
                {
                    requiredTime = DateTime.FromFileTime(trendBaseDO.Time);
                    lastDeltaTime = deltaTime;
                }
            }
            // The full result is returned, not only the nearest entry.
            return opEvent.DataFromServer;
        }

        #endregion

        #region Retrospective Raw Trends

        /// <summary>
        /// Возвращает фрагмент Raw-тренда параметра на указанный абсолютный временной интервал.
        /// </summary>
        /// <param name="shopId">ID сектора.</param>
        /// <param name="machineId">ID машины.</param>
        /// <param name="tags">Теги параметров для получения трендов.</param>
        /// <param name="beginTime">Время начала запрашиваемого интервала.</param>
        /// <param name="endTime">Время окончания запрашиваемого интервала.</param>
        /// <returns>Тренд параметра требуемый.</returns>
        public IDictionary<long, RawTrendBaseDO> GetRetrospectiveRawTrendsDataAbsInterval(uint shopId, uint machineId, ICollection<long> tags, DateTime beginTime, DateTime endTime)
        {
            return ((IRetrospectiveRawTrends)FacadeController).
                GetRetrospectiveRawTrendsDataAbsInterval(shopId, machineId, tags, beginTime, endTime, new TimeSpan(0));
        }

        #endregion

        #region MessageJournal

        /// <summary>
        /// Возвращает актуальное значение о глубине архива журнала сообщений.
        /// </summary>
        /// <returns>Значение глубины архива журнала сообщений.</returns>
        public TimeSpan GetMessageJournalViewDepth()
        {
            return FacadeController.GetMessageJournalViewDepth();
        }

        /// <summary>
        /// Получает указанные журнальные сообщения из базы данных.
        /// </summary>
        /// <param name="filter">Фильтр запрашиваемых из БД журнальных сообщений.</param>
        /// <returns>Список журнальных событий.</returns>
        public IDictionary<ulong, MessageJournalItemDO> GetJournalMessages(MessageJournalFilter filter)
        {
            MessageJournalAsyncOpEvent opEvent = new MessageJournalAsyncOpEvent();
            
            // The flags come back in the order of the types passed. The newer journal interface is
            // used when the server has it; otherwise the original one is used.
            if (FacadeController.CheckImplementationInterfaces(new Type[]{typeof(IMessageJournal2)})[0])
                ((IMessageJournal2)FacadeController).GetJournalMessages2(filter, opEvent);
            else
                ((IMessageJournal)FacadeController).GetJournalMessages(filter, opEvent);

            // Blocks until the asynchronous request completes. A server error is rethrown here.
            opEvent.WaitForExecutionCompleted();

            if (opEvent.ServerException != null)
                throw opEvent.ServerException;

            return opEvent.DataFromServer;
        }

        #endregion

        #region Report

        #region GetReportParameterHandbooks

        public ParameterViewHandbooks GetReportParameterHandbooks(uint shopId, uint machineId)
        {
            return FacadeController.GetReportParameterHandbooks(shopId, machineId);
        }

        #endregion

        #endregion

        #region SCADAController

        /// <summary>
        /// Connects to the local server on first access, using the current UI culture. Only
        /// ITopology2, IDiagnosticServerCommonInfo2, ISdko2Config and IRetrospectiveRawTrends are
        /// checked on connect. The other interface casts in this class fail only when called, with
        /// InvalidCastException.
        /// </summary>
        private SCADAController FacadeController
        {
            get
            {
                if (m_FacadeController == null)
                {
                    //Создание прокси контроллера серверной системы
                    SCADAController controller = new SCADAController(Thread.CurrentThread.CurrentUICulture);
                    controller.Connect("localhost", 0);
                    // Assigned before the event-log connect and the interface check because
                    // CheckImplementationInterfaces reads FacadeController; with the field still
                    // null it would connect again recursively. If either later step throws, the
                    // connection stays set and the check is not repeated on later access.
                    m_FacadeController = controller;

                    //Подключение к серверу логгирования
                    m_EventLogConnectionID = m_FacadeController.ConnectToEventLog(ResourceLoaderStr.GetString("LogSourceName"),                                //Логгируемый процесс
                                                                                ResourceLoaderStr.GetString("LogSourceName"));                                 //Логгируемый тред

                    //Проверка реализованных серверной системой интерфейсов
                    CheckImplementationInterfaces(new Type[]{typeof(ITopology2),
                                                             typeof(IDiagnosticServerCommonInfo2), 
                                                             typeof(ISdko2Config),
                                                             typeof(IRetrospectiveRawTrends)});
                }

                return m_FacadeController;
            }
        }

        #endregion

        #region Server Implementation
        
        private void CheckImplementationInterfaces(Type[] interfacesList)
        {
            // The flags match interfacesList by index. The first missing interface throws.
            bool[] checklist = FacadeController.CheckImplementationInterfaces(interfacesList);
            for (int i = 0; i < checklist.Length; i++)
                if (!checklist[i])
                {
                    string error = string.Format(ResourceLoaderStr.GetString("ServerNotImplementInterface"), interfacesList[i].Name);
                    throw new ASTDReportsGenException(error);
                }
        }
        #endregion
    }
}
