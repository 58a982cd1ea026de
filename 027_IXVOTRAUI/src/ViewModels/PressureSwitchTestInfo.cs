/*
 * Holds one complete pressure switch test: run settings, measured per-cycle data, derived results
 * and save details. It is stored as JSON inside a database record. CalculateResultData reduces the
 * cycles' high and low switching values into setpoint error, repeatability error and differential
 * gap, each with an out-of-tolerance flag. Export loads a record by id, parses it, and runs Init
 * to rebuild display strings and results. It then writes a CSV file whose separator, line break
 * and BOM come from UserConfig.
 */
using Configuration;
using IXVOTRA.DataCenter.Data.DB;
using IXVOTRA.UI.ViewModels;
using IXVOTRA.UI.Views;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Obdalio.DotNetEx;
using static IXVOTRA.UI.ViewModels.WorkStepViewModel;

namespace IXVOTRA.UI.ViewModels
{
    public class PressureSwitchTestInfo
    {
        public PressureSwitchRunInfo RunInfo { get; set; } = null;
        public PressureSwitchTestData TestData { get; set; } = new PressureSwitchTestData();
        [System.Text.Json.Serialization.JsonIgnore]
        public PressureSwitchResultData ResultData { get; set; }  = new PressureSwitchResultData();
        public PressureSwitchSaveInfo SaveInfo { get; set; } = null;
        public void CalculateResultData()
        {
            // Results are reset first, so missing or empty data leaves a blank result instead of
            // stale values.
            ResultData = new PressureSwitchResultData();
            if (TestData.SetpointDatas == null || TestData.SetpointDatas.Count == 0)
            {
                return;
            }

            // The tolerance text is built from RunInfo.Accuracy's string form.
            ResultData.ToleranceStr = $"±{this.RunInfo.Accuracy}";

            int validCount = 0;
            double highSwitchingValueSum = 0;
            double lowSwitchingValueSum = 0;
            double highSwitchingValueMax = double.NaN;
            double highSwitchingValueMin = double.NaN;
            double lowSwitchingValueMax = double.NaN;
            double lowSwitchingValueMin = double.NaN;
            foreach (var d in TestData.SetpointDatas)
            {
                // A cycle missing either switching value is skipped entirely and not counted.
                if (d.HighSwitchingValue != null && d.LowSwitchingValue != null)
                {
                    var highSwitchingValue = d.HighSwitchingValue.Value; 
                    var lowSwitchingValue = d.LowSwitchingValue.Value;
                    highSwitchingValueSum += highSwitchingValue;
                    lowSwitchingValueSum += lowSwitchingValue;
                    // The first valid pair seeds the max and min values, so the NaN starting
                    // values are never compared.
                    if (validCount == 0)
                    {
                        highSwitchingValueMax = highSwitchingValue;
                        highSwitchingValueMin = highSwitchingValue;
                        lowSwitchingValueMax = lowSwitchingValue;
                        lowSwitchingValueMin = lowSwitchingValue;
                    }
                    else
                    {
                        if (highSwitchingValue.IsGreater(highSwitchingValueMax))
                        {
                            highSwitchingValueMax = highSwitchingValue;
                        }
                        else if (highSwitchingValue.IsLess(highSwitchingValueMin))
                        {
                            highSwitchingValueMin = highSwitchingValue;
                        }
                        if (lowSwitchingValue.IsGreater(lowSwitchingValueMax))
                        {
                            lowSwitchingValueMax = lowSwitchingValue;
                        }
                        else if (lowSwitchingValue.IsLess(lowSwitchingValueMin))
                        {
                            lowSwitchingValueMin = lowSwitchingValue;
                        }
                    }
                    validCount++;
                }
            }
            // If every cycle was incomplete, the result keeps only the tolerance text.
            if (validCount == 0)
            {
                return;
            }
            
            var highSwitchingValueAvg = highSwitchingValueSum / validCount;
            var lowSwitchingValueAvg = lowSwitchingValueSum / validCount;
            // The action type picks which average is compared with the setpoint: high switching
            // values for High, low switching values otherwise.
            var switchValue = this.RunInfo.SwitchActionType == Obdalio.Core.Switch.SwitchActionTypeByValue.High ? highSwitchingValueAvg : lowSwitchingValueAvg;

            ResultData.SetpointError = switchValue - this.RunInfo.GetSetpoint();
            // The error is expressed as a percent of span; an error of 0.5 on a span of 100 gives
            // 0.5.
            ResultData.SetpointErrorPercent = ResultData.SetpointError / this.RunInfo.GetRange().Span * 100;
            ResultData.SetpointErrorPercentStr = ResultData.SetpointErrorPercent.ToString(3, false) + "%";
            // The error is out of tolerance when its absolute value exceeds the absolute accuracy
            // derived from the range.
            ResultData.SetpointErrorIsOutOfTolerance = Math.Abs(ResultData.SetpointError).IsGreater(this.RunInfo.Accuracy.GetAccuracyAbsValue(this.RunInfo.GetRange()));

            var highSwitchingValueMaxMinDiff = Math.Abs(highSwitchingValueMax - highSwitchingValueMin);
            var lowSwitchingValueMaxMinDiff = Math.Abs(lowSwitchingValueMax - lowSwitchingValueMin);
            // Repeatability is the larger of the two spreads. For example, highs of 10.1, 10.3 and
            // 10.2 spread by 0.2, lows of 8.0 and 8.1 spread by 0.1, giving 0.2.
            ResultData.RepeatabilityError = Math.Max(highSwitchingValueMaxMinDiff, lowSwitchingValueMaxMinDiff);
            ResultData.RepeatabilityErrorPercent = ResultData.RepeatabilityError / this.RunInfo.GetRange().Span * 100;
            ResultData.RepeatabilityErrorPercentStr = ResultData.RepeatabilityErrorPercent.ToString(3, false) + "%";
            ResultData.RepeatabilityErrorIsOutOfTolerance = Math.Abs(ResultData.RepeatabilityError).IsGreater(this.RunInfo.Accuracy.GetAccuracyAbsValue(this.RunInfo.GetRange()));

            // For example, an average high of 10.2 and an average low of 8.05 give a gap of 2.15.
            ResultData.DifferentialGap = highSwitchingValueAvg - lowSwitchingValueAvg;
            ResultData.DifferentialGapStr = ResultData.DifferentialGap.ToString(TestData.Decimals, true);
            // The gap error is measured from the violated bound. A gap of 2.15 with bounds 3 to 5
            // gives -0.85; a gap inside the bounds gives 0.
            if (ResultData.DifferentialGap.IsLess(this.RunInfo.GetDifferentialGapLower()))
            {
                ResultData.DifferentialGapIsOutOfTolerance = true;
                ResultData.DifferentialGapError = ResultData.DifferentialGap - this.RunInfo.GetDifferentialGapLower();
            }
            else if (ResultData.DifferentialGap.IsGreater(this.RunInfo.GetDifferentialGapUpper()))
            {
                ResultData.DifferentialGapIsOutOfTolerance = true;
                ResultData.DifferentialGapError = ResultData.DifferentialGap - this.RunInfo.GetDifferentialGapUpper();
            }
            else
            {
                ResultData.DifferentialGapIsOutOfTolerance = false;
                ResultData.DifferentialGapError = 0;
            }
            ResultData.DifferentialGapErrorStr = ResultData.DifferentialGapError.ToString(TestData.Decimals, true);
        }
        
