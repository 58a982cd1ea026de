/*
 * Gives client code a static front end to a request/reply channel. Most public methods wrap their
 * arguments in a small Nng model and send it through ReqClient.SendAndReceive under a MethodName.
 * They turn the reply into a bool with ReqClient.AnalyzeBooleanMsg, or into a typed model with
 * GetNngModel. A few getters skip the round trip and return values held in NngSystemData. The
 * static events let UI code react to changes: internal handlers raise most of them, and the public
 * Update methods raise the language and screen events directly. The class keeps no state of its
 * own beyond event subscriptions, and several operations come as start/stop or open/close pairs
 * sent under separate method names.
 */
using System;
using System.Collections.Generic;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.NngData;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngComm.BusinessModel.ExtensionInterface;
using IXVOTRA.NngComm.BusinessModel.Module;
using IXVOTRA.NngComm.BusinessModel.SysData;
using Obdalio.Message.NNG.CommMsg;
using Obdalio.Message.NNG.Serialization;

namespace IXVOTRA.NngClient.API
{
    /// <summary>
    /// Static, so event subscriptions live as long as the process; a handler that is never removed
    /// stays referenced through these events.
    /// </summary>
    public static class SystemAPI
    {
        /// <summary>
        /// Raised through UDiskInsertedHandle with the payload it receives; GetUDisks is the
        /// request-side way to read the current list.
        /// </summary>
        public static event Action<NngUDisksInserted> UDiskInserted;
        public static event Action<NngUDisksDelete> UDiskDeleted;
        /// <summary>
        /// Raised by SystemTimeRefresh with whatever NngSystemData.NngDateTimeInfo holds at that
        /// moment, the same object GetDateTime returns.
        /// </summary>
        public static event Action<NngDateTimeInfo> SystemDateTimeChange;
        public static event Action<NngDiagnosisCollections> LiveDiagnosisCollectionsChange;
        /// <summary>
        /// Carries the diagnostic type byte given to ProcessDiagnosticUIOpenHandler, the same kind
        /// of value ProcessDiagnosticUIOpen sends to the service.
        /// </summary>
        public static event Action<byte> ProcessDiagnosticUIOpenEvent;
        public static event Action ProcessDiagnosticUICloseEvent;
        public static event Action ProcessDiagnosticUIStartOrStopEvent;
        /// <summary>
        /// Arguments are the language string and the IsCustom flag taken from the NngLanguage
        /// passed to UpdateLanguage; IsUpdateUI is not forwarded.
        /// </summary>
        public static event Action<string, bool> LanguageChangedHandle;
        public static event Action<bool> LockScreenChangedHandle;
        public static event Action<bool> HomeScreenChangedHandle;
        /// <summary>
        /// The start and stop events carry the process item and calibration role; CloseProcessItem
        /// takes the same pair when stopping from the client side.
        /// </summary>
        public static event Action<ProcessItem, NngCalibrationRole> SCPIProcessUIStartEvent;
        public static event Action<ProcessItem, NngCalibrationRole> SCPIProcessUIStopEvent;
        /// <summary>
        /// Receives the text passed to OpenCloudServiceVirifyWindowHandler; the matching close
        /// event carries no data.
        /// </summary>
        public static event Action<string> OpenCloudServiceVirifyWindowEvent;
        public static event Action CloseCloudServiceVirifyWindowEvent;
        /// <summary>
        /// Like each internal handler here, raises its event synchronously on the calling thread
        /// and does nothing when there are no subscribers; an exception thrown by a subscriber
        /// propagates back to the caller.
        /// </summary>
        internal static void OpenCloudServiceVirifyWindowHandler(string info)
        {
            OpenCloudServiceVirifyWindowEvent?.Invoke(info);
        }
        internal static void ShutdownCloudServiceVirifyWindowHandler()
        {
            CloseCloudServiceVirifyWindowEvent?.Invoke();
        }
        internal static void SCPIProcessUIStartHandler(ProcessItem item,NngCalibrationRole role)
        {
            SCPIProcessUIStartEvent?.Invoke(item,role);
        }
        internal static void SCPIProcessUIStopHandler(ProcessItem item,NngCalibrationRole role)
        {
            SCPIProcessUIStopEvent?.Invoke(item,role);
        }
        internal static void ProcessDiagnosticUIOpenHandler(byte processDiagnosticType)
        {
            ProcessDiagnosticUIOpenEvent?.Invoke(processDiagnosticType);
        }

        internal static void ProcessDiagnosticUICloseHandler()
        {
            ProcessDiagnosticUICloseEvent?.Invoke();
        }

        internal static void ProcessDiagnosticUIStartOrStopHandler()
        {
            ProcessDiagnosticUIStartOrStopEvent?.Invoke();
        }

