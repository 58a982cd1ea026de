/*
 * Defines the gas controller's diagnosis codes as named constants and maps each one to a readable
 * message. GetMessage resolves a code through the private GasDiagnosisDic table and returns the
 * bare number when there is no non-empty entry; GetPair wraps that result together with the code.
 * Every constant declared here has a table entry whose text is built from the constant itself, so
 * the leading number of a message matches its key. The table is filled once at type initialization
 * and is only read within this class.
 */
using System.Collections.Generic;

namespace IXVOTRA.Common.Dictionary
{
    public static class GasDiagnosicException
    {
        /// <summary>
        /// Codes run from 300 to 339, with gaps at 312 to 314, 317 to 319 and 333. These numbers
        /// are the keys of GasDiagnosisDic and are what GetMessage and GetPair echo back, so
        /// renumbering a constant changes what an existing code maps to.
        /// </summary>
        public const int ERR_CODE_Target_OverPressure = 300;
        public const int ERR_CODE_Control_Unstable = 301;
        public const int ERR_CODE_Control_Unstable_S1NotEnuough = 302;
        public const int ERR_CODE_Control_Unstable_S2NotEnuough = 303;
        public const int ERR_CODE_Target_Unreachable_Rise_S1Enough = 304;
        public const int ERR_CODE_Target_Unreachable_Rise_S1NotEnough = 305;
        public const int ERR_CODE_Target_Unreachable_Rise_Negative = 306;
        public const int ERR_CODE_Target_Unreachable_Drop_CPS_Uninstall = 307;
        public const int ERR_CODE_Target_Unreachable_Drop_Positive = 308;
        public const int ERR_CODE_Target_Unreachable_Drop_S2NotEnough = 309;
        public const int ERR_CODE_Target_Unreachable_Drop_S2Enough = 310;
        public const int ERR_CODE_Target_Unreachable_Protection = 311;
        public const int ERR_CODE_Vent_CPS_Uninstall = 315;
        public const int ERR_CODE_Vent_Valve_Abnormal = 316;
        /// <summary>
        /// The 320s describe pressure module faults. Alarm and protection variants of one module
        /// take adjacent numbers, for example 323 and 324 for the low pressure module.
        /// </summary>
        public const int ERR_CODE_IPMH_Unconnection = 320;
        public const int ERR_CODE_IPML_Unconnection = 321;
        public const int ERR_CODE_HPM_LPM_Mismatch = 322;
        public const int ERR_CODE_IPML_OverPressure_Alarm = 323;
        public const int ERR_CODE_IPML_OverPressure_Protection = 324;
        public const int ERR_CODE_IPMH_OverPressure_Alarm = 325;
        public const int ERR_CODE_IPMH_OverPressure_Protection = 326;
        public const int ERR_CODE_EPM_OverPressure_Alarm = 327;
        public const int ERR_CODE_EPM_OverPressure_Protection = 328;
        public const int ERR_CODE_EPM_GasCircuitWithouConnection = 329;
        public const int ERR_CODE_BPM_OverPressure_Protection = 330;
        /// <summary>
        /// From here on the constants use an Erro_ prefix instead of ERR_, but they belong to the
        /// same code range and the same table.
        /// </summary>
        public const int Erro_CODE_SupplyPM_OverPressure_Alarm = 331;
        public const int Erro_CODE_SupplyPM_OverPressure_Protection = 332;
        public const int Erro_CODE_VacuumPM_OverPressure_Protection = 334;
        public const int Erro_CODE_NeedAutoTune = 335;
        public const int Erro_CODE_OverAutoTunningURV = 336;
        public const int Erro_CODE_PSupplyInsufficient = 337;
        public const int Erro_CODE_VSupplyInsufficient = 338;
        public const int Erro_CODE_PumpOverCurrent = 339;

        /// <summary>
        /// For example, 301 gives "301: Control is unstable.", while 333, which has no constant or
        /// entry, gives "333". The result is never null.
        /// </summary>
        public static string GetMessage(int errCode)
        {
            // A null or empty entry counts as missing, so the fallback also covers a blank
            // message.
            if (GasDiagnosisDic.TryGetValue(errCode, out string value) && !string.IsNullOrEmpty(value))
            {
                return value;
            }
            else 
            {
                return errCode.ToString();
            }
        }

        /// <summary>
        /// Calls GetMessage and pairs its text with the unchanged input code. For 339 the result is
        /// (339, "339: Pump over current"), and for an unknown 400 it is (400, "400").
        /// </summary>
        public static (int code, string message) GetPair(int errCode)
        {
            var message = GetMessage(errCode);
            return (errCode, message);
        }

