using System;

namespace Zenledor.DiagSrvInterface
{
    /// <summary>
    /// Carries the exception from a failed connection attempt, delivered through the
    /// ConnectionAttemptFailed event.
    /// </summary>
    public class ConnectionAttemptFailedEventArgs : EventArgs
    {
        public ConnectionAttemptFailedEventArgs(Exception error)
        {
            Error = error;
        }

        /// <summary>
        /// Error, что произошло
        /// </summary>
        public Exception Error { get; private set; }
    }

    /// <summary>
    /// SelfDisconnect tells a disconnect the client asked for apart from a lost connection; Error
    /// holds the exception when there is one.
    /// </summary>
    public class DisconnectedEventArgs : EventArgs
    {
        public DisconnectedEventArgs(bool selfDisconnect, Exception error)
        {
            SelfDisconnect = selfDisconnect;
            Error = error;
        }

        /// <summary>
        /// Error, если произошла ошибка
        /// </summary>
        public Exception Error { get; private set; }

        /// <summary>
        /// Флакг, был ли отключен клиентом
        /// </summary>
        public bool SelfDisconnect { get; private set; }
    }

    /// <summary>
    /// Connect and Disconnect change the connection state, and the outcome is reported through the
    /// three events below.
    /// </summary>
    public interface IConnection
    {
        /// <summary>
        /// Подключиться к серверу
        /// </summary>
        void Connect();

        /// <summary>
        /// Отключиться от сервера
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Событие подключения к серверу
        /// </summary>
        event EventHandler<EventArgs> Connected;

        /// <summary>
        /// Событие потери подключения
        /// </summary>
        event EventHandler<DisconnectedEventArgs> Disconnected;

        /// <summary>
        /// Событие ошибки подключения к серверу
        /// </summary>
        event EventHandler<ConnectionAttemptFailedEventArgs> ConnectionAttemptFailed;
    }
}
