using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Collections;

namespace MaterialDesignThemesBase
{
    /// <summary>
    /// 输入键盘可视化器
    /// </summary>
    public interface IKeyboardVisualizer
    {
        /// <summary>
        /// 弹出输入法
        /// </summary>
        /// <param name="type"></param>
        void ShowDialog(KeyboardType type, KeyboardMemoryType memoryType, Control control, IEnumerable recommendList);
    }
}
