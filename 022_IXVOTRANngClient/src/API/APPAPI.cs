/*
 * Exposes controller application functions as static calls: the auto-step sequence, custom and
 * calculated step points, error-calculation collections, the pressure-switch test and a pressure
 * unit conversion. Every method follows one pattern: build an optional parameter model, pass it
 * with a MethodName value to ReqClient.SendAndReceive, then read the reply. The reply is read
 * either as a boolean through ReqClient.AnalyzeBooleanMsg or as a typed model through
 * GetNngModel<T>. The class holds no state of its own, so any ordering, such as entering auto-step
 * before starting it, is left to the caller and the receiving side.
 */
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.Model;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.APP;
using IXVOTRA.NngComm.BusinessModel.Controller;
using System.Collections.Generic;
using Obdalio.Core;

namespace IXVOTRA.NngClient.API
{
    /// <summary>
    /// Stateless; each method makes exactly one SendAndReceive call, except
    /// SetCustomAutoStepPoints, which can return before sending anything.
    /// </summary>
    public static class APPAPI
    {
        public static bool EnterAutoStep()
        {
            // Only a MethodName is sent, with no parameter model; ExitAutoStep, AutoStepPause,
            // AutoStepStop, AutoStepNext and AutoStepPrevious use the same no-argument,
            // boolean-reply pattern.
            var reqMsg = ReqClient.SendAndReceive(MethodName.APP_AutoStep_EnterAutoStep);
            return ReqClient.AnalyzeBooleanMsg(reqMsg);
        }

        public static bool ExitAutoStep()
        {
            var reqMsg = ReqClient.SendAndReceive(MethodName.APP_AutoStep_ExitAutoStep);
            return ReqClient.AnalyzeBooleanMsg(reqMsg);
        }

        /// <summary>
        /// Reads an NngAutoStepSettting from the reply, while SetAutoStepOption sends a different
        /// type, NngAutoStepOption, so the object read here is not the one passed back when saving.
        /// </summary>
        public static NngAutoStepSettting GetAutoStepOption()
        {
            var reqMsg = ReqClient.SendAndReceive(MethodName.APP_AutoStep_GetAutoStepSetting);
            return reqMsg.GetNngModel<NngAutoStepSettting>();
        }

        public static bool SetAutoStepOption(NngAutoStepOption option)
        {
            var reqMsg = ReqClient.SendAndReceive(MethodName.APP_AutoStep_SetAutoStepOption, option);
            return ReqClient.AnalyzeBooleanMsg(reqMsg);
        }

        /// <summary>
        /// Unlike Pause and Stop, which reduce the reply to a boolean, Start and Continue return
        /// the whole NngResultModel read from the reply.
        /// </summary>
        public static NngResultModel AutoStepStart()
        {
            var reqMsg = ReqClient.SendAndReceive(MethodName.APP_AutoStep_Start);
            return reqMsg.GetNngModel<NngResultModel>();
        }

        public static bool AutoStepPause()
        {
            var reqMsg = ReqClient.SendAndReceive(MethodName.APP_AutoStep_Pause);
            return ReqClient.AnalyzeBooleanMsg(reqMsg);
        }

        public static NngResultModel AutoStepContinue()
        {
            var reqMsg = ReqClient.SendAndReceive(MethodName.APP_AutoStep_Continue);
            return reqMsg.GetNngModel<NngResultModel>();
        }

        public static bool AutoStepStop()
        {
            var reqMsg = ReqClient.SendAndReceive(MethodName.APP_AutoStep_Stop);
            return ReqClient.AnalyzeBooleanMsg(reqMsg);
        }


        /// <summary>
        /// Copies the seven arguments one-to-one into an NngCalculateAutoStepPointsParameter, with
        /// logicalId going into SelectedRangeLogicalId. No argument is checked here, so, for
        /// example, a rangeLower above rangeUpper is sent as given.
        /// </summary>
        public static NngCalculateAutoStepPointsResult GetCalculateAutoStepPoints(RangeSelectionMode rangeSelectionMode,
            int logicalId, StepMode stepMode, double stepValue, double rangeLower, double rangeUpper, int pUnitId)
        {
            NngCalculateAutoStepPointsParameter para = new NngCalculateAutoStepPointsParameter();
            para.RangeSelectionMode = rangeSelectionMode;
            para.SelectedRangeLogicalId = logicalId;
            para.StepMode = stepMode;
            para.StepValue = stepValue;
            para.RangeLower = rangeLower;
            para.RangeUpper = rangeUpper;
            para.PUnitId = pUnitId;
            var reqMsg = ReqClient.SendAndReceive(MethodName.APP_AutoStep_CalculateAutoStepPoints, para);
            return reqMsg.GetNngModel<NngCalculateAutoStepPointsResult>();
        }

