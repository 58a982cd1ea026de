/*
 * Shows the serial-port settings and applies each change at once. The constructor loads baud rate,
 * data bits, stop bits and parity from the communication API. Stop bits and parity are held twice,
 * as enum names for the backend and as display text. Each Set command opens a sub-dialog seeded
 * with the current value, copies the result in and calls SaveData to send all four settings. If
 * that send fails, the previous value is restored. Back and Home send the settings again before
 * leaving, and Save closes only on success.
 */
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.UI.MasterStyle;
using System.IO.Ports;
using IXVOTRA.UI.Views;
using IXVOTRA.NngClient.API;
using Configuration;
using Obdalio.Log;

namespace IXVOTRA.UI.ViewModels
{
    public class RS232ViewModel : WindowViewModelBase
    {
        private int _BaudRate = 9600;

        public int BaudRate
        {
            get { return _BaudRate; }

            set { SetProperty(ref _BaudRate, value, nameof(BaudRate)); }
        }

        private int _DataBits = 8;

        public int DataBits
        {
            get { return _DataBits; }
            set { SetProperty(ref _DataBits, value, nameof(DataBits)); }
        }

        /// <summary>
        /// Holds a StopBits enum name such as "One"; SaveData parses it back into the enum.
        /// </summary>
        private string _COMStopBits = StopBits.One.ToString();

        /// <summary>
        /// StopBits，用于后台
        /// </summary>
        public string COMStopBits
        {
            get { return _COMStopBits; }
            set { SetProperty(ref _COMStopBits, value, nameof(COMStopBits)); }
        }

        /// <summary>
        /// Display form, for example "1.5" for OnePointFive; the constructor and SetStopBits keep
        /// it in step with COMStopBits.
        /// </summary>
        private string _COMStopBitsText = "1";

        /// <summary>
        /// StopBits, 用于前台
        /// </summary>
        public string COMStopBitsText
        {
            get { return _COMStopBitsText; }
            set { SetProperty(ref _COMStopBitsText, value, nameof(COMStopBitsText)); }
        }

        private string _COMParity = Parity.None.ToString();

        /// <summary>
        /// Parity, 用于后台
        /// </summary>
        public string COMParity
        {
            get { return _COMParity; }
            set { SetProperty(ref _COMParity, value, nameof(COMParity)); }
        }

        /// <summary>
        /// Starts empty and gets a translated label only when the loaded parity is None, Odd or
        /// Even.
        /// </summary>
        private string _COMParityText = string.Empty;

        /// <summary>
        /// Parity，用于前台
        /// </summary>
        public string COMParityText
        {
            get { return _COMParityText; }
            set { SetProperty(ref _COMParityText, value, nameof(COMParityText)); }
        }

        public IRelayCommand BaudRateCommand { get; private set; }

        public IRelayCommand DataBitsCommand { get; private set; }

        public IRelayCommand StopBitsCommand { get; private set; }

        public IRelayCommand ParityCommand { get; private set; }

        #region Ctor

        public RS232ViewModel() : base()
        {
            this.BaudRateCommand = new RelayCommand(SetBaudRate);
            this.DataBitsCommand = new RelayCommand(SetDataBits);
            this.StopBitsCommand = new RelayCommand(SetStopBits);
            this.ParityCommand = new RelayCommand(SetParity);

            NngRS232? rs232config = CommunicationAPI.GetRS232();
            // After a failed read the defaults remain: 9600 baud, 8 data bits, one stop bit and no
            // parity, with the parity label left empty.
            if (rs232config == null)
            {
                LogHelper.Warn("CommunicationAPI.GetRS232 Error");
            }
            else
            {
                this.BaudRate = rs232config.BaudRate;
                this.DataBits = rs232config.DataBits;
                this.COMStopBits = rs232config.COMStopBits.ToString();
                this.COMParity = rs232config.COMParity.ToString();
                this.COMStopBitsText = GetStopBitsText(rs232config.COMStopBits);
                this.COMParityText = GetParityText(rs232config.COMParity);
            }
        }

        /// <summary>
        /// StopBits.None and any undefined value map to an empty string.
        /// </summary>
        private string GetStopBitsText(StopBits stopBits)
        {
            string stopBitsStr = string.Empty;
            switch (stopBits)
            {
                case StopBits.None:
                    break;
                case StopBits.One:
                    stopBitsStr = "1";
                    break;
                case StopBits.Two:
                    stopBitsStr = "2";
                    break;
                case StopBits.OnePointFive:
                    stopBitsStr = "1.5";
                    break;
                default:
                    break;
            }
            return stopBitsStr;
        }

        /// <summary>
        /// Mark, Space and any other value give an empty label.
        /// </summary>
        private string GetParityText(Parity parity)
        {
            string parityStr = string.Empty;
            var languageResource = LanguageHelper.LanguageResource;
            switch (parity)
            {
                case Parity.None:
                    parityStr = languageResource["LAN_ParityNone"];
                    break;
                case Parity.Odd:
                    parityStr = languageResource["LAN_ParityOdd"];
                    break;
                case Parity.Even:
                    parityStr = languageResource["LAN_ParityEven"];
                    break;
                default:
                    break;
            }
            return parityStr;
        }

        #endregion

        #region PrivateMethod

        public void SetBaudRate()
        {
            RS232BaudRateWindow dialog = new RS232BaudRateWindow(BaudRate.ToString());
            if (dialog.ShowDialog().Value)
            {
                // The old rate is kept so that a failed send can restore the shown value.
                var oldBaudRate = BaudRate;
                var dialogDataContext = dialog.DataContext as RS232BaudRateViewModel;
                BaudRate = dialogDataContext.COMBaudRate;
                // SaveData sends all four settings, not only the baud rate.
                bool isSaveSucceed = SaveData();
                if (!isSaveSucceed) this.BaudRate = oldBaudRate;
            }
        }

