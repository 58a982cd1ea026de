/*
 * Offers three actions for one electrical module: cancel zero, open the multipoint calibration
 * history, and restore or clear calibration data. Each changing action asks for confirmation,
 * calls ElectricalAPI with the module id and its category or channel type, and reports success or
 * failure in a dialog. The role fixed at construction picks the wording of the restore action and
 * is passed to the API and the history window.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel.Electrical;
using IXVOTRA.UI.Views;
using System.Collections.Generic;
using System.Windows;

namespace IXVOTRA.UI.ViewModels
{
    public class ElectricalCalibrationCommandViewModel : WindowViewModelMainBase
    {
        private NngCalibrationRole _Role;
        private ElectricalModuleInfo _ModuleInfo;
        private string _Title = string.Empty;

        public string Title
        {
            get { return _Title; }
            set { SetProperty(ref _Title, value); }
        }

        private string _RestoreCommandName;
        public string RestoreCommandName
        {
            get => _RestoreCommandName; 
            set { SetProperty(ref _RestoreCommandName, value); }
        }
        public IRelayCommand CancelZeroCommand { get; set; }
        public IRelayCommand MultiPointCalCommand { get; set; }
        public IRelayCommand RecoverFactoryCommand { get; set; }

        public ElectricalCalibrationCommandViewModel(NngCalibrationRole role, ElectricalModuleInfo info)
        {
            CancelZeroCommand = new RelayCommand(CancelZero);
            MultiPointCalCommand = new RelayCommand(MultiPointCal);
            RecoverFactoryCommand = new RelayCommand(RecoverFactory);

            _Role = role;
            _ModuleInfo = info;
            Title = info.ValueUnitText;

            // Customer gets the restore label; every other role gets the clear label.
            RestoreCommandName = _Role == NngCalibrationRole.Customer ? 
                LanguageHelper.LanguageResource["LAN_RestoreCalibrationData"].ToString() : LanguageHelper.LanguageResource["LAN_ClearCalibrationData"].ToString();
        }

        private void CancelZero()
        {
            LanguageResource languageResource = LanguageHelper.LanguageResource;

            QuestionDialog dlg = new QuestionDialog(languageResource["LAN_CancelZero"], 
                languageResource["LAN_IsCancelZero"], "", "");
            
            if (dlg.ShowDialog().Value)
            {
                // With no module info or a false result from the API the failure message is shown.
                if (_ModuleInfo != null && ElectricalAPI.SetElectricalCancelZero(_ModuleInfo.ModuleId, _ModuleInfo.Category))
                {
                    InformationDialog dialog = new InformationDialog(languageResource["LAN_Tip"], languageResource["LAN_CancelZeroDone"], true);
                    dialog.ShowDialog();
                }
                else
                {
                    // The failure text is composed by CombineMultiLanguage from the zero-clearing
                    // and failed strings.
                    var message = CombineMultiLanguage(new List<string>() { languageResource["LAN_ZeroClearing"], languageResource["LAN_Failed"] });
                    WarningInfoDialog dialog = new WarningInfoDialog(languageResource["LAN_Tip"], message, false);
                    dialog.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Opens the history window modally with the same role and module info; nothing here is
        /// refreshed afterwards.
        /// </summary>
        private void MultiPointCal()
        {
            ElectricalCalibrationMultipointHistoryWindow window = new ElectricalCalibrationMultipointHistoryWindow(_Role, _ModuleInfo);
            window.ShowDialog();
        }

        /// <summary>
        /// The dialog texts are chosen by testing for Maintainer: Maintainer gets the clear
        /// wording, every other role the restore wording.
        /// </summary>
        private void RecoverFactory()
        {
            LanguageResource languageResource = LanguageHelper.LanguageResource;

            string title = _Role == NngCalibrationRole.Maintainer ? languageResource["LAN_ClearCalibrationData"] : languageResource["LAN_RestoreCalibrationData"];
            string message = _Role == NngCalibrationRole.Maintainer ? languageResource["LAN_IsClearCalibrationData"] : languageResource["LAN_IsRestoreSettings"];
            //结果提示标题要和确认操作的标题一致。
            string resultMsg = _Role == NngCalibrationRole.Maintainer ? languageResource["LAN_ClearCalibrationData"] : languageResource["LAN_RestoreCalibrationData"];

            QuestionDialog dlg = new QuestionDialog(title, message, "", "");

            if (dlg.ShowDialog().Value)
            {
                // The role is passed through to the API together with module id and channel type.
                bool ok = ElectricalAPI.ClearElectricalCalibrationData(_ModuleInfo.ModuleId, _Role, _ModuleInfo.ChannelType);
                if (ok)
                {
                    // Both outcome dialogs use resultMsg as title and append the complete or
                    // failed text to it in the message.
                    InformationDialog dialog = new InformationDialog(resultMsg,
                        CombineMultiLanguage(new List<string>() { resultMsg, languageResource["LAN_Complete"] }), true);
                    dialog.ShowDialog();
                }
                else
                {
                    WarningInfoDialog dialog = new WarningInfoDialog(resultMsg,
                        CombineMultiLanguage(new List<string>() { resultMsg, languageResource["LAN_Failed"] }), true);
                    dialog.ShowDialog();
                }
            }
        }
    }
}
