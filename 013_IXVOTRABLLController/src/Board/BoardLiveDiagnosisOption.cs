/*
 * Holds the thresholds and timings that BoardLiveDiagnosis reads on each pass. Every value is a
 * plain settable property with a default and no range checking, so zero or negative values reach
 * its comparisons unchanged.
 */
namespace IXVOTRA.BLL.Controller.Board
{
    /// <summary>
    /// 故障诊断相关参数的配置信息
    /// </summary>
    public class BoardLiveDiagnosisOption
    {
        /// <summary>
        /// 受控不稳定的检查范围相对稳定度的倍数
        /// </summary>
        public double TimesOfStability { get => _TimesOfStability; set => _TimesOfStability = value; }

        /// <summary>
        /// 标准时间(秒)
        /// </summary>
        public double StandardTimeSeconds { get => _StandardTimeSeconds; set => _StandardTimeSeconds = value; }

        /// <summary>
        /// 受控不稳定计时相对标准时间的倍数
        /// </summary>
        public double TimesOfStandardTime { get => _TimesOfStandardTime; set => _TimesOfStandardTime = value; }

        /// <summary>
        /// 压力低于目标值多少kPa时进行上升检查
        /// </summary>
        public double PressureLessThanTarget_KPa { get => _PressureLessThanTarget_kPa; set => _PressureLessThanTarget_kPa = value; }

        /// <summary>
        /// 压力高于目标值多少kPa时进行下降检查
        /// </summary>
        public double PressureMoreThanTarget_KPa { get => _PressureMoreThanTarget_kPa; set => _PressureMoreThanTarget_kPa = value; }

        /// <summary>
        /// 压力变化的统计时间(秒)
        /// </summary>
        public double PressureChangingTimeSeconds { get => _PressureChangingTimeSeconds; set => _PressureChangingTimeSeconds = value; }

        public double PressureChangedValue_kPa { get => _PressureChangedValue_kPa; set => _PressureChangedValue_kPa = value; }

        /// <summary>
        /// 受控速率的比例
        /// </summary>
        public double ControlSlewRateRatio { get => _ControlSlewRateRatio; set => _ControlSlewRateRatio = value; }

        /// <summary>
        /// Widens the stability tolerance into the instability band; for example, 0.02 %FS of a
        /// 10000 kPa span becomes 20 kPa.
        /// </summary>
        private double _TimesOfStability = 10;
        /// <summary>
        /// Together with the next value, this gives the instability due time: 60 s * 5 = 300 s.
        /// </summary>
        private double _StandardTimeSeconds = 60;
        private double _TimesOfStandardTime = 5;
        /// <summary>
        /// The below-target threshold (100 kPa) is larger than the above-target one (50 kPa), so
        /// low pressure must miss by more before the rise check runs.
        /// </summary>
        private double _PressureLessThanTarget_kPa = 100;
        private double _PressureMoreThanTarget_kPa = 50;
        /// <summary>
        /// Truncated to whole seconds when passed to the calculator.
        /// </summary>
        private double _PressureChangingTimeSeconds = 30;
        private double _PressureChangedValue_kPa = 100;
        /// <summary>
        /// Halves the expected change: 10 kPa/s * 30 s * 0.5 = 150 kPa.
        /// </summary>
        private double _ControlSlewRateRatio = 0.5;

        /// <summary>
        /// 压力超过目标值多少kPa时开始超压检查
        /// </summary>
        public float TargetOverPressure_Delta__kPa { get; set; } = 1000;

        /// <summary>
        /// 超压检查的周期(毫秒)
        /// </summary>
        public int TargetOverPressure_CheckPeriodMilliseconds { get; set; } = 1000;

        /// <summary>
        /// 压力连续上升多少个周期判定为超压
        /// </summary>
        public int TargetOverPressure_CheckCount { get; set; } = 5;
    }
}
