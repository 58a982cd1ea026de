/*
 * Keeps the controller, the start-up calls and the state the NNG request handlers share as static
 * members, together with helpers those handlers call. The helpers map between BoardPMType values
 * and the board's pressure modules, do rounding and decimal-count math for display, match the
 * system logo against the resource logos, and push tare and height-correction configs to
 * functional items. InitializeController has to run before any helper that reads Controller,
 * because Controller stays null until then and those helpers dereference it. The calibration
 * properties carry one session's module, item and stability state between separate handler calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXVOTRA.BLL.App.Steps.Manual;
using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.Controller.Gas.Board;
using IXVOTRA.BLL.NngService.ConfigHelper;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm.BusinessModel.SysData;
using Obdalio.Business;
using Obdalio.Business.Config;
using Obdalio.Business.Pressure;
using Obdalio.Business.PressureModule;
using Obdalio.Business.ProcessFunctions;
using Obdalio.Core;
using Obdalio.Diagnosis;
using Windows.Devices.WiFi;

namespace IXVOTRA.BLL.NngService
{
    /// <summary>
    /// Holds the controller the services work on and the state the request handlers share, and
    /// starts the NNG services.
    /// </summary>
    public static class ServiceManager
    {
        /// <summary>
        /// Set only by InitializeController; the module lookups, decimal fallbacks and tare or
        /// height setters all go through Controller.Board.
        /// </summary>
        public static BaseController Controller { get; private set; }
        /// <summary>
        /// Stored as given and not invoked here, so a null delegate only fails where a caller
        /// invokes it.
        /// </summary>
        internal static Func<SystemInfo> DelGetSystemInfo { get; private set; }

        internal static ManualStepManager ManualStep { get; set; }
        /// <summary>
        /// Reads the singleton on each access rather than caching it.
        /// </summary>
        internal static Electrical.ElectricalManager ElectricalManager => Electrical.ElectricalManager.Instance;
        internal static WiFiAdapter Wifi { get; set; }
        internal static NngEthernets Ethernets { get; set; }

        internal static bool IsAutoStepRunning { get; set; }
        internal static bool IsScreenLocked { get; set; }
        internal static bool IsHomeScreen { get; set; }
        /// <summary>
        /// Getter-only, so the list object is never replaced, but callers can add and remove codes,
        /// duplicates included.
        /// </summary>
        internal static List<int> IgnoreDiagnosisCode { get; } = new List<int>();
        internal static Dictionary<int, XException> ExceptionDictionary { get; } = new Dictionary<int, XException>();

        /// <summary>
        /// Custom .NET format: "0" keeps at least one integer digit and each '#' is an optional
        /// decimal, so trailing zeros drop: 1.5 gives "1.5" and 0.25 gives "0.25".
        /// </summary>
        internal static string DoubleToStrFormat => "0.################";

        // Calibration session: set by CalStart, cleared by CalAbort/CalSubmit.
        internal static TelveriaPressureModule CalibrationPM { get; set; }
        internal static PressureFunctionalItem CalibrationPFItem { get; set; }
        /// <summary>
        /// Starts at -1 cast to the enum rather than the default 0, so an unset session holds a
        /// value distinct from the enum's zero value.
        /// </summary>
        internal static BoardPMType CalibrationPMType { get; set; } = (BoardPMType)(-1);
        internal static PressureType CalibrationBeforePType { get; set; } = (PressureType)(-1);
        internal static Stability CalibrationControlStability { get; set; }
        internal static Stability CalibrationVentStability { get; set; }
        /// <summary>
        /// Three states: null until a stability result is recorded, then true or false.
        /// </summary>
        internal static bool? CalibrationControlIsStabled { get; set; }
        internal static bool? CalibrationVentIsStabled { get; set; }

        public static void InitializeController(BaseController controller, Func<SystemInfo> getSystemInfo)
        {
            Controller = controller;
            DelGetSystemInfo = getSystemInfo;
            // Blocks on the async adapter query through .Result, so a failure surfaces as an
            // AggregateException; with no adapters FirstOrDefault leaves Wifi null.
            Wifi = WiFiAdapter.FindAllAdaptersAsync().AsTask().Result?.FirstOrDefault();
        }

        public static void InitializeConfig()
        {
            // The loaders run in this fixed order with no catch, so an exception in one skips
            // every loader after it.
            ControllerConfigHelper.LoadCommonBoardFeatureConfig();
            ControllerConfigHelper.LoadControlOptionConfig();
            ControllerConfigHelper.LoadRangeSelectionConfig();
            ManualStepConfigHelper.LoadManualStepConfig();
            AutoStepConfigHelper.LoadAutoStepConfig();
            PersonalizationConfigHelper.LoadingPersonalizationConfig();
            // One electrical config load per electrical the manager reports; none when it reports
            // none.
            foreach (var electrical in ElectricalManager.GetElectricals())
                ElectricalConfigHelper.LoadingElectricalConfig(electrical);
            ExtendInterfaceConfigHelper.LoadSwitchConfig();
        }

        public static void InitializeNngService()
        {
            // Each Entity access creates its service on first use; for SystemPubService that
            // constructor also creates the Pub socket its static senders use.
            RepService.Entity.InitializeService();
            ControllerPubService.Entity.InitializeService();
            SystemPubService.Entity.InitializeService();
            ScreenCheckPubService.Entity.InitializeService();
        }

        public static void InitializeExtendInterfaceConfig()
        {
            ExtendInterfaceConfigHelper.LoadExtendInterfaceConfig();
        }

        /// <summary>The module behind a BoardPMType value, null when the board has none there.</summary>
        internal static TelveriaPressureModule GetPressureModuleByModuleIndex(int moduleIndex)
        {
            var board = Controller.Board;
            // Null for any board that is not a GasControlBoard, which sends IPM and BPM to the
            // fallback and makes S1PM and S2PM return null.
            var gas = board as GasControlBoard;
            // Any int can be cast here; values without a case fall to default and give null.
            switch ((BoardPMType)moduleIndex)
            {
                case BoardPMType.Controlling: return board.ControllingModule;
                // ElementAtOrDefault gives null when the list is too short: a board with one
                // internal module returns null for PML.
                case BoardPMType.PMH: return board.InternalModules.ElementAtOrDefault(0);
                case BoardPMType.PML: return board.InternalModules.ElementAtOrDefault(1);
                case BoardPMType.ExtA: return board.ExternalModules.ElementAtOrDefault(0);
                case BoardPMType.ExtB: return board.ExternalModules.ElementAtOrDefault(1);
                case BoardPMType.IPM: return gas?.InnerBPM ?? board.ATMRefModule;
                case BoardPMType.BPM: return gas?.OuterBPM ?? board.ATMRefModule;
                case BoardPMType.ATM:
                // ATM and ATMRefInner share the same module.
                case BoardPMType.ATMRefInner: return board.ATMRefModule;
                case BoardPMType.S1PM: return gas?.PositiveSupplyPM;
                case BoardPMType.S2PM: return gas?.VaccumSupplyPM;
                default: return null;
            }
        }

        internal static BoardPMType GetBoardPMTypeByPM(TelveriaPressureModule pm)
        {
            // Tries the types in this order and returns the first whose module is the same object
            // as pm (compared with ==). Controlling, ATM and ATMRefInner are not tried, so they
            // are never returned. On a non-gas board IPM falls back to ATMRefModule, so passing
            // that module gives IPM unless an earlier entry resolves to the same object.
            foreach (BoardPMType type in new[] { BoardPMType.PMH, BoardPMType.PML, BoardPMType.ExtA, BoardPMType.ExtB, BoardPMType.IPM, BoardPMType.BPM, BoardPMType.S1PM, BoardPMType.S2PM })
            {
                // The null check comes first, so a null pm yields Unknown without any lookup.
                if (pm != null && GetPressureModuleByModuleIndex((int)type) == pm)
                    return type;
            }
            return BoardPMType.Unknown;
        }

        internal static PressureFunctionalItem GetMaxUrvPressureFunctionalItem(TelveriaPressureModule pm)
        {
            // OrderByDescending is stable, so on equal URVs the earlier item in list order wins;
            // an empty list gives null, and a null pm throws.
            return pm.Channel.PressureFunctionalItems.OrderByDescending(o => o.InnerRange.URV).FirstOrDefault();
        }

        internal static List<PressureUnit> GetAllPUnitCollection()
        {
            // A new list each call, so callers can change it without touching
            // PressureUnit.Collection.
            return PressureUnit.Collection.ToList();
        }

        /// <summary>Rounds to decimals, keeping no more than digits significant digits.</summary>
        internal static double GetDoubleRoundByCalculateDigits(double value, int decimals, int digits = 16, MidpointRounding mode = MidpointRounding.ToEven)
        {
            if (double.IsNaN(value) || double.IsInfinity(value)) return value;
            // Integer-digit count, with values below 1 counted as one digit: 12345.6789 gives
            // floor(4.09)+1 = 5, and 0.003 gives 1.
            int intDigits = Math.Abs(value) < 1 ? 1 : (int)Math.Floor(Math.Log10(Math.Abs(value))) + 1;
            // Worked: value 12345.6789, decimals 3, digits 6 gives min(3, 6-5) = 1, so the result
            // is 12345.7. The clamp keeps the count within 0..15, the range Math.Round accepts; a
            // huge value such as 1e17 makes digits-intDigits negative, and the clamp turns that
            // into 0.
            int d = Math.Max(0, Math.Min(Math.Min(decimals, digits - intDigits), 15));
            return Math.Round(value, d, mode);
        }

        /// <summary>The decimals to show a value with: at least decimals, more when the value needs them.</summary>
        internal static int GetMaxDigits(double value, int decimals)
        {
            return Math.Max(decimals, GetPressureDecmial(value, 1e-10));
        }

        /// <summary>Decimal places the value needs, down to the given resolution.</summary>
        internal static int GetPressureDecmial(double value, double resolution)
        {
            // Resolution 1e-10 gives a cap of 10 and 0.005 gives ceil(2.3) = 3.
            int max = (int)Math.Ceiling(-Math.Log10(resolution));
            for (int d = 0; d < max; d++)
            {
                // Returns the fewest places at which rounding moves the value by less than half
                // the resolution; 1.2345 first passes at d = 4. A value that never passes, such as
                // 1/3 or NaN, gets the cap.
                if (Math.Abs(Math.Round(value, d) - value) < resolution / 2) return d;
            }
            return max;
        }

        /// <summary>
        /// Falls back to the controller's decimals when there is no S1 module, as on a non-gas
        /// board, or when it has no selected item.
        /// </summary>
        internal static int GetGasS1Decimals() => GetPressureModuleByModuleIndex((int)BoardPMType.S1PM)?.Channel.SelectedPressureFunctionalItem?.Range.Decimals ?? Controller.Decimals;
        internal static int GetGasS2Decimals() => GetPressureModuleByModuleIndex((int)BoardPMType.S2PM)?.Channel.SelectedPressureFunctionalItem?.Range.Decimals ?? Controller.Decimals;

        internal static string GetSystemLogoFile()
        {
            return Path.Combine(ConfigDefine.BackgroundDirectory_V2, ConfigDefine.BackgroundFileName_V2 + ConfigDefine.LogoFileSuffix);
        }

        /// <summary>Name of the logo in the resources whose content is the system logo, else empty.</summary>
        internal static string GetSystemLogeMatchedName()
        {
            try
            {
                string sys = GetSystemLogoFile();
                // A missing logo file or resource folder gives an empty name before any bytes are
                // read.
                if (!File.Exists(sys) || !Directory.Exists(ConfigDefine.Path_resources_logo)) return string.Empty;
                byte[] sysBytes = File.ReadAllBytes(sys);
                foreach (var file in Directory.GetFiles(ConfigDefine.Path_resources_logo, "*" + ConfigDefine.LogoFileSuffix))
                {
                    // A whole-content byte compare of each candidate; the first match in the order
                    // GetFiles returns wins.
                    if (File.ReadAllBytes(file).SequenceEqual(sysBytes))
                        return Path.GetFileNameWithoutExtension(file);
                }
            }
            catch { }
            return string.Empty;
        }

        /// <summary>Applies the tare to every functional item the controller can control with.</summary>
        internal static void SetBoardTare(bool enable, double tareValue, PressureUnit unit)
        {
            // A null unit falls back to kPa.
            var config = new TareConfig(enable, tareValue, unit ?? PressureUnit.kPa);
            foreach (var module in Controller.Board.ControllableModules)
                foreach (var item in module.Channel.PressureFunctionalItems)
                    item.FuncMgr.GetProcessFunction<Tare>()?.SetConfig(config);
        }

        /// <summary>Applies the height correction to every functional item the controller can control with.</summary>
        internal static void SetBoardHeightCorrection(bool enable, UnitsType unitsType, double height, double density, double gravity, double temperature, TemperatureUnit tUnit)
        {
            // A null temperature unit falls back to C.
            var config = new HeightCorrectionConfig(enable, density, gravity, height, temperature, tUnit ?? TemperatureUnit.C) { UnitsType = unitsType };
            foreach (var module in Controller.Board.ControllableModules)
                foreach (var item in module.Channel.PressureFunctionalItems)
                    item.FuncMgr.GetProcessFunction<HeightCorrection>()?.SetConfig(config, !Controller.Board.IsLiquidControl);
        }
    }
}
