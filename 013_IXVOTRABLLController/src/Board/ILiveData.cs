/*
 * Read-only view of a controller's live state: running status, the pressure type being controlled,
 * progress, current, target and supply pressures in kPa, the BPM absolute pressure and the
 * external vent valve opening.
 */
using Obdalio.Core;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.BLL.Controller.Board
{
    public interface ILiveData
    {
        ControllerRunningStatus ControlStatus { get; }

        /// <summary>
        /// 控制压力类型.
        /// </summary>
        PressureType ControllingPressureType { get; }
        int ControlExecutinngProgress { get; }

        double Pressure_kPa { get; }

        double Target_kPa { get; }

        double Supply_kPa { get; }

        double VSupply_kPa { get; }

        /// <summary>
        /// 取全自动BPM压力值，单位是kPa Abs.
        /// </summary>
        double BPMPressure_kPa_Abs { get; }

        /// <summary>
        /// 取外部放空阀开度百分比.
        /// </summary>
        float ExternalVentValveOpendRatio { get; }
    }
}
