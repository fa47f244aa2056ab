// Stand-in for the licence server that GraphicLoader talks to. It always refuses: it holds no
// private key, so it can't take part in the key exchange, and it answers REFUSED to every message
// it receives. It listens on loopback port 32643, the port GraphicLoader connects to.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace BelroVio.Stubs
{
    public class LicenceServer
    {
        public const int Port = 32643;
        private TcpListener listener;

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            new Thread(AcceptClients) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        private void AcceptClients()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Refuse(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // Stop closes the listener, which ends the wait for clients.
            }
        }

        private static void Refuse(TcpClient client)
        {
            byte[] refused = Encoding.UTF8.GetBytes("REFUSED");
            byte[] buffer = new byte[4096];
            using (client)
            {
                NetworkStream stream = client.GetStream();
                try
                {
                    while (stream.Read(buffer, 0, buffer.Length) > 0)
                    {
                        stream.Write(refused, 0, refused.Length);
                    }
                }
                catch (IOException)
                {
                    // The client went away.
                }
            }
        }

        public static void Main()
        {
            LicenceServer server = new LicenceServer();
            server.Start();
            Console.WriteLine("Licence server stand-in on 127.0.0.1:" + Port + ", refusing everything. Press Enter to stop.");
            Console.ReadLine();
            server.Stop();
        }
    }
}
