// Stand-in for the control board (a device): it answers the iCPPI telegrams of the gas or the liquid code map
// and the pressure modules behind it (internal high module 0x81, on the liquid board also the internal low module
// 0x82, and the barometer 0x85) through the board's proxy code, and keeps a simple plant: run mode, target, slew
// rate, the pressure ramping toward the target each tick, vent to ambient, module online bits, front door closed,
// a factory-set product range (CPPI 512), and on the liquid board the pump source with its gas accumulator
// (precharge 4000 kPa): the pump started by the valve command (535) charges it, exhaust and vent drain it, and the
// CtrlDataInfo live data carries its samples, 6 ms apart, newest first. Replies echo the code; a bad value or an unknown
// code answers with the error bit (bit15) and a 2-byte error code (1 unknown code, 2 bad value, 107 no data).
// The live-data replies follow the layouts written in 014 GasBoardLiveData and 015 LiquidBoardLiveData (same
// field order, same bit meanings); keep both places in step.
using System.Text;
using Obdalio.DotNetEx;
using Obdalio.Protocols.Cppi;

namespace IXVOTRA.BoardSimulator
{
    public class BoardSimulator
    {
        const byte Measure = 0, Control = 1, Vent = 2, Exhaust = 7, ManualControl = 8;
        const ushort ErrUnknownCode = 1, ErrBadValue = 2, ErrNoData = 107;
        /// <summary>Codes the program defines for the board (009 CppiCommands, 013 ControlBoard).</summary>
        const ushort LoaderVersion = 240, FirmwareVersion = 241, HardwareVersion = 242, FirmwareVersionEx = 243,
            GetSerialNumber = 244, SetSerialNumber = 245;
        const float Atmosphere_kPa = 101.325f;

        readonly object _Lock = new object();
        readonly Dictionary<byte, ModuleSimulator> _Modules = new Dictionary<byte, ModuleSimulator>();
        readonly Dictionary<string, byte[]> _Stored = new Dictionary<string, byte[]>();
        readonly Dictionary<(byte, int), byte> _FeRAM = new Dictionary<(byte, int), byte>();

        byte _Mode = Measure, _Progress = 100, _CtrlModule, _PressureType, _Valves;
        bool _AutoModule = true;
        float _Pressure_kPa_G, _Start_kPa_G, _Target_kPa_G, _SlewRate = 1000, _VentRate = 1000, _ExtVentRatio, _PumpCurrent = 3;
        const float Precharge_kPa_G = 4000, LineFill_kPa_s = 3000, GasFill_per_s = 0.03f, Relief_kPa_G = 6000, Working_kPa_G = 4500, Drain_kPa_s = 5000;
        readonly System.Diagnostics.Stopwatch _Clock = System.Diagnostics.Stopwatch.StartNew();
        float _Supply_kPa_G = Working_kPa_G, _PumpFrom_kPa_G;
        long _PumpOnMs = -1, _LastSampleMs;
        string _SerialNumber = "SIM0001";

        public BoardSimulator(bool isLiquid)
        {
            IsLiquid = isLiquid;
            Category = isLiquid ? "IXVOTRA-HPL" : "IXVOTRA-HP";
            MaxPressure_kPa_G = isLiquid ? 70000 : 7000;
            AddModule(new ModuleSimulator(0x81, "CDP 7:6:0", "SIM81", FormattableString.Invariant($"{(isLiquid ? 0 : -100)}KPA:{MaxPressure_kPa_G}KPA:G:3"), () => _Pressure_kPa_G));
            if (isLiquid)
                AddModule(new ModuleSimulator(0x82, "CDP 7:6:0", "SIM82", "0KPA:7000KPA:G:3", () => _Pressure_kPa_G));
            // The barometer here always reads standard atmosphere, 101.325 kPa absolute, whereas a
            // real barometer module follows the ambient pressure around it.
            AddModule(new ModuleSimulator(0x85, "DPS 2:1:0", "SIM85", "70KPA:120KPA:A:3", () => Atmosphere_kPa));
            // Product range as the factory writes it (511): kPa abs low, high, control parameter (gas 1 = pump
            // assembly; liquid 2 = oil/other medium), CRC16 of those 9 bytes.
            var range = Floats(isLiquid ? Atmosphere_kPa : Atmosphere_kPa - 95, MaxPressure_kPa_G + Atmosphere_kPa).Concat(new byte[] { (byte)(isLiquid ? 2 : 1) }).ToArray();
            _Stored["512"] = range.Concat(XBitConverter.GetBytes((ushort)Obdalio.Check.CRC.CRC16.CCITT_FALSE.CheckSum(range), false)).ToArray();
        }

