/*
 * Turns one reply block into a new object: it checks the block length against the type byte, then
 * reads the floats in order with a local cursor. A static _Last holds the previous successful
 * result, so sub-blocks that this reply lacks are carried over from it, and every successful parse
 * replaces it. The other members decode the status, output and switch bytes bit by bit, and the
 * explicit ILiveData members expose the main values as doubles.
 */
using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.Common.Enum;
using IXVOTRA.Common.Protobuf;
using Obdalio.Core;
using Obdalio.Core.Switch;
using Obdalio.DotNetEx;

namespace IXVOTRA.BLL.Controller.Gas.Board
{
    /// <summary>
    /// Reply block of the gas live-data poll (CPPI 500, request [type, flags bit0 = stable]); numbers big-endian.
    /// Every reply starts with the 62-byte main part, in the field order of OperationLivedata_Gas:
    /// 0 type, 1 CtrlStatus, 2 progress, 3 controlling module (0 IPMH, 1 IPML, 2 EPM), 4 ModulesStatus,
    /// 5 pressure type (0 G, 1 A); f32 at 6 Target, 10 Pressure, 14 IPMH, 18 IPML, 22 PSupply, 26 VSupply, 30 EPM,
    /// 34 BPM abs, 38 VIn, 42 VOut, 46 PumpPWM; 50 DO1, 51 DO2, 52 DI, 53 SwitchStatusByte; f32 at 54 SwitchActionValue,
    /// 58 external vent ratio. The tail follows the type: Calibration 6 f32, Voltage 10 f32, Temperature 2 f32,
    /// Current 1 f32, Exception 8 bytes, All all five in that order, other types none.
    /// ModulesStatus bits: 0 IPMH, 1 IPML, 2 EPM, 3 outer BPM, 4 inner BPM, 5 positive supply, 6 vacuum supply online,
    /// 7 controlling module changing. DO1 bits: 0 vent valve, 1-6 V1..V6, 7 IV. DI bit0: front door open.
    /// SwitchStatusByte: low two bits 3 = switch active, bits 4-7 the switching value type.
    /// The sub-blocks a reply does not carry keep the last value received (never null).
    /// </summary>
    public class GasBoardLiveData : ILiveData
    {
        /// <summary>
        /// 6 single bytes, 11 floats (44 bytes) up to offset 50, 4 bytes up to 54, then 2 floats,
        /// giving 62.
        /// </summary>
        public const int MainLength = 62;
        /// <summary>
        /// Starts with default sub-blocks, so types not yet received read as zero values rather
        /// than null.
        /// </summary>
        static GasBoardLiveData _Last = new GasBoardLiveData();

        public GasBoardLiveDataType LiveDataType { get; set; }
        public ControllerRunningStatus CtrlStatus { get; set; }
        public byte CtrlExecutingProgress { get; set; }
        public byte CurrentCtrlModuleIndex { get; set; }
        public byte ModulesStatus { get; set; }
        public PressureType CtrllingPressureType { get; set; }
        public float Target { get; set; }
        public float Pressure { get; set; }
        public float HighPMPressure_kPa { get; set; }
        public float LowPMPressure_kPa { get; set; }
        public float PSupply_kPa { get; set; }
        public float VSupply_kPa { get; set; }
        public float ExtPMPressure_kPa { get; set; }
        public float BPMPressure_kPa_Abs { get; set; }
        public float VIn { get; set; }
        public float VOut { get; set; }
        public float PumpPWM { get; set; }
        public byte DO1 { get; set; }
        public byte DO2 { get; set; }
        public byte DI { get; set; }
        public byte SwitchStatusByte { get; set; }
        public float SwitchActionValue { get; set; }
        public float ExtVentValveOpenedRatio { get; set; }
        /// <summary>
        /// Another spelling for the same value.
        /// </summary>
        public float ExternalVentValveOpendRatio => ExtVentValveOpenedRatio;

        public GasCalibrationLiveData CalibrationData { get; private set; } = new GasCalibrationLiveData();
        public GasVoltageLiveData VoltageData { get; private set; } = new GasVoltageLiveData();
        public GasTemperatureLiveData TemperatureData { get; private set; } = new GasTemperatureLiveData();
        public GasCurrentLiveData CurrentData { get; private set; } = new GasCurrentLiveData();
        /// <summary>
        /// Sized to Length, so the byte indexers stay in range before a real exception block
        /// arrives.
        /// </summary>
        public GasBoardLiveDataException Exception { get; private set; } = new GasBoardLiveDataException(new byte[GasBoardLiveDataException.Length]);

