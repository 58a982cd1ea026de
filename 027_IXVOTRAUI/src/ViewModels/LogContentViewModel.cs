/*
 * Reads a log file made of records separated by lines containing at least three asterisks in a
 * row. Each record becomes a LogStorageViewModel. The first eight lines of a record fill its
 * header fields from the text after the first colon, and the whole record text goes into
 * AllContent. Records are inserted at the front of the lists, so the lists run from the last
 * record in the file to the first. Search narrows the record list by space-separated terms. Each
 * term is tried as a regular expression, and a record is kept only if it matches every term.
 */
using CommunityToolkit.Mvvm.Input;
using IXVOTRA.UI.MasterStyle;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Input;

namespace IXVOTRA.UI.ViewModels
{
    public class LogContentViewModel : WindowViewModelBase
    {
        public ObservableCollection<string> _logContentList;
        public ObservableCollection<LogStorageViewModel> _searchedList;
        private string _LogContent;
        private string _searchText;
        private bool _isSearchListEmpty;
        public ObservableCollection<LogStorageViewModel> _logStorageList;
        /// <summary>
        /// Regex.IsMatch searches anywhere in the line, so any line containing "***" counts as a
        /// separator, even if it has other text.
        /// </summary>
        private const string patten = @"\*\*\*\**";
        public ICommand SearchCommand { get; set; }
        public ObservableCollection<string> LogContentList
        {
            get => _logContentList;
            set => SetProperty(ref _logContentList, value);
        }
        public ObservableCollection<LogStorageViewModel> SearchedList
        {
            get => _searchedList;
            set => SetProperty(ref _searchedList, value);
        }
        public string LogContent
        {
            get => _LogContent;
            set => SetProperty(ref _LogContent, value);
        }
        public string SearchText
        {
            get => _searchText;
            set => SetProperty(ref _searchText, value);
        }
        public bool IsSearchListEmpty
        {
            get => _isSearchListEmpty;
            set => SetProperty(ref _isSearchListEmpty, value);
        }
        public ObservableCollection<LogStorageViewModel> LogStorageList
        {
            get => _logStorageList;
            set => SetProperty(ref _logStorageList, value);
        }
        public LogContentViewModel(string path)
        {
            // Set to empty before any search so that Search can split it without a null check.
            SearchText = "";
            LogContentList = new ObservableCollection<string>();
            LogStorageList = new ObservableCollection<LogStorageViewModel>();
            SearchCommand = new RelayCommand(Search);
            ReadText(path);
            // The filtered list starts as a copy of every record, so an unsearched view shows them
            // all.
            SearchedList = new ObservableCollection<LogStorageViewModel>(LogStorageList);
        }
        /// <summary>
        /// Applies the terms one after another, each one filtering what the previous term left. For
        /// example, "error 12" keeps only records matching both "error" and "12". Matching is
        /// case-sensitive. Blank terms are dropped, so empty search text restores the full list.
        /// </summary>
        private void Search()
        {
            SearchedList.Clear();
            SearchedList = new ObservableCollection<LogStorageViewModel>(LogStorageList);
            string[] searchStr = SearchText.Split(' ');
            List<string> finishList = new List<string>();
            ObservableCollection<LogStorageViewModel> tempList = new ObservableCollection<LogStorageViewModel>(LogStorageList);
            foreach (var item in searchStr)
            {
                if (!string.IsNullOrWhiteSpace(item))
                {
                    finishList.Add(item);
                }
            }
            foreach (var item in finishList)
            {
                tempList = new ObservableCollection<LogStorageViewModel>(SearchedList);
                SearchedList.Clear();
                foreach (var tempListItem in tempList)
                {
                    bool isMatch;
                    try
                    {
                        isMatch = Regex.IsMatch(tempListItem.AllContent, item);
                    }
                    catch (ArgumentException)
                    {
                        // A term that is not a valid pattern, such as "(", throws
                        // ArgumentException from Regex.IsMatch. It is then matched as a plain
                        // substring instead.
                        isMatch = tempListItem.AllContent.Contains(item);
                    }
                    if (isMatch)
                    {
                        SearchedList.Add(tempListItem);
                    }
                }
            }
            // Assigning a new instance raises a property change for SearchedList as well as the
            // per-item collection changes.
            SearchedList = new ObservableCollection<LogStorageViewModel>(SearchedList);
            IsSearchListEmpty = SearchedList.Count == 0;
        }
        /// <summary>
        /// Opened with FileShare.ReadWrite so the file can be read while another process still has
        /// it open for writing. LogContent is used as the buffer for the current record, so when
        /// the method ends it holds any text after the last separator.
        /// </summary>
        private void ReadText(string path)
        {
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (StreamReader sr = new StreamReader(fs))
                {
                    LogContent = "";
                    string s;
                    LogStorageViewModel logStorage = new LogStorageViewModel();
                    int num = 0;
                    while ((s = sr.ReadLine()) != null)
                    {
                        num++;
                        // Splits at the first colon only, and a line without a colon gets an empty
                        // second part, so str[1] always exists. For example, "Time: 10:20:30"
                        // gives " 10:20:30", with the leading space kept.
                        string[] str = s.IndexOf(':') >= 0 ? s.Split(new[] { ':' }, 2) : new[] { s, string.Empty };
                        if (num == 1)
                        {
                            if (!Regex.IsMatch(s, patten))
                            {
                                logStorage.LogTime = str[1];
                            }
                        }
                        if (num == 2)
                        {
                            logStorage.LogType = str[1];
                        }
                        else if (num == 3)
                        {
                            logStorage.ComputerInfo = str[1];
                        }
                        else if (num == 4)
                        {
                            logStorage.ProcessInfo = str[1];
                        }
                        else if (num == 5)
                        {
                            logStorage.ThreadInfo = str[1];
                        }
                        else if (num == 6)
                        {
                            logStorage.MyProperty = str[1];
                        }
                        else if (num == 7)
                        {
                            logStorage.StackTrace = str[1];
                        }
                        else if (num == 8)
                        {
                            logStorage.CallSite = str[1];
                        }
                        // Header lines are appended to the record text too, so AllContent holds
                        // every non-separator line of the record.
                        if (!Regex.IsMatch(s, patten))
                        {
                            LogContent += s + "\n";
                        }
                        else
                        {
                            num = 0;
                            LogContentList.Insert(0, LogContent);
                            LogStorageList.Insert(0, logStorage);
                            // AllContent is set after the insert. The list holds the same object,
                            // so the list entry gets the text as well.
                            logStorage.AllContent = LogContent;
                            LogContent = "";
                            logStorage = new LogStorageViewModel();
                        }
                    }
                    // Drops the last entry, which is the record closed by the first separator in
                    // the file. For example, the lines "sep, A, sep, B, sep" build [B, A, empty]
                    // and end as [B, A]. Text after the final separator is never added.
                    if (LogContentList.Count > 0)
                        LogContentList.RemoveAt(LogContentList.Count - 1);
                    if (LogStorageList.Count > 0)
                        LogStorageList.RemoveAt(LogStorageList.Count - 1);
                }
            }
        }
    }
}
