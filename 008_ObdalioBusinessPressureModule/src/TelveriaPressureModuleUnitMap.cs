/*
 * Translates between PressureUnit values and the uppercase unit names used in module commands, in
 * both directions, from one fixed table.
 */
using Obdalio.Core;

namespace Obdalio.Business.PressureModule
{
    public static class TelveriaPressureModuleUnitMap
    {
        /// <summary>
        /// Units missing from the table, or mapped to an empty name, fall back to the upper-cased
        /// CommunicationName.
        /// </summary>
        public static string GetCommandsPUnitNameByPUnit(PressureUnit pUnit)
        {
            if (!_CommandsPUnitMaps.TryGetValue(pUnit, out var commandsPUnitName)
                || string.IsNullOrEmpty(commandsPUnitName))
            {
                return pUnit.CommunicationName.ToUpper();
            }
            else
            {
                return commandsPUnitName;
            }
        }

        /// <summary>
        /// The input is upper-cased first, so "kpa" finds PressureUnit.kPa. With no match,
        /// FirstOrDefault yields a pair with a null Key, and the name is passed unchanged to
        /// Units.GetUnitByName. Since inH2O_4C and inH2O_39F both map to "INH2O", that name
        /// resolves to whichever entry the enumeration reaches first.
        /// </summary>
        public static Unit GetUnitByCommandsPUnitName(string commandsPunitName)
        {
            var item = _CommandsPUnitMaps?.FirstOrDefault(o => o.Value == commandsPunitName.ToUpper());

            return item.HasValue && item.Value.Key != null ? item.Value.Key : Units.GetUnitByName(commandsPunitName);
        }

        public static IReadOnlyDictionary<PressureUnit, string> CommandsPUnitMaps => _CommandsPUnitMaps;

        private static Dictionary<PressureUnit, string> _CommandsPUnitMaps = new()
        {
            { PressureUnit.Pa  , "PA" },
            { PressureUnit.kPa  , "KPA" },
            { PressureUnit.MPa  , "MPA" },
            { PressureUnit.mbar  , "MBAR" },
            { PressureUnit.bar  , "BAR" },
            { PressureUnit.psi  , "PSI" },
            { PressureUnit.mmH2O_4C  , "H2O" },
            { PressureUnit.mmHg_0C  , "HG" },
            { PressureUnit.hPa  , "HPA" },
            { PressureUnit.kg_cm2  , "KGF" },
            { PressureUnit.inH2O_4C  , "INH2O" },
            { PressureUnit.inH2O_39F  , "INH2O" },
            { PressureUnit.inHg_0C  , "INHG" },
     };
    }

}
