namespace IXVOTRA.Common.Enum
{
    /// <summary>
    /// ManualClose is the default value (0), so an unset setting keeps the pop-up open until it is
    /// closed by hand.
    /// </summary>
    public enum WarningWindowStrategy
    {
        /// <summary>
        /// 手动关闭
        /// </summary>
        ManualClose,
        /// <summary>
        /// 延时关闭
        /// </summary>
        DelayClose,
        /// <summary>
        /// 不弹窗提示
        /// </summary>
        NotPrompt,
        // 027 (UI) spellings used as case labels.
        ManualShutdown = ManualClose,
        AfterDelay = DelayClose,
        NoPopUps = NotPrompt,
    }
}
