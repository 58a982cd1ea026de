using System;
using System.Collections.Generic;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Framework
{
    /// <summary>
    /// Base of the window view models. The window holding one as _ViewModel closes when it raises a close
    /// request (with that dialog result), hands it its key presses and calls OnClosed when it has closed.
    /// </summary>
    public class WindowViewModelMainBase : ObservableObject
    {
        public event Action<bool?> CloseRequested;

        public Action<Key> KeyDownAction { get; set; }
        public Action RefreshThemeAction { get; set; }

        public IRelayCommand WindowCloseCommand { get; }

        public WindowViewModelMainBase()
        {
            WindowCloseCommand = new RelayCommand(WindowClose);
        }

        public void RaiseCloseRequest(bool? dialogResult)
        {
            CloseRequested?.Invoke(dialogResult);
        }

        /// <summary>Joins language texts into one message, e.g. "Setting" + "Failed".</summary>
        public string CombineMultiLanguage(List<string> texts)
        {
            return string.Join(" ", texts);
        }

        public virtual void GoBack()
        {
            RaiseCloseRequest(false);
        }

        /// <summary>
        /// Closes this window and tells the service the home screen is shown; the service publishes it and
        /// SystemStatusManager closes every other window but the home window.
        /// </summary>
        public virtual void GoHomepage()
        {
            RaiseCloseRequest(false);
            IXVOTRA.NngClient.API.SystemAPI.SetHomeScreenState(true, true);
        }

        public virtual void WindowClose()
        {
            RaiseCloseRequest(false);
        }

        public virtual void OnClosed(EventArgs e)
        {
        }
    }
}
