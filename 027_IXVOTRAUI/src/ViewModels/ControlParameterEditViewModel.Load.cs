/*
 * Copies the controller's parameter settings into ControlParameters in one pass. Factory values
 * come from MftParameterSetting and user values from UserParameterSetting. Each refresh call runs
 * right after its group of fields is assigned, and the medium picker is matched last.
 */
namespace IXVOTRA.UI.ViewModels
{
    public partial class ControlParameterEditViewModel
    {
        /// <summary>Reads the controller's parameter settings into ControlParameters.</summary>
        private void GetControlParameterInfo()
        {
            var setting = ControllerAPI.GetParameterSetting();
            // With no setting from the controller, ControlParameters and CurrentMedium keep their
            // previous values.
            if (setting == null) return;
            var mft = setting.MftParameterSetting;
            var user = setting.UserParameterSetting;
            var p = ControlParameters;
            p.PressureMedium.Medium = mft.Medium;
            p.CheckFrontDoor = mft.CheckFrontDoor;
            // Inverted: VolumeTypeIsFixed true gives VolumeTypeIsAdaption false, and false gives
            // true.
            p.VolumeTypeIsAdaption = !mft.VolumeTypeIsFixed;
            p.VolumeML = mft.VolumeML;
            p.ReciprocationModeDrvLowPower = mft.DrvLowPower;
            p.CPSAutoCheckEnable = mft.CPSAutoCheckEnable;
            p.DeadBandSelfAdaptiveEnable = mft.DeadBandSelfAdaptiveEnable;
            p.EditControlPressureRangeEnable = mft.EditControlPressureRangeEnable;
            var range = mft.SystemControlPressureRange;
            p.ControlPressureRange.Lower = range.ControlPressureLower;
            p.ControlPressureRange.Upper = range.ControlPressureUpper;
            p.ControlPressureRange.Symbol = range.ControlPressureUnitText;
            // Called only once Lower, Upper and Symbol are all assigned.
            p.ControlPressureRange.RefreshDesc();
            p.ControlPressurePType = range.ControlPressurePType;
            p.ControlPressureUnitId = range.ControlPressureUnitId;
            p.CurrentLogoName = mft.CurrentLogoName;
            p.BoardPMFilter.Enable = mft.BoarPMFilter.Enable;
            p.BoardPMFilter.Seconds = mft.BoarPMFilter.Seconds;
            p.IsSupportElectronicDecompressorShootThrough = mft.IsSupportElectronicDecompressorShootThrough;
            p.ElectronicDecompressorShootThrough = mft.ElectronicDecompressorShootThrough;
            p.EditPumpBlockingsCurrentEnable = mft.EditPumpBlockingsCurrentEnable;
            p.PumpBlockingsCurrent = mft.PumpBlockingsCurrent;
            p.IsShowZeroReturnerLimit = user.EditZeroReturnerLimitEnable;
            // A null limit from the controller becomes 0 kPa.
            p.ZeroReturnerLimitPressurekPa = user.ZeroReturnerLimitPressurekPa ?? 0;
            p.WarningWindowSetting.WarningWindowStrategy = user.WarningWindowSetting.WarningWindowStrategy;
            p.WarningWindowSetting.DelayCloseWarningSecond = user.WarningWindowSetting.DelayCloseWarningSecond;
            // Runs after both warning fields are set.
            p.WarningWindowSetting.GetWarningSettingText();
            // Takes the first MediumList entry with the controller's Medium; with no match,
            // CurrentMedium is left unchanged.
            CurrentMedium = MediumList.FirstOrDefault(m => m.Medium == mft.Medium) ?? CurrentMedium;
        }
    }
}
