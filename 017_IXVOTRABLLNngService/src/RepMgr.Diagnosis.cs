/*
 * Request handlers for a message-based service, mostly taking an NngCommMsg, reading a typed model
 * from it, acting on static singletons (controller board, diagnosis managers, authorization
 * manager, screen-check state) and returning a typed reply model. Diagnosis history is rebuilt by
 * parsing text records from files in a directory, while live diagnosis is a snapshot of the
 * in-memory exception dictionary. Setters that take an integer for an enum check it against the
 * enum's defined values before changing state and saving config. Screen-check handlers are wired
 * up in InitializeSCRepMgr and share one static result array between ReadTestResult and
 * WriteTestResult.
 */
namespace IXVOTRA.BLL.NngService {
    #region 项目命名空间
    #region Controller
    using IXVOTRA.BLL.AuthoriaztionManager;
    using IXVOTRA.BLL.Controller;
    using IXVOTRA.BLL.Controller.Board;
    using IXVOTRA.BLL.Controller.Liquid;
    using IXVOTRA.BLL.Controller.Liquid.Board;
    using IXVOTRA.BLL.Controller.Gas;
    using IXVOTRA.BLL.Controller.Gas.Board;
    using IXVOTRA.BLL.Diagnosis;
    using IXVOTRA.BLL.NngService.ConfigHelper;
    using IXVOTRA.Common;
    using IXVOTRA.Common.Enum;
    using IXVOTRA.DataCenter;
    using IXVOTRA.NngComm;
    using IXVOTRA.NngComm.BusinessModel;
    using IXVOTRA.NngComm.BusinessModel.Module;
    using IXVOTRA.NngComm.BusinessModel.SysData;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Obdalio.Business.Pressure;
    using Obdalio.Business.PressureModule;
    using Obdalio.Core.Switch;
    using Obdalio.Diagnosis;
    using Obdalio.Log;
    using Obdalio.Message.NNG.CommMsg;
    #endregion
    #endregion

