/*
 * Shows and edits the instrument's GPIB address. The constructor reads the current address once
 * from the communication API. The edit command opens a numeric keypad seeded with that address and
 * sends the entered number to the backend. On success it reads the address again, so the screen
 * shows what the backend holds rather than what was typed.
 */
using MaterialDesignThemesBase;

namespace IXVOTRA.UI.ViewModels
{
    public class IEEE488ViewModel : Framework.WindowViewModelMainBase
    {
        #region Ctor
        public IEEE488ViewModel() : base()
        {
            EditAddressCommand = new RelayCommand(EditAddress);
            GetCurrentAddress();
        }

        #endregion

        #region Property

        public string Address
        {
            get { return _Address; }
            set { SetProperty(ref _Address, value, nameof(Address)); }
        }

        #endregion

        #region Command

        public IRelayCommand EditAddressCommand { get; private set; }

        #endregion
        #region PrivateMember

        private string _Address = string.Empty;

        #endregion

        #region PrivateMethod

        private void GetCurrentAddress()
        {
            NngComm.BusinessModel.NngGPIBInfo info = IXVOTRA.NngClient.API.CommunicationAPI.GetGPIBInfo();
            // A null reply leaves Address unchanged, so after construction it can remain the empty
            // string.
            if (info != null) Address =info.Address.ToString();
        }

        private void EditAddress()
        {
            var languageResource = Configuration.LanguageHelper.LanguageResource;
            // The keypad's entry is bounded by a range built from 1 and 30.
            ValueRangeType range = new ValueRangeType(1, 30, string.Empty);
            Framework.DigitalKeyboard dialog = new Framework.DigitalKeyboard("IEEE488", range, Address);
            if (dialog.ShowDialog().Value)
            {
                // The keypad text is parsed with int.Parse, so it must hold a whole number such as
                // "12".
                bool isSucceed = IXVOTRA.NngClient.API.CommunicationAPI.SetGPIBInfo(int.Parse(dialog.ReturnValue));
                if (!isSucceed)
                {
                    // On failure the shown address stays as it was, because nothing was re-read.
                    Framework.InformationDialog messageDialog = new Framework.InformationDialog(languageResource["LAN_Tip"],
                        CombineMultiLanguage(new List<string> { languageResource["LAN_Setting"], languageResource["LAN_Failed"] }));
                    messageDialog.ShowDialog();
                }
                else
                {
                    // The displayed value comes from a fresh backend read, not from the dialog's
                    // ReturnValue.
                    GetCurrentAddress();
                }
            }
        }

        #endregion
    }
}
