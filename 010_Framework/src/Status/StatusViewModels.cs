/*
 * View models for the status windows: a title, one message or a list of messages, and whether the
 * window may be closed by hand. The subclasses fill these from the controller: the front-door
 * stage, a vent countdown taken from live data, or diagnosis warnings turned into texts through
 * the ErrorMessage_{code} language keys. The countdown subscribes to a static live-data event and
 * unsubscribes when its window closes. The warning view model can close its own window through
 * RaiseCloseRequest when a timer fires.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using Configuration;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm.BusinessModel.SysData;

namespace Framework
{
    public class StatusViewModel : WindowViewModelMainBase
    {
        private string _Title;
        private string _Message;
        private bool _IsClosable;

        public StatusViewModel(string message = null)
        {
            _Message = message;
        }

        public string Title { get => _Title; set => SetProperty(ref _Title, value); }
        public string Message { get => _Message; set => SetProperty(ref _Message, value); }
        public bool IsClosable { get => _IsClosable; set => SetProperty(ref _IsClosable, value); }
        public ObservableCollection<string> Messages { get; } = new ObservableCollection<string>();
    }

    public class OpenFrontDoorDetectionViewModel : StatusViewModel
    {
        public void SetFrontDoorState(FrontDoorExecuteStage stage)
        {
            // The language key is built from the stage's numeric value, so each stage needs its
            // own LAN_FrontDoor_{n} entry.
            Message = LanguageHelper.LanguageResource["LAN_FrontDoor_" + (int)stage];
        }
    }

    public class VentCountdownViewModel : StatusViewModel
    {
        public VentCountdownViewModel()
        {
            // This is a static event, so the subscription keeps this view model alive until
            // OnClosed removes it; a window that never closes keeps receiving frames.
            IXVOTRA.NngClient.API.ControllerAPI.LiveDataReceived += ReceiveLiveData;
        }

        private void ReceiveLiveData(IXVOTRA.NngClient.Model.LiveData liveData)
        {
            // Each live-data frame replaces the whole message, so the seconds shown are whatever
            // the last frame reported.
            Message = $"{LanguageHelper.LanguageResource["LAN_VentCountdown"]} {liveData.FrontDoorOpenWaitingSeconds} s";
        }

        public override void OnClosed(EventArgs e)
        {
            IXVOTRA.NngClient.API.ControllerAPI.LiveDataReceived -= ReceiveLiveData;
        }
    }

    /// <summary>
    /// The controller's diagnosis warnings, one text each. With the DelayClose strategy the dialog closes
    /// itself the given seconds after it first showed them.
    /// </summary>
    public class SystemWarningDialogViewModel : StatusViewModel
    {
        private DispatcherTimer _CloseTimer;

        public SystemWarningDialogViewModel()
        {
            IsClosable = true;
        }

        public void LoadSystemWarningInfos(List<NngDiagnosis> diagnoses, bool isImportant, WarningWindowStrategy strategy, int delayCloseSeconds)
        {
            UpdateSystemWarningInfos(diagnoses, isImportant, strategy, delayCloseSeconds);
        }

        public void UpdateSystemWarningInfos(List<NngDiagnosis> diagnoses, bool isImportant, WarningWindowStrategy strategy, int delayCloseSeconds)
        {
            Title = LanguageHelper.LanguageResource[isImportant ? "LAN_ImportantWarning" : "LAN_Warning"];
            // Each diagnosis becomes one text; its parameters are formatted into the language text
            // for its code.
            var texts = diagnoses.Select(d => NngMutualInfoHelper.GetSystemErrorMessage(d.ExceptionCode, d.ExceptionParams.ToArray())).ToList();
            // The list is rebuilt only when the texts differ in content or order, so repeated
            // identical reports do not clear and refill the bound list.
            if (!texts.SequenceEqual(Messages))
            {
                Messages.Clear();
                foreach (var text in texts) Messages.Add(text);
            }
            // The timer is created once per view model, so later updates neither restart nor
            // extend the countdown.
            if (strategy == WarningWindowStrategy.DelayClose && _CloseTimer == null)
            {
                // A negative delay is clamped to zero, which makes the timer fire on its first
                // dispatcher tick.
                _CloseTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(Math.Max(delayCloseSeconds, 0)) };
                // The timer is stopped before the close request so it fires only once; the null
                // result makes WindowBase call Close instead of setting a dialog result.
                _CloseTimer.Tick += (s, e) => { _CloseTimer.Stop(); RaiseCloseRequest(null); };
                _CloseTimer.Start();
            }
        }
    }

    public class SystemImportentWarningDialogViewModel : SystemWarningDialogViewModel
    {
    }
}
