/*
 * Holds what a control board can do and how it is configured: firmware and hardware identity, a
 * board category, supply pressure ability limits, slew rate bounds, the controllable range of an
 * external pressure module, pump blocking current and front door options. The constructor derives
 * BoardCategory once from the firmware version through ParseCategory. IsSupplyExternalPMControl
 * and EditPumpBlockingsCurrentEnable read that category again on every access. The CRC check code
 * and build time have private setters and are filled only through the static SetFirmwareMoreInfo.
 * Of the settable values, only the lower supply ability setter changes its input.
 */
using System;
using Obdalio.Core;
using Obdalio.Business.Pressure;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.BLL.Controller.Board
{
    public class ControlBoardFeature
    {
        public Obdalio.Core.XVersion FirmwareVersion { get; private set; } = Obdalio.Core.XVersion.Default;
        public Obdalio.Core.XHardwareVersion HardwareVersion { get; private set; } = Obdalio.Core.XHardwareVersion.Default;
        public string FirmwareCrcCheckCode { get; private set; } = string.Empty;
        public string FirmwareBuildTime { get; private set; } = string.Empty;



        /// <summary>
        /// Set from the firmware version in the constructor; a derived type can overwrite it, which
        /// also changes the two category-based flags.
        /// </summary>
        public IXVOTRA.Common.Enum.ControlBoardCategory BoardCategory { get; protected set; }

        /// <summary>
        /// 是否存在内部内外PM组合
        /// <para>控制板存在内部FPM,和外部PM为受控模块.</para> 
        /// </summary>
        public bool IsSupplyExternalPMControl 
        {
            get
            {
                // Only categories VA and VB report true; every other category, including the OBV2
                // fallback, reports false.
                if (BoardCategory == IXVOTRA.Common.Enum.ControlBoardCategory.VA || BoardCategory == ControlBoardCategory.VB)
                    return true;
                else
                    return false;
            }
        }


        private PressureMedium _Medium = PressureMedium.Gas;
        public PressureMedium Medium {
            get => _Medium;
            set => _Medium = value;
        }

        /// <summary>
        /// 最大控制速度, 单位是kPa/s
        /// </summary>
        public double SlewRatekPaPerSecond_Max { get; set; } = 7100;
        /// <summary>
        /// Neither slew rate bound is enforced here; both are plain values with defaults of 7100
        /// and 0.001 kPa/s.
        /// </summary>
        public double SlewRatekPaPerSecond_Min { get; set; } = 0.001;

        /// <summary>
        /// 上限供压能力低限值
        /// </summary>
        private double _PressureSupplyAbility_Lower_kPa_Abs = 0;
        public double PressureSupplyAbility_Lower_kPa_Abs {
            get => _PressureSupplyAbility_Lower_kPa_Abs;
            set
            {
                //不应该是负值
                if (value < 0) value = 0;
                // A negative input such as -5 is stored as 0, so the lower ability is never below
                // zero; it is not compared with the upper ability.
                _PressureSupplyAbility_Lower_kPa_Abs = value;
            }
        }

        /// <summary>
        /// 上限供压能力上限值
        /// </summary>
        private double _PressureSupplyAbility_Upper_kPa_Abs = 100 + 100000;
        /// <summary>
        /// Defaults to 100100 kPa absolute and stores any value as given.
        /// </summary>
        public double PressureSupplyAbility_Upper_kPa_Abs {
            get => _PressureSupplyAbility_Upper_kPa_Abs;
            set
            {
                _PressureSupplyAbility_Upper_kPa_Abs = value;
            }
        }

        private bool _HPMEnable = true;

        /// <summary>
        /// Backed by _HPMEnable; both this and IPMLEnable default to true.
        /// </summary>
        public bool IPMHEnable
        {
            get
            {
                return _HPMEnable;
            }
            set
            {
                _HPMEnable = value;
            }
        }

        /// <summary>
        /// 全自动内部低压模块使能开关.
        /// </summary>
        private bool _LPMEnable = true;

        public bool IPMLEnable
        {
            get
            {
                return _LPMEnable;
            }
            set
            {
                _LPMEnable = value;
            }
        }

        /// <summary>
        /// 正常控制的下限值，如果供压能力下限值比low小，则限制下来.
        /// </summary>
        public double NominalControlPressureLower { get; set; }

        /// <summary>
        /// 正常控制的上限值，如果供压能力上限值超过upper，则限制下来.
        /// </summary>
        public double NominalControlPressureUpper { get; set; }

        /// <summary>
        /// Unit and pressure type of the nominal control limits; the two limit properties have no
        /// initializer and start at 0.
        /// </summary>
        public Obdalio.Core.PressureUnit NominalControlPressureUnit { get; set; } = Obdalio.Core.PressureUnit.kPa;

        public PressureType NominalControlPressurePType { get; set; } = PressureType.Gauge;

        /// <summary>
        /// 供压源压力上限, 包含母板和外接BPM. 无限制时设置为NaN.
        /// </summary>
        public double SupplySourceUpperLimit_kPa { get; set; } = double.NaN;



        /// <summary>
        /// 使能自适应死区功能.
        /// </summary>
        public bool DeadBandSelfAdaptiveEnable { get; set; } = false;

        /// <summary>
        /// 供压源压力上限测试目标. 无限制时设置为NaN.
        /// </summary>
        public double SupplySourceTestUpperLimit_kPa { get; set; } = double.NaN;

        /// <summary>
        /// 外部PM的可控范围下限
        /// <para>500 / 6000 </para> 
        /// ps
        /// <para>200-500, 可以允许切换(但不会这样做，可能出现差压的情况.)</para> 
        /// </summary>
        private double _ExternalPressureModuleContrableRange_LowLimit_kPa = 6000;

        /// <summary>
        /// 外部PM的可控范围上限
        /// <para>31500 / </para> 
        /// ps
        ///  <para>35kPw(kPg) , 可以允许切换(但不会这样做，可能出现差压的情况.)</para> 
        /// </summary>
        private double _ExternalPressureModuleContrableRange_HighLimit_kPa = 70000;


        /// <summary>
        /// Both setters store values as given; nothing keeps the low limit (default 6000 kPa) below
        /// the high limit (default 70000 kPa).
        /// </summary>
        public double ExternalPressureModuleContrableRange_LowLimit_kPa
        {
            get
            {
                return _ExternalPressureModuleContrableRange_LowLimit_kPa;
            }
            set
            {
                _ExternalPressureModuleContrableRange_LowLimit_kPa = value;
            }
        }


        public double ExternalPressureModuleContrableRange_HighLimit_kPa
        {
            get
            {
                return _ExternalPressureModuleContrableRange_HighLimit_kPa;
            }
            set
            {
                _ExternalPressureModuleContrableRange_HighLimit_kPa = value;
            }
        }


        /// <summary>
        /// 是否支持电子减压阀Shoot Through功能
        /// </summary>
        public bool IsSupportElectronicDecompressorShootThrough { get; set; } = false;

        /// <summary>
        /// 电子减压阀Shoot Through开关状态
        /// </summary>
        public bool ElectronicDecompressorShootThrough { get; set; } = false;

        /// <summary>
        /// 是否允许修改泵闭锁电流设置项. 目前BAC适用.
        /// </summary>
        public bool EditPumpBlockingsCurrentEnable
        {
            get
            {
                // Derived from BoardCategory on each read, so it is true only for BAC boards.
                return BoardCategory == ControlBoardCategory.BAC;
            }
        }


        /// <summary>
        /// 泵闭锁电流, 在产品信息中配置.
        /// <para>当此项被忽略时， 系统认为使用默认值3, 供压监测时直接使用此计算.</para>
        /// <para>在供压源映射过程中，可适当修改该值。 供压源测试一次后，需恢复此设置。</para>
        /// </summary>
        public float PumpBlockingsCurrent { get; set; } = 3f;


        /// <summary>
        /// 是否将进气门置到TESING位置.
        /// </summary>
        public bool FrontDoor_CheckEnable { get; set; } = false;

        /// <summary>
        /// 进气门list 事件阈值单位: ms, 默认为1000毫秒.
        /// </summary>
        public int FrontDoor_DampingWithMilliseconds { get; set; } = 1000;

        /// <summary>
        /// 进气门用户交互超时阈值, 默认为10秒.
        /// </summary>
        public int FrontDoor_OpenWaitingTimeSeconds { get; set; } = 10;



        /// <summary>
        /// Uses the default firmware and hardware versions, so the category comes from
        /// ParseCategory on XVersion.Default.
        /// </summary>
        public ControlBoardFeature() : this(XVersion.Default, XHardwareVersion.Default)
        {
        }

        public ControlBoardFeature(XVersion firmwareVersion, XHardwareVersion hardwareVersion)
        {
            FirmwareVersion = firmwareVersion;
            HardwareVersion = hardwareVersion;

            //10/14/2025 为了兼容已经存在的类OP0/OC0/BP/BL/CL等
            //试图根据这些类型返回富有意义的类型！
            this.BoardCategory = ParseCategory(firmwareVersion);
        }



        #region  供上层静态调用.
        /// <summary>
        /// Turns the firmware version's Category text into a ControlBoardCategory by replacing
        /// hyphens with underscores and parsing case-insensitively; for example a category of "bac"
        /// yields BAC. An invalid version, an empty category, or text that Enum.Parse rejects
        /// (which throws and is caught) all leave the OBV2 default.
        /// </summary>
        public static ControlBoardCategory ParseCategory(XVersion firmwareVersion)
        {
            ControlBoardCategory boardCategory = ControlBoardCategory.OBV2;
            try
            {
                if (XVersion.IsValid(firmwareVersion) && !string.IsNullOrEmpty(firmwareVersion.Category))
                {
                    var catStr = firmwareVersion.Category.Replace("-", "_");
                    // Enum.Parse also accepts numeric text, so a purely numeric category returns
                    // that enum value even if no member is defined for it.
                    boardCategory = Enum.Parse<ControlBoardCategory>(catStr, true);
                }
            }
            catch (Exception) { }

            return boardCategory;
        }

        /// <summary>
        /// A null feature is ignored; otherwise both strings are stored as given, replacing the
        /// empty defaults.
        /// </summary>
        public static void SetFirmwareMoreInfo(ControlBoardFeature feature, string crcCheck, string buildTimeStr)
        {
            if (feature != null)
            {
                feature.FirmwareCrcCheckCode = crcCheck;
                feature.FirmwareBuildTime = buildTimeStr;
            }
        }


        #endregion
    }
}
