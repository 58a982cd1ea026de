/*
 * Handles request/reply messages that read and change how the extension interface outputs behave:
 * CPS, DRV1, DRV2 and DO1 to DO3. A few handlers write electrical calibration data or electrical
 * digitals settings. Each handler takes an NNG model out of the message and maps the interface
 * type to a fixed name string, which is the key into the shared
 * ExtendInterfaceService.Instance.DOs collection. Setters build a fresh config, apply it to the
 * live output with SetDORunningMode, and then persist it through UserConfigManager. Getters
 * combine the persisted config with the live on/off state of the output. Test start suspends the
 * service and forces CPS into manual mode, and test end resumes the service and reloads the
 * configuration.
 */
using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.Controller.Gas.Board;
using IXVOTRA.BLL.Controller.Liquid.Board;
using IXVOTRA.BLL.Electrical;
using IXVOTRA.BLL.ExtInterface;
using IXVOTRA.BLL.NngService.ConfigHelper;
using IXVOTRA.Common.Enum;
using IXVOTRA.ConfigCenter;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Electrical;
using IXVOTRA.NngComm.BusinessModel.ExtensionInterface;
using Obdalio.Log;
using Obdalio.Message.NNG.CommMsg;

namespace IXVOTRA.BLL.NngService;

/// <summary>
///     message process
/// </summary>
// ReSharper disable InconsistentNaming
internal partial class RepMgr
{
    #region ExtendInterface

