/*
 * Accumulator inflation pressure-relief window whose constructor loads the XAML controls and then
 * gives the base class a new AccumulatorInflationPressureReliefViewModel.
 */
namespace IXVOTRA.UI.Views
{
    using Framework;
    using IXVOTRA.UI.ViewModels;

    /// <summary>
    /// Interaction logic for AccumulatorInflationPressureReliefWindow.xaml
    /// </summary>
    public partial class AccumulatorInflationPressureReliefWindow : SettingWindow
    {
        #region Constructors

        public AccumulatorInflationPressureReliefWindow() :base(false)
        {
            InitializeComponent();
            // A fresh view model is created for every window instance, so two open windows never
            // share one through this constructor.
            _ViewModel = new AccumulatorInflationPressureReliefViewModel();
        }

        #endregion
    }
}
