/*
 * Names configuration files by implicit sequential values starting at ProductInfo = 0, despite the
 * Flags attribute. There are 49 members, ending with Electrical at 48.
 */
using System;

namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// 配置文件名称
    /// </summary>
    [Flags]
    public enum ConfigFileName
    {
        /// <summary>
        /// Values follow position, so inserting or reordering a member renumbers every member after
        /// it.
        /// </summary>
        ProductInfo,
        Instruction,
        Controller,
        RangeSelection,
        Personalization,
        CustomPressureUnit,

        //IO Domain
        LAN,
        WLAN,
        RS232,
        Protocol,
        GPIB,
        CloudService,
        RemoteProtocol_PACE5000,
        RemoteProtocol_PACE6000,
        RemoteProtocol_DPI520,
        RemoteProtocol_6270A,
        RemoteProtocol_ConST820_822,
        RemoteProtocol_Telveria780,
        RemoteProtocol_7250,
        RemoteProtocol_8270,
        RemoteProtocol_Ruska6000,
        RemoteProtocol_PPC3 ,
        RemoteProtocol_WIKA_SCPI ,
        RemoteProtocol_CPC,

        SystemService,
        AutoStep,
        AuthorizationExpirationConfig,

        ModuleCalibrationRecord,
        ModuleCalibrationRemind,

        ScreenState,

        SystemBoard,
        CommonBoardFeature,
        Default_BoardFeatureConfig, // Stanard
        HHP_BoardFeatureConfig,
        HP_BoardFeatureConfig,
        MP_BoardFeatureConfig,
        DP_BoardFeatureConfig,
        LP_BoardFeatureConfig,
        HPL_BoardFeatureConfig,
        IDP_BoardFeatureConfig,
        BP_BoardFeatureConfig,

        /// <summary>
        /// These names match several ExtendInterfaceType members but not their numbers: CPS is 41
        /// here and 0 there. A conversion between the two enums must therefore go by name.
        /// </summary>
        CPS,
        DRV1,
        DRV2,
        DO1,
        DO2,
        DO3,
        Switch,
        Electrical,
    }
}
