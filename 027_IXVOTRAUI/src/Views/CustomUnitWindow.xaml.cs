/*
 * Parameterless window that just loads its markup, passes false to SettingWindow and assigns no
 * view model.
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
    public partial class CustomUnitWindow : SettingWindow
    {
        public CustomUnitWindow() : base(false)
        {
            InitializeComponent();
        }
    }
}
