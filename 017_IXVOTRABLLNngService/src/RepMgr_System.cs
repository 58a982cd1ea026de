/*
 * Binds system-level request names to handlers on RepService and implements a group of those
 * handlers that work on the manufacturer product feature config or publish system events. The
 * config handlers load the product feature config through MfrConfigManager, change only the
 * requested fields and save it, then return the save outcome as a boolean reply. The
 * verification-window handlers publish an event through SystemPubService and reply true. The
 * extension app list travels as strings but is stored as a sorted, duplicate-free list of AppName
 * values, so what the getter returns is what the setter accepts.
 */
using System;
using System.Net.NetworkInformation;

using IXVOTRA.BLL.NngService.ConfigHelper;
using IXVOTRA.ConfigCenter;
using IXVOTRA.DataCenter;
using IXVOTRA.NngComm.BusinessModel;


using Obdalio.Message.NNG.CommMsg;


using MethodName = IXVOTRA.Common.Enum.MethodName;
using AppName = IXVOTRA.Common.Enum.AppName;
namespace IXVOTRA.BLL.NngService;

/// <summary>
/// 数据服务器响应类
/// </summary>
internal partial class RepMgr
{
    /// <summary>
    /// Each line maps one MethodName to the static method that handles requests of that name.
    /// </summary>
    private static void InitHandler_System()
    {
        //获取U盘信息
        RepService.RegisterMessageHandler(MethodName.GetUDisks, GetUDisks);
        //获取关于界面的信息
        RepService.RegisterMessageHandler(MethodName.GetProductInfo, GetProductInfo);
        #region
        //设置设备ID
        RepService.RegisterMessageHandler(MethodName.SetProductModel, SetProductModel);
        //设置产品序列号
        RepService.RegisterMessageHandler(MethodName.SetProductSN, SetProductSN);
        //设置ER编号/自定义TAG
        RepService.RegisterMessageHandler(MethodName.SetProductTag, SetProductTag);
        //设置产品名称
        RepService.RegisterMessageHandler(MethodName.SetProductName, SetProductName);
        //设置Board ID
        RepService.RegisterMessageHandler(MethodName.SetBoardID, SetBoardID);
        //设置制造厂商
        RepService.RegisterMessageHandler(MethodName.SetProductFactoryName, SetProductFactoryName);
        //设置制造日期
        RepService.RegisterMessageHandler(MethodName.SetProductManufactureDate, SetProductManufactureDate);
        //设置出厂日期
        RepService.RegisterMessageHandler(MethodName.SetProductExfactoryDate, SetProductExfactoryDate);
        #endregion
        //获取柜子基本信息
        RepService.RegisterMessageHandler(MethodName.GetPMCabinInfo, GetPMCabinInfo);
        //获取是否检查前门开闭状态
        RepService.RegisterMessageHandler(MethodName.GetIsCheckFrontDoor, GetIsCheckFrontDoor);
        //设置是否检查前门开闭状态
        RepService.RegisterMessageHandler(MethodName.SetIsCheckFrontDoor, SetIsCheckFrontDoor);
        //等待不足
        RepService.RegisterMessageHandler(MethodName.BreakOpenedWaiting, BreakOpenedWaiting);
        //允许开门等待秒数
        RepService.RegisterMessageHandler(MethodName.SetFrontDoorOpenWaitingSeconds, SetFrontDoorOpenWaitingSeconds);
        //设置往复式驱动器低功耗pwm值
        RepService.RegisterMessageHandler(MethodName.SetReciprocationDrvLowPowerPWM, SetReciprocationDrvLowPowerPWM);
        //禁用死区自动调校功能
        RepService.RegisterMessageHandler(MethodName.SetDeadBandSelfAdaptiveEnable, SetDeadBandSelfAdaptiveEnable);
        //设置自动低压检查使能
        RepService.RegisterMessageHandler(MethodName.SetCPSAuteCheckEnable, SetCPSAuteCheckEnable);
        //蓄能器检查-下发命令
        RepService.RegisterMessageHandler(MethodName.CheckAccumulato, CheckAccumulato);
        //蓄能器检查-获取结果
        RepService.RegisterMessageHandler(MethodName.GetCheckAccumulatoResult, GetCheckAccumulatoResult);
        //获取蓄能器信息
        RepService.RegisterMessageHandler(MethodName.GetAccumulatoInfo, GetAccumulatoInfo);
        //吸液装置检查-获取结果
        RepService.RegisterMessageHandler(MethodName.GetAuxiliaryLiquidSuctionResut, GetAuxiliaryLiquidSuctionResut);
        //吸液装置检查-下发吸液命令
        RepService.RegisterMessageHandler(MethodName.AuxiliaryLiquidSuction, AuxiliaryLiquidSuction);
        //清洗泵检查-获取结果
        RepService.RegisterMessageHandler(MethodName.GetCleaningValveResut, GetCleaningValveResut);
        //清洗泵检查-下发清洗命令
        RepService.RegisterMessageHandler(MethodName.DOCleaningValve, DOCleaningValve);
        //加载容积扩展器
        RepService.RegisterMessageHandler(MethodName.LoadVolumeExpanderReset, LoadVolumeExpanderReset);
        //设置开始容积扩展器标识
        RepService.RegisterMessageHandler(MethodName.SetExpanderRestIsStart, SetExpanderRestIsStart);
        //参数设置初始化
        RepService.RegisterMessageHandler(MethodName.SetFactorySettingReset, SetFactorySettingReset);
        //参数和数据初始化
        RepService.RegisterMessageHandler(MethodName.SetFactorySettingAndDataReset, SetFactorySettingAndDataReset);
        //重启
        RepService.RegisterMessageHandler(MethodName.SetIXVOTRARestart, SetIXVOTRARestart);
        //用户-自诊断
        RepService.RegisterMessageHandler(MethodName.GetUsersDiagnosis, GetUsersDiagnosis);
        //维护-自诊断
        RepService.RegisterMessageHandler(MethodName.GetFactorysDiagnosis, GetFactorysDiagnosis);
        //发送诊断判断
        RepService.RegisterMessageHandler(MethodName.SetDiagnosisTest, SetDiagnosisTest);
        //获取用户诊断路径
        RepService.RegisterMessageHandler(MethodName.GetUsersDiagnosticPath, GetUsersDiagnosticPath);
        //获取维护诊断路径
        RepService.RegisterMessageHandler(MethodName.GetFactoryDiagnosticPath, GetFactoryDiagnosticPath);
        //获取维护诊断界面的实时数据
        RepService.RegisterMessageHandler(MethodName.GetFactoryDiagnosticLiveData, GetFactoryDiagnosticLiveData);

        RepService.RegisterMessageHandler(MethodName.SetPressureMedium, SetPressureMedium);

        RepService.RegisterMessageHandler(MethodName.GetPressureMedium, GetPressureMedium);
        //打开'诊断诊断'界面
        RepService.RegisterMessageHandler(MethodName.ProcessDiagnosticUIOpen, ProcessDiagnosticUIOpen);
        //关闭'诊断诊断'界面
        RepService.RegisterMessageHandler(MethodName.ProcessDiagnosticUIClose, ProcessDiagnosticUIClose);
        //'诊断诊断'界面开始&停止
        RepService.RegisterMessageHandler(MethodName.ProcessDiagnosticUIStartOrStop, ProcessDiagnosticUIStartOrStop);

        RepService.RegisterMessageHandler(MethodName.SetPressureSwitchCategory, SetPressureSwitchCategory);

        RepService.RegisterMessageHandler(MethodName.SetSwitchValueRest, SetSwitchValueRest);
        //开机自检进度条
        RepService.RegisterMessageHandler(MethodName.GetPowerOnSeflTestProgress, GetPowerOnSeflTestProgress);

        RepService.RegisterMessageHandler(MethodName.GetAuthorizationIDCode, GetAuthorizationIDCode);
        RepService.RegisterMessageHandler(MethodName.GetAuthorizationID, GetAuthorizationID);
        RepService.RegisterMessageHandler(MethodName.IsNeedAuthorizationPassword, IsNeedAuthorizationPassword);
        RepService.RegisterMessageHandler(MethodName.IsNeedAuthorizationPrompt, IsNeedAuthorizationPrompt);
        //授权更新
        RepService.RegisterMessageHandler(MethodName.ResetAuthorizationDate, ResetAuthorizationDate);
        //读取授权信息
        RepService.RegisterMessageHandler(MethodName.ReadAuthorizationInfo, ReadAuthorizationInfo);
        //设置授权信息
        RepService.RegisterMessageHandler(MethodName.SetAuthorizationInfo, SetAuthorizationInfo);
        //授权定期提醒
        RepService.RegisterMessageHandler(MethodName.AuthorizeRemindDate, AuthorizeRemindDate);
        //锁屏设置
        RepService.RegisterMessageHandler(MethodName.SetLockScreenState, SetLockScreenState);

        RepService.RegisterMessageHandler(MethodName.GetLockScreenState, GetLockScreenState);
        //主页锁定
        RepService.RegisterMessageHandler(MethodName.SetHomeScreenState, SetHomeScreenState);

        RepService.RegisterMessageHandler(MethodName.GetHomeScreenState, GetHomeScreenState);
        //自检错误代码 工厂忽略
        RepService.RegisterMessageHandler(MethodName.SetIgnoreDiagnosisCode, SetIgnoreDiagnosisCode);
        //获取基板板子版本
        RepService.RegisterMessageHandler(MethodName.GetBaseBoardVersion, GetBaseBoardVersion);
        //获取基板板子BIOS版本
        RepService.RegisterMessageHandler(MethodName.GetBaseBoardBiosVersion, GetBaseBoardBiosVersion);
        //控制系统组件掉电
        RepService.RegisterMessageHandler(MethodName.SetComponentPowerStatus, SetComponentPowerStatus);
        //获取固件
        RepService.RegisterMessageHandler(MethodName.GetFirmwareBuildInfo, GetFirmwareBuildInfo);

        //设置板子风扇
        RepService.RegisterMessageHandler(MethodName.SetBoardFan, SetBoardFan);
        //设置logo
        RepService.RegisterMessageHandler(MethodName.SetBgLogo, SetBgLogo);
        //压力模块
        RepService.RegisterMessageHandler(MethodName.GetControllerPMs, GetControllerPMs);
        //SSD
        RepService.RegisterMessageHandler(MethodName.GetSSDModel, GetSSDModel);
        RepService.RegisterMessageHandler(MethodName.GetSSDSerialNumber, GetSSDSerialNumber);
        //操作系统信息

        RepService.RegisterMessageHandler(MethodName.GetSystemSoftwareVersion, GetSystemSoftwareVersion);
        //扩展APP
        RepService.RegisterMessageHandler(MethodName.GetAppList, GetAppList);

        RepService.RegisterMessageHandler(MethodName.SetAppList, SetAppList);
        //开关验证程序
        RepService.RegisterMessageHandler(MethodName.StartVerifyWindow, StartVerifyWindow);
        RepService.RegisterMessageHandler(MethodName.ShutdownVerifyWindow, ShutdownVerifyWindow);
        //工厂标识位
        RepService.RegisterMessageHandler(MethodName.GetFactoryFlag, GetFactoryFlag);
        // Factory flag get and set share one boolean stored in the product feature config. The
        // getter replies with its text form.
        RepService.RegisterMessageHandler(MethodName.SetFactoryFlag, SetFactoryFlag);

        //ConST850配置
        RepService.RegisterMessageHandler(MethodName.GetConST850Config, GetConST850Config);
        // ConST850 get and set copy the same six fields between the request model and the product
        // feature config.
        RepService.RegisterMessageHandler(MethodName.SetConST850Config, SetConST850Config);
    }

