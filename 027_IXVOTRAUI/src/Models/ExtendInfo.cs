/*
 * Turns the readouts of a live-data frame into the home screen's display entries, and offers a
 * culture-independent parser for reading text back as numbers. GetExtendInfoList keeps one UI
 * ExtendInfo per readout type in the bound collection and updates existing entries in place. This
 * way bindings keep their objects. ParseValue is the extension the other models use to read their
 * stored text.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.UI
{
    /// <summary>
    /// A readout beside the main value as the screens show it: the client's ExtendInfo turned into
    /// display text and colour.
    /// </summary>
    public class ExtendInfo : ObservableObject
    {
        /// <summary>
        /// These fields back the properties whose setters call SetProperty and so notify bindings;
        /// Type, Name, SortIndex and the other auto-properties do not notify.
        /// </summary>
        private string _Value, _Unit, _ValueColor, _SwitchOpenValue, _SwitchCloseValue, _FullName;
        private bool _IsChecked, _IsOpen, _IsShowSupplyAlarm;
        private PressureSourceState _SourceState;

        public ExtendInfoType Type { get; set; }
        public string Name { get; set; }
        public string FullName { get => _FullName; set => SetProperty(ref _FullName, value); }
        public int SortIndex { get; set; }
        public ExtendInfoShowType ShowType { get; set; }
        public bool IsShowTip { get; set; }
        public bool IsDefultChecked { get; set; }
        public string Value { get => _Value; set => SetProperty(ref _Value, value); }
        public string Unit { get => _Unit; set => SetProperty(ref _Unit, value); }
        public string ValueColor { get => _ValueColor; set => SetProperty(ref _ValueColor, value); }
        public bool IsChecked { get => _IsChecked; set => SetProperty(ref _IsChecked, value); }
        public bool IsOpen { get => _IsOpen; set => SetProperty(ref _IsOpen, value); }
        public bool IsShowSupplyAlarm { get => _IsShowSupplyAlarm; set => SetProperty(ref _IsShowSupplyAlarm, value); }
        public PressureSourceState SourceState { get => _SourceState; set => SetProperty(ref _SourceState, value); }
        public string SwitchOpenValue { get => _SwitchOpenValue; set => SetProperty(ref _SwitchOpenValue, value); }
        public string SwitchCloseValue { get => _SwitchCloseValue; set => SetProperty(ref _SwitchCloseValue, value); }
        public string ElectricalUsbDeviceID { get; set; }
        public ElectricalCategory CurrentCategory { get; set; }
        public ObservableCollection<ElectricalItem> ElectricalItemList { get; set; } = new ObservableCollection<ElectricalItem>();
    }

    public static class NngClientHelper
    {
        /// <summary>
        /// Brings the home screen's readout list in line with the checked statistics and real-time
        /// entries of a live-data frame: entries are updated in place, added or removed.
        /// </summary>
        public static void GetExtendInfoList(LiveData liveData, ObservableCollection<ExtendInfo> list,
            List<NngClient.Model.ExtendInfo> statisticsInfo, List<NngClient.Model.ExtendInfo> realTimeInfo)
        {
            // Statistics entries come before real-time ones, and the position of each checked
            // entry in this combined list becomes its SortIndex; a null list counts as empty.
            var shown = (statisticsInfo ?? new List<NngClient.Model.ExtendInfo>())
                .Concat(realTimeInfo ?? new List<NngClient.Model.ExtendInfo>())
                .Where(o => o.IsChecked).ToList();
            // ToList takes a snapshot first, because removing from the collection while
            // enumerating it throws; an entry is removed when no checked readout has its Type.
            foreach (var old in list.Where(o => !shown.Any(s => s.Type == o.Type)).ToList())
                list.Remove(old);
            for (int i = 0; i < shown.Count; i++)
            {
                var nng = shown[i];
                // Matching is by Type only. With list [A, B] and checked readouts [B, C], A is
                // removed, B gets SortIndex 0 and C is appended with SortIndex 1. Order is carried
                // by SortIndex, not by position in the collection.
                var info = list.FirstOrDefault(o => o.Type == nng.Type);
                if (info == null)
                {
                    // New entries take the enum member name as both Name and FullName.
                    info = new ExtendInfo { Type = nng.Type, Name = nng.Type.ToString(), FullName = nng.Type.ToString(), IsChecked = true };
                    list.Add(info);
                }
                info.SortIndex = i;
                info.Value = nng.ValueText;
                info.Unit = nng.UnitText;
                // An alarm readout gets "#FF0000"; otherwise ValueColor is set to null.
                info.ValueColor = nng.IsAlarm ? "#FF0000" : null;
                info.IsOpen = nng.IsOn;
                info.SourceState = nng.PressureSourceState;
                info.SwitchOpenValue = nng.SwitchOpenValueText;
                info.SwitchCloseValue = nng.SwitchCloseValueText;
            }
        }

        /// <summary>A reading shown as text, as a number; NaN while it reads "---" or similar.</summary>
        public static double ParseValue(this string text)
        {
            // Invariant culture with NumberStyles.Float: "1.5" and "-2e3" parse, "1,5" and "1,000"
            // do not, and null or any failing text gives NaN instead of throwing.
            return double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double value) ? value : double.NaN;
        }
    }
}
