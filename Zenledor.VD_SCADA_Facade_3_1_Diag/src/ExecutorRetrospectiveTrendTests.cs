/*
 * Runs one retrospective-trend query per call against the SCADA controller and prints what comes
 * back; for the CSV archive it writes the bytes to a file instead. SetParameters registers nine
 * handlers under upper-case names, and ExecuteTest picks one by the Function parameter. Most
 * handlers follow the same order: select the server as trends source, initialize the retrospective
 * with this object as the callback target, run the query, then call FinalizeTrends. The raw-trends
 * handler skips the source, initialize and finalize steps. Asynchronous steps finish through the
 * callback methods: EndOfData signals the shared manual-reset event that InitRetrospectiveTrends
 * and the CSV handler poll, and Data(IList<byte>) collects the archive bytes that the CSV handler
 * saves.
 */
using System;
using System.Collections.Generic;
using Zenledor.VD_SCADA_Facade_3_1;
using System.Threading;
using System.IO;
using Zenledor.DomainObjects;

namespace Zenledor.VD_SCADA_Facade_3_1_Diag
{
    /// <summary>
    /// Тесты:
    /// RetrospectiveTrend
    /// </summary>
    sealed class ExecutorRetrospectiveTrendTests : ITestExecutor, IAsyncOpEvents<object>, IAsyncOpEvents<IList<byte>>
    {
        /// <summary>
        /// Делегат к методу-обработчику тестовой функции
        /// </summary>
        private delegate void ExecuteTestDelegate();

        /// <summary>
        /// Хэш-таблица с назначениями (связями) функций на соответствующие методы-обработчики
        /// </summary>
        private readonly Dictionary<string, ExecuteTestDelegate> m_TestDelegates = new Dictionary<string, ExecuteTestDelegate>();

        /// <summary>
        /// Параметры тестируемой функции
        /// </summary>
        private TestParameters m_Parameters;

        /// <summary>
        /// Контроллер SCADA-фасада
        /// </summary>
        private SCADAController m_Controller;

        /// <summary>
        /// Событие завершения асинхронной операции получения csv-архива
        /// </summary>
        private readonly EventWaitHandle m_EndOfOperationEvent = new EventWaitHandle(false, EventResetMode.ManualReset);

        /// <summary>
        /// Формат имени csv-файла с архивом выборки трендов ретроспективы станка
        /// </summary>
        private const string MACHINE_CSV_FILE_NAME_FORMAT = @".\tnd24-{0}#{1}_{2:yyyyMMdd_HHmmss}_{3}.csv";

        /// <summary>
        /// Holds every chunk delivered through Data(IList&lt;byte&gt;), in order, and the CSV test
        /// writes the file from it. It stays null if no data arrived, and the write loop then
        /// throws.
        /// </summary>
        private IList<byte> m_ReceivedFileData;

        /// <summary>
        /// Установка параметров тестируемой функции
        /// </summary>
        /// <param name="controller">Контроллер SCADA-фасада</param>
        /// <param name="parameters">Параметры тестируемой функции</param>
        /// <remarks>Заполняет хэш-таблицу <see cref="ExecutorRetrospectiveTrendTests.m_TestDelegates">m_TestDelegates</see></remarks>
        public void SetParameters(SCADAController controller, TestParameters parameters)
        {
            // Every handler reads these two fields, so SetParameters must run before ExecuteTest.
            m_Controller = controller;
            m_Parameters = parameters;

            // Keys are stored upper-cased, for example "GETRETROSPECTIVETRENDS", and the
            // dictionary uses its default case-sensitive comparer. A second SetParameters call on
            // the same instance throws here, because Dictionary.Add rejects a key that is already
            // present.
            m_TestDelegates.Add("GetRetrospectiveTrendStatistics".ToUpper(), TestGetRetrospectiveTrendStatistics);
            m_TestDelegates.Add("GetRetrospectiveParameters".ToUpper(), TestGetRetrospectiveParameters);
            m_TestDelegates.Add("GetRetrospectiveTrends".ToUpper(), TestGetRetrospectiveTrends);
            m_TestDelegates.Add("GetRetrospectiveVibroPointParameters".ToUpper(), TestGetRetrospectiveVibroPointParameters);
            m_TestDelegates.Add("GetRetrospectiveVibroPointTrends".ToUpper(), TestGetRetrospectiveVibroPointTrends);
            m_TestDelegates.Add("GetRetrospectiveRegimePointParameters".ToUpper(), TestGetRetrospectiveRegimePointParameters);
            m_TestDelegates.Add("GetRetrospectiveRegimePointTrends".ToUpper(), TestGetRetrospectiveRegimePointTrends);
            m_TestDelegates.Add("GetRetrospectiveRawTrendsAbsInterval".ToUpper(), TestGetRetrospectiveRawTrendsAbsInterval);
            m_TestDelegates.Add("GetRetrospectiveTrendsCsvArchive".ToUpper(), TestGetRetrospectiveTrendsCsvArchive);
        }