    partial class RepMgr {
        /// <summary>
        /// Builds a diagnosis collection from every file in the directory, visiting files in
        /// descending name order after Sort then Reverse. A missing or empty directory yields an
        /// empty collection rather than an error. Each file holds records separated by a line of
        /// stars, and a record is added only if it has a parsable error code, a trigger type of "+"
        /// or "-", and a parsable date and time. Any record missing one of these is skipped
        /// silently.
        /// </summary>
        private static NngDiagnosisCollections GetDiagnosis(string filePath) {

            NngDiagnosisCollections result = new NngDiagnosisCollections();

            if (!Directory.Exists(filePath)) {
                return result;
            }

            List<string> fileList = Directory.GetFiles(filePath).ToList();

            if (fileList.Count < 1) {
                return result;
            }
            fileList.Sort();
            fileList.Reverse();
            foreach (string item in fileList) {
                // Files that read back null or empty are skipped, so an unreadable file does not
                // stop the remaining files.
                string str = CommonMethod.GetStringByFileName(item);

                if (string.IsNullOrEmpty(str)) {
                    continue;
                }

                // Splits on the literal star separator and drops empty pieces, so leading or
                // trailing separators produce no blank records.
                string[] everydiagnosis = str.Split("********************************", StringSplitOptions.RemoveEmptyEntries);

                foreach (string diagnosisItem in everydiagnosis) {
                    int errorcode;
                    TriggerType triggerType;
                    DateTime dateTime;
                    List<string> param = null;
                    bool isSpecialFlag = false;

                    // Fields are found by line prefix, not by position, so lines within a record
                    // may appear in any order; only the first line with a given prefix is used.
                    string[] lines = diagnosisItem.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);

                    // A missing ErrorCode line gives null, which TryParse rejects, so the record
                    // is skipped. Example: "ErrorCode: 201" becomes "201", which parses to 201.
                    if (int.TryParse(lines.FirstOrDefault(o => o.StartsWith("ErrorCode:"))?.Replace("ErrorCode:", "").Trim(), out int tmperrorcode)) {
                        errorcode = tmperrorcode;
                    } else {
                        continue;
                    }

                    // The prefix is removed together with its trailing space, so "TriggerType: +"
                    // becomes "+".
                    string triggerTypeStr = lines.FirstOrDefault(o => o.StartsWith("TriggerType:"))?.Replace("TriggerType: ", "").Trim();
                    if (triggerTypeStr == "+") {
                        triggerType = TriggerType.Active;
                        // Params are read only for active records. A trailing comma is removed
                        // before splitting on "^", so "Params: 12^kPa^," becomes "12^kPa^" and
                        // then ["12", "kPa"], because empty entries are dropped.
                        string paramStr = lines.FirstOrDefault(o => o.StartsWith("Params: "))?.Replace("Params: ", "").Trim();
                        if (paramStr != null && paramStr.EndsWith(",")) {
                            paramStr = paramStr.Substring(0, paramStr.Length - 1);
                        }
                        param = paramStr?.Split("^", StringSplitOptions.RemoveEmptyEntries)?.ToList();

                        // SpecialFlag uses bool.TryParse, which accepts "True" or "false" in any
                        // letter case; a missing or unparsable value leaves the flag false.
                        string SpecialFlagStr = lines.FirstOrDefault(o => o.StartsWith("SpecialFlag:"))?.Replace("SpecialFlag:", "").Trim();
                        if (!string.IsNullOrEmpty(SpecialFlagStr)) {
                            if (bool.TryParse(SpecialFlagStr, out bool tmpSpecialFlag)) {
                                isSpecialFlag = tmpSpecialFlag;
                            }
                        }
                    } else if (triggerTypeStr == "-") {
                        // Inactive records carry no params and no special flag; they keep null and
                        // false.
                        triggerType = TriggerType.InActive;
                    } else {
                        continue;
                    }

                    // DateTime.TryParse uses the current culture, so the stored text must match
                    // the culture the service runs under, or the record is skipped.
                    if (DateTime.TryParse(lines.FirstOrDefault(o => o.StartsWith("DateTime:"))?.Replace("DateTime: ", "").Trim(), out DateTime tmpDateTime)) {
                        dateTime = tmpDateTime;
                    } else {
                        continue;
                    }
                    // A null param list becomes an empty list, so consumers always receive a
                    // non-null ExceptionParams for parsed records.
                    result.DiagnosisList.Add(new NngDiagnosis() { ExceptionCode = errorcode, ExceptionDateTime = dateTime, ExceptionTriggerType = triggerType, ExceptionParams = param ?? new List<string>(), ExceptionSpecialFlag = isSpecialFlag });
                }
            }

            return result;
        }

        /// <summary>
        /// Converts the integer to text and back into PressureMedium. Enum.TryParse accepts any
        /// numeric string, so the IsDefined check is what rejects undefined values. Example: if 9
        /// is not a member, TryParse still succeeds but IsDefined fails and the reply is false.
        /// </summary>
        private static NngBooleanModel SetPressureMedium(NngCommMsg msg) {
            NngIntgerModel nngIntgerModel = msg.GetNngModel<NngIntgerModel>();

            bool isSuccess = false;

            if (Enum.TryParse(nngIntgerModel.IntgerValue.ToString(), out PressureMedium pressureMedium)) {
                if (Enum.IsDefined(typeof(PressureMedium), pressureMedium)) {
                    // The board's mode byte is rewritten only on a liquid board and only when the
                    // current range can be read. The URV and LRV that were read are written back
                    // unchanged, so only the mode changes.
                    if (ServiceManager.Controller.Board.IsLiquidControl && ServiceManager.Controller.Board.GetControllerPressureRange(out float urv, out float lrv, out byte mode)) {
                        // Only the three named members set the mode. Any other defined member
                        // leaves the mode as it was read, yet the range is still written back.
                        if (pressureMedium == PressureMedium.Water) {
                            mode = (byte)PressureMedium.Water;
                        } else if (pressureMedium == PressureMedium.OilOrOther) {
                            mode = (byte)PressureMedium.OilOrOther;
                        } else if (pressureMedium == PressureMedium.Gas) {
                            mode = (byte)PressureMedium.Gas;
                        }
                        ServiceManager.Controller.Board.SetControllerPressureRange(urv, lrv, mode);
                    }
                    // The medium is stored on the feature and on a clone of the control option,
                    // and the clone is then applied and the common board config saved. The reply
                    // is true even when the board range write above was skipped.
                    ServiceManager.Controller.Feature.Medium = pressureMedium;
                    ControlOption controlOption = ServiceManager.Controller.ControlOption.Clone();
                    controlOption.PressureMedium = pressureMedium;
                    ServiceManager.Controller.SetControlOption(controlOption, false);
                    ControllerConfigHelper.SaveCommonBoardFeatureConfig();
                    isSuccess = true;
                }
            }

            return new NngBooleanModel(isSuccess);
        }

