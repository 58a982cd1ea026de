/*
 * Code-behind for the range picker. It shows per-module range menus and one auto-range item, and
 * records the clicked range in CurrentSelectRange and CurrentRangeSelectionMode. Every menu click
 * goes through SelectItemCommand to SelectItem with the item's tag string. SelectItem keeps the
 * check marks on MenuItemList and AutoRangeMenuItem consistent with the selection. For auto tags,
 * it reads the controller's live board type to decide which menu holds the choice.
 */
using CommunityToolkit.Mvvm.Input;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.UI.ViewModels;
using IXVOTRA.NngClient.API;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXVOTRA.UI.Views;
public partial class AutoStepSelectRangeWindow : SettingWindow
{
    /// <summary>
    /// The default collection is created once at registration, so every window that never sets
    /// MenuItemList shares that same object.
    /// </summary>
    public static readonly DependencyProperty MenuItemListProperty = DependencyProperty.Register("MenuItemList", typeof(ObservableCollection<ModuleMenuItem>), typeof(AutoStepSelectRangeWindow), new PropertyMetadata(new ObservableCollection<ModuleMenuItem>()));
    public ObservableCollection<ModuleMenuItem> MenuItemList
    {
        get { return (ObservableCollection<ModuleMenuItem>)GetValue(MenuItemListProperty); }
        set { SetValue(MenuItemListProperty, value); }
    }

    public static readonly DependencyProperty RangeItemWidthProperty = DependencyProperty.Register("RangeItemWidth", typeof(double), typeof(AutoStepSelectRangeWindow), new PropertyMetadata(438.0));
    public double RangeItemWidth
    {
        get { return (double)GetValue(RangeItemWidthProperty); }
        set { SetValue(RangeItemWidthProperty, value); }
    }
    public static readonly DependencyProperty AutoRangeItemWidthProperty = DependencyProperty.Register("AutoRangeItemWidth", typeof(double), typeof(AutoStepSelectRangeWindow), new PropertyMetadata(880.0));
    public double AutoRangeItemWidth
    {
        get { return (double)GetValue(AutoRangeItemWidthProperty); }
        set { SetValue(AutoRangeItemWidthProperty, value); }
    }

    public static readonly DependencyProperty AutoRangeMenuItemProperty = DependencyProperty.Register("AutoRangeMenuItem", typeof(RangeMenuItem), typeof(AutoStepSelectRangeWindow), new PropertyMetadata(new RangeMenuItem()));
    public RangeMenuItem AutoRangeMenuItem
    {
        get { return (RangeMenuItem)GetValue(AutoRangeMenuItemProperty); }
        set { SetValue(AutoRangeMenuItemProperty, value); }
    }
    public static readonly DependencyProperty IsShowAutoRangeMenuProperty = DependencyProperty.Register("IsShowAutoRangeMenu", typeof(bool), typeof(AutoStepSelectRangeWindow), new PropertyMetadata(false));
    public bool IsShowAutoRangeMenu
    {
        get { return (bool)GetValue(IsShowAutoRangeMenuProperty); }
        set { SetValue(IsShowAutoRangeMenuProperty, value); }
    }
    public ICommand SelectItemCommand { get; private set; }
    /// <summary>
    /// Never assigned in this class, yet SelectItem writes its RangeIndex, RangeText and PMType, so
    /// it has to be set before any item is selected.
    /// </summary>
    public StepRangeInfo CurrentSelectRange;

    /// <summary>
    /// Written only by SelectItem, as Auto or Manual according to the tag's prefix.
    /// </summary>
    public RangeSelectionMode CurrentRangeSelectionMode;


    public AutoStepSelectRangeWindow() : base(false)
    {
        InitializeComponent();
        // The string argument is compared against each range item's CommandParameter, so the bound
        // tag and that parameter must use the same text.
        SelectItemCommand = new RelayCommand<string>(SelectItem);
        _ViewModel = new AutoStepSelectRangeViewModel();
    }
    /// <summary>
    /// Unchecks every item that does not match the tag and checks each one that does, copying the
    /// match's index and range text (and, outside the auto-item case, its PMType) into
    /// CurrentSelectRange. A tag that matches nothing clears all checks but leaves
    /// CurrentSelectRange as it was.
    /// </summary>
    private void SelectItem(string tagIndex)
    {
        // Auto:        tagIndex= "Auto" + str(index)
        // Manual:      tagIndex= str(index)
        if (tagIndex.Contains("Auto"))
        {
            // For example, "Auto3" becomes "3" and index 3. A remainder that is not an integer
            // makes int.Parse throw before the mode or any check mark changes.
            int index = int.Parse(tagIndex.Replace("Auto", ""));
            this.CurrentRangeSelectionMode = RangeSelectionMode.Auto;
            // For any board type other than the two tested below, Auto mode is recorded but no
            // check mark or CurrentSelectRange field is changed.
            var boardType = ControllerAPI.GetLiveData().BoardType;
            if(boardType == ControllerBoardType.Halo_S3_UAT)
            {
                // On this board the single auto item stands for the choice, so every per-module
                // range is cleared and PMType keeps its previous value.
                this.AutoRangeMenuItem.IsChecked = true;
                CurrentSelectRange.RangeIndex = index;
                CurrentSelectRange.RangeText = this.AutoRangeMenuItem.Range;
                foreach (var moduleMenuItem in MenuItemList)
                {
                    foreach (var rangeMenuItem in moduleMenuItem.RangeList)
                    {
                        rangeMenuItem.IsChecked = false;
                    }
                }
            }
            // On this board the auto ranges sit inside the module lists, so the same
            // match-and-clear pass as manual mode runs, compared against the full "Auto"-prefixed
            // tag.
            if(boardType == ControllerBoardType.Gemini_S3_1U_UAT)
            {
                foreach (var moduleMenuItem in MenuItemList)
                {
                    foreach (var rangeMenuItem in moduleMenuItem.RangeList)
                    {
                        // string.Equals on two strings is ordinal and case-sensitive. If several
                        // items share a tag, all are checked and the last match in iteration order
                        // fills CurrentSelectRange.
                        if (string.Equals(rangeMenuItem.CommandParameter, tagIndex))
                        {
                            rangeMenuItem.IsChecked = true;
                            CurrentSelectRange.RangeIndex = index;
                            CurrentSelectRange.RangeText = rangeMenuItem.Range;
                            CurrentSelectRange.PMType = moduleMenuItem.PMType;
                        }
                        else
                        {
                            rangeMenuItem.IsChecked = false;
                        }
                    }
                }
            }
        }
        else
        {
            // A manual tag must be a plain integer such as "2"; anything else throws here.
            int index = int.Parse(tagIndex);
            this.CurrentRangeSelectionMode = RangeSelectionMode.Manual;
            // Any manual choice clears the auto item, whatever the board type.
            AutoRangeMenuItem.IsChecked = false;
            foreach (var moduleMenuItem in MenuItemList)
            {
                foreach (var rangeMenuItem in moduleMenuItem.RangeList)
                {
                    if (string.Equals(rangeMenuItem.CommandParameter, tagIndex))
                    {
                        rangeMenuItem.IsChecked = true;
                        CurrentSelectRange.RangeIndex = index;
                        CurrentSelectRange.RangeText = rangeMenuItem.Range;
                        CurrentSelectRange.PMType = moduleMenuItem.PMType;
                    }
                    else
                    {
                        rangeMenuItem.IsChecked = false;
                    }
                }
            }
        }
    }
}
