using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using Zenledor.DomainObjects;
using Zenledor.VD_SCADA_Facade_3_1;

namespace Zenledor.VD_SCADA_Facade_3_1_Diag
{
    /// <summary>
    /// Выполнитель функций суточных трендов для тестирования компонента доступа к суточным трендам LtrfDailyTrend30.dll
    /// </summary>
    internal sealed class ExecutorDailyTrendTests : ITestExecutor, IAsyncOpEvents<object>, IAsyncOpEvents<IDictionary<long, RawTrendBaseDO>>, IAsyncOpEvents<IList<byte>>
    {
        private delegate void ExecuteTestDelegate();
        private readonly Dictionary<string, ExecuteTestDelegate> m_TestDelegates = new Dictionary<string, ExecuteTestDelegate>();

        // используемые при создании тестов на получение файлов (файлы создаются в рабочей папке)
        private const string MACHINE_CSV_FILE_NAME_FORMAT = @".\tnd24-{0}#{1}_{2:yyyyMMdd_HHmmss}_{3}.csv";
        private const string MACHINE_TREND_FILE_NAME_FORMAT = @".\tnd24-{0}#{1}_{2:yyyyMMdd_HHmmss}_{3}.dat";

        private const byte PERCENT_100 = 100;
        // т.к. суточные тренды обязательно должны быть проинициализированы, то в любом случае доля проинициализированных суточных трендов будет составлять 70% от всех файлов
        private const byte INIT_DAILY_TREND_FOR_GET_FILE_PERCENT = 70;
        // плавающие доли прогресса для операции получения файла: с 0 до 70% - выполняется суб-операция инициализации суточных трендов, с 70 до 100% - выполняется суб-операция получения файла
        private static readonly byte[] s_GetFileSubOperationDivisionPercents = new byte[] { INIT_DAILY_TREND_FOR_GET_FILE_PERCENT };
        // плавающие доли прогресса для нормальной операции
        private static readonly byte[] s_DefaultSubOperationDivisionPercents = new byte[0];
        private byte[] m_SubOperationDivisionPercents;
        private int m_SubOperationIndex;
        private byte m_PrevPercent;

        private TestParameters m_Parameters;
        private IList<byte> m_ReceivedFileData;
        private readonly ManualResetEvent m_DataReceivedEvent = new ManualResetEvent(false);
        private readonly ManualResetEvent m_DataCompletedEvent = new ManualResetEvent(false);
        private readonly EventWaitHandle m_EndOfOperationEvent = new EventWaitHandle(false, EventResetMode.ManualReset);
        private SCADAController m_Controller;

        /// <summary>
        /// Задать контроллер и параметры тестирования
        /// </summary>
        /// <param name="controller">Контроллер для тестирования</param>
        /// <param name="parameters">Параметры тестирования</param>
        public void SetParameters(SCADAController controller, TestParameters parameters)
        {
            m_Controller = controller;
            m_Parameters = parameters;

            // Dictionary.Add throws on a duplicate key, so SetParameters can be called only once
            // per instance.
            m_TestDelegates.Add(@"GetDailyTrendStatistics".ToUpper(), TestGetDailyTrendStatistics);
            m_TestDelegates.Add(@"GetDailyParameters".ToUpper(), TestGetDailyParameters);
            m_TestDelegates.Add(@"GetDailyTrends".ToUpper(), TestGetDailyTrends);
            m_TestDelegates.Add(@"GetDailyVibroPointParameters".ToUpper(), TestGetDailyVibroPointParameters);
            m_TestDelegates.Add(@"GetDailyVibroPointTrends".ToUpper(), TestGetDailyVibroPointTrends);
            m_TestDelegates.Add(@"GetDailyRegimePointParameters".ToUpper(), TestGetDailyRegimePointParameters);
            m_TestDelegates.Add(@"GetDailyRegimePointTrends".ToUpper(), TestGetDailyRegimePointTrends);
            m_TestDelegates.Add(@"GetDailyRawTrendsAbsInterval".ToUpper(), TestGetDailyRawTrendsAbsInterval);
            m_TestDelegates.Add(@"GetDailyTrendsCsvArchive".ToUpper(), TestGetDailyTrendsCsvArchive);
            m_TestDelegates.Add(@"GetDailyTrendsFile".ToUpper(), TestGetDailyTrendsFile);
        }

