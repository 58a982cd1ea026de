/*
 * Turns the stored manual-step configuration into a ManualStepManager and installs it on
 * ServiceManager. Custom mode steps through the configured pressure points, and any other mode
 * becomes a value step measured in the controller's current unit.
 */
using IXVOTRA.BLL.App.Steps.Manual;
using IXVOTRA.ConfigCenter;
using IXVOTRA.ConfigCenter.Config;
using Obdalio.Core;
using IXVOTRA.Common.Enum;
using IXVOTRA.BLL.Controller;

namespace IXVOTRA.BLL.NngService.ConfigHelper
{
    internal static class ManualStepConfigHelper
    {
        #region Step
        /// <summary>
        /// 加载手操阶跃配置
        /// </summary>
        internal static void LoadManualStepConfig()
        {
            ManualStepConfig config = UserConfigManager.GetControllerManualStepConfig();
            ServiceManager.ManualStep = GetManualStepManager(config);
        }

        /// <summary>
        /// 获取手操阶跃管理器
        /// </summary>
        /// <param name="mconfig">配置对象</param>
        /// <returns>手操阶跃管理器</returns>
        internal static ManualStepManager GetManualStepManager(ManualStepConfig mconfig)
        {
            IManualStep currentManualStep = null;
            StepMode sm = mconfig.ManualStepMode;
            switch (sm)
            {
                case StepMode.Custom:
                    // An index that is negative or past the end is reset to 0. For example, 3
                    // points with index 5 starts at point 0. With a null or empty list, the step
                    // is built with a null point.
                    int i = mconfig.CustomPointIndex;
                    if (i >= (mconfig.CustomPoints_kPa?.Count ?? 0) || i < 0)
                        i = 0;
                    currentManualStep = new CustomStep(ServiceManager.Controller, mconfig.CustomPoints_kPa?.Count > 0 ? mconfig.CustomPoints_kPa[i] : null, ServiceManager.Controller.ControlOption.PressureType);
                    break;
                default:
                    // Any mode other than Custom is normalized to Percent, so the manager never
                    // receives an unhandled mode.
                    sm = StepMode.Percent;
                    // The value step starts at the controller's target pressure. Its step size is
                    // the stored kPa step converted to the current unit and rounded to the
                    // controller's decimals.
                    currentManualStep = new ValueStep(ServiceManager.Controller)
                        .SetCurrent(ServiceManager.Controller.PressureUnit, ServiceManager.Controller.TargetPressure)
                        .SetStep(System.Math.Round(ServiceManager.Controller.Board.UnitConvertFromKPa(mconfig.ValueModeStepValueKPa,
                        ServiceManager.Controller.PressureUnit), ServiceManager.Controller.Decimals));
                    break;
            }

            return new ManualStepManager(currentManualStep, sm);
        }
        #endregion
    }
}