        public static bool SetCustomAutoStepPoints(PressureType pType, int pressureUnitId, List<string> points)
        {
            NngSaveCustomAutoStepPoints para = new NngSaveCustomAutoStepPoints();
            para.PType = pType;
            para.UnitId = pressureUnitId;

            // Each string is parsed with double.TryParse under the current culture; strings that
            // fail to parse are dropped silently rather than rejecting the whole list, and the
            // surviving values keep their order.
            foreach (string item in points)
            {
                double v;
                if (double.TryParse(item, out v))
                {
                    para.AutoStepPoints.Add(v);
                }
            }
            // At least two parsed points are needed or nothing is sent: for {"0", "50", "abc"} two
            // values remain and the request goes out, while for {"10", "x"} only one remains and
            // the method returns false without a request.
            if (para.AutoStepPoints.Count < 2) return false;

            var reqMsg = ReqClient.SendAndReceive(MethodName.APP_AutoStep_CustomAutoStepPoints, para);
            return ReqClient.AnalyzeBooleanMsg(reqMsg);

        }
        /// <summary>
        /// 自动运行下一个状态
        /// </summary>
        /// <returns></returns>
        public static bool AutoStepNext()
        {
            var reqMsg = ReqClient.SendAndReceive(MethodName.APP_AutoStep_Next);
            return ReqClient.AnalyzeBooleanMsg(reqMsg);
        }

        /// <summary>
        /// 自动运行上一个状态
        /// </summary>
        /// <returns></returns>
        public static bool AutoStepPrevious()
        {
            var reqMsg = ReqClient.SendAndReceive(MethodName.APP_AutoStep_Previous);
            return ReqClient.AnalyzeBooleanMsg(reqMsg);
        }

        /// <summary>
        /// Sends only the MethodName, whose constant lacks the APP_ prefix used by the auto-step
        /// calls, and returns the collections model read from the reply.
        /// </summary>
        public static NngErrorCalculationPMCollections GetErrorCalculationPMCollections()
        {
            var reqMsg = ReqClient.SendAndReceive(MethodName.GetErrorCalculationPMCollections);
            return reqMsg.GetNngModel<NngErrorCalculationPMCollections>();
        }

        /// <summary>
        /// Start and Stop send the same MethodName and differ only in state, which is 1 here and 0
        /// in PressureSwitchTestStop; mode is 1 in both, and the kPa limits are copied unchanged.
        /// </summary>
        public static bool PressureSwitchTestStart(double lower_kPa, double upper_kPa)
        {
            NngPressureSwitchTestInfo para = new NngPressureSwitchTestInfo();
            para.state = 1;
            para.mode = 1;
            para.pressureLower = lower_kPa;
            para.PressureUpper = upper_kPa;
            var reqMsg = ReqClient.SendAndReceive(MethodName.APP_PressureSwitchTest_SetParameters, para);
            return ReqClient.AnalyzeBooleanMsg(reqMsg);
        }
        /// <summary>
        /// Stops the test by sending state 0 with the same mode and limit fields as the start call,
        /// so the caller passes the limits again when stopping.
        /// </summary>
        public static bool PressureSwitchTestStop(double lower_kPa, double upper_kPa)
        {
            NngPressureSwitchTestInfo para = new NngPressureSwitchTestInfo();
            para.state = 0;
            para.mode = 1;
            para.pressureLower = lower_kPa;
            para.PressureUpper = upper_kPa;
            var reqMsg = ReqClient.SendAndReceive(MethodName.APP_PressureSwitchTest_SetParameters, para);
            return ReqClient.AnalyzeBooleanMsg(reqMsg);
        }

        /// <summary>
        /// The caller's NngPressureUnitConvert is sent as the parameter, and a model of the same
        /// type is read from the reply; the converted values are taken from the return value.
        /// </summary>
        public static NngPressureUnitConvert GetNngPressureUnitConvert(NngPressureUnitConvert para)
        {
            var reqMsg = ReqClient.SendAndReceive(MethodName.NNG_METHOD_SET_PRESSURE_UNIT_CONVERTER, para);
            return reqMsg.GetNngModel<NngPressureUnitConvert>();
        }

    }
}
