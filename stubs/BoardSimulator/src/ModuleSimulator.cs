// Stand-in for a pressure module behind the control board (part of the board simulator, see BoardSimulator.cs):
// answers the module's ASCII commands that reach it through the board's proxy code.
namespace IXVOTRA.BoardSimulator
{
    public class ModuleSimulator
    {
        readonly Func<float> _ReadKPa;
        float _Zero_kPa;
        TimeSpan _ClockOffset = TimeSpan.Zero;
        // Calibration (008 TelveriaPressureModuleCommands): per role, 'C' factory (OCS, OCRAM, OCOK/OCNO, ODCAL) and
        // 'F' user (OCFS, OFRAM, OCFOK:1/0, OFDCAL), a table of points "i:ref:cal" in kPa (two-point uses 2 and 3,
        // three-point 1 to 3) and a passed flag; a started calibration writes a working copy, kept by its submit.
        readonly Dictionary<char, Dictionary<int, string>> _CalPoints = new Dictionary<char, Dictionary<int, string>> { ['C'] = new Dictionary<int, string>(), ['F'] = new Dictionary<int, string>() };
        readonly Dictionary<char, bool> _CalPassed = new Dictionary<char, bool> { ['C'] = false, ['F'] = false };
        readonly Dictionary<string, string> _CalDates = new Dictionary<string, string>();
        Dictionary<int, string> _Working;
        char _Calibrating;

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
                "R" => Read(mnemonic, parts.Skip(2).ToArray()),
                "W" => Write(mnemonic, parts.Skip(2).ToArray()),
                _ => null,
            };
            return $"{Address:d3}:{(data == null ? 'E' : 'F')}:{mnemonic}:{data}\0";
        }

        string Read(string mnemonic, string[] args) => mnemonic switch
        {
            "OVER" => Version,
            "OTYPE" => SerialNumber,
            "ORAN" => Range,
            "ONACCY" => "0.05%FS:",
            "ODATE" => "20250101",
            "MRMD" => FormattableString.Invariant($"{_ReadKPa() - _Zero_kPa:F4}:KPA"),
            "RTC" => (DateTime.UtcNow + _ClockOffset).ToString("yyyyMMdd:HHmmss"),
            "OCALI" => $"{(_CalPassed['C'] ? 1 : 0)}:{(_CalPassed['F'] ? 1 : 0)}:{(Points(_CalPassed['F'] ? 'F' : 'C').ContainsKey(1) ? 3 : 2)}",
            "OCRAM" or "OFRAM" => args.Length > 0 && int.TryParse(args[0], out int i) && Points(mnemonic[1]).TryGetValue(i, out var point) ? point + ":" : null,
            "ODCAL" or "OFDCAL" or "OCDATE" => _CalDates.TryGetValue(mnemonic, out var date) ? date + ":" : null,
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
                case "OCS":
                case "OCFS":
                    _Calibrating = mnemonic == "OCS" ? 'C' : 'F';
                    _Working = new Dictionary<int, string>(_CalPoints[_Calibrating]);
                    return "OK";
                case "OCRAM":
                case "OFRAM":
                    if (_Calibrating != mnemonic[1] || args.Length < 3 || !int.TryParse(args[0], out int index) || index < 1 || index > 3
                        || !float.TryParse(args[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float reference)
                        || !float.TryParse(args[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float calibrated))
                        return null;
                    _Working[index] = FormattableString.Invariant($"{index}:{reference:F5}:{calibrated:F5}");
                    return "OK";
                case "OCOK":
                case "OCNO":
                case "OCFOK":
                    char role = mnemonic == "OCFOK" ? 'F' : 'C';
                    if (_Calibrating != role)
                        return mnemonic == "OCOK" || args.FirstOrDefault() == "1" ? null : "OK";
                    if (mnemonic == "OCOK" || args.FirstOrDefault() == "1")
                    {
                        _CalPoints[role] = _Working;
                        _CalPassed[role] = true;
                    }
                    _Calibrating = default;
                    return "OK";
                case "ODCAL":
                case "OFDCAL":
                case "OCDATE":
                    if (args.Length < 1 || args[0].Length == 0)
                        return null;
                    _CalDates[mnemonic] = args[0];
                    return "OK";
                default:
                    return null;
            }
        }

        /// <summary>The points a read sees: the working copy while that role calibrates.</summary>
        Dictionary<int, string> Points(char role) => _Calibrating == role ? _Working : _CalPoints[role];
    }
}
