/*
 * Holds one snapshot of controller live data for display. It covers range limits and selection,
 * controller and board kinds, feature enable flags, target and measured values with their units,
 * and the readings of the IPMH, IPML, external and ATM modules. It also carries liquid and gas
 * circuit details, statistics and diagnosis lists, and icon and color strings kept for the UI.
 * Nearly every member is an independent settable property with no validation, so numbers and their
 * text forms, such as Value and ValueText, stay in step only through whoever fills the object. The
 * only computed members are V6Error and V2Error, which read flags out of ExceptionBytes.
 */
using System.Collections.Generic;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngComm.BusinessModel.SysData;
using Obdalio.Core;
using Obdalio.Core.Switch;

namespace IXVOTRA.NngClient.Model
{
    /// <summary>
    /// A mutable carrier with no constructor logic; apart from the initialized list and diagnosis
    /// collections, reference-type properties start as null and need checking before use.
    /// </summary>
    public class LiveData
    {
        /// <summary>
        /// LRV and URV bound the current range as plain doubles; no code here checks that LRV is
        /// below URV or that Value lies between them.
        /// </summary>
        public double LRV { get; set; }
        public double URV { get; set; }
        public string RangeText { get; set; }
        /// <summary>
        /// RangeId (string) and RangeLogicalId (int) are separate properties; nothing here derives
        /// one from the other, so both must be set when the range changes.
        /// </summary>
        public string RangeId { get; set; }
        public int RangeLogicalId { get; set; }
        public SystemStatus SystemStatus { get; set; }
        public ControllerBoardType BoardType { get; set; }
        public ControlBoardCategory ControlBoardCategory { get; set; }
        public PressureMedium Medium { get; set; }
        public PressureType PType { get; set; }
        public bool IsPumpAssemblySupport { get; set; }
        public bool HasElecPressureRugulator { get; set; }
        public double SupplySourceUpperLimit { get; set; }
        public double SupplySourceTestUpperLimit { get; set; }  //検定専用最高供給限界値
        public bool AccumulatoInflationEnable { get; set; } //蓄圧器蓄圧有効
        public RangeSelectionMode RangeSelectionMode { get; set; }
        public BoardPMType ControllerPMType { get; set; }
        public ControlWorkingPattern ControllerMode { get; set; }
        public bool SetPointLimitsEnable { get; set; }
        public bool ZeroEnable { get; set; }
        public bool AutoZeroEnable { get; set; }
        public bool HeightCorrectionEnable { get; set; }
        public bool TareEnable { get; set; }
        public bool FilterEnable { get; set; }
        public bool SlewRateLimitEnable { get; set; }
        public bool VentSlewRateLimitEnable { get; set; }

        /// <summary>
        /// TargetValue and TargetValueText are filled separately, so changing the number does not
        /// update its text.
        /// </summary>
        public double TargetValue { get; set; }
        public string TargetValueText { get; set; }
        /// <summary>
        /// UnitID, UnitText and UnitName are independent properties, and IsCustomUnit is not tied
        /// to UnitID by any code here.
        /// </summary>
        public int UnitID { get; set; }
        public string UnitText { get; set; }

        public string UnitName { get; set; }
        public bool IsCustomUnit { get; set; }

        public double Value { get; set; }
        public string ValueText { get; set; }
        public double HeightCorrectionValue { get; set; }
        public string HeightCorrectionUnitText { get; set; }
        /// <summary>
        /// IsStabled and IsOverRange are reported flags, not computed from Value, LRV or URV in
        /// this class.
        /// </summary>
        public bool IsStabled { get; set; }
        public bool IsOverRange { get; set; }
        public ControllerRunningStatus ControlStatus { get; set; }
        public int ControlExecutinngProgress { get; set; }
        public int AutoZeroExecutedCount { get; set; }
        public NngManualStepInfo ManualStepInfo { get; set; }
        public bool FrontDoorIsOpened { get; set; }
        public FrontDoorExecuteStage FrontDoorExecuteStage { get; set; }
        public int FrontDoorOpenWaitingSeconds { get; set; }
        public int FrontDoorProgress { get; set; }

        public bool LiveDiagnosisAlarm { get; set; }

        /// <summary>
        /// Each module group (IPMH, IPML, ExtPM) carries an online flag, a value with its text, a
        /// unit id and text, and digit and decimal counts. This class does not clear the value
        /// fields when the online flag is false.
        /// </summary>
        public bool IPMHIsOnline { get; set; }
        public double IPMH_PValue { get; set; }
        public string IPMH_PValueText { get; set; }
        public string IPMH_UnitText { get; set; }
        public int IPMH_Digits { get; set; }
        public int IPMH_Decimals { get; set; }
        public int IPMH_UnitId { get; set; }
        public bool IPMLIsOnline { get; set; }
        public double IPML_PValue { get; set; }
        public string IPML_PValueText { get; set; }
        public string IPML_UnitText { get; set; }
        public int IPML_Digits { get; set; }
        public int IPML_Decimals { get; set; }
        public int IPML_UnitId { get; set; }
        public bool IsExternalModuleOnline { get; set; }
        public double ExtPM_PValue { get; set; }
        public string ExtPM_PValueText { get; set; }
        public string ExtPM_UnitText { get; set; }
        public int ExtPM_Digits { get; set; }
        public int ExtPM_Decimals { get; set; }
        public int ExtPM_UnitId { get; set; }
        /// <summary>
        /// ATM_kPa_Abs is a separate double from ATMPM_PValue; neither is computed from the other
        /// here.
        /// </summary>
        public double ATM_kPa_Abs { get; set; }

