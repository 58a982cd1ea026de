/*
 * Decodes the liquid board's live-data reply into one object. The reply has a fixed main part,
 * read field by field, and then a tail whose layout depends on the reply type and fills one of
 * several sub-block classes. TryParse first checks the total length against TailLength, then walks
 * a running offset through the main part, then reads the tail for the reply's type. A static
 * last-result instance is shared by every parse, so the sub-blocks a reply does not carry are
 * taken by reference from the previous successful parse. The bit-flag properties and the ILiveData
 * members only read the stored bytes and floats.
 */
using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.Common.Enum;
using IXVOTRA.Common.Enum.Device.Controller;
using Obdalio.Core;
using Obdalio.Core.Switch;
using Obdalio.DotNetEx;

namespace IXVOTRA.BLL.Controller.Liquid.Board
{
    /// <summary>
    /// Reply block of the liquid live-data poll (CPPI 517, request [type, expander info]); numbers big-endian.
    /// Every reply starts with the 58-byte main part, in the field order of OperationLivedata_Liquid:
    /// 0 type, 1 CtrlStatus, 2 progress, 3 controlling module (0 IPMH, 1 IPML, 2 EPM), 4 ModulesStatus,
    /// f32 at 5 controlling module raw pressure, 9 pressure type (0 G, 1 A); f32 at 10 Pressure, 14 Target,
    /// 18 pump source, 22 supercharge front, 26 piston position, 30 IPMH in its own type, 34 ExtA, 38 ExtB,
    /// 42 atmosphere; 46 ATM reference, 47 SwitchByte; f32 at 48 SwitchActionValue, 52 external vent ratio;
    /// 56 ExpanderInfo, 57 ExpanderStep. The tail follows the type: Normal the exception bytes (any count),
    /// Calibration 5 f32 (CalibrationLiveData), Voltage 8 f32, Temperature 1 f32, Current 6 f32,
    /// CtrlInformation 2 f32 + u8 + 8 f32, CtrlDataInfo as ControlDataInfosLiveData (38 + 4n bytes).
    /// ModulesStatus bits: 0 IPMH, 1 IPML, 2 EPM A, 3 barometer online, 5 front door open, 6 controlling module
    /// chosen automatically, 7 controlling module changing. ExpanderInfo bits: 0 expander driven by the board,
    /// 1 expander valve on, 2 piston position sensor offline, 3 board output stopped, 4-7 expander error code.
    /// SwitchByte: low two bits 3 = switch active, bits 4-7 the switching value type.
    /// The sub-blocks a reply does not carry keep the last value received (never null).
    /// </summary>
    public class LiquidBoardLiveData : ILiveData
    {
        /// <summary>
        /// Byte count of the main part; the reads in TryParse end exactly here, so the tail always
        /// starts at this offset.
        /// </summary>
        public const int MainLength = 58;
        /// <summary>
        /// The most recent successful parse; it starts as a blank instance whose sub-blocks are
        /// empty objects. It supplies the carried-over sub-blocks and is replaced only when
        /// TryParse returns true.
        /// </summary>
        static LiquidBoardLiveData _Last = new LiquidBoardLiveData();

        public LiquidBoardLiveDataType LiveDataType { get; set; }
        public ControllerRunningStatus CtrlStatus { get; set; }
        public byte CtrlExecutingProgress { get; set; }
        public byte CurrentCtrlModuleIndex { get; set; }
        public byte ModulesStatus { get; set; }
        public float CurrentCtrlModulePressureRaw { get; set; }
        public PressureType CtrllingPressureType { get; set; }
        public float Pressure { get; set; }
        public float Target { get; set; }
        public float PumpSourcePressure { get; set; }
        public float SuperchargeFrontPressure { get; set; }
        public float PistonPosition { get; set; }
        public float IPMH_kPa_InnerPType { get; set; }
        public float ExtAPressure { get; set; }
        public float ExtBPressure { get; set; }
        public float Atmosphere { get; set; }
        public byte AtmReferenceValue { get; set; }
        public byte SwitchByte { get; set; }
        public float SwitchActionValue { get; set; }
        public float ExternalVentValveOpendRatio { get; set; }
        public byte ExpanderInfo { get; set; }
        public ExpanderStepEnum ExpanderStep { get; set; }

