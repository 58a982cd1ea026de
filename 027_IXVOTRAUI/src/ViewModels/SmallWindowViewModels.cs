using System.Collections.ObjectModel;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.UI.MasterStyle;
using Obdalio.Core;

namespace IXVOTRA.UI.ViewModels
{
    /// <summary>Auto-step settings screen; IsCanSetting is false while a run is in progress.</summary>
    public class AutoStepSettingViewModel : WindowViewModelBase
    {
        private bool _IsCanSetting = true;
        public bool IsCanSetting { get => _IsCanSetting; set => SetProperty(ref _IsCanSetting, value); }
    }

    /// <summary>
    /// Product authorization prompt: the authorization periods of the info read at start. Inside the warning days the
    /// prompt is acknowledged; once a password is needed, the entered code must equal the service's code for the
    /// product's ID (the service makes none, so every code is refused and the window stays).
    /// </summary>
    public class ProductAuthorizationViewModel : WindowViewModelBase
    {
        public ObservableCollection<AuthorizationEditInfo> AuthorizationInfos { get; } = new ObservableCollection<AuthorizationEditInfo>();
        public bool IsNeedPassword { get; } = SystemAPI.IsNeedAuthorizationPassword();
        public string AuthorizationCode { get; set; }
        public IRelayCommand AcknowledgeCommand { get; }
        public IRelayCommand AuthorizeCommand { get; }

        public ProductAuthorizationViewModel(NngAuthorizationInfo info)
        {
            AcknowledgeCommand = new RelayCommand(() => { if (SystemAPI.AuthorizeRemindDate()) RaiseCloseRequest(true); }, () => !IsNeedPassword);
            AuthorizeCommand = new RelayCommand(Authorize);
            if (info == null) return;
            for (int i = 0; i < info.AuthorizedDates.Count; i++)
            {
                var date = info.AuthorizedDates[i];
                AuthorizationInfos.Add(new AuthorizationEditInfo
                {
                    ID = i,
                    ExpirationDate = date.ToString("yyyy/MM/dd"),
                    Old_ExpirationDate = i < info.Old_AuthorizedDates.Count ? info.Old_AuthorizedDates[i].ToString("yyyy/MM/dd") : "",
                    ExpirationLeftDays = Math.Max(0, (date.Date - DateTime.Now.Date).Days).ToString(),
                    IsAuthorized = (i < info.AuthorizedList.Count && info.AuthorizedList[i]).ToString(),
                });
            }
        }

        private void Authorize()
        {
            var host = SystemAPI.GetProductInfo()?.Host;
            var code = SystemAPI.GetAuthorizationCode(SystemAPI.GetAuthorizationIDCode(IsNeedPassword, host?.SN, host?.Model));
            if (!string.IsNullOrEmpty(code) && code == AuthorizationCode)
                RaiseCloseRequest(true);
        }
    }

    /// <summary>Waits for the process diagnosis the controller runs and closes when it starts or stops.</summary>
    public class DiagnoseStartViewModel : WindowViewModelBase
    {
        public string DiagnoseType { get; }

        public DiagnoseStartViewModel(string diagnoseType)
        {
            DiagnoseType = diagnoseType;
            SystemAPI.ProcessDiagnosticUIStartOrStopEvent += SystemAPI_ProcessDiagnosticUIStartOrStopEvent;
        }

        public void SystemAPI_ProcessDiagnosticUIStartOrStopEvent()
        {
            SystemAPI.ProcessDiagnosticUIStartOrStopEvent -= SystemAPI_ProcessDiagnosticUIStartOrStopEvent;
            RaiseCloseRequest(true);
        }
    }

    /// <summary>The diagnosis history (user or factory list).</summary>
    public class HistoricalNotificationsViewModel : WindowViewModelBase
    {
        private string _Title;
        public string Title { get => _Title; set => SetProperty(ref _Title, value); }
        public NngCalibrationRole _Role;
        public bool _IsSystemOperationLog;
        public ObservableCollection<NngComm.BusinessModel.SysData.NngDiagnosis> DiagnosisList { get; } = new ObservableCollection<NngComm.BusinessModel.SysData.NngDiagnosis>();

        public void GetDiagnosisInfoList()
        {
            var collections = _Role == NngCalibrationRole.Auto ? SystemAPI.GetFactorysDiagnosis() : SystemAPI.GetUsersDiagnosis();
            DiagnosisList.Clear();
            foreach (var d in collections?.DiagnosisList ?? new List<NngComm.BusinessModel.SysData.NngDiagnosis>())
                DiagnosisList.Add(d);
        }
    }

    /// <summary>Stability setting dialog; its ControlSetupInfo is the controller's current setup.</summary>
    public class StabilityJudgmentViewModel : WindowViewModelBase
    {
        public ControlSetupInfo ControlSetupInfo { get; } = CommonData.GetControlSetupInfo();
    }

    /// <summary>Set-point limit dialog; its ControlSetupInfo is the controller's current setup.</summary>
    public class SetpointLimitViewModel : WindowViewModelBase
    {
        public ControlSetupInfo ControlSetupInfo { get; } = CommonData.GetControlSetupInfo();
    }

