using System;
using System.Collections.Generic;
using System.Threading;
using Zenledor.VD_SCADA_Facade_3_1;

namespace Zenledor.VD_SCADA_CommonGUI
{
    /// <summary>
    /// Collects what an asynchronous server request delivers, so that a window can wait for it.
    /// </summary>
    public class AsyncOpResult<T> : IAsyncOpEvents<T>
    {
        private readonly List<T> m_Data = new List<T>();
        private readonly ManualResetEvent m_Done = new ManualResetEvent(false);
        private Exception m_Error;

        /// <summary>
        /// Waits for the end of the request and returns its data; a server error is thrown here.
        /// </summary>
        public IList<T> Wait()
        {
            m_Done.WaitOne();
            if (m_Error != null)
                throw m_Error;
            return m_Data;
        }

        public void Data(T data) { lock (m_Data) m_Data.Add(data); }
        public void EndOfData() { m_Done.Set(); }
        public void Percent(byte percent) { }
        public void ServerError(Exception ex) { m_Error = ex; }
        public EventHandler Cancel { get; set; }
    }
}
