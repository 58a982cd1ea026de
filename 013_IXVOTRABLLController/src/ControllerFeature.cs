/*
 * Exposes selected pump settings of a ControllerFeatureConfig through read-only properties. These
 * read the config on every access, so later changes to that instance show up here.
 */
namespace IXVOTRA.BLL.Controller
{
    public class ControllerFeature
    {
        public ControllerFeatureConfig FeatureConfig { get; private set; }
        public bool IPMHEnable { get { return FeatureConfig.IPMHEnable; } }
        public bool IPMLEnable { get { return FeatureConfig.IPMLEnable; } }
        public double InternalpumpVacuumabilityAbs_kPa { get { return FeatureConfig.InternalPumpVacuumabilityAbs_kPa; } }
        public double InternalpumpHighabilityAbs_kPa { get { return FeatureConfig.InternalPumpHighabilityAbs_kPa; } }

        public ControllerFeature(ControllerFeatureConfig ctrlFeatureConfig)
        {
            FeatureConfig = ctrlFeatureConfig;
        }
    }
}
