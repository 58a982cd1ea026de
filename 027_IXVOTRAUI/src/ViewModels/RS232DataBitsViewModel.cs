/*
 * Dialog model for choosing RS-232 data bits. It is seeded with the caller's current value, and
 * its command stores the picked string and closes with true. The caller parses DataBitsStr
 * afterwards.
 */
using IXVOTRA.UI.MasterStyle;

namespace IXVOTRA.UI.ViewModels
{
    public class RS232DataBitsViewModel : WindowViewModelBase
    {
        private string _DataBitsStr = "8";

        public string DataBitsStr
        {
            get { return _DataBitsStr; }
            set { SetProperty(ref _DataBitsStr, value, nameof(DataBitsStr)); }
        }

        public IRelayCommand SetDataBitsCommand { get; private set; }

        public RS232DataBitsViewModel(string dataBits)
        {
            this.SetDataBitsCommand = new RelayCommand<string>(SetDataBits);          
            this.DataBitsStr = dataBits;
        }

        public void SetDataBits(string dataBitsStr)
        {
            this.DataBitsStr = dataBitsStr;
            GoBack();
        }

        public override void GoBack()
        {
            // Back also closes with true, leaving DataBitsStr at its starting value for the caller
            // to read.
            RaiseCloseRequest(true);
        }
    }
}
