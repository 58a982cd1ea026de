/*
 * Holds one editable authorization row for data binding. Each setter goes through SetProperty,
 * which stores the value and raises a change notification only when it differs, so bound views
 * refresh. Day counts, the authorized flag and both expiration dates are kept as display strings,
 * and the colour is a ready-made Brush.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Windows.Media;

namespace IXVOTRA.UI
{
    public class AuthorizationEditInfo: ObservableObject
    {
        private string _ExpirationLeftDays;
        private string _IsAuthorized;
        private Brush _AuthorizedColor;
        private string _ExpirationDate;
        private string _Old_ExpirationDate;
        private int _ID;

        public string ExpirationLeftDays { get => _ExpirationLeftDays;
            set => SetProperty(ref _ExpirationLeftDays, value); }

        public string IsAuthorized { get => _IsAuthorized;
            set => SetProperty(ref _IsAuthorized, value); }

        public Brush AuthorizedColor { get => _AuthorizedColor;
            set => SetProperty(ref _AuthorizedColor, value); }

        public string ExpirationDate { get => _ExpirationDate;
            set => SetProperty(ref _ExpirationDate, value); }

       public string Old_ExpirationDate { get => _Old_ExpirationDate;
            set => SetProperty(ref _Old_ExpirationDate, value); }

        public int ID { get => _ID;
            set => SetProperty(ref _ID, value); }
    }
}
