/*
 * Plain settable data holder grouping a BoardPMType, its list of ranges, and an auto-range unit id
 * and text.
 */
using IXVOTRA.Common.Enum;
using System.Collections.Generic;

namespace IXVOTRA.NngComm.BusinessModel
{
    public class NngControlPM
    {
        public BoardPMType BoardPMType { get; set; }
        /// <summary>
        /// Starts as an empty list rather than null, so callers can add ranges without creating
        /// one.
        /// </summary>
        public List<NngControlPMRange> Ranges { get; set; } = new List<NngControlPMRange>();
        public int AutoRangePUnitId { get; set; }
        public string AutoRangePUnitText { get; set; }
    }
}
