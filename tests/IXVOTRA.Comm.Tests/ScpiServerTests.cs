/*
 * Feeds SCPI text from a real TCP client through an `XTcpServer` with `AsciiProtocol` into an SCPI
 * engine. The engine holds six commands over two string fields. Each test runs on a new instance,
 * so the fields, the error queue and the server start fresh. `Ask` writes one LF-terminated line
 * and reads one reply line.
 */
using System.Net;
using System.Net.Sockets;
using Obdalio.Comm.Server;
using Obdalio.Protocols.Scpi;

namespace IXVOTRA.Comm.Tests;

/// <summary>
/// Remote control as the instruction sets join it: 007's TCP server and line protocol feed 002's SCPI engine.
/// </summary>
public class ScpiServerTests : IDisposable
{
    readonly SCPI _scpi = new SCPI();
    readonly XTcpServer _server;
    readonly TcpClient _client = new TcpClient { ReceiveTimeout = 5000 };
    readonly StreamReader _reader;
    readonly StreamWriter _writer;
    string _target = "0", _name = "";

    public ScpiServerTests()
    {
        // Values above 100 return `DataOutOfRange` and leave `_target` unchanged; 500 later
        // produces error -222 while `PRES?` still answers 0.
        _scpi.Commands.AddCommand("SOURce:PRESsure <value>", r =>
            double.Parse(r.ParameterInfo.Params[0]) > 100 ? new CommandResponse(ExecutionError.DataOutOfRange) : Set(out _target, r));
        _scpi.Commands.AddCommand("SOURce:PRESsure?", r => new CommandResponse(_target));
        _scpi.Commands.AddCommand("SOURce:UNIT?", r => new CommandResponse("KPA"));
        _scpi.Commands.AddCommand("SYSTem:NAME <text>", r => Set(out _name, r));
        _scpi.Commands.AddCommand("SYSTem:NAME?", r => new CommandResponse(_name));
        _scpi.Commands.AddCommand("SYSTem:ERRor?", r => new CommandResponse(_scpi.ErrorMgr.PopErrorStack()));
        _scpi.Initialize();
        int port = Loopback.FreePort();
        _server = new XTcpServer(new AsciiProtocol(requests => _scpi.WriteToRequestQueue(requests)), IPAddress.Loopback, port);
        _server.Start();
        _client.Connect(IPAddress.Loopback, port);
        _reader = new StreamReader(_client.GetStream());
        _writer = new StreamWriter(_client.GetStream()) { AutoFlush = true, NewLine = "\n" };
    }

    /// <summary>
    /// Stores the first parameter as raw text.
    /// </summary>
    static CommandResponse Set(out string field, CommandRequest r)
    {
        field = r.ParameterInfo.Params[0];
        return CommandResponse.Success;
    }

    /// <summary>
    /// The read waits up to the client's 5 s receive timeout.
    /// </summary>
    string Ask(string line)
    {
        _writer.WriteLine(line);
        return _reader.ReadLine();
    }

    [Fact]
    public void ACompoundLineRunsEachCommandAndAnswersOnOneLine()
    {
        // Short and long forms, a root reset by ':', and UNIT? continuing from SOURce.
        Assert.Equal("12.5;KPA", Ask("SOUR:PRES 12.5;:SOURCE:PRESSURE?;UNIT?"));
        // ';' inside quotes belongs to the parameter.
        Assert.Equal("a;b", Ask("SYST:NAME \"a;b\";NAME?"));
    }

    [Fact]
    public void UnknownHeadersAndFailedCommandsLandInTheErrorQueue()
    {
        // Neither failing command sends a reply line, so their errors are read through
        // `SYST:ERR?`, one per query.
        _writer.WriteLine("SOUR:BOGUS?");
        Assert.StartsWith("-110,\"Command header error;SOUR:BOGUS?", Ask("SYST:ERR?"));
        _writer.WriteLine("SOUR:PRES 500");
        Assert.StartsWith("-222,", Ask("SYST:ERR?"));
        Assert.Equal("0", Ask("SOUR:PRES?"));
        // Both queued errors have been popped, so the queue is empty.
        Assert.Equal("0,\"No error\"", Ask("SYST:ERR?"));
    }

    [Fact]
    public void AServerOnATakenPortFailsToStart()
    {
        // Binding the fixture's own port again throws a `SocketException` from `Start`.
        Assert.ThrowsAny<SocketException>(new XTcpServer(new AsciiProtocol(_ => { }), IPAddress.Loopback, _server.LocalPort).Start);
    }

    public void Dispose()
    {
        _server.Stop();   // with the client still connected
        _client.Close();
        // Called after the server has stopped, so no requests arrive during shutdown.
        _scpi.Unitialize();
    }
}
