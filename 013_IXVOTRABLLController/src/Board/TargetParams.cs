/*
 * Holds a control target both as entered (value, unit, pressure type) and in internal kPa,
 * together with the current and previous TargetSettings. Conversions go through Board, so Board
 * has to be set before UpdateNominalPressure or ResetToVent runs, and ResetToVent also needs
 * NominalTargetPressureUnit already set.
 */
using Obdalio.Core;
using Obdalio.Business.Pressure;

namespace IXVOTRA.BLL.Controller.Board
{
    public class TargetParams
    {
        public double NominalTargetPressure { get; set; }
        public PressureUnit NominalTargetPressureUnit { get; set; }
        /// <summary>
        /// 输入的控制点的压力类型.
        /// </summary>
        public PressureType PType { get; set; }

        public double NominalTargetPressure_kPa { get; set; }
        public double InternalTargetPressure_KPa { get; set; }
        public double InternalTargetPressure_kPa_FromLivedata { get; set; }
        public TargetSettings TargetSettings { get; set; }
        public TargetSettings LastTargetSettings { get; set; }
        public ControlBoard Board { get; set; }

        public TargetParams()
        {
            // Both properties start as the same instance, so a change made through one shows
            // through the other until either is reassigned.
            this.TargetSettings = this.LastTargetSettings = new TargetSettings();
        }

        public void UpdateNominalPressure(PressureUnit pUnit, double nominalPressure)
        {
            // A null or empty unit or a NaN value is ignored, and all three nominal fields keep
            // their previous values.
            if (pUnit == null || pUnit.Id == Unit.Empty.Id ||
                double.IsNaN(nominalPressure)) return;

            NominalTargetPressure = nominalPressure;
            NominalTargetPressureUnit = pUnit;
            NominalTargetPressure_kPa = Board.UnitConvertToKPa(NominalTargetPressure, NominalTargetPressureUnit);
        }

        /// <summary>
        /// 设置target到大气压.
        /// </summary>
        /// <param name="isLiquid"></param>
        /// <param name="pFuncItem"></param>
        /// <param name="atmosphere_kPa_Abs"></param>
        public void ResetToVent(bool isLiquid, PressureFunctionalItem pFuncItem, double atmosphere_kPa_Abs)
        {
            // The vent target is atmosphere itself for an absolute target and 0 for any other
            // type, e.g. 101.3 kPa abs versus 0 kPa gauge.
            if (PType == PressureType.Absolute)
            {
                InternalTargetPressure_KPa = atmosphere_kPa_Abs;
            }
            else
            {
                InternalTargetPressure_KPa = 0.0;
            }

            //自动逆向修正
            NominalTargetPressure_kPa = ControllerHelper.CalculateForwardCorrectedValue_kPa_ForHeightAndTare(isLiquid, PType, pFuncItem, InternalTargetPressure_KPa, atmosphere_kPa_Abs);

            // The corrected kPa value is converted back into the entered unit so both nominal
            // fields agree.
            NominalTargetPressure = Board.UnitConvertFromKPa(NominalTargetPressure_kPa, NominalTargetPressureUnit);
        }

        private void UpdateTargetByPressureType(PressureType destPType)
        {
            if (PType == destPType) return;

            bool isUpdated = false;
            if (destPType == PressureType.Absolute && PType != PressureType.Absolute)
            {
                isUpdated = true;
                NominalTargetPressure_kPa += 100.0;
                InternalTargetPressure_KPa += 100.0;
            }
            else if (destPType != PressureType.Absolute && PType == PressureType.Absolute)
            {
                isUpdated = true;
                NominalTargetPressure_kPa -= 100.0;
                InternalTargetPressure_KPa -= 100.0;
            }

            PType = destPType;

            if (isUpdated)
            {
                NominalTargetPressure =
                    Board.UnitConvertFromKPa(NominalTargetPressure_kPa, NominalTargetPressureUnit);
            }
        }
    }
}
