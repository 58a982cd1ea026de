/*
 * Request handlers on the partial RepMgr class answer NNG messages. Each handler unpacks a model
 * from the incoming NngCommMsg, reads or writes user or manufacturer configuration or the
 * controller board, and returns a reply model. Protocol handlers match the user's stored protocol
 * name against the manufacturer instruction items and fall back to SCPI. The two InitHandler
 * methods bind each MethodName to its handler through RepService.RegisterMessageHandler, so a
 * request is dispatched to a handler only after the matching InitHandler method has run. The unit
 * helpers pass every conversion to the board, using kPa as the fixed side for the one-way
 * variants.
 */
using IXVOTRA.BLL.App.Steps;
using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.Controller.Gas;
using IXVOTRA.BLL.Controller.Liquid;
using IXVOTRA.BLL.Diagnosis;
using IXVOTRA.BLL.Electrical;
using IXVOTRA.BLL.ExtInterface;
using IXVOTRA.Common.Enum;
using IXVOTRA.ConfigCenter;
using IXVOTRA.ConfigCenter.Config;
using IXVOTRA.ConfigCenter.Instruction;
using IXVOTRA.DataCenter.Data;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.ConfigBackup;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.Platform;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using Obdalio.Business;
using Obdalio.Core;
using Obdalio.DotNetEx;
using Obdalio.Log;
using Obdalio.Message.NNG;
using Obdalio.Message.NNG.CommMsg;

namespace IXVOTRA.BLL.NngService
{
    /// <summary>
    /// 请求处理
    /// </summary>
    internal partial class RepMgr
    {

        /// <summary>
        /// 获取通信协议信息
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static NngCommunicationProtocolInfo GetCommunicationProtocolInfo(NngCommMsg msg)
        {
            // The reply is built by looking up the user's selected protocol name among the
            // manufacturer instruction items and copying that item's name and dll path.
            NngCommunicationProtocolInfo ret = new NngCommunicationProtocolInfo();
            var protocolConfig = UserConfigManager.GetProtocolConfig();
            var instruecionConfig = MfrConfigManager.GetInstructionConfig();
            // FirstOrDefault takes the first item whose Name equals the selection, so a later item
            // with a duplicate name is never reported. A selection that matches no item, including
            // a null one unless an item also has a null name, yields null.
            InstructionConfigItem itemConfig = instruecionConfig.Items.FirstOrDefault(o => o.Name == protocolConfig.Selected);
            if (itemConfig == null)
            {
                // When nothing matches, the reply still carries a usable name: SCPI with an empty
                // dll path. A stored name "X" with no item called "X" is therefore reported here
                // as SCPI.
                ret.Name = "SCPI";
                ret.dllPath = string.Empty;
            }
            else
            {
                // A matched item supplies both fields, so the name and dll path always come from
                // the same instruction entry.
                ret.Name = itemConfig.Name;
                ret.dllPath = itemConfig.Dll;
            }
            return ret;
        }

        /// <summary>
        /// Accepts only a name present in the manufacturer instruction list. For a known name it
        /// switches the running protocol first and then stores the selection. For an unknown name
        /// it changes nothing and replies false.
        /// </summary>
        private static NngBooleanModel SetCommunicationProtocol(NngCommMsg msg)
        {
            var para = msg.GetNngModel<NngStringModel>();
            var instruecionConfig = MfrConfigManager.GetInstructionConfig();
            var protocolConfig = UserConfigManager.GetProtocolConfig();
            // String == is an ordinal, case-sensitive comparison, so "scpi" does not select an
            // item named "SCPI".
            InstructionConfigItem itemConfig = instruecionConfig.Items.FirstOrDefault(o => o.Name == para.StringValue);
            bool ret = false;
            if (itemConfig != null)
            {
                // The running service is handed the matched item's name and dll path before the
                // user configuration is written, so the switch takes effect without reading the
                // configuration back.
                SystemPubService.UpdateProtocol(new NngCommunicationProtocolInfo
                {
                    Name = itemConfig.Name,
                    dllPath = itemConfig.Dll,
                });
                // Storing the selection is what later makes GetCommunicationProtocolInfo and
                // GetCommunicationProtocolList report this protocol.
                protocolConfig.Selected = itemConfig.Name;
                UserConfigManager.SetProtocolConfig(protocolConfig);
                // The reply is true once the name was found. The result of SetProtocolConfig does
                // not affect it.
                ret = true;
            }
            return new NngBooleanModel(ret);
        }

