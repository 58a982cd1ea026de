namespace IXVOTRA.UI.Views
{
    using Framework;
    using IXVOTRA.Common.Enum;
    using IXVOTRA.UI.ViewModels;

    /// <summary>
    /// Interaction logic for MaintenancePressureReliefRemote.xaml
    /// </summary>
    public partial class MaintenancePressureReliefRemoteWindow : SettingWindow
    {
        #region Constructors

        /// <summary>
        /// Both the process item and the calibration role go unchanged to the view model, which
        /// owns all behaviour; the window only hosts the layout.
        /// </summary>
        public MaintenancePressureReliefRemoteWindow(ProcessItem processItem, NngCalibrationRole role) :base(false)
        {
            // Instanciation des composants dans le desginer
            InitializeComponent();

            // Affectation du ViewModel
            _ViewModel = new MaintenancePressureReliefRemoteViewModel(processItem, role);
        }
        #endregion

    }
}