    #region 有关配置文件

    /// <summary>
    /// 设置Const850配置
    /// </summary>
    /// <param name="msg"></param>
    /// <returns></returns>
    private static NngBooleanModel SetConST850Config(NngCommMsg msg)
    {
        // The whole config is loaded first so that the save below writes back every other product
        // feature setting unchanged.
        var config = MfrConfigManager.GetProductFeatureConfig();
        var request = msg.GetNngModel<NngConST850Config>();
        // All six ConST850 fields are overwritten from the request. A client that wants to change
        // only one of them must still send the others with their current values.
        config.Const850Config.IsExpansionInterfaceEnabled = request.IsExpansionInterfaceEnabled;
        config.Const850Config.IsCC30Enabled = request.IsCC30Enabled;
        config.Const850Config.IsExternalPMEnabled = request.IsExternalPMEnabled;
        config.Const850Config.IsHighPrecisionPMEnabled = request.IsHighPrecisionPMEnabled;
        config.Const850Config.AllowedPrecisionHighLimit = request.AllowedPrecisionHighLimit;
        config.Const850Config.AllowedPrecisionLowLimit = request.AllowedPrecisionLowLimit;
        // The save outcome goes straight to the client, so a false reply means the config was not
        // written.
        var result = MfrConfigManager.SetProductFeatureConfig(config);
        return new NngBooleanModel(result);
    }


