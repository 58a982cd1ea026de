/*
 * Describes one selectable logo entry: a name, its bitmap and a checked flag. Each property raises
 * change notifications through SetProperty.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Windows.Media.Imaging;

namespace IXVOTRA.UI.ViewModels
{
    public class LogoParamInfo : ObservableObject
    {
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                SetProperty(ref _Name, value);
            }
        }

        private string _Name = string.Empty;

        public BitmapImage Image
        {
            get
            {
                return _Image;
            }
            set
            {
                SetProperty(ref _Image, value);
            }
        }

        /// <summary>
        /// Starts as an empty BitmapImage, so Image is not null until something assigns null.
        /// </summary>
        private BitmapImage _Image = new BitmapImage();

        public bool IsChecked
        {
            get
            {
                return _IsChecked;
            }
            set
            {
                SetProperty(ref _IsChecked, value);
            }
        }

        private bool _IsChecked = false;
    }
}
