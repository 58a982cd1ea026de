using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.BoardSimulator;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.ConfigCenter;

namespace IXVOTRA.Controller.Tests;

public class BoardLinkTests
{
    [Fact]
    public void TheBoardLinkSettingLeadsToTheBoardAndItsVersions()
    {
        using var server = new BoardServer(new BoardSimulator.BoardSimulator(false), 0);
        ConfigDefine.ConfigPath_Current_Mfr = Path.Combine(Path.GetTempPath(), "ixv-mfr-" + Guid.NewGuid());
        var file = ConfigManager.GetFilePath(ConfigFileName.SystemBoard, ConfigDefine.ConfigPath_Current_Mfr);
        Directory.CreateDirectory(Path.GetDirectoryName(file)!);
        File.WriteAllText(file, $"{{\"{ControlBoard.BoardLinkSettingKey}\": \"tcp://127.0.0.1:{server.Port}\"}}");

        Assert.True(ControlBoard.GetVersions(out var firmware, out var hardware, out var crc, out var buildTime));
        Assert.Equal("IXVOTRA-HP", firmware.Category);
        Assert.True(Obdalio.Core.XVersion.IsValid(hardware));
        Assert.Equal(("5A3C91E7", "20250101T120000"), (crc, buildTime));
        Assert.True(ControlBoard.CheckConnection(out _, out var serialNumber));
        Assert.Equal("SIM0001", serialNumber);
    }
}
