/*
 * Connects the gas control board singleton to the base controller. Initialize subscribes to the
 * board's events, initializes the board, records the atmospheric reference item, hooks front-door
 * handling, and then starts the board daemon and the diagnosis. Whenever a module becomes
 * controllable, its pressure functional items receive logical ids in a per-module block and join
 * the controllable list, and removal takes them out again. Changing the controlling item or the
 * control option recomputes the stability, filter and mute settings from the item's range span.
 * Live-data updates feed the statistics from the controlling item.
 */
using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.BLL.Controller.Gas.Board;
using IXVOTRA.Common.Enum;
using Obdalio.Business;
using Obdalio.Business.Config;
using Obdalio.Business.Pressure;
using Obdalio.Business.PressureModule;
using Obdalio.Business.ProcessFunctions;
using Obdalio.Core;
using Obdalio.DotNetEx;
using Obdalio.Log;
using System;
using System.Linq;

namespace IXVOTRA.BLL.Controller.Gas
{
    public class GasController : BaseController
    {
        /// <summary>
        /// Reads the singleton on every access. Board returns the same object, so base-class
        /// operations act on this gas board.
        /// </summary>
        public GasControlBoard GasBoard
        {
            get { return GasControlBoard.Instance; }
        }

        public override IXVOTRA.BLL.Controller.Board.ControlBoard Board
        {
            get { return GasBoard; }
        }

        public GasController(XVersion firmwareVersion, XHardwareVersion hardwareVersion) : base(firmwareVersion, hardwareVersion)
        {

        }

        public override bool Initialize(Action<PressureModule, ControlBoard> pressureModuleConfigLoadingHandle)
        {
            Board.PressureModuleConfigLoadingHandle = pressureModuleConfigLoadingHandle;

            // Unsubscribing before subscribing means a repeated Initialize call does not attach
            // the handler twice. The live-data handler is assigned with "=", so it replaces any
            // earlier handler instead of adding one.
            Board.OnControlableModulesChanged -= Board_OnControlableModulesChanged;
            Board.OnControlableModulesChanged += Board_OnControlableModulesChanged;
            Board.OnControllingFunctionItemChanged -= Board_OnControllingFunctionItemChanged;
            Board.OnControllingFunctionItemChanged += Board_OnControllingFunctionItemChanged;
            Board.OnLivedataUpdating = Board_OnLiveDataUpdating;

            // If board initialization fails, the handlers and the loading handle stay attached.
            // The method then returns before the ATM reference, front-door hook, daemon and
            // diagnosis are set up.
            if (!Board.Initialize())
            {
                LogHelper.Error("Gas Board intialized failed!!!");

                return false;
            }

            // Read only after the board has initialized, because the ATM reference module comes
            // from the board.
            ATMRefFuncItem = GasBoard.ATMRefModule.Channel.SelectedPressureFunctionalItem;

            FrontDoorManager.Instance.OnFrontDoorOpeningTaskMethod = OnFrontDoorOpening;
            GasBoard.StartDaemon();
            GasDiagnosis.Initialize(this);
            return true;
        }

        private void Board_OnControllingFunctionItemChanged(ControlBoard sender, PressureFunctionalItem theNewFuncItem)
        {
            SetControlFunctionItemStabilty();
        }

        private void SetControlFunctionItemStabilty()
        {
            // Converts the controlling item's full range span to kPa, and the stability option
            // turns that into a one-sided deviation.
            var settingRefValue = Board.UnitConvertToKPa(SelectedControllingFuncItem.Range.Span, SelectedControllingFuncItem.PUnit);
            var dev = ControlOption.StabilityOption.GetStabilityValuekPaInSingleSide(settingRefValue);
            Board.SetControlStabilityConfig(dev, ControlOption.StabilityOption.StabilityTimeSeconds);
            // Only online internal modules get their filter limits updated to the new deviation.
            if (GasBoard.IPMH.IsOnline)
            {
                UpdatePMFilterMaxDelta(GasBoard.IPMH, dev);
            }
            if (GasBoard.IPML.IsOnline)
            {
                UpdatePMFilterMaxDelta(GasBoard.IPML, dev);
            }
            // The mute threshold is half the one-sided deviation. For example, a deviation of 0.02
            // kPa gives a mute value of 0.01 kPa.
            var muteValue = (float)(dev * 0.5);
            GasControlBoard.Commands.SetMuteControl(ControlOption.MuteControlEnable, muteValue);
        }

