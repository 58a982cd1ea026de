/*
 * Builds the entries shown on the system log screen from the calibration role passed in, and opens
 * the historical notifications window when the operation log entry is clicked. The role is fixed
 * at construction, and RefreshShowContent fills the bound collection once from it. Each entry's
 * CommandParameter is the value the click command switches on. The Auto role gets three entries;
 * every other role gets only the operation log.
 */
using Configuration;
using CommunityToolkit.Mvvm.Input;
using IXVOTRA.Common.Enum;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    public class SystemLogViewModel : WindowViewModelBase
    {

        /// <summary>
        /// Set by the caller and read both when building the entries and when configuring the
        /// opened log window.
        /// </summary>
        private NngCalibrationRole _Role;

        /// <summary>
        /// 点击
        /// </summary>
        public ICommand ClickCommand { get; private set; }

        #region 属性

        /// <summary>
        /// 系统设置列的显示内容
        /// </summary>
        public ObservableCollection<ShowSetting> SystemShowSettings
        {
            get { return _SystemShowSettings; }
            set { SetProperty(ref _SystemShowSettings, value); }
        }

        private ObservableCollection<ShowSetting> _SystemShowSettings = new ObservableCollection<ShowSetting>();

        #endregion
        public SystemLogViewModel(NngCalibrationRole role)
        {
            ClickCommand = new RelayCommand<ShowSetting>(Click);
            this._Role = role;
            // Runs after _Role is assigned, because the entry list depends on it.
            RefreshShowContent();
        }
        /// <summary>
        /// 刷新显示内容
        /// </summary>
        private void RefreshShowContent()
        {
            var resource = LanguageHelper.LanguageResource;

            //清空
            if (SystemShowSettings.Count > 0) SystemShowSettings.Clear();
            // The two overpressure entries use fixed display strings, not localized resources.
            if (_Role == NngCalibrationRole.Auto)
            {
                SystemShowSettings.Add(new ShowSetting() { Name = resource["LAN_SystemOperationLog"], CommandParameter = "SystemOperationLog" });
                SystemShowSettings.Add(new ShowSetting() { Name = "Overpressure_PML", CommandParameter = "Overpressure_PML" });
                SystemShowSettings.Add(new ShowSetting() { Name = "Overpressure_PMH", CommandParameter = "Overpressure_PMH" });
            }
            else
            {
                SystemShowSettings.Add(new ShowSetting() { Name = resource["LAN_SystemOperationLog"], CommandParameter = "SystemOperationLog" });

            }
        }
        private void Click(ShowSetting obj)
        {
            // Dispatches on the clicked entry's CommandParameter; values without a case, such as
            // the overpressure ones, are ignored.
            switch (obj.CommandParameter)
            {
                case "SystemOperationLog":
                    OpenSystemOperationLog();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// 打开历史通知
        /// </summary>
        private void OpenSystemOperationLog()
        {
            // Both branches open the same window titled with the operation log text and flagged as
            // the system operation log; only the Auto branch passes the role on and loads the
            // diagnosis list before showing it.
            if(_Role== NngCalibrationRole.Auto)
            {
                HistoricalNotificationsWindow window = new HistoricalNotificationsWindow();
                (window._ViewModel as HistoricalNotificationsViewModel).Title = LanguageHelper.LanguageResource["LAN_SystemOperationLog"];
                (window._ViewModel as HistoricalNotificationsViewModel)._Role = this._Role;
                (window._ViewModel as HistoricalNotificationsViewModel)._IsSystemOperationLog = true;
                (window._ViewModel as HistoricalNotificationsViewModel).GetDiagnosisInfoList();
                // ShowDialog blocks until the window closes.
                window.ShowDialog();
            }
            else
            {
                HistoricalNotificationsWindow window = new HistoricalNotificationsWindow();
                (window._ViewModel as HistoricalNotificationsViewModel).Title = LanguageHelper.LanguageResource["LAN_SystemOperationLog"];
                (window._ViewModel as HistoricalNotificationsViewModel)._IsSystemOperationLog = true;
                window.ShowDialog();
            }


        }
    }
}
