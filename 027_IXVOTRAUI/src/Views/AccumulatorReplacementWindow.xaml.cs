/*
 * Accumulator replacement window whose constructor loads the XAML controls and then gives the base
 * class a new AccumulatorReplacementViewModel.
 */
namespace IXVOTRA.UI.Views
{
    using Framework;
    using IXVOTRA.UI.ViewModels;

    /// <summary>
    /// Interaction logic for AccumulatorReplacementWindow.xaml
    /// </summary>
    public partial class AccumulatorReplacementWindow : SettingWindow
    {
        #region Constructors

        public AccumulatorReplacementWindow() :base(false)
        {
            InitializeComponent();
            // Each window instance creates its own view model, so none is shared between openings.
            _ViewModel = new AccumulatorReplacementViewModel();
        }

        #endregion
    }
}
