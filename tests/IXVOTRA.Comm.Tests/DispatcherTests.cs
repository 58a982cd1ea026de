/*
 * Pairs each dispatcher or line protocol with a `Loopback` peer. The peer reads until a
 * completeness predicate holds and then answers with a chosen reply or stays silent. Tests check
 * the bytes on the wire and the status, error code or data parsed from the answer.
 */
using System.Text;
using Obdalio.Comm.Server;
using Obdalio.Protocols.Ascii;
using Obdalio.Protocols.Cppi;

namespace IXVOTRA.Comm.Tests;

public class DispatcherTests
{
    // A whole iCPPI frame: 16 bytes plus the big-endian data length at bytes 8-9.
    static bool WholeTelegram(List<byte> b) => b.Count >= 10 && b.Count >= 16 + (b[8] << 8 | b[9]);

    [Fact]
    public async Task AnICppiTelegramReachesTheBoardAndItsReplyIsParsed()
    {
        // The reply echoes the request's address and carries code 0x0123 with a four-byte block.
        var (client, received) = Loopback.Peer(WholeTelegram,
            req => new iCppiTelegram(new iCppiTelegram(req).Address, 0x0123, new byte[] { 0x42, 0x48, 0x00, 0x00 }).Telegram);

        var reply = new iCppiDispatcher(client).Execute(new iCppiTelegram(3, 0x0123, new byte[] { 1, 2 }), new iCppiPolicy(2000)) as iCppiTelegram;

        var sent = new iCppiTelegram(await received);
        Assert.Equal(iCppiTelegramStatus.OK, sent.Status);
        Assert.Equal((3, 0x0123), (sent.Address, sent.Code));
        Assert.Equal(new byte[] { 1, 2 }, sent.Block);
        Assert.Equal(iCppiTelegramStatus.OK, reply!.Status);
        Assert.Equal(new byte[] { 0x42, 0x48, 0x00, 0x00 }, reply.Block);
        client.Disconnect();
    }

    [Fact]
    public async Task SendFromAnOffsetSendsTheRestOfTheBuffer()
    {
        var (client, received) = Loopback.Peer(b => b.Count >= 3, _ => null);

        // Offset 3 skips the `001` prefix, so only `PRES?` goes out.
        client.Send(Encoding.ASCII.GetBytes("001PRES?"), 3);

        Assert.Equal("PRES?", Encoding.ASCII.GetString(await received));
        client.Disconnect();
    }

    [Theory]
    [InlineData("other code", iCppiTelegramStatus.FunctionCodeMismatched)]
    [InlineData("bad crc", iCppiTelegramStatus.CRCError)]
    [InlineData("c-error", iCppiTelegramStatus.CError)]
    [InlineData("silent", iCppiTelegramStatus.InvalidTelegram)]
    public void AFaultyOrMissingBoardReplyIsReportedInItsStatus(string board, iCppiTelegramStatus expected)
    {
        // In the bad-CRC case, byte 10 (the single data byte 7) is changed to 8 after the telegram
        // has been built. In the c-error case the two-byte block 0x00 0x05 is the error code 5.
        // The silent peer lets the 200 ms policy expire.
        var (client, _) = Loopback.Peer(WholeTelegram, req => board switch
        {
            "other code" => new iCppiTelegram(3, 0x0124, null).Telegram,
            "bad crc" => new iCppiTelegram(3, 0x0123, new byte[] { 7 }).Telegram.Select((b, i) => i == 10 ? (byte)8 : b).ToArray(),
            "c-error" => new iCppiTelegram(3, 0x02, 0x0123, true, new byte[] { 0x00, 0x05 }).Telegram,
            _ => null,
        });

        var reply = (iCppiTelegram)new iCppiDispatcher(client).Execute(new iCppiTelegram(3, 0x0123), new iCppiPolicy(200));

        Assert.Equal(expected, reply.Status);
        // Only the c-error reply carries a nonzero code.
        Assert.Equal(board == "c-error" ? 5 : 0, reply.ErrorCode);
        client.Disconnect();
    }

    [Theory]
    [InlineData("001:F:PRES?:12.345\r", true, "12.345")]
    [InlineData("001:E:PRES?:OVR\r", false, "OVR")]
    [InlineData(null, false, "")]
    public async Task AModuleCommandGetsItsAsciiReply(string? module, bool normal, string data)
    {
        // The peer stops reading at the trailing carriage return.
        var (client, received) = Loopback.Peer(b => b.Count > 0 && b[b.Count - 1] == '\r',
            _ => module == null ? null : Encoding.ASCII.GetBytes(module));

        var reply = (AsciiResponse)new AsciiDispatcher(client).Execute(new AsciiCommand(1, "PRES?"), new AsciiPolicy(300));

        // The command goes out as the three-digit address, a colon, the command and CR.
        Assert.Equal("001:PRES?\r", Encoding.ASCII.GetString(await received));
        // An F reply is normal and yields the text after the command. An E reply is not normal and
        // still yields OVR. Silence gives an abnormal reply with empty data.
        Assert.Equal((normal, data), (reply.IsNormalResponse, reply.Data));
        if (normal) Assert.Equal(1, reply.Address);
        client.Disconnect();
    }

    [Fact]
    public void TheLineProtocolCutsRequestsAtTheirTerminatorAndKeepsTheRest()
    {
        var buffer = new List<byte>(Encoding.ASCII.GetBytes("*IDN?\r\nSYST:ERR?\nMEAS"));
        IRequest[]? dispatched = null;
        var protocol = new AsciiProtocol(r => dispatched = r);

        // `OnReceive` cuts each CRLF- or LF-terminated line out of the buffer from index 0 and
        // records its terminator. The unterminated `MEAS` is left in the buffer for the next
        // receive.
        protocol.Dispatcher(protocol.OnReceive(null!, buffer, 0));

        Assert.Equal(new[] { "*IDN?", "SYST:ERR?" }, dispatched!.Select(r => Encoding.ASCII.GetString(r.RcvBuffer)));
        Assert.Equal(new[] { "\r\n", "\n" }, dispatched!.Select(r => ((AsciiRequest)r).EndOfChars));
        Assert.Equal("MEAS", Encoding.ASCII.GetString(buffer.ToArray()));
    }
}