        /// <summary>
        /// Public, unlike the internal raisers, so any caller can fire LanguageChangedHandle. With
        /// subscribers attached, a null argument throws NullReferenceException; with none, the
        /// null-conditional invoke does not evaluate its arguments.
        /// </summary>
        public static void UpdateLanguage(NngLanguage language)
        {
            LanguageChangedHandle?.Invoke(language.CurrentLanguage,language.IsCustom);
        }
        /// <summary>
        /// Forwards only BooleanValue; as with UpdateLanguage, the argument is dereferenced only
        /// when someone is subscribed.
        /// </summary>
        public static void UpdateHomeScreen(NngBooleanModel isHome)
        {
            HomeScreenChangedHandle?.Invoke(isHome.BooleanValue);
        }
        public static void UpdateLockScreen(NngBooleanModel isLock)
        {
            LockScreenChangedHandle?.Invoke(isLock.BooleanValue);
        }

        /// <summary>
        /// IsUpdateUI and IsCustom default to false.
        /// </summary>
        public static bool SetLanguage(string language,bool isUpdateUI = false,bool isCustom = false)
        {
            NngLanguage nngLanguage = new NngLanguage();
            nngLanguage.CurrentLanguage = language;
            nngLanguage.IsUpdateUI = isUpdateUI;
            nngLanguage.IsCustom = isCustom;
            // Example: SetLanguage("en", true) sends CurrentLanguage "en", IsUpdateUI true and
            // IsCustom false in a single NngLanguage, and the bool comes from AnalyzeBooleanMsg on
            // the reply.
            var msg = ReqClient.SendAndReceive(MethodName.SetLanguage, nngLanguage, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static List<NngLanguage> GetLanguages()
        {
            // The reply is decoded straight into a list of NngLanguage, the same model type
            // SetLanguage sends.
            var msg = ReqClient.SendAndReceive(MethodName.SysSettings_GetLanguages_All, SerializeType.MsgPack);
            return msg.GetNngModel<List<NngLanguage>>();

        }

        public static bool GetHomeScreenState()
        {
            // Asks the service on every call rather than reading a cached value;
            // HomeScreenChangedHandle is the push-side counterpart.
            var msg = ReqClient.SendAndReceive(MethodName.GetHomeScreenState, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static bool GetLockScreenState()
        {
            var msg = ReqClient.SendAndReceive(MethodName.GetLockScreenState, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static bool SetHomeScreenState(bool isHome,bool isUpdateUI=false) 
        {
            // The home and lock setters share NngScreenState and differ in MethodName and in which
            // flag they assign; the flag not assigned here keeps the model's own initial value.
            NngScreenState info = new NngScreenState();
            info.IsUpdateUI = isUpdateUI;
            info.IsHomeScreen = isHome;
            var msg = ReqClient.SendAndReceive(MethodName.SetHomeScreenState, info, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static bool SetLockScreenState(bool isLock, bool isUpdateUI = false)
        {
            NngScreenState info = new NngScreenState();
            info.IsUpdateUI = isUpdateUI;
            info.IsScreenLocked = isLock;
            var msg = ReqClient.SendAndReceive(MethodName.SetLockScreenState, info, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static NngDiagnosisCollections GetLiveDiagnosisCollections()
        {
            // Returns the cached collection from NngSystemData without a request, so it reflects
            // the last value stored there.
            return NngSystemData.LiveDiagnosisCollections;
        }

        internal static void LiveDiagnosisCollectionsRefresh()
        {
            // Subscribers get the value NngSystemData holds when this runs, so the cache has to be
            // updated before this is called.
            LiveDiagnosisCollectionsChange?.Invoke(NngSystemData.LiveDiagnosisCollections);
        }

        public static string GetCurrentLanguage()
        {
           // GetCurrentLanguage and GetIsCustomLanguage each send their own GetLanguage request;
           // reading both costs two round trips, and the two answers can come from different
           // moments.
           var msg = ReqClient.SendAndReceive(MethodName.GetLanguage, SerializeType.MsgPack);
           return msg.GetNngModel<NngLanguage>().CurrentLanguage;
        }

        public static bool GetIsCustomLanguage()
        {
            var msg = ReqClient.SendAndReceive(MethodName.GetLanguage, SerializeType.MsgPack);
            return msg.GetNngModel<NngLanguage>().IsCustom;
        }

        public static NngProductInfo GetProductInfo()
        {
            var msg=ReqClient.SendAndReceive(MethodName.GetProductInfo, SerializeType.MsgPack);
            // The null-conditional returns null when SendAndReceive yields null, instead of
            // decoding a missing reply.
            return msg?.GetNngModel<NngProductInfo>();
        }

        public static bool SetProductName(string productName)
        {
            // The setters from here through SetProductExfactoryDate share one shape: wrap the
            // string in NngStringModel, send it under its own MethodName, and return the boolean
            // reply.
            NngStringModel str=new NngStringModel(productName);    
            var msg=ReqClient.SendAndReceive(MethodName.SetProductName,str,SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }
        public static bool SetBoardID(string ID)
        {
            NngStringModel str=new NngStringModel(ID);
            var msg=ReqClient.SendAndReceive(MethodName.SetBoardID, str, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }
        public static bool SetProductMode(string productModel)
        {
            // SetProductMode sends under MethodName.SetProductModel; only the name differs, and
            // the payload is the same single string.
            NngStringModel str=new NngStringModel(productModel);
            var msg=ReqClient.SendAndReceive(MethodName.SetProductModel, str, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }
        public static bool SetProductTag(string productTag)
        {
            NngStringModel str=new NngStringModel(productTag);
            var msg=ReqClient.SendAndReceive(MethodName.SetProductTag, str, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }
        public static bool SetProductFactory(string Factory)
        {
            NngStringModel str=new NngStringModel(Factory);
            var msg=ReqClient.SendAndReceive(MethodName.SetProductFactoryName, str, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }
        public static bool SetProductSN(string producSN)
        {
            NngStringModel str=new NngStringModel(producSN);
            var msg=ReqClient.SendAndReceive(MethodName.SetProductSN, str, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static bool SetProductManufactureDate(string data)
        {
            // Dates travel as plain strings and are not checked or converted here, so the caller
            // decides the exact text the service receives.
            NngStringModel str=new NngStringModel(data);
            var msg=ReqClient.SendAndReceive(MethodName.SetProductManufactureDate, str, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }
        public static bool SetProductExfactoryDate(string data)
        {
            NngStringModel str=new NngStringModel(data);
            var msg=ReqClient.SendAndReceive(MethodName.SetProductExfactoryDate, str, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static List<string> GetUDisks()
        {
            var msg=ReqClient.SendAndReceive(MethodName.GetUDisks,SerializeType.MsgPack);
            // Returns only the UDisks list from the reply model; the pushed UDiskInserted and
            // UDiskDeleted events deliver their own payload types instead.
            return msg.GetNngModel<NngUDisks>().UDisks;
        }


        public static NngDateTimeInfo GetDateTime()
        {
            // Like GetVolumeInfo, reads NngSystemData without contacting the service.
            return NngSystemData.NngDateTimeInfo;
        }

        public static NngVolumeInfo GetVolumeInfo()
        {
            return NngSystemData.NngVolumeInfo;
        }

        internal static void SystemTimeRefresh()
        {
            SystemDateTimeChange?.Invoke(NngSystemData.NngDateTimeInfo);
        }

        internal static void UDiskInsertedHandle(NngUDisksInserted para)
        {
           UDiskInserted?.Invoke(para);
        }

        internal static void UDiskDeletedHandle(NngUDisksDelete para)
        {
            UDiskDeleted?.Invoke(para);
        }


        public static NngFanInfo GetFanInfo()
        {
            var msg = ReqClient.SendAndReceive(MethodName.GetFanInfo, SerializeType.MsgPack);
            return msg.GetNngModel<NngFanInfo>();
        }

        public static bool SetFanInfo(NngFanRunningMode fanRunningMode ,float ratio)
        {
            // The ratio is forwarded as given, with no range check here; mode and ratio go
            // together in one model, so changing one means passing the other as well.
            NngFanInfo info = new NngFanInfo();
            info.FanRatio = ratio;
            info.FanRunningMode = fanRunningMode;
            var msg = ReqClient.SendAndReceive(MethodName.SetFanInfo, info, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static NngPMCollection GetPMCabinInfo()
        {
            var msg = ReqClient.SendAndReceive(MethodName.GetPMCabinInfo, SerializeType.MsgPack);
            return msg.GetNngModel<NngPMCollection>();
        }

        public static bool SetIsCheckFrontDoor(bool checkFrontDoor)
        {
            // Wraps the flag in NngBooleanModel; GetIsCheckFrontDoor reads the setting back as a
            // boolean reply.
            var msg = ReqClient.SendAndReceive(MethodName.SetIsCheckFrontDoor, new NngBooleanModel(checkFrontDoor), SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static bool GetIsCheckFrontDoor()
        {
            var msg=ReqClient.SendAndReceive(MethodName.GetIsCheckFrontDoor, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// Sends BreakOpenedWaiting with no payload. It returns the service's boolean verdict.
        /// </summary>
        public static bool BreakOpenedWaiting()
        {
            var msg=ReqClient.SendAndReceive(MethodName.BreakOpenedWaiting, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static bool SetFrontDoorOpenWaitingSeconds(int seconds)
        {
            // seconds is sent unchanged, zero and negative values included.
            NngIntgerModel model = new NngIntgerModel(seconds);
            var msg = ReqClient.SendAndReceive(MethodName.SetFrontDoorOpenWaitingSeconds,model , SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static bool SetReciprocationDrvLowPowerPWM(float pwm)
        {
            NngFloatModel model = new NngFloatModel(pwm);
            var msg=ReqClient.SendAndReceive(MethodName.SetReciprocationDrvLowPowerPWM, model, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static bool SetDeadBandSelfAdaptiveEnable(bool enable)
        {
            NngBooleanModel model = new NngBooleanModel(enable);
            var msg=ReqClient.SendAndReceive(MethodName.SetDeadBandSelfAdaptiveEnable, model, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static bool SetCPSAuteCheckEnable(bool enable)
        {
            NngBooleanModel model = new NngBooleanModel(enable);
            var msg=ReqClient.SendAndReceive(MethodName.SetCPSAuteCheckEnable, model, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static bool CheckAccumulato()
        {
            // Returns the boolean reply to the request; the check's result data come from a
            // separate GetCheckAccumulatoResult call.
            var msg=ReqClient.SendAndReceive(MethodName.CheckAccumulato, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static NngCheckAccumulatoResult GetCheckAccumulatoResult()
        {
            var msg = ReqClient.SendAndReceive(MethodName.GetCheckAccumulatoResult, SerializeType.MsgPack);
            return msg.GetNngModel<NngCheckAccumulatoResult>();
        }

        public static NngAccumulatoInfo GetAccumulatoInfo()
        {
            var msg = ReqClient.SendAndReceive(MethodName.GetAccumulatoInfo, SerializeType.MsgPack);
            return msg.GetNngModel<NngAccumulatoInfo>();

        }

        public static bool SetFactorySettingReset()
        {
            // This call, SetFactorySettingAndDataReset and SetIXVOTRARestart send no payload, and
            // the client sees only the boolean reply.
            var msg=ReqClient.SendAndReceive(MethodName.SetFactorySettingReset, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static bool SetFactorySettingAndDataReset()
        {
            var msg = ReqClient.SendAndReceive(MethodName.SetFactorySettingAndDataReset, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }
        
        public static bool SetIXVOTRARestart()
        {
            var msg = ReqClient.SendAndReceive(MethodName.SetIXVOTRARestart, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static NngDiagnosisCollections GetUsersDiagnosis()
        {
            // User and factory diagnosis collections come from separate MethodNames but decode to
            // the same NngDiagnosisCollections type.
            var msg=ReqClient.SendAndReceive(MethodName.GetUsersDiagnosis, SerializeType.MsgPack);
            return msg.GetNngModel<NngDiagnosisCollections>();
        }
        public static NngDiagnosisCollections GetFactorysDiagnosis()
        {
            var msg=ReqClient.SendAndReceive(MethodName.GetFactorysDiagnosis, SerializeType.MsgPack);
            return msg.GetNngModel<NngDiagnosisCollections>();
        }

        /// <summary>
        /// Sends the whole test description in one request under SetDiagnosisTest.
        /// </summary>
        public static bool SetDiagnosisTest(NngDiagnosisTest test)
        {
            var msg=ReqClient.SendAndReceive(MethodName.SetDiagnosisTest, test, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static string GetUsersDiagnosisPath()
        {
            // Sent under GetUsersDiagnosticPath; only the reply's StringValue is returned.
            var msg=ReqClient.SendAndReceive(MethodName.GetUsersDiagnosticPath, SerializeType.MsgPack);
            return msg.GetNngModel<NngStringModel>().StringValue;
        }

        public static string GetFactoryDiagnosisPath()
        {
            var msg=ReqClient.SendAndReceive(MethodName.GetFactoryDiagnosticPath, SerializeType.MsgPack);
            return msg.GetNngModel<NngStringModel>().StringValue;
        }


        public static bool ResetPressureUnitsConfig()
        {
            // The four pressure-unit calls use separate MethodNames for reset, read all, read
            // config and write config. The write sends a list of strings, while both reads decode
            // NngUnits.
            var msg=ReqClient.SendAndReceive(MethodName.SysSettings_SetPressureUnit_Reset, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static NngUnits GetAllPressureUnits()
        {
            var msg=ReqClient.SendAndReceive(MethodName.SysSettings_GetPressureUnit, SerializeType.MsgPack);
            return msg.GetNngModel<NngUnits>();
        }

        public static NngUnits GetPressureUnitsConfig()
        {
            var msg=ReqClient.SendAndReceive(MethodName.SysSettings_GetPressureUnit_Config, SerializeType.MsgPack);
            return msg.GetNngModel<NngUnits>();
        }

        public static bool SetPressureUnitsConfig(List<string> list)
        {
            var info=new NngListStringModel(list);
            var msg=ReqClient.SendAndReceive(MethodName.SysSettings_SetPressureUnit_Config, info, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// The medium is an int whose meaning is decided by the service; GetPressureMedium reads it
        /// back.
        /// </summary>
        public static bool SetPressureMedium(int medium)
        {
            var info=new NngIntgerModel(medium);
            var msg=ReqClient.SendAndReceive(MethodName.SetPressureMedium, info, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static int GetPressureMedium()
        {
            var msg=ReqClient.SendAndReceive(MethodName.GetPressureMedium, SerializeType.MsgPack);
            // Unwraps IntgerValue from the reply, mirroring the NngIntgerModel that
            // SetPressureMedium sends.
            return msg.GetNngModel<NngIntgerModel>().IntgerValue;
        }

        public static bool ProcessDiagnosticUIOpen(byte processDiagnosticType)
        {
            // Request counterpart of ProcessDiagnosticUIOpenHandler: this one asks the service,
            // while the handler only raises the local event.
            NngByteModel nngByteModel =new NngByteModel(processDiagnosticType);
            var msg = ReqClient.SendAndReceive(MethodName.ProcessDiagnosticUIOpen, nngByteModel, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static bool ProcessDiagnosticUIClose()
        {
            var msg=ReqClient.SendAndReceive(MethodName.ProcessDiagnosticUIClose, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }
        public static bool ProcessDiagnosticUIStartOrStop()
        {
            var msg=ReqClient.SendAndReceive(MethodName.ProcessDiagnosticUIStartOrStop, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }
        public static bool  SCPICALibrationAutoStart(NngCalibrationRole role)
        {
            // The role is sent as its underlying int inside NngIntgerModel, so the enum's numeric
            // values must match what the service expects.
            var msg=ReqClient.SendAndReceive(MethodName.SCPICALibrationAutoStart, new NngIntgerModel((int)role), SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static bool SCPICALibrationAutoStop(NngCalibrationRole role)
        {
            var msg=ReqClient.SendAndReceive(MethodName.SCPICALibrationAutoStop, new NngIntgerModel((int)role), SerializeType.MsgPack);
            // Stop calls encode the role the same way as their start calls.
            return ReqClient.AnalyzeBooleanMsg(msg);
        }
        public static bool SCPICalibrationSensorStart(NngCalibrationRole role)
        {
            var msg=ReqClient.SendAndReceive(MethodName.SCPICalibrationSensorStart, new NngIntgerModel((int)role), SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static bool SCPICalibrationSensorStop(NngCalibrationRole role)
        {
            var msg=ReqClient.SendAndReceive(MethodName.SCPICalibrationSensorStop, new NngIntgerModel((int)role), SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static bool SCPIExhaustStart()
        {
            // Exhaust start and stop take no role, unlike the calibration calls above.
            var msg=ReqClient.SendAndReceive(MethodName.SCPIExhaustStart, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static bool SCPIExhaustStop()
        {
            var msg=ReqClient.SendAndReceive(MethodName.SCPIExhaustStop, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }
        
        /// <summary>
        /// Maps a process item to its stop request: Flow stops automatic calibration, Yoke stops
        /// sensor calibration, and Exhaust stops exhaust while ignoring the role. Example:
        /// CloseProcessItem(ProcessItem.Yoke, role) sends SCPICalibrationSensorStop with the role
        /// as an int.
        /// </summary>
        public static bool CloseProcessItem(ProcessItem item,NngCalibrationRole role)
        {
            switch (item)
            {
                case ProcessItem.Flow:
                    return SCPICALibrationAutoStop(role);
                case ProcessItem.Yoke:
                    return SCPICalibrationSensorStop(role);
                case ProcessItem.Exhaust:
                    return SCPIExhaustStop();
                
                // Any other item returns false without sending anything, which looks the same to
                // the caller as a refusal from the service.
                default:
                    return false;
                    
            }

        }

      

        public static NngDiagnosisCollections GetFactoryDiagnosticLiveData()
        {
            var msg = ReqClient.SendAndReceive(MethodName.
            GetFactoryDiagnosticLiveData, SerializeType.MsgPack);
            return msg.GetNngModel<NngDiagnosisCollections>();
        }

        public static int GetPowerOnSeflTestProgress()
        {
            // Uses the SendAndReceive overload without a SerializeType, as several calls below do.
            var msg=ReqClient.SendAndReceive(MethodName.GetPowerOnSeflTestProgress);
            // A null reply yields 0, so callers cannot tell a missing reply from a reported
            // progress of 0.
            if (msg == null)
                return 0;
            return msg.GetNngModel<NngIntgerModel>().IntgerValue;
        }

        public static NngProductAuthorizationInfo GetProductAuthorizationInfo()
        {
            var msg=ReqClient.SendAndReceive(MethodName.GetProductAuthorizationInfo);
            return msg.GetNngModel<NngProductAuthorizationInfo>();
        }

        public static string GetAuthorizationIDCode(bool isExpire,string sn,string mainModel)
        {
            // The isExpire argument travels in the IsAuthorized field, together with the serial
            // number and model; only the reply's StringValue is returned.
            NngAuthorizationID info = new NngAuthorizationID();
            info.IsAuthorized  = isExpire; 
            info.SN = sn;
            info.Model = mainModel;
            var msg = ReqClient.SendAndReceive(MethodName.GetAuthorizationIDCode, info, SerializeType.MsgPack);
            var model=msg.GetNngModel<NngStringModel>();
            return model.StringValue;
        }

        public static string GetAuthorizationCode(string id)
        {
            // The id is sent under MethodName.GetAuthorizationID, and the code comes back as the
            // reply's StringValue.
            var msg = ReqClient.SendAndReceive(MethodName.GetAuthorizationID, new NngStringModel(id), SerializeType.MsgPack);
            var model=msg.GetNngModel<NngStringModel>();
            return model.StringValue;
        }

        public static bool IsNeedAuthorizationPassword()
        {
            // The authorization calls here decode the reply as NngBooleanModel and read
            // BooleanValue directly, instead of going through AnalyzeBooleanMsg.
            var msg = ReqClient.SendAndReceive(MethodName.IsNeedAuthorizationPassword).GetNngModel<NngBooleanModel>();
            return msg.BooleanValue;
        }
        
        public static bool IsNeedAuthorizationPrompt()
        {
            var msg = ReqClient.SendAndReceive(MethodName.IsNeedAuthorizationPrompt).GetNngModel<NngBooleanModel>();
            return msg.BooleanValue;
        }

        public static bool ResetAuthorizationDate(int id)
        {
            // The id is assigned through the property after construction, and the request uses the
            // overload without a SerializeType.
            NngIntgerModel model = new NngIntgerModel();
            model.IntgerValue = id;
            var msg = ReqClient.SendAndReceive(MethodName.ResetAuthorizationDate,model).GetNngModel<NngBooleanModel>();
            return msg.BooleanValue;
        }

        public static NngAuthorizationInfo ReadAuthorizationInfo()
        {
            return ReqClient.SendAndReceive(MethodName.ReadAuthorizationInfo).GetNngModel<NngAuthorizationInfo>();
        }

        public static bool SetAuthorizationInfo(NngAuthorizationInfo info)
        {
            var msg = ReqClient.SendAndReceive(MethodName.SetAuthorizationInfo,info).GetNngModel<NngBooleanModel>();
            return msg.BooleanValue;
        }

        /// <summary>
        /// Sends AuthorizeRemindDate and returns its flag.
        /// </summary>
        public static bool AuthorizeRemindDate()
        {
            var msg=ReqClient.SendAndReceive(MethodName.AuthorizeRemindDate).GetNngModel<NngBooleanModel>();
            return msg.BooleanValue;
        }


        public static bool SetIgnoreDiagnosisCode(List<int> codes)
        {
            // The whole code list goes to the service in a single request.
            NngListIntgerModel model = new NngListIntgerModel(codes); 
            var msg=ReqClient.SendAndReceive(MethodName.SetIgnoreDiagnosisCode, model, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static bool SetTimeZone(string name)
        {
            // The time-zone name is sent as a plain string and is not validated here.
            var msg = ReqClient.SendAndReceive(MethodName.SetTimeZone, new NngStringModel(name), SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static string GetBaseBoardVersion()
        {
            var msg=ReqClient.SendAndReceive(MethodName.GetBaseBoardVersion,SerializeType.MsgPack);
            // A null StringValue is replaced by an empty string, so the caller gets a non-null
            // string whenever the reply decodes to a model.
            return msg.GetNngModel<NngStringModel>().StringValue??string.Empty;
        }

        public static string GetBaseBoardBiosVersion()
        {
            var msg=ReqClient.SendAndReceive(MethodName.GetBaseBoardBiosVersion,SerializeType.MsgPack);
            // The extra null-conditional also maps a null model to an empty string.
            return msg.GetNngModel<NngStringModel>()?.StringValue??string.Empty;
        }

        public static bool SetComponentPowerStatus(List<bool> status)
        {
            // All flags travel together in one NngListBooleanModel request.
            var msg=ReqClient.SendAndReceive(MethodName.SetComponentPowerStatus, new NngListBooleanModel(status), SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static NngFirmwareBuildInfo GetFirmwareBuildInfo()
        {
            var msg=ReqClient.SendAndReceive(MethodName.GetFirmwareBuildInfo,SerializeType.MsgPack);
            return msg.GetNngModel<NngFirmwareBuildInfo>();
        }

        public static NngAuxiliaryLiquidSuctionResut GetAuxiliaryLiquidSuctionResut()
        {
            var msg=ReqClient.SendAndReceive(MethodName.GetAuxiliaryLiquidSuctionResut,SerializeType.MsgPack);
            return msg.GetNngModel<NngAuxiliaryLiquidSuctionResut>();
        }

        public static bool AuxiliaryLiquidSuction()
        {
            var msg=ReqClient.SendAndReceive(MethodName.AuxiliaryLiquidSuction,SerializeType.MsgPack);
            // Returns the boolean reply; the result model is read with the separate
            // GetAuxiliaryLiquidSuctionResut call.
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static bool SetBoardFan(bool isHost, float ratio)
        {
            // isHost goes to IsControlerByHost and ratio to Ratio, with no range check on ratio
            // here.
            var model=new NngBoardFan(){IsControlerByHost=isHost,Ratio=ratio};
            var msg=ReqClient.SendAndReceive(MethodName.SetBoardFan, model, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static bool SetBgLogo(string fileName)
        {
            var msg=ReqClient.SendAndReceive(MethodName.SetBgLogo, new NngStringModel(fileName), SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static NngCleaningValveResult GetCleaningValveResut()
        {
            var msg=ReqClient.SendAndReceive(MethodName.GetCleaningValveResut);
            // Returns null when the reply is null, as do the other getters below that use msg?.
            return msg?.GetNngModel<NngCleaningValveResult>();
        }

        public static bool DOCleaningValve()
        {
            var msg=ReqClient.SendAndReceive(MethodName.DOCleaningValve);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static NngModuleInfoList GetControllerPMs()
        {
            var msg=ReqClient.SendAndReceive(MethodName.GetControllerPMs);
            return msg?.GetNngModel<NngModuleInfoList>();
        }

        public static string GetSSDModel()
        {
            var msg=ReqClient.SendAndReceive(MethodName.GetSSDModel);
            // A null reply gives null; a null StringValue is also returned as is, unlike the
            // base-board getters that substitute an empty string.
            return msg?.GetNngModel<NngStringModel>().StringValue;
        }

        public static string GetSSDSN()
        {
            var msg=ReqClient.SendAndReceive(MethodName.GetSSDSerialNumber);
            return msg?.GetNngModel<NngStringModel>().StringValue;
        }

        public static string GetSystemSoftwareVersion()
        {
            var msg=ReqClient.SendAndReceive(MethodName.GetSystemSoftwareVersion);
            return msg?.GetNngModel<NngStringModel>().StringValue;
        }

        public static bool LoadVolumeExpanderReset()
        {
            var msg=ReqClient.SendAndReceive(MethodName.LoadVolumeExpanderReset);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static List<AppName> GetAppList()
        {
            // Starts from an empty list, so a null reply model or one with no entries yields an
            // empty result rather than null.
            List<AppName> res = new List<AppName>();
            var msg=ReqClient.SendAndReceive(MethodName.GetAppList,SerializeType.MsgPack);
            var model=msg.GetNngModel<NngListStringModel>();  
            foreach (var item in model?.ListStringValue??new List<string>())
            {
                // Enum.TryParse also accepts numeric text, so IsDefined is checked as well.
                // Example: "999" parses but is skipped unless 999 is a defined AppName. Text that
                // is not an exact member name is dropped, because this TryParse call is
                // case-sensitive.
                if (!(Enum.TryParse<AppName>(item, out AppName name) && Enum.IsDefined<AppName>(name)))
                    continue;

                res.Add(name);
              
            }
            return res;
        }

        public static bool SetAppList(List<AppName> appList)
        {
            // Names are sent as their ToString text so that GetAppList can parse them back; a null
            // appList sends an empty list.
            var model=new NngListStringModel(new List<string>());
            foreach (var item in appList??new List<AppName>())
            {
                model.ListStringValue.Add(item.ToString());
            }
            var msg=ReqClient.SendAndReceive(MethodName.SetAppList, model, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static bool OpenVerificationCodeWindow(string showInfo)
        {
            NngStringModel info = new NngStringModel(showInfo);
            // Sent under StartVerifyWindow. The Open/CloseCloudServiceVirifyWindowEvent events are
            // separate and are raised locally through the internal handlers.
            var msg = ReqClient.SendAndReceive(MethodName.StartVerifyWindow, info, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static bool ShutdownVerificationCodeWindow()
        {
            var msg = ReqClient.SendAndReceive(MethodName.ShutdownVerifyWindow, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static bool SetExpanderRestIsStart(bool isStart,bool isMeasure)
        { 
            // Order is fixed: index 0 holds isStart and index 1 holds isMeasure. Example: (true,
            // false) sends [true, false].
            NngListBooleanModel list = new NngListBooleanModel(new List<bool>());
            list.ListValue.Add(isStart);
            list.ListValue.Add(isMeasure);
            var msg = ReqClient.SendAndReceive(MethodName.SetExpanderRestIsStart, list, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static bool SetFactoryRequestFlag(bool flag)
        {
            NngBooleanModel model = new NngBooleanModel(flag);
            var msg = ReqClient.SendAndReceive(MethodName.SetFactoryFlag, model, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static bool GetFactoryRequestFlag()
        {
            var msg = ReqClient.SendAndReceive(MethodName.GetFactoryFlag, SerializeType.MsgPack);
            // The flag is written as a boolean model but read back as a string parsed with
            // bool.TryParse, which accepts "true" or "false" in any letter case. A null reply, a
            // null model or any other text yields false.
            return bool.TryParse(msg?.GetNngModel<NngStringModel>()?.StringValue, out var flag) && flag;
        }

        /// <summary>
        /// Convenience overload that builds the config from separate flags and limits. It sends
        /// under the same SetConST850Config method as the overload below. lowLim and highLim are
        /// not checked for lowLim &lt;= highLim.
        /// </summary>
        public static bool SetConst850Config(bool expansionInterfaceEnabled, 
            bool ExtPMEnabled,
            bool cc30Enabled,
            bool highPrecisionPMEnabled, double lowLim , double highLim)
        {
            // Parameter order differs from property order: the second argument, ExtPMEnabled, goes
            // to IsExternalPMEnabled, and the third, cc30Enabled, goes to IsCC30Enabled.
            NngConST850Config config = new NngConST850Config()
            {
                IsCC30Enabled = cc30Enabled,
                IsExpansionInterfaceEnabled = expansionInterfaceEnabled,
                IsExternalPMEnabled = ExtPMEnabled,
                IsHighPrecisionPMEnabled = highPrecisionPMEnabled,
                AllowedPrecisionLowLimit = lowLim,
                AllowedPrecisionHighLimit = highLim,

            };
            var msg = ReqClient.SendAndReceive(MethodName.SetConST850Config, config, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static bool SetConst850Config(NngConST850Config config)
        {
            // Sends the caller's config object as given; GetConst850Config reads the same type
            // back.
            var msg = ReqClient.SendAndReceive(MethodName.SetConST850Config, config, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// The reply model, which can be null.
        /// </summary>
        public static NngConST850Config GetConst850Config()
        {
            var msg = ReqClient.SendAndReceive(MethodName.GetConST850Config, SerializeType.MsgPack);
            return msg.GetNngModel<NngConST850Config>();
        }

        public static NngExtendInterfaceCPSOption GetExtendInterfaceCPSOption()
        {
            var msg = ReqClient.SendAndReceive(MethodName.GetExtendInterfaceCPSOption, SerializeType.MsgPack);
            return msg.GetNngModel<NngExtendInterfaceCPSOption>();
        }

        public static bool SetExtendInterfaceCPSOption(NngExtendInterfaceCPSOption option)
        {
            var msg = ReqClient.SendAndReceive(MethodName.SetExtendInterfaceCPSOption, option, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static NngExtendInterfaceDRVOption GetExtendInterfaceDRVOption(ExtendInterfaceType type)
        {
            // Only Type is set on the request model; IsOn and IsRemoteMode are not assigned here.
            var obj = new NngExtendInterfaceType() { Type = type };
            var msg = ReqClient.SendAndReceive(MethodName.GetExtendInterfaceDRVOption, obj, SerializeType.MsgPack);
            return msg.GetNngModel<NngExtendInterfaceDRVOption>();
        }

        public static bool SetExtendInterfaceDRVOption(NngExtendInterfaceDRVOption option)
        {
            var msg = ReqClient.SendAndReceive(MethodName.SetExtendInterfaceDRVOption, option, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static NngExtendInterfaceDOOption GetExtendInterfaceDOOption(ExtendInterfaceType type)
        {
            var obj = new NngExtendInterfaceType() { Type = type };
            var msg = ReqClient.SendAndReceive(MethodName.GetExtendInterfaceDOOption, obj, SerializeType.MsgPack);
            return msg.GetNngModel<NngExtendInterfaceDOOption>();
        }

        public static bool SetExtendInterfaceDOOption(NngExtendInterfaceDOOption option)
        {
            var msg = ReqClient.SendAndReceive(MethodName.SetExtendInterfaceDOOption, option, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static bool ExtendInterfaceTestStart()
        {
            // Test start and end are separate requests with no payload; each returns only the
            // boolean reply.
            var msg = ReqClient.SendAndReceive(MethodName.ExtendInterfaceTestStart);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static bool ExtendInterfaceTestEnd()
        {
            var msg = ReqClient.SendAndReceive(MethodName.ExtendInterfaceTestEnd);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static bool SetExtendInterfaceDOIsOn(ExtendInterfaceType type, bool isOn)
        {
            // Both DO setters use SetExtendInterfaceDOIsOn and differ only in IsRemoteMode, which
            // is false here and true in the remote-mode variant.
            var obj = new NngExtendInterfaceType { Type = type, IsOn = isOn, IsRemoteMode = false };
            var msg = ReqClient.SendAndReceive(MethodName.SetExtendInterfaceDOIsOn, obj, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static bool SetExtendInterfaceRemoteModeDOIsOn(ExtendInterfaceType type, bool isOn)
        {
            var obj = new NngExtendInterfaceType { Type = type, IsOn = isOn, IsRemoteMode = true };
            var msg = ReqClient.SendAndReceive(MethodName.SetExtendInterfaceDOIsOn, obj, SerializeType.MsgPack);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static bool SetExtendInterfaceOptionReset()
        {
            // Sent with neither a payload nor an explicit SerializeType; only the boolean reply is
            // returned.
            var msg = ReqClient.SendAndReceive(MethodName.SetExtendInterfaceOptionReset);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }
    }
}
