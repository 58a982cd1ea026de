/*
 * Handles NNG request messages that drive the controller boards: switching single gas-board
 * valves, sending self-calibration commands to the liquid board, and reading or changing the
 * selected control range. Each valve handler reads the gas board's whole current output state from
 * live data, changes one field, and sends the full state back as one manual-control command, so
 * the other outputs keep their present values. The calibration handlers map the NNG role to the
 * board's role and pass the request to the liquid board's commands. Range info lists the non-auto
 * ranges of each online pressure module on whichever board the controller holds. Selecting a range
 * can stop the auto-step run, switch the controller to measure, and save the choice.
 */
using System;
using System.Linq;
using IXVOTRA.BLL.App.Steps.Auto;
using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.BLL.Controller.Calculator;
using IXVOTRA.BLL.Controller.Gas.Board;
using IXVOTRA.BLL.Controller.Liquid.Board;
using IXVOTRA.BLL.NngService.ConfigHelper;
using IXVOTRA.Common.Enum;
using IXVOTRA.ConfigCenter;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Controller;
using Obdalio.Business.PressureModule;
using Obdalio.Core;
using Obdalio.Message.NNG.CommMsg;

namespace IXVOTRA.BLL.NngService
{
    partial class RepMgr
    {
        /// <summary>
        /// Turns V1 on or off. The other outputs are first read back from live data, so only V1
        /// changes in the command that is sent. The reply carries the board command's success flag.
        /// The V2–V6 and IV handlers below follow the same steps for their own field.
        /// </summary>
        static NngBooleanModel SetGasControlOutput_V1(NngCommMsg msg)
        {
            NngBooleanModel booleanModel = msg.GetNngModel<NngBooleanModel>();
            // This is a fresh snapshot per call, so a state change the board has not yet reported
            // in live data can be overwritten by the value read here.
            var gasCtrlOutput = GetGasControlOutput();
            gasCtrlOutput.V1 = booleanModel.BooleanValue;

            bool ret = SetGasControlOutput(gasCtrlOutput);
            return new NngBooleanModel(ret);
        }

        static NngBooleanModel SetGasControlOutput_V2(NngCommMsg msg)
        {
            NngBooleanModel booleanModel = msg.GetNngModel<NngBooleanModel>();
            var gasCtrlOutput = GetGasControlOutput();
            gasCtrlOutput.V2 = booleanModel.BooleanValue;

            bool ret = SetGasControlOutput(gasCtrlOutput);
            return new NngBooleanModel(ret);
        }
        static NngBooleanModel SetGasControlOutput_V3(NngCommMsg msg)
        {
            NngBooleanModel booleanModel = msg.GetNngModel<NngBooleanModel>();
            var gasCtrlOutput = GetGasControlOutput();
            gasCtrlOutput.V3 = booleanModel.BooleanValue;

            bool ret = SetGasControlOutput(gasCtrlOutput);
            return new NngBooleanModel(ret);
        }

        static NngBooleanModel SetGasControlOutput_V4(NngCommMsg msg)
        {
            NngBooleanModel booleanModel = msg.GetNngModel<NngBooleanModel>();
            var gasCtrlOutput = GetGasControlOutput();
            gasCtrlOutput.V4 = booleanModel.BooleanValue;

            bool ret = SetGasControlOutput(gasCtrlOutput);
            return new NngBooleanModel(ret);
        }

        static NngBooleanModel SetGasControlOutput_V5(NngCommMsg msg)
        {
            NngBooleanModel booleanModel = msg.GetNngModel<NngBooleanModel>();
            var gasCtrlOutput = GetGasControlOutput();
            gasCtrlOutput.V5 = booleanModel.BooleanValue;

            bool ret = SetGasControlOutput(gasCtrlOutput);
            return new NngBooleanModel(ret);
        }