        /// <summary>
        /// 获取命令行协议列表
        /// </summary>
        /// <param name="msg"></param>
        private static NngCommunicationProtocolList GetCommunicationProtocolList(NngCommMsg msg)
        {
            // The reply holds the selected name and one entry per instruction item, including
            // items whose Enable flag is false.
            NngCommunicationProtocolList ret = new NngCommunicationProtocolList();
            var protocolConfig = UserConfigManager.GetProtocolConfig();
            // The SCPI fallback here applies only to a null or empty stored selection. A non-empty
            // name that matches no item is returned unchanged, while GetCommunicationProtocolInfo
            // would report SCPI for the same stored value.
            ret.Selected = string.IsNullOrEmpty(protocolConfig.Selected) ? "SCPI" : protocolConfig.Selected;
            var instruecionConfig = MfrConfigManager.GetInstructionConfig();
            foreach (var item in instruecionConfig.Items)
            {
                // Entries keep the configuration's order and carry each item's Enable and
                // IsSupportConfig flags, so the client can decide what it may pick or configure.
                ret.ProtocolList.Add(new NngCommunicationProtocolList.ProtocolInfo(item.Name, item.Enable, item.IsSupportConfig));
            }
            return ret;
        }

        /// <summary>
        /// 检测指定网关是否被使用
        /// </summary>
        /// <param name="orderGateWay">网关</param>
        private static bool CheckGateWayIsUsed(string orderGateWay)
        {
            //获取所有网卡
            NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();
            //遍历所有网卡
            foreach (NetworkInterface adapter in adapters)
            {
                // The search walks every adapter the OS reports and stops at the first adapter
                // whose first gateway matches.
                IPInterfaceProperties properties = adapter.GetIPProperties(); //创建Ip对象
                // Only the first gateway of each adapter is checked, so a gateway listed second on
                // an adapter is never matched. The null-conditional gives null for an adapter
                // without gateways.
                string defaultGateway = properties.GatewayAddresses.FirstOrDefault()?.Address.ToString(); //获取网关的ip地址，可能会出现多设备的情况。
                // Null or empty gateway strings are skipped. An empty orderGateWay therefore never
                // matches, and the method returns false for it.
                if (!string.IsNullOrEmpty(defaultGateway) && defaultGateway == orderGateWay)
                {
                    return true;
                }
            }
            // The result is false when no adapter's first gateway text equals the requested string
            // exactly.
            return false;
        }

        /// <summary>
        /// Registers the four configuration backup and restore handlers. Each handler below reads
        /// an NngConfigBackup model and replies with the helper's boolean result.
        /// </summary>
        private static void InitHandler_ConfigurationManagement()
        {
            //备份配置
            RepService.RegisterMessageHandler(MethodName.ConfigBackup, ConfigBackup);
            //恢复配置文件
            RepService.RegisterMessageHandler(MethodName.ConfigRestore, ConfigRestore);
            //从最近的备份文件中读取并恢复配置文件
            RepService.RegisterMessageHandler(MethodName.ConfigRestoreFromLast, ConfigRestoreFromLast);
            //解压配置文件
            RepService.RegisterMessageHandler(MethodName.ConfigUnZip, ConfigUnZip);
        }

        //备份配置
        private static NngBooleanModel ConfigBackup(NngCommMsg msg)
        {
            var obj = msg.GetNngModel<NngConfigBackup>();

            // The second argument is true only when the requester's role is PasswordRole.MFR and
            // false for any other role. The two trailing true flags are passed unchanged.
            bool isSuc = ConfigBackupHelper.Backup(obj.Name, obj.Role == PasswordRole.MFR, true, true);
            return new NngBooleanModel(isSuc);
        }

        //恢复配置文件
        private static NngBooleanModel ConfigRestore(NngCommMsg msg)
        {
            var obj = msg.GetNngModel<NngConfigBackup>();
            // Restores the backup named in the request. It uses the same role test and trailing
            // flags as ConfigBackup.
            bool isSuc = ConfigBackupHelper.Restore(obj.Name, obj.Role == PasswordRole.MFR, true, true);
            return new NngBooleanModel(isSuc);
        }

