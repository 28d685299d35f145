/*
 * Writes messages to an event log through a COM log server. Each public method fixes a message
 * type (success, error, warning or information) and a category (System, or Program for the
 * "FromProg" methods) and passes them to WriteMessage. WriteMessage creates a fresh log server
 * object on every call, registers the source name given at construction, connects on the local
 * machine, writes the event and disconnects. Only the source name is kept between calls.
 */
namespace Zenledor
{
    using System;
    using ASTDCommonInterfaces;

    public class LogWriter : ILogWriter
    {
        /// <summary>
        /// Passed as both the first and the second argument of OleAddEventSource on every write.
        /// </summary>
        private readonly string m_EventSourceName;

        public LogWriter(string eventSourceName)
        {
            m_EventSourceName = eventSourceName;
        }

        public void WriteSuccessMessage(string message)
        {
            WriteMessage(sdko2_logsrv.EVLOG_EV_TYPE.EVLOGType_Success,
                         message,
                         sdko2_logsrv.EVLOG_EV_CATEGORY.EVLOGCategory_System);
        }

        public void WriteErrorMessage(string message)
        {
            WriteMessage(sdko2_logsrv.EVLOG_EV_TYPE.EVLOGType_Error,
                         message,
                         sdko2_logsrv.EVLOG_EV_CATEGORY.EVLOGCategory_System);
        }

        public void WriteWarningMessage(string message)
        {
            WriteMessage(sdko2_logsrv.EVLOG_EV_TYPE.EVLOGType_Warning,
                         message,
                         sdko2_logsrv.EVLOG_EV_CATEGORY.EVLOGCategory_System);
        }

        public void WriteInformationMessage(string message)
        {
            WriteMessage(sdko2_logsrv.EVLOG_EV_TYPE.EVLOGType_Information,
                         message,
                         sdko2_logsrv.EVLOG_EV_CATEGORY.EVLOGCategory_System);
        }

        /// <summary>
        /// The four "FromProg" methods match the four above in message type but use the Program
        /// category instead of System.
        /// </summary>
        public void WriteErrorMessageFromProg(string message)
        {
            WriteMessage(sdko2_logsrv.EVLOG_EV_TYPE.EVLOGType_Error,
                         message,
                         sdko2_logsrv.EVLOG_EV_CATEGORY.EVLOGCategory_Program);
        }

        public void WriteInformationMessageFromProg(string message)
        {
            WriteMessage(sdko2_logsrv.EVLOG_EV_TYPE.EVLOGType_Information,
                         message,
                         sdko2_logsrv.EVLOG_EV_CATEGORY.EVLOGCategory_Program);
        }

        public void WriteSuccessMessageFromProg(string message)
        {
            WriteMessage(sdko2_logsrv.EVLOG_EV_TYPE.EVLOGType_Success,
                         message,
                         sdko2_logsrv.EVLOG_EV_CATEGORY.EVLOGCategory_Program);
        }

        public void WriteWarningMessageFromProg(string message)
        {
            WriteMessage(sdko2_logsrv.EVLOG_EV_TYPE.EVLOGType_Warning,
                         message,
                         sdko2_logsrv.EVLOG_EV_CATEGORY.EVLOGCategory_Program);
        }

        private void WriteMessage(sdko2_logsrv.EVLOG_EV_TYPE messageType,
                                  string message,
                                  sdko2_logsrv.EVLOG_EV_CATEGORY category)
        {
            // Any exception from creating the object or from the log calls is caught and
            // discarded, so a logging failure never reaches the caller.
            try
            {
                // Creates the log server class directly (activating a COM class by CLSID aborts
                // the process under Mono).
                Object obj = new sdko2_logsrv.Svid2LogSrvClass();
                // Both interfaces are cast from the same object, so the source handle filled in
                // here is passed to OleConnect on that same object.
                sdko2_logsrv.ISvid2_OleEventSourceList eventSourceList = (sdko2_logsrv.ISvid2_OleEventSourceList)obj;
                sdko2_logsrv.ISvid2_OleEventLog log = (sdko2_logsrv.ISvid2_OleEventLog)obj;

                // Both handles start at zero and are filled in through the ref parameters of the
                // calls below.
                int eventSourceHandle = 0;
                int eventLogHandle = 0;
                eventSourceList.OleAddEventSource(m_EventSourceName,
                                                  m_EventSourceName,
                                                  ref eventSourceHandle);
                log.OleConnect(eventSourceHandle, Environment.MachineName, ref eventLogHandle);
                log.OleWriteEvent(eventLogHandle, messageType, category, message);
                // Each write opens and closes its own connection, so no log handle is kept once
                // the method returns.
                log.OleDisconnect(eventLogHandle);
            }
            catch (Exception)
            { }
        }
    }
}
