/*
 * Runs periodic fault checks for a gas pressure controller and turns each finding into an
 * XException. Initialize registers two InnerGasDiagnosis instances with DiagnosisMgr, one at 1000
 * ms and one at 5000 ms, and each carries one of the static check routines as its delegate. Each
 * routine reads the controller's gas board state: module online and over-range flags, abnormal
 * states in live data, and flags from BoardLiveDiagnosis. For every condition that holds, it looks
 * up a code/text pair and attaches formatted readings as parameters. Some short-interval checks
 * also put a controlling controller into measure mode. Both routines pass their findings to
 * AddOperationDiagnosisData, which packs them into one serialized operation-data record, and then
 * return the list.
 */
using IXVOTRA.BLL.Controller.Gas.Board;
using static IXVOTRA.BLL.Diagnosis.LiveDiagnosis;
using IXVOTRA.BLL.ExtInterface;
using IXVOTRA.Common;
using IXVOTRA.Common.Dictionary;
using IXVOTRA.Common.Protobuf;
using System.Text;
using Obdalio.Diagnosis;
using Obdalio.DotNetEx;
using Obdalio.Log;

namespace IXVOTRA.BLL.Controller.Gas
{
    public class GasDiagnosis
    {
        /// <summary>
        /// Each call builds two new diagnosis objects bound to the same controller and registers
        /// both. The first argument is stored as IntervalMilliseconds, so 1000 gives the short
        /// routine and 5000 gives the long one.
        /// </summary>
        public static void Initialize(GasController controller)
        {
            DiagnosisMgr.Register(new InnerGasDiagnosis(1000, controller, InnerGasDiagnosis.ExecuteWithShortInterval));//每1秒运行一次
            DiagnosisMgr.Register(new InnerGasDiagnosis(5000, controller, InnerGasDiagnosis.ExecuteWithLongInterval));//每5秒运行一次
        }
        /// <summary>
        /// 收集门户控制的诊断信息
        /// </summary>
        /// <param name="exceptions"></param>
        public static void AddOperationDiagnosisData(List<XException> exceptions)
        {
            // A null list makes the null-conditional comparison false, and so does an empty list.
            // A check pass with no findings therefore adds no operation-data record.
            if (exceptions?.Count > 0)
            {
                // Builds one string for all findings, in list order. Each finding is its error
                // code, then "&" and its comma-joined params if it has any, ending with ";". For
                // example, A with params "1" and "2" followed by B with none gives "A&1,2;B;".
                StringBuilder error = new StringBuilder();
                foreach (var exception in exceptions)
                {
                    error.Append(exception.ErrorCode);
                    if (exception?.Params?.Count > 0)
                    {
                        error.Append("&");
                        error.Append(string.Join(",", exception.Params));
                        error.Append(";");
                    }
                    else
                    {
                        error.Append(";");
                    }
                }
                // The joined text is wrapped in an OperationDiagnosis message so that it can be
                // protobuf-serialized as the record payload.
                Common.OperationDataModel.OperationDiagnosis operationDiagnosis = new Common.OperationDataModel.OperationDiagnosis();
                operationDiagnosis.Diagnosis = error.ToString();
                Common.OperationDataModel.OperationData operationData = new Common.OperationDataModel.OperationData();
                operationData.Type = Common.Enum.OperationDataType.Diagnosis;
                // The timestamp is the local clock as a string, in 24-hour time with milliseconds,
                // not a DateTime value.
                operationData.DateTime = DateTime.Now.ToString("yyyyMMdd HH:mm:ss.fff");
                // Data holds the serialized OperationDiagnosis, and Type marks the record as
                // diagnosis so it can be told apart from other operation data.
                operationData.Data = CommonMethod.ProtobufSerialize(operationDiagnosis);
                // Hands the record to the shared OperationDataManager entity, so every diagnosis
                // pass that has findings adds one record.
                OperatingData.OperationDataManager.Entity.AddOperationData(operationData);
            }
        }
        /// <summary>
        /// One registered diagnosis job. It pairs an interval with a controller and a check
        /// routine. Execute hands the instance itself to that routine, so the static routines reach
        /// the controller through their argument.
        /// </summary>
        public class InnerGasDiagnosis : IDiagnosisable
        {
            /// <summary>
            /// 是否已经发生过过压诊断事件，这个一般用于处理过压之后，中间的伴随过程中跟随出现的一些情况就不报警了；
            /// </summary>
            private static bool s_IsOverTargetTriggered = false;

