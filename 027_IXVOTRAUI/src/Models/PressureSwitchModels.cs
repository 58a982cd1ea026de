/*
 * Holds the settings, recorded cycles, results and record details of a pressure switch test. The
 * last settings and the user's own accuracies are saved as JSON in the per-user custom config
 * folder. PressureSwitchRunInfo keeps its limits as text and parses them on demand through
 * ParseValue, so text that does not parse reads as NaN. Its Format methods fill the ...Str display
 * properties, as the Format methods of PressureSwitchTestData and PressureSwitchSaveInfo do for
 * theirs; each must be called again after the source values change. Loading falls back to defaults
 * on a missing or unreadable file, while saving lets file errors propagate.
 */
using IXVOTRA.Common;
using Newtonsoft.Json;
using Obdalio.Business;
using Obdalio.Core;
using Obdalio.Core.Switch;
using Obdalio.DotNetEx;

namespace IXVOTRA.UI
{
    /// <summary>Settings of a pressure switch test: range, set point, dead band, accuracy, cycles.</summary>
    public class PressureSwitchRunInfo
    {
        /// <summary>
        /// A single fixed file that both LoadFromLast and SaveToLast use, so only one set of last
        /// settings is kept.
        /// </summary>
        private static readonly string LastPath = Path.Combine(ConfigDefine.ConfigPath_Current_User_Custom, "PressureSwitchRunInfo.json");

        public SwitchCategory SwitchCategory { get; set; } = SwitchCategory.DualSwitch;
        public SwitchActionTypeByValue SwitchActionType { get; set; }
        /// <summary>
        /// A new instance describes a dual switch in kPa with pressure type G, range 0 to 100, set
        /// point 50, one cycle and no accuracy chosen.
        /// </summary>
        public int UnitId { get; set; } = PressureUnit.kPa.Id;
        public PressureType PType { get; set; } = PressureType.G;
        public ApplicationCustomUnit CustomUnit { get; set; }
        public string LRVStr { get; set; } = "0";
        public string URVStr { get; set; } = "100";
        public string SetpointStr { get; set; } = "50";
        public string DifferentialGapLowerStr { get; set; } = "0";
        public string DifferentialGapUpperStr { get; set; } = "100";
        /// <summary>Accuracy as a fraction of the span; NaN until chosen.</summary>
        public double AccuracyValue { get; set; } = double.NaN;
        public ushort CycleCount { get; set; } = 1;
        public string RangeStr { get; set; }
        public string DifferentialGapRangeStr { get; set; }
        public string SetpointStr_WithUnit { get; set; }
        public string UnitStr { get; set; }
        public string AccuracyStr { get; set; }

        /// <summary>
        /// Left out of JSON because it is rebuilt from AccuracyValue on every read. The value is
        /// scaled by 100, so 0.0025 gives a full-span accuracy of 0.25; a NaN AccuracyValue still
        /// builds an object, carrying NaN.
        /// </summary>
        [JsonIgnore]
        public TAccuracy Accuracy => new TSingleAccuracy(AccuracyCategory.Fullspan, AccuracyValue * 100, 3);

        /// <summary>
        /// Each getter parses the stored text afresh, so an unparsable limit comes back as NaN
        /// rather than throwing.
        /// </summary>
        public double GetLRV() => LRVStr.ParseValue();
        public double GetURV() => URVStr.ParseValue();
        public double GetSetpoint() => SetpointStr.ParseValue();
        public double GetDifferentialGapLower() => DifferentialGapLowerStr.ParseValue();
        public double GetDifferentialGapUpper() => DifferentialGapUpperStr.ParseValue();
        /// <summary>
        /// A custom unit takes precedence over UnitId for the displayed name; without one, a null
        /// result from GetUnit gives a null name through the null-conditional.
        /// </summary>
        public bool IsCustomUnit() => CustomUnit != null;
        public Unit GetUnit() => Units.GetUnitById(UnitId);
        public string GetUnitName() => IsCustomUnit() ? CustomUnit.Name : GetUnit()?.Name;
        /// <summary>
        /// The range uses the unit found by UnitId even when a custom unit is set, together with
        /// the parsed LRV and URV and the current Accuracy.
        /// </summary>
        public TRange GetRange() => new TRange("", GetUnit(), GetLRV(), GetURV(), 7, Accuracy, null);

