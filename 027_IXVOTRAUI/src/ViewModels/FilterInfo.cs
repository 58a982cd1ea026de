/*
 * Holds one filter entry for binding: a filter value, a check state, edit and switch-visibility
 * flags, an icon path and a range identifier. Each of these raises a change notification through
 * SetProperty. PMType is a plain auto-property, so changing it raises no notification.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 筛选信息类
    /// </summary>
    public class FilterInfo : ObservableObject
    {
        /// <summary>
        /// 筛选值
        /// </summary>
        public string FilterValue { get => _FilterValue; set => SetProperty(ref _FilterValue, value); }

        /// <summary>
        /// Starts empty rather than null, as do the icon path and range identifier, so bindings
        /// read an empty string before any value is assigned.
        /// </summary>
        private string _FilterValue = string.Empty;

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked { get => _IsChecked; set => SetProperty(ref _IsChecked, value); }

        /// <summary>
        /// Starts checked, so a new entry counts as selected until a binding or caller clears it.
        /// </summary>
        private bool _IsChecked = true;

        /// <summary>
        /// 压力模块类型
        /// </summary>
        public BoardPMType PMType { get; set; }

        /// <summary>
        /// 是否编辑
        /// </summary>
        public bool IsEdit { get => _IsEdit; set => SetProperty(ref _IsEdit, value); }

        private bool _IsEdit = false;

        /// <summary>
        /// 是否显示开关
        /// </summary>
        public bool IsShowSwitch { get => _IsShowSwitch; set => SetProperty(ref _IsShowSwitch, value); }

        private bool _IsShowSwitch = false;

        /// <summary>
        /// 压力模块图片资源地址
        /// </summary>
        public string PMIconSource { get => _PMIconSource; set => SetProperty(ref _PMIconSource, value); }

        private string _PMIconSource = string.Empty;

        /// <summary>
        /// 压力量程标识符
        /// </summary>
        public string RangeId { get => _RangeId; set => SetProperty(ref _RangeId, value); }

        private string _RangeId = string.Empty;

    }
}