    /// <summary>
    /// Binds each extension interface method name to its handler on RepService, so these handlers
    /// are only reached through the registered names.
    /// </summary>
    private static void InitHandler_ExtendInterface()
    {
        RepService.RegisterMessageHandler(MethodName.ExtendInterfaceTestStart, ExtendInterfaceTestStart);
        RepService.RegisterMessageHandler(MethodName.ExtendInterfaceTestEnd, ExtendInterfaceTestEnd);
        RepService.RegisterMessageHandler(MethodName.SetExtendInterfaceDOIsOn, SetExtendInterfaceDOIsOn);
        RepService.RegisterMessageHandler(MethodName.SetExtendInterfaceOptionReset, SetExtendInterfaceOptionReset);
        RepService.RegisterMessageHandler(MethodName.GetExtendInterfaceCPSOption, GetExtendInterfaceCPSOption);
        RepService.RegisterMessageHandler(MethodName.SetExtendInterfaceCPSOption, SetExtendInterfaceCPSOption);
        
        RepService.RegisterMessageHandler(MethodName.GetExtendInterfaceDRVOption, GetExtendInterfaceDRVOption);
        RepService.RegisterMessageHandler(MethodName.SetExtendInterfaceDRVOption, SetExtendInterfaceDRVOption);
        RepService.RegisterMessageHandler(MethodName.GetExtendInterfaceDOOption, GetExtendInterfaceDOOption);
        RepService.RegisterMessageHandler(MethodName.SetExtendInterfaceDOOption, SetExtendInterfaceDOOption);
    }
    /// <summary>
    /// Looks up the electrical device whose UsbDeviceID matches the request and maps the request
    /// role to a calibration data type and the channel type to a calibration item. It then fills an
    /// ElectricalCalibrationData with every point and returns whatever the device's
    /// SetCalibrationData command reports.
    /// </summary>
    private static NngBooleanModel WriteElectricalCalibrationData(NngCommMsg msg)
    {
        bool result = false;
        NngElectricalWriteCalibrationData? para = msg.GetNngModel<NngElectricalWriteCalibrationData>();
        Electrical.Electrical? electrical = ServiceManager.ElectricalManager
            ?.GetElectricals()?.FirstOrDefault(o => o.UsbDeviceID == para.ElectricalUsbDeviceID);
        // A matching device and at least one point are required; otherwise nothing is sent and the
        // reply is false.
        if (electrical != null && para?.Points?.Count > 0)
        {
            // Only the memory role selects Memory; every other role value ends up as
            // TemperatureCompensation.
            Electrical.Enums.CalibrationDataType dataType = Electrical.Enums.CalibrationDataType.TemperatureCompensation;
            if (para.Role == NngCalibrationRole.memory)
            {
                dataType = Electrical.Enums.CalibrationDataType.Memory;
            }
            else
            {
                dataType = Electrical.Enums.CalibrationDataType.TemperatureCompensation;
            }

            Electrical.Enums.CalibrationItem calibrationItem;
            if (para.ChannelType == ElectricalCalibrationChannelType.Channel_22mA)
            {
                calibrationItem = Electrical.Enums.CalibrationItem.Current_22mA;
            }
            else if (para.ChannelType == ElectricalCalibrationChannelType.Channel_1V)
            {
                calibrationItem = Electrical.Enums.CalibrationItem.Voltage_1V;
            }
            else if (para.ChannelType == ElectricalCalibrationChannelType.Channel_10V)
            {
                calibrationItem = Electrical.Enums.CalibrationItem.Voltage_10V;
            }
            else
            {
                // A channel type other than 22mA, 1V or 10V returns false before any data is built
                // or sent.
                return new NngBooleanModel(result);
            }

            ElectricalCalibrationData data = new ElectricalCalibrationData();
            data.Date = DateTime.Now;
            data.Item = calibrationItem;
            data.DataType = dataType;
            // The point count is stored as a byte, so it is meant to stay within 0 to 255.
            data.PointNumber = (byte)para.Points.Count;

            List<double> points = new List<double>();
            List<double> actuals = new List<double>();
            foreach (NngElectricalWriteCalibrationPoint point in para.Points)
            {
                // Only the 10V channel scales both values by 0.001, so a standard value of 5000
                // with a real value of 4990 is stored as 5.0 and 4.99. The other channels pass the
                // values through unchanged.
                if (para.ChannelType == ElectricalCalibrationChannelType.Channel_10V)
                {
                    points.Add(point.StandardValue * 0.001);
                    actuals.Add(point.RealValue * 0.001);
                }
                else
                {
                    points.Add(point.StandardValue);
                    actuals.Add(point.RealValue);
                }

            }

            data.Actuals = actuals;
            data.Points = points;
            data.PointNumber = (byte)para.Points.Count;
            // The reply carries the device command's own success flag, so a device that rejects
            // the data yields false even though the request was valid.
            result = electrical.Commands.SetCalibrationData(data);
        }

        return new NngBooleanModel(result);
    }
    /// <summary>
    /// Picks which digitals field of the electrical config to overwrite from the request's
    /// electrical category and writes the whole config back. Stc_100mA and Lic_30mA share the 22mA
    /// field, Stc_10V uses the 10V field and Stc_2mA uses the 1V field.
    /// </summary>
    private static NngBooleanModel SetElectricalDigitals(NngCommMsg msg)
    {
        NngElectricalDigitals? para = msg.GetNngModel<NngElectricalDigitals>();

        IXVOTRA.ConfigCenter.Config.Electrical.ElectricalConfig config =
            UserConfigManager.GetElectricalConfig();
        if (para.ElectricalCategory == ElectricalCategory.Stc_100mA || para.ElectricalCategory == ElectricalCategory.Lic_30mA)
        {
            config.Digitals_22mA = para.Digitals;
        }
        else if (para.ElectricalCategory == ElectricalCategory.Stc_10V)
        {
            config.Digitals_10V = para.Digitals;
        }
        else if (para.ElectricalCategory == ElectricalCategory.Stc_2mA)
        {
            config.Digitals_1V = para.Digitals;
        }
        else
        {
            // Any other category replies false, and the config is not written.
            return new NngBooleanModel(false);
        }

        // Read-modify-write: only the chosen digitals field differs from what GetElectricalConfig
        // returned, and all other fields are saved as they were read.
        UserConfigManager.SetElectricalConfig(config);
        return new NngBooleanModel(true);
    }

