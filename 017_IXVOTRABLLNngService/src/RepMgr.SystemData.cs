/*
 * Handles NNG request messages for system settings and remote board commands, each taking an
 * NngCommMsg, reading its payload with GetNngModel<T> and returning an Nng model. The setting
 * handlers load the whole personalization config (and for language, also the product feature
 * config), change a few fields and write it back, so other settings survive. Clock, time zone and
 * backlight handlers call the OS or hardware first and save only where the code does so
 * afterwards. The remote handlers pass commands to the controller board, switch
 * LiveDataRunningMode and tell the UI through SystemPubService to start or stop its process
 * display. InitHandler_Remote must run before the remote method names can be dispatched.
 */
#define ASYN

using IXVOTRA.ConfigCenter;
using Config = IXVOTRA.ConfigCenter.Config;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Module;
using IXVOTRA.NngComm.BusinessModel.Remote;
using IXVOTRA.NngComm.BusinessModel.SysData;
using Obdalio.Core;
using Obdalio.Message.NNG.CommMsg;
using Obdalio.Platform.Aaeon;

using Obdalio.OS;
using IXVOTRA.BLL.Controller.Liquid.Board;
using IXVOTRA.BLL.App.Steps;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.BLL.AuthoriaztionManager;


namespace IXVOTRA.BLL.NngService
{
    /// <summary>
    /// 仅实例：请求(命令)/响应(方法调用改造的服务中间件)
    /// </summary>
    internal partial class RepMgr
    {
        #region 系统数据

        /// <summary>
        /// The message is not read; the three format fields are copied from the saved
        /// personalization config, so the reply shows what SetDateTimeFormat last stored.
        /// </summary>
        private static NngDateTimeFormat GetDateTimeFormat(NngCommMsg msg)
        {
            var format = new NngDateTimeFormat();
            var cfg = UserConfigManager.GetPersonalizationConfig();
            format.DateFormat = cfg.DateFormat;
            format.TimeFormat = cfg.TimeFormat;
            format.DateSeparator = cfg.DateSeparator;
            return format;
        }

        /// <summary>
        /// 设置日期/时间的显示格式
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static IXVOTRA.NngComm.BusinessModel.NngBooleanModel SetDateTimeFormat(NngCommMsg msg)
        {
            //获取参数
            var format = msg.GetNngModel<NngDateTimeFormat>();

            // A message without an NngDateTimeFormat payload returns false and writes nothing; the
            // field values themselves are stored without checks.
            if (format != null)
            {
                //保存到配置文件
                var cfg = UserConfigManager.GetPersonalizationConfig();
                // The full config is loaded and only these three fields are overwritten, so all
                // other personalization settings are written back unchanged.
                cfg.DateFormat = format.DateFormat;
                cfg.TimeFormat = format.TimeFormat;
                cfg.DateSeparator = format.DateSeparator;
                UserConfigManager.SetPersonalizationConfig(cfg);

                return new(true);
            }
            return new(false);
        }

        /// <summary>
        /// Only hour, minute and second of the current local time are sent; the date goes through
        /// GetSystemDate.
        /// </summary>
        private static NngSystemTime GetSystemTime(NngCommMsg arg)
        {
            var time = TimeUtil.GetLocalTime();
            return new NngSystemTime()
            {
                Hour = time.Hour,
                Minute = time.Minute,
                Second = time.Second
            };
        }

        /// <summary>
        /// Mirrors GetSystemTime but returns only day, month and year.
        /// </summary>
        private static NngSystemDate GetSystemDate(NngCommMsg arg)
        {
            var time = TimeUtil.GetLocalTime();
            return new NngSystemDate()
            {
                Day = time.Day,
                Month = time.Month,
                Year = time.Year
            };
        }