        /// <summary>Set when the frame came from the forward tool (SetInternalLiveData), not from a poll.</summary>
        public bool IsToolTrans { get; set; }

        /// <summary>
        /// The sub-blocks have private setters so that only TryParse assigns them, either fresh
        /// from a matching reply or copied by reference from the last result.
        /// </summary>
        public CalibrationLiveData CalibrationData { get; private set; } = new CalibrationLiveData();
        public LiquidVoltageLiveData VoltageData { get; private set; } = new LiquidVoltageLiveData();
        public LiquidTemperatureLiveData TemperatureData { get; private set; } = new LiquidTemperatureLiveData();
        public LiquidCurrentLiveData CurrentData { get; private set; } = new LiquidCurrentLiveData();
        public CtrlInformationLiveData CtrlInformationData { get; private set; } = new CtrlInformationLiveData();
        public ControlDataInfosLiveData CtrlDataInfos { get; private set; } = new ControlDataInfosLiveData();
        public LiquidBoardLiveDataException Exception { get; private set; } = new LiquidBoardLiveDataException(new byte[0]);

        /// <summary>
        /// Tests bit n of b; for example, ModulesStatus 0x45 gives IPMH online (bit 0), EPM A
        /// online (bit 2) and automatic module choice (bit 6).
        /// </summary>
        bool Bit(byte b, int n) => (b & (1 << n)) != 0;
        public bool IPMHOnline => Bit(ModulesStatus, 0);
        public bool IPMLOnline => Bit(ModulesStatus, 1);
        public bool EPMAOnline => Bit(ModulesStatus, 2);
        public bool HighBarmometerOnline => Bit(ModulesStatus, 3);
        public bool IsFrontDoorOpened => Bit(ModulesStatus, 5);
        public bool IsCtrlModuleAuto => Bit(ModulesStatus, 6);
        public bool IsCtrlModuleChanging => Bit(ModulesStatus, 7);
        /// <summary>
        /// A new array is built on each read, in the order IPMH, IPML.
        /// </summary>
        public bool[] IPMOnlineStatuses => new[] { IPMHOnline, IPMLOnline };
        public bool ExpanderByCtrlBoard => Bit(ExpanderInfo, 0);
        public bool ExpanderValveRuningState => Bit(ExpanderInfo, 1);
        public bool ExpanderPistonPositionIsOffline => Bit(ExpanderInfo, 2);
        public bool IsBoardStopOutput => Bit(ExpanderInfo, 3);
        /// <summary>
        /// The upper four bits read as a number: ExpanderInfo 0xA5 gives 10.
        /// </summary>
        public int ExpanderErrorCode => ExpanderInfo >> 4;
        public bool ExpandperExecuting => ExpanderStep != ExpanderStepEnum.None;
        /// <summary>
        /// Gives 1 only when both low bits are set: SwitchByte 0x23 gives 1 and switching type 2,
        /// while 0x21 gives 0.
        /// </summary>
        public int SwitchTestSignalLevel => (SwitchByte & 0x03) == 0x03 ? 1 : 0;
        public SwitchingValueType SwitchingValueType => (SwitchingValueType)(SwitchByte >> 4);

        ControllerRunningStatus ILiveData.ControlStatus => CtrlStatus;
        PressureType ILiveData.ControllingPressureType => CtrllingPressureType;
        int ILiveData.ControlExecutinngProgress => CtrlExecutingProgress;
        double ILiveData.Pressure_kPa => Pressure;
        double ILiveData.Target_kPa => Target;
        double ILiveData.Supply_kPa => PumpSourcePressure;
        /// <summary>
        /// The liquid reply carries no such value, so NaN is returned.
        /// </summary>
        double ILiveData.VSupply_kPa => double.NaN;
        double ILiveData.BPMPressure_kPa_Abs => Atmosphere;

