/*
 * Loads its XAML, then passes the data bits text the caller gives to a new RS232DataBitsViewModel,
 * stored in the inherited _ViewModel field.
 */
using System.Collections.ObjectModel;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.UI.ViewModels;
using IXVOTRA.UI.ViewModels.Dialog;
using IXVOTRA.UI.ViewModels.Settings.Communication;
using Obdalio.Core;

namespace IXVOTRA.UI.Views
{
    public partial class RS232DataBitsWindow : SettingWindow
    {
        public RS232DataBitsWindow(string dataBits) : base(false)
        {
            InitializeComponent();
            _ViewModel = new RS232DataBitsViewModel(dataBits);
        }
    }
}
