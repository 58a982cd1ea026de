using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Controller;
using Obdalio.Message.NNG.Protocols;

namespace IXVOTRA.Client.Tests;

public class ClientTests
{
    static string Root()
    {
        var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "IXVOTRA.sln"))) dir = dir.Parent!;
        return dir.FullName;
    }

    static HashSet<string> Names(string folder, string pattern) => new(
        Directory.GetFiles(Path.Combine(Root(), folder, "src"), "*.cs", SearchOption.AllDirectories)
            .SelectMany(f => Regex.Matches(File.ReadAllText(f), pattern).Cast<Match>().Select(m => m.Groups[1].Value)));

    /// <summary>
    /// Both sides match a request by MethodName.ToString(): every name the client (022) sends must
    /// be registered by the service (017), which is read from source.
    /// </summary>
    [Fact]
    public void EveryRequestTheClientSendsHasAServiceHandler()
    {
        var sent = Names("022_IXVOTRANngClient", @"MethodName\.\s*(\w+)");
        var handled = Names("017_IXVOTRABLLNngService", @"RegisterMessageHandler\(\s*(?:[\w.]*\.)?MethodName\.(\w+)");
        Assert.True(sent.Count > 300 && handled.Count > 300);
        Assert.Empty(sent.Except(handled).OrderBy(n => n));
    }

    static string Url()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return $"tcp://127.0.0.1:{port}";
    }

    static T WaitFor<T>(Func<T> read, Func<T, bool> done)
    {
        var end = DateTime.Now.AddSeconds(10);
        T value = read();
        while (!done(value) && DateTime.Now < end) { Thread.Sleep(100); value = read(); }
        return value;
    }

    /// <summary>
    /// The start-up self test polls its progress until it reaches 100, and the main view follows
    /// live data: both through ClientManager's clients, against a reply socket and a publisher.
    /// </summary>
    [Fact]
    public void ClientReachesTheServiceAndFollowsLiveData()
    {
        ConfigDefine.ReqTcpURI = Url();
        ConfigDefine.ModuleSubTcpURI = Url();
        ConfigDefine.SystemSubTcpURI = ConfigDefine.ScSubTcpURI = Url();
        var rep = new Rep();
        rep.RegisterMessageHandler(MethodName.GetPowerOnSeflTestProgress.ToString(), _ => new NngIntgerModel(100));
        var pub = new Pub();
        Assert.Equal(0, rep.RepListen(ConfigDefine.ReqTcpURI));
        Assert.Equal(0, pub.PubListen(ConfigDefine.ModuleSubTcpURI));
        rep.StartReceive();
        try
        {
            ClientManager.InitializeAsync();

            Assert.Equal(100, WaitFor(SystemAPI.GetPowerOnSeflTestProgress, p => p == 100));
            var live = WaitFor(() =>
            {
                pub.PubSend(Topic.LiveData.ToString(), new NngLiveData { Value = 12.5, UnitText = "kPa", RateUnitText = "/s" });
                return ControllerAPI.GetLiveData();
            }, d => d != null);
            Assert.Equal(12.5, live?.Value);
        }
        finally
        {
            rep.StopReceive();
            rep.Close();
            pub.Close();
        }
    }
}
