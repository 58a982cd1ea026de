/*
 * Wraps the controller's request/reply protocol and its live data stream behind static methods.
 * Nearly every public method packs its arguments into a small message model and sends it with
 * ReqClient.SendAndReceive under a MethodName key, using JSON serialization. The reply becomes a
 * bool through ReqClient.AnalyzeBooleanMsg or a typed model through GetNngModel. For live data,
 * SetLiveDataReceived wakes one background thread, which converts the raw NngLiveData held in
 * NngControllerData into a LiveData object, stores it for GetLiveData and raises LiveDataReceived.
 * After a successful reply, run-state commands also write the new running status into
 * ControllerSubClient's cache, and several diagnostic entry and exit pairs share one running-mode
 * request.
 */
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Obdalio.DotNetEx;
using Obdalio.Message.NNG.Serialization;
using System.Threading;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngClient.NngData;
using IXVOTRA.NngComm.BusinessModel.APP;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngComm.BusinessModel.Module;
using Obdalio.Core;

namespace IXVOTRA.NngClient.API
{
    /// <summary>
    /// Static facade with no instance state. The only state it owns is the receiver thread and its
    /// wake-up event; the snapshots themselves live in NngControllerData. Each request method waits
    /// for SendAndReceive to return a message before it interprets it, so a call takes at least one
    /// full round trip with the controller.
    /// </summary>
    public static class ControllerAPI
    {
        #region Method

        /// <summary>
        /// 获取控制器配置信息
        /// </summary>
        /// <returns></returns>
        public static NngControlSetupInfo GetControlSetupInfo()
        {
            // Query with no payload: only the method key and the serialization type travel.
            // GetVentBeforeZero sends this same request to read the configured vent pressure, so a
            // change to the reply model affects both methods.
            var commMsg = ReqClient.SendAndReceive(MethodName.GetControlSetupInfo, SerializeType.JsonSerialize);
            return commMsg.GetNngModel<NngControlSetupInfo>();
        }

