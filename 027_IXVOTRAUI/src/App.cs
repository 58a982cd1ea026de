using System.Windows;
using Configuration;
using MaterialDesignThemesBase;

namespace IXVOTRA.UI
{
    /// <summary>The WPF application object; Program.Main creates it and shows the windows.</summary>
    public class App : Application
    {
    }

    /// <summary>Creates the application object and applies the user settings it starts with.</summary>
    public class AppInitializer
    {
        public App App { get; private set; }

        public void Initialize()
        {
            App = new App();
        }

        public void SettingsInitialize()
        {
            SoundHelper.IsEnableKeyTone = UserConfig.Instance.IsEnableButtonTone;
            SoundHelper.IsEnablePromptTone = UserConfig.Instance.IsEnablePromptTone;
        }
    }
}