        /// <summary>
        /// Keys are "LAN_" plus the category name, and "LAN_SwitchActionType_" plus the action type
        /// name.
        /// </summary>
        public string GetSwitchCategoryLanguage() => Configuration.LanguageHelper.LanguageResource["LAN_" + SwitchCategory];
        public string GetSwitchActionTypeLanguage() => Configuration.LanguageHelper.LanguageResource["LAN_SwitchActionType_" + SwitchActionType];

        /// <summary>
        /// With the defaults this gives "0 ~ 100 " followed by the unit name; the text is used as
        /// typed, not rebuilt from the parsed numbers.
        /// </summary>
        public void FormatRangeStr() => RangeStr = $"{LRVStr} ~ {URVStr} {GetUnitName()}";
        public void FormatDifferentialGapRangeStr() => DifferentialGapRangeStr = $"{DifferentialGapLowerStr} ~ {DifferentialGapUpperStr} {GetUnitName()}";
        public void FormatSetpointStr_WithUnit(string setpoint) => SetpointStr_WithUnit = $"{setpoint} {GetUnitName()}";
        public void FormatUnitStr() => UnitStr = GetUnitName();
        /// <summary>
        /// A NaN accuracy gives an empty string instead of the text of an accuracy built from NaN.
        /// </summary>
        public void FormatAccuracy() => AccuracyStr = double.IsNaN(AccuracyValue) ? "" : Accuracy.ToString();

        /// <summary>
        /// Refreshes every display string from the current text, unit and accuracy; none of them
        /// update by themselves when those change.
        /// </summary>
        public void Format()
        {
            FormatRangeStr();
            FormatDifferentialGapRangeStr();
            FormatSetpointStr_WithUnit(SetpointStr);
            FormatUnitStr();
            FormatAccuracy();
        }

        /// <summary>
        /// A JSON round trip yields a separate copy, with a new CustomUnit object, so editing the
        /// clone leaves this instance unchanged; only properties Json.NET serializes are carried
        /// over.
        /// </summary>
        public PressureSwitchRunInfo Clone() => JsonConvert.DeserializeObject<PressureSwitchRunInfo>(JsonConvert.SerializeObject(this));

        /// <summary>The settings of the last test, or defaults when there is none.</summary>
        public static PressureSwitchRunInfo LoadFromLast()
        {
            // Any failure to read or parse is swallowed and defaults are returned, and a file
            // holding JSON null also yields defaults through the ?? operator.
            try
            {
                if (File.Exists(LastPath))
                    return JsonConvert.DeserializeObject<PressureSwitchRunInfo>(File.ReadAllText(LastPath)) ?? new PressureSwitchRunInfo();
            }
            catch (Exception) { }
            return new PressureSwitchRunInfo();
        }

        public void SaveToLast()
        {
            // CreateDirectory does nothing when the folder already exists; write errors are not
            // caught here.
            Directory.CreateDirectory(Path.GetDirectoryName(LastPath));
            File.WriteAllText(LastPath, JsonConvert.SerializeObject(this));
        }
    }

    /// <summary>One cycle's switching values.</summary>
    public class PressureSwitchSetpointData
    {
        public int CycleNumber { get; set; }
        public double? HighSwitchingValue { get; set; }
        public double? LowSwitchingValue { get; set; }
        public string SetValueStr { get; set; }
        public string ResetValueStr { get; set; }
    }

    /// <summary>The recorded cycles of a test.</summary>
    public class PressureSwitchTestData
    {
        public int Decimals { get; set; } = 3;
        public List<PressureSwitchSetpointData> SetpointDatas { get; set; } = new List<PressureSwitchSetpointData>();

        /// <summary>Writes each cycle's set and reset values as text; which is which follows the action type.</summary>
        public void Format(PressureSwitchRunInfo runInfo)
        {
            // Only SwitchActionTypeByValue.High puts the high switching value in the set column;
            // every other action type swaps the two. For a high action with high 52.1 and low
            // 48.3, SetValueStr comes from 52.1 and ResetValueStr from 48.3, each formatted with
            // Decimals.
            bool high = runInfo.SwitchActionType == SwitchActionTypeByValue.High;
            foreach (var d in SetpointDatas)
            {
                // A cycle with no recorded value gets an empty string for that column.
                d.SetValueStr = (high ? d.HighSwitchingValue : d.LowSwitchingValue)?.ToString(Decimals, true) ?? "";
                d.ResetValueStr = (high ? d.LowSwitchingValue : d.HighSwitchingValue)?.ToString(Decimals, true) ?? "";
            }
        }
    }

