// Stand-in for a pressure module behind the control board (part of the board simulator, see BoardSimulator.cs):
// answers the module's ASCII commands that reach it through the board's proxy code.
namespace IXVOTRA.BoardSimulator
{
    public class ModuleSimulator
    {
        readonly Func<float> _ReadKPa;
        float _Zero_kPa;
        TimeSpan _ClockOffset = TimeSpan.Zero;

        /// <param name="range">the ORAN reply, e.g. "-100KPA:7000KPA:G:3" (accuracy code 3 = 0.05 %FS)</param>
        /// <param name="readKPa">the pressure the module measures now, in kPa of its own type</param>
        public ModuleSimulator(byte address, string version, string serialNumber, string range, Func<float> readKPa)
        {
            Address = address;
            Version = version;
            SerialNumber = serialNumber;
            Range = range;
            _ReadKPa = readKPa;
        }

        public byte Address { get; }
        public string Version { get; }
        public string SerialNumber { get; }
        public string Range { get; }

        /// <summary>
        /// Reply to one command such as "R:OVER::": "{addr:d3}:F:{MNEMONIC}:{data}\0", status E for a command this
        /// module does not know or a bad value.
        /// </summary>
        public string Answer(string command)
        {
            var parts = command.TrimStart(':').Split(':');
            string mnemonic = parts.Length > 1 ? parts[1] : string.Empty;
            string data = parts[0] switch
            {
                "R" => Read(mnemonic),
                "W" => Write(mnemonic, parts.Skip(2).ToArray()),
                _ => null,
            };
            return $"{Address:d3}:{(data == null ? 'E' : 'F')}:{mnemonic}:{data}\0";
        }

        string Read(string mnemonic) => mnemonic switch
        {
            "OVER" => Version,
            "OTYPE" => SerialNumber,
            "ORAN" => Range,
            "ONACCY" => "0.05%FS:",
            "ODATE" => "20250101",
            "MRMD" => FormattableString.Invariant($"{_ReadKPa() - _Zero_kPa:F4}:KPA"),
            "RTC" => (DateTime.UtcNow + _ClockOffset).ToString("yyyyMMdd:HHmmss"),
            _ => null,
        };

        string Write(string mnemonic, string[] args)
        {
            switch (mnemonic)
            {
                case "OZERO":
                    _Zero_kPa = _ReadKPa();
                    return "OK";
                case "RTC":
                    if (args.Length < 2 || !DateTime.TryParseExact(args[0] + args[1], "yyyyMMddHHmmss", null, System.Globalization.DateTimeStyles.None, out var t))
                        return null;
                    _ClockOffset = t - DateTime.UtcNow;
                    return "OK";
                case "OCONT":
                case "MTYPE":
                    return "OK";
                default:
                    return null;
            }
        }
    }
}
