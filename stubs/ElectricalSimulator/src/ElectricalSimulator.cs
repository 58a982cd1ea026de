// Stand-in for the electrical measurement module (a device on its own serial/USB link): answers the
// module's ASCII commands that IXVOTRA.BLL.Electrical.ElectricalCommands defines, over TCP on
// loopback. It keeps what is set (measurement item and config, zero compensation, calibration
// records) and reads a fixed nominal source: 12 mA on current items, 5 V otherwise, none without a
// sensor. Start: mono IXVOTRA.ElectricalSimulator.exe [port, default 6070]; the service finds it
// through the setting Electrical_Links = tcp://127.0.0.1:6070 (manufacturer SystemBoard file).
using System.Globalization;
using System.Net;
using System.Text;
using Obdalio.Comm.Server;

namespace IXVOTRA.ElectricalSimulator
{
    public class ElectricalSimulator
    {
        readonly XTcpServer _Server;
        readonly Dictionary<string, string> _Calibrations = new Dictionary<string, string>();
        byte _Item = 1, _Config = 2;
        double _ZeroOffset;

        public string SerialNumber { get; } = "EM0001";

        public ElectricalSimulator(int port)
        {
            _Server = new XTcpServer(new AsciiProtocol(Dispatch), IPAddress.Loopback, port);
        }

        public void Start() => _Server.Start();

        public void Stop() => _Server.Stop();

        void Dispatch(IRequest[] requests)
        {
            foreach (var request in requests)
            {
                string line = Encoding.ASCII.GetString(request.RcvBuffer).Trim();
                if (line.Length == 0)
                    continue;
                request.Send(Answer(line));
            }
        }

        double Raw => _Item == 0 ? 0 : _Item == 1 ? 12.0 : 5.0;

        static string Text(double value) => value.ToString("R", CultureInfo.InvariantCulture);

        /// <summary>
        /// "AAA:R|W:MNEMONIC:args" -> "AAA:F:MNEMONIC:data", or status E for what it does not know.
        /// </summary>
        public string Answer(string line)
        {
            var parts = line.Split(':');
            if (parts.Length < 3)
                return line;
            string address = parts[0], mnemonic = parts[2];
            var args = parts.Skip(3).ToArray();
            string data = null;
            lock (_Calibrations)
            {
                switch (parts[1] + ":" + mnemonic)
                {
                    case "R:OVER": data = "V1.0.6.0"; break;
                    case "R:OHVER": data = "V1.0"; break;
                    case "R:OTYPE": data = SerialNumber; break;
                    case "R:OMODEL": data = "EM-1"; break;
                    case "R:ELIVE":
                        data = $"{_Item}:{_Config}:{Text(Raw - _ZeroOffset)}:{Text(Raw)}";
                        break;
                    case "W:EITEM":
                        if (args.Length >= 2 && byte.TryParse(args[0], out var item) && item <= 2 && byte.TryParse(args[1], out var config))
                        {
                            _Item = item;
                            _Config = config;
                            data = "OK";
                        }
                        break;
                    case "W:EZERO":
                        _ZeroOffset = args.FirstOrDefault() == "1" ? Raw : 0;
                        data = "OK";
                        break;
                    case "R:ECAL":
                        if (args.Length >= 2)
                            data = _Calibrations.TryGetValue(args[0] + ":" + args[1], out var record) ? record : "0";
                        break;
                    case "W:ECAL":
                        if (args.Length >= 6)
                        {
                            _Calibrations[args[0] + ":" + args[1]] = string.Join(":", args.Skip(1));
                            data = "OK";
                        }
                        break;
                    case "W:ECLR":
                        if (args.Length >= 2)
                        {
                            _Calibrations.Remove(args[0] + ":" + args[1]);
                            data = "OK";
                        }
                        break;
                }
            }
            return data == null ? $"{address}:E:{mnemonic}:" : $"{address}:F:{mnemonic}:{data}";
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 && int.TryParse(args[0], out var p) ? p : 6070;
            var simulator = new ElectricalSimulator(port);
            simulator.Start();
            Console.WriteLine($"Electrical module stand-in on tcp://127.0.0.1:{port}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
