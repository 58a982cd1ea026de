using Obdalio.Core;

namespace Obdalio.Business.PressureModule.Commands
{
    /// <summary>
    /// The command set for a module model.
    /// </summary>
    public static class TelveriaPressureModuleCommandsFactory
    {
        /// <summary>
        /// Quartz sensors (CDP) get the commands of their work mode too.
        /// </summary>
        public static TelveriaPressureModuleCommands GetCommands(TelveriaPressureModuleFeature feature, PMCommParams commParams)
        {
            if (feature.IsQuartzSensor)
                return new CDPMCommands(feature, commParams);
            return new TelveriaPressureModuleCommands(feature, commParams);
        }

        /// <summary>
        /// Hyphens in the category become underscores before a case-insensitive parse; anything else is
        /// Unkown.
        /// </summary>
        public static TelveriaPressureModelCategory ParsePressureModelCategory(XVersion version)
        {
            if (XVersion.IsValid(version) && !string.IsNullOrEmpty(version.Category))
            {
                var name = version.Category.Replace("-", "_");
                foreach (TelveriaPressureModelCategory category in Enum.GetValues(typeof(TelveriaPressureModelCategory)))
                {
                    if (string.Equals(category.ToString(), name, StringComparison.OrdinalIgnoreCase))
                        return category;
                }
            }
            return TelveriaPressureModelCategory.Unkown;
        }
    }
}