        private static NngBooleanModel SetSystemTime(NngCommMsg msg)
        {
            var time = msg.GetNngModel<NngSystemTime>();
            // Hour must be 0–23 and minute and second 0–59; for example Hour = 24 returns false
            // and the clock is not touched.
            if (time != null && time.Hour >= 0 && time.Hour < 24 && time.Minute >= 0 && time.Minute < 60 && time.Second >= 0 && time.Second < 60)
            {
                //get systime，因为要改的是小时分钟，日期还是要用现在的。
                var sysTime = TimeUtil.DateTime2SystemTime(DateTime.Now);
                // Only the time-of-day fields are replaced, so the current date taken from
                // DateTime.Now is kept.
                sysTime.hour = (ushort)time.Hour;
                sysTime.minute = (ushort)time.Minute;
                sysTime.second = (ushort)time.Second;
                var newTime = TimeUtil.SystemTime2DateTime(sysTime);
                // The changed SYSTEMTIME, not newTime, is what gets applied to the clock.
                TimeUtil.SetLocalTime(sysTime);     //设置系统的时间
                return new NngBooleanModel(true);
            }

            return new(false);
        }

        private static NngBooleanModel SetSystemDate(NngCommMsg msg)
        {
            var date = msg.GetNngModel<NngSystemDate>();
            var dateChange = new NngSystemDateChange();
            dateChange.OldSystemDate = new NngSystemDate();
            dateChange.NewSystemDate = new NngSystemDate();

            // Only month 1–12 and day 1–31 are checked here; the year and the day-for-month
            // combination go on to TimeUtil as received.
            if (date != null && date.Month > 0 && date.Month <= 12 && date.Day > 0 && date.Day <= 31)
            {
                //get systime，因为要改的是日期，小时分钟还是要用现在的。
                var sysTime = TimeUtil.DateTime2SystemTime(DateTime.Now);
                // The old date is recorded before sysTime is overwritten, so dateChange holds both
                // the date before and after.
                dateChange.OldSystemDate.Year=(int) sysTime.year;
                dateChange.OldSystemDate.Month = (int)sysTime.month;
                dateChange.OldSystemDate.Day = (int)sysTime.day;

                sysTime.year = (ushort)date.Year;
                sysTime.month = (ushort)date.Month;
                sysTime.day = (ushort)date.Day;
                // The new date is read back from the ushort fields, so it holds the values
                // actually written to sysTime.
                dateChange.NewSystemDate.Year = (int)sysTime.year;
                dateChange.NewSystemDate.Month = (int)sysTime.month;
                dateChange.NewSystemDate.Day = (int)sysTime.day;

                var newTime = TimeUtil.SystemTime2DateTime(sysTime);
                // The clock is set before the authorization manager gets dateChange, so its
                // handler runs with the new date in effect.
                TimeUtil.SetLocalTime(sysTime);     //设置系统的时间

                //被称之为临时授权的授权，是永久授权一种特殊状态，不应当受到接口SetSystemDate的影响
                AuthorizationExpirationManager.Entity.OnDateTimeSettingChanged_Handler(dateChange);
                return new(true);
            }

            return new(false);
        }

        private static NngBooleanModel SetTimeZone(NngCommMsg msg)
        {
            var timeZone = msg.GetNngModel<NngStringModel>();

            //设置时区
            var isSucess = Obdalio.OS.Native.DateTimeUtil.SetSystemTimeZone(timeZone!.StringValue);
            // The time-zone cache is cleared only when the OS call succeeded.
            if (isSucess == true)
            {
                //及时刷新一下系统缓存，否则显示的可能是原来的时区
                TimeZoneInfo.ClearCachedData();
            }
            // The reply is the OS call's result as is.
            return new(isSucess);
        }

        private static NngBooleanModel SetSystemBright(NngCommMsg msg)
        {
            //获取参数
            var bright = msg.GetNngModel<NngBrightness>();
            
            // A message without an NngBrightness payload returns false; values outside 0–100 are
            // also rejected without touching the backlight.
            if (bright != null)
            {
                var changed = bright.BrightValue;
                //修改了不合法的入参
                if (changed >= 0 && changed <= 100)
                {
                    // For example a request of 5 drives the backlight at 10, while the config
                    // below still stores the requested 5.
                    if (changed < 10) changed = 10; //10以下的亮度一般为休眠模式，不应当强行靠近10%

                    //设置系统亮度
                    if (Backlight.SetBrightness(changed))
                    {
                        //保存到配置文件
                        var cfg = UserConfigManager.GetPersonalizationConfig();
                        // The saved value is compared with the requested value, not the clamped
                        // one, and the file is written only when it differs.
                        if (cfg.BrightValue != bright.BrightValue) //减少配置文件保存次数
                        {
                            cfg.BrightValue = bright.BrightValue;
                            UserConfigManager.SetPersonalizationConfig(cfg);
                        }

                        return new(true);
                    }
                }

            }
            return new(false);
        }

