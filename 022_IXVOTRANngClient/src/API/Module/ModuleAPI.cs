/*
 * Wraps module, range, unit and calibration requests as static calls. Each method packs its
 * arguments into a request model and sends it with ReqClient.SendAndReceive under a MethodName.
 * The reply is then either decoded into a typed model with GetNngModel or reduced to a bool with
 * ReqClient.AnalyzeBooleanMsg. The class keeps no state and enforces no order between calls,
 * including calibration calls such as CalStart, WriteCalPoint, CalSubmitWithDate and CalAbort.
 * RegisterPressureCustomUnits is the only method that works locally: it turns a custom pressure
 * unit list into PressureUnit objects and replaces the locally registered custom units.
 */
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngComm.BusinessModel.Module;
using Obdalio.Core;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm;
using Obdalio.Message.NNG.CommMsg;
using Obdalio.Message.NNG.Serialization;

namespace IXVOTRA.NngClient.API.Module
{
    /// <summary>
    /// A static class with no fields, so nothing carries over from one call to the next; its
    /// methods group into unit settings, custom pressure units, range settings, module selection
    /// and calibration.
    /// </summary>
    public class ModuleAPI
    {
        #region 通用的
        #region 1、 单位设置

        /// <summary>
        /// 获取当前范围可用的单位
        /// </summary>
        /// <returns></returns>
        public static NngUnits GetCurrentRangeUnits()
        {
            // No payload is sent, so the reply reflects whichever range the remote side treats as
            // current when the call arrives.
            var msg = ReqClient.SendAndReceive(MethodName.GetCurrentRangeUnits);
            // GetNngModel decodes the reply into NngUnits, the same reply type that GetRangeUnits,
            // GetRateUnits and GetTUnits return.
            return msg.GetNngModel<NngUnits>();
        }

