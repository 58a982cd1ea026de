/*
 * Plain settable classes that carry the electrical calibration exchange: a device's channel list,
 * a request that picks one channel and role, the points to measure, the standard and real pairs to
 * write, and the stored historical result. Six of the classes carry an ElectricalUsbDeviceID
 * string that names the device. Three of the messages embed NngElectricalCalibrationChannel, which
 * carries its unit as an int id plus a display text. Collections and nested channels start as
 * fresh empty instances, so a default-constructed message has no null list or channel. No member
 * checks its value, so ranges and counts stay exactly as the sender set them.
 */
using IXVOTRA.Common.Enum;
using Obdalio.Core;

// Message models: plain data that travels between the service (017) and its clients (022, 023, 027).
namespace IXVOTRA.NngComm.BusinessModel.Electrical
{
    public class NngElectricalCalibrationChannel
    {
        public ElectricalCalibrationChannelType ChannelType { get; set; }
        public ElectricalCategory Category { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Lower and Upper are ints, and nothing here checks Lower &lt;= Upper; a channel built
        /// with lower 10 and upper 0 keeps those two values as given.
        /// </summary>
        public int Lower { get; set; }
        public int Upper { get; set; }
        public int ElectricUnitId { get; set; }
        public string UnitText { get; set; }
        /// <summary>The unit travels by id and text (as in NngElectricalRange); this reads it back.</summary>
        public ElectricUnit Unit => Units.GetUnitById(ElectricUnitId) as ElectricUnit;
        public int Digitals { get; set; }
        public NngElectricalCalibrationChannel() { }
        /// <summary>
        /// Copies unit.Id into ElectricUnitId and unit.Name into UnitText, so unit must not be
        /// null; only those two values are kept, so later changes to the unit object do not reach
        /// this channel.
        /// </summary>
        public NngElectricalCalibrationChannel(ElectricalCalibrationChannelType channelType, ElectricalCategory category, string name, int lower, int upper, ElectricUnit unit)
        {
            ChannelType = channelType; Category = category; Name = name; Lower = lower; Upper = upper; ElectricUnitId = unit.Id; UnitText = unit.Name;
        }
        /// <summary>
        /// Runs the six-argument constructor first and then assigns Digitals; the other two
        /// constructors leave Digitals at 0.
        /// </summary>
        public NngElectricalCalibrationChannel(ElectricalCalibrationChannelType channelType, ElectricalCategory category, string name, int lower, int upper, ElectricUnit unit, int digitals)
            : this(channelType, category, name, lower, upper, unit) { Digitals = digitals; }
    }
    /// <summary>
    /// A list of these forms NngElectricalWriteCalibrationData.Points. The historical counterpart
    /// has the same two doubles but no constructors.
    /// </summary>
    public class NngElectricalWriteCalibrationPoint
    {
        public double StandardValue { get; set; }
        public double RealValue { get; set; }
        public NngElectricalWriteCalibrationPoint() { }
        public NngElectricalWriteCalibrationPoint(double standardValue, double realValue) { StandardValue = standardValue; RealValue = realValue; }
    }
    public class NngElectricalCalibrationChannelInfos
    {
        public string ElectricalUsbDeviceID { get; set; }
        public bool CalibrationRequiresCancelZero { get; set; }
        public List<NngElectricalCalibrationChannel> Channels { get; set; } = new List<NngElectricalCalibrationChannel>();
    }
    public class NngElectricalCalibrationParameter
    {
        public string ElectricalUsbDeviceID { get; set; }
        public ElectricalCalibrationChannelType ChannelType { get; set; }
        public NngCalibrationRole Role { get; set; }
    }
    public class NngElectricalCalibrationPoints
    {
        public NngElectricalCalibrationChannel Channel { get; set; } = new NngElectricalCalibrationChannel();
        public double CheckRealFactor { get; set; }
        public double CheckStandardFactor { get; set; }
        /// <summary>
        /// Points is a flat list of doubles. The write and historical messages differ here, because
        /// they pair a standard value with a real value.
        /// </summary>
        public List<double> Points { get; set; } = new List<double>();
        public string ElectricalUsbDeviceID { get; set; }
    }
    public class NngElectricalDigitals
    {
        public ElectricalCategory ElectricalCategory { get; set; }
        public int Digitals { get; set; }
    }
    public class NngElectricalHistoricalCalibrationData
    {
        /// <summary>
        /// HasCalibrationData is its own flag. On a default-constructed object it is false, while
        /// Channel and Points are still non-null empty instances, so a reader has to test the flag
        /// rather than test for null.
        /// </summary>
        public bool HasCalibrationData { get; set; }
        public NngElectricalCalibrationChannel Channel { get; set; } = new NngElectricalCalibrationChannel();
        /// <summary>
        /// The calibration time travels as a string, so its format is whatever the filling side
        /// writes.
        /// </summary>
        public string CalibrationDateTime { get; set; }
        public List<NngElectricalHistoricalCalibrationPoint> Points { get; set; } = new List<NngElectricalHistoricalCalibrationPoint>();
        public string ElectricalUsbDeviceID { get; set; }
    }
    public class NngElectricalHistoricalCalibrationPoint
    {
        public double StandardValue { get; set; }
        public double RealValue { get; set; }
    }
    public class NngElectricalMeasureItem
    {
        public string ElectricalUsbDeviceID { get; set; }
        public ElectricalCategory Category { get; set; }
    }
    public class NngElectricalWriteCalibrationData
    {
        public string ElectricalUsbDeviceID { get; set; }
        public ElectricalCalibrationChannelType ChannelType { get; set; }
        public NngCalibrationRole Role { get; set; }
        public List<NngElectricalWriteCalibrationPoint> Points { get; set; } = new List<NngElectricalWriteCalibrationPoint>();
    }
    public class NngEletricalInfo
    {
        public string SN { get; set; }
        public string Model { get; set; }
        public string FirmwareVersion { get; set; }
        public string HardwareVersion { get; set; }
    }
}
