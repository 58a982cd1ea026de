/*
 * Lists the pressure modules available for calibration and opens a calibration window for the one
 * chosen. The constructor fills the bound list once from ModuleAPI.GetCalibrationPMs, deriving
 * each entry's single-point support, range text and corner styling. SysCalibrationCommand receives
 * the chosen entry and opens SysCalCommandListWindow modally, passing the role along.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.NngComm.BusinessModel.Module;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Obdalio.Core;

namespace IXVOTRA.UI.ViewModels
{
    public class PressureModuleCalibrationViewModel : WindowViewModelBase
    {
        private NngCalibrationRole Role;
        public PressureModuleCalibrationViewModel(NngCalibrationRole role)
        {
            Role = role;
            SysCalibrationCommand = new RelayCommand<SysCalibrationModuleInfo>(SysCalibration); 
            InitSysCalibrationInfo();
        }

        private void SysCalibration(SysCalibrationModuleInfo obj)
        {
            SysCalCommandListWindow win = new SysCalCommandListWindow(Role,obj);
            win.ShowDialog();
        }

        private ObservableCollection<SysCalibrationModuleInfo> _SysCalibrationInfoList = new ObservableCollection<SysCalibrationModuleInfo>();
        public ObservableCollection<SysCalibrationModuleInfo> SysCalibrationInfoInfoList
        {
            get { return _SysCalibrationInfoList; }
            set { SetProperty(ref _SysCalibrationInfoList, value); }
        }

        public ICommand SysCalibrationCommand { get; set; }

        /// <summary>
        /// A null result leaves the list empty. Entries are appended in the order the modules are
        /// returned, and the list is not cleared first.
        /// </summary>
        private void InitSysCalibrationInfo()
        {
            bool IsSupportSinglePointCalibration = false;
            var caliPms = ModuleAPI.GetCalibrationPMs();
            if (caliPms != null)
            {
                foreach (NngCalibrationPM obj in caliPms.Modules)
                {
                    // Single-point calibration is supported when the inner pressure type is None,
                    // when PMType is PM7, or when PMType is PMC. For example, a module with an
                    // inner pressure type on PM7 is supported, while the same inner type on a
                    // board type other than PM7 or PMC is not.
                    if (!(obj.InnerPType != PressureType.None && (obj.PMType != BoardPMType.PM7))||obj.PMType==BoardPMType.PMC)
                    {
                        IsSupportSinglePointCalibration = true;
                    }
                    else
                    {
                        IsSupportSinglePointCalibration = false;
                    }
                    // RangWithoutUnit rounds both limits to two places, so Lrv 0 and Urv 10.456
                    // give (0 ~ 10.46).
                    SysCalibrationInfoInfoList.Add(new SysCalibrationModuleInfo
                    {
                        ID = obj.Id,
                        RangText = obj.InnerRangText,
                        CalModuleType=obj.PMType,
                        ModuleIndex = obj.ModuleIndex,
                        Unit = obj.UnitText,
                        Lrv = obj.Lrv,
                        Urv = obj.Urv,
                        UnitId = obj.UnitID,
                        IsSupportSinglePointCalibration = IsSupportSinglePointCalibration,
                        IsMultiRange=obj.IsMultiRange,
                        RangWithoutUnit=$"({Math.Round(obj.Lrv,2)} ~ {Math.Round(obj.Urv,2)})",
                        PMType=obj.PMType
                    });
                    if (obj.PMType == BoardPMType.PMC)
                    {
                        // The entry just added is the last one, so for a PMC module its range text
                        // gets the Inner& prefix.
                        SysCalibrationModuleInfo temp = SysCalibrationInfoInfoList.LastOrDefault();
                        temp.RangText = temp.RangText.Insert(0, "Inner&");
                    }
                }

                // A single entry gets all four corners rounded and no separator. With several
                // entries, the first is rounded on top and the last on the bottom, without a
                // separator, and middle entries keep their defaults.
                if (SysCalibrationInfoInfoList != null && SysCalibrationInfoInfoList.Count > 0)
                {
                    if (SysCalibrationInfoInfoList.Count == 1)
                    {
                        SysCalibrationInfoInfoList[0].IsShowSplitOffline = false;
                        SysCalibrationInfoInfoList[0].StrCornerRadius = "5,5,5,5";
                    }
                    else
                    {
                        SysCalibrationInfoInfoList[0].StrCornerRadius = "5,5,0,0";
                        SysCalibrationInfoInfoList[SysCalibrationInfoInfoList.Count-1].IsShowSplitOffline = false;
                        SysCalibrationInfoInfoList[SysCalibrationInfoInfoList.Count-1].StrCornerRadius = "0,0,5,5";
                    }

                }
            }
        }
    }
}
