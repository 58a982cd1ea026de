namespace IXVOTRA.BLL.Controller.Enums
{
    /// <summary>
    /// 当相对压力0点的时候，控制策略是如何的
    /// </summary>
    public enum ZeroPointControlStrategy
    {
        /// <summary>
        /// 相对压力达到0的时候，停止受控泄放。
        /// </summary>
        VentToZero,

        /// <summary>
        /// 相对压力达到0的时候，后续转入受控模式，此时表现出类似于密闭的情况
        /// </summary>
        ControlToZero
    }
}