        public void SetDataBits()
        {
            RS232DataBitsWindow dialog = new RS232DataBitsWindow(DataBits.ToString());
            if (dialog.ShowDialog().Value)
            {
                int dataBits;
                // A value that does not parse as an int is ignored, and nothing is sent.
                bool flag = int.TryParse((dialog.DataContext as RS232DataBitsViewModel).DataBitsStr, out dataBits);
                if (flag)
                {
                    var oldDataBits = DataBits;
                    DataBits = dataBits;
                    bool isSaveSucceed = SaveData();
                    if (!isSaveSucceed) this.DataBits = oldDataBits;
                }
            }
        }

        public void SetStopBits()
        {
            // The dialog receives the enum name, such as "Two", not the display text.
            RS232StopBitsWindow dialog = new RS232StopBitsWindow(COMStopBits);
            if (dialog.ShowDialog().Value)
            {
                var oldCOMStopBits = COMStopBits;
                var dialogDataContext = dialog.DataContext as RS232StopBitsViewModel;
                COMStopBits = dialogDataContext.StopbitsStr;
                bool isSaveSucceed = SaveData();
                if (!isSaveSucceed) COMStopBits = oldCOMStopBits;
                // This runs after a possible rollback, so the text follows the value actually in
                // effect; "None" or an unknown name leaves the text unchanged.
                switch (COMStopBits)
                {
                    case nameof(StopBits.One):
                        COMStopBitsText = "1";
                        break;
                    case nameof(StopBits.Two):
                        COMStopBitsText = "2";
                        break;
                    case nameof(StopBits.OnePointFive):
                        COMStopBitsText = "1.5";
                        break;
                    default:
                        break;
                }
            }
        }

        public void SetParity()
        {
            RS232ParityWindow dialog = new RS232ParityWindow(COMParity);
            if (dialog.ShowDialog().Value)
            {
                var oldCOMParity = COMParity;
                var dialogDataContext = dialog.DataContext as RS232ParityViewModel;
                COMParity = dialogDataContext.ParityStr;
                bool isSaveSucceed = SaveData();
                if (!isSaveSucceed) COMParity = oldCOMParity;
                var languageResource = LanguageHelper.LanguageResource;
                // As with stop bits, the label follows the value after any rollback; other names
                // such as "Mark" keep the previous label.
                switch (COMParity)
                {
                    case nameof(Parity.None):
                        COMParityText = languageResource["LAN_ParityNone"];
                        break;
                    case nameof(Parity.Odd):
                        COMParityText = languageResource["LAN_ParityOdd"];
                        break;
                    case nameof(Parity.Even):
                        COMParityText = languageResource["LAN_ParityEven"];
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Builds a full settings record from the current properties and sends it. A stop-bits or
        /// parity string is used only if it parses and names a defined member. Numeric strings
        /// parse too, so "1" is taken as StopBits.One, while "7" parses but is rejected by
        /// IsDefined. A rejected field keeps whatever the new NngRS232 holds. On failure a
        /// save-failed message is shown before returning false.
        /// </summary>
        private bool SaveData()
        {
            NngRS232 paras = new NngRS232();
            paras.BaudRate = BaudRate;
            paras.DataBits = DataBits;

            if (Enum.TryParse<StopBits>(COMStopBits, out StopBits stopBits) && Enum.IsDefined(stopBits))
            {
                paras.COMStopBits = stopBits;
            }

            if (Enum.TryParse<Parity>(COMParity, out Parity parity) && Enum.IsDefined(parity))
            {
                paras.COMParity = parity;
            }
            var isSucceed = CommunicationAPI.SetRS232(paras);

            if (!isSucceed)
            {
                var languageResource = Configuration.LanguageHelper.LanguageResource;
                Framework.InformationDialog messageDialog = new Framework.InformationDialog(languageResource["LAN_Tip"],
                        CombineMultiLanguage(new List<string> { languageResource["LAN_Save"], languageResource["LAN_Failed"] }));
                messageDialog.ShowDialog();
            }
            return isSucceed;
        }

        /// <summary>
        /// Sends the same record as SaveData but closes the window only on success; on failure the
        /// message is shown and the window stays open.
        /// </summary>
        public override void Save()
        {
            NngRS232 paras = new NngRS232();
            paras.BaudRate = BaudRate;
            paras.DataBits = DataBits;

            if (Enum.TryParse<StopBits>(COMStopBits, out StopBits stopBits) && Enum.IsDefined(stopBits))
            {
                paras.COMStopBits = stopBits;
            }

            if (Enum.TryParse<Parity>(COMParity, out Parity parity) && Enum.IsDefined(parity))
            {
                paras.COMParity = parity;
            }
            var isSucceed = CommunicationAPI.SetRS232(paras);
            if (!isSucceed)
            {
                var languageResource = Configuration.LanguageHelper.LanguageResource;
                Framework.InformationDialog messageDialog = new Framework.InformationDialog(languageResource["LAN_Tip"],
                        CombineMultiLanguage(new List<string> { languageResource["LAN_Save"], languageResource["LAN_Failed"] }));
                messageDialog.ShowDialog();
            }
            else
            {
                RaiseCloseRequest(true);
            }
        }

        public override void GoBack()
        {
            // The window closes whatever the send result is; a failed send still shows its message
            // first.
            SaveData();
            RaiseCloseRequest(true);
        }

        public override void GoHomepage()
        {
            // The settings are sent before going home as well, with the same message on failure.
            SaveData();
            base.GoHomepage();
        }

        #endregion
    }
}
