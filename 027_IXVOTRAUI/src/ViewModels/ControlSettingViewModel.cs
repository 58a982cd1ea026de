/*
 * Backs the control settings screen by loading a ControlSetupInfo snapshot from CommonData and
 * exposing it, with a few display values, for binding. Sixteen commands are wired to private
 * handlers. Most handlers take an enum name from the command parameter, or toggle a flag, or read
 * a number from a keyboard dialog, and then send that one value through ControllerAPI. When the
 * call returns false, every such handler shows a localized "setting failed" dialog. When it
 * succeeds, the handler either patches the changed field locally or reloads the whole snapshot,
 * and each reload reapplies the rule that forces the slew rate off outside custom mode.
 */
using CommunityToolkit.Mvvm.Input;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using System.Windows.Input;
using Obdalio.Core;

namespace IXVOTRA.UI.ViewModels
{
    public class ControlSettingViewModel : MasterStyle.WindowViewModelBase
    {
        public ControlSettingViewModel()
        {
            // The string-typed commands get the command parameter as the name of an enum member
            // and parse it in the handler; the other commands take no parameter.
            EditPressureTypeCommand = new RelayCommand<string>(EditPressureType);
            EditPressureControlRateCommand = new RelayCommand(EditPressureControlRate);
            EditStabilityJudgmentCommand = new RelayCommand(EditStabilityJudgment);
            EditSetpointLimitCommand = new RelayCommand(EditSetpointLimit);
            ChangeIsZeroClearingCommand = new RelayCommand(ChangeIsZeroClearing);
            EditRangeSelectionModeCommand = new RelayCommand<string>(EditRangeSelectionMode);
            EditControlModeCommand = new RelayCommand<string>(EditControlMode);
            RateLimitSwitchCommand = new RelayCommand(RateLimitSwitch);
            EditHeadHeightCorrectionCommand = new RelayCommand(EditHeadHeightCorrection);
            EditTareCommand = new RelayCommand(EditTare);
            AdvancedSettingCommand = new RelayCommand(AdvancedSetting);
            EditVentConvertMeasureCommand = new RelayCommand(EditVentConvertMeasure);
            EditStableDwellTimeCommand = new RelayCommand(EditStableDwellTime);
            EditFixedAtmValueCommand = new RelayCommand(EditFixedAtmValue);
            EditManualStepModeCommand=new RelayCommand<string>(EditManualStepMode);
            EditSetpointModeCommand=new RelayCommand<string>(EditSetpointMode);

            // The snapshot must be loaded first because the stability text and the mode switch
            // below both read from it.
            ControlSetupInfo = CommonData.GetControlSetupInfo();
            // Joins the two stability texts with a comma, e.g. "0.01%" and "5 s" give "0.01%, 5
            // s".
            StabilityJudgment = ControlSetupInfo.Stability.StabilityText + ", " + ControlSetupInfo.Stability.StabilityTimeText;
            // Picks the mode icon resource key and decides whether the rate-limit switch is shown;
            // any other mode value leaves both at their defaults.
            switch (ControlSetupInfo.ControllerMode)
            {
                case ControlWorkingPattern.HighSpeedTrigerMode:
                    ControlModeIconSource = "highSpeedControlMode_ControlSetting_DrawingImage";
                    IsShowRateLimitSwitch = false;
                    // In high-speed and standard modes the local slew rate is marked disabled
                    // regardless of what was loaded, so the rate text falls back to the
                    // maximum-rate label.
                    ControlSetupInfo.SlewRate.Enabled = false;
                    break;
                case ControlWorkingPattern.StandardControlMode:
                    ControlModeIconSource = "standardControlMode_ControlSetting_DrawingImage";
                    IsShowRateLimitSwitch = false;
                    ControlSetupInfo.SlewRate.Enabled = false;
                    break;
                case ControlWorkingPattern.CustomMode:
                    ControlModeIconSource = "customControlMode_ControlSetting_DrawingImage";
                    IsShowRateLimitSwitch = true;
                    break;
            }
            // Runs after the switch because the text depends on SlewRate.Enabled, which the switch
            // may have just cleared.
            RefreshSlewRateText();
            Title = Configuration.LanguageHelper.LanguageResource["LAN_ControlSetting"];
        }