        /// <summary>
        /// 还原控制器配置信息
        /// </summary>
        /// <returns></returns>
        public static bool RestoreControlSetupInfo()
        {
            // Restores the controller setup on the far side. Nothing is cached here, so an
            // NngControlSetupInfo fetched earlier through GetControlSetupInfo keeps its old values
            // until it is fetched again after a true result.
            var commMsg = ReqClient.SendAndReceive(MethodName.RestoreControlSetupInfo, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 设置压力带选择模式
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public static bool SetRangeSelectionMode(RangeSelectionMode mode)
        {
            // The enum travels as its name string through ToString, so a member named Auto would
            // be sent as "Auto". The receiver has to parse the same names, which means renaming an
            // enum member changes what goes on the wire. A numeric value with no defined member is
            // sent as its digits instead.
            var sendMsg = new NngStringModel(mode.ToString());
            var commMsg = ReqClient.SendAndReceive(MethodName.SetRangeSelectionMode, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 设置控制压力量程选择模式
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public static bool SetControllerMode(ControlWorkingPattern mode)
        {
            // Uses the same name-string encoding as SetRangeSelectionMode. The payload is
            // identical to SetControllerMode_NotSave's, and the MethodName key is the only
            // difference between the two methods.
            var sendMsg = new NngStringModel(mode.ToString());
            var commMsg = ReqClient.SendAndReceive(MethodName.SetControllerMode, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 设置控制压力量程选择模式, 不保存控制数据
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public static bool SetControllerMode_NotSave(ControlWorkingPattern mode)
        {
            // Payload built exactly as in SetControllerMode, with only the request key changed.
            // Any change to how the mode is encoded has to be made in both methods, or the two
            // paths will send different formats.
            var sendMsg = new NngStringModel(mode.ToString());
            var commMsg = ReqClient.SendAndReceive(MethodName.SetControllerModeNotSave, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 设置压力测量类型
        /// </summary>
        /// <param name="pType"></param>
        /// <returns></returns>
        public static bool SetPressureType(PressureType pType)
        {
            // Unlike the mode setters, the pressure type is not turned into a name string here. It
            // is placed in its own NngSetPType model, so it travels in whatever form the JSON
            // serializer gives the PType field.
            var sendMsg = new NngSetPType();
            sendMsg.PType = pType;
            var commMsg = ReqClient.SendAndReceive(MethodName.SetPressureType, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 设置应变率
        /// </summary>
        /// <param name="slewRateType">应变率类型, 0-Max|1-Custom</param>
        /// <param name="slewRatePerTime"></param>
        /// <param name="pUnitId"></param>
        /// <param name="rateUnitId"></param>
        /// <returns></returns>
        public static bool SetSlewRate(byte slewRateType, double slewRatePerTime, int pUnitId, int rateUnitId)
        {
            // The four arguments are copied unchanged into one model. No range check happens on
            // this side, so a negative rate or an unknown type byte reaches the controller, which
            // accepts or refuses it through the boolean reply.
            var sendMsg = new NngSlewRate();
            sendMsg.SlewRateType = slewRateType;
            sendMsg.SlewRateValuePerTime = slewRatePerTime;
            sendMsg.PressureUnitId = pUnitId;
            sendMsg.RateUnitId = rateUnitId;
            var commMsg = ReqClient.SendAndReceive(MethodName.SetSlewRate, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 设置排气应变率
        /// </summary>
        /// <param name="slewRateType">应变率类型, 0-Max|1-Custom</param>
        /// <param name="slewRatePerTime"></param>
        /// <returns></returns>
        public static bool SetVentSlewRate(byte slewRateType, double slewRatePerTime, int pUnitId, int rateUnitId)
        {
            // Same NngSlewRate layout and field mapping as SetSlewRate. Only the MethodName key
            // sends it to the vent rate instead of the control rate, so the two methods must stay
            // in step if the model gains fields.
            var sendMsg = new NngSlewRate();
            sendMsg.SlewRateType = slewRateType;
            sendMsg.SlewRateValuePerTime = slewRatePerTime;
            sendMsg.PressureUnitId = pUnitId;
            sendMsg.RateUnitId = rateUnitId;
            var commMsg = ReqClient.SendAndReceive(MethodName.SetVentSlewRate, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// No documentation and no arguments: the request key alone carries the whole command.
        /// </summary>
        public static bool SetVentSlewRate_Max_NotSave()
        {
            // No rate value or unit is sent, unlike SetVentSlewRate, so the controller picks the
            // value on its side.
            var commMsg = ReqClient.SendAndReceive(MethodName.SetVentSlewRate_Max_NotSave, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 设置排气定压点
        /// </summary>
        /// <param name="value"></param>
        /// <param name="pUnitId"></param>
        /// <param name="pressureType"></param>
        /// <returns></returns>
        public static bool SetVentPressure(double value, int pUnitId, PressureType pressureType)
        {
            // Value, unit id and pressure type travel together and are read as one set. Passing a
            // number meant for one unit with a different unit id changes the set-point the
            // controller receives.
            var sendMsg = new NngVentPressure();
            sendMsg.VentPressureValue = value;
            sendMsg.UnitId = pUnitId;
            sendMsg.PType = pressureType;
            var commMsg = ReqClient.SendAndReceive(MethodName.SetVentPressure, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 设置稳定状态参数
        /// </summary>
        /// <param name="isStabilityValueInPercent">稳定值是否为百分比量</param>
        /// <param name="stabilityValueInPercent">稳定值(百分比量)</param>
        /// <param name="stabilityValue">稳定值((非百分比量)</param>
        /// <param name="stabilityUnitId">稳定值单位表示</param>
        /// <param name="stabilityTime">稳定时间(秒)</param>
        /// <returns></returns>
        public static bool SetStability(bool isStabilityValueInPercent, double stabilityValueInPercent, double stabilityValue, int stabilityUnitId, int stabilityTime)
        {
            // Convenience overload that copies the five loose arguments into an NngStability and
            // delegates, so both overloads share one send path and one way of reading the reply.
            // The percentage value and the absolute value are both always sent, and the flag
            // travels beside them.
            var stability = new NngStability();
            stability.IsStabilityValueInPercent = isStabilityValueInPercent;
            stability.StabilityValueInPercent = stabilityValueInPercent;
            stability.StabilityValue = stabilityValue;
            stability.StabilityUnitId = stabilityUnitId;
            stability.StabilityTime = stabilityTime;
            return SetStability(stability);
        }

        /// <summary>
        /// 设置稳定状态参数
        /// </summary>
        /// <param name="stability"></param>
        /// <returns></returns>
        public static bool SetStability(NngStability stability)
        {
            // The caller's model is serialized as given. Fields the caller leaves unset keep their
            // type defaults, for example a StabilityTime of 0, and are sent as such.
            var commMsg = ReqClient.SendAndReceive(MethodName.SetStability, stability, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 设置高度修正参数
        /// </summary>
        /// <param name="isMetric"></param>
        /// <param name="height"></param>
        /// <param name="density"></param>
        /// <param name="Gravity"></param>
        /// <param name="temperature"></param>
        /// <param name="temperatureId"></param>
        /// <returns></returns>
        public static bool SetHeightCorrection(bool enable, bool isMetric, double height, double density, double Gravity, double temperature, int temperatureId)
        {
            // All seven values are copied into the payload even when enable is false, so turning
            // height correction off still sends the last height, density, gravity and temperature
            // with it.
            var pms = new NngHeightCorrection();
            pms.Enabled = enable;
            pms.IsMetric = isMetric;
            pms.Height = height;
            pms.Density = density;
            pms.Gravity = Gravity;
            pms.Temperature = temperature;
            pms.TemperatureUnitId = temperatureId;
            var commMsg = ReqClient.SendAndReceive(MethodName.SetHeightCorrection, pms, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 设置皮重修正参数
        /// </summary>
        /// <param name="enable"></param>
        /// <param name="tarevalue"></param>
        /// <param name="tareUnitId"></param>
        /// <returns></returns>
        public static bool SetTare(bool enable, double tarevalue, int tareUnitId)
        {
            // Same pattern as height correction: the tare value and its unit travel with the
            // on/off flag in one request, so switching tare off still sends a value and unit.
            var pms = new NngTare();
            pms.Enabled = enable;
            pms.TareValue = tarevalue;
            pms.TareUnitId = tareUnitId;
            var commMsg = ReqClient.SendAndReceive(MethodName.SetTare, pms, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 设置零点控制策略
        /// </summary>
        /// <param name="zeroPointControlStrategy"></param>
        /// <returns></returns>
        public static bool SetZeroPointControlStrategy(ZeroPointControlStrategy zeroPointControlStrategy)
        {
            // The strategy is sent as its enum name string, under the same wire rule as the range
            // and controller mode setters.
            var sendMsg = new NngStringModel(zeroPointControlStrategy.ToString());
            var commMsg = ReqClient.SendAndReceive(MethodName.SetZeroPointControlStrategy, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 设置气源体积
        /// </summary>
        /// <param name="isFixed"></param>
        /// <param name="volume"></param>
        /// <returns></returns>
        public static bool SetVolumeOption(bool isFixed, int volume)
        {
            // The fixed/variable flag and the volume are sent together, and the volume is sent
            // whichever way the flag is set. Going by the VolumeML field, the int carries whole
            // millilitres, so fractional volumes cannot be expressed through this method.
            var sendMsg = new NngVolumeOption();
            sendMsg.VolumeTypeIsFixed = isFixed;
            sendMsg.VolumeML = volume;
            var commMsg = ReqClient.SendAndReceive(MethodName.SetVolumeOption, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 设置操作栏控制选项
        /// </summary>
        /// <param name="extendInfos"></param>
        /// <returns></returns>
        public static bool SetOperationInfo(List<string> extendInfos)
        {
            // The caller's list reference is placed in the model and serialized. An empty list is
            // sent as an empty list, so the controller receives an explicit empty selection rather
            // than nothing.
            var sendMsg = new NngSetExtendInfo();
            sendMsg.ExtendInfoIds = extendInfos;
            var commMsg = ReqClient.SendAndReceive(MethodName.SetOperationInfo, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 设置操作栏控制选项重置
        /// </summary>
        /// <returns></returns>
        public static bool SetOperationInfoReset()
        {
            // The reset needs no payload; the request key alone resets the operation bar options,
            // which is the counterpart to sending an explicit list through SetOperationInfo.
            var commMsg = ReqClient.SendAndReceive(MethodName.SetOperationInfoReset, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 获取远程/机器自带压力模组信息
        /// </summary>
        /// <returns></returns>
        public static NngIPMLIPMH GetNngIPMLIPMH()
        {
            // Typed query: the reply is deserialized into NngIPMLIPMH, which describes the
            // pressure modules according to the method summary.
            var commMsg = ReqClient.SendAndReceive(MethodName.GetNngIPMLIPMH, SerializeType.JsonSerialize);
            return commMsg.GetNngModel<NngIPMLIPMH>();
        }

        /// <summary>
        /// 获取预览结果
        /// </summary>
        /// <returns></returns>
        public static NngParametersPreview GetParametersPreview()
        {
            // Typed query following the same pattern; the preview model is returned as
            // deserialized.
            var commMsg = ReqClient.SendAndReceive(MethodName.GetParametersPreview, SerializeType.JsonSerialize);
            return commMsg.GetNngModel<NngParametersPreview>();
        }

        /// <summary>
        /// 是否大于排气点限制值
        /// </summary>
        /// <param name="ventPressure"></param>
        /// <param name="unitText"></param>
        /// <returns></returns>
        public static bool GetVentBeforeZero(out string ventPressure, out string unitText)
        {
            // Both out strings start empty, so the caller always gets non-null text, even when the
            // reply carries no vent pressure block.
            ventPressure = string.Empty;
            unitText = string.Empty;
            // Defaults to false, which is also the answer when no vent pressure is configured.
            var isGreaterThanVentBefore = false;
            // Reuses the full setup query instead of a dedicated request, so each call costs one
            // complete setup round trip.
            var commMsg = ReqClient.SendAndReceive(MethodName.GetControlSetupInfo, SerializeType.JsonSerialize);
            var controlSetupInfo = commMsg.GetNngModel<NngControlSetupInfo>();
            // Without a vent pressure block, the method returns false and both strings stay empty.
            if (controlSetupInfo.VentPressure != null)
            {
                ventPressure = controlSetupInfo.VentPressure.VentPressureValueText;
                unitText = controlSetupInfo.VentPressure.UnitText;
                // Strict comparison of the live filtered value with the configured vent value. For
                // example, filtered 105.2 against vent 100 gives true, while 100 against 100 gives
                // false. No unit conversion happens here. If no raw snapshot has arrived yet,
                // NngLiveData is null and reading FiltedValue throws.
                if (NngControllerData.NngLiveData.FiltedValue > controlSetupInfo.VentPressure.VentPressureValue)
                    isGreaterThanVentBefore = true;
            }
            return isGreaterThanVentBefore;
        }

        public static bool GetEnableSetPType()
        {
            // Boolean query: AnalyzeBooleanMsg turns the reply into the flag named by the request
            // key. No payload is sent.
            var commMsg = ReqClient.SendAndReceive(MethodName.GetEnableSetPType, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        #region V2.0.1

        /// <summary>
        /// 设置开阀转测量
        /// </summary>
        /// <param name="enable"></param>
        /// <param name="dwellSeconds"></param>
        /// <returns></returns>
        public static bool SetVentConvertMeasure(bool enable, int dwellSeconds)
        {
            // The enable flag and the dwell time in seconds are sent together, so a dwell value is
            // sent even when enable is false.
            var model = new NngVentConvertMeasure();
            model.Enable = enable;
            model.DwellSeconds = dwellSeconds;
            var commMsg = ReqClient.SendAndReceive(MethodName.SetVentConvertMeasure, model, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 设置固定ATM值
        /// </summary>
        /// <param name="fixedATMPV"></param>
        /// <returns></returns>
        public static bool SetFixedATMPV(double fixedATMPV)
        {
            // The value is sent as a bare double with no unit id. The caller therefore has to
            // supply it already in the unit the controller expects for this field.
            var model = new NngFixedATMPVInfo();
            model.FixedATMPV = fixedATMPV;
            var commMsg = ReqClient.SendAndReceive(MethodName.SetFixedATMPV, model, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 设置静音操作
        /// </summary>
        /// <param name="enable"></param>
        /// <returns></returns>
        public static bool SetMuteControl(bool enable)
        {
            // The mute switch is wrapped in the generic boolean model, the same model the valve
            // and zero switches use.
            var model = new NngBooleanModel(enable);
            var commMsg = ReqClient.SendAndReceive(MethodName.SetMuteControl, model, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 设置目标值控制策略
        /// </summary>
        /// <param name="strategy"></param>
        /// <returns></returns>
        public static bool SetSetPointStrategy(SetPointStrategy strategy)
        {
            // The strategy travels as its enum name. SetTarget later reads CurrentSetPointStrategy
            // from live data to decide whether to refresh the subscription cache, so this setting
            // changes that method's behaviour once live data reflects it.
            var model = new NngStringModel(strategy.ToString());
            var commMsg = ReqClient.SendAndReceive(MethodName.SetSetPointStrategy, model, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        #endregion V2.0.1

        #endregion Method

        #region LiveData

        #region Property

        /// <summary>
        /// 实时数据变化事件
        /// </summary>
        public static event Action<LiveData> LiveDataReceived;

        /// <summary>
        /// 是否控制器板卡是液态
        /// </summary>
        public static bool IsLiquidControl
        {
            // Reads the raw snapshot rather than the converted one, so it reflects the newest data
            // even before the receiver thread has converted it.
            get
            {
                // If no raw snapshot has been stored yet, NngLiveData is null and this member
                // access throws NullReferenceException.
                return NngControllerData.NngLiveData.BoardType == ControllerBoardType.Liquid;
            }
        }

        #endregion Property

        #region Method

        /// <summary>
        /// 获取实时数据
        /// </summary>
        /// <returns></returns>
        public static LiveData GetLiveData()
        {
            // Returns the last converted snapshot stored by the receiver thread. The same object
            // is handed to LiveDataReceived handlers, so callers and handlers share one instance,
            // and each new pass stores a new object instead of changing it.
            return NngControllerData.LiveData;
        }

        /// <summary>
        /// 获取实时数据
        /// </summary>
        /// <returns></returns>
        public static NngLiveData GetNngLiveData()
        {
            // Raw snapshot as received, before conversion. It can be newer than GetLiveData's
            // result while a conversion is pending or after a conversion failed.
            return NngControllerData.NngLiveData;
        }

        #endregion Method

        #region Internal

        /// <summary>
        /// Holds the single receiver thread. It stays null until the first SetLiveDataReceived call
        /// and is not reset anywhere in this class, so the loop is started through this field only
        /// once.
        /// </summary>
        static Thread _LiveDataThread = null;

        /// <summary>
        /// 设置实时数据接收器
        /// </summary>
        internal static void SetLiveDataReceived()
        {
            // Lazy start: the first call creates and starts the thread, and later calls skip this
            // block and only signal the event.
            if (_LiveDataThread == null)
            {
                // The loop never exits. It sleeps on the auto-reset event and wakes once per
                // signal. An AutoResetEvent keeps at most one pending signal, so several calls
                // that arrive during one conversion collapse into one extra pass, and that pass
                // reads whatever snapshot is current by then.
                _LiveDataThread = new Thread(() =>
                {
                    while (true)
                    {
                        // Blocks here between snapshots. The event is created non-signalled, so
                        // the first pass runs only after the Set at the end of
                        // SetLiveDataReceived.
                        _LiveDataAutoResetEvent?.WaitOne();

                        // A null raw snapshot is skipped without touching the stored LiveData or
                        // raising the event.
                        if (NngControllerData.NngLiveData != null)
                        {
                            LiveData liveData;
                            try
                            {
                                // Any exception from the converters drops this snapshot. The
                                // previous LiveData stays stored and no event fires.
                                // LiveDataConvert reads nested blocks such as RealTimeInfo and
                                // FrontDoorInfo directly, so a snapshot missing one of them ends
                                // up here.
                                liveData = LiveDataConvert(NngControllerData.NngLiveData);
                            }
                            catch
                            {
                                continue;
                            }
                            // Stored before the handlers run, so a handler that calls GetLiveData
                            // sees the same object it was passed.
                            NngControllerData.LiveData = liveData;
                            try
                            {
                                // Handlers run on this background thread, so UI code has to
                                // marshal to its own thread. Invoke calls the multicast delegate's
                                // handlers in subscription order in one call, so an exception in
                                // one handler is swallowed and also skips the handlers after it
                                // for this snapshot.
                                if (LiveDataReceived != null)
                                {
                                    LiveDataReceived.Invoke(liveData);
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                });
                // Marked as a background thread, so it does not keep the process alive at shutdown
                // even though its loop never ends.
                _LiveDataThread.IsBackground = true;
                _LiveDataThread.Start();
            }

            // Signals after the thread exists, so the first call both starts the loop and releases
            // its first pass. Each later call releases at most one further pass.
            _LiveDataAutoResetEvent.Set();
        }

        /// <summary>
        /// 实时数据转换
        /// </summary>
        /// <param name="nngLiveData"></param>
        /// <returns></returns>
        static LiveData LiveDataConvert(NngLiveData nngLiveData)
        {
            // A null input gives null rather than an empty LiveData.
            if (nngLiveData == null)
            {
                return null;
            }
            else
            {
                // Builds a fresh LiveData on every pass, so a handler holding an earlier instance
                // keeps its old values after later passes.
                var liveData = new LiveData();
                liveData.LRV = nngLiveData.LRV;
                liveData.URV = nngLiveData.URV;
                liveData.SystemStatus = nngLiveData.SystemStatus;
                liveData.BoardType = nngLiveData.BoardType;
                liveData.ControlBoardCategory = nngLiveData.ControlBoardCategory;
                liveData.Medium = nngLiveData.Medium;
                liveData.IsPumpAssemblySupport = nngLiveData.IsPumpAssemblySupport;
                liveData.HasElecPressureRugulator = nngLiveData.HasElecPressureRugulator;
                liveData.SupplySourceUpperLimit = nngLiveData.SupplySourceUpperLimit;
                liveData.SupplySourceTestUpperLimit = nngLiveData.SupplySourceTestUpperLimit;
                liveData.AccumulatoInflationEnable = nngLiveData.Medium == PressureMedium.Liquid;  // 是液态表示可充气

                // 量程信息
                liveData.RangeId = nngLiveData.RangeId;
                liveData.RangeLogicalId = nngLiveData.RangeLogicalId;
                liveData.RangeText = nngLiveData.RangeText;

                liveData.TargetValue = nngLiveData.TargetValue;

                liveData.RangeSelectionMode = nngLiveData.RangeSelectionMode;
                liveData.ControllerPMType = nngLiveData.ControllerPMType;
                liveData.ControllerMode = nngLiveData.ControllerMode;

                liveData.PType = nngLiveData.PType;
                liveData.SetPointLimitsEnable = nngLiveData.SetPointLimitsEnable;
                // Derived flag: any PType other than Absolute enables zeroing, and Absolute
                // disables it.
                liveData.ZeroEnable = nngLiveData.PType != PressureType.Absolute;
                liveData.MuteControlEnable = nngLiveData.MuteControlEnable;
                liveData.VolumeTypeIsFixed = nngLiveData.VolumeTypeIsFixed;

                // 控制开关状态
                liveData.AutoZeroEnable = nngLiveData.AutoZeroEnable;
                liveData.HeightCorrectionEnable = nngLiveData.HeightCorrectionEnable;
                liveData.TareEnable = nngLiveData.TareEnable;
                liveData.FilterEnable = nngLiveData.FilterEnable;
                liveData.SlewRateLimitEnable = nngLiveData.SlewRateLimitEnable;
                liveData.VentSlewRateLimitEnable = nngLiveData.VentSlewRateLimitEnable;

                // 压力参数
                liveData.TargetValueText = nngLiveData.TargetValueText;
                liveData.UnitID = nngLiveData.UnitID;
                liveData.UnitText = nngLiveData.UnitText;
                liveData.UnitName = nngLiveData.UnitName;
                // Negative unit ids mark custom units: UnitID -3 gives true, while 0 or 5 give
                // false.
                liveData.IsCustomUnit = nngLiveData.UnitID < 0;
                liveData.Value = nngLiveData.Value;
                liveData.ValueText = nngLiveData.ValueText;
                liveData.Digits = nngLiveData.Digits;
                liveData.Decimals = nngLiveData.Decimals;

                // 高度修正
                liveData.HeightCorrectionValue = nngLiveData.HeightCorrectionValue;
                // The height correction unit label comes from UnitName, while the main value's
                // label above comes from UnitText.
                liveData.HeightCorrectionUnitText = nngLiveData.UnitName;

                liveData.IsStabled = nngLiveData.IsStabled;
                liveData.IsOverRange = nngLiveData.IsOverRange;

                liveData.ControlStatus = nngLiveData.ControlStatus;
                liveData.ControlExecutinngProgress = nngLiveData.ControlExecutinngProgress;
                // PMStatus is a bit mask: 0x01 is IPMH, 0x02 is IPML, 0x04 is ATM and 0x08 is the
                // external module. For example, PMStatus 0x05 marks IPMH and ATM online and IPML
                // and the external module offline. RealTimeInfoConvert tests the same 0x04 and
                // 0x08 bits to decide which extra readings to list.
                liveData.IPMHIsOnline = (nngLiveData.PMStatus & 0x01) == 0x01;
                liveData.IPMLIsOnline = (nngLiveData.PMStatus & 0x02) == 0x02;
                liveData.IsExternalModuleOnline = (nngLiveData.PMStatus & 0x08) == 0x08;
                liveData.ATMIsOnline = (nngLiveData.PMStatus & 0x04) == 0x04;
                liveData.ATMType = nngLiveData.ATMType;
                liveData.AutoZeroExecutedCount = nngLiveData.AutoZeroExecutedCount;
                liveData.ATM_kPa_Abs = nngLiveData.Atm_kPa_Abs;
                liveData.ManualStepInfo = nngLiveData.ManualStepInfo;

                liveData.LiveDiagnosisAlarm = nngLiveData.LiveDiagnosisAlarm;

                // 实时压力值集合
                liveData.IPMH_PValue = nngLiveData.RealTimeInfo.IPMH_PValue;
                liveData.IPMH_PValueText = nngLiveData.RealTimeInfo.IPMH_PValueText;
                liveData.IPMH_UnitText = nngLiveData.RealTimeInfo.IPMH_UnitText;
                liveData.IPMH_Digits = nngLiveData.RealTimeInfo.IPMH_Digits;
                liveData.IPMH_Decimals = nngLiveData.RealTimeInfo.IPMH_Decimals;
                liveData.IPMH_UnitId = nngLiveData.RealTimeInfo.IPMH_UnitId;

                liveData.IPML_PValue = nngLiveData.RealTimeInfo.IPML_PValue;
                liveData.IPML_PValueText = nngLiveData.RealTimeInfo.IPML_PValueText;
                liveData.IPML_UnitText = nngLiveData.RealTimeInfo.IPML_UnitText;
                liveData.IPML_Digits = nngLiveData.RealTimeInfo.IPML_Digits;
                liveData.IPML_Decimals = nngLiveData.RealTimeInfo.IPML_Decimals;
                liveData.IPML_UnitId = nngLiveData.RealTimeInfo.IPML_UnitId;

                // The barometer fields of RealTimeInfo feed the ATMPM properties. Only value, text
                // and unit text are copied; unlike IPMH, IPML and the external module, no digits,
                // decimals or unit id are carried for it.
                liveData.ATMPM_PValue = nngLiveData.RealTimeInfo.Baro_PValue;
                liveData.ATMPM_PValueText = nngLiveData.RealTimeInfo.Baro_PValueText;
                liveData.ATMPM_UnitText = nngLiveData.RealTimeInfo.Baro_UnitText;

                liveData.ExtPM_PValue = nngLiveData.RealTimeInfo.ExtPM_PValue;
                liveData.ExtPM_PValueText = nngLiveData.RealTimeInfo.ExtPM_PValueText;
                liveData.ExtPM_UnitText = nngLiveData.RealTimeInfo.ExtPM_UnitText;
                liveData.ExtPM_Digits = nngLiveData.RealTimeInfo.ExtPM_Digits;
                liveData.ExtPM_Decimals = nngLiveData.RealTimeInfo.ExtPM_Decimals;
                liveData.ExtPM_UnitId = nngLiveData.RealTimeInfo.ExtPM_UnitId;

                liveData.InnerPVText = nngLiveData.InnerPVText;
                liveData.OuterPVText = nngLiveData.OuterPVText;
                liveData.NormalDisplay = nngLiveData.NormalDisplay;
                // 扩展接口状态
                liveData.ExtendInterfaceStatus = ExtendInterfaceStatusConvert(nngLiveData.ExtendInterfaceStatus, nngLiveData.ExtendInterfaceDOMode);
                // 液态板卡状态
                liveData.LiquidCircuitInfo = ConvertLiquidCircuitInfo(nngLiveData);
                // 气态板卡状态
                liveData.GasControlInfo = ConvertNngGasControlInfo(nngLiveData);
                // 板卡实时数据
                liveData.BoardLiveData = nngLiveData.BoardType == ControllerBoardType.Liquid ? ConvertLiquidBoardLiveData(nngLiveData) : ConvertGasBoardLiveData(nngLiveData);
                // 统计数据
                liveData.StatisticsInfo = StatisticsInfoConvert(nngLiveData);
                // 实时数据
                liveData.RealTimeInfo = RealTimeInfoConvert(nngLiveData);
                // 电测信息
                liveData.ElectricalInfo = ElectricalInfoConvert(nngLiveData);
                // In C#, comparing a null int? with > gives false, so a missing ElectricalInfo or
                // Electricals list yields false here instead of throwing.
                liveData.ElectricalIsOnline = nngLiveData?.ElectricalInfo?.Electricals?.Count > 0;
                if (liveData.ElectricalIsOnline)
                {
                    // Adds one USB device id per electrical entry, in list order. A duplicate id
                    // is added as often as it appears. ElectricalInfoConvert only turns the first
                    // device into a display item, so this list is the only place the other devices
                    // show up.
                    foreach (var item in nngLiveData?.ElectricalInfo?.Electricals)
                    {
                        liveData.ElectricalUsbDeviceIDList.Add(item.UsbDeviceID);
                    }
                }


                // 超出工作范围
                liveData.AccumulatorOverRange = nngLiveData.RealTimeInfo.AccumulatorOverWorkRange;
                // 值步功能
                liveData.AutoStepInfo = AutoStepInfoConvet(nngLiveData.AutoStepInfo);
                // 前门测试
                liveData.FrontDoorIsOpened = nngLiveData.FrontDoorInfo.IsOpen;
                liveData.FrontDoorOpenWaitingSeconds = nngLiveData.FrontDoorInfo.OpenWaitingSeconds;
                liveData.FrontDoorExecuteStage = nngLiveData.FrontDoorInfo.ExecuteStage;
                liveData.FrontDoorProgress = nngLiveData.FrontDoorInfo.Progress;

                liveData.PressureSwitchCategory = nngLiveData.PressureSwitchCategory;
                liveData.ImportanceUsersDiagnosis = nngLiveData.ImportanceUsersDiagnosis;
                liveData.CommonUserDiagnosis = nngLiveData.CommonUserDiagnosis;

                liveData.CalibrationPMValue = nngLiveData.CalibrationPMValue;
                // The calibration text uses one more decimal than the main value: with Decimals 3,
                // the value is formatted with 4 decimal places.
                liveData.CalibrationPMValueText = XConvert.ToString(nngLiveData.CalibrationPMValue, nngLiveData.Decimals + 1);
                // A missing stability flag reads as false through GetValueOrDefault, so unknown is
                // shown as not stable.
                liveData.CalibrationIsStabled = nngLiveData.CalibrationIsStabled.GetValueOrDefault();

                liveData.LoadVolumeExpanderInfo = nngLiveData.LoadVolumeExpanderInfo;

                // The exception bytes are passed through as the raw array. The board converters
                // format their own exception bytes as hyphenated hex text.
                liveData.ExceptionBytes = nngLiveData.ExceptionBytes;

                return liveData;
            }
        }

        /// <summary>
        /// 液态板卡状态转换
        /// </summary>
        /// <param name="nngLiveData"></param>
        /// <returns></returns>
        private static LiquidCircuitInfo ConvertLiquidCircuitInfo(NngLiveData nngLiveData)
        {
            // The liquid circuit block is optional: when it is null, the method returns null and
            // LiquidCircuitInfo stays null on the LiveData.
            var pBoardStatus = nngLiveData.NngLiquidCircuitInfo;
            if (pBoardStatus == null)
            {
                return null;
            }
            else
            {
                var pBoardInfo = new LiquidCircuitInfo();
                // Pressure texts use the live decimals plus one, so Decimals 2 gives 3 places. The
                // _KPa numbers beside them are copied unformatted.
                var decimals = nngLiveData.Decimals + 1;
                // PML
                pBoardInfo.PML_KPa = pBoardStatus.PML_KPa;
                pBoardInfo.PMLText = XConvert.ToString(pBoardStatus.PML, decimals);
                // PMH
                pBoardInfo.PMH_KPa = pBoardStatus.PMH_KPa;
                pBoardInfo.PMHText = XConvert.ToString(pBoardStatus.PMH, decimals);
                // Pin
                pBoardInfo.Pin_KPa = pBoardStatus.Pin_KPa;
                pBoardInfo.PinText = XConvert.ToString(pBoardStatus.Pin, decimals);
                // Pctl
                pBoardInfo.Pctl_KPa = pBoardStatus.Pctl_KPa;
                // Pressures follow the decimals plus one rule. The valve, pump and piston outputs
                // below use fixed 4 or 2 places. Viso is bit 0 of OpenCloseValves, so
                // OpenCloseValves 0x03 gives Viso true and 0x02 gives false.
                pBoardInfo.PctlText = XConvert.ToString(pBoardStatus.Pctl, decimals);
                // VinL
                pBoardInfo.VinLText = XConvert.ToString(pBoardStatus.VinL, 4);
                // VoutL
                pBoardInfo.VoutLText = XConvert.ToString(pBoardStatus.VoutL, 4);
                // VinH
                pBoardInfo.VinHText = XConvert.ToString(pBoardStatus.VinH, 4);
                // VoutH
                pBoardInfo.VoutHText = XConvert.ToString(pBoardStatus.VoutH, 4);
                // Viso
                pBoardInfo.Viso = (pBoardStatus.OpenCloseValves & 0x01) == 0x01;
                // PumpOut
                pBoardInfo.PumpOutText = XConvert.ToString(pBoardStatus.PumpOut, 4);
                // PumpRpm
                pBoardInfo.PumpRpm = pBoardStatus.PumpRpm;
                // PumpCurrent
                pBoardInfo.PumpCurrentText = XConvert.ToString(pBoardStatus.PumpCurrent, 2);
                // PistonOut
                pBoardInfo.PistonOutText = XConvert.ToString(pBoardStatus.PistonOut, 4);
                // PistonPos
                pBoardInfo.PistonPosText = XConvert.ToString(pBoardStatus.PistonPos, 2);
                // PistonRpm
                pBoardInfo.PistonRpm = pBoardStatus.PistonRpm;
                // The pump and piston speeds are copied as numbers. Every other output becomes
                // text, so a consumer reads them in different forms.
                return pBoardInfo;
            }
        }

        /// <summary>
        /// 液态板卡实时数据转换
        /// </summary>
        /// <param name="nngLiveData"></param>
        /// <returns></returns>
        private static BoardLiveData ConvertLiquidBoardLiveData(NngLiveData nngLiveData)
        {
            // A missing liquid block gives null. The gas converter follows the same rule, so
            // BoardLiveData is null whenever the block for the reported board type is missing.
            if (nngLiveData.LiquidBoardLiveData == null)
            {
                return null;
            }
            else
            {
                // The output is display-ready text in five lists of key/value pairs. Keys are
                // fixed field names, and most values carry a unit suffix such as " kPa", " mm", "
                // V" or " A".
                var boardLiveData = new BoardLiveData();

                var innerLiveData = nngLiveData.LiquidBoardLiveData;
                boardLiveData.BaseData = new List<KeyValue>();
                boardLiveData.BaseData.Add(new KeyValue("LiveDataType", innerLiveData.LiveDataType.ToString()));
                boardLiveData.BaseData.Add(new KeyValue("CtrlStatus", innerLiveData.CtrlStatus.ToString()));
                boardLiveData.BaseData.Add(new KeyValue("CtrlExecutingProgress", innerLiveData.CtrlExecutingProgress.ToString()));
                // X2 prints at least two uppercase hex digits, so CtrlModuleIndex 10 shows as
                // "0x0A".
                boardLiveData.BaseData.Add(new KeyValue("CtrlModuleIndex", $"0x{innerLiveData.CtrlModuleIndex:X2}"));
                boardLiveData.BaseData.Add(new KeyValue("ModulesStatus", $"0x{innerLiveData.ModulesStatus:X2}"));
                // Pressures are shown with 6 decimals in kPa. Piston position further down uses 3
                // decimals in mm.
                boardLiveData.BaseData.Add(new KeyValue("CtrlModulePressureRaw", XConvert.ToString(innerLiveData.CtrlModulePressureRaw, 6) + " kPa"));
                boardLiveData.BaseData.Add(new KeyValue("PressureType", innerLiveData.PressureType.ToString()));
                boardLiveData.BaseData.Add(new KeyValue("Pressure", XConvert.ToString(innerLiveData.Pressure, 6) + " kPa"));
                boardLiveData.BaseData.Add(new KeyValue("Target", XConvert.ToString(innerLiveData.Target, 6) + " kPa"));
                boardLiveData.BaseData.Add(new KeyValue("PumpSourcePressure", XConvert.ToString(innerLiveData.PumpSourcePressure, 6) + " kPa"));
                boardLiveData.BaseData.Add(new KeyValue("SuperchargeFrontPressure", XConvert.ToString(innerLiveData.SuperchargeFrontPressure, 6) + " kPa"));
                boardLiveData.BaseData.Add(new KeyValue("PistonPosition", XConvert.ToString(innerLiveData.PistonPosition, 3) + " mm"));
                boardLiveData.BaseData.Add(new KeyValue("IPMH_kPa_InnerPType", XConvert.ToString(innerLiveData.IPMH_kPa_InnerPType, 6) + " kPa"));
                boardLiveData.BaseData.Add(new KeyValue("ExtAPressure", XConvert.ToString(innerLiveData.ExtAPressure, 6) + " kPa"));
                boardLiveData.BaseData.Add(new KeyValue("ExtBPressure", XConvert.ToString(innerLiveData.ExtBPressure, 6) + " kPa"));
                boardLiveData.BaseData.Add(new KeyValue("Atmosphere", XConvert.ToString(innerLiveData.Atmosphere, 6) + " kPa"));
                boardLiveData.BaseData.Add(new KeyValue("AtmReferenceValue", $"0x{innerLiveData.AtmReferenceValue:X2}"));
                boardLiveData.BaseData.Add(new KeyValue("SwitchByte", $"0x{innerLiveData.SwitchByte:X2}"));
                boardLiveData.BaseData.Add(new KeyValue("ExternalVentValveOpendRatio", XConvert.ToString(innerLiveData.ExternalVentValveOpendRatio, 6)));
                // Null exception bytes show as "0". Otherwise BitConverter.ToString gives
                // hyphen-separated hex pairs, so {0x01, 0xA0} becomes "01-A0".
                boardLiveData.BaseData.Add(new KeyValue("ExceptionBytes", innerLiveData.ExceptionBytes == null ? "0" : BitConverter.ToString(innerLiveData.ExceptionBytes)));

                boardLiveData.CalibrationData = new List<KeyValue>();
                // The nested CalibrationData, VoltageLiveData, TemperatureData, CurrentData and
                // CtrlInformationData blocks are read directly. A missing one throws, and the
                // receiver thread then drops the whole snapshot.
                boardLiveData.CalibrationData.Add(new KeyValue("IPMHRaw_kPa", XConvert.ToString(innerLiveData.CalibrationData.IPMHRaw_kPa, 6) + " kPa"));
                boardLiveData.CalibrationData.Add(new KeyValue("IPMLRaw_kPa", XConvert.ToString(innerLiveData.CalibrationData.IPMLRaw_kPa, 6) + " kPa"));
                boardLiveData.CalibrationData.Add(new KeyValue("PumpSourcePinRaw", XConvert.ToString(innerLiveData.CalibrationData.PumpSourcePinRaw, 6) + " kPa"));
                boardLiveData.CalibrationData.Add(new KeyValue("SuperchargeFrontPctlRaw", XConvert.ToString(innerLiveData.CalibrationData.SuperchargeFrontPctlRaw, 6) + " kPa"));

                boardLiveData.VoltageData = new List<KeyValue>();
                // Supply voltages are shown with 3 decimals and a " V" suffix.
                boardLiveData.VoltageData.Add(new KeyValue("PowerVoltage", XConvert.ToString(innerLiveData.VoltageLiveData.PowerVoltage, 3) + " V"));
                boardLiveData.VoltageData.Add(new KeyValue("P24V", XConvert.ToString(innerLiveData.VoltageLiveData.P24V, 3) + " V"));
                boardLiveData.VoltageData.Add(new KeyValue("P12V", XConvert.ToString(innerLiveData.VoltageLiveData.P12V, 3) + " V"));
                boardLiveData.VoltageData.Add(new KeyValue("P7V", XConvert.ToString(innerLiveData.VoltageLiveData.P7V, 3) + " V"));
                boardLiveData.VoltageData.Add(new KeyValue("P5VForCtrlingModule", XConvert.ToString(innerLiveData.VoltageLiveData.P5VForCtrlingModule, 3) + " V"));
                boardLiveData.VoltageData.Add(new KeyValue("P7VForExtModule", XConvert.ToString(innerLiveData.VoltageLiveData.P7VForExtModule, 3) + " V"));
                boardLiveData.VoltageData.Add(new KeyValue("P5V", XConvert.ToString(innerLiveData.VoltageLiveData.P5V, 3) + " V"));
                boardLiveData.VoltageData.Add(new KeyValue("Grating5V", XConvert.ToString(innerLiveData.VoltageLiveData.Grating5V, 3) + " V"));

                boardLiveData.TemperatureData = new List<KeyValue>();
                // This list holds a single board temperature in °C with 3 decimals.
                boardLiveData.TemperatureData.Add(new KeyValue("CtrlBoardTemperature", XConvert.ToString(innerLiveData.TemperatureData.CtrlBoardTemperature, 3) + " °C"));

                boardLiveData.CurrentData = new List<KeyValue>();
                // Currents are shown in amperes with 3 decimals.
                boardLiveData.CurrentData.Add(new KeyValue("PumpCurrent", XConvert.ToString(innerLiveData.CurrentData.PumpCurrent, 3) + " A"));
                boardLiveData.CurrentData.Add(new KeyValue("IsolationValveCurrent", XConvert.ToString(innerLiveData.CurrentData.IsolationValveCurrent, 3) + " A"));
                boardLiveData.CurrentData.Add(new KeyValue("LinValveCurrent", XConvert.ToString(innerLiveData.CurrentData.LinValveCurrent, 3) + " A"));
                boardLiveData.CurrentData.Add(new KeyValue("LoutValveCurrent", XConvert.ToString(innerLiveData.CurrentData.LoutValveCurrent, 3) + " A"));
                boardLiveData.CurrentData.Add(new KeyValue("HinValveCurrent", XConvert.ToString(innerLiveData.CurrentData.HinValveCurrent, 3) + " A"));
                boardLiveData.CurrentData.Add(new KeyValue("HoutValveCurrent", XConvert.ToString(innerLiveData.CurrentData.HoutValveCurrent, 3) + " A"));

                boardLiveData.CtrlInformationData = new List<KeyValue>();
                boardLiveData.CtrlInformationData.Add(new KeyValue("ControlPMLPressure", XConvert.ToString(innerLiveData.CtrlInformationData.ControlPMLPressure, 6) + " kPa"));
                boardLiveData.CtrlInformationData.Add(new KeyValue("ControlPMHPressure", XConvert.ToString(innerLiveData.CtrlInformationData.ControlPMHPressure, 6) + " kPa"));
                // This valve byte is shown raw in hex. The circuit view decodes bit 0 of its own
                // OpenCloseValves field into Viso instead.
                boardLiveData.CtrlInformationData.Add(new KeyValue("OpenCloseValves", $"0x{innerLiveData.CtrlInformationData.OpenCloseValves:X2}"));
                // Control outputs and speeds carry no unit suffix and use 6 decimals.
                boardLiveData.CtrlInformationData.Add(new KeyValue("ControlValveVinL", XConvert.ToString(innerLiveData.CtrlInformationData.ControlValveVinL, 6) ?? ""));
                boardLiveData.CtrlInformationData.Add(new KeyValue("ControlValveVoutL", XConvert.ToString(innerLiveData.CtrlInformationData.ControlValveVoutL, 6) ?? ""));
                boardLiveData.CtrlInformationData.Add(new KeyValue("ControlValveVinH", XConvert.ToString(innerLiveData.CtrlInformationData.ControlValveVinH, 6) ?? ""));
                boardLiveData.CtrlInformationData.Add(new KeyValue("ControlValveVoutH", XConvert.ToString(innerLiveData.CtrlInformationData.ControlValveVoutH, 6) ?? ""));
                boardLiveData.CtrlInformationData.Add(new KeyValue("PumpSourceOutput", XConvert.ToString(innerLiveData.CtrlInformationData.PumpSourceOutput, 6) ?? ""));
                boardLiveData.CtrlInformationData.Add(new KeyValue("PistonOutput", XConvert.ToString(innerLiveData.CtrlInformationData.PistonOutput, 6) ?? ""));
                boardLiveData.CtrlInformationData.Add(new KeyValue("PumpSpeed", XConvert.ToString(innerLiveData.CtrlInformationData.PumpSpeed, 6) ?? ""));
                boardLiveData.CtrlInformationData.Add(new KeyValue("PistonSpeed", XConvert.ToString(innerLiveData.CtrlInformationData.PistonSpeed, 6) ?? ""));

                // Returns the filled lists. Each one is new for this pass, so earlier
                // BoardLiveData objects keep their own lists.
                return boardLiveData;
            }
        }

        /// <summary>
        /// 气态板卡实时数据转换
        /// </summary>
        /// <param name="nngLiveData"></param>
        /// <returns></returns>
        private static BoardLiveData ConvertGasBoardLiveData(NngLiveData nngLiveData)
        {
            // A missing gas block gives null, mirroring the liquid converter.
            if (nngLiveData.GasBoardLiveData == null)
            {
                return null;
            }
            else
            {
                var boardLiveData = new BoardLiveData();
                var innerLiveData = nngLiveData.GasBoardLiveData;
                // Uses the same five-list layout as the liquid converter so a view can render
                // either board. The keys differ by board, so code that looks up a key by name has
                // to know which board produced the lists.
                boardLiveData.BaseData = new List<KeyValue>();
                boardLiveData.BaseData.Add(new KeyValue("LiveDataType", innerLiveData.LiveDataType.ToString()));
                boardLiveData.BaseData.Add(new KeyValue("CtrlStatus", innerLiveData.CtrlStatus.ToString()));
                boardLiveData.BaseData.Add(new KeyValue("CtrlExecutingProgress", innerLiveData.CtrlExecutingProgress.ToString()));
                boardLiveData.BaseData.Add(new KeyValue("CtrlModuleIndex", $"0x{innerLiveData.CtrlModuleIndex:X2}"));
                boardLiveData.BaseData.Add(new KeyValue("ModulesStatus", $"0x{innerLiveData.ModulesStatus:X2}"));
                boardLiveData.BaseData.Add(new KeyValue("CtrllingPressureType", innerLiveData.CtrllingPressureType.ToString()));
                // The gas values pass an extra true argument to XConvert.ToString that the liquid
                // converter does not pass, and the kPa suffix is added through interpolation.
                boardLiveData.BaseData.Add(new KeyValue("Target", $"{XConvert.ToString(innerLiveData.Target, 6, true)} kPa"));
                boardLiveData.BaseData.Add(new KeyValue("Pressure", $"{XConvert.ToString(innerLiveData.Pressure, 6, true)} kPa"));
                boardLiveData.BaseData.Add(new KeyValue("HighPMPressure_kPa", $"{XConvert.ToString(innerLiveData.HighPMPressure_kPa, 6, true)} kPa"));
                boardLiveData.BaseData.Add(new KeyValue("LowPMPressure_kPa", $"{XConvert.ToString(innerLiveData.LowPMPressure_kPa, 6, true)} kPa"));
                boardLiveData.BaseData.Add(new KeyValue("PSupply_kPa", $"{XConvert.ToString(innerLiveData.PSupply_kPa, 6, true)} kPa"));
                boardLiveData.BaseData.Add(new KeyValue("VSupply_kPa", $"{XConvert.ToString(innerLiveData.VSupply_kPa, 6, true)} kPa"));
                boardLiveData.BaseData.Add(new KeyValue("ExtPMPressure_kPa", $"{XConvert.ToString(innerLiveData.ExtPMPressure_kPa, 6, true)} kPa"));
                boardLiveData.BaseData.Add(new KeyValue("BPMPressure_kPa_Abs", $"{XConvert.ToString(innerLiveData.BPMPressure_kPa_Abs, 6, true)} kPa"));
                boardLiveData.BaseData.Add(new KeyValue("VIn", XConvert.ToString(innerLiveData.VIn, 6, true) ?? ""));
                boardLiveData.BaseData.Add(new KeyValue("VOut", XConvert.ToString(innerLiveData.VOut, 6, true) ?? ""));
                // The digital outputs are rendered with their type's default ToString.
                boardLiveData.BaseData.Add(new KeyValue("DO1", $"{innerLiveData.DO1}"));
                boardLiveData.BaseData.Add(new KeyValue("DO2", $"{innerLiveData.DO2}"));
                // The switch status is shown as a hex byte: 5 shows as "0x05".
                boardLiveData.BaseData.Add(new KeyValue("SwitchStatusByte", $"0x{innerLiveData.SwitchStatusByte:X2}"));
                boardLiveData.BaseData.Add(new KeyValue("SwitchActionValue", XConvert.ToString(innerLiveData.SwitchActionValue, 6, true) ?? ""));
                boardLiveData.BaseData.Add(new KeyValue("ExtVentValveOpenedRatio", XConvert.ToString(innerLiveData.ExtVentValveOpenedRatio, 6, true)));
                // Same exception byte rule as the liquid board: null shows "0", and anything else
                // shows hyphenated hex pairs.
                boardLiveData.BaseData.Add(new KeyValue("ExceptionBytes", innerLiveData.ExceptionBytes == null ? "0" : BitConverter.ToString(innerLiveData.ExceptionBytes)));

                boardLiveData.CalibrationData = new List<KeyValue>();
                // The raw calibration readings are read from CalibrationLiveData directly, each
                // with 6 decimals and a kPa suffix.
                boardLiveData.CalibrationData.Add(new KeyValue("IPMHRaw_kPa", $"{XConvert.ToString(innerLiveData.CalibrationLiveData.IPMHRaw_kPa, 6, true)} kPa"));
                boardLiveData.CalibrationData.Add(new KeyValue("IPMLRaw_kPa", $"{XConvert.ToString(innerLiveData.CalibrationLiveData.IPMLRaw_kPa, 6, true)} kPa"));
                boardLiveData.CalibrationData.Add(new KeyValue("BPMRaw_kPa", $"{XConvert.ToString(innerLiveData.CalibrationLiveData.BPMRaw_kPa, 6, true)} kPa"));
                boardLiveData.CalibrationData.Add(new KeyValue("PSupplyRaw_kPa", $"{XConvert.ToString(innerLiveData.CalibrationLiveData.PSupplyRaw_kPa, 6, true)} kPa"));
                boardLiveData.CalibrationData.Add(new KeyValue("VSupplyRaw_kPa", $"{XConvert.ToString(innerLiveData.CalibrationLiveData.VSupplyRaw_kPa, 6, true)} kPa"));
                boardLiveData.CalibrationData.Add(new KeyValue("EPMRaw_kPa", $"{XConvert.ToString(innerLiveData.CalibrationLiveData.EPMRaw_kPa, 6, true)} kPa"));

                boardLiveData.VoltageData = new List<KeyValue>();
                // Ten supply rails are listed, each with 3 decimals and a " V" suffix.
                boardLiveData.VoltageData.Add(new KeyValue("VCC_D24V", $"{XConvert.ToString(innerLiveData.VoltageLiveData.VCC_D24V, 3, true)} V"));
                boardLiveData.VoltageData.Add(new KeyValue("VCC_D12V", $"{XConvert.ToString(innerLiveData.VoltageLiveData.VCC_D12V, 3, true)} V"));
                boardLiveData.VoltageData.Add(new KeyValue("VCC_D12V_ADJ", $"{XConvert.ToString(innerLiveData.VoltageLiveData.VCC_D12V_ADJ, 3, true)} V"));
                boardLiveData.VoltageData.Add(new KeyValue("VCC_D7V", $"{XConvert.ToString(innerLiveData.VoltageLiveData.VCC_D7V, 3, true)} V"));
                boardLiveData.VoltageData.Add(new KeyValue("VCC_SOURCE_CDP7V", $"{XConvert.ToString(innerLiveData.VoltageLiveData.VCC_SOURCE_CDP7V, 3, true)} V"));
                boardLiveData.VoltageData.Add(new KeyValue("VCC_SOURCE_CDP7V1", $"{XConvert.ToString(innerLiveData.VoltageLiveData.VCC_SOURCE_CDP7V1, 3, true)} V"));
                boardLiveData.VoltageData.Add(new KeyValue("VCC_CDP7V", $"{XConvert.ToString(innerLiveData.VoltageLiveData.VCC_CDP7V, 3, true)} V"));
                boardLiveData.VoltageData.Add(new KeyValue("VCC_EX_CDP7V", $"{XConvert.ToString(innerLiveData.VoltageLiveData.VCC_EX_CDP7V, 3, true)} V"));
                boardLiveData.VoltageData.Add(new KeyValue("VCC_D5V", $"{XConvert.ToString(innerLiveData.VoltageLiveData.VCC_D5V, 3, true)} V"));
                boardLiveData.VoltageData.Add(new KeyValue("A_3V3", $"{XConvert.ToString(innerLiveData.VoltageLiveData.A_3V3, 3, true)} V"));

                boardLiveData.TemperatureData = new List<KeyValue>();
                // This list holds pump speed and a valve terminal temperature, both with 3
                // decimals and no unit suffix.
                boardLiveData.TemperatureData.Add(new KeyValue("PumpRPM", XConvert.ToString(innerLiveData.TemperatureLiveData.PumpRPM, 3, true) ?? ""));
                boardLiveData.TemperatureData.Add(new KeyValue("SensorValveTerminalTemperature", XConvert.ToString(innerLiveData.TemperatureLiveData.SensorValveTerminalTemperature, 3, true) ?? ""));

                boardLiveData.CurrentData = new List<KeyValue>();
                // Unlike the other nested blocks, a missing CurrentLiveData yields an empty string
                // here instead of an exception. "F2" renders 1.5 as "1.50".
                boardLiveData.CurrentData.Add(new KeyValue("PumpBlockingsCurrent", innerLiveData?.CurrentLiveData?.PumpBlockingsCurrent.ToString("F2") ?? ""));

                return boardLiveData;
            }
        }

        /// <summary>
        /// 气态板卡状态转换
        /// </summary>
        /// <param name="liveData"></param>
        /// <returns></returns>
        private static GasControlInfo ConvertNngGasControlInfo(NngLiveData liveData)
        {
            // A missing gas control block gives null, and GasControlInfo stays null on the
            // LiveData.
            var pBoardStatus = liveData.NngGasCtrlInfo;
            if (pBoardStatus == null) return null;
            var pControlInfo = new GasControlInfo();
            // The supply texts use the live decimals plus one, so Decimals 1 gives 2 places.
            var decimals = liveData.Decimals + 1;
            // PM
            pControlInfo.IsPumpAssemblySupport = pBoardStatus.IsPumpAssemblySupport;
            // The module pressure texts are reused from RealTimeInfo's already formatted IPMH and
            // IPML texts. They follow RealTimeInfo's formatting, not the decimals plus one used
            // for S1 and S2.
            pControlInfo.PMHText = liveData.RealTimeInfo.IPMH_PValueText;
            pControlInfo.PMLText = liveData.RealTimeInfo.IPML_PValueText;
            // HPostiveSupply
            pControlInfo.S1Text = XConvert.ToString(pBoardStatus.S1, decimals);
            // NegativeSupply
            pControlInfo.S2Text = XConvert.ToString(pBoardStatus.S2, decimals);
            // VIn
            pControlInfo.VInText = XConvert.ToString(pBoardStatus.VIn, 3);
            // VOut
            pControlInfo.VOutText = XConvert.ToString(pBoardStatus.VOut, 3);
            // VExtVent
            pControlInfo.VExtVentText = XConvert.ToString(pBoardStatus.VExtVent, 3);
            // Pump
            pControlInfo.PumpText = XConvert.ToString(pBoardStatus.Pump, 3);
            // VVent
            pControlInfo.VVent = pBoardStatus.VVent;
            // V1 ~ V6
            pControlInfo.V1 = pBoardStatus.V1;
            // The valve states V1 to V6, VVent and IV are plain booleans copied one to one. They
            // match the fields SetGasControlOutput_All sends, so a view can echo them back
            // unchanged.
            pControlInfo.V2 = pBoardStatus.V2;
            pControlInfo.V3 = pBoardStatus.V3;
            pControlInfo.V4 = pBoardStatus.V4;
            pControlInfo.V5 = pBoardStatus.V5;
            pControlInfo.V6 = pBoardStatus.V6;
            // IV
            pControlInfo.IV = pBoardStatus.IV;
            // Returns the new info object, or null as above when the block was absent.
            return pControlInfo;
        }

        /// <summary>
        /// 值步功能转换
        /// </summary>
        /// <param name="nngAutoStepInfo"></param>
        /// <returns></returns>
        static AutoStepInfo AutoStepInfoConvet(NngAutoStepRunningInfo nngAutoStepInfo)
        {
            // A null auto-step block gives null, so AutoStepInfo on LiveData is null when no step
            // run is reported.
            if (nngAutoStepInfo == null)
            {
                return null;
            }
            else
            {
                // The fields are copied one to one with no derivation. Indexes and counts keep
                // whatever base the controller uses.
                var autoStepInfo = new AutoStepInfo();
                autoStepInfo.RunningState = nngAutoStepInfo.RunningState;
                autoStepInfo.PointIndex = nngAutoStepInfo.PointIndex;
                autoStepInfo.PointCount = nngAutoStepInfo.PointCount;
                autoStepInfo.CyclesIndex = nngAutoStepInfo.CyclesIndex;
                autoStepInfo.CyclesCount = nngAutoStepInfo.CyclesCount;
                autoStepInfo.IsUpProcess = nngAutoStepInfo.IsUpProcess;
                autoStepInfo.NextPoint = nngAutoStepInfo.NextPoint;
                autoStepInfo.PreviousPoint = nngAutoStepInfo.PreviousPoint;
                return autoStepInfo;
            }
        }

        /// <summary>
        /// 额外信息转换
        /// </summary>
        /// <param name="nngLiveData"></param>
        /// <returns></returns>
        static List<ExtendInfo> StatisticsInfoConvert(NngLiveData nngLiveData)
        {
            // StatisticsInfo and AuxiliaryInfo are read directly. The list always holds five
            // entries in a fixed order: change rate, minimum, maximum, peak-to-peak, average.
            // IsChecked is true when AuxiliaryInfo contains the enum member's name, for example
            // "MaxValue".
            var statisticsInfo = nngLiveData.StatisticsInfo;
            var list = new List<ExtendInfo>();
            // Statistics use the live decimals as they are, without the plus one used for board
            // pressures. The change-rate unit is UnitText plus RateUnitText with every '1'
            // removed, so "kPa" and "/1s" would give "kPa/s".
            var decimals = nngLiveData.Decimals;

            // 变化速率
            list.Add(new ExtendInfo
            {
                Type = ExtendInfoType.ChangeRate,
                Value = statisticsInfo.ChangeRate,
                ValueText = XConvert.ToString(statisticsInfo.ChangeRate, decimals),
                UnitText = nngLiveData.UnitText + nngLiveData.RateUnitText.Replace("1", ""),
                IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.ChangeRate.ToString())
            });
            // 最小值
            list.Add(new ExtendInfo
            {
                Type = ExtendInfoType.MinValue,
                Value = statisticsInfo.MinValue,
                ValueText = XConvert.ToString(statisticsInfo.MinValue, decimals),
                UnitText = nngLiveData.UnitText,
                IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.MinValue.ToString())
            });
            // 最大值
            list.Add(new ExtendInfo
            {
                Type = ExtendInfoType.MaxValue,
                Value = statisticsInfo.MaxValue,
                ValueText = XConvert.ToString(statisticsInfo.MaxValue, decimals),
                UnitText = nngLiveData.UnitText,
                IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.MaxValue.ToString())
            });
            // 峰峰值
            list.Add(new ExtendInfo
            {
                Type = ExtendInfoType.PeakToPeak,
                Value = statisticsInfo.PeakToPeak,
                ValueText = XConvert.ToString(statisticsInfo.PeakToPeak, decimals),
                UnitText = nngLiveData.UnitText,
                IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.PeakToPeak.ToString())
            });
            // 平均值
            list.Add(new ExtendInfo
            {
                Type = ExtendInfoType.AverageValue,
                Value = statisticsInfo.AverageValue,
                ValueText = XConvert.ToString(statisticsInfo.AverageValue, decimals),
                UnitText = nngLiveData.UnitText,
                IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.AverageValue.ToString())
            });
            // Rebuilt on every pass, so IsChecked reflects the selection carried by the current
            // snapshot only.
            return list;
        }

        /// <summary>
        /// 电测信息转换
        /// </summary>
        /// <param name="nngLiveData"></param>
        /// <returns></returns>
        static List<ExtendInfo> ElectricalInfoConvert(NngLiveData nngLiveData)
        {
            // Both the info block and its list are read null-tolerantly, so a snapshot without
            // electrical data yields an empty list instead of failing.
            var electricalInfo = nngLiveData.ElectricalInfo;
            var list = new List<ExtendInfo>();
            var electricals = electricalInfo?.Electricals;
            // Producing an item needs an info block, at least one device, a non-null first device
            // and at least one measure item. Anything less returns an empty list, never null.
            if (electricalInfo != null && electricals?.Count > 0
                && electricals[0] != null
                && electricals[0].MeasureItems?.Count > 0)
            {
                // Only the first device becomes an item, even when several are present.
                // LiveDataConvert separately records every device's USB id.
                var electrical = electricals[0];
                // The active range is the first measure item whose Category equals the device's
                // CurrentCategory. If none matches, the list stays empty.
                var currentRange = electrical.MeasureItems.FirstOrDefault(o => o.Category == electrical.CurrentCategory);
                if (currentRange != null)
                {
                    var item = new ExtendInfo();
                    item.Type = ExtendInfoType.Electrical;
                    item.Value = electrical.Value;
                    item.RawValue = electrical.AdValue;
                    // The range formats the value text itself, so its decimals follow the range.
                    // The raw AD value is kept beside the scaled value.
                    item.ValueText = currentRange.GetValueText(electrical.Value);
                    item.ExectricalDecimals = currentRange.Decimals;
                    // The unit lookup is cast to ElectricUnit with as. A unit id that does not
                    // resolve to an ElectricUnit gives null, reading Name then throws, and the
                    // receiver thread drops the whole snapshot.
                    item.UnitText = (Units.GetUnitById(currentRange.ElectricUnitId) as ElectricUnit).Name;
                    item.IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.Electrical.ToString());
                    item.IsDefultChecked = true;
                    // Every measure item, including the active one, is listed with its category,
                    // range text and a display title, so a view can offer all ranges and mark the
                    // current one.
                    foreach (var subItem in electrical.MeasureItems)
                    {
                        item.ExectricalItems.Add(new ExectricalItem
                        {
                            Category = subItem.Category,
                            RangeText = subItem.RangeText,
                            Title = GetExectricalMeasureItemTitle(subItem.Category)
                        });
                    }
                    item.CurrentCategory = electrical.CurrentCategory;
                    item.CurrentRangeText = currentRange.RangeText;
                    // The device id is carried on the item so a view can tie the displayed reading
                    // back to the entry in LiveData's USB id list.
                    item.ElectricalUsbDeviceID = electrical.UsbDeviceID;
                    list.Add(item);
                }
            }
            // Holds zero or one item.
            return list;
        }

        /// <summary>
        /// 获取电测项目标题
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        private static string GetExectricalMeasureItemTitle(ElectricalCategory category)
        {
            var text = string.Empty;
            // Maps each known category to a fixed display string; any category not listed falls
            // through to "----".
            switch (category)
            {
                case ElectricalCategory.C22mA:
                    text = "22mA";
                    break;
                case ElectricalCategory.C22mA24V:
                    text = "22mA & 24V";
                    break;
                case ElectricalCategory.C10V:
                    text = "10V";
                    break;
                case ElectricalCategory.C1V:
                    text = "1V";
                    break;
                case ElectricalCategory.C100mV:
                    text = "100mV";
                    break;
                default:
                    text = "----";
                    break;
            }
            return text;
        }


        /// <summary>
        /// 实时信息转换
        /// </summary>
        /// <param name="nngLiveData"></param>
        /// <returns></returns>
        static List<ExtendInfo> RealTimeInfoConvert(NngLiveData nngLiveData)
        {
            // Two fixed layouts are chosen by board type. In the liquid layout, the accumulator is
            // fixed to MPa with 3 decimals, and piston position is shown as a percent of 60 with 1
            // decimal, so 45 becomes "75.0". Neither follows the live unit.
            var realTimeInfo = nngLiveData.RealTimeInfo;
            var list = new List<ExtendInfo>();
            var decimals = nngLiveData.Decimals;
            // The liquid layout always holds accumulator, IPMH, Pin, Pout, piston and switch, then
            // ATM and external only when their PMStatus bits are set: 6 to 8 entries. For example,
            // PMStatus 0x0C gives all 8. Pout's numbers come from Pctl.
            if (nngLiveData.BoardType == ControllerBoardType.Liquid)
            {
                // 蓄能器压力
                list.Add(new ExtendInfo
                {
                    Type = ExtendInfoType.Accumulator,
                    Value = realTimeInfo.Accumulator_MPa,
                    ValueText = XConvert.ToString(realTimeInfo.Accumulator_MPa, 3),
                    UnitText = PressureUnit.MPa.Name,
                    IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.Accumulator.ToString())
                });
                // IPMH压力
                list.Add(new ExtendInfo
                {
                    Type = ExtendInfoType.IPMHValue,
                    Value = realTimeInfo.IPMH_PValue,
                    ValueText = realTimeInfo.IPMH_FilterPValueText,
                    UnitText = realTimeInfo.IPMH_UnitText,
                    IsAlarm = realTimeInfo.IPMH_IsOverRange,
                    IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.IPMHValue.ToString())
                });
                // Pin压力
                list.Add(new ExtendInfo
                {
                    Type = ExtendInfoType.Pin,
                    Value = realTimeInfo.Pin,
                    ValueText = XConvert.ToString(realTimeInfo.Pin, decimals),
                    UnitText = nngLiveData.UnitText,
                    IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.Pin.ToString())
                });
                // Pout压力
                list.Add(new ExtendInfo
                {
                    Type = ExtendInfoType.Pout,
                    Value = realTimeInfo.Pctl,
                    ValueText = XConvert.ToString(realTimeInfo.Pctl, decimals),
                    UnitText = nngLiveData.UnitText,
                    IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.Pout.ToString())
                });
                // 活塞溢出
                list.Add(new ExtendInfo
                {
                    Type = ExtendInfoType.Piston,
                    Value = realTimeInfo.PistonPosition,
                    ValueText = XConvert.ToString(realTimeInfo.PistonPosition * 100f / 60, 1),
                    UnitText = "%",
                    IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.Piston.ToString())
                });
                // 压力开关
                list.Add(new ExtendInfo
                {
                    Type = ExtendInfoType.SwitchValue,
                    Value = realTimeInfo.SwitchOpenValue,
                    SwitchOpenValueText = XConvert.ToString(realTimeInfo.SwitchOpenValue, realTimeInfo.SwitchOpenValueDecimals),
                    SwitchOpenValueDecimals = realTimeInfo.SwitchOpenValueDecimals,
                    SwitchCloseValueText = XConvert.ToString(realTimeInfo.SwitchCloseValue, realTimeInfo.SwitchCloseValueDecimals),
                    SwitchCloseValueDecimals = realTimeInfo.SwitchCloseValueDecimals,
                    SwitchingValueType = realTimeInfo.SwitchingValueType,
                    SwitchActionValue = realTimeInfo.SwitchActionValue,
                    SwitchStatus = realTimeInfo.SwitchStatus,
                    UnitText = nngLiveData.UnitText,
                    VisibleIcon = true,
                    IsOn = (nngLiveData.ExtendInterfaceStatus & 0x01) == 0x01 ? true : false,
                    IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.SwitchValue.ToString())
                });
                // Bit 0x04 of PMStatus, the same bit LiveDataConvert maps to ATMIsOnline. An
                // absent module adds no entry rather than an empty one.
                if ((nngLiveData.PMStatus & 0x04) == 0x04)   // ATM
                {
                    list.Add(new ExtendInfo
                    {
                        Type = ExtendInfoType.ATMPMValue,
                        Value = realTimeInfo.Baro_PValue,
                        ValueText = realTimeInfo.Baro_FilterPValueText,
                        UnitText = realTimeInfo.Baro_UnitText,
                        IsAlarm = realTimeInfo.Baro_IsOverRange,
                        IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.ATMPMValue.ToString())
                    });
                }
                // Bit 0x08, the same bit LiveDataConvert maps to IsExternalModuleOnline.
                if ((nngLiveData.PMStatus & 0x08) == 0x08)   // EXT
                {
                    list.Add(new ExtendInfo
                    {
                        Type = ExtendInfoType.ExtPM,
                        Value = realTimeInfo.ExtPM_PValue,
                        ValueText = realTimeInfo.ExtPM_FilterPValueText,
                        UnitText = realTimeInfo.ExtPM_UnitText,
                        IsAlarm = realTimeInfo.ExtPM_IsOverRange,
                        IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.ExtPM.ToString())
                    });
                }
            }
            else
            {
                // The gas layout always holds supply SP (from S1), VP (from S2), IPMH, IPML and
                // switch, then ATM and external under the same PMStatus bits: 5 to 7 entries. A
                // null SupplySourceState becomes the enum's default value.
                list.Add(new ExtendInfo
                {
                    Type = ExtendInfoType.SP,
                    Value = realTimeInfo.S1,
                    ValueText = realTimeInfo.S1ValueText,
                    UnitText = nngLiveData.UnitText,
                    PressureSourceState = realTimeInfo.SupplySourceState.GetValueOrDefault(),
                    IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.SP.ToString())
                });
                // VP takes S2's preformatted text and the main unit text. Its supply state is not
                // carried, unlike SP.
                list.Add(new ExtendInfo
                {
                    Type = ExtendInfoType.VP,
                    Value = realTimeInfo.S2,
                    ValueText = realTimeInfo.S2ValueText,
                    UnitText = nngLiveData.UnitText,
                    IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.VP.ToString())
                });

                // IPMHRaw
                list.Add(new ExtendInfo
                {
                    Type = ExtendInfoType.IPMH,
                    Value = realTimeInfo.IPMH_PValue,
                    ValueText = realTimeInfo.IPMH_FilterPValueText,
                    UnitText = realTimeInfo.IPMH_UnitText,
                    IsAlarm = realTimeInfo.IPMH_IsOverRange,
                    IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.IPMH.ToString())
                });
                // IPMLRaw
                list.Add(new ExtendInfo
                {
                    Type = ExtendInfoType.IPML,
                    Value = realTimeInfo.IPML_PValue,
                    ValueText = realTimeInfo.IPML_FilterPValueText,
                    UnitText = realTimeInfo.IPML_UnitText,
                    IsAlarm = realTimeInfo.IPML_IsOverRange,
                    IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.IPML.ToString())
                });
                // 压力开关
                list.Add(new ExtendInfo
                {
                    Type = ExtendInfoType.SwitchValue,
                    Value = realTimeInfo.SwitchOpenValue,
                    SwitchOpenValueText = XConvert.ToString(realTimeInfo.SwitchOpenValue, realTimeInfo.SwitchOpenValueDecimals),
                    SwitchOpenValueDecimals = realTimeInfo.SwitchOpenValueDecimals,
                    SwitchCloseValueText = XConvert.ToString(realTimeInfo.SwitchCloseValue, realTimeInfo.SwitchCloseValueDecimals),
                    SwitchCloseValueDecimals = realTimeInfo.SwitchCloseValueDecimals,
                    SwitchingValueType = realTimeInfo.SwitchingValueType,
                    SwitchActionValue = realTimeInfo.SwitchActionValue,
                    UnitText = nngLiveData.UnitText,
                    VisibleIcon = true,
                    IsOn = (nngLiveData.ExtendInterfaceStatus & 0x01) == 0x01 ? true : false,
                    IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.SwitchValue.ToString())
                });
                // Same ATM bit test as in the liquid layout. The gas switch entry above omits
                // SwitchStatus, which the liquid switch entry sets.
                if ((nngLiveData.PMStatus & 0x04) == 0x04)   // ATM
                {
                    list.Add(new ExtendInfo
                    {
                        Type = ExtendInfoType.ATMPMValue,
                        Value = realTimeInfo.Baro_PValue,
                        ValueText = realTimeInfo.Baro_FilterPValueText,
                        UnitText = realTimeInfo.Baro_UnitText,
                        IsAlarm = realTimeInfo.Baro_IsOverRange,
                        IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.ATMPMValue.ToString())
                    });
                }
                // Same external-module bit test as in the liquid layout.
                if ((nngLiveData.PMStatus & 0x08) == 0x08)   // EXT
                {
                    list.Add(new ExtendInfo
                    {
                        Type = ExtendInfoType.ExtPM,
                        Value = realTimeInfo.ExtPM_PValue,
                        ValueText = realTimeInfo.ExtPM_FilterPValueText,
                        UnitText = realTimeInfo.ExtPM_UnitText,
                        IsAlarm = realTimeInfo.ExtPM_IsOverRange,
                        IsChecked = nngLiveData.AuxiliaryInfo.Exists(o => o == ExtendInfoType.ExtPM.ToString())
                    });
                }
            }
            // The list is rebuilt each pass, so an entry appears or disappears as the module bits
            // change between snapshots.
            return list;
        }

        /// <summary>
        /// 扩展接口状态转换
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        static ExtendInterfaceStatus ExtendInterfaceStatusConvert(byte status, List<ExtendInterfaceOutputMode> doModes)
        {
            // Status byte bits from high to low: 0x80 vent, 0x40 DRV1, 0x20 DRV2, 0x10 DO1, 0x08
            // DO2, 0x04 DO3, 0x02 external 24V, 0x01 switch. For example, 0x91 sets Vent, DO1 and
            // Switch. A clear bit leaves its property at its default.
            var extendStatus = new ExtendInterfaceStatus();
            // 排气
            if ((status & 0x80) == 0x80)
                extendStatus.Vent = true;
            // DRV1
            if ((status & 0x40) == 0x40)
                extendStatus.DRV1 = true;
            // DRV2
            if ((status & 0x20) == 0x20)
                extendStatus.DRV2 = true;
            // DO1
            if ((status & 0x10) == 0x10)
                extendStatus.DO1 = true;
            // DO2
            if ((status & 0x08) == 0x08)
                extendStatus.DO2 = true;
            // DO3
            if ((status & 0x04) == 0x04)
                extendStatus.DO3 = true;
            // 外部24V电源
            if ((status & 0x02) == 0x02)
                extendStatus.DC24V = true;
            // OnOff
            if ((status & 0x01) == 0x01)
                extendStatus.Switch = true;
            // Mode
            if (doModes != null && doModes.Count == 6)
            {
                // Modes are applied only when exactly six entries arrive, in the order vent, DRV1,
                // DRV2, DO1, DO2, DO3. A null list or any other count leaves all six modes at
                // their defaults, and no partial mapping is tried.
                extendStatus.VentMode = doModes[0];
                extendStatus.DRV1Mode = doModes[1];
                extendStatus.DRV2Mode = doModes[2];
                extendStatus.DO1Mode = doModes[3];
                extendStatus.DO2Mode = doModes[4];
                extendStatus.DO3Mode = doModes[5];
            }
            // Returns a fresh object each pass, so flags from earlier snapshots never carry over.
            return extendStatus;
        }

        #endregion Internal

        #endregion LiveData

        #region ControlAction

        #region Method For 控制器常用

        /// <summary>
        /// 执行排气
        /// </summary>
        /// <returns></returns>
        public static bool SetVent()
        {
            // Vent request without payload.
            var commMsg = ReqClient.SendAndReceive(MethodName.SetVent, SerializeType.JsonSerialize);
            var result = ReqClient.AnalyzeBooleanMsg(commMsg);
            // Only a true reply records Vent in the subscription client's cache. A refused command
            // leaves the cached status as it was.
            if (result)
            {
                ControllerSubClient.UpdateCache(ControllerRunningStatus.Vent);
            }
            return result;
        }

        /// <summary>
        /// 执行测量
        /// </summary>
        /// <returns></returns>
        public static bool SetMeasure(bool isForced = false, bool isSaveStauts = true)
        {
            // isForced and isSaveStauts default to false and true. The two calibration stop
            // methods pass those same values explicitly.
            var sendMsg = new NngCtrlStatusOption()
            {
                IsForced = isForced,
                IsSaveStauts = isSaveStauts
            };
            var commMsg = ReqClient.SendAndReceive(MethodName.SetMeasure, sendMsg, SerializeType.JsonSerialize);
            var result = ReqClient.AnalyzeBooleanMsg(commMsg);
            if (result)
            {
                // Cache updated to Measure only after the controller accepts the command.
                ControllerSubClient.UpdateCache(ControllerRunningStatus.Measure);
            }
            return result;
        }

        /// <summary>
        /// 执行控制
        /// </summary>
        /// <returns></returns>
        public static NngResultModel SetControl()
        {
            // Unlike vent, measure and exhaust, the reply is a result model, so callers get the
            // success flag plus whatever detail NngResultModel carries.
            var commMsg = ReqClient.SendAndReceive(MethodName.SetControl, SerializeType.JsonSerialize);
            var nngResult = commMsg.GetNngModel<NngResultModel>();
            if (nngResult.IsSuccess)
            {
                // Records Control in the cache, the same status SetTarget records after a
                // successful target change.
                ControllerSubClient.UpdateCache(ControllerRunningStatus.Control);
            }
            return nngResult;
        }

        /// <summary>
        /// 执行排气
        /// </summary>
        /// <returns></returns>
        public static bool SetExhaust()
        {
            // A separate request key and cached status from SetVent, even though both summaries
            // describe venting.
            var commMsg = ReqClient.SendAndReceive(MethodName.SetExhaust, SerializeType.JsonSerialize);
            var result = ReqClient.AnalyzeBooleanMsg(commMsg);
            if (result)
            {
                ControllerSubClient.UpdateCache(ControllerRunningStatus.Exhaust);
            }
            return result;
        }

        /// <summary>
        /// 获取目标值
        /// </summary>
        /// <returns></returns>
        public static NngTargetInfo GetTargetInfo()
        {
            var commMsg = ReqClient.SendAndReceive(MethodName.GetTargetInfo, SerializeType.JsonSerialize);
            // Typed query returning the controller's current target description.
            return commMsg.GetNngModel<NngTargetInfo>();

        }

        /// <summary>
        /// 设置目标值
        /// </summary>
        /// <param name="value">目标值</param>
        /// <param name="unitId">量单位</param>
        /// <returns></returns>
        public static NngResultModel SetTarget(double value, int unitId, bool setPointStrategyEnable = false)
        {
            // Fills the pressure type from the raw live snapshot, so calling this before any live
            // data has arrived throws NullReferenceException. The value and unit have to be meant
            // for that current type.
            return SetTarget(value, unitId, NngControllerData.NngLiveData.PType, setPointStrategyEnable);
        }

        /// <summary>
        /// 设置目标值
        /// </summary>
        /// <param name="value">目标值</param>
        /// <param name="unitId">量单位</param>
        /// <param name="pType">测量方式</param>
        /// <returns></returns>
        public static NngResultModel SetTarget(double value, int unitId, PressureType pType, bool setPointStrategyEnable = false)
        {
            var sendMsg = new NngSetTarget();
            sendMsg.TargetValue = value;
            sendMsg.UnitId = unitId;
            sendMsg.PType = pType;
            // The strategy flag goes to the controller and is also reused below to decide the
            // local cache refresh.
            sendMsg.setPointStrategyEnable = setPointStrategyEnable;

            var commMsg = ReqClient.SendAndReceive(MethodName.SetTarget, sendMsg, SerializeType.JsonSerialize);
            // The reply is a result model, so the caller sees success plus any detail, as with
            // SetControl.
            var nngResult = commMsg.GetNngModel<NngResultModel>();

            // The cache is refreshed only after success. The condition below is true when
            // setPointStrategyEnable is false or when live data reports NotSave. For example, flag
            // true with NotSave refreshes, while flag true with any other strategy does not.
            // Because of short-circuit evaluation, live data is read only when the flag is true.
            if (nngResult.IsSuccess)
            {
                // 保存模式时, 设置目标值时已被models.json保存, 所以这里无法更新缓存文件, 若不保存模式时, 设置目标值时没有保存models.json, 这里需要更新缓存文件
                if (!setPointStrategyEnable || GetNngLiveData().CurrentSetPointStrategy == SetPointStrategy.NotSave || !setPointStrategyEnable)
                {
                    // Records Control as the running status, the same status SetControl records.
                    ControllerSubClient.UpdateCache(ControllerRunningStatus.Control);
                }
            }

            return nngResult;
        }

        /// <summary>
        /// 设置目标值限制
        /// </summary>
        /// <param name="targetLimit"></param>
        /// <returns></returns>
        public static bool SetTargetLimit(NngTargetLimit targetLimit)
        {
            // Unpacks the model and delegates, so a new NngTargetLimit is built and sent rather
            // than the caller's object.
            return SetTargetLimit(targetLimit.Enabled, targetLimit.Lrv, targetLimit.Urv, targetLimit.UnitId, targetLimit.PType);
        }

        /// <summary>
        /// 设置目标值限制
        /// </summary>
        /// <param name="enabled"></param>
        /// <param name="lrv"></param>
        /// <param name="urv"></param>
        /// <param name="unitId"></param>
        /// <returns></returns>
        public static bool SetTargetLimit(bool enabled, double lrv, double urv, int unitId, PressureType pType)
        {
            // lrv and urv are sent as given, with no check that lrv is below urv, so the reply is
            // the only sign of a rejected limit.
            var sendMsg = new NngTargetLimit();
            sendMsg.Enabled = enabled;
            sendMsg.Lrv = lrv;
            sendMsg.Urv = urv;
            sendMsg.UnitId = unitId;
            sendMsg.PType = pType;
            var commMsg = ReqClient.SendAndReceive(MethodName.SetTargetLimit, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 设置执行零点操作功能
        /// </summary>
        /// <returns></returns>
        public static bool SetZero()
        {
            // The zero request carries no payload. It does not call
            // GetIsManaualZeroConditionMatched first, so the caller decides whether to check the
            // condition beforehand.
            var commMsg = ReqClient.SendAndReceive(MethodName.SetZero, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 状态已满足手动零点条件
        /// </summary>
        /// <returns></returns>
        public static bool GetIsManaualZeroConditionMatched()
        {
            // Boolean query whose reply says whether the manual zero condition currently holds.
            var  commMsg = ReqClient.SendAndReceive(MethodName.GetIsManaualZeroConditionMatched, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 设置自动零点
        /// </summary>
        /// <param name="enabled"></param>
        /// <returns></returns>
        public static bool SetAutoZero(bool enabled)
        {
            // Switches automatic zero on or off through the generic boolean model.
            var sendMsg = new NngBooleanModel(enabled);
            var commMsg = ReqClient.SendAndReceive(MethodName.SetAutoZero, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }
            
        /// <summary>
        /// 气源压力
        /// </summary>
        /// <param name="isPositiveSupplyPM"></param>
        /// <returns></returns>
        public static bool SetGasSourcePMZero(bool isPositiveSupplyPM)
        {
            // isPositiveSupplyPM is the only payload, so one request key serves both supply
            // sensors and the flag tells them apart.
            var commMsg = ReqClient.SendAndReceive(MethodName.SetGasSourcePMZero, new NngBooleanModel(isPositiveSupplyPM), SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 气源排气过程
        /// </summary>
        /// <returns></returns>
        public static bool SetGasPumpExhaustProcess()
        {
            // No payload; the request key alone starts the process on the controller.
            var commMsg = ReqClient.SendAndReceive(MethodName.SetGasPumpExhaustProcess, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 外部过程接口
        /// </summary>
        /// <returns></returns>
        public static bool SetGasExtPMZero()
        {
            // No payload; the request key alone identifies the external module zero.
            var commMsg = ReqClient.SendAndReceive(MethodName.SetGasExtPMZero, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 获取量程信息
        /// </summary>
        /// <returns></returns>
        public static NngControlRangeInfo GetRangeInfo()
        {
            var commMsg = ReqClient.SendAndReceive(MethodName.GetRangeInfo, SerializeType.JsonSerialize);
            // Typed query. SetRangeSelectedIndex expects an index into the ranges this describes.
            return commMsg.GetNngModel<NngControlRangeInfo>();
        }

        /// <summary>
        /// 设置量程选择索引
        /// </summary>
        /// <param name="selectedIndex"></param>
        /// <returns></returns>
        public static bool SetRangeSelectedIndex(int selectedIndex)
        {
            // The index is sent as an integer with no bounds check against GetRangeInfo's list on
            // this side.
            var sendMsg = new NngIntgerModel(selectedIndex);
            var commMsg = ReqClient.SendAndReceive(MethodName.SetRangeSelectedIndex, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// Shared by every Entry/Exit pair: 1 enters and 0 leaves. Process diagnostic, liquid
        /// circuit view, piston maintenance and self calibration all send the same values, so the
        /// request does not say which view is being entered or left.
        /// </summary>
        private static bool SetLiveDataRunningMode(int mode)
        {
            var sendMsg = new NngIntgerModel(mode);
            var commMsg = ReqClient.SendAndReceive(MethodName.SetLiveDataRunningMode, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// Created non-signalled and shared with the receiver thread. Although it is declared here,
        /// static field initializers run before the class is first used, so it exists before
        /// SetLiveDataReceived can signal it.
        /// </summary>
        private static readonly AutoResetEvent _LiveDataAutoResetEvent = new AutoResetEvent(false);

        #endregion Method

        #region Method For 内部

        /// <summary>
        /// 开始板卡实时数据
        /// </summary>
        /// <returns></returns>
        public static bool StartBoardLiveData()
        {
            // Start and stop form a pair. Nothing here tracks whether board streaming is on, so
            // each call just sends its request.
            var commMsg = ReqClient.SendAndReceive(MethodName.StartBoardLiveData, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 停止板卡实时数据
        /// </summary>
        /// <returns></returns>
        public static bool StopBoardLiveData()
        {
            // Counterpart to StartBoardLiveData; it sends no payload either.
            var commMsg = ReqClient.SendAndReceive(MethodName.StopBoardLiveData, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 获取参数配置
        /// </summary>
        /// <returns></returns>
        public static NngParameterSetting GetParameterSetting()
        {
            var commMsg = ReqClient.SendAndReceive(MethodName.GetParameterSetting, SerializeType.JsonSerialize);
            // Typed query for the parameter settings, returned as deserialized.
            return commMsg.GetNngModel<NngParameterSetting>();
        }

        /// <summary>
        /// 设置系统的压力控制范围
        /// </summary>
        /// <param name="lower"></param>
        /// <param name="upper"></param>
        /// <param name="unitId"></param>
        /// <param name="pType"></param>
        /// <returns></returns>
        public static bool SetSystemControlPressureRange(double lower, double upper, int unitId, PressureType pType)
        {
            // Lower and upper bound, unit id and pressure type travel as one set, with no ordering
            // check between the bounds.
            var sendMsg = new NngSystemControlPressureRange();
            sendMsg.ControlPressureLower = lower;
            sendMsg.ControlPressureUpper = upper;
            sendMsg.ControlPressureUnitId = unitId;
            sendMsg.ControlPressurePType = pType;
            var commMsg = ReqClient.SendAndReceive(MethodName.SetSystemControlPressureRange, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 设置板卡压力滤波状态
        /// </summary>
        /// <param name="enable"></param>
        /// <param name="seconds"></param>
        /// <returns></returns>
        public static bool SetBoardPMFilter(bool enable, int seconds)
        {
            // The enable flag and the filter window in seconds are sent together, so a window is
            // sent even when filtering is turned off.
            var sendMsg = new NngBoarPMFilter();
            sendMsg.Enable = enable;
            sendMsg.Seconds = seconds;
            var commMsg = ReqClient.SendAndReceive(MethodName.SetBoardPMFilter, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 设置电动减压器直通状态
        /// </summary>
        /// <param name="isShootThrough"></param>
        /// <returns></returns>
        public static bool SetElectronicDecompressorShootThrough(bool isShootThrough)
        {
            // The direct-pass state is wrapped in the generic boolean model.
            var sendMsg = new NngBooleanModel(isShootThrough);
            var commMsg = ReqClient.SendAndReceive(MethodName.SetElectronicDecompressorShootThrough, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 设置零点返回器上限压力
        /// </summary>
        /// <param name="pressureValuekPa"></param>
        /// <returns></returns>
        public static bool SetZeroReturnerLimitPressurekPa(double pressureValuekPa)
        {
            // The value is a bare double in kPa. No unit id travels, so callers have to convert to
            // kPa first.
            var sendMsg = new NngDoubleModel(pressureValuekPa);
            var commMsg = ReqClient.SendAndReceive(MethodName.SetZeroReturnerLimitPressurekPa, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 设置泵堵检测电流
        /// </summary>
        /// <param name="current"></param>
        /// <returns></returns>
        public static bool SetPumpBlockingsCurrent(float current)
        {
            // The current is sent as a float through the float model.
            var sendMsg = new NngFloatModel(current);
            var commMsg = ReqClient.SendAndReceive(MethodName.SetPumpBlockingsCurrent, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 设置控制器序列号
        /// </summary>
        /// <returns></returns>
        public static bool SetControlSerialNumber(string sn)
        {
            // The serial number is sent as a plain string, with no format check on this side.
            var sendMsg = new NngStringModel(sn);
            var commMsg = ReqClient.SendAndReceive(MethodName.SetControlSerialNumber, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);

        }

        /// <summary>
        /// 获取控制器序列号
        /// </summary>
        /// <returns></returns>
        public static string GetControlSerialNumber()
        {
            var commMsg = ReqClient.SendAndReceive(MethodName.GetControlSerialNumber, SerializeType.JsonSerialize);
            // Reads StringValue straight from the typed reply.
            return commMsg.GetNngModel<NngStringModel>().StringValue;
        }


        /// <summary>
        /// 获取控制FeRam数据
        /// </summary>
        /// <param name="index"></param>
        /// <param name="addr"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static byte[] GetControllerFeRamData(byte index, ushort addr, ushort length)
        {
            // A read identified by index, address and length. Address and length are ushort, so
            // one read can cover at most 65535 bytes.
            var sendMsg = new NngControllerFramData()
            {
                Index = index,
                Addr = addr,
                Length = length
            };
            var commMsg = ReqClient.SendAndReceive(MethodName.GetFeRAMData, sendMsg, SerializeType.JsonSerialize);
            // Returns null when there is no reply or the reply has no byte model. The model is
            // fetched twice: once to test it and once to read its bytes.
            if (commMsg != null && commMsg.GetNngModel<NngByteArrayModel>() != null)
            {
                return commMsg.GetNngModel<NngByteArrayModel>().ByteValue;
            }
            return null;
        }

        /// <summary>
        /// 设置控制FeRam数据
        /// </summary>
        /// <param name="index"></param>
        /// <param name="addr"></param>
        /// <param name="datas"></param>
        /// <returns></returns>
        public static bool SetControllerFeRamData(byte index, ushort addr, byte[] datas)
        {
            // A write sends index, address and data; no Length field is set here.
            var sendMsg = new NngControllerFramData()
            {
                Index = index,
                Addr = addr
            };
            // Copies the caller's array, so later changes to datas do not alter the payload. A
            // null datas throws here, before anything is sent.
            sendMsg.bytes = new byte[datas.Length];
            datas.CopyTo(sendMsg.bytes, 0);


            var commMsg = ReqClient.SendAndReceive(MethodName.SetFeRAMData, sendMsg, SerializeType.JsonSerialize);
            // A null reply gives false without calling AnalyzeBooleanMsg.
            if (commMsg != null)
            {
                return ReqClient.AnalyzeBooleanMsg(commMsg);
            }
            return false;
        }

        /// <summary>
        /// 获取控制器板卡连接状态
        /// </summary>
        /// <returns></returns>
        public static BoardConnectionStatus GetControllerBoardConnectionState()
        {
            // -1 cast to the enum serves as the "not recognized" value; unchecked keeps the cast
            // explicit.
            var result = unchecked((BoardConnectionStatus)(-1));
            var commMsg = ReqClient.SendAndReceive(MethodName.GetControllerBoardConnectionState, SerializeType.JsonSerialize);
            var value = commMsg.GetNngModel<NngStringModel>();
            // Enum.TryParse accepts both names and numeric strings, so "3" parses even when no
            // member has the value 3. IsDefined rejects such values, and a null or empty string
            // fails to parse; both cases leave -1.
            if (Enum.TryParse(value.StringValue, out BoardConnectionStatus status) && Enum.IsDefined(typeof(BoardConnectionStatus), status))
            {
                result = status;
            }
            return result;
        }

        /// <summary>
        /// 获取控制器的量程限制信息
        /// </summary>
        /// <returns></returns>
        public static NngControllerRange GetCalculatePressureSupplyAbility(int pUnitId, PressureType pType, RangeSelectionMode rangeSelectionMode, int selectedRangeLogicalId)
        {
            // The unit, pressure type, range mode and selected range go in as one request, and the
            // controller's computed range comes back as a typed model.
            var sendMsg = new NngControllerParameters();
            sendMsg.PUnitId = pUnitId;
            sendMsg.PressureType = pType;
            sendMsg.RangeSelectionMode = rangeSelectionMode;
            sendMsg.SelectedRangeLogicalId = selectedRangeLogicalId;
            var commMsg = ReqClient.SendAndReceive(MethodName.GetCalculatePressureSupplyAbility, sendMsg, SerializeType.JsonSerialize);
            return commMsg.GetNngModel<NngControllerRange>();
        }

        /// <summary>
        /// 设置气象模式
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public static bool SetControllerMeteorologyMode(MeteorologyMode mode)
        {
            var sendMsg = new NngMeteorologyInfo();
            sendMsg.Mode = mode;
            // The mode is wrapped in NngMeteorologyInfo, the same model the getter returns, rather
            // than sent as a name string.
            var commMsg = ReqClient.SendAndReceive(MethodName.SetControllerMeteorologyMode, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 获取气象模式
        /// </summary>
        /// <returns></returns>
        public static NngMeteorologyInfo GetControllerMeteorologyMode()
        {
            var commMsg = ReqClient.SendAndReceive(MethodName.GetControllerMeteorologyMode, SerializeType.JsonSerialize);
            // Typed query returning the mode model.
            return commMsg.GetNngModel<NngMeteorologyInfo>();
        }

        /// <summary>
        /// 重置控制模组零点
        /// </summary>
        /// <returns></returns>
        public static bool SetResetCtrlModuleZero()
        {
            // No payload; the request key alone triggers the control module zero reset.
            var commMsg = ReqClient.SendAndReceive(MethodName.SetResetCtrlModuleZero, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }
        #endregion Method For 内部

        #endregion ControlAction

        #region DiagnosisAction

        #region 过程诊断

        /// <summary>
        /// 进入过程诊断
        /// </summary>
        /// <returns></returns>
        public static bool EntryProcessDiagnostic()
        {
            // Sends running mode 1, the same request the other Entry methods send.
            return SetLiveDataRunningMode(1);
        }

        /// <summary>
        /// 退出过程诊断
        /// </summary>
        /// <returns></returns>
        public static bool ExitProcessDiagnostic()
        {
            // Sends running mode 0, the same request the other Exit methods send.
            return SetLiveDataRunningMode(0);
        }

        /// <summary>
        /// 设置过程诊断项目
        /// </summary>
        /// <param name="ProcessDiagnosticType">过程诊断项目字节值</param>
        /// <returns></returns>
        public static bool SetProcessDiagnosticItem(byte ProcessDiagnosticType)
        {
            // The diagnostic item is chosen by a raw byte that is passed through unchanged.
            var sendMsg = new NngByteModel(ProcessDiagnosticType);
            var commMsg = ReqClient.SendAndReceive(MethodName.SetProcessDiagnosticItem, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 获取过程诊断消息
        /// </summary>
        /// <param name="ProcessDiagnosticType">过程诊断项目字节值</param>
        /// <returns></returns>
        public static NngProcessDiagnosticMessages GetNngProcessDiagnosticMessages(byte ProcessDiagnosticType)
        {
            // The same byte selects which item's messages are returned in the typed reply.
            var sendMsg = new NngByteModel(ProcessDiagnosticType);
            var commMsg = ReqClient.SendAndReceive(MethodName.GetProcessDiagnosticMessages, sendMsg, SerializeType.JsonSerialize);
            return commMsg.GetNngModel<NngProcessDiagnosticMessages>();
        }

        #endregion 过程诊断

        #region 开关测试

        /// <summary>
        /// 设置开关测试
        /// </summary>
        /// <param name="state">0-'测试完成'|1-'开始'</param>
        /// <param name="mode"></param>
        /// <param name="pressLower"></param>
        /// <param name="pressUpper"></param>
        /// <returns></returns>
        public static bool SetSwitchTest(byte state, byte mode, float pressLower, float pressUpper)
        {
            // The state and mode bytes and the two float pressure bounds are sent as given.
            var sendMsg = new NngSwitchTestPara();
            sendMsg.State = state;
            sendMsg.Mode = mode;
            sendMsg.PressureLower = pressLower;
            sendMsg.PressureUpper = pressUpper;
            var commMsg = ReqClient.SendAndReceive(MethodName.SetSwitchTest, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        #endregion 开关测试

        #region 板卡动作 - For 液态
        /// <summary>
        /// 控制器阀门状态
        /// </summary>
        /// <param name="switchValve"></param>
        /// <param name="vinL"></param>
        /// <param name="vinH"></param>
        /// <param name="voutL"></param>
        /// <param name="voutH"></param>
        /// <param name="pumpOut"></param>
        /// <param name="pistonOut"></param>
        /// <returns></returns>
        public static bool SetControllerLiquidValveStatus(byte switchValve, float vinL, float vinH, float voutL, float voutH, float pumpOut, float pistonOut)
        {
            // The mapping follows the names, not the parameter order: pumpOut goes to
            // PumpSourceOutput and pistonOut goes to PistonOutput, even though they are assigned
            // in reverse order below.
            var sendMsg = new NngControllerValveStatus();
            sendMsg.SwitchingValve = switchValve;
            sendMsg.ControllerValveVinL = vinL;
            sendMsg.ControllerValveVinH = vinH;
            sendMsg.ControllerValveVoutL = voutL;
            sendMsg.ControllerValveVoutH = voutH;
            sendMsg.ControllerPistonOutput = pistonOut;
            sendMsg.ControllerPumpSourceOutput = pumpOut;
            var commMsg = ReqClient.SendAndReceive(MethodName.SetControllerLiquidValveStatus, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 获取控制器阀门状态
        /// </summary>
        /// <returns></returns>
        public static NngControllerValveStatus GetControllerLiquidValveStatus()
        {
            var commMsg = ReqClient.SendAndReceive(MethodName.GetControllerLiquidValveStatus, SerializeType.JsonSerialize);
            // Typed query returning the same model type SetControllerLiquidValveStatus sends.
            return commMsg.GetNngModel<NngControllerValveStatus>();
        }

        /// <summary>
        /// 设置禁用压力模组离线通讯故障报警
        /// </summary>
        /// <returns></returns>
        public static bool SetPMHOfflineWarnDisabled(bool value)
        {
            // Builds the boolean model through its parameterless constructor and then sets the
            // value, which gives the same payload as the one-argument constructor used elsewhere.
            var sendMsg = new NngBooleanModel();
            sendMsg.BooleanValue = value;
            var commMsg = ReqClient.SendAndReceive(MethodName.SetPMHOfflineWarnDisabled, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }
        #endregion 板卡动作 - For 液态

        #region 板卡动作 - For 气态

        /// <summary>
        /// 气态板卡控制
        /// </summary>
        /// <param name="vIn"></param>
        /// <param name="vOut"></param>
        /// <param name="pump"></param>
        /// <param name="vent"></param>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        /// <param name="v3"></param>
        /// <param name="v4"></param>
        /// <param name="v5"></param>
        /// <param name="v6"></param>
        /// <param name="iv"></param>
        /// <returns></returns>
        public static bool SetGasControlOutput_All(float vIn, float vOut, float pump, bool vent, bool v1, bool v2, bool v3, bool v4, bool v5, bool v6, bool iv)
        {
            // A full snapshot of every gas output in one request. Any valve left false is sent as
            // closed, so using this to change one output also sets all the others.
            var sendMsg = new NngGasControlOutput()
            {
                VIn = vIn,
                VOut = vOut,
                Pump = pump,
                VVent = vent,
                V1 = v1,
                V2 = v2,
                V3 = v3,
                V4 = v4,
                V5 = v5,
                V6 = v6,
                IV = iv,
            };
            var commMsg = ReqClient.SendAndReceive(MethodName.SetGasControlOutput_All, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 气态板卡控制-VIn
        /// </summary>
        /// <returns></returns>
        public static bool SetGasControlOutput_VIn(float value)
        {
            // Single-output setter: only VIn is sent, so the other gas outputs are not restated,
            // unlike SetGasControlOutput_All.
            var sendMsg = new NngFloatModel(value);
            var commMsg = ReqClient.SendAndReceive(MethodName.SetGasControlOutput_VIn, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 气态板卡控制-VOut
        /// </summary>
        /// <returns></returns>
        public static bool SetGasControlOutput_VOut(float value)
        {
            // Single-output setter for VOut, following the same pattern as VIn.
            var sendMsg = new NngFloatModel(value);
            var commMsg = ReqClient.SendAndReceive(MethodName.SetGasControlOutput_VOut, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 气态板卡控制-Pump
        /// </summary>
        /// <returns></returns>
        public static bool SetGasControlOutput_Pump(float value)
        {
            // Single-output setter for the pump drive value.
            var sendMsg = new NngFloatModel(value);
            var commMsg = ReqClient.SendAndReceive(MethodName.SetGasControlOutput_Pump, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 气态板卡控制-V-Vent
        /// </summary>
        /// <returns></returns>
        public static bool SetGasControlOutput_Vent(bool value)
        {
            // Single-output setter for the vent valve state.
            var sendMsg = new NngBooleanModel(value);
            var commMsg = ReqClient.SendAndReceive(MethodName.SetGasControlOutput_Vent, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 气态板卡控制-V1
        /// </summary>
        /// <returns></returns>
        public static bool SetGasControlOutput_V1(bool value)
        {
            // Single-output setter for V1; V2 to V6 and IV each have their own key.
            var sendMsg = new NngBooleanModel(value);
            var commMsg = ReqClient.SendAndReceive(MethodName.SetGasControlOutput_V1, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 气态板卡控制-V2
        /// </summary>
        /// <returns></returns>
        public static bool SetGasControlOutput_V2(bool value)
        {
            // Single-output setter for V2.
            var sendMsg = new NngBooleanModel(value);
            var commMsg = ReqClient.SendAndReceive(MethodName.SetGasControlOutput_V2, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 气态板卡控制-V3
        /// </summary>
        /// <returns></returns>
        public static bool SetGasControlOutput_V3(bool value)
        {
            // Single-output setter for V3.
            var sendMsg = new NngBooleanModel(value);
            var commMsg = ReqClient.SendAndReceive(MethodName.SetGasControlOutput_V3, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 气态板卡控制-V4
        /// </summary>
        /// <returns></returns>
        public static bool SetGasControlOutput_V4(bool value)
        {
            // Single-output setter for V4.
            var sendMsg = new NngBooleanModel(value);
            var commMsg = ReqClient.SendAndReceive(MethodName.SetGasControlOutput_V4, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 气态板卡控制-V5
        /// </summary>
        /// <returns></returns>
        public static bool SetGasControlOutput_V5(bool value)
        {
            // Single-output setter for V5 under its ordinary request key.
            var sendMsg = new NngBooleanModel(value);
            var commMsg = ReqClient.SendAndReceive(MethodName.SetGasControlOutput_V5, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }
        /// <summary>
        /// 气态板卡控制-V5安全阀
        /// </summary>
        /// <returns></returns>
        public static bool SetSafetyGasControlOutPut_V5(bool value)
        {
            // Same boolean payload as SetGasControlOutput_V5, but under a separate request key for
            // the safety variant.
            var sendMsg = new NngBooleanModel(value);
            var commMsg = ReqClient.SendAndReceive(MethodName.SetSafetyGasControlOutPut_V5, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 气态板卡控制-V6
        /// </summary>
        /// <returns></returns>
        public static bool SetGasControlOutput_V6(bool value)
        {
            // Single-output setter for V6.
            var sendMsg = new NngBooleanModel(value);
            var commMsg = ReqClient.SendAndReceive(MethodName.SetGasControlOutput_V6, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 气态板卡控制-IV
        /// </summary>
        /// <returns></returns>
        public static bool SetGasControlOutput_IV(bool value)
        {
            // Single-output setter for IV.
            var sendMsg = new NngBooleanModel(value);
            var commMsg = ReqClient.SendAndReceive(MethodName.SetGasControlOutput_IV, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 供气压力测试
        /// </summary>
        /// <returns></returns>
        public static bool SupplySourceStateTest()
        {
            // A preset sent through SetGasControlOutput_All: every analog output is zero and every
            // valve closed except V6. Any output that was open before is closed by this request.
            var sendMsg = new NngGasControlOutput()
            {
                VIn = 0,
                VOut = 0,
                Pump = 0,
                VVent = false,
                V1 = false,
                V2 = false,
                V3 = false,
                V4 = false,
                V5 = false,
                V6 = true,
                IV = false,
            };
            var commMsg = ReqClient.SendAndReceive(MethodName.SetGasControlOutput_All, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 排气状况测试
        /// </summary>
        /// <returns></returns>
        public static bool VentSupplySourceTestPressure()
        {

            // A preset in the same way: everything zero or closed except V2.
            var sendMsg = new NngGasControlOutput()
            {
                VIn = 0,
                VOut = 0,
                Pump = 0,
                VVent = false,
                V1 = false,
                V2 = true,
                V3 = false,
                V4 = false,
                V5 = false,
                V6 = false,
                IV = false,
            };
            var commMsg = ReqClient.SendAndReceive(MethodName.SetGasControlOutput_All, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        #endregion 板卡动作 - For 气态

        #region 液态回路查看

        /// <summary>
        /// 进入液态回路详情
        /// </summary>
        /// <returns></returns>
        public static bool EntryLiquidCircuitInfo()
        {
            // Sends running mode 1, identical to the diagnostic, maintenance and calibration
            // entries.
            return SetLiveDataRunningMode(1);
        }

        /// <summary>
        /// 退出液态回路详情
        /// </summary>
        /// <returns></returns>
        public static bool ExitLiquidCircuitInfo()
        {
            // Sends running mode 0, identical to the other exits.
            return SetLiveDataRunningMode(0);
        }

        /// <summary>
        /// 设置液态回路详情VIso
        /// </summary>
        /// <param name="isOpen"></param>
        /// <returns></returns>
        public static bool SetLiquidCircuitViso(bool isOpen)
        {
            // The isolation valve state is wrapped in the generic boolean model.
            var sendMsg = new NngBooleanModel(isOpen);
            var commMsg = ReqClient.SendAndReceive(MethodName.SetLiquidCircuitViso, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 设置液态回路详情VinL
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool SetLiquidCircuitVInL(float value)
        {
            // Single circuit output sent as a float; the other circuit outputs are not restated.
            var sendMsg = new NngFloatModel(value);
            var commMsg = ReqClient.SendAndReceive(MethodName.SetLiquidCircuitVInL, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 设置液态回路详情VoutL
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool SetLiquidCircuitVOutL(float value)
        {
            // Single circuit output for VoutL, following the VinL pattern.
            var sendMsg = new NngFloatModel(value);
            var commMsg = ReqClient.SendAndReceive(MethodName.SetLiquidCircuitVOutL, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 设置液态回路详情VinH
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool SetLiquidCircuitVInH(float value)
        {
            // Single circuit output for VinH.
            var sendMsg = new NngFloatModel(value);
            var commMsg = ReqClient.SendAndReceive(MethodName.SetLiquidCircuitVInH, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 设置液态回路详情VoutH
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool SetLiquidCircuitVOutH(float value)
        {
            // Single circuit output for VoutH.
            var sendMsg = new NngFloatModel(value);
            var commMsg = ReqClient.SendAndReceive(MethodName.SetLiquidCircuitVOutH, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 设置液态回路详情PumpOut
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool SetLiquidCircuitPumpOut(float value)
        {
            // Single circuit output for the pump drive value.
            var sendMsg = new NngFloatModel(value);
            var commMsg = ReqClient.SendAndReceive(MethodName.SetLiquidCircuitPumpOut, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 设置液态回路详情PistonOut
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool SetLiquidCircuitPistonOut(float value)
        {
            // Single circuit output for the piston drive value.
            var sendMsg = new NngFloatModel(value);
            var commMsg = ReqClient.SendAndReceive(MethodName.SetLiquidCircuitPistonOut, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 开启VinL, VoutL
        /// </summary>
        /// <returns></returns>
        public static bool OpenVinLAndVoutL()
        {
            // Sends 1 for both VinL and VoutL in a single request, instead of two separate VInL
            // and VOutL calls.
            var sendMsg = new NngListFloatModel(new List<float>() { 1, 1 });
            var commMsg = ReqClient.SendAndReceive(MethodName.SetLiquidCircuitVinLAndVoutL, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        #endregion 液态回路查看

        #region 值步功能

        /// <summary>
        /// 载膨胀器执行启动或者停止
        /// </summary>
        /// <param name="isStart"></param>
        /// <returns></returns>
        public static bool SetLoadExpanderProcessStartOrStop(bool isStart)
        {
            // true starts and false stops the load expander process under one request key.
            var sendMsg = new NngBooleanModel(isStart);
            var commMsg = ReqClient.SendAndReceive(MethodName.SetLoadExpanderProcessStartOrStop, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 获取量程
        /// </summary>
        /// <returns></returns>
        public static NngRange GetValueStepModeRange()
        {
            // Typed query returning the range that applies to the value step mode.
            var commMsg = ReqClient.SendAndReceive(MethodName.GetValueStepModeRange, SerializeType.JsonSerialize);
            return commMsg.GetNngModel<NngRange>();
        }

        /// <summary>
        /// 设置步进大小
        /// </summary>
        /// <param name="stepValue"></param>
        /// <param name="pressureUnitId"></param>
        /// <returns></returns>
        public static bool SetValueStepModeStep(double stepValue, int pressureUnitId)
        {
            // The step size and its pressure unit travel together, so the same number means
            // different steps in different units.
            var sendMsg = new NngValueModeStepValue()
            {
                StepValue = stepValue,
                PressureUnitId = pressureUnitId,
            };
            var commMsg = ReqClient.SendAndReceive(MethodName.SetValueStepModeStep, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 去到下一个点
        /// </summary>
        /// <returns></returns>
        public static NngResultModel SetMoveToTheNext()
        {
            // Returns the result model, so callers see success and any detail for the move.
            var commMsg = ReqClient.SendAndReceive(MethodName.SetMoveToTheNext, SerializeType.JsonSerialize);
            return commMsg.GetNngModel<NngResultModel>();
        }

        /// <summary>
        /// 去到上一个点
        /// </summary>
        /// <returns></returns>
        public static NngResultModel SetMoveToThePrevious()
        {
            // Same result-model reply as moving to the next point.
            var commMsg = ReqClient.SendAndReceive(MethodName.SetMoveToThePrevious, SerializeType.JsonSerialize);
            return commMsg.GetNngModel<NngResultModel>();
        }

        /// <summary>
        /// 设置手动步进模式
        /// </summary>
        /// <param name="stepMode"></param>
        /// <returns></returns>
        public static bool SetManualStepMode(StepMode stepMode)
        {
            // The enum is sent as its integer value, unlike the mode setters that send names, so
            // reordering StepMode members changes what goes on the wire.
            var sendMsg = new NngIntgerModel()
            {
                IntgerValue = (int)stepMode,
            };
            var commMsg = ReqClient.SendAndReceive(MethodName.SetManualStepMode, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 获取自定义步进点信息
        /// </summary>
        /// <returns></returns>
        public static NngCustomStepPointsSetting GetCustomStepPointsSetting()
        {
            var commMsg = ReqClient.SendAndReceive(MethodName.GetCustomStepPointsSetting, SerializeType.JsonSerialize);
            // The null-conditional returns null for a null reply instead of throwing.
            return commMsg?.GetNngModel<NngCustomStepPointsSetting>();
        }

        /// <summary>
        /// 设置自定义步进的点
        /// </summary>
        /// <returns></returns>
        public static bool SetCustomStepPoints(NngCustomStepPoints points)
        {
            // The caller's points model is serialized as given.
            var commMsg = ReqClient.SendAndReceive(MethodName.SetCustomStepPoints, points, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        #endregion 值步功能

        #region 活塞器维护

        /// <summary>
        /// 进入活塞器维护模式
        /// </summary>
        /// <returns></returns>
        public static bool EntryPistonMaintenance()
        {
            // Sends running mode 1, like every other entry method.
            return SetLiveDataRunningMode(1);
        }

        /// <summary>
        /// 退出活塞器维护模式
        /// </summary>
        /// <returns></returns>
        public static bool ExitPistonMaintenance()
        {
            // Sends running mode 0, like every other exit method.
            return SetLiveDataRunningMode(0);
        }

        /// <summary>
        /// 设置 - 返回活塞
        /// </summary>
        /// <returns></returns>
        public static bool SetBoosterReturn()
        {
            // No payload; the request key alone commands the piston return.
            var commMsg = ReqClient.SendAndReceive(MethodName.SetBoosterReturn, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 设置 - 推动器前推锁定
        /// </summary>
        /// <returns></returns>
        public static bool SetForwardPush()
        {
            // No payload; the request key alone commands the forward push.
            var commMsg = ReqClient.SendAndReceive(MethodName.SetForwardPush, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 设置 - 推动器后拉锁定
        /// </summary>
        /// <returns></returns>
        public static bool SetReversePush()
        {
            // No payload; the request key alone commands the reverse push.
            var commMsg = ReqClient.SendAndReceive(MethodName.SetReversePush, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 设置 - 启动泵组
        /// </summary>
        /// <returns></returns>
        public static bool SetForwardStart()
        {
            // No payload; the request key alone starts the pump group.
            var commMsg = ReqClient.SendAndReceive(MethodName.SetForwardStart, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 设置 - 停止泵组
        /// </summary>
        /// <returns></returns>
        public static bool SetForwardStop()
        {
            // No payload; the request key alone stops the pump group.
            var commMsg = ReqClient.SendAndReceive(MethodName.SetForwardStop, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        #endregion 活塞器维护

        #region 自校准

        /// <summary>
        /// 进入自校准
        /// </summary>
        public static bool EntrySelfCalibration()
        {
            // Sends running mode 1, like every other entry method.
            return SetLiveDataRunningMode(1);
        }

        /// <summary>
        /// 退出自校准
        /// </summary>
        public static bool ExitSelfCalibration()
        {
            // Sends running mode 0, like every other exit method.
            return SetLiveDataRunningMode(0);
        }

        /// <summary>
        /// 开启阀门自校准
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        public static bool StartValvesSelfCalibration(NngCalibrationRole role)
        {
            // Calibration type 0 is the valve calibration in these wrappers; true starts it.
            return SetSelfCalibration((byte)0, true, role);
        }

        /// <summary>
        /// 停止阀门自校准
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        public static bool StopValvesSelfCalibration(NngCalibrationRole role)
        {
            // When the controller already reports CalibrationMeasure with progress at 100 or more,
            // stopping switches to measure with the default flags, which also updates the cache.
            // Otherwise a stop-calibration request is sent. For example, progress 100 leads to
            // SetMeasure and progress 99 leads to the stop request. This reads raw live data, so
            // it throws if none has arrived.
            if (NngControllerData.NngLiveData.ControlStatus == ControllerRunningStatus.CalibrationMeasure && NngControllerData.NngLiveData.ControlExecutinngProgress >= 100)
            {
                // Not forced, with status saved: the same values as SetMeasure's defaults.
                return SetMeasure(false, true);
            }
            // Type 0 with isStart false stops the valve calibration.
            return SetSelfCalibration((byte)0, false, role);
        }

        /// <summary>
        /// 开始液源模块自校准
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        public static bool StartLiquidSourceModuleCalibration(NngCalibrationRole role)
        {
            // Calibration type 1 is the liquid source module in these wrappers; true starts it.
            return SetSelfCalibration((byte)1, true, role);
        }

        /// <summary>
        /// 停止液源模块自校准
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        public static bool StopLiquidSourceModuleCalibration(NngCalibrationRole role)
        {
            // Same rule as the valve stop, but keyed to CalibrationPrepareMeasure: progress of 100
            // or more leads to a measure command instead of a stop request.
            if (NngControllerData.NngLiveData.ControlStatus == ControllerRunningStatus.CalibrationPrepareMeasure && NngControllerData.NngLiveData.ControlExecutinngProgress >= 100)
            {
                return SetMeasure(false, true);
            }
            // Type 1 with isStart false stops the liquid source module calibration.
            return SetSelfCalibration((byte)1, false, role);
        }

        /// <summary>
        /// 恢复阀门自校准的默认值
        /// </summary>
        /// <returns></returns>
        public static bool RestoreValvesSelfCalibration()
        {
            // Restores the defaults for type 0, the valve calibration.
            return RestoreSelfCalibration((byte)0);
        }

        /// <summary>
        /// 恢复液源模块自校准的默认值
        /// </summary>
        /// <returns></returns>
        public static bool RestoreLiquidSourceModuleCalibration()
        {
            // Restores the defaults for type 1, the liquid source module.
            return RestoreSelfCalibration((byte)1);
        }

        /// <summary>
        /// 设置阀门自校准日期
        /// </summary>
        /// <param name="role">操作角色</param>
        /// <param name="date"></param>
        /// <returns></returns>
        public static bool SetValvesSelfCalibrationDate(NngCalibrationRole role, DateTime date)
        {
            // Stores the date for type 0 under the given role.
            return SetSelfCalibrationDate((byte)0, role, date);
        }

        /// <summary>
        /// 设置液源模块自校准日期
        /// </summary>
        /// <param name="role">操作角色</param>
        /// <param name="date"></param>
        /// <returns></returns>
        public static bool SetLiquidSourceModuleCalibrationDate(NngCalibrationRole role, DateTime date)
        {
            // Stores the date for type 1 under the given role.
            return SetSelfCalibrationDate((byte)1, role, date);
        }

        /// <summary>
        /// 获取阀门自校准日期
        /// </summary>
        /// <param name="role">操作角色</param>
        /// <returns></returns>
        public static DateTime? GetValvesSelfCalibrationDate(NngCalibrationRole role)
        {
            // Reads the date for type 0; null when the reply holds no date.
            return GetSelfCalibrationDate((byte)0, role);
        }

        /// <summary>
        /// 获取液源模块自校准日期
        /// </summary>
        /// <param name="role">操作角色</param>
        /// <returns></returns>
        public static DateTime? GetLiquidSourceModuleCalibrationDate(NngCalibrationRole role)
        {
            // Reads the date for type 1; null when the reply holds no date.
            return GetSelfCalibrationDate((byte)1, role);
        }

        /// <summary>
        /// 液源模块自校准数据清除
        /// </summary>
        /// <returns></returns>
        public static bool SetLiquidSourceModelCalibrationDataClear(int role)
        {
            // The role is passed here as a plain int, while the other calibration calls take
            // NngCalibrationRole.
            var sendMsg = new NngIntgerModel(role);
            var commMsg = ReqClient.SendAndReceive(MethodName.SetLiquidSourceModelCalibrationDataClear, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 设置自校准
        /// </summary>
        /// <param name="selfCalibrationType">自校准项目</param>
        /// <param name="isStart">true-'开始'|false-结束'</param>
        /// <param name="role">操作角色</param>
        /// <returns></returns>
        private static bool SetSelfCalibration(byte selfCalibrationType, bool isStart, NngCalibrationRole role)
        {
            // Type, start or stop, and role go into one model, so start and stop share this
            // request key.
            var sendMsg = new NngSelfCalibration(selfCalibrationType, isStart, role);
            var commMsg = ReqClient.SendAndReceive(MethodName.SetSelfCalibration, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 恢复自校准的默认值
        /// </summary>
        /// <param name="selfCalibrationType">自校准项目</param>
        /// <returns></returns>
        private static bool RestoreSelfCalibration(byte selfCalibrationType)
        {
            // The type byte is widened to int in the integer model.
            var sendMsg = new NngIntgerModel(selfCalibrationType);
            var commMsg = ReqClient.SendAndReceive(MethodName.RestoreSelfCalibration, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 设置自校准日期
        /// </summary>
        /// <param name="selfCalibrationType"></param>
        /// <param name="role">操作角色</param>
        /// <param name="date"></param>
        /// <returns></returns>
        private static bool SetSelfCalibrationDate(byte selfCalibrationType, NngCalibrationRole role, DateTime date)
        {
            // Type, role and date travel together in one model.
            var sendMsg = new NngSelfCalibrationDate(selfCalibrationType, role, date);
            var commMsg = ReqClient.SendAndReceive(MethodName.SetSelfCalibrationDate, sendMsg, SerializeType.JsonSerialize);
            return ReqClient.AnalyzeBooleanMsg(commMsg);
        }

        /// <summary>
        /// 获取自校准日期
        /// </summary>
        /// <param name="selfCalibrationType"></param>
        /// <param name="role">操作角色</param>
        /// <returns></returns>
        private static DateTime? GetSelfCalibrationDate(byte selfCalibrationType, NngCalibrationRole role)
        {
            // The same date model is built without a date, used only as the query key.
            var sendMsg = new NngSelfCalibrationDate(selfCalibrationType, role);
            var commMsg = ReqClient.SendAndReceive(MethodName.GetSelfCalibrationDate, sendMsg, SerializeType.JsonSerialize);
            var date = commMsg.GetNngModel<NngSelfCalibrationDate>();
            // The null-conditional gives null when the reply has no model, and otherwise returns
            // the model's Date.
            return date?.Date;
        }

        #endregion 自校准

        #endregion DiagnosisAction
    }
}
