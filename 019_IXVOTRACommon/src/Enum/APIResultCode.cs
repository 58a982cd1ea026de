/*
 * Numbered result codes for API calls, each value fixed explicitly so it does not depend on
 * declaration order. Values cluster by thousands: 1000 and 1001 for plain success or error, the
 * 2000s for module and range conditions, the 3000s for custom pressure units, and the 4000s and
 * 5000s for auto step and further errors. The value 5010 is unused.
 */
using System;

namespace IXVOTRA.Common.Enum
{
    public enum APIResultCode
    {
        /// <summary>
        /// Success is 1000 rather than 0, so a default-initialized value matches no member.
        /// </summary>
        Execution_Success = 1000,
        Execution_Error   = 1001,
        ManualStep_ReachedUpper = 2001,
        ManualStep_ReachedLower = 2002,
        HPM_IsOffLine = 2003,
        LPM_IsOffLine = 2004,
        LoadVolumeExpander_ModifyXS = 2005,
        LoadVolumeExpander_ModifyXF = 2006,
        LoadVolumeExpander_TurnOffFail = 2007,
        LoadVolumeExpander_TurnOnFail = 2008,
        LoadVolumeExpander_Error = 2009,
        PositionSensor_OffLine = 2010,
        SetPoint_OverRange = 2011,
        PM_AccuracyNotAllowed = 2021,
        PM_AutoRangeNotAllowed = 2022,
        CustomPUnit_NotFound = 3001,
        CustomPUnit_SameNameExist = 3002,
        AutoStep_NoAvailablePoint = 4001,
        // Used by the project's other parts; appended, so earlier values stay.
        AUTOSTEP_NOSTEPPOINT = 5001,
        CheckHighPrecisionPMAvailableFailure = 5002,
        CheckHighPrecisionPMAvailableFailureEx = 5003,
        ERROR_CONTROL_M501_NOT_CONNECTED = 5004,
        Err_SetControlStatus_AuxiliaryModuleDisconnected = 5005,
        Err_SetControlStatus_MeasureModuleDisconnected = 5006,
        ExternalModuleOffline = 5007,
        IHMIsOffline = 5008,
        ILMIsOffline = 5009,
        PRESSURE_UNIT_NAME_CONFLICT = 5011,
        PRESSURE_UNIT_NOT_EXISTS = 5012,
    }
}
