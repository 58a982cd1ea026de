namespace IXVOTRA.UI.Views
{
    using Framework;
    using IXVOTRA.UI.ViewModels;
    using System.Windows;

    /// <summary>
    /// DecompressionWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DecompressionWindow : SettingWindow
    {

        #region Constructors

        public DecompressionWindow(SelectUpgradeFileListItem selectFile) : base(false)
        {
            // Instanciation des composants dans le desginer
            InitializeComponent();

            // The flag is set after the layout loads and before the view model is attached, and
            // marks this window for the base class as an update window.
            _IsUpdateWindow = true ;

            // Affectation du ViewModel
            _ViewModel = new DecompressionViewModel(selectFile);
        }

        #endregion
    }
}