        /// <summary>
        /// n counts from the least significant bit.
        /// </summary>
        bool Bit(byte b, int n) => (b & (1 << n)) != 0;
        public bool IPMHOnline => Bit(ModulesStatus, 0);
        public bool IPMLOnline => Bit(ModulesStatus, 1);
        public bool EPMOnline => Bit(ModulesStatus, 2);
        public bool BPMOuterOnline => Bit(ModulesStatus, 3);
        public bool BPMInnerOnline => Bit(ModulesStatus, 4);
        public bool PSupplyOnline => Bit(ModulesStatus, 5);
        public bool VSupplyOnline => Bit(ModulesStatus, 6);
        public bool IsCtrlModuleChanging => Bit(ModulesStatus, 7);
        /// <summary>
        /// Order is IPMH first, then IPML.
        /// </summary>
        public bool[] IPMOnlineStatuses => new[] { IPMHOnline, IPMLOnline };
        public bool IsFrontDoorOpened => Bit(DI, 0);
        /// <summary>
        /// 1 only when both low bits are set; 0x01 or 0x02 alone gives 0.
        /// </summary>
        public int SwitchTestSignalLevel => (SwitchStatusByte & 0x03) == 0x03 ? 1 : 0;
        /// <summary>
        /// The shift leaves bits 4-7 as a value from 0 to 15.
        /// </summary>
        public SwitchingValueType SwitchingValueType => (SwitchingValueType)(SwitchStatusByte >> 4);
        public bool VVentState => Bit(DO1, 0);
        public bool V1State => Bit(DO1, 1);
        public bool V2State => Bit(DO1, 2);
        public bool V3State => Bit(DO1, 3);
        public bool V4State => Bit(DO1, 4);
        public bool V5State => Bit(DO1, 5);
        public bool V6State => Bit(DO1, 6);
        public bool IVState => Bit(DO1, 7);

        /// <summary>
        /// Explicit implementations map the interface names onto the gas field names; the floats
        /// widen to double.
        /// </summary>
        ControllerRunningStatus ILiveData.ControlStatus => CtrlStatus;
        PressureType ILiveData.ControllingPressureType => CtrllingPressureType;
        int ILiveData.ControlExecutinngProgress => CtrlExecutingProgress;
        double ILiveData.Pressure_kPa => Pressure;
        double ILiveData.Target_kPa => Target;
        double ILiveData.Supply_kPa => PSupply_kPa;
        double ILiveData.VSupply_kPa => VSupply_kPa;
        double ILiveData.BPMPressure_kPa_Abs => BPMPressure_kPa_Abs;

        public static bool TryParse(byte[] block, out GasBoardLiveData liveData)
        {
            liveData = null;
            if (block == null || block.Length < MainLength)
                return false;
            var type = (GasBoardLiveDataType)block[0];
            // An unknown type has no tail, so its block must be exactly 62 bytes.
            int tail = TailLength(type);
            // The length must match exactly: a Voltage reply needs 62 + 40 = 102 bytes; on failure
            // liveData stays null and _Last is unchanged.
            if (block.Length != MainLength + tail)
                return false;
            // The floats start after the six single-byte fields.
            int i = 6;
            // Each call reads four bytes at i and moves i forward by four, so the order of the
            // calls decides which field gets which offset.
            float F() { var v = XBitConverter.ToSingle(block, i, false); i += 4; return v; }
            // A snapshot of the previous result, from which the sub-blocks are carried over.
            var last = _Last;
            // The initializer runs in written order, so the F() calls read offsets 6 to 46 in the
            // listed order; reordering them would swap fields.
            var d = new GasBoardLiveData
            {
                LiveDataType = type,
                CtrlStatus = (ControllerRunningStatus)block[1],
                CtrlExecutingProgress = block[2],
                CurrentCtrlModuleIndex = block[3],
                ModulesStatus = block[4],
                CtrllingPressureType = (PressureType)block[5],
                Target = F(), Pressure = F(), HighPMPressure_kPa = F(), LowPMPressure_kPa = F(),
                PSupply_kPa = F(), VSupply_kPa = F(), ExtPMPressure_kPa = F(), BPMPressure_kPa_Abs = F(),
                VIn = F(), VOut = F(), PumpPWM = F(),
                DO1 = block[50], DO2 = block[51], DI = block[52], SwitchStatusByte = block[53],
                CalibrationData = last.CalibrationData, VoltageData = last.VoltageData,
                TemperatureData = last.TemperatureData, CurrentData = last.CurrentData, Exception = last.Exception,
            };
            // The cursor is set past the four byte fields at 50-53, because F only advances over
            // floats.
            i = 54;
            // After these two reads i is 62, the start of the tail.
            d.SwitchActionValue = F();
            d.ExtVentValveOpenedRatio = F();
            // For All, the checks below run in the tail's order and each one consumes its bytes in
            // turn, so the voltage block starts at 62 + 24 = 86.
            bool all = type == GasBoardLiveDataType.All;
            if (all || type == GasBoardLiveDataType.Calibration)
                d.CalibrationData = new GasCalibrationLiveData { IPMHRaw_kPa = F(), IPMLRaw_kPa = F(), BPMRaw_kPa = F(), PSupplyRaw_kPa = F(), VSupplyRaw_kPa = F(), EPMRaw_kPa = F() };
            if (all || type == GasBoardLiveDataType.Voltage)
                d.VoltageData = new GasVoltageLiveData
                {
                    VCC_D24V = F(), VCC_D12V = F(), VCC_D12V_ADJ = F(), VCC_D7V = F(), VCC_SOURCE_CDP7V = F(),
                    VCC_SOURCE_CDP7V1 = F(), VCC_CDP7V = F(), VCC_EX_CDP7V = F(), VCC_D5V = F(), A_3V3 = F(),
                };
            if (all || type == GasBoardLiveDataType.Temperature)
                d.TemperatureData = new GasTemperatureLiveData { PumpRPM = F(), SensorValveTerminalTemperature = F() };
            if (all || type == GasBoardLiveDataType.Current)
                d.CurrentData = new GasCurrentLiveData { PumpBlockingsCurrent = F() };
            if (all || type == GasBoardLiveDataType.Exception)
            {
                var bytes = new byte[GasBoardLiveDataException.Length];
                // i is 62 for an Exception reply and 62 + 76 = 138 for All.
                Array.Copy(block, i, bytes, 0, bytes.Length);
                d.Exception = new GasBoardLiveDataException(bytes);
            }
            // Becomes the new _Last only after a complete parse.
            liveData = _Last = d;
            return true;
        }

