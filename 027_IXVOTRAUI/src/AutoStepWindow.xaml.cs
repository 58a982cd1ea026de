/*
 * Code-behind for a tool window: it builds the XAML-defined content, then assigns a new
 * AutoStepViewModel as the window's view model.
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
    /// AutoStepWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AutoStepWindow : ToolWindow
    {
        public AutoStepWindow()
        {
            InitializeComponent();
            this._ViewModel = new AutoStepViewModel();
        }
    }
}
