// Stand-in for the LED panel device: serves the panel's HTTP API on http://127.0.0.1:<port>/
// (state in memory, see PanelApi.cs) and answers discovery on UDP port 40100.
//
// Usage: mono SELVEVIK.Panel.exe <port> [name] [role] [mac] [firmware]
//   port      TCP port of the HTTP API on 127.0.0.1
//   name      panel name (default "Panel <port>")
//   role      Master, Slave or Standalone (default Master)
//   mac       MAC address, e.g. 02-00-00-00-00-01 (default 02-00-00-00-<port as two bytes>)
//   firmware  firmware version reported at start (default 2.3.41)
// Prints "listening on 127.0.0.1:<port>" once it serves, then runs until it is killed.
namespace SELVEVIK.Panel
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    public static class Program
    {
        public const int DiscoveryPort = 40100;

        public static void Main(string[] args)
        {
            if (args.Length < 1 || !ushort.TryParse(args[0], out var port))
            {
                Console.Error.WriteLine("usage: SELVEVIK.Panel.exe <port> [name] [role] [mac] [firmware] [password]");
                Environment.ExitCode = 2;
                return;
            }

            var panel = new PanelApi(
                args.Length > 1 ? args[1] : "Panel " + port,
                args.Length > 2 ? args[2] : "Master",
                args.Length > 3 ? ParseMac(args[3]) : new byte[] { 2, 0, 0, 0, (byte)(port >> 8), (byte)port },
                args.Length > 4 ? args[4] : "2.3.41",
                args.Length > 5 ? args[5] : PanelApi.DefaultPassword);

            var discovery = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            discovery.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            discovery.Bind(new IPEndPoint(IPAddress.Any, DiscoveryPort));
            new Thread(() => AnswerDiscovery(discovery, panel)) { IsBackground = true }.Start();

            ThreadPool.SetMinThreads(32, 32);
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Console.WriteLine($"listening on 127.0.0.1:{port}");

            while (true)
            {
                var context = listener.GetContext();
                Task.Run(() => Serve(panel, context));
            }
        }

        private static void Serve(PanelApi panel, HttpListenerContext context)
        {
            Reply reply;
            try
            {
                reply = panel.Handle(context.Request);
            }
            catch (Exception e)
            {
                reply = Reply.Json(500, new { error = e.Message });
            }

            try
            {
                var response = context.Response;
                response.StatusCode = reply.Status;
                response.ContentType = reply.Type;
                response.ContentLength64 = reply.Body?.Length ?? 0;
                if (reply.Body != null)
                {
                    response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                }

                response.Close();
            }
            catch (Exception)
            {
                // the client has gone (e.g. a cancelled upload)
            }

            reply.After?.Invoke();
        }

        private static void AnswerDiscovery(Socket socket, PanelApi panel)
        {
            var buffer = new byte[1024];
            while (true)
            {
                EndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                var length = socket.ReceiveFrom(buffer, ref sender);
                if (Encoding.UTF8.GetString(buffer, 0, length).Trim() == "SELVEVIK DISCOVER")
                {
                    socket.SendTo(panel.DiscoveryAnswer(), sender);
                }
            }
        }

        private static byte[] ParseMac(string text)
        {
            var hex = text.Replace(":", string.Empty).Replace("-", string.Empty);
            return Enumerable.Range(0, 6).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }
    }
}
