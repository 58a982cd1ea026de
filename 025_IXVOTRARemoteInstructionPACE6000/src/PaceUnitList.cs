/*
 * Holds a static table that pairs integer codes with upper-case pressure unit names. The first
 * item of each tuple is the code and the second is the name. The entries are four-digit codes for
 * physical units, followed by codes 1 to 4 for USER1 to USER4.
 */
using System;

namespace IXVOTRA.Remote.Instruction.PACE6000
{
    /// <summary>
    /// The class holds no instance state, so the table is read through the class name and an
    /// instance adds nothing. Any lookup by code or by name has to search the array, because it is
    /// a plain array and not a dictionary.
    /// </summary>
    public class PaceUnitList
    {
        public PaceUnitList()
        {
            
        }
        /// <summary>
        /// kind of PRESSURE units.
        /// Tuple&lt;int,string&gt;="unit code","units prompt".
        /// </summary>
        public static Tuple<int, string>[] PRESSURE_UNITS = new[] {
new Tuple<int, string>(1138,   "MBAR"      ),
new Tuple<int, string>(1137,   "BAR"      ),
new Tuple<int, string>(1130,   "PA"       ),
new Tuple<int, string>(1136,   "HPA"      ),
new Tuple<int, string>(1133,   "KPA"      ),
new Tuple<int, string>(1132,   "MPA"      ),
new Tuple<int, string>(1158,   "MMHG"      ),
new Tuple<int, string>(2009,   "CMHG"      ),
new Tuple<int, string>(2010,   "MHG"      ),
new Tuple<int, string>(1156,   "INHG"      ),
new Tuple<int, string>(1145,   "KG/CM2"      ),
new Tuple<int, string>(2011,   "KG/M2"      ),
new Tuple<int, string>(1150,   "MMH2O_4"      ),
new Tuple<int, string>(2007,   "CMH2O_4"      ),
new Tuple<int, string>(2008,   "MH2O_4"      ),
new Tuple<int, string>(1151,   "MMH2O_20"      ),
new Tuple<int, string>(2028,   "CMH2O_20"      ),
new Tuple<int, string>(2030,   "MH2O_20"      ),
new Tuple<int, string>(1139,   "TORR"      ),
new Tuple<int, string>(1140,   "ATM"      ),
new Tuple<int, string>(1141,   "PSI"      ),
new Tuple<int, string>(2002,   "LB/FT2"      ),
new Tuple<int, string>(1147,   "INH2O_4"      ),
new Tuple<int, string>(2020,   "INH2O_20"      ),
new Tuple<int, string>(2021,   "INH2O_60"      ),
new Tuple<int, string>(1153,   "FTH2O_4"      ),
new Tuple<int, string>(1154,   "FTH2O_20"      ),
new Tuple<int, string>(2006,   "FTH2O_60"      ),
new Tuple<int, string>(1,"USER1" ),
new Tuple<int, string>(2,"USER2"  ),
new Tuple<int, string>(3,"USER3"  ),
new Tuple<int, string>(4,"USER4" ),
};
    }
}
