/*
 * Code-behind for the product authorization dialog: after building the XAML content it wraps the
 * given NngAuthorizationInfo in a new ProductAuthorizationViewModel.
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
    /// ProductAuthorizationWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ProductAuthorizationWindow : RangeWindowBase
    {
        public ProductAuthorizationWindow(IXVOTRA.NngComm.BusinessModel.SysData.NngAuthorizationInfo am)
        {
            InitializeComponent();
            this._ViewModel = new ProductAuthorizationViewModel(am);
        }
    }
}