        //从最近的备份文件中读取并恢复配置文件
        private static NngBooleanModel ConfigRestoreFromLast(NngCommMsg msg)
        {
            var obj = msg.GetNngModel<NngConfigBackup>();
            // No backup name is read here: the helper chooses the most recent backup, and the
            // request supplies only the role.
            bool isSuc = ConfigBackupHelper.RestoreFormLast(obj.Role == PasswordRole.MFR, true, true);
            return new NngBooleanModel(isSuc);
        }
        //解压配置文件
        private static NngBooleanModel ConfigUnZip(NngCommMsg msg)
        {
            var obj = msg.GetNngModel<NngConfigBackup>();
            // Only the name is used. The role in the request does not affect unzipping.
            bool isSuc = ConfigBackupHelper.UnZip(obj.Name);
            return new NngBooleanModel(isSuc);
        }

        /// <summary>
        /// Registers every controller-related request name. SetControllerMode and
        /// SetControllerModeNotSave are bound to separate handlers, as are SetSlewRate,
        /// SetVentSlewRate and SetVentSlewRate_Max_NotSave.
        /// </summary>
        private static void InitHandler_Controller()
        {
            //设置阀门状态
            RepService.RegisterMessageHandler(MethodName.SetVent, SetVent);
            //测量
            RepService.RegisterMessageHandler(MethodName.SetMeasure, SetMeasure);
            //充气\泵气
            RepService.RegisterMessageHandler(MethodName.SetControl, SetControl);
            //排向大气
            RepService.RegisterMessageHandler(MethodName.SetExhaust, SetExhaust);

            //获取目标值信息
            RepService.RegisterMessageHandler(MethodName.GetTargetInfo, GetTargetInfo);
            //设置目标值
            RepService.RegisterMessageHandler(MethodName.SetTarget, SetTarget);
            //设置过压保护值
            RepService.RegisterMessageHandler(MethodName.SetTargetLimit, SetTargetLimit);

            RepService.RegisterMessageHandler(MethodName.GetIsManaualZeroConditionMatched, GetIsManaualZeroConditionMatched);
            //手动设零
            RepService.RegisterMessageHandler(MethodName.SetZero, SetZero);

            //重置控制模块零位
            RepService.RegisterMessageHandler(MethodName.SetResetCtrlModuleZero, SetResetCtrlModuleZero);

            //气体-进口-液压泵零位重置
            RepService.RegisterMessageHandler(MethodName.SetGasExtPMZero, SetGasExtPMZero);

            //切换实时数据运行模式
            RepService.RegisterMessageHandler(MethodName.SetLiveDataRunningMode, SetLiveDataRunningMode);
            //2对2液体阀门组
            RepService.RegisterMessageHandler(MethodName.SetLiquidCircuitViso, SetLiquidCircuitViso);
            //低压进口阀开关
            RepService.RegisterMessageHandler(MethodName.SetLiquidCircuitVInL, SetLiquidCircuitVInL);
            //低压出口阀开关
            RepService.RegisterMessageHandler(MethodName.SetLiquidCircuitVOutL, SetLiquidCircuitVOutL);
            //高压进口阀开关
            RepService.RegisterMessageHandler(MethodName.SetLiquidCircuitVInH, SetLiquidCircuitVInH);
            //高压出口阀开关
            RepService.RegisterMessageHandler(MethodName.SetLiquidCircuitVOutH, SetLiquidCircuitVOutH);
            //液压泵开关
            RepService.RegisterMessageHandler(MethodName.SetLiquidCircuitPumpOut, SetLiquidCircuitPumpOut);
            //活塞开关
            RepService.RegisterMessageHandler(MethodName.SetLiquidCircuitPistonOut, SetLiquidCircuitPistonOut);
            //低压进口阀和低压出口阀
            RepService.RegisterMessageHandler(MethodName.SetLiquidCircuitVinLAndVoutL, SetLiquidCircuitVinLAndVoutL);
            //获取电磁阀状态
            RepService.RegisterMessageHandler(MethodName.GetControllerLiquidValveStatus, GetControllerLiquidValveStatus);
            //设置电磁阀状态
            RepService.RegisterMessageHandler(MethodName.SetControllerLiquidValveStatus, SetControllerLiquidValveStatus);
            //设置二次关压使能和状态
            RepService.RegisterMessageHandler(MethodName.SetLoadExpanderProcessStartOrStop, SetLoadExpanderProcessStartOrStop);

            //气体-控制模块-控制阀门输出-全部
            RepService.RegisterMessageHandler(MethodName.SetGasControlOutput_All, SetGasControlOutput_All);
            //气体-控制模块-控制阀门输出-进口阀
            RepService.RegisterMessageHandler(MethodName.SetGasControlOutput_VIn, SetGasControlOutput_VIn);
            //气体-控制模块-控制阀门输出-出口阀
            RepService.RegisterMessageHandler(MethodName.SetGasControlOutput_VOut, SetGasControlOutput_VOut);
            //气体-控制模块-控制阀门输出-主泵阀
            RepService.RegisterMessageHandler(MethodName.SetGasControlOutput_Pump, SetGasControlOutput_Pump);
            //气体-控制模块-控制阀门输出-放气阀
            RepService.RegisterMessageHandler(MethodName.SetGasControlOutput_Vent, SetGasControlOutput_Vent);
            //气体-控制模块-控制阀门输出-V1阀
            RepService.RegisterMessageHandler(MethodName.SetGasControlOutput_V1, SetGasControlOutput_V1);
            //气体-控制模块-控制阀门输出-V2阀
            RepService.RegisterMessageHandler(MethodName.SetGasControlOutput_V2, SetGasControlOutput_V2);
            //气体-控制模块-控制阀门输出-V3阀
            RepService.RegisterMessageHandler(MethodName.SetGasControlOutput_V3, SetGasControlOutput_V3);
            //气体-控制模块-控制阀门输出-V4阀
            RepService.RegisterMessageHandler(MethodName.SetGasControlOutput_V4, SetGasControlOutput_V4);
            //气体-控制模块-控制阀门输出-V5阀
            RepService.RegisterMessageHandler(MethodName.SetGasControlOutput_V5, SetGasControlOutput_V5);
            //气体-控制模块-控制阀门输出-安全模式下V5阀
            RepService.RegisterMessageHandler(MethodName.SetSafetyGasControlOutPut_V5, SetSafetyGasControlOutPut_V5);
            //气体-控制模块-控制阀门输出-V6阀
            RepService.RegisterMessageHandler(MethodName.SetGasControlOutput_V6, SetGasControlOutput_V6);
            //气体-控制模块-控制阀门输出-IV阀
            RepService.RegisterMessageHandler(MethodName.SetGasControlOutput_IV, SetGasControlOutput_IV);

            //切换自校准指令
            RepService.RegisterMessageHandler(MethodName.SetSelfCalibration, SetSelfCalibration);
            //切换自校准恢复指令
            RepService.RegisterMessageHandler(MethodName.RestoreSelfCalibration, RestoreSelfCalibration);
            //设置自校准时间
            RepService.RegisterMessageHandler(MethodName.SetSelfCalibrationDate, SetSelfCalibrationDate);
            //获取自校准时间
            RepService.RegisterMessageHandler(MethodName.GetSelfCalibrationDate, GetSelfCalibrationDate);

            //获取量程信息
            RepService.RegisterMessageHandler(MethodName.GetRangeInfo, GetRangeInfo);
            //设置测量量程选项
            RepService.RegisterMessageHandler(MethodName.SetRangeSelectedIndex, SetRangeSelectedIndex);

            //获取控制器安装设定信息
            RepService.RegisterMessageHandler(MethodName.GetControlSetupInfo, GetControlSetupInfo);
            //从默认控制器安装设定信息恢复控制器安装设定信息
            RepService.RegisterMessageHandler(MethodName.RestoreControlSetupInfo, RestoreControlSetupInfo);
            //设置量程选择模式
            RepService.RegisterMessageHandler(MethodName.SetRangeSelectionMode, SetRangeSelectionMode);
            //设置控制器模式
            RepService.RegisterMessageHandler(MethodName.SetControllerMode, SetControllerMode);
            //设置控制器模式
            RepService.RegisterMessageHandler(MethodName.SetControllerModeNotSave, SetControllerMode_NotSave);
            //设置压力类型
            RepService.RegisterMessageHandler(MethodName.SetPressureType, SetPressureType);
            //设置爬坡速度
            RepService.RegisterMessageHandler(MethodName.SetSlewRate, SetSlewRate);
            //设置爬坡速度
            RepService.RegisterMessageHandler(MethodName.SetVentSlewRate, SetVentSlewRate);
            //设置爬坡速度（放到最大，不保存）
            RepService.RegisterMessageHandler(MethodName.SetVentSlewRate_Max_NotSave, SetVentSlewRate_Max_NotSave);
            //设置放气压力
            RepService.RegisterMessageHandler(MethodName.SetVentPressure, SetVentPressure);
            //设置稳定判据
            RepService.RegisterMessageHandler(MethodName.SetStability, SetStability);
            //设置高度修正
            RepService.RegisterMessageHandler(MethodName.SetHeightCorrection, SetHeightCorrection);
            //设置手动去皮
            RepService.RegisterMessageHandler(MethodName.SetTare, SetTare);
            //设置自动清零
            RepService.RegisterMessageHandler(MethodName.SetAutoZero, SetAutoZero);
            //设置体积选项
            RepService.RegisterMessageHandler(MethodName.SetVolumeOption, SetVolumeOption);
            //设置零点控制策略
            RepService.RegisterMessageHandler(MethodName.SetZeroPointControlStrategy, SetZeroPointControlStrategy);
            //获取允许修改P-Type的工装选项
            RepService.RegisterMessageHandler(MethodName.GetEnableSetPType, GetEnableSetPType);
            //设置排向大气时测量到大气
            RepService.RegisterMessageHandler(MethodName.SetVentConvertMeasure, SetVentConvertMeasure);
            //设置固定的大气压力值
            RepService.RegisterMessageHandler(MethodName.SetFixedATMPV, SetFixedATMPV);
            //设置消音控制
            RepService.RegisterMessageHandler(MethodName.SetMuteControl, SetMuteControl);
            //设置目标值/中心值策略
            RepService.RegisterMessageHandler(MethodName.SetSetPointStrategy, SetSetPointStrategy);
            //设置操作员标识
            RepService.RegisterMessageHandler(MethodName.SetOperationInfo, SetOperationInfo);
            //设置重复性信息
            RepService.RegisterMessageHandler(MethodName.SetOperationInfoReset, SetOperationInfoReset);

            //获取增量逐步模式范围
            RepService.RegisterMessageHandler(MethodName.GetValueStepModeRange, GetValueStepModeRange);
            //设置增量步长
            RepService.RegisterMessageHandler(MethodName.SetValueStepModeStep, SetValueStepModeStep);
            //获取自定义序列
            RepService.RegisterMessageHandler(MethodName.GetCustomStepPointsSetting, GetCustomStepPointsSetting);
            //设置自定义序列
            RepService.RegisterMessageHandler(MethodName.SetCustomStepPoints, SetCustomStepPoints);
            //设置逐步策略上一个点
            RepService.RegisterMessageHandler(MethodName.SetMoveToThePrevious, SetMoveToThePrevious);
            //设置逐步策略下一个点
            RepService.RegisterMessageHandler(MethodName.SetMoveToTheNext, SetMoveToTheNext);
            //设置逐步策略手动模式
            RepService.RegisterMessageHandler(MethodName.SetManualStepMode, SetManualStepMode);

            //设置诊断信息打印项目
            RepService.RegisterMessageHandler(MethodName.SetProcessDiagnosticItem, SetProcessDiagnosticItem);
            //获取诊断信息 (包含气路)
            RepService.RegisterMessageHandler(MethodName.GetProcessDiagnosticMessages, GetProcessDiagnosticMessages);

            //设置平台返回增压机-配套泵
            RepService.RegisterMessageHandler(MethodName.SetBoosterReturn, SetBoosterReturn);
            //设置增压机-配套泵-增压
            RepService.RegisterMessageHandler(MethodName.SetForwardPush, SetForwardPush);
            //设置增压机-配套泵-减压
            RepService.RegisterMessageHandler(MethodName.SetReversePush, SetReversePush);
            //设置增压/减压-开始/继续按钮
            RepService.RegisterMessageHandler(MethodName.SetForwardStart, SetForwardStart);
            //设置正推停止按钮
            RepService.RegisterMessageHandler(MethodName.SetForwardStop, SetForwardStop);
            RepService.RegisterMessageHandler(MethodName.GetNngIPMLIPMH, GetNngIPMLIPMH);

            //获取贮气罐和工作罐的风机信息
            RepService.RegisterMessageHandler(MethodName.GetFanInfo, GetFanInfo);
            //设置工作罐风机或贮气罐风机状态
            RepService.RegisterMessageHandler(MethodName.SetFanInfo, SetFanInfo);

            //设置继电器开关状态
            RepService.RegisterMessageHandler(MethodName.SetSwitchTest, SetSwitchTest);
            //获取在线配置数据列表
            RepService.RegisterMessageHandler(MethodName.GetParametersPreview, GetParametersPreview);

            //启动实时数据显示
            RepService.RegisterMessageHandler(MethodName.StartBoardLiveData, StartBoardLiveData);
            //停止实时数据显示
            RepService.RegisterMessageHandler(MethodName.StopBoardLiveData, StopBoardLiveData);
            //获取参数设定
            RepService.RegisterMessageHandler(MethodName.GetParameterSetting, GetParameterSetting);

            //设置系统控制压力量程模式
            RepService.RegisterMessageHandler(MethodName.SetSystemControlPressureRange, SetSystemControlPressureRange);
            //设置板卡压力滤波系数设定
            RepService.RegisterMessageHandler(MethodName.SetBoardPMFilter, SetBoardPMFilter);
            //设置快关压全开时间
            RepService.RegisterMessageHandler(MethodName.SetElectronicDecompressorShootThrough, SetElectronicDecompressorShootThrough);
            //设置 低压力复位 限制值
            RepService.RegisterMessageHandler(MethodName.SetZeroReturnerLimitPressurekPa, SetZeroReturnerLimitPressurekPa);
            //设置 液压泵卡死检测电流值
            RepService.RegisterMessageHandler(MethodName.SetPumpBlockingsCurrent, SetPumpBlockingsCurrent);
            //获取控制板卡序列号
            RepService.RegisterMessageHandler(MethodName.GetControlSerialNumber, GetControlSerialNumber);
            //设置板卡序列号
            RepService.RegisterMessageHandler(MethodName.SetControlSerialNumber, SetControlSerialNumber);
            //设置气体-气压源压力传感器零位
            RepService.RegisterMessageHandler(MethodName.SetGasSourcePMZero, SetGasSourcePMZero);
            //设置气体控压和排气流程
            RepService.RegisterMessageHandler(MethodName.SetGasPumpExhaustProcess, SetGasPumpExhaustProcess);

            //FeRAM数据
            RepService.RegisterMessageHandler(MethodName.GetFeRAMData, GetFeRAMData);
            //设置FeRAM数据
            RepService.RegisterMessageHandler(MethodName.SetFeRAMData, SetFeRAMData);
            //设置实时数据类型
            RepService.RegisterMessageHandler(MethodName.SetBoardLivedata, SetBoardLivedata);

            //获取控制模块连接状态
            RepService.RegisterMessageHandler(MethodName.GetControllerBoardConnectionState, GetControllerBoardConnectionState);

            //计算压力能力值
            RepService.RegisterMessageHandler(MethodName.GetCalculatePressureSupplyAbility, GetCalculatePressureSupplyAbility);

            //设置气象控制模式
            RepService.RegisterMessageHandler(MethodName.SetControllerMeteorologyMode, SetControllerMeteorologyMode);
            //获取气象控制模式
            RepService.RegisterMessageHandler(MethodName.GetControllerMeteorologyMode, GetControllerMeteorologyMode);

            // Binds the offline-warning switch to the handler defined just below.
            RepService.RegisterMessageHandler(MethodName.SetPMHOfflineWarnDisabled, SetPMHOfflineWarnDisabled);
        }

