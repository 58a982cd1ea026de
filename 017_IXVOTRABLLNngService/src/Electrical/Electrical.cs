using Obdalio.Comm.Client;
using Obdalio.Core;
using Obdalio.Protocols.Ascii;

namespace IXVOTRA.BLL.Electrical
{
    /// <summary>
    /// An electrical measurement module on its own link (serial port or tcp://host:port).
    /// </summary>
    public class Electrical
    {
        public string PortName { get; }
        public string UsbDeviceID { get; }
        public string SN { get; private set; } = string.Empty;
        public string Model { get; private set; } = string.Empty;
        public XVersion FirmwareVersion { get; private set; } = XVersion.Default;
        public XHardwareVersion HardwareVersion { get; private set; } = XHardwareVersion.Default;
        public ElectricalLivedata Livedata { get; } = new ElectricalLivedata();
        public ElectricalCommands Commands { get; }
        public ICommClient Client { get; }

        public Electrical(ICommClient client, string portName)
        {
            Client = client;
            PortName = portName;
            UsbDeviceID = portName;
            Commands = new ElectricalCommands(new AsciiDispatcher(client));
        }

        /// <summary>
        /// Opens the link and reads the identity and the first live data; false when the module
        /// does not answer.
        /// </summary>
        public bool Initialize()
        {
            if (!Client.IsOpen && !Client.Connect())
                return false;
            if (!Commands.GetSerialNumber(out var sn))
                return false;
            SN = sn;
            if (Commands.GetModel(out var model))
                Model = model;
            if (Commands.GetFirmwareVersion(out var fw))
                FirmwareVersion = new XVersion(fw);
            if (Commands.GetHardwareVersion(out var hw))
                HardwareVersion = new XHardwareVersion(hw);
            return RefreshLivedata();
        }

        public bool RefreshLivedata() => Commands.GetLivedata(Livedata);
    }
}
