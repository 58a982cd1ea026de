using System.Windows.Controls;

namespace MaterialDesignThemesBase
{
    /// <summary>
    /// 键盘类型枚举
    /// </summary>
    public enum KeyboardType
    {
        /// <summary>
        /// 默认软键盘
        /// </summary>
        Standard = 0,

        /// <summary>
        /// 密码键盘
        /// </summary>
        Password = 1,

        /// <summary>
        /// 数字键盘
        /// </summary>
        Digital = 2,

        /// <summary>
        /// 英文键盘
        /// </summary>
        OnlyEnglish = 3,

        /// <summary>
        /// 纯数字范围
        /// </summary>
        DigitalRange = 4,

        /// <summary>
        /// IP地址
        /// </summary>
        IPV4,

        /// <summary>
        /// 带单位的数值
        /// </summary>
        UnitValue,

        /// <summary>
        /// 带单位的数值范围
        /// </summary>
        UnitRange,

        /// <summary>
        /// 数值域
        /// </summary>
        SpaceAreaSize,
        /// <summary>
        /// 时间
        /// </summary>
        Time,
    }
    /// <summary>
    /// NONE is the only member, so every caller currently passes zero.
    /// </summary>
    public enum KeyboardMemoryType
    {
        /// <summary>
        /// Zero is the enum default, so uninitialized fields of this type already hold NONE.
        /// </summary>
        NONE=0,
  }

    /// <summary>
    /// 文本框输入最大长度枚举
    /// </summary>
    public enum KeyboardMaxLength
    {
        /// <summary>
        /// None is zero, which is the default for an unset value, and it means no length limit is
        /// taken from this enum.
        /// </summary>
        None = 0,

        /// <summary>
        /// 16字符
        /// </summary>
        Length16 = 16,

        /// <summary>
        /// 24字符
        /// </summary>
        Length24 = 24,

        /// <summary>
        /// 180字符
        /// </summary>
        Length180 = 180,
    }

    /// <summary>
    /// 键盘按键音状态
    /// </summary>
    public enum KeyToneStatus
    {
        /// <summary>
        /// None is the default metadata value. Setting None detaches the handler in the same way
        /// that Disabled does.
        /// </summary>
        None = 0,
        Enabled,
        Disabled
    }

}