            /// <summary>
            /// 诊断间隔
            /// </summary>
            public int IntervalMilliseconds { get; private set; }
            /// <summary>
            /// The controller whose gas board is inspected. It is set once in the constructor and
            /// read by both check routines.
            /// </summary>
            public GasController Controller { get; private set; }
            /// <summary>
            /// Re-reads the board's live-data exception object on every access, so each check sees
            /// what the board currently holds rather than a copy taken at construction.
            /// </summary>
            public Gas.Board.GasBoardLiveDataException Exception => Controller.GasBoard.Livedata.Exception;
            /// <summary>
            /// The check routine to run. It receives this instance, which is how a static routine
            /// gets at Controller and Exception.
            /// </summary>
            private Func<InnerGasDiagnosis, List<XException>> ExecuteHandle { get; set; }

            /// <summary>
            /// The interval is only stored here. The handler is not called until Execute runs.
            /// </summary>
            public InnerGasDiagnosis(int intervalMilliseconds, GasController controller, Func<InnerGasDiagnosis, List<XException>> executeHandle)
            {
                this.IntervalMilliseconds = intervalMilliseconds;
                Controller = controller;
                ExecuteHandle = executeHandle;
            }

            /// <summary>
            /// Callers always get a list. A null handler, or a handler that returns null, gives a
            /// new empty list instead.
            /// </summary>
            public List<XException> Execute()
            {
                return ExecuteHandle?.Invoke(this) ?? new List<XException>();
            }
            /// <summary>
            /// Clears the static flag. The flag is shared by every instance, so clearing it affects
            /// both registered jobs.
            /// </summary>
            public static void ResetOverTargetTriggeredFlag()
            {
                s_IsOverTargetTriggered = false;
            }
            /// <summary>
            /// Sets the same static flag that ResetOverTargetTriggeredFlag clears. The flag stays
            /// set until the reset is called.
            /// </summary>
            public static void SetOverTargetTriggeredFlag()
            {
                s_IsOverTargetTriggered = true;
            }
            /// <summary>
            /// 短间隔检测，比如1~2秒一次
            /// </summary>
            /// <param name="innerDiagnosis"></param>
            public static List<XException> ExecuteWithShortInterval(InnerGasDiagnosis innerDiagnosis)
            {
                // Findings are added in the order the checks appear below. That order is also the
                // order of entries in the diagnosis string built by AddOperationDiagnosisData.
                List<XException> exceptions = new List<XException>();
                var controller = innerDiagnosis.Controller;
                string target = XConvert.ToString(controller.TargetPressure, controller.Decimals, true);
                // Formats the controller's current pressure with controller.Decimals digits. The
                // EPM and supply checks below use this string, plus PressureUnitName, as their
                // first parameter.
                string pressure = XConvert.ToString(controller.Pressure, controller.Decimals, true);
                #region 诊断1000011：目标压力超压判断
                if ((s_IsOverTargetTriggered || innerDiagnosis.Controller.GasBoard.BoardLiveDiagnosis.IsTargetOverPressure)  //实时判断是否已经连续几次发生超指导事件
                    && innerDiagnosis.Controller.GasBoard.Feature.BoardCategory != Common.Enum.ControlBoardCategory.Simple_RACK)
                {
                }
                #endregion

                #region 诊断1000012：混合与低压量程模块位置异常
                // Mismatch between the positions of the mixed-range and low-range modules. Two
                // params are always added, IPMH range text first and IPML range text second. The
                // ?? "" keeps the count at two when a range text is null.
                if (controller.GasBoard.BoardLiveDiagnosis.IsHPMAndLPMPositonMismatch)
                {
                    var pair = GasDiagnosicException.GetPair(GasDiagnosicException.ERR_CODE_HPM_LPM_Mismatch);
                    XException xException = new XException(pair.Item1, pair.Item2, ExceptionLogLevel.Error, ExceptionLevel.Stop);
                    xException.AddParam(controller.GasBoard.IPMH.Channel.UnionRange.RangeText ?? "");
                    xException.AddParam(controller.GasBoard.IPML.Channel.UnionRange.RangeText ?? "");
                    exceptions.Add(xException);
                }

                #endregion

                #region 诊断1000013：低压量程模块超量程
                // The over-range alarm is raised only while the low-range module reports online,
                // so an offline module produces no finding even if its channel flag is set.
                if (controller.GasBoard.IPML.IsOnline) // 低压在线才可以诊断，这个在GB进线的位置很重要
                {
                    if (controller.GasBoard.IPML.Channel.IsOverRange)
                    {
                        var pair = GasDiagnosicException.GetPair(GasDiagnosicException.ERR_CODE_IPML_OverPressure_Alarm);
                        XException xException = new XException(pair.Item1, pair.Item2, ExceptionLogLevel.Error, ExceptionLevel.Stop);
                        // The reported reading is the channel's "Filtered" variable, rendered as
                        // its value text followed by its unit text, for example "12.5" and "kPa"
                        // give "12.5kPa".
                        var varlpm = controller.GasBoard.IPML.Channel.VarMgr["Filtered"];
                        xException.AddParam(varlpm.ValueText + varlpm.UnitText);
                        exceptions.Add(xException);
                    }
                }

                #endregion

                #region 诊断1000020：低压量程模块压力异常
                {
                    // This protection check reads the abnormal state in live data and does not
                    // depend on IPML.IsOnline, unlike the over-range alarm above. It raises
                    // Level3.
                    if (innerDiagnosis.Exception.PMLState == CommonAbnormalState.Overpressure)  //低压模块过压
                    {
                        var pair = GasDiagnosicException.GetPair(GasDiagnosicException.ERR_CODE_IPML_OverPressure_Protection);
                        XException xException = new XException(pair.Item1, pair.Item2, ExceptionLogLevel.Error, ExceptionLevel.Level3);
                        var varlpm = controller.GasBoard.IPML.Channel.VarMgr["Filtered"];
                        xException.AddParam(varlpm.ValueText + varlpm.UnitText);
                        exceptions.Add(xException);
                        // Measure mode is requested only while the controller is controlling. A
                        // pass made while control is already off adds the finding without calling
                        // SetMeasure.
                        if (innerDiagnosis.Controller.IsControlling)
                            innerDiagnosis.Controller.SetMeasure(true);//进入方式控制 测量模式
                    }
                }

                #endregion

                #region 诊断1000014：混合量程模块超量程
                // Same pattern as the low-range module: over-range is checked only while IPMH is
                // online. This alarm is raised at Level2 rather than Stop.
                if (controller.GasBoard.IPMH.IsOnline)  //增加IPMH是否在线
                {
                    if (controller.GasBoard.IPMH.Channel.IsOverRange)
                    {
                        var pair = GasDiagnosicException.GetPair(GasDiagnosicException.ERR_CODE_IPMH_OverPressure_Alarm);
                        XException xException = new XException(pair.Item1, pair.Item2, ExceptionLogLevel.Error, ExceptionLevel.Level2);
                        var varipm = controller.GasBoard.IPMH.Channel.VarMgr["Filtered"];
                        xException.AddParam(varipm.ValueText + varipm.UnitText);
                        exceptions.Add(xException);

                    }
                }
                #endregion

                #region 诊断1000015：混合量程模块压力异常
                {
                    // Mixed-range overpressure from live-data state. It raises Stop and, if
                    // control is active, switches the controller to measure mode like the other
                    // protection checks.
                    if (innerDiagnosis.Exception.PMHState == CommonAbnormalState.Overpressure) //混合量程模块，过压
                    {
                        var pair = GasDiagnosicException.GetPair(GasDiagnosicException.ERR_CODE_IPMH_OverPressure_Protection);
                        XException xException = new XException(pair.Item1, pair.Item2, ExceptionLogLevel.Error, ExceptionLevel.Stop);
                        var varipm = controller.GasBoard.IPMH.Channel.VarMgr["Filtered"];
                        xException.AddParam(varipm.ValueText + varipm.UnitText);
                        exceptions.Add(xException);
                        if (innerDiagnosis.Controller.IsControlling)
                            innerDiagnosis.Controller.SetMeasure(true);//进入方式控制 测量模式

                    }
                }
                #endregion

                #region 诊断1000016：电子压力模块超量程
                // The EPM alarm carries two params: the controller pressure in the controller's
                // unit first, then the module's own filtered reading in its own unit.
                if (controller.GasBoard.EPM.IsOnline)
                {
                    if (controller.GasBoard.EPM.Channel.IsOverRange)
                    {
                        var pair = GasDiagnosicException.GetPair(GasDiagnosicException.ERR_CODE_EPM_OverPressure_Alarm);
                        XException xException = new XException(pair.Item1, pair.Item2, ExceptionLogLevel.Error, ExceptionLevel.Level2);
                        xException.AddParam(pressure + controller.PressureUnitName);
                        var varethm = controller.GasBoard.EPM.Channel.VarMgr["Filtered"];
                        xException.AddParam(varethm.ValueText + varethm.UnitText);
                        exceptions.Add(xException);
                    }
                }
                #endregion

                #region 诊断1000021：电子压力模块压力异常
                {
                    // EPM overpressure protection. It has the same two params as the alarm above
                    // but level Stop, and it switches to measure mode while controlling.
                    if (innerDiagnosis.Exception.EXPAState == CommonAbnormalState.Overpressure)//电子压力模块，过压
                    {
                        var pair = GasDiagnosicException.GetPair(GasDiagnosicException.ERR_CODE_EPM_OverPressure_Protection);
                        XException xException = new XException(pair.Item1, pair.Item2, ExceptionLogLevel.Error, ExceptionLevel.Stop);
                        xException.AddParam(pressure + controller.PressureUnitName);
                        var varethm = controller.GasBoard.EPM.Channel.VarMgr["Filtered"];
                        xException.AddParam(varethm.ValueText + varethm.UnitText);
                        exceptions.Add(xException);
                        if (innerDiagnosis.Controller.IsControlling)
                            innerDiagnosis.Controller.SetMeasure(true);//进入方式控制 测量模式

                    }
                }
                #endregion

                #region 诊断1000022：大气参考模块超量程
                // The atmospheric reference module is checked only while online. Its over-range is
                // raised with the BPM protection code at Stop, with its filtered reading as the
                // only param.
                if (controller.GasBoard.ATMRefModule.IsOnline)
                {
                    if (controller.GasBoard.ATMRefModule.Channel.IsOverRange)
                    {
                        var pair = GasDiagnosicException.GetPair(GasDiagnosicException.ERR_CODE_BPM_OverPressure_Protection);
                        XException xException = new XException(pair.Item1, pair.Item2, ExceptionLogLevel.Error, ExceptionLevel.Stop);
                        var varAsp = controller.GasBoard.ATMRefModule.Channel.VarMgr["Filtered"];
                        xException.AddParam(varAsp.ValueText + varAsp.UnitText);
                        exceptions.Add(xException);
                    }
                }
                #endregion

                #region 诊断1000023：气源压力模块正压外部高压
                // Supply overpressure comes from the board's live-diagnosis flag, with no online
                // check. It raises Level2 with the positive supply module's filtered reading.
                if (innerDiagnosis.Controller.GasBoard.BoardLiveDiagnosis.IsSupplyOverPressure)   //气源压力模块正压高压
                {
                    var pair = GasDiagnosicException.GetPair(GasDiagnosicException.Erro_CODE_SupplyPM_OverPressure_Alarm);
                    XException xException = new XException(pair.Item1, pair.Item2, ExceptionLogLevel.Error, ExceptionLevel.Level2);
                    var varasp = controller.GasBoard.PositiveSupplyPM.Channel.VarMgr["Filtered"];
                    xException.AddParam(varasp.ValueText + varasp.UnitText);
                    exceptions.Add(xException);
                }
                #endregion

                #region 诊断1000024：气源压力模块压力异常
                {
                    // Positive supply overpressure taken from the live-data state. Params are the
                    // controller pressure and then the positive supply module's filtered reading.
                    // It switches to measure mode while controlling.
                    if (innerDiagnosis.Exception.SupplyPMState == CommonAbnormalState.Overpressure)//正压气源模块，过压
                    {
                        var pair = GasDiagnosicException.GetPair(GasDiagnosicException.Erro_CODE_SupplyPM_OverPressure_Protection);
                        XException xException = new XException(pair.Item1, pair.Item2, ExceptionLogLevel.Error, ExceptionLevel.Stop);
                        xException.AddParam(pressure + controller.PressureUnitName);
                        var vars = controller.GasBoard.PositiveSupplyPM.Channel.VarMgr["Filtered"];
                        xException.AddParam(vars.ValueText + vars.UnitText);
                        exceptions.Add(xException);
                        if (innerDiagnosis.Controller.IsControlling)
                            innerDiagnosis.Controller.SetMeasure(true);//进入方式控制 测量模式

                    }
                }
                #endregion

                #region 诊断1000026：真空压力模块压力异常
                {
                    // Vacuum module overpressure taken from the live-data state. It raises Stop
                    // with two params and, like the other protection checks, switches to measure
                    // mode while controlling.
                    if (innerDiagnosis.Exception.VacuumPMState == CommonAbnormalState.Overpressure)//真空压力模块，过压
                    {
                        var pair = GasDiagnosicException.GetPair(GasDiagnosicException.Erro_CODE_VacuumPM_OverPressure_Protection);
                        XException xException = new XException(pair.Item1, pair.Item2, ExceptionLogLevel.Error, ExceptionLevel.Stop);
                        xException.AddParam(pressure + controller.PressureUnitName);
                        var vars = controller.GasBoard.PositiveSupplyPM.Channel.VarMgr["Filtered"];
                        xException.AddParam(vars.ValueText + vars.UnitText);
                        exceptions.Add(xException);
                        if (innerDiagnosis.Controller.IsControlling)
                            innerDiagnosis.Controller.SetMeasure(true);//进入方式控制 测量模式

                    }
                }
                #endregion

                #region 需要自动调节
                {
                    // Raised with no params when live data flags that auto-tune is needed.
                    if (innerDiagnosis.Exception.NeedAutoTune)
                    {
                        var pair = GasDiagnosicException.GetPair(GasDiagnosicException.Erro_CODE_NeedAutoTune);
                        XException xException = new XException(pair.Item1, pair.Item2, ExceptionLogLevel.Error, ExceptionLevel.Stop);
                        exceptions.Add(xException);

                    }
                }
                #endregion
                #region 411 不建议自动调节总量程
                {
                    // Comparing with true treats a null controller or board as false, so this
                    // check adds nothing rather than throwing when the chain is null.
                    if(controller?.GasBoard?.IsOverAutoTunningURV == true)
                    {
                        var pair = GasDiagnosicException.GetPair(GasDiagnosicException.Erro_CODE_OverAutoTunningURV);
                        XException xException = new XException(pair.Item1, pair.Item2, ExceptionLogLevel.Error, ExceptionLevel.Level2);
                        exceptions.Add(xException);
                    }
                }
                #endregion
                // Findings are recorded as operation data before they are returned, so a condition
                // that persists is recorded again on every one-second pass.
                AddOperationDiagnosisData(exceptions);//收集门户控制的诊断信息
                return exceptions;
            }
            /// <summary>
            /// 长间隔检测，比如采集到5~10组一次，或者大于5秒一次
            /// </summary>
            /// <param name="innerDiagnosis"></param>
            public static List<XException> ExecuteWithLongInterval(InnerGasDiagnosis innerDiagnosis)
            {
                List<XException> exceptions = new List<XException>();
                var controller = innerDiagnosis.Controller;
                // Unlike the short routine, these strings come from the board's raw kPa live data,
                // converted into controller.PressureUnit by Board.UnitConvertFromKPa and then
                // formatted with controller.Decimals.
                string target = XConvert.ToString(controller.Board.UnitConvertFromKPa(controller.GasBoard.Livedata.Target, controller.PressureUnit), controller.Decimals, true);
                string pressure = XConvert.ToString(controller.Board.UnitConvertFromKPa(controller.GasBoard.Livedata.Pressure, controller.PressureUnit), controller.Decimals, true);
                // The positive supply (psupply) and vacuum supply (vsupply) readings are converted
                // the same way. Each check below appends only the readings its message needs.
                string psupply = XConvert.ToString(controller.Board.UnitConvertFromKPa(controller.GasBoard.Livedata.PSupply_kPa, controller.PressureUnit), controller.Decimals, true);
                string vsupply = XConvert.ToString(controller.Board.UnitConvertFromKPa(controller.GasBoard.Livedata.VSupply_kPa, controller.PressureUnit), controller.Decimals, true);

                #region 诊断1001001：有气源，但从控制点升控到目标点
                // Control is unstable while supply is sufficient. It raises Level1 with target
                // then pressure, each followed by PressureUnitName.
                if (innerDiagnosis.Controller.GasBoard.BoardLiveDiagnosis.IsControlUnstableWithSupplyEnough)  //控制不稳定，供气够
                {
                    var pair = GasDiagnosicException.GetPair(GasDiagnosicException.ERR_CODE_Control_Unstable);
                    XException xException = new XException(pair.Item1, pair.Item2, ExceptionLogLevel.Error, ExceptionLevel.Level1);
                    xException.AddParam(target + controller.PressureUnitName);
                    xException.AddParam(pressure + controller.PressureUnitName);
                    exceptions.Add(xException);
                }
                #endregion

                #region 诊断1001002：从控制点(正压气源余压）升控到目标点异常
                // Control is unstable with too little S1 supply. It adds the positive supply
                // reading as a third param after target and pressure.
                if (innerDiagnosis.Controller.GasBoard.BoardLiveDiagnosis.IsControlUnstableWithS1NotEnough)
                {
                    var pair = GasDiagnosicException.GetPair(GasDiagnosicException.ERR_CODE_Control_Unstable_S1NotEnuough);
                    XException xException = new XException(pair.Item1, pair.Item2, ExceptionLogLevel.Error, ExceptionLevel.Stop);
                    xException.AddParam(target + controller.PressureUnitName);
                    xException.AddParam(pressure + controller.PressureUnitName);
                    xException.AddParam(psupply + controller.PressureUnitName);
                    exceptions.Add(xException);
                }
                #endregion

                #region 诊断1001002：从控制点(正压气源压力）升控到目标点异常

                // Control is unstable with too little S2 supply. This is the only long-interval
                // check with four params: target, pressure, positive supply, then vacuum supply.
                if (innerDiagnosis.Controller.GasBoard.BoardLiveDiagnosis.IsControlUnstableWithS2NotEnough)
                {
                    var pair = GasDiagnosicException.GetPair(GasDiagnosicException.ERR_CODE_Control_Unstable_S2NotEnuough);
                    XException xException = new XException(pair.Item1, pair.Item2, ExceptionLogLevel.Error, ExceptionLevel.Stop);
                    xException.AddParam(target + controller.PressureUnitName);
                    xException.AddParam(pressure + controller.PressureUnitName);
                    xException.AddParam(psupply + controller.PressureUnitName);
                    xException.AddParam(vsupply + controller.PressureUnitName);
                    exceptions.Add(xException);
                }
                #endregion

                #region 诊断1001003：有S1气源，但升压不到目标点压力
                // Pressure rise cannot reach the target although S1 is sufficient. Params are
                // target, pressure and positive supply.
                if (innerDiagnosis.Controller.GasBoard.BoardLiveDiagnosis.IsTargetUnreachableInPressureRiseWithS1Enough) //空压机打压慢
                {
                    var pair = GasDiagnosicException.GetPair(GasDiagnosicException.ERR_CODE_Target_Unreachable_Rise_S1Enough);
                    XException xException = new XException(pair.Item1, pair.Item2, ExceptionLogLevel.Error, ExceptionLevel.Stop);
                    xException.AddParam(target + controller.PressureUnitName);
                    xException.AddParam(pressure + controller.PressureUnitName);
                    xException.AddParam(psupply + controller.PressureUnitName);
                    exceptions.Add(xException);
                }
                #endregion

                #region 诊断1001004：无S1气源，但升压不到目标点压力
                // Pressure rise cannot reach the target with S1 insufficient. It has the same
                // three params as the S1-sufficient case but its own code.
                if (innerDiagnosis.Controller.GasBoard.BoardLiveDiagnosis.IsTargetUnreachableInPressureRiseWithS1NotEnough)  //空压机打压慢
                {
                    var pair = GasDiagnosicException.GetPair(GasDiagnosicException.ERR_CODE_Target_Unreachable_Rise_S1NotEnough);
                    XException xException = new XException(pair.Item1, pair.Item2, ExceptionLogLevel.Error, ExceptionLevel.Stop);
                    xException.AddParam(target + controller.PressureUnitName);
                    xException.AddParam(pressure + controller.PressureUnitName);
                    xException.AddParam(psupply + controller.PressureUnitName);
                    exceptions.Add(xException);
                }
                #endregion
                #region 诊断1001005：负压高，打压慢
                // Pressure rise is blocked by high negative pressure. The third param is the
                // vacuum supply reading rather than the positive one.
                if (innerDiagnosis.Controller.GasBoard.BoardLiveDiagnosis.IsTargetUnreachableInPressureRiseWithNegative)  //负压过高，打压慢
                {
                    var pair = GasDiagnosicException.GetPair(GasDiagnosicException.ERR_CODE_Target_Unreachable_Rise_Negative);
                    XException xException = new XException(pair.Item1, pair.Item2, ExceptionLogLevel.Error, ExceptionLevel.Stop);
                    xException.AddParam(target + controller.PressureUnitName);
                    xException.AddParam(pressure + controller.PressureUnitName);
                    xException.AddParam(vsupply + controller.PressureUnitName);
                    exceptions.Add(xException);
                }
                #endregion
                #region 诊断1001006：高压高，打压慢
                // Pressure drop is blocked by positive pressure. The code depends on the extension
                // interface running mode: GX_LineAndROOT selects the CPS-uninstall code, and any
                // other mode keeps the default.
                if (innerDiagnosis.Controller.GasBoard.BoardLiveDiagnosis.IsTargetUnreachableInPressureDropWithPositive)
                {
                    int tmpCode = GasDiagnosicException.ERR_CODE_Target_Unreachable_Drop_Positive;//默认传GX
                    if (ExtendInterfaceService.Instance.CPSInterface.RunningMode.Mode == Common.Enum.ExtendInterfaceRunningMode.GX_LineAndROOT)
                        tmpCode = GasDiagnosicException.ERR_CODE_Target_Unreachable_Drop_CPS_Uninstall;

                    var pair = GasDiagnosicException.GetPair(tmpCode);
                    XException xException = new XException(pair.Item1, pair.Item2, ExceptionLogLevel.Error, ExceptionLevel.Stop);
                    xException.AddParam(target + controller.PressureUnitName);
                    xException.AddParam(pressure + controller.PressureUnitName);
                    exceptions.Add(xException);
                }
                #endregion

                #region 诊断1001007：有负压气源，目标点压力降不到
                // Pressure drop cannot reach the target with S2 insufficient. Params are target,
                // pressure and vacuum supply.
                if (innerDiagnosis.Controller.GasBoard.BoardLiveDiagnosis.IsTargetUnreachableInPressureDropWithS2NotEnough)
                {
                    var pair = GasDiagnosicException.GetPair(GasDiagnosicException.ERR_CODE_Target_Unreachable_Drop_S2NotEnough);
                    XException xException = new XException(pair.Item1, pair.Item2, ExceptionLogLevel.Error, ExceptionLevel.Stop);
                    xException.AddParam(target + controller.PressureUnitName);
                    xException.AddParam(pressure + controller.PressureUnitName);
                    xException.AddParam(vsupply + controller.PressureUnitName);
                    exceptions.Add(xException);
                }
                #endregion

                #region 诊断1001008：有负压气源,目标点压力降不到
                // Pressure drop cannot reach the target although S2 is sufficient. It has the same
                // params as the insufficient case but a different code.
                if (innerDiagnosis.Controller.GasBoard.BoardLiveDiagnosis.IsTargetUnreachableInPressureDropWithS2Enough)
                {
                    var pair = GasDiagnosicException.GetPair(GasDiagnosicException.ERR_CODE_Target_Unreachable_Drop_S2Enough);
                    XException xException = new XException(pair.Item1, pair.Item2, ExceptionLogLevel.Error, ExceptionLevel.Stop);
                    xException.AddParam(target + controller.PressureUnitName);
                    xException.AddParam(pressure + controller.PressureUnitName);
                    xException.AddParam(vsupply + controller.PressureUnitName);
                    exceptions.Add(xException);
                }
                #endregion

                #region 诊断1001009：控制达不到控制保护点，压力达保护点丢控
                if (innerDiagnosis.Controller.GasBoard.BoardLiveDiagnosis.IsTargetUnreachedProtection)
                {
                }
                #endregion
                #region 诊断1001010：放气异常，快速放气压力无变化

                // Vent pressure falls too slowly. This check is skipped on Simple_RACK boards.
                // Like the drop check above, GX_LineAndROOT mode switches the code to the
                // CPS-uninstall variant.
                if (innerDiagnosis.Controller.GasBoard.BoardLiveDiagnosis.IsVentAbnormal_PressureDropSlow && innerDiagnosis.Controller.GasBoard.Feature.BoardCategory != Common.Enum.ControlBoardCategory.Simple_RACK)
                {
                    int tmpCode = GasDiagnosicException.ERR_CODE_Vent_Valve_Abnormal;//默认传GX
                    if (ExtendInterfaceService.Instance.CPSInterface.RunningMode.Mode == Common.Enum.ExtendInterfaceRunningMode.GX_LineAndROOT)
                        tmpCode = GasDiagnosicException.ERR_CODE_Vent_CPS_Uninstall;

                    var pair = GasDiagnosicException.GetPair(tmpCode);
                    XException xException = new XException(pair.Item1, pair.Item2, ExceptionLogLevel.Error, ExceptionLevel.Stop);
                    xException.AddParam(pressure + controller.PressureUnitName);
                    exceptions.Add(xException);
                }
                #endregion
                #region 诊断1001011：放气阀异常，放气压力无变化
                // Vent valve abnormal. It is also skipped on Simple_RACK, but it always uses the
                // vent valve code whatever the running mode.
                if (innerDiagnosis.Controller.GasBoard.BoardLiveDiagnosis.IsVentAbnormal_VentValveAbnormal && innerDiagnosis.Controller.GasBoard.Feature.BoardCategory != Common.Enum.ControlBoardCategory.Simple_RACK)
                {
                    int tmpCode = GasDiagnosicException.ERR_CODE_Vent_Valve_Abnormal;//默认传GX
                    var pair = GasDiagnosicException.GetPair(tmpCode);
                    XException xException = new XException(pair.Item1, pair.Item2, ExceptionLogLevel.Error, ExceptionLevel.Stop);
                    xException.AddParam(pressure + controller.PressureUnitName);
                    exceptions.Add(xException);
                }
                #endregion
                #region 诊断1001012：正压气源欠压
                // Positive supply is insufficient. The only param is the current pressure in the
                // controller's unit.
                if (innerDiagnosis.Controller.GasBoard.BoardLiveDiagnosis.IsPSupplyInsufficient)
                {
                    int tmpCode = GasDiagnosicException.Erro_CODE_PSupplyInsufficient;
                    var pair = GasDiagnosicException.GetPair(tmpCode);
                    XException xException = new XException(pair.Item1, pair.Item2, ExceptionLogLevel.Error, ExceptionLevel.Stop);
                    xException.AddParam(pressure + controller.PressureUnitName);
                    exceptions.Add(xException);
                }
                #endregion

                #region 诊断1001013：负压气源欠压
                // Vacuum supply is insufficient. It carries the same single pressure param as the
                // positive supply case.
                if (innerDiagnosis.Controller.GasBoard.BoardLiveDiagnosis.IsVSupplyInsufficient)
                {
                    int tmpCode = GasDiagnosicException.Erro_CODE_VSupplyInsufficient;
                    var pair = GasDiagnosicException.GetPair(tmpCode);
                    XException xException = new XException(pair.Item1, pair.Item2, ExceptionLogLevel.Error, ExceptionLevel.Stop);
                    xException.AddParam(pressure + controller.PressureUnitName);
                    exceptions.Add(xException);
                }
                #endregion
                
                #region 诊断1001015：泵电流过大
                // Reads the same live-data exception object as innerDiagnosis.Exception. This
                // check is logged at Warn instead of Error, at Level2.
                if (innerDiagnosis.Controller.GasBoard.Livedata.Exception.PumpOverCurrent)
                {
                    int tmpCode = GasDiagnosicException.Erro_CODE_PumpOverCurrent;
                    var pair = GasDiagnosicException.GetPair(tmpCode);
                    XException xException = new XException(pair.Item1, pair.Item2, ExceptionLogLevel.Warn, ExceptionLevel.Level2);
                    // If any link in the null-conditional chain is null, the interpolation renders
                    // an empty value, so the param becomes just "A" instead of throwing.
                    xException.AddParam($"{innerDiagnosis.Controller?.GasBoard?.Livedata.CurrentData?.PumpBlockingsCurrent}A");//请检查主机背后板的泵接线
                    exceptions.Add(xException);
                }
                #endregion

                // Same recording step as the short routine, with findings recorded on every
                // five-second pass that finds a condition.
                AddOperationDiagnosisData(exceptions);//收集门户控制的诊断信息
                return exceptions;
            }
            
        }
    }
}
