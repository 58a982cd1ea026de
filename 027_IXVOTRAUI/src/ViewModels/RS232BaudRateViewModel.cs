/*
 * Dialog model for choosing an RS-232 baud rate. It starts from the caller's current rate and lets
 * the user pick a preset or type a custom value. It stores the choice in COMBaudRate and closes
 * with a true result, and the caller then reads COMBaudRate from the data context.
 */
using IXVOTRA.UI.MasterStyle;

namespace IXVOTRA.UI.ViewModels
{
    public class RS232BaudRateViewModel : WindowViewModelBase
    {
        private bool _CustomIsChecked;
        /// <summary>
        /// 是否用户自定义
        /// </summary>
        public bool CustomIsChecked
        {
            get { return _CustomIsChecked; }
            set { SetProperty(ref _CustomIsChecked, value, nameof(CustomIsChecked)); }
        }

        private int _COMBaudRate = 9600;

        public int COMBaudRate
        {
            get { return _COMBaudRate; }
            set
            {
                // The five listed rates count as presets and any other value counts as custom; for
                // example 19200 clears CustomIsChecked and 14400 sets it.
                switch (value)
                {
                    case 9600:
                    case 19200:
                    case 38400:
                    case 57600:
                    case 115200:
                        // The backing field is written directly, so this path raises no change
                        // notice for CustomIsChecked.
                        _CustomIsChecked = false;
                        break;
                    default:
                        _CustomIsChecked = true;
                        break;
                }
                SetProperty(ref _COMBaudRate, value, nameof(COMBaudRate));
            }
        }

        public IRelayCommand SetBaudRateCommand { get; private set; }

        public IRelayCommand SetCustomBaudRateCommand { get; private set; }

        public RS232BaudRateViewModel(string baudRate)
        {
            this.SetBaudRateCommand = new RelayCommand<string>(SetBaudRate);
            this.SetCustomBaudRateCommand = new RelayCommand(SetCustomBaudRate);
            // int.Parse needs a whole-number string from the caller, such as "9600".
            this.COMBaudRate = int.Parse(baudRate);
        }

        public void SetBaudRate(string baudRate)
        {
            this.COMBaudRate = Convert.ToInt32(baudRate);
            this.GoBack();
        }

        public void SetCustomBaudRate()
        {
            var languageResource = Configuration.LanguageHelper.LanguageResource;
            Framework.DigitalKeyboard dialog = new Framework.DigitalKeyboard(languageResource["LAN_BaudRate"], string.Empty, 0, false, false, false, false);
            if (dialog.ShowDialog().Value)
            {
                // The entry is parsed as a double and then cast, so a fractional entry is
                // truncated: "9600.7" becomes 9600.
                this.COMBaudRate = (int)double.Parse(dialog.ReturnValue);
                GoBack();
            }
        }

        public override void GoBack()
        {
            // Back also closes with true, so the caller reads COMBaudRate even when nothing new
            // was picked; it then still holds the starting rate.
            RaiseCloseRequest(true);
        }
    }
}