        private static NngIntgerModel GetPressureMedium(NngCommMsg msg) {
            // Returns the medium as its integer value, the same form SetPressureMedium accepts.
            int medium = (int)ServiceManager.Controller.Feature.Medium;
            return new NngIntgerModel(medium);
        }

        private static NngBooleanModel ProcessDiagnosticUIOpen(NngCommMsg msg) {
            NngByteModel nngByteModel = msg.GetNngModel<NngByteModel>();
            SystemPubService.ProcessDiagnosticUIOpen(nngByteModel.ByteValue);
            return new NngBooleanModel(true);
        }

        private static NngBooleanModel ProcessDiagnosticUIClose(NngCommMsg msg) {
            // Closing the diagnostic UI first turns measuring back on and resets
            // LiveDataRunningMode to 0, then forwards the close.
            ServiceManager.Controller.SetMeasure(true);
            ServiceManager.Controller.Board.LiveDataRunningMode = 0;
            SystemPubService.ProcessDiagnosticUIClose();
            return new NngBooleanModel(true);
        }

        private static NngBooleanModel ProcessDiagnosticUIStartOrStop(NngCommMsg msg) {
            SystemPubService.ProcessDiagnosticUIStartOrStop();
            return new NngBooleanModel(true);
        }

        /// <summary>
        /// Snapshots the live exception dictionary and reports every entry as active, because the
        /// dictionary holds only current exceptions. Null Params become an empty list.
        /// </summary>
        private static NngDiagnosisCollections GetFactoryDiagnosticLiveData(NngCommMsg msg) {
            NngDiagnosisCollections result = new NngDiagnosisCollections();
            foreach (KeyValuePair<int, XException> items in LiveDiagnosis.ExceptionMgr.ExceptionDictionary) {
                result.DiagnosisList.Add(new NngDiagnosis() {
                    ExceptionCode = items.Value.ErrorCode,
                    ExceptionParams = items.Value.Params?.ToList() ?? new List<string>(),
                    ExceptionDateTime = items.Value.ExceptionDateTime,
                    ExceptionTriggerType = TriggerType.Active,
                    ExceptionSpecialFlag = items.Value.SpecialFlag,
                });
            }
            return result;
        }

        /// <summary>
        /// Uses the same parse-then-IsDefined check as the pressure medium. The switch config is
        /// saved only after a valid category is applied.
        /// </summary>
        private static NngBooleanModel SetPressureSwitchCategory(NngCommMsg msg) {
            bool isSuccess = false;

            NngIntgerModel nngIntgerModel = msg.GetNngModel<NngIntgerModel>();

            if (Enum.TryParse(nngIntgerModel.IntgerValue.ToString(), out SwitchCategory switchCategory) && Enum.IsDefined(typeof(SwitchCategory), switchCategory)) {
                ServiceManager.Controller.Board.SwitchCategory = switchCategory;
                isSuccess = true;
                ExtendInterfaceConfigHelper.SaveSwitchConfig();
            } else {
                isSuccess = false;
            }

            return new NngBooleanModel(isSuccess);
        }

        private static NngBooleanModel SetSwitchValueRest(NngCommMsg msg) {
            // Resets the switch action state unconditionally; the reply is always true.
            ServiceManager.Controller.Board.SwitchAction.Reset();

            return new NngBooleanModel(true);
        }

        private static NngIntgerModel GetPowerOnSeflTestProgress(NngCommMsg msg) {
            SystemInfo systemInfo = ServiceManager.DelGetSystemInfo();
            // Caps the reported progress at 100, so 120 is sent as 100; values at or below 100
            // pass through unchanged.
            return new NngIntgerModel(systemInfo.PowerOnSeflTestProgress > 100 ? 100 : systemInfo.PowerOnSeflTestProgress);
        }