        /// <summary>
        /// Holds the current snapshot; it is replaced as a whole on reload, so code holding an
        /// older reference sees stale data.
        /// </summary>
        private ControlSetupInfo _ControlSetupInfo;
        /// <summary>
        /// Display string of the form "stability text, time text", kept apart from ControlSetupInfo
        /// and refreshed only by the constructor, EditControlMode and EditStabilityJudgment.
        /// </summary>
        private string _StabilityJudgment = string.Empty;
        private string _ControlModeIconSource = string.Empty;
        /// <summary>
        /// True only in custom mode, where the slew rate may be switched on.
        /// </summary>
        private bool _IsShowRateLimitSwitch;
        /// <summary>
        /// Selects between the main page and the advanced page of this same view model; starts on
        /// the main page.
        /// </summary>
        private bool _IsShowAdvancedSetting = false;
        /// <summary>
        /// Window title, switched between the control-setting and advanced-setting resource
        /// strings.
        /// </summary>
        private string _Title = string.Empty;

        //选择量程
        public ICommand EditPressureTypeCommand { get; private set; }
        //修改回零速率
        public ICommand EditPressureControlRateCommand { get; private set; }
        //修改稳定判断
        public ICommand EditStabilityJudgmentCommand { get; private set; }
        //修改目标设定
        public ICommand EditSetpointLimitCommand { get; private set; }
        //修改清零模式
        public ICommand ChangeIsZeroClearingCommand { get; private set; }
        //修改量程模式
        public ICommand EditRangeSelectionModeCommand { get; private set; }
        //修改控制模式
        public ICommand EditControlModeCommand { get; private set; }
        //速率限制开关
        public ICommand RateLimitSwitchCommand { get; private set; }
        //液柱高度修正
        public ICommand EditHeadHeightCorrectionCommand { get; private set; }
        //去皮
        public ICommand EditTareCommand { get; private set; }
        //高级设定
        public ICommand AdvancedSettingCommand { get; private set; }
        //修改VentConvertMeasure
        public ICommand EditVentConvertMeasureCommand { get; private set; }
        //修改稳定判断停留时间
        public ICommand EditStableDwellTimeCommand { get; private set; }
        //修改固定大气压
        public ICommand EditFixedAtmValueCommand { get; private set; }
        //修改MANU阶跃检测
        public ICommand EditManualStepModeCommand { get; private set; }
        //切换设定模式
        public ICommand EditSetpointModeCommand { get; private set; }


        /// <summary>
        /// Replaced as a whole by ReloadControlSetupInfo and EditControlMode; other handlers change
        /// its members in place.
        /// </summary>
        public ControlSetupInfo ControlSetupInfo
        {
            get { return _ControlSetupInfo; }
            set { SetProperty(ref _ControlSetupInfo, value); }
        }
        public string StabilityJudgment
        {
            get { return _StabilityJudgment; }
            set { SetProperty(ref _StabilityJudgment, value); }
        }
        public string ControlModeIconSource
        {
            get { return _ControlModeIconSource; }
            set { SetProperty(ref _ControlModeIconSource, value); }
        }
        public bool IsShowRateLimitSwitch
        {
            get { return _IsShowRateLimitSwitch; }
            set { SetProperty(ref _IsShowRateLimitSwitch, value); }
        }
        public bool IsShowAdvancedSetting
        {
            get { return _IsShowAdvancedSetting; }
            set { SetProperty(ref _IsShowAdvancedSetting, value); }
        }
        public string Title
        {
            get { return _Title; }
            set { SetProperty(ref _Title, value); }
        }

        //修改量程模式
        private void EditRangeSelectionMode(string strMode)
        {
            // Enum.Parse throws if the parameter is not a member name of RangeSelectionMode.
            var eMode = (RangeSelectionMode)Enum.Parse(typeof(RangeSelectionMode), strMode);
            var result = ControllerAPI.SetRangeSelectionMode(eMode);
            if (!result)
            {
                var resource = Configuration.LanguageHelper.LanguageResource;
                var ib = new Framework.InformationDialog(resource["LAN_Tip"], CombineMultiLanguage(new List<string>() { resource["LAN_Setting"], resource["LAN_Failed"] }), false);
                ib.ShowDialog();
                return;
            }

            // Only this one field is updated locally on success; the snapshot is not reloaded.
            ControlSetupInfo.RangeSelectionMode = eMode;
        }

