/*
 * Upgrade file selection window that builds its XAML controls and then attaches a new
 * SelectUpgradeFileViewModel through the inherited _ViewModel field.
 */
namespace IXVOTRA.UI.Views
{
    using Framework;
    using IXVOTRA.Common;
    using IXVOTRA.UI.ViewModels;
    using System.Windows;

    /// <summary>
    /// SelectUpgradeFileWindow.xaml
    /// </summary>
    public partial class SelectUpgradeFileWindow : SettingWindow
    {
        #region Constructors

        public SelectUpgradeFileWindow():base(false)
        {
            InitializeComponent();
            // The constructor takes no arguments, so the view model is built without any input
            // from the caller.
            _ViewModel = new SelectUpgradeFileViewModel();
        }

        #endregion

    }
}
