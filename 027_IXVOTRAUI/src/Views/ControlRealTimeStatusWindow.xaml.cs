/*
 * Real-time control status window that creates its own ControlRealTimeStatusViewModel and blocks
 * the window bounce WPF adds when touch scrolling reaches an edge.
 */
namespace IXVOTRA.UI.Views
{
    using Framework;
    using IXVOTRA.UI.ViewModels;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for ControlRealTimeStatusWindow.xaml
    /// </summary>
    public partial class ControlRealTimeStatusWindow : SettingWindow
    {
        #region Constructors

        public ControlRealTimeStatusWindow() :base(false)
        {
            InitializeComponent();
            // Assigned after InitializeComponent, so the controls exist before the view model is
            // attached.
            _ViewModel = new ControlRealTimeStatusViewModel();
        }

        #endregion


        #region Event processing

        private void ScrollViewer_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // With Handled set, a touch pan past the end of the ScrollViewer leaves the window in
            // place.
            e.Handled = true;
        }

        #endregion
    }
}
