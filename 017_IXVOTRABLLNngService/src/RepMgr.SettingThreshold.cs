/*
 * Serves get and set requests for the controller's stability-judgement thresholds and its pressure
 * slew-rate limit, all kept in the special board feature config. Each setter loads that config,
 * overwrites only its own fields and saves the whole object back, so fields set by the other
 * handlers keep their values. Pressure values are stored in kPa and converted only at the edges.
 * Setters convert from the unit the client names, and getters convert to the controller's current
 * pressure unit and round to its decimal count. Percent and second values pass through without
 * conversion.
 */
using System;

using IXVOTRA.BLL.NngService.ConfigHelper;
using IXVOTRA.ConfigCenter;
using IXVOTRA.ConfigCenter.Config;
using IXVOTRA.NngComm.BusinessModel;


using Obdalio.Core;
using Obdalio.Message.NNG.CommMsg;


using MethodName = IXVOTRA.Common.Enum.MethodName;

namespace IXVOTRA.BLL.NngService;

/// <summary>
/// 数据服务器响应类
/// </summary>
internal partial class RepMgr
{

    #region 定值检查-悬停判稳

    /// <summary>
    /// 初始化处理
    /// </summary>
    private static void InitHandler_SettingThreshold()
    {
        //快速判稳的参数设置
        RepService.RegisterMessageHandler(MethodName.GetFastStabilitySetting, GetFastStabilitySetting);
        // Handlers are registered in get/set pairs per setting, and each get reads back the fields
        // its matching set writes.
        RepService.RegisterMessageHandler(MethodName.SetFastStabilitySetting, SetFastStabilitySetting);

        //标准判稳的参数设置
        RepService.RegisterMessageHandler(MethodName.GetStandardStabilitySetting, GetStandardStabilitySetting);
        RepService.RegisterMessageHandler(MethodName.SetStandardStabilitySetting, SetStandardStabilitySetting);

        //自定义判稳参数
        RepService.RegisterMessageHandler(MethodName.GetCustomStabilityThreshold, GetCustomStabilityThreshold);
        RepService.RegisterMessageHandler(MethodName.SetCustomStabilityThreshold, SetCustomStabilityThreshold);

        //压力速率限控
        RepService.RegisterMessageHandler(MethodName.GetSlewRateLimit, GetSlewRateLimitThreshold);
        RepService.RegisterMessageHandler(MethodName.SetSlewRateLimit, SetSlewRateLimitThreshold);
    }

    /// <summary>
    /// 设置压力速率限控
    /// </summary>
    /// <param name="msg"></param>
    /// <returns></returns>
    private static NngBooleanModel SetSlewRateLimitThreshold(NngCommMsg msg)
    {
        // The client sends the limits in a pressure unit of its own choosing, identified by
        // PressureUnitId.
        var params_in = msg.GetNngModel<NngSlewRateThreshold>();

        // The as-cast gives null if the lookup returns nothing or returns a unit that is not a
        // PressureUnit. Either way the request is refused before the config is read, so nothing is
        // saved.
        var item = Units.GetUnitById(params_in.PressureUnitId) as PressureUnit;
        if (null == item)
        {
            return new NngBooleanModel(false);
        }

        // The whole config is loaded so that the save below keeps every field other than the two
        // rate limits.
        var config = ControllerConfigHelper.GetSpecialBoardFeatureConfig();
        // Both limits are stored in kPa per second whatever unit the client used, which lets the
        // getter show them in the controller's current unit.
        config.ControlRateLower_kPaPreSecond = UnitConvertToKPa(params_in.SlewRateLower, item);
        config.ControlRateUpper_kPaPreSecond = UnitConvertToKPa(params_in.SlewRateUpper, item);
        ControllerConfigHelper.SaveSpecialBoardFealtConfig(config);

        return new NngBooleanModel(true);
    }

    /// <summary>
    /// 获取压力速率限控
    /// </summary>
    /// <param name="msg"></param>
    /// <returns></returns>
    private static NngSlewRateThreshold GetSlewRateLimitThreshold(NngCommMsg msg)
    {
        // Values are rounded to the controller's decimal count. Math.Round rounds halves to even
        // by default, so with 2 decimals 1.23456 becomes 1.23 and 0.125 becomes 0.12.
        var decimals = ServiceManager.Controller.Decimals;
        var result = new NngSlewRateThreshold();
        var config = ControllerConfigHelper.GetSpecialBoardFeatureConfig();
        // The reply uses the controller's current pressure unit, which may differ from the unit
        // the setter was called with. It names that unit by Id and Name so the client can label
        // the numbers.
        var item = ServiceManager.Controller.PressureUnit;

        result.SlewRateLower = Math.Round(UnitConvertFromKPa(config.ControlRateLower_kPaPreSecond, item), decimals);
        result.SlewRateUpper = Math.Round(UnitConvertFromKPa(config.ControlRateUpper_kPaPreSecond, item), decimals);
        result.PressureUnitId = item.Id;
        result.PressureUnitText = item.Name;
        return result;
    }

