/*
 * Gives callers one place to read and write the settings of the alarm, filter, height-correction,
 * scale, stability and tare process functions that a ProcessFunctionManager holds. Each getter
 * asks the manager for the function of the matching type. It returns that function's Config, or a
 * newly built default config when the manager returns null. Each setter looks the function up the
 * same way and hands the config to its SetConfig. When the function is absent the setter does
 * nothing, so the setting is dropped without an error. The helper keeps no settings of its own,
 * and every call goes back to the manager.
 */
using Obdalio.Business.ProcessFunctions;
using Obdalio.Core;

namespace Obdalio.Business.Config;

public class ConfigHelper
{
    /// <summary>
    /// Used by every getter and setter; the helper asks it on each call and does not cache the
    /// functions it returns.
    /// </summary>
    private readonly ProcessFunctionManager _ProcessFunctionManager;

    public ConfigHelper(ProcessFunctionManager processFunctionManager)
    {
        _ProcessFunctionManager = processFunctionManager;
    }

    public AlarmConfig GetAlarmConfig()
    {
        // This default is returned when no Alarm function is found, so callers never receive null;
        // the other getters follow the same pattern.
        AlarmConfig config = new AlarmConfig();
        ProcessFunctions.Alarm? alarm = GetProcessFunction<ProcessFunctions.Alarm>();
        if (alarm != null)
        {
            config = alarm.Config;
        }

        return config;
    }

    public void SetAlarmConfig(AlarmConfig config)
    {
        ProcessFunctions.Alarm? alarm = GetProcessFunction<ProcessFunctions.Alarm>();
        if (alarm != null)
        {
            // Neither a return value nor an exception reports whether the alarm existed, so
            // callers cannot tell a stored config from an ignored one.
            alarm.SetConfig(config);
        }
    }

    public FilterConfig GetFilterConfig()
    {
        FilterConfig config = new FilterConfig();
        ProcessFunctions.Filter? filter = GetProcessFunction<ProcessFunctions.Filter>();
        if (filter != null)
        {
            config = filter.Config;
        }

        return config;
    }

    public void SetFilterConfig(FilterConfig config)
    {
        ProcessFunctions.Filter? filter = GetProcessFunction<ProcessFunctions.Filter>();
        if (filter != null)
        {
            filter.SetConfig(config);
        }
    }

    // ------------------------------------------------------------------------------------------------
    // 高度修正

    public HeightCorrectionConfig GetHeightCorrectionConfig()
    {
        HeightCorrectionConfig config = new HeightCorrectionConfig();
        ProcessFunctions.HeightCorrection? heightCalibration = GetProcessFunction<ProcessFunctions.HeightCorrection>();
        if (heightCalibration != null)
        {
            config = heightCalibration.Config;
        }

        return config;
    }

    /// <summary>
    /// isIdealGas goes to HeightCorrection.SetConfig alongside the config, because
    /// HeightCorrectionConfig has no field for it; callers supply it on each set.
    /// </summary>
    public void SetHeightCorrectionConfig(HeightCorrectionConfig config, bool isIdealGas)
    {
        ProcessFunctions.HeightCorrection? heightCalibration = GetProcessFunction<ProcessFunctions.HeightCorrection>();
        if (heightCalibration != null)
        {
            heightCalibration.SetConfig(config, isIdealGas);
        }
    }

    public ScaleConfig GetScaleConfig()
    {
        ScaleConfig config = new ScaleConfig();
        ProcessFunctions.Scale? scale = GetProcessFunction<ProcessFunctions.Scale>();
        if (scale != null)
        {
            config  = scale.Config;
        }

        return config;
    }

    public void SetScaleConfig(ScaleConfig config)
    {
        ProcessFunctions.Scale? scale = GetProcessFunction<ProcessFunctions.Scale>();
        if (scale != null)
        {
            scale.SetConfig(config);
        }
    }

    // ------------------------------------------------------------------------------------------------
    // 稳定性

    public StabilityConfig GetStabilityConfig()
    {
        StabilityConfig config = new StabilityConfig();
        ProcessFunctions.Stability? stability = GetProcessFunction<ProcessFunctions.Stability>();
        if (stability != null)
        {
            config = stability.Config;
        }

        return config;
    }

    /// <summary>
    /// The range goes with the config into Stability.SetConfig, because StabilityConfig itself
    /// carries no range.
    /// </summary>
    public void SetStabilityConfig(StabilityConfig config, TRange range)
    {
        ProcessFunctions.Stability? stability = GetProcessFunction<ProcessFunctions.Stability>();
        if (stability != null)
        {
            stability.SetConfig(config, range);
        }
    }

    public TareConfig GetTareConfig()
    {
        TareConfig config = new TareConfig();
        ProcessFunctions.Tare? tare = GetProcessFunction<ProcessFunctions.Tare>();
        if (tare != null)
        {
            config = tare.Config;
        }

        return config;
    }

    public void SetTareConfig(TareConfig config)
    {
        ProcessFunctions.Tare? tare = GetProcessFunction<ProcessFunctions.Tare>();
        if (tare != null)
        {
            tare.SetConfig(config);
        }
    }


    /// <summary>
    /// Thin generic wrapper over the manager's lookup; every caller treats a null result as
    /// "function not present".
    /// </summary>
    private T? GetProcessFunction<T>()
    {
        return _ProcessFunctionManager.GetProcessFunction<T>();
    }

}
