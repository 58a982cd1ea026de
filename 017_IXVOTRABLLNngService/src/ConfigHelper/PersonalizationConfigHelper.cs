/*
 * Applies the stored personalization settings at startup: it unmutes, then sets the volume,
 * clamped brightness and the alarm and switch-prompt tone flags. When enabled, it starts a
 * background task that waits for a usable network address and then launches the RDP server tool
 * once.
 */
using IXVOTRA.Common;
using Obdalio.OS.Audio;
using Obdalio.Platform.Aaeon;
using IXVOTRA.ConfigCenter;
using IXVOTRA.ConfigCenter.Config;
using IXVOTRA.Platform;

namespace IXVOTRA.BLL.NngService.ConfigHelper
{
    /// <summary>
    /// 个性化配置
    /// </summary>
    public class PersonalizationConfigHelper
    {
        #region Sound and Brightness
        /// <summary>
        /// 加载个性化配置
        /// </summary>
        internal static void LoadingPersonalizationConfig()
        {
            //加载声音背光配置
            PersonalizationConfig config = UserConfigManager.GetPersonalizationConfig();

            // 恢复无静音模式
            VolumeHelper.Mute = false;

            // 设定音量
            SetSystemVolume(config.VolumeValue);

            // 设定亮度
            Backlight.SetBrightness(config.BrightValue > 100 ? 100 : (config.BrightValue < 10 ? 10 : config.BrightValue));

            // 设置声音提示使能
            SoundManager.OverRangeAlarmEnable = config.EnableAlarmTone;

            // 设置切表点开关声音提示使能
            SoundManager.SwitchActionPromptEnable = config.EnablePressureSwitchTone;

            // DirectLogon returns at once; the tool starts later on a background task.
            if (config.AutoRunRDPServer)
                DirectLogon();
        }
        /// <summary>
        /// 设置系统播放音量
        /// </summary>
        /// <param name="volume">0-100范围的音量值</param>
        /// <returns>成功返回true，失败返回false</returns>
        internal static bool SetSystemVolume(double volume)
        {
            // The 0–100 input is clamped, then mapped linearly onto 20–55. For example, 50 becomes
            // 20 + 35·50/100 = 37.5, 0 becomes 20 and 100 becomes 55.
            if (volume > 100)
                volume = 100;
            if (volume < 0)
                volume = 0;

            // 实际范围为直接加蜂鸣音，按原来的比例折算使播放音量为 0-100
            volume = 20 + 100 * 0.35 * volume / 100 ;
            if (volume > 55)
                volume = 55;
            else if (volume < 20)
                volume = 20;

            // Returns the volume helper's result, so a failed set reports false to the caller.
            return VolumeHelper.SetSystemVolume(volume);
        }
        #endregion


        #region 直连
        #pragma warning disable CS4014 // 因为此调用不会等待，所以在调用完成前将继续执行当前方法
        /// <summary>
        /// 直连
        /// </summary>
        private static void DirectLogon()
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                while (true)  // 循环判断ip
                {
                    // Polls every 5 seconds with no limit until the first adapter has a usable
                    // address. If none ever appears, the loop runs for the life of the process.
                    System.Threading.Thread.Sleep(5000);
                    if (ServiceManager.Ethernets?.Enthernets?.Count > 0)
                    {
                        // Only the first adapter is checked, and its DHCP address is used when
                        // DHCP is enabled, otherwise its static address.
                        var enth = ServiceManager.Ethernets.Enthernets[0];
                        //设置显示IP
                        string ipAddress = enth.DhcpEnabled ? enth.DhcpIpAddress : enth.IpAddress;

                        //如果已配置并不是自动分配
                        if (enth.IPEnabled && !ipAddress.StartsWith("169"))
                        {
                            //获取启动程序的根路径
                            string toolsProcessPath = System.IO.Path.Combine(ConfigDefine.ToolsPath, "RDPServer");
                            string toolsFileName = toolsProcessPath + "//" + "Tools.RDPServer.exe";
                            ProductInfoConfig productInfoConfig = MfrConfigManager.GetProductInfoConfig();
                            // The tool gets the product serial number as its argument, and the
                            // break ensures it is started only once.
                            CommonMethod.StartProcess(toolsFileName, productInfoConfig.SN);
                            break;
                        }
                    }
                }
            });
        }
        #pragma warning restore CS4014 // 因为此调用不会等待，所以在调用完成前将继续执行当前方法
        #endregion

    }
}
