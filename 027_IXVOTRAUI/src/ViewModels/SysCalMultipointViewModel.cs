/*
 * Runs an interactive multipoint or single-point pressure calibration of one module and keeps the
 * window's live readings current. The constructor stores the module and the caller's point rows,
 * wires the commands, starts the session on the module, picks which other modules to show for
 * comparison, computes a height-correction offset once, and then subscribes to controller live
 * data. Exactly one row of MultipointCalInfos is meant to be active: live data writes its
 * indicated value, NextPoint and LastPoint move the active flag while writing points, and SaveCal
 * submits the session and stores a record. GridSelIndex, the rows' IsActive flags and
 * CorrectionAltitudePressure are shared by every command. ExitCalibration aborts an unsaved
 * session, detaches the live-data handler, vents and closes.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.NngClient.Model;
using IXVOTRA.NngComm.BusinessModel.Module;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Obdalio.Business.Config;
using Obdalio.Core;
using Obdalio.Log;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// The row index in GridSelIndex is recomputed from the active row at the start of each point
    /// command, so the IsActive flags, not GridSelIndex, are the lasting record of the current
    /// point.
    /// </summary>
    public class SysCalMultipointViewModel : WindowViewModelBase
    {
        /// <summary>
        /// Copied from the calibration module's Lrv and Urv in the constructor; they only bound the
        /// keypad range in StandardValueSel.
        /// </summary>
        private double LowLimit;
        private double HighLimit;

        /// <summary>
        /// Fraction of the module span (Urv − Lrv) allowed between indicated and standard value;
        /// for a span of 10 the limit is 1.0.
        /// </summary>
        private const double AllowedCalibrationDeviation = 0.1f;
        /// <summary>
        /// Fraction of the span by which two standard values must differ in
        /// CheckStandardDifference; for a span of 10 they must differ by more than 2.
        /// </summary>
        private const double AllowedCalibrationDifferencen = 0.2f;

        /// <summary>
        /// Passed to every ModuleAPI session call and decides IsMfr in the saved record.
        /// </summary>
        public  CalibrationRole Role = CalibrationRole.User;
        private HeightCorrection heightCorrection;
        /// <summary>
        /// Sent as PointsCount with every written point via an int cast; InitCalibrationPoint may
        /// replace it.
        /// </summary>
        private CalibrationPointMode _CalPointMode = CalibrationPointMode.TwoPointsCal;
        /// <summary>
        /// Offset in the control module's unit, computed once in the constructor; it is subtracted
        /// from each standard value before writing and added back in the deviation check.
        /// </summary>
        private float CorrectionAltitudePressure = 0;
        private SysCalibrationModuleInfo _CalibrationModule;
        public SysCalibrationModuleInfo CalibrationModule
        {
            get { return _CalibrationModule; }
            set { SetProperty<SysCalibrationModuleInfo>(ref _CalibrationModule, value); }
        }
        /// <summary>
        /// Only Unit and RangWithoutUnit come from the calibration module; PressureValue is
        /// refreshed by live data and read by Fetch.
        /// </summary>
        private SysCalibrationModuleInfo _ControlModule = new SysCalibrationModuleInfo();
        public SysCalibrationModuleInfo ControlModule
        {
            get { return _ControlModule; }
            set { SetProperty<SysCalibrationModuleInfo>(ref _ControlModule, value); }
        }
        /// <summary>
        /// Replaced by InitValidModules when a comparison module is chosen; live data keeps its
        /// type, range text and pressure text current.
        /// </summary>
        private SysCalibrationModuleInfo _ReferenceModuleInfoA = new SysCalibrationModuleInfo();
        public SysCalibrationModuleInfo ReferenceModuleInfoA
        {
            get { return _ReferenceModuleInfoA; }
            set { SetProperty<SysCalibrationModuleInfo>(ref _ReferenceModuleInfoA, value); }
        }
        /// <summary>
        /// Replaced only in InitValidModules; its pressure text is picked from live data by
        /// CalModuleType.
        /// </summary>
        private SysCalibrationModuleInfo _ReferenceModuleInfoB = new SysCalibrationModuleInfo();
        public SysCalibrationModuleInfo ReferenceModuleInfoB
        {
            get { return _ReferenceModuleInfoB; }
            set { SetProperty<SysCalibrationModuleInfo>(ref _ReferenceModuleInfoB, value); }
        }

        /// <summary>
        /// Set only in the constructor; a single-point run skips point writes and ends with
        /// AbsZero_kp instead of a dated submit.
        /// </summary>
        public bool IsSingleCalibration { get; }

        private string _Unit = "MPa";
        public string Unit
        {
            get { return _Unit; }
            set { SetProperty(ref _Unit, value); }
        }

        private string _Title = "MPa";
        public string Title
        {
            get { return _Title; }
            set { SetProperty(ref _Title, value); }
        }

        /// <summary>
        /// Gates SetTargetControl and the automatic setpoint changes made when moving between
        /// points.
        /// </summary>
        private bool _IsInternalPressureSouce;
        public bool IsInternalPressureSouce
        {
            get { return _IsInternalPressureSouce; }
            set { SetProperty(ref _IsInternalPressureSouce, value); }
        }

        /// <summary>
        /// Holds a CalibrationType value as int; UpdateCalibrationMode sets it, and None blocks
        /// entry of standard values.
        /// </summary>
        private int _CalibrationMode = (int)CalibrationType.First;
        public int CalibrationMode
        {
            get { return _CalibrationMode; }
            set { SetProperty(ref _CalibrationMode, value); }
        }

        private int _GridSelIndex = 0;
        public int GridSelIndex
        {
            get { return _GridSelIndex; }
            set { SetProperty<int>(ref _GridSelIndex, value); }
        }

        /// <summary>
        /// Set when the user declines to save, which makes UpdateCalibrationMode report Finish
        /// whatever the row index.
        /// </summary>
        private bool _IsCalibratFinished = false;
        public bool IsCalibratFinished
        {
            get { return _IsCalibratFinished; }
            set { SetProperty(ref _IsCalibratFinished, value); }
        }

        /// <summary>
        /// The caller's collection is kept as is, so rows changed here are the caller's rows.
        /// </summary>
        private ObservableCollection<MultipointCalInfo> _MultipointCalInfos;
        public ObservableCollection<MultipointCalInfo> MultipointCalInfos
        {
            get { return _MultipointCalInfos; }
            set { SetProperty(ref _MultipointCalInfos, value); }
        }
        private LiveData _LiveData = new LiveData();
        public LiveData LiveData
        {
            get { return _LiveData; }
            set { SetProperty<LiveData>(ref _LiveData, value); }
        }

        private string _CalibrationDate = "----------";
        public string CalibrationDate
        {
            get { return _CalibrationDate; }
            set { SetProperty<string>(ref _CalibrationDate, value); }
        }

        private bool _IsShowControlControlModule;
        public bool IsShowControlControlModule
        {
            get { return _IsShowControlControlModule; }
            set { SetProperty(ref _IsShowControlControlModule, value); }
        }
        private bool _IsShowReferModule;
        public bool IsShowReferModule
        {
            get { return _IsShowReferModule; }
            set { SetProperty(ref _IsShowReferModule, value); }
        }

        /// <summary>
        /// Becomes true once SaveCal passes its confirmation and writes; ExitCalibration then skips
        /// the abort prompt and CalAbort.
        /// </summary>
        private bool IsCalibratSaved = false;
        private bool _IsShowFetchButtonOnControlPannel = false;
        public bool IsShowFetchButtonOnControlPannel
        {
            get { return _IsShowFetchButtonOnControlPannel; }
            set { SetProperty<bool>(ref _IsShowFetchButtonOnControlPannel, value); }
        }
        public ICommand NextPointCommand { get; set; }
        public ICommand LastPointCommand { get; set; }
        public ICommand SaveCalCommand { get; set; }
        public ICommand StadardValueSelCommand { get; set; }
        public ICommand VentCommand { get; set; }
        public ICommand MeasureCommand { get; set; }
        public ICommand ControlCommand { get; set; }
        public ICommand FetchPointCommand { get; set; }
        public ICommand ExitCommand { get; set; }
        public ICommand SetTargetControlCommand { get; set; }

        /// <summary>
        /// Order matters: CalibrationModule is set before its Lrv, Urv and Unit are read,
        /// ControlModule.Unit is set before InitCorrectionAltitudePressure converts with it, and
        /// IsSingleCalibration is set before InitCalibrationPoint and InitValidModules branch on
        /// it.
        /// </summary>
        public SysCalMultipointViewModel(SysCalibrationModuleInfo module, ObservableCollection<MultipointCalInfo> Calinfo, CalibrationRole role, bool internalPs, HeightCorrection hc, bool isSingleCal)
        {
            CalibrationModule = module;
            ControlModule.Unit = module.Unit;
            ControlModule.RangWithoutUnit = module.RangWithoutUnit;
            LowLimit = CalibrationModule.Lrv;
            HighLimit = CalibrationModule.Urv;
            Unit = CalibrationModule.Unit;
            Role = role;
            MultipointCalInfos = Calinfo;
              
            IsInternalPressureSouce = internalPs;
            IsSingleCalibration = isSingleCal;
            heightCorrection = hc;

            StadardValueSelCommand = new RelayCommand<MultipointCalInfo>(StandardValueSel);
            NextPointCommand = new RelayCommand(NextPoint);
            LastPointCommand = new RelayCommand(LastPoint);
            SaveCalCommand = new RelayCommand(SaveCal);
            VentCommand = new RelayCommand(Vent);
            MeasureCommand = new RelayCommand(Measure);
            ControlCommand = new RelayCommand(Control);
            FetchPointCommand = new RelayCommand<string>(Fetch);
            ExitCommand = new RelayCommand(ExitCalibration);
            SetTargetControlCommand = new RelayCommand(SetTargetControl);

            InitCalibrationPoint();
            InitValidModules();
            InitCorrectionAltitudePressure();

            // The handler is attached last, after the reference modules are replaced, and stays
            // attached until ExitCalibration removes it.
            ControllerAPI.LiveDataReceived += ReceiveLiveData;
        }

        /// <summary>
        /// Lets the user type a new controller setpoint bounded by the controller target's own Lrv
        /// and Urv, prefilled with the current target text; it does nothing unless the pressure
        /// source is internal, and a failed SetTarget shows the system error text for the returned
        /// code.
        /// </summary>
        private void SetTargetControl()
        {
            if (!IsInternalPressureSouce) return;

            var res = LanguageHelper.LanguageResource;                     

            var info = ControllerAPI.GetTargetInfo();
            string unit = " " + info.UnitText;
            DigitalKeyboard digitalKeyboard = new DigitalKeyboard(res["LAN_SetPoint"], new MaterialDesignThemesBase.ValueRangeType(info.Lrv, info.Urv, unit), info.TargetValueText);

            if (digitalKeyboard.ShowDialog().Value)
            {
                // The keypad text is parsed with double.Parse, which follows the current culture,
                // and sent in the unit and pressure type reported by GetTargetInfo.
                var rs = ControllerAPI.SetTarget(double.Parse(digitalKeyboard.ReturnValue), info.UnitId, info.PType, false);
                if (!rs.IsSuccess)
                {
                    var dialogErr = new ErrorInfoDialog(res["LAN_SetPoint"], NngMutualInfoHelper.GetSystemErrorMessage(rs.Code));
                    dialogErr.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Takes one live-data snapshot and converts pressure, and atmospheric pressure when the
        /// barometer is online, to kPa using the control module's unit; height, density and gravity
        /// go from the configured metric or imperial style to metric and the seal temperature to
        /// Celsius before ServiceAPI computes the correction.
        /// </summary>
        private void InitCorrectionAltitudePressure()
        {            
            var val = ControllerAPI.GetLiveData();            
            UnitsType unitStyle = heightCorrection.IsMetric ? UnitsType.Metric : UnitsType.Imperial;
            PressureUnit unit = Units.GetUnitByName(this.ControlModule.Unit) as PressureUnit;
            TemperatureUnit temperatureUnit = Units.GetUnitById(heightCorrection.TemperatureUnitId) as TemperatureUnit;
            // NaN marks the atmospheric reading as unavailable when the barometer is offline.
            double atm = val.ATMIsOnline ? IXVOTRA.NngClient.API.ServiceAPI.UnitConvertToKPa(val.ATMPM_PValue, unit) : double.NaN;
            
            double height = UnitsConverter.ToHeight(heightCorrection.Height, unitStyle, UnitsType.Metric);
            double density = UnitsConverter.ToDensity(heightCorrection.Density, unitStyle, UnitsType.Metric);
            double gravity = UnitsConverter.ToGravity(heightCorrection.Gravity, unitStyle, UnitsType.Metric);

            double press = IXVOTRA.NngClient.API.ServiceAPI.UnitConvertToKPa(val.Value, unit);
            double sealTemperature = Obdalio.Core.TemperatureUnit.ConvertToCelsius(heightCorrection.Temperature, temperatureUnit);
            // The last argument is true for every pressure type except Absolute.
            double res = IXVOTRA.NngClient.API.ServiceAPI.GetHeightCorrectionValue(ControllerAPI.IsLiquidControl, val.PType, height, density, gravity,
                                                                                        sealTemperature, press, atm, val.PType != Obdalio.Core.PressureType.Absolute);
            
            // The kPa result is converted back to the control module's unit and narrowed to float;
            // a NaN result becomes 0 so later subtraction leaves the standard unchanged, and a
            // correction of 0.02 turns a standard of 5.00 into a written 4.98.
            CorrectionAltitudePressure = System.Convert.ToSingle((IXVOTRA.NngClient.API.ServiceAPI.UnitConvertFromKPa(res, unit)));
            CorrectionAltitudePressure = double.IsNaN(CorrectionAltitudePressure) ? 0 : CorrectionAltitudePressure;            
        }

        /// <summary>
        /// Copies the displayed pressure of the module whose ID matches into the active row's
        /// standard value; A is tested before B and the control module, an unmatched ID changes
        /// nothing, and nothing happens without an active row.
        /// </summary>
        private void Fetch(string ID)
        {
            var calPoint = MultipointCalInfos.FirstOrDefault(o => o.IsActive);
            if (calPoint == null) return;
            if (ID.Equals(this.ReferenceModuleInfoA.ID))
            {
                calPoint.StandardCalValue = ReferenceModuleInfoA.PressureValue;
            }
            else if (ID.Equals(this.ReferenceModuleInfoB.ID))
            {
                calPoint.StandardCalValue = ReferenceModuleInfoB.PressureValue;
            }
            else if (ID.Equals(this.ControlModule.ID))
            {
                calPoint.StandardCalValue = ControlModule.PressureValue;
            }           
        }

        /// <summary>
        /// Puts the controller into control, then drives it to the active row's calibration point;
        /// the error dialog appears if either step fails, and it shows the message for the
        /// SetControl result code.
        /// </summary>
        private void Control()
        {
            var resSetTarget = false;            
            var res = IXVOTRA.NngClient.API.ControllerAPI.SetControl();
            var thisPoint = MultipointCalInfos.FirstOrDefault(o => o.IsActive);
            if (thisPoint != null)
                resSetTarget = SetTarget(double.Parse(thisPoint.CalibrationPoint));

            if (!res.IsSuccess || !resSetTarget)
            {
                var res1 = LanguageHelper.LanguageResource;
                var dialogErr = new ErrorInfoDialog(res1["LAN_Control"], NngMutualInfoHelper.GetSystemErrorMessage(res.Code));
                dialogErr.ShowDialog();
            }
        }

        /// <summary>
        /// Switches the controller to measure; a false result shows a dialog built from the
        /// localized measure and failed texts.
        /// </summary>
        private void Measure()
        {
            bool res = IXVOTRA.NngClient.API.ControllerAPI.SetMeasure(false, true);
            if (!res)
            {
                var res1 = LanguageHelper.LanguageResource;
                var dialogErr = new InformationDialog(res1["LAN_Measure"], CombineMultiLanguage(new List<string>() { res1["LAN_Measure"], res1["LAN_Failed"] }), false);
                dialogErr.ShowDialog();
            }
        }

        /// <summary>
        /// Vents the controller; a false result shows a dialog built from the localized evacuate
        /// and failed texts.
        /// </summary>
        private void Vent()
        {
            bool res = ControllerAPI.SetVent();
            if (!res)
            {
                var res1 = LanguageHelper.LanguageResource;
                var dialogErr = new InformationDialog(res1["LAN_Evacuate"], CombineMultiLanguage(new List<string>() { res1["LAN_Evacuate"], res1["LAN_Failed"] }), false);
                dialogErr.ShowDialog();
            }
        }

        /// <summary>
        /// Sets the title before the null check, so even a call without a module leaves a title;
        /// when the module reports between 1 and 5 points, the point mode is the row count cast to
        /// the enum, so 3 rows give the value 3. Any exception from the state query or StartCal
        /// makes it return false.
        /// </summary>
        private bool InitCalibrationPoint()
        {
            var lang = LanguageHelper.LanguageResource;
            Title = lang["LAN_MultiPointsCalibration"];
            if (CalibrationModule == null)
            {
                return false;
            }
            
            try
            {
                var calinfo = ModuleAPI.GetCalState(CalibrationModule.ModuleIndex, Role, CalibrationModule.IsMultiRange);
                if (calinfo.CalPointCount > 0 && calinfo.CalPointCount <= 5)
                {
                    _CalPointMode = (CalibrationPointMode)MultipointCalInfos.Count;
                }

                // Single-point runs override the mode taken from the row count.
                if (IsSingleCalibration)
                {
                    Title = lang["LAN_SinglePointsCalibration"];
                    CalibrationMode = (int)CalibrationType.SinglePointsCalibration;
                    _CalPointMode = CalibrationPointMode.OnePointCal;
                }

                StartCal();
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs for each live-data update; the calibration module's reading goes into every active
        /// row, the controller's value into the control module, and reference A takes the
        /// controller PM's type and range.
        /// </summary>
        private void ReceiveLiveData(LiveData liveData)
        {
            if (liveData != null)
            {
                foreach (var item in MultipointCalInfos)
                {
                    if(item.IsActive)
                    {
                        item.RealCalValue = liveData.CalibrationPMValueText;
                    }
                }
                ControlModule.PressureValue = liveData.ValueText;
                ReferenceModuleInfoA.CalModuleType = liveData.ControllerPMType;
                 

                // Range is rounded to two decimals, so LRV -0.1234 and URV 10 give "(-0.12~10)".
                ReferenceModuleInfoA.RangWithoutUnit = $"({Math.Round(liveData.LRV, 2)}~{Math.Round(liveData.URV, 2)})";
                ReferenceModuleInfoA.PressureValue = GetModuleLiveData(liveData, ReferenceModuleInfoA.CalModuleType);
                ReferenceModuleInfoB.PressureValue = GetModuleLiveData(liveData, ReferenceModuleInfoB.CalModuleType);
                // Reference B's text color follows the theme, with one color for Dark and another
                // for every other theme.
                if (Configuration.UserConfig.Instance.Theme != ThemeType.Dark)
                    ReferenceModuleInfoB.ReferenceTextColor = "#111111";
                else
                    ReferenceModuleInfoB.ReferenceTextColor = "#FFFFFF";
                this.LiveData.RangeText = liveData.RangeText;
                this.LiveData.SetPoint = liveData.TargetValue;
                this.LiveData.SetPointText = liveData.TargetValueText;
                this.LiveData.UnitID = liveData.UnitID;
                this.LiveData.UnitText = liveData.UnitText;
                this.LiveData.ValueText = liveData.ValueText;
                this.LiveData.ControlStatus = liveData.ControlStatus;
                this.LiveData.IsStabled = liveData.IsStabled;
                this.LiveData.IsOverRange = liveData.IsOverRange;

                // Color precedence is over-range first, then stable, then the theme's default.
                if (this.LiveData.IsOverRange)
                {
                    this.LiveData.ValueTextColor = "#FF0000";
                }
                else
                {
                    if (liveData.IsStabled)
                    {
                        this.LiveData.ValueTextColor = "#02803C";
                    }
                    else
                    {
                        if (Configuration.UserConfig.Instance.Theme != ThemeType.Dark)
                            this.LiveData.ValueTextColor = "#111111";
                        else
                            this.LiveData.ValueTextColor = "#CCCCCC";
                    }
                }
            }
        }
         
        /// <summary>
        /// Maps a module type to the matching text field of live data; both external types share
        /// one field, and any other type, including Unknown, yields an empty string.
        /// </summary>
        private string GetModuleLiveData(LiveData liveData, Common.Enum.BoardPMType moduleType)
        {
            if (moduleType == Common.Enum.BoardPMType.Module1)
            {
                return liveData.IPMH_PValueText;
            }
            else if (moduleType == Common.Enum.BoardPMType.Module2)
            {
                return liveData.IPML_PValueText;
            }
            else if (moduleType == Common.Enum.BoardPMType.ExternalPM1 || moduleType == Common.Enum.BoardPMType.ExternalPM2)
            {
                return liveData.ExtPM_PValueText;
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Finishes the run from the active row: after the deviation check and a confirmation,
        /// multipoint runs write this row as a point, then the session is closed, a record saved
        /// and the window exited; declining the confirmation only marks the run finished.
        /// </summary>
        private void SaveCal()
        {
            var res = LanguageHelper.LanguageResource;
            var thisPoint = MultipointCalInfos.FirstOrDefault(o => o.IsActive);
            if (thisPoint == null) return;

            GridSelIndex = MultipointCalInfos.IndexOf(thisPoint);
            // A failed deviation check shows its warning and leaves the row active for another
            // try.
            if (!CheckStandardDeviation(thisPoint.StandardCalValue, thisPoint.RealCalValue))
                return;
            QuestionDialog dialogQst = new QuestionDialog(res["LAN_Save"].ToString(), res["LAN_IsSaveData"].ToString(), "", "");
            
            if (dialogQst.ShowDialog() ?? false)
            {
                if (!IsSingleCalibration)
                {
                    // Same point write as NextPoint, so the last row is written here; PointIndex
                    // is 1-based, so GridSelIndex 2 is sent as 3.
                    var point = new NngWritePoint()
                    {
                        RefValue = (float.Parse(thisPoint.StandardCalValue) - CorrectionAltitudePressure).ToString(),
                        CalValue = thisPoint.RealCalValue,
                        PointIndex = GridSelIndex + 1,
                        ModuleIndex = CalibrationModule.ModuleIndex,
                        Role = Role,
                        PointsCount = (int)_CalPointMode,
                        IsMultiRange = CalibrationModule.IsMultiRange
                    };

                    thisPoint.CorrectionRefValue = (float.Parse(thisPoint.StandardCalValue) - CorrectionAltitudePressure).ToString();
                    var result = ModuleAPI.WriteCalPoint(point);
                    // A failed write returns before the row is deactivated or the session
                    // submitted, so the window stays open.
                    if (!CheckCalibrationRes(result, false))
                        return;
                }
                // Deactivated before exit so live data stops writing into this row.
                MultipointCalInfos[GridSelIndex].IsActive = false;
                var date = DateTime.Today.ToString("yyyy-MM-dd");
                IsCalibratSaved = true;
                if (IsSingleCalibration)
                {
                    // The standard is converted to kPa using the module's unit id; AbsZero_kp's
                    // result only chooses the success or failure dialog, and CalAbort then ends
                    // the session.
                    var unit = Units.GetUnitById(CalibrationModule.UnitId) as PressureUnit;
                    float val = float.Parse(thisPoint.StandardCalValue);
                    float kpValue = IXVOTRA.NngClient.API.ServiceAPI.UnitConvertToKPa(val, unit);                    
                    CheckCalibrationRes(ModuleAPI.AbsZero_kp(CalibrationModule.ModuleIndex, kpValue),true);
                    ModuleAPI.CalAbort(CalibrationModule.ModuleIndex, Role, CalibrationModule.IsMultiRange);
                }
                else
                    CheckCalibrationRes(ModuleAPI.CalSubmitWithDate(CalibrationModule.ModuleIndex, Role, date, CalibrationModule.IsMultiRange),true);

                SaveCalibrationRecord(date);
                ExitCalibration();
            }
            else
            {
                // Reached when the confirmation is declined; mode becomes Finish while the row
                // stays active.
                IsCalibratFinished = true;
                UpdateCalibrationMode();
            }
        }

        /// <summary>
        /// Builds one value pair per row from RealCalValue and CorrectionRefValue, parsed with
        /// ParseValue, marks it as an operation record, sets IsMfr for any role other than User,
        /// and returns ModuleAPI's save result.
        /// </summary>
        private bool SaveCalibrationRecord(string date)
        {
            var record = new IXVOTRA.NngComm.BusinessModel.Module.NngCalibrationRecord();

            foreach (var item in MultipointCalInfos)
            {
                record.CalibrationValues.Add(new IXVOTRA.NngComm.BusinessModel.Module.NngCalibrationValues() { IndicatingValues = item.RealCalValue.ParseValue(), StandardValues = item.CorrectionRefValue.ParseValue() });
            }

            record.RecordType.Value = CalibrationRecordType.Operation;
            record.RecordType.IsMfr = Role == CalibrationRole.User ? false : true;

            record.CalibrationDate = date;

            record.ID = CalibrationModule.ID;
            record.Name = CalibrationModule.RangText;

            return ModuleAPI.SaveCalibrationRecord(record);
        }

        /// <summary>
        /// Opens the session on the module; CheckCalibrationRes with false shows a dialog only on
        /// failure. On success with an internal source and a multipoint run, the controller is
        /// driven to the row at GridSelIndex, which is 0 at this point. Exceptions are logged as
        /// warnings and not rethrown.
        /// </summary>
        private void StartCal()
        {
            if (CalibrationModule == null)
                return;
            try
            {
                if (CheckCalibrationRes( ModuleAPI.CalStart(CalibrationModule.ModuleIndex, Role, IsSingleCalibration, CalibrationModule.IsMultiRange,IsInternalPressureSouce,0.05,15),false))
                {
                    //Auto set controller setpoint when script internal pressure source
                    if (IsInternalPressureSouce && !IsSingleCalibration)
                    {
                        SetTarget(double.Parse(MultipointCalInfos[GridSelIndex].CalibrationPoint));
                    }
                }
            }
            catch (Exception)
            {
                LogHelper.Warn("Start calibration faild!");
            }

        }

        /// <summary>
        /// Steps back one row: nothing happens on the first row or with a single row; otherwise the
        /// current row's indicated text is reset to "---", the active flag moves back, the finished
        /// flag clears and the mode is recomputed. No ModuleAPI call is made here.
        /// </summary>
        private void LastPoint()
        {
            var thisPoint = MultipointCalInfos.FirstOrDefault(o => o.IsActive);
            if (thisPoint == null) return;
            GridSelIndex = MultipointCalInfos.IndexOf(thisPoint);
            if (MultipointCalInfos.Count <= 1 || GridSelIndex < 1)
                return;
            IsCalibratFinished = false;
            MultipointCalInfos[GridSelIndex].RealCalValue = "---";
            
            MultipointCalInfos[GridSelIndex].IsActive = false;            
            MultipointCalInfos[--GridSelIndex].IsActive = true;
            UpdateCalibrationMode();

            //Auto set controller setpoint when script internal pressure source
            if (IsInternalPressureSouce && !IsSingleCalibration)
            {                
                // With an internal source in a multipoint run, the controller is sent to the new
                // row's calibration point.
                SetTarget(double.Parse(MultipointCalInfos[GridSelIndex].CalibrationPoint));
            }
        }

        /// <summary>
        /// Validates and writes the active row, then advances: with 3 rows and index 1 active,
        /// PointIndex 2 is written, index 2 becomes active and the mode becomes Finish.
        /// </summary>
        private void NextPoint()
        {
            //Check Current point value            
            var thisPoint = MultipointCalInfos.FirstOrDefault(o => o.IsActive);
            if (thisPoint == null) return;            
            GridSelIndex = MultipointCalInfos.IndexOf(thisPoint);

            if (!CheckStandardDeviation(thisPoint.StandardCalValue, thisPoint.RealCalValue))
                return;
            var point = new NngWritePoint()
            {
                RefValue = (float.Parse(thisPoint.StandardCalValue) - CorrectionAltitudePressure).ToString(),
                CalValue = thisPoint.RealCalValue,
                PointIndex = GridSelIndex + 1,
                ModuleIndex = CalibrationModule.ModuleIndex,
                Role = Role,
                PointsCount = (int)_CalPointMode,
                IsMultiRange = CalibrationModule.IsMultiRange
            };

            // Keeps the corrected standard on the row so SaveCalibrationRecord stores the same
            // value that was written.
            thisPoint.CorrectionRefValue = (float.Parse(thisPoint.StandardCalValue) - CorrectionAltitudePressure).ToString();
            var result = ModuleAPI.WriteCalPoint(point);
            if (!CheckCalibrationRes(result, false))
                return;

            // On the last row the point is written but the row stays active and the mode is
            // unchanged; finishing goes through SaveCal.
            if (MultipointCalInfos.Count <= 1 || GridSelIndex >= MultipointCalInfos.Count - 1)
            {  
                return;
            }
          
            MultipointCalInfos[GridSelIndex].IsActive = false;
            MultipointCalInfos[++GridSelIndex].IsActive = true;

            //Auto set controller setpoint when script internal pressure source
            if (IsInternalPressureSouce && !IsSingleCalibration)
            {                
                SetTarget(double.Parse(MultipointCalInfos[GridSelIndex].CalibrationPoint));
            }

            UpdateCalibrationMode();
        }

        /// <summary>
        /// Opens a keypad for the active row's standard value, bounded by the module range widened
        /// by 5% margins: Lrv 0 and Urv 10 give -0.5 to 10.5, while a negative Lrv uses 5% of |Lrv|
        /// below and 5% of Urv above, so Lrv -100 and Urv 700 give -105 to 735.
        /// </summary>
        private void StandardValueSel(MultipointCalInfo info)
        {
            if (!info.IsActive || CalibrationMode == (int)CalibrationType.None)
                return;

            var unit = "";
            double plus = (HighLimit - LowLimit) * 0.05;
            var minus = LowLimit < 0 ? (0 - LowLimit) * 0.05 : plus;
            plus = LowLimit < 0 ? (HighLimit - 0) * 0.05 : plus;
            MaterialDesignThemesBase.ValueRangeType p = new MaterialDesignThemesBase.ValueRangeType(LowLimit - minus, HighLimit + plus, unit);
            DigitalKeyboard digitalKeyboard = new DigitalKeyboard("", p, info.StandardCalValue.ToString(), 6);

            var dialogRes = digitalKeyboard.ShowDialog();
            if (dialogRes.HasValue && dialogRes.Value)
            {
                info.StandardCalValue = digitalKeyboard.ReturnValue;
            }          
        }

        /// <summary>
        /// Precedence is finished, then first row, then last row, else middle; with a single row
        /// index 0 yields First rather than Finish.
        /// </summary>
        private void UpdateCalibrationMode()
        {
            if (IsCalibratFinished)
            {
                CalibrationMode = (int)CalibrationType.Finish;
            }
            else if (GridSelIndex == 0)
            {
                CalibrationMode = (int)CalibrationType.First;
            }
            else if (GridSelIndex == MultipointCalInfos.Count - 1)
            {
                CalibrationMode = (int)CalibrationType.Finish;
            }
            else
                CalibrationMode = (int)CalibrationType.Middle;
        }

        /// <summary>
        /// Returns res unchanged; a success with isShowSuc false is silent, while failures always
        /// show the calibration dialog with the reset-and-retry hint appended.
        /// </summary>
        private bool CheckCalibrationRes(bool res,bool isShowSuc = true)
        {
            if (res == true && isShowSuc == false)
                return res;
            var resx = LanguageHelper.LanguageResource;
            var str = res ? resx["LAN_Successful"].ToString() : resx["LAN_Failed"].ToString();           
            var addStr = res ? string.Empty : resx["LAN_ResetCalibrationAndRetry"].ToString();
            InformationDialog dialogErr = new InformationDialog(resx["LAN_Calibration"].ToString(), resx["LAN_Calibration"].ToString() + str + addStr, res);
            dialogErr.ShowDialog();
            return res;
        }

        /// <summary>
        /// Chooses the comparison modules: controller and calibration-PM targets and single-point
        /// runs show none. A gas controller with an internal source calibrating ExternalPM1 shows
        /// the controller PM with a fetch button. Other internal-source runs show the controller PM
        /// plus another module. External-source runs show one of Module1 or ExternalPM1.
        /// </summary>
        private void InitValidModules()
        {
            BoardPMType equalmodulehigh = BoardPMType.Unknown;

            if (CalibrationModule.CalModuleType == BoardPMType.Controller || CalibrationModule.CalModuleType == BoardPMType.CalibrationPM || IsSingleCalibration)
            {
                return;
            }

            // Without an internal source the controller is put into measure before its readings
            // are used.
            if (!IsInternalPressureSouce)
            {
                //Result of contoller measurement may be inaccurate
                ControllerAPI.SetMeasure(false, true);
            }

            var ControlModuleInfo = ModuleAPI.GetCurrentPM();

            var refModuleInfoB = GetCalibrationPM(BoardPMType.ExternalPM1);

            // Module1 and Module2 are paired, so the pair of the target is excluded from reference
            // B just like the target itself.
            if (CalibrationModule.CalModuleType == BoardPMType.Module1)
                equalmodulehigh = BoardPMType.Module2;
            else if (CalibrationModule.CalModuleType == BoardPMType.Module2)
                equalmodulehigh = BoardPMType.Module1;

            if (!ControllerAPI.IsLiquidControl)
            {
                //Use controller pressure module as comparison module
                if (IsInternalPressureSouce && CalibrationModule.CalModuleType == BoardPMType.ExternalPM1)
                {
                    IsShowControlControlModule = true;

                    ReferenceModuleInfoA = GetSysCalibrationModuleInfoFromNngPM(ControlModuleInfo);
                    IsShowFetchButtonOnControlPannel = true;
                    return;
                }
            }

            //Include controller moudle
            if (IsInternalPressureSouce)
            {
                ReferenceModuleInfoA = GetSysCalibrationModuleInfoFromNngPM(ControlModuleInfo);
                var modules = ModuleAPI.GetCalibrationPMs();
                IsShowControlControlModule = true;
                // Every module that passes the filter overwrites reference B, so the last one in
                // the list is shown.
                foreach (var item in modules.Modules)
                {
                    if (item.PMType == BoardPMType.Controller || item.PMType == BoardPMType.CalibrationPM)
                        continue;
                    else if (item.PMType != CalibrationModule.CalModuleType && item.PMType != equalmodulehigh)
                    {
                        IsShowReferModule = true;
                        ReferenceModuleInfoB = new SysCalibrationModuleInfo()
                        {
                            ID = item.Id,
                            RangText = item.InnerRangText,
                            Lrv = item.Lrv,
                            Urv = item.Urv,
                            CalModuleType = item.PMType,
                            Unit = item.UnitText,
                            RangWithoutUnit = $"({Math.Round(item.Lrv, 2)}~{Math.Round(item.Urv, 2)})"
                        };
                    }
                }
            }
            else //external
            {
                // Calibrating ExternalPM1 compares against Module1; any other target compares
                // against ExternalPM1.
                if (CalibrationModule.CalModuleType == BoardPMType.ExternalPM1)
                    ReferenceModuleInfoB = GetSysCalibrationModuleInfoFromNngPM(GetCalibrationPM(BoardPMType.Module1));  // Inside PM as comparison module
                else
                {
                    ReferenceModuleInfoB = GetSysCalibrationModuleInfoFromNngPM(refModuleInfoB);  //External PM1 as comparison module
                }

                // B is shown only when the chosen module carries an ID.
                if (!string.IsNullOrEmpty(ReferenceModuleInfoB.ID))
                {
                    IsShowReferModule = true;
                }
            }
        }

        /// <summary>
        /// Absolute modules get ".a" appended to their unit, so "kPa" becomes "kPa.a"; the range
        /// text is rounded to two decimals as in the live-data handler.
        /// </summary>
        private SysCalibrationModuleInfo GetSysCalibrationModuleInfoFromNngPM(IXVOTRA.NngComm.BusinessModel.Module.NngCalibrationPM nngPM)
        {
            return new SysCalibrationModuleInfo()
            {
                ID = nngPM.Id,
                RangText = nngPM.InnerRangText,
                Lrv = nngPM.Lrv,
                Urv = nngPM.Urv,
                CalModuleType = nngPM.PMType,
                Unit = nngPM.InnerPType == Obdalio.Core.PressureType.Absolute ? string.Format("{0}.a", nngPM.UnitText) : nngPM.UnitText,
                RangWithoutUnit = $"({Math.Round(nngPM.Lrv, 2)}~{Math.Round(nngPM.Urv, 2)})"
            };
        }

        /// <summary>
        /// Returns the first module of the requested type from GetCalibrationPMs, or a freshly
        /// created object, never null, when the list is null or has no match.
        /// </summary>
        private IXVOTRA.NngComm.BusinessModel.Module.NngCalibrationPM GetCalibrationPM(BoardPMType pMType)
        {
            var nngPM = new IXVOTRA.NngComm.BusinessModel.Module.NngCalibrationPM();
            if (pMType == BoardPMType.Main)
            {
                ModuleAPI.GetModuleInfoByIndex((int)BoardPMType.Main);
            }
            var modules = ModuleAPI.GetCalibrationPMs();
            if (modules != null)
            {
                foreach (var item in modules.Modules)
                {
                    if (item.PMType == pMType)
                    {
                        nngPM = item;
                        break;
                    }
                }
            }

            return nngPM;
        }

        /// <summary>
        /// Sends the target in the controller's current unit and pressure type from GetTargetInfo,
        /// so calibration points are read in that unit; any exception yields false.
        /// </summary>
        private bool SetTarget(double target)
        {
            try
            {
                var info = ControllerAPI.GetTargetInfo();
                var res = ControllerAPI.SetTarget(target, info.UnitId, info.PType, false);
                return res.IsSuccess;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Passes only when the two standard values differ by more than 20% of the span; with a
        /// span of 10, 5 and 7.5 differ by 2.5 and pass, while 5 and 6 show the too-small warning.
        /// </summary>
        private bool CheckStandardDifference(float standardVal, float lastStandard)
        {

            double minPoint = (this.CalibrationModule.Urv - this.CalibrationModule.Lrv) * AllowedCalibrationDifferencen;
            if (minPoint < Math.Abs(lastStandard - standardVal))
            {
                return true;
            }
            else
            {
                var res = LanguageHelper.LanguageResource;
                var dialogErr = new WarningInfoDialog(res["LAN_Warning"].ToString(), res["LAN_CalibratedPointDifferenceTooSmallWarning"].ToString(), false);
                dialogErr.ShowDialog();
                return false;
            }
        }
        /// <summary>
        /// Both texts go through float.Parse. Adding the correction compares the indicated value
        /// with the standard as it will be written: with a span of 10 the limit is 1, and standard
        /// 5, correction 0.2 and indicated 4.5 give |4.5 − 5 + 0.2| = 0.3, which passes because it
        /// is strictly below the limit.
        /// </summary>
        private bool CheckStandardDeviation(string strStandard, string strRef)
        {
            float standardVal = float.Parse(strStandard);
            float refVal = float.Parse(strRef);
            double maxDeviation = (this.CalibrationModule.Urv - this.CalibrationModule.Lrv) * AllowedCalibrationDeviation;
            if(maxDeviation > Math.Abs((refVal - standardVal) + CorrectionAltitudePressure))
            {
                return true;
            }
            else
            {
                var res = LanguageHelper.LanguageResource;
                var dialogErr = new WarningInfoDialog(res["LAN_Warning"].ToString(), res["LAN_IndicatingValueDeviationTooLargeWarning"].ToString(), false);
                dialogErr.ShowDialog();
                return false;
            }              
            
        }

        /// <summary>
        /// An unsaved session asks first, and only an explicit false from the dialog keeps the
        /// window open; otherwise the session is aborted. In every path that continues, the
        /// live-data handler is detached, the controller vented and the window closed.
        /// </summary>
        private void ExitCalibration()
        {
            if (!IsCalibratSaved)
            {
                var res = LanguageHelper.LanguageResource;
                var dialogQst = new QuestionDialog(res["LAN_Warning"].ToString(), res["LAN_CalAbortWarningMsg"].ToString(), "", "");
                if (dialogQst.ShowDialog() == false)
                    return;
                ModuleAPI.CalAbort(CalibrationModule.ModuleIndex, Role, CalibrationModule.IsMultiRange);
            }
            ControllerAPI.LiveDataReceived -= ReceiveLiveData;
            var res1 = ControllerAPI.SetVent();
           
            RaiseCloseRequest(false);
        }
    }
}
