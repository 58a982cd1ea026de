/*
 * Liquid circuit exhaust window that creates its own LiquidCircuitExhaustViewModel and keeps touch
 * scrolling in its ScrollViewer from bouncing the window at the edges.
 */
namespace IXVOTRA.UI.Views
{
    using Framework;
    using IXVOTRA.UI.ViewModels;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for LiquidCircuitExhaustWindow.xaml
    /// </summary>
    public partial class LiquidCircuitExhaustWindow : SettingWindow
    {
        #region Constructors

        public LiquidCircuitExhaustWindow() :base(false)
        {
            InitializeComponent();
            // Assigned after InitializeComponent has built the controls declared in the XAML.
            _ViewModel = new LiquidCircuitExhaustViewModel();
        }

        #endregion

        #region Event processing

        private void ScrollViewer_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Handling the boundary feedback stops WPF from moving the window when a touch pan
            // reaches the scroll limit.
            e.Handled = true;
        }

        #endregion
    }
}
