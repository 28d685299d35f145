using System;
using System.Collections.Generic;
using Zenledor.VD_SCADA_Facade_3_1;

namespace Zenledor.VD_SCADA_Facade_3_1_Diag
{
    /// <summary>
    /// Тесты:
    /// EventLog
    /// </summary>
    sealed class ExecutorEventLogTests : ITestExecutor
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
        /// Установка параметров тестируемой функции
        /// </summary>
        /// <param name="controller">Контроллер SCADA-фасада</param>
        /// <param name="parameters">Параметры тестируемой функции</param>
        /// <remarks>Заполняет хэш-таблицу <see cref="ExecutorEventLogTests.m_TestDelegates">m_TestDelegates</see></remarks>
        public void SetParameters(SCADAController controller, TestParameters parameters)
        {
            m_Controller = controller;
            m_Parameters = parameters;

            // Function must arrive upper-cased, as "WRITELOGEVENT", to match this key.
            m_TestDelegates.Add("WriteLogEvent".ToUpper(), TestWriteLogEvent);
        }


        /// <summary>
        /// Выполнение тестируемой функции
        /// </summary>
        /// <seealso cref="ExecutorEventLogTests.ExecuteTestDelegate"/>
        public void ExecuteTest()
        {
            if (!m_TestDelegates.ContainsKey(m_Parameters.Function))
            {
                throw new ArgumentException(string.Format("Неизвестная функция для тестирования '{0}'", m_Parameters.Function));
            }

            m_TestDelegates[m_Parameters.Function]();
        }


        /* Далее следуют объявления методов-обработчиков тестовой функции */

        private void TestWriteLogEvent()
        {
            // The handle identifies this connection for both the write and the disconnect. If
            // connecting throws, no handle exists and nothing needs releasing.
            int handle = m_Controller.ConnectToEventLog(m_Parameters.EventLogSource, m_Parameters.EventLogSourceDescription);
            try
            {
                m_Controller.WriteLogEvent(handle, m_Parameters.LogEventType, m_Parameters.LogEventCategory, (m_Parameters.LogEventText));
            }
            finally
            {
                // This sits in finally so the handle is released even when WriteLogEvent throws;
                // the exception still propagates.
                m_Controller.DisconnectFromEventLog(handle);
            }
        }
    }
}
