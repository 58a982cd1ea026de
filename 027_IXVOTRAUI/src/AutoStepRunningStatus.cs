/*
 * Models the three automatic-process states as a struct with a fixed integer Id and a localized
 * display name, so states compare by Id while ToString shows text in the current language. Three
 * static instances are built from language resource keys in the static constructor. Every
 * GetTypeList call rebuilds them, and Parse goes through GetTypeList, so names reflect the newest
 * resources. Equality, inequality and hashing all use Id alone; Name never takes part.
 */
using Configuration;
using System.Collections.Generic;
using System.Linq;

namespace IXVOTRA.UI
{
    /// <summary>
    /// 自动流程运行状态，0为测量，1为控制，2为降压
    /// </summary>
    public struct AutoStepRunningStatus
    {
        public const int MEASURE = 0;
        public const int CONTROL = 1;
        public const int VENT = 2;

        public int Id { get; set; }
        public string Name { get; set; }

        private static AutoStepRunningStatus _Measure;
        public static AutoStepRunningStatus Measure { get => _Measure; }

        private static AutoStepRunningStatus _Control;
        public static AutoStepRunningStatus Control { get => _Control; }

        private static AutoStepRunningStatus _Vent;
        public static AutoStepRunningStatus Vent { get => _Vent; }

        static AutoStepRunningStatus()
        {
            RefreshList();
        }

        private AutoStepRunningStatus(int id, string name)
        {
            Id = id;
            Name = name;
        }

        /// <summary>
        /// Replaces all three static instances, looking each name up by key at call time, so a
        /// value copied out earlier keeps its old text.
        /// </summary>
        private static void RefreshList()
        {
            var lang = LanguageHelper.LanguageResource;

            _Measure = new AutoStepRunningStatus(MEASURE, lang["LAN_Measure"]);
            _Control = new AutoStepRunningStatus(CONTROL, lang["LAN_Control"]);
            _Vent = new AutoStepRunningStatus(VENT, lang["LAN_Evacuate"]);
        }

        public override string ToString()
        {
            return Name;
        }

        public static bool operator ==(AutoStepRunningStatus p1, AutoStepRunningStatus p2)
        {
            return p1.Id == p2.Id;
        }

        public static bool operator !=(AutoStepRunningStatus p1, AutoStepRunningStatus p2)
        {
            return p1.Id != p2.Id;
        }

        /// <summary>
        /// A null or non-AutoStepRunningStatus argument makes the unboxing cast throw, and the
        /// catch turns that into false.
        /// </summary>
        public override bool Equals(object? obj)
        {
            try
            {
                AutoStepRunningStatus p = (AutoStepRunningStatus)obj;
                return this.Id == p.Id;
            }
            catch
            {
                return false;
            }
        }

        public override int GetHashCode()
        {
            return this.Id;
        }

        /// <summary>
        /// An id outside 0–2 finds no match, so FirstOrDefault yields
        /// default(AutoStepRunningStatus) with Id 0 and Name null; Parse(5) then compares equal to
        /// Measure under ==, though its ToString returns null.
        /// </summary>
        public static AutoStepRunningStatus Parse(int id)
        {
            var list = GetTypeList();
            return list.FirstOrDefault(t => t.Id == id);
        }

        /// <summary>
        /// Refreshes names first, then returns a new list in Id order (Measure, Control, Vent), so
        /// callers may change the list without touching the statics.
        /// </summary>
        public static List<AutoStepRunningStatus> GetTypeList()
        {
            RefreshList();
            return new List<AutoStepRunningStatus>()
            {
                Measure,
                Control,
                Vent
            };
        }
    }
}
