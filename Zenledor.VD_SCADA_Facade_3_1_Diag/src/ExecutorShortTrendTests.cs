/*
 * Runs one of three short-trend requests against a SCADAController, chosen by name, and prints the
 * results to the console. SetParameters stores the controller and parameters and maps upper-cased
 * function names to test methods, and ExecuteTest then dispatches on the parameters' Function. The
 * two interval tests pass this object as the asynchronous callback sink: Data prints each
 * TrendRarDO, and EndOfData signals a shared manual-reset event that the calling test polls. The
 * current-trend test is synchronous: it registers, reads once and unregisters.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Zenledor.VD_SCADA_Facade_3_1;

namespace Zenledor.VD_SCADA_Facade_3_1_Diag
{
    internal sealed class ExecutorShortTrendTests :
        ITestExecutor, IAsyncOpEvents<TrendRarDO>
    {
        #region ITestExecutor Members

        public void SetParameters(SCADAController controller, TestParameters parameters)
        {
            m_Controller = controller;
            m_Parameters = parameters;

            // Keys are stored upper-case and the dictionary compares case-sensitively, so Function
            // must already be upper-case to match. A second call throws on the duplicate keys.
            m_TestDelegates.Add("GetCurrentRarTrend".ToUpper(), TestGetCurrentRarTrend);
            m_TestDelegates.Add("GetRarTrendAbsInterval".ToUpper(), TestGetRarTrendAbsInterval);
            m_TestDelegates.Add("GetRarTrendRelTime".ToUpper(), TestGetRarTrendRelTime);
        }

        public void ExecuteTest()
        {
            if (!m_TestDelegates.ContainsKey(m_Parameters.Function))
                throw new ArgumentException(String.Format("Неизвестная функция для тестирования '{0}'",
                                                           m_Parameters.Function));

            m_TestDelegates[m_Parameters.Function]();
        }

        #endregion

        #region IAsyncOpEvents<TrendRarDO> Members

        public void Data(TrendRarDO dataObject)
        {
            Console.WriteLine(dataObject);
        }

        public void EndOfData()
        {
            // The signal releases the wait loop in the interval tests. The event stays set until
            // the next test resets it.
            m_EndOfOperationEvent.Set();
        }

        public void Percent(byte percent)
        {
        }

        public void ServerError(Exception ex)
        {
            Console.WriteLine(ex);
        }

        public EventHandler Cancel
        {
            // Cancellation is not supported: the getter returns null and assignments are ignored.
            get { return null; }
            set {  }
        }

        #endregion

        #region Собственно тестовая часть

        private void TestGetCurrentRarTrend()
        {
            var trend = m_Controller.RegisterCurrentRarTrendRequest((uint) m_Parameters.ShopID,
                                                                    (uint) m_Parameters.MachineID,
                                                                    m_Parameters.Tags);
            var ret = trend.GetRarTrend();

            Console.WriteLine(ret.ToString());

            // The registration is released through its AdviseID once the single read has been
            // printed.
            m_Controller.UnregisterCurrentRarTrendRequest(trend.AdviseID);
        }

        private void TestGetRarTrendAbsInterval()
        {
            // The event is manual-reset and may still be set from an earlier run, so it is cleared
            // before the request is issued.
            m_EndOfOperationEvent.Reset();
            m_Controller.GetRarTrendDataAbsInterval((uint) m_Parameters.ShopID,
                                                    (uint) m_Parameters.MachineID,
                                                    m_Parameters.Tags,
                                                    m_Parameters.MinTime,
                                                    m_Parameters.MaxTime,
                                                    this);
            // Only EndOfData sets the event. The loop checks it every 300 ms and exits once it is
            // set.
            do
            {
            } while (!m_EndOfOperationEvent.WaitOne(300));
        }

        private void TestGetRarTrendRelTime()
        {
            m_EndOfOperationEvent.Reset();
            m_Controller.GetRarTrendDataRelTime((uint) m_Parameters.ShopID, (uint) m_Parameters.MachineID,
                                                m_Parameters.Tags, m_Parameters.RequestTime, m_Parameters.TimeRange, this);
            do
            {
            } while (!m_EndOfOperationEvent.WaitOne(300));
        }

        #endregion

        private TestParameters m_Parameters;
        private SCADAController m_Controller;
        private readonly Dictionary<string, ExecuteTestDelegate> m_TestDelegates = 
            new Dictionary<string, ExecuteTestDelegate>();
        private readonly EventWaitHandle m_EndOfOperationEvent = new EventWaitHandle(false, EventResetMode.ManualReset);

        #region Делегат теста

        private delegate void ExecuteTestDelegate();

        #endregion
    }
}