        /// <summary>
        /// Opening V5 is refused when both the high and the low pressure modules are online and the
        /// high module's live pressure is above 1.5 times the low module's span in kPa. Closing V5
        /// is never checked, and neither is opening while either module is offline.
        /// </summary>
        static NngBooleanModel SetSafetyGasControlOutPut_V5(NngCommMsg msg)
        {
            NngBooleanModel booleanModel = msg.GetNngModel<NngBooleanModel>();

            if (booleanModel.BooleanValue)
            {
                if (GasControlBoard.Instance.IPMH.IsOnline
                    && GasControlBoard.Instance.IPML.IsOnline)
                {
                    double highKpa = GasControlBoard.Instance.Livedata.HighPMPressure_kPa;
                    // The low module's span is converted to kPa using its channel's unit, so both
                    // sides of the comparison are in kPa. Example: a span of 100 kPa gives a limit
                    // of 150 kPa, so a high reading of 160 kPa returns false and no command is
                    // sent.
                    double lowKpa = UnitConvertToKPa(GasControlBoard.Instance.IPML.Channel.Range.Span
                        , GasControlBoard.Instance.IPML.Channel.PUnit);
                    if (highKpa > lowKpa * 1.5)
                    {
                        return new NngBooleanModel(false);
                    }
                }
            }

            // This is reached when closing V5, when a module is offline, or when the pressure is
            // within the limit.
            NngGasControlOutput gasCtrlOutput = GetGasControlOutput();
            gasCtrlOutput.V5 = booleanModel.BooleanValue;

            bool ret = SetGasControlOutput(gasCtrlOutput);
            return new NngBooleanModel(ret);
        }

        static NngBooleanModel SetGasControlOutput_V6(NngCommMsg msg)
        {
            NngBooleanModel booleanModel = msg.GetNngModel<NngBooleanModel>();
            var gasCtrlOutput = GetGasControlOutput();
            gasCtrlOutput.V6 = booleanModel.BooleanValue;

            bool ret = SetGasControlOutput(gasCtrlOutput);
            return new NngBooleanModel(ret);
        }

        static NngBooleanModel SetGasControlOutput_IV(NngCommMsg msg)
        {
            NngBooleanModel booleanModel = msg.GetNngModel<NngBooleanModel>();
            var gasCtrlOutput = GetGasControlOutput();
            gasCtrlOutput.IV = booleanModel.BooleanValue;

            bool ret = SetGasControlOutput(gasCtrlOutput);
            return new NngBooleanModel(ret);
        }

        /// <summary>
        /// Copies every output, including the inlet and outlet valves and the pump PWM, so
        /// resending the snapshot leaves them unchanged.
        /// </summary>
        private static NngGasControlOutput GetGasControlOutput()
        {
            var liveData = GasControlBoard.Instance.Livedata;

            NngGasControlOutput output = new NngGasControlOutput()
            {
                VIn = liveData.VIn,
                VOut = liveData.VOut,
                Pump = liveData.PumpPWM,
                VVent = liveData.VVentState,
                V1 = liveData.V1State,
                V2 = liveData.V2State,
                V3 = liveData.V3State,
                V4 = liveData.V4State,
                V5 = liveData.V5State,
                V6 = liveData.V6State,
                IV = liveData.IVState
            };
            return output;
        }

        /// <summary>
        /// Packs the eight on/off outputs into one byte: VVent in bit 0, V1 to V6 in bits 1 to 6,
        /// and IV in bit 7. Example: with VVent and V5 on, flag is 0x01 | 0x20 = 0x21. VIn, VOut
        /// and Pump are passed as separate arguments. Every valve handler ends here, so each change
        /// puts the board into manual control mode.
        /// </summary>
        private static bool SetGasControlOutput(NngGasControlOutput ctrlOutput)
        {
            byte flag = 0;
            var cmd = GasControlBoard.Commands;

            if (ctrlOutput.VVent) flag |= 0x0001;
            if (ctrlOutput.V1) flag |= 0x0002;
            if (ctrlOutput.V2) flag |= 0x0004;
            if (ctrlOutput.V3) flag |= 0x0008;
            if (ctrlOutput.V4) flag |= 0x0010;
            if (ctrlOutput.V5) flag |= 0x0020;
            if (ctrlOutput.V6) flag |= 0x0040;
            if (ctrlOutput.IV) flag |= 0x0080;

            return cmd.SetToManualControlMode(ctrlOutput.VIn, ctrlOutput.VOut, ctrlOutput.Pump, flag);
        }

