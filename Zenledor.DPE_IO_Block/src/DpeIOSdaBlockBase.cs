/*
 * Runs a background thread for each block that retries a connection every three seconds. Each
 * attempt connects to a configuration service shared by all blocks of this class, checks that the
 * server reports it is in working state, and opens the block's own data-access connection. Only
 * when all three steps succeed does it call OnConnect and clear the broken-connection flag, which
 * Execute checks before calling OnExecute. Init starts that thread and waits until the first
 * connection succeeds or the terminate event is signaled. DeInit stops the thread and disposes
 * both connectors.
 */
using System.Threading;
using Zenledor.DomainObjects;
using Zenledor.Sdko2FacadeAdapter;

namespace Zenledor.DPE_IO_Block
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Класс описывающий блок ввода SDA с возможностью перекрестных ссылок
    /// </summary>
    internal abstract class DpeIOSdaBlockBase : IOBlockBase
    {
        #region Конструкторы

        /// <summary>
        /// The terminate event lets Init stop waiting for a connection. The log service connector
        /// is handed to both connectors when they are created.
        /// </summary>
        protected DpeIOSdaBlockBase(Type typeBlock, EventWaitHandle terminateEvent, LogSrvConnector logSrvConnector)
        {
            m_Logger = log4net.LogManager.GetLogger(typeBlock);
            m_TerminateEvent = terminateEvent;
            m_LpbSrvConnectorLock = new object();
            m_LogSrvConnector = logSrvConnector;
        }

        #endregion

        #region Статические члены

        /// <summary>
        /// Static, so every instance shares one configuration connector; s_CfgSrvConnectorLock
        /// guards creating, querying and disposing it.
        /// </summary>
        protected static Sdko2ConfigConnector s_CfgSrvConnector = null;
        protected static readonly object s_CfgSrvConnectorLock = new object();

        /// <summary>
        /// Sets both the pause between restore attempts and the length of each wait Init makes on
        /// the terminate event.
        /// </summary>
        private const int CONNECTION_UPDATE_TIMEOUT_MS = 3000;
        #endregion
        #region Члены

        /// <summary>
        /// Соответствия регистров
        /// </summary>
        private List<SDANode> m_SDATags = new List<SDANode>();

        protected readonly log4net.ILog m_Logger;
        protected readonly EventWaitHandle m_TerminateEvent;
        protected readonly LogSrvConnector m_LogSrvConnector;

        /// <summary>
        /// Признак, что блок инициализировался
        /// </summary>
        protected bool m_Initialized = false;
        protected bool m_Activated = false;
        /// <summary>
        /// Подключение к службам данных
        /// </summary>
        protected LpbSrvConnector m_LpbSrvConnector = null;
        protected readonly object m_LpbSrvConnectorLock;

        /// <summary>
        /// Starts true so that the restore thread connects on its first pass. Init sets it true
        /// again before starting the thread.
        /// </summary>
        protected bool m_ConnectionBroken = true;
        /// <summary>
        /// Loop condition of the restore thread, which DeInit sets to false.
        /// </summary>
        protected bool m_RestoreThreadExecute = true;

        protected System.Threading.Thread m_ConnectionCheckThread = null;
        

        #endregion

        /// <summary>
        /// Получить или установить
        /// </summary>
        public List<SDANode> SDATags
        {
            get { return m_SDATags; }
            set { m_SDATags = value; }
        }

        /// <summary>
        /// The argument is the object passed to Thread.Start and is used only for the configuration
        /// connector; the data-access connector is built from the field. Each step runs only if the
        /// previous one returned true. A failure leaves the flag set, and the next pass starts
        /// over, reusing connectors that already exist because each Connect method returns true
        /// when its connector is present.
        /// </summary>
        protected void ConnectionRestoreThread(Object logSrvConnector)
        {
            while (m_RestoreThreadExecute)
            {
                if (m_ConnectionBroken)
                {
                    m_Logger.DebugFormat("ConnectionRestoreThread: begin, m_ShopID={0}, m_MachineID={1}", ShopID, MachineID);
                    try
                    {
                        var isConnect = ConnectToCfgService((LogSrvConnector)logSrvConnector);
                        m_Logger.DebugFormat("ConnectionRestoreThread: ConnectToCfgService done, isConnect={0}", isConnect);

                        if (isConnect)
                        {
                            isConnect = CheckServerInWorkState();
                        }
                        m_Logger.DebugFormat("ConnectionRestoreThread: CheckServerInWorkState done, isConnect={0}", isConnect);

                        if (isConnect)
                        {
                            isConnect = ConnectToLpbService(m_LogSrvConnector);
                        }
                        m_Logger.DebugFormat("ConnectionRestoreThread: ConnectToLpbService done, isConnect={0}", isConnect);
                        
                        if (isConnect)
                        {
                            // OnConnect and the clearing of the flag happen under one lock on
                            // this. If OnConnect throws, the flag stays set and the next pass
                            // calls OnConnect again.
                            lock (this)
                            {
                                m_Logger.DebugFormat("ConnectionRestoreThread: OnConnect");
                                OnConnect();
                                m_Logger.DebugFormat("ConnectionRestoreThread: OnConnect done");
                                m_ConnectionBroken = false;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions are logged by message only and do not end the loop.
                        m_Logger.ErrorFormat("ConnectionCheckThread[{0}]: Tag={1} Unexpected exception(ex={2})", ID, Tag, ex.Message);
                    }
                }
                // The sleep runs on every pass, connected or not, so the thread wakes every 3000
                // ms until m_RestoreThreadExecute is false.
                Thread.Sleep(CONNECTION_UPDATE_TIMEOUT_MS);
            }
        }

        /// <summary>
        /// Returns false when no configuration connector exists, for example after any block's
        /// DeInit has disposed the shared one.
        /// </summary>
        private bool CheckServerInWorkState()
        {
            lock (s_CfgSrvConnectorLock)
            {
                if (s_CfgSrvConnector != null)
                {
                    return s_CfgSrvConnector.IsServerInWorkState();
                }
            }

            return false;
        }

        /// <summary>
        /// Keeps an existing connector. On failure, a partly built connector is disposed and the
        /// field reset to null, so the next attempt builds a fresh one.
        /// </summary>
        private bool ConnectToLpbService(LogSrvConnector logSrvConnector)
        {
            lock (m_LpbSrvConnectorLock)
            {
                if (m_LpbSrvConnector != null)
                {
                    return true;
                }
                try
                {
                    m_LpbSrvConnector = new LpbSrvConnector(logSrvConnector);
                    m_LpbSrvConnector.Init();
                }
                catch (Exception ex)
                {
                    if (m_LpbSrvConnector != null)
                    {
                        m_LpbSrvConnector.Dispose();
                        m_LpbSrvConnector = null;
                    }

                    m_Logger.ErrorFormat("ConnectToLpbService[{0}]: Tag={1} Error connect to data access service({2})", ID, Tag, ex.Message);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same pattern as the data-access connector, but on the static field, so the first block
        /// to connect creates the connector and the others reuse it.
        /// </summary>
        private bool ConnectToCfgService(LogSrvConnector logSrvConnector)
        {
            lock (s_CfgSrvConnectorLock)
            {
                if (s_CfgSrvConnector != null)
                {
                    return true;
                }

                try
                {
                    s_CfgSrvConnector = new Sdko2ConfigConnector(logSrvConnector);
                    s_CfgSrvConnector.Init();
                }
                catch (Exception ex)
                {
                    lock (s_CfgSrvConnectorLock)
                    {
                        if (s_CfgSrvConnector != null)
                        {
                            s_CfgSrvConnector.Dispose();
                            s_CfgSrvConnector = null;
                        }
                    }
                    m_Logger.ErrorFormat("ConnectToCfgService[{0}]: Error connect to system config service({1})", ID, ex);
                    return false;
                }

            }
            return true;
        }

        #region Явная реализация методов интерфейса IBlock

        public override bool Init()
        {
            m_Logger.InfoFormat("Init()[{0}], Tag={1}", ID, Tag);
            
            // OnInit's result becomes the initialization flag, but the restore thread starts
            // whatever OnInit returns.
            m_Initialized = OnInit();

            m_ConnectionCheckThread = new Thread(ConnectionRestoreThread);
            m_ConnectionCheckThread.Priority = ThreadPriority.BelowNormal;
            m_ConnectionCheckThread.Name = string.Format("Connection Check Thread for ID = {0}", Tag);

            m_RestoreThreadExecute = true;
            m_ConnectionBroken = true;
            m_ConnectionCheckThread.Start(m_LogSrvConnector);
            // Waits in 3000 ms slices and stops when the restore thread clears m_ConnectionBroken
            // or the terminate event is signaled. With no reachable service and no termination,
            // Init does not return.
            do { } while (m_ConnectionBroken && !m_TerminateEvent.WaitOne(CONNECTION_UPDATE_TIMEOUT_MS));

            m_Logger.InfoFormat("Init()[{0}], Tag={1}, Initilized = {2}", ID, Tag, m_Initialized);
            return m_Initialized;
        }

        public override bool Activate()
        {
            bool ret = true;
            // Reset first, so a failed call leaves the block inactive.
            m_Activated = false;

            m_Logger.InfoFormat("Activate()[{0}], Tag={1}", ID, Tag);
            if (!m_Initialized)
            {
                m_Logger.ErrorFormat("Activate()[{0}], Tag={1}: block not initialized", ID, Tag);
                ret = false;
                return ret;
            }

            m_Activated = ret;
            return ret;
        }

        public override void Execute()
        {
            m_Logger.DebugFormat("Execute()[{0}], Tag={1}", ID, Tag);
            if (!m_Activated)
            {
                m_Logger.ErrorFormat("Execute()[{0}], Tag={1}: block not initialized", ID, Tag);
                return;
            }
            // While disconnected, Execute returns without logging and skips OnExecute.
            if (m_ConnectionBroken)
            {
                return;
            }

            OnExecute();
        }

        public override void DeActivate()
        {
            m_Logger.InfoFormat("DeActivate()[{0}], Tag={1}", ID, Tag);

        }

        /// <summary>
        /// Ends the restore loop and aborts its thread. The finally block then disposes the shared
        /// configuration connector, which affects every instance, and this block's data-access
        /// connector. Each is set to null under its lock, so later Connect calls build new ones.
        /// </summary>
        public override void DeInit()
        {
            m_RestoreThreadExecute = false;

            try
            {
                m_ConnectionCheckThread.Abort();
            }
            catch (System.Exception ex)
            {
                m_Logger.ErrorFormat("DeInit()[{0}], Tag={1}, ex={2}", ID, Tag, ex.Message);
            }
            finally
            {
                #region Close DAC, CfgSrvc

                lock (s_CfgSrvConnectorLock)
                {
                    if (s_CfgSrvConnector != null)
                    {
                        s_CfgSrvConnector.Dispose();
                        s_CfgSrvConnector = null;
                    }
                }
                lock (m_LpbSrvConnectorLock)
                {
                    if (m_LpbSrvConnector != null)
                    {
                        m_LpbSrvConnector.Dispose();
                        m_LpbSrvConnector = null;
                    }
                }
                #endregion
            }

            m_Logger.InfoFormat("DeInit()[{0}], Tag={1}", ID, Tag);
        }

        /// <summary>
        /// OnConnect runs after each successful reconnect, OnInit decides the Init result, and
        /// OnExecute does the work on each Execute.
        /// </summary>
        protected virtual void OnConnect() { }
        protected virtual bool OnInit() { return true; }
        protected virtual void OnExecute() { }

        public override IEnumerable<NodeBase> GetIONodes()
        {
            foreach (SDANode node in m_SDATags)
            {
                yield return node;
            }
        }
        #endregion
    }
}