        /// <summary>
        /// 获取当前的系统亮度
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static NngBrightness GetSystemBright(NngCommMsg msg)
        {
            // The level comes from the saved config, not from the backlight, so after a request of
            // 5 this returns 5 although the hardware runs at 10.
            var bright = new NngBrightness();
            var cfg = UserConfigManager.GetPersonalizationConfig();
            bright.BrightValue = cfg.BrightValue;

            return bright;
        }

        /// <summary>
        /// 设置界面主题
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static NngBooleanModel SetTheme(NngCommMsg msg)
        {
            //获取主题参数
            bool ret = false;
            var nnThemeg = msg.GetNngModel<NngStringModel>();
            // A missing payload or an empty string skips parsing and returns false.
            if(!string.IsNullOrEmpty(nnThemeg?.StringValue))
            {
                // Enum.TryParse also accepts numeric strings, so IsDefined is needed to reject
                // numbers that are not a ThemeType member, such as "99".
                if (Enum.TryParse(nnThemeg.StringValue, out IXVOTRA.Common.Enum.ThemeType theme) && Enum.IsDefined(theme))
                {
                    //保存到配置文件
                    var cfg = UserConfigManager.GetPersonalizationConfig();
                    cfg.Theme = theme;
                    // The reply is the save result, so a failed write reports false.
                    ret = UserConfigManager.SetPersonalizationConfig(cfg);
                }

            }
            return new(ret);
        }

        /// <summary>
        /// 获取当前的系统主题
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static NngStringModel GetTheme(NngCommMsg msg)
        {
            var cfg = UserConfigManager.GetPersonalizationConfig();
            // The enum's name is returned as text, the same form SetTheme parses.
            return new NngStringModel(cfg.Theme.ToString());
        }

        private static NngBooleanModel SetLanguage(NngCommMsg arg)
        {
            var language = arg.GetNngModel<NngLanguage>();
            var cfg = UserConfigManager.GetPersonalizationConfig();
            var featuresCfg = MfrConfigManager.GetProductFeatureConfig();

            bool isOK = false;
            // When both configs already hold the requested language and custom flag, nothing is
            // written and the call counts as a success.
            if (featuresCfg.Language == cfg.Language
                && featuresCfg.Language.Equals(language.CurrentLanguage)
                && featuresCfg.IsCustomLanguage == cfg.IsCustomLanguage
                && featuresCfg.IsCustomLanguage == language.IsCustom)
            {
                isOK = true;
            }
            else
            {
                //语言和兼容性配置写入配置文件
                cfg.Language = language.CurrentLanguage;
                cfg.IsCustomLanguage = language.IsCustom;
                featuresCfg.Language = language.CurrentLanguage;
                featuresCfg.IsCustomLanguage = language.IsCustom;

                // The && short-circuits: if the personalization save fails, the product feature
                // config is not written and false is returned.
                isOK = UserConfigManager.SetPersonalizationConfig(cfg)
                && MfrConfigManager.SetProductFeatureConfig(featuresCfg);
            }

            // The UI is told to switch whenever IsUpdateUI is set, whether the configs were saved,
            // skipped as unchanged, or failed.
            if (language.IsUpdateUI)
                SystemPubService.SetLanguage(language);

            return new IXVOTRA.NngComm.BusinessModel.NngBooleanModel(isOK);
        }

        private static NngLanguage GetLanguage(NngCommMsg arg)
        {
            var language = new NngLanguage();
            var featuresCfg = MfrConfigManager.GetProductFeatureConfig();
            var cfg = UserConfigManager.GetPersonalizationConfig();

            // The product feature config takes precedence; the personalization config is used only
            // when the feature config's language is empty, and the custom flag comes from the same
            // source as the language.
            string curLanguage = string.IsNullOrEmpty(featuresCfg.Language) ? cfg.Language.Trim() : featuresCfg.Language.Trim();
            bool isCustom = string.IsNullOrEmpty(featuresCfg.Language) ? cfg.IsCustomLanguage : featuresCfg.IsCustomLanguage;

            // Short tags are mapped to region tags, e.g. "zh-Hans" becomes "zh-CN"; any other
            // value passes through unchanged.
            switch (curLanguage.Trim())
            {
                case "en":
                    curLanguage = "en-US";
                    break;
                case "zh-Hans":
                    curLanguage = "zh-CN";
                    break;
                case "zh-Hant":
                    curLanguage = "zh-TW";
                    break;
            }

            // An empty language falls back to "en-US" and clears the custom flag, so the reply
            // always names a language.
            if (string.IsNullOrEmpty(curLanguage))
            {
                curLanguage = "en-US";
                isCustom = false;
            }

            language.CurrentLanguage = curLanguage;
            language.IsCustom = isCustom;

            return language;
        }

