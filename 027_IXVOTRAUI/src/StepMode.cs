/*
 * Models a step mode as a struct pairing a fixed integer Id (0–4) with a localized name, so modes
 * compare by Id while ToString shows text in the current language. Static instances are built from
 * language keys in the static constructor and rebuilt by every GetTypeList call, which Parse goes
 * through. Equality, inequality and hashing use Id alone.
 */
using Configuration;
using System.Collections.Generic;
using System.Linq;

namespace IXVOTRA.UI
{
    /// <summary>
    /// 步骤模式
    /// </summary>
    public struct StepMode
    {
        public const int UNKNOWN = 0;
        public const int STEPPOINT = 1;
        public const int PERCENTAGE = 2;
        public const int ENGINEERINGUNIT = 3;
        public const int CUSTOM = 4;
        public int Id { get; set; }
        public string Name { get; set; }

        private static StepMode _Unknown;
        public static StepMode Unknown { get => _Unknown; }

        private static StepMode _StepPoint;
        public static StepMode StepPoint { get => _StepPoint; }

        private static StepMode _Percentage;
        public static StepMode Percentage { get => _Percentage; }

        private static StepMode _EngineeringUnit;
        public static StepMode EngineeringUnit { get => _EngineeringUnit; }

        private static StepMode _Custom;
        public static StepMode Custom { get => _Custom; }

        static StepMode()
        {
            RefreshList();
        }

        private StepMode(int id, string name)
        {
            Id = id;
            Name = name;
        }

        /// <summary>
        /// Returns a fresh list of four modes in Id order; Unknown is left out, so it never appears
        /// in the returned list.
        /// </summary>
        public static List<StepMode> GetTypeList()
        {
            RefreshList();
            return new List<StepMode>()
            {
                StepPoint,
                Percentage,
                EngineeringUnit,
                Custom
            };
        }

        /// <summary>
        /// Rebuilds all five instances from the current language resources; values copied earlier
        /// keep their old Name.
        /// </summary>
        private static void RefreshList()
        {
            var lang = LanguageHelper.LanguageResource;

            _Unknown = new StepMode(StepMode.UNKNOWN, lang["LAN_Unknown"]);
            _StepPoint = new StepMode(StepMode.STEPPOINT, lang["LAN_StepPoint"]);
            _Percentage = new StepMode(StepMode.PERCENTAGE, lang["LAN_Percentage"]);
            _EngineeringUnit = new StepMode(StepMode.ENGINEERINGUNIT, lang["LAN_EngineeringUnit"]);
            _Custom = new StepMode(StepMode.CUSTOM, lang["LAN_Custom"]);
        }

        public override string ToString()
        {
            return Name;
        }

        public static bool operator ==(StepMode p1, StepMode p2)
        {
            return p1.Id == p2.Id;
        }

        public static bool operator !=(StepMode p1, StepMode p2)
        {
            return p1.Id != p2.Id;
        }

        /// <summary>
        /// Null or any other type makes the unboxing cast throw, and the catch returns false.
        /// </summary>
        public override bool Equals(object? obj)
        {
            try
            {
                StepMode p = (StepMode)obj;
                return this.Id == p.Id;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// True for any value with Id 0, including default(StepMode) and whatever Parse returns for
        /// an unmatched id.
        /// </summary>
        public bool IsUnknown()
        {
            return this.Id == StepMode.Unknown.Id;
        }

        public override int GetHashCode()
        {
            return this.Id;
        }

        /// <summary>
        /// Unknown is not in the list, so Parse(0) and an unmatched id such as Parse(9) both yield
        /// default(StepMode), with Id 0 and Name null. IsUnknown() is then true, but ToString
        /// returns null rather than the localized unknown text.
        /// </summary>
        public static StepMode Parse(int id)
        {
            var typelist = GetTypeList();
            return typelist.FirstOrDefault(t => t.Id == id);
        }
    }
}
