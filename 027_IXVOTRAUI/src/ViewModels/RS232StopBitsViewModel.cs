/*
 * Dialog model for choosing RS-232 stop bits as an enum name such as "One". It is seeded with the
 * caller's value, and its command stores the choice and closes with true. The caller reads
 * StopbitsStr from the data context.
 */
using IXVOTRA.UI.MasterStyle;

namespace IXVOTRA.UI.ViewModels
{
    public class RS232StopBitsViewModel : WindowViewModelBase
    {
        private string _StopbitsStr = "One";

        public string StopbitsStr
        {
            get { return _StopbitsStr; }
            set { SetProperty(ref _StopbitsStr, value, nameof(StopbitsStr)); }
        }

        public IRelayCommand SetStopBitsCommand { get; private set; }

        public RS232StopBitsViewModel(string stopBits)
        {
            this.SetStopBitsCommand = new RelayCommand<string>(SetStopBits);
            this.StopbitsStr = stopBits;
        }

        public void SetStopBits(string stopbitsStr)
        {
            this.StopbitsStr = stopbitsStr;
            GoBack();
        }

        public override void GoBack()
        {
            // Back also closes with true, so the caller reads the unchanged starting value.
            RaiseCloseRequest(true);
        }
    }
}
