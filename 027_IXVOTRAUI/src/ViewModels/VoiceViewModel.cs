/*
 * Backs the sound settings page. The constructor loads the volume and four tone switches from the
 * device once; after that they change only through PersonalizationAPI. Each command asks the
 * device to apply the new value first and updates the bound property only if that call succeeds.
 * The touch and prompt tone setters also write their value to UserConfig and SoundHelper.
 */
using CommunityToolkit.Mvvm.Input;
using Configuration;
using MaterialDesignThemesBase;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.UI.MasterStyle;
using Obdalio.Log;

namespace IXVOTRA.UI.ViewModels
{
    public class VoiceViewModel : WindowViewModelBase
    {
        private int _VolumeValue;
        public int VolumeValue
        {
            get { return _VolumeValue; }
            set 
            {
                // Unchanged values are skipped. Otherwise the device is set first and the field
                // changes only if the device accepts, so a rejected value leaves the old one in
                // place.
                if (_VolumeValue!=value)
                {
                    if (SetNngVolume(value)) SetProperty(ref _VolumeValue, value);
                }
                
            }
        }

        private bool _TouchToneEnable;
        public bool TouchToneEnable
        {
            get { return _TouchToneEnable; }
            set 
            { 
                // Persistence runs only when the value actually changes, including the assignment
                // in the constructor, so loading from the device can also update UserConfig.
                if(SetProperty(ref _TouchToneEnable, value))
                {
                    UserConfig.Instance.IsEnableButtonTone = value;
                    SoundHelper.IsEnableKeyTone = value;
                    UserConfig.Instance.Save();
                }
            }
        }

        private bool _PromptToneEnable;
        public bool PromptToneEnable
        {
            get { return _PromptToneEnable; }
            set 
            {
                if (SetProperty(ref _PromptToneEnable, value))
                {
                    UserConfig.Instance.IsEnablePromptTone = value;
                    SoundHelper.IsEnablePromptTone = value;
                    UserConfig.Instance.Save();
                }
            }
            
        }

        private bool _OverrangeToneEnable;
        public bool OverrangeToneEnable
        {
            get { return _OverrangeToneEnable; }
            set { SetProperty(ref _OverrangeToneEnable, value); }
        }

        private bool _SwitchToneEnable;

        public bool SwitchToneEnable
        {
            get { return _SwitchToneEnable; }
            set { SetProperty(ref _SwitchToneEnable, value); }
        }


        public IRelayCommand TouchToneCommand { get; private set; }

        public IRelayCommand PromptToneCommand { get; private set; }

        public IRelayCommand OverrangeToneCommand { get; private set; }

        public IRelayCommand IncreaseVolumeCommand { get; private set; }

        public IRelayCommand ReduceVolumeCommand { get; private set; }

        public IRelayCommand SwitchToneCommand { get; private set; }

        public VoiceViewModel():base()
        {
            TouchToneCommand = new RelayCommand(SetTouchTone);
            PromptToneCommand = new RelayCommand(SetPromptTone);
            OverrangeToneCommand = new RelayCommand(SetOverrangeTone);
            IncreaseVolumeCommand = new RelayCommand(IncreaseVolume);
            ReduceVolumeCommand = new RelayCommand(ReduceVolume);
            SwitchToneCommand = new RelayCommand(SwitchTone);

            // A null result leaves the volume at 0 and every tone off, and logs a warning.
            var result = PersonalizationAPI.GetVolumeInfo();
            if (result == null)
            {
                LogHelper.Warn("PersonalizationAPI.GetVolumeInfo Error");
            }
            else
            {
                // Goes through the setter, so the loaded volume is sent back to the device unless
                // it is 0.
                VolumeValue = result.Volume;
                TouchToneEnable = result.TouchToneEnable;
                PromptToneEnable = result.PromptToneEnable;
                OverrangeToneEnable = result.OverrangeToneEnable;
                SwitchToneEnable = result.PressureSwitchToneEnable;

            }
        }

        public void SetTouchTone()
        {
            // The device receives the flipped value first; the property flips only if that
            // succeeds.
            if (PersonalizationAPI.SetTouchToneEnable(!TouchToneEnable))
            {
                TouchToneEnable = !TouchToneEnable;
            }
        }

        public void SetPromptTone()
        {
            if (PersonalizationAPI.SetPromptToneEnable(!PromptToneEnable))
            {
                PromptToneEnable = !PromptToneEnable;
            }
        }

        public void SetOverrangeTone()
        {
            if (PersonalizationAPI.SetOverrangeToneEnable(!OverrangeToneEnable))
            {
                OverrangeToneEnable = !OverrangeToneEnable;
            }
        }

        public void IncreaseVolume()
        {
            // Steps of 5, clamped to 0..100: 98 becomes 100, and at 100 the same value is sent
            // again while the property stays put.
            int vol = VolumeValue + 5;
            if (vol>100)
            {
                vol = 100;
            }

            if (SetNngVolume(vol))
            {
               // The setter calls SetNngVolume again when the value changes, so each step sends
               // the volume to the device twice.
               VolumeValue = vol;
            }
        }

        public void ReduceVolume()
        {
            // A volume of 3 becomes 0 instead of -2.
            int vol = VolumeValue - 5;
            if (vol < 0)
            {
                vol =0;
            }

            if (SetNngVolume(vol))
            {
                VolumeValue = vol;
            }
        }

        /// <summary>
        /// Returns whether the device accepted the value; every volume change passes through here.
        /// </summary>
        public bool SetNngVolume(int volumeValue)
        {
            return PersonalizationAPI.SetVolumeValue(volumeValue);
        }

        public override void GoBack()
        {
            RaiseCloseRequest(true);
        }

        private void SwitchTone()
        {
            if (PersonalizationAPI.SetPressureSwitchToneEnable(!SwitchToneEnable))
            {
                SwitchToneEnable = !SwitchToneEnable;
            }
        }
    }
}
