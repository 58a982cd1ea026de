/*
 * Shows the text of a single log file and keeps it current. The file is read once at construction.
 * After that, a FileSystemWatcher on the file's folder, filtered to the file's own name, reloads
 * the text when the file changes, is created or is deleted. The Refresh command reloads it on
 * demand. Both reload paths do nothing while the file does not exist, so after a deletion the last
 * text read stays on screen.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using IXVOTRA.Common;
using IXVOTRA.UI.MasterStyle;
using System.IO;
using System.IO.Ports;
using System.Windows;

namespace IXVOTRA.UI.ViewModels
{
    class InstructLogContentViewModel : WindowViewModelBase
    {
        private string _FileName = string.Empty;
        private string _LogContent = string.Empty;
        /// <summary>
        /// Keeping the watcher in a field holds a reference to it for as long as this view model
        /// lives.
        /// </summary>
        private FileSystemWatcher _Watcher;
        public IRelayCommand RefreshCommand { get; private set; }
        public string LogContent
        {
            get => _LogContent;
            set => SetProperty(ref _LogContent, value);
        }
        public InstructLogContentViewModel(string fileName)
        {
            RefreshCommand = new RelayCommand(Refresh);
            _FileName = fileName;

            LoadFile();
        }
        private void LoadFile()
        {
            LogContent = CommonMethod.GetStringByFileName(_FileName);
            //注意  用路径的出来的Directoryname就是目录名，用File的出来的Directoryname是文件的父目录
            var watcher = new FileSystemWatcher(Path.GetDirectoryName(_FileName), Path.GetFileName(_FileName));
            _Watcher = watcher;
            watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName |
                    NotifyFilters.Size | NotifyFilters.LastWrite |
                    NotifyFilters.LastAccess;

            watcher.Changed += new FileSystemEventHandler(OnChanged);
            watcher.Created += new FileSystemEventHandler(OnChanged);
            watcher.Deleted += new FileSystemEventHandler(OnChanged);
            watcher.EnableRaisingEvents = true;
        }
        /// <summary>
        /// FileSystemWatcher raises its events on a thread-pool thread, so LogContent is set from
        /// that thread here. One save can raise several Changed events, and each one rereads the
        /// whole file.
        /// </summary>
        private void OnChanged(object source, FileSystemEventArgs e)
        {
            if (!File.Exists(_FileName))
                return;
            LogContent = CommonMethod.GetStringByFileName(_FileName);
        }
        private void Refresh()
        {
            if (!File.Exists(_FileName))
                return;
            LogContent = CommonMethod.GetStringByFileName(_FileName);
        }
    }
}
