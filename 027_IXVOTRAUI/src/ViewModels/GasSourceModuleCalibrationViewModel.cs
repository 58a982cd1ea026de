/*
 * Backs a gas source module screen that shows two live pressure readings and zeroes either sensor.
 * ReceiveLiveData picks the PM5 and PM6 entries out of each frame for S1 and S2. Zeroing follows
 * the same steps for both sensors: exhaust, a confirmation dialog, an output write built from the
 * current valve states, then the zero call. ZeroFail handles each failed step. IsCalibrationing
 * puts the screen into its calibration state, and leaving detaches the handler and vents.
 */
using IXVOTRA.Common.Enum;
using Configuration;
using CommunityToolkit.Mvvm.Input;
using IXVOTRA.NngClient.API;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using IXVOTRA.UI.Views.Diglog;
using System.Windows;
using IXVOTRA.UI.ViewModels.Dialog;
using IXVOTRA.NngClient.Model;
using IXVOTRA.NngComm.BusinessModel.Controller;

namespace IXVOTRA.UI.ViewModels
{
    public class GasSourceModuleCalibrationViewModel : WindowViewModelMainBase
    {
        private NngCalibrationRole Role;
        Configuration.LanguageResource rd = LanguageHelper.LanguageResource;
        /// <summary>
        /// Removing the handler before adding it keeps at most one copy of this instance's handler
        /// on the event.
        /// </summary>
        public GasSourceModuleCalibrationViewModel(NngCalibrationRole role)
        {
            Role = role;
            IsUser =  role==NngCalibrationRole.User ? true : false;
            IsPumpAssemblySupport = IXVOTRA.NngClient.API.ControllerAPI.GetNngLiveData().IsPumpAssemblySupport;
            IsCalibrationing = false;
            this.SetS1ClearZeroCommand = new RelayCommand(SetS1Zero);
            this.SetS2ClearZeroCommand = new RelayCommand(SetS2Zero);
            this.StartCalibrationCommand = new RelayCommand(StartCalibration);
            this.GetGasSourceModuleInfoCommand = new RelayCommand(GetGasSourceModuleInfo);


            ControllerAPI.LiveDataReceived -= ReceiveLiveData;
            ControllerAPI.LiveDataReceived += ReceiveLiveData;
        }


        /// <summary>
        /// While this flag is set, GoBack only clears it instead of leaving the screen.
        /// </summary>
        private void StartCalibration() { 
            IsCalibrationing = true;
            ControllerAPI.SetVent();      
        }

        private void GetGasSourceModuleInfo()
        {
            GasSourceModuleInfoDialog dialog = new GasSourceModuleInfoDialog();
            dialog.ShowDialog();
        }


        /// <summary>
        /// Zeroes S1, the PM5 reading. SetExhaust must succeed, the exhaust dialog must return
        /// true, and the current gas control state must be available. The outputs are then
        /// rewritten from that state, with two switches forced true. A successful run shows no
        /// dialog and makes no SetMeasure call here.
        /// </summary>
        private void SetS1Zero()
        {
            if (ControllerAPI.SetExhaust())
            {
                GasExhaustDialog dialog = new GasExhaustDialog();
                var ret = dialog.ShowDialog();
                if (ret==true)
                {
                    var gasInfo = ControllerAPI.GetNngLiveData()?.NngGasCtrlInfo;
                    if (gasInfo != null)
                    {
                        var setsucc = ControllerAPI.SetGasControlOutput_All(1, 1, (float)gasInfo.Pump, true,
                            gasInfo.V1, gasInfo.V2, true, gasInfo.V4, gasInfo.V5, gasInfo.V6, gasInfo.IV);
                        // The && short-circuits, so when the output write fails the zero call is
                        // skipped and both flags are false.
                        var setsucc2 = setsucc && ControllerAPI.SetGasSourcePMZero(true);
                        if (!setsucc || !setsucc2)
                        {
                            ZeroFail();
                        }
                    }
                    else
                    {
                        ZeroFail();
                    }
                }
                else if (ret == false && (dialog._ViewModel as GasExhaustViewModel)?.IsCancel == false)
                {
                    // A false result counts as a failure only when the dialog's view model reports
                    // it was not cancelled. A cancel, a null result or another view model type
                    // falls to the else branch, which calls SetMeasure without showing an error.
                    ZeroFail();
                }
                else
                {
                    ControllerAPI.SetMeasure(false, true);
                }
            }
            else
            {
                ZeroFail();
            }
        }

