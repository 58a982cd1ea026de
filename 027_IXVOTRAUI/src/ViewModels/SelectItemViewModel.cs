/*
 * Backs a modal single-choice list. The constructor wraps each given string in a
 * SelectItemCollection and marks the entries equal to the current choice. Picking an entry through
 * ChangeSelectCommand stores it in SelectItem and closes the window. GoBack closes without
 * touching SelectItem, so after closing SelectItem holds either the new pick or the value passed
 * in.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Framework;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>
    /// 选择项ViewModel
    /// </summary>
    public class SelectItemViewModel : WindowViewModelMainBase
    {
        /// <summary>
        /// 列表项
        /// </summary>
        public ObservableCollection<SelectItemCollection> SourceItemList { get => _SourceItemList; set => SetProperty(ref _SourceItemList, value); }

        private ObservableCollection<SelectItemCollection> _SourceItemList;

        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get => _Title; set => SetProperty(ref _Title, value); }

        private string _Title;

        /// <summary>
        /// 已选项
        /// </summary>
        public string SelectItem { get => _SelectItem; set => SetProperty(ref _SelectItem, value); }

        private string _SelectItem;

        /// <summary>
        /// 改变选择项命令
        /// </summary>
        public IRelayCommand ChangeSelectCommand { get; private set; }

        /// <summary>
        /// 选择项构造函数
        /// </summary>
        /// <param name="title">标题</param>
        /// <param name="sourceList">列表项</param>
        /// <param name="selectItem">已选项</param>
        public SelectItemViewModel(string title, List<string> sourceList, string selectItem)
        {
            Title = title;
            // Assigned before the list is built because each entry's IsSelected is compared
            // against it.
            SelectItem = selectItem;

            ChangeSelectCommand = new RelayCommand<string>(ChangeSelect);

            SourceItemList = new ObservableCollection<SelectItemCollection>();
            // sourceList must not be null, since foreach over null throws.
            foreach (var item in sourceList)
            {
                // Uses ordinal string equality, so several equal strings are all marked and a
                // value absent from the list marks none.
                SourceItemList.Add(new SelectItemCollection()
                {
                    Name = item,
                    IsSelected = item == SelectItem
                });
            }
        }

        /// <summary>
        /// 改变选择项
        /// </summary>
        /// <param name="item"></param>
        private void ChangeSelect(string item)
        {
            // IsSelected flags are not updated here, since the window closes right after.
            SelectItem = item;

            GoBack();
        }

        /// <summary>
        /// 返回
        /// </summary>
        public override void GoBack()
        {
            RaiseCloseRequest(true);
        }
    }

    /// <summary>
    /// 选择项目件
    /// </summary>
    public class SelectItemCollection : ObservableObject
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get => _Name; set => SetProperty(ref _Name, value); }

        private string _Name;

        /// <summary>
        /// 是否已选中
        /// </summary>
        public bool IsSelected { get => _IsSelected; set => SetProperty(ref _IsSelected, value); }

        /// <summary>
        /// Set once from the constructor's comparison; nothing in this file changes it afterwards.
        /// </summary>
        private bool _IsSelected;
    }
}
