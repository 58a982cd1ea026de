/*
 * Builds the replies for a group of message handlers that either query product and hardware state
 * or change controller features. The product and cabin queries branch on the runtime type of
 * ServiceManager.Controller.Board, read the liquid or gas board's pressure modules, and copy each
 * module's serial, software version and pressure ranges into NNG transfer models. Several setters
 * follow one order: read the typed payload from the message, apply it to the live controller or a
 * static setting, call SaveCommonBoardFeatureConfig, then answer with a boolean model. The
 * diagnosis handlers read two fixed relative log folders through GetDiagnosis and return the
 * entries newest first.
 */
using IXVOTRA.ConfigCenter;
using Obdalio.Log;
using Obdalio.Message.NNG.CommMsg;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.ConfigCenter.Config;
using Obdalio.Business.PressureModule;
using IXVOTRA.Platform;
using Obdalio.Core;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using Obdalio.OS;

namespace IXVOTRA.BLL.NngService
{
    internal partial class RepMgr
    {
        #region SendDataGeneral
        /// <summary>
        /// Assembles the full product description: host identity from the manufacturer config, OS
        /// and BIOS versions, the control pressure range text, the application version, controller
        /// board versions, each electrical unit reported by ElectricalManager, and one NngProductPM
        /// per online pressure module. Offline modules are left out entirely, so the length of
        /// Modules varies with what is connected.
        /// </summary>
        private static NngProductInfo GetProductInfo(NngCommMsg msg)
        {
            // Action块——获取非控标值
            NngProductInfo nngProInfo = new NngProductInfo();

            // 准备缓冲
            ProductInfoConfig pinfo = MfrConfigManager.GetProductInfoConfig();
            CommonBoardFeatureConfig commonBoardFeatureConfig = MfrConfigManager.GetCommonBoardFeatureConfig();  // 公共功能配置

            // Identity fields are copied straight from the manufacturer product config, while
            // ProductID and Medium come from the live controller instead.
            nngProInfo.Host.Model = pinfo.Model;
            nngProInfo.Host.SN = pinfo.SN;
            nngProInfo.Host.Tag = pinfo.Tag;
            nngProInfo.Host.Name = pinfo.Name;
            nngProInfo.Host.FactoryName = pinfo.FactoryName;
            nngProInfo.Host.BoardID = pinfo.BoardID;
            nngProInfo.Host.ProductID = ServiceManager.Controller.ProductID;
            nngProInfo.Host.Medium = ServiceManager.Controller.Feature.Medium;

            nngProInfo.Host.ManufactureDate = pinfo.ManufactureDate;
            nngProInfo.Host.ExfactoryDate = pinfo.ExfactoryDate;

            nngProInfo.Host.OSVersion = GetOSVersion();
            nngProInfo.Host.BiosVersion = SystemManagement.GetBiosVersion();

            // The range text is built only when both bounds are numbers, and the placeholder is
            // used if either one is NaN. Example: lower 0 and upper 60 with an absolute pressure
            // type and a gauge unit named kPa gives "(0~60) kPa.a". The bounds are formatted with
            // the current culture.
            if (!(double.IsNaN(commonBoardFeatureConfig.NominalControlPressureUpper) || double.IsNaN(commonBoardFeatureConfig.NominalControlPressureLower)))//手动天平情况下，Config文件没序列化这两参数上下限且会为NAN，目前采的策略是不对应控件进行显示。
            {
                PressureUnit pUnit = commonBoardFeatureConfig.NominalControlPressureUnit;

                // The ".a" suffix is added only for an absolute pressure type shown in a gauge
                // unit. Every other pairing uses the unit name alone, such as "kPa".
                string pText = commonBoardFeatureConfig.NominalControlPressurePType == PressureType.Absolute && pUnit.PUnitType == PressureUnitType.gauge ? string.Format("{0}.a", pUnit.Name) : pUnit.Name;

                nngProInfo.Host.ControlPressureRange = $"({commonBoardFeatureConfig.NominalControlPressureLower}~{commonBoardFeatureConfig.NominalControlPressureUpper}) {pText}";
            }
            else
            {
                nngProInfo.Host.ControlPressureRange = "----";
            }

            // The relative path resolves against the process's current directory, not the
            // executable's folder. When the file is not found there, FirmwareVersion is left
            // unset. A null ProductVersion still yields the bare prefix "IXVOTRA V".
            if (System.IO.File.Exists("../IXVOTRA.exe"))
            {
                // Example: a product version of 1.2.3 gives "IXVOTRA V1.2.3".
                nngProInfo.Host.FirmwareVersion = "IXVOTRA V" + System.Diagnostics.FileVersionInfo.GetVersionInfo("../IXVOTRA.exe")?.ProductVersion;
            }

            // These entries describe the main control board itself, separate from the host
            // identity filled above.
            nngProInfo.Controller.SN = ServiceManager.Controller.Board.SerialNumber;
            nngProInfo.Controller.HardWareVersion = ServiceManager.Controller.HardwareVersion.Text;
            nngProInfo.Controller.FirmwareVersion = ServiceManager.Controller.FirmwareVersion.Text;

            // 电参
            if (ServiceManager.ElectricalManager != null)
            {
                List<IXVOTRA.BLL.Electrical.Electrical>? eles = ServiceManager.ElectricalManager.GetElectricals();
                // A null list and an empty list both skip the loop, so no electrical entries are
                // added.
                if (eles?.Count > 0)
                {
                    foreach (var ele in eles)
                    {
                        nngProInfo.Electricals.Add(new NngProductElectrical()
                        {
                            PortName = ele.PortName,
                            SN = ele.SN,
                            FirmwareVersion = ele.FirmwareVersion.Text,
                            HardWareVersion = ele.HardwareVersion.Text
                        });
                    }
                }
            }

            //基准件
            if (ServiceManager.Controller.Board is IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard liquidBoard)
            {
                // Each online module contributes one entry: its type, serial and software version,
                // one range per pressure functional item (range text plus accuracy as a string),
                // and the channel's unit name.
                if (liquidBoard.IPMH.IsOnline)
                {
                    var ipmh = IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Instance.IPMH;
                    var pm = new NngProductPM()
                    {
                        PMType = BoardPMType.IPMH, // 只有这个类型最后需要判断支持的功能列表进行改变
                        SN = ipmh.SN,
                        Version = ipmh.SWVersion.Text
                    };

                    foreach (var prf in ipmh.Channel.PressureFunctionalItems)
                    {
                        pm.Ranges.Add(new NngProductPMRange()
                        {
                            RangeText = prf.InnerRange.RangeText,
                            Accuracy = prf.InnerRange.Accuracy.ToString()
                        });
                    }

                    pm.Unit = ipmh.Channel.PUnit.Name;
                    // Range-transfer support is computed only for the IPMH and IPML entries. ATM
                    // entries are set to false, and EXP entries never set it, so they keep the
                    // model's default.
                    pm.IsSupportRangeTransfer = TelveriaPressureModulePrimaryRangeMap.IsPressureModuleSupportPrimaryRangeTransfer(ipmh);

                    nngProInfo.Modules.Add(pm);
                }

                if (liquidBoard.ATMRefModule.IsOnline)
                {
                    // This is the same board object as liquidBoard, read through the service
                    // manager.
                    var atmRef = ServiceManager.Controller.Board.ATMRefModule;
                    var pm = new NngProductPM()
                    {
                        PMType = BoardPMType.ATM,
                        SN = atmRef.SN,
                        Version = atmRef.SWVersion.Text
                    };
                    foreach (var prf in atmRef.Channel.PressureFunctionalItems)
                    {
                        pm.Ranges.Add(new NngProductPMRange()
                        {
                            RangeText = prf.InnerRange.RangeText,
                            Accuracy = prf.InnerRange.Accuracy.ToString()
                        });
                    }

                    pm.IsSupportRangeTransfer = false;
                    pm.Unit = atmRef.Channel.PUnit.Name;

                    nngProInfo.Modules.Add(pm);
                }

                // Only the first external module is reported, even if ExternalModules holds more
                // than one.
                if (liquidBoard.IsExternalModuleOnline)
                {
                    var exp = ServiceManager.Controller.Board.ExternalModules[0];
                    var pm = new NngProductPM()
                    {
                        PMType = BoardPMType.EXP,
                        SN = exp.SN,
                        Version = exp.SWVersion.Text
                    };
                    foreach (var prf in exp.Channel.PressureFunctionalItems)
                    {
                        pm.Ranges.Add(new NngProductPMRange()
                        {
                            RangeText = prf.InnerRange.RangeText,
                            Accuracy = prf.InnerRange.Accuracy.ToString()
                        });
                    }

                    pm.Unit = exp.Channel.PUnit.Name;

                    nngProInfo.Modules.Add(pm);
                }
            }



            else if (ServiceManager.Controller.Board is IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard gasBoard)
            {
                // The gas branch adds an IPML entry that has no counterpart on liquid boards. A
                // board of any other type matches neither branch and reports no modules.
                if (gasBoard.IPMH.IsOnline)
                {
                    var ipmh = gasBoard.IPMH;
                    var pm = new NngProductPM()
                    {
                        PMType = BoardPMType.IPMH,
                        SN = ipmh.SN,
                        Version = ipmh.SWVersion.Text
                    };

                    foreach (var prf in ipmh.Channel.PressureFunctionalItems)
                    {
                        pm.Ranges.Add(new NngProductPMRange()
                        {
                            RangeText = prf.InnerRange.RangeText,
                            Accuracy = prf.InnerRange.Accuracy.ToString()
                        });
                    }
                    pm.Unit = ipmh.Channel.PUnit.Name;
                    pm.IsSupportRangeTransfer = TelveriaPressureModulePrimaryRangeMap.IsPressureModuleSupportPrimaryRangeTransfer(ipmh);

                    nngProInfo.Modules.Add(pm);
                }

                if (gasBoard.IPML.IsOnline)
                {
                    var ipml = gasBoard.IPML;
                    var pm = new NngProductPM()
                    {
                        PMType = BoardPMType.IPML,
                        SN = ipml.SN,
                        Version = ipml.SWVersion.Text
                    };

                    foreach (var prf in ipml.Channel.PressureFunctionalItems)
                    {
                        pm.Ranges.Add(new NngProductPMRange()
                        {
                            RangeText = prf.InnerRange.RangeText,
                            Accuracy = prf.InnerRange.Accuracy.ToString()
                        });
                    }
                    pm.Unit = ipml.Channel.PUnit.Name;
                    pm.IsSupportRangeTransfer = TelveriaPressureModulePrimaryRangeMap.IsPressureModuleSupportPrimaryRangeTransfer(ipml);

                    nngProInfo.Modules.Add(pm);
                }

                if (gasBoard.ATMRefModule.IsOnline)
                {
                    var atmRef = ServiceManager.Controller.Board.ATMRefModule;
                    var pm = new NngProductPM()
                    {
                        PMType = atmRef.IsInnerModule ? BoardPMType.CHS_ATM : BoardPMType.ATM,
                        SN = atmRef.SN,
                        Version = atmRef.SWVersion.Text
                    };
                    foreach (var prf in atmRef.Channel.PressureFunctionalItems)
                    {
                        pm.Ranges.Add(new NngProductPMRange()
                        {
                            RangeText = prf.InnerRange.RangeText,
                            Accuracy = atmRef.IsInnerModule ? string.Empty : prf.InnerRange.Accuracy.ToString()
                        });
                    }
                    pm.Unit = atmRef.Channel.PUnit.Name;
                    pm.IsSupportRangeTransfer = false;

                    nngProInfo.Modules.Add(pm);
                }

                if (gasBoard.IsExternalModuleOnline)
                {

                    var exp = ServiceManager.Controller.Board.ExternalModules[0];
                    var pm = new NngProductPM()
                    {
                        PMType = BoardPMType.EXP,
                        SN = exp.SN,
                        Version = exp.SWVersion.Text
                    };
                    foreach (var prf in exp.Channel.PressureFunctionalItems)
                    {
                        pm.Ranges.Add(new NngProductPMRange()
                        {
                            RangeText = prf.InnerRange.RangeText,
                            Accuracy = prf.InnerRange.Accuracy.ToString()
                        });
                    }

                    pm.Unit = exp.Channel.PUnit.Name;

                    nngProInfo.Modules.Add(pm);
                }
            }
            // Nothing is cached between calls, so each request re-reads the config and the
            // hardware state.
            return nngProInfo;
        }