        /// <summary>
        /// Same sequence as SetS1Zero, but for S2 (the PM6 reading), passing false to
        /// SetGasSourcePMZero.
        /// </summary>
        private void SetS2Zero()
        {
            if (ControllerAPI.SetExhaust())
            {
                GasExhaustDialog dialog = new GasExhaustDialog();
                var ret = dialog.ShowDialog();
                if (ret == true)
                {
                    var gasInfo = ControllerAPI.GetNngLiveData()?.NngGasCtrlInfo;
                    if (gasInfo != null)
                    {
                        var setsucc = ControllerAPI.SetGasControlOutput_All(1, 1, (float)gasInfo.Pump, true,
                            gasInfo.V1, gasInfo.V2, true, gasInfo.V4, gasInfo.V5, gasInfo.V6, gasInfo.IV);
                        var setsucc2 = setsucc && ControllerAPI.SetGasSourcePMZero(false);
                        if (!setsucc || !setsucc2)
                        {
                            ZeroFail();
                        }
                    }
                    else
                    {
                        ZeroFail();
                    }
                }
                else if (ret == false && (dialog._ViewModel as GasExhaustViewModel)?.IsCancel == false)
                {
                    ZeroFail();
                }
                else
                {
                    ControllerAPI.SetMeasure(false, true);
                }
            }
            else
            {
                ZeroFail();
            }
        }

        /// <summary>
        /// Calls SetMeasure(false, true) first, the same call made after a cancelled exhaust. It
        /// then shows a failure dialog whose message joins the zero-clearing and failed strings.
        /// </summary>
        private void ZeroFail()
        {
            ControllerAPI.SetMeasure(false, true);
            var res= LanguageHelper.LanguageResource;
            var win = new Framework.InformationDialog(res["LAN_ZeroClearing"], CombineMultiLanguage(new List<string> { res["LAN_ZeroClearing"],res["LAN_Failed"] }), false);
            win.ShowDialog();
        }

        /// <summary>
        /// While calibrating, Back only clears IsCalibrationing and stays on the screen. A second
        /// Back detaches the live-data handler, vents and navigates.
        /// </summary>
        public override void GoBack()
        {
            if (IsCalibrationing)
            {
                IsCalibrationing = !IsCalibrationing;
                return;
            }
            else
            {

                   ControllerAPI.LiveDataReceived -= ReceiveLiveData;
                    ControllerAPI.SetVent();
                    base.GoBack();
                }

        }
            /// <summary>
            /// Unlike GoBack, this leaves at once, even during calibration, with the same detach
            /// and vent steps.
            /// </summary>
            public override void GoHomepage()
            {
               
                   ControllerAPI.LiveDataReceived -= ReceiveLiveData;
                    ControllerAPI.SetVent();
                    base.GoHomepage();
               
            }
        private bool _IsUser = true;
        public bool IsUser
        {
            get { return _IsUser; }
            set { SetProperty(ref _IsUser, value); }
        }
        private bool _IsPumpAssemblySupport;

        public bool _IsCalibrationing =false;
        public bool IsCalibrationing
        {
            get { return _IsCalibrationing; }
            set { SetProperty(ref _IsCalibrationing, value); }
        }

        public bool IsPumpAssemblySupport
        {
            get { return _IsPumpAssemblySupport; }
            set { SetProperty(ref _IsPumpAssemblySupport, value); }
        }
        public ICommand SetS1ClearZeroCommand { get; private set; }

        public ICommand SetS2ClearZeroCommand { get; private set; }

        public ICommand StartCalibrationCommand { get; private set; }

        public ICommand GetGasSourceModuleInfoCommand { get; private set; }


        private string _S1PressureUnit = string.Empty;
        public string S1PressureUnit
        {
            get { return _S1PressureUnit; }
            set
            {
                SetProperty(ref _S1PressureUnit, value);
            }
        }
        private string _S2PressureUnit = string.Empty;
        public string S2PressureUnit
        {
            get { return _S2PressureUnit; }
            set
            {
                SetProperty(ref _S2PressureUnit, value);
            }
        }

        private string _S1ValueText;
        public string S1ValueText
        {
            get { return _S1ValueText; }
            set { SetProperty(ref _S1ValueText, value); }
        }

        private string _S2ValueText;
        public string S2ValueText
        {
            get { return _S2ValueText; }
            set { SetProperty(ref _S2ValueText, value); }
        }

        /// <summary>
        /// 接收实时数据
        /// </summary>
        private void ReceiveLiveData(LiveData liveData)
        {
            // Takes the first PM5 entry for S1 and the first PM6 entry for S2. A null frame, a
            // null list or a missing entry leaves the previous unit and value unchanged.
            var s1 = liveData?.RealTimeInfo?.FirstOrDefault(o => o.Type == ExtendInfoType.PM5);
            if (s1 != null)
            {
                S1PressureUnit = s1.UnitText;
                S1ValueText = s1.ValueText;
            }
            var s2 = liveData?.RealTimeInfo?.FirstOrDefault(o => o.Type == ExtendInfoType.PM6);
            if (s2 != null)
            {
                S2PressureUnit = s2.UnitText;
                S2ValueText = s2.ValueText;
            }
        }
    }
}
