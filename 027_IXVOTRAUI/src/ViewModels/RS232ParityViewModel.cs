/*
 * Dialog model for choosing RS-232 parity as an enum name such as "None". It is seeded with the
 * caller's value, and its command stores the choice and closes with true. The caller reads
 * ParityStr from the data context.
 */
using IXVOTRA.UI.MasterStyle;

namespace IXVOTRA.UI.ViewModels
{
    public class RS232ParityViewModel : WindowViewModelBase
    {
        private string _ParityStr = "None";

        public string ParityStr
        {
            get { return _ParityStr; }
            set { SetProperty(ref _ParityStr, value, nameof(ParityStr)); }
        }

        public IRelayCommand SetParityCommand { get; private set; }

        public RS232ParityViewModel(string parity)
        {
            this.SetParityCommand = new RelayCommand<string>(SetParity);
            this.ParityStr = parity;
        }

        public void SetParity(string paritysStr)
        {
            this.ParityStr = paritysStr;
            GoBack();
        }

        public override void GoBack()
        {
            // Back also closes with true, so the caller reads the unchanged starting value.
            RaiseCloseRequest(true);
        }
    }
}
