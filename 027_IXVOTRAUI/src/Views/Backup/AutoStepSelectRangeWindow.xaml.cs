/*
 * Range picker in the Backup namespace that handles only numeric tags and keeps the selection mode
 * separate. The mode is set by EditRangeSelectionModeCommand and stored in a dependency property,
 * so bindings can follow it. SelectItem only updates the check marks and CurrentSelectRange.
 */
using CommunityToolkit.Mvvm.Input;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.UI.ViewModels.Backup;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace IXVOTRA.UI.Views.Backup;

public partial class AutoStepSelectRangeWindow : SettingWindow
{    public static readonly DependencyProperty MenuItemListProperty = DependencyProperty.Register("MenuItemList", typeof(ObservableCollection<ModuleMenuItem>), typeof(AutoStepSelectRangeWindow), new PropertyMetadata(new ObservableCollection<ModuleMenuItem>()));
    public ObservableCollection<ModuleMenuItem> MenuItemList
    {
        get { return (ObservableCollection<ModuleMenuItem>)GetValue(MenuItemListProperty); }
        set { SetValue(MenuItemListProperty, value); }
    }
    /// <summary>
    /// No default is given in the metadata, so the mode starts at the enum's zero value.
    /// </summary>
    public static readonly DependencyProperty CurrentRangeSelectionModeProperty = DependencyProperty.Register("CurrentRangeSelectionMode", typeof(RangeSelectionMode), typeof(AutoStepSelectRangeWindow));
    public RangeSelectionMode CurrentRangeSelectionMode
    {
        get { return (RangeSelectionMode)GetValue(CurrentRangeSelectionModeProperty); }
        set { SetValue(CurrentRangeSelectionModeProperty, value); }
    }
    public ICommand SelectItemCommand { get; private set; }
    public ICommand EditRangeSelectionModeCommand { get; private set; }
    /// <summary>
    /// The name is qualified so it resolves to the type in IXVOTRA.UI.ViewModels rather than anything
    /// brought in by the Backup using.
    /// </summary>
    public ViewModels.StepRangeInfo CurrentSelectRange;

    public AutoStepSelectRangeWindow() : base(false)
    {
        InitializeComponent();
        SelectItemCommand = new RelayCommand<string>(SelectItem);
        EditRangeSelectionModeCommand = new RelayCommand<string>(EditRangeSelectionMode);
        _ViewModel = new AutoStepSelectRangeViewModel();
    }
    /// <summary>
    /// Checks the range whose CommandParameter equals the tag and unchecks the rest, copying index,
    /// text and PMType. The mode is not touched here, and a non-numeric tag makes int.Parse throw
    /// first.
    /// </summary>
    private void SelectItem(string tagIndex)
    {
        int index = int.Parse(tagIndex);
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
    private void EditRangeSelectionMode(string strMode)
    {
        // Enum.Parse accepts a member name or a numeric string and is case-sensitive. An unknown
        // name throws and leaves the current mode unchanged.
        RangeSelectionMode m = (RangeSelectionMode)Enum.Parse(typeof(RangeSelectionMode), strMode);
        CurrentRangeSelectionMode = m;
    }
}
