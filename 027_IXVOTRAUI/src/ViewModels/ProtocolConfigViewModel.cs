/*
 * Lists the settings of one remote-control protocol configuration and lets the user edit them. On
 * construction the configuration object for the given name is fetched, and its public properties
 * are read by reflection into KeyValueConfig rows, with ProtocolType skipped. Editing a row opens
 * a pick list for Terminator or a text keyboard for anything else. The result goes into the row
 * and, by reflection, into the property of the same name on the held object. Nothing is sent until
 * the window closes, when OnClosed pushes the whole object back.
 */
using IXVOTRA.ConfigCenter.Config.Communication.Remote;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;

namespace IXVOTRA.UI.ViewModels
{
    public class ProtocolConfigViewModel : Framework.WindowViewModelMainBase
    {
        /// <summary>
        /// The configuration fetched at construction; every edit is written into it, and it is sent
        /// back once in OnClosed.
        /// </summary>
        private RemoteConfigBase remoteConfig;
        #region Ctor
        public ProtocolConfigViewModel(string Name) : base()
        {
            EditConfigCommand = new RelayCommand<string>(EditConfig);
            InitializeProtocolInfos(Name);
        }

        #endregion

        #region Property

        public ObservableCollection <KeyValueConfig>  ProtocolInfos
        {
            get { return _ProtocolInfos; }
            set { SetProperty(ref _ProtocolInfos, value, nameof(ProtocolInfos)); }
        }


        #endregion

        #region Command

        public IRelayCommand EditConfigCommand { get; private set; }

        #endregion

        #region PrivateMember

        private ObservableCollection <KeyValueConfig> _ProtocolInfos = new ObservableCollection<KeyValueConfig>();

        #endregion

        #region PrivateMethod

        private void EditConfig(string key)
        {
            // Rows are matched on Key with a case-sensitive comparison; Key holds the property
            // name set at load.
            KeyValueConfig config = ProtocolInfos.FirstOrDefault(o => o.Key.Equals(key));
            if (config != null)
            {
                string showName = config.ShowName;
                var languageResource = Configuration.LanguageHelper.LanguageResource;
                // Terminator is matched case-insensitively and offers only CR, LF and CR/LF
                // instead of free text.
                if (key.ToLower().Equals("terminator"))
                {
                    var data = new List<string>() { "CR", "LF", "CR/LF"};
                    IXVOTRA.UI.Views.SelectItemWindow dialog = new Views.SelectItemWindow(showName, data, config.Value);
                    if (dialog.ShowDialog().Value)
                    {
                        var dialogDataContext = dialog.DataContext as ViewModels.SelectItemViewModel;
                        config.Value = dialogDataContext.SelectItem;
                    }
                }
                else
                {
                    // Any other key is edited as free text, seeded with its current value;
                    // cancelling leaves the row unchanged.
                    Framework.AlphabetKeyBoard dialog = new Framework.AlphabetKeyBoard(showName, config.Value, 3, false, true, true, false);
                    if (dialog.ShowDialog() == true)
                    {
                        config.Value = dialog.Result;
                    }
                }

                // The property lookup uses the exact key, so a row whose key matches no property
                // updates only its displayed value.
                var myType = remoteConfig.GetType();
                PropertyInfo[] properties = myType.GetProperties();
                var item = properties.FirstOrDefault(o => o.Name.Equals(key));
                if (item !=null)
                {
                    item.SetValue(remoteConfig, config.Value);
                }
            }
        }

        private void InitializeProtocolInfos(string Name)
        {
            // Names that begin with "cpc" in any case are reduced to "CPC"; for example "Cpc2" is
            // requested as "CPC".
            if (Name.StartsWith("cpc", StringComparison.CurrentCultureIgnoreCase))
            {
                Name = "CPC";
            }
            this.remoteConfig = IXVOTRA.NngClient.API.CommunicationAPI.GetRemoteProtocolConfig(Name);
            var myType = this.remoteConfig.GetType();
            PropertyInfo[] properties = myType.GetProperties();

            ProtocolInfos = new ObservableCollection<KeyValueConfig>();


            var languageResource = Configuration.LanguageHelper.LanguageResource;

            foreach (var property in properties)
            {
                // ProtocolType gets no row and so cannot be edited on this screen.
                if (property.Name != "ProtocolType")
                {
                    KeyValueConfig kvconfg = new KeyValueConfig();
                    try
                    {
                        // Only Prefix and Terminator get a translated label, looked up under
                        // "LAN_" plus the property name, for example "LAN_Prefix".
                        if (property.Name.ToLower().Equals("prefix") || property.Name.ToLower().Equals("terminator"))
                        {
                            string key = "LAN_" + property.Name;
                            kvconfg.Key = property.Name;
                            kvconfg.ShowName = languageResource[key];
                            kvconfg.Value = property.GetValue(this.remoteConfig).ToString();
                        }
                    }
                    catch (Exception)
                    {
                        // If the translated lookup throws, the row falls back to the raw property
                        // name as its label.
                        kvconfg.Key = property.Name;
                        kvconfg.ShowName = property.Name;
                        kvconfg.Value = property.GetValue(this.remoteConfig).ToString();
                    }
                    ProtocolInfos.Add(kvconfg);
                }
            }
        }

        #endregion

        public override void OnClosed(EventArgs e)
        {
            // The configuration, including every edit made in this window, is sent back here
            // before the base close handling runs.
            IXVOTRA.NngClient.API.CommunicationAPI.SetRemoteProtocolConfig(remoteConfig);
            base.OnClosed(e);
        }
    }

    /// <summary>
    /// A bindable row: Key is the property name used when writing back, ShowName is the label, and
    /// Value is the text form of the property.
    /// </summary>
    public class KeyValueConfig:ObservableObject
    {
        private string _Key = string.Empty;

        public string Key
        {
            get { return _Key; }
            set { SetProperty(ref _Key, value, nameof(Key)); }
        }

        private string _ShowName = string.Empty;

        public string ShowName
        {
            get { return _ShowName; }
            set { SetProperty(ref _ShowName, value, nameof(ShowName)); }
        }

        private string _Value = string.Empty;

        public string Value
        {
            get { return _Value; }
            set { SetProperty(ref _Value, value, nameof(Value)); }
        }
    }
}
