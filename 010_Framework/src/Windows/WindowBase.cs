using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Framework
{
    /// <summary>
    /// Base of the application's windows: the view model in _ViewModel is the DataContext, its close request
    /// closes the window (setting the dialog result when shown as a dialog), key presses go to its
    /// KeyDownAction.
    /// </summary>
    public class WindowBase : Window
    {
        private WindowViewModelMainBase _viewModel;

        /// <summary>Set by an upgrade window; while it is open the UI counts as upgrading.</summary>
        public bool _IsUpdateWindow;

        public bool IsShow { get; set; }

        public WindowViewModelMainBase _ViewModel
        {
            get => _viewModel;
            set
            {
                if (_viewModel != null) _viewModel.CloseRequested -= OnCloseRequested;
                _viewModel = value;
                if (_viewModel != null) _viewModel.CloseRequested += OnCloseRequested;
                DataContext = value;
            }
        }

        public WindowBase()
        {
            PreviewKeyDown += (s, e) => _viewModel?.KeyDownAction?.Invoke(e.Key);
            Loaded += (s, e) => { if (_IsUpdateWindow) Configuration.SystemConfig.Instance.IsUpgrading = true; };
        }

        /// <summary>The window the user works in; a window opened now belongs to it.</summary>
        internal static Window ActiveWindow => Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);

        public string CombineMultiLanguage(List<string> texts)
        {
            return string.Join(" ", texts);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            IsShow = false;
            if (_IsUpdateWindow) Configuration.SystemConfig.Instance.IsUpgrading = false;
            _viewModel?.OnClosed(e);
        }

        private void OnCloseRequested(bool? dialogResult)
        {
            Dispatcher.Invoke(() =>
            {
                if (dialogResult == null)
                {
                    Close();
                    return;
                }
                try
                {
                    // Only a window shown with ShowDialog takes a dialog result (setting it closes the window).
                    DialogResult = dialogResult;
                }
                catch (InvalidOperationException)
                {
                    Close();
                }
            });
        }
    }

    /// <summary>Base of the settings screens.</summary>
    public class SettingWindow : WindowBase
    {
        public SettingWindow(bool isShowInTaskbar)
        {
            ShowInTaskbar = isShowInTaskbar;
        }
    }

    /// <summary>Base of the full-screen tool windows (home, auto step).</summary>
    public class ToolWindow : WindowBase
    {
        public ToolWindow()
        {
            WindowState = WindowState.Maximized;
        }
    }

    /// <summary>Base of the circuit and authorization windows.</summary>
    public class RangeWindowBase : WindowBase
    {
    }
}
