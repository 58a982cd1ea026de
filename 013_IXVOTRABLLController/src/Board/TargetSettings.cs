/*
 * Parameters for one control command: nominal target and unit, internal kPa target, zero point
 * strategy, slew rate and whether control starts.
 */
using IXVOTRA.Common.Enum;

namespace IXVOTRA.BLL.Controller.Board
{
    public class TargetSettings
    {
        public double NominalTargetPressure { get; set; }
        public Obdalio.Core.PressureUnit NominalTargetPressureUnit { get; set; }

        public double InternalTargetPressure_kPa { get; set; }

        public ZeroPointControlStrategy ZeroPointCtrlStrategy { get; set; }
        public SlewRateOption ControlSlewRate { get; set; }

        //是否启动压力控制
        public bool IsStartControl { get; set; }

        public TargetSettings()
        {
            // NaN marks that no internal target has been given; the default also uses no zero
            // point strategy, starts control and takes a new SlewRateOption.
            InternalTargetPressure_kPa = double.NaN;
            ZeroPointCtrlStrategy = ZeroPointControlStrategy.None;
            IsStartControl = true;

            //取设置界面上的默认速率
            ControlSlewRate = new SlewRateOption();
        }

        public TargetSettings(double headHeightCorrectionValue_kPa, ZeroPointControlStrategy zeroPointStrategy, 
            SlewRateOption slewRateOption, bool isStartControl)
        {
            // The head height corrected value becomes the internal target; the nominal value and
            // unit are left unset.
            InternalTargetPressure_kPa = headHeightCorrectionValue_kPa;
            ZeroPointCtrlStrategy = zeroPointStrategy;
            ControlSlewRate = slewRateOption;
            IsStartControl = isStartControl;
        }

        /// <summary>
        /// Same as the full constructor with no zero point strategy and control started.
        /// </summary>
        public TargetSettings(double headHeightCorrectionValue_kPa, SlewRateOption slewRateOption) :
            this(headHeightCorrectionValue_kPa, 
             ZeroPointControlStrategy.None, slewRateOption, true)
        {
        }
    }
}
