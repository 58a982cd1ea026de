using Obdalio.Core;

namespace Obdalio.Business.Pressure
{
    internal static class Helper
    {
        /// <summary>
        /// Converts unit and pressure type; gauge and absolute differ by an atmosphere of 100 kPa, as in
        /// TPressureRange.Update.
        /// </summary>
        public static double ConvertPressureValue(double value, PressureUnit fromUnit, PressureType fromType, PressureUnit toUnit, PressureType toType)
        {
            value = PressureHelper.ConvertPType(value, fromUnit, fromType, toType, 100);
            return Unit.Convert(value, fromUnit, toUnit);
        }
    }
}
