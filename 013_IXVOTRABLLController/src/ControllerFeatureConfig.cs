/*
 * Holds a controller's feature settings: pump enables, internal pump abilities in absolute kPa,
 * control rate limits, the external module range, the medium, and front-door and accumulator
 * timings. Most values are stored as given. Only the two pump abilities are validated, and their
 * rule depends on setting the vacuum ability before the high ability.
 */
using IXVOTRA.Common.Enum;
using Obdalio.DotNetEx;


namespace IXVOTRA.BLL.Controller
{
    public class ControllerFeatureConfig
    {
        /// <summary>
        /// 高压泵是否使能
        /// </summary>
        public bool IPMHEnable { get { return _HPMEnable; } set { _HPMEnable = value; } }

        /// <summary>
        /// 低压泵是否使能
        /// </summary>
        public bool IPMLEnable { get { return _LPMEnable; } set { _LPMEnable = value; } }

        /// <summary>
        /// 内部泵的真空能力(绝)
        /// </summary>
        public double InternalPumpVacuumabilityAbs_kPa
        {
            get => _InternalPumpVacuumabilityAbs_kPa;
            set
            {
                // Negative vacuum ability is clamped to 0 kPa absolute.
                if (value < 0) value = 0;
                _InternalPumpVacuumabilityAbs_kPa = value;
            }
        }

        /// <summary>
        /// 内部泵的高压能力(绝)
        /// </summary>
        public double InternalPumpHighabilityAbs_kPa
        {
            get => _InternalPumpHighabilityAbs_kPa;
            set
            {
                // A value below the current vacuum ability is rejected by keeping the existing
                // high ability: with vacuum at 10 kPa, setting 5 leaves the default 100000. A
                // later vacuum assignment is not checked against this value, so assignment order
                // matters.
                if (value < InternalPumpVacuumabilityAbs_kPa) value = InternalPumpHighabilityAbs_kPa;
                if (value < 0) value = 0;
                _InternalPumpHighabilityAbs_kPa = value;
            }
        }

        /// <summary>
        /// 受控速度下限(kPa/S)
        /// </summary>
        public double ControlPressureRateLower_kPaPreSecond { get { return _ControlPressureRateLower_kPaPreSecond; } set { _ControlPressureRateLower_kPaPreSecond = value; } }

        /// <summary>
        /// 受控速度上限(kPa/S)
        /// </summary>
        public double ControlPressureRateUpper_kPaPreSecond { get { return _ControlPressureRateUpper_kPaPreSecond; } set { _ControlPressureRateUpper_kPaPreSecond = value; } }

        /// <summary>
        /// 外压模块受控的量程下限，使用该设置的板MPC_1c,IXVOTRA_2c
        /// </summary>
        public double ExternalPressureModuleContrableRange_LowLimit_kPa { get { return _ExternalPressureModuleContrableRange_LowLimit_kPa; } set { _ExternalPressureModuleContrableRange_LowLimit_kPa = value; } }

        /// <summary>
        /// 外压模块受控的量程上限，使用该设置的板MPC_1c,IXVOTRA_2c
        /// </summary>
        public double ExternalPressureModuleContrableRange_HighLimit_kPa { get { return _ExternalPressureModuleContrableRange_HighLimit_kPa; } set { _ExternalPressureModuleContrableRange_HighLimit_kPa = value; } }

        /// <summary>
        /// 压力控制的介质
        /// </summary>
        public PressureMedium Medium { get => _Medium; set => _Medium = value; }

        #region old field

        /// <summary>
        /// Both pumps are enabled by default.
        /// </summary>
        private bool _HPMEnable = true;
        private bool _LPMEnable = true;
        /// <summary>
        /// Defaults are a vacuum of 0 kPa absolute and a high ability of 100000 kPa absolute (100
        /// MPa).
        /// </summary>
        private double _InternalPumpVacuumabilityAbs_kPa = 0;
        private double _InternalPumpHighabilityAbs_kPa = 100000;//100MPa
        private double _ControlPressureRateLower_kPaPreSecond = 0.1;
        /// <summary>
        /// The default control rate window is 0.1 to 7100 kPa/s; neither bound is checked against
        /// the other.
        /// </summary>
        private double _ControlPressureRateUpper_kPaPreSecond = 7100;
        /// <summary>
        /// The default external module range is 6000 to 70000 kPa.
        /// </summary>
        private double _ExternalPressureModuleContrableRange_LowLimit_kPa = 6000;
        private double _ExternalPressureModuleContrableRange_HighLimit_kPa = 70000;
        /// <summary>
        /// Gas is the default medium.
        /// </summary>
        private PressureMedium _Medium = PressureMedium.Gas;

        #endregion //old field

        #region added configs

        /// <summary>
        /// 外门是否检测开合状态
        /// </summary>
        public bool FrontDoor_CheckEnable { get; set; } = false;

        /// <summary>
        /// 外门防抖动时间(单位毫秒)，使得外门在这个时间内的抖动可以忽略。
        /// </summary>
        public int FrontDoor_DampingWithMilliseconds { get; set; } = 1000;

        /// <summary>
        /// 外门打开后的等待时间（单位秒）
        /// </summary>
        public int FrontDoor_OpenWaitingTimeSeconds { get; set; } = 5;

        /// <summary>
        /// 外门经过打开状态后关闭，经过该配置时间后，才可以进行蓄能器检查。防止连续的测试，需要足够时间通过通风口平衡压力
        /// </summary>
        public int FrontDoor_AccumulatorCheckingEnableAfterCloseFromOpen_DwellTimeSeconds { get; set; } = 90;

        /// <summary>
        /// 蓄能器检查的最小间隔时间
        /// </summary>
        public int AccumulatorChecking_MinIntervalSeconds { get; set; } = 60 * 60 * 24;

        #endregion
    }
}
