/*
 * Backs a simple message dialog: a text, a visibility flag and localized OK and Cancel captions.
 * Accept and Cancel go straight to the base class.
 */
namespace WelvaTo.Dialogs
{
    using ASWpfAppNavigator;

    using WAIASDCSStringsLibrary;

    using WelvaTo.ViewModels;
    using WelvaTo.Utilities;

    public class DCSMessageBoxViewModel : AsDialogViewModelBase
    {
        #region Properties

        private string _text = "";
        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                OnPropertyChanged("Text");
            }
        }

        /// <summary>
        /// Starts true and raises a notification on each change, unlike the plain caption
        /// properties.
        /// </summary>
        private bool _visible = true;
        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                OnPropertyChanged("Visible");
            }
        }

        public string DialogOk { get; set; }
        public string DialogCancel { get; set; }

        #endregion

        #region C'tor

        public DCSMessageBoxViewModel() : base("", Utility.GetLanguageCode(), true)
        {
            LoadStrings();

            // No can-execute predicate is passed, unlike the label and image dialogs, so Accept
            // does not depend on Text.
            AcceptCommand = new RelayCommand(p =>
            {
                OnAccept();
            });

            CancelCommand = new RelayCommand(p =>
            {
                OnCancel();
            });
        }

        #endregion

        #region Commands

        public RelayCommand AcceptCommand { get; set; }
        public RelayCommand CancelCommand { get; set; }

        #endregion

        #region Helper Functions

        private void LoadStrings()
        {
            // With no culture, DialogOk and DialogCancel stay null.
            if (CurrentCulture == null)
            {
                return;
            }

            DialogOk = StringsHelper.LoadLocalizedString("DCS_Ok", CurrentCulture);
            DialogCancel = StringsHelper.LoadLocalizedString("DCS_Cancel", CurrentCulture);

            OnPropertyChanged("DialogOk");
            OnPropertyChanged("DialogCancel");
        }
        #endregion

        #region Command Delegates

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