        public void Init()
        {
            // RunInfo is formatted before TestData, whose formatting takes RunInfo, and results
            // are computed after both. SaveInfo must be set here.
            this.RunInfo.Format();
            this.TestData.Format(this.RunInfo);
            this.CalculateResultData();

            this.SaveInfo.Format();
        }

        public static PressureSwitchTestInfo Parse(DBPressureSwitchTestInfo dbTestInfo)
        {
            try
            {
                // Any deserialization failure returns null, which Export checks.
                return JsonConvert.DeserializeObject<PressureSwitchTestInfo>(dbTestInfo.Content);
            }
            catch 
            { 
                return null;
            }
        }

        public DBPressureSwitchTestInfo ConvertToDB()
        {
            try
            {
                var dbTestInfo = new DBPressureSwitchTestInfo();
                // Each call creates a new GUID, so converting the same test twice gives two
                // records with different IDs.
                dbTestInfo.ID = Guid.NewGuid().ToString();
                dbTestInfo.Content = JsonConvert.SerializeObject(this);
                return dbTestInfo;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns false when the record is missing, fails to parse, or the file cannot be written.
        /// </summary>
        public static bool Export(string id, string destPath)
        {
            var dbTestInfo = DBPressureSwitchTestInfo.GetByID(id);
            if (dbTestInfo == null)
            {
                return false;
            }

            var testInfo = Parse(dbTestInfo);
            if (testInfo == null)
            {
                return false;
            }

            testInfo.Init();

            return testInfo.SaveToCSVFile(destPath);
        }

        private const string PRESSURE_SWITCH_TEST_CSV_FOLDER_NAME = "PressureSwitchTest";
        private bool SaveToCSVFile(string destPath)
        {
            try
            {
                var csvStr = GetCSVStr();

                // Files go into a PressureSwitchTest subfolder of destPath, which is created when
                // absent.
                var filePath = Path.Combine(destPath, PRESSURE_SWITCH_TEST_CSV_FOLDER_NAME);
                if (!Directory.Exists(filePath))
                {
                    Directory.CreateDirectory(filePath);
                }
                var fileFullPath = Path.Combine(filePath, GetCSVFileName());
                // An existing file with the same name is deleted and replaced.
                if (File.Exists(fileFullPath))
                {
                    File.Delete(fileFullPath);
                }
                File.WriteAllText(fileFullPath, csvStr, new UTF8Encoding(UserConfig.Instance.CSVWithBOM));

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Rows are written in order: save details, run settings, an optional custom-unit row, the
        /// results, then a cycle table header and one row per cycle. Each row holds label and value
        /// pairs.
        /// </summary>
        private string GetCSVStr()
        {
            var stringBuilder = new StringBuilder();

            var lan = LanguageHelper.LanguageResource;

            this.Append(stringBuilder, lan["ConfigName"], true);
            this.Append(stringBuilder, this.SaveInfo.Name);
            this.Append(stringBuilder, lan["LAN_Operator"]);
            this.Append(stringBuilder, this.SaveInfo.Operator);
            this.Append(stringBuilder, lan["LAN_ProductInfo_Model"]);
            this.Append(stringBuilder, this.SaveInfo.Model);
            this.Append(stringBuilder, lan["LAN_ProductInfo_SN"]);
            this.Append(stringBuilder, this.SaveInfo.SN);
            this.Append(stringBuilder, lan["LAN_EnvironmentTemperature"]);
            this.Append(stringBuilder, this.SaveInfo.TemperatureStr_WithUnit);
            this.Append(stringBuilder, lan["LAN_EnvironmentHumidity"]);
            this.Append(stringBuilder, this.SaveInfo.HumidityStr_WithUnit);
            this.Append(stringBuilder, lan["LAN_Remark"]);
            this.Append(stringBuilder, this.SaveInfo.Remark);
            this.AppendLineBreak(stringBuilder);

            this.Append(stringBuilder, lan["LAN_InstrumentRange"], true);
            this.Append(stringBuilder, this.RunInfo.RangeStr);
            this.Append(stringBuilder, lan["LAN_PressureType"]);
            this.Append(stringBuilder, ApplicationLanguageHelper.GetPTypeLanguage(this.RunInfo.PType));
            this.Append(stringBuilder, lan["LAN_SwitchCategory"]);
            this.Append(stringBuilder, this.RunInfo.GetSwitchCategoryLanguage());
            this.Append(stringBuilder, lan["LAN_SwitchActionType"]);
            this.Append(stringBuilder, this.RunInfo.GetSwitchActionTypeLanguage());
            this.Append(stringBuilder, lan["LAN_SetPoint"]);
            this.Append(stringBuilder, this.RunInfo.SetpointStr_WithUnit);
            this.Append(stringBuilder, lan["LAN_DifferentialGapRange"]);
            this.Append(stringBuilder, this.RunInfo.DifferentialGapRangeStr);
            this.Append(stringBuilder, lan["LAN_Accuracy"]);
            this.Append(stringBuilder, this.RunInfo.Accuracy.ToString());
            this.Append(stringBuilder, lan["LAN_CycleCount"]);
            this.Append(stringBuilder, this.RunInfo.CycleCount.ToString());
            this.AppendLineBreak(stringBuilder);

            // The custom-unit row appears only when the run uses a custom unit.
            if (this.RunInfo.IsCustomUnit())
            {
                this.Append(stringBuilder, lan["LAN_CustomUnit"], true);
                this.Append(stringBuilder, this.RunInfo.CustomUnit.Name);
                this.Append(stringBuilder, lan["LAN_BaseUnit"]);
                this.Append(stringBuilder, this.RunInfo.CustomUnit.RefUnitName);
                this.Append(stringBuilder, lan["LAN_Coefficient"]);
                this.Append(stringBuilder, this.RunInfo.CustomUnit.Factor.ToString(15, false));
                this.AppendLineBreak(stringBuilder);
            }

            this.Append(stringBuilder, lan["LAN_SetpointError"], true);
            this.Append(stringBuilder, ResultData.SetpointErrorPercentStr);
            this.Append(stringBuilder, lan["LAN_RepeatabilityError"]);
            this.Append(stringBuilder, ResultData.RepeatabilityErrorPercentStr);
            this.Append(stringBuilder, lan["LAN_DifferentialGap"]);
            this.Append(stringBuilder, ResultData.DifferentialGapStr);
            this.Append(stringBuilder, lan["LAN_DifferentialGapError"]);
            this.Append(stringBuilder, ResultData.DifferentialGapErrorStr);
            this.AppendLineBreak(stringBuilder);

            this.Append(stringBuilder, lan["LAN_Cycle"], true);
            // Only the header labels depend on the action type; each cycle row always writes
            // SetValueStr and ResetValueStr.
            if (this.RunInfo.SwitchActionType == Obdalio.Core.Switch.SwitchActionTypeByValue.High)
            {
                this.Append(stringBuilder, lan["LAN_HighSwitchingSetValueText"]);
                this.Append(stringBuilder, lan["LAN_HighSwitchingResetValueText"]);
            }
            else
            {
                this.Append(stringBuilder, lan["LAN_LowSwitchingSetValueText"]);
                this.Append(stringBuilder, lan["LAN_LowSwitchingResetValueText"]);
            }
            this.AppendLineBreak(stringBuilder);
            foreach (var d in this.TestData.SetpointDatas)
            {
                Append(stringBuilder, d.CycleNumber.ToString(), true);
                Append(stringBuilder, d.SetValueStr);
                Append(stringBuilder, d.ResetValueStr);
                AppendLineBreak(stringBuilder);
            }

            return stringBuilder.ToString();
        }

        private string GetCSVFileName()
        {
            // The file name joins the save name, operator and local execution time.
            var localDateTime = DateTimeHelper.Format_Local_FileName(this.SaveInfo.ExecuteDateTime);
            return $"{this.SaveInfo.Name}_{this.SaveInfo.Operator}_{localDateTime}.csv"; 
        }

        /// <summary>
        /// A separator goes before every field except the first on a line; with ";" the fields A, B
        /// and C become "A;B;C".
        /// </summary>
        private void Append(StringBuilder stringBuilder, string data, bool isLineFirst = false)
        {
            if (!isLineFirst)
            {
                stringBuilder.Append(UserConfig.Instance.CSVListSeparator);
            }
            stringBuilder.Append(data);
        }

        private void AppendLineBreak(StringBuilder stringBuilder)
        {
            stringBuilder.Append(UserConfig.Instance.CSVLineBreak);
        }
    }
}
