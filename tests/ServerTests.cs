/*
 * Drives the Server end to end over loopback TCP. Each test runs Server.Run on its own thread,
 * connects fake phones with TcpClient, writes text lines and polls the Clients list until the
 * expected state appears. All helpers poll about 100 times at 50 ms, so a stuck server fails after
 * roughly five seconds instead of hanging.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using WifiLocator;
using Xunit;

namespace WifiLocator.Tests
{
    public class ServerTests
    {
        [Fact]
        public void phonesReportToServer()
        {
            int port = freePort();
            Server server = new Server();
            server.ip = IPAddress.Loopback;
            server.port = port;
            Thread thread = new Thread(server.Run);
            thread.Start();

            using (TcpClient phone = connect(port))
            {
                StreamWriter writer = new StreamWriter(phone.GetStream()) { AutoFlush = true };
                // A malformed strength must not end the connection, since the later lines still
                // have to arrive.
                writer.WriteLine("Net(1,-x,aa:bb,4)");
                writer.WriteLine("Net(1,-70,aa:bb,4)");
                writer.WriteLine("Net(1,-60,aa:bb,4);Other(1,-80,cc:dd,4)");
                // Waiting inside the using block keeps the phone connected, so the asserts below
                // show the data outlives the disconnect.
                waitFor(() => server.Clients.Count == 1 && server.Clients[0].signals.Count == 2);
            }
            Assert.Equal("127.0.0.1", server.Clients[0].Name);
            // Only the last line counts: its two entries replace the earlier signal, and -60 and
            // -80 are read back as 60 and 80.
            Assert.Equal(new[] { 60, 80 }, server.Clients[0].signals.Select(s => s.Strenght));

            using (TcpClient phone = connect(port))
            {
                StreamWriter writer = new StreamWriter(phone.GetStream()) { AutoFlush = true };
                writer.WriteLine("Net(1,-50,aa:bb,4)");
                waitFor(() => server.Clients[0].signals.Count == 1);
            }
            // A new connection from the same address updates the existing entry instead of adding
            // another.
            Assert.Single(server.Clients);

            using (TcpClient phone = connect(port))
            {
                StreamWriter writer = new StreamWriter(phone.GetStream()) { AutoFlush = true };
                writer.WriteLine("Net(1,-40,aa:bb,4)");
                waitFor(() => server.Clients[0].signals[0].Strenght == 40);
                server.Stop();
                // Read returns 0 once Stop has closed this connection; the timeout turns a hang
                // into an exception.
                phone.ReceiveTimeout = 5000;
                Assert.Equal(0, phone.GetStream().Read(new byte[1], 0, 1));
            }
            Assert.True(thread.Join(5000));
            // Binding the same port again shows Stop released the listener.
            TcpListener again = new TcpListener(IPAddress.Loopback, port);
            again.Start();
            again.Stop();
        }

        [Fact]
        public void stopWhileAPhoneConnectsEndsTheServerCleanly()
        {
            // A crash here takes the whole test run down with an unhandled exception.
            for (int i = 0; i < 100; i++)
            {
                Server server = new Server();
                server.ip = IPAddress.Loopback;
                server.port = freePort();
                Thread thread = new Thread(server.Run);
                thread.Start();
                using (TcpClient phone = connect(server.port))
                {
                    // Stopping right after a connect races the accept, and 100 rounds make that
                    // race likely.
                    server.Stop();
                    Assert.True(thread.Join(5000));
                }
            }
        }

        private static int freePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private static TcpClient connect(int port)
        {
            // When the filter turns false on the hundredth failure, the SocketException
            // propagates.
            for (int i = 0; ; i++)
            {
                try
                {
                    return new TcpClient("127.0.0.1", port);
                }
                catch (SocketException) when (i < 100)
                {
                    Thread.Sleep(50);
                }
            }
        }

        private static void waitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++) Thread.Sleep(50);
            // Checking once more makes a timeout fail the test instead of passing silently.
            Assert.True(condition());
        }
    }
}
