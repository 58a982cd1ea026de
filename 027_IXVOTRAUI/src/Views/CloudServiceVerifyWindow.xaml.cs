/*
 * Loads its markup, then sets the window Title from the title argument and keeps mac and seconds
 * in the read-only Mac and Seconds properties; it creates no view model.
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
    public partial class CloudServiceVerifyWindow : SettingWindow
    {
        public CloudServiceVerifyWindow(string title, string mac, int seconds) : base(false)
        {
            InitializeComponent();
            Title = title;
            Mac = mac;
            Seconds = seconds;
        }

        public string Mac { get; }
        public int Seconds { get; }
    }
}