        public bool IsLiquid { get; }

        /// <summary>The category the firmware version reports (019 ControlBoardCategory after '-' becomes '_').</summary>
        public string Category { get; }

        public float MaxPressure_kPa_G { get; }

        public ushort ModuleProxyCode => (ushort)(IsLiquid ? 0x15 : 100);

        public void AddModule(ModuleSimulator module)
        {
            lock (_Lock)
                _Modules[module.Address] = module;
        }

        /// <summary>Advances the plant by seconds: the pressure moves toward the goal of the run mode at its rate.</summary>
        public void Tick(double seconds)
        {
            lock (_Lock)
            {
                if (_PumpOnMs >= 0)
                    _Supply_kPa_G = SupplyAt(_Clock.ElapsedMilliseconds);
                float goal, rate;
                if (_Mode == Control) { goal = _Target_kPa_G; rate = _SlewRate; }
                else if (_Mode == Vent || _Mode == Exhaust) { goal = 0; rate = _VentRate; }
                else return;
                float drain = (float)(Drain_kPa_s * seconds), supplyGoal = _Mode == Control ? Working_kPa_G : 0;
                _Supply_kPa_G = Math.Abs(supplyGoal - _Supply_kPa_G) <= drain ? supplyGoal : _Supply_kPa_G + Math.Sign(supplyGoal - _Supply_kPa_G) * drain;
                float step = (float)(rate * seconds), left = goal - _Pressure_kPa_G;
                _Pressure_kPa_G = Math.Abs(left) <= step ? goal : _Pressure_kPa_G + Math.Sign(left) * step;
                float span = Math.Abs(goal - _Start_kPa_G);
                _Progress = span == 0 ? (byte)100 : (byte)Math.Round(100 * (1 - Math.Abs(goal - _Pressure_kPa_G) / span));
            }
        }

        /// <summary>
        /// Pump source pressure at a time while the pump runs: the lines fill at LineFill_kPa_s up to the precharge,
        /// then the accumulator's gas is compressed (p_abs * volume constant, gas volume shrinking at GasFill_per_s),
        /// up to the relief pressure.
        /// </summary>
        float SupplyAt(long ms)
        {
            if (_PumpOnMs < 0)
                return _Supply_kPa_G;
            double t = Math.Max(0, ms - _PumpOnMs) / 1000.0, p0 = Precharge_kPa_G + Atmosphere_kPa;
            if (_PumpFrom_kPa_G + LineFill_kPa_s * t < Precharge_kPa_G)
                return (float)(_PumpFrom_kPa_G + LineFill_kPa_s * t);
            double gasT = t - Math.Max(0, Precharge_kPa_G - _PumpFrom_kPa_G) / LineFill_kPa_s
                + (1 - p0 / (Math.Max(_PumpFrom_kPa_G, Precharge_kPa_G) + Atmosphere_kPa)) / GasFill_per_s;
            return (float)Math.Min(p0 / Math.Max(1 - GasFill_per_s * gasT, 0.1) - Atmosphere_kPa, Relief_kPa_G);
        }

