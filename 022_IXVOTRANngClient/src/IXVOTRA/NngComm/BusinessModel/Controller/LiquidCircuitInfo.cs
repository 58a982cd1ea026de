/*
 * Plain data object for one set of liquid circuit readings, with no logic. Several readings appear
 * twice, as a display string and as a number (double for the _KPa members, float for the Rpm
 * ones), and nothing here keeps the two in step.
 */
namespace IXVOTRA.NngComm.BusinessModel.Controller
{
    public class LiquidCircuitInfo
    {
        public string PMLText { get; set; }
        public double PML_KPa { get; set; }


        public string PMHText { get; set; }
        public double PMH_KPa { get; set; }

        public string PinText { get; set; }
        public double Pin_KPa { get; set; }

        public string PctlText { get; set; }
        public double Pctl_KPa { get; set; }

        public string VinLText { get; set; }
        public string VoutLText { get; set; }

        public string VinHText { get; set; }
        public string VoutHText { get; set; }

        public bool Viso { get; set; }

        public string PumpOutText { get; set; }
        public float PumpRpm { get; set; }

        public string PumpCurrentText { get; set; }

        public string PistonOutText { get; set; }
        public string PistonPosText { get; set; }
        public float PistonRpm { get; set; }
    }
}
