/*
 * Backs a gas-control settings window in which each command changes one controller setting through
 * ControllerAPI and then updates the bound ControlSetupInfo snapshot. The constructor wires the
 * commands and takes the snapshot from CommonData. It then derives display state from the
 * snapshot: stability text, mode icon, rate-switch visibility, mute icon and rate texts. It also
 * checks for meteorology mode. The handlers share one pattern: they parse or collect the new value
 * (often through a numeric keyboard or a child window) and send it. On a false result they show a
 * localized failure dialog; on success they either re-fetch the snapshot or flip one local field.
 * An advanced page shares the same window; IsShowAdvancedSetting switches it on and GoBack unwinds
 * it.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Input;

using CommunityToolkit.Mvvm.Input;
using MaterialDesignThemesBase;

using IXVOTRA.Common.Enum;
using IXVOTRA.UI.Views;

namespace IXVOTRA.UI.ViewModels;

/// <summary>
/// Handlers call the controller and open modal dialogs inline, so a command does not finish until
/// the operator has closed every dialog it opens.
/// </summary>
public class GasControlSettingViewModel : MasterStyle.WindowViewModelBase
{
    /// <summary>
    /// The commands built as RelayCommand&lt;string&gt; take a view parameter that must name a
    /// member of the matching enum. The handler passes it straight to Enum.Parse, which throws on
    /// anything else.
    /// </summary>
    public ICommand EditPressureTypeCommand
    {
        get;
        private set;
    }
    public ICommand EditPressureControlRateCommand
    {
        get;
        private set;
    }
    public ICommand EditStabilityJudgmentCommand
    {
        get;
        private set;
    }
    public ICommand EditSetpointLimitCommand
    {
        get;
        private set;
    }
    public ICommand ChangeIsZeroClearingCommand
    {
        get;
        private set;
    }
    public ICommand EditRangeSelectionModeCommand
    {
        get;
        private set;
    }
    public ICommand EditControlModeCommand
    {
        get;
        private set;
    }
    public ICommand RateLimitSwitchCommand
    {
        get;
        private set;
    }
    public ICommand EditVentPressureCommand
    {
        get;
        private set;
    }
    public ICommand VentRateLimitSwitchCommand
    {
        get;
        private set;
    }
    public ICommand EditVentRateCommand
    {
        get;
        private set;
    }
    public ICommand EditHeadHeightCorrectionCommand
    {
        get;
        private set;
    }
    public ICommand EditTareCommand
    {
        get;
        private set;
    }
    public ICommand EditFixedCavityCommand
    {
        get;
        private set;
    }
    public ICommand EditVolumeOfCavityCommand
    {
        get;
        private set;
    }
    public ICommand EditGuageZeroPointModeCommand
    {
        get;
        private set;
    }
    public ICommand AdvancedSettingCommand
    {
        get;
        private set;
    }
    public ICommand EditFixedAtmValueCommand
    {
        get;
        private set;
    }
    public ICommand EditMuteControlCommand
    {
        get;
        private set;
    }
    public ICommand EditManualStepModeCommand
    {
        get;
        private set;
    }
    public ICommand EditSetpointModeCommand
    {
        get;
        private set;
    }
    /// <summary>
    /// Snapshot of the controller setup that the view binds to. Handlers either replace it with a
    /// fresh CommonData result or change one of its members after a successful call. Any text
    /// derived onto it must therefore be written after a replacement, not before.
    /// </summary>
    private ControlSetupInfo _ControlSetupInfo;
    public ControlSetupInfo ControlSetupInfo
    {
        get { return _ControlSetupInfo; }
        set
        {
            this.SetProperty(ref _ControlSetupInfo, value);
        }
    }

    /// <summary>
    /// Combined display text in the form "StabilityText, StabilityTimeText". It is kept outside
    /// ControlSetupInfo and recomputed in the constructor, EditControlMode and
    /// EditStabilityJudgment.
    /// </summary>
    private string _StabilityJudgment = string.Empty;
    public string StabilityJudgment
    {
        get { return _StabilityJudgment; }
        set
        {
            this.SetProperty(ref _StabilityJudgment, value);
        }
    }

    private string _ControlModeIconSource = string.Empty;
    public string ControlModeIconSource
    {
        get { return _ControlModeIconSource; }
        set
        {
            this.SetProperty(ref _ControlModeIconSource, value);
        }
    }

    /// <summary>
    /// Image resource key for the mute button, chosen by SetMuteControlconSource. It stays null
    /// until the constructor calls that method.
    /// </summary>
    private string _MuteControlconSource;
    public string MuteControlconSource
    {
        get { return _MuteControlconSource; }
        set
        {
            this.SetProperty(ref _MuteControlconSource, value);
        }
    }

    /// <summary>
    /// True only in Custom mode, where the rate-limit switch is shown. The other two handled modes
    /// clear the local rate-limit flag instead.
    /// </summary>
    private bool _IsShowRateLimitSwitch;
    public bool IsShowRateLimitSwitch
    {
        get { return _IsShowRateLimitSwitch; }
        set
        {
            this.SetProperty(ref _IsShowRateLimitSwitch, value);
        }
    }

    /// <summary>
    /// Starts true and is cleared only by InitMeteorologyMode, when the controller reports a
    /// meteorology version.
    /// </summary>
    private bool _IsFixedCavityEnabled = true;
    public bool IsFixedCavityEnabled
    {
        get { return _IsFixedCavityEnabled; }
        set
        {
            this.SetProperty(ref _IsFixedCavityEnabled, value);
        }
    }

    private bool _IsShowVentRateLimitSwitch;
    public bool IsShowVentRateLimitSwitch
    {
        get { return _IsShowVentRateLimitSwitch; }
        set
        {
            this.SetProperty(ref _IsShowVentRateLimitSwitch, value);
        }
    }

    /// <summary>
    /// Chooses between the main page and the advanced page of this window. AdvancedSetting sets it
    /// and GoBack clears it.
    /// </summary>
    private bool _IsShowAdvancedSetting = false;
    public bool IsShowAdvancedSetting
    {
        get { return _IsShowAdvancedSetting; }
        set
        {
            this.SetProperty(ref _IsShowAdvancedSetting, value);
        }
    }

    private string _Title = string.Empty;
    public string Title
    {
        get { return _Title; }
        set
        {
            this.SetProperty(ref _Title, value);
        }
    }

    public GasControlSettingViewModel():base()
    {
        EditPressureTypeCommand = new RelayCommand<string>(EditPressureType);
        EditPressureControlRateCommand = new RelayCommand(EditPressureControlRate);
        EditStabilityJudgmentCommand = new RelayCommand(EditStabilityJudgment);
        EditSetpointLimitCommand = new RelayCommand(EditSetpointLimit);
        ChangeIsZeroClearingCommand = new RelayCommand(ChangeIsZeroClearing);
        EditRangeSelectionModeCommand = new RelayCommand<string>(EditRangeSelectionMode);
        EditControlModeCommand = new RelayCommand<string>(EditControlMode);
        RateLimitSwitchCommand = new RelayCommand(RateLimitSwitch);
        EditVentPressureCommand = new RelayCommand(EditVentPressure);
        VentRateLimitSwitchCommand=new RelayCommand(VentRateLimitSwitch);
        EditVentRateCommand = new RelayCommand(EditVentRate);
        EditHeadHeightCorrectionCommand = new RelayCommand(EditHeadHeightCorrection);
        EditTareCommand = new RelayCommand(EditTare);
        EditFixedCavityCommand = new RelayCommand(EditFixedCavity);
        EditVolumeOfCavityCommand = new RelayCommand(EditVolumeOfCavity);
        EditGuageZeroPointModeCommand = new RelayCommand<string>(EditGuageZeroPointMode);
        AdvancedSettingCommand = new RelayCommand(AdvancedSetting);
        EditFixedAtmValueCommand = new RelayCommand(EditFixedAtmValue);
        EditMuteControlCommand = new RelayCommand(EditMuteControl);
        EditManualStepModeCommand = new RelayCommand<string>(EditManualStepMode);
        EditSetpointModeCommand = new RelayCommand<string>(EditSetpointMode);

        // Order matters here. The snapshot must be loaded before the stability text and the mode
        // switch read it. The switch must run before RefreshSlewRateText, so a mode that clears
        // SlewRate.Enabled gets the max-rate text instead of a number.
        ControlSetupInfo = CommonData.GetControlSetupInfo();
        StabilityJudgment = $"{this.ControlSetupInfo.Stability.StabilityText}, {this.ControlSetupInfo.Stability.StabilityTimeText}";
        // The same switch is repeated in EditControlMode, so a change to the mode mapping has to
        // be made in both places. A mode with no case keeps the initial values: an empty icon key
        // and a hidden rate switch.
        switch (this.ControlSetupInfo.ControllerMode)
        {
            case IXVOTRA.Common.Enum.ControlWorkingPattern.HighSpeed:
                ControlModeIconSource = "highSpeedControlMode_ControlSetting_DrawingImage";
                IsShowRateLimitSwitch = false;
                // HighSpeed and Standard clear the rate-limit flag only on the local snapshot;
                // nothing is sent to the controller here.
                this.ControlSetupInfo.SlewRate.Enabled = false;
                break;
            case IXVOTRA.Common.Enum.ControlWorkingPattern.Standard:
                ControlModeIconSource = "standardControlMode_ControlSetting_DrawingImage";
                IsShowRateLimitSwitch = false;
                this.ControlSetupInfo.SlewRate.Enabled = false;
                break;
            case IXVOTRA.Common.Enum.ControlWorkingPattern.Custom:
                ControlModeIconSource = "customControlMode_ControlSetting_DrawingImage";
                IsShowRateLimitSwitch = true;
                break;
        }

        SetMuteControlconSource(this.ControlSetupInfo.MuteControlEnable);
        RefreshSlewRateText();
        RefreshVentRateText();

        // Title starts on the main-page text; AdvancedSetting and GoBack swap it.
        Title = Configuration.LanguageHelper.LanguageResource["LAN_ControlSetting"];
        InitMeteorologyMode();
    }

    private void InitMeteorologyMode()
    {
        // A null result is handled like a non-meteorology controller, so the fixed-cavity control
        // stays enabled.
        var meteorologyInfo = IXVOTRA.NngClient.API.ControllerAPI.GetControllerMeteorologyMode();
        if (meteorologyInfo != null && meteorologyInfo.IsMeteorologyVersion)
        {
            IsFixedCavityEnabled = false;
        }
    }

    /// <summary>
    /// Maps the mute flag to an icon key: true gives the passive-control image and false the
    /// active-control image.
    /// </summary>
    private void SetMuteControlconSource(bool muteControlEnable)
    {
        if(muteControlEnable)
        {
            MuteControlconSource = "passive_Control_DrawingImage";
        }else{
            MuteControlconSource = "active_Control_DrawingImage";
        }
    }

    #region 切换量程模式
    private void EditRangeSelectionMode(string strMode)
    {
        RangeSelectionMode mode = (RangeSelectionMode)Enum.Parse(typeof(RangeSelectionMode), strMode);
        // The local RangeSelectionMode is updated only when the controller accepts the mode. On
        // failure the snapshot keeps the old mode and only the failure dialog appears.
        bool isSuccess = NngClient.API.ControllerAPI.SetRangeSelectionMode(mode);
        if (!isSuccess)
        {
            var lan = Configuration.LanguageHelper.LanguageResource;
            // The message is built by CombineMultiLanguage from the localized "setting" and
            // "failed" strings. Every handler below uses this same failure dialog.
            var cusDialog = new Framework.InformationDialog(lan["LAN_Tip"], CombineMultiLanguage(new List<string> { lan["LAN_Setting"], lan["LAN_Failed"] }), false);
            cusDialog.ShowDialog();
        }
        else
        {
            ControlSetupInfo.RangeSelectionMode = mode;
        }
    }

    #endregion

    #region 切换压力类型
    private void EditPressureType(string strPressureType)
    {
        // A null live-data result counts as "not controlling", so no confirmation is
        // asked.
        var controllerStatus = NngClient.API.ControllerAPI.GetLiveData()?.ControlStatus;
        // The operator must confirm only while the controller is actively controlling or
        // arriving. In every other state the confirmation is skipped.
        if (controllerStatus == ControllerRunningStatus.Controling || controllerStatus == ControllerRunningStatus.ControlArriving)
        {
            var lan = Configuration.LanguageHelper.LanguageResource;
            var cusDialog = new Framework.QuestionDialog(lan["LAN_Tip"], lan["LAN_SwitchPressureType"],"");
            // Only an explicit true goes on. False or null, such as a dialog closed without a
            // choice, takes the cancel branch.
            var dialogResult = cusDialog.ShowDialog();
            if (dialogResult == true)
            {
                //先通大气压
                NngClient.API.ControllerAPI.SetMeasure(true, true);
                // Blocks for 500 ms after the measure request, before the pressure type is
                // changed.
                System.Threading.Thread.Sleep(500);

            }
            else
            {
                //取消则数据刷新后读取上一次的数据
                ControlSetupInfo = CommonData.GetControlSetupInfo();
                return;
            }
        }
        // Reached directly when the controller is not controlling, or after the operator has
        // confirmed.
        Obdalio.Core.PressureType pressureType=(Obdalio.Core.PressureType)Enum.Parse(typeof(Obdalio.Core.PressureType), strPressureType);
        bool isSuccess = NngClient.API.ControllerAPI.SetPressureType(pressureType);
        if(!isSuccess)
        {
            var lan = Configuration.LanguageHelper.LanguageResource;
            var cusDialog = new Framework.InformationDialog(lan["LAN_Tip"], CombineMultiLanguage(new List<string> { lan["LAN_Setting"], lan["LAN_Failed"] }), false);
            cusDialog.ShowDialog();
        }
        // Runs whether or not the change succeeded. After a failure, the bound selection is
        // therefore reset from the fresh snapshot instead of staying on the requested type.
        ControlSetupInfo = CommonData.GetControlSetupInfo();
    }
    #endregion

    #region 切换控制模式
    private void EditControlMode(string strMode)
    {
        // For example, the parameter "HighSpeed" parses to ControlWorkingPattern.HighSpeed. The
        // display is recomputed only if the controller accepts the mode.
        ControlWorkingPattern mode = (ControlWorkingPattern)Enum.Parse(typeof(ControlWorkingPattern), strMode);
        bool isSuccess = NngClient.API.ControllerAPI.SetControllerMode(mode);
        if (!isSuccess)
        {
            var lan = Configuration.LanguageHelper.LanguageResource;
            var cusDialog = new Framework.InformationDialog(lan["LAN_Tip"], CombineMultiLanguage(new List<string> { lan["LAN_Setting"], lan["LAN_Failed"] }), false);
            cusDialog.ShowDialog();
        }
        else
        {
            // Rebuilds everything the constructor derives from the mode, except the mute icon and
            // title, against the newly fetched snapshot.
            ControlSetupInfo = CommonData.GetControlSetupInfo();
            StabilityJudgment = $"{this.ControlSetupInfo.Stability.StabilityText}, {this.ControlSetupInfo.Stability.StabilityTimeText}";
            switch (this.ControlSetupInfo.ControllerMode)
            {
                case IXVOTRA.Common.Enum.ControlWorkingPattern.HighSpeed:
                    ControlModeIconSource = "highSpeedControlMode_ControlSetting_DrawingImage";
                    IsShowRateLimitSwitch = false;
                    this.ControlSetupInfo.SlewRate.Enabled = false;
                    break;
                case IXVOTRA.Common.Enum.ControlWorkingPattern.Standard:
                    ControlModeIconSource = "standardControlMode_ControlSetting_DrawingImage";
                    IsShowRateLimitSwitch = false;
                    this.ControlSetupInfo.SlewRate.Enabled = false;
                    break;
                case IXVOTRA.Common.Enum.ControlWorkingPattern.Custom:
                    ControlModeIconSource = "customControlMode_ControlSetting_DrawingImage";
                    IsShowRateLimitSwitch = true;
                    break;
            }
            RefreshSlewRateText();
            RefreshVentRateText();
        }
    }
    #endregion

    #region 编辑压力控制速率
    private void EditPressureControlRate()
    {
        // Returns silently unless rate setting is allowed and the rate limit is on. Standard and
        // HighSpeed clear Enabled locally, so the editor does not open in those modes.
        if (!ControlSetupInfo.EnableSetSlewRate || !ControlSetupInfo.SlewRate.Enabled)
            return;
        var lans = Configuration.LanguageHelper.LanguageResource;
        string unit = $" {this.ControlSetupInfo.SlewRate.UnitText}";
        // The keyboard is bounded by SlewRateLower and SlewRateUpper, labelled with the unit text
        // after a leading space, and prefilled with the current rate.
        var cusDialog = new Framework.DigitalKeyboard(lans["LAN_PressureControlRate"], 
            new ValueRangeType(
                ControlSetupInfo.SlewRate.SlewRateLower,
                ControlSetupInfo.SlewRate.SlewRateUpper,
                unit,
                true,
                true),
            this.ControlSetupInfo.SlewRate.SlewRatePerSeconds.ToString()
        );
        var dialogResult = cusDialog.ShowDialog();
        if (dialogResult == true)
        {
            // Because of the guard at the top, Enabled is true here, so the enable byte sent is
            // always 1. Both unit ids are taken unchanged from the snapshot.
            bool isSuccess = NngClient.API.ControllerAPI.SetSlewRate(
                (byte)(ControlSetupInfo.SlewRate.Enabled ? 1 : 0),
                double.Parse(cusDialog.ReturnValue),
                this.ControlSetupInfo.SlewRate.UnitId,
                this.ControlSetupInfo.SlewRate.RateUnitId
                );
            if (!isSuccess)
            {
                var cusDialog1 = new Framework.InformationDialog(lans["LAN_Tip"], CombineMultiLanguage(new List<string> { lans["LAN_Setting"], lans["LAN_Failed"] }), false);
                cusDialog1.ShowDialog();
            }
            else
            {
                ControlSetupInfo = CommonData.GetControlSetupInfo();
            }
        }
    }
    #endregion

    #region 编辑稳定判定 
    private void EditStabilityJudgment()
    {
        if (!this.ControlSetupInfo.EnableSetStability)
            return;
        var stabilityJudgmentWindow = new StabilityJudgmentWindow();
        var dialogResult = stabilityJudgmentWindow.ShowDialog();
        if (dialogResult.Value)
        {
            // Only the display string is updated, taken from the child window's own view model;
            // ControlSetupInfo is not re-fetched here.
            var sinfo = (stabilityJudgmentWindow.DataContext as StabilityJudgmentViewModel).ControlSetupInfo.Stability;
            StabilityJudgment = $"{sinfo.StabilityText}, {sinfo.StabilityTimeText}";
        }
    }
    #endregion

    #region 修改设定点限制值
    private void EditSetpointLimit()
    {
        var setpointLimitWindow = new SetpointLimitWindow();
        var dialogResult = setpointLimitWindow.ShowDialog();
        if (dialogResult.Value)
        {
            // Copies only the limit text from the child window's view model into this snapshot.
            this.ControlSetupInfo.TargetLimit.TargetLimitText = (setpointLimitWindow.DataContext as SetpointLimitViewModel).ControlSetupInfo.TargetLimit.TargetLimitText;
        }
    }
    #endregion

    #region 切换是否自动调零
    private void ChangeIsZeroClearing()
    {
        // Sends the negated flag and flips the local copy only after the controller accepts it, so
        // on failure the bound value keeps its old state.
        bool isSuccess = NngClient.API.ControllerAPI.SetAutoZero(!ControlSetupInfo.IsAutoZero);
        if (!isSuccess)
        {
            var lan = Configuration.LanguageHelper.LanguageResource;
            var cusDialog = new Framework.InformationDialog(lan["LAN_Tip"], CombineMultiLanguage(new List<string> { lan["LAN_Setting"], lan["LAN_Failed"] }), false);
            cusDialog.ShowDialog();
        }
        else
        {
            ControlSetupInfo.IsAutoZero = !ControlSetupInfo.IsAutoZero;
        }
    }
    #endregion

    #region 编辑速率控制开关
    private void RateLimitSwitch()
    {
        // The local flag is flipped before the call because SetSlewRate takes its enable byte from
        // it. For example, Enabled true becomes false and sends 0 along with the unchanged rate
        // and units.
        ControlSetupInfo.SlewRate.Enabled = !ControlSetupInfo.SlewRate.Enabled;

        var lans = Configuration.LanguageHelper.LanguageResource;
        bool isSuccess = NngClient.API.ControllerAPI.SetSlewRate(
                (byte)(ControlSetupInfo.SlewRate.Enabled ? 1 : 0),
                ControlSetupInfo.SlewRate.SlewRatePerSeconds,
                this.ControlSetupInfo.SlewRate.UnitId,
                this.ControlSetupInfo.SlewRate.RateUnitId
                );
        if (!isSuccess)
        {
            var cusDialog = new Framework.InformationDialog(lans["LAN_Tip"], CombineMultiLanguage(new List<string> { lans["LAN_Setting"], lans["LAN_Failed"] }), false);
            cusDialog.ShowDialog();
        }
        else
        {
            ControlSetupInfo = CommonData.GetControlSetupInfo();
            // Must follow the reassignment above, since it writes the text onto the newly fetched
            // object.
            RefreshSlewRateText();
        }
    }
    private void RefreshSlewRateText()
    {
        // With the limit on, the text is the rate, a space and the unit; a rate of 0.5 with unit
        // text U gives "0.5 U". With the limit off, the localized maximum-rate text is shown
        // instead.
        if (ControlSetupInfo.SlewRate.Enabled)
        {
            ControlSetupInfo.SlewRate.SlewRatePerSecondsText = this.ControlSetupInfo.SlewRate.SlewRatePerSeconds.ToString() + " " + this.ControlSetupInfo.SlewRate.UnitText;
        }
        else
        {
            ControlSetupInfo.SlewRate.SlewRatePerSecondsText = Configuration.LanguageHelper.LanguageResource["LAN_ControlRate_Max"];
        }
    }
    #endregion

    #region Vent功能
    private void EditVentPressure()
    {
        var lans = Configuration.LanguageHelper.LanguageResource;
        // Unlike the rate editors, vent pressure has no enable guard. The range comes from
        // VentPressureLower and VentPressureUpper, and PType is sent along with the value and
        // unit.
        string unit = $" {this.ControlSetupInfo.VentPressure.UnitText}";
        var cusDialog = new Framework.DigitalKeyboard(lans["LAN_VentPressure"], new ValueRangeType(ControlSetupInfo.VentPressure.VentPressureLower, ControlSetupInfo.VentPressure.VentPressureUpper, unit, true, true), this.ControlSetupInfo.VentPressure.VentPressureValue.ToString());
        var dialogResult = cusDialog.ShowDialog();
        if (dialogResult.Value)
        {
            bool isSuccess = NngClient.API.ControllerAPI.SetVentPressure((double.Parse(cusDialog.ReturnValue)), this.ControlSetupInfo.VentPressure.UnitId, this.ControlSetupInfo.VentPressure.PType);
            if (!isSuccess)
            {
                var cusDialog1 = new Framework.InformationDialog(lans["LAN_Tip"], CombineMultiLanguage(new List<string> { lans["LAN_Setting"], lans["LAN_Failed"] }), false);
                cusDialog1.ShowDialog();
            }
            else
            {
                ControlSetupInfo = CommonData.GetControlSetupInfo();
            }
        }
    }

    private void VentRateLimitSwitch()
    {
        // Mirrors RateLimitSwitch for the vent rate: the flipped local flag supplies the enable
        // byte for SetVentSlewRate.
        ControlSetupInfo.VentRate.Enabled = !ControlSetupInfo.VentRate.Enabled;

        var lans = Configuration.LanguageHelper.LanguageResource;
        bool isSuccess = NngClient.API.ControllerAPI.SetVentSlewRate(
                (byte)(ControlSetupInfo.VentRate.Enabled ? 1 : 0),
                ControlSetupInfo.VentRate.SlewRatePerSeconds,
                this.ControlSetupInfo.VentRate.UnitId,
                this.ControlSetupInfo.VentRate.RateUnitId
                );
        if (!isSuccess)
        {
            var cusDialog = new Framework.InformationDialog(lans["LAN_Tip"], CombineMultiLanguage(new List<string> { lans["LAN_Setting"], lans["LAN_Failed"] }), false);
            cusDialog.ShowDialog();
        }
        else
        {
            ControlSetupInfo = CommonData.GetControlSetupInfo();
            // Runs after the reassignment so the text lands on the new snapshot.
            RefreshVentRateText();
        }
    }

    private void RefreshVentRateText()
    {
        // Same text rule as RefreshSlewRateText, applied to VentRate.
        if (ControlSetupInfo.VentRate.Enabled)
        {
            ControlSetupInfo.VentRate.SlewRatePerSecondsText = this.ControlSetupInfo.VentRate.SlewRatePerSeconds.ToString() + " " + this.ControlSetupInfo.VentRate.UnitText;
        }
        else
        {
            ControlSetupInfo.VentRate.SlewRatePerSecondsText = Configuration.LanguageHelper.LanguageResource["LAN_ControlRate_Max"];
        }
    }

    private void EditVentRate()
    {
        // Opens only while the vent rate limit is on, so the enable byte sent below is always 1.
        if (!ControlSetupInfo.VentRate.Enabled)
            return;
        var lans = Configuration.LanguageHelper.LanguageResource;
        string unit = $" {this.ControlSetupInfo.VentRate.UnitText}";
        var cusDialog = new Framework.DigitalKeyboard(lans["LAN_VentRate"],
            new ValueRangeType(
                ControlSetupInfo.VentRate.SlewRateLower,
                ControlSetupInfo.VentRate.SlewRateUpper,
                unit,
                true,
                true),
            this.ControlSetupInfo.VentRate.SlewRatePerSeconds.ToString()
        );
        var dialogResult = cusDialog.ShowDialog();
        if (dialogResult.Value)
        {
            bool isSuccess = NngClient.API.ControllerAPI.SetVentSlewRate(
                (byte)(ControlSetupInfo.VentRate.Enabled ? 1 : 0),
                double.Parse(cusDialog.ReturnValue),
                this.ControlSetupInfo.VentRate.UnitId,
                this.ControlSetupInfo.VentRate.RateUnitId
                );
            if (!isSuccess)
            {
                var cusDialog1 = new Framework.InformationDialog(lans["LAN_Tip"], CombineMultiLanguage(new List<string> { lans["LAN_Setting"], lans["LAN_Failed"] }), false);
                cusDialog1.ShowDialog();
            }
            else
            {
                ControlSetupInfo = CommonData.GetControlSetupInfo();
            }
        }
    }
    #endregion

    #region 编辑高度补偿参数
    private void EditHeadHeightCorrection()
    {
        // This method only re-reads the snapshot, and only when the child window closes with true.
        var headHeightSettingWindow = new HeadHeightSettingWindow();
        var dialogResult = headHeightSettingWindow.ShowDialog();
        if (dialogResult.Value)
        {
            ControlSetupInfo = CommonData.GetControlSetupInfo();
        }
    }
    #endregion

    #region 编辑皮重参数 
    private void EditTare()
    {
        // Same pattern as EditHeadHeightCorrection: on OK the snapshot is re-read; otherwise
        // nothing changes.
        var tareSettingWindow = new TareSettingWindow();
        var dialogResult = tareSettingWindow.ShowDialog();
        if (dialogResult.Value)
        {
            ControlSetupInfo = CommonData.GetControlSetupInfo();
        }
    }
    #endregion

    #region 编辑固定腔体
    private void EditFixedCavity()
    {
        var lans = Configuration.LanguageHelper.LanguageResource;
        // Sends the negated fixed-cavity flag with the current volume, so the volume stays as it
        // is. The local flag flips only on success.
        bool isSuccess = NngClient.API.ControllerAPI.SetVolumeOption(
            !ControlSetupInfo.IsFixedCavity,
            this.ControlSetupInfo.VolumeOfCavity
            );
        if (!isSuccess)
        {
            var cusDialog = new Framework.InformationDialog(lans["LAN_Tip"], CombineMultiLanguage(new List<string> { lans["LAN_Setting"], lans["LAN_Failed"] }), false);
            cusDialog.ShowDialog();
        }
        else
        {
            ControlSetupInfo.IsFixedCavity = !ControlSetupInfo.IsFixedCavity;
        }
    }
    #endregion
    #region 编辑仪器内部体积
    private void EditVolumeOfCavity()
    {
        var lans = Configuration.LanguageHelper.LanguageResource;
        string unit = " mL";
        // Volume is entered in mL within 0 to 2000, starting from the current value.
        var cusDialog = new Framework.DigitalKeyboard(lans["LAN_VolumeOfCavity"], new ValueRangeType(0, 2000, unit, true, true), this.ControlSetupInfo.VolumeOfCavity.ToString(), 0);
        var dialogResult = cusDialog.ShowDialog();
        if (dialogResult.Value)
        {
            // The current fixed-cavity flag is passed back unchanged, so only the volume changes.
            // On success the same entered string is parsed again into the local field.
            bool isSuccess = NngClient.API.ControllerAPI.SetVolumeOption(
                this.ControlSetupInfo.IsFixedCavity,
                int.Parse(cusDialog.ReturnValue)
                );
            if (!isSuccess)
            {
                var cusDialog1 = new Framework.InformationDialog(lans["LAN_Tip"], CombineMultiLanguage(new List<string> { lans["LAN_Setting"], lans["LAN_Failed"] }), false);
                cusDialog1.ShowDialog();
            }
            else
            {
                ControlSetupInfo.VolumeOfCavity = int.Parse(cusDialog.ReturnValue);
            }

        }
    }
    #endregion
    #region 编辑表压零点方式
    private void EditGuageZeroPointMode(string strGuageZeroPointMode)
    {
        // On success the whole snapshot is re-fetched rather than one field being set, as in the
        // enum handlers that follow.
        ZeroPointControlStrategy strategy = (ZeroPointControlStrategy)Enum.Parse(typeof(ZeroPointControlStrategy), strGuageZeroPointMode);
        bool isSuccess = NngClient.API.ControllerAPI.SetZeroPointControlStrategy(strategy);
        if (!isSuccess)
        {
            var lan = Configuration.LanguageHelper.LanguageResource;
            var cusDialog = new Framework.InformationDialog(lan["LAN_Tip"], CombineMultiLanguage(new List<string> { lan["LAN_Setting"], lan["LAN_Failed"] }), false);
            cusDialog.ShowDialog();
        }
        else
        {
            ControlSetupInfo = CommonData.GetControlSetupInfo();
        }
    }
    #endregion

    #region 高级设置
    private void AdvancedSetting()
    {
        // Switches this window to its advanced page without opening a new window.
        IsShowAdvancedSetting = true;
        Title = Configuration.LanguageHelper.LanguageResource["LAN_AdvancedSetting"];
    }

    #region 编辑大气压值
    private void EditFixedAtmValue()
    {
        var lans = Configuration.LanguageHelper.LanguageResource;
        string unit = $" {this.ControlSetupInfo.FixedAtmValueInfo.UnitText}";
        // The range comes from FixedATMPV_Lower and FixedATMPV_Upper, and the current FixedATMPV
        // prefills the keyboard.
        var cusDialog = new Framework.DigitalKeyboard(lans["LAN_DefaultBarometricValue"],
            new ValueRangeType(ControlSetupInfo.FixedAtmValueInfo.FixedATMPV_Lower,
        ControlSetupInfo.FixedAtmValueInfo.FixedATMPV_Upper,
        unit,
        true,
        true),
    this.ControlSetupInfo.FixedAtmValueInfo.FixedATMPV.ToString(), 3);
        var dialogResult = cusDialog.ShowDialog();
        if (dialogResult.Value)
        {
            bool isSuccess = NngClient.API.ControllerAPI.SetFixedATMPV(
                double.Parse(cusDialog.ReturnValue)
                );
            if (!isSuccess)
            {
                var cusDialog1 = new Framework.InformationDialog(lans["LAN_Tip"], CombineMultiLanguage(new List<string> { lans["LAN_Setting"], lans["LAN_Failed"] }), false);
                cusDialog1.ShowDialog();
            }
            else
            {
                ControlSetupInfo = CommonData.GetControlSetupInfo();
            }
        }
    }
    #endregion

    #region 静音控制
    /// <summary>
    /// 静音控制 开关
    /// </summary>
    private void EditMuteControl()
    {
        var lans = Configuration.LanguageHelper.LanguageResource;
        // Sends the negated mute flag. On success the flag is flipped first and the icon is then
        // chosen from the new flag, so this order must be kept.
        bool isSuccess = NngClient.API.ControllerAPI.SetMuteControl(!this.ControlSetupInfo.MuteControlEnable);
        if (!isSuccess)
        {
            var cusDialog = new Framework.InformationDialog(lans["LAN_Tip"], CombineMultiLanguage(new List<string> { lans["LAN_Setting"], lans["LAN_Failed"] }), false);
            cusDialog.ShowDialog();
        }
        else
        {
            ControlSetupInfo.MuteControlEnable = !ControlSetupInfo.MuteControlEnable;
            SetMuteControlconSource(this.ControlSetupInfo.MuteControlEnable);
        }
    }
    #endregion

    #region 手动控制步进模式
    /// <summary>
    /// 设置手动控制步进模式
    /// </summary>
    private void EditManualStepMode(string strStepMode)
    {
        Common.Enum.StepMode mode = (Common.Enum.StepMode)Enum.Parse(typeof(Common.Enum.StepMode), strStepMode);
        // The parameter must name a StepMode member; the snapshot is re-fetched only when the
        // controller accepts it.
        bool isSuccess = NngClient.API.ControllerAPI.SetManualStepMode(mode);
        if (!isSuccess)
        {
            var lan = Configuration.LanguageHelper.LanguageResource;
            var cusDialog = new Framework.InformationDialog(lan["LAN_Tip"], CombineMultiLanguage(new List<string> { lan["LAN_Setting"], lan["LAN_Failed"] }), false);
            cusDialog.ShowDialog();
        }
        else
        {
            ControlSetupInfo = CommonData.GetControlSetupInfo();
        }
    }
    #endregion

    #region 修改设定点控制模式
    /// <summary>
    /// 设置设定点控制模式
    /// </summary>
    private void EditSetpointMode(string strMode)
    {
        SetPointStrategy mode = (SetPointStrategy)Enum.Parse(typeof(SetPointStrategy), strMode);
        // Same send-then-refetch pattern as EditManualStepMode, applied to the set-point strategy.
        bool isSuccess = NngClient.API.ControllerAPI.SetSetPointStrategy(mode);
        if (!isSuccess)
        {
            var lan = Configuration.LanguageHelper.LanguageResource;
            var cusDialog = new Framework.InformationDialog(lan["LAN_Tip"], CombineMultiLanguage(new List<string> { lan["LAN_Setting"], lan["LAN_Failed"] }), false);
            cusDialog.ShowDialog();
        }
        else
        {
            ControlSetupInfo = CommonData.GetControlSetupInfo();
        }
    }
    #endregion

    #endregion



    public override void GoBack()
    {
        // Going back from the advanced page returns to the main page and restores its title. Only
        // going back from the main page reaches the base class.
        if(IsShowAdvancedSetting)
        {
            IsShowAdvancedSetting = false;
            Title=Configuration.LanguageHelper.LanguageResource["LAN_ControlSetting"];
        }else{
            base.GoBack();
        }
    }
}