        /// <summary>
        /// Выполнение тестируемой функции
        /// </summary>
        /// <seealso cref="ExecutorRetrospectiveTrendTests.ExecuteTestDelegate"/>
        public void ExecuteTest()
        {
            // The lookup uses Function exactly as given, so it must already be upper case:
            // "GETRETROSPECTIVETRENDS" finds a handler, while "GetRetrospectiveTrends" ends in the
            // ArgumentException below.
            if (!m_TestDelegates.ContainsKey(m_Parameters.Function))
            {
                throw new ArgumentException(string.Format("Неизвестная функция для тестирования '{0}'", m_Parameters.Function));
            }

            // The handler runs on the calling thread, and any exception it throws passes straight
            // out of ExecuteTest.
            m_TestDelegates[m_Parameters.Function]();
        }


        /* Далее следуют объявления методов-обработчиков тестовой функции и реализация асинхронных событий обратной связи */

        public void Data(object dataObject)
        {
        }

        /// <summary>
        /// Each call appends its chunk to the received bytes.
        /// </summary>
        public void Data(IList<byte> dataObject)
        {
            // The list is created on the first chunk only, and later chunks are appended in
            // arrival order, so chunks of 3 and 2 bytes leave 5 bytes in it.
            if (m_ReceivedFileData == null)
                m_ReceivedFileData = new List<byte>();
            foreach (byte b in dataObject)
                m_ReceivedFileData.Add(b);
        }

        /// <summary>
        /// The controller calls this when an asynchronous operation ends. It is the only place that
        /// sets m_EndOfOperationEvent, so both wait loops in this class depend on it.
        /// </summary>
        public void EndOfData()
        {
            m_EndOfOperationEvent.Set();
        }

        public void Percent(byte percent)
        {
            // Prints progress to the console; a value of 42 prints "42%".
            Console.WriteLine(percent.ToString()+'%');
        }

        public void ServerError(Exception ex)
        {
            // A server error is only printed and does not set the event, so a wait loop keeps
            // polling until EndOfData arrives.
            Console.WriteLine(ex);
        }

        /// <summary>
        /// Always reads as null and discards any assigned handler.
        /// </summary>
        public EventHandler Cancel
        {
            get { return null; }
            set { }
        }

        /// <summary>
        /// Инициализация родительского объекта всех прочих объектов ретроспективы
        /// </summary>
        private void InitRetrospectiveTrends()
        {
            // The event is manual-reset and stays signalled after an earlier operation, so it must
            // be cleared before the request; otherwise the wait would return at once.
            m_EndOfOperationEvent.Reset();
            // Passing this makes the controller report completion through EndOfData. The loop that
            // follows polls the event every 300 ms with no overall time limit, so the call blocks
            // until EndOfData is called.
            m_Controller.InitializeTrends((uint) m_Parameters.ShopID, (uint) m_Parameters.MachineID, this);

            // Ожидаем завершения инициализации объекта родительской ретроспективы
            while (!m_EndOfOperationEvent.WaitOne(300)) ;
        }


        /* Далее следуют объявления методов-обработчиков тестовой функции */