        private static List<NngLanguage> GetLanguages(NngCommMsg arg)
        {
            var languages = new List<NngLanguage>();
            
            var productCfg = MfrConfigManager.GetProductFeatureConfig();
            // A null or empty Languages list is treated as a single "en-US" entry, so the reply
            // always has at least one item.
            var lanCollection = (productCfg.Languages?.Count > 0) ? productCfg.Languages : new List<string>() { "en-US" };
            
            for (int i=0;i< lanCollection.Count; i++)
            {
                var newItem = new NngLanguage();
                string curLanguage = lanCollection[i].Trim();
                // Same tag mapping as GetLanguage; "en" and "en-US" in the list both come out as
                // "en-US", and no duplicates are removed.
                switch (curLanguage)
                {
                    case "en":
                        curLanguage = "en-US";
                        break;
                    case "zh-Hans":
                        curLanguage = "zh-CN";
                        break;
                    case "zh-Hant":
                        curLanguage = "zh-TW";
                        break;
                }

                // Only CurrentLanguage is filled; IsCustom keeps the default of a new NngLanguage.
                newItem.CurrentLanguage = curLanguage;
                languages.Add(newItem);
            }
            return languages;
        }


        /// <summary>
        /// 获取所有压力单位
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static NngUnits GetAllPressureUnits(NngCommMsg msg)
        {
            var units = new NngUnits();
            var cfg = UserConfigManager.GetPersonalizationConfig();
         
            // Every known unit is listed first with IsConfig false; the branches below then mark
            // the configured ones.
            var allPUnitCollection = ServiceManager.GetAllPUnitCollection();

            // The selected unit comes from the live controller, not from the config.
            units.SelectedUnitId = ServiceManager.Controller.PressureUnit.Id;

            foreach (var item in allPUnitCollection)
            {
                units.Units.Add(new()
                {
                    Id = item.Id,
                    Name = item.Name,
                    Enable = true,//基本上都是可用，不可用的一般滤除掉了，暂时不好怎么分类，就默认激活吧
                    IsConfig = false,
                    IsCustomized = item.IsCustomized
                });
            }
            // A non-empty saved list decides which units are marked; otherwise the standard
            // defaults are marked.
            if(cfg.PUnitCollection.Count>0) //读配置文件，有的话以配置文件为准
            {
                foreach (var item in cfg.PUnitCollection)
                {
                    // Saved ids are strings, so each unit's Id is converted to text for the match;
                    // ids with no matching unit are skipped.
                    var unit = units.Units.FirstOrDefault(o => o.Id.ToString() == item);
                    if (unit != null)  //被截取，候选单位与所有单位可能会不一致
                        unit.IsConfig = true;
                }
            }
            else    //没有配置文件，默认配置读入所有的标准单位
            {
                var standardUnits = Obdalio.Core.PressureUnit.GetDefaultUnits(false);
                foreach (var item in standardUnits)
                {
                    // Default units are matched by numeric Id against the full list; defaults
                    // missing from it are skipped.
                    var unit = units.Units.FirstOrDefault(o => o.Id == item.Id);
                    if (unit != null)  //被截取，候选单位与所有单位可能会不一致
                        unit.IsConfig = true;
                }
            }
            return units;
        }

