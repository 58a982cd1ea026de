/*
 * Config detail window that shows a caller-supplied view model and suppresses window movement when
 * touch scrolling hits its boundary.
 */
namespace IXVOTRA.UI.Views
{
    using Framework;
    using IXVOTRA.UI.ViewModels;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for ConfigDetailWindow.xaml
    /// </summary>
    public partial class ConfigDetailWindow : SettingWindow
    {
        #region Constructors

        public ConfigDetailWindow(ConfigDetailViewModel viewModel) : base(false)
        {
            InitializeComponent();
            // Stored as given, so the caller controls how the view model is built and can keep a
            // reference to it.
            _ViewModel = viewModel;
        }

        #endregion

        #region Events processing

        private void ScrollViewer_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Handling this event keeps WPF's default boundary feedback, which moves the window
            // during a touch pan, from running.
            e.Handled = true;
        }

        #endregion

    }
}
