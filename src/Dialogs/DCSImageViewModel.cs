/*
 * Holds the settings for an image dialog: a chosen image file, its folder, and a width and height
 * that both start at 200. The constructor loads the localized button and field captions, then
 * wires Accept, Cancel and Search commands to the base class's Accept and Cancel and to a file
 * picker. OnSearch is the only place that fills ImageFile and ImagePath, and ImageFile being
 * non-empty is what enables Accept. ImagePath is kept so the next search reopens the folder of the
 * last chosen file.
 */
namespace WelvaTo.Dialogs
{
    using ASWpfAppNavigator;

    using WAIASDCSStringsLibrary;

    using WelvaTo.ViewModels;
    using WelvaTo.Utilities;

    using Microsoft.Win32;

    using System.IO;

    public class DCSImageViewModel : AsDialogViewModelBase
    {
        #region Properties

        /// <summary>
        /// Stored as given with no range check. Each set raises a change notification, as Height
        /// does.
        /// </summary>
        public int Width
        {
            get { return _width; }
            set
            {
                _width = value;
                OnPropertyChanged("Width");
            }
        }

        public int Height
        {
            get { return _height; }
            set
            {
                _height = value;
                OnPropertyChanged("Height");
            }
        }

        public string ImageFile
        {
            get { return _imageFile; }
            set
            {
                _imageFile = value;
                OnPropertyChanged("ImageFile");
            }
        }

        public string ImagePath
        {
            get { return _imagePath; }
            set
            {
                _imagePath = value;
                OnPropertyChanged("ImagePath");
            }
        }

        /// <summary>
        /// Plain auto-properties filled once by LoadStrings, which raises their notifications by
        /// hand.
        /// </summary>
        public string DialogOk { get; set; }
        public string DialogCancel { get; set; }
        public string WidthTitle { get; set; }
        public string HeightTitle { get; set; }
        public string ImageSourceTitle { get; set; }

        #endregion

        #region Private Members

        private string _imageFile;
        private string _imagePath;

        private int _width = 200;
        private int _height = 200;

        #endregion

        #region C'tor

        /// <summary>
        /// LoadStrings reads CurrentCulture from the base class, so it can only run after the base
        /// constructor.
        /// </summary>
        public DCSImageViewModel() : base("", Utility.GetLanguageCode(), true)
        {
            LoadStrings();

            AcceptCommand = new RelayCommand(p =>
            {
                OnAccept();
            },
            p =>
            {
                return CanAccept();
            });

            CancelCommand = new RelayCommand(p =>
            {
                OnCancel();
            });

            SearchCommand = new RelayCommand(p =>
            {
                OnSearch();
            });
        }

        #endregion

        #region Commands

        public RelayCommand AcceptCommand { get; set; }
        public RelayCommand CancelCommand { get; set; }
        public RelayCommand SearchCommand { get; set; }

        #endregion

        #region Command Delegates

        /// <summary>
        /// Accept stays unavailable until a file has been picked, because only OnSearch sets
        /// ImageFile.
        /// </summary>
        private bool CanAccept()
        {
            return !string.IsNullOrEmpty(ImageFile);
        }

        private void OnAccept()
        {
            Accept();
        }

        private void OnCancel()
        {
            Cancel();
        }

        private void OnSearch()
        {
            // Falls back to the drive root when no folder is remembered yet or the remembered one
            // no longer exists.
            string initialDirectory = "c:\\";
            if (!string.IsNullOrEmpty(ImagePath) && Directory.Exists(ImagePath))
            {
                initialDirectory = ImagePath;
            }

            var dialog = new OpenFileDialog()
            {
                Filter = "Image Files|*.jpeg;*.png;*.jpg;*.gif",
                InitialDirectory = initialDirectory
            };

            // ShowDialog returns a nullable bool, so comparing with true treats both a cancelled
            // dialog and null as "keep the current selection".
            var result = dialog.ShowDialog();
            if (result == true)
            {
                ImageFile = dialog.FileName;
                // ImagePath is derived from the chosen file, so "C:\pics\a.png" gives "C:\pics",
                // and the next search opens there.
                ImagePath = Path.GetDirectoryName(ImageFile);
            }
        }

        #endregion

        #region Helper Functions

        private void LoadStrings()
        {
            // With no culture, the captions keep their null defaults.
            if (CurrentCulture == null)
            {
                return;
            }

            DialogOk = StringsHelper.LoadLocalizedString("DCS_Ok", CurrentCulture);
            DialogCancel = StringsHelper.LoadLocalizedString("DCS_Cancel", CurrentCulture);
            WidthTitle = StringsHelper.LoadLocalizedString("DCS_Width", CurrentCulture);
            HeightTitle = StringsHelper.LoadLocalizedString("DCS_Height", CurrentCulture);
            ImageSourceTitle = StringsHelper.LoadLocalizedString("DCS_ImageSource", CurrentCulture);

            OnPropertyChanged("DialogOk");
            OnPropertyChanged("DialogCancel");
            OnPropertyChanged("WidthTitle");
            OnPropertyChanged("HeightTitle");
            OnPropertyChanged("ImageSourceTitle");
        }
        #endregion
    }
}
