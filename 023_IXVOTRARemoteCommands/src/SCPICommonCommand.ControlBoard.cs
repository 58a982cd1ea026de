/*
 * Serves the remote SCPI commands for the controller board, each handler turning a CommandRequest
 * into a CommandResponse with a value string, Success or an error code. Most getters read one
 * snapshot from ControllerAPI.GetNngLiveData or GetLiveData and join fields with commas, and most
 * setters check the parameter count and format before one ControllerAPI, SystemAPI, ServiceAPI or
 * SettingThresholdAPI call whose bool picks Success or ExecutionINOperation. SetUploadLiveData
 * shares s_UploadRequest and s_UploadTimer with LiveDataUploader. On each tick, LiveDataUploader
 * takes a message built by GetUploadLivedata, serializes it with protobuf and sends it to the
 * client of the stored request.
 */
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using ProtoData;
using System.Text;
using Obdalio.Core;
using Obdalio.Log;
using Obdalio.Protocols.Scpi;

namespace IXVOTRA.Remote.Commands
{
    /// <summary>
    /// IXVOTRA3000 标准SCPI命令（IEEE 488.2、IVI、SCPI定义的标准命令）
    /// </summary>
    internal static partial class SCPICommonCommand
    {
        /// <summary>
        /// 获取气缸板阀控
        /// </summary>
        /// <param name="request"></param>
        /// <returns>Vin,Vout,Pump,Vvent,V1,V2,V3,V4,V5,V6,IntVent</returns>
        private static CommandResponse GetGasBoardValve( CommandRequest request )
        {
            var datas = ControllerAPI.GetNngLiveData();
            // Only a gas board with valve data can answer; a pressure board or a missing
            // NngGasCtrlInfo falls through to the error reply.
            if ( datas.BoardType == ControllerBoardType.GasBoard && datas.NngGasCtrlInfo != null )
            {
                List<string> list = new();
                list.Add(datas.NngGasCtrlInfo.VIn.ToString());
                list.Add(datas.NngGasCtrlInfo.VOut.ToString());
                list.Add(datas.NngGasCtrlInfo.Pump.ToString());
                // The first three fields use ToString and the remaining eight booleans are written
                // as "1" or "0", so the reply always has eleven fields, such as
                // "a,b,c,1,0,0,1,0,0,0,1".
                list.Add(datas.NngGasCtrlInfo.VVent ? "1" : "0");
                list.Add(datas.NngGasCtrlInfo.V1 ? "1" : "0");
                list.Add(datas.NngGasCtrlInfo.V2 ? "1" : "0");
                list.Add(datas.NngGasCtrlInfo.V3 ? "1" : "0");
                list.Add(datas.NngGasCtrlInfo.V4 ? "1" : "0");
                list.Add(datas.NngGasCtrlInfo.V5 ? "1" : "0");
                list.Add(datas.NngGasCtrlInfo.V6 ? "1" : "0");
                list.Add(datas.NngGasCtrlInfo.IV ? "1" : "0");
                return new CommandResponse(string.Join(",", list));
            }
            else
            {
                // Reported as ExecutionINOperation rather than a parameter error, because the
                // request itself has no parameters to check.
                return new CommandResponse(ExecutionError.ExecutionINOperation);
            }
        }

        /// <summary>
        /// 获取阀组终端温度
        /// </summary>
        /// <param name="request"></param>
        /// <returns>阀组终端温度，0.01 degC</returns>
        private static CommandResponse GetValveTerminalTemperature( Obdalio.Protocols.Scpi.CommandRequest request)
        {
            // Each null-conditional step turns a missing live data, gas board or temperature block
            // into a null string, which the next check turns into an error.
            string val = ControllerAPI.GetNngLiveData()?.GasBoardLiveData?.TemperatureLiveData?.SensorValveTerminalTemperature.ToString();
            if (val == null)
            {
                return new CommandResponse(ExecutionError.ExecutionINOperation);
            }
            return new CommandResponse(val);
        }