        private static NngStringModel GetAuthorizationIDCode(NngCommMsg arg) {
            NngAuthorizationID id = arg.GetNngModel<NngAuthorizationID>();
            string str = string.Empty;
            // When the request carries no model, an empty string is returned instead of calling
            // the authorization manager.
            if (id != null) {

                str = AuthorizationExpirationManager.Entity.GetIDCode(id.IsAuthorized, id.SN, id.Model);
            }
            return new NngStringModel(str);
        }

        private static NngStringModel GetAuthorizationID(NngCommMsg arg) {
            NngStringModel id = arg.GetNngModel<NngStringModel>();
            string str = string.Empty;
            if (id != null) {
                str = AuthorizationExpirationManager.Entity.GetAuthorizationCode(id.StringValue);
            }
            return new NngStringModel(str);
        }

        private static NngBooleanModel IsNeedAuthorizationPrompt(NngCommMsg arg) {
            return new NngBooleanModel(AuthorizationExpirationManager.Entity.isNeedPrompt);

        }

        private static NngBooleanModel IsNeedAuthorizationPassword(NngCommMsg arg) {
            return new NngBooleanModel(AuthorizationExpirationManager.Entity.IsNeedPassword);
        }

        private static NngBooleanModel ResetAuthorizationDate(NngCommMsg arg) {
            NngIntgerModel nngIntgerModel = arg.GetNngModel<NngIntgerModel>();
            // The value 0 resets all dates. Values 1 to 5 reset one slot, converting to a
            // zero-based index, so 3 resets slot 2. Any other value changes nothing, but the reply
            // is still true.
            if (nngIntgerModel.IntgerValue == 0) {
                AuthorizationExpirationManager.Entity.ResetAllDate();
            } else if (nngIntgerModel.IntgerValue > 0 && nngIntgerModel.IntgerValue <= 5)     // 5 is dt maxnumber
            {
                AuthorizationExpirationManager.Entity.ResetSingleDate(nngIntgerModel.IntgerValue - 1);
            }
            return new NngBooleanModel(true);
        }

        private static NngAuthorizationInfo ReadAuthorizationInfo(NngCommMsg arg) {
            NngAuthorizationInfo result = new NngAuthorizationInfo();

            AuthorizationExpirationManager entity = AuthorizationExpirationManager.Entity;

            result.AuthorizedDates = new List<DateTime>();
            result.Old_AuthorizedDates = new List<DateTime>();
            result.AuthorizedList = new List<bool>();
            // Fills three parallel lists with one entry per dtList element, so index i in each
            // list describes the same slot.
            for (int i = 0; i < entity.dtList.Count; i++) {
                result.AuthorizedDates.Add(entity.GetDateByNumber(i));
                result.Old_AuthorizedDates.Add(entity.GetOldDateByNumber(i));
                result.AuthorizedList.Add(entity.GetDateAuthorizedState(i));
            }
            result.minLeftDays = entity.MinUnauthorizedToPrompt;
            result.Enabled = entity.Enable;
            result.isNeedPrompt = entity.isNeedPrompt;
            return result;
        }

        private static NngBooleanModel SetAuthorizationInfo(NngCommMsg arg) {
            NngAuthorizationInfo info = arg.GetNngModel<NngAuthorizationInfo>();

            AuthorizationExpirationManager entity = AuthorizationExpirationManager.Entity;
            // Enable is applied whatever the Index is.
            entity.Enable = info.Enabled;
            // Index 0 writes every slot from the request lists at matching positions, so those
            // lists need at least dtList.Count entries. Index 1 to 5 writes only slot Index minus
            // 1. Any other Index changes only Enable.
            if (info.Index == 0) {
                for (int i = 0; i < entity.dtList.Count; i++) {
                    entity.SetDateByNumber(i, info.AuthorizedDates[i], info.AuthorizedList[i]);
                }
            } else if (info.Index > 0 && info.Index < 6)     // 5 dtmaxnumber 
            {
                entity.SetDateByNumber(info.Index - 1, info.AuthorizedDates[info.Index - 1], info.AuthorizedList[info.Index - 1]);
            }
            return new NngBooleanModel(true);
        }

