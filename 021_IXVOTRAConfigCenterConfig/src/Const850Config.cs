/*
 * Holds switches and a precision range for a model's optional features; every switch is on by
 * default.
 */
using Newtonsoft.Json;

namespace IXVOTRA.ConfigCenter.Config
{
    public class Const850Config
    {
        public bool IsExpansionInterfaceEnabled { get; set; } = true;
        public bool IsExternalPMEnabled { get; set; } = true;
        public bool IsCC30Enabled { get; set; } = true;
        public bool IsHighPrecisionPMEnabled { get; set; } = true;
        /// <summary>
        /// The range defaults to 0 to 1, and nothing here checks that the low limit stays at or
        /// below the high limit.
        /// </summary>
        public double AllowedPrecisionLowLimit { get; set; } = 0;
        public double AllowedPrecisionHighLimit { get; set; } = 1;
    }
}