        /// <summary>
        /// Lists the names of removable drives sorted by name, for example "E:\" before "F:\". The
        /// drive list is materialised before any name is added, and exceptions are swallowed. A
        /// failure therefore leaves UDisks empty rather than partly filled, and callers still get a
        /// non-null list.
        /// </summary>
        private static NngUDisks GetUDisks(NngCommMsg msg)
        {
            var paras = new NngUDisks();
            paras.UDisks = new List<string>();
            try
            {
                DriveInfo.GetDrives()
                .Where(o => o.DriveType == DriveType.Removable).OrderBy(o => o.Name).ToList()
                    .ForEach(o =>
                    {
                        paras.UDisks.Add(o.Name);
                    });
            }
            catch (Exception)
            {
            }

            return paras;
        }

        /// <summary>
        /// Reports the cabin's pressure-module slots. Unlike GetProductInfo, offline modules are
        /// included: each slot gets IsOnline and PMType, while version, serial and ranges are
        /// filled only when the module is online. A liquid board yields two entries (IPMH, then the
        /// ATM reference). Any other board is read through GasControlBoard.Instance and yields
        /// three (IPMH, IPML, then the outer BPM).
        /// </summary>
        private static NngPMCollection GetPMCabinInfo(NngCommMsg msg)
        {
            NngPMCollection cabInfo = new NngPMCollection();

            if (ServiceManager.Controller.Board is IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard)
            {
                TelveriaPressureModule ipmh = IXVOTRA.BLL.Controller.Liquid.Board.LiquidControlBoard.Instance.IPMH;
                NngPMInfo pmInfoIpmh = new NngPMInfo();
                pmInfoIpmh.IsOnline = ipmh.IsOnline;
                pmInfoIpmh.PMType = BoardPMType.IPMH;
                if (ipmh.IsOnline)
                {
                    pmInfoIpmh.Version = ipmh.SWVersion.Text;
                    pmInfoIpmh.SN = ipmh.SN;

                    foreach (var prf in ipmh.Channel.PressureFunctionalItems)
                    {
                        pmInfoIpmh.Ranges.Add(new NngPMRangeInfo()
                        {
                            RangeText = prf.InnerRange.RangeText,
                            Accuracy = prf.InnerRange.Accuracy.ToString()
                        });
                    }
                }
                cabInfo.PModules.Add(pmInfoIpmh);


                TelveriaPressureModule atmRef = ServiceManager.Controller.Board.ATMRefModule;
                NngPMInfo pmInfoAtmRef = new NngPMInfo();
                pmInfoAtmRef.IsOnline = atmRef.IsOnline;
                pmInfoAtmRef.PMType = BoardPMType.ATM;
                if (atmRef.IsOnline)
                {
                    pmInfoAtmRef.Version = atmRef.SWVersion.Text;
                    pmInfoAtmRef.SN = atmRef.SN;

                    foreach (var prf in atmRef.Channel.PressureFunctionalItems)
                    {
                        pmInfoAtmRef.Ranges.Add(new NngPMRangeInfo()
                        {
                            RangeText = prf.InnerRange.RangeText,
                            Accuracy = prf.InnerRange.Accuracy.ToString()
                        });
                    }
                }
                cabInfo.PModules.Add(pmInfoAtmRef);
            }

            else
            {
                TelveriaPressureModule ipmh = IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.IPMH;
                NngPMInfo pmInfoIpmh = new NngPMInfo();
                pmInfoIpmh.IsOnline = ipmh.IsOnline;
                pmInfoIpmh.PMType = BoardPMType.IPMH;
                if (ipmh.IsOnline)
                {

                    pmInfoIpmh.Version = ipmh.SWVersion.Text;
                    pmInfoIpmh.SN = ipmh.SN;
                    foreach (var prf in ipmh.Channel.PressureFunctionalItems)
                    {
                        pmInfoIpmh.Ranges.Add(new NngPMRangeInfo()
                        {
                            RangeText = prf.InnerRange.RangeText,
                            Accuracy = prf.InnerRange.Accuracy.ToString()
                        });
                    }
                }
                cabInfo.PModules.Add(pmInfoIpmh);


                TelveriaPressureModule ipml = IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.IPML;
                NngPMInfo pmInfoipml = new NngPMInfo();
                pmInfoipml.IsOnline = ipml.IsOnline;
                pmInfoipml.PMType = BoardPMType.IPML;
                if (ipml.IsOnline)
                {

                    pmInfoipml.Version = ipml.SWVersion.Text;
                    pmInfoipml.SN = ipml.SN;
                    foreach (var prf in ipml.Channel.PressureFunctionalItems)
                    {
                        pmInfoipml.Ranges.Add(new NngPMRangeInfo()
                        {
                            RangeText = prf.InnerRange.RangeText,
                            Accuracy = prf.InnerRange.Accuracy.ToString()
                        });
                    }
                }
                cabInfo.PModules.Add(pmInfoipml);



                // The outer BPM is reported with PMType ATM, so the third gas entry carries the
                // same type as the liquid board's reference module.
                TelveriaPressureModule outBpm = IXVOTRA.BLL.Controller.Gas.Board.GasControlBoard.Instance.OuterBPM;
                NngPMInfo pmInfoOutBpm = new NngPMInfo();
                pmInfoOutBpm.IsOnline = outBpm.IsOnline;
                pmInfoOutBpm.PMType = BoardPMType.ATM;
                if (outBpm.IsOnline)
                {
                    pmInfoOutBpm.Version = outBpm.SWVersion.Text;
                    pmInfoOutBpm.SN = outBpm.SN;

                    foreach (var prf in outBpm.Channel.PressureFunctionalItems)
                    {
                        pmInfoOutBpm.Ranges.Add(new NngPMRangeInfo()
                        {
                            RangeText = prf.InnerRange.RangeText,
                            Accuracy = prf.InnerRange.Accuracy.ToString()
                        });
                    }
                }
                cabInfo.PModules.Add(pmInfoOutBpm);
            }

            return cabInfo;
        }