        private static NngBooleanModel AuthorizeRemindDate(NngCommMsg arg) {
            AuthorizationExpirationManager entity = AuthorizationExpirationManager.Entity;
            // Marks the prompt date as acknowledged through the authorization manager; the reply
            // is always true.
            entity.AuthorizePromptDate();
            return new NngBooleanModel(true);
        }

        private static NngBooleanModel SetIgnoreDiagnosisCode(NngCommMsg msg) {
            NngListIntgerModel nngListIntgerModel = msg.GetNngModel<NngListIntgerModel>();
            // A missing model or list is reported as false, and nothing is changed.
            if (nngListIntgerModel == null || nngListIntgerModel.ListIntgerValue == null) {
                return new NngBooleanModel(false);
            }
            // Code 200 clears the liquid over-target flag, and only on a liquid board; code 300
            // below does the same for the gas diagnosis, and only on a gas board. This happens
            // before the codes are added to the ignore list.
            if (nngListIntgerModel.ListIntgerValue.Contains(200)) {//清除压头的溢出标志位,为了刷新新的最大压力值
                if (ServiceManager.Controller.Board.IsLiquidControl) {
                    LiquidDiagnosis.InnerLiquidDiagnosis.ResetOverTargetTriggeredFlag();
                }
            }

            if (nngListIntgerModel.ListIntgerValue.Contains(300)) {//清除压头的溢出标志位,为了刷新新的最大压力值
                if (!ServiceManager.Controller.Board.IsLiquidControl) {
                    GasDiagnosis.InnerGasDiagnosis.ResetOverTargetTriggeredFlag();
                }
            }

            // Adds only codes not already present. Example: with [200] stored and [200, 305]
            // requested, only 305 is added. Codes are never removed here.
            foreach (int item in nngListIntgerModel.ListIntgerValue) {
                if (!ServiceManager.IgnoreDiagnosisCode.Exists(o => o == item)) {
                    ServiceManager.IgnoreDiagnosisCode.Add(item);
                }
            }

            return new NngBooleanModel(true);

        }

        private static NngBooleanModel SetBgLogo(NngCommMsg msg) {

            NngStringModel nngStringModel = msg.GetNngModel<NngStringModel>();

            // The requested name is combined with the logo suffix inside the logo resources
            // directory to locate the source image.
            string fileStr = Path.Combine(ConfigDefine.Path_resources_logo, nngStringModel.StringValue + ConfigDefine.LogoFileSuffix);

            bool isSuccess = false;

            // A missing source file leaves the reply false. Otherwise the target directory is
            // created if needed and the reply reflects the copy result.
            if (File.Exists(fileStr)) {
                string destMainLogo = ServiceManager.GetSystemLogoFile();
                string destDirPath = Path.GetDirectoryName(destMainLogo);
                if (!Directory.Exists(destDirPath)) {
                    Directory.CreateDirectory(destDirPath);
                }
                isSuccess = CommonMethod.FileCopy(fileStr, destMainLogo);
            }
            return new NngBooleanModel(isSuccess);
        }
        /// <summary>
        /// Returns modules in a fixed slot order: five on a liquid board (controlling, IPMH, IPML,
        /// first external, atmospheric reference) and eight on a gas board. Absent modules are
        /// added as null entries, so slot positions keep their meaning.
        /// </summary>
        private static NngModuleInfoList GetControllerPMs(NngCommMsg msg) {
            NngModuleInfoList nngPMInfoList = new NngModuleInfoList();
            if (ServiceManager.Controller.Board.IsLiquidControl) {
                nngPMInfoList.PMs.Add(GetNngModuleInfo(((ControlBoard)LiquidControlBoard.Instance).ControllingModule));
                nngPMInfoList.PMs.Add(GetNngModuleInfo(LiquidControlBoard.Instance.IPMH));
                nngPMInfoList.PMs.Add(GetNngModuleInfo(LiquidControlBoard.Instance.IPML));
                nngPMInfoList.PMs.Add(GetNngModuleInfo(((ControlBoard)LiquidControlBoard.Instance).ExternalModules[0]));
                nngPMInfoList.PMs.Add(GetNngModuleInfo(((ControlBoard)LiquidControlBoard.Instance).ATMRefModule));
            } else {
                nngPMInfoList.PMs.Add(GetNngModuleInfo(((ControlBoard)GasControlBoard.Instance).ControllingModule));
                nngPMInfoList.PMs.Add(GetNngModuleInfo(GasControlBoard.Instance.IPMH));
                nngPMInfoList.PMs.Add(GetNngModuleInfo(GasControlBoard.Instance.IPML));
                nngPMInfoList.PMs.Add(GetNngModuleInfo(((ControlBoard)GasControlBoard.Instance).ExternalModules[0]));
                nngPMInfoList.PMs.Add(GetNngModuleInfo(GasControlBoard.Instance.OuterBPM));
                nngPMInfoList.PMs.Add(GetNngModuleInfo(GasControlBoard.Instance.InnerBPM));
                nngPMInfoList.PMs.Add(GetNngModuleInfo(GasControlBoard.Instance.PositiveSupplyPM));
                nngPMInfoList.PMs.Add(GetNngModuleInfo(GasControlBoard.Instance.VaccumSupplyPM));

            }

            return nngPMInfoList;
        }

