/*
 * Offers two factory reset actions, each behind a confirmation dialog: one resets settings only,
 * the other resets settings and data. On success either action asks SystemAPI to restart; on
 * failure it shows a message instead. The settings-and-data action also sets the factory request
 * flag before restarting. The role given to the constructor decides the visibility flag for that
 * second action.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System.Threading;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    public class RestoreFactoryViewModel : WindowViewModelBase
    {
        /// <summary>
        /// Starts as Debug but is always overwritten with the constructor's role.
        /// </summary>
        private NngCalibrationRole RestoreFactoryRole = NngCalibrationRole.Debug;

        public ICommand RestoreSettingCommand { get; private set; }

        public ICommand RestoreSettingAndDataCommand { get; private set; }

        private bool _IsShowRestoreSettingAndDataCommand = false;

        public bool IsHideRestoreSettingAndDataCommand
        {
            get { return _IsShowRestoreSettingAndDataCommand; }
            set { SetProperty(ref _IsShowRestoreSettingAndDataCommand, value); }
        }

        public RestoreFactoryViewModel(NngCalibrationRole role)
        {
            this.RestoreFactoryRole = role;

            // A Debug role sets IsHideRestoreSettingAndDataCommand to true; any other role leaves
            // it false.
            IsHideRestoreSettingAndDataCommand = (this.RestoreFactoryRole == NngCalibrationRole.Debug);

            RestoreSettingCommand = new RelayCommand(RestoreSetting);
            RestoreSettingAndDataCommand = new RelayCommand(RestoreSettingAndData);
        }

        private void RestoreSetting()
        {
            LanguageResource languageResource = LanguageHelper.LanguageResource;
            string title = languageResource["LAN_RestoreSetting"];
            string msg = languageResource["LAN_IsWantToRestore"];

            QuestionDialog a = new QuestionDialog(title, msg, "", "");
            if ((bool)a.ShowDialog())
            {
                // Only a true result leads to the restart request; false shows the failure dialog
                // and no restart is requested.
                bool isResult = SystemAPI.SetFactorySettingReset();
                if (isResult)
                {
                    SystemAPI.SetIXVOTRARestart();
                }
                else
                {
                    var title2 = languageResource["LAN_RestoreSetting"];
                    var msg2 = languageResource["LAN_RestoreIsFailed"];
                    InformationDialog informationDialog = new InformationDialog(title2, msg2, false);
                    informationDialog.ShowDialog();
                }
            }
        }

        private void RestoreSettingAndData()
        {
            LanguageResource languageResource = LanguageHelper.LanguageResource;
            string title = languageResource["LAN_RestoreSettingAndData"];
            string msg = languageResource["LAN_IsWantToRestore"];

            QuestionDialog a = new QuestionDialog(title, msg, "", "");
            if ((bool)a.ShowDialog())
            {
                bool isResult = SystemAPI.SetFactorySettingAndDataReset();
                if (isResult)
                {
                    // The request flag is set first, then a one-second pause blocks the calling
                    // thread, and only after that is the restart requested.
                    SystemAPI.SetFactoryRequestFlag(true);

                    Thread.Sleep(1000);

                    SystemAPI.SetIXVOTRARestart();
                }
                else
                {
                    var title2 = languageResource["LAN_RestoreSettingAndData"];
                    var msg2 = languageResource["LAN_RestoreIsFailed"];
                    InformationDialog informationDialog = new InformationDialog(title2, msg2, false);
                    informationDialog.ShowDialog();
                }
            }
        }
    }
}
