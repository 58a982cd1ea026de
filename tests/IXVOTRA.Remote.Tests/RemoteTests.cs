using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.Communication.Bluetooth;
using IXVOTRA.NngClient;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.Remote.Instruction;
using IXVOTRA.Remote.Instruction.PACE6000;
using IXVOTRA.Remote.Instruction.Scpi;
using Obdalio.Comm.Server;
using Obdalio.Message.NNG.Protocols;

namespace IXVOTRA.Remote.Tests;

/// <summary>
/// The command sets as the remote host joins them (instruction → protocol → SCPI processor → handler →
/// reply on the link). The controller's live data comes from a publisher standing in for the service.
/// </summary>
public class RemoteTests
{
    static readonly NngLiveData Live = new NngLiveData { Value = 12.5, ValueText = " 12.50 ", Decimals = 2, UnitCommunicationText = "kPa" };

    static RemoteTests()
    {
        ConfigDefine.ReqTcpURI = Url();
        ConfigDefine.ModuleSubTcpURI = Url();
        ConfigDefine.SystemSubTcpURI = ConfigDefine.ScSubTcpURI = Url();
        var pub = new Pub();
        Assert.Equal(0, pub.PubListen(ConfigDefine.ModuleSubTcpURI));
        ClientManager.InitializeAsync();
        var end = DateTime.Now.AddSeconds(10);
        while (ControllerAPI.GetNngLiveData()?.ValueText != Live.ValueText && DateTime.Now < end)
        {
            pub.PubSend(Topic.LiveData.ToString(), Live);
            Thread.Sleep(100);
        }
    }

    static string Url()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return $"tcp://127.0.0.1:{port}";
    }

    static string Ask(IInstruction instruction, string line)
    {
        var replies = new BlockingCollection<string>();
        var link = new XBleClient(string.Empty, (buffer, offset, length) => replies.Add(Encoding.UTF8.GetString(buffer, offset, length)));
        IProtocol protocol = instruction.CreateProtocol();
        protocol.Dispatcher(protocol.OnReceive(link, Encoding.ASCII.GetBytes(line + "\n").ToList(), 0));
        return replies.TryTake(out var reply, 10000) ? reply.TrimEnd() : null;
    }

    /// <summary>
    /// A header of a registered group (PRESsure?) and one registered from a handler's doc comment
    /// (MEMory:FILE:EXIST?) reach their handlers.
    /// </summary>
    [Fact]
    public void ScpiDispatchesRegisteredHeadersToTheirHandlers()
    {
        var scpi = new ScpiInstruction();
        scpi.Initialize("SCPI");
        try
        {
            Assert.Equal("12.50,kPa", Ask(scpi, "PRES?"));
            Assert.Equal("1", Ask(scpi, $"MEM:FILE:EXIST? {typeof(RemoteTests).Assembly.Location}"));
        }
        finally
        {
            scpi.Uninitialize();
        }
    }

    /// <summary>
    /// The PACE script is loaded, registers its commands and answers in the PACE form (short header
    /// nodes, then the value).
    /// </summary>
    [Fact]
    public void PaceScriptAnswersItsCommand()
    {
        var pace = new PaceSCPIInstruction();
        pace.Initialize("PACE6000");
        try
        {
            Assert.Equal(":SENS:PRES 12.50", Ask(pace, ":SENSe:PRESsure?"));
        }
        finally
        {
            pace.Uninitialize();
        }
    }
}
