using System.IO.Ports;
using Obdalio.Comm.Server;

namespace IXVOTRA.Remote.Comm
{
    /// <summary>
    /// The GPIB port: the GPIB adapter shows itself as a serial port, and the commands it passes on
    /// are served like those on COM1. Address is the instrument address the adapter answers to.
    /// </summary>
    public class GPIBDeviceServer
    {
        XSerialServer _Server;
        IProtocol _Protocol;

        public int Address { get; private set; }

        public IProtocol Protocol
        {
            get => _Protocol;
            set
            {
                _Protocol = value;
                if (_Server != null) _Server.Protocol = value;
            }
        }

        /// <summary>
        /// Binds the server to the adapter's port (8N1 at 115200, as the other serial links); a
        /// server already bound to another port is stopped first.
        /// </summary>
        public void Initialize(string comPort, int address)
        {
            Stop();
            _Server = new XSerialServer(_Protocol, comPort, 115200, 8, StopBits.One, Parity.None);
            Address = address;
        }

        public void Start() => _Server?.Start();

        public void Stop() => _Server?.Stop();

        public void SetAddress(int address) => Address = address;
    }
}
