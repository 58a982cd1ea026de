/*
 * Builds the automatic stepping option from the stored user config and hands it to the auto-step
 * manager, with the service controller as its output. Stored kPa values get 100 added for absolute
 * pressure, are converted to the controller's current unit, rounded to its decimals and clamped to
 * the setpoint range of the selected controlling function item. ConvertAutoStepOption reads unit,
 * decimals and pressure type from the controller on every call.
 */
using System;
using System.Linq;
using IXVOTRA.BLL.App.Steps.Auto;
using IXVOTRA.ConfigCenter;
using IXVOTRA.ConfigCenter.Config;
using Obdalio.Core;
using Obdalio.DotNetEx;

namespace IXVOTRA.BLL.NngService.ConfigHelper
{
    public class AutoStepConfigHelper
    {
        internal static void LoadAutoStepConfig()
        {
            var config = UserConfigManager.GetAutoStepConfig();
            // The clamping range comes from whichever controlling function item is selected at
            // load time.
            var option = ConvertAutoStepOption(config, ServiceManager.Controller.CalculateSetpointRangeForFunctionItem(ServiceManager.Controller.SelectedControllingFuncItem));
            AutoStepManager.Instance.SetOption(option).SetOutput(ServiceManager.Controller);

            // 针对压力制再特别处理
            ServiceManager.Controller.PressureTypeChanged -= AutoStepManager.Instance.PressureTypeChanged;
            // Removing the handler before adding it means repeated loads leave exactly one
            // subscription instead of stacking duplicates.
            ServiceManager.Controller.PressureTypeChanged += AutoStepManager.Instance.PressureTypeChanged;
        }

        internal static AutoStepOption ConvertAutoStepOption(AutoStepConfig config, BLL.Controller.Calculator.SetpointRangeCalculator.SetpointRangeInfo setpointRangeInfo)
        {
            AutoStepOption option = null;
            PressureUnit unit = ServiceManager.Controller.PressureUnit;
            int decimals = ServiceManager.Controller.Decimals;
            PressureType pType = ServiceManager.Controller.ControlOption.PressureType;

            double lower = config.RangeLower_kPa;
            double upper = config.RangeUpper_kPa;
            if (pType == PressureType.Absolute)
            {
                // Both range ends get the same 100 kPa offset as the custom points below, e.g.
                // 0..500 becomes 100..600 kPa before conversion.
                lower += 100;
                upper += 100;
            }
            double lrv = Math.Round(ServiceManager.Controller.Board.UnitConvertFromKPa(lower, (Unit)unit), decimals);
            double urv = Math.Round(ServiceManager.Controller.Board.UnitConvertFromKPa(upper, (Unit)unit), decimals);

            // 最小最大收到约束
            if (XMath.IsLessEqual(lrv, setpointRangeInfo.Lrv))
            {
                lrv = setpointRangeInfo.Lrv;
            }
            if (XMath.IsGreater(urv, setpointRangeInfo.Urv))
            {
                urv = setpointRangeInfo.Urv;
            }

            // Any other StepMode matches no case, so the method returns null.
            switch (config.StepMode)
            {
                case Common.Enum.StepMode.PointCount:
                    option = new AutoStepOption(config.StepMode, config.TravelMode, config.DwellTimeSeconds, config.Cycles, config.CyclesIntervalTimeSeconds,
                        lrv, urv, (Unit)unit, pType,
                        config.PointCount);
                    break;
                case Common.Enum.StepMode.PercentValue:
                    option = new AutoStepOption(config.StepMode, config.TravelMode, config.DwellTimeSeconds, config.Cycles, config.CyclesIntervalTimeSeconds,
                        lrv, urv, (Unit)unit, pType,
                        config.PercentValue);
                    break;
                case Common.Enum.StepMode.StepValue:
                    option = new AutoStepOption(config.StepMode, config.TravelMode, config.DwellTimeSeconds, config.Cycles, config.CyclesIntervalTimeSeconds,
                        lrv, urv, (Unit)unit, pType,
                        Math.Round(ServiceManager.Controller.Board.UnitConvertFromKPa(config.StepValue_kPa, (Unit)unit), decimals));
                    break;
                case Common.Enum.StepMode.CustomArray:
                    var customPointsScaled = config.CustomPoints_kPa.Select<double, double>(o =>
                    {
                        if (pType == PressureType.Absolute)
                            o += 100; // 绝压需要加上大气压
                        return Math.Round(ServiceManager.Controller.Board.UnitConvertFromKPa(o, (Unit)unit), decimals); // 转换单位
                    }).ToList<double>();
                    // This subclass takes no StepMode argument.
                    option = new CustomAutoStepOption(config.TravelMode, config.DwellTimeSeconds, config.Cycles, config.CyclesIntervalTimeSeconds,
                        lrv, urv, (Unit)unit, pType,
                        customPointsScaled.Where(o => o >= lrv && o <= urv).ToList());
                    break;
            }

            return option;
        }
    }
}