        /// <summary>
        /// 普通用户编辑压力单位时还原到标准单位
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static NngBooleanModel RestPressureUnitsConfig(NngCommMsg msg)
        {
            // The reset list is the standard default ids followed by the CustomUnits ids of a
            // freshly constructed CustomPressureUnitConfig.
            var units = Obdalio.Core.PressureUnit.GetDefaultUnits(false);
            var cfg = UserConfigManager.GetPersonalizationConfig();

            List<string> list = new List<string>();
            foreach (var unit in units)
            {
                list.Add(unit.Id.ToString());
            }
            var customCfg = new Config.CustomPressureUnitConfig();
            foreach(var item in customCfg.CustomUnits)
            {
                list.Add(item.Id.ToString());
            }

            // The saved list is replaced as a whole; the reply is true without checking the save.
            cfg.PUnitCollection = list;

            UserConfigManager.SetPersonalizationConfig(cfg);
            return new(true);
        }

        /// <summary>
        /// 获取单位
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static NngUnits GetPressureUnitsConfig(NngCommMsg msg)
        {
            var units = new NngUnits();
            var cfg = UserConfigManager.GetPersonalizationConfig();

            // As in GetAllPressureUnits, the selected unit comes from the live controller.
            units.SelectedUnitId = ServiceManager.Controller.PressureUnit.Id;

            // Only configured units are returned, in the saved order, and every returned unit has
            // IsConfig true.
            if (cfg.PUnitCollection.Count>0)
            {
                var allPUnitCollection = ServiceManager.GetAllPUnitCollection();

                foreach (var item in cfg.PUnitCollection)
                {
                    // Saved ids that match no known unit are dropped from the reply, not reported.
                    var unit = allPUnitCollection.FirstOrDefault(o => o.Id.ToString() == item);
                    if (unit == null) continue;
                    units.Units.Add(new()
                    {
                        Id = unit.Id,
                        Name = unit.Name,
                        Enable = true,//基本上都是可用，不可用的一般滤除掉了，暂时不好怎么分类，就默认激活吧
                        IsConfig = true,
                        IsCustomized=unit.IsCustomized
                    });
                }
                return units;
            }
            else
            {
                // With no saved list, the standard defaults are returned as if configured.
                var defaults = Obdalio.Core.PressureUnit.GetDefaultUnits(false);

                foreach (var item in defaults)
                {
                    units.Units.Add(new()
                    {
                        Id = item.Id,
                        Name = item.Name,
                        Enable = true,//基本上都是可用，不可用的一般滤除掉了，暂时不好怎么分类，就默认激活吧
                        IsConfig = true,
                        IsCustomized = item.IsCustomized
                    });
                }
                return units;
            }
        }

        private static NngBooleanModel SetPressureUnitsConfig(NngCommMsg msg)
        {
            var unitids = msg.GetNngModel<NngListStringModel>();
            var cfg = UserConfigManager.GetPersonalizationConfig();
            // A null list is saved as empty, which makes GetPressureUnitsConfig fall back to the
            // defaults on the next call because the Count > 0 check fails.
            cfg.PUnitCollection = unitids.ListStringValue??(new());
            UserConfigManager.SetPersonalizationConfig(cfg);
            return new(true);
        }

        private static NngBooleanModel SetWarningWindowSetting(NngCommMsg msg)
        {
            var setting = msg.GetNngModel<NngWarningWindowSetting>();
            var cfg = UserConfigManager.GetPersonalizationConfig();
            // Both warning-window fields are copied as received, and the reply is true without
            // checking the save.
            cfg.WarningWindowStrategy = setting.WarningWindowStrategy;
            cfg.DelayCloseWarningSecond = setting.DelayCloseWarningSecond;
            UserConfigManager.SetPersonalizationConfig(cfg);
            return new(true);
        }
        #endregion

        #region 控制上直接使用的NNG扩展命令