        #region 设置数据

        /// <summary>
        /// 获取当前前门功能是否启用
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static NngBooleanModel GetIsCheckFrontDoor(NngCommMsg msg)
        {
            return new NngBooleanModel(ServiceManager.Controller.Feature.FrontDoor_CheckEnable);
        }

        /// <summary>
        /// Applies the flag to the live feature first, then starts or stops FrontDoorManager to
        /// match, and only then saves the config. When the method returns, the reply is true,
        /// because no step's result is checked.
        /// </summary>
        private static NngBooleanModel SetIsCheckFrontDoor(NngCommMsg msg)
        {
            NngBooleanModel paras = msg.GetNngModel<NngBooleanModel>();
            ServiceManager.Controller.Feature.FrontDoor_CheckEnable = paras.BooleanValue;
            if (paras.BooleanValue)
            {
                Controller.FrontDoorManager.Instance.Initialize(ServiceManager.Controller);
            }
            else
            {
                Controller.FrontDoorManager.Instance.Uninitialize();
            }
            ConfigHelper.ControllerConfigHelper.SaveCommonBoardFeatureConfig();
            return new NngBooleanModel(true);
        }


        /// <summary>
        /// 中断开门等待
        /// </summary>
        /// <returns></returns>
        private static NngBooleanModel BreakOpenedWaiting(NngCommMsg msg)
        {
            // The manager call gives back no result, so the true reply only confirms that the
            // request was handled.
            IXVOTRA.BLL.Controller.FrontDoorManager.Instance.BreakOpenedWaiting();
            return new NngBooleanModel(true);
        }


