/*
 * Offers four log viewers in a selectable list and opens the matching one in a modal window when
 * an entry is clicked. The constructor fills SystemShowSettings once. Click switches on the
 * entry's CommandParameter string, so the identifiers set in RefreshShowContent must match the
 * case labels exactly. The three program logs share DebugLogWindow, which is given a title and log
 * type before it is shown, while the remote instruction log has its own window.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using IXVOTRA.NngClient.API;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 日志/咨询视图模型
    /// </summary>
    internal class DebugLogCenterViewModel:WindowViewModelBase
    {
        public ICommand ClickCommand { get; private set; }

        private ObservableCollection<ShowSetting> _SystemShowSettings = new ObservableCollection<ShowSetting>();
        /// <summary>
        /// 系统显示配置的集合
        /// </summary>
        public ObservableCollection<ShowSetting> SystemShowSettings
        {
            get => _SystemShowSettings;
            set => SetProperty(ref _SystemShowSettings, value);
        }


        /// <summary>
        /// 构造函数
        /// </summary>
        public DebugLogCenterViewModel()
        {
            ClickCommand = new RelayCommand<ShowSetting>(Click);
            RefreshShowContent();
        }

        /// <summary>
        /// 刷新UI显示内容
        /// </summary>
        private void RefreshShowContent()
        {
            var language = LanguageHelper.LanguageResource;

            // Icon values name drawing resources. The first three labels come from the language
            // resource, while the fourth entry has a fixed English name and reuses the remote log
            // icon.
            SystemShowSettings.Add(new ShowSetting()
            {
                Name = language["LAN_ProgramLog_UI"],
                Icon = "programLog_UI_Diagnosis_DrawingImage",
                SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                CommandParameter = "ProgramLog_UI"
            });
            SystemShowSettings.Add(new ShowSetting()
            {
                Name = language["LAN_ProgramLog_BLL"],
                Icon = "programLog_BLL_Diagnosis_DrawingImage",
                SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                CommandParameter = "ProgramLog_BLL"
            }); 
            SystemShowSettings.Add(new ShowSetting()
            {
                Name = language["LAN_ProgramLog_Remote"],
                Icon = "programLog_Remote_Diagnosis_DrawingImage",
                SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                CommandParameter = "ProgramLog_Remote"
            });
            // Its identifier, InstructLog_Remote, routes to InstructLogWindow rather than
            // DebugLogWindow.
            SystemShowSettings.Add(new ShowSetting()
            {
                Name = "Remote Instruct Logs",
                Icon = "programLog_Remote_Diagnosis_DrawingImage",
                SettingPageCommand = SettingPageCommand.OpenMaintenance_DiagnoseTest,
                CommandParameter = "InstructLog_Remote"
            });
        }

        private void Click(ShowSetting obj)
        {
            // A parameter that matches no case does nothing.
            switch (obj.CommandParameter.ToString())
            {
                case "ProgramLog_UI":
                    // The window's view model is cast and given its title and a log type equal to
                    // this case's identifier before ShowDialog, so the window opens already
                    // showing that log.
                    var uiLogLogs = new DebugLogWindow();
                    (uiLogLogs._ViewModel as DebugLogViewModel).Title = LanguageHelper.LanguageResource["LAN_ProgramLog_UI"];
                    (uiLogLogs._ViewModel as DebugLogViewModel).SetProgramLogType("ProgramLog_UI");
                    uiLogLogs.ShowDialog();
                    break;
                case "ProgramLog_BLL":
                    var bllLog = new DebugLogWindow();
                    (bllLog._ViewModel as DebugLogViewModel).Title = LanguageHelper.LanguageResource["LAN_ProgramLog_BLL"];
                    (bllLog._ViewModel as DebugLogViewModel).SetProgramLogType("ProgramLog_BLL");
                    bllLog.ShowDialog();
                    break;
                case "ProgramLog_Remote":
                    var remoteLog = new DebugLogWindow();
                    (remoteLog._ViewModel as DebugLogViewModel).Title = LanguageHelper.LanguageResource["LAN_ProgramLog_Remote"];
                    (remoteLog._ViewModel as DebugLogViewModel).SetProgramLogType("ProgramLog_Remote");
                    remoteLog.ShowDialog();
                    break;
                case "InstructLog_Remote":
                    // Opened with no extra setup: unlike the program logs, it is given no title or
                    // log type.
                    var instructLog = new InstructLogWindow();
                    instructLog.ShowDialog();
                    break;
            }
        }
    }
}
