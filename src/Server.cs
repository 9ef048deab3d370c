using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace WifiLocator
{
    /// <summary>
    /// Listens for the phones on ip:port. Each line a phone sends is one report for
    /// Client.parseMessage; the phone is known by its remote IP address.
    /// </summary>
    public class Server
    {
        private static readonly string[] colors = { "Red", "Blue", "Green", "Orange", "Purple", "Brown", "Magenta", "Teal" };

        private TcpListener listener;
        private readonly List<TcpClient> connections = new List<TcpClient>();

        public IPAddress ip { get; set; }
        public int port { get; set; }
        public List<Client> Clients { get; } = new List<Client>();

        /// <summary>
        /// The listening loop: serves each connection on a thread of its own until Stop is called.
        /// </summary>
        public void Run()
        {
            try
            {
                listener = new TcpListener(ip, port);
                listener.Start();
                Console.WriteLine("Server běží na {0}:{1}", ip, port);
                while (true)
                {
                    TcpClient connection = listener.AcceptTcpClient();
                    lock (connections) connections.Add(connection);
                    Thread thread = new Thread(() => serve(connection));
                    thread.IsBackground = true;
                    thread.Start();
                }
            }
            catch (Exception e) when (e is SocketException || e is InvalidOperationException)
            {
                // Stop ends AcceptTcpClient this way, or the next one with InvalidOperationException
                // when it comes between two connections; a port that can't be taken ends up here too.
                Console.WriteLine("Server ukončen: " + e.Message);
            }
        }

        /// <summary>
        /// Makes Run return, frees the port and ends the phones' open connections.
        /// </summary>
        public void Stop()
        {
            if (listener != null) listener.Stop();
            lock (connections)
            {
                foreach (TcpClient connection in connections) connection.Client.Shutdown(SocketShutdown.Both);
            }
        }

        private void serve(TcpClient connection)
        {
            string address = ((IPEndPoint)connection.Client.RemoteEndPoint).Address.ToString();
            try
            {
                using (StreamReader reader = new StreamReader(connection.GetStream()))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        try
                        {
                            getClient(address).parseMessage(line);
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine("Chybná zpráva od {0}: {1}", address, e.Message);
                        }
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is InvalidOperationException)
            {
                Console.WriteLine("Spojení s {0} přerušeno: {1}", address, e.Message);
            }
            lock (connections) connections.Remove(connection);
            connection.Close();
        }

        /// <summary>
        /// Returns the client with this name, and adds one on the address's first report.
        /// </summary>
        private Client getClient(string address)
        {
            lock (Clients)
            {
                foreach (Client client in Clients)
                {
                    if (client.Name == address) return client;
                }
                Client newClient = new Client(Clients.Count + 1, address, colors[Clients.Count % colors.Length], 0, 0);
                Clients.Add(newClient);
                return newClient;
            }
        }
    }
}
