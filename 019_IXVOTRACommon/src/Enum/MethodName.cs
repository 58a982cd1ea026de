/*
 * Defines one named constant for each operation the program names, from module and calibration
 * calls through network, units, auto-step, diagnostics, authorization and electrical calibration.
 * The enum sets no values, so each member's integer is its position counted from zero. Blank
 * lines, group comments and doc comments in between add nothing to the count. Any code that keeps
 * or exchanges these as integers rather than names depends on that order. Members that look alike
 * under different spellings still get separate numbers.
 */
namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// With no base type given, the underlying type is int. With no [Flags] attribute the members
    /// are plain distinct codes, not bits, so combining two with | just yields another integer that
    /// may match an unrelated member or none.
    /// </summary>
    public enum MethodName
    {
        /// <summary>
        /// Unkown takes 0. It is what default(MethodName) gives, and what an unassigned field, a
        /// fresh array element or a failed Enum.TryParse leaves behind.
        /// </summary>
        Unkown,
        /// <summary>
        /// ReplyResult is 1, and InitModules, on the unnumbered line below the group comment, is 2.
        /// </summary>
        ReplyResult,
        //module 模块相关方法
        InitModules,
        SetModuleInfo,
        /// <summary>
        /// Numbering runs on by one per member: SetModuleInfo is 3, so GetPUnitsByModuleId is 4 and
        /// SetZeroByModuleId 5.
        /// </summary>
        GetPUnitsByModuleId,
        SetZeroByModuleId,
        PUnitsConverter,
        SetOperationInfo,
        GetProductInfo,
        GetTUnits,
        GetTUnitsByModuleId,
        SetFunctionItemIndex,
        ResetExtendInfo,
        GetModuleVersions,
        GetModuleByModuleId,

        /// <summary>
        /// The blank line above changes nothing: GetModuleByModuleId is 14, GetVolumeInfo continues
        /// at 15 and SetVolume at 16.
        /// </summary>
        GetVolumeInfo,
        SetVolume,

        GetBright,
        SetBright,

        GetEthernets,

        ResetZero,
        /// <summary>
        /// ResetZero is 20 and SetMoudleZero 21. The doc comment below only documents Restore,
        /// which still takes the next value, 22.
        /// </summary>
        SetMoudleZero,
        /// <summary>
        /// 恢复出厂设置
        /// </summary>
        Restore,

        /// <summary>
        /// The calibration members run from GetCalState at 23 to GetCalDate at 33. They are only
        /// names; nothing here fixes the order in which the matching operations must be called.
        /// </summary>
        GetCalState,
        CalStart,
        CalLowpoint,
        CalMidpoint,
        CalHighpoint,
        CalAbort,
        CalSubmit,
        SetCalDate,
        /// <summary>
        /// CalSubmitWithDate (31) is a separate member from CalSubmit (29) and SetCalDate (30), so
        /// a switch case for one does not catch the others.
        /// </summary>
        CalSubmitWithDate,
        AbsZero,
        GetCalDate,

        SetEthernet,

        SetPUnitConfig,
        /// <summary>
        /// The unit-config members alternate Set and Get, from SetPUnitConfig at 35 to
        /// GetTUnitConfig at 38. Reordering them would swap their numbers.
        /// </summary>
        GetPUnitConfig,
        SetTUnitConfig,
        GetTUnitConfig,


        /// <summary>
        /// The ByModuleId forms, 39 and 40, are members of their own, distinct from the plain
        /// GetPUnitConfig and GetTUnitConfig codes.
        /// </summary>
        GetPUnitConfigByModuleId,
        GetTUnitConfigByModuleId,

        //ATMData ATM触发设置
        GetSystemInfo,
        SetATMSetting,
        WlanTurnOnOrOff,
        GetWlanPoints,
        WlanDisconnect,
        WlanDeleteProfile,
        WlanConnect,
        GetATMSettingList,

        /// <summary>
        /// ConfigBackup through ConfigUnZip take 49 to 52. ConfigRestoreFromLast is its own code,
        /// not a variant of ConfigRestore.
        /// </summary>
        ConfigBackup,
        ConfigRestore,
        ConfigRestoreFromLast,
        ConfigUnZip,

        //Wlan
        SetWlanEthernet,

        //system 平台相关方法 

        /// <summary>
        /// 修改温度的过滤参数
        /// </summary>
        SetTempFilter,
        /// <summary>
        /// 重置温度过滤参数
        /// </summary>
        ResetFilterConfig,
        /// <summary>
        /// 修改温度的稳定度参数
        /// </summary>
        SetTempStablility,
        /// <summary>
        /// 重置温度稳定度参数
        /// </summary>
        ResetStablilityConfig,
        /// <summary>
        /// 修改温度的读上率参数
        /// </summary>
        SetTempReadingRate,
        /// <summary>
        /// 重置温度读上率参数
        /// </summary>
        ResetReadingRateConfig,
        /// <summary>
        /// 获取高级参数配置
        /// </summary>
        GetAdvancedConfig,
        /// <summary>
        /// 获取日期格式配置
        /// </summary>
        GetDateTimeFormat,
        /// <summary>
        /// 设置系统时间
        /// </summary>
        SetSystemTime,
        /// <summary>
        /// 获取时间格式
        /// </summary>
        GetSystemTime,
        /// <summary>
        /// 设置时间格式
        /// </summary>
        SetDateTimeFormat,
        /// <summary>
        /// 设置系统日期
        /// </summary>
        SetSystemDate,
        /// <summary>
        /// 获取系统日期
        /// </summary>
        GetSystemDate,
        /// <summary>
        /// 读取cal.data
        /// </summary>
        ReadCalData,
        /// <summary>
        /// 写入cal.data
        /// </summary>
        WriteCalData,
        //------------------超压报警 start-------------------
        /// <summary>
        /// 获取支持超压警告的模块
        /// </summary>
        GetOverPressureModuleList,
        /// <summary>
        /// 获得大气压，最大压力，最小压力等信息
        /// </summary>
        GetOverPressureRecords,
        /// <summary>
        /// 设置系统单位
        /// </summary>
        SetSystemRateUnit,
        /// <summary>
        /// 设置系统温度单位
        /// </summary>
        SetSystemTemperatureUnit,
        /// <summary>
        /// 获得系统的压力单位
        /// </summary>
        GetRateUnit,
        /// <summary>
        /// 获取系统自定义压力单位
        /// </summary>
        GetCustomPressurUnitList,
        /// <summary>
        /// 设置自定义压力单位属性
        /// </summary>
        SetCustomPressurUnit,

        //------------------超压报警 end-------------- 
        /// <summary>
        /// 控制器恢复出厂设置
        /// </summary>
        SystemReset,

        /// <summary>
        /// 获取索引点标定校准点数量配置列表
        /// </summary>
        GetCalPointList,

        /// <summary>
        /// 读取多量程压力量程校准点数量, 传入当前量程范围内模块序列号
        /// </summary>
        ReadCalPointList,

        /// <summary>
        /// 读取绝压模块索引点标定校准点数量配置
        /// </summary>
        ReadModuleCalPointList,


        /// <summary>
        /// 修改指定模块的量程校准点数量
        /// </summary>
        WriteCalPoint,

        // COM口操作相关
        /// <summary>
        /// COM远程控制
        /// </summary>
        RemoteCommand,

        /// <summary>
        /// 大气
        /// </summary>
        SetVent,

        /// <summary>
        /// 测量
        /// </summary>
        SetMeasure,

        /// <summary>
        /// 闭环控制
        /// </summary>
        SetControl,

        /// <summary>
        /// From here to the end each value is still one more than the previous member. The exact
        /// number of any later member therefore depends on every member above it, documented or
        /// not.
        /// </summary>
        GetTargetInfo,
        SetTarget,
        SetTargetLimit,
        GetTargetLimit,
        SetZero,
        SetAutoZero,
        SetLiveDataRunningMode,
        SetLiquidCircuitViso,
        SetLiquidCircuitVInL,
        SetLiquidCircuitVOutL,
        SetLiquidCircuitVInH,
        SetLiquidCircuitVOutH,
        SetLiquidCircuitPumpOut,
        SetLiquidCircuitPistonOut,
        /// <summary>
        /// The gas output members are consecutive separate codes: the _All form and one per valve.
        /// _All is a single code of its own, not a combination of the others.
        /// </summary>
        SetGasControlOutput_All,
        SetGasControlOutput_VIn,
        SetGasControlOutput_VOut,
        SetGasControlOutput_Pump,
        SetGasControlOutput_Vent,
        SetGasControlOutput_V1,
        SetGasControlOutput_V2,
        SetGasControlOutput_V3,
        SetGasControlOutput_V4,
        SetGasControlOutput_V5,
        SetGasControlOutput_V6,
        SetGasControlOutput_IV,

        SetSelfCalibration,
        RestoreSelfCalibration,
        SetSelfCalibrationDate,
        GetSelfCalibrationDate,

        GetRangeInfo,
        SetRangeSelectedIndex,

        GetControlSetupInfo,
        RestoreControlSetupInfo,
        SetPressureType,
        SetSlewRate,
        SetStability,

        SetTouchToneEnable,
        SetPromptToneEnable,
        SetOverrangeToneEnable,

        GetRS232,
        SetRS232,

        GetCloudService,
        SetCloudService,

        GetRemoteProtocolConfig,
        SetRemoteProtocolConfig,

        GetCurrentRangeUnits,

        SetCurrentRangeUnit,
        SetRangeUnitForAllModule,
        GetRangeUnits,
        SetRangeUnit,

        GetCurrentRangeDecimals,
        GetMeasureSetupInfo,
        SetRangeResolution,
        SetHeightCorrection,
        SetRangeFilter,
        SetTare,
        SetRangeStability,

        SetValueStepModeStep,
        SetMoveToThePrevious,
        SetMoveToTheNext,
        SetManualStepMode,

        SetProcessDiagnosticItem,
        GetProcessDiagnosticMessages,

        GetUDisks,
        SetExhaust,
        SetBoosterReturn,
        SetForwardPush,
        SetReversePush,
        SetForwardStop,
        SetForwardStart,
        GetNngIPMLIPMH,

        GetCalibrationPMs,
        GetCurrentPM,
        SetProductModel,
        SetProductSN,
        SetProductTag,
        SetProductName,
        SetBoardID,
        SetProductFactoryName,
        GetModuleInfoByIndex,
        SetModuleInfoByIndex,
        SetWlanTurnOnOff,

        GetExtendInterfaceCPSOption,
        GetExtendinterfaceCollectionsMode,
        SetExtendInterfaceCPSOption,
        ExtendInterfaceTestStart,
        ExtendInterfaceTestEnd,
        SetExtendInterfaceDOIsOn,
        SetExtendInterfaceOptionReset,

        GetCurrentModuleIndex,
        SetCurrentModuleIndex,

        GetFanInfo,
        SetFanInfo,

        /// <summary>
        /// GetAutoStepSettting and the later APP_AutoStep_GetAutoStepSetting are different members
        /// with different numbers. Enum.Parse matches names exactly and is case-sensitive by
        /// default, so each spelling resolves only to its own member.
        /// </summary>
        GetAutoStepSettting,
        SetAutoStepOption,
        AutoStepStart,
        AutoStepPause,
        AutoStepContinue,
        AutoStepStop,
        GetCalculateAutoStepPoints,

        /// <summary>
        /// EnterAutoStep and ExitAutoStep have counterparts APP_AutoStep_EnterAutoStep and
        /// APP_AutoStep_ExitAutoStep further down; each is a separate value.
        /// </summary>
        EnterAutoStep,
        ExitAutoStep,
        GetPMCabinInfo,
        AutoStepNext,
        AutoStepPrevious,
        SetControllerMode,
        /// <summary>
        /// SetControllerMode_NotSave and SetControllerModeNotSave further down differ by one
        /// underscore and are two members. A check for one never matches the other.
        /// </summary>
        SetControllerMode_NotSave,
        SetRangeSelectionMode,
        GetParametersPreview,

        GetIsCheckFrontDoor,
        SetIsCheckFrontDoor,

        GetLanguage,
        SetLanguage,
        GetLanguages,

        SetOperationInfoReset,
        SetFactorySettingReset,
        SetFactorySettingAndDataReset,
        GetUsersDiagnosis,
        GetFactorysDiagnosis,
        SetDiagnosisTest,
        GetUsersDiagnosticPath,
        GetFactoryDiagnosticPath,

        GetAllPressureUnits,
        GetPressureUnitsConfig,
        SetPressureUnitsConfig,

        SetCustomAutoStepPoints,

        SetPressureMedium,
        GetPressureMedium,


        /// <summary>
        /// 诊断程序UI开启
        /// </summary>
        ProcessDiagnosticUIOpen,
        /// <summary>
        /// 诊断程序UI关闭
        /// </summary>
        ProcessDiagnosticUIClose,
        /// <summary>
        /// 诊断程序UI开启或关闭
        /// </summary>
        ProcessDiagnosticUIStartOrStop,

        /// <summary>
        /// 开机自检屏驱诊断程序
        /// </summary>
        StartUpScreenCheck,
        /// <summary>
        /// 关机自检屏驱诊断程序
        /// </summary>
        ShutdownScreenCheck,

        /// <summary>
        ///  切换主窗口到主菜单页面
        /// </summary>
        MenuPage,

        /// <summary>
        ///  屏幕坏点检测
        /// </summary>
        DeadPixelsTest,

        /// <summary>
        ///  音频测试
        /// </summary>
        AudioTest,
        /// <summary>
        ///  指示灯测试
        /// </summary>
        LightTest,
        /// <summary>
        ///  多点触摸测试
        /// </summary>
        TouchTest,
        /// <summary>
        ///  读取诊断程序结果
        /// </summary>
        ReadTestResult,
        /// <summary>
        ///  写出诊断程序结果
        /// </summary>
        WriteTestResult,

        /// <summary>
        /// 诊断程序--自动标定
        /// </summary>
        SCPICALibrationAutoStart,
        /// <summary>
        /// 诊断程序--标定中断
        /// </summary>
        SCPICALibrationAutoStop,
        /// <summary>
        /// 诊断程序--标定 传感器启动
        /// </summary>
        SCPICalibrationSensorStart,
        /// <summary>
        /// 诊断程序--标定 传感器关闭
        /// </summary>
        SCPICalibrationSensorStop,
        /// <summary>
        /// 诊断程序--一键排气 开始
        /// </summary>
        SCPIExhaustStart,
        /// <summary>
        /// 诊断程序--一键排气 暂停
        /// </summary>
        SCPIExhaustStop,

        /// <summary>
        /// 获取工厂诊断的动态数据
        /// </summary>
        GetFactoryDiagnosticLiveData,

        GetCommunicationProtocolList,
        SetCommunicationProtocol,
        GetCommunicationProtocolInfo,

        GetIsManaualZeroConditionMatched,
        /// <summary>
        /// 切换测试
        /// </summary>
        SwitchTest,

        /// <summary>
        /// 获取开机自检进度
        /// </summary>
        GetPowerOnSeflTestProgress,

        GetProductAuthorizationInfo,
        GetAuthorizationIDCode,
        GetAuthorizationID,
        IsNeedAuthorizationPassword,
        IsNeedAuthorizationPrompt,
        ResetAuthorizationDate,
        ReadAuthorizationInfo,
        SetAuthorizationInfo,
        AuthorizeRemindDate,
        GetExtendInterfaceDRVOption,
        SetExtendInterfaceDRVOption,
        GetExtendInterfaceDOOption,
        SetExtendInterfaceDOOption,
        SetPressureSwitchCategory,
        /// <summary>
        /// RemoteForward, RemoteForwardController and Remote_ForwardController are three separate
        /// members with three different numbers.
        /// </summary>
        RemoteForward,
        SetLockScreenState,
        GetLockScreenState,
        SetHomeScreenState,
        GetHomeScreenState,
        SetIgnoreDiagnosisCode,
        GetFastStabilitySetting,
        SetFastStabilitySetting,
        GetStandardStabilitySetting,
        SetStandardStabilitySetting,
        GetCustomStabilityThreshold,
        SetCustomStabilityThreshold,
        SaveCalibrationRecord,
        ReadCalibrationRecords,
        GetSlewRateLimitThreshold,
        SetSlewRateLimitThreshold,
        DeleteCalibrationRecords,

        StartAutoTune,
        StopAutoTune,
        StartBoardLiveData,
        StopBoardLiveData,
        SetAutoTuningTime,
        GetAutoTuningTime,
        CheckingAccumulato,
        SetSwitchValueRest,

        /// <summary>
        /// 获取模块高度校准开关
        /// </summary>
        GetModuleAltitudeCorrection,
        /// <summary>
        /// 设置模块高度校准开关
        /// </summary>
        SetModuleAltitudeCorrection,

        /// <summary>
        /// 获取模块高度校准时效 
        /// </summary>
        GetModuleAltitudeCorrectionOvertime,
        /// <summary>
        /// 设置模块高度校准时效
        /// </summary>
        SetModuleAltitudeCorrectionOvertime,

        /// <summary>
        /// CheckAccumulato is a different member from CheckingAccumulato above. The two names
        /// resolve to different values.
        /// </summary>
        CheckAccumulato,
        GetCheckAccumulatoResult,
        GetAccumulatoInfo,
        GetModuleCalibrationRemindConfig,
        SetModuleCalibrationRemindConfig,
        /// <summary>
        /// 设置压力开关
        /// </summary>
        SetPressureSwichTestParameters,
        GetControllerLiquidValveStatus,
        SetControllerLiquidValveStatus,

        /// <summary>
        /// 获取步进模式的最小或最大值
        /// </summary>
        GetValueStepModeRange,

        /// <summary>
        /// 设置时区
        /// </summary>
        SetTimeZone,


        /// <summary>
        /// 获取控制器主板信息
        /// </summary>
        GetBaseBoardVersion,

        /// <summary>
        /// 转换控制器压力单位
        /// </summary>
        GetPressureUnitsConvert,

        /// <summary>
        /// 设置排气速率
        /// </summary>
        SetVentSlewRate,
        /// <summary>
        /// 设置排气速率为最大(不保存)
        /// </summary>
        SetVentSlewRate_Max_NotSave,

        /// <summary>
        /// 设置排气压力 (保存)
        /// </summary>
        SetVentPressure,

        /// <summary>
        /// 获取参数设置
        /// </summary>
        GetParameterSetting,

        /// <summary>
        /// 设置参参数
        /// </summary>
        SetControlParameters,

        /// <summary>
        /// 设置VIN和VOUT液路部件开关
        /// </summary>
        SetLiquidCircuitVinLAndVoutL,
        /// <summary>
        /// 设置输出安全气路阀门 V5
        /// </summary>
        SetSafetyGasControlOutPut_V5,

        /// <summary>
        /// 设置 Op2 是否允许 Tare
        /// </summary>
        SetVolumeOption,
        /// <summary>
        ///获取控制器主板的序列号
        /// </summary>
        GetControlBoardSerialNumber,
        /// <summary>
        /// 设置控制器主板序列号
        /// </summary>
        SetControlBoardSerialNumber,
        /// <summary>
        /// 设置入口端口的控制策略
        /// </summary>
        SetZeroPointControlStrategy,
        /// <summary>
        /// 判断是否可调整p,当控制参数为非默认值时 ，设置p值将会失败
        /// </summary>
        GetEnableSetPType,
        /// <summary>
        /// 拿到模块的校验日期(与权限无关)
        /// </summary>
        GetCalDateWithoutRole,

        /// <summary>
        /// 控制器通电高压电池电量管理全局设置
        /// </summary>
        SetComponentPowerStatus,

        /// <summary>
        /// 写入指定模块的多量程校准点数量, 传入的模块数量必须等于当前控制组合的模块数量
        /// </summary>
        WriteCalPointCount_MultiRange,

        /// <summary>
        /// 读取多量程压力量程的校准点数量配置数据, 传入的模块数量必须等于当前控制器组合的模块数量
        /// </summary>
        ReadCalPointCount_MultiRange,
        /// <summary>
        /// From here on the members carry no doc comments, and Get and Set pairs such as
        /// GetControllerFeRAM and SetControllerFeRAM usually sit next to each other.
        /// </summary>
        SetPressureSwitchToneEnable,
        GetFirmwareBuildInfo,
        GetAuxiliaryLiquidSuctionResut,
        AuxiliaryLiquidSuction,
        SetBoardFan,
        ResetPressureUnitsConfig,
        GetGasSourceModule,
        SetGasSourcePMZero,
        SetGasPumpExhaustProcess,
        SetGPIBInfo,
        RestoreAutoTune,
        BreakOpenedWaiting,
        SetSystemControlPressureRange,
        SetBgLogo,
        RemoteForwardController,
        SetGasExtPMZero,
        GetAutoTuneSupplyRange,
        GetAutoTuneVaccumRange,
        /// <summary>
        /// GetControllerFeRAM and SetControllerFeRAM are distinct from GetFeRAMData and
        /// SetFeRAMData near the end of the enum.
        /// </summary>
        GetControllerFeRAM,
        SetControllerFeRAM,
        SetProductExfactoryDate,
        SetProductManufactureDate,
        SetBluetoothSwitch,
        SetFrontDoorOpenWaitingSeconds,
        SetReciprocationDrvLowPowerPWM,
        GetErrorCalculationPMCollections,
        SetCPSAuteCheckEnable,
        SetBoardLivedata,
        GetCleaningValveResut,
        DOCleaningValve,
        SetIXVOTRARestart,
        SetDeadBandSelfAdaptiveEnable,
        GetControllerPMs,
        SetVentConvertMeasure,
        SetFixedATMPV,
        SetMuteControl,
        GetCustomStepPointsSetting,
        SetCustomStepPoints,
        GetBaseBoardBiosVersion,
        WlanScan,
        SetTheme,
        GetTheme,
        GetSSDModel,
        GetSSDSerialNumber,
        SetBoardPMFilter,
        GetSystemSoftwareVersion,
        SetElectronicDecompressorShootThrough,
        LoadVolumeExpanderReset,
        GetAppList,
        SetAppList,
        SetZeroReturnerLimitPressurekPa,
        SetLoadExpanderProcessStartOrStop,

        // 液体超量程设置
        /// <summary>
        /// 设置点控策略
        /// </summary>
        SetSetPointStrategy,
        /// <summary>
        /// 设置弹窗控制
        /// </summary>
        SetWarningWindowSetting,
        /// <summary>
        /// 获取控制器高度修正值
        /// </summary>
        GetHeightCorrectionValue,
        /// <summary>
        /// 检测是否可以自校准
        /// </summary>
        CheckAutoCalibrationAccuracy,
        /// <summary>
        /// 设置测量模式
        /// </summary>
        SetElectricalMeasurementItem,
        /// <summary>
        /// 设置电流置零
        /// </summary>
        SetElectricalZero,
        /// <summary>
        /// 清除置零
        /// </summary>
        SetElectricalCancelZero,
        GetElectricalCalibrationChannelInfos,
        ClearElectricalCalibrationData,
        GetElectricalHistoricalCalibrationData,
        GetElectricalCalibrationPoints,
        WriteElectricalCalibrationData,
        GetControllerBoardConnectionState,
        SetElectricalDigitals,
        GetCalculatePressureSupplyAbility,
        StartVerifyWindow,
        ShutdownVerifyWindow,
        SetModuleFunctionItem,
        SetPumpBlockingsCurrent,
        SetControllerMeteorologyMode,
        GetControllerMeteorologyMode,
        SetExpanderRestIsStart,
        GetFactoryResetFlag,
        SetFactoryResetFlag,
        GetAutoRunRDPServer,
        SetAutoRunRDPServer,
        GetConST850Config,
        SetConST850Config,
        SetLiquidSourceModelCalibrationDataClear,
        /// <summary>
        /// The APP_AutoStep_ members repeat the auto-step operations above, such as
        /// AutoStepContinue and AutoStepStart, under prefixed names. Each has its own number, so a
        /// switch has to list both spellings to treat them alike.
        /// </summary>
        PrimaryUnitTransfer,
        GetElectricalInfo,
        SetPMHOfflineWarnDisabled,
        SetResetCtrlModuleZero,
        APP_AutoStep_Continue,
        APP_AutoStep_Next,
        APP_AutoStep_Pause,
        APP_AutoStep_Previous,
        APP_AutoStep_Start,
        APP_AutoStep_Stop,
        /// <summary>
        /// NNG_METHOD_SET_PRESSURE_UNIT_CONVERTER is separate from PUnitsConverter, which is 6.
        /// </summary>
        NNG_METHOD_SET_PRESSURE_UNIT_CONVERTER,
        APP_AutoStep_CalculateAutoStepPoints,
        APP_AutoStep_EnterAutoStep,
        APP_AutoStep_ExitAutoStep,
        APP_AutoStep_GetAutoStepSetting,
        APP_AutoStep_SetAutoStepOption,
        APP_AutoStep_CustomAutoStepPoints,
        APP_PressureSwitchTest_SetParameters,
        /// <summary>
        /// NNG_METHOD_ABS_ZERO is a different value from AbsZero (32).
        /// NNG_METHOD_CHECK_AUTO_CALIBRATION_ACCURACY is likewise separate from
        /// CheckAutoCalibrationAccuracy.
        /// </summary>
        NNG_METHOD_ABS_ZERO,
        NNG_METHOD_CHECK_AUTO_CALIBRATION_ACCURACY,
        CaculateHeightCorrectionValue,
        SysSettings_GetLanguages_All,
        SysSettings_GetPressureUnit,
        SysSettings_GetBrightness,
        GetControlSerialNumber,
        GetFeRAMData,
        GetCurrentPressureUnitList,
        GetElectricalCalibrationChannels,
        GetFactoryFlag,
        GetModuleHeightCorrection,
        GetACHeightCorrectionOvertime,
        SysSettings_GetPressureUnit_Config,
        GetSlewRateLimit,
        /// <summary>
        /// SysVolume_Get and SysVolume_Set are separate codes from GetVolumeInfo (15) and SetVolume
        /// (16).
        /// </summary>
        SysVolume_Get,
        Remote_ForwardController,
        SysSettings_SetPressureUnit_Reset,
        GoBack,
        SysSettings_SetBrightness,
        SetControlSerialNumber,
        /// <summary>
        /// SetControllerModeNotSave is the underscore-free twin of SetControllerMode_NotSave and
        /// has a different number.
        /// </summary>
        SetControllerModeNotSave,
        SetFeRAMData,
        SetCustomPressureUnit,
        SetFactoryFlag,
        SetModuleHeightCorrection,
        SetACHeightCorrectionOvertimeMode,
        SysSettings_SetPressureUnit_Config,
        SetRateUnit,
        SetSwitchTest,
        SetTUnit,
        SysVolume_Set,
        /// <summary>
        /// NNG_METHOD_SET_ZERO_BY_MODULE is a different value from SetZeroByModuleId, which is 5.
        /// </summary>
        NNG_METHOD_SET_ZERO_BY_MODULE,
        SysSettings_SetWarningWindowPromptsSetting_Enable,
        SetSlewRateLimit,
        /// <summary>
        /// These two NNG_METHOD_ members are separate from ReadCalPointCount_MultiRange and
        /// WriteCalPointCount_MultiRange declared earlier.
        /// </summary>
        NNG_METHOD_READ_CAL_POINT_COUNT_MULTI_RANGE,
        NNG_METHOD_WRITE_CAL_POINT_COUNT_MULTI_RANGE,
        /// <summary>
        /// SetWlanEth is the last member and so has the largest value; Enum.GetValues lists members
        /// in ascending value order and ends with it. Adding a member after it leaves every
        /// existing number unchanged, while inserting one anywhere above shifts all members below
        /// it by one. Casting an int above this value to MethodName throws nothing, and ToString
        /// then returns just the digits.
        /// </summary>
        SetWlanEth
    }
}