        /// <summary>
        /// Returns false with a null result, leaving the last result untouched, when the block is
        /// too short or its tail does not fit the type. Otherwise it builds a new object, stores it
        /// as the last result and returns true.
        /// </summary>
        public static bool TryParse(byte[] block, out LiquidBoardLiveData liveData)
        {
            liveData = null;
            if (block == null || block.Length < MainLength)
                return false;
            var type = (LiquidBoardLiveDataType)block[0];
            int tail = block.Length - MainLength;
            // TailLength gives null for Normal, so any tail passes. Other types need an exact
            // match, except that CtrlDataInfo also accepts extra 4-byte values: a 108-byte block
            // has tail 50, and 50 - 38 = 12 is a multiple of 4, so it is taken, while tail 51 is
            // rejected. Types not listed in TailLength need a tail of 0.
            if (TailLength(type) is int n && n != tail && !(type == LiquidBoardLiveDataType.CtrlDataInfo && tail >= n && (tail - n) % 4 == 0))
                return false;
            // Running offset shared by F and the byte reads below. It starts after the five
            // leading bytes and must advance in field order: 5 raw pressure, 9 type, 10 to 42 nine
            // floats, 46 and 47 bytes, 48 and 52 floats, 56 and 57 bytes, ending at 58.
            int i = 5;
            // Reads a big-endian float at the offset and moves the offset on by 4.
            float F() { var v = XBitConverter.ToSingle(block, i, false); i += 4; return v; }
            // Read once, so every carried-over sub-block comes from the same earlier result.
            var last = _Last;
            var d = new LiquidBoardLiveData
            {
                LiveDataType = type,
                CtrlStatus = (ControllerRunningStatus)block[1],
                CtrlExecutingProgress = block[2],
                CurrentCtrlModuleIndex = block[3],
                ModulesStatus = block[4],
                CurrentCtrlModulePressureRaw = F(),
                CalibrationData = last.CalibrationData, VoltageData = last.VoltageData, TemperatureData = last.TemperatureData,
                CurrentData = last.CurrentData, CtrlInformationData = last.CtrlInformationData, CtrlDataInfos = last.CtrlDataInfos,
                Exception = last.Exception,
            };
            // The initializer has already called F once, so i is 9 here.
            d.CtrllingPressureType = (PressureType)block[i++];
            d.Pressure = F(); d.Target = F(); d.PumpSourcePressure = F(); d.SuperchargeFrontPressure = F();
            d.PistonPosition = F(); d.IPMH_kPa_InnerPType = F(); d.ExtAPressure = F(); d.ExtBPressure = F(); d.Atmosphere = F();
            d.AtmReferenceValue = block[i++];
            d.SwitchByte = block[i++];
            d.SwitchActionValue = F();
            d.ExternalVentValveOpendRatio = F();
            d.ExpanderInfo = block[i++];
            d.ExpanderStep = (ExpanderStepEnum)block[i++];
            // Each case replaces only its own sub-block with a new object read from offset 58; the
            // others keep the references taken from the last result.
            switch (type)
            {
                case LiquidBoardLiveDataType.Normal:
                    // Copies the whole tail as exception bytes. A Normal reply with no tail gives
                    // an empty array, which then reports no exception bit.
                    var bytes = new byte[tail];
                    Array.Copy(block, i, bytes, 0, tail);
                    d.Exception = new LiquidBoardLiveDataException(bytes);
                    break;
                case LiquidBoardLiveDataType.Calibration:
                    // The calibration and CtrlDataInfo blocks are filled by their own Parse
                    // methods from offset i; their lengths were already checked against
                    // TailLength.
                    d.CalibrationData = new CalibrationLiveData();
                    CalibrationLiveData.Parse(d.CalibrationData, block, i);
                    break;
                case LiquidBoardLiveDataType.Voltage:
                    d.VoltageData = new LiquidVoltageLiveData { PowerVoltage = F(), P24V = F(), P12V = F(), P7V = F(), P5VForCtrlingModule = F(), P7VForExtModule = F(), P5V = F(), Grating5V = F() };
                    break;
                case LiquidBoardLiveDataType.Temperature:
                    d.TemperatureData = new LiquidTemperatureLiveData { CtrlBoardTemperature = F() };
                    break;
                case LiquidBoardLiveDataType.Current:
                    d.CurrentData = new LiquidCurrentLiveData { PumpCurrent = F(), IsolationValveCurrent = F(), LinValveCurrent = F(), LoutValveCurrent = F(), HinValveCurrent = F(), HoutValveCurrent = F() };
                    break;
                case LiquidBoardLiveDataType.CtrlInformation:
                    // Field order follows the reply: two floats, the valve byte, then eight
                    // floats, 41 bytes in all.
                    var c = new CtrlInformationLiveData { ControlPMLPressure = F(), ControlPMHPressure = F() };
                    c.OpenCloseValves = block[i++];
                    c.ControlValveVinL = F(); c.ControlValveVoutL = F(); c.ControlValveVinH = F(); c.ControlValveVoutH = F();
                    c.PumpSourceOutput = F(); c.PistonOutput = F(); c.PumpSpeed = F(); c.PistonSpeed = F();
                    d.CtrlInformationData = c;
                    break;
                case LiquidBoardLiveDataType.CtrlDataInfo:
                    d.CtrlDataInfos = new ControlDataInfosLiveData();
                    ControlDataInfosLiveData.Parse(d.CtrlDataInfos, block, i);
                    break;
            }
            // The new result becomes the source of the carried-over sub-blocks for the next parse.
            liveData = _Last = d;
            return true;
        }