        /// <summary>The reply to one request telegram.</summary>
        public iCppiTelegram Handle(iCppiTelegram request)
        {
            lock (_Lock)
            {
                byte[] data = request.Block;
                ushort error = 0;
                byte[] reply;
                try
                {
                    reply = request.Code == ModuleProxyCode ? Proxy(data, ref error)
                        : Common(request.Code, data, ref error) ?? (IsLiquid ? Liquid(request.Code, data, ref error) : Gas(request.Code, data, ref error));
                }
                catch (Exception ex) when (ex is IndexOutOfRangeException || ex is ArgumentException)
                {
                    reply = null;
                    error = ErrBadValue;
                }
                if (reply == null && error == 0)
                    error = ErrUnknownCode;
                return error != 0
                    ? new iCppiTelegram(request.Address, 0x02, request.Code, true, new[] { (byte)(error >> 8), (byte)error })
                    : new iCppiTelegram(request.Address, request.Code, reply);
            }
        }

        static readonly byte[] Ok = new byte[0];
        static byte[] Ascii(string text) => Encoding.ASCII.GetBytes(text);
        static float F(byte[] d, int i) => XBitConverter.ToSingle(d, i, false);
        static bool Finite(float v) => !float.IsNaN(v) && !float.IsInfinity(v);

        byte[] Proxy(byte[] data, ref ushort error)
        {
            if (data.Length < 2 || !_Modules.TryGetValue(data[0], out var module))
            {
                error = ErrBadValue;
                return null;
            }
            return Ascii(module.Answer(Encoding.ASCII.GetString(data, 1, data.Length - 1)));
        }

        byte[] Common(ushort code, byte[] data, ref ushort error)
        {
            string version = IsLiquid ? "2.1.0" : "5.2.0";
            switch (code)
            {
                case LoaderVersion: return Ascii("LOADER V1.0.0");
                // The version replies are fixed per board type, whereas a real board reports the
                // loader, firmware and hardware versions it actually carries.
                case FirmwareVersion: return Ascii($"{Category} V{version}");
                case HardwareVersion: return Ascii(IsLiquid ? "LB V2.0" : "GB-E-P V5.1");
                case FirmwareVersionEx: return Ascii($"V{version}_5A3C91E7_{Category}_20250101T120000.bin");
                case GetSerialNumber: return Ascii(_SerialNumber);
                case SetSerialNumber:
                    var sn = Encoding.ASCII.GetString(data).Trim('\0', ' ');
                    if (sn.Length == 0) { error = ErrBadValue; return null; }
                    _SerialNumber = sn;
                    return Ok;
                case 511:
                    if (data.Length < 9) { error = ErrBadValue; return null; }
                    _Stored["512"] = data;
                    return Ok;
                case 512: return _Stored["512"];
                case 612: return data.Length == 4 && Finite(F(data, 0)) ? Ok : Bad(ref error);
                default: return null;
            }
        }

        byte[] Bad(ref ushort error)
        {
            error = ErrBadValue;
            return null;
        }

        /// <summary>Starts a run mode toward target (gauge kPa) at rate; false for a value out of range.</summary>
        bool Start(byte mode, float target_kPa_G, float rate)
        {
            if (!Finite(target_kPa_G) || !Finite(rate) || rate < 0 || target_kPa_G < -Atmosphere_kPa || target_kPa_G > MaxPressure_kPa_G)
                return false;
            _Mode = mode;
            _PumpOnMs = -1;
            _Start_kPa_G = _Pressure_kPa_G;
            if (mode == Control) { _Target_kPa_G = target_kPa_G; if (rate > 0) _SlewRate = rate; }
            else if (rate > 0) _VentRate = rate;
            _Progress = 0;
            Tick(0);
            return true;
        }

        float ToGauge(float value) => _PressureType == 1 ? value - Atmosphere_kPa : value;
        float FromGauge(float value) => _PressureType == 1 ? value + Atmosphere_kPa : value;

