using IXVOTRA.BLL.Controller.Board;
using Obdalio.Core;

namespace IXVOTRA.BLL.Controller.Liquid.Board
{
    /// <summary>
    /// Features of the liquid board: the accumulator's working and inflating pressure windows and how often it is checked.
    /// </summary>
    public class LiquidControlBoardFeature : ControlBoardFeature
    {
        public LiquidControlBoardFeature() : this(XVersion.Default, XHardwareVersion.Default)
        {
        }

        public LiquidControlBoardFeature(XVersion firmwareVersion, XHardwareVersion hardwareVersion)
            : base(firmwareVersion, hardwareVersion)
        {
        }

        public double Accumulator_Working_LowLimitkPa { get; set; } = 3000;
        public double Accumulator_Working_HighLimitkPa { get; set; } = 6000;
        public double Accumulator_Inflating_LowLimitkPa { get; set; } = 4000;
        public double Accumulator_Inflating_HighLimitkPa { get; set; } = 5000;
        public double Accumulator_Checking_TimeIntervalHours { get; set; } = 24;
    }
}
