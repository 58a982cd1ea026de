/*
 * Lists the log files of one program area (UI, BLL or Remote) grouped by level, lets the user
 * view, select, delete or export them, and changes the NLog minimum output level.
 * SetProgramLogType picks the folder and calls LoadLogFiles, which rebuilds six per-level
 * collections and their empty flags from the *.log files found there. IsOperationModel switches
 * item clicks between opening a file and toggling its selection, and the delete and export
 * commands act only on selected items. Export copies the selected files to the U disk, zips them
 * and removes the staging folder. The level command replaces all NLog rules with one rule and
 * keeps CurrentLevel in step.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.NngClient.API;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Obdalio.Log;
using NLog.Config;
using LogLevel = NLog.LogLevel;

namespace IXVOTRA.UI.ViewModels
{
    public class DebugLogViewModel : WindowViewModelBase
    {

        /// <summary>
        /// Backing fields for the six per-level lists. They stay null until LoadLogFiles first
        /// runs, and LoadLogFiles and UpdateLog replace each with a new collection rather than
        /// clearing it.
        /// </summary>
        public ObservableCollection<MaintenanceInformation> _traceLogsList;

        public ObservableCollection<MaintenanceInformation> _errorLogsList;

        public ObservableCollection<MaintenanceInformation> _infoLogsList;

        public ObservableCollection<MaintenanceInformation> _debugLogsList;

        public ObservableCollection<MaintenanceInformation> _warnLogsList;

        public ObservableCollection<MaintenanceInformation> _fatalLogsList;

        /// <summary>
        /// Tab flags for the level tabs; only SetDefaultTab sets them, from the level read out of
        /// the NLog configuration.
        /// </summary>
        private bool _traceLogIsChecked;

        private bool _debugLogIsChecked;

        private bool _infoLogIsChecked;

        private bool _warnLogIsChecked;

        private bool _errorLogIsChecked;

        private bool _fatalLogIsChecked;

        /// <summary>
        /// Lowest NLog level of the active rule, read in SetDefaultTab and replaced in
        /// ModifyLogOuatputLeverAsync after the user picks a level.
        /// </summary>
        private LogLevel _currentLevel;

        /// <summary>
        /// Empty flags are recomputed from the list counts each time the lists are rebuilt, so
        /// views can show an empty state per tab.
        /// </summary>
        private bool _isInfoLogsListEmpty;

        private bool _isWarnLogsListEmpty;

        private bool _isErrorLogsListEmpty;

        private bool _isFatalLogsListEmpty;

        private bool _isDebugLogsListEmpty;

        private bool _isTraceLogsListEmpty;

        private string _Title = string.Empty;

        /// <summary>
        /// True while in selection mode: item clicks toggle IsChecked instead of opening the file.
        /// Delete and a successful export both reset it to false.
        /// </summary>
        private bool _isOperationModel;

        /// <summary>
        /// Relative path, resolved against the process working directory. It is used both to read
        /// files and to build the source path for delete, copy and view.
        /// </summary>
        private string LogPath = Path.Combine("..\\..\\..\\", "Logs/UI");

        /// <summary>
        /// Program area name, used as the export subfolder and as the zip file name suffix.
        /// </summary>
        private string _LogType = "UI";

        /// <summary>
        /// Command properties bound by the view; all are created in the constructor.
        /// </summary>
        public ICommand ShowLogCommand { get; set; }

        public ICommand OperationModelChangeCommand { get; set; }

        public ICommand DeleteLogCommand { get; set; }

        public ICommand DownLoadCommand { get; set; }

        public ICommand ModifyLogOuatputLeverCommand { get; set; }

        public ICommand AddLogCommand { get; set; }

        public ObservableCollection<MaintenanceInformation> TraceLogsList
        {
            get { return _traceLogsList; }
            set { SetProperty(ref _traceLogsList, value); }
        }

        public ObservableCollection<MaintenanceInformation> ErrorLogsList
        {
            get { return _errorLogsList; }
            set { SetProperty(ref _errorLogsList, value); }
        }

        public ObservableCollection<MaintenanceInformation> InfoLogsList
        {
            get { return _infoLogsList; }
            set { SetProperty(ref _infoLogsList, value); }
        }

        public ObservableCollection<MaintenanceInformation> DebugLogsList
        {
            get { return _debugLogsList; }
            set { SetProperty(ref _debugLogsList, value); }
        }

        public ObservableCollection<MaintenanceInformation> WarnLogsList
        {
            get { return _warnLogsList; }
            set { SetProperty(ref _warnLogsList, value); }
        }

        public ObservableCollection<MaintenanceInformation> FatalLogsList
        {
            get { return _fatalLogsList; }
            set { SetProperty(ref _fatalLogsList, value); }
        }

        public bool TraceLogIsChecked
        {
            get { return _traceLogIsChecked; }
            set { SetProperty(ref _traceLogIsChecked, value); }
        }

        public bool DebugLogIsChecked
        {
            get { return _debugLogIsChecked; }
            set { SetProperty(ref _debugLogIsChecked, value); }
        }

        public bool InfoLogIsChecked
        {
            get { return _infoLogIsChecked; }
            set { SetProperty(ref _infoLogIsChecked, value); }
        }

        public bool WarnLogIsChecked
        {
            get { return _warnLogIsChecked; }
            set { SetProperty(ref _warnLogIsChecked, value); }
        }

        public bool ErrorLogIsChecked
        {
            get { return _errorLogIsChecked; }
            set { SetProperty(ref _errorLogIsChecked, value); }
        }

        public bool FatalLogIsChecked
        {
            get { return _fatalLogIsChecked; }
            set { SetProperty(ref _fatalLogIsChecked, value); }
        }

        public LogLevel CurrentLevel
        {
            get { return _currentLevel; }
            set { SetProperty(ref _currentLevel, value); }
        }

        public bool IsInfoLogsListEmpty { get => _isInfoLogsListEmpty; set => SetProperty(ref _isInfoLogsListEmpty, value); }

        public bool IsWarnLogsListEmpty { get => _isWarnLogsListEmpty; set => SetProperty(ref _isWarnLogsListEmpty, value); }

        public bool IsErrorLogsListEmpty { get => _isErrorLogsListEmpty; set => SetProperty(ref _isErrorLogsListEmpty, value); }

        public bool IsFatalLogsListEmpty { get => _isFatalLogsListEmpty; set => SetProperty(ref _isFatalLogsListEmpty, value); }

        public bool IsDebugLogsListEmpty { get => _isDebugLogsListEmpty; set => SetProperty(ref _isDebugLogsListEmpty, value); }

        public bool IsTraceLogsListEmpty { get => _isTraceLogsListEmpty; set => SetProperty(ref _isTraceLogsListEmpty, value); }

        public bool IsOperationModel { get => _isOperationModel; set => SetProperty(ref _isOperationModel, value); }

        public string Title { get => _Title; set => SetProperty(ref _Title, value); }

        /// <summary>
        /// Sets up the commands and the initially checked tab only. The log lists are still null
        /// here, so SetProgramLogType has to run before any command that reads them.
        /// </summary>
        public DebugLogViewModel()
        {
            ShowLogCommand = new RelayCommand<MaintenanceInformation>(ShowLogAsync);
            OperationModelChangeCommand = new RelayCommand(OperationModelChange);
            DeleteLogCommand = new RelayCommand(DeleteLog);
            DownLoadCommand = new RelayCommand(DownLoadAsync);
            AddLogCommand = new RelayCommand(AddLog);
            ModifyLogOuatputLeverCommand = new RelayCommand(ModifyLogOuatputLeverAsync);
            SetDefaultTab();
        }

        /// <summary>
        /// Determine the log type based on the incoming type parameters
        /// </summary>
        /// <param name="type"></param>
        public void SetProgramLogType(string type)
        {
            // Only these three exact strings change the folder. Any other value keeps the previous
            // LogPath and _LogType, and the files are still reloaded from that folder.
            if (string.Equals(type, "ProgramLog_UI"))
            {
                LogPath = Path.Combine("..\\..\\..\\", "Logs/UI");
                _LogType = "UI";
            }
            else if (string.Equals(type, "ProgramLog_BLL"))
            {
                LogPath = Path.Combine("..\\..\\..\\", "Logs/BLL");
                _LogType = "BLL";
            }
            else if (string.Equals(type, "ProgramLog_Remote"))
            {
                LogPath = Path.Combine("..\\..\\..\\", "Logs/Remote");
                _LogType = "Remote";
            }
            LoadLogFiles();
        }

        /// <summary>
        /// Get all log file information under the file directory
        /// </summary>
        private void LoadLogFiles()
        {
            // New collections are assigned through the properties so that bound views get a change
            // notification and drop the old items.
            TraceLogsList = new ObservableCollection<MaintenanceInformation>();
            DebugLogsList = new ObservableCollection<MaintenanceInformation>();
            InfoLogsList = new ObservableCollection<MaintenanceInformation>();
            WarnLogsList = new ObservableCollection<MaintenanceInformation>();
            ErrorLogsList = new ObservableCollection<MaintenanceInformation>();
            FatalLogsList = new ObservableCollection<MaintenanceInformation>();

            // Creating a missing folder means an empty folder gives six empty lists rather than an
            // exception.
            if (!Directory.Exists(LogPath)) Directory.CreateDirectory(LogPath);
            string[] files = Directory.GetFiles(LogPath, "*.log");
            foreach (var item in files)
            {
                FileInfo file = new FileInfo(item);
                // IsMatch is not anchored, so each pattern matches anywhere in the file name. The
                // else-if order decides the list for a name that matches more than one pattern:
                // for example, a name containing both "Info" and "Error" goes to the error list,
                // and each file lands in at most one list.
                if (Regex.IsMatch(file.Name, @"Error*"))
                {
                    ErrorLogsList.Add(new MaintenanceInformation(file.Name, file.LastWriteTime));
                    // After each add, every item already in the list gets the error icon again, so
                    // all entries in a list share the same icon key.
                    foreach (MaintenanceInformation item1 in ErrorLogsList)
                    {
                        item1.IconPath = "journal_error_iconDrawingImage";
                    }
                }
                else if (Regex.IsMatch(file.Name, @"Info*"))
                {
                    InfoLogsList.Add(new MaintenanceInformation(file.Name, file.LastWriteTime));
                    foreach (MaintenanceInformation item1 in InfoLogsList)
                    {
                        item1.IconPath = "journal_information_iconDrawingImage";
                    }
                }
                else if (Regex.IsMatch(file.Name, @"Fatal*"))
                {
                    FatalLogsList.Add(new MaintenanceInformation(file.Name, file.LastWriteTime));
                    foreach (MaintenanceInformation item1 in FatalLogsList)
                    {
                        item1.IconPath = "journal_deadly_iconDrawingImage";
                    }
                }
                else if (Regex.IsMatch(file.Name, @"Warn*"))
                {
                    WarnLogsList.Add(new MaintenanceInformation(file.Name, file.LastWriteTime));
                    foreach (MaintenanceInformation item1 in WarnLogsList)
                    {
                        item1.IconPath = "journal_warning_iconDrawingImage";
                    }
                }
                else if (Regex.IsMatch(file.Name, @"Debug.*"))
                {
                    DebugLogsList.Add(new MaintenanceInformation(file.Name, file.LastWriteTime));
                    foreach (MaintenanceInformation item1 in DebugLogsList)
                    {
                        item1.IconPath = "journal_debugging_iconDrawingImage";
                    }
                }
                else if (Regex.IsMatch(file.Name, @"Trace*"))
                {
                    TraceLogsList.Add(new MaintenanceInformation(file.Name, file.LastWriteTime));
                    foreach (MaintenanceInformation item1 in TraceLogsList)
                    {
                        item1.IconPath = "journal_ordinary_iconDrawingImage";
                    }
                }
            }
            // Empty flags are set after the loop, from the final counts. A file that matches no
            // pattern appears in no list.
            IsInfoLogsListEmpty = InfoLogsList.Count == 0;
            IsErrorLogsListEmpty = ErrorLogsList.Count == 0;
            IsDebugLogsListEmpty = DebugLogsList.Count == 0;
            IsFatalLogsListEmpty = FatalLogsList.Count == 0;
            IsWarnLogsListEmpty = WarnLogsList.Count == 0;
            IsTraceLogsListEmpty = TraceLogsList.Count == 0;
        }

        /// <summary>
        /// Get the initialization log tab
        /// </summary>
        public void SetDefaultTab()
        {
            // The first rule's Levels set is read. For a rule from Info to Fatal, the ordinals are
            // 2 to 5, so the ordering gives Info and the Info tab is checked.
            var list = LogManager.Configuration.LoggingRules;
            if (list.Count > 0)
            {
                // The lowest ordinal among the first rule's levels is taken as the current minimum
                // level. With no rules, CurrentLevel keeps its default value and no tab is
                // checked.
                CurrentLevel = list[0].Levels.OrderBy(p => p.Ordinal).FirstOrDefault();
            }

            // NLog ordinals run Trace=0, Debug=1, Info=2, Warn=3, Error=4, Fatal=5. A null level,
            // or any other ordinal such as Off=6, matches no case and leaves every tab unchecked.
            switch (CurrentLevel?.Ordinal)
            {
                case 0:
                    TraceLogIsChecked = true;
                    break;
                case 1:
                    DebugLogIsChecked = true;
                    break;
                case 2:
                    InfoLogIsChecked = true;
                    break;
                case 3:
                    WarnLogIsChecked = true;
                    break;
                case 4:
                    ErrorLogIsChecked = true;
                    break;
                case 5:
                    FatalLogIsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Writes one fixed message at each of the trace, debug, info, warn and fatal levels
        /// through LogHelper.
        /// </summary>
        private void AddLog()
        {
            LogHelper.Trace("sadas");
            LogHelper.Debug("sadas");
            LogHelper.Info("sadas");
            LogHelper.Warn("sadas");
            LogHelper.Fatal("sadas");
        }

        /// <summary>
        /// Wraps each current list in a new collection so that SetProperty sees a new reference and
        /// raises a change notification. It then recomputes the empty flags from the counts left
        /// after deletion.
        /// </summary>
        private void UpdateLog()
        {
            InfoLogsList = new ObservableCollection<MaintenanceInformation>(InfoLogsList);
            ErrorLogsList = new ObservableCollection<MaintenanceInformation>(ErrorLogsList);
            TraceLogsList = new ObservableCollection<MaintenanceInformation>(TraceLogsList);
            DebugLogsList = new ObservableCollection<MaintenanceInformation>(DebugLogsList);
            WarnLogsList = new ObservableCollection<MaintenanceInformation>(WarnLogsList);
            FatalLogsList = new ObservableCollection<MaintenanceInformation>(FatalLogsList);

            IsInfoLogsListEmpty = InfoLogsList.Count == 0;
            IsErrorLogsListEmpty = ErrorLogsList.Count == 0;
            IsDebugLogsListEmpty = DebugLogsList.Count == 0;
            IsFatalLogsListEmpty = FatalLogsList.Count == 0;
            IsWarnLogsListEmpty = WarnLogsList.Count == 0;
            IsTraceLogsListEmpty = TraceLogsList.Count == 0;
        }

        /// <summary>
        /// Delete logs for all tabs
        /// </summary>
        private void DeleteLog()
        {
            DeleteLog(ErrorLogsList);
            DeleteLog(InfoLogsList);
            DeleteLog(TraceLogsList);
            DeleteLog(DebugLogsList);
            DeleteLog(WarnLogsList);
            DeleteLog(FatalLogsList);
            UpdateLog();
            IsOperationModel = false;
        }

        public void DeleteLog(ObservableCollection<MaintenanceInformation> List)
        {
            // The checked items are copied with ToList before the loop, because removing from the
            // collection while enumerating a live query over it would break the enumeration.
            if (List.Count > 0)
            {
                List<MaintenanceInformation>? selectData = List.Where(p => p.IsChecked).ToList();
                foreach (var item in selectData)
                {
                    // The file is removed from LogPath first. If File.Delete throws, the item
                    // stays in the list, and files already deleted are removed from their lists
                    // only up to that point.
                    System.IO.File.Delete(Path.Combine(LogPath, item.Name));
                    List.Remove(item);
                }
            }
        }

        private void OperationModelChange()
        {
            // Toggles selection mode; ShowLogAsync reads this flag on every item click.
            IsOperationModel = !IsOperationModel;
        }

        private async void DownLoadAsync()
        {
            // These are lazy LINQ queries. They are counted in the check below and enumerated
            // again in CopyLog, so IsChecked is read at each of those points.
            IEnumerable<MaintenanceInformation>? selectData1 = InfoLogsList.Where(x => x.IsChecked);
            IEnumerable<MaintenanceInformation>? selectData2 = ErrorLogsList.Where(x => x.IsChecked);
            IEnumerable<MaintenanceInformation>? selectData3 = TraceLogsList.Where(x => x.IsChecked);
            IEnumerable<MaintenanceInformation>? selectData4 = DebugLogsList.Where(x => x.IsChecked);
            IEnumerable<MaintenanceInformation>? selectData5 = WarnLogsList.Where(x => x.IsChecked);
            IEnumerable<MaintenanceInformation>? selectData6 = FatalLogsList.Where(x => x.IsChecked);

            // The export returns with no message when nothing is checked in any tab.
            if ((selectData1 == null || selectData1.Count() == 0) &&
               (selectData2 == null || selectData2.Count() == 0) &&
               (selectData3 == null || selectData3.Count() == 0) &&
               (selectData4 == null || selectData4.Count() == 0) &&
               (selectData5 == null || selectData5.Count() == 0) &&
               (selectData6 == null || selectData6.Count() == 0))
                return;
            LanguageResource rd = LanguageHelper.LanguageResource;
            // With no U disk online, a warning dialog is shown and nothing is copied or created.
            if (!SystemStatusManager.Instance.UDiskIsOnline)
            {
                WarningInfoDialog dialog = new WarningInfoDialog(rd["LAN_Tip"], rd["LAN_CopyUDiskIsOfflineTip"], true);
                dialog.ShowDialog();
                return;
            }

            // Build the staging folder. For example, model "X1", SN "42", drive "E:\" and type
            // "BLL" give E:\X1_42\BLL for the copies and E:\X1_42_BLL.zip for the archive.
            var exportPath = SystemStatusManager.Instance.UDiskDrive;
            var nngProductInfo = SystemAPI.GetProductInfo();
            var productModel = nngProductInfo.Host.Model;
            var productSN = nngProductInfo.Host.SN;
            var productName = GetValidFileName(productModel + "_" + productSN);
            var zipPath = Path.Combine(exportPath, productName);
            exportPath = Path.Combine(zipPath, _LogType);
            // The staging folder is created, with any missing parents, before copying, because
            // File.Copy does not create folders.
            if (!Directory.Exists(exportPath))
            {
                DirectoryInfo folder = new DirectoryInfo(exportPath);
                folder.Create();
            }
            try
            {
                CopyLog(selectData1, exportPath);
                CopyLog(selectData2, exportPath);
                CopyLog(selectData3, exportPath);
                CopyLog(selectData4, exportPath);
                CopyLog(selectData5, exportPath);
                CopyLog(selectData6, exportPath);
                // The zip is built from the product folder (zipPath), not the type subfolder, so
                // the archive contains the type folder. The staging folder is then deleted,
                // leaving only the zip on the drive.
                var zipFilePath = Path.Combine(SystemStatusManager.Instance.UDiskDrive, productName + "_" + _LogType.ToString() + ".zip");
                IXVOTRA.Common.ZipHelper.ZipFileDirectory(zipPath, zipFilePath);
                FileSysHelper.DirectoryDelete(Path.Combine(SystemStatusManager.Instance.UDiskDrive, productName));
                InformationDialog dialog = new InformationDialog(rd["LAN_Tip"], CombineMultiLanguage(new List<string>() { rd["LAN_Export"], rd["LAN_Successful"] }), false);
                dialog.ShowDialog();
                // Selection mode is left only on success. On failure the error is logged, a
                // failure dialog is shown, and files copied before the failure already have
                // IsChecked cleared.
                IsOperationModel = false;
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                InformationDialog dialog = new InformationDialog(rd["LAN_Tip"], CombineMultiLanguage(new List<string>() { rd["LAN_Export"], rd["LAN_Failed"] }), false);
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Removes every character that Path.GetInvalidFileNameChars reports for the platform. For
        /// example, on Windows "A/B_7" becomes "AB_7". An all-invalid input gives an empty string.
        /// </summary>
        public string GetValidFileName(string str)
        {
            foreach (char item in Path.GetInvalidFileNameChars())
            {
                str = str.Replace(item.ToString(), string.Empty);
            }
            return str;
        }

        /// <summary>
        /// Copies each listed file from LogPath into filePath under the same name, overwriting any
        /// existing copy, then clears its IsChecked. If a copy throws, the loop stops and the
        /// exception goes to the caller.
        /// </summary>
        public void CopyLog(IEnumerable<MaintenanceInformation> fileList, string filePath)
        {
            foreach (var item in fileList)
            {
                var txtFilePath = Path.Combine(filePath, item.Name);
                System.IO.File.Copy(Path.Combine(LogPath, item.Name), txtFilePath, true);
                item.IsChecked = false;
            }
        }

        /// <summary>
        /// The command parameter is the clicked list entry. Outside selection mode it opens the
        /// file in a modal viewer; in selection mode it only flips the entry's check state.
        /// </summary>
        private void ShowLogAsync(MaintenanceInformation? obj)
        {
            if (!IsOperationModel)
            {
                LogContentWindow window = new LogContentWindow(Path.Combine(LogPath, obj.Name));
                window.ShowDialog();
            }
            else
            {
                obj.IsChecked = !obj.IsChecked;
            }
        }

        /// <summary>
        /// Modify the log output level
        /// </summary>
        private async void ModifyLogOuatputLeverAsync()
        {
            // Ordinals below 6 keep Trace to Fatal and leave out Off, so the dialog offers only
            // levels that produce output.
            var list = LogLevel.AllLevels.Where(p => p.Ordinal < 6).ToList();

            var vm = new SelectItemDialogViewModel<LogLevel>(list, CurrentLevel, "Log Level", null);
            var v = new SelectItemDialog(vm);
            
            // ShowDialog returns true only on confirmation; a false or null result leaves the
            // configuration and CurrentLevel unchanged.
            bool? result = v.ShowDialog();
            if (result.HasValue && result.Value)
            {
                LogLevel selectLogLevel = vm.Result!;
                List<LogLevel> logList = new List<LogLevel>();
                // The rules are copied to a separate list first, so removing them from the live
                // LoggingRules collection does not disturb the loop.
                List<LoggingRule> loggingRuleslist = new List<LoggingRule>(LogManager.Configuration.LoggingRules);
                foreach (var item in loggingRuleslist)
                {
                    LogManager.Configuration.LoggingRules.Remove(item);
                }
                // Every earlier rule, whatever its targets, is replaced by a single rule that
                // sends the chosen level up to Fatal from all loggers ("*") to the target named
                // here. For example, choosing Warn enables Warn, Error and Fatal.
                LogManager.Configuration.AddRule(selectLogLevel, LogLevel.Fatal, "fileLogByArchiveFileSize", "*");
                // Existing logger instances keep their old level settings until they are
                // reconfigured, so this call makes the new rule take effect right away.
                LogManager.ReconfigExistingLoggers();
                // Only CurrentLevel is updated here; the tab check flags are not, because
                // SetDefaultTab is the only method that sets them.
                CurrentLevel = selectLogLevel;
            }
        }
    }
}
