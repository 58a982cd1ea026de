using IXVOTRA.Common.Enum;

namespace IXVOTRA.UI
{
    /// <summary>Tile commands of the settings pages.</summary>
    public enum SettingPageCommand
    {
        None,
        CustomPressureUnit,
        UnitCollectionConfig,
        VelocityUnit,
        TemperatureUnit,
        OpenMaintenance_DiagnoseTest,
        OpenMaintenance_ControledPressureTest,
        OpenSystemCalibration_CalibrationRecord_PressureModule,
        OpenSystemCalibration_CalibrationRecord_LiquidSource,
        OpenSystemCalibration_CalibrationRecord_SelfCalibration,
    }

    /// <summary>Steps of the piston maintenance test.</summary>
    public enum PistonMaintenanceTestState { None, Vent, BoosterReturn, ForwardPush, ReversePush, SetVent }

    /// <summary>Messages of the factory-reset and reciprocation dialogs.</summary>
    public enum ErrorCode { Checking, ExceptionHasOccurred, PerformingOperationFailed, RecoverySuccess, RecoveryUnfinishedAndInterrupted, ReturningToDefault }

    public enum OperationState { Checking, ProcessFailed, ReciprocationFinished, ReciprocationUnfinished, Reverting }

    /// <summary>Position of a point in a calibration run.</summary>
    public enum CalibrationType { None, First, Middle, Finish, SinglePointsCalibration }

    public enum CalibrationPointMode { OnePointCal, TwoPointsCal }

    public enum ConfigFileType { File, Folder }

    public enum ExtendInfoShowType { ExtS1, ExtS1_WithTimeDelay, Switch }


    /// <summary>
    /// The controller's module kinds under the names the auto-step screen uses; they are the
    /// BoardPMType values live data reports (ControllerPMType), so they serve as its case labels.
    /// </summary>
    public static class ControllerPMType
    {
        public const BoardPMType UnKnow = BoardPMType.Unknown;
        public const BoardPMType IntPM = BoardPMType.Controlling;
        public const BoardPMType HybridPM = BoardPMType.PMH;
        public const BoardPMType LitePM = BoardPMType.PML;
        public const BoardPMType Sensor = BoardPMType.ExtA;
        public const BoardPMType PoisonAssay = BoardPMType.ExtB;
        public const BoardPMType AtmPM = BoardPMType.ATM;
        public const BoardPMType ExtAtmPM = BoardPMType.BPM;
    }
}
