/*
 * Turns numeric liquid diagnosis codes into display text. GetMessage looks the code up in the
 * static LiquidDiagnosisDic table and falls back to the bare number when there is no usable entry,
 * so callers get a non-null string either way. The table is built by a static field initializer
 * when the class is first used, and every caller shares that one instance.
 */
using System.Collections.Generic;

namespace IXVOTRA.Common.Dictionary
{
    public class DiagnosisDic
    {
        /// <summary>
        /// Returns the table text for a known code and the decimal form of the code otherwise. For
        /// example, 213 gives "213: Pctrl over pressure." while 999 gives "999".
        /// </summary>
        public static string GetMessage(int errCode)
        {
            // An entry whose text is null or empty is treated like a missing key, so it still
            // yields the bare code rather than a blank message.
            if (LiquidDiagnosisDic.TryGetValue(errCode, out string value) && !string.IsNullOrEmpty(value))
            {
                return value;
            }
            else
            {
                return errCode.ToString();
            }
        }

        /// <summary>
        /// Each text starts with its own code, so callers see the number in both the found and
        /// fallback cases. Keys must be unique: a repeated key makes the collection initializer
        /// throw during type initialization, after which every use of the class fails. The order of
        /// the entries does not affect lookup.
        /// </summary>
        public static IReadOnlyDictionary<int, string> LiquidDiagnosisDic = new Dictionary<int, string>()
        {
            {213, "213: Pctrl over pressure." },
            {214, "214: PML over pressure. " },
            {215, "215: PMH over pressure." },
            {216, "216: PEXA over pressure." },
            {217, "217: PEXA not connected." },
            {218, "218: PEXB over pressure." },
            {219, "219: PEXB not connected." },
            {270, "270: IPML offline." },
            {271, "271: IPMH offline." },
            {200, "200: Control pressure over Target."},
            {201, "201: Control unstable."},
            {202, "202: Pin is not enough."},
            {203, "203: Pressure rise but target unreachable, and Pin is enough."},
            {204, "204: Pressure Drop but target unreachable, and Pin is enough."},
            {209, "209: Accumulator pressure is low."},
            {210, "210: Pin communication abnormal."},
            {211, "211: Pin over pressure."},
            {212, "212: Pctrl communication abnormal."},
            {220, "220: Pump speed abnormal."},
            {221, "221: Isolation valve open timeout."},
            {222, "222: Isolation valve open no current."},
            {223, "223: Isolation valve close timeout."},
            {224, "224: Isolation valve close no current."},
            {225, "225: Booster speed abnormal."},
            {226, "226: Ruler communication abnormal."},
            {227, "227: Ruler max position."},
            {228, "228: Ruler position abnormal."},
            {240, "240: System input voltage abnormal."},
            {241, "241: +24V abnormal."},
            {242, "242: +12V abnormal."},
            {243, "243: +7V abnormal."},
            {244, "244: +5V abnormal."},
            {245, "245: Internal CDP module +5V abnormal."},
            {246, "246: External CDP module +7V abnormal."},
            {247, "247: Ruler 5V abnormal."},
            {248, "248: VinL open circuit."},
            {249, "249: VinL short circuit."},
            {250, "250: VoutL open circuit."},
            {251, "251: VoutL short circuit."},
            {252, "252: VinH open circuit."},
            {253, "253: VinH short circuit."},
            {254, "254: VoutH oepn circuit."},
            {255, "255: VoutH short circuit."},
            {256, "256: Globe valve current abnormal."},
            {257, "257: Pump current abnormal."},
            {258, "258: FRAM read failed."},
            {259, "259: FRAM write failed."},
            {260, "260: Fan communication abnormal."},
            {261, "261: Fan speed abnormal."},
            {262, "262: Temperature acquisition abnormal."},
            { 229, "229: The position sensor is offline." }
        };
    }
}