    /// <summary>Results computed from the cycles.</summary>
    public class PressureSwitchResultData
    {
        public string ToleranceStr { get; set; }
        public double SetpointError { get; set; }
        public double SetpointErrorPercent { get; set; }
        public string SetpointErrorPercentStr { get; set; }
        public bool SetpointErrorIsOutOfTolerance { get; set; }
        public double RepeatabilityError { get; set; }
        public double RepeatabilityErrorPercent { get; set; }
        public string RepeatabilityErrorPercentStr { get; set; }
        public bool RepeatabilityErrorIsOutOfTolerance { get; set; }
        public double DifferentialGap { get; set; }
        public string DifferentialGapStr { get; set; }
        public double DifferentialGapError { get; set; }
        public string DifferentialGapErrorStr { get; set; }
        public bool DifferentialGapIsOutOfTolerance { get; set; }
    }

    /// <summary>Who ran a test, on what, and in what conditions.</summary>
    public class PressureSwitchSaveInfo
    {
        public string Name { get; set; }
        public string Operator { get; set; }
        public string Model { get; set; }
        public string SN { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// NaN marks a condition that was not entered; Format then leaves its text empty.
        /// </summary>
        public double Temperature { get; set; } = double.NaN;
        public double Humidity { get; set; } = double.NaN;
        public DateTime ExecuteDateTime { get; set; } = DateTime.Now;
        public string TemperatureStr_WithUnit { get; set; }
        public string HumidityStr_WithUnit { get; set; }

        public void Format()
        {
            // Otherwise the number is appended in the current culture's default format; for
            // example, 23.5 gives "23.5 °C" and 45 gives "45 %RH".
            TemperatureStr_WithUnit = double.IsNaN(Temperature) ? "" : Temperature + " °C";
            HumidityStr_WithUnit = double.IsNaN(Humidity) ? "" : Humidity + " %RH";
        }
    }

    /// <summary>An accuracy offered for a test, in percent of span.</summary>
    public class PressureSwitchAccuracyModel : ObservableObject
    {
        public double Accuracy { get; set; }
        public bool IsCustom { get; }
        /// <summary>
        /// The plain number followed by a percent sign; for example, 0.25 gives "0.25%".
        /// </summary>
        public string AccuracyStr => Accuracy + "%";

        public PressureSwitchAccuracyModel(double accuracy, bool isCustom)
        {
            Accuracy = accuracy;
            IsCustom = isCustom;
        }
    }

    public static class PressureSwitchConstant
    {
        /// <summary>
        /// Nine fixed accuracy values, from 0.05 up to 2.5.
        /// </summary>
        public static readonly double[] PRESSURE_SWITCH__ACCURACIES = { 0.05, 0.1, 0.2, 0.25, 0.5, 1, 1.5, 2, 2.5 };
    }

    /// <summary>The user's own accuracies, kept in the user settings folder.</summary>
    public class PressureSwitchCustomAccuracy
    {
        private static readonly string FilePath = Path.Combine(ConfigDefine.ConfigPath_Current_User_Custom, "PressureSwitchCustomAccuracy.json");

        /// <summary>
        /// Starts as an empty array, so a new instance, or a file without this property, gives a
        /// non-null array.
        /// </summary>
        public double[] CustomAccuracies { get; set; } = new double[0];

        /// <summary>
        /// Same fallbacks as LoadFromLast: a missing, unreadable or null file gives an empty set.
        /// </summary>
        public static PressureSwitchCustomAccuracy Load()
        {
            try
            {
                if (File.Exists(FilePath))
                    return JsonConvert.DeserializeObject<PressureSwitchCustomAccuracy>(File.ReadAllText(FilePath)) ?? new PressureSwitchCustomAccuracy();
            }
            catch (Exception) { }
            return new PressureSwitchCustomAccuracy();
        }

        /// <summary>
        /// Creates the folder if needed; write errors are not caught.
        /// </summary>
        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(this));
        }
    }
}
