/*
 * Each RemindWarningInfo row pairs an SN, icon and calibration date with a list of range strings,
 * and the caller fills RemindWarningInfos. The click handler does nothing beyond invoking
 * RemindButtonClickedAction, so closing the dialog or any follow-up is left to that action; with
 * no action set, a click has no effect.
 */
using System.Collections.ObjectModel;
using Framework;

namespace IXVOTRA.UI.Views
{
    /// <summary>Lists the modules whose calibration is due; the button runs RemindButtonClickedAction.</summary>
    public partial class CalibrationRemindWarningDialog : SettingWindow
    {
        public class RemindWarningInfo
        {
            public string Icon { get; set; }
            public string SN { get; set; }
            public List<string> RangeList { get; set; }
            public string CalibrationDate { get; set; }
        }

        public ObservableCollection<RemindWarningInfo> RemindWarningInfos { get; } = new ObservableCollection<RemindWarningInfo>();
        public Action RemindButtonClickedAction { get; set; }

        public CalibrationRemindWarningDialog() : base(false)
        {
            InitializeComponent();
        }

        private void RemindButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            RemindButtonClickedAction?.Invoke();
        }
    }
}
