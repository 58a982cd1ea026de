namespace IXVOTRA.UI.Views
{
    using Framework;
    using IXVOTRA.Common.Enum;
    using IXVOTRA.UI.ViewModels;

    /// <summary>
    /// Interaction logic for ConfigurationManagementWindow.xaml
    /// </summary>
    public partial class ConfigurationManagementWindow : SettingWindow
    {
        #region Constructors

        /// <summary>
        /// The role is passed straight to the view model, so what this window allows depends on
        /// that role; the window itself never checks it.
        /// </summary>
        public ConfigurationManagementWindow(PasswordRole role) : base(false)
        {
            // Instanciation des composants dans le desginer
            InitializeComponent();

            // Affectation du ViewModel
            _ViewModel = new ConfigurationManagementViewModel(role);
        }

        #endregion

    }
}
