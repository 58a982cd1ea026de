/*
 * Holds how warning windows close (a strategy plus a delay in seconds) and a display string built
 * from them. The setters do not keep WarningSettingText in step; it changes only when
 * GetWarningSettingText runs, so that method has to be called after the strategy or delay changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Configuration;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.UI.ViewModels
{
    public class WarningWindowSetting : ObservableObject
    {
        public WarningWindowStrategy WarningWindowStrategy
        {
            get
            {
                return _WarningWindowStrategy;
            }
            set
            {
                SetProperty(ref _WarningWindowStrategy, value);
            }
        }

        public int DelayCloseWarningSecond
        {
            get
            {
                return _DelayCloseWarningSecond;
            }
            set
            {
                SetProperty(ref _DelayCloseWarningSecond, value);
            }
        }

        /// <summary>
        /// Stores its result in WarningSettingText instead of returning it. ManualShutdown and
        /// NoPopUps use localized text, and AfterDelay shows the seconds, so a delay of 10 gives
        /// "10 s". Any other strategy clears the text.
        /// </summary>
        public void GetWarningSettingText()
        {
            var ret = LanguageHelper.LanguageResource;
            string settingText = string.Empty;

            switch (WarningWindowStrategy)
            {
                case WarningWindowStrategy.ManualShutdown:
                    settingText = ret["LAN_ManualShutdown"];
                    break;
                case WarningWindowStrategy.AfterDelay:
                    settingText = DelayCloseWarningSecond.ToString() + " s";
                    break;
                case WarningWindowStrategy.NoPopUps:
                    settingText = ret["LAN_NoPopUps"];
                    break;
                default:
                    break;
            }

            WarningSettingText = settingText;
        }

        public string WarningSettingText
        {
            get
            {
                return _WarningSettingText;
            }
            set
            {
                SetProperty(ref _WarningSettingText, value);
            }
        }

        /// <summary>
        /// Defaults are manual shutdown, a 0 s delay, and empty text until GetWarningSettingText
        /// runs.
        /// </summary>
        private WarningWindowStrategy _WarningWindowStrategy = WarningWindowStrategy.ManualShutdown;
        private int _DelayCloseWarningSecond = 0;
        private string _WarningSettingText = string.Empty;
    }
}
