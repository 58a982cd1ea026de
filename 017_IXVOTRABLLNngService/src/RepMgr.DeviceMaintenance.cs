/*
 * Request handlers for device maintenance, each taking an NngCommMsg and returning an Nng model.
 * They cover OS, SSD and motherboard info, fan and component power, on-demand liquid-board tasks
 * (valve cleaning, auxiliary liquid suction, accumulator calibration, volume expander), home and
 * lock screen flags, and manufacturing product info.
 * ServiceManager.Controller.Board.IsLiquidControl chooses between the liquid and gas control
 * boards, and most liquid-only handlers return a default or false result on a gas board. Each
 * maintenance task is started by one handler and then polled by a matching Get...Result handler.
 * All the pollers read the same shared ControlExecutingProgress value.
 */
using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.Controller.Gas.Board;
using IXVOTRA.BLL.Controller.Liquid.Board;
using IXVOTRA.ConfigCenter;
using IXVOTRA.ConfigCenter.Config;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngComm.BusinessModel.SysData;
using Obdalio.Core;
using Obdalio.Message.NNG.CommMsg;
using Obdalio.OS;

namespace IXVOTRA.BLL.NngService;

internal partial class RepMgr
{
    #region 模块:系统

    /// <summary>
    /// 获取系统版本
    /// </summary>
    private static string GetOSVersion()
    {
        // "?" is the fallback when the registry value is missing, empty, or the read throws.
        string res = "?";
        try
        {
            // Registry.GetValue returns null when the key is absent and the given default (null)
            // when the value name is absent, so both cases fall through to "?".
            object? value = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\OEMInformation\",
                "SotfwareVersion", null);
            // A value that exists but converts to an empty string is also treated as missing.
            if (value != null && !string.IsNullOrEmpty(value?.ToString()))
            {
                res = value.ToString();
            }

        }
        catch
        {
            res = "?";
        }

