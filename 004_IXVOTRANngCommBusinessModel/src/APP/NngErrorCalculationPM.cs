/*
 * Pairs a board PM type and a pressure type with a list of error-calculation range entries.
 */
using System.Collections.Generic;
using IXVOTRA.Common.Enum;
using Obdalio.Core;

namespace IXVOTRA.NngComm.BusinessModel.APP
{
    public class NngErrorCalculationPM
    {
        public BoardPMType BoardPMType { get; set; }
        public PressureType PType { get; set; }
        /// <summary>
        /// Starts as an empty list, so a new instance can be iterated without a null check.
        /// </summary>
        public List<NngErrorCalculationPMRange> Ranges { get; set; } = new List<NngErrorCalculationPMRange>();
    }
}