    /// <summary>
    /// 获取Const850配置
    /// </summary>
    /// <param name="msg"></param>
    /// <returns></returns>
    private static NngConST850Config GetConST850Config(NngCommMsg msg)
    {
        var config = MfrConfigManager.GetProductFeatureConfig().Const850Config;
        // A new model is filled field by field, so the reply carries the six ConST850 values and
        // nothing else from the config.
        return new NngConST850Config()
        {
            IsExpansionInterfaceEnabled = config.IsExpansionInterfaceEnabled,
            IsCC30Enabled = config.IsCC30Enabled,
            IsExternalPMEnabled = config.IsExternalPMEnabled,
            IsHighPrecisionPMEnabled = config.IsHighPrecisionPMEnabled,
            AllowedPrecisionLowLimit = config.AllowedPrecisionLowLimit,
            AllowedPrecisionHighLimit = config.AllowedPrecisionHighLimit,
        };
    }


    /// <summary>
    /// 获取工厂标识位
    /// </summary>
    /// <param name="msg"></param>
    /// <returns></returns>
    private static NngStringModel GetFactoryFlag(NngCommMsg msg)
    {
        var config = MfrConfigManager.GetProductFeatureConfig();
        // The boolean is sent as text. bool.ToString gives "True" or "False", so clients must
        // parse that form instead of expecting a boolean model.
        return new NngStringModel(config.IsFactoryRequestFlagSet.ToString());
    }