        //选择量程
        private void EditPressureType(string strPressureType)
        {
            var liveData = ControllerAPI.GetLiveData();
            // If GetLiveData returns null, both comparisons are true, so the question is asked.
            // Only the Vent and Standby states skip the confirmation.
            if (liveData?.ControlStatus != ControllerRunningStatus.Vent && liveData?.ControlStatus != ControllerRunningStatus.Standby)
            {
                var resource = Configuration.LanguageHelper.LanguageResource;
                var qd = new Framework.QuestionDialog(resource["LAN_Tip"], resource["LAN_SwitchPressureType"], "", "");
                if (qd.ShowDialog().GetValueOrDefault())
                {
                    // On confirmation the controller is switched with SetMeasure(true, true), and
                    // the calling thread then waits 500 ms before the pressure type is sent.
                    ControllerAPI.SetMeasure(true,true);
                    Thread.Sleep(500);
                }
                else
                {
                    // When the user declines, the snapshot is reloaded and nothing is sent.
                    ReloadControlSetupInfo();
                    return;
                }
            }

            var pressureType = (PressureType)Enum.Parse(typeof(PressureType), strPressureType);
            var result = ControllerAPI.SetPressureType(pressureType);
            if (!result)
            {
                var resource = Configuration.LanguageHelper.LanguageResource;
                var ib = new Framework.InformationDialog(resource["LAN_Tip"], CombineMultiLanguage(new List<string>() { resource["LAN_Setting"], resource["LAN_Failed"] }), false);
                ib.ShowDialog();
            }
            // Unlike the other handlers, this reload also runs after a failed call, so the
            // displayed state always comes from a fresh snapshot.
            ReloadControlSetupInfo();
        }

        //修改控制模式
        private void EditControlMode(string strMode)
        {
            // Enum.Parse throws if the parameter is not a ControlWorkingPattern member name.
            var eMode = (ControlWorkingPattern)Enum.Parse(typeof(ControlWorkingPattern), strMode);
            var result = ControllerAPI.SetControllerMode(eMode);
            if (!result)
            {
                var resource = Configuration.LanguageHelper.LanguageResource;
                var ib = new Framework.InformationDialog(resource["LAN_Tip"], CombineMultiLanguage(new List<string>() { resource["LAN_Setting"], resource["LAN_Failed"] }), false);
                ib.ShowDialog();
                return;
            }

            // Repeats the constructor's setup after a successful mode change. The icon, switch
            // visibility and stability text all depend on the mode, and ReloadControlSetupInfo
            // does not rebuild them.
            ControlSetupInfo = CommonData.GetControlSetupInfo();
            StabilityJudgment = ControlSetupInfo.Stability.StabilityText + ", " + ControlSetupInfo.Stability.StabilityTimeText;
            switch (ControlSetupInfo.ControllerMode)
            {
                case ControlWorkingPattern.HighSpeedTrigerMode:
                    ControlModeIconSource = "highSpeedControlMode_ControlSetting_DrawingImage";
                    IsShowRateLimitSwitch = false;
                    ControlSetupInfo.SlewRate.Enabled = false;
                    break;
                case ControlWorkingPattern.StandardControlMode:
                    ControlModeIconSource = "standardControlMode_ControlSetting_DrawingImage";
                    IsShowRateLimitSwitch = false;
                    ControlSetupInfo.SlewRate.Enabled = false;
                    break;
                case ControlWorkingPattern.CustomMode:
                    ControlModeIconSource = "customControlMode_ControlSetting_DrawingImage";
                    IsShowRateLimitSwitch = true;
                    break;
            }
            RefreshSlewRateText();
        }

