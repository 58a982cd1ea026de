namespace IXVOTRA.DataCenter.Data.CalibrationRecord
{
    /// <summary>
    /// A calibration record as the user saved it: range text, time and the value pairs.
    /// </summary>
    public class CalibrationRecord
    {
        public string ID { get; set; }
        public string Range { get; set; }
        public string CalibrationTime { get; set; }
        public IXVOTRA.Common.Enum.CalibrationRecordType type { get; set; }
        public List<CalibrationValue> CalibrationValues { get; set; } = new List<CalibrationValue>();
    }

    public class CalibrationValue
    {
        public double IndicatingValues { get; set; }
        public double StandardValues { get; set; }
    }
}
