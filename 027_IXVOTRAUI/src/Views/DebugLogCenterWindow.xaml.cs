/*
 * Debug log center window that builds its XAML controls and then attaches a new
 * DebugLogCenterViewModel through the inherited _ViewModel field.
 */
namespace IXVOTRA.UI.Views
{
    using Framework;
    using IXVOTRA.UI.ViewModels;

    /// <summary>
    /// Interaction logic for DebugLogCenterWindow.xaml
    /// </summary>
    public partial class DebugLogCenterWindow : SettingWindow
    {
        #region Constructors

        public DebugLogCenterWindow():base(false)
        {
            InitializeComponent();
            // Each window instance gets its own view model.
            _ViewModel = new DebugLogCenterViewModel();
        }

        #endregion
    }
}