        /// <summary>
        /// 设置控制
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse SetControlState( CommandRequest reqest)
        {
            // Only the first parameter is read; any extra ones are ignored.
            if (reqest.ParameterInfo.Params.Length < 1)
            {
                return new CommandResponse(ExecutionError.DataOutOfRange);
            }

            string strState = reqest.ParameterInfo.Params[0];
            ControllerRunningStatus status;

            // Enum.TryParse accepts a member name or any integer string, so IsDefined is needed to
            // turn away numbers with no matching member.
            if (Enum.TryParse<ControllerRunningStatus>(strState, out status) && Enum.IsDefined<ControllerRunningStatus>(status))
            {
                bool isSucc = false;
                // Only Measure, Control, Vent and Exhaust call the controller. Every other defined
                // state leaves isSucc false, so the reply for those is ExecutionINOperation rather
                // than DataOutOfRange.
                switch (status)
                {
                    case ControllerRunningStatus.Note:
                        break;
                    case ControllerRunningStatus.Measure:
                        isSucc = ControllerAPI.SetMeasure(false, true);
                        break;
                    case ControllerRunningStatus.Control:
                        isSucc = ControllerAPI.SetControl().IsSuccess;
                        break;
                    case ControllerRunningStatus.Vent:
                        isSucc = ControllerAPI.SetVent();
                        break;
                    case ControllerRunningStatus.Operate:
                        break;
                    case ControllerRunningStatus.Alarm:
                        break;
                    case ControllerRunningStatus.Scan:
                        break;
                    case ControllerRunningStatus.Leak:
                        break;
                    case ControllerRunningStatus.Exhaust:
                        isSucc = ControllerAPI.SetExhaust();
                        break;
                    case ControllerRunningStatus.AutoTuning:
                        break;
                    case ControllerRunningStatus.Invalid:
                        break;
                }
                // Parse failures reply DataOutOfRange below, while valid states the controller
                // refuses or does not handle reply ExecutionINOperation.
                return isSucc ? CommandResponse.Success : new CommandResponse(ExecutionError.ExecutionINOperation);
            }
            else
            {
                return new CommandResponse(ExecutionError.DataOutOfRange);
            }
        }

        /// <summary>
        /// 设置组件上电
        /// </summary>
        /// <param name="request">组件电源组合(气体板代表：VOut, VIn, Pump, VVent, V7) (压力板代表：VVent, PML, PMH, VOut, VIn)</param>
        /// <returns></returns>
        private static CommandResponse SetComponentPowerStatus( CommandRequest request)
        {
            int paraCount = 0;

            // A pressure board needs at least five flags and any other board type at least four;
            // paraCount stays 0 when too few are given.
            if (ControllerAPI.GetNngLiveData().BoardType == ControllerBoardType.PressureBoard)
            {
                // Parameters beyond the required count are ignored, so a gas board given
                // "1,0,1,1,0" sends only the first four flags [true,false,true,true].
                if (request.ParameterInfo.Params.Length > 4)
                {
                    paraCount = 5;
                }
            }
            else
            {
                if (request.ParameterInfo.Params.Length > 3)
                {
                    paraCount = 4;
                }
            }

            if (paraCount == 0) return new CommandResponse(ExecutionError.DataOutOfRange);


            List<bool> states = new();

            for (int i = 0; i < paraCount; i++)
            {
                string res = request.ParameterInfo.Params[i];

                // Each flag must be exactly "1" or "0"; a value such as "01", " 1" or "true"
                // rejects the whole command before anything is sent.
                if (res != "1" && res != "0")
                {
                    return new CommandResponse(ExecutionError.DataOutOfRange);
                }
                else
                {
                    states.Add(res == "1");
                }
            }

            // The flags go to SystemAPI as a list in parameter order, and their meaning by
            // position is left to that call.
            return SystemAPI.SetComponentPowerStatus(states) ? CommandResponse.Success : new CommandResponse(ExecutionError.ExecutionINOperation);
        }

        /// <summary>
        /// 获取控制板SN
        /// </summary>
        /// <returns></returns>
        private static CommandResponse GetControlSerialNumber( CommandRequest request)
        {
            var sn = ControllerAPI.GetControlSerialNumber();
            // A null serial number means the controller could not supply one.
            return sn != null ? new CommandResponse(sn) : new CommandResponse(ExecutionError.ExecutionINOperation);
        }