        /// <summary>Bytes after the main part for a reply of this type.</summary>
        public static int TailLength(GasBoardLiveDataType type) => type switch
        {
            GasBoardLiveDataType.Calibration => 24,
            GasBoardLiveDataType.Voltage => 40,
            GasBoardLiveDataType.Temperature => 8,
            GasBoardLiveDataType.Current => 4,
            GasBoardLiveDataType.Exception => GasBoardLiveDataException.Length,
            GasBoardLiveDataType.All => 24 + 40 + 8 + 4 + GasBoardLiveDataException.Length,
            _ => 0,
        };
    }

    /// <summary>
    /// The six raw readings of the calibration tail, 24 bytes in declared order.
    /// </summary>
    public class GasCalibrationLiveData
    {
        public float IPMHRaw_kPa { get; set; }
        public float IPMLRaw_kPa { get; set; }
        public float BPMRaw_kPa { get; set; }
        public float PSupplyRaw_kPa { get; set; }
        public float VSupplyRaw_kPa { get; set; }
        public float EPMRaw_kPa { get; set; }
    }

    /// <summary>
    /// Ten supply voltages, 40 bytes in declared order.
    /// </summary>
    public class GasVoltageLiveData
    {
        public float VCC_D24V { get; set; }
        public float VCC_D12V { get; set; }
        public float VCC_D12V_ADJ { get; set; }
        public float VCC_D7V { get; set; }
        public float VCC_SOURCE_CDP7V { get; set; }
        public float VCC_SOURCE_CDP7V1 { get; set; }
        public float VCC_CDP7V { get; set; }
        public float VCC_EX_CDP7V { get; set; }
        public float VCC_D5V { get; set; }
        public float A_3V3 { get; set; }
    }

    /// <summary>
    /// Two floats, the 8-byte temperature tail.
    /// </summary>
    public class GasTemperatureLiveData
    {
        public float PumpRPM { get; set; }
        public float SensorValveTerminalTemperature { get; set; }
    }

    /// <summary>
    /// One float, the 4-byte current tail.
    /// </summary>
    public class GasCurrentLiveData
    {
        public float PumpBlockingsCurrent { get; set; }
    }

    /// <summary>
    /// Exception block of the gas live data, 8 bytes: states (CommonAbnormalState) of 0 IPMH, 1 IPML, 2 EPM,
    /// 3 positive supply module, 4 vacuum supply module; 5 flags (bit0 auto-tune needed, bit1 pump over current);
    /// 6 positive and 7 vacuum supply source state (0 normal, 1 too high, 2 too low, 3 abnormal).
    /// </summary>
    public class GasBoardLiveDataException
    {
        /// <summary>
        /// Used both for the default array and for the number of bytes TryParse copies.
        /// </summary>
        public const int Length = 8;
        /// <summary>
        /// The array is kept as passed, not copied; TryParse passes a freshly copied array.
        /// </summary>
        public byte[] _exceptionBytes;

        public GasBoardLiveDataException(byte[] exceptionBytes)
        {
            _exceptionBytes = exceptionBytes;
        }

        /// <summary>
        /// Each state is one byte at a fixed index, cast without a range check.
        /// </summary>
        public CommonAbnormalState PMHState => (CommonAbnormalState)_exceptionBytes[0];
        public CommonAbnormalState PMLState => (CommonAbnormalState)_exceptionBytes[1];
        public CommonAbnormalState EXPAState => (CommonAbnormalState)_exceptionBytes[2];
        public CommonAbnormalState SupplyPMState => (CommonAbnormalState)_exceptionBytes[3];
        public CommonAbnormalState VacuumPMState => (CommonAbnormalState)_exceptionBytes[4];
        /// <summary>
        /// Bit 0 and bit 1 of the same flags byte are independent.
        /// </summary>
        public bool NeedAutoTune => (_exceptionBytes[5] & 0x01) != 0;
        public bool PumpOverCurrent => (_exceptionBytes[5] & 0x02) != 0;
        /// <summary>
        /// The raw source state number, 0 to 3 as listed above.
        /// </summary>
        public int SupplySourceState => _exceptionBytes[6];
        public int VacuumSourceState => _exceptionBytes[7];
    }
}