        //修改回零速率
        private void EditPressureControlRate()
        {
            // Does nothing unless the setup allows setting the slew rate and the rate limit is
            // currently on.
            if (!(ControlSetupInfo.EnableSetSlewRate && ControlSetupInfo.SlewRate.Enabled)) return;

            var resource = Configuration.LanguageHelper.LanguageResource;
            string unit = " " + ControlSetupInfo.SlewRate.UnitText;
            // The keyboard is bounded by SlewRateLower and SlewRateUpper, shows the unit with a
            // leading space and starts from the current rate.
            var dialog = new Framework.DigitalKeyboard(resource["LAN_PressureControlRate"],
                new(ControlSetupInfo.SlewRate.SlewRateLower, ControlSetupInfo.SlewRate.SlewRateUpper, unit),
                ControlSetupInfo.SlewRate.SlewRatePerSeconds.ToString());
            if (dialog.ShowDialog()!.Value)
            {
                //下发
                var result = ControllerAPI.SetSlewRate(Convert.ToByte(ControlSetupInfo.SlewRate.Enabled),
                    double.Parse(dialog.ReturnValue),
                    ControlSetupInfo.SlewRate.UnitId,
                    ControlSetupInfo.SlewRate.RateUnitId);
                if (!result)
                {
                    var ib = new Framework.InformationDialog(resource["LAN_Tip"], CombineMultiLanguage(new List<string>() { resource["LAN_Setting"], resource["LAN_Failed"] }), false);
                    ib.ShowDialog();
                }
                else
                {
                    // The reload brings in the stored rate and rebuilds its display text.
                    ReloadControlSetupInfo();
                }
            }
        }

        //修改稳定判断
        private void EditStabilityJudgment()
        {
            // Ignored when the setup does not allow editing stability.
            if (!ControlSetupInfo.EnableSetStability) return;

            // The child window edits and sends the stability setting itself. Here only the display
            // string is rebuilt, from the child view model's copy, and ControlSetupInfo is not
            // reloaded.
            IXVOTRA.UI.Views.StabilityJudgmentWindow dialog = new();
            if (dialog.ShowDialog()!.Value)
            {
                var viewModel = dialog.DataContext as StabilityJudgmentViewModel;
                var stability = viewModel!.ControlSetupInfo.Stability;
                StabilityJudgment = stability.StabilityText + ", " + stability.StabilityTimeText;
            }
        }

        //修改目标设定
        private void EditSetpointLimit()
        {
            // Only TargetLimitText is copied back from the child window's view model; other
            // target-limit fields in this snapshot stay as loaded.
            IXVOTRA.UI.Views.SetpointLimitWindow dialog = new();
            if (dialog.ShowDialog()!.Value)
            {
                var viewModel = dialog.DataContext as SetpointLimitViewModel;
                ControlSetupInfo.TargetLimit.TargetLimitText = viewModel!.ControlSetupInfo.TargetLimit.TargetLimitText;
            }
        }

        //修改清零模式
        private void ChangeIsZeroClearing()
        {
            // Sends the inverse of the current auto-zero flag and flips the local flag only after
            // the controller accepts it, so the two stay in step.
            bool result = ControllerAPI.SetAutoZero(!ControlSetupInfo.IsAutoZero);
            if (!result)
            {
                var resource = Configuration.LanguageHelper.LanguageResource;
                var ib = new Framework.InformationDialog(resource["LAN_Tip"], CombineMultiLanguage(new List<string>() { resource["LAN_Setting"], resource["LAN_Failed"] }), false);
                ib.ShowDialog();
                return;
            }
            ControlSetupInfo.IsAutoZero = !ControlSetupInfo.IsAutoZero;
        }

