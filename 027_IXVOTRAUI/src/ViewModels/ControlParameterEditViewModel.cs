/*
 * Backs the control-parameter edit screen. Each command either opens a value keyboard or flips a
 * flag, then pushes the new value to the controller through ControllerAPI or SystemAPI. Only when
 * that call returns true is the value copied into the shared ControlParameters object the view
 * binds to. A false return shows a localized save-failed dialog and leaves the local value
 * unchanged, and a cancelled keyboard does nothing at all. Construction wires every command, fills
 * the medium list, calls GetControlParameterInfo and then applies the meteorology-mode override.
 * The logo and warning windows open modally, and GetControlParameterInfo is called again once each
 * one closes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using MaterialDesignThemesBase;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System;
using System.Collections.Generic;
using System.Windows;
using Obdalio.Log;

namespace IXVOTRA.UI.ViewModels
{
    public partial class ControlParameterEditViewModel : WindowViewModelBase
    {
        public bool IsShowUserItem
        {
            get
            {
                return _IsShowUserItem;
            }
            set
            {
                SetProperty(ref _IsShowUserItem, value);
            }
        }

        /// <summary>
        /// Starts false, so the user and manufacturer items begin hidden.
        /// </summary>
        private bool _IsShowUserItem = false;

        public bool IsFixedCavityEnabled
        {
            get
            {
                return _IsFixedCavityEnabled;
            }
            set
            {
                SetProperty(ref _IsFixedCavityEnabled, value);
            }
        }

        /// <summary>
        /// Starts true; InitMeteorologyMode turns it off when the controller reports a meteorology
        /// version.
        /// </summary>
        private bool _IsFixedCavityEnabled = true;

        public bool IsShowManufactorItem
        {
            get
            {
                return _IsShowManufactorItem;
            }
            set
            {
                SetProperty(ref _IsShowManufactorItem, value);
            }
        }

        private bool _IsShowManufactorItem = false;

        public ControlParameters ControlParameters
        {
            get
            {
                return _ControlParameters;
            }
            set
            {
                SetProperty(ref _ControlParameters, value);
            }
        }

        /// <summary>
        /// Every command edits this instance's members in place instead of assigning a new
        /// ControlParameters.
        /// </summary>
        private ControlParameters _ControlParameters = new ControlParameters();

        public List<PressureMedium> MediumList
        {
            get
            {
                return _MediumList;
            }
            set
            {
                SetProperty(ref _MediumList, value);
            }
        }

        /// <summary>
        /// The constructor fills this with Water, Gas and Oil, in that order. Each entry displays
        /// its localized name through PressureMedium.ToString.
        /// </summary>
        private List<PressureMedium> _MediumList = new List<PressureMedium>();

        public PressureMedium CurrentMedium
        {
            get
            {
                return _CurrentMedium;
            }
            set
            {
                // The choice is sent to the system as the enum's int value before anything is
                // stored, so value must not be null. On success the medium is also copied into the
                // existing ControlParameters.PressureMedium object. On failure the stored
                // selection and ControlParameters stay as they were and a dialog is shown.
                bool result = SystemAPI.SetPressureMedium((int)value.Medium);

                if (result)
                {
                    SetProperty(ref _CurrentMedium, value);
                    ControlParameters.PressureMedium.Medium = _CurrentMedium.Medium;
                }
                else
                {
                    var languageResource = LanguageHelper.LanguageResource;
                    // The failure dialog has a LAN_Tip title and text built from LAN_Save and
                    // LAN_Failed through CombineMultiLanguage. Every handler below reuses this
                    // same dialog.
                    InformationDialog infoWindow = new InformationDialog(languageResource["LAN_Tip"], CombineMultiLanguage(new List<string>() { languageResource["LAN_Save"], languageResource["LAN_Failed"] }), false);
                    infoWindow.ShowDialog();
                }
            }
        }

        private PressureMedium _CurrentMedium = new PressureMedium();

        public IRelayCommand SetZeroReturnerLimitPressureCommand { get; private set; }

        public IRelayCommand EditCheckFrontDoorCommand { get; private set; }

        public IRelayCommand EditAdaptiveCavityCommand { get; private set; }

        public IRelayCommand EditVolumeOfCavityCommand { get; private set; }

        public IRelayCommand EditControlPressureRangeCommand { get; private set; }

        public IRelayCommand StartingUpLogoCommand { get; private set; }

        public IRelayCommand EditReciprocationModeDrvLowPowerCommand { get; private set; }

        public IRelayCommand EditCPSAutoCheckEnableCommand { get; private set; }

        public IRelayCommand EditDeadBandSelfAdaptiveEnableCommand { get; private set; }

        public IRelayCommand EditPMFilterEnableCommand { get; private set; }

        public IRelayCommand EditPMFilterSamplingTimeCommand { get; private set; }

        public IRelayCommand SetElectronicDecompressorShootThroughCommand { get; private set; }

        public IRelayCommand EditWarningSettingsCommand { get; private set; }

        public IRelayCommand SetPumpBlockingsCurrentCommand { get; private set; }

        /// <summary>
        /// Stores the role passed to the constructor; it defaults to Operator.
        /// </summary>
        public PasswordRole _Role = PasswordRole.Operator;

        public ControlParameterEditViewModel(PasswordRole role)
        {
            _Role = role;

            // Each command maps to one private handler and has no CanExecute predicate, so any
            // gating happens inside the handler.
            SetZeroReturnerLimitPressureCommand = new RelayCommand(SetZeroReturnerLimitPressure);
            EditCheckFrontDoorCommand = new RelayCommand(EditCheckFrontDoor);
            EditAdaptiveCavityCommand = new RelayCommand(EditAdaptiveCavity);
            EditVolumeOfCavityCommand = new RelayCommand(EditVolumeOfCavity);
            EditControlPressureRangeCommand = new RelayCommand(EditControlPressureRange);
            StartingUpLogoCommand = new RelayCommand(StartingUpLogo);
            EditReciprocationModeDrvLowPowerCommand = new RelayCommand(EditReciprocationModeDrvLowPower);
            EditCPSAutoCheckEnableCommand = new RelayCommand(EditCPSAutoCheckEnable);
            EditDeadBandSelfAdaptiveEnableCommand = new RelayCommand(EditDeadBandSelfAdaptiveEnable);
            EditPMFilterEnableCommand = new RelayCommand(EditPMFilterEnable);
            EditPMFilterSamplingTimeCommand = new RelayCommand(EditPMFilterSamplingTime);
            SetElectronicDecompressorShootThroughCommand = new RelayCommand(SetElectronicDecompressorShootThrough);
            EditWarningSettingsCommand = new RelayCommand(EditWarningSettings);
            SetPumpBlockingsCurrentCommand = new RelayCommand(SetPumpBlockingsCurrent);

            MediumList.Add(new PressureMedium() { Medium = IXVOTRA.Common.Enum.PressureMedium.Water });
            MediumList.Add(new PressureMedium() { Medium = IXVOTRA.Common.Enum.PressureMedium.Gas });
            MediumList.Add(new PressureMedium() { Medium = IXVOTRA.Common.Enum.PressureMedium.Oil });

            // Runs before InitMeteorologyMode, so the meteorology override of VolumeTypeIsAdaption
            // is the last write during construction.
            GetControlParameterInfo();

            InitMeteorologyMode();
        }

        /// <summary>
        /// A null reply is treated like a non-meteorology controller and changes nothing. Otherwise
        /// the fixed-cavity option is disabled and adaptive volume is cleared in the local model
        /// only; nothing here sends that value to the controller.
        /// </summary>
        private void InitMeteorologyMode()
        {
            NngMeteorologyInfo nngMeteorologyInfo = ControllerAPI.GetControllerMeteorologyMode();

            if (nngMeteorologyInfo != null && nngMeteorologyInfo.IsMeteorologyVersion)
            {
                IsFixedCavityEnabled = false;
                ControlParameters.VolumeTypeIsAdaption = false;
            }
        }

        private void SetZeroReturnerLimitPressure()
        {
            // Returns immediately while the zero-returner limit is hidden, so invoking the command
            // then edits nothing.
            if (!ControlParameters.IsShowZeroReturnerLimit)
                return;

            var ret = LanguageHelper.LanguageResource;

            // The keyboard accepts 5 to 500 kPa and is prefilled with the current value.
            ValueRangeType valueRangeType = new ValueRangeType(5, 500, " kPa");
            DigitalKeyboard keyboard = new DigitalKeyboard(ret["LAN_ZeroValvePressureLimit"], valueRangeType, ControlParameters.ZeroReturnerLimitPressurekPa.ToString());
            var keyboardResult = keyboard.ShowDialog();

            // Cancel skips everything. An entry such as 120 is parsed as a double and sent, and
            // the local limit becomes 120 kPa only after the controller returns true.
            if (keyboardResult.Value)
            {
                double setResult = Double.Parse(keyboard.ReturnValue);

                bool result = ControllerAPI.SetZeroReturnerLimitPressurekPa(setResult);

                if (result)
                {
                    ControlParameters.ZeroReturnerLimitPressurekPa = setResult;
                }
                else
                {
                    InformationDialog infoWindow = new InformationDialog(ret["LAN_Tip"], CombineMultiLanguage(new List<string>() { ret["LAN_Save"], ret["LAN_Failed"] }), false);
                    infoWindow.ShowDialog();
                }
            }
        }

        private void SetPumpBlockingsCurrent()
        {
            // This flag is false by default in ControlParameters, so the handler does nothing
            // until the flag is set.
            if (!ControlParameters.EditPumpBlockingsCurrentEnable)
                return;

            var ret = LanguageHelper.LanguageResource;

            // Accepts 1 to 6 A; the entry is parsed and sent as a float.
            ValueRangeType valueRangeType = new ValueRangeType(1, 6, " A");
            DigitalKeyboard keyboard = new DigitalKeyboard(ret["LAN_PumpBlockingsCurrent"], valueRangeType, ControlParameters.PumpBlockingsCurrent.ToString());
            var keyboardResult = keyboard.ShowDialog();

            if (keyboardResult.Value)
            {
                float setResult = float.Parse(keyboard.ReturnValue);

                bool result = ControllerAPI.SetPumpBlockingsCurrent(setResult);

                if (result)
                {
                    ControlParameters.PumpBlockingsCurrent = setResult;
                }
                else
                {
                    InformationDialog infoWindow = new InformationDialog(ret["LAN_Tip"], CombineMultiLanguage(new List<string>() { ret["LAN_Save"], ret["LAN_Failed"] }), false);
                    infoWindow.ShowDialog();
                }
            }
        }

        private void EditCheckFrontDoor()
        {
            // Toggle pattern: send the negation of the current flag, then flip the local flag only
            // on success. For example, CheckFrontDoor false sends true and becomes true after a
            // true reply. The other toggle handlers below follow the same shape.
            var res = SystemAPI.SetIsCheckFrontDoor(!ControlParameters.CheckFrontDoor);

            if (res)
            {
                ControlParameters.CheckFrontDoor = !ControlParameters.CheckFrontDoor;
            }
            else
            {
                var ret = LanguageHelper.LanguageResource;
                InformationDialog infoWindow = new InformationDialog(ret["LAN_Tip"], CombineMultiLanguage(new List<string>() { ret["LAN_Save"], ret["LAN_Failed"] }), false);
                infoWindow.ShowDialog();
            }
        }

        private void EditAdaptiveCavity()
        {
            // SetVolumeOption takes mode and volume together, so toggling the mode resends the
            // unchanged VolumeML.
            var res = ControllerAPI.SetVolumeOption(!ControlParameters.VolumeTypeIsAdaption, ControlParameters.VolumeML);

            if (res)
            {
                ControlParameters.VolumeTypeIsAdaption = !ControlParameters.VolumeTypeIsAdaption;
            }
            else
            {
                var ret = LanguageHelper.LanguageResource;
                InformationDialog infoWindow = new InformationDialog(ret["LAN_Tip"], CombineMultiLanguage(new List<string>() { ret["LAN_Save"], ret["LAN_Failed"] }), false);
                infoWindow.ShowDialog();
            }
        }

        private void EditVolumeOfCavity()
        {
            var ret = LanguageHelper.LanguageResource;

            // Accepts 0 to 2000 mL, parsed as an integer. The current adaptive mode is resent
            // together with the new volume.
            ValueRangeType valueRangeType = new ValueRangeType(0, 2000, " mL");
            DigitalKeyboard keyboard = new DigitalKeyboard(ret["LAN_VolumeOfCavity"], valueRangeType, ControlParameters.VolumeML.ToString(), 0);
            var keyboardResult = keyboard.ShowDialog();

            if (keyboardResult.Value)
            {
                int setResult = int.Parse(keyboard.ReturnValue);

                bool result = ControllerAPI.SetVolumeOption(ControlParameters.VolumeTypeIsAdaption, setResult);

                if (result)
                {
                    ControlParameters.VolumeML = setResult;
                }
                else
                {
                    InformationDialog infoWindow = new InformationDialog(ret["LAN_Tip"], CombineMultiLanguage(new List<string>() { ret["LAN_Save"], ret["LAN_Failed"] }), false);
                    infoWindow.ShowDialog();
                }
            }
        }

        private void EditControlPressureRange()
        {
            // Gated by ControlParameters.EditControlPressureRangeEnable, which is true by default.
            if (ControlParameters.EditControlPressureRangeEnable == false) return;
            var ret = LanguageHelper.LanguageResource;
            RangeUnitKeyboard rangeUnitKeyBoard = new RangeUnitKeyboard(ret["LAN_ProductInfo_PressureRange"], this.ControlParameters.ControlPressureRange, this.ControlParameters.ControlPressureUnitId, this.ControlParameters.ControlPressureRange.Symbol, true, -1, ControlParameters.ControlPressurePType);
            // Limits typed input to 8 characters.
            rangeUnitKeyBoard.MaxLength = 8;
            bool? result = rangeUnitKeyBoard.ShowDialog();

            if (result.Value)
            {
                // Lower bound, upper bound, unit id and pressure type from the keyboard go to the
                // controller in a single call.
                bool setresult = ControllerAPI.SetSystemControlPressureRange(rangeUnitKeyBoard.RangeUnitKeyBoardReturnValue.Lower, rangeUnitKeyBoard.RangeUnitKeyBoardReturnValue.Upper, rangeUnitKeyBoard.UnitId, rangeUnitKeyBoard.PType);

                if (setresult)
                {
                    // Updates the existing range object field by field. RefreshDesc is called
                    // after the bounds and symbol are set so the description is built from the new
                    // values.
                    ControlParameters.ControlPressureRange.Lower = rangeUnitKeyBoard.RangeUnitKeyBoardReturnValue.Lower;
                    ControlParameters.ControlPressureRange.Upper = rangeUnitKeyBoard.RangeUnitKeyBoardReturnValue.Upper;
                    ControlParameters.ControlPressureUnitId = rangeUnitKeyBoard.UnitId;
                    ControlParameters.ControlPressureRange.Symbol = rangeUnitKeyBoard.UnitText;
                    ControlParameters.ControlPressureRange.RefreshDesc();
                    ControlParameters.ControlPressurePType = rangeUnitKeyBoard.PType;
                }
                else
                {
                    InformationDialog infoWindow = new InformationDialog(ret["LAN_Tip"], CombineMultiLanguage(new List<string>() { ret["LAN_Save"], ret["LAN_Failed"] }), false);
                    infoWindow.ShowDialog();
                }

            }
        }

        private void StartingUpLogo()
        {
            // The window blocks until closed, and GetControlParameterInfo then runs whatever the
            // window's result was.
            StartingUpLogoEditWindow startingUpLogoEditWindow = new StartingUpLogoEditWindow();
            startingUpLogoEditWindow.ShowDialog();
            GetControlParameterInfo();
        }

        private void EditReciprocationModeDrvLowPower()
        {
            var ret = LanguageHelper.LanguageResource;

            // Accepts 0 to 1 with no unit; the entry is parsed as a float.
            ValueRangeType valueRangeType = new ValueRangeType(0, 1, "");
            DigitalKeyboard keyboard = new DigitalKeyboard(ret["LAN_ReciprocationModeDrvLowPower"], valueRangeType, ControlParameters.ReciprocationModeDrvLowPower.ToString());
            var keyboardResult = keyboard.ShowDialog();

            if (keyboardResult.Value)
            {
                float setResult = float.Parse(keyboard.ReturnValue);

                bool result = SystemAPI.SetReciprocationDrvLowPowerPWM(setResult);

                if (result)
                {
                    ControlParameters.ReciprocationModeDrvLowPower = setResult;
                }
                else
                {
                    InformationDialog infoWindow = new InformationDialog(ret["LAN_Tip"], CombineMultiLanguage(new List<string>() { ret["LAN_Save"], ret["LAN_Failed"] }), false);
                    infoWindow.ShowDialog();
                }
            }
        }

        private void EditCPSAutoCheckEnable()
        {
            var res = SystemAPI.SetCPSAuteCheckEnable(!ControlParameters.CPSAutoCheckEnable);
            if (res)
            {
                ControlParameters.CPSAutoCheckEnable = !ControlParameters.CPSAutoCheckEnable;
                // Logs the value after the flip, which is the value the system accepted.
                LogHelper.Info($"CPS auto check enable changed{ControlParameters.CPSAutoCheckEnable}");
            }
            else
            {
                var ret = LanguageHelper.LanguageResource;
                InformationDialog infoWindow = new InformationDialog(ret["LAN_Tip"], CombineMultiLanguage(new List<string>() { ret["LAN_Save"], ret["LAN_Failed"] }), false);
                infoWindow.ShowDialog();
            }
        }

        private void EditDeadBandSelfAdaptiveEnable()
        {
            // Same toggle shape as the other flags: the local value flips only after the system
            // accepts the negated value.
            var res = SystemAPI.SetDeadBandSelfAdaptiveEnable(!ControlParameters.DeadBandSelfAdaptiveEnable);

            if (res)
            {
                ControlParameters.DeadBandSelfAdaptiveEnable = !ControlParameters.DeadBandSelfAdaptiveEnable;
            }
            else
            {
                var ret = LanguageHelper.LanguageResource;
                InformationDialog infoWindow = new InformationDialog(ret["LAN_Tip"], CombineMultiLanguage(new List<string>() { ret["LAN_Save"], ret["LAN_Failed"] }), false);
                infoWindow.ShowDialog();
            }
        }

        private void EditPMFilterEnable()
        {
            // The filter API takes the flag and the sampling seconds together, so the current
            // Seconds value is resent unchanged.
            var res = ControllerAPI.SetBoardPMFilter(!ControlParameters.BoardPMFilter.Enable, ControlParameters.BoardPMFilter.Seconds);

            if (res)
            {
                ControlParameters.BoardPMFilter.Enable = !ControlParameters.BoardPMFilter.Enable;
            }
            else
            {
                var ret = LanguageHelper.LanguageResource;
                InformationDialog infoWindow = new InformationDialog(ret["LAN_Tip"], CombineMultiLanguage(new List<string>() { ret["LAN_Save"], ret["LAN_Failed"] }), false);
                infoWindow.ShowDialog();
            }
        }

        private void EditPMFilterSamplingTime()
        {
            var ret = LanguageHelper.LanguageResource;

            // The bounds come from BoardPMFilter (1 and 20 by default), so changing them there
            // widens or narrows this keyboard. For example, with Seconds at 2 and an entry of 5,
            // the call sends (Enable, 5) and Seconds becomes 5 on success.
            int lower = ControlParameters.BoardPMFilter.SecondsLower;
            int upper = ControlParameters.BoardPMFilter.SecondsUpper;

            ValueRangeType valueRangeType = new ValueRangeType(lower, upper, " s");
            DigitalKeyboard keyboard = new DigitalKeyboard(ret["LAN_ModuleFilteringSamplingTime"], valueRangeType, ControlParameters.BoardPMFilter.Seconds.ToString(), 0);
            var keyboardResult = keyboard.ShowDialog();

            if (keyboardResult.Value)
            {
                int setResult = int.Parse(keyboard.ReturnValue);

                bool result = ControllerAPI.SetBoardPMFilter(ControlParameters.BoardPMFilter.Enable, setResult);

                if (result)
                {
                    ControlParameters.BoardPMFilter.Seconds = setResult;
                }
                else
                {
                    InformationDialog infoWindow = new InformationDialog(ret["LAN_Tip"], CombineMultiLanguage(new List<string>() { ret["LAN_Save"], ret["LAN_Failed"] }), false);
                    infoWindow.ShowDialog();
                }
            }
        }

        private void SetElectronicDecompressorShootThrough()
        {
            // Flips the decompressor shoot-through flag using the same negate-then-confirm toggle
            // pattern.
            var res = ControllerAPI.SetElectronicDecompressorShootThrough(!ControlParameters.ElectronicDecompressorShootThrough);

            if (res)
            {
                ControlParameters.ElectronicDecompressorShootThrough = !ControlParameters.ElectronicDecompressorShootThrough;
            }
            else
            {
                var ret = LanguageHelper.LanguageResource;
                InformationDialog infoWindow = new InformationDialog(ret["LAN_Tip"], CombineMultiLanguage(new List<string>() { ret["LAN_Save"], ret["LAN_Failed"] }), false);
                infoWindow.ShowDialog();
            }
        }

        private void EditWarningSettings()
        {
            // Opens modally; GetControlParameterInfo runs after it closes, whatever its result.
            WarningWindowStrategySettingWindow warningWindowStrategySettingWindow = new WarningWindowStrategySettingWindow();
            warningWindowStrategySettingWindow.ShowDialog();
            GetControlParameterInfo();
        }
    }
}
