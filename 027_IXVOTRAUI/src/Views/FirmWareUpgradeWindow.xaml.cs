/*
 * Firmware upgrade window whose constructor loads the XAML controls and then stores a new
 * FirmWareUpgradeViewModel in the base class field.
 */
namespace IXVOTRA.UI.Views
{
    using Framework;
    using IXVOTRA.Common;
    using IXVOTRA.UI.ViewModels;

    /// <summary>
    /// Interaction logic for FirmWareUpgradeWindow.xaml
    /// </summary>
    public partial class FirmWareUpgradeWindow : SettingWindow
    {
        #region Constructors

        public FirmWareUpgradeWindow() :base(false)
        {
            InitializeComponent();
            // Set after InitializeComponent, and created fresh for each window instance.
            _ViewModel = new FirmWareUpgradeViewModel();
        }

        #endregion

    }
}
