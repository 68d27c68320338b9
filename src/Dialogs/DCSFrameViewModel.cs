/*
 * Supplies a dialog that edits a frame width and height, 500 by 400 by default, with localized
 * labels and OK and Cancel commands. The base constructor builds CurrentCulture from the language
 * code before LoadStrings reads it, and both commands forward to the base class, which hands true
 * or false to the result action the view registered.
 */
using ASWpfAppNavigator;
using WelvaTo.Utilities;
using WAIASDCSStringsLibrary;

namespace WelvaTo.Dialogs
{
    public class DCSFrameViewModel : WelvaTo.ViewModels.AsDialogViewModelBase
    {
        private int _width = 500;
        private int _height = 400;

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
        public string DialogOk { get; set; }
        public string DialogCancel { get; set; }

        public string WidthTitle { get; set; }

        public string HeightTitle { get; set; }

        public DCSFrameViewModel()
            : base("",Utility.GetLanguageCode())
        {
            LoadStrings();
            AcceptCommand = new RelayCommand(p => OnAccept(), null);
            CancelCommand = new RelayCommand(p => OnCancel(), null);
        }

        private void LoadStrings()
        {
            // Without a culture the labels stay null.
            if (CurrentCulture == null)
                return;
            DialogOk = StringsHelper.LoadLocalizedString("DCS_Ok", CurrentCulture);
            DialogCancel = StringsHelper.LoadLocalizedString("DCS_Cancel", CurrentCulture);
            WidthTitle = StringsHelper.LoadLocalizedString("DCS_Width", CurrentCulture);
            HeightTitle = StringsHelper.LoadLocalizedString("DCS_Height", CurrentCulture);
            // The label properties raise no notification themselves, so after loading they are
            // announced one by one for bindings already in place.
            OnPropertyChanged("DialogOk");
            OnPropertyChanged("DialogCancel");
            OnPropertyChanged("WidthTitle");
            OnPropertyChanged("HeightTitle");
        }
        #region Commands
        public RelayCommand AcceptCommand { get; set; }

        public RelayCommand CancelCommand { get; set; }
        #endregion

        #region Comand Callbacks
        /// <summary>
        /// Accept and Cancel throw if the view never registered a result action.
        /// </summary>
        private void OnAccept()
        {
            Accept();
        }

        private void OnCancel()
        {
            Cancel();
        }
        #endregion
    }
}