    /// <summary>
    ///     Test Start
    /// </summary>
    /// <param name="msg"></param>
    /// <returns></returns>
    private static NngBooleanModel ExtendInterfaceTestStart(NngCommMsg msg)
    {
        // Suspends the service first. While it is suspended, SetExtendInterfaceDOIsOn accepts
        // local switching requests whatever the output's running mode is.
        ExtendInterfaceService.Instance.Suspend();
        IXVOTRA.ConfigCenter.Config.CPSConfig config = UserConfigManager.GetCPSConfig();
        // These changes are passed to SetDORunningMode below but are not given to SetCPSConfig, so
        // this handler does not persist the test settings.
        config.OutputMode = ExtendInterfaceOutputMode.Manual;
        config.CPSOutputParameter.SwitchStatus = Obdalio.Core.Switch.SwitchStatus.On;
        LogHelper.Warn(
            $"ExtendInterface Test Start OutputMode={config.OutputMode.ToString()},CPSOutputParameter running ={config.CPSOutputParameter.SwitchStatus}");

        // Applies the forced manual/On CPS settings to the live CPS output through the helper's
        // config-to-running-mode conversion.
        ExtendInterfaceService.Instance.SetDORunningMode("CPS", ExtendInterfaceConfigHelper.GetCPSByConfig(config));
        return new NngBooleanModel(true);
    }

    /// <summary>
    ///     Test End
    /// </summary>
    /// <param name="msg"></param>
    /// <returns></returns>
    private static NngBooleanModel ExtendInterfaceTestEnd(NngCommMsg msg)
    {
        // Resume comes before the reload, the same Load call that SetExtendInterfaceOptionReset
        // makes after resetting.
        ExtendInterfaceService.Instance.Resume();
        ExtendInterfaceConfigHelper.LoadExtendInterfaceConfig();
        return new NngBooleanModel(true);
    }

    /// <summary>
    /// Switches one output on or off. The request type is mapped to an output name, and the request
    /// is then checked against the output's live running mode. Example: DO1 running in Manual with
    /// IsRemoteMode false sets the state, while the same request with IsRemoteMode true replies
    /// false because DO1 is not in Manual_RemoteControl.
    /// </summary>
    private static NngBooleanModel SetExtendInterfaceDOIsOn(NngCommMsg msg)
    {
        var result = false;
        var model = msg.GetNngModel<NngExtendInterfaceType>();
        var doName = string.Empty;
        switch (model.Type)
        {
            case ExtendInterfaceType.CPS:
                doName = "CPS";
                break;
            case ExtendInterfaceType.DRV1:
                doName = "DRV1";
                break;
            case ExtendInterfaceType.DRV2:
                doName = "DRV2";
                break;
            case ExtendInterfaceType.DO1:
                doName = "DO1";
                break;
            case ExtendInterfaceType.DO2:
                doName = "DO2";
                break;
            case ExtendInterfaceType.DO3:
                doName = "DO3";
                break;
            // Types without a name leave doName empty, which the check below turns into a false
            // reply.
            default:
                doName = string.Empty;
                break;
        }

        // Both the empty name and an output not present in DOs reply false without indexing DOs.
        if (!string.IsNullOrEmpty(doName) && ExtendInterfaceService.Instance.DOs.ContainsKey(doName))
        {
            var doInterface = ExtendInterfaceService.Instance.DOs[doName];
            // Remote requests are honoured only in Manual_RemoteControl, and suspension does not
            // widen this.
            if (model.IsRemoteMode)
            {
                if (doInterface.RunningMode.Mode == ExtendInterfaceRunningMode.Manual_RemoteControl)
                    result = doInterface.SetStatus(model.IsOn);
                else
                    result = false;
            }
            else if (doInterface.RunningMode.Mode == ExtendInterfaceRunningMode.Manual ||
                     ExtendInterfaceService.Instance.IsSuspend)
                result = doInterface.SetStatus(model.IsOn);
            else
                result = false;
        }

        return new NngBooleanModel(result);
    }