        byte[] Gas(ushort code, byte[] data, ref ushort error)
        {
            switch (code)
            {
                case 500: return data.Length >= 1 && data[0] <= 8 ? GasLiveData(data[0]) : Bad(ref error);
                case 600: _Mode = Measure; _Progress = 100; return Ok;
                case 601: return data.Length == 8 && Start(Vent, 0, F(data, 4)) ? Ok : Bad(ref error);
                case 602: return data.Length == 8 && Start(Control, ToGauge(F(data, 0)), F(data, 4)) ? Ok : Bad(ref error);
                case 603:
                    if (data.Length != 13) return Bad(ref error);
                    _Mode = ManualControl; _Valves = data[12];
                    return Ok;
                case 604:
                    if (data.Length != 5 || !Finite(F(data, 1))) return Bad(ref error);
                    _ExtVentRatio = F(data, 1);
                    return Ok;
                case 607: return Start(Exhaust, 0, 0) ? Ok : Bad(ref error);
                case 610:
                    int module = data.Length == 1 ? data[0] & 0x7F : -1;
                    if (module < 0 || module > 2 || !_Modules.ContainsKey((byte)(0x81 + module))) return Bad(ref error);
                    _AutoModule = (data[0] & 0x80) != 0; _CtrlModule = (byte)module;
                    return Ok;
                case 618:
                    if (data.Length != 5 || data[0] > 1) return Bad(ref error);
                    _PressureType = data[0];
                    return Ok;
                case 619: return Floats(0, MaxPressure_kPa_G + 100).Concat(new byte[] { 1 }).ToArray();
                case 301: return Floats(Atmosphere_kPa, Atmosphere_kPa);
                case 540: return Floats(0);
                case 682: return Floats(_PumpCurrent);
                case 681:
                    if (data.Length != 4 || !Finite(F(data, 0))) return Bad(ref error);
                    _PumpCurrent = F(data, 0);
                    return Ok;
                case 613: return new byte[] { 1 };
                case 624: return new byte[] { 1 };
                case 622: _Stored[$"623:{data[0]}"] = data.Skip(1).ToArray(); return Ok;
                case 623: return _Stored.TryGetValue($"623:{data[0]}", out var tuned) ? tuned : NoData(ref error);
                case 625: return Ok;
                case 665: return new byte[] { 0, 1, 0, 0 };
                case 106: return ReadFeRAM(data);
                case 107: return WriteFeRAM(data);
                case 300: case 539: case 605: case 617: case 620: case 626: case 628: case 630: case 666: case 667:
                    return Ok;
                default: return null;
            }
        }

