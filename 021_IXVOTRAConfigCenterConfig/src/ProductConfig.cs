using System.Collections.Generic;
using IXVOTRA.Common.Enum;
using Obdalio.Core;

namespace IXVOTRA.ConfigCenter.Config
{
    /// <summary>
    /// What the product offers (manufacturer settings): languages, apps, pressure types, options.
    /// </summary>
    public class ProductFeatureConfig
    {
        public bool IsSupportPressureTypeChange { get; set; } = true;
        public PressureType DefaultPressureType { get; set; } = PressureType.G;
        public string Language { get; set; } = "en-US";
        public bool IsCustomLanguage { get; set; } = false;
        public List<string> Languages { get; set; } = new List<string> { "en-US", "zh-CN" };
        /// <summary>Diagnosis codes users must always see.</summary>
        public List<int> ImportanceUsersDiagnosis { get; set; } = new List<int>();
        public List<AppName> AppList { get; set; } = new List<AppName>();
        /// <summary>Set by a factory reset request; the program wipes its data at the next start.</summary>
        public bool IsFactoryRequestFlagSet { get; set; } = false;
        public Const850Config Const850Config { get; set; } = new Const850Config();
    }

    public class ProductInfoConfig
    {
        public string FactoryName { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Tag { get; set; } = string.Empty;
        public string SN { get; set; } = string.Empty;
        public string Model { get; set; } = string.Empty;
        public string BoardID { get; set; } = string.Empty;
        public string ManufactureDate { get; set; } = string.Empty;
        public string ExfactoryDate { get; set; } = string.Empty;
    }
}
