/*
 * Holds one resolved setpoint range: its pressure type and unit, its decimal places, the range
 * with and without setpoint limits, and the alarm bounds. The constructor orders each of the three
 * lower/upper pairs on its own. Two read-only properties build the display and communication unit
 * text from the type and the unit.
 */
using IXVOTRA.BLL.Controller.Board;
using IXVOTRA.Common.Helper;
using Obdalio.Business;
using Obdalio.Business.Pressure;
using Obdalio.DotNetEx;

namespace IXVOTRA.BLL.Controller.Calculator
{
    public static partial class SetpointRangeCalculator
    {
        public struct SetpointRangeInfo
        {
            public Obdalio.Core.PressureType PType { get;set; }
            public Obdalio.Core.PressureUnit PUnit { get;set; }
            /// <summary>
            /// Unlike the other properties, Decimals can be set only through the constructor.
            /// </summary>
            public int Decimals { get; private set; }

            public double Lrv { get;set; }
            public double Urv { get;set; }
                       
            /// <summary>
            /// The range before setpoint limits apply; CalculateSetpointRange fills it with the
            /// setpoint range already narrowed to the pump ability.
            /// </summary>
            public double LrvWithoutSetpointLimit { get;set; }

            public double UrvWithouSetpointLimit { get;set; }

            /// <summary>
            /// CalculateSetpointRange passes negative and positive infinity for the alarm bounds
            /// when no setpoint limits are enabled.
            /// </summary>
            public double Alarm_Lrv { get;set; }

            public double Alarm_Urv { get;set; }

            public string PressureUnitName
            {
                get
                {
                    // An absolute pressure in a unit whose PUnitType is FSU gets a ".a" suffix on
                    // its name; every other combination returns the name unchanged.
                    if (PType == Obdalio.Core.PressureType.A && PUnit.PUnitType == Obdalio.Core.PressureUnitType.FSU)
                    {
                        return $"{PUnit.Name}.a";
                    }
                    else
                    {
                        return PUnit.Name;
                    }
                }
            }

            public string PressureUnitCommunicationText
            {
                get
                {
                    if (PType == Obdalio.Core.PressureType.A && PUnit.PUnitType == Obdalio.Core.PressureUnitType.FSU)
                    {
                        return $"{PUnit.CommunicationName}.a";
                    }
                    else
                    {
                        return PUnit.CommunicationName;
                    }
                }
            }

            /// <summary>
            /// this() zero-initialises every backing field first, so the struct is fully assigned
            /// before the property setters below run.
            /// </summary>
            public SetpointRangeInfo(Obdalio.Core.PressureType pType,Obdalio.Core.PressureUnit pUnit, int decimals, double lrv, double urv,
                double lrv_NoSetpointLimit,double urv_NoSetpointLimit,double alarm_lrv,double alarm_urv) : 
                this()
            {
                PType = pType;
                PUnit = pUnit;
                Decimals = decimals;

                // A pair is swapped only when both ends are numbers and in reverse order. If
                // either end is NaN, the pair is kept as given: (5, 2) becomes 2..5, but (NaN, 2)
                // stays as it is.
                if (!double.IsNaN(lrv) && !double.IsNaN(urv) && 
                    lrv > urv)
                {
                    Lrv = urv;
                    Urv = lrv;
                }
                else
                {
                    Lrv = lrv;
                    Urv = urv;
                }

                if (!double.IsNaN(lrv_NoSetpointLimit) && !double.IsNaN(urv_NoSetpointLimit) && 
                     lrv_NoSetpointLimit > urv_NoSetpointLimit)
                {
                    LrvWithoutSetpointLimit = urv_NoSetpointLimit;
                    UrvWithouSetpointLimit = lrv_NoSetpointLimit;
                }
                else
                {
                    LrvWithoutSetpointLimit = lrv_NoSetpointLimit;
                    UrvWithouSetpointLimit = urv_NoSetpointLimit;
                }

                if(!double.IsNaN(alarm_lrv) && !double.IsNaN(alarm_urv) && alarm_lrv > alarm_urv)
                {
                    Alarm_Lrv = alarm_urv;
                    Alarm_Urv = alarm_lrv;
                }
                else
                {
                    Alarm_Lrv = alarm_lrv;
                    Alarm_Urv = alarm_urv;
                }
            }

        }
    }
}