    /// <summary>
    /// Logs the persisted CPS settings. The reply itself is built by
    /// GetNngExtendInterfaceCPSOptionByConfig from live output state.
    /// </summary>
    private static NngExtendInterfaceCPSOption GetExtendInterfaceCPSOption(NngCommMsg msg)
    {
        var config = UserConfigManager.GetCPSConfig();
        LogHelper.Warn(
            $"Get ExtendInterface CPS Option={config.OutputMode.ToString()},CPSOutputParameter CPSOutputParameter ={config.CPSOutputParameter.SwitchStatus},Manual Parameter={config.ManualParameter.SwitchStatus}");

        return GetNngExtendInterfaceCPSOptionByConfig(config);
    }

    /// <summary>
    /// Builds the CPS reply. The output mode, the manual state and the auto-check flag are read
    /// from the running ExtendInterfaceService. Manual and Auto are always offered, in that order.
    /// </summary>
    private static NngExtendInterfaceCPSOption GetNngExtendInterfaceCPSOptionByConfig(IXVOTRA.ConfigCenter.Config.CPSConfig config)
    {
        NngExtendInterfaceCPSOption model = new NngExtendInterfaceCPSOption();
        model.Type = ExtendInterfaceType.CPS;
        // Only a running mode of exactly Manual is reported as Manual; every other mode,
        // Manual_RemoteControl included, is reported as Auto. DOs must hold a "CPS" entry for the
        // indexer to succeed.
        model.OutputMode = ExtendInterfaceService.Instance.DOs["CPS"]?.RunningMode?.Mode ==
                           ExtendInterfaceRunningMode.Manual
            ? ExtendInterfaceOutputMode.Manual
            : ExtendInterfaceOutputMode.Auto;
        model.OutputModeList.Add(ExtendInterfaceOutputMode.Manual);
        model.OutputModeList.Add(ExtendInterfaceOutputMode.Auto);
        model.ManualActiveState = ExtendInterfaceService.Instance.DOs["CPS"].IsOn
            ? Obdalio.Core.Switch.SwitchStatus.On
            : Obdalio.Core.Switch.SwitchStatus.Off;
        // Both active states are reported as not editable, and the CPS active state is always On.
        model.ManualActiveStateEnable = false;
        model.CPSActiveState = Obdalio.Core.Switch.SwitchStatus.On;
        model.CPSActiveStateEnable = false;
        model.CPSAutoCheckEnable = ExtendInterfaceService.Instance.CPSAutomaticCheckingEnable;
        return model;
    }

    /// <summary>
    /// Replaces the CPS settings with a new config built from the request and applies it before
    /// saving. The manual parameter snapshots whether the CPS output is on right now, and the CPS
    /// output parameter is always On.
    /// </summary>
    private static NngBooleanModel SetExtendInterfaceCPSOption(NngCommMsg msg)
    {
        var result = false;
        NngExtendInterfaceCPSOption model = msg.GetNngModel<NngExtendInterfaceCPSOption>();
        IXVOTRA.ConfigCenter.Config.CPSConfig config = new IXVOTRA.ConfigCenter.Config.CPSConfig();
        config.OutputMode = model.OutputMode;
        // Only Manual and Auto are accepted. Any other mode replies false before the live output
        // or the saved config is touched.
        if (model.OutputMode != ExtendInterfaceOutputMode.Manual &&
            model.OutputMode != ExtendInterfaceOutputMode.Auto)
        {
            //error config...
            return new NngBooleanModel(false);
        }

        // The persisted manual state mirrors the live output at the moment of the request, not any
        // value from the request.
        config.ManualParameter = new IXVOTRA.ConfigCenter.Config.ManualParameter()
        {
            SwitchStatus = ExtendInterfaceService.Instance.DOs["CPS"].IsOn
                ? Obdalio.Core.Switch.SwitchStatus.On
                : Obdalio.Core.Switch.SwitchStatus.Off
        };
        config.CPSOutputParameter = new IXVOTRA.ConfigCenter.Config.CPSOutputParameter()
        {
            SwitchStatus = Obdalio.Core.Switch.SwitchStatus.On
        };

        // The live running mode is changed before the config is saved, so the two steps together
        // leave the output and the file in agreement.
        ExtendInterfaceService.Instance.SetDORunningMode("CPS", ExtendInterfaceConfigHelper.GetCPSByConfig(config));

        UserConfigManager.SetCPSConfig(config);

        LogHelper.Warn(
            $"Set ExtendInterface CPS Option OutputMode={config.OutputMode.ToString()},CPSOutputParameter running ={config.CPSOutputParameter.SwitchStatus} manual parameter={config.ManualParameter.SwitchStatus}");
        result = true;
        return new NngBooleanModel(result);
    }

