/*
 * Exercises NNG sockets on loopback TCP and on one ipc path. Covered are request/reply in both
 * serialisations, publish/subscribe topic filtering, shutdown of a receiving subscriber, error
 * reporting from a failed call, and creation of the ipc folder.
 */
using System.Collections.Concurrent;
using Obdalio.Message.NNG.CommMsg;
using Obdalio.Message.NNG.Protocols;
using Obdalio.Message.NNG.Serialization;

namespace IXVOTRA.Comm.Tests;

public class NngTests
{
    public class Target
    {
        public string Name { get; set; } = "";
        public double Value { get; set; }
        public List<int> Channels { get; set; } = new();
    }

    static string Url() => $"tcp://127.0.0.1:{Loopback.FreePort()}";

    [Theory]
    [InlineData(SerializeType.Json)]
    [InlineData(SerializeType.MsgPack)]
    public void ARequestModelReachesItsHandlerAndTheReplyComesBack(SerializeType format)
    {
        string url = Url();
        var rep = new Rep();
        var req = new Req();
        Target? got = null;
        rep.RegisterMessageHandler("SetTarget", msg =>
        {
            got = msg.GetNngModel<Target>();
            return new NngReplyMsg { Msg = got.Name };
        });
        // A return value of 0 is success for these calls. Receiving is started only after the
        // listener is bound.
        Assert.Equal(0, rep.RepListen(url));
        rep.StartReceive();
        try
        {
            Assert.Equal(0, req.ReqDial(url));
            // A 5 s receive timeout keeps `RepRecv` from blocking the test forever.
            req.SocketSetMS("recv-timeout", 5000);

            Assert.Equal(0, req.ReqSend("SetTarget", new Target { Name = "p1", Value = 1.5, Channels = { 2, 3 } }, format));
            Assert.Equal(0, req.RepRecv(out NngCommMsg reply));

            Assert.Equal(1.5, got!.Value);
            Assert.Equal(new[] { 2, 3 }, got.Channels);
            Assert.Equal("SetTarget", reply.GetMethodName());
            // The reply is Json even when the request was sent as MsgPack.
            Assert.Equal(SerializeType.Json, reply.GetSerializeType());
            var answer = reply.GetNngModel<NngReplyMsg>();
            Assert.True(answer.IsOK);
            Assert.Equal("p1", answer.Msg);

            // A name with no handler still gets a reply, marked failed.
            Assert.Equal(0, req.ReqSend("NoSuchMethod"));
            Assert.Equal(0, req.RepRecv(out reply));
            Assert.False(reply.GetNngModel<NngReplyMsg>().IsOK);
        }
        finally
        {
            rep.StopReceive();
            rep.Close();
            req.Close();
        }
    }

    [Fact]
    public void ASubscriberGetsOnlyItsTopic()
    {
        string url = Url();
        var pub = new Pub();
        var sub = new Sub();
        var topics = new ConcurrentQueue<string>();
        var live = new BlockingCollection<Target>();
        Assert.Equal(0, pub.PubListen(url));
        Assert.Equal(0, sub.SubDial(url));
        Assert.Equal(0, sub.Subscribe("LiveData", m => { topics.Enqueue(m.GetTopic()); live.Add(m.GetNngModel<Target>()); }));
        sub.StartReceive();
        try
        {
            Target? first = null;
            // Publish until the subscription has reached the publisher.
            for (int i = 0; i < 50 && first == null; i++)
            {
                // `LiveDataExtra` starts with the subscribed name, so the topic check after the
                // loop shows it is not taken as a match by prefix.
                pub.PubSend("LiveDataExtra", new Target { Name = "extra" });
                pub.PubSend("System", new Target { Name = "system" });
                pub.PubSend("LiveData", new Target { Name = "live", Value = 2.5 }, SerializeType.MsgPack);
                live.TryTake(out first, 100);
            }
            Assert.Equal(("live", 2.5), (first!.Name, first.Value));
            Assert.All(topics, t => Assert.Equal("LiveData", t));
        }
        finally
        {
            sub.StopReceive();
            sub.Close();
            pub.Close();
        }
    }

    /// <summary>
    /// A subscriber closed while it receives stops its loop instead of retrying the closed socket:
    /// in one of three short windows the process is nearly idle.
    /// </summary>
    [Fact]
    public void ClosingAReceivingSubscriberEndsItsLoop()
    {
        // The subscriber is never dialled; it is closed about 100 ms into its receive loop.
        var sub = new Sub();
        sub.StartReceive();
        Thread.Sleep(100);
        sub.Close();
        var process = System.Diagnostics.Process.GetCurrentProcess();
        double least = double.MaxValue;
        // Taking the least CPU over three 300 ms windows tolerates work from other threads. Under
        // 150 ms of CPU in a window means the loop is no longer spinning.
        for (int i = 0; i < 3; i++)
        {
            process.Refresh();
            var before = process.TotalProcessorTime;
            Thread.Sleep(300);
            process.Refresh();
            least = Math.Min(least, (process.TotalProcessorTime - before).TotalMilliseconds);
        }
        Assert.True(least < 150, $"{least} ms of CPU in 300 ms");
    }

    [Fact]
    public void AFailedNngCallThrowsWithItsReason()
    {
        var req = new Req();
        // No one listens on the free port, so the dial fails and `Check` turns the nonzero result
        // into an exception whose message names the refusal.
        var ex = Assert.Throws<InvalidOperationException>(() => NngFunction.Check(req.ReqDial(Url())));
        Assert.Contains("refused", ex.Message, StringComparison.OrdinalIgnoreCase);
        req.Close();
    }

    [Fact]
    public void AnIpcAddressGetsItsFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "ixvotra-ipc-" + Guid.NewGuid().ToString("N"), "pipe");
        var rep = new Rep();
        var req = new Req();
        // The pipe's folder does not exist before `RepListen`, so the listen succeeding shows that
        // it is created.
        Assert.Equal(0, rep.RepListen($"ipc://{dir}/RepIpcURI"));
        Assert.Equal(0, req.ReqDial($"ipc://{dir}/RepIpcURI"));
        req.Close();
        rep.Close();
        // Removes the random parent folder and everything under it.
        Directory.Delete(Path.GetDirectoryName(dir)!, true);
    }
}
