/*
 * Models a step's trip mode as a struct pairing a fixed integer Id (0–2) with a localized name, so
 * modes compare by Id while ToString shows the current language's text. Static instances are built
 * in the static constructor and rebuilt by every GetTypeList call, which Parse goes through.
 * Equality, inequality and hashing use Id alone.
 */
using Configuration;
using System.Collections.Generic;
using System.Linq;

namespace IXVOTRA.UI
{
    /// <summary>
    /// 步骤过程行程模式
    /// </summary>
    public struct StepTripMode
    {
        public const int UNKNOWN = 0;
        public const int ROUND = 1;
        public const int SINGLE = 2;
        public int Id { get; set; }
        public string Name { get; set; }

        private static StepTripMode _Unknown;
        public static StepTripMode Unknown { get => _Unknown; }

        private static StepTripMode _Round;
        public static StepTripMode Round { get => _Round; }

        private static StepTripMode _Single;
        public static StepTripMode Single { get => _Single; }

        static StepTripMode()
        {
            RefreshList();
        }

        private StepTripMode(int id, string name)
        {
            Id = id;
            Name = name;
        }

        /// <summary>
        /// Returns a fresh list of Round then Single; Unknown is left out.
        /// </summary>
        public static List<StepTripMode> GetTypeList()
        {
            RefreshList();
            return new List<StepTripMode>()
            {
                Round,
                Single
            };
        }

        private static void RefreshList()
        {
            var lang = LanguageHelper.LanguageResource;

            _Unknown = new StepTripMode(StepTripMode.UNKNOWN, lang["LAN_Unknown"]);
            _Round = new StepTripMode(StepTripMode.ROUND, lang["LAN_RoundTrip"]);
            _Single = new StepTripMode(StepTripMode.SINGLE, lang["LAN_OneWay"]);
        }

        public override string ToString()
        {
            return Name;
        }

        public static bool operator ==(StepTripMode p1, StepTripMode p2)
        {
            return p1.Id == p2.Id;
        }

        public static bool operator !=(StepTripMode p1, StepTripMode p2)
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
                StepTripMode p = (StepTripMode)obj;
                return this.Id == p.Id;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// True for any value with Id 0, including default(StepTripMode).
        /// </summary>
        public bool IsUnknown()
        {
            return this.Id == StepTripMode.Unknown.Id;
        }

        public override int GetHashCode()
        {
            return this.Id;
        }

        /// <summary>
        /// Unknown is not in the list, so Parse(0) or Parse(5) yields default(StepTripMode), with
        /// Id 0 and Name null. It equals Unknown under ==, but ToString returns null.
        /// </summary>
        public static StepTripMode Parse(int id)
        {
            var typelist = GetTypeList();
            return typelist.FirstOrDefault(t => t.Id == id);
        }
    }
}
