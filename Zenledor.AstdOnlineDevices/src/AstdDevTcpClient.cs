/*
 * Wraps a TcpClient as a COM-visible device stream: callers set address, port and timeouts, call
 * Connect, then Read and Write bytes, and finally Disconnect or Dispose. Every member takes
 * m_OperationLock with a non-waiting TryEnter, so a call made while another thread holds it fails
 * at once instead of blocking. The settings members, Connect and Disconnect report that failure by
 * throwing, while Read and Write never throw and leave the failure in Error instead. Connect nests
 * calls to other locked members, which works because a Monitor lock can be re-entered by the
 * thread that owns it.
 */
using System;
using System.Runtime.InteropServices;
using System.Net.Sockets;
using System.Threading;
using Zenledor.AstdOnlineDevPort;

namespace Zenledor.AstdOnlineDevices
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("1058A6CA-D610-4615-B26D-2254021AFECB")]
    [ComVisible(true)]
    public class AstdDevTcpClient : IDisposable, IAstdDevTcpClient, IAstdDevStream, IExceptionInfo
    {
        /// <summary>
        /// Upper bound on how long Connect waits for the asynchronous connect before closing the
        /// socket and throwing TimeoutException.
        /// </summary>
        private const int CONNECT_TIMEOUT_MS = 5000;

        /// <summary>
        /// Shared by all instances; Read and Write store these as Error, while the settings
        /// members, Connect and Disconnect throw them.
        /// </summary>
        private static readonly InvalidOperationException s_ReadWriteNullStreamException = new InvalidOperationException("m_Stream == null");
        private static readonly InvalidOperationException s_PortBusyException = new InvalidOperationException("!Monitor.TryEnter()");

        /// <summary>
        /// Starts unconnected with no address and zero port and timeouts; IpAddress must be set
        /// before Connect, since BeginConnect rejects a null host.
        /// </summary>
        public AstdDevTcpClient()
        {
            m_OperationLock = new object();

            m_ReadWriteErrorLocker = new object();

            m_IpAddress = null;
            m_Port = 0;
            m_SendTimeout = 0;
            m_ReceiveTimeout = 0;
            m_ReadWriteError = null;
            m_Client = null;
            m_Stream = null;
        }

        #region IDisposable members

        /// <summary>
        /// Same as Disconnect, so it throws the busy exception if another thread is inside a locked
        /// member, and is a no-op when already disconnected.
        /// </summary>
        public void Dispose()
        {
            Disconnect();
        }

        #endregion

        #region IAstdDevTcpClient members

        /// <summary>
        /// IP address
        /// </summary>
        public string IpAddress
        {
            get
            {
                // TryEnter without a timeout returns false immediately when another thread holds
                // the lock, for example during a blocking Read, so even reading a setting can
                // throw.
                if (!Monitor.TryEnter(m_OperationLock))
                {
                    throw s_PortBusyException;
                }

                try
                {
                    return m_IpAddress;
                }
                finally
                {
                    Monitor.Exit(m_OperationLock);
                }
            }

            set
            {
                if (!Monitor.TryEnter(m_OperationLock))
                {
                    throw s_PortBusyException;
                }

                try
                {
                    m_IpAddress = value;
                }
                finally
                {
                    Monitor.Exit(m_OperationLock);
                }
            }
        }

        /// <summary>
        /// Port
        /// </summary>
        public ushort Port
        {
            get
            {
                if (!Monitor.TryEnter(m_OperationLock))
                {
                    throw s_PortBusyException;
                }

                try
                {
                    return m_Port;
                }
                finally
                {
                    Monitor.Exit(m_OperationLock);
                }
            }

            set
            {
                if (!Monitor.TryEnter(m_OperationLock))
                {
                    throw s_PortBusyException;
                }

                try
                {
                    m_Port = value;
                }
                finally
                {
                    Monitor.Exit(m_OperationLock);
                }
            }
        }

        /// <summary>
        /// Send timeout
        /// </summary>
        public int SendTimeout
        {
            get
            {
                if (!Monitor.TryEnter(m_OperationLock))
                {
                    throw s_PortBusyException;
                }

                try
                {
                    return m_SendTimeout;
                }
                finally
                {
                    Monitor.Exit(m_OperationLock);
                }
            }
            set
            {
                if (!Monitor.TryEnter(m_OperationLock))
                {
                    throw s_PortBusyException;
                }

                try
                {
                    // Only stored here; it reaches the socket on the next Connect, so changing it
                    // while connected does not affect the live connection.
                    m_SendTimeout = value;
                }
                finally
                {
                    Monitor.Exit(m_OperationLock);
                }
            }
        }

        /// <summary>
        /// Receive timeout
        /// </summary>
        public int ReceiveTimeout
        {
            get
            {
                if (!Monitor.TryEnter(m_OperationLock))
                {
                    throw s_PortBusyException;
                }

                try
                {
                    return m_ReceiveTimeout;
                }
                finally
                {
                    Monitor.Exit(m_OperationLock);
                }
            }
            set
            {
                if (!Monitor.TryEnter(m_OperationLock))
                {
                    throw s_PortBusyException;
                }

                try
                {
                    // Like SendTimeout, applied to the socket only by the next Connect.
                    m_ReceiveTimeout = value;
                }
                finally
                {
                    Monitor.Exit(m_OperationLock);
                }
            }
        }

        /// <summary>
        /// Connect. Throws if the connection cannot be established in time.
        /// </summary>
        public void Connect()
        {
            if (!Monitor.TryEnter(m_OperationLock))
            {
                throw s_PortBusyException;
            }

            try
            {
                // Closes any previous connection first; this nested call re-enters the lock this
                // thread already holds, so it does not throw busy.
                Disconnect();

                TcpClient client = new TcpClient();

                bool connectFinished = false;

                try
                {
                    // IpAddress and Port are read through their locked properties, which also
                    // succeed by re-entering the lock.
                    IAsyncResult result = client.BeginConnect(IpAddress, Port, null, null);

                    using (WaitHandle handle = result.AsyncWaitHandle)
                    {
                        // True means the attempt completed, successfully or not; EndConnect then
                        // throws if it failed.
                        connectFinished = handle.WaitOne(CONNECT_TIMEOUT_MS);

                        if (connectFinished)
                        {
                            client.EndConnect(result);
                        }
                    }
                }
                catch
                {
                    // Any failure, including one from EndConnect, closes the new socket before
                    // rethrowing, and m_Client stays null.
                    client.Close();

                    throw;
                }

                if (!connectFinished)
                {
                    // Timed out: closing the socket abandons the pending attempt.
                    client.Close();

                    throw new TimeoutException("Connect timeout");
                }

                // Fields are assigned only after a successful connect, so any exception above
                // leaves the object disconnected.
                m_Client = client;

                // For TcpClient a timeout of 0 means no timeout, which is what the constructor's
                // defaults give.
                m_Client.SendTimeout = SendTimeout;
                m_Client.ReceiveTimeout = ReceiveTimeout;

                m_Stream = m_Client.GetStream();
            }
            finally
            {
                Monitor.Exit(m_OperationLock);
            }
        }

        /// <summary>
        /// Disconnect.
        /// </summary>
        public void Disconnect()
        {
            if (!Monitor.TryEnter(m_OperationLock))
            {
                throw s_PortBusyException;
            }

            try
            {
                // The stream is disposed before the client, and both fields are cleared so a later
                // Disconnect, Connect or Dispose finds nothing to close.
                if (m_Stream != null)
                {
                    m_Stream.Dispose();
                    m_Stream = null;
                }

                if (m_Client != null)
                {
                    m_Client.Close();
                    m_Client = null;
                }
            }
            finally
            {
                Monitor.Exit(m_OperationLock);
            }
        }

        #endregion

        #region IAstdDevStream members

        /// <summary>
        /// Reads available data from the stream. Check Error on a return of 0.
        /// </summary>
        public uint Read(byte[] buffer, uint offset, uint size)
        {
            // Cleared before the busy check so that a successful call leaves Error null; Error is
            // per instance, so a concurrent call on another thread can overwrite it.
            Error = null;

            if (!Monitor.TryEnter(m_OperationLock))
            {
                Error = s_PortBusyException;

                // Returns 0 for busy, for no stream and for exceptions alike; NetworkStream.Read
                // also returns 0 when the peer has closed the connection, the one case where Error
                // stays null.
                return 0;
            }

            try
            {
                if (m_Stream == null)
                {
                    Error = s_ReadWriteNullStreamException;

                    return 0;
                }

                // The uint arguments are cast unchecked, so a size above int.MaxValue becomes
                // negative, Stream.Read throws ArgumentOutOfRangeException, and that lands in
                // Error. The call blocks, holding the lock, until data arrives or ReceiveTimeout
                // elapses.
                return (uint)m_Stream.Read(buffer, (int)offset, (int)size);
            }
            catch (Exception ex)
            {
                Error = ex;

                return 0;
            }
            finally
            {
                Monitor.Exit(m_OperationLock);
            }
        }

        /// <summary>
        /// Mirrors Read: it never throws, so the caller must check Error after each call to learn
        /// whether the bytes were sent.
        /// </summary>
        public void Write(byte[] buffer, uint offset, uint size)
        {
            Error = null;

            if (!Monitor.TryEnter(m_OperationLock))
            {
                Error = s_PortBusyException;

                return;
            }

            try
            {
                if (m_Stream == null)
                {
                    Error = s_ReadWriteNullStreamException;

                    return;
                }

                // Blocks under the lock until the data is written or SendTimeout elapses; a
                // timeout surfaces as an IOException in Error.
                m_Stream.Write(buffer, (int)offset, (int)size);
            }
            catch (Exception ex)
            {
                Error = ex;
            }
            finally
            {
                Monitor.Exit(m_OperationLock);
            }
        }

        #endregion

        #region IExceptionInfo members

        /// <summary>
        /// Uses its own lock, separate from m_OperationLock, so Error can be read while another
        /// thread is blocked in Read or Write.
        /// </summary>
        public Exception Error
        {
            get
            {
                Exception error;

                lock (m_ReadWriteErrorLocker)
                {
                    error = m_ReadWriteError;
                }

                return error;
            }
            private set
            {
                lock (m_ReadWriteErrorLocker)
                {
                    m_ReadWriteError = value;
                }
            }
        }

        #endregion

        #region protected stuff

        // lock used to grant exclusive access for the whole set of operations:
        // Connect
        // Disconnect
        // Read
        // Write
        private readonly object m_OperationLock;

        // lock used to enhance thread safety for asynchronous Read/Write commands
        private readonly object m_ReadWriteErrorLocker;

        private string m_IpAddress;
        private ushort m_Port;
        private int m_SendTimeout;
        private int m_ReceiveTimeout;

        private Exception m_ReadWriteError;

        /// <summary>
        /// Both are null while disconnected and set only after a successful Connect; m_Stream comes
        /// from m_Client and is cleared with it.
        /// </summary>
        private TcpClient m_Client;
        private NetworkStream m_Stream;

        #endregion
    }
}