        /// <summary>
        /// 设置高压力源离线报警开关
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static NngBooleanModel SetPMHOfflineWarnDisabled(NngCommMsg msg)
        {
            // Only a liquid-control board reads the request. On other boards the message body is
            // not parsed at all.
            if (ServiceManager.Controller.Board.IsLiquidControl)
            {
                var data = msg.GetNngModel<NngBooleanModel>();
                // The value goes into a static field on InnerLiquidDiagnosis, so it is shared by
                // the whole process. Nothing in this handler writes it to configuration.
                IXVOTRA.BLL.Controller.Liquid.LiquidDiagnosis.InnerLiquidDiagnosis.s_IsIPMHOnlineWarnDisabled = data.BooleanValue;
            }

            // The reply is true whether or not the board is liquid-controlled, so a caller cannot
            // tell from it whether the flag was applied.
            return new NngBooleanModel(true);
        }

        /// <summary>
        /// 将kPa单位数值转换为指定的单位数值
        /// </summary>
        /// <param name="pressure"></param>
        /// <param name="des"></param>
        /// <returns></returns>
        internal static double UnitConvertFromKPa(double pressure, Unit des)
        {
            // Converts from kPa by passing it as the source unit. The enum cast maps by underlying
            // numeric value, so PressureUnit.kPa must share its number with the kPa member of
            // Unit.
            return ServiceManager.Controller.Board.UnitConvert(pressure, (Unit)PressureUnit.kPa, des);
        }