        private static void InitHandler_Remote()
        {
            // Each RegisterMessageHandler call binds a MethodName value to the static handler that
            // RepService invokes for that request.
            RepService.RegisterMessageHandler(IXVOTRA.Common.Enum.MethodName.RemoteForward, RemoteForward);
            

            RepService.RegisterMessageHandler(IXVOTRA.Common.Enum.MethodName.Remote_ForwardController, RemoteForwardController);



            #region 远程SCPI传感器校准动画
            RepService.RegisterMessageHandler(IXVOTRA.Common.Enum.MethodName.SCPICALibrationAutoStart, SCPICALibrationAutoStart);
            RepService.RegisterMessageHandler(IXVOTRA.Common.Enum.MethodName.SCPICALibrationAutoStop, SCPICALibrationAutoStop);
            RepService.RegisterMessageHandler(IXVOTRA.Common.Enum.MethodName.SCPICalibrationSensorStart, SCPICalibrationSensorStart);
            RepService.RegisterMessageHandler(IXVOTRA.Common.Enum.MethodName.SCPICalibrationSensorStop, SCPICalibrationSensorStop);
            #endregion

            #region 远程SCPI排气动画
            /// SCPIDOComSet:排气开始命令 
            RepService.RegisterMessageHandler(IXVOTRA.Common.Enum.MethodName.SCPIExhaustStart, SCPIExhaustStart);
            /// SCPIDOComSet:排气结束命令 
            RepService.RegisterMessageHandler(IXVOTRA.Common.Enum.MethodName.SCPIExhaustStop, SCPIExhaustStop);
            #endregion
        }





        private static NngRemoteForwardResponse RemoteForwardController(NngCommMsg msg)
        {
            var request = msg.GetNngModel<NngRemoteForwardRequest>();
            NngRemoteForwardResponse response = new();
            try
            {

                // The command is sent to the board as is; the raw reply bytes are Base64-encoded
                // into ResponseData, and Data is set to an empty string.
                var result = ServiceManager.Controller.Board.TransparentBoard(request.Cmd);
                // A null board reply leaves the response as constructed, with nothing filled in.
                if (result != null)
                {
                    string resultCode = Convert.ToBase64String(result);
                    response = new()
                    {
                        IsSuccess = true,
                        Data = string.Empty,
                        ResponseData = resultCode
                    };
                }
            }
            catch (Exception )
            {
                // Any exception from the board call is caught and reported only through IsSuccess
                // = false.
                response.IsSuccess = false;
            }

            return response;
        }

        private static NngRemoteForwardResponse RemoteForward(NngCommMsg msg)
        {
            NngRemoteForwardResponse response = new();

            var request = msg.GetNngModel<NngRemoteForwardRequest>();
            try
            {
                byte address = request.Address;
                string cmd = request.Cmd;
                string strRecData = string.Empty;
                string resultCode = string.Empty;
                // The target module is looked up by its address; when no module matches, the
                // response stays as constructed.
                var module = ServiceManager.Controller.Board.GetForwardModule(address);
                if (module != null)
                {

                    // The module's text reply goes into Data and its result code into
                    // ResponseData.
                    module.PMCommands.ForwardCommand(cmd, out strRecData, out resultCode);
                    response.Data = strRecData;
                    response.ResponseData = resultCode;
                    response.IsSuccess = true;
                }
            }
            catch (Exception )
            {

                response.IsSuccess = false;
            }


            return response;
        }

        /// <summary>
        /// 远程自动校准开始，通知界面显示动画
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static NngBooleanModel SCPICALibrationAutoStart(NngCommMsg msg)
        {
            bool ret = false;
            var role = msg.GetNngModel<NngIntgerModel>();
            // The live-data mode is set to 1 before the start attempt and stays 1 even if
            // StartAutoTune fails; only a successful stop sets it back to 0.
            ServiceManager.Controller.Board.LiveDataRunningMode = 1;
            // The role number from the message is cast to NngCalibrationRole and mapped through
            // GetCalibrationRole before auto-tune starts.
            ret = StartAutoTune(GetCalibrationRole((IXVOTRA.Common.Enum.NngCalibrationRole)role.IntgerValue));
            if (ret)
            {
                // The UI is notified only after auto-tune has started, tagged with the same role
                // and the AutoTune item.
                var item = new NngSCPIProcessItem()
                {
                    Role = (IXVOTRA.Common.Enum.NngCalibrationRole)role.IntgerValue,
                    Item = IXVOTRA.Common.Enum.ProcessItem.AutoTune
                };
                SystemPubService.SCPIProcessUIStart(item);
            }
            return new(ret);
        }