        /// <summary>
        /// Changes only filters that are enabled, sets their maximum delta in kPa, and writes the
        /// config back. Disabled filters are left untouched.
        /// </summary>
        private void UpdatePMFilterMaxDelta(TelveriaPressureModule pm, double singleSide_kPa)
        {
            foreach (var fi in pm.Channel.FunctionalItems)
            {
                FilterConfig fc = fi.FuncMgr.configHelper.GetFilterConfig();
                if (fc.Enable)
                {
                    fc.MaxDelta = singleSide_kPa;
                    fc.MaxDeltaUnit = PressureUnit.kPa;
                    fi.FuncMgr.configHelper.SetFilterConfig(fc);
                }
            }
        }

        private void Board_OnControlableModulesChanged(ControlBoard sender, TelveriaPressureModule pm, bool isAdd)
        {
            if (isAdd)
            {
                // Auto-range items are skipped and never added to the list. For example, items [A,
                // AutoRange, B] give A=21 and B=22.
                if (GasBoard.IPMH == pm)//logic id from 20(IPMH) called: 20-29
                {
                    int lid = 1;
                    foreach (var pf in pm.Channel.PressureFunctionalItems)
                    {
                        if (pf is PressureFunctionalItem_AutoRange)
                        {
                            continue;
                        }
                        pf.LogicalId = 20 + lid;
                        lid++;
                        _ControlableFuncItems.Add(pf);
                    }

                    pm.Channel.SetIsAutoRangeEnabled(ControlOption.RangeSelectionMode == RangeSelectionMode.AutoRange);
                }
                // Same numbering as IPMH, starting at 31.
                if (GasBoard.IPML == pm)//logic id from 30(IPML) call: 30-39
                {
                    int lid = 1;

                    foreach (var pf in pm.Channel.PressureFunctionalItems)
                    {
                        if (pf is PressureFunctionalItem_AutoRange)
                        {
                            continue;
                        }
                        pf.LogicalId = 30 + lid;
                        lid++;
                        _ControlableFuncItems.Add(pf);
                    }

                    pm.Channel.SetIsAutoRangeEnabled(ControlOption.RangeSelectionMode == RangeSelectionMode.AutoRange);
                }

                // Only the first external module is handled. Unlike the internal modules, every
                // item here, including auto-range items, gets an id from 41 upward and joins the
                // list.
                if (GasBoard.GasFeature.IsSupplyExternalPMControl)
                {
                    if (GasBoard.IsExternalModuleOnline && GasBoard.ExternalModules[0] == pm)
                    {
                        int lid = 1;

                        foreach (var pf in pm.Channel.PressureFunctionalItems)
                        {
                            pf.LogicalId = 40 + lid;
                            lid++;
                            _ControlableFuncItems.Add(pf);
                        }

                        pm.Channel.SetIsAutoRangeEnabled(ControlOption.RangeSelectionMode == RangeSelectionMode.AutoRange);
                    }
                }
            }
            else
            {
                // Removal drops the items each module added: non-auto-range items for internal
                // modules, all items for external ones.
                foreach (var pf in pm.Channel.PressureFunctionalItems.Where(o => !pm.IsInnerModule || !(o is PressureFunctionalItem_AutoRange)))
                    _ControlableFuncItems.Remove(pf);

                // When a removed external PM is the currently selected controlling port,
                // switch the controller reference port to IPMH.
                if (!pm.IsInnerModule && SelectedControllingFuncItem.Channel.Module.Id == pm.Id)
                {
                    // Falls back to IPMH's first functional item. If IPMH is offline, the
                    // selection is left unchanged.
                    if (GasBoard.IPMH.IsOnline)
                    {
                        SetSelectedPressureFunctionItem(GasBoard.IPMH.Channel.PressureFunctionalItems[0]);
                    }
                }

            }
        }

        public override bool UnInitialize()
        {
            return Board.UnInitialize();
        }

        /// <summary>
        /// Runs on each live-data update. Statistics receive the reference PV in kPa only when that
        /// PV is a TPressureVar. The tare list is refreshed only when the controlling item has a
        /// Tare process function.
        /// </summary>
        private void Board_OnLiveDataUpdating(IXVOTRA.BLL.Controller.Board.ControlBoard board)
        {
            var theContrllingFunctionItem = SelectedControllingFuncItem;
            //Update Statistics
            var pv = theContrllingFunctionItem.VarMgr.Ref.PV as TPressureVar;
            if (pv != null)
            {
                Statistics.Execute(pv.Value_kPa);
            }

            //Update tare list
            var tareProcess = theContrllingFunctionItem.FuncMgr.GetProcessFunction<Tare>();
            if (tareProcess != null)
            {
                Statistics.SetTare(tareProcess);
            }
        }