        /// <summary>
        /// 将指定的单位数值转换为kpa单位数值
        /// </summary>
        /// <param name="pressure"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        internal static double UnitConvertToKPa(double pressure, Unit source)
        {
            // The inverse of UnitConvertFromKPa: the same cast supplies kPa, here as the
            // destination unit.
            return ServiceManager.Controller.Board.UnitConvert(pressure, source, (Unit)PressureUnit.kPa);
        }

        /// <summary>
        /// 值转换
        /// </summary>
        /// <param name="pressure"></param>
        /// <param name="source"></param>
        /// <param name="des"></param>
        /// <returns></returns>
        internal static double UnitConvert(double pressure, Unit source, Unit des)
        {
            // A plain pass-through to the board, for callers that already hold both units.
            return ServiceManager.Controller.Board.UnitConvert(pressure, source, des);
        }

        internal static float UnitConvert(float pressure, Unit source, Unit des)
        {
            // Same delegation for float values, so callers working in float need no cast at the
            // call site.
            return ServiceManager.Controller.Board.UnitConvert(pressure, source, des);
        }

        /// <summary>
        /// 获取气象控制模式
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static NngMeteorologyInfo GetControllerMeteorologyMode(NngCommMsg msg)
        {
            // Board capability and stored mode are reported separately, so the client can show the
            // mode and know whether it applies.
            NngMeteorologyInfo ret = new NngMeteorologyInfo();

            // True only when the board's feature category is METEOROLOGY.
            ret.IsMeteorologyVersion = ServiceManager.Controller.Board.Feature.BoardCategory == ControlBoardCategory.METEOROLOGY;

            var v = UserConfigManager.GetControllerConfig();
            // The mode comes from the stored user configuration whatever the board category is, so
            // a non-meteorology board still reports the last stored mode.
            ret.Mode = v.ControllerMeteorologyMode;

            return ret;
        }

        /// <summary>
        /// 设置气象控制模式
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static NngBooleanModel SetControllerMeteorologyMode(NngCommMsg msg)
        {
            // The mode is applied to the controller first and is persisted only if that succeeded.
            // The reply is false when the model is null, the board is not a meteorology board,
            // applying fails, or saving fails.
            var ctrl = msg.GetNngModel<NngMeteorologyInfo>();
            var userData = UserConfigManager.GetControllerConfig();

            bool succ = false;
            // The category is taken from ServiceManager.Controller.Feature here, while
            // GetControllerMeteorologyMode reads it from the board's Feature.
            if (null != ctrl
                && ServiceManager.Controller.Feature.BoardCategory == ControlBoardCategory.METEOROLOGY)
            {
                // This calls the overload that takes the mode value, not this handler, so the live
                // setting is changed before any configuration write.
                succ = SetControllerMeteorologyMode(ctrl.Mode);

                // The mode is assigned to the configuration object before the success check, but
                // it is saved only when applying succeeded.
                userData.ControllerMeteorologyMode = ctrl.Mode;
                if (succ)
                    succ = UserConfigManager.SetControllerConfig(userData);
            }

            return new NngBooleanModel(succ);
        }
    }
}
