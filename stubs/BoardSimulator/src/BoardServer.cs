// Stand-in for the control board's link (part of the board simulator, see BoardSimulator.cs): a TCP listener on
// loopback that hands each iCPPI telegram it receives to the board and writes back the reply, and a 100 ms tick.
// Disposing it drops every connection; while IsLinkLost is set the requests go unanswered, as over a pulled
// serial cable.
using System.Net;
using System.Net.Sockets;
using Obdalio.Protocols.Cppi;

namespace IXVOTRA.BoardSimulator
{
    public sealed class BoardServer : IDisposable
    {
        const int TickMilliseconds = 100;
        readonly TcpListener _Listener;
        readonly System.Threading.Timer _Ticker;
        readonly List<TcpClient> _Clients = new List<TcpClient>();
        volatile bool _Stopped;

        public BoardServer(BoardSimulator board, int port)
        {
            Board = board;
            _Listener = new TcpListener(IPAddress.Loopback, port);
            _Listener.Start();
            _Ticker = new System.Threading.Timer(_ => Board.Tick(TickMilliseconds / 1000.0), null, TickMilliseconds, TickMilliseconds);
            new Thread(Accept) { IsBackground = true }.Start();
        }

        /// <summary>The board behind the link; it can be swapped for another (gas/liquid) while connected.</summary>
        public BoardSimulator Board { get; set; }

        public bool IsLinkLost { get; set; }

        public int Port => ((IPEndPoint)_Listener.LocalEndpoint).Port;

        void Accept()
        {
            while (!_Stopped)
            {
                TcpClient client;
                try { client = _Listener.AcceptTcpClient(); }
                catch (SocketException) { return; }
                catch (ObjectDisposedException) { return; }
                lock (_Clients) _Clients.Add(client);
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        void Serve(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                var received = new List<byte>();
                var buffer = new byte[1024];
                try
                {
                    int n;
                    while (!_Stopped && (n = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        received.AddRange(buffer.Take(n));
                        var telegrams = iCppiTelegram.Parse(received.ToArray(), 0, received.Count, out int next);
                        if (telegrams == null)
                            continue;
                        received.RemoveRange(0, next);
                        foreach (var request in telegrams)
                        {
                            var reply = IsLinkLost ? null : Board.Handle(request);
                            if (reply != null)
                                stream.Write(reply.Telegram, 0, reply.Telegram.Length);
                        }
                    }
                }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
            }
        }

        public void Dispose()
        {
            _Stopped = true;
            _Ticker.Dispose();
            _Listener.Stop();
            lock (_Clients)
                _Clients.ForEach(c => c.Close());
        }
    }
}
