/*
 * Manual assembly test window that builds its XAML controls and then attaches a new
 * AssemblyManualTestViewModel through the inherited _ViewModel field.
 */
namespace IXVOTRA.UI.Views
{
    using Framework;
    using IXVOTRA.UI.ViewModels;

    /// <summary>
    /// Interaction logic for AssemblyManualTestWindow.xaml
    /// </summary>
    public partial class AssemblyManualTestWindow : SettingWindow
    {
        #region Constructors

        public AssemblyManualTestWindow() :base(false)
        {
            InitializeComponent();
            // Set after InitializeComponent, so the controls exist first.
            _ViewModel = new AssemblyManualTestViewModel();
        }

        #endregion
    }
}