    /// <summary>
    /// 设置工厂标识位
    /// </summary>
    /// <param name="msg"></param>
    /// <returns></returns>
    private static NngBooleanModel SetFactoryFlag(NngCommMsg msg)
    {
        var config = MfrConfigManager.GetProductFeatureConfig();
        // The request is read as a boolean model, and its BooleanValue becomes the new flag.
        var request = msg.GetNngModel<NngBooleanModel>();
        // This value is overwritten by the save result, so the reply mirrors whether
        // SetProductFeatureConfig succeeded.
        var result = false;
        config.IsFactoryRequestFlagSet = request.BooleanValue;
        result = MfrConfigManager.SetProductFeatureConfig(config);
        return new NngBooleanModel(result);
    }

    #region 验证软件

    /// <summary>
    /// 关闭验证软件窗口
    /// </summary>
    /// <param name="msg"></param>
    /// <returns></returns>
    private static NngBooleanModel ShutdownVerifyWindow(NngCommMsg msg)
    {
        // The reply is true as soon as the event is published. It does not report whether the
        // window actually closed.
        SystemPubService.PubCloudServiceShutdownVerifyWindow();
        return new NngBooleanModel(true);
    }

    /// <summary>
    /// 开验证软件窗口
    /// </summary>
    /// <param name="msg"></param>
    /// <returns></returns>
    private static NngBooleanModel StartVerifyWindow(NngCommMsg msg)
    {
        var request = msg.GetNngModel<NngStringModel>();
        // The string from the request is passed on unchanged as the argument for opening the
        // window.
        SystemPubService.PubCloudServiceOpenVerifyWindow(request.StringValue);
        return new NngBooleanModel(true);
    }

    #endregion

    #region 扩展APP

    /// <summary>
    /// 获取扩展APP
    /// </summary>
    /// <param name="msg"></param>
    /// <returns></returns>
    private static NngListStringModel GetAppList(NngCommMsg msg)
    {
        var config = MfrConfigManager.GetProductFeatureConfig();
        // The list starts empty, so an empty AppList gives an empty list in the reply rather than
        // null.
        var result = new NngListStringModel(new List<string>());
        foreach (var item in config.AppList)
        {
            // Enum ToString gives the member name, which is the form SetAppList parses back, so a
            // get followed by a set stores the same list.
            result.ListStringValue.Add(item.ToString());
        }
        return result;
    }
    /// <summary>
    /// 设置扩展APP
    /// </summary>
    /// <param name="msg"></param>
    /// <returns></returns>
    private static NngBooleanModel SetAppList(NngCommMsg msg)
    {
        var request = msg.GetNngModel<NngListStringModel>();
        var list = new List<AppName>();
        // A null model is refused before the config is loaded.
        if (null == request)
        {
            return new NngBooleanModel(false);
        }

        foreach (var item in request.ListStringValue)
        {
            // Enum.TryParse also accepts numeric strings, so IsDefined is needed to reject numbers
            // with no matching member. For example, "999" parses but fails IsDefined when no
            // member has that value, and the request is refused. Names must match case exactly,
            // because this TryParse overload is case-sensitive.
            if (Enum.TryParse(item, out AppName appName) && Enum.IsDefined(typeof(AppName), appName))
            {
                // Duplicates are dropped instead of rejected, so a name sent twice is stored once.
                if (!list.Contains(appName))
                {
                    list.Add(appName);
                }
            }
            else
            {
                // One unparsable entry rejects the whole list and returns before the config is
                // loaded, so no partial list is ever saved.
                return new NngBooleanModel(false);
            }
        }
        // Sorting by underlying enum value makes the stored order independent of the request
        // order, so the same set of apps always saves as the same list.
        list.Sort();
        var config = MfrConfigManager.GetProductFeatureConfig();
        config.AppList = list;
        // An empty incoming list passes the loop and clears AppList. The reply is the save result.
        var result = MfrConfigManager.SetProductFeatureConfig(config);
        return new NngBooleanModel(result);
    }
    #endregion

    #endregion

    #region 操作系统

    /// <summary>
    /// 获取操作系统信息
    /// </summary>
    /// <param name="msg"></param>
    /// <returns></returns>
    private static NngStringModel GetSystemSoftwareVersion(NngCommMsg msg)
    {
        // Replies with the text GetOSVersion produces and ignores the content of the message.
        return new NngStringModel(GetOSVersion());
    }

    #endregion
}
