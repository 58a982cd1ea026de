/*
 * Drives a maintenance menu of six fixed items, each with a Tag and a localized Name. ItemSelected
 * switches on the Tag. It starts the screen check, opens the debug log window for one of three
 * program logs, opens the icon preview, or, after a confirmation dialog, kills the other matching
 * processes and signals this application to exit. GoBack closes the window through
 * RaiseCloseRequest.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using IXVOTRA.Common.Enum;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Obdalio.Log;
using Obdalio.OS;

namespace IXVOTRA.UI.ViewModels
{
    public class MaintenanceMoreViewModel : WindowViewModelBase
    {
        private NngCalibrationRole _Role;
        private List<ItemInfo> _ItemList;
        public ICommand ItemSelectedCommand { get; private set; }
        public List<ItemInfo> ItemList
        {
            get => _ItemList;
            set => SetProperty(ref _ItemList, value);
        }
        public MaintenanceMoreViewModel(NngCalibrationRole role)
        {
            ItemSelectedCommand = new RelayCommand<ItemInfo>(ItemSelected);
            _Role = role;
            InitItemList();
        }
        private void InitItemList()
        {
            var rd = LanguageHelper.LanguageResource;
            ItemList = new List<ItemInfo>();
            // Each Tag must match a case label in ItemSelected exactly. A Tag with no matching
            // case does nothing.
            ItemList.Add(new ItemInfo() { Tag = "ScreenTest", Name = rd["LAN_ScreenTest"] });
            ItemList.Add(new ItemInfo() { Tag = "ProgramLog_UI", Name = rd["LAN_ProgramLog_UI"] });
            ItemList.Add(new ItemInfo() { Tag = "ProgramLog_BLL", Name = rd["LAN_ProgramLog_BLL"] });
            ItemList.Add(new ItemInfo() { Tag = "ProgramLog_Remote", Name = rd["LAN_ProgramLog_Remote"] });
            ItemList.Add(new ItemInfo() { Tag = "IconPreview", Name = rd["LAN_IconPreview"] });
            ItemList.Add(new ItemInfo() { Tag = "ReturnToTheSystemDesktop", Name = rd["LAN_ReturnToTheSystemDesktop"] });
        }
        private void ItemSelected(ItemInfo info)
        {
            switch (info.Tag)
            {
                case "ScreenTest":
                    {
                        IXVOTRA.NngClient.ScreenCheckAPI.StartUpScreenCheck();
                    }
                    break;
                case "ProgramLog_UI":
                case "ProgramLog_BLL":
                case "ProgramLog_Remote":
                    {
                        // All three program log items share one window. The Tag passed to
                        // SetProgramLogType chooses the log, and the localized name becomes the
                        // title.
                        DebugLogWindow window = new DebugLogWindow();
                        (window._ViewModel as DebugLogViewModel).Title = info.Name;
                        (window._ViewModel as DebugLogViewModel).SetProgramLogType(info.Tag);
                        window.ShowDialog();
                    }
                    break;
                case "IconPreview":
                    {
                        var window = new IconPreviewWindow();
                        window.ShowDialog();
                    }
                    break;
                case "ReturnToTheSystemDesktop":
                    {
                        var rd = LanguageHelper.LanguageResource;
                        var window1 = new Framework.QuestionDialog(rd["LAN_ExitToDesktop"].ToString(), rd["LAN_ExitToDesktopTip"].ToString(), "", "");
                        // Returns without killing anything or signalling exit when the
                        // confirmation dialog gives false.
                        if (window1.ShowDialog().Value == false)
                        {
                            return;
                        }
                        // Matching is a case-insensitive substring test. Any process whose name
                        // contains "IXVOTRA.UI" is killed except this one, which exits through
                        // the exit notice (its ApplicationExitWatcher calls Environment.Exit).
                        KillProcess("IXVOTRA.UI");
                        ApplicationExitWatcher.NotifyAppExit("IXVOTRA.UI");
                    }
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Enumerates every process on the machine and skips only this one by Id. Kill is followed
        /// by WaitForExit, so the loop blocks until each matched process has ended. Any exception
        /// from Kill or WaitForExit is logged, and the loop goes on to the next process.
        /// </summary>
        private void KillProcess(string strProcessesByName)
        {
            System.Diagnostics.Process[] myproc = System.Diagnostics.Process.GetProcesses();
            int currentId = System.Diagnostics.Process.GetCurrentProcess().Id;

            foreach (System.Diagnostics.Process item in myproc)
            {
                if (item.Id != currentId && item.ProcessName.ToUpper().Contains(strProcessesByName.ToUpper()))
                {
                    try
                    {
                        item.Kill();
                        item.WaitForExit();
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error(ex);
                    }
                }

            }
        }
        public override void GoBack()
        {
            RaiseCloseRequest(true);
        }
        /// <summary>
        /// One menu entry. Tag selects the action in ItemSelected, and Name is the localized text
        /// shown to the user.
        /// </summary>
        public class ItemInfo : ObservableObject
        {
            private string _Tag = string.Empty;
            private string _Name = string.Empty;
            public string Tag
            {
                get => _Tag;
                set => SetProperty(ref _Tag, value);
            }
            public string Name
            {
                get => _Name;
                set => SetProperty(ref _Name, value);
            }
        }
    }
}
