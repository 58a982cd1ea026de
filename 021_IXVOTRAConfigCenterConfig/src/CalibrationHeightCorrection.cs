/*
 * Holds the settings for a height correction, each with a default, as settable properties with no
 * checks.
 */
using Newtonsoft.Json;
using Obdalio.Core;

namespace IXVOTRA.ConfigCenter.Config
{
    public class CalibrationHeightCorrection
    {
        public double Height { get; set; } = 0;
        public bool isMetric { get; set; } = true;
        /// <summary>
        /// 1.293f is a float literal widened to double, so the stored default is the nearest float
        /// value, not exactly 1.293.
        /// </summary>
        public double Density { get; set; } = 1.293f;
        public double Gravity { get; set; } = 9.8;
        public double TemperatureValue { get; set; } = 25;
        public Unit HeightTemperatureUnit { get; set; } = TemperatureUnit.C;
        public double Overtime { get; set; } = 300;
    }
}
