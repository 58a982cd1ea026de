/*
 * Accumulator maintenance window that builds its XAML controls and then attaches a new
 * AccumulatorMaintenanceViewModel through the inherited _ViewModel field.
 */
namespace IXVOTRA.UI.Views
{
    using Framework;
    using IXVOTRA.UI.ViewModels;

    /// <summary>
    /// Interaction logic for AccumulatorMaintenance.xaml
    /// </summary>
    public partial class AccumulatorMaintenanceWindow : SettingWindow
    {
        #region Constructors

        public AccumulatorMaintenanceWindow() :base(false)
        {
            InitializeComponent();
            // Assigned only after InitializeComponent has built the controls.
            _ViewModel = new AccumulatorMaintenanceViewModel();
        }

        #endregion
    }
}