        //速率限制开关
        private void RateLimitSwitch()
        {
            // The local flag is flipped before sending, so SetSlewRate receives the new state (1
            // or 0) along with the unchanged rate and unit ids.
            ControlSetupInfo.SlewRate.Enabled = !ControlSetupInfo.SlewRate.Enabled;
            var resource = Configuration.LanguageHelper.LanguageResource;
            var result = ControllerAPI.SetSlewRate(Convert.ToByte(ControlSetupInfo.SlewRate.Enabled),
                ControlSetupInfo.SlewRate.SlewRatePerSeconds,
                ControlSetupInfo.SlewRate.UnitId,
                ControlSetupInfo.SlewRate.RateUnitId);
            if (!result)
            {
                var ib = new Framework.InformationDialog(resource["LAN_Tip"], CombineMultiLanguage(new List<string>() { resource["LAN_Setting"], resource["LAN_Failed"] }), false);
                ib.ShowDialog();
            }
            else
            {
                // The reload reapplies the mode rule and rebuilds the rate text for the new state.
                ReloadControlSetupInfo();
            }
        }
        /// <summary>
        /// Reloads the setup from the device with the mode rule of the constructor applied and
        /// the rate text rebuilt.
        /// </summary>
        private void ReloadControlSetupInfo()
        {
            ControlSetupInfo = CommonData.GetControlSetupInfo();
            // Same rule as the constructor: outside custom mode the slew rate is forced off
            // locally. A custom-mode snapshot keeps the loaded flag.
            if (ControlSetupInfo.ControllerMode == ControlWorkingPattern.HighSpeedTrigerMode || ControlSetupInfo.ControllerMode == ControlWorkingPattern.StandardControlMode)
                ControlSetupInfo.SlewRate.Enabled = false;
            // Must follow the mode rule because the text reads SlewRate.Enabled.
            RefreshSlewRateText();
        }
        /// <summary>
        /// Builds the rate text shown on screen. With the limit on, a rate of 10 and UnitText
        /// "kPa/s" give "10 kPa/s". With the limit off, the localized maximum-rate label is shown
        /// instead.
        /// </summary>
        private void RefreshSlewRateText()
        {
            if (ControlSetupInfo.SlewRate.Enabled)
            {
                ControlSetupInfo.SlewRate.SlewRatePerSecondsText = ControlSetupInfo.SlewRate.SlewRatePerSeconds + " " + ControlSetupInfo.SlewRate.UnitText;
            }
            else
            {
                ControlSetupInfo.SlewRate.SlewRatePerSecondsText = Configuration.LanguageHelper.LanguageResource["LAN_ControlRate_Max"];
            }
        }

        //液柱高度修正
        private void EditHeadHeightCorrection()
        {
            // The head-height window applies its own change, and this view only reloads when it
            // closes with a true result.
            IXVOTRA.UI.Views.HeadHeightSettingWindow dialog = new();
            if (dialog.ShowDialog()!.Value)
            {
                ReloadControlSetupInfo();
            }
        }

        //去皮
        private void EditTare()
        {
            // Like the head-height window: the tare window does its own work, and a true result
            // triggers a reload.
            IXVOTRA.UI.Views.TareSettingWindow dialog = new();
            if (dialog.ShowDialog()!.Value)
            {
                ReloadControlSetupInfo();
            }
        }

        //高级设定
        private void AdvancedSetting()
        {
            // Switches to the advanced page without opening a window; GoBack is what returns to
            // the main page.
            IsShowAdvancedSetting = true;
            Title = Configuration.LanguageHelper.LanguageResource["LAN_AdvancedSetting"];
        }

        /// <summary>
        /// Back first leaves the advanced page and restores the main title. Only a back action from
        /// the main page reaches the base navigation.
        /// </summary>
        public override void GoBack()
        {
            if (IsShowAdvancedSetting)
            {
                IsShowAdvancedSetting = false;
                Title = Configuration.LanguageHelper.LanguageResource["LAN_ControlSetting"];
            }
            else
            {
                base.GoBack();
            }
        }

        //修改VentConvertMeasure
        private void EditVentConvertMeasure()
        {
            var resource = Configuration.LanguageHelper.LanguageResource;
            // Sends the inverted enable flag together with the unchanged dwell time, because both
            // values travel in the same call.
            var result = ControllerAPI.SetVentConvertMeasure(!ControlSetupInfo.VentConvertMeasure.Enable, ControlSetupInfo.VentConvertMeasure.DwellSeconds);
            if (!result)
            {
                var ib = new Framework.InformationDialog(resource["LAN_Tip"], CombineMultiLanguage(new List<string>() { resource["LAN_Setting"], resource["LAN_Failed"] }), false);
                ib.ShowDialog();
            }
            else
            {
                // Flipped locally only after success, with no reload.
                ControlSetupInfo.VentConvertMeasure.Enable = !ControlSetupInfo.VentConvertMeasure.Enable;
            }
        }

