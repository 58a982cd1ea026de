/*
 * Service-level client calls: auto-tune control for a calibration role, pressure-switch settings,
 * altitude (height) correction settings and calculation, and pressure unit conversion. The request
 * methods follow the same pattern as the other API classes, serializing a model to JSON through
 * ReqClient.SendAndReceive and interpreting the reply. The UnitConvert family sends no request of
 * its own. Each call reads live data through ControllerAPI.GetLiveData to get the current
 * atmospheric pressure and pressure type, then converts locally with UnitConvertHelper. The kPa
 * helpers are thin overloads that fix one side of the conversion to kPa.
 */
using IXVOTRA.NngClient.Model;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.Common.Enum;
using IXVOTRA.Common.Helper;
using Obdalio.Core;
using Obdalio.Core.Switch;
using Obdalio.Message.NNG;
using Obdalio.Message.NNG.CommMsg;
using Obdalio.Message.NNG.Serialization;

namespace IXVOTRA.NngClient.API
{
    public static class ServiceAPI
    {
        /// <summary>
        /// 启用校准中的自动方案.
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        public static bool StartAutoTune(NngCalibrationRole role)
        {
            // 构造参数
            NngAutoTune model = new NngAutoTune()
            {
                Role = role
            };

            // 发送nng
            NngCommMsg msg = ReqClient.SendAndReceive(MethodName.StartAutoTune, model, SerializeType.Json);
            // StartAutoTune and StopAutoTune send the same NngAutoTune shape with only Role set;
            // the MethodName alone selects the action.
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// 禁用校准中的自动方案.
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>

        public static bool StopAutoTune(NngCalibrationRole role)
        {
            // 构造参数
            NngAutoTune model = new NngAutoTune()
            {
                Role = role
            };

            // 发送nng
            NngCommMsg msg = ReqClient.SendAndReceive(MethodName.StopAutoTune, model, SerializeType.Json);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// 设置启用自动的时间.
        /// </summary>
        /// <param name="role"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static bool SetAutoTuningTime(NngCalibrationRole role, DateTime dt)
        {
            // 构造参数
            NngAutoTune model = new NngAutoTune()
            {
                Role = role,
                Date = dt
            };

            // 发送nng
            NngCommMsg msg = ReqClient.SendAndReceive(MethodName.SetAutoTuningTime,
                model, SerializeType.Json);
            // Pairs with GetAutoTuningTime, which reads Date back for the same role.
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// 获取启用时间.
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        public static DateTime? GetAutoTuningTime(NngCalibrationRole role)
        {
            // 构造参数
            NngAutoTune model = new NngAutoTune()
            {
                Role = role
            };

            // The request reuses NngAutoTune with only Role set, and the reply is expected as the
            // same type with Date filled in.
            NngCommMsg msg = ReqClient.SendAndReceive(MethodName.GetAutoTuningTime,
                model, SerializeType.Json);
            NngAutoTune res = msg.GetNngModel<NngAutoTune>()!;
            // Assumes the reply carries an NngAutoTune; the ! adds no check, so a reply without
            // one makes this member access throw. A model whose Date is null yields null.
            return res.Date;
        }

        /// <summary>
        /// 为某个Kpa 进行还原自动方案出厂值.
        /// </summary>
        /// <returns></returns>
        
        public static bool RestoreAutoTune()
        {
            // 发送nng
            NngCommMsg msg = ReqClient.SendAndReceive(MethodName.RestoreAutoTune, SerializeType.Json);
            // Sends no payload and no role, unlike the start, stop and time calls above.
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// 获取方案工作压强.
        /// </summary>
        /// <returns></returns>
       
        public static string GetAutoTuneSupplyRange()
        {
            // 发送nng
            NngCommMsg msg = ReqClient.SendAndReceive(MethodName.GetAutoTuneSupplyRange, SerializeType.Json);
            // Returns the reply string without parsing it. The same missing-model precondition as
            // GetAutoTuningTime applies.
            return msg.GetNngModel<NngStringModel>()!.StringValue;
        }
        /// <summary>
        /// 获取方案负压压强.
        /// </summary>
        /// <returns></returns>
       
        public static string GetAutoTuneVaccumRange()
        {
            // 发送nng
            NngCommMsg msg = ReqClient.SendAndReceive(MethodName.GetAutoTuneVaccumRange, SerializeType.Json);
            // Same shape as GetAutoTuneSupplyRange; only the GetAutoTuneVaccumRange key differs.
            return msg.GetNngModel<NngStringModel>()!.StringValue;
        }

        /// <summary>
        /// 预记忆开关类型设置 
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        public static bool SetPressureSwitchCategory(SwitchCategory category)
        {
            // The SwitchCategory is sent as its underlying integer, so both sides must agree on
            // the numeric values of its members.
            return ReqClient.AnalyzeBooleanMsg(ReqClient.SendAndReceive(MethodName.SetPressureSwitchCategory, new NngIntgerModel((int)category), SerializeType.Json));
        }

        /// <summary>
        /// 将设置的参考值重置
        /// </summary>
        public static bool SetSwitchValueRest()
        {
            return ReqClient.AnalyzeBooleanMsg(ReqClient.SendAndReceive(MethodName.SetSwitchValueRest, SerializeType.Json));
        }

        /// <summary>
        /// 设置大气高度修正设置
        /// </summary>
        /// <param name="altitude"></param>
        /// <returns></returns>
        public static bool SetPressureAltitude(NngHeightCorrection altitude)
        {
            // The caller's NngHeightCorrection is passed straight to SendAndReceive, with no null
            // guard here.
            var res = ReqClient.SendAndReceive(MethodName.SetModuleHeightCorrection, altitude, SerializeType.Json);

            return ReqClient.AnalyzeBooleanMsg(res);
        }

        /// <summary>
        /// 获取大气高度修正设置
        /// </summary>
        /// <returns></returns>
        public static NngHeightCorrection? GetPressureAltitude()
        {
            var res = ReqClient.SendAndReceive(MethodName.GetModuleHeightCorrection, SerializeType.Json);

            return res.GetNngModel<NngHeightCorrection>()!;
        }

        /// <summary>
        /// 设置大气高度修正过期时间
        /// </summary>
        /// <param name="overtime"></param>
        /// <returns></returns>
        public static bool SetPressureAltitudeOvertime(double overtime)
        {
            var data = new NngDoubleModel(overtime);
            // The set key is SetACHeightCorrectionOvertimeMode, while the getter uses
            // GetACHeightCorrectionOvertime; the names differ when tracing.
            var res = ReqClient.SendAndReceive(MethodName.SetACHeightCorrectionOvertimeMode, data, SerializeType.Json);

            return ReqClient.AnalyzeBooleanMsg(res);
        }

        /// <summary>
        /// 获取大气高度修正过期时间
        /// </summary>
        /// <returns></returns>
        public static double GetPressureAltitudeOvertime()
        {
            var res = ReqClient.SendAndReceive(MethodName.GetACHeightCorrectionOvertime, SerializeType.Json);

            var data = res.GetNngModel<NngDoubleModel>()!;
            // Returns the raw DoubleValue and relies on the reply containing an NngDoubleModel.
            return data.DoubleValue;
        }

        /// <summary>
        ///  反向读取高度修正值
        /// </summary>
        /// <returns></returns>
        public static double GetHeightCorrectionValue(bool isLiquid, PressureType PType, double height
                , double density, double Gravity
                , double temperature, double pressure_Kpa
                , double atm_Kpa, bool isATMRefEnable)
        {
            // All caller values, including pressure_Kpa, are copied into the request.
            NngACHeightCorrection data = new NngACHeightCorrection()
            {
                IsLiquid = isLiquid,
                PressureType = PType,
                Height = height,
                Density = density,
                Gravity = Gravity,
                Temperature_Celsius = temperature,
                Pressure_Kpa = pressure_Kpa,
                ATM_Kpa = atm_Kpa,
                IsATMRefEnable = isATMRefEnable
            };

            // The result comes from the reply's NngDoubleModel; this method does no arithmetic on
            // the inputs itself.
            var res = ReqClient.SendAndReceive(MethodName.CaculateHeightCorrectionValue, data, SerializeType.Json);

            var model = res.GetNngModel<NngDoubleModel>()!;
            return model.DoubleValue;
        }

        /// <summary>
        /// 统一报表库的单位统一转换到 KPa 公制 (默认为公制测量)
        /// </summary>
        /// <param name="value"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        public static float UnitConvertToKPa(float value, Unit source)
        {
            // The cast maps PressureUnit.kPa into Unit by numeric value, so it means kPa only
            // while both enums give kPa the same number.
            return UnitConvert(value, source, (Unit)PressureUnit.kPa);
        }

        public static double UnitConvertToKPa(double value, Unit source)
        {
            return UnitConvert(value, source, (Unit)PressureUnit.kPa);
        }
        
        /// <summary>
        /// 从单位转换的库中 由 KPa 公制 装换到 需要到单位
        /// </summary>
        /// <param name="value"></param>
        /// <param name="des"></param>
        /// <returns></returns>
        public static double UnitConvertFromKPa(double value, Unit des)
        {
            // The same conversion with source and destination swapped; each overload reaches the
            // UnitConvert of matching precision.
            return UnitConvert(value, (Unit)PressureUnit.kPa, des);
        }

        public static float UnitConvertFromKPa(float value, Unit des)
        {
            return UnitConvert(value, (Unit)PressureUnit.kPa, des);
        }

        /// <summary>
        /// 单位转换
        /// </summary>
        /// <param name="value"></param>
        /// <param name="source"></param>
        /// <param name="des"></param>
        /// <returns></returns>
        public static double UnitConvert(double value, Unit source, Unit des)
        {
            NngUnitConvertOption param = new NngUnitConvertOption
            {
                DestinationUnit = des,
                SourceUnit = source,
                SourceValue = value,
            };

            // Live data is read on every conversion, so the result depends on the PressureType and
            // ATM_kPa_Abs current at that moment. The same input can convert differently as live
            // data changes, and converting many values repeats the read each time.
            LiveData data = ControllerAPI.GetLiveData();
            double atmKpaAbs = data.ATM_kPa_Abs;
            PressureType ptype = data.PType;
            return UnitConvertHelper.UnitConvert(value, source, des, ptype, atmKpaAbs);
          
        }

        public static float UnitConvert(float value, Unit source, Unit des)
        {
            NngUnitConvertOption param = new NngUnitConvertOption
            {
                DestinationUnit = des,
                SourceUnit = source,
                SourceValue = value,
            };

            // Float counterpart of the double overload; it takes the same live-data values and
            // keeps float precision in the call to UnitConvertHelper.
            LiveData data = ControllerAPI.GetLiveData();
            double atmKpaAbs = data.ATM_kPa_Abs;
            PressureType ptype = data.PType;
            return UnitConvertHelper.UnitConvert(value, source, des, ptype, atmKpaAbs);

        }


    }
}
