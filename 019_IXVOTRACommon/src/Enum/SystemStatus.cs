/********The concept of system status:

Normal:Under normal circumstances, most functions can be used
Initializing:The device is initializing and cannot use most functions
PowerOnSelfTest:Device self test,cannot use most functions
Diagnosing:The operation cannot be performed during the diagnosis process,but the live data period needs to be normal
FrontDoorOpen:When the device's enclosure is open, no changes can be made to the device(Mechanical reasons)
SwitchAutoTest:When errors occur between the software and the gas channel, it is automatic to cause the supply and emptying. It is necessary to pop up a hint in the APP and disable all functions
AutoStep:Under normal circumstances, manual is prohibited. But you must be able to get the process parameters, the corresponding point number and totalpoints of the automatic process. In special cases, you can switch to the manual state in the middle of automatic process.After the state switch, the original request cannot be continued, and the return value needs to be considered. When exiting, it needs to return to the state before entering the self-filling process
LeakTest:Leakage test
ProgramTest:Program test, used for bilateral communication, such as upgrading, startup, and shutdown
**********/
namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// Normal is 0, so a status field that was never assigned reads as Normal. Members carry no
    /// explicit values, so inserting a state renumbers every state after it. Per the notes above,
    /// only Normal allows most functions; Diagnosing must still allow live data; AutoStep must
    /// return to the state it was entered from on exit.
    /// </summary>
    public enum SystemStatus
    {
        /// <summary>
        /// 正常
        /// </summary>
        Normal,
        /// <summary>
        /// 初始化
        /// </summary>
        Initializing,
        /// <summary>
        /// 上电自检
        /// </summary>
        PowerOnSelfTest,
        /// <summary>
        /// 诊断
        /// </summary>
        Diagnosing,

        /// <summary>
        /// 前门打开
        /// </summary>
        FrontDoorOpen,
        /// <summary>
        /// 切换状态
        /// </summary>
        SwitchAutoTest,
        /// <summary>
        /// 自动切换的运行状态
        /// </summary>
        AutoStep,
        /// <summary>
        /// 泄漏测试
        /// </summary>
        LeakTest,
        /// <summary>
        /// 程序测试 （可能是升级，关机等程序就绪到关机之前）
        /// </summary>
        ProgramTest,

    }
}