    /// <summary>
    /// 获取自定义的判稳阈值
    /// </summary>
    /// <param name="msg"></param>
    /// <returns></returns>
    private static NngCustomStabilityThreshold GetCustomStabilityThreshold(NngCommMsg msg)
    {
        var decimals = ServiceManager.Controller.Decimals;
        var unit = ServiceManager.Controller.PressureUnit;
        var result = new NngCustomStabilityThreshold();
        var config = ControllerConfigHelper.GetSpecialBoardFeatureConfig();
        // Percent thresholds are only rounded, because they carry no pressure unit.
        result.StabilityValueInPercentLower = Math.Round(config.StabilityInPercentLower, decimals);
        result.StabilityValueInPercentUpper = Math.Round(config.StabilityInPercentUpper, decimals);
        // Single-side band values are stored in kPa and converted to the controller's unit before
        // rounding.
        result.StabilityValueLower = Math.Round(UnitConvertFromKPa(config.StabilityValueInSingleSideLower_kPa, unit), decimals);
        result.StabilityValueUpper = Math.Round(UnitConvertFromKPa(config.StabilityValueInSingleSideUpper_kPa, unit), decimals);
        result.StabilityValueUnitId = unit.Id;
        result.StabilityValueUnitText = unit.Name;
        // Second counts are returned as stored, without rounding.
        result.StabilitySecondLower = config.StabilitySecondLower;
        result.StabilitySeccondUpper = config.StabilitySecondUpper;
        return result;
    }

    /// <summary>
    /// 设置自定义的判稳阈值
    /// </summary>
    /// <param name="msg"></param>
    /// <returns></returns>
    private static NngBooleanModel SetCustomStabilityThreshold(NngCommMsg msg)
    {
        var decimals = ServiceManager.Controller.Decimals;
        var result = msg.GetNngModel<NngCustomStabilityThreshold>();

        // Only the two band values depend on this unit. Even so, if it does not resolve to a
        // PressureUnit the whole request is refused and none of the percent or second fields are
        // saved either.
        var item = Units.GetUnitById(result.StabilityValueUnitId) as PressureUnit;
        if (null == item)
        {
            return new NngBooleanModel(false);
        }

        var config = ControllerConfigHelper.GetSpecialBoardFeatureConfig();
        config.StabilityInPercentLower = result.StabilityValueInPercentLower;
        config.StabilityInPercentUpper = result.StabilityValueInPercentUpper;
        // The band values are converted to kPa so storage does not depend on the client's unit,
        // and the getter converts them back to the controller's unit.
        config.StabilityValueInSingleSideLower_kPa = UnitConvertToKPa(result.StabilityValueLower, item);
        config.StabilityValueInSingleSideUpper_kPa = UnitConvertToKPa(result.StabilityValueUpper, item);
        config.StabilitySecondLower = result.StabilitySecondLower;
        config.StabilitySecondUpper = result.StabilitySeccondUpper;
        ControllerConfigHelper.SaveSpecialBoardFealtConfig(config);

        return new NngBooleanModel(true);
    }

    /// <summary>
    /// 获取快速判稳参数
    /// </summary>
    /// <param name="msg"></param>
    /// <returns></returns>
    private static NngStabilitySetting GetFastStabilitySetting(NngCommMsg msg)
    {
        var settingInfo = new NngStabilitySetting();
        var config = ControllerConfigHelper.GetSpecialBoardFeatureConfig();
        // Fast and standard modes keep only a percentage and a duration. The unit text is fixed,
        // and no conversion or rounding is applied.
        settingInfo.StabilityValueInPercent = config.FastModeStabilityInPercent;
        settingInfo.UnitText = "%FS";
        settingInfo.StabilitySecond = config.FastModeStabilitySeconds;
        return settingInfo;
    }

    /// <summary>
    /// 设置快速判稳参数
    /// </summary>
    /// <param name="msg"></param>
    /// <returns></returns>
    private static NngBooleanModel SetFastStabilitySetting(NngCommMsg msg)
    {
        // The incoming values are not checked, and the reply is true once the save call returns.
        var settingInfo = msg.GetNngModel<NngStabilitySetting>();
        var config = ControllerConfigHelper.GetSpecialBoardFeatureConfig();
        config.FastModeStabilityInPercent = settingInfo.StabilityValueInPercent;
        config.FastModeStabilitySeconds = settingInfo.StabilitySecond;
        ControllerConfigHelper.SaveSpecialBoardFealtConfig(config);
        return new NngBooleanModel(true);
    }

    /// <summary>
    /// 获取标准判稳参数
    /// </summary>
    /// <param name="msg"></param>
    /// <returns></returns>
    private static NngStabilitySetting GetStandardStabilitySetting(NngCommMsg msg)
    {
        var settingInfo = new NngStabilitySetting();
        var config = ControllerConfigHelper.GetSpecialBoardFeatureConfig();
        settingInfo.StabilityValueInPercent = config.StandardModeStabilityInPercent;
        settingInfo.UnitText = "%FS";
        settingInfo.StabilitySecond = config.StandardModeStablilitySeconds;
        return settingInfo;
    }

    /// <summary>
    /// 设置标准判稳参数
    /// </summary>
    /// <param name="msg"></param>
    /// <returns></returns>
    private static NngBooleanModel SetStandardStabilitySetting(NngCommMsg msg)
    {
        // This is the same load-change-save sequence as the fast-mode setter, but it writes the
        // standard-mode fields.
        var settingInfo = msg.GetNngModel<NngStabilitySetting>();
        var config = ControllerConfigHelper.GetSpecialBoardFeatureConfig();
        config.StandardModeStabilityInPercent = settingInfo.StabilityValueInPercent;
        config.StandardModeStablilitySeconds = settingInfo.StabilitySecond;
        ControllerConfigHelper.SaveSpecialBoardFealtConfig(config);
        return new NngBooleanModel(true);
    }
    #endregion
}
