// Example for 019: connects an AstdDevStreamPair to a device stand-in on the loopback and
// exchanges a few blocks over its short- and long-data connections.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AstdOnlineDevice;
using Zenledor.AstdOnlineDevices;
using Zenledor.AstdOnlineDevPort;

namespace AstdOnlineDevicesExample
{
    class Program
    {
        static int Main()
        {
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint
            // below.
            TcpListener device = new TcpListener(IPAddress.Loopback, 0);
            device.Start();
            // The serving thread is a background thread, so it does not keep the process alive
            // after Main returns.
            new Thread(() => LoopbackDevice.Serve(device)) { IsBackground = true }.Start();
            ushort port = (ushort)((IPEndPoint)device.LocalEndpoint).Port;
            Console.WriteLine("device stand-in listens on 127.0.0.1:" + port);

            // Each Open makes its own TCP connection to the same listener: one is used for short
            // data and the other for long data.
            AstdDevTcpClient shortClient = Open(port);
            AstdDevTcpClient longClient = Open(port);
            IAstdDevStreamPair pair = new AstdDevStreamPair();
            pair.ShortDataConnection = shortClient;
            pair.LongDataConnection = longClient;

            byte[] longBlock = new byte[32];
            for (int i = 0; i < longBlock.Length; i++)
            {
                // Byte i is i·3, so the 32 bytes run from 0 to 93 without wrapping.
                longBlock[i] = (byte)(i * 3);
            }

            // The && operators stop at the first exchange that fails.
            bool ok = Exchange("short", pair.ShortDataConnection, new byte[] { 0x01, 0x02, 0x03, 0x04 })
                && Exchange("long", pair.LongDataConnection, longBlock)
                && Exchange("short", pair.ShortDataConnection, new byte[] { 0xA5, 0x5A });

            shortClient.Dispose();
            longClient.Dispose();
            device.Stop();
            // The exit code is 0 only when all three exchanges succeeded.
            return ok ? 0 : 1;
        }

        private static AstdDevTcpClient Open(ushort port)
        {
            AstdDevTcpClient client = new AstdDevTcpClient();
            client.IpAddress = IPAddress.Loopback.ToString();
            client.Port = port;
            client.ReceiveTimeout = 2000;
            client.Connect();
            return client;
        }

        // Writes one block and reads until as many bytes came back; framing is the caller's part.
        private static bool Exchange(string name, IAstdDevStream stream, byte[] block)
        {
            // The stream must also implement IExceptionInfo, because failures are read from its
            // Error property instead of being caught as exceptions.
            IExceptionInfo info = (IExceptionInfo)stream;
            // Padding to five characters lines up the "short" and "long" output lines.
            name = name.PadRight(5);
            Console.WriteLine(name + " sent     " + BitConverter.ToString(block));
            stream.Write(block, 0, (uint)block.Length);
            if (info.Error != null)
            {
                Console.WriteLine(name + " write failed: " + info.Error.Message);
                return false;
            }

            byte[] answer = new byte[block.Length];
            uint received = 0;
            // A single Read may return fewer bytes than asked for, so the loop continues until the
            // whole block has come back.
            while (received < answer.Length)
            {
                // Only the remaining bytes are requested: for a 32-byte block with 20 already
                // received, it asks for 12 at offset 20.
                uint count = stream.Read(answer, received, (uint)answer.Length - received);
                // A count of 0 ends the exchange as a failure, using the stream's error if it has
                // one.
                if (count == 0)
                {
                    Console.WriteLine(name + " read failed: " + (info.Error != null ? info.Error.Message : "connection closed"));
                    return false;
                }
                received += count;
            }
            Console.WriteLine(name + " received " + BitConverter.ToString(answer));
            return true;
        }
    }
}
