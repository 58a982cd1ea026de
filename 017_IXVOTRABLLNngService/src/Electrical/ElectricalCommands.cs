using System.Globalization;
using IXVOTRA.BLL.Electrical.Enums;
using IXVOTRA.BLL.NngService.ConfigHelper;
using IXVOTRA.Common.Enum;
using Obdalio.Comm.Dispatcher;
using Obdalio.Protocols.Ascii;

namespace IXVOTRA.BLL.Electrical
{
    /// <summary>
    /// Commands of the electrical module, in the ASCII module protocol ("AAA:R|W:MNEMONIC:args",
    /// reply "AAA:F:MNEMONIC:data"). R:OVER and R:OTYPE are the module commands for firmware version
    /// and serial number; the other mnemonics are the electrical module's own and are defined here:
    /// R:OHVER (hardware version), R:OMODEL (model), R:ELIVE ("item:config:value:ad"),
    /// W:EITEM:item:config, W:EZERO:1|0, R:ECAL:item:type ("type:yyyy-MM-dd:n:p,p:a,a", type 0 when
    /// none), W:ECAL:item:type:yyyy-MM-dd:n:p,p:a,a and W:ECLR:item:type. Numbers are invariant text.
    /// </summary>
    public class ElectricalCommands
    {
        public byte Address { get; }
        public IDispatcher Dispatcher { get; }

        public ElectricalCommands(IDispatcher dispatcher, byte address = 1)
        {
            Dispatcher = dispatcher;
            Address = address;
        }

        /// <summary>
        /// The category whose measurement item and config byte (as the service sets them) the module
        /// reports.
        /// </summary>
        public static ElectricalCategory GetCategory(MeasurementItem item, byte config)
        {
            if (item == MeasurementItem.NoneSensor)
                return ElectricalCategory.NoneSensor;
            foreach (ElectricalCategory category in Enum.GetValues(typeof(ElectricalCategory)))
                if (ElectricalConfigHelper.GetMeasurementItemAndConfigInfo(category, out var i, out var c) && i == item && c == config)
                    return category;
            return ElectricalCategory.Unknown;
        }

        bool Execute(string cmd, out string data, int timeout = 500)
        {
            var response = Dispatcher?.Execute(new AsciiCommand(Address, cmd), new AsciiPolicy(timeout)) as AsciiResponse;
            data = response?.Data ?? string.Empty;
            return !AsciiResponse.IsNullOrNotNormalResponse(response);
        }

        bool Write(string cmd) => Execute(cmd, out var data, 1000) && data.StartsWith("OK", StringComparison.OrdinalIgnoreCase);

        static string Text(double value) => value.ToString("R", CultureInfo.InvariantCulture);

        static double Number(string text) => double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);

        public bool GetFirmwareVersion(out string value)
        {
            bool ok = Execute("R:OVER::", out value);
            value = value.TrimEnd(' ', ':').Replace(':', '.');
            return ok;
        }

        public bool GetHardwareVersion(out string value)
        {
            bool ok = Execute("R:OHVER::", out value);
            value = value.TrimEnd(' ', ':').Replace(':', '.');
            return ok;
        }

        public bool GetSerialNumber(out string value)
        {
            bool ok = Execute("R:OTYPE::", out value);
            value = value.TrimEnd(' ', ':');
            return ok;
        }

        public bool GetModel(out string value)
        {
            bool ok = Execute("R:OMODEL::", out value);
            value = value.TrimEnd(' ', ':');
            return ok;
        }

        /// <summary>
        /// Reads the measurement item, config, value and AD value into the live data.
        /// </summary>
        public bool GetLivedata(ElectricalLivedata livedata)
        {
            if (!Execute("R:ELIVE::", out var data))
                return false;
            var items = data.Split(':');
            if (items.Length < 4 || !byte.TryParse(items[0], out var item) || !byte.TryParse(items[1], out var config))
                return false;
            livedata.Item = (MeasurementItem)item;
            livedata.Config = config;
            livedata.Category = GetCategory(livedata.Item, config);
            livedata.MeasuringValue = Number(items[2]);
            livedata.ADValue = Number(items[3]);
            return true;
        }

        public bool SetMeasurementItem(MeasurementItem item, byte config) => Write($"W:EITEM:{(byte)item}:{config}");

        /// <summary>
        /// true sets zero compensation on the active channel, false removes it.
        /// </summary>
        public bool SetZero(bool enable) => Write($"W:EZERO:{(enable ? 1 : 0)}");

        public bool ClearCalibrationData(CalibrationItem item, CalibrationDataType dataType) => Write($"W:ECLR:{(byte)item}:{(byte)dataType}");

        public bool SetCalibrationData(ElectricalCalibrationData data)
        {
            if (data == null)
                return false;
            string points = string.Join(",", data.Points.Select(Text));
            string actuals = string.Join(",", data.Actuals.Select(Text));
            return Write($"W:ECAL:{(byte)data.Item}:{(byte)data.DataType}:{data.Date:yyyy-MM-dd}:{data.PointNumber}:{points}:{actuals}");
        }

        /// <summary>
        /// Reads the record of an item and type; a module without one answers type 0 (None).
        /// </summary>
        public bool GetCalibrationData(CalibrationItem item, CalibrationDataType dataType, out ElectricalCalibrationData data)
        {
            data = new ElectricalCalibrationData { Item = item };
            if (!Execute($"R:ECAL:{(byte)item}:{(byte)dataType}", out var text))
                return false;
            var parts = text.Split(':');
            if (!byte.TryParse(parts[0], out var type))
                return false;
            data.DataType = (CalibrationDataType)type;
            if (data.DataType == CalibrationDataType.None)
                return true;
            if (parts.Length < 5 || !DateTime.TryParseExact(parts[1], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)
                || !byte.TryParse(parts[2], out var count))
                return false;
            data.Date = date;
            data.PointNumber = count;
            data.Points = parts[3].Length == 0 ? new List<double>() : parts[3].Split(',').Select(Number).ToList();
            data.Actuals = parts[4].Length == 0 ? new List<double>() : parts[4].Split(',').Select(Number).ToList();
            return true;
        }
    }
}
