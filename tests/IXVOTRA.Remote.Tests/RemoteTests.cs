using System.Collections.Concurrent;
using System.Text;
using IXVOTRA.Communication.Bluetooth;
using IXVOTRA.NngClient;
using IXVOTRA.NngClient.API;
using IXVOTRA.Remote.Instruction;
using IXVOTRA.Remote.Instruction.PACE6000;
using IXVOTRA.Remote.Instruction.Scpi;
using Obdalio.Comm.Server;
using IXVOTRA.Service.Tests;

namespace IXVOTRA.Remote.Tests;

/// <summary>
/// The command sets as the remote host joins them (client → instruction → protocol → SCPI processor → handler →
/// reply on the link), against the service in-process on the board simulator.
/// </summary>
[Collection("Service")]
public class RemoteTests
{
    static readonly Lazy<bool> s_Client = new Lazy<bool>(() =>
    {
        ClientManager.InitializeAsync();
        return ServiceFixture.Until(() => ControllerAPI.GetNngLiveData() != null && SystemAPI.GetDateTime() != null);
    });

    public RemoteTests(ServiceFixture fixture) => Assert.True(s_Client.Value);

    static string Ask(IInstruction instruction, string line)
    {
        var replies = new BlockingCollection<string>();
        var link = new XBleClient(string.Empty, (buffer, offset, length) => replies.Add(Encoding.UTF8.GetString(buffer, offset, length)));
        IProtocol protocol = instruction.CreateProtocol();
        protocol.Dispatcher(protocol.OnReceive(link, Encoding.ASCII.GetBytes(line + "\n").ToList(), 0));
        return replies.TryTake(out var reply, 10000) ? reply.TrimEnd() : null;
    }

    /// <summary>
    /// Headers of the registered groups reach their handlers and, through the client, the controller: a
    /// setpoint is set and read back, the pressure read; SYSTem:DATE? reads the clock the service publishes;
    /// MEMory:FILE:EXIST? is registered from a handler's doc comment.
    /// </summary>
    [Fact]
    public void ScpiDispatchesRegisteredHeadersToTheirHandlers()
    {
        var scpi = new ScpiInstruction();
        scpi.Initialize("SCPI");
        try
        {
            Assert.Equal("PRES:TARG:ECHO,OK,", Ask(scpi, "PRES:TARG:ECHO 150"));
            Assert.Equal("150,kPa", Ask(scpi, "PRES:TARG?"));
            Assert.Matches(@"^-?\d+\.\d\d,kPa$", Ask(scpi, "PRES?"));
            var today = DateTime.Now;
            Assert.Equal($"{today.Year},{today.Month},{today.Day}", Ask(scpi, "SYST:DATE?"));
            Assert.Equal("1", Ask(scpi, $"MEM:FILE:EXIST? {typeof(RemoteTests).Assembly.Location}"));
            // A height correction in feet keeps its gravity in ft/s².
            Assert.Equal("PRES:CONT:HEIG:CORR:ECHO,OK,", Ask(scpi, "PRES:CONT:HEIG:CORR:ECHO 0,0,0,62.4,32.174,20"));
            Assert.Equal("32.174", Ask(scpi, "PRES:CONT:HEIG:CORR?").Split(',')[4]);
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
            Assert.Matches(@"^:SENS:PRES -?\d+\.\d\d$", Ask(pace, ":SENSe:PRESsure?"));
        }
        finally
        {
            pace.Uninitialize();
        }
    }
}
