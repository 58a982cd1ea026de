/*
 * Holds the periodic maintenance cycle as display text, a number followed by the localized days
 * word, and lets the user change the number through a numeric keypad dialog bound to a relay
 * command. The command handler strips the unit from the current text, shows the keypad, and
 * rebuilds the text from the accepted number.
 */
using Configuration;
using CommunityToolkit.Mvvm.Input;
using IXVOTRA.UI.MasterStyle;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Framework;
using MaterialDesignThemesBase;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 活塞DO保养提醒视图
    /// </summary>
    public class PistonMaintenanceRemindViewModel : WindowViewModelBase
    {
        /// <summary>
        /// 编辑周期维护
        /// </summary>
        public ICommand EditPeriodicMaintenanceCycleCommand { get; private set; }
       

        public PistonMaintenanceRemindViewModel()
        {
            EditPeriodicMaintenanceCycleCommand = new RelayCommand(EditPeriodicMaintenanceCycle);

        }



        #region Property

        /// <summary>
        /// 周期性维护
        /// </summary>
        public string PeriodicMaintenanceCycle
        {
            get { return _PeriodicMaintenanceCycle; }
            set { SetProperty(ref _PeriodicMaintenanceCycle, value); }
        }
        /// <summary>
        /// Starts as 30 followed directly by the LAN_Days resource text, with no space between
        /// them.
        /// </summary>
        private string _PeriodicMaintenanceCycle = $"{30}{LanguageHelper.LanguageResource["LAN_Days"]}";
        #endregion


        /// <summary>
        /// 编辑周期性维护
        /// </summary>
        private void EditPeriodicMaintenanceCycle()
        {
            LanguageResource resource = LanguageHelper.LanguageResource;

            string msg = resource["LAN_Days"];

            // Removing the days word and trimming means the keypad opens on the bare number, for
            // example 30 from the initial text; 1 and 180 are passed to the range type as its
            // bounds.
            DigitalKeyboard dialog = new DigitalKeyboard(resource["LAN_UpperLimitOfTestedRange"], new ValueRangeType(1, 180, $" {msg}", true , true), PeriodicMaintenanceCycle.Replace(msg,"").Trim());
            if (dialog.ShowDialog().Value)
            {
                // Runs only when the keypad dialog is accepted, rebuilding the text from the
                // entered number and the unit word.
                PeriodicMaintenanceCycle = CombineMultiLanguage(new List<string>() { dialog.ReturnValue, msg });
            }

        }

    }
}
