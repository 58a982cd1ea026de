using Obdalio.Core;
using Obdalio.Core.Switch;
using Obdalio.Business.Pressure;
using Obdalio.Business;

namespace IXVOTRA.BLL.Controller.Board
{
    /// <summary>
    /// Board command surface. The bool results report whether each command succeeded.
    /// </summary>
    public interface IControlCommands
    {
        /// <summary>
        /// 22/8/16，用于兼容API/BLL.Controller(ControlBoard/TControlInstrument)中,使用的基类 TControlBoard / TControlInstrument中的方法和扩展方法.
        /// <para>用于调试锁相环参数(仅一次实现);有关Debug的一些方法需要使用到它.</para>
        /// </summary>
        Obdalio.Business.CppiCommands Commands { get; }




        /// <summary>读PLC母板的软件版别
        /// </summary>
        bool GetFirmwareVersion(out XVersion swVersion);

        /// <summary>读PLC母板的硬件版别
        /// </summary>
        bool GetHardwareVersion(out XVersion hwVersion);


        /// <summary>
        /// 读取启动固件的软件版本. 
        /// </summary>
        bool GetLoaderFirmwareVersion(out XVersion loaderSWVersion);


        /// <summary>
        /// 获取固件扩展信息.格式如(仅在开发机器上返回)：1.0.0.0_8810_DEVELOPMENT_BAC_2024-05-15 T 16:11:53.bin
        /// <para>03符合为字符串：｛固件标记号｝_{CRCCheck码}_{Category}_{BuildDateTime}.bin</para>
        /// <para>生产和Devel部固定返回上述字符串。</para>
        /// </summary>
        public bool GetFirmwareVersionEx(out XVersion swVersion, out string crcCheck, out string datetime);







        /// <summary>
        /// 2017-6-5,明确知道这三种命令实际共用一个命令，是有意为之。
        /// 有此三方法，来实现重复调用时，防止某些逻辑重复执行(最初是有副作用的);主要用在向导执行过程中;
        /// 实际不会再被其它客户端调用.
        /// </summary>
        /// <param name="ventPressure_kPa"></param>
        /// <param name="slewRate_kPa_s"></param>
        bool SetToVent(float ventPressure_kPa, float slewRate_kPa_s);

        /// <summary>
        /// Measure, control and vent go through one board command. Separate methods let repeated
        /// calls skip logic that must not run twice.
        /// </summary>
        bool SetToMeasure(bool saveStatus);
        bool SetToControl(float targetPressure_kPa, float slewRate_kPa_s);
        bool SetToExhaust();

        /// <summary>
        /// 22-04/20 为适应全自动成分线索中外部零点置动作的实现，补录.
        /// <para>用于动态设置和取消PM模块的置动态置零特性. </para>
        /// </summary>
        /// <param name="moduleIndex">0 - FPM; 1 - BPM; </param>
        bool SetZeroEnableForAbs(bool enableDelta, byte moduleIndex);

        /// <summary>
        /// 22-04/20 为适应全自动成分线索中外部零点置动作的实现，补录.
        /// <para>获取动态零点偏移量。</para>
        /// </summary>
        bool GetZeroOffsetForAbs(byte moduleIndex, out float abs_offset_kPa);

        /// <summary>
        /// isControlledByHost selects whether the host or the board drives the external vent valve
        /// opening.
        /// </summary>
        bool SetExternalVentValveOpenedRatio(bool isControlledByHost, float openedRatio);

        bool SetFixedATMPV_kPa_Abs(float value_kPa_Abs);

    }

    /// <summary>
    /// Sugar over IControlCommands (an extension, as net48 has no default interface methods).
    /// </summary>
    public static class ControlCommandsExtensions
    {
        /// <summary>
        /// 按放空参数执行放空.
        /// </summary>
        public static bool SetToVent(this IControlCommands commands, VentSettings ventSettingParam)
        {
            // The double settings are narrowed to float for the board command, so precision beyond
            // float is lost.
            return commands.SetToVent(
                    (float)ventSettingParam.InternalVentPressure_kPa,
                    (float)ventSettingParam.VentSlewRateOption.SlewRate_kPa_sec_ForControlCommand);
        }
    }
}
