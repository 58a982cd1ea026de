/*
 * Wraps the PressureMedium enum in an observable item whose ToString gives the localized medium
 * name, so a list of these shows translated text. The class shares the enum's name, so the enum is
 * always written with its full namespace.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Configuration;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.UI.MasterStyle;
using System;

namespace IXVOTRA.UI.ViewModels
{
    public class PressureMedium : ObservableObject
    {
        private IXVOTRA.Common.Enum.PressureMedium _Medium;

        public IXVOTRA.Common.Enum.PressureMedium Medium
        {
            get
            {
                return _Medium;
            }
            set
            {
                SetProperty(ref _Medium, value);
            }
        }

        /// <summary>
        /// Looks up LAN_Gas, LAN_Water or LAN_Oil in the current language resource on each call.
        /// Any other enum value yields an empty string.
        /// </summary>
        public override string ToString()
        {
            string result = String.Empty;

            var ret = LanguageHelper.LanguageResource;

            switch (Medium)
            {
                case IXVOTRA.Common.Enum.PressureMedium.Gas:
                    result = ret["LAN_Gas"];
                    break;
                case IXVOTRA.Common.Enum.PressureMedium.Water:
                    result = ret["LAN_Water"];
                    break;
                case IXVOTRA.Common.Enum.PressureMedium.Oil:
                    result = ret["LAN_Oil"];
                    break;
                default:
                    break;
            }

            return result;
        }
    }
}
