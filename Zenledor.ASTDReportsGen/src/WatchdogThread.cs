/*
 * Kills the current process unless it is disposed within the given number of minutes. The
 * constructor starts a thread that waits on a reset event for the timeout, and Dispose sets that
 * event so the thread returns quietly.
 */
using System;
using System.Linq;
using System.Threading;

namespace Zenledor.ASTDReportsGen
{
    class WatchdogThread: IDisposable
    {
        private readonly int m_TimeOut;
        private readonly int m_Accuracy = 60000;
        private readonly EventWaitHandle m_DisposeEvent = new ManualResetEvent(false);
        public WatchdogThread(int timeOutMin)
        {
            // Minutes are clamped to -1 through 35791 so the product fits in an int, and -1 waits
            // forever. Example: 1 minute gives 60000 ms.
            timeOutMin = Math.Max(timeOutMin, -1);
            timeOutMin = Math.Min(timeOutMin, int.MaxValue/m_Accuracy);
            m_TimeOut = Math.Max(timeOutMin * m_Accuracy, -1);
            new Thread(new ThreadStart(this.ThreadFunc)).Start();
        }

        #region IDisposable Members

        public void Dispose()
        {
            m_DisposeEvent.Set();
        }

        #endregion

        public void ThreadFunc()
        {
            //Ждем/выходим по одному из событий
            if (m_DisposeEvent.WaitOne(m_TimeOut))
            {
                return;
            }

            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }
    }
}
