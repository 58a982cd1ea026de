/*
 * Shows the serial number, version and range text of the gas source module's two sources. The
 * constructor reads one module snapshot and copies a source's three values only when that source
 * is reported online, so an offline source keeps empty strings. Nothing in this class reads the
 * module again afterwards.
 */
using CommunityToolkit.Mvvm.Input;
using Framework;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngClient.API.Module;

namespace IXVOTRA.UI.ViewModels.Dialog
{
    public class GasSourceModuleInfoDialogViewModel : WindowViewModelMainBase
    {
        /// <summary>
        /// Every display field starts as an empty string, which is what the view shows for a source
        /// that is not online.
        /// </summary>
        private string _S1SN = string.Empty;

        public string S1SN
        {
            get { return _S1SN; }
            set { this.SetProperty(ref _S1SN, value); }
        }

        private string _S1Version = string.Empty;

        public string S1Version
        {
            get { return _S1Version; }
            set { this.SetProperty(ref _S1Version, value); }
        }

        private string _S1Range = string.Empty;

        public string S1Range
        {
            get { return _S1Range; }
            set { this.SetProperty(ref _S1Range, value); }
        }

        private string _S2SN = string.Empty;

        public string S2SN
        {
            get { return _S2SN; }
            set { this.SetProperty(ref _S2SN, value); }
        }

        private string _S2Version = string.Empty;

        public string S2Version
        {
            get { return _S2Version; }
            set { this.SetProperty(ref _S2Version, value); }
        }

        private string _S2Range = string.Empty;

        public string S2Range
        {
            get { return _S2Range; }
            set { this.SetProperty(ref _S2Range, value); }
        }

        public GasSourceModuleInfoDialogViewModel()
        {
            // Fetched once; later changes to the module are not reflected while this view model
            // lives.
            var gasSource = ModuleAPI.GetGasSourceModule();
            if (gasSource.S1Online)
            {
                this.S1SN = gasSource.S1SN;
                this.S1Version = gasSource.S1Version;
                this.S1Range = gasSource.S1RangeText;
            }

            // Checked independently of S1, so either source can be shown without the other.
            if (gasSource.S2Online)
            {
                this.S2SN = gasSource.S2SN;
                this.S2Version = gasSource.S2Version;
                this.S2Range = gasSource.S2RangeText;
            }
        }
    }
}