        /// <summary>
        /// Starts or stops the requested self-calibration type on the liquid board for the
        /// calibration or verification role.
        /// </summary>
        private static NngBooleanModel SetSelfCalibration(NngCommMsg msg)
        {
            NngSelfCalibration calibration = msg.GetNngModel<NngSelfCalibration>();
            bool ret = LiquidControlBoard.Commands.SelfCalibration(calibration.SelfCalibrationType
                    , calibration.IsStart, GetCalibrationRole(calibration.Role));
            return new NngBooleanModel(ret);
        }

        private static NngBooleanModel RestoreSelfCalibration(NngCommMsg msg)
        {
            NngIntgerModel model = msg.GetNngModel<NngIntgerModel>();
            // The integer is cast to byte, so only values from 0 to 255 reach the board unchanged.
            bool ret = LiquidControlBoard.Commands.RestoreCalibration((byte)model.IntgerValue);
            return new NngBooleanModel(ret);
        }

        private static NngBooleanModel SetSelfCalibrationDate(NngCommMsg msg)
        {
            NngSelfCalibrationDate model = msg.GetNngModel<NngSelfCalibrationDate>();
            // Date is nullable, and reading .Value throws InvalidOperationException when the
            // request carries no date.
            bool ret = LiquidControlBoard.Commands.SetSelfCalibrationDate(model.SelfCalibrationType
                    , GetCalibrationRole(model.Role), model.Date.Value);
            return new NngBooleanModel(ret);
        }

        private static NngSelfCalibrationDate GetSelfCalibrationDate(NngCommMsg msg)
        {
            NngSelfCalibrationDate model = msg.GetNngModel<NngSelfCalibrationDate>();
            DateTime calibrationDate;
            // The out value is used only when the board call reports success. On failure the reply
            // carries a null date.
            DateTime? ret = LiquidControlBoard.Commands.GetSelfCalibrationDate(model.SelfCalibrationType
                , GetCalibrationRole(model.Role), out calibrationDate) ? calibrationDate : null;
            return new NngSelfCalibrationDate(ret);
        }

        /// <summary>
        /// Every role other than Calibration maps to Verification.
        /// </summary>
        static CalibrationRole GetCalibrationRole(NngCalibrationRole nngRole)
        {
            return nngRole == NngCalibrationRole.Calibration ? CalibrationRole.Calibration : CalibrationRole.Verification;
        }