        /// <summary>
        /// Запустить тест
        /// </summary>
        public void ExecuteTest()
        {
            // The keys are stored upper-cased and the default dictionary comparison is
            // case-sensitive, so Function must already be upper-case to match.
            if (!m_TestDelegates.ContainsKey(m_Parameters.Function))
                throw new ArgumentException(string.Format("Неизвестная функция для тестирования '{0}'", m_Parameters.Function));

            // Progress state is per run. The empty default division passes percentages through
            // unchanged, and only the file tests switch to the 70/30 split.
            m_SubOperationIndex = 0;
            m_PrevPercent = 0;
            m_SubOperationDivisionPercents = s_DefaultSubOperationDivisionPercents;

            m_TestDelegates[m_Parameters.Function]();
        }

        /// <summary>
        /// Обработка состояния операции (Интерфейс IAsyncOpEvents -> используется для инициализации суточных трендов)
        /// </summary>
        /// <param name="dataObject">Состояние</param>
        public void Data(object dataObject)
        {
            // Initialization reports its state here. It is ignored, and completion is taken from
            // EndOfData instead.
            ;
        }

        /// <summary>
        /// Обработать полученные данные - "сырые" значения трендов (Интерфейс IAsyncOpEvents -> используется для получения "сырых" значений трендов)
        /// </summary>
        /// <param name="dataObject">Полученные данные в виде коллекции ключ-значение</param>
        public void Data(IDictionary<long, RawTrendBaseDO> dataObject)
        {
            foreach (KeyValuePair<long, RawTrendBaseDO> data in dataObject)
            {
                // Dictionary keys are tag IDs and are turned back into the tag's text ID for
                // output.
                Console.WriteLine(@"TagID: " + new Tag1(data.Key).TagTextID);
                Console.WriteLine(data.Value.ToString());
            }
        }

        /// <summary>
        /// Обработать полученные данные - массив байт файла (Интерфейс IAsyncOpEvents -> используется для получения файлов)
        /// </summary>
        /// <param name="dataObject">Полученные данные в виде массива байт файла</param>
        public void Data(IList<byte> dataObject)
        {
            // Hand-off with SaveReceivedData: the server callback blocks here until the previous
            // chunk has been written, then publishes the new chunk and wakes the writer. The file
            // tests set m_DataCompletedEvent before the call so that the first chunk gets through.
            // Without that, this wait has no timeout and never returns.
            m_DataCompletedEvent.WaitOne();
            m_DataCompletedEvent.Reset();
            m_ReceivedFileData = dataObject;
            m_DataReceivedEvent.Set();

            return;
        }

        /// <summary>
        /// Окончание операции (Интерфейс IAsyncOpEvents)
        /// </summary>
        public void EndOfData()
        {
            m_EndOfOperationEvent.Set();
        }

        /// <summary>
        /// Обработать процент выполнения операции (Интерфейс IAsyncOpEvents)
        /// </summary>
        /// <param name="percent">Процент выполнения операции</param>
        public void Percent(byte percent)
        {
            Console.WriteLine(GetGeneralPercent(percent, m_PrevPercent) + @"%");
            // Stores the raw value, not the mapped one, because the stage switch compares raw
            // values. Storing the mapped 70 would hide the 100-to-0 drop between stages.
            m_PrevPercent = percent; // запоминать только безразмерный prevPercent
        }

        /// <summary>
        /// Обработать ошибку операции (Интерфейс IAsyncOpEvents)
        /// </summary>
        /// <param name="ex">Ошибка</param>
        public void ServerError(Exception ex)
        {
            Console.WriteLine(ex);
        }

        /// <summary>
        /// Получить или установить обработчик события Cancel - обработчик равен null (Интерфейс IAsyncOpEvents)
        /// </summary>
        public EventHandler Cancel { get { return null; } set { ;} }