    /// <summary>
    /// Reads the interface type from the request and delegates to
    /// GetNngExtendInterfaceDRVOptionByConfig.
    /// </summary>
    private static NngExtendInterfaceDRVOption GetExtendInterfaceDRVOption(NngCommMsg msg)
    {
        var model = msg.GetNngModel<NngExtendInterfaceType>();
        return GetNngExtendInterfaceDRVOptionByConfig(model.Type);
    }
    /// <summary>
    /// Builds the DRV reply. Types other than DRV1 and DRV2 get back an option holding only Type.
    /// Example: a liquid control board asking for DRV1 gets Manual, RemoteControl and
    /// ReciprocationControl. A gas board without pump assembly support asking for DRV2 gets Manual,
    /// RemoteControl, VacuumPump and PositiveSupply.
    /// </summary>
    private static NngExtendInterfaceDRVOption GetNngExtendInterfaceDRVOptionByConfig(ExtendInterfaceType type)
    {
        NngExtendInterfaceDRVOption option = new NngExtendInterfaceDRVOption();
        option.Type = type;
        IXVOTRA.ConfigCenter.Config.DRVConfig? config = null;
        string doName = string.Empty;
        if (type == ExtendInterfaceType.DRV1)
        {
            config = UserConfigManager.GetDRVConfig(ConfigFileName.DRV1);
            doName = "DRV1";
            LogHelper.Warn("get ExtendInterface DRV1 Option OutputMode=" + config.OutputMode.ToString() +
                           ",CPSOutputParameter ManualParameter =" + config.ManualParameter.SwitchStatus.ToString());
        }
        else if (type == ExtendInterfaceType.DRV2)
        {
            config = UserConfigManager.GetDRVConfig(ConfigFileName.DRV2);
            doName = "DRV2";
            LogHelper.Warn("get ExtendInterface DRV2 Option OutputMode=" + config.OutputMode.ToString() +
                           ",CPSOutputParameter ManualParameter =" + config.ManualParameter.SwitchStatus.ToString());
        }
        else
        {
            return option;
        }

        // TDMS_City boards offer City as the only mode and return early. This happens after the
        // config has been read and logged, so the persisted mode is ignored here.
        if (ServiceManager.Controller.Board.Feature.BoardCategory is ControlBoardCategory.TDMS_City)
        {
            option.OutputMode = ExtendInterfaceOutputMode.City;
            option.OutputModeList.Add(ExtendInterfaceOutputMode.City);
            return option;
        }
        // The reported mode comes from the persisted config, while every active state below
        // mirrors the live output's IsOn.
        option.OutputMode = config.OutputMode;
        option.OutputModeList.Add(ExtendInterfaceOutputMode.Manual);
        option.ManualActiveState = ExtendInterfaceService.Instance.DOs[doName].IsOn
            ? Obdalio.Core.Switch.SwitchStatus.On
            : Obdalio.Core.Switch.SwitchStatus.Off;
        option.ManualActiveStateEnable = false;
        option.OutputModeList.Add(ExtendInterfaceOutputMode.RemoteControl);
        option.RemoteControlActiveState = ExtendInterfaceService.Instance.DOs[doName].IsOn
            ? Obdalio.Core.Switch.SwitchStatus.On
            : Obdalio.Core.Switch.SwitchStatus.Off;
        option.RemoteControlStateActiveEnable = false;
        // Vacuum pump and positive supply modes are offered only when the board is not a liquid
        // control board and the gas board does not report pump assembly support.
        option.ExistVacuumPumpAndPositiveSupply = !ServiceManager.Controller.Board.IsLiquidControl &&
                                                  !GasControlBoard.Instance.GasFeature.IsPumpAssemblySupport;
        if (option.ExistVacuumPumpAndPositiveSupply)
        {
            option.OutputModeList.Add(ExtendInterfaceOutputMode.VacuumPump);
            option.VacuumPumpActiveState = Obdalio.Core.Switch.SwitchStatus.On;
            option.VacuumPumpActiveStateEnable = false;
            option.OutputModeList.Add(ExtendInterfaceOutputMode.PositiveSupply);
            option.PositiveSupplyActiveState = Obdalio.Core.Switch.SwitchStatus.On;
            option.PositiveSupplyActiveStateEnable = false;
        }

        // Reciprocation control is limited to DRV1 on liquid control boards.
        if (ServiceManager.Controller.Board.IsLiquidControl && type == ExtendInterfaceType.DRV1)
        {
            option.OutputModeList.Add(ExtendInterfaceOutputMode.ReciprocationControl);
            option.ReciprocationControlActiveState = ExtendInterfaceService.Instance.DOs[doName].IsOn
                ? Obdalio.Core.Switch.SwitchStatus.On
                : Obdalio.Core.Switch.SwitchStatus.Off;
            option.ReciprocationControlStateActiveEnable = false;
        }

        return option;
    }

