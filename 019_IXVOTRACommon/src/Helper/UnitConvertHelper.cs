/*
 * Forwards a pressure value to Units.Convert. Both overloads pack the source and destination
 * units, the pressure type and an atmosphere value in kPa into one PressureUnitConvertOption. They
 * differ only in using double or float precision.
 */
using System;
using System.Text;
using Obdalio.Core;

namespace IXVOTRA.Common.Helper
{
    public class UnitConvertHelper
    {
        /// <summary>
        /// 单位转换
        /// </summary>
        /// <param name="pressure"></param>
        /// <param name="source"></param>
        /// <param name="des"></param>
        /// <returns></returns>
        public static double UnitConvert(double pressure, Unit source, Unit des, PressureType ptype, double atm_kpa)
        {
            // A new option object is built on every call, so separate calls share no state.
            var op = new PressureUnitConvertOption
            {
                SourceUnit = source,
                DestUnit = des,
                PressureType_NormalPressureUnit = ptype,
                Atmosphere_kPa = atm_kpa
            };
            return Units.Convert(pressure, op);
        }
        /// <summary>
        /// 单位转换
        /// </summary>
        /// <param name="pressure"></param>
        /// <param name="source"></param>
        /// <param name="des"></param>
        /// <returns></returns>
        public static float UnitConvert(float pressure, Unit source, Unit des, PressureType ptype, double atm_kpa)
        {
            var op = new PressureUnitConvertOption
            {
                SourceUnit = source,
                DestUnit = des,
                PressureType_NormalPressureUnit = ptype,
                Atmosphere_kPa = atm_kpa
            };
            // The float return type means Units.Convert must offer a float-returning overload,
            // because a double result would need an explicit cast to compile.
            return Units.Convert(pressure, op);
        }
    }
}