        private void TestGetRetrospectiveTrendStatistics()
        {
            // The trends source is selected before InitRetrospectiveTrends in every handler that
            // initializes.
            m_Controller.SetTrendsSource(TrendsSource.Server);
            InitRetrospectiveTrends();
            IList<TrendFileInfo> stat = m_Controller.GetTrendStatistics((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID);
            // FinalizeTrends runs right after the query and before printing. There is no
            // try/finally, so if the query throws, FinalizeTrends is not reached.
            m_Controller.FinalizeTrends();

            // A null list and an empty list both print nothing.
            if (stat != null)
            {
                foreach (TrendFileInfo obj in stat)
                {
                    Console.WriteLine(obj.ToString());
                }
            }
        }

        private void TestGetRetrospectiveParameters()
        {
            m_Controller.SetTrendsSource(TrendsSource.Server);
            InitRetrospectiveTrends();
            // The tags are passed as an array, together with the MinTime to MaxTime window.
            IList<Sdko2ParameterDO> pars = m_Controller.GetParameters((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID, m_Parameters.Tags.ToArray(), m_Parameters.MinTime, m_Parameters.MaxTime);
            m_Controller.FinalizeTrends();

            foreach (Sdko2ParameterDO obj in pars)
            {
                Console.WriteLine(obj.ToString());
            }
        }

        private void TestGetRetrospectiveTrends()
        {
            m_Controller.SetTrendsSource(TrendsSource.Server);
            InitRetrospectiveTrends();
            // PointCount is cast to int for the query, and the last two arguments are passed as 0.
            Trends trend = m_Controller.GetTrends((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID, m_Parameters.Tags.ToArray(), m_Parameters.MinTime, m_Parameters.MaxTime, (int)m_Parameters.PointCount, 0, 0);
            m_Controller.FinalizeTrends();

            Console.WriteLine(trend.ToString());
        }

        private void TestGetRetrospectiveVibroPointParameters()
        {
            m_Controller.SetTrendsSource(TrendsSource.Server);
            InitRetrospectiveTrends();
            // PointID and Direction are passed as given, together with the same time window.
            IList<Sdko2ParameterDO> pars = m_Controller.GetVibroPointParameters((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID, (uint)m_Parameters.PointID, m_Parameters.Direction, m_Parameters.MinTime, m_Parameters.MaxTime);
            m_Controller.FinalizeTrends();

            foreach (Sdko2ParameterDO obj in pars)
            {
                Console.WriteLine(obj.ToString());
            }
        }

        private void TestGetRetrospectiveVibroPointTrends()
        {
            m_Controller.SetTrendsSource(TrendsSource.Server);
            InitRetrospectiveTrends();
            Trends trend = m_Controller.GetVibroPointTrends((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID, (uint)m_Parameters.PointID, m_Parameters.Direction, m_Parameters.MinTime, m_Parameters.MaxTime, (int)m_Parameters.PointCount, 0, 0);
            m_Controller.FinalizeTrends();

            Console.WriteLine(trend.ToString());
        }

        private void TestGetRetrospectiveRegimePointParameters()
        {
            m_Controller.SetTrendsSource(TrendsSource.Server);
            InitRetrospectiveTrends();
            IList<Sdko2ParameterDO> pars = m_Controller.GetRegimePointParameters((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID, (uint)m_Parameters.PointID, m_Parameters.MinTime, m_Parameters.MaxTime);
            m_Controller.FinalizeTrends();

            foreach (Sdko2ParameterDO obj in pars)
            {
                Console.WriteLine(obj.ToString());
            }
        }

        private void TestGetRetrospectiveRegimePointTrends()
        {
            m_Controller.SetTrendsSource(TrendsSource.Server);
            InitRetrospectiveTrends();
            Trends trend = m_Controller.GetRegimePointTrends((uint) m_Parameters.ShopID, (uint) m_Parameters.MachineID, (uint) m_Parameters.PointID, m_Parameters.MinTime, m_Parameters.MaxTime, (int)m_Parameters.PointCount, 0,0);
            m_Controller.FinalizeTrends();

           Console.WriteLine(trend.ToString());
        }

        private void TestGetRetrospectiveRawTrendsAbsInterval()
        {
            // Tag IDs are copied into an array sized to Tags.Count, in the order Tags enumerates
            // them, so three tags fill indices 0, 1 and 2.
            long[] tagIDs = new long[m_Parameters.Tags.Count];
            int index = 0;
            foreach (Tag1 tag in m_Parameters.Tags)
                tagIDs[index++] = tag.TagID;
            
            // This query takes RarPeriod and returns results keyed by tag ID. Unlike the other
            // handlers, it does not set the trends source, initialize or finalize.
            IDictionary<long, RawTrendBaseDO> rawTrends = m_Controller.GetRetrospectiveRawTrendsDataAbsInterval((uint) m_Parameters.ShopID, (uint) m_Parameters.MachineID, tagIDs, m_Parameters.MinTime, m_Parameters.MaxTime, m_Parameters.RarPeriod);
            foreach (var r in rawTrends)
            {
                // Each entry prints the TagTextID of a Tag1 built from the key, then the raw
                // trend's own text.
                Console.WriteLine("TagID: " + new Tag1(r.Key).TagTextID);
                Console.WriteLine(r.Value.ToString());
            }
        }

        private void TestGetRetrospectiveTrendsCsvArchive()
        {
            m_Controller.SetTrendsSource(TrendsSource.Server);
            InitRetrospectiveTrends();

            // Запрашиваем архив трендов для выбранного станка
            m_EndOfOperationEvent.Reset();
            // Chunks arrive through Data(IList<byte>), which appends them to m_ReceivedFileData,
            // and EndOfData marks the end. The reset just above is needed because
            // InitRetrospectiveTrends left the event signalled.
            m_Controller.GetTrendsCsvArchive((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID, m_Parameters.Tags, m_Parameters.MinTime, m_Parameters.MaxTime, this);

            // Ожидаем завершения формирования csv-архива
            while (!m_EndOfOperationEvent.WaitOne(300)) ;

            // Записываем полученный архив в файл
            string machineCsvFileName = string.Format(MACHINE_CSV_FILE_NAME_FORMAT,
                                                      m_Parameters.Server,
                                                      m_Parameters.ShopID,
                                                      DateTime.Now,
                                                      m_Parameters.MachineID);

            // The name follows MACHINE_CSV_FILE_NAME_FORMAT with local time to the second. For
            // example, Server "S", ShopID 2 and MachineID 7 give
            // .\tnd24-S#2_<yyyyMMdd_HHmmss>_7.csv in the current directory. File.Create overwrites
            // a file made in the same second. Bytes are written one at a time from the
            // received chunks.
            using (Stream fileStream = File.Create(machineCsvFileName))
            {
                foreach(byte b in m_ReceivedFileData)
                    fileStream.WriteByte(b);
            }
            // GetFullPath resolves the relative name against the current directory, so the printed
            // path is absolute.
            Console.WriteLine(string.Format("Файл {0} сохранен", Path.GetFullPath(machineCsvFileName)));
        }
    }
}
