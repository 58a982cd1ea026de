/*
 * Code-behind for a diagnostic window: the constructor loads the XAML-defined layout, and a button
 * click handler closes the window.
 */
using System.Windows;
using System.Windows.Controls;

namespace IXVOTRA.UI.Views.Settings.SystemService.Maintenance.DiagnoseTest
{
    /// <summary>
    /// Interaction logic for ScrollViewerTestWindow.xaml
    /// </summary>
    public partial class ScrollViewerTestWindow : Window
    {
        public ScrollViewerTestWindow()
        {
            // Builds the controls declared in XAML; any named element is null until this runs.
            InitializeComponent();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
