/*
 * Client calls for device personalization and system settings: warning-window behaviour,
 * remote-desktop autostart, volume and tone switches, date, time and their format, brightness and
 * theme. Each method wraps its arguments in a small request model (boolean, integer, string or a
 * dedicated type) and sends it through ReqClient.SendAndReceive with JSON. The reply is read
 * either as a bool through AnalyzeBooleanMsg or as a typed model through GetNngModel.
 * GetNngDateTimeNow combines GetSystemTime and GetSystemDate into one DateTime, and SetTheme and
 * GetTheme round-trip a ThemeType through its name string. No state is kept between calls.
 */
using IXVOTRA.NngClient.Model;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.Common.Enum;
using IXVOTRA.Common.Helper;
using Obdalio.Message.NNG;
using Obdalio.Message.NNG.CommMsg;
using Obdalio.Message.NNG.Serialization;

namespace IXVOTRA.NngClient.API
{
    public static class PersonalizationAPI
    {
        /// <summary>
        /// 设置预警窗口打开策略.
        /// </summary>
        /// <param name="warningWindowStrategy"></param>
        /// <param name="delayCloseWarningSecond"></param>
        /// <returns></returns>
       
        public static bool SetWarningWindowSetting(WarningWindowStrategy warningWindowStrategy,
            int delayCloseWarningSecond)
        {
            //构造参数
            NngWarningWindowSetting request = new NngWarningWindowSetting();
            // Both values travel in one request, so the strategy cannot be changed here without
            // also resending the close delay.
            request.WarningWindowStrategy = warningWindowStrategy;
            request.DelayCloseWarningSecond = delayCloseWarningSecond;

            // The wire key is SysSettings_SetWarningWindowPromptsSetting_Enable, which does not
            // match the C# method name; keep this in mind when tracing requests.
            NngCommMsg msg = ReqClient.SendAndReceive(MethodName.SysSettings_SetWarningWindowPromptsSetting_Enable,
                request, SerializeType.Json);

            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// 设置是否自动启动带服务器
        /// </summary>
        /// <param name="isAutoRun"></param>
        /// <returns></returns>
       
        public static bool SetAutoRunRDPServer(bool isAutoRun)
        {
            NngBooleanModel model = new NngBooleanModel(isAutoRun);
            NngCommMsg msg = ReqClient.SendAndReceive(MethodName.SetAutoRunRDPServer,
                model, SerializeType.Json);

            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        public static bool GetAutoRunRDPServer()
        {
            // Sends no payload and reads the reply through AnalyzeBooleanMsg, the same helper the
            // setters use. The returned bool is whatever that helper derives from the reply.
            var msg = ReqClient.SendAndReceive(MethodName.GetAutoRunRDPServer, SerializeType.Json);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// 获取某个Kpa 音调的音量信息.
        /// </summary>
        /// <returns></returns>
       
        public static NngVolumeInfo GetVolumeInfo()
        {
            // 发送nng
            var msg = ReqClient.SendAndReceive(MethodName.SysVolume_Get, SerializeType.Json);

            // Sent without arguments; the ! adds no runtime check, so a reply without a volume
            // model passes null back despite the non-nullable return type.
            return msg.GetNngModel<NngVolumeInfo>()!;
        }

        /// <summary>
        /// 设置某个Kpa 音调的音量
        /// </summary>
        /// <param name="volumeValue"></param>
        /// <returns></returns>

        public static bool SetVolumeValue(int volumeValue)
        {
            // 构造参数
            NngIntgerModel request = new NngIntgerModel()
            {
                IntgerValue = volumeValue
            };

            // 发送nng
            var msg = ReqClient.SendAndReceive(MethodName.SysVolume_Set, request, SerializeType.Json);

           // volumeValue is forwarded as is; no range is enforced on this side.
           return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// 按键音开关.
        /// </summary>
        /// <param name="enable"></param>
        /// <returns></returns>
      
        public static bool SetTouchToneEnable(bool enable)
        {
            // 构造参数
            var requet = new NngBooleanModel()
            {
                BooleanValue = enable
            };

            // 发送nng
            var msg = ReqClient.SendAndReceive(MethodName.SetTouchToneEnable,
                requet, SerializeType.Json);

            // The tone switches from here to SetPressureSwitchToneEnable share one shape: a
            // boolean model sent under a different MethodName key.
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// 提示音开关.
        /// </summary>
        /// <param name="enable"></param>
        /// <returns></returns>
       
        public static bool SetPromptToneEnable(bool enable)
        {
            // 构造参数
            NngBooleanModel request = new NngBooleanModel()
            {
                BooleanValue = enable
            };

            // 发送nng
            NngCommMsg msg = ReqClient.SendAndReceive(MethodName.SetPromptToneEnable, request,
                                          SerializeType.Json);

            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// 超量程开关.
        /// </summary>
        /// <param name="enable"></param>
        /// <returns></returns>

        public static bool SetOverrangeToneEnable(bool enable)
        {
            // 构造参数
            var request = new NngBooleanModel()
            {
                BooleanValue = enable
            };

            // 发送nng
            var msg = ReqClient.SendAndReceive(MethodName.SetOverrangeToneEnable,
                request, SerializeType.Json);

            return ReqClient.AnalyzeBooleanMsg(msg);
        }
       
        /// <summary>
        /// Same pattern as the other tone switches; only the SetPressureSwitchToneEnable key
        /// differs.
        /// </summary>
        public static bool SetPressureSwitchToneEnable(bool enable)
        {
            // 构造参数
            NngBooleanModel request = new NngBooleanModel()
            {
                BooleanValue = enable
            };

            // 发送nng
            var msg = ReqClient.SendAndReceive(MethodName.SetPressureSwitchToneEnable,
                request, SerializeType.Json);

            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// 获取系统当前时间
        /// </summary>
        /// <returns></returns>
       
        public static DateTime GetNngDateTimeNow()
        {
            // DateTime.MinValue is the sentinel returned when either query yields no model.
            // Callers must compare against it rather than expect null.
            DateTime res = DateTime.MinValue;

            // These are two separate round trips, time first and then date. The combined value is
            // only as consistent as those two independent replies.
            var sysTime = GetSystemTime();
            var sysDate = GetSystemDate();
            
            if (sysTime != null && sysDate != null)
            {
                // Precision is whole seconds, with no milliseconds. The DateTime constructor
                // throws ArgumentOutOfRangeException if any reported component is out of range,
                // for example Month 13 or Hour 24.
                res = new DateTime(sysDate.Year, sysDate.Month, sysDate.Day,
                    sysTime.Hour, sysTime.Minute, sysTime.Second);
            }

            return res;
        }

        /// <summary>
        /// 获取设备当前的日期时间格式
        /// </summary>
        /// <returns></returns>

        public static NngDateTimeFormat GetDateTimeFormat()
        {
            var msg = ReqClient.SendAndReceive(MethodName.GetDateTimeFormat, SerializeType.Json);
            return msg.GetNngModel<NngDateTimeFormat>()!;
        }

        /// <summary>
        /// 设置设备的日期和时间格式
        /// </summary>
        /// <param name="format"></param>
        /// <returns></returns>
       
        public static bool SetDateTimeFormat(NngDateTimeFormat format)
        {
            if (format != null)
            {
                var msg = ReqClient.SendAndReceive(MethodName.SetDateTimeFormat, format, SerializeType.Json);
                // Success is read from the reply's IsOK property directly, not through
                // AnalyzeBooleanMsg as in the other setters.
                return msg.IsOK;
            }

            return false;
        }

        /// <summary>
        /// 设置系统日期
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
      
        public static bool SetSystemDate(NngSystemDate date)
        {
            // A null argument returns false without sending anything. SetDateTimeFormat and
            // SetSystemTime use the same guard.
            if (date != null)
            {
                var msg = ReqClient.SendAndReceive(MethodName.SetSystemDate, date, SerializeType.Json);
                return ReqClient.AnalyzeBooleanMsg(msg);
            }

            return false;
        }

        /// <summary>
        /// 获得当前的系统日期
        /// </summary>
        /// <returns></returns>
       
        public static NngSystemDate? GetSystemDate()
        {
            var msg = ReqClient.SendAndReceive(MethodName.GetSystemDate, SerializeType.Json);
            // GetNngDateTimeNow relies on this possibly-null result; its null check is what stops
            // a missing model from reaching the DateTime constructor.
            return msg.GetNngModel<NngSystemDate>()!;
           
        }

        /// <summary>
        /// 设置系统时间
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        
        public static bool SetSystemTime(NngSystemTime time)
        {
            if (time != null)
            {
                var msg = ReqClient.SendAndReceive(MethodName.SetSystemTime, time, SerializeType.Json);
                return ReqClient.AnalyzeBooleanMsg(msg);
            }

            return false;
        }

        /// <summary>
        /// 获取系统时间
        /// </summary>
        /// <returns></returns>
       
        public static NngSystemTime? GetSystemTime()
        {
            var msg = ReqClient.SendAndReceive(MethodName.GetSystemTime, SerializeType.Json);
            // Paired with GetSystemDate inside GetNngDateTimeNow; the reply supplies Hour, Minute
            // and Second.
            return msg.GetNngModel<NngSystemTime>()!;
        }

        /// <summary>
        /// 获取当前亮度
        /// </summary>
        /// <returns></returns>
       
        public static NngBrightness? GetBrightness()
        {
            var msg = ReqClient.SendAndReceive(MethodName.SysSettings_GetBrightness, SerializeType.Json);
            return msg.GetNngModel<NngBrightness>()!;
        }

        /// <summary>
        /// 设置背景亮度
        /// </summary>
        /// <param name="brightValue"></param>
        /// <returns></returns>
       
        public static bool SetBrightness(int brightValue)
        {
            // brightValue is forwarded unchecked. The same NngBrightness type also serves as
            // GetBrightness's reply model.
            var data = new NngBrightness()
            {
                BrightValue = brightValue
            };

            // 发送nng
            var msg = ReqClient.SendAndReceive(MethodName.SysSettings_SetBrightness, data, SerializeType.Json);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// 设置主题
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
       
        public static bool SetTheme(ThemeType type)
        {
            // The theme is sent as the enum member's name, not its number, which is the form
            // GetTheme parses back.
            NngStringModel model = new NngStringModel(type.ToString());
            NngCommMsg msg = ReqClient.SendAndReceive(MethodName.SetTheme, model, SerializeType.Json);
            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// 获取当前主题
        /// </summary>
        /// <returns></returns>
       
        public static ThemeType GetTheme()
        {
            NngCommMsg msg = ReqClient.SendAndReceive(MethodName.GetTheme, SerializeType.Json);
            var model = msg.GetNngModel<NngStringModel>();
            // Falls back to default(ThemeType), the member with value 0 if one exists, when the
            // reply is missing, empty or unparseable.
            ThemeType type = default;
            // Enum.TryParse also accepts numeric strings, so a reply of "7" would parse even with
            // no member valued 7; Enum.IsDefined rejects such values. This TryParse overload is
            // case-sensitive, so the name must match SetTheme's ToString output exactly.
            if (!string.IsNullOrEmpty(model?.StringValue) && Enum.TryParse(model.StringValue,
                    out ThemeType tmp) && Enum.IsDefined(tmp))
            {
                type = tmp;
            }

            return type;
        }
    }
}
