using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;
using Zenledor.AstdOnlineDevices;

namespace Zenledor.Tests
{
    public class AstdOnlineDevicesTests
    {
        /// <summary>
        /// The listener's backlog queues the connection, so it can be accepted after Connect
        /// returns.
        /// </summary>
        private static AstdDevTcpClient Connect(TcpListener device, out TcpClient deviceSide)
        {
            AstdDevTcpClient client = new AstdDevTcpClient();
            client.IpAddress = IPAddress.Loopback.ToString();
            client.Port = (ushort)((IPEndPoint)device.LocalEndpoint).Port;
            client.ReceiveTimeout = 5000;
            client.Connect();
            deviceSide = device.AcceptTcpClient();
            return client;
        }

        [Fact]
        public void WriteAndReadBackThroughLoopbackDevice()
        {
            // Port 0 lets the OS pick a free port.
            TcpListener device = new TcpListener(IPAddress.Loopback, 0);
            device.Start();
            TcpClient deviceSide;
            using (AstdDevTcpClient client = Connect(device, out deviceSide))
            using (deviceSide)
            {
                // Offset 1, count 3 sends only 1, 2, 3; the 9s around them are not sent.
                client.Write(new byte[] { 9, 1, 2, 3, 9 }, 1, 3);
                Assert.Null(client.Error);

                byte[] received = new byte[3];
                Assert.Equal(3, deviceSide.GetStream().Read(received, 0, 3));
                Assert.Equal(new byte[] { 1, 2, 3 }, received);
                deviceSide.GetStream().Write(new byte[] { 7, 8 }, 0, 2);

                byte[] answer = new byte[4];
                // Read returns the count that arrived (2 of 3 asked) and fills from offset 1,
                // leaving both ends of the buffer zero.
                Assert.Equal(2u, client.Read(answer, 1, 3));
                Assert.Null(client.Error);
                Assert.Equal(new byte[] { 0, 7, 8, 0 }, answer);
            }
            device.Stop();
        }

        [Fact]
        public void ConnectToClosedPortFailsAndReadReportsErrorWithoutThrowing()
        {
            TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            ushort port = (ushort)((IPEndPoint)closed.LocalEndpoint).Port;
            // Opening then closing a listener gives a port with nothing listening on it.
            closed.Stop();

            AstdDevTcpClient client = new AstdDevTcpClient();
            client.IpAddress = IPAddress.Loopback.ToString();
            client.Port = port;
            Exception ex = Record.Exception(() => client.Connect());
            Assert.True(ex is SocketException || ex is TimeoutException, "" + ex);

            // After a failed connect, Read and Write do not throw: Read returns 0 and both set
            // Error.
            Assert.Equal(0u, client.Read(new byte[4], 0, 4));
            Assert.IsType<InvalidOperationException>(client.Error);
            client.Write(new byte[4], 0, 4);
            Assert.IsType<InvalidOperationException>(client.Error);
        }

        [Fact]
        public void SecondCallDuringBlockedReadFailsAsBusy()
        {
            TcpListener device = new TcpListener(IPAddress.Loopback, 0);
            device.Start();
            TcpClient deviceSide;
            AstdDevTcpClient client = Connect(device, out deviceSide);
            // This read blocks holding the client's lock until data arrives or the device side
            // closes.
            Thread reader = new Thread(() => client.Read(new byte[4], 0, 4));
            reader.Start();

            Stopwatch watch = Stopwatch.StartNew();
            // Write is retried because the reader thread may not yet hold the lock. Polling stops
            // at the first busy error or after 4 s.
            do
            {
                Thread.Sleep(10);
                client.Write(new byte[1], 0, 1);
            }
            while (client.Error == null && watch.ElapsedMilliseconds < 4000);

            Assert.Equal("!Monitor.TryEnter()", client.Error.Message);
            // Disconnect is refused too while the read holds the lock.
            Assert.Throws<InvalidOperationException>(() => client.Disconnect());

            // Closing the device end ends the blocked read before its 5000 ms receive timeout,
            // which frees the lock for Disconnect.
            deviceSide.Close();
            Assert.True(reader.Join(5000));
            client.Disconnect();
            device.Stop();
        }
    }
}
