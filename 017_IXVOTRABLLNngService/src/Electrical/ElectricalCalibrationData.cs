using IXVOTRA.BLL.Electrical.Enums;

namespace IXVOTRA.BLL.Electrical
{
    /// <summary>
    /// One calibration record of an electrical module: its points (standard values) and the values
    /// the module read at them (actuals).
    /// </summary>
    public class ElectricalCalibrationData
    {
        public DateTime Date { get; set; }
        public CalibrationItem Item { get; set; }
        public CalibrationDataType DataType { get; set; }
        public byte PointNumber { get; set; }
        public List<double> Points { get; set; } = new List<double>();
        public List<double> Actuals { get; set; } = new List<double>();
    }
}
