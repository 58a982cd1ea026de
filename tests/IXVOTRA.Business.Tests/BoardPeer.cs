using System.Net;
using System.Net.Sockets;
using System.Text;
using Obdalio.Comm.Client;
using Obdalio.Protocols.Cppi;

namespace IXVOTRA.Business.Tests;

/// <summary>
/// The control board at the other end of an XTcpClient: answers each iCPPI telegram with the telegram
/// <c>answer</c> gives (null: stays silent).
/// </summary>
internal sealed class BoardPeer : IDisposable
{
    private readonly TcpListener _Listener = new TcpListener(IPAddress.Loopback, 0);
    public XTcpClient Client { get; }

    public BoardPeer(Func<iCppiTelegram, iCppiTelegram?> answer)
    {
        _Listener.Start();
        Task.Factory.StartNew(() =>
        {
            using var peer = _Listener.AcceptTcpClient();
            var stream = peer.GetStream();
            var got = new List<byte>();
            var buf = new byte[512];
            int n;
            while ((n = stream.Read(buf, 0, buf.Length)) > 0)
            {
                got.AddRange(buf.Take(n));
                // A whole frame: 16 bytes plus the big-endian data length at bytes 8-9.
                while (got.Count >= 10 && got.Count >= 16 + (got[8] << 8 | got[9]))
                {
                    int size = 16 + (got[8] << 8 | got[9]);
                    var reply = answer(new iCppiTelegram(got.Take(size).ToArray()));
                    got.RemoveRange(0, size);
                    if (reply != null) stream.Write(reply.Telegram, 0, reply.Telegram.Length);
                }
            }
        }, TaskCreationOptions.LongRunning);
        Client = new XTcpClient(IPAddress.Loopback, ((IPEndPoint)_Listener.LocalEndpoint).Port);
        Assert.True(Client.Connect());
    }

    /// <summary>
    /// A pressure module behind the board's proxy code: each ASCII command ("R:OVER::") in a telegram's
    /// block (after the module address) gets "{addr}:F:{MNEMONIC}:{data}\0", data from <c>replies</c>
    /// and "OK" for any other command (null data: an error reply, status E); <c>received</c> logs the commands.
    /// </summary>
    public static BoardPeer Module(Dictionary<string, string?> replies, List<string> received) => new BoardPeer(t =>
    {
        string cmd = Encoding.ASCII.GetString(t.Block, 1, t.Length - 1).TrimStart(':');
        lock (received) received.Add(cmd);
        string? data = replies.TryGetValue(cmd, out var d) ? d : "OK";
        return new iCppiTelegram(t.Address, t.Code, Encoding.ASCII.GetBytes($"{t.Block[0]:d3}:{(data == null ? 'E' : 'F')}:{cmd.Split(':')[1]}:{data}\0"));
    });

    public void Dispose()
    {
        Client.Disconnect();
        _Listener.Stop();
    }
}