        /// <summary>
        /// Returns null for a null module. Stability, pressure value, inner pressure type and
        /// measurement setup come from the channel's currently selected functional item, while
        /// range text, URV and LRV come from the channel's union range.
        /// </summary>
        private static NngModuleInfo GetNngModuleInfo(TelveriaPressureModule pm) {
            if (pm == null) {
                return null;
            }
            var selectedPressureFunctionalItem = pm.Channel.SelectedPressureFunctionalItem;
            NngModuleInfo tmpModule = new NngModuleInfo();

            tmpModule.PressureType = pm.Channel.PType;
            tmpModule.InnerPressureType = selectedPressureFunctionalItem.InnerRange.PType;
            tmpModule.IsOnline = pm.IsOnline;

            tmpModule.SN = pm.SN;
            tmpModule.Version = pm.SWVersion.Text;
            tmpModule.IsMultirange = pm.Channel.IsMultirange;
            tmpModule.IsStabled = selectedPressureFunctionalItem.IsStabled;
            tmpModule.PressurValue = selectedPressureFunctionalItem.VarMgr.Ref.PV.Value;
            tmpModule.PressurValueText = selectedPressureFunctionalItem.VarMgr.Ref.PV.ValueText;
            tmpModule.MeasureSetupInfo = GetNngMeasureSetupInfo(selectedPressureFunctionalItem);
            tmpModule.RangeText = pm.Channel.UnionRange.RangeText;
            tmpModule.URV = pm.Channel.UnionRange.URV;
            tmpModule.LRV = pm.Channel.UnionRange.LRV;
            // The range list skips auto-range items, so only the fixed ranges with their accuracy
            // are reported.
            foreach (var item in pm.Channel.PressureFunctionalItems.Where(o => !(o is PressureFunctionalItem_AutoRange))) {

                tmpModule.Ranges.Add(new NngModuleRange() { RangeText = item.RangeText, Accuracy = item.InnerRange.Accuracy.ToString() });
            }

            return tmpModule;
        }

        #region 屏检相关


        /// <summary>
        /// The result array is allocated once from the initial count of 4. ReadTestResult and
        /// WriteTestResult copy exactly ScreenCheckCount entries through it.
        /// </summary>
        public static int ScreenCheckCount = 4;

        public static int[] ScreenCheckResult = new int[ScreenCheckCount];

        /// <summary>
        /// Binds each screen-check method name to its handler on RepService, nine registrations in
        /// all.
        /// </summary>
        public static void InitializeSCRepMgr() {
            RepService.RegisterMessageHandler(MethodName.StartUpScreenCheck, StartUpScreenCheck);
            RepService.RegisterMessageHandler(MethodName.ShutdownScreenCheck, ShutdownScreenCheck);
            RepService.RegisterMessageHandler(MethodName.GoBack, GoBack);
            RepService.RegisterMessageHandler(MethodName.LightTest, LightTest);
            RepService.RegisterMessageHandler(MethodName.AudioTest, AudioTest);
            RepService.RegisterMessageHandler(MethodName.DeadPixelsTest, DeadPixelsTest);
            RepService.RegisterMessageHandler(MethodName.TouchTest, TouchTest);
            RepService.RegisterMessageHandler(MethodName.ReadTestResult, ReadTestResult);
            RepService.RegisterMessageHandler(MethodName.WriteTestResult, WriteTestResult); 
        }