        byte[] Liquid(ushort code, byte[] data, ref ushort error)
        {
            switch (code)
            {
                case 517: return data.Length >= 1 && data[0] <= 6 ? LiquidLiveData(data[0]) : Bad(ref error);
                case 500:
                    if (data.Length != 1) return Bad(ref error);
                    if (data[0] == Measure) { _Mode = Measure; _Progress = 100; _PumpOnMs = -1; return Ok; }
                    if (data[0] == Control || data[0] == Vent || data[0] == Exhaust)
                        return Start(data[0], data[0] == Control ? _Target_kPa_G : 0, 0) ? Ok : Bad(ref error);
                    return Bad(ref error);
                case 501: return new[] { _Mode };
                case 502:
                    var target = data.Length == 4 ? ToGauge(F(data, 0)) : float.NaN;
                    if (!Finite(target) || target < -Atmosphere_kPa || target > MaxPressure_kPa_G) return Bad(ref error);
                    _Target_kPa_G = target;
                    if (_Mode == Control) Start(Control, target, 0);
                    return Ok;
                case 503: return Floats(_Target_kPa_G);
                case 510:
                    if (data.Length != 1 || !_Modules.ContainsKey((byte)(0x81 + data[0]))) return Bad(ref error);
                    return Floats(0, MaxPressure_kPa_G).Concat(new byte[] { 3, 0 }).ToArray();
                case 516:
                    if (data.Length != 1 || !_Modules.ContainsKey((byte)(0x81 + data[0]))) return Bad(ref error);
                    _CtrlModule = data[0];
                    return Ok;
                case 518:
                    // slew f32, vent f32, u8, pressure type u8, f32, slew type u8 (0 = max rate), ATM ref u8, volume f32, medium u8
                    if (data.Length != 21 || !Finite(F(data, 0)) || F(data, 0) < 0 || data[9] > 1) return Bad(ref error);
                    _SlewRate = data[14] == 0 || F(data, 0) == 0 ? 2000 : F(data, 0);
                    _VentRate = _SlewRate;
                    _PressureType = data[9];
                    return Ok;
                case 519: return Floats(0, MaxPressure_kPa_G).Concat(new byte[] { 0 }).ToArray();
                case 430:
                    if (data.Length != 4 || !Finite(F(data, 0))) return Bad(ref error);
                    _ExtVentRatio = F(data, 0);
                    return Ok;
                case 522: _Stored[$"523:{data[0]}:{data[1]}"] = data.Skip(2).ToArray(); return Ok;
                case 523: return _Stored.TryGetValue($"523:{data[0]}:{data[1]}", out var date) ? date : new byte[4];
                case 525: _Stored[$"527:{data[0]}"] = data; return Ok;
                case 527: return _Stored.TryGetValue($"527:{data[0]}", out var cal) ? cal : NoData(ref error);
                case 529:
                    if (data.Length != 8) return Bad(ref error);
                    _Stored["530"] = data;
                    return Ok;
                case 530: return _Stored.TryGetValue("530", out var offset) ? offset : new byte[8];
                case 540: return Floats(0);
                case 535:
                    // switching valves u8, VinL, VoutL, VinH, VoutH, pump, piston f32: a pump output above 0 runs the pump
                    if (data.Length != 25 || !Finite(F(data, 17))) return Bad(ref error);
                    if (F(data, 17) <= 0) { _Supply_kPa_G = SupplyAt(_Clock.ElapsedMilliseconds); _PumpOnMs = -1; }
                    else if (_PumpOnMs < 0) { _PumpFrom_kPa_G = _Supply_kPa_G; _PumpOnMs = _Clock.ElapsedMilliseconds; }
                    return Ok;
                case 622: return new byte[] { 0, 0, 0, 0 };
                case 1020: return Ok;
                case 1001: return ReadFeRAM(data);
                case 1002: return WriteFeRAM(data);
                case 520: case 521: case 524: case 526: case 528: case 531: case 536: case 539: case 541:
                case 566: case 567: case 601: case 621: case 623: case 1010:
                    return Ok;
                default: return null;
            }
        }

        byte[] NoData(ref ushort error)
        {
            error = ErrNoData;
            return null;
        }

        byte[] ReadFeRAM(byte[] data)
        {
            int addr = XBitConverter.ToUInt16(data, 1, false), length = XBitConverter.ToUInt16(data, 3, false);
            return Enumerable.Range(addr, length).Select(a => _FeRAM.TryGetValue((data[0], a), out var b) ? b : (byte)0).ToArray();
        }

        byte[] WriteFeRAM(byte[] data)
        {
            int addr = XBitConverter.ToUInt16(data, 1, false), length = XBitConverter.ToUInt16(data, 3, false);
            for (int i = 0; i < length; i++)
                _FeRAM[(data[0], addr + i)] = data[5 + i];
            return Ok;
        }

        static byte[] Floats(params float[] values) => values.SelectMany(v => XBitConverter.GetBytes(v, false)).ToArray();

        byte ModuleBit(byte address, int bit) => (byte)(_Modules.ContainsKey(address) ? 1 << bit : 0);

