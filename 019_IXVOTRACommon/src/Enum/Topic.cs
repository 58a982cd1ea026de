using System;

namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// Event topics published between the parts. Members carry no explicit values; inserting one
    /// shifts every later topic number, so a publisher and a subscriber built against different
    /// orders would mismatch. Several names repeat MethodName members but are separate types with
    /// different numbers, so never cast between the two. Unkown is 0 and is the default.
    /// </summary>
    public enum Topic
    {
        Unkown,
        LiveData,
        MoudelInfo,
        Ethernet,

        /// <summary>
        /// ATM触发设置
        /// </summary>
        ATMData,

        /// <summary>
        /// 电池信息变更
        /// </summary>
        BatteryInfoUpdated,

        /// <summary>
        /// 电池在线状态变更
        /// </summary>
        BatteryOnlineStatusChanged,

        /// <summary>
        /// Wlan and Wifi are distinct topics with different numbers.
        /// </summary>
        Wlan,
        Wifi,

        /// <summary>
        /// USB插入
        /// </summary>
        UsbStorageInserted,
        /// <summary>
        /// USB移除
        /// </summary>
        UsbStorageRemoved,
        RS232,
        SystemDateTime,
        LiveDiagnosis,
        UpdateLanguage,

        /// <summary>
        /// 诊断程序UI开启
        /// </summary>
        ProcessDiagnosticUIOpen,
        /// <summary>
        /// 诊断程序UI关闭
        /// </summary>
        ProcessDiagnosticUIClose,

        /// <summary>
        /// 诊断程序UI开启或关闭
        /// </summary>
        ProcessDiagnosticUIStartOrStop,

        /// <summary>
        ///  切换主窗口到主菜单页面
        /// </summary>
        MenuPage,

        /// <summary>
        ///  屏幕坏点检测
        /// </summary>
        DeadPixelsTest,

        /// <summary>
        ///  音频测试
        /// </summary>
        AudioTest,
        /// <summary>
        ///  指示灯测试
        /// </summary>
        LightTest,
        /// <summary>
        ///  多点触摸测试
        /// </summary>
        TouchTest,
        /// <summary>
        ///  读取诊断程序结果
        /// </summary>
        ReadTestResult,

        /// <summary>
        /// 诊断程序--自动标定 开始
        /// </summary>
        SCPIProcessUIStart,
        /// <summary>
        /// 诊断程序--自动标定 停止
        /// </summary>
        SCPIProcessUIStop,
        UpdateProtocol,

        UpdateHomeScreen,
        UpdateLockScreen,
        SystemInfo,
        GPIB,
        Bluetooth,
        /// <summary>
        /// 自定义压力单位属性变更
        /// </summary>
        PressureCustomUnitChanged,

        /// <summary>
        /// Last member; append new topics after it.
        /// </summary>
        OpenCloudserviceVerifyWindow,
        ShutdownCloudserviceVerifyWindow

    }
}
