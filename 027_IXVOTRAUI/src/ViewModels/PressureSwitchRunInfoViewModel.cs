/*
 * Edits the run settings of a pressure switch test before measuring: range and unit, setpoint,
 * differential gap range, accuracy, and option lists for pressure type, switch category, action
 * type and cycle count. It works on a clone of either the test's own RunInfo or the last-used
 * settings, so the source object is untouched until NextStep assigns the clone back. Each edit
 * opens a modal keyboard or window. On confirm, it updates string fields and calls the matching
 * RunInfo Format methods to refresh the display strings. NextStep rejects a NaN accuracy, saves
 * the settings as last-used, and closes with true only if the range selection window is confirmed.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using MaterialDesignThemesBase;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Obdalio.Business;
using Obdalio.Core;
using Obdalio.Core.Switch;

namespace IXVOTRA.UI.ViewModels
{
    public class PressureSwitchRunInfoViewModel : WindowViewModelBase
    {
        public PressureSwitchTestInfo TestInfo { get; set; }

        public PressureSwitchRunInfo RunInfo { get; set; }
        
        public ICommand EditRangeCommand { get; private set; }

        public ICommand EditSetpointCommand { get; private set; }

        public ICommand EditDifferentialGapRangeCommand { get; private set; }

        public ICommand EditAccuracyCommand { get; private set; }

        public ICommand NextStepCommand { get; private set; }

        public List<PressureType> PTypeList { get; set; }
        
        public List<SwitchCategory> SwitchCategoryList { get; set; }

        public List<SwitchActionTypeByValue> SwitchActionTypeList { get; set; }

        public List<ushort> CycleCountList { get; set; }

        public PressureSwitchRunInfoViewModel(PressureSwitchTestInfo testInfo)
        {
            IXVOTRA.NngClient.API.ControllerAPI.SetMeasure();
            
            this.TestInfo = testInfo;
            if (this.TestInfo.RunInfo == null)
            {
                // A clone is edited so that an abandoned screen leaves the stored last-used
                // settings unchanged.
                this.RunInfo = PressureSwitchRunInfo.LoadFromLast().Clone();
            }
            else
            {
                this.RunInfo = testInfo.RunInfo.Clone();
            }

            //防止从本地数据库中获取到的单位为自定义单位，但实际自定义单位已经被删除
            if (this.RunInfo.IsCustomUnit())
            {
                var refUnit = this.RunInfo.GetUnit();
                // The unit is reset if the reference unit is missing, the stored custom unit is
                // missing, or the names differ.
                if (refUnit == null || this.RunInfo.CustomUnit == null || refUnit.Name != this.RunInfo.CustomUnit.Name)
                {
                    this.RunInfo.UnitId = PressureUnit.kPa.Id;
                    this.RunInfo.CustomUnit = null;
                }
            }
            
            // Formatting runs after the unit check, so the display strings use the final unit.
            this.RunInfo.Format();

            this.EditRangeCommand = new RelayCommand(EditRange);
            this.EditSetpointCommand = new RelayCommand(EditSetpoint);
            this.EditDifferentialGapRangeCommand = new RelayCommand(EditDifferentialGapRange);
            this.EditAccuracyCommand = new RelayCommand(EditAccuracy);
            this.NextStepCommand = new RelayCommand(NextStep);

            IXVOTRA.NngClient.API.ControllerAPI.SetVent();

            this.Init();
        }

        private void EditRange()
        {
            // The keyboard's allowed bounds come from the controller's system control pressure
            // range, and the decimals come from the current live data.
            var nngParameterSetting = NngClient.API.ControllerAPI.GetParameterSetting();
            var nngSystemControlRange = nngParameterSetting.MftParameterSetting.SystemControlPressureRange;
            var decimals = IXVOTRA.NngClient.API.ControllerAPI.GetLiveData().Decimals;

            var unitRange = new KeyboardUnitRange()
            {
                Lower = RunInfo.GetLRV(),
                Upper = RunInfo.GetURV(),
                Symbol = RunInfo.GetUnitName(),
            };

            var range = new ValueRangeType(nngSystemControlRange.ControlPressureLower, nngSystemControlRange.ControlPressureUpper, nngSystemControlRange.ControlPressureUnitText);

            var rangeUnitKeyboard = new Views.SwitchRangeKeyboard(LanguageHelper.LanguageResource["LAN_InstrumentRange"], unitRange, range, RunInfo.UnitId, RunInfo.GetUnitName(), RunInfo.PType != PressureType.G, decimals);
            if (rangeUnitKeyboard.ShowDialog() == true)
            {
                RunInfo.LRVStr = rangeUnitKeyboard.RangeUnitKeyBoardReturnValue.Lower.ToString();
                RunInfo.URVStr = rangeUnitKeyboard.RangeUnitKeyBoardReturnValue.Upper.ToString();
                RunInfo.UnitId = rangeUnitKeyboard.UnitId;

                ApplicationCustomUnit customUnit = null;
                var lastUnitId = RunInfo.UnitId;
                // When the chosen unit is custom, its definition is looked up by Id in the
                // module's custom unit list.
                if (RunInfo.IsCustomUnit())
                {
                    var customUnits = IXVOTRA.NngClient.API.Module.ModuleAPI.GetCustomPressurUnitList();
                    if (customUnits != null && customUnits.List != null)
                    {
                        var temp = customUnits.List.FirstOrDefault(t => t.Id == RunInfo.UnitId);
                        if (temp != null)
                        {
                            customUnit = new ApplicationCustomUnit();
                            customUnit.Name = temp.Name;
                            customUnit.RefUnitId = temp.RefId;
                            customUnit.RefUnitName = temp.RefName;
                            // The stored factor is relative to the reference unit; for example,
                            // Factor 2000 with RefFactor 1000 gives 2.
                            customUnit.Factor = temp.Factor / temp.RefFactor;
                        }
                    }
                    if (customUnit == null)
                    {
                        RunInfo.UnitId = lastUnitId;
                    }
                }

                const double extendOffset = 0;
                RunInfo.CustomUnit = customUnit;
                RunInfo.DifferentialGapLowerStr = RunInfo.LRVStr;
                RunInfo.DifferentialGapUpperStr = RunInfo.URVStr;
                // After a range change, the differential gap is reset to 0 through the span,
                // formatted with no decimals. For example, LRV 0 and URV 250.6 give "0" and "251".
                RunInfo.DifferentialGapLowerStr = extendOffset.ToString("f0");
                RunInfo.DifferentialGapUpperStr = (RunInfo.GetURV() - RunInfo.GetLRV()).ToString("f0");
                RunInfo.FormatRangeStr();
                RunInfo.FormatUnitStr();
                // The setpoint is reset to the new lower range value.
                RunInfo.FormatSetpointStr_WithUnit(RunInfo.LRVStr);
                RunInfo.FormatDifferentialGapRangeStr();
            }
        }
        
        private void EditSetpoint()
        {
            var unit = " " + RunInfo.GetUnitName();
            // The setpoint is limited to the instrument range from LRV to URV.
            var digitalKeyboard = new DigitalKeyboard(LanguageHelper.LanguageResource["LAN_SetPoint"], new ValueRangeType(RunInfo.GetLRV(), RunInfo.GetURV(), unit), RunInfo.SetpointStr, -1);
            if (digitalKeyboard.ShowDialog() == true)
            {
                // The value is stored only if it parses, and the keyboard text is kept as typed
                // before unit formatting.
                if(double.TryParse(digitalKeyboard.ReturnValue, out var value))
                {
                    RunInfo.SetpointStr = digitalKeyboard.ReturnValue;
                    RunInfo.FormatSetpointStr_WithUnit(RunInfo.SetpointStr);
                }
            }
        }

        private void EditDifferentialGapRange()
        {
            var unitRange = new KeyboardUnitRange()
            {
                Lower = RunInfo.GetDifferentialGapLower(),
                Upper = RunInfo.GetDifferentialGapUpper(),
                Symbol = RunInfo.GetUnitName(),
            };

            // The allowed gap runs from 0 up to the full span of the instrument range.
            var range = new ValueRangeType(0, RunInfo.GetRange().Span, RunInfo.GetUnitName());

            var digitalKeyboard = new DigitalKeyboard(LanguageHelper.LanguageResource["LAN_DifferentialGapRange"], unitRange, range, -1, false, true);
            if (digitalKeyboard.ShowDialog() == true)
            {
                RunInfo.DifferentialGapLowerStr = digitalKeyboard.RangeUnitKeyBoardReturnValue.Lower.ToString();
                RunInfo.DifferentialGapUpperStr = digitalKeyboard.RangeUnitKeyBoardReturnValue.Upper.ToString();
                RunInfo.FormatDifferentialGapRangeStr();
            }
        }

        private void EditAccuracy()
        {
            var vm = new PressureSwitchAccuracyViewModel();
            var window = new Views.PressureSwitchAccuracyWindow(vm);
            if (window.ShowDialog() == true)
            {
                // The dialog lists percentages, while RunInfo stores a fraction, so 0.5 % becomes
                // 0.005. Choosing an unset custom entry yields NaN, which NextStep rejects.
                RunInfo.AccuracyValue = vm.SelectedAccuracy.Accuracy / 100;
                RunInfo.FormatAccuracy();
            }
        }

        private void NextStep()
        {
            // A NaN accuracy, such as an unset custom entry, blocks continuing and shows a tip
            // instead.
            if (double.IsNaN(this.RunInfo.AccuracyValue))
            {
                var lan = LanguageHelper.LanguageResource;
                new InformationDialog(lan["LAN_Tip"], lan["LAN_AccuracyInvalid"], false).ShowDialog();
                return;
            }

            // The settings are assigned and saved as last-used before range selection, so they
            // persist even if that window is cancelled.
            this.TestInfo.RunInfo = this.RunInfo;
            this.RunInfo.SaveToLast();

            if (SelectRange())
            {
                RaiseCloseRequest(true);
            }
        }

        private void Init()
        {
            // Gauge type (G) is offered only when the controller allows setting the pressure type.
            if (IXVOTRA.NngClient.API.ControllerAPI.GetEnableSetPType())
            {
                this.PTypeList = new List<PressureType>()
                {
                    PressureType.M,
                    PressureType.G,
                    PressureType.A,
                };
            }
            else
            {
                this.PTypeList = new List<PressureType>()
                {
                    PressureType.M,
                    PressureType.A,
                };
            }
            
            this.SwitchCategoryList = new List<SwitchCategory>()
            {
                SwitchCategory.DualSwitch,
                SwitchCategory.HighSwitch,
                SwitchCategory.LowSwitch,
            };

            this.SwitchActionTypeList = new List<SwitchActionTypeByValue>()
            {
                SwitchActionTypeByValue.High,
                SwitchActionTypeByValue.Low,
            };

            this.CycleCountList = new List<ushort>()
            {
                1,2,3
            };
        }

        private bool SelectRange()
        {
            // The range window is seeded with the current range strings, unit and pressure type.
            var range = new SelectRangeViewModel.MeasureRange(this.RunInfo.LRVStr, this.RunInfo.URVStr, this.RunInfo.UnitId, RunInfo.PType);
            var vm = new SelectRangeViewModel(range, true);
            var window = new SelectRangeWindow(vm);
            if (window.ShowDialog() == true)
            {
                return true;
            }
            return false;
        }
    }
}
