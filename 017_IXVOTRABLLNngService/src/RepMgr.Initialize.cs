using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm.BusinessModel.SysData;

namespace IXVOTRA.BLL.NngService
{
    partial class RepMgr
    {
        /// <summary>Registers every request handler; RepService calls it before it starts receiving.</summary>
        internal static void Initialize()
        {
            InitHandler_APP_AutoStep();
            InitHandler_APP_ErrorCalculation();
            InitHandler_APP_PressureSwitchTest();
            InitHandler_APP_PressureUnitConverter();
            InitHandler_ConfigurationManagement();
            InitHandler_Controller();
            InitHandler_Module();
            InitHandler_Calibration();
            InitHandler_System();
            InitHandler_Personalization();
            InitHandler_Communication();
            InitHandler_Electrical();
            InitHandler_ExtendInterface();
            InitHandler_SettingThreshold();
            InitHandler_Remote();
            InitializeSCRepMgr();
            // The clients ask for it; the service keeps no product authorization data beyond ReadAuthorizationInfo.
            RepService.RegisterMessageHandler(MethodName.GetProductAuthorizationInfo, msg => new NngProductAuthorizationInfo());
        }
    }
}
