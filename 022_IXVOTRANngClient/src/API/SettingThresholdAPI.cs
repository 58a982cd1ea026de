/*
 * Static helpers that read and write stability and pressure slew-rate thresholds through
 * ReqClient, holding no state of their own. Each getter sends only a method name with JSON
 * serialization and decodes the reply into the matching model. Each setter builds a fresh model
 * from its arguments, sends it, and reduces the reply to a boolean with
 * ReqClient.AnalyzeBooleanMsg. The custom-stability and slew-rate setters first call
 * ControllerAPI.GetNngLiveData to stamp the current unit ID, so they make two requests in order:
 * live data, then the set.
 */
using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm.BusinessModel;
using Obdalio.Message.NNG.CommMsg;
using Obdalio.Message.NNG.Serialization;

namespace IXVOTRA.NngClient.API
{
    public class SettingThresholdAPI
    {
        #region 快速稳定

        /// <summary>
        /// Sends no payload, only the method name, and decodes the reply as an NngStabilitySetting.
        /// </summary>
        public static NngStabilitySetting GetFastStabilitySetting()
        {
            var msg = ReqClient.SendAndReceive(MethodName.GetFastStabilitySetting, SerializeType.JSON);
            return msg.GetNngModel<NngStabilitySetting>();
        }

        /// <summary>
        /// Same request shape as the fast getter, and the reply decodes into the same model type.
        /// </summary>
        public static NngStabilitySetting GetStandardStabilitySetting()
        {
            var msg = ReqClient.SendAndReceive(MethodName.GetStandardStabilitySetting, SerializeType.JSON);
            return msg.GetNngModel<NngStabilitySetting>();
        }

        /// <summary>
        /// 添加设置快速稳定
        /// </summary>
        /// <param name="stabilityValueInPercent"></param>
        /// <param name="stabilitySecond"></param>
        /// <returns></returns>
        public static bool SetFastStabilitySetting(double stabilityValueInPercent, int stabilitySecond)
        {
            // A new model is built on each call, so any member not assigned here keeps its default
            // value when serialized.
            NngStabilitySetting stabilitySetting = new NngStabilitySetting();
            stabilitySetting.StabilityValueInPercent = stabilityValueInPercent;
            stabilitySetting.StabilitySecond = stabilitySecond;

            // The fast and standard setters differ only in the method name sent with the same
            // model.
            var msg = ReqClient.SendAndReceive(MethodName.SetFastStabilitySetting, stabilitySetting, SerializeType.JSON);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// 添加设置标准稳定
        /// </summary>
        /// <param name="stabilityValueInPercent"></param>
        /// <param name="stabilitySecond"></param>
        /// <returns></returns>
        public static bool SetStandardStabilitySetting(double stabilityValueInPercent, int stabilitySecond)
        {
            NngStabilitySetting stabilitySetting = new NngStabilitySetting();
            stabilitySetting.StabilityValueInPercent = stabilityValueInPercent;
            stabilitySetting.StabilitySecond = stabilitySecond;

            var msg = ReqClient.SendAndReceive(MethodName.SetStandardStabilitySetting, stabilitySetting, SerializeType.JSON);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        #endregion 快速稳定

        #region 自定义稳定

        /// <summary>
        /// 获取自定义稳定阈值
        /// </summary>
        /// <returns></returns>
        public static NngCustomStabilityThreshold GetCustomStabilityThreshold()
        {
            var msg = ReqClient.SendAndReceive(MethodName.GetCustomStabilityThreshold, SerializeType.JSON);
            return msg.GetNngModel<NngCustomStabilityThreshold>();
        }

        /// <summary>
        /// Takes the percent bounds, the absolute-value bounds and the time bounds as three
        /// lower/upper pairs, in that order, each copied into its own model member.
        /// </summary>
        public static bool SetCustomStabilityThreshold
            (double stabilityValueInPercentLower, double stabilityValueInPercentUpper, double stabilityValueLower, double stabilityValueUpper, int secondLower, int secondUpper)
        {
            NngCustomStabilityThreshold stabilitySetting = new NngCustomStabilityThreshold();
            stabilitySetting.StabilityValueInPercentLower = stabilityValueInPercentLower;
            stabilitySetting.StabilityValueInPercentUpper = stabilityValueInPercentUpper;

            stabilitySetting.StabilityValueLower = stabilityValueLower;
            stabilitySetting.StabilityValueUpper = stabilityValueUpper;
            // The unit is read from live data when this method runs, so the absolute bounds are
            // sent tagged with whatever unit is current at that moment.
            stabilitySetting.StabilityValueUnitId = ControllerAPI.GetNngLiveData().UnitID;

            stabilitySetting.StabilitySecondLower = secondLower;
            // The upper time bound goes into StabilitySeccondUpper, matching the model's member
            // name.
            stabilitySetting.StabilitySeccondUpper = secondUpper;

            var msg = ReqClient.SendAndReceive(MethodName.SetCustomStabilityThreshold, stabilitySetting, SerializeType.JSON);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        #endregion 自定义稳定

        /// <summary>
        /// 获取压力变化率阈值
        /// </summary>
        /// <returns></returns>
        public static NngSlewRateThreshold GetSlewRateLimitThreshold()
        {
            // The request uses MethodName.GetSlewRateLimit, while the reply is decoded as
            // NngSlewRateThreshold.
            var msg = ReqClient.SendAndReceive(MethodName.GetSlewRateLimit, SerializeType.JSON);
            return msg.GetNngModel<NngSlewRateThreshold>();
        }

        public static bool SetSlewRateLimitThreshold(double lower, double upper)
        {
            var obj = new NngSlewRateThreshold();
            obj.SlewRateLower = lower;
            obj.SlewRateUpper = upper;
            // As in the custom-stability setter, the pressure unit is the live unit read just
            // before sending.
            obj.PressureUnitId = ControllerAPI.GetNngLiveData().UnitID;

            var msg = ReqClient.SendAndReceive(MethodName.SetSlewRateLimit, obj, SerializeType.JSON);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }
    }
}