        /// <summary>
        /// The seconds value is stored as received, with no range check here, and then the common
        /// feature config is saved.
        /// </summary>
        private static NngBooleanModel SetFrontDoorOpenWaitingSeconds(NngCommMsg msg)
        {
            NngIntgerModel paras = msg.GetNngModel<NngIntgerModel>();
            ServiceManager.Controller.Feature.FrontDoor_OpenWaitingTimeSeconds = paras.IntgerValue;
            ConfigHelper.ControllerConfigHelper.SaveCommonBoardFeatureConfig();
            return new NngBooleanModel(true);
        }

        private static NngBooleanModel SetReciprocationDrvLowPowerPWM(NngCommMsg msg)
        {
            NngFloatModel paras = msg.GetNngModel<NngFloatModel>();
            // The value is rounded to three decimal places before it is stored in the static on
            // InterfaceManager, so 0.4567 becomes 0.457. SaveCommonBoardFeatureConfig is called
            // afterwards.
            IXVOTRA.Platform.InterfaceManager.DrvLowpowerPWM = (float)Math.Round(paras.FloatModel, 3);
            ConfigHelper.ControllerConfigHelper.SaveCommonBoardFeatureConfig();
            return new NngBooleanModel(true);
        }

        private static NngBooleanModel SetDeadBandSelfAdaptiveEnable(NngCommMsg msg)
        {
            NngBooleanModel paras = msg.GetNngModel<NngBooleanModel>();
            // The config is saved only when the board accepts the change, and the reply mirrors
            // that result. A false reply therefore means nothing was saved.
            bool success = ServiceManager.Controller.Board.SetDeadBandSelfAdaptiveEnable(paras.BooleanValue);
            if (success)
            {
                ConfigHelper.ControllerConfigHelper.SaveCommonBoardFeatureConfig();
            }
            return new NngBooleanModel(success);
        }