        //屏检测
        private static NngBooleanModel StartUpScreenCheck(NngCommMsg arg) {
            // Starts the screen-check executable from ScreenCheckPath without a shell or window
            // and with redirected output read asynchronously. The call does not wait for the
            // process. A failure to start is only logged, and the reply is still true.
            try {
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.FileName = ConfigDefine.ScreenCheckPath + "//" + "IXVOTRA.ScreenCheck.exe";
                process.StartInfo.WorkingDirectory = ConfigDefine.ScreenCheckPath;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.RedirectStandardOutput = true;
                bool state = process.Start();
                process.BeginOutputReadLine();
                LogHelper.Info("FileName =" + process.StartInfo.FileName);
                LogHelper.Info("Arguments =" + process.StartInfo.Arguments);
            } catch (Exception ex) {
                LogHelper.Info("Exception =" + ex.Message);
            }
            LogHelper.Info("StartUpgrade end ");
            return new NngBooleanModel(true);
        }
        //屏检测
        private static NngBooleanModel ShutdownScreenCheck(NngCommMsg arg) {
            string processName = "IXVOTRA.ScreenCheck";
            // Matches by case-insensitive substring of the process name, so every running process
            // whose name contains the target is killed and awaited. A failure on one process is
            // logged and the loop continues.
            foreach (System.Diagnostics.Process item in System.Diagnostics.Process.GetProcesses()) {
                if (item.ProcessName.ToUpper().Contains(processName.ToUpper())) {
                    try {
                        item.Kill();
                        item.WaitForExit();
                    } catch (Exception ex) {
                        LogHelper.Error(ex);
                    }
                }
            }

            return new NngBooleanModel(true);
        }
        private static NngIntgerArrayModel ReadTestResult(NngCommMsg arg) {
            // Copies the stored results into a new array of ScreenCheckCount entries rather than
            // returning the shared array itself.
            NngIntgerArrayModel result = new NngIntgerArrayModel(ScreenCheckCount);
            Array.Copy(ScreenCheckResult, result.IntgerArrayValue, ScreenCheckCount);
            return result;
        }
        private static NngBooleanModel WriteTestResult(NngCommMsg arg) {
            NngIntgerArrayModel nginfo = arg.GetNngModel<NngIntgerArrayModel>();
            // Overwrites the shared results with the first ScreenCheckCount entries from the
            // request. Array.Copy throws if the incoming array is shorter than that count.
            Array.Copy(nginfo.IntgerArrayValue, ScreenCheckResult, ScreenCheckCount);
            return new NngBooleanModel(true);
        }
        /// <summary>
        /// Each test handler here forwards to the matching ScreenCheckPubService action and always
        /// replies true.
        /// </summary>
        private static NngBooleanModel TouchTest(NngCommMsg arg) {
            ScreenCheckPubService.ScreenCheckTouchTest();
            return new NngBooleanModel(true);
        }
        private static NngBooleanModel DeadPixelsTest(NngCommMsg arg) {
            ScreenCheckPubService.ScreenCheckDeadPixelsTest();
            return new NngBooleanModel(true);
        }
        private static NngBooleanModel AudioTest(NngCommMsg arg) {
            ScreenCheckPubService.ScreenCheckAudioTest();
            return new NngBooleanModel(true);
        }
        private static NngBooleanModel LightTest(NngCommMsg arg) {
            ScreenCheckPubService.ScreenCheckLightTest();
            return new NngBooleanModel(true);
        }
        /// <summary>
        /// Returns the screen-check UI to its home page through ScreenCheckPubService and replies
        /// true.
        /// </summary>
        private static NngBooleanModel GoBack(NngCommMsg arg) {
            ScreenCheckPubService.ScreenCheckGoHomepage();
            return new NngBooleanModel(true);
        }
        #endregion
    }
}