        /// <summary>
        /// The board receives new setting parameters only when pressure type, volume type or fixed
        /// volume differ from the current option, or when the call forces it. The other fields are
        /// applied locally.
        /// </summary>
        public override bool SetControlOption(ControlOption option, bool forcedSendBoard = false)
        {
            bool isNeedSendControlCommandsToBoard = false;

            if (option.PressureType != ControlOption.PressureType
                || option.VolumeType != ControlOption.VolumeType
                || !option.VolumeML_Fixed.IsEqual(ControlOption.VolumeML_Fixed)
                || forcedSendBoard)
            {
                isNeedSendControlCommandsToBoard = true;
            }

            bool isSettedSuccessfully = true;

            if (isNeedSendControlCommandsToBoard)
            {
                var gasConfig = new GasControlSettingParameters(option);
                // On failure the method returns false, and ControlOption is not replaced.
                if (!GasBoard.SetControlSettingParameters(gasConfig))
                {
                    isSettedSuccessfully = false;
                }
            }

            if (isSettedSuccessfully)
            {
                // The comparisons here and below read the old ControlOption, so they must run
                // before it is replaced further down.
                if (option.FixedATMPV_kPa_Abs != ControlOption.FixedATMPV_kPa_Abs)
                    Board.ControlCommands.SetFixedATMPV_kPa_Abs(option.FixedATMPV_kPa_Abs);
            }

            if (isSettedSuccessfully)
            {
                bool isPressureTypeChanged = false, isControlSetChanged = false, isVentSetChanged = false, isAutoventPressureChanged;
                // The target is converted using the old TargetPressure and unit. For example,
                // switching a 100 kPa gauge target to absolute with an atmosphere of 101.3 kPa
                // gives 201.3 kPa. Switching the other way subtracts the atmosphere.
                double target = TargetPressure;
                if (option.PressureType != ControlOption.PressureType)
                {
                    isPressureTypeChanged = true;
                    var atm = Board.GetAtmosphere_kPa_Abs();
                    if (option.PressureType == PressureType.Absolute)
                    {
                        target = TargetPressure + Board.UnitConvertFromKPa(atm, PressureUnit);
                    }
                    else
                    {
                        target = TargetPressure - Board.UnitConvertFromKPa(atm, PressureUnit);
                    }
                }

                isControlSetChanged = option.ControlSlewRateOption != ControlOption.ControlSlewRateOption;
                isVentSetChanged = option.VentSlewRateOption != ControlOption.VentSlewRateOption;
                isAutoventPressureChanged = option.AutoVentPressurekPa != ControlOption.AutoVentPressurekPa;

                // Replaced before the stability is recomputed, so that
                // SetControlFunctionItemStabilty reads the new stability option and mute setting.
                ControlOption = option;
                SetControlFunctionItemStabilty();
                Board.SetAutoZeroEnable(ControlOption.IsAutoZero);

                if (isPressureTypeChanged)
                {
                    // The switch action is reset before listeners hear about the pressure-type
                    // change.
                    Board.SwitchAction.Reset();
                    OnPressureTypeChanged(option.PressureType);
                }

                // While controlling, control restarts with the converted target. While venting,
                // the vent is reissued. In any other status, the base overload is called with a
                // final false argument.
                switch (Board.Status)
                {
                    case ControllerRunningStatus.Controling:
                        if (isPressureTypeChanged || isControlSetChanged)
                        {
                            SetControl(option.PressureType, target, PressureUnit);
                        }
                        break;
                    case ControllerRunningStatus.Venting:
                        if (isPressureTypeChanged || isVentSetChanged || isAutoventPressureChanged)
                            SetVent();
                        break;
                    default:
                        if (isPressureTypeChanged || isControlSetChanged)
                        {
                            base.SetControl(option.PressureType, target, PressureUnit, false);
                        }
                        break;
                }

                // Range mode and vent-convert settings are copied to the board last, after the
                // status handling.
                Board.RangeSelectionMode = ControlOption.RangeSelectionMode;
                Board.VentConvertMeasure_Enable = ControlOption.VentConvertMeasure_Enable;
                Board.VentConvertMeasure_DwellSeconds = ControlOption.VentConvertMeasure_DwellSeconds;
            }

            return isSettedSuccessfully;
        }

        private void OnFrontDoorOpening(FrontDoorManager.FrontDoorRunningContext frontDoorContext)
        {
            var vs = VentSettings.CreateVentSettingsForInternalVent(ControlOption);
            // In manual range mode, the option is switched to auto range through SetControlOption
            // before venting. That call's result is not checked.
            if (Board.RangeSelectionMode == RangeSelectionMode.Manual)
            {
                var autoRangeOption = ControlOption.Clone();
                autoRangeOption.RangeSelectionMode = RangeSelectionMode.AutoRange;
                var ret = SetControlOption(autoRangeOption);
            }
            Board.SetVent(vs);
            // Progress is reported only after the internal vent has been started.
            frontDoorContext.SetProgress(10);
            if (!frontDoorContext.Manager.WaitVentToFinished(30000, 80, frontDoorContext.ClosedEvents, 100))
                return;
        }
    }
}