        return res;
    }

    /// <summary>
    /// 获取 SSD 序列号
    /// </summary>
    private static NngStringModel GetSSDSerialNumber(NngCommMsg arg)
    {
        NngStringModel res = new NngStringModel();
        // Reads the same tuple list as GetSSDModel but takes Item1 of the first entry. If the call
        // returns false, StringValue keeps the model's default.
        if (SSDManagement.GetSSDModelName(out var results))
        {
            res.StringValue = results.FirstOrDefault().Item1;
        }

        return res;
    }

    /// <summary>
    /// 获取 SSD 型号
    /// </summary>
    private static NngStringModel GetSSDModel(NngCommMsg arg)
    {
        NngStringModel res = new NngStringModel();
        if (SSDManagement.GetSSDModelName(out var results))
        {
            // Guards against a null or empty list, so a successful call with no drives still
            // returns the default model.
            if (results != null && results.Count > 0)
            {
                res.StringValue = results[0].Item2;
            }
        }

        return res;
    }
    /// <summary>
    /// 打开或关闭风扇
    /// </summary>
    private static NngBooleanModel SetBoardFan(NngCommMsg msg)
    {
        NngBoardFan model = msg.GetNngModel<NngBoardFan>();
        bool res = false;
        // Only a gas board gets the fan command. On a liquid board nothing is sent and the reply
        // is false.
        if (!ServiceManager.Controller.Board.IsLiquidControl)
        {
            res = GasControlBoard.Commands.SetFan(model.IsControlerByHost, model.Ratio);
        }
        return new NngBooleanModel(res);
    }

    /// <summary>
    /// 阀控版获取固件版本号与时间
    /// </summary>
    private static NngFirmwareBuildInfo GetFirmwareBuildInfo(NngCommMsg msg)
    {
        NngFirmwareBuildInfo model = new NngFirmwareBuildInfo();
        // Copied from Board.Feature for either board type, without a liquid or gas check.
        model.FirmwareBuildTime = ServiceManager.Controller.Board.Feature.FirmwareBuildTime;
        model.FirmwareCrcCheckCode = ServiceManager.Controller.Board.Feature.FirmwareCrcCheckCode;

        return model;
    }

    private static NngBooleanModel SetComponentPowerStatus(NngCommMsg msg)
    {
        NngListBooleanModel model = msg.GetNngModel<NngListBooleanModel>();
        bool res = false;
        // A liquid board needs at least five flags and a gas board at least four, taken in list
        // order. Extra entries are ignored. Too few flags send no command, so a 4-item list on a
        // liquid board returns false.
        if (ServiceManager.Controller.Board.IsLiquidControl)
        {
            if (model.ListValue.Count > 4)
            {
                res = LiquidControlBoard.Commands.SetComponentPowerStatus(model.ListValue[0], model.ListValue[1], model.ListValue[2], model.ListValue[3], model.ListValue[4]);
            }
        }
        else
        {
            if (model.ListValue.Count > 3)
            {
                res = GasControlBoard.Commands.SetComponentPowerStatus(model.ListValue[0], model.ListValue[1], model.ListValue[2], model.ListValue[3]);
            }
        }
        return new NngBooleanModel(res);
    }

    private static NngStringModel GetBaseBoardVersion(NngCommMsg msg)
    {
        // The version string is passed through unchanged, with no fallback of its own.
        var version = SystemManagement.GetBaseBoardVersion();
        return new NngStringModel(version);
    }
    private static NngStringModel GetBaseBoardBiosVersion(NngCommMsg msg)
    {
        var version = SystemManagement.GetBiosVersion();
        return new NngStringModel(version);
    }

    #endregion

    #region 模块:系统-按需执行的一些功能-清洗阀

    /// <summary>
    /// 执行清洗阀
    /// </summary>
    private static NngBooleanModel DOCleaningValve(NngCommMsg msg)
    {
        bool res = false;
        // The task only starts on a liquid board. The reply is whatever the start call returns, so
        // a poll with GetCleaningValveResut is needed to learn the outcome.
        if (ServiceManager.Controller.Board.IsLiquidControl)
        {
            res = LiquidControlBoard.Instance.StartCleaningValveTask();
        }
        return new NngBooleanModel(res);
    }
    /// <summary>
    /// 获取清洗阀结果
    /// </summary>
    private static NngCleaningValveResult GetCleaningValveResut(NngCommMsg msg)
    {
        NngCleaningValveResult res = new NngCleaningValveResult();
        if (ServiceManager.Controller.Board.IsLiquidControl)
        {
            // ControlExecutingProgress is shared by every task poller, so it reflects whichever
            // task the board last ran. In Rest, the task counts as finished only at 100 or above
            // and as successful only at exactly 100. In any other status it is reported finished,
            // and success still needs exactly 100. So Rest at 60 is unfinished, Rest at 120 is
            // finished but failed, and a non-Rest status at 60 is finished but failed.
            int progress = ServiceManager.Controller.Board.ControlExecutingProgress;
            if (ServiceManager.Controller.Status == IXVOTRA.Common.Enum.ControllerRunningStatus.Rest)
            {
                res.IsFinish = progress >= 100;
                res.IsSuccess = progress == 100;
            }
            else
            {
                res.IsFinish = true;
                res.IsSuccess = progress == 100;
            }
            res.Progress = progress;
        }

        // On a gas board the default result object is returned unchanged.
        return res;
    }

    #endregion

    #region 模块:系统-按需执行的一些功能-辅液抽吸

    /// <summary>
    /// 执行辅液抽吸
    /// </summary>
    private static NngBooleanModel AuxiliaryLiquidSuction(NngCommMsg msg)
    {
        bool res = false;
        if (ServiceManager.Controller.Board.IsLiquidControl)
        {
            // Same start-then-poll pattern as the cleaning valve, using
            // GetAuxiliaryLiquidSuctionResut to read progress.
            res = LiquidControlBoard.Instance.StartAuxiliaryliquidsuctionTask();
        }
        return new NngBooleanModel(res);
    }
    /// <summary>
    /// 获取辅液抽吸结果
    /// </summary>
    private static NngAuxiliaryLiquidSuctionResut GetAuxiliaryLiquidSuctionResut(NngCommMsg msg)
    {
        NngAuxiliaryLiquidSuctionResut res = new NngAuxiliaryLiquidSuctionResut();
        if (ServiceManager.Controller.Board.IsLiquidControl)
        {
            // Uses the same finish and success rules as the cleaning-valve poller, driven by the
            // shared progress value and Rest status.
            int progress = ServiceManager.Controller.Board.ControlExecutingProgress;
            if (ServiceManager.Controller.Status == IXVOTRA.Common.Enum.ControllerRunningStatus.Rest)
            {
                res.IsFinish = progress >= 100;
                res.IsSuccess = progress == 100;
            }
            else
            {
                res.IsFinish = true;
                res.IsSuccess = progress == 100;
            }
            res.Progress = progress;
        }

        return res;
    }

    #endregion

    #region 模块:系统-按需执行的一些功能-蓄能器校准

    /// <summary>
    /// 蓄能器校准
    /// </summary>
    private static NngBooleanModel CheckAccumulato(NngCommMsg msg)
    {
        bool res = false;
        if (ServiceManager.Controller.Board.IsLiquidControl)
        {
            // Starts the accumulator check. GetCheckAccumulatoResult then reports progress
            // together with pressure range checks.
            res = LiquidControlBoard.Instance.StartCheckingAccumulatorTask();
        }
        return new NngBooleanModel(res);
    }
    /// <summary>
    /// 获取蓄能器校准结果
    /// </summary>
    private static NngCheckAccumulatoResult GetCheckAccumulatoResult(NngCommMsg msg)
    {
        NngCheckAccumulatoResult res = new NngCheckAccumulatoResult();
        if (ServiceManager.Controller.Board.IsLiquidControl)
        {
            int progress = ServiceManager.Controller.Board.ControlExecutingProgress;
            // Unlike the other pollers, the AccumulatorCheck status also counts as still running,
            // alongside Rest.
            if (ServiceManager.Controller.Status == IXVOTRA.Common.Enum.ControllerRunningStatus.AccumulatorCheck
                          || ServiceManager.Controller.Status == IXVOTRA.Common.Enum.ControllerRunningStatus.Rest
              )
            {
                res.IsFinish = progress >= 100;
                res.IsSuccess = progress == 100;
            }
            else
            {
                res.IsFinish = true;
                res.IsSuccess = progress == 100;
            }
            // The front door state is reported alongside progress but does not affect IsFinish or
            // IsSuccess.
            res.FrontDoorIsOpen = FrontDoorManager.Instance.IsFrontDoorOpened;
            res.Progress = progress;
            // Both flags invert the board's in-range properties. Only OverWorkRange can turn a
            // progress-based success into failure, while OverInflationRange is report-only.
            res.OverInflationRange = !LiquidControlBoard.Instance.AccumulatorInInflationRange;
            res.OverWorkRange = !LiquidControlBoard.Instance.AccumulatorPressureInWorkRange;

            //如果超出了，将成功状态修改为 false
            if (res.OverWorkRange)
            {
                res.IsSuccess = false;
            }

            // The kPa reading is converted to MPa and rounded to three decimals, so a converted
            // 2.34567 is reported as 2.346. UnitText always names MPa to match.
            res.AccumulatoValue = Math.Round(UnitConvertFromKPa(LiquidControlBoard.Instance.AccumulatorPressure_kPa, PressureUnit.MPa), 3);
            res.UnitText = PressureUnit.MPa.Name;
        }

        return res;
    }

    #endregion

    #region  蓄能器校准


    /// <summary>
    /// 获取蓄能器信息
    /// </summary>
    private static NngAccumulatoInfo GetAccumulatoInfo(NngCommMsg msg)
    {
        NngAccumulatoInfo res = new NngAccumulatoInfo();
        if (ServiceManager.Controller.Board.IsLiquidControl)
        {
            // Same MPa conversion and three-decimal rounding as the calibration result, with the
            // unit id and name sent so the caller can label it.
            res.AccumulatoValue = Math.Round(UnitConvertFromKPa(LiquidControlBoard.Instance.AccumulatorPressure_kPa, PressureUnit.MPa), 3);
            res.PUnitId = PressureUnit.MPa.Id;
            res.PUnitText = PressureUnit.MPa.Name;
            // The timestamp of the last pressure update is split into date and time strings using
            // the user's personalization formats.
            DateTime dateTime = LiquidControlBoard.Instance.AccumulatorPressure_UpdateDatetime;
            PersonalizationConfig personalization = UserConfigManager.GetPersonalizationConfig();
            res.CheckDate = dateTime.ToString(personalization.DateFormat);
            res.CheckTime = dateTime.ToString(personalization.TimeFormat);
            res.OverInflationRange = !LiquidControlBoard.Instance.AccumulatorInInflationRange;
            res.OverWorkRange = !LiquidControlBoard.Instance.AccumulatorPressureInWorkRange;

            // All four working and inflation limits go through the same kPa-to-MPa conversion and
            // rounding, so they compare directly with AccumulatoValue.
            LiquidControlBoardFeature lbFeature = LiquidControlBoard.Instance.LiquidFeature;
            res.AccumulatoWorking_Lower = Math.Round(UnitConvertFromKPa(lbFeature.Accumulator_Working_LowLimitkPa, PressureUnit.MPa), 3);
            res.AccumulatoWorking_Upper = Math.Round(UnitConvertFromKPa(lbFeature.Accumulator_Working_HighLimitkPa, PressureUnit.MPa), 3);
            res.AccumulatoInflation_Lower = Math.Round(UnitConvertFromKPa(lbFeature.Accumulator_Inflating_LowLimitkPa, PressureUnit.MPa), 3);
            res.AccumulatoInflation_Upper = Math.Round(UnitConvertFromKPa(lbFeature.Accumulator_Inflating_HighLimitkPa, PressureUnit.MPa), 3);
        }

        return res;
    }

    #endregion


    #region 模块:系统-体积限制器

    /// <summary>
    /// 复位体积限制器
    /// </summary>
    private static NngBooleanModel SetExpanderRestIsStart(NngCommMsg msg)
    {
        // The list must hold at least two flags, because indexes 0 and 1 are read without a count
        // check.
        NngListBooleanModel model = msg.GetNngModel<NngListBooleanModel>();
        if (ServiceManager.Controller.Board.IsLiquidControl)
        {
            LiquidControlBoard.Instance.SetExpanderRestIsStart(model.ListValue[0], model.ListValue[1]);
        }

        // This step runs on either board type whenever the first flag is true. The reply is true
        // regardless of what the board did.
        if (model.ListValue[0])
        {
            ServiceManager.Controller.SetMeasure(false);//为了确保复位体积限制器
        }
        return new NngBooleanModel(true);
    }
    /// <summary>
    /// 复位体积限制器
    /// </summary>
    private static NngBooleanModel LoadVolumeExpanderReset(NngCommMsg msg)
    {
        bool res = false;
        if (ServiceManager.Controller.Board.IsLiquidControl)
        {
            // Starts the load volume expander task on a liquid board only. On a gas board the
            // reply is false.
            res = LiquidControlBoard.Instance.StartLoadVolumeExpanderTask();
        }
        return new NngBooleanModel(res);
    }

    #endregion




    #region 模块:操作系统

    /// <summary>
    /// 获取是否主页界面
    /// </summary>
    private static NngBooleanModel GetHomeScreenState(NngCommMsg arg)
    {
        return new NngBooleanModel(ServiceManager.IsHomeScreen);
    }
    /// <summary>
    ///设置是否主页界面
    /// </summary>
    private static NngBooleanModel SetHomeScreenState(NngCommMsg arg)
    {
        NngScreenState model = arg.GetNngModel<NngScreenState>();
        // The flag is stored before publishing so the notification carries the new state. It is
        // stored even when IsUpdateUI is false.
        ServiceManager.IsHomeScreen = model.IsHomeScreen;
        if (model.IsUpdateUI)
        {
            //ui 界面不一定有发送或者接受通知的模块
            SystemPubService.UpdateHomeScreen(new NngBooleanModel(ServiceManager.IsHomeScreen));
        }
        return new NngBooleanModel(true);
    }
    /// <summary>
    /// 获取是否锁屏界面
    /// </summary>
    private static NngBooleanModel GetLockScreenState(NngCommMsg arg)
    {
        return new NngBooleanModel(ServiceManager.IsScreenLocked);
    }
    /// <summary>
    ///设置是否锁屏界面
    /// </summary>
    private static NngBooleanModel SetLockScreenState(NngCommMsg arg)
    {
        NngScreenState model = arg.GetNngModel<NngScreenState>();
        // An unchanged lock state returns early, so no notification is published even if
        // IsUpdateUI is set.
        if (ServiceManager.IsScreenLocked == model.IsScreenLocked)
        {
            return new NngBooleanModel(true);//锁屏与解锁的逻辑都是在 UI 端
        }
        ServiceManager.IsScreenLocked = model.IsScreenLocked;
        if (model.IsUpdateUI)
        {
            //ui 界面不一定有发送或者接受通知的模块
            SystemPubService.UpdateLockScreen(new NngBooleanModel(ServiceManager.IsScreenLocked));
        }
        return new NngBooleanModel(true);//锁屏与解锁的逻辑都是在 UI 端
    }
    #endregion

    #region 模块:生产制造相关

    /// <summary>
    /// Each manufacturing setter reads the whole product info config, replaces one field, and
    /// writes the whole config back. The reply is always true.
    /// </summary>
    private static NngBooleanModel SetProductFactoryName(NngCommMsg msg)
    {
        NngStringModel model = msg.GetNngModel<NngStringModel>();
        var configModel = MfrConfigManager.GetProductInfoConfig();
        configModel.FactoryName = model.StringValue;
        MfrConfigManager.SetProductInfoConfig(configModel);
        return new NngBooleanModel(true);
    }

    private static NngBooleanModel SetProductName(NngCommMsg msg)
    {
        NngStringModel model = msg.GetNngModel<NngStringModel>();
        var configModel = MfrConfigManager.GetProductInfoConfig();
        configModel.Name = model.StringValue;
        MfrConfigManager.SetProductInfoConfig(configModel);
        return new NngBooleanModel(true);
    }

    private static NngBooleanModel SetProductTag(NngCommMsg msg)
    {
        NngStringModel model = msg.GetNngModel<NngStringModel>();
        var configModel = MfrConfigManager.GetProductInfoConfig();
        configModel.Tag = model.StringValue;
        MfrConfigManager.SetProductInfoConfig(configModel);
        return new NngBooleanModel(true);
    }

    private static NngBooleanModel SetProductSN(NngCommMsg msg)
    {
        NngStringModel model = msg.GetNngModel<NngStringModel>();
        var configModel = MfrConfigManager.GetProductInfoConfig();
        configModel.SN = model.StringValue;
        MfrConfigManager.SetProductInfoConfig(configModel);
        return new NngBooleanModel(true);
    }

    private static NngBooleanModel SetProductModel(NngCommMsg msg)
    {
        NngStringModel model = msg.GetNngModel<NngStringModel>();
        var configModel = MfrConfigManager.GetProductInfoConfig();
        configModel.Model = model.StringValue;
        MfrConfigManager.SetProductInfoConfig(configModel);
        return new NngBooleanModel(true);
    }

    private static NngBooleanModel SetBoardID(NngCommMsg msg)
    {
        NngStringModel model = msg.GetNngModel<NngStringModel>();
        var configModel = MfrConfigManager.GetProductInfoConfig();
        configModel.BoardID = model.StringValue;
        MfrConfigManager.SetProductInfoConfig(configModel);
        return new NngBooleanModel(true);
    }

    /// <summary>
    /// Dates are stored as the raw strings received, with no parsing or format check.
    /// </summary>
    private static NngBooleanModel SetProductManufactureDate(NngCommMsg msg)
    {
        NngStringModel model = msg.GetNngModel<NngStringModel>();
        var configModel = MfrConfigManager.GetProductInfoConfig();
        configModel.ManufactureDate = model.StringValue;
        MfrConfigManager.SetProductInfoConfig(configModel);
        return new NngBooleanModel(true);
    }

    private static NngBooleanModel SetProductExfactoryDate(NngCommMsg msg)
    {
        NngStringModel model = msg.GetNngModel<NngStringModel>();
        var configModel = MfrConfigManager.GetProductInfoConfig();
        configModel.ExfactoryDate = model.StringValue;
        MfrConfigManager.SetProductInfoConfig(configModel);
        return new NngBooleanModel(true);
    }
    #endregion
}
