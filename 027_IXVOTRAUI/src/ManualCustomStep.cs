/*
 * Holds display text for a manual custom step. The next and previous point labels start empty, and
 * the index and count start as "---" until set. Each setter raises a change notification through
 * SetProperty only when the value changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace IXVOTRA.UI
{
    public class ManualCustomStep : ObservableObject
    {
        private string _NextPointText = string.Empty;
        public string NextPointText { get => _NextPointText; set => SetProperty(ref _NextPointText, value); }

        private string _PreviousPointText = string.Empty;
        public string PreviousPointText { get => _PreviousPointText; set => SetProperty(ref _PreviousPointText, value); }

        private string _IndexText = "---";
        public string IndexText { get => _IndexText; set => SetProperty(ref _IndexText, value); }

        private string _CountText = "---";
        public string CountText { get => _CountText; set => SetProperty(ref _CountText, value); }
    }
}