        /// <summary>
        /// 设置控制板SN
        /// </summary>
        /// <returns></returns>
        private static CommandResponse SetControlSerialNumber( CommandRequest request)
        {
            // A missing parameter gives CommandError.MissingParameter, unlike most handlers here,
            // which use ExecutionError codes.
            if (request.ParameterInfo.Params.Length == 0)
            {
                return new CommandResponse(CommandError.MissingParameter);
            }


            // Only the first parameter is used as the serial number, passed on as given.
            string sn = request.ParameterInfo.Params[0];
            return ControllerAPI.SetControlSerialNumber(sn) ? CommandResponse.Success : new CommandResponse(ExecutionError.ExecutionINOperation);
        }

        /// <summary>
        /// Holds the most recent SetUploadLiveData request; the timer handler reads it on every
        /// tick, so uploads go to whichever client last configured them.
        /// </summary>
        private static CommandRequest s_UploadRequest;

        /// <summary>
        /// 设置数据上送
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse SetUploadLiveData( CommandRequest request)
        {
            // Expects exactly two parameters, the operation type and the period; any other count
            // falls through to ExecutionOutOfRange.
            if (request.ParameterInfo.Params.Length == 2)
            {
                // int.Parse is used here rather than TryParse, so a non-numeric parameter throws
                // instead of giving the range reply.
                int optType = int.Parse(request.ParameterInfo.Params[0]);
                int period = int.Parse(request.ParameterInfo.Params[1]);

                // 1 starts the periodic upload and 0 stops it; other values give
                // ExecutionOutOfRange.
                if (optType == 0 || optType == 1)
                {
                    // The period is in milliseconds for System.Timers.Timer, from 20 up to 60000
                    // inclusive.
                    if (period >= 20 && period <= 60000)
                    {
                        // Stored before the timer is touched, so an existing timer's handler picks
                        // up the new request on its next tick.
                        s_UploadRequest = request;
                        // The timer is built only once; later calls reuse it and only change the
                        // interval and the running state.
                        if (s_UploadTimer == null)//未初始化则进行初始化操作
                        {
                            s_UploadTimer = new System.Timers.Timer(period);
                            s_UploadTimer.AutoReset = true;
                            s_UploadTimer.Enabled = true;

                            s_UploadTimer.Elapsed -= ( s, e ) => LiveDataUploader(s, e, request);
                            
                            if (s_UploadTimer.Enabled)
                            {
                                // The handler reads the static field at each tick rather than the
                                // request captured now, which is what lets later requests redirect
                                // the upload.
                                s_UploadTimer.Elapsed += ( s, e ) => LiveDataUploader(s, e, s_UploadRequest);
                            }

                        }
                        // Applied on every call, so an existing timer takes the new period.
                        s_UploadTimer.Interval = period;
                        // A new timer is created already enabled, so for an operation type of 0
                        // this Stop is what keeps it from running.
                        if (optType == 1)
                        {
                            s_UploadTimer.Start();
                        }
                        else
                        {
                            s_UploadTimer.Stop();
                        }
                        return CommandResponse.Success;
                    }
                }
            }

            return new CommandResponse(CommandError.ExecutionOutOfRange);
        }

