/*
 * Accumulator inflation hint window that builds its XAML controls and then attaches a new
 * AccumulatorInflationHintViewModel through the inherited _ViewModel field.
 */
namespace IXVOTRA.UI.Views
{
    using Framework;
    using IXVOTRA.UI.ViewModels;

    /// <summary>
    /// Interaction logic for AccumulatorInflationHintWindow.xaml
    /// </summary>
    public partial class AccumulatorInflationHintWindow : SettingWindow
    {
        #region Constructors
        public AccumulatorInflationHintWindow() :base(false)
        {
            InitializeComponent();
            // Assigned after InitializeComponent, so the controls are built first.
            _ViewModel = new AccumulatorInflationHintViewModel();
        }

        #endregion
    }
}