        /// <summary>
        /// 远程自动校准结束，通知界面关闭动画
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static NngBooleanModel SCPICALibrationAutoStop(NngCommMsg msg)
        {
            bool ret = false;
            var role = msg.GetNngModel<NngIntgerModel>();
            // The same role conversion is used as in the start handler, so start and stop address
            // the same target.
            ret = StopAutoTune(GetCalibrationRole((IXVOTRA.Common.Enum.NngCalibrationRole)role.IntgerValue));
            if (ret)
            {
                // The mode goes back to 0 and the UI stops its display only when StopAutoTune
                // succeeds.
                ServiceManager.Controller.Board.LiveDataRunningMode = 0;
                var item = new NngSCPIProcessItem()
                {
                    Role = (IXVOTRA.Common.Enum.NngCalibrationRole)role.IntgerValue,
                    Item = IXVOTRA.Common.Enum.ProcessItem.AutoTune
                };
                SystemPubService.SCPIProcessUIStop(item);
            }
            return new(ret);
        }

        /// <summary>
        /// 远程传感器校准开始
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static NngBooleanModel SCPICalibrationSensorStart(NngCommMsg msg)
        {
            bool ret = false;
            var role = msg.GetNngModel<NngIntgerModel>();
            // As with auto-tune, mode 1 is set before the command and is not undone if
            // SelfCalibration returns false.
            ServiceManager.Controller.Board.LiveDataRunningMode = 1;
            // The second argument true starts sensor self-calibration for the converted role; the
            // stop handler sends false.
            if (LiquidControlBoard.Commands.SelfCalibration(1, true, GetCalibrationRole((IXVOTRA.Common.Enum.NngCalibrationRole)role.IntgerValue)))
            {
                var item = new NngSCPIProcessItem()
                {
                    Role = (IXVOTRA.Common.Enum.NngCalibrationRole)role.IntgerValue,
                    Item = IXVOTRA.Common.Enum.ProcessItem.SensorCalibration
                };
                SystemPubService.SCPIProcessUIStart(item);
                ret = true;
            }
            return new(ret);
        }

        /// <summary>
        /// 远程传感器校准结束
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static NngBooleanModel SCPICalibrationSensorStop(NngCommMsg msg)
        {
            bool ret = false;
            var role = msg.GetNngModel<NngIntgerModel>();
            var controller = ServiceManager.Controller;
            //校准已执行完成，直接切回测量
            if (controller.Status == IXVOTRA.Common.Enum.ControllerRunningStatus.SelfCalibration && controller.Board.BoardLiveData.ControlExecutinngProgress >= 100)
            {
                ret = ServiceManager.Controller.SetMeasure(true);
            }
            else
            {
                // Otherwise the running calibration is stopped with SelfCalibration(1, false,
                // role).
                ret = LiquidControlBoard.Commands.SelfCalibration(1, false, GetCalibrationRole((IXVOTRA.Common.Enum.NngCalibrationRole)role.IntgerValue));
            }
            if (ret)
            {
                // Either path resets the live-data mode and closes the UI display only when it
                // succeeded.
                ServiceManager.Controller.Board.LiveDataRunningMode = 0;
                var item = new NngSCPIProcessItem()
                {
                    Role = (IXVOTRA.Common.Enum.NngCalibrationRole)role.IntgerValue,
                    Item = IXVOTRA.Common.Enum.ProcessItem.SensorCalibration
                };
                SystemPubService.SCPIProcessUIStop(item);
            }
            return new(ret);
        }

        private static NngBooleanModel SCPIExhaustStart(NngCommMsg msg)
        {
            // Exhaust start is a controller call only; the live-data mode is not changed and the
            // role is always Controller.
            bool ret = ServiceManager.Controller.SetExhaust();
            if (ret)
            {
                SystemPubService.SCPIProcessUIStart(new NngSCPIProcessItem()
                {
                    Role = IXVOTRA.Common.Enum.NngCalibrationRole.Controller,
                    Item = IXVOTRA.Common.Enum.ProcessItem.Exhaust
                });
            }
            return new(ret);
        }

        private static NngBooleanModel SCPIExhaustStop(NngCommMsg msg)
        {
            // Stopping exhaust vents the controller, and the UI display closes only when venting
            // succeeds.
            bool ret = ServiceManager.Controller.SetVent();
            if (ret)
            {
                SystemPubService.SCPIProcessUIStop(new NngSCPIProcessItem()
                {
                    Role = IXVOTRA.Common.Enum.NngCalibrationRole.Controller,
                    Item = IXVOTRA.Common.Enum.ProcessItem.Exhaust
                });
            }
            return new(ret);
        }

        #endregion
    }
}