        /// <summary>
        /// 升高数据上送数据计时器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void LiveDataUploader(object sender, System.Timers.ElapsedEventArgs e, CommandRequest request )
        {
            // Built outside the try block, so only serializing and sending are covered by the
            // logging catch.
            ALinkLiveData data = GetUploadLivedata();

            try
            {
                // The message is serialized with protobuf before sending.
                var obj = CommonMethod.ProtobufSerialize(data);
                // Data is sent only while the requesting client still exists and is open;
                // otherwise the tick is skipped silently.
                if (request.Request.Client != null)
                {
                    if (request.Request.Client.IsOpen)
                        request.Request.Send(obj);
                }
            }
            catch(Exception ex)
            {
                // Errors are logged and swallowed, so one failed send does not stop later ticks.
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// 获取用户上送数据
        /// </summary>
        /// <returns></returns>
        private static ProtoData.ALinkLiveData GetUploadLivedata()
        {
            // Two snapshots are combined: the NNG live data for most controller fields and the
            // general live data for module, electrical and extension fields.
            var datas = ControllerAPI.GetNngLiveData();
            var liveData = ControllerAPI.GetLiveData();
            ALinkLiveData data = new ALinkLiveData();
            data.ControlState = datas.ControlStatus;//控制状态
            // CPS is read from bit 7 of the status byte, so 0x81 & 0x80 gives 0x80, which maps to
            // 1 and then true, while 0x7F gives false.
            data.CPS = ((datas.ExtendInterfaceStatus & 0x80) == 0x00 ? 0 : 1) == 0x01;//CPS是否在运行
            // The step text is parsed with double.Parse, so text that is not a number throws here.
            data.Step = double.Parse(datas.ManualStepInfo.ValueStep.ValueStepText);//自动微调步长
            data.DoorState = datas.FrontDoorInfo.IsOpen;//门窗状态 门打开
            data.Decimal = datas.Decimals; //设置值小数位数——同测量数据，在小界面上跳接
            data.UnitName = datas.UnitName;//压力单位名称
            data.UnitId = datas.UnitID;//压力单位Id
            data.SetPoint = datas.TargetValue;//设置值
            data.IsExtModuleOnline = liveData.IsExternalModuleOnline;//PC外接模块是否连接
            data.ControlMode = datas.ControllerMode;
            data.IsAutoRange = datas.RangeSelectionMode == RangeSelectionMode.Auto;//是否自动快慢档
            data.IsRunCPS = liveData.ExtendInterfaceStatus.VentMode == ExtendInterfaceOutputMode.CPS;//控制过程中VESTA模块运行状态--CPS运行？charge运行？
            data.SystemStatus = datas.SystemStatus;//系统状态
            // RawValueText is first picked between the IPM high and low filtered texts and then
            // overwritten by the switch below whenever the module type matches one of its cases.
            data.CurrentModuleInfo = new ProtoData.ControlModuleInfo()
            {
                ModuleType = datas.ControllerPMType,//当前模块 control,
                Range = datas.RangeText,//量程,
                Value = datas.Value,//压力读数,
                Stable = datas.IsStabled,//稳定状态
                PressureType = datas.PType,//当前模块压力类型
                IsFilterEnable = datas.FilterEnable,//滤波设置状态
                IsTareEnable = datas.TareEnable,//调零状态
                IsHeightCorrection = datas.HeightCorrectionEnable,//高度修正设置状态
                TareValue = datas.TareValue,//调零值（不带单位）
                RawValueText = datas.ControllerPMType ==
                 BoardPMType.IPM_High ? datas.RealTimeInfo.IPMH_FilterPValueText : datas.RealTimeInfo.IPML_FilterPValueText,//10海帕未调零压力值（不带单位）
                SlewRateLimitEnable = datas.SlewRateLimitEnable,//斜率设置开关,
                VentSlewRateLimitEnable = datas.VentSlewRateLimitEnable,//VENT斜率设置开关
                SetPointLimitsEnable = liveData.SetPointLimitsEnable//限位功能配置
            };
            data.Measure = new ProtoData.MeasureChannel();
            // The measure channel stays empty unless electrical data is online and has at least
            // one entry; only the first entry is used.
            if (liveData.ElectricalIsOnline && liveData.ElectricalInfo.Count > 0)
            {
                data.Measure.Value = liveData.ElectricalInfo[0].Value;
                data.Measure.Decimals = liveData.ElectricalInfo[0].ExectricalDecimals;
                // The category is converted by its enum name, so this relies on the two enums
                // sharing member names; a name missing from MeasureType makes Enum.Parse throw.
                data.Measure.Type = (ProtoData.MeasureType)Enum.Parse(typeof(ProtoData.MeasureType), liveData.ElectricalInfo[0].CurrentCategory.ToString());
            }

            // PCW takes the external module's filtered text; any other module type keeps the value
            // set in the initializer.
            switch (datas.ControllerPMType)
            {
                case BoardPMType.IPM_High:
                    data.CurrentModuleInfo.RawValueText = datas.RealTimeInfo.IPMH_FilterPValueText;
                    break;
                case BoardPMType.IPM_Low:
                    data.CurrentModuleInfo.RawValueText = datas.RealTimeInfo.IPML_FilterPValueText;
                    break;
                case BoardPMType.PCW:
                    // This case is the only way the external module's raw text is reported.
                    data.CurrentModuleInfo.RawValueText = datas.RealTimeInfo.ExtPM_FilterPValueText;
                    break;
            }

            //报警检测
            if (datas.LiveDiagnosisAlarm)
                data.CurrentModuleInfo.MesaureState = MesaureState.DiagnosisAlarm;
            else if (datas.IsOverRange)
                data.CurrentModuleInfo.MesaureState = MesaureState.OverRange;
            else
                data.CurrentModuleInfo.MesaureState = MesaureState.Normal;

            // Statistics entries come first, followed by the real-time entries, each keeping its
            // own source order.
            if (liveData != null)
            {
                data.ExtendInfos = new List<ExtendInfo>();
                foreach (var item in liveData.StatisticsInfo)
                {
                    data.ExtendInfos.Add(new ExtendStatistics()
                    {
                        ExtendType = item.Type,
                        Value = item.ValueText,
                        UnitText = item.UnitText,
                        IsSelctive = item.IsChecked
                    });
                }

                // Pressure switch entries get the switch form with open and close values, and
                // every other type is sent as a statistics entry.
                foreach (var item in liveData.RealTimeInfo)
                {
                    if (item.Type != IXVOTRA.Common.Enum.ExtendInfoType.PressureSwitch)
                    {
                        data.ExtendInfos.Add(new ExtendStatistics()
                        {
                            ExtendType = item.Type,
                            Value = item.ValueText,
                            UnitText = item.UnitText,
                            IsSelctive = item.IsChecked
                        });
                    }
                    else
                    {
                        // SwitchValue1 always carries the open value and SwitchValue2 the close
                        // value, each tagged with its matching state.
                        data.ExtendInfos.Add(new ExtendSwitch()
                        {
                            ExtendType = item.Type,
                            Current_Status = item.SwitchStatus,
                            IsSelctive = item.IsChecked,
                            SwitchValue1 = new SwitchValue()
                            {
                                Value = item.SwitchOpenValueText,
                                Status = SwitchState.Open
                            },
                            SwitchValue2 = new SwitchValue()
                            {
                                Value = item.SwitchCloseValueText,
                                Status = SwitchState.Close
                            },
                            Category = liveData.PressureSwitchCategory
                        });
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// 获取基板版本号(格式固定前缀MPC-GK）
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse GetBaseBoardVersion( CommandRequest request)
        {
            // The reply is the fixed prefix followed directly by the version text, with no
            // separator between them.
            var version = "IXVOTRA-GK" + SystemAPI.GetBaseBoardVersion();
            return new CommandResponse(version);
        }

        /// <summary>
        /// 获取基板主固件版本号
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse GetBaseBoardBiosVersion( CommandRequest request)
        {
            var version =SystemAPI.GetBaseBoardBiosVersion();
            return new CommandResponse(version);
        }


        /// <summary>
        /// 关闭数据上送
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse StopBoardLiveData( CommandRequest request)
        {
            // These only forward the controller's own live data switch and have no link to the
            // timer upload above.
            return ControllerAPI.StopBoardLiveData() ? CommandResponse.Success : new CommandResponse(ExecutionError.ExecutionINOperation);
        }

        /// <summary>
        /// 打开数据上送
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse StartBoardLiveData( CommandRequest request)
        {
            return ControllerAPI.StartBoardLiveData() ? CommandResponse.Success : new CommandResponse(ExecutionError.ExecutionINOperation);
        }

        /// <summary>
        /// 设置PC阀控
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse SetControllerValveInfo(CommandRequest request)
        {
            var para = request.ParameterInfo.Params;
            // Exactly seven parameters are required; any other count gives ExecutionOutOfRange.
            if (para.Length == 7)
            {
                try
                {
                    // The switching valve is parsed as a byte, so a value such as 300 or -1
                    // throws; the catch below turns that into ExecutionINOperation.
                    byte SwitchingValve = byte.Parse(para[0]);
                    float ControllerValveVinL = float.Parse(para[1]);
                    float ControllerValveVoutL = float.Parse(para[2]);
                    float ControllerValveVinH = float.Parse(para[3]);
                    float ControllerValveVoutH = float.Parse(para[4]);
                    float ControllerPumpSpeed = float.Parse(para[5]);
                    float ControllerManualAdjustSlewRate = float.Parse(para[6]);

                    // Input order is VinL, VoutL, VinH, VoutH, pump speed and slew rate, unlike
                    // GetControllerValveInfo, which replies VinL, VinH, VoutL, VoutH.
                    return ControllerAPI.SetControllerLiquidValveStatus(SwitchingValve, ControllerValveVinL, ControllerValveVoutL, ControllerValveVinH, ControllerValveVoutH, ControllerPumpSpeed, ControllerManualAdjustSlewRate) ? CommandResponse.Success : new CommandResponse(ExecutionError.ExecutionINOperation);
                }
                catch (Exception)
                {
                    // Parse failures and any exception from the controller call both reply
                    // ExecutionINOperation.
                    return new CommandResponse(ExecutionError.ExecutionINOperation);
                }
            }
            else
                return new CommandResponse(CommandError.ExecutionOutOfRange);
        }

        /// <summary>
        /// 获取PC阀控
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse GetControllerValveInfo(CommandRequest request)
        {
            // A null result means the valve status could not be read.
            var data = ControllerAPI.GetControllerLiquidValveStatus();

            //PML压力值,PMH压力值,切换阀,VinL,VinH,VoutL,VoutH,Pump,Pump速度, 活塞，活塞速度
            if (data != null)
            {
                string dataValue = string.Empty;
                // The reply has eleven comma-separated fields in the order listed in the comment
                // above.
                dataValue = $"{data.ControllerPressurePML},{data.ControllerPressurePMH},{data.SwitchingValve}" +
                    $",{data.ControllerValveVinL},{data.ControllerValveVinH},{data.ControllerValveVoutL},{data.ControllerValveVoutH}" +
                    $",{data.ControllerPumpSourceOutput},{data.ControllerPumpSpeed},{data.ControllerPistonOutput},{data.ControllerPistonSpeed}";

                return new CommandResponse(dataValue);
            }
            else
                return new CommandResponse(ExecutionError.ExecutionINOperation);
        }

        /// <summary>
        /// 获取辅助功能开关
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse GetOperationInfo(CommandRequest request)
        {
            var data = ControllerAPI.GetNngLiveData();

            // The stored list holds item names; they are turned into enum numbers for the reply.
            List<string> extendIndex = data.AuxiliaryInfo;

            List<int> indexs = new List<int>();
            foreach (string index in extendIndex)
            {
                IXVOTRA.Common.Enum.ExtendInfoType outIndex;
                // Entries that do not parse or are not defined are dropped silently rather than
                // failing the reply.
                if (Enum.TryParse<IXVOTRA.Common.Enum.ExtendInfoType>(index, out outIndex) && Enum.IsDefined<IXVOTRA.Common.Enum.ExtendInfoType>(outIndex))
                {
                    indexs.Add((int)outIndex);
                }
            }
            string sendValue = string.Empty;
            // An empty result is reported as "0", so "0" stands for no auxiliary items.
            if (indexs.Count > 0)
            {
                sendValue = string.Join(",", indexs);
            }
            else
                sendValue = "0";
            return new CommandResponse(sendValue);
        }

        /// <summary>
        /// 设置辅助功能开关
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse SetOperationInfo(CommandRequest request)
        {
            // Between one and four items are accepted.
            if (request.ParameterInfo.Params.Length < 1 || request.ParameterInfo.Params.Length > 4)
            {
                return new CommandResponse(ExecutionError.DataOutOfRange);
            }

            // A leading "0" clears every item, and any parameters after it are ignored.
            if (request.ParameterInfo.Params.Length > 0 && request.ParameterInfo.Params[0] == "0")
            {
                return ControllerAPI.SetOperationInfo(new List<string>()) ? CommandResponse.Success : new CommandResponse(ExecutionError.ExecutionINOperation);
            }
            List<string> sendvalue = new List<string>();
            // Items may be given by name or number but are stored as names, so "3" and its member
            // name store the same entry.
            foreach (string param in request.ParameterInfo.Params)
            {
                IXVOTRA.Common.Enum.ExtendInfoType outValue;
                if (Enum.TryParse<IXVOTRA.Common.Enum.ExtendInfoType>(param, out outValue) && Enum.IsDefined<IXVOTRA.Common.Enum.ExtendInfoType>(outValue))
                {
                    sendvalue.Add(outValue.ToString());
                }
                else
                    return new CommandResponse(ExecutionError.DataOutOfRange);
            }
            return ControllerAPI.SetOperationInfo(sendvalue) ? CommandResponse.Success : new CommandResponse(ExecutionError.ExecutionINOperation);
        }

        /// <summary>
        /// 启动AutoTune
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse StartAutoTune(CommandRequest request)
        {
            // The only parameter is an authorization string; a wrong count gives
            // ExecutionINOperation rather than a parameter error.
            if (request.ParameterInfo.Params.Length != 1)
            {
                return new CommandResponse(ExecutionError.ExecutionINOperation);
            }

            string auth = request.ParameterInfo.Params[0];

            NngCalibrationRole role;

            // After trimming, the string is compared with two fixed values, one selecting the
            // Admin role and the other the User role; anything else is refused before the service
            // is called.
            if (auth.Trim() == "123456")
            {
                role = NngCalibrationRole.Admin;
            }
            else if (auth.Trim() == "3721")
            {
                role = NngCalibrationRole.User;
            }
            else
            {
                return new CommandResponse(ExecutionError.ExecutionINOperation);
            }

            // The role chosen above is passed on, and the service decides whether that role may
            // start the tuning.
            return ServiceAPI.StartAutoTune(role) ? CommandResponse.Success : new CommandResponse(ExecutionError.ExecutionINOperation);
        }

        /// <summary>
        /// StopAutoTune	停止AutoTune
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse StopAutoTune(CommandRequest request)
        {
            // Uses the same authorization check as StartAutoTune.
            if (request.ParameterInfo.Params.Length != 1)
            {
                return new CommandResponse(ExecutionError.ExecutionINOperation);
            }

            string auth = request.ParameterInfo.Params[0];

            NngCalibrationRole role;

            if (auth.Trim() == "123456")
            {
                role = NngCalibrationRole.Admin;
            }
            else if (auth.Trim() == "3721")
            {
                role = NngCalibrationRole.User;
            }
            else
            {
                return new CommandResponse(ExecutionError.ExecutionINOperation);
            }

            // The result of the service call decides between Success and ExecutionINOperation.
            return ServiceAPI.StopAutoTune(role) ? CommandResponse.Success : new CommandResponse(ExecutionError.ExecutionINOperation);
        }

        /// <summary>
        /// 获取AutoTune状态
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse GetAutoTuneState(CommandRequest request)
        {
            // Reads the general live data rather than the NNG snapshot the other getters use.
            var data = IXVOTRA.NngClient.API.ControllerAPI.GetLiveData();
            string sendValue = string.Empty;
            if (data == null)
            {
                return new CommandResponse(ExecutionError.ExecutionINOperation);
            }

            // An unknown unit ID, or one that maps to Unit.Empty, gives ExecutionINOperation.
            var unit = Units.GetUnitById(data.UnitID);
            if (unit == null || unit == Unit.Empty)
            {
                return new CommandResponse(ExecutionError.ExecutionINOperation);
            }
            PressureUnit pressureUnit = unit as PressureUnit;
            // An absolute reading in a gauge-type unit gets ".a" added to the unit's name; every
            // other case uses the name unchanged.
            string unitString = data.PType == PressureType.Absolute && pressureUnit != null && pressureUnit.PUnitType == PressureUnitType.Gauge ? $"{pressureUnit.CommunicationName}.a" : pressureUnit.CommunicationName;
            // Progress is reported only while the controller is in AutoTuning; otherwise the
            // second field is 0, as in "value unit,0".
            if (data.ControlStatus == ControllerRunningStatus.AutoTuning)
            {
                sendValue = $"{data.ValueText} {unitString},{data.ControlExecutinngProgress}";
            }
            else
            {
                sendValue = $"{data.ValueText} {unitString},0";
            }
            return new CommandResponse(sendValue);
        }

        /// <summary>
        /// 设置下次 AutoTune到期时间
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse SetAutoTuningTime(CommandRequest request)
        {
            // The four parameters are the authorization string, year, month and day.
            if (request.ParameterInfo.Params.Length != 4)
            {
                return new CommandResponse(ExecutionError.ExecutionINOperation);
            }

            // Uses the same authorization check as StartAutoTune.
            string auth = request.ParameterInfo.Params[0];

            NngCalibrationRole role;

            if (auth.Trim() == "123456")
            {
                role = NngCalibrationRole.Admin;
            }
            else if (auth.Trim() == "3721")
            {
                role = NngCalibrationRole.User;
            }
            else
            {
                return new CommandResponse(ExecutionError.ExecutionINOperation);
            }

            bool isSucc = true;

            DateTime time;
            // The three date fields are joined with hyphens as year-month-day and parsed with
            // DateTime.TryParse, which follows the current culture.
            if (DateTime.TryParse($"{request.ParameterInfo.Params[1]}-{request.ParameterInfo.Params[2]}-{request.ParameterInfo.Params[3]}", out time))
            {
                // The service is called only when the date parses.
                ServiceAPI.SetAutoTuningTime(role, time);
            }

            return isSucc ? CommandResponse.Success : new CommandResponse(ExecutionError.ExecutionINOperation);
        }

        /// <summary>
        /// 获取下次AutoTune到期时间
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse GetAutoTuningTime(CommandRequest request)
        {
            // Takes only the authorization string.
            if (request.ParameterInfo.Params.Length != 1)
            {
                return new CommandResponse(ExecutionError.ExecutionINOperation);
            }

            string auth = request.ParameterInfo.Params[0];

            NngCalibrationRole role;

            if (auth.Trim() == "123456")
            {
                role = NngCalibrationRole.Admin;
            }
            else if (auth.Trim() == "3721")
            {
                role = NngCalibrationRole.User;
            }
            else
            {
                return new CommandResponse(ExecutionError.ExecutionINOperation);
            }


            var time = ServiceAPI.GetAutoTuningTime(role);

            string sendValue = string.Empty;

            if (time == null)
            {
                // With no date set, the reply still has three fields, all empty.
                sendValue = $",,";
            }
            else
            {
                // The year, month and day are written without zero padding.
                sendValue = $"{time.Value.Year},{time.Value.Month},{time.Value.Day}";
            }
            return new CommandResponse(sendValue);
        }

        /// <summary>
        /// 获取慢速终端压力的调整斜率阈值
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse GetSlewRateLimitThreshold(CommandRequest request)
        {
            // A null threshold means it could not be read.
            var data = SettingThresholdAPI.GetSlewRateLimitThreshold();
            if (data != null)
            {
                // The as cast gives null for a unit that is not a pressure unit, and the check
                // below rejects that case too.
                PressureUnit unit = Units.GetUnitById(data.PressureUnitId) as PressureUnit;
                if (unit == null || unit == Unit.Empty)
                {
                    return new CommandResponse(ExecutionError.ExecutionINOperation);
                }
                // The reply is "lower,upper, unit", with a space after the second comma.
                string sendValue = $"{data.SlewRateLower},{data.SlewRateUpper}, {unit.CommunicationName}";
                return new CommandResponse(sendValue);
            }
            return new CommandResponse(ExecutionError.ExecutionINOperation);
        }
        /// <summary>
        /// 设置慢速终端压力的调整斜率阈值(压力值以mbar为单位。)
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static CommandResponse SetSlewRateLimitThreshold(CommandRequest request)
        {
            //interger;interger (int error if error)  根据协议以mbar为单位
            if (request.ParameterInfo.Params.Length >= 2 && 
                double.TryParse(request.ParameterInfo.Params[0], out double slewRateLower) && 
                double.TryParse(request.ParameterInfo.Params[1], out double slewRateUpper))
            {
                // Only the first two parameters are used, and they are parsed with the current
                // culture; their order and range are not checked here but left to
                // SettingThresholdAPI.
                return SettingThresholdAPI.SetSlewRateLimitThreshold(slewRateLower, slewRateUpper)? CommandResponse.Success : new CommandResponse(ExecutionError.ExecutionINOperation);
            }
            else
            {
                // Fewer than two parameters, or either one failing to parse, gives DataOutOfRange.
                return new CommandResponse(ExecutionError.DataOutOfRange);
            }
        }
    }
}
