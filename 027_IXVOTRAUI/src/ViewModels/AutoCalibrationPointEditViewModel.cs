/*
 * Builds an editable list of calibration points for each detected calibration module, then hands
 * the result to the process window. The constructor copies the model's detected modules and runs
 * InitEditPoints. InitEditPoints reads each module's stored points, narrows the module range to
 * the system control pressure range and clamps every point into that range. EditAutoCalPoint lets
 * the user change one point through a numeric keypad, finding it by an ID that is unique across
 * all modules. NextStep writes the edited lists back into the shared AutoCalibrationModel before
 * opening the process window, so that window sees the edits.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using MaterialDesignThemesBase;
using IXVOTRA.Common.Enum;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using IXVOTRA.NngClient;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngComm.BusinessModel.Module;
using Obdalio.Core;
using Obdalio.Log;
using Framework;
using System.Collections.ObjectModel;

namespace IXVOTRA.UI.ViewModels
{
    public class AutoCalibrationPointEditViewModel : WindowViewModelBase
    {
        /// <summary>
        /// Copy of the model's detected modules; its order sets the order of entries in
        /// DetectPMEditPoints.
        /// </summary>
        private ObservableCollection<SysCalibrationModuleInfo> DetectModules;
        public ObservableCollection<AutoCalibrationEditPoints> DetectPMEditPoints { get=> _DetectPMEditPoints; set => SetProperty(ref _DetectPMEditPoints, value); }
        private ObservableCollection<AutoCalibrationEditPoints> _DetectPMEditPoints=new ObservableCollection<AutoCalibrationEditPoints>();
        public ICommand EditCommand { get; set; }
        public ICommand NextStepCommand { get; set; }
        /// <summary>
        /// Overwritten from the model in the constructor and passed to each point-list read.
        /// </summary>
        public CalibrationRole Role = CalibrationRole.AutoMultipoint;
        /// <summary>
        /// Kept so NextStep can store the edited points on the same model object it passes on.
        /// </summary>
        private AutoCalibrationModel AcalModel;


        public AutoCalibrationPointEditViewModel(AutoCalibrationModel model)
        {
            DetectModules = new ObservableCollection<SysCalibrationModuleInfo>(model.DetectedCalPMs);
            Role = model.Role;
            AcalModel = model;
            // The command parameter is the point ID assigned in InitEditPoints.
            EditCommand = new RelayCommand<int>(this.EditAutoCalPoint);
            NextStepCommand = new RelayCommand(this.NextStep);
            InitEditPoints();
        }

        /// <summary>
        /// 初始化待标定的点
        /// </summary>
        private void InitEditPoints()
        {
            // Point IDs come from this one counter for all modules, so IDs never repeat across
            // modules. For example, two modules with 3 and 2 points get IDs 1 to 3 and 4 to 5.
            // EditAutoCalPoint relies on this when it searches every module.
            int index = 1;
            // Read once and shared by every module; when it is null, every module gets an entry
            // with default fields and no points.
            NngParameterSetting nngParameterSetting = ControllerAPI.GetParameterSetting();

            foreach (var item in DetectModules)
            {
                AutoCalibrationEditPoints CalEditPoints = new AutoCalibrationEditPoints();

                // A null module or missing settings still adds an entry, so the list keeps one
                // entry per detected module.
                if (item != null && nngParameterSetting != null)
                {

                    int index1 = item.ModuleIndex;
                    //根据上面的分组信息查询对应点信息
                    NngModuleCalPointList ModuleCalPoints = NngClient.API.Module.ModuleAPI.ReadModuleCalPointList(index1, Role);
                    // A null read is tried once more with the same arguments; if it is still null,
                    // the entry gets the module's range data but no points.
                    if (ModuleCalPoints == null)
                    {

                        ModuleCalPoints = NngClient.API.Module.ModuleAPI.ReadModuleCalPointList(index1, Role);
                    }
                    CalEditPoints.RangeText = item.RangText;
                    CalEditPoints.RangeText1 = item.RangText1;
                    CalEditPoints.RangeText2 = item.RangText2;
                    CalEditPoints.Unit = item.Unit;
                    CalEditPoints.ID = item.ID;
                    CalEditPoints.CalModuleType = item.CalModuleType;
                    CalEditPoints.Lrv = item.Lrv;
                    CalEditPoints.Urv = item.Urv;
                    //设置待标定点上下限范围内的点
                    if (ModuleCalPoints != null)
                    {
                        foreach (var point in ModuleCalPoints.PointList)
                        {
                            if (nngParameterSetting != null && nngParameterSetting.MftParameterSetting != null)
                            {
                                //系统控制范围点
                                var sysRange = nngParameterSetting.MftParameterSetting.SystemControlPressureRange;
                                // The bounds are converted from the controller's unit to the
                                // module's unit so they can be compared with the module's Lrv and
                                // Urv.
                                var unitSource = Units.GetUnitById(sysRange.ControlPressureUnitId);
                                Unit target = Units.GetUnitByName(CalEditPoints.Unit);
                                double controlLower = ServiceAPI.UnitConvert(sysRange.ControlPressureLower, unitSource, target);
                                double controlUpper = ServiceAPI.UnitConvert(sysRange.ControlPressureUpper, unitSource, target);
                                // When either converted bound is NaN, the module range stays as it
                                // is. Example: a module range of 0 to 200 and a control range of
                                // -10 to 150 give Lrv 0 and Urv 150.
                                if (!double.IsNaN(controlLower) && !double.IsNaN(controlUpper))
                                {
                                    //计算模块下限和控制下限的交集
                                    CalEditPoints.Lrv = Math.Max(item.Lrv, controlLower);
                                    //计算模块上限和控制上限的交集
                                    CalEditPoints.Urv = Math.Min(item.Urv, controlUpper);

                                }
                                //将标识点根据系统控制区间构成新的检定点集合。
                                CalEditPoints.EditPoints.Add(new CalEditPoint { ID = index++, Value = SetPointInControlRange(controlLower, controlUpper, point) });
                            }
                            else
                            {
                                // Without control range settings, the stored text is kept
                                // unchanged.
                                CalEditPoints.EditPoints.Add(new CalEditPoint { ID = index++, Value = point });
                            }
                        }
                    }


                }

                DetectPMEditPoints.Add(CalEditPoints);
            }

        }

        /// <summary>
        /// 将标定点设置在控制压力范围内。
        /// </summary>
        /// <param name="lrv"></param>
        /// <param name="urv"></param>
        /// <param name="point"></param>
        /// <returns></returns> 
        private string SetPointInControlRange(double? lrv, double? urv, string point)
        {
            string value = point;
            double val;

            // A null or non-numeric point passes through as text. Later, EditAutoCalPoint
            // skips it, and the process step drops it.
            if (point != null && double.TryParse(point, out val))
            {
                // Example: with bounds 0 and 150, "180" becomes "150" and "-5" becomes "0". A
                // number inside the range is still rewritten by double.ToString, so "50.0" becomes
                // "50".
                val = val > urv ? (double)urv : val;
                val = val < lrv ? (double)lrv : val;
                value = val.ToString();
            }
            return value;
        }

        /// <summary>
        /// 编辑自动标定点数值
        /// </summary>
        /// <param name="id">编辑点ID，唯一主键</param>
        public void EditAutoCalPoint(int id)
        {
            foreach (AutoCalibrationEditPoints item in DetectPMEditPoints)
            {
                // IDs are unique, so the first match is the point; the loop ends after it whether
                // or not the user confirms.
                var point = item.EditPoints.FirstOrDefault(p => p.ID == id);

                if (point != null)
                {
                    string Unit = "";
                    double pointValue;
                    // A point that is not a number can't be edited: the loop ends without opening
                    // the keypad.
                    if (!double.TryParse(point.Value, out pointValue))
                    {
                        break;
                    }
                    // The keypad allows 10% of the module span on either side of the current
                    // value. Example: Lrv 0, Urv 200 and value 50 give 30 to 70.
                    double Lrv = pointValue - (item.Urv - item.Lrv) * 0.10;//标定点值 - (urv - lrv)*10%
                    double Urv = pointValue + (item.Urv - item.Lrv) * 0.10;//标定点值 + (urv - lrv)*10%
                    ValueRangeType TypeRang = new ValueRangeType(Lrv, Urv, Unit);
                    DigitalKeyboard dk = new DigitalKeyboard("", TypeRang, point.Value.ToString(), 6);
                    var result = dk.ShowDialog();
                    // Only a confirmed dialog changes the value; cancelling leaves it as it was.
                    if (result.HasValue && result.Value)
                    {
                        point.Value = dk.ReturnValue;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// 执行下一步
        /// </summary>
        private void NextStep()
        {
            // Writes the edits into the shared model before the process window reads them.
            AcalModel.DetectedCalPMPoints = DetectPMEditPoints.ToList();
            AutoCalibrationProcessWindow autoCalibrationProcessWindow = new AutoCalibrationProcessWindow(AcalModel);
            autoCalibrationProcessWindow.ShowDialog();
            // Runs after the modal process window closes, and then closes this window.
            this.Cancel();
        }
    }
}