        /// <summary>
        /// Keys are the constants above, and each text is interpolated from the same constant, so
        /// renumbering a constant updates the key and the message prefix together. A constant added
        /// without an entry here makes GetMessage return only its number. Keys must stay unique,
        /// because a duplicate makes the initializer throw and leaves the class unusable. The field
        /// has no access modifier, so it is private and is reached only through GetMessage.
        /// </summary>
        static IReadOnlyDictionary<int, string> GasDiagnosisDic = new Dictionary<int, string>() {
            { ERR_CODE_Target_OverPressure, $"{ERR_CODE_Target_OverPressure}: Control pressure is over Target." },
            { ERR_CODE_Control_Unstable, $"{ERR_CODE_Control_Unstable}: Control is unstable." },
            { ERR_CODE_Control_Unstable_S1NotEnuough, $"{ERR_CODE_Control_Unstable_S1NotEnuough}: Control is unstable, S1 is not enough." },
            { ERR_CODE_Control_Unstable_S2NotEnuough, $"{ERR_CODE_Control_Unstable_S2NotEnuough}: Control is unstable, S2 is not enough." },
            { ERR_CODE_Target_Unreachable_Rise_S1Enough, $"{ERR_CODE_Target_Unreachable_Rise_S1Enough}: Target is unreachable, pressure rise slow, S1 is enough." },
            { ERR_CODE_Target_Unreachable_Rise_S1NotEnough, $"{ERR_CODE_Target_Unreachable_Rise_S1NotEnough}: Target is unreachable，pressure rise slow, S1 is not enough." },
            { ERR_CODE_Target_Unreachable_Rise_Negative, $"{ERR_CODE_Target_Unreachable_Rise_Negative}: Target is unreachable，pressure rise slow, current pressure is negative." },
            { ERR_CODE_Target_Unreachable_Drop_CPS_Uninstall, $"{ERR_CODE_Target_Unreachable_Drop_CPS_Uninstall}: Target is unreachable, pressure drop slow, CPS enabled but maybe CPS is not installed." },
            { ERR_CODE_Target_Unreachable_Drop_Positive, $"{ERR_CODE_Target_Unreachable_Drop_Positive}: Target is unreachable, pressure drop slow, current pressure is positive." },
            { ERR_CODE_Target_Unreachable_Drop_S2NotEnough, $"{ERR_CODE_Target_Unreachable_Drop_S2NotEnough}: Target is unreachable, pressure drop slow, S2 is not enough." },
            { ERR_CODE_Target_Unreachable_Drop_S2Enough, $"{ERR_CODE_Target_Unreachable_Drop_S2Enough}: Target is unreachable, pressure drop slow, S2 is enough." },
            { ERR_CODE_Target_Unreachable_Protection, $"{ERR_CODE_Target_Unreachable_Protection}: Target is unreachable, system protection start, control status is from control to meassurement" },
            { ERR_CODE_Vent_CPS_Uninstall, $"{ERR_CODE_Vent_CPS_Uninstall}: Vent failed, CPS enabled but maybe CPS is not installed." },
            { ERR_CODE_Vent_Valve_Abnormal, $"{ERR_CODE_Vent_Valve_Abnormal}: Vent failed, Vent valve opened abnormal." },
            { ERR_CODE_IPMH_Unconnection, $"{ERR_CODE_IPMH_Unconnection}: High pressure module is unconnection." },
            { ERR_CODE_IPML_Unconnection, $"{ERR_CODE_IPML_Unconnection}: Low pressure module is unconnection." },
            { ERR_CODE_HPM_LPM_Mismatch, $"{ERR_CODE_HPM_LPM_Mismatch}: High pressure module and Low pressure module are mismatch." },
            { ERR_CODE_IPML_OverPressure_Alarm, $"{ERR_CODE_IPML_OverPressure_Alarm}: Low pressure module is overpressure alarm." },
            { ERR_CODE_IPML_OverPressure_Protection, $"{ERR_CODE_IPML_OverPressure_Protection}: Low pressure module is overpressure protection." },
            { ERR_CODE_IPMH_OverPressure_Alarm, $"{ERR_CODE_IPMH_OverPressure_Alarm}: High pressure module is overpressure alarm." },
            { ERR_CODE_IPMH_OverPressure_Protection, $"{ERR_CODE_IPMH_OverPressure_Protection}: High pressure module is overpressure protection." },
            { ERR_CODE_EPM_OverPressure_Alarm, $"{ERR_CODE_EPM_OverPressure_Alarm}: External pressure module is overpressure alarm." },
            { ERR_CODE_EPM_OverPressure_Protection, $"{ERR_CODE_EPM_OverPressure_Protection}: External pressure module is overpressure protection." },
            { ERR_CODE_EPM_GasCircuitWithouConnection, $"{ERR_CODE_EPM_GasCircuitWithouConnection}: External pressure module unconnect gas circuit." },
            { ERR_CODE_BPM_OverPressure_Protection, $"{ERR_CODE_BPM_OverPressure_Protection}: Barometer pressure module is overpressure alarm." },
            { Erro_CODE_SupplyPM_OverPressure_Alarm, $"{Erro_CODE_SupplyPM_OverPressure_Alarm}: Supply pressure module is overpressure alarm." },
            { Erro_CODE_SupplyPM_OverPressure_Protection, $"{Erro_CODE_SupplyPM_OverPressure_Protection}: Supply pressure module is overpressure protection." },
            { Erro_CODE_VacuumPM_OverPressure_Protection, $"{Erro_CODE_VacuumPM_OverPressure_Protection}: Vacuum pressure module is overpressure protection." },
            { Erro_CODE_NeedAutoTune, $"{Erro_CODE_NeedAutoTune}: Need auto tune." },
            { Erro_CODE_OverAutoTunningURV, $"{Erro_CODE_OverAutoTunningURV}: HPM range over auto tunning range" },
            { Erro_CODE_PSupplyInsufficient, $"{Erro_CODE_PSupplyInsufficient}: Supply pressure is insufficient" },
            { Erro_CODE_VSupplyInsufficient, $"{Erro_CODE_VSupplyInsufficient}: Vacuum pressure is insufficient" },
            { Erro_CODE_PumpOverCurrent, $"{Erro_CODE_PumpOverCurrent}: Pump over current" },
        };
    }
}
