/*
 * Carries per-request options for setting a target. These are an optional head-height-corrected
 * target in kPa, where NaN means uncorrected, and the strategy used when relative pressure reaches
 * zero.
 */
using IXVOTRA.Common.Enum;

namespace IXVOTRA.BLL.Controller.Board
{
    /// <summary>
    /// 设定目标压力的选项设置
    /// </summary>
    public class TargetSettingOption
    {
        /// <summary>
        /// 本次修正后要设定的目标压力，未修正的目标通过TargetSetRequestArgs的目标值确定。
        /// 设置是可以设成NaN，表示未修正过。
        /// </summary>
        public double HeadHeightCorrectedTargetPressure_kPa { get; set; }

        /// <summary>
        /// 设定当相对压力达到0的时候，控制策略是什么
        /// </summary>
        public ZeroPointControlStrategy ZeroPointCtrlStrategy { get; set; }

        public TargetSettingOption()
        {
            // The parameterless form marks the target as uncorrected and vents to zero.
            HeadHeightCorrectedTargetPressure_kPa = double.NaN;
            ZeroPointCtrlStrategy = ZeroPointControlStrategy.VentToZero;
        }

        public TargetSettingOption(double headHeightCorrectionValue_kPa, ZeroPointControlStrategy zeroPointStrategy)
        {
            HeadHeightCorrectedTargetPressure_kPa = headHeightCorrectionValue_kPa;
            ZeroPointCtrlStrategy = zeroPointStrategy;
        }

        /// <summary>
        /// Chains to the two-argument constructor with VentToZero.
        /// </summary>
        public TargetSettingOption(double headHeightCorrectionValue_kPa) : this(headHeightCorrectionValue_kPa, ZeroPointControlStrategy.VentToZero)
        {

        }
    }
}
