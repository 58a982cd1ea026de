using Obdalio.Comm.Client;
using Obdalio.Comm.Dispatcher;
using Obdalio.Core;
using Obdalio.Protocols.Cppi;

namespace Obdalio.Business
{
    /// <summary>
    /// Commands to a board that speaks iCPPI at Address over the shared link: the base of the gas and
    /// liquid control command sets.
    /// </summary>
    public class CppiCommands
    {
        /// <summary>
        /// Version reads; each reply block is the version text in ASCII, as for the loader version (240).
        /// </summary>
        public const ushort FirmwareVersionCode = 241;
        public const ushort HardwareVersionCode = 242;

        /// <summary>
        /// Raised when a command of this class gets no OK reply (gram: the reply, null without one).
        /// </summary>
        public event OnCommandExcuteFailedHandler? OnCommandExcuteFailed;

        public CppiCommands(ICommClient client, byte address)
        {
            Address = address;
            Dispatcher = new iCppiDispatcher(client);
        }

        public byte Address { get; }

        public IDispatcher Dispatcher { get; }

        public bool GetFirmwareVersion(out XVersion version)
        {
            version = XVersion.Default;
            return ReadVersion(FirmwareVersionCode, version);
        }

        public bool GetHardwareVersion(out XVersion version)
        {
            version = XHardwareVersion.Default;
            return ReadVersion(HardwareVersionCode, version);
        }

        private bool ReadVersion(ushort code, XVersion version)
        {
            var response = Dispatcher.Execute(new iCppiTelegram(Address, code)) as iCppiTelegram;
            if (!iCppiTelegram.IsStatusOk(response))
            {
                OnCommandExcuteFailed?.Invoke(this, response);
                return false;
            }
            version.Text = System.Text.Encoding.ASCII.GetString(response.Block, 0, response.Length);
            return true;
        }

        /// <summary>
        /// Calls func until it succeeds, at most retries times, waiting delayMilliseconds after each failure
        /// but the last.
        /// </summary>
        public static bool ExecuteFunc(int retries, int delayMilliseconds, Func<bool> func)
        {
            for (int i = 0; i < retries; i++)
            {
                if (func())
                    return true;
                if (i < retries - 1)
                    Thread.Sleep(delayMilliseconds);
            }
            return false;
        }
    }
}
