/*
 * NNG request handlers for board-level settings: the fan, the switch test, controller FeRAM reads
 * and writes, and the live data mode. Each handler unpacks its typed model from the message and
 * calls the liquid or the gas control board, chosen by the controller board's IsLiquidControl
 * flag. It then wraps the result in an NNG reply model.
 */
using IXVOTRA.BLL.Controller.Gas.Board;
using IXVOTRA.BLL.Controller.Liquid.Board;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.APP;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.Platform;
using Obdalio.Message.NNG.CommMsg;

namespace IXVOTRA.BLL.NngService
{
    partial class RepMgr
    {
        /// <summary>Auto hands the fan to the board; Manual sets the duty ratio (0-100 %).</summary>
        private static NngBooleanModel SetFanInfo(NngCommMsg msg)
        {
            var info = msg.GetNngModel<NngFanInfo>();
            if (info.FanRunningMode == NngFanRunningMode.Auto)
            {
                FanManager.RunningMode = FanManager.SystemFanRunningMode.Auto;
                // The reply reports whether the mode reads back as Auto after the assignment; no
                // board reply is involved.
                return new NngBooleanModel(FanManager.RunningMode == FanManager.SystemFanRunningMode.Auto);
            }
            // Any mode other than Auto is handled as Manual, and FanRatio is passed on as sent.
            return new NngBooleanModel(FanManager.SetFan1DutyRatio(info.FanRatio));
        }

        /// <summary>Switch test with the limits as given, at the controller's slew rate.</summary>
        private static NngBooleanModel SetSwitchTest(NngCommMsg msg)
        {
            var para = msg.GetNngModel<NngSwitchTestPara>();
            // The slew rate comes from the controller's control options, not from the message.
            float slewRate = (float)ServiceManager.Controller.ControlOption.ControlSlewRateOption.SlewRate_kPa_sec_ForInternalCalc;
            bool result = ServiceManager.Controller.Board.IsLiquidControl
                ? LiquidControlBoard.Instance.SetSwitchTest(para.State, para.Mode, para.PressureLower, para.PressureUpper, slewRate)
                : GasControlBoard.Commands.SetSwichTestParameters(para.State, para.Mode, para.PressureLower, para.PressureUpper, slewRate);
            return new NngBooleanModel(result);
        }

        private static NngByteArrayModel GetFeRAMData(NngCommMsg msg)
        {
            var para = msg.GetNngModel<NngControllerFramData>();
            byte[] data;
            // The same index, address and length go to whichever board is active; data is filled
            // by that board's command.
            bool ok = ServiceManager.Controller.Board.IsLiquidControl
                ? LiquidControlBoard.Commands.GetControllerFeRAMData(para.Index, para.Addr, para.Length, out data)
                : GasControlBoard.Commands.GetControllerFeRAMData(para.Index, para.Addr, para.Length, out data);
            // A failed read replies with a null ByteValue, so the caller gets no partial data.
            return new NngByteArrayModel { ByteValue = ok ? data : null };
        }

        private static NngBooleanModel SetFeRAMData(NngCommMsg msg)
        {
            var para = msg.GetNngModel<NngControllerFramData>();
            bool ok = ServiceManager.Controller.Board.IsLiquidControl
                ? LiquidControlBoard.Commands.SetControllerFeRAMData(para.Index, para.Addr, para.bytes)
                : GasControlBoard.Commands.SetControllerFeRAMData(para.Index, para.Addr, para.bytes);
            return new NngBooleanModel(ok);
        }

        /// <summary>Selects what the board's live data carries (LiveDataRunningMode value).</summary>
        private static NngBooleanModel SetBoardLivedata(NngCommMsg msg)
        {
            // The integer is assigned as sent; the reply is true whenever the assignment does not
            // throw.
            ServiceManager.Controller.Board.LiveDataRunningMode = msg.GetNngModel<NngIntgerModel>().IntgerValue;
            return new NngBooleanModel(true);
        }
    }
}
