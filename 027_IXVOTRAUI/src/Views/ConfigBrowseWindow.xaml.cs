/*
 * Config browse window that shows a view model supplied by the caller and stops touch panning from
 * moving the window at the scroll edge.
 */
namespace IXVOTRA.UI.Views
{
    using Framework;
    using IXVOTRA.UI.ViewModels;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for ConfigBrowseWindow.xaml
    /// </summary>
    public partial class ConfigBrowseWindow : SettingWindow
    {
        #region Constructors

        public ConfigBrowseWindow(ConfigBrowseViewModel? viewModel) : base(false)
        {
            InitializeComponent();
            // The caller creates and keeps the view model; a null argument is stored as is.
            _ViewModel = viewModel;
        }

        #endregion

        #region Events processing

        private void ScrollViewer_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Marking the feedback handled stops WPF from shifting the whole window when a touch
            // pan reaches the scroll limit.
            e.Handled = true;
        }
        #endregion

    }
}
