/*
 * Code-behind for a range selection window: calls the base constructor with false, builds the XAML
 * content and uses the caller-supplied SelectRangeViewModel as its view model.
 */
using Framework;
using System.Windows.Controls;
using IXVOTRA.UI.ViewModels;
using System.Windows;
using IXVOTRA.Common;
using IXVOTRA.NngClient;

namespace IXVOTRA.UI
{
    /// <summary>
    /// SelectRangeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SelectRangeWindow : SettingWindow
    {
        public SelectRangeWindow(SelectRangeViewModel viewModel) : base(false)
        {
            InitializeComponent();
            this._ViewModel = viewModel;
        }
    }
}
