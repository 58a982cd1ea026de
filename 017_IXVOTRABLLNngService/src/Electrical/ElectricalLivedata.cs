using IXVOTRA.BLL.Electrical.Enums;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.BLL.Electrical
{
    /// <summary>
    /// Last values read from an electrical module: what it measures and the reading (mA or V) and
    /// its uncompensated AD value.
    /// </summary>
    public class ElectricalLivedata
    {
        public MeasurementItem Item { get; set; }
        public byte Config { get; set; }
        public ElectricalCategory Category { get; set; } = ElectricalCategory.Unknown;
        public double MeasuringValue { get; set; }
        public double ADValue { get; set; }
    }
}
