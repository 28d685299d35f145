// Stand-in for the VD-SCADA client facade (see README, "Stand-ins"). The controller connects to
// the in-process server (VDScadaFacade), whose data folder is named by ZENLEDOR_SERVER_DATA, or is
// the SampleData folder beside this assembly when the variable is not set.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Globalization;

namespace Zenledor.VD_SCADA_Facade_3_1
{
    public class SCADAController : VDScadaFacade, IDisposable
    {
        private readonly CultureInfo m_Culture;

        public const string SERVER_DATA_VARIABLE = "ZENLEDOR_SERVER_DATA";

        public class DisconnectedEventArgs : EventArgs
        {
            public DisconnectedEventArgs(Exception error)
            {
                Error = error;
            }

            public Exception Error { get; private set; }
        }

        public SCADAController(CultureInfo culture)
        {
            m_Culture = culture;
        }

        public static ServerLocalTimeConvert TestServerLocalTimeConvert { get; set; }

        public event EventHandler<DisconnectedEventArgs> Disconnected;

        public string ServerName { get; private set; }
        public ushort ServerPort { get; private set; }

        /// <summary>This computer under any of its names or addresses.</summary>
        public static bool IsLocalAddress(string server)
        {
            if (string.IsNullOrEmpty(server))
                return false;
            if (server == "." || new[] { "localhost", Environment.MachineName, Dns.GetHostName() }.Contains(server, StringComparer.OrdinalIgnoreCase))
                return true;
            IPAddress address;
            if (!IPAddress.TryParse(server, out address))
                return false;
            return IPAddress.IsLoopback(address) || NetworkInterface.GetAllNetworkInterfaces()
                .SelectMany(n => n.GetIPProperties().UnicastAddresses).Any(a => a.Address.Equals(address));
        }

        /// <summary>Connects to the server; returns the error, or null once connected.</summary>
        public Exception Connect(string server, ushort port)
        {
            try
            {
                // Only this computer serves the stand-in; no connection to another host is tried.
                if (!IsLocalAddress(server))
                    throw new SocketException((int)SocketError.ConnectionRefused);
                string folder = Environment.GetEnvironmentVariable(SERVER_DATA_VARIABLE);
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(Path.GetDirectoryName(new Uri(typeof(SCADAController).Assembly.CodeBase).LocalPath), "SampleData");
                Open(folder);
                ServerName = server;
                ServerPort = port;
                return ConnectError = null;
            }
            catch (Exception ex)
            {
                return ConnectError = new SCADAFacadeException(string.Format("{0}:{1}: {2}", server, port, ex.Message), ex);
            }
        }

        public void Disconnect()
        {
            if (!IsOpen)
                return;
            Close();
            EventHandler<DisconnectedEventArgs> handler = Disconnected;
            if (handler != null)
                handler(this, new DisconnectedEventArgs(null));
        }

        public void Dispose()
        {
            Disconnect();
        }

        /// <summary>For each interface, whether the server implements it.</summary>
        public bool[] CheckImplementationInterfaces(Type[] interfaces)
        {
            CheckConnected();
            return interfaces.Select(i => i.IsAssignableFrom(typeof(VDScadaFacade))).ToArray();
        }
    }

    /// <summary>Converts between UTC and the server's local time, whose offset Update reads from the server.</summary>
    public class ServerLocalTimeConvert
    {
        private readonly SCADAController m_Controller;
        private TimeSpan m_Offset;

        public ServerLocalTimeConvert(SCADAController controller)
        {
            m_Controller = controller;
        }

        public void Update()
        {
            double minutes = (m_Controller.GetAstdServerLocalTime() - DateTime.UtcNow).TotalMinutes;
            m_Offset = TimeSpan.FromMinutes(Math.Round(minutes / 15) * 15);
        }

        public DateTime ServerTimeToUtcTime(DateTime serverTime)
        {
            return DateTime.SpecifyKind(serverTime - m_Offset, DateTimeKind.Utc);
        }

        public DateTime UtcTimeToServerTime(DateTime utcTime)
        {
            return DateTime.SpecifyKind(utcTime + m_Offset, DateTimeKind.Unspecified);
        }
    }

    [Serializable]
    public class SCADAFacadeException : Exception
    {
        public SCADAFacadeException(string message) : base(message) { }
        public SCADAFacadeException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>The server has not gathered the requested data yet; asking again later may succeed.</summary>
    [Serializable]
    public class SCADADataNotReadyException : SCADAFacadeException
    {
        public SCADADataNotReadyException(string message) : base(message) { }
    }
}