        /// <summary>Bytes after the main part for a reply of this type (CtrlDataInfo: without its values; Normal: null, any).</summary>
        public static int? TailLength(LiquidBoardLiveDataType type) => type switch
        {
            LiquidBoardLiveDataType.Calibration => 20,
            LiquidBoardLiveDataType.Voltage => 32,
            LiquidBoardLiveDataType.Temperature => 4,
            LiquidBoardLiveDataType.Current => 24,
            LiquidBoardLiveDataType.CtrlInformation => 41,
            LiquidBoardLiveDataType.CtrlDataInfo => 38,
            LiquidBoardLiveDataType.Normal => null,
            _ => 0,
        };
    }

    /// <summary>
    /// Filled from a Voltage reply in this property order: 8 floats, 32 bytes.
    /// </summary>
    public class LiquidVoltageLiveData
    {
        public float PowerVoltage { get; set; }
        public float P24V { get; set; }
        public float P12V { get; set; }
        public float P7V { get; set; }
        public float P5VForCtrlingModule { get; set; }
        public float P7VForExtModule { get; set; }
        public float P5V { get; set; }
        public float Grating5V { get; set; }
    }

    public class LiquidTemperatureLiveData
    {
        public float CtrlBoardTemperature { get; set; }
    }

    /// <summary>
    /// Filled from a Current reply in this property order: six floats, 24 bytes.
    /// </summary>
    public class LiquidCurrentLiveData
    {
        public float PumpCurrent { get; set; }
        public float IsolationValveCurrent { get; set; }
        public float LinValveCurrent { get; set; }
        public float LoutValveCurrent { get; set; }
        public float HinValveCurrent { get; set; }
        public float HoutValveCurrent { get; set; }
    }

    /// <summary>
    /// Filled from a CtrlInformation reply in the order shown, with the valve byte between the
    /// second and third floats.
    /// </summary>
    public class CtrlInformationLiveData
    {
        public float ControlPMLPressure { get; set; }
        public float ControlPMHPressure { get; set; }
        public byte OpenCloseValves { get; set; }
        public float ControlValveVinL { get; set; }
        public float ControlValveVoutL { get; set; }
        public float ControlValveVinH { get; set; }
        public float ControlValveVoutH { get; set; }
        public float PumpSourceOutput { get; set; }
        public float PistonOutput { get; set; }
        public float PumpSpeed { get; set; }
        public float PistonSpeed { get; set; }
    }

    /// <summary>Exception bytes of the liquid board, as the Normal live-data reply carries them.</summary>
    public class LiquidBoardLiveDataException
    {
        /// <summary>
        /// Tail bytes of a Normal reply; the liquid diagnosis maps bit n of these bytes to the n-th
        /// board exception code.
        /// </summary>
        public byte[] _exceptionBytes;

        public LiquidBoardLiveDataException(byte[] exceptionBytes)
        {
            _exceptionBytes = exceptionBytes;
        }
    }
}
