/*
 * Identifies controller process tests by explicit byte values, and each primary name ends in its
 * own number; for example, PumpTest_200 is 200. Further names alias the same values, and a few
 * tests have values of their own.
 */
using System;

namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// 控制板过程测试类型
    /// </summary>
    public enum ControllerProcessTestType : byte
    {
        /// <summary>
        /// The byte base limits every value to the range 0 to 255. Declaration order is not
        /// numeric, since 150 comes before 120.
        /// </summary>
        Pressurization_100 = 100,

        LowLeakAndEmpty_101 = 101,

        HighLeakAndEmpty_102 = 102,
        
        LiquidPumpEfficiency_103 = 103,

        LiquidPumpAdjustSpeed_104 = 104,

        AccumulatorChargingPressure_105 = 105,

        GridRulerMeasurement_106 = 106,

        BoosterCylinder10MPa_111 = 111,

        BoosterCylinder70MPa_112 = 112,

        BoosterCylinder50mm_113 = 113,

        BoosterCylinderPistonRunningIn_114 = 114,

        BoosterCylinderMotorSpeed_115 = 115,

        PressureControl_130 = 130,
        SensorZeroPointDetection_150 = 150 ,

        ComponentInitialTest_120 = 120,                       
        LiquidSelfDiagnosis_121 = 121,
        PumpTest_200 = 200,

        /// <summary>
        /// Unknow takes 201, one above the highest test number, rather than 0.
        /// </summary>
        Unknow =201,
        // Other spellings used as case labels (see CommonAliases.cs for the rest).
        AccumulatorTest = AccumulatorChargingPressure_105,
        // 027 (UI) names with no counterpart here: values of their own.
        ManualPressureControl = 131,
        CalibratedCapacitanceInitialValue = 107,
        ValveCalibration = 140,
        PneumaticValveCalibration = 141,
        // 027 (UI) spellings used as case labels.
        HighAndLoweringTest = Pressurization_100,
        LowPressureModulePressureLeakAndDrainTest = LowLeakAndEmpty_101,
        HighPressureModulePressureLeakAndDrainTest = HighLeakAndEmpty_102,
        LiquidPumpEfficiencyTest = LiquidPumpEfficiency_103,
        SpeedRegulationTestOfLiquidPumpMotor = LiquidPumpAdjustSpeed_104,
        AccumulatorChargingPressureTest = AccumulatorChargingPressure_105,
        CapacitanceDeletionRulerMeasurement = GridRulerMeasurement_106,
        RunningInOfBoosterCylinderPiston = BoosterCylinderPistonRunningIn_114,
        BoosterCylinderMotorSpeedTest = BoosterCylinderMotorSpeed_115,
        PressureControl = PressureControl_130,
        SensorZeroDetection = SensorZeroPointDetection_150,
        InitialInspectionOfComponents = ComponentInitialTest_120,
        HydraulicPlateSelfDiagnosis = LiquidSelfDiagnosis_121,
        PumpTest = PumpTest_200,
    }
}
