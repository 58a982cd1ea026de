/*
 * Holds a board PM filter's enable flag and sampling time in seconds. The edit view model always
 * sends both values together and limits keyboard entry to the range SecondsLower to SecondsUpper.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.UI.ViewModels
{
    public class BoardPMFilter : ObservableObject
    {
        public bool Enable
        {
            get
            {
                return _Enable;
            }
            set
            {
                SetProperty(ref _Enable, value);
            }
        }

        private bool _Enable = true;

        public int Seconds
        {
            get
            {
                return _Seconds;
            }
            set
            {
                SetProperty(ref _Seconds, value);
            }
        }

        private int _Seconds = 2;

        /// <summary>
        /// SecondsLower and SecondsUpper are plain properties without change notification. Their
        /// defaults allow 1 to 20 s.
        /// </summary>
        public int SecondsLower { get; set; } = 1;

        public int SecondsUpper { get; set; } = 20;
    }
}
