/*
 * Shows remote pressure-relief progress for one process item. The constructor subscribes to
 * ControllerAPI.LiveDataReceived, and each update copies status and progress into this object's
 * own LiveData. StopTest sends either a measure-stop or a vent command, then unsubscribes. GoBack
 * closes the process item under the role given at construction.
 */
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using IXVOTRA.NngClient.Model;
using IXVOTRA.NngClient.API;

namespace IXVOTRA.UI.ViewModels
{
    public class MaintenancePressureReliefRemoteViewModel : WindowViewModelBase
    {
        #region Value
        public string Title { get => _Title; set => SetProperty(ref _Title, value); }
        public LiveData LiveData { get => _LiveData; set => SetProperty(ref _LiveData, value); }
        #endregion

        #region Variable
        private ProcessItem _ProcessItem;
        private NngCalibrationRole _Role;
        private string _Title = string.Empty;
        private LiveData _LiveData = new NngClient.Model.LiveData();
        #endregion


        public MaintenancePressureReliefRemoteViewModel(ProcessItem processItem, NngCalibrationRole role)
        {

            _ProcessItem = processItem;
            _Role = role;
            // Progress starts at zero until the first live update arrives.
            LiveData.ControlExecutinngProgress = 0;
            ControllerAPI.LiveDataReceived += ReceiveLiveData;
        }

        private void ReceiveLiveData(LiveData liveData)
        {
            // Fields are copied into the existing instance instead of replacing it, so LiveData
            // keeps the same object. Every other field of the incoming data is ignored.
            LiveData.ControlStatus = liveData.ControlStatus;
            LiveData.ControlExecutinngProgress = liveData.ControlExecutinngProgress;
        }

        private void StopTest(bool isBack = false)
        {
            // When isBack is false, measurement is stopped; when it is true, a vent command is
            // sent instead.
            if (!isBack)
                ControllerAPI.SetMeasure(false, true);
            else
                ControllerAPI.SetVent();

            // After unsubscribing, later controller updates no longer reach this view model, so
            // the progress reset that follows stays at zero.
            ControllerAPI.LiveDataReceived -= ReceiveLiveData;
            LiveData.ControlExecutinngProgress = 0;
        }

        public override void GoBack()
        {
            SystemAPI.CloseProcessItem(_ProcessItem, _Role);
            base.GoBack();
        }
    }
}
