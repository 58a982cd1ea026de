/*
 * Runs CppiCommands against a BoardPeer on loopback: it checks that version replies are parsed,
 * that a refused command is reported through OnCommandExcuteFailed, and how many calls the retry
 * helper makes.
 */
using System.Text;
using Obdalio.Business;
using Obdalio.Core;
using Obdalio.Protocols.Cppi;

namespace IXVOTRA.Business.Tests;

public class CppiCommandsTests
{
    [Fact]
    public void TheBoardVersionsAreReadOverItsLink()
    {
        using var board = new BoardPeer(t => new iCppiTelegram(t.Address, t.Code,
            Encoding.ASCII.GetBytes(t.Code == CppiCommands.FirmwareVersionCode ? "IXVOTRA-HPL V1.2.3" : "V2.0")));
        var commands = new CppiCommands(board.Client, 1);

        Assert.True(commands.GetFirmwareVersion(out var fw));
        Assert.True(commands.GetHardwareVersion(out var hw));

        Assert.Equal(("IXVOTRA-HPL", 1, 2), (fw.Category, fw.Major, fw.Minor));
        Assert.Equal((2, 0), (hw.Major, hw.Minor));
    }

    [Fact]
    public void ARefusedCommandIsReported()
    {
        // The reply is built as an error telegram whose two data bytes 0x00 0x05 give the
        // ErrorCode of 5 checked below.
        using var board = new BoardPeer(t => new iCppiTelegram(t.Address, 0x02, t.Code, true, new byte[] { 0x00, 0x05 }));
        var commands = new CppiCommands(board.Client, 1);
        iCppiTelegram? failed = null;
        commands.OnCommandExcuteFailed += (sender, gram) => failed = gram;

        Assert.False(commands.GetFirmwareVersion(out var fw));

        Assert.False(XVersion.IsValid(fw));
        Assert.Equal(5, failed!.ErrorCode);
    }

    [Fact]
    public void ExecuteFuncRetriesUntilItSucceedsOrTheTriesAreUsed()
    {
        int calls = 0;
        // With 3 tries allowed, the second call returns true, so retrying stops there and calls is
        // 2.
        Assert.True(CppiCommands.ExecuteFunc(3, 10, () => ++calls == 2));
        Assert.Equal(2, calls);

        calls = 0;
        // Here the function never succeeds, so all 3 tries are used and the result is false.
        Assert.False(CppiCommands.ExecuteFunc(3, 10, () => ++calls < 0));
        Assert.Equal(3, calls);
    }
}
