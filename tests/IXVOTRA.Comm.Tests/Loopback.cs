using System.Net;
using System.Net.Sockets;
using Obdalio.Comm.Client;

namespace IXVOTRA.Comm.Tests;

internal static class Loopback
{
    public static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    /// <summary>
    /// A device on the other end of an XTcpClient: it takes bytes until <paramref name="complete"/> holds, then
    /// answers with <paramref name="reply"/> (null: stays silent). The task gives what it received.
    /// </summary>
    public static (XTcpClient client, Task<byte[]> received) Peer(Func<List<byte>, bool> complete, Func<byte[], byte[]?> reply)
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var received = Task.Factory.StartNew(() =>
        {
            using var peer = listener.AcceptTcpClient();
            listener.Stop();
            var stream = peer.GetStream();
            var got = new List<byte>();
            var buf = new byte[256];
            int n;
            while (!complete(got) && (n = stream.Read(buf, 0, buf.Length)) > 0) got.AddRange(buf.Take(n));
            byte[]? answer = reply(got.ToArray());
            if (answer != null) stream.Write(answer, 0, answer.Length);
            Thread.Sleep(300);
            return got.ToArray();
        }, TaskCreationOptions.LongRunning);
        var client = new XTcpClient(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
        Assert.True(client.Connect());
        return (client, received);
    }
}
