namespace Zenledor.AstdOnlineDevPort
{
    /// <summary>
    /// TCP connection settings and control of an online device client.
    /// </summary>
    public interface IAstdDevTcpClient
    {
        string IpAddress { get; set; }

        ushort Port { get; set; }

        int SendTimeout { get; set; }

        int ReceiveTimeout { get; set; }

        void Connect();

        void Disconnect();
    }
}