        /// <summary>
        /// 设置当前模块的单位
        /// </summary>
        /// <param name="unitId"></param>
        /// <returns></returns>
        public static bool SetCurrentRangeUnit(int unitId)
        {
            // The unit id is wrapped in NngIntgerModel, the integer carrier also used here for
            // module indexes; the result is the bool from AnalyzeBooleanMsg rather than a typed
            // reply.
            NngIntgerModel param = new(unitId);
            var msg = ReqClient.SendAndReceive(MethodName.SetCurrentRangeUnit, param);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// 设置所有的等待测量模块的单位
        /// </summary>
        /// <param name="unitId"></param>
        /// <returns></returns>
        public static bool SetRangeUnitForAllModule(int unitId)
        {
            // Same payload as SetCurrentRangeUnit; only the MethodName differs, so the remote side
            // alone decides which modules the unit is applied to.
            NngIntgerModel param = new(unitId);
            var msg = ReqClient.SendAndReceive(MethodName.SetRangeUnitForAllModule, param);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// 获取指定范围的可用单位
        /// </summary>
        /// <param name="rangeId"></param>
        /// <returns></returns>
        public static NngUnits GetRangeUnits(string rangeId)
        {
            // rangeId goes out unchanged in NngStringModel with no local check, so an unknown id
            // is left for the remote side to judge.
            NngStringModel param = new(rangeId);
            var msg = ReqClient.SendAndReceive(MethodName.GetRangeUnits, param);
            return msg.GetNngModel<NngUnits>();
        }

        /// <summary>
        /// 设置指定范围的单位
        /// </summary>
        /// <param name="rangeId"></param>
        /// <param name="unitId"></param>
        /// <returns></returns>
        public static bool SetRangeUnit(string rangeId, int unitId)
        {
            // Range and unit travel together in one NngSetUnit, so the pairing reaches the remote
            // side as a single request.
            NngSetUnit param = new();
            param.RangeId = rangeId;
            param.UnitId = unitId;
            var msg = ReqClient.SendAndReceive(MethodName.SetRangeUnit, param);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// 获取当前测量范围小数点设置
        /// </summary>
        /// <returns></returns>
        public static int GetCurrentRangeDecimals()
        {
            var msg = ReqClient.SendAndReceive(MethodName.GetCurrentRangeDecimals);
            // Only IntgerValue of the decoded reply is returned, so the caller gets a bare
            // decimals count with no separate success flag.
            return msg.GetNngModel<NngIntgerModel>().IntgerValue;
        }
        #endregion

        #region 2 自定义压力单位
        /// <summary>
        /// 获取自定义压力单位
        /// </summary>
        /// <returns></returns>
        public static NngCustomPressureUnitList? GetCustomPressurUnitList()
        {
            
            // The null-conditional makes a null reply yield null rather than throw, which is why
            // the return type is nullable; the result has the shape that
            // RegisterPressureCustomUnits accepts.
            return ReqClient.SendAndReceive(MethodName.GetCurrentPressureUnitList)?.GetNngModel<NngCustomPressureUnitList>();
        }


        /// <summary>
        /// 设置自定义压力单位列表
        /// </summary>
        /// <param name="id">设置的单位id</param>
        /// <param name="refid">参考单位id</param>
        /// <param name="name">名称</param>
        /// <param name="factor">自定义单位值</param>
        /// <param name="reffactor">参考单位值</param>
        /// <returns></returns>
        public static NngResultModel SetCustomPressurUnit(int id, int refid, string name, double factor, double reffactor)
        {

            // Factor and RefFactor describe the custom unit against the reference unit RefId;
            // RegisterPressureCustomUnits later uses Factor divided by RefFactor, so Factor 2 with
            // RefFactor 1 gives 2.
            var param = new NngCustomPressureUnit
            {
                Factor = factor,
                Id = id,
                Name = name,
                RefId = refid,
                RefFactor = reffactor,
            };

            var msg = ReqClient.SendAndReceive(MethodName.SetCustomPressureUnit, param);

            // Unlike most setters here, this returns the decoded NngResultModel instead of a bool,
            // so the caller sees whatever detail the remote side puts in the result.
            return msg.GetNngModel<NngResultModel>();
        }
        #endregion

        #region 3 配置中心中对应的单位转换，目前流速和温度使用

        /// <summary>
        /// 获取流速单位列表
        /// </summary>
        /// <returns></returns>
        public static NngUnits GetRateUnits()
        {
            // The reply is decoded inline; the rate and temperature calls use the
            // configuration-center unit set rather than the range-based unit calls above.
            return ReqClient.SendAndReceive(MethodName.GetRateUnit).GetNngModel<NngUnits>();
        }

        /// <summary>
        /// 获取温度单位列表
        /// </summary>
        /// <returns></returns>
        public static NngUnits GetTUnits()
        {
            // Same pattern as GetRateUnits, sent under the temperature unit MethodName.
            return ReqClient.SendAndReceive(MethodName.GetTUnits).GetNngModel<NngUnits>();
        }

        /// <summary>
        /// 设置流速默认单位
        /// </summary>
        /// <returns></returns>
        public static bool SetRateUnits(string id)
        {
            var param = new NngSetupParameters();
            // The id is sent under the key "Id" in a generic parameter dictionary, so that key
            // spelling is part of the request; the id is a string here, while range unit ids
            // elsewhere are ints.
            param.Parameters["Id"] = id;
            var msg = ReqClient.SendAndReceive(MethodName.SetRateUnit, param);
            return ReqClient.AnalyzeBooleanMsg(msg);

        }

        /// <summary>
        /// 设置温度默认单位
        /// </summary>
        /// <returns></returns>
        public static bool SetTUnits(string id)
        {
            // Identical to SetRateUnits except for the MethodName; both put the id under the same
            // "Id" key.
            var param = new NngSetupParameters();
            param.Parameters["Id"] = id;
            var msg = ReqClient.SendAndReceive(MethodName.SetTUnit, param);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }
        #endregion

        /// <summary>
        /// 注册压力单位类别到单位模块
        /// </summary>
        /// <returns></returns>
        public static bool RegisterPressureCustomUnits(NngCustomPressureUnitList nngCustomPressureUnitList)
        {
            // A null list returns false before anything is touched, so the currently registered
            // custom units stay as they are.
            if (nngCustomPressureUnitList == null) 
                return false;

            // Existing custom units are removed before the list is checked, so a list whose List
            // is null or empty still clears all custom units, and the method returns true.
            PressureUnit.RemoveCustomUnits();
            if (nngCustomPressureUnitList.List != null && nngCustomPressureUnitList.List.Count > 0) { 

                List<PressureUnit> customUnits = new ();
                foreach (var unit in nngCustomPressureUnitList.List) {
                    // The reference unit is looked up by RefId and cast to PressureUnit; if the
                    // cast throws, the method exits before RegisterCustomUnits runs, after the old
                    // custom units have already been removed.
                    var refUnit = (PressureUnit)Obdalio.Core.Units.GetUnitById(unit.RefId);
                    // The scale passed is Factor / RefFactor in double arithmetic, e.g. Factor
                    // 1000 with RefFactor 1 gives 1000; a RefFactor of 0 gives infinity or NaN
                    // rather than an exception. Id is narrowed to short, so ids outside the short
                    // range do not keep their value.
                    customUnits.Add(new PressureUnit((short)unit.Id, unit.Name, refUnit, unit.Factor / unit.RefFactor) { IsCustomized = true });
                }
                // All new units are registered in one call, from an array kept in the same order
                // as the received list.
                PressureUnit.RegisterCustomUnits(customUnits.ToArray());
            }

            // true means only that the local registration ran; nothing is sent to the remote side
            // in this method.
            return true;
        }
        #endregion

        #region 量程
        /// <summary>
        /// 获取测量设置信息
        /// </summary>
        /// <returns></returns>
        public static NngMeasureSetupInfo GetMeasureSetupInfo(string rangeId)
        {
            // Reads the measurement setup for one range; the SetRange* calls below each send one
            // group of settings for a range.
            NngStringModel param = new(rangeId);
            var msg = ReqClient.SendAndReceive(MethodName.GetMeasureSetupInfo, param);
            return msg.GetNngModel<NngMeasureSetupInfo>();
        }

        /// <summary>
        /// 设置测量设置精度
        /// </summary>
        /// <param name="rangeId">量程Id</param>
        /// <param name="resolution">测量单元的分辨率</param>
        /// <returns></returns>
        public static bool SetRangeResolution(string rangeId, int resolution)
        {
            // Resolution is an int passed straight through; no range check happens locally.
            NngSetResolution param = new();
            param.RangeId = rangeId;
            param.Resolution = resolution;
            var msg = ReqClient.SendAndReceive(MethodName.SetRangeResolution, param);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// 设置高度修正
        /// </summary>
        /// <param name="rangeId">量程Id</param>
        /// <param name="enabled">true代表打开，false代表关闭</param>
        /// <param name="isMetric">是否使用国际米制，true代表用国际米制，false代表用美制</param>
        /// <param name="height">高度</param>
        /// <param name="density">密度</param>
        /// <param name="gravity">重力加速度</param>
        /// <param name="temperature">温度值</param>
        /// <param name="temperatureUnitId">温度值的单位，要基于以下所提供的单位列表列表GettempUnits接口</param>
        /// <returns></returns>
        public static bool SetRangeHeightCorrection(string rangeId, bool enabled, bool isMetric, double height, double density, double gravity, double temperature, int temperatureUnitId)
        {
            // All correction inputs travel in one NngHeightCorrection; the temperature unit id is
            // an int meant to come from a temperature unit list such as the one GetTUnits returns.
            NngHeightCorrection param = new();
            param.Enabled = enabled;
            param.IsMetric = isMetric;
            param.Height = height;
            param.Density = density;
            param.Gravity = gravity;
            param.Temperature = temperature;
            param.TemperatureUnitId = temperatureUnitId;
            var msg = ReqClient.SendAndReceive(MethodName.SetHeightCorrection, param);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// 设置滤波
        /// </summary>
        /// <param name="rangeId">量程Id</param>
        /// <param name="enabled">true代表打开，false代表关闭</param>
        /// <param name="filterType">过滤类型，0，1，2,3</param>
        /// <param name="firstOrderFilterFactor">一阶段滤波因子</param>
        /// <param name="filterTime">滤波时间</param>
        /// <returns></returns>
        public static bool SetRangeFilter(string rangeId, bool enabled, NngFilterType filterType, double firstOrderFilterFactor, int filterTime)
        {
            // FirstOrderFilterFactor and FilterTime are always both sent, whatever FilterType is
            // chosen, so the remote side decides which of them applies.
            NngFilter param = new();
            param.RangeId = rangeId;
            param.Enabled = enabled;
            param.FilterType = filterType;
            param.FirstOrderFilterFactor = firstOrderFilterFactor;
            param.FilterTime = filterTime;
            var msg = ReqClient.SendAndReceive(MethodName.SetRangeFilter, param);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// 设置皮重(TARE)
        /// </summary>
        /// <param name="rangeId">量程Id</param>
        /// <param name="enabled">true代表打开，false代表关闭</param>
        /// <param name="tareValue">TARE值</param>
        /// <param name="tareUnitId">TARE值的单位，单位参考测量单位设置接口</param>
        /// <returns></returns>
        public static bool SetRangeTare(string rangeId, bool enabled, double tareValue, int tareUnitId)
        {
            // The tare value and its unit id travel together in NngTare, so the value is only
            // meaningful alongside that unit id.
            NngTare param = new();
            param.Enabled = enabled;
            param.TareValue = tareValue;
            param.TareUnitId = tareUnitId;
            var msg = ReqClient.SendAndReceive(MethodName.SetTare, param);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// 设置测量稳定性
        /// </summary>
        /// <param name="rangeId">量程Id</param>
        /// <param name="enabled">true代表打开，false代表关闭</param>
        /// <param name="isStabilityValueInPercent">true代表稳定性数值设置为量程的百分比，false代表为用户设置的数据大小</param>
        /// <param name="stabilityValueInPercent">量程稳定百分比</param>
        /// <param name="stabilityValue">稳定性数值</param>
        /// <param name="stabilityUnitId">稳定性数值单位，要基于以下所提供的单位列表</param>
        /// <param name="stabilityTime">稳定性时间</param>
        /// <returns></returns>
        public static bool SetRangeStability(string rangeId, bool enabled, bool isStabilityValueInPercent, double stabilityValueInPercent, double stabilityValue, int stabilityUnitId, int stabilityTime)
        {
            // The percent value and the absolute stability value are always both sent; per the
            // parameter docs, IsStabilityValueInPercent tells the remote side which one to use.
            NngMeasureStability param = new();
            param.RangeId = rangeId;
            param.Enabled = enabled;
            param.IsStabilityValueInPercent = isStabilityValueInPercent;
            param.StabilityValueInPercent = stabilityValueInPercent;
            param.StabilityValue = stabilityValue;
            param.StabilityUnitId = stabilityUnitId;
            param.StabilityTime = stabilityTime;
            var msg = ReqClient.SendAndReceive(MethodName.SetStability, param);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        #endregion

        #region 模块

        /// <summary>
        /// 通过index获取Module 信息
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public static NngModuleInfo GetModuleInfoByIndex(int index)
        {
            // The index is wrapped in NngIntgerModel and no bounds check happens here.
            NngIntgerModel param = new(index);
            var msg = ReqClient.SendAndReceive(MethodName.GetModuleInfoByIndex, param);
            return msg.GetNngModel<NngModuleInfo>();
        }

        /// <summary>
        /// 设置Module信息
        /// </summary>
        /// <param name="moduleInfo"></param>
        /// <returns></returns>
        public static bool SetModuleInfoByIndex(NngModuleInfo moduleInfo)
        {
            // The whole NngModuleInfo is sent as given, so the module it targets is whatever the
            // model itself carries, such as one read with GetModuleInfoByIndex and then edited.
            var msg = ReqClient.SendAndReceive(MethodName.SetModuleInfoByIndex, moduleInfo);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// 获取当前选择的模块索引
        /// </summary>
        /// <returns></returns>
        public static int GetCurrentModuleIndex()
        {
            // Only IntgerValue of the reply is returned; it is the same index that
            // SetCurrentModuleIndex sets.
            var msg = ReqClient.SendAndReceive(MethodName.GetCurrentModuleIndex);
            return msg.GetNngModel<NngIntgerModel>().IntgerValue;
        }

        /// <summary>
        /// 设置Module索引选择器对应的量程
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public static bool SetCurrentModuleIndex(int index)
        {
            // Changes the selection kept on the remote side; GetCurrentModuleIndex reads it back.
            NngIntgerModel param = new(index);
            var msg = ReqClient.SendAndReceive(MethodName.SetCurrentModuleIndex, param);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// This sets whether the module at moduleIndex picks its range automatically or uses the
        /// range with the given logical id.
        /// </summary>
        public static bool SetModuleFunctionItem(int moduleIndex, bool isAutoRange, int LogicalId)
        {
            // LogicalId is sent even when isAutoRange is true, so whether it is used is decided on
            // the remote side; both values go in one NngModuleRangePara.
            NngModuleRangePara param = new();
            param.ModuleIndex = moduleIndex;
            param.IsAutoRange = isAutoRange;
            param.SelectRangeLogicalId = LogicalId;
            var msg = ReqClient.SendAndReceive(MethodName.SetModuleFunctionItem, param);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// 获取外部模块
        /// </summary>
        /// <returns></returns>
        public static NngCalibrationPMs GetCalibrationPMs()
        {
            // Sends no payload and decodes the reply as NngCalibrationPMs; GetCurrentPM returns a
            // single NngCalibrationPM instead.
            var msg = ReqClient.SendAndReceive(MethodName.GetCalibrationPMs);
            return msg.GetNngModel<NngCalibrationPMs>();
        }

        
        #region 调零接口、自动校准接口

        /// <summary>
        /// 调整指定模块的AbsZero，使架构建立绝对的零，这意味着，测量存储卡扣除当前相关零模式的偏差
        /// </summary>
        /// <param name="moduleIndex">模块的index</param>
        /// <returns></returns>
        public static bool ResetZero(int moduleIndex)
        {
            // ResetZero and SetZeroByModule send the same NngIntgerModel payload and differ only
            // in MethodName.
            var msg = ReqClient.SendAndReceive(MethodName.ResetZero, new NngIntgerModel(moduleIndex));
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// 要捕获模块程序的电流压力，需执行零命令
        /// </summary>
        /// <param name="moduleIndex"></param>
        /// <returns></returns>
        public static bool SetZeroByModule(int moduleIndex)
        {
            // The payload is the module index alone; the zero operation itself is chosen only by
            // the MethodName.
            var msg = ReqClient.SendAndReceive(MethodName.NNG_METHOD_SET_ZERO_BY_MODULE, new NngIntgerModel(moduleIndex));
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// 将模块还原为出厂默认状态
        /// </summary>
        /// <param name="moduleIndex"></param>
        /// <param name="role"></param>
        /// <returns></returns>
        public static bool Restore(int moduleIndex, CalibrationRole role)
        {
            // NngCalModule is the shared request for the calibration calls; here only index and
            // role are set, so IsMultiRange and the other fields keep their defaults.
            NngCalModule param = new()
            {
                ModuleIndex = moduleIndex,
                Role = role,
            };
            var msg = ReqClient.SendAndReceive(MethodName.Restore, param);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }


        /// <summary>
        /// 用于获取校准中的当前值
        /// </summary>
        /// <param name="moduleIndex"></param>
        /// <param name="role"></param>
        /// <param name="isMultiRange"></param>
        /// <returns></returns>
        public static NngCalibrationState GetCalState(int moduleIndex, CalibrationRole role, bool isMultiRange = false)
        {
            // IsMultiRange defaults to false, so a caller working with a multi-range calibration
            // must pass true explicitly.
            NngCalModule param = new()
            {
                ModuleIndex = moduleIndex,
                Role = role,
                IsMultiRange = isMultiRange,
            };
            var msg = ReqClient.SendAndReceive(MethodName.GetCalState, param);
            return msg.GetNngModel<NngCalibrationState>();
        }


        /// <summary>
        /// 获取校准点的模块索引
        /// 方法：
        /// 1、先获取校验点
        /// 2、表格渲染
        /// 3、接收CalibrationStateChanged事件，得到点的序列号，更新单个的结果
        /// </summary>
        /// <param name="moduleIndex"></param>
        /// <param name="role"></param>
        /// <param name="isMultiRange"></param>
        /// <returns></returns>
        public static NngCalPointList ReadCalPointList(int moduleIndex, CalibrationRole role,
            bool isMultiRange = false)
        {
            // Same request shape as GetCalState; the reply is the full point list that the steps
            // above render before single points are updated.
            NngCalModule param = new NngCalModule
            {
                ModuleIndex = moduleIndex,
                Role = role,
                IsMultiRange = isMultiRange
            };

            var msg = ReqClient.SendAndReceive(MethodName.ReadCalPointList, param);
            return msg.GetNngModel<NngCalPointList>();
        }

        /// <summary>
        /// 获取校准点的模块索引
        /// </summary>
        /// <param name="moduleIndex"></param>
        /// <param name="role"></param>
        /// <returns></returns>
        public static NngModuleCalPointList ReadModuleCalPointList(int moduleIndex, CalibrationRole role)
        {
            // Unlike ReadCalPointList, this sends no IsMultiRange flag and decodes the reply as
            // NngModuleCalPointList.
            NngCalModule param = new()
            {
                ModuleIndex = moduleIndex,
                Role = role,
            };

            var msg = ReqClient.SendAndReceive(MethodName.ReadModuleCalPointList, param);
            return msg.GetNngModel<NngModuleCalPointList>();
        }
        
        /// <summary>
        /// 校准启动
        /// </summary>
        /// <param name="moduleIndex"></param>
        /// <param name="role"></param>
        /// <param name="isSinglePointCal"></param>
        /// <param name="isMultiRange"></param>
        /// <param name="isInternalPressureSouce"></param>
        /// <param name="stability"></param>
        /// <param name="stabilitySecond"></param>
        /// <returns></returns>
        public static bool CalStart(int moduleIndex, CalibrationRole role, bool isSinglePointCal, bool isMultiRange = false, bool isInternalPressureSouce = true, double stability = 0.05, int stabilitySecond = 15)
        {
            // All start options go in one request. A call such as CalStart(0, role, false) sends
            // multi-range off, internal pressure source on, stability 0.05 and stabilitySecond 15.
            NngCalModule param = new()
            {
                ModuleIndex = moduleIndex,
                Role = role,
                IsMultiRange = isMultiRange,
                Stability = stability,
                StabilitySecond = stabilitySecond,
                IsSinglePointCal = isSinglePointCal,
                IsInternalPressureSouce = isInternalPressureSouce,
            };

            var msg = ReqClient.SendAndReceive(MethodName.CalStart, param);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// 校准绝对零
        /// </summary>
        /// <param name="moduleIndex"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool AbsZero_kp(int moduleIndex, float value)
        {
            // The absolute-zero value is a float and travels with the module index in
            // NngCalibrationAbsZero; role is not part of this request.
            NngCalibrationAbsZero param = new NngCalibrationAbsZero();
            param.AbsZeroValue = value;
            param.ModuleIndex = moduleIndex;
            var msg = ReqClient.SendAndReceive(MethodName.NNG_METHOD_ABS_ZERO, param);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// 校准写入压力的压力点
        /// </summary>
        /// <param name="paras"></param>
        /// <param name="isMultiRange"></param>
        /// <returns></returns>
        public static bool WriteCalPoint(NngWritePoint paras, bool isMultiRange = false)
        {
            // The prepared NngWritePoint is sent exactly as the caller built it, so all per-point
            // data must already be inside it.
            var msg = ReqClient.SendAndReceive(MethodName.WriteCalPoint, paras);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// 校准中止
        /// </summary>
        /// <param name="moduleIndex"></param>
        /// <param name="role"></param>
        /// <param name="isMultiRange"></param>
        /// <returns></returns>
        public static bool CalAbort(int moduleIndex, CalibrationRole role, bool isMultiRange = false)
        {
            // Takes the same index, role and IsMultiRange values as CalStart and GetCalState.
            NngCalModule param = new NngCalModule
            {
                ModuleIndex = moduleIndex,
                Role = role,
                IsMultiRange = isMultiRange,
            };

            var msg = ReqClient.SendAndReceive(MethodName.CalAbort, param);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// 校准切换到全部提交设置
        /// </summary>
        /// <param name="moduleIndex"></param>
        /// <param name="role"></param>
        /// <param name="date"></param>
        /// <param name="isMultiRange"></param>
        /// <returns></returns>
        public static bool CalSubmitWithDate(int moduleIndex, CalibrationRole role, string date, bool isMultiRange = false)
        {
            // date is passed through as a string with no local format check.
            NngCalSubmitWithDate param = new NngCalSubmitWithDate
            {
                ModuleIndex = moduleIndex,
                Role = role,
                Date = date,
                IsMultiRange = isMultiRange,
            };

            var msg = ReqClient.SendAndReceive(MethodName.CalSubmitWithDate, param);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        ///  将新的记录保存到设备中
        /// </summary>
        /// <param name="rec"></param>
        /// <returns></returns>
        public static bool SaveCalibrationRecord(NngCalibrationRecord rec)
        {
            // The record is sent unchanged, and the bool is only what AnalyzeBooleanMsg derives
            // from the reply.
            var msg = ReqClient.SendAndReceive(MethodName.SaveCalibrationRecord, rec);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// 对CalibrationRecords字段获取在软件主页显示
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static NngCalibrationRecords ReadCalibrationRecords(NngCalibrationRecordType type)
        {
            // The NngCalibrationRecordType itself is the payload, the same type that
            // DeleteCalibrationRecords builds from its arguments.
            var msg = ReqClient.SendAndReceive(MethodName.ReadCalibrationRecords, type);
            return msg.GetNngModel<NngCalibrationRecords>();
        }

        /// <summary>
        /// 删除校准记录
        /// </summary>
        /// <param name="isMfr"></param>
        /// <param name="recordType"></param>
        /// <returns></returns>
        public static bool DeleteCalibrationRecords(bool isMfr, CalibrationRecordType recordType)
        {
            // Builds the record type from the flag and the enum so callers need not construct it;
            // IsMfr and Value together pick which records the request targets.
            var type = new NngCalibrationRecordType()
            {
                Value = recordType,
                IsMfr = isMfr
            };

            var msg = ReqClient.SendAndReceive(MethodName.DeleteCalibrationRecords, type);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// 通过模块的index，以及校准类型，获取校验日期。
        /// 只有测量类型的能获取下次校验日期。
        /// </summary>
        /// <param name="moduleIndex">模块的index</param>
        /// <param name="role">校验类型</param>
        /// <returns></returns>
        public static string GetCalDate(int moduleIndex, CalibrationRole role)
        {
            NngCalModule param = new()
            {
                ModuleIndex = moduleIndex,
                Role = role
            };
            var msg = ReqClient.SendAndReceive(MethodName.GetCalDate, param);
            // Only StringValue is returned; per the summary, only measurement roles yield a next
            // calibration date.
            return msg.GetNngModel<NngStringModel>().StringValue;
        }
        /// <summary>
        /// Sends only the module index, with no role, and returns the date string from the reply.
        /// </summary>
        public static string GetCalDateWithoutRole(int moduleIndex)
        {
            var msg = ReqClient.SendAndReceive(MethodName.GetCalDateWithoutRole, new NngIntgerModel(moduleIndex));
            return msg.GetNngModel<NngStringModel>().StringValue;
        }

        /// <summary>
        /// 获取模块校准提醒的配置信息
        /// </summary>
        /// <returns></returns>
        public static NngModuleCalibrationRemind GetModuleCalibrationRemindConfig()
        {
            // The reply decodes into the same NngModuleCalibrationRemind type that
            // SetModuleCalibrationRemindConfig sends, so a read-edit-write cycle uses one model.
            var msg = ReqClient.SendAndReceive(MethodName.GetModuleCalibrationRemindConfig);
            return msg.GetNngModel<NngModuleCalibrationRemind>();
        }

        /// <summary>
        /// 配置模块校准提醒
        /// </summary>
        /// <returns></returns>
        public static bool SetModuleCalibrationRemindConfig(NngModuleCalibrationRemind para)
        {
            var msg = ReqClient.SendAndReceive(MethodName.SetModuleCalibrationRemindConfig, para);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// 获取当前查看信号的PM模块
        /// </summary>
        /// <returns></returns>
        public static NngCalibrationPM GetCurrentPM()
        {
            // No payload is sent, so the remote side decides which PM is the current one.
            var msg = ReqClient.SendAndReceive(MethodName.GetCurrentPM);
            return msg.GetNngModel<NngCalibrationPM>();

        }
        #endregion

        /// <summary>
        /// Sends no payload and decodes the reply as NngGasSourcePMs.
        /// </summary>
        public static NngGasSourcePMs GetGasSourceModule()
        {
            var msg = ReqClient.SendAndReceive(MethodName.GetGasSourceModule);
            return msg.GetNngModel<NngGasSourcePMs>();
        }

        #region 3.4.0

        /// <summary>
        /// 检查指定模块的自动校准结果是否满足精度要求
        /// </summary>
        /// <param name="moduleIndex"></param>
        /// <param name="role"></param>
        /// <param name="isMultiRange"></param>
        /// <returns></returns>
        public static bool CheckAutoCalAccuracy(int moduleIndex, CalibrationRole role, bool isMultiRange)
        {
            // Only the bool is returned, so any detail the reply may carry about the accuracy
            // check stays hidden from the caller.
            NngCalModule param = new()
            {
                ModuleIndex = moduleIndex,
                Role = role,
                IsMultiRange = isMultiRange,
            };

            var msg = ReqClient.SendAndReceive(MethodName.NNG_METHOD_CHECK_AUTO_CALIBRATION_ACCURACY, param);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// 主基准单位转换
        /// </summary>
        /// <param name="module"></param>
        /// <param name="targetUnitId"></param>
        /// <returns></returns>
        public static bool PrimaryUnitTransfer(BoardPMType module, int targetUnitId)
        {
           // The module is named by BoardPMType rather than by index, and the target unit id is an
           // int; both go in one NngPrimaryRangeTransferInfo.
           var msg = ReqClient.SendAndReceive(MethodName.PrimaryUnitTransfer, 
                new NngPrimaryRangeTransferInfo() { pMType = module, UnitId = targetUnitId });
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        #endregion
        #endregion
    }
}