        //修改稳定判断停留时间
        private void EditStableDwellTime()
        {
            var resource = Configuration.LanguageHelper.LanguageResource;
            // The unit is fixed to seconds, and digit 0 makes the keyboard an integer entry within
            // DwellSecondsLower to DwellSecondsUpper.
            string unit = " s";
            var dialog = new Framework.DigitalKeyboard(resource["LAN_StableDwellTime"],
                new(ControlSetupInfo.VentConvertMeasure.DwellSecondsLower, ControlSetupInfo.VentConvertMeasure.DwellSecondsUpper, unit),
                ControlSetupInfo.VentConvertMeasure.DwellSeconds.ToString(), digit: 0);
            if (dialog.ShowDialog()!.Value)
            {
                //下发
                var result = ControllerAPI.SetVentConvertMeasure(ControlSetupInfo.VentConvertMeasure.Enable, int.Parse(dialog.ReturnValue));
                if (!result)
                {
                    var ib = new Framework.InformationDialog(resource["LAN_Tip"], CombineMultiLanguage(new List<string>() { resource["LAN_Setting"], resource["LAN_Failed"] }), false);
                    ib.ShowDialog();
                }
                else
                {
                    // The keyboard text is parsed again to store the accepted dwell time locally.
                    ControlSetupInfo.VentConvertMeasure.DwellSeconds = int.Parse(dialog.ReturnValue);
                }
            }
        }

        //修改固定大气压
        private void EditFixedAtmValue()
        {
            var resource = Configuration.LanguageHelper.LanguageResource;
            // Entry is bounded by FixedATMPV_Lower and FixedATMPV_Upper, shown with the snapshot's
            // unit and allowing three decimals.
            string unit = " " + ControlSetupInfo.FixedAtmValueInfo.UnitText;
            var dialog = new Framework.DigitalKeyboard(resource["LAN_DefaultBarometricValue"],
                new(ControlSetupInfo.FixedAtmValueInfo.FixedATMPV_Lower, ControlSetupInfo.FixedAtmValueInfo.FixedATMPV_Upper, unit),
                ControlSetupInfo.FixedAtmValueInfo.FixedATMPV.ToString(), digit: 3);
            if (dialog.ShowDialog()!.Value)
            {
                //下发
                var result = ControllerAPI.SetFixedATMPV(double.Parse(dialog.ReturnValue));
                if (!result)
                {
                    var ib = new Framework.InformationDialog(resource["LAN_Tip"], CombineMultiLanguage(new List<string>() { resource["LAN_Setting"], resource["LAN_Failed"] }), false);
                    ib.ShowDialog();
                }
                else
                {
                    ReloadControlSetupInfo();
                }
            }
        }

        //修改MANU阶跃检测
        private void EditManualStepMode(string strStepMode)
        {
            // The parameter must be a StepMode member name, or Enum.Parse throws.
            var stepMode = (Common.Enum.StepMode)Enum.Parse(typeof(Common.Enum.StepMode), strStepMode);
            var result = ControllerAPI.SetManualStepMode(stepMode);
            if (!result)
            {
                var resource = Configuration.LanguageHelper.LanguageResource;
                var ib = new Framework.InformationDialog(resource["LAN_Tip"], CombineMultiLanguage(new List<string>() { resource["LAN_Setting"], resource["LAN_Failed"] }), false);
                ib.ShowDialog();
                return;
            }

            // The step mode is not patched locally; the reload picks up the new state.
            ReloadControlSetupInfo();
        }

        //切换设定模式
        private void EditSetpointMode(string strMode)
        {
            // The parameter must be a SetPointStrategy member name, or Enum.Parse throws.
            var eMode = (SetPointStrategy)Enum.Parse(typeof(SetPointStrategy), strMode);
            var result = ControllerAPI.SetSetPointStrategy(eMode);
            if (!result)
            {
                var resource = Configuration.LanguageHelper.LanguageResource;
                var ib = new Framework.InformationDialog(resource["LAN_Tip"], CombineMultiLanguage(new List<string>() { resource["LAN_Setting"], resource["LAN_Failed"] }), false);
                ib.ShowDialog();
                return;
            }

            // The reload picks up the new strategy together with any values it changes.
            ReloadControlSetupInfo();
        }
    }
}