        private static NngBooleanModel SetCPSAuteCheckEnable(NngCommMsg msg)
        {
            NngBooleanModel paras = msg.GetNngModel<NngBooleanModel>();
            // The flag is set on the extension interface service, logged, and then
            // SaveCommonBoardFeatureConfig is called. The reply is true regardless of the outcome.
            BLL.ExtInterface.ExtendInterfaceService.Instance.CPSAutomaticCheckingEnable = paras.BooleanValue;
            LogHelper.Info($"ExtendInterfaceService CPS auto check enable changed{paras.BooleanValue}");

            ConfigHelper.ControllerConfigHelper.SaveCommonBoardFeatureConfig();
            return new NngBooleanModel(true);
        }

        /// <summary>
        /// The reply carries Reset's own result. An exception from Reset is not caught here, so it
        /// propagates to the caller.
        /// </summary>
        private static NngBooleanModel SetFactorySettingReset(NngCommMsg msg)
        {
            bool isSucceed = false;
            if (IXVOTRA.ConfigCenter.ConfigBackupHelper.Reset(false, true)) // 重置MPC数据
            {
                isSucceed = true;
            }
            return new NngBooleanModel(isSucceed);
        }

        /// <summary>
        /// Runs the same config reset as SetFactorySettingReset, then clears the files in the
        /// system status and calibration record folders, each only if that folder exists. The data
        /// folders are touched only after a successful reset. Any exception is logged and reported
        /// as false, including one thrown during deletion after the reset has already succeeded.
        /// </summary>
        private static NngBooleanModel SetFactorySettingAndDataReset(NngCommMsg msg)
        {
            bool isSucceed = false;
            try
            {
                if (IXVOTRA.ConfigCenter.ConfigBackupHelper.Reset(false, true)) // 重置MPC数据
                {
                    if(Directory.Exists(ConfigDefine.DataPath_SystemStatus)) FileSysHelper.TryDeleteFilesInDirectory(ConfigDefine.DataPath_SystemStatus);
                    if(Directory.Exists(ConfigDefine.DataPath_CalibrationRecord)) FileSysHelper.TryDeleteFilesInDirectory(ConfigDefine.DataPath_CalibrationRecord);
                    isSucceed = true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            return new NngBooleanModel(isSucceed);
        }

        /// <summary>
        /// The reply is returned at once with true, and the restart runs later on a pool thread, so
        /// its outcome never reaches the caller.
        /// </summary>
        private static NngBooleanModel SetIXVOTRARestart(NngCommMsg msg)
        {
            bool isSucceed = true;

            // 1、仅仅通知重启
            Task.Run(() =>
            {
                Thread.Sleep(800);  // 延时0.8s，1、使此命令发送时间为0.8s后发送至后台，后台收到通知，正确的更改枚举值；2、使服务器监听端口正确倾听到通知
                OSMethod.RestartIXVOTRA();
            });
            return new NngBooleanModel(isSucceed);
        }

        /// <summary>
        /// Loads the user diagnosis records through GetDiagnosis, then replaces the list with a
        /// copy ordered by ExceptionDateTime, newest first. The path is the same literal as in
        /// GetUsersDiagnosticPath, so changing only one of them makes the two point at different
        /// folders.
        /// </summary>
        private static NngDiagnosisCollections GetUsersDiagnosis(NngCommMsg msg)
        {
            NngDiagnosisCollections userDiagnosis = GetDiagnosis("..\\\\..\\\\..\\\\Logs\\\\DiagnosisLogs\\\\\\users");
            // 后台根据需求进行排序
            userDiagnosis.DiagnosisList = userDiagnosis.DiagnosisList.OrderByDescending(o => o.ExceptionDateTime).ToList();
            return userDiagnosis;
        }
        /// <summary>
        /// Works like GetUsersDiagnosis but for the factory folder. Its path literal is repeated in
        /// GetFactoryDiagnosticPath and has to change together with it.
        /// </summary>
        private static NngDiagnosisCollections GetFactorysDiagnosis(NngCommMsg msg)
        {
            NngDiagnosisCollections factoryDiagnosis = GetDiagnosis("..\\\\..\\\\..\\\\Logs\\\\DiagnosisLogs\\\\\\factorys");
            // 后台根据需求进行排序
            factoryDiagnosis.DiagnosisList = factoryDiagnosis.DiagnosisList.OrderByDescending(o => o.ExceptionDateTime).ToList();
            return factoryDiagnosis;
        }
        /// <summary>
        /// Switches diagnosis test mode through two static ConfigDefine fields. TestValues is
        /// copied into a new array, so later changes to the received list do not reach the stored
        /// bytes. Nothing is saved, so the setting lasts only as long as those statics hold it.
        /// </summary>
        public static NngBooleanModel SetDiagnosisTest(NngCommMsg msg)
        {
            NngDiagnosisTest paras = msg.GetNngModel<NngDiagnosisTest>();
            ConfigDefine.DiagnosisTest = paras.IsOpen;
            ConfigDefine.DiagnosisTestExceptionBytes = paras.TestValues.ToArray();
            return new NngBooleanModel(true);
        }

        /// <summary>
        /// Returns the path text as written, without resolving it against any directory, so the
        /// receiver gets the same string that GetUsersDiagnosis reads from.
        /// </summary>
        private static NngStringModel GetUsersDiagnosticPath(NngCommMsg msg)
        {
            var path = "..\\\\..\\\\..\\\\Logs\\\\DiagnosisLogs\\\\\\users";
            return new NngStringModel(path);
        } 
        /// <summary>
        /// Returns the factory folder's path as written, matching the literal used by
        /// GetFactorysDiagnosis.
        /// </summary>
        private static NngStringModel GetFactoryDiagnosticPath(NngCommMsg msg)
        {
            var path = "..\\\\..\\\\..\\\\Logs\\\\DiagnosisLogs\\\\\\factorys";
            return new NngStringModel(path);
        }
        #endregion
        #endregion
    }

}
