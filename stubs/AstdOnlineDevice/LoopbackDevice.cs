// Stand-in for the online measuring device: a plain TCP responder on the loopback that sends every
// block it receives straight back on the same connection. It knows nothing of the device protocol.
using System.Net.Sockets;
using System.Threading;

namespace AstdOnlineDevice
{
    public static class LoopbackDevice
    {
        public static void Serve(TcpListener listener)
        {
            while (true)
            {
                TcpClient connection = listener.AcceptTcpClient();
                new Thread(() => Echo(connection)) { IsBackground = true }.Start();
            }
        }

        private static void Echo(TcpClient connection)
        {
            using (connection)
            using (NetworkStream stream = connection.GetStream())
            {
                byte[] buffer = new byte[4096];
                int count;
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    stream.Write(buffer, 0, count);
                }
            }
        }
    }
}
