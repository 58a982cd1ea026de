using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using ICSharpCode.SharpZipLib.Zip;
using IXVOTRA.Common;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Obdalio.Log;
using static ICSharpCode.SharpZipLib.Zip.ZipEntryFactory;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// Browses the instruction log folder tree under ConfigDefine.InstructLogPath. Paths works as a
    /// stack of folder names below that root. The current folder is the root joined with every
    /// entry in turn, and GetItemList rebuilds ItemList from it whenever Paths changes. Outside
    /// edit mode, clicking a folder opens it and clicking a file opens it in a content window. In
    /// edit mode, a click only toggles the item's check mark. ExportToUdisk copies the checked
    /// items into a staging folder on the USB drive named after the product model and serial
    /// number, zips that folder beside itself, and then deletes the folder.
    /// </summary>
    public class InstructLogViewModel : WindowViewModelBase
    {
        private string _RootPath = string.Empty;
        private ObservableCollection<string> _Paths = new ObservableCollection<string>();
        /// <summary>
        /// Replaced with a new collection on every navigation, so check marks never survive a
        /// change of folder.
        /// </summary>
        private ObservableCollection<ConfigFileInfo> _ItemList;
        private bool _IsEditMode = false;
        public IRelayCommand ItemClickCommand { get; private set; }
        public IRelayCommand ChangeEditModeCommand { get; private set; }
        public IRelayCommand ExportToUdiskCommand { get; private set; }
        public ObservableCollection<string> Paths
        {
            get => _Paths;
            private set => SetProperty(ref _Paths, value);
        }
        public ObservableCollection<ConfigFileInfo> ItemList
        {
            get => _ItemList;
            set => SetProperty(ref _ItemList, value);
        }
        public bool IsEditMode
        {
            get => _IsEditMode;
            set => SetProperty(ref _IsEditMode, value);
        }
        public InstructLogViewModel()
        {
            ItemClickCommand = new RelayCommand<ConfigFileInfo>(ItemClick);
            ChangeEditModeCommand = new RelayCommand(ChangeEditMode);
            ExportToUdiskCommand = new RelayCommand(ExportToUdisk);
            _RootPath = ConfigDefine.InstructLogPath;
            GetItemList();
        }
        /// <summary>
        /// Builds its export from the folder currently shown, so only checked items in that folder
        /// are copied. Any exception along the way is logged and reported as a failed export. Files
        /// copied before the failure stay on the drive.
        /// </summary>
        private void ExportToUdisk()
        {
            LanguageResource rd = LanguageHelper.LanguageResource;
            try
            {
                // Stops here with a warning when no USB drive is reported online, before anything
                // is read or written.
                if (!Framework.SystemStatusManager.Instance.UDiskIsOnline)
                {
                    Framework.WarningInfoDialog dialog1 = new Framework.WarningInfoDialog(rd["LAN_Tip"], rd["LAN_CopyUDiskIsOfflineTip"], true);
                    dialog1.ShowDialog();
                    return;
                }

                string exportPath = Framework.SystemStatusManager.Instance.UDiskDrive;

                var productInfo = IXVOTRA.NngClient.API.SystemAPI.GetProductInfo();
                string model = productInfo.Host.Model;
                string sn = productInfo.Host.SN;
                // Strips characters that are invalid in file names. For example, model "A/B" and
                // serial "12:3" give "AB_123".
                string name = GetValidFileName(model + "_" + sn);
                exportPath = Path.Combine(exportPath, name);
                if (!Directory.Exists(exportPath))
                {
                    DirectoryInfo dir = new DirectoryInfo(exportPath);
                    dir.Create();
                }
                foreach (var item in _ItemList)
                {
                    if (item.IsChecked)
                    {
                        // The source folder is rebuilt for each item from the root plus every
                        // entry of Paths, the same way GetItemList does it.
                        string sourcePath = _RootPath;
                        foreach (string path in Paths)
                        {
                            sourcePath = Path.Combine(sourcePath, path);
                        }
                        if (item.Type == ConfigFileType.File)
                        {
                            // Item names are stored without their extension, so ".log" is added
                            // back to both the source and the destination. An existing destination
                            // file is overwritten.
                            sourcePath = Path.Combine(sourcePath, item.Name + ".log");
                            string destinationPath = Path.Combine(exportPath, item.Name + ".log");
                            File.Copy(sourcePath, destinationPath, true);
                        }
                        else
                        {
                            sourcePath = Path.Combine(sourcePath, item.Name);
                            string destinationPath = Path.Combine(exportPath, item.Name);
                            Framework.FileSysHelper.CopyDirectory(sourcePath, destinationPath, true, true);
                        }
                        // Each item is unchecked once it has been copied, so a second export does
                        // not repeat it.
                        item.IsChecked = false;
                    }
                    IsEditMode = false;
                }
                // exportPath is already rooted at the drive, so Path.Combine returns exportPath +
                // ".zip". For example, drive "E:\" and name "M_S" give the staging folder "E:\M_S"
                // and the archive "E:\M_S.zip".
                string zipPath = Path.Combine(Framework.SystemStatusManager.Instance.UDiskDrive, exportPath + ".zip");
                if (File.Exists(zipPath))
                {
                    // Removes an archive left by an earlier export of the same device so the zip
                    // is written fresh.
                    File.Delete(zipPath);
                }
                ZipHelper.ZipFileDirectory(exportPath, zipPath);
                // Deletes the staging folder after zipping, so only the archive remains on the
                // drive.
                Framework.FileSysHelper.DirectoryDelete(Path.Combine(Framework.SystemStatusManager.Instance.UDiskDrive, name));
                var informationDialog = new Framework.InformationDialog(rd["LAN_Tip"], CombineMultiLanguage(new List<string>() { rd["LAN_Export"], rd["LAN_Successful"]}), false);
                informationDialog.ShowDialog();
            }
            catch(Exception ex)
            {
                LogHelper.Error(ex);
                var informationDialog = new Framework.InformationDialog(rd["LAN_Tip"], CombineMultiLanguage(new List<string>() { rd["LAN_Export"], rd["LAN_Failed"] }), false);
                informationDialog.ShowDialog();
            }
        }
        /// <summary>
        /// Removes every character that Path.GetInvalidFileNameChars reports. A string made only of
        /// such characters comes back empty.
        /// </summary>
        public string GetValidFileName(string str)
        {
            var invalidFileNameChars = Path.GetInvalidFileNameChars();
            foreach (char item in invalidFileNameChars)
            {
                str = str.Replace(item.ToString(), String.Empty);
            }
            return str;
        }
        /// <summary>
        /// Leaving edit mode clears all check marks, so a later export starts with nothing
        /// selected.
        /// </summary>
        private void ChangeEditMode()
        {
            IsEditMode = !IsEditMode;
            if (!IsEditMode)
            {
                foreach (var item in ItemList.Where(item => item.IsChecked))
                {
                    item.IsChecked = false;
                }
            }
        }
        /// <summary>
        /// At the root it falls back to the base navigation. Otherwise it pops the last folder name
        /// and reloads the parent folder.
        /// </summary>
        public override void GoBack()
        {
            if (_Paths.Count == 0)
            {
                base.GoBack();
            }
            else
            {
                Paths.RemoveAt(Paths.Count - 1);
                GetItemList();
            }
        }
        /// <summary>
        /// In edit mode, every click, including a click on a folder, only toggles the check mark
        /// and never navigates.
        /// </summary>
        private void ItemClick(ConfigFileInfo configFileInfo)
        {
            if (!IsEditMode)
            {
                if (configFileInfo.Type == ConfigFileType.Folder)
                {
                    Paths.Add(configFileInfo.Name);
                    GetItemList();
                }
                else
                {
                    string fileName = _RootPath;
                    foreach (string path in Paths)
                    {
                        fileName = Path.Combine(fileName, path);
                    }
                    fileName = Path.Combine(fileName, configFileInfo.Name + ".log");
                    // Opens as a modal window, so this call returns only after the log view is
                    // closed.
                    InstructLogContentWindow instructLogContentWindow = new InstructLogContentWindow(fileName);
                    instructLogContentWindow.ShowDialog();
                }
            }
            else
            {
                configFileInfo.IsChecked = !configFileInfo.IsChecked;
            }
        }
        private void GetItemList()
        {
            string path = _RootPath;
            foreach (string p in Paths)
            {
                path = Path.Combine(path, p);
            }
            ItemList = new ObservableCollection<ConfigFileInfo>(LoadDirectory(path));
        }
        /// <summary>
        /// Returns an empty list when the folder does not exist. Otherwise it lists subfolders
        /// first and then *.log files, each in the order the file system returns them. Files are
        /// listed without their extension.
        /// </summary>
        private List<ConfigFileInfo> LoadDirectory(string path)
        {
            List<ConfigFileInfo> list = new List<ConfigFileInfo>();
            if (!Directory.Exists(path))
                return list;
            DirectoryInfo root = new DirectoryInfo(path);
            DirectoryInfo[] directories = root.GetDirectories();
            foreach (DirectoryInfo directory in directories)
            {
                list.Add(new ConfigFileInfo(directory.Name, ConfigFileType.Folder));
            }
            FileInfo[] files = root.GetFiles("*.log");
            foreach (FileInfo file in files)
            {
                list.Add(new ConfigFileInfo(Path.GetFileNameWithoutExtension(file.Name), ConfigFileType.File));
            }
            return list;
        }
    }
}
