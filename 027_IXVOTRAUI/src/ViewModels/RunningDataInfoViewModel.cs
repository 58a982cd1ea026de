/*
 * Lists the operation data databases reported by OperationDataHelper and lets the user check
 * entries by clicking them. It exports the checked entries to a new timestamped folder on the USB
 * drive. The copy runs on a background task and reports the result through the UI dispatcher.
 * While IsLoading is true, Export returns at once, and GoBack and GoHomepage show an "exporting"
 * notice instead of navigating.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using IXVOTRA.Common.OperationDataModel;
using IXVOTRA.DataCenter.Helper;
using IXVOTRA.UI.MasterStyle;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace IXVOTRA.UI.ViewModels
{
    public class RunningDataInfoViewModel : WindowViewModelBase
    {
        private ObservableCollection<RunningDataInfo> _ItemList;
        private bool _IsLoading = false;
        public IRelayCommand ItemClickCommand { get; private set; }
        public IRelayCommand ExportCommand { get; private set; }
        public ObservableCollection<RunningDataInfo> ItemList
        {
            get => _ItemList;
            set => SetProperty(ref _ItemList, value);
        }
        public bool IsLoading
        {
            get => _IsLoading;
            set => SetProperty(ref _IsLoading, value);
        }
        public RunningDataInfoViewModel()
        {
            ItemClickCommand = new RelayCommand<RunningDataInfo>(ItemClick);
            ExportCommand = new RelayCommand(Export);
            GetItemList();
        }
        private void ItemClick(RunningDataInfo runningDataInfo)
        {
            runningDataInfo.IsChecked = !runningDataInfo.IsChecked;
        }
        private void Export()
        {
            // Ignores a second export request while one is still marked as running.
            if (IsLoading)
                return;
            LanguageResource rd = LanguageHelper.LanguageResource;
            // Nothing is started when no item is checked or the USB drive is offline. Each case
            // shows its own notice.
            if (ItemList.Where(x => x.IsChecked).Count() == 0)
            {
                Framework.InformationDialog dialog1 = new Framework.InformationDialog(rd["LAN_Tip"], rd["LAN_SelectedItemIsEmpty"], false);
                dialog1.ShowDialog();
                return;
            }
            if (!Framework.SystemStatusManager.Instance.UDiskIsOnline)
            {
                Framework.InformationDialog dialog1 = new Framework.InformationDialog(rd["LAN_Tip"], rd["LAN_CopyUDiskIsOfflineTip"], false);
                dialog1.ShowDialog();
                return;
            }
            Task.Run(() =>
            {
                // The flag is set inside the task, so it becomes true only once the task starts
                // running.
                IsLoading = true;
                // The year field has five y's, so the year is zero-padded to five digits in the
                // folder name.
                string exportPath = Path.Combine(Framework.SystemStatusManager.Instance.UDiskDrive, "Operation-" + DateTime.Now.ToString("yyyyyMMdd-HHmmss"));
                // Reads the check marks on the background thread and passes only the full paths of
                // the checked items. The bool result decides which dialog is shown.
                bool result = OperationDataHelper.CopyOperationDB(ItemList.Where(o => o.IsChecked).Select(o => o.Path).ToList(), exportPath);
                // The flag is cleared and the dialog is shown on the UI thread, because the
                // dialogs are windows.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    IsLoading = false;
                    if (result)
                    {
                        // On success the message includes the export folder path, so the user can
                        // find the copy on the drive.
                        Framework.InformationDialog dialog1 = new Framework.InformationDialog(rd["LAN_Tip"], rd["LAN_Completed"] + "\n\r" + exportPath, true);
                        dialog1.ShowDialog();

                    }
                    else
                    {
                        Framework.InformationDialog dialog1 = new Framework.InformationDialog(rd["LAN_Tip"], rd["LAN_Failed"], false);
                        dialog1.ShowDialog();
                    }
                });
            });
        }
        private void GetItemList()
        {
            // One row is added per database info, in the order the helper returns them. Every row
            // starts unchecked.
            ItemList = new ObservableCollection<RunningDataInfo>();
            List<OperationDataDBInfo> list = OperationDataHelper.GetOperationDataDBInfo();
            for (int i = 0; i < list.Count; i++)
            {
                ItemList.Add(new RunningDataInfo()
                {
                    Name = list[i].Name,
                    Path = list[i].FullPath
                });
            }
        }
        /// <summary>
        /// The navigation is blocked rather than queued. The user must try again after the export
        /// ends.
        /// </summary>
        public override void GoBack()
        {
            if (IsLoading)
            {
                LanguageResource rd = LanguageHelper.LanguageResource;
                Framework.InformationDialog dialog1 = new Framework.InformationDialog(rd["LAN_Tip"], rd["LAN_Exporting"], false);
                dialog1.ShowDialog();
            }
            else
                base.GoBack();
        }
        public override void GoHomepage()
        {
            if (IsLoading)
            {
                LanguageResource rd = LanguageHelper.LanguageResource;
                Framework.InformationDialog dialog1 = new Framework.InformationDialog(rd["LAN_Tip"], rd["LAN_Exporting"], false);
                dialog1.ShowDialog();
            }
            else
                base.GoHomepage();
        }
        /// <summary>
        /// One selectable database row. Path holds the full path that Export passes to the copy.
        /// </summary>
        public class RunningDataInfo : ObservableObject
        {
            private string _Name = string.Empty;
            private bool _IsChecked = false;
            private string _Path = string.Empty;
            public string Name
            {
                get => _Name;
                set => SetProperty(ref _Name, value);
            }
            public bool IsChecked
            {
                get => _IsChecked;
                set => SetProperty(ref _IsChecked, value);
            }
            public string Path
            {
                get => _Path;
                set => SetProperty(ref _Path, value);
            }
        }
    }
}