    /// <summary>
    /// Replaces the DRV1 or DRV2 settings with a new config. The requested OutputMode is taken as
    /// sent. The manual and remote parameters snapshot the output's live on state, and the
    /// remaining parameters are fixed On. The config is applied to the live output and then saved
    /// to the matching file.
    /// </summary>
    private static NngBooleanModel SetExtendInterfaceDRVOption(NngCommMsg msg)
    {
        var result = false;
        NngExtendInterfaceDRVOption model = msg.GetNngModel<NngExtendInterfaceDRVOption>();
        string doName = string.Empty;
        // Only DRV1 and DRV2 are accepted; any other type replies false before anything changes.
        if (model.Type == ExtendInterfaceType.DRV1)
            doName = "DRV1";
        else if (model.Type == ExtendInterfaceType.DRV2)
            doName = "DRV2";
        else
            return new NngBooleanModel(false);

        IXVOTRA.ConfigCenter.Config.DRVConfig config = new IXVOTRA.ConfigCenter.Config.DRVConfig();
        config.OutputMode = model.OutputMode;
        config.ManualParameter.SwitchStatus = ExtendInterfaceService.Instance.DOs[doName].IsOn
            ? Obdalio.Core.Switch.SwitchStatus.On
            : Obdalio.Core.Switch.SwitchStatus.Off;
        config.RemoteParameter.SwitchStatus = ExtendInterfaceService.Instance.DOs[doName].IsOn
            ? Obdalio.Core.Switch.SwitchStatus.On
            : Obdalio.Core.Switch.SwitchStatus.Off;
        config.VacuumPumpParameter.SwitchStatus = Obdalio.Core.Switch.SwitchStatus.On;
        config.PositiveSupplyParameter.SwitchStatus = Obdalio.Core.Switch.SwitchStatus.On;
        config.ReciprocationControlModeParameter.SwitchStatus = Obdalio.Core.Switch.SwitchStatus.On;

        // The running mode is applied before the board-specific step and the save below.
        ExtendInterfaceService.Instance.SetDORunningMode(doName, ExtendInterfaceConfigHelper.GetDRVByConfig(config));
        if (model.Type == ExtendInterfaceType.DRV1)
        {
            // On a liquid control board, choosing any DRV1 mode other than ReciprocationControl
            // makes the liquid board's current ControlSettingParams be sent to it again.
            if (ServiceManager.Controller.Board.IsLiquidControl &&
                model.OutputMode != ExtendInterfaceOutputMode.ReciprocationControl)
            {
                LiquidControlBoard.Commands.SetControlParameters(LiquidControlBoard.Instance.ControlSettingParams);
            }

            LogHelper.Warn("set ExtendInterface DRV1 Option OutputMode=" + config.OutputMode.ToString() +
                           ",CPSOutputParameter ManualParameter =" + config.ManualParameter.SwitchStatus.ToString());
            UserConfigManager.SetDRVConfig(ConfigFileName.DRV1, config);
        }
        else if (model.Type == ExtendInterfaceType.DRV2)
        {
            UserConfigManager.SetDRVConfig(ConfigFileName.DRV2, config);
            LogHelper.Warn("set ExtendInterface DRV2 Option OutputMode=" + config.OutputMode.ToString() +
                           ",CPSOutputParameter ManualParameter =" + config.ManualParameter.SwitchStatus.ToString());
        }

        result = true;
        return new NngBooleanModel(result);
    }

