/*
 * Tests the updater. UpdaterStart reads a version string and a package folder into a list of
 * update items, and ProgramUpdater backs up and copies a program package. CSTLoaderV2 hands a
 * firmware file block by block to a loader played over loopback TCP. NewFolder and Write build
 * throwaway folders under the temp directory, while PlayLoader and Read act as the device side.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using IXVOTRA.Updater;
using Obdalio.Check.CRC;
using Obdalio.Comm.Client;

public class UpdaterTests
{
    static string NewFolder()
    {
        string path = Path.Combine(Path.GetTempPath(), "updater-" + Path.GetRandomFileName());
        Directory.CreateDirectory(path);
        return path;
    }

    static void Write(string root, string file, string text = "x")
    {
        string path = Path.Combine(root, file);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
    }

    [Fact]
    public void VersionAnalysisListsWhatThePackageUpdates()
    {
        string package = NewFolder();
        Directory.CreateDirectory(Path.Combine(package, "program"));
        File.Copy(typeof(UpdateItem).Assembly.Location, Path.Combine(package, "program", "IXVOTRA.exe"));
        Write(package, "controller/H1.0_FCU V2.3.bin");
        Write(package, "controller/H2.0_FCU V9.0.bin");
        Write(package, "modules/CSTV2/CDP V3.5.bin");
        Write(package, "modules/CSTV2/CDP V3.9.bin");
        Write(package, "modules/CSTV2/CDP V4.0.bin");

        // Installed parts are given as key=value pairs separated by semicolons, with one
        // comma-separated entry per module.
        var items = UpdaterStart.Create("DeployRoot=/opt/ixvotra/;HostApp=0.9;Controller=FCU V2.0;ControllerHardware=H1.0;" +
            "ModuleType=PMH,PML;ModuleVersion=CDP V3.7,PMK V1.2;ModuleSN=1,2;IsLiquidControl=False", package).Items;

        // One item for the main program, one for the controller, and one per listed module type.
        Assert.Equal(new[] { "MainProgram", "ControlPanel", "RunningInfo_IPMH", "RunningInfo_IPML" }, items.Select(i => i.Title));
        Assert.True(items[0].IsNeedUpgrade);
        // Newer firmware for the same hardware only; no CST folder for the PMK module.
        Assert.Equal(new[] { true, true, false }, items.Skip(1).Select(i => i.IsNeedUpgrade));
        // The controller's new version puts firmware and hardware on two lines joined by CR LF.
        // V3.9 is offered to the PMH module even though a V4.0 file is also present.
        Assert.Equal("FCU V2.3\r\nH1.0", items[1].NewVersion);
        Assert.Equal("CDP V3.9", items[2].NewVersion);
    }

    [Fact]
    public void WithoutHardwareMatchingOnlyNewerFirmwareIsOffered()
    {
        string package = NewFolder();
        Directory.CreateDirectory(Path.Combine(package, "program"));
        Write(package, "controller/H2.0_FCU V1.0.bin");
        Write(package, "controller/H1.0_FCU V2.0.bin");
        Write(package, "modules/CSTV2/CDP V3.5.bin");
        var config = IXVOTRA.Updater.Config.UpdateConfig.Instance;
        // These are shared singletons, so the finally block restores hardware matching and empties
        // the update items for other tests.
        config.ControllerMatchHardware = config.PressureModuleMatchHardware = false;
        IXVOTRA.Updater.Config.UpgradeFirmwareConfig.Instance.updateItems.Clear();
        try
        {
            var items = UpdaterStart.Create("DeployRoot=/opt/ixvotra/;HostApp=0.9;Controller=FCU V2.0;ControllerHardware=H1.0;" +
                "ModuleType=PMH;ModuleVersion=CDP V3.7;ModuleSN=1;IsLiquidControl=False", package).Items;

            // With matching off, none is offered: H2.0's V1.0 is older than installed, V2.0 equals
            // it, and CDP V3.5 is below V3.7.
            Assert.Equal(new[] { false, false }, items.Where(i => i.Title != "MainProgram").Select(i => i.IsNeedUpgrade));
        }
        finally
        {
            config.ControllerMatchHardware = config.PressureModuleMatchHardware = true;
            IXVOTRA.Updater.Config.UpgradeFirmwareConfig.Instance.updateItems.Clear();
        }
    }

    [Fact]
    public void ProgramUpdaterBacksUpAndCopies()
    {
        // Each resource string is registered under its own key, so the progress texts the updater
        // reports equal the keys and can be compared.
        var app = System.Windows.Application.Current ?? new System.Windows.Application();
        foreach (string key in new[] { "BackingUpSW", "UpgradeMainSW", "UpgradeConfig" })
            app.Resources[key] = key;
        string deploy = NewFolder(), package = NewFolder();
        Write(deploy, "program/current/IXVOTRA.exe", "old");
        Write(package, "program/IXVOTRA.exe", "new");
        Write(package, "program/lib/a.dll", "lib");
        Write(package, "config/settings.json", "{}");
        var texts = new List<string>();
        double last = 0;

        // The progress callback keeps the last fraction, which must reach exactly 1 by the end.
        bool ok = new ProgramUpdater(deploy + Path.DirectorySeparatorChar, package).Execute(texts.Add, (total, current) => last = current / total);

        Assert.True(ok);
        // The old program lands in the first backup folder, the package's program folder in
        // current, and the config folder beside program.
        Assert.Equal("old", File.ReadAllText(Path.Combine(deploy, "program/recover/00001_v1/IXVOTRA.exe")));
        Assert.Equal("new", File.ReadAllText(Path.Combine(deploy, "program/current/IXVOTRA.exe")));
        Assert.True(File.Exists(Path.Combine(deploy, "program/current/lib/a.dll")));
        Assert.True(File.Exists(Path.Combine(deploy, "config/settings.json")));
        Assert.Equal(new[] { "BackingUpSW", "UpgradeMainSW", "UpgradeConfig" }, texts);
        Assert.Equal(1, last);

        // A file where the next backup goes: nothing is backed up, so nothing is copied over.
        Write(deploy, "program/recover/00002_v1", "");
        Write(package, "program/IXVOTRA.exe", "newer");
        Assert.False(new ProgramUpdater(deploy + Path.DirectorySeparatorChar, package).Execute(texts.Add, (total, current) => 0));
        Assert.Equal("new", File.ReadAllText(Path.Combine(deploy, "program/current/IXVOTRA.exe")));
    }

    /// <summary>
    /// Plays the loader on a loopback link: answers every command with the given status, keeps the
    /// blocks at their offsets.
    /// </summary>
    static async Task<byte[]> PlayLoader(TcpListener listener, byte blockStatus)
    {
        using (var peer = await listener.AcceptTcpClientAsync())
        {
            var stream = peer.GetStream();
            var image = new List<byte>();
            while (true)
            {
                byte[] header = Read(stream, 9);
                // Read gives null once the client disconnects, which ends the loop and returns the
                // bytes collected.
                if (header == null) return image.ToArray();
                // Bytes 5 and 6 hold the data length, high byte first. When it is nonzero, length
                // + 2 bytes follow the header.
                int length = header[5] << 8 | header[6];
                byte[] data = length > 0 ? Read(stream, length + 2) : new byte[0];
                byte code = header[4], status = 0;
                if (code == CSTLoaderV2.CodeBlock)
                {
                    // A block's data loses its first four bytes and, through Take, its two
                    // trailing bytes. Only the payload is appended, in arrival order.
                    image.AddRange(data.Skip(4).Take(length - 4));
                    status = blockStatus;
                }
                // The reply swaps header bytes 2 and 3 and echoes the code, then gives a zero
                // length and one status byte. A CRC-16 CCITT-FALSE over those eight bytes follows,
                // high byte first.
                var reply = new List<byte> { 0x55, 0xAA, header[3], header[2], code, 0, 0, status };
                ushort crc = (ushort)CRC16.CCITT_FALSE.CheckSum(reply, 0, reply.Count);
                reply.AddRange(new[] { (byte)(crc >> 8), (byte)crc });
                stream.Write(reply.ToArray(), 0, reply.Count);
            }
        }
    }

    static byte[] Read(Stream stream, int count)
    {
        byte[] buffer = new byte[count];
        for (int done = 0, n; done < count; done += n)
            if ((n = stream.Read(buffer, done, count - done)) == 0) return null;
        return buffer;
    }

    [Theory]
    [InlineData(0, true)]
    [InlineData(1, false)]
    public async Task CSTLoaderV2HandShakesAndDownloads(byte blockStatus, bool expected)
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var peer = PlayLoader(listener, blockStatus);
        var link = new XTcpClient(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
        Assert.True(link.Connect());
        string file = Path.Combine(NewFolder(), "fw.bin");
        byte[] firmware = Enumerable.Range(0, 2500).Select(i => (byte)i).ToArray();
        File.WriteAllBytes(file, firmware);
        var loader = new CSTLoaderV2(link);

        Assert.True(loader.HandShake_HardReset(1000));
        Assert.Equal(expected, loader.DownloadFirmware(file, (total, current) => current));

        link.Disconnect();
        // Awaiting the peer after Disconnect lets PlayLoader reach the end of the stream and
        // return its image.
        byte[] received = await peer;
        listener.Stop();
        // With status 0 the peer holds the whole 2500-byte file. With status 1 the loader is
        // expected to stop after the first block, so exactly BlockSize bytes arrived.
        if (expected) Assert.Equal(firmware, received);
        else Assert.Equal(CSTLoaderV2.BlockSize, received.Length);
    }
}