        /// <summary>Gas live data: the layout of 014 GasBoardLiveData (62-byte main part, then the tail of the type).</summary>
        byte[] GasLiveData(byte type)
        {
            float p = FromGauge(_Pressure_kPa_G);
            // ModulesStatus: 0 IPMH, 1 IPML, 2 EPM, 3 outer BPM (0x85), 4 inner BPM (0x86), 5/6 supplies (not fitted)
            byte modules = (byte)(ModuleBit(0x81, 0) | ModuleBit(0x82, 1) | ModuleBit(0x83, 2) | ModuleBit(0x85, 3) | ModuleBit(0x86, 4));
            var b = new List<byte> { type, _Mode, _Progress, _CtrlModule, modules, _PressureType };
            b.AddRange(Floats(FromGauge(_Target_kPa_G), p, p, p, FromGauge(MaxPressure_kPa_G + 500), FromGauge(-90), 0,
                Atmosphere_kPa, 0, 0, 0));
            b.AddRange(new byte[] { _Valves, 0, 0, 0 });
            b.AddRange(Floats(0, _ExtVentRatio));
            bool all = type == 6;
            if (all || type == 1) b.AddRange(Floats(_Pressure_kPa_G, _Pressure_kPa_G, Atmosphere_kPa, MaxPressure_kPa_G + 500, -90, 0));
            if (all || type == 2) b.AddRange(Floats(24, 12, 12, 7, 7, 7, 7, 7, 5, 3.3f));
            if (all || type == 3) b.AddRange(Floats(0, 30));
            if (all || type == 4) b.AddRange(Floats(_PumpCurrent));
            if (all || type == 7) b.AddRange(new byte[8]);
            return b.ToArray();
        }

        /// <summary>Liquid live data: the layout of 015 LiquidBoardLiveData (58-byte main part, then the tail of the type).</summary>
        byte[] LiquidLiveData(byte type)
        {
            float p = FromGauge(_Pressure_kPa_G);
            // ModulesStatus: 0 IPMH, 1 IPML, 2 EPM A, 3 barometer (0x85), 5 front door open, 6 auto module, 7 changing
            byte modules = (byte)(ModuleBit(0x81, 0) | ModuleBit(0x82, 1) | ModuleBit(0x83, 2) | ModuleBit(0x85, 3)
                | (_AutoModule ? 0x40 : 0));
            var b = new List<byte> { type, _Mode, _Progress, _CtrlModule, modules };
            b.AddRange(Floats(_Pressure_kPa_G));
            b.Add(_PressureType);
            b.AddRange(Floats(p, FromGauge(_Target_kPa_G), FromGauge(_Supply_kPa_G), 0, 50, _Pressure_kPa_G, 0, 0, Atmosphere_kPa));
            b.AddRange(new byte[] { 0, 0 });
            b.AddRange(Floats(0, _ExtVentRatio));
            b.AddRange(new byte[] { 0, 0 });
            switch (type)
            {
                case 1: b.AddRange(Floats(_Pressure_kPa_G, 0, Atmosphere_kPa, _Supply_kPa_G, 0)); break;
                case 2: b.AddRange(Floats(24, 24, 12, 7, 5, 7, 5, 5)); break;
                case 3: b.AddRange(Floats(35)); break;
                case 4: b.AddRange(Floats(0, 0, 0, 0, 0, 0)); break;
                case 5:
                    b.AddRange(Floats(0, _Pressure_kPa_G));
                    b.Add(0);
                    b.AddRange(Floats(0, 0, 0, 0, 0, 50, 0, 0));
                    break;
                case 6:
                    b.AddRange(Floats(0, _Pressure_kPa_G, _Supply_kPa_G));
                    b.Add(0);
                    b.AddRange(Floats(0, 0, 0, 0, _PumpOnMs >= 0 ? 1 : 0, 0));
                    long now = _Clock.ElapsedMilliseconds;
                    int count = (int)Math.Min(255, (now - _LastSampleMs) / 6);
                    _LastSampleMs = now;
                    b.Add((byte)count);
                    b.AddRange(Floats(Enumerable.Range(0, count).Select(n => SupplyAt(now - 6 * n)).ToArray()));
                    break;
            }
            return b.ToArray();
        }
    }
}
