/*
 * Builds the icon preview list by loading two XAML resource dictionaries, a light and a dark icon
 * set, and merging their entries by key. Each key gets one row, and that row holds the value from
 * each dictionary in the order the paths are passed. Loading starts from the constructor on a
 * background task. The dictionary work is handed back to the UI dispatcher, so the bound
 * collection and the loaded resources are built on the UI thread. IsLoading is true from the start
 * of loading until the merge has returned.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Configuration;
using IXVOTRA.UI.MasterStyle;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace IXVOTRA.UI.ViewModels
{
    public class IconPreviewViewModel : WindowViewModelBase
    {
        private ObservableCollection<ResourceDisplayViewModel> _DrawingImageVMs = new ObservableCollection<ResourceDisplayViewModel>();
        private bool _IsLoading = false;
        public ObservableCollection<ResourceDisplayViewModel> DrawingImageVMs
        {
            get => _DrawingImageVMs;
            set => SetProperty(ref _DrawingImageVMs, value);
        }
        public bool IsLoading
        {
            get => _IsLoading;
            set => SetProperty(ref _IsLoading, value);
        }
        public IconPreviewViewModel()
        {
            InitializeDrawingImageVMs();
        }
        private void InitializeDrawingImageVMs()
        {
            // Set before the task starts, so the view shows the loading state even if the task is
            // scheduled late.
            IsLoading = true;
            Task.Run(() =>
            {
                string light = @"pack://application:,,,/IconPacks;component/Themes/SVGIcons.Light.xaml";
                string dark = @"pack://application:,,,/IconPacks;component/Themes/SVGIcons.Dark.xaml";
                // Dispatcher.Invoke is synchronous, so the merge has finished before the next step
                // runs.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    CreateResourceDisplayViewModel(light, dark);
                });
                // Runs on the background thread, only after the whole merge has completed on the
                // UI thread.
                IsLoading = false;
            });
        }

        /// <summary>
        /// Merges by key across all given dictionaries, and the index i ties each value to its
        /// source. For example, with (light, dark), a key found in both gets SourceList
        /// [lightValue, darkValue], and a key found only in dark gets [null, darkValue]. Each row
        /// is found with a linear search of the rows built so far.
        /// </summary>
        private void CreateResourceDisplayViewModel(params string[] sourcePaths)
        {
            for (int i = 0; i < sourcePaths.Length; ++i)
            {
                ResourceDictionary dictionary = new ResourceDictionary();
                dictionary.Source = new Uri(sourcePaths[i]);
                foreach (var item in dictionary)
                {
                    // Entries that are not DictionaryEntry values are skipped.
                    if (item is not System.Collections.DictionaryEntry kv)
                        continue;
                    // Keys are compared as strings, so two keys of different types with the same
                    // ToString text share one row.
                    var vm = _DrawingImageVMs.FirstOrDefault(t => t.Key == kv.Key.ToString());
                    if (vm == null)
                    {
                        vm = new ResourceDisplayViewModel()
                        {
                            Key = kv.Key.ToString(),
                            SourceList = new object[sourcePaths.Length]
                        };
                        _DrawingImageVMs.Add(vm);
                    }
                    vm.SourceList[i] = kv.Value;
                }
            }
        }

        /// <summary>
        /// One preview row per resource key. The positions in SourceList follow the order of the
        /// source paths passed to CreateResourceDisplayViewModel.
        /// </summary>
        public class ResourceDisplayViewModel : ObservableObject
        {
            private string _Key = String.Empty;
            private object[]? _SourceList;
            public string Key
            {
                get => _Key;
                set => SetProperty(ref _Key, value);
            }
            public object[]? SourceList
            {
                get => _SourceList;
                set => SetProperty(ref _SourceList, value);
            }
        }
    }
}
