/*
 * Edits the calibration reminder settings of the internal, external and barometer modules. The
 * constructor reads all three from ModuleAPI once and wraps each in a CalibrationRemindConfigModel
 * with its localized label. Leaving the page by GoBack or GoHomepage writes all three back in one
 * call before navigating, so edits are kept whichever way the page is left.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.UI.MasterStyle;

namespace IXVOTRA.UI.ViewModels
{
    public class CalibrationRemindViewModel : WindowViewModelBase
    {
        private bool _ExModuleEnable;
        private bool _AtModuleEnable;
        public CalibrationRemindConfigModel InnerCalibrationRemindConfigModel
        {
            get;
            set;
        }
        public CalibrationRemindConfigModel ExterCalibrationRemindConfigModel
        {
            get;
            set;
        }
        public CalibrationRemindConfigModel ATMCalibrationRemindConfigModel
        {
            get;
            set;
        }


        public bool ExModuleEnable
        {
            get => _ExModuleEnable;
            set { SetProperty(ref _ExModuleEnable, value); }
        }
        public bool AtModuleEnable
        {
            get => _AtModuleEnable;
            set { SetProperty(ref _AtModuleEnable, value); }
        }
        public CalibrationRemindViewModel()
        {
            var values = ModuleAPI.GetModuleCalibrationRemindConfig();
            var langRes = LanguageHelper.LanguageResource;
            InnerCalibrationRemindConfigModel = new CalibrationRemindConfigModel(values.InnerModuleRemindTime, langRes["LAN_RunningInfo_Int"]);
            ExterCalibrationRemindConfigModel = new CalibrationRemindConfigModel(values.ExterModuleRemindTime, langRes["LAN_RunningInfo_Ext"]);
            ATMCalibrationRemindConfigModel = new CalibrationRemindConfigModel(values.ATMModuleRemindTime, langRes["LAN_BarometerModule"]);
            // The enable flags follow the live online state of the external and barometer modules;
            // without live data both stay false.
            var liveData = ControllerAPI.GetLiveData();
            if (liveData != null)
            {
                ExModuleEnable = liveData.IsExternalModuleOnline;
                AtModuleEnable = liveData.ATMIsOnline;
            }
        }

        public override void GoBack()
        {
            // Each wrapper converts its edited state back with ToRemindTimeConfig, and the
            // settings are saved before base navigation runs.
            var cfg =new NngModuleCalibrationRemind() 
            {
                InnerModuleRemindTime = InnerCalibrationRemindConfigModel.ToRemindTimeConfig(),
                ExterModuleRemindTime = ExterCalibrationRemindConfigModel.ToRemindTimeConfig(),
                ATMModuleRemindTime = ATMCalibrationRemindConfigModel.ToRemindTimeConfig()

            };
            ModuleAPI.SetModuleCalibrationRemindConfig(cfg);
            base.GoBack();
        }


        public override void GoHomepage()
        {
            // Same save as GoBack; the two routes build identical configs and must be kept in
            // step.
            var cfg = new NngModuleCalibrationRemind()
            {
                InnerModuleRemindTime = InnerCalibrationRemindConfigModel.ToRemindTimeConfig(),
                ExterModuleRemindTime = ExterCalibrationRemindConfigModel.ToRemindTimeConfig(),
                ATMModuleRemindTime = ATMCalibrationRemindConfigModel.ToRemindTimeConfig()
            };
            ModuleAPI.SetModuleCalibrationRemindConfig(cfg);
            base.GoHomepage();
        }
    }
}
