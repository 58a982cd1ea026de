using IXVOTRA.BLL.Controller.Calculator;
using Obdalio.Business.Config;
using Obdalio.Business.Pressure;
using Obdalio.Business.ProcessFunctions;
using Obdalio.Core;

namespace IXVOTRA.BLL.Controller
{
    /// <summary>
    /// The tare and height corrections of a functional item applied to a value in kPa: forward turns what
    /// the board controls into what the item shows, reverse the other way.
    /// </summary>
    public static class ControllerHelper
    {
        public static double CalculateForwardCorrectedValue_kPa_ForHeightAndTare(bool isLiquid, PressureType pType, PressureFunctionalItem pFuncItem, double value_kPa, double atmosphere_kPa_Abs)
        {
            var tare = pFuncItem?.FuncMgr.GetProcessFunction<Tare>();
            if (tare != null && tare.Enable)
                value_kPa = Tare.CalculateTare(value_kPa, TareValue_kPa(tare));
            var height = pFuncItem?.FuncMgr.GetProcessFunction<HeightCorrection>();
            if (height != null && height.Enable)
                value_kPa = Height(height, isLiquid, pType, value_kPa, atmosphere_kPa_Abs, false);
            return value_kPa;
        }

        public static double CalculateReverseCorrectedValue_kPa_ForHeightAndTare(bool isLiquid, PressureType pType, PressureFunctionalItem pFuncItem, double value_kPa, double atmosphere_kPa_Abs)
        {
            var height = pFuncItem?.FuncMgr.GetProcessFunction<HeightCorrection>();
            if (height != null && height.Enable)
                value_kPa = Height(height, isLiquid, pType, value_kPa, atmosphere_kPa_Abs, true);
            var tare = pFuncItem?.FuncMgr.GetProcessFunction<Tare>();
            if (tare != null && tare.Enable)
                value_kPa = Tare.CalculateReverseTare(value_kPa, TareValue_kPa(tare));
            return value_kPa;
        }

        static double TareValue_kPa(Tare tare) => tare.Unit is PressureUnit ? Units.Convert(tare.GetTareValue(), tare.Unit, PressureUnit.kPa) : tare.GetTareValue();

        static double Height(HeightCorrection hc, bool isLiquid, PressureType pType, double value_kPa, double atm, bool reverse)
        {
            var c = hc.Config;
            var density = UnitsConverter.ToDensity(c.Density, c.UnitsType, UnitsType.SI);
            var gravity = UnitsConverter.ToGravity(c.Gravity, c.UnitsType, UnitsType.SI);
            var h = UnitsConverter.ToHeight(c.Height, c.UnitsType, UnitsType.SI);
            var t = c.TemperatureUnit is TemperatureUnit ? Units.Convert(c.TemperatureValue, c.TemperatureUnit, TemperatureUnit.C) : double.NaN;
            bool refAtm = pType != PressureType.Absolute;
            return reverse
                ? HeightCorrection.CalculateReverseHeightCorrection(isLiquid, pType, value_kPa, density, gravity, h, t, atm, refAtm)
                : HeightCorrection.CalculateHeightCorrection(isLiquid, pType, value_kPa, density, gravity, h, t, atm, refAtm);
        }

        /// <summary>
        /// A zero setpoint outside the limited range is still taken in gauge mode when zero lies inside the
        /// range the sensor and supply allow (only the user limits exclude it).
        /// </summary>
        public static bool CheckSetpointRangeInfoSupportZeroInput(ControlOption option, SetpointRangeCalculator.SetpointRangeInfo info)
            => option.PressureType != PressureType.Absolute && info.LrvWithoutSetpointLimit <= 0 && info.UrvWithouSetpointLimit >= 0;
    }
}
