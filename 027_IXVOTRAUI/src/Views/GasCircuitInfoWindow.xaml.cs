/*
 * Shows a live view of a gas circuit's valves, pump, sensors and DRV outputs, and lets the
 * operator command them. The constructor subscribes to ControllerAPI.LiveDataReceived and reads
 * one snapshot to pick the board category and remember the starting DRV1/DRV2 states. It also
 * fills in the firmware build details. Each live-data event is marshalled onto the UI thread and
 * copied into the bound LiveData and GasCircuitInfo objects, which the button handlers read to
 * decide what to send. Toggle buttons send the inverse of the last reported state, numeric buttons
 * go through a DigitalKeyboard dialog, and set point or control requests first restore the
 * remembered DRV states when the meteorology flag is set.
 */
using Configuration;
using Framework;
using MaterialDesignThemesBase;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.Model;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace IXVOTRA.UI.Views
{
    public partial class GasCircuitInfoWindow : RangeWindowBase
    {
        /// <summary>
        /// The default values are created once at registration, so every window that never assigns
        /// LiveData or GasCircuitInfo shares and mutates the same default object.
        /// </summary>
        public static readonly DependencyProperty LiveDataProperty =
            DependencyProperty.Register("LiveData", typeof(LiveData), typeof(FluidCircuitInfoWindow), new PropertyMetadata(new LiveData()));
        public static readonly DependencyProperty GasCircuitInfoProperty =
            DependencyProperty.Register("GasCircuitInfo", typeof(GasCircuitInfo), typeof(GasCircuitInfoWindow), new PropertyMetadata(new GasCircuitInfo()));
        /// <summary>
        /// Medium is both the default and the value the constructor falls back to when there is no
        /// electronic regulator and the reported category is neither Low nor High.
        /// </summary>
        public static readonly DependencyProperty ControlBoardCategoryProperty =
            DependencyProperty.Register("ControlBoardCategory", typeof(ControlBoardCategory), typeof(GasCircuitInfoWindow), new PropertyMetadata(ControlBoardCategory.Medium));

        public LiveData LiveData
        {
            get { return (LiveData)GetValue(LiveDataProperty); }
            set { SetValue(LiveDataProperty, value); }
        }
        public GasCircuitInfo GasCircuitInfo
        {
            get { return (GasCircuitInfo)GetValue(GasCircuitInfoProperty); }
            set { SetValue(GasCircuitInfoProperty, value); }
        }
        public ControlBoardCategory ControlBoardCategory
        {
            get { return (ControlBoardCategory)GetValue(ControlBoardCategoryProperty); }
            set { SetValue(ControlBoardCategoryProperty, value); }
        }

        /// <summary>
        /// DRV1 and DRV2 output states taken from the snapshot read in the constructor; ResetDrv12
        /// writes these values back to the outputs.
        /// </summary>
        bool _OriginDrv1State = false;
        bool _OriginDrv2State = false;
        /// <summary>
        /// Set once in the constructor from the controller's meteorology mode; when true, set point
        /// and control requests restore the DRV outputs before sending.
        /// </summary>
        bool _IsBPBoard = false;

        public GasCircuitInfoWindow()
        {
            InitializeComponent();
            
            // Subscribing before reading the snapshot means packets pushed while the rest of the
            // constructor runs are already routed to ReceiveLiveData.
            ControllerAPI.LiveDataReceived += ReceiveLiveData;

            var liveData = ControllerAPI.GetLiveData();

            // Written only here and never by ReceiveGasCircuitInfo, so it reflects the controller
            // as it was when the window opened.
            GasCircuitInfo.IsPumpAssemblySupport = liveData.IsPumpAssemblySupport;

            // With an electronic regulator the reported category is used as is. Without one, only
            // Low or High pass through, so a reported Medium, or any other value, ends up as
            // Medium.
            if (liveData.HasElecPressureRugulator)
            {
                ControlBoardCategory = liveData.ControlBoardCategory;
            }
            else
            {
                if (liveData.ControlBoardCategory == ControlBoardCategory.Low ||
                    liveData.ControlBoardCategory == ControlBoardCategory.High)
                {
                    ControlBoardCategory = liveData.ControlBoardCategory;
                }
                else
                {
                    ControlBoardCategory = ControlBoardCategory.Medium;
                }
            }

            // Captured once; later packets update GasCircuitInfo.DRV1/DRV2 but never these fields,
            // so they keep the opening state for ResetDrv12.
            _OriginDrv1State = liveData.ExtendInterfaceStatus.DRV1;

            _OriginDrv2State = liveData.ExtendInterfaceStatus.DRV2;

            var firmwareBuildInfo = SystemAPI.GetFirmwareBuildInfo();

            // Build time and CRC check code are shown exactly as the SystemAPI returns them, with
            // no formatting.
            tbBuidTime.Text = firmwareBuildInfo.FirmwareBuildTime;
            tbCheckCode.Text = firmwareBuildInfo.FirmwareCrcCheckCode;

            _IsBPBoard = ControllerAPI.GetControllerMeteorologyMode().IsMeteorologyVersion;
        }
        /// <summary>
        /// Runs for every live-data packet the controller pushes. Dispatcher.Invoke runs the copy
        /// on the window's UI thread and blocks the raising thread until it finishes, so the bound
        /// objects are only changed from the thread that owns the bindings.
        /// </summary>
        private void ReceiveLiveData(IXVOTRA.NngClient.Model.LiveData liveData)
        {
            Dispatcher.Invoke(() =>
            {
                // The target arrives as text and is parsed with the current culture; text that is
                // not a number makes double.Parse throw inside the dispatched call.
                LiveData.SetPoint = double.Parse(liveData.TargetValueText);
                LiveData.UnitID = liveData.UnitID;
                LiveData.UnitText = liveData.UnitText;
                LiveData.ControlStatus = liveData.ControlStatus;
                GasCircuitInfo.BaroText = liveData.ATMPM_PValueText;
                GasCircuitInfo.BaroUnit = liveData.ATMPM_UnitText;

                // Valve, pump, sensor and DRV fields refresh only when the packet carries gas
                // control info. Otherwise they keep their last values, while set point, unit,
                // status and barometer still update.
                if (liveData.GasControlInfo != null)
                {
                    ReceiveGasCircuitInfo(liveData);
                }
            });
        }
        /// <summary>
        /// Copies each valve's boolean with an on/off label, then the pump and inlet/outlet texts,
        /// DRV states, external module reading, sensor texts and high/low pressure readings. Valve
        /// and sensor texts come from GasControlInfo, while DRV states, the external module and the
        /// pressure units come from the outer live data.
        /// </summary>
        private void ReceiveGasCircuitInfo(IXVOTRA.NngClient.Model.LiveData livedata)
        {
            var gasControlInfo = livedata.GasControlInfo;

            // V1
            GasCircuitInfo.V1 = gasControlInfo.V1;
            // The on/off labels are literal strings and are not looked up through LanguageHelper
            // like the dialog texts.
            GasCircuitInfo.V1Text = gasControlInfo.V1 ? "on" : "off";

            // V2
            GasCircuitInfo.V2 = gasControlInfo.V2;
            GasCircuitInfo.V2Text = gasControlInfo.V2 ? "on" : "off";

            // V3
            GasCircuitInfo.V3 = gasControlInfo.V3;
            GasCircuitInfo.V3Text = gasControlInfo.V3 ? "on" : "off";

            // V4
            GasCircuitInfo.V4 = gasControlInfo.V4;
            GasCircuitInfo.V4Text = gasControlInfo.V4 ? "on" : "off";

            // V5
            GasCircuitInfo.V5 = gasControlInfo.V5;
            GasCircuitInfo.V5Text = gasControlInfo.V5 ? "on" : "off";

            // V6
            GasCircuitInfo.V6 = gasControlInfo.V6;
            GasCircuitInfo.V6Text = gasControlInfo.V6 ? "on" : "off";

            // VVent
            GasCircuitInfo.VVent = gasControlInfo.VVent;
            GasCircuitInfo.VVentText = gasControlInfo.VVent ? "on" : "off";

            // IV
            GasCircuitInfo.IV = gasControlInfo.IV;
            GasCircuitInfo.IVText = gasControlInfo.IV ? "on" : "off";

            GasCircuitInfo.PumpText = gasControlInfo.PumpText;
            GasCircuitInfo.VInText = gasControlInfo.VInText;
            GasCircuitInfo.VOutText = gasControlInfo.VOutText;

            GasCircuitInfo.DRV1 = livedata.ExtendInterfaceStatus.DRV1;
            GasCircuitInfo.DRV1Text = livedata.ExtendInterfaceStatus.DRV1 ? "on" : "off";
            GasCircuitInfo.DRV2 = livedata.ExtendInterfaceStatus.DRV2;
            GasCircuitInfo.DRV2Text = livedata.ExtendInterfaceStatus.DRV2 ? "on" : "off";

            // When the external module is offline its value and unit are left untouched, so a
            // module that drops offline keeps showing its last reading.
            if (livedata.IsExternalModuleOnline)
            {
                GasCircuitInfo.ExtModuleValueText = livedata.ExtPM_PValueText;
                GasCircuitInfo.ExtModuleUnitText = livedata.ExtPM_UnitText;
            }

            GasCircuitInfo.S1Text = gasControlInfo.S1Text;
            GasCircuitInfo.S2Text = gasControlInfo.S2Text;

            GasCircuitInfo.PMHText = gasControlInfo.PMHText;
            GasCircuitInfo.PMHUnitText = livedata.IPMH_UnitText;
            GasCircuitInfo.PMLText = gasControlInfo.PMLText;
            GasCircuitInfo.PMLUnitText = livedata.IPML_UnitText;
        }

        /// <summary>
        /// Setting DialogResult needs the window to have been opened with ShowDialog, otherwise WPF
        /// throws; the value is handed back to the code that opened it.
        /// </summary>
        private void CloseWindow(bool result)
        {
            this.DialogResult = result;
            Close();
        }

        /// <summary>
        /// Sends the inverse of the last reported V2 state. GasCircuitInfo.V2 is not changed here,
        /// so the view shows the new state only after a later packet reports it. A false result
        /// shows a localized Setting/Failed dialog.
        /// </summary>
        private void btnV2_Click(object sender, RoutedEventArgs e)
        {
            var language = LanguageHelper.LanguageResource;
            bool result = ControllerAPI.SetGasControlOutput_V2(!GasCircuitInfo.V2);

            if (!result)
            {
                var infoDialog = new InformationDialog(language["LAN_Setting"], CombineMultiLanguage(new List<string>() {
                    language["LAN_Setting"], language["LAN_Failed"]
                }));
                infoDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Opens a keyboard limited to 0..1 with no unit, prefilled with the current pump text.
        /// Only a true dialog result sends the value, parsed as float; cancelling sends nothing.
        /// </summary>
        private void btnPump_Click(object sender, RoutedEventArgs e)
        {
            var language = LanguageHelper.LanguageResource;
            string unitText = "";
            ValueRangeType valueRange = new ValueRangeType(0, 1, unitText);
            
            var keyboard = new DigitalKeyboard("Pump", valueRange, GasCircuitInfo.PumpText);
            if (keyboard.ShowDialog().Value)
            {
                bool result = ControllerAPI.SetGasControlOutput_Pump(float.Parse(keyboard.ReturnValue));
                if (!result)
                {
                    var infoDialog = new InformationDialog(language["LAN_Setting"], CombineMultiLanguage(new List<string>() {
                        language["LAN_Setting"], language["LAN_Failed"]
                    }));
                    infoDialog.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Same toggle pattern as btnV2_Click: the inverse of the last reported V1 is sent, and
        /// failure shows the Setting/Failed dialog.
        /// </summary>
        private void btnV1_Click(object sender, RoutedEventArgs e)
        {
            var language = LanguageHelper.LanguageResource;
            bool result = ControllerAPI.SetGasControlOutput_V1(!GasCircuitInfo.V1);

            if (!result)
            {
                var infoDialog = new InformationDialog(language["LAN_Setting"], CombineMultiLanguage(new List<string>() {
                    language["LAN_Setting"], language["LAN_Failed"]
                }));
                infoDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Same toggle pattern, applied to IV.
        /// </summary>
        private void btnIV_Click(object sender, RoutedEventArgs e)
        {
            var language = LanguageHelper.LanguageResource;
            bool result = ControllerAPI.SetGasControlOutput_IV(!GasCircuitInfo.IV);

            if (!result)
            {
                var infoDialog = new InformationDialog(language["LAN_Setting"], CombineMultiLanguage(new List<string>() {
                    language["LAN_Setting"], language["LAN_Failed"]
                }));
                infoDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Same toggle pattern for VVent, sent through the Vent output call.
        /// </summary>
        private void btnVVent_Click(object sender, RoutedEventArgs e)
        {
            var language = LanguageHelper.LanguageResource;
            bool result = ControllerAPI.SetGasControlOutput_Vent(!GasCircuitInfo.VVent);

            if (!result)
            {
                var infoDialog = new InformationDialog(language["LAN_Setting"], CombineMultiLanguage(new List<string>() {
                    language["LAN_Setting"], language["LAN_Failed"]
                }));
                infoDialog.ShowDialog();
            }
        }

        private void btnV3_Click(object sender, RoutedEventArgs e)
        {
            var language = LanguageHelper.LanguageResource;
            bool result = ControllerAPI.SetGasControlOutput_V3(!GasCircuitInfo.V3);

            if (!result)
            {
                var infoDialog = new InformationDialog(language["LAN_Setting"], CombineMultiLanguage(new List<string>() {
                    language["LAN_Setting"], language["LAN_Failed"]
                }));
                infoDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Same 0..1 keyboard flow as the pump, prefilled with the current VIn text.
        /// </summary>
        private void btnVIn_Click(object sender, RoutedEventArgs e)
        {
            var language = LanguageHelper.LanguageResource;
            string unitText = "";
            ValueRangeType valueRange = new ValueRangeType(0, 1, unitText);
            
            var keyboard = new DigitalKeyboard("VIn", valueRange, GasCircuitInfo.VInText);
            if (keyboard.ShowDialog().Value)
            {
                bool result = ControllerAPI.SetGasControlOutput_VIn(float.Parse(keyboard.ReturnValue));

                if (!result)
                {
                    var infoDialog = new InformationDialog(language["LAN_Setting"], CombineMultiLanguage(new List<string>() {
                        language["LAN_Setting"], language["LAN_Failed"]
                    }));
                    infoDialog.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Same 0..1 keyboard flow as the pump, prefilled with the current VOut text.
        /// </summary>
        private void btnVOut_Click(object sender, RoutedEventArgs e)
        {
            var language = LanguageHelper.LanguageResource;
            string unitText = "";
            ValueRangeType valueRange = new ValueRangeType(0, 1, unitText);
            
            var keyboard = new DigitalKeyboard("VOut", valueRange, GasCircuitInfo.VOutText);
            if (keyboard.ShowDialog().Value)
            {
                bool result = ControllerAPI.SetGasControlOutput_VOut(float.Parse(keyboard.ReturnValue));

                if (!result)
                {
                    var infoDialog = new InformationDialog(language["LAN_Setting"], CombineMultiLanguage(new List<string>() {
                        language["LAN_Setting"], language["LAN_Failed"]
                    }));
                    infoDialog.ShowDialog();
                }
            }
        }
        private void btnV4_Click(object sender, RoutedEventArgs e)
        {
            var language = LanguageHelper.LanguageResource;
            bool result = ControllerAPI.SetGasControlOutput_V4(!GasCircuitInfo.V4);

            if (!result)
            {
                var infoDialog = new InformationDialog(language["LAN_Setting"], CombineMultiLanguage(new List<string>() {
                    language["LAN_Setting"], language["LAN_Failed"]
                }));
                infoDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Same toggle pattern, but V5 goes through the safety output call while the other valves
        /// use the plain gas control calls.
        /// </summary>
        private void btnV5_Click(object sender, RoutedEventArgs e)
        {
            var language = LanguageHelper.LanguageResource;
            bool result = ControllerAPI.SetSafetyGasControlOutPut_V5(!GasCircuitInfo.V5);

            if (!result)
            {
                var infoDialog = new InformationDialog(language["LAN_Setting"], CombineMultiLanguage(new List<string>() {
                    language["LAN_Setting"], language["LAN_Failed"]
                }));
                infoDialog.ShowDialog();
            }
        }

        private void btnV6_Click(object sender, RoutedEventArgs e)
        {
            var language = LanguageHelper.LanguageResource;
            bool result = ControllerAPI.SetGasControlOutput_V6(!GasCircuitInfo.V6);

            if (!result)
            {
                var infoDialog = new InformationDialog(language["LAN_Setting"], CombineMultiLanguage(new List<string>() {
                    language["LAN_Setting"], language["LAN_Failed"]
                }));
                infoDialog.ShowDialog();
            }
        }


        /// <summary>
        /// Unsubscribes before closing so the controller no longer calls into this window after it
        /// is gone.
        /// </summary>
        private void btnGoBack_Click(object sender, MouseButtonEventArgs e)
        {
            ControllerAPI.LiveDataReceived -= ReceiveLiveData;
            CloseWindow(false);
        }

        /// <summary>
        /// Range and unit come from a fresh GetTargetInfo call, not from the bound LiveData. For
        /// example, Lrv 0, Urv 100 and unit kPa give a keyboard that accepts 0..100 and shows "
        /// kPa".
        /// </summary>
        private void btnSetPoint_Click(object sender, RoutedEventArgs e)
        {
            var language = LanguageHelper.LanguageResource;
            var targetInfo = ControllerAPI.GetTargetInfo();
            string unitText = " " + targetInfo.UnitText;

            ValueRangeType valueRange = new ValueRangeType(targetInfo.Lrv, targetInfo.Urv, unitText);

            var keyboard = new DigitalKeyboard(language["LAN_SetPoint"], valueRange, targetInfo.TargetValueText);
            if (keyboard.ShowDialog().Value)
            {
                // With the meteorology flag set, both DRV outputs return to their opening states
                // before the new target is sent.
                if (_IsBPBoard) ResetDrv12();

                // The unit id and pressure type come from the same target info. A failed result
                // shows the controller's message for result.Code rather than a generic failure
                // text.
                var result = ControllerAPI.SetTarget(double.Parse(keyboard.ReturnValue), targetInfo.UnitId, targetInfo.PType, false);
                if (!result.IsSuccess)
                {
                    var infoDialog = new ErrorInfoDialog(language["LAN_SetPoint"], NngMutualInfoHelper.GetSystemErrorMessage(result.Code));
                    infoDialog.ShowDialog();
                }
            }
        }

        /// <summary>
        /// SetVent reports only a boolean, so failure can only show the generic Evacuate/Failed
        /// message.
        /// </summary>
        private void btnEvacuate_Click(object sender, RoutedEventArgs e)
        {
            bool result = ControllerAPI.SetVent();
            if (!result)
            {
                var language = LanguageHelper.LanguageResource;
                var infoDialog = new InformationDialog(language["LAN_Evacuate"], CombineMultiLanguage(new List<string>() {
                    language["LAN_Evacuate"], language["LAN_Failed"]
                }));
                infoDialog.ShowDialog();
            }
        }

        private void btnMeasure_Click(object sender, RoutedEventArgs e)
        {
            bool result = ControllerAPI.SetMeasure();

            if (!result)
            {
                var language = LanguageHelper.LanguageResource;
                var infoDialog = new InformationDialog(language["LAN_Measure"], CombineMultiLanguage(new List<string>() {
                    language["LAN_Measure"], language["LAN_Failed"]
                }));
                infoDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Restores the DRV outputs first on a meteorology board, as btnSetPoint_Click does, then
        /// shows the controller's message for any error code.
        /// </summary>
        private void btnControl_Click(object sender, RoutedEventArgs e)
        {
            if (_IsBPBoard) ResetDrv12();

            var result = ControllerAPI.SetControl();

            if (!result.IsSuccess)
            {
                var language = LanguageHelper.LanguageResource;
                var infoDialog = new ErrorInfoDialog(language["LAN_Control"], NngMutualInfoHelper.GetSystemErrorMessage(result.Code));
                infoDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Puts DRV2 into fixed output mode, then sets it to the inverse of the last reported
        /// state. Because of the &amp;&amp;, the on/off write is skipped when the mode write fails,
        /// and no dialog is shown either way.
        /// </summary>
        private void btnDRV2_Click(object sender, RoutedEventArgs e)
        {
            var type = ExtendInterfaceType.DRV2;
            var opt = SystemAPI.GetExtendInterfaceDRVOption(type);

            bool isOn = GasCircuitInfo.DRV2;

            opt.OutputMode = ExtendInterfaceOutputMode.Fixed;

            var result = SystemAPI.SetExtendInterfaceDRVOption(opt) &&
                SystemAPI.SetExtendInterfaceDOIsOn(type, !isOn);
        }

        /// <summary>
        /// Same as btnDRV2_Click for DRV1: fixed mode first, then the inverse of the last reported
        /// state.
        /// </summary>
        private void btnDRV1_Click(object sender, RoutedEventArgs e)
        {
            var type = ExtendInterfaceType.DRV1;
            var opt = SystemAPI.GetExtendInterfaceDRVOption(type);
            opt.OutputMode = ExtendInterfaceOutputMode.Fixed;

            bool isOn = GasCircuitInfo.DRV1;

            var result = SystemAPI.SetExtendInterfaceDRVOption(opt) &&
                SystemAPI.SetExtendInterfaceDOIsOn(type, !isOn);
        }

        /// <summary>
        /// Forces both DRV outputs into fixed mode and writes back the states captured when the
        /// window opened. For each output the state is written only if its mode write succeeds, and
        /// DRV2 is still handled when DRV1's writes fail.
        /// </summary>
        private void ResetDrv12()
        {
            var type1 = ExtendInterfaceType.DRV1;
            var type2 = ExtendInterfaceType.DRV2;

            var opt1 = SystemAPI.GetExtendInterfaceDRVOption(type1);
            opt1.OutputMode = ExtendInterfaceOutputMode.Fixed;

            var opt2 = SystemAPI.GetExtendInterfaceDRVOption(type2);
            opt2.OutputMode = ExtendInterfaceOutputMode.Fixed;

            var result1 = SystemAPI.SetExtendInterfaceDRVOption(opt1) && SystemAPI.SetExtendInterfaceDOIsOn(type1, _OriginDrv1State);

            var result2 = SystemAPI.SetExtendInterfaceDRVOption(opt2) && SystemAPI.SetExtendInterfaceDOIsOn(type2, _OriginDrv2State);
        }

    }
}