        #region control range info
        /// <summary>
        /// Builds the range list for the current board. SelectedControlRangeIndex is the logical id
        /// of the item being controlled. The modules are added in check order: for a liquid board,
        /// IPMH and then the first external module; for a gas board, IPMH, IPML and then the
        /// external module. A module that is offline is left out.
        /// </summary>
        private static NngControlRangeInfo GetRangeInfo(NngCommMsg msg)
        {
            NngControlRangeInfo ret = new NngControlRangeInfo();
            var cfg = ServiceManager.Controller.ControlOption.Clone();

            ret.Mode = cfg.RangeSelectionMode;
            ret.SelectedControlRangeIndex = ServiceManager.Controller.SelectedControllingFuncItem.LogicalId;
            if (ServiceManager.Controller.Board is LiquidControlBoard liquidBoard)
            {
                if (liquidBoard.IPMH.IsOnline == true)
                {
                    var mc = GetNngControlPM(liquidBoard.IPMH, BoardPMType.IPMH, ret.SelectedControlRangeIndex);
                    ret.Modules.Add(mc);
                }
                if (liquidBoard.IsExternalModuleOnline)
                {
                    var mc = GetNngControlPM(liquidBoard.ExternalModules[0], BoardPMType.External, ret.SelectedControlRangeIndex);
                    ret.Modules.Add(mc);
                }
            }
            else
            {
                if (ServiceManager.Controller.Board is GasControlBoard gasBoard)
                {
                    if (gasBoard.IPMH.IsOnline == true)
                    {
                        var mc = GetNngControlPM(gasBoard.IPMH, BoardPMType.IPMH, ret.SelectedControlRangeIndex);
                        ret.Modules.Add(mc);
                    }
                    if (gasBoard.IPML.IsOnline == true)
                    {
                        var mc = GetNngControlPM(gasBoard.IPML, BoardPMType.IPML, ret.SelectedControlRangeIndex);
                        // When IPMH is also online, IPML reports IPMH's unit as its auto-range
                        // unit, so both modules show the same auto-range unit.
                        if (gasBoard.IPMH.IsOnline == true)
                        {
                            mc.AutoRangePUnitId = gasBoard.IPMH.Channel.PUnit.Id;
                            mc.AutoRangePUnitText = gasBoard.IPMH.Channel.PType == PressureType.Absolute
                                ? gasBoard.IPMH.Channel.PUnit.Name + ".a"
                                : gasBoard.IPMH.Channel.PUnit.Name;
                        }

                        ret.Modules.Add(mc);
                    }
                    // The external module is listed only if the gas board supports external-module
                    // control. Only the first external module is used.
                    if (gasBoard.GasFeature.IsSupplyExternalPMControl &&  gasBoard.IsExternalModuleOnline)
                    {
                        var mc = GetNngControlPM(gasBoard.ExternalModules[0], BoardPMType.External, ret.SelectedControlRangeIndex);
                        // On a Gas_K211 board the list is cleared, so it holds only the external
                        // module, and control switches to that module's first range. That switch
                        // goes through SetRangeSelectedIndex, with its side effects of stopping
                        // auto-step and saving the config. SelectedControlRangeIndex and the
                        // IsSelected flags were computed before this switch, so the returned data
                        // still shows the earlier selection. First() throws if the module has no
                        // non-auto range.
                        if (gasBoard.Feature.BoardCategory == ControlBoardCategory.Gas_K211)
                        {
                            ret.Modules.Clear();
                            SetRangeSelectedIndex(mc.Ranges.First().ControlRangeIndex);
                        }
                        ret.Modules.Add(mc);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Auto-range items are skipped, so only the fixed ranges are listed. Unit texts get ".a"
        /// appended for absolute pressure.
        /// </summary>
        private static NngControlPM GetNngControlPM(TelveriaPressureModule telveriaPM, BoardPMType pMType, int selectedControlRangeIndex)
        {
            var pmRanges = telveriaPM.Channel.PressureFunctionalItems
                                .Where(o => o.IsAutoRange == false);
            var module = new NngControlPM()
            {
                BoardPMType = pMType,
                AutoRangePUnitId = telveriaPM.Channel.PUnit.Id,
                AutoRangePUnitText = telveriaPM.Channel.PType == PressureType.Absolute
                                        ? telveriaPM.Channel.PUnit.Name + ".a"
                                        : telveriaPM.Channel.PUnit.Name
            };

            foreach (var item in pmRanges)
            {
                NngControlPMRange range = new NngControlPMRange();
                range.RangeId = item.Id.ToString();
                range.RangeText = item.RangeText;
                range.RangeTextWithoutUnit = item.RangeTextWithoutUnit;

                range.UnitText = item.PType == PressureType.Absolute
                            ? item.PUnit.Name + ".a"
                            : item.PUnit.Name;
                // RangeIndex is the last decimal digit of the logical id. Example: logical id 23
                // gives RangeIndex 3 and the name "R3", while ControlRangeIndex keeps the full id
                // 23, which is the value SetRangeSelectedIndex looks up.
                range.RangeIndex = item.LogicalId % 10;
                range.RangeIndexName = $"R{range.RangeIndex}";
                // The full logical id is compared, so ranges on different modules that share a
                // last digit are not both marked as selected.
                range.IsSelected = selectedControlRangeIndex == item.LogicalId;

                range.ControlRangeIndex = item.LogicalId;
                range.URV = item.URV;
                range.LRV = item.LRV;

                module.Ranges.Add(range);
            }
            return module;
        }

        /// <summary>
        /// Wraps the logical-id overload so its result can be sent back as an NNG reply.
        /// </summary>
        private static NngBooleanModel SetRangeSelectedIndex(NngCommMsg msg)
        {
            bool ret = false;
            NngIntgerModel intgerModel = msg.GetNngModel<NngIntgerModel>();

            ret = SetRangeSelectedIndex(intgerModel.IntgerValue);
            return new NngBooleanModel(ret);
        }

        /// <summary>
        /// Looks up a controllable item by logical id. An unknown id returns false and nothing is
        /// saved. Selecting the item already in control returns true, also without saving.
        /// </summary>
        internal static bool SetRangeSelectedIndex(int LogicalId)
        {
            bool ret = false;
            var rangeItem = ServiceManager.Controller.ControlableFuncItems
               .FirstOrDefault(o => o.LogicalId == LogicalId);

            if (rangeItem != null)
            {
                //no change
                if (ServiceManager.Controller.SelectedControllingFuncItem.Id == rangeItem.Id)
                {
                    return true;
                }

                // In SameModule mode a liquid board returns true, without switching or saving,
                // when the target is on the same module as the current item. A gas board returns
                // true whenever its controlling module is online, whatever the target.
                if (ServiceManager.Controller.ControlOption.RangeSelectionMode == RangeSelectionMode.SameModule)
                {
                    if (ServiceManager.Controller.Board.IsLiquidControl)
                    {
                        if (rangeItem.Channel.Module.Id == ServiceManager.Controller.SelectedControllingFuncItem.Channel.Module.Id)
                            return true;
                    }
                    else
                    {
                        // Pressure come from one source.
                        if (ServiceManager.Controller.Board.ControllingModule.IsOnline)
                            return true;
                    }
                }

                // Stop is called in every running state except Starting and Started.
                if (AutoStepManager.Instance.RunningState != AutoStepRunningState.Starting && AutoStepManager.Instance.RunningState != AutoStepRunningState.Started)
                {
                    //Stop AutoStep current
                    AutoStepManager.Instance.Stop();
                }

                if (ServiceManager.Controller.SelectedControllingFuncItem.Id != rangeItem.Id)
                {
                    // A running setpoint output is switched back to measure before the controlled
                    // item changes.
                    if (ServiceManager.Controller.Status == ControllerRunningStatus.SetpointOutput)
                    {
                        ServiceManager.Controller.SetMeasure(true);
                    }

                    ret = ServiceManager.Controller.SetSelectedPressureFunctionItem(rangeItem);
                    if (ret)
                    {
                        // After a successful switch, the setpoint range is recalculated for the
                        // new item and the auto-step options are rebuilt from the user's auto-step
                        // config.
                        var options = ServiceManager.Controller.CalculateSetpointRangeForFunctionItem(rangeItem);
                        AutoStepManager.Instance.SetOption(AutoStepConfigHelper.ConvertAutoStepOption(UserConfigManager.GetAutoStepConfig(), options));
                    }
                }
                else
                    ret = true;

                // The logical id is saved whenever this point is reached, even if
                // SetSelectedPressureFunctionItem returned false.
                ControllerConfigHelper.SaveRangeSlectionConfig(LogicalId);
            }
            return ret;
        }

        /// <summary>
        /// The request message is not read. The setup info comes from the shared helper alone.
        /// </summary>
        private static NngControlSetupInfo GetControlSetupInfo(NngCommMsg msg)
        {
            return GetNngControlSetupInfo();
        }
        #endregion
    }
}
