/*
 * Writes a pressure module's firmware: UpgradeFirmware opens COM3, power-cycles the module,
 * switches the controller to forwarding, and gives a ForwardClient to the subclass's Download.
 * ForwardClient turns each Send into one forwarded write and buffers the reply, so a read only
 * sees bytes that an earlier Send brought back. The CST and Lierda subclasses share DownloadBlocks
 * and differ only in block size, while the V2 subclass runs CSTLoaderV2 over the same link. Close
 * leaves forwarding mode when it was entered and then disconnects the port, whether the download
 * succeeded, failed or threw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using Obdalio.Comm.Client;

namespace IXVOTRA.Updater
{
    /// <summary>
    /// Writes a pressure module's firmware through the controller (board link COM3): the module is
    /// power-cycled so that it starts in its loader, the controller forwards to it, and the loader
    /// of the module's kind runs over that forwarding.
    /// </summary>
    public abstract class ModuleUpgrader : IUpgrader
    {
        const int ForwardBaudRate = 115200;

        public XSerialClient Client { get; } = new XSerialClient("COM3", 115200, Parity.None, 8, StopBits.One);

        protected ControllerCommands Commands { get; }

        private bool _Forwarding;

        protected ModuleUpgrader(byte address)
        {
            Commands = new ControllerCommands(Client, address, 64, 20);
        }

        public bool UpgradeFirmware(string fileName, UpgradeOption option, Func<double, double, double> func)
        {
            // A missing file or a port that will not open fails before the module is touched.
            if (!File.Exists(fileName) || !Client.Connect()) return false;
            if (!Commands.PressureModulePowerOff()) return false;
            // The module stays off for 100 ms before power returns, so that it restarts into its
            // loader.
            Thread.Sleep(100);
            if (!Commands.PressureModulePowerOn() || !Commands.EnterControllerForwardingMode(ForwardBaudRate)) return false;
            // This is set only once forwarding is on, so Close sends the exit command only when it
            // is needed.
            _Forwarding = true;
            return Download(new ForwardClient(Commands, Client), fileName, func);
        }

        protected abstract bool Download(ICommClient link, string fileName, Func<double, double, double> func);

        public void Close()
        {
            if (_Forwarding) Commands.ExitControllerForwardingMode();
            _Forwarding = false;
            Client.Disconnect();
        }

        /// <summary>
        /// The older modules' loaders (CST, Lierda), defined here: the handshake byte 0x7F until the
        /// loader answers ACK (0x06), then the file in blocks and EOT (0x04), each answered ACK.
        /// </summary>
        protected static bool DownloadBlocks(ICommClient link, string fileName, Func<double, double, double> func, int blockSize)
        {
            byte[] image = File.ReadAllBytes(fileName);
            // A failed handshake throws with code 2 instead of returning false, unlike a failed
            // block.
            if (!Exchange(link, new byte[] { 0x7F })) throw new TallaViaException(2, "hand shake failed");
            for (int offset = 0; offset < image.Length; offset += blockSize)
            {
                // Example with 256-byte blocks and a 600-byte image: blocks start at 0, 256 and
                // 512 (the last has 88 bytes), and progress reports 256, 512 and 600.
                if (!Exchange(link, image.Skip(offset).Take(blockSize).ToArray())) return false;
                func?.Invoke(image.Length, Math.Min(offset + blockSize, image.Length));
            }
            // EOT follows the last block, and its ACK decides the result.
            return Exchange(link, new byte[] { 0x04 });
        }

        static bool Exchange(ICommClient link, byte[] data)
        {
            // Old input is dropped so that only this send's reply is read. Through ForwardClient
            // the reply is already buffered when Send returns, so the loop finds it at once, and a
            // failed forwarded write leaves nothing, so the loop times out after 1000 ms.
            link.DiscardInputBuffer();
            link.Send(data);
            int start = Environment.TickCount;
            while (Environment.TickCount - start < 1000)
            {
                // Only the first available byte is checked; any value but 0x06 counts as failure.
                if (link.Available > 0) return link.ReceiveByte() == 0x06;
                Thread.Sleep(10);
            }
            return false;
        }
    }

    public class ModuleUpgrader_CSTLoaderV2 : ModuleUpgrader
    {
        public ModuleUpgrader_CSTLoaderV2(byte address) : base(address) { }

        protected override bool Download(ICommClient link, string fileName, Func<double, double, double> func)
        {
            var loader = new CSTLoaderV2(link);
            // The handshake is retried for up to 1000 ms, each attempt waiting 50 ms for an
            // answer.
            if (!loader.HandShake_HardReset(1000)) throw new TallaViaException(2, "hand shake failed");
            return loader.DownloadFirmware(fileName, func);
        }
    }

    public class ModuleUpgrader_CSTLoader : ModuleUpgrader
    {
        public ModuleUpgrader_CSTLoader(byte address) : base(address) { }

        protected override bool Download(ICommClient link, string fileName, Func<double, double, double> func) => DownloadBlocks(link, fileName, func, 256);
    }

    public class ModuleUpgrader_LierdaLoader : ModuleUpgrader
    {
        public ModuleUpgrader_LierdaLoader(byte address) : base(address) { }

        protected override bool Download(ICommClient link, string fileName, Func<double, double, double> func) => DownloadBlocks(link, fileName, func, 128);
    }

    /// <summary>
    /// The module as a link: what is sent goes out through the controller's forwarding, and the
    /// module's reply becomes what is received.
    /// </summary>
    class ForwardClient : ICommClient
    {
        private readonly ControllerCommands _Commands;
        private readonly ICommClient _Board;
        /// <summary>
        /// Reply bytes of forwarded writes, held in arrival order until they are read.
        /// </summary>
        private readonly List<byte> _Received = new List<byte>();

        public ForwardClient(ControllerCommands commands, ICommClient board)
        {
            _Commands = commands;
            _Board = board;
        }

        public object Locker { get; } = new object();
        public string Name => _Board.Name;
        public bool IsOpen => _Board.IsOpen;
        public int Available => _Received.Count;
        /// <summary>
        /// Connect only reports whether the board link is open; Disconnect leaves that link to
        /// ModuleUpgrader.Close.
        /// </summary>
        public bool Connect() => IsOpen;
        public void Disconnect() { }
        public void DiscardInputBuffer() => _Received.Clear();
        public void DiscardOutputBuffer() { }
        public int Receive(byte[] buffer) => Receive(buffer, 0, buffer.Length);
        public int Receive(byte[] buffer, int size) => Receive(buffer, 0, size);

        public int Receive(byte[] buffer, int offset, int size)
        {
            // Returns what is buffered, up to size and possibly 0, without waiting.
            int count = Math.Min(size, _Received.Count);
            _Received.CopyTo(0, buffer, offset, count);
            _Received.RemoveRange(0, count);
            return count;
        }

        public int ReceiveByte()
        {
            if (_Received.Count == 0) return -1;
            byte value = _Received[0];
            _Received.RemoveAt(0);
            return value;
        }

        public void Send(byte[] buffer) => Send(buffer, 0, buffer.Length);
        public void Send(byte[] buffer, int offset) => Send(buffer, offset, buffer.Length - offset);

        public void Send(byte[] buffer, int offset, int size)
        {
            // Each call makes one forwarded write with a 1000 ms timeout; when it fails, the bytes
            // are not resent and the buffer is unchanged.
            if (_Commands.WriteForwardData(buffer.Skip(offset).Take(size).ToArray(), 1000, out List<byte> reply))
                _Received.AddRange(reply);
        }

        public void Send(string str)
        {
            // A null or empty string sends nothing.
            if (!string.IsNullOrEmpty(str)) Send(Encoding.UTF8.GetBytes(str));
        }
    }
}