    /// <summary>Editor of the custom step points; _DataInfos holds them as text.</summary>
    public class SetPointsViewModel : WindowViewModelBase
    {
        public ObservableCollection<string> _DataInfos { get; }
        public double Lrv { get; }
        public double Urv { get; }
        public string UnitText { get; }

        public SetPointsViewModel(List<string> points, double lrv, double urv, string unitText)
        {
            _DataInfos = new ObservableCollection<string>(points ?? new List<string>());
            Lrv = lrv;
            Urv = urv;
            UnitText = unitText;
        }
    }

    /// <summary>A pick-one list; Result is the item chosen.</summary>
    public class SelectItemDialogViewModel<T> : WindowViewModelBase
    {
        public List<T> Items { get; }
        public T Result { get; set; }
        public string Title { get; }
        public Func<T, string> ToText { get; }
        public IRelayCommand<T> SelectCommand { get; }

        public SelectItemDialogViewModel(List<T> items, T current, string title, Func<T, string> toText)
        {
            Items = items;
            Result = current;
            Title = title;
            ToText = toText ?? (t => t?.ToString());
            SelectCommand = new RelayCommand<T>(t => { Result = t; RaiseCloseRequest(true); });
        }
    }

    /// <summary>The measuring range picked for a pressure switch test.</summary>
    public class SelectRangeViewModel : WindowViewModelBase
    {
        public class MeasureRange
        {
            public string Lrv { get; set; }
            public string Urv { get; set; }
            public int UnitId { get; set; }
            public PressureType PType { get; set; }

            public MeasureRange(string lrv, string urv, int unitId, PressureType pType)
            {
                Lrv = lrv; Urv = urv; UnitId = unitId; PType = pType;
            }
        }

        public MeasureRange Range { get; }
        public bool IsEditable { get; }

        public SelectRangeViewModel(MeasureRange range, bool isEditable)
        {
            Range = range;
            IsEditable = isEditable;
        }
    }

    /// <summary>Name, operator and conditions saved with a pressure switch test.</summary>
    public class PressureSwitchSaveInfoViewModel : WindowViewModelBase
    {
        public PressureSwitchTestInfo TestInfo { get; }

        public PressureSwitchSaveInfoViewModel(PressureSwitchTestInfo testInfo)
        {
            TestInfo = testInfo;
            TestInfo.SaveInfo ??= new PressureSwitchSaveInfo();
        }

        public override void Save()
        {
            TestInfo.SaveInfo.ExecuteDateTime = DateTime.Now;
            RaiseCloseRequest(true);
        }
    }

    /// <summary>Host of the pressure switch test screens; the test types live beside it.</summary>
    public class WorkStepViewModel : WindowViewModelBase
    {
    }

    /// <summary>Liquid circuit exhaust: vents the liquid circuit through the controller.</summary>
    public class LiquidCircuitExhaustViewModel : WindowViewModelBase
    {
    }

    /// <summary>The controller's running state shown live.</summary>
    public class ControlRealTimeStatusViewModel : WindowViewModelBase
    {
        private LiveData _LiveData = ControllerAPI.GetLiveData();
        public LiveData LiveData { get => _LiveData; set => SetProperty(ref _LiveData, value); }

        public ControlRealTimeStatusViewModel()
        {
            ControllerAPI.LiveDataReceived += OnLiveData;
        }

        private void OnLiveData(LiveData liveData) => LiveData = liveData;

        public override void OnClosed(EventArgs e)
        {
            ControllerAPI.LiveDataReceived -= OnLiveData;
        }
    }

    /// <summary>Configuration management (backup, restore) for a password role.</summary>
    public class ConfigurationManagementViewModel : WindowViewModelBase
    {
        public PasswordRole Role { get; }

        public ConfigurationManagementViewModel(PasswordRole role)
        {
            Role = role;
        }
    }

    /// <summary>A configuration backup's files.</summary>
    public class ConfigBrowseViewModel : WindowViewModelBase
    {
        public ObservableCollection<ConfigFileInfo> ItemList { get; } = new ObservableCollection<ConfigFileInfo>();
    }

    /// <summary>One configuration file's text.</summary>
    public class ConfigDetailViewModel : WindowViewModelBase
    {
        public string Content { get; set; }
    }

    /// <summary>The upgrade packages on the USB disk.</summary>
    public class SelectUpgradeFileViewModel : WindowViewModelBase
    {
        public ObservableCollection<SelectUpgradeFileListItem> FileList { get; } = new ObservableCollection<SelectUpgradeFileListItem>();
    }

    /// <summary>Unpacks the chosen upgrade package.</summary>
    public class DecompressionViewModel : WindowViewModelBase
    {
        public SelectUpgradeFileListItem SelectFile { get; }

        public DecompressionViewModel(SelectUpgradeFileListItem selectFile)
        {
            SelectFile = selectFile;
        }
    }

    /// <summary>Firmware upgrade screen.</summary>
    public class FirmWareUpgradeViewModel : WindowViewModelBase
    {
    }
}