    /// <summary>
    /// Reads the interface type from the request and delegates to
    /// GetNngExtendInterfaceDOOptionByConfig.
    /// </summary>
    private static NngExtendInterfaceDOOption GetExtendInterfaceDOOption(NngCommMsg msg)
    {
        var model = msg.GetNngModel<NngExtendInterfaceType>();
        return GetNngExtendInterfaceDOOptionByConfig(model.Type);
    }

    /// <summary>
    /// Builds the DO1 to DO3 reply from the persisted config; any other type returns an option with
    /// only Type set. Manual and StatusMode are always offered. The manual state follows the live
    /// output, and the status-mode state comes from the config and is reported as editable.
    /// </summary>
    private static NngExtendInterfaceDOOption GetNngExtendInterfaceDOOptionByConfig(ExtendInterfaceType type)
    {
        NngExtendInterfaceDOOption option = new NngExtendInterfaceDOOption();
        option.Type = type;
        IXVOTRA.ConfigCenter.Config.DOConfig? config = null;
        string doName = string.Empty;
        if (type == ExtendInterfaceType.DO1)
        {
            config = UserConfigManager.GetDOConfig(ConfigFileName.DO1);
            doName = "DO1";
        }
        else if (type == ExtendInterfaceType.DO2)
        {
            config = UserConfigManager.GetDOConfig(ConfigFileName.DO2);
            doName = "DO2";
        }
        else if (type == ExtendInterfaceType.DO3)
        {
            config = UserConfigManager.GetDOConfig(ConfigFileName.DO3);
            doName = "DO3";
        }
        else
        {
            return option;
        }

        option.OutputMode = config.OutputMode;
        option.OutputModeList.Add(ExtendInterfaceOutputMode.Manual);
        option.OutputModeList.Add(ExtendInterfaceOutputMode.StatusMode);
        option.ManualActiveState = ExtendInterfaceService.Instance.DOs[doName].IsOn
            ? Obdalio.Core.Switch.SwitchStatus.On
            : Obdalio.Core.Switch.SwitchStatus.Off;
        option.ManualActiveStateEnable = false;
        option.StatusModeActiveState = config.StatusModeParameter.SwitchStatus;
        option.StatusModeActiveStateEnable = true;
        // The vacuum and supply flag is true only on boards that are not liquid control boards.
        option.StatusModeExistVaccumAndSupply = !ServiceManager.Controller.Board.IsLiquidControl;
        // Lists every ExtendInterfaceSystemStatus value in enum order and marks it Selected when
        // the persisted option set contains it. Liquid control boards skip the two pressure-ensure
        // timeouts, so their list is two entries shorter.
        foreach (ExtendInterfaceSystemStatus status in Enum.GetValues(typeof(ExtendInterfaceSystemStatus)))
        {
            if (ServiceManager.Controller.Board.IsLiquidControl &&
                (status == ExtendInterfaceSystemStatus.PositivePressureEnsureTimeOut ||
                 status == ExtendInterfaceSystemStatus.VacuumPressureEnsureTimeOut)) continue;
            option.StatusModeSystemStatusList.Add(new NngStatusModeSystemStatus()
            {
                Status = status,
                Selected = config.StatusModeParameter.SystemStatusOption.Contains(status)
            });
        }

        return option;
    }

