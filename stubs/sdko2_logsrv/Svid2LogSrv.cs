// Stand-in for the COM event-log server (sdko2_logsrv) that 007 LogWriter writes to: a plain
// managed class that appends each event as one line "time, type, category, source, text"
// (tab-separated) to EventLog.log in the server data folder (env var ZENLEDOR_SERVER_DATA; the
// temp folder when it is not set), the event log that the SCADA server stand-in also writes.
namespace sdko2_logsrv
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    public enum EVLOG_EV_TYPE { EVLOGType_Success, EVLOGType_Error, EVLOGType_Warning, EVLOGType_Information }

    public enum EVLOG_EV_CATEGORY { EVLOGCategory_System, EVLOGCategory_Program }

    public interface ISvid2_OleEventSourceList
    {
        void OleAddEventSource(string name, string description, ref int sourceHandle);
    }

    public interface ISvid2_OleEventLog
    {
        void OleConnect(int sourceHandle, string machineName, ref int logHandle);
        void OleWriteEvent(int logHandle, EVLOG_EV_TYPE type, EVLOG_EV_CATEGORY category, string message);
        void OleDisconnect(int logHandle);
    }

    public class Svid2LogSrvClass : ISvid2_OleEventSourceList, ISvid2_OleEventLog
    {
        private static readonly object s_FileLock = new object();
        private readonly List<string> m_Sources = new List<string>();
        private readonly Dictionary<int, string> m_Connections = new Dictionary<int, string>();
        private int m_LastHandle;

        public static string LogFilePath
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("ZENLEDOR_SERVER_DATA");
                return Path.Combine(string.IsNullOrEmpty(folder) ? Path.GetTempPath() : folder, "EventLog.log");
            }
        }

        public void OleAddEventSource(string name, string description, ref int sourceHandle)
        {
            if (!m_Sources.Contains(name))
            {
                m_Sources.Add(name);
            }
            sourceHandle = m_Sources.IndexOf(name) + 1;
        }

        public void OleConnect(int sourceHandle, string machineName, ref int logHandle)
        {
            if (sourceHandle < 1 || sourceHandle > m_Sources.Count)
            {
                throw new ArgumentException("Unknown event source handle " + sourceHandle);
            }
            logHandle = ++m_LastHandle;
            m_Connections.Add(logHandle, m_Sources[sourceHandle - 1]);
        }

        public void OleWriteEvent(int logHandle, EVLOG_EV_TYPE type, EVLOG_EV_CATEGORY category, string message)
        {
            string source;
            if (!m_Connections.TryGetValue(logHandle, out source))
            {
                throw new ArgumentException("Not connected: " + logHandle);
            }
            string line = string.Join("\t", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                type.ToString().Substring("EVLOGType_".Length),
                category.ToString().Substring("EVLOGCategory_".Length), source,
                message.Replace("\r", " ").Replace("\n", " "));
            lock (s_FileLock)
            {
                File.AppendAllText(LogFilePath, line + Environment.NewLine);
            }
        }

        public void OleDisconnect(int logHandle)
        {
            m_Connections.Remove(logHandle);
        }
    }
}