        private void TestGetDailyTrendStatistics()
        {
            // определить источник суточных трендов
            m_Controller.SetTrendsSource(TrendsSource.UpdateTablesFirebird);

            // инициализировать суточные тренды
            InitDailyTrends();

            // выполнить тестируемую функцию
            IList<TrendFileInfo> trendStatistics = m_Controller.GetTrendStatistics((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID);

            // освобождение критических ресурсов
            m_Controller.FinalizeTrends();

            //вывести результаты выполнения функции
            if (trendStatistics != null)
                foreach (TrendFileInfo trendFileInfo in trendStatistics)
                    Console.WriteLine(trendFileInfo.ToString());
        }

        private void TestGetDailyParameters()
        {
            // определить источник суточных трендов
            m_Controller.SetTrendsSource(TrendsSource.UpdateTablesFirebird);

            // инициализировать суточные тренды
            InitDailyTrends();

            // выполнить тестируемую функцию
            IList<Sdko2ParameterDO> parameters = m_Controller.GetParameters((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID, m_Parameters.Tags.ToArray(), m_Parameters.MinTime, m_Parameters.MaxTime);

            // освобождение критических ресурсов
            m_Controller.FinalizeTrends();

            //вывести результаты выполнения функции
            foreach (Sdko2ParameterDO parameter in parameters)
                Console.WriteLine(parameter.ToString());
        }

        private void TestGetDailyTrends()
        {
            // определить источник суточных трендов
            m_Controller.SetTrendsSource(TrendsSource.UpdateTablesFirebird);

            // инициализировать суточные тренды
            InitDailyTrends();

            // выполнить тестируемую функцию
            Trends trends = m_Controller.GetTrends((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID, m_Parameters.Tags.ToArray(), m_Parameters.MinTime, m_Parameters.MaxTime, (int)m_Parameters.PointCount, 0, 0);

            // освобождение критических ресурсов
            m_Controller.FinalizeTrends();

            //вывести результаты выполнения функции
            Console.WriteLine(trends.ToString());
        }

        private void TestGetDailyVibroPointParameters()
        {
            // определить источник суточных трендов
            m_Controller.SetTrendsSource(TrendsSource.UpdateTablesFirebird);

            // инициализировать суточные тренды
            InitDailyTrends();

            // выполнить тестируемую функцию
            IList<Sdko2ParameterDO> parameters = m_Controller.GetVibroPointParameters((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID, (uint)m_Parameters.PointID, m_Parameters.Direction, m_Parameters.MinTime, m_Parameters.MaxTime);

            // освобождение критических ресурсов
            m_Controller.FinalizeTrends();

            //вывести результаты выполнения функции
            foreach (Sdko2ParameterDO parameter in parameters)
                Console.WriteLine(parameter.ToString());
        }

        private void TestGetDailyVibroPointTrends()
        {
            // определить источник суточных трендов
            m_Controller.SetTrendsSource(TrendsSource.UpdateTablesFirebird);

            // инициализировать суточные тренды
            InitDailyTrends();

            // выполнить тестируемую функцию
            Trends trends = m_Controller.GetVibroPointTrends((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID, (uint)m_Parameters.PointID, m_Parameters.Direction, m_Parameters.MinTime, m_Parameters.MaxTime, (int)m_Parameters.PointCount, 0, 0);

            // освобождение критических ресурсов
            m_Controller.FinalizeTrends();

            //вывести результаты выполнения функции
            Console.WriteLine(trends.ToString());
        }

        private void TestGetDailyRegimePointParameters()
        {
            // определить источник суточных трендов
            m_Controller.SetTrendsSource(TrendsSource.UpdateTablesFirebird);

            // инициализировать суточные тренды
            InitDailyTrends();

            // выполнить тестируемую функцию
            IList<Sdko2ParameterDO> parameters = m_Controller.GetRegimePointParameters((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID, (uint)m_Parameters.PointID, m_Parameters.MinTime, m_Parameters.MaxTime);

            // освобождение критических ресурсов
            m_Controller.FinalizeTrends();

            //вывести результаты выполнения функции
            foreach (Sdko2ParameterDO parameter in parameters)
                Console.WriteLine(parameter.ToString());
        }

        private void TestGetDailyRegimePointTrends()
        {
            // определить источник суточных трендов
            m_Controller.SetTrendsSource(TrendsSource.UpdateTablesFirebird);

            // инициализировать суточные тренды
            InitDailyTrends();

            // выполнить тестируемую функцию
            Trends trends = m_Controller.GetRegimePointTrends((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID, (uint)m_Parameters.PointID, m_Parameters.MinTime, m_Parameters.MaxTime, (int)m_Parameters.PointCount, 0, 0);

            // освобождение критических ресурсов
            m_Controller.FinalizeTrends();

            //вывести результаты выполнения функции
            Console.WriteLine(trends.ToString());
        }

        private void TestGetDailyRawTrendsAbsInterval()
        {
            // сбросить состояние завешения операции
            m_EndOfOperationEvent.Reset();
            // Tag IDs are copied in the enumeration order of Tags. The array is sized by Count, so
            // Count must match the number of items enumerated.
            long[] tagIds = new long[m_Parameters.Tags.Count];
            int m = 0;
            foreach (Tag1 tag in m_Parameters.Tags)
                tagIds[m++] = tag.TagID;
            // выполнить тестируемую функцию
            m_Controller.GetDailyRawTrendsDataAbsInterval((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID, tagIds, m_Parameters.MinTime, m_Parameters.MaxTime, m_Parameters.RarPeriod, this);

            // ожидать завершение операции
            do { }
            while (!m_EndOfOperationEvent.WaitOne(300));
        }

        private void SaveReceivedData(string fileName)
        {
            // The order of this array matters. When a chunk and the end of the operation are both
            // signalled, WaitAny returns the lowest index, so the pending chunk is written before
            // the loop stops.
            WaitHandle[] handles = new WaitHandle[] { m_DataReceivedEvent, m_EndOfOperationEvent };
            int waitStatus;
            using (Stream file = File.Create(fileName))
            {
                bool isEndOfOperation = false;
                // если файл получен не полностью, то получить оставшуюся часть файла (активно с сервера будет поступать новая порция файла)
                while (true)
                {
                    // Any status other than 0, 1 or a timeout is treated as an error and ends the
                    // save with an exception.
                    waitStatus = WaitHandle.WaitAny(handles, 300);
                    switch (waitStatus)
                    {
                        // пришла порция данных
                        case 0:
                            // сбросить состояние прихода данных
                            m_DataReceivedEvent.Reset();
                            // записать порцию данных в файл
                            foreach (byte b in m_ReceivedFileData)
                                file.WriteByte(b);
                            // утановить состояние готовности порции данных (может быть пересылако с сервера)
                            m_DataCompletedEvent.Set();
                            // Setting m_DataCompletedEvent only after the bytes are written keeps
                            // Data from replacing m_ReceivedFileData while this loop is still
                            // reading it.
                            break;
                        // завершить
                        case 1:
                            isEndOfOperation = true;
                            break;
                        // продолжить ожидание
                        case WaitHandle.WaitTimeout:
                            // The 300 ms timeout only lets the loop wait again; no data is lost on
                            // timeout.
                            break;
                        default:
                            throw new ArgumentException("Invalid waitStatus = " + waitStatus);
                    }
                    if (isEndOfOperation)
                        break;
                }
            }
        }

        private void TestGetDailyTrendsCsvArchive()
        {
            // Must be set before InitDailyTrends. Initialization progress then lands in 0–70% and
            // the file transfer in 70–100%.
            m_SubOperationDivisionPercents = s_GetFileSubOperationDivisionPercents;
            // определить источник суточных трендов
            m_Controller.SetTrendsSource(TrendsSource.UpdateTablesFirebird);

            // инициализировать суточные тренды
            InitDailyTrends();

            // сбросить состояние завешения операции
            m_EndOfOperationEvent.Reset();
            // InitDailyTrends ends with m_EndOfOperationEvent set. The reset above is needed, or
            // SaveReceivedData would see the end at once and stop before the first chunk. The name
            // uses local time to the second and File.Create truncates, so two runs in the same
            // second with the same server, shop and machine overwrite one file.
            string fileName = string.Format(MACHINE_CSV_FILE_NAME_FORMAT, m_Parameters.Server, m_Parameters.ShopID, DateTime.Now, m_Parameters.MachineID);
            // сбросить состояние пришла порция файла - на сервере предполагается, что поток готов записать первую порцию файла, но этого в данном коде не проверяется, а значит это неаккуратное место
            m_DataReceivedEvent.Reset();
            // сбросить ограничивающую обработку состояние - на сервере предполагается, что поток готов записать первую порцию файла
            m_DataCompletedEvent.Set();
            // выполнить тестируемую функцию
            m_Controller.GetTrendsCsvArchive((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID, m_Parameters.Tags, m_Parameters.MinTime, m_Parameters.MaxTime, this);

            SaveReceivedData(fileName);

            Console.WriteLine(string.Format("Файл {0} сохранен", Path.GetFullPath(fileName)));
        }

        private void TestGetDailyTrendsFile()
        {
            // Same split as the CSV test: initialization progress must be mapped to 0–70% before
            // the download starts.
            m_SubOperationDivisionPercents = s_GetFileSubOperationDivisionPercents;
            // определить источник суточных трендов
            m_Controller.SetTrendsSource(TrendsSource.UpdateTablesFirebird);

            // инициализировать суточные тренды
            InitDailyTrends();

            // сбросить состояние завешения операции
            m_EndOfOperationEvent.Reset();
            // Same reset and naming rule as the CSV test. Only the extension and the controller
            // call differ.
            string fileName = string.Format(MACHINE_TREND_FILE_NAME_FORMAT, m_Parameters.Server, m_Parameters.ShopID, DateTime.Now, m_Parameters.MachineID);
            // сбросить состояние пришла порция файла - на сервере предполагается, что поток готов записать первую порцию файла, но этого в данном коде не проверяется, а значит это неаккуратное место
            m_DataReceivedEvent.Reset();
            // сбросить ограничивающую обработку состояние - на сервере предполагается, что поток готов записать первую порцию файла
            m_DataCompletedEvent.Set();
            // выполнить тестируемую функцию
            m_Controller.GetTrendsFile((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID, m_Parameters.MinTime, m_Parameters.MaxTime, this);

            SaveReceivedData(fileName);

            Console.WriteLine(string.Format("Файл {0} сохранен", Path.GetFullPath(fileName)));
        }

        /// <summary>
        /// Blocks until the server reports EndOfData for the initialization. The event is reset
        /// first so that an end left over from an earlier operation cannot end the wait early.
        /// </summary>
        private void InitDailyTrends()
        {
            // сбросить состояние завешения операции
            m_EndOfOperationEvent.Reset();

            m_Controller.InitializeTrends((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID, this);

            // ожидать завершение операции
            do { }
            while (!m_EndOfOperationEvent.WaitOne(300));
        }

        /// <summary>
        /// Maps a sub-operation's own 0–100% onto the overall scale. With divisions {70}, stage 0
        /// spans 0–70 and stage 1 spans 70–100, so a raw 50 gives 70*50/100+0 = 35 during
        /// initialization and 30*50/100+70 = 85 during the download. Integer division truncates, so
        /// a raw 33 in stage 0 gives 23.
        /// </summary>
        private byte GetGeneralPercent(byte percent, byte prevPercent)
        {
            // Values above 100 are clamped so the mapped result stays within the overall range.
            if (percent > PERCENT_100)
                percent = PERCENT_100;

            // An empty division array means a single operation, and the raw value is used as is.
            if (m_SubOperationDivisionPercents.Length <= 0)
                return percent;

            // Moves to the next stage only when the raw value drops after having reached 100, so a
            // sub-operation that never reports 100 keeps the old range. The index stops at Length,
            // which leaves the last range (last division to 100) in use for any further restarts.
            if (percent < prevPercent && prevPercent >= PERCENT_100)
                if (++m_SubOperationIndex >= m_SubOperationDivisionPercents.Length)
                    m_SubOperationIndex = m_SubOperationDivisionPercents.Length;

            int leftLimit = 0;
            if (m_SubOperationIndex > 0)
                leftLimit = m_SubOperationDivisionPercents[m_SubOperationIndex - 1];
            int rightLimit = PERCENT_100;
            if (m_SubOperationIndex < m_SubOperationDivisionPercents.Length)
                rightLimit = m_SubOperationDivisionPercents[m_SubOperationIndex];

            int generalPercent = (rightLimit - leftLimit) * percent / 100 + leftLimit;

            // leftLimit and rightLimit are at most 100, so the result fits in a byte.
            return (byte)generalPercent;
        }
    }

    /// <summary>
    /// Выполнитель функции blackbox для тестирования DATAServer
    /// </summary>
    internal sealed class ExecutorBlackboxTests : ITestExecutor
    {
        private delegate void ExecuteTestDelegate();

        private readonly Dictionary<string, ExecuteTestDelegate> m_TestDelegates = new Dictionary<string, ExecuteTestDelegate>();
        private TestParameters m_Parameters;
        private SCADAController m_Controller;

        /// <summary>
        /// Задать контроллер и параметры тестирования
        /// </summary>
        /// <param name="controller">Контроллер для тестирования</param>
        /// <param name="parameters">Параметры тестирования</param>
        public void SetParameters(SCADAController controller, TestParameters parameters)
        {
            m_Controller = controller;
            m_Parameters = parameters;
            
            // Same upper-case key rule as the daily-trend executor.
            m_TestDelegates.Add(@"GetStopwayDates".ToUpper(), TestGetStopwayDates);
            m_TestDelegates.Add(@"GetVibroPointStopways".ToUpper(), TestGetVibroPointStopways);
            m_TestDelegates.Add(@"GetRegimePointStopways".ToUpper(), TestGetRegimePointStopways);
        }

        /// <summary>
        /// Запустить тест
        /// </summary>
        public void ExecuteTest()
        {
            if (!m_TestDelegates.ContainsKey(m_Parameters.Function))
                throw new ArgumentException(string.Format("Неизвестная функция для тестирования '{0}'", m_Parameters.Function));

            m_TestDelegates[m_Parameters.Function]();
        }

        private void TestGetStopwayDates()
        {
            // выполнить тестируемую функцию
            IList<DateTime> stopwayDates = m_Controller.GetStopwayDates((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID);

            //вывести результаты выполнения функции
            foreach (DateTime stopwayDate in stopwayDates)
                Console.WriteLine(SCADAController.TestServerLocalTimeConvert.UtcTimeToServerTime(stopwayDate).ToString(@"dd.MM.yyyy HH:mm"));
        }

        private void TestGetVibroPointStopways()
        {
            // выполнить тестируемую функцию
            IList<ChannelStopways> vibroStopways = m_Controller.GetVibroPointStopways((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID, (uint)m_Parameters.PointID, m_Parameters.SliceTime);

            //вывести результаты выполнения функции
            foreach (ChannelStopways vibroStopway in vibroStopways)
                Console.WriteLine(vibroStopway.ToString());
        }

        private void TestGetRegimePointStopways()
        {
            // выполнить тестируемую функцию
            ChannelStopways regimeStopway = m_Controller.GetRegimePointStopways((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID, (uint)m_Parameters.PointID, m_Parameters.SliceTime);

            //вывести результаты выполнения функции
            Console.WriteLine(regimeStopway.ToString());
        }
    }

    /// <summary>
    /// Выполнитель функции суточных трендов для тестирования AppSrv
    /// </summary>
    internal sealed class ExecutorAppSrvTests : ITestExecutor
    {
        private delegate void ExecuteTestDelegate();

        private readonly Dictionary<string, ExecuteTestDelegate> m_TestDelegates = new Dictionary<string, ExecuteTestDelegate>();
        private TestParameters m_Parameters;
        private SCADAController m_Controller;

        /// <summary>
        /// Задать контроллер и параметры тестирования
        /// </summary>
        /// <param name="controller">Контроллер для тестирования</param>
        /// <param name="parameters">Параметры тестирования</param>
        public void SetParameters(SCADAController controller, TestParameters parameters)
        {
            m_Controller = controller;
            m_Parameters = parameters;
            
            // Same upper-case key rule as the daily-trend executor.
            m_TestDelegates.Add(@"GetShopState".ToUpper(), TestGetShopState);
        }

        /// <summary>
        /// Запустить тест
        /// </summary>
        public void ExecuteTest()
        {
            if (!m_TestDelegates.ContainsKey(m_Parameters.Function))
                throw new ArgumentException(string.Format("Неизвестная функция для тестирования '{0}'", m_Parameters.Function));

            m_TestDelegates[m_Parameters.Function]();
        }

        /// <summary>
        /// Makes one retry: the first SCADADataNotReadyException waits 3 s and calls again, and a
        /// second one is rethrown.
        /// </summary>
        private void TestGetShopState()
        {
            ShopState shopState = null;
            bool once = false;
            bool repeatly;
            do
            {
                repeatly = false;
                try
                {
                    // выполнить тестируемую функцию
                    shopState = m_Controller.GetShopState((uint)m_Parameters.ShopID);
                }
                // генерируется об актуальности данных
                catch (SCADADataNotReadyException ex)
                {
                    // второй раз подудет выдавать исключение - значит AppSrv сломался
                    if (once)
                        throw ex;
                    repeatly = true;
                    once = true;
                    // спать, чтобы AppSrv успел проинициализиролвать суточные тренды
                    System.Threading.Thread.Sleep(3000);
                }
            }
            while (repeatly);

            //вывести результаты выполнения функции
            Console.WriteLine(shopState.ToString());
        }
    }
}