    /// <summary>
    /// Replaces the DO1, DO2 or DO3 settings with a new config built from the request. The manual
    /// parameter snapshots the live on state, and the status-mode switch comes from the request.
    /// The config is applied to the live output and then saved to the matching file.
    /// </summary>
    private static NngBooleanModel SetExtendInterfaceDOOption(NngCommMsg msg)
    {
        var result = false;
        NngExtendInterfaceDOOption model = msg.GetNngModel<NngExtendInterfaceDOOption>();
        var doName = string.Empty;
        // Any type other than DO1 to DO3 replies false before the config is built.
        if (model.Type == ExtendInterfaceType.DO1)
            doName = "DO1";
        else if (model.Type == ExtendInterfaceType.DO2)
            doName = "DO2";
        else if (model.Type == ExtendInterfaceType.DO3)
            doName = "DO3";
        else
            return new NngBooleanModel(false);

        IXVOTRA.ConfigCenter.Config.DOConfig config = new IXVOTRA.ConfigCenter.Config.DOConfig();
        config.OutputMode = model.OutputMode;
        config.ManualParameter.SwitchStatus = ExtendInterfaceService.Instance.DOs[doName].IsOn
            ? Obdalio.Core.Switch.SwitchStatus.On
            : Obdalio.Core.Switch.SwitchStatus.Off;
        config.StatusModeParameter.SwitchStatus = model.StatusModeActiveState;
        // Only entries marked Selected are added to the status option set, so an unselected or
        // missing status is dropped from the saved config.
        foreach (NngStatusModeSystemStatus item in model.StatusModeSystemStatusList)
        {
            if (item.Selected)
            {
                config.StatusModeParameter.SystemStatusOption.Add(item.Status);
            }
        }

        // The running mode is applied before saving, matching the order used by the CPS and DRV
        // setters.
        ExtendInterfaceService.Instance.SetDORunningMode(doName, ExtendInterfaceConfigHelper.GetDOByConfig(config));

        if (model.Type == ExtendInterfaceType.DO1)
            UserConfigManager.SetDOConfig(ConfigFileName.DO1, config);
        else if (model.Type == ExtendInterfaceType.DO2)
            UserConfigManager.SetDOConfig(ConfigFileName.DO2, config);
        else if (model.Type == ExtendInterfaceType.DO3)
            UserConfigManager.SetDOConfig(ConfigFileName.DO3, config);

        result = true;
        return new NngBooleanModel(result);
    }

    /// <summary>
    /// Calls the helper's reset and then the same Load call used by ExtendInterfaceTestEnd. The
    /// reply is always true.
    /// </summary>
    private static NngBooleanModel SetExtendInterfaceOptionReset(NngCommMsg msg)
    {
        ExtendInterfaceConfigHelper.ExtensionInterfaceConfigReset();
        ExtendInterfaceConfigHelper.LoadExtendInterfaceConfig();
        return new NngBooleanModel(true);
    }

    #endregion
}
