namespace IXVOTRA.UI.Views
{
    using Framework;
    using IXVOTRA.UI.ViewModels;

    /// <summary>
    /// Interaction logic for MaintenancePressureRelief.xaml
    /// </summary>
    public partial class MaintenancePressureReliefWindow : SettingWindow
    {
        #region Constructors

        /// <summary>
        /// The window is only a host: the layout loads first, then a new
        /// MaintenancePressureReliefViewModel is attached for each instance.
        /// </summary>
        public MaintenancePressureReliefWindow() :base(false)
        {
            // Instanciation des composants dans le desginer
            InitializeComponent();

            // Affectation du ViewModel
            _ViewModel = new MaintenancePressureReliefViewModel();
        }

        #endregion

    }
}