        public bool ATMIsOnline { get; set; }
        public BoardPMType ATMType { get; set; }
        public double ATMPM_PValue { get; set; }
        public string ATMPM_PValueText { get; set; }
        public string ATMPM_UnitText { get; set; }
        public string OuterPVText { get; set; }
        public string InnerPVText { get; set; }
        public bool NormalDisplay { get; set; }
        public ExtendInterfaceStatus ExtendInterfaceStatus { get; set; }

        /// <summary>
        /// These explicit false initializers equal the default value of bool, so they do not change
        /// behaviour.
        /// </summary>
        public bool MuteControlEnable { get; set; } = false;
        public bool VolumeTypeIsFixed { get; set; } = false;
        // Display state the UI (027) keeps on its copy of the live data.
        public string ControlModeIconSource { get; set; }
        public string MuteControlconSource { get; set; }
        public string RangeModeIconSource { get; set; }
        public string RangeSelectIconSource { get; set; }
        public string ValueTextColor { get; set; }
        public string UnitTextColor { get; set; }
        public bool ShowVolumeTypeIsFixed { get; set; }
        public bool ControlPressureRateEnable { get; set; }
        public bool VentRateEnable { get; set; }
        public StepMode ManualStepMode { get; set; }
        public string ManualStepValueText { get; set; }
        public double SetPoint { get; set; }
        public string SetPointText { get; set; }
        public bool IsLiquid { get; set; }
        public LiquidCircuitInfo LiquidCircuitInfo { get; set; }
        public BoardLiveData BoardLiveData { get; set; }
        public GasControlInfo GasControlInfo { get; set; }
        public BoardLiveData GasBoardLiveData { get; set; }
        /// <summary>
        /// 累积次数
        /// </summary>
        public List<ExtendInfo> StatisticsInfo { get; set; }
        /// <summary>
        /// 实时信息
        /// </summary>
        public List<ExtendInfo> RealTimeInfo { get; set; }
        /// <summary>
        /// 电流套件
        /// </summary>
        public List<ExtendInfo> ElectricalInfo { get; set; }
        /// <summary>
        /// 电流套件是否链接
        /// </summary>
        public bool ElectricalIsOnline { get; set; }

        /// <summary>
        /// Starts as an empty list, unlike StatisticsInfo, RealTimeInfo and ElectricalInfo, which
        /// stay null until assigned. On a fresh object, this is the only one of those lists that
        /// can be enumerated without a null check.
        /// </summary>
        public List<string> ElectricalUsbDeviceIDList { get; set; } = new List<string>();
        public bool AccumulatorOverRange { get; set; }
        public AutoStepInfo AutoStepInfo { get; set; }
        /// <summary>
        /// 数字压力开关或数字压力变送器
        /// </summary>
        public SwitchCategory PressureSwitchCategory { get; set; }

        /// <summary>
        /// Both diagnosis collections are created with the object, so a fresh LiveData has
        /// non-null, default-constructed collections for important and common users.
        /// </summary>
        public NngDiagnosisCollections ImportanceUsersDiagnosis { get; set; } = new NngDiagnosisCollections();
        public NngDiagnosisCollections CommonUserDiagnosis { get; set; } = new NngDiagnosisCollections();
        public double CalibrationPMValue { get; set; }
        public string CalibrationPMValueText { get; set; }
        public bool CalibrationIsStabled { get; set; }
        /// <summary>
        /// These Digits and Decimals are the object's own counts, separate from the per-module
        /// IPMH_, IPML_ and ExtPM_ counts.
        /// </summary>
        public int Digits { get; set; }
        public int Decimals { get; set; }
        public NngLoadVolumeExpanderInfo LoadVolumeExpanderInfo { get; set; }
        /// <summary>
        /// Raw exception flags; V6Error and V2Error read them only when the array holds exactly six
        /// bytes.
        /// </summary>
        public byte[] ExceptionBytes { get; set; }
        /// <summary>
        /// 是否产生V6错误
        /// </summary>
        public bool V6Error
        {
            // Tests bit 0 of byte index 3: for bytes {0,0,0,0x03,0,0} this returns true, with 0x02
            // at index 3 it returns false, and a null or five-byte array yields false without
            // indexing.
            get
            {
                if (ExceptionBytes != null && ExceptionBytes.Length == 6)
                {
                    return (ExceptionBytes[3] & 0x01) == 0x01;
                }
                else
                    return false;
            }
        }
        /// <summary>
        /// 是否产生V2错误
        /// </summary>
        public bool V2Error
        {
            // Tests bit 1 of the same byte at index 3, independently of V6Error: 0x02 or 0x03
            // there gives true, 0x01 gives false, and any array whose length is not six gives
            // false.
            get
            {
                if (ExceptionBytes != null && ExceptionBytes.Length == 6)
                {
                    return (ExceptionBytes[3] & 0x02) == 0x02;
                }
                else
                    return false;
            }
        }

    }


}
